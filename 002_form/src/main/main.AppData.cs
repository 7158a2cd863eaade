/*
 * Part of the AppData class. It draws screen overlays: vertical gradient bars, a rotating
 * auto-save icon, digital time readouts, and digit strings for fuel and CC values with comma
 * grouping. It also creates time-limited special race and grand-prix entries from the saved
 * progress. For each entry it picks random racer stats, teams, a circuit, weather and prizes, and
 * registers the entry with AddEntry. Reserved training and skill-up tasks are kept in reserveTask_
 * as a last-in-first-out stack and applied by ProcessReserveTask. A match race result updates the
 * battle log and a running score in save_.ints[82], and uses save_.ints[86] so that each result is
 * handled only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using bririlin.unity.ui;
using bririlin.unity.native;
using bririlin.unity.graph;
using bririlin.unity.ad;
using bririlin.unity.util;
using data;
using form;
using surface;
using game;
using game.multiplay;

namespace main
{
public partial class AppData : bririlin.unity.ui.SaveRecorder
{
	
	/// <summary>
	/// Fills a rect as a vertical gradient from color1 at the top row to color2 toward the bottom,
	/// easing each ARGB channel separately with Graph.Easing; on a weak draw device it fills a flat
	/// color2 instead.
	/// </summary>
	public static void FillGradientRect(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int color1, int color2, int easing
 = 0)
	{
		
		// The fallback draws a single solid rect rather than one rect per row.
		if (BririlinPlugin.IsWeakDrawDevice())
		{
			g.SetColor(color2);
			g.FillRect(x,y,w,h);
		}
		else
		{
			Color c1 = bririlin.unity.ui.Graphics.ArgbToColor(color1);
			Color c2 = bririlin.unity.ui.Graphics.ArgbToColor(color2);
			// One 1-pixel-high rect per row, y through y+h-1; when h is 0 or negative the loop
			// draws nothing.
			for (int i = y, endIndex = y + h - 1; i <= endIndex; i++)
			{
				// The step index is the row offset i-y out of h steps, so every channel shares the
				// same easing position on a given row.
				float a = Graph.Easing(c1.a, c2.a, h, i - y, easing);
				float r = Graph.Easing(c1.r, c2.r, h, i - y, easing);
				float g1 = Graph.Easing(c1.g, c2.g, h, i - y, easing);
				float b = Graph.Easing(c1.b, c2.b, h, i - y, easing);
				g.SetColor(bririlin.unity.ui.Graphics.ColorToArgb(new Color(r, g1, b, a)));
				g.FillRect(x,i,w,1);
			}
		}
	}
	
	/// <summary>
	/// Same per-row gradient as FillGradientRect, but each channel is interpolated with
	/// Util.Easing2 instead of Graph.Easing.
	/// </summary>
	public static void FillGradientRect2(bririlin.unity.ui.Graphics g
, int x, int y, int w, int h, int color1, int color2, int easing
 = 0)
	{
		
		if (BririlinPlugin.IsWeakDrawDevice())
		{
			g.SetColor(color2);
			g.FillRect(x,y,w,h);
		}
		else
		{
			Color c1 = bririlin.unity.ui.Graphics.ArgbToColor(color1);
			Color c2 = bririlin.unity.ui.Graphics.ArgbToColor(color2);
			for (int i = y, endIndex = y + h - 1; i <= endIndex; i++)
			{
				float a = Util.Easing2(c1.a, c2.a, h, i - y, easing);
				float r = Util.Easing2(c1.r, c2.r, h, i - y, easing);
				float g1 = Util.Easing2(c1.g, c2.g, h, i - y, easing);
				float b = Util.Easing2(c1.b, c2.b, h, i - y, easing);
				g.SetColor(bririlin.unity.ui.Graphics.ColorToArgb(new Color(r, g1, b, a)));
				g.FillRect(x,i,w,1);
			}
		}
	}
/// <summary>
/// 自動セーブ用アニメーションを描画します．
/// </summary>
/// <param name="g">描画先</param>
	public void DrawAutoSave(bririlin.unity.ui.Graphics g)
	{
		// Draws while a save is running, and also afterwards while showSaveFrame_ is still
		// counting, so the icon stays up for a short time after saving ends.
		if (!IsAutoSaving() && showSaveFrame_ <= 0)
		{
			return;
		}
		GameView gv = GameView.GetInstance();
		g.ResetRender();
		g.SetRenderRect(gv.GetX(), gv.GetY(), gv.GetWidth(), gv.GetHeight());
		g.Scale(gv.GetScaleRatio());
		FormManager formManager = FormManager.GetInstance();
		bririlin.unity.ui.ResourceManager resource = bririlin.unity.ui.IApplication.GetCurrentApp().GetResource();
		int width = gv.GetGameWidth();
		int height = 0;
		// The icon is drawn at 13% scale; the scale matrix is pushed first and popped last, so the
		// rotation applies inside it.
		g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.13f, 0.13f, 0, 0));
		// Integer division steps the rotation by 30 every two frames: frames 0 and 1 give 0,
		// frames 2 and 3 give 30, frame 10 gives 150.
		g.PushMatrix(bririlin.unity.ui.Matrix.RotateTemporary(showSaveFrame_ / 2 * 30, 0, 0));
		resource.DrawSeb(g, width - 9, height + 10, 2);
		g.PopMatrix();
		g.PopMatrix();
		// The counter only resets once it passes 20 and no save is running, so the icon is shown
		// for at least 21 frames.
		showSaveFrame_++;
		if (showSaveFrame_ > 20 && !IsAutoSaving())
		{
			showSaveFrame_ = 0;
		}
	}
	
	/// <summary>
	/// Walks every special-race appearance time from three days before today up to now, and creates
	/// entries for any time whose 8-hour window is still open; save_.lngs[9] records the moment of
	/// the last scan.
	/// </summary>
	public void UpdateSpecialEntry(bool add = true, bool popup = true)
	{
		// With add false, the method returns before save_.lngs[9] is touched, so the next call
		// rescans the same period.
		if (!add)
		{
			return;
		}
		if (!Check(FLAG_SPECIAL_RACE))
		{
			return;
		}
		long timeMillis = GetTimeMillis();
		int[] cal = GetCalendar(UpdateSpecialEntry_tmp1, timeMillis, false);
		int year = cal[0];
		int month = cal[1];
		// Starting three days back picks up appearance times whose window began before today but
		// may still be open.
		int day = cal[2] - 3;
		bool finishFlag = false;
		while (!finishFlag)
		{
			for (int i = 0; i < EntryData.SPECIALENTRY_APPEAR_TIMING.Length; i++)
			{
				long time = GetCalendarTime(year, month, day, EntryData.SPECIALENTRY_APPEAR_TIMING[i], 0, 0, 0, false);
				// Times before the previous scan were handled by an earlier call and are skipped,
				// so the same entries are not created twice.
				if (time < save_.lngs[9])
				{
					continue;
				}
				// The first appearance time in the future ends the scan; the day counter still
				// advances once more before the outer loop exits.
				if (time > timeMillis)
				{
					finishFlag = true;
					break;
				}
				// 3600000 ms times 8 gives an 8-hour window; an appearance at 10:00 stays open
				// until 18:00, so a scan at 17:59 still creates its entries.
				long timeLength = 3600000L * 8;
				if (time + timeLength > timeMillis)
				{
					EntryData[] entries = AddSpecialEntries(time, timeLength, true);
					// The first time, the explanation event is run with the name of the first
					// entry, and no popups are shown; after that, each entry gets a popup if popup
					// is true.
					if (!CheckAlreadyEvent(AppData.EVENT_SPECIALRACE_EXPLAIN))
					{
						ExecEvent(AppData.EVENT_SPECIALRACE_EXPLAIN, entries[0].GetName(false, -1) , null);
					}
					else if (popup)
					{
						for (int j = 0; j < entries.Length; j++)
						{
							AddPopupScriptBuffer(null, 0, Language.LT("<co=0000c8><0></co>のｴﾝﾄﾘｰが始まりました", entries[j].GetName(false, -1)), null, -1, 44, 0);
						}
					}
				}
			}
			day++;
		}
		// Storing now means the next call only considers appearance times from this moment on.
		save_.lngs[9] = timeMillis;
	}
	
	/// <summary>
	/// Creates two or three linked entries. The first uses the base stats. The second receives the
	/// first as weak, so it is scaled to 70% and rerolled below the first's level. The optional
	/// third receives the first as upper, so it is scaled to 150%, rerolled above that level, and
	/// copies its circuits and prizes.
	/// </summary>
	private EntryData[] AddSpecialEntries(long beginTime, long timeLength, bool createUpper)
	{
		EntryData weak = AddSpecialEntry(beginTime, timeLength, null, null);
		EntryData normal = AddSpecialEntry(beginTime, timeLength, weak, null);
		EntryData upper = null;
		if (createUpper)
		{
			upper = AddSpecialEntry(beginTime, timeLength, null, weak);
		}
		if (upper != null)
		{
			return new EntryData[]{weak, normal, upper};
		}
		return new EntryData[]{weak, normal};
	}
	
/// <summary>
/// 隠レース平均速度を取得します．
/// </summary>
/// <returns>隠レース平均速度</returns>
	public int GetSpecialEntrySpeck()
	{
		// Base speed is 70 plus 10 for each count in save_.ints[53] above 1; gains above 600 and
		// above 900 are each halved. Example: a count of 200 gives 2060, then 600+730=1330, then
		// 900+215=1115.
		int specks = 70 + ClampMin(save_.ints[53] - 1, 0) * 10;
		if (specks > 600)
		{
			specks = 600 + (specks - 600) / 2;
		}
		if (specks > 900)
		{
			specks = 900 + (specks - 900) / 2;
		}
		return specks;
	}
	
/// <summary>
/// 隠しレースのデータを作る．
/// </summary>
/// <returns>作成されたエントリーデータ</returns>
/// <param name="weak">格下げエントリー</param>
	private EntryData AddSpecialEntry(long beginTime, long timeLength, EntryData weak, EntryData upper = null)
	{
		// Builds one type-3 entry: rolls three stats for the lead racer, fills the other slots
		// with random teams, then picks a circuit and prizes, or copies them from upper, before
		// registering the entry.
		EntryData entry = new EntryData();
		entry.type_ = 3;
		entry.appearBeginTime_ = beginTime;
		int defSpeck = GetSpecialEntrySpeck();
		if (weak != null)
		{
			// A weak entry gets 70% of the base speed and an upper entry 150%; the integer math
			// truncates, so 1115 becomes 780 or 1672.
			defSpeck = defSpeck * 70 / 100;
		}
		if (upper != null)
		{
			defSpeck = defSpeck * 150 / 100;
		}
		// Each stat is rolled between 95% minus 10 and 105% plus 10 of the target; with a target
		// of 100, the range starts at 85 and spans 30.
		int minSpeck = defSpeck * 95 / 100 - 10;
		int maxSpeck = defSpeck * 105 / 100 + 10;
		int[] statuses = new int[3];
		for (int i = 0; i < statuses.Length; i++)
		{
			statuses[i] = minSpeck + Util.Random(maxSpeck - minSpeck);
		}
		// The weak entry must rank below the entry it is based on. From level 4 up the target is
		// one level lower still, and the roll range drops by 10 until CalcLevel falls below it;
		// minSpeck stops at 0 and maxSpeck stays above minSpeck.
		if (weak != null && weak.level_ >= 2
		)
		{
			int addWeakLevel = weak.level_;
			if (weak.level_ >= 4)
			{
				addWeakLevel--;
			}
			while (EntryData.CalcLevel(statuses[0], statuses[1], statuses[2]) >= addWeakLevel)
			{
				minSpeck = ClampMin(minSpeck - 10, 0);
				maxSpeck = ClampMin(maxSpeck - 10, minSpeck + 1);
				for (int i = 0; i < statuses.Length; i++)
				{
					statuses[i] = minSpeck + Util.Random(maxSpeck - minSpeck);
				}
			}
		}
		// The upper entry must be more than one level above its base, so the range rises by 10
		// each retry until CalcLevel exceeds upper.level_ + 1.
		if (upper != null)
		{
			int addUpperLevel = upper.level_ + 1;
			while (EntryData.CalcLevel(statuses[0], statuses[1], statuses[2]) <= addUpperLevel)
			{
				minSpeck += 10;
				maxSpeck += 10;
				for (int i = 0; i < statuses.Length; i++)
				{
					statuses[i] = minSpeck + Util.Random(maxSpeck - minSpeck);
				}
			}
			entry.upperGrade_ = 1;
		}
		// The grade comes from the target speed (below 25 gives 0, 25–49 gives 1, 50 and up gives
		// 2). It selects the team group and sets the field size at 5, 6 or 7 racers.
		int grade = 0;
		if (defSpeck >= 25) grade = 1;
		if (defSpeck >= 50) grade = 2;
		List<TeamData> teams = new List<TeamData>();
		foreach (TeamData t in teamData_)
		{
			if (t != null && t.id_ != 0 && t.type_ == 0 && t.group_ == grade)
			{
				teams.Add(t);
			}
		}
		int num = 5;
		if (grade == 1) num++;
		if (grade == 2) num++;
		List<int[]> racers = new List<int[]>();
		for (int i = 0; i < num; i++)
		{
			// Each picked team is removed from the pool, so no team appears twice in one entry;
			// the pool must hold at least num teams of the grade.
			int c = Util.Random(teams.Count);
			int[] r = new int[15];
			// All racer fields start at -1. Only racer 0 gets explicit stats, which later set the
			// circuit and prize difficulty.
			Util.ArrayInit(r, -1);
			r[EntryData.RACER_TEAM] = teams[c].id_;
			r[EntryData.RACER_CAR] = -1;
			r[EntryData.RACER_CHARA] = teams[c].driver_;
			if (i == 0)
			{
				r[EntryData.RACER_SPEED] = statuses[0];
				r[EntryData.RACER_ACCEL] = statuses[1];
				r[EntryData.RACER_CURVE] = statuses[2];
			}
			teams.RemoveAt(c);
			racers.Add(r);
		}
		entry.racers_ = racers.ToArray();
		if (upper != null)
		{
			entry.circuits_ = Util.ArrayCopy(upper.circuits_);
			entry.prizeItemFirst_ = Util.ArrayCopy(upper.prizeItemFirst_);
			entry.prizeParticFirst_ = Util.ArrayCopy(upper.prizeParticFirst_);
			// The copied first-prize quantity is doubled, so the upper entry pays twice what its
			// base entry does for the same item.
			entry.prizeItemFirst_[0][1] *= 2;
		}
		else
		{
			int[] circuit = new int[8];
			// grd is the truncated average of the lead racer's three stats; it drives both the
			// circuit rank limit and the prize tier.
			int grd = (entry.racers_[0][EntryData.RACER_SPEED] + entry.racers_[0][EntryData.RACER_ACCEL] + entry.racers_[0][EntryData.RACER_CURVE]) / 3;
			List<int[]> list = new List<int[]>();
			List<int[]> list2 = new List<int[]>();
			int easeStart = 0;
			int easeEnd = 12;
			int easeRange = 999;
			// Circuits qualify only if their rank_ is at most easIdx, and their rank is compared
			// with it again for extra laps.
			int easIdx = Graph.Easing(easeStart, easeEnd, easeRange, grd, 0);
			// Marks circuits already used by existing type-3 entries, so the first pass can prefer
			// circuits not yet in use.
			bool[] cHasEntries = new bool[circuitData_.Length];
			for (int t = 0; t < entryData_.Length; t++)
			{
				EntryData er = entryData_[t];
				if (er != null && er.type_ == 3)
				{
					cHasEntries[er.GetCircuit(-1).id_] = true;
				}
			}
			// The first pass skips circuits in use and the second allows them; the second pass
			// runs only when the first found no candidate in either list.
			for (int checkEntry = 0; checkEntry < 2; checkEntry++)
			{
				for (int t = 0; t < circuitData_.Length; t++)
				{
					CircuitData c = circuitData_[t];
					if (c == null || easIdx < c.rank_)
					{
						continue;
					}
					if (c.Check(4L))
					{
						continue;
					}
					if (checkEntry == 0 && cHasEntries[c.id_])
					{
						continue;
					}
					// Each candidate is {circuit id, weather, weight}. Weather 0 has weight 100;
					// weather 1 is added with weight 30 when allowed; weather 2 goes to list2 with
					// weight 30.
					list.Add(new int[]{c.id_, 0, 100});
					if (c.weatherRatios_[0] > 0 && c.GetRoad(0) == 0)
					{
						list.Add(new int[]{c.id_, 1, 30});
					}
					if (c.weatherRatios_[1] > 0 && c.GetRoad(2) == 3)
					{
						list2.Add(new int[]{c.id_, 2, 30});
					}
				}
				if (list.Count > 0 || list2.Count > 0)
				{
					break;
				}
			}
			// Weather-2 candidates replace the main list when it is empty, and otherwise with a
			// 10% chance.
			if (list2.Count > 0)
			{
				if (list.Count == 0 || Util.Random(100) < 10)
				{
					list = list2;
				}
			}
			int totalRate = 0;
			for (int t = 0; t < list.Count; t++)
			{
				totalRate += list[t][2];
			}
			// Weighted pick: with weights 100, 30, 100 the total is 230; a roll of 120 passes the
			// running sums 100 and 130, so index 1 is chosen. ch is then reused as that index.
			int ch = Util.Random(totalRate);
			totalRate = 0;
			for (int t = 0; t < list.Count; t++)
			{
				totalRate += list[t][2];
				if (ch < totalRate)
				{
					ch = t;
					break;
				}
			}
			CircuitData cd = circuitData_[list[ch][0]];
			circuit[EntryData.CIRCUIT_ID] = cd.id_;
			circuit[EntryData.CIRCUIT_WEATHER] = list[ch][1];
			circuit[EntryData.CIRCUIT_LAPS] = cd.lapsMin_;
			circuit[EntryData.CIRCUIT_TIMEZONE] = cd.hasLight_ ? 1 : 1;
			// On a lit circuit the time zone becomes 3 with a 10% chance, 2 with another 10%, and
			// otherwise stays at 1.
			if (cd.hasLight_)
			{
				int modeRnd = Util.Random(100);
				if (modeRnd < 10)
				{
					circuit[EntryData.CIRCUIT_TIMEZONE] = 3;
				}
				else if (modeRnd < 20)
				{
					circuit[EntryData.CIRCUIT_TIMEZONE] = 2;
				}
			}
			circuit[EntryData.CIRCUIT_TEMPER] = EntryData.GetRandomTempertature(cd, circuit[EntryData.CIRCUIT_TIMEZONE], circuit[EntryData.CIRCUIT_WEATHER]);
			// The more easIdx exceeds the circuit's rank, the more laps can be added: each
			// threshold of 3, 6 and 9 gives a 50% chance of one extra lap, so at most 3.
			int addRank = easIdx - cd.rank_;
			if (addRank >= 9 && Util.Random(2) == 0)
			{
				circuit[EntryData.CIRCUIT_LAPS] += 1;
			}
			if (addRank >= 6 && Util.Random(2) == 0)
			{
				circuit[EntryData.CIRCUIT_LAPS] += 1;
			}
			if (addRank >= 3 && Util.Random(2) == 0)
			{
				circuit[EntryData.CIRCUIT_LAPS] += 1;
			}
			int road = cd.GetRoad(circuit[EntryData.CIRCUIT_WEATHER]);
			entry.circuits_ = new int[][]{circuit};
			int[] prizeFirst = MakeSpecialPrize(grd, false, null);
			// The first prize is rerolled while it is similar to the first prize stored from the
			// previous special entry, so consecutive entries vary their top reward.
			if (save_.ints[128] != -1)
			{
				ItemData id = itemData_[save_.ints[128]];
				while (id.IsSimilar(itemData_[prizeFirst[0]]))
				{
					prizeFirst = MakeSpecialPrize(grd, false, null);
				}
			}
			int[] prizePartic = MakeSpecialPrize(grd, true, null);
			// The participation prize is rerolled until it is not similar to the first prize.
			while (itemData_[prizeFirst[0]].IsSimilar(itemData_[prizePartic[0]]))
			{
				prizePartic = MakeSpecialPrize(grd, true, null);
			}
			save_.ints[128] = prizeFirst[0];
			entry.prizeItemFirst_ = new int[1][];
			// Prizes are stored as a packed item reference plus a quantity, one row each for first
			// place and participation.
			entry.prizeItemFirst_[0] = new int[]{PackElements(new DataPack(itemData_[prizeFirst[0]])), prizeFirst[1]};
			entry.prizeParticFirst_ = new int[1][];
			entry.prizeParticFirst_[0] = new int[]{PackElements(new DataPack(itemData_[prizePartic[0]])), prizePartic[1]};
		}
		// appearBeginTime_ is set again after NewGame, along with the window length, before the
		// entry is named and added.
		entry.NewGame();
		entry.appearBeginTime_ = beginTime;
		entry.appearTimeLength_ = timeLength;
		entry.new_ = true;
		entry.ResetName();
		entry.SetAutoData(true);
		entry.ResetRandomAudience();
		AddEntry(entry, true);
		return entry;
	}

	/// <summary>
	/// Builds a type-7 entry the same way as AddSpecialEntry without the weak and upper scaling. It
	/// differs in the circuit search: there is no Check(4L) filter, and circuits used by existing
	/// type-7 entries are also treated as taken.
	/// </summary>
	private EntryData AddSpecialGrandPrix(long beginTime, long timeLength)
	{
		EntryData entry = new EntryData();
		entry.type_ = 7;
		entry.appearBeginTime_ = beginTime;
		int defSpeck = GetSpecialEntrySpeck();
		int minSpeck = defSpeck * 95 / 100 - 10;
		int maxSpeck = defSpeck * 105 / 100 + 10;
		int[] statuses = new int[3];
		for (int i = 0; i < statuses.Length; i++)
		{
			statuses[i] = minSpeck + Util.Random(maxSpeck - minSpeck);
		}
		int grade = 0;
		if (defSpeck >= 25) grade = 1;
		if (defSpeck >= 50) grade = 2;
		List<TeamData> teams = new List<TeamData>();
		foreach (TeamData t in teamData_)
		{
			if (t != null && t.id_ != 0 && t.type_ == 0 && t.group_ == grade)
			{
				teams.Add(t);
			}
		}
		int num = 5;
		if (grade == 1) num++;
		if (grade == 2) num++;
		List<int[]> racers = new List<int[]>();
		for (int i = 0; i < num; i++)
		{
			int c = Util.Random(teams.Count);
			int[] r = new int[15];
			Util.ArrayInit(r, -1);
			r[EntryData.RACER_TEAM] = teams[c].id_;
			r[EntryData.RACER_CAR] = -1;
			r[EntryData.RACER_CHARA] = teams[c].driver_;
			if (i == 0)
			{
				r[EntryData.RACER_SPEED] = statuses[0];
				r[EntryData.RACER_ACCEL] = statuses[1];
				r[EntryData.RACER_CURVE] = statuses[2];
			}
			teams.RemoveAt(c);
			racers.Add(r);
		}
		entry.racers_ = racers.ToArray();
		int[] circuit = new int[8];
		int grd = (entry.racers_[0][EntryData.RACER_SPEED] + entry.racers_[0][EntryData.RACER_ACCEL] + entry.racers_[0][EntryData.RACER_CURVE]) / 3;
		List<int[]> list = new List<int[]>();
		List<int[]> list2 = new List<int[]>();
		int easeStart = 0;
		int easeEnd = 12;
		int easeRange = 999;
		int easIdx = Graph.Easing(easeStart, easeEnd, easeRange, grd, 0);
		bool[] cHasEntries = new bool[circuitData_.Length];
		for (int t = 0; t < entryData_.Length; t++)
		{
			EntryData er = entryData_[t];
			if (er != null && er.type_ == 3)
			{
				cHasEntries[er.GetCircuit(-1).id_] = true;
			}
			if (er != null && er.type_ == 7)
			{
				// Grand-prix entries can hold several circuits, so each one is marked as in use.
				for (int j=0; j<er.circuits_.Length; ++j)
				{
					cHasEntries[er.GetCircuit(j).id_] = true;
				}
			}
		}
		for (int checkEntry = 0; checkEntry < 2; checkEntry++)
		{
			for (int t = 0; t < circuitData_.Length; t++)
			{
				CircuitData c = circuitData_[t];
				if (c == null || easIdx < c.rank_)
				{
					continue;
				}
				if (checkEntry == 0 && cHasEntries[c.id_])
				{
					continue;
				}
				list.Add(new int[]{c.id_, 0, 100});
				if (c.weatherRatios_[0] > 0 && c.GetRoad(0) == 0)
				{
					list.Add(new int[]{c.id_, 1, 30});
				}
				if (c.weatherRatios_[1] > 0 && c.GetRoad(2) == 3)
				{
					list2.Add(new int[]{c.id_, 2, 30});
				}
			}
			if (list.Count > 0 || list2.Count > 0)
			{
				break;
			}
		}
		if (list2.Count > 0)
		{
			if (list.Count == 0 || Util.Random(100) < 10)
			{
				list = list2;
			}
		}
		int totalRate = 0;
		for (int t = 0; t < list.Count; t++)
		{
			totalRate += list[t][2];
		}
		int ch = Util.Random(totalRate);
		totalRate = 0;
		for (int t = 0; t < list.Count; t++)
		{
			totalRate += list[t][2];
			if (ch < totalRate)
			{
				ch = t;
				break;
			}
		}
		CircuitData cd = circuitData_[list[ch][0]];
		circuit[EntryData.CIRCUIT_ID] = cd.id_;
		circuit[EntryData.CIRCUIT_WEATHER] = list[ch][1];
		circuit[EntryData.CIRCUIT_LAPS] = cd.lapsMin_;
		circuit[EntryData.CIRCUIT_TIMEZONE] = cd.hasLight_ ? 1 : 1;
		if (cd.hasLight_)
		{
			int modeRnd = Util.Random(100);
			if (modeRnd < 10)
			{
				circuit[EntryData.CIRCUIT_TIMEZONE] = 3;
			}
			else if (modeRnd < 20)
			{
				circuit[EntryData.CIRCUIT_TIMEZONE] = 2;
			}
		}
		circuit[EntryData.CIRCUIT_TEMPER] = EntryData.GetRandomTempertature(cd, circuit[EntryData.CIRCUIT_TIMEZONE], circuit[EntryData.CIRCUIT_WEATHER]);
		int addRank = easIdx - cd.rank_;
		if (addRank >= 9 && Util.Random(2) == 0)
		{
			circuit[EntryData.CIRCUIT_LAPS] += 1;
		}
		if (addRank >= 6 && Util.Random(2) == 0)
		{
			circuit[EntryData.CIRCUIT_LAPS] += 1;
		}
		if (addRank >= 3 && Util.Random(2) == 0)
		{
			circuit[EntryData.CIRCUIT_LAPS] += 1;
		}
		int road = cd.GetRoad(circuit[EntryData.CIRCUIT_WEATHER]);
		entry.circuits_ = new int[][]{circuit};
		int[] prizeFirst = MakeSpecialPrize(grd, false, null);
		if (save_.ints[128] != -1)
		{
			ItemData id = itemData_[save_.ints[128]];
			while (id.IsSimilar(itemData_[prizeFirst[0]]))
			{
				prizeFirst = MakeSpecialPrize(grd, false, null);
			}
		}
		int[] prizePartic = MakeSpecialPrize(grd, true, null);
		while (itemData_[prizeFirst[0]].IsSimilar(itemData_[prizePartic[0]]))
		{
			prizePartic = MakeSpecialPrize(grd, true, null);
		}
		save_.ints[128] = prizeFirst[0];
		entry.prizeItemFirst_ = new int[1][];
		entry.prizeItemFirst_[0] = new int[]{PackElements(new DataPack(itemData_[prizeFirst[0]])), prizeFirst[1]};
		entry.prizeParticFirst_ = new int[1][];
		entry.prizeParticFirst_[0] = new int[]{PackElements(new DataPack(itemData_[prizePartic[0]])), prizePartic[1]};

		entry.NewGame();
		entry.appearBeginTime_ = beginTime;
		entry.appearTimeLength_ = timeLength;
		entry.new_ = true;
		entry.ResetName();
		entry.SetAutoData(true);
		entry.ResetRandomAudience();
		AddEntry(entry, true);
		return entry;
	}
	
/// <summary>
/// 特別な賞品を決める（最優先して、卵、インゴット、本、ついで800-1200s、最後はエボルタ)
/// </summary>
	public int[] MakeSpecialPrize(int speck, bool partic, EntryData week = null)
	{
		// Returns {id, quantity}. The id is either an item id from the egg, ingot or book tables,
		// or one of the fixed ids 1 to 4 that come with a computed amount. A week entry can force
		// the choice.
		int id = -1;
		int max = 1;
		ItemData[] eis = null;
		// Weights for the five prize kinds: eggs, ingots, books, id 1 and id 4, in that order;
		// index 3 and above fall to the two computed-amount branches.
		int[] rates = new int[]{30, 10, 10, 20, 5};
		// Only speed above 70 raises the computed amounts; below that, specialSpeck is 0.
		int specialSpeck = ClampMin(speck - 70, 0);
		int rnd = Util.RandomChoice(rates);
		// A week id of 113 forces eggs and 110 forces books; 111 and 112 are handled below instead
		// of the roll.
		if (week != null)
		{
			if (week.id_ == 113)
			{
				rnd = 0;
			}
			if (week.id_ == 110)
			{
				rnd = 2;
			}
		}
		if (week != null && week.id_ == 111)
		{
			id = 3;
			max = Util.GetRoundValue((int)(1000 + specialSpeck * 100 + specialSpeck * specialSpeck * 0.2f));
		}
		else if (week != null && week.id_ == 112)
		{
			// Week 112 returns at once with quantity 25 (2000/80). For a participation prize the
			// id becomes -1, and the 30% reduction further down is not applied.
			id = 2;
			max = 2000 / 80;
			if (partic)
			{
				id = -1;
			}
			return new int[]{
				      id,
				    max
			  };
		}
		else if (rnd == 0)
		{
			eis = eggItemData_;
		}
		else if (rnd == 1)
		{
			eis = ingotItemData_;
		}
		else if (rnd == 2)
		{
			eis = bookItemData_;
		}
		else if (rnd == 3)
		{
			id = 1;
			max = Util.GetRoundValue((int)(20 + specialSpeck * 0.1f));
		}
		else
		{
			id = 4;
			max = Util.GetRoundValue((int)(200 + specialSpeck * 0.05f + specialSpeck * specialSpeck * 0.001f));
		}
		if (eis != null)
		{
			// Participation prizes use half the speed, so they come from a lower tier of the same
			// table.
			if (partic)
			{
				speck = speck * 50 / 100;
			}
			// Maps speed above 70 onto the table in hundredths of a tier. With 5 items, speed 485
			// gives 100 + 415*4*100/830 = 300, which is tier 3 with no fractional chance of tier
			// 4.
			int rndSpeck = 100 + ClampMin(speck - 70, 0) * (eis.Length - 1) * 100 / 830;
			int start = ClampMax(rndSpeck / 100, eis.Length - 1);
			// The last two digits of rndSpeck give the percent chance of moving up one tier; the
			// tier is capped at the last item.
			if (Util.Random(100) < rndSpeck % 100)
			{
				start = ClampMax(start + 1, eis.Length - 1);
			}
			id = eis[start].id_;
			max = 1;
			// Speed beyond the top tier adds rolls for extra quantity. Each 100 of the halved
			// excess is one chance to add 1, and the total is capped at 3.
			if (rndSpeck > eis.Length * 100)
			{
				rndSpeck -= eis.Length * 100;
				rndSpeck /= 2;
				for (; rndSpeck > 0; rndSpeck -= 100)
				{
					if (Util.Random(100) < rndSpeck)
					{
						max++;
					}
				}
				max = ClampMax(max, 3);
			}
		}
		else if (partic)
		{
			// Computed-amount prizes are cut to 30% for participation, then rounded with
			// GetRoundValue.
			max = Util.GetRoundValue(max * 30 / 100);
		}
		return new int[]{
			    id,
			  max
		  };
	}
	
	/// <summary>
	/// Draws a millisecond duration as seconds, m:ss, or h:mm:ss with number sprite set 138.
	/// Example: 3725000 ms is 3725 s, which gives ":05", then 62 minutes, then "1:02:05".
	/// </summary>
	public void DrawTimeDigital(bririlin.unity.ui.Graphics g, float x, float y, long time, int anchor
 = 0
 )
	{
		// Fractions of a second are dropped by the integer division.
		time /= 1000;
		string text = string.Empty;
		if (time < 60)
		{
			text = string.Empty + time;
		}
		else
		{
			text = ":" + StringUtil.FormatString(string.Empty + time % 60, 2, '0');
			time /= 60;
			if (time < 60)
			{
				text = time + text;
			}
			else
			{
				// In the hours form the minutes are zero-padded to two digits; in the minutes-only
				// form they are not, so 125 s shows as "2:05".
				text = time / 60 + ":" + StringUtil.FormatString(string.Empty + time % 60, 2, '0') + text;
			}
		}
		DrawNumImage(g, 138, text, x, y, 0, anchor);
	}
	
	/// <summary>
	/// Same formatting as DrawTimeDigital, drawn with number sprite set 186.
	/// </summary>
	public void DrawTimeDigital2(bririlin.unity.ui.Graphics g, float x, float y, long time, int anchor
 = 0
 )
	{
		time /= 1000;
		string text = string.Empty;
		if (time < 60)
		{
			text = string.Empty + time;
		}
		else
		{
			text = ":" + StringUtil.FormatString(string.Empty + time % 60, 2, '0');
			time /= 60;
			if (time < 60)
			{
				text = time + text;
			}
			else
			{
				text = time / 60 + ":" + StringUtil.FormatString(string.Empty + time % 60, 2, '0') + text;
			}
		}
		DrawNumImage(g, 186, text, x, y, 0, anchor);
	}
	
	/// <summary>
	/// reserveTask_ works as a stack; ProcessReserveTask always takes the most recently pushed
	/// task.
	/// </summary>
	public void PushReserveTask(ReserveTask task)
	{
		reserveTask_.Add(task);
	}
	/// <summary>
	/// Removes a specific task wherever it sits, without running it.
	/// </summary>
	public void PopReserveTask(ReserveTask task)
	{
		reserveTask_.Remove(task);
	}
	public void PopReserveTask()
	{
		if (reserveTask_.Count > 0)
		{
			reserveTask_.RemoveAt(reserveTask_.Count - 1);
		}
	}
	
	/// <summary>
	/// Pops and applies the newest task; the task is removed before it is applied.
	/// </summary>
	public void ProcessReserveTask()
	{
		if (reserveTask_.Count <= 0)
		{
			return;
		}
		ReserveTask task = Enumerable.Last(reserveTask_);
		PopReserveTask();
		if (task.type_ == ReserveTask.Type.Training)
		{
			Character c = task.data_[0].Get<data.Character>();
			TrainingData training = task.data_[1].Get<data.TrainingData>();
			long[] v = task.args_[0];
			long fuel = task.args_[1][0];
			// A negative training cost means the training pays out: fuel is reported and added as
			// money.
			if (training.cost_ < 0)
			{
				AddReport(0, 2, fuel);
				AddMoney(fuel);
			}
			// Energy drops by the training's stamina cost but never below 0.
			c.energy_ = ClampMin(c.energy_ - training.stamina_, 0);
			for (int i = 0; i < v.Length; i++)
			{
				// Each delta is added to both the current status and the running training total
				// for the same index.
				int status = (int)v[i];
				c.status_[i] += status;
				c.trainingStatus_[i] += status;
			}
		}
		else if (task.type_ == ReserveTask.Type.SkillLvup)
		{
			Character c = task.data_[0].Get<data.Character>();
			SkillData skill = task.data_[1].Get<data.SkillData>();
			c.skillLevels_[skill.id_]++;
		}
	}
	/// <summary>
	/// Applies every reserved task, newest first, until the stack is empty.
	/// </summary>
	public void ProcessReserveTaskAll()
	{
		while (reserveTask_.Count > 0)
		{
			ProcessReserveTask();
		}
	}
	
	/// <summary>
	/// Draws a value alone; a max of -1 turns off the "/max" part.
	/// </summary>
	public void DrawNumFuel(bririlin.unity.ui.Graphics g, int value, float x, float y, ItemData resource, int anchor = 0)
	{
		DrawNumFuelMax(g, string.Empty, value, -1, string.Empty, x, y, resource, anchor);
	}
	
	public void DrawNumFuelMax(bririlin.unity.ui.Graphics g, int value, int max, float x, float y, ItemData resource, int anchor = 0)
	{
		DrawNumFuelMax(g, string.Empty, value, max, string.Empty, x, y, resource, anchor);
	}
	
	/// <summary>
	/// Draws header, value, optional separator and max, and footer with number sprite set 102. The
	/// total width is measured first for anchoring; the sprites are then placed right to left.
	/// </summary>
	public void DrawNumFuelMax(bririlin.unity.ui.Graphics g, string header, int value, int max, string footer, float x, float y, ItemData resource, int anchor = 0)
	{
		int p = 102;
		// Both numbers are converted to the item's unit before their digits are counted, so the
		// width matches the text that is drawn.
		value = (int)ChangeMeasurementSystem(value, resource.unit_);
		if (max != -1)
		{
			max = (int)ChangeMeasurementSystem(max, resource.unit_);
		}
		Matrix m = g.GetLocalMatrix(null);
		int[] numImage = resCom_.seb[p].GetSprite(0, 0);
		float numWidth = numImage[bririlin.unity.ui.Graphics.SPR_W];
		float numHeight = numImage[bririlin.unity.ui.Graphics.SPR_H];
		int valueFigure = Util.GetNumFigures(value);
		// One comma for every three digits after the first: 12345 has 5 figures and 1 comma, so
		// the value is 5 digit widths plus 6.
		int valueComma = (valueFigure - 1) / 3;
		int max2 = 0;
		int maxC = 0;
		if (max != -1)
		{
			max2 = Util.GetNumFigures(max);
			maxC = (max2 - 1) / 3;
		}
		int commaWidth = 6;
		float width = valueFigure * numWidth + valueComma * commaWidth;
		if (max != -1)
		{
			// Sprite index 12 is the separator between value and max; it gets 1 pixel of space on
			// each side.
			width += max2 * numWidth + maxC * commaWidth + resCom_.seb[p].GetSprite(10 + 2, 0)[bririlin.unity.ui.Graphics.SPR_W] + 2;
		}
		for (int i = 0; i < header.Length; i++)
		{
			// Header and footer characters map to sprite indices by subtracting 48, so '0' to '9'
			// map to sprites 0 to 9; other characters give other indices.
			width += resCom_.seb[p].GetSprite((int)(header[i]) - 48, 0)[bririlin.unity.ui.Graphics.SPR_W];
		}
		if (header.Length > 0)
		{
			width += 1;
		}
		if (footer.Length > 0)
		{
			width += 1;
		}
		for (int i = 0; i < footer.Length; i++)
		{
			width += resCom_.seb[p].GetSprite((int)(footer[i]) - 48, 0)[bririlin.unity.ui.Graphics.SPR_W];
		}
		float tmpX = x;
		float tmpY = y;
		x = 0;
		y = 0;
		// Anchor flags turn the start into an offset from the given point: HCENTER shifts it left
		// by half the width and RIGHT by the full width; VCENTER and BOTTOM shift it up similarly.
		if ((anchor & bririlin.unity.ui.Graphics.HCENTER) != 0)
		{
			x = -width / 2;
		}
		else if ((anchor & bririlin.unity.ui.Graphics.RIGHT) != 0)
		{
			x = -width;
		}
		if ((anchor & bririlin.unity.ui.Graphics.VCENTER) != 0)
		{
			y = -numHeight / 2;
		}
		else if ((anchor & bririlin.unity.ui.Graphics.BOTTOM) != 0)
		{
			y = -numHeight;
		}
		g.PushMatrix(null);
		// Drawing starts at the right edge, and each sprite is right-anchored; x moves left by
		// that sprite's width after it is drawn.
		x += width;
		for (int i = footer.Length - 1; i >= 0; i--)
		{
			g.SetMatrix(Matrix.Translate(x, y));
			resCom_.DrawSebAnchor(g, tmpX, tmpY, p, (int)(footer[i]) - 48, bririlin.unity.ui.Graphics.RIGHT);
			x -= resCom_.seb[p].GetSprite((int)(footer[i]) - 48, 0)[bririlin.unity.ui.Graphics.SPR_W];
		}
		if (footer.Length > 0)
		{
			x -= 1;
		}
		int c;
		if (max != -1)
		{
			c = max;
			for (int i = 0; i < max2; i++)
			{
				// A comma goes in before every fourth, seventh and later digit counted from the
				// right, drawn 1 pixel lower than the digits.
				if (i > 0 && i % 3 == 0)
				{
					g.SetMatrix(Matrix.Translate(x, y + 1));
					resCom_.DrawSebAnchor(g, tmpX, tmpY, p, 10, bririlin.unity.ui.Graphics.RIGHT);
					x -= commaWidth;
				}
				g.SetMatrix(Matrix.Translate(x, y));
				resCom_.DrawSebAnchor(g, tmpX, tmpY, p, c % 10, bririlin.unity.ui.Graphics.RIGHT);
				c /= 10;
				x -= numWidth;
			}
			x -= 1;
			g.SetMatrix(Matrix.Translate(x, y));
			resCom_.DrawSebAnchor(g, tmpX, tmpY, p, 10 + 2, bririlin.unity.ui.Graphics.RIGHT);
			x -= resCom_.seb[p].GetSprite(10 + 2, 0)[bririlin.unity.ui.Graphics.SPR_W];
			x -= 1;
		}
		// The value's digits are drawn last before the header, from the ones digit leftward; a
		// value of 0 still has one figure.
		c = value;
		for (int i = 0; i < valueFigure; i++)
		{
			if (i > 0 && i % 3 == 0)
			{
				g.SetMatrix(Matrix.Translate(x, y + 1));
				resCom_.DrawSebAnchor(g, tmpX, tmpY, p, 10, bririlin.unity.ui.Graphics.RIGHT);
				x -= commaWidth;
			}
			g.SetMatrix(Matrix.Translate(x, y));
			resCom_.DrawSebAnchor(g, tmpX, tmpY, p, c % 10, bririlin.unity.ui.Graphics.RIGHT);
			c /= 10;
			x -= numWidth;
		}
		if (header.Length > 0)
		{
			x -= 1;
		}
		for (int i = header.Length - 1; i >= 0; i--)
		{
			g.SetMatrix(Matrix.Translate(x, y));
			resCom_.DrawSebAnchor(g, tmpX, tmpY, p, (int)(header[i]) - 48, bririlin.unity.ui.Graphics.RIGHT);
			x -= resCom_.seb[p].GetSprite((int)(header[i]) - 48, 0)[bririlin.unity.ui.Graphics.SPR_W];
		}
		g.PopMatrix();
	}
	
	/// <summary>
	/// Draws a number followed by a "CC" sprite (index 10 of sprite set 140), using the same
	/// anchoring and right-to-left placement as DrawNumFuelMax.
	/// </summary>
	public void DrawNumCC(bririlin.unity.ui.Graphics g, int value, float x, float y, int anchor
 = 0
 )
	{
		int p = 140;
		Matrix m = g.GetLocalMatrix(null);
		int[] numImage = resCom_.seb[p].GetSprite(0, 0);
		// Digit and CC widths are each reduced by 2 so neighbouring sprites overlap slightly;
		// there are no commas here.
		float numWidth = numImage[bririlin.unity.ui.Graphics.SPR_W] - 2;
		float numHeight = numImage[bririlin.unity.ui.Graphics.SPR_H];
		float ccWidth = resCom_.seb[p].GetSprite(10, 0)[bririlin.unity.ui.Graphics.SPR_W] - 2;
		int valueFigure = Util.GetNumFigures(value);
		float width = valueFigure * numWidth + ccWidth - 0.1f;
		float tmpX = x;
		float tmpY = y;
		x = 0;
		y = 0;
		if ((anchor & bririlin.unity.ui.Graphics.HCENTER) != 0)
		{
			x = -width / 2;
		}
		else if ((anchor & bririlin.unity.ui.Graphics.RIGHT) != 0)
		{
			x = -width;
		}
		if ((anchor & bririlin.unity.ui.Graphics.VCENTER) != 0)
		{
			y = -numHeight / 2;
		}
		else if ((anchor & bririlin.unity.ui.Graphics.BOTTOM) != 0)
		{
			y = -numHeight;
		}
		g.PushMatrix(null);
		x += width;
		g.SetMatrix(Matrix.Translate(x, y));
		resCom_.DrawSebAnchor(g, tmpX, tmpY, p, 10, bririlin.unity.ui.Graphics.RIGHT);
		x -= ccWidth;
		int c = value;
		for (int i = 0; i < valueFigure; i++)
		{
			g.SetMatrix(Matrix.Translate(x, y));
			resCom_.DrawSebAnchor(g, tmpX, tmpY, p, c % 10, bririlin.unity.ui.Graphics.RIGHT);
			c /= 10;
			x -= numWidth;
		}
		g.PopMatrix();
	}

/// <summary>
/// 対人レースの結果を表示して、結果を処理します
/// </summary>
/// <param name="entry">エントリー</param>
	public void ProcessMatchRaceResult(EntryData entry)
	{
		// A value of 1 means this result has already been processed, and the method sets it at the
		// end, so repeated calls have no effect.
		if (save_.ints[86] == 1)
		{
			return;
		}
		// A revenge match uses battleMatchLog_; otherwise the newest log in matchLog_[1] is
		// updated.
		BattleLog battleLog = battleMatchLog_ != null ? battleMatchLog_ : Enumerable.Last(matchLog_[1]);
		TeamData td = teamData_[entry.racers_[0][EntryData.RACER_TEAM]];
		Character c = characters_[entry.racers_[0][EntryData.RACER_CHARA]];
		OnlineTeam onlineTeam = td.onlineTeam_;
		// Only a win writes result_ and new scores; a loss leaves the log's stored scores as they
		// are.
		bool winning = save_.ints[81] == 1;
		if (winning)
		{
			battleLog.result_ = 1;
			if (battleMatchLog_ == null)
			{
				int[] scores = GetLeagueResultScores(onlineTeam, true);
				battleLog.myScore_ = scores[0];
				battleLog.vsScore_ = scores[1];
			}
			else
			{
				// 復讐戦
				if (battleLog.isRevenge_)
				{
					// If the log was already a revenge, its old revenge score is taken off the
					// total first, so only the latest revenge score counts.
					save_.ints[82] -= battleLog.revengeScore_;
				}
				int[] scores = GetLeagueResultScores(onlineTeam, true);
				battleLog.revengeScore_ = scores[0];
				save_.ints[82] += battleLog.revengeScore_;
			}
		}
		if (battleMatchLog_ == null)
		{
			// For a normal match, the log's score is added to the running total even on a loss,
			// and the total is clamped at 0.
			save_.ints[82] = ClampMin(save_.ints[82] + battleLog.myScore_, 0);
		}
		// The result screen is pushed only when the flag is 0; any other value except 1 still
		// updates the scores but shows no form.
		if (save_.ints[86] == 0)
		{
			SubForm form = new SubForm(128);
			form.entry_ = entry;
			form.battleLog_ = battleLog;
			form.onlineTeam_ = teamData_[entry.racers_[0][EntryData.RACER_TEAM]].onlineTeam_;
			Push(form);
		}
		save_.ints[86] = 1;
	}
	
	/// <summary>
	/// Runs the match-race update with its argument set to true, for use as a thread entry point.
	/// </summary>
	public void ConnectMatchRaceUpdate_Thread()
	{
		ConnectMatchRaceUpdate(true);
	}
}
}
