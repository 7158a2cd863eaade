/*
 * Holds the state of one game window whose behaviour is chosen by the integer code in type_,
 * together with several hundred named constants for window types, menu entries, dialog ids, list
 * heights and array indices. Forms are made either through the constructors, which store a type
 * code and an optional position and set untilActiveHide_, or through static factories that build a
 * dialog and then adjust type_ or select_. InitDialog runs inside each MakeDialog overload and
 * MakeNoMymenu: it resets position and selection, stores the text and splits the button string on
 * tab characters. Because InitDialog zeroes select_, a chosen default selection has to be written
 * after it. The class also implements JRunnable, and its static fields hold renderers, comparers
 * and time-revision values shared by every instance.
 */
namespace form
{
    using System.Collections.Generic;
    using game;
    using game.map;
    using game.multiplay;
    using game.ui;
    using java.io;
    using java.lang;
    using java.util;
    using bririlin.unity.system;
    using bririlin.unity.system.lineup;
    using bririlin.unity.system.lineup.ui;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using dalviren;
    using dalviren.panel;
    using main;
    using system.billing.ui;
    using system;
    using __MyForm = MyFormBase;
    using __MySaveData = main.AppData;
    using data;

    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Private layout sizes for the menu; MENU_ICON_SIZE is the only floating-point constant in
        /// the class, 23.5f, so it keeps its half unit where it is used.
        /// </summary>
        private const int MENU_STEP_H = 28;
        private const float MENU_ICON_SIZE = 23.5f;
        /// <summary>
        /// Window type codes stored in type_. The values run without gaps from 0 to 185 even though
        /// some are written in hex: TYPE_RACE_READY is 20 and TYPE_RANK's 0x15 is 21, and
        /// TYPE_LABORATORY's 0x1d is 29, between 28 and 30. Codes whose names contain DUMMY or
        /// SUMMY still take a number in the sequence.
        /// </summary>
        public const int TYPE_TALK = 0;
        public const int TYPE_DIALOG = 1;
        public const int TYPE_MAIN_MENU = 2;
        public const int TYPE_INFO_MENU = 3;
        public const int TYPE_SYSTEM_MENU = 4;
        public const int TYPE_RACE_MENU = 5;
        public const int TYPE_OFFICE_MENU = 6;
        public const int TYPE_GRANDPRIX_MENU = 7;
        public const int TYPE_EVENT = 8;
        public const int TYPE_CONFIG = 9;
        public const int TYPE_MANUAL = 10;
        public const int TYPE_SAVE = 11;
        public const int TYPE_NEWS = 12;
        public const int TYPE_WAIT = 13;
        public const int TYPE_CLEARPOINT = 14;
        public const int TYPE_ENDING = 15;
        public const int TYPE_NO_MYMENU = 16;
        public const int TYPE_SAVE_MENU = 17;
        public const int TYPE_MAKE_TEAM = 18;
        public const int TYPE_CIRCUIT_INFO = 19;
        public const int TYPE_RACE_READY = 20;
        public const int TYPE_RANK = 0x15;
        public const int TYPE_TEAMINFO = 0x16;
        public const int TYPE_DRIVER_MARKET = 0x17;
        public const int TYPE_DRIVER_EMPLOY = 0x18;
        public const int TYPE_DRIVER_INFO = 0x19;
        public const int TYPE_SUMMY1 = 26;
        public const int TYPE_SPONSOR_CONTRACT = 27;
        public const int TYPE_SPONSOR_INFO = 28;
        public const int TYPE_LABORATORY = 0x1d;
        public const int TYPE_CREATE_CAR = 30;
        public const int TYPE_DUMMY = 0x1f;
        public const int TYPE_MECHANIC_MARKET = 0x20;
        public const int TYPE_MECHANIC_MANAGE = 0x21;
        public const int TYPE_TUNE_PARTS_LIST = 0x22;
        public const int TYPE_TUNE_PARTS = 0x23;
        public const int TYPE_TUNE_MACHINE_LIST = 0x24;
        public const int TYPE_TUNE_MACHINE = 0x25;
        public const int TYPE_ENTRY_RACE = 0x26;
        public const int TYPE_ENTRY_GRANDPRIX = 0x27;
        public const int TYPE_TRAINING = 40;
        public const int TYPE_LEVELUP = 0x29;
        public const int TYPE_GROUPINFO = 0x2a;
        public const int TYPE_MACINE_MENU = 0x2b;
        public const int TYPE_TALENT_MENU = 0x2c;
        public const int TYPE_RESEARCH_GROUP = 0x2d;
        public const int TYPE_DEVCAR_GROUP = 0x2e;
        public const int TYPE_TUNEUP_GROUP = 0x2f;
        public const int TYPE_EMPROY_GROUP = 0x30;
        public const int TYPE_EVOLUTION_GROUP = 0x31;
        public const int TYPE_RACE_GROUP = 50;
        public const int TYPE_RACE_MACHINE = 0x33;
        public const int TYPE_GETITEM = 0x34;
        public const int TYPE_GARAGE = 0x35;
        public const int TYPE_SCRAP = 0x36;
        public const int TYPE_SALE_CAR = 0x37;
        public const int TYPE_MEMBERLIST = 0x38;
        public const int TYPE_MEMBER = 0x39;
        public const int TYPE_MEMBER_MENU = 0x3a;
        public const int TYPE_OFFERLIST = 0x3b;
        public const int TYPE_OFFER = 60;
        public const int TYPE_LAYOFF = 0x3d;
        public const int TYPE_ENTRY_MENU = 0x3e;
        public const int TYPE_DUMMY6 = 0x3f;
        public const int TYPE_SETUP = 0x40;
        public const int TYPE_SPONSOR_PAY = 0x41;
        public const int TYPE_DUMMY1 = 0x42;
        public const int TYPE_DEVELOPED_MACHINE = 0x43;
        public const int TYPE_DEVELOPED_PARTS = 0x44;
        public const int TYPE_TUNEUPD_PARTS = 0x45;
        public const int TYPE_TUNEUPD_MACHINE = 70;
        public const int TYPE_LEVELUP_MACHINE_PARTS = 0x47;
        public const int TYPE_ANALYSIS = 0x48;
        public const int TYPE_RECONTRACT = 0x49;
        public const int TYPE_DUMMY2 = 0x4a;
        public const int TYPE_DUMMY5 = 0x4b;
        public const int TYPE_REPAIR_CAR = 0x4c;
        public const int TYPE_COMPOSE_CAR_SELECT = 0x4d;
        public const int TYPE_COMPOSE_PARTS_SELECT = 0x4e;
        public const int TYPE_COMPOSE_MATERIAL = 0x4f;
        public const int TYPE_COMPOSE_EXECUTE = 80;
        public const int TYPE_DUMMY3 = 0x51;
        public const int TYPE_EQUIP_PARTS = 0x52;
        public const int TYPE_HEAD_SELECT = 0x53;
        public const int TYPE_BUILD_INFO = 0x54;
        public const int TYPE_UPGRADE_FINISH = 0x55;
        public const int TYPE_STORE = 0x56;
        public const int TYPE_GARBAGE = 0x57;
        public const int TYPE_BUILD = 0x58;
        public const int TYPE_SHOP_SELECT = 0x59;
        public const int TYPE_GIFT = 90;
        public const int TYPE_WAIRO_GIFT = 0x5b;
        public const int TYPE_CAR_SHOP = 0x5c;
        public const int TYPE_ITEM_SHOP = 0x5d;
        public const int TYPE_TREASURE_SHOP = 0x5e;
        public const int TYPE_PAWN_SHOP = 0x5f;
        public const int TYPE_FRIEND_INVITE = 0x60;
        public const int TYPE_LOTTERY = 0x61;
        public const int TYPE_GARAGE_LIST = 0x62;
        public const int TYPE_DESIGNER_SELECT = 0x63;
        public const int TYPE_DESIGN = 100;
        public const int TYPE_EXPERIMENTER_SELECT = 0x65;
        public const int TYPE_EXPERIMENT = 0x66;
        public const int TYPE_TESTER_SELECT = 0x67;
        public const int TYPE_TEST = 0x68;
        public const int TYPE_NITRO_CHARGE = 0x69;
        public const int TYPE_KIT = 0x6a;
        public const int TYPE_TECHNOLOGY = 0x6b;
        public const int TYPE_LVUP_TECHNOLOGY_CONFIRM = 0x6c;
        public const int TYPE_TECHNOLOGY_LVUP = 0x6d;
        public const int TYPE_PRESENT = 110;
        public const int TYPE_ENTRY_MACHINE = 0x6f;
        public const int TYPE_DUMMY4 = 0x70;
        public const int TYPE_MEC_TRAINING_PLAN = 0x71;
        public const int TYPE_MEC_TRAINING_RESULT = 0x72;
        public const int TYPE_MEC_TRAINING_SELECT = 0x73;
        public const int TYPE_MEC_TRAINING_MEMBER = 0x74;
        public const int TYPE_LVUP_SKILL_SELECT = 0x75;
        public const int TYPE_LVUP_SKILL = 0x76;
        public const int TYPE_SKILL_INFO = 0x77;
        public const int TYPE_PARTS_INFO = 120;
        public const int TYPE_RANKUP = 0x79;
        public const int TYPE_ENTRY_LIST = 0x7a;
        public const int TYPE_GRANDPRIX_LIST = 0x7b;
        public const int TYPE_LICENSE = 0x7c;
        public const int TYPE_LOGIN_BONUS = 0x7d;
        public const int TYPE_LOGIN_NEWS = 0x7e;
        public const int TYPE_MATCHRACE_ENTRY = 0x7f;
        public const int TYPE_MATCHRACE_RESULT = 0x80;
        public const int TYPE_MATCHRACE_LOG = 0x81;
        public const int TYPE_MATCHRACE_REVANGE = 130;
        public const int TYPE_ANALYSIS_GROUP = 0x83;
        public const int TYPE_RACE_READY_RETRY = 0x84;
        public const int TYPE_CAR_COLOR_SELECT = 0x85;
        public const int TYPE_STATUS_HINT = 0x86;
        public const int TYPE_BUILD_LIST = 0x87;
        public const int TYPE_USE_TOOL_CHARA = 0x88;
        public const int TYPE_USE_CHARA_TOOL = 0x89;
        public const int TYPE_USE_TOOL = 0x8a;
        public const int TYPE_EVOLUTION_SELECT = 0x8b;
        public const int TYPE_EVOLUTION_WINDOW = 140;
        public const int TYPE_EVOLUTION = 0x8d;
        public const int TYPE_MODELCAR_INFO = 0x8e;
        public const int TYPE_OWNER_INFO = 0x8f;
        public const int TYPE_OWNER_SKILL = 0x90;
        public const int TYPE_BUILD_UPGRADE = 0x91;
        public const int TYPE_TECH_UPGRADE = 0x92;
        public const int TYPE_SPONSOR_REWARDS = 0x93;
        public const int TYPE_LICENSE_ACQUIRE = 0x94;
        public const int TYPE_RIVALRACE_ENTRY = 0x95;
        public const int TYPE_RIVALRACE_RESULT = 150;
        public const int TYPE_MATCH_GIFT = 0x97;
        public const int TYPE_FRIENDAUB_GET = 0x98;
        public const int TYPE_FRIENDAUB_EDIT = 0x99;
        public const int TYPE_FRIEND_GIFT = 0x9a;
        public const int TYPE_LVUP_RACE_LIST = 0x9b;
        public const int TYPE_LVUP_RACE = 0x9c;
        public const int TYPE_NEW_ENTRY = 0x9d;
        public const int TYPE_BOX_OPEN = 0x9e;
        public const int TYPE_COMPENSATION = 0x9f;
        public const int TYPE_MARKET_NOTES = 160;
        public const int TYPE_BILLING_ERR = 0xa1;
        public const int TYPE_BUY_BILLING_ITEM = 0xa2;
        public const int TYPE_RECEIVED_MARKET = 0xa3;
        public const int TYPE_RECEIVED_INSTALLBONUS = 0xa4;
        public const int TYPE_MARKET_RIREKI = 0xa5;
        public const int TYPE_KIYAKU = 0xa6;
        public const int TYPE_CHINDON = 0xa7;
        public const int TYPE_PARKING_SELECT = 0xa8;
        public const int TYPE_SHARE = 0xa9;
        public const int TYPE_FAME_EXPLAIN = 170;
        public const int TYPE_FAME_CAR_SELECT = 0xab;
        public const int TYPE_FAME_EVENT = 0xac;
        public const int TYPE_FAME_LIST = 0xad;
        public const int TYPE_ASSIGN_CHANGE = 0xae;
        public const int TYPE_LT_001 = 0xaf;
        public const int TYPE_LT_002 = 0xb0;
        public const int TYPE_LT_003 = 0xb1;
        public const int TYPE_LT_004 = 0xb2;
        public const int TYPE_COLLABO_SHOP = 0xb3;
        public const int TYPE_CAREER_CHANGE = 180;
        public const int TYPE_CAREER_EXEC = 0xb5;
        /// <summary>
        /// TYPE_END is 182, yet TYPE_MAIL, TYPE_ACTIVITY and TYPE_CONECTERROR follow it as 183, 184
        /// and 185, so a count or bound taken from TYPE_END does not include those three codes.
        /// </summary>
        public const int TYPE_END = 182;
        public const int TYPE_MAIL = 183;
        public const int TYPE_ACTIVITY = 184;
        public const int TYPE_CONECTERROR = 185;
        /// <summary>
        /// Selects which kind of window this instance is. The parameterless constructor leaves it
        /// at 0, which is TYPE_TALK; the other constructors and the factories set it. It is public,
        /// so it can be changed after construction, as MakeNoMymenu does.
        /// </summary>
        public int type_;
        /// <summary>
        /// Menu entry codes, numbered 0 through 36 without gaps; the hex values continue the count,
        /// for example MENU_ENTRY's 0x10 is 16 right after MENU_RANK's 15, and MENU_MAIL's 0x24 is
        /// 36.
        /// </summary>
        public const int MENU_SYSTEM = 0;
        public const int MENU_SAVE = 1;
        public const int MENU_CONFIG = 2;
        public const int MENU_TUTORIAL = 3;
        public const int MENU_RANKING = 4;
        public const int MENU_EXIT = 5;
        public const int MENU_CONTINUE = 6;
        public const int MENU_NEWGAME = 7;
        public const int MENU_DELETE = 8;
        public const int MENU_TITLE = 9;
        public const int MENU_LAB = 10;
        public const int MENU_OFFICE = 11;
        public const int MENU_STAFF = 12;
        public const int MENU_INFO = 13;
        public const int MENU_PROGRAM = 14;
        public const int MENU_RANK = 15;
        public const int MENU_ENTRY = 0x10;
        public const int MENU_MACHINE = 0x11;
        public const int MENU_TALENT = 0x12;
        public const int MENU_MEMBERLIST = 0x13;
        public const int MENU_REPLACE = 20;
        public const int MENU_RETIRE = 0x15;
        public const int MENU_TEAM_INFO = 0x16;
        public const int MENU_EQUIP = 0x17;
        public const int MENU_SALE = 0x18;
        public const int MENU_TUNE = 0x19;
        public const int MENU_BUILD = 0x1a;
        public const int MENU_STORE = 0x1b;
        public const int MENU_TECHNOLOGY = 0x1c;
        public const int MENU_FACILITIES = 0x1d;
        public const int MENU_FRIEND = 30;
        public const int MENU_AUB = 0x1f;
        public const int MENU_SKIP = 0x20;
        public const int MENU_SP = 0x21;
        public const int MENU_TWEET = 0x22;
        public const int MENU_DUIHUANMA = 0x23;
        public const int MENU_MAIL = 0x24;
        /// <summary>
        /// Two button labels separated by a tab. InitDialog splits its button string on "\t", so
        /// this constant on its own would give two entries; MakeNoMymenu passes it through LT
        /// first, and the split then acts on LT's result.
        /// </summary>
        public const string BUTTONSTR_HAI_IIE = "はい\tいいえ";
        /// <summary>
        /// 0x10, that is 16.
        /// </summary>
        public const int TITLE_HEIGHT = 0x10;
        private int scrollValue_;
        /// <summary>
        /// Every constructor sets this to true, including the parameterless one that MakeDialog
        /// uses through an object initializer; being public, a caller can clear it after
        /// construction.
        /// </summary>
        public bool untilActiveHide_;
        /// <summary>
        /// Index of the current selection. InitDialog resets it to 0, and the three-argument
        /// MakeDialog overload writes its defaultSelect here only after InitDialog has run.
        /// </summary>
        public int select_;
        private int select2_;
        private int select3_;
        private int[] selects_;
        private int x_;
        private int y_;
        private int frame_;
        private int frame2_;
        private int frame3_;
        private bririlin.unity.ui.TextLayout textLay_;
        private int[][] menus_;
        /// <summary>
        /// Button labels for a dialog, filled by InitDialog from a tab-separated string. An empty
        /// button string is replaced by a single default label before the split, so
        /// MakeDialog(text) still gets one label.
        /// </summary>
        private string[] selectButtons_;
        /// <summary>
        /// Generic public slots of int and long type; they start at 0 and, being public, can be
        /// filled by callers before the form is shown.
        /// </summary>
        public int value1_;
        public int value2_;
        public int value3_;
        public int value4_;
        public long valueL1_;
        public long valueL2_;
        public int mode_;
        public bool switch1_;
        public int[] tabs_;
        public int tab_;
        private int focus_;
        private int scrollMax_;
        private Movie movie_;
        private int movieWait_;
        /// <summary>
        /// Dialog body text, stored unchanged by InitDialog.
        /// </summary>
        public string text_;
        private string[] textAry_;
        private int textIdx_;
        private int pagesNum_;
        public int page_;
        private int oldPage_;
        private long nitroAnimationTime_;
        private int nitroAnimValue_;
        private game.Car nitroAnimCar_;
        public int humanCharaIndex_;
        private string talkArg_;
        private int nextIndex_;
        /// <summary>
        /// Public references to game and data objects the window can work on; all start as null by
        /// default, so any of them may be unset for a given type_.
        /// </summary>
        public Store store_;
        public int humanIndex_;
        public game.Human human_;
        public MapChip mapchip_;
        public data.Character chara_;
        public ChipModel chipModel_;
        public data.ItemData itemData_;
        public PartsData partsData_;
        public CarData carData_;
        public game.Car car_;
        public game.Parts parts_;
        public Building building_;
        public DataPack data_;
        public DataPack tmpDat_;
        public data.LotData lot_;
        public CarKit kit_;
        public data.DriveData drive_;
        public Group group_;
        public data.TechnologyData technology_;
        public data.EntryData entry_;
        public data.CircuitData circuit_;
        public data.TrainingData training_;
        public data.SkillData skill_;
        public string password_;
        public string[] compensation_;
        public data.TeamData team_;
        public OnlineTeam onlineTeam_;
        public BattleLog battleLog_;
        public data.SponsorData sponsor_;
        public data.LicenseData license_;
        public game.Car[] cars_;
        public LineupData lineup_;
        public bririlin.unity.ui.Image[] activity_Imgs;
        public List<Activity_Image> ImgIndexs;
        public int activity_Index;
        public int activity_frame;
        public int buildFrame_;
        public int workerFrame_;
        /// <summary>
        /// Generic public slots shaped as arrays of one to three levels, long arrays, Vectors and a
        /// plain object; all start as null.
        /// </summary>
        public int[] list1_;
        public int[] list2_;
        public int[] list3_;
        public int[] list4_;
        public int[] list5_;
        public float[] flist1_;
        public int[][] qlist1_;
        public int[][] qlist2_;
        public int[][] qlist3_;
        public int[][][] clist1_;
        public int[][][] clist2_;
        public int[] confirm_;
        public long[][] qlistL1_;
        public long[][] qlistL2_;
        /// <summary>
        /// Starts as null, unlike dataTable_, which is created with the instance.
        /// </summary>
        public List<DataPack> dataList_;
        public Vector ary1_;
        public Vector ary2_;
        public Vector ary3_;
        public Vector ary4_;
        public object object_;
        public bool[] selectList_;
        public DelayEvent delayEvent_;
        public bool refImgCircuits_;
        public bririlin.unity.ui.Image[][] imgCircuits_;
        public bool forceDraw_;
        public ApplyTask applyTask_;
        public BillingItem billingItem_;
        public string[] marketNotes_;
        private bool skipUpdateBillingSales_;
        public SwipeBox swipeBox_;
        public SwipeBox swipeBox2_;
        public int focusFrame_;
        public PopupPanel popupPanel_;
        public bool ltCheck_;
        private const int POWERUP_SLOT = 5;
        /// <summary>
        /// 0x19 is 25; the second end frame, 50, is exactly twice that.
        /// </summary>
        private const int MAKET_ITEM_GET_END_FRAME = 0x19;
        private const int MAKET_ITEM_GET_END_FRAME2 = 50;
        /// <summary>
        /// Height constants for the list screens in the SHOW_ family, ranging from 2
        /// (SHOW_AUBBONUS_H) to 9 (SHOW_SKILL_H).
        /// </summary>
        private const int SHOW_RANK_H = 7;
        private const int SHOW_PARTS_H = 5;
        private const int SHOW_TUNE_CAR_H = 6;
        private const int SHOW_TRAINING_H = 5;
        private const int SHOW_RESEARCH_H = 4;
        private const int SHOW_MEMBER_H = 7;
        private const int SHOW_TAKELIST_H = 7;
        private const int SHOW_MATERIAL_H = 5;
        private const int SHOW_EQUIP_H = 5;
        private const int SHOW_STORE_H = 6;
        private const int SHOW_SHOP_H = 6;
        private const int SHOW_CAR_H = 6;
        private const int SHOW_DEV_TRAINING_H = 6;
        private const int SHOW_MEC_TRAINING_H = 6;
        private const int SHOW_ENTRY_H = 6;
        private const int SHOW_GRANDPRIX_H = 3;
        private const int SHOW_LICENSE_H = 7;
        private const int SHOW_TECHNOLOGY_H = 6;
        private const int SHOW_MATCHLOG_H = 4;
        private const int SHOW_MATCH_RANKING_H = 7;
        private const int SHOW_SKILL_H = 9;
        private const int SHOW_BUILD_H = 7;
        private const int SHOW_MODELCAR_H = 3;
        private const int SHOW_BUILD_UPGRADE_H = 3;
        private const int SHOW_TECH_UPGRADE_H = 3;
        private const int SHOW_AUBBONUS_H = 2;
        private const int SHOW_RIREKI_H = 7;
        private const int SHOW_HISTORY_H = 7;
        private const int SHOW_FAMELIST_H = 7;
        private const int SHOW_ASSIGN_H = 6;
        public int[] dialogExtension_;
        /// <summary>
        /// Two parallel sets of ranking records, the current one and a new one, each an array of
        /// arrays of MatchRankingRecord.
        /// </summary>
        private MatchRankingRecord[][] matchRanking_;
        private MatchRankingRecord[][] matchRankingNew_;
        private bool requestMatchRanking_;
        private bool matchRankingSucceed_;
        /// <summary>
        /// Upper limit of 30 for the match top-rank count.
        /// </summary>
        private const int MATCHTOPRANK_MAX = 30;
        public bool trainingBigBonus_;
        public data.Character trainingCheer_;
        /// <summary>
        /// Event kinds 0 to 5, with EVENT_END at 6 as one past the last; EVENT_BATTLE and
        /// EVENT_BATTLE_NIGHT are separate codes, 3 and 4.
        /// </summary>
        public const int EVENT_HAPPY = 0;
        public const int EVENT_UNHAPPY = 1;
        public const int EVENT_SPECIAL = 2;
        public const int EVENT_BATTLE = 3;
        public const int EVENT_BATTLE_NIGHT = 4;
        public const int EVENT_FAME = 5;
        public const int EVENT_END = 6;
        private int[] eventIds_;
        private int[] eventAnim_;
        private string[] eventTexts_;
        /// <summary>
        /// Initialised to -1; dialogId_ is the only other field in this class that starts at -1
        /// rather than the default 0.
        /// </summary>
        private int jingle_ = -1;
        /// <summary>
        /// Resource index constants grouped by event family; numbering restarts at 0 in each group,
        /// so index 0 is the BG entry in all four groups while index 1 means the chara, the window,
        /// the name bar or the flash depending on the family.
        /// </summary>
        private const int RESHAPPY_SEB_BG = 0;
        private const int RESHAPPY_SEB_CHARA = 1;
        private const int RESHAPPY_SEB_MINI = 2;
        private const int RESSPECIAL_SEB_BG = 0;
        private const int RESSPECIAL_SEB_WINDOW = 1;
        private const int RESSPECIAL_SEB_MINI_HAPPY = 2;
        private const int RESSPECIAL_SEB_SHADOW = 3;
        private const int RESSPECIAL_SEB_MINI_SAD = 4;
        private const int RESBATTLE_BG = 0;
        private const int RESBATTLE_NAMEBAR = 1;
        private const int RESBATTLE_RESULT = 2;
        private const int RESFAME_BG = 0;
        private const int RESFAME_FLASH = 1;
        private const int RESFAME_STR = 2;
        private ResourceManager[] resEvents_;
        /// <summary>
        /// Item kinds 0 to 5 in the GETITEM_ family; they are public so callers outside the class
        /// can pass them.
        /// </summary>
        public const int GETITEM_CAR = 0;
        public const int GETITEM_DRIVE = 1;
        public const int GETITEM_PARTS = 2;
        public const int GETITEM_SPONSOR = 3;
        public const int GETITEM_BUILD = 4;
        public const int GETITEM_TRAINING = 5;
        private int saveState_;
        /// <summary>
        /// Six lines for the news view.
        /// </summary>
        private const int NEWS_LINES = 6;
        /// <summary>
        /// Building categories 0 to 2; BCATEGORY_END, 3, equals the number of categories above it.
        /// </summary>
        private const int BCATEGORY_ENVIRONMENT = 0;
        private const int BCATEGORY_WORKSHOP = 1;
        private const int BCATEGORY_SIGHTSEEING = 2;
        private const int BCATEGORY_END = 3;
        private int buildCategory_;
        private int[][][] buildList_;
        public int arg1_;
        public int arg2_;
        public int arg3_;
        /// <summary>
        /// MakeWait stores its argument here; the other factories leave it at 0.
        /// </summary>
        public int wait_;
        public int waitArg_;
        private bool inputMode_;
        private int inputFig_;
        /// <summary>
        /// Page numbers 0 to 7 of the CHARAPAGE_ family, followed by two small families for the
        /// parts list and the entry page that also restart at 0.
        /// </summary>
        private const int CHARAPAGE_MEMBER = 0;
        private const int CHARAPAGE_STATUS = 1;
        private const int CHARAPAGE_LEVELUP = 2;
        private const int CHARAPAGE_OFFER = 3;
        private const int CHARAPAGE_MEC_TRAINING = 4;
        private const int CHARAPAGE_SKILL1 = 5;
        private const int CHARAPAGE_SKILL2 = 6;
        private const int CHARAPAGE_ASSIGN = 7;
        private const int PARTSLIST_MAIN = 0;
        private const int PARTSLIST_SPECK = 1;
        private const int ENTRYPAGE_NORMAL = 0;
        private const int ENTRYPAGE_GRANDPRIX = 1;
        private const int ENTRYPAGE_MATCH = 2;
        private const int ENTRYPAGE_GPINFO = 3;
        private MyObjectManager objMan_;
        /// <summary>
        /// Values held in thState_, 0 to 3; a new instance starts at 0, THSTATE_NONE, because the
        /// field has no initializer.
        /// </summary>
        private const int THSTATE_NONE = 0;
        private const int THSTATE_RUN = 1;
        private const int THSTATE_OK = 2;
        private const int THSTATE_NG = 3;
        private JThread th_;
        /// <summary>
        /// Declared as System.Exception, so any exception object can be kept here.
        /// </summary>
        private System.Exception thExp_;
        private int thState_;
        /// <summary>
        /// Mode numbers 0 to 12 stored in thMode_; the two THMODEPARAM_ values reuse 0 and 1 and
        /// form a separate family.
        /// </summary>
        private const int THMODE_TEAM_REGIST = 0;
        private const int THMODE_COMPENSATION = 1;
        private const int THMODE_MATCHRACE_SEARCH = 2;
        private const int THMODE_MATCHRACE_SEARCH2 = 3;
        private const int THMODE_MATCHRACE_RANKING = 4;
        private const int THMODE_MATCHRACE_START = 5;
        private const int THMODE_MATCHRACE_RESULT = 6;
        private const int THMODE_SERVER_UPDATE = 7;
        private const int THMODE_BILLING_LIST = 8;
        private const int THMODE_BILLING_PURCHASE = 9;
        private const int THMODE_VERSION_CHECK = 10;
        private const int THMODE_REGIST_SCORE = 11;
        private const int THMODE_SHARE = 12;
        private const int THMODEPARAM_HIDEWND = 0;
        private const int THMODEPARAM_ASYNC = 1;
        private int thMode_;
        /// <summary>
        /// Typed as object, so the argument and the result can be of any type and must be cast back
        /// by whoever reads them.
        /// </summary>
        private object thArgument_;
        private object thResult_;
        private bool thInterrupt_;
        public Owner owner_;
        /// <summary>
        /// Shop kinds 0 to 2 and shop event codes 0 to 5; both families are private and start from
        /// 0.
        /// </summary>
        private const int SHOPTYPE_CAR = 0;
        private const int SHOPTYPE_ITEM = 1;
        private const int SHOPTYPE_TREASURE = 2;
        private const int SHOPEVENT_GREETING = 0;
        private const int SHOPEVENT_ENTER = 1;
        private const int SHOPEVENT_EXIT = 2;
        private const int SHOPEVENT_BUY = 3;
        private const int SHOPEVENT_CONTINUE = 4;
        private const int SHOPEVENT_SOLDOUT = 5;
        private int shopBuyCount_;
        private LotteryManager lotMan_;
        /// <summary>
        /// Index constants in the FP_ family; the numbering skips 8 and 9 (FP_WAIT is 7, FP_POS is
        /// 10) and ends at FP_SKILL, 0x11, which is 17.
        /// </summary>
        private const int FP_KAISU = 0;
        private const int FP_UPEND = 1;
        private const int FP_POWER = 2;
        private const int FP_NEXT = 3;
        private const int FP_MODE = 4;
        private const int FP_TIME = 5;
        private const int FP_RHYTHM = 6;
        private const int FP_WAIT = 7;
        private const int FP_POS = 10;
        private const int FP_LINE = 11;
        private const int FP_SPEED = 12;
        private const int FP_LINE_MOVE = 13;
        private const int FP_LINE_BEGIN = 14;
        private const int FP_LINE_TO = 15;
        private const int FP_LINE_LEN = 0x10;
        private const int FP_SKILL = 0x11;
        /// <summary>
        /// Phase string indices 0 to 20; the hex ones continue the count, for example
        /// PHASESTR_4_END2's 0x10 is 16 and PHASESTR_SKILL_M's 0x13 is 19.
        /// </summary>
        private const int PHASESTR_1_S = 0;
        private const int PHASESTR_2_S1 = 1;
        private const int PHASESTR_2_M1 = 2;
        private const int PHASESTR_2_S2 = 3;
        private const int PHASESTR_2_M2 = 4;
        private const int PHASESTR_3_S_E = 5;
        private const int PHASESTR_3_M_E = 6;
        private const int PHASESTR_3_M = 7;
        private const int PHASESTR_3_L = 8;
        private const int PHASESTR_4_M = 9;
        private const int PHASESTR_4_L = 10;
        private const int PHASESTR_5_M = 11;
        private const int PHASESTR_5_L = 12;
        private const int PHASESTR_1_2_3_END1 = 13;
        private const int PHASESTR_1_2_3_END2 = 14;
        private const int PHASESTR_4_END1 = 15;
        private const int PHASESTR_4_END2 = 0x10;
        private const int PHASESTR_5_END = 17;
        private const int PHASESTR_SKILL_S = 0x12;
        private const int PHASESTR_SKILL_M = 0x13;
        private const int PHASESTR_SKILL_L = 20;
        /// <summary>
        /// Command codes 0 to 9 in the CMD_ family, declared just above the commands_ array.
        /// </summary>
        private const int CMD_NITRO = 0;
        private const int CMD_REPAIR = 1;
        private const int CMD_COMPOSE = 2;
        private const int CMD_ANALYSIS = 3;
        private const int CMD_KIT = 4;
        private const int CMD_ENTRY = 5;
        private const int CMD_EQUIP = 6;
        private const int CMD_REMOVE = 7;
        private const int CMD_PURCHASE = 8;
        private const int CMD_EVOLUTION = 9;
        private int[] commands_;
        /// <summary>
        /// Car setup indices 0 to 13; CARSETUP_END, 14, is one past the last and equals the number
        /// of entries.
        /// </summary>
        private const int CARSETUP_POS = 0;
        private const int CARSETUP_LINE = 1;
        private const int CARSETUP_SPEED = 2;
        private const int CARSETUP_FRAME = 3;
        private const int CARSETUP_SPEED_MAX = 4;
        private const int CARSETUP_LINE_MOVE = 5;
        private const int CARSETUP_LINE_BEGIN = 6;
        private const int CARSETUP_LINE_TO = 7;
        private const int CARSETUP_LINE_LEN = 8;
        private const int CARSETUP_DECIDE_LINE = 9;
        private const int CARSETUP_CAMERA = 10;
        private const int CARSETUP_CAMERA_SPEED = 11;
        private const int CARSETUP_BONUS = 12;
        private const int CARSETUP_ESTIMATE = 13;
        private const int CARSETUP_END = 14;
        private int[] carSetup_;
        public bool matchRaceUploaded_;
        /// <summary>
        /// Public lists for match race data; all start as null and must be created before items are
        /// added.
        /// </summary>
        public List<OnlineTeam> matchRaceTeams_;
        public List<int[]> matchRaceCircuits_;
        public List<DataPack[]> matchRacePrizes_;
        public List<int> matchRaceMonies_;
        public List<int> matchWinningPer_;
        public List<int> matchFuels_;
        /// <summary>
        /// Public limit of 6 for match lists.
        /// </summary>
        public const int MATCH_LIST_MAX = 6;
        /// <summary>
        /// Private dialog ids 100 to 112; DLGID_SALE's 100 is written in decimal and the rest in
        /// hex, for example DLGID_HEAL's 0x70 is 112.
        /// </summary>
        private const int DLGID_SALE = 100;
        private const int DLGID_SCRAP = 0x65;
        private const int DLGID_PAINT = 0x66;
        private const int DLGID_UPGRADE = 0x67;
        private const int DLGID_TIMESKIP = 0x68;
        private const int DLGID_REPAIR = 0x69;
        private const int DLGID_KIT = 0x6a;
        private const int DLGID_LACK_FUEL_ENTRY = 0x6b;
        private const int DLGID_LACK_FUEL_RACE = 0x6c;
        private const int DLGID_CANCEL = 0x6d;
        private const int DLGID_RACE_LEVELUP = 110;
        private const int DLGID_MEDAL = 0x6f;
        private const int DLGID_HEAL = 0x70;
        /// <summary>
        /// Public dialog ids start at 0x1f40 (8000) and run to 0x1f4a (8010), so they do not
        /// overlap the private ids 100 to 112 above.
        /// </summary>
        public const int DLGID_SAVE_RESTORE = 0x1f40;
        public const int DLGID_MIG_CANCEL = 0x1f41;
        public const int DLGID_REVIEW = 0x1f42;
        public const int DLGID_RETRY = 0x1f43;
        public const int DLGID_PROMOTER = 0x1f44;
        public const int DLGID_MOVING = 0x1f45;
        public const int DLGID_ITEMSHOP = 0x1f46;
        public const int DLGID_SPEEDUP = 0x1f47;
        public const int DLGID_VERSION = 0x1f48;
        public const int DLGID_SHARE = 0x1f49;
        public const int DLGID_COLLABO = 0x1f4a;
        private SubForm.Process process_;
        private int processStep_;
        private bririlin.unity.ui.Image imgHeadBack_;
        private const int CHINDON_TALK = 0;
        private const int CHINDON_SELECT = 1;
        private const int CHINDON_SHOW_AD = 2;
        /// <summary>
        /// Static, so one value is shared by every SubForm instance rather than kept per form.
        /// </summary>
        public static long RevisePreliminaryTimeBase_;
        public static int RevisePreliminaryTimeRatio_;
        private int view_id = 0;
        private int view_MailList = 0;
        /// <summary>
        /// Starts as null; the mail view fields around it start at 0 or false.
        /// </summary>
        private Mail mail_clicked = null;
        private int mail_LeftBtn = 0;
        private bool bCanEnter = false;
        /// <summary>
        /// Public id of the dialog, starting at -1; none of the factories shown set it.
        /// </summary>
        public int dialogId_ = -1;

        private int[][] GetGroupAssignInfo_tmp;

        /// <summary>
        /// Static caches of renderers, comparers and a finish callback, shared by all instances;
        /// each starts as null.
        /// </summary>
        private static ButtonRender cachedButtonRender1_;
        private static ButtonRender cachedButtonRender2_;
        private static ButtonRender cachedButtonRender3_;
        private static ButtonRender cachedButtonRender4_;
        private static ButtonRender cachedButtonRender5_;
        private static ArrayUtil.CompareMethod<int[]> cachedIntArrayCompare_;
        private static ArrayUtil.CompareMethod<object[]> cachedObjectArrayCompare_;
        private static ArrayUtil.CompareMethod<int> cachedIntCompare_;
        private static SwipeBox.ItemRender cachedItemRender_;
        private static ArrayUtil.CompareMethod<game.History.Record> cachedHistoryRecordCompare_;
        private static ArrayUtil.CompareMethod<OnlineTeam> cachedOnlineTeamCompare_;
        private static MainPanel.OnFinishMethod cachedOnFinish_;

        /// <summary>
        /// The only list field created at construction, so it starts empty rather than null.
        /// </summary>
        public List<game.map.DataTable> dataTable_ = new List<game.map.DataTable>();

        /// <summary>
        /// Steps of the open-mail view. They are instance fields, not const, and view_OpenMail
        /// starts at 1, the same value as OPENMAIL_STEP_SELECT.
        /// </summary>
        private int OPENMAIL_STEP_SELECT = 1;
        private int OPENMAIL_STEP_VIEW = 2;

        private int view_OpenMail = 1;

        /// <summary>
        /// Starts at 1, while mail_LeftBtn starts at 0.
        /// </summary>
        private int mail_RightBtn = 1;

        /// <summary>
        /// Leaves type_ and select_ at 0, so the form is a TYPE_TALK form until changed; MakeDialog
        /// uses this constructor through an object initializer and then sets type_ to 1.
        /// </summary>
        public SubForm() : base(5)
        {
            this.untilActiveHide_ = true;
        }

        /// <summary>
        /// Stores the given type code without any range check, so any int is kept as is, and sets
        /// select_ to 0.
        /// </summary>
        public SubForm(int type) : base(5)
        {
            this.type_ = type;
            this.select_ = 0;
            this.untilActiveHide_ = true;
        }

        /// <summary>
        /// Also records a position in x_ and y_; if InitDialog is later called on such a form it
        /// sets both back to 0.
        /// </summary>
        public SubForm(int type, int x, int y) : base(5)
        {
            this.type_ = type;
            this.x_ = x;
            this.y_ = y;
            this.select_ = 0;
            this.untilActiveHide_ = true;
        }

        /// <summary>
        /// Yields "SubForm:" plus the numeric code, for example "SubForm:1" for a form built by
        /// MakeDialog and "SubForm:16" for one from MakeNoMymenu.
        /// </summary>
        public override string ToString()
        {
            return ("SubForm:" + this.type_);
        }

        /// <summary>
        /// Prepares a dialog: position and selection go to 0, the text is stored, and the button
        /// string is split on tab characters. With an empty string the single label from LT("了解")
        /// is used instead, so MakeDialog(text), which passes string.Empty, ends with one button.
        /// </summary>
        public void InitDialog(string text, string buttons)
        {
            this.x_ = 0;
            this.y_ = 0;
            this.select_ = 0;
            this.text_ = text;
            if (StringEx.Length(buttons) == 0)
            {
                buttons = LT("了解");
            }
            // A string holding two labels joined by a tab gives two entries, and select_ 0 then
            // points at the first of them.
            this.selectButtons_ = StringUtil.Split(buttons, "\t");
        }

        /// <summary>
        /// Builds a TYPE_DIALOG form (type_ 1) through the parameterless constructor, so
        /// untilActiveHide_ is true, and then runs InitDialog with the given text and buttons.
        /// </summary>
        public static SubForm MakeDialog(string text, string buttons)
        {
            SubForm form = new SubForm {
                type_ = 1
            };
            form.InitDialog(text, buttons);
            return form;
        }

        /// <summary>
        /// Passes string.Empty as the button string, which InitDialog replaces with the single
        /// default label.
        /// </summary>
        public static SubForm MakeDialog(string text)
        {
            SubForm form = MakeDialog(text, string.Empty);
            return form;
        }

        /// <summary>
        /// Sets select_ after MakeDialog returns, because InitDialog resets it to 0 and an earlier
        /// value would be lost. The value is not checked against the number of buttons; for example
        /// defaultSelect 1 with a two-label string points at the second label.
        /// </summary>
        public static SubForm MakeDialog(string text, string buttons, int defaultSelect)
        {
            SubForm form = MakeDialog(text, buttons);
            form.select_ = defaultSelect;
            return form;
        }

        /// <summary>
        /// Builds a normal dialog with the LT result of BUTTONSTR_HAI_IIE and then changes type_ to
        /// 0x10, which is 16, TYPE_NO_MYMENU; the text and buttons set by InitDialog remain.
        /// </summary>
        public static SubForm MakeNoMymenu(string text)
        {
            SubForm form = MakeDialog(text, LT(BUTTONSTR_HAI_IIE));
            form.type_ = 0x10;
            return form;
        }

        /// <summary>
        /// Uses the one-argument constructor with 13, which is TYPE_WAIT, and stores the given
        /// count in wait_; no dialog text or buttons are set.
        /// </summary>
        public static SubForm MakeWait(int wait)
        {
            return new SubForm(13) { 
                wait_ = wait
            };
        }


        /// <summary>
        /// Looks up the entry at msgId in AppData.talks_ and forwards it, together with arg, to
        /// MakeTalkForm, returning whatever form that call builds.
        /// </summary>
        public static SubForm MakeTalkForm(int msgId, string arg)
        {
            return MakeTalkForm(AppData.talks_[msgId], arg);
        }
    }
}
