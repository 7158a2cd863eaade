/*
 * Static float helpers in which every angle is in degrees, both for trigonometric inputs and for
 * inverse-function results. It also converts floats to and from a fixed-point int scaled by 4096.
 */
using System;
using java.lang;

namespace bririlin.unity.m3d4.util3d {
	public class FastMath {
		private FastMath() {
		}
		
		public static float Abs(float a) {
			return (a < 0) ? (-a) : (a);
		}
		
		public static float Acos(float a) {
			return (float) JMath.ToDegrees(Math.Acos((double) a));
		}
		
		public static float Add(float x, float y) {
			return x + y;
		}
		
		public static float Asin(float a) {
			if (a < -1 || a > 1) {
				throw new ArithmeticException("asin OutOfRange:" + a + " / [-1, 1]");
			}
			
			if (JFloat.IsNaN(a)) {
				throw new ArgumentException();
			}
			
			return (float) JMath.ToDegrees(Math.Asin((double) a));
		}
		
		public static float Atan(float a) {
			return (float) JMath .ToDegrees(Math.Atan((double) a));
		}
		
		/// <summary>
		/// The argument order is swapped: b is the y term and a is the x term. A negative b adds
		/// 360, so a = 0, b = -1 gives -90 + 360 = 270.
		/// </summary>
		public static float Atan2(float a, float b) {
			float temp = (float) JMath.ToDegrees(Math .Atan2((double) b, (double) a));
			if (b < 0) {
				temp += 360;
			}
			return temp;
		}
		
		public static float Cos(float a) {
			return (float) Math.Cos(JMath.ToRadians(a));
		}
		
		public static float Div(float x, float y) {
			return x / y;
		}
		
		/// <summary>
		/// 1.5 becomes 6144; the cast truncates toward zero, so -0.3 gives -1228 rather than -1229.
		/// </summary>
		public static int FloatToInnerInt(float v) {
			if (v * 4096.0f > int.MaxValue || v * 4096.0f < int.MinValue) {
				throw new ArgumentException();
			}
			
			if (v == float.NaN || v == float.PositiveInfinity || v == float.NegativeInfinity) {
				throw new ArgumentException();
			}
			
			return (int) (v * 4096.0f);
		}
		
		public static float InnerIntToFloat(int v) {
			return v / 4096.0f;
		}
		
		public static float Mul(float x, float y) {
			return x * y;
		}
		
		public static float Sin(float a) {
			return (float) Math.Sin(JMath.ToRadians(a));
		}
		
		public static float Sqrt(float x) {
			return (float) Math.Sqrt(x);
		}

		public static float Sub(float x, float y) {
			return x - y;
		}
		
		public static float Tan(float a) {
			// Infinite or NaN angles return 0 instead of NaN.
			if (JFloat.IsInfinite(a) || JFloat.IsNaN(a)) {
				return 0.0f;
			}

			return (float) Math.Tan(JMath.ToRadians(a));
		}
	}
}
