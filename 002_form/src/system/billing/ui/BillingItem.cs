namespace system.billing.ui
{
	//========================================================================
	/// <summary>
	/// 課金アイテム.
	/// One row of the billing table: {id, flags, product id, name, price, type, note}. The flags
	/// text has one digit a flag, the first for FLAG.COIN. The product id is
	/// "type_value_case[_series]", e.g. "medal_700_case0" gives type "medal" and value 700, and
	/// "gldwpn_on_case0_00" is number 0 of the series "gldwpn_on_case0". A name "a|b|c" is
	/// shown as a + value + b.
	/// </summary>
	//------------------------------------------------------------------------
	public class BillingItem
	{
		public enum FLAG
		{
			COIN = 1,
			GAMEAPPLY = 2,
			NOTICE = 4,
			SUBSCRIPTION = 8,
		}

		public int id_;
		public bririlin.unity.util.SecureString productId_;
		public string price_;
		internal int flags_;
		internal string name_;
		internal int type_;
		internal UnityEngine.Purchasing.ProductType productType_;
		internal int state_;
		internal Receipt receipt_;

		public BillingItem(string[] row, string[] nonConsumables)
		{
			id_ = java.lang.JInteger.ParseInt(row[0]);
			for (int i = 0; i < row[1].Length; i++)
			{
				if (row[1][i] == '1')
				{
					flags_ |= 1 << i;
				}
			}
			productId_ = new bririlin.unity.util.SecureString(row[2]);
			name_ = row[3];
			price_ = row[4];
			type_ = java.lang.JInteger.ParseInt(row[5]);

			productType_ = UnityEngine.Purchasing.ProductType.Consumable;
			if (GetProvisionType().Equals(MyBilling.SUB_PRODUCT))
			{
				productType_ = UnityEngine.Purchasing.ProductType.Subscription;
			}
			else
			{
				foreach (string list in nonConsumables)
				{
					foreach (string type in bririlin.unity.util.StringUtil.Split(list, ","))
					{
						if (type.Equals(GetProvisionType()))
						{
							productType_ = UnityEngine.Purchasing.ProductType.NonConsumable;
						}
					}
				}
			}
		}

		public bool Check(int flag)
		{
			return (flags_ & flag) != 0;
		}

		public string GetProductId()
		{
			return productId_.Get();
		}

		public string GetProvisionType()
		{
			string[] tmp = bririlin.unity.util.StringUtil.Split(GetProductId(), "_");
			return tmp[0];
		}

		public string GetProvisionValueText()
		{
			string[] tmp = bririlin.unity.util.StringUtil.Split(GetProductId(), "_");
			return 1 < tmp.Length ? tmp[1] : string.Empty;
		}

		/// <summary>
		/// "on" is 1, "off" 0, a number itself, anything else 0.
		/// </summary>
		public int GetProvisionValue()
		{
			string text = GetProvisionValueText();
			if (text.Equals("on"))
			{
				return 1;
			}
			int value;
			return int.TryParse(text, out value) ? value : 0;
		}

		/// <summary>
		/// The price as the store shows it; empty for items not sold for money.
		/// </summary>
		public string GetPrice()
		{
			return price_;
		}

		public string GetName()
		{
			string[] parts = bririlin.unity.util.StringUtil.Split(name_, "|");
			if (parts.Length < 2)
			{
				return name_;
			}
			return parts[0] + GetProvisionValue() + parts[1];
		}

		public string GetSeriesName()
		{
			string id = GetProductId();
			return GetSeriesNumber() == -1 ? id : id.Substring(0, id.LastIndexOf('_'));
		}

		/// <summary>
		/// The number after the last "_" when the id has four parts; -1 otherwise.
		/// </summary>
		public int GetSeriesNumber()
		{
			string[] tmp = bririlin.unity.util.StringUtil.Split(GetProductId(), "_");
			int value;
			if (tmp.Length < 4 || !int.TryParse(tmp[tmp.Length - 1], out value))
			{
				return -1;
			}
			return value;
		}

		/// <summary>
		/// 1 while a purchase of a one-time product (ad off, subscription, wappen) is owned.
		/// </summary>
		public int GetState()
		{
			return state_;
		}

		/// <summary>
		/// The last purchase of this item the store reported, or null.
		/// </summary>
		public system.billing.util.Purchase GetPurchase()
		{
			return receipt_ == null ? null : receipt_.GetPurchase();
		}
	}
}
