/*
 * Keeps the player's coin balance as a list of coin sets, with a free set first and paid sets
 * after it, along with a log of balance changes and buffered payment records. AddCoin and UseCoin
 * change the sets and hand negative amounts to each other. Each change that goes through appends a
 * log entry and triggers an autosave. GetCoin and its siblings sum the sets that are not expired.
 * LoadGame and WriteGame carry the three lists through a game backup in one fixed order, and
 * LoadGame then rebuilds paid sets and refreshes expiration. The shared instance_ is assigned by
 * MyCoin.GetInstance, so GetInstance returns null until that has run, and CoinSet's constructor
 * depends on it.
 */
namespace system.coin.ui
{
	using bririlin.common.cfg;
	using bririlin.unity.system.payment;
	using bririlin.unity.util;
	using System;
	using System.Collections.Generic;
	using java.io;
	using java.lang;
	using java.util;
	using system.billing.ui;
	using static Assets.MonkeyScript.MonkeyGameLog;
	using main;

	public abstract class CoinManager
	{
		/// <summary>
		/// Index 0 is expected to be the free set (ItemId -1) that NewGame adds and RefrashPayCoin
		/// keeps first; GetFreeCoin and UseCoin read index 0 without a check, so the list must not
		/// be empty.
		/// </summary>
		protected List<CoinSet> conList_ = new List<CoinSet>();

		/// <summary>
		/// -1 means no cap; MyCoin sets it that way.
		/// </summary>
		public SecureInt COIN_MAX = 9999;

		/// <summary>
		/// -1 disables expiration both here in UpdateExpiration and in CoinSet's constructor.
		/// </summary>
		public SecureInt EXPIRE_DAYS = -1;

		/// <summary>
		/// -1 means the log is never trimmed.
		/// </summary>
		public SecureInt LOG_MAX = -1;

		/// <summary>
		/// Filled by UseCoin with consumption records for paid items and saved through WriteGame.
		/// </summary>
		List<PaymentDataRecord> paymentBuffer_ = new List<PaymentDataRecord>();

		List<CoinLogRecord> log_ = new List<CoinLogRecord>();

		protected static CoinManager instance_ = null;

		internal CoinManager()
		{
		}

		public static CoinManager GetInstance()
		{
			return instance_;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
		}

		/// <summary>
		/// 復元
		/// </summary>
		/// <param name="data"></param>
		public void Load(byte[] data)
		{
		}

		/// <summary>
		/// 内部データーの保存
		/// </summary>
		/// <returns></returns>
		public byte[] Write()
		{
			ByteArrayOutputStream stream = null;
			try
			{
				stream = new ByteArrayOutputStream();
				return stream.ToByteArray();
			}
			finally
			{
				if (stream != null) stream.Close();
				stream = null;
			}
		}

		/// <summary>
		/// 新規ゲーム
		/// </summary>
		public void NewGame(bool take)
		{
			conList_.Clear();

			// 無料コインをデフォルトで持つ
			conList_.Add(new CoinSet());

			paymentBuffer_.Clear();

			log_.Clear();
		}

		/// <summary>
		/// ｹﾞｰﾑﾊﾞｯｸｱｯﾌﾟからの復元
		/// </summary>
		public void LoadGame(byte[] data)
		{
			// Null or empty backup data starts a fresh state instead of parsing.
			if (data == null || data.Length <= 0)
			{
				NewGame(false);
			}
			else
			{
				ByteArrayInputStream stream = null;
				try
				{
					stream = new ByteArrayInputStream(data);
					// Reads past the leading int that WriteGame writes as 0.
					int ver = StreamUtil.ReadInt(stream);
					// The three arrays must be read in the order WriteGame writes them, each with
					// the same width argument 4.
					conList_ = new List<CoinSet>((CoinSet[])StreamUtil.ReadArray<CoinSet[]>(stream, 4));
					paymentBuffer_ = new List<PaymentDataRecord>((PaymentDataRecord[])StreamUtil.ReadArray<PaymentDataRecord[]>(stream, 4));
					log_ = new List<CoinLogRecord>((CoinLogRecord[])StreamUtil.ReadArray<CoinLogRecord[]>(stream, 4));
					// The paid sets just loaded are replaced by sets rebuilt from the current
					// payment data.
					RefrashPayCoin();
				}
				catch (System.Exception ex)
				{
					if(Config.DEBUG) Log.Info(ex);

					// In debug builds a corrupt backup falls back to a new game; in other builds
					// the exception propagates to the caller.
					if (Config.DEBUG)
					{
						NewGame(false);
					}
					else
					{
						throw ex;
					}
				}
				finally
				{
					if (stream != null) stream.Close();
					stream = null;
				}
			}

			// Runs after both branches, so restored and fresh sets both get their remaining days
			// updated.
			UpdateExpiration();
		}

		/// <summary>
		/// Rebuilds conList_ by keeping the first free set (ItemId -1) found, then adding one paid
		/// set for each PlayerPayDataValue.coinData entry whose goodsID matches a billing item's
		/// productId_, using that item's id, the goods count and the pay time. Entries with no
		/// matching item are dropped, and the old paid sets, with their counts and expiration, are
		/// discarded.
		/// </summary>
		public void RefrashPayCoin()
		{
			List<CoinSet> back = new List<CoinSet>();

			foreach (CoinSet set in conList_)
			{
				if (set.ItemId == -1)
				{
					back.Add(set);
					break;
				}
			}


			BillingManager mg = BillingManager.GetInstance();

			Vector values = mg.GetItemListAll();

			foreach (PlayerPayGoods d in PlayerPayDataValue.coinData)
			{

				for (int i = 0; i < values.Size(); i++)
				{

					BillingItem item = (BillingItem)values.ElementAt(i);

					if (d.goodsID.Equals((string)item.productId_))
					{
						back.Add(new CoinSet((int)item.id_, d.goodsNum, (long)d.payTime));
						break;
					}
				}

			}

			conList_ = back;
		}

		/// <summary>
		/// ｹﾞｰﾑﾊﾞｯｸｱｯﾌﾟへの保存
		/// </summary>
		public byte[] WriteGame()
		{
			ByteArrayOutputStream stream = null;
			try
			{
				stream = new ByteArrayOutputStream();
				StreamUtil.WriteInt(stream, 0);
				StreamUtil.WriteArray(stream, conList_.ToArray(), 4);
				StreamUtil.WriteArray(stream, paymentBuffer_.ToArray(), 4);
				StreamUtil.WriteArray(stream, log_.ToArray(), 4);
				return stream.ToByteArray();
			}
			finally
			{
				if (stream != null) stream.Close();
				stream = null;
			}
		}

		public void AddCoin(int num, BillingItem item = null)
		{
			// Logs under type 0, which is MyCoin.LOGTYPE_ETC.
			AddCoin(num, item, 0);
		}

		public void AddCoin(int num, int logType, params int[] logParams)
		{
			// Without an item, the coins go to the free set.
			AddCoin(num, null, logType, logParams);
		}

		public void AddCoin(int num, BillingItem item, int logType, params int[] logParams)
		{
			if (num == 0) return;

			if (num < 0)
			{
				UseCoin(-num, logType, logParams);
				return;
			}

			// The balance before the change is kept for the log entry.
			int coin_before = GetCoin();

			if (item == null)
			{
				int n = num;

				// Example with COIN_MAX 9999: a balance of 9990 and num 20 give over 9, so only 9
				// are added. The cap compares against the whole balance, paid coins included, and
				// a balance already above the cap adds 0.
				if (COIN_MAX != -1)
				{
					//　コインのかんすと
					int over = COIN_MAX - GetCoin();

					if (over < 0)
					{
						over = 0;
					}

					if (over < n)
					{
						n = over;
					}
				}

				CoinSet con = conList_[0];
				con.Num += n;

			}
			else
			{
				// A purchased batch becomes a new paid set holding the full num, without the cap,
				// stamped with the current ClockTime.
				conList_.Add(new CoinSet(item.id_, num, ClockTime.GetTime()));
			}

			// A logType of -1 skips logging.
			if (logType != -1)
			{
				AddLog(logType, coin_before, GetCoin(), logParams);
			}

			AppData.GetInstance().AutoSave();
		}

		public void UseCoin(int num, int logType = MyCoin.LOGTYPE_ETC, params int[] logParams)
		{
			if (num == 0) return;

			if (num < 0)
			{
				AddCoin(-num, logType, logParams);
				return;
			}

			//　コイン枚数取得
			int coin_before = GetCoin();

			// An amount larger than the balance returns quietly, with no change, log entry or
			// save.
			if (num > coin_before)
			{
				return;
			}

			int freeNum = conList_[0].Num;

			CoinSet free = conList_[0];
			// Only the free set's Num is lowered here. The paid sets are scanned below solely to
			// decide which one gets a payment record.
			free.Num -= num;

			int n = 0;

			// n starts from the free count before the deduction. Paid sets that are expired and
			// still hold coins are skipped, and at the first point where n is positive, one record
			// for the full num is buffered for that set's item if it passes Check(1). The loop
			// then stops.
			n += freeNum;

			for (int i = 1; i < conList_.Count; i++)
			{
				CoinSet con = conList_[i];

				CoinSet tmp = con;

				if (con.Expiration && con.Num > 0)
				{
					continue;
				}

				n += con.Num;

				if (n > 0)
				{

					int use = num;

					BillingItem cur = BillingManager.GetInstance().GetItem(tmp.ItemId);

					if (cur != null)
					{
						if (cur.Check(1))
						{
							PaymentDataRecord record = new PaymentDataRecord(cur.productId_,

							tmp.OrderId, use, 2);

							long time = ClockTime.GetTime();
							// A ClockTime of -1 falls back to the system clock for the record's
							// timestamp.
							if (time == -1L)
							{
								time = JSystem.CurrentTimeMillis();
							}

							record.SetTimeStamp(time);

							record.SetPurchaseToken("ex");

							record.SetSendFlags(true);

							paymentBuffer_.Add(record);
						}
					}

					break;
				}
			}
			if (logType != -1)
			{
				AddLog(logType, coin_before, GetCoin(), logParams);
			}

			AppData.GetInstance().AutoSave();
		}

		/// <summary>
		/// コイン処理無しのログ出力
		/// </summary>
		public void AddLogNoCoin(int logType, params int[] logParams)
		{
			// Records an event with before and after both equal to the current balance.
			int coin_n = GetCoin();
			AddLog(logType, coin_n, coin_n, logParams);
		}

		/// <summary>
		/// ログ出力
		/// </summary>
		private void AddLog(int type, int before, int after, params int[] param)
		{

			CoinLogRecord log = new CoinLogRecord();
			log.Type = type;
			log.Before = before;
			log.After = after;
			// A params array is empty rather than null when no extras are passed, so the else
			// branch only runs for an explicit null, and then Time stays 0.
			if (param != null)
			{
				log.Params = new SecureInt[param.Length];
				for (int i = 0; i < log.Params.Length; i++)
				{
					log.Params[i] = param[i];
				}
				log.Time = ClockTime.GetTime();
			}
			else
			{
				log.Params = null;
			}

			log_.Add(log);

			//　ログ上限制限
			while (LOG_MAX != -1 && log_.Count > 0 && LOG_MAX <= log_.Count)
			{
				log_.RemoveAt(0);
			}
		}

		// 利用可能なコイン数
		public int GetCoin()
		{
			// The total includes the free set and every paid set not marked expired.
			int ret = 0;
			for (int i = 0; i < conList_.Count; i++)
			{
				CoinSet con = conList_[i];

				if (con.Expiration == false)
				{
					ret += con.Num;
				}
			}
			return ret;
		}

		// 利用可能な無料コイン数
		public int GetFreeCoin()
		{
			// Returns index 0's count regardless of its expiration flag.
			return conList_[0].Num;
		}

		// 利用可能な有料コイン数
		public int GetPayCoin()
		{
			// Starts at index 1 to leave out the free set.
			int ret = 0;
			for (int i = 1; i < conList_.Count; i++)
			{
				CoinSet con = conList_[i];

				if (con.Expiration == false)
				{
					ret += con.Num;
				}
			}
			return ret;
		}

		/// <summary>
		/// 有効期限の更新
		/// </summary>
		public void UpdateExpiration()
		{
			if (EXPIRE_DAYS == -1) return;

			long time_n = ClockTime.GetTime();

			for (int i = 0; i < conList_.Count; i++)
			{
				CoinSet con = conList_[i];

				if (con.Expiration) continue;

				if (con.Num <= 0) continue;

				// Skips sets with RemainDays -1, which have no countdown, and sets already at 0.
				if (con.RemainDays <= 0) continue;

				JTimeZone timeZone = JTimeZone.GetDefault();
				JCalendar calendar = JCalendar.GetInstance(timeZone);
				calendar.SetTime(new JDate(con.PurchaseTime));
				calendar.Set(JCalendar.HOUR_OF_DAY, 0);
				calendar.Set(JCalendar.MINUTE, 0);
				calendar.Set(JCalendar.SECOND, 0);
				calendar.Set(JCalendar.MILLISECOND, 0);
				long purchase_n = calendar.GetTimeInMillis();

				calendar.SetTime(new JDate(ClockTime.GetTime()));
				calendar.Set(JCalendar.HOUR_OF_DAY, 0);
				calendar.Set(JCalendar.MINUTE, 0);
				calendar.Set(JCalendar.SECOND, 0);
				calendar.Set(JCalendar.MILLISECOND, 0);
				long now_n = calendar.GetTimeInMillis();

				// 購入してからの日数を取得
				long days_used = (now_n - purchase_n) / (1000L * 60L * 60L * 24L);

				con.RemainDays = EXPIRE_DAYS - days_used;

				// A clock earlier than the purchase day makes days_used negative, so the result is
				// clamped to EXPIRE_DAYS.
				if (con.RemainDays > EXPIRE_DAYS) con.RemainDays = EXPIRE_DAYS;

				if (con.RemainDays <= 0)
				{
					con.RemainDays = 0;
					con.Expiration = true;
				}
			}
		}

		internal void SendPaymentRecord(bool async = true)
		{
		}

		//////////////////////////////
		// デバッグ用コマンド
		//////////////////////////////

		/// <summary>
		/// コインの最大値を取得
		/// </summary>
		public int GetCoinMax()
		{
			return COIN_MAX;
		}

		public int GetExpireDays()
		{
			return EXPIRE_DAYS;
		}

		public List<CoinSet> GetCoinList()
		{
			// Returns the live list, so caller changes alter the manager's state.
			return conList_;
		}

		public List<CoinLogRecord> GetLog()
		{
			return log_;
		}
	}
}
