/*
 * Tracks which cars currently meet CheckSpecialLotteryTerm. Update rescans all car data into
 * buffer_ and compares the result with cars_ by count and by reference in order. On a difference
 * it replaces cars_. It returns true, setting new_, only when the new list is non-empty. Serialize
 * stores car ids, which Deserialize turns back into entries through carData_.
 */
using java.io;
using bririlin.unity.util;
using main;

namespace game
{
	public class SpecialLottery : ISerializable
	{
		AppData apdat_;
		/// <summary>
		/// Starts with room for 10 matching cars and grows when more match.
		/// </summary>
		data.CarData[] buffer_ = new data.CarData[10];
		public data.CarData[] cars_;
		public bool new_;
		long lastUpdateTime_;

		public SpecialLottery()
		{
			this.apdat_ = AppData.GetInstance ();
			this.cars_ = new data.CarData[0];
			this.new_ = false;
		}

		public void Deserialize(InputStream stream)
		{
			int num = StreamUtil.ReadInt(stream);
			cars_ = new data.CarData[num];
			for (int n = 0; n < this.cars_.Length; n++)
			{
				int id = StreamUtil.ReadInt(stream);
				// Saved ids are used as indexes into carData_, so they must still be valid there.
				this.cars_[n] = AppData.GetInstance().carData_[id];
			}
			this.new_ = StreamUtil.ReadBoolean(stream);
			this.lastUpdateTime_ = StreamUtil.ReadLong(stream);
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, cars_.Length);
			for (int n = 0; n < this.cars_.Length; n++)
			{
				StreamUtil.WriteInt(stream, this.cars_[n].id_);
			}
			StreamUtil.WriteBoolean(stream, this.new_);
			StreamUtil.WriteLong(stream, this.lastUpdateTime_);
		}

		public bool Update()
		{
			// The timestamp is refreshed on every call, even when nothing changes.
			lastUpdateTime_ = AppData.GetTimeMillis ();
			int num = 0;
			foreach (data.CarData car in this.apdat_.carData_)
			{
				if (car != null && car.CheckSpecialLotteryTerm ())
				{
					if (num == buffer_.Length) {
						System.Array.Resize(ref buffer_, buffer_.Length * 2);
					}
					buffer_[num] = car;
					num++;
				}
			}
			bool flag = false;
			if (num != cars_.Length) {
				flag = true;
			} else {
				// The same cars in a different order also count as a change.
				for (int n = 0; n < num && !flag; n++) {
					if (!object.ReferenceEquals(buffer_[n], cars_[n])) {
						flag = true;
					}
				}
			}
			if (flag) {
				cars_ = new data.CarData[num];
				for (int i = 0; i < num; i++) {
					cars_[i] = buffer_[i];
				}
				if (cars_.Length > 0) {
					new_ = true;
					return true;
				} else {
					// If the list became empty, new_ is cleared and the method returns false.
					new_ = false;
				}
			}
			return false;
		}
	}
}
