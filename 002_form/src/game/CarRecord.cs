/*
 * Records a car's model id, name, color, grade, time, driver and timestamp for an entry. These
 * fields are written and read as a fixed-order binary record, and the model id is turned back into
 * catalog data through AppData.
 */
using java.lang;
using java.util;
using data;
using bririlin.unity.util;
using java.io;
using main;
using Random = System.Random;

namespace game
{
	public class CarRecord : ISerializable
	{

		public enum Type
		{
			Entry,
		}
	
		static AppData apdat_;

		public Type type_;
		public int carId_;
		public string name_;
		public int color_;
		public int grade_;
		public int time_;
		/// <summary>
		/// -1 means no driver; the constructor stores -1 when no driver is passed.
		/// </summary>
		public int driver_ = -1;
		public long date_;

		public CarRecord()
		{
			if (apdat_ == null) apdat_ = AppData.GetInstance();
		}

		public CarRecord(Type type, Car car, Character driver = null)
		{
			if (apdat_ == null) apdat_ = AppData.GetInstance();
			type_ = type;
			// Stores the car's base_ value, which GetData later uses as an index into the catalog.
			carId_ = car.base_;
			name_ = car.name_;
			color_ = car.color_;
			grade_ = car.grade_;
			driver_ = driver == null ? -1 : driver.id_;
			date_ = AppData.GetTimeMillis();
		}

		/// <summary>
		/// Must match Deserialize field for field; the record type is stored as its integer value.
		/// </summary>
		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt( stream, (int)type_);
			StreamUtil.WriteInt( stream, carId_);
			StreamUtil.WriteString( stream, name_);
			StreamUtil.WriteInt( stream, color_);
			StreamUtil.WriteInt( stream, grade_);
			StreamUtil.WriteInt( stream, driver_);
			StreamUtil.WriteInt( stream, time_);
			StreamUtil.WriteLong( stream, date_);
		}

		public void Deserialize(InputStream stream) {
			var apdat = AppData.GetInstance();
			type_ = (Type)StreamUtil.ReadInt( stream );
			carId_ = StreamUtil.ReadInt( stream );
			name_ = StreamUtil.ReadString( stream );
			color_ = StreamUtil.ReadInt( stream );
			grade_ = StreamUtil.ReadInt( stream );
			driver_ = StreamUtil.ReadInt( stream );
			time_ = StreamUtil.ReadInt( stream );
			date_ = StreamUtil.ReadLong( stream );
		}

		public CarData GetData()
		{
			// Indexes the catalog with carId_, so the stored id must lie within carData_.
			return apdat_.carData_[carId_];
		}
	}
}
