/*
 * Holds one part category's name, icon, offset, description and flag bits from a tab-separated
 * row, plus per-save discovery state and grade and level limits. PartsData looks up its category
 * by type id and reads icon_, Check and levelLimit_ from it. NewGame resets progress, and
 * Serialize and Deserialize store it in the same order.
 */
using System.Resources;
using java.io;
using java.lang;
using bririlin.unity.util;
using main;

namespace data {
	public class PartsTypeData : BaseData {
		static AppData apdat_;

		public string name_;
		public int icon_;
		public int offset_;
		public string explain_;

		public const int FLAG_INIT_FIND = 1;
		public const int FLAG_UNIQUE = 2;
		public const int FLAG_COVER = 4;
		public const int FLAG_EQUIP = 8;
		public const int FLAG_MAIN = 16;
		public const int FLAG_COMPOSE = 32;

		public const int ID_TIRE = 0;
		public const int ID_ENGINE = 1;
		public const int ID_GEAR = 2;
		public const int ID_CPU = 3;
		public const int ID_TURBO = 4;
		public const int ID_WING = 5;
		public const int ID_CHASSIS = 6;
		public const int ID_BREAK = 7;
		public const int ID_SUSPENSION = 8;
		public const int ID_NITRO = 9;
		public const int ID_OPTION = 10;
		/// <summary>
		/// Indexed by the ID_ constants, one entry per category from ID_TIRE to ID_OPTION.
		/// </summary>
		public static SkillData.Script[] PARTS_SCRIPT = {
			SkillData.Script.Tire, SkillData.Script.Engine, SkillData.Script.None,
			SkillData.Script.None, SkillData.Script.Turbo, SkillData.Script.Wing,
			SkillData.Script.None, SkillData.Script.None, SkillData.Script.None,
			SkillData.Script.None, SkillData.Script.None,
		};

		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;

		public int state_;
		public bool new_;
		public int gradeLimit_;
		/// <summary>
		/// Initial values also serve as the defaults for saves that do not store these fields.
		/// </summary>
		public int levelLimit_ = 99;
		public int levelHigh_ = 1;
		public int equipMax_;

		public PartsTypeData(int id, string src) {
			id_ = id;
			// id_ must be set before Load, which reads no id from src but uses id_ to pick
			// equipMax_.
			Load(src);
		}

		public void Load(string src) {
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			int i = 0;

			string[] token = StringUtil.Split(src, "\t");
			name_ = token[i ++];
			icon_ = JInteger.ParseInt(token[i ++]);
			offset_ = JInteger.ParseInt(token[i ++]);
			explain_ = token[i ++];
			flag_ = JInteger.ParseInt(token[i ++]);
			// Every category allows one equipped part except ID_OPTION, whose -1 is stored
			// instead.
			equipMax_ = 1;
			if (id_ == ID_OPTION) {
				equipMax_ = -1;
			}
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
			gradeLimit_ = 0;
			levelLimit_ = 99;
			levelHigh_ = 1;
			ChangeState(STATE_UNFINDED);
			if (Check(FLAG_INIT_FIND)) {
				ChangeState(STATE_FINDED);
			}
		}

		public override void Deserialize(InputStream stream) {
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			gradeLimit_ = StreamUtil.ReadShort(stream);
			// Saves where ints[13] is below 27 lack these two fields, so levelLimit_ and
			// levelHigh_ keep their current values.
			if (apdat_.save_.ints[13] >= 27) {
				levelLimit_ = StreamUtil.ReadShort(stream);
				levelHigh_ = StreamUtil.ReadShort(stream);
			}
		}

		public override void Serialize(OutputStream os) {
			StreamUtil.WriteByte(os, (sbyte) state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteShort(os, (short) gradeLimit_);
			// Always written even though Deserialize reads them conditionally, so the two methods
			// must stay in the same order.
			StreamUtil.WriteShort(os, (short) levelLimit_);
			StreamUtil.WriteShort(os, (short) levelHigh_);
		}
	}
}
