/*
 * Runs the application's lifecycle on a Unity MonoBehaviour. Awake picks the data directory
 * (moving iOS saves between two locations), sets up plugins, the camera and resources, and then
 * calls the subclass hooks. Each frame, Update drains queued update and UI tasks, then calls
 * OnUpdate and the Updated event; LateUpdate and OnGUI drain UI tasks again, and OnGUI handles
 * input and drawing. Other threads hand work to the UI thread through MethodTask entries queued
 * under lockUITask_. When the form manager has no forms left, TerminateCheck calls Terminate and
 * quits or reboots the sub package. A resolution change is requested first and only committed once
 * the screen reports the new size.
 */
using java.lang;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using UnityEngine;
using bririlin.common.cfg;
using bririlin.unity.analytics;
using bririlin.unity.form;
using bririlin.unity.native;
using bririlin.unity.panel;
using bririlin.unity.surface;
using bririlin.unity.system;
using bririlin.unity.system.notification;
using bririlin.unity.system.notification.ui;
using bririlin.unity.ui;
using bririlin.unity.util;
using Debug = UnityEngine.Debug;

namespace bririlin.unity.ui {
	/// <summary>
	/// Init stores a single instance, which GetCurrentApp returns; subclasses supply OnUpdate,
	/// which runs from Update, and OnDraw, which runs from OnGUI.
	/// </summary>
	public abstract class IApplication : MonoBehaviour {
		/// <summary>
		/// Set in Awake from SystemInfo.deviceModel and returned by GetProperty for the "Platform"
		/// and "microedition.platform" keys; it stays null until Awake runs.
		/// </summary>
		protected static string platform_ = null;
		internal Handler handler_ = new Handler();
		/// <summary>
		/// FIFO of work posted from any thread; ExecuteUIMethods drains it on the UI thread, and
		/// every access takes lockUITask_.
		/// </summary>
		private List<MethodTask> uiMethodTasks_ = new List<MethodTask>();
		/// <summary>
		/// Filled by RunOnUpdate outside the update phase and drained by ExecuteUpdateMethods
		/// inside Update; unlike the UI queue, no lock guards it.
		/// </summary>
		private List<MethodTask> updateMethodTasks_ = new List<MethodTask>();
		private static IApplication instance_;
		/// <summary>
		/// Cycles 0, 1, 2 and sets commonFramesUpdate_ true only when it wraps to 0, so the flag is
		/// true on one Update in every COMMON_FRAME_MAX.
		/// </summary>
		private static int commonFrames_ = 0;
		public static bool commonFramesUpdate_ = true;
		/// <summary>
		/// Set once by Terminate so exit processing runs only once; TerminateCheck clears it again
		/// when a sub package reboots.
		/// </summary>
		protected bool termination_;
		protected bool visible_;
		/// <summary>
		/// Stored only; SetViewport changes it and GetViewport reports it.
		/// </summary>
		private int viewportWidth_ = 240;
		private int viewportHeight_ = 240;
		private DisplayMetrics metrics_;
		private ScreenOrientation defaultOrientation_;
		// フォーカスがあたっているかの状態管理
		private bool isFocus_;
		// アプリの共通的なイベントが止まっている状態の管理
		private bool isPause_;
		/// <summary>
		/// Captured at the start of Awake; CheckUiThread compares the calling thread against it.
		/// </summary>
		private JThread uiThread_;
		/// <summary>
		/// Counts Updates that got past the quit countdown and TerminateCheck; TerminateCheck
		/// compares it with Canvas.lastOpenBrowserFrame_.
		/// </summary>
		private int totalFrames_;
		private const int COMMON_FRAME_MAX = 3;
		private string dataPath_;
		private object lockUITask_ = new object();
		private string lastPermitPermissionName_ = string.Empty;
		private string lastNotPermitPermissionName_ = string.Empty;
		/// <summary>
		/// When true, a permission result clears all forms, which leads to termination.
		/// </summary>
		private bool permissionReboot_ = true;
		/// <summary>
		/// NaN means GetScaleRatio asks the plugin; any other value is a fixed ratio, which is then
		/// scaled by resolutionScaleRatio_.
		/// </summary>
		float fixedScaleRatio_ = float.NaN;
		/// <summary>
		/// Resolution scale in percent, where 100 is the native size; it changes only when
		/// UpdateResolution commits a pending change.
		/// </summary>
		float resolutionScaleRatio_ = 100;
		/// <summary>
		/// NaN means no cap; otherwise Start applies this value and SetResolutionScaleRatio clamps
		/// requests to it.
		/// </summary>
		float resolutionScaleMax_ = float.NaN;
		bool rendering_;
		/// <summary>
		/// True only while the guarded body of Update runs, so RunOnUpdate executes inline during
		/// that window.
		/// </summary>
		bool update_;
		long renderBeginTime_;
		long renderTime_;
		long updateTime_;
		/// <summary>
		/// Time of the last DisplayMetrics.Update, used to refresh it at most once per second.
		/// </summary>
		long lastUpdateDisplayMetrics_;
		bool created_;
		/// <summary>
		/// A pending resolution request: the target size and ratio wait until Screen reports that
		/// size.
		/// </summary>
		bool changeResolution_;
		int changeResolutionWidth_;
		int changeResolutionHeight_;
		float changeResolutionScaleRatio_;
		/// <summary>
		/// Number of OnGUI calls to skip after a resolution change is committed; UpdateResolution
		/// sets it to 10.
		/// </summary>
		int resolutionChangedWait_;
		/// <summary>
		/// A nonzero value is a countdown to Application.Quit, and Update does no other work while
		/// it runs.
		/// </summary>
		int delayQuitFrames_;
		/// <summary>
		/// True while Wait polls on the UI thread.
		/// </summary>
		bool isWaiting_;
		/// <summary>
		/// Non-null while the background connect thread runs; StartAsyncConnectThread starts a new
		/// one only while this is null.
		/// </summary>
		JThread ExecuteAsyncConnectThread_;
		
		/// <summary>
		/// Updetaイベント
		/// </summary>
		public event EventHandler Updated;
		
		protected abstract void OnUpdate();
		
		protected abstract void OnDraw();
		
		/// <summary>
		/// Apiの初期化
		/// </summary>
		protected void Init(IApplication app) {
			// The last caller wins; GetCurrentApp returns null until this has been called.
			instance_ = app;
		}
		
		/// <summary>
		/// Apiのオブジェクトを取得
		/// </summary>
		/// <returns>
		/// Apiのオブジェクト
		/// </returns>
		public static IApplication GetCurrentApp() {
			return instance_;
		}
		
		/// <summary>
		/// Source取得URLを取得
		/// </summary>
		/// <returns>
		/// Source取得URL
		/// </returns>
		public string GetSourceURL() {
			return Config.URL_PACKAGE;
		}
		
		/// <summary>
		/// Awake
		/// </summary>
		void Awake() {
			// Any exception thrown during startup goes to Error, which shows a dialog and
			// terminates.
			try {
				// Captured first so that CheckUiThread gives the right answer for everything Awake
				// calls later.
				uiThread_ = JThread.CurrentThread();
				Type ctype = null;
				// Takes the first Config subclass in the current package assembly; if there is
				// none, ctype stays null and is passed to Config.Create as it is.
				Type[] types = Assembly.Load(ApplicationManager.currentAssemblyName).GetTypes();
				foreach (Type t in types) {
					if (t.IsSubclassOf(typeof(Config))) {
						ctype = t;
						break;
					}
				}
				Config.Create(ctype);
				Config.Init(null);
				
				// The data path depends on the platform: the editor, iOS (with migration), the
				// Windows player, or persistentDataPath everywhere else.
				if (Config.UNITY_EDITOR) {
					dataPath_ = UnityEngine.Application.persistentDataPath + "/" + UnityEngine.Application.productName;
				} else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) {
					string DataPathNew = UnityEngine.Application.persistentDataPath + "/" + UnityEngine.Application.productName;
					// The second candidate comes from the temporary cache path with "Caches"
					// replaced by "Application Support".
					string DataPathOld = UnityEngine.Application.temporaryCachePath.Replace("Caches", "Application Support");
					string IOSDataPath = string.Empty;
					// Config.ICLOUD decides which candidate is the target and which is the
					// migration source; with ICLOUD true, data moves from the Application Support
					// path to the persistent path under the product name.
					if (Config.ICLOUD) {
						IOSDataPath = DataPathOld;
						dataPath_ = DataPathNew;
					} else {
						IOSDataPath = DataPathNew;
						dataPath_ = DataPathOld;
					}
					
					// Migration runs only when the other location holds at least one folder and
					// the chosen dataPath_ is missing or empty, so existing saves at the chosen location are
					// never overwritten.
					if (Directory.Exists(IOSDataPath) && Directory.GetDirectories(IOSDataPath).Length > 0) {
						if (!Directory.Exists(dataPath_) || Directory.GetFileSystemEntries(dataPath_).Length <= 0) {
							bool delete = false;
							// The source is deleted only after the whole copy has succeeded.
							try {
								CopyDirectory(IOSDataPath, dataPath_);
								delete = true;
							} catch (Exception e) {
								Log.Info("移行に失敗しました。" + e);
								// A failed copy removes any partial target and keeps using the
								// source location, so the existing saves stay reachable.
								if (Directory.Exists(dataPath_)) {
									Directory.Delete(dataPath_, true);
								}
								dataPath_ = IOSDataPath;
							}
							if (delete) {
								Directory.Delete(IOSDataPath, true);
							}
						}
					}
					Log.Info("[DataPath] " + dataPath_);
				} else if (UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer) {
					dataPath_ = UnityEngine.Application.dataPath;
					Log.Info("DataPath[Windows] " + dataPath_);
				} else {
					dataPath_ = UnityEngine.Application.persistentDataPath;
				}
				created_ = true;
				
				// 個別にCreateを呼ぶが BririlinFramework直下のオブジェクトのみという制限付き
				// (メソッドは見つからない場合はExceptionとかではなく、単に無視)
				string rootObjectName = "BririlinFramework";
				// Only the first MonoBehaviour on each direct child is checked; if OnCreate takes
				// parameters, Invoke throws and startup ends in Error.
				GameObject root = GameObject.Find(rootObjectName);
				if (root != null) {
					for (int i = 0; i < root.transform.childCount; i++) {
						GameObject obj = root.transform.GetChild(i).gameObject;
						MonoBehaviour rootMono = obj.GetComponent<MonoBehaviour>();
						if (rootMono == null) {
							continue;
						}
						MethodInfo mi = rootMono.GetType().GetMethod("OnCreate",
							BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
						if (mi != null) {
							mi.Invoke(rootMono, new object[0]);
						}
					}
				}
				
				// Takes the language, the print flag and the key from Config, which Config.Init
				// has just prepared.
				BririlinPlugin.Init(Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);
				// 通知をキャンセルする
				BririlinPlugin.CancelNotifications(true, false);
				
				// Androidのみ、stop中に飛んできた通知をドロワーに表示/表示しないorアプリ起動でフォアグラウンド必須
				BririlinPlugin.SetNotificationBackground(false);
				AnalyticsTracker.Setup();
				bririlin.unity.io.RecordStore.Setup();
				
				if (Config.FULLSCREEN) {
					if (UnityEngine.Screen.orientation == ScreenOrientation.LandscapeLeft ||
						UnityEngine.Screen.orientation == ScreenOrientation.LandscapeRight ||
						UnityEngine.Screen.orientation == ScreenOrientation.LandscapeLeft) {
						Config.FULLSCREEN = true;
					}
				}
				if (!Config.FULLSCREEN) {
					BririlinPlugin.Fullscreen(false);
				}
				// An orthographic size of half the screen height, with the camera centred, makes
				// one world unit one pixel with the origin at the bottom left; the division is
				// integer, so a height of 1081 gives 540.
				UnityEngine.Camera.main.orthographicSize = (float)(Screen.height / 2);
				UnityEngine.Camera.main.transform.position = new Vector3(
					(UnityEngine.Screen.width / 2), (UnityEngine.Screen.height / 2), UnityEngine.Camera.main.transform.position.z);
				metrics_ = new DisplayMetrics();
				
				Canvas wc = Canvas.GetInstance();
				// Registers this application as the Canvas's current display.
				wc.SetDisplayCurrent(this);
				
				platform_ = UnityEngine.SystemInfo.deviceModel;
				// Saved so that ResetOrientation can go back to the startup orientation.
				defaultOrientation_ = Screen.orientation;
				
				if (Config.MULTIPLE_PACKAGE) {
					Assembly assembly = ApplicationManager.Current;
					// On the first boot the package's static fields are backed up; on later boots
					// the backup is restored, so a package that is entered again starts from its
					// initial static state.
					if (!ApplicationManager.CheckBackupedStaticFields(assembly)) {
						ApplicationManager.BackupStaticFields(assembly);
					} else {
						ApplicationManager.RestoreStaticFields(assembly);
					}
				}
				
				// The subclass hook runs after plugins, the camera and statics are ready, and
				// before Language.Init.
				OnCreate();
				Language.Init();
				
				// リソース変数に番号を入れておいてくれる機能
				Assembly asm = Assembly.GetAssembly(this.GetType());
				// For every type whose full name matches the pattern, for example
				// R.Framework.Title, a ResourceManager is loaded under the lower-cased group
				// ("title") and stored in the type's public static resource property; if that
				// property is missing, an exception ends in Error.
				foreach (Type t in asm.GetTypes()) {
					System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(t.FullName, @"^R\.Framework\.([a-zA-Z0-9_]+)$");
					if (!m.Success) {
						continue;
					}
					ResourceManager rm = new ResourceManager(null, null, null, null, null, null, null);
					rm.Load(asm, m.Groups[1].Value.ToLower());
					PropertyInfo pi = t.GetProperty("resource", BindingFlags.Static | BindingFlags.Public);
					pi.SetValue(null, rm, new object[0]);
				}
				// Loading library resources is best effort: any failure is swallowed and startup
				// goes on without them.
				try {
					ResourceManager rm = new ResourceManager(null, null, null, null, null, null, null);
					rm.Load(Assembly.GetAssembly(typeof(IApplication)), "kairolib");
					foreach (Image img in rm.img) {
						if (img != null) {
							img.SetExpiration(true, 40);
						}
					}
					R.Library.Kairolib.resource = rm;
				} catch {
				}
			} catch (Exception e) {
				Error(e);
			}
		}
		
		/// <summary>
		/// Copies recursively; File.Copy does not overwrite, so an existing destination file
		/// throws, and the iOS migration catches that and falls back.
		/// </summary>
		private static void CopyDirectory(string src, string dst) {
			if (!Directory.Exists(src)) {
				return;
			}
			Directory.CreateDirectory(dst);
			foreach (string name in Directory.GetFiles(src)) {
				File.Copy(name, dst + "/" + Path.GetFileName(name));
			}
			foreach (string name in Directory.GetDirectories(src)) {
				CopyDirectory(name, dst + "/" + Path.GetFileName(name));
			}
		}
		
		/// <summary>
		/// Start
		/// </summary>
		void Start() {
			try {
				if (!Config.FULLSCREEN) {
					BririlinPlugin.Fullscreen(false);
				}
				// With a fixed timestep of 1.0, physics steps run once per second of game time.
				Time.fixedDeltaTime = 1.0f;
				
				if (!float.IsNaN(resolutionScaleMax_)) {
					SetResolutionScaleRatio(resolutionScaleMax_);
				}
				
				// The camera is fitted again because the resolution may have changed since Awake.
				UnityEngine.Camera.main.orthographicSize = (float)(Screen.height / 2);
				UnityEngine.Camera.main.transform.position = new Vector3(
					unchecked((float)(UnityEngine.Screen.width / 2)), unchecked((float)(UnityEngine.Screen.height / 2)), UnityEngine.Camera.main.transform.position.z);
				
				// The quality level is at least 1 here, so QualitySettings.names has at least two
				// entries for the message.
				if (QualitySettings.GetQualityLevel() >= 1 && Config.DEBUG) {
					string message =
						"Quality Settings が " + QualitySettings.names[QualitySettings.GetQualityLevel()] + " の為、古い端末で速度低下の恐れがあります。" +
							QualitySettings.names[0] + ", " + QualitySettings.names[1] + " を推奨します。";
					BririlinPlugin.ShowToast(message, 0);
				}

				OnStart();
				
				// スリープモード無効
				UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
				
				// Called directly so that OnRestart runs and isFocus_ is set without waiting for
				// Unity's focus message.
				OnApplicationFocus(true);

				visible_ = true;
			} catch (Exception e) {
				Error(e);
			}
		}
		
		/// <summary>
		/// Update
		/// </summary>
		void Update() {
			// With a countdown of 3, two Updates decrement it to 1 and the third calls Quit; every
			// Update in that window returns early.
			if (delayQuitFrames_ > 0) {
				if (delayQuitFrames_ == 1) {
					UnityEngine.Application.Quit();
				} else {
					delayQuitFrames_--;
				}
				return;
			}
			// Returns true once termination has been handled, and the rest of the frame is then
			// skipped.
			bool tm = TerminateCheck();
			
			if (tm) {
				return;
			}
			
			if (Config.DEBUG && Input.GetKeyDown(KeyCode.Q)) {
				Language.TranslateEnable = !Language.TranslateEnable;
			}
			
			// Reset every frame; the shown code does not read it.
			Image.asyncImageTime_ = 0;
			UpdateResolution();
			totalFrames_++;
			
			commonFrames_ = (commonFrames_ + 1) % COMMON_FRAME_MAX;
			if (commonFrames_ == 0) {
				commonFramesUpdate_ = true;
			} else {
				commonFramesUpdate_ = false;
			}
			
			long sw = JSystem.CurrentTimeMillis();
			// Set before the queued tasks run, so a RunOnUpdate call made from inside them
			// executes inline.
			update_ = true;
			
			//デバイス情報が変わってないかチェック
			if (JSystem.CurrentTimeMillis() - lastUpdateDisplayMetrics_ > 1000 && FepPanel.Current == null) {
				// Refreshed at most once per second, and not while a FepPanel is current.
				DisplayMetrics.Update();
				lastUpdateDisplayMetrics_ = JSystem.CurrentTimeMillis();
			}
			
			try {
				// Fixed order: jingle, UI tasks, update tasks, OnUpdate, then Updated. An
				// exception at any step skips the remaining steps and goes to Error.
				SoundPlayer sp = SoundPlayer.GetInstance();
				sp.UpdateJingle();
				ExecuteUIMethods();
				ExecuteUpdateMethods();
				OnUpdate();
				
				// Updatedイベントを呼ぶ前に不要なイベントを削除
				// EventHandlerにも内部では条件に一致するものがあれば削除されるが
				// MulticastDelegateを直接削除しているため、EventHandlerからの削除呼び出しに失敗してしまう
				RemoveDuplicateEvents(Updated);
				
				if (Updated != null) {
					Updated(this, EventArgs.Empty);
				}
			} catch (Exception e) {
				Error(e);
			} finally {
				update_ = false;
			}
			// Measured in milliseconds, including the time taken by handlers that threw.
			updateTime_ = JSystem.CurrentTimeMillis() - sw;
			
			// Checked again so that a termination triggered during this Update is acted on in the
			// same frame.
			if (TerminateCheck()) {
				return;
			}
		}
		
		/// <summary>
		/// Drains UI tasks again, so work posted during Update runs before OnGUI draws.
		/// </summary>
		void LateUpdate () {
			if (TerminateCheck()) {
				return;
			}
			
			UpdateResolution();
			ExecuteUIMethods();
			
			if (TerminateCheck()) {
				return;
			}
		}
		
		/// <summary>
		/// Marks the render start; OnGUI later computes renderTime_ from it.
		/// </summary>
		void OnPreRender() {
			renderBeginTime_ = JSystem.CurrentTimeMillis();
		}
		
		/// <summary>
		/// Unity calls OnGUI several times per frame, once per event, so resolutionChangedWait_
		/// counts calls, not frames.
		/// </summary>
		void OnGUI() {
			if (TerminateCheck()) {
				return;
			}
			UpdateResolution();
			if (resolutionChangedWait_ > 0) {
				resolutionChangedWait_--;
				return;
			}
			// Nothing is drawn while a resolution change is still pending.
			if (changeResolution_) {
				return;
			}
			
			rendering_ = true;
			try {
				ExecuteUIMethods();
				
				//ここから下は描画関係
				if (IsEndGUI()) {
					
					//入力の受付け
					if (Event.current.type == EventType.MouseDown || Event.current.type == EventType.MouseDrag ||
						Event.current.type == EventType.MouseUp) {
						// Only mouse down, drag and up events reach the Canvas input update.
						Canvas wc = Canvas.GetInstance();
						wc.OnInputUpdate();
					}
					
					//描画
					if (Event.current.type != EventType.Repaint || termination_) {
						// Drawing happens only on Repaint; this early return also skips the
						// renderTime_ update below.
						return;
					}
				}
				
				try {
					Graphics.InitGUIGroup();
					OnDraw();
				} catch (Exception e) {
					if (!termination_) {
						// After the error, all forms are removed, so later TerminateCheck calls
						// see an empty form manager.
						Error(e);
						FormManagerBase fm = GetFormManager();
						if (fm != null) {
							fm.RemoveAllForms();
						}
					}
				} finally {
					// In a finally block, so the group opened by InitGUIGroup is closed even when
					// OnDraw throws.
					Graphics.EndGUIGroup();
				}
			} finally {
				rendering_ = false;
			}
			// Updated only on the Repaint path that finishes drawing.
			renderTime_ = JSystem.CurrentTimeMillis() - renderBeginTime_;
			
			// 描画回数計測をした場合の結果出力
			if (Log.IsLoggingDrawCall) {
				// The per-key draw-call counts are summed, sorted by key and logged in one
				// multi-line message.
				Dictionary<string, int> log = Log.EndLogDrawCall();
				
				int totalDrawCall = 0;
				List<KeyValuePair<string, int>> sortlist = new List<KeyValuePair<string, int>>();
				foreach (KeyValuePair<string, int> kv in log) {
					sortlist.Add(kv);
					totalDrawCall += kv.Value;
				}
				
				// リストをキー順にソートする
				KeyValuePair<string, int>[] drawCallLists = sortlist.ToArray();
				ArrayUtil.Sort(drawCallLists, delegate(KeyValuePair<string, int> v1, KeyValuePair<string, int> v2) {
					return v1.Key.CompareTo(v2.Key);
				}, null);
				
				// 整形
				string output = "========== DrawCallLog ==========" +
					"\n" +
					"calls [" + totalDrawCall + "]";
				foreach (KeyValuePair<string, int> kv in drawCallLists) {
					if (output.Length > 0) {
						output += "\n";
					}
					output += "[" + StringUtil.FormatString("" + kv.Value, 2) + "] " + kv.Key;
				}
				Log.Info(output);
			}
		}
		
		/// <summary>
		/// Finds delegates that share both Target and Method and removes each later copy from
		/// Updated, whatever the argument is. Removing a delegate takes out its last occurrence, so
		/// [A, B, A] becomes [A, B]. Copies that are already removed are nulled in the local array
		/// so they are not removed twice.
		/// </summary>
		void RemoveDuplicateEvents(EventHandler eventHandler) {
			// EventHandlerクラスのメソッド「RemoveDuplicateEvents」の参考
			if (eventHandler == null) {
				return;
			}
			Delegate[] events = eventHandler.GetInvocationList();
			for (int i = 0; i < events.Length; i++) {
				if (events[i] == null) {
					continue;
				}
				for (int n = i + 1; n < events.Length; n++) {
					if (events[i].Target == events[n].Target &&
						events[i].Method == events[n].Method) {
						Updated -= (EventHandler)events[n];
						events[n] = null;
					}
				}
			}
		}
		
		void OnApplicationPause(bool pauseStatus) {
			// Stores the pause state and runs one of two mirrored sequences.
			isPause_ = pauseStatus;
			if (pauseStatus) {
				// Pausing: the notifications are handed over to the system and shown in the
				// background, the Hidden event fires, forms are suspended, and then Deactivate and
				// OnSuspend run.
				NotifyManager nm = NotifyManager.GetInstance();
				if (nm != null) {
					nm.DoNotify();
				}
				BririlinPlugin.SetNotificationBackground(true);
				
				FormManagerBase.ProcessEvent(AppEventType.Hidden);
				
				FormManagerBase fm = GetFormManager();
				int num = fm.GetFormsNum();
				// Forms are suspended from the highest index down; each form's exception is
				// swallowed so the others are still suspended.
				for (int i = num - 1; i >= 0; i--) {
					FormBase form = fm.GetForm(i);
					try {
						fm.InvokeMethod(form, FormManagerBase.CallMethodType.Suspend, null);
					} catch (Exception) { }
				}
				
				Deactivate();
				
				OnSuspend();
			} else {
				// Resuming: notifications are cancelled, Resume and a page view are sent, forms
				// are resumed in the same reverse order, and then OnResume runs.
				NotifyManager nm = NotifyManager.GetInstance();
				if (nm != null) {
					nm.DoCancel();
				}
				BririlinPlugin.SetNotificationBackground(false);
				
				FormManagerBase.ProcessEvent(AppEventType.Resume);
				AnalyticsTracker.DispatchPageView();
				
				FormManagerBase fm = GetFormManager();
				int num = fm.GetFormsNum();
				for (int i = num - 1; i >= 0; i--) {
					FormBase form = fm.GetForm(i);
					try {
						fm.InvokeMethod(form, FormManagerBase.CallMethodType.Resume, null);
					} catch (Exception) { }
				}
				
				OnResume();
				
				// Pending connects queued while paused are sent once the app is back.
				StartAsyncConnectThread();
				
				// 必要な時にしか取らないが、もしサーバー時刻を取ってない場合にここで取る
				ClockTime.UpdateServerTime();
			}
		}
		
		internal void StartAsyncConnectThread() {
			BririlinBase kb = BririlinBase.GetInstance();
			// Only one connect thread runs at a time. It needs a logged-in BririlinBase instance
			// with at least one pending connect.
			if (kb != null && ExecuteAsyncConnectThread_ == null &&
				kb.IsLogin() && kb.GetAsyncConnectNum() > 0) {
				// The field is set before Start, and the thread clears it when it finishes.
				ExecuteAsyncConnectThread_ = new JThread(new ThreadStart(ExecuteAsyncConnectMethod));
				ExecuteAsyncConnectThread_.Start();
			}
		}
		
		/// <summary>
		/// Runs on the background thread inside the ReadyConnection scope and swallows any error
		/// from the connects. The field is cleared in finally so a later start is allowed, then
		/// Save runs on the UI thread and this thread waits for it.
		/// </summary>
		private void ExecuteAsyncConnectMethod() {
			BririlinBase kb = BririlinBase.GetInstance();
			using (kb.ReadyConnection()) {
				try {
					BririlinBase.ExecuteAsyncConnects();
				} catch {
				} finally {
					ExecuteAsyncConnectThread_ = null;
				}
			}
			GetCurrentApp().RunOnUiThread(new ThreadStart(
				delegate {
					kb.Save();
				}), true);
		}
		
		void OnApplicationFocus(bool focusStatus) {
			// ポーズからのリジュームでもフォーカス状態になったりして複雑なので
			// 内部向けの処理に名前を変更
			if (Config.UNITY_EDITOR && !focusStatus) {
				return;
			}
			// Losing focus hides the app, deactivates forms, calls OnStop and suspends sound;
			// gaining focus calls OnRestart and shows it again.
			isFocus_ = focusStatus;
			if (focusStatus) {
				OnRestart();
				visible_ = true;
			} else {
				visible_ = false;
				
				Deactivate();
				OnStop();
				
				SoundPlayer sp = SoundPlayer.GetInstance();
				sp.Suspend();
			}
		}
		
		void OnApplicationQuit() {
			// Quitting hands notifications to the background, sends Exit, calls the OnDestroy hook
			// and then finishes the plugin.
			UnityEngine.Debug.LogWarning("开始执行关闭游戏OnApplicationQuit");
			NotifyManager nm = NotifyManager.GetInstance();
			if (nm != null) {
				nm.DoNotify();
			}
			BririlinPlugin.SetNotificationBackground(true);
			
			FormManagerBase.ProcessEvent(AppEventType.Exit);
			
			OnDestroy();
			BririlinPlugin.Finish();
		}
		
		/// <summary>
		/// Acts when there is no form manager or it has no forms, and no quit countdown is running.
		/// It returns true to tell the caller to stop its frame work.
		/// </summary>
		private bool TerminateCheck() {
			FormManagerBase fm = GetFormManager();
			if ((fm == null || fm.GetFormsNum() == 0)) {
				if (delayQuitFrames_ <= 0) {
					Terminate();
					
					//サブパッケージ
					if (!ApplicationManager.IsRootApplication) {
						// A sub package does not quit: it clears termination_ and boots the root
						// application instead.
						termination_ = false;
						ApplicationManager.Boot(null);
						return true;
					}
					
					if (Config.UNITY_EDITOR) {
						// In the editor, play mode is stopped through reflection on
						// EditorApplication.isPlaying.
						Type t = Type.GetType("UnityEditor.EditorApplication, UnityEditor.dll");
						if (t != null) {
							PropertyInfo p = t.GetProperty("isPlaying");
							p.SetValue(null, false, null);
						}
					}
					
					// If a browser was opened in this same frame, Quit is put off for
					// COMMON_FRAME_MAX Updates through the countdown.
					if (Canvas.lastOpenBrowserFrame_ == GetTotalFrames()) {
						// 見落とし回避が発動してていたらQuitを控える
						delayQuitFrames_ = COMMON_FRAME_MAX;
					} else {
						UnityEngine.Application.Quit();
					}
					UnityEngine.Debug.LogWarning("开始执行关闭游戏TerminateCheck");
					return true;
				}
			}
			return false;
		}
		
		
		/// <summary>
		/// Called from Awake after setup and before Language.Init.
		/// </summary>
		protected virtual void OnCreate() {
		}
		
		/// <summary>
		/// Called from Start, before sleep is disabled and focus is applied.
		/// </summary>
		protected virtual void OnStart() {
		}
		
		/// <summary>
		/// Called whenever focus is gained, including the forced call at the end of Start.
		/// </summary>
		protected virtual void OnRestart() {
		}
		
		/// <summary>
		/// Called when focus is lost, after Deactivate and before sound is suspended.
		/// </summary>
		protected virtual void OnStop() {
		}
		
		/// <summary>
		/// Called when the app unpauses, after every form has been resumed.
		/// </summary>
		protected virtual void OnResume() {
		}
		
		/// <summary>
		/// Called when the app pauses, after the forms are suspended and deactivated.
		/// </summary>
		protected virtual void OnSuspend() {
		}
		
		protected virtual void OnRender() {
		}
		
		/// <summary>
		/// Called from OnApplicationQuit; Unity also sends its own OnDestroy message to a method of
		/// this name when the component is destroyed.
		/// </summary>
		protected virtual void OnDestroy() {
		}
		
		/// <summary>
		/// Runs only once: it sends Exit and finishes BririlinBase and ClockTime but does not quit;
		/// TerminateCheck does the quitting.
		/// </summary>
		public void Terminate() {
			if (termination_) {
				return;
			}
			termination_ = true;
			
			FormManagerBase.ProcessEvent(AppEventType.Exit);
			
			BririlinBase kb = BririlinBase.GetInstance();
			if (kb != null) {
				kb.Finish();
			}
			
			ClockTime.Destroy();
			
		}
		
		/// <summary>
		/// propertyを取得
		/// </summary>
		public static string GetProperty(string key) {
			// The key must be non-null; any key other than the two platform aliases goes to
			// JSystem.GetProperty.
			if (key.Equals("microedition.platform")) {
				key = "Platform";
			}
			if (key.Equals("Platform")) {
				return platform_;
			} else {
				return JSystem.GetProperty(key);
			}
		}
		
		/// <summary>
		/// 拡大率を取得
		/// </summary>
		/// <returns>
		/// 拡大率
		/// </returns>
		public float GetScaleRatio(bool forceAuto = false) {
			//画面サイズ取得(最後の引数は固定値指定なので変更しない様に！)
			if (forceAuto || float.IsNaN(fixedScaleRatio_)) {
				// The auto path asks the plugin for a ratio against a fixed 240x240 base.
				return BririlinPlugin.GetScaleRatio(240, 240);
			} else {
				// A fixed ratio of 2.0 at a resolution ratio of 50 gives 2.0 × 50 / 100 = 1.0.
				return fixedScaleRatio_ * GetResolutionScaleRatio() / 100.0f;
			}
		}
		
		/// <summary>
		/// Calling this with no argument brings back the automatic ratio.
		/// </summary>
		public void SetScaleRatio(float scaleRatio = float.NaN) {
			fixedScaleRatio_ = scaleRatio;
		}
		
		/// <summary>
		/// 電池容量を取得
		/// </summary>
		/// <returns>
		/// 電池容量
		/// </returns>
		public int GetBattery() {
			return BririlinPlugin.GetBatteryInfo()[1];
		}
		
		/// <summary>
		/// バッテリー充電中かどうか
		/// </summary>
		/// <returns>
		/// バッテリー充電中かどうか
		/// </returns>
		public bool IsBatteryCharging() {
			return BririlinPlugin.GetBatteryInfo()[0] == 2;
		}
		
		/// <summary>
		/// アプリケーション終了指示があったかどうか
		/// </summary>
		/// <returns>
		/// アプリケーション終了指示があったかどうか
		/// </returns>
		public bool IsTermination() {
			return termination_;
		}
		
		/// <summary>
		/// アプリケーションが表示中かどうか
		/// </summary>
		/// <returns>
		/// アプリケーションが表示中かどうか
		/// </returns>
		public bool Visibe() {
			return visible_;
		}
		
		/// <summary>
		/// 横向きかどうかを取得
		/// </summary>
		/// <returns>
		/// 横向きかどうか
		/// </returns>
		public bool IsSide() {
			return (UnityEngine.Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight ||
				UnityEngine.Screen.orientation == ScreenOrientation.LandscapeLeft);
		}

		/// <summary>
		/// 画面の幅を取得
		/// </summary>
		/// <returns>
		/// 画面の幅
		/// </returns>
		public int GetWidth() {
			return BririlinPlugin.GetAppWidth();
		}
		
		/// <summary>
		/// 画面の高さを取得
		/// </summary>
		/// <returns>
		/// 画面の高さ
		/// </returns>
		public int GetHeight() {
			return BririlinPlugin.GetAppHeight();
		}
		
		/// <summary>
		/// 画面の幅を2を処理した後のを取得
		/// </summary>
		/// <returns>
		/// 画面の幅を2を処理した後の
		/// </returns>
		public int GetWidth2() {
			// Turns the scaled width back into the unscaled width: 540 at ratio 50 gives 540 × 100
			// / 50 = 1080; the +0.01 keeps 1079.999 from truncating to 1079.
			return (int)((float)BririlinPlugin.GetAppWidth() * 100 / GetResolutionScaleRatio() + 0.01F);
		}
		
		/// <summary>
		/// 画面の高さを2を処理した後のを取得
		/// </summary>
		/// <returns>
		/// 画面の高さを2を処理した後の
		/// </returns>
		public int GetHeight2() {
			return (int)((float)BririlinPlugin.GetAppHeight() * 100 / GetResolutionScaleRatio() + 0.01F);
		}
		
		/// <summary>
		/// 回転の方向を取得(0 or 1 or 2 or 3)
		/// </summary>
		/// <returns>
		/// 方向
		/// </returns>
		public int GetOrientation() {
			// Maps orientations to indices 0–3; any other value, such as AutoRotation, returns 0.
			switch (UnityEngine.Screen.orientation) {
			case ScreenOrientation.Portrait:
				return 0;
			case ScreenOrientation.LandscapeRight:
				return 1;
			case ScreenOrientation.PortraitUpsideDown:
				return 2;
			case ScreenOrientation.LandscapeLeft:
				return 3;
			default:
				return 0;
			}
		}
		
		/// <summary>
		/// 回転の方向を指示する(0 or 90 or 180 or 270)
		/// </summary>
		/// <param name='orientation'>
		/// 方向
		/// </param>
		public void SetOrientation(int orientation) {
			// Accepts both indices (1–3) and degrees (90–270); 0 means portrait, and any other
			// value sets AutoRotation.
			ScreenOrientation o = ScreenOrientation.AutoRotation;
			switch (orientation) {
			case 0:
				o = ScreenOrientation.Portrait;
				break;
			case 1:
			case 90:
				o = ScreenOrientation.LandscapeRight;
				break;
			case 2:
			case 180:
				o = ScreenOrientation.PortraitUpsideDown;
				break;
			case 3:
			case 270:
				o = ScreenOrientation.LandscapeLeft;
				break;
			}
			Screen.orientation = o;
		}
		
		/// <summary>
		/// 自動向きを判別しているかどうかを返します
		/// </summary>
		/// <returns>
		/// 自動向きを判別しているかどうか
		/// </returns>
		public  bool IsAutoOrientation() {
			// Only autorotateToPortrait is checked.
			return UnityEngine.Screen.autorotateToPortrait;
		}
		
		/// <summary>
		/// 自動向きを判別する設定に戻す
		/// </summary>
		public void ResetOrientation() {
			Screen.orientation = defaultOrientation_;
		}
		
		/// <summary>
		/// スリープをするメソッド
		/// </summary>
		/// <param name='ms'>
		/// ミリ秒
		/// </param>
		public static void Sleep(int ms) {
			// Blocks the calling thread for ms milliseconds in slices of about 50 ms and adjusts
			// the surface layout in each slice. The 0 <= elapsed test ends the loop if the clock
			// goes backwards.
			Canvas wc = Canvas.GetInstance();
			SurfaceManagerBase smb = wc.GetSurfaceManager();
			long now = JSystem.CurrentTimeMillis();
			while (0L <= JSystem.CurrentTimeMillis() - now &&
				JSystem.CurrentTimeMillis() - now <= ms) {
				long interval = JSystem.CurrentTimeMillis();
				try {
					if (smb != null) {
						smb.AdjustSurfaceLayout();
					}
				} catch (Exception) {
					wc.LockAndUnlock();
				}
				// Each slice sleeps for what is left of 50 ms: a 20 ms layout pass leaves a 30 ms
				// sleep, and a pass longer than 50 ms leaves no sleep.
				interval = 50 - (JSystem.CurrentTimeMillis() - interval);
				if (interval > 50) {
					interval = 50;
				}
				if (interval >= 0) {
					try {
						JThread.Sleep(interval);
					} catch (ThreadAbortException) {
						// sleep中にSAkillが入ることがあるのを回避
					}
				}
				JThread.Yield();
			}
		}
		
		/// <summary>
		/// 描画スレッドとは切り離されて表示されるのでタスク登録してはならない
		/// 
		/// 重いWait中でもある程度動きを継続して止めたくない動作を処理する為に実行を登録させるメソッド
		/// </summary>
		/// <returns>
		/// The wait.
		/// </returns>
		/// <param name='wait'>
		/// Wait.
		/// </param>
		/// <param name='interval'>
		/// Interval.
		/// </param>
		/// <param name='timeout'>
		/// Timeout.
		/// </param>
		public bool Wait(WaitMethod wait, long interval = 1L, long timeout = 0L) {
			// Polls wait() until it returns true, or returns false once a positive timeout has
			// passed; a timeout of 0 waits forever. On the UI thread, each poll also drains UI
			// tasks and adjusts surfaces, so threads that block in RunOnUiThread can still finish.
			Canvas wc = Canvas.GetInstance();
			SurfaceManagerBase smb = wc.GetSurfaceManager();
			bool flag = CheckUiThread();
			try {
				long sw = JSystem.CurrentTimeMillis();
				while (!wait()) {
					if (0 < timeout && timeout < JSystem.CurrentTimeMillis() - sw) {
						return false;
					}
					if (flag) {
						isWaiting_ = true;
						ExecuteUIMethods();
						if (smb != null) {
							smb.AdjustSurfaceLayout();
						}
					}
					if (0 < interval) {
						JThread.Sleep(interval);
					}
				}
			} finally {
				// Only a call on the UI thread set the flag, so only such a call clears it; a
				// nested Wait clears it when the inner call exits.
				if (flag) {
					isWaiting_ = false;
				}
			}
			return true;
		}
		
		internal bool IsWaiting() {
			return isWaiting_;
		}
		
		/// <summary>
		/// アプリケーションがフォーカスを持っているかどうか
		/// </summary>
		/// <returns>
		/// アプリケーションがフォーカスを持っているかどうか
		/// </returns>
		public bool Focus() {
			// True only while the app is both visible and focused.
			if (!Visibe()) {
				return false;
			}
			if (!HasWindowFocus()) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// アプリケーションがフォーカスを持っているかどうか
		/// </summary>
		/// <returns>
		/// アプリケーションがフォーカスを持っているかどうか
		/// </returns>
		public bool HasWindowFocus() {
			return isFocus_;
		}
		
		/// <summary>
		/// アプリのフォーム管理を取得
		/// </summary>
		/// <returns>
		/// アプリのフォーム管理
		/// </returns>
		public virtual FormManagerBase GetFormManager() {
			return FormManagerBase.GetInstance();
		}

		/// <summary>
		/// 回転禁止かどうかを取得
		/// </summary>
		/// <returns>
		/// 回転禁止かどうか
		/// </returns>
		public bool GetRotateCheck() {
			return false;
		}
		
		/// <summary>
		/// 回転禁止を指示する
		/// </summary>
		/// <param name='flag'>
		/// 回転禁止かどうか
		/// </param>
		public void SetRotateCheck(bool flag) {
		}
		
		/// <summary>
		/// -1 means not yet asked; the first IsTablet call queries the plugin and stores 1 or 0.
		/// </summary>
		private static int isTabletResult_ = -1;
		/// <summary>
		/// タブレットかどうかを取得
		/// </summary>
		/// <returns>
		/// タブレットかどうか
		/// </returns>
		public bool IsTablet() {
			if (isTabletResult_ == -1)
				isTabletResult_ = BririlinPlugin.IsTablet() ? 1 : 0;
			return (isTabletResult_ == 1);
		}

		/// <summary>
		/// The plugin result is cached with -1 as "unknown", so a result of -1 makes every call
		/// query the plugin again.
		/// </summary>
		private static int getSystemBarHeightResult_ = -1;
		/// <summary>
		/// バーの高さを取得
		/// </summary>
		/// <returns>
		/// バーの高さ
		/// </returns>
		public int GetSystemBarHeight() {
			if (getSystemBarHeightResult_ == -1)
				getSystemBarHeightResult_ = BririlinPlugin.GetSystemBarHeight();
			return getSystemBarHeightResult_;
		}
		
		/// <summary>
		/// パッケージ名を取得
		/// </summary>
		/// <returns>
		/// パッケージ名
		/// </returns>
		public string GetPackageName() {
			return BririlinPlugin.GetPackageName();
		}
		
		/// <summary>
		/// Handlerを取得
		/// </summary>
		/// <returns>
		/// Handler
		/// </returns>
		public Handler GetHandler() {
			return handler_;
		}
		
		/// <summary>
		/// 更新処理実行スレッドで処理実行する。
		/// </summary>
		/// <returns>
		/// 是否已经执行
		/// </returns>
		/// <param name='start'>
		/// Start.
		/// </param>
		public bool RunOnUpdate(ThreadStart start) {
			// Inside the update phase the method runs immediately and the call returns true;
			// otherwise it is queued for the next Update and the call returns false.
			if (update_) {
				// 更新中はそのまま処理実行
				try {
					start();
				} catch (Exception e) {
					throw e;
				}
				return true;
			} else {
				MethodTask task = new MethodTask(start);
				updateMethodTasks_.Add(task);
				return false;
			}
		}
		
		/// <summary>
		/// UIスレッド上で処理実行する
		/// </summary>
		/// <param name='start'>
		/// UIスレッドで実行するメソッド.
		/// </param>
		/// <param name="wait">
		/// 処理実行の完了を同一スレッドで待つかどうか
		/// falseだと例外が発生しても無視される
		/// </param>
		public void RunOnUiThread(ThreadStart start, bool wait = false) {
			// On the UI thread the method runs inline, and its exception is swallowed unless wait
			// is set. From any other thread it is queued; with wait set, the caller polls every 10
			// ms until the UI thread marks the task finished, then rethrows the task's error.
			if (CheckUiThread()) {
				// UIスレッド上ならそのまま処理実行
				try {
					start();
				} catch (Exception e) {
					if (wait) {
						throw e;
					}
				}
			} else {
				// UIスレッド以外からはタスクに登録する
				MethodTask task = new MethodTask(start);
				lock (lockUITask_) {
					uiMethodTasks_.Add(task);
				}
				if (wait) {
					// 待つ上限がないので永久に待ってしまう可能性あり
					while (!task.finished) {
						System.Threading.Thread.Sleep(10);
					}
					if (task.error != null) {
						throw task.error;
					}
				}
			}
		}
		
		/// <summary>
		/// UIスレッド上で処理実行する
		/// </summary>
		/// <param name='start'>
		/// Start.
		/// </param>
		/// <param name="wait">
		/// 処理実行の完了を同一スレッドで待つかどうか
		/// falseだと例外が発生しても無視される
		/// </param>
		public object RunOnUiThread(UIMethod start, bool wait = false) {
			// Returns null when not waiting, and also when the inline call threw with wait false.
			if (CheckUiThread()) {
				// UIスレッド上ならそのまま処理実行
				try {
					return start();
				} catch (Exception e) {
					if (Config.PRINT) {
						Log.Info("RunOnUiThread:" + start + ":" + e);
					}

					if (wait) {
						throw e;
					}
				}
			} else {
				// UIスレッド以外からはタスクに登録する
				MethodTask task = new MethodTask(start);
				lock (lockUITask_) {
					uiMethodTasks_.Add(task);
				}
				if (wait) {
					// 待つ上限がないので永久に待ってしまう可能性あり
					while (!task.finished) {
						System.Threading.Thread.Sleep(10);
					}
					if (task.error != null) {
						throw task.error;
					}
					return task.result;
				}
			}
			return null;
		}
		
		/// <summary>
		/// 現在のスレッドがUIスレッドかどうかを判定
		/// </summary>
		/// <returns>
		/// UIスレッドならtrue
		/// </returns>
		public bool CheckUiThread() {
			// Before Awake, outside play mode, every thread counts as the UI thread.
			if (uiThread_ == null && !UnityEngine.Application.isPlaying) {
				return true;
			}
			if (!created_) {
				Log.Info("アプリケーションの初期化が完了していません。MyConfigでstatic変数の初期値に関数を指定してませんか？");
			}
			return JThread.IsCurrentThread(uiThread_);
		}
		
		/// <summary>
		/// The lock is held only while a task is dequeued, so a task may post more work, and this
		/// loop runs that work before it returns. finished is set after result or error, so a
		/// waiter reads them only after they are complete.
		/// </summary>
		private void ExecuteUIMethods() {
			while (true) {
				MethodTask task = null;
				lock (lockUITask_) {
					if (uiMethodTasks_.Count > 0) {
						task = uiMethodTasks_[0];
						uiMethodTasks_.RemoveAt(0);
					}
				}
				if (task == null) {
					break;
				}
				try {
					if (task.method1 != null) {
						task.result = task.method1();
					} else {
						task.method2();
					}
				} catch (Exception e) {
					if (Config.PRINT) {
						Log.Info("ExecuteUIMethods:" + ((task.method1 != null) ? "" + task.method1 : "" + task.method2) + ":" + e);
					}
					task.error = e;
				}
				task.finished = true;
				
			}
		}
		
		/// <summary>
		/// An exception marks the task finished, is rethrown into Update's handler and leaves the
		/// remaining tasks for the next Update; null entries are skipped.
		/// </summary>
		private void ExecuteUpdateMethods() {
			while (updateMethodTasks_.Count > 0) {
				MethodTask task = updateMethodTasks_[0];
				updateMethodTasks_.RemoveAt(0);

				if (task == null) {
					continue;
				}
				try {
					if (task.method1 != null) {
						task.result = task.method1();
					} else {
						task.method2();
					}
				} catch (Exception e) {
					if (Config.PRINT) {
						Log.Info("ExecuteUpdateMethods:" + ((task.method1 != null) ? "" + task.method1 : "" + task.method2) + ":" + e);
					}
					task.error = e;
					throw e;
				} finally {
					task.finished = true;
				}
			}
		}
		
		/// <summary>
		/// Shows the exception text in a dialog and then terminates.
		/// </summary>
		private void Error(Exception e) {
			Dialog dlg = new Dialog(2, "ｴﾗｰ");
			dlg.SetText("" + e);
			dlg.Show();
			
			Terminate();
		}
		
		/// <summary>
		/// トータルフレーム数を取得
		/// </summary>
		/// <returns>
		/// トータルフレーム数
		/// </returns>
		public int GetTotalFrames() {
			return totalFrames_;
		}
		
		/// <summary>
		/// データパスを取得
		/// </summary>
		/// <returns>
		/// データパス
		/// </returns>
		public string GetDataPath() {
			return dataPath_;
		}
		
		/// <summary>
		/// 描画中かどうかを取得
		/// </summary>
		/// <returns>
		/// 描画中かどうか
		/// </returns>
		public bool IsRendering() {
			// Offscreen rendering also counts as rendering.
			return rendering_ || bririlin.unity.graphics.Offscreen.IsRendering();
		}
		
		/// <summary>
		/// 仮想画面幅を指定
		/// </summary>
		/// <param name='width'>
		/// 幅
		/// </param>
		/// <param name='height'>
		/// 高さ
		/// </param>
		public void SetViewport(int width, int height) {
			viewportWidth_ = width;
			viewportHeight_ = height;
		}
		
		/// <summary>
		/// 仮想画面サイズを取得
		/// </summary>
		/// <returns>
		/// サイズ
		/// </returns>
		public int[] GetViewport() {
			// Returns one shared static array that every call overwrites, so an earlier result
			// changes along with it.
			GetViewport_result[0] = viewportWidth_;
			GetViewport_result[1] = viewportHeight_;
			return GetViewport_result;
		}
		private static int[] GetViewport_result = new int[2];
		
		/// <summary>
		/// 描画時間を取得
		/// </summary>
		/// <returns>
		/// 描画時間
		/// </returns>
		public long GetRenderTime() {
			return renderTime_;
		}
		
		/// <summary>
		/// アップデート時間を取得
		/// </summary>
		/// <returns>
		/// アップデート時間
		/// </returns>
		public long GetUpdateTime() {
			return updateTime_;
		}
		
		public void SetResolutionScaleRatio(float scaleRatio) {
			// The request is clamped to the cap, then ignored if it equals the pending target or,
			// when nothing is pending, the current ratio.
			if (!float.IsNaN(resolutionScaleMax_) && resolutionScaleMax_ < scaleRatio) {
				scaleRatio = resolutionScaleMax_;
			}
			if (changeResolution_ && scaleRatio == changeResolutionScaleRatio_) {
				return;
			}
			if (!changeResolution_ && scaleRatio == resolutionScaleRatio_) {
				return;
			}
			// The current ratio is undone and the new one applied: a 540x960 screen at 50 is
			// 1080x1920 at full size, so a request for 75 targets 810x1440.
			float orgX = UnityEngine.Screen.width * 100 / resolutionScaleRatio_;
			float orgY = UnityEngine.Screen.height * 100 / resolutionScaleRatio_;
			changeResolution_ = true;
			changeResolutionWidth_ = (int) (orgX * scaleRatio / 100.0f + 0.01f);
			changeResolutionHeight_ = (int) (orgY * scaleRatio / 100.0f + 0.01f);
			changeResolutionScaleRatio_ = scaleRatio;
			// The resolution is applied on the UI thread and the caller waits for it; the ratio is
			// committed later, in UpdateResolution.
			RunOnUiThread(new ThreadStart(
				delegate {
					UnityEngine.Screen.SetResolution(changeResolutionWidth_, changeResolutionHeight_, UnityEngine.Screen.fullScreen);
					UpdateResolution();
				}), true);
		}
		
		public float GetResolutionScaleRatio() {
			return resolutionScaleRatio_;
		}
		
		/// <summary>
		/// Always refreshes the plugin's app size. A pending change is committed only once Screen
		/// reports the target size: the ratio is stored, the metrics and camera are refreshed, and
		/// OnGUI skips 10 calls.
		/// </summary>
		private void UpdateResolution() {
			// Screen.widthなどのプロパティはスレッドセーフでないので、
			// ネイティブから取得することで問題を回避する
			BririlinPlugin.UpdateAppSize();
			
			if (!changeResolution_) {
				return;
			}
			if (UnityEngine.Screen.width == changeResolutionWidth_ && UnityEngine.Screen.height == changeResolutionHeight_) {
				resolutionScaleRatio_ = changeResolutionScaleRatio_;
				DisplayMetrics.Update();
				BririlinPlugin.ResetResolution();
				UnityEngine.Camera.main.orthographicSize = (float)(Screen.height / 2);
				UnityEngine.Camera.main.transform.position = new Vector3(
					unchecked((float)(UnityEngine.Screen.width / 2)), unchecked((float)(UnityEngine.Screen.height / 2)), UnityEngine.Camera.main.transform.position.z);
				resolutionChangedWait_ = 10;
				changeResolution_ = false;
			}
		}
		
		/// <summary>
		/// Picks a ratio that makes the short side a whole multiple of 240, capped at 100. For
		/// 1080x1920: power 450, half 225, rounded up to 3, so 240 × 3 × 100 / 1080 ≈ 66.7, which
		/// gives 720 pixels.
		/// </summary>
		public float GetHalfResolutionScaleRatio() {
			int w = GetWidth2();
			int h = GetHeight2();
			int rate = w < h ? w : h;
			
			int power = (int)(rate * 100 / 240f);
			int halfPower = power / 2;
			if (halfPower % 100 > 0) {
				halfPower += 100;
			}
			halfPower /= 100;
			
			float halfRate = (240 * halfPower * 100.0f / rate);
			if (halfRate > 100) {
				halfRate = 100;
			}
			
			return halfRate;
		}
		
		/// <summary>
		/// 許可
		/// </summary>
		/// <param name="permissionName">
		/// A <see cref="System.String"/>
		/// </param>
		protected void OnPermit(string permissionName) {
			// Records the permission name; with reboot set, it shows a restart dialog and clears
			// the forms, and terminates if none remain.
			lastPermitPermissionName_ = permissionName;
			if (permissionReboot_) {
				Dialog dlg = new Dialog(0, "確認");
				dlg.SetText("アプリを再起動してください。");
				dlg.Show();
				
				FormManagerBase fm = GetFormManager();
				fm.RemoveAllForms();
				if (fm.GetFormsNum() == 0) {
					Terminate();
				}
			}
		}
		
		/// <summary>
		/// 禁止
		/// </summary>
		/// <param name="permissionName">
		/// A <see cref="System.String"/>
		/// </param>
		protected void OnNotPermit(string permissionName) {
			// The same as OnPermit but without the dialog.
			lastNotPermitPermissionName_ = permissionName;
			if (permissionReboot_) {
				FormManagerBase fm = GetFormManager();
				fm.RemoveAllForms();
				if (fm.GetFormsNum() == 0) {
					Terminate();
				}
			}
		}
		
		public void PermissionChangeReboot(bool reboot) {
			permissionReboot_ = reboot;
		}
		
		public string GetLastPermitPermissionName() {
			return lastPermitPermissionName_;
		}
		
		public string GetLastNotPermitPermissionName() {
			return lastNotPermitPermissionName_;
		}
		
		public ResourceManager GetResource() {
			return R.Library.Kairolib.resource;
		}
		
		/// <summary>
		/// Only stored and read through SetReadyAd and GetReadyAd.
		/// </summary>
		private static bool readyAd_ = true;
		
		public static void SetReadyAd(bool ready) {
			readyAd_ = ready;
		}
		
		public static bool GetReadyAd() {
			return readyAd_;
		}
		
		
		internal void Deactivate() {
			FormManagerBase fm = GetFormManager();
			if (fm != null) {
				fm.Deactivate();
			}
		}
		
		
		
		public static Assembly GetEntryAssembly() {
			// Loads Unity's default script assembly by name.
			return Assembly.Load("Assembly-CSharp");
		}
	
		public static void StartAppli(string name) {
		}

		public enum Seb : int {
			ButtonLanguage,
			ConnectingBg,
			ConnectingAnim,
			Balloon,
			ButtonCancel
		}

		public delegate object UIMethod();
		
		public delegate bool WaitMethod();
		
		/// <summary>
		/// Exactly one of method1 or method2 is set, depending on the constructor; the executors
		/// check method1 first.
		/// </summary>
		private class MethodTask {
			public UIMethod method1;
			public ThreadStart method2;
			public Exception error;
			public bool finished;
			public object result;

			public MethodTask (UIMethod method) {
				method1 = method;
			}
			
			public MethodTask (ThreadStart method) {
				method2 = method;
			}
			
		}
		
		/// <summary>
		/// Posts the keys as keyword1..N (["a","b"] becomes keyword1=a, keyword2=b) and waits for
		/// up to TIMEOUT_SEC. An error stores an empty string, and a completed response stores its
		/// text. A timeout without an error leaves ret_ as it was.
		/// </summary>
		public System.Collections.IEnumerator DoProcOnSrv(string url, string[] keys) {
			WWWForm form = new WWWForm();
			for (int i = 0; i < keys.Length; i++) {
				form.AddField("keyword" + (i + 1), keys[i]);
			}
			WWW www = new WWW(url, form);
			yield return StartCoroutine(CheckTimeOut(www, TIMEOUT_SEC));

			if (www.error != null) {
				this.ret_ = string.Empty;
			} else if (www.isDone) {
				this.ret_ = www.text;
			}
		}
		
		
		/// <summary>
		/// Reads the current app's single result slot, so a later request overwrites an earlier
		/// one.
		/// </summary>
		public static string GetRetOfSrvProc() {
			return GetCurrentApp().ret_;
		}
		
		public const float TIMEOUT_SEC = 10;
		
		private string ret_ = string.Empty;
		
		/// <summary>
		/// Yields once per frame until the request finishes or Time.time has moved on by timeout
		/// seconds; Time.time follows the time scale. One more frame is yielded at the end.
		/// </summary>
		private System.Collections.IEnumerator CheckTimeOut(WWW www, float timeout) {
			float requestTime = Time.time;

			while (!www.isDone) {
				if (Time.time - requestTime < timeout) {
					yield return null;
				} else {
					Debug.Log("TimeOut");
					break;
				}
			}

			yield return null;
		}

		#region Async

		public bool IsEndGUI() {
			return true;
		}
		#endregion
		
	}
}
