/*
 * Wraps two Java classes of an Android ad plugin so game code can create, start and remove a
 * banner view and load, poll and show an interstitial ad. Init must run first: it stores the
 * current application, which the other calls use to run Java calls on the UI thread. Init binds
 * the Java classes only on an Android build outside the editor with ads enabled. Elsewhere the
 * calls do nothing and return null, false or -1.
 */
using bririlin.common.cfg;
using bririlin.unity.native;
using bririlin.unity.ui;
using System;
using System.Threading;
using UnityEngine;

namespace bririlin.unity.native
{
	public class AdMobPlugin
	{
		/// <summary>
		/// Config.APPLI_TYPE value that selects the Android path.
		/// </summary>
		private const int APPLI_TYPE_ANDROID = 2;

		private static IApplication app_ = null;
		private static AndroidJavaClass AdMobView = null;
		private static AndroidJavaClass Interstitial = null;

		/// <summary>
		/// Last size passed to CreateAdMobView, written inside the UI-thread call.
		/// </summary>
		internal static int AdSize = 0;
		internal static bool weakOmit_ = false;

		public static void SetWeakOmit(bool flag) {
			weakOmit_ = flag;
		}

		public static void Init() 
		{
			app_ = IApplication.GetCurrentApp();

			// On other builds the class fields keep whatever values they already held.
			if (Config.APPLI_TYPE == APPLI_TYPE_ANDROID && !Config.UNITY_EDITOR) {
				if (Config.ADMOB_ENABLE) {
					AdMobView = new AndroidJavaClass ("bririlin.android.plugin.ad.AdMobView");
					Interstitial = new AndroidJavaClass("bririlin.android.plugin.ad.Interstitial");
				}
				else {
					AdMobView = null;
					Interstitial = null;
				}
			}
		}

		public static AndroidJavaObject CreateAdMobView(int adSize, string adUnitId, int location = 1)
		{
			if (Config.PRINT) {
				util.Log.Info("AdMobPlugin CreateAdMobView(" + adUnitId + ")", null);
			}
			// The lambda's return value comes back from RunOnUiThread and is cast to
			// AndroidJavaObject. It is null when ads are disabled or the class was not bound.
			return (AndroidJavaObject)app_.RunOnUiThread(new IApplication.UIMethod(
				() =>
				{
					AdSize = adSize;

					if (Config.APPLI_TYPE == APPLI_TYPE_ANDROID && !Config.UNITY_EDITOR) {
						if (Config.ADMOB_ENABLE && AdMobView != null) {
							return AdMobView.CallStatic<AndroidJavaObject>("createAdMobView", adSize, adUnitId, Config.FULLSCREEN, location);
						}
						else {
							return null;
						}
					}
					return null;
				}), true);
		}

		public static void RemoveAdMobView(AndroidJavaObject obj)  
		{
			// Removes the view through the static Java method, then disposes the passed wrapper to
			// release its Java reference.
			app_.RunOnUiThread(new ThreadStart(
				() =>
				{
					if (Config.APPLI_TYPE == APPLI_TYPE_ANDROID && !Config.UNITY_EDITOR) {
						if (Config.ADMOB_ENABLE && AdMobView != null) {
							AdMobView.CallStatic("removeAdMobView");
						}
						if (obj != null) {
							obj.Dispose();
						}
						obj = null;
					}
				}), true);
		}
		public static void Start(AndroidJavaObject obj)
		{
			app_.RunOnUiThread(new ThreadStart(
				() =>
				{
					if (Config.APPLI_TYPE == APPLI_TYPE_ANDROID && !Config.UNITY_EDITOR) {
						// obj must be the object from CreateAdMobView; a null obj throws inside
						// the UI-thread call.
						obj.Call("start");
					}
				}), true);
		}
		public static bool IsStart(AndroidJavaObject obj)
		{
			// On the UI thread the check runs directly instead of going through RunOnUiThread.
			if (app_.CheckUiThread()) {
				return _isStart(obj);
			}
			return (bool)app_.RunOnUiThread(new IApplication.UIMethod(
				() =>
				{
					return _isStart(obj);
				}), true);
		}

		private static bool _isStart(AndroidJavaObject obj) {
			if (Config.APPLI_TYPE == APPLI_TYPE_ANDROID && !Config.UNITY_EDITOR) {
				return obj.Call<bool>("isStart");
			}
			return false;
		}

		public static bool IsLoad(AndroidJavaObject obj)
		{
			if (app_.CheckUiThread()) {
				return _isLoad(obj);
			}
			return (bool)app_.RunOnUiThread(new IApplication.UIMethod(
				() =>
				{
					return _isLoad(obj);
				}), true);
		}

		private static bool _isLoad(AndroidJavaObject obj) {
			if (Config.APPLI_TYPE == APPLI_TYPE_ANDROID && !Config.UNITY_EDITOR) {
				return obj.Call<bool>("isLoad");
			}
			return false;
		}

		internal static AndroidJavaObject LoadInterstitialAd(string adUnitId) {
			if (Config.APPLI_TYPE == APPLI_TYPE_ANDROID && !Config.UNITY_EDITOR) {
				return (AndroidJavaObject)app_.RunOnUiThread(new IApplication.UIMethod(
				() =>
				{
					try
					{
						return Interstitial.CallStatic<AndroidJavaObject>("startInterstitialAd", adUnitId);
					}
					catch (Exception)
					{
					}
					return null;
				}), true);
			}
			return null;
		}
		internal static int GetInterstitialAdState(AndroidJavaObject obj)
		{ 
			if ( Config.APPLI_TYPE == APPLI_TYPE_ANDROID && !Config.UNITY_EDITOR) {
				// The state is whatever the Java getState call returns; -1 is used only for builds
				// that are not Android or that run in the editor.
				return (int)app_.RunOnUiThread(new IApplication.UIMethod(
					() =>
					{
						return obj.Call<int>("getState");
					}), true);
			}
			else {
				return -1;
			}
		}
		
		internal static void ShowInterstitialAd(AndroidJavaObject obj) 
		{
			if (Config.APPLI_TYPE == APPLI_TYPE_ANDROID && !Config.UNITY_EDITOR) {
				app_.RunOnUiThread(new ThreadStart(
				() =>
				{
					obj.Call("show");
				}), true);
			}
		}
	}
}
