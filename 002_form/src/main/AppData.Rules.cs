using System.Collections.Generic;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.ui;
using game;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// The chip models' sprites of a map (resChip_[0][0]): the grounds' chips for the factory
		/// map, the course chips for a race map.
		/// </summary>
		public void LoadMapChipResource(game.map.Map map)
		{
			if (resChip_[0][0] != null)
			{
				resChip_[0][0].Dispose();
			}
			resChip_[0][0] = new ResourceManager(null, null, null, null, null, null, null);
			resChip_[0][0].Load(RecordStore.ReadRecord(RS_RESOURCE, map.isFactory_ ? RSRES_FCHIP : RSRES_CHIP), 3);
		}

		/// <summary>
		/// Whether the soft key showing the label of softId (softLabels_[softId]) was pushed in
		/// this frame, or the key (a Canvas.KEY_ bit) when one is given.
		/// </summary>
		public bool IsPushSoftLabel(int softId, int key = 0)
		{
			if (key != 0 && canvas_.CheckKeyPulse(key))
			{
				return true;
			}
			int[] keys = { Canvas.KEY_SOFT1, Canvas.KEY_SOFT2, Canvas.KEY_SOFT3, Canvas.KEY_SOFT4 };
			for (int i = 0; i < keys.Length; i++)
			{
				if (canvas_.GetSoftLabel(i) == softLabels_[softId] && canvas_.CheckKeyPulse(keys[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Every record of the data tables (GetDataList) back to its state at the start of a
		/// game; a loaded save then reads its own state over them.
		/// </summary>
		public void NewData()
		{
			foreach (object[] row in GetDataList())
			{
				data.BaseData[] list = (data.BaseData[])row[0];
				if (list == null) continue;
				foreach (data.BaseData d in list)
				{
					if (d != null) d.NewGame();
				}
			}
		}

		/// <summary>
		/// Rolls the starting status of every driver and mechanic (Character.ResetInitialStatus),
		/// spread by the character's place in characters_.
		/// </summary>
		public void ResetCharaStatus()
		{
			for (int i = 0; i < characters_.Length; i++)
			{
				if (characters_[i] != null) characters_[i].ResetInitialStatus(i, characters_.Length);
			}
		}

		/// <summary>
		/// Sorts the records of the data tables by the timing their terms are checked at
		/// (BaseData.GetTiming, a TIMING_ value) into checkScriptData_, and starts every scan
		/// from the first record.
		/// </summary>
		public void InitCheckScriptData()
		{
			List<data.BaseData>[] lists = new List<data.BaseData>[TIMING_END];
			for (int i = 0; i < lists.Length; i++)
			{
				lists[i] = new List<data.BaseData>();
			}
			foreach (object[] row in GetDataList())
			{
				data.BaseData[] list = (data.BaseData[])row[0];
				if (list == null) continue;
				foreach (data.BaseData d in list)
				{
					if (d == null) continue;
					int timing = d.GetTiming();
					if (0 <= timing && timing < TIMING_END) lists[timing].Add(d);
				}
			}
			checkScriptData_ = new data.BaseData[TIMING_END][];
			for (int i = 0; i < lists.Length; i++)
			{
				checkScriptData_[i] = lists[i].ToArray();
			}
			checkScriptIndex_ = new int[TIMING_END];
			checkScriptWait_ = 0;
		}

		/// <summary>
		/// Asks for an auto save, which runs in the background.
		/// </summary>
		public void AutoSave()
		{
			SaveGame(true);
		}

		/// <summary>
		/// The play time so far is added to save_.lngs[SAVEL_PLAYTIME], and the count starts again
		/// from now (save_.lngs[SAVEL_BEGIN_TIME]). Before a game is loaded (dialogs over the
		/// title) there is no play time to count.
		/// </summary>
		public void UpdatePlayTime()
		{
			if (save_ == null) return;
			long now = GetTimeMillis();
			save_.lngs[SAVEL_PLAYTIME] += now - save_.lngs[SAVEL_BEGIN_TIME];
			save_.lngs[SAVEL_BEGIN_TIME] = now;
		}

		/// <summary>
		/// Rank points won fill the rank's gauge (save_.ints[61], which the screens draw against
		/// GetNextRankPoint); each full gauge raises the rank (save_.ints[53]) by one and the rest
		/// carries over.
		/// </summary>
		public void AddRankPoint(int point)
		{
			save_.ints[61] += point;
			int next;
			while ((next = GetNextRankPoint(-1)) > 0 && save_.ints[61] >= next)
			{
				save_.ints[61] -= next;
				RankUp(1);
			}
		}

		/// <summary>
		/// The cars of the team.
		/// </summary>
		public List<Car> GetCars()
		{
			return garage_;
		}

		public int GetCarTotal()
		{
			return garage_.Count;
		}

		/// <summary>
		/// The store the app is built for (Config.APPLI_TYPE: 2 Google Play, 3 App Store).
		/// </summary>
		public static int GetPlatform()
		{
			return Config.APPLI_TYPE;
		}

		/// <summary>
		/// A car to show what a car body would become when developed: a sample car of the team
		/// (Car.STATE_SAMPLE takes its specks from the body with this drive), with the kit it is
		/// built from, whose grade and color it shows.
		/// </summary>
		public Car MakeSampleCar(data.CarData body, CarKit kit, data.DriveData drive)
		{
			Car car = new Car(0, -1, body.id_, drive == null ? -1 : drive.id_);
			car.state_ = Car.STATE_SAMPLE;
			car.devKit_ = kit;
			if (kit != null)
			{
				car.grade_ = kit.grade_;
				car.color_ = kit.color_;
			}
			return car;
		}

		/// <summary>
		/// The sample car of a car body or of a kit (DataPack.TYPE_CARKIT) in a pack.
		/// </summary>
		public Car MakeSampleCar(DataPack pack, data.DriveData drive)
		{
			if (pack.type_ == DataPack.TYPE_CARKIT)
			{
				CarKit kit = pack.Get<CarKit>();
				return MakeSampleCar(kit.GetData(), kit, drive);
			}
			return MakeSampleCar(pack.Get<data.CarData>(), null, drive);
		}

		/// <summary>
		/// Whether a group is evolving the thing (a car, kit, part, item or a pack of one): it
		/// is the group's evolution target or its material, so it may not be used elsewhere.
		/// </summary>
		public bool CheckWorkEvolution(object target)
		{
			foreach (Group group in groups_)
			{
				if (group == null || group.mecWork_ != Group.MECWORK_EVOLUTION) continue;
				if (HoldsEvolution(group.mecData_, target) || HoldsEvolution(group.evolMaterial_, target)) return true;
			}
			return false;
		}

		private static bool HoldsEvolution(DataPack pack, object target)
		{
			if (pack == null || target == null) return false;
			if (pack == target || pack.data_ == target) return true;
			DataPack other = target as DataPack;
			return other != null && other.data_ != null && other.data_ == pack.data_;
		}

		/// <summary>
		/// Research points found at random, like RandomChoiceMoney and RandomChoiceMedal: a base
		/// that grows with the team value, raised by 0 to bonus-1 percent.
		/// </summary>
		public int RandomChoicePoint(int bonus = 50)
		{
			int value = 10 + GetTeamValue() * 5;
			if (bonus > 0) value += value * Util.Random(bonus) / 100;
			return value;
		}

		/// <summary>
		/// Delay events in the order they fire: the shortest wait first.
		/// </summary>
		private static long SortDelayEvents(DelayEvent x, DelayEvent y)
		{
			return x.wait_ - y.wait_;
		}

		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}
	}
}
