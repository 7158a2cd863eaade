/*
 * Adapts the shared BillingManager to this app. It supplies the product table, the product-type
 * lists passed to the base Init, and the per-type actions taken when an ApplyTask is provisioned
 * or cancelled. ExecuteApplyTask decides whether a task is granted at once, shown to the player
 * through a form first, or cancelled. Provisioning and Cancel then finish in the base class.
 * CheckPlayingGame tells the base class when a live in-game form is on top, and CloseAD saves the
 * system data and reports the ad-off purchase.
 */
using System;
using system.billing.ui;

namespace system.billing
{
	//========================================================================
	/// <summary>
	/// 課金管理.
	/// </summary>
	//------------------------------------------------------------------------
	public class MyBilling : system.billing.ui.BillingManager
	{
		// --------------------------------------------------------------------
		public const int ITEM_AD_OFF = 0;
		/// <summary>
		/// Item ids that match the first column of billing-table rows. For example, 20 and 21 are
		/// the ids of the two wappen rows.
		/// </summary>
		public const int ITEM_SUBSCRIPTION =  1;
		public const int ITEM_GOLD_WAPPEN = 20;
		public const int ITEM_PLATINUM_WAPPEN = 21;

		/// <summary>
		/// Product ids used by table rows "00" and "01".
		/// </summary>
		public const string Item_Ad_Off_ProductId  			= "ad_off_case0";
		public const string Item_SubScrip_ProductId  		= "subscription_on_case0_00";

		// --------------------------------------------------------------------
		public const int MEDAL_MAX = -1;

		/// <summary>
		/// Product-type prefixes. For gift tasks, ApplyTask takes the part of the product id before
		/// the first '_' as the type. For example, "medal_700_case0" gives type "medal" and value
		/// 700.
		/// </summary>
		public const string MEDAL_PRODUCT = "medal";
		public const string BONUS_PRODUCT = "bonus";
		public const int BONUS_MEDAL = 400;
		public const string PACK_PRODUCT = "pack";
		public const string AD_PRODUCT = "ad";
		public const string SUB_PRODUCT = "subscription";

		// --------------------------------------------------------------------
		public static int SHOP_OWNER = 8;

		// --------------------------------------------------------------------
		internal static bririlin.unity.ui.IApplication app_;
		/// <summary>
		/// Set by the private constructor and shared by the static-free instance methods below.
		/// </summary>
		internal static global::form.FormManager fm_;
		internal static main.AppData apdat_;

		//========================================================================
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		private MyBilling()
		{
			app_ = bririlin.unity.ui.IApplication.GetCurrentApp();
			fm_ = (global::form.FormManager)app_.GetFormManager();
			apdat_ = main.AppData.GetInstance();

			// 公開鍵の設定
			BASE64_PUBLIC_KEY = new bririlin.unity.util.SecureString("YOUR_BASE64_PUBLIC_KEY");
		}

		// --------------------------------------------------------------------
		private string[][] GetBillingTable()
		{
			// Builds a new table on each call. When Japanese is active, lang picks the localised
			// name; otherwise the fixed text in the other branch is used. Each row has seven
			// columns: an id, a four-character flag string, the product id, a name, a price label,
			// and two further fields.
			bool lang = bririlin.unity.util.Language.Japanese();
			return new string[][]
			{
				// 広告OFFパッケージ
				new string[]{"00", "0010",	 Item_Ad_Off_ProductId,			lang?bririlin.unity.util.Language.LT("広告OFF", string.Empty):				"畅玩礼包",				"12 RMB",		"0",	""},
				new string[]{"01", "0010",	 Item_SubScrip_ProductId,		"黄金会员",								"38 RMB",		"0",	""},

				// GPメダル
				new string[]{"11", "1100",	 "medal_700_case0",				lang?bririlin.unity.util.Language.LT("ＧＰメダル|枚|枚ｾｯﾄ", string.Empty):	"奖牌||奖牌",		"30 RMB",		"0",	""},
				new string[]{"12", "1100",	 "medal_1800_case0",			lang?bririlin.unity.util.Language.LT("ＧＰメダル|枚|枚ｾｯﾄ", string.Empty):	"奖牌||奖牌",		"78 RMB",		"0",	""},
				new string[]{"13", "1100",	 "medal_4000_case0",			lang?bririlin.unity.util.Language.LT("ＧＰメダル|枚|枚ｾｯﾄ", string.Empty):	"奖牌||奖牌",		"178 RMB",		"0",	""},
				new string[]{"14", "1100",	 "medal_8500_case0",			lang?bririlin.unity.util.Language.LT("ＧＰメダル|枚|枚ｾｯﾄ", string.Empty):	"奖牌||奖牌",		"348 RMB",		"0",	""},
				
				new string[]{"10", "1100",	 "medal_150_case0",				lang?bririlin.unity.util.Language.LT("ＧＰメダル|枚|枚ｾｯﾄ", string.Empty):	"奖牌||奖牌",		"6 RMB",		"0",	""},
				new string[]{"11", "1100",	 "medal_750_case0",				lang?bririlin.unity.util.Language.LT("ＧＰメダル|枚|枚ｾｯﾄ", string.Empty):	"奖牌||奖牌",		"30 RMB",		"0",	""},
				new string[]{"12", "1100",	 "medal_1950_case0",			lang?bririlin.unity.util.Language.LT("ＧＰメダル|枚|枚ｾｯﾄ", string.Empty):	"奖牌||奖牌",		"78 RMB",		"0",	""},
				new string[]{"13", "1100",	 "medal_4450_case0",			lang?bririlin.unity.util.Language.LT("ＧＰメダル|枚|枚ｾｯﾄ", string.Empty):	"奖牌||奖牌",		"178 RMB",		"0",	""},
				new string[]{"14", "1100",	 "medal_8700_case0",			lang?bririlin.unity.util.Language.LT("ＧＰメダル|枚|枚ｾｯﾄ", string.Empty):	"奖牌||奖牌",		"348 RMB",		"0",	""},
				new string[]{"15", "1100",	 "medal_16800_case0",			lang?bririlin.unity.util.Language.LT("ＧＰメダル|枚|枚ｾｯﾄ", string.Empty):	"奖牌||奖牌",		"648 RMB",		"0",	""},

				// 特製パック
				new string[]{"30", "1110",	 "bonus_100_case0",				lang?bririlin.unity.util.Language.LT("季節の得々ﾊﾟｯｸ", string.Empty):			"获得月度礼包",		"",		 "0",	""},
				new string[]{"32", "1100",	 "pack_120_case0",				lang?bririlin.unity.util.Language.LT("季節の得々ﾊﾟｯｸ", string.Empty):			"获得月度礼包",		"6 RMB",		"0",	""},

				// ワッペン
				new string[]{"20", "0110",	 "gldwpn_on_case0_00",			lang?bririlin.unity.util.Language.LT("ｺﾞｰﾙﾄﾞ･ﾜｯﾍﾟﾝ", string.Empty):	"Gold Wappen",			"",		 "1",	""},
				new string[]{"21", "0110",	 "pltwpn_on_case0_00",			lang?bririlin.unity.util.Language.LT("ﾌﾟﾗﾁﾅ･ﾜｯﾍﾟﾝ", string.Empty):	"Platinum Wappen",		"",		 "1",	""},
			};
		}

		//========================================================================
		/// <summary>
		/// インスタンスの取得.
		/// </summary>
		/// <returns>インスタンス</returns>
		public static MyBilling GetInstance()
		{
			// Lazily fills the base class's instance_ slot and casts it back to this type.
			if (instance_ == null)
			{
				instance_ = new MyBilling();
			}

			return (MyBilling)instance_;
		}

		// 初期化
		public void Init()
		{
			// Passes the table, the comma-joined list "medal,pack,ad,subscription", and a
			// one-element array holding "ad,gldwpn,pltwpn". The bonus type is not in the first
			// list.
			Init( GetBillingTable(), 
					MEDAL_PRODUCT + "," + PACK_PRODUCT + "," + AD_PRODUCT + "," + SUB_PRODUCT, 
					new string[]{AD_PRODUCT + "," + "gldwpn" + "," + "pltwpn"} );
		}
		
		// 付与処理の実行
		public override bool ExecuteApplyTask(ApplyTask task)
		{
			// The checks run in order. A gift with talk text shows a talk form and is granted at
			// once. A script gift ("@" prefix) is granted without a form. Otherwise, a provision
			// task with notice_ pushes a TYPE_RECEIVED_MARKET form carrying the task instead of
			// granting it here, and a cancel task is cancelled. The method returns true in every
			// case, including a type matching neither branch.
			if (task.IsGift() && task.talkText_ != null)
			{
				fm_.Push( global::form.SubForm.MakeTalkForm(task.talkCharaId_, bririlin.unity.util.SecureString.ToString(task.talkText_), string.Empty ));
				Provisioning(task);
				return true;
			}
			
			if(task.IsGiftScript())
			{
				Provisioning(task);
				return true;
			}
			
			if(task.type_ == ApplyTask.TYPE_PROVISION)
			{
				if(task.notice_)
				{
					global::form.SubForm form = new global::form.SubForm(global::form.SubForm.TYPE_RECEIVED_MARKET);
					
					form.applyTask_ = task;
					fm_.Push(form);
				}
				else
				{
					Provisioning(task);
				}
			}
			else if(task.type_ == ApplyTask.TYPE_CANCEL)
			{
				Cancel(task);
			}
			
			return true;
		}
		

		// プロダクトの種類に応じた実処理(キャンセル)
		public override void Cancel(ApplyTask task)
		{
			string productType = bririlin.unity.util.SecureString.ToString(task.provisionType_);
			int value = task.provisionValueI_.Get();
			
			if(productType.Equals(AD_PRODUCT))
			{
			}
			else if(productType.Equals(MEDAL_PRODUCT))
			{
			}
			// Every cancel, whatever its type, ends in the base handling.
			base.Cancel(task);
		}
		

		// プロダクトの種類に応じた実処理(付与)
		public override void Provisioning(ApplyTask task)
		{
			string productType = bririlin.unity.util.SecureString.ToString(task.provisionType_);
			int value = task.provisionValueI_.Get();
			
			// A script gift adds its text without the leading '@' to AppData's compensations list
			// and pushes a compensation form. For example, gift "@abc" adds "abc".
			if (task.IsGiftScript())
			{
				apdat_.compensations_.Add(task.gift_.Get().Substring(1));
				apdat_.Push(new global::form.SubForm(global::form.SubForm.TYPE_COMPENSATION));
			}
			else if (productType.Equals(AD_PRODUCT))
			{
			}
			else if(productType.Equals(MEDAL_PRODUCT))
			{
			}
			else if(productType.Equals(PACK_PRODUCT))
			{
				// For a pack, the matching ItemData has saleNum_ reset to 0, and each gift pack is
				// added to the store with its count, writing one AddLogNoCoin entry per pack. If
				// no item matches the product id, nothing is added here.
				data.ItemData id = apdat_.SearchProductItem(task.productId_.Get());
				if (id != null)
				{
					id.saleNum_ = 0;

					// コンペンセーション追加
					game.Store store = game.Store.GetInstance();
					game.DataPack[] packs = id.GetBillingGift();
					for (int i = 0; i < packs.Length; ++i)
					{
						store.Add(packs[i].Get<data.ItemData>(), packs[i].num_);
						system.coin.ui.CoinManager.GetInstance().AddLogNoCoin(8, new int[0]);
					}
				}
			}

			// Every type, script gifts included, finishes in the base Provisioning.
			base.Provisioning(task);
		}


		/// <summary>
		/// 有効なフォームが見つからない場合は、ゲームの進行に合わせて再処理→有効なフォームが見つかる→付与
		/// </summary>
		public override bool CheckPlayingGame()
		{
			// Returns false during a form transition. Otherwise it returns true if the base check
			// passes, or if the top form is alive and is neither the boot form nor the title form.
			if (fm_.IsFormChanging())
			{
				return false;
			}

			if (base.CheckPlayingGame())
			{
				return true;
			}

			bririlin.unity.form.FormBase form = fm_.GetForm(0);

			if (form != null && form.IsAlive())
			{
				int id = form.GetId();
				if (id != main.AppData.FORMID_BOOT
					&& id != main.AppData.FORMID_TITLE)
				{
					return true;
				}
			}

			// 再判定
			return false;
		}

		
		/// <summary>
		/// 広告の解除
		/// </summary>
		public void CloseAD(system.billing.ui.BillingItem item_)
		{
			#region 保存
			// Saves the system data, then reports the price, channel id, product type and product
			// id to the tracking log. Each step swallows its own exception, so a failed save does
			// not stop the report.
			try
			{
				apdat_.SaveSystem();
			}
			catch (System.Exception e)
			{
			}
			#endregion

			#region トラッキングサーバーに記録
			try
			{			
				Assets.MonkeyScript.MonkeyGameLog.SendPlayerRechargeData(item_.price_, ThirdPartyPlatform.ChannelId, "1", AD_PRODUCT, (string)item_.productId_);
			}
			catch (System.Exception e)
			{
			}
			#endregion
				
		}

	}
}
