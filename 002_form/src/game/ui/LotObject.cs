namespace game.ui
{
	/// <summary>
	/// One object of the lottery screen: a rope to pull (type 0) or a prize box (type 1).
	/// A box falls in (mode 1), opens (mode 2, or mode 5 for the longer reveal of a prize that
	/// was acquired for the first time) and ends opened (mode 3).
	/// </summary>
	public class LotObject
	{
		public int type_;
		public int premium_;
		public float x_;
		public float y_;
		public float h_;
		public float vh_;
		public int mode_;
		public int frame_;
		public int seb_;
		public bool shine_;
		public bool droped_;
		public bool acquire_;
		public DataPack data_;

		public LotObject(int type, int premium, float x, float y, float h)
		{
			type_ = type;
			premium_ = premium;
			x_ = x;
			y_ = y;
			h_ = h;
		}

		/// <summary>
		/// Starts the opening; the frame count restarts from 0.
		/// </summary>
		public void Open()
		{
			mode_ = acquire_ ? 5 : 2;
			frame_ = 0;
		}
	}
}
