/*
 * Boxes a float with Java-named constants, and forwards parsing, formatting and NaN or infinity
 * tests to System.Single.
 */
using System;

namespace java.lang
{
	public class JFloat
	{
		/// <summary>
		/// Same value as Single.MaxValue, the largest finite float.
		/// </summary>
		public const float MAX_VALUE = 3.4028235e+38F;
		/// <summary>
		/// The smallest positive nonzero float.
		/// </summary>
		public const float MIN_VALUE = System.Single.Epsilon;
		public const float NaN = System.Single.NaN;
		public const float NEGATIVE_INFINITY = System.Single.NegativeInfinity;
		public const float POSITIVE_INFINITY = System.Single.PositiveInfinity;

		private float value_;

		public JFloat(float value)
		{
			value_ = value;
		}
		/// <summary>
		/// The cast rounds to the nearest float, so 0.1 is stored inexactly, and a double beyond
		/// float range becomes an infinity.
		/// </summary>
		public JFloat(double value)
		{
			value_ = (float)value;
		}

		public static implicit operator float(JFloat s)
		{
			return s.FloatValue();
		}
		public static implicit operator JFloat(float s)
		{
			return new JFloat(s);
		}

		public float FloatValue()
		{
			return value_;
		}

		public static JFloat ValueOf(string s)
		{
			return new JFloat(JFloat.ParseFloat(s));
		}

		public override string ToString()
		{
			return value_.ToString();
		}

		public static string ToString(float f)
		{
			return f.ToString();
		}

		/// <summary>
		/// Single.Parse follows the current culture; text that does not parse throws
		/// FormatException.
		/// </summary>
		public static float ParseFloat(string s)
		{
			return Single.Parse(s);
		}

		public bool IsInfinite()
		{
			return Single.IsInfinity(value_);
		}

		public static bool IsInfinite(float v)
		{
			return Single.IsInfinity(v);
		}

		public bool IsNaN()
		{
			return Single.IsNaN(value_);
		}

		public static bool IsNaN(float v)
		{
			return Single.IsNaN(v);
		}

		/// <summary>
		/// Values compare with ==, so 0.0f equals -0.0f; a non-JFloat argument, null included,
		/// gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is JFloat)
			{
				return this.value_ == ((JFloat)obj).value_;
			}
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return value_.GetHashCode();
		}
	}
}
