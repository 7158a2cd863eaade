/*
 * Supplies a lazily created LineupManager subclass instance and a parameterless Start.
 */
namespace system.lineup
{
	using bririlin.common.cfg;
	using bririlin.unity.form;
	using bririlin.unity.ui;
	using bririlin.unity.surface;
	using bririlin.unity.system.lineup.ui;
	using form;
	using surface;
	using main;


	public class MyLineup : bririlin.unity.system.lineup.ui.LineupManager
	{
		internal MyLineup ()
		{
		}
		/// <summary>
		/// Creates this class only when the base slot is empty; if another subclass filled it, the
		/// cast throws.
		/// </summary>
		public static MyLineup GetInstance ()
		{
			if(bririlin.unity.system.lineup.ui.LineupManager.instance_ == null) {
				bririlin.unity.system.lineup.ui.LineupManager.instance_ = new MyLineup ();	
			}
			return(MyLineup)bririlin.unity.system.lineup.ui.LineupManager.instance_;
		}
		public void Start() {
			// Calls the base Start with 1.
			Start(1);
		}
	}
}
