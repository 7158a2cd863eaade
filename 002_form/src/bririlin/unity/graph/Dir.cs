namespace bririlin.unity.graph
{
	/// <summary>
	/// The four grid directions, clockwise from up, so that deg % 2 pairs each direction with its
	/// opposite.
	/// </summary>
	public static class Dir
	{
		public const int UP = 0;
		public const int RIGHT = 1;
		public const int DOWN = 2;
		public const int LEFT = 3;
		public const int END = 4;

		/// <summary>The cell step (xi, yi) of each direction.</summary>
		public static readonly int[][] CELL_OFFSET = {
			new int[] { 0, -1 },
			new int[] { 1, 0 },
			new int[] { 0, 1 },
			new int[] { -1, 0 },
		};
	}
}
