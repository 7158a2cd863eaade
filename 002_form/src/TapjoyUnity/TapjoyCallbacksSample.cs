using UnityEngine;

namespace TapjoyUnity
{ 
	/// <summary>
	/// Callback functions that can be implemented by the game developer to override default behavior.
	/// </summary>
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
	{
		/// <summary>
		/// Implement this method in a Unity MonoBehavior and return a string with the user's Fyber User ID
		/// to enable Fyber reporting for the connect call.
		/// </summary>
		/// <returns>The user's Fyber User ID.</returns>
		public override string GetFyberUserId()
		{
			// An empty id is returned.
			return string.Empty;
		}
	}
}
