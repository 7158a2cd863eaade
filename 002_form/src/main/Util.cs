/*
 * Static helpers for plane geometry and collision, circular differences and angle wrapping,
 * weighted random choice from one shared generator, parsing and byte-packing of numeric arrays,
 * path and file-list handling, and shadowed, embossed, gradient and shining drawing on a Graphics.
 * Geometry results that leave as a Vector3D put the 2D point in x and z with y at 0.
 * GetTriangleCenter, GetNormalVector, GetCrossIsometriPlane, RotatePoint and GetBoundingRect
 * return a static array that their next call overwrites, and CheckHitLineArc and IsContainPoint
 * work in static scratch buffers, so values must be copied before calling again. The
 * CheckHitLineArc overloads narrow from angles to endpoints to a single circle-and-sector test.
 * The Get*Array parsers nest by one separator per level, and MeasureMemory keeps a per-id baseline
 * that each later call reports against.
 */
using java.util;
using java.io;
using java.lang;
using bririlin.unity.ui;
using System;
using bririlin.unity.util;
using bririlin.unity.math;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.graph;

namespace main
{

    /// <summary>
    /// Holds only static members; the public constructor makes an instance with no state of its
    /// own.
    /// </summary>
    public class Util
    {
        /// <summary>
        /// The single generator behind Random, RandomChoice, Randomize and GetRandomizeSeed; a draw
        /// through any of them advances it, so reseeding changes what all of them return
        /// afterwards.
        /// </summary>
        private static java.util.JRandom random_ = new java.util.JRandom();

        public Util()
        {
        }

        /** 線分(x1,y1)-(x2,y2)と、円弧で囲まれた領域が交差しているかを判定する。 */
        public static bool CheckHitLineArc(float x1, float y1, float x2, float y2, float cx, float cy, float cr, float startAngle, float arcAngle)
        {
            // Passes null for cross, so no hit point is written anywhere.
            return CheckHitLineArc(x1, y1, x2, y2, cx, cy, cr, startAngle, arcAngle, null);
        }

        /** 線分(x1,y1)-(x2,y2)と、円弧で囲まれた領域が交差しているかを判定し、交差していた場合はcrossに交点を格納する。 */
        public static bool CheckHitLineArc(float x1, float y1, float x2, float y2, float cx, float cy, float cr, float startAngle, float arcAngle, Vector3D cross)
        {
            // A negative sweep is turned into a positive one that ends at the original start:
            // startAngle 90 with arcAngle -30 becomes startAngle 60 with arcAngle 30.
            if (arcAngle < 0)
            {
                startAngle += arcAngle;
                arcAngle *= -1;
            }
            // Sweeps beyond a full turn are cut to 360 so that the full-circle branch below takes
            // them.
            if (arcAngle > 360)
            {
                arcAngle = 360;
            }
            if (arcAngle >= 360)
            {
                // A full circle is tested as two half circles, since coinciding edges cannot
                // describe it.
                return CheckHitLineArc(x1, y1, x2, y2, cx, cy, cr, startAngle, 180f, cross)
                    || CheckHitLineArc(x1, y1, x2, y2, cx, cy, cr, startAngle + 180f, 180f, cross);
            }
            // Angle 0 gives the point (cx, cy - cr), straight toward negative y, and the sweep
            // runs in the direction in which Sin makes x grow.
            float arc1x = cx + FastMath.Sin(startAngle) * cr;
            float arc1y = cy - FastMath.Cos(startAngle) * cr;
            float arc2x = cx + FastMath.Sin(startAngle + arcAngle) * cr;
            float arc2y = cy - FastMath.Cos(startAngle + arcAngle) * cr;
            // From here on the sector is described only by its two endpoints, so the endpoint
            // overload does the actual test.
            return CheckHitLineArc(x1, y1, x2, y2, cx, cy, cr, arc1x, arc1y, arc2x, arc2y, cross);
        }

        /** 線分(x1,y1)-(x2,y2)と、線分(cx,cy)-(arc1x,arc1y)-(arc2x,arc2y)-(cx,cy)で囲まれた領域が交差しているかを判定する。 */
        public static bool CheckHitLineArc(float x1, float y1, float x2, float y2, float cx, float cy, float cr,
            float arc1x, float arc1y, float arc2x, float arc2y)
        {
            // Passes null for cross, so no hit point is written.
            return CheckHitLineArc(x1, y1, x2, y2, cx, cy, cr, arc1x, arc1y, arc2x, arc2y, null);
        }
        /// <summary>
        /// Static 2x2 scratch buffer for the at most two points where the segment meets the circle;
        /// it is shared by every call of the overload below and overwritten on each one.
        /// </summary>
        private static float[][] getHitLineArc_tmp = JTool.MakeArray<float[][]>(2, 2);
        /** 線分(x1,y1)-(x2,y2)と、線分(cx,cy)-(arc1x,arc1y)-(arc2x,arc2y)-(cx,cy)で囲まれた領域が交差しているかを判定し、交差していた場合はcrossに交点を格納する。 */
        public static bool CheckHitLineArc(float x1, float y1, float x2, float y2, float cx, float cy, float cr,
            float arc1x, float arc1y, float arc2x, float arc2y, Vector3D cross)
        {
            float t;
            float[][] vec = getHitLineArc_tmp;
            int vecCount = 0;
            {
                // Substituting P = (x1, y1) + t * (x2 - x1, y2 - y1) into |P - C|² = cr² gives a
                // t² + b t + c = 0 with these coefficients, where t = 0 is the first endpoint and
                // t = 1 the second.
                float dxL = x2 - x1;
                float dyL = y2 - y1;
                float dxC = x1 - cx;
                float dyC = y1 - cy;

                float a = dxL * dxL + dyL * dyL;
                float b = 2 * (dxC * dxL + dyC * dyL);
                float c = dxC * dxC + dyC * dyC - cr * cr;

                // A negative discriminant means the infinite line through the segment misses the
                // circle, so no point of the arc can be met and the test ends at once.
                float d = b * b - 4 * a * c;
                if (d < 0)
                    return false;

                // d now holds the square root, so the roots are (-b ± d) / (2a). Example: segment
                // (-2,0)-(2,0) and a unit circle at the origin give a = 16, b = -16, c = 3, d = 8,
                // so t = 0.25 and t = 0.75, the points (-1, 0) and (1, 0).
                d = FastMath.Sqrt(d);
                // The smaller root is tried first, so when both points fall in the sector the one
                // nearer to (x1, y1) is the one reported in cross.
                for (int i = 0; i <= 1; i++)
                {
                    if (i == 0)
                    {
                        t = (-b - d) / (2 * a);
                    }
                    else
                    {
                        t = (-b + d) / (2 * a);
                    }

                    // Roots outside 0..1 lie on the line beyond the segment's endpoints and are
                    // dropped; a segment lying wholly inside the circle has both roots outside and
                    // leaves vecCount at 0.
                    if (t < 0 || 1 < t)
                        continue;

                    vec[vecCount][0] = x1 + dxL * t;
                    vec[vecCount][1] = y1 + dyL * t;
                    vecCount++;
                }
            }

            {
                // v1 and v2 point from the center to the two arc endpoints, and the sector is
                // swept from v1 toward v2.
                float v1x = arc1x - cx;
                float v1y = arc1y - cy;
                float v2x = arc2x - cx;
                float v2y = arc2y - cy;

                // A negative cross product of v1 and v2 means the sweep takes the long way round,
                // more than half a turn: a start of 0 with a sweep of 270 gives v1 = (0, -r), v2 =
                // (-r, 0) and a product of -r².
                bool over180 = v1x * v2y - v2x * v1y < 0;

                for (int i = 0; i < vecCount; i++)
                {
                    float vx = vec[i][0] - cx;
                    float vy = vec[i][1] - cy;
                    float cross1 = v1x * vy - vx * v1y;
                    float cross2 = v2x * vy - vx * v2y;
                    // cross1 >= 0 puts the point on the sweep side of v1 and cross2 <= 0 puts it
                    // before v2; a narrow sector needs both, a wide one either. Example, start 0
                    // and sweep 90 (v1 = (0, -r), v2 = (r, 0)): the point (r/√2, -r/√2) gives
                    // cross1 = r²/√2 and cross2 = -r²/√2, so it is inside. Points exactly on
                    // either radius count as inside.
                    if (over180 ? cross1 >= 0 || cross2 <= 0 : cross1 >= 0 && cross2 <= 0)
                    {
                        if (cross != null)
                        {
                            // The 2D hit goes into x and z with y set to 0, the same plane mapping
                            // CheckHitCircle uses.
                            cross.Set(vec[i][0], 0, vec[i][1]);
                        }
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool CheckHitCircle(float x1, float y1, float vx1, float vy1, float radius1,
            float x2, float y2, float vx2, float vy2, float radius2)
        {
            return CheckHitCircle(x1, y1, vx1, vy1, radius1, x2, y2, vx2, vy2, radius2, null);
        }
        public static bool CheckHitCircle(float x1, float y1, float vx1, float vy1, float radius1,
            float x2, float y2, float vx2, float vy2, float radius2, Vector3D cross)
        {
            // Subtracting the velocities holds the second circle still and moves the first by
            // their relative velocity; summing the radii then turns the pair into a moving point
            // against one circle of radius radius1 + radius2, which is handed to
            // BririlinMath.CheckHitLineCircle with 2D values in x and z.
            float vx = vx1 - vx2;
            float vy = vy1 - vy2;
            float radius = radius1 + radius2;
            return BririlinMath.CheckHitLineCircle(new Vector3D(x1, 0, y1), new Vector3D(vx, 0, vy), new Vector3D(x2, 0, y2), radius, cross);
        }

        /** ２つの数値の差を取得する（循環領域対応版） */
        public static int GetCircularDifference(int v1, int v2, int max)
        {
            // C# % keeps the sign of v2 - v1, so ret starts inside (-max, max), and the two folds
            // bring it into -max/2..max/2, the shortest signed step from v1 to v2. With max 360:
            // v1 350 and v2 10 give -340, folded to 20; v1 10 and v2 350 give 340, folded to -20;
            // a difference of exactly 180 stays 180. A max of 0 makes the integer % throw
            // DivideByZeroException.
            int ret = (v2 - v1) % max;
            if (ret > max / 2)
            {
                ret -= max;
            }
            if (ret < -max / 2)
            {
                ret += max;
            }
            return ret;
        }

        /** ２つの数値の差を取得する（循環領域対応版） */
        public static float GetCircularDifference(float v1, float v2, float max)
        {
            // Same folding as the integer version; here a max of 0 makes % yield NaN instead of
            // throwing, and NaN passes both comparisons unchanged.
            float ret = (v2 - v1) % max;
            if (ret > max / 2)
            {
                ret -= max;
            }
            if (ret < -max / 2)
            {
                ret += max;
            }
            return ret;
        }

        /// <summary>
        /// Every element gets value; a null list throws on the Length read.
        /// </summary>
        public static void ArrayInit(sbyte[] list, sbyte value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = value;
            }
        }
        public static void ArrayInit(byte[] list, byte value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = value;
            }
        }
        public static void ArrayInit(int[] list, int value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = value;
            }
        }
        public static void ArrayInit(short[] list, short value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = value;
            }
        }
        public static void ArrayInit(long[] list, long value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = value;
            }
        }
        /// <summary>
        /// Each row must be non-null; rows may differ in length, and each is filled to its own
        /// length.
        /// </summary>
        public static void ArrayInit(int[][] list, int value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                for (int j = 0; j < list[i].Length; j++)
                {
                    list[i][j] = value;
                }
            }
        }
        public static void ArrayInit(long[][] list, long value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                for (int j = 0; j < list[i].Length; j++)
                {
                    list[i][j] = value;
                }
            }
        }
        public static void ArrayInit(bool[] list, bool value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = value;
            }
        }
        public static void ArrayInit(bool[][] list, bool value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                for (int j = 0; j < list[i].Length; j++)
                {
                    list[i][j] = value;
                }
            }
        }
        /// <summary>
        /// Every level must be non-null down to the innermost arrays, each of which is filled to
        /// its own length.
        /// </summary>
        public static void ArrayInit(int[][][] list, int value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                for (int j = 0; j < list[i].Length; j++)
                {
                    for (int k = 0; k < list[i][j].Length; k++)
                    {
                        list[i][j][k] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Both elements are read before the first store, so an out-of-range index throws before
        /// anything is written; equal indices leave the array as it was.
        /// </summary>
        public static void ArrayChange(int[] list, int index1, int index2)
        {
            int tmp = list[index1];
            list[index1] = list[index2];
            list[index2] = tmp;
        }

        public static void ArrayChange(short[] list, int index1, int index2)
        {
            short tmp = list[index1];
            list[index1] = list[index2];
            list[index2] = tmp;
        }

        public static void ArrayChange(long[] list, int index1, int index2)
        {
            long tmp = list[index1];
            list[index1] = list[index2];
            list[index2] = tmp;
        }

        public static void ArrayChange(float[] list, int index1, int index2)
        {
            float tmp = list[index1];
            list[index1] = list[index2];
            list[index2] = tmp;
        }


        public static void ArrayChange(bool[] list, int index1, int index2)
        {
            bool tmp = list[index1];
            list[index1] = list[index2];
            list[index2] = tmp;
        }


        public static void ArrayChange(object[] list, int index1, int index2)
        {
            object tmp = list[index1];
            list[index1] = list[index2];
            list[index2] = tmp;
        }

        /// <summary>
        /// Goes through the Vector's own ElementAt and SetElementAt, so their bounds checks apply.
        /// </summary>
        public static void ArrayChange(java.util.Vector list, int index1, int index2)
        {
            object tmp = list.ElementAt(index1);
            list.SetElementAt(list.ElementAt(index2), index1);
            list.SetElementAt(tmp, index2);
        }

        /// <summary>
        /// Writes the backing elementData array directly, so indices are checked only against that
        /// array's length.
        /// </summary>
        public static void ArrayChange(FastVector list, int index1, int index2)
        {
            object tmp = list.elementData[index1];
            list.elementData[index1] = list.elementData[index2];
            list.elementData[index2] = tmp;
        }

        /// <summary>
        /// Works through the non-generic IList indexer, so arrays and List&lt;T&gt; can both be
        /// passed.
        /// </summary>
        public static void ArrayChange(System.Collections.IList list, int index1, int index2)
        {
            object tmp = list[index1];
            list[index1] = list[index2];
            list[index2] = tmp;
        }

        /// <summary>
        /// A null input gives null; otherwise the result is a new array of the same length holding
        /// the same values.
        /// </summary>
        public static int[] ArrayCopy(int[] list)
        {
            if (list == null)
            {
                return null;
            }
            int[] result = new int[list.Length];
            JSystem.Arraycopy(list, 0, result, 0, list.Length);
            return result;
        }

        public static short[] ArrayCopy(short[] list)
        {
            if (list == null)
            {
                return null;
            }
            short[] result = new short[list.Length];
            JSystem.Arraycopy(list, 0, result, 0, list.Length);
            return result;
        }

        public static long[] ArrayCopy(long[] list)
        {
            if (list == null)
            {
                return null;
            }
            long[] result = new long[list.Length];
            JSystem.Arraycopy(list, 0, result, 0, list.Length);
            return result;
        }

        public static float[] ArrayCopy(float[] list)
        {
            if (list == null)
            {
                return null;
            }
            float[] result = new float[list.Length];
            JSystem.Arraycopy(list, 0, result, 0, list.Length);
            return result;
        }

        public static bool[] ArrayCopy(bool[] list)
        {
            if (list == null)
            {
                return null;
            }
            bool[] result = new bool[list.Length];
            JSystem.Arraycopy(list, 0, result, 0, list.Length);
            return result;
        }

        /// <summary>
        /// Each row is copied into a new array, so writes to the copy's rows do not reach the
        /// original; null rows stay null in the copy.
        /// </summary>
        public static float[][] ArrayCopy(float[][] list)
        {
            if (list == null)
            {
                return null;
            }
            float[][] result = new float[list.Length][];
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] == null)
                {
                    continue;
                }
                result[i] = new float[list[i].Length];
                JSystem.Arraycopy(list[i], 0, result[i], 0, list[i].Length);
            }
            return result;
        }
        public static int[][] ArrayCopy(int[][] list)
        {
            if (list == null)
            {
                return null;
            }
            int[][] result = new int[list.Length][];
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] == null)
                {
                    continue;
                }
                result[i] = new int[list[i].Length];
                JSystem.Arraycopy(list[i], 0, result[i], 0, list[i].Length);
            }
            return result;
        }
        /// <summary>
        /// Each slice goes through the 2D overload, so the copy is separate all the way down to the
        /// int values.
        /// </summary>
        public static int[][][] ArrayCopy(int[][][] list)
        {
            if (list == null)
            {
                return null;
            }
            int[][][] result = new int[list.Length][][];
            for (int i = 0; i < list.Length; i++)
            {
                result[i] = ArrayCopy(list[i]);
            }
            return result;
        }
        public static int[][][][] ArrayCopy(int[][][][] list)
        {
            if (list == null)
            {
                return null;
            }
            int[][][][] result = new int[list.Length][][][];
            for (int i = 0; i < list.Length; i++)
            {
                result[i] = ArrayCopy(list[i]);
            }
            return result;
        }

        /// <summary>
        /// Strings are copied as references; because strings are immutable, edits to either array
        /// still leave the other untouched.
        /// </summary>
        public static string[] ArrayCopy(string[] list)
        {
            if (list == null)
            {
                return null;
            }
            string[] result = new string[list.Length];
            JSystem.Arraycopy(list, 0, result, 0, list.Length);
            return result;
        }

        /// <summary>
        /// Builds a new array one shorter, copying the part before index and then the part after it
        /// down by one: {5, 6, 7} with index 1 gives {5, 7}. An empty list asks for length -1, and
        /// new int[-1] throws OverflowException.
        /// </summary>
        public static int[] ArrayRemove(int[] list, int index)
        {
            int[] result = new int[list.Length - 1];
            if (index > 0)
            {
                JSystem.Arraycopy(list, 0, result, 0, index);
            }
            if (result.Length - index > 0)
            {
                JSystem.Arraycopy(list, index + 1, result, index, result.Length - index);
            }
            return result;
        }

        /// <summary>
        /// Copies as many leading elements as fit; slots past the old length are 0, and a smaller
        /// newLength truncates.
        /// </summary>
        public static int[] ArrayExpand(int[] list, int newLength)
        {
            int[] result = new int[newLength];
            if (newLength > list.Length)
            {
                JSystem.Arraycopy(list, 0, result, 0, list.Length);
            }
            else
            {
                JSystem.Arraycopy(list, 0, result, 0, newLength);
            }
            return result;
        }

        /// <summary>
        /// Slots from the old length onward get value, so {1, 2} with newLength 4 and value 9 gives
        /// {1, 2, 9, 9}; when newLength is not larger, the fill loop does not run.
        /// </summary>
        public static int[] ArrayExpand(int[] list, int newLength, int value)
        {
            int[] result = new int[newLength];
            if (newLength > list.Length)
            {
                JSystem.Arraycopy(list, 0, result, 0, list.Length);
            }
            else
            {
                JSystem.Arraycopy(list, 0, result, 0, newLength);
            }
            for (int i = list.Length; i < result.Length; i++)
            {
                result[i] = value;
            }
            return result;
        }

        /// <summary>
        /// Shifts in place and returns the same array: a right shift turns {1, 2, 3} into {value,
        /// 1, 2}, a left shift into {2, 3, value}. An empty array throws on the final store.
        /// </summary>
        public static int[] ArrayShift(int[] list, bool shiftRight, int value)
        {
            if (shiftRight)
            {
                // Walking from the end keeps each element from being overwritten before it moves;
                // the left shift walks forward for the same reason.
                for (int i = list.Length - 1; i >= 1; i--)
                {
                    list[i] = list[i - 1];
                }
                list[0] = value;
            }
            else
            {
                for (int i = 0; i < list.Length - 1; i++)
                {
                    list[i] = list[i + 1];
                }
                list[list.Length - 1] = value;
            }
            return list;
        }

        /// <summary>
        /// The result counts from offset, not from the start of the array: searching {4, 5, 6} for
        /// 6 with offset 1 returns 1. A length of -1 means every element from offset to the end.
        /// </summary>
        public static int Search(int[] array, int key, int offset = 0, int length = -1)
        {
            if (array == null)
            {
                return -1;
            }
            if (length == -1)
            {
                length = array.Length - offset;
            }

            for (int i = 0; i < length; i++)
            {
                if (array[offset] == key)
                {
                    return i;
                }
                offset++;
            }
            return -1;
        }
        /// <summary>
        /// Scans from the end and returns the absolute index of the last match.
        /// </summary>
        public static int SearchLast(int[] array, int key)
        {
            if (array == null)
            {
                return -1;
            }

            for (int i = array.Length - 1; i >= 0; i--)
            {
                if (array[i] == key)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int Search(short[] array, short key, int offset = 0, int length = -1)
        {
            if (array == null)
            {
                return -1;
            }
            if (length == -1)
            {
                length = array.Length - offset;
            }

            for (int i = 0; i < length; i++)
            {
                if (array[offset] == key)
                {
                    return i;
                }
                offset++;
            }
            return -1;
        }

        public static int Search(string[] array, string key, int offset = 0, int length = -1)
        {
            if (array == null)
            {
                return -1;
            }
            if (length == -1)
            {
                length = array.Length - offset;
            }

            for (int i = 0; i < length; i++)
            {
                // A match is either the same reference, which also lets a null key find a null
                // entry, or an entry whose Equals accepts the key.
                if (array[offset] == key || array[offset] != null && array[offset].Equals(key))
                {
                    return i;
                }
                offset++;
            }
            return -1;
        }

        public static int Search(object[] array, object key, int offset = 0, int length = -1)
        {
            if (array == null)
            {
                return -1;
            }
            if (length == -1)
            {
                length = array.Length - offset;
            }

            for (int i = 0; i < length; i++)
            {
                // == on object compares references only, so two separately boxed equal numbers do
                // not match.
                if (array[offset] == key)
                {
                    return i;
                }
                offset++;
            }
            return -1;
        }

        /**
         * 重み付きランダムの返す値のインデックスを取得する
         * @param ratio 重み
         * @return
         */
        public static int RandomChoice(float[] ratio)
        {
            // Weights are scaled by 10000 and truncated, so 0.5 becomes 5000 and any weight below
            // 0.0001 becomes 0 and is never chosen.
            if (ratio == null || ratio.Length == 0)
            {
                return -1;
            }
            int[] ratioInt = new int[ratio.Length];
            for (int i = 0; i < ratioInt.Length; i++)
            {
                ratioInt[i] = (int)(ratio[i] * 10000);
            }
            return RandomChoice(ratioInt);
        }
        public static int RandomChoice(int[] ratio)
        {
            if (ratio == null || ratio.Length == 0)
            {
                return -1;
            }
            // Summing into a long selects the long overload below, so a total of many large int
            // weights does not wrap.
            long sum = 0;
            for (int i = 0; i < ratio.Length; i++)
            {
                sum += ratio[i];
            }
            return RandomChoice(ratio, sum);
        }
        /// <summary>
        /// Draws r in 0..ratioTotal - 1 and returns the first index whose running sum exceeds r:
        /// weights {1, 3} with total 4 give index 0 for r = 0 and index 1 for r = 1, 2 or 3. A
        /// ratioTotal larger than the real sum lets some draws fall through to -1.
        /// </summary>
        public static int RandomChoice(int[] ratio, int ratioTotal)
        {
            if (ratio == null || ratio.Length == 0 || ratioTotal == 0)
            {
                return -1;
            }
            int r = Random(ratioTotal);
            int sum = 0;

            for (int index = 0; index < ratio.Length; index++)
            {
                sum += ratio[index];
                if (r < sum)
                {
                    return index;
                }
            }
            return -1;
        }
        /// <summary>
        /// Same selection as the int-total version, with the draw and the running sum kept in long.
        /// </summary>
        public static int RandomChoice(int[] ratio, long ratioTotal)
        {
            if (ratio == null || ratio.Length == 0 || ratioTotal == 0)
            {
                return -1;
            }
            long r = Random(ratioTotal);
            long sum = 0;

            for (int index = 0; index < ratio.Length; index++)
            {
                sum += ratio[index];
                if (r < sum)
                {
                    return index;
                }
            }
            return -1;
        }
        /// <summary>
        /// Picks a row using column index of each row as its weight, so every row needs that
        /// column. The column sum goes straight to Random, which divides by it, so it must be
        /// positive.
        /// </summary>
        public static int RandomChoice(int[][] ratio, int index)
        {
            if (ratio == null || ratio.Length == 0)
            {
                return -1;
            }
            int ratioTotal = 0;
            for (int i = 0; i < ratio.Length; i++)
            {
                ratioTotal += ratio[i][index];
            }

            int r = Random(ratioTotal);
            int sum = 0;

            for (int i = 0; i < ratio.Length; i++)
            {
                sum += ratio[i][index];
                if (r < sum)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Weight callback for the generic RandomChoice; it is called twice per element, once for
        /// the total and once while choosing, so it must return the same value both times.
        /// </summary>
        public delegate long RandomWeightMeyhod<T>(T v);
        public static int RandomChoice<T>(System.Collections.Generic.IList<T> ary, RandomWeightMeyhod<T> method)
        {
            if (ary == null || ary.Count == 0)
            {
                return -1;
            }
            long ratioTotal = 0;
            for (int i = 0; i < ary.Count; i++)
            {
                ratioTotal += method(ary[i]);
            }
            // A total of zero or less returns -1 before any draw.
            if (ratioTotal <= 0)
            {
                return -1;
            }

            long r = Random(ratioTotal);
            long sum = 0;

            for (int i = 0; i < ary.Count; i++)
            {
                sum += method(ary[i]);
                if (r < sum)
                {
                    return i;
                }
            }
            return -1;
        }
        /**
         * ランダム値を返す。
         * @param n
         * @return
         */
        public static int Random(int n)
        {
            // The remainder of a signed draw lies in -(n - 1)..n - 1, and Abs folds it to 0..n - 1
            // for positive n; n = 0 throws DivideByZeroException.
            return JMath.Abs(random_.NextInt() % n);
        }
        public static long Random(long n)
        {
            return JMath.Abs(random_.NextLong() % n);
        }
        /** 再現可能性のあるランダムを設定する。 */
        public static long Randomize(long seed)
        {
            // Draws one value from the current sequence before reseeding, and that value is what
            // the caller gets back.
            long prev = GetRandomizeSeed();
            random_.SetSeed(seed);
            return prev;
        }
        /// <summary>
        /// Returns the next long of the shared sequence, which advances it like any other draw.
        /// </summary>
        public static long GetRandomizeSeed()
        {
            return random_.NextLong();
        }

        public static short[] GetShortArray(string src)
        {
            // One element per comma-separated field: "3,4,5" gives {3, 4, 5}.
            string[] split = StringUtil.Split(src, ",");
            short[] array = new short[split.Length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = JShort.ParseShort(split[i]);
            }
            return array;
        }
        public static byte[] GetByteArray(string src)
        {
            string[] split = StringUtil.Split(src, ",");
            byte[] array = new byte[split.Length];
            for (int i = 0; i < array.Length; i++)
            {
                // byte.Parse accepts 0..255 and throws for text outside that range or text that is
                // not a number.
                array[i] = byte.Parse(split[i]);
            }

            return array;
        }
        public static sbyte[] GetSByteArray(string src)
        {
            string[] split = StringUtil.Split(src, ",");
            sbyte[] array = new sbyte[split.Length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = JByte.ParseByte(split[i]);
            }

            return array;
        }
        public static int[] GetIntArray(string src)
        {
            string[] split = StringUtil.Split(src, ",");
            int[] array = new int[split.Length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = JInteger.ParseInt(split[i]);
            }
            return array;
        }

        /// <summary>
        /// Rows are separated by '&amp;' and elements by ',': "1,2&amp;3" gives {{1, 2}, {3}}.
        /// </summary>
        public static short[][] GetShort2Array(string src)
        {
            string[] split = StringUtil.Split(src, "&");
            short[][] array = new short[split.Length][];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = GetShortArray(split[i]);
            }
            return array;
        }

        public static int[][] GetInt2Array(string src)
        {
            string[] split = StringUtil.Split(src, "&");
            int[][] array = new int[split.Length][];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = GetIntArray(split[i]);
            }
            return array;
        }

        /// <summary>
        /// Each nesting level has its own separator, outermost first: '@' here, then '&amp;' and
        /// ','; GetInt4Array adds '#' and GetInt5Array '$' above that. So "1,2&amp;3@4" gives {{{1,
        /// 2}, {3}}, {{4}}}.
        /// </summary>
        public static int[][][] GetInt3Array(string src)
        {
            string[] split = StringUtil.Split(src, "@");
            int[][][] array = new int[split.Length][][];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = GetInt2Array(split[i]);
            }
            return array;
        }
        public static int[][][][] GetInt4Array(string src)
        {
            string[] split = StringUtil.Split(src, "#");
            int[][][][] array = new int[split.Length][][][];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = GetInt3Array(split[i]);
            }
            return array;
        }
        public static int[][][][][] GetInt5Array(string src)
        {
            string[] split = StringUtil.Split(src, "$");
            int[][][][][] array = new int[split.Length][][][][];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = GetInt4Array(split[i]);
            }
            return array;
        }

        /// <summary>
        /// The layout is the element count written by StreamUtil.WriteInt, then one byte per value,
        /// 1 for true and 0 for false; SbyteArrayToBoolean reads it back.
        /// </summary>
        public static byte[] BooleanToByteArray(bool[] bools)
        {
            java.io.ByteArrayOutputStream baos = new java.io.ByteArrayOutputStream();
            StreamUtil.WriteInt(baos, bools.Length);
            for (int i = 0; i < bools.Length; i++)
            {
                StreamUtil.WriteByte(baos, (sbyte)(bools[i] ? 1 : 0));
            }

            byte[] data = baos.ToByteArray();
            baos.Close();
            return data;
        }
        public static bool[] SbyteArrayToBoolean(byte[] src)
        {
            return SbyteArrayToBoolean(src, -1);
        }
        /// <summary>
        /// size -1 takes the length from the stored count; any other size fixes the length, reads
        /// only the first min(count, size) values and leaves the rest false. With a stored count of
        /// 5, size 3 keeps three values and size 8 leaves the last three false. Only a byte equal
        /// to 1 reads as true.
        /// </summary>
        public static bool[] SbyteArrayToBoolean(byte[] src, int size)
        {
            java.io.ByteArrayInputStream bais = new java.io.ByteArrayInputStream(src);
            int len = StreamUtil.ReadInt(bais);
            if (size == -1)
            {
                size = len;
            }
            bool[] array = new bool[size];
            for (int i = 0; i < len && i < array.Length; i++)
            {
                array[i] = StreamUtil.ReadByte(bais) == 1;
            }
            bais.Close();
            return array;
        }

        /// <summary>
        /// Same layout as BooleanToByteArray, except that each value is written by
        /// StreamUtil.WriteInt instead of as a single byte.
        /// </summary>
        public static byte[] IntToByteArray(int[] ints)
        {
            java.io.ByteArrayOutputStream baos = new java.io.ByteArrayOutputStream();
            StreamUtil.WriteInt(baos, ints.Length);
            for (int i = 0; i < ints.Length; i++)
            {
                StreamUtil.WriteInt(baos, ints[i]);
            }

            byte[] data = baos.ToByteArray();
            baos.Close();
            return data;
        }
        public static int[] SbyteArrayToInt(byte[] src)
        {
            return SbyteArrayToInt(src, -1);
        }
        /// <summary>
        /// Sized and filled like SbyteArrayToBoolean: extra slots stay 0, and stored values past
        /// size are never read.
        /// </summary>
        public static int[] SbyteArrayToInt(byte[] src, int size)
        {
            java.io.ByteArrayInputStream bais = new java.io.ByteArrayInputStream(src);
            int len = StreamUtil.ReadInt(bais);
            if (size == -1)
            {
                size = len;
            }
            int[] array = new int[size];
            for (int i = 0; i < len && i < array.Length; i++)
            {
                array[i] = StreamUtil.ReadInt(bais);
            }
            bais.Close();
            return array;
        }

        public static int SearchInteger(int[] array, int key)
        {
            if (array == null)
            {
                return -1;
            }

            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == key)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Every element must be a JInteger; any other element makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static int[] IntegerVectorToIntAry(Vector ary)
        {
            int[] intAry = new int[ary.Size()];
            for (int i = 0; i < intAry.Length; i++)
            {
                intAry[i] = ((JInteger)ary.ElementAt(i)).IntValue();
            }
            return intAry;
        }


        /**
         * 全要素の和を求める。 -
         */
        public static long Sum(long[] list)
        {
            // A null list counts as empty and sums to 0.
            if (list == null)
            {
                return 0;
            }
            long result = 0;
            for (int i = 0; i < list.Length; i++)
            {
                result += list[i];
            }
            return result;
        }
        /**
         * 全要素の和を求める。 -
         */
        public static int Sum(int[] list)
        {
            if (list == null)
            {
                return 0;
            }
            // The int total wraps on overflow, because C# integer arithmetic is unchecked by
            // default.
            int result = 0;
            for (int i = 0; i < list.Length; i++)
            {
                result += list[i];
            }
            return result;
        }
        /**
         * 全要素の平均を求める。 -
         */
        public static int Avg(int[] list)
        {
            if (list == null || list.Length == 0)
            {
                return 0;
            }
            int result = 0;
            for (int i = 0; i < list.Length; i++)
            {
                result += list[i];
            }
            // Integer division truncates toward zero: {1, 2} gives 1 and {-1, -2} gives -1. The
            // total can wrap just as in Sum.
            return result / list.Length;
        }


        public static int Around(float v)
        {
            // Rounds half away from zero: 2.5 gives 3, -2.5 gives -3 and 2.4 gives 2.
            return v > 0 ? (int)(v + 0.5f) : (int)(v - 0.5f);
        }

        /**
         * 与えられた座標が、与えられた多角形に含まれるかを返す。 -
         */
        private static float[][] isContainPoint_vec1 = new float[0][];
        /// <summary>
        /// Scratch buffers for IsContainPoint; they grow to the largest count seen, never shrink,
        /// and every call overwrites them.
        /// </summary>
        private static float[][] isContainPoint_vec2 = new float[0][];

        /// <summary>
        /// points holds count vertices as consecutive (x, z) pairs. The point is inside when the
        /// cross products against every edge share one sign, which suits convex polygons in either
        /// winding order.
        /// </summary>
        public static bool IsContainPoint(float[] points, int count, float x, float z)
        {
            if (isContainPoint_vec1.Length < count)
            {
                // Both buffers are reallocated together, so they always have the same length.
                isContainPoint_vec1 = java.util.JTool.MakeArray<float[][]>(count, 2);
                isContainPoint_vec2 = java.util.JTool.MakeArray<float[][]>(count, 2);
            }
            float[][] v1 = isContainPoint_vec1;
            float[][] v2 = isContainPoint_vec2;

            for (int j = 0; j < count; j++)
            {
                // v1[j] runs from vertex j to the tested point; v2[j] is v1[j + 1] - v1[j], the
                // edge from vertex j + 1 back to vertex j, with the % closing the polygon from the
                // last vertex to the first.
                v1[j][0] = x - points[j * 2];
                v1[j][1] = z - points[j * 2 + 1];
            }
            for (int j = 0; j < count; j++)
            {
                v2[j][0] = v1[(j + 1) % count][0] - v1[j][0];
                v2[j][1] = v1[(j + 1) % count][1] - v1[j][1];
            }
            float tmp = 0;
            for (int j = 0; j < count; j++)
            {
                // For the unit square (0,0), (1,0), (1,1), (0,1) and the point (0.5, 0.5): j = 0
                // gives v1 = (0.5, 0.5), v2 = (-1, 0) and v = 0.5, and j = 1 gives v1 = (-0.5,
                // 0.5), v2 = (0, -1) and v = 0.5. Every edge is positive, so the point is inside.
                float v = v1[j][0] * v2[j][1] - v1[j][1] * v2[j][0];
                if (j == 0)
                {
                    tmp = v;
                }
                else
                {
                    // The first edge's sign is the reference; a zero product from a point on a
                    // later edge's line does not fail the test by itself.
                    if (tmp >= 0 && v < 0)
                    {
                        return false;
                    }
                    else if (tmp <= 0 && v > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /**
         * 与えられた多角形同士が当たっているかを判定する。 -
         */
        public static bool CheckContainPolygons(float[] points1, int count1,
            float[] points2, int count2)
        {

            // Edges are taken as consecutive vertex pairs from i to i + 1 for i below count - 1,
            // read as four floats starting at i * 2; the first pair that
            // BririlinMath.CheckHitLinePlane accepts returns true.
            for (int i = 0; i < count1 - 1; i++)
            {
                for (int j = 0; j < count2 - 1; j++)
                {
                    if (BririlinMath.CheckHitLinePlane(
                            points1[i * 2 + 0],
                            points1[i * 2 + 1],
                            points1[i * 2 + 2],
                            points1[i * 2 + 3],
                            points2[j * 2 + 0],
                            points2[j * 2 + 1],
                            points2[j * 2 + 2],
                            points2[j * 2 + 3]))
                    {
                        return true;
                    }
                }
            }

            // Testing each vertex against the other polygon catches one polygon lying wholly
            // inside the other with no edges crossing; the containing side needs at least three
            // vertices to enclose an area.
            if (count2 >= 3)
            {
                for (int i = 0; i < count1; i++)
                {
                    if (IsContainPoint(points2, count2, points1[i * 2],
                            points1[i * 2 + 1]))
                    {
                        return true;
                    }
                }
            }
            if (count1 >= 3)
            {
                for (int i = 0; i < count2; i++)
                {
                    if (IsContainPoint(points1, count1, points2[i * 2],
                            points2[i * 2 + 1]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each array holds separate segments of four floats each, and count is the number of
        /// points, so halving it gives the segment count: count1 = 4 tests two segments from floats
        /// 0..7, and an odd count drops its last point.
        /// </summary>
        public static bool CheckHitLines(float[] points1, int count1,
            float[] points2, int count2)
        {
            count1 /= 2;
            count2 /= 2;
            for (int i = 0, index1 = 0; i < count1; i++, index1 += 4)
            {
                for (int j = 0, index2 = 0; j < count2; j++, index2 += 4)
                {
                    if (BririlinMath.CheckHitLinePlane(
                            points1[index1 + 0],
                            points1[index1 + 1],
                            points1[index1 + 2],
                            points1[index1 + 3],
                            points2[index2 + 0],
                            points2[index2 + 1],
                            points2[index2 + 2],
                            points2[index2 + 3]))
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        // フィールド追加
        private static float[] getTriangleCenter_tmp = new float[2];
        /// <summary>
        /// Returns the centroid, since x1 + ((x2 - x1) + (x3 - x1)) / 3 equals (x1 + x2 + x3) / 3,
        /// in a static array that the next call overwrites.
        /// </summary>
        public static float[] GetTriangleCenter(float x1, float y1, float x2, float y2, float x3, float y3)
        {
            getTriangleCenter_tmp[0] = x1 + ((x2 - x1) + (x3 - x1)) / 3;
            getTriangleCenter_tmp[1] = y1 + ((y2 - y1) + (y3 - y1)) / 3;
            return getTriangleCenter_tmp;
        }

        public static bool CheckHitLinePlane(float a1x, float a1y, float a2x,
            float a2y, float b1x, float b1y, float b2x, float b2y)
        {
            // Bounding-box rejection: if segment b lies wholly to one side of segment a's extent
            // in x, or in y, there is no hit. This step is also what keeps collinear but separate
            // segments apart, because the cross products below are zero for any collinear pair.
            if (a1x >= a2x)
            {
                if (a1x < b1x && a1x < b2x)
                {
                    return false;
                }
                else if (a2x > b1x && a2x > b2x)
                {
                    return false;
                }
            }
            else
            {
                if (a2x < b1x && a2x < b2x)
                {
                    return false;
                }
                else if (a1x > b1x && a1x > b2x)
                {
                    return false;
                }
            }
            if (a1y >= a2y)
            {
                if (a1y < b1y && a1y < b2y)
                {
                    return false;
                }
                else if (a2y > b1y && a2y > b2y)
                {
                    return false;
                }
            }
            else
            {
                if (a2y < b1y && a2y < b2y)
                {
                    return false;
                }
                else if (a1y > b1y && a1y > b2y)
                {
                    return false;
                }

            }


            // 外積を使って線分の交差判定をしている
            float s = (a1x - a2x) * (b1y - a1y) + (a1y - a2y) * (a1x - b1x);
            // s and t give the side of a's line on which each end of b lies. Example: a
            // (0,0)-(2,0) and b (1,-1)-(1,1) give s = 2 and t = -2, a negative product, so b
            // straddles a.
            float t = (a1x - a2x) * (b2y - a1y) + (a1y - a2y) * (a1x - b2x);
            // 通り過ぎた場合は、外積の符号が変わるので積をとって判定する
            if (s * t > 0)
            {
                return false;
            }

            // The same straddle test with the roles swapped: a's endpoints must not both lie on
            // one side of b. A product of zero, where an endpoint touches the other line, counts
            // as a hit.
            s = (b1x - b2x) * (a1y - b1y) + (b1y - b2y) * (b1x - a1x);
            t = (b1x - b2x) * (a2y - b1y) + (b1y - b2y) * (b1x - a2x);
            // 通り過ぎた場合は、外積の符号が変わるので積をとって判定する
            if (s * t > 0)
            {
                return false;
            }
            return true;
        }

        /**
         * 線(1次積分)上の点かを判定する。
         * @param x 判定したい点のx座標
         * @param y 判定したい点のy座標
         * @param x1 1つ目の端点のx座標
         * @param y1 1つ目の端点のy座標
         * @param x2 2つ目の端点のx座標
         * @param y2 2つ目の端点のy座標
         * @return trueなら線上の点。
         */
        public static bool CheckHitLinePoint(int x, int y, int x1, int y1, int x2, int y2)
        {
            // Swapping makes x1 <= x2, so a single x range check is enough; the y check below
            // accepts either order.
            if (x1 > x2)
            {
                int tmp = x1;
                x1 = x2;
                x2 = tmp;
                tmp = y1;
                y1 = y2;
                y2 = tmp;
            }

            if (x1 <= x && x <= x2)
            {
                if (((y1 <= y2 && y1 <= y && y <= y2) || (y1 > y2 && y2 <= y && y <= y1)))
                {
                    // Collinearity is tested by cross-multiplying instead of comparing slopes,
                    // which keeps it exact in integers and covers vertical segments: (1,1) on
                    // (0,0)-(2,2) gives 1 * 2 == 2 * 1, true, while (1,2) gives 4 against 2,
                    // false. On a vertical segment both sides are 0, so any y in range matches.
                    return (y - y1) * (x2 - x1) == (y2 - y1) * (x - x1);
                }
            }
            return false;
        }

        /**
         * 線分(x1,y1)-(x2,y2)に対する法線 -
         */
        // フィールド追加
        private static float[] getNormalVector_tmp = new float[2];
        /// <summary>
        /// Turns the direction (dx, dy) = (x2 - x1, y2 - y1) a quarter turn into (dy, -dx) without
        /// normalizing: (0,0)-(1,0) gives (0, -1). The result is a static array that the next call
        /// overwrites.
        /// </summary>
        public static float[] GetNormalVector(float x1, float y1, float x2, float y2)
        {
            getNormalVector_tmp[0] = y2 - y1;
            getNormalVector_tmp[1] = -(x2 - x1);
            return getNormalVector_tmp;
        }

        /**
         * 無限円柱に点があるかを判定する。 この計算はy成分を無視する。 -
         */
        public static bool CheckHitCylinder(float x, float y, float vx, float vy, float r, float px, float py)
        {
            // Projects the point onto the infinite line through (x, y) with direction (vx, vy) and
            // compares the squared distance to the foot with r²; a zero direction returns false.
            // Example: direction (1, 0) from the origin, point (5, 2), r 3: t = 5, foot (5, 0),
            // distance² 4 <= 9, so true.
            float wx = px - x;
            float wy = py - y;

            float wv = vx * wx + vy * wy;
            float vv = vx * vx + vy * vy;
            if (vv == 0)
                return false;
            float t = wv / vv;
            float ix = x + vx * t;
            float iy = y + vy * t;
            float wix = px - ix;
            float wiy = py - iy;
            float dist = wix * wix + wiy * wiy;

            return dist <= r * r;
        }

        /** ２点の距離の二乗を取得する */
        public static float GetDistanceSq(float x1, float y1, float x2, float y2)
        {
            return (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1);
        }

        /// <summary>
        /// Plays out and back: the first half eases v0 to v1 over length / 2 frames, and the second
        /// eases v1 back to v0 over the rest with edging negated. With length 10, frame 7 becomes
        /// Graph.Easing(v1, v0, 5, 2, -edging); with length 9 the halves are 4 and 5 frames, and
        /// frame 4 still belongs to the first.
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
        /// Same split in floats, where length / 2 is exact, so both halves have equal length.
        /// </summary>
        public static float Easing2(float v0, float v1, float length, float frame, float edging)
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

        /**
         * アイソメ軸での、線分(a1x,a1y)-(a2x,a2y)に、対してy成分を考慮せず点(px,py)からおろした垂線の足を計算する（線分上にあるとは限らない） -
         */
        // フィールド追加
        private static int[] getCrossPlane_result = new int[2];
        /// <summary>
        /// x values are halved before projecting and the result's x is doubled afterwards, so the
        /// foot of the perpendicular is found where x counts half; y is unchanged. Example: a1
        /// (0,0), a2 (4,0) and p (2,3) become (0,0), (2,0) and (1,3); times = 2 / 4 = 0.5, so the
        /// foot is (1, 0), returned as (2, 0). Integer halving truncates odd x values.
        /// </summary>
        public static int[] GetCrossIsometriPlane(int a1x, int a1y, int a2x, int a2y, int px, int py)
        {
            int[] result = getCrossPlane_result;

            a1x /= 2;
            a2x /= 2;
            px /= 2;

            int ax = a2x - a1x;
            int ay = a2y - a1y;
            int left = ax * (px - a1x) + ay * (py - a1y);
            int right = ax * ax + ay * ay;
            // A zero-length segment has no direction, and null is returned.
            if (right == 0)
            {
                return null;
            }
            float times = (float)left / right;
            float rx = ax * times;
            float ry = ay * times;
            // The offsets are truncated to int before being added, and the result is a static
            // array that the next call overwrites.
            result[0] = a1x + (int)rx;
            result[1] = a1y + (int)ry;
            result[0] *= 2;

            return result;
        }

        /**
         * 値の桁数を取得する -
         */
        public static int GetNumFigures(long value)
        {
            // Counts the decimal digits of the magnitude: 0 and 9 give 1, 10 gives 2 and -123
            // gives 3.
            if (value < 0)
            {
                value *= -1;
            }
            int figures = 1;
            long counter = value;
            while (counter / 10 > 0)
            {
                counter /= 10;
                figures++;
            }
            return figures;
        }
        /**
         * ラジアン角を取得する -
         *
         * @param x
         * @param y
         * @param x2
         * @param y2
         * @return
         */
        // フィールド追加
        private static Vector3D vecToAngle_tmp1 = new Vector3D();
        private static Vector3D vecToAngle_tmp2 = new Vector3D();
        /// <summary>
        /// Computes the angle from the dot product divided by both lengths. Vectors with a squared
        /// length under 0.001, or a NaN length, give 0 instead of a division by a tiny or invalid
        /// value.
        /// </summary>
        public static float VecToAngle(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            float v1 = x1 * x1 + y1 * y1 + z1 * z1;
            float v2 = x2 * x2 + y2 * y2 + z2 * z2;
            if (v1 < 0.001f || v2 < 0.001f
                || JFloat.IsNaN(v1) || JFloat.IsNaN(v2))
            {
                return 0;
            }
            vecToAngle_tmp1.Set(x1, y1, z1);
            vecToAngle_tmp2.Set(x2, y2, z2);
            float cos = Vector3D.Dot(vecToAngle_tmp1, vecToAngle_tmp2);
            v1 = FastMath.Sqrt(v1);
            v2 = FastMath.Sqrt(v2);
            float c = cos / (v1 * v2);

            if (JFloat.IsNaN(c))
            {
                return 0;
            }

            // クロス積でそれを外積で求める
            Vector3D cross = new Vector3D();
            cross.Cross(vecToAngle_tmp1, vecToAngle_tmp2);

            // Rounding can push c a little past ±1, where Acos has no real result, so it is
            // clamped first.
            if (c < -1)
            {
                c = -1;
            }
            if (c > 1)
            {
                c = 1;
            }
            float ret = FastMath.Acos(c);
            return ret;
        }

        public static string GetFileName(string path)
        {
            if (path == null)
            {
                return null;
            }
            // Cuts after the last backslash and then after the last slash, so mixed separators
            // work: "a\b/c.txt" gives "c.txt".
            int idx = path.LastIndexOf('\\');
            if (idx != -1)
            {
                path = StringEx.SubstringJ(path, idx + 1);
            }
            idx = path.LastIndexOf('/');
            if (idx != -1)
            {
                path = StringEx.SubstringJ(path, idx + 1);
            }
            return path;
        }

        /** 拡張子を除いたファイル名を返す */
        public static string GetFileNameWithoutExtension(string path)
        {
            path = GetFileName(path);
            if (path == null)
            {
                return null;
            }
            // Only the last dot is cut, and only once the directory part is gone: "x.y.tar" gives
            // "x.y".
            int idx = path.LastIndexOf('.');
            if (idx != -1)
            {
                path = StringEx.SubstringJ(path, 0, idx);
            }
            return path;
        }

        public static string GetDirectoryName(string path)
        {
            if (path == null)
            {
                return null;
            }
            // Only a backslash separates directories here; a path without one gives null, and
            // "a\b\c" gives "a\b".
            int idx = path.LastIndexOf('\\');
            if (idx != -1)
            {
                path = StringEx.SubstringJ(path, 0, idx);
            }
            else
            {
                path = null;
            }
            return path;
        }

        /**
         * 番号付きのファイルリストを詰める。 -
         */
        public static string[] AdjustIndexedFileList(string[] filelist)
        {
            // Entries are either "index<TAB>name" or a bare "name". Indexed names go to their
            // index and the array grows to the largest index + 1; bare names then fill the lowest
            // empty slots in input order, and trailing empty slots are cut off. For {"2\ta", "b",
            // "0\tc"} the result is {"c", "b", "a"}.
            int[] indices = new int[filelist.Length];
            string[] target = new string[filelist.Length];
            ArrayInit(indices, -1);

            int length = filelist.Length;
            for (int i = 0; i < filelist.Length; i++)
            {
                // Whitespace-only entries are set to null in the caller's own array, not just
                // skipped.
                if (filelist[i] != null && StringEx.Length(filelist[i].Trim()) == 0)
                {
                    filelist[i] = null;
                }
                if (filelist[i] == null)
                {
                    continue;
                }
                string[] split = StringUtil.Split(filelist[i], "\t");
                if (split.Length == 1)
                {
                    target[i] = split[0];
                }
                else if (split.Length >= 2)
                {
                    // Fields after the second are ignored; a later entry with the same index
                    // overwrites an earlier one in the placement pass below.
                    indices[i] = JInteger.ParseInt(split[0]);
                    target[i] = split[1];
                    if (length <= indices[i])
                    {
                        length = indices[i] + 1;
                    }
                }
            }
            // Sized for every indexed slot; bare names may still need more room in the fill pass.
            string[] filelistNew = new string[length];
            for (int i = 0; i < target.Length; i++)
            {
                if (target[i] == null || indices[i] == -1)
                {
                    continue;
                }
                filelistNew[indices[i]] = target[i];
                // Clearing a placed entry leaves only bare names in target for the fill pass.
                target[i] = null;
            }
            for (int i = 0; i < target.Length; i++)
            {
                if (target[i] == null)
                {
                    continue;
                }
                int emptyIndex = -1;
                for (int j = 0; j < filelistNew.Length; j++)
                {
                    if (filelistNew[j] != null)
                    {
                        continue;
                    }
                    emptyIndex = j;
                    break;
                }
                // With no empty slot left the array grows by ten, and any slots that stay unused
                // are trimmed below.
                if (emptyIndex == -1)
                {
                    emptyIndex = filelistNew.Length;
                    string[] newTmp = new string[filelistNew.Length + 10];
                    JSystem.Arraycopy(filelistNew, 0, newTmp, 0, filelistNew.Length);
                    filelistNew = newTmp;
                }
                filelistNew[emptyIndex] = target[i];
            }

            // lastnull ends one past the last non-null entry; an all-null result trims to an empty
            // array.
            int lastnull = filelistNew.Length;
            for (int i = filelistNew.Length - 1; i >= 0; i--)
            {
                if (filelistNew[i] != null)
                {
                    break;
                }
                lastnull--;
            }

            if (lastnull != filelistNew.Length)
            {
                string[] tmp = new string[lastnull];
                JSystem.Arraycopy(filelistNew, 0, tmp, 0, tmp.Length);
                filelistNew = tmp;
            }
            return filelistNew;
        }

        /**
         * ベクトルの大きさの二乗を取得する。（高速な演算） -
         *
         * @param vec
         * @return
         */
        public static float GetVectorScaleSq(float[] vec)
        {
            // Sums the squares over any number of components, with no square root.
            float r = 0;
            for (int i = 0; i < vec.Length; i++)
            {
                r += vec[i] * vec[i];
            }

            return r;
        }
        /**
         * ベクトルの大きさを取得する。 -
         *
         * @param vec
         * @return
         */
        public static float GetVectorScale(float[] vec)
        {
            float tmp = GetVectorScaleSq(vec);
            // A zero vector returns 0 without calling Sqrt.
            if (tmp <= 0)
            {
                return 0;
            }
            return FastMath.Sqrt(tmp);
        }

        /** 0 以上 360 未満の角度に調整する */
        public static float AdjustAngle(float angle)
        {
            // C# % keeps the sign, so negatives need one added turn: -30 gives 330, 725 gives 5
            // and 360 gives 0.
            angle %= 360;
            if (angle < 0)
            {
                angle += 360;
            }
            return angle;
        }
        /** 0 以上 360 未満の角度に調整する */
        public static int AdjustAngle(int angle)
        {
            // The same wrapping in integers: -450 gives -90 after %, then 270.
            angle %= 360;
            if (angle < 0)
            {
                angle += 360;
            }
            return angle;
        }

        /**
         * ある座標から、ある角度だけ回転させた座標を求める。 -
         *
         * @param x
         * @param y
         * @param angle
         * @return
         */
        // フィールド追加
        private static float[] rotatePoint_result = new float[2];
        public static float[] RotatePoint(float x, float y, float angle)
        {
            // Rotates about the origin with x' = x cos - y sin and y' = x sin + y cos, so positive
            // angles turn from positive x toward positive y. The result is a static array that the
            // next call overwrites.
            float cos = FastMath.Cos(angle);
            float sin = FastMath.Sin(angle);
            rotatePoint_result[0] = x * cos - y * sin;
            rotatePoint_result[1] = x * sin + y * cos;
            return rotatePoint_result;
        }

        /**
         * 指定したフレーム番号のスプライトが含むバウンディングボックスの左上を原点とした x および y の開始相対座標と、 境界を含むボックスの幅と高さを戻す。 -
         *
         * @param seb
         * @param frame
         * @return
         */
        // フィールド追加
        private static int[] getBoundingRect_result = new int[4];
        /// <summary>
        /// A frame of -1 selects the parameterless GetBoundingRect on seb; any other value asks for
        /// that frame's rectangle. The four values go into a static array that the next call
        /// overwrites.
        /// </summary>
        public static int[] GetBoundingRect(Seb seb, int frame)
        {
            int[] result = getBoundingRect_result;
            if (frame != -1)
            {
                short[] rect = seb.GetBoundingRect(frame);
                result[0] = rect[0];
                result[1] = rect[1];
                result[2] = rect[2];
                result[3] = rect[3];
            }
            else
            {
                var rect = seb.GetBoundingRect();
                result[0] = rect[0];
                result[1] = rect[1];
                result[2] = rect[2];
                result[3] = rect[3];
            }
            return result;


        }

        public static void DrawSilhouette(Graphics g, int dx, int dy, Seb seb, int frame, int color)
        {
            // Popping in finally keeps the blend-mode push and pop paired even if drawing throws.
            try
            {
                g.PushBlendMode(1, color);
                ResourceManager manager = seb.GetManager();
                seb.DrawFrame(g, dx, dy, manager.img, frame, -1);
            }
            finally
            {
                g.PopBlendMode();
            }
        }

        public static void DrawStringShadow(Graphics g, string str, float x, float y, int color)
        {
            DrawStringShadow(g, str, x, y, color, 1);
        }
        public static void DrawStringShadow(Graphics g, string str, float x, float y, int color, int anchor)
        {
            int prevColor = g.GetColor();
            bool pictographVisible = TextLayout.IsPictographVisible();
            // Pictographs are hidden while the shadow copies are drawn, and the previous setting
            // is restored in finally, before the final string is drawn with it.
            TextLayout.SetPictographVisible(false);
            try
            {
                // The offset grows with the font: a font 24 high gives d = 2. Copies at the right,
                // below and diagonal form the shadow, and the string is then drawn at (x, y) on
                // top in the color set before the call.
                float d = g.GetFont().GetHeight() / 12f;
                g.SetColor(color);
                g.DrawString(str, x + d, y + d, anchor);
                g.DrawString(str, x + d, y, anchor);
                g.DrawString(str, x, y + d, anchor);
            }
            finally
            {
                TextLayout.SetPictographVisible(pictographVisible);
            }

            g.SetColor(prevColor);
            g.DrawString(str, x, y, anchor);
        }

        public static void DrawTextShadow(Graphics g, string str, float x, float y, float width, int color)
        {
            DrawTextShadow(g, str, x, y, width, color, 1);
        }
        /// <summary>
        /// Same pattern as DrawStringShadow, for text wrapped within width.
        /// </summary>
        public static void DrawTextShadow(Graphics g, string str, float x, float y, float width, int color, int anchor)
        {
            int prevColor = g.GetColor();

            float d = g.GetFont().GetHeight() / 12f;
            bool pictographVisible = TextLayout.IsPictographVisible();
            TextLayout.SetPictographVisible(false);
            try
            {
                g.SetColor(color);
                g.DrawText(str, x + d, y + d, width, anchor);
                g.DrawText(str, x + d, y, width, anchor);
                g.DrawText(str, x, y + d, width, anchor);
            }
            finally
            {
                TextLayout.SetPictographVisible(pictographVisible);
            }

            g.SetColor(prevColor);
            g.DrawText(str, x, y, width, anchor);
        }

        public static void DrawStringEmboss(Graphics g, string str, float x, float y, int darkColor, int lightColor)
        {
            DrawStringEmboss(g, str, x, y, darkColor, lightColor, 17);
        }
        /// <summary>
        /// Dark copies go up and left and light copies down and right, each offset by font height /
        /// 12; the string itself is drawn last in the caller's color. The short overload uses
        /// anchor 17.
        /// </summary>
        public static void DrawStringEmboss(Graphics g, string str, float x, float y, int darkColor, int lightColor, int anchor)
        {
            int prevColor = g.GetColor();

            bool pictographVisible = TextLayout.IsPictographVisible();
            TextLayout.SetPictographVisible(false);
            try
            {
                float d = g.GetFont().GetHeight() / 12f;
                g.SetColor(darkColor);
                g.DrawString(str, x - d, y - d, anchor);
                g.DrawString(str, x - d, y, anchor);
                g.DrawString(str, x, y - d, anchor);
                g.SetColor(lightColor);
                g.DrawString(str, x + d, y + d, anchor);
                g.DrawString(str, x + d, y, anchor);
                g.DrawString(str, x, y + d, anchor);
            }
            finally
            {
                TextLayout.SetPictographVisible(pictographVisible);
            }

            g.SetColor(prevColor);
            g.DrawString(str, x, y, anchor);
        }

        public static void DrawTextEmboss(Graphics g, string str, float x, float y, float width, int darkColor, int lightColor)
        {
            DrawTextEmboss(g, str, x, y, width, darkColor, lightColor, 17);
        }
        /// <summary>
        /// DrawText counterpart of DrawStringEmboss, wrapping within width.
        /// </summary>
        public static void DrawTextEmboss(Graphics g, string str, float x, float y, float width, int darkColor, int lightColor, int anchor)
        {
            int prevColor = g.GetColor();

            float d = g.GetFont().GetHeight() / 12f;
            bool pictographVisible = TextLayout.IsPictographVisible();
            TextLayout.SetPictographVisible(false);
            try
            {
                g.SetColor(darkColor);
                g.DrawText(str, x - d, y - d, width, anchor);
                g.DrawText(str, x - d, y, width, anchor);
                g.DrawText(str, x, y - d, width, anchor);
                g.SetColor(lightColor);

                g.DrawText(str, x + d, y + d, width, anchor);
                g.DrawText(str, x + d, y, width, anchor);
                g.DrawText(str, x, y + d, width, anchor);
            }
            finally
            {
                TextLayout.SetPictographVisible(pictographVisible);
            }

            g.SetColor(prevColor);
            g.DrawText(str, x, y, width, anchor);
        }
        /// <summary>
        /// Counts display width: printable ASCII and half-width katakana count 1 and every other
        /// char counts 2, so "Ab" followed by one kanji gives 4.
        /// </summary>
        public static int GetStringLength(string s)
        {
            int length = 0;
            for (int i = 0; i < StringEx.Length(s); i++)
            {
                if (IsSimpleChara(StringEx.CharAt(s, i)))
                {
                    length += 1;
                }
                else
                {
                    length += 2;
                }
            }
            return length;
        }

        private static bool IsSimpleChara(char c)
        {
            // 0x20..0x7E is printable ASCII; 0xFF61..0xFF9F is the Unicode half-width katakana
            // block.
            return (c < 0x7f && c >= 0x20 ||
                (c > 0xFF60 && c <= 0xFF9F));
        }
        /** フラグ値を調査する。 */
        public static bool Check(long v, long bit)
        {
            // True when any bit of the mask is set in v.
            return ((v & bit) != 0);
        }
        /** フラグを立てる。 */
        public static long On(long v, long bit)
        {
            // The assignment only changes the local copy of v, so callers must use the returned
            // value: On(5, 2) gives 7 and Off(5, 4) gives 1.
            return v |= bit;
        }
        /** フラグを下ろす。 */
        public static long Off(long v, long bit)
        {
            return v &= ~bit;
        }

        /** この時点でのメモリ確保量を実行中に吐き出す。 */
        public static void MeasureMemory()
        {
            // With no log, only the baseline for slot 0 is recorded and nothing is printed.
            MeasureMemory(null);
        }
        /** この時点でのメモリ確保量を実行中に吐き出す。 */
        public static void MeasureMemory(int id)
        {
            MeasureMemory(id, null);
        }
        /** この時点でのメモリ確保量を実行中に吐き出す。 */
        public static void MeasureMemory(string log)
        {
            // Reports against slot 0 and then resets it.
            MeasureMemory(0, log);
        }
        /// <summary>
        /// Free-memory baselines, one per id; valid ids run from 0 to 9, and any other id throws
        /// IndexOutOfRangeException.
        /// </summary>
        static long[] measureMemoryList_ = new long[10];
        /** この時点でのメモリ確保量を実行中に吐き出す。 */
        public static void MeasureMemory(int id, string log)
        {
            if (log != null)
            {
                Gc();
                // size is the fall in free memory since the slot's baseline, in bytes, and is
                // negative when memory was freed. It prints as kilobytes with two decimals: 1536
                // bytes gives 1 and 512 * 100 / 1024 = 50, so "1.50k".
                long size = measureMemoryList_[id] - JRuntime.GetRuntime().FreeMemory();
                string prefix = log;
                if (StringEx.Length(prefix) > 0)
                {
                    prefix += " : ";
                }
                Log.Info(prefix + StringUtil.FormatString("" + size / 1024, 5)
                    + "." + StringUtil.FormatString("" + JMath.Abs(size) % 1024 * 100 / 1024, 2, '0') + "k", null);
            }
            // The baseline is refreshed after every report, so each call measures from the
            // previous call with the same id.
            Gc();
            measureMemoryList_[id] = JRuntime.GetRuntime().FreeMemory();
        }
        public static void Gc()
        {
            // Requests a collection, yields and sleeps for 100, ignoring any exception from the
            // sleep, so free memory is read only after the collector has had that pause.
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
        /// Gauss-Jordan inversion of the nine values from GetValues by column operations, applied
        /// equally to m and to an identity im; once m becomes the identity, im holds the inverse.
        /// There is no pivoting, so a zero on the diagonal at its turn divides by zero and fills
        /// the result with infinities or NaN.
        /// </summary>
        public static Matrix GetInvertMatrix(Matrix mtx)
        {
            int size = 3;
            float[] m = new float[size * size];
            mtx.GetValues(m);

            float[] im = new float[size * size];
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    im[j * size + i] = i == j ? 1 : 0;
                }
            }

            for (int i = 0; i < size; i++)
            {
                // Pivot i is scaled to 1 across its line; each other line j then has mult times
                // line i subtracted, clearing entry (i, j).
                float mult = 1 / m[i * size + i];
                for (int j = 0; j < size; j++)
                {
                    m[j * size + i] *= mult;
                    im[j * size + i] *= mult;
                }
                for (int j = 0; j < size; j++)
                {
                    if (i != j)
                    {
                        mult = m[i * size + j];
                        for (int k = 0; k < size; k++)
                        {
                            m[k * size + j] -= m[k * size + i] * mult;
                            im[k * size + j] -= im[k * size + i] * mult;
                        }
                    }
                }
            }
            // The nine values are set back in the same layout that GetValues produced.
            Matrix result = new Matrix();
            result.SetValues(im);

            return result;
        }

        public static void FillVerticalRect(Graphics g, int x, int y, int width, int height, int colorTop, int colorBottom)
        {
            // FillRect takes its colors as LT, LB, RT, RB, so top, bottom, top, bottom gives a
            // top-to-bottom gradient; FillHorizontalRect passes left, left, right, right.
            FillRect(g, x, y, width, height, colorTop, colorBottom, colorTop, colorBottom);
        }

        public static void FillHorizontalRect(Graphics g, int x, int y, int width, int height, int colorLeft, int colorRight)
        {
            FillRect(g, x, y, width, height, colorLeft, colorLeft, colorRight, colorRight);
        }

        public static void FillRect(Graphics g, int x, int y, int width, int height,
                   int colorLT,
                   int colorLB,
                   int colorRT,
                   int colorRB)
        {
            // Corners go left-top, right-top, right-bottom, left-bottom, and vertexColors follows
            // that order, not the parameter order. The index list draws triangles 0-1-3 and 1-2-3,
            // which together cover the rectangle.
            float[] vertices = new float[] {
                x, y, 0,
                x + width, y,0,
                x + width, y + height ,0,
                x, y + height ,0
            };
            int[] vertexColors = new int[] { colorLT, colorRT, colorRB, colorLB };

            g.DrawPolygons(null, vertices, null, vertexColors, new int[] { 0, 1, 3, 1, 2, 3 }, null);
        }

        public static void DrawShine(Graphics g, float x, float y, Seb seb, int frame,
            int shineFrame, float shineScale = 1f, int interval = 40, float rapid = 1f)
        {
            // Draws the frame, then sweeps a highlight band across each sprite of that frame: the
            // band starts at sx = (shineFrame % interval) * d, is d * shineScale wide and is
            // clipped to the sprite. d is the frame box width / 20, at least 2, times rapid: a box
            // 100 wide with rapid 1 gives d = 5, so shineFrame 3 with interval 40 puts the band
            // from 15 to 20.
            ResourceManager manager = seb.GetManager();
            // x and y are passed by ref and adjusted by BeginLocalCoordination;
            // EndLocalCoordination at the end closes the pair.
            g.BeginLocalCoordination(ref x, ref y);
            seb.DrawFrame(g, x, y, manager.img, frame, -1);
            if (shineFrame >= 0)
            {
                short[] rect = seb.GetBoundingRect(frame);
                int width = rect[2];
                int d = (int)(AppData.ClampMin(width / 20, 2) * rapid);
                foreach (int[] sprite in seb.GetSprites(frame))
                {
                    // Sprites with a negative image index in sprite[1] are skipped.
                    if (sprite[1] < 0)
                        continue;
                    int sx = shineFrame % interval * d;
                    // Once sx passes the sprite's width, ex is clamped below it, dx is not
                    // positive and nothing is drawn for the rest of the interval.
                    int ex = AppData.Clamp(sx + (int)(d * shineScale), 0, sprite[4] - 1);
                    if (sx < 0) sx = 0;
                    int dx = ex - sx;

                    if (dx > 0)
                    {
                        // Three layers: the full band at 64, a band 6/8 as wide inset by dx/8 at
                        // 64, and a half-width band inset by dx/4 at 128, each followed by
                        // SetRenderMode(0, 255, 0). The source and destination x move by the same
                        // inset, so every layer lines up over the sprite.
                        g.SetRenderMode(1, 64, 255);
                        g.DrawImage(manager.img[sprite[1]], x + sprite[6] + sx, y + sprite[7], sprite[2] + sx, sprite[3], dx, sprite[5]);
                        g.SetRenderMode(0, 255, 0);
                        g.SetRenderMode(1, 64, 255);
                        g.DrawImage(manager.img[sprite[1]], x + sprite[6] + sx + dx / 8, y + sprite[7], sprite[2] + sx + dx / 8, sprite[3], dx * 6 / 8, sprite[5]);
                        g.SetRenderMode(0, 255, 0);
                        g.SetRenderMode(1, 128, 255);
                        g.DrawImage(manager.img[sprite[1]], x + sprite[6] + sx + dx / 4, y + sprite[7], sprite[2] + sx + dx / 4, sprite[3], dx * 2 / 4, sprite[5]);
                        g.SetRenderMode(0, 255, 0);
                    }
                }
            }
            g.EndLocalCoordination();
        }

        /**
         * 整数値を小数点の桁数指定で文字列を返す。 -
         *
         * @param value
         * @param period
         * @param decimals
         * @return
         */
        public static string GetDecimalInt(int value, int period, int decimals = -1)
        {
            // flaov is 10 to the power period; value / flaov is the integer part and value % flaov
            // the fraction. Example: value 12345, period 3, decimals 2 gives "12" and the fraction
            // "345" cut to "34", so "12.34"; value 5 with period 2 gives "0.05". decimals -1 means
            // period, and 0 drops the fraction.
            int flaov = 1;
            for (int i = 0; i < period; i++)
            {
                flaov *= 10;
            }
            if (decimals == -1)
            {
                decimals = period;
            }
            string result = string.Empty + (value / flaov);
            if (period > 0 && decimals > 0)
            {
                string after = string.Empty + (value % flaov);
                // Left padding puts back the fraction's leading zeros; right padding or truncation
                // then fits it to decimals.
                while (after.Length < period)
                {
                    after = "0" + after;
                }
                while (after.Length < decimals)
                {
                    after += "0";
                }
                if (after.Length > decimals)
                {
                    after = after.Substring(0, decimals);
                }
                result += "." + after;
            }
            return result;
        }

        /// <summary>
        /// The text padded on the left with '0' to at least digits characters, so "7" with 2
        /// gives "07".
        /// </summary>
        public static string GetZeroFilledString(string text, int digits)
        {
            return text.PadLeft(digits, '0');
        }

        /**
         * 値の上位桁を残して端数を切り捨てる。 -
         */
        public static int GetRoundValue(int value)
        {
            // Widens to long for the work and narrows the result back to int.
            return (int)GetRoundValue((long)value);
        }

        /**
         * 値の上位桁を残して端数を切り捨てる。 -
         */
        public static long GetRoundValue(long value)
        {
            // Keeps the two leading digits for values under six digits and three from six digits
            // up, zeroing the rest toward zero: 12345 gives 12000, 1234567 gives 1230000 and -1999
            // gives -1900. One-digit values stay as they are because fm1 is negative and neither
            // loop runs.
            int sign = (value >= 0 ? 1 : -1);
            value = System.Math.Abs(value);
            int fig = GetNumFigures(value);
            int fm1 = fig - 2;
            if (fig >= 6)
            {
                fm1--;
            }
            long a = value;
            for (int i = 0; i < fm1; i++)
            {
                a /= 10;
            }
            for (int i = 0; i < fm1; i++)
            {
                a *= 10;
            }
            return a * sign;
        }
    }
}
