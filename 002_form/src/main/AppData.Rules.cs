using System.Collections.Generic;
using bririlin.common.cfg;
using bririlin.unity.ui;
using game;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Asks for an auto save, which runs in the background.
		/// </summary>
		public void AutoSave()
		{
			SaveGame(true);
		}

		/// <summary>
		/// The play time so far is added to save_.lngs[SAVEL_PLAYTIME], and the count starts again
		/// from now (save_.lngs[SAVEL_BEGIN_TIME]).
		/// </summary>
		public void UpdatePlayTime()
		{
			long now = GetTimeMillis();
			save_.lngs[SAVEL_PLAYTIME] += now - save_.lngs[SAVEL_BEGIN_TIME];
			save_.lngs[SAVEL_BEGIN_TIME] = now;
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
