/*
 * Returns the MD5 digest of a byte array as a 32-character hex string.
 */
using java.lang;

using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;


namespace bririlin.unity.util {
	/// <summary>  MD5文字列の変換用ユーティリティ. </summary>
	public class MD5 {

		// ========================================================================

		/// <summary>  コンストラクタ. </summary>
		private MD5(){
		}
		
		// ========================================================================
		
		/// <summary> md5変換 </summary>
		public static String GetValue(byte[] buf) {
			System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create ();
			byte[] bs = md5.ComputeHash (buf);
			StringBuilder result = new StringBuilder ();
			for (int i = 0; i < bs.Length; i++) {
				// Each byte is masked to 0–255 and padded to two digits, e.g. 0x0a gives "a" then
				// "0a", so every byte takes exactly two characters.
				String hx = JInteger.ToHexString(0xff & bs [i]);
				if(StringEx.Length(hx) == 1) hx = "0" + hx;
				result.Append (hx);
			}

			return result.ToString ();
		}
	}
}
