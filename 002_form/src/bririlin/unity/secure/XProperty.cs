namespace bririlin.unity.secure
{
	/// <summary>
	/// A property of plain values kept apart from Property; SaveRecorder copies its values into a
	/// Property.
	/// </summary>
	public class XProperty
	{
		public int[] ints;
		public long[] lngs;
		public string[] strs;
		public XProperty[] pros;
	}
}
