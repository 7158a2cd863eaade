// Stands in for the Tapjoy Unity SDK (TapjoyUnity.Tapjoy, TJPlacement, TJActionRequest).
// There is no offer service here: connecting fails, placements have no content and currency
// requests fail, each reported through the SDK's own events.
using System;

namespace TapjoyUnity
{
	public static partial class Tapjoy
	{
		public delegate void OnConnectSuccessHandler();
		public delegate void OnConnectFailureHandler();
		public delegate void OnCurrencyResponseHandler(string currencyName, int balance);
		public delegate void OnCurrencyResponseFailureHandler(string error);
		public delegate void OnEarnedCurrencyHandler(string currencyName, int amount);
		public delegate void OnVideoStartHandler();
		public delegate void OnVideoErrorHandler(string status);
		public delegate void OnVideoCompleteHandler();

		public static event OnConnectSuccessHandler OnConnectSuccess;
		public static event OnConnectFailureHandler OnConnectFailure;
		public static event OnCurrencyResponseHandler OnAwardCurrencyResponse;
		public static event OnCurrencyResponseFailureHandler OnAwardCurrencyResponseFailure;
		public static event OnCurrencyResponseHandler OnSpendCurrencyResponse;
		public static event OnCurrencyResponseFailureHandler OnSpendCurrencyResponseFailure;
		public static event OnCurrencyResponseHandler OnGetCurrencyBalanceResponse;
		public static event OnCurrencyResponseFailureHandler OnGetCurrencyBalanceResponseFailure;
		public static event OnEarnedCurrencyHandler OnEarnedCurrency;
		public static event OnVideoStartHandler OnVideoStart;
		public static event OnVideoErrorHandler OnVideoError;
		public static event OnVideoCompleteHandler OnVideoComplete;

		public static bool IsConnected { get; private set; }

		/// <summary>
		/// This always reports failure and leaves IsConnected false, ignoring the key, whereas the
		/// Tapjoy SDK contacts its service and can raise OnConnectSuccess.
		/// </summary>
		public static void Connect(string sdkKey)
		{
			IsConnected = false;
			OnConnectFailure?.Invoke();
		}

		/// <summary>
		/// This and SpendCurrency always raise their failure events, where the Tapjoy SDK asks its
		/// service for the balance or the spend.
		/// </summary>
		public static void GetCurrencyBalance()
		{
			OnGetCurrencyBalanceResponseFailure?.Invoke("not connected");
		}

		public static void SpendCurrency(int amount)
		{
			OnSpendCurrencyResponseFailure?.Invoke("not connected");
		}

		public static void ShowDefaultEarnedCurrencyAlert()
		{
		}

		/// <summary>Analytics event; nothing records it here.</summary>
		public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value)
		{
		}
	}

	public partial class TJActionRequest
	{
		public string requestId;
		public string token;

		public void Completed()
		{
		}

		public void Cancelled()
		{
		}
	}

	public partial class TJPlacement
	{
		public delegate void OnRequestSuccessHandler(TJPlacement placement);
		public delegate void OnRequestFailureHandler(TJPlacement placement, string error);
		public delegate void OnContentReadyHandler(TJPlacement placement);
		public delegate void OnContentShowHandler(TJPlacement placement);
		public delegate void OnContentDismissHandler(TJPlacement placement);
		public delegate void OnPurchaseRequestHandler(TJPlacement placement, TJActionRequest request, string productId);
		public delegate void OnRewardRequestHandler(TJPlacement placement, TJActionRequest request, string itemId, int quantity);

		public static event OnRequestSuccessHandler OnRequestSuccess;
		public static event OnRequestFailureHandler OnRequestFailure;
		public static event OnContentReadyHandler OnContentReady;
		public static event OnContentShowHandler OnContentShow;
		public static event OnContentDismissHandler OnContentDismiss;
		public static event OnPurchaseRequestHandler OnPurchaseRequest;
		public static event OnRewardRequestHandler OnRewardRequest;

		private readonly string name_;

		private TJPlacement(string name)
		{
			name_ = name;
		}

		public static TJPlacement CreatePlacement(string name)
		{
			return new TJPlacement(name);
		}

		public string GetName()
		{
			return name_;
		}

		/// <summary>
		/// This always raises OnRequestFailure, so OnRequestSuccess and OnContentReady are never
		/// raised, and ShowContent, empty here, shows nothing, unlike the SDK.
		/// </summary>
		public void RequestContent()
		{
			OnRequestFailure?.Invoke(this, "no content");
		}

		public bool IsContentAvailable()
		{
			return false;
		}

		public bool IsContentReady()
		{
			return false;
		}

		public void ShowContent()
		{
		}

		public override string ToString()
		{
			return "TJPlacement(" + name_ + ")";
		}
	}
}

namespace TapjoyUnity.Internal
{
	/// <summary>
	/// The SDK's component on the "TapjoyUnity" object, holding the settings made in the editor.
	/// </summary>
	public partial class TapjoyComponent : UnityEngine.MonoBehaviour
	{
		public partial class PlatformSettings
		{
			public string SdkKey = string.Empty;
			public string PushKey = string.Empty;
		}

		public partial class Settings
		{
			public PlatformSettings AndroidSettings = new PlatformSettings();
			public PlatformSettings IosSettings = new PlatformSettings();
		}

		public Settings settings = new Settings();
	}
}
