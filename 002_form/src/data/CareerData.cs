/*
 * Parses one tab-separated record into career fields and tracks whether that career has been found
 * by the player. Load fills the fixed fields, NewGame resets the found state from the record's
 * flag, and ChangeState marks new_ when a career is first found. Only state_ and new_ are saved by
 * Serialize and restored by Deserialize.
 */
using System;
using bririlin.unity.util;
using main;

namespace data
{
	public class CareerData : BaseData
	{
		/// <summary>
		/// Shared by all instances and fetched by the first Load, which every constructor call
		/// runs, so GetSKill can use it.
		/// </summary>
		static AppData apdat_;

		public string name_;
		public string call_;
		public int[] body_;
		public int[] cap_;
		public int money_;
		public int point_;
		public int skill_;
		public int aub_;
		public string explain_;

		public const int FLAG_INIT_FIND = 1;

		/// <summary>不公開</summary>
		public const int STATE_UNFINDED = 0;
		/// <summary>公開</summary>
		public const int STATE_FINDED = 1;

		public int state_;
		public bool new_;

		//==================================================================
		public CareerData(string src)
			: base()
		{
			Load(src);
		}

		//==================================================================
		public override void NewGame()
		{
			new_ = false;
			// Resetting to unfound first makes the next call count as a find, so a record passing
			// Check(FLAG_INIT_FIND) starts found with new_ true.
			ChangeState(STATE_UNFINDED);

			if (Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
			}
		}

		//==================================================================
		public void Load(string src)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}

			int idx = 0;

			// Columns are read in a fixed order of eleven: id, name, call, two int arrays, four
			// ints, explain, flag.
			string[] t = StringUtil.Split(src, "\t");
			id_ = java.lang.JInteger.ParseInt(t[idx++]);
			name_ = t[idx++];
			call_ = t[idx++];
			body_ = Util.GetIntArray(t[idx++]);
			cap_ = Util.GetIntArray(t[idx++]);
			money_ = java.lang.JInteger.ParseInt(t[idx++]);
			point_ = java.lang.JInteger.ParseInt(t[idx++]);
			skill_ = java.lang.JInteger.ParseInt(t[idx++]);
			aub_ = java.lang.JInteger.ParseInt(t[idx++]);
			explain_ = t[idx++];
			flag_ = java.lang.JInteger.ParseInt(t[idx++]);
		}

		//==================================================================
		public void ChangeState(int state)
		{
			// Only the unfound-to-found change sets new_; no other change touches it.
			if (state_ == STATE_UNFINDED && state == STATE_FINDED)
			{
				new_ = true;
			}
			state_ = state;
		}

		//==================================================================
		public SkillData GetSKill()
		{
			return apdat_.skillData_[skill_];
		}

		//==================================================================
		public override void Serialize(java.io.OutputStream os)
		{
			// Deserialize reads the short and then the boolean in this same order.
			StreamUtil.WriteShort(os, (short)state_);
			StreamUtil.WriteBoolean(os, new_);
		}

		//==================================================================
		public override void Deserialize(java.io.InputStream _is)
		{
			state_ = StreamUtil.ReadShort(_is);
			new_ = StreamUtil.ReadBoolean(_is);
		}
	}
}
