namespace bririlin.unity.surface
{
	/// <summary>
	/// Options of a touch component: flag bits, the keys that also trigger it, a margin around
	/// its area, and drag steps (grid or cells).
	/// </summary>
	public class TouchOption
	{
		/// <summary>Where x, y stand on the touch area (default: its left-top corner).</summary>
		[System.Flags]
		public enum Anchor
		{
			RIGHT = 0x04,
			/** All four edges (left, top, right, bottom). */
			LTRB = 0x0F,
			VCENTER = 0x20,
			CENTER = 0x30,
		}

		/** The touched list scrolls with the drag. */
		public const int CALC_SCROLL = 0x1000;

		public int flag;
		public Anchor anchor;
		public int keys;
		public int[] margin;
		public int dragGridW;
		public int dragGridH;
		/** x, y, width, height, columns, rows[, skip start, skip count] of the cells. */
		public int[] dragCell;
		public int[] args;
		/** Values the area carries besides its id and value. */
		public int extendValues;
		public int hasCount;

		/** Set while a touch component of this frame holds the option. */
		public bool Lock { get; set; }

		public static TouchOption Create()
		{
			return new TouchOption();
		}

		public static TouchOption Create(int flag)
		{
			TouchOption option = new TouchOption();
			option.flag = flag;
			return option;
		}

		public static TouchOption Create(Anchor anchor)
		{
			TouchOption option = new TouchOption();
			option.anchor = anchor;
			return option;
		}

		public static TouchOption Drag(int gridW, int gridH)
		{
			TouchOption option = new TouchOption();
			option.dragGridW = gridW;
			option.dragGridH = gridH;
			return option;
		}

		/// <summary>Drag steps by cells: the area x, y, width, height cut into columns and rows.</summary>
		public static TouchOption Drag(int x, int y, int width, int height, int columns, int rows)
		{
			TouchOption option = new TouchOption();
			option.dragCell = new int[] { x, y, width, height, columns, rows };
			return option;
		}

		public TouchOption Flag(int flag)
		{
			this.flag |= flag;
			return this;
		}

		public TouchOption Keys(int keys)
		{
			this.keys = keys;
			return this;
		}

		public TouchOption Arg(int[] args)
		{
			this.args = args;
			return this;
		}

		public TouchOption ExtendValues(int values)
		{
			extendValues = values;
			return this;
		}

		/// <summary>Widens the area by these on each side (the two across first).</summary>
		public TouchOption Margin(int left, int right, int top, int bottom)
		{
			margin = new int[] { left, right, top, bottom };
			return this;
		}

		public bool Check(int flag)
		{
			return (this.flag & flag) != 0;
		}
	}
}
