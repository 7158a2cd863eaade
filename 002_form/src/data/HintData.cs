/*
 * Parses one tab-separated hint row (id, text, ratio, force, a condition script and flags) and
 * holds its per-save progress. The condition script is decoded with EventData.ReadScript. NewGame
 * resets the hint to unfound but marks it found at once when it has no conditions. Serialize and
 * Deserialize store state and two counters as three ints in matching order.
 */
using System;
using bririlin;
using bririlin.unity.util;
using main;

namespace data
{
	public class HintData : BaseData
	{
		/// <summary>
		/// Shared by all hints and set by whichever constructor runs first.
		/// </summary>
		private static AppData apdat_;

		public String text_;
		public int ratio_;
		public int force_;
		public int[][] termScript_;
	
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public int state_;
		public int count_;
		public int notCount_;
	
		public const int FLAG_PRIORITY = 1;
		public const int FLAG_JP_ONLY = 2;

		public HintData ()
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}
		}

		public HintData (String src)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}

			Load (src);
		}

		public override void NewGame ()
		{
			state_ = STATE_UNFINDED;

			// A hint with no condition commands counts as found from the start. termScript_ must
			// already be loaded, because it is null after the parameterless constructor.
			if (termScript_.Length <= 0) {
				ChangeState (STATE_FINDED);
			}
		}

		public void Load (String src)
		{
			int ri = 0;
			String[] tokens = StringUtil.Split (src, "\t");
			id_ = java.lang.JInteger.ParseInt (tokens [ri++]);
			text_ = tokens [ri++];
			ratio_ = java.lang.JInteger.ParseInt (tokens [ri++]);
			force_ = java.lang.JInteger.ParseInt (tokens [ri++]);
			termScript_ = EventData.ReadScript (tokens [ri++]);
			flag_ = java.lang.JInteger.ParseInt (tokens [ri++]);

			// When Check reports FLAG_JP_ONLY and the language is not Japanese, ratio_ is set to
			// 0.
			if (Check (FLAG_JP_ONLY)) {
				if (Language.Japanese () == false) {
					ratio_ = 0;
				}
			}
		}

		public void ChangeState (int state)
		{
			state_ = state;
		}

		public override void Serialize (java.io.OutputStream stream)
		{
			// This write order must stay the same as the read order in Deserialize, or saved
			// values land in the wrong fields.
			StreamUtil.WriteInt (stream, state_);
			StreamUtil.WriteInt (stream, count_);
			StreamUtil.WriteInt (stream, notCount_);
		}

		public override void Deserialize (java.io.InputStream stream)
		{
			state_ = StreamUtil.ReadInt (stream);
			count_ = StreamUtil.ReadInt (stream);
			notCount_ = StreamUtil.ReadInt (stream);
		}
	}
}
