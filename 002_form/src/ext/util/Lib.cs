/*
 * Gathers static helpers used by the rest of the program: integer maths and random numbers,
 * tag-aware text drawing, sprite and gauge drawing on a Graphics object, clip and anchor
 * arithmetic, length-prefixed array serialisation over streams, a server request builder and a
 * word masker. State lives in static fields. SetHost stores the base address that ConnectPHP
 * reads, and Setup stores the app data whose common resources the short DrawMater overloads draw
 * from, so both must run before those calls. GetTimeSplit, ClipArea, GetGradationColor,
 * GetAnchorPos and FillString return a shared static array that the next call to the same helper
 * overwrites, so callers copy any values they keep. The array writers emit a YES or NO flag byte,
 * an int count and then the items, and each reader consumes that same layout in the same order.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.graph;
using java.lang;
using java.util;
using java.io;
using bririlin.common.cfg;
using bririlin.unity.util;
using bririlin.unity.native;
using surface;
using bririlin.unity.io;

namespace ext.util
{
    /// @file Lib.cs
    /// @brief ライブラリクラス
    public class Lib
    {
        /// <summary>
        /// Returned by GetDir when the offset matches no entry of DIR_LIST.
        /// </summary>
        public const sbyte ERR_NUM = (sbyte)-1;

        /// <summary>
        /// Flag bytes used by GetYesNoStr and as the leading presence byte of the stream array
        /// writers. YES is 0 and NO is 1, so a zero byte means the array is present.
        /// </summary>
        public const sbyte NO  = (sbyte)1;
        public const sbyte YES = (sbyte)0;

        /// <summary>
        /// Operator codes for Comp; see there for which side each one tests.
        /// </summary>
        public const int COMPARA_OVER_UP = 0;
        public const int COMPARA_OVER = 1;
        public const int COMPARA_UNDER = 2;
        public const int COMPARA_LESS = 3;
        public const int COMPARA_EQUAL = 4;
        public const int COMPARA_NOT_EQUAL = 5;

        /// <summary>
        /// Operator codes for Col; COL_RND ignores the original value.
        /// </summary>
        public const int COL_RND = 0;
        public const int COL_ADD = 1;
        public const int COL_SUB = 2;
        public const int COL_MUL = 3;
        public const int COL_DIV = 4;
        public const int COL_MOD = 5;

        /// <summary>
        /// Direction codes that index DIR_LIST and DIR_STR, in the order up, right, down, left.
        /// </summary>
        public const sbyte DIR_UP = (sbyte)0;
        public const sbyte DIR_RIGHT = (sbyte)1;
        public const sbyte DIR_DOWN = (sbyte)2;
        public const sbyte DIR_LEFT = (sbyte)3;

        /// <summary>
        /// Set by Setup. The DrawMater and DrawMaterReverse overloads that take no ResourceManager
        /// read its resCom_ field, and they throw if Setup was never called.
        /// </summary>
        private static main.AppData apdat_ = null;
        /// <summary>
        /// Base address built by SetHost and read by ConnectPHP. It stays null until SetHost runs.
        /// </summary>
        public static SecureString host_ = null;

        /// <summary>
        /// Holds the image arrays passed in through AddLifeImage, one entry per call, with no check
        /// for repeats.
        /// </summary>
        public static Vector<Image[]> lifeImg_ = new Vector<Image[]>();

        public static void AddLifeImage(ResourceManager res)
        {
            lifeImg_.Add(res.img);
        }

        public static void AllUnuseImage()
        {
            if (lifeImg_ == null)
            {
                return;
            }
        }

        public static void LifeImgSubLife()
        {
            if (lifeImg_ == null)
            {
                return;
            }
        }

        /// <summary>
        /// アプリがインストールされているか
        /// </summary>
        /// <returns>true - 他のアプリがインストールされている false - インストールされていないか例外発生</returns>
        public static bool IsInstalledApplication(string appID)
        {
            // Delegates to the platform plugin and passes its answer straight back.
            return BririlinPlugin.IsInstalledApplication( appID );
        }

        /// <summary>
        /// サーバPHPのホスト設定
        /// </summary>
        /// <param name="host">phpを格納しているホスト</param>
        public static void SetHost(string host)
        {
            host_ = new SecureString("http://" + host);

            if (host_.EndsWith("/") == false)
            {
                host_ = new SecureString(host_ + "/");
            }
        }

        /// <summary>
        /// CGIの接続先へ接続
        /// </summary>
        public static byte[] ConnectPHP(string cgi)
        {
            // Needs SetHost to have run, because host_ is dereferenced here. The address is host_,
            // then a platform segment chosen by Config.APPLI_TYPE, then "/gm", Config.PID, "/cgi/"
            // and the script name.
            string url = host_.ToString();
            // Types 2, 0 and 1 each add their own segment. Any other value adds none, so the path
            // goes straight from the host to "/gm".
            if (Config.APPLI_TYPE == 2)
            {
                url += "android";
            }
            else if (Config.APPLI_TYPE == 0)
            {
                url += "docomo";
            }
            else if (Config.APPLI_TYPE == 1)
            {
                url += "softbank";
            }
            
            url +=  "/gm" + Config.PID + "/cgi/" + cgi;

            // Returns whatever Http.Connect returns as the response bytes, with the null and false
            // arguments passed through as they are.
            return Http.Connect(url + string.Empty, null, false);
        }

        /// <summary>
        /// フォントサイズ設定
        /// </summary>
        public static void SetFontSize(Graphics g, Font f, int size)
        {
            // A null graphics or font, or a negative size, leaves everything untouched; a size of
            // 0 is still applied.
            if (f == null || g == null || size < 0)
            {
                return;
            }

            // The font is resized first and then set on the graphics object, so later StringWidth
            // and DrawString calls on g use the new size.
            f.SetSize( size, true );
            g.SetFont( f );
        }

        /// <summary>
        /// Must run before the DrawMater overloads that take no ResourceManager.
        /// </summary>
        public static void Setup(main.AppData apdat)
        {
            apdat_ = apdat;
        }
        
        public static string GetYesNoStr(sbyte flag)
        {
            // Only the value YES (0) yields "YES"; NO and every other value yield "NO".
            return flag == YES? "YES" : "NO";
        }

        /// <summary>
        /// TAGつきの文字列の描画領域取得
        /// </summary>
        public static int TagStringWidth(Graphics g, string value, string args)
        {
            // Measures with the current font of g after the tags are stripped, so markup
            // characters add no width.
            return g.GetFont().StringWidth( GetEraseTagStr(value, args) );
        }

        /// <summary>
        /// TAGを除いた文字列の取得
        /// </summary>
        public static string GetEraseTagStr(string value, string args)
        {
            // The args string is applied through StringUtil.Replace before any stripping.
            value = StringUtil.Replace( value, args );
            
            string ret = string.Empty;
            
            // chk is true while inside a tag. Every character from '<' up to and including the
            // next '>' is dropped, an unclosed '<' drops the rest of the string, and a stray '>'
            // is dropped too. Example: "a<co=ff0000>b</co>c" gives "abc".
            bool chk = false;
            for ( int i=0; i<StringEx.Length(value); i++ )
            {
                char c = StringEx.CharAt(value, i);
                
                if ( c == '<' )
                {
                    chk = true;
                    continue;
                }
                else if ( c == '>' )
                {
                    chk = false;
                    continue;
                }
                else
                {
                    if ( chk == false )
                    {
                        ret += c;
                    }
                }
            }
            
            return ret;
        }

        /// <summary>
        /// TAGつきの文字列の描画
        /// こうやってタグ使って描画する場合は初期のフォントカラーに戻せるように
        /// フォントカラー保存しておこう。
        /// ※戻り値にフォントカラーを入れておくように修正済み
        /// </summary>
        /// <param name="color">初期フォントカラー</param>
        public static int DrawTagString(Graphics g, string s, int x, int y, int color, int anchor)
        {
            // The total width is taken up front from the tag-free text, so HCENTER and RIGHT can
            // move the start x left before any character is drawn. The anchor is compared with ==,
            // so only those exact values cause a shift.
            int width = TagStringWidth(g, s, string.Empty);

            if ( anchor == Graphics.HCENTER )
            {
                x -= width / 2;
            }
            if ( anchor == Graphics.RIGHT )
            {
                x -= width;
            }

            // color_tmp never changes, so the return value is always the color argument. The
            // graphics colour itself is left as the last tag set it.
            int color_tmp = color;

            // Text is drawn one character at a time, advancing x by each character's width, so
            // colour changes can take effect mid-string. Characters before the first tag use
            // whatever colour g already has.
            for ( int i=0; i<StringEx.Length(s); i++ )
            {
                string temp = string.Empty;
                char c = StringEx.CharAt(s, i);

                // On '<' the inner loop advances the shared index i through the closing '>', so
                // the outer loop resumes after the tag.
                if ( c == '<' )
                {
                    string tag = string.Empty;
                    for (; i<StringEx.Length(s); i++ )
                    {
                        tag += StringEx.CharAt(s, i);
                        if ( StringEx.CharAt(s, i) == '>' )
                        {
                            break;
                        }
                    }

                    if ( tag.StartsWith("<co=") == true )
                    {
                        // A base-16 number is parsed from the tag text starting at offset 4, just
                        // after "<co=". It is then split into three 8-bit channels for
                        // GetColorOfRGB.
                        int val = JInteger.ParseInt( StringEx.SubstringJ(tag, 4, 10), 16 );
                        g.SetColor( Graphics.GetColorOfRGB( val >> 16 & 0xff, val >> 8 & 0xff, val >> 0 & 0xff ) );
                    }
                    else if ( tag.StartsWith("</co>") == true )
                    {
                        // A closing colour tag restores the colour passed in as color, not
                        // whatever was active before the opening tag. Any other tag changes
                        // nothing.
                        g.SetColor(color);
                    }
                }
                else
                {
                    temp += c;
                }

                // For a tag character temp is empty, so this draws an empty string and x does not
                // move.
                g.DrawString(temp, (float)x, (float)y);
                x += g.GetFont().StringWidth( temp );
                temp = string.Empty;
            }

            return color_tmp;
        }

        /// <summary>
        /// Shared result buffer for GetTimeSplit; each call overwrites it.
        /// </summary>
        private static int[] getTimeSplit_ = new int[3];

        /// <summary>
        /// 秒を 時間 分 秒 に分割して取得（時間はオーダー無制限）
        /// </summary>
        public static int[] GetTimeSplit(long time)
        {
            // Negative times are treated as 0, and hours are not wrapped at 24. Example: 3725
            // seconds gives 1 hour, then (3725 - 3600) / 60 = 2 minutes and 125 % 60 = 5 seconds.
            if (time < 0) time = 0;

            getTimeSplit_[0] = (int)(time/(60*60));
            // Minutes and seconds come from what is left after the whole hours are removed.
            getTimeSplit_[1] = (int)(time - (getTimeSplit_[0]*(60*60)))/60;
            getTimeSplit_[2] = (int)(time - (getTimeSplit_[0]*(60*60)))%60;

            return getTimeSplit_;
        }

        /// <summary>
        /// Hours appear only when nonzero, minutes appear when hours or minutes are nonzero, and
        /// seconds always appear. Minutes and seconds both go through StringUtil.FormatString with
        /// width 2 and '0' as the filler. With 65 seconds there is no hour part and the minutes
        /// part is built from 1.
        /// </summary>
        public static string GetTimeStr(long time)
        {
            int[] dat = GetTimeSplit(time);
            string ret = string.Empty;

            if (0 < dat[0]) ret = dat[0] + "時間";

            if ( 0 < dat[0] || 0 < dat[1] ) ret += StringUtil.FormatString(string.Empty + dat[1], 2, '0') + "分";

            ret += StringUtil.FormatString(string.Empty + dat[2], 2, '0') + "秒";

            return ret;
        }

        /// <summary>
        /// Unit offsets indexed by the DIR_ constants. UP is (0, -1), so y grows downward. GetDir
        /// searches this table to turn an offset back into a code.
        /// </summary>
        public static readonly int[][] DIR_LIST = new int[][] {
            new int[] { 0, -1 },
            new int[] { 1, 0 },
            new int[] { 0, 1 },
            new int[] { -1, 0 }
        };

        /// <summary>
        /// Names in the same order as DIR_LIST, read by GetDIRString.
        /// </summary>
        public static readonly string[] DIR_STR = new string[] {
            "UP",
            "RIGHT",
            "DOWN",
            "LEFT"
        };

        /// <summary>
        /// Returns the truth of the comparison picked by sign. OVER_UP means num2 is greater than
        /// num1, OVER means num2 is at least num1, UNDER means num2 is at most num1, and LESS means
        /// num2 is below num1. EQUAL and NOT_EQUAL are plain, and an unknown sign returns false.
        /// Example: Comp(3, COMPARA_OVER, 3) is true, while Comp(3, COMPARA_OVER_UP, 3) is false.
        /// </summary>
        public static bool Comp(long num1, int sign, long num2)
        {
            if (sign == Lib.COMPARA_OVER_UP) return (num1 < num2);

            if (sign == Lib.COMPARA_OVER) return (num1 <= num2);

            if (sign == Lib.COMPARA_UNDER) return (num2 <= num1);

            if (sign == Lib.COMPARA_LESS) return (num2 < num1);

            if (sign == Lib.COMPARA_EQUAL) return (num1 == num2);

            if (sign == Lib.COMPARA_NOT_EQUAL) return (num1 != num2);

            return false;
        }

        /// <summary>
        /// 演算
        /// </summary>
        public static int Col(int ope, int original, int value)
        {
            // Applies one operation to original with value, and an unknown ope returns original
            // unchanged. COL_RND replaces original with Random(value), a number from 0 to |value|
            // - 1. DIV and MOD with value 0 throw DivideByZeroException. ADD, SUB and MUL wrap on
            // overflow in the default unchecked context. Example: Col(COL_MOD, 17, 5) gives 2.
            if (ope == COL_RND) original = Random(value);

            if (ope == COL_ADD) original = original + value;

            if (ope == COL_SUB) original = original - value;

            if (ope == COL_MUL) original = original * value;

            if (ope == COL_DIV) original = original / value;

            if (ope == COL_MOD) original = original % value;

            return original;
        }

        public static string GetDIRString(int dir)
        {
            // dir must be 0 to 3; any other value throws IndexOutOfRangeException.
            return DIR_STR[dir];
        }

        /// <summary>
        /// Multiplies value by itself loop - 1 times, so loop acts as the exponent. loop 0 and loop
        /// 1 both return value unchanged, and overflow wraps. Example: Pow(3, 2) gives 2 * 2 * 2 =
        /// 8.
        /// </summary>
        public static int Pow(int loop, int value)
        {
            int ret = value;

            for (int i = 0; i < loop - 1; i++)
            {
                ret = ret * value;
            }
            return ret;
        }

        /// <summary>
        /// Requests a collection, yields the thread and then pauses about 100 ms. Any exception
        /// from the sleep is swallowed, so the caller always continues.
        /// </summary>
        public static void Gc()
        {
            JSystem.Gc();
            JThread.Yield();
            try
            {
                JThread.Sleep(100);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Evaluates a quadratic Bezier at t in fixed point, with the weights summing to 4096 *
        /// 4096; t is clamped to 0 through 4096 first. Example: x1 = 0, x2 = 100, x3 = 200, t =
        /// 2048 gives (2 * 100 + 200) * 2048 * 2048 / (4096 * 4096) = 100.
        /// </summary>
        public static int Bezier(long x1, long x2, long x3, int t)
        {
            if (4096 < t) t = 4096;
            if (t < 0) t = 0;

            // Computed in long because each term multiplies a coordinate by up to 4096 squared,
            // about 16.7 million, which would overflow int for modest coordinates.
            long ret = x1 * (4096 - t) * (4096 - t)
                + 2 * x2 * t * (4096 - t)
                + x3 * t * t;
            return (int)(ret / (4096 * 4096));
        }

        /// <summary>
        /// Runs Graph.Easing from v0 to v1 over the first half of length, then back from v1 to v0
        /// over the rest with edging negated, giving a there-and-back motion. Example: with length
        /// 10, frames 0 to 5 use the first half, and frame 7 becomes frame 2 of a 5-frame return.
        /// </summary>
        public static int Easing2(int v0, int v1, int length, int frame, int edging)
        {
            if (frame <= length / 2)
            {
                return Graph.Easing(v0, v1, length / 2, frame, edging);
            }
            else
            {
                return Graph.Easing(v1, v0, length - length / 2, frame - length / 2, -edging);
            }
        }

        /// <summary>
        /// Opens a single-button OK dialog showing the given message.
        /// </summary>
        public static void ShowDialog(string str)
        {
            Dialog d = new Dialog(Dialog.DIALOG_OK, "ｴﾗｰ");
            d.SetText(str);
            d.Show();
        }

        /// <summary>
        /// The overloads turn their argument into a string and funnel into Log(string), so the
        /// DEBUG check sits in one place.
        /// </summary>
        public static void Log(object obj)
        {
            Log(string.Empty + obj);
        }

        public static void Log(long val)
        {
            Log(string.Empty + val);
        }
        
        public static void Log()
        {
            Log(string.Empty);
        }

        public static void Log(string str)
        {
            // Output is written only when Config.DEBUG is true; otherwise every Log call does
            // nothing.
            if (Config.DEBUG == true)
            {
                UnityEngine.Debug.Log(str);
            }
        }

        /// <summary>
        /// 指定した座標方向に対応する方向を返します。
        /// </summary>
        public static sbyte GetDir(int x, int y)
        {
            // Linear search of DIR_LIST for the exact offset, so only the four unit offsets match.
            // Example: (1, 0) returns 1, DIR_RIGHT, while (2, 0) or (1, 1) return ERR_NUM.
            for (int i = 0; i < DIR_LIST.Length; i++)
            {
                int[] dat = DIR_LIST[i];
                if (dat[0] == x && dat[1] == y)
                {
                    return (sbyte)i;
                }
            }

            return ERR_NUM;
        }

        /// <summary>
        /// bit状態チェック
        /// </summary>
        /// <param name="value">bit値</param>
        /// <param name="bit">bit</param>
        /// <returns>on perform / off not perform</returns>
        public static bool BitCheck(long value, long bit)
        {
            // True when value and bit share at least one set bit, so a multi-bit mask passes if
            // any one of its bits is on.
            return (value & bit) == 0 ? false : true;
        }

        /// <summary>
        /// bitを立てる
        /// </summary>
        /// <param name="value">bit値</param>
        /// <param name="bit">bit</param>
        /// <returns>bit</returns>
        public static int BitON(int value, int bit)
        {
            // Setting a bit that is already set leaves value unchanged.
            return value | bit;
        }

        /// <summary>
        /// bitを折る
        /// </summary>
        /// <param name="value">bit値</param>
        /// <param name="bit">bit</param>
        /// <returns>bit</returns>
        public static int BitOFF(int value, int bit)
        {
            // Clears every bit in the mask and leaves the other bits as they were.
            return value & ~bit;
        }

        /// <summary>
        /// Page count by ceiling division, never below 1, so an empty list still has one page.
        /// Example: 25 items at 10 per page gives 2 + 1 = 3.
        /// </summary>
        public static int GetPageMax(int size, int onePageMax)
        {
            if (size <= 0 || onePageMax <= 0)
            {
                return 1;
            }

            return size / onePageMax + ((0 < size % onePageMax) ? 1 : 0);
        }

        /// <summary>
        /// Scales value by a random percentage drawn by GetRand between the two ratios. A nonzero
        /// value never rounds to 0: it becomes 1 or -1 with the sign of value. Example: value 3
        /// with a drawn ratio of 20 gives 60 / 100 = 0, which is raised to 1.
        /// </summary>
        public static int GetRatioValue(int value, int minRatio, int maxRatio)
        {
            int ratio = GetRand(minRatio, maxRatio);
            int ret = value * ratio / 100;
            if (value != 0 && ret == 0)
            {
                ret = (0 < value) ? 1 : -1;
            }

            return ret;
        }

        /// <summary>
        /// The double overloads truncate toward zero through the long cast before the integer work.
        /// </summary>
        public static int GetRatio(double now, double max)
        {
            return GetRatio((long)now, (long)max);
        }

        public static int GetRatio(long now, long max)
        {
            return GetRatio(now, max, 100);
        }

        public static int GetRatio(double now, double max, int range)
        {
            return GetRatio((long)now, (long)max, range);
        }
        
        /// <summary>
        /// Returns now as a share of max on a scale of range, or 0 when any argument is not
        /// positive. The multiply comes before the divide, in long, to keep precision. Example with
        /// range 100: now 1, max 3 gives 33, and now 150, max 100 gives 150, which the next check
        /// caps at 100.
        /// </summary>
        public static int GetRatio(long now, long max, int range)
        {
            if (now <= 0 || max <= 0 || range <= 0)
            {
                return 0;
            }
            
            int ratio = (int)(now * range / max);
            if ((100 * (range / 100)) < ratio)
            {
                ratio = range;
            }
            
            if (ratio < 0)
            {
                ratio = 0;
            }
            
            return ratio;
        }

        /// <summary>
        /// Counts the decimal digits of the magnitude by dividing by 10 until one digit remains. 0
        /// counts as one digit and the sign is ignored. Example: -4500 gives 4.
        /// </summary>
        public static int GetNumWidth(long num)
        {
            long ret = 1;

            long i = 1;
            long tmp = JMath.Abs(num);
            while (tmp / 10 > 0)
            {
                tmp /= 10;
                i *= 10;
                ++ret;
            }

            return (int)ret;
        }

        /// <summary>
        /// Returns the squared distance with no square root, so compare it with a squared radius.
        /// Example: (0, 0) to (3, 4) gives 25.
        /// </summary>
        public static long Length(long x1, long y1, long x2, long y2)
        {
            long wk1 = x1 - x2;
            long wk2 = y1 - y2;

            return (wk1 * wk1) + (wk2 * wk2);
        }

        /// <summary>
        /// Float form of the same squared distance.
        /// </summary>
        public static float Length(float x1, float y1, float x2, float y2)
        {
            float wk1 = x1 - x2;
            float wk2 = y1 - y2;

            return (wk1 * wk1) + (wk2 * wk2);
        }

        /// <summary>
        /// Swaps two entries in place; equal indices leave the array unchanged.
        /// </summary>
        public static void ArrayChange(int[] list, int index1, int index2)
        {
            int tmp = list[index1];
            list[index1] = list[index2];
            list[index2] = tmp;
        }

        /// <summary>
        /// Returns a new array of the same length with each element copied, so writes to one array
        /// do not show in the other.
        /// </summary>
        public static int[] GetCopyIntArray(int[] ary)
        {
            int[] ret = new int[ary.Length];

            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = ary[i];
            }

            return ret;
        }

        /// <summary>
        /// Lookup table read only by Sin, which folds every angle to an index from 0 to 90 and
        /// divides the entry by 10000.
        /// </summary>
        private static readonly int[] sin_angle = new int[] {
            0,
            175,
            349,
            523,
            698,
            872,
            1045,
            1219,
            1392,
            1564,
            1736,
            1908,
            2079,
            2250,
            2419,
            2588,
            2756,
            2924,
            3090,
            3256,
            3420,
            3584,
            3746,
            3907,
            4067,
            4226,
            4384,
            4540,
            4695,
            4848,
            5000,
            5150,
            5299,
            5446,
            5592,
            5736,
            5878,
            6018,
            6157,
            6293,
            6428,
            6561,
            6691,
            6820,
            6947,
            7071,
            7193,
            7314,
            7431,
            7547,
            7660,
            7771,
            7880,
            7986,
            8090,
            8192,
            8290,
            8387,
            8480,
            8572,
            8660,
            8746,
            8829,
            8910,
            8988,
            9063,
            9135,
            9205,
            9272,
            9336,
            9397,
            9455,
            9511,
            9563,
            9613,
            9659,
            9703,
            9744,
            9781,
            9816,
            9848,
            9877,
            9903,
            9925,
            9945,
            9962,
            9976,
            9986,
            9994,
            9998,
            10000
        };

        /// <summary>
        /// Works in whole degrees. A negative angle is first moved into the positive range by
        /// adding full turns, then reduced modulo 180 with cc counting the half turns. Angles past
        /// 90 are mirrored, and an odd count of half turns flips the sign. Example: -30 becomes
        /// 330, cc is 1 and the remainder 150 mirrors to 30, so the result is -sin_angle[30] /
        /// 10000.
        /// </summary>
        public static float Sin(int angle)
        {
            if (angle < 0)
            {
                angle = -angle;
                // Adding one extra turn keeps the result nonnegative. For -360 this gives 720 -
                // 360 = 360, which later folds to index 0.
                int cir = angle / 360 + 1;
                angle = 360 * cir - angle;
            }

            // After subtracting whole half turns the angle lies in 0 to 179.
            int cc = angle / 180;
            angle -= 180 * cc;

            // Mirrors 91 to 179 onto 89 down to 1, so the table index never exceeds 90.
            if (angle > 90)
            {
                angle = 90 - (angle - 90);
            }

            if (cc % 2 == 0)
            {
                return (float)sin_angle[angle] / 10000.0f;
            }
            else if (cc % 2 == 1)
            {
                return -(float)sin_angle[angle] / 10000.0f;
            }

            return 0;
        }

        /// <summary>
        /// Shifts the angle by a quarter turn and reuses Sin, so all of its folding rules apply.
        /// </summary>
        public static float Cos(int angle)
        {
            return Sin(angle + 90);
        }

        /// @brief static乱数
        /// @details
        /// ※内部でのみ利用可能
        /// 
        /// @param range 取りうる範囲
        /// @return 乱数
        private static int GetRand(int range)
        {
            // Can return a negative number, because the remainder keeps the sign of NextInt; range
            // 0 throws DivideByZeroException. GetRand(int, int) relies on its retry loop to
            // discard values outside the bounds.
            return Lib.random.NextInt() % range;
        }

        /// <summary>
        /// One generator shared by every random helper here, so the sequences seen by different
        /// callers interleave.
        /// </summary>
        private static JRandom random = new JRandom();

        /// <summary>
        /// Returns a value from 0 to |range| - 1 by taking the absolute value of the signed
        /// remainder. Range 0 returns 0 without drawing, and a negative range gives the same spread
        /// as its positive.
        /// </summary>
        public static int Random(int range)
        {
            if (range == 0)
            {
                return 0;
            }

            return JMath.Abs(Lib.random.NextInt() % range);
        }

        /// <summary>
        /// Returns a value between the two bounds inclusive, which may be given in either order.
        /// Equal bounds return that bound without drawing.
        /// </summary>
        public static int GetRand(int range1, int range2)
        {
            if (range1 == range2)
            {
                return range1;
            }

            int ret = 0;
            int range_min = 0;
            int range_max = 0;

            // Orders the bounds so that range_min holds the smaller one.
            if (range1 >= range2)
            {
                range_max = range1;
                range_min = range2;
            }
            else if (range1 <= range2)
            {
                range_max = range2;
                range_min = range1;
            }

            // Draws from GetRand(|range_max| + 1) and retries until the value lands inside the
            // bounds. Example: bounds 3 and 6 draw from -6 to 6 and keep only 3 to 6.
            while (true)
            {
                ret = GetRand(JMath.Abs(range_max) + 1);

                if ((range_min <= ret) && (ret <= range_max))
                {
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Shuffled table of 0 to max - 1.
        /// </summary>
        public static int[] GetRandTable(int max)
        {
            return GetRandTable(0, max);
        }

        /// <summary>
        /// Builds the entries 0 to max - min - 1 and shuffles them, so min decides only the count,
        /// not the starting value. Bounds given in reverse order are swapped first, and equal
        /// bounds return a one-element array holding min. Example: (3, 7) gives a shuffle of 0, 1,
        /// 2 and 3.
        /// </summary>
        public static int[] GetRandTable(int min, int max)
        {
            if (min == max)
            {
                return new int[] { min };
            }

            if (max < min)
            {
                int tmp = min;
                min = max;
                max = tmp;
            }

            int[] ary = new int[max - min];

            for (int i = 0; i < ary.Length; i++)
            {
                ary[i] = i;
            }

            // Swaps each position with a position picked by Random over the whole array.
            for (int i = 0; i < ary.Length; i++)
            {
                ArrayChange(ary, i, Random(ary.Length));
            }

            return ary;
        }

        /// <summary>
        /// Returns false for a null or empty array or an index outside 0 to Length - 1, so callers
        /// can skip a lookup instead of catching an exception. The overloads below apply the same
        /// rule to other array types and to Vector.
        /// </summary>
        public static bool CheckLength(object[] ary, int index)
        {
            if (ary == null || ary.Length <= 0)
            {
                return false;
            }

            return 0 <= index && index < ary.Length;
        }

        public static bool CheckLength(int[] ary, int index)
        {
            if (ary == null || ary.Length <= 0)
            {
                return false;
            }

            return 0 <= index && index < ary.Length;
        }

        public static bool CheckLength(short[] ary, int index)
        {
            if (ary == null || ary.Length <= 0)
            {
                return false;
            }

            return 0 <= index && index < ary.Length;
        }

        public static bool CheckLength(byte[] ary, int index)
        {
            if (ary == null || ary.Length <= 0)
            {
                return false;
            }

            return 0 <= index && index < ary.Length;
        }

        public static bool CheckLength(Vector ary, int index)
        {
            if (ary == null || ary.Size() <= 0)
            {
                return false;
            }

            return 0 <= index && index < ary.Size();
        }

        /// <summary>
        /// ix indexes the inner array and iy the outer one, so the check covers ary[iy][ix].
        /// </summary>
        public static bool CheckLength(object[][] ary, int ix, int iy)
        {
            return ary != null
                && 0 <= iy && iy < ary.Length
                && 0 <= ix && ix < ary[iy].Length;
        }

        /// <summary>
        /// Uses the same scale for width and height.
        /// </summary>
        public static void DrawScaleSeb(Graphics g, ResourceManager res, float x, float y, int seb, int frame, float scale)
        {
            DrawScaleSeb(g, res, x, y, seb, frame, scale, scale);
        }

        /// <summary>
        /// Layer -1 draws every layer.
        /// </summary>
        public static void DrawScaleSeb(Graphics g, ResourceManager res, float x, float y, int seb, int frame, float scaleW, float scaleH)
        {
            DrawScaleSeb(g, res, x, y, seb, frame, -1, scaleW, scaleH);
        }

        /// <summary>
        /// Draws one frame of a sprite set from res, scaled about (x, y). Each part's offset and
        /// size are multiplied by the scale, while the source rectangle stays at full size. A frame
        /// outside 0 to GetMaxFrame() - 1 draws nothing.
        /// </summary>
        public static void DrawScaleSeb(Graphics g, ResourceManager res, float x, float y, int seb, int frame, int layer, float scaleW, float scaleH)
        {
            if (frame < 0 || res.seb[seb].GetMaxFrame() - 1 < frame)
            {
                return;
            }

            Image[] imgs = res.img;

            int[][] rects = res.seb[seb].GetSprites(frame);
            // A layer index inside the frame draws only that part; -1 or any out-of-range index
            // falls through to drawing every part in order. The cast lets the object[] overload of
            // CheckLength test the int[][].
            if (CheckLength((object[])rects, layer))
            {
                int[] dat = rects[layer];

                // A negative image id marks an empty part, and that part is not drawn.
                if (dat[Graphics.SPR_ID] < 0)
                {
                    return;
                }

                // Example: an offset of 10 at scaleW 1.5 places the part 15 units right of x.
                float dx = x + dat[Graphics.SPR_DX] * scaleW;
                float dy = y + dat[Graphics.SPR_DY] * scaleH;
                float dw = dat[Graphics.SPR_W] * scaleW;
                float dh = dat[Graphics.SPR_H] * scaleH;

                // FLIP contributes 1 and REV contributes 2 to a single flip mode value.
                int flip = dat[Graphics.SPR_FLIP] + (dat[Graphics.SPR_REV] * 2);
                if (flip != 0)
                {
                    g.SetFlipMode(flip);
                }

                g.DrawScaledImage(imgs[dat[Graphics.SPR_ID]], dx, dy, dw, dh,
                    dat[Graphics.SPR_X], dat[Graphics.SPR_Y], dat[Graphics.SPR_W], dat[Graphics.SPR_H]);

                // The flip is reset after each part, so the next part and any later drawing start
                // unflipped.
                if (flip != 0)
                {
                    g.SetFlipMode(Graphics.FLIP_NONE);   
                }
            }
            else
            {
                for (int i = 0; i < rects.Length; i++)
                {
                    int[] dat = rects[i];

                    if (dat[Graphics.SPR_ID] < 0)
                    {
                        continue;
                    }

                    float dx = x + dat[Graphics.SPR_DX] * scaleW;
                    float dy = y + dat[Graphics.SPR_DY] * scaleH;
                    float dw = dat[Graphics.SPR_W] * scaleW;
                    float dh = dat[Graphics.SPR_H] * scaleH;
                    
                    int flip = dat[Graphics.SPR_FLIP] + (dat[Graphics.SPR_REV] * 2);
                    if (flip != 0)
                    {
                        g.SetFlipMode(flip);
                    }
                    
                    g.DrawScaledImage(imgs[dat[Graphics.SPR_ID]], dx, dy, dw, dh,
                        dat[Graphics.SPR_X], dat[Graphics.SPR_Y], dat[Graphics.SPR_W], dat[Graphics.SPR_H]);
                    
                    if (flip != 0)
                    {
                        g.SetFlipMode(Graphics.FLIP_NONE);   
                    }
                }
            }
        }

        /// <summary>
        /// Shared result buffer for ClipArea; each call overwrites it.
        /// </summary>
        private static int[] clipAreaTmp_ = new int[4];

        /// <summary>
        /// Converts the current clip of g into the same coordinates as x and y before intersecting.
        /// The scale is treated as a percentage and the origin is subtracted. Example: scale 200,
        /// origin 0 and a clip width of 480 give a width of 480 * 100 / 200 = 240.
        /// </summary>
        public static int[] ClipArea(Graphics g, int x, int y, int w, int h)
        {
            int[] clip = g.GetClip();
            float scale = g.GetScale();

            float clipX = (clip[Graphics.CLIP_X] * 100 / scale) - g.GetOriginX();
            float clipY = (clip[Graphics.CLIP_Y] * 100 / scale) - g.GetOriginY();
            float clipW = clip[Graphics.CLIP_W] * 100 / scale;
            float clipH = clip[Graphics.CLIP_H] * 100 / scale;

            return ClipArea(clipX, clipY, clipW, clipH, x, y, w, h);
        }

        /// <summary>
        /// Intersects the rectangle with the clip one edge at a time. x or y moves in where the
        /// rectangle starts outside, and w or h shrinks where it ends outside. Example: clip (0, 0,
        /// 100, 100) with x = -10, w = 50 gives x = 0, w = 40.
        /// </summary>
        public static int[] ClipArea(float clipX, float clipY, float clipW, float clipH, float x, float y, float w, float h)
        {
            float wk;

            if (x < clipX)
            {
                wk = clipX - x;
                x += wk;
                w -= wk;
            }
            if ((clipX + clipW) < (x + w))
            {
                wk = (x + w) - (clipX + clipW);
                w -= wk;
            }

            if (y < clipY)
            {
                wk = clipY - y;
                y += wk;
                h -= wk;
            }
            if ((clipY + clipH) < (y + h))
            {
                wk = (y + h) - (clipY + clipH);
                h -= wk;
            }

            clipAreaTmp_[Graphics.CLIP_X] = (int)x;
            clipAreaTmp_[Graphics.CLIP_Y] = (int)y;
            clipAreaTmp_[Graphics.CLIP_W] = (int)w;
            clipAreaTmp_[Graphics.CLIP_H] = (int)h;

            // Returns null when nothing remains. Otherwise it returns the shared buffer, indexed
            // by the Graphics.CLIP_ constants, with the values truncated to int.
            return (clipAreaTmp_[Graphics.CLIP_W] <= 0 || clipAreaTmp_[Graphics.CLIP_H] <= 0) ? null : clipAreaTmp_;
        }

        /// <summary>
        /// Alpha is clamped to 0 through 255, and 0 changes nothing, so a caller can pass a fully
        /// faded value without a special case. Follow with ClearAlpha.
        /// </summary>
        public static void SetAlpha(Graphics g, int alpha)
        {
            if (alpha < 0)
            {
                alpha = 0;
            }
            if (255 < alpha)
            {
                alpha = 255;
            }

            if (0 < alpha)
            {
                // The two weights always add up to 255, so the source and destination shares trade
                // off against each other.
                g.SetRenderMode(Graphics.REDUCIBILITY_ADD, alpha, 255 - alpha);
            }
        }
        
        /// <summary>
        /// 半透明の描画モードを設定します。
        /// </summary>
        /// <param name="g">Graphicsクラス</param>
        public static void SetHalfDarkAlpha(Graphics g)
        {
            // Sets fixed render mode values; undo with ClearAlpha.
            g.SetRenderMode(0, 128, 0);
        }

        /// <summary>
        /// SetRenderMode with no arguments restores the default mode after SetAlpha or
        /// SetHalfDarkAlpha.
        /// </summary>
        public static void ClearAlpha(Graphics g)
        {
            g.SetRenderMode();
        }

        /// <summary>
        /// Centres a 240 by 240 area.
        /// </summary>
        public static void SetCenterOrigin(Graphics g)
        {
            SetCenterOrigin(g, 240, 240);
        }
        
        /// <summary>
        /// Shifts the origin so that a width by height area sits in the middle of the game view.
        /// Example: a 480 by 800 game with the 240 by 240 default puts the origin at (120, 280).
        /// </summary>
        public static void SetCenterOrigin(Graphics g, int width, int height)
        {
            GameView gv = GameView.GetInstance();
            g.SetOrigin((gv.GetGameWidth() - width) / 2, (gv.GetGameHeight() - height) / 2);
            
        }

        /// <summary>
        /// Fills a vertical gradient as horizontal bands step pixels high, each coloured by how far
        /// down the band starts. Empty sizes return at once, and a step below 1 is raised to 1.
        /// </summary>
        public static void FillGradationRectV(Graphics g, int x, int y, int w, int h
             , int startColor, int endColor, int step)
        {
            if (w <= 0 || h <= 0)
            {
                return;
            }
            
            if (step <= 0)
            {
                step = 1;
            }
            
            // Each colour is split into 8-bit channels, and any bits above 24 are ignored.
            int sR = (startColor & 0xff0000) >> 16;
            int sG = (startColor & 0x00ff00) >> 8;
            int sB = (startColor & 0x0000ff) >> 0;
            int eR = (endColor & 0xff0000) >> 16;
            int eG = (endColor & 0x00ff00) >> 8;
            int eB = (endColor & 0x0000ff) >> 0;
            int colR = 0;
            int colG = 0;
            int colB = 0;
            
            int rest = h;
            // The loop stops before the last step pixels, and whatever is left is filled as one
            // band in the final loop colour. Example: h = 10, step = 3 gives bands at 0, 3 and 6
            // with ratios 0, 30 and 60, then a 1-pixel band at 9 in the ratio-60 colour.
            for (int i = 0; i < h - step; i += step)
            {
                // The ratio is a whole percent of h, so each channel moves in integer steps.
                int ratio = i * 100 / h;
                
                colR = sR + (((eR - sR) * ratio) / 100);
                colG = sG + (((eG - sG) * ratio) / 100);
                colB = sB + (((eB - sB) * ratio) / 100);
                g.SetColor(colR, colG, colB);
                
                g.FillRect(x, y + i, w, step);
                rest -= step;
            }
            
            if (0 < rest)
            {
                g.SetColor(colR, colG, colB);
                g.FillRect(x, y + (h - rest), w, rest);
            }
        }

        /// <summary>
        /// Horizontal counterpart: columns step pixels wide, each coloured by how far right it
        /// starts, with the ratio i * 100 / w.
        /// </summary>
        public static void FillGradationRectU(Graphics g, int x, int y, int w, int h
            , int startColor, int endColor, int step)
        {
            if (w <= 0 || h <= 0)
            {
                return;
            }
            
            if (step <= 0)
            {
                step = 1;
            }
            
            int sR = (startColor & 0xff0000) >> 16;
            int sG = (startColor & 0x00ff00) >> 8;
            int sB = (startColor & 0x0000ff) >> 0;
            int eR = (endColor & 0xff0000) >> 16;
            int eG = (endColor & 0x00ff00) >> 8;
            int eB = (endColor & 0x0000ff) >> 0;

            int colR = 0;
            int colG = 0;
            int colB = 0;
            
            int rest = w;
            // This loop runs while i < w, so each column, including the last, is drawn at full
            // step width. The block after the loop runs only while rest is still positive.
            for (int i = 0; i < w; i += step)
            {
                int ratio = i * 100 / w;
                
                colR = sR + (((eR - sR) * ratio) / 100);
                colG = sG + (((eG - sG) * ratio) / 100);
                colB = sB + (((eB - sB) * ratio) / 100);
                g.SetColor(colR, colG, colB);
                
                g.FillRect(x + i, y, step, h);
                rest -= step;
            }
            
            if (0 < rest)
            {
                g.SetColor(colR, colG, colB);
                g.FillRect(x + (w - rest), y, rest, h);
            }
        }

        /// <summary>
        /// Shared result buffer for GetGradationColor.
        /// </summary>
        private static int[] getGradationColorTmp_ = new int[3];

        /// <summary>
        /// Returns red, green and blue as separate entries of the shared buffer, each mixed
        /// linearly by ratio percent; ratio is not clamped. Example: 0x000000 to 0xFF0000 at 50
        /// gives red 255 * 50 / 100 = 127.
        /// </summary>
        public static int[] GetGradationColor(int startColor, int endColor, int ratio)
        {
            int sR = (startColor & 0xff0000) >> 16;
            int sG = (startColor & 0x00ff00) >> 8;
            int sB = (startColor & 0x0000ff) >> 0;
            int eR = (endColor & 0xff0000) >> 16;
            int eG = (endColor & 0x00ff00) >> 8;
            int eB = (endColor & 0x0000ff) >> 0;

            int colR = sR + (((eR - sR) * ratio) / 100);
            int colG = sG + (((eG - sG) * ratio) / 100);
            int colB = sB + (((eB - sB) * ratio) / 100);

            getGradationColorTmp_[0] = colR;
            getGradationColorTmp_[1] = colG;
            getGradationColorTmp_[2] = colB;

            return getGradationColorTmp_;
        }

        /// <summary>
        /// Draws a dashed line one pixel high, in segments of step pixels that alternate filled and
        /// skipped, starting with a filled one. A last piece shorter than step is widened to a full
        /// step. Example: w = 10, step = 3 fills 0 to 3 and 6 to 9.
        /// </summary>
        public static void DrawBrokenLine(Graphics g, int x, int y, int w, int step)
        {
            if (step < 1)
            {
                return;
            }

            int cnt = 0;
            while (0 < w)
            {
                if (w - step < 0) w = step;

                if (cnt % 2 == 0)
                {
                    g.FillRect(x, y, step, 1);
                }

                x += step;
                w -= step;
                cnt++;
            }
        }

        /// <summary>
        /// Clamps each channel to 0 through 255 and packs the three as 0xRRGGBB. Example: (300, -5,
        /// 16) gives 0xFF0010.
        /// </summary>
        public static int GetColorOfRGB(int r, int g, int b)
        {
            if (r < 0) r = 0;
            if (g < 0) g = 0;
            if (b < 0) b = 0;
            if (255 < r) r = 255;
            if (255 < g) g = 255;
            if (255 < b) b = 255;

            return (r << 16) | (g << 8) | b;
        }

        /// <summary>
        /// alpha指定でfillするメソッド
        /// </summary>
        public static void FillAlpha(Graphics g, bool force, int color, int x, int y, int w, int h, int alpha)
        {
            // Fills the area with the colour blended by alpha, then restores the default render
            // mode, so later drawing is not blended.
            int red = (color & 0xff0000) >> 16;
            int gre = (color & 0x00ff00) >> 8;
            int blu = (color & 0x0000ff) >> 0;

            g.SetRenderMode(Graphics.REDUCIBILITY_ADD, alpha, 255 - alpha);

            g.SetColor(red, gre, blu);
            g.FillRect(x, y, w, h);

            g.SetRenderMode();
        }

        /// <summary>
        /// These overloads default alpha to 0x80.
        /// </summary>
        public static void FillAlpha(Graphics g, int color, int x, int y, int w, int h)
        {
            FillAlpha(g, false, color, x, y, w, h, 0x80);
        }

        public static void FillAlpha(Graphics g, int color, int x, int y, int w, int h, int alpha)
        {
            FillAlpha(g, false, color, x, y, w, h, alpha);
        }

        public static void FillAlpha(Graphics g, bool force, int color, int x, int y, int w, int h)
        {
            FillAlpha(g, force, color, x, y, w, h, 0x80);
        }

        /// <summary>
        /// Uses the common resources stored by Setup.
        /// </summary>
        public static void DrawMater(Graphics g, int sebID, int x, int y, int ratio)
        {
            DrawMater(g, apdat_.resCom_, sebID, x, y, ratio);
        }

        /// <summary>
        /// Draws a gauge from frame 0 of the sprite set. Part 0 is drawn at full size as the frame,
        /// and part 1 is cut to ratio percent of its width from the left. Parts past index 1 are
        /// ignored, and ratio is clamped to 0 through 100. Example: a part 1 width of 200 at ratio
        /// 30 shows 60 pixels.
        /// </summary>
        public static void DrawMater(Graphics g, ResourceManager res, int sebID, int x, int y, int ratio)
        {
            if (ratio < 0)
            {
                ratio = 0;
            }
            if (100 < ratio)
            {
                ratio = 100;
            }
            
            Seb seb = res.seb[sebID];
            int[][] rects = seb.GetSprites(0);
            Image[] img = res.img;

            for (int i = 0; i < rects.Length; i++)
            {
                int[] dat = rects[i];
                if (i == 0)
                {
                    g.DrawImage(img[dat[Graphics.SPR_ID]],
                        x + dat[Graphics.SPR_DX], y + dat[Graphics.SPR_DY],
                        dat[Graphics.SPR_X], dat[Graphics.SPR_Y], dat[Graphics.SPR_W], dat[Graphics.SPR_H]);
                }

                if (i == 1)
                {
                    int width = dat[Graphics.SPR_W] * ratio / 100;
                    g.DrawImage(img[dat[Graphics.SPR_ID]],
                        x + dat[Graphics.SPR_DX], y + dat[Graphics.SPR_DY],
                        dat[Graphics.SPR_X], dat[Graphics.SPR_Y], width, dat[Graphics.SPR_H]);
                }
            }
        }

        /// <summary>
        /// Uses the common resources stored by Setup.
        /// </summary>
        public static void DrawMaterReverse(Graphics g, int sebID, int x, int y, int ratio)
        {
            DrawMaterReverse(g, apdat_.resCom_, sebID, x, y, ratio);
        }

        /// <summary>
        /// Like DrawMater, but part 1 moves right by the amount cut off, so the bar stays flush
        /// with its right edge. The source still starts at SPR_X. Example: width 200 at ratio 30
        /// draws 60 pixels starting 140 in.
        /// </summary>
        public static void DrawMaterReverse(Graphics g, ResourceManager res, int sebID, int x, int y, int ratio)
        {
            if (ratio < 0)
            {
                ratio = 0;
            }
            if (100 < ratio)
            {
                ratio = 100;
            }

            Seb seb = res.seb[sebID];
            int[][] rects = seb.GetSprites(0);
            Image[] img = res.img;
            for (int i = 0; i < rects.Length; i++)
            {
                int[] dat = rects[i];
                if (i == 0)
                {
                    g.DrawImage(img[dat[Graphics.SPR_ID]],
                        x + dat[Graphics.SPR_DX], y + dat[Graphics.SPR_DY],
                        dat[Graphics.SPR_X], dat[Graphics.SPR_Y], dat[Graphics.SPR_W], dat[Graphics.SPR_H]);
                }

                if (i == 1)
                {
                    int width = dat[Graphics.SPR_W] * ratio / 100;
                    g.DrawImage(img[dat[Graphics.SPR_ID]],
                        x + dat[Graphics.SPR_DX] + (dat[Graphics.SPR_W] - width), y + dat[Graphics.SPR_DY],
                        dat[Graphics.SPR_X], dat[Graphics.SPR_Y], width, dat[Graphics.SPR_H]);
                }
            }
        }

        /// <summary>
        /// Vertical gauge: part 1 keeps ratio percent of its height and moves down by the rest, so
        /// it fills upward from its bottom edge.
        /// </summary>
        public static void DrawMaterV(Graphics g, ResourceManager res, int sebID, int x, int y, int ratio)
        {
            if (ratio < 0)
            {
                ratio = 0;
            }
            if (100 < ratio)
            {
                ratio = 100;
            }
            
            Seb seb = res.seb[sebID];
            int[][] rects = seb.GetSprites(0);
            Image[] img = res.img;
            for (int i = 0; i < rects.Length; i++)
            {
                int[] dat = rects[i];
                if (i == 0)
                {
                    g.DrawImage(img[dat[Graphics.SPR_ID]],
                        x + dat[Graphics.SPR_DX], y + dat[Graphics.SPR_DY],
                        dat[Graphics.SPR_X], dat[Graphics.SPR_Y], dat[Graphics.SPR_W], dat[Graphics.SPR_H]);
                }
                
                if (i == 1)
                {
                    int height = dat[Graphics.SPR_H] * ratio / 100;
                    g.DrawImage(img[dat[Graphics.SPR_ID]],
                        x + dat[Graphics.SPR_DX], y + dat[Graphics.SPR_DY] + (dat[Graphics.SPR_H] - height),
                        dat[Graphics.SPR_X], dat[Graphics.SPR_Y], dat[Graphics.SPR_W], height);
                }
            }
        }

        /// <summary>
        /// 長さ指定してはみ出した場合は最後に背景seb[2]をレンダリング
        /// </summary>
        public static void DrawWide(Graphics g, ResourceManager res, int seb, int x, int y, int width)
        {
            // Anchor 0 leaves x as the left edge.
            DrawWide(g, res, seb, x, y, width, 0);
        }
        
        /// <summary>
        /// 長さ指定してはみ出した場合は最後に背景seb[2]をレンダリング
        /// </summary>
        public static void DrawWide(Graphics g, ResourceManager res, int seb, int x, int y, int width, int anchor)
        {
            // Builds a bar of the requested width from three parts of frame 0: part 0 as the left
            // end, part 2 as the right end, and part 1 tiled between them. The ends are never
            // shrunk, so a width smaller than both ends together still draws both ends with no
            // middle.
            Seb material = res.seb[seb];

            int frameLeftWidth = material.GetSprite(0, 0)[Graphics.SPR_W];
            int middleW = material.GetSprite(1, 0)[Graphics.SPR_W];
            int frameRightWidth = material.GetSprite(2, 0)[Graphics.SPR_W];

            int baseX = x;

            int middleWidth = width - frameLeftWidth - frameRightWidth;
            if (middleWidth < 0)
            {
                middleWidth = 0;
            }

            int allWidth = middleWidth + frameLeftWidth + frameRightWidth;

            int baseY = y;

            // Anchor bits are tested with &, and HCENTER wins over RIGHT. Alignment uses allWidth,
            // the width actually drawn.
            if ((anchor & Graphics.HCENTER) != 0)
            {
                baseX -= allWidth / 2;
            }
            else if ((anchor & Graphics.RIGHT) != 0)
            {
                baseX -= allWidth;
            }

            int addX = 0;
            Image[] img = res.img;
            // Parts are drawn in the order left, middle, right. addX tracks the running offset, so
            // each part starts where the last one ended.
            int[] layer = new int[]{ 0, 1, 2 };
            for (int i = 0; i < layer.Length; i++)
            {
                int[] dat = material.GetSprite(layer[i], 0);
                int drawWidth = 0;

                if (layer[i] == 0 || layer[i] == 2)
                {
                    drawWidth = dat[Graphics.SPR_W];
                    g.DrawImage(img[dat[Graphics.SPR_ID]],
                        baseX + addX + dat[Graphics.SPR_DX], baseY + dat[Graphics.SPR_DY],
                        dat[Graphics.SPR_X], dat[Graphics.SPR_Y], drawWidth, dat[Graphics.SPR_H]);
                    addX += drawWidth;
                }
                else
                {
                    // The middle part repeats in pieces of its sprite width, and the last piece is
                    // trimmed to what remains. Example: a width of 100 with 10-pixel ends and a
                    // 30-pixel middle fills 80 as 30, 30 and 20.
                    while (0 < middleWidth)
                    {
                        drawWidth = middleW;
                        if (middleWidth - drawWidth < 0)
                        {
                            drawWidth = middleWidth;
                        }
                        if (dat[Graphics.SPR_W] < drawWidth)
                        {
                            drawWidth = dat[Graphics.SPR_W];
                        }

                        g.DrawImage(img[dat[Graphics.SPR_ID]],
                            baseX + addX + dat[Graphics.SPR_DX], baseY + dat[Graphics.SPR_DY],
                            dat[Graphics.SPR_X], dat[Graphics.SPR_Y], drawWidth, dat[Graphics.SPR_H]);

                        addX += drawWidth;
                        middleWidth -= drawWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Tiles part 0 of frame 0 to the right until w is covered, trimming the final tile. A zero
        /// sprite width or a zero w returns at once, so the loop always makes progress. Example: w
        /// = 50 with a 20-pixel tile draws 20, 20 and 10.
        /// </summary>
        public static void DrawRepeat(Graphics g, ResourceManager res, int seb, int x, int y, int w)
        {
            int[] dat = res.seb[seb].GetSprite(0, 0);
            
            if (dat[Graphics.SPR_W] <= 0 || w <= 0)
            {
                return;
            }
            
            Image img = res.img[dat[Graphics.SPR_ID]];
            
            while (0 < w)
            {
                int drawW = dat[Graphics.SPR_W];
                if (w - drawW < 0)
                {
                    drawW = w;
                }
                
                g.DrawImage(img, x + dat[Graphics.SPR_DX], y + dat[Graphics.SPR_DY],
                    dat[Graphics.SPR_X], dat[Graphics.SPR_Y], drawW, dat[Graphics.SPR_H]);
                
                x += drawW;
                w -= drawW;
            }
        }

        private static int[] drawMoney_tmp = new int[2];
        
        /// <summary>
        /// Draws text on a filled box in the current font, positioned through GetAnchorPos. The box
        /// starts one pixel above and left of the text. The returned array is GetAnchorPos's shared
        /// buffer, which its next call overwrites.
        /// </summary>
        public static int[] FillString(Graphics g, string s, int fontColor, int backColor, int x, int y, int anchor)
        {
            Font font = g.GetFont();
            int w = font.StringWidth(s);
            int h = font.GetHeight();
            
            int[] pos = GetAnchorPos(x, y, w, h, anchor);

            g.SetColor(backColor);
            g.FillRect(pos[0] - 1, pos[1] - 1, w + 1, h + 1);
            
            g.SetColor(fontColor);
            g.DrawString(s, pos[0], pos[1]);

            return pos;
        }

        /// <summary>
        /// Shared result buffer for GetAnchorPos and FillString.
        /// </summary>
        private static int[] anchor_tmp = new int[2];

        /// <summary>
        /// Turns an anchor point into a top-left corner. HCENTER takes priority over RIGHT and
        /// VCENTER over BOTTOM, and other flags leave the coordinate as it is. Example: x 100,
        /// width 40 with HCENTER gives 80.
        /// </summary>
        public static int[] GetAnchorPos(int x, int y, int objW, int objH, int anchor)
        {
            if ((anchor & Graphics.HCENTER) != 0)
            {
                x -= objW / 2;
            }
            else if ((anchor & Graphics.RIGHT) != 0)
            {
                x -= objW;
            }

            if ((anchor & Graphics.VCENTER) != 0)
            {
                y -= objH / 2;
            }
            else if ((anchor & Graphics.BOTTOM) != 0)
            {
                y -= objH;
            }

            anchor_tmp[0] = x;
            anchor_tmp[1] = y;

            return anchor_tmp;
        }

        /// <summary>
        /// 文字列の描画
        /// </summary>
        /// <param name="g">グラフィック情報</param>
        /// <param name="text">文字列</param>
        /// <param name="x">描画X座標</param>
        /// <param name="y">描画Y座標</param>
        /// <param name="anchor">描画対象文字列の位置を決定。下記項目を使用可能。</param>
        /// <param name="lineSpace">行間の指定</param>
        /// <see cref="Graphics.LEFT" />
        /// <see cref="Graphics.VCENTER" />
        /// <see cref="Graphics.HCENTER" />
        /// <see cref="Graphics.RIGHT" />
        /// <see cref="Graphics.TOP" />
        /// <see cref="Graphics.BOTTOM" />
        public static void DrawString2(Graphics g, string text, int x, int y, int anchor, int lineSpace)
        {
            // Draws in the current colour of g.
            TextLayout.Draw(g, text, x, y, -1, -1, g.GetColor(), lineSpace, anchor);
        }

        /// <summary>
        /// Writes NO for a null array, or YES followed by the int count and each element, and
        /// ReadIntArray reads the same layout back. An empty array is stored as YES with a count of
        /// 0, so it stays distinct from null.
        /// </summary>
        public static void WriteIntArray(OutputStream os, int[] ary)
        {
            if (ary == null)
            {
                StreamUtil.WriteByte(os, NO);
            }
            else
            {
                StreamUtil.WriteByte(os, YES);

                StreamUtil.WriteInt(os, ary.Length);
                for (int i = 0; i < ary.Length; i++)
                {
                    StreamUtil.WriteInt(os, ary[i]);
                }
            }
        }

        public static int[] ReadIntArray(InputStream ist)
        {
            // Any flag other than YES, not only NO, gives null. The count read next sizes the
            // array directly.
            sbyte check = StreamUtil.ReadByte(ist);
            if (check == YES)
            {
                int[] ary = new int[(StreamUtil.ReadInt(ist))];
                for (int i = 0; i < ary.Length; i++)
                {
                    ary[i] = StreamUtil.ReadInt(ist);
                }

                return ary;
            }

            return null;
        }

        /// <summary>
        /// Nested form: an outer flag and row count, then each row written by WriteIntArray with
        /// its own flag, so null rows and ragged rows survive a round trip.
        /// </summary>
        public static void WriteIntDoubleArray(OutputStream os, int[][] array)
        {
            if (array == null)
            {
                StreamUtil.WriteByte(os, NO);
            }
            else
            {
                StreamUtil.WriteByte(os, YES);

                StreamUtil.WriteInt(os, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    WriteIntArray(os, array[i]);
                }
            }
        }
        /// <summary>
        /// Mirrors WriteIntDoubleArray; a null row comes back as null.
        /// </summary>
        public static int[][] ReadIntDoubleArray(InputStream ist)
        {
            
            sbyte check = StreamUtil.ReadByte(ist);
            if (check == YES)
            {
                int[][] array = new int[(StreamUtil.ReadInt(ist))][];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = ReadIntArray(ist);
                }
                
                return array;
            }
            
            return null;
        }

        /// <summary>
        /// Same layout as WriteIntArray, with each element written as a long.
        /// </summary>
        public static void WriteLongArray(OutputStream os, long[] ary)
        {
            if (ary == null)
            {
                StreamUtil.WriteByte(os, NO);
            }
            else
            {
                StreamUtil.WriteByte(os, YES);

                StreamUtil.WriteInt(os, ary.Length);
                for (int i = 0; i < ary.Length; i++)
                {
                    StreamUtil.WriteLong(os, ary[i]);
                }
            }
        }
        
        /// <summary>
        /// Mirrors WriteLongArray.
        /// </summary>
        public static long[] ReadLongArray(InputStream ist)
        {
            sbyte check = StreamUtil.ReadByte(ist);
            if (check == YES)
            {
                long[] ary = new long[(StreamUtil.ReadInt(ist))];
                for (int i = 0; i < ary.Length; i++)
                {
                    ary[i] = StreamUtil.ReadLong(ist);
                }

                return ary;
            }

            return null;
        }

        /// <summary>
        /// Rows are written by WriteLongArray, each with its own flag.
        /// </summary>
        public static void WriteLongDoubleArray(OutputStream os, long[][] ary)
        {
            if (ary == null)
            {
                StreamUtil.WriteByte(os, NO);
            }
            else
            {
                StreamUtil.WriteByte(os, YES);

                StreamUtil.WriteInt(os, ary.Length);
                for (int i = 0; i < ary.Length; i++)
                {
                    WriteLongArray(os, ary[i]);
                }
            }
        }
        
        /// <summary>
        /// Mirrors WriteLongDoubleArray.
        /// </summary>
        public static long[][] ReadLongDoubleArray(InputStream ist)
        {
            sbyte check = StreamUtil.ReadByte(ist);
            if (check == YES)
            {
                long[][] ary = new long[(StreamUtil.ReadInt(ist))][];
                for (int i = 0; i < ary.Length; i++)
                {
                    ary[i] = ReadLongArray(ist);
                }
                
                return ary;
            }

            return null;
        }

        /// <summary>
        /// Same layout, with each element written as one byte.
        /// </summary>
        public static void WriteByteArray(OutputStream os, byte[] ary)
        {
            if (ary == null)
            {
                StreamUtil.WriteByte(os, NO);
            }
            else
            {
                StreamUtil.WriteByte(os, YES);

                StreamUtil.WriteInt(os, ary.Length);
                for (int i = 0; i < ary.Length; i++)
                {
                    StreamUtil.WriteByte(os, ary[i]);
                }
            }
        }
        
        /// <summary>
        /// Reads the layout written by WriteByteArray and returns the elements as sbyte.
        /// </summary>
        public static sbyte[] ReadByteArray(InputStream ist)
        {
            sbyte check = StreamUtil.ReadByte(ist);
            if (check == YES)
            {
                sbyte[] ary = new sbyte[(StreamUtil.ReadInt(ist))];
                for (int i = 0; i < ary.Length; i++)
                {
                    ary[i] = StreamUtil.ReadByte(ist);
                }
                
                return ary;
            }
            
            return null;
        }

        /// <summary>
        /// Rows are written by WriteByteArray, each with its own flag.
        /// </summary>
        public static void WriteByteDoubleArray(OutputStream os, byte[][] ary)
        {
            if (ary == null)
            {
                StreamUtil.WriteByte(os, NO);
            }
            else
            {
                StreamUtil.WriteByte(os, YES);

                StreamUtil.WriteInt(os, ary.Length);
                for (int i = 0; i < ary.Length; i++)
                {
                    WriteByteArray(os, ary[i]);
                }
            }
        }
        
        /// <summary>
        /// Mirrors WriteByteDoubleArray, with sbyte rows.
        /// </summary>
        public static sbyte[][] ReadByteDoubleArray(InputStream ist)
        {
            sbyte check = StreamUtil.ReadByte(ist);
            if (check == YES)
            {
                sbyte[][] ary = new sbyte[(StreamUtil.ReadInt(ist))][];
                for (int i = 0; i < ary.Length; i++)
                {
                    ary[i] = ReadByteArray(ist);
                }
                
                return ary;
            }
            
            return null;
        }

        /// <summary>
        /// Same layout, with each element written as a short.
        /// </summary>
        public static void WriteShortArray(OutputStream os, short[] ary)
        {
            if (ary == null)
            {
                StreamUtil.WriteByte(os, NO);
            }
            else
            {
                StreamUtil.WriteByte(os, YES);

                StreamUtil.WriteInt(os, ary.Length);
                for (int i = 0; i < ary.Length; i++)
                {
                    StreamUtil.WriteShort(os, ary[i]);
                }
            }
        }
        
        /// <summary>
        /// Mirrors WriteShortArray.
        /// </summary>
        public static short[] ReadShortArray(InputStream ist)
        {
            sbyte check = StreamUtil.ReadByte(ist);
            if (check == YES)
            {
                short[] ary = new short[(StreamUtil.ReadInt(ist))];
                for (int i = 0; i < ary.Length; i++)
                {
                    ary[i] = StreamUtil.ReadShort(ist);
                }
                
                return ary;
            }
            
            return null;
        }

        /// <summary>
        /// Writes the same bytes as WriteIntArray. Its reader, ReadIntArrayLength, differs by
        /// fitting the data to a default.
        /// </summary>
        public static void WriteIntArrayLength(OutputStream os, int[] ary)
        {
            if (ary == null)
            {
                StreamUtil.WriteByte(os, NO);
            }
            else
            {
                StreamUtil.WriteByte(os, YES);

                StreamUtil.WriteInt(os, ary.Length);
                for (int i = 0; i < ary.Length; i++)
                {
                    StreamUtil.WriteInt(os, ary[i]);
                }
            }
        }
        /// <summary>
        /// Fits the stored data to def: the result always has def's length, the first stored values
        /// fill it and def supplies the rest. Stored values past def.Length are left unread in the
        /// stream, and def must not be null when the flag is YES. Example: stored [5, 6] with def
        /// [0, 0, 9] gives [5, 6, 9].
        /// </summary>
        public static int[] ReadIntArrayLength(InputStream ist, int[] def)
        {
            sbyte check = StreamUtil.ReadByte(ist);
            if (check == YES)
            {
                int length = StreamUtil.ReadInt(ist);
                int[] ary = new int[def.Length];
                for (int i = 0; i < def.Length; i++)
                {
                    if (i < length)
                    {
                        ary[i] = StreamUtil.ReadInt(ist);
                    }
                    else
                    {
                        ary[i] = def[i];
                    }
                }
                
                return ary;
            }
            
            return null;
        }

        /// <summary>
        /// Masks listed words with asterisks, one per character, so the text keeps its length. Null
        /// gives an empty string, and any language other than Japanese is returned unchanged.
        /// </summary>
        public static string ConvBlockWord(string str)
        {
            if (str == null)
            {
                return string.Empty;
            }

            if (Config.LANGUAGE != Language.JAPANESE)
            {
                return str;
            }
            
            // Entries are searched in list order, so a later entry that overlaps a span already
            // masked is no longer found there.
            string[] list = { "愛液"
                , "愛撫"
                , "赤マン"
                , "アクメ"
                , "ｱｸﾒ"
                , "あげまん"
                , "アゲマン"
                , "ｱｹﾞﾏﾝ"
                , "朝起ち"
                , "穴兄弟"
                , "あなる"
                , "アナル"
                , "ｱﾅﾙ"
                , "あにりんぐす"
                , "アニリングス"
                , "ｱﾆﾘﾝｸﾞｽ"
                , "あぶのーまる"
                , "アブノーマル"
                , "ｱﾌﾞﾉｰﾏﾙ"
                , "蟻の戸渡り"
                , "ありのとわたり"
                , "アリノトワタリ"
                , "ｱﾘﾉﾄﾜﾀﾘ"
                , "泡姫"
                , "あわひめ"
                , "アワヒメ"
                , "ｱﾜﾋﾒ"
                , "いちもつ"
                , "イチモツ"
                , "ｲﾁﾓﾂ"
                , "いめくら"
                , "イメクラ"
                , "ｲﾒｸﾗ"
                , "いまらちお"
                , "イマラチオ"
                , "ｲﾏﾗﾁｵ"
                , "陰核"
                , "陰茎"
                , "淫行"
                , "陰唇"
                , "陰嚢"
                , "陰部"
                , "インポ"
                , "ｲﾝﾎﾟ"
                , "陰毛"
                , "陰毛"
                , "ヴぁぎな"
                , "ヴァギナ"
                , "ｳﾞｧｷﾞﾅ"
                , "裏筋"
                , "裏ビデオ"
                , "ウラビデオ"
                , "裏ﾋﾞﾃﾞｵ"
                , "ｳﾗﾋﾞﾃﾞｵ"
                , "売春"
                , "買春"
                , "上つき"
                , "駅弁"
                , "えくすたしー"
                , "エクスタシー"
                , "ｴｸｽﾀｼｰ"
                , "えすえむ"
                , "エスエム"
                , "ｴｽｴﾑ"
                , "えっち"
                , "エッチ"
                , "ｴｯﾁ"
                , "まぞひすと"
                , "マゾヒスト"
                , "ﾏｿﾞﾋｽﾄ"
                , "えれくちおん"
                , "エレクチオン"
                , "ｴﾚｸﾁｵﾝ"
                , "えれくと"
                , "エレクト"
                , "ｴﾚｸﾄ"
                , "えろす"
                , "エロス"
                , "ｴﾛｽ"
                , "えろてぃか"
                , "エロティカ"
                , "ｴﾛﾃｨｶ"
                , "えろてぃしずむ"
                , "エロティシズム"
                , "ｴﾛﾃｨｼｽﾞﾑ"
                , "援助交際"
                , "えんじょこうさい"
                , "エンジョコウサイ"
                , "ｴﾝｼﾞｮｺｳｻｲ"
                , "援交"
                , "黄金水"
                , "小便"
                , "大便"
                , "尿"
                , "おーがずむ"
                , "オーガズム"
                , "ｵｰｶﾞｽﾞﾑ"
                , "オーラル"
                , "ｵｰﾗﾙ"
                , "おそそ"
                , "おっぱい" 
                , "オッパイ"
                , "ｵｯﾊﾟｲ"
                , "乳房"
                , "おなにー"
                , "オナニー"
                , "ｵﾅﾆｰ"
                , "おなぺっと"
                , "オナペット"
                , "ｵﾅﾍﾟｯﾄ"
                , "おめこ"
                , "オメコ"
                , "ｵﾒｺ"
                , "下り物"
                , "おるがすむす"
                , "オルガスムス"
                , "ｵﾙｶﾞｽﾑｽ"
                , "海綿体"
                , "かいめんたい"
                , "カイメンタイ"
                , "ｶｲﾒﾝﾀｲ"
                , "かうぱー"
                , "カウパー"
                , "ｶｳﾊﾟｰ"
                , "我慢汁"
                , "がまんじる"
                , "ガマンジル"
                , "ｶﾞﾏﾝｼﾞﾙ"
                , "数の子天井"
                , "顔射"
                , "がんしゃ"
                , "ガンシャ"
                , "ｶﾞﾝｼｬ"
                , "菊門"
                , "騎乗位"
                , "きじょうい"
                , "キジョウイ"
                , "ｷｼﾞｮｳｲ"
                , "亀甲縛り"
                , "きっこうしばり"
                , "キッコウシバリ"
                , "ｷｯｺｳｼﾊﾞﾘ"
                , "亀頭"
                , "巨乳"
                , "きょにゅう"
                , "キョニュウ"
                , "ｷｮﾆｭｳ"
                , "乳房"
                , "近親相姦"
                , "きんしんそうかん"
                , "キンシンソウカン"
                , "ｷﾝｼﾝｿｳｶﾝ"
                , "金玉"
                , "きんたま"
                , "キンタマ"
                , "ｷﾝﾀﾏ"
                , "愚息"
                , "くりとりす"
                , "クリトリス"
                , "ｸﾘﾄﾘｽ"
                , "くんに"
                , "クンニ"
                , "ｸﾝﾆ"
                , "けちゃまん"
                , "ケチャマン"
                , "ｹﾁｬﾏﾝ"
                , "月経"
                , "元気汁"
                , "コイトゥス"
                , "ｺｲﾄｩｽ"
                , "睾丸"
                , "強姦"
                , "後戯"
                , "口内"
                , "後背位"
                , "交尾"
                , "こーまん"
                , "コーマン"
                , "ｺｰﾏﾝ"
                , "こすぷれ"
                , "コスプレ"
                , "ｺｽﾌﾟﾚ"
                , "こんどーむ"
                , "コンドーム"
                , "ｺﾝﾄﾞｰﾑ"
                , "ざーめん"
                , "ザーメン"
                , "ｻﾞｰﾒﾝ"
                , "竿姉妹"
                , "さおしまい"
                , "サオシマイ"
                , "ｻｵｼﾏｲ"
                , "先走り"
                , "さげまん"
                , "サゲマン"
                , "ｻｹﾞﾏﾝ"
                , "さでぃすと"
                , "サディスト"
                , "ｻﾃﾞｨｽﾄ"
                , "サド"
                , "ｻﾄﾞ"
                , "3P"
                , "3Ｐ"
                , "３Ｐ"
                , "３P"
                , "Ｇスポット"
                , "Gスポット"
                , "Ｇｽﾎﾟｯﾄ"
                , "Gｽﾎﾟｯﾄ"
                , "自慰"
                , "潮吹き"
                , "四十八手"
                , "４８手"
                , "48手"
                , "下つき"
                , "69"
                , "６９"
                , "しっくすないん"
                , "シックスナイン"
                , "ｼｯｸｽﾅｲﾝ"
                , "射精"
                , "手淫"
                , "獣姦"
                , "春画"
                , "処女"
                , "初潮"
                , "死ね"
                , "すかとろ"
                , "スカトロ"
                , "ｽｶﾄﾛ"
                , "糞"
                , "尿"
                , "すぱんきんぐ"
                , "スパンキング"
                , "ｽﾊﾟﾝｷﾝｸﾞ"
                , "すぺるま"
                , "スペルマ"
                , "ｽﾍﾟﾙﾏ"
                , "素股"
                , "すわっぴんぐ"
                , "スワッピング"
                , "ｽﾜｯﾋﾟﾝｸﾞ"
                , "精液"
                , "性感帯"
                , "性交"
                , "正常位"
                , "性欲"
                , "生理"
                , "精力"
                , "絶倫"
                , "舌技"
                , "ＳＥＸ"
                , "SEX"
                , "ｓｅｘ"
                , "sex"
                , "せっくす"
                , "セックス"
                , "ｾｯｸｽ"
                , "セフレ"
                , "ｾﾌﾚ"
                , "接吻"
                , "前戯"
                , "せんずり"
                , "センズリ"
                , "ｾﾝｽﾞﾘ"
                , "前立腺"
                , "ぜんりつせん"
                , "ゼンリツセン"
                , "ｾﾞﾝﾘﾂｾﾝ"
                , "早漏"
                , "ぜんりつせん"
                , "ゼンリツセン"
                , "粗ちん"
                , "粗チン"
                , "粗ﾁﾝ"
                , "外出し"
                , "体位"
                , "だっちわいふ"
                , "ダッチワイフ"
                , "ﾀﾞｯﾁﾜｲﾌ"
                , "玉袋"
                , "たまぶくろ"
                , "タマブクロ"
                , "ﾀﾏﾌﾞｸﾛ"
                , "たわし洗い"
                , "タワシ洗い"
                , "ﾀﾜｼ洗い"
                , "男根"
                , "男色"
                , "ホモ"
                , "ﾎﾓ"
                , "タンポン"
                , "ﾀﾝﾎﾟﾝ"
                , "ちぇりーぼーい"
                , "チェリーボーイ"
                , "ﾁｪﾘｰﾎﾞｰｲ"
                , "痴漢"
                , "乳首"
                , "ちくび"
                , "チクビ"
                , "ﾁｸﾋﾞ"
                , "恥垢"
                , "恥骨"
                , "痴女"
                , "膣"
                , "恥部"
                , "遅漏"
                , "ちんかす"
                , "チンカス"
                , "ﾁﾝｶｽ"
                , "ちんこ"
                , "チンコ"
                , "ﾁﾝｺ"
                , "ちんちん"
                , "チンチン"
                , "ﾁﾝﾁﾝ"
                , "ちんぽ"
                , "チンポ"
                , "ﾁﾝﾎﾟ"
                , "番う"
                , "月の物"
                , "月のもの"
                , "つわり"
                , "悌毛"
                , "手こき"
                , "手コキ"
                , "手ｺｷ"
                , "手まん"
                , "手マン"
                , "手ﾏﾝ"
                , "童貞"
                , "床上手"
                , "とこじょうず"
                , "トコジョウズ"
                , "ﾄｺｼﾞｮｳｽﾞ"
                , "土手だか"
                , "中出し"
                , "生尺"
                , "肉布団"
                , "肉棒"
                , "乳頭"
                , "乳輪"
                , "女体盛"
                , "濡れ場"
                , "のんけ"
                , "ノンケ"
                , "ﾉﾝｹ"
                , "破瓜"
                , "ばーじん"
                , "バージン"
                , "ﾊﾞｰｼﾞﾝ"
                , "ぱいずり"
                , "パイズリ"
                , "ﾊﾟｲｽﾞﾘ"
                , "ばいせくしゃる"
                , "バイセクシャル"
                , "ﾊﾞｲｾｸｼｬﾙ"
                , "ぱいぱん"
                , "パイパン"
                , "ﾊﾟｲﾊﾟﾝ"
                , "ばいぶ"
                , "バイブ"
                , "ﾊﾞｲﾌﾞ"
                , "ばたー犬"
                , "バター犬"
                , "ﾊﾞﾀｰ犬"
                , "初体験"
                , "はみ毛"
                , "ハミ毛"
                , "ﾊﾐ毛"
                , "はめ撮"
                , "ハメ撮"
                , "ﾊﾒ撮"
                , "ぱんちら"
                , "パンチラ"
                , "ﾊﾟﾝﾁﾗ"
                , "ひーめん"
                , "ヒーメン"
                , "ﾋｰﾒﾝ"
                , "避妊"
                , "姫納め"
                , "秘め納め"
                , "姫始め"
                , "秘め始め"
                , "貧乳"
                , "ひんにゅう"
                , "ヒンニュウ"
                , "ﾋﾝﾆｭｳ"
                , "ふぁっく"
                , "ファック"
                , "ﾌｧｯｸ"
                , "ふぇらちお"
                , "フェラチオ"
                , "ﾌｪﾗﾁｵ"
                , "ふぐり"
                , "フグリ"
                , "ﾌｸﾞﾘ"
                , "ふたなり"
                , "フタナリ"
                , "ﾌﾀﾅﾘ"
                , "ぷっしー"
                , "プッシー"
                , "ﾌﾟｯｼｰ"
                , "筆下ろし"
                , "不倫"
                , "べーぜ"
                , "ベーゼ"
                , "ﾍﾞｰｾﾞ"
                , "ぺっさりー"
                , "ペッサリー"
                , "ﾍﾟｯｻﾘｰ"
                , "ぺってぃんぐ"
                , "ペッティング"
                , "ﾍﾟｯﾃｨﾝｸﾞ"
                , "ぺにす"
                , "ペニス"
                , "ﾍﾟﾆｽ"
                , "包茎"
                , "ほうけい"
                , "ホウケイ"
                , "ﾎｳｹｲ"
                , "宝味"
                , "ホーデン"
                , "ﾎｰﾃﾞﾝ"
                , "ぽこちん"
                , "ポコチン"
                , "ﾎﾟｺﾁﾝ"
                , "勃起"
                , "本気汁"
                , "マイルーラ"
                , "ﾏｲﾙｰﾗ"
                , "ますたーべーしょん"
                , "マスターベーション"
                , "ﾏｽﾀｰﾍﾞｰｼｮﾝ"
                , "まぞひすと"
                , "マゾヒスト"
                , "ﾏｿﾞﾋｽﾄ"
                , "まんかす"
                , "マンカス"
                , "ﾏﾝｶｽ"
                , "まんこ"
                , "マンコ"
                , "ﾏﾝｺ"
                , "三こすり半"
                , "三所攻め"
                , "みみず千匹"
                , "ミミズ千匹"
                , "ﾐﾐｽﾞ千匹"
                , "夢精"
                , "もっこり"
                , "モッコリ"
                , "ﾓｯｺﾘ"
                , "もりまん"
                , "モリマン"
                , "ﾓﾘﾏﾝ"
                , "やりこん"
                , "ヤリコン"
                , "ﾔﾘｺﾝ"
                , "やりちん"
                , "ヤリチン"
                , "ﾔﾘﾁﾝ"
                , "やりまん"
                , "ヤリマン"
                , "ﾔﾘﾏﾝ"
                , "ゆるまん"
                , "ユルマン"
                , "ﾕﾙﾏﾝ"
                , "よがる"
                , "夜這い"
                , "夜のお勤め"
                , "らぶじゅーす"
                , "ラブジュース"
                , "ﾗﾌﾞｼﾞｭｰｽ"
                , "らぶほ"
                , "ラブホ"
                , "ﾗﾌﾞﾎ"
                , "乱交"
                , "陵辱"
                , "両刀使い"
                , "両性愛者"
                , "れいぷ"
                , "レイプ"
                , "ﾚｲﾌﾟ"
                , "れずびあん"
                , "レズビアン"
                , "ﾚｽﾞﾋﾞｱﾝ"
                , "ろーしょん"
                , "ローション"
                , "ﾛｰｼｮﾝ"
                , "ろりーた"
                , "ロリータ"
                , "ﾛﾘｰﾀ"
                , "ろりこん"
                , "ロリコン"
                , "ﾛﾘｺﾝ"
                , "猥褻"
                , "猥談"
                , "わかめ酒"
                , "ワカメ酒"
                , "ﾜｶﾒ酒"
                , "割れ目"
                , "ＡＶ男優"
                , "ａｖ男優"
                , "AV男優"
                , "av男優"
            };

            for (int i = 0; i < list.Length; i++)
            {
                int pos = 0;
                while (true)
                {
                    // IndexOf is called without a comparison argument, so matching follows the
                    // current culture rather than ordinal rules.
                    pos = str.IndexOf(list[i], pos);
                    if (pos == -1)
                    {
                        break;
                    }

                    // wk gets one "*" for each character of the word, as StringEx.Length counts
                    // them.
                    string wk = string.Empty;
                    for (int j = 0; j < StringEx.Length(list[i]); j++)
                    {
                        wk += "*";
                    }

                    // StringUtil.Replace swaps the word for wk. The search then resumes past the
                    // replaced span until IndexOf returns -1.
                    str = StringUtil.Replace(str, list[i], wk);

                    pos += StringEx.Length(list[i]);
                }
            }
            
            return str;
        }

    }
}
