/*
 * Holds one skill, ability or feature definition read from a tab-separated line, plus its found
 * and new state. A script column selects a Script member and its arguments. GetValue and
 * GetLevelupData derive the effect at a level and the point cost of the next level. AddValue
 * applies an effect to a base number either as a percentage or as a flat addition, deciding by the
 * skill's ratio flag or by the IsRatio table keyed by Script. Serialize and Deserialize save the
 * state, the new marker and debug_ in a fixed order.
 */
using System;
using System.Collections.Generic;
using java.io;
using java.lang;
using data;
using form;
using game;
using game.map;
using bririlin;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.component;
using bririlin.unity.util;
using main;
using UnityEngine;
using bririlin.unity.system;
namespace data
{
	public class SkillData : BaseData
	{

		/// <summary>
		/// Member values are the numbers stored in the data's script column and the keys of the
		/// IsRatio table. None is -1 and DevSpeed is 0, so inserting or reordering members changes
		/// what loaded data means.
		/// </summary>
		public enum Script
		{
			None = -1,
			DevSpeed = 0,
			DevAccel,
			DevCurve,

			DrvSpeed,
			DrvAccel,
			DrvCurve,

			Training,
			Audience,
			Prize,
			Build,
			Experience,
			Product,
			Design,
			Experimenter,
			TestDriver,
			Discount,

			GTCar,
			RallyCar,
			SportsCar,
			RacingCar,

			Engine,
			Tire,
			Turbo,
			Wing,
			Guard,
			SlipStream,
			StartDash,
			StartGrid,

			Vit,
			Int,
			Tec,
			Analysis,
			Agi,
			Chr,

			ResearchPoint,
			RepairUp,

			SmallCar,
			LargeCar,

			SubBoost,
			CrapTraveling,
			StreamlinedShape,
			LowSpeedTorque,

			SyntheticBonus,

			Tackle,
			RocketStart,
			DownForce,

			TakeOff,

			CarAccel,
			CarSpeed,
			CarCurve,
			CarBoost,
			CarAero,

			DevelopUp,
		}
		private static AppData apdat_ = null;
		public string name_;
		public int icon_;
		public int type_;
		public int learners_;
		public int rank_;
		public int levelMax_;
		public long putInterval_;
		public int[] values_;
		public int time_;
		public Script script_;
		public int[] scriptArgs_;
		public string explain_;

		public const int FLAG_DRIVER_ABILITY = 1;
		public const int FLAG_MECHANIC_ABILITY = 2;
		public const int FLAG_TO_DRIVER = 4;
		public const int FLAG_RATIO = 8;
		public const int FLAG_SEASON_BONUS = 16;


		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public int state_;
		public bool new_;

		public int sort_;

		public const int TYPE_ABILITY = 0;
		public const int TYPE_SKILL = 1;
		public const int TYPE_FEATURE = 2;

		public const int LEARN_DRIVER = 1;
		public const int LEARN_MECHANIC = 2;

		/// <summary>
		/// Built on the first IsRatio call and shared by every skill.
		/// </summary>
		private static Dictionary<Script,bool> scriptIsRatio_;

		public bool debug_;
		
		public SkillData ()
		{
		}

		public SkillData (string src)
		{
			Load (src);
		}
		
		public override void NewGame ()
		{
			new_ = false;
			ChangeState (STATE_UNFINDED);
		}

		public void Load (string src)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}
			int index = 0;
			// Columns are read in a fixed order. A script column of {6, 20, 5} gives
			// Script.Training with arguments {20, 5}; an empty column gives Script.None with no
			// arguments.
			string[] parts = StringUtil.Split (src, "\t");
			id_ = JInteger.ParseInt (parts [index++]);
			name_ = parts [index++];
			icon_ = JInteger.ParseInt (parts [index++]);
			type_ = JInteger.ParseInt (parts [index++]);
			learners_ = JInteger.ParseInt (parts [index++]);
			rank_ = JInteger.ParseInt (parts [index++]);
			levelMax_ = JInteger.ParseInt (parts [index++]);
			putInterval_ = JLong.ParseLong (parts [index++]);
			values_ = AppData.GetIntArray (parts [index++]);
			time_ = JInteger.ParseInt (parts [index++]);
			int[] scripts = AppData.GetIntArray (parts [index++]);
			if (scripts.Length == 0) {
				script_ = Script.None;
				scriptArgs_ = new int[0];
			} else {
				script_ = (Script)scripts [0];
				scriptArgs_ = new int[scripts.Length - 1];
				if (scriptArgs_.Length > 0) {
					Array.Copy (scripts, 1, scriptArgs_, 0, scriptArgs_.Length);
				}
			}
			explain_ = parts [index++];
			flag_ = JInteger.ParseInt (parts [index++]);
		}

		public int GetValue (int level = 1)
		{
			// Passes values_[0] and values_[1] with levelMax_ - 1 steps and position level - 1.
			// Level 1 is position 0 and levelMax_ is the last step, and values_ needs at least two
			// entries.
			return Graph.Easing (values_ [0], values_ [1], levelMax_ - 1, level - 1);
		}
		
		public void ChangeState (int state)
		{
			// new_ is raised only on the change from unfound to found, so finding the skill again
			// does not mark it new again.
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
			}
			state_ = state;
		}
		
		public override void Serialize (OutputStream os)
		{
			// The field order must match Deserialize: a short state, then new_, then debug_.
			StreamUtil.WriteShort (os, (short)state_);
			StreamUtil.WriteBoolean (os, new_);
			StreamUtil.WriteBoolean (os, debug_);
		}
		
		public override void Deserialize (InputStream stream)
		{
			state_ = StreamUtil.ReadShort (stream);
			new_ = StreamUtil.ReadBoolean (stream);
			debug_ = StreamUtil.ReadBoolean (stream);
		}

		public int GetLevelupData (Character chara, int nextLevel = -1)
		{
			// Defaults to the level after the character's current level in this skill. A result of
			// -1 means the skill is already at levelMax_.
			if (nextLevel == -1) {
				nextLevel = chara.skillLevels_ [id_] + 1;
			}
			if (nextLevel > levelMax_) {
				return -1;
			}
			// r grows with both rank and level. Rank 2 and next level 3 give r = 3 and pt = 15 +
			// 15 + 90 = 120 before rounding; the rounded value is floored to a multiple of 5 and
			// capped at 999.
			int r = rank_ - 1 + (nextLevel - 1);
			int pt = 15 + ( r * 5 + r * r * 10);
			pt = AppData.ClampMax (Util.GetRoundValue (pt) / 5 * 5, 999);
			return pt;
		}

		public static bool IsRatio (Script script)
		{
			// Scripts missing from this table count as flat values. These include the Dev and Drv
			// members, Vit through Chr, Design, Experimenter, TestDriver, TakeOff, the Car members
			// and DevelopUp.
			if (scriptIsRatio_ == null) {
				scriptIsRatio_ = new Dictionary<Script, bool> ();
				scriptIsRatio_ [Script.Training] = true;
				scriptIsRatio_ [Script.Audience] = true;
				scriptIsRatio_ [Script.Prize] = true;
				scriptIsRatio_ [Script.Build] = true;
				scriptIsRatio_ [Script.Experience] = true;
				scriptIsRatio_ [Script.Product] = true;
				scriptIsRatio_ [Script.Discount] = true;
				scriptIsRatio_ [Script.GTCar] = true;
				scriptIsRatio_ [Script.RallyCar] = true;
				scriptIsRatio_ [Script.SportsCar] = true;
				scriptIsRatio_ [Script.RacingCar] = true;
				scriptIsRatio_ [Script.Engine] = true;
				scriptIsRatio_ [Script.Tire] = true;
				scriptIsRatio_ [Script.Turbo] = true;
				scriptIsRatio_ [Script.Wing] = true;
				scriptIsRatio_ [Script.Guard] = true;
				scriptIsRatio_ [Script.SlipStream] = true;
				scriptIsRatio_ [Script.StartDash] = true;
				scriptIsRatio_ [Script.StartGrid] = true;
				scriptIsRatio_ [Script.ResearchPoint] = true;
				scriptIsRatio_ [Script.RepairUp] = true;
				scriptIsRatio_ [Script.SmallCar] = true;
				scriptIsRatio_ [Script.LargeCar] = true;
				scriptIsRatio_ [Script.SubBoost] = true;
				scriptIsRatio_ [Script.CrapTraveling] = true;
				scriptIsRatio_ [Script.StreamlinedShape] = true;
				scriptIsRatio_ [Script.LowSpeedTorque] = true;
				scriptIsRatio_ [Script.SyntheticBonus] = true;
				scriptIsRatio_ [Script.Tackle] = true;
				scriptIsRatio_ [Script.RocketStart] = true;
				scriptIsRatio_ [Script.DownForce] = true;
			}
			bool is_;
			if (scriptIsRatio_.TryGetValue (script, out is_)) {
				return is_;
			}
			return false;
		}

		
		public static int AddValue (SkillData skill, int from, int value)
		{
			// The 8 tested here equals FLAG_RATIO. A ratio value scales from by a percentage with
			// integer truncation, so 200 with 15 gives 230; a flat value adds, giving 215.
			if (skill.Check (8)) {
				from = from * (100 + value) / 100;
			} else {
				from += value;
			}
			return from;
		}

		public static int AddValue (SkillData.Script script, int from, int value)
		{
			// Same rule as the overload above, chosen by IsRatio instead of the skill's flag. A
			// base of 7 with a ratio of 10 gives 77 / 10, truncated to 7.
			if (IsRatio (script)) {
				from = from * (100 + value) / 100;
			} else {
				from += value;
			}
			return from;
		}

		public const int ID_COACHING = 0;
		public const int ID_ASSET_MAMAGE = 1;
		public const int ID_RESEARCHE = 2;
		public const int ID_COOKING = 3;
		public const int ID_CONCERT = 4;
		public const int ID_SEEK_ITEM = 5;
		public const int ID_REPAIR = 6;

		public const int ID_MUTILATION = 73;
		public const int ID_SAFETY = 74;

		public const int ID_DISPATCH = 78;

		public const int ID_1MONTH_BONUS = 81;
		public const int ID_SPRING_BONUS = 93;
		public const int ID_SUMMER_BONUS = 94;
		public const int ID_AUTUMN_BONUS = 95;
		public const int ID_WINTER_BONUS = 96;

		public const int ID_HEAPUP = 113;
		public const int ID_CHEER = 114;
		public const int ID_ANALYZE = 115;
		public const int ID_HEAL = 116;
		public const int ID_STUDY = 117;
		public const int ID_DRIFT = 118;
		public const int ID_STARTDASH = 119;
		public const int ID_SLIPSTREAM = 120;
		public const int ID_BOOST = 121;
		public const int ID_GRANDPRIX = 122;
		public const int ID_SLOW_STARTER = 123;
		public const int ID_ADRENERGIC = 124;
		public const int ID_TACKLE = 125;
		public const int ID_SENSITIVE_COLD = 126;
		public const int ID_SENSITIVE_HEAT = 127;
		public const int ID_MY_PACE = 128;
		public const int ID_ESCAPE = 129;
		public const int ID_NIGHT = 130;
		public const int ID_LAST_SPURT = 131;
		public const int ID_FEEDBACK = 132;
		public const int ID_TOUGH = 133;
		public const int ID_TIMETRIAL = 134;
		public const int RACE_ANALYZE_POWER = 3;
	}
}
