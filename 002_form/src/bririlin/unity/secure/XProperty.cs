using bririlin.unity.util;

namespace bririlin.unity.secure
{
	/// <summary>
	/// A property of plain values kept apart from Property; SaveRecorder copies its values into a
	/// Property.
	/// </summary>
	public class XProperty : PropertyBase
	{
		public int[] ints;
		public long[] lngs;
		public string[] strs;
		public XProperty[] pros;

		public override byte[] ToByteArray()
		{
			return ToProperty().ToByteArray();
		}

		/// <summary>A Property holding copies of the values.</summary>
		public override Property ToProperty()
		{
			Property p = new Property();
			p.SetData(ints);
			p.SetData(lngs);
			p.SetData(strs);
			p.SetData(bins);
			if (pros != null)
			{
				p.pros = new Property[pros.Length];
				for (int i = 0; i < pros.Length; i++)
				{
					p.pros[i] = (pros[i] == null) ? null : pros[i].ToProperty();
				}
			}
			return p;
		}
	}
}
