/*
 * Keeps the history of one purchase: its product and order IDs, the current state (NONE, PURCHASE,
 * CONSUME or PROVISION) and a timestamp in seconds for each of the three states other than NONE.
 * ChangeState moves the record between states, stamps the time and sets send_ whenever a stamp
 * changes. GetTimeStamp and GetTimeStampNengappi format those stamps for display. Serialize and
 * Deserialize write and read the fields in one fixed binary order, so the two must always change
 * together.
 */
namespace system.billing.ui
{
	using Debug = UnityEngine.Debug;
	using StreamUtil = bririlin.unity.util.StreamUtil;
	using ClockTime = bririlin.unity.util.ClockTime;
	using Purchase = system.billing.util.Purchase;
	using JCalendar = java.util.JCalendar;

	using OutputStream = java.io.OutputStream;
	using InputStream = java.io.InputStream;
	using IllegalArgumentException = java.lang.IllegalArgumentException;
	using StringBuilder = System.Text.StringBuilder;

	public class PurchaseRecord
	{
		/// <summary>
		/// 決済状態：無し
		/// </summary>
		public const int NONE = -1;

		/// <summary>
		/// 決済状態：決済
		/// </summary>
		public const int PURCHASE = 0;
		/// <summary>
		/// 決済状態：決済取り消し
		/// </summary>
		public const int CONSUME = 1;
		/// <summary>
		/// 決済状態：アイテム支給
		/// </summary>
		public const int PROVISION = 2;

		/// <summary>
		/// 購入したアイテムのＩＤ
		/// </summary>
		internal string productId_;
		/// <summary>
		/// 注文番号
		/// </summary>
		internal string orderId_;
		/// <summary>
		/// 決済状態ごとのタイムスタンプ（決済・決済取り消し、アイテム支給の３つのステータスがある）
		/// </summary>
		internal int[] timestamp_;
		/// <summary>
		/// 決済状態
		/// </summary>
		internal int state_;
		/// <summary>
		/// サーバ送信有無
		/// </summary>
		internal bool send_;



		/// <summary>
		/// Builds a record with empty IDs, otherwise set up the same way as the two-argument
		/// constructor.
		/// </summary>
		public PurchaseRecord() : this(string.Empty, string.Empty)
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="productId">プロダクト（アイテム）のＩＤ</param>
		/// <param name="orderId">注文番号</param>
		public PurchaseRecord(string productId, string orderId)
		{
			productId_ = productId;
			orderId_ = orderId;
			// The array is indexed by PURCHASE, CONSUME and PROVISION (0 to 2), and -1 marks a
			// state that was never reached.
			timestamp_ = new int[3];
			for (int i = 0; i < timestamp_.Length; i++)
			{
				timestamp_[i] = -1;
			}
			// The record starts as NONE, so the first ChangeState to a real state gets past the
			// early return.
			state_ = -1;
			send_ = false;
		}

		public override string ToString()
		{
			// Shows the product ID, the numeric state and the three formatted stamps, with the
			// order ID on a second line; an unset stamp shows as an empty bracket.
			return GetProductId() + " (" + GetState() + ") [" + GetTimeStamp(0) + "][" + GetTimeStamp(1) + "][" + GetTimeStamp(2) + "]\n" + GetOrderId();
		}

		/// <summary>
		/// プロダクト（アイテム）のＩＤの取得
		/// </summary>
		/// <returns>プロダクト（アイテム）のＩＤ</returns>
		public string GetProductId()
		{
			return productId_;
		}

		/// <summary>
		/// 注文番号の取得
		/// </summary>
		/// <returns>注文番号</returns>
		public string GetOrderId()
		{
			return orderId_;
		}

		/// <summary>
		/// 指定した決済状態の時間の取得
		/// </summary>
		/// <param name="state">決済状態</param>
		/// <returns>時間</returns>
		public string GetTimeStamp(int state)
		{
			// state indexes timestamp_ directly, so it must be 0, 1 or 2; NONE (-1) would be out
			// of range. A value of zero or below means the state was never stamped and gives an
			// empty string.
			if (timestamp_[state] <= 0)
			{
				return string.Empty;
			}

			JCalendar calendar = JCalendar.GetInstance();
			// The stored value is in seconds, and multiplying it by 1000 as a long gives the
			// milliseconds JCalendar expects, e.g. 1700000000 becomes 1700000000000.
			calendar.SetTimeInMillis(((long) timestamp_[state]) * 1000L);
			string yearText = java.lang.JString.ValueOf(calendar.Get(JCalendar.YEAR));
			string monthText = java.lang.JString.ValueOf(calendar.Get(JCalendar.MONTH) + 1); //月に+1をしないとずれる
			string dayText = java.lang.JString.ValueOf(calendar.Get(JCalendar.DATE));
			string hourText = java.lang.JString.ValueOf(calendar.Get(JCalendar.HOUR_OF_DAY));
			string minitesText = java.lang.JString.ValueOf(calendar.Get(JCalendar.MINUTE));
			string secondText = java.lang.JString.ValueOf(calendar.Get(JCalendar.SECOND));
			//桁合わせ
			if (java.lang.StringEx.Length(monthText) == 1)
			{
				// Single digits get a leading zero, e.g. month 7 becomes "07", so the result has
				// the shape yyyy-MM-dd HH:mm:ss.
				monthText = "0" + monthText;
			}
			if (java.lang.StringEx.Length(dayText) == 1)
			{
				dayText = "0" + dayText;
			}
			if (java.lang.StringEx.Length(hourText) == 1)
			{
				hourText = "0" + hourText;
			}
			if (java.lang.StringEx.Length(minitesText) == 1)
			{
				minitesText = "0" + minitesText;
			}
			if (java.lang.StringEx.Length(secondText) == 1)
			{
				secondText = "0" + secondText;
			}

			return (yearText + "-" + monthText + "-" + dayText + " " + hourText + ":" + minitesText + ":" + secondText);
		}

		//ねんがっぴ用(年-月-日のみ)
		public string GetTimeStampNengappi(int state)
		{
			if (timestamp_[state] <= 0)
			{
				return string.Empty;
			}

			JCalendar calendar = JCalendar.GetInstance();
			calendar.SetTimeInMillis(((long) timestamp_[state]) * 1000L);
			string yearText = java.lang.JString.ValueOf(calendar.Get(JCalendar.YEAR));
			string monthText = java.lang.JString.ValueOf(calendar.Get(JCalendar.MONTH) + 1); //月に+1をしないとずれる
			string dayText = java.lang.JString.ValueOf(calendar.Get(JCalendar.DATE));
			string hourText = java.lang.JString.ValueOf(calendar.Get(JCalendar.HOUR_OF_DAY));
			string minitesText = java.lang.JString.ValueOf(calendar.Get(JCalendar.MINUTE));
			string secondText = java.lang.JString.ValueOf(calendar.Get(JCalendar.SECOND));
			//桁合わせ
			if (java.lang.StringEx.Length(monthText) == 1)
			{
				monthText = "0" + monthText;
			}
			if (java.lang.StringEx.Length(dayText) == 1)
			{
				dayText = "0" + dayText;
			}
			if (java.lang.StringEx.Length(hourText) == 1)
			{
				hourText = "0" + hourText;
			}
			if (java.lang.StringEx.Length(minitesText) == 1)
			{
				minitesText = "0" + minitesText;
			}
			if (java.lang.StringEx.Length(secondText) == 1)
			{
				secondText = "0" + secondText;
			}

			// Only year, month and day are returned; the time fields are formatted the same way as
			// in GetTimeStamp and then dropped.
			return (yearText + "-" + monthText + "-" + dayText);
		}

		public int GetState()
		{
			return state_;
		}

		/// <summary>
		/// 決済状態の変更
		/// </summary>
		/// <param name="state">決済情報</param>
		/// <param name="purchase">購入アイテム情報</param>
		public void ChangeState(int state, Purchase purchase)
		{
			// Re-entering the current state does nothing, so that state's existing timestamp is
			// kept and send_ is not raised.
			if (state_ == state)
			{
				return;
			}

			long cur = ClockTime.GetTime();
			// For PURCHASE with a Purchase given, the store's purchase time is used; every other
			// case uses the current ClockTime.
			if (state == PURCHASE && purchase != null)
			{
				cur = purchase.GetPurchaseTime();
			}
			// Milliseconds are cut to whole seconds to fit the int array, e.g. 1700000000999 ms
			// gives 1700000000.
			int time = (int)(cur / 1000L);

			//決済状態
			state_ = state;

			// send_ is raised only when the stored second actually changes, and ChangeState never
			// lowers it.
			if (time != timestamp_[state])
			{
				send_ = true;
				timestamp_[state] = time;
			}
		}

		/// <summary>
		/// The layout is two strings, three ints, one byte for the state and one boolean, and
		/// Deserialize reads them in the same order.
		/// </summary>
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteString(os, productId_);
			StreamUtil.WriteString(os, orderId_);
			for (int i = 0; i < timestamp_.Length; i++)
			{
				StreamUtil.WriteInt(os, timestamp_[i]);
			}
			// The byte cast keeps only the low eight bits of state_, so -1 (NONE) is written as
			// 255.
			StreamUtil.WriteByte(os, (byte)state_);
			StreamUtil.WriteBoolean(os, send_);
		}

		public void Deserialize(InputStream stream)
		{
			productId_ = StreamUtil.ReadString(stream);
			orderId_ = StreamUtil.ReadString(stream);
			// Reads exactly three ints, because the constructor already sized timestamp_ to 3.
			for (int i = 0; i < timestamp_.Length; i++)
			{
				timestamp_[i] = StreamUtil.ReadInt(stream);
			}
			state_ = StreamUtil.ReadByte(stream);
			send_ = StreamUtil.ReadBoolean(stream);
		}

		public override int GetHashCode()
		{
			// The hash comes from object identity, not from the IDs or stamps.
			return base.GetHashCode();
		}
	}
}
