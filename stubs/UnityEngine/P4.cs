// Stands in for Unity IAP (UnityEngine.Purchasing): products, their definitions and the store.
// The store answers unpaid: a purchase that is started stays pending and never completes by
// itself. Only a test's own call to StoreController.SetPaid marks it paid and gives it a receipt.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public partial class ProductDefinition
	{
		public string id;
		public string storeSpecificId;
		public ProductType type;

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	public partial class Product
	{
		public ProductDefinition definition;
		public string receipt;
		public string transactionID;

		public Product(ProductDefinition definition)
		{
			this.definition = definition;
		}

		public bool hasReceipt
		{
			get { return receipt != null; }
		}
	}

	/// <summary>
	/// The store of this machine. InitiatePurchase only records the request; the purchase stays
	/// unpaid. SetPaid is for tests only.
	/// </summary>
	public static partial class StoreController
	{
		private static readonly object lock_ = new object();
		private static readonly List<string> pending_ = new List<string>();
		private static readonly List<Product> paid_ = new List<Product>();
		private static readonly List<Product> owned_ = new List<Product>();
		private static int order_ = 0;

		public static void InitiatePurchase(string productId)
		{
			lock (lock_)
			{
				if (!pending_.Contains(productId)) pending_.Add(productId);
			}
		}

		public static bool IsPending(string productId)
		{
			lock (lock_) { return pending_.Contains(productId); }
		}

		/// <summary>Paid purchases the game has not confirmed yet.</summary>
		public static Product[] GetPaidProducts()
		{
			lock (lock_) { return paid_.ToArray(); }
		}

		/// <summary>The game has provisioned the purchase: it leaves the paid list.</summary>
		public static void ConfirmPendingPurchase(Product product)
		{
			lock (lock_)
			{
				paid_.Remove(product);
				if (product.definition.type != ProductType.Consumable && !owned_.Contains(product)) owned_.Add(product);
			}
		}

		/// <summary>Non-consumables bought earlier, for a restore.</summary>
		public static Product[] GetOwnedProducts()
		{
			lock (lock_) { return owned_.ToArray(); }
		}

		/// <summary>Test-only: the pending purchase of productId is paid and gets a receipt.</summary>
		public static Product SetPaid(string productId, ProductType type)
		{
			lock (lock_)
			{
				pending_.Remove(productId);
				order_++;
				long time = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				Product p = new Product(new ProductDefinition(productId, productId, type));
				p.transactionID = "order." + order_;
				p.receipt = "{\"orderId\":\"" + p.transactionID + "\",\"productId\":\"" + productId
					+ "\",\"purchaseTime\":" + time + ",\"purchaseToken\":\"token." + order_ + "\"}";
				paid_.Add(p);
				return p;
			}
		}

		/// <summary>Forgets every purchase (tests start from an empty store).</summary>
		public static void Clear()
		{
			lock (lock_)
			{
				pending_.Clear();
				paid_.Clear();
				owned_.Clear();
			}
		}
	}
}
