using System.Collections.Generic;
using data;
using game;
using game.map;
using bririlin.unity.form;
using bririlin.unity.ui;
using form;
using Graphics = bririlin.unity.ui.Graphics;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>Called once on the UI thread when a new game is made; nothing here says what account it sets.</summary>
		public void SetRandomAccount()
		{
		}

		/// <summary>
		/// Draws a chip model's sprite with its frame, as the map draws the chip (unlit). x, y is
		/// the top left of the model's first cell (MapChip.GetDrawX/Y); with center it is the
		/// middle of the model's cells instead, so models of any size sit in the same place.
		/// still draws the frame the model's rotation starts from (GetBaseFrame) instead of the
		/// animation frame. allLayers false draws only the model's solid layers when it has any.
		/// </summary>
		public void DrawChipModel(Graphics g, ChipModel model, int x, int y, bool center, int frame, bool still, bool allLayers)
		{
			if (model == null)
			{
				return;
			}
			if (center)
			{
				int wn = model.GetWidthNum() - 1;
				int hn = model.GetHeightNum() - 1;
				x = x - (-wn + hn) * 30 / 2 - 30;
				y = y - (-wn - hn) * 15 / 4 - 15;
			}
			if (still)
			{
				frame = model.GetBaseFrame(frame);
			}
			Seb seb = model.GetSeb();
			Image[] img = model.GetResource().img;
			if (allLayers || model.solidLayers_ == null || model.solidLayers_.Length == 0)
			{
				seb.DrawFrame(g, x, y, img, frame, -1);
				return;
			}
			for (int i = 0; i < model.solidLayers_.Length; i++)
			{
				seb.DrawFrame(g, x, y, img, frame, model.solidLayers_[i]);
			}
		}

		/// <summary>
		/// A chip model in its own animation frame (model.frame_), all layers.
		/// </summary>
		public void DrawChipModel(Graphics g, ChipModel model, int x, int y, bool center = false, bool still = false)
		{
			if (model == null)
			{
				return;
			}
			DrawChipModel(g, model, x, y, center, model.frame_, still, true);
		}

		/// <summary>
		/// A building as it stands: its model in the building's frame, with the sprite of its level.
		/// </summary>
		public void DrawChipModel(Graphics g, Building building, int x, int y, bool center)
		{
			if (building == null)
			{
				return;
			}
			ChipModel model = building.model_;
			if (center)
			{
				int wn = model.GetWidthNum() - 1;
				int hn = model.GetHeightNum() - 1;
				x = x - (-wn + hn) * 30 / 2 - 30;
				y = y - (-wn - hn) * 15 / 4 - 15;
			}
			ResourceManager res = building.GetResource();
			res.seb[building.GetSebId() % 1000].DrawFrame(g, x, y, res.img, building.frame_, -1);
		}

		/// <summary>
		/// The cars the team can hold: what its finished garages (CHIP_GARAGE) give.
		/// </summary>
		public int GetCarMax()
		{
			int result = 0;
			if (mapFactory_ == null || mapFactory_.modelBuildings_ == null)
			{
				return result;
			}
			foreach (Building b in mapFactory_.modelBuildings_[CHIP_GARAGE])
			{
				if (!b.IsConstructing())
				{
					result += b.GetValue(false);
				}
			}
			return result;
		}

		/// <summary>
		/// The average level of the team's drivers (save_.ints[SAVEI_AVG_DRIVER_LEVEL]) and
		/// mechanics (save_.ints[SAVEI_AVG_MECHANINC_LEVEL]).
		/// </summary>
		public void UpdateAvgLevel()
		{
			int driverTotal = 0;
			int drivers = 0;
			int mechanicTotal = 0;
			int mechanics = 0;
			foreach (Character chara in characters_)
			{
				if (chara == null || chara.team_ != teamData_[0])
				{
					continue;
				}
				if (chara.Check(Character.FLAG_DRIVER))
				{
					driverTotal += chara.level_;
					drivers++;
				}
				if (chara.Check(Character.FLAG_MECHANIC))
				{
					mechanicTotal += chara.level_;
					mechanics++;
				}
			}
			save_.ints[SAVEI_AVG_DRIVER_LEVEL] = drivers == 0 ? 0 : driverTotal / drivers;
			save_.ints[SAVEI_AVG_MECHANINC_LEVEL] = mechanics == 0 ? 0 : mechanicTotal / mechanics;
		}

		/// <summary>
		/// One of the team's support points (aub: 0 sphere, 1 triangle, 2 square): its mark
		/// (RESCOM_AUB) with the count in the mark's own number colors beside it.
		/// </summary>
		public void DrawAubPoint(Graphics g, float x, float y, int type, int value, int anchor = 0)
		{
			resCom_.DrawSebAnchor(g, x, y, RESCOM_AUB, type, anchor);
			short[] rect = resCom_.seb[RESCOM_AUB].GetBoundingRect(type);
			DrawNumImage(g, RESCOM_NUM_AUB_BLUE + type, (long)value, x + rect[2] / 2 + 2, y, 0, 1 | 32);
		}

		/// <summary>
		/// The support points a friend lends (GameFriend.aub_); nothing for an unknown friend.
		/// </summary>
		public void DrawAubPoint(Graphics g, int x, int y, game.friend.GameFriend friend, int anchor)
		{
			if (friend == null)
			{
				return;
			}
			DrawAubPoint(g, x, y, 0, friend.aub_, anchor);
		}

		/// <summary>
		/// The rarity badge (RESCOM_LEVEL) that stands before a level number.
		/// </summary>
		public void DrawSebLevel(Graphics g, float x, float y, int rare, int anchor)
		{
			resCom_.DrawSebAnchor(g, x, y, RESCOM_LEVEL, rare, anchor);
		}

		/// <summary>
		/// The small rarity badge of an icon (RESCOM_ICON_LEVEL), drawn before its level number.
		/// </summary>
		public void DrawSebIconLevel(Graphics g, float x, float y, int rare, int anchor)
		{
			resCom_.DrawSebAnchor(g, x, y, RESCOM_ICON_LEVEL, rare, anchor);
		}

		/// <summary>
		/// The lock mark of a locked car, kit or part.
		/// </summary>
		public void DrawLock(Graphics g, float x, float y, int anchor)
		{
			resCom_.DrawSebAnchor(g, x, y, RESCOM_KEY, anchor);
		}

		/// <summary>
		/// The grade badge (RESCOM_PARTS_GRADE) of a car or part body; grade 0 has none.
		/// </summary>
		public void DrawGrade(Graphics g, float x, float y, BaseData data, int grade, int anchor)
		{
			if (data == null || grade <= 0)
			{
				return;
			}
			resCom_.DrawSebAnchor(g, x, y, RESCOM_PARTS_GRADE, grade, anchor);
		}

		public void DrawGrade(Graphics g, float x, float y, DataPack pack, int grade, int anchor)
		{
			if (pack == null || grade <= 0)
			{
				return;
			}
			resCom_.DrawSebAnchor(g, x, y, RESCOM_PARTS_GRADE, grade, anchor);
		}

		/// <summary>
		/// The mark of a car, kit or part that mechanics are evolving (CheckWorkEvolution): the
		/// work mark of the evolution work.
		/// </summary>
		public void DrawWorkEvolutionMark(Graphics g, float x, float y, object target, int anchor = 0)
		{
			resGame_.DrawSebAnchor(g, x, y, RESGAME_WORK_MARK, Group.MECWORK_EVOLUTION, anchor);
		}

		/// <summary>
		/// The nearest open SubForm of a type, from the top of the form stack down; null when none
		/// is open.
		/// </summary>
		public SubForm GetSubForm(int type)
		{
			FormManager instance = FormManager.GetInstance();
			for (int i = instance.GetFormsNum() - 1; i >= 0; i--)
			{
				FormBase form = instance.GetForm(i);
				if (form.GetId() == 5 && ((SubForm)form).type_ == type)
				{
					return (SubForm)form;
				}
			}
			return null;
		}

		/// <summary>
		/// Rank points needed to go up from each rank (index: the rank), growing with the rank.
		/// </summary>
		private int[] rankPointTable_;

		/// <summary>
		/// Fills the rank point table, and the points from rank 1 to ranks 99, 120 and 150.
		/// </summary>
		public void InitRankPointTable()
		{
			rankPointTable_ = new int[RANK_MAX];
			int total = 0;
			for (int rank = 1; rank < RANK_MAX; rank++)
			{
				rankPointTable_[rank] = 30 + rank * 10 + rank * rank / 4;
				total += rankPointTable_[rank];
				if (rank == 98)
				{
					totalRankPoints99_ = total;
				}
				if (rank == 119)
				{
					totalRankPoints120_ = total;
				}
				if (rank == 149)
				{
					totalRankPoints150_ = total;
				}
			}
		}

		/// <summary>
		/// The rank points needed to go up from a rank (-1: the team's rank, save_.ints[SAVEI_RANK]);
		/// -1 at the top rank.
		/// </summary>
		public int GetNextRankPoint(int rank)
		{
			if (rankPointTable_ == null)
			{
				InitRankPointTable();
			}
			if (rank == -1)
			{
				rank = save_.ints[SAVEI_RANK];
			}
			if (rank >= RANK_MAX)
			{
				return -1;
			}
			return rankPointTable_[ClampMin(rank, 1)];
		}

		/// <summary>
		/// Raises the team's rank by ranks (up to RANK_MAX), keeps it in the history and shows the
		/// rank-up window.
		/// </summary>
		public void RankUp(int ranks)
		{
			int rank = ClampMax(save_.ints[SAVEI_RANK] + ranks, RANK_MAX);
			if (rank == save_.ints[SAVEI_RANK])
			{
				return;
			}
			save_.ints[SAVEI_RANK] = rank;
			history_.RankUp(rank);
			FormManager.GetInstance().GetCurrentForm().Push(new SubForm(SubForm.TYPE_RANKUP));
		}

		/// <summary>
		/// Hands out every rank-up reward whose rank and technology levels are now reached and that
		/// was not handed out yet.
		/// </summary>
		public void ExecuteRankupBonus(bool popup)
		{
			foreach (RankBonusData bonus in rankBonusData_)
			{
				if (bonus == null || bonus.state_ == RankBonusData.STATE_COMPLETE || !bonus.CheckPass())
				{
					continue;
				}
				bonus.Execute(popup);
			}
		}

		/// <summary>
		/// Whether a car of this id stands in one of the factory's buildings.
		/// </summary>
		public bool ExistFactoryCar(int carId)
		{
			if (mapFactory_ == null || mapFactory_.modelBuildings_ == null)
			{
				return false;
			}
			foreach (System.Collections.Generic.List<Building> buildings in mapFactory_.modelBuildings_)
			{
				if (buildings == null)
				{
					continue;
				}
				foreach (Building b in buildings)
				{
					if (b.car_ != null && b.car_.id_ == carId)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Puts on sale every car, part and item whose sale terms are now met.
		/// </summary>
		public void UpdateShopSale(bool popup)
		{
			foreach (CarData car in carData_)
			{
				if (car != null)
				{
					car.UpdateShopSale(popup);
				}
			}
			foreach (PartsData parts in partsData_)
			{
				if (parts != null)
				{
					parts.UpdateShopSale(popup);
				}
			}
			foreach (ItemData item in itemData_)
			{
				if (item != null)
				{
					item.UpdateShopSale(popup);
				}
			}
		}

		/// <summary>
		/// Medals worth an amount of a stock that has a full size: a full stock is worth
		/// medals, any part of it at least one medal.
		/// </summary>
		private static int GetMedalOfShare(long value, long full, int medals)
		{
			if (value <= 0)
			{
				return 0;
			}
			if (full <= 0)
			{
				return medals;
			}
			return (int)ClampMin((value * medals + full - 1) / full, 1L);
		}

		/// <summary>Medals worth some fuel: a full tank is 10 medals.</summary>
		public int GetMedalOfFuel(int fuel)
		{
			return GetMedalOfShare(fuel, GetFuelMax(), 10);
		}

		/// <summary>Medals worth some nitro: a full tank is 10 medals.</summary>
		public int GetMedalOfNitro(int nitro)
		{
			return GetMedalOfShare(nitro, GetNitroMax(), 10);
		}

		/// <summary>Medals worth some grain: a full store is 10 medals.</summary>
		public int GetMedalOfGrain(int grain)
		{
			return GetMedalOfShare(grain, GetGrainMax(), 10);
		}

		/// <summary>Medals worth some money: one medal for each 10000 begun.</summary>
		public int GetMedalOfMoney(long money)
		{
			return GetMedalOfShare(money, 10000L, 1);
		}

		/// <summary>Medals worth some research points: one medal for each 100 begun.</summary>
		public int GetMedalOfPoint(int point)
		{
			return GetMedalOfShare(point, 100L, 1);
		}

		/// <summary>
		/// Medals worth an amount of a kind the team is short of: 0 money, 1 research points,
		/// 3 fuel, 4 nitro, 5 grain; other kinds are counted in medals already.
		/// </summary>
		public int GetMedalOfItem(int kind, int value)
		{
			switch (kind)
			{
				case 0:
					return GetMedalOfMoney(value);
				case 1:
					return GetMedalOfPoint(value);
				case 3:
					return GetMedalOfFuel(value);
				case 4:
					return GetMedalOfNitro(value);
				case 5:
					return GetMedalOfGrain(value);
			}
			return value;
		}

		/// <summary>
		/// The file (without extension) in the body pack of the body of a color and gender.
		/// </summary>
		public static string GetBodyFile(int color, int gender)
		{
			return "body_" + color + "_" + gender;
		}

		/// <summary>
		/// A part body found by the team, of a rarity (-1: any), at random; null when none is.
		/// </summary>
		public PartsData RandomChoiceParts(int rare, bool lottery, bool premium)
		{
			List<PartsData> list = new List<PartsData>();
			foreach (PartsData parts in partsData_)
			{
				if (parts == null || parts.state_ != PartsData.STATE_FINDED)
				{
					continue;
				}
				if (rare != -1 && parts.rare_ != rare)
				{
					continue;
				}
				list.Add(parts);
			}
			if (list.Count <= 0)
			{
				return null;
			}
			return list[Util.Random(list.Count)];
		}

		/// <summary>
		/// The cars in the garage that could evolve now, with a partner of the same body and grade.
		/// </summary>
		public int GetEvolutionable()
		{
			int count = 0;
			foreach (Car car in garage_)
			{
				if (car.state_ == Car.STATE_NORMAL && !car.lock_ && car.GetEvolutionCars().Count > 0)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// How many cars (kind 0) or items (kind 1) the shop has on sale now, and whether any of
		/// them is new in the shop.
		/// </summary>
		public int GetShopItems(int kind, out bool isNew)
		{
			isNew = false;
			int count = 0;
			if (kind == 0)
			{
				foreach (CarData car in carData_)
				{
					if (car == null || !car.shopSale_)
					{
						continue;
					}
					count++;
					isNew |= car.shopNew_;
				}
			}
			else
			{
				foreach (ItemData item in itemData_)
				{
					if (item == null || !item.shopSale_)
					{
						continue;
					}
					count++;
					isNew |= item.shopNew_;
				}
			}
			return count;
		}

		/// <summary>
		/// What a car with its driver brings to a race on a road: its speed, acceleration and
		/// cornering as the road lets them through, and half the driver's matching status.
		/// </summary>
		private int GetRacePower(Car car, Character driver, int road)
		{
			if (car == null)
			{
				return 1;
			}
			int power = 0;
			for (int i = 0; i < 3; i++)
			{
				int speck = car.GetSpeck(CarData.SPECK_SPEED + i, true, true);
				if (driver != null && driver.status_ != null)
				{
					speck += driver.GetStatus(i) / 2;
				}
				power += speck;
			}
			if (road >= 0)
			{
				power = power * ClampMin(car.GetSpeck(CarData.SPECK_ONROAD + road, true, true), 1) / 100;
			}
			return ClampMin(power, 1);
		}

		/// <summary>
		/// The chance in percent (1 to 99) that the team's car beats a rival's, from what each
		/// brings to the race (GetRacePower); even cars give 50.
		/// </summary>
		private static int GetWinningPercentage(int power, int rivalPower)
		{
			return Clamp(power * 100 / (power + rivalPower), 1, 99);
		}

		/// <summary>
		/// The chance that the group's car wins against an online team on the entry's road.
		/// </summary>
		public int GetWinningPercentage(EntryData entry, Car rivalCar, game.multiplay.OnlineTeam rival, int road, int weather, int temperature, int timeZone, Group group, Car car)
		{
			int power = GetRacePower(car, group == null ? null : group.GetDriver(), road);
			int rivalPower = GetRacePower(rivalCar, rival == null ? null : rival.driver_, road);
			return GetWinningPercentage(power, rivalPower);
		}

		/// <summary>
		/// The chance that the team's racing car (the first saved group and car of the entry
		/// selection when none is given) wins a match against an online team.
		/// </summary>
		public int GetWinningPercentage(EntryData entry, game.multiplay.OnlineTeam rival, int road, int weather, int temperature, int laps, Group group, Car car)
		{
			if (group == null && save_.ints[SAVEI_RACE_GROUP1] != -1)
			{
				group = groups_[save_.ints[SAVEI_RACE_GROUP1]];
			}
			if (car == null && save_.ints[SAVEI_RACE_MACHINE1] != -1)
			{
				car = SearchGarage(save_.ints[SAVEI_RACE_MACHINE1]);
			}
			return GetWinningPercentage(entry, rival == null ? null : rival.car_, rival, road, weather, temperature, 0, group, car);
		}

		/// <summary>
		/// The chance that the group's car beats the entry's leading racer on its road.
		/// </summary>
		public int GetWinningPercentage(EntryData entry, Group group, Car car)
		{
			if (group == null && save_.ints[SAVEI_RACE_GROUP1] != -1)
			{
				group = groups_[save_.ints[SAVEI_RACE_GROUP1]];
			}
			if (car == null && save_.ints[SAVEI_RACE_MACHINE1] != -1)
			{
				car = SearchGarage(save_.ints[SAVEI_RACE_MACHINE1]);
			}
			int road = entry.GetRoad(-1);
			int power = GetRacePower(car, group == null ? null : group.GetDriver(), road);
			int rivalPower = 1;
			if (entry.racers_ != null && entry.racers_.Length > 0)
			{
				int[] top = entry.racers_[0];
				rivalPower = ClampMin(top[EntryData.RACER_SPEED] + top[EntryData.RACER_ACCEL] + top[EntryData.RACER_CURVE], 1);
			}
			return GetWinningPercentage(power, rivalPower);
		}

		/// <summary>
		/// The count of an item ("x" and the number) to the left or right of x as anchor says;
		/// returns its width, so the item's icon can stand before it.
		/// </summary>
		public int DrawItemNum(Graphics g, float x, float y, ItemData item, int num, int anchor)
		{
			int glyph = resCom_.seb[26].GetSprite(0, 0)[4];
			int width = (Util.GetNumFigures(num) + 1) * (glyph + 1) - 1;
			DrawNumImage(g, 26, ":", num, string.Empty, x, y, 1f, anchor);
			return width;
		}

		/// <summary>
		/// The fill of a tank (value of max) as a gauge, with the amount above it; the nitro
		/// tank (chip 207) in the second gauge color.
		/// </summary>
		public void DrawTankGauge(Graphics g, int x, int y, int value, int max, int chip)
		{
			DrawGauge(g, x, y, 40, value, max, chip == 207 ? 1 : 0);
			DrawNumImage(g, RESCOM_NUM_FUEL, (long)value, x + 20, y, 0, 2 | 64);
		}

		/// <summary>
		/// The gauge of a finished tank building on the map: what the team's tanks of its kind
		/// hold of what they can.
		/// </summary>
		public void DrawTankGauge(Graphics g, int x, int y, Building building)
		{
			if (building == null || building.IsConstructing())
			{
				return;
			}
			int chip = building.model_.id_;
			DrawTankGauge(g, x - 20, y, GetTankTotal(chip), GetTankMax(chip), chip);
		}

		/// <summary>
		/// The strip behind a notice line (RESGAME_RIREKI): its two ends with the middle
		/// repeated to the width.
		/// </summary>
		public void DrawRirekiBox(Graphics g, int x, int y, int w)
		{
			Seb seb = resGame_.seb[RESGAME_RIREKI];
			int lw = seb.GetSprite(0, 0)[4];
			int rw = seb.GetSprite(2, 0)[4];
			seb.DrawFrame(g, x, y, resGame_.img, 0, -1);
			DrawSebRepeat(g, resGame_, x + lw, y, RESGAME_RIREKI, 1, w - lw - rw);
			seb.DrawFrame(g, x + w - rw, y, resGame_.img, 2, -1);
		}

		/// <summary>
		/// The share button; a tap on it comes to the form as its member menu touch, which opens
		/// the share window.
		/// </summary>
		public void DrawShareButton(Graphics g, int x, int y)
		{
			resCom_.DrawSeb(g, x, y, RESCOM_SHARE_BUTTON, 0);
			short[] rect = resCom_.seb[RESCOM_SHARE_BUTTON].GetBoundingRect(0);
			surface.GameView.AddTouch(g, SubForm.TYPE_MEMBER_MENU, x + rect[0], y + rect[1], rect[2], rect[3]);
		}

		/// <summary>
		/// The chat mark of the race list.
		/// </summary>
		public void DrawChatButton(Graphics g, int x, int y)
		{
			resGame_.DrawSeb(g, x, y, RESGAME_CHAT, 0);
		}

		/// <summary>
		/// The left space of a human's experience balloon: the exp mark and the experience won,
		/// lifted by jump pixels while it hops.
		/// </summary>
		private static void draw(Graphics g, float y, bririlin.unity.graphics.RectangleF left, bririlin.unity.graphics.RectangleF right, int exp, int jump)
		{
			AppData app = GetInstance();
			float x = left.left;
			app.resCom_.DrawSeb(g, x, y - jump, RESCOM_EXP, 0);
			x += app.resCom_.seb[RESCOM_EXP].GetBoundingRect()[2];
			app.DrawNumImage(g, RESCOM_NUM18, (long)exp, x, y - jump, 0, 0);
		}

		/// <summary>
		/// The down force glow under a car in a race (RESRACE_EFFECT_DOWNFORCE), animated by
		/// frame and added to the screen as strongly as power (0 to 255). The glow is round, so it
		/// is the same whichever way the car (dir) faces.
		/// </summary>
		public void DrawDownForce(Graphics g, float x, float y, int dir, int frame, int power)
		{
			if (resRace_ == null || power <= 0)
			{
				return;
			}
			Seb seb = resRace_.seb[RESRACE_EFFECT_DOWNFORCE];
			int frames = seb.GetMaxFrame();
			g.PushRenderMode(1, Clamp(power, 0, 255), 255);
			try
			{
				seb.DrawFrame(g, x, y, resRace_.img, frames > 0 ? frame % frames : 0, -1);
			}
			finally
			{
				g.PopRenderMode();
			}
		}

		/// <summary>
		/// Support items (ItemData.CATEGORY_AUB) that came into the store turn into the team's
		/// support points of their kind (save_.ints[SAVEI_AUB_SPHERE + data_[0][0]]), ten a piece,
		/// the amount a support slot costs.
		/// </summary>
		public void UpdateFriendAub()
		{
			if (aubItemData_ == null)
			{
				return;
			}
			if (UpdateFriendAub_Buffer == null)
			{
				UpdateFriendAub_Buffer = new int[3];
			}
			System.Array.Clear(UpdateFriendAub_Buffer, 0, UpdateFriendAub_Buffer.Length);
			foreach (ItemData item in aubItemData_)
			{
				if (item == null || item.stock_ <= 0)
				{
					continue;
				}
				UpdateFriendAub_Buffer[item.data_[0][0]] += item.stock_ * 10;
				item.stock_ = 0;
			}
			for (int i = 0; i < UpdateFriendAub_Buffer.Length; i++)
			{
				save_.ints[SAVEI_AUB_SPHERE + i] += UpdateFriendAub_Buffer[i];
			}
		}

		/// <summary>
		/// Keeps the team's friends in the history (History.Friend takes them until play starts).
		/// </summary>
		public void UpdateFriendHistory()
		{
			system.friend.MyFriend mf = system.friend.MyFriend.GetInstance();
			game.friend.GameFriendManager manager = game.friend.GameFriendManager.GetInstance();
			for (int i = 0; i < mf.friendList_.Size(); i++)
			{
				system.friend.ui.Friend friend = (system.friend.ui.Friend)mf.friendList_.ElementAt(i);
				int friendId = int.Parse(friend.friendId_.Get());
				game.friend.GameFriend gf = manager.Get(friendId);
				history_.Friend(friendId, gf != null ? gf.name_ : friend.name_.Get(), gf != null ? gf.owner_ : null);
			}
		}

		/// <summary>
		/// A friend's name with each badge picture (gold, platinum) at most once: the name the
		/// server keeps may already carry the badge that GameFriend.GetName puts before it.
		/// </summary>
		public string RemoveDoubleWappenPhotoGraph(string name)
		{
			if (name == null)
			{
				return null;
			}
			foreach (string pic in new string[] { "<pic=gldwpn>", "<pic=pltwpn>" })
			{
				int first = name.IndexOf(pic, System.StringComparison.Ordinal);
				if (first < 0)
				{
					continue;
				}
				int next;
				while ((next = name.IndexOf(pic, first + pic.Length, System.StringComparison.Ordinal)) >= 0)
				{
					name = name.Remove(next, pic.Length);
				}
			}
			return name;
		}

		/// <summary>
		/// The top speed a car developed at each development rank reaches.
		/// </summary>
		private static readonly int[] DEVELOPRANK_SPEED = new int[] { 100, 120, 140, 160, 180, 200, 220, 240, 260, 280, 300, 320 };

		/// <summary>
		/// The tension of the groups' drivers goes round once a day: each driver's tension angle
		/// moves on by the time since the last update (save_.lngs[SAVEL_LAST_TENSION_TIME]).
		/// </summary>
		public void UpdateDriverTension()
		{
			long now = GetTimeMillis();
			long last = save_.lngs[SAVEL_LAST_TENSION_TIME];
			save_.lngs[SAVEL_LAST_TENSION_TIME] = now;
			if (last <= 0 || now <= last)
			{
				return;
			}
			float r = (float)((now - last) % GM.MILLISEC_OF_DAY) * 360f / GM.MILLISEC_OF_DAY;
			foreach (Group group in groups_)
			{
				Character driver = group == null ? null : group.GetDriver();
				if (driver != null)
				{
					driver.AddTensionR(r);
				}
			}
		}

		/// <summary>
		/// The shop's goods of one shop (kind: ItemData.saleShop_, 0 car shop, 1 item shop,
		/// 2 treasure shop) that are on sale now, added to list in the items' sort order. isNew
		/// tells whether any of them is new in the shop. Returns how many were added.
		/// </summary>
		public int GetShopItems(int kind, out bool isNew, List<DataPack> list)
		{
			isNew = false;
			List<ItemData> items = new List<ItemData>();
			foreach (ItemData item in itemData_)
			{
				if (item == null || !item.shopSale_ || item.saleShop_ != kind)
				{
					continue;
				}
				items.Add(item);
				isNew |= item.shopNew_;
			}
			items.Sort((a, b) => a.sort_.CompareTo(b.sort_));
			foreach (ItemData item in items)
			{
				list.Add(new DataPack(item));
			}
			return items.Count;
		}

		/// <summary>
		/// After the game wakes (it starts on the grounds, or a new boot day begins), every
		/// check-script scan starts again from its first record, at once.
		/// </summary>
		public void WakeUp()
		{
			if (checkScriptIndex_ == null)
			{
				return;
			}
			for (int i = 0; i < checkScriptIndex_.Length; i++)
			{
				checkScriptIndex_[i] = 0;
			}
			checkScriptWait_ = 0;
		}

		/// <summary>
		/// Keeps the player's status within its bounds: the research points between 0 and
		/// GetPointMax(), with their kept copy in step (SetReportpoint).
		/// </summary>
		public void CheckStatus()
		{
			if (save_ == null)
			{
				return;
			}
			int point = save_.ints[21];
			if (point < 0 || point > GetPointMax())
			{
				save_.ints[21] = point < 0 ? 0 : GetPointMax();
				SetReportpoint();
			}
		}

		/// <summary>
		/// Starts a new game for the owner already chosen (owner_): the save of the defaults for
		/// the logged-in player, every table at its start (NewData), the staff anew from their
		/// source records, one group with the starting staff, an empty garage, store and history,
		/// the first factory map (LoadGame's state with nothing read), the team (save and team 0)
		/// named name, the owner's car in colour color, the play time counted from now, and the map
		/// chips' art loaded.
		/// </summary>
		public void NewGame(string name, int color)
		{
			sysSave_.ints[21] = color * 100 + SubForm.TYPE_EVOLUTION_GROUP;
			// The play time is counted from now before the save is the game's: the make-team page,
			// over which this runs on a worker thread, counts save_'s play time every frame.
			bririlin.unity.util.Property save = new bririlin.unity.util.Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
			save.lngs[SAVEL_BEGIN_TIME] = GetTimeMillis();
			save_ = save;
			save_.lngs[21] = Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID;
			NewData();
			strTable_ = new java.util.Vector();
			popupScriptBuffer_ = new java.util.Vector();
			characters_ = new Character[characterSource_.Length];
			for (int i = 0; i < characterSource_.Length; i++)
			{
				characters_[i] = new Character(characterSource_[i]);
			}
			characters_ = AdjustDataList(characters_);
			ResetCharaStatus();
			foreach (Character chara in characters_)
			{
				if (chara != null) chara.NewGame();
			}
			allHumans_ = new java.util.Vector();
			keepChindons_ = new List<Human>();
			humans_ = new java.util.Vector[5];
			for (int i = 0; i < humans_.Length; i++)
			{
				humans_[i] = new java.util.Vector();
			}
			eventNum_ = new int[eventData_.Length];
			delayEvents_ = new List<DelayEvent>();
			recordReports_ = java.util.JTool.MakeArray<long[][][]>(2, 2, 6);
			groups_ = new Group[] { new Group(0) };
			history_ = new History();
			garage_ = new List<Car>();
			store_.Init();
			if (owner_ == null) owner_ = new Owner();
			owner_.NewGame();
			lotteryGiftBuffer_ = new List<DataPack>();
			usingItems_ = new List<long[]>();
			touchGuide_ = java.util.JTool.MakeArray<int[][]>(25, 4);
			audienceGifts_ = new List<object[]>();
			for (int i = 0; i < matchLog_.Length; i++)
			{
				matchLog_[i] = new List<game.multiplay.BattleLog>();
			}
			reserveTask_ = new List<ReserveTask>();
			salePartsList_ = new List<Parts>();
			compensations_ = new List<string>();
			lastPlayPoint_ = GetPlayPoint();
			lastPlayPointDetails_ = GetPlayPointDetails();
			playPointHighScore_ = 0L;
			mapFactory_ = LoadMap("factory0" + save_.ints[16] + ".mab", true);
			mapFactory_.Setup(0, false);
			InitCheckScriptData();
			// The racers of the leagues and grand prix drive for their teams, as LoadGame sets them.
			foreach (EntryData entry in entryData_)
			{
				if (entry == null || (entry.type_ != 0 && entry.type_ != 1)) continue;
				foreach (int[] racer in entry.racers_)
				{
					if (racer[2] >= 0 && racer[2] < characters_.Length) characters_[racer[2]].team_ = GetTeam(racer[0]);
				}
			}
			// The starting staff (FLAG_INIT_MEMBER) join the first group as hiring makes members.
			foreach (Character chara in characters_)
			{
				if (chara != null && chara.Check(Character.FLAG_INIT_MEMBER)) groups_[0].Emproy(chara);
			}
			save_.strs[0] = name;
			teamData_[0].name_ = name;
			// The service's part of the game (billing, friends, install bonus, coins) starts new too.
			system.BririlinService.GetInstance().NewGame(false);
			history_.Start(owner_);
			SetMoney();
			SetReportpoint();
			LoadMapChipResource(mapFactory_);
		}

		/// <summary>
		/// The friend-invite campaign. No campaign is running: no invite bonuses can be earned
		/// (GetFriendInviteMax 0), a bonus is worth nothing and no days remain.
		/// </summary>
		public int GetFriendInviteMax()
		{
			return 0;
		}

		public int GetFriendInviteBonus()
		{
			return 0;
		}

		public int GetFriendInviteRemainDays()
		{
			return 0;
		}
	}
}
