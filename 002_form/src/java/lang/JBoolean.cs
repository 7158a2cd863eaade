/*
 * Boxes a bool for Java-style code; two instances are equal when their values match, and the hash
 * follows the bool's hash.
 */
namespace java.lang
{
	public class JBoolean
	{
		private bool value_;

		public JBoolean(bool value)
		{
			value_ = value;
		}

		public bool BooleanValue()
		{
			return value_;
		}

		public override string ToString()
		{
			return value_.ToString();
		}

		public override bool Equals(object obj)
		{
			if (obj is JBoolean)
			{
				return this.value_ == ((JBoolean)obj).value_;
			}
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return value_.GetHashCode();
		}
	}
}
