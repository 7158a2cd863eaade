/*
 * Singleton form manager that runs the form stack at a target of 20 frames per second and counts
 * update loops. Before each update it checks whether the top form is form id 5 and, when that
 * SubForm stays on top with type_ 0 while its humanCharaIndex_ changes, makes it wait 5 frames.
 * CheckWiFi shows a dialog and exits the game when the device has no network.
 */
using bririlin.unity.form;

namespace form
{
	public class FormManager : FormManagerBase {
		/// <summary>
		/// Created lazily by GetInstance, which is not guarded for concurrent first calls.
		/// </summary>
		private static FormManager instance_ = null;
		
		private int lastTopFormId_;
		private int lastTopFormType_;
		private int lastTopFormChara_;

		internal FormManager() {
			SetTargetFps(20);
			lastTopFormId_ = -1;
			lastTopFormType_ = -1;
		}

		public static FormManager GetInstance() {
			if (instance_ == null) {
				instance_ = new FormManager();
			}
			return instance_;
		}

		/// <summary>
		/// Pushes form over the form over, on over's manager.
		/// </summary>
		public bool Push(FormBase over, FormBase form) {
			return over.Push(form);
		}

		public override void Resume() {
			base.Resume();
		}

		protected override void PreUpdate() {
			base.PreUpdate();
			
			FormBase form = GetTopForm();
			// The top form is assumed non-null here.
			if (form.GetId() == 5) {
				SubForm colosseum = (SubForm)form;
				// The delay applies only when the same form id 5 was on top last frame, with type_
				// 0 both times and a different humanCharaIndex_. The initial -1 id means the first
				// frame never matches.
				if ((form.GetId() == lastTopFormId_) 
				 && (colosseum.type_ == 0)
				 && (colosseum.type_ == lastTopFormType_) 
				 && (colosseum.humanCharaIndex_ != lastTopFormChara_)) {
					
					colosseum.wait_ = 5;
				}
				lastTopFormType_ = colosseum.type_;
				lastTopFormChara_ = colosseum.humanCharaIndex_;
			}
			lastTopFormId_ = form.GetId();
		}
		public int loopCounter_;

		protected override void Updated() {
			main.AppData app = main.AppData.GetInstance();

			// Wraps to 0 before reaching int.MaxValue, so the counter stays non-negative.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			
			base.Updated();
		}

		protected override void PreDraw() {
			base.PreDraw();
		}

		protected override void Drawn() {
			base.Drawn();
		}

		public void CheckWiFi() {
			if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) {
				bririlin.unity.ui.Dialog d = new bririlin.unity.ui.Dialog(3, "网络问题");
				string ok = "好的,";
				d.SetText("亲，没网哦，请连接网络再试~~");
				d.SetButtons(ok.Split(new char[]{','}));
				int ret = d.Show();
				
				// The game exits after the dialog, whatever button is chosen.
				ExitGame();
			}
		}
	}
}
