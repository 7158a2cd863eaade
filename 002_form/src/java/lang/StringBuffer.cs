using System.Text;

namespace java.lang
{
	/// <summary>
	/// java.lang.StringBuffer: a string built up by appending values.
	/// </summary>
	public class StringBuffer
	{
		private readonly StringBuilder sb_;

		public StringBuffer(int capacity)
		{
			sb_ = new StringBuilder(capacity);
		}

		public StringBuffer Append(object value)
		{
			sb_.Append(JString.ValueOf(value));
			return this;
		}

		public override string ToString()
		{
			return sb_.ToString();
		}
	}
}
