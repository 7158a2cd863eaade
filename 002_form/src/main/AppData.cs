/*
 * Holds the game's shared state and the numbering schemes the rest of the program indexes by. Most
 * members are integer constants grouped by prefix. They number resource slots, save-record
 * positions, bit flags, event and character ids, popup and effect record fields, and window sizes.
 * Next to each resource group sits a ResourceManager field, with the form references, game data
 * tables, drawing surfaces and reusable static buffers around them. The save groups use one letter
 * each (P, I, L, S, B) that matches the element type of their default array, and most groups end
 * with an _END constant equal to their count. AppData derives from SaveRecorder, and every static
 * field is shared by all instances.
 */
using System.Collections.Generic;
using System.Threading;
using data;
using form;
using game;
using game.multiplay;
using java.util;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Static and private, so the one reference is shared process-wide and can be read or
		/// replaced only from code inside AppData.
		/// </summary>
		private static AppData instance_;
		/// <summary>
		/// Static, so one Canvas reference is shared by every AppData instance; it is null until
		/// some AppData member assigns it.
		/// </summary>
		private static Canvas canvas_;
		
		/// <summary>
		/// A const is copied into every caller at compile time, so changing this number only takes
		/// effect in assemblies rebuilt against the new value.
		/// </summary>
		public const int APPLI_VERSION = 100;
		/// <summary>
		/// This is a value (30), while SYSSAVEI_REGIST_WAIT further down is a position (5) in the
		/// system save integers; the two are easy to confuse because of the shared wording.
		/// </summary>
		public const int REGIST_WAIT = 30;
		
		/// <summary>
		/// Instance reference fields start as null, so this and the other form fields must be
		/// assigned before any code dereferences them.
		/// </summary>
		public TitleForm frmTitle_;
		
		public GameForm frmGame_;
		
		public RaceForm frmRace_;
		
		/// <summary>
		/// Public static and mutable, so any code can change it and every reader sees the latest
		/// assignment; it starts at 0.
		/// </summary>
		public static int ConnectErrorState = 0;

		/// <summary>
		/// These platform flags are process-wide statics that start false and change only by direct
		/// assignment.
		/// </summary>
		public static bool isHW = false;
		public static bool isOPPO = false;
		public static bool isGZH = false;
		/// <summary>
		/// isADRemove and isVip are typed long rather than bool, so tests on them compare against 0
		/// rather than reading a flag.
		/// </summary>
		public static long isADRemove = 0;
	        public static long isVip = 0;  
        	public static long FXGMoney = 0;
	        public static int FXGReportpoint =0;

        	/// <summary>
        	/// FXGYHInt and FXGYHLong are a matching int and long pair, both starting at 0.
        	/// </summary>
        	public static int FXGYHInt = 0;
        	public static long FXGYHLong = 0;
        	
        	/// <summary>
        	/// Static flags that start at false and true respectively and change only through
        	/// direct assignment.
        	/// </summary>
        	public static bool isStartGameform=false;
        	
        	public static bool IsShowLoginBTN =true;
		/// <summary>
		/// The FCM fields share one process-wide state: two flags, a level, a limit of 120, the
		/// current month and day, and two long timestamps, all changed only by assignment.
		/// </summary>
		public static bool isNeedFCM = false;
	    public static bool isJJR = false;    
	    public static int FCMLV = 0;
	
	    /// <summary>
	    /// Starts at 120 but is not const, so code may lower or raise it at run time and every
	    /// reader sees the change.
	    /// </summary>
	    public static int FCMTimeLimitMax = 120;
	    public static int TodayM = 0;
	    public static int TodayD = 0;
	    public static long LastLimittime = 0;
	    public static long LastTimeForQuite = 0;
	    public static int FCMPlayGameState = 0;

		/// <summary>
		/// Eight form ids numbered 0 to 7 with no gaps, so a loop from FORMID_BOOT to FORMID_PRINT
		/// covers every one of them.
		/// </summary>
		public const int FORMID_BOOT = 0;
		public const int FORMID_TITLE = 1;
		public const int FORMID_ROOM = 2;
		public const int FORMID_RACE = 3;
		public const int FORMID_RANK = 4;
		public const int FORMID_SUB = 5;
		public const int FORMID_DEBUG = 6;
		public const int FORMID_PRINT = 7;

		/// <summary>
		/// RS_SYSTEM and RS_RESOURCE number two groups. The RSSYS_ values run 0 to 5 and the RSRES_
		/// values run 0 to 30, and neither group skips a number.
		/// </summary>
		public const int RS_SYSTEM = 0;
		public const int RS_RESOURCE = 1;
		/// <summary>
		/// The six RSSYS_ positions pair up: even values are the SYSSAVE variants and odd values
		/// the SAVE variants. Adding 2 moves from a primary to its backup and adding 4 moves to its
		/// mirror, e.g. RSSYS_SAVE 1 + 4 = RSSYS_SAVE_MIRROR 5.
		/// </summary>
		public const int RSSYS_SYSSAVE = 0;
		public const int RSSYS_SAVE = 1;
		public const int RSSYS_SYSSAVE_BACKUP = 2;
		public const int RSSYS_SAVE_BACKUP = 3;
		public const int RSSYS_SYSSAVE_MIRROR = 4;
		public const int RSSYS_SAVE_MIRROR = 5;
		/// <summary>
		/// RSRES_ values run from 0 to 30 with no gaps, so a table covering this group needs 31
		/// entries; the three CELEMONY entries are consecutive at 8, 9 and 10.
		/// </summary>
		public const int RSRES_XLS = 0;
		public const int RSRES_COM = 1;
		public const int RSRES_TITLE = 2;
		public const int RSRES_EVENT = 3;
		public const int RSRES_SOUND = 4;
		public const int RSRES_RESIDENT = 5;
		public const int RSRES_PRIZE = 6;
		public const int RSRES_CHIP = 7;
		public const int RSRES_CELEMONY0 = 8;
		public const int RSRES_CELEMONY1 = 9;
		public const int RSRES_CELEMONY2 = 10;
		public const int RSRES_RACE = 11;
		public const int RSRES_BODY = 12;
		public const int RSRES_HEAD = 13;
		public const int RSRES_ROOM = 14;
		public const int RSRES_CHART = 15;
		public const int RSRES_TCHIP = 16;
		public const int RSRES_ROAD = 17;
		public const int RSRES_CAPS = 18;
		public const int RSRES_PARTS = 19;
		public const int RSRES_OWNER_CAPS = 20;
		public const int RSRES_CONNECT = 21;
		public const int RSRES_FCHIP = 22;
		public const int RSRES_CUSTOMER = 23;
		public const int RSRES_LOTTERY = 24;
		public const int RSRES_DEVCAR = 25;
		public const int RSRES_SEASON = 26;
		public const int RSRES_LAMP = 27;
		public const int RSRES_SOCIETY = 28;
		public const int RSRES_BILLING = 29;
		public const int RSRES_SHARE = 30;
		/// <summary>
		/// Jagged, so each inner array can have its own length. readonly fixes only the outer
		/// reference: elements and inner arrays can still be replaced at run time.
		/// </summary>
		public static readonly string[][] RSFILENAMESS;

		/// <summary>
		/// RESCOM_ positions are not contiguous: no constant in this group uses 18, 20, 27 to 29,
		/// 36, 37, 115 or 169, and the highest value is 192. A loop over a plain range would land
		/// on unnamed values.
		/// </summary>
		public const int RESCOM_FINGER_L = 0;
		public const int RESCOM_FINGER_R = 1;
		public const int RESCOM_WNDCORNER = 2;
		public const int RESCOM_FUKITAIL = 3;
		public const int RESCOM_PUSH = 4;
		public const int RESCOM_BARW = 5;
		public const int RESCOM_TITLEBAR = 6;
		public const int RESCOM_RANK_ARW = 7;
		public const int RESCOM_ICON = 8;
		public const int RESCOM_NEWS = 9;
		public const int RESCOM_NOTICE = 10;
		public const int RESCOM_MINI_ARW = 11;
		public const int RESCOM_MENU = 12;
		public const int RESCOM_CURSOR = 13;
		public const int RESCOM_FINGER_D = 14;
		public const int RESCOM_SEASON = 15;
		public const int RESCOM_NEW = 16;
		public const int RESCOM_SCROLL_ARROW = 17;
		/// <summary>
		/// The number in each NUM name is part of the name, not the value: RESCOM_NUM2 is 19 and
		/// RESCOM_NUM9 is 21, so never derive one from the other.
		/// </summary>
		public const int RESCOM_NUM2 = 19;
		public const int RESCOM_NUM9 = 21;
		public const int RESCOM_NUM10 = 22;
		public const int RESCOM_NUM11 = 23;
		public const int RESCOM_NUM18 = 24;
		public const int RESCOM_NUM19 = 25;
		public const int RESCOM_NUM20 = 26;
		public const int RESCOM_FUKIDASHI = 30;
		public const int RESCOM_FUKIDASHI_BASE = 31;
		public const int RESCOM_CIRCUIT_ICON = 32;
		public const int RESCOM_FIRE = 33;
		public const int RESCOM_RANK = 34;
		public const int RESCOM_NUM3 = 35;
		public const int RESCOM_ABC = 38;
		public const int RESCOM_STAR = 39;
		public const int RESCOM_TROPHY = 40;
		public const int RESCOM_NUM7 = 41;
		public const int RESCOM_NUM8 = 42;
		public const int RESCOM_COMPATI = 43;
		public const int RESCOM_NUM12 = 44;
		public const int RESCOM_RESEARCH_DATA = 45;
		public const int RESCOM_DURABLE_GAUGE = 46;
		public const int RESCOM_BLACKSMOKE = 47;
		public const int RESCOM_FULL = 48;
		public const int RESCOM_HANDLE = 49;
		public const int RESCOM_LEVEL = 50;
		public const int RESCOM_UP_DOWN = 51;
		public const int RESCOM_GET = 52;
		public const int RESCOM_SURPRISE = 53;
		public const int RESCOM_BOMB = 54;
		public const int RESCOM_BOMBMAN = 55;
		public const int RESCOM_LEVELUP = 56;
		public const int RESCOM_NUM24 = 57;
		/// <summary>
		/// Despite its name, RESCOM_MAX is an ordinary position (58) between 57 and 59, not the
		/// size or upper bound of the RESCOM_ group, which goes on up to 192.
		/// </summary>
		public const int RESCOM_MAX = 58;
		public const int RESCOM_NUM27 = 59;
		public const int RESCOM_NUM17 = 60;
		public const int RESCOM_AURA = 61;
		public const int RESCOM_NUM21 = 62;
		public const int RESCOM_NUM30 = 63;
		public const int RESCOM_BEST = 64;
		public const int RESCOM_EXP_GAUGE = 65;
		public const int RESCOM_PUB_GAUGE = 66;
		public const int RESCOM_CAR_GAUGE = 67;
		public const int RESCOM_SAVELOAD = 68;
		public const int RESCOM_PARTS_BG = 69;
		public const int RESCOM_PARTS_SHADOW = 70;
		public const int RESCOM_GAUGE = 71;
		public const int RESCOM_NUM_WEIGHT1 = 72;
		public const int RESCOM_NUM_WEIGHT2 = 73;
		public const int RESCOM_PAYLOAD_BG = 74;
		public const int RESCOM_PAYLOAD_GAUGE_BG = 75;
		public const int RESCOM_PAYLOAD_GAUGE = 76;
		public const int RESCOM_UP = 77;
		public const int RESCOM_CHECK = 78;
		public const int RESCOM_EXP = 79;
		public const int RESCOM_NUM_LEVEL = 80;
		public const int RESCOM_ICON_LEVEL = 81;
		public const int RESCOM_NUM_ICON_LEVEL = 82;
		public const int RESCOM_ITEM_USE_SUCCESS = 83;
		public const int RESCOM_ITEM_USE_FAILURE = 84;
		public const int RESCOM_FIREWORKS00 = 85;
		public const int RESCOM_CHARGE_B00 = 86;
		public const int RESCOM_CHARGE_G00 = 87;
		public const int RESCOM_CHARGE_P00 = 88;
		public const int RESCOM_CHARGE_R00 = 89;
		public const int RESCOM_NUM_RANK = 90;
		public const int RESCOM_MEDAL = 91;
		public const int RESCOM_NUM_MEDAL = 92;
		public const int RESCOM_GOLD = 93;
		public const int RESCOM_CLOCK = 94;
		public const int RESCOM_NUM_STORE_B = 95;
		public const int RESCOM_NUM_STORE_R = 96;
		public const int RESCOM_ICON_BG = 97;
		public const int RESCOM_BUILD_UI = 98;
		public const int RESCOM_KITBOX = 99;
		public const int RESCOM_RANK2 = 100;
		public const int RESCOM_MIGRATION = 101;
		public const int RESCOM_NUM_FUEL = 102;
		public const int RESCOM_NUM_GEAR = 103;
		public const int RESCOM_NUM_HP = 104;
		public const int RESCOM_NUM_SPEED = 105;
		public const int RESCOM_NITORPUS_BG = 106;
		public const int RESCOM_NITORPUS_GAUGE = 107;
		public const int RESCOM_SMOKE2 = 108;
		public const int RESCOM_STAR_BASE = 109;
		public const int RESCOM_QUALITY_STAR = 110;
		public const int RESCOM_CATE_BACK = 111;
		public const int RESCOM_CATE_CURSOR = 112;
		public const int RESCOM_TOUCH_GUIDE = 113;
		public const int RESCOM_DURA_CIRCLE = 114;
		public const int RESCOM_POWUP = 116;
		public const int RESCOM_PRESENT_BOX = 117;
		public const int RESCOM_NUM_BLUE = 118;
		public const int RESCOM_NUM_SLOT = 119;
		public const int RESCOM_NUM_CHARGE = 120;
		public const int RESCOM_NUM_INV = 121;
		public const int RESCOM_NUM_LEVEL_MINI = 122;
		public const int RESCOM_SIDE_FUKIDASHI = 123;
		public const int RESCOM_SKILL_STR = 124;
		public const int RESCOM_NUM_MONEY = 125;
		public const int RESCOM_MONEY = 126;
		public const int RESCOM_NUM4 = 127;
		public const int RESCOM_NUM_TIME = 128;
		public const int RESCOM_SCROLL_UI = 129;
		public const int RESCOM_ENERGY_GAUGE = 130;
		public const int RESCOM_ROAD_ICON = 131;
		public const int RESCOM_ROAD_UP_DOWN = 132;
		public const int RESCOM_PARTS_GRADE = 133;
		public const int RESCOM_ICON_WEATHER = 134;
		public const int RESCOM_LEAGUE_SCORE = 135;
		public const int RESCOM_NUM_LEAGUE_SCORE = 136;
		public const int RESCOM_SAVE = 137;
		public const int RESCOM_NUM33 = 138;
		public const int RESCOM_NUM_POINT = 139;
		public const int RESCOM_NUM_CC = 140;
		public const int RESCOM_SWIPE_SCROLL = 141;
		public const int RESCOM_NUM_HEAD = 142;
		public const int RESCOM_SWIPEBOX_CAR = 143;
		public const int RESCOM_NUM10B = 144;
		public const int RESCOM_ICON_LICENSE = 145;
		public const int RESCOM_CASKET = 146;
		public const int RESCOM_MINI_CASKET = 147;
		public const int RESCOM_MINIMAX = 148;
		public const int RESCOM_CARPENTER_BUSY = 149;
		public const int RESCOM_USE = 150;
		public const int RESCOM_NUM11W = 151;
		public const int RESCOM_KERS_BAR = 152;
		public const int RESCOM_ENELGY_GAUGE2 = 153;
		public const int RESCOM_TRAINING_GAUGE = 154;
		public const int RESCOM_NUM_LEAGUE_SCORE_R = 155;
		public const int RESCOM_NUM_LEAGUE_SCORE_Y = 156;
		public const int RESCOM_NUM_WINPER_R = 157;
		public const int RESCOM_NUM_WINPER_B = 158;
		public const int RESCOM_NUM_WINPER_W = 159;
		public const int RESCOM_CONDITION = 160;
		public const int RESCOM_HEART = 161;
		public const int RESCOM_PARTS_FEATURE = 162;
		public const int RESCOM_TEAM_RANK = 163;
		public const int RESCOM_FUEL_BAR = 164;
		public const int RESCOM_RANK_GAUGE = 165;
		public const int RESCOM_FUEL_BOX = 166;
		public const int RESCOM_PLUS_BTN = 167;
		public const int RESCOM_AUB = 168;
		public const int RESCOM_FLAG = 170;
		public const int RESCOM_NUM_HEART = 171;
		public const int RESCOM_NUM_EXP = 172;
		public const int RESCOM_NUM_EXP_L = 173;
		public const int RESCOM_NUM_AUB_BLUE = 174;
		public const int RESCOM_NUM_AUB_GREEN = 175;
		public const int RESCOM_NUM_AUB_PINK = 176;
		public const int RESCOM_WAPPEN = 177;
		public const int RESCOM_PARTS_GRADE_NUM = 178;
		public const int RESCOM_NUM_EXP_DB = 179;
		public const int RESCOM_ENTRY_BUTTONS = 180;
		public const int RESCOM_PLUS_MINUS = 181;
		public const int RESCOM_BRIRILIN_WALK = 182;
		public const int RESCOM_KEY = 183;
		public const int RESCOM_NITROUS_BUTTON = 184;
		public const int RESCOM_BOARD = 185;
		public const int RESCOM_NUM_HOUR = 186;
		public const int RESCOM_SHARE_BUTTON = 187;
		public const int RESCOM_FAME_MARK = 188;
		public const int RESCOM_P_MEDAL = 189;
		public const int RESCOM_P_MEDAL_GET = 190;
		public const int RESCOM_G_MEDAL = 191;
		public const int RESCOM_G_MEDAL_GET = 192;
		/// <summary>
		/// Public and null until assigned, like every ResourceManager field here; the RESCOM_
		/// constants above are plain ints and do not check that it is loaded.
		/// </summary>
		public ResourceManager resCom_;

		/// <summary>
		/// Two cursor states, 0 and 1.
		/// </summary>
		public const int CURSOR_NORMAL = 0;
		public const int CURSOR_NO = 1;

		/// <summary>
		/// ICON_ values are sparse: 0 to 5, then 18, 20, 21, 62, 64, 170 and 171. Nothing here ties
		/// them to a contiguous range.
		/// </summary>
		public const int ICON_ENTRY = 0;
		public const int ICON_MEMBER = 1;
		public const int ICON_MACHINE = 2;
		public const int ICON_LAB = 3;
		public const int ICON_INFO = 4;
		public const int ICON_SYSTEM = 5;
		public const int ICON_PARTS_SLOT = 18;
		public const int ICON_CAR = 20;
		public const int ICON_TUNE = 21;
		public const int ICON_EXP = 62;
		public const int ICON_KIT = 64;
		public const int ICON_COOK = 170;
		public const int ICON_SOUND = 171;

		/// <summary>
		/// Two independent strings, null until assigned, one for the game side and one for the race
		/// side.
		/// </summary>
		public string atlasHintGame_;
		public string atlasHintRace_;

		/// <summary>
		/// Three consecutive positions, 0 to 2, declared next to resConnect_.
		/// </summary>
		public const int RESCONNECT_BG = 0;
		public const int RESCONNECT_PLANE = 1;
		public const int RESCONNECT_FONT = 2;
		public ResourceManager resConnect_;

		/// <summary>
		/// RESTITLE_ runs 0 to 17 but skips 14, so RESTITLE_SWIPEBOX_HEAD is 15 rather than 14.
		/// </summary>
		public const int RESTITLE_BG = 0;
		public const int RESTITLE_BG_FRONT = 1;
		public const int RESTITLE_LOGO = 2;
		public const int RESTITLE_KAIROVISION = 3;
		public const int RESTITLE_TAPTOSTART = 4;
		public const int RESTITLE_PROGRESSBAR = 5;
		public const int RESTITLE_ICON_DETATRANSFER = 6;
		public const int RESTITLE_ICON_FRIEND = 7;
		public const int RESTITLE_CAR = 8;
		public const int RESTITLE_RQ = 9;
		public const int RESTITLE_NEWGAME_BG = 10;
		public const int RESTITLE_BUTTON_TEAMNAME = 11;
		public const int RESTITLE_BUTTON_HEAD = 12;
		public const int RESTITLE_BUTTON_COLOR = 13;
		public const int RESTITLE_SWIPEBOX_HEAD = 15;
		public const int RESTITLE_ICON_BACKUP = 16;
		public const int RESTITLE_TITLECHARA = 17;
		public ResourceManager resTitle_;

		/// <summary>
		/// Three consecutive positions, 0 to 2, declared next to resShare_.
		/// </summary>
		public const int RESSHARE_PHOTO = 0;
		public const int RESSHARE_NUM_CAR = 1;
		public const int RESSHARE_NUM_RANKING = 2;
		public ResourceManager resShare_;

		/// <summary>
		/// Seven consecutive positions, 0 to 6, declared next to resSociety_.
		/// </summary>
		public const int RESSOCIETY_NATIONAL_ROOM = 0;
		public const int RESSOCIETY_WORLD_ROOM = 1;
		public const int RESSOCIETY_NATIONAL_DESK = 2;
		public const int RESSOCIETY_WORLD_DESK = 3;
		public const int RESSOCIETY_LICENSE = 4;
		public const int RESSOCIETY_GET = 5;
		public const int RESSOCIETY_CHARAS = 6;
		public ResourceManager resSociety_;

		/// <summary>
		/// RESBODY_ runs from 0 to 75 without a gap, 76 values. The prefixes inside the names (W_,
		/// O_, C_, A_) are part of the names only and are not encoded in the numbers.
		/// </summary>
		public const int RESBODY_BUSTUP = 0;
		public const int RESBODY_STAND_L = 1;
		public const int RESBODY_DRIVE = 2;
		public const int RESBODY_HAPPY = 3;
		public const int RESBODY_SAD = 4;
		public const int RESBODY_APPEALS = 5;
		public const int RESBODY_W_UP = 6;
		public const int RESBODY_W_RIGHT = 7;
		public const int RESBODY_W_DOWN = 8;
		public const int RESBODY_W_LEFT = 9;
		public const int RESBODY_W_HAPPY = 10;
		public const int RESBODY_W_SAD = 11;
		public const int RESBODY_W_STAND_L = 12;
		public const int RESBODY_W_HOLD = 13;
		public const int RESBODY_W_TUNE = 14;
		public const int RESBODY_W_DEVHAPPY = 15;
		public const int RESBODY_W_BUSTUP = 16;
		public const int RESBODY_W_RESEARCH = 17;
		public const int RESBODY_TRAINING = 18;
		public const int RESBODY_STUDY = 19;
		public const int RESBODY_ARBEIT = 20;
		public const int RESBODY_DANCE = 21;
		public const int RESBODY_W_HEAD = 22;
		public const int RESBODY_CLAP = 23;
		public const int RESBODY_CLAP2 = 24;
		public const int RESBODY_DESK = 25;
		public const int RESBODY_O_STAND_L = 26;
		public const int RESBODY_O_STAND_R = 27;
		public const int RESBODY_O_HAPPY = 28;
		public const int RESBODY_O_SAD = 29;
		public const int RESBODY_C_STAND_U = 30;
		public const int RESBODY_C_STAND_R = 31;
		public const int RESBODY_C_STAND_D = 32;
		public const int RESBODY_C_STAND_L = 33;
		public const int RESBODY_C_WALK_U = 34;
		public const int RESBODY_C_WALK_R = 35;
		public const int RESBODY_C_WALK_D = 36;
		public const int RESBODY_C_WALK_L = 37;
		public const int RESBODY_WINDTUNNEL = 38;
		public const int RESBODY_LABO = 39;
		public const int RESBODY_W_ALOMA = 40;
		public const int RESBODY_W_STUDY = 41;
		public const int RESBODY_W_CHEER_M = 42;
		public const int RESBODY_W_CHEER_F = 43;
		public const int RESBODY_ARBEIT_HAPPY = 44;
		public const int RESBODY_ARBEIT_SAD = 45;
		public const int RESBODY_STUDY_HAPPY = 46;
		public const int RESBODY_STUDY_SAD = 47;
		public const int RESBODY_TRAINING_HAPPY = 48;
		public const int RESBODY_TRAINING_SAD = 49;
		public const int RESBODY_DANCE_HAPPY = 50;
		public const int RESBODY_DANCE_SAD = 51;
		public const int RESBODY_STAND_R = 52;
		public const int RESBODY_O_SKILL = 53;
		public const int RESBODY_O_BUSTUP = 54;
		public const int RESBODY_O_DRIVE = 55;
		public const int RESBODY_A_STAND_U = 56;
		public const int RESBODY_A_STAND_R = 57;
		public const int RESBODY_A_STAND_D = 58;
		public const int RESBODY_A_STAND_L = 59;
		public const int RESBODY_A_WALK_U = 60;
		public const int RESBODY_A_WALK_R = 61;
		public const int RESBODY_A_WALK_D = 62;
		public const int RESBODY_A_WALK_L = 63;
		public const int RESBODY_TRAINING_CYCRING = 64;
		public const int RESBODY_TRAINING_BOOTCAMP = 65;
		public const int RESBODY_TRAINING_SIRAHA = 66;
		public const int RESBODY_TRAINING_SAUNA = 67;
		public const int RESBODY_TRAINING_ROPE = 68;
		public const int RESBODY_TRAINING_RESTORE = 69;
		public const int RESBODY_TRAINING_PLANE = 70;
		public const int RESBODY_TRAINING_NASA = 71;
		public const int RESBODY_TRAINING_HIKING = 72;
		public const int RESBODY_TRAINING_YOGA = 73;
		public const int RESBODY_TRAINING_HIYOKO = 74;
		public const int RESBODY_TRAINING_MOON = 75;
		public ResourceManager resBody_;

		/// <summary>
		/// Six column positions, 0 to 5, declared beside the jagged BODY_PARAMS table. With a
		/// jagged int[][], each row can have a different length, so a row shorter than 6 would
		/// throw when read at BODYPARAM_HEADHEIGHT.
		/// </summary>
		public const int BODYPARAM_FIX = 0;
		public const int BODYPARAM_SPEED = 1;
		public const int BODYPARAM_DIRECT_BASE = 2;
		public const int BODYPARAM_HEIGHT = 3;
		public const int BODYPARAM_BODY = 4;
		public const int BODYPARAM_HEADHEIGHT = 5;
		public static readonly int[][] BODY_PARAMS;
		/// <summary>
		/// A separate int array from BODY_PARAMS, even though BODYPARAM_HEADHEIGHT names a column
		/// of that table.
		/// </summary>
		public int[] bodyHeadHeight_;
		/// <summary>
		/// resHead_ and resCaps_ have no position group declared beside them, unlike most
		/// ResourceManager fields here.
		/// </summary>
		public ResourceManager resHead_;
		public ResourceManager resCaps_;

		/// <summary>
		/// A single position, 0, declared next to resOwnerCaps_.
		/// </summary>
		public const int RESOWNERCAP_CAP = 0;
		public ResourceManager resOwnerCaps_;

		/// <summary>
		/// RESCEREMONY_ is spelled differently from RSRES_CELEMONY0 to 2 above, so a text search
		/// for one spelling misses the other.
		/// </summary>
		public const int RESCEREMONY_BG = 0;
		public const int RESCEREMONY_AUDIENCE1 = 1;
		public const int RESCEREMONY_AUDIENCE2 = 2;
		public const int RESCEREMONY_END = 3;
		public ResourceManager resCeremony_;

		/// <summary>
		/// Three positions, 0 to 2, declared next to resResident_.
		/// </summary>
		public const int RESRESIDENT_TALK = 0;
		public const int RESRESIDENT_BUSTUP = 1;
		public const int RESRESIDENT_TALK_R = 2;
		public ResourceManager resResident_;

		/// <summary>
		/// RESRACE_ starts at 1, so no constant here uses 0. It also skips 29 to 31 and 33, and the
		/// highest value is 83.
		/// </summary>
		public const int RESRACE_SIGNAL = 1;
		public const int RESRACE_SPEED_METER = 2;
		public const int RESRACE_INFOBAR = 3;
		public const int RESRACE_DRIVER_BOX = 4;
		public const int RESRACE_DUST = 5;
		public const int RESRACE_DESTRUCT_RUN = 6;
		public const int RESRACE_RANKING_BG = 7;
		public const int RESRACE_RANKING_NUM = 8;
		public const int RESRACE_FLAGMAN = 9;
		public const int RESRACE_BOOST = 10;
		public const int RESRACE_RANK_BAR = 11;
		public const int RESRACE_RANK_TITLE = 12;
		public const int RESRACE_CIRCUIT_NAME = 13;
		public const int RESRACE_ARW = 14;
		public const int RESRACE_RAP = 15;
		public const int RESRACE_MARK = 16;
		public const int RESRACE_DURABLE_GAUGE = 17;
		public const int RESRACE_CHANGE_ARW = 18;
		public const int RESRACE_SMOKE = 19;
		public const int RESRACE_AURA_BUTTON = 20;
		public const int RESRACE_GROUPNUMBER = 21;
		public const int RESRACE_BOOST2 = 22;
		public const int RESRACE_DASHBOARD = 23;
		public const int RESRACE_HP_BAR = 24;
		public const int RESRACE_KMH = 25;
		public const int RESRACE_MENU_BAR = 26;
		public const int RESRACE_MENU_ICON = 27;
		public const int RESRACE_PANEL_BUTTON = 28;
		public const int RESRACE_LIGHT = 32;
		public const int RESRACE_SLOT = 34;
		public const int RESRACE_SLOT_SHADOW = 35;
		public const int RESRACE_SMOKE2 = 36;
		public const int RESRACE_DRIFT_SMOKE = 37;
		public const int RESRACE_DRIFT_SMOKE_U = 38;
		public const int RESRACE_NITRO_BOOST = 39;
		public const int RESRACE_NITRO_BOOST_U = 40;
		public const int RESRACE_AUB = 41;
		public const int RESRACE_EFFECT_ORB01 = 42;
		public const int RESRACE_EFFECT_ORB02 = 43;
		public const int RESRACE_EFFECT_JET = 44;
		public const int RESRACE_EFFECT_WATER = 45;
		public const int RESRACE_EFFECT_MAGMA = 46;
		public const int RESRACE_RAIN = 47;
		public const int RESRACE_EFFECT_OFFROAD = 48;
		public const int RESRACE_EFFECT_ICEROAD = 49;
		public const int RESRACE_BLIZZARD = 50;
		public const int RESRACE_RIPPLE = 51;
		public const int RESRACE_EFFECT_SNOW = 52;
		public const int RESRACE_EFFECT_SAND = 53;
		public const int RESRACE_EFFECT_RANCH = 54;
		public const int RESRACE_EFFECT_OFFROAD2 = 55;
		public const int RESRACE_MAGMABUBBLE = 56;
		public const int RESRACE_LIGHTSIGNBOARD = 57;
		public const int RESRACE_HEADLIGHT = 58;
		public const int RESRACE_PATLIGHT_PATCAR = 59;
		public const int RESRACE_PATLIGHT_RELIEF = 60;
		public const int RESRACE_CIRCLE_BUTTON = 61;
		public const int RESRACE_RACE_ANALYZE = 62;
		public const int RESRACE_EFFECT_SLIPSTREAM = 63;
		public const int RESRACE_SETUP_AURA = 64;
		public const int RESRACE_DRONE = 65;
		public const int RESRACE_BRAKE_ICON = 66;
		public const int RESRACE_AURA_ICON = 67;
		public const int RESRACE_BUTTON_STR = 68;
		public const int RESRACE_DASHBOARD_RANK = 69;
		public const int RESRACE_VS_BAR = 70;
		public const int RESRACE_RESTART_CLOUD = 71;
		public const int RESRACE_RESTART_CHARA = 72;
		public const int RESRACE_ATTENTION_GAUGE = 73;
		public const int RESRACE_DASHBOARD_EXP = 74;
		public const int RESRACE_EFFECT_DOWNFORCE = 75;
		public const int RESRACE_COW = 76;
		public const int RESRACE_CAR53_EFFECT = 77;
		public const int RESRACE_PATLIGHT_SAFETY = 78;
		public const int RESRACE_SL_SMOKE = 79;
		public const int RESRACE_HIT_NORMAL = 80;
		public const int RESRACE_CANNON = 81;
		public const int RESRACE_SHOT_CANNON = 82;
		public const int RESRACE_LOCUS_SMOKE = 83;
		public ResourceManager resRace_;

		/// <summary>
		/// RESGAME_ runs 0 to 155 but skips 37, 76 and 86. A second block at 181 to 188 follows the
		/// resGame_ field, and 156 to 180 carry no name in this group.
		/// </summary>
		public const int RESGAME_BOTTOM_BAR = 0;
		public const int RESGAME_CALENDER = 1;
		public const int RESGAME_CHECKER = 2;
		public const int RESGAME_RACE_NOTICE = 3;
		public const int RESGAME_TOP_BAR = 4;
		public const int RESGAME_WATCH = 5;
		public const int RESGAME_BAR = 6;
		public const int RESGAME_HUMANS = 7;
		public const int RESGAME_GOLD = 8;
		public const int RESGAME_BUSINESS = 9;
		public const int RESGAME_RESEARCH = 10;
		public const int RESGAME_VIEW = 11;
		public const int RESGAME_PARTS_ICON = 12;
		public const int RESGAME_PARTS_STR = 13;
		public const int RESGAME_LEVEL = 14;
		public const int RESGAME_HELMET = 15;
		public const int RESGAME_RESEARCH_BG = 16;
		public const int RESGAME_PITBOEARD = 17;
		public const int RESGAME_DRIVE = 18;
		public const int RESGAME_CHAIR = 19;
		public const int RESGAME_STAND = 20;
		public const int RESGAME_CHASSIS = 21;
		public const int RESGAME_COURSE_LEVEL = 22;
		public const int RESGAME_TUNE_GAUGE = 23;
		public const int RESGAME_GROUP_WND = 24;
		public const int RESGAME_GROUP_CURSOR = 25;
		public const int RESGAME_DRIVER_INFO = 26;
		public const int RESGAME_MECHANIC_INFO = 27;
		public const int RESGAME_POINT = 28;
		public const int RESGAME_RECAQUEEN_PLA = 29;
		public const int RESGAME_GROUPNUMBER = 30;
		public const int RESGAME_DATA_BG = 31;
		public const int RESGAME_REPAIR = 32;
		public const int RESGAME_MENUPRGBAR = 33;
		public const int RESGAME_CARINFO = 34;
		public const int RESGAME_WORKSTR = 35;
		public const int RESGAME_GP_ENTRY = 36;
		public const int RESGAME_BUTTON = 38;
		public const int RESGAME_COMPOSE_BALL = 39;
		public const int RESGAME_DAISEIKOU = 40;
		public const int RESGAME_OWNER_DESK = 41;
		public const int RESGAME_BG = 42;
		public const int RESGAME_FUEL_GAUGE = 43;
		public const int RESGAME_NITRO_GAUGE = 44;
		public const int RESGAME_CROP_FUEL = 45;
		public const int RESGAME_CROP_NITRO = 46;
		public const int RESGAME_FUEL = 47;
		public const int RESGAME_NITRO = 48;
		public const int RESGAME_RANK_GUAGE = 49;
		public const int RESGAME_RANK_BOX = 50;
		public const int RESGAME_BUILD_ENABLE = 51;
		public const int RESGAME_SELECT = 52;
		public const int RESGAME_RANGE = 53;
		public const int RESGAME_DESTRUCT = 54;
		public const int RESGAME_DESTRUCT_RUN = 55;
		public const int RESGAME_TOUCH_SCR_BAR = 56;
		public const int RESGAME_TOUCH_SCR_ARROW = 57;
		public const int RESGAME_TOUCH_ARRAW = 58;
		public const int RESGAME_INFOBAR = 59;
		public const int RESGAME_INFOBAR_ICON = 60;
		public const int RESGAME_CONSTRUCT_CHIP00 = 61;
		public const int RESGAME_CONSTRUCT_CHIP01 = 62;
		public const int RESGAME_CONSTRUCT_CHIP02 = 63;
		public const int RESGAME_CONSTRUCT_CHIP03 = 64;
		public const int RESGAME_CONSTRUCT_CRANE = 65;
		public const int RESGAME_CONSTRUCT_WORKER = 66;
		public const int RESGAME_CONSTRUCT_WORKER_FIN = 67;
		public const int RESGAME_GARBAGE_CAN = 68;
		public const int RESGAME_CROP_DATA = 69;
		public const int RESGAME_CHANGE = 70;
		public const int RESGAME_BTMBAR = 71;
		public const int RESGAME_UNDERBAR_BUTTON = 72;
		public const int RESGAME_UNDERBAR = 73;
		public const int RESGAME_RANK_STR = 74;
		public const int RESGAME_FUEL_WINDOW = 75;
		public const int RESGAME_SHOPPANEL = 77;
		public const int RESGAME_SHOPPANEL_BUTTON = 78;
		public const int RESGAME_SHOPPANEL_STR = 79;
		public const int RESGAME_SELL = 80;
		public const int RESGAME_SETTLED = 81;
		public const int RESGAME_POPUP_ICON = 82;
		public const int RESGAME_CONFETTI = 83;
		public const int RESGAME_GARAGE_MENU = 84;
		public const int RESGAME_GARAGE_MENU_ICON = 85;
		public const int RESGAME_PARTS_BOX_MARK = 87;
		public const int RESGAME_SLOT_ARROW = 88;
		public const int RESGAME_TECHNOLOGY_BAR_BG = 89;
		public const int RESGAME_TECHNOLOGY_BAR = 90;
		public const int RESGAME_WORK_WND = 91;
		public const int RESGAME_TRANSPORTER = 92;
		public const int RESGAME_NITRO_CHARGE_TANK = 93;
		public const int RESGAME_NITRO_CHARGE_GAUGE = 94;
		public const int RESGAME_NITRO_CHARGE_FUKI = 95;
		public const int RESGAME_LABO_ANTENNA = 96;
		public const int RESGAME_GROUPMAT = 97;
		public const int RESGAME_CROP_MONEY = 98;
		public const int RESGAME_TIMEBAR = 99;
		public const int RESGAME_ENERGY_FUKI = 100;
		public const int RESGAME_FULL = 101;
		public const int RESGAME_LABO_EFFECT = 102;
		public const int RESGAME_LOTITEM_GET = 103;
		public const int RESGAME_SPONSOR_TV = 104;
		public const int RESGAME_MATCHRACE_SCORE_BAR = 105;
		public const int RESGAME_UNDERBAR_STR = 106;
		public const int RESGAME_FACTORY_STAND = 107;
		public const int RESGAME_HEAL = 108;
		public const int RESGAME_CARPENTER_WALK = 109;
		public const int RESGAME_CARPENTER_RUN = 110;
		public const int RESGAME_HAPPY_MINAKO = 111;
		public const int RESGAME_UNDERBAR_LIGHT = 112;
		public const int RESGAME_EFFECT_EVOLUTION = 113;
		public const int RESGAME_WORK_MARK = 114;
		public const int RESGAME_VS_CIRCLE = 115;
		public const int RESGAME_VS_WINDOW = 116;
		public const int RESGAME_VS_PRIZE = 117;
		public const int RESGAME_GROUP_WORK = 118;
		public const int RESGAME_VS_SEARCH = 119;
		public const int RESGAME_TIME_GAUGE = 120;
		public const int RESGAME_FAN_GAUGE = 121;
		public const int RESGAME_AUB = 122;
		public const int RESGAME_SKILL_GAUGE = 123;
		public const int RESGAME_BANANA_BAR = 124;
		public const int RESGAME_TECHNOLOGY_BASE = 125;
		public const int RESGAME_MINAKO_CLAP = 126;
		public const int RESGAME_SPONSOR_PRIZE = 127;
		public const int RESGAME_CHAT = 128;
		public const int RESGAME_ENERGY_BG = 129;
		public const int RESGAME_PARAM_UP_DOWN = 130;
		public const int RESGAME_CROP_ICON = 131;
		public const int RESGAME_LOTITEM_BANNER = 132;
		public const int RESGAME_LOTITEM_BUTTON = 133;
		public const int RESGAME_LOTITEM_CAPTION = 134;
		public const int RESGAME_LOTITEM_GRADATION = 135;
		public const int RESGAME_LOTITEM_NEW = 136;
		public const int RESGAME_LOTITEM_TYPE = 137;
		public const int RESGAME_LOTITEM_WINDOW = 138;
		public const int RESGAME_RARE = 139;
		public const int RESGAME_MINAKO_HORAGAI = 140;
		public const int RESGAME_SILO_GAUGE = 141;
		public const int RESGAME_HEN = 142;
		public const int RESGAME_CROP_FUKI = 143;
		public const int RESGAME_GRAIN = 144;
		public const int RESGAME_RIREKI = 145;
		/// <summary>
		/// Spelled RESTAME rather than RESGAME, but its value 146 sits inside the RESGAME_ sequence
		/// between 145 and 147, so a search on the RESGAME_ prefix misses it.
		/// </summary>
		public const int RESTAME_SAUNA_STEAM = 146;
		public const int RESGAME_SPECIAL_LOT = 147;
		public const int RESGAME_LIMITED = 148;
		public const int RESGAME_SPECIAL_CASKET = 149;
		public const int RESGAME_SPECIAL_BAR = 150;
		public const int RESGAME_BUILL14_EFFECT = 151;
		public const int RESGAME_FAME = 152;
		public const int RESGAME_KAIROMAIL = 153;
		public const int RESGAME_EFFECT_MOON = 154;
		public const int RESGAME_OWNER_STAND = 155;
		/// <summary>
		/// The resGame_ field sits between two runs of RESGAME_ values, so a loop bounded by
		/// RESGAME_OWNER_STAND (155) never reaches the values from 181 onward.
		/// </summary>
		public ResourceManager resGame_;
		/// <summary>
		/// These eight values, 181 to 188, continue the RESGAME_ group after a gap; nothing in this
		/// group is numbered 156 to 180.
		/// </summary>
		public const int RESGAME_ADDOFF_BANN = 181;
		public const int RESGAME_VIP_BANNER = 182;
		public const int RESGAME_ZHOUBIAN_BANN = 183;
		public const int RESGAME_WEIXIN_BANN = 184;
		public const int RESGAME_VIP_ICON = 185;
		public const int RESGAME_VIPGET_ICON = 186;
		public const int RESGAME_ACTIVITY = 187;
		public const int RESGAME_NoADOFF = 188;

		/// <summary>
		/// Three consecutive values, 0 to 2.
		/// </summary>
		public const int INFOBARICON_GARBAGE = 0;
		public const int INFOBARICON_GARAGE = 1;
		public const int INFOBARICON_STORE = 2;

		/// <summary>
		/// RESLOT_ spans 0 to 27 with gaps at 1, 2, 7, 8, 10, 12 and 17, so it is not a dense
		/// range.
		/// </summary>
		public const int RESLOT_BG = 0;
		public const int RESLOT_EFFECT_NEW = 3;
		public const int RESLOT_EFFECT_NORMAL = 4;
		public const int RESLOT_GOLD_EFFECT1 = 5;
		public const int RESLOT_GOLD_EFFECT2 = 6;
		public const int RESLOT_SCISSORS = 9;
		public const int RESLOT_ITEMBOX_SHADOW = 11;
		public const int RESLOT_ROPE_LARGE = 13;
		public const int RESLOT_ITEMBOX = 14;
		public const int RESLOT_HOOK = 15;
		public const int RESLOT_KITBOX = 16;
		public const int RESLOT_STOP_BUTTON = 18;
		public const int RESLOT_STOP = 19;
		public const int RESLOT_SAMPLE_LIGHT = 20;
		public const int RESLOT_EXCLAMATION_MARK00 = 21;
		public const int RESLOT_LOTNUM_BG = 22;
		public const int RESLOT_LOTTYPE_BG = 23;
		public const int RESLOT_LOTTYPE = 24;
		public const int RESLOT_LOTNUM = 25;
		public const int RESLOT_FLASH = 26;
		public const int RESLOT_FREE_LOT = 27;
		public ResourceManager resLottery_;

		/// <summary>
		/// Seven consecutive positions, 0 to 6, declared next to resChart_.
		/// </summary>
		public const int RESCHART_CHART = 0;
		public const int RESCHART_LAYOUT = 1;
		public const int RESCHART_SELECT = 2;
		public const int RESCHART_TRANSPORT = 3;
		public const int RESCHART_POINT = 4;
		public const int RESCHART_FLAG = 5;
		public const int RESCHART_CHART_VIEW = 6;
		public ResourceManager resChart_;

		/// <summary>
		/// Eight consecutive positions, 0 to 7, declared next to resPrize_.
		/// </summary>
		public const int RESPRIZE_TV = 0;
		public const int RESPRIZE_CHAMPIONSHIP = 1;
		public const int RESPRIZE_SKY = 2;
		public const int RESPRIZE_CHECK = 3;
		public const int RESPRIZE_RACEQUEEN = 4;
		public const int RESPRIZE_CONFETTI = 5;
		public const int RESPRIZE_MINAKO = 6;
		public const int RESPRIZE_SCREEN = 7;
		public ResourceManager resPrize_;

		public ResourceManager resVehicle_;
		public const int RESVEHICLE_CAR = 0;
		/// <summary>
		/// Three-level jagged arrays: each level can have its own length, so a caller must check
		/// bounds at each level rather than assume a rectangular shape.
		/// </summary>
		public Image[][][] imgVehicle_;
		public Image[][][] imgDamagedVehicle_;

		/// <summary>
		/// A single position, 0, declared next to resParts_.
		/// </summary>
		public const int RESPARTS_PARTS = 0;
		public ResourceManager resParts_;

		/// <summary>
		/// Seven consecutive positions, 0 to 6, declared next to resDevCar_.
		/// </summary>
		public const int RESDEVCAR_LABO = 0;
		public const int RESDEVCAR_WINDTUNNEL = 1;
		public const int RESDEVCAR_TESTRUN = 2;
		public const int RESDEVCAR_DASH = 3;
		public const int RESDEVCAR_FLAME = 4;
		public const int RESDEVCAR_SMOKE = 5;
		public const int RESDEVCAR_ICON = 6;
		public ResourceManager resDevCar_;

		/// <summary>
		/// RESBILLING_ spans 0 to 10 and skips 4 and 7.
		/// </summary>
		public const int RESBILLING_OWNER_L = 0;
		public const int RESBILLING_OWNER_R = 1;
		public const int RESBILLING_TICKET = 2;
		public const int RESBILLING_TALK_ASSIST00R = 3;
		public const int RESBILLING_FOUNDATION = 5;
		public const int RESBILLING_JUMP_ASSIST00 = 6;
		public const int RESBILLING_GET = 8;
		public const int RESBILLING_EFFECT00 = 9;
		public const int RESBILLING_AD_OFF = 10;
		public ResourceManager resBilling_;

		/// <summary>
		/// RESSOUND_ starts at 1, so no constant in this group uses 0, and it runs to 78 without a
		/// gap. The SE entries follow a fixed offset: RESSOUND_SEnn equals nn + 15, so
		/// RESSOUND_SE10 is 25 and RESSOUND_SE29 is 44.
		/// </summary>
		public const int RESSOUND_MAIN1 = 1;
		public const int RESSOUND_MAIN2 = 2;
		public const int RESSOUND_RACE1 = 3;
		public const int RESSOUND_RACE2 = 4;
		public const int RESSOUND_HAPPY = 5;
		public const int RESSOUND_SAD = 6;
		public const int RESSOUND_CHARAN = 7;
		public const int RESSOUND_FANFARE00 = 8;
		public const int RESSOUND_FANFARE01 = 9;
		public const int RESSOUND_FANFARE02 = 10;
		public const int RESSOUND_SIGNAL1 = 11;
		public const int RESSOUND_SIGNAL2 = 12;
		public const int RESSOUND_CELEMONY = 13;
		public const int RESSOUND_ZAWAZAWA = 14;
		public const int RESSOUND_SE00 = 15;
		public const int RESSOUND_SE01 = 16;
		public const int RESSOUND_SE02 = 17;
		public const int RESSOUND_SE03 = 18;
		public const int RESSOUND_SE04 = 19;
		public const int RESSOUND_SE05 = 20;
		public const int RESSOUND_SE06 = 21;
		public const int RESSOUND_SE07 = 22;
		public const int RESSOUND_SE08 = 23;
		public const int RESSOUND_SE09 = 24;
		public const int RESSOUND_SE10 = 25;
		public const int RESSOUND_SE11 = 26;
		public const int RESSOUND_SE12 = 27;
		public const int RESSOUND_SE13 = 28;
		public const int RESSOUND_SE14 = 29;
		public const int RESSOUND_SE15 = 30;
		public const int RESSOUND_SE16 = 31;
		public const int RESSOUND_SE17 = 32;
		public const int RESSOUND_SE18 = 33;
		public const int RESSOUND_SE19 = 34;
		public const int RESSOUND_SE20 = 35;
		public const int RESSOUND_SE21 = 36;
		public const int RESSOUND_SE22 = 37;
		public const int RESSOUND_SE23 = 38;
		public const int RESSOUND_SE24 = 39;
		public const int RESSOUND_SE25 = 40;
		public const int RESSOUND_SE26 = 41;
		public const int RESSOUND_SE27 = 42;
		public const int RESSOUND_SE28 = 43;
		public const int RESSOUND_SE29 = 44;
		public const int RESSOUND_CHARGE = 45;
		public const int RESSOUND_SE_BATTLE1 = 46;
		public const int RESSOUND_SE_BATTLE2 = 47;
		public const int RESSOUND_WIN = 48;
		public const int RESSOUND_SETUP = 49;
		public const int RESSOUND_DESTRUCT = 50;
		public const int RESSOUND_PIKO = 51;
		public const int RESSOUND_KIN = 52;
		public const int RESSOUND_WORK = 53;
		public const int RESSOUND_HEAL = 54;
		public const int RESSOUND_PINGPONG = 55;
		public const int RESSOUND_POHU = 56;
		public const int RESSOUND_HINAWA = 57;
		public const int RESSOUND_JET = 58;
		public const int RESSOUND_MONEY_NYUUKIN = 59;
		public const int RESSOUND_MONEY_SHUKKIN = 60;
		public const int RESSOUND_MAIN3 = 61;
		public const int RESSOUND_RACE3 = 62;
		public const int RESSOUND_TITLE_MAE = 63;
		public const int RESSOUND_TITLE_USHIRO = 64;
		public const int RESSOUND_DRIFT = 65;
		public const int RESSOUND_COURSE_OUT_A = 66;
		public const int RESSOUND_COURSE_OUT_B = 67;
		public const int RESSOUND_ITEM_DATA = 68;
		public const int RESSOUND_ITEM_FUEL = 69;
		public const int RESSOUND_ITEM_GOLD = 70;
		public const int RESSOUND_ITEM_GUS = 71;
		public const int RESSOUND_RACE4 = 72;
		public const int RESSOUND_CONSTRUCTION = 73;
		public const int RESSOUND_PYUU = 74;
		public const int RESSOUND_BOMB = 75;
		public const int RESSOUND_CONST_B = 76;
		public const int RESSOUND_JET2 = 77;
		public const int RESSOUND_HORAGAI = 78;
		public ResourceManager resSound_;
		/// <summary>
		/// readonly fixes only the array reference; its elements can still be overwritten at run
		/// time.
		/// </summary>
		public static readonly int[] BGM;

		/// <summary>
		/// Forty-one consecutive ids, 0 to 40, with SOFT_NONE at 0; softLabels_ below is a string
		/// array declared next to them.
		/// </summary>
		public const int SOFT_NONE = 0;
		public const int SOFT_KETTEI = 1;
		public const int SOFT_SYURYOU = 2;
		public const int SOFT_MODORU = 3;
		public const int SOFT_HAI = 4;
		public const int SOFT_IIE = 5;
		public const int SOFT_KAKUNIN = 6;
		public const int SOFT_SAVE = 7;
		public const int SOFT_MENU = 8;
		public const int SOFT_MY = 9;
		public const int SOFT_HIGH_RANK = 10;
		public const int SOFT_SITE = 11;
		public const int SOFT_HOSOKU = 12;
		public const int SOFT_KAIZYO = 13;
		public const int SOFT_SYOUSAI = 14;
		public const int SOFT_HAZUSU = 15;
		public const int SOFT_KAIMEI = 16;
		public const int SOFT_CIRCUIT = 17;
		public const int SOFT_RETIRE = 18;
		public const int SOFT_SKIP = 19;
		public const int SOFT_AURA = 20;
		public const int SOFT_PASSWORD = 21;
		public const int SOFT_RENAME = 22;
		public const int SOFT_ABORT = 23;
		public const int SOFT_CANCEL = 24;
		public const int SOFT_CLOSE = 25;
		public const int SOFT_FEATURE = 26;
		public const int SOFT_RESET = 27;
		public const int SOFT_ROTATE = 28;
		public const int SOFT_RANKING = 29;
		public const int SOFT_KIRIKAE = 30;
		public const int SOFT_UPDATE = 31;
		public const int SOFT_HINT = 32;
		public const int SOFT_ITEM = 33;
		public const int SOFT_RACE = 34;
		public const int SOFT_AUB_EDIT = 35;
		public const int SOFT_REPLACE = 36;
		public const int SOFT_TEAM_INFO = 37;
		public const int SOFT_KIYAKU = 38;
		public const int SOFT_RESTORE = 39;
		public const int SOFT_UEHE = 40;
		public static readonly string[] softLabels_;

		/// <summary>
		/// SYSSAVEP_END is 0, so the system save has no Property slots. defSysSaveP_ still exists
		/// as a field, and code sized by this constant allocates nothing for that group.
		/// </summary>
		public const int SYSSAVEP_END = 0;
		public static readonly Property[] defSysSaveP_;
		/// <summary>
		/// System save integer positions 0 to 33 with no gap. Positions are written out explicitly,
		/// so deleting a name leaves the others where they are, while renumbering changes the
		/// position every reader and writer uses.
		/// </summary>
		public const int SYSSAVEI_VER = 0;
		public const int SYSSAVEI_FLAG = 1;
		public const int SYSSAVEI_SAVE_ONCE = 2;
		public const int SYSSAVEI_BGM_LEVEL = 3;
		public const int SYSSAVEI_SE_LEVEL = 4;
		public const int SYSSAVEI_REGIST_WAIT = 5;
		public const int SYSSAVEI_SAVE_DATE = 6;
		public const int SYSSAVEI_OPEN_HIGHSPEED = 7;
		public const int SYSSAVEI_TITLE_CAR = 8;
		public const int SYSSAVEI_TITLE_DRIVER = 9;
		public const int SYSSAVEI_TITLE_CARCOLOR = 10;
		public const int SYSSAVEI_TITLE_TEAMCOLOR = 11;
		public const int SYSSAVEI_SCREEN_ORIENTATION = 12;
		public const int SYSSAVEI_CURRENCY = 13;
		public const int SYSSAVEI_PADMODE = 14;
		public const int SYSSAVEI_TITLE_QUALITY = 15;
		public const int SYSSAVEI_DISP_SPEED = 16;
		public const int SYSSAVEI_RESTORATION_DATA = 17;
		public const int SYSSAVEI_VIBRATION = 18;
		public const int SYSSAVEI_MIGRATION_STATE = 19;
		public const int SYSSAVEI_OWNER_CAREER = 20;
		public const int SYSSAVEI_OWNER_CAR = 21;
		public const int SYSSAVEI_GET_ADOFF = 22;
		public const int SYSSAVEI_AGREE_KIYAKU = 23;
		public const int SYSSAVEI_GET_VIP = 24;
		public const int SYSSAVEI_JIFEN_SHOW_ONCE = 25;
		/// <summary>
		/// The 32 in the name is not the value: SYSSAVEI_ANALYTICS_32 is position 26.
		/// </summary>
		public const int SYSSAVEI_ANALYTICS_32 = 26;
		public const int SYSSAVEI_FORCE_MIGRATION = 27;
		public const int SYSSAVEI_TITLECHARA = 28;
		public const int SYSSAVEI_FCM_LastLogin = 29;
		public const int SYSSAVEI_FCM_PlayTime = 30;
		public const int SYSSAVEI_FCM_MouthMoney = 31;
		public const int SYSSAVEI_FCM_DayTime = 32;
		public const int SYSSAVEI_ISFIRSTLOGIN = 33;
		/// <summary>
		/// Equals the count of positions 0 to 33 before it, so it can serve as the length of
		/// defSysSaveI_ and of any array indexed by this group.
		/// </summary>
		public const int SYSSAVEI_END = 34;
		public static readonly int[] defSysSaveI_;
		/// <summary>
		/// System save long positions 0 to 6; SYSSAVEL_END (7) is their count, matching the long[]
		/// defSysSaveL_.
		/// </summary>
		public const int SYSSAVEL_PLAYSCORE = 0;
		public const int SYSSAVEL_NET_PLAYSCORE = 1;
		public const int SYSSAVEL_MONEY_HIGHSCORE = 2;
		public const int SYSSAVEL_MONEY_NET_HIGHSCORE = 3;
		public const int SYSSAVEL_DATATIMES_WAIT = 4;
		public const int SYSSAVEL_YZ_ID = 5;
		public const int SYSSAVEL_OSS_STEP_ID = 6;
		public const int SYSSAVEL_END = 7;
		public static readonly long[] defSysSaveL_;
		/// <summary>
		/// A bit value, not a position: it shares the number 1 with SYSSAVEI_FLAG, but one is a
		/// mask to AND against a stored int and the other is where that int is stored.
		/// </summary>
		public const int SYSSAVE_FLAG_RES_DOWNLOADED = 1;
		/// <summary>
		/// System save string positions 0 to 8; SYSSAVES_END (9) is their count, matching the
		/// string[] defSysSaveS_.
		/// </summary>
		public const int SYSSAVES_PLAYSCORE_NAME = 0;
		public const int SYSSAVES_MONEY_HIGHSCORE_NAME = 1;
		public const int SYSSAVES_SAVE_NAME = 2;
		public const int SYSSAVES_SAVE_MONEY = 3;
		public const int SYSSAVES_ERROR = 4;
		public const int SYSSAVES_TIMEZONE = 5;
		public const int SYSSAVES_MIGRATION_CODE = 6;
		public const int SYSSAVES_RANK_PLAYSCORE = 7;
		public const int SYSSAVES_RANK_PLAYSCORE_OLD = 8;
		public const int SYSSAVES_END = 9;
		public static readonly string[] defSysSaveS_;
		/// <summary>
		/// System save byte-block positions 0 to 5; SYSSAVEB_END (6) is their count. defSysSaveB_
		/// is jagged, so each block can have its own length.
		/// </summary>
		public const int SYSSAVEB_CHARAS = 0;
		public const int SYSSAVEB_TAKEDATA = 1;
		public const int SYSSAVEB_SPONSOR_UP = 2;
		public const int SYSSAVEB_GAME_FRIENDS = 3;
		public const int SYSSAVEB_SERVER_DATA = 4;
		public const int SYSSAVEB_BRIRILIN_SERVICE = 5;
		public const int SYSSAVEB_END = 6;
		public static readonly byte[][] defSysSaveB_;
		/// <summary>
		/// The system record; the SYSSAVE groups above give positions inside it, kept separate from
		/// the per-game record save_.
		/// </summary>
		public Property sysSave_;

		/// <summary>
		/// One Property position, 0, so SAVEP_END is 1.
		/// </summary>
		public const int SAVEP_EVENT_NUM = 0;
		public const int SAVEP_END = 1;
		public static readonly Property[] defSaveP_;
		/// <summary>
		/// Game save integer positions 0 to 155 with no gap; SAVEI_END (156) is their count and can
		/// size defSaveI_.
		/// </summary>
		public const int SAVEI_YEAR = 0;
		public const int SAVEI_MONTH = 1;
		public const int SAVEI_WEEK = 2;
		public const int SAVEI_TIME = 3;
		public const int SAVEI_CURSOR_X = 4;
		public const int SAVEI_CURSOR_Y = 5;
		public const int SAVEI_FLAG = 6;
		public const int SAVEI_UPDATEITEM_WAIT = 7;
		public const int SAVEI_TALK_CHARA = 8;
		public const int SAVEI_QUALITY = 9;
		public const int SAVEI_GAME_SPEED = 10;
		public const int SAVEI_ENDING = 11;
		public const int SAVEI_HUMAN_COUNT = 12;
		public const int SAVEI_SAVEDATA_VERSION = 13;
		public const int SAVEI_PROGRESS_MONTH = 14;
		public const int SAVEI_TIMEZONE_EFFECT = 15;
		public const int SAVEI_ROOM = 16;
		public const int SAVEI_RACE_RESULT = 17;
		public const int SAVEI_GROUP_INFO_MENU = 18;
		public const int SAVEI_DEVCAR_COUNT = 19;
		public const int SAVEI_DURABILITY_HEAL_WAIT = 20;
		public const int SAVEI_RESEARCH_DATA = 21;
		public const int SAVEI_ENTRY_GRASSRACE = 22;
		public const int SAVEI_ENTRY_GRANDPRIX = 23;
		public const int SAVEI_OPEN_RACE = 24;
		public const int SAVEI_RACE_GROUP1 = 25;
		public const int SAVEI_RACE_MACHINE1 = 26;
		public const int SAVEI_RACE_GROUP2 = 27;
		public const int SAVEI_RACE_MACHINE2 = 28;
		public const int SAVEI_ENTRY_DRIVER1 = 29;
		public const int SAVEI_ENTRY_MACHINE1 = 30;
		public const int SAVEI_ENTRY_DRIVER2 = 31;
		public const int SAVEI_ENTRY_MACHINE2 = 32;
		public const int SAVEI_RESEARCH_COUNT = 33;
		public const int SAVEI_FAILED_SETUP = 34;
		public const int SAVEI_RACE_RESEARCH_DATA = 35;
		public const int SAVEI_CATEGORY_RANK = 36;
		public const int SAVEI_TRAINING_COUNT = 37;
		public const int SAVEI_TRAINING_NORMAL_COUNT = 38;
		public const int SAVEI_DEV_FAILED_COMMENT = 39;
		public const int SAVEI_DEV_SUCCEED_COMMENT = 40;
		public const int SAVEI_HIGHBONUS_SPEED = 41;
		public const int SAVEI_HIGHBONUS_ACCEL = 42;
		public const int SAVEI_HIGHBONUS_CURVE = 43;
		public const int SAVEI_DEVELOP_PARTS_GEOUP = 44;
		public const int SAVEI_SCRIPT_DAY_WAIT = 45;
		public const int SAVEI_SCRIPT_WEEK_WAIT = 46;
		public const int SAVEI_SCRIPT_MONTH_WAIT = 47;
		public const int SAVEI_SCRIPT_RANKUP_WAIT = 48;
		public const int SAVEI_PUBLICITY = 49;
		public const int SAVEI_TOTAL_ENTRY = 50;
		public const int SAVEI_TOTAL_WIN = 51;
		public const int SAVEI_INFO_SCALE = 52;
		public const int SAVEI_RANK = 53;
		public const int SAVEI_RESET_PASSER = 54;
		public const int SAVEI_FRIEND_INVITE_TOTAL = 55;
		public const int SAVEI_FRIEND_INVITE_BONUS_UP = 56;
		public const int SAVEI_FRIEND_INVITE_BONUS_TOTAL = 57;
		public const int SAVEI_FRIEND_INVITE_BONUS_MAIL = 58;
		public const int SAVEI_UPDATE_RANK_TECH = 59;
		public const int SAVEI_UPDATE_RANK_TECH_WAIT = 60;
		public const int SAVEI_RANKPOINT = 61;
		public const int SAVEI_RANKPOINT_ADD = 62;
		public const int SAVEI_RANKPOINT_NOTICE_VALUE = 63;
		public const int SAVEI_RANKPOINT_NOTICE_FRAME = 64;
		public const int SAVEI_RACE_CONSUME_FUEL = 65;
		public const int SAVEI_FUEL_PUMP_CROP = 66;
		public const int SAVEI_POWER_LABO_EFFECT = 67;
		public const int SAVEI_TRAIN_LABO_EFFECT = 68;
		public const int SAVEI_AERO_LABO_EFFECT = 69;
		public const int SAVEI_CAMERA_INIT = 70;
		public const int SAVEI_FACTORY_CURSOR_X = 71;
		public const int SAVEI_FACTORY_CURSOR_Y = 72;
		public const int SAVEI_INIT = 73;
		public const int SAVEI_REVIEW_COUNT = 74;
		public const int SAVEI_REVIEW_STATE = 75;
		public const int SAVEI_BOOT_DAYS_TOTAL = 76;
		public const int SAVEI_BOOT_DAYS_CONTINUE = 77;
		public const int SAVEI_AUDIENCE_FINDS = 78;
		public const int SAVEI_LEAGUE_POINT = 79;
		public const int SAVEI_MATCH_RACE_COUNT = 80;
		public const int SAVEI_MATCH_RACE_RESULT = 81;
		public const int SAVEI_LEAGUE_POINT_SERVER = 82;
		public const int SAVEI_MATCH_INITIAL_SEND = 83;
		public const int SAVEI_DURING_RACE = 84;
		public const int SAVEI_REQUEST_SAVE = 85;
		public const int SAVEI_MATCH_RACE_RESULT_FIN = 86;
		public const int SAVEI_SKILL_TOUCH = 87;
		public const int SAVEI_FIRST_DEVCAR_TECH = 88;
		public const int SAVEI_FIRST_DEVCAR = 89;
		public const int SAVEI_LEAD_SCRAP_CAR = 90;
		public const int SAVEI_RACE_ACQUIRE_CASKETS = 91;
		public const int SAVEI_COMPOSE_LEVEL = 92;
		public const int SAVEI_LOGIN_NEWS_COUNT = 93;
		public const int SAVEI_EVOLUTION_GUIDE_CHECK = 94;
		public const int SAVEI_UNENTRY_MACHINE1 = 95;
		public const int SAVEI_UNENTRY_MACHINE2 = 96;
		public const int SAVEI_AVG_DRIVER_LEVEL = 97;
		public const int SAVEI_AVG_MECHANINC_LEVEL = 98;
		public const int SAVEI_TGUIDE_COUNT = 99;
		public const int SAVEI_TALK_TYPE = 100;
		public const int SAVEI_AUB_SPHERE = 101;
		public const int SAVEI_AUB_TRIANGLE = 102;
		public const int SAVEI_AUB_SQUARE = 103;
		public const int SAVEI_FRIENDRANK_BONUSCOIN = 104;
		public const int SAVEI_BONUSCOIN_RANK = 105;
		public const int SAVEI_FRIENDRANK_BONUSNOTICE = 106;
		public const int SAVEI_FRIENDAUB_SPHERE = 107;
		public const int SAVEI_FRIENDAUB_TRIANGLE = 108;
		public const int SAVEI_FRIENDAUB_SQUARE = 109;
		public const int SAVEI_AUDIENCE_GIFT_COUNT = 110;
		public const int SAVEI_FACTORY_FUEL = 111;
		public const int SAVEI_FACTORY_NITRO = 112;
		public const int SAVEI_ATLASMODE = 113;
		/// <summary>
		/// SAVEI_DUMMY1 and SAVEI_DUMMY2 still hold positions 114 and 115, so the positions after
		/// them keep their numbers.
		/// </summary>
		public const int SAVEI_DUMMY1 = 114;
		public const int SAVEI_DUMMY2 = 115;
		public const int SAVEI_FRAMERATE = 116;
		public const int SAVEI_DRAW_CUT = 117;
		public const int SAVEI_UPDATE_CUT = 118;
		public const int SAVEI_RENDER_CUT = 119;
		public const int SAVEI_TGUIDE_DELAY = 120;
		public const int SAVEI_PUT_DFORCE = 121;
		public const int SAVEI_ACQUIRE_LICENSE = 122;
		public const int SAVEI_FACTORY_GRAIN = 123;
		public const int SAVEI_SPECIALENTRY_COUNT = 124;
		public const int SAVEI_CROP_TEST = 125;
		public const int SAVEI_NEWS_COUNT = 126;
		public const int SAVEI_ALL_RETIRE = 127;
		public const int SAVEI_LAST_SPECIAL_PRIZE = 128;
		public const int SAVEI_MATCH_NEW = 129;
		public const int SAVEI_SPONSOR_COMPOSE = 130;
		public const int SAVEI_SPONSOR_MONEY = 131;
		public const int SAVEI_SPONSOR_POINT = 132;
		public const int SAVEI_SPONSOR_FUEL = 133;
		public const int SAVEI_SPONSOR_NITRO = 134;
		public const int SAVEI_ANALYZE_HELP = 135;
		public const int SAVEI_CHINDON_RACE = 136;
		public const int SAVEI_CHINDON_COMPENSATE = 137;
		public const int SAVEI_NITRO_TOUCH = 138;
		public const int SAVEI_REVIEW_GIFT = 139;
		public const int SAVEI_HINT_COUNT = 140;
		public const int SAVEI_CELEMONY_ENTRY = 141;
		public const int SAVEI_CPE_COMPLETE = 142;
		public const int SAVEI_NEW_FRIEND_BONUS = 143;
		public const int SAVEI_RESET_SUPER_GP = 144;
		public const int SAVEI_VER130_MEDAL = 145;
		public const int SAVEI_VER130_CHECK = 146;
		public const int SAVEI_RACE_INTERIM_RESULT = 147;
		public const int SAVEI_RESET_BAN = 148;
		public const int SAVEI_CHECK_STATUS = 149;
		public const int SAVEI_PEACE = 150;
		public const int SAVEI_COLLABO = 151;
		public const int SAVEI_COLLABO_RACE_COUNT = 152;
		public const int SAVEI_GUMBALL = 153;
		public const int SAVEI_BD_HJHY = 154;
		public const int SAVEI_BD_QGG = 155;
		/// <summary>
		/// Equals the count of the 156 positions 0 to 155 before it.
		/// </summary>
		public const int SAVEI_END = 156;
		public static readonly int[] defSaveI_;

		/// <summary>
		/// FLAG_ values are single bits, so they combine with | and are tested with &amp;. For
		/// example, FLAG_GRANDPRIX | FLAG_SPONSOR is 3, and (3 &amp; FLAG_SPONSOR) != 0 is true.
		/// </summary>
		public const int FLAG_GRANDPRIX = 1;
		public const int FLAG_SPONSOR = 2;
		/// <summary>
		/// The bit with value 4 is skipped: FLAG_LABORATORY jumps from 2 straight to 8.
		/// </summary>
		public const int FLAG_LABORATORY = 8;
		public const int FLAG_MECHANIC = 16;
		public const int FLAG_PAINT = 32;
		public const int FLAG_REPLACE = 64;
		public const int FLAG_TRANSPORTER = 128;
		public const int FLAG_CARSHOP = 256;
		public const int FLAG_ITEMSHOP = 512;
		public const int FLAG_LOTTEY = 1024;
		public const int FLAG_LICENSE = 2048;
		public const int FLAG_MATCHRACE = 4096;
		public const int FLAG_TUNE = 8192;
		public const int FLAG_SPECIAL_RACE = 16384;
		public const int FLAG_RACELVUP = 32768;
		public const int FLAG_UPGRADE = 65536;
		public const int FLAG_ANALAYZE = 131072;
		public const int FLAG_EVOLUTION = 262144;
		public const int FLAG_NITRO = 524288;
		public const int FLAG_KERS = 1048576;
		public const int FLAG_MOVING1 = 2097152;
		public const int FLAG_MOVING2 = 4194304;
		public const int FLAG_WEEKRACE = 8388608;
		public const int FLAG_PARTS_COMPOSE = 16777216;
		public const int FLAG_RIVAL = 33554432;
		public const int FLAG_GRAIN = 67108864;
		/// <summary>
		/// The highest bit, 2 to the power 27. Every flag here fits in a signed 32-bit int with
		/// room to spare below the sign bit.
		/// </summary>
		public const int FLAG_KAIROLAND = 134217728;

		/// <summary>
		/// Game save long positions 0 to 24; SAVEL_END (25) is their count, matching the long[]
		/// defSaveL_.
		/// </summary>
		public const int SAVEL_MONEY = 0;
		public const int SAVEL_SEED = 1;
		public const int SAVEL_PRIZE = 2;
		public const int SAVEL_OFFSETTIME = 3;
		public const int SAVEL_CREATE_TIME = 4;
		public const int SAVEL_LAST_ARRIVAL_TIME = 5;
		public const int SAVEL_BEGIN_TIME = 6;
		public const int SAVEL_PLAYTIME = 7;
		public const int SAVEL_LAST_BOOT_TIME = 8;
		public const int SAVEL_LAST_SPENTRY_TIME = 9;
		public const int SAVEL_LAST_OFFER_TIME = 10;
		public const int SAVEL_LAST_SKILL_TIME = 11;
		public const int SAVEL_LAST_RACELVUP_ITEM = 12;
		public const int SAVEL_LAST_PROMOTER_TIME = 13;
		public const int SAVEL_LAST_MOVING_TIME = 14;
		public const int SAVEL_OPEN_ANALYZE_TIME = 15;
		public const int SAVEL_LAST_TENSION_TIME = 16;
		public const int SAVEL_LAST_SPONSOR_TIME = 17;
		public const int SAVEL_LAST_WORK_TIME = 18;
		public const int SAVEL_LAST_CHINDON = 19;
		public const int SAVEL_LAST_CM = 20;
		public const int SAVEL_PLAYER_ID = 21;
		public const int SAVEL_LAST_ANALYZE_HELP = 22;
		public const int SAVEL_LAST_WEATHER_TIME = 23;
		public const int SAVEL_LAST_SHARE_BONUS_TIME = 24;
		public const int SAVEL_END = 25;
		public static readonly long[] defSaveL_;
		/// <summary>
		/// Game save string positions 0 to 2; SAVES_END (3) is their count.
		/// </summary>
		public const int SAVES_NAME = 0;
		public const int SAVES_BONUS_FRIENDS = 1;
		public const int SAVES_NOTIFY_BONUS = 2;
		public const int SAVES_END = 3;
		public static readonly string[] defSaveS_;
		/// <summary>
		/// Game save byte-block positions run 0 to 50 but skip 21, so SAVEB_STORE is 22. SAVEB_END
		/// (51) is one past the highest position, not the number of named positions, which is 50.
		/// </summary>
		public const int SAVEB_BRIRILIN_SERVICE = 0;
		public const int SAVEB_DELAY_EVENTS = 1;
		public const int SAVEB_HUMANS = 2;
		public const int SAVEB_CHARAS = 3;
		public const int SAVEB_RECORD = 4;
		public const int SAVEB_CHIP_MODELS = 5;
		public const int SAVEB_POPUP_BUFFER = 6;
		public const int SAVEB_TEAMS = 7;
		public const int SAVEB_GROUPS = 8;
		public const int SAVEB_CIRCUITS = 9;
		public const int SAVEB_ENTRIES = 10;
		public const int SAVEB_SPONSORS = 11;
		public const int SAVEB_CAR_DATA = 12;
		public const int SAVEB_DRIVES = 13;
		public const int SAVEB_ITEMS = 14;
		public const int SAVEB_PARTS_DATA = 15;
		public const int SAVEB_TUNES = 16;
		public const int SAVEB_GARAGE = 17;
		public const int SAVEB_TRAININGS = 18;
		public const int SAVEB_STRTBLE = 19;
		public const int SAVEB_PARTS_TYPE = 20;
		/// <summary>
		/// Jumps from 20 to 22; no constant in this group uses 21.
		/// </summary>
		public const int SAVEB_STORE = 22;
		public const int SAVEB_PARTS = 23;
		public const int SAVEB_SKILLS = 24;
		public const int SAVEB_CAREERS = 25;
		public const int SAVEB_OWNER = 26;
		public const int SAVEB_MAP = 27;
		public const int SAVEB_LOTTERY_GIFT = 28;
		public const int SAVEB_TECHNOLOGY = 29;
		public const int SAVEB_TOUCH_GUIDE = 30;
		public const int SAVEB_CHECKSCRIPT = 31;
		public const int SAVEB_AUDIENCE_GIFT = 32;
		public const int SAVEB_LICENSES = 33;
		public const int SAVEB_MATCHRACE_LOGS = 34;
		public const int SAVEB_ONLINE_TEAMS = 35;
		public const int SAVEB_RESERVE_TASKS = 36;
		public const int SAVEB_USING_ITEMS = 37;
		public const int SAVEB_BODY_STYLES = 38;
		public const int SAVEB_SALE_PARTS = 39;
		public const int SAVEB_PARTS_FEATURES = 40;
		public const int SAVEB_RANK_BONUS = 41;
		public const int SAVEB_AUB_BONUS = 42;
		public const int SAVEB_LOTTERIES = 43;
		public const int SAVEB_HISTORY = 44;
		public const int SAVEB_CHINDON = 45;
		public const int SAVEB_HINT = 46;
		public const int SAVEB_COMPENSATIONS = 47;
		public const int SAVEB_SPECIAL_LOTTERY = 48;
		public const int SAVEB_PLAYPOINT = 49;
		public const int SAVEB_LIMITED_LOTTERY = 50;
		public const int SAVEB_END = 51;
		public static readonly byte[][] defSaveB_;
		/// <summary>
		/// The per-game record; the SAVE groups above give positions inside it, kept separate from
		/// sysSave_.
		/// </summary>
		public Property save_;
		public int showSaveFrame_;
		/// <summary>
		/// Private, so only members of AppData can start or wait on this thread; it is null until
		/// assigned.
		/// </summary>
		private Thread thSave_;
		public bool loadGame_;

		/// <summary>
		/// WEEK_SECOND and FRAME_TIME are plain values, 10 and 432. Nothing here ties them to the
		/// TIME_ chain below.
		/// </summary>
		public const int WEEK_SECOND = 10;
		public const int FRAME_TIME = 432;
		public const int ENDING_YEAR = 13;
		/// <summary>
		/// MORNING_HOUR and NIGHT_HOUR are 5 and 21, which leaves 16 hours between them.
		/// </summary>
		public const int MORNING_HOUR = 5;
		public const int NIGHT_HOUR = 21;
		/// <summary>
		/// The TIME_ values build on each other: TIME_HOUR is 60 times TIME_MINUTE, 60 × 60 = 3600.
		/// </summary>
		public const int TIME_MINUTE = 60;
		public const int TIME_HOUR = 3600;
		/// <summary>
		/// Despite the name, this equals 24 × TIME_HOUR = 86400.
		/// </summary>
		public const int TIME_WEEK = 86400;
		/// <summary>
		/// TIME_MONTH is 4 × TIME_WEEK = 345600, and TIME_YEAR is 12 × TIME_MONTH = 4147200. In int
		/// arithmetic, ENDING_YEAR × TIME_YEAR = 13 × 4147200 = 53,913,600 fits, but any count
		/// above 517 years overflows a signed 32-bit int.
		/// </summary>
		public const int TIME_MONTH = 345600;
		public const int TIME_YEAR = 4147200;
		/// <summary>
		/// readonly fixes only the array reference; the strings inside can still be replaced.
		/// </summary>
		public static readonly string[] WEEKS;

		/// <summary>
		/// RANK_MAX is a const 200, separate from the RANK_E to RANK_S2 group further down, whose
		/// count is 12.
		/// </summary>
		public const int RANK_MAX = 200;
		/// <summary>
		/// Three independent ints, 0 until assigned.
		/// </summary>
		public int totalRankPoints99_;
		public int totalRankPoints120_;
		public int totalRankPoints150_;

		/// <summary>
		/// POPUP_ types are 0 and 1. The POPKEY_ values start at 10001, so they cannot collide with
		/// small ids such as the popup types or the event ids, which stay below 510.
		/// </summary>
		public const int POPUP_CHARA = 0;
		public const int POPUP_PRIZE = 1;
		public const int POPKEY_ENERGY = 10001;
		public const int POPKEY_NEW_RACE = 10002;
		public const int POPKEY_TECH_START = 10003;
		public const int POPKEY_ARRIVAL_CAR = 10004;
		public const int POPKEY_ARRIVAL_ITEM = 10005;
		public const int POPKEY_ARRIVAL_TREASURE = 10006;
		/// <summary>
		/// Two plain values, 6 and 44.
		/// </summary>
		public const int POPSPEED = 6;
		public const int POPLENGTH = 44;
		/// <summary>
		/// PMSG_ gives three positions (0 to 2) with PMSG_END 3, and PMSGINT_ gives seven (0 to 6)
		/// with PMSGINT_END 7. The two groups number separate records and do not overlap in meaning
		/// even where values match.
		/// </summary>
		public const int PMSG_LAYOUT = 0;
		public const int PMSG_INTARY = 1;
		public const int PMSG_ARG = 2;
		public const int PMSG_END = 3;
		public const int PMSGINT_START = 0;
		public const int PMSGINT_ID = 1;
		public const int PMSGINT_LENGTH = 2;
		public const int PMSGINT_KEY = 3;
		public const int PMSGINT_WAIT = 4;
		public const int PMSGINT_IS_ANIMATION = 5;
		public const int PMSGINT_CHARACTER = 6;
		public const int PMSGINT_END = 7;
		/// <summary>
		/// Vector here is the type from the imported java.util namespace, not a System.Collections
		/// type.
		/// </summary>
		public Vector popupScriptBuffer_;
		/// <summary>
		/// Static and not readonly, so the whole array can be replaced at run time and the change
		/// is seen by every instance.
		/// </summary>
		public static string[] talks_;
		/// <summary>
		/// Three separate arrays; nothing here ties their lengths together.
		/// </summary>
		public int[] newsTypes_;
		public string[] newsTitles_;
		public string[] newsTexts_;

		public game.map.Map mapRace_;
		public game.map.Map mapFactory_;
		/// <summary>
		/// An array of Vector, each element null until assigned.
		/// </summary>
		public Vector[] humans_;
		public Image mapImage_;
		/// <summary>
		/// Five positions, 0 to 4, with MAPINFO_END 5 as their count, declared next to the
		/// three-level jagged mapInfo_.
		/// </summary>
		public const int MAPINFO_SCALE = 0;
		public const int MAPINFO_U = 1;
		public const int MAPINFO_V = 2;
		public const int MAPINFO_W = 3;
		public const int MAPINFO_H = 4;
		public const int MAPINFO_END = 5;
		public int[][][] mapInfo_;
		/// <summary>
		/// Six jagged static tables; readonly fixes only the outer reference, not the rows.
		/// </summary>
		public static readonly int[][] FACTORY_STAND;
		public static readonly int[][] FACTORY_DESK;
		public static readonly int[][] FACTORY_GARBAGE;
		public static readonly int[][] FACTORY_TRANSPORTER;
		public static readonly int[][] FACTORY_RQ;
		public static readonly int[][] FACTORY_COLLABO;

		/// <summary>
		/// CHIP_EMPTY and CHIP_GROUND are both 0. A switch cannot list both as separate case labels
		/// because C# rejects duplicate case values. The other CHIP_ values are neither ordered nor
		/// contiguous and range up to 354.
		/// </summary>
		public const int CHIP_EMPTY = 0;
		public const int CHIP_GROUND = 0;
		public const int CHIP_ERASE = 3;
		public const int CHIP_ROAD_ENTER = 49;
		public const int CHIP_ROAD_EXIT = 50;
		public const int CHIP_WAY_GATEWAY = 51;
		public const int CHIP_GRID = 7;
		public const int CHIP_STARTLINE = 8;
		public const int CHIP_CTRLTOWER = 19;
		public const int CHIP_TIRE_BARRIER = 24;
		public const int CHIP_GUARDRAIL = 25;
		public const int CHIP_AD_GUARDRAIL = 78;
		public const int CHIP_BILLBOARD = 27;
		public const int CHIP_AUDIENCE_H = 5;
		public const int CHIP_AUDIENCE_W = 6;
		public const int CHIP_EYE = 48;
		public const int CHIP_WOODS = 242;
		public const int CHIP_KOUZI = 213;
		public const int CHIP_WAREHOUSE = 214;
		public const int CHIP_GARAGE = 215;
		public const int CHIP_FUEL_PUMP = 216;
		public const int CHIP_NITRO_PUMP = 217;
		public const int CHIP_DATA_PUMP = 205;
		public const int CHIP_FUEL_TANK = 206;
		public const int CHIP_NITRO_TANK = 207;
		public const int CHIP_GRAIN_TANK = 250;
		public const int CHIP_GYM = 208;
		public const int CHIP_LABORATORY = 204;
		public const int CHIP_GRASS = 9;
		public const int CHIP_WAY = 222;
		public const int CHIP_SITE_WALL = 224;
		public const int CHIP_ENTRANCE = 334;
		public const int CHIP_VENDOR = 223;
		public const int CHIP_DESIGN_OFFICE = 225;
		public const int CHIP_WIND_TUNNEL = 226;
		public const int CHIP_TEST_COURSE = 227;
		public const int CHIP_SIRCUIT_SIM = 228;
		public const int CHIP_RALLY_SIM = 229;
		public const int CHIP_ICE_SIM = 230;
		public const int CHIP_MUSEUM = 231;
		public const int CHIP_DINER = 232;
		public const int CHIP_SALE_FACTORY = 233;
		public const int CHIP_POWER_LABO = 234;
		public const int CHIP_TRAIN_LABO = 235;
		public const int CHIP_AERO_LABO = 236;
		public const int CHIP_HEALTH = 237;
		public const int CHIP_PUBLICITY = 221;
		public const int CHIP_SNOW_POUDER = 336;
		public const int CHIP_MAGMA = 132;
		public const int CHIP_ARCH0 = 20;
		public const int CHIP_ARCH1 = 21;
		public const int CHIP_FACTORY00 = 209;
		public const int CHIP_FACTORY01 = 210;
		public const int CHIP_FACTORY02 = 211;
		public const int CHIP_CARPENTER_OFFICE = 246;
		public const int CHIP_STAFF = 47;
		public const int CHIP_HENHOUSE = 249;
		public const int CHIP_FOUNTAIN = 239;
		public const int CHIP_CRISTMASTREE = 247;
		public const int CHIP_ADMOB = 203;
		public const int CHIP_GP_BRIRILIN = 241;
		public const int CHIP_GP_WAIRO = 286;
		public const int CHIP_GP_SOFCO = 287;
		public const int CHIP_DANCE_BRIRILIN = 251;
		public const int CHIP_DANCE_WAIRO = 252;
		public const int CHIP_DANCE_SOFCO = 253;
		public const int CHIP_PARKING = 254;
		public const int CHIP_CASTLE = 258;
		public const int CHIP_TOWER = 273;
		public const int CHIP_SOFCO = 272;
		public const int CHIP_FUNYA = 351;
		public const int CHIP_MORAFUNYA = 352;
		public const int CHIP_FUNYA_AUDIENCE_H = 339;
		public const int CHIP_FUNYA_AUDIENCE_W = 340;
		public const int CHIP_GUMBALL = 353;
		public const int CHIP_GUMBALL_TOWER = 354;

		/// <summary>
		/// Five consecutive values, 0 to 4.
		/// </summary>
		public const int RESTYPE_CHIP = 0;
		public const int RESTYPE_ROAD = 1;
		public const int RESTYPE_TCHIP = 2;
		public const int RESTYPE_FCHIP = 3;
		public const int RESTYPE_SEASON = 4;
		/// <summary>
		/// Three jagged static int tables; readonly guards only the reference.
		/// </summary>
		public static readonly int[][] TIRE_COLLISION;
		public static readonly int[][] ROAD_COLLISION;
		public static readonly int[][] TERRAIN_COLLISION;
		/// <summary>
		/// A single named value, 43.
		/// </summary>
		public const int RESFCHIP_WAY_SIDE = 43;

		/// <summary>
		/// EFF_ types are 0 to 4, and EFFP_ names seven consecutive record positions, 0 to 6, with
		/// no END constant in this group.
		/// </summary>
		public const int EFF_SURPLUS = 0;
		public const int EFF_FUEL = 1;
		public const int EFF_NITRO = 2;
		public const int EFF_POINT = 3;
		public const int EFF_FIREWORKS = 4;
		public const int EFFP_TYPE = 0;
		public const int EFFP_MC_X = 1;
		public const int EFFP_MC_Y = 2;
		public const int EFFP_X = 3;
		public const int EFFP_Y = 4;
		public const int EFFP_FRAME = 5;
		public const int EFFP_ARG = 6;
		/// <summary>
		/// EFF3D_ ids run 0 to 23 without a gap, 24 values.
		/// </summary>
		public const int EFF3D_DESTRUCT_SMOKE = 0;
		public const int EFF3D_BLACK_SMOKE = 1;
		public const int EFF3D_EXPLOSION = 2;
		public const int EFF3D_TIRE = 3;
		public const int EFF3D_REPAIR = 4;
		public const int EFF3D_SMOKE = 5;
		public const int EFF3D_DESTRUCT_BUILD = 6;
		public const int EFF3D_DRIFT_SMOKE = 7;
		public const int EFF3D_NITRO_BOOST = 8;
		/// <summary>
		/// The splash ids form one consecutive run from 9 to 16, eight values.
		/// </summary>
		public const int EFF3D_SPLASH_WATER = 9;
		public const int EFF3D_SPLASH_MAGMA = 10;
		public const int EFF3D_SPLASH_EARTH = 11;
		public const int EFF3D_SPLASH_ICE = 12;
		public const int EFF3D_SPLASH_SNOW = 13;
		public const int EFF3D_SPLASH_SAND = 14;
		public const int EFF3D_SPLASH_RANCH = 15;
		public const int EFF3D_SPLASH_SANDGRAIN = 16;
		public const int EFF3D_RIPPLE = 17;
		public const int EFF3D_MAGMA = 18;
		public const int EFF3D_HEAL = 19;
		public const int EFF3D_SL_SMOKE = 20;
		public const int EFF3D_HIT = 21;
		public const int EFF3D_LOCUS_SMOKE = 22;
		public const int EFF3D_BOMB = 23;
		/// <summary>
		/// readonly fixes only the array reference.
		/// </summary>
		public static readonly int[] EFF3DSPLASH;
		/// <summary>
		/// Six consecutive record positions, 0 to 5, with no END constant.
		/// </summary>
		public const int EFF3DP_ID = 0;
		public const int EFF3DP_X = 1;
		public const int EFF3DP_Y = 2;
		public const int EFF3DP_H = 3;
		public const int EFF3DP_FRAME = 4;
		public const int EFF3DP_ARG = 5;
		/// <summary>
		/// An int that starts at 0. imgGameScreen_ and graGameScreen_ form an Image and Graphics
		/// pair, both null until assigned.
		/// </summary>
		public int objectPoolSize_;
		public Image imgGameScreen_;
		public Graphics graGameScreen_;

		/// <summary>
		/// Five fields for event state, all null until assigned: two EventData arrays, an int
		/// array, a list of DelayEvent and a list of strings.
		/// </summary>
		public EventData[] eventData_;
		public int[] eventNum_;
		public List<DelayEvent> delayEvents_;
		public EventData[] updateEventData_;
		public List<string> compensations_;
		/// <summary>
		/// Event ids run from 100 to 507 but are neither contiguous nor declared in value order, so
		/// code cannot walk them as a numeric range.
		/// </summary>
		public const int EVENT_NEWGAME = 100;
		public const int EVENT_SECRET_MONEY1 = 104;
		public const int EVENT_RACE_READY = 105;
		public const int EVENT_DRIVER_NOTHING = 111;
		public const int EVENT_SPONSOR_CANCEL = 115;
		public const int EVENT_SPONSOR_SEARCH = 116;
		public const int EVENT_SELECT_CAR = 119;
		public const int EVENT_SELECT_DRIVE = 120;
		public const int EVENT_DEVCAR_FINISH = 123;
		public const int EVENT_LAYOFF = 124;
		public const int EVENT_SPONSOR_CONTRACT = 132;
		public const int EVENT_TUNEUP_START = 133;
		public const int EVENT_ENTRY_FREE = 135;
		public const int EVENT_ENTRY_GP = 136;
		public const int EVENT_CAR_NOTHING = 137;
		public const int EVENT_RETIRE_END = 138;
		public const int EVENT_RETIRE_GPEND = 139;
		public const int EVENT_LACK_STAMINA = 140;
		public const int EVENT_SELECT_RESEARCH_GROUP = 141;
		public const int EVENT_SELECT_DEVELOP_GROUP = 142;
		public const int EVENT_SELECT_TUNEUP_GROUP = 143;
		public const int EVENT_OTHER_WORKING = 144;
		public const int EVENT_START_RESEARCH = 145;
		public const int EVENT_SALE_CAR = 146;
		public const int EVENT_SELECT_EMPLOY_GROUP = 148;
		public const int EVENT_EMPLOY_LAYOFF_DRIVER = 149;
		public const int EVENT_EMPLOY_LAYOFF_MECHANIC = 150;
		public const int EVENT_SPONSOR_SEARCH_NOTHING = 159;
		public const int EVENT_SPONSOR_PAY = 160;
		public const int EVENT_CHAMPION1 = 161;
		public const int EVENT_CHAMPION2 = 162;
		/// <summary>
		/// EVENT_CHAMPION3 is 473 even though it is declared beside 161 and 162; ids in this group
		/// do not follow declaration order.
		/// </summary>
		public const int EVENT_CHAMPION3 = 473;
		public const int EVENT_CHAMPION_FAME1 = 490;
		public const int EVENT_CHAMPION_FAME2 = 491;
		public const int EVENT_RACERESULT1 = 163;
		public const int EVENT_RACERESULT2 = 164;
		public const int EVENT_GP_CHAMPION_MISS = 165;
		public const int EVENT_GP_CHAMPION_GET = 166;
		public const int EVENT_DEVCAR_BIG_UP = 171;
		public const int EVENT_DEVCAR_UP = 172;
		public const int EVENT_DEVCAR_AVG = 173;
		public const int EVENT_DEVCAR_DOWN = 174;
		public const int EVENT_DEVCAR_BIG_DOWN = 175;
		public const int EVENT_ASK_OTHER_EMPLOY = 178;
		public const int EVENT_EMPLOY_BRING = 179;
		public const int EVENT_EMPLOY_DRIVER1 = 180;
		public const int EVENT_EMPLOY_DRIVER2 = 181;
		public const int EVENT_EMPLOY_DRIVER3 = 182;
		public const int EVENT_EMPLOY_MECHANIC1 = 183;
		public const int EVENT_EMPLOY_MECHANIC2 = 184;
		public const int EVENT_EMPLOY_MECHANIC3 = 185;
		public const int EVENT_EMPLOY_RECONTRACT = 186;
		public const int EVENT_RECONTRACT = 187;
		public const int EVENT_DEVCAR_EXPL1_1CAR = 195;
		public const int EVENT_DEVCAR_EXPL1_2CAR = 209;
		public const int EVENT_DEVCAR_EXPL2 = 196;
		public const int EVENT_DEVCAR_EXPL3 = 197;
		public const int EVENT_DEVCAR_START_EXPL = 198;
		public const int EVENT_RACE_ENTRY_LEAD = 201;
		public const int EVENT_OFFERLIST_EXPL1 = 203;
		public const int EVENT_OFFERLIST_EXPL1_MEC = 256;
		public const int EVENT_OFFERLIST_EXPL2 = 204;
		public const int EVENT_CARRY_EXPL = 205;
		public const int EVENT_MECHANICK_EMPLOY_RECOM = 206;
		public const int EVENT_ENTRY_EXPL = 207;
		public const int EVENT_PRELIMINARY_EXPL = 208;
		public const int EVENT_TUNECAR_EXPL = 211;
		public const int EVENT_FIRST_GET_PARTS = 213;
		public const int EVENT_GRANDPRIX_EXPL = 218;
		public const int EVENT_SCLAP_LEAD = 219;
		public const int EVENT_ENTRY_NG1 = 221;
		public const int EVENT_ENTRY_NG2 = 222;
		public const int EVENT_FIRST_PRIZE = 227;
		public const int EVENT_AURA_EXPL = 228;
		public const int EVENT_RACEMSG_GPFINAL_2ND = 231;
		public const int EVENT_RACEMSG_GPFINAL_1ST = 232;
		public const int EVENT_RACEMSG_GPSTART = 233;
		public const int EVENT_RACEMSG_VERYBAD_ROAD = 234;
		public const int EVENT_RACEMSG_BAD_ROAD = 235;
		public const int EVENT_RACEMSG_GOOD_ROAD = 236;
		public const int EVENT_RACEMSG_NORMAL = 237;
		public const int EVENT_FIRST_SPONSOR_FULL = 241;
		public const int EVENT_FIRST_WINNER_SMILE = 242;
		public const int EVENT_MACHINE_REDEVELOP = 248;
		public const int EVENT_FIRST_GP_ENTRY = 249;
		public const int EVENT_FIRST_RACE_WIN = 252;
		public const int EVENT_FIRST_RACE_RETIRE = 253;
		public const int EVENT_FIRST_RACE_LOWEST = 254;
		public const int EVENT_FIRST_RACE_CHAMP = 255;
		public const int EVENT_FIRST_2ND_CAR = 257;
		public const int EVENT_FIRST_EXPLOSION = 258;
		public const int EVENT_FIRST_TWIN_DEBUT = 259;
		public const int EVENT_FIRST_DEVELOP_3RD = 260;
		public const int EVENT_SPONSOR_UP1 = 262;
		public const int EVENT_SPONSOR_UP2 = 263;
		public const int EVENT_LAYOFF_NG = 264;
		public const int EVENT_CIRCUIT_WIN = 265;
		public const int EVENT_FIRST_CAR_DRIVE = 270;
		public const int EVENT_DEVCAR_EXPL3_ONLY = 271;
		public const int EVENT_FIRST_TWO_DRIVE = 272;
		public const int EVENT_FRIEND_INVITE_EXPL = 274;
		public const int EVENT_FRIEND_INVITE_EXEC = 275;
		public const int EVENT_FRIEND_INVITE_BOOT = 276;
		public const int EVENT_CARSHOP_GREETING = 277;
		public const int EVENT_CARSHOP_ENTER = 278;
		public const int EVENT_CARSHOP_EXIT = 279;
		public const int EVENT_CARSHOP_BUY = 280;
		public const int EVENT_CARSHOP_SALE_ENTER = 282;
		public const int EVENT_CARSHOP_SALE = 283;
		public const int EVENT_ITEMSHOP_GREETING = 284;
		public const int EVENT_ITEMSHOP_ENTER = 285;
		public const int EVENT_ITEMSHOP_EXIT = 286;
		public const int EVENT_ITEMSHOP_BUY = 287;
		public const int EVENT_ITEMSHOP_SALE_ENTER = 289;
		public const int EVENT_ITEMSHOP_SALE = 290;
		public const int EVENT_WAIROSHOP_GREETING = 291;
		public const int EVENT_WAIROSHOP_ENTER = 292;
		public const int EVENT_WAIROSHOP_EXIT = 293;
		public const int EVENT_WAIROSHOP_BUY = 377;
		public const int EVENT_DESIGNER_SELECT = 297;
		public const int EVENT_EXPERIMENTER_SELECT = 298;
		public const int EVENT_TESTER_SELECT = 299;
		public const int EVENT_DESIGNER_DECIDE_A = 300;
		public const int EVENT_DESIGNER_DECIDE_B = 301;
		public const int EVENT_DESIGNER_DECIDE_C = 302;
		public const int EVENT_EXPERIMENTER_DECIDE_A = 303;
		public const int EVENT_EXPERIMENTER_DECIDE_B = 304;
		public const int EVENT_EXPERIMENTER_DECIDE_C = 305;
		public const int EVENT_TESTER_DECIDE_A = 306;
		public const int EVENT_TESTER_DECIDE_B = 307;
		public const int EVENT_TESTER_DECIDE_C = 308;
		public const int EVENT_REPAIR = 309;
		public const int EVENT_TECHNOLOGY_LEVELUP = 310;
		public const int EVENT_TECHNOLOGY_LEVELUP_SKIP = 311;
		public const int EVENT_TECHNOLOGY_LEVEL_MAX = 312;
		public const int EVENT_TRANSPORTER_FIRST = 313;
		public const int EVENT_PRESENT_FIRST = 314;
		public const int EVENT_PRESENT_COMP_FIRST = 375;
		public const int EVENT_PRESENT = 315;
		public const int EVENT_LACK_FUEL_RACE = 316;
		public const int EVENT_LACK_FUEL_ENTRY = 317;
		public const int EVENT_ZERO_FUEL_RACE = 318;
		public const int EVENT_ZERO_FUEL_ENTRY = 319;
		public const int EVENT_MEC_TRAINING_FIN = 320;
		public const int EVENT_BUILD_SCROLL_EXPLAIN = 321;
		public const int EVENT_BUILD_ROAD_EXPLAIN = 322;
		public const int EVENT_GET_MATERIAL = 326;
		public const int EVENT_OIL_WELL_INTRO = 327;
		public const int EVENT_FUEL_PUMP_START = 328;
		public const int EVENT_FIRST_RACE_TRAININGED = 329;
		public const int EVENT_FIRST_RACE_TRAINING = 330;
		public const int EVENT_FUEL_PUMP_FIN = 331;
		public const int EVENT_FUEL_PUMP_CROP = 332;
		public const int EVENT_FIRST_RESEARCH_START = 334;
		public const int EVENT_APPEAR_LICENSE = 335;
		public const int EVENT_TECHLABO_COMPLETE = 338;
		public const int EVENT_REQUEST_REVIEW = 341;
		public const int EVENT_PRIZE_REVIEW = 342;
		public const int EVENT_NOT_REVIEW = 343;
		public const int EVENT_FIRST_LOGIN_BONUS = 344;
		public const int EVENT_SPONSOR_UP3 = 345;
		public const int EVENT_MATCHRACE_BATTLE1 = 347;
		public const int EVENT_MATCHRACE_BATTLE2 = 348;
		public const int EVENT_MATCHRACE_BATTLE3 = 349;
		public const int EVENT_ANALYSIS_START = 352;
		public const int EVENT_SELECT_ANALYSIS_GROUP = 353;
		public const int EVENT_SELECT_ANALYSIS_GROUP_F = 350;
		public const int EVENT_EXTENTION_FIN = 354;
		public const int EVENT_RACE_RETRY_EXPL = 355;
		public const int EVENT_RACE_RETRY = 356;
		public const int EVENT_RACE_LEVELUP = 357;
		public const int EVENT_LICENSE_FAILED = 359;
		public const int EVENT_ADD_GRANDPRIX = 360;
		public const int EVENT_TRAINING_EXPL = 361;
		public const int EVENT_STATUS_EXPL1 = 362;
		public const int EVENT_STATUS_EXPL2 = 363;
		public const int EVENT_STATUS_EXPL3 = 364;
		public const int EVENT_STATUS_EXPL4 = 365;
		public const int EVENT_STATUS_EXPL5 = 366;
		public const int EVENT_STATUS_EXPL6 = 367;
		public const int EVENT_PUT_SKILL = 368;
		public const int EVENT_GET_DRIVE = 372;
		public const int EVENT_GET_NITRO = 373;
		public const int EVENT_CASKET_EXPLAIN = 376;
		public const int EVENT_RACE_LVUP_GET = 379;
		public const int EVENT_NITRO_EXPLAIN = 380;
		public const int EVENT_CAR_DESTROY_FIRST = 381;
		public const int EVENT_CAR_DESTROY = 382;
		public const int EVENT_PROMOTER_CONTRACT = 384;
		public const int EVENT_PROMOTER_CANCEL = 385;
		public const int EVENT_PROMOTER_CALL = 386;
		public const int EVENT_PROMOTER_CALL_NG = 448;
		public const int EVENT_LEVELUP = 387;
		public const int EVENT_REPAIR_EXPL = 388;
		public const int EVENT_EVOLUTION_UP = 389;
		public const int EVENT_EVOLUTION_EXPL_CAR = 390;
		public const int EVENT_EVOLUTION_EXPL_PARTS = 391;
		public const int EVENT_EVOLUTION_START = 392;
		public const int EVENT_MOVING1_ASK = 393;
		/// <summary>
		/// EVENT_MOVING1_CALL (394) is declared after EVENT_MOVING1_END (397) although its value
		/// falls between ASK (393) and OK (395); the MOVING2 ids follow the same pattern.
		/// </summary>
		public const int EVENT_MOVING1_OK = 395;
		public const int EVENT_MOVING1_NG = 396;
		public const int EVENT_MOVING1_END = 397;
		public const int EVENT_MOVING1_CALL = 394;
		public const int EVENT_MOVING1_CALL_NG = 449;
		public const int EVENT_MOVING2_ASK = 398;
		public const int EVENT_MOVING2_OK = 400;
		public const int EVENT_MOVING2_NG = 401;
		public const int EVENT_MOVING2_END = 402;
		public const int EVENT_MOVING2_CALL = 399;
		public const int EVENT_MOVING2_CALL_NG = 450;
		public const int EVENT_EXPL_CONTRACT = 403;
		public const int EVENT_EXPL_CTRLPANEL = 404;
		public const int EVENT_EXPL_MULTICAR_COMPOSE = 406;
		public const int EVENT_EXPL_MULTIPARTS_COMPOSE = 407;
		public const int EVENT_SPONSOR_REWARDS = 409;
		public const int EVENT_SPONSOR_SUPPLY_EXPL = 410;
		public const int EVENT_RANKUP_FIRST1 = 411;
		public const int EVENT_RANKUP_FIRST2 = 412;
		public const int EVENT_RANKUP_FIRST3 = 413;
		public const int EVENT_APPEAR_RIVAL = 414;
		public const int EVENT_APPEAR_RIVAL_FIRST = 415;
		public const int EVENT_FRIENDAUB_ACQUIRE = 416;
		public const int EVENT_FRIENDAUB_EXPLAIN = 417;
		public const int EVENT_AUBEDIT_EXPLAIN = 418;
		public const int EVENT_RANKBONUS_ACQUIRE = 419;
		public const int EVENT_ACQUIRE_WINNING_PRIZE = 420;
		public const int EVENT_ACQUIRE_WINNING_PRIZE2 = 421;
		public const int EVENT_ACQUIRE_WINNING_PRIZEGP = 446;
		public const int EVENT_CAR_DOUBLE = 423;
		public const int EVENT_RESEARCH_OPEN = 424;
		public const int EVENT_RESEARCH_OPEN_CONTINUE = 425;
		public const int EVENT_BUILD_PUBLICITY = 426;
		public const int EVENT_NOWAY_BUILD = 427;
		public const int EVENT_SPECIALRACE_EXPLAIN = 428;
		public const int EVENT_EXPRACE_OPEN = 429;
		public const int EVENT_OILRACE_OPEN = 430;
		public const int EVENT_COINRACE_OPEN = 431;
		public const int EVENT_EGGRACE_OPEN = 432;
		public const int EVENT_LABORATORY = 433;
		public const int EVENT_ENERGY_HEAL = 434;
		public const int EVENT_DOUBLEWORK_NG = 435;
		public const int EVENT_NITRO_EXP = 436;
		public const int EVENT_BLACKSMOKE_EXPL = 437;
		public const int EVENT_RIVAL_LEAD1 = 438;
		public const int EVENT_RIVAL_LEAD2 = 439;
		public const int EVENT_KITCAR_EXPL = 440;
		public const int EVENT_FINDSCRIPT = 441;
		public const int EVENT_TRAINING_STR = 442;
		public const int EVENT_PUT_DFORCE = 443;
		public const int EVENT_BAD_ROAD_GRIP = 444;
		public const int EVENT_FIRST_MATCH_END = 447;
		public const int EVENT_ACQUIRE_SKILL_LEAD = 453;
		public const int EVENT_AURA_BOOST_EXPL = 454;
		public const int EVENT_NITRO_BOOST_EXPL = 455;
		public const int EVENT_SKIP_EXPL = 456;
		public const int EVENT_STORE_OVER = 457;
		public const int EVENT_KIT_DAMAGE = 458;
		public const int EVENT_WINNING_MASTER_GP = 459;
		public const int EVENT_WINNING_MASTER_GP_SUPER = 492;
		public const int EVENT_WINNING_MASTER_GP_ULTRA = 493;
		public const int EVENT_ANALYZE_HELP_FIRST = 460;
		public const int EVENT_ANALYZE_HELP = 461;
		public const int EVENT_ANALYZE_HELP_FIN = 462;
		public const int EVENT_CHINDON_TALK_FIRST = 463;
		public const int EVENT_CHINDON_TALK = 464;
		public const int EVENT_CHINDON_TALK_END = 465;
		public const int EVENT_CHINDON_RESULT = 466;
		public const int EVENT_CHINDON_RESULT_END = 467;
		public const int EVENT_CHINDON_COMPENSATE = 468;
		public const int EVENT_ANALYZE_HELP_RE = 469;
		public const int EVENT_GP_REVIEW_ASK = 470;
		public const int EVENT_GP_REVIEW_OK = 471;
		public const int EVENT_GP_REVIEW_NG = 472;
		public const int EVENT_START_SUPER_GP = 474;
		public const int EVENT_START_ULTRA_GP = 475;
		public const int EVENT_START_ONI_GP = 476;
		public const int EVENT_SIPER_GP_RESET = 477;
		public const int EVENT_SHARE_EXPLAIN = 478;
		public const int EVENT_SHARE_BONUS = 479;
		public const int EVENT_VER130_BUG = 480;
		public const int EVENT_CRASH_RACE_1 = 481;
		public const int EVENT_CRASH_RACE_3 = 482;
		public const int EVENT_ACQUIRE_WINNING_PRIZEGP_RANKUP = 483;
		public const int EVENT_LEVELLIMIT_UP = 484;
		public const int EVENT_ACQUIRE_WINNING_PRIZEGP_COLLECT = 485;
		public const int EVENT_ACQUIRE_WINNING_PRIZEGP_RANKUP_COLLECT = 486;
		public const int EVENT_FAMEGP_EXPLAIN = 488;
		public const int EVENT_FAMEGP_CARLOST = 489;
		public const int EVENT_ASSIGN_CHANGED = 494;
		public const int EVENT_FUNYA_APPEAR = 495;
		public const int EVENT_FUNYA_BUY = 496;
		public const int EVENT_FUNYA_COMPLETE = 497;
		public const int EVENT_FUNYA_TIMELIMIT1 = 498;
		public const int EVENT_FUNYA_TIMELIMIT2 = 499;
		public const int EVENT_COLLABO_ATTENTION = 500;
		public const int EVENT_COLLABO_FUNYA_RACE = 501;
		public const int EVENT_GUMBALL_APPEAR = 502;
		public const int EVENT_GUMBALL_BUY = 503;
		public const int EVENT_GUMBALL_COMPLETE = 504;
		public const int EVENT_GUMBALL_TIMELIMIT1 = 505;
		public const int EVENT_GUMBALL_TIMELIMIT2 = 506;
		public const int EVENT_COLLABO_GUMBALL_RACE = 507;
		/// <summary>
		/// A string array, null until assigned.
		/// </summary>
		public string[] eventMsgs_;

		public Character[] characters_;
		public int[] passers_;
		public string[] characterSource_;
		/// <summary>
		/// Static and not readonly, so replacing the array affects every instance.
		/// </summary>
		public static int[] nextExpTable_;
		/// <summary>
		/// Character ids are sparse: 0, then 5 to 10, 14 to 23, 26 to 28, 30, 32 to 34, 37, 38, 44
		/// and 45.
		/// </summary>
		public const int CHARA_MINAKO = 0;
		public const int CHARA_PAINT = 5;
		public const int CHARA_CARSHOP = 6;
		public const int CHARA_ITEMSHOP = 7;
		public const int CHARA_WAIRO = 8;
		public const int CHARA_ABFALLA = 9;
		public const int CHARA_BRIRILIN = 10;
		public const int CHARA_CARPENTER = 14;
		public const int CHARA_PROMOTER = 15;
		public const int CHARA_TOMITA = 16;
		public const int CHARA_MONAPO = 17;
		public const int CHARA_PECCHIN = 18;
		public const int CHARA_OIL_KING = 19;
		public const int CHARA_COIN = 20;
		public const int CHARA_EGG = 21;
		public const int CHARA_MECKANIC = 22;
		public const int CHARA_DRIVER = 23;
		public const int CHARA_CHINDON00 = 26;
		public const int CHARA_CHINDON01 = 27;
		public const int CHARA_CHINDON02 = 28;
		public const int CHARA_CHINDON_APOLOGY = 30;
		public const int CHARA_SUPER_PRESIDENT = 32;
		public const int CHARA_ULTRA_PRESIDENT = 33;
		public const int CHARA_ONI_PRESIDENT = 34;
		public const int CHARA_FUNYAMORA = 37;
		public const int CHARA_KURAGE_FUNYA = 38;
		public const int CHARA_GUMBALL = 44;
		public const int CHARA_GUMBALL_PRESIDENT = 45;

		public CarData[] carData_;
		/// <summary>
		/// readonly fixes only the array reference.
		/// </summary>
		public static readonly string[] CAR_GRADE_FOOTER;
		public BodyStyleData[] bodyStyleData_;
		public DriveData[] driveData_;
		public SkillData[] skillData_;
		public SkillData[] driverAbilities_;
		public SkillData[] mechanicAbilities_;
		public LicenseData[] licenseData_;
		/// <summary>
		/// Four independent ints, 0 until assigned.
		/// </summary>
		public int charaNationalStaff_;
		public int charaNationalPresident_;
		public int charaWorldStaff_;
		public int charaWorldPresident_;
		public CareerData[] careerData_;
		public Owner owner_;
		public ItemData[] itemData_;
		public ItemData[] researchItemData_;
		public ItemData[] technologyItemData_;
		public ItemData[] trainingItemData_;
		public ItemData[] eggItemData_;
		public ItemData[] ingotItemData_;
		public ItemData[] seedItemData_;
		public ItemData[] bookItemData_;
		public ItemData[] useItemData_;
		public ItemData[] aubItemData_;
		/// <summary>
		/// USEITEMP_ names three positions, 0 to 2, with no END constant in this group; usingItems_
		/// is a list of long arrays declared just after them.
		/// </summary>
		public const int USEITEMP_ID = 0;
		public const int USEITEMP_BEGIN = 1;
		public const int USEITEMP_TIME = 2;
		public List<long[]> usingItems_;
		public LotData[] lotData_;
		public List<DataPack> lotteryGiftBuffer_;
		public LimitedLotteryData[] limitedLotData_;
		public HintData[] hintData_;
		public TrainingData[] trainingData_;
		public PartsData[] partsData_;
		/// <summary>
		/// Jagged, so each inner array can differ in length and may be null.
		/// </summary>
		public PartsData[][] partsDataTable_;
		public List<Parts> salePartsList_;
		public PartsTypeData[] partsTypeData_;
		public PartsFeatureData[] partsFeatureData_;
		public TechnologyData[] technologyData_;
		public AubBonusData[] aubBonusData_;
		public Store store_;
		public List<object[]> audienceGifts_;
		public RankBonusData[] rankBonusData_;
		public RankBonusData[] rankBonusTable_;

		/// <summary>
		/// WINDOWn_WIDTH and WINDOWn_HEIGHT come in pairs. Widths range from 154 (window 35) to 232
		/// (window 29) and heights from 70 (window 7) to 228 (window 2).
		/// </summary>
		public const int WINDOW1_WIDTH = 194;
		public const int WINDOW1_HEIGHT = 132;
		public const int WINDOW2_WIDTH = 226;
		public const int WINDOW2_HEIGHT = 228;
		public const int WINDOW3_WIDTH = 218;
		public const int WINDOW3_HEIGHT = 170;
		public const int WINDOW4_WIDTH = 202;
		public const int WINDOW4_HEIGHT = 165;
		public const int WINDOW5_WIDTH = 218;
		public const int WINDOW5_HEIGHT = 186;
		public const int WINDOW6_WIDTH = 218;
		public const int WINDOW6_HEIGHT = 176;
		public const int WINDOW7_WIDTH = 218;
		public const int WINDOW7_HEIGHT = 70;
		public const int WINDOW8_WIDTH = 218;
		public const int WINDOW8_HEIGHT = 186;
		public const int WINDOW9_WIDTH = 218;
		public const int WINDOW9_HEIGHT = 186;
		/// <summary>
		/// The numbering jumps from 9 to 11; no WINDOW10 pair is defined.
		/// </summary>
		public const int WINDOW11_WIDTH = 202;
		public const int WINDOW11_HEIGHT = 150;
		public const int WINDOW12_WIDTH = 202;
		public const int WINDOW12_HEIGHT = 150;
		public const int WINDOW13_WIDTH = 198;
		public const int WINDOW13_HEIGHT = 150;
		public const int WINDOW14_WIDTH = 198;
		public const int WINDOW14_HEIGHT = 190;
		public const int WINDOW15_WIDTH = 218;
		public const int WINDOW15_HEIGHT = 186;
		public const int WINDOW16_WIDTH = 218;
		public const int WINDOW16_HEIGHT = 166;
		public const int WINDOW17_WIDTH = 218;
		public const int WINDOW17_HEIGHT = 186;
		public const int WINDOW18_WIDTH = 218;
		public const int WINDOW18_HEIGHT = 186;
		public const int WINDOW19_WIDTH = 218;
		public const int WINDOW19_HEIGHT = 186;
		public const int WINDOW20_WIDTH = 218;
		public const int WINDOW20_HEIGHT = 186;
		public const int WINDOW21_WIDTH = 218;
		public const int WINDOW21_HEIGHT = 134;
		public const int WINDOW22_WIDTH = 218;
		public const int WINDOW22_HEIGHT = 181;
		public const int WINDOW23_WIDTH = 218;
		public const int WINDOW23_HEIGHT = 174;
		public const int WINDOW24_WIDTH = 218;
		public const int WINDOW24_HEIGHT = 186;
		public const int WINDOW25_WIDTH = 230;
		public const int WINDOW25_HEIGHT = 214;
		public const int WINDOW26_WIDTH = 218;
		public const int WINDOW26_HEIGHT = 196;
		public const int WINDOW27_WIDTH = 218;
		public const int WINDOW27_HEIGHT = 182;
		public const int WINDOW28_WIDTH = 218;
		public const int WINDOW28_HEIGHT = 206;
		public const int WINDOW29_WIDTH = 232;
		public const int WINDOW29_HEIGHT = 162;
		public const int WINDOW30_WIDTH = 218;
		public const int WINDOW30_HEIGHT = 186;
		public const int WINDOW31_WIDTH = 203;
		public const int WINDOW31_HEIGHT = 186;
		public const int WINDOW32_WIDTH = 218;
		public const int WINDOW32_HEIGHT = 186;
		public const int WINDOW33_WIDTH = 203;
		public const int WINDOW33_HEIGHT = 186;
		public const int WINDOW34_WIDTH = 203;
		public const int WINDOW34_HEIGHT = 186;
		public const int WINDOW35_WIDTH = 154;
		public const int WINDOW35_HEIGHT = 138;
		public const int WINDOW36_WIDTH = 218;
		public const int WINDOW36_HEIGHT = 186;
		public const int WINDOW37_WIDTH = 218;
		public const int WINDOW37_HEIGHT = 186;
		public const int WINDOW38_WIDTH = 218;
		public const int WINDOW38_HEIGHT = 206;
		public const int WINDOW39_WIDTH = 230;
		public const int WINDOW39_HEIGHT = 219;
		public const int WINDOW40_WIDTH = 206;
		public const int WINDOW40_HEIGHT = 216;
		public const int WINDOW41_WIDTH = 218;
		public const int WINDOW41_HEIGHT = 202;
		public const int WINDOW42_WIDTH = 218;
		public const int WINDOW42_HEIGHT = 206;
		public const int WINDOW43_WIDTH = 218;
		public const int WINDOW43_HEIGHT = 186;
		public const int WINDOW44_WIDTH = 218;
		public const int WINDOW44_HEIGHT = 208;
		public const int WINDOW45_WIDTH = 198;
		public const int WINDOW45_HEIGHT = 166;
		public const int WINDOW46_WIDTH = 218;
		public const int WINDOW46_HEIGHT = 217;
		public const int WINDOW47_WIDTH = 218;
		public const int WINDOW47_HEIGHT = 186;
		public const int WINDOW48_WIDTH = 218;
		public const int WINDOW48_HEIGHT = 216;
		public const int WINDOW49_WIDTH = 218;
		public const int WINDOW49_HEIGHT = 152;
		public const int WINDOW50_WIDTH = 186;
		public const int WINDOW50_HEIGHT = 206;
		public const int WINDOW51_WIDTH = 218;
		public const int WINDOW51_HEIGHT = 194;
		public const int WINDOW52_WIDTH = 198;
		public const int WINDOW52_HEIGHT = 176;
		public const int WINDOW53_WIDTH = 218;
		public const int WINDOW53_HEIGHT = 186;
		public const int WINDOW54_WIDTH = 202;
		public const int WINDOW54_HEIGHT = 154;
		public const int WINDOW55_WIDTH = 218;
		public const int WINDOW55_HEIGHT = 186;
		public const int WINDOW56_WIDTH = 203;
		public const int WINDOW56_HEIGHT = 98;
		public const int WINDOW57_WIDTH = 218;
		public const int WINDOW57_HEIGHT = 218;
		public const int WINDOW58_WIDTH = 203;
		public const int WINDOW58_HEIGHT = 170;
		public const int WINDOW59_WIDTH = 198;
		public const int WINDOW59_HEIGHT = 186;
		public const int WINDOW60_WIDTH = 218;
		public const int WINDOW60_HEIGHT = 186;
		public const int WINDOW61_WIDTH = 218;
		public const int WINDOW61_HEIGHT = 170;
		public const int WINDOW62_WIDTH = 188;
		public const int WINDOW62_HEIGHT = 177;
		public const int WINDOW63_WIDTH = 218;
		public const int WINDOW63_HEIGHT = 186;
		public const int WINDOW64_WIDTH = 218;
		public const int WINDOW64_HEIGHT = 223;
		public const int WINDOW65_WIDTH = 228;
		public const int WINDOW65_HEIGHT = 186;
		public const int WINDOW66_WIDTH = 218;
		public const int WINDOW66_HEIGHT = 176;
		public const int WINDOW67_WIDTH = 218;
		public const int WINDOW67_HEIGHT = 186;
		public const int WINDOW68_WIDTH = 208;
		public const int WINDOW68_HEIGHT = 154;
		public const int WINDOW69_WIDTH = 218;
		public const int WINDOW69_HEIGHT = 199;
		public const int WINDOW70_WIDTH = 218;
		public const int WINDOW70_HEIGHT = 186;
		public const int WINDOW71_WIDTH = 202;
		public const int WINDOW71_HEIGHT = 186;
		public const int WINDOW72_WIDTH = 218;
		public const int WINDOW72_HEIGHT = 189;
		public const int WINDOW73_WIDTH = 218;
		public const int WINDOW73_HEIGHT = 188;
		public const int WINDOW74_WIDTH = 212;
		public const int WINDOW74_HEIGHT = 167;
		public const int WINDOW75_WIDTH = 203;
		public const int WINDOW75_HEIGHT = 159;
		public const int WINDOW76_WIDTH = 223;
		public const int WINDOW76_HEIGHT = 209;
		public const int WINDOW77_WIDTH = 218;
		public const int WINDOW77_HEIGHT = 197;
		public const int WINDOW78_WIDTH = 188;
		public const int WINDOW78_HEIGHT = 186;
		public const int WINDOW79_WIDTH = 206;
		public const int WINDOW79_HEIGHT = 160;
		public const int WINDOW80_WIDTH = 218;
		public const int WINDOW80_HEIGHT = 186;
		public const int WINDOW81_WIDTH = 218;
		public const int WINDOW81_HEIGHT = 186;
		public const int WINDOW82_WIDTH = 228;
		public const int WINDOW82_HEIGHT = 186;

		/// <summary>
		/// A string, null until assigned.
		/// </summary>
		public string platform_;
		public game.map.MapChip scriptArgMapChip_;
		public int scriptArgEstimation_;
		/// <summary>
		/// Four jagged static direction tables plus DIRECT3_DIR. readonly guards only the
		/// references.
		/// </summary>
		public static readonly int[][] DIRECT1;
		public static readonly int[][] DIRECT2;
		public static readonly int[][] DIRECT3;
		public static readonly int[][] DIRECT4;
		public static readonly int[] DIRECT3_DIR;
		/// <summary>
		/// Static and not readonly, so the whole table can be reassigned at run time.
		/// </summary>
		public static float[][] ROTATE8VECTOR;
		/// <summary>
		/// Two plain values, 100 and 40.
		/// </summary>
		public const int MONEY_MINIMUM_FIG = 100;
		public const int ERASE_NEW_WAIT = 40;

		/// <summary>
		/// Three groups with counts of their own: REPORTTERM_END 2, REPORTTYPE_END 2 and REPORT_END
		/// 6. A table covering every combination would hold 2 × 2 × 6 = 24 values.
		/// </summary>
		public const int REPORTTERM_MONTH = 0;
		public const int REPORTTERM_YEAR = 1;
		public const int REPORTTERM_END = 2;
		public const int REPORTTYPE_IN = 0;
		public const int REPORTTYPE_OUT = 1;
		public const int REPORTTYPE_END = 2;
		public const int REPORT_PRIZE = 0;
		public const int REPORT_SPONSOR = 1;
		public const int REPORT_DRIVER = 2;
		public const int REPORT_MECHANIC = 3;
		public const int REPORT_DEVELOP = 4;
		public const int REPORT_ETC = 5;
		public const int REPORT_END = 6;
		/// <summary>
		/// A three-level jagged array of long, null until assigned; each level can differ in
		/// length.
		/// </summary>
		public long[][][] recordReports_;
		public static readonly string[] REPORTTEXT;
		/// <summary>
		/// Single bits 1 and 2, so both together make 3. REPORTFLAGS below is a static readonly int
		/// array.
		/// </summary>
		public const int REPORTFLAG_IN = 1;
		public const int REPORTFLAG_OUT = 2;
		public static readonly int[] REPORTFLAGS;

		/// <summary>
		/// Object types run from 0 to 45 without a gap, 46 values.
		/// </summary>
		public const int GOBJTYPE_FUKIDASHI = 0;
		public const int GOBJTYPE_HUMAN = 1;
		public const int GOBJTYPE_VEHICLE = 2;
		public const int GOBJTYPE_MAPCHIP = 3;
		public const int GOBJTYPE_RACE = 4;
		public const int GOBJTYPE_GAME = 5;
		public const int GOBJTYPE_COM = 6;
		public const int GOBJTYPE_MAPCHIP_GROUND = 7;
		public const int GOBJTYPE_SCALE_CAR = 8;
		public const int GOBJTYPE_CARINFO = 9;
		public const int GOBJTYPE_BAR = 10;
		public const int GOBJTYPE_RESEARCH_DATA = 11;
		public const int GOBJTYPE_STATUS_UP = 12;
		public const int GOBJTYPE_SPECK_UP = 13;
		public const int GOBJTYPE_OWNER = 14;
		public const int GOBJTYPE_TANK_GAUGE = 15;
		public const int GOBJTYPE_GARBAGE_CAN = 16;
		public const int GOBJTYPE_BUILD_TIME = 17;
		public const int GOBJTYPE_DURA_CIRCLE = 18;
		public const int GOBJTYPE_LABO_TIME = 19;
		public const int GOBJTYPE_TRANSPORTER = 20;
		public const int GOBJTYPE_EXP_UP = 21;
		public const int GOBJTYPE_GROUP = 22;
		public const int GOBJTYPE_NITRO_BOOST = 23;
		public const int GOBJTYPE_NITRO_SPARK = 24;
		public const int GOBJTYPE_AUB_POINT = 25;
		public const int GOBJTYPE_RANK = 26;
		public const int GOBJTYPE_WORKBAR_TIME = 27;
		public const int GOBJTYPE_ICON = 28;
		public const int GOBJTYPE_TOUCH_GUIDE = 29;
		public const int GOBJTYPE_RQ = 30;
		public const int GOBJTYPE_RESBODY = 31;
		public const int GOBJTYPE_FUKIDASHI_SKILL = 32;
		public const int GOBJTYPE_FUKIDASHI_CASKET = 33;
		public const int GOBJTYPE_ENERGY_GAUGE = 34;
		public const int GOBJTYPE_GET_EXP = 35;
		public const int GOBJTYPE_ATTENTION = 36;
		public const int GOBJTYPE_MINI_FUKIDASHI = 37;
		public const int GOBJTYPE_HENEGG_FUKIDASHI = 38;
		public const int GOBJTYPE_VALUE_FUKIDASHI = 39;
		public const int GOBJTYPE_WINNING_CAR = 40;
		public const int GOBJTYPE_PARKING = 41;
		public const int GOBJTYPE_BULLET = 42;
		public const int GOBJTYPE_BULLET_SHADOW = 43;
		public const int GOBJTYPE_CROP_FUKI = 44;
		public const int GOBJTYPE_RESIDENT = 45;
		/// <summary>
		/// -1 has every bit set in two's complement, so any mask ANDed with it stays unchanged.
		/// </summary>
		public const int GOBJTYPEBITS_ALL = -1;
		/// <summary>
		/// Twelve record positions, 0 to 11, with GOBJP_END 12 as their count.
		/// </summary>
		public const int GOBJP_TYPE = 0;
		public const int GOBJP_ID = 1;
		public const int GOBJP_DEPTH = 2;
		public const int GOBJP_SEB = 3;
		public const int GOBJP_FRAME = 4;
		public const int GOBJP_X = 5;
		public const int GOBJP_Y = 6;
		public const int GOBJP_FLAG = 7;
		public const int GOBJP_LAYER = 8;
		public const int GOBJP_ALPHA = 9;
		public const int GOBJP_VCOLOR = 10;
		public const int GOBJP_CHIP = 11;
		public const int GOBJP_END = 12;
		/// <summary>
		/// A single bit, 1.
		/// </summary>
		public const int GOBJPFLAG_NIGHT = 1;
		/// <summary>
		/// ZSCALE is 500. ZLIST_ names two positions, 0 and 1, with ZLIST_END 2 as their count.
		/// </summary>
		public const int ZSCALE = 500;
		public const int ZLIST_NORMAL = 0;
		public const int ZLIST_OFFSCREEN = 1;
		public const int ZLIST_END = 2;
		/// <summary>
		/// A java.util Vector, null until assigned.
		/// </summary>
		public Vector strTable_;
		/// <summary>
		/// Four edge positions, with RECT_END 4 as their count. An int[RECT_END] laid out this way
		/// stores edges, not a size: for {10, 20, 110, 70}, 110 − 10 = 100 across and 70 − 20 = 50
		/// down.
		/// </summary>
		public const int RECT_LEFT = 0;
		public const int RECT_TOP = 1;
		public const int RECT_RIGHT = 2;
		public const int RECT_BOTTOM = 3;
		public const int RECT_END = 4;
		/// <summary>
		/// A plain value, 96.
		/// </summary>
		public const int NIGHT_ALPHA = 96;
		/// <summary>
		/// A compile-time constant, so its text is copied into every caller when it is compiled.
		/// </summary>
		public const string NEWS_NAME = "ﾃﾞｲﾘｰｸﾞﾗﾝﾌﾟﾘ";
		/// <summary>
		/// Unlike const, static readonly ints are read at run time, so callers see a changed value
		/// without being recompiled; they stay 0 until assigned.
		/// </summary>
		public static readonly int COLOR_COMMAND_BG;
		public static readonly int COLOR_COMMAND_TEXT;
		public static readonly int COLOR_SELECT_BG;
		public static readonly int COLOR_SELECT_TEXT;
		public static readonly int COLOR_FONT_BLACK;
		public static readonly int COLOR_FONT_LIGHTBLUE;
		public static readonly int COLOR_FONT_GRAY;
		public static readonly int COLOR_RULED_LINE;
		public static readonly int COLOR_LINE;
		public static readonly int COLOR_LINE2;
		public static readonly int COLOR_LINE3;
		public static readonly int COLOR_SELECTED;

		public TeamData[] teamData_;
		/// <summary>
		/// Arrays of OnlineTeamData and OnlineTeam, null until assigned.
		/// </summary>
		public OnlineTeamData[] onlineTeamData_;
		public OnlineTeam[] defaultOnlineTeams_;
		/// <summary>
		/// Two positions, 0 and 1, with MATCHLOG_END 2 as their count. MATCHLOGLIMITS is a separate
		/// value, 30.
		/// </summary>
		public const int MATCHLOG_DEFENCE = 0;
		public const int MATCHLOG_OFFENCE = 1;
		public const int MATCHLOG_END = 2;
		public const int MATCHLOGLIMITS = 30;
		public BattleLog battleMatchLog_;
		/// <summary>
		/// Game data arrays, each null until assigned.
		/// </summary>
		public Group[] groups_;
		public CircuitData[] circuitData_;
		public EntryData[] entryData_;
		public EntryData[] mainGrandprix_;
		public string[] entrySource_;
		public SponsorData[] sponsorData_;

		/// <summary>
		/// Nine colours, 0 to 8, with TEAMCOLOR_END 9 as their count. TEAMCOLOR_NAME,
		/// TEAMCOLOR_FILE and TEAMCOLOR_COST are separate static readonly arrays, and nothing here
		/// forces them to the same length.
		/// </summary>
		public const int TEAMCOLOR_RED = 0;
		public const int TEAMCOLOR_BLUE = 1;
		public const int TEAMCOLOR_GREEN = 2;
		public const int TEAMCOLOR_BLACK = 3;
		public const int TEAMCOLOR_YELLOW = 4;
		public const int TEAMCOLOR_PINK = 5;
		public const int TEAMCOLOR_WHITE = 6;
		public const int TEAMCOLOR_AQUA = 7;
		public const int TEAMCOLOR_NAVY = 8;
		public const int TEAMCOLOR_END = 9;
		public static readonly string[] TEAMCOLOR_NAME;
		public static readonly string[] TEAMCOLOR_FILE;
		public static readonly int[] TEAMCOLOR_COST;

		/// <summary>
		/// Seven consecutive values, 0 to 6, with no END constant.
		/// </summary>
		public const int CALBONUS_PURCHASE = 0;
		public const int CALBONUS_SALE = 1;
		public const int CALBONUS_STAMINA = 2;
		public const int CALBONUS_EXP_UP = 3;
		public const int CALBONUS_DROP_UP = 4;
		public const int CALBONUS_MONEY_UP = 5;
		public const int CALBONUS_SKILL_UP = 6;
		public static readonly string[] CALBONUSTEXT;
		/// <summary>
		/// calendarBonus_ is an int starting at 0, and garage_ is a list of Car that is null until
		/// assigned.
		/// </summary>
		public int calendarBonus_;
		public List<Car> garage_;

		/// <summary>
		/// Four road kinds, 0 to 3, with ROAD_END 4 as their count.
		/// </summary>
		public const int ROAD_ONROAD = 0;
		public const int ROAD_OFFROAD = 1;
		public const int ROAD_WET = 2;
		public const int ROAD_FROZEN = 3;
		public const int ROAD_END = 4;
		public static readonly string[] ROADNAMES;
		/// <summary>
		/// These share the RANK_ prefix with RANK_E to RANK_S2 and overlap them numerically
		/// (RANK_BAD and RANK_E2 are both 1), so a value gives no clue which group it came from.
		/// </summary>
		public const int RANK_VERYBAD = 0;
		public const int RANK_BAD = 1;
		public const int RANK_GOOD = 2;
		public const int RANK_VERYGOOD = 3;

		/// <summary>
		/// Six values, 0 to 5, with TIMING_END 6 as their count. checkScriptIndex_ and the jagged
		/// checkScriptData_ are declared beside them.
		/// </summary>
		public const int TIMING_NONE = 0;
		public const int TIMING_FRAME = 1;
		public const int TIMING_DAY = 2;
		public const int TIMING_WEEK = 3;
		public const int TIMING_MONTH = 4;
		public const int TIMING_RANKUP = 5;
		public const int TIMING_END = 6;
		public int checkScriptWait_;
		public int[] checkScriptIndex_;
		public BaseData[][] checkScriptData_;

		/// <summary>
		/// Eight categories, 0 to 7, with PLAYPOINT_END 8 as their count.
		/// </summary>
		public const int PLAYPOINT_RANK = 0;
		public const int PLAYPOINT_GOLD = 1;
		public const int PLAYPOINT_CAR = 2;
		public const int PLAYPOINT_PARTS = 3;
		public const int PLAYPOINT_TUNE = 4;
		public const int PLAYPOINT_FAN = 5;
		public const int PLAYPOINT_GP = 6;
		public const int PLAYPOINT_FAME = 7;
		public const int PLAYPOINT_END = 8;
		public static readonly string[][] PLAYPOINTTEXTS;
		/// <summary>
		/// Three long-typed fields, two scalars and one jagged array, holding totals wider than
		/// int.
		/// </summary>
		public long lastPlayPoint_;
		public long[][] lastPlayPointDetails_;
		public long playPointHighScore_;

		/// <summary>
		/// Ten positions, 0 to 9, with TAKECAR_END 10 as their count.
		/// </summary>
		public const int TAKECAR_TAKEOK = 0;
		public const int TAKECAR_SPEED = 1;
		public const int TAKECAR_ACCEL = 2;
		public const int TAKECAR_CURVE = 3;
		public const int TAKECAR_DURABILITY = 4;
		public const int TAKECAR_TUNE_SPEED = 5;
		public const int TAKECAR_TUNE_ACCEL = 6;
		public const int TAKECAR_TUNE_CURVE = 7;
		public const int TAKECAR_TUNE_DURABILITY = 8;
		public const int TAKECAR_LEVEL = 9;
		public const int TAKECAR_END = 10;
		public int[][] takeCars_;
		/// <summary>
		/// Eight positions, 0 to 7, with TAKEPARTS_END 8 as their count.
		/// </summary>
		public const int TAKEPARTS_TAKEOK = 0;
		public const int TAKEPARTS_BONUS1 = 1;
		public const int TAKEPARTS_BONUS2 = 2;
		public const int TAKEPARTS_BONUS3 = 3;
		public const int TAKEPARTS_BONUS4 = 4;
		public const int TAKEPARTS_BONUS5 = 5;
		public const int TAKEPARTS_TUNE = 6;
		public const int TAKEPARTS_LEVEL = 7;
		public const int TAKEPARTS_END = 8;
		public int[][] takeParts_;
		/// <summary>
		/// Seven positions, 0 to 6, with TAKECHARA_END 7 as their count.
		/// </summary>
		public const int TAKECHARA_TAKEOK = 0;
		public const int TAKECHARA_ACCELWORK = 1;
		public const int TAKECHARA_SHIFTWORK = 2;
		public const int TAKECHARA_STEERWORK = 3;
		public const int TAKECHARA_CHARM = 4;
		public const int TAKECHARA_TECK = 5;
		public const int TAKECHARA_ANALYSIS = 6;
		public const int TAKECHARA_END = 7;
		public int[][] takeCharas_;

		/// <summary>
		/// Twenty-five guide ids, 0 to 24, with TGUIDE_END 25 as their count.
		/// </summary>
		public const int TGUIDE_RACE = 0;
		public const int TGUIDE_SYSTEM = 1;
		public const int TGUIDE_RECRUIT = 2;
		public const int TGUIDE_TEAM = 3;
		public const int TGUIDE_STORE = 4;
		public const int TGUIDE_SHOP = 5;
		public const int TGUIDE_GARAGE = 6;
		public const int TGUIDE_GROUP = 7;
		public const int TGUIDE_ITEM_SHOP = 8;
		public const int TGUIDE_CAR_SHOP = 9;
		public const int TGUIDE_FUEL_PUMP = 10;
		public const int TGUIDE_TRAINING = 11;
		public const int TGUIDE_LOTTERY = 12;
		public const int TGUIDE_LABORATORY = 13;
		public const int TGUIDE_MATCH_REVANGE = 14;
		public const int TGUIDE_COMPOSE = 15;
		public const int TGUIDE_PARTS = 16;
		public const int TGUIDE_EMPLOY = 17;
		public const int TGUIDE_ANALYZE = 18;
		public const int TGUIDE_RACE_LVUP = 19;
		public const int TGUIDE_TUNE = 20;
		public const int TGUIDE_MATCHRACE = 21;
		public const int TGUIDE_EVOLUTION = 22;
		public const int TGUIDE_AUBEDIT = 23;
		public const int TGUIDE_PARTS_COMPOSE = 24;
		public const int TGUIDE_END = 25;
		/// <summary>
		/// A jagged int array and an int frame counter; the counter starts at 0.
		/// </summary>
		public int[][] touchGuide_;
		public int showTouchGuideFrames_;
		public static readonly int[][] TOUCHGUIDE_PARAMS;

		/// <summary>
		/// Four seasons, 0 to 3.
		/// </summary>
		public const int SEASON_SPRING = 0;
		public const int SEASON_SUMMER = 1;
		public const int SEASON_AUTUMN = 2;
		public const int SEASON_WINTER = 3;

		/// <summary>
		/// Ranks come in letter pairs: even values are the plain letter and odd values the 2
		/// variant. Integer division by 2 gives the letter's place: RANK_C2 = 5 and 5 / 2 = 2, the
		/// same as RANK_C = 4 / 2.
		/// </summary>
		public const int RANK_E = 0;
		public const int RANK_E2 = 1;
		public const int RANK_D = 2;
		public const int RANK_D2 = 3;
		public const int RANK_C = 4;
		public const int RANK_C2 = 5;
		public const int RANK_B = 6;
		public const int RANK_B2 = 7;
		public const int RANK_A = 8;
		public const int RANK_A2 = 9;
		public const int RANK_S = 10;
		public const int RANK_S2 = 11;
		public const int RANK_END = 12;
		public static readonly string[] RANKNAMES;

		/// <summary>
		/// Plain int costs. MOVING_COST2, 3,000,000, is 150 times MOVING_COST1 and still fits in a
		/// signed 32-bit int.
		/// </summary>
		public const int MATCH_COST = 500;
		public const int BUILDCHANGE_COST = 0;
		public const int PROMOTER_COST = 2000;
		public const int MOVING_COST1 = 20000;
		public const int MOVING_COST2 = 3000000;
		/// <summary>
		/// saveLine_ is public and windowTitle_ private; both are ints that start at 0.
		/// </summary>
		public int saveLine_;
		private int windowTitle_;

		/// <summary>
		/// Single bits from 1 to 32, so they combine freely: HUMANFLAG_OUTLINE | HUMANFLAG_REVERSE
		/// is 3.
		/// </summary>
		public const int HUMANFLAG_OUTLINE = 1;
		public const int HUMANFLAG_REVERSE = 2;
		public const int HUMANFLAG_SWIMSUIT = 4;
		public const int HUMANFLAG_USEAURA_HIDE = 8;
		public const int HUMANFLAG_AURA_HIDE = 16;
		public const int HUMANFLAG_CAP_HIDE = 32;
		/// <summary>
		/// Static, so the one array is kept across calls and shared by every instance.
		/// </summary>
		private static float[] DrawCar_clip;
		/// <summary>
		/// scriptArgStrings_ is a single string, not an array, while scriptArgInts_ is an int
		/// array.
		/// </summary>
		public string scriptArgStrings_;
		public int[] scriptArgInts_;
		/// <summary>
		/// Two private Image and Graphics pairs, all null until assigned.
		/// </summary>
		private Image imgOutline1_;
		private Graphics graOutline1_;
		private Image imgOutline2_;
		private Graphics graOutline2_;
		/// <summary>
		/// Static, so one setting applies process-wide; it starts false.
		/// </summary>
		public static bool enableTouchMargin;
		/// <summary>
		/// Allocated once with length 4, equal to RECT_END. Being static, each write into it
		/// replaces the contents seen by every reader.
		/// </summary>
		private static int[] drawFukidashiWindow_result = new int[4];

		/// <summary>
		/// Sixty-one balloon ids, 0 to 60, with FUKIDASHI_END 61 as their count.
		/// </summary>
		public const int FUKIDASHI_YATTA = 0;
		public const int FUKIDASHI_EI = 1;
		public const int FUKIDASHI_GANBARUZO = 2;
		public const int FUKIDASHI_ZEKKOUCHO = 3;
		public const int FUKIDASHI_YOTTEKITA = 4;
		public const int FUKIDASHI_GENKAI = 5;
		public const int FUKIDASHI_RESEARCH_DATA = 6;
		public const int FUKIDASHI_YOSHI = 7;
		public const int FUKIDASHI_DAISEIKOU = 8;
		public const int FUKIDASHI_RAKUSHOU = 9;
		public const int FUKIDASHI_SHIMATTA = 10;
		public const int FUKIDASHI_SIPPAI = 11;
		public const int FUKIDASHI_MUZUKASII = 12;
		public const int FUKIDASHI_ARE = 13;
		public const int FUKIDASHI_ACCEL2_UP = 14;
		public const int FUKIDASHI_SHIFT_UP = 15;
		public const int FUKIDASHI_CORNER_UP = 16;
		public const int FUKIDASHI_CHARM_UP = 17;
		public const int FUKIDASHI_TECK_UP = 18;
		public const int FUKIDASHI_ANALYSIS_UP = 19;
		public const int FUKIDASHI_REPAIR_FIN = 20;
		public const int FUKIDASHI_AURA_PUT = 21;
		public const int FUKIDASHI_AURA_PUT2 = 22;
		public const int FUKIDASHI_HUSTLE = 23;
		public const int FUKIDASHI_TOUCH_CHANGE = 24;
		public const int FUKIDASHI_KANRYOU = 25;
		public const int FUKIDASHI_INFO = 26;
		public const int FUKIDASHI_DOT3 = 27;
		public const int FUKIDASHI_DOUZO = 28;
		public const int FUKIDASHI_FUFUFU = 29;
		public const int FUKIDASHI_GIFT = 30;
		public const int FUKIDASHI_EXP_UP = 31;
		public const int FUKIDASHI_LEVELUP = 32;
		public const int FUKIDASHI_ENVIRONMENT_UP = 33;
		public const int FUKIDASHI_ENVIRONMENT_DOWN = 34;
		public const int FUKIDASHI_MICHIGANAI = 35;
		public const int FUKIDASHI_SPEED_UP = 36;
		public const int FUKIDASHI_ACCEL_UP = 37;
		public const int FUKIDASHI_CURVE_UP = 38;
		public const int FUKIDASHI_EMPHASIS = 39;
		public const int FUKIDASHI_SYOUBU = 40;
		public const int FUKIDASHI_SIKUSIKU = 41;
		public const int FUKIDASHI_FUEL_EMPTY = 42;
		public const int FUKIDASHI_WASSHOI = 43;
		public const int FUKIDASHI_HEAL = 44;
		public const int FUKIDASHI_SKILL = 45;
		public const int FUKIDASHI_CASKET_GET = 46;
		public const int FUKIDASHI_TOUCH = 47;
		public const int FUKIDASHI_UMAI = 48;
		public const int FUKIDASHI_BRAVO = 49;
		public const int FUKIDASHI_HYUHYU = 50;
		public const int FUKIDASHI_ARYA = 51;
		public const int FUKIDASHI_OH = 52;
		public const int FUKIDASHI_ATSUI = 53;
		public const int FUKIDASHI_IKE = 54;
		public const int FUKIDASHI_MAIRIMASHITA = 55;
		public const int FUKIDASHI_PUT_DFORCE = 56;
		public const int FUKIDASHI_VALUE_UP = 57;
		public const int FUKIDASHI_VALUE_DOWN = 58;
		public const int FUKIDASHI_GOMEN = 59;
		public const int FUKIDASHI_UPGRADE_OK = 60;
		public const int FUKIDASHI_END = 61;
		/// <summary>
		/// Two positions, 0 and 1, with FUKIDASHIPARAM_END 2 as their count, beside the jagged
		/// FUKIDASHIPARAM table and the FUKIDASHITEXT strings.
		/// </summary>
		public const int FUKIDASHIPARAM_TYPE = 0;
		public const int FUKIDASHIPARAM_WARN = 1;
		public const int FUKIDASHIPARAM_END = 2;
		public static readonly int[][] FUKIDASHIPARAM;
		public static readonly string[] FUKIDASHITEXT;

		/// <summary>
		/// Five private static mesh arrays: vertices, texture coordinates, colours, indices and a
		/// jagged chip table. Being static, they persist between calls and are shared by every
		/// instance.
		/// </summary>
		private static float[] DrawMapChip_vertices;
		private static float[] DrawMapChip_texCoords;
		private static int[] DrawMapChip_colors;
		private static int[] DrawMapChip_indicies;
		private static int[][] DrawMapChip_chips;
		/// <summary>
		/// Two quality levels, 0 and 1.
		/// </summary>
		public const int QUALITY_LOW = 0;
		public const int QUALITY_HIGH = 1;
		/// <summary>
		/// Three private static float arrays, one per circle kind; each is shared by all callers,
		/// so later writes replace earlier contents.
		/// </summary>
		private static float[] getInscribedCircle_result;
		private static float[] getCircumscribedCircle_result;
		private static float[] getEscribedCircle_result;
		/// <summary>
		/// A java.util Vector, null until assigned.
		/// </summary>
		public Vector updateResourceHumans_;
		/// <summary>
		/// Allocated once with length 2 and shared by every caller, so each write overwrites what
		/// an earlier reader saw.
		/// </summary>
		private static int[] GetGroupPosition_Result = new int[2];
		/// <summary>
		/// A second static readonly string array, separate from RANKNAMES above.
		/// </summary>
		public static readonly string[] RANKS;
		/// <summary>
		/// A private Image and Graphics pair plus a second Graphics field, all null until assigned.
		/// </summary>
		private Image imgTemporary_;
		private Graphics graTemporary_;
		private Graphics bakTemporary_;
		/// <summary>
		/// Private single bits from 1 to 16; all five together make 31.
		/// </summary>
		private const int DRAWPARTS_PARTS = 1;
		private const int DRAWPARTS_SHADOW = 2;
		private const int DRAWPARTS_BOX = 4;
		private const int DRAWPARTS_GRADE = 8;
		private const int DRAWPARTS_FEATURE = 16;
		/// <summary>
		/// A private static int array, null until assigned and shared by all callers.
		/// </summary>
		private static int[] DrawParts_Result;
		private int connectFrame_;
		/// <summary>
		/// Four private static arrays of differing element types (int, long, long, string), null
		/// until assigned.
		/// </summary>
		private static int[] GetTimeTextUnit_Cal;
		private static long[] GetTimeTextUnit_Times;
		private static long[] GetTimeTextUnit_Mul;
		private static string[] GetTimeTextUnit_Unit;
		private static int[] getTimeElements_result;
		private static int[] getCalendar_result;

		/// <summary>
		/// Twenty-seven ids, 0 to 26, with TRACKEVENT_USEMEDAL_END 27 as their count, beside a
		/// static readonly array of names.
		/// </summary>
		public const int TRACKEVENT_USEMEDAL_LOT_CAR = 0;
		public const int TRACKEVENT_USEMEDAL_LOT_PREMIUM = 1;
		public const int TRACKEVENT_USEMEDAL_LOT_ETC = 2;
		public const int TRACKEVENT_USEMEDAL_BUY_FUEL = 3;
		public const int TRACKEVENT_USEMEDAL_BUY_NITRO = 4;
		public const int TRACKEVENT_USEMEDAL_BUY_ITEM = 5;
		public const int TRACKEVENT_USEMEDAL_BUY_ETC = 6;
		public const int TRACKEVENT_USEMEDAL_SKIP_BUILD = 7;
		public const int TRACKEVENT_USEMEDAL_SKIP_LABO = 8;
		public const int TRACKEVENT_USEMEDAL_SKIP_UPGRADE = 9;
		public const int TRACKEVENT_USEMEDAL_SKIP_RESEARCH = 10;
		public const int TRACKEVENT_USEMEDAL_SKIP_TUNECAR = 11;
		public const int TRACKEVENT_USEMEDAL_SKIP_ANALYSIS = 12;
		public const int TRACKEVENT_USEMEDAL_SKIP_EVOLUTION = 13;
		public const int TRACKEVENT_USEMEDAL_SKIP_UNKNOWN = 14;
		public const int TRACKEVENT_USEMEDAL_HEAL_CHARA = 15;
		public const int TRACKEVENT_USEMEDAL_REPAIR_CAR = 16;
		public const int TRACKEVENT_USEMEDAL_RACE_RETRY = 17;
		public const int TRACKEVENT_USEMEDAL_WAREHOUSE = 18;
		public const int TRACKEVENT_USEMEDAL_INSTEAD = 19;
		public const int TRACKEVENT_USEMEDAL_BUY_DANCE_K = 20;
		public const int TRACKEVENT_USEMEDAL_BUY_DANCE_W = 21;
		public const int TRACKEVENT_USEMEDAL_BUY_DANCE_S = 22;
		public const int TRACKEVENT_USEMEDAL_BUY_PARKING_MONEY = 23;
		public const int TRACKEVENT_USEMEDAL_BUY_PARKING_MEDAL = 24;
		public const int TRACKEVENT_USEMEDAL_BUY_WORK = 25;
		public const int TRACKEVENT_USEMEDAL_BUY_CASTLE = 26;
		public const int TRACKEVENT_USEMEDAL_END = 27;
		public static readonly string[] TRACKEVENT_USEMEDAL_NAMES;

		/// <summary>
		/// Private static scratch arrays, each shared by all callers.
		/// </summary>
		private static int[] _unpackElements_result;
		private static int[] GetBoostPosition_Result;
		/// <summary>
		/// Allocated once with length 2 and shared, so each write replaces earlier contents.
		/// </summary>
		private static int[] GetArenaScores_Result = new int[2];
		private static int[] UpdateSpecialEntry_tmp1;
		private static int[] UpdateSpecialEntry_tmp2;
		private static int[] UpdateFriendAub_Buffer;
		/// <summary>
		/// Private, static and readonly; the outer reference is fixed but its rows are not.
		/// </summary>
		private static readonly int[][] DOWNFORCE_PAINT;
		/// <summary>
		/// Private and null until assigned.
		/// </summary>
		private HintData loadingHint_;
		private static long[][] getPlayPointDetails_tmp;

		/// <summary>
		/// Public static ints that are not readonly or const, so any code can change these colours
		/// at run time; they start at 0.
		/// </summary>
		public static int INFO_BAR_COLOR_BLUE;
		public static int INFO_BAR_COLOR_YELLOW;
		public static int INFO_BAR_COLOR_ORANGE;
		public static int INFO_BAR_COLOR_GREEN;
		public static int INFO_BAR_COLOR_BLUE2;
		public static int INFO_BAR_COLOR_ORANGE2;
		public static int INFO_BAR_COLOR_ORANGE3;
		public static int INFO_BAR_COLOR_BLUE3;
		public static int INFO_BAR_COLOR_YELLOW2;
		public static int INFO_BAR_COLOR_ORANGE4;
		/// <summary>
		/// Two jagged colour tables and a border colour array, all static and reassignable.
		/// </summary>
		public static int[][] DEF_GRADATION_START_COLORS;
		public static int[][] DEF_GRADATION_END_COLORS;
		public static int[] DEF_INFO_BAR_BORDER_COLORS;

		/// <summary>
		/// Protected static, so code in classes derived from AppData can read and replace the
		/// shared list.
		/// </summary>
		protected static List<MeasurementSystem> neasurementSystemTable_;
		private long lastSynchronizedCheatTime_;
		/// <summary>
		/// Static but not readonly, so the array can be replaced at run time; it starts with two
		/// entries, Funya then Gumball.
		/// </summary>
		public static Collabos[] CollaboList = { Collabos.Funya, Collabos.Gumball };
	}
}
