/*
 * Holds one technology entry parsed from a tab-separated row, plus per-game progress: discovery
 * state, the new_ mark and the current level. NewGame resets that progress and
 * Serialize/Deserialize store it as three values. Discovery goes through CheckTerm, which runs the
 * term script through apdat_ and, on success, marks the entry found and runs the find script. Load
 * must run before NewGame, because NewGame derives levelMax_ from levelCost_ and reads
 * laboLevels_.
 */
using java.io;
using java.lang;
using bririlin.unity.graph;
using bririlin.unity.util;
using game.map;

namespace data{
	public class TechnologyData : BaseData{
		/// <summary>
		/// Shared by all instances and filled by the first constructor that takes a source row; the
		/// parameterless constructor leaves it untouched.
		/// </summary>
		public static main.AppData apdat_ = null;
		public string name_;
		public int icon_;
		public int[] laboLevels_;
		public int[] levelCost_;
		public int reinforceType_;
		public int reinforceValue_;
		public int timing_;
		public int[][] termsScript_;
		public int[][] findsScript_;
		public string explain_;
		public int level_ = 0, levelMax_ = 0;

		public const int FLAG_INIT_FIND = 0x0001;
		
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED   = 1;
		public int state_ = STATE_UNFINDED;
		public bool new_ = false;
		
		public const int ID_GT     = 0;
		public const int ID_SPORTS = 1;
		public const int ID_RACING = 2;
		public const int ID_RALLY  = 3;

		public TechnologyData(){
		}

		public TechnologyData(int id, string src){
			if(apdat_ == null) apdat_ = main.AppData.GetInstance();
			Load(id, src);
		}

		/// <summary>
		/// Columns are read in a fixed order, with idx advancing once per field, so a row needs all
		/// eleven columns or the indexing throws.
		/// </summary>
		public void Load(int id, string src){
			int idx = 0;
			string[] splitValues = StringUtil.Split(src, "\t");
			id_ = id;
			name_ = splitValues[idx++];
			icon_ = JInteger.ParseInt(splitValues[idx++]);
			laboLevels_ = main.Util.GetIntArray(splitValues[idx++]);
			levelCost_ = main.Util.GetIntArray(splitValues[idx++]);
			reinforceType_ = JInteger.ParseInt(splitValues[idx++]);
			reinforceValue_ = JInteger.ParseInt(splitValues[idx++]);
			timing_ = JInteger.ParseInt(splitValues[idx++]);
			termsScript_ = EventData.ReadScript(splitValues[idx++]);
			findsScript_ = EventData.ReadScript(splitValues[idx++]);
			explain_ = splitValues[idx++];
			flag_ = JInteger.ParseInt(splitValues[idx++]);
		}

		/// <summary>
		/// Only the step from unfound to found sets new_, so finding an already found entry again
		/// does not mark it new again.
		/// </summary>
		public void ChangeState(int state){
			if(state_ == STATE_UNFINDED && state == STATE_FINDED){
				new_ = true;
			}
			state_ = state;
		}

		public override void NewGame(){
			state_ = TechnologyData.STATE_UNFINDED;
			new_ = false;
			level_ = 0;
			// levelMax_ becomes one past the last index whose cost is not -1, so costs {100, 200,
			// -1} give 2; if every cost is -1 it keeps its previous value.
			for(int i = levelCost_.Length - 1;0 <= i;i--){
				if(levelCost_[i] == -1) continue;
				levelMax_ = i + 1;
				break;
			}
			ChangeState(TechnologyData.STATE_UNFINDED);

			// 発見済みの検査
			if(Check(TechnologyData.FLAG_INIT_FIND) || laboLevels_[0] == 1 || laboLevels_[1] == 1){
				ChangeState(TechnologyData.STATE_FINDED);
			}
		}

		/// <summary>
		/// Reads state, new_ and level in the same order Serialize writes them.
		/// </summary>
		public override void Deserialize(InputStream stream){
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			level_ = StreamUtil.ReadByte(stream);
		}

		public override void Serialize(OutputStream os){
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteByte(os, (sbyte)level_);
		}

		public override int GetTiming(){
			return timing_;
		}
		
		/// <summary>
		/// A true result already marks the entry found and runs the find script with a popup.
		/// </summary>
		public override bool CheckTerm(){
			bool result = apdat_.CheckTermScript(termsScript_);
			if(result) Find();
			return result;
		}

		public override bool CheckNotFind(){
			return state_ == STATE_UNFINDED;
		}

		public void Find(){
			Find(true);
		}
		
		public void Find(bool popup){
			ChangeState(STATE_FINDED);
			apdat_.ExecuteScript(findsScript_, popup, name_);
		}

		// 開発可能な最大Ｌｖを取得
		public int GetLevelLimit(Building labo = null){
			// With no building passed, picks the highest-level building in modelBuildings_[204]
			// (the first one on ties), then walks down from its level to 0 and returns the first
			// in-range laboLevels_ entry that is not -1. For example, {1, -1, 3} gives 3 at level
			// 2, and 1 at level 1, where index 1 is -1. With no buildings the walk starts at index
			// 0.
			main.AppData apdat = main.AppData.GetInstance();
			if(apdat.mapFactory_ == null) return 0;
			if(labo == null){
				for(int i = 0;i < apdat.mapFactory_.modelBuildings_[204].Count;i++){
					if(labo == null || labo.level_ < apdat.mapFactory_.modelBuildings_[204][i].level_){
						labo = apdat.mapFactory_.modelBuildings_[204][i];
					}
				}
			}
			int tmpLevel = 0;
			if(labo != null){
				tmpLevel = labo.level_;
			}
			for(int i = tmpLevel;0 <= i;i--){
				if(i < laboLevels_.Length && laboLevels_[i] != -1){
					return laboLevels_[i];
				}
			}
			return 0;
		}

		// 開発可能な最大Ｌｖを取得
		public int GetLevelMax(){
			return levelMax_;
		}
		
		// 開発にかかる費用を取得
		public int GetLevelUpCost(){
			// -1 once level_ has reached the end of levelCost_.
			if(level_ < levelCost_.Length){
				return levelCost_[level_];
			}
			return -1;
		}

		// 技術による数値の増加量を取得
		public int GetReinforceValue(int level = -1){
			// A reinforceType_ of -1 yields 0; otherwise the level defaults to level_ and is
			// passed with 0, reinforceValue_ and levelMax_ to Graph.Easing.
			if(reinforceType_ == -1) return 0;
			if(level == -1) level = level_;
			return Graph.Easing(0, reinforceValue_, levelMax_, level);
		}
	}
}
