/*
 * Provides a singleton LobiManager subclass that reports one score row and a non-global setting.
 */
namespace system.lobi
{
	using bririlin.unity.ui;
	using bririlin.unity.form;
	using bririlin.unity.surface;
	using bririlin.unity.system.lobi;
	using java.net;
	using java.io;
	using java.util;
	using main;
	using form;
	using surface;
	using system.install.ui;

	public class MyLobi : bririlin.unity.system.lobi.LobiManager
	{
		private AppData apdat_;
		public static int CHAT_NUMBER_GENERAL = 0;
		public static int RANKING_NUMBER_PLAY_POINT = 0;
		/// <summary>
		/// IsGlobal returns this value, which is false.
		/// </summary>
		private static bool GLOBAL = false;
		
		private MyLobi ()
		{
			apdat_ = AppData.GetInstance ();
		}
		
		protected override long[][] GetScoreList()
		{
			// One row: ranking number 0 paired with the first long of the system save.
			long[][] buf = { new long[]{RANKING_NUMBER_PLAY_POINT, apdat_.sysSave_.lngs[0]}};
			return buf;
		}
		
		public new static MyLobi GetInstance() {
			// Lazily fills the base instance_ slot and casts it back; the private constructor
			// limits creation to this path.
			if(bririlin.unity.system.lobi.LobiManager.instance_ == null) {
				bririlin.unity.system.lobi.LobiManager.instance_ = new MyLobi();	
			}
			return (MyLobi)bririlin.unity.system.lobi.LobiManager.instance_;
		}
		
		protected override bool IsGlobal ()
		{
			return GLOBAL;
		}
	}
}
