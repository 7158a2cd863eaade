/*
 * Represents one pending grant or cancellation, built from either a store BillingItem or a gift
 * string; Init derives the name, product id, type and value from it. A gift string takes one of
 * three shapes: a character id and talk text separated by a tab, a script gift starting with "@",
 * or a product id with an optional name after a comma. Serialize and Deserialize store only the
 * item index, gift, type and notice flag, and rebuild the rest by running Init again. The Is*
 * predicates and Equals let the billing code route and compare tasks.
 */
using System;

namespace system.billing.ui
{
	//========================================================================
	/// <summary>
	/// 付与タスク.
	/// </summary>
	//------------------------------------------------------------------------
	public class ApplyTask
	{
		// --------------------------------------------------------------------
		public const int TYPE_PROVISION	= 0;
		/// <summary>
		/// Values for type_: a grant or a cancellation.
		/// </summary>
		public const int TYPE_CANCEL		= 1;

		// --------------------------------------------------------------------
		public BillingItem			item_ = null;
		/// <summary>
		/// After Init, gift_ is never null, though it may be empty. The parameterless constructor
		/// leaves it null, and the Is* checks allow for that.
		/// </summary>
		public bririlin.unity.util.SecureString		gift_ = null;
		public bool notice_ = false;
		public bool lock_ = false;
		public int type_;
		public bririlin.unity.util.SecureString name_ = null;
		public bririlin.unity.util.SecureString productId_ = null;
		public bririlin.unity.util.SecureString provisionType_ = null;
		public bririlin.unity.util.SecureString provisionValueS_ = null;
		/// <summary>
		/// Set by Init to the parsed provision value, or 0 when none is found.
		/// </summary>
		public bririlin.unity.util.SecureInt provisionValueI_ = new bririlin.unity.util.SecureInt();

		/// <summary>
		/// Set only for tab-separated gift strings.
		/// </summary>
		public int talkCharaId_			= 0;
		public bririlin.unity.util.SecureString talkText_	= null;

		//========================================================================
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ApplyTask()
		{
		}

		//========================================================================
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ApplyTask(BillingItem item, int type, bool notice)
		{
			// Passes an empty gift, so IsGift is false for item tasks.
			Init(item, String.Empty, type, notice);
		}

		//========================================================================
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ApplyTask(string gift)
		{
			// A gift task is always a provision with notice enabled.
			Init(null, gift, TYPE_PROVISION, true);
		}


		//========================================================================
		/// <summary>
		/// 初期化.
		/// </summary>
		private void Init(BillingItem item, string gift, int type, bool notice)
		{
			// Derived fields are reset to empty before anything is taken from the item or the
			// gift.
			item_			= item;
			gift_			= new bririlin.unity.util.SecureString(gift != null ? gift : string.Empty);
			type_			= type;
			notice_			= notice;
			lock_			= false;

			name_			= new bririlin.unity.util.SecureString(String.Empty);
			productId_		= new bririlin.unity.util.SecureString(String.Empty);
			provisionType_	= new bririlin.unity.util.SecureString(String.Empty);
			provisionValueS_= new bririlin.unity.util.SecureString(String.Empty);
			provisionValueI_= new bririlin.unity.util.SecureInt(0);

			if (item_ != null)
			{
				name_	= new bririlin.unity.util.SecureString(item_.GetName());
				productId_ = new bririlin.unity.util.SecureString(item_.GetProductId());
				provisionType_ = new bririlin.unity.util.SecureString(item_.GetProvisionType());
				provisionValueS_ = new bririlin.unity.util.SecureString(item_.GetProvisionValueText());
				provisionValueI_ = new bririlin.unity.util.SecureInt(item_.GetProvisionValue());
			}
			else if (gift_.Length() > 0)
			{
				// For example, "3\tHello" gives talkCharaId_ 3 and talkText_ "Hello".
				if (gift_.IndexOf('\t') != -1)
				{
					string[] talk = bririlin.unity.util.StringUtil.Split(gift_.ToString(), "\t");

					talkCharaId_	= java.lang.JInteger.ParseInt(talk[0]);
					talkText_ = new bririlin.unity.util.SecureString(talk[1]);
				}
				else if (!gift_.StartsWith("@"))
				{
					// For example, "medal_700_case0,Medals" gives productId_ "medal_700_case0",
					// name_ "Medals", provisionType_ "medal" and provisionValueS_ "700".
					string[] tmp = bririlin.unity.util.StringUtil.Split(gift_.ToString(), ",");
					productId_ = new bririlin.unity.util.SecureString(tmp[0]);
					
					if (1 < tmp.Length)
					{
						name_ = new bririlin.unity.util.SecureString(tmp[1]);
					}

					tmp = bririlin.unity.util.StringUtil.Split(productId_.Get(), "_");

					if (0 < tmp.Length)
					{
						provisionType_ = new bririlin.unity.util.SecureString(tmp[0]);
					}

					if (1 < tmp.Length)
					{
						provisionValueS_ = new bririlin.unity.util.SecureString(tmp[1]);
					}

					// プロダクトの設定値の処理
					try
					{
						// "on" and "off" map to 1 and 0, and any other text is parsed as an int.
						// If parsing throws, provisionValueI_ keeps the 0 set above.
						if (provisionValueS_.Equals("on"))
						{
							provisionValueI_ = new bririlin.unity.util.SecureInt(1);
						}
						else if (provisionValueS_.Equals("off"))
						{
							provisionValueI_ = new bririlin.unity.util.SecureInt(0);
						}
						else
						{
							provisionValueI_ = new bririlin.unity.util.SecureInt(java.lang.JInteger.ParseInt(provisionValueS_.Get()));
						}
					}
					catch (System.Exception e)
					{
					}

					//php側ではプロダクトまでしかコンペンセーション配布できないようにしているため、改めて文字を取得する必要がある。
					if (name_.Length() == 0) {
						// With no name in the gift, a display name is borrowed from a billing item
						// of the same provision type. An item whose value text matches exactly
						// wins first, then one where both values exceed 1, then any other. Within
						// each group, the last match in the list is kept.
						BillingManager mg = BillingManager.GetInstance();
						BillingItem[] items = mg.GetItems();

						BillingItem foundValueZero = null;
						BillingItem foundValueOne = null;
						BillingItem foundValue = null;

						for (int i = 0; i < items.Length; ++i)
						{
							if (items[i] == null) {
								continue;
							}

							if (!items[i].GetProvisionType().Equals(bririlin.unity.util.SecureString.ToString(provisionType_))) {
								continue;
							}

							if (items[i].GetProvisionValueText().Equals(bririlin.unity.util.SecureString.ToString(provisionValueS_))) {
								foundValueZero = items[i];
							}
							else if (1 < items[i].GetProvisionValue() && 1 < provisionValueI_.Get()) {
								foundValueOne = items[i];
							}
							else {
								foundValue = items[i];
							}
						}

						if (foundValueZero != null) {
							name_ = new bririlin.unity.util.SecureString(foundValueZero.GetName());
						}
						else if (foundValueOne != null) {
							name_ = new bririlin.unity.util.SecureString(foundValueOne.GetName());
						}
						else if (foundValue != null) {
							name_ = new bririlin.unity.util.SecureString(foundValue.GetName());
						}
					}
				}
			}
		}


		/// <summary>
		/// シリアライズ
		/// </summary>
		public void Serialize(java.io.OutputStream os)
		{
			// The item is stored by id_, or -1 when there is none, and type_ is narrowed to a
			// byte.
			bririlin.unity.util.StreamUtil.WriteInt(os, (item_ != null) ? item_.id_ : -1);
			bririlin.unity.util.StreamUtil.WriteString(os, (gift_ != null) ? gift_.Get() : string.Empty);
			bririlin.unity.util.StreamUtil.WriteByte(os, (byte)type_);
			bririlin.unity.util.StreamUtil.WriteBoolean(os, notice_);
		}


		/// <summary>
		/// デシリアライズ
		/// </summary>
		public void Deserialize(java.io.InputStream stream)
		{
			BillingManager mg = BillingManager.GetInstance();
			BillingItem[] items = mg.GetItems();
			
			item_ = null;
			int id = bririlin.unity.util.StreamUtil.ReadInt(stream);

			// An id of -1 or one out of range leaves item_ null, so the task falls back to its
			// gift.
			if (0 <= id && id < items.Length)
			{
				item_ = items[id];
			}
			
			gift_ = new bririlin.unity.util.SecureString(bririlin.unity.util.StreamUtil.ReadString(stream));
			type_ = bririlin.unity.util.StreamUtil.ReadByte(stream);
			notice_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);
			
			// Runs Init again so the name, product id and provision fields are rebuilt from the
			// restored item or gift.
			Init(item_, bririlin.unity.util.SecureString.ToString(gift_), type_, notice_);
		}


		/// <summary>
		/// 付与できるか
		/// </summary>
		public bool Enable()
		{
			return (IsItem() || IsGift());
		}


		/// <summary>
		/// アイテムか
		/// </summary>
		public bool IsItem()
		{
			return (item_ != null);
		}

		
		/// <summary>
		/// プレゼントか
		/// </summary>
		public bool IsGift()
		{
			return (gift_ != null && 0 < gift_.Length());
		}
		

		/// <summary>
		/// プレゼントのスクリプトプレゼントか
		/// </summary>
		public bool IsGiftScript()
		{
			// A script gift also counts as a gift, so IsGift is true for it as well.
			return (gift_ != null && 0 < gift_.Length() && gift_.StartsWith("@"));
		}
		
		
		/// <summary>
		/// ゲーム進行をする必要があるか
		/// </summary>
		public bool IsGameApply()
		{
			// Every gift needs game-side handling; an item needs it only when its GAMEAPPLY flag
			// is set.
			return (IsGift() || (IsItem() && item_.Check((int)billing.ui.BillingItem.FLAG.GAMEAPPLY)));
		}
		
		
		/// <summary>
		/// 同じタスクか
		/// </summary>
		public bool Equals(ApplyTask obj)
		{
			// Items compare by reference and type, and gifts by gift text only, ignoring type. Two
			// tasks with neither an item nor a gift are equal, while an item task and a pure gift
			// task never are.
			if (IsItem() && obj.IsItem())
			{
				return (item_ == obj.item_ && type_ == obj.type_);
			}
			else if (IsGift() && obj.IsGift())
			{
				return (gift_.Equals(obj.gift_));
			}
			else if (!IsGift() && !IsItem() && !obj.IsGift() && !obj.IsItem())
			{
				return true;
			}
			return false;
		}
	}
}
