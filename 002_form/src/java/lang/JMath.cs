/*
 * Java Math-style static helpers that forward to System.Math, plus degree and radian conversion by
 * multiplying with PI over 180 or its inverse.
 */
using System;

namespace java.lang
{
	public static class JMath
	{
		public static int Abs(int a) { return Math.Abs(a); }
		public static long Abs(long a) { return Math.Abs(a); }
		public static float Abs(float a) { return Math.Abs(a); }
		public static double Abs(double a) { return Math.Abs(a); }

		public static double Sqrt(double a) { return Math.Sqrt(a); }

		public static double ToRadians(double deg) { return deg * Math.PI / 180.0; }
		public static double ToDegrees(double rad) { return rad * 180.0 / Math.PI; }
	}
}
