/*
 * Shared constants and contracts for the bririlin Unity layer: ad banner sizes, a UI component
 * container, a record-write error listener, plugin hooks for play data, keys and coins, touch
 * values, app events and boot flags, plus Java-stream and text serialization.
 */
namespace bririlin.unity.ad
{
	/// <summary>
	/// Sizes are plain int constants rather than an enum, so they pass anywhere an int is expected.
	/// </summary>
	public static class AdSize
	{
		public const int BANNER = 0;
		public const int FULL_BANNER = 1;
		public const int LEADERBOARD = 2;
		public const int MEDIUM_RECTANGLE = 3;
		public const int SMART_BANNER = 4;
		public const int WIDE_SKYSCRAPER = 5;
	}
}

namespace bririlin.unity.component
{
	public interface IComponentContainer
	{
		System.Collections.Generic.List<UIComponent> Components { get; }

		/// <summary>
		/// layer defaults to 0; the one-argument overload takes neither a display mode nor a layer.
		/// </summary>
		UIComponent AddComponent(UIComponent component, UIComponent.DisplayModes mode, int layer = 0);
		UIComponent AddComponent(UIComponent component);
		void RemoveComponent(UIComponent component);
		T GetComponent<T>() where T : UIComponent;
		T GetComponent<T>(string name) where T : UIComponent;
		UIComponent GetComponent(System.Type type);
		UIComponent GetComponent(System.Type type, string name);
		/// <summary>
		/// Lookups come by generic type, by Type, by name, or by type plus name.
		/// </summary>
		UIComponent GetComponent(string name);
	}
}

namespace bririlin.unity.io
{
	public interface RecordStoreListener
	{
		/// <summary>
		/// Receives the output stream and the exception from a failed write and answers with a
		/// bool.
		/// </summary>
		bool OnWriteRecordError(java.io.DataOutputStream dos, System.Exception err);
	}
}

namespace bririlin.unity.plugin
{
	public interface IContainerPlugin
	{
		System.Collections.Generic.Dictionary<string, object> GetGamePlayData(params string[] args);
		bririlin.unity.util.SecureByteArray GetEncryptionKey();
	}

	public interface IRootPlugin
	{
		int GetCoin();
		/// <summary>
		/// CheckCoin and UseCoin take an amount and report success as a bool, while GetCoin returns
		/// the count.
		/// </summary>
		bool CheckCoin(int num);
		bool UseCoin(int num);
	}
}

namespace bririlin.unity.surface
{
	public interface TouchValueAccessor
	{
		int GetTouchValue(int type, int index);
		void SetTouchValue(int type, int value);
	}
}

namespace bririlin.unity.system.tapjoy.ui
{
	public interface ITapjoy
	{
		void CallBalance();
	}
}

namespace bririlin.unity.ui
{
	public enum AppEventType
	{
		Hidden = 0,
		Sleep = 1,
		Browser = 2,
		Exit = 3,
		Resume = 4,
	}

	/// <summary>
	/// Every value is a distinct power of two, so flags combine with bitwise OR. Default is 1, not
	/// 0, so it is a real bit of its own.
	/// </summary>
	[System.Flags]
	public enum BootFlags
	{
		Default = 1,
		Trial = 2,
		AdMob = 4,
		OpenAppliPurchasing = 8,
		OpenPointPurchasing = 16,
		BackToRoot = 32,
	}
}

namespace bririlin.unity.util
{
	public interface ISerializable
	{
		void Serialize(java.io.OutputStream stream);
		void Deserialize(java.io.InputStream stream);
	}

	public interface ITextSerializable
	{
		string Pack();
		void UnPack(string source);
	}

	public interface LogListener
	{
		void OnRecvLog(string log);
	}
}
