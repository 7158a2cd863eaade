using System;

namespace bririlin.unity.util {
	/// <summary>
	/// An error that carries, beside its technical message, a message to show the player.
	/// </summary>
	public class BririlinException : Exception {
		protected string displayMessage_;

		public BririlinException(string message, string displayMessage, Exception exception) : base(message, exception) {
			displayMessage_ = displayMessage;
		}

		public string DisplayMessage {
			get { return displayMessage_; }
		}
	}
}
