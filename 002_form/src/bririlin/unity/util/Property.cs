/*
 * A serializable container of five typed arrays, holding nested properties, ints, longs, strings
 * and byte arrays, that round-trips through a tagged binary stream. ToByteArray writes a count
 * followed by one block per type, each as type number, element count and elements; Load reads the
 * same layout back. Reading merges into arrays already present instead of replacing them. SetData
 * and the copy constructor make deep copies, so separate instances share no arrays. Load_iOS_OLD
 * reads the same layout but stops without error when the stream runs out.
 */
using System;
using bririlin.unity.io;
using java.io;
using java.lang;

namespace bririlin.unity.util {
	/// <summary> プロパティクラス </summary>
	public class Property : PropertyBase {
		/// <summary> プロパティ配列</summary>
		public Property[] pros;

		/// <summary> 整数配列</summary>
		public int[] ints;

		/// <summary> ロング配列</summary>
		public long[] lngs;

		/// <summary> 文字列配列</summary>
		public String[] strs;
		
		/// <summary>コンストラクタ. /// </summary>
		public Property() : base() {
		}
		
		/// <summary>コンストラクタ. /// </summary>
		public Property(Property[] pros, int[] ints, long[] lngs, String[] strs, byte[][] bins) : base() {
			SetData(ints);
			SetData(lngs);
			SetData(strs);
			SetData(bins);
			SetData(pros);
		}
		
		/// <summary>コンストラクタ. /// </summary>
		public Property(Property property) : base() {
			// A null source leaves all five arrays null.
			if(property == null) return;

			SetData(property.ints);
			SetData(property.lngs);
			SetData(property.strs);
			SetData(property.bins);
			SetData(property.pros);
		}

		/// <summary>int配列をセットする</summary>
		public void SetData(int[] data){
			ints = null;
			if(data == null)
				return;

			ints = new int[data.Length];
			// Copies into a fresh array, so later changes to the caller's array do not reach this
			// instance; null clears the field.
			JSystem.Arraycopy(data, 0, ints, 0, ints.Length);
		}

		/// <summary>long配列をセットする</summary>
		public void SetData(long[] data){
			lngs = null;
			if(data == null)
				return;

			lngs = new long[data.Length];
			JSystem.Arraycopy(data, 0, lngs, 0, lngs.Length);
		}

		/// <summary>String配列をセットする</summary>
		public void SetData(String[] data){
			strs = null;
			if(data == null)
				return;

			strs = new String[data.Length];
			JSystem.Arraycopy(data, 0, strs, 0, strs.Length);
		}

		/// <summary>byte２次元配列をセットする</summary>
		public void SetData(byte[][] data){
			bins = null;
			if(data == null)
				return;

			bins = new byte[data.Length][];
			for(int i = 0; i < bins.Length; i++) 
			{
				// Each inner array is copied too, giving a full deep copy of the binary data.
				bins[i] = new byte[data[i].Length];
				JSystem.Arraycopy(data[i], 0, bins[i], 0, bins[i].Length);
			}
		}

		/// <summary>プロパティ配列をセットする</summary>
		public void SetData(Property[] data){
			pros = null;
			if(data == null)
				return;

			pros = new Property[data.Length];
			for(int i = 0; i < pros.Length; i++) 
				pros[i] = new Property(data[i]);
		}

		/// <summary>バイトデータをロードする</summary>
		public void Load(byte[] data) {
			ByteArrayInputStream instream = null;
			try{
				instream = new ByteArrayInputStream(data);
				Load(instream);
			}
			finally{
				// The stream is closed even when parsing throws.
				if(instream != null) instream.Close();
				instream = null;
			}
		}
		
		/// <summary>バイトストリームをロードする</summary>
		public void Load(InputStream stream){
			//プロパティ数を読み込み
			int keyCount = StreamUtil.ReadInt(stream);
			
			//全プロパティをチェック
			for(int i=0;i < keyCount;i++){
				// Each block is type number, element count, then the elements; blocks are handled
				// in stream order, so type numbers need not appear in any order.
				int type, size;
				byte[] ids = null;

				//種別番号を読み込み
				type = StreamUtil.ReadInt(stream);

				//データサイズを読み込み
				size = StreamUtil.ReadInt(stream);

				//値を読み込み
				Read(stream, type, size, ids);
			}

		}
		
		/// <summary>バイトデータをロードする (iOS1/3で正しく読み込めなかったバグの補正)</summary>
		public void Load_iOS_OLD(byte[] data) {
			ByteArrayInputStream instream = null;
			try{
				instream = new ByteArrayInputStream(data);
				Load_iOS_OLD(instream);
			}
			finally{
				if(instream != null) instream.Close();
				instream = null;
			}
		}
		
		/// <summary>バイトストリームをロードする (iOS1/3で正しく読み込めなかったバグの補正)</summary>
		public void Load_iOS_OLD(InputStream stream){
			//プロパティ数を読み込み
			int keyCount = StreamUtil.ReadInt(stream);
			
			//全プロパティをチェック
			for(int i=0;i < keyCount;i++){
				// Stops at the end of the data instead of failing when fewer blocks are present
				// than the count announced.
				if(stream.Available() <= 0) break;
				int type, size;
				byte[] ids = null;

				//種別番号を読み込み
				type = StreamUtil.ReadInt(stream);

				//データサイズを読み込み
				size = StreamUtil.ReadInt(stream);

				//値を読み込み
				Read_iOS_OLD(stream, type, size, ids);
			}

		}

		/// <summary>要素数が残りのデータ量に収まるかを確認する</summary>
		private static void CheckSize(InputStream stream, int size) {
			// Rejects a negative count or one larger than the remaining bytes before any array is
			// allocated, so a corrupt count cannot size an array beyond the bytes left.
			if(size < 0 || size > stream.Available()) {
				throw new System.IO.EndOfStreamException("Invalid property size: " + size);
			}
		}

		/// <summary>指定されたタグの読み込みを行う (iOS1/3で正しく読み込めなかったバグの補正)</summary>
		protected void Read_iOS_OLD(InputStream stream, int type, int size, byte[] ids) {
			CheckSize(stream, size);
			if (type == TYPE_PRO) { //プロパティ
				if(pros == null) pros = new Property[size];
				
				for (int i = 0; i < size; i++) {
					// Entries beyond the existing array are still parsed into a throwaway Property
					// so the stream stays aligned for the next element.
					if(i >= pros.Length) {
						Property t = new Property();
						t.Load(StreamUtil.Read(stream, true));
					} else {
						Property val = new Property(pros[i]);
						val.Load(StreamUtil.Read(stream, true));
						if(0 <= i && i < pros.Length) pros[i] = val;
					}
				}
			} else if (type == TYPE_INT) { //数値
				if(ints == null) ints = new int[size];
				
				for (int i = 0; i < size; i++) {
					int val = StreamUtil.ReadInt(stream);
					if(0 <= i && i < ints.Length) ints[i] = val;
				}
			} else if (type == TYPE_LNG) { //lng
				if(lngs == null) lngs = new long[size];
				
				for (int i = 0; i < size; i++) {
					long val = StreamUtil.ReadLong(stream);
					if(0 <= i && i < lngs.Length) lngs[i] = val;
				}
			} else if (type == TYPE_STR) { //文字列
				if(strs == null) strs = new String[size];
				
				for (int i = 0; i < size; i++) {
					byte[] bin = StreamUtil.Read(stream, true);
					if(0 <= i && i < strs.Length) strs[i] = StringUtil.GetString(bin);
				}
			} else if (type == TYPE_BIN) { //バイナリ
				if(bins == null) bins = new byte[size][];
				
				for (int i = 0; i < size; i++) {
					byte[] val = StreamUtil.Read(stream, true);
					if(0 <= i && i < bins.Length) bins[i] = val;
				}
			}
		}

		/// <summary>バイト列化したデータを返す</summary>
		public override byte[] ToByteArray() {
			ByteArrayOutputStream outstream = null;
			try
			{
				outstream = new ByteArrayOutputStream();
				ToByteArray(outstream);
				return outstream.ToByteArray();
			}
			finally{
				if(outstream != null) outstream.Close();
				outstream = null;
			}
		}
		
		/// <summary>バイト列化したデータをストリームに出力します</summary>
		public void ToByteArray(OutputStream os) {
			// 要素数の算出
			int keyCount = GetTypeNum();

			// The header count is GetTypeNum(), five, and the loop index doubles as the type
			// number, matching TYPE_PRO through TYPE_BIN, which run 0 to 4.
			StreamUtil.WriteInt(os, keyCount);

			//各データをコピー
			for(int i = 0; i < keyCount ; i++){
				//種別番号をコピー
				StreamUtil.WriteInt(os, i);

				//データサイズを問い合わせ
				StreamUtil.WriteInt(os, Size(i));

				//値をコピー
				Write(os, i);
			}
		}
		
		/// <summary>指定されたタグの読み込みを行う</summary> 
		protected void Read(InputStream stream, int type, int size, byte[] ids) {
			CheckSize(stream, size);
			// An existing array keeps its length: only the first min(length, size) values are
			// stored, extra values are read and dropped, and slots beyond size keep old contents;
			// existing ints of length 2 with a block of 3 store two values and discard the third.
			if (type == TYPE_PRO) { //プロパティ
				if(pros == null) pros = new Property[size];
				
				for (int i = 0; i < size; i++) {
					// Each nested entry starts as a copy of the existing one and is loaded on top
					// of it, so the same merge rule applies at every level.
					Property val = new Property(i < pros.Length ? pros[i] : null);
					val.Load(StreamUtil.Read(stream, true));
					if(0 <= i && i < pros.Length) pros[i] = val;
				}
			} else if (type == TYPE_INT) { //数値
				if(ints == null) ints = new int[size];
				
				for (int i = 0; i < size; i++) {
					int val = StreamUtil.ReadInt(stream);
					if(0 <= i && i < ints.Length) ints[i] = val;
				}
			} else if (type == TYPE_LNG) { //数値
				if(lngs == null) lngs = new long[size];
				
				for (int i = 0; i < size; i++) {
					long val = StreamUtil.ReadLong(stream);
					if(0 <= i && i < lngs.Length) lngs[i] = val;
				}
			} else if (type == TYPE_STR) { //文字列
				if(strs == null) strs = new String[size];
				
				for (int i = 0; i < size; i++) {
					byte[] bin = StreamUtil.Read(stream, true);
					if(0 <= i && i < strs.Length) strs[i] = StringUtil.GetString(bin);
				}
			} else if (type == TYPE_BIN) { //バイナリ
				if(bins == null) bins = new byte[size][];
				
				for (int i = 0; i < size; i++) {
					byte[] val = StreamUtil.Read(stream, true);
					if(0 <= i && i < bins.Length) bins[i] = val;
				}
			}
		}

		/// <summary>指定されたタグの出力を行う</summary>
		protected void Write(OutputStream os, int type) {
			// A null array writes no elements, matching the 0 that Size reports for it, so an
			// empty type still gets a header with count 0.
			if (type == TYPE_PRO) { //プロパティ
				if(pros == null)
					return;
				
				for (int i = 0; i < pros.Length; i++) {
					// Each nested property is serialized whole and written as one blob with the
					// same flag that Read passes to StreamUtil.Read, so it is read back as a unit.
					StreamUtil.Write(os, pros[i].ToByteArray(), true);
				}
			} else if (type == TYPE_INT) { //数値
				if(ints == null)
					return;
				
				for (int i = 0; i < ints.Length; i++) {
					StreamUtil.WriteInt(os, ints[i]);
				}
			} else if (type == TYPE_LNG) { //数値
				if(lngs == null)
					return;
				
				for (int i = 0; i < lngs.Length; i++) {
					StreamUtil.WriteLong(os, lngs[i]);
				}
			} else if (type == TYPE_STR) { //文字列
				if(strs == null)
					return;
				
				for (int i = 0; i < strs.Length; i++) {
					// Strings are encoded with StringEx.GetBytes here and decoded with
					// StringUtil.GetString when read.
					StreamUtil.Write(os, StringEx.GetBytes(strs[i]), true);
				}
			} else if (type == TYPE_BIN) { //バイナリ
				if(bins == null)
					return;
				
				for (int i = 0; i < bins.Length; i++) {
					StreamUtil.Write(os, bins[i], true);
				}
			}
		}
		
		/// <summary>指定されたタグの配列サイズを計算する</summary> 
		public int Size(int type) {
			// Returns 0 for a null array or an unknown type; this is the count written in each
			// block header.
			if (type == TYPE_PRO && pros != null) {
				return pros.Length;
			} else if (type == TYPE_INT && ints != null) {
				return ints.Length;
			} else if (type == TYPE_LNG && lngs != null) {
				return lngs.Length;
			} else if (type == TYPE_STR && strs != null) {
				return strs.Length;
			} else if (type == TYPE_BIN && bins != null) {
				return bins.Length;
			}
			return 0;
		}

		/// <summary>バイナリ情報を破棄する</summary>
		public void DisposeBin(){
			if (bins != null) {
				for (int i = 0 ; i < bins.Length ; i++) {
					// Entries become empty arrays rather than null, so the array length and the
					// count reported by Size stay the same.
					bins[i] = new byte[0];
				}
			}
		}
		
		/// <summary>クローンを返す</summary>
		public override Property ToProperty(){
			// Deep copy through the copy constructor.
			return new Property(this);
		}
		
	}
}
