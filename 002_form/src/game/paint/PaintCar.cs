using data;

namespace game.paint
{
	/// <summary>
	/// What AppData.DrawCar draws for one car: the car data and its look (direction, color,
	/// grade, damage, tires), its motion (tire rotation, shake, jump height) and its effects.
	/// </summary>
	public class PaintCar
	{
		public Car Car;
		public CarData Data;
		public int Dir;
		public int Color = -1;
		public int Grade = -1;
		public bool Damaged;
		public int Tire;
		public int TireRotation;
		public int Shake;
		public int Jump;
		public int[] Shots;
		public int DownForce;
		public int DownForceFrame;
		public bool Transform;
		public bool Lamp;
		public bool BrakeLamp;
		public int Kers;
		public float OldVX;
		public float OldVY;
		public int EffectFrame;

		public PaintCar()
		{
		}

		/// <summary>
		/// A car of the team: its data, color and grade come from the car, and a car waiting for
		/// disposal (state 5) is drawn damaged.
		/// </summary>
		public PaintCar(Car car, int dir, int tireRotation, int shake, int jump)
			: this(car.GetData(), dir, car.color_, car.grade_, car.state_ == 5, car.GetTire(), tireRotation, shake, jump)
		{
			Car = car;
		}

		public PaintCar(CarKit kit, int dir, int tire, int tireRotation, int shake, int jump)
			: this(kit.GetData(), dir, kit.color_, kit.grade_, false, tire, tireRotation, shake, jump)
		{
		}

		public PaintCar(CarData data, int dir, int color = -1, int grade = -1, bool damaged = false, int tire = 0, int tireRotation = 0, int shake = 0, int jump = 0)
		{
			Data = data;
			Dir = dir;
			Color = color;
			Grade = grade;
			Damaged = damaged;
			Tire = tire;
			TireRotation = tireRotation;
			Shake = shake;
			Jump = jump;
		}

		/// <summary>
		/// Idle animation from a loop counter: the tires turn every frame and the body shakes at
		/// half that speed.
		/// </summary>
		public PaintCar SetLoop(int loop)
		{
			TireRotation = loop;
			Shake = loop / 2;
			return this;
		}
	}
}
