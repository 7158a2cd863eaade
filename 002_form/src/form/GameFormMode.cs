namespace form
{
	/// <summary>
	/// The grounds' modes that scripts start: the lot extension (state 11) and the move to the
	/// next room (state 4).
	/// </summary>
	public partial class GameForm
	{
		/// <summary>
		/// Extends the lot by lines rows: the cursor glides from where it stands to the middle of
		/// the lot's top row, then each row is added in turn (see the state 11 timeline).
		/// </summary>
		public void ExtentionMode(int lines)
		{
			extentionRange_ = (int[])apdat_.mapFactory_.lot_.Clone();
			extentionLines_ = lines;
			catchFrame_ = 0;
			catchStartCursorX_ = apdat_.save_.ints[4];
			catchStartCursorY_ = apdat_.save_.ints[5];
			ChangeState(STATE_EXTENTION);
		}

		/// <summary>
		/// Fades the grounds out (movingMode_ 0); the form then comes in again, where Init levels
		/// the room up and fades back in.
		/// </summary>
		public void MovingMode()
		{
			movingMode_ = 0;
			movingFrame_ = 0;
			ChangeState(STATE_MOVING);
		}
	}
}
