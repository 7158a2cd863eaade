namespace form
{
	using main;
	using game.map;
	public partial class GameForm
	{
		/// <summary>
		/// Starts the map extension (state 11) for lines rows: the cursor moves from where it is
		/// to the row just above the current lot (widened by one column each side, as
		/// Map.Extention builds it), then each row is added in turn.
		/// </summary>
		public void ExtentionMode(int lines)
		{
			Map map = apdat_.mapFactory_;
			extentionRange_ = new int[] { map.lot_[0] - 1, map.lot_[1] - 1, map.lot_[2] + 2 };
			extentionLines_ = lines;
			catchFrame_ = 0;
			catchStartCursorX_ = apdat_.save_.ints[4];
			catchStartCursorY_ = apdat_.save_.ints[5];
			ChangeState(11);
		}

		/// <summary>
		/// Starts the move to the new grounds (state STATE_MOVING, normal mode): the screen fades
		/// out over 10 frames, then the form starts again, and Init goes on in slot mode.
		/// </summary>
		public void MovingMode()
		{
			movingMode_ = 0;
			movingFrame_ = 0;
			ChangeState(STATE_MOVING);
		}
	}
}
