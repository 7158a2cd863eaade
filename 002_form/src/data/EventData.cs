/*
 * Turns one tab-separated text row into an event record: an id, a name, a type, a timing value,
 * and two integer scripts (conditions and actions). ReadScript decodes each script as
 * "&"-separated commands whose fields are ","-separated integers, and CheckScript looks for a
 * command code in field 0 of each command. CheckTerm passes the condition script to the shared
 * AppData and, when it passes, has AppData execute the event by id at once. AppData is fetched
 * only in Load, so some event must be loaded before CheckTerm, CheckNotFind or Find runs.
 */
using System;
using bririlin.unity.util;
using main;

namespace data
{
	public class EventData : BaseData
	{
		/// <summary>
		/// Shared by every EventData and set lazily in Load, so one AppData lookup serves all
		/// events.
		/// </summary>
		private static AppData apdat_;

		//イベント種別
		public const int TYPE_SYSTEM = 0;

		//トリガ条件
		public const int TERM_NG = 0;
		public const int TERM_MONEY = 1;
		public const int TERM_EVENT = 2;
		public const int TERM_YEAR = 3;
		public const int TERM_MONTH = 4;
		public const int TERM_WEEK = 5;
		public const int TERM_HOUR = 6;
		public const int TERM_FIND_CHARACTER = 7;
		public const int TERM_RESEARCH_DATA = 8;
		public const int TERM_ENTRY = 9;
		public const int TERM_TUNE_COUNT = 10;
		public const int TERM_TUNE_RATIO = 11;
		public const int TERM_PARTS = 12;
		public const int TERM_CAR = 13;
		public const int TERM_RANK = 14;
		public const int TERM_FUEL_MAX = 15;
		public const int TERM_NITRO_MAX = 16;
		public const int TERM_TECHNOLOGY = 17;
		public const int TERM_TEAM_RANK = 18;
		public const int TERM_ENTRY_COUNT = 19;
		public const int TERM_FLAG = 20;
		public const int TERM_LICENSE = 21;
		public const int TERM_RESEARCH = 22;
		public const int TERM_RESEARCH_COUNT = 23;
		public const int TERM_FACTORY_ENVIROMENT = 24;
		public const int TERM_BUILD = 25;
		public const int TERM_LEVEL_MAX = 26;
		public const int TERM_BUILD_LEVEL = 27;
		public const int TERM_SPECIAL = 28;
		public const int TERM_CHIP = 29;
		public const int TERM_SERVER_SWITCH = 30;

		//スクリプト命令
		public const int SCR_MONEY = 0;
		public const int SCR_EVENT = 1;
		public const int SCR_TALK = 2;
		public const int SCR_NEWS = 3;
		public const int SCR_EVTMSG = 4;
		public const int SCR_DELAY = 5;
		public const int SCR_WAIT = 6;
		public const int SCR_FLAG_ON = 7;
		public const int SCR_FLAG_OFF = 8;
		public const int SCR_PARTS = 9;
		public const int SCR_SPONSOR = 10;
		public const int SCR_ITEM = 11;
		public const int SCR_CAR = 12;
		public const int SCR_DRIVE = 13;
		public const int SCR_RESEARCH_DATA = 14;
		public const int SCR_ENTRY = 15;
		public const int SCR_TRAINING = 16;
		public const int SCR_INTRODUCTION = 17;
		public const int SCR_CHARACTER = 18;
		public const int SCR_GIFT = 19;
		public const int SCR_WAIRO = 20;
		public const int SCR_SALE = 21;
		public const int SCR_FUEL = 22;
		public const int SCR_NITRO = 23;
		public const int SCR_TOUCH_GUIDE = 24;
		public const int SCR_TECHNOLOGY = 25;
		public const int SCR_PRESENT = 26;
		public const int SCR_BUILD = 27;
		public const int SCR_DELAY_INTERVAL = 28;
		public const int SCR_RESEARCH = 29;
		public const int SCR_SUPPLY = 30;
		public const int SCR_EXTENTION = 31;
		public const int SCR_COMPOSE_LEVEL = 32;
		public const int SCR_EVOLUTION = 33;
		public const int SCR_SPONSOR_REWARDS = 34;
		public const int SCR_RIVAL = 35;
		public const int SCR_TALK_TYPE = 36;
		public const int SCR_FIND = 37;
		public const int SCR_BOX_SET = 38;
		public const int SCR_BOX_OPEN = 39;
		public const int SCR_GRAIN = 40;
		public const int SCR_LEVEL_LIMIT = 41;
		public const int SCR_BILLING_GIFT = 42;
		public const int SCR_BUILD_LEVEL = 43;
		public const int SCR_SPECIAL = 44;
		public const int SCR_NOTICE_GIFT = 45;
		public const int SCR_EVTMSG2 = 46;
		public const int SCR_COLLABO_FIN = 47;


		public String name_;
		public int type_;
		public int timing_;
		/// <summary>
		/// Each inner array is one command, and CheckScript treats its first field as the command
		/// code.
		/// </summary>
		public int[][] termsScript_;
		public int[][] execsScript_;

		/// <summary>
		/// One entry per line of the source text given to LoadStringTable; it is shared by all
		/// events.
		/// </summary>
		public static String[] stringTable_;

		public EventData ()
		{
		}

		public EventData (String src)
		{
			// Parses at once, which also sets apdat_ if it is still null.
			Load (src);
		}

		public void Load (String src)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}

			// ri walks the columns in a fixed order: id, name, type, timing, conditions, actions.
			// A row with fewer columns throws when indexed.
			int ri = 0;
			String[] tokens = StringUtil.Split (src, "\t");
			id_ = java.lang.JInteger.ParseInt (tokens [ri++]);
			name_ = tokens [ri++];
			type_ = java.lang.JInteger.ParseInt (tokens [ri++]);
			timing_ = java.lang.JInteger.ParseInt (tokens [ri++]);
			termsScript_ = ReadScript (tokens [ri++]);
			execsScript_ = ReadScript (tokens [ri++]);
		}

		/// <summary>
		/// For example, "1,500&amp;7,3" yields {{1,500},{7,3}}. Commands may differ in length, and
		/// a non-numeric field fails in ParseInt.
		/// </summary>
		public static int[][] ReadScript (String source)
		{
			// A null or empty source gives a zero-length array rather than null, so callers can
			// loop over it, and CheckScript then returns false.
			if (source == null || source.Length == 0) {
				return new int[0][];
			}

			String[] temp = StringUtil.Split (source, "&");

			int[][] dst = new int[temp.Length][];
			for (int i = 0; i < temp.Length; i++) {
				String[] temp_ = StringUtil.Split (temp [i], ",");
				dst [i] = new int[temp_.Length];
				for (int j = 0; j < temp_.Length; j++) {
					dst [i] [j] = java.lang.JInteger.ParseInt (temp_ [j]);
				}
			}

			return dst;
		}

		public static bool CheckScript (int[][] script, int scrId)
		{
			for (int i = 0; i < script.Length; i++) {
				// Only field 0 is compared, so for {{1,500},{7,3}} a search for 7 returns true and
				// a search for 3 returns false.
				if (script [i] [0] == scrId) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Linear scan that returns the array index, not the id. The first match wins for duplicate
		/// ids, and -1 means no match.
		/// </summary>
		public static int Search (EventData[] events, int id)
		{
			for (int i = 0; i < events.Length; i++) {
				if (events [i].id_ == id) {
					return i;
				}
			}

			return -1;
		}

		public static void LoadStringTable (String src)
		{
			stringTable_ = StringUtil.Split (src, "\n");
		}

		public override int GetTiming ()
		{
			return timing_;
		}

		public override  bool CheckTerm ()
		{
			// The condition script is evaluated by AppData, not by this class.
			bool result = apdat_.CheckTermScript (termsScript_);
			if (result) {
				// A passing check triggers execution too, so CheckTerm has a side effect and
				// calling it twice may run the event twice.
				Find ();
			}
			return result;
		}

		public override  bool CheckNotFind ()
		{
			// True when AppData does not report this id as already handled.
			return !apdat_.CheckAlreadyEvent (id_);
		}

		public void Find ()
		{
			apdat_.ExecEvent (id_, null, null);
		}
	}
}
