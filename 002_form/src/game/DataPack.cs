/*
 * Wraps one game object of any of eighteen kinds in a tagged box holding a type code, a count and
 * optional int and long arrays, so mixed results can be passed and saved through one type. Get<T>
 * checks the type code and returns either the payload or a catalog record derived from it, and the
 * default value when they do not fit. Serialize writes catalog entries by id, and garage cars,
 * store stock and equipped parts by position, writing free-standing objects inline. Loading takes
 * two phases: BeginDeserialize clears a static queue, each Deserialize reads positions and queues
 * its pack, and EndDeserialize resolves the queued packs once the referenced collections exist.
 */
using System;
using bririlin;
using data;
using main;
using java.io;
using java.lang;
using JString = java.lang.JString;
using java.util;
using Vec2 = bririlin.Vec2;
using system.billing.ui;
using bririlin.unity.util;

namespace game
{
	/**
	* レース結果やアイテム獲得結果など、パーツや車など種類の引数にできないものをプールして
	* 別の引数で渡すために使用する。
	*/
	public class DataPack : IName
	{
		/// <summary>
		/// Type codes are written as one signed byte, so they must stay within its range. A
		/// TYPE_NONE pack carries no payload on the stream.
		/// </summary>
		public const int TYPE_NONE = -1;
		public const int TYPE_PARTS_DATA = 0;
		public const int TYPE_PARTS = 1;
		public const int TYPE_CAR_DATA = 2;
		public const int TYPE_CAR = 3;
		public const int TYPE_ITEM_DATA = 4;
		public const int TYPE_CHARA = 5;
		public const int TYPE_INTEGER = 6;
		public const int TYPE_BILLING_ITEM = 7;
		public const int TYPE_HUMAN = 8;
		public const int TYPE_CARKIT = 9;
		public const int TYPE_DRIVE = 10;
		public const int TYPE_TECHNOLOGY = 11;
		public const int TYPE_TRAINING = 12;
		public const int TYPE_SKILL = 13;
		public const int TYPE_BODYSTYLE = 14;
		public const int TYPE_PARTSTYPE = 15;
		public const int TYPE_SPONSOR = 16;
		public const int TYPE_LIMITED_LOT = 17;

		public int type_;
		public object data_;
		public int num_;
		public int[] opt_;//オプションパラメータ
		public long[] optL_;//オプションパラメータlong
		/// <summary>
		/// Marker read back by Deserialize. -1 means the object followed inline, -99 means no
		/// payload, -10 means an equipped part, and any other value is a position resolved later.
		/// </summary>
		private int deserialize_;
		/// <summary>
		/// Garage index and part slot for the -10 case; they are cleared once the pack is resolved.
		/// </summary>
		private int[] deserializeParam_;
		
		public DataPack()
		{
			Init();
		}

		public DataPack(DataPack data)
		{
			Init(data);
		}
	
		public DataPack(PartsData parts)
		{
			Init(parts);
		}
	
		public DataPack(Parts parts)
		{
			Init(parts);
		}

		public DataPack(ItemData item)
		{
			Init(item);
		}
	
		public DataPack(CarData car)
		{
			Init(car);
		}

		public DataPack(Car car)
		{
			Init(car);
		}
	
		public DataPack(Character chara)
		{
			Init(chara);
		}
	
		public DataPack(int value)
		{
			Init(value);
		}
	
		public DataPack(BillingItem item)
		{
			Init(item);
		}
	
		public DataPack(Human h)
		{
			Init(h);
		}

		public DataPack(CarKit h)
		{
		Init(h);
		}

		public DataPack(DriveData drive) {
			Init(drive);
		}
		
		public DataPack(TechnologyData tech) {
			Init(tech);
		}
		
		public DataPack(TrainingData t) {
			Init(t);
		}
		
		public DataPack(SkillData t) {
			Init(t);
		}

		public DataPack(BodyStyleData t) {
			Init(t);
		}
		
		public DataPack(PartsTypeData t) {
			Init(t);
		}

		public DataPack(SponsorData t) {
			Init(t);
		}

		public DataPack(LimitedLotteryData t) {
			Init(t);
		}

		public void Init()
		{
			type_ = TYPE_NONE;
			data_ = null;
			num_ = 0;
		}

		/// <summary>
		/// Shares the payload reference with the source pack; the option arrays go through
		/// Util.ArrayCopy.
		/// </summary>
		public void Init(DataPack data)
		{
			type_ = data.type_;
			data_ = data.data_;
			num_ = data.num_;
			if (data.opt_ != null) opt_ = Util.ArrayCopy(data.opt_);
			if (data.optL_ != null) optL_ = Util.ArrayCopy(data.optL_);
		}
	
		public void Init(PartsData parts)
		{
			type_ = TYPE_PARTS_DATA;
			data_ = parts;
			num_ = 1;
		}
	
		public void Init(Parts parts)
		{
			type_ = TYPE_PARTS;
			data_ = parts;
			num_ = 1;
		}

		public void Init(ItemData item)
		{
			type_ = TYPE_ITEM_DATA;
			data_ = item;
			num_ = 1;
		}
	
		public void Init(CarData car)
		{
			type_ = TYPE_CAR_DATA;
			data_ = car;
			num_ = 1;
		}

		public void Init(Car car)
		{
			type_ = TYPE_CAR;
			data_ = car;
			num_ = 1;
		}
	
		public void Init(Character chara)
		{
			type_ = TYPE_CHARA;
			data_ = chara;
			num_ = 1;
		}
	
		/// <summary>
		/// The integer is boxed into data_, and Get&lt;int&gt; unboxes it.
		/// </summary>
		public void Init(int value)
		{
			type_ = TYPE_INTEGER;
			data_ = value;
			num_ = 1;
		}
	
		public void Init(BillingItem item)
		{
			type_ = TYPE_BILLING_ITEM;
			data_ = item;
			num_ = 1;
		}

		public void Init(Human h)
		{
			type_ = TYPE_HUMAN;
			data_ = h;
			num_ = 1;
		}

		public void Init(CarKit h)
		{
			type_ = TYPE_CARKIT;
			data_ = h;
			num_ = 1;
		}

		public void Init(DriveData drive) {
			type_ = TYPE_DRIVE;
			data_ = drive;
			num_ = 1;
		}
		
		public void Init(TechnologyData tech) {
			type_ = TYPE_TECHNOLOGY;
			data_ = tech;
			num_ = 1;
		}

		public void Init(TrainingData t) {
			type_ = TYPE_TRAINING;
			data_ = t;
			num_ = 1;
		}

		public void Init(SkillData t) {
			type_ = TYPE_SKILL;
			data_ = t;
		}

		public void Init(BodyStyleData t) {
			type_ = TYPE_BODYSTYLE;
			data_ = t;
		}
		
		public void Init(PartsTypeData t) {
			type_ = TYPE_PARTSTYPE;
			data_ = t;
		}

		public void Init(SponsorData t) {
			type_ = TYPE_SPONSOR;
			data_ = t;
		}

		public void Init(LimitedLotteryData t) {
			type_ = TYPE_LIMITED_LOT;
			data_ = t;
		}

		/// <summary>
		/// Returns the payload only when the requested type and the type code agree. Otherwise it
		/// returns default(T), which is null for classes and 0 for int, so asking for int on a
		/// non-integer pack gives 0.
		/// </summary>
		public T Get<T>()
		{
			if (typeof(T) == typeof(Car)) {
				return type_ == TYPE_CAR ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(Parts)) {
				return type_ == TYPE_PARTS ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(Character)) {
				return type_ == TYPE_CHARA ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(ItemData)) {
				return type_ == TYPE_ITEM_DATA ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(int)) {
				return type_ == TYPE_INTEGER ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(BillingItem)) {
				return type_ == TYPE_BILLING_ITEM ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(Human)) {
				return type_ == TYPE_HUMAN ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(CarKit)) {
				return type_ == TYPE_CARKIT ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(DriveData)) {
				return type_ == TYPE_DRIVE ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(TechnologyData)) {
				return type_ == TYPE_TECHNOLOGY ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(TrainingData)) {
				return type_ == TYPE_TRAINING ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(SkillData)) {
				return type_ == TYPE_SKILL ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(SponsorData)) {
				return type_ == TYPE_SPONSOR ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(LimitedLotteryData)) {
				return type_ == TYPE_LIMITED_LOT ? (T)data_ : default(T);
			}
			else if (typeof(T) == typeof(CarData)) {
				// CarData can also be taken from car and kit packs through their GetData; a null
				// payload gives null.
				if (type_ == TYPE_CAR_DATA) {
					return (T)data_;
				} else if (type_ == TYPE_CAR) {
					if (data_ == null) {
						return default(T);
					} else {
						return (T)(object)((Car)data_).GetData();
					}
				} else if (type_ == TYPE_CARKIT) {
					if (data_ == null) {
						return default(T);
					} else {
						return (T)(object)((CarKit)data_).GetData();
					}
				} else {
					return default(T);
				}
			}
			else if (typeof(T) == typeof(PartsData)) {
				if (type_ == TYPE_PARTS_DATA) {
					return (T)data_;
				} else if (type_ == TYPE_PARTS) {
					if (data_ == null) {
						return default(T);
					} else {
						return (T)(object)((Parts)data_).GetData();
					}
				} else {
					return default(T);
				}
			}
			else if (typeof(T) == typeof(BodyStyleData)) {
				// Body style data is reached through the model for car data, car and kit packs.
				if (type_ == TYPE_BODYSTYLE) {
					return (T)data_;
				}
				else if (type_ == TYPE_CAR_DATA) {
					if (data_ == null) {
						return default(T);
					} else {
						return (T)(object)((CarData)data_).GetBodyStyle();
					}
				} else if (type_ == TYPE_CAR) {
					if (data_ == null) {
						return default(T);
					} else {
						return (T)(object)((Car)data_).GetData().GetBodyStyle();
					}
				} else if (type_ == TYPE_CARKIT) {
					if (data_ == null) {
						return default(T);
					} else {
						return (T)(object)((CarKit)data_).GetData().GetBodyStyle();
					}
				} else {
					return default(T);
				}
			}
			else if (typeof(T) == typeof(PartsTypeData)) {
				// Parts type data is reached through the parts data for parts data and parts
				// packs.
				if (type_ == TYPE_PARTSTYPE) {
					return (T)data_;
				}
				else if (type_ == TYPE_PARTS_DATA) {
					if (data_ == null) {
						return default(T);
					} else {
						return (T)(object)((PartsData)data_).GetPartsType();
					}
				} else if (type_ == TYPE_PARTS) {
					if (data_ == null) {
						return default(T);
					} else {
						return (T)(object)((Parts)data_).GetData().GetPartsType();
					}
				} else {
					return default(T);
				}
			}
			else {
				return default(T);
			}
		}

		public DataPack SetOption(int v)
		{
			// Replaces any earlier options instead of adding to them. The pack is returned so the
			// call can be chained, as in new DataPack(car).SetOption(3).
			opt_ = new int[]{v};
			return this;
		}

		public DataPack SetOption(int v1, int v2)
		{
			opt_ = new int[]{v1, v2};
			return this;
		}
	
		public DataPack SetOption(int[] opt)
		{
			// Stores the caller's array itself, so later edits to that array show up in the pack.
			opt_ = opt;
			return this;
		}
	
		public DataPack SetOptionLong(long v)
		{
			optL_ = new long[]{v};
			return this;
		}

		public DataPack SetOptionLong(long v1, long v2)
		{
			optL_ = new long[]{v1, v2};
			return this;
		}
	
		public DataPack SetOptionLong(long[] opt)
		{
			optL_ = opt;
			return this;
		}

		public DataPack SetNum(int v)
		{
			num_ = v;
			return this;
		}

		/// <summary>
		/// Layout: a type byte and the count, then, for non-NONE packs, a length byte (-1 for null)
		/// followed by the ints, the same for the longs, and finally a payload marker or id. With
		/// referStore false, parts and kits are never written as store positions.
		/// </summary>
		public void Serialize(OutputStream os, bool referStore = true) {
			var apdat = AppData.GetInstance();
			StreamUtil.WriteByte( os, (sbyte)type_);
			StreamUtil.WriteInt( os, num_ );
			
			//dataがnullの場合は無駄な領域のシリアライズをスキップする
			if (type_ == TYPE_NONE) {
				return;
			}
			{
				if(opt_ == null) {
					StreamUtil.WriteByte( os, (sbyte)-1 );
				} else {
					// The length goes out as one signed byte, which holds up to 127; -1 marks a
					// null array.
					StreamUtil.WriteByte( os, (sbyte)opt_.Length );
					for (int i = 0; i < opt_.Length; i++) StreamUtil.WriteInt( os, opt_[i] );
				}
			}
			{
				if(optL_ == null) {
					StreamUtil.WriteByte( os, (sbyte)-1 );
				} else {
					StreamUtil.WriteByte( os, (sbyte)optL_.Length );
					for (int i = 0; i < optL_.Length; i++) StreamUtil.WriteLong( os, optL_[i] );
				}
			}
			
			if (data_ == null) {
				// -99 marks a missing payload, and Deserialize stops right after reading it.
				StreamUtil.WriteInt( os, -99 );
				return;
			}
			if (type_ == TYPE_PARTS) {
				var store = Store.GetInstance();
				// A part that is in store stock is written as its stock index.
				var stockIdx = referStore ? store.Search(data_) : -1;
				if (stockIdx != -1) {
					StreamUtil.WriteInt( os, stockIdx );
				} else {
					//車に装備しているパーツであるのか調べる
					for (int i = 0; stockIdx == -1 && i < apdat.garage_.Count; i++) {
						var car = apdat.garage_[i];
						if (car == null) continue;
						for (int j = 0; j < car.parts_.Length; j++) {
							if (car.parts_[j] == data_) {
								stockIdx = -10;
								StreamUtil.WriteInt( os, stockIdx );
								StreamUtil.WriteInt(os, i);
								StreamUtil.WriteInt(os, j);
								break;
							}
						}
					}
					// A part found in neither place is written as -1 followed by its full data.
					if (stockIdx == -1) {
						StreamUtil.WriteInt( os, stockIdx );
						((Parts)data_).Serialize(os);
					}
				}
			}
			if (type_ == TYPE_ITEM_DATA) {
				StreamUtil.WriteInt( os, ((ItemData)data_).id_ );
			}
			if (type_ == TYPE_CAR) {
				// A car is written by its garage index. A car outside the garage is written as -1
				// followed by its full data.
				var idx = -1;
				for (int i = 0; i < apdat.garage_.Count; i++) {
					if (apdat.garage_[i] == data_) {
						idx = i;
						break;
					}
				}
				StreamUtil.WriteInt( os, idx );
				if (idx == -1) {
					((Car)data_).Serialize(os);
				}
			}
			if (type_ == TYPE_CARKIT) {
				var store = Store.GetInstance();
				// Kits follow the same rule as parts, but only the store is searched.
				var stockIdx = referStore ? store.Search(Get<CarKit>()) : -1;
				if (stockIdx != -1) {
					StreamUtil.WriteInt( os, stockIdx );
				} else {
					StreamUtil.WriteInt( os, -1 );
					((CarKit)data_).Serialize(os);
				}
			}
			if (type_ == TYPE_CHARA) {
				StreamUtil.WriteInt( os, ((Character)data_).id_ );
			}
			if (type_ == TYPE_PARTS_DATA) {
				StreamUtil.WriteInt( os, ((PartsData)data_).id_);
			}
			if (type_ == TYPE_CAR_DATA) {
				StreamUtil.WriteInt( os, ((CarData)data_).id_ );
			}
			if (type_ == TYPE_INTEGER) {
				StreamUtil.WriteInt( os, (int)data_ );
			}
			if (type_ == TYPE_HUMAN) {
				// Humans are written by their position in allHumans_.
				StreamUtil.WriteInt( os, apdat.allHumans_.IndexOf(data_));
			}
			if (type_ == TYPE_DRIVE) {
				StreamUtil.WriteInt( os, ((DriveData)data_).id_ );
			}
			if (type_ == TYPE_TECHNOLOGY) {
				StreamUtil.WriteInt( os, ((TechnologyData)data_).id_ );
			}
			if (type_ == TYPE_TRAINING) {
				StreamUtil.WriteInt( os, ((TrainingData)data_).id_ );
			}
			if (type_ == TYPE_SKILL) {
				StreamUtil.WriteInt( os, ((SkillData)data_).id_ );
			}
			if (type_ == TYPE_BODYSTYLE) {
				StreamUtil.WriteInt( os, ((BodyStyleData)data_).id_ );
			}
			if (type_ == TYPE_PARTSTYPE) {
				StreamUtil.WriteInt( os, ((PartsTypeData)data_).id_ );
			}
			if (type_ == TYPE_SPONSOR) {
				StreamUtil.WriteInt( os, ((SponsorData)data_).id_ );
			}
			if (type_ == TYPE_LIMITED_LOT) {
				StreamUtil.WriteInt( os, ((LimitedLotteryData)data_).id_ );
			}
		}

		public void Deserialize(InputStream stream) {
			// Reads in the order Serialize wrote. data_ is cleared first, so a pack with no stored
			// payload ends up null.
			type_ = StreamUtil.ReadByte( stream );
			num_ = StreamUtil.ReadInt( stream );
			data_ = null;
			if (type_ == TYPE_NONE) {
				return;
			}
			{
				// A size byte of -1 restores a null array, not an empty one.
				var size = StreamUtil.ReadByte( stream );
				if(size == -1) {
					opt_ = null;
				} else {
					opt_ = new int[size];
					for (int i = 0; i < opt_.Length; i++) opt_[i] = StreamUtil.ReadInt( stream );
				}
			}
			{
				var size = StreamUtil.ReadByte( stream );
				if(size == -1) {
					optL_ = null;
				} else {
					optL_ = new long[size];
					for (int i = 0; i < optL_.Length; i++) optL_[i] = StreamUtil.ReadLong( stream );
				}
			}
			// -99 ends the read. Any value other than -1 refers to data that may not be loaded
			// yet, so the pack is queued for EndDeserialize instead of being resolved now.
			deserialize_ = StreamUtil.ReadInt( stream );
			if (deserialize_ == -99) return;
			if (deserialize_ == -10) {
				//パーツが装備されている車から取得する
				deserializeParam_ = new int[2];
				deserializeParam_[0] = StreamUtil.ReadInt( stream );
				deserializeParam_[1] = StreamUtil.ReadInt( stream );
				dataPackList_.AddElement(this);
				return;
			}
			if (deserialize_ != -1) {
				dataPackList_.AddElement(this);
				return;
			}

			// -1 means the object follows inline; parts, cars and kits are read inline here.
			if (type_ == TYPE_PARTS) {
				var parts = new Parts((TeamData)null);
				parts.Deserialize(stream);
				data_ = parts;
			} 
			if (type_ == TYPE_CAR) {
				var car = new Car();
				car.Deserialize(stream);
				data_ = car;
			}
			if (type_ == TYPE_CARKIT) {
				var kit = new CarKit();
				kit.Deserialize(stream);
				data_ = kit;
			}
		}
		
		/**
		* Deserializeしたときにほかのデータ、参照等が未確定な場合一旦リンクを-1にしたものを保存しておき、
		* このメソッドで正しいリンクを指定する。
		*/
		private void DeserialzieFinal()
		{
			// Resolves the queued position against the AppData tables or the store according to
			// the type code. For integer packs the stored value is the integer itself.
			var apdat = AppData.GetInstance();
			if (type_ == TYPE_PARTS) {
				// Equipped parts use the garage index and slot kept in deserializeParam_, so the
				// garage must already be loaded.
				if (deserialize_ == -10) {
					var car = apdat.garage_[deserializeParam_[0]];
					data_ = car.parts_[deserializeParam_[1]];
				} else {
					data_ = Store.GetInstance().stock_[deserialize_].Get<Parts>();
				}
			}
			if (type_ == TYPE_ITEM_DATA) {
				data_ = apdat.itemData_[deserialize_];
			}
			if (type_ == TYPE_CAR) {
				data_ = apdat.garage_[deserialize_];
			}
			if (type_ == TYPE_CHARA) {
				data_ = apdat.characters_[deserialize_];
			}
			if (type_ == TYPE_PARTS_DATA) {
				data_ = apdat.partsData_[deserialize_];
			}
			if (type_ == TYPE_CAR_DATA) {
				data_ = apdat.carData_[deserialize_];
			}
			if (type_ == TYPE_INTEGER) {
				data_ = deserialize_;
			}
			if (type_ == TYPE_HUMAN) {
				data_ = apdat.allHumans_.ElementAt(deserialize_);
			}
			if (type_ == TYPE_CARKIT) {
				// Kits and stocked parts are taken from the store's lists, so those lists must be
				// filled before EndDeserialize runs.
				data_ = Store.GetInstance().kits_[deserialize_].Get<CarKit>();
			}
			if (type_ == TYPE_DRIVE) {
				data_ = apdat.driveData_[deserialize_];
			}
			if (type_ == TYPE_TECHNOLOGY) {
				data_ = apdat.technologyData_[deserialize_];
			}
			if (type_ == TYPE_TRAINING) {
				data_ = apdat.trainingData_[deserialize_];
			}
			if (type_ == TYPE_SKILL) {
				data_ = apdat.skillData_[deserialize_];
			}
			if (type_ == TYPE_BODYSTYLE) {
				data_ = apdat.bodyStyleData_[deserialize_];
			}
			if (type_ == TYPE_PARTSTYPE) {
				data_ = apdat.partsTypeData_[deserialize_];
			}
			if (type_ == TYPE_SPONSOR) {
				data_ = apdat.sponsorData_[deserialize_];
			}
			if (type_ == TYPE_LIMITED_LOT) {
				data_ = apdat.limitedLotData_[deserialize_];
			}
			
			// Resetting the marker and the parameters marks the pack as resolved.
			deserialize_ = -1;
			deserializeParam_ = null;
		}

		public static void BeginDeserialize()
		{
			// Must be called before a batch of Deserialize calls, so that packs queued by an
			// earlier load are not resolved again.
			dataPackList_.RemoveAllElements();
		}

		public static void EndDeserialize()
		{
			// Resolves every queued pack in queue order and then empties the queue. It has to run
			// after every referenced collection is loaded.
			for (int i = 0; i < dataPackList_.Size(); ++i) {
				var pack = (DataPack)dataPackList_.ElementAt(i);
				pack.DeserialzieFinal();
			}
			dataPackList_.RemoveAllElements();
		}

		/// <summary>
		/// Human packs use the character's name, then the car's name. They fall through to
		/// string.Empty, as NONE, billing item and other unhandled types do.
		/// </summary>
		public string GetName() {
			if (type_ == TYPE_PARTS) {
				return Get<Parts>().GetName();
			}
			else if (type_ == TYPE_ITEM_DATA) {
				return Get<ItemData>().name_;
			}
			else if (type_ == TYPE_CAR) {
				return Get<Car>().name_;
			}
			else if (type_ == TYPE_CHARA) {
				return Get<Character>().name_;
			}
			else if (type_ == TYPE_PARTS_DATA) {
				return Get<PartsData>().name_;
			}
			else if (type_ == TYPE_CAR_DATA) {
				return Get<CarData>().GetName(0);
			}
			else if (type_ == TYPE_INTEGER) {
				return JString.ValueOf(Get<int>());
			}
			else if (type_ == TYPE_CARKIT) {
				return Get<CarKit>().GetName();
			}
			else if (type_ == TYPE_DRIVE) {
				return Get<DriveData>().name_;
			}
			else if (type_ == TYPE_TECHNOLOGY) {
				return Get<TechnologyData>().name_;
			}
			else if (type_ == TYPE_TRAINING) {
				return Get<TrainingData>().name_;
			}
			else if (type_ == TYPE_SKILL) {
				return Get<SkillData>().name_;
			}
			else if (type_ == TYPE_BODYSTYLE) {
				return Get<BodyStyleData>().name_;
			}
			else if (type_ == TYPE_PARTSTYPE) {
				return Get<PartsTypeData>().name_;
			}
			else if (type_ == TYPE_SPONSOR) {
				return Get<SponsorData>().name_;
			}
			else if (type_ == TYPE_LIMITED_LOT) {
				return Get<LimitedLotteryData>().name_;
			}
			else if (type_ == TYPE_HUMAN) {
				var h = Get<Human>();
				if (h.GetCharacter() != null) return h.GetCharacter().name_;
				if (h.car_ != null) return h.car_.name_;
			}
			return string.Empty;
		}

		public int GetNameWidth()
		{
			if (type_ == TYPE_PARTS) {
				// Only parts packs report a name width, 72; every other type reports 0.
				return 72;
			}
			return 0;
		}
	
		/// <summary>
		/// Two packs count as equal when they are the same object or hold the same payload
		/// reference; type, count and options are ignored. Because == on object compares
		/// references, two integer packs with the same value match only when they hold the same
		/// box.
		/// </summary>
		public static bool Equals(DataPack data1, DataPack data2)
		{
			if (data1 == data2) return true;
			if (data1 == null || data2 == null) return false;
			if (data1.data_ == data2.data_) return true;
			return false;
		}
	
		/// <summary>
		/// Static queue of packs waiting to be resolved. It is shared by every load, so two loads
		/// must not overlap.
		/// </summary>
		internal static Vector dataPackList_ = new Vector();
	}
}
