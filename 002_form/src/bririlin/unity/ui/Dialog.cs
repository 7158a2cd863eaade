using UnityEngine;

namespace bririlin.unity.ui {
	/// <summary>
	/// The dialogs shown off the device. There is no native dialog there: the dialog's text goes
	/// to the log and it is answered with its positive choice at once (OK, YES, the first
	/// button, the input text as it stands).
	/// </summary>
	public partial class Dialog {

		/** A dialog of one OK button. */
		public const int DIALOG_OK = DIALOG_INFO;

		/** A dialog of two buttons (yes, no). */
		public const int STYLE_2_BUTTON = DIALOG_YESNO;

		/** A dialog of three buttons (yes, no, cancel). */
		public const int STYLE_3_BUTTON = DIALOG_YESNOCANCEL;

		/** The left (positive) button. */
		public const int BUTTON_LEFT = BUTTON_YES;

		/// <summary>
		/// Shows a dialog of the kind: "dialog" (type, title, message[, buttons]) answers the button
		/// id, "input" (title, text, positive, negative) answers the text and the text it began
		/// with, "ime" (text) answers the text, "lang" (languages, index, ...) answers the index.
		/// </summary>
		public static string[] ShowUnityDialog(string kind, params object[] args) {
			Debug.Log("Dialog[" + kind + "] " + string.Join(" / ", System.Array.ConvertAll(args, a => a == null ? "" : a.ToString())));
			switch (kind) {
				case "dialog": {
					int type = (int)args[0];
					int answer = (type == DIALOG_YESNO || type == DIALOG_YESNOCANCEL) ? BUTTON_YES : BUTTON_OK;
					return new string[] { answer.ToString() };
				}
				case "input":
					return new string[] { (string)args[1], (string)args[1] };
				case "ime":
					return new string[] { (string)args[0] };
				case "lang":
					return new string[] { args[1].ToString() };
			}
			return new string[] { string.Empty };
		}
	}
}
