/*
 * Describes one body style read from a tab-separated row, plus three per-save limits. NewGame
 * resets the limits, and Serialize and Deserialize store them as 16-bit values. The id comes in
 * through the constructor because Load reads no id column.
 */
using System;

using main;

using bririlin.unity.util;
using java.lang;

namespace data
{
//──────────────────────────────────────────────────────┐
//ボディースタイルデータ処理.                                        │
//                                                      │
//──────────────────────────────────────                │
	public class BodyStyleData : BaseData
	{
		private static AppData apdat_;

		public string name_;
		public string omit_;
		public int icon_;

		public int masterly_;

		public string explain_;

		public int gradeLimit_;
		/// <summary>
		/// These defaults match NewGame, so an object that never runs NewGame still starts at 0, 99
		/// and 1.
		/// </summary>
		public int levelLimit_ = 99;
		public int levelHigh_ = 1;

		public const int ID_GT = 0;
		public const int ID_SPORTS = 1;
		public const int ID_RACING = 2;
		public const int ID_RALLY = 3;

		public BodyStyleData (int id, string src):base() {
			id_ = id;

			Load(src);
		}

		/**
		 * 新規設定.
		 */
		public override void NewGame() {
			gradeLimit_ = 0;
			levelLimit_ = 99;
			levelHigh_ = 1;
		}

		/**
		 * データを読み込みます.
		 */
		public void Load(string src) {
			if(apdat_ == null) apdat_ = AppData.GetInstance();
			int readPoint = 0;
			string[] ss = StringUtil.Split(src, "\t");
			name_ = ss[readPoint++];
			omit_ = ss[readPoint++];
			icon_ = JInteger.ParseInt(ss[readPoint++]);
			
			masterly_ = JInteger.ParseInt(ss[readPoint++]);
			
			explain_ = ss[readPoint++];
			
			flag_ = JInteger.ParseInt(ss[readPoint++]);
		}

		/**
		 * 保存.
		 */
		public override void Serialize(java.io.OutputStream os) {
			// Each value is cast to short, so anything outside -32768..32767 wraps when saved.
			StreamUtil.WriteShort(os, (short)gradeLimit_);

			StreamUtil.WriteShort(os, (short)levelLimit_);
			StreamUtil.WriteShort(os, (short)levelHigh_);
		}
		
		/**
		 * 復元.
		 */
		public override void Deserialize(java.io.InputStream stream) {
			// gradeLimit_ is always read. levelLimit_ and levelHigh_ are read only when
			// save_.ints[13] is at least 27; otherwise they keep their current values. apdat_ is
			// set by Load, which the constructor runs.
			gradeLimit_ = StreamUtil.ReadShort(stream);

			//肉付け1回目の追加データ
			if(apdat_.save_.ints[13] >= 27) {
				levelLimit_ = StreamUtil.ReadShort(stream);
				levelHigh_ = StreamUtil.ReadShort(stream);
			}
		}
	}
}
