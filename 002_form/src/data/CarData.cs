/*
 * Holds one vehicle's catalogue values, read from a tab-separated line, together with its per-save
 * progress, and computes the stats shown and used in play. Load parses the columns and prepares a
 * development copy of the stat table. NewGame then resets progress, works out the special-lottery
 * window and gathers the body-style evolution items from the shared AppData. Serialize and
 * Deserialize write and read the progress fields in the same order, and Deserialize skips fields
 * according to a value stored in the save. GetSpeck is the base figure that the evolution, level
 * and tune bonuses and the fuel and nitro formulas build on.
 */
using java.io;
using main;
using form;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;
using game;
using game.factory;

namespace data {
	public class CarData : BaseData {
		/// <summary>
		/// Shared by every instance and set by the first Load. NewGame, Deserialize and the ratio
		/// branch of the static GetSpeckText read it, so at least one CarData must be loaded before
		/// any of them runs.
		/// </summary>
		private static AppData apdat_ = null;

	////////////////////////////////////////////////////////////////
	// public変数
	////////////////////////////////////////////////////////////////

		public string name_;
		public string omitName_;
		public int bodyStyle_;
		public bool isShop_;
		public bool isLottery_;
		/// <summary>
		/// An empty script makes UpdateShopSale fall back to whether the car has been found.
		/// </summary>
		public int[][] saleTerms_;
		public int appearRank_;
		/// <summary>
		/// Holds one required level per technology index; CheckAppearTerm ignores negative entries.
		/// </summary>
		public sbyte[] appearTechnology_;
		/// <summary>
		/// Packed as year*10000 + month*100 + day, or -1 for no special lottery; NewGame unpacks
		/// it.
		/// </summary>
		private int specialLotStart_;
		/// <summary>
		/// A value below 1000 is a day count. Any larger value is a packed last day in the same
		/// format as specialLotStart_.
		/// </summary>
		public int specialLotDays_;
		public int specialLotRatio_;
		public int sebId_;
		public int tire_;
		public int lamp_;
		public int nose_;
		public int kitScale_;
		public int kitOffset_;
		public int boostType_;
		public int[][] boostOffset_;
		public int[][] slipstreamOffset_;
		/// <summary>
		/// A -1 read from the source is replaced in Load, so GetValue's fallback for -1 only
		/// applies before that.
		/// </summary>
		private int value_;
		public int rare_;
		public int lotRatio_;
		private int rank_;
		private int composeExp_;
		public int waisted_;
		public int altitude_;
		public int fukiHeight_;
		public int[] partsSlot_;
		/// <summary>
		/// Raw stats indexed by the SPECK_ ids. GetSpeck reads this only when called with develop
		/// set to false.
		/// </summary>
		private int[] speck_;
		public int feature_;
		public string explain_; 
		public int sort_;
		public int state_;
		public bool new_;
		public int devcnt_;
		public bool read_;
		public bool shopSale_;
		public bool shopNew_;
		public bool acquired_;
		public int tuneBonus_;
		/// <summary>
		/// Copy of speck_ in which speed, acceleration and curve are compressed above 65; Load
		/// builds it and GetSpeck reads it by default.
		/// </summary>
		private int[] devSpeck_;
		/// <summary>
		/// Deserialize fills this array in place, so NewGame must allocate it first.
		/// </summary>
		public int[] highRecord_;
		public bool isAppearTerm_;
		public int gradeMax_;
		public CarRecord fameRecord_;
		public long specialLotStartDate_;
		public long specialLotLastDate_;
		public bool tunePossible_;
		public bool tuneNew_;
		/// <summary>
		/// Indexed by the TUNE_ ids, each from 0 up to GetTuneMax().
		/// </summary>
		public int[] tuneCount_ = new int[4];
		/// <summary>
		/// Acquisition time per grade in milliseconds, where 0 means not yet acquired. ChangeState
		/// sets entry 0 and UpdateAcquireDate sets the others.
		/// </summary>
		public long[] acquireDate_ = new long[4];

		/// <summary>
		/// Filled by NewGame, sorted ascending by sort_.
		/// </summary>
		public ItemData[] evolItems_;


	////////////////////////////////////////////////////////////////
	// 定数
	////////////////////////////////////////////////////////////////
	// 数値一覧
		public const int SPECK_DURABILITY = 0;					//	耐久性
		public const int SPECK_SPEED = 1;						//	速度
		public const int SPECK_ACCEL = 2;						//	加速
		public const int SPECK_CURVE = 3;						//	コーナリング
		public const int SPECK_EXTENSION = 4;					//	拡張性
		public const int SPECK_NITRO_NUM = 5;					//	ナイトロ数
		public const int SPECK_NITRO_CAP = 6;					//	ナイトロ容量
		public const int SPECK_MILEAGE = 7;						//	燃費(分母)
		public const int SPECK_FUELRATIO = 8;					//	燃費(補正)
		public const int SPECK_PUBLICITY = 9;					//	宣伝力
		public const int SPECK_REPAIR = 10;						//	修理工数
		public const int SPECK_ANALYSIS = 11;					//	分析力
		public const int SPECK_EXPERIENCE = 12;					//	必要経験値
		public const int SPECK_DRIVE_ASSIST = 13;				//	運転技術補助
		public const int SPECK_BRAKE = 14;						//	ブレーキ強度
		public const int SPECK_GUARD = 15;						//	体当たり強度
		public const int SPECK_SLIPSTREAM = 16;					//	スリップストリーム（1/10秒）
		public const int SPECK_STARTDASH = 17;					//	スタートダッシュ
		public const int SPECK_DOWNFORCE = 18;					//	ダウンフォース
		public const int SPECK_BOOST = 19;						//	ブースト力
		public const int SPECK_GEAR = 20;						//	変速力
		public const int SPECK_POWER = 21;						//	最高速度(-180)
		public const int SPECK_ONROAD = 22;						//	舗装路
		public const int SPECK_OFFROAD = 23;					//	未舗装路
		public const int SPECK_WET = 24;						//	湿潤路
		public const int SPECK_FROZEN = 25;						//	凍結路
		public const int SPECK_WEIGHT = 26;						//	重量(kg)
		public const int SPECK_COST = 27;						//	研究費
		/// <summary>
		/// Number of speck ids and the row count of SPECKPARAMS and SPECKNAMES.
		/// </summary>
		public const int SPECK_END = 28;


		/// <summary>
		/// One row per speck id, with columns named by the SPECKPARAM_ constants. The last column
		/// is a bitmask of SPECKFLAG_ bits. For example, 704 for speed is 512+128+64, which is
		/// LEVEL, RANDOM and DRIVE_MUL2, so GetSpeck uses the halving branch for it.
		/// </summary>
		public static readonly int[][] SPECKPARAMS = new int[][] {
			new int[]{ -0, -0, -0, 50, 64 },					//	耐久性
			new int[]{ 50, 10, 30, 20, 704 },					//	速度
			new int[]{ 50, 10, 30, 20, 704 },					//	加速
			new int[]{ 50, 10, 30, 20, 704 },					//	ｺｰﾅﾘﾝｸﾞ
			new int[]{ -0, -0, -0, -0, 16 },					//	拡張性
			new int[]{ -0, -0, -0, -0, 16 },					//	ナイトロ数
			new int[]{ -0, -0, -0, -0, 2064 },					//	ナイトロ容量
			new int[]{ -0, -0, -0, -20, 2080 },					//	燃費分母
			new int[]{ -0, -0, -0, -0, 20 },					//	燃費清算
			new int[]{ -0, -0, -0, -0, 20 },					//	宣伝力
			new int[]{ -0, -0, -0, -0, 20 },					//	修理効率
			new int[]{ -0, -0, -0, -0, 20 },					//	分析効率
			new int[]{ -0, -0, -0, -0, 20 },					//	経験効率
			new int[]{ -0, -0, -0, -0, 20 },					//	運転技術補助
			new int[]{ -0, -0, -0, -0, 20 },					//	ブレーキ強度
			new int[]{ -0, -0, -0, -0, 20 },					//	体当たり強度
			new int[]{ -0, -0, -0, -0, 20 },					//	スリップストリーム
			new int[]{ -0, -0, -0, -0, 20 },					//	スタートダッシュ
			new int[]{ -0, -0, -0, 200, 16 },					//	ダウンフォース
			new int[]{ -0, -0, -0, 200, 16 },					//	ブースト力
			new int[]{ -0, -0, -0, -0, 1024 },					//	変速力
			new int[]{ -0, -0, -0, -0, 4 },						//	最高速度
			new int[]{ -0, -0, -0, -0, 28 },					//	舗装路
			new int[]{ -0, -0, -0, -0, 28 },					//	未舗装路
			new int[]{ -0, -0, -0, -0, 28 },					//	湿潤路
			new int[]{ -0, -0, -0, -0, 28 },					//	凍結路
			new int[]{ -0, -0, -0, -0, 288 },					//	重量
			new int[]{ -0, -0, -0, -0, 2594 },					//	開発費
		};

		/// <summary>
		/// Display label per speck id, in the same order as the SPECK_ constants.
		/// </summary>
		public static readonly string[] SPECKNAMES = new string[]{
			"強度",
			"速度",
			"加速",
			"ｶｰﾌﾞ",
			"拡張性",
			"ﾅｲﾄﾛ",
			"ﾅｲﾄﾛ",
			"燃費",
			"燃費補正",
			"宣伝効果",
			"修理効率",
			"分析効率",
			"経験効率",
			"運転補助",
			"ﾌﾞﾚｰｷ",
			"頑丈",
			"ｽﾘｯﾌﾟｽﾄﾘｰﾑ",
			"ｽﾀｰﾄﾀﾞｯｼｭ",
			"Dﾌｫｰｽ",
			"ﾌﾞｰｽﾄ",
			"ｷﾞﾔ",
			"速度",
			"ｵﾝﾛｰﾄﾞ",
			"ｵﾌﾛｰﾄﾞ",
			"ｳｪｯﾄ",
			"凍結路",
			"重量",
			"開発費",
		};

		/// <summary>
		/// Shorter labels, in the same order as SPECKNAMES.
		/// </summary>
		public static readonly string[] SPECKNAMES2 = new string[]{
			"強度",
			"速度",
			"加速",
			"ｶｰﾌﾞ",
			"拡張",
			"ﾅｲﾄﾛ",
			"ﾅｲﾄﾛ",
			"燃費",
			"燃費",
			"宣伝",
			"修理",
			"分析",
			"経験",
			"運転",
			"ﾌﾞﾚｰｷ",
			"頑丈",
			"ｽﾘｽﾄ",
			"ｽﾀｰﾄ",
			"Dﾌｫｰｽ",
			"ﾌﾞｰｽﾄ",
			"ｷﾞﾔ",
			"速度",
			"ｵﾝﾛｰﾄﾞ",
			"ｵﾌﾛｰﾄﾞ",
			"ｳｪｯﾄ",
			"凍結",
			"重量",
			"開発費"
		};

		public static readonly int[] SPECKICONS = new int[]{
			SPECK_GEAR,
			SPECK_POWER,
			SPECK_ONROAD,
			SPECK_OFFROAD,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			240,
			241,
			242,
			243,
			-2,
		};

		/// <summary>
		/// Bits tested in the SPECKPARAM_FLAG column of SPECKPARAMS.
		/// </summary>
		public const int SPECKFLAG_RANK = 1;
		public const int SPECKFLAG_MONEY = 2;
		public const int SPECKFLAG_RATIO = 4;
		public const int SPECKFLAG_ROAD = 8;
		public const int SPECKFLAG_DRIVE_ADD = 16;
		public const int SPECKFLAG_DRIVE_MUL = 32;
		public const int SPECKFLAG_DRIVE_MUL2 = 64;
		public const int SPECKFLAG_RANDOM = 128;
		public const int SPECKFLAG_DECIMAL = 256;
		public const int SPECKFLAG_LEVEL = 512;
		public const int SPECKFLAG_SET = 1024;
		public const int SPECKFLAG_COMMA = 2048;
		/// <summary>
		/// Column indexes into each SPECKPARAMS row.
		/// </summary>
		public const int SPECKPARAM_LV_BASE = 0;
		public const int SPECKPARAM_LV_RATIO = 1;
		public const int SPECKPARAM_EV_BASE = 2;
		public const int SPECKPARAM_EV_RATIO = 3;
		public const int SPECKPARAM_FLAG = 4;

		/// <summary>
		/// Maps each TUNE_ index to the speck it raises. The order matches TUNE_SPEED through
		/// TUNE_DURABILITY.
		/// </summary>
		public static readonly int[] TUNESTATUS=new int[]{SPECK_SPEED,SPECK_ACCEL,SPECK_CURVE,SPECK_DURABILITY};
		public const int TUNEMAX = 10;
		public const int TUNE_SPEED = 0;
		public const int TUNE_ACCEL = 1;
		public const int TUNE_CURVE = 2;
		public const int TUNE_DURABILITY = 3;
		public const int TUNE_END = 4;

		public static readonly int[] MAINSPECKS=new int[]{SPECK_DURABILITY,SPECK_SPEED,SPECK_ACCEL,SPECK_CURVE };
		public static readonly int[] ROADSPECKS=new int[]{SPECK_ONROAD,SPECK_OFFROAD,SPECK_WET,SPECK_FROZEN};
		public static readonly int[] EVOL_SPECKS=new int[]{SPECK_SPEED,SPECK_ACCEL,SPECK_CURVE};

		public static readonly int[][] RANKPARAMS=new int[][]{
			new int[]{80, 100, 10, 10},
			new int[]{85, 125, 20, 20},
			new int[]{90, 150, 60, 30},
			new int[]{95, 175, 80, 40},
			new int[]{100, 200, 100, 50},
			new int[]{105, 225, 120, 60},
			new int[]{110, 250, 140, 70},
			new int[]{115, 275, 160, 80},
			new int[]{120, 300, 180, 90},
			new int[]{125, 325, 200, 100},
			new int[]{130, 350, 220, 110},
			new int[]{135, 375, 240, 120},
		};
		/// <summary>
		/// Column indexes into each RANKPARAMS row.
		/// </summary>
		public const int RANKPARAM_MUL = 0;
		public const int RANKPARAM_DEC = 1;
		public const int RANKPARAM_TEC = 2;
		public const int RANKPARAM_BONUS = 3;

		public const int GRADE_MAX = 3;
		/// <summary>
		/// File suffix per grade. Grade 0 adds nothing, and the array has GRADE_MAX + 1 entries.
		/// </summary>
		public static readonly string[] GRADEFILES = new string[]{string.Empty,"_s","_ss","_sss"};
		/// <summary>
		/// Lower end of the level at which GetSpeckLevelBonus starts halving gains, and the linear
		/// coefficient in GetNitroTankCapacity.
		/// </summary>
		private const int LEVEL_HIGH = 30;

		public static readonly int[] DESIGNSPECKS = new int[]{1,2,3};

		public const int FLAG_INIT_FIND = 0x1;
		public const int FLAG_SHAKE = 0x2;
		public const int FLAG_PAINT = 0x4;
		public const int FLAG_DAMAGED_PAINT = 0x8;
		public const int FLAG_RANDOM = 0x10;
		public const int FLAG_LAMP_FLUSH = 0x20;
		public const int FLAG_HEADLIGHT = 0x40;
		public const int FLAG_MOB = 0x80;
		public const int FLAG_FREE_LOT = 0x100;
		public const int FLAG_FLY = 0x200;
		public const int FLAG_HIDE = 0x400;
		public const int FLAG_NO_TIRE = 0x800;
		public const int FLAG_SL = 0x1000;
		public const int FLAG_TRANSFORM = 0x2000;
		public const int FLAG_LEG = 0x4000;
		public const int FLAG_NORMAL_BODY = 0x8000;

		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;

		public const int BOOSTTYPE_FLY = 0;
		public const int BOOSTTYPE_PATLIGHT_SINGLE = 1;
		public const int BOOSTTYPE_PATLIGHT_TRIPLE = 2;

		/// <summary>
		/// Indexed by the current grade; GetEvolutionCost returns -1 from grade 3 upward.
		/// </summary>
		public static readonly int[] EVOLUTION_COST = new int[]{80, 250, 600};

		/// <summary>
		/// Milliseconds, which are 1, 4 and 10 hours, indexed like EVOLUTION_COST.
		/// </summary>
		public static readonly long[] EVOLUTION_TIME=new long[]{
			60*60*1000,
			4*60*60*1000,
			10*60*60*1000,
		};

	// 車ID
		public const int ID_AIRPLANE = 37;
		public const int ID_HOVER = 60;
		public const int ID_UFO = 53;
		public const int ID_SAFETY = 54;

		public const int ID_BULLDOZER = 59;
		public const int ID_SUMOU = 51;
		public const int ID_TAXI = 58;
		public const int ID_MOCHIPON = 35;
		public const int ID_FUNYA = 64;
		public const int ID_GUMBALL = 66;
		public const int ID_SANTA = 79;
		public const int ID_MOON = 86;
		public const int ID_KOINOBORI = 85;


		public const int ID_HALLOWEEN =87;

		public const int ID_SHISHIMAI = 88;

		/// <summary>
		/// Each row is {upper level of a segment, percent of the reinforce base gained across it};
		/// GetSpeckLevelBonus walks the rows in order.
		/// </summary>
		private static readonly int[][] LEVELBONUS;

	////////////////////////////////////////////////////////////////
	// 関数
	////////////////////////////////////////////////////////////////
	
		static CarData () {
			LEVELBONUS = new int[][]{
				new int[]{10, 50},
				new int[]{30, 50},
				new int[]{99, 200},
				new int[]{120, 50},
				new int[]{150, 50},
				new int[]{200, 50},
			};
		}
		
		public CarData(int id, string src) {
			// sort_ takes the constructor id, while id_ is read from the source line by Load.
			sort_ = id;
			Load(src);
		}
		
		/// <summary>
		/// Must run after Load, because it reads apdat_ for calendar times, research items and
		/// state changes.
		/// </summary>
		override public void NewGame() {
			this.tuneCount_ = new int[]{0, 0, 0, 0};
			this.devcnt_ = 0;
			this.new_ = false;

			highRecord_ = new int[]{0, 0, 0, 0};
			tuneBonus_ = 0;
			shopSale_ = false;
			shopNew_ = false;

			tunePossible_ = false;
			tuneNew_ = false;

			specialLotStartDate_ = -1;
			// Unpacks the packed start day into year, month and day before asking AppData for its
			// time.
			if (specialLotStart_ != -1) {
				int year = specialLotStart_ / 10000;
				int month = specialLotStart_ % 10000 / 100;
				int day = specialLotStart_ % 100;
				specialLotStartDate_ = apdat_.GetCalendarTime(year, month, day);
			}
			specialLotLastDate_ = -1;
			if (specialLotStartDate_ != -1) {
				if (specialLotDays_ < 1000) {
					// The 24L keeps the sum in long arithmetic. The -1 makes the end the last
					// millisecond of the final day; 7 days gives start + 604,800,000 - 1.
					specialLotLastDate_ = specialLotStartDate_ + specialLotDays_ * 24L * 60 * 60 * 1000 - 1;
				} else {
					int year = specialLotDays_ / 10000;
					int month = specialLotDays_ % 10000 / 100;
					int day = specialLotDays_ % 100;
					// In the packed-date form, the end is one day after the given day minus one
					// millisecond, so that whole day is included.
					specialLotLastDate_ = apdat_.GetCalendarTime(year, month, day) + 24 * 60 * 60 * 1000 - 1;
				}
			}
			gradeMax_ = GRADE_MAX;
			// Resets every grade's acquisition time to 0 and keeps the array length.
			acquireDate_ = new long[acquireDate_.Length];

			// 進化パーツの特殊車専用品リスト
			var items = new System.Collections.Generic.List<ItemData>();
			foreach(ItemData item in apdat_.researchItemData_) {
				var script = item.execsScript_[0];
				// An item qualifies when its first script entry has opcode 33 and an argument of
				// 100 or more whose remainder by 100 equals bodyStyle_; for example, 103 matches
				// body style 3.
				if (script[0] == 33 && script[1] >= 100 && bodyStyle_ == (script[1] % 100)) {
					items.Add(item);
				}
			}
			// Orders the evolution items ascending by their sort_ value.
			ArrayUtil.Sort(items, (x, y) => {return x.sort_ - y.sort_;}, null);
			evolItems_ = items.ToArray();

			// Resetting to unfound first lets the following switch to found run ChangeState's
			// first-discovery steps for cars flagged as found at start.
			ChangeState(STATE_UNFINDED);
			if (Check(FLAG_INIT_FIND)) {
				ChangeState(STATE_FINDED);
			}
		}
		
		/// <summary>
		/// Reads 34 tab-separated columns in this fixed order, with ct as the cursor. A short line
		/// makes the next tmp[ct++] go out of range.
		/// </summary>
		public void Load(string src) {
			if (apdat_ == null) apdat_ = AppData.GetInstance();
			int ct = 0;
			string[] tmp = StringUtil.Split(src, "\t");

			id_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			name_ = tmp[ct++];
			omitName_ = tmp[ct++];

			bodyStyle_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);

			// Any value other than 1 counts as false; the next line reads its column the same way.
			isShop_ = (int)java.lang.JInteger.ParseInt(tmp[ct++])==1;
			isLottery_ = (int)java.lang.JInteger.ParseInt(tmp[ct++])==1;

			saleTerms_ = EventData.ReadScript(tmp[ct++]);

			appearRank_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			appearTechnology_ = Util.GetSByteArray(tmp[ct++]);

			specialLotStart_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			specialLotDays_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			specialLotRatio_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);

			sebId_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			tire_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			lamp_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			nose_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			kitScale_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			kitOffset_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			boostType_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			boostOffset_ = Util.GetInt2Array(tmp[ct++]);
			slipstreamOffset_ = Util.GetInt2Array(tmp[ct++]);
			value_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			rare_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			lotRatio_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			rank_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			composeExp_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			waisted_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			altitude_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			fukiHeight_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			partsSlot_ = AppData.GetIntArray(tmp[ct++]);
			speck_ = AppData.GetIntArray(tmp[ct++]);
			feature_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);
			explain_ = tmp[ct++];
			flag_ = (int)java.lang.JInteger.ParseInt(tmp[ct++]);

			// isAppearTerm_ becomes true if either the rank or any technology entry is
			// non-negative. Load never sets it back to false.
			if (appearRank_ >= 0) isAppearTerm_ = true;
			for (int i=0; i<appearTechnology_.Length; i++) {
				if (appearTechnology_[i] >= 0) isAppearTerm_ = true;
			}

			if (value_ == -1) {
				// Derives a value from rank_ through Graph.Easing, passing SPECK_ANALYSIS (11) as
				// one of its arguments.
				value_ = bririlin.unity.graph.Graph.Easing(0, 10, SPECK_ANALYSIS, rank_, 0);
			}
			
			// 開発初期値は65を超える分を５分の１
			devSpeck_ = new int[speck_.Length];
			System.Array.Copy(speck_, 0, devSpeck_, 0, devSpeck_.Length);
			foreach (int id in new int[] {SPECK_SPEED,SPECK_ACCEL,SPECK_CURVE} ) {
				if (devSpeck_[id] > 65) {
					// Keeps one fifth of the part above 65, so 90 becomes 65 + 25/5 = 70 and 66
					// stays 65.
					devSpeck_[id] = 65 + (devSpeck_[id] - 65) / 5;
				}
			}
		}
		
		public void ChangeState(int state) {
			// Only the change from unfound to found runs these steps; any other call just stores
			// the state.
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
				// tuneNew_ is raised only the first time tuning becomes possible.
				if (!tunePossible_) {
					tuneNew_ = true;
					tunePossible_ = true;
				}
				acquired_ = true;
				acquireDate_[0] = AppData.GetTimeMillis();
				// state_ is set before UpdateShopSale because, with no sale terms, that method
				// starts a sale only if the state is no longer unfound.
				state_ = state;
				UpdateShopSale(true);
			}
			state_ = state;
		}

		/// <summary>
		/// The write order must match Deserialize exactly. State, tuneBonus_ and highRecord_
		/// entries are narrowed to short.
		/// </summary>
		override public void Serialize(OutputStream os) {
			StreamUtil.WriteArray(os, this.tuneCount_, 4);
			
			StreamUtil.WriteInt(os, this.devcnt_);
			StreamUtil.WriteShort(os, (short)this.state_);
			StreamUtil.WriteBoolean(os, this.new_);
			StreamUtil.WriteBoolean(os, this.shopSale_);
			StreamUtil.WriteBoolean(os, this.shopNew_);
			StreamUtil.WriteBoolean(os, this.acquired_);
			StreamUtil.WriteBoolean(os, this.tuneNew_);
			StreamUtil.WriteBoolean(os, this.tunePossible_);
			StreamUtil.WriteShort(os, (short)tuneBonus_);

			for (int i = 0; i < highRecord_.Length; i ++) {
				StreamUtil.WriteShort(os, (short)highRecord_[i]);
			}
			// A length prefix lets Deserialize read back however many dates were written.
			StreamUtil.WriteShort(os, (short)acquireDate_.Length);
			for (int i = 0; i < acquireDate_.Length; i ++) {
				StreamUtil.WriteLong(os, acquireDate_[i]);
			}
			// A presence flag comes before the optional fameRecord_ data.
			StreamUtil.WriteBoolean(os, fameRecord_ != null);
			if (fameRecord_ != null) {
				fameRecord_.Serialize(os);
			}
		}

		/// <summary>
		/// Reads in Serialize's order. The value at apdat_.save_.ints[SPECK_DRIVE_ASSIST] decides
		/// whether later fields are read: 4 for the tune flags, 16 for dates and 34 for
		/// fameRecord_. A field that is skipped keeps its current or reset value.
		/// </summary>
		override public void Deserialize(InputStream stream) {
			this.tuneCount_ = StreamUtil.ReadArray<int[]>(stream, 4);
			
			this.devcnt_ = StreamUtil.ReadInt(stream);
			this.state_ = StreamUtil.ReadShort(stream);
			this.new_ = StreamUtil.ReadBoolean(stream);
			this.shopSale_ = StreamUtil.ReadBoolean(stream);
			this.shopNew_ = StreamUtil.ReadBoolean(stream);
			this.acquired_ = StreamUtil.ReadBoolean(stream);
			if (apdat_.save_.ints[SPECK_DRIVE_ASSIST] >= 4) {
				tuneNew_ = StreamUtil.ReadBoolean(stream);
				tunePossible_ = StreamUtil.ReadBoolean(stream);
			}
			tuneBonus_ = StreamUtil.ReadShort(stream);

			// Fills highRecord_ in place, so its length must match what Serialize wrote.
			for (int i = 0; i < highRecord_.Length; i ++) {
				highRecord_[i] = StreamUtil.ReadShort(stream);
			}
			// The dates start at zero. The stored count must not exceed acquireDate_.Length.
			acquireDate_ = new long[acquireDate_.Length];
			if (apdat_.save_.ints[SPECK_DRIVE_ASSIST] >= 16) {
				int len = StreamUtil.ReadShort(stream);
				for (int i = 0; i < len; i ++) {
					acquireDate_[i] = StreamUtil.ReadLong(stream);
				}
			}
			fameRecord_ = null;
			if (apdat_.save_.ints[SPECK_DRIVE_ASSIST] >= 34 && StreamUtil.ReadBoolean(stream)) {
				fameRecord_ = new CarRecord();
				fameRecord_.Deserialize(stream);
			}
		}

		/// <summary>
		/// 現在のスペックを取得。
		/// </summary>
		public int GetSpeck(int speckId, DriveData drive = null, bool tune = false, bool develop = true) {
			// The development copy replaces the raw value unless develop is false; the evolution
			// and level bonuses pass false to use the raw value.
			int result = speck_[speckId];
			if (develop) {
				result = devSpeck_[speckId];
			}
			int flag = SPECKPARAMS[speckId][SPECKPARAM_FLAG];

			if (drive != null && drive.effect_[speckId] != 0) {
				int effect = drive.effect_[speckId];
				// Only the first matching flag applies. ADD adds the effect, MUL treats the effect
				// as a percent (120 gives ×1.2), and a stat with none of these flags also adds.
				if (BitUtil.Check(flag, SPECKFLAG_DRIVE_ADD)) {
					result += effect;
				} else if (BitUtil.Check(flag, SPECKFLAG_DRIVE_MUL)) {
					result = result * effect / 100;
				} else if (BitUtil.Check(flag, SPECKFLAG_DRIVE_MUL2)) {
					// MUL2 moves the value by half of itself (a tenth for durability), with the
					// excess above 15 and then above 30 halved. For speed 80: 40 becomes 15 + 25/2
					// = 27, which stays under 30, so the result is 107, or 53 if the effect is
					// negative.
					int result0 = result * 50 / 100;
					if (speckId == SPECK_DURABILITY) {
						result0 = result * 10 / 100;
					}
					int guard = SPECK_GUARD;
					for (int i = 0; i < 2; i++) {
						if (result0 > guard) result0 = guard + ((result0 - guard) / 2);
						guard *= 2;
					}
					if (effect > 0) result += result0;
					else result -= result0;
				} else {
					result += effect;
				}
			}
			if (tune) {
				result += GetSpeckTuneBonus(speckId);
			}
			// The result is clamped at 0, so penalties never give a negative stat.
			return AppData.ClampMin(result, 0);
		}

		/// <summary>
		/// 車の情報表示画面用。その車の固有値で補完する。
		/// </summary>
		public int GetFeatureSpeck(int speckId, int value) {
			SkillData.Script script = SkillData.Script.None;
			if (speckId == SPECK_GUARD) {
				script = SkillData.Script.Guard;
			}
			if (speckId == SPECK_SLIPSTREAM) {
				script = SkillData.Script.SlipStream;
			}
			if (speckId == SPECK_STARTDASH) {
				script = SkillData.Script.StartDash;
			}
			if (speckId == SPECK_REPAIR) {
				script = SkillData.Script.RepairUp;
			}
			// Guard, slipstream, start dash and repair grow by the feature's percent when the
			// feature's script matches.
			if (script != SkillData.Script.None) value += value * GetSkillValue(script) / 100;
			if (GetSkillValue(SkillData.Script.SmallCar) > 0) {
				int work = GetSkillValue(SkillData.Script.SmallCar);
				// Small and large car skills are tested separately; each moves acceleration and
				// curve by its percent and moves extension by one.
				if (speckId == SPECK_ACCEL || speckId == SPECK_CURVE) value += value * work / 100;
				if (speckId == SPECK_EXTENSION) value--;
			}
			if (GetSkillValue(SkillData.Script.LargeCar) > 0) {
				int work = GetSkillValue(SkillData.Script.LargeCar);
				if (speckId == SPECK_ACCEL || speckId == SPECK_CURVE) value -= value * work / 100;
				if (speckId == SPECK_EXTENSION) value++;
			}
			if (speckId == SPECK_DOWNFORCE && GetSkillValue(SkillData.Script.DownForce) > 0) {
				int work = GetSkillValue(SkillData.Script.DownForce);
				// A DownForce value of 20 on 50 gives 50 + 10 + 10 = 70.
				value += (work/2) + (value * work / 100);
			}
			// Only features whose skill data passes Check(16L) get the seasonal bonus, and only on
			// speed, acceleration and curve.
			if (feature_ != -1 && apdat_.skillData_[feature_].Check(16L)) {
				if (speckId == SPECK_SPEED || speckId == SPECK_ACCEL || speckId == SPECK_CURVE) {
				// 九州限定車ボーナス
					int kyushuFrom = 1;
					int kyushuTo = 1;
					if (feature_ == 93) {
						kyushuFrom = 3;
						kyushuTo = 5;
					} else if (feature_ == 94) {
						kyushuFrom = 6;
						kyushuTo = 8;
					} else if (feature_ == 95) {
						kyushuFrom = 9;
						kyushuTo = 11;
					} else if (feature_ == 96) {
						kyushuFrom = 12;
						kyushuTo = 2;
					} else {
						// Features 93 to 96 cover three-month windows. Any other feature covers
						// the single month 1 + (feature_ - 81), so 84 gives month 4.
						kyushuFrom = kyushuTo = 1 + (feature_ - 81);
					}
					int calMon = apdat_.GetCalendar((int[])null)[1];
					if (kyushuFrom <= kyushuTo) {
						if (kyushuFrom <= calMon && calMon <= kyushuTo) {
							value += (value * apdat_.skillData_[feature_].GetValue(1) / 100);
						}
					} else {
						// A window whose start is after its end wraps the year; feature 96 matches
						// months 12, 1 and 2.
						if (kyushuTo >= calMon || calMon >= kyushuFrom) {
							value += (value * apdat_.skillData_[feature_].GetValue(1) / 100);
						}
					}
				}
			}
			return value;
		}

		/// <summary>
		/// 車の進化を反映したスペックを取得。
		/// </summary>
		public int GetSpeckEvolutionBonus(int speckId, int grade = 0) {
			if (grade <= 0) {
				return 0;
			}
			// Uses the raw undeveloped stat as the base. The target is EV_BASE plus EV_RATIO
			// percent of that base, scaled to 80% for rare_ 0 or below and 120% for rare_ 2 or
			// above.
			int base0 = GetSpeck(speckId, null, false, false);
			int result = SPECKPARAMS[speckId][SPECKPARAM_EV_BASE] + base0 * SPECKPARAMS[speckId][SPECKPARAM_EV_RATIO] / 100;
			if (speckId != SPECK_COST) {
				if (rare_ <= 0) {
					result = result * 80 / 100;
				}
				if (rare_ >= 2) {
					result = result * 120 / 100;
				}
			}
			int result0 = base0 + result;
			if (speckId == SPECK_COST) {
				// グレード達成効果
				for (int i = 0; i < grade; i ++) {
					// Each grade triples the cost and rounds down to 50; a base of 1000 at grade 1
					// gives 3003/50*50 = 3000.
					result0 = (result0 * 3 + 3) / 50 * 50;
				}
			}
			if (BitUtil.Check(SPECKPARAMS[speckId][SPECKPARAM_FLAG], SPECKFLAG_MONEY)) {
				result0 = result0/10 * 10;
			}

			// The full gain is reached at gradeMax_ and eased for lower grades. Only the increase
			// over the base is returned.
			return Graph.Easing(base0, result0, gradeMax_, grade) - base0;
		}

		/// <summary>
		/// 車のレベルアップを反映したスペックを取得。
		/// </summary>
		public int GetSpeckLevelBonus(int speckId, int level) {
			// Only stats whose flags have the LEVEL bit get a level bonus, and level 1 or lower
			// gets none.
			if (!BitUtil.Check(SPECKPARAMS[speckId][SPECKPARAM_FLAG], SPECKFLAG_LEVEL) || level <= 1) {
				return 0;
			}
			int base0 = GetSpeck(speckId, null, false, false);
			// For speed with base 80 this is 50 + 80*10/100 = 58.
			int reinforceBase = SPECKPARAMS[speckId][SPECKPARAM_LV_BASE] + base0 * SPECKPARAMS[speckId][SPECKPARAM_LV_RATIO] / 100;
			// Gains above this level are halved. It lies between LEVEL_HIGH and 99 and rises with
			// GetValue(0) + rare_ * 3.
			int levelStop = Graph.Easing(LEVEL_HIGH, 99, 10, GetValue(0) + rare_ * 3);

			int result = 0;
			int tempReq = level;
			int from = 1;
			// Walks the segments 1–10, 10–30, 30–99, 99–120, 120–150 and 150–200. Each adds its
			// percent of reinforceBase, eased by how far the level reaches into it, and the loop
			// stops at the first segment the level does not enter.
			for (int i = 0; i < LEVELBONUS.Length; i ++) {
				int reqLevel = tempReq - from;
				int levelRange = LEVELBONUS[i][0] - from;
				int stopRange = levelStop - from;

				if (reqLevel <= 0) {
					break;
				}
				int valA = Graph.Easing(0, reinforceBase * LEVELBONUS[i][1] / 100, levelRange, reqLevel);
				int valB = Graph.Easing(0, reinforceBase * LEVELBONUS[i][1] / 100, levelRange, stopRange);
				// Any gain beyond the eased value at levelStop is halved.
				if (valA > valB) {
					valA = valB + ((valA - valB) / 2);
				}

				result += valA;
				from = LEVELBONUS[i][0];
			}
			if (BitUtil.Check(SPECKPARAMS[speckId][SPECKPARAM_FLAG], SPECKFLAG_MONEY)) {
				result = result/10 * 10;
			}
			return result;
		}

		/// <summary>
		/// 車のアビリティチューン上昇効果を取得。
		/// </summary>
		public int GetSpeckTuneBonus(int speckId) {
			int tuneId = -1;
			if (speckId == SPECK_SPEED) tuneId = TUNE_SPEED;
			if (speckId == SPECK_ACCEL) tuneId = TUNE_ACCEL;
			if (speckId == SPECK_CURVE) tuneId = TUNE_CURVE;
			if (speckId == SPECK_DURABILITY) tuneId = TUNE_DURABILITY;
			if (tuneId == -1) {
				return 0;
			}
			// GetTuneMax() returns TUNEMAX, so this evaluates to 100, which doubles to 200 for
			// durability; the bonus is eased over the tune count.
			int tuneEffect = 100 - ((10 - GetTuneMax()) * 5);
			if (tuneId == TUNE_DURABILITY) {
				tuneEffect *= 2;
			}
			return Graph.Easing(0, tuneEffect, GetTuneMax(), tuneCount_[tuneId]);
		}

		/// <summary>
		/// 車のスペック値を表示用テキストにして返す。
		/// </summary>
		public static string GetSpeckText(int speckId, int value, bool ratioToCompatible = true, bool unit = true) {
			string text = null;
			string unitStr = GetSpeckUnit(speckId);

			if (BitUtil.Check(SPECKPARAMS[speckId][SPECKPARAM_FLAG], SPECKFLAG_RATIO)) {
				// Ratio stats show either a compatibility rank label or their signed difference
				// from 100: 112 gives "+12", 95 gives "-5" and 100 gives an empty string. These
				// paths return without adding a unit.
				if (ratioToCompatible) {
					text = AppData.RANKS[apdat_.GetCompatiRank(value)];
				} else {
					int number = value-100;
					if (number == 0) {
						return string.Empty;
					} else {
						return (number >= 0 ? "+" : string.Empty) + number;
					}
				}
			} else if (BitUtil.Check(SPECKPARAMS[speckId][SPECKPARAM_FLAG], SPECKFLAG_DECIMAL)) {
				text = Util.GetDecimalInt(value, 1);
			} else if (BitUtil.Check(SPECKPARAMS[speckId][SPECKPARAM_FLAG], SPECKFLAG_COMMA)) {
				text = MyFormBase.Comma(value);
			} else {
				text = value.ToString();
			}
			// Without a unit the text and unit are passed separately; with a unit a label such as
			// "kg" is appended after a space.
			if (!unit) {
				return AppData.ChangeMeasurementSystem(text, unitStr);
			}
			if (unitStr.Length > 0) {
				return AppData.ChangeMeasurementSystem(text + " " + unitStr, null);
			}
			return text;
		}

		public static string GetSpeckUnit(int speckId) {
			if (speckId == SPECK_NITRO_CAP) {
				return "g";
			}
			if (speckId == SPECK_WEIGHT) {
				return "kg";
			}
			if (speckId == SPECK_MILEAGE) {
				return "ml";
			}
			return string.Empty;
		}
		private static readonly int[] DEVELOP_TIME = new int[]{2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7};
		public int GetDevelopTime(int drive) {
			// Days by rank_ converted to seconds; rank 4 gives 4 × 86400 = 345600. rank_ must be
			// 0–11.
			return DEVELOP_TIME[rank_] * 86400;
		}

		public SubForm Find(bool popup = true) {
			ChangeState(STATE_FINDED);
			// Shop cars also start their sale once found.
			if (isShop_) {
				return StartShopSale(popup);
			}
			return null;
		}

		public string GetName(int grade=0) {
			string result = name_;
			// An out-of-range grade returns the plain name.
			if (0 <= grade && grade < AppData.CAR_GRADE_FOOTER.Length) {
				result += AppData.CAR_GRADE_FOOTER[grade];
			}
			return result;
		}
		public string GetOmitName(int grade=0) {
			string result = omitName_;
			if (0 <= grade && grade < AppData.CAR_GRADE_FOOTER.Length) {
				result += AppData.CAR_GRADE_FOOTER[grade];
			}
			return result;
		}

		/// <summary>
		/// 研究予定値。
		/// </summary>
		public int GetTuneResearch(int tune) {
			// Returns -1 once the tune has been done 10 times.
			if (this.tuneCount_[tune] >= 10) {
				return -1;
			}
			int value = this.tuneCount_[tune];

			// SPECK_GUARD provides the constant 15. A count of 3 gives 15 + 21 + 72 = 108, which
			// is then rounded, floored to a multiple of 5 and capped at 999.
			int result = SPECK_GUARD + value * 7 + value * value * 8;
			result = AppData.ClampMax(Util.GetRoundValue(result) / 5 * 5, 999);
			return result;
		}

		/// <summary>
		/// 車の能力（アビリティチューン）のコンパチレートを返す。
		/// </summary>
		public int GetTuneRatio() {
			int sum = 0;
			int max = 0;
			for (int i = 0; i < tuneCount_.Length; i ++) {
				max += tuneCount_[i];
				sum += GetTuneMax();
			}
			if (sum <= 0) {
				return 100;
			}
			// Percent of all possible tunes done; counts 10, 5, 0 and 5 give 20 of 40, which is
			// 50.
			return max * 100 / sum;
		}

		/// <summary>
		/// 開発ランクによる基本速度を取得。特殊車では使わないこと。
		/// </summary>
		public int GetBaseSpeed() {
			return apdat_.GetSpeedFromDevelopRank(rank_);
		}

		/// <summary>
		/// 最大アビリティチューン数を返す。
		/// </summary>
		public int GetTuneMax() {
			return TUNEMAX;
		}
		
		public int GetAnalyzeResearchDataMax() {
			return ANALYZE_DATA[rank_];
		}
		private static readonly int[] ANALYZE_DATA = {20,20,30,30,40,40,55,55,70,70,90,90};
		public int GetResearchFromAnalyze(int analyzeData) {
			int STEP_VALUE = GetAnalyzeResearchDataMax();
			int result1 = analyzeData / 1000;
			// The result is analyzeData in thousands, capped at the rank's ANALYZE_DATA entry; for
			// rank 4, 52,300 gives 52, capped to 40.
			result1 = AppData.ClampMax(result1, STEP_VALUE);
			int stopValue = STEP_VALUE;
			if (result1 > stopValue) {
				result1 = stopValue + (result1 - stopValue) / 5;
			}
			stopValue = STEP_VALUE + STEP_VALUE / 2;
			if (result1 > stopValue) {
				result1 = stopValue + (result1 - stopValue) / 5;
			}
			stopValue = STEP_VALUE + STEP_VALUE;
			if (result1 > stopValue) {
				result1 = stopValue + (result1 - stopValue) / 5;
			}
			return result1;
		}

		/// <summary>
		/// 地形タイプに対応する能力を返す。
		/// </summary>
		public static int GetGripSpeckId(int roadType) {
			if (roadType == 0) {
				return SPECK_ONROAD;
			} else if (roadType == 1) {
				return SPECK_OFFROAD;
			} else {
				// Any road type other than 0 and 1, including negatives, maps to frozen.
				return SPECK_FROZEN;
			}
		}

		/// <summary>
		/// Seb獲得。
		/// </summary>
		public Seb GetSeb() {
			return apdat_.resVehicle_.seb[sebId_];
		}

		/// <summary>
		/// グレードと車色に対応する画像を返す。
		/// </summary>
		public Image GetImage(int color, int grade, bool damaged=false) {
			// Cars without the matching paint flag always use color 0.
			if (damaged) {
				if (!Check(FLAG_DAMAGED_PAINT)) {
					color = 0;
				}
			} else {
				if (!Check(FLAG_PAINT)) {
					color = 0;
				}
			}
			
			int check = grade;
			if (damaged) {
				// Falls back from the requested grade toward grade 0 and returns the first image
				// found, or null if there is none.
				for (int i = check; i >= 0; i --) {
					if (apdat_.imgDamagedVehicle_[id_][color][i] != null) {
						return apdat_.imgDamagedVehicle_[id_][color][i];
					}
				}
				return null;
			} else {
				for (int i = check; i >= 0; i --) {
					if (apdat_.imgVehicle_[id_][color][i] != null) {
						return apdat_.imgVehicle_[id_][color][i];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// グレードと車色に対応するファイル名を返す。
		/// </summary>
		public string GetImageFile(int color, int grade, bool damaged=false) {
			// For id 7, damaged, with damage paint and grade 2, this gives "car07_d_" + the team
			// color file + "_ss". The id is padded to two digits.
			string name = "car" + ((id_ < 10) ? "0" : string.Empty) + id_;
			if (damaged) {
				name += "_d";
			}
			if (damaged ? Check(FLAG_DAMAGED_PAINT) : Check(FLAG_PAINT)) {
				name += "_" + AppData.TEAMCOLOR_FILE[color];
			}
			if (GetGradeNum() > 0) {
				name += GRADEFILES[grade];
			}
			return name;
		}

		/// <summary>
		/// グレードの数。
		/// </summary>
		public int GetGradeNum() {
			return gradeMax_ + 1;
		}

		public SubForm StartShopSale(bool popup) {
			// Calling it again while the sale runs changes nothing; the first call also marks the
			// sale as new.
			if (shopSale_) {
				return null;
			}
			shopSale_ = true;
			shopNew_ = true;
			return null;
		}

		/// <summary>
		/// ショップで販売している車を更新する。
		/// </summary>
		public void UpdateShopSale(bool popup = true) {
			// Only shop cars not already on sale are checked. Sale terms decide when present;
			// otherwise being found is enough.
			if (shopSale_ || !isShop_) {
				return;
			}
			
			bool flag = false;
			if (saleTerms_.Length > 0) {
				flag = apdat_.CheckTermScript(saleTerms_);
			} else {
				flag = state_ != STATE_UNFINDED;
			}
			if (flag) {
				StartShopSale(popup);
			}
		}

		public string GetExplain() {
			return StringUtil.Replace(explain_, name_);
		}

		public bool CheckAppearTerm() {
			return CheckAppearTerm(isAppearTerm_, appearRank_, appearTechnology_);
		}
		/// <summary>
		/// 登場条件を満たしてるかチェック。
		/// </summary>
		public static bool CheckAppearTerm(bool isAppearTerm, int appearRank, sbyte[] appearTechnology) {
			if (!isAppearTerm) {
				return false;
			}
			AppData apdat = AppData.GetInstance();
			// A non-negative appearRank must not exceed the value at save_.ints[ID_UFO], and each
			// non-negative technology entry must not exceed that technology's level.
			if (appearRank >= 0 && appearRank > apdat.save_.ints[ID_UFO]) {
				return false;
			}
			if (appearTechnology != null) {
				for (int i = 0; i < appearTechnology.Length; i++) {
					if (appearTechnology[i] >= 0 && appearTechnology[i] > apdat.technologyData_[i].level_) {
						return false;
					}
				}
			}
			return true;
		}

		public int GetNextExp(int level) {
			// Starts from SPECK_GEAR (20). The first five steps add eased amounts from 10 to 5,
			// further levels add 10 each, and each level above 99 adds 500 more; level 1 gives the
			// base 20.
			int result = SPECK_GEAR;
			int levelMax = AppData.ClampMax(level - 1, 5);
			int level99 = level - levelMax - 1;
			int level100 = AppData.ClampMin(level - 99, 0);
			for (int i = 0; i < levelMax; i ++) {
				result += Graph.Easing(10, 5, 5, i);
			}
			result += level99 * 10;
			result += level100 * 500;

			// Scales by an eased 100–500 percent from GetValue(0), then floors the result to a
			// multiple of 5.
			result = result * Graph.Easing(100, 500, 9, GetValue(0) - 1) / 100;
			result = result / 5 * 5;

			return result;
		}

		public int GetValue(int grade=0) {
			if (value_ == -1) {
				return 1;
			}
			return value_;
		}
		
		public int GetRank() {
			return rank_;
		}
		
		public int GetDraw_Rank() {
			return 4;
		}

		public int GetComposeExp(int grade = 0) {
			int result = composeExp_;
			for (int i = 0; i < grade; i ++) {
				// A compose exp of 100 gives 120 at grade 1 and 140 at grade 2 (142/5*5).
				result = (int)((result * 1.1f + 10) / 5) * 5;
			}
			return result;
		}

		public int GetSkillValue(SkillData.Script script) {
			if (script == SkillData.Script.None) {
				return 0;
			}
			if (feature_ == -1) {
				return 0;
			}
			SkillData skillData = apdat_.skillData_[feature_];
			// Only a feature whose script matches returns its value; any other script, or a car
			// with no feature, returns 0.
			if (script == skillData.script_) {
				return skillData.GetValue(1);
			}
			return 0;
		}

		public SkillData GetFeature() {
			return feature_ == -1 ? null : apdat_.skillData_[feature_];
		}

		public long GetTuneProgressMax(int tuneId) {
			// The time limit grows with each tune, using the next count as the step.
			return TimeManager.GetTime(TimeManager.Type.Tune, 1 + tuneCount_[tuneId]);
		}

		public BodyStyleData GetBodyStyle() {
			return apdat_.bodyStyleData_[bodyStyle_];
		}

		/// <summary>
		/// 進化コストを返す。
		/// </summary>
		public int GetEvolutionCost(int grade) {
			// Grade 3 or above returns -1.
			if (grade < EVOLUTION_COST.Length) {
				return EVOLUTION_COST[grade];
			}
			return -1;
		}

		/// <summary>
		/// 進化時間を返す。
		/// </summary>
		public long GetEvolutionTime(int grade) {
			if (grade < EVOLUTION_TIME.Length) {
				return EVOLUTION_TIME[grade];
			}
			return -1;
		}

		public int GetFuelCost(int level) {
			int processedLevel = level - 1;

			// Level 1 gives 500 and level 11 gives 500 + 1400 + 500 = 2400. This is then scaled by
			// an eased 100–300 percent from the car's value, by the mileage stat as a percent,
			// divided by 4, held at 1 or more and rounded.
			int result = (500 + processedLevel * 140 + processedLevel * processedLevel * 5);
			result = result * Graph.Easing(100, 300, 10, GetValue(0)) / 100;
			result = result * GetSpeck(SPECK_MILEAGE, null, false, true) / 100;
			result /= 4;
			result = AppData.ClampMin(result, 1);
			result = Util.GetRoundValue(result);

			return result;
		}

		public int GetNitroTankCapacity(int level) {
			int processedLevel = level - 1;

			// Level 11 gives 500 + 300 + 20 = 820, then the nitro capacity stat is applied as a
			// percent.
			int result = (int)(500 + processedLevel * CarData.LEVEL_HIGH + processedLevel * processedLevel * (float)0.2);
			result = result * GetSpeck(SPECK_NITRO_CAP, null, false, true) / 100;
			result = Util.GetRoundValue(result);

			return result;
		}

		public void UpdateAcquireDate(int grade) {
			if (grade < acquireDate_.Length) {
				// Only the first acquisition of each grade is recorded.
				if (acquireDate_[grade] == 0) {
					acquireDate_[grade] = AppData.GetTimeMillis();
				}
			}
		}

		public bool CheckSpecialLotteryTerm() {
			if (specialLotStartDate_ == -1) {
				return false;
			}
			long now = AppData.GetTimeMillis();
			// The start is inclusive and the end is exclusive.
			return specialLotStartDate_ <= now && now < GetSpecialLotteryLastTerm();
		}

		public long GetSpecialLotteryLastTerm() {
			return specialLotLastDate_;
		}
	}
}
