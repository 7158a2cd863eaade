/*
 * Bridges game code to the host platform. Each public static method either calls a static method
 * on a Java helper class through Unity's AndroidJavaClass, or, in the editor and other app types,
 * returns a fixed default or uses a local fallback such as a Unity dialog or System.IO. Init must
 * run first, because it captures the current IApplication and creates the Java class handles the
 * other calls use. Most work is marshalled through app_.RunOnUiThread, and the boxed result is
 * cast back to the expected type. Values read once are cached in static fields whose sentinel (-1,
 * int.MaxValue or null) means "not read yet"; ResetResolution and UpdateAppSize adjust the size
 * caches.
 */
using UnityEngine;
using java.util;
using java.lang;
using java.io;
using bririlin.unity.panel;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.type;
using bririlin.unity.system;
using bririlin.unity.util;
using Application = UnityEngine.Application;
using Object = UnityEngine.Object;
using Canvas = bririlin.unity.ui.Canvas;
using Graphics = bririlin.unity.ui.Graphics;
using File = System.IO.File;
using Directory = System.IO.Directory;
using System.Reflection;
using java.native;

namespace bririlin.unity.native
{
	public static class BririlinPlugin
	{
		/// <summary>
		/// Index constants for a four-element safe-area array in left, top, right, bottom order.
		/// GetSafeArea in this class returns null, so nothing here indexes with them.
		/// </summary>
		public const int SAFEAREA_LEFT = 0;
		public const int SAFEAREA_TOP = 1;
		public const int SAFEAREA_RIGHT = 2;
		public const int SAFEAREA_BOTTOM = 3;

		/// <summary>
		/// Set by Init and used by every method after it, both to marshal work onto the UI thread
		/// and to read the resolution scale ratio. Calling anything before Init dereferences null.
		/// </summary>
		static IApplication app_;

		/// <summary>
		/// Created only when Init runs with APPLI_TYPE 2 outside the editor. Every use below is
		/// guarded by that same condition, or by an APPLI_TYPE 2 check in a branch the editor never
		/// reaches, so the handles stay null elsewhere without being touched.
		/// </summary>
		static AndroidJavaClass JavaConfig;
		static AndroidJavaClass Utility;
		static AndroidJavaClass VERSION;

		/// <summary>
		/// -1 means the SDK level has not been read yet. Once set, GetSDK never queries again.
		/// </summary>
		static int sdk_ = -1;
		/// <summary>
		/// Tri-state cache: -1 means unknown, 0 means false and 1 means true. An int is used
		/// because a bool has no unread state.
		/// </summary>
		static int isTablet_ = -1;
		/// <summary>
		/// int.MaxValue marks these as unread, because 0 is a legitimate height, version or
		/// position. statusBarHeight_ is overwritten on every call, and ResetResolution sets it
		/// back to the sentinel.
		/// </summary>
		static int systemBarHeight_ = int.MaxValue;
		static int statusBarHeight_ = int.MaxValue;
		static int unityVarsion_ = int.MaxValue;
		static int statusBarPosition_ = int.MaxValue;
		/// <summary>
		/// Copies of the latest StartFepPanel arguments. GetFepPanelResult needs them to replay the
		/// input dialog when no Java panel exists.
		/// </summary>
		static string fepTitle_;
		static string fepText_;
		static int fepMode_;
		static string fepPositive_;
		static string fepNegative_;
		static int fepMaxLength_;
		/// <summary>
		/// Holds the dialog answer from StartLanguagePanel on the non-Java path, until
		/// GetLanguagePanelResult returns it.
		/// </summary>
		static string[] langPanelResult_;
		/// <summary>
		/// Cached app size in scaled pixels, with -1 meaning unread. ResetResolution clears it,
		/// UpdateAppSize swaps it on rotation, and in the editor it is re-read on every call.
		/// </summary>
		static int appWidth_ = -1;
		static int appHeight_ = -1;
		/// <summary>
		/// null means the value has not been fetched. After the first fetch the cached string is
		/// returned even if it is empty.
		/// </summary>
		static string signature_;
		static string release_;
		/// <summary>
		/// Screen size captured on the last GetWidth/GetHeight call made while no input panel was
		/// open. These stay 0 until such a call happens.
		/// </summary>
		static int lastCanvasWidth_;
		static int lastCanvasHeight_;
		/// <summary>
		/// Memo for GetScaleRatio. The last result is keyed on the requested width and height and
		/// on the app size at the time it was computed.
		/// </summary>
		static float scaleRatio_;
		static int scaleRatioReqWidth_;
		static int scaleRatioReqHeight_;
		static int scaleRatioAppWidth_;
		static int scaleRatioAppHeight_;
		/// <summary>
		/// Reference length derived from the last computed ratio. It lets GetScaleRatio scale a new
		/// request proportionally while the input panel is open, without calling the platform.
		/// </summary>
		static float scaleRatioBase_;
		static bool scaleRatioLandscape_;
		static string packageName_;

		/// <summary>
		/// Must run before any other member. It sets app_, creates the Java class handles, and
		/// initialises the other plugins before queuing the Java-side init on the UI thread.
		/// </summary>
		public static void Init(int language, bool log, string licenseKey)
		{
			app_ = IApplication.GetCurrentApp();

			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				JavaConfig = new AndroidJavaClass("bririlin.android.plugin.Config");
				Utility = new AndroidJavaClass("bririlin.android.plugin.Utility");
				VERSION = new AndroidJavaClass("android.os.Build$VERSION");
			}
			JavaPlugin.Init();
			AdMobPlugin.Init();

			app_.RunOnUiThread(delegate()
			{
				// The same Java init is called with an extra app-ID argument only when BUILD_TYPE
				// is 3. Any other build type uses the three-argument overload.
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR && Config.BUILD_TYPE == 3)
				{
					JavaConfig.CallStatic("init", language, log, licenseKey, Config.APP_ID);
				}
				else if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					JavaConfig.CallStatic("init", language, log, licenseKey);
				}
			});
		}

		public static void Finish()
		{
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					JavaConfig.CallStatic("finish");
				}
			});
		}

		/// <summary>
		/// Returns the Java licenseCheck code. Outside the Java path it returns 0.
		/// </summary>
		public static int LicenseCheck()
		{
			return (int)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<int>("licenseCheck");
				}

				return 0;
			});
		}

		/// <summary>
		/// Lazily caches the signature. A call made on the UI thread runs the helper directly; any
		/// other thread marshals through RunOnUiThread and casts the boxed result. The same pattern
		/// is repeated for the SDK, release, tablet flag, bar sizes and package name below.
		/// </summary>
		public static string GetSignature()
		{
			if (signature_ == null)
			{
				if (app_.CheckUiThread())
				{
					signature_ = _getSignature();
				}
				else
				{
					signature_ = (string)app_.RunOnUiThread(delegate()
					{
						return _getSignature();
					});
				}
			}
			return signature_;
		}

		private static string _getSignature()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return Utility.CallStatic<string>("getSignature");
			}

			return string.Empty;
		}

		public static int GetSDK()
		{
			if (sdk_ == -1)
			{
				if (app_.CheckUiThread())
				{
					sdk_ = _getSDK();
				}
				else
				{
					sdk_ = (int)app_.RunOnUiThread(delegate()
					{
						return _getSDK();
					});
				}
			}
			return sdk_;
		}

		/// <summary>
		/// Outside the Java path this reports SDK level 21 and release "5.0", so version checks in
		/// callers still see a number.
		/// </summary>
		private static int _getSDK()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return VERSION.GetStatic<int>("SDK_INT");
			}

			return 21;
		}

		/// <summary>
		/// Keeps the longest leading run of digits and dots from the release string. The loop walks
		/// right to left, and each disallowed character cuts the string at its own index, so the
		/// last cut lands on the leftmost one. For example, "7.1.2 beta" becomes "7.1.2".
		/// </summary>
		public static string GetReleaseNumber()
		{
			string release = GetRelease();
			for (int i = release.Length - 1; i >= 0; i--)
			{
				if ('0' <= release[i] && release[i] <= '9' || release[i] == '.')
				{
					continue;
				}
				// Remove(i) drops everything from i to the end. Later iterations only look at
				// smaller indices, so the shortened string is still indexed correctly.
				release = release.Remove(i);
			}
			// A release with no leading digit, such as "P", leaves an empty string, and the method
			// then reports "7.0".
			if (release.Length == 0)
			{
				release = "7.0";
			}
			return release;
		}

		public static string GetRelease()
		{
			if (release_ == null)
			{
				if (app_.CheckUiThread())
				{
					release_ = _getRelease();
				}
				else
				{
					release_ = (string)app_.RunOnUiThread(delegate()
					{
						return _getRelease();
					});
				}
			}
			return release_;
		}

		private static string _getRelease()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return VERSION.GetStatic<string>("RELEASE");
			}
			return "5.0";
		}

		/// <summary>
		/// Caches the Java isTablet answer as 0 or 1 in isTablet_. Off the Java path the answer is
		/// always false.
		/// </summary>
		public static bool IsTablet()
		{
			if (isTablet_ == -1)
			{
				if (app_.CheckUiThread())
				{
					isTablet_ = _isTablet() ? 1 : 0;
				}
				else
				{
					isTablet_ = (bool)app_.RunOnUiThread(delegate()
					{
						return _isTablet();
					}) ? 1 : 0;
				}
			}
			return isTablet_ == 1;
		}

		private static bool _isTablet()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return Utility.CallStatic<bool>("isTablet");
			}
			return false;
		}

		public static int GetSystemBarHeight()
		{
			if (systemBarHeight_ == int.MaxValue)
			{
				if (app_.CheckUiThread())
				{
					systemBarHeight_ = _getSystemBarHeight();
				}
				else
				{
					systemBarHeight_ = (int)app_.RunOnUiThread(delegate()
					{
						return _getSystemBarHeight();
					});
				}
			}
			return systemBarHeight_;
		}

		private static int _getSystemBarHeight()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				// Converts the raw Java value by the app's resolution scale percentage. The +0.01
				// keeps float error from truncating down a whole pixel. For example, 96 * 75 / 100
				// gives 72; a result like 71.9999 becomes 72.00 and is then cast to 72.
				return (int)(Utility.CallStatic<int>("getSystemBarHeight") * app_.GetResolutionScaleRatio() / 100f + 0.01f);
			}

			return 0;
		}

		/// <summary>
		/// Unlike the other bar queries, this re-reads the height on every call. The cached field
		/// is only written here and reset in ResetResolution.
		/// </summary>
		public static int GetStatusBarHeight()
		{
			if (app_.CheckUiThread())
			{
				statusBarHeight_ = _getStatusBarHeight();
			}
			else
			{
				statusBarHeight_ = (int)app_.RunOnUiThread(delegate()
				{
					return _getStatusBarHeight();
				});
			}
			return statusBarHeight_;
		}

		private static int _getStatusBarHeight()
		{
			// Engine versions below 530, as computed by GetUnityVarsion, always report no status
			// bar.
			if (GetUnityVarsion() < 530)
			{
				return 0;
			}

			int statusBarHeight = 0;
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				statusBarHeight = (int)(Utility.CallStatic<int>("getStatusBarHeight") * app_.GetResolutionScaleRatio() / 100f + 0.01f);
			}

			// A negative height from the Java side is clamped to 0, so callers can add the result
			// to layout offsets directly.
			if (statusBarHeight < 0)
			{
				statusBarHeight = 0;
			}

			return statusBarHeight;
		}

		/// <summary>
		/// Packs the leading digits of Application.unityVersion into one int, skipping dots and
		/// stopping at the first other character. For example, "5.6.1f1" becomes 561 and
		/// "2017.4.10f1" becomes 2017410.
		/// </summary>
		public static int GetUnityVarsion()
		{
			if (unityVarsion_ == int.MaxValue)
			{
				string unityVarsionStr = string.Empty;
				string unityVarsion = Application.unityVersion;
				for (int i = 0; i < unityVarsion.Length; i++)
				{
					if (unityVarsion[i] == '.')
					{
						continue;
					}
					int c = 0;
					if (int.TryParse(string.Empty + Application.unityVersion[i], out c))
					{
						unityVarsionStr += c;
					}
					else
					{
						break;
					}
				}
				// If the version string starts with a character that is neither a digit nor a dot,
				// the collected string is empty and int.Parse throws FormatException.
				unityVarsion_ = int.Parse(unityVarsionStr);
			}
			return unityVarsion_;
		}

		/// <summary>
		/// Caches the Java status bar position. Outside the Java path it is 0.
		/// </summary>
		public static int GetStatusBarPosition()
		{
			if (statusBarPosition_ == int.MaxValue)
			{
				if (app_.CheckUiThread())
				{
					statusBarPosition_ = _getStatusBarPosition();
				}
				else
				{
					statusBarPosition_ = (int)app_.RunOnUiThread(delegate()
					{
						return _getStatusBarPosition();
					});
				}
			}
			return statusBarPosition_;
		}

		private static int _getStatusBarPosition()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return Utility.CallStatic<int>("getStatusBarPosition");
			}
			return 0;
		}

		/// <summary>
		/// Does nothing when Config.FULLSCREEN is set. Otherwise it sets Unity's Screen.fullScreen
		/// and mirrors the flag to the Java side on the UI thread.
		/// </summary>
		public static void Fullscreen(bool enable)
		{
			if (Config.FULLSCREEN)
			{
				return;
			}
			app_.RunOnUiThread(delegate()
			{
				Screen.fullScreen = enable;
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("fullscreen", enable);
				}
			});
		}

		public static bool IsFullscreen()
		{
			if (app_.CheckUiThread())
			{
				return _isFullscreen();
			}
			else
			{
				return (bool)app_.RunOnUiThread(delegate()
				{
					return _isFullscreen();
				});
			}
		}

		private static bool _isFullscreen()
		{
			return Screen.fullScreen;
		}

		public static int GetWidth()
		{
			if (app_.CheckUiThread())
			{
				return _getWidth();
			}
			else
			{
				return (int)app_.RunOnUiThread(delegate()
				{
					return _getWidth();
				});
			}
		}

		/// <summary>
		/// While an input panel is open, this returns the width recorded before the panel appeared,
		/// so the reported size stays fixed until the panel closes. Otherwise it records and
		/// returns Screen.width.
		/// </summary>
		private static int _getWidth()
		{
			if (FepPanel.Current != null)
			{
				return lastCanvasWidth_;
			}
			else
			{
				lastCanvasWidth_ = Screen.width;
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Screen.width;
				}
				else
				{
					return Screen.width;
				}
			}
		}

		public static int GetHeight()
		{
			if (app_.CheckUiThread())
			{
				return _getHeight();
			}
			else
			{
				return (int)app_.RunOnUiThread(delegate()
				{
					return _getHeight();
				});
			}
		}

		/// <summary>
		/// Same rule as _getWidth, for height: a frozen value while FepPanel.Current is set,
		/// otherwise a fresh Screen.height.
		/// </summary>
		private static int _getHeight()
		{
			if (FepPanel.Current != null)
			{
				return lastCanvasHeight_;
			}
			else
			{
				lastCanvasHeight_ = Screen.height;
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Screen.height;
				}
				else
				{
					return Screen.height;
				}
			}
		}

		/// <summary>
		/// Cached after the first read on device. In the editor the condition is always true, so
		/// the game-view size is re-read each call.
		/// </summary>
		public static int GetAppWidth()
		{
			if (appWidth_ == -1 || Config.UNITY_EDITOR)
			{
				if (app_.CheckUiThread())
				{
					appWidth_ = _getAppWidth();
				}
				else
				{
					appWidth_ = (int)app_.RunOnUiThread(delegate()
					{
						return _getAppWidth();
					});
				}
			}
			return appWidth_;
		}

		private static int _getAppWidth()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return (int)(Utility.CallStatic<int>("getAppWidth") * app_.GetResolutionScaleRatio() / 100f + 0.01f);
			}
			return Screen.width;
		}

		public static int GetAppHeight()
		{
			if (appHeight_ == -1 || Config.UNITY_EDITOR)
			{
				if (app_.CheckUiThread())
				{
					appHeight_ = _getAppHeight();
				}
				else
				{
					appHeight_ = (int)app_.RunOnUiThread(delegate()
					{
						return _getAppHeight();
					});
				}
			}
			return appHeight_;
		}

		/// <summary>
		/// Keeps the cached app size in step with screen rotation without a new platform query. If
		/// the cached aspect disagrees with Screen, width and height are swapped. For example, a
		/// cached 1080x1920 with the screen now 1920x1080 becomes 1920x1080. It does nothing until
		/// both values have been read.
		/// </summary>
		internal static void UpdateAppSize()
		{
			if (appWidth_ == -1 || appHeight_ == -1)
			{
				return;
			}

			// Both sides are "is portrait" flags; when they agree, the cache already matches the
			// current orientation.
			if (appWidth_ < appHeight_ == Screen.width < Screen.height)
			{
				return;
			}
			int w = appWidth_;
			appWidth_ = appHeight_;
			appHeight_ = w;
		}

		private static int _getAppHeight()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return (int)(Utility.CallStatic<int>("getAppHeight") * app_.GetResolutionScaleRatio() / 100f + 0.01f);
			}
			return Screen.height;
		}

		/// <summary>
		/// Returns the percentage by which a width x height design must be scaled to fit the app
		/// area. Results are memoized, and while the input panel is open a request is scaled off
		/// scaleRatioBase_ without any platform call.
		/// </summary>
		public static float GetScaleRatio(int width, int height)
		{
			// Cache hit only when both the requested size and the current app size match the
			// values stored with the last result. A rotation that changes the app size forces a
			// recompute.
			if (scaleRatioReqWidth_ == width && scaleRatioReqHeight_ == height
				&& scaleRatioAppWidth_ == GetAppWidth() && scaleRatioAppHeight_ == GetAppHeight())
			{
				return scaleRatio_;
			}

			if (Config.LANDSCAPE_GAME)
			{
				// This proportional shortcut does not update the memo. For example, a base of 480
				// and a landscape request height of 720 gives 720 * 100 / 480 = 150.
				if (FepPanel.Current != null && scaleRatioBase_ > 0)
				{
					return height * 100 / scaleRatioBase_;
				}
			}
			else
			{
				if (FepPanel.Current != null && scaleRatioBase_ > 0)
				{
					return width * 100 / scaleRatioBase_;
				}
			}

			// The memo keys are written before the ratio is computed, so the next identical
			// request hits the cache.
			scaleRatioReqWidth_ = width;
			scaleRatioReqHeight_ = height;
			scaleRatioAppWidth_ = GetAppWidth();
			scaleRatioAppHeight_ = GetAppHeight();
			if (app_.CheckUiThread())
			{
				scaleRatio_ = _getScaleRatio(width, height);
			}
			else
			{
				scaleRatio_ = (float)app_.RunOnUiThread(delegate()
				{
					return _getScaleRatio(width, height);
				});
			}

			// The base is the design length that maps to 100 percent at the current ratio. For
			// example, a width of 720 at a ratio of 150 gives 720 * 100 / 150 = 480. It uses
			// height for landscape games and width otherwise, matching the shortcut above.
			if (Config.LANDSCAPE_GAME)
			{
				scaleRatioBase_ = height * 100f / scaleRatio_;
			}
			else
			{
				scaleRatioBase_ = width * 100f / scaleRatio_;
			}

			return scaleRatio_;
		}

		private static float _getScaleRatio(int width, int height)
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				int admobHeight = 0;
				if (GameDefines.ADMOB_ENABLE || main.AppData.isOPPO)
				{
					admobHeight = GameDefines.GetAdHeight();
				}
				// On the Java path the helper computes the fit, and the result is converted by the
				// resolution scale percentage just like the bar and app sizes.
				return Utility.CallStatic<float>("getScaleRatio", width, height) * app_.GetResolutionScaleRatio() / 100f;
			}
			else
			{
				// Editor fit: the smaller of the two axis ratios, so the whole design stays
				// visible. For example, an app of 1080x2340 with a request of 720x1280 gives
				// ratios of 150 and 182.8, and the method returns 150.
				float ratioW = (float)GetAppWidth() * 100 / width;
				float ratioH = (float)GetAppHeight() * 100 / height;
				return ratioW < ratioH ? ratioW : ratioH;
			}
		}

		/// <summary>
		/// Caches the package name. Unlike the other cached getters, it passes an extra true to
		/// RunOnUiThread when off the UI thread.
		/// </summary>
		public static string GetPackageName()
		{
			if (packageName_ == null)
			{
				if (app_.CheckUiThread())
				{
					packageName_ = _getPackageName();
				}
				else
				{
					packageName_ = (string)app_.RunOnUiThread(delegate()
					{
						return _getPackageName();
					}, true);
				}
			}

			return packageName_;
		}

		private static string _getPackageName()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return Utility.CallStatic<string>("getPackageName");
			}
			else if (Config.APPLI_TYPE == 3 && !Config.UNITY_EDITOR)
			{
				return string.Empty;
			}
			else
			{
				// In the editor the bundle identifier is read by reflection from PlayerSettings,
				// so this file needs no compile-time reference to the editor assembly. An empty
				// string is returned if that type cannot be loaded.
				System.Type t = System.Type.GetType("UnityEditor.PlayerSettings, UnityEditor.dll");
				if (t != null)
				{
					return (string)t.GetProperty("bundleIdentifier").GetValue(null, null);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// These version getters return fixed values, 0 and "Unknown", with no platform call.
		/// </summary>
		public static float Get_iOSVersionF()
		{
			return 0;
		}

		public static string Get_iOSVersionS()
		{
			return "Unknown";
		}

		/// <summary>
		/// Shows a modal dialog and returns the chosen button as an int. It deactivates the app
		/// first. Off the Java path it parses the first element of the Unity dialog's result.
		/// </summary>
		public static int ShowDialog(int type, string title, string msg, string buttons = null)
		{
			return (int)app_.RunOnUiThread(delegate()
			{
				IApplication.GetCurrentApp().Deactivate();
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<int>("showDialog", type, title, msg, buttons);
				}
				else
				{
					// If the editor dialog throws NullReferenceException with the buttons
					// argument, it is shown again without buttons.
					try
					{
						return int.Parse(Dialog.ShowUnityDialog("dialog", type, title, msg, buttons)[0]);
					}
					catch (System.NullReferenceException)
					{
						return int.Parse(Dialog.ShowUnityDialog("dialog", type, title, msg)[0]);
					}
				}
			});
		}

		/// <summary>
		/// Blocking text input that returns the edited string. For APPLI_TYPE 3 outside the editor,
		/// the input text is echoed back unchanged.
		/// </summary>
		public static string ImeOnBlock(string text, int displayMode, int inputMode)
		{
			return (string)app_.RunOnUiThread(delegate()
			{
				IApplication.GetCurrentApp().Deactivate();
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<string>("imeOnBlock", text, displayMode, inputMode);
				}
				else if (Config.APPLI_TYPE == 3 && !Config.UNITY_EDITOR)
				{
					return text;
				}
				else
				{
					return Dialog.ShowUnityDialog("ime", text)[0];
				}
			});
		}

		/// <summary>
		/// Returns true only when the time was handed to the Java side. Every other path returns
		/// false without storing anything.
		/// </summary>
		public static bool SetClockTime(long time, int precision)
		{
			return (bool)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("setClockTime", time, precision);
					return true;
				}
				else
				{
					return false;
				}
			});
		}

		public static long GetClockTime()
		{
			if (app_.CheckUiThread())
			{
				return _getClockTime();
			}
			else
			{
				return (long)app_.RunOnUiThread(delegate()
				{
					return _getClockTime();
				}, true);
			}
		}

		/// <summary>
		/// Without the Java clock, the current system time in milliseconds is returned.
		/// </summary>
		private static long _getClockTime()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return Utility.CallStatic<long>("getClockTime");
			}

			return JSystem.CurrentTimeMillis();
		}

		public static int[] GetBatteryInfo()
		{
			if (app_.CheckUiThread())
			{
				return _getBatteryInfo();
			}
			else
			{
				return (int[])app_.RunOnUiThread(delegate()
				{
					return _getBatteryInfo();
				});
			}
		}

		/// <summary>
		/// The fallback is a two-element array of zeros, so callers can index both entries safely.
		/// </summary>
		private static int[] _getBatteryInfo()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return Utility.CallStatic<int[]>("getBatteryInfo");
			}
			return new int[2];
		}

		/// <summary>
		/// Synchronous input panel that returns the split result string. For APPLI_TYPE 3 it
		/// returns the original text twice, matching a two-element result without showing any UI.
		/// </summary>
		public static string[] ShowFepPanel(string title, string text, int mode, string positive, string negative, int maxLength = 0)
		{
			return (string[])app_.RunOnUiThread(delegate()
			{
				IApplication.GetCurrentApp().Deactivate();
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return StringUtil.GetStrArray(Utility.CallStatic<string>("showInputPanel", title, text,
						mode, positive, negative, maxLength));
				}
				else if (Config.APPLI_TYPE == 3 && !Config.UNITY_EDITOR)
				{
					return new string[] { text, text };
				}
				else
				{
					return Dialog.ShowUnityDialog("input", title, text, positive, negative);
				}
			});
		}

		/// <summary>
		/// Asynchronous version of ShowFepPanel. Call this first, poll IsFepPanelFinish, then read
		/// GetFepPanelResult. The arguments are stored so the non-Java result call can replay them.
		/// </summary>
		public static void StartFepPanel(string title, string text, int mode, string positive, string negative, int maxLength = 0)
		{
			fepTitle_ = title;
			fepText_ = text;
			fepMode_ = mode;
			fepPositive_ = positive;
			fepNegative_ = negative;
			fepMaxLength_ = maxLength;

			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("startInputPanel", title, text, mode, positive, negative, maxLength);
				}
			});
		}

		/// <summary>
		/// Always true off the Java path, so polling ends at once and the result call shows the
		/// fallback dialog itself.
		/// </summary>
		public static bool IsFepPanelFinish()
		{
			return (bool)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<bool>("isInputPanelFinish");
				}
				return true;
			});
		}

		/// <summary>
		/// Off the Java path, this shows the input dialog now, using the fields saved by
		/// StartFepPanel; before StartFepPanel has run, those fields are null.
		/// </summary>
		public static string[] GetFepPanelResult()
		{
			return (string[])app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return StringUtil.GetStrArray(Utility.CallStatic<string>("getInputPanelResult"));
				}

				return Dialog.ShowUnityDialog("input", fepTitle_, fepText_, fepPositive_, fepNegative_);
			});
		}

		/// <summary>
		/// Preference keys are prefixed with Config.ROOT_FOLDER in put, get and remove, so all
		/// three address the same stored entry.
		/// </summary>
		public static void PutPreference(string key, byte[] data)
		{
			key = Config.ROOT_FOLDER + key;
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("putPreference", key, data);
				}
			});
		}

		public static byte[] GetPreference(string key)
		{
			key = Config.ROOT_FOLDER + key;
			return (byte[])app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					// Existence is checked first, and a missing key returns null instead of
					// calling getPreference. Off the Java path every read also returns null.
					if (!Utility.CallStatic<bool>("existPreference", key))
					{
						return null;
					}
					else
					{
						return Utility.CallStatic<byte[]>("getPreference", key);
					}
				}

				return null;
			});
		}

		public static void RemovePreference(string key)
		{
			key = Config.ROOT_FOLDER + key;
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("removePreference", key);
				}
			});
		}

		public static string[] GetPreferenceKeys()
		{
			return (string[])app_.RunOnUiThread(delegate()
			{
				return _getPreferenceKeys();
			});
		}

		/// <summary>
		/// The key list comes back as one string split by StringUtil.GetStrArray. Off the Java path
		/// it is an empty array, never null.
		/// </summary>
		private static string[] _getPreferenceKeys()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return StringUtil.GetStrArray(Utility.CallStatic<string>("getPreferenceKeys"));
			}
			return new string[0];
		}

		/// <summary>
		/// On the Java path this shows a toast with the given duration value; elsewhere the text
		/// only goes to the Unity log.
		/// </summary>
		public static void ShowToast(string text, int duration = 0)
		{
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("showToast", text, duration);
				}
				else
				{
					Debug.Log(text);
				}
			});
		}

		/// <summary>
		/// Convenience overload that discards the saved file name.
		/// </summary>
		public static bool SaveToSd(string file, byte[] data)
		{
			string save = null;
			return SaveToSd(file, data, out save);
		}

		/// <summary>
		/// Returns true only when the delegate yields a non-null file name, which happens on the
		/// Java path when saveToSd succeeds. The name actually saved, after the date rules, is
		/// passed out through save.
		/// </summary>
		public static bool SaveToSd(string file, byte[] data, out string save)
		{
			save = (string)app_.RunOnUiThread(delegate()
			{
				java.util.JDate date = new java.util.JDate();
				java.util.JCalendar calendar = java.util.JCalendar.GetInstance();
				// Builds a yyyyMMdd-HHmmss stamp from the calendar fields. It is used both as a
				// prefix and for the {date} placeholder.
				string dateStr = string.Format("{0:D4}{1:D2}{2:D2}-{3:D2}{4:D2}{5:D2}",
					calendar.Get(java.util.JCalendar.YEAR), calendar.Get(java.util.JCalendar.MONTH) + 1, calendar.Get(java.util.JCalendar.DATE),
					calendar.Get(java.util.JCalendar.HOUR_OF_DAY), calendar.Get(java.util.JCalendar.MINUTE), calendar.Get(java.util.JCalendar.SECOND));
				// A name without a dot is treated as an extension only: "png" becomes
				// "<stamp>.png". Any "{date}" placeholder is then replaced by the stamp.
				if (!file.Contains("."))
				{
					file = dateStr + "." + file;
				}
				file = file.Replace("{date}", dateStr);

				// In the editor the bytes go to an "sd" folder under the app data path, created if
				// missing. The full path is logged.
				if (Config.UNITY_EDITOR)
				{
					IApplication app = app_;
					string dataPath = app.GetDataPath() + "/sd";
					if (!Directory.Exists(dataPath))
					{
						Directory.CreateDirectory(dataPath);
					}
					File.WriteAllBytes(dataPath + "/" + file, data);
					Log.Info(dataPath + "/" + file);
				}
				else if (Config.APPLI_TYPE == 2)
				{
					bool ans = Utility.CallStatic<bool>("saveToSd", file, data);
					if (ans)
					{
						return file;
					}
					else
					{
						return null;
					}
				}

				return null;
			});
			return save != null;
		}

        /// <summary>
        /// Applies the same naming rules as SaveToSd. Bytes are written only in the editor, under
        /// "tmp/capture" in the data path.
        /// </summary>
        public static bool SaveToTmpCaptureDirectory(string file, byte[] data, out string save)
        {
            save = (string)app_.RunOnUiThread(delegate ()
            {
                java.util.JDate date = new java.util.JDate();
                java.util.JCalendar calendar = java.util.JCalendar.GetInstance();
                string dateStr = string.Format("{0:D4}{1:D2}{2:D2}-{3:D2}{4:D2}{5:D2}",
                    calendar.Get(java.util.JCalendar.YEAR), calendar.Get(java.util.JCalendar.MONTH) + 1, calendar.Get(java.util.JCalendar.DATE),
                    calendar.Get(java.util.JCalendar.HOUR_OF_DAY), calendar.Get(java.util.JCalendar.MINUTE), calendar.Get(java.util.JCalendar.SECOND));
                if (!file.Contains("."))
                {
                    file = dateStr + "." + file;
                }
                file = file.Replace("{date}", dateStr);

                if (Config.UNITY_EDITOR)
                {
                    IApplication application = app_;
                    string dataPath = application.GetDataPath() + "/tmp/capture";
                    if (!Directory.Exists(dataPath))
                    {
                        Directory.CreateDirectory(dataPath);
                    }
                    File.WriteAllBytes(dataPath + "/" + file, data);
                    Log.Info(dataPath + "/" + file);
                }
                else if (Config.APPLI_TYPE == 2)
                {
                    return null;
                }
                return null;
            });
            return save != null;
        }

        /// <summary>
        /// Recursively deletes the editor capture folder if it exists. On other targets it does
        /// nothing.
        /// </summary>
        public static void DeleteTmpCaptureDirectory()
        {
            app_.RunOnUiThread(delegate ()
            {
                if (Config.UNITY_EDITOR)
                {
                    IApplication application = app_;
                    string dataPath = application.GetDataPath() + "/tmp/capture";
                    if (Directory.Exists(dataPath))
                    {
                        Directory.Delete(dataPath, true);

                    }
                }
            });
        }

        /// <summary>
        /// Returns true in the editor, the Java answer for APPLI_TYPE 2, and false otherwise.
        /// </summary>
        public static bool CloseBririlinClub()
		{
			return (bool)app_.RunOnUiThread(delegate()
			{
				if (Config.UNITY_EDITOR)
				{
					return true;
				}
				else if (Config.APPLI_TYPE == 2)
				{
					return Utility.CallStatic<bool>("closeBririlinClub");
				}

				return false;
			});
		}

		/// <summary>
		/// The pattern array is passed through unchanged to the Java vibrator call. The editor
		/// branch does nothing.
		/// </summary>
		public static void Vibrator(params long[] pattern)
		{
			app_.RunOnUiThread(delegate()
			{
				if (Config.UNITY_EDITOR)
				{
				}
				else if (Config.APPLI_TYPE == 2)
				{
					Utility.CallStatic("vibrator", pattern);
				}
			});
		}

		/// <summary>
		/// Queries the GL extension string on the UI thread and looks for "GL_OES_depth24",
		/// ignoring case. The editor and non-2 app types always report support.
		/// </summary>
		internal static bool SupportsDepth24()
		{
			return (bool)app_.RunOnUiThread(delegate()
			{
				if (Config.UNITY_EDITOR)
				{
					return true;
				}
				else if (Config.APPLI_TYPE == 2)
				{
					AndroidJavaClass GLES20 = new AndroidJavaClass("android.opengl.GLES20");
					string extentions = GLES20.CallStatic<string>("glGetString", GLES20.GetStatic<int>("GL_EXTENSIONS"));
					if (extentions.IndexOf("GL_OES_depth24", System.StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						return true;
					}
					return false;
				}
				return true;
			});
		}

		/// <summary>
		/// Only APPLI_TYPE 2 outside the editor asks the Java side. The editor and others report
		/// the package as not installed.
		/// </summary>
		public static bool IsInstalledApplication(string packageName)
		{
			return (bool)app_.RunOnUiThread(delegate()
			{
				if (Config.UNITY_EDITOR)
				{
					return false;
				}
				else if (Config.APPLI_TYPE == 2)
				{
					return Utility.CallStatic<bool>("isInstalledApplication", packageName);
				}

				return false;
			});
		}

		public static string InstalledApplicationList()
		{
			return (string)app_.RunOnUiThread(delegate()
			{
				if (Config.UNITY_EDITOR)
				{
					return null;
				}
				else if (Config.APPLI_TYPE == 2)
				{
					return Utility.CallStatic<string>("installedApplicationList");
				}

				return null;
			});
		}

		/// <summary>
		/// The Java result string is split into an array. Off the Java path the caller gets a fixed
		/// three-element result whose first element is "-2".
		/// </summary>
		public static string[] LaunchBonusFlow(string data, int requestCode)
		{
			return (string[])app_.RunOnUiThread(delegate()
			{
				if (!Config.UNITY_EDITOR && Config.APPLI_TYPE == 2)
				{
					return StringUtil.GetStrArray(AsyncThread.CallStatic(Utility, "launchBonusFlowAsync", data, requestCode));
				}
				return new string[] { "-2", string.Empty, null };
			});
		}

		/// <summary>
		/// Builds the intent and checks with the package manager whether any activity can handle
		/// it. If none can, or off the Java path, it opens the configured site URL in a browser
		/// instead.
		/// </summary>
		public static void LaunchLobi(string data, int type, int number)
		{
			app_.RunOnUiThread(delegate()
			{
				if (!Config.UNITY_EDITOR && Config.APPLI_TYPE == 2)
				{
					AndroidJavaObject intent = CreateLobiIntent(data, type, number);
					AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
					AndroidJavaObject pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");
					AndroidJavaObject infoList = pm.Call<AndroidJavaObject>("queryIntentActivities", intent, 0);
					if (infoList.Call<bool>("isEmpty"))
					{
						Canvas.OpenBrowser(BririlinClub.SITE_URL);
					}
					else {
						currentActivity.Call("startActivity", intent);
					}
				}
				else
				{
					Canvas.OpenBrowser(BririlinClub.SITE_URL);
				}
			});
		}

		/// <summary>
		/// Type 0 and type 1 choose one of two custom actions; any other value uses ACTION_MAIN.
		/// All three target the same fixed external package and activity and carry a data-version
		/// extra of 100 plus the data string. Off the Java path it returns null.
		/// </summary>
		static AndroidJavaObject CreateLobiIntent(string data, int type, int number)
		{
			return (AndroidJavaObject)app_.RunOnUiThread(delegate()
			{
				if (!Config.UNITY_EDITOR && Config.APPLI_TYPE == 2)
				{
					AndroidJavaClass intentCls = new AndroidJavaClass("android.content.Intent");
					AndroidJavaClass intentCompatCls = new AndroidJavaClass("android.support.v4.content.IntentCompat");
					AndroidJavaObject intent;
					if (type == 0)
					{
						intent = new AndroidJavaObject("android.content.Intent", "net.welmelia.android.LOBI_CHAT");
					}
					else if (type == 1)
					{
						intent = new AndroidJavaObject("android.content.Intent", "net.welmelia.android.LOBI_RANKING");
					}
					else
					{
						intent = new AndroidJavaObject("android.content.Intent", intentCls.GetStatic<string>("ACTION_MAIN"));
					}
					intent.Call<AndroidJavaObject>("setClassName", "net.welmelia.android.kairoclub", "net.welmelia.android.kairoclub.LobiMain");
					// The new-task and clear-task flags are combined so the target starts as a
					// fresh task from this activity.
					intent.Call<AndroidJavaObject>("setFlags", intentCls.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK") | intentCompatCls.GetStatic<int>("FLAG_ACTIVITY_CLEAR_TASK"));
					intent.Call<AndroidJavaObject>("putExtra", "net.welmelia.android.LobiDataVersion", 100);
					intent.Call<AndroidJavaObject>("putExtra", "net.welmelia.android.LobiData", data);
					return intent;
				}
				return null;
			});
		}

		/// <summary>
		/// With no key, this returns the raw referrer string (null off the Java path). With a key,
		/// it scans "k=v&amp;k=v" pairs and returns the first matching value. For example, with
		/// "a=1&amp;b=2" and key "b", the first pair is skipped at i=4 and the method returns "2";
		/// a missing key returns null.
		/// </summary>
		public static string GetInstallReferrer(string key = null)
		{
			return (string)app_.RunOnUiThread(delegate()
			{
				string referrer = null;
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					referrer = Utility.CallStatic<string>("getInstallReferrer");
				}
				if (referrer != null && key != null)
				{
					for (int i = 0; i < referrer.Length; )
					{
						int j = referrer.IndexOf('=', i);
						if (j == -1)
						{
							break;
						}
						// Keys are trimmed before comparison but values are not, and nothing is
						// URL-decoded.
						string k = referrer.Substring(i, j - i).Trim();
						i = j + 1;
						j = referrer.IndexOf('&', i);
						if (j == -1)
						{
							j = referrer.Length;
						}
						string v = referrer.Substring(i, j - i);
						if (k == key)
						{
							return v;
						}
						i = j + 1;
					}
					return null;
				}
				return referrer;
			});
		}

		public static void startInputPanel(string title, string text, int maxLength)
		{
		}

		public static bool isEndInputPanel()
		{
			return true;
		}

		public static string getResultInputPanel()
		{
			return null;
		}

		public static void jumpStore(string ID)
		{
		}

		public static void jumpStoreWelmelia()
		{
		}

		public static void jumpNotificationSettings()
		{
		}

		/// <summary>
		/// Both branches return true, so notifications are always reported as enabled.
		/// </summary>
		public static bool CheckNotification()
		{
			if (Config.UNITY_EDITOR)
			{
				return true;
			}

			return true;
		}

		/// <summary>
		/// The delay is made absolute before it reaches Java. For example, a delay of 60000 means
		/// one minute after the current millisecond clock.
		/// </summary>
		public static void SendNotification(long delay, string text, string option = "")
		{
			app_.RunOnUiThread(delegate()
			{
				long absoluteTime = JSystem.CurrentTimeMillis() + delay;
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("sendNotification", absoluteTime, text, option);
				}
			});
		}

		/// <summary>
		/// When both flags are false, it returns without touching the UI thread.
		/// </summary>
		internal static void CancelNotifications(bool notify = true, bool ararm = true)
		{
			if (!notify && !ararm)
			{
				return;
			}
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("cancelNotifications", notify, ararm);
				}
			});
		}

		internal static string GetGCMRegistrationId()
		{
			return (string)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<string>("getGCMRegistrationId");
				}

				return null;
			});
		}

		internal static bool CheckPlayServices()
		{
			return (bool)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<bool>("checkPlayServices");
				}

				return false;
			});
		}

		/// <summary>
		/// Off the Java path this returns an empty array rather than null.
		/// </summary>
		internal static string[] GetNotificationData()
		{
			return (string[])app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<string[]>("getNotificationData");
				}

				return new string[0];
			});
		}

		public static void RemoveNotificationData()
		{
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("removeNotificationData");
				}
			});
		}

		internal static void SetNotificationFilter(int filterLevel)
		{
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("setNotificationFilter", filterLevel);
				}
			});
		}

		internal static int GetNotificationFilter()
		{
			return (int)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<int>("getNotificationFilter");
				}

				return 0;
			});
		}

		internal static void SetNotificationBackground(bool enable)
		{
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("setNotificationBackground", enable);
				}
			});
        }

        /// <summary>
        /// Clears the app size and status bar caches so the next getters re-query the platform.
        /// Scale ratio memo entries are keyed on app size, so they recompute once the new size
        /// differs.
        /// </summary>
        internal static void ResetResolution()
        {
            appHeight_ = -1;
            appWidth_ = -1;
            statusBarHeight_ = int.MaxValue;
        }

        public static int IsPB()
		{
			return 0;
		}

		/// <summary>
		/// A null or empty name is ignored. Before the request, the app is told whether a
		/// permission change should restart it.
		/// </summary>
		public static void RequestPermission(string permissionName, bool changeReboot = true)
		{
			if (permissionName == null || permissionName.Length == 0)
			{
				return;
			}

			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					app_.PermissionChangeReboot(changeReboot);
					Utility.CallStatic("requestPermission", permissionName);
				}
			});
		}

		/// <summary>
		/// An empty name counts as granted, and so does every name off the Java path.
		/// </summary>
		public static bool HasPermission(string permissionName)
		{
			if (permissionName == null || permissionName.Length == 0)
			{
				return true;
			}

			return (bool)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<bool>("hasPermission", permissionName);
				}

				return true;
			});
		}

		/// <summary>
		/// Unlike HasPermission, an empty name returns false here, as does any name off the Java
		/// path.
		/// </summary>
		public static bool CheckPermissionConfirmAfter(string permissionName)
		{
			if (permissionName == null || permissionName.Length == 0)
			{
				return false;
			}

			return (bool)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<bool>("checkPermissionConfirmAfter", permissionName);
				}

				return false;
			});
		}

		public static void LaunchSetting()
		{
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("launchSetting");
				}
			});
		}

		/// <summary>
		/// On the Java path the panel runs asynchronously, to be polled with IsLanguagePanelFinish.
		/// Otherwise the Unity dialog is shown here, with the languages joined by commas, and its
		/// answer is stored for GetLanguagePanelResult.
		/// </summary>
		public static void StartLanguagePanel(string[] languages, int index, string customPackLocation, int mode = 0)
		{
			app_.RunOnUiThread(delegate()
			{
				IApplication.GetCurrentApp().Deactivate();
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					Utility.CallStatic("startLanguagePanel", languages, index, customPackLocation, mode);
				}
				else
				{
					string[] ans = Dialog.ShowUnityDialog("lang", string.Join(",", languages), index, customPackLocation, mode);
					langPanelResult_ = ans;
				}
				return;
			});
		}

		public static bool IsLanguagePanelFinish()
		{
			return (bool)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<bool>("isLanguagePanelFinish");
				}

				return true;
			});
		}

		/// <summary>
		/// Off the Java path this returns the stored dialog answer, which is null if
		/// StartLanguagePanel has not run.
		/// </summary>
		public static string[] GetLanguagePanelResult()
		{
			return (string[])app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return StringUtil.GetStrArray(Utility.CallStatic<string>("getLanguagePanelResult"));
				}

				return langPanelResult_;
			});
		}

		/// <summary>
		/// The Java helper checks the path on the Java path; elsewhere System.IO.File.Exists does.
		/// </summary>
		public static bool FileExists(string path)
		{
			return (bool)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<bool>("fileExists", path);
				}
				else
				{
					return File.Exists(path);
				}
			});
		}

		/// <summary>
		/// Calls FileExists first and returns null for a missing file. It uses the same platform
		/// split to read the bytes.
		/// </summary>
		public static byte[] ReadFile(string path)
		{
			return (byte[])app_.RunOnUiThread(delegate()
			{
				if (!FileExists(path))
				{
					return null;
				}
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<byte[]>("readFile", path);
				}
				else
				{
					return File.ReadAllBytes(path);
				}
			});
		}

		/// <summary>
		/// These device checks always return false, with no platform call.
		/// </summary>
		public static bool IsWeakDrawDevice()
		{
			return false;
		}

		public static bool IsWeakDrawDevice(string[] devNG)
		{
			return false;
		}

		public static bool IsTapjoyRestriction()
		{
			return false;
		}

		/// <summary>
		/// Renders text to an Image. In the editor the pixels come from a desktop helper found by
		/// reflection in the "WinLib" assembly; for APPLI_TYPE 2 they come from Java. Both produce
		/// the same byte layout, which the private overload decodes.
		/// </summary>
		public static Image MakeFontTexture(string text, int color, int size)
		{
			return (Image)app_.RunOnUiThread(delegate()
			{
				byte[] data = null;
				if (Config.UNITY_EDITOR)
				{
					System.Type t_Utility = System.Reflection.Assembly.Load("WinLib")
						.GetType("bririlin.windows.plugin.Utility");

					MethodInfo mi_MakeFontTexture = t_Utility.GetMethod(
						"MakeFontTexture", BindingFlags.Public | BindingFlags.Static);

					data = (byte[])mi_MakeFontTexture.Invoke(null, new object[] { text, color, size });
				}
				else if (Config.APPLI_TYPE == 2)
				{
					data = Utility.CallStatic<byte[]>("makeFontTexture", text, color, size);
				}

				return MakeFontTexture(data);
			});
		}

		public static Image MakeFontTextureBold(string text, int color, int size, int outlineWidth, int ourlineQuality)
		{
			return (Image)app_.RunOnUiThread(delegate()
			{
				byte[] data = null;
				if (Config.UNITY_EDITOR)
				{
					System.Type t_Utility = System.Reflection.Assembly.Load("WinLib")
						.GetType("bririlin.windows.plugin.Utility");

					MethodInfo mi_makeFontTextureBold = t_Utility.GetMethod(
						"MakeFontTextureBold", BindingFlags.Public | BindingFlags.Static);

					data = (byte[])mi_makeFontTextureBold.Invoke(null, new object[] { text, color, size, outlineWidth, ourlineQuality });
				}
				else if (Config.APPLI_TYPE == 2)
				{
					data = Utility.CallStatic<byte[]>("makeFontTextureBold", text, color, size, outlineWidth, ourlineQuality);
				}

				return MakeFontTexture(data);
			});
		}

		/// <summary>
		/// Expects the layout int width, int height, then width*height ARGB ints. Null or empty
		/// data yields null, and no image is created.
		/// </summary>
		private static Image MakeFontTexture(byte[] data)
		{
			if (data == null || data.Length <= 0)
			{
				return null;
			}
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			int w = StreamUtil.ReadInt(stream);
			int h = StreamUtil.ReadInt(stream);
			Color[] pixels = new Color[w * h];
			// Rows are written from the bottom index upward, so the first row in the stream lands
			// in the last row of the pixel array. This flips the image vertically between the
			// source and the texture.
			for (int y = h - 1; y >= 0; y--)
			{
				for (int x = 0; x < w; x++)
				{
					pixels[y * w + x] = Graphics.ArgbToColor(StreamUtil.ReadInt(stream));
				}
			}
			stream.Close();
			Image image = Image.CreateImage(w, h, Image.Format.ARGB32, Image.Filter.Default);
			image.SetNativePixels(0, 0, w, h, pixels);
			image.Apply();
			return image;
		}

		/// <summary>
		/// The size comes back as two floats, width then height, in the same helper-dependent
		/// encoding. A null buffer, including any APPLI_TYPE other than 2 outside the editor,
		/// yields null.
		/// </summary>
		public static SizeF GetFontTextureSize(string text, int size)
		{
			return (SizeF)app_.RunOnUiThread(delegate()
			{
				byte[] data = null;
				if (Config.UNITY_EDITOR)
				{
					System.Type t_Utility = System.Reflection.Assembly.Load("WinLib")
						.GetType("bririlin.windows.plugin.Utility");

					MethodInfo mi_GetFontTextureSize = t_Utility.GetMethod(
						"GetFontTextureSize", BindingFlags.Public | BindingFlags.Static);

					data = (byte[])mi_GetFontTextureSize.Invoke(null, new object[] { text, size });
				}
				else if (Config.APPLI_TYPE == 2)
				{
					data = Utility.CallStatic<byte[]>("getFontTextureSize", text, size);
				}

				if (data == null)
				{
					return null;
				}

				ByteArrayInputStream stream = new ByteArrayInputStream(data);
				float w = StreamUtil.ReadFloat(stream);
				float h = StreamUtil.ReadFloat(stream);
				stream.Close();
				return new SizeF(w, h);
			});
		}

		/// <summary>
		/// A non-zero result code from the Java attestation call is thrown as a SafetyNetException
		/// carrying that code. Zero means no exception.
		/// </summary>
		public static void SafetyNetAttest(int ver, int pid)
		{
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					int ans = Utility.CallStatic<int>("safetyNetAttest", ver, pid);
					if (ans != 0)
					{
						throw new SafetyNetException((SafetyNetException.ErrorCode)ans);
					}
				}
			});
		}

		/// <summary>
		/// The current user is treated as owner when its serial number is 0. Off the Java path it
		/// always returns true.
		/// </summary>
		public static bool IsOwner()
		{
			if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
			{
				return GetSerialNumberForUser() == 0;
			}
			else
			{
				return true;
			}
		}

		public static long GetSerialNumberForUser()
		{
			return (long)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					// Below SDK 17 the serial is reported as 0, so IsOwner returns true. The using
					// blocks dispose every Java reference obtained along the way.
					if (GetSDK() >= 17)
					{
						using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
						using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
						using (AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext"))
						using (AndroidJavaObject UserService = context.Call<AndroidJavaObject>("getSystemService", context.GetStatic<string>("USER_SERVICE")))
						using (AndroidJavaClass Process = new AndroidJavaClass("android.os.Process"))
						using (AndroidJavaObject myUserHandle = Process.CallStatic<AndroidJavaObject>("myUserHandle"))
						{
							return UserService.Call<long>("getSerialNumberForUser", myUserHandle);
						}
					}
					else
					{
						return 0L;
					}
				}
				else
				{
					return 0L;
				}
			});
		}

		/// <summary>
		/// Returns "Editor" in the editor, the device model for APPLI_TYPE 2, and "Android" for any
		/// other app type.
		/// </summary>
		public static string GetModel()
		{
			if (Config.UNITY_EDITOR)
			{
				return "Editor";
			}

			string model = "Android";
			if (!Config.UNITY_EDITOR)
			{
				if (Config.APPLI_TYPE == 2)
				{
					model = (string)IApplication.GetCurrentApp().RunOnUiThread(delegate()
					{
						AndroidJavaClass Build = new AndroidJavaClass("android.os.Build");
						return Build.GetStatic<string>("MODEL");
					});
				}
			}

			return model;
		}

		public static void QuestionDialog_PushNotify()
		{
		}

		public static string GetErrMsg()
		{
			return (string)app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					return Utility.CallStatic<string>("getErrMsg");
				}

				return null;
			});
		}

		public static void SetWindowTitle(string title)
		{
		}

		/// <summary>
		/// Builds a SEND intent: an image/png type when an image path is given, otherwise
		/// text/plain. It then starts it through a chooser from the current activity.
		/// </summary>
		internal static void ShowShareChooser(string text, string url, string imagePath)
		{
			app_.RunOnUiThread(delegate()
			{
				if (Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR)
				{
					using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent"))
					{
						AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
						AndroidJavaObject current = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
						AndroidJavaObject context = current.Call<AndroidJavaObject>("getApplicationContext");

						intent.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");
						intent.Call<AndroidJavaObject>("setType", string.IsNullOrEmpty(imagePath) ? "text/plain" : "image/png");
						if (!string.IsNullOrEmpty(url))
						{
							// The URL is appended to the text after a tab, so both travel in the
							// single text extra.
							text = text + "\t" + url;
						}
						if (!string.IsNullOrEmpty(text))
						{
							intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", text);
						}
						if (!string.IsNullOrEmpty(imagePath))
						{
							string packageName = context.Call<string>("getPackageName");
							// The authority is the package name plus ".fileprovider". It must
							// match the FileProvider declared for this app, or getUriForFile
							// fails.
							string authority = packageName + ".fileprovider";

							AndroidJavaObject file = new AndroidJavaObject("java.io.File", imagePath);
							AndroidJavaClass fileProvider = new AndroidJavaClass("android.support.v4.content.FileProvider");
							AndroidJavaObject uri = fileProvider.CallStatic<AndroidJavaObject>("getUriForFile", context, authority, file);
							intent.Call<AndroidJavaObject>("addFlags", intent.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION"));
							intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", uri);
						}

						AndroidJavaObject chooser = intent.CallStatic<AndroidJavaObject>("createChooser", intent, "");
						chooser.Call<AndroidJavaObject>("putExtra", "android.intent.extra.EXTRA_INITIAL_INTENTS", intent);

						current.Call("startActivity", chooser);
					}
				}
			});
		}

		/// <summary>
		/// The notch-style check always returns false here, and GetSafeArea below always returns
		/// null.
		/// </summary>
		public static bool IsStyleIPhoneX()
		{
			return false;
		}

		public static int[] GetSafeArea(bool asymmetrical = false)
		{
			return null;
		}
	}
}
