/*
 * Holds one car part's static definition, parsed from a tab-separated row, plus its per-save
 * progress. The progress covers discovery state, shop sale flags and per-grade acquire dates.
 * NewGame derives display and evolution tables from the parsed rows, then resets progress;
 * Serialize and Deserialize persist that progress in one shared field order. Stat values come from
 * AddPerformance, which combines a grade-based range with a level bonus scaled through LEVELBONUS
 * breakpoints. Shop listing flows from ChangeState to UpdateShopSale to StartShopSale to
 * AddShopSale, all sharing AppData's salePartsList_.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using java.io;
using java.lang;
using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.util;
using main;
using form;
using game;

namespace data {
	public class PartsData : BaseData {
		/// <summary>
		/// Shared by every instance and set lazily on the first Load or static GetPerformanceText
		/// call; most methods assume it is already set.
		/// </summary>
		static AppData apdat_;

		public string name_;
		public int type_;
		public bool isShop_;
		public bool isLottery_;

		/// <summary>
		/// Sale condition script checked by UpdateShopSale; an empty array means the part goes on
		/// sale once found.
		/// </summary>
		public int[][] saleTerms_;

		public int appearRank_;
		public sbyte[] appearTechnology_;
		int value_;
		public int rare_;
		int rank_;
		int composeExp_;

		public int image_;
		public int carImage_;
		public int imageX_;
		public int imageY_;

		public int shadowImage_;
		public int shadowSX_;
		public int shadowSY_;
		public bool shadowClip_;

		public int iconX_;
		public int iconY_;
		public int iconScale_;

		/// <summary>
		/// One row per stat: element 0 is the stat id indexing PERPARAMS, and elements 2 and 3
		/// bound the value across grades.
		/// </summary>
		public int[][] performance_;
		int fuel_;
		int weight_;
		int cost_;
		public int[][] data_;

		public string explain_;

		public const int FLAG_INIT_FIND = 1;
		public const int FLAG_FREE_LOT = 2;

		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;

		public int state_;
		public bool new_;
		public int highRecord_;
		public int sort_;
		public bool read_;

		public bool shopSale_;
		public bool shopNew_;

		/// <summary>
		/// One slot per grade, 0 meaning not yet acquired; the length set here is kept by NewGame
		/// and Deserialize.
		/// </summary>
		public long[] acquireDate_ = new long[6];
		public bool acquired_;

		public const int GRADE_MAX = 5;
		/// <summary>
		/// True when Load saw a non-negative appearance rank or any non-negative technology entry;
		/// otherwise CheckAppearTerm always fails.
		/// </summary>
		public bool isAppearTerm_;

		/// <summary>
		/// Either 0 or GRADE_MAX, used as the grade span when AddPerformance eases between a row's
		/// bounds.
		/// </summary>
		public int gradeMax_;
		public int[] displayPerformances_;
		public ItemData[] evolItems_;

		/// <summary>
		/// sort_ keeps the caller's id, while id_ is taken from the first token of src.
		/// </summary>
		public PartsData(int id, string src) {
			sort_ = id;
			Load(src);
		}

		public override void NewGame() {
			new_ = false;
			highRecord_ = 0;
			shopSale_ = false;
			shopNew_ = false;
			// Replaces the array with a new all-zero one of the same length, so no acquire date
			// carries over into a new game.
			acquireDate_ = new long[acquireDate_.Length];

			// 表示する性能パラメータを可視化
			var list = new List<int>();
			for (int i = 0; i < performance_.Length; i++) {
				int[] per = performance_[i];
				if (PERPARAMS[per[0]][3] == 1) {
					list.Add(i);
				}
			}
			displayPerformances_ = list.ToArray();

			// 高レア（☆５以上）かを判定
			gradeMax_ = 0;
			foreach (int[] per in performance_)
			{
				// A row whose two bounds are equal cannot change with grade; a single row with
				// differing bounds makes the part gradable.
				if (per[2] == per[3]) continue;
				gradeMax_ = GRADE_MAX;
				break;
			}
			// 進化パーツデータ
			var items = new List<ItemData>();
			foreach (ItemData dat in apdat_.researchItemData_) {
				int[] scr = dat.execsScript_[0];
				// Only research items whose first script row starts with 33 and names this part's
				// type (below 100) count as evolution items.
				if (scr[0] == 33 && scr[1] < 100 && type_ == scr[1]) {
					items.Add(dat);
				}
			}
			// スロット順でソート
			ArrayUtil.Sort(items, (x, y) => x.sort_- y.sort_);
			// 配列化
			evolItems_ = items.ToArray();

			// Forcing UNFINDED first makes the following FINDED call a real transition, so new_ is
			// set and UpdateShopSale runs; shopSale_ was cleared above so that sale check can
			// fire.
			ChangeState(STATE_UNFINDED);
			if (Check(FLAG_INIT_FIND)) {
				ChangeState(STATE_FINDED);
				if (isShop_) {
					StartShopSale(false);
				}
			}
		}

		public void Load(string src) {
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			int i = 0;

			// Fields are read strictly in column order; a row with too few columns throws here.
			string[] token = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(token[i ++]);
			name_ = token[i ++];
			type_ = JInteger.ParseInt(token[i ++]);
			isShop_ = JInteger.ParseInt(token[i ++]) == 1;
			isLottery_ = JInteger.ParseInt(token[i ++]) == 1;
			saleTerms_ = EventData.ReadScript(token[i ++]);
			appearRank_ = JInteger.ParseInt(token[i ++]);
			appearTechnology_ = Util.GetSByteArray(token[i ++]);
			value_ = JInteger.ParseInt(token[i ++]);
			rare_ = JInteger.ParseInt(token[i ++]);
			rank_ = JInteger.ParseInt(token[i ++]);
			composeExp_ = JInteger.ParseInt(token[i ++]);
			image_ = JInteger.ParseInt(token[i ++]);
			carImage_ = JInteger.ParseInt(token[i ++]);
			imageX_ = JInteger.ParseInt(token[i ++]);
			imageY_ = JInteger.ParseInt(token[i ++]);
			shadowImage_ = JInteger.ParseInt(token[i ++]);
			shadowSX_ = JInteger.ParseInt(token[i ++]);
			shadowSY_ = JInteger.ParseInt(token[i ++]);
			shadowClip_ = JInteger.ParseInt(token[i ++]) == 1;
			iconX_ = JInteger.ParseInt(token[i ++]);
			iconY_ = JInteger.ParseInt(token[i ++]);
			iconScale_ = JInteger.ParseInt(token[i ++]);
			performance_ = AppData.GetInt2Array(token[i ++]);
			fuel_ = JInteger.ParseInt(token[i ++]);
			weight_ = JInteger.ParseInt(token[i ++]);
			cost_ = JInteger.ParseInt(token[i ++]);
			data_ = AppData.GetInt2Array(token[i ++]);
			explain_ = token[i ++];
			flag_ = JInteger.ParseInt(token[i ++]);
			{
				// In the first "<po=" tag, removes the first 'm' or 'b' found before its closing
				// '>', e.g. "<po=m1>" becomes "<po=1>"; if no '>' follows, nothing changes.
				int idx = explain_.IndexOf("<po=");
				if (idx != -1) {
					int idxClose = explain_.IndexOf(">", idx);
					int posB = -1;
					for (int l = idx; l <= idxClose; ++l) {
						char c = explain_.CharAt(l);
						if (c == 'm' || c == 'b') {
							posB = l;
							break;
						}
					}
					if (posB != -1) {
						explain_ = explain_.SubstringJ(0, posB) + explain_.SubstringJ(posB + 1, explain_.Length);
					}
				}
			}

			if (appearRank_ >= 0) isAppearTerm_ = true;
			for (i = 0; i < appearTechnology_.Length; i++) {
				if (appearTechnology_[i] >= 0) isAppearTerm_ = true;
			}

			// A value of -1 in the data is replaced by an eased value based on rank_.
			if (value_ == -1) {
			    value_ = Graph.Easing(0, PERID_TURBO, PERID_SCHARGER , rank_, 0);
			}
        }

		/// <summary>
		/// Only the UNFINDED to FINDED change marks the part new and re-checks the shop; repeated
		/// or other changes just store the state.
		/// </summary>
		public void ChangeState(int state) {
			// 未発見->発見時
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
				UpdateShopSale();
			}

			state_ = state;
		}

		/// <summary>
		/// Deserialize reads these in exactly this order and width, so both methods must change
		/// together.
		/// </summary>
		public override void Serialize(OutputStream os) {
			StreamUtil.WriteShort(os, (short) state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteShort(os, (short) highRecord_);
			StreamUtil.WriteBoolean(os, shopSale_);
			StreamUtil.WriteBoolean(os, shopNew_);
			StreamUtil.WriteBoolean(os, acquired_);
			StreamUtil.WriteShort(os, (short) acquireDate_.Length);
			for (int i = 0; i < acquireDate_.Length; i++) {
				StreamUtil.WriteLong(os, acquireDate_[i]);
			}
		}

		public override void Deserialize(InputStream stream) {
			state_ = StreamUtil.ReadShort(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			highRecord_ = StreamUtil.ReadShort(stream);
			shopSale_ = StreamUtil.ReadBoolean(stream);
			shopNew_ = StreamUtil.ReadBoolean(stream);
			acquired_ = StreamUtil.ReadBoolean(stream);
			// Dates are cleared first, so saves where ints[13] is below 16 load with every grade
			// unacquired.
			acquireDate_ = new long[acquireDate_.Length];
			if (apdat_.save_.ints[13] >= 16) {
				int num = StreamUtil.ReadShort(stream);
				for (int i = 0; i < num; i++) {
					acquireDate_[i] = StreamUtil.ReadLong(stream);
				}
			}
		}

		public const int ID_TURBO = 150;
		public const int ID_TWIN_TURBO = 165;
		public const int ID_WING = 200;
		public const int ID_SCHARGER = 160;

		/// <summary>
		/// Column indexes into a performance_ row.
		/// </summary>
		public const int PERELEM_ID = 0;
		public const int PERELEM_FACTOR = PERELEM_ID + 1;
		public const int PERELEM_BASE = PERELEM_FACTOR + 1;
		public const int PERELEM_MAX = PERELEM_BASE + 1;
		public const int PERID_SPEED = 0;
		public const int PERID_ACCEL = 1;
		public const int PERID_CURVE = 2;
		public const int PERID_DURABILITY = 3;
		public const int PERID_PUBLICITY = 4;
		public const int PERID_REPAIR = 5;
		public const int PERID_ANALYSIS = 6;
		public const int PERID_EXPERIENCE = 7;
		public const int PERID_DRIVE_ASSIST = 8;
		public const int PERID_BRAKE = 9;
		public const int PERID_TURBO = 10;
		public const int PERID_SCHARGER = 11;
		public const int PERID_ONROAD = 12;
		public const int PERID_OFFROAD = 13;
		public const int PERID_WET = 14;
		public const int PERID_FROZEN = 15;
		public const int PERID_GEAR = 16;
		public const int PERID_DOWNFORCE = 17;
		public const int PERID_SLIPSTREAM = 18;
		public const int PERID_NITRO_CAP = 19;
		public const int PERID_NITRO_NUM = 20;
		public const int PERID_BOOST = 21;
		public const int PERID_POWER = 22;
		public const int PERID_FUELRATIO = 23;
		public const int PERID_SPEED_RATIO = 24;
		public const int PERID_ACCEL_RATIO = 25;
		public const int PERID_CURVE_RATIO = 26;
		
		public const int PERID_END = 27;

		public static readonly string[] PERNAMES = new string[] {
			/* 0 */ "速度",
			/* 1 */ "加速",
			/* 2 */ "ｶｰﾌﾞ",
			/* 3 */ "耐久",
			/* 4 */ "宣伝",
			/* 5 */ "修理",
			/* 6 */ "分析",
			/* 7 */ "経験",
			/* 8 */ "運転",
			/* 9 */ "ﾌﾞﾚｰｷ",
			/* 10 */ "ﾀｰﾎﾞ",
			/* 11 */ "Sﾁｬｰ",
			/* 12 */ "ｵﾝﾛｰﾄﾞ",
			/* 13 */ "ｵﾌﾛｰﾄﾞ",
			/* 14 */ "ｳｪｯﾄ",
			/* 15 */ "凍結路",
			/* 16 */ "ｷﾞﾔ",
			/* 17 */ "空力",	
			/* 18 */ "Sｽﾄﾘﾑ",
			/* 19 */ "ﾅｲﾄﾛ",
			/* 20 */ "ﾅｲﾄﾛﾀﾝｸ",
			/* 21 */ "ﾌﾞｰｽﾄ",
			/* 22 */ "速力",
			/* 23 */ "燃費",
			/* 24 */ "速度",
			/* 25 */ "加速",
			/* 26 */ "ｶｰﾌﾞ",
		};

		/// <summary>
		/// Column indexes into each PERPARAMS row; SHOW gates display in NewGame and IS_RATIO
		/// switches text to a percent format.
		/// </summary>
		public const int PERPARAM_BASE = 0;
		public const int PERPARAM_RATIO = PERPARAM_BASE + 1;
		public const int PERPARAM_SPECK = PERPARAM_RATIO + 1;
		public const int PERPARAM_SHOW = PERPARAM_SPECK + 1;
		public const int PERPARAM_NPC = PERPARAM_SHOW + 1;
		public const int PERPARAM_GOOD = PERPARAM_NPC + 1;
		public const int PERPARAM_FIX = PERPARAM_GOOD + 1;
		public const int PERPARAM_IS_RATIO = PERPARAM_FIX + 1;

		/// <summary>
		/// Indexed by stat id; AddPerformance uses column 0 as a flat score bonus, column 1 as a
		/// percent factor and column 5 as the level-bonus gate.
		/// </summary>
		public static readonly int[][] PERPARAMS = new int[][] {
			/* 0 速度 */ new int[] { 30,ID_TURBO, 1, 1, 0, 1, 0, 0 },
			/* 1 加速 */ new int[] { 30,ID_TURBO, 2, 1, 0, 1, 0, 0 },
			/* 2 ｶｰﾌﾞ*/ new int[] { 30,ID_TURBO, 3, 1, 0, 1, 0, 0 },
			/* 3 耐久 */ new int[] { 0, 0, 0, 1, 0, 1, 0, 0 },
			/* 4 宣伝 */ new int[] { 30,ID_TURBO, 9, 1, 0, 1, 0, 1 },
			/* 5 修理 */ new int[] { 30,ID_TURBO, PERID_TURBO, 1, 0, 1, 0, 1 },
			/* 6 分析 */ new int[] { 30,ID_TURBO, PERID_SCHARGER, 1, 0, 1, 0, 1 },
			/* 7 経験 */ new int[] { 30,ID_TURBO, PERID_ONROAD, 1, 0, 1, 0, 1 },
			/* 8 運転 */ new int[] { 30,ID_TURBO, PERID_OFFROAD, 1, 0, 1, 0, 0 },
			/* 9 ﾌﾞﾚｰｷ */ new int[] { 30,ID_TURBO, PERID_WET, 1, 1, 1, 0, 0 },
			/* 10 ﾀｰﾎﾞ */ new int[] { 30,ID_TURBO, -1, 1, 1, 1, 0, 0 },
			/* 11 Sﾁｬｰ*/ new int[] { 30,ID_TURBO, -1, 1, 1, 1, 0, 0 },
			/* 12 ｵﾝﾛｰﾄﾞ */ new int[] { 0, 0, PERID_POWER, 1, 0, 1, 1, 0 },
			/* 13 ｵﾌﾛｰﾄﾞ */ new int[] { 0, 0, PERID_FUELRATIO, 1, 0, 1, 1, 0 },
			/* 14 ｳｪｯﾄ */ new int[] { 0, 0, PERID_SPEED_RATIO, 1, 0, 1, 1, 0 },
			/* 15 凍結路 */ new int[] { 0, 0, PERID_ACCEL_RATIO, 1, 0, 1, 1, 0 },
			/* 16 ｷﾞﾔ*/ new int[] { 0, 0, PERID_NITRO_NUM, 0, 0, 1, 1, 0 },
			/* 17 空力 */ new int[] { 30,ID_TURBO, PERID_SLIPSTREAM, 1, 0, 1, 0, 0 },
			/* 18 Sｽﾄﾘﾑ */ new int[] { 30,ID_TURBO, PERID_GEAR, 1, 0, 1, 0, 0 },
			/* 19 ﾅｲﾄﾛ*/ new int[] { 0, 0, 6, 1, 0, 1, 1, 0 },
			/* 20 ﾅｲﾄﾛﾀﾝｸ */ new int[] { 0, 0, 5, 1, 0, 1, 1, 0 },
			/* 21 ﾌﾞｰｽﾄ */ new int[] { 30,ID_TURBO, PERID_NITRO_CAP, 1, 0, 1, 0, 0 },
			/* 22 速力 */ new int[] { 0, 0, PERID_BOOST, 1, 0, 1, 0, 0 },
			/* 23 燃費 */ new int[] { 0, 0, 8, 1, 0, 0, 0, 0 },
			/* 24 速度 */ new int[] { 0, 0, 1, 1, 0, 1, 0, 1 },
			/* 25 加速 */ new int[] { 0, 0, 2, 1, 0, 1, 0, 1 },
			/* 26 ｶｰﾌﾞ */ new int[] { 0, 0, 3, 1, 0, 1, 0, 1 },
		};
		/// <summary>
		/// Pairs of level breakpoint and percent of score; each span between consecutive
		/// breakpoints adds its own share of the level bonus.
		/// </summary>
		private static readonly int[][] LEVELBONUS = { new int[] { PERID_TURBO, 50 }, new int[] { 30, 50 }, new int[] { 99, 200 }, new int[] { 120, 50 }, new int[] { 150, 50 }, new int[] { 200, 50 } };

		public static readonly int[] EVOLUTION_COST = { 50, 100, 200, 300, 400 };
		// 1h, 2h, 3h, 5h, 8h
		public static readonly long[] EVOLUTION_TIME = { 1000L*3600*1, 1000L*3600*2, 1000L*3600*3, 1000L*3600*5, 1000L*3600*8 };

		public bool CheckType(int bits) {
			return apdat_.partsTypeData_[type_].Check(bits);
		}

		/** 種類アイコンを取得します */
		public int GetTypeIcon() {
			return apdat_.partsTypeData_[type_].icon_;
		}

		public PartsTypeData GetPartsType() {
			return apdat_.partsTypeData_[type_];
		}

		public SubForm Find(bool popup = true) {
			ChangeState(STATE_FINDED);
			if (isShop_) {
				StartShopSale(popup);
			}

			return null;
		}

		public string GetName(int grade = 0, int feature = -1) {
			string str = name_;
			//　グレードに合わせたものに置き換え
			if (str.Contains('@')) {
				// A name containing '@' has it replaced with the character whose code is 52 plus
				// grade; otherwise a grade above 0 is appended, e.g. "Name" at grade 2 gives
				// "Name+2".
				str = str.Replace('@',(char)(52+grade));
			//　★がなし→あり
			} else if (0 < grade) {
				str += "+" + grade;
			}
			if (feature != -1) {
				return Language.LT(apdat_.partsFeatureData_[feature].name_, str); 
			} else {
				return str;
			}
		}

		public int GetPerformance(int perId) {
			int[] performance = GetPerformances ();
			return performance [perId];
        }
        public int GetPerformance(int perId,int level, int grade) {
			int[] performance = GetPerformances (level, grade);
			return performance [perId];
		}

		/// <summary>
		/// Shared buffer returned whenever no dst is passed, so its contents are overwritten by the
		/// next such call; callers keeping results must copy them.
		/// </summary>
		static int[] performance_tmp = new int[PERID_END];

        public int[] GetPerformances(int[] dst = null) {
			if (dst == null) {
				dst = performance_tmp;
			}
			GetPerformances (1, 0, dst);
			return dst;
		}

        /// <summary>
        /// Zeroes dst so stats the part lacks read 0; dst must be long enough for every stat id in
        /// performance_.
        /// </summary>
        public int[] GetPerformances(int level, int grade, int[] dst = null) {
			if (dst == null) {
				dst = performance_tmp;
			}

			for (int i = 0; i < dst.Length; ++i) {
				dst[i] = 0;
			}
			AddPerformance(level, grade, dst);
			return dst;
		}

		public string GetPerformanceText (int perId) {
			return GetPerformanceText(perId, GetPerformance (perId));
		}

		public static string GetPerformanceText (int perId, int value) {
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}
			// Ratio stats get a sign and percent, e.g. 5 gives "+5%" and 0 gives "+0%"; others
			// print as a plain number.
			if (GetPerformanceParam (perId, PERPARAM_IS_RATIO) == 1) {
				return (value >= 0 ? "+" : string.Empty) + value + "%";
			} else {
				return JString.ValueOf(value);
			}
		}

		public static int GetPerformanceParam (int perId, int index) {
			return PERPARAMS [perId] [index];
		}

		/** 性能加算 */
		void AddPerformance(int level, int grade, int[] performance)
		{
			// Each row overwrites its stat slot, so when two rows share a stat id, the later row
			// wins.
			for (int i = 0; i < performance_.Length; ++i) {
				int[] per = performance_ [i];
				//グレードで決まるレンジ値
				int value = Graph.Easing(per[2], per[3], gradeMax_, grade);
				// Level bonus, added on top of the grade value.
				int value2 = 0;
				try{
					int[] param = PERPARAMS [per [0]];
					// The level bonus applies only when column 5 being 1 matches whether the lower
					// bound is positive.
					if( param[5] == 1 == per[2] > 0 ){
						int score = per[2] * param[1] / 100;
						if (per[2] >= PERID_TURBO) score += param[0];

 						// Level cap derived from value and rarity; levels above it earn reduced
 						// bonus.
 						int valueMax = Graph.Easing(30, 99, PERID_TURBO, GetValue(0) + rare_ * 3, 0);
						int lv = level;

						int prev = 1;
						// At level 1 the first span gives lv - prev = 0, so the loop stops at once
						// and the bonus is 0.
						for(int j=0; j<LEVELBONUS.Length; ++j){
							int valueMax2 = lv - prev;
							int lvBonus = LEVELBONUS[j][0] - prev;
							int valueMax3 = valueMax - prev;

							if (valueMax2 <= 0) {
								break;
							}
							int v = Graph.Easing(0, score * LEVELBONUS[j][1] / 100, lvBonus, valueMax2);
							int v2 = Graph.Easing(0, score * LEVELBONUS[j][1] / 100, lvBonus, valueMax3);
							// Where the amount at the current level exceeds the amount at the cap,
							// only half the excess is kept.
							if( v > v2 ){
								v = v2 + (v - v2) / 2;
							}
							value2 += v;
							prev = LEVELBONUS[j][0];
						}
					}
				}catch(System.Exception){
					// On a bad row the name and row length are logged, and whatever bonus was
					// accumulated so far is still stored.
					Log.Info(name_ + ":" + per.Length, null);
				}
				performance[per[0]] = value + value2;
			}
		}

		public int GetBaseSpeed() {
			return apdat_.GetSpeedFromDevelopRank( rank_);
		}

		/// <summary>
		/// Compares a display name against the ONROAD, OFFROAD and FROZEN entries of PERNAMES only.
		/// </summary>
		public static bool IsRoadType(string str) {
			if (PartsData.PERNAMES[PartsData.PERID_ONROAD] == str) {
				return true;
			}
			if (PartsData.PERNAMES[PartsData.PERID_OFFROAD] == str) {
				return true;
			}
			if (PartsData.PERNAMES[PartsData.PERID_FROZEN] == str) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// The sale flags are only checked and set when no grade of this part is listed yet; the
		/// grade entry itself is then added if missing.
		/// </summary>
		public void StartShopSale(bool popup, int grade = 0) {
			bool flag = false;
			//　既に販売リストにグレード違い全種類追加されている
			for (int i = 0; i < apdat_.salePartsList_.Count; ++i) {
				if (apdat_.salePartsList_[i].GetData() == this) {
					flag = true;
					break;
				}
			}
			// 追加されていないとき
			if (!flag) {
				if (shopSale_) {
					return;
				}
				shopSale_ = true;
				shopNew_ = true;
			}
			// 販売リストに今回のぐれーど分を追加
			Parts parts;
			bool add = AddShopSale(grade, out parts);
			// Parts found at game start announce nothing at grade 0; other grades, or parts found
			// later, get a stock popup when popup is true.
			if (popup && (!Check(FLAG_INIT_FIND) || grade != 0)) {
				apdat_.AddPopupScriptBuffer(null, 0, Language.LT("『<co=0,0,200><0></co>』を入荷", parts.GetName()), apdat_.characters_[6], -1, 44, 0);
			}
		}

		/// <summary>
		/// Returns false and the existing entry when this part and grade are already listed, so no
		/// duplicate is added; otherwise appends a new entry marked new.
		/// </summary>
		bool AddShopSale(int grade, out Parts parts) {
			// 同じグレードのものが販売リストにあるか
			for (int i = 0; i < apdat_.salePartsList_.Count; ++i) {
				if (apdat_.salePartsList_[i].GetData() == this && apdat_.salePartsList_[i].grade_ == grade) {
					parts = apdat_.salePartsList_[i];
					return false;
				}
			}
			parts = new Parts(this);
			parts.SetGrade(grade);
			parts.new_ = true;
			apdat_.salePartsList_.Add(parts);
			return true;
		}

		/// <summary>
		/// Runs at most once per game, since StartShopSale sets shopSale_ on the first listing.
		/// </summary>
		public void UpdateShopSale(bool popup = true) {
			if (shopSale_ || !isShop_) {
				return;
			}

			// 販売判定
			bool flag = false;
			if (saleTerms_.Length > 0) {
				// 発売条件がある場合、発売条件にしたがう
				flag = apdat_.CheckTermScript(this.saleTerms_);
			} else {
				// 発売条件が無い場合、一度でも発見したことを条件にする
				flag = state_ != PartsData.STATE_UNFINDED;
			}

			// 仕掛ける
			if (flag) {
				StartShopSale(popup);
			}
		}

		public bool CheckAppearTerm() {
			return CheckAppearTerm(isAppearTerm_, appearRank_, appearTechnology_);
		}

		/// <summary>
		/// No recorded condition means never appearing; a negative rank or technology entry means
		/// that check is skipped.
		/// </summary>
		public static bool CheckAppearTerm(bool isAppearTerm, int appearRank, sbyte[] appearTechnology)
		{
			// 出現条件が無い
			if (!isAppearTerm)
			{
				return false;
			}

			AppData apdat = AppData.GetInstance();
			// ランク条件
			if (appearRank >= 0)
			{
				// The required rank is compared with the save's ints[53].
				if (appearRank > apdat.save_.ints[53])
				{
					return false;
				}
			}
			// 技術条件
			if (appearTechnology != null)
			{
				for (int i = 0; i < appearTechnology.Length; ++i)
				{
					if (appearTechnology[i] >= 0)
					{
						if (appearTechnology[i] > apdat.technologyData_[i].level_)
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/** 価値 */
		public int GetValue(int grade = 0)
		{
			// grade does not affect the result; a -1 value reads as 1.
			if (value_ == -1) {
				return 1;
			}
			return value_;
		}

		/** 開発ランク */
		public int GetRank(int grade = 0)
		{
			return rank_;
		}

		/** 値段 */
		public int GetPrice(int level, int grade = 0) {
			int cost = cost_;

			// With cost_ 1000 and level 3, i is 2, adding 2*1000/40 + 2*2*5 = 70 to give 1070
			// before the grade terms.
			int i = level - 1;
			cost += i * cost / 40 + i * i * 5;
			cost += grade * 4000;
			cost = cost * Graph.Easing(100, 300, GRADE_MAX, grade, 0) / 100;
			return Util.GetRoundValue(cost);
		}

		/** 重量 */
		public int GetWeight(int grade = 0) {
			// Rounds down to a multiple of 100, e.g. 1250 gives 1200; grade is not used.
			int weight = weight_ / 100 * 100;
			return weight;
		}
		
		public int GetComposeExp(int grade = 0) {
			int exp = composeExp_;
			// Each grade multiplies by 1.1, adds 10 and rounds down to a multiple of 5: 100 gives
			// 120 at grade 1 and 140 at grade 2.
			for (int j = 0; j < grade; ++j) {
				exp = (int) ((exp * 1.1f + 10) / 5) * 5;
			}
			return exp;
		}


		public int GetEvolutionCost(int grade)
		{
			// Grade 0 costs 50/2 = 25, and grades from 5 up return -1.
			if( grade < EVOLUTION_COST.Length){
				return EVOLUTION_COST[grade] / 2;
			}else{
				return -1;
			}
		}

		public long GetEvolutionTime(int grade) {
			if (grade < EVOLUTION_TIME.Length) {
				return EVOLUTION_TIME[grade];
			} else {
				return -1;
			}
		}


		public int GetGear(int grade = 0) {
			for (int i = 0; i < performance_.Length; ++i) {
				int[] per = performance_ [i];
				// Parts without a gear row return 0; otherwise the level 1 value at this grade is
				// used.
				if (per [0] == PERID_GEAR) {
					return GetPerformance (PERID_GEAR, 1, grade);
				}
			}
			return 0;
		}

		public int GetNextExp( int level) {
			// Returns -1 at or above the type's level limit.
			if (level >= GetPartsType().levelLimit_) {
				return -1;
			}
			// The base is 15 plus 6 per level above 1, plus 280 per level from 99; e.g. level 99
			// gives 15 + 588 + 280 = 883 before scaling and rounding down to a multiple of 5.
			int value = (PERID_FROZEN + (level - 1) * 6);
			if( level >= 99){
				value += (level - 98) * 280;
			}
			value = value * Graph.Easing (100, 400, 9, GetValue(0) - 1) / 100;
			value = value / 5 * 5;
			return value;
		}

		public int GetFuelCost(int level = 1) {
			int i = level - 1;
			int cost;
	        // Type 4 starts from a higher base, e.g. 3500 at level 1 against 300 for other types;
	        // the result is then scaled by value and fuel_, divided by 15 and held at 1 or more.
	        if (type_ == 4) {
				cost = 3500 + i * 100 + i * i * 5;
			} else {
				cost = 300 + i * 140 + i * i * 5;
			}
			cost = cost * Graph.Easing(100, 300, PERID_TURBO, GetValue(0)) / 100;
			cost = cost * fuel_ / 100;
			cost /= PERID_FROZEN;
			cost = AppData.ClampMin(cost, 1);
			return Util.GetRoundValue(cost);

		}

		public void UpdateAcquireDate(int grade) {
			// Keeps the first acquire time for each grade; grades outside the array are ignored.
			if (grade < acquireDate_.Length && acquireDate_[grade] == 0L) {
				acquireDate_[grade] = AppData.GetTimeMillis();
			}
		}
	}
}
