using bririlin.unity.m3d4.util3d;
using main;

namespace game.race
{
	/// <summary>
	/// A treasure box placed on the course of a race. It floats at pos_ (x, y on the map, z as
	/// the height) until it is tapped (state 1); it then flies to the car that took it, which
	/// plays its pick-up effect, and is gone (state 2).
	/// </summary>
	public class CasketBox
	{
		/// <summary>Sprite of the box on the race sheet.</summary>
		private const int SEB_CASKET = 77;
		/// <summary>Frames the box takes to reach the car.</summary>
		private const int FLY_FRAMES = 10;

		/// <summary>Distance along the course where the box was placed.</summary>
		public int position_;
		public Vector3D pos_ = new Vector3D();
		public int state_;
		public int frame_;
		public Human car_;

		public float GetX()
		{
			return pos_.GetX();
		}

		public float GetY()
		{
			return pos_.GetY();
		}

		public float GetH()
		{
			return pos_.GetZ();
		}

		public void ChangeState(int state)
		{
			state_ = state;
			frame_ = 0;
		}

		public void Update()
		{
			frame_++;
			if (state_ == 1) {
				if (car_ == null) {
					ChangeState(2);
					return;
				}
				// The box moves a share of the remaining way each frame, so it lands on the car
				// on the last one.
				int rest = FLY_FRAMES - frame_ + 1;
				float x = GetX() + (car_.x_ - GetX()) / rest;
				float y = GetY() + (car_.y_ - GetY()) / rest;
				float h = GetH() + (car_.GetH() - GetH()) / rest;
				pos_.Set(x, y, h);
				if (frame_ >= FLY_FRAMES) {
					car_.acquireCasketFrame_ = 1;
					AppData.GetInstance().PlaySe(14);
					ChangeState(2);
				}
			}
		}

		public void Draw()
		{
			if (state_ == 2) {
				return;
			}
			AppData apdat = AppData.GetInstance();
			// The box bobs 3 pixels over 20 frames while it waits.
			int bob = state_ == 0 ? (frame_ / 5) % 4 : 0;
			int x = (int)GetX();
			int y = (int)GetY();
			apdat.InsertGameObject(0, 4, -1, y * 500, SEB_CASKET, 0, x, y - (int)GetH() - bob, 0, -1, -1, null);
		}
	}
}
