/*
 * Wraps one store purchase, built from a Unity Purchasing Product or from a Purchase, and keeps
 * its ID, receipt JSON, consume state, type, payment flag and purchase time in Secure wrappers.
 * Readers go through GetJson, which passes the receipt and purchaseTime_ to Json.AdjustJson;
 * GetJsonParam, GetOrderId and GetPurchase build on it. VerificationReceipt asks BririlinBase to
 * verify and caches the answer per JSON string. Save and Load use one fixed field order. The
 * static PasswordEncode and PasswordDecode methods compress, checksum, encrypt and Base64-encode
 * bytes, and reverse that.
 */
using System.Text;

namespace system.billing.ui
{

	using Config = bririlin.common.cfg.Config;
	using BririlinBase = bririlin.unity.system.BririlinBase;
	using Logging = bririlin.unity.util.Log;
	using SecureInt = bririlin.unity.util.SecureInt;
	using SecureLong = bririlin.unity.util.SecureLong;
	using SecureString = bririlin.unity.util.SecureString;
	using StreamUtil = bririlin.unity.util.StreamUtil;
	using Purchase = system.billing.util.Purchase;
	using Json = system.billing.util.Json;

	using UnityEngine;
	using UnityEngine.Purchasing;

	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;
	using JString = java.lang.JString;
	using IllegalArgumentException = java.lang.IllegalArgumentException;
	using StringEx = java.lang.StringEx;
	using JSystem = java.lang.JSystem;

	using Compressor = bririlin.unity.util.Compressor;
	using Base64 = bririlin.unity.util.Base64;
	using Encrypter = bririlin.unity.io.Encrypter;


	using CRC64 = bririlin.unity.util.CRC64;
	using EncodeUtil = bririlin.unity.util.EncodeUtil;

	/// <summary>
	/// 購入アイテム情報
	/// </summary>
	public class Receipt
	{
		/// <summary>
		/// 決済状態 無し
		/// </summary>
		private const int NONE = 0;

		/// <summary>
		/// 決済状態 消費
		/// </summary>
		private const int CONSUME = 1;
			
		/// <summary>
		/// パスワード
		/// </summary>
		private static byte[] PASSKEY = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

		/// <summary>
		/// A tri-state cache for IsTicketProduct: -1 means not yet computed, 0 means no, 1 means
		/// yes.
		/// </summary>
		private int IsTicketProductTmp_ = -1;

		/// <summary>
		/// The last JSON verified and its result, which VerificationReceipt uses to skip a repeated
		/// call.
		/// </summary>
		private string verificationResultTmp_ = string.Empty;
		private string verificationJsonTmp_ = string.Empty;

		/// <summary>
		/// 購入したプロダクト（アイテム）のＩＤ
		/// </summary>
		private SecureString productID_;
		/// <summary>
		/// Json文字列
		/// </summary>
		private SecureString receipt_;
		/// <summary>
		/// Holds NONE or CONSUME.
		/// </summary>
		private SecureInt state_;
		/// <summary>
		/// プロダクト情報
		/// </summary>
		private ProductType productType_;

		/// <summary>
		/// 決済フラグ
		/// </summary>
		internal bool paymentComplete_;

		/// <summary>
		/// 購入した日付
		/// </summary>
		internal SecureLong purchaseTime_;


		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		private Receipt()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="p">プロダクト（アイテム）</param>
		/// <param name="receipt">Json文字列</param>
		public Receipt(Product p, string receipt = null)
		{
			// This constructor stores the product ID and receipt as PasswordEncode output, and a
			// given receipt argument takes the place of p.receipt.
			productID_ = (SecureString) PasswordEncode(p.definition.storeSpecificId);
			receipt_ = null == receipt ? (SecureString)PasswordEncode(p.receipt) : (SecureString)PasswordEncode(receipt);
			productType_ = p.definition.type;
			state_ = (SecureInt) NONE;
			paymentComplete_ = false;

			long value = 0;
			// purchaseTime_ is given a value before GetJsonParam runs, because GetJson reads
			// purchaseTime_. A missing or non-numeric "purchaseTime" leaves it at 0.
			purchaseTime_ = (SecureLong) 0L;
			if (long.TryParse(GetJsonParam("purchaseTime"), out value))
			{
				purchaseTime_ = (SecureLong) value;
			}
		}

		public Receipt(Purchase purchase, string receipt)
		{
			productID_ = (SecureString) purchase.GetSku();
			receipt_ = (SecureString)receipt;
			// Only these two IDs become NonConsumable; any other SKU is Consumable, so Consume and
			// IsConsume act on it.
			if ((string)productID_ == "ad_off_case0" ||
			    (string)productID_ == "subscription_on_case0_00")
			{
				productType_ = ProductType.NonConsumable;
			}
			else
			{
				productType_ = ProductType.Consumable;
			}
			state_ = (SecureInt)NONE;
			paymentComplete_ = false;
			long value = 0;
			purchaseTime_ = (SecureLong)0L;
			if (long.TryParse(GetJsonParam("purchaseTime"), out value))
			{
				purchaseTime_ = (SecureLong)value;
			}
		}

		/// <summary>
		/// 比較メソッド
		/// </summary>
		/// <param name="o">比較オブジェクト</param>
		/// <returns>等価ならtrue</returns>
		public override bool Equals(object o)
		{
			//オブジェクトが違ったらfalseを返す
			if (!(o is Receipt))
			{
				return false;
			}

			//かんたん比較
			if (o == this)
			{
				return true;
			}

			//プロダクトＩＤが同じか比較
			Receipt tmp = (Receipt) o;
			// Compares the two wrapper fields by reference identity, not by string content.
			return ((object)productID_ == (object)tmp.productID_) && ((object)receipt_ == (object)tmp.receipt_);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="r">コピー対象</param>
		public void Copy(Receipt r)
		{
			// Copies the ID, receipt, state and type; paymentComplete_ and purchaseTime_ keep
			// their current values.
			productID_ = (bririlin.unity.util.SecureString)r.productID_.Get();
			receipt_ = (bririlin.unity.util.SecureString)r.receipt_.Get();
			state_ = (bririlin.unity.util.SecureInt)r.state_.Get();
			productType_ = r.productType_;
		}

		/// <summary>
		/// 購入レシートの取得
		/// </summary>
		/// <returns>購入アイテム情報</returns>
		public Purchase GetPurchase()
		{
			string Receipt = GetJson();
			// Builds a Purchase from the item type ("subs" or "inapp"), the adjusted JSON and that
			// JSON's "signature" field.
			return new Purchase(GetItemType(productType_), Receipt, Json.ReadJSon(Receipt, "signature"));
		}

		/// <summary>
		/// 消費状態に変更
		/// </summary>
		public void Consume()
		{
			// Only Consumable products can be consumed; other types keep their state, and
			// IsConsume reports false for them.
			if (productType_ != ProductType.Consumable)
			{
				return;
			}
			state_ = (SecureInt) CONSUME;
		}

		/// <summary>
		/// 消費状態確認
		/// </summary>
		/// <returns>消費状態ならtrue</returns>
		public bool IsConsume()
		{
			if (productType_ != ProductType.Consumable)
			{
				return false;
			}
			return ((int) state_ == CONSUME);
		}

		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns>Json文字列</returns>
		public string GetJson()
		{
			// Receiptの中にpurchaseTimeが入っているのでAdjust用には置き換えない様にする。
			return Json.AdjustJson(GetReceipt(), string.Empty, string.Empty + purchaseTime_);
		}

		/// <summary>
		/// Json文字列のパラメータを返す
		/// </summary>
		/// <param name="tag">取得するパラメータのタグ</param>
		/// <returns></returns>
		public string GetJsonParam(string tag)
		{
			// Reads from GetJson, so each call rebuilds the adjusted JSON first.
			return Json.ReadJSon(GetJson(), tag);
		}

		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns>Json文字列</returns>
		public string GetReceipt()
		{
			return (string) receipt_;
		}

		/// <summary>
		/// 商品ＩＤの取得
		/// </summary>
		/// <returns>商品ＩＤ</returns>
		public string GetProductID()
		{
			return (string) productID_;
		}

		/// <summary>
		/// プロダクトタイプの取得
		/// </summary>
		/// <returns>プロダクトタイプ</returns>
		public ProductType GetProductType()
		{
			return productType_;
		}

		public string GetOrderId()
		{
			return GetJsonParam("orderId");
		}

		public bool IsTicketProduct()
		{
			// The store lookup runs on the first call only, and later calls return the cached
			// answer.
			if (IsTicketProductTmp_ == -1)
			{
				IsTicketProductTmp_ = 0;

                if (StoreBase.IsPaymentProduct(this.GetProductID()))
                {
                    IsTicketProductTmp_ = 1;
                }
			}

			return IsTicketProductTmp_ == 1;
		}

		public string VerificationReceipt(bool sub = true)
		{
			if (verificationJsonTmp_ == this.GetJson())
			{
				return verificationResultTmp_;
			}

			BririlinBase bririlin = BririlinBase.GetInstance();
			string productId = GetProductID();
			string orderId = GetOrderId();
			string json = GetJson();
			string token = Json.ReadJSon(json, "token");
			// When there is no "token" field (ReadJSon gives null), the "purchaseToken" field is
			// used instead.
			if (null == token)
			{
                // xiaomi、unityPurchasing対応
				token = Json.ReadJSon(json, "purchaseToken");
			}
			string idToken =  bririlin.VerificationReceipt(productId, orderId, token, sub);

			// The cache is filled only after verification returns, so a call that throws leaves
			// nothing cached.
			verificationJsonTmp_ = this.GetJson();
			verificationResultTmp_ = idToken;

			return idToken;
		}

		/// <summary>
		/// 保存メソッド
		/// </summary>
		/// <param name="stream">出力ストリーム</param>
		public void Save(OutputStream stream)
		{
			// The field order must match Load exactly: two strings, two ints, a boolean and a
			// long.
			StreamUtil.WriteString(stream, productID_);
			StreamUtil.WriteString(stream, receipt_);
			StreamUtil.WriteInt(stream, (int)state_);
			StreamUtil.WriteInt(stream, (int)productType_);
			StreamUtil.WriteBoolean(stream, paymentComplete_);
			StreamUtil.WriteLong(stream, (long)purchaseTime_);
		}

		/// <summary>
		/// データロード
		/// </summary>
		/// <param name="stream">入力ストリーム</param>
		/// <returns>購入アイテム情報</returns>
		public static Receipt Load(InputStream stream)
		{
			// Load uses the private constructor and reads the fields in Save's order; state and
			// type come back as raw ints.
			Receipt r = new Receipt
			{
				productID_ = (SecureString) (StreamUtil.ReadString(stream)),
				receipt_ = (SecureString) (StreamUtil.ReadString(stream)),
				state_ = (SecureInt) StreamUtil.ReadInt(stream),
				productType_ = (ProductType)StreamUtil.ReadInt(stream),
				paymentComplete_ = StreamUtil.ReadBoolean(stream),
				purchaseTime_ = (SecureLong) StreamUtil.ReadLong(stream)
			};
			
			return r;
		}

		// unityPurchasing
		public static string GetItemType(Product p)
		{
			return GetItemType(p.definition.type);
		}

		// unityPurchasing
		public static string GetItemType(ProductType type)
		{
			// Subscription maps to "subs", and every other type maps to "inapp".
			return type == ProductType.Subscription ? "subs" : "inapp";
		}


		/// <summary>
		/// エンコードメソッド
		/// </summary>
		/// <param name="src">書き込みバイトデータ</param>
		/// <returns>エンコード後文字列</returns>
		public static string PasswordEncode(byte[] src)
		{
			// Config.PRINT is switched off during encoding and restored in finally, even when an
			// exception is thrown.
			bool tmpConfig = Config.PRINT;
			int srcLength = src.Length;

			try
			{
				Config.PRINT = false;

				//圧縮
				byte[] cmpBytes = Compressor.Compress(src);
			
				//チェックサム返還
				src = new byte[cmpBytes.Length + 8];
				// The buffer layout is the 8-byte CRC64 of the compressed bytes followed by the
				// compressed bytes, e.g. 100 compressed bytes give a 108-byte buffer.
				JSystem.Arraycopy(EncodeUtil.LongToByteAry(CRC64.GetValue(cmpBytes), false), 0, src, 0, 8);
				JSystem.Arraycopy(cmpBytes, 0, src, 8, cmpBytes.Length);

				//暗号化
				Encrypter.Encode(src, PASSKEY);

				//返還
				return Base64.Encode(src);
			}
			finally
			{
				// Restores the caller's PRINT setting.
				Config.PRINT = tmpConfig;
			}
		}

		/// <summary>
		/// エンコードメソッド
		/// </summary>
		/// <param name="src">書き込み文字列</param>
		/// <returns>エンコード後文字列</returns>
		public static string PasswordEncode(string src)
		{
			return PasswordEncode(StringEx.GetBytes(src));
		}

		/// <summary>
		/// デコードメソッド ( バイトデータで返還 )
		/// </summary>
		/// <param name="src">読み込みバイト文字列</param>
		/// <returns>入力データ</returns>
		public static byte[] PasswordDecodeToBytes(string src)
		{
			bool tmpConfig = Config.PRINT;

			try
			{
				Config.PRINT = false;

				// Reverses PasswordEncode: Base64 decode, decrypt in place, split off the 8-byte
				// CRC, verify it, then expand.
				byte[] decodeStr = Base64.Decode(src);

				//複合化
				Encrypter.Decode(decodeStr, PASSKEY);

				//チェックサム
				long crc = EncodeUtil.ByteAryToLong(decodeStr, false);
				byte[] cmpData = new byte[decodeStr.Length - 8];
				JSystem.Arraycopy(decodeStr, 8, cmpData, 0, cmpData.Length);
				// On a checksum mismatch the method returns null instead of expanding.
				if (CRC64.GetValue(cmpData) != crc)
				{
					return null;
				}

				//解凍
				return Compressor.Expand(cmpData);
			}
			finally
			{
				Config.PRINT = tmpConfig;
			}
		}

		/// <summary>
		/// デコードメソッド ( 文字列で返還 )
		/// </summary>
		/// <param name="src">読み込み文字列</param>
		/// <returns>入力データ</returns>
		public static string PasswordDecodeToString(string src)
		{
			// The decoded bytes are read as UTF-8.
			return Encoding.UTF8.GetString(PasswordDecodeToBytes(src));
		}

		
		/// <summary>
		/// 購入タイプ
		/// </summary>
		private enum State
		{
			None,
			Consume
		}
	}
}
