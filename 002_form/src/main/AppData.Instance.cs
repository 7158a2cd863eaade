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
