/*
 * Holds one purchase record and writes it to or reads it from a stream. Serialize and Deserialize
 * use the same field order, so a new field must go at the same place in both, or saved records
 * will be misread. A new record starts unsent, with a single-space token and timestamp -1, which
 * GetTimeStamp treats as unset. IllegalPurchaseException carries no data of its own.
 */
using System;
using bririlin.unity.util;

using java.io;
using java.util;

namespace bririlin.unity.system.payment
{
	// 決済情報に対する【不正】
	public class IllegalPurchaseException : Exception
	{
		public IllegalPurchaseException() : base() {
		}
	}
	
	public class PaymentDataRecord : ISerializable {
		/**
		 * no変更不可
		 */
		internal string productId_; // 商品ID
		/**
		 * no変更不可
		 */
		internal string orderId_;     // 注文ID
		/**
		 * yes変更可
		 */
		internal string purchaseToken_; // 買い取りのトークン
		/**
		 * yes変更可
		 */
		internal long timestamp_;     // タイムスタンプ
		internal bool send_;          // サーバから承認受信フラグ
		/**
		 * no変更不可
		 */
		internal int amount_;
		/**
		 * no変更不可
		 */
		internal int actCode_;

		public const int ACT_NONE       = 0; 	// ゲーム不明な場合のコードです。
		public const int ACT_NORMAL_BUY = 1;
		public const int ACT_NORMAL_USE = 2;
		
		/// <summary>
		/// Gives an empty record for Deserialize to fill.
		/// </summary>
		public PaymentDataRecord() : this(string.Empty, string.Empty, 0, 0) {
		}
		
		public PaymentDataRecord(string productId,
								 string orderId,
								 int    amount,
								 int    actCode) {
			productId_    = productId;
			orderId_      = orderId;
			amount_       = amount;
			actCode_      = actCode;
			send_         = false;
			// These placeholders stay until SetPurchaseToken and SetTimeStamp are called.
			purchaseToken_ = " ";
			timestamp_     = -1;
		}
		
		public override string ToString () {
			return GetProductId() + "[" + timestamp_ + "]" + "\n" + GetOrderId();
		}
		
		public string GetProductId () {
			return productId_;
		}
		
		public string GetOrderId () {
			return orderId_;
		}
		
		public int GetAmount() {
			return amount_;
		}
		
		public int GetActionCode () {
			return actCode_;
		}
		
		public void SetTimeStamp (long time) {
			timestamp_ = time;
		}
		
		public void SetSendFlags (bool send) {
			send_ = send;
		}
		
		public void SetPurchaseToken (string token) {
			purchaseToken_ = token;
		}
		
		/// <summary>
		/// Formats timestamp_ in milliseconds as year-month-day hour:minute:second, zero-padding
		/// one-digit parts. dayling keeps only the date, and a time of zero or below gives an empty
		/// string.
		/// </summary>
		public string GetTimeStamp(bool dayling = false) {
			if (timestamp_ <= 0) {
				return string.Empty;
			}
			JCalendar calendar = JCalendar.GetInstance();
			calendar.SetTimeInMillis(timestamp_);
			string year = string.Empty + calendar.Get(JCalendar.YEAR);
			// One is added to the calendar's month, so a raw value of 2 prints as 03.
			string mouth = string.Empty + (calendar.Get(JCalendar.MONTH) + 1);
			string day = string.Empty + calendar.Get(JCalendar.DAY_OF_MONTH);
			string hour = string.Empty + calendar.Get(JCalendar.HOUR_OF_DAY);
			string minute = string.Empty + calendar.Get(JCalendar.MINUTE);
			string second = string.Empty + calendar.Get(JCalendar.SECOND);
			if (mouth.Length == 1) {
				// Adding the int 0 to a string concatenates, so "7" becomes "07".
				mouth = 0 + mouth;
			}
			if (day.Length == 1) {
				day = 0 + day;
			}
			if (hour.Length == 1) {
				hour = 0 + hour;
			}
			if (minute.Length == 1) {
				minute = 0 + minute;
			}
			if (second.Length == 1) {
				second = 0 + second;
			}
			if (dayling) {
				return year + "-" + mouth + "-" + day;
			}
			return year + "-" + mouth + "-" + day + " " + hour + ":" + minute + ":" + second;
		}
		
		/// <summary>
		/// The seven fields are written in a fixed order; Deserialize must read them back in
		/// exactly this order.
		/// </summary>
		public void  Serialize(OutputStream stream) {
			StreamUtil.WriteString(stream, productId_);
			StreamUtil.WriteString(stream, orderId_);
			StreamUtil.WriteString(stream, purchaseToken_);
			StreamUtil.WriteLong(stream, timestamp_);
			StreamUtil.WriteBoolean(stream, send_);
			StreamUtil.WriteInt(stream, amount_);
			StreamUtil.WriteInt(stream, actCode_);
		}
		
		public void  Deserialize(InputStream stream) {
			productId_  = StreamUtil.ReadString(stream);
			orderId_    = StreamUtil.ReadString(stream);
			purchaseToken_ = StreamUtil.ReadString(stream);
			timestamp_  = StreamUtil.ReadLong(stream);
			send_       = StreamUtil.ReadBoolean(stream);
			amount_     = StreamUtil.ReadInt(stream);
			actCode_    = StreamUtil.ReadInt(stream);
		}
	}
}
