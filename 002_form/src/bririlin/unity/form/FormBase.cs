using System.Collections.Generic;

using bririlin.unity.component;
using bririlin.unity.ui;

namespace bririlin.unity.form {
	/// <summary>
	/// A screen (form) run by the form manager. The manager calls Init when the form is pushed,
	/// Update on the top form each frame, Draw on every form from the bottom up, Resume when the
	/// form comes back to the top or the application resumes, and Finish when it is removed.
	/// </summary>
	public class FormBase {

		/// <summary>The form's processing states, as GetProcessMode returns them.</summary>
		public static class ProcessMode {
			/** Not on the manager (before Init or after Finish). */
			public const int NONE = 0;
			/** Init is running. */
			public const int INIT = 1;
			/** Updated and drawn. */
			public const int RUN = 2;
			/** Resume is running. */
			public const int RESUME = 3;
			/** Suspended with the application. */
			public const int SLEEP = 4;
			/** Finish is running. */
			public const int FINISH = 5;
		}

		private int id_;
		internal int processMode_ = ProcessMode.NONE;
		internal FormManagerBase manager_;
		private List<UIComponent> components_ = new List<UIComponent>();

		public FormBase(int id) {
			id_ = id;
		}

		public int GetId() {
			return id_;
		}

		public int GetProcessMode() {
			return processMode_;
		}

		/// <summary>Whether the form is on its manager and not finished.</summary>
		public bool IsAlive() {
			return manager_ != null && processMode_ != ProcessMode.NONE && processMode_ != ProcessMode.FINISH;
		}

		/// <summary>Runs when the form is pushed; false takes it off again.</summary>
		public virtual bool Init() {
			return true;
		}

		public virtual bool Update() {
			return true;
		}

		public virtual void Draw(Graphics g) {
		}

		public virtual bool Resume() {
			return true;
		}

		public virtual bool Suspend() {
			return true;
		}

		public virtual bool Finish() {
			return true;
		}

		/// <summary>An application event (hidden, resumed, browser, exit); true lets it go on to
		/// the forms below.</summary>
		public virtual bool ProcessEvent(AppEvent evt) {
			return true;
		}

		/// <summary>The back key; true when the form took it.</summary>
		public virtual bool ProcessBackKey() {
			return false;
		}

		/// <summary>Whether the form draws the main (3D) window beneath the 2D layer.</summary>
		public virtual bool CheckMainWindow() {
			return true;
		}

		public virtual int GetTouchValue(int type, int index) {
			return 0;
		}

		public virtual void SetTouchValue(int type, int value) {
		}

		/// <summary>Pushes a form above the top of this form's manager.</summary>
		public bool Push(FormBase form) {
			FormManagerBase fm = manager_ != null ? manager_ : FormManagerBase.GetInstance();
			return fm.Push(form);
		}

		/// <summary>Takes this form off its manager.</summary>
		public bool Pop() {
			FormManagerBase fm = manager_ != null ? manager_ : FormManagerBase.GetInstance();
			return fm.Pop(this);
		}

		public void SetSoftLabel(string sk1, string sk2, string sk3 = null, string sk4 = null) {
			Canvas canvas = Canvas.GetInstance();
			canvas.SetSoftLabel(sk1, sk2, sk3, sk4);
			canvas.UpdateSoftLabel();
		}

		/// <summary>The UI components the form holds; the canvas hands key input to them.</summary>
		public List<UIComponent> Components {
			get { return components_; }
		}
	}
}
