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
