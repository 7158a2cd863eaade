namespace system.billing.ui
{
	/// <summary>
	/// What the store sells.
	/// </summary>
	public class StoreBase
	{
		/// <summary>
		/// True for a product paid for as coins (a billing item with the COIN flag).
		/// </summary>
		public static bool IsPaymentProduct(string productId)
		{
			BillingManager mg = BillingManager.GetInstance();
			BillingItem item = mg == null ? null : mg.GetItem(productId);
			return item != null && item.Check((int)BillingItem.FLAG.COIN);
		}
	}
}
