/*
 * Boxes a double with Java-named constants, and forwards parsing, formatting and NaN or infinity
 * tests to System.Double.
 */
using System;

namespace java.lang
{
	public class JDouble
	{
		/// <summary>
		/// Same value as Double.MaxValue, the largest finite double.
		/// </summary>
		public const double MAX_VALUE = 1.7976931348623157e+308;
		/// <summary>
		/// The smallest positive nonzero double.
		/// </summary>
		public const double MIN_VALUE = Double.Epsilon;
		public const double NaN = Double.NaN;
		public const double NEGATIVE_INFINITY = Double.NegativeInfinity;
		public const double POSITIVE_INFINITY = Double.PositiveInfinity;

		private double value_;

		public JDouble(double value)
		{
			value_ = value;
		}

		/// <summary>
		/// Converting a null JDouble throws NullReferenceException.
		/// </summary>
		public static implicit operator double(JDouble s)
		{
			return s.DoubleValue();
		}
		public static implicit operator JDouble(double s)
		{
			return new JDouble(s);
		}

		public double DoubleValue()
		{
			return value_;
		}

		public static JDouble ValueOf(string s)
		{
			return new JDouble(JDouble.ParseDouble(s));
		}

		/// <summary>
		/// Formats with the current culture.
		/// </summary>
		public override string ToString()
		{
			return value_.ToString();
		}

		public static string ToString(double d)
		{
			return d.ToString();
		}

		/// <summary>
		/// Double.Parse uses the current culture, so the accepted decimal separator follows it;
		/// text that does not parse throws FormatException.
		/// </summary>
		public static double ParseDouble(string s)
		{
			return Double.Parse(s);
		}

		public bool IsInfinite()
		{
			return Double.IsInfinity(value_);
		}

		public static bool IsInfinite(double v)
		{
			return Double.IsInfinity(v);
		}

		public bool IsNaN()
		{
			return Double.IsNaN(value_);
		}

		public static bool IsNaN(double v)
		{
			return Double.IsNaN(v);
		}

		/// <summary>
		/// Values compare with ==, so 0.0 and -0.0 are equal; a non-JDouble argument, null
		/// included, gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is JDouble)
			{
				return this.value_ == ((JDouble)obj).value_;
			}
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return value_.GetHashCode();
		}
	}
}
