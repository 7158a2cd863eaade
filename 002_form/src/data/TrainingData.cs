/*
 * Holds one training entry parsed from a tab-separated row, with discovery state and the new_ mark
 * as per-game progress saved as two values. CheckTerm runs the term script through the shared
 * apdat_ and, on success, Find marks the entry found, pushes a SubForm onto apdat_ and runs the
 * exec script with a popup. GetSeb and GetOffset map animation_ to a fixed number and to position
 * offsets for the training motion, and GetCost delegates to the Character.
 */
using java.io;
using java.lang;
using bririlin.unity.util;
using form;
using main;

namespace data{
	public class TrainingData : BaseData{
		/// <summary>
		/// Shared by all instances and set by whichever constructor runs first.
		/// </summary>
		private static AppData apdat_ = null;
		public static readonly int[] TRAINING_TO_STATUS = {
				0, 1, 2, 3, 4, 5
			};

		public string name_;
		public int     icon_;
		public int[][] effect_;
		public int     animation_;
		public int     cost_;
		public int     stamina_;
		public int     timing_;
		public int[][] termsScript_;
		public int[][] execsScript_;
		public string  explain_;

		public const int EFFECT_STR = 0;
		public const int EFFECT_AGI = 1;
		public const int EFFECT_TEC = 2;
		public const int EFFECT_INT = 3;
		public const int EFFECT_ANALYSIS = 4;
		public const int EFFECT_CHR = 5;
		public const int EFFECT_END = 6;

		public const int EFFP_UP = 0;
		public const int EFFP_MAX = 1;

		public const int FLAG_INIT_FIND = 0x0001;

		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED   = 1;
		public int state_ = STATE_UNFINDED;
		public bool new_ = false;

		public const int ANIMATION_TRAINING = 0;
		public const int ANIMATION_STUDY    = 1;
		public const int ANIMATION_DANCE    = 2;
		public const int ANIMATION_ARBEIT   = 3;
		public const int ANIMATION_DRIVE    = 4;
		public const int ANIMATION_HIKING   = 5;
		public const int ANIMATION_CYCRING  = 6;
		public const int ANIMATION_BOOTCAMP = 7;
		public const int ANIMATION_SIRAHA   = 8;
		public const int ANIMATION_ROPE     = 9;
		public const int ANIMATION_YOGA     = 10;
		public const int ANIMATION_HIYOKO   = 11;
		public const int ANIMATION_SAUNA     = 12;
		public const int ANIMATION_RESTORE   = 13;
		public const int ANIMATION_PLANE     = 14;
		public const int ANIMATION_NASA   = 15;
		public const int ANIMATION_MOON   = 16;

		/// <summary>
		/// Leaves every parsed field at its default; Load can fill them later.
		/// </summary>
		public TrainingData(int id){
			if(apdat_ == null) apdat_ = AppData.GetInstance();
			id_ = id;
		}

		public TrainingData(int id, string src){
			if(apdat_ == null) apdat_ = AppData.GetInstance();
			id_ = id;
			Load(src);
		}

		/// <summary>
		/// new_ is cleared before ChangeState, so a mark left from an earlier game does not
		/// survive; only the FLAG_INIT_FIND bit makes the entry found from the start.
		/// </summary>
		public override void NewGame(){
			new_ = false;
			ChangeState(STATE_UNFINDED);

			// 発見済みの検査
			if(Check(FLAG_INIT_FIND)){
				ChangeState(STATE_FINDED);
			}
		}

		/// <summary>
		/// Expects twelve tab-separated columns; the first column overwrites the id given to the
		/// constructor.
		/// </summary>
		public void Load(string src){
			int idx = 0;
			string[] splitValues = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(splitValues[idx ++]);
			name_ = splitValues[idx ++];
			icon_ = JInteger.ParseInt(splitValues[idx ++]);
			effect_ = AppData.GetInt2Array(splitValues[idx ++]);
			animation_ = JInteger.ParseInt(splitValues[idx ++]);
			cost_ = JInteger.ParseInt(splitValues[idx ++]);
			stamina_ = JInteger.ParseInt(splitValues[idx ++]);
			timing_ = JInteger.ParseInt(splitValues[idx ++]);
			termsScript_ = EventData.ReadScript(splitValues[idx ++]);
			execsScript_ = EventData.ReadScript(splitValues[idx ++]);
			explain_ = splitValues[idx ++];
			flag_ = JInteger.ParseInt(splitValues[idx ++]);
		}

		/// <summary>
		/// Only the step from unfound to found sets new_; other changes leave it as it is.
		/// </summary>
		public void ChangeState(int state){
			if(state_ == STATE_UNFINDED && state == STATE_FINDED){
				new_ = true;
			}
			state_ = state;
		}

		/// <summary>
		/// The state is written as a short, unlike TechnologyData's byte, and Deserialize must read
		/// the same two values in this order.
		/// </summary>
		public override void Serialize(OutputStream os){
			StreamUtil.WriteShort(os, (short)state_);
			StreamUtil.WriteBoolean(os, new_);
		}

		public override void Deserialize(InputStream stream){
			state_ = StreamUtil.ReadShort(stream);
			new_ = StreamUtil.ReadBoolean(stream);
		}

		public override int GetTiming(){
			return timing_;
		}

		public override bool CheckTerm(){
			bool result = apdat_.CheckTermScript(termsScript_);
			if(result) Find();
			return result;
		}

		public override bool CheckNotFind(){
			return state_ == STATE_UNFINDED;
		}

		/// <summary>
		/// Unlike TechnologyData.Find, this always pushes SubForm(52) with list1_ {5, id_} before
		/// running the exec script with popup set to true.
		/// </summary>
		public void Find(){
			ChangeState(STATE_FINDED);
			SubForm sub = new SubForm(52);
			sub.list1_ = new int[]{5, id_};
			apdat_.Push(sub);
			apdat_.ExecuteScript(execsScript_, true, name_);
		}

		// トレーニングモーションのＳＥＢ番号を取得
		public int GetSeb(){
			if(animation_ == ANIMATION_TRAINING){
				return 18;
			} else if(animation_ == ANIMATION_STUDY){
				return 19;
			} else if(animation_ == ANIMATION_DANCE){
				return 21;
			} else if(animation_ == ANIMATION_ARBEIT){
				return 20;
			} else if(animation_ == ANIMATION_HIKING){
				return 72;
			} else if(animation_ == ANIMATION_CYCRING){
				return 64;
			} else if(animation_ == ANIMATION_BOOTCAMP){
				return 65;
			} else if(animation_ == ANIMATION_SIRAHA){
				return 66;
			} else if(animation_ == ANIMATION_ROPE){
				return 68;
			} else if(animation_ == ANIMATION_YOGA){
				return 73;
			} else if(animation_ == ANIMATION_HIYOKO){
				return 74;
			} else if(animation_ == ANIMATION_SAUNA){
				return 67;
			} else if(animation_ == ANIMATION_RESTORE){
				return 69;
			} else if(animation_ == ANIMATION_PLANE){
				return 70;
			} else if(animation_ == ANIMATION_NASA){
				return 71;
			} else if(animation_ == ANIMATION_MOON){
				return 75;
			}
			return -1;
		}

		// トレーニングモーションのずれを取得
		private static int[] GetOffsetResult_ = new int[3];

		/// <summary>
		/// Returns the same array each time after zeroing it, so callers must read or copy it
		/// before the next call. Only SIRAHA (index 0 = 8), RESTORE (index 0 = 5) and ROPE (index 2
		/// = 20) get non-zero values.
		/// </summary>
		public int[] GetOffset(){
			int[] result = GetOffsetResult_;
			result[0] = result[1] = result[2] = 0;
			if(animation_ == ANIMATION_SIRAHA){
				result[0] = 8;
			}
			if(animation_ == ANIMATION_RESTORE){
				result[0] = 5;
			}
			if(animation_ == ANIMATION_ROPE){
				result[2] = 20;
			}
			return result;
		}

		/// <summary>
		/// The cost comes from the character, not from cost_.
		/// </summary>
		public int GetCost(Character chara){
			return chara.GetTrainingCost(this);
		}
	}
}
