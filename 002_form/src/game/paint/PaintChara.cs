using data;

namespace game.paint
{
	/// <summary>
	/// The driver that AppData.DrawCar draws in a car: a character (or an owner), the sprite set
	/// (Seb, -1 for the seat layer of the car), its frame (-1 follows the car direction), the
	/// draw flags and the head direction.
	/// </summary>
	public struct PaintChara
	{
		public Character Chara;
		public Owner Owner;
		public int Seb;
		public int Frame;
		public int Flag;
		public int HeadDir;

		public PaintChara(Character chara, int seb, int frame, int flag, int headDir)
		{
			Chara = chara;
			Owner = null;
			Seb = seb;
			Frame = frame;
			Flag = flag;
			HeadDir = headDir;
		}

		public PaintChara(Owner owner, int seb, int frame, int flag, int headDir) : this((Character)null, seb, frame, flag, headDir)
		{
			Owner = owner;
		}

		public static PaintChara New()
		{
			return new PaintChara((Character)null, -1, -1, 0, -1);
		}

		public bool IsEmpty()
		{
			return Chara == null && Owner == null;
		}
	}
}
