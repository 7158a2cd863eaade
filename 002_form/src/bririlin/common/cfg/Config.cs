/*
 * Keeps the program's settings as static fields of Config, with platform and build constants and
 * server URLs derived from them. Create copies same-named static field values from an
 * application-supplied type onto Config. Init then builds the URL fields from APPLI_TYPE,
 * BUILD_TYPE, PID, APPLI_NAME and WEB_SERVER, so Init has to follow Create for copied values to
 * reach the URLs. CheckVRAM and GetPlatform compute once and cache their result, and
 * ConvertExtension rewrites asset file extensions per APPLI_TYPE.
 */
namespace bririlin.common.cfg
{
    using System;
    using java.lang;
    using bririlin.unity.io;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using System.Reflection;

    public class Config
    {

        #region メモリ管理

        public static int drawImageCount_ = 0;
        public static int drawStringCount_ = 0;
        public static int drawShapeCount_ = 0;
        public static int drawImageArea_ = 0;
        public static int drawSourceImageArea_ = 0;
        public static int createImageArea_ = 0;
        public static int checkCount_ = 0;

        #endregion

        private static string CGI_COMMON_QUERY;
        /// <summary>
        /// Set by Init; before that they hold whatever Create copied in, or null.
        /// </summary>
        public static string URL_REGIST;
        public static string URL_RANKING;
        public static string URL_REGIST_SCORE;
        public static string URL_GET_SCORE;
        public static string URL_DATA;
        public static string URL_SITE;
        public static string URL_VERSIONUP;
        public static string URL_SP;
        public static string URL_PACKAGE;
        public static string URL_PHP;
        public static string APP_ID;

        #region コンフィグ強制書き換え

        protected Config() { }

        /// <summary>
        /// Names Create leaves untouched unless ApplicationManager.IsRootApplication is true, so a
        /// non-root application keeps Config's own values for them.
        /// </summary>
        static readonly string[] SKIP_OVERRIDE_STATIC_FIELD_NAMES = {
            "DEBUG","PTW","COUNT_ENABLE","PRINT","USE_UNUSE_CHECK","NUMPADCONTROL","UNITY_EDITOR","AD_UNIT_ID",
            "DEBUG_CMD","DEBUG_SEND_SC","DEBUG_CMD_DEV",
            "SHOW_DEBUG","SHOW_FPS","SHOW_MEM","MUTE_SE","FPS_UNLIMITED","SHOW_GUIDEPOINT","DEBUG_SLOW","DEBUG_FAST","DEBUG_MONEYUP",
            "TRIAL_VERSION","MU_VC_APPEND_JA"
        };

        /// <summary>
        /// For each public or non-public static field of config, assigns its value to the public
        /// field of the same name on Config. Names that Config has no public field for are ignored,
        /// and each value must be assignable to Config's field type or SetValue throws. A null type
        /// does nothing.
        /// </summary>
        public static void Create(Type config)
        {
            if (config == null) return;

            Type type = typeof(Config);
            FieldInfo[] fs = config.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic);
            foreach (FieldInfo f in fs)
            {
                // APPLI_TYPE is never copied, so the platform branch chosen in Init, CheckVRAM and
                // ConvertExtension stays as Config sets it.
                if (f.Name == "APPLI_TYPE") continue;

                if (!ApplicationManager.IsRootApplication && Array.Exists(SKIP_OVERRIDE_STATIC_FIELD_NAMES, (element) => element == f.Name))
                    continue;

                FieldInfo field = type.GetField(f.Name);
                if (field != null) field.SetValue(null, f.GetValue(null));
            }

            // Read after the copy, so a root application's UNITY_EDITOR value decides it. The
            // BUILD_EMULATION preference sets LANGUAGE: "mu" to -1, "ja" to 0, "en" to 1; any
            // other value leaves LANGUAGE as it was.
            if (UNITY_EDITOR)
            {
                string emulationPlatform = UnityEngine.PlayerPrefs.GetString("BUILD_EMULATION", string.Empty);
                if (emulationPlatform == "mu") LANGUAGE = -1;
                if (emulationPlatform == "ja") LANGUAGE = 0;
                if (emulationPlatform == "en") LANGUAGE = 1;
            }
        }

        #endregion

        public const int APPLITYPE_DOCOMO = 0;
        public const int APPLITYPE_SOFTBANK = 1;
        public const int APPLITYPE_ANDROID = 2;
        public const int APPLITYPE_IPHONE = 3;

        public const int BUILDTYPE_NORMAL = 0;
        public const int BUILDTYPE_AMAZON = 1;
        public const int BUILDTYPE_AU = 2;
        public const int BUILDTYPE_SUGO = 3;

        public static int APPLI_TYPE = APPLITYPE_ANDROID;
        public static int BUILD_TYPE = BUILDTYPE_NORMAL;
        public static int APPLI_VERSION = 100;
        public static int REGIST_WAIT = 30;

        public static bool DEBUG = false;
        public static bool PTW = false;
        public static bool POST_MARK = true;
        public static bool USE_HEAP_STORAGE = true;

        public static bool USE_MEMORY = true;
        public static bool USE_MEXA_UNIT1 = true;

        /// <summary>
        /// Computed once at type initialization from DEBUG and PTW, which are declared, and so
        /// initialized, above. Changing either later does not recompute them. With the defaults all
        /// four are false except NUMPADCONTROL.
        /// </summary>
        public static bool COUNT_ENABLE = DEBUG ? true : false;
        public static bool PRINT = DEBUG ? true : false;
        public static bool USE_UNUSE_CHECK = DEBUG ? !PTW : false;
        public static bool NUMPADCONTROL = DEBUG ? false : true;



        public static bool FAST_BRIGHTNESS = true;

        public static int LANGUAGE = -1;

        public static string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";

        public static bool UNITY_EDITOR = true;
        public static string AD_UNIT_ID = "YOUR_ADMOB_AD_UNIT_ID";
        /// <summary>
        /// AdMobView.GetAdHeight asks the ad plugin for the height only when this is 4.
        /// </summary>
        public static int AD_SIZE = 0;
        public static int AD_LOCATION = 1;

        public static bool FULLSCREEN = false;

        public static bool ICLOUD = false;
        public static bool LOCALIZE_FONT_SCALE = false;
        public static bool LOWDEPTH_TEST = false;
        public static bool LANDSCAPE_GAME = false;
        public static bool MULTI_USER_ENABLE = false;
        public static bool SAVEDATA_LOCALIZE = false;
        public static string ROOT_FOLDER = string.Empty;

        public static bool MULTIPLE_PACKAGE = false;
        public static bool FRAMEWORK = false;
        public static bool MU_VC_APPEND_JA = false;

        public static bool LOG_COMPRESS = true;

        public static bool LOG_TAPJOY = true;
        public static bool LOG_STORE = true;
        public static bool TRACE_URL = true;
        public static bool DEBUG_UID = true;
        public static string UID = "YOUR_DEBUG_UID";
        public static bool REGIST_ENABLE = false;
        public static bool TRIAL_VERSION = false;
        public static bool ADMOB_ENABLE = false;

        /// <summary>
        /// Fixed at type initialization like the block above, and all false with the defaults.
        /// Every one is in SKIP_OVERRIDE_STATIC_FIELD_NAMES, so only a root application's Create
        /// can replace them.
        /// </summary>
        public static bool DEBUG_CMD = DEBUG ? true : false;
        public static bool DEBUG_SEND_SC = DEBUG ? false : false;
        public static bool DEBUG_CMD_DEV = DEBUG ? true : false;
        public static bool SHOW_DEBUG = DEBUG ? !PTW : false;
        public static bool SHOW_FPS = DEBUG ? !PTW : false;
        public static bool SHOW_MEM = DEBUG ? false : false;
        public static bool MUTE_SE = DEBUG ? !PTW : false;
        public static bool FPS_UNLIMITED = DEBUG ? false : false;
        public static bool SHOW_GUIDEPOINT = DEBUG ? !PTW : false;
        public static bool DEBUG_SLOW = DEBUG ? !PTW : false;
        public static bool DEBUG_FAST = DEBUG ? true : false;
        public static bool DEBUG_MONEYUP = DEBUG ? !PTW : false;

        /// <summary>
        /// Scheme, host and port of the game's web servers, from the GAME_WEB_SERVER environment
        /// variable; this machine when it is unset.
        /// </summary>
        public static string WEB_SERVER = Environment.GetEnvironmentVariable("GAME_WEB_SERVER") ?? "http://127.0.0.1:8080";

        /// <summary>
        /// Built from the initial WEB_SERVER when the class initializes. Init rebuilds both, so a
        /// WEB_SERVER copied by Create reaches them only after Init.
        /// </summary>
        public static string BRIRILIN_ACOUNT_SERVER = WEB_SERVER + "/web/";
        public static string NUMB_SERVER = WEB_SERVER + "/ncmb/";

        public static int PID = 25;
        public static string PID_NAME = "cGlk";

        public static string APPLI_NAME = "ks_android_ja";
        public static string OUTPUT_CSV_NAME = "output";

        /// <summary>
        /// Builds the URL fields from sourceUrl and the settings. For APPLITYPE_SOFTBANK,
        /// APPLITYPE_ANDROID and APPLITYPE_IPHONE, sourceUrl is replaced by a computed URL_PACKAGE;
        /// only APPLITYPE_DOCOMO uses the passed value, with null treated as empty.
        /// </summary>
        public static void Init(string sourceUrl)
        {
            if (sourceUrl == null)
            {
                sourceUrl = string.Empty;
            }

            string appliName = APPLI_NAME;
            // appliName is APPLI_NAME before its first '_', so the default "ks_android_ja" gives
            // "ks"; without an underscore it is the whole name.
            int index = APPLI_NAME.IndexOf('_');
            if (index != -1)
            {
                appliName = appliName.SubstringJ(0, index);
            }


            int appliType = -1;
            if (APPLI_TYPE == APPLITYPE_SOFTBANK)
            {
                if (sourceUrl.StartsWith("http://macslab"))
                {
                    appliType = APPLITYPE_DOCOMO;
                    URL_PACKAGE = "http://portal-lab.example/SB/game/gm" + PID + "/bin/" + APPLI_NAME + ".jar";
                }
                else
                if (sourceUrl.StartsWith("http://macs"))
                {
                    appliType = APPLITYPE_SOFTBANK;
                    URL_PACKAGE = "http://portal.example/SB/game/gm" + PID + "/bin/" + APPLI_NAME + ".jar";
                }
                else
                {
                    appliType = APPLITYPE_ANDROID;
                    URL_PACKAGE = "http://distribution.example/appli/" + appliName + "/bin/" + APPLI_NAME + ".jar";
                }
                sourceUrl = URL_PACKAGE;
            }
            if (APPLI_TYPE == APPLITYPE_ANDROID || APPLI_TYPE == APPLITYPE_IPHONE)
            {
                URL_PACKAGE = WEB_SERVER + "/j7hjT4ua/gm" + PID + "/" + APPLI_NAME + ".jar";
                sourceUrl = URL_PACKAGE;
            }

            string dir = sourceUrl.SubstringJ(0, sourceUrl.LastIndexOf('/') + 1);
            int rootEnd = dir.Length > 7 ? dir.IndexOf("/", 7) : -1;
            string root = rootEnd != -1 ? dir.SubstringJ(0, rootEnd) + "/" : dir;

            // Every type except APPLITYPE_ANDROID reaches the scripts two directories above dir,
            // under cgi/; Android uses dir itself.
            string directory = dir + (APPLI_TYPE != APPLITYPE_ANDROID ? "../../cgi/" : string.Empty);
            URL_REGIST = directory + "regist.php?" + CGI_COMMON_QUERY + "&pid=" + PID;
            URL_RANKING = directory + "ranking.php?" + CGI_COMMON_QUERY + "&pid=" + PID;
            URL_REGIST_SCORE = directory + "regist_score.php?" + CGI_COMMON_QUERY + "&pid=" + PID;
            URL_GET_SCORE = directory + "get_score.php?" + CGI_COMMON_QUERY + "&pid=" + PID;
            URL_DATA = dir + (appliType != -1 ? "sb/" : "903/");
            URL_SITE = root + "?" + CGI_COMMON_QUERY + "&from=gm" + PID;
            URL_SP = dir + "save.php?" + CGI_COMMON_QUERY + "&pid=" + PID;
            URL_PACKAGE = sourceUrl;
            URL_PHP = dir + "php/";

            if (APPLI_TYPE == APPLITYPE_ANDROID)
            {
                URL_SITE = "http://site.example/android/";
                if (BUILD_TYPE == BUILDTYPE_AMAZON)
                {
                    URL_SITE += "amazon/";
                }
                if (BUILD_TYPE == BUILDTYPE_AU)
                {
                    URL_SITE += "au/";
                }
                if (!Language.Japanese())
                {
                    URL_SITE += "en/";
                }
                URL_SITE += "?pid=" + PID + "&from=on50";

                if (BUILD_TYPE == Config.BUILDTYPE_SUGO) {
                    string domain = DEBUG ? "stg" : "www";
                    string pageId = DEBUG ? "02cpn120001" : "01cpn120001";
                    URL_SITE = "https://"+domain+".campaign.example/cs/cpsite.html?id=" + pageId;
                }
            }
            else if (APPLI_TYPE == APPLITYPE_IPHONE)
            {
                URL_SITE = Language.Japanese() ? "http://site.example/iphone/?pid=" + PID + "&from=on50" : "http://site.example/iphone/en/?pid=" + PID + "&from=on50";
            }

            // URL_VERSIONUP is assigned only here, so for other application types it keeps its
            // previous value.
            if (APPLI_TYPE == APPLITYPE_SOFTBANK)
            {
                if (appliType == APPLITYPE_DOCOMO)
                {
                    URL_SP = "http://portal-lab.example/SB/game/2Eo9mAkM/spout/gm" + PID + "/";
                    URL_SITE = "http://portal-lab.example/?uid=1&sid=PL91&" + "from=gm" + PID;
                    URL_VERSIONUP = "http://portal-lab.example/i/f/game.php?cmd=download&" + PID_NAME + "=" + PID + "&v=1";
                }
                else if (appliType == APPLITYPE_SOFTBANK)
                {
                    URL_SP = "http://portal.example/SB/game/2Eo9mAkM/spout/gm" + PID + "/";
                    URL_SITE = "http://portal.example/?uid=1&sid=PL91&" + "from=gm" + PID;
                    URL_VERSIONUP = "http://portal.example/i/f/game.php?cmd=download&" + PID_NAME + "=" + PID + "&v=1";
                }
                else if (appliType == APPLITYPE_ANDROID)
                {
                    URL_SP = "http://distribution.example/appli/" + appliName + "/bin/SB/";
                    URL_SITE = "http://store-dev.example/download/htm/AC20389/" + APPLI_NAME + ".htm";
                    URL_VERSIONUP = "http://store-dev.example/download/htm/AC20389/" + APPLI_NAME + ".htm";
                }
            }

            // The account servers are on WEB_SERVER.
            BRIRILIN_ACOUNT_SERVER = WEB_SERVER + "/web/";
            NUMB_SERVER = WEB_SERVER + "/ncmb/";
        }

        /// <summary>
        /// One-element cache, null until the first call computes it. The result is true only when
        /// the first "SH" in the Platform property comes after its first character: "XSH1" gives
        /// true, "SH1" gives false. APPLITYPE_DOCOMO always gives false.
        /// </summary>
        private static bool[] checkVRAM_result = null;
        public static bool CheckVRAM()
        {
            if (checkVRAM_result == null)
            {
                checkVRAM_result = new bool[1];
                if (APPLI_TYPE == APPLITYPE_DOCOMO)
                {
                    checkVRAM_result[0] = false;
                }
                else
                {
                    string platform = JSystem.GetProperty("Platform");
                    int p = platform.IndexOf("SH");
                    checkVRAM_result[0] = (p != -1 && p > 0);
                }
            }
            return checkVRAM_result[0];
        }
        
        /// <summary>
        /// A null property value is not cached, so the next call reads it again.
        /// </summary>
        static string platform_ = null;
        public static string GetPlatform()
        {
            if (platform_ == null)
            {
                platform_ = IApplication.GetProperty("microedition.platform");
            }
            return platform_;
        }

        /// <summary>
        /// Maps .gif to .png, and .mld to .spf for APPLITYPE_SOFTBANK or to .ogg for
        /// APPLITYPE_ANDROID and APPLITYPE_IPHONE, so "bgm.mld" on Android becomes "bgm.ogg".
        /// APPLITYPE_DOCOMO names pass unchanged.
        /// </summary>
        public static string ConvertExtension(string file)
        {
            if (APPLI_TYPE == APPLITYPE_SOFTBANK)
            {
                file = StringUtil.Replace(file, ".gif", ".png");
                file = StringUtil.Replace(file, ".mld", ".spf");
            }
            if (APPLI_TYPE == APPLITYPE_ANDROID || APPLI_TYPE == APPLITYPE_IPHONE)
            {
                file = StringUtil.Replace(file, ".gif", ".png");
                file = StringUtil.Replace(file, ".mld", ".ogg");
            }
            return file;
        }
    }
}
