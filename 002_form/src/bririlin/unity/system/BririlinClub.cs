/*
 * Holds the app's identity constants, with class names built from the package name and a guide
 * page chosen by device language; FinishActivity hands the close to the native plugin and returns
 * its result.
 */
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.native;
using bririlin.unity.io;
using bririlin.unity.system;

namespace bririlin.unity.system
{
	public class BririlinClub
	{
		public const string APP_NAME = "カイロクラブ";
		public static readonly SecureString PACKAGE_NAME = new SecureString("net.welmelia.android.kairoclub");
		public static readonly SecureString CLASS_NAME = new SecureString(PACKAGE_NAME.Get() + ".Main");
		public static readonly SecureString LOBI_CLASS_NAME = new SecureString(PACKAGE_NAME.Get() + ".LobiMain");
		/// <summary>
		/// Picked once, when the type is first initialised, so a later language change does not
		/// switch the page.
		/// </summary>
		public static readonly string SITE_URL = Language.Japanese() ? "http://club.example/android/club/guide.html" :
																	   "http://club.example/android/club/guide_en.html";

		public static bool FinishActivity() {
			return BririlinPlugin.CloseBririlinClub();
		}
	}
}
