/*
 * Holds one race entry: its definition, the player's progress in it, and the rules that turn both
 * into racers, prizes, weather and names. A definition comes from a tab-separated line that Load
 * parses into the *First_ fields. NewGame then resets progress and copies or assigns those fields
 * into the working fields circuits_, racers_, prizes_ and partic_, and SetAutoData derives
 * follower specks, level, rank points and prize money from the lead racer in racers_ row 0. During
 * play, Entry starts a run with a fresh record, Retire writes a computed result, EntryFinish sets
 * the next state, and LevelUp raises the lead racer's specks. Serialize and Deserialize must write
 * and read the same fields in the same order, and DeserializeFinal must run after Deserialize to
 * turn the stored garage index back into fameCar_. All instances share the static apdat_, which
 * every constructor and InitOriginalEntry fetch from AppData.GetInstance() when it is still null.
 */
using System.Collections.Generic;
using java.util;
using main;
using java.io;
using bririlin.unity.util;
using bririlin.unity.graph;
using java.lang;
using game;
using form;
using record;

namespace data
{
	public class EntryData: BaseData
	{
		/// <summary>
		/// Indexed by the WEATHER_* values 0 to 3, the same index used by WEATHER_NAMES below.
		/// </summary>
		public static readonly int[] WEATHERICONS = new int[] {
				-1,
				0,
				1,
				-1
		};

		/// <summary>
		/// Values for type_. With TYPE_RECYCLE, NewGame and ResetWeather return at once, and
		/// Serialize and Deserialize handle only the type int.
		/// </summary>
		public const int TYPE_RECYCLE = -1;
		public const int TYPE_FREE = 0;
		public const int TYPE_GRANDPRIX = 1;
		public const int TYPE_MATCH = 2;
		public const int TYPE_SPECIAL = 3;
		public const int TYPE_LICENSE = 4;
		public const int TYPE_WEEK = 5;
		public const int TYPE_RIVAL = 6;
		public const int TYPE_SPECIAL_GP = 7;
		public const int TYPE_COLLABO_RACE = 8;

		/// <summary>
		/// Column indices into each row of circuits_ and circuitsFirst_. InitOriginalEntry
		/// allocates rows of CIRCUIT_END ints, so every index below must stay under that length.
		/// </summary>
		public const int CIRCUIT_ID = 0;
		public const int CIRCUIT_TIMEZONE = 1;
		public const int CIRCUIT_WEATHER = 2;
		public const int CIRCUIT_TEMPER = 3;

		public const int CIRCUIT_OPEN_TIME = 4;

		public const int CIRCUIT_LAPS = 5;
		public const int CIRCUIT_PRIZE = 6;
		/// <summary>
		/// Works out to 7 for the trophy column and 8 for the row length, which places the trophy
		/// column right after the prize column at 6.
		/// </summary>
		public const int CIRCUIT_TROPHY = CIRCUIT_OPEN_TIME + 3;
		public const int CIRCUIT_END = CIRCUIT_OPEN_TIME + 4;

		/// <summary>
		/// Column indices into each racer row of racers_ and racersFirst_. A value of -1 marks a
		/// column that is not set; SetAutoData and MakeCar fill such columns with defaults.
		/// </summary>
		public const int RACER_TEAM = 0;
		public const int RACER_CAR = 1;
		public const int RACER_CHARA = 2;
		public const int RACER_SPEED = 3;
		public const int RACER_ACCEL = 4;
		public const int RACER_CURVE = 5;
		public const int RACER_DOWNFORCE = 6;
		public const int RACER_ONROAD = 7;
		public const int RACER_OFFROAD = 8;
		public const int RACER_WET = 9;
		public const int RACER_FROZEN = 10;
		public const int RACER_PARTS1 = 11;
		public const int RACER_PARTSLV1 = 12;
		public const int RACER_PARTS2 = 13;
		public const int RACER_PARTSLV2 = 14;
		public const int RACER_END = 15;

		/// <summary>
		/// Bits of flag_ tested through Check. FLAG_INIT_FIND makes NewGame find the entry at once,
		/// FLAG_PRIZE_REVISE switches GetPrizeRatio to the easy table, FLAG_RANKUP makes
		/// GetCeremony follow levelupCount_, and FLAG_FAME turns on the random circuit reshuffle in
		/// Find and EntryFinish.
		/// </summary>
		public const int FLAG_INIT_FIND = 1;
		public const int FLAG_WORLD = 2;
		public const int FLAG_MAINGP = 4;
		public const int FLAG_GRID_REVISE = 8;
		public const int FLAG_PRIZE_REVISE = 16;
		public const int FLAG_REVIEW = 32;
		public const int FLAG_RANKUP = 64;
		public const int FLAG_FAME = 128;

		/// <summary>
		/// Values for state_. ChangeState sets new_ only on the step from UNFINDED to FINDED.
		/// EntryFinish moves an entry to COMPLETE or CLOSE, and LevelUp finds a COMPLETE entry
		/// again.
		/// </summary>
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public const int STATE_FINISH = 2;
		public const int STATE_CLOSE = 3;
		public const int STATE_COMPLETE = 4;

		/// <summary>
		/// Shared by every instance and filled lazily, so the instance methods below assume a
		/// constructor or InitOriginalEntry has run at least once.
		/// </summary>
		public static AppData apdat_ = null;
		public string name_;
		public int type_;
		public int license_;
		public int trophy_;
		public int ceremony_;
		public int icon_ = -1;
		/// <summary>
		/// The *First_ fields keep the values parsed by Load. NewGame, Deserialize and LevelUp
		/// rebuild the working fields such as caskets_, prizes_, partic_, circuits_ and racers_
		/// from them.
		/// </summary>
		public int casketsFirst_;
		public int difficulty_;
		public int promoGpDiff_;
		public int[] promoGpTerms_;
		public int prizeMoneyFirst_;
		public int[][] prizeItemFirst_;
		public int[][] prizeParticFirst_;
		/// <summary>
		/// One prize table per level-up count. The Prizes property picks a table by levelupCount_
		/// whenever this array is not empty.
		/// </summary>
		public int[][][] rankupPrizes_;
		public int specialEffectId_;
		public int specialEffectValue_;

		public int qualifyDisplace_;
		public int qualifyBodyStyle_;

		public int audienceCount_;
		public int[] audiencesFirst_;

		/// <summary>
		/// When this is positive, EntryFinish closes the entry with STATE_CLOSE, unless the entry
		/// has FLAG_FAME or is a GP that has at least one championship.
		/// </summary>
		public long reAppearTimeLength_;

		public int entrySE_;
		public int[][] circuitsFirst_;
		public int[][] racersFirst_;
		public int timing_;
		/// <summary>
		/// Scripts parsed by EventData.ReadScript. CheckTerm tests termsScript_, and Find runs
		/// findsScript_.
		/// </summary>
		public int[][] termsScript_;
		public int[][] findsScript_;
		public int[][] champScriptTerm_;
		public int[][] champScriptTrue_;
		public int[][] champScriptFalse_;
		public string explain_;

		/// <summary>
		/// Serialize writes this as one sbyte, so every state value must fit in that range.
		/// </summary>
		public int state_;
		public bool new_;

		public bool read_;

		/// <summary>
		/// Set to AppData.GetTimeMillis() by Entry, Retire and EntryFinish.
		/// </summary>
		public long lastRaceTime_;

		// WORK
		public int nextCircuit_;

		/// <summary>
		/// Reset to -1 by NewGame, by LevelUp and by a FLAG_FAME EntryFinish.
		/// </summary>
		public int highRank_;

		/// <summary>
		/// A new record is created by ClearRecord on every Entry. The record it replaces is kept in
		/// oldRecord_.
		/// </summary>
		public EntryRecord record_;

		/// <summary>
		/// Number of entrants. Load counts the distinct teams, or uses the racer count for rivals.
		/// MakeSubRacers sets it to the number of rows it builds. GetRankPoint uses it as the
		/// easing span across ranks.
		/// </summary>
		public int entries_;

		/// <summary>
		/// When this is -1, GetStaff computes a default; otherwise it is returned as stored.
		/// </summary>
		public int hostStaff_ = -1;

		/// <summary>
		/// When this is -1, GetPresident computes a default; otherwise it is returned as stored.
		/// </summary>
		public int hostPresident_ = -1;

		public int championCount_;

		public int entryCount_;

		/// <summary>
		/// Raw period values that NewGame passes to apdat_.GetTimePeriod to produce entryStartDate_
		/// and entryLastDate_.
		/// </summary>
		public int entryStart_ = -1;

		public int entryLast_ = -1;

		public EntryRecord oldRecord_;
		/// <summary>
		/// Each row is {packed element from apdat_.PackElements, count or option}. A value of -1 in
		/// column 0 means there is no prize.
		/// </summary>
		public int[][] prizes_;
		public int[][] partic_;
		/// <summary>
		/// One value per circuit, filled by ResetWeather and read by GetTemperature, GetWeather and
		/// GetRoad.
		/// </summary>
		public int[] temperatures_;
		public int[] weathers_;
		/// <summary>
		/// Used only by GetRemainingTime. These two fields are serialized only for TYPE_SPECIAL and
		/// TYPE_WEEK.
		/// </summary>
		public long appearBeginTime_;
		public long appearTimeLength_;
		public int level_;
		public int prizeMoney_;
		// UPDATE DATA
		public int[][] circuits_;
		/// <summary>
		/// Row 0 is the lead racer. Its speed, accel and curve drive the level, prize money, rank
		/// points and every other row's specks.
		/// </summary>
		public int[][] racers_;
		public int sort_;
		/// <summary>
		/// Added to all three specks in MakeCar, but only for GP types. Entry sets it back to zero.
		/// </summary>
		public int speckUp_;
		public int[] audiences_;
		/// <summary>
		/// Counts LevelUp calls. Each level-up adds 10 percent to prize money and changes names,
		/// ceremonies and hosts.
		/// </summary>
		public int levelupCount_;
		public bool levelupPossible_;
		public int caskets_;

		/// <summary>
		/// Base value for GetRankPoint, recomputed by ResetRankPoint. It is private but still saved
		/// and loaded.
		/// </summary>
		int rankPoint_;
		public bool rankPointDown_;

		public bool acquireWinningPrize_;

		public bool acquireParticPrize_;

		/// <summary>
		/// Built by NewGame for TYPE_RIVAL from racer row 0.
		/// </summary>
		public game.Car rivalCar_;

		public int winningPercent_;
		public int highWinningPercent_;

		public int bestTime_;

		/// <summary>
		/// SetWinningRecord keeps only the first record given. GetWinningRecord returns it for
		/// level 0, while winningRecordList_ holds one slot per level for GP entries.
		/// </summary>
		public CarRecord winningRecord_;
		public List<CarRecord> winningRecordList_;

		/// <summary>
		/// Millisecond bounds that CheckEntryPeriod tests. A start of -1 means the entry has no
		/// period.
		/// </summary>
		public long entryStartDate_;

		public long entryLastDate_;

		/// <summary>
		/// Set by Load when the lead racer's speed column is -1. Find then creates the lead specks
		/// from save progress.
		/// </summary>
		public bool isMainSpeckEmpty_;

		/// <summary>
		/// A positive value makes ResetName pick the upper-grade name for TYPE_SPECIAL.
		/// </summary>
		public int upperGrade_;

		/// <summary>
		/// Saved as an index into apdat_.garage_ and turned back into a car by DeserializeFinal.
		/// </summary>
		public Car fameCar_;

		public static readonly string[] WEATHER_NAMES = new string[] {
				"晴",
				"雨",
				"雪",
				"晴"
		};

		/// <summary>
		/// Three components per TIMEZONE_* value, in index order.
		/// </summary>
		public static readonly int[][] TIMEZONECOLORS = new int[][] {
			new int[] {200, 230, 255},
			new int[] {255, 255, 255},
			new int[] {255, 200, 100},
			new int[] {17, 40, 126}
		};

		public static readonly string[] TIMEZONENAMES = new string[] {
				"早朝",
				"昼",
				"夕方",
				"夜"
		};

		public static readonly int[] SPECIALENTRY_APPEAR_TIMING = new int[] {
			4,
			12,
			20
		};

		/// <summary>
		/// The first column of each row is one of the weekly race entry ids defined below.
		/// </summary>
		public static readonly int[][] WEEKRACES = new int[][] {
				new int[] { ID_EXP_RACE, 18, 2, 1, 429 }, // exp
				new int[] { ID_OIL_RACE, 19, 1, 1, 430 }, // oil
				new int[] { ID_COIN_RACE, 20, 6, 2, 431 }, // coin
				new int[] { ID_EGG_RACE, 21, 3, 1, 432 } // egg
		};

		public const long GPENTRY_TIME_LENGTH = 10800000L;

		public long gpEntryTimeBegin_;

		public const int WEATHER_FINE = 0;
		public const int WEATHER_RAIN = 1;
		public const int WEATHER_SNOW = 2;
		public const int WEATHER_SNOW2 = 3;
		public const int TIMEZONE_MORNING = 0;
		public const int TIMEZONE_DAYTIME = 1;
		public const int TIMEZONE_EVENING = 2;
		public const int TIMEZONE_NIGHT = 3;

		public const long SPECIALENTRY_APPEAR_LENGTH = 8L;

		public const int SPECIALEFFECT_EXP = 0;

		public const int ID_FIRST_GP = 0;
		public const int ID_MASTER_GP = 9;

		public const int ID_FAME_GP = 11;

		/// <summary>
		/// Also used as the save_.ints slot that Entry sets to id_ and EntryFinish sets back to -1
		/// for non-GP entries.
		/// </summary>
		public const int ID_TOCHIGI = 22; // 大東京チャレンジポテトバトル

		public const int ID_EXP_RACE = 110; // 高速フリーレース

		/// <summary>
		/// The ids that follow are derived from ID_EXP_RACE: 111, 112, 113 and 114.
		/// </summary>
		public const int ID_OIL_RACE = ID_EXP_RACE + 1; // オイル採取レース

		public const int ID_COIN_RACE = ID_EXP_RACE + 2; // コイン収集レース

		public const int ID_EGG_RACE = ID_EXP_RACE + 3; // 卵配達レース

		public const int ID_FUNYA = ID_EXP_RACE + 4; // フンヤが開催したレース

		/// <summary>
		/// Cache for GetPrizeItem. The first field holds the prize rows as they were when last
		/// unpacked, and the second holds the DataPacks unpacked from those rows.
		/// </summary>
		public int[][] GetPrizeItem_Item;

		public DataPack[] GetPrizeItem_Result;

		public DataPack GetPrizePartic_Result;

		public int[] GetPrizePartic_Item;

		public const int WR_RACE = 0;

		public const int WR_CHARA = 1;

		public const int WR_WEEK = 2;

		public const int WR_DAYS = 3;

		public const int WR_EVENT = 4;

		/// <summary>
		/// Name prefixes for the main GP, indexed by levelupCount_ and clamped to index 3. Index 0
		/// adds nothing.
		/// </summary>
		public static readonly string[] PROMOGP_NAMES = new string[] {
				string.Empty,
				"超･",
				"極･",
				"鬼･"
		};

		public const int PROMOGP_MAX = 2;

		public const int SPECIALGP_RANK_MAX = 2;

		/// <summary>
		/// Percent of the prize paid for ranks 0 to 11 when FLAG_PRIZE_REVISE is set. Any rank
		/// outside that range goes past the array.
		/// </summary>
		private static readonly int[] PRIZE_RATIO_EASY = new int[] {
				100,
				90,
				80,
				70,
				60,
				50,
				40,
				30,
				20,
				10,
				10,
				10
		};

		/// <summary>
		/// Default percent per rank: 100 for first place, 50 for second, then falling to 10.
		/// </summary>
		private static readonly int[] PRIZE_RATIO = new int[] { 100, 50, 40, 30, 20, 10, 10, 10, 10, 10, 10, 10 };

		/// <summary>
		/// Read by GetMatchGrainRatio for ranks 0 to 11. A rank of -1 is handled there and returns
		/// 10.
		/// </summary>
		private static readonly int[] NATCH_GRAIN_RATIO = new int[] {
				100,
				50,
				45,
				40,
				35,
				30,
				30,
				30,
				10,
				10,
				10,
				10
		};

		/// <summary>
		/// Points per rank. GetPoint clamps the rank, so rank 9 and every lower place earn 0.
		/// </summary>
		private static readonly int[] RANK_POINTS = new int[] {
				13,
				10,
				8,
				6,
				5,
				4,
				3,
				2,
				1,
				0
		};

		private static readonly int[] RANK_EXP_RATIO = new int[] { 100, 90, 80, 70, 60, 50, 40, 30, 30, 30, 30, 30 };

		/// <summary>
		/// Garage index read by Deserialize, or -1 when none was stored. DeserializeFinal consumes
		/// it.
		/// </summary>
		int deserializeCar_;

		/// <summary>
		/// Builds a template entry with id_ -1 and the defaults set by InitOriginalEntry.
		/// </summary>
		public EntryData()
		{
			InitOriginalEntry();
		}

		/// <summary>
		/// Sets only id_ and sort_. Every other field keeps its C# default until the caller loads
		/// or fills it.
		/// </summary>
		public EntryData(int no)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}

			id_ = sort_ = no;
		}

		/// <summary>
		/// Parses one definition line. See Load for the column order.
		/// </summary>
		public EntryData(int no, string src)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}

			id_ = sort_ = no;

			Load(src);
		}

		/// <summary>
		/// Builds a one-circuit TYPE_MATCH entry against an online team. InitOriginalEntry must run
		/// first because it overwrites circuits_, prizes_ and the other fields set after it. The
		/// lead racer takes speed, accel and curve from indices 1 to 3 of the team's carSpeck_, and
		/// MakeSubRacers adds the opponents.
		/// </summary>
		public EntryData(TeamData team, int[] circuitParams, int money, DataPack[] prizes, DataPack[] partic = null)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}

			CircuitData circuit = apdat_.circuitData_[circuitParams[CIRCUIT_ID]];
			game.multiplay.OnlineTeam onlineTeam = team.onlineTeam_;

			InitOriginalEntry();

			type_ = TYPE_MATCH;

			circuits_ = new int[][] { circuitParams };
			temperatures_ = new int[] { circuitParams[CIRCUIT_TEMPER] };
			weathers_ = new int[] { circuitParams[CIRCUIT_WEATHER] };

			if (prizes != null) {
				prizes_ = new int[prizes.Length][];
				for (int i = 0; i < prizes.Length; i++) {
					// A prize without an option array counts as 1. Otherwise only the first option
					// value is kept.
					int opt = 1;
					if (prizes[i].opt_ != null) {
						opt = prizes[i].opt_[0];
					}
					prizes_[i] = new int[] { apdat_.PackElements(prizes[i]), opt };
				}
			}

			if (partic != null) {
				partic_ = new int[partic.Length][];
				for (int i = 0; i < partic.Length; i++) {
					int opt = 1;
					if (partic[i].opt_ != null) {
						opt = partic[i].opt_[0];
					}
					partic_[i] = new int[] { apdat_.PackElements(partic[i]), opt };
				}
			}

			int[] specks = Util.ArrayCopy(onlineTeam.carSpeck_);

			racers_ = new int[1][];
			racers_[0] = new int[RACER_END];

			// Marks every column as unset. This lets SetAutoData fill specks and road values, and
			// lets MakeCar treat the car and parts columns as absent.
			Util.ArrayInit(racers_, -1);
			
			racers_[0][RACER_TEAM] = team.id_;
			racers_[0][RACER_SPEED] = specks[1];
			racers_[0][RACER_ACCEL] = specks[2];
			racers_[0][RACER_CURVE] = specks[3];

			// Keeps row 0 and adds opponent rows whose team group depends on the average of specks
			// 1 to 3.
			MakeSubRacers(specks);

			ResetName(team);

			// A forced SetAutoData recomputes prizeMoney_, so the agreed money must be assigned
			// after it, not before.
			SetAutoData(true);
			prizeMoney_ = money;
		}

		/// <summary>
		/// When rankupPrizes_ has tables, the one at levelupCount_ is returned, clamped to the last
		/// table. For example, with 3 tables and levelupCount_ 5, table 2 is returned. Otherwise
		/// prizes_ is returned.
		/// </summary>
		public int[][] Prizes {
			get {
				if (rankupPrizes_ != null && rankupPrizes_.Length > 0) {
					return rankupPrizes_[AppData.ClampMax(levelupCount_, rankupPrizes_.Length - 1)];
				}

				return prizes_;
			}
		}

		/// <summary>
		/// Resets every definition field to template defaults: one zeroed circuit row, no prizes,
		/// difficulty 100 and audience count 100.
		/// </summary>
		public void InitOriginalEntry()
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}

			id_ = -1;

			name_ = string.Empty;
			type_ = TYPE_FREE;
			level_ = 1;
			license_ = -1;
			trophy_ = 0;
			ceremony_ = 0;
			icon_ = -1;
			prizeMoney_ = 0;

			casketsFirst_ = 0;
			difficulty_ = 100;
			entryStart_ = -1;
			entryLast_ = -1;

			promoGpDiff_ = 0;
			promoGpTerms_ = new int[] { };
			prizeItemFirst_ = new int[][] { new int[] { -1, 1 } };
			prizeParticFirst_ = new int[][] { new int[] { -1, 1 } };

			rankupPrizes_ = new int[][][] { };
			specialEffectId_ = -1;
			specialEffectValue_ = 0;
			qualifyBodyStyle_ = -1;
			qualifyDisplace_ = -1;

			audienceCount_ = 100;
			audiencesFirst_ = new int[] { };

			reAppearTimeLength_ = 0;

			entrySE_ = 0;
			circuits_ = new int[][] { new int[CIRCUIT_END] };
			timing_ = 0;
			termsScript_ = new int[][] { };
			findsScript_ = new int[][] { };
			champScriptTerm_ = new int[][] { };
			champScriptTrue_ = new int[][] { };
			champScriptFalse_ = new int[][] { };
			explain_ = string.Empty;

			flag_ = 0;

			entryStartDate_ = -1;
			entryLastDate_ = -1;

			prizes_ = new int[][] { };

			temperatures_ = new int[1];
			weathers_ = new int[1];

			// Candidates are characters that pass Check(128L) and have state_ 1.
			List<int> list = new List<int>();
			foreach (Character chara in apdat_.characters_) {
				if (chara != null && chara.Check(128L) && chara.state_ == 1) {
					list.Add(chara.id_);
				}
			}
			// Removes random candidates until at most three remain. For example, 5 candidates lose
			// 2.
			while (list.Count > 3) {
				list.RemoveAt(Util.Random(list.Count));
			}
			// Both fields end up pointing to the same array.
			audiences_ = audiencesFirst_ = list.ToArray();
		}

		/// <summary>
		/// Reads the tab-separated columns strictly in order through ptr. Adding or moving a column
		/// shifts every field after it, and a short line runs past the end of st.
		/// </summary>
		public void Load(string src)
		{
			int ptr = 0;
			string[] st = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(st[ptr++]);

			name_ = st[ptr++];
			type_ = JInteger.ParseInt(st[ptr++]);
			license_ = JInteger.ParseInt(st[ptr++]);
			trophy_ = JInteger.ParseInt(st[ptr++]);
			ceremony_ = JInteger.ParseInt(st[ptr++]);
			icon_ = JInteger.ParseInt(st[ptr++]);
			casketsFirst_ = JInteger.ParseInt(st[ptr++]);

			difficulty_ = JInteger.ParseInt(st[ptr++]);

			hostStaff_ = JInteger.ParseInt(st[ptr++]);
			hostPresident_ = JInteger.ParseInt(st[ptr++]);
			entryStart_ = JInteger.ParseInt(st[ptr++]);
			entryLast_ = JInteger.ParseInt(st[ptr++]);

			promoGpDiff_ = JInteger.ParseInt(st[ptr++]);
			promoGpTerms_ = Util.GetIntArray(st[ptr++]);
			prizeMoneyFirst_ = JInteger.ParseInt(st[ptr++]);
			prizeItemFirst_ = Util.GetInt2Array(st[ptr++]);
			prizeParticFirst_ = Util.GetInt2Array(st[ptr++]);

			// Each row of the parsed 2D array becomes a one-prize table for one level-up count. An
			// empty column leaves no tables.
			rankupPrizes_ = new int[][][] { };
			int[][] rankupItems = Util.GetInt2Array(st[ptr++]);
			if (rankupItems.Length > 0) {
				rankupPrizes_ = new int[rankupItems.Length][][];
				for (int i = 0; i < rankupItems.Length; i++) {
					rankupPrizes_[i] = new int[][] { rankupItems[i] };
				}
			}
			// The text format has no special-effect column, so these fields are reset here.
			specialEffectId_ = -1;
			specialEffectValue_ = 0;
			qualifyDisplace_ = JInteger.ParseInt(st[ptr++]);
			qualifyBodyStyle_ = JInteger.ParseInt(st[ptr++]);

			audienceCount_ = JInteger.ParseInt(st[ptr++]);
			audiencesFirst_ = AppData.GetIntArray(st[ptr++]);

			reAppearTimeLength_ = JLong.ParseLong(st[ptr++]);
			entrySE_ = JInteger.ParseInt(st[ptr++]);
			circuitsFirst_ = AppData.GetInt2Array(st[ptr++]);
			racersFirst_ = AppData.GetInt2Array(st[ptr++]);
			timing_ = JInteger.ParseInt(st[ptr++]);
			termsScript_ = EventData.ReadScript(st[ptr++]);
			findsScript_ = EventData.ReadScript(st[ptr++]);
			champScriptTerm_ = EventData.ReadScript(st[ptr++]);
			champScriptTrue_ = EventData.ReadScript(st[ptr++]);
			champScriptFalse_ = EventData.ReadScript(st[ptr++]);
			explain_ = st[ptr++];

			flag_ = JInteger.ParseInt(st[ptr++]);

			// Fills each GP circuit's open time when it is not positive. For an entry that has not
			// levelled up, 3 circuits get 60000, 900000 and 1800000. A levelled TYPE_GRANDPRIX
			// uses 60000 everywhere except 600000 for the last circuit.
			if ((type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP)) {
				for (int i = 0; i < circuitsFirst_.Length; i++) {
					if (0 < circuitsFirst_[i][CIRCUIT_OPEN_TIME]) {
						continue;
					}
					if (type_ == TYPE_GRANDPRIX && levelupCount_ > 0) {
						if (i == 0) {
							circuitsFirst_[i][CIRCUIT_OPEN_TIME] = 60000;
						}else if (i == circuitsFirst_.Length - 1) {
							circuitsFirst_[i][CIRCUIT_OPEN_TIME] = 600000;
						}else{
							circuitsFirst_[i][CIRCUIT_OPEN_TIME] = 60000;
						}
					} else if (i == 0) {
						circuitsFirst_[i][CIRCUIT_OPEN_TIME] = 60000;
					} else if (i == circuitsFirst_.Length - 1) {
						circuitsFirst_[i][CIRCUIT_OPEN_TIME] = 1800000;
					} else {
						circuitsFirst_[i][CIRCUIT_OPEN_TIME] = 900000;
					}
				}
			}

			// These are plain array assignments, so circuits_ and racers_ point to the same arrays
			// as circuitsFirst_ and racersFirst_, and edits to one show in the other.
			prizeMoney_ = prizeMoneyFirst_;
			circuits_ = circuitsFirst_;
			racers_ = racersFirst_;

			// A speed of -1 in the lead row marks an entry whose specks Find will generate.
			if (racersFirst_ != null && racersFirst_.Length > 0 && racersFirst_[0][RACER_SPEED] == -1) {
				isMainSpeckEmpty_ = true;
			}

			// The array has 128 slots (the value of FLAG_FAME), so team ids in racer column 0 must
			// be below 128. For example, teams {3, 3, 5} give entries_ 2. A rival entry counts
			// racers instead of teams.
			bool[] teams = new bool[FLAG_FAME];
			if (type_ == TYPE_RIVAL) {
				entries_ = racers_.Length;
			} else {
				for (int i = 0; i < racers_.Length; i++) {
					teams[racers_[i][0]] = true;
				}
		
                entries_ = 0;
				for (int j = 0; j < teams.Length; j++) {
					if (teams[j]) {
                    	entries_ ++;
					}
				}
			}
		}

		/// <summary>
		/// new_ becomes true only on the step from UNFINDED to FINDED. Finding a TYPE_GRANDPRIX
		/// also turns on app flag 1, the same flag CheckEntryPeriod requires.
		/// </summary>
		public void ChangeState(int state)
		{
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
				if (type_ == TYPE_GRANDPRIX && !apdat_.Check(1)) {
					apdat_.On(1);
				}
			}

			state_ = state;
		}

		/// <summary>
		/// Resets progress for a new game. Entries of TYPE_RECYCLE are left untouched.
		/// </summary>
		public override void NewGame()
		{
			if (type_ == TYPE_RECYCLE) {
				return;
			}

			state_ = STATE_UNFINDED;
			new_ = false;
			nextCircuit_ = 0;
			highRank_ = -1;
			championCount_ = 0;
			entryCount_ = 0;

			// Copies the prize tables from the definition before any level-up changes them.
			prizes_ = Util.ArrayCopy(prizeItemFirst_);
			partic_ = Util.ArrayCopy(prizeParticFirst_);

			speckUp_ = 0;

			audiences_ = audiencesFirst_;

			levelupCount_ = 0;
			levelupPossible_ = false;
			caskets_ = casketsFirst_;
			rankPoint_ = 0;
			rankPointDown_ = false;
			acquireWinningPrize_ = false;
			acquireParticPrize_ = false;
			winningPercent_ = 0;
			highWinningPercent_ = 0;
			winningRecord_ = null;
			winningRecordList_ = null;

			// Converts the raw period values into absolute millisecond dates.
			apdat_.GetTimePeriod(entryStart_, entryLast_, out entryStartDate_, out entryLastDate_);

			// When the first participation prize is item id 0 with a count of zero or less, its
			// count is derived from the lead racer. For specks of 210, GetBasePrize works from
			// 6741, and 600 + 6741*30/100 = 2622 before GetRoundValue.
			if (0 < prizeParticFirst_.Length) {
				DataPack data = apdat_.UnpackElements(prizeParticFirst_[0][0]);
				if (data != null && data.type_ == 4 && data.Get<ItemData>().id_ == 0 && prizeParticFirst_[0][1] <= 0) {
					prizeParticFirst_[0][1] = Util.GetRoundValue(600 + GetBasePrize(racers_[0][RACER_SPEED], racers_[0][RACER_ACCEL], racers_[0][RACER_CURVE]) * 30 / 100);
				}
			}

			// Raises each circuit's laps to at least that circuit's lapsMin_.
			for (int i = 0; i < circuits_.Length; i++) {
				CircuitData circuit = apdat_.circuitData_[circuits_[i][CIRCUIT_ID]];
				circuits_[i][CIRCUIT_LAPS] = AppData.ClampMin(circuits_[i][CIRCUIT_LAPS], circuit.lapsMin_);
			}

			// Match and rival entries start with reduced rank points, which GetRankPoint cuts to
			// 30 percent.
			if (type_ == TYPE_MATCH || type_ == TYPE_RIVAL) {
				rankPointDown_ = true;
			}

			// For these types the working fields point back at the parsed definition arrays.
			if (type_ == TYPE_FREE || type_ == TYPE_GRANDPRIX || type_ == TYPE_LICENSE || type_ == TYPE_RIVAL || type_ == TYPE_COLLABO_RACE) {
				prizeMoney_ = prizeMoneyFirst_;
				circuits_ = circuitsFirst_;
				racers_ = racersFirst_;
			}

			ResetWeather();

			// A non-GP entry whose first circuit has chartCountry_ -1 gets FLAG_WORLD, which
			// IsWorld then reports.
			if ((type_ != TYPE_GRANDPRIX && type_ != TYPE_SPECIAL_GP)) {
				CircuitData circuit = apdat_.circuitData_[circuits_[0][CIRCUIT_ID]];
				if (circuit.chartCountry_ == -1) {
					flag_ |= FLAG_WORLD;
				}
			}

			// Setting UNFINDED first makes the optional move to FINDED a real transition, so
			// ChangeState sets new_ and may turn on the app flag.
			ChangeState(STATE_UNFINDED);

			if (Check(FLAG_INIT_FIND)) {
				ChangeState(STATE_FINDED);
			}

			// A rival's opponents are built from the rival car's specks. racersFirst_ then points
			// at the new table, so later resets keep those opponents.
			if (type_ == TYPE_RIVAL) {
				rivalCar_ = MakeCar(0, null);

				int[] specks = Util.ArrayCopy(rivalCar_.speck_);
				MakeSubRacers(specks);
				racersFirst_ = racers_;
			}

			SetAutoData();
		}

		/// <summary>
		/// Fills derived values from the lead racer. With force true, existing follower specks,
		/// level, rank point, prize money and GP circuit prizes are all recomputed; otherwise only
		/// unset or zero values are filled.
		/// </summary>
		public void SetAutoData(bool force = false)
		{

			if (racers_ == null || racers_.Length == 0) {
				return;
			}

			// For each of the three specks the step is speck/30 (speck/20 for a match), plus
			// easing bonuses from 100 and from 150. The step is capped at speck/(racer count + 1).
			// For example, speed 90 with 5 racers gives a step of 3, capped at 15, so the racers
			// get 90, 87, 84, 81 and 78.
			int[] SPECKS = new int[] { RACER_SPEED, RACER_ACCEL, RACER_CURVE };
			int[] racer = racers_[0];
			int[] delta = new int[3];
			for (int i = 0; i < delta.Length; i++) {
				int speck = racer[SPECKS[i]];
				delta[i] = speck / 30;
				if (type_ == TYPE_MATCH) {
					delta[i] = speck / 20;
				}

				if (100 <= speck) {
					delta[i] += Graph.Easing(0, 5, 50, speck - 100);
				}
				if (150 <= speck) {
					delta[i] += Graph.Easing(0, 5, 50, speck - 150);
				}
				delta[i] = AppData.ClampMax(delta[i], speck / (racers_.Length + 1));
			}


			for (int i = 0; i < racers_.Length; i++) {
				int[] specks = racers_[i];
				for (int k = 0; k < SPECKS.Length; k++) {
					int s = SPECKS[k];

					// Racer i gets the lead value minus i steps. This happens only when the value
					// is unset or force is set.
					if (specks[s] == -1 || force) {
						specks[s] = racer[s] - (i * delta[k]);
					}
				}

				// Every follower copies the lead's columns from downforce to the end, including
				// parts. MakeSubRacers writes its own downforce after its SetAutoData call, but
				// the next SetAutoData replaces it with the lead's value.
				if (i != 0) {
					int copyStart = RACER_DOWNFORCE;
					System.Array.Copy(racer, copyStart, specks, copyStart, RACER_END - copyStart);
				}

				// Defaults for unset columns are 0 for downforce, 100 for the road values and 80
				// for frozen. MakeCar falls back to 100 for frozen only when the column is still
				// -1.
				if (specks[RACER_DOWNFORCE] == -1) {
					specks[RACER_DOWNFORCE] = 0; // 濡れ
				}

				if (specks[RACER_ONROAD] == -1) {
					specks[RACER_ONROAD] = 100; // オフロード
				}

				if (specks[RACER_OFFROAD] == -1) {
					specks[RACER_OFFROAD] = 100; // オンロード摩耗
				}

				if (specks[RACER_WET] == -1) {
					specks[RACER_WET] = 100; // オフロード摩耗
				}

				if (specks[RACER_FROZEN] == -1) {
					specks[RACER_FROZEN] = 80; // 凍結
				}
			}

			// InitOriginalEntry sets level_ to 1, so without force the level is computed only when
			// it is zero.
			if (level_ == 0 || force) {
				level_ = CalcLevel();
			}

			if (rankPoint_ == 0 || force) {
				ResetRankPoint();
			}

			int basePrize = GetBasePrize(racer[RACER_SPEED], racer[RACER_ACCEL], racer[RACER_CURVE]);

			// GP types pay ten times the base prize, rounded. Other types pay the base prize.
			if (prizeMoney_ <= 0 || force) {
				if (type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP) {
					prizeMoney_ = Util.GetRoundValue(basePrize * 10);
				} else {
					prizeMoney_ = basePrize;
				}
			}

			// Each circuit's prize is the base prize scaled by an easing from 60 to 110 percent
			// across the circuits, cut to whole hundreds. The long math keeps the product from
			// overflowing int. For example, a base of 6700 at 60 percent gives 4020, stored as
			// 4000.
			if (type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP) {
				for (int i = 0; i < circuits_.Length; i++) {
					if (!force && 0 < circuits_[i][CIRCUIT_PRIZE]) {
						continue;
					}
					circuits_[i][CIRCUIT_PRIZE] = (int)((long)basePrize * (long)Graph.Easing(60, 110, circuits_.Length - 1, i) / 100L / 100L * 100L); 
				}
			}
		}

		/// <summary>
		/// For specks of 210: level 210/70 = 3 and average 210, so 1200 + 1500 + 441 + 3600 = 6741.
		/// The result is clamped to 1000 through 1000000 and then rounded by GetRoundValue.
		/// </summary>
		public static int GetBasePrize(int speed, int accel, int curve)
		{
			int lv = CalcLevel(speed, accel, curve);
			int spk = (speed + accel + curve) / 3;
			long help = 1200L + lv * 500 + spk * spk / 100 + lv * lv * 400;
			return Util.GetRoundValue((int)AppData.Clamp(help, 1000L, 1000000L));
		}

		/// <summary>
		/// Reads the fields in exactly the order Serialize writes them, with the same
		/// type-dependent blocks. Later fields are read only when apdat_.save_.ints[13] reaches 8,
		/// 13, 26, 28, 35 and 37, although Serialize writes all of them without any condition.
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			type_ = StreamUtil.ReadInt(stream);
			if (type_ == TYPE_RECYCLE) {
				return;
			}
            
			prizeMoney_ = StreamUtil.ReadInt(stream);
			circuits_ = StreamUtil.ReadArray<int[][]>(stream);
			racers_ = StreamUtil.ReadArray<int[][]>(stream);
			audiences_ = StreamUtil.ReadArray<int[]>(stream);

			// Match and special entries store their definition fields in the stream, in the same
			// order Serialize uses.
			if (type_ == TYPE_MATCH || type_ == TYPE_SPECIAL) {
				name_ = StreamUtil.ReadString(stream);
				license_ = StreamUtil.ReadInt(stream);
				trophy_ = StreamUtil.ReadInt(stream);
				ceremony_ = StreamUtil.ReadInt(stream);
				difficulty_ = StreamUtil.ReadInt(stream);
				prizeItemFirst_ = StreamUtil.ReadArray<int[][]>(stream);
				specialEffectId_ = StreamUtil.ReadInt(stream);
				specialEffectValue_ = StreamUtil.ReadInt(stream);
				qualifyDisplace_ = StreamUtil.ReadInt(stream);
				qualifyBodyStyle_ = StreamUtil.ReadInt(stream);
				audienceCount_ = StreamUtil.ReadInt(stream);
				entrySE_ = StreamUtil.ReadInt(stream);
				timing_ = StreamUtil.ReadInt(stream);
				termsScript_ = StreamUtil.ReadArray<int[][]>(stream);
				findsScript_ = StreamUtil.ReadArray<int[][]>(stream);
				champScriptTerm_ = StreamUtil.ReadArray<int[][]>(stream);
				champScriptTrue_ = StreamUtil.ReadArray<int[][]>(stream);
				champScriptFalse_ = StreamUtil.ReadArray<int[][]>(stream);
				termsScript_ = StreamUtil.ReadArray<int[][]>(stream);
				entries_ = StreamUtil.ReadInt(stream);
			}

			if (type_ == TYPE_WEEK) {
				ceremony_ = StreamUtil.ReadInt(stream);
				specialEffectId_ = StreamUtil.ReadInt(stream);
				specialEffectValue_ = StreamUtil.ReadInt(stream);
				audienceCount_ = StreamUtil.ReadInt(stream);
			}

			// State is stored as one byte.
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			lastRaceTime_ = StreamUtil.ReadLong(stream);
			nextCircuit_ = StreamUtil.ReadInt(stream);
			highRank_ = StreamUtil.ReadInt(stream);
			championCount_ = StreamUtil.ReadInt(stream);
			entryCount_ = StreamUtil.ReadInt(stream);
            
			// Each record is preceded by a boolean that says whether it is present.
			bool dummy = StreamUtil.ReadBoolean(stream);
			if (dummy) {
				record_ = new EntryRecord();
				record_.Deserialize(stream);
			}

			dummy = StreamUtil.ReadBoolean(stream);
			if (dummy) {
				oldRecord_ = new EntryRecord();
				oldRecord_.Deserialize(stream);
			}

			// A rival's prize tables come from its definition, and the stream holds win
			// percentages in their place. Other types store a length (-1 for null) followed by
			// {element, count} pairs.
			if (type_ == TYPE_RIVAL) {
				prizes_ = Util.ArrayCopy(prizeItemFirst_);
				partic_ = Util.ArrayCopy(prizeParticFirst_);
				winningPercent_ = StreamUtil.ReadInt(stream);
				highWinningPercent_ = StreamUtil.ReadInt(stream);
			} else {
				prizes_ = null;
				partic_ = null;
				int leng = StreamUtil.ReadInt(stream);
				if (leng != -1) {
					prizes_ = new int[leng][];
					for (int i = 0; i < prizes_.Length; i++) {
						prizes_[i] = new int[2];
						prizes_[i][0] = StreamUtil.ReadInt(stream);
						prizes_[i][1] = StreamUtil.ReadInt(stream);
					}
				}
				leng = StreamUtil.ReadInt(stream);
				if (leng != -1) {
					partic_ = new int[leng][];
					for (int i = 0; i < partic_.Length; i++) {
						partic_[i] = new int[2];
						partic_[i][0] = StreamUtil.ReadInt(stream);
						partic_[i][1] = StreamUtil.ReadInt(stream);
					}
				}
			}
			weathers_ = StreamUtil.ReadArray<int[]>(stream);
			temperatures_ = StreamUtil.ReadArray<int[]>(stream);

			levelupCount_ = StreamUtil.ReadInt(stream);
			levelupPossible_ = StreamUtil.ReadBoolean(stream);
			caskets_ = StreamUtil.ReadInt(stream);

			// Because && binds tighter than ||, this resets a FREE entry at level 0, any LICENSE
			// or RIVAL entry, a COLLABO_RACE entry still UNFINDED, and a main GP at level 0.
			if (type_ == TYPE_FREE && levelupCount_ == 0 || (type_ == TYPE_LICENSE || type_ == TYPE_RIVAL || type_ == TYPE_COLLABO_RACE && state_ == STATE_UNFINDED || type_ == TYPE_GRANDPRIX && levelupCount_ == 0 && Check(FLAG_MAINGP))) {
				prizeMoney_ = prizeMoneyFirst_;
				circuits_ = Util.ArrayCopy(circuitsFirst_);
				racers_ = Util.ArrayCopy(racersFirst_);
			}

			// A free entry whose circuit ids differ from the definition at any shared index gets
			// its circuits copied back from the definition.
			if (type_ == TYPE_FREE) {
				bool change = false;
				for (int i = 0; i < circuits_.Length && i < circuitsFirst_.Length; i++) {
					if (circuits_[i][0] != circuitsFirst_[i][0]) {
						change = true;
						break;
					}
				}
				if (change) {
					circuits_ = Util.ArrayCopy(circuitsFirst_);
				}
			}

			if (type_ == TYPE_SPECIAL || type_ == TYPE_WEEK) {
				appearBeginTime_ = StreamUtil.ReadLong(stream);
				appearTimeLength_ = StreamUtil.ReadLong(stream);
			}

			if ((type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP)) {
				gpEntryTimeBegin_ = StreamUtil.ReadLong(stream);
				speckUp_ = StreamUtil.ReadInt(stream);
			}

			rankPoint_ = StreamUtil.ReadInt(stream);
			rankPointDown_ = StreamUtil.ReadBoolean(stream);
			acquireWinningPrize_ = StreamUtil.ReadBoolean(stream);
			acquireParticPrize_ = StreamUtil.ReadBoolean(stream);

			// Each threshold on this save value decides whether a later field is present in the
			// stream.
			if (8 <= apdat_.save_.ints[13]) {
				bestTime_ = StreamUtil.ReadInt(stream);
			}

			if (13 <= apdat_.save_.ints[13]) {
				winningRecord_ = StreamUtil.ReadObject<CarRecord>(stream);
			}

			if (26 <= apdat_.save_.ints[13]) {
				entryStartDate_ = StreamUtil.ReadLong(stream);
				entryLastDate_ = StreamUtil.ReadLong(stream);
			}

			if (28 <= apdat_.save_.ints[13]) {
				upperGrade_ = StreamUtil.ReadInt(stream);
			}

			// Only the index is read here. DeserializeFinal turns it into a car from
			// apdat_.garage_.
			fameCar_ = null;
			deserializeCar_ = -1;
			if (35 <= apdat_.save_.ints[13]) {
				deserializeCar_ = StreamUtil.ReadInt(stream);
			}

			if (37 <= apdat_.save_.ints[13]) {
				int leng = StreamUtil.ReadInt(stream);
				winningRecordList_ = null;
				if (leng != -1) {
					winningRecordList_ = new List<CarRecord>();
					for (int i = 0; i < leng; i++) {
						if (StreamUtil.ReadBoolean(stream)) {
							CarRecord rec = new CarRecord();
							rec.Deserialize(stream);
							winningRecordList_.Add(rec);
						} else {
							winningRecordList_.Add(null);
						}
					}
				}
			}

			// Forced recalculation after loading overwrites rival specks and prizes derived from
			// the lead racer. Stored values for those fields do not survive a load, except the
			// prize money of a match.
			int loadedPrizeMoney = prizeMoney_;
			SetAutoData(true);
			if (type_ == TYPE_MATCH) {
				prizeMoney_ = loadedPrizeMoney;
			}

			// Free and GP entries at level 0 take back any prize table whose prize has not been
			// acquired yet.
			if (type_ == TYPE_FREE || type_ == TYPE_GRANDPRIX) {
				if (levelupCount_ == 0) {
					if (!acquireWinningPrize_) {
						prizes_ = Util.ArrayCopy(prizeItemFirst_);
					}
					if (!acquireParticPrize_) {
						partic_ = Util.ArrayCopy(prizeParticFirst_);
					}
				}
			}
		}

		/// <summary>
		/// An index of -1, or one past the end of the garage, leaves fameCar_ null.
		/// </summary>
		public void DeserializeFinal()
		{
			if (deserializeCar_ != -1) {
				if (deserializeCar_ < apdat_.garage_.Count) {
					fameCar_ = apdat_.garage_[deserializeCar_];
				}
			}
		}

		/// <summary>
		/// Writes the field layout that Deserialize reads. Any exception is passed to Log.Info and
		/// is not rethrown, so the caller gets no signal.
		/// </summary>
		public override void Serialize(OutputStream os)
		{

			try {
				StreamUtil.WriteInt(os, type_);
				if (type_ == TYPE_RECYCLE) {
					return;
				}

				StreamUtil.WriteInt(os, prizeMoney_);
				StreamUtil.WriteArray(os, circuits_);
				StreamUtil.WriteArray(os, racers_);
				StreamUtil.WriteArray(os, audiences_);
                
				if (type_ == TYPE_MATCH || type_ == TYPE_SPECIAL) {
					StreamUtil.WriteString(os, name_);
					StreamUtil.WriteInt(os, license_);
					StreamUtil.WriteInt(os, trophy_);
					StreamUtil.WriteInt(os, ceremony_);
					StreamUtil.WriteInt(os, difficulty_);
					StreamUtil.WriteArray(os, prizeItemFirst_);
					StreamUtil.WriteInt(os, specialEffectId_);
					StreamUtil.WriteInt(os, specialEffectValue_);
					StreamUtil.WriteInt(os, qualifyDisplace_);
					StreamUtil.WriteInt(os, qualifyBodyStyle_);
					StreamUtil.WriteInt(os, audienceCount_);
					StreamUtil.WriteInt(os, entrySE_);
					StreamUtil.WriteInt(os, timing_);
					StreamUtil.WriteArray(os, termsScript_);
					StreamUtil.WriteArray(os, findsScript_);
					StreamUtil.WriteArray(os, champScriptTerm_);
					StreamUtil.WriteArray(os, champScriptTrue_);
					StreamUtil.WriteArray(os, champScriptFalse_);
					StreamUtil.WriteArray(os, termsScript_);
					StreamUtil.WriteInt(os, entries_);
				}

				if (type_ == TYPE_WEEK) {
					StreamUtil.WriteInt(os, ceremony_);
					StreamUtil.WriteInt(os, specialEffectId_);
					StreamUtil.WriteInt(os, specialEffectValue_);
					StreamUtil.WriteInt(os, audienceCount_);
				}

				// Cast to sbyte to match the ReadByte in Deserialize.
				StreamUtil.WriteByte(os, (sbyte)state_);
				StreamUtil.WriteBoolean(os, new_);
				StreamUtil.WriteLong(os, lastRaceTime_);
				StreamUtil.WriteInt(os, nextCircuit_);
				StreamUtil.WriteInt(os, highRank_);
				StreamUtil.WriteInt(os, championCount_);
				StreamUtil.WriteInt(os, entryCount_);

				StreamUtil.WriteBoolean(os, record_ != null);
				if (record_ != null) {
					record_.Serialize(os);
				}

				StreamUtil.WriteBoolean(os, oldRecord_ != null);
				if (oldRecord_ != null) {
					oldRecord_.Serialize(os);
				}

				if (type_ == TYPE_RIVAL) {
					StreamUtil.WriteInt(os, winningPercent_);
					StreamUtil.WriteInt(os, highWinningPercent_);
				} else {
					if (prizes_ == null) {
						StreamUtil.WriteInt(os, -1);
					} else {
						StreamUtil.WriteInt(os, prizes_.Length);
						for (int i = 0; i < prizes_.Length; i++) {
							StreamUtil.WriteInt(os, prizes_[i][0]);
							StreamUtil.WriteInt(os, prizes_[i][1]);
						}
					}
					if (partic_ == null) {
						StreamUtil.WriteInt(os, -1);
					} else {
						StreamUtil.WriteInt(os, partic_.Length);
						for (int i = 0; i < partic_.Length; i++) {
							StreamUtil.WriteInt(os, partic_[i][0]);
							StreamUtil.WriteInt(os, partic_[i][1]);
						}
					}
				}
				StreamUtil.WriteArray(os, weathers_);
				StreamUtil.WriteArray(os, temperatures_);

				StreamUtil.WriteInt(os, levelupCount_);
				StreamUtil.WriteBoolean(os, levelupPossible_);
				StreamUtil.WriteInt(os, caskets_);

				if (type_ == TYPE_SPECIAL || type_ == TYPE_WEEK) {
					StreamUtil.WriteLong(os, appearBeginTime_);
					StreamUtil.WriteLong(os, appearTimeLength_);
				}

				if ((type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP)) {
					StreamUtil.WriteLong(os, gpEntryTimeBegin_);
					StreamUtil.WriteInt(os, speckUp_);
				}

				StreamUtil.WriteInt(os, rankPoint_);
				StreamUtil.WriteBoolean(os, rankPointDown_);
				StreamUtil.WriteBoolean(os, acquireWinningPrize_);
				StreamUtil.WriteBoolean(os, acquireParticPrize_);

				StreamUtil.WriteInt(os, bestTime_);
				StreamUtil.WriteObject(os, winningRecord_);

				StreamUtil.WriteLong(os, entryStartDate_);
				StreamUtil.WriteLong(os, entryLastDate_);

				StreamUtil.WriteInt(os, upperGrade_);

				// The fame car is written as its garage index, or -1 when there is none.
				if (fameCar_ == null) {
					StreamUtil.WriteInt(os, -1);
				} else {
					StreamUtil.WriteInt(os, apdat_.garage_.IndexOf(fameCar_));
				}

				// Writes the count (-1 for null), then a presence flag before each entry, so null
				// slots survive the round trip.
				StreamUtil.WriteInt(os, winningRecordList_ == null ? -1 : winningRecordList_.Count);
				if (winningRecordList_ != null) {
					for (int i = 0; i < winningRecordList_.Count; i++) {
						StreamUtil.WriteBoolean(os, winningRecordList_[i] != null);
						if (winningRecordList_[i] != null) {
							winningRecordList_[i].Serialize(os);
						}
					}
				}
			} catch (System.Exception e) {
				Log.Info(e);
			}
		}

		/// <summary>
		/// Starts a new run record. The previous record moves to oldRecord_.
		/// </summary>
		public void ClearRecord()
		{
			oldRecord_ = record_;

			// Team 0 is always included along with every racer's team, and the list is built in
			// ascending id order. For example, racer teams 4, 2 and 4 give the list [0, 2, 4].
			bool[] check = new bool[apdat_.teamData_.Length];
			check[0] = true;
			for (int i = 0; i < racers_.Length; i++) {
				check[racers_[i][0]] = true;
			}

			Vector teams = new Vector();
			for (int i = 0; i < check.Length; i++) {
				if (check[i]) {
					teams.AddElement(new JInteger(i));
				}
			}

			int[] teamNos = apdat_.IntegerVectorToIntAry(teams);
			record_ = new EntryRecord();
			// Each team row is {team id, 0}. One empty RaceRecord is made for each circuit.
			record_.temas_ = JTool.MakeArray<int[][]>(new int[] { teamNos.Length, 2 });
			for (int i = 0; i < teamNos.Length; i++) {
				record_.temas_[i][0] = teamNos[i];
			}

			record_.records_ = new RaceRecord[circuits_.Length];
			for (int j = 0; j < record_.records_.Length; j++) {
				record_.records_[j] = new RaceRecord();
			}
		}

		/// <summary>
		/// An index of -1 means nextCircuit_. An index past the end falls back to 0, unlike
		/// GetCircuit, which clamps. With 3 circuits, index 5 gives row 0 here but circuit 2 there.
		/// </summary>
		public int[] GetCircuitParam(int index = -1)
		{
			if (index == -1) {
				index = nextCircuit_;
			}

			if (circuits_.Length <= index) {
				index = 0;
			}

			return circuits_[index];
		}

		/// <summary>
		/// Clamps the index into range, so a past-the-end index returns the last circuit.
		/// </summary>
		public CircuitData GetCircuit(int index = -1)
		{
			if (index == -1) {
				index = nextCircuit_;
			}

			index = AppData.Clamp(index, 0, circuits_.Length - 1);

			return apdat_.circuitData_[circuits_[index][CIRCUIT_ID]];
		}

		public int GetTimeZone(int index = -1)
		{
			if (index == -1) {
				index = nextCircuit_;
			}

			if (circuits_.Length <= index) {
				index = 0;
			}

			return circuits_[index][CIRCUIT_TIMEZONE];
		}

		/// <summary>
		/// Both evening and night count as night.
		/// </summary>
		public bool IsNight()
		{
			int now = GetTimeZone();

			return now == TIMEZONE_EVENING || now == TIMEZONE_NIGHT;
		}

		public int GetStage()
		{
			return GetCircuit().stage_;
		}

		/// <summary>
		/// A reversible free circuit flips direction in blocks of three level-ups: counts 3 to 5
		/// are flipped, 6 to 8 are not, and 9 to 11 are flipped again.
		/// </summary>
		public bool IsReverse()
		{
			CircuitData circuit = GetCircuit();

			bool rev = circuit.reverse_;
			if (type_ == TYPE_FREE && circuit.reversible_) {
				if (levelupCount_ / 3 % 2 == 1) {
					rev = !rev;
				}
			}

			return rev;
		}

		public int GetTemperature(int index = -1)
		{
			if (index == -1) {
				index = nextCircuit_;
			}

			// Past-the-end indices fall back to 0, as GetCircuitParam does.
			if (temperatures_.Length <= index) {
				index = 0;
			}
			return temperatures_[index];
		}

		public int GetWeather(int index = -1)
		{
			if (index == -1) {
				index = nextCircuit_;
			}

			if (weathers_.Length <= index) {
				index = 0;
			}

			return weathers_[index];
		}

		/// <summary>
		/// Starts from prize money, or from the circuit's prize for GP types, and applies each
		/// percentage in turn. For example, 1000 at levelupCount_ 2 becomes 1200, and rank 1 at 50
		/// percent gives 600. The result is rounded down to tens with a minimum of 10.
		/// </summary>
		public int GetPrize(int race, int rank, Human h = null)
		{
			int prize = prizeMoney_;

			if (type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP) {
				prize = circuits_[race][CIRCUIT_PRIZE];
			}

			// Each level-up adds 10 percent of the current prize.
			if (0 < levelupCount_) {
				prize += prize * (levelupCount_ * 10) / 100;
			}

			// Bonuses apply only to a human on team 0: the prize skill percent, plus one parts
			// feature bonus for each part with feature 3. Car data id 58 takes 10 percent off.
			if (h != null && h.team_ == 0) {
				prize += prize * h.GetSkillValue(SkillData.Script.Prize) / 100;
			}

			if (h != null && h.team_ == 0) {
				for (int i = 0; i < h.car_.parts_.Length; i++) {
					Parts parts = h.car_.parts_[i];
					if (parts != null && parts.feature_ == 3) {
						prize += prize * apdat_.partsFeatureData_[3].value_ / 100;
					}
				}

				if (h.car_.GetData().id_ == 58) {
					prize -= prize * 10 / 100;
				}
			}

			prize = prize * GetPrizeRatio(rank) / 100;
			return AppData.ClampMin(prize / 10 * 10, 10);
		}

		/// <summary>
		/// Uses the app-wide prize skill instead of a human's, and always starts from prizeMoney_,
		/// even for GP types.
		/// </summary>
		public int GetPrize(int rank = 0)
		{
			int prize = prizeMoney_;

			if (0 < levelupCount_) {
				prize += prize * (levelupCount_ * 10) / 100;
			}

			prize += prize * apdat_.GetSkillValue(SkillData.Script.Prize) / 100;

			prize = prize * GetPrizeRatio(rank) / 100;
			return AppData.ClampMin(prize / 10 * 10, 10);
		}

		/// <summary>
		/// The rank must be 0 to 11, the length of both tables.
		/// </summary>
		public int GetPrizeRatio(int rank)
		{
			if (Check(FLAG_PRIZE_REVISE)) {
				return PRIZE_RATIO_EASY[rank];
			}
			return PRIZE_RATIO[rank];
		}

		/// <summary>
		/// A rank of -1 returns a flat 10 without reading the table.
		/// </summary>
		public int GetMatchGrainRatio(int rank)
		{
			if (rank == -1) {
				return 10;
			}
			return NATCH_GRAIN_RATIO[rank];
		}

		/// <summary>
		/// Free, special, weekly and collabo entries take the trophy from each circuit's trophy
		/// column. Other types use trophy_.
		/// </summary>
		public int GetTrophy(int race)
		{
			int trophy = trophy_;
			if (type_ == TYPE_FREE || type_ == TYPE_SPECIAL || type_ == TYPE_WEEK || type_ == TYPE_COLLABO_RACE) {
				trophy = circuits_[race][CIRCUIT_TROPHY];
			}
			return trophy;
		}

		public int GetTrophy()
		{
			return trophy_;
		}

		/// <summary>
		/// For example, rank 0 earns 13 points, and rank 12 clamps to the last slot and earns 0.
		/// </summary>
		public int GetPoint(int rank)
		{
			return RANK_POINTS[AppData.ClampMax(rank, RANK_POINTS.Length - 1)];
		}

		/// <summary>
		/// Starts a run: resets the circuit index and speck bonus, adds the entry to the history on
		/// its first entry, and builds a new record. The running entry id goes into save slot 23
		/// for GP types and into slot ID_TOCHIGI for others, and EntryFinish clears it.
		/// </summary>
		public void Entry()
		{
			AppData app = AppData.GetInstance();

			lastRaceTime_ = AppData.GetTimeMillis();
			nextCircuit_ = 0;
			speckUp_ = 0;

			if (entryCount_ == 0) {
				apdat_.history_.Entry(this);
			}

			entryCount_++;

			ClearRecord();

			if ((type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP)) {
				app.save_.ints[23] = id_;
				// Event 249 runs only the first time it has not yet happened.
				if (!apdat_.CheckAlreadyEvent(249)) {
					apdat_.ExecEvent(249, GetName());
				}
			} else {
				app.save_.ints[ID_TOCHIGI] = id_;
			}

			apdat_.save_.ints[91] = 0;

			// A GP rolls new audiences on every entry.
			if (type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP) {
				ResetRandomAudience();
			}
		}

		/// <summary>
		/// Decides the state after a run. A fame entry resets its progress, reshuffles its circuits
		/// and weather, and is found again. A GP with a championship completes. Others close only
		/// when reAppearTimeLength_ is positive.
		/// </summary>
		public void EntryFinish()
		{
			AppData app = AppData.GetInstance();

			lastRaceTime_ = AppData.GetTimeMillis();

			fameCar_ = null;

			if (Check(FLAG_FAME)) {
				nextCircuit_ = 0;
				highRank_ = -1;
				rankPointDown_ = false;
				championCount_ = 0;

				ResetFameCircuits();
				ResetWeather();
				ChangeState(STATE_FINDED);
			} else if ((type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP) && 0 < championCount_) {
				ChangeState(STATE_COMPLETE);
			} else {
				if (0 < reAppearTimeLength_) {
					ChangeState(STATE_CLOSE);
				}
			}

			if ((type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP)) {
				app.save_.ints[23] = -1;
			} else {
				app.save_.ints[ID_TOCHIGI] = -1;
			}
		}

		/// <summary>
		/// Builds a result for the current race without it being run. Each racer gets a score of
		/// circuit.GetPreliminary times laps for free and GP types, or 0 otherwise. Racers are
		/// ranked by that score, and teams are ranked by points.
		/// </summary>
		public void Retire()
		{
			AppData app = AppData.GetInstance();

			CircuitData circuit = GetCircuit();

			RaceRecord raceRecord = new RaceRecord();
			raceRecord.racers_ = JTool.MakeArray<int[][]>(new int[] { racers_.Length, 3 });
			for (int i = 0; i < raceRecord.racers_.Length; i++) {
				int[] rc = racers_[i];
				int[] rr = raceRecord.racers_[i];

				rr[1] = rc[RACER_CHARA];
				rr[0] = rc[RACER_TEAM];

				rr[2] = 0;
				if (type_ == TYPE_FREE || type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP) {
					rr[2] = circuit.GetPreliminary(this, rc[RACER_TEAM], rc[RACER_SPEED], rc[RACER_ACCEL], rc[RACER_CURVE], null, apdat_.characters_[rc[RACER_CHARA]]) * circuits_[nextCircuit_][CIRCUIT_LAPS];
				}
			}

			// A bubble sort that orders scores from low to high. It swaps only on strict greater,
			// so ties keep their order; for example, [30, 20, 20] becomes [20, 20, 30].
			for (int i = 0; i < raceRecord.racers_.Length - 1; i++) {
				for (int j = raceRecord.racers_.Length - 1; j > i; j--) {
					int[] before = raceRecord.racers_[j - 1];
					int[] current2 = raceRecord.racers_[j];

					if (before[2] > current2[2]) {
						raceRecord.racers_[j] = before;
						raceRecord.racers_[j - 1] = current2;
					}
				}
			}

			raceRecord.teams_ = JTool.MakeArray<int[][]>(new int[] { record_.temas_.Length, 3 });
			for (int i = 0; i < raceRecord.teams_.Length; i++) {
				int[] tm = record_.temas_[i];
				int[] rt = raceRecord.teams_[i];
				rt[0] = tm[0];
				rt[2] = -1;
				rt[1] = 0;
				// A team's position and points come from its first racer in sorted order. A team
				// with no racer keeps position -1 and 0 points.
				for (int j = 0; j < raceRecord.racers_.Length; j++) {
					if (raceRecord.racers_[j][0] == rt[0]) {
						rt[2] = j;
						rt[1] = GetPoint(j);
						break;
					}
				}
			}

			// Orders teams by points from high to low, keeping the order of ties.
			for (int i = 0; i < raceRecord.teams_.Length - 1; i++) {
				for (int j = raceRecord.teams_.Length - 1; j > i; j--) {
					int[] before = raceRecord.teams_[j - 1];
					int[] current2 = raceRecord.teams_[j];

					if (before[1] < current2[1]) {
						raceRecord.teams_[j] = before;
						raceRecord.teams_[j - 1] = current2;
					}
				}
			}

			record_.AddRaceRecord(raceRecord, this);

			int defeatRank = int.MaxValue;
			// For single-race types or any race before the last, the value stored is the racer
			// count. Otherwise it is the last index in record_.temas_ whose team id is 0.
			if (type_ == TYPE_FREE || type_ == TYPE_SPECIAL || type_ == TYPE_WEEK || type_ == TYPE_COLLABO_RACE || type_ == TYPE_RIVAL || nextCircuit_ + 1 < circuits_.Length) {
				defeatRank = raceRecord.racers_.Length;
			} else {
				for (int i = 0; i < record_.temas_.Length; i++) {
					if (record_.temas_[i][0] == 0) {
						defeatRank = i;
					}
				}
			}

			app.save_.ints[17] = defeatRank;

			if ((type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP)) {
				// On a GP's final race, team 0 in place 0 stores id_ in save slot 141 and runs
				// event 166. Any other place runs event 165 with the one-based place.
				if (nextCircuit_ + 1 >= circuits_.Length) {
					defeatRank = 0;
					for (int i = 0; i < record_.temas_.Length; i++) {
						if (record_.temas_[i][0] == 0) {
							defeatRank = i;
							break;
						}
					}
					if (defeatRank == 0) {
						app.save_.ints[141] = id_;
						apdat_.ExecEvent(166, MyFormBase.LT(name_));
					} else {
						apdat_.ExecEvent(165, MyFormBase.LT(name_) + "\t" + (defeatRank + 1));
					}
				}
			}

			lastRaceTime_ = AppData.GetTimeMillis();
		}

		/// <summary>
		/// Returns column 2 of the team's row in that race record, or -1 when no record exists.
		/// </summary>
		public int GetRaceRank(int race, int team)
		{
			if (record_ == null) {
				return -1;
			}

			int[] rec = record_.records_[race].GetTeamRecord(team);

			return rec[2];
		}

		/// <summary>
		/// Returns the team's points, or -1 when there is no record or the team has no place.
		/// </summary>
		public int GetRacePoint(int race, int team)
		{
			if (record_ == null) {
				return -1;
			}

			int[] rec = record_.records_[race].GetTeamRecord(team);

			if (rec[2] == -1) {
				return -1;
			}

			return rec[1];
		}

		public override int GetTiming()
		{
			return timing_;
		}

		/// <summary>
		/// A passing term script also finds the entry as a side effect.
		/// </summary>
		public override bool CheckTerm()
		{
			if (apdat_.CheckTermScript(termsScript_)) {
				Find();

				return true;
			}
			return false;
		}

		public override bool CheckNotFind()
		{
			return state_ == STATE_UNFINDED;
		}

		/// <summary>
		/// Marks the entry found and runs its find script. A generated entry at level 0 gets lead
		/// specks scaled by save slot 53, then a forced SetAutoData.
		/// </summary>
		public void Find(bool popup = true)
		{
			ChangeState(STATE_FINDED);
			apdat_.ExecuteScript(findsScript_, true, name_, null);

			if (isMainSpeckEmpty_ && levelupCount_ == 0) {
				if (type_ == TYPE_COLLABO_RACE) {
					// For collabo entries the lead specks are 120, 100 and 80 percent of the
					// combined value. When the eased parts level is positive, every racer gets
					// part 160 at that level.
					int round = Graph.Easing(7, 20, 5, apdat_.save_.ints[53] - 1);
					int third = Graph.Easing(105, 130, 10, apdat_.save_.ints[53] - 1);

					int specks = round + apdat_.GetSpecialEntrySpeck() * third / 100;
					int[] mslv = new int[3];
					mslv[0] = specks * 120 / 100;
					mslv[1] = specks * 100 / 100;
					mslv[2] = specks * 80 / 100;

					racers_[0][RACER_SPEED] = mslv[0];
					racers_[0][RACER_ACCEL] = mslv[1];
					racers_[0][RACER_CURVE] = mslv[2];

					int partsLv = Graph.Easing(0, 50, 20, apdat_.save_.ints[53] - 20);
					if (0 < partsLv) {
						for (int i = 0; i < racers_.Length; i++) {
							racers_[i][RACER_PARTS1] = 160;
							racers_[i][RACER_PARTSLV1] = partsLv;
						}
					}
				} else {
					// For example, slot 53 at 11 gives round 10, so 50 + 100 + 0 = 150, and speed,
					// accel and curve become 180, 150 and 135.
					int round = apdat_.save_.ints[53] - 1;
					int specks = 50 + round * 10 + (int)(round * round * 0.005f);

					racers_[0][RACER_SPEED] = specks * 120 / 100;
					racers_[0][RACER_ACCEL] = specks * 100 / 100;
					racers_[0][RACER_CURVE] = specks * 90 / 100;
				}
				SetAutoData(true);
				ResetRankPoint();
			}

			// A GP runs event 360 when popup is true and reshuffles fame circuits. A rival stores
			// its character in save slot 8, runs event 415 the first time and 414 after that, and
			// turns on app flag 33554432.
			if ((type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP)) {
				if (popup) {
					apdat_.ExecEvent(360, GetName());
				}
				if (Check(FLAG_FAME)) {
					ResetFameCircuits();
				}
			} else if (type_ == TYPE_RIVAL) {
				Character chara = apdat_.characters_[racers_[0][RACER_CHARA]];
				if (popup) {
					apdat_.AddPopupMessage(0, Language.LT("<co=60,100,200><0></co>から対戦を申し込まれました!!", chara.name_), null, -1, null, 44);//ポップアップ
				}
				apdat_.save_.ints[8] = chara.id_;

				if (!apdat_.CheckAlreadyEvent(415)) {
					apdat_.ExecEvent(415, chara.alsoKnownAs_ + "\t" + chara.name_);
				} else {
					apdat_.ExecEvent(414, chara.alsoKnownAs_ + "\t" + chara.omit_);
				}

				apdat_.On(33554432);
			} else {
				// Adds the popup with id 10002 only when no popup with that id exists yet.
				if (!apdat_.ExistPopupMessages(10002) && popup) {
					apdat_.RemovePopupMessages(10002);
					apdat_.AddPopupMessage(0, Language.LT("新しいレースが追加されました", string.Empty), null, 10002, null, 44);
				}
			}
		}

		/// <summary>
		/// Returns null when the index is past the end or the row is empty. The cache is rebuilt
		/// when the table length or any {element, count} pair has changed since it was last
		/// unpacked.
		/// </summary>
		public DataPack GetPrizeItem(int index = 0)
		{
			if (Prizes.Length <= index || Prizes[index][0] == -1) {
				return null;
			}
			bool isUpdate = GetPrizeItem_Result == null || GetPrizeItem_Result.Length != Prizes.Length;
			if (!isUpdate) {
				for (int i = 0; i < Prizes.Length; i++) {
					if (GetPrizeItem_Item[i][0] != Prizes[i][0] || GetPrizeItem_Item[i][1] != Prizes[i][1]) {
						isUpdate = true;
						break;
					}
				}
			}
			if (isUpdate) {
				GetPrizeItem_Item = Util.ArrayCopy(Prizes);
				GetPrizeItem_Result = new DataPack[Prizes.Length];
				for (int i = 0; i < Prizes.Length; i++) {
					GetPrizeItem_Result[i] = apdat_.UnpackElements(Prizes[i][0]);
					GetPrizeItem_Result[i].SetOption(Prizes[i][1]);
				}
			}
			return GetPrizeItem_Result[index];
		}

		/// <summary>
		/// Matches never have a participation prize. Only the first row of partic_ is unpacked, and
		/// it is cached the same way as GetPrizeItem.
		/// </summary>
		public DataPack GetPrizePartic()
		{
			if (type_ == TYPE_MATCH) {
				return null;
			}

			if (partic_.Length == 0 || partic_[0][0] == -1) {
				return null;
			}
			bool isUpdate = GetPrizePartic_Result == null;
			if (!isUpdate) {
				if (GetPrizePartic_Item[0] != partic_[0][0] || GetPrizePartic_Item[1] != partic_[0][1]) {
					isUpdate = true;
				}
			}
			if (isUpdate) {
				GetPrizePartic_Item = Util.ArrayCopy(partic_[0]);
				GetPrizePartic_Result = apdat_.UnpackElements(partic_[0][0]);
				GetPrizePartic_Result.SetOption(partic_[0][1]);
			}
			return GetPrizePartic_Result;
		}

		/// <summary>
		/// An empty or -1 first row counts as no prizes at all.
		/// </summary>
		public int GetPrizeItemNum()
		{

			if (Prizes.Length <= 0 || Prizes[0][0] == -1) {
				return 0;
			}

			return Prizes.Length;
		}

		/// <summary>
		/// Squares the average lead speck over 150, applies the experience effect when
		/// specialEffectId_ is 0, divides by 10, and halves anything above 100. For example, an
		/// average of 300 gives 600, then 60. An average of 450 gives 1350, then 135, then 117.
		/// </summary>
		public int GetExperience()
		{
			if (racers_ == null) {
				return 0;
			}

			if (racers_.Length == 0) {
				return 0;
			}

			int exp = (racers_[0][RACER_SPEED] + racers_[0][RACER_ACCEL] + racers_[0][RACER_CURVE]) / 3;
			exp = (exp * exp) / 150;

			if (specialEffectId_ == SPECIALEFFECT_EXP) {
				exp = exp * specialEffectValue_ / 100;
			}

			exp /= 10;

			if (exp > 100) {
				exp = 100 + (exp - 100) / 2;
			}

			return exp;
		}

		public int GetDistance(int race = -1)
		{
			if (race == -1) {
				race = nextCircuit_;
			}
			race = AppData.Clamp(race, 0, circuits_.Length - 1);
			CircuitData circuit = apdat_.circuitData_[circuits_[race][CIRCUIT_ID]];
			return circuit.GetDistance() * circuits_[race][CIRCUIT_LAPS];
		}

		public int GetRoad(int race = -1)
		{
			if (race == -1) {
				race = nextCircuit_;
			}
			race = AppData.Clamp(race, 0, circuits_.Length - 1);
			CircuitData circuit = apdat_.circuitData_[circuits_[race][CIRCUIT_ID]];

			return circuit.GetRoad(weathers_[race]);
		}

		/// <summary>
		/// Uses the car's fuel cost and then scales it for this race.
		/// </summary>
		public int GetFuelCost(int race, Car car)
		{
			return GetFuelCost(race, car.GetFuelCost(true));
		}

		/// <summary>
		/// The scale is 50 percent plus 1 percent per 50 distance. For example, distance 5000 gives
		/// 150 percent. Match, rival and license entries use a quarter of the cost, and weekly
		/// entries double it.
		/// </summary>
		public int GetFuelCost(int race, int fuelCost)
		{
			int dist = GetDistance(race);
			int cpRatio = 50 + dist * 50 / 2500;
			int cost = fuelCost;
			if (type_ == TYPE_MATCH) {
				cost /= 4;
			} else if (type_ == TYPE_RIVAL) {
				cost /= 4;
			} else if (type_ == TYPE_LICENSE) {
				cost /= 4;
			} else if (type_ == TYPE_WEEK) {
				cost *= 2;
			}

			cost = cost * cpRatio / 100;

			return Util.GetRoundValue(cost);
		}

		/// <summary>
		/// Three images per trophy. For example, trophy_ 2 with rank 1 gives 7. Ranks outside 0 to
		/// 2 give -1.
		/// </summary>
		public int GetTrophyImage(int rank)
		{
			if (rank < 0 || 3 <= rank) {
				return -1;
			}
			return (trophy_ * 3) + rank;
		}

		/// <summary>
		/// Rivals are named after the lead character. With grandprix true, the name comes from the
		/// current circuit's country for FLAG_WORLD entries, or from its place otherwise. Other
		/// entries use name_ with a level suffix, and the circuit's place fills the &lt;0&gt; slot.
		/// </summary>
		public string GetName(bool grandprix = false, int levelupCount = -1)
		{
			if (levelupCount == -1) {
				levelupCount = levelupCount_;
			}

			if (circuits_ == null) {
				return name_;
			}

			if (type_ == TYPE_RIVAL) {
				return Language.LT("vs.<0>", apdat_.characters_[racers_[0][RACER_CHARA]].name_);
			}

			CircuitData circuit = apdat_.circuitData_[circuits_[0][0]];

			if (grandprix) {
				circuit = apdat_.circuitData_[circuits_[AppData.ClampMax(nextCircuit_, circuits_.Length - 1)][0]];
				if (Check(FLAG_WORLD)) {
					return Language.LT("<0>GP", circuit.country_);
				}
				return Language.LT("<0>GP", circuit.place_);
			}

			string name = name_;
			if (name.Length == 0) {
				name = Language.LT("<0>ﾚｰｽ", string.Empty);
			}

			// The main GP gets a prefix from PROMOGP_NAMES. Others get an ordinal of levelupCount
			// + 1.
			if (0 < levelupCount) {
				if (type_ == TYPE_GRANDPRIX && Check(FLAG_MAINGP)) {
					name = Language.LT(PROMOGP_NAMES[AppData.ClampMax(levelupCount, PROMOGP_NAMES.Length - 1)], string.Empty) + name;
				} else {
					string sub = string.Empty;
					// The number keeps its full value, while the suffix is chosen from c mod 10
					// once c passes 20. For example, 1 gives "2nd", 12 gives "13th", and 21 gives
					// "22nd". A TYPE_GRANDPRIX at level 2 or more shows "Final" instead.
					int c = levelupCount + 1;
					sub = string.Empty + c;
					if (20 < c) {
						c %= 10;
					}

					if (c == 1) {
						sub += Language.LT("st", string.Empty);
					} else if (c == 2) {
						sub += Language.LT("nd", string.Empty);
					} else if (c == 3) {
						sub += Language.LT("rd", string.Empty);
					} else {
						sub += Language.LT("th", string.Empty);
					}

					if (type_ == TYPE_GRANDPRIX && 2 <= levelupCount) {
						sub = Language.LT("Final", string.Empty);
					}

					name = name + " " + sub;
				}
			}
			return Language.LT(name, circuit.place_);
		}

		/// <summary>
		/// Sets weather and temperature for each circuit. A weather column of -1 means the weather
		/// is rolled, unless a levelled TYPE_GRANDPRIX keeps the previous weather.
		/// </summary>
		public void ResetWeather()
		{
			if (type_ == TYPE_RECYCLE) {
				return;
			}

			if (temperatures_ == null) {
				temperatures_ = new int[circuits_.Length];
			}
			if (weathers_ == null) {
				weathers_ = new int[circuits_.Length];
			}

			if (circuits_ == null) {
				return;
			}

			for (int i = 0; i < circuits_.Length; i++) {
				int[] circuitPram = circuits_[i];
				CircuitData circuit = apdat_.circuitData_[circuitPram[CIRCUIT_ID]];
				// Rolled weather is fine, or WEATHER_SNOW2 when the circuit's own flag bit 2 is
				// set.
				if (circuitPram[CIRCUIT_WEATHER] != -1) {
					weathers_[i] = circuitPram[CIRCUIT_WEATHER];
				} else if (type_ == TYPE_GRANDPRIX && 0 < levelupCount_) {
					// 前回の天気を維持
				} else {
					weathers_[i] = WEATHER_FINE;
					if (weathers_[i] != WEATHER_SNOW && circuit.Check(FLAG_WORLD)) {
						weathers_[i] = WEATHER_SNOW2;
					}
				}

				// A temperature column of 0 means a random temperature, so a fixed 0 cannot be
				// stored.
				if (circuitPram[CIRCUIT_TEMPER] != 0) {
					temperatures_[i] = circuitPram[CIRCUIT_TEMPER];
				} else {
					temperatures_[i] = GetRandomTempertature(circuit, circuitPram[CIRCUIT_TIMEZONE], weathers_[i]);
				}
			}
		}

		/// <summary>
		/// Starts from a value in the climate row's range, lowers it for morning, evening and
		/// night, and lowers and scales it for rain or snow. Snow above 3 becomes a small random
		/// value. Anything below -30 keeps only half its distance past -30; for example, -40
		/// becomes -35.
		/// </summary>
		public static int GetRandomTempertature(CircuitData circuit, int timezone = TIMEZONE_DAYTIME, int weather = WEATHER_FINE)
		{
			// Climate values start at -3, so 3 is added to get the row index.
			int[] weatherTemp = CircuitData.CLIMATETEMPERTATURES[circuit.climate_ + 3];
			int[] arr = weatherTemp;
			int temp = arr[0] + Util.Random(arr[1] - arr[0] + 1);
			if (timezone == TIMEZONE_MORNING || timezone == TIMEZONE_EVENING) {
				temp = temp - 2 - Util.Random(2);
			}
			if (timezone == TIMEZONE_NIGHT) {
				temp = temp - 4 - Util.Random(4);
			}
			if (weather == WEATHER_RAIN) {
				temp = temp - 3 - Util.Random(3);
				if (0 < temp) {
					temp = temp * 90 / 100;
				}
			} else if (weather == WEATHER_SNOW) {
				temp = temp - 10 - Util.Random(5);
				if (0 < temp) {
					temp = temp * 50 / 100;
				}
				if (3 < temp) {
					temp = Util.Random(4);
				}
			}

			if (temp < -30) {
				temp = -30 - (-30 - temp) / 2;
			}
			return temp;
		}

		/// <summary>
		/// Below 10 gives -1, 10 to 34 gives 0, and 35 or more gives 1.
		/// </summary>
		public static int GetTemperaturesLevel(int temperatures)
		{
			if (temperatures < 10) {
				return -1;
			} else {
				if (temperatures < 35) {
					return 0;
				}
			}
			return 1;
		}

		/// <summary>
		/// Returns null when no restriction is set. Only a body style restriction fills the message
		/// template, so a displacement restriction alone passes an empty template.
		/// </summary>
		public string GetQualification()
		{
			if (qualifyBodyStyle_ == -1 && qualifyDisplace_ == -1) {
				return null;
			}

			string mainSt = string.Empty;
			if (qualifyBodyStyle_ != -1) {
				mainSt = "<co=220,64,0><1></co> だけが参加出来ます。";
			}

			string sub = string.Empty;
			string bodyStyle = string.Empty;
			if (qualifyBodyStyle_ != -1) {
				bodyStyle = apdat_.bodyStyleData_[qualifyBodyStyle_].name_;
			}
			return Language.LT(mainSt, sub + "\t" + bodyStyle);
		}

		/// <summary>
		/// Fame entries also reject cars whose data already has a fame record.
		/// </summary>
		public bool CheckQualification(Car car)
		{
			CarData carData = car.GetData();

			if (qualifyBodyStyle_ != -1 && carData.bodyStyle_ != qualifyBodyStyle_) {
				return false;
			}

			if (Check(FLAG_FAME) && car.GetData().fameRecord_ != null) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Checks only the body style restriction.
		/// </summary>
		public bool CheckQualification(CarData car)
		{

			if (qualifyBodyStyle_ != -1 && car.bodyStyle_ != qualifyBodyStyle_) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Milliseconds left in the appearance window, never below 0.
		/// </summary>
		public long GetRemainingTime()
		{

			return AppData.ClampMin(appearTimeLength_ - (AppData.GetTimeMillis() - appearBeginTime_), 0L);
		}

		/// <summary>
		/// Rebuilds name_ for match, special and special GP entries. Other types keep the name they
		/// have. The special GP name uses the last circuit's country.
		/// </summary>
		public void ResetName(TeamData team = null)
		{
			if (type_ == TYPE_MATCH) {
				CircuitData circuit = GetCircuit();
				if (team == null) {
					team = apdat_.teamData_[racers_[0][RACER_TEAM]];
				}
				name_ = Language.LT("vs.<0>ﾏｯﾁ", team.GetName());
			} else if (type_ == TYPE_SPECIAL) {
				CircuitData circuit = GetCircuit();

				string subm = string.Empty;
				if (qualifyBodyStyle_ != -1) {
					subm = string.Empty + apdat_.bodyStyleData_[qualifyBodyStyle_].name_;
				}
				if (upperGrade_ <= 0) {
					name_ = Language.LT("<0><1>ﾁｬﾚﾝｼﾞ", circuit.place_ + "\t" + subm);
				} else {
					name_ = Language.LT("<0><1>上級ﾁｬﾚﾝｼﾞ", circuit.place_ + "\t" + subm);
				}
			} else if (type_ == TYPE_SPECIAL_GP) {
				// Uses the last circuit, not the current one.
				CircuitData circuit = GetCircuit(circuits_.Length - 1);

				string subm = string.Empty;
				if (qualifyBodyStyle_ != -1) {
					subm = string.Empty + apdat_.bodyStyleData_[qualifyBodyStyle_].name_;
				}

				name_ = circuit.country_ + subm + "GP";
			}
		}

		/// <summary>
		/// Raises the entry one level: clears per-level progress, rerolls weather, raises the lead
		/// specks by type, and recomputes derived values with a forced SetAutoData. It also adds
		/// caskets for non-GP types and lowers prize counts on the first level-up.
		/// </summary>
		public void LevelUp(bool evt = true)
		{
			levelupCount_++;
			levelupPossible_ = false;
			highRank_ = -1;
			rankPointDown_ = false;
			championCount_ = 0;

			ResetWeather();

			int[] SPECKS = new int[] { RACER_SPEED, RACER_ACCEL, RACER_CURVE };
			int[] racer = racers_[0];

			if (type_ == TYPE_GRANDPRIX) {
				if (Check(FLAG_MAINGP)) {
					// Main GP specks are the master GP lead plus diff*150 + diff*diff*5. For
					// example, promoGpDiff_ 4 adds 680. The first level-up also adds one lap to
					// every circuit.
					int round = promoGpDiff_;
					int third = 150;
					int fourth = 5;
					if (levelupCount_ == 2) {
						third = 150;
					}
					if (3 <= levelupCount_) {
						third = 150;
					}
					EntryData beforeEnt = apdat_.entryData_[ID_MASTER_GP];
					for (int i = 0; i < SPECKS.Length; i++) {
						int s = SPECKS[i];
						racer[s] = beforeEnt.racers_[0][s] + round * third + round * round * fourth;
					}

					if (levelupCount_ == 1) {
						racer[RACER_PARTS1] = 150;
						racer[RACER_PARTSLV1] = 50;
					} else if (levelupCount_ == 2) {
						racer[RACER_PARTS1] = 165;
						racer[RACER_PARTSLV1] = 50;
					} else if (3 <= levelupCount_) {
						racer[RACER_PARTS1] = 165;
						racer[RACER_PARTSLV1] = 50;
					}

					if (levelupCount_ == 1) {
						for (int i = 0; i < circuits_.Length; i++) {
							circuits_[i][CIRCUIT_LAPS]++;
						}
					}
				} else {
					// Other GPs add 50 plus 20 percent, so 500 becomes 650.
					int addhegemony = 50;
					int addhegemonyRatio = 20;
					for (int i = 0; i < SPECKS.Length; i++) {
						int s = SPECKS[i];
						racer[s] += addhegemony + racer[s] * addhegemonyRatio / 100;
					}
				}
			} else {
				// Weekly entries add 8 percent plus 15, so 200 becomes 231. Other types add 5
				// percent plus 30, so 200 becomes 240.
				for (int i = 0; i < SPECKS.Length; i++) {
					int s = SPECKS[i];
					if (type_ == TYPE_WEEK) {
						racer[s] += racer[s] * 8 / 100 + 15;
					} else {
						racer[s] += racer[s] * 5 / 100 + 30;
					}
				}
			}

			SetAutoData(true);

			if ((type_ != TYPE_GRANDPRIX)) {
				caskets_ += 1 + Util.Random(3);
			}

			acquireParticPrize_ = false;
			acquireWinningPrize_ = false;

			// On the first level-up, non-GP prize counts above 1 are halved, so 7 becomes 3. Item
			// id 2 is set to 5 instead.
			if (levelupCount_ == 1) {
				if (type_ != TYPE_GRANDPRIX) {
					for (int i = 0; i < prizes_.Length; i++) {
						if (prizes_[i][0] == -1) {
							continue;
						}
						DataPack item = apdat_.UnpackElements(prizes_[i][0]);
						if (item != null && item.type_ == 4 && item.Get<ItemData>().id_ == 2) {
							prizes_[i][1] = 5;
						} else if (1 < prizes_[i][1]) {
							prizes_[i][1] /= 2;
						}
					}
				}
			}

			ResetRankPoint();

			// A completed entry is found again, with popups only when evt is true.
			if (state_ == STATE_COMPLETE) {
				Find(evt);
			}
		}

		public int[][] GetRacers()
		{
			return racers_;
		}

		public int GetAudiencePointRatio()
		{
			int ratio = levelupCount_ * 10;
			return ratio;
		}

		/// <summary>
		/// Returns 0 when there are no racers.
		/// </summary>
		private int CalcLevel()
		{
			int[][] racers = GetRacers();
			if (racers.Length <= 0) {
				return 0;
			}

			return CalcLevel(racers[0][RACER_SPEED], racers[0][RACER_ACCEL], racers[0][RACER_CURVE]);
		}

		/// <summary>
		/// The average of the three specks divided by 70. For example, 210 gives level 3.
		/// </summary>
		public static int CalcLevel(int speed, int accel, int curve)
		{
			int spd = (speed + accel + curve) / 3;

			int lv = spd / 70;
			return lv;
		}

		public LicenseData GetLicense()
		{
			for (int i = 0; i < apdat_.licenseData_.Length; i++) {
				if (apdat_.licenseData_[i] != null) {
					if (apdat_.licenseData_[i].entry_ == id_) {
						return apdat_.licenseData_[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// License and match entries give 0. Otherwise rankPoint_*100 is cut to 30 percent for any
		/// rank below first, after a drop, or before the last race. It then eases toward 70 percent
		/// across entries_ and is divided by 100, with a minimum of 1.
		/// </summary>
		public int GetRankPoint(int rank = 0)
		{
			if (type_ == TYPE_LICENSE || type_ == TYPE_MATCH) {
				return 0;
			}

			int point = rankPoint_ * 100;

			if (rank != 0 || rankPointDown_ || nextCircuit_ + 1 < circuits_.Length) {
				point = point * 30 / 100;
			}

			point = Graph.Easing(point, point * 70 / 100, entries_, rank);

			return AppData.ClampMin(point / 100, 1);
		}

		/// <summary>
		/// Uses the average lead speck. For example, 300 gives 12 + 18 + 15 = 45. Values above 220
		/// keep a fifth of the excess, so 320 becomes 240.
		/// </summary>
		void ResetRankPoint()
		{
			//ランクポイントの値の基準
			int speed = 0;
			if (racers_ != null && 0 < racers_.Length) {
				speed = (racers_[0][RACER_SPEED] + racers_[0][RACER_ACCEL] + racers_[0][RACER_CURVE]) / 3;
			}
			rankPoint_ = AppData.ClampMin(12 + speed * speed / 5000 + speed / 20, 1);
			if (rankPoint_ > 220) {
				rankPoint_ = 220 + (rankPoint_ - 220) / 5;
			}
		}

		/// <summary>
		/// Builds a computer-driven car for a racer row. The car data comes from the row, or from
		/// defaultCar when the car column is -1, so that argument must be non-null for such rows.
		/// </summary>
		public game.Car MakeCar(int index, CarData defaultCar = null)
		{
			int[] racer = racers_[index];
			int[] top = racers_[0];

			TeamData team = apdat_.teamData_[racer[0]];
			int speckUp = 0;
			if ((type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP)) {
				speckUp = speckUp_;
			}
			CarData car = racer[RACER_CAR] == -1 ? defaultCar : apdat_.carData_[racer[RACER_CAR]];
			game.Car c = new game.Car(team.id_, 0, car.id_);
			// Teams with flag bit 2 take the driver's color. Others use the team color.
			if (team.Check(FLAG_WORLD)) {
				c.color_ = apdat_.characters_[racer[RACER_CHARA]].GetColor();
			} else {
				c.color_ = team.color_;
			}
			// Copies 28 spec slots from the car data. Slots 1 to 3 are then replaced by the row's
			// specks plus the GP speck bonus, and slots 18 and 22 to 25 by its road values.
			for (int i = 0; i < 28; i++) {
				c.speck_[i] = car.GetSpeck(i, null, false, true);
			}
			c.durability_ = c.speck_[0];
			c.speck_[1] = racer[RACER_SPEED] + speckUp;
			c.speck_[2] = racer[RACER_ACCEL] + speckUp;
			c.speck_[3] = racer[RACER_CURVE] + speckUp;

			c.speck_[18] = racer[RACER_DOWNFORCE] == -1 ? 0 : racer[RACER_DOWNFORCE];

			c.speck_[22] = racer[RACER_ONROAD] == -1 ? 100 : racer[RACER_ONROAD];
			c.speck_[23] = racer[RACER_OFFROAD] == -1 ? 100 : racer[RACER_OFFROAD];
			c.speck_[24] = racer[RACER_WET] == -1 ? 100 : racer[RACER_WET];
			c.speck_[25] = racer[RACER_FROZEN] == -1 ? 100 : racer[RACER_FROZEN];

			c.mob_ = true;

			// Road 1 sets tire 1 and road 3 sets tire 2. Road 0 sets tire 0 only from level 4, and
			// any other road keeps the car's default tire.
			int road = GetRoad();
			if (road == 0) {
				if (4 <= level_) {
					c.tire_ = 0;
				}
			} else if (road == 1) {
				c.tire_ = 1;
			} else if (road == 3) {
				c.tire_ = 2;
			}

			// A part's level is raised to at least 1.
			if (racer[RACER_PARTS1] != -1) {
				c.parts_[0] = new Parts(apdat_.partsData_[racer[RACER_PARTS1]], null);
				c.parts_[0].level_ = AppData.ClampMin(racer[RACER_PARTSLV1], 1);
			}

			if (racer[RACER_PARTS2] != -1) {
				c.parts_[1] = new Parts(apdat_.partsData_[racer[RACER_PARTS2]], null);
				c.parts_[1].level_ = AppData.ClampMin(racer[RACER_PARTSLV2], 1);
			}
			return c;
		}

		/// <summary>
		/// Replaces the followers with randomly picked opponents. The average of specks 1 to 3
		/// selects the team group: 250 or more gives group 1, and 500 or more gives group 2.
		/// </summary>
		public void MakeSubRacers(int[] specks)
		{
			CircuitData curcuit = GetCircuit();
			int road = GetRoad();

			int SENCE_TIMES = 5;
			entries_ = SENCE_TIMES;

			int spd = specks[1]; //自身のスピード
			int acc = specks[2]; //自身の加速力
			int cur = specks[3]; //自身のコーナリング

			int spdByWet = specks[18]; //自身のぬれ路面時のスピード

			int spdAvg = (spd + acc + cur) / 3;

			int level = 0;
			if (spdAvg >= 500) {
				level = 2;
			} else if (spdAvg >= 250) {
				level = 1;
			}

			List<TeamData> teams = new List<TeamData>();
			foreach (TeamData tm in apdat_.teamData_) {
				if (tm != null && tm.id_ != 0 && tm.type_ == 0 && tm.group_ == level) {
					teams.Add(tm);
				}
			}

			// Up to 5 rows, limited to one more than the number of eligible teams. For example, 2
			// eligible teams give 3 rows.
			entries_ = AppData.ClampMax(entries_, teams.Count + 1);

			int[][] won = JTool.MakeArray<int[][]>(new int[] { entries_, RACER_END });
			Util.ArrayInit(won, -1);

			// The existing lead row is kept, and SetAutoData then fills the followers' specks from
			// it.
			if (racers_ != null) {
				won[0] = racers_[0];
			}

			racers_ = won;

			SetAutoData();

			// Each follower takes a random team that is then removed from the pool, so no two
			// followers share a team.
			for (int i = 1; i < racers_.Length; i++) {
				int[] one = racers_[i];

				int team = Util.Random(teams.Count);
				// Each car's weight is 100 halved once per step that the eased average exceeds the
				// car's value 0; for example, 3 steps give 12. Cars above the eased value are
				// skipped, and the weight is then lowered or zeroed by body style for the
				// circuit's fine-weather road.
				int ratio = Graph.Easing(0, 10, 999, (spd + acc + cur) / 3);
				int[] ratios = new int[apdat_.carData_.Length];
				for (int j = 0; j < apdat_.carData_.Length; j++) {
					CarData dat = apdat_.carData_[j];
					if (dat == null || !dat.Check(16L)) {
						continue;
					}

					int rank = ratio - dat.GetValue(0);
					if (rank < 0) {
						continue;
					}

					int r = 100;
					for (int k = 0; k < rank; k++) {
						r /= 2;
					}

					int road2 = curcuit.GetRoad(0);
					if (road2 == 0) {
						if (dat.bodyStyle_ == 3) {
							r /= 4;
						}
					} else if (road2 == 1) {
						if (dat.bodyStyle_ == 1) {
							r /= 4;
						}
						if (dat.bodyStyle_ == 2) {
							r = 0;
						}
					} else if (road2 == 3) {
						if (dat.bodyStyle_ == 1) {
							r /= 8;
						}
						if (dat.bodyStyle_ == 2) {
							r = 0;
						}
					}
					ratios[j] = r;
				}

				one[RACER_TEAM] = teams[team].id_;
				one[RACER_CAR] = Util.RandomChoice(ratios);
				one[RACER_CHARA] = apdat_.teamData_[one[RACER_TEAM]].driver_;
				one[RACER_DOWNFORCE] = spdByWet;
				teams.RemoveAt(team);
			}
		}

		/// <summary>
		/// Picks new audience characters. The entry's level percentile among free entries sets a
		/// target position among candidates sorted by audienceHope_. Each slot then draws from the
		/// candidates whose sorted position is nearest that target.
		/// </summary>
		public void ResetRandomAudience()
		{

			List<EntryData> entries = new List<EntryData>();
			foreach (EntryData ent in apdat_.entryData_) {
				if (ent != null && ent.type_ == 0) {
					entries.Add(ent);
				}
			}

			// Bubble sorts that keep the order of ties, by level and then by hope.
			for (int i = 0; i < entries.Count - 1; i++) {
				for (int j = entries.Count - 1; j > i; j--) {
					if (entries[j - 1].level_ > entries[j].level_) {
						Util.ArrayChange(entries, j - 1, j);
					}
				}
			}

			List<Character> audiences = new List<Character>();
			foreach (Character ch in apdat_.characters_) {
				if (ch == null) {
					continue;
				}
				if (ch.Check(128L)) {
					audiences.Add(ch);
				}
			}

			for (int i = 0; i < audiences.Count - 1; i++) {
				for (int j = audiences.Count - 1; j > i; j--) {
					if (audiences[j - 1].audienceHope_ > audiences[j].audienceHope_) {
						Util.ArrayChange(audiences, j - 1, j);
					}
				}
			}

			// The percentile of the last free entry whose level does not exceed this entry's
			// level.
			int loffset = 0;
			for (int i = 0; i < entries.Count; i++) {
				if (level_ < entries[i].level_) {
					break;
				}
				loffset = i * 100 / entries.Count;
			}

			// Two or three more than the fixed audiences, capped at 3. GP types always use 3.
			int audicenceNum = AppData.ClampMax(audiencesFirst_.Length + 2 + Util.Random(2), 3);
			if (type_ == TYPE_GRANDPRIX || type_ == TYPE_SPECIAL_GP) {
				audicenceNum = 3;
			}
			audiences_ = new int[audicenceNum];
			System.Array.Copy(audiencesFirst_, 0, audiences_, 0, audiencesFirst_.Length);

			int gainedCount = 0;
			for (int i = 0; i < audiencesFirst_.Length; i++) {
				if (apdat_.characters_[audiencesFirst_[i]].Check(FLAG_FAME)) {
					gainedCount++;
				}
			}

			int ffirst = 10;
			for (int i = audiencesFirst_.Length; i < audiences_.Length; i++) {

				// Each fame audience already chosen moves the target up by 5 points.
				int myOffset = AppData.ClampMin(loffset - 5 + gainedCount * 5, 0);
				
				int[][] choices = new int[audiences.Count][];
				for (int k = 0; k < audiences.Count; k++) {
					Character ch = audiences[k];
					choices[k] = new int[2];
					choices[k][0] = ch.id_;

					// Candidates below the target lose twice as fast. For example, with a target
					// of 40, a candidate at 50 scores 90 and one at 30 scores 80.
					int chOffset = k * 100 / audiences.Count;

					if (myOffset <= chOffset) {
						choices[k][1] = AppData.ClampMin(100 - System.Math.Abs(myOffset - chOffset), 0);
					} else {
						choices[k][1] = AppData.ClampMin(100 - System.Math.Abs(myOffset - chOffset) * 2, 0);
					}
				}

				for (int start = 0; start < choices.Length - 1; start++) {
					for (int j = choices.Length - 1; j > start; j--) {
						if (choices[j - 1][1] < choices[j][1]) {
							Util.ArrayChange(choices, j - 1, j);
						}
					}
				}

				// Takes the score at the top ffirst percent and widens the range to the last index
				// sharing that score. For example, with 20 choices where indices 2 to 4 tie, the
				// draw covers 0 to 4.
				int limit = choices[choices.Length * ffirst / 100][1];

				for (int k = choices.Length - 1; 0 <= k; k--) {
					if (choices[k][1] == limit) {
						limit = k;
						break;
					}
				}

				int choiceO = Util.Random(limit + 1);

				// A pick is rejected when it repeats an earlier character or its audienceHope_.
				// The slot is then retried with a window 10 points wider.
				bool ok = true;
				for (int j = 0; j < i; j++) {
					Character preOne = apdat_.characters_[audiences_[j]];
					Character current = apdat_.characters_[choices[choiceO][0]];
					if (preOne == current || preOne.audienceHope_ == current.audienceHope_) {
						ok = false;
					}
				}

				if (!ok) {
					i--;
					ffirst += 10;
				} else {
					audiences_[i] = choices[choiceO][0];
					gainedCount++;
					ffirst = 10;
				}
			}
			SortAudiences();
		}

		/// <summary>
		/// Orders audiences by audienceHope_, with characters lacking flag bit 128 moved to the
		/// end. Both arrays are swapped together.
		/// </summary>
		public void SortAudiences()
		{
			if (audiences_.Length == 0) {
				return;
			}

			int[] points = new int[audiences_.Length];
			for (int i = 0; i < audiences_.Length; i++) {
				Character chara = apdat_.characters_[audiences_[i]];

				points[i] = chara.audienceHope_;
				if (!chara.Check(FLAG_FAME)) {
					points[i] = 100000;
				}
			}

			for (int i = 0; i < points.Length - 1; i++) {
				for (int j = points.Length - 1; j > i; j--) {
					if (points[j - 1] > points[j]) {
						Util.ArrayChange(points, j - 1, j);
						Util.ArrayChange(audiences_, j - 1, j);
					}
				}
			}
		}

		/// <summary>
		/// Ranks past the table clamp to its last entry, 30.
		/// </summary>
		public static int GetRankExpRatio(int rank)
		{
			return RANK_EXP_RATIO[AppData.ClampMax(rank, RANK_EXP_RATIO.Length - 1)];
		}

		/// <summary>
		/// Reads save_.ints at index 16, the value of FLAG_PRIZE_REVISE. When it is 2 or more,
		/// every entry reports world.
		/// </summary>
		public bool IsWorld()
		{
			if (2 <= apdat_.save_.ints[FLAG_PRIZE_REVISE]) {
				return true;
			}
			return Check(FLAG_WORLD);
		}

		/// <summary>
		/// A set host overrides everything. A levelled TYPE_GRANDPRIX maps levels 1 to 3 to
		/// characters 32 to 34. Otherwise the national or world president is chosen by IsWorld.
		/// </summary>
		public int GetPresident()
		{
			if (hostPresident_ != -1) {
				return hostPresident_;
			}

			if (type_ == TYPE_GRANDPRIX) {
				if (levelupCount_ == 1) {
					return 32;
				} else if (levelupCount_ == 2) {
					return 33;
				} else if (levelupCount_ == 3) {
					return 34;
				}
			}

			if (!IsWorld()) {
				return apdat_.charaNationalPresident_;
			} else {
				return apdat_.charaWorldPresident_;
			}
		}

		/// <summary>
		/// A levelled TYPE_GRANDPRIX uses its president as staff.
		/// </summary>
		public int GetStaff()
		{
			if (hostStaff_ != -1) {
				return hostStaff_;
			}

			if (type_ == TYPE_GRANDPRIX && 1 <= levelupCount_) {
				return GetPresident();
			}

			if (!IsWorld()) {
				return apdat_.charaNationalStaff_;
			} else {
				return apdat_.charaWorldStaff_;
			}
		}

		/// <summary>
		/// The period includes its start and excludes its end, and it requires app flag 1.
		/// </summary>
		public bool CheckEntryPeriod()
		{
			if (entryStartDate_ == -1 || !apdat_.Check(1)) {
				return false;
			}

			long now = AppData.GetTimeMillis();
			return entryStartDate_ <= now && now < entryLastDate_;
		}

		/// <summary>
		/// With FLAG_RANKUP, the ceremony follows the level-up count, clamped to 2.
		/// </summary>
		public int GetCeremony()
		{
			if (Check(FLAG_RANKUP)) {
				return AppData.ClampMax(levelupCount_, 2);
			}
			return ceremony_;
		}

		/// <summary>
		/// Gives each circuit slot a distinct random circuit from those without flag bit 4, so the
		/// pool must hold at least as many circuits as there are slots. Each slot also gets rolled
		/// weather, 2 laps, a timezone and a temperature.
		/// </summary>
		public void ResetFameCircuits()
		{
			List<CircuitData> circuits = new List<CircuitData>();
			foreach (CircuitData circuit in apdat_.circuitData_) {
				if (circuit == null || circuit.Check(4L)) {
					continue;
				}
				circuits.Add(circuit);
			}
			for (int i = 0; i < this.circuits_.Length; i++) {
				int idx = Util.Random(circuits.Count);
				CircuitData cur = circuits[idx];
				circuits.RemoveAt(idx);
				this.circuits_[i][CIRCUIT_ID] = cur.id_;

				// 天気
				List<int[]> ratios = new List<int[]>();
				// Weighted weather roll. With all three options the weights total 160: rolls under
				// 100 give fine, under 130 give rain, and the rest give snow.
				ratios.Add(new int[] { WEATHER_FINE, 100 });
				if (cur.weatherRatios_[WEATHER_FINE] > 0 && cur.GetRoad(WEATHER_FINE) == WEATHER_FINE) {
					ratios.Add(new int[] { WEATHER_RAIN, 30 });
				}
				if (cur.weatherRatios_[WEATHER_RAIN] > 0 && cur.GetRoad(WEATHER_SNOW) == WEATHER_SNOW2) {
					ratios.Add(new int[] { WEATHER_SNOW, 30 });
				}
				int ratioSum = 0;
				for (int j = 0; j < ratios.Count; j++) {
					ratioSum += ratios[j][1];
				}
				int r = Util.Random(ratioSum);
				int s = 0;
				for (int j = 0; j < ratios.Count; j++) {
					s += ratios[j][1];
					if (r < s) {
						this.circuits_[i][CIRCUIT_WEATHER] = ratios[j][0];
						break;
					}
				}

				// 周回数
				this.circuits_[i][CIRCUIT_LAPS] = 2;

				// 時間帯
				this.circuits_[i][CIRCUIT_TIMEZONE] = TIMEZONE_DAYTIME;
				// Only circuits with lights can roll night (under 10) or evening (under 20).
				if (cur.hasLight_) {
					int ran = Util.Random(100);
					if (ran < 10) {
						this.circuits_[i][CIRCUIT_TIMEZONE] = TIMEZONE_NIGHT;
					} else if (ran < 20) {
						this.circuits_[i][CIRCUIT_TIMEZONE] = TIMEZONE_EVENING;
					}
				}

				// 気温
				this.circuits_[i][CIRCUIT_TEMPER] = GetRandomTempertature(cur, this.circuits_[i][CIRCUIT_TIMEZONE], this.circuits_[i][CIRCUIT_WEATHER]);
			}
		}

		/// <summary>
		/// Keeps the first record for each slot and ignores later ones. GP entries also store it by
		/// level.
		/// </summary>
		public void SetWinningRecord(CarRecord record, int level = -1)
		{
			if (level == -1) {
				level = levelupCount_;
			}
			if (winningRecord_ == null) {
				winningRecord_ = record;
			}

			if (type_ == TYPE_GRANDPRIX) {
				if (winningRecordList_ == null) {
					winningRecordList_ = new List<CarRecord>();
				}
				// Pads the list with nulls up to the level. For example, level 2 on an empty list
				// gives [null, null, record].
				while (level >= winningRecordList_.Count) {
					winningRecordList_.Add(null);
				}
				if (winningRecordList_[level] == null) {
					winningRecordList_[level] = record;
				}
			}
		}

		/// <summary>
		/// Level 0 returns the first record. Other levels read the per-level list and give null
		/// when out of range.
		/// </summary>
		public CarRecord GetWinningRecord(int level = -1)
		{
			if (level == -1) {
				level = levelupCount_;
			}
			if (level == 0) {
				return winningRecord_;
			}
			if (winningRecordList_ != null && 0 <= level && level < winningRecordList_.Count) {
				return winningRecordList_[level];
			}
			return null;
		}
	}
}
