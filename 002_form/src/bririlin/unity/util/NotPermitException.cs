/*
 * Exception for a missing runtime permission, carrying the permission type and a user-facing
 * message built from a fixed per-type text localized through Language.LT, with the technical
 * message appended after a <br>.
 */
using System;

namespace bririlin.unity.util {
	public class NotPermitException : BririlinException {
		
		/// <summary>  許可されていない権限の種類. </summary>
		public enum PermissionType {
			Storage
		}
		
		private PermissionType type_ = PermissionType.Storage;
		
		public NotPermitException(PermissionType type, String message, String displayMessage, Exception exception) : base(message, displayMessage, exception) {
			type_ = type;
		}
		
		public NotPermitException(PermissionType type, String message, Exception exception) : base(message, "", exception) {
			type_ = type;
			switch(type) {
			case PermissionType.Storage:
				displayMessage_ = "権限：ストレージを許可して起動し直してください。<br>※ゲームの保存に必要となります。";
				break;
			default:
				displayMessage_ = "アプリの設定画面から「アプリの権限」をすべてオンにして再起動して下さい。";
				break;
			}
			displayMessage_ = Language.LT(displayMessage_, string.Empty) + "<br>" + message;
		}
		
		public PermissionType Type {
			get { return type_; }
		}
		
		public override String ToString() {
			// Shows the wrapped exception's text in place of this one when there is one.
			if(InnerException != null) return InnerException.ToString();
			return base.ToString();
		}
	}
}
