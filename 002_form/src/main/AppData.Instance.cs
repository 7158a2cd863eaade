using System;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using form;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// The fixed tables whose values the code states: the record file names, the map
		/// directions, the day names and the save defaults (all slots 0, "" or empty, except the
		/// slots that say otherwise).
		/// </summary>
		static AppData()
		{
			RSFILENAMESS = new string[][] {
				new string[] { "syssave", "save", "syssave_backup", "save_backup", "syssave_mirror", "save_mirror" },
				new string[] {
					"xls", "com", "title", "event", "sound", "resident", "prize", "chip", "celemony0", "celemony1",
					"celemony2", "race", "body", "head", "room", "chart", "tchip", "road", "caps", "parts",
					"owner_caps", "connect", "fchip", "customer", "lottery", "devcar", "season", "lamp", "society", "billing",
					"share",
				},
			};
			BGM = new int[] {
				RESSOUND_MAIN1, RESSOUND_MAIN2, RESSOUND_RACE1, RESSOUND_RACE2, RESSOUND_MAIN3, RESSOUND_RACE3,
				RESSOUND_TITLE_MAE, RESSOUND_TITLE_USHIRO, RESSOUND_RACE4,
			};
			// The info bar's gradient and border: no INFO_BAR_COLOR_ is given a value (all 0), so
			// one plain set, white to grey with a grey border (ARGB, as Graphics.GetColorOfRGB packs it).
			DEF_GRADATION_START_COLORS = new int[][] { new int[] { 255, 255, 255 } };
			DEF_GRADATION_END_COLORS = new int[][] { new int[] { 200, 200, 200 } };
			DEF_INFO_BAR_BORDER_COLORS = new int[] { unchecked((int)0xFF808080) };

			// DIRECT1 is the step to the cell above, right, below and left; (d + 2) % 4 is the
			// opposite side. DIRECT3 walks the same four steps, DIRECT3_DIR naming each one's
			// DIRECT1 side. DIRECT4 is each step on the screen, where the map is drawn isometric.
			DIRECT1 = new int[][] { new int[] { 0, -1 }, new int[] { 1, 0 }, new int[] { 0, 1 }, new int[] { -1, 0 } };
			DIRECT3 = new int[][] { new int[] { 0, -1 }, new int[] { 1, 0 }, new int[] { 0, 1 }, new int[] { -1, 0 } };
			DIRECT3_DIR = new int[] { 0, 1, 2, 3 };
			DIRECT4 = new int[][] { new int[] { 1, -1 }, new int[] { 1, 1 }, new int[] { -1, 1 }, new int[] { -1, -1 } };

			// The eight course directions as Map turns them into octants: octant k points at the
			// angle 45 + 45k degrees of BririlinMath.VecToAngle(x, -z), so { x, z } of length 1.
			ROTATE8VECTOR = new float[8][];
			for (int k = 0; k < ROTATE8VECTOR.Length; k++)
			{
				double a = (45 + 45 * k) * Math.PI / 180.0;
				ROTATE8VECTOR[k] = new float[] { (float)Math.Round(Math.Sin(a), 6), (float)Math.Round(-Math.Cos(a), 6) };
			}

			WEEKS = new string[] { "日", "月", "火", "水", "木", "金", "土" };

			// Each body sheet (RESBODY_ id): its own image (fix), the animation's frame divisor
			// (speed), no turned-head sheet, height 0, the whole body, no head height.
			BODY_PARAMS = new int[76][];
			for (int i = 0; i < BODY_PARAMS.Length; i++)
			{
				BODY_PARAMS[i] = new int[] { 1, 4, -1, 0, -1, 0 };
			}

			// The grounds' objects beside the factory chip, one row per factory layout
			// (save_.ints[16], 0 to 2): { x, y } from the chip; the desk adds { dx, dy }.
			FACTORY_GARBAGE = new int[][] { new int[] { -40, 10 }, new int[] { -40, 10 }, new int[] { -40, 10 } };
			FACTORY_DESK = new int[][] { new int[] { 20, -10, 0, 0 }, new int[] { 20, -10, 0, 0 }, new int[] { 20, -10, 0, 0 } };
			FACTORY_TRANSPORTER = new int[][] { new int[] { 40, 10 }, new int[] { 40, 10 }, new int[] { 40, 10 } };
			FACTORY_RQ = new int[][] { new int[] { -20, -20 }, new int[] { -20, -20 }, new int[] { -20, -20 } };
			FACTORY_COLLABO = new int[][] { new int[] { 0, 30 }, new int[] { 0, 30 }, new int[] { 0, 30 } };

			// Collision lines { x1, y1, x2, y2 } from a chip's isometric point, by chip frame; a
			// null row has no line (the whole chip counts). Tire gates are crossed at their middle.
			TIRE_COLLISION = new int[][] { new int[] { -32, 0, 32, 0 } };
			ROAD_COLLISION = new int[][] { null };
			TERRAIN_COLLISION = new int[16][];

			// The race sheet of each 3D effect's splash; -1 for the effects that are no splash.
			EFF3DSPLASH = new int[EFF3D_BOMB + 1];
			for (int i = 0; i < EFF3DSPLASH.Length; i++)
			{
				EFF3DSPLASH[i] = (EFF3D_SPLASH_WATER <= i && i <= EFF3D_SPLASH_SANDGRAIN) ? 0 : -1;
			}

			// The shared buffers of a car's drawing: its clip (x, y, w, h) and its boost's
			// position (a Car.NITROBOOST row).
			DrawCar_clip = new float[4];
			GetBoostPosition_Result = new int[3];

			// The name's footer of each car grade (CarData.GRADEFILES); one letter each, as
			// Car.GetEvolutionName takes a footer off.
			CAR_GRADE_FOOTER = new string[] { "", "Ⅱ", "Ⅲ", "Ⅳ" };
			TEAMCOLOR_NAME = new string[] { "赤", "青", "緑", "黒", "黄", "ピンク", "白", "水色", "紺" };
			TEAMCOLOR_FILE = new string[] { "red", "blue", "green", "black", "yellow", "pink", "white", "aqua", "navy" };
			ROADNAMES = new string[] { "オンロード", "オフロード", "ウェット", "アイスバーン" };
			// Each play point's name and its value's format (null: an amount of money).
			PLAYPOINTTEXTS = new string[][] {
				new string[] { "ランク", "<0>" }, new string[] { "資金", null }, new string[] { "車", "<0>台" },
				new string[] { "パーツ", "<0>個" }, new string[] { "チューン", "<0>" }, new string[] { "ファン", "<0>人" },
				new string[] { "GP", "<0>" }, new string[] { "名声", "<0>" },
			};
			// Each touch guide's place { kind (0 menu, 1 shop, 2 popup), id }: none is placed.
			TOUCHGUIDE_PARAMS = new int[TGUIDE_END][];
			for (int i = 0; i < TOUCHGUIDE_PARAMS.Length; i++)
			{
				TOUCHGUIDE_PARAMS[i] = new int[] { -1, -1 };
			}
			// The compatibility ranks of GetCompatiRank, worst first.
			RANKS = new string[] { "D", "C", "B", "A", "S" };
			// Each balloon's { effect, warn } (plain, not inverted) and its words.
			FUKIDASHIPARAM = new int[FUKIDASHI_END][];
			for (int i = 0; i < FUKIDASHIPARAM.Length; i++)
			{
				FUKIDASHIPARAM[i] = new int[] { 0, 0 };
			}
			FUKIDASHITEXT = new string[] {
				"やった!", "えい!", "がんばるぞ!", "絶好調!", "乗ってきた!", "限界…", "研究データ", "よし!", "大成功!", "楽勝!",
				"しまった!", "失敗…", "難しい…", "あれ?", "加速UP", "シフトUP", "コーナーUP", "魅力UP", "技術UP", "分析UP",
				"修理完了", "オーラ", "オーラ", "ハッスル!", "交代", "完了!", "お知らせ", "…", "どうぞ", "ふふふ",
				"プレゼント", "経験値UP", "レベルUP", "環境UP", "環境DOWN", "道がない", "スピードUP", "加速UP", "カーブUP", "!",
				"勝負!", "しくしく", "燃料切れ", "わっしょい!", "回復", "スキル", "宝箱", "タッチ", "うまい!", "ブラボー!",
				"ヒューヒュー", "ありゃ", "おお!", "熱い!", "いけ!", "参りました", "ダウンフォース", "UP", "DOWN", "ごめん",
				"アップグレードOK",
			};
			// The medal uses' names the analytics event carries, one per TRACKEVENT_USEMEDAL_ id.
			TRACKEVENT_USEMEDAL_NAMES = new string[] {
				"LotCar", "LotPremium", "LotEtc", "BuyFuel", "BuyNitro", "BuyItem", "BuyEtc", "SkipBuild", "SkipLabo",
				"SkipUpgrade", "SkipResearch", "SkipTuneCar", "SkipAnalysis", "SkipEvolution", "SkipUnknown", "HealChara",
				"RepairCar", "RaceRetry", "Warehouse", "Instead", "BuyDanceK", "BuyDanceW", "BuyDanceS", "BuyParkingMoney",
				"BuyParkingMedal", "BuyWork", "BuyCastle",
			};

			// The soft key labels, one per SOFT_ id, in the words the ids name.
			softLabels_ = new string[] {
				"", "決定", "終了", "戻る", "はい", "いいえ", "確認", "ｾｰﾌﾞ", "ﾒﾆｭｰ", "ﾏｲ",
				"上位", "ｻｲﾄ", "補足", "解除", "詳細", "外す", "改名", "ｻｰｷｯﾄ", "ﾘﾀｲｱ", "ｽｷｯﾌﾟ",
				"ｵｰﾗ", "ﾊﾟｽﾜｰﾄﾞ", "名前変更", "中断", "ｷｬﾝｾﾙ", "閉じる", "特性", "ﾘｾｯﾄ", "回転", "ﾗﾝｷﾝｸﾞ",
				"切替", "更新", "ﾋﾝﾄ", "ｱｲﾃﾑ", "ﾚｰｽ", "応援編集", "入替", "ﾁｰﾑ情報", "規約", "復元",
				"上へ",
			};

			defSysSaveP_ = new Property[SYSSAVEP_END];
			defSysSaveI_ = new int[SYSSAVEI_END];
			defSysSaveI_[SYSSAVEI_VER] = APPLI_VERSION;
			defSysSaveI_[SYSSAVEI_REGIST_WAIT] = REGIST_WAIT;
			// -1: no data migration started (TitleForm: 0 waits for the new device, 1 is done).
			defSysSaveI_[SYSSAVEI_MIGRATION_STATE] = -1;
			defSysSaveL_ = new long[SYSSAVEL_END];
			defSysSaveS_ = NewStrings(SYSSAVES_END);
			defSysSaveB_ = NewBins(SYSSAVEB_END);

			defSaveP_ = new Property[SAVEP_END];
			for (int i = 0; i < defSaveP_.Length; i++)
			{
				defSaveP_[i] = new Property();
			}
			defSaveI_ = new int[SAVEI_END];
			// Main runs at 20 fps until a save says otherwise; no collaboration is active.
			defSaveI_[116] = 20;
			defSaveI_[SAVEI_COLLABO] = -1;
			// The slots the code reads as "none" when -1: the race rank and entry of a result
			// (17, 24), the entries held (22, 23), the race groups and machines (25 to 28), and the
			// pending season, offers, license and prizes (59, 88, 89, 122, 128, 147, 151).
			foreach (int i in new int[] { 17, 22, 23, 24, 25, 26, 27, 28, 59, 88, 89, 122, 128, 147, 151 })
			{
				defSaveI_[i] = -1;
			}
			defSaveL_ = new long[SAVEL_END];
			// -1: there has never been a login (GameForm).
			defSaveL_[SAVEL_LAST_BOOT_TIME] = -1;
			defSaveS_ = NewStrings(SAVES_END);
			defSaveB_ = NewBins(SAVEB_END);
		}

		private static string[] NewStrings(int n)
		{
			string[] ret = new string[n];
			for (int i = 0; i < n; i++)
			{
				ret[i] = string.Empty;
			}
			return ret;
		}

		private static byte[][] NewBins(int n)
		{
			byte[][] ret = new byte[n][];
			for (int i = 0; i < n; i++)
			{
				ret[i] = new byte[0];
			}
			return ret;
		}

		/// <summary>
		/// The one AppData, made on the first call. It opens the record store (the saves under the
		/// data path), registers the resource records, joins the store (store_, which LoadGame
		/// reads into) and makes the title, grounds and race forms (a map's Setup marks its form's
		/// offscreen for redrawing).
		/// </summary>
		public static AppData GetInstance()
		{
			if (instance_ == null)
			{
				new AppData();
			}
			return instance_;
		}

		private AppData() : base(true)
		{
			instance_ = this;
			canvas_ = Canvas.GetInstance();
			store_ = game.Store.GetInstance();
			RecordStore.SetResourceFiles(RSFILENAMESS[RS_RESOURCE]);
			frmTitle_ = new TitleForm();
			frmGame_ = new GameForm();
			frmRace_ = new RaceForm();
		}

		/// <summary>
		/// A new system save of the defaults.
		/// </summary>
		public void InitSystemSaveData()
		{
			sysSave_ = new Property(defSysSaveP_, defSysSaveI_, defSysSaveL_, defSysSaveS_, defSysSaveB_);
		}

		/// <summary>
		/// Reads the system save, from record 0 when data is null. With store, the data is also
		/// written to record 0. False when there is none.
		/// </summary>
		public bool LoadSystem(byte[] data, bool store)
		{
			if (data == null)
			{
				data = RecordStore.ReadRecord(RS_SYSTEM, RSSYS_SYSSAVE);
			}
			if (data == null || data.Length == 0)
			{
				return false;
			}
			Property save = new Property(defSysSaveP_, defSysSaveI_, defSysSaveL_, defSysSaveS_, defSysSaveB_);
			save.Load(data);
			sysSave_ = save;
			if (store)
			{
				RecordStore.WriteRecord(RS_SYSTEM, RSSYS_SYSSAVE, data);
			}
			return true;
		}

		/// <summary>
		/// Writes the system save; the online service's shared data (receipts, purchase log,
		/// friends, coins) goes in with it, where the title hands it back to the service.
		/// </summary>
		public override void OnSaveSystem()
		{
			if (sysSave_ == null)
			{
				return;
			}
			if (bririlin.unity.system.BririlinBase.GetInstance() != null)
			{
				sysSave_.bins[SYSSAVEB_BRIRILIN_SERVICE] = bririlin.unity.system.BririlinBase.GetInstance().Write();
			}
			SaveData(sysSave_.ToByteArray(), 1);
		}

		/// <summary>
		/// Before the save is packed it is stamped with the version that writes it.
		/// </summary>
		private void PrePackSave()
		{
			save_.ints[SAVEI_SAVEDATA_VERSION] = APPLI_VERSION;
		}

		/// <summary>
		/// The packed records need nothing more.
		/// </summary>
		private void PostPackSave(byte[][] data)
		{
		}

		/// <summary>
		/// A save was written: the save mark shows (DrawAutoSave).
		/// </summary>
		private void PostSaveGame(byte[] save)
		{
			showSaveFrame_ = 1;
		}
	}
}
