/*
 * Keeps the install-bonus state and serializes it in two formats. The state is whether today's
 * bonus was taken, the last receive time, a response state, per-gid receive records and a gid/flag
 * list. WriteSendData builds the request payload from it, and Write/Load move it in and out of a
 * SecureProperty save record. Init must run before WriteSendData, because Init fills the static
 * app_ and creates both lists. A bonus item given to SetIbBonus is merged into the state only when
 * ExecuteApplyBonus, or Provisioning directly, is later called with an equal item.
 * EnableTodayBonus and EnableBonusItemData decide eligibility, and only for layout id 0.
 */
namespace system.install.ui
{
	using System;
	using java.util;
	using java.io;

	using bririlin.common.cfg;
	using bririlin.unity;
	using bririlin.unity.ui;
	using bririlin.unity.form;
	using bririlin.unity.surface;
	using bririlin.unity.util;

	/// <summary>
	/// Nothing in this class assigns instance_, so GetInstance returns null until a subclass or
	/// other code sets it.
	/// </summary>
	public abstract class InstallManager
	{
//================================================================================
//  attribute
//--------------------------------------------------------------------------------
		/// <summary>インスタールマネージャのシングルトンインスタンス</summary>
		internal static InstallManager instance_ = null;

		/** キロランドからのボーナス扱いにする場合にtrue */
		public const bool KAIROLAND_BONUS = true;

		/** Intent要求コード */
		public const int REQUEST_CODE = 11000;

		/** レイアウトタイプ */
		public const int LAYOUT_TYPE_ONEDAY_ONCE			=  0;
		/// <summary>
		/// Every layout constant except LAYOUT_BRIRILIN_POINT_TASTE equals 0, so each of them
		/// matches the LAYOUT_TYPE_ONEDAY_ONCE comparisons in EnableTodayBonus and
		/// EnableBonusItemData.
		/// </summary>
		public const int LAYOUT_PIRATE_TASTE				=  0;
		public const int LAYOUT_SOCIAL_TASTE_FOR_CARD_CHANGE=  0;
		public const int LAYOUT_SOCIAL_TASTE_FOR_SOCIAL		=  0;
		public const int LAYOUT_CARD_CHANGE_TASTE			=  0;
		public const int LAYOUT_SOCIAL_TASTE_DAY_OF_WEEK	=  0;
		public const int LAYOUT_SOCIAL_TASTE_FOR_WIZARD_QUEST=  0;
		public const int LAYOUT_BRIRILIN_POINT_TASTE			=  99;
		
		/** レスポンス：none */
		public const int STATE_NONE				= -1;
		/** レスポンス：受取 */
		public const int STATE_RECEIVE			=  0;
		/** レスポンス：プロビジョニング */
		public const int STATE_PROVISION		=  1;
		
		/// <summary>
		/// Load replaces this container with a new one, so any reference held to an earlier
		/// instance stops reflecting saved data.
		/// </summary>
		internal SecureProperty installSave_;
		public	 const int INSTALLSAVEP_END = 0;
		
		/// <summary>
		/// The *_END constants give the lengths of the default arrays: 1 int slot and 0 long slots.
		/// </summary>
		public const int INSTALLSAVEI_FALG			= 0;
		public const int INSTALLSAVEI_END			= 1;
		
		public const int INSTALLSAVEL_END			= 0;
		
		public const int INSTALLSAVES_SEND_APPLI 	= 0;
		public const int INSTALLSAVES_END			= 1;
		
		/// <summary>
		/// Slots 2 and 3 of the byte-array table hold the packed bonus data and the gid/flag list;
		/// the table has 4 slots, and slots 0 and 1 are never read or written here.
		/// </summary>
		public const int KL_NEW_INSTALLSAVEB_INSTALL_BONUS 			= 2;
		public const int KL_NEW_INSTALLSAVEB_GAME_APPLI_STATE_LIST 	= 3;
		public const int INSTALLSAVEB_END							= 4;
		
		/** レイアウトID */
		internal static int LAYOUT_ID = 0;
		/** ボーナス名 */
		public static string BONUS_NAME = "ﾎﾞｰﾅｽ";
		/** ボーナス上限 */
		internal static int BONUS_MAX = 100;
		
		/// <summary>
		/// These defaults are passed to SecureProperty by both the constructor and Load, giving 0
		/// sub-properties, 1 int, 0 longs, 1 string and 4 byte-array slots.
		/// </summary>
		public static readonly SecureProperty[] defInstallSaveP_ = new SecureProperty[0];
		public static readonly int[]    defInstallSaveI_ = new int[INSTALLSAVEI_END];
		public static readonly long[]   defInstallSaveL_ = new long[INSTALLSAVEL_END];
		public static readonly string[] defInstallSaveS_ = new string[]{string.Empty};
		public static readonly byte[][] defInstallSaveB_ = JTool.MakeArray<byte[][]>(new int[]{INSTALLSAVEB_END, 0});
		
		/// <summary>
		/// These statics are set by Init and shared by every instance.
		/// </summary>
		internal static IApplication app_;
		internal static global::form.FormManager fm_;
		internal static main.AppData apdat_;
		
		/// <summary>
		/// Holds YES (0) or NO (1) rather than a boolean; Init sets NO and Load may overwrite it
		/// from the save.
		/// </summary>
		internal sbyte hasReceivedToday_;
		internal long lastReceivedTimeMillis_;
		
		/** IB用のヘルパーオブジェクト */
		private IbHelper helper_;
		/** IBのインタフェースリストのレスポンス */
		private IbResult ibResult_ = null;
		/** IBのインタフェースの取得結果 */
		private BonusItem ibBonus_ = null;
		/** ボーナス管理データidのレスポンス */
		private int state_;
		/** インストールデータリスト */
		private Vector<InstallDataInfo> installList_;
		/** 端末ｱﾌﾟﾘ連携リスト */
		private Vector<GameAppliState> gameAppliStateList_;
		
		/// <summary>
		/// The values are inverted from the usual convention: YES is 0 and NO is 1.
		/// </summary>
		private const sbyte YES		= 0;
		private const sbyte NO		= 1;


//================================================================================
//  constructor
//--------------------------------------------------------------------------------


		/// <summary>コンストラクタ</summary>
		internal InstallManager()
		{
			// An empty save is built here so that Write works even if Load is never called.
			installSave_ = new SecureProperty(defInstallSaveP_,
										  defInstallSaveI_,
										  defInstallSaveL_,
										  defInstallSaveS_,
										  defInstallSaveB_);
		}
		
//================================================================================
//  implements
//--------------------------------------------------------------------------------
		internal virtual int[][] GetBonusItemRateTable()
		{
			// With this table, WriteSendData writes byte 0, count 2, then 2,0,100 and 2,100,300.
			// An override returning null makes it write byte 1 and no table.
			int[][] dublicateBonusItemRateTable = {
				new int[]{0, 100},
				new int[]{100,300},
			};
			return dublicateBonusItemRateTable;
		}

		public virtual void Init()
		{
			app_ = IApplication.GetCurrentApp();
			fm_  = (global::form.FormManager)app_.GetFormManager();
			apdat_ = main.AppData.GetInstance();
			
			hasReceivedToday_ = InstallManager.NO;
			lastReceivedTimeMillis_ = 0l;
			
			ibResult_ = null;
			ibBonus_ = null;
			state_ = STATE_NONE;
			installList_ = new Vector<InstallDataInfo>();
			gameAppliStateList_ = new Vector<GameAppliState>();
		}
		
		public static InstallManager GetInstance()
		{
			return instance_;
		}
		
		/// <summary>
		/// Appends fields in a fixed order that the receiver parses positionally, so reordering any
		/// write changes the format.
		/// </summary>
		public byte[] WriteSendData(string objId = null)
		{
			BririlinService svc = BririlinService.GetInstance();
			ByteArrayOutputStream baos = new ByteArrayOutputStream();
			
			// ユーザID
			if (objId != null) {
				StreamUtil.WriteString(baos, objId);
			} else {
				//空白文字を入れておかないとサーバ側でエラーとなる
				StreamUtil.WriteString(baos, " ");
			}
			// ゲームコード
			StreamUtil.WriteInt(baos, Config.PID);
			// パッケージ名
			StreamUtil.WriteString(baos, app_.GetPackageName());
			
			int[][] bonusItemRateTable = GetBonusItemRateTable();
			if (bonusItemRateTable != null) {
				StreamUtil.WriteByte(baos, (sbyte)0); //ボーナスリストを暗黙で指定
				StreamUtil.WriteInt(baos, bonusItemRateTable.Length);
				for (int i = 0; i < bonusItemRateTable.Length; i++) {
					int[] bonusItemRate = bonusItemRateTable[i];
					StreamUtil.WriteInt(baos, bonusItemRate.Length);
					for (int j = 0; j < bonusItemRate.Length; j++) {
						StreamUtil.WriteInt(baos, bonusItemRate[j]);
					}
				}
			} else {
				StreamUtil.WriteByte(baos, (sbyte)1); //ボーナスリストを明示で指定
			}
			// 1日のいずれか回数
			int hasReceivedTodayFlg = MyInstall.GetInstance().EnableTodayBonus() ? 1 : 0;
			// ボーナス名(ボーナスID)
			StreamUtil.WriteString(baos, BONUS_NAME);
			// 1日のいずれか回数
			StreamUtil.WriteByte(baos, (sbyte)hasReceivedTodayFlg);
			// 最終インストールボーナス受取時間
			StreamUtil.WriteLong(baos, lastReceivedTimeMillis_);
			// レイアウトID
			StreamUtil.WriteInt(baos, LAYOUT_ID);
			// チートチェック
			StreamUtil.WriteByte(baos, svc.IsCheater() ? (sbyte)0 : (sbyte)1);
			// レスポンス
			StreamUtil.WriteInt(baos, state_);
			// ボーナス管理データid
			StreamUtil.WriteInt(baos, BONUS_MAX);
			// ボーナス取得情報
			PackInstallDataInfo(baos);
			// 端末ｱﾌﾟﾘ連携情報
			PackGameAppliStateList(baos);
			
			byte[] buf = baos.ToByteArray();
			Log.Info("[writeSendData] GameDataRecord.Data size is " + buf.Length + "bytes.");
			return buf;
		}
		
		public bool LaunchBonusFlow()
		{
			return true;
		}

		/// <summary>ボーナスアイテムを適用する</summary>
		/// <returns>適用シーケンスを実行後復帰する場合はtrue。適用でフォーム遷移する場合はfalse</returns>
		/// <param name="item">適用するボーナス・アイテム（有効宣言済みであること）</param>
		public virtual bool ExecuteApplyBonus(BonusItem item)
		{
			// Caps the value, so a bonus of 150 is clamped to 100; a value equal to BONUS_MAX is
			// left alone.
			if (item.GetBonusValue() > BONUS_MAX) {
				item.ClampBonusValue(BONUS_MAX);
			}
			
			// Changes state only if the item equals the pending ibBonus_.
			Provisioning(item);
			
			// Always returns true, so callers always treat this as returning after the apply
			// sequence.
			return true;
		}

		/// <summary>
		/// Linear scan returning the first entry whose gid matches, or null when none does.
		/// </summary>
		private InstallDataInfo SearchInstallDataInfo(int gid)
		{
			for (int i = 0; i < installList_.Size(); i++) {
				InstallDataInfo idi = installList_.ElementAt(i);
				if (idi.gid_ == gid) {
					return idi;
				}
			}
			return null;
		}

		public virtual void Provisioning(BonusItem item)
		{
			// Requires a pending item from SetIbBonus that Equals the given one; ibBonus_ is
			// cleared at the end, so applying the same item again does nothing.
			if (ibBonus_ != null && item != null && item.Equals(ibBonus_)) {
				// 最終インストールボーナス受取時間
				if (ibBonus_.GetReceivedTimeMillis() > lastReceivedTimeMillis_) {
					lastReceivedTimeMillis_ = ibBonus_.GetReceivedTimeMillis();
				}
				// ボーナス管理データid
				if (state_ == InstallManager.STATE_NONE && ibBonus_.GetState() == InstallManager.STATE_RECEIVE) {
					state_ = InstallManager.STATE_RECEIVE;
				} else if (state_ == InstallManager.STATE_RECEIVE && ibBonus_.GetState() == InstallManager.STATE_NONE) {
					state_ = InstallManager.STATE_NONE;
				}
				// ボーナス取得情報
				InstallDataInfo idi = SearchInstallDataInfo(ibBonus_.GetInstallDataGid());
				// Upserts by gid: a new gid adds a record, and a known gid has its time
				// overwritten.
				if (idi == null) {
					idi = new InstallDataInfo(ibBonus_.GetInstallDataGid(), ibBonus_.GetReceivedTimeMillis());
					installList_.Add(idi);
				} else {
					idi.gottenTime_ = ibBonus_.GetReceivedTimeMillis();
				}
				// 端末ｱﾌﾟﾘ連携情報
				gameAppliStateList_ = ibBonus_.gameAppliStateList_;
				
				ibBonus_ = null;
			}
		}

//================================================================================
//  method
//--------------------------------------------------------------------------------
		/// <summary>IB用ヘルパーをIB画面起動時に生成する</summary>
		private IbHelper GetIbHelper()
		{
			// The helper is created lazily on first use; ibResult_ is cleared only at that first
			// creation.
			if (helper_ != null) {
				return helper_;
			}
			
			//セットアップIB画面起動時にクリア
			ibResult_ = null;
			
			helper_ = new IbHelper();
			
			helper_.EnableDebugLogging(Config.PRINT);
			
			return helper_;
		}

		/// <summary>
		/// Loads into a fresh container; if a bins slot is null or empty, the matching fields keep
		/// their current values.
		/// </summary>
		public void Load(byte[] data) {
			installSave_ = new SecureProperty(defInstallSaveP_,
										  defInstallSaveI_,
										  defInstallSaveL_,
										  defInstallSaveS_,
										  defInstallSaveB_);
			installSave_.Load(data);
			
			UnpackInstallBonusBinalyData();
			UnpackGameAppliStateList();
		}

		/// <summary>
		/// Ensures service flag 1 is on, then repacks both lists into bins so the bytes reflect the
		/// current fields.
		/// </summary>
		public byte[] Write() {
			BririlinService svc = BririlinService.GetInstance();
			if (!svc.Check(1)) {
				svc.On(1);
			}
			
			// ボーナス情報
			installSave_.bins[KL_NEW_INSTALLSAVEB_INSTALL_BONUS] = PackInstallBinalyData();
			installSave_.bins[KL_NEW_INSTALLSAVEB_GAME_APPLI_STATE_LIST] = PackGameAppliStateList();
			return installSave_.ToByteArray();
		}

		public void NewGame(bool take) {
		}

		public void LoadGame(byte[] data) {
		}

		/// <summary>
		/// Returns an empty array; the only effect is to turn on service flag 2097152.
		/// </summary>
		public byte[] WriteGame() {
			ByteArrayOutputStream os = null;
			try {
				os = new ByteArrayOutputStream();
				BririlinService svc = BririlinService.GetInstance();
				if (!svc.Check(2097152)) {
					svc.On(2097152);
				}
				return os.ToByteArray();
			} finally {
				if (os != null) {
					os.Close();
					os = null;
				}
			}
		}

		/// <summary>
		/// The count is written as a short, so only 32767 entries fit in this format.
		/// </summary>
		private void PackInstallDataInfo(OutputStream os)
		{
			StreamUtil.WriteShort(os, (short)installList_.Size());
			for (int i = 0; i < installList_.Size(); i++) {
				InstallDataInfo idi = installList_.ElementAt(i);
				StreamUtil.WriteInt(os, idi.gid_);
				StreamUtil.WriteLong(os, idi.gottenTime_);
			}
		}
		/// <summary>
		/// Replaces the list, so records from before the load are dropped.
		/// </summary>
		private void UnpackInstallDataInfo(InputStream stream)
		{
			installList_ = new Vector<InstallDataInfo>();
			int size = StreamUtil.ReadShort(stream);
			for (int i = 0; i < size; i++) {
				InstallDataInfo idi = new InstallDataInfo();
				idi.gid_ = StreamUtil.ReadInt(stream);
				idi.gottenTime_ = StreamUtil.ReadLong(stream);
				installList_.Add(idi);
			}
		}

		/// <summary>
		/// Layout is byte, long, int, short count, then an int and a long per entry. One entry
		/// gives 1+8+4+2+12 = 27 bytes.
		/// </summary>
		private byte[] PackInstallBinalyData()
		{
			ByteArrayOutputStream os = null;
			
			try {
				os = new ByteArrayOutputStream();
				
				// 今日のボーナス有無
				StreamUtil.WriteByte(os, this.hasReceivedToday_);
				// 最終インストールボーナス受取時間
				StreamUtil.WriteLong(os, this.lastReceivedTimeMillis_);
				// ボーナス管理ID
				StreamUtil.WriteInt(os, this.state_);
				// ボーナス取得情報
				PackInstallDataInfo(os);
				
				return os.ToByteArray();
			}
			finally {
				if (os != null) {
					os.Close();
					os = null;
				}
			}
		}
		
		private void UnpackInstallBonusBinalyData()
		{
			ByteArrayInputStream stream = null;
			
			// A null or zero-length slot, such as a save never written, returns without touching
			// any field.
			if (installSave_.bins[KL_NEW_INSTALLSAVEB_INSTALL_BONUS] == null ||
				installSave_.bins[KL_NEW_INSTALLSAVEB_INSTALL_BONUS].Length == 0 ) {
				return;
			}
			
			try {		
				stream = new ByteArrayInputStream(installSave_.bins[KL_NEW_INSTALLSAVEB_INSTALL_BONUS]);
				// Reads in the same order as PackInstallBinalyData.
				if (stream.Available() > 0) {
					// 今日のボーナス有無
					hasReceivedToday_ = StreamUtil.ReadByte(stream);
					// 最終インストールボーナス受取時間
					lastReceivedTimeMillis_ = StreamUtil.ReadLong(stream);
					// ボーナス管理ID
					state_ = StreamUtil.ReadInt(stream);
					// ボーナス取得情報
					UnpackInstallDataInfo(stream);
				}
				stream.Close();
			}
			finally {
			}
		}
		
		/// <summary>
		/// One receive record, holding a gid and the time it was received.
		/// </summary>
		internal class InstallDataInfo
		{
			internal int gid_;
			internal long gottenTime_;
			
			internal InstallDataInfo() : this(0, 0L) {}
			internal InstallDataInfo(int gid, long timeMillis)
			{
				this.gid_ = gid;
				this.gottenTime_ = timeMillis;
			}
		}
//--------------------------------------------------------------------------------
		public class GameAppliState
		{
			public const int FLAG_INSTALL_KCP_RECEIVED = 1;
			
			public int gid_;
			public int flag_;
			public GameAppliState()
			{
				gid_ = 0;
				flag_ = 0;
			}
			public void Serialize(OutputStream os)
			{
				StreamUtil.WriteInt(os, gid_);
				StreamUtil.WriteInt(os, flag_);
			}
			
			public void Deserialize(InputStream stream)
			{
				gid_  = StreamUtil.ReadInt(stream);
				flag_ = StreamUtil.ReadInt(stream);
			}
		}
//--------------------------------------------------------------------------------
		private void PackGameAppliStateList(ByteArrayOutputStream baos)
		{
			try {
				StreamUtil.WriteInt(baos, gameAppliStateList_.Size());
				foreach (GameAppliState gas in gameAppliStateList_) {
					gas.Serialize(baos);
				}
			}
			finally {
				if (baos != null) {
					baos.Close();
					baos = null;
				}
			}
		}
		
		/// <summary>
		/// Produces an int count plus 8 bytes per entry, so two entries give 4+16 = 20 bytes.
		/// </summary>
		private byte[] PackGameAppliStateList()
		{
			ByteArrayOutputStream baos = null;
			try {
				baos = new ByteArrayOutputStream();
				
				StreamUtil.WriteInt(baos, gameAppliStateList_.Size());
				foreach (GameAppliState gas in gameAppliStateList_) {
					gas.Serialize(baos);
				}
				
				return baos.ToByteArray();
			}
			finally {
				if (baos != null) {
					baos.Close();
					baos = null;
				}
			}
		}
		
		private void UnpackGameAppliStateList()
		{
			ByteArrayInputStream stream = null;
			
			// Reads ints in Serialize's order; the list is replaced only when the slot holds data.
			byte[] data = installSave_.bins[KL_NEW_INSTALLSAVEB_GAME_APPLI_STATE_LIST];
			if (data == null || data.Length == 0 ) {
				return;
			}
			
			try {
				stream = new ByteArrayInputStream(data);
				if (stream.Available() > 0) {
					gameAppliStateList_ = new Vector<GameAppliState>();
					
					int size = StreamUtil.ReadInt(stream);
					for (int i = 0; i < size; i++) {
						GameAppliState gastate = new GameAppliState();
						gastate.gid_  = StreamUtil.ReadInt(stream);
						gastate.flag_ = StreamUtil.ReadInt(stream);
						gameAppliStateList_.Add(gastate);
					}
				}
				stream.Close();
			}
			finally {
			}
		}
		
		/// <summary>
		/// Both loggers print only when Config.PRINT is true.
		/// </summary>
		internal void LogDebug(string msg)
		{
			if (Config.PRINT) {
				Log.Info("InstallManager: " + msg);
			}
		}
		
		internal void LogError(string msg)
		{
			if (Config.PRINT) {
				Log.Error("InstallManager error: " + msg);
			}
		}
		
		/// <summary>
		/// Stores the result; GetIbHelper clears it when it first creates the helper.
		/// </summary>
		public void SetIbResult(int result, string message)
		{
			ibResult_ = new IbResult(result, message);
		}

		/// <summary>
		/// Sets the pending item that Provisioning compares against and merges.
		/// </summary>
		public void SetIbBonus(BonusItem itm)
		{
			ibBonus_ = itm;
		}
		
		public string GetUserObjectId()
		{
			return system.form.LoginForm.GetUsrObjId();
		}
		
		/// <summary>
		/// For layout 0, returns true if no bonus was ever received (time 0) or once the next
		/// midnight after the last receipt has passed. For example, a receipt at 23:00 becomes
		/// eligible again from 00:00. Other layouts, and negative times, return false.
		/// </summary>
		public bool EnableTodayBonus()
		{
			if ((long)LAYOUT_ID == (long)InstallManager.LAYOUT_TYPE_ONEDAY_ONCE) {
				long lastReceivedTimeMillis = lastReceivedTimeMillis_;
				if (lastReceivedTimeMillis == 0l) {
					return true;
				}
				
				if (lastReceivedTimeMillis > 0l) {
					long nextDaySec = getNextDay0HourSec(lastReceivedTimeMillis);
					if (nextDaySec <= 0l) {
						return true;
					} else {
						return false;
					}
				}
			}
			
			// ボーナス
			return false;
		}
		
		/// <summary>
		/// Returns true only for layout 0 with no receive record for the item's gid; a null item
		/// returns false.
		/// </summary>
		public bool EnableBonusItemData(BonusItem item)
		{
			if (item == null) {
				return false;
			}
			if ((long)LAYOUT_ID == (long)InstallManager.LAYOUT_TYPE_ONEDAY_ONCE) {
				InstallDataInfo idi = SearchInstallDataInfo(item.GetInstallDataGid());
				if (idi == null) {
					return true;
				}
			}
			
			// ボーナス
			return false;
		}
		
		/// <summary>
		/// Despite the name, the result is in milliseconds: the time from ClockTime.GetTime() to
		/// the next midnight. It is positive while that midnight is still ahead.
		/// </summary>
		public long getNextDay0HourSec(long time)
		{
			long nextDayTimeMillis = getNextDay0Hour(time).GetTimeInMillis();
			return nextDayTimeMillis - ClockTime.GetTime();
		}
		
		public JCalendar getNextDay0Hour(long timeMillis)
		{
			JCalendar cal = JCalendar.GetInstance();
			cal.SetTime(new JDate(timeMillis));
			
			int year  = cal.Get(JCalendar.YEAR);
			int month = cal.Get(JCalendar.MONTH);
			int day = cal.Get(JCalendar.DATE);
			// The calendar is set to the following day at 0:00:00, built from the year, month and
			// date read above.
			cal.Set(year, month, day + 1, 0, 0, 0);
			
			return cal;
		}
	}
}
