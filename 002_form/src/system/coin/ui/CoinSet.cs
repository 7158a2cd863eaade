/*
 * Holds one batch of coins, either the free set or a paid purchase, with its count, purchase time,
 * remaining days, order id and expiration flag. The constructor looks up the billing item through
 * BillingManager to copy its order id. It also reads the expiry length from
 * CoinManager.GetInstance(), so the manager singleton must exist before a CoinSet is built.
 */
namespace system.coin.ui
{
	using java.io;
	using bririlin.unity.system.payment;
	using bririlin.unity.util;
	using system.billing.ui;

	/// <summary>
	/// コインのセット管理クラス
	/// </summary>
	public class CoinSet : ISerializable
	{
		public SecureInt ItemId = 0;

		public SecureInt Num = 0;

		public SecureLong PurchaseTime = 0L;

		/// <summary>
		/// -1 means no countdown; UpdateExpiration lowers positive values and sets Expiration once
		/// they reach 0.
		/// </summary>
		public SecureLong RemainDays = 0L;

		/// <summary>
		/// Stays unset when the item or its purchase is not found.
		/// </summary>
		public SecureString OrderId;

		public bool Expiration;

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public CoinSet() : this(-1, 0, 0L)
		{
		}

		public CoinSet(int itemId, int num, long time)
		{
			ItemId = itemId;
			Num = num;
			PurchaseTime = time;
			RemainDays = -1L;
			Expiration = false;

			BillingItem item = BillingManager.GetInstance().GetItem(ItemId);

			if (item != null)
			{
				if (item.GetPurchase() != null)
				{
					OrderId = item.GetPurchase().GetOrderId();
				}
			}

			// 有料コイン
			int exp = CoinManager.GetInstance().GetExpireDays();
			// Only items that pass Check(1) get a countdown, and only when expiration is enabled.
			if (exp != -1 && item != null && item.Check(1))
			{
				RemainDays = exp;
			}
		}

		/// <summary>
		/// Write order must match Deserialize field for field.
		/// </summary>
		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, ItemId);
			StreamUtil.WriteInt(stream, Num);
			StreamUtil.WriteLong(stream, PurchaseTime);
			StreamUtil.WriteLong(stream, RemainDays);
			StreamUtil.WriteBoolean(stream, Expiration);
			StreamUtil.WriteString(stream, OrderId);
		}

		public void Deserialize(InputStream stream)
		{
			ItemId = StreamUtil.ReadInt(stream);
			Num = StreamUtil.ReadInt(stream);
			PurchaseTime = StreamUtil.ReadLong(stream);
			RemainDays = StreamUtil.ReadLong(stream);
			Expiration = StreamUtil.ReadBoolean(stream);
			OrderId = StreamUtil.ReadString(stream);
		}
	}
}
