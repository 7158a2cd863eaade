/*
 * Represents one owned part instance that points at a PartsData model through modelId_. It adds
 * its own grade, level, experience, feature, lock flag and 27 bonus values. Most getters look up
 * the model through the shared AppData and pass this part's grade or level to it. The performance
 * getters then add the skill bonus percentage when the part has no team or team id 0. Level and
 * grade rises on an equipped car also raise that car's durability by the spec gained. Serialize
 * and Deserialize handle the save layout, which depends on the version value in save_.ints[13].
 */
using System;
using java.io;
using main;
using bririlin.unity.util;

namespace game
{
	public class Parts
	{
		/// <summary>
		/// Filled by the first constructor call or by GetPerformanceText. The copy constructor does
		/// not set it, and GetData and the other lookups depend on it being set.
		/// </summary>
		static AppData apdat_;
		public int modelId_;
		public int grade_;
		public int[] bonusSpeck_;
		public const int LEVEL_HIGH = 30;
		public int level_;
		public int exp_;
		public bool read_;
		public bool new_;
		public int feature_;
		public data.TeamData team_;
		public bool lock_;

		public Parts(data.TeamData team = null)
		{
			if (Parts.apdat_ == null)
			{
				Parts.apdat_ = AppData.GetInstance();
			}
			this.team_ = team;
			// Holds 27 bonus slots; Deserialize and DeserializeUpload recreate the array at this
			// same size.
			this.bonusSpeck_ = new int[27];
			this.feature_ = -1;
		}

		public Parts(data.PartsData model, data.TeamData team = null) : this(team)
		{
			this.Init(model);
		}

		/// <summary>
		/// read_, new_ and lock_ are not taken from the source and stay false.
		/// </summary>
		public Parts(Parts parts)
		{
			this.team_ = parts.team_;
			this.modelId_ = parts.modelId_;
			this.grade_ = parts.grade_;
			this.level_ = parts.level_;
			this.exp_ = parts.exp_;
			this.bonusSpeck_ = Util.ArrayCopy(parts.bonusSpeck_);
			this.feature_ = parts.feature_;
		}

		/// <summary>
		/// Resets progress to grade 0 and level 1 with no feature, leaving team_ and lock_
		/// untouched. It returns this so calls can be chained.
		/// </summary>
		public Parts Init(data.PartsData model)
		{
			this.modelId_ = model.id_;
			this.grade_ = 0;
			this.level_ = 1; //1スタートに統一
			this.exp_ = 0;
			this.read_ = false;
			this.new_ = false;
			this.feature_ = -1;
			Util.ArrayInit(this.bonusSpeck_, 0);
			return this;
		}

		public data.PartsData GetData()
		{
			return Parts.apdat_.partsData_[this.modelId_];
		}

		public data.PartsTypeData GetPartsType()
		{
			return Parts.apdat_.partsTypeData_[GetData().type_];
		}

		public string GetName()
		{
			return GetData().GetName(grade_, feature_);
		}

		/// <summary>
		/// The field order here must match Deserialize exactly.
		/// </summary>
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, this.modelId_);
			StreamUtil.WriteByte(os, (sbyte)this.grade_);
			StreamUtil.WriteInt(os, this.level_);
			StreamUtil.WriteInt(os, this.exp_);
			StreamUtil.WriteBoolean(os, this.read_);
			StreamUtil.WriteBoolean(os, this.new_);
			StreamUtil.WriteInt(os, this.feature_);
			StreamUtil.WriteBoolean(os, this.lock_);
			for (int n = 0; n < this.bonusSpeck_.Length; n++)
			{
				StreamUtil.WriteInt(os, this.bonusSpeck_[n]);
			}
		}

		public void Deserialize(InputStream stream)
		{
			this.modelId_ = StreamUtil.ReadInt(stream);
			this.grade_ = StreamUtil.ReadByte(stream);
			this.level_ = StreamUtil.ReadInt(stream);
			this.exp_ = StreamUtil.ReadInt(stream);
			this.read_ = StreamUtil.ReadBoolean(stream);
			this.new_ = StreamUtil.ReadBoolean(stream);
			this.feature_ = StreamUtil.ReadInt(stream);
			// The layout depends on save_.ints[13], so it must already hold the version of the
			// data being read. Below 10 there is no lock flag. Below 9 only 24 bonus ints were
			// stored, and slots 24 to 26 stay 0.
			if (Parts.apdat_.save_.ints[13] >= 10)
			{
				this.lock_ = StreamUtil.ReadBoolean(stream);
			}
			this.bonusSpeck_ = new int[27];
			if (Parts.apdat_.save_.ints[13] >= 9)
			{
				for (int n = 0; n < this.bonusSpeck_.Length; n++)
				{
					this.bonusSpeck_[n] = StreamUtil.ReadInt(stream);
				}
			}
			else
			{
				for (int n = 0; n < 24; n++)
				{
					this.bonusSpeck_[n] = StreamUtil.ReadInt(stream);
				}
			}
		}

		/// <summary>
		/// Level and feature are packed as single bytes here, unlike the ints used in Serialize.
		/// </summary>
		public void SerializeUpload(OutputStream os)
		{
			StreamUtil.WriteInt(os, this.modelId_);
			StreamUtil.WriteByte(os, (sbyte)this.grade_);
			StreamUtil.WriteByte(os, (sbyte)this.level_);
			StreamUtil.WriteByte(os, (sbyte)this.feature_);
			for (int n = 0; n < this.bonusSpeck_.Length; n++)
			{
				StreamUtil.WriteInt(os, this.bonusSpeck_[n]);
			}
		}

		public void DeserializeUpload(InputStream stream)
		{
			int id = StreamUtil.ReadInt(stream);
			int grade = StreamUtil.ReadByte(stream);
			int level = StreamUtil.ReadByte(stream);
			int feature = StreamUtil.ReadByte(stream);
			// Init runs first and resets every field; the uploaded grade, level and feature are
			// applied after it.
			this.Init(Parts.apdat_.partsData_[id]);
			this.SetGrade(grade);
			this.level_ = level;
			this.feature_ = feature;
			this.bonusSpeck_ = new int[27];
			for (int n = 0; n < this.bonusSpeck_.Length; n++)
			{
				this.bonusSpeck_[n] = StreamUtil.ReadInt(stream);
			}
		}

		public int GetImage()
		{
			data.PartsData model = GetData();
			return model.image_;
		}

		/// <summary>
		/// The skill bonus uses integer math. For example, n 250 with skill value 12 gives 250 +
		/// 3000 / 100 = 280. This overload also requires PERPARAMS column 6 to be 0, which the
		/// level/grade overload below does not check.
		/// </summary>
		public int GetPerformance(int perId)
		{
			data.PartsData model = GetData();
			int n = model.GetPerformance(perId, this.level_, this.grade_);
			if (this.team_ == null || this.team_.id_ == 0)
			{
				if (data.PartsData.PERPARAMS[(int)perId][5] == 1 && data.PartsData.PERPARAMS[(int)perId][6] == 0)
				{
					n += n * AppData.GetInstance().GetSkillValue(model) / 100;
				}
			}
			return n;
		}

		public int GetPerformance(int perId, int level, int grade)
		{
			data.PartsData model = GetData();
			int n = model.GetPerformance(perId, level, grade);
			if (this.team_ == null || this.team_.id_ == 0)
			{
				if (data.PartsData.PERPARAMS[(int)perId][5] == 1)
				{
					n += n * AppData.GetInstance().GetSkillValue(model) / 100;
				}
			}
			return n;
		}

		/// <summary>
		/// For teamed parts, value stays 0, so the loop leaves every entry unchanged.
		/// </summary>
		public int[] GetPerformances(int[] dst = null)
		{
			data.PartsData model = GetData();
			int[] ret = model.GetPerformances(this.level_, this.grade_, dst);
			int value = 0;
			if (this.team_ == null || this.team_.id_ == 0)
			{
				value = AppData.GetInstance().GetSkillValue(model);
			}
			for (int n = 0; n < ret.Length; n++)
			{
				if (data.PartsData.PERPARAMS[n][5] == 1)
				{
					ret[n] += ret[n] * value / 100;
				}
			}
			return ret;
		}

		public int[] GetPerformances(int level, int grade, int[] dst = null)
		{
			data.PartsData model = this.GetData();
			int[] ret = model.GetPerformances(level, grade, null);
			int value = 0;
			if (this.team_ == null || this.team_.id_ == 0)
			{
				value = AppData.GetInstance().GetSkillValue(model);
			}
			for (int n = 0; n < ret.Length; n++)
			{
				if (data.PartsData.PERPARAMS[n][5] == 1)
				{
					ret[n] += ret[n] * value / 100;
				}
			}

			return ret;
		}

		public string GetPerformanceText(int perId)
		{
			data.PartsData model = GetData();
			return GetPerformanceText(perId, GetPerformance(perId));
		}

		public static string GetPerformanceText(int perId, int value)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			// A column-7 flag of 1 means a percentage. For example, 15 becomes "+15%" and -5
			// becomes "-5%"; otherwise the bare number is returned.
			if (data.PartsData.GetPerformanceParam(perId, 7) == 1)
			{
				return (value >= 0 ? "+" : string.Empty) + value + "%";
			}
			else
			{
				return "" + value;
			}
		}

		public int GetWeight()
		{
			data.PartsData model = GetData();
			int n = model.GetWeight(grade_);
			// Integer division drops the last two digits, so 1234 becomes 1200.
			return n / 100 * 100; //小数点を消す
		}

		public bool Check(int bit)
		{
			data.PartsData model = GetData();
			return model.Check(bit);
		}

		public string GetExplain()
		{
			data.PartsData model = this.GetData();
			return model.explain_;
		}

		/// <summary>
		/// The search matches by reference, so it finds the car that holds this exact instance,
		/// skipping empty garage slots. It returns null if the part is not equipped.
		/// </summary>
		public Car GetEquipCar()
		{
			for (int n = 0; n < Parts.apdat_.garage_.Count; n++)
			{
				if (Parts.apdat_.garage_[n] == null)
					continue;
				for (int i = 0; i < Parts.apdat_.garage_[n].parts_.Length; i++)
				{
					if (object.ReferenceEquals(Parts.apdat_.garage_[n].parts_[i], this))
					{
						return Parts.apdat_.garage_[n];
					}
				}
			}
			return null;
		}

		public void SetRandomGrade(int bonus = 0)
		{}

		public void SetGrade(int grade)
		{
			grade_ = grade;
		}

		/// <summary>
		/// On an equipped car whose state_ is not 5, durability grows by the spec increase and is
		/// capped at the new spec. For example, spec 800 to 850 with durability 780 gives 830.
		/// </summary>
		public void GradeUp()
		{
			Car car = this.GetEquipCar();
			if (car != null && car.state_ != 5)
			{
				int speck = car.GetSpeck(0, true, true);

				grade_++;
				int speck2 = car.GetSpeck(0, true, true);
				int n = speck2 - speck;
				if (n > 0)
				{
					car.durability_ = AppData.ClampMax(car.durability_ + n, speck2);
				}
			}
			else
			{
				this.grade_++;
			}
		}

		public void SetRandomFeature()
		{
			this.feature_ = -1;
			// When Util.Random(10) yields 0, a feature index is picked from the features' ratio_
			// values through Util.RandomChoice; otherwise the feature stays -1.
			if (Util.Random(10) == 0)
			{
				int[] ratios = new int[Parts.apdat_.partsFeatureData_.Length];
				for (int n = 0; n < ratios.Length; n++)
				{
					ratios[n] = Parts.apdat_.partsFeatureData_[n].ratio_;
				}
				this.feature_ = Util.RandomChoice(ratios);
			}
		}

		public long GetBasePrice()
		{
			return GetData().GetPrice(this.level_, this.grade_);
		}

		public long GetPurchasePrice()
		{
			// The price is a fifth of the base, rounded down to tens, then bounded by 50 through
			// ClampMin and by the base price through ClampMax. For example, 1234 becomes 246, then
			// 240.
			long n = this.GetBasePrice() / 5 / 10 * 10;
			n = AppData.ClampMin(n, 50);
			n = AppData.ClampMax(n, this.GetBasePrice());
			return n;
		}

		public int GetNextExp()
		{
			return GetNextExp(this.level_);
		}

		public int GetNextExp(int level)
		{
			if (level >= GetLevelMax())
				return -1;

			data.PartsData model = this.GetData();
			return model.GetNextExp(level);
		}

		/// <summary>
		/// Simulates gaining experience without changing the part. It returns levels gained and the
		/// experience left within the final level. For example, level 1 with exp 30, needing 100
		/// then 150, gaining 200: 70 reaches level 2, and 130 &lt; 150 remains, giving {1, 130}. At
		/// the level cap the leftover is discarded.
		/// </summary>
		public int[] GetLevelUpInfo(int exp)
		{
			int[] ret = new int[2];
			int level = this.level_;
			int exp2 = this.exp_;
			while (exp > 0)
			{
				int next = this.GetNextExp(level);
				if (next == -1)
					break;
				if (exp2 + exp < next)
				{
					exp2 += exp;
					exp = 0;
				}
				else
				{
					exp -= next - exp2;
					exp2 = 0;
					level++;
				}
			}
			
			ret[0] = level - this.level_;
			ret[1] = exp2;

			return ret;
		}

		public void LevelUp()
		{
			Car car = this.GetEquipCar();
			if (car != null && car.state_ != 5)
			{
				int speck = car.GetSpeck(0, true, true);

				level_++;
				int speck2 = car.GetSpeck(0, true, true);
				int value = speck2 - speck;
				if (value > 0)
				{
					car.durability_ = AppData.ClampMax(car.durability_ + value, speck2);
				}
			}
			else
			{
				this.level_++;
			}

			// The level-high update runs whether or not the part is equipped.
			Parts.apdat_.UpdateLevelHigh();
		}

		public int GetBonusSpeckMax(int speckId)
		{
			return 0;
		}

		//レベルの概念があるかどうか
		public bool HasLevel()
		{
			// A parts type with id 10 has no level concept.
			return !(GetPartsType().id_ == 10);
		}

		//合成可能かどうか
		public bool IsCompose()
		{
			return GetData().GetPartsType().Check(32L)
				&& Parts.apdat_.Check(16777216);
		}

		//装備出来るかどうか
		public bool IsEquip()
		{
			return true;
		}

		public long GetPrice()
		{
			long n = this.GetBasePrice();
			// Subtracts the Discount skill percentage, rounds down to tens, and keeps the result
			// at least 1. For example, 1234 with 10 gives 1234 - 123 = 1111, then 1110.
			n = AppData.ClampMin((n - n * Parts.apdat_.GetSkillValue(data.SkillData.Script.Discount) / 100) / 10 * 10, 1);
			return n;
		}

		// Equip類独自のパラメーター
		public int GetMedal()
		{
			return 0;
		}

		public int GetPoint()
		{
			return 0;
		}

		public int GetRank()
		{
			data.PartsData model = this.GetData();
			return model.GetRank(grade_);
		}

		public int GetComposeExp()
		{
			data.PartsData model = this.GetData();
			return model.GetComposeExp(grade_);
		}

		public int GetLevelMax()
		{
			return this.GetPartsType().levelLimit_;
		}

		//進化できるかどうか
		public bool CheckEvolutionParts(Parts parts)
		{
			// A candidate is a different instance with the same model object and the same grade,
			// not locked, and not already registered through CheckWorkEvolution.
			if (!ReferenceEquals(this, parts)
				&& ReferenceEquals(this.GetData(), parts.GetData())
				&& this.grade_ == parts.grade_
				&& (!parts.lock_)
				)
			{
				//合成かごに入っているものは除外
				if (Parts.apdat_.CheckWorkEvolution(parts))
					return false;
				
				return true;
			}
			return false;
		}

		/// <summary>
		/// Candidates come from store stock packs of type_ 1 and from parts fitted to any car. Car
		/// parts are wrapped in new DataPack objects.
		/// </summary>
		public System.Collections.Generic.List<DataPack> GetEvolutionParts()
		{
			Store store = Store.GetInstance();
			System.Collections.Generic.List<DataPack> list = new System.Collections.Generic.List<DataPack>();
			foreach (DataPack pack in store.stock_)
			{
				if (pack.type_ == 1 && this.CheckEvolutionParts(pack.Get<Parts>()))
				{
					list.Add(pack);
				}
			}

			foreach (Car car in Parts.apdat_.GetCars())
				foreach (Parts parts in car.parts_)
					if (parts != null && this.CheckEvolutionParts(parts))
						list.Add(new DataPack(parts));
			return list;
		}

		public int GetGradeLimit()
		{
			return this.GetPartsType().gradeLimit_;
		}

		public int GetGear()
		{
			data.PartsData model = this.GetData();
			return model.GetGear(grade_);
		}

		public int GetEvolutionCost()
		{
			data.PartsData model = this.GetData();
			return model.GetEvolutionCost(grade_);
		}

		public long GetEvolutionTime()
		{
			data.PartsData model = this.GetData();
			return model.GetEvolutionTime(grade_);
		}

		public int GetRare()
		{
			return this.GetData().rare_;
		}

		/// <summary>
		/// Passing -1 means this part's current level.
		/// </summary>
		public int GetFuelCost(int level = -1)
		{
			if (level == -1)
				level = this.level_;
			int n = this.GetData().GetFuelCost(level);
			return n;
		}

		public string GetLockName()
		{
			if (lock_)
				return "<pic=key>" + GetName();
			return GetName();
		}
	}
}
