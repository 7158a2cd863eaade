/*
 * Holds one item's definition, parsed from a tab-separated data row, together with its per-save
 * runtime state, and controls how the item is found, put on sale in shops and priced. Load parses
 * the row and fills in missing value, development points and development time. NewGame then resets
 * the runtime fields, builds compatibility, icon, sale dates and data pack, and sets the starting
 * found state. Serialize and Deserialize write and read the runtime fields in one fixed order.
 * Find, CheckTerm, StartShopSale and AddShopSale move the item through found and on-sale states,
 * and each blocks national-only items when the language is not Japanese.
 */
using System.Collections.Generic;

using form;
using game;
using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.system;
using bririlin.unity.util;
using main;

using System;

using TimeManager = game.factory.TimeManager;

using System.Linq;
using System.Diagnostics;

using Debug = UnityEngine.Debug;


namespace data
{
	/// <summary>
	/// One item: fixed definition fields filled by Load, plus runtime fields reset by NewGame and
	/// carried through Serialize/Deserialize.
	/// </summary>
	public class ItemData : BaseData
	{
		// アイテムカテゴリー
		public static readonly int[] CATEGORYICONS = {
			63,	//アイテム	（箱アイコン）
			72,	//発明品
			72,	//その他
			76,	//メダル	（メダルアイコン）
			78,	//マネー		（コイン）
			77,	//ポイント	（ポイント）
			79,	//燃料		（燃料）
			80,	//NITROフラスコ（NITROフラスコ）
			72,	//会員証
			72,	//価値あるもの
			72,	//テクノロジー
			72,	//特別
			60,	//建造物		（建造物アイコン）
			63,	//使用アイテム（箱アイコン）
			63,	//AUB			（箱アイコン）
			63,	//食料			（箱アイコン）
			76,	//商品ショップ用ダミー	（メダル）
		};

		// アイテム名を省略するカテゴリである
		public static readonly bool[] CATEGORYICON_OMIT = {
			false,	//アイテム	
			true,	//発明品	
			false,	//その他		
			false,	//メダル	
			false,	//マネー		
			false,	//ポイント	
			false,	//燃料		
			false,	//NITROフラスコ
			false,	//会員証		
			false,	//価値あるもの
			false,	//テクノロジー
			true,	//特別			
			true,	//建造物		
			false,	//使用アイテム
			false,	//AUB			
			false,	//食料
			false,	//商品ショップダミー
		
		};

		/// <summary>
		/// Shared by every instance and set by the first constructor that runs; all methods here
		/// reach game state through it.
		/// </summary>
		public static AppData apdat_;
		
		public string name_;
		public int category_;

		public int saleShop_;

		public int platform_;
	
		public 	string	analytics_;
		public 	bool	isShop_;
		public 	bool	isLottery_;
		/// <summary>
		/// Script rows checked by UpdateShopSale; when empty, being found is enough to go on sale.
		/// </summary>
		public 	int[][]	saleTerms_;  
		public  int		firstSaleNum_;
		public int sort_;
		public int state_;
		
		/// <summary>
		/// Units offered at the next sale; set from firstSaleNum_ in NewGame unless
		/// FLAG_RANDOM_ARRIVAL is set.
		/// </summary>
		public int saleNum_;
		public int buyNum_;
		public int useNum_;
		/// <summary>
		/// Runtime count kept for save data; GetStock, AddStock and SubStock use Store instead of
		/// this field.
		/// </summary>
		public int stock_;
		
		public int researchData_;
		
		public long price_;
		
		public int appearRank_;
		public sbyte[] appearTechnology_;
		public int gymLevel_;
		
		/// <summary>
		/// -1 in the data means "derive from technology levels" in Load; GetValue still reports 1
		/// if it stays -1.
		/// </summary>
		private int value_;
		public int rare_;
		
		/// <summary>
		/// -1 after Load means "derive from scripts" in NewGame, which then replaces it, so the
		/// derivation runs at most once per instance.
		/// </summary>
		private int icon_;
		
		public int firstStock_;
		public bool new_;
		public bool read_;
		
		public bool shopSale_;
		public bool shopNew_;
	
		public bool storeNew_;
		public int saleStart_;
		public int saleLast_;
		
		public bool acquired_;
		
		public int firstPrice_;
		public int firstResearchData_;
		
		public int medal_;
		
		/// <summary>
		/// True when any rank or technology condition is set (value 0 or more); CheckAppearTerm
		/// fails at once when false.
		/// </summary>
		public bool isAppearTerm_;
		
		public string unit_;
		
		public int raiseBuyCount_;
		public int raiseRatio_; 
	
		// 使用アイテムのデータ
		public int useType_;
		public bool isUseScript_;
		public int[][] useScript_; 
	
		public string useText_;
		
		public long useTime_;
		
		public int useAfter_;
		
		public int devLevel_;
		public int devPoint_;
		public long devTime_;
		
		// 変更開発ポイント及び変更時間	
		public int devPointRatio_;
		public int devTimeRatio_;
		
		// 合成に必要な基礎合成（整備）ポイント
		public int composeExperience_;
		
		// 部品アイテムだった場合の相性設定
		public int[][] composeCompatible_;
		/// <summary>
		/// Value taken from the compatibility entry whose first element is -1.
		/// </summary>
		public int composeCompatibleCar_;
		/// <summary>
		/// Compatibility per parts type, indexed by parts type; types with no entry stay 0.
		/// </summary>
		public int[] composeCompatibleParts_;
		
		/// <summary>
		/// Parts or car pack from the last matching exec script; GetPartsData, GetParts, GetCarData
		/// and GetCar read it by type_.
		/// </summary>
		public game.DataPack datapack_;
		
		//生産物
		public int	productId_;
		public int[][] data_;
		
		public int timing_;
		public int[][] termsScript_;
		public int[][] findsScript_;
		public int[][] execsScript_;
		
		private string explain_;
		private string explainArg_;

		// 時限的に入手できないようにする
		public bool saleLock_;
		/// <summary>
		/// Set on a research item to point at the building item whose recipe it is; that building's
		/// saleLock_ is set in the same step.
		/// </summary>
		public ItemData saleLockTo_;
		
		// ランキングボーナスの個数
		public int rankBonusSales_;
		
		/// <summary>
		/// Kept only so it survives save and load; nothing in this class reads it.
		/// </summary>
		public long limitedSaleReset_;
		
		// 期間指定の販売期限（タイムスタンプ）
		public long saleStartDate_;
		/// <summary>
		/// Sale window in milliseconds; -1 in saleStartDate_ means no dated window, which
		/// UpdateShopSale and CheckSalesPeriod test.
		/// </summary>
		public long saleLastDate_;
		
		/// <summary>
		/// Bits of flag_, tested through Check.
		/// </summary>
		public const int FLAG_INIT_FIND			= 1 << 0;
		public const int FLAG_STORE				= 1 << 1;
		public const int FLAG_COMPOSE			= 1 << 2;
		public const int FLAG_CASH				= 1 << 3;
		public const int FLAG_EGG				= 1 << 4;
		public const int FLAG_SEED				= 1 << 5;
		public const int FLAG_BOOK				= 1 << 6;
		public const int FLAG_RANDOM_ARRIVAL	= 1 << 7;
		public const int FLAG_ARRIVAL			= 1 << 8;
		public const int FLAG_NODROP			= 1 << 9;
		public const int FLAG_CALL				= 1 << 10;
		public const int FLAG_OBJECT			= 1 << 11;
		public const int FLAG_UNLIMITED_SALE	= 1 << 12;
		public const int FLAG_NO_NOTICE			= 1 << 13;
		public const int FLAG_LOT_TICKET		= 1 << 14;
		public const int FLAG_REAL_ICON			= 1 << 15;
		public const int FLAG_NATIONAL			= 1 << 16;	//国内対応のみ（国外では発売停止）
		public const int FLAG_COLLABO			= 1 << 17;
		
		/// <summary>
		/// State order: unfound, found, researching, complete; ChangeState reacts to entering
		/// FINDED and COMPLETE.
		/// </summary>
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public const int STATE_RESEARCH = 2;
		public const int STATE_COMPLETE = 3;
		
		public const int CATEGORY_ITEM 			= 0;
		public const int CATEGORY_RESEARCH 		= 1;
		public const int CATEGORY_ETC				= 2;
		public const int CATEGORY_MEDAL 		= 3;
		public const int CATEGORY_MONEY 		= 4;
		public const int CATEGORY_POINT 		= 5;
		public const int CATEGORY_FUEL 			= 6;
		public const int CATEGORY_NITRO 		= 7;
		public const int CATEGORY_SUBSCRIPTION 	= 8;
		public const int CATEGORY_BILLING		 	= 9;
		public const int CATEGORY_TECHNOLOGY		 = 10;
		public const int CATEGORY_SPECIAL		 	= 11;
		public const int CATEGORY_BUILD		 	= 12;
		public const int CATEGORY_USEITEM		 	= 13;
		public const int CATEGORY_AUB			 	= 14;
		public const int CATEGORY_GRAIN			 	= 15;
		
		public const int CATEGORY_ITEM_SHOP	 	= 16;

		
		public const int SHOP_CAR = 0;
		public const int SHOP_ITEM = 1;
		public const int SHOP_TREASURE = 2;
		public const int SHOP_FREE = 3;
		
		/// <summary>
		/// Count of shop kinds.
		/// </summary>
		public const int SHOP_END = 4;
		
		
		public const int ID_MONEY = 0;
		public const int ID_POINT = 1;
		public const int ID_MEDAL = 2;
		public const int ID_FUEL = 3;
		public const int ID_NITRO = 4;
		public const int ID_GRAIN = 5;
		public const int ID_EGGA0 = 510;
		public const int ID_EGGA1 = 511;
		public const int ID_EGG1 = 500;
		public const int ID_EGG2 = 501;
		public const int ID_EGG3 = 502;
		public const int ID_EGG4 = 503;
		public const int ID_EGG5 = 504;
		public const int ID_EGG6 = 505;
		public const int ID_EGG7 = 506;
		public const int ID_EGG8 = 507;
		public const int ID_EGG9 = 508;
		public const int ID_EGG10 = 509;
		
		public const int ID_COPPER_STONE = 700;
		public const int ID_COPPER_COIN = 701;
		public const int ID_COPPER_INGOT = 702;
		public const int ID_SILVER_STONE = 703;
		public const int ID_SILVER_COIN = 704;
		public const int ID_SILVER_INGOT = 705;
		public const int ID_GOLD_STONE = 706;
		public const int ID_GOLD_COIN = 707;
		public const int ID_GOLD_INGOT = 708;
		public const int ID_BOOK1 = 487;
		public const int ID_BOOK2 = 488;
		public const int ID_BOOK3 = 489;
		public const int ID_BOOK4 = 490;
		public const int ID_BOOK5 = 491;
		public const int ID_BOOK6 = 492;
		public const int ID_BOOK7 = 493;
		
		public const int ID_BEGINNER_SET = 187;
		public const int ID_GOLD_WAPPEN = 185;
		public const int ID_PLAT_WAPPEN = 186;
		
		public const int ID_EXTENTION 	= 92;
		public const int ID_EXTENTION2 	= 124;		
		public const int ID_RACE_LVUP		= 150;		
		public const int ID_BANANA = 200;
		public const int ID_PARTS_TICKET		= 156;
		public const int ID_CAR_TICKET			= 157;
		public const int ID_HORAGAI = 158;
		public const int ID_CALL_PROMOTER		= 83;
		public const int ID_CALL_TOMITA			= 84;
		public const int ID_CALL_MONAPO		= 85;
		public const int ID_FULE_PUMP = 52;
		public const int ID_STAND_BRIRILIN = 103;
		public const int ID_STAND_WAIRO = 104;
		public const int ID_STAND_SOFCO = 105;
		public const int ID_PARKING_MEDAL = 106;
		public const int ID_PARKING		= 107;
		public const int ID_WORK = 79;
		public const int ID_CASTLE = 111;
		public const int ID_KURAGE_DRINK = 310;	// くらげドリンク
		public const int ID_FUNYA_CAR = 311;	// ふにゃ車チケット
		public const int ID_FUNYA_FIGURE = 312;	// フィギュアフニャ助
		public const int ID_CARROT = 313;		// 人参
		public const int ID_GUMBALL_CAR = 314;	// ガムボールメタフォース８チケット
		public const int ID_GUMBALL_FIGURE = 315;	// ガムボール三世チケット
		public const int ID_JOBCHANGE = 316;	// 転職届
		
		
		/// <summary>
		/// Negative ids that stand for random picks; IsRandomId accepts -10 through -2 and rejects
		/// RANDOM_END itself.
		/// </summary>
		public const int RANDOM_MATERIAL 		= -2;
		public const int RANDOM_EGG				= -3;
		public const int RANDOM_PARTS			= -4;
		public const int RANDOM_CASH			= -5;
		public const int RANDOM_MONEY			= -6;
		public const int RANDOM_DATA			= -7;
		public const int RANDOM_MEDAL			= -8;
		public const int RANDOM_SEED			= -9;
		public const int RANDOM_ETC				= -10;
		public const int RANDOM_END				= -11;
		
		
		public const int USETYPE_CHARA = 0;
		public const int USETYPE_ALL = 1;
		public const int USETYPE_DRIVER = 2;
		
		
		public const int USEEFF_STR = 0;
		public const int USEEFF_AGI = 1;
		public const int USEEFF_TEC = 2;
		public const int USEEFF_INT = 3;
		public const int USEEFF_ANA = 4;
		public const int USEEFF_CHR = 5;
		public const int USEEFF_ENERGY = 6;
		public const int USEEFF_AURA = 7;
		public const int USEEFF_EXP = 8;
		public const int USEEFF_TENSION = 9;
		
		
		/// <summary>
		/// Maps a USEEFF_ index to a status index: the first six map one to one, and energy, aura,
		/// exp and tension map to -1.
		/// </summary>
		public static readonly int[] USEEFF_TO_STATUS = {
			0, 1, 2, 3, 4, 5,
			-1, -1, -1, -1 } ;
		
		public ItemData()
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
		}
		
		/// <summary>
		/// Makes a bare item whose id and sort order are both no, without calling Load.
		/// </summary>
		public ItemData(int no)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			
			sort_ = no;
			id_ = no;
		}
			
		/// <summary>
		/// Sort order comes from no, but the id comes from the first column of src.
		/// </summary>
		public ItemData(int no, string src)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			
			sort_ = no;
			
			Load(src);
		}	
		
		/// <summary>
		/// Columns are read in a fixed order through n++, so the data file's column order must
		/// match this sequence exactly. A short row throws on indexing, and a non-numeric cell
		/// fails in ParseInt.
		/// </summary>
		public void Load(string src) {
		
			int n = 0;
			string[] lt = bririlin.unity.util.StringUtil.Split(src, "\t");
				
			id_ = java.lang.JInteger.ParseInt(lt[n++]);	// id
			name_ = lt[n++];			// 表示名
			category_ = java.lang.JInteger.ParseInt(lt[n++]);		// カテゴリ
			saleShop_ = java.lang.JInteger.ParseInt(lt[n++]);		// 商品ショップでの売却先	-1は存在しない
			platform_ = java.lang.JInteger.ParseInt(lt[n++]);		// -1はIOSandroid両対応、0はIOSのみ、１はandroidのみ
			analytics_ = lt[n++];		//ログ用ID
			isShop_ = java.lang.JInteger.ParseInt(lt[n++]) == 1;	// ショップに並ぶ可能性があるかどうか
			isLottery_ = java.lang.JInteger.ParseInt(lt[n++]) == 1;
			saleTerms_ = EventData.ReadScript(lt[n++]);	// 販売開始条件
			firstSaleNum_ = java.lang.JInteger.ParseInt(lt[n++]);
			appearRank_ = java.lang.JInteger.ParseInt(lt[n++]);		// 出現条件ランク
			appearTechnology_ = main.Util.GetSByteArray(lt[n++]);		// 出現条件テクノロジレベル
			gymLevel_ = java.lang.JInteger.ParseInt(lt[n++]);		// ジム販売可能レベル
			value_ = java.lang.JInteger.ParseInt(lt[n++]);				// 価値
			rare_ = java.lang.JInteger.ParseInt(lt[n++]);				// レアリティ
			icon_ = java.lang.JInteger.ParseInt(lt[n++]);				// アイコン
			firstStock_ = java.lang.JInteger.ParseInt(lt[n++]);			// 初期在庫数
			
			saleStart_ = java.lang.JInteger.ParseInt(lt[n++]);
			saleLast_ = java.lang.JInteger.ParseInt(lt[n++]);
			
			firstPrice_ = java.lang.JInteger.ParseInt(lt[n++]);			// 初期価格
			firstResearchData_ = java.lang.JInteger.ParseInt(lt[n++]);	// 初期研究データ

			medal_ = java.lang.JInteger.ParseInt(lt[n++]);				// メダル基礎価格
			
			unit_ = lt[n++];	// 単位
			
			raiseBuyCount_ = java.lang.JInteger.ParseInt(lt[n++]);
			raiseRatio_ = java.lang.JInteger.ParseInt(lt[n++]);
			
			useType_ = java.lang.JInteger.ParseInt(lt[n++]);			// 使用対象
			isUseScript_ = java.lang.JInteger.ParseInt(lt[n++]) == 1;	// 使用効果
			useScript_ = main.AppData.GetInt2Array(lt[n++]);	// 使用効果
			useText_ = lt[n++];			// 使用効果テキスト
			useTime_ = java.lang.JLong.ParseLong(lt[n++]);				// 使用効果時間
			useAfter_ = java.lang.JInteger.ParseInt(lt[n++]);
		
			devLevel_ = java.lang.JInteger.ParseInt(lt[n++]);
			devPoint_ = java.lang.JInteger.ParseInt(lt[n++]);
			// Parsed as int and widened to long, so the column cannot hold more than an int value.
			devTime_ = java.lang.JInteger.ParseInt(lt[n++]);
			
			devPointRatio_ = java.lang.JInteger.ParseInt(lt[n++]);
			devTimeRatio_ = java.lang.JInteger.ParseInt(lt[n++]);
			
			composeExperience_ = java.lang.JInteger.ParseInt(lt[n++]);
			composeCompatible_ = main.AppData.GetInt2Array(lt[n++]);
			
			productId_ = java.lang.JInteger.ParseInt(lt[n++]);	
			data_ = main.AppData.GetInt2Array(lt[n++]);
			
			timing_ = java.lang.JInteger.ParseInt(lt[n++]);	// 条件検査タイミング
			
			termsScript_ = EventData.ReadScript(lt[n++]);	// 出現条件
			
			findsScript_ = EventData.ReadScript(lt[n++]);	// 発見時実行スクリプト
			execsScript_ = EventData.ReadScript(lt[n++]);	// 所持時実行スクリプト
			
			explain_ = lt[n++];			// 説明
			explainArg_ = lt[n++];		// 説明用引数
						
			flag_ = java.lang.JInteger.ParseInt(lt[n++]);				// 様々なフラグ
			
			// Any rank or technology condition of 0 or more turns on the appearance check.
			if (appearRank_ >= 0) {
				isAppearTerm_ = true;
			}
			
			for (int i = 0; i < appearTechnology_.Length; i ++) {
				if (appearTechnology_[i] >= 0) {
					isAppearTerm_ = true;
				}
			}
			
			// Takes the highest positive technology level. With levels {-1, 3, 5}, value_ becomes
			// 5 before easing. If none is positive, value_ stays -1 and is not eased.
			if (value_ == -1) {
				for (int i = 0; i < appearTechnology_.Length; i ++) {
					if (appearTechnology_[i] > 0 && appearTechnology_[i] > value_) {
						value_ = appearTechnology_[i];
					}
				}
				
				
				if (value_ != -1) {
					value_ = Graph.Easing(0, 10, 7, value_, 0);
				}
			}
			
			// Fills in development points only for research items with none given, using one
			// easing curve up to value 10 and another above it, then scaling by devPointRatio_
			// percent. The multiply happens before the integer divide.
			if (devPoint_ == 0 && category_ == CATEGORY_RESEARCH) {
				if (value_ <= 10) {
					devPoint_ = Graph.Easing(15, 300, 10, value_, -50) * devPointRatio_ / 100;
				} else {
					devPoint_ = Graph.Easing(300, 500, 8, value_ - 10, 0) * devPointRatio_ / 100;
				}
			
				// Rounds up to a step of 5 up to 30 and to a step of 10 above that: 23 becomes 25,
				// and 47 becomes 50. The result is then capped at 999 by ClampMax.
				if (devPoint_ <= 30) {
					devPoint_ = (devPoint_ + 4) / 5 * 5;
				} else {
					devPoint_ = (devPoint_ + 9) / 10 * 10;
				}
					
				devPoint_ = AppData.ClampMax(devPoint_, 999);		
			}
			
			// Fills in development time only when none is given, scaling by devTimeRatio_ percent
			// and then rounding down to a step chosen by size.
			if (devTime_ == 0 && category_ == CATEGORY_RESEARCH) {
			    devTime_ = TimeManager.GetTime(TimeManager.Type.Research, value_);
				devTime_ = devTime_ * devTimeRatio_ / 100;
				
				long t5m = 5 * 60 * 1000L;
				long t15m = 15 * 60 * 1000L;
				long t30m = 30 * 60 * 1000L;
				long t1h = 60 * 60 * 1000L;
				long t1d = 24 * 60 * 60 * 1000L;
				
				// Rounding examples: 2.5 h gives 2 h, 40 min gives 30 min, 20 min gives 15 min,
				// and 12 min gives 10 min. Anything under 5 min becomes 0.
				if (devTime_ >= t1d) {
					devTime_ = devTime_ / t1d * t1d;	
				} else if (devTime_ >= t1h) {
					devTime_ = devTime_ / t1h * t1h;
				} else if (devTime_ >= t30m) {
					devTime_ = devTime_ / t30m  * t30m;	
				} else if (devTime_ >= t15m) {
					devTime_ = devTime_ / t15m  * t15m;	
				} else {
					devTime_ = devTime_ / t5m  * t5m;	
				}				
			}

			// 2:iOS 3:Android
			if (platform_ != -1) {
				// An item for one platform only (0 or 1) is never shown in shops on the other
				// build. Operator precedence makes each && pair group before the ||.
				if (platform_ == 0 && Config.APPLI_TYPE != 2 || 
					platform_ == 1 && Config.APPLI_TYPE != 3) {
					isShop_ = false;
				}
			}
		}
		
		/// <summary>
		/// Side effects are checked against the old state_, which is assigned last. As a result,
		/// the UpdateShopSale call here still sees STATE_UNFINDED in its fallback check.
		/// </summary>
		public void ChangeState(int state)
		{
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
				
				UpdateShopSale(true);
			}
			
			// Exec scripts run only on the first move into COMPLETE. Setting COMPLETE again while
			// already complete does nothing.
			if (state_ != STATE_COMPLETE && state == STATE_COMPLETE) {
				apdat_.ExecuteScript(execsScript_, true, name_, null, 0);
			}
			
			state_ = state;
		}			
	
		/// <summary>
		/// Resets runtime fields to their first* defaults and rebuilds derived data. It reads other
		/// entries of apdat_ (parts types, training, chip models, itemData_), so those must already
		/// be loaded.
		/// </summary>
		public override void NewGame() {
			buyNum_ = 0;
			useNum_ = 0;
			state_ = STATE_UNFINDED;
			
			new_ = false;
			
			stock_ = firstStock_;
			researchData_ = firstResearchData_;
			price_ = firstPrice_;
			
			shopSale_ = false;
			shopNew_ = false;
			saleNum_ = 0;
			storeNew_ = false;
			// Must be cleared before the building step below, which may set saleLock_ again.
			saleLock_ = false;
			saleLockTo_ = null;
		
			storeNew_ = false;

			rankBonusSales_ = 0;
			if (!Check(ItemData.FLAG_RANDOM_ARRIVAL)) saleNum_ = firstSaleNum_;
			
			// 相性設定（-1は車、それ以外は部品種別）
			composeCompatibleCar_ = 0;
			composeCompatibleParts_ = new int[apdat_.partsTypeData_.Length];
			// The entry [-1, v] sets the car value, and [t, v] sets parts type t. A later entry
			// for the same key overwrites an earlier one. A type outside partsTypeData_ throws.
			foreach (int[] compatible in composeCompatible_) {
				if (compatible[0] == -1) {
					composeCompatibleCar_ = compatible[1];
				} else {
					composeCompatibleParts_[compatible[0]] = compatible[1];
				}
			}
			
			// The last matching training or parts script decides the icon. Use scripts are scanned
			// after exec scripts, so they win. With no match, the icon stays 0.
			if (icon_ == -1) {
				icon_ = 0;
				
				if (execsScript_ != null) {
					for (int i = 0; i < execsScript_.Length; i ++) {
						if (execsScript_[i][0] == 16) {	// 訓練
							icon_ = apdat_.trainingData_[execsScript_[i][1]].icon_;
						}
						if (execsScript_[i][0] == 9) {	// 部品
							icon_ = apdat_.UnpackElements(execsScript_[i][1]).Get<PartsData>().GetTypeIcon();
						}
					}
				}
				
				if (isUseScript_) {
					for (int i = 0; i < useScript_.Length; i ++) {
						if (useScript_[i][0] == 16) {	// 訓練
							icon_ = apdat_.trainingData_[useScript_[i][1]].icon_;
						}
						if (useScript_[i][0] == 9) {	// 部品
							icon_ = apdat_.UnpackElements(useScript_[i][1]).Get<PartsData>().GetTypeIcon();
						}
					}
				}
			}
			
			apdat_.GetTimePeriod(saleStart_, saleLast_, out saleStartDate_, out saleLastDate_);
			
			// Starting from a complete state, this moves to UNFINDED without running anything,
			// because only entering FINDED or COMPLETE has side effects.
			ChangeState(STATE_UNFINDED);
			
			// Starts found when it has stock, is flagged as found at start, or needs no
			// development (level 1 or lower and no points).
			if (stock_ > 0 || Check(FLAG_INIT_FIND) || (devLevel_ <= 1 && devPoint_ <= 0)) {
				ChangeState(STATE_FINDED);
			}
			
			if (execsScript_ != null) {
				foreach(int[] script in execsScript_) {
					if (script == null) continue;
					if (script[0] == 9 || script[0] == 12) {	// 部品・車
						datapack_ = apdat_.UnpackElements(script[1]);
					}
				}
			}
			
			// For a building, the first exec script must point at a chip model. The first research
			// item whose first exec script (first value 27) points at the same chip model instance
			// becomes its recipe: this building is sale-locked, and the recipe records it.
			if (category_ == CATEGORY_BUILD) {	// 建造物
				ChipModel chipModel = apdat_.chipModels_[execsScript_[0][1]];
				
				// 建造物のレシピアイテムを後続建造物で入手できないようにする
				foreach (ItemData item in apdat_.itemData_) {
					if (item == null || item.category_ != ItemData.CATEGORY_RESEARCH) continue;
					if (item.execsScript_[0][0] == 27 && ReferenceEquals(apdat_.chipModels_[item.execsScript_[0][1]], chipModel)) {
						saleLock_ = true;
						item.saleLockTo_ = this;
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Reads fields in the same order Serialize writes them; any change must be made on both
		/// sides.
		/// </summary>
		public override void Deserialize(java.io.InputStream stream) { 
			price_ = bririlin.unity.util.StreamUtil.ReadLong(stream);						// 現在の価格	
			researchData_ = bririlin.unity.util.StreamUtil.ReadInt(stream);		// 現在の研究データ
			saleNum_ = bririlin.unity.util.StreamUtil.ReadInt(stream);						// 次回の販売数
			buyNum_ = bririlin.unity.util.StreamUtil.ReadInt(stream);						// 買えた数
			useNum_ = bririlin.unity.util.StreamUtil.ReadInt(stream);						// 使った数
			state_ = bririlin.unity.util.StreamUtil.ReadByte(stream);						// 知ってる	
			new_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);							// 新ダヨ
			shopSale_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);
			shopNew_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);							
			
			acquired_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);
			
			saleLock_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);
			
			stock_ = bririlin.unity.util.StreamUtil.ReadInt(stream);						// 在庫数
			
			// The later fields are read only when save_.ints at index CATEGORY_USEITEM reaches
			// each threshold (5, CATEGORY_AUB, 23, 26); otherwise they keep the values set
			// earlier.
			if (apdat_.save_.ints[ItemData.CATEGORY_USEITEM] >= 5) {
				storeNew_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);
			}
			
			if (apdat_.save_.ints[ItemData.CATEGORY_USEITEM] >= ItemData.CATEGORY_AUB) {
				rankBonusSales_ = bririlin.unity.util.StreamUtil.ReadInt(stream);				// ランキングボーナスの個数
			}
			
			if (apdat_.save_.ints[ItemData.CATEGORY_USEITEM] >= 23) {
				limitedSaleReset_ = bririlin.unity.util.StreamUtil.ReadLong(stream);
			}
			
			// 販売期限のため
			if (apdat_.save_.ints[ItemData.CATEGORY_USEITEM] >= 26) {
				saleStartDate_ = bririlin.unity.util.StreamUtil.ReadLong(stream);
				saleLastDate_ = bririlin.unity.util.StreamUtil.ReadLong(stream);
				
				// A stored window that starts after it ends is rebuilt from saleStart_ and
				// saleLast_.
				if (saleStartDate_ > saleLastDate_) apdat_.GetTimePeriod(saleStart_, saleLast_, out saleStartDate_, out saleLastDate_);
			}
			
			// An arrival-flagged item with a product id never offers more than one unit after
			// loading.
			if (productId_ != -1 && Check(FLAG_ARRIVAL) && saleNum_ > 1) {
				saleNum_ = 1;
			}
		}

		/// <summary>
		/// Always writes every field, including those Deserialize reads only past its thresholds.
		/// </summary>
		public override void Serialize(java.io.OutputStream stream) { 
			bririlin.unity.util.StreamUtil.WriteLong(stream, price_);						// 現在の価格	
			bririlin.unity.util.StreamUtil.WriteInt(stream, researchData_);		// 現在の研究データ
			bririlin.unity.util.StreamUtil.WriteInt(stream, saleNum_);						// 次回の販売数
			bririlin.unity.util.StreamUtil.WriteInt(stream, buyNum_);						// 買えた数
			bririlin.unity.util.StreamUtil.WriteInt(stream, useNum_);						// 使った数
			bririlin.unity.util.StreamUtil.WriteByte(stream, (sbyte)state_);		// 知ってる	
			bririlin.unity.util.StreamUtil.WriteBoolean(stream, new_);						// 新ダヨ
			bririlin.unity.util.StreamUtil.WriteBoolean(stream, shopSale_);
			bririlin.unity.util.StreamUtil.WriteBoolean(stream, shopNew_);
			
			bririlin.unity.util.StreamUtil.WriteBoolean(stream, acquired_);
			
			bririlin.unity.util.StreamUtil.WriteBoolean(stream, saleLock_);
			
			bririlin.unity.util.StreamUtil.WriteInt(stream, stock_);						// 在庫数
			
			bririlin.unity.util.StreamUtil.WriteBoolean(stream, storeNew_);
			
			bririlin.unity.util.StreamUtil.WriteInt(stream, rankBonusSales_);				// ランキングボーナスの個数
			
			bririlin.unity.util.StreamUtil.WriteLong(stream, limitedSaleReset_);
			
			// 販売期限のため
			bririlin.unity.util.StreamUtil.WriteLong(stream, saleStartDate_);
			bririlin.unity.util.StreamUtil.WriteLong(stream, saleLastDate_);
		}
		
		public int GetIcon() {
			return icon_;
		}	
		
		public override int GetTiming() {
			return timing_;
		}
		
		/// <summary>
		/// Evaluating the terms has a side effect: when they pass, Find runs immediately.
		/// </summary>
		public override bool CheckTerm() {
			bool result = apdat_.CheckTermScript(termsScript_);

			//オーバーシーズ版は国内アイテムを取得出来無い
			if (Check(ItemData.FLAG_NATIONAL) && 
				!Language.Japanese()) 
			{
				result = false;
			}
			
			if (result) {
				Find();
			}
			
			return result;
		}
		
		public override bool CheckNotFind() {
			return state_ == STATE_UNFINDED;
		}
		
		/// <summary>
		/// Runs the find scripts on every call, even when the item was already found; only new_ and
		/// the shop start are limited by state.
		/// </summary>
		public void Find(bool popup = true) {
			
			//オーバーシーズ版は国内アイテムを取得出来無い
			if (Check(ItemData.FLAG_NATIONAL) && 
				!Language.Japanese())
			{
				return;
			}
			
			ChangeState(STATE_FINDED);
			
			apdat_.ExecuteScript(findsScript_, true, name_, null, 0);
			
			if (isShop_) {
				StartShopSale(popup);
			}
			
			if (category_ == CATEGORY_RESEARCH) {
				apdat_.AddPopupMessage(0, MyFormBase.LT("「<0>」の新開発データが見つかりました！", name_));
				
				// 初発見
				if (!apdat_.CheckAlreadyEvent(424)) {
					
					// このデータのスクリプトには初入手時スクリプトが存在している
					if (findsScript_ != null && findsScript_.Length > 0) {
						apdat_.ExecEvent(425, name_, null);
						apdat_.EndEvent(424);
					
					} else {
						apdat_.ExecEvent(424, name_, null);
						apdat_.EndEvent(425);
					}
				}
			}
		}
		
		public int GetBaseSpeed() {
			int result = 0;
			
			return result * 2;
		}
		
		/// <summary>
		/// Looks only at the first exec script: for a parts script, infos[3] selects the parts
		/// entry and infos[2] is passed as the rank argument; for a car script, the car entry gives
		/// the rank. It returns -1 for other scripts or no scripts.
		/// </summary>
		public int GetRank() {
			if(execsScript_.Length == 0) return -1;
			
			int[] scr = execsScript_[0];
			if (scr[0] == 9) {
				int[] infos = apdat_.UnpackElementsInfo(scr[1]);
				return apdat_.partsData_[infos[3]].GetRank(infos[2]);
				
			} else if (scr[0] == 12) {
				return apdat_.carData_[scr[1]].GetRank();
			}
			return -1;
		}
		
		/// <summary>
		/// Id 0 is formatted as currency. Otherwise unit_ is used as a template with the
		/// comma-grouped number as its argument, and then goes through measurement conversion; with
		/// no unit, a default count template is used.
		/// </summary>
		public string GetNumText(long num) {
			

			if (id_ == 0) {
				return MyFormBase.YEN(num);
			} else if (unit_!=null && unit_.Length>0 ) {
				return AppData.ChangeMeasurementSystem( Language.LT(unit_, MyFormBase.Comma(num)), null );
			} else {
				return Language.LT("<0>個", MyFormBase.Comma(num));
			}
		}
		
		/// <summary>
		/// Does nothing when already on sale or sale-locked. The flags are set before the popup
		/// checks, so an early return there still leaves the item on sale.
		/// </summary>
		public void StartShopSale(bool popup) {
		
			//オーバーシーズ版は国内アイテムを取得出来無い
			if (Check(ItemData.FLAG_NATIONAL) && 
				!Language.Japanese())
			{
				return;
			}
		
			if (shopSale_) return;
			if (saleLock_) return;
			
			shopSale_ = true;
			
			shopNew_ = true;
			
			if (popup && !Check(FLAG_INIT_FIND)) {
				// These returns also skip the saleNum_ step at the end of the method.
				if (saleShop_ == SHOP_CAR && !apdat_.Check(ItemData.FLAG_ARRIVAL)) return;
				if (saleShop_ == SHOP_ITEM && !apdat_.Check(ItemData.FLAG_NODROP)) return;
				
				int ch = -1;
				if (saleShop_ == SHOP_CAR) ch = 6;		// 車屋
				if (saleShop_ == SHOP_ITEM) ch = 7;		// アイテム屋
				if (saleShop_ == SHOP_TREASURE) ch = 8;	// スペシャル屋
				
				// The shop keeper character (6, 7 or 8 from the shop comments above) announces the
				// arrival; random arrivals and no-notice items stay silent.
				if (!Check(FLAG_RANDOM_ARRIVAL) && ch != -1 && !Check(FLAG_NO_NOTICE)) {
					apdat_.AddPopupScriptBuffer(null, 0, Language.LT("「<0>」入荷しました", name_), apdat_.characters_[ch], -1, 44, 0);
				}
			}
			
			// フラゲ対応
			if (Check(FLAG_ARRIVAL) && saleNum_ <= 0 && !Check(FLAG_RANDOM_ARRIVAL)) {
				saleNum_ = 1;
			}
		}
		
		
		/// <summary>
		/// Adds num units to the next sale, unless a same-or-better grade of the same parts or car
		/// is already on sale; in that case it returns before changing anything.
		/// </summary>
		public void AddShopSale(bool popup, int num) {
			
			//オーバーシーズ版は国内アイテムを取得出来無い
			if (Check(ItemData.FLAG_NATIONAL) && 
				!Language.Japanese())
			{
				return;
			}
			
			// 部品データの場合は上位が見つかっていれば載せない
			if (GetPartsData() != null) {
				foreach (ItemData di in apdat_.itemData_) {
					if (di == null || di == this || !di.shopSale_) continue;									// ショップに並んでない
					// Compares PartsData by reference, so only items built from the same parts
					// entry count as the same.
					if (di.GetPartsData() == GetPartsData() && di.GetParts().grade_ >= GetParts().grade_) return;	// 上位品が並んでいる
				}
			}
			
			// 車データの場合は上位が見つかっていれば載せない
			if (GetCarData() != null) {
				foreach (ItemData di in apdat_.itemData_) {
					if (di == null || di == this || !di.shopSale_) continue;										// ショップに並んでない
					if (di.GetCarData() == GetCarData() && di.GetCar().grade_ >= GetCar().grade_) return;	// 上位品が並んでいる
				}
			}
			
			int n_old = saleNum_;
			
			// 販売数を増やす
			saleNum_ += num;
			
			// The count is raised before this check, so a locked item still keeps the added units.
			if (saleLock_) return;
			
			if (!shopSale_) {	// 売り出してなかったら
				StartShopSale(popup);
			
			} else if (popup) {	// 売り出してるし演出効果も
	
				if (saleShop_ == ItemData.SHOP_CAR && !apdat_.Check(ItemData.FLAG_ARRIVAL)) return;
				if (saleShop_ == ItemData.SHOP_ITEM && !apdat_.Check(ItemData.FLAG_NODROP)) return;
				
				int ch = -1;
				
				int ev = -1;
				if (saleShop_ == ItemData.SHOP_CAR) { ch = 6; ev = 10004; }		// 車屋
				if (saleShop_ == ItemData.SHOP_ITEM) { ch = 7; ev = 10005; }		// アイテム屋
				if (saleShop_ == ItemData.SHOP_TREASURE) { ch = 8; ev = 10006; }	// スペシャル屋
				
				if (!Check(FLAG_RANDOM_ARRIVAL) && ch != -1 && !Check(FLAG_NO_NOTICE)) {
					string str = string.Empty;
									
					// Picks the "restocked" text when nothing was on offer before (n_old 0 or
					// less). Picks the generic text without the name when a message for this shop
					// event is already queued.
					if (n_old <= 0) {
						if (apdat_.ExistPopupMessages(ev)) {
							str = Language.LT("商品を再入荷しました", string.Empty);
						} else {
							str = Language.LT("『<co=0,0,200><0></co>』を再入荷しました", string.Empty);
						}
					} else {
						if (apdat_.ExistPopupMessages(ev)) {
							str = Language.LT("商品を入荷しました", string.Empty);
						} else {
							str = Language.LT("『<co=0,0,200><0></co>』を入荷しました", string.Empty);
						}
					}
					
					// Removes queued messages for this shop event first, so each shop has at most
					// one arrival popup.
					apdat_.RemovePopupMessages(ev);
					
					apdat_.AddPopupScriptBuffer(null, 0, Language.LT(str, name_), apdat_.characters_[ch], ev, 44, 0);
				}
			}
			

			if (category_ == CATEGORY_SPECIAL) {
				shopNew_ = true;
			}

			return;
		}
		
		// 現在売り出し中で無いなら基本条件で確認後売り出し
		public void UpdateShopSale(bool popup = true) {
			
			if (shopSale_) return;			
			if (!isShop_) return;
			if (saleStartDate_ != -1) return;
			
			bool result = false;
			if (saleTerms_.Length > 0) {
				result = apdat_.CheckTermScript(saleTerms_);
			} else {
				result = state_ != STATE_UNFINDED;
			}
			
			// ホラガイは起動引数で解放
			if(result && id_ == ID_HORAGAI) {
				BririlinBase kb = BririlinBase.GetInstance();
				if(kb.GetArgumentsNum()<= 0 || kb.GetArgumentInt(0) !=1) result = false;
			}
			
			if (result) {
				StartShopSale(popup);
			}
		}
		
		// 価格を取得
		public long GetPrice() {
			int min = 1;
			
			if (GetMedal() > 0 || GetPoint() > 0) {
				min = 0;
			}
			
			long pri = price_;
			
			if (id_ == ID_EXTENTION) {		// 拡張スペース1枠
				// Grows with the square of the purchase count before rounding: 5,000 + 100,000 ×
				// buyNum².
				pri = Util.GetRoundValue(5000L + buyNum_*buyNum_*100000L);
			}
			
			if (id_ == ID_PARKING) {		// ガレージ
				// Grows with the square of the purchase count, and above 5,000,000 only half the
				// excess counts. For buyNum 5: 5,200,000 becomes 5,100,000 before rounding.
				pri = 200000L + buyNum_*buyNum_*200000L;
				if (pri > 5000000) {
					pri = 5000000 + (pri - 5000000)/2;
				}
				
				pri = Util.GetRoundValue(pri);	
			}
			
			pri = AppData.ClampMin((pri - pri*apdat_.GetSkillValue(SkillData.Script.Discount)/100)/10*10, (long)min);
			
			return pri;
		}
		
		
		// 相当メダル価格を取得
		public int GetMedal() {
			
			if (category_ == ItemData.CATEGORY_FUEL) {
				return apdat_.GetMedalOfFuel(AppData.ClampMax(apdat_.GetFuelMax()*data_[0][0]/100, apdat_.GetFuelMax() - apdat_.GetFuel()));
			}
			
			if (category_ == ItemData.CATEGORY_NITRO) {
				return apdat_.GetMedalOfNitro(AppData.ClampMax(apdat_.GetNitroMax()*data_[0][0]/100, apdat_.GetNitroMax() - apdat_.GetNitro()));
			}
			
			if (category_ == ItemData.CATEGORY_GRAIN) {
				return apdat_.GetMedalOfGrain(AppData.ClampMax(apdat_.GetGrainMax()*data_[0][0]/100, apdat_.GetGrainMax() - apdat_.GetGrain()));
			}
			
			if (category_ == ItemData.CATEGORY_MONEY) {
				return apdat_.GetMedalOfMoney(execsScript_[0][2]);
			}
			
			if (category_ == ItemData.CATEGORY_POINT) {
				return apdat_.GetMedalOfPoint(execsScript_[0][2]);
			}
		
			return medal_;
		}
		
		public int GetPoint() {
			return researchData_;
		}
		
		/// <summary>
		/// Returns -1 when FLAG_NODROP is set. Otherwise it is one fifth of GetPrice, passed to
		/// ClampMin with 500.
		/// </summary>
		public long GetPurchasePrice() {
			if (Check(ItemData.FLAG_NODROP)) return -1;
			
			return AppData.ClampMin(GetPrice() / 5, 500L);
		}
		
		public static bool IsRandomId(int id) {
			return ItemData.RANDOM_END < id && id <= ItemData.RANDOM_MATERIAL;
		}
		
		public int GetStock() {
			return Store.GetInstance().GetStock(this);
		}
		
		public void AddStock(int num) {
			Store.GetInstance().Add(this, num);
		}
		
		public void SubStock(int num) {
			Store.GetInstance().Sub(this, num);
		}
		
		public bool CheckAppearTerm() {
			return CheckAppearTerm(isAppearTerm_, appearRank_, appearTechnology_);
		}
		
		// 出現条件検査
		public static bool CheckAppearTerm(bool isAppearTerm, int appearRank, sbyte[] appearTechnology) {

			if (!isAppearTerm) {
				return false;
			}
			
			AppData ap = AppData.GetInstance();
			
			if (appearRank >= 0 && appearRank > ap.save_.ints[53]) {	// ランク
				return false;
			}
			
			if (appearTechnology != null) {
				for (int i = 0; i < appearTechnology.Length; i ++) {
					if (appearTechnology[i] >= 0 && appearTechnology[i] > ap.technologyData_[i].level_) {
						return false;
					}
				}	
			}
				
			return true;
		}
		
		public int GetValue() {
			if (value_ == -1) {
				return 1;
			} else {
				return value_;
			}
		}
		
		/// <summary>
		/// Uses the fixed development time when set. Otherwise the time depends on devLevel_, or on
		/// 2 + value_ when devLevel_ is -1.
		/// </summary>
		public long GetResearchProgressMax() {
			if (devTime_ > 0) {
				return devTime_;
			} else {
				return TimeManager.GetTime(TimeManager.Type.DevelopItem, devLevel_ != -1 ? devLevel_ : 2 + value_);
			}
		}

		/// <summary>
		/// Text priority is, from lowest to highest: the last parts, car or building script, then
		/// medal text for a dated billing item, then explain_ and explainArg_ from the data.
		/// </summary>
		public string GetExplain() {
			
			string explain = string.Empty;
			string explainArg = string.Empty;
			
			foreach (int[] script in execsScript_) {
				if (script[0] == 9) {	// 部品
					int[] infos = apdat_.UnpackElementsInfo(script[1]);
					explain = apdat_.partsData_[infos[3]].explain_;
					explainArg = apdat_.partsData_[infos[3]].name_;
				}
				
				if (script[0] == 12) {	// 車
					explain = apdat_.carData_[script[1]].explain_;
					explainArg = apdat_.carData_[script[1]].name_;
				}
				
				if (script[0] == 27) {	// 建造物
					explain = apdat_.chipModels_[script[1]].explain_;
					explainArg = apdat_.chipModels_[script[1]].name_;
				}
			}

			// For a dated sale item with no text yet, the description is built from the medal
			// amount of the billing item for productId_ and the first billing gift. The gift count
			// is appended when above 1, and '@' in the template is replaced with the gift's icon
			// number.
			if (saleStartDate_ != -1 && explain.Length == 0) {
				system.billing.ui.BillingItem billingItem = system.billing.MyBilling.GetInstance().GetItem(productId_);
				int medal = billingItem.GetProvisionValue();
				
				DataPack[] billingItems = GetBillingGift();
				if(billingItems.Length == 0) {
					explain = Language.LT("「<0>」を受け取れます。", (long)medal);
				}else {
					ItemData billingGift = billingItems[0].Get<ItemData>();
					string item_name = billingGift.name_;
					if(billingItems[0].num_ > 1) {
						item_name += billingGift.GetNumText(billingItems[0].num_);
					}
					
					explain = Language.LT(Language.LT("<pic=medal>メダル<0>枚 + <pic=icon,@><1>", string.Empty).Replace("@", string.Empty + billingGift.icon_), medal + "\t" + item_name);
				}
			}
							
			if (explain_ != null && explain_.Length > 0) {
				explain = explain_;
			}
			
			if (explainArg_ != null && explainArg_.Length > 0) {
				explainArg = explainArg_;
			}
			
			return Language.LT(explain, explainArg);
		}
		
		// アイテム詳細画面での使用ボタン表示制御
		public bool IsUsable() {
			return useType_ != -1;
		}
				
		public PartsData GetPartsData() {
			if (datapack_ != null && datapack_.type_ == 1) {	// 部品
				return datapack_.Get<PartsData>();
			}
			return null;
		}
		
		public game.Parts GetParts() {
			if (datapack_ != null && datapack_.type_ == 1) {	// 部品
				return datapack_.Get<game.Parts>();
			}
			return null;
		}
		
		public CarData GetCarData() {
			if (datapack_ != null && datapack_.type_ == 3) {	// 車
				return datapack_.Get<CarData>();
			}
			return null;
		}
		
		public game.Car GetCar() {
			if (datapack_ != null && datapack_.type_ == 3) {	// 車
				return datapack_.Get<game.Car>();
			}
			return null;
		}
		
		// アイテム名を表示しないItemCategory
		public bool IsIconOmitable() {
			// category_ outside 0 to 16 throws here.
			return CATEGORYICON_OMIT[category_];
		}
		
		public bool IsNeedStoreNew() {
			return category_ == CATEGORY_USEITEM;
		}
		
		/// <summary>
		/// Same id, or both items carrying the same one of the cash, egg, seed or book flags.
		/// </summary>
		public bool IsSimilar(ItemData item) {
			
			// ID完全合致
			if (id_ == item.id_) {
				return true;
			}
			
			// 共通フラグを基にした類似
			
			if (Check(FLAG_CASH) && item.Check(FLAG_CASH)) {
				return true;
			}
			
			if (Check(FLAG_EGG) && item.Check(FLAG_EGG)) {
				return true;
			}
			
			if (Check(FLAG_SEED) && item.Check(FLAG_SEED)) {
				return true;
			}
			
			if (Check(FLAG_BOOK) && item.Check(FLAG_BOOK)) {
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// False when there is no dated window or the build platform does not match. Otherwise the
		/// window includes its start and excludes its end.
		/// </summary>
		public bool CheckSalesPeriod() {
			if (saleStartDate_ == -1) return false;
			
			if (platform_ != -1) {
				if (platform_ == 0 && Config.APPLI_TYPE != 2 || 
					platform_ == 1 && Config.APPLI_TYPE != 3) {
					return false;
				}
			}
			
			long now = AppData.GetTimeMillis();
			return saleStartDate_ <= now && now < saleLastDate_;
		}
		
		/// <summary>
		/// Unpacks every exec script whose first value is 42, setting the count from the third
		/// value when present; returns an empty array when there is none.
		/// </summary>
		public DataPack[] GetBillingGift() {
			List<DataPack> result = new List<DataPack>();
			
			if (execsScript_ != null) foreach (int[] scr in execsScript_) {
				if (scr[0] == 42) {
					DataPack dp = apdat_.UnpackElements(scr[1]);
					
					if (2 < scr.Length) {
						dp.SetNum(scr[2]);
					}
					
					result.Add(dp);
				}
			}
			
			return result.ToArray();
		}		
	}
}
