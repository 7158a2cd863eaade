/*
 * Static math helpers for motion. Bezier and BezierF give a quadratic Bezier point with t on a 0
 * to 4096 scale, and Lerp steps from v1 toward v2 in moves that shrink each frame. The three
 * Easing overloads add a sine term to a straight line and then clamp the result between the two
 * end values.
 */
using bririlin.unity.type;
using bririlin.unity.ui;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.m3d4;

namespace bririlin.unity.graph {
  public class Graph {
    private Graph() {
    }

    /**
     * ベジェ曲線:p1, p2, p3 を制御点とする2次ベジェ曲線を計算.
     * @param x1
     * @param y1
     * @param x2
     * @param y2
     * @param x3
     * @param y3
     * @param t [0:4096(1)]：time
     * @param result null or then length of array must be 2.
     * @return result null:new[2] x:(t=0 -> x=x1, t=4096 -> x=x3)
                            y:(t=0 -> y=y1, t=4096 -> y=y3)
     */
    public static int[] Bezier(
      int x1, int y1, int x2, int y2, int x3, int y3, int t, int[] result = null)
    {
      if (result == null) {
        result = new int[2];
      }

      // The three weights sum to 4096² = 16777216, so the division yields a weighted average. At t
      // = 2048 this is (x1 + 2·x2 + x3) / 4, so 0, 100, 0 gives 50. The long casts keep the
      // products from overflowing int.
      long qa = (long)x1 * (4096 - t) * (4096 - t) +
            2 * (long)x2 * t * (4096 - t) +
            (long)x3 * t * t;
      long qb = (long)y1 * (4096 - t) * (4096 - t) +
            2 * (long)y2 * t * (4096 - t) +
            (long)y3 * t * t;

      result[0] = (int)(qa / 16777216L);
      result[1] = (int)(qb / 16777216L);

      return result;
    }

    /// <summary>
    /// Same weighting as Bezier in float, so the fraction is kept instead of being cut off by
    /// integer division.
    /// </summary>
    public static float[] BezierF(
      float x1, float y1, float x2, float y2, float x3, float y3, int t, float[] result = null)
    {
      if (result == null) {
        result = new float[2];
      }

      float qa = x1 * (4096 - t) * (4096 - t) +
             2 * x2 * t * (4096 - t) +
             x3 * t * t;
      float qb = y1 * (4096 - t) * (4096 - t) +
             2 * y2 * t * (4096 - t) +
             y3 * t * t;

      result[0] = qa / 16777216f;
      result[1] = qb / 16777216f;

      return result;
    }

    public static int Lerp(int v1, int v2, int length, int frame)
    {
      // A frame at or past the end is held at length - 1, and a negative frame skips the loop and
      // returns v1.
      if (frame >= length) {
        frame = length - 1;
      }

      long longV1 = v1 * 100000000L, longV2 = v2 * 100000000L;

      long tmpRange = longV2 - longV1;

      // perRange is the range divided by the triangular number length(length+1)/2, and step i adds
      // (length - i)·perRange. For 0 to 100 over length 4, perRange is 10 and frames 1, 2, 3 give
      // 40, 70, 90. The 10^8 scaling keeps precision in the integer division.
      long perRange = tmpRange / ((length + 1) * length / 2);

      long tmpFrame = perRange * length;

      long ret = longV1;

      for (int i = 0; i < frame; ++i) {
        ret += tmpFrame;
        tmpFrame -= perRange;
      }

      return (int)(ret / 100000000L);
    }

    public static int Easing(int v0, int v1, int length, int frame, int edging = 0)
    {
      if (frame < 0) {
        return v0;
      } else if (frame >= length) {
        return v1;
      }

      // The sine argument cancels to tmp * 180. With edging 0 the result is the straight line, so
      // 0 to 100 at frame 1 of 4 gives 25. A nonzero edging adds the sine term scaled by edging /
      // 314.15927.
      float tmp = (float)frame / (float)length;
      float fsin = FastMath.Sin(3.1415927f * tmp * 180.0f / 3.1415927f);

      float ret = v0 + (v1 - v0) * (tmp + ((float)edging / 314.15927f) * fsin);

      int retInt = (int)ret;

      // Clamping to the span between v0 and v1, in either order, keeps an edging overshoot from
      // leaving the range.
      if (v0 < v1) {
        if (retInt < v0) {
          retInt = v0;
        }
        if (retInt > v1) {
          retInt = v1;
        }
      } else {
        if (retInt > v0) {
          retInt = v0;
        }
        if (retInt < v1) {
          retInt = v1;
        }
      }

      return retInt;
    }

    public static long Easing(long v0, long v1, long length, long frame, int edging = 0)
    {
      if (frame < 0) {
        return v0;
      } else if (frame >= length) {
        return v1;
      }

      float tmp = (float)frame / (float)length;
      float fsin = FastMath.Sin(3.1415927f * tmp * 180.0f / 3.1415927f);

      float ret = v0 + (v1 - v0) * (tmp + (edging / 314.15927f) * fsin);

      long retInt = (long)ret;

      if (v0 < v1) {
        if (retInt < v0) {
          retInt = v0;
        }
        if (retInt > v1) {
          retInt = v1;
        }
      } else {
        if (retInt > v0) {
          retInt = v0;
        }
        if (retInt < v1) {
          retInt = v1;
        }
      }

      return retInt;
    }

    /// <summary>
    /// Float overload: the result is not truncated, and length and frame may be fractional.
    /// </summary>
    public static float Easing(
      float v0, float v1, float length, float frame, float edging = 0) {
      if (frame < 0) {
        return v0;
      } else if (frame >= length) {
        return v1;
      }

      float tmp = frame / length;
      float fsin = FastMath.Sin(3.1415927f * tmp * 180.0f / 3.1415927f);

      float ret = v0 + (v1 - v0) * (tmp + (edging / 314.15927f) * fsin);

      float retInt = ret;

      if (v0 < v1) {
        if (retInt < v0) {
          retInt = v0;
        }
        if (retInt > v1) {
          retInt = v1;
        }
      } else {
        if (retInt > v0) {
          retInt = v0;
        }
        if (retInt < v1) {
          retInt = v1;
        }
      }

      return retInt;
    }
  }
}
