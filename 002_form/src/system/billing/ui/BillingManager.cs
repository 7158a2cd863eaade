using System.Collections.Generic;

namespace system.billing.ui
{
	using StreamUtil = bririlin.unity.util.StreamUtil;
	using Product = UnityEngine.Purchasing.Product;
	using StoreController = UnityEngine.Purchasing.StoreController;

	//========================================================================
	/// <summary>
	/// 課金管理.
	/// The billing items, the store's purchases and what the game does with them. A purchase is
	/// asked of the store (LaunchPurchaseFlow) and stays there unpaid until the store reports it
	/// paid; RegistApplyTask then keeps its receipt and purchase record and queues an apply task,
	/// which UpdateApplyTask hands to ExecuteApplyTask when the game can take it. Provisioning
	/// gives the item once, marks the receipt consumed and confirms the purchase to the store.
	/// </summary>
	//------------------------------------------------------------------------
	public abstract class BillingManager
	{
		protected static BillingManager instance_;

		protected bririlin.unity.util.SecureString BASE64_PUBLIC_KEY;

		private BillingItem[] items_ = new BillingItem[0];
		private readonly List<BillingItem> itemList_ = new List<BillingItem>();
		private string[] products_ = new string[0];
		private bool initialized_;

		private readonly List<Receipt> receipts_ = new List<Receipt>();
		private readonly List<PurchaseRecord> records_ = new List<PurchaseRecord>();
		private readonly List<ApplyTask> tasks_ = new List<ApplyTask>();
		private readonly Dictionary<Receipt, Product> products4receipt_ = new Dictionary<Receipt, Product>();
		private readonly object lock_ = new object();

		public static BillingManager GetInstance()
		{
			return instance_;
		}

		// ------------------------------------------------------------------
		/// <summary>
		/// Builds the items from the table. products lists the product types sold here;
		/// nonConsumables the types bought once.
		/// </summary>
		protected void Init(string[][] table, string products, string[] nonConsumables)
		{
			products_ = bririlin.unity.util.StringUtil.Split(products, ",");
			itemList_.Clear();
			int max = -1;
			foreach (string[] row in table)
			{
				BillingItem item = new BillingItem(row, nonConsumables);
				itemList_.Add(item);
				max = System.Math.Max(max, item.id_);
			}
			// Indexed by id; a later row with the same id takes the place of the earlier one.
			items_ = new BillingItem[max + 1];
			foreach (BillingItem item in itemList_)
			{
				items_[item.id_] = item;
			}
		}

		public bool IsInitialized()
		{
			return initialized_;
		}

		public BillingItem[] GetItems()
		{
			return items_;
		}

		public BillingItem GetItem(int id)
		{
			return (0 <= id && id < items_.Length) ? items_[id] : null;
		}

		public BillingItem GetItem(string productId)
		{
			foreach (BillingItem item in items_)
			{
				if (item != null && item.GetProductId().Equals(productId))
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Every row of the table, also those whose id a later row took.
		/// </summary>
		public java.util.Vector GetItemListAll()
		{
			java.util.Vector v = new java.util.Vector();
			foreach (BillingItem item in itemList_)
			{
				v.AddElement(item);
			}
			return v;
		}

		/// <summary>
		/// The items on sale: priced, of a product type sold here.
		/// </summary>
		public BillingItem[] GetSales()
		{
			List<BillingItem> list = new List<BillingItem>();
			foreach (BillingItem item in items_)
			{
				if (item != null && item.price_.Length > 0 && System.Array.IndexOf(products_, item.GetProvisionType()) != -1)
				{
					list.Add(item);
				}
			}
			return list.ToArray();
		}

		// ------------------------------------------------------------------ store
		/// <summary>
		/// Reads the owned one-time products from the store; billing is ready after this.
		/// </summary>
		public void UpdateBillingItems(bool connect)
		{
			foreach (Product p in StoreController.GetOwnedProducts())
			{
				BillingItem item = GetItem(p.definition.storeSpecificId);
				if (item != null)
				{
					item.state_ = 1;
				}
			}
			initialized_ = true;
		}

		/// <summary>
		/// Asks the store for the purchase. The purchase is paid only when the store says so.
		/// </summary>
		public void LaunchPurchaseFlow(BillingItem item)
		{
			if (item == null)
			{
				return;
			}
			StoreController.InitiatePurchase(item.GetProductId());
		}

		/// <summary>
		/// Restores the one-time products bought before; false with a message when there are none.
		/// </summary>
		public bool CallRestoreFlow(out string message)
		{
			int count = 0;
			foreach (Product p in StoreController.GetOwnedProducts())
			{
				BillingItem item = GetItem(p.definition.storeSpecificId);
				if (item != null)
				{
					item.state_ = 1;
					count++;
				}
			}
			message = count == 0 ? system.BririlinText.LT("復元できる購入はありません") : null;
			return count > 0;
		}

		/// <summary>
		/// True while the store holds a paid purchase that has no apply task yet.
		/// </summary>
		public bool CheckNextConsume()
		{
			foreach (Product p in StoreController.GetPaidProducts())
			{
				if (FindReceipt(p) == null)
				{
					return true;
				}
			}
			return false;
		}

		private Receipt FindReceipt(Product p)
		{
			lock (lock_)
			{
				foreach (KeyValuePair<Receipt, Product> kv in products4receipt_)
				{
					if (kv.Value == p)
					{
						return kv.Key;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps the receipt and record of every newly paid purchase and queues its apply task.
		/// </summary>
		public void RegistApplyTask(bool connect)
		{
			foreach (Product p in StoreController.GetPaidProducts())
			{
				if (FindReceipt(p) != null)
				{
					continue;
				}
				BillingItem item = GetItem(p.definition.storeSpecificId);
				system.billing.util.Purchase purchase = new system.billing.util.Purchase(Receipt.GetItemType(p), p.receipt, null);
				Receipt receipt = new Receipt(purchase, p.receipt);
				PurchaseRecord record = new PurchaseRecord(purchase.GetSku(), purchase.GetOrderId());
				record.ChangeState(PurchaseRecord.PURCHASE, purchase);
				lock (lock_)
				{
					receipts_.Add(receipt);
					products4receipt_[receipt] = p;
					records_.Add(record);
					if (item != null)
					{
						item.receipt_ = receipt;
						tasks_.Add(new ApplyTask(item, ApplyTask.TYPE_PROVISION, item.Check((int)BillingItem.FLAG.NOTICE)));
					}
				}
			}
		}

		/// <summary>
		/// Hands each waiting task to ExecuteApplyTask, those that need the game only while it is
		/// being played.
		/// </summary>
		public void UpdateApplyTask(bool connect)
		{
			ApplyTask[] tasks;
			lock (lock_)
			{
				tasks = tasks_.ToArray();
			}
			foreach (ApplyTask task in tasks)
			{
				if (task.lock_ || !task.Enable())
				{
					continue;
				}
				if (task.IsGameApply() && !CheckPlayingGame())
				{
					continue;
				}
				task.lock_ = true;
				if (!ExecuteApplyTask(task))
				{
					task.lock_ = false;
				}
			}
		}

		/// <summary>
		/// Queues a task (a gift: "productId[,name]", "@script" or "charaId\ttext"); with execute it
		/// is handed on at once when the game can take it.
		/// </summary>
		public void AddApplyTask(ApplyTask task, bool execute)
		{
			lock (lock_)
			{
				tasks_.Add(task);
			}
			if (execute)
			{
				UpdateApplyTask(true);
			}
		}

		public abstract bool ExecuteApplyTask(ApplyTask task);

		/// <summary>
		/// True when the game is in a state to take items.
		/// </summary>
		public virtual bool CheckPlayingGame()
		{
			bririlin.unity.system.BririlinBase b = bririlin.unity.system.BririlinBase.GetInstance();
			return b != null && b.IsGamePlaying() && main.AppData.GetInstance().save_ != null;
		}

		/// <summary>
		/// Gives the task's item: coins for a coin item, ownership for a one-time product; the
		/// receipt is consumed, the record marked provided and the store told. The task is done.
		/// </summary>
		public virtual void Provisioning(ApplyTask task)
		{
			lock (lock_)
			{
				if (!tasks_.Remove(task))
				{
					return;
				}
			}
			// A gift of a product gives what the product's item gives.
			BillingItem coinItem = task.item_ != null ? task.item_ : GetItem(bririlin.unity.util.SecureString.ToString(task.productId_));
			if (coinItem != null && coinItem.Check((int)BillingItem.FLAG.COIN))
			{
				system.coin.ui.CoinManager.GetInstance().AddCoin(task.provisionValueI_.Get(), coinItem, system.coin.MyCoin.LOGTYPE_SHOP);
			}
			BillingItem item = task.item_;
			if (item != null)
			{
				if (item.productType_ != UnityEngine.Purchasing.ProductType.Consumable)
				{
					item.state_ = 1;
				}
				Finish(item, PurchaseRecord.PROVISION);
			}
			Save();
		}

		/// <summary>
		/// Takes the task back without giving anything; the record is marked cancelled.
		/// </summary>
		public virtual void Cancel(ApplyTask task)
		{
			lock (lock_)
			{
				if (!tasks_.Remove(task))
				{
					return;
				}
			}
			if (task.item_ != null)
			{
				task.item_.state_ = 0;
				Finish(task.item_, PurchaseRecord.CONSUME);
			}
			Save();
		}

		private void Finish(BillingItem item, int state)
		{
			lock (lock_)
			{
				Receipt receipt = item.receipt_;
				if (receipt == null)
				{
					return;
				}
				receipt.Consume();
				foreach (PurchaseRecord record in records_)
				{
					if (record.GetOrderId() == receipt.GetOrderId())
					{
						record.ChangeState(state, receipt.GetPurchase());
					}
				}
				Product p;
				if (products4receipt_.TryGetValue(receipt, out p))
				{
					StoreController.ConfirmPendingPurchase(p);
				}
			}
		}

		private static void Save()
		{
			bririlin.unity.system.BririlinBase b = bririlin.unity.system.BririlinBase.GetInstance();
			if (b != null)
			{
				try
				{
					b.Save();
				}
				catch (System.Exception e)
				{
					if (bririlin.common.cfg.Config.PRINT) bririlin.unity.util.Log.Info(e);
				}
			}
		}

		// ------------------------------------------------------------------ purchase log
		public PurchaseRecord[] GetPurchaseLog()
		{
			lock (lock_)
			{
				return records_.ToArray();
			}
		}

		public void ClearPurchaseLog()
		{
			lock (lock_)
			{
				records_.Clear();
			}
		}

		/// <summary>
		/// Sends the records not sent yet to the server. A record counts as sent from the moment it
		/// goes (the service calls this again after every request, this one's too); one that fails
		/// stays to be sent.
		/// </summary>
		public void ConnectRegistMarketPurchase()
		{
			PurchaseRecord[] records = GetPurchaseLog();
			foreach (PurchaseRecord record in records)
			{
				if (!record.send_)
				{
					continue;
				}
				record.send_ = false;
				try
				{
					bririlin.unity.system.BririlinBase.Connect("market_purchase.php"
						+ bririlin.unity.system.BririlinBase.MakeQuery("product", record.GetProductId())
						+ bririlin.unity.system.BririlinBase.MakeQuery("order", record.GetOrderId())
						+ bririlin.unity.system.BririlinBase.MakeQuery("state", record.GetState()));
				}
				catch
				{
					record.send_ = true;
					throw;
				}
			}
		}

		// ------------------------------------------------------------------ payments reported by the game server
		/// <summary>
		/// The game server reports num coins paid for goodsId.
		/// </summary>
		public void NetPayMedal(string goodsId, int num)
		{
			BillingItem item = GetItem(goodsId);
			system.coin.ui.CoinManager.GetInstance().AddCoin(num, item, system.coin.MyCoin.LOGTYPE_SHOP);
		}

		/// <summary>
		/// The game server sent the paid coins again: they replace the paid coin sets.
		/// </summary>
		public void NetFlashPayMedal()
		{
			system.coin.ui.CoinManager.GetInstance().RefrashPayCoin();
			main.AppData.GetInstance().AutoSave();
		}

		/// <summary>
		/// Ads are off until time (the game server's).
		/// </summary>
		public void NetPayAD(long time)
		{
			main.AppData.isADRemove = time;
			NewNetPayAD();
		}

		public void NetPayVIP(long time)
		{
			main.AppData.isVip = time;
			NewNetPayVIP(time);
		}

		public void NewNetPayAD()
		{
			BillingItem item = GetItem(MyBilling.Item_Ad_Off_ProductId);
			if (item != null)
			{
				item.state_ = 1;
			}
		}

		public void NewNetPayVIP(long time)
		{
			BillingItem item = GetItem(MyBilling.Item_SubScrip_ProductId);
			if (item != null)
			{
				item.state_ = time > 0 ? 1 : 0;
			}
		}

		// ------------------------------------------------------------------ save data
		public void Finish()
		{
		}

		/// <summary>
		/// System data: receipts with the item ids they belong to, then the purchase log.
		/// </summary>
		public byte[] Write()
		{
			java.io.ByteArrayOutputStream os = new java.io.ByteArrayOutputStream();
			try
			{
				lock (lock_)
				{
					StreamUtil.WriteInt(os, receipts_.Count);
					foreach (Receipt r in receipts_)
					{
						r.Save(os);
					}
					StreamUtil.WriteInt(os, records_.Count);
					foreach (PurchaseRecord r in records_)
					{
						r.Serialize(os);
					}
				}
				return os.ToByteArray();
			}
			finally
			{
				os.Close();
			}
		}

		public void Load(byte[] data)
		{
			lock (lock_)
			{
				receipts_.Clear();
				records_.Clear();
				if (data == null || data.Length == 0)
				{
					return;
				}
				java.io.ByteArrayInputStream stream = new java.io.ByteArrayInputStream(data);
				try
				{
					int n = StreamUtil.ReadInt(stream);
					for (int i = 0; i < n; i++)
					{
						Receipt r = Receipt.Load(stream);
						receipts_.Add(r);
						BillingItem item = GetItem(r.GetProductID());
						if (item != null)
						{
							item.receipt_ = r;
							if (r.GetProductType() != UnityEngine.Purchasing.ProductType.Consumable)
							{
								item.state_ = 1;
							}
						}
					}
					n = StreamUtil.ReadInt(stream);
					for (int i = 0; i < n; i++)
					{
						PurchaseRecord r = new PurchaseRecord();
						r.Deserialize(stream);
						records_.Add(r);
					}
				}
				finally
				{
					stream.Close();
				}
			}
		}

		public void NewGame(bool take)
		{
			lock (lock_)
			{
				tasks_.RemoveAll(t => t.IsGameApply() && !t.lock_);
			}
		}

		/// <summary>
		/// Game data: the apply tasks still waiting.
		/// </summary>
		public byte[] WriteGame()
		{
			java.io.ByteArrayOutputStream os = new java.io.ByteArrayOutputStream();
			try
			{
				lock (lock_)
				{
					StreamUtil.WriteInt(os, tasks_.Count);
					foreach (ApplyTask t in tasks_)
					{
						t.Serialize(os);
					}
				}
				return os.ToByteArray();
			}
			finally
			{
				os.Close();
			}
		}

		public void LoadGame(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return;
			}
			java.io.ByteArrayInputStream stream = new java.io.ByteArrayInputStream(data);
			try
			{
				int n = StreamUtil.ReadInt(stream);
				lock (lock_)
				{
					for (int i = 0; i < n; i++)
					{
						ApplyTask t = new ApplyTask();
						t.Deserialize(stream);
						if (t.Enable() && !tasks_.Exists(x => x.Equals(t)))
						{
							tasks_.Add(t);
						}
					}
				}
			}
			finally
			{
				stream.Close();
			}
		}
	}
}
