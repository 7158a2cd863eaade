using System;

namespace bririlin.unity.util {
	/// <summary> プロパティクラス </summary>
	public abstract class PropertyBase {

		/// <summary> プロパティ型 (タグ)</summary>
		public const int TYPE_PRO = 0;

		/// <summary>   整数型 (タグ) /// </summary>
		public const int TYPE_INT = 1; 

		/// <summary>   ロング型 (タグ) /// </summary>
		public const int TYPE_LNG = 2;

		/// <summary>   文字列型 (タグ) /// </summary>
		public const int TYPE_STR = 3; 

		/// <summary>   バイナリ型 (タグ) /// </summary>
		public const int TYPE_BIN = 4; 
		
		/// <summary>
		/// One past the last tag; GetTypeNum returns it as the number of types serialized.
		/// </summary>
		private const int TYPE_END = 5;
		
		/// <summary> バイナリ配列 </summary>
		public byte[][] bins;
		
		public abstract byte[] ToByteArray();

		public abstract Property ToProperty();
		
		protected PropertyBase() {
		}
		
		// 型の数の取得
		public int GetTypeNum() {
			return TYPE_END ;
		}
		
		// タグ名称の取得
		public String GetTypeTag(int type) {
			if(type == TYPE_PRO) return "pro";
			if(type == TYPE_INT) return "int";
			if(type == TYPE_LNG) return "lng";
			if(type == TYPE_STR) return "str";
			if(type == TYPE_BIN) return "bin";
			return null ;
		}
	}
}
