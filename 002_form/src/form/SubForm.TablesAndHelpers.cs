/*
 * Supplies SubForm with static lookup tables, colour values, configuration slots, comparison
 * helpers and small nested types. The comparison helpers return a long whose sign decides the
 * order: negative puts x first and positive puts y first. Several of them read the instance's
 * apdat_ data, so they only work on a SubForm whose data is loaded. MatchRaceCapture is the one
 * piece with behaviour. It briefly replaces the form's match-race lists and view state, draws the
 * form into an offscreen image, and then puts every replaced value back.
 */
using System;
using java.lang;
using java.util;
using bririlin.unity.graphics;

using Image = bririlin.unity.ui.Image;
using Graphics = bririlin.unity.ui.Graphics;

using game;
using game.multiplay;

namespace form
{

    public partial class SubForm : MyFormBase , JRunnable 
   {
        /// <summary>
        /// Each row has exactly five ints, and every new int[5] row is all zeros. Most non-zero
        /// rows are {0,3,0,0,0}. The few other values in the first, second, fourth and fifth
        /// columns stand as they are, so change a row only with the code that indexes this table.
        /// </summary>
        private static readonly int[][] configData_ = new int[][]
        {
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {7, 3 ,0 , 1 ,0},
            new int[] {0, 3 ,0 , 1 ,0},
            new int[] {11, 3 ,0 , 1 ,0},
            new int[] {0, 3 ,0 , 1 ,0},
            new int[] {0, 3 ,0 , 1 ,0},
            new int[] {0, 3 ,0 , 1 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[5],
            new int[] {0, 3 ,0 , 1 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {17, 18, 0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {1, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 1 ,0},
            new int[] {0, 3 ,0 , 1 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 1 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 1 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[5],
            new int[5],
            new int[5],
            new int[5],
            new int[5],
            new int[5],
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {13, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {30, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {30, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {14, 3 ,0 , 0 ,0},
            new int[] {21, 3 ,0 , 0 ,0},
            new int[5],
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 24,0 , 0,0},
            new int[5],
            new int[] {0, 24,0 , 0, 0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[5],
            new int[] {17, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {27, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {29, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {17, 18, 0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {37, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[5],
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[5],
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,1},
            new int[] {0, 3 ,0 , 0 ,1},
            new int[] {0, 3 ,0 , 0 ,1},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 24,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {11, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5],
            new int[5],
            new int[] {0, 3 ,0 , 0 ,0},
            new int[] {0, 3 ,0 , 0 ,0},
            new int[5]
        };

        /// <summary>
        /// Menu labels, most in half-width katakana, with two entries in Chinese. An entry is
        /// picked by its position, so inserting a label shifts the index of every label after it.
        /// </summary>
        private static readonly String[] MENU_STR =
        {
            "ｼｽﾃﾑ", "セーブ", "設定変更", "遊び方", "Netﾗﾝｷﾝｸﾞ", "ｹﾞｰﾑ終了",
            "続きから", "最初から", "削除する", "ﾀｲﾄﾙへ", "研究", "本部", "ｽﾀｯﾌ",
            "情報", "試合日程", "ﾁｰﾑ順位", "ﾚｰｽ", "ｶﾞﾚｰｼﾞ", "人材",
            "ﾒﾝﾊﾞｰﾘｽﾄ", "配属替え", "リタイア", "ﾁｰﾑ情報",
            "ﾊﾟｰﾂ装着", "売却する", "改良", "建築", "持ち物",
            "ﾃｸﾉﾛｼﾞｰ", "施設一覧", "フレンド", "ｵｰﾌﾞﾎﾞｰﾅｽ",
            "早送り", "SP送信", "つぶやき", "兑换码", "邮件"
        };

        /// <summary>
        /// The rows have different lengths (6, 5 and 2). Code that walks a row must use that row's
        /// own Length and not a fixed count.
        /// </summary>
        private static readonly int [][] MENU_HIERARCHY =
        {
            new int[] { 11, 19, 29, 22, 28,31 },
            new int[] { 0,1,2,3, 30},	//システム
            new int[] { 11,4 }	
        };
        /// <summary>
        /// Text colours for a main-menu entry when it is selected and when it is not, packed by
        /// Graphics.GetColorOfRGB from 0–255 red, green and blue values.
        /// </summary>
        private static int SC_MAINMENU_SELECT = Graphics.GetColorOfRGB(30, 30, 30);
        private static int SC_MAINMENU_NOTSELECT = Graphics.GetColorOfRGB(204, 220, 228);

        /// <summary>
        /// These colours are public static fields and not readonly, so any code can reassign them,
        /// and the change is seen by every form.
        /// </summary>
        public static int SC_WINDOW_TITLE = Graphics.GetColorOfRGB(247, 253, 247);
        public static int SC_WINDOW_TITLE2 = Graphics.GetColorOfRGB(44, 54, 105);

        public static int SC_WINDOW_BLACK = Graphics.GetColorOfRGB(91, 51, 30);
        public static int SC_WINDOW_WHITE = Graphics.GetColorOfRGB(255, 255, 254);
        public static int SC_WINDOW_RED = Graphics.GetColorOfRGB(255, 100, 25);
        public static int SC_WINDOW_BLUE = Graphics.GetColorOfRGB(0, 100, 255);
        public static int SC_WINDOW_SELECT = Graphics.GetColorOfRGB(255, 187, 76);
        public static int SC_WINDOW_GRAY = Graphics.GetColorOfRGB(156, 155, 155);
        public static int SC_WINDOW_DARK_GRAY = Graphics.GetColorOfRGB(79, 79, 79);

        public static int SC_WINDOW_TICKET1 = Graphics.GetColorOfRGB(219, 240, 22);
        public static int SC_WINDOW_TICKET2 = Graphics.GetColorOfRGB(0, 0, 0);
        public static int SC_WINDOW_TICKET_G = Graphics.GetColorOfRGB(243, 234, 0);

        /// <summary>
        /// All of these start at -1 or null. Indexing an array with -1 throws, and so does indexing
        /// a null array. They must therefore be assigned before any code uses them.
        /// </summary>
        internal static int CONFIG_QUALITY = -1;
        internal static int CONFIG_SPEED = -1;
        internal static int CONFIG_BGM = -1;
        internal static int CONFIG_SE = -1;
        internal static int CONFIG_CURRENCY = -1;
        internal static int CONFIG_ORIENTATION = -1;
        internal static int CONFIG_CHANGE_SPEED = -1;
        internal static int CONFIG_VIB = -1;
        internal static String[] CONFIG_NAMES = null;
        internal static String[][] CONFIG_VALUE_NAMES = null;
        internal static int[] CONFIG_VALUES = null;
        internal static bool[] CONFIG_VALUE_REVERSE = null;
        internal static int[] CONFIG_VALUE_MAX = null;

        /// <summary>
        /// Thirteen pairs. The first value is always 0, 1 or 2, and the second value is always 0.
        /// </summary>
        private static readonly int[][] THMODEPARAMS =
        {
            new int[] { 1, 0 }, new int[] { 1, 0 }, new int[] { 2, 0 }, new int[] { 0, 0 },
            new int[] { 0, 0 }, new int[] { 1, 0 }, new int[] { 0, 0 }, new int[] { 0, 0 },
            new int[] { 0, 0 }, new int[] { 1, 0 }, new int[] { 2, 0 }, new int[] { 1, 0 },
            new int[] { 1, 0 },
        };

        /// <summary>
        /// Two ascending lists of ints that share no value. Some numbers in the 0–99 range, such as
        /// 15, 16 and 28, appear in neither list. The field is readonly, but the inner arrays can
        /// still be changed.
        /// </summary>
        public static readonly int[][] OWNER_HEADS =
        {
		new int[]{0 ,1 ,3 ,4 ,6 ,7 ,8 ,9 ,10 ,11 ,12 ,13 ,14 ,17 ,27 ,30 ,31 ,34 ,39 ,45 ,46 ,47 ,48 ,50 ,51 ,60 ,64 ,65 ,66 ,68 ,69 ,70 ,73 ,76 ,79 ,81 ,84 ,85 ,87 ,88 ,90 ,91 ,93 ,94 ,99 },
		new int[]{2 ,5 ,18 ,19 ,20 ,21 ,22 ,23 ,24 ,25 ,26 ,35 ,36 ,37 ,38 ,42 ,44 ,49 ,52 ,53 ,54 ,55 ,56 ,58 ,59 ,67 ,71 ,72 ,74 ,77 ,78 ,80 ,82 ,86 ,89 ,92 ,95 ,96 }
		};

        /// <summary>
        /// Three rows of six ints, and each row ends in two -1 entries. The first four entries of
        /// each row increase, except the last entry of the third row, which jumps to 377.
        /// </summary>
        private static readonly int[][] SHOPEVENTTABLE =
        {
            new int[]{277, 278, 279, 280, -1, -1},
            new int[]{284, 285, 286, 287, -1, -1},
            new int[]{291, 292, 293, 377, -1, -1}
        };

        /// <summary>
        /// Pairs an image index with an event value. Because it is a struct, assigning it copies
        /// both fields, so changing a copy leaves the original unchanged.
        /// </summary>
        public struct Activity_Image
        {
            public int image_Index;
            public int eventValue;

            public Activity_Image( int index, int value )
            {
                image_Index = index;
                eventValue = value;
            }
        }
        /// <summary>
        /// Orders car indices by ascending carData_[i].sort_. For example, sort_ values of 7 and 4
        /// give 3, so y (the 4) comes first.
        /// </summary>
        private long CompareCarSort(int x, int y)
        {
            return apdat_.carData_ [x].sort_ - apdat_.carData_ [y].sort_;
        }
        /// <summary>
        /// Orders int rows by their third element, ascending. Each row must have at least three
        /// elements.
        /// </summary>
        private static long CompareByThird(int[] x, int[] y)
        {
            return x[2] - y[2];
        }
        /// <summary>
        /// Unboxes the third element of each row as an int. A row whose third element is not a
        /// boxed int makes the cast throw.
        /// </summary>
        private static long CompareObjectsByThird(Object[] x, Object[] y)
        {
            return ((int)x[2]) - ((int)y[2]);
        }
        /// <summary>
        /// Reversing the subtraction gives descending order. For example, x=3 and y=5 gives 2, so 5
        /// comes before 3.
        /// </summary>
        private static long CompareDescending(int x, int y)
        {
            return y - x;
        }
        /// <summary>
        /// Only a license in state 2 whose entry has a winningRecord_ gets a real key, equal to
        /// date_ divided by 1000. Every other license keeps int.MaxValue and so sorts after all
        /// dated ones. For example, date_ 1,500,000 gives 1500, and 1500 - int.MaxValue is
        /// negative, so the dated license comes first. Two undated licenses compare equal.
        /// </summary>
        private long CompareLicenseWinDate(int x, int y)
        {
            int date_x = int.MaxValue;
            int date_y = int.MaxValue;
            if (apdat_.licenseData_[x].state_ == 2 && 
                apdat_.entryData_ [apdat_.licenseData_ [x].entry_].winningRecord_ != null)
            {
                date_x = (int)(apdat_.entryData_ [apdat_.licenseData_ [x].entry_].winningRecord_.date_ / 1000L);
            }
            if (apdat_.licenseData_[y].state_ == 2 &&
                apdat_.entryData_[apdat_.licenseData_[y].entry_].winningRecord_ != null)
            {
                date_y = (int)(apdat_.entryData_[apdat_.licenseData_[y].entry_].winningRecord_.date_ / 1000L);
            }
            return date_x - date_y;
        }
        /// <summary>
        /// Larger date_ first, so the newest record leads when a larger date means a later one.
        /// </summary>
        private static long CompareRecordDateDescending(History.Record x, History.Record y)
        {
            return y.date_ - x.date_;
        }
        /// <summary>
        /// Higher training cost first, found by subtracting x's cost from y's.
        /// </summary>
        private long CompareTrainingCostDescending(int x, int y)
        {
            return apdat_.trainingData_[y].cost_ - apdat_.trainingData_[x].cost_;
        }
        /// <summary>
        /// Plain holder for one row of match-ranking data. It has no behaviour of its own.
        /// </summary>
        private class MatchRankingRecord
        {
            public int rank_;
            public int friendId_;
            public String teamName_;
            public int score_;
            public Owner owner_;
        }
        /// <summary>
        /// Carries only a message, which it passes to the base Exception.
        /// </summary>
        private class UserException : Exception
        {
            public UserException(String msg) 
                :base(msg)
            {
            }
        }
        /// <summary>
        /// Bundles the three callbacks of one step: setup, a per-tick update that returns a bool,
        /// and drawing with a Graphics. The constructor accepts null for any of them, so callers
        /// must check before invoking.
        /// </summary>
        public class Process
        {
            public Init init_ = null;
            public Update update_ = null;
            public Draw draw_ = null;
            public delegate void Init();
            public delegate bool Update();
            public delegate void Draw(Graphics g);
            public Process(Init init, Update update, Draw draw)
			{
                init_ = init;
                update_ = update;
                draw_ = draw;
            }
        }

		/// <summary>
		/// Starts a new game in apdat_ using the current text_ and the human player's colour.
		/// </summary>
		private void StartNewGame()
		{
            apdat_.NewGame(text_, human_.color_);
        }

        /// <summary>
        /// Stored as separate red, green and blue components (0xFF, 0xA9, 0x81 and 0xFF, 0xB9,
        /// 0x60), not as a packed colour, so they can be read channel by channel.
        /// </summary>
        public static readonly int[] LOGIN_BONUS_BG_START_COLOR = new int[] { 0xFF, 0xA9, 0x81 };
        public static readonly int[] LOGIN_BONUS_BG_END_COLOR = new int[] { 0xFF, 0xB9, 0x60 };

        /// <summary>
        /// Orders teams by ascending leaguePoint_.
        /// </summary>
        private static long CompareLeaguePoint(OnlineTeam x, OnlineTeam y)
        {
            return x.leaguePoint_ - y.leaguePoint_;
        }

        /// <summary>
        /// Holds one set of match-race data (teams, circuit parameters, prizes and money) plus the
        /// SubForm to draw with. Capture uses them to render that form's view of this data.
        /// </summary>
        private sealed class MatchRaceCapture
        {

            public MatchRaceCapture() { }

            internal System.Collections.Generic.List<OnlineTeam> teams;
            internal System.Collections.Generic.List<int[]> circuitParams;
            internal System.Collections.Generic.List<DataPack[]> prizes;
            internal System.Collections.Generic.List<int> monies;
            internal SubForm subForm;

            internal void Capture()
            {
                // A fixed 240×240 RGB24 target. The form draws into it, not to the screen.
                Image image = Image.CreateImage(240, 240, Image.Format.RGB24, Image.Filter.Default);

                // The drawing callback always returns true, whether Draw succeeds or throws.
                Offscreen.Render(image, delegate(Graphics g, Offscreen _offscreen)
                {
                    {
                        // Saves the eight fields that are replaced below. The int values are boxed
                        // into the array and unboxed again when restored.
                        Object[] obj = { subForm.matchRaceTeams_, subForm.matchRaceCircuits_, subForm.matchRacePrizes_, subForm.matchRaceMonies_, subForm.value1_, subForm.mode_, subForm.frame_, subForm.page_ };
                        try
                        {
                            // forceDraw_ is set first. The form's lists are then replaced by the
                            // captured ones, value1_ is set to -1, and mode_, frame_ and page_ are
                            // reset to 0, so Draw shows the first page of this data.
                            subForm.forceDraw_ = true;
                            subForm.matchRaceTeams_ = teams;
                            subForm.matchRaceCircuits_ = circuitParams;
                            subForm.matchRacePrizes_ = prizes;
                            subForm.matchRaceMonies_ = monies;
                            subForm.value1_ = -1;
                            subForm.mode_ = 0;
                            subForm.frame_ = 0;
                            subForm.page_ = 0;
                            subForm.Draw(g);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // Runs even when Draw throws, because the catch above discards the
                            // exception. Every replaced field gets its saved value back, so the
                            // live form state is left as it was.
                            subForm.forceDraw_ = false;
                            subForm.matchRaceTeams_ = (System.Collections.Generic.List<OnlineTeam>)obj[0];
                            subForm.matchRaceCircuits_ = (System.Collections.Generic.List<int[]>)obj[1];
                            subForm.matchRacePrizes_ = (System.Collections.Generic.List<DataPack[]>)obj[2];
                            subForm.matchRaceMonies_ = (System.Collections.Generic.List<int>)obj[3];
                            subForm.value1_ = (int)obj[4];
                            subForm.mode_ = (int)obj[5];
                            subForm.frame_ = (int)obj[6];
                            subForm.page_ = (int)obj[7];
                        }
                    }
                    return true;
                });
                
                // The image is released as soon as rendering returns. Capture neither returns it
                // nor keeps it.
                image.Dispose();
            }
        }

        /// <summary>
        /// Built by JTool.MakeArray from the dimensions 3 and 2. Being static, it is shared by
        /// every SubForm instance.
        /// </summary>
        private static int[][] drawPartsInfo_pos = JTool.MakeArray<int[][]>(new int[] { 3, 2 });
        /// <summary>
        /// Eight steps that rise from 0 to 3 and fall back to 0, repeating 3 and then 0 at the
        /// turn.
        /// </summary>
        private static int[] DESIGN_PARAM_ANIM = new int[] { 0, 1, 2, 3, 3, 2, 1, 0 };



        /// <summary>
        /// Twenty-one rows of lines. The first eighteen rows have three lines each and the last
        /// three rows have one. Some lines contain the markers &lt;0&gt; and &lt;1&gt;.
        /// </summary>
        private static readonly String[][] PHASE_STR = 
		{
		    new String[]{"さて、<0>の設計を始めよう","スイッチオン!!","よし、まずは無事に動いたぞ"},
		    new String[]{"どこから取り掛かろうかな","うーん、まずまずか…","なんか重いな…"},
		    new String[]{"ここの角度が重要なのです","よし、ここまでは良いね","グリップも効いてるな"},
		    new String[]{"<0>か…","<0>…って","<1>か…"},
		    new String[]{"<0>だとこのあたりかな","よし、強さを上げてみよう","さらに踏んでいこう"},
		    new String[]{"お腹が減ってきたな…","最後にデータをまとめて…","酔ったかも…"},
		    new String[]{"むむ、まさかこれは…","じゃあこの角度からでは…","少しアンダー気味かな"},
		    new String[]{"いいね、乗ってきましたよ!!","よし、まだまだ安定してるな…","なかなか運転しやすいね"},
		    new String[]{"ほほー!!大発見だ","おお、強烈なダウンフォースだ","これがドリフトだ!!"},
		    new String[]{"いい感じにまとまってきたぞ","だいぶいいデータが貯まったな","ここをもう少し調整して…"},
		    new String[]{"あ、もしかして…ここをこうすると!?","更に良い値を求めて…","アクセル全開だ!!"},
		    new String[]{"ふむふむ、筆が走りますな","おお、まさに画期的なﾏｼﾝだ","これなら優勝も狙えそうだ"},
		    new String[]{"すらりすらすらスラリンコ♪","うなれハリケーン!!","ピリオドの向こうまで!!"},
		    new String[]{"まあこんなところでしょうな","お疲れ様でした","さて、そろそろ帰ろう"},
		    new String[]{"ふー終わった。疲れたなぁ","だいたいこんな感じでしょうね","あとは実際に走らせてみて、かな"},
		    new String[]{"いい手ごたえを感じます","ステキなマシンになりそうです","素晴らしい乗り心地でした"},
		    new String[]{"うん、良い感じに仕上がったぞ","予想以上のクオリティです","入賞を狙えそうです"},
		    new String[]{"これは完成が楽しみですな","我ながら感動しました","優勝を目指しましょう!!"},
		    new String[]{"身に付けたスキルを使って…"},
		    new String[]{"培ったノウハウを注ぎ込もう"},
		    new String[]{"匠の技をくらえ!!"},
		};

        /// <summary>
        /// Signature for a callback that draws a button in the rectangle given by x, y, width and
        /// heght.
        /// </summary>
        public delegate void ButtonRender( Graphics g, int x, int y, int width, int heght );


        /// <summary>
        /// Four-element static buffers. One array of each is shared by every SubForm instance and
        /// every caller, so values written into one stay there until the next write.
        /// </summary>
        private static int[] DrawButton_Result = new int[4];
        private static int[] FillCaption_result = new int[4];
        private static int[] FillCaption4_result = new int[4];
    }
}
