namespace system.billing.util
{
	/// <summary>
	/// One purchase as the store reports it: the item type ("inapp" or "subs"), the receipt JSON
	/// and its signature, with the receipt's fields read out.
	/// </summary>
	public class Purchase
	{
		private string itemType_;
		private string orderId_;
		private string sku_;
		private long purchaseTime_;
		private string token_;
		private string originalJson_;
		private string signature_;

		public Purchase(string itemType, string jsonPurchaseInfo, string signature)
		{
			itemType_ = itemType;
			originalJson_ = jsonPurchaseInfo;
			signature_ = signature;
			orderId_ = Json.ReadJSon(jsonPurchaseInfo, "orderId");
			sku_ = Json.ReadJSon(jsonPurchaseInfo, "productId");
			long.TryParse(Json.ReadJSon(jsonPurchaseInfo, "purchaseTime"), out purchaseTime_);
			token_ = Json.ReadJSon(jsonPurchaseInfo, "token");
			if (token_ == null)
			{
				token_ = Json.ReadJSon(jsonPurchaseInfo, "purchaseToken");
			}
		}

		public string GetItemType() { return itemType_; }
		public string GetOrderId() { return orderId_; }
		public string GetSku() { return sku_; }
		public long GetPurchaseTime() { return purchaseTime_; }
		public string GetToken() { return token_; }
		public string GetOriginalJson() { return originalJson_; }
		public string GetSignature() { return signature_; }
	}
}
