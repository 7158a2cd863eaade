/*
 * Holds the player owner's profile (gender, head, career) and a skill gauge that fills with real
 * time. The gauge runs from 0 to 300 and fills completely in 120 hours. Every 100 points is one
 * skill level, capped at 3. Serialize stores the profile plus the gauge state, while the upload
 * form carries only the three profile fields.
 */
using java.io;
using bririlin.unity.util;
using main;

namespace game
{
	public class Owner
	{
		public int gender_;
		public int head_;
		public int career_;

		public const int SKILL_LEVEL_MAX = 3;
		public float skillGauge_;
		public long skillTime_;

		public Owner()
		{}

		public Owner(int gender, int head, int career)
		{
			gender_ = gender;
			head_ = head;
			career_ = career;
		}

		public void NewGame()
		{
			skillGauge_ = 0;
			skillTime_ = AppData.GetTimeMillis();
		}

		public int GetSkillLevel()
		{
			if (skillGauge_ >= GetSkillGaugeMax())
				return Owner.SKILL_LEVEL_MAX;

			// For example, a gauge of 250 is level 2, and 300 hits the cap check above and returns
			// 3.
			return (int)(skillGauge_ / 100);
		}

		public float GetSkillGaugeMax()
		{
			return 300;
		}

		public void UpdateSkillGague()
		{
			long time = 0;
			time = AppData.GetTimeMillis() - this.skillTime_;

			int cache = GetSkillLevel();
			// One gauge point is 432,000,000 / 300 = 1,440,000 ms, which is 24 minutes. For
			// example, 50 minutes elapsed gives 2 points, and skillTime_ advances by 48 minutes,
			// so the remaining 2 minutes carry into the next call.
			int value = (int)(time * GetSkillGaugeMax() / GetSkillGaugeTime());
			if (value > 0)
			{
				this.skillGauge_ = AppData.ClampMax(skillGauge_ + value, GetSkillGaugeMax());
				// A level rise calls SetFukidashi(0, 22) on room object 0, if that object exists.
				if (cache < GetSkillLevel())
				{
					AppData apdat = AppData.GetInstance();
					GameObject obj = apdat.frmGame_.GetRoomObject(0);
					if (obj != null)
					{
						obj.SetFukidashi(0, 22);
					}
				}
				// Time is consumed even when the gauge is already full, so no backlog builds up
				// while capped.
				this.skillTime_ += (long)(value * GetSkillGaugeTime() / GetSkillGaugeMax());
			}
		}

		public long GetSkillGaugeTime()
		{
			return 60 * 60 * 120 * 1000; //120時間
		}

		public data.CareerData GetCareer()
		{
			AppData apdat = AppData.GetInstance();
			return apdat.careerData_[this.career_];
		}

		public void Serialize(OutputStream stream)
		{
			// Gender and career are written as single bytes and head as a short, so larger values
			// do not survive a round trip.
			StreamUtil.WriteByte(stream, (sbyte)this.gender_);
			StreamUtil.WriteShort(stream, (short)this.head_);
			StreamUtil.WriteByte(stream, (sbyte)this.career_);
			StreamUtil.WriteFloat(stream, this.skillGauge_);
			StreamUtil.WriteLong(stream, this.skillTime_);
		}

		public void Deserialize(InputStream stream)
		{
			this.gender_ = StreamUtil.ReadByte(stream);
			this.head_ = StreamUtil.ReadShort(stream);
			this.career_ = StreamUtil.ReadByte(stream);
			this.skillGauge_ = StreamUtil.ReadFloat(stream);
			this.skillTime_ = StreamUtil.ReadLong(stream);
		}

		public void SerializeUpload(OutputStream stream)
		{
			StreamUtil.WriteByte(stream, (sbyte)this.gender_);
			StreamUtil.WriteShort(stream, (short)this.head_);
			StreamUtil.WriteByte(stream, (sbyte)this.career_);
		}

		public void DeserializeUpload(InputStream stream)
		{
			this.gender_ = StreamUtil.ReadByte(stream);
			this.head_ = StreamUtil.ReadShort(stream);
			this.career_ = StreamUtil.ReadByte(stream);
		}
	}
}
