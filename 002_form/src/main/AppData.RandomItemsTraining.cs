/*
 * Chooses random rewards scaled to the team's progress, tracks which touch guide is shown, runs a
 * staged scan that reveals newly unlocked cars, parts and items, computes training gains, sums
 * skill bonuses from items in use, and draws gauges, money figures and nitro effects. GetTeamValue
 * feeds every reward chooser, and GetRandomItem sends a random id to the matching chooser. The
 * touch-guide methods share the touchGuide_ rows and a counter in save_.ints[99]. The reveal scan
 * keeps its phase in save_.ints[59] and a delay in save_.ints[60], so StartUpdateRankOrTechnology
 * must run before the per-call UpdateRankOrTechnology does anything.
 */
using System;
using System.Collections.Generic;

using U = main.Util;
using Util_ = main.Util;
using JTool = java.util.JTool;
using Util = main.Util;
using Property = bririlin.unity.util.Property;

using bririlin.unity.ui;
using bririlin.unity.io;
using bririlin.unity.graph;
using bririlin.unity.math;

using Vector = java.util.Vector;

using Tjx_EventData = system.tjx.Tjx_EventData;
using Tjx_EventGroupData = system.tjx.Tjx_EventGroupData;
using Tjx_ExecuteData = system.tjx.Tjx_ExecuteData;
using Tjx_TableData = system.tjx.Tjx_TableData;
using Tjx_TableText = system.tjx.Tjx_TableText;
using Tjx_TableTextGroup = system.tjx.Tjx_TableTextGroup;


using system.friend;
using System.Linq;
using java.lang;
using java.util;
using bririlin.unity.ui;
using bririlin.unity.math;
using game;
using data;

namespace main
{
public partial class AppData : SaveRecorder
{
	public int RandomChoiceMedal(int bonus=50)
	{
		// The base is 2 plus the team value, and a positive bonus adds a random percentage drawn
		// by Util.Random(bonus) plus a random extra from Util.Random(2). With team value 3 and a
		// random 20, that gives 5 + 5*20/100 = 6 before the extra.
		int value = 2 + GetTeamValue();
		if (bonus > 0) value += value * Util.Random(bonus) / 100 + Util.Random(2);
		
		return value;
	}
	public ItemData RandomChoiceSeed(bool lottery=false, bool premium=false)
	{
		List<ItemData> list = new List<ItemData>();
		// Only non-null items that have isLottery_ set and pass Check(32L) go into the list. An
		// empty list makes list[index] throw, so at least one such item must exist.
		foreach (ItemData itemData in itemData_)
		{
			if (itemData == null || !itemData.isLottery_ || !itemData.Check(32L)) continue;
			
			list.Add(itemData);
		}
		int index = Util.Random(list.Count);
		return list[index];
	}
	public ItemData RandomChoiceEgg(bool lottery=false, bool premium=false, bool weak=false, bool superEgg=false)
	{
		// Premium and superEgg set value and adjust through ClampMax; weak then scales the result
		// to 60 plus Util.Random(41) percent, with a floor of 1. For example, 5 at 80% gives 4.
		int value = GetTeamValue();
		int adjust = 0;
		if (premium) value = adjust = ClampMax(value + 1, GetTeamValue());
		if (superEgg) value = adjust = ClampMax(value + 1, GetTeamValue() + 1);
		if (weak) value = ClampMin(value * (60 + Util.Random(41)) / 100, 1);
		
		int candidateSum = 0;
		int loopCount = 0;
		List<int[]> candidateList = new List<int[]>();
		// If no egg's value is at or below the target, even-numbered passes raise value by one and
		// the loop scans again. The loop ends only once some item passing Check(16L) fits, so at
		// least one such item must exist.
		while (candidateList.Count <= 0)
		{
			foreach (ItemData itemData in itemData_)
			{
				if (itemData == null || !itemData.Check(16L)) continue;
				int itemValue = itemData.GetValue();
				if (value < itemValue) continue;
				
				int diff = value - itemValue;
				// Each candidate's weight comes from Graph.Easing on its distance below the
				// target. superEgg uses a different curve and an extra argument of 80.
				int candidateRate = Graph.Easing(100, 0, 4, diff);
				if (superEgg) candidateRate = Graph.Easing(100, 0, 2, diff, 80);
				
				candidateList.Add(new int[]{itemData.id_, candidateRate});
				candidateSum += candidateRate;
			}
			if (candidateList.Count <= 0)
			{
				if (loopCount % 2 == 0)
				{
					value++;
				}
				else
				{
					adjust--;
				}
				loopCount++;
			}
		}
		// This is a weighted draw over running sums. With weights 100 and 50 the sum is 150, and a
		// choice of 120 passes the first sum (100) and lands in the second (150). The ids stored
		// in candidateList index itemData_ directly.
		int choice = Util.Random(candidateSum);
		candidateSum = 0;
		for (int i=0; i<candidateList.Count; i++)
		{
			candidateSum += candidateList[i][1];
			if (choice < candidateSum) return itemData_[candidateList[i][0]];
		}
		
		// This is reached only if the weighted pass returns nothing; it falls back to the first
		// item that passes Check(16L).
		foreach (ItemData itemData in itemData_)
		{
			if (itemData == null || !itemData.Check(16L)) continue;
			return itemData;
		}
		return null;
	}
	public ItemData RandomChoiceBook(bool lottery=false, bool premium=false, bool weak=false)
	{
		// The book chooser uses the same target, retry and weighted-draw steps as RandomChoiceEgg,
		// with Check(64L) as the filter and no superEgg curve.
		int value = GetTeamValue();
		int adjust = 0;
		if (premium) value = adjust = ClampMax(value + 1, GetTeamValue());
		if (weak) value = ClampMin(value * (60 + Util.Random(41)) / 100, 1);
		
		int candidateSum = 0;
		int loopCount = 0;
		List<int[]> candidateList = new List<int[]>();
		while (candidateList.Count <= 0)
		{
			foreach (ItemData itemData in itemData_)
			{
				if (itemData == null || !itemData.Check(64L)) continue;
				int itemValue = itemData.GetValue();
				if (value < itemValue) continue;
				
				int diff = value - itemValue;
				int candidateRate = Graph.Easing(100, 0, 4, diff);
				candidateList.Add(new int[]{itemData.id_, candidateRate});
				candidateSum += candidateRate;
			}
			if (candidateList.Count <= 0)
			{
				if (loopCount % 2 == 0)
				{
					value++;
				}
				else
				{
					adjust--;
				}
				loopCount++;
			}
		}
		int choice = Util.Random(candidateSum);
		candidateSum = 0;
		for (int i=0; i<candidateList.Count; i++)
		{
			candidateSum += candidateList[i][1];
			if (choice < candidateSum) return itemData_[candidateList[i][0]];
		}
		
		foreach (ItemData itemData in itemData_)
		{
			if (itemData == null || !itemData.Check(64L)) continue;
			return itemData;
		}
		return null;
	}
	public long RandomChoiceMoney(int bouns=50)
	{
		// The money amount grows by 2500 per team value point over a 1500 base. Amounts above 5000
		// and then above 20000 are halved beyond each threshold. With team value 4: 11500 becomes
		// 5000 + 6500/2 = 8250. A bonus percentage from Util.Random(bouns) is added, and the
		// result is rounded down to a multiple of 10.
		long value = 1500 + GetTeamValue() * 2500;
		if (value > 5000) value = 5000 + (value - 5000) / 2;
		if (value > 20000) value = 20000 + (value - 20000) / 2;
		if (bouns > 0) value += value * Util.Random(bouns) / 100;
		return value / 10 * 10;
	}
	public int[] RandomChoiceCashItem(bool weak=false)
	{
		// The cash-item chooser uses the same target-and-weight selection with Check(8L). It
		// returns an {item id, quantity 1} pair instead of the ItemData.
		int value = GetTeamValue();
		int adjust = 0;
		if (weak) value = ClampMin(value * (60 + Util.Random(41)) / 100, 1);
		
		int candidateSum = 0;
		int loopCount = 0;
		List<int[]> candidateList = new List<int[]>();
		while (candidateList.Count <= 0)
		{
			foreach (ItemData itemData in itemData_)
			{
				if (itemData == null || !itemData.Check(8L)) continue;
				int itemValue = itemData.GetValue();
				if (value < itemValue) continue;
				
				int diff = value - itemValue;
				int candidateRate = Graph.Easing(100, 0, 4, diff);
				candidateList.Add(new int[]{itemData.id_, candidateRate});
				candidateSum += candidateRate;
			}
			if (candidateList.Count <= 0)
			{
				if (loopCount % 2 == 0)
				{
					value++;
				}
				else
				{
					adjust--;
				}
				loopCount++;
			}
		}
		int choice = Util.Random(candidateSum);
		candidateSum = 0;
		for (int i=0; i<candidateList.Count; i++)
		{
			candidateSum += candidateList[i][1];
			if (choice < candidateSum) return new int[]{candidateList[i][0], 1};
		}
		
		foreach (ItemData itemData in itemData_)
		{
			if (itemData == null || !itemData.Check(8L)) continue;
			return new int[]{itemData.id_, 1};
		}
		return null;
	}
	public int GetTeamValue()
	{
		// value counts entries whose type_ is 1, and value2 counts the subset that has levelled up
		// or won at least once. Both go to Graph.Easing with endpoints 0 and 10.
		int value = 0;
		int value2 = 0;
		for (int i=0; i<entryData_.Length; i++)
		{
			if (entryData_[i] != null && entryData_[i].type_ == 1)
			{
				value++;
				if (entryData_[i].levelupCount_ > 0 || entryData_[i].championCount_ > 0) value2++;
			}
		}
		return Graph.Easing(0, 10, value, value2);
	}
	public DataPack MakeRandomItem(int randomId, int num, bool rare)
	{
		if (!ItemData.IsRandomId(randomId)) return null;
		if (num <= 0) num = 1;
		
		// Up to 10 draws are tried. A rare item or part is skipped unless rare is true. After 10
		// failures the method falls back to a random item passing Check(32L), which must exist or
		// ElementAt fails.
		for (int j=0; j<10; j++)
		{
			DataPack pack = GetRandomItem(randomId);
			if (pack == null || pack.data_ == null) continue;
			
			// The quantity is num times the pack's own option, never below 1. For example, num 3
			// with opt_[0] 2 gives 6.
			int option = ClampMin(num * pack.opt_[0], 1);
			if (pack.type_ == 4) // ItemData
			{
				if (pack.Get<ItemData>().rare_ > 0 && !rare)
				{
					continue;
				}
			}
			else if (pack.type_ == 0) // PartsData
			{
				if (pack.Get<PartsData>().rare_ > 0 && !rare)
				{
					continue;
				}
				// A parts draw is replaced by a new Parts instance with a random grade, so the
				// caller gets a concrete part and not the shared PartsData.
				Parts parts = new Parts(pack.Get<PartsData>(), null);
				parts.SetRandomGrade(0);
				pack = new DataPack(parts);
			}
			
			pack.SetOption(option);
			return pack;
		}
		
		Vector seeds = new Vector();
		for (int i=0; i<itemData_.Length; i++)
		{
			if (itemData_[i] == null) continue;
			if (itemData_[i].Check(32L))
			{
				seeds.AddElement(itemData_[i]);
			}
		}
		ItemData seed = (ItemData)seeds.ElementAt(U.Random(seeds.Size()));
		return new DataPack(seed).SetOption(num);
	}
	private DataPack GetRandomItem(int randomId)
	{
		// The id -10 picks a category from Util.Random(100). Values 0–49 give -2, and each
		// following band of 10 gives -3, -5, -9, -4 and -7. The last 10 give -1, which repeats the
		// draw. For example, a roll of 55 passes the 50 threshold and stops at 60, giving -3.
		if (randomId == -10)
		{
			randomId = -1;
			while (randomId == -1)
			{
				int rand = Util.Random(100);
				int rate = 0;
				if (rand < (rate += 50)) randomId = -2;
				else if (rand < (rate += 10)) randomId = -3;
				else if (rand < (rate += 10)) randomId = -5;
				else if (rand < (rate += 10)) randomId = -9;
				else if (rand < (rate += 10)) randomId = -4;
				else if (rand < (rate += 10)) randomId = -7;
				else randomId = -1;
			}
		}
		if (randomId == -2)
		{
			// Every item with a nonzero state_ that passes Check(4L) and fails Check(16L) gets
			// weight 100; all others get 0. Util.RandomChoice returns an index into itemData_, or
			// -1 when nothing has weight.
			int[] bookIds = new int[itemData_.Length];
			for (int i=0; i<itemData_.Length; i++)
			{
				ItemData item = itemData_[i];
				if (item == null || item.state_ == 0) continue;
				
				if (!item.Check(4L) || item.Check(16L)) continue;
				
				bookIds[i] = 100;
			}
			
			int bookId = Util.RandomChoice(bookIds);
			if (bookId == -1) return null;
			return new DataPack(itemData_[bookId]).SetOption(1);
		}
		if (randomId == -3)
		{
			ItemData egg = RandomChoiceEgg();
			if (egg == null) return null;
			return new DataPack(egg).SetOption(1);
		}
		if (randomId == -4)
		{
            PartsData parts = RandomChoiceParts(-1, false, false);
            if (parts == null) return null;
			return new DataPack(parts).SetOption(1);
		}
		if (randomId == -5)
		{
			int[] item = RandomChoiceCashItem();
			if (item == null) return null;
			ItemData cashItem = itemData_[item[0]];
			return new DataPack(cashItem).SetOption(item[1]);
		}
		if (randomId == -6)
		{
			// Money, points and medals are packed as the fixed items in slots 0, 1 and 2, with the
			// amount stored as the option.
			int money = (int)RandomChoiceMoney();
			return new DataPack(itemData_[0]).SetOption(money);
		}
		if (randomId == -7)
		{
			int point = RandomChoicePoint();
			return new DataPack(itemData_[1]).SetOption(point);
		}
		if (randomId == -8)
		{
			int medal = RandomChoiceMedal();
			return new DataPack(itemData_[2]).SetOption(medal);
		}
		if (randomId == -9)
		{
			ItemData seed = RandomChoiceSeed(false, false);
			if (seed == null) return null;
			return new DataPack(seed).SetOption(1);
		}
		return null;
	}
	
	
	public void SetTouchGuide(int id)
	{
		if (0 <= id && id < touchGuide_.Length)
		{
			// Each row holds four fields: [0] active flag, [1] times set, [2] an order stamp, and
			// [3] visible flag. The stamp takes save_.ints[99] before that counter increments, so
			// later calls get larger stamps.
			touchGuide_[id][0] = 1;
			touchGuide_[id][1]++;
			touchGuide_[id][2] = save_.ints[99]++;
			touchGuide_[id][3] = 0;
			
			UodateTouchGuideVisibility();
		}
	}
	public void UodateTouchGuideVisibility()
	{
		// At most one guide is visible at a time. If a visible row is still active the method
		// returns and keeps it. Otherwise it clears stale visible flags and shows the active row
		// with the largest stamp, meaning the most recently set one.
		int index = -1;
		int priority = -1;
		for (int i=0; i<touchGuide_.Length; i++)
		{
			if (touchGuide_[i][3] == 1)
			{
				if (touchGuide_[i][0] == 1) return;
				touchGuide_[i][3] = 0;
			}
			 
			if (touchGuide_[i][0] != 1) continue;
			
			if (index == -1 || priority < touchGuide_[i][2])
			{
				index = i;
				priority = touchGuide_[i][2]; 
			}
		}
		if (index != -1) touchGuide_[index][3] = 1;
	}
	public void ClearTouchGuide(int id)
	{
		// Visibility must be tested before the flags below are cleared. Only clearing the guide
		// that is currently shown resets save_.ints[120] and calls AdjustDelayEvents(40).
		if (IsTouchGuideVisible(id))
		{
			save_.ints[120] = 0;
			AdjustDelayEvents(40);
		}
		if (0 <= id && id < touchGuide_.Length)
		{
			touchGuide_[id][0] = 0;
			touchGuide_[id][3] = 0;
		}
		UodateTouchGuideVisibility();
	}
	public bool IsTouchGuide(int id)
	{
		// An id of -1 means no guide and gives false. Other ids outside the array throw.
		if (id == -1) return false;
		return touchGuide_[id][0] == 1;
	}
	public bool IsTouchGuide(int id, params int[] ids)
	{
		if (id != -1 && touchGuide_[id][0] == 1) return true;
		for (int i=0; i<ids.Length; i++)
		{
			if (ids[i] != -1 && touchGuide_[ids[i]][0] == 1) return true;
		}
		return false;
	}
	public bool IsTouchGuideVisible(int id)
	{
		if (id == -1) return false;
		return touchGuide_[id][0] == 1 && touchGuide_[id][3] == 1;
	}
	public bool IsTouchGuideVisible(int id, params int[] ids)
	{
		if (id != -1 && touchGuide_[id][0] == 1 && touchGuide_[id][3] == 1) return true;
		for (int i=0; i<ids.Length; i++)
		{
			if (ids[i] != -1 && touchGuide_[ids[i]][0] == 1 && touchGuide_[ids[i]][3] == 1) return true;
		}
		return false;
	}
	
	public int GetTouchGuide(int p1, int p2)
	{
		// The method searches TOUCHGUIDE_PARAMS for the (p1, p2) pair and returns the row index.
		// It returns -1 when nothing matches, which the IsTouchGuide overloads treat as false.
		for (int i=0; i<TOUCHGUIDE_PARAMS.Length; i++)
		{
			if (TOUCHGUIDE_PARAMS[i][0] == p1 && TOUCHGUIDE_PARAMS[i][1] == p2)
			{
				return i;
			}
		}
		return -1;
	}
	
	public long GetDevelopCarCost(DataPack data, int driveId=-1)
	{
		// The cost starts from a sample car's price. A pack of type_ 9 costs half, and a chosen
		// drive adds its own price before Util.GetRoundValue rounds the total.
		Car car = MakeSampleCar(data, driveId==-1 ? null : driveData_[driveId]);
		long price = car.GetPrice();
		if (data.type_ == 9) price /= 2; 
		
		if (driveId != -1)
		{
			price += driveData_[driveId].price_;
		}
		return Util.GetRoundValue(price);
	}
	
	public void DrawDuraCircle(Graphics g, int x, int y, int value, int max, float scale=1f)
	{
		scale = scale * 0.5f;
		// The scale is halved before it is pushed, so sprite offsets are multiplied by the halved
		// scale. The arc starts at 90 and its sweep comes from Graph.Easing between 0 and 270 over
		// max.
		g.PushMatrix(Matrix.ScaleTemporary(scale, scale));
		
		int[] sprite = resCom_.seb[114].GetSprite(1);
		resCom_.DrawSeb(g, x, y, 114);
		
		int arc = Graph.Easing(0, 270, max, value);
		g.DrawImageArc(resCom_.img[sprite[1]], x+sprite[6]*scale, y+sprite[7]*scale, sprite[2], sprite[3], sprite[4], sprite[5],  90, arc);
		
		g.PopMatrix();
	}
	
	public void DrawDuraGauge(Graphics g, float x, float y, int width, int value, int max)
	{
		g.BeginLocalCoordination(ref x, ref y);
		
		// The gauge is drawn as a left cap, a right cap at width-2 and a repeated middle of
		// width-4. The fill gets at least 1 pixel whenever value is positive.
		resCom_.DrawSeb(g, x, y, 46);
		resCom_.DrawSeb(g, x+width-2, y, 46, 1);
		DrawSebRepeat(g, resCom_, x+2, y, 46, 2, width-4);
		
		int value2 = 0;
		if (value > 0) value2 = Graph.Easing(1, width-4, max, value);
		DrawSebRepeat(g, resCom_, x+2, y+2, 46, 3, value2);
		
		g.EndLocalCoordination();
	}
	
	public void DrawPointNum(Graphics g, int x, int y, int value, int anchor=0, bool red=false)
	{
		DrawNumImage(g, red ? 63 : 44, value, x, y, 0, anchor);
	}
	
	public void StartUpdateRankOrTechnology()
	{
		// Phase 0 starts the reveal scan, and the delay counter makes the next 20 calls only count
		// down. The call here just uses up one of those delay steps.
		save_.ints[59] = 0;
		save_.ints[60] = 20;
		UpdateRankOrTechnology(true);
	}
	public void UpdateRankOrTechnology(bool popup=true)
	{
		if (save_.ints[60] > 0)
		{
			save_.ints[60]--;
			return;
		}
		// The phase in save_.ints[59] advances from 0 to 1 to 2 to 3. Because the checks are
		// sequential, all three scans run in one call once the delay has expired. Phase 4 is
		// turned into -1, which stops later calls.
		if (save_.ints[59] == -1) return;
		
		if (save_.ints[59] == 0)
		{
			foreach (CarData car in carData_)
			{
				if (car == null || car.state_ != 0 || !car.isAppearTerm_) continue;
				if (car.CheckAppearTerm())
				{
					// Exceptions from Find are swallowed so that one failing entry does not stop
					// the rest of the scan or keep the phase from advancing.
					try
					{
						car.Find(popup);
					}
					catch
					{}
				}
			}
			save_.ints[59] = 1;
		}
		
		if (save_.ints[59] == 1)
		{
			foreach (PartsData parts in partsData_)
			{
				if (parts == null || parts.state_ != 0 || !parts.isAppearTerm_) continue;
				if (parts.CheckAppearTerm()) 
				{
					try
					{
						parts.Find(popup);
					}
					catch
					{}
				}
			}
			save_.ints[59] = 2;
		}
		
		if (save_.ints[59] == 2)
		{
			foreach (ItemData item in itemData_)
			{
				if (item == null || item.state_ != 0 || !item.isAppearTerm_) continue;
				if (item.CheckAppearTerm())
				{
					try
					{
						item.Find(popup);
					}
					catch
					{}
				}
			}
			save_.ints[59] = 3;
		}
		
		if (save_.ints[59] == 4)
		{
			save_.ints[59] = -1;
		}
	}
	public int GetSeason()
	{
		// season_ of -1 means not loaded yet. UpdateSeason sets it on first use.
		if (season_ == -1) UpdateSeason();
		return season_;
	}
	public void UpdateSeason()
	{
		int seasonNow = 2;
		// seasonNow is fixed at 2, so the chip resource is loaded once and reloaded only if
		// season_ differs. The old resource is disposed before it is replaced.
		if (season_ != seasonNow)
		{
			season_ = seasonNow;
			if (resChip_[4][0] != null) resChip_[4][0].Dispose();
			resChip_[4][0] = new ResourceManager("img" + season_ + ".inf");
			resChip_[4][0].Load(RecordStore.ReadRecord(1, 26), 3);
		}
	}
	
	public void DrawSideFukidashi(Graphics g, int x, int y, int width)
	{
		resCom_.DrawSeb(g, x, y, 123, 0);
		// The left cap takes 8 pixels and the middle repeat gets width-12. The right cap is drawn
		// where the repeat ends.
		x += 8;
		width = width - 12;
		DrawSebRepeat(g, resCom_, x, y, 123, 1, width);
		resCom_.DrawSeb(g, x+width, y, 123, 2);
	}
	public void DrawSideFukidashi(Graphics g, int x, int y, int width, Character chara, string text)
	{
		// The character is drawn at the left, and the bubble starts 16 pixels to its right. The
		// bubble is drawn 3 pixels above the text baseline.
		DrawChara(g, x+6, y+15, 0, 3, chara);
		x = x + 16;
		width = width - 16;
		y--;
		DrawSideFukidashi(g, x, y-3, width);
		g.SetColor(30, 30, 30);
		g.DrawString(text, x+10, y);
	}
	
	public int[] GetTrainingUpStatus(TrainingData training, Character chara, bool bonusChance, Character cheer, out bool bigBonus)
	{
		return GetTrainingUpStatus(training, chara, bonusChance, cheer, out bigBonus, false);
	}
	public int[] GetTrainingUpStatusTest(TrainingData training, Character chara)
	{
		bool bigBonus;
		return GetTrainingUpStatus(training, chara, false, null, out bigBonus, true);
	}
	private int[] GetTrainingUpStatus(TrainingData training, Character chara, bool bonusChance, Character cheer, out bool bigBonus, bool test)
	{
		bool bonus = false;
		bigBonus = false;
		int aura = -1;
		int auraLevel = -1;
		// Test mode reads the character's own aura level and treats any level as aura type 0. It
		// adds no randomness and changes no save data. Normal mode uses the aura currently in use.
		if (test)
		{
			auraLevel = chara.auraLevel_;
			if (auraLevel != -1) aura = 0;
		}
		else 
		{
			auraLevel = chara.useAuraLevel_;
			aura = chara.useAuraType_;
		} 
		int[] forResult = new int[6];
		for (int i=0; i<training.effect_.Length; i++)
		{
			// Effects whose gain field [0] is zero are skipped, so their statuses stay 0. value2
			// is the status cap from [1]; it must not be zero because it becomes a divisor below.
			if (training.effect_[i][0] == 0) continue;
			int status = TrainingData.TRAINING_TO_STATUS[i];
			int[] value = training.effect_[i];
			int value2 = value[1];
			int value3 = chara.trainingStatus_[status];
			
			if (aura == 0)
			{
				value2 = value2 * Character.AURAPARAM[auraLevel][1] / 100;
			}
			if (cheer != null)
			{
				value2 = value2 * Character.AURAPARAM[0][1] / 100;
			}
			
			int value4 = value[0];
			if (!test)
			{
				// Outside test mode the gain is pushed away from zero by Util.Random(1 +
				// |gain|/4). A gain of 8 gets Util.Random(3) added.
				int randamWidth = 1 + Math.Abs(value4) / 4;
				if (value4 > 0)
				{
					value4 = value4 + Util.Random(randamWidth);
				}
				else if (value4 < 0)
				{
					value4 = value4 - Util.Random(randamWidth);
				}
			}
			
			if (aura == 0 && value4 > 0)
			{
				value4 = value4 * Character.AURAPARAM[auraLevel][0] / 100;
				if (!test) value4 = value4 + Util.Random(2);
			}
			if (cheer != null && value4 > 0)
			{
				value4 = value4 * Character.AURAPARAM[0][0] / 100;
				if (!test) value4 = value4 + Util.Random(2);
			}
			
			int value5 = value4;
			// rate is the current status as a percentage of the cap. At 100 or more the gain
			// becomes 0 (the halving after that keeps 0). From 75 the gain is halved, and from 50
			// it is halved on a coin flip outside test mode. For example, a current of 60 with a
			// cap of 100 gives a rate of 60.
			int rate = value3 * 100 / value2;
			if (rate >= 100) value4 = 0;
			if (rate >= 75) value4 = value4 / 2; 
			else if (rate >= 50 && !test && Util.Random(2)==0) value4 = value4 / 2;
			
			// The doubling bonus becomes possible when this status's gain was not halved and is at
			// least 2. bigBonus is set when the aura or cheer lifted the gain above the base
			// effect.
			if (value5 == value4 && value4 >= 2 && bonusChance) bonus = true;
			
			if (aura == 0 && value4 > 0 && value4 > value[0]) bigBonus = true;
			if (cheer != null && value4 > 0 && value4 > value[0]) bigBonus = true;
			
			value4 = value4 + value4 * chara.GetSkillValue(SkillData.Script.Training, true) / 100;
			
			// A negative gain is limited to the current status, so training never takes a status
			// below zero.
			value4 = ClampMin(value4, -chara.trainingStatus_[status]);
			
			forResult[status] = value4;
		}
		
		if (!test)
		{
			if (bonus)
			{
				for (int i=0; i<forResult.Length; i++)
				{
					// A bonus doubles every positive result. For a character passing Check(4L),
					// save_.ints[38] resets on a bonus and otherwise counts up.
					if (forResult[i] > 0) forResult[i] *= 2;
				}
				if (chara.Check(4L)) save_.ints[38] = 0;
				bigBonus = true;
			}
			else
			{
				if (chara.Check(4L)) save_.ints[38]++;
			}
		}
		
		return forResult;
	}
	public int GetSkillValue(SkillData.Script script)
	{
		if (script == SkillData.Script.None || owner_ == null) return 0;
		
		CareerData career = owner_.GetCareer();
		// The method starts at 100 and folds in each script entry of every item in use through
		// SkillData.AddValue. It returns only the difference from 100.
		int value = 100;
		
		for (int i=0; i<usingItems_.Count; i++)
		{
			ItemData item = itemData_[(int)usingItems_[i][0]];
			for (int j=0; j<item.useScript_.Length; j++)
			{
				if (item.useScript_[j][0] == (int)script)
				{
					value = SkillData.AddValue(script, value, item.useScript_[j][1]);
				}
			}
		}
		return value - 100;
	}
	public int GetSkillValueFriend(SkillData.Script script)
	{
		if (script == SkillData.Script.None || owner_ == null) return 0;
		int value = 100;
		MyFriend my = MyFriend.GetInstance();
		java.util.Vector v = my.CgiGetFriendList(); 
		return value - 100;
	}
	public int GetSkillValue(CarData car)
	{
		// Body styles 0 to 3 map to their car skill scripts. Any other style gets no bonus.
		if (car.bodyStyle_ == 0) return GetSkillValue(SkillData.Script.GTCar);
		if (car.bodyStyle_ == 3) return GetSkillValue(SkillData.Script.RallyCar);
		if (car.bodyStyle_ == 1) return GetSkillValue(SkillData.Script.SportsCar);
		if (car.bodyStyle_ == 2) return GetSkillValue(SkillData.Script.RacingCar);
		return 0;
	}
	public int GetSkillValue(PartsData parts)
	{
		return GetSkillValue(PartsTypeData.PARTS_SCRIPT[parts.type_]);
	}
	
	
	public float DrawNitroTank(Graphics g, float x, float y, Car car, int bg, int nitro=-1, int anchor=0, float step=11)
	{
		// step is relative to a spacing of 11, so the tank's trailing 10 pixels scale with it. The
		// return value is the x just past the last tank, for chaining.
		float scale = step / 11;
		if (nitro == -1) nitro = car.nitro_;

		int num = car.GetNitroTankNum();
		float[] pos = Graphics.GetAnchorPositionF(x, y, 10 + (num-1) * step, 16, anchor);
		x = pos[0];
		y = pos[1];
		for (int i=0; i<num; i++)
		{
			DrawCarNitroTank(g, x+i*step, y, car, nitro, i, bg, form.FormManager.GetInstance().loopCounter_);
		}
		return x + (num-1) * step + 10 * scale;
	}
	public void DrawCarNitroTank(Graphics g, float x, float y, Car car, int nitro, int index, int bg, int frame, int anchor=0)
	{
		// Each tank shows only its share of the nitro. With capacity 100 and nitro 250, tank 2
		// gets 50 and tank 3 gets -50, which draws as empty.
		int nitroLocal = nitro - index * car.GetNitroTankCapacity();
		g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
		g.BeginLocalCoordination(ref x, ref y);
		
		int[] sprite = resCom_.seb[106].GetSprite(0, 0);
		float[] posFix = Graphics.GetAnchorPositionF(x, y, sprite[4], sprite[5], anchor);
		x = posFix[0];
		y = posFix[1];
			
		resCom_.DrawSeb(g, x, y, 106, bg);
		if (nitroLocal > 0)
		{
			// The fill height is taken from the bottom of the sprite. The source rectangle is
			// shifted down by the unfilled part, so only the lower y2 pixels are copied.
			int y2 = Graph.Easing(1, resCom_.seb[107].GetSprite(0, 0)[5], 
					              car.GetNitroTankCapacity(), nitroLocal);
			// Subtracting index staggers the animation frame per tank. The +10 keeps the operand
			// of % non-negative for the first ten tanks.
			int frame2 = (frame/2-index+10) % resCom_.seb[107].GetMaxFrame();
			sprite = resCom_.seb[107].GetSprite(frame2, 0);
			g.DrawImage(resCom_.img[sprite[1]], x+sprite[6], y+sprite[7]+sprite[5]-y2, sprite[2], sprite[3]+sprite[5]-y2, 
			                                    sprite[4], y2);
		}
		
		g.EndLocalCoordination();
		g.PopMatrix();
	}
	
	public void DrawCarKers(Graphics g, int x, int y, Car car, int kers, float charge=0, int anchor=0, float scale=0.5f, int head=0)
	{
		g.PushMatrix(Matrix.ScaleTemporary(scale, scale));
		
		// Local coordinates are entered and left only when the graphics context reports a local
		// matrix. The begin and end checks must match.
		if (g.CheckLocalMatrix()) g.BeginLocalCoordination(ref x, ref y);
		int[] sprite = resCom_.seb[152].GetSprite(head, 0);
		int[] pos = Graphics.GetAnchorPosition(x, y, sprite[4], sprite[5], anchor);
		x = pos[0];
		y = pos[1];

		resCom_.DrawSeb(g, x, y, 152, head);
		if (charge > 0)
		{
			// A positive charge adds a glow. The glow's strength from Graph.Easing between 0 and
			// 200 drives the render mode, with the complement given as the second value.
			int charge2 = (int)Graph.Easing(0, 200, 1, charge);
			if (charge2 > 0)
			{
				g.PushBlendMode(1, 255, 255, 255, 255);
				g.PushRenderMode(1, charge2, 255 - charge2);
				resCom_.DrawSeb(g, x, y, 152, head+1);
				g.PopRenderMode();
				g.PopBlendMode();
			}
		}
		
		if (kers > 0)
		{
			int y2 = Graph.Easing(1, resCom_.seb[152].GetSprite(head+1, 0)[5], 
			                      car.GetKersCapacity(), kers);
			sprite = resCom_.seb[152].GetSprite(head+1, 0);
			g.DrawImage(resCom_.img[sprite[1]], x+sprite[6], y+sprite[7]+sprite[5]-y2, sprite[2], sprite[3]+sprite[5]-y2,
			                                    sprite[4], y2);
		}
		if (g.CheckLocalMatrix()) g.EndLocalCoordination();
		g.PopMatrix();
	}
	
	public int DrawMoney(Graphics g, int x, int y, int value, int anchor=0, int seb=125, bool yenMark=false)
	{
		g.BeginLocalCoordination(ref x, ref y);
		
		int width = 0;
		if (yenMark) width = 9;
		
		int len = 0;
		int n = 0;
		int value2 = value;
		// Digits are written into drawMoney_tmp1 in reverse, with a comma code inserted every
		// three digits, then reversed into drawMoney_tmp2. 12345 becomes "12,345". A value of 0
		// draws no digits, and both shared buffers must hold the longest string.
		while (value2 != 0)
		{
			if (len > 0 && len % 3 == 0) drawMoney_tmp1[n++] = 44;
			drawMoney_tmp1[n] = 48 + value2 % 10;
			value2 = value2 / 10;
			len++;
			n++;
		}
		for (int i=0; i<n; i++)
		{
			drawMoney_tmp2[i] = drawMoney_tmp1[n-i-1];		
		}
		// Only digits and the optional currency mark count toward width. Each comma is drawn as
		// frame 10, 2 pixels left of the next digit, and takes no space.
		width = width + len * 8;
		
		// Anchor bit 2 centres horizontally and bit 4 right-aligns. Bit 32 moves up by half the
		// 10-pixel height and bit 64 moves up by all of it. The returned startX is the left edge
		// after anchoring.
		if ((anchor & 2) != 0)
		{
			x = x - width / 2;
		}
		else if ((anchor & 4) != 0)
		{
			x = x - width;
		}
		if ((anchor & 32) != 0)
		{
			y = y - 5;
		}
		else if ((anchor & 64) != 0)
		{
			y = y - 10;
		}


		int startX = x;
		bool left = false;
		for (int i=0; i<n; i++)
		{
			char c = (char)drawMoney_tmp2[i];
			if (c == ',')
			{
				left = true;
				continue;
			}
			
			resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, c-48);
			if (left)
			{
				resCom_.seb[seb].DrawFrame(g, x-2, y, resCom_.img, 10);
				left = false;
			}
			x = x + 8;
		}
		if (yenMark)
		{
			resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, 11);
			x = x + 9;
		}
		
		g.EndLocalCoordination();
		return startX;
	}

	public void DrawNitroBoost(Graphics g, int x, int y, int frame, int startAngle, int arcAngle, float scale=1f)
	{
		startAngle = (startAngle + 180) % 360;
		int[] sprite = resRace_.seb[39].GetSprite(frame, 0);
		Image img = resRace_.img[sprite[1]];
		// The sprite is cut into strips of up to 5 pixels, with two points per row boundary. A
		// height of 12 gives strip (12+4)/5 = 3, devide 8 and rows at 0, 4, 8 and 12. The last row
		// is forced to the full height.
		int strip = (sprite[5] + 5 - 1) / 5;
		int devide = 4 + (strip-1) * 2;
		
		// The point, texture, vertex and index arrays are cached per frame and sized on first use.
		// Each frame's sprite height must therefore stay the same between calls.
		if (DrawNitroBoost_points[frame] == null)
		{
			DrawNitroBoost_points[frame] = JTool.MakeArray<float[][]>(new int[]{devide, 2});
		}
		if (DrawNitroBoost_coords[frame] == null) 
		{
			DrawNitroBoost_coords[frame] = JTool.MakeArray<float[][]>(new int[]{devide, 2});
		}
		float[][] points = DrawNitroBoost_points[frame];
		float[][] coords = DrawNitroBoost_coords[frame];
		
		int x0 = 0;
		int y0 = 0;
		for (int i=0; i<devide/2; i++)
		{
			if (i == devide / 2 - 1) y0 = sprite[5];
			
			points[i*2][0] = sprite[6]+x0;
			points[i*2][1] = sprite[7]+y0;
			points[i*2+1][0] = sprite[6]+x0+sprite[4];
			points[i*2+1][1] = sprite[7]+y0;
			
			coords[i*2][0] = sprite[2]+x0;
			coords[i*2][1] = sprite[3]+y0; 
			coords[i*2+1][0] = sprite[2]+x0+sprite[4];
			coords[i*2+1][1] = sprite[3]+y0;
			
			int y1 = sprite[5] / strip;
			y0 = y0 + y1;
		}
		
		for (int i=0; i<devide; i++)
		{
			// Each point is rotated by its own angle along the arc, so the strip bends around the
			// origin. The 180 added above turns the start angle around.
			Matrix m = Matrix.RotateTemporary(startAngle+Graph.Easing(0, arcAngle, devide, i));

			m.MapPoints(ref points[i][0], ref points[i][1]);
		}
		
		if (DrawNitroBoost_vertices[frame] == null) DrawNitroBoost_vertices[frame] = new float[points.Length * 3];
		if (DrawNitroBoost_texCoords[frame] == null) DrawNitroBoost_texCoords[frame] = new float[points.Length * 2];
		float[] vertices = DrawNitroBoost_vertices[frame];
		float[] t = DrawNitroBoost_texCoords[frame];
		for (int i=0; i<points.Length; i++)
		{
			vertices[i*3] = points[i][0] * scale;
			vertices[i*3+1] = points[i][1] * scale;
			t[i*2] = coords[i][0];
			t[i*2+1] = coords[i][1];
		}
		if (DrawNitroBoost_indicies[frame] == null)
		{
			// The indices are built once per frame. Each strip becomes two triangles over its four
			// corner points: (0,1,2) and (1,3,2) offset by twice the strip number.
			List<int> ind = new List<int>();
			for (int i=0; i<strip; i++)
			{
				int ii = i * 2;
				ind.Add(ii);
				ind.Add(ii+1);
				ind.Add(ii+2);
				ind.Add(ii+1);
				ind.Add(ii+3);
				ind.Add(ii+2);
			}
			DrawNitroBoost_indicies[frame] = ind.ToArray();
		}
		
		g.PushMatrix(Matrix.TranslateTemporary(x, y));
		g.DrawPolygons(img, vertices, t, null, DrawNitroBoost_indicies[frame]);
		
		g.PopMatrix();
	}
	
}
}
