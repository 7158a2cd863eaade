/*
 * Holds a part feature's name, ratio, value and description, parsed from a tab-separated row, plus
 * its discovery state and new flag, which are reset by NewGame and persisted as one byte and one
 * boolean.
 */
using data;
using java.io;
using java.lang;
using bririlin.unity.util;
using main;

namespace data {
	public class PartsFeatureData : BaseData {
		static AppData apdat_;

		public string name_;
		public int ratio_;
		public int value_;
		public string explain_;
		
		public const int FLAG_INIT_FIND = 1;

		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;

		public int state_;
		public bool new_;

		public const int ID_CHARM = 0;
		public const int ID_ECO = 1;
		public const int ID_EXP = 2;
		public const int ID_PRIZE = 3;


		public PartsFeatureData(int id, string src) {
			// Load replaces this with the first column of src.
			id_ = id;
			Load(src);
		}

		public void Load(string src) {
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			int i = 0;

			string[] token = StringUtil.Split(src, "\t");
			id_ = int.Parse(token[i ++]);
			name_ = token[i ++];
			ratio_ = int.Parse(token[i ++]);
			value_ = int.Parse(token[i ++]);
			explain_ = token[i ++];
			flag_ = JInteger.ParseInt(token[i ++]);
		}

		public void ChangeState(int state) {
			// 未発見->発見時
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
			}
			state_ = state;
		}

		public override void NewGame() {
			state_ = STATE_UNFINDED;
			new_ = false;
			// Forcing UNFINDED first means an initially found feature goes through the transition
			// and is marked new.
			ChangeState(STATE_UNFINDED);
			if (Check(FLAG_INIT_FIND)) {
				ChangeState(STATE_FINDED);
			}
		}

		public override void Deserialize(InputStream stream) {
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
		}

		public override void Serialize(OutputStream os) {
			// Field order and widths must match Deserialize.
			StreamUtil.WriteByte(os, (sbyte) state_);
			StreamUtil.WriteBoolean(os, new_);
		}
	}
}
