using System;
using System.Collections.Generic;
using System.Threading;

using java.lang;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace bririlin.unity.form {
	/// <summary>
	/// Runs the forms: a stack whose bottom is the current screen and whose top gets the updates.
	/// Execute updates the top form once per frame; OnDraw draws every form from the bottom up
	/// and then the surfaces. A form change (ChangeCurrentForm) finishes every form on the stack
	/// and starts the new one; with async, the new form's Init runs on a worker thread while the
	/// AsyncMethod draws the loading screen.
	/// </summary>
	public class FormManagerBase {

		/// <summary>Called with the files a capture wrote (paths under the data folder).</summary>
		public delegate void CaptureCompleted(string[] files);

		/// <summary>Draws the loading screen while a form change runs.</summary>
		public delegate void AsyncMethod(Graphics g, long deltaTime);

		/// <summary>The form methods InvokeMethod can call.</summary>
		public enum CallMethodType {
			Init,
			Update,
			Resume,
			Suspend,
			Finish,
		}

		private static FormManagerBase instance_;

		private List<FormBase> forms_ = new List<FormBase>();
		private FormBase currentForm_;
		private int targetFps_ = 30;
		private bool pause_;
		private AsyncMethod asyncMethod_;
		private JThread changeThread_;
		private volatile bool formChanging_;
		private long asyncDrawTime_;
		private volatile bool updating_;
		private Thread updateThread_;
		private FormBase changeTo_;
		private bool changeAsync_;
		private long updateStartTime_;
		private SemaphoreSlim updateLock_ = new SemaphoreSlim(1, 1);
		private long lockStartTime_;
		private bool drawnSinceUpdate_ = true;
		private bool capturing_;
		private bool frameSkipped_;

		protected FormManagerBase() {
			instance_ = this;
		}

		/// <summary>The form manager made last (the application's).</summary>
		public static FormManagerBase GetInstance() {
			return instance_;
		}

		public void SetTargetFps(int fps) {
			targetFps_ = fps;
		}

		public int GetTargetFps() {
			return targetFps_;
		}

		public void SetPause(bool pause) {
			pause_ = pause;
		}

		public bool IsPause() {
			return pause_;
		}

		public void SetAsyncMethod(AsyncMethod method) {
			asyncMethod_ = method;
		}

		public int GetFormsNum() {
			return forms_.Count;
		}

		public FormBase GetForm(int index) {
			return forms_[index];
		}

		public int GetFormIndex(FormBase form) {
			return forms_.IndexOf(form);
		}

		public FormBase GetTopForm() {
			return forms_.Count > 0 ? forms_[forms_.Count - 1] : null;
		}

		/// <summary>The form just under the top one.</summary>
		public FormBase GetDownForm() {
			return forms_.Count > 1 ? forms_[forms_.Count - 2] : null;
		}

		/// <summary>The form whose method is running now; outside that, the top form.</summary>
		public FormBase GetCurrentForm() {
			return currentForm_ != null ? currentForm_ : GetTopForm();
		}

		public bool IsFormChanging() {
			return formChanging_;
		}

		/// <summary>Whether a capture of the screen is being made.</summary>
		public bool IsCapturing() {
			return capturing_;
		}

		/// <summary>
		/// Captures the screen into one PNG per table entry ("width:height,name", written as
		/// name.png in the data folder's capture directory) and hands the relative paths to the
		/// callback. With original the screen's own size is kept instead of the entry's.
		/// </summary>
		public void Capture(SurfaceBase surface, string[] tables, CaptureCompleted onCompleted, bool original, bool withSurface) {
			capturing_ = true;
			List<string> files = new List<string>();
			try {
				string dir = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "capture");
				System.IO.Directory.CreateDirectory(dir);
				foreach (string table in tables) {
					string[] p = table.Split(',');
					string[] size = p[0].Split(':');
					int w = original ? UnityEngine.Screen.width : int.Parse(size[0]);
					int h = original ? UnityEngine.Screen.height : int.Parse(size[1]);
					UnityEngine.Texture2D texture = new UnityEngine.Texture2D(w, h);
					string file = "capture/" + p[1] + ".png";
					System.IO.File.WriteAllBytes(System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, file), texture.EncodeToPNG());
					files.Add(file);
				}
			} finally {
				capturing_ = false;
			}
			if (onCompleted != null) {
				onCompleted(files.ToArray());
			}
		}

		/// <summary>Whether an update ran without the frame before it being drawn.</summary>
		public bool IsFrameSkipped() {
			return frameSkipped_;
		}

		/// <summary>Puts a form on top and runs its Init; a form whose Init fails is taken off again.</summary>
		public bool Push(FormBase form) {
			if (form == null) {
				return false;
			}
			forms_.Add(form);
			form.manager_ = this;
			if (!InvokeMethod(form, CallMethodType.Init, null)) {
				forms_.Remove(form);
				form.manager_ = null;
				form.processMode_ = FormBase.ProcessMode.NONE;
				return false;
			}
			return true;
		}

		/// <summary>Takes the top form off; the form under it resumes.</summary>
		public bool Pop() {
			return Pop(true);
		}

		/// <summary>Takes the top form off; with resume, the form under it gets Resume.</summary>
		public bool Pop(bool resume) {
			FormBase top = GetTopForm();
			if (top == null) {
				return false;
			}
			return Remove(top, resume);
		}

		/// <summary>Takes the given form off wherever it stands; the top form resumes if it changed.</summary>
		public bool Pop(FormBase form) {
			return Remove(form, true);
		}

		private bool Remove(FormBase form, bool resume) {
			int index = forms_.IndexOf(form);
			if (index < 0) {
				return false;
			}
			bool wasTop = index == forms_.Count - 1;
			forms_.RemoveAt(index);
			InvokeMethod(form, CallMethodType.Finish, null);
			form.manager_ = null;
			FormBase top = GetTopForm();
			if (wasTop && resume && top != null) {
				InvokeMethod(top, CallMethodType.Resume, null);
			}
			return true;
		}

		/// <summary>Finishes every form, from the top down.</summary>
		public void RemoveAllForms() {
			while (forms_.Count > 0) {
				FormBase form = forms_[forms_.Count - 1];
				forms_.RemoveAt(forms_.Count - 1);
				try {
					InvokeMethod(form, CallMethodType.Finish, null);
				} catch (System.Exception e) {
					Log.Info(e);
				}
				form.manager_ = null;
			}
		}

		/// <summary>Moves a form to the bottom of the stack, under the others.</summary>
		public void MoveToDown(FormBase form) {
			if (forms_.Remove(form)) {
				forms_.Insert(0, form);
			}
		}

		/// <summary>
		/// Makes the form the only one: every form on the stack is finished and the new form is
		/// initialised (a form already under others resumes instead). With async, Init runs on a worker thread and the loading screen is drawn
		/// until it ends; updates wait for it.
		/// </summary>
		public bool ChangeCurrentForm(FormBase form, bool async) {
			// A form that is already on the stack under others (the grounds under their menus)
			// is not started again: the others are finished and it resumes as it was.
			int index = forms_.IndexOf(form);
			if (!async && 0 <= index && index < forms_.Count - 1) {
				for (int i = forms_.Count - 1; i >= 0; i--) {
					if (forms_[i] != form) {
						Remove(forms_[i], false);
					}
				}
				return InvokeMethod(form, CallMethodType.Resume, null);
			}
			// Asked from a form's update, the change waits until that update has returned (the
			// form goes on to the end of its update with its state not yet finished).
			if (updating_ && updateThread_ == Thread.CurrentThread) {
				changeTo_ = form;
				changeAsync_ = async;
				return true;
			}
			RemoveAllForms();
			if (!async) {
				return Push(form);
			}
			formChanging_ = true;
			asyncDrawTime_ = JSystem.CurrentTimeMillis();
			forms_.Add(form);
			form.manager_ = this;
			changeThread_ = new JThread(new ThreadStart(delegate {
				try {
					if (!InvokeMethod(form, CallMethodType.Init, null)) {
						IApplication.GetCurrentApp().RunOnUiThread(delegate {
							forms_.Remove(form);
							form.manager_ = null;
							form.processMode_ = FormBase.ProcessMode.NONE;
						}, true);
					}
				} catch (System.Exception e) {
					Log.Info(e);
				} finally {
					formChanging_ = false;
				}
			}));
			changeThread_.Start();
			return true;
		}

		/// <summary>
		/// Calls one form method with the process mode set around it. Init, Update, Resume,
		/// Suspend and Finish return the form's answer.
		/// </summary>
		public bool InvokeMethod(FormBase form, CallMethodType type, object[] args) {
			FormBase prev = currentForm_;
			currentForm_ = form;
			try {
				switch (type) {
					case CallMethodType.Init:
						form.processMode_ = FormBase.ProcessMode.INIT;
						bool ok = form.Init();
						form.processMode_ = FormBase.ProcessMode.RUN;
						return ok;
					case CallMethodType.Update:
						return form.Update();
					case CallMethodType.Resume:
						form.processMode_ = FormBase.ProcessMode.RESUME;
						try {
							return form.Resume();
						} finally {
							form.processMode_ = FormBase.ProcessMode.RUN;
						}
					case CallMethodType.Suspend:
						form.processMode_ = FormBase.ProcessMode.SLEEP;
						return form.Suspend();
					case CallMethodType.Finish:
						form.processMode_ = FormBase.ProcessMode.FINISH;
						try {
							return form.Finish();
						} finally {
							form.processMode_ = FormBase.ProcessMode.NONE;
						}
				}
				return false;
			} finally {
				currentForm_ = prev;
			}
		}

		/// <summary>Resumes every form, from the top down.</summary>
		public virtual void Resume() {
			for (int i = forms_.Count - 1; i >= 0; i--) {
				InvokeMethod(forms_[i], CallMethodType.Resume, null);
			}
		}

		/// <summary>Gives the event to the forms from the top down, until one keeps it.</summary>
		public static void ProcessEvent(AppEventType type, object[] args = null) {
			FormManagerBase fm = GetInstance();
			if (fm == null) {
				return;
			}
			AppEvent evt = new AppEvent(type);
			for (int i = fm.forms_.Count - 1; i >= 0; i--) {
				if (!fm.forms_[i].ProcessEvent(evt)) {
					break;
				}
			}
		}

		/// <summary>Gives the back key to the top form; true when it took it.</summary>
		public bool ProcessBackKey(bool escape) {
			FormBase top = GetTopForm();
			return top != null && top.ProcessBackKey();
		}

		/// <summary>The application lost focus: held keys and touches are let go.</summary>
		public void Deactivate() {
			Canvas canvas = Canvas.GetInstance(false);
			if (canvas != null && canvas.GetSurfaceManager() != null) {
				canvas.ClearKeyBuffer();
			}
		}

		public void StartVibrator(int ms) {
			Canvas.Vibrator((long)ms);
		}

		/// <summary>Ends the game: every form is finished, which ends the application.</summary>
		public void ExitGame() {
			RemoveAllForms();
		}

		/// <summary>One frame of processing: the online service's Update, then the top form's Update, unless paused or changing forms.</summary>
		public void Execute() {
			frameSkipped_ = !drawnSinceUpdate_;
			drawnSinceUpdate_ = false;
			bririlin.unity.system.BririlinBase service = bririlin.unity.system.BririlinBase.GetInstance();
			if (service != null) {
				service.Update();
			}
			if (formChanging_ || pause_ || GetTopForm() == null) {
				return;
			}
			PreUpdate();
			FormBase top = GetTopForm();
			updateLock_.Wait();
			updating_ = true;
			updateThread_ = Thread.CurrentThread;
			updateStartTime_ = JSystem.CurrentTimeMillis();
			try {
				Canvas canvas = Canvas.GetInstance(false);
				if (canvas != null) {
					canvas.DecideKeyState();
				}
				InvokeMethod(top, CallMethodType.Update, null);
			} finally {
				updating_ = false;
				updateLock_.Release();
			}
			if (changeTo_ != null) {
				FormBase form = changeTo_;
				changeTo_ = null;
				ChangeCurrentForm(form, changeAsync_);
			}
			Updated();
		}

		/// <summary>Draws the frame: the surfaces' touch events, every form from the bottom up, then the surfaces; the loading screen while forms change.</summary>
		public void OnDraw() {
			drawnSinceUpdate_ = true;
			Canvas canvas = Canvas.GetInstance();
			Graphics g = canvas.BeginPaint();
			if (g == null) {
				return;
			}
			try {
				PreDraw();
				if (formChanging_) {
					if (asyncMethod_ != null) {
						long now = JSystem.CurrentTimeMillis();
						asyncMethod_(g, now - asyncDrawTime_);
						asyncDrawTime_ = now;
					}
				} else {
					SurfaceManagerBase smb = canvas.GetSurfaceManager();
					if (smb != null) {
						smb.BeginDraw(g);
					}
					DrawForms(g);
					if (smb != null) {
						smb.Draw(g);
					}
				}
				Drawn();
			} finally {
				canvas.EndPaint();
			}
		}

		/// <summary>Draws every form at once, outside the frame's draw (for a screen kept during long work); nothing while forms change, as in OnDraw.</summary>
		public void DrawAllForms() {
			if (formChanging_) {
				return;
			}
			Canvas canvas = Canvas.GetInstance();
			Graphics g = canvas.BeginPaint(null);
			if (g == null) {
				return;
			}
			try {
				DrawForms(g);
			} finally {
				canvas.EndPaint();
			}
		}

		private void DrawForms(Graphics g) {
			// The forms draw on the game surface, in its units: its place on the screen and its
			// scale (a SwipeBox registers its touch area by the ratio of the two scales).
			SurfaceManagerBase smb = Canvas.GetInstance().GetSurfaceManager();
			for (int i = 0; smb != null && i < smb.GetSurfaceList().Size(); i++) {
				SurfaceBase s = smb.GetSurfaceList().ElementAt(i);
				if (s.IsGameSurface()) {
					g.SetRenderRect(s.GetX(), s.GetY(), s.GetWidth(), s.GetHeight());
					g.Scale(s.GetScaleRatio());
				}
			}
			FormBase[] forms = forms_.ToArray();
			try {
				for (int i = 0; i < forms.Length; i++) {
					FormBase prev = currentForm_;
					currentForm_ = forms[i];
					try {
						forms[i].Draw(g);
					} finally {
						currentForm_ = prev;
					}
				}
			} finally {
				g.ClearRenderRect();
				g.Scale(100);
			}
		}

		/// <summary>A plain loading screen: the screen dimmed with the colour at the alpha and the text in the middle.</summary>
		public void DrawLoading(Graphics g, int alpha, int color, string text) {
			Canvas canvas = Canvas.GetInstance();
			g.SetColor((color & 0xFFFFFF) | (alpha << 24));
			g.FillRect(0, 0, canvas.GetWidth(), canvas.GetHeight());
			g.SetColor(unchecked((int)0xFFFFFFFF));
			g.DrawString(text, canvas.GetWidth() / 2, canvas.GetHeight() / 2, Graphics.ANCHOR_CENTER | Graphics.ANCHOR_MIDDLE);
		}

		/// <summary>Waits, from another thread, until the running update ends or waits itself (IApplication.Wait); false when no form is left.</summary>
		public bool WaitLateUpdate() {
			while (updating_ && !IApplication.GetCurrentApp().IsWaiting()) {
				JThread.Sleep(1);
			}
			return forms_.Count > 0;
		}

		/// <summary>When the last update began (ms).</summary>
		public long GetUpdateStartTime() {
			return updateStartTime_;
		}

		/// <summary>Holds off the updates until UnlockUpdate.</summary>
		public void LockUpdate() {
			updateLock_.Wait();
			lockStartTime_ = JSystem.CurrentTimeMillis();
		}

		/// <summary>Lets the updates run again; returns how long they were held (ms).</summary>
		public long UnlockUpdate() {
			long t = JSystem.CurrentTimeMillis() - lockStartTime_;
			updateLock_.Release();
			return t;
		}

		protected virtual void PreUpdate() {
		}

		protected virtual void Updated() {
		}

		protected virtual void PreDraw() {
		}

		protected virtual void Drawn() {
		}
	}
}
