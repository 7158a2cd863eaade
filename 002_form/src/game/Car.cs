/*
 * Represents one car in the game: its saved stats, equipped parts and progress, and the rules that
 * turn these into effective performance, prices, repair costs and level or grade changes. Most
 * queries look up base data in the shared AppData instance through base_. GetSpeck is the central
 * calculation: it layers body bonuses, drive bonus, team adjustments and part effects onto the
 * stored speck_ array. Serialize and Deserialize must match field for field, and so must
 * SerializeUpload and DeserializeUpload, because the streams carry no field tags. Equipping goes
 * through the Store singleton, and BeginEquip and EndEquip bracket a session that remembers
 * durability per maximum.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using java.io;

using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.graph;
using data;
using main;

namespace game
{
	public class Car
	{
		public const int STATE_NORMAL = 0;
		public const int STATE_DEVELOP = 1;
		public const int STATE_PARTS = 2;
		public const int STATE_TEST = 3;
		public const int STATE_ANALYSIS = 4;
		public const int STATE_DESTROY = 5;
		public const int STATE_EVOLUTION = 6;
		public const int STATE_SAMPLE = 7;
		public const int STATE_ONLINE = 8;

		/////////////////////// データ保存用
		public int id_; //basedata上での固有ID
		public string name_;
		public int base_;
		public int drive_; //駆動方式
		/// <summary>
		/// state_ holds one of the STATE_ constants below; IsDevelop treats both STATE_DEVELOP and
		/// STATE_TEST as under development.
		/// </summary>
		public int state_; //0:通常 1:開発中 2:ﾊﾟｰﾂ作製中 3:実験中 4:解析中 5:廃棄待ち 6:進化中
		/// <summary>
		/// Holds PARTS_DATA_MAX slots; a null entry is an empty slot, and every loop over it skips
		/// nulls.
		/// </summary>
		public Parts[] parts_;
		/// <summary>
		/// Holds raw per-stat values indexed by stat id; GetSpeck adds every bonus on top of this
		/// array rather than storing the bonuses in it.
		/// </summary>
		public int[] speck_; //性能値
		public int durability_; //耐久値
		/// <summary>
		/// Stores the fractional repair progress; Repair moves only the whole-number part into
		/// durability_ and keeps the remainder here.
		/// </summary>
		public float repair_; //修理の進行度(int 整数ではない)
		public int developTime_;
		public int analyzeData_;
		public int color_;
		public int level_, exp_;
		public int grade_;
		public int team_;
		public bool isLots_; //量産武器かどうか
		public int nitro_;
		public int kers_;
		/// <summary>
		/// Serialize writes this array, and Deserialize reads it back as 28 values, only while
		/// IsDevelop() is true.
		/// </summary>
		public int[] devExSpeck_; //開発中限定で保存される性能値
		public bool sample_; //サンプルカー使用時true
		public bool mob_;
		public CarKit devKit_;
		public bool lock_;
		public EntryData restrictEntry_;

		public const int PARTS_ID = 0;
		public const int PARTS_TUNE = 1;
		public const int PARTS_LEVEL = 2;
		public const int PARTS_RATIO = 3;
		public const int PARTS_COMPLETE = 4;
		public const int PARTS_END = 5;

		/////////////////////// 非永続化データ
		public int tire_;
		public int[] driveBonus_; //ドライブボーナス記録用、永続化するものではない
		private int[] equipCategory_;
		public const int PARTS_DATA_MAX = 12;
		public const int PARTS_MAX = 8; //パーツ装着できる最大数
		public const int NITRO_TANK_MAX = 4; //ニトロタンク装着できる最大数
		public const int NAMECHARAS = 12;

		public const int UPLOAD_CODE = 0;

		/// <summary>
		/// Maps a maximum durability to a remembered current durability; it exists only between
		/// BeginEquip and EndEquip and is null otherwise.
		/// </summary>
		private Dictionary<int, int> durabilityRecords_;

		/// <summary>
		/// Shared by every Car and fetched lazily by the default constructor, Init and
		/// DeserializeUpload; the copying constructors use it without fetching it.
		/// </summary>
		private static AppData apdat_;

		public // ---- 公開メンバ関数 ----

			Car()
		{
			// The instance is fetched once and then reused by all cars, so later constructions
			// skip the lookup.
			if ( apdat_ == null )
			{
				apdat_ = AppData.GetInstance();
			}
			name_ = "car";
			base_ = -1;
			drive_ = 0;
			// Allocates 28 stat slots to match the length that Deserialize reads into devExSpeck_.
			speck_ = new int[28];
			driveBonus_ = new int[28];
			parts_ = new Parts[PARTS_DATA_MAX];
			tire_ = -1;
			team_ = 0;
			devKit_ = null;
			lock_ = false;
		}

		/// <summary>
		/// Copies only the listed fields; id_, state_, exp_, nitro_, kers_, devExSpeck_ and
		/// restrictEntry_ keep their default values.
		/// </summary>
		public Car( Car car )
		{
			name_ = car.name_;
			base_ = car.base_;
			drive_ = car.drive_;
			color_ = car.color_;
			speck_ = Util.ArrayCopy( car.speck_ );
			driveBonus_ = Util.ArrayCopy( car.driveBonus_ );
			team_ = car.team_;
			analyzeData_ = car.analyzeData_;
			durability_ = car.durability_;
			repair_ = car.repair_;
			tire_ = car.tire_;
			grade_ = car.grade_;
			level_ = car.level_;
			isLots_ = car.isLots_;

			devKit_ = car.devKit_;
			lock_ = car.lock_;

			parts_ = new Parts[car.parts_.Length];
			// Array.Copy copies the Parts references, so both cars share the same Parts objects;
			// the array itself is separate.
			Array.Copy( car.parts_, parts_, parts_.Length );
		}

		/// <summary>
		/// Builds a car from a kit: drive_ is set to -1, so GetDrive returns null, and durability_
		/// starts at 100.
		/// </summary>
		public Car( CarKit car )
		{
			name_ = car.name_;
			base_ = car.car_.id_;
			color_ = car.color_;
			drive_ = -1;
			speck_ = new int[28];
			driveBonus_ = new int[28];
			parts_ = new Parts[PARTS_DATA_MAX];
			team_ = 0;
			durability_ = 100;
			grade_ = car.grade_;
			level_ = car.level_;
			devKit_ = car;
			isLots_ = car.isLots_;
			lock_ = car.lock_;
		}

		public Car( int team )
			: this()
		{
			team_ = team;
		}

		public Car( int team, int id, int carBody )
			: this()
		{
			Init( team, id, carBody, 0 );
		}

		public Car( int team, int id, int carBody, int drive )
			: this()
		{
			Init( team, id, carBody, drive );
		}

		/// <summary>
		/// Resets every persisted field to its starting state for the given body, so
		/// DeserializeUpload can call it on a used instance before it overwrites fields from the
		/// stream.
		/// </summary>
		public void Init( int team, int id, int carBody, int drive )
		{
			if ( apdat_ == null )
			{
				apdat_ = AppData.GetInstance();
			}
			CarData data = apdat_.carData_[carBody];
			team_ = team;
			id_ = id;
			name_ = data.name_;
			base_ = data.id_;
			drive_ = drive;

			speck_ = new int[28];
			driveBonus_ = new int[28];
			parts_ = new Parts[PARTS_DATA_MAX];

			analyzeData_ = 0;
			durability_ = 0;
			repair_ = 0;
			tire_ = -1;
			grade_ = 0;
			level_ = 1;
			isLots_ = false;
			devKit_ = null;
			lock_ = false;
			restrictEntry_ = null;

			// Only bodies whose data passes Check(4) take the team colour; team -1, as used by
			// DeserializeUpload, never reads teamData_.
			if ( data.Check( 4 ) && team != -1 )
			{
				color_ = apdat_.teamData_[team].color_;
			}
		}

		public void Serialize( OutputStream stream )
		{
			StreamUtil.WriteInt( stream, id_ );
			StreamUtil.WriteString( stream, name_ );
			StreamUtil.WriteInt( stream, base_ );
			StreamUtil.WriteInt( stream, drive_ );
			StreamUtil.WriteInt( stream, developTime_ );
			StreamUtil.WriteByte( stream, (sbyte)grade_ );
			StreamUtil.WriteInt( stream, level_ );
			StreamUtil.WriteInt( stream, exp_ );

			// The stat count is written as a signed byte, so speck_ must stay under 128 entries
			// for Deserialize to read it back correctly.
			StreamUtil.WriteByte( stream, (sbyte)speck_.Length );
			for ( int i = 0; i < speck_.Length; i++ )
			{
				StreamUtil.WriteInt( stream, speck_[i] );
			}

			// Each slot gets a presence flag, followed by the part only when the slot is filled,
			// so empty slots cost one boolean.
			for ( int i = 0; i < PARTS_DATA_MAX; i++ )
			{
				StreamUtil.WriteBoolean( stream, parts_[i] != null );
				if ( parts_[i] != null )
				{
					parts_[i].Serialize( stream );
				}
			}

			StreamUtil.WriteInt( stream, state_ );
			StreamUtil.WriteInt( stream, analyzeData_ );
			StreamUtil.WriteInt( stream, durability_ );
			StreamUtil.WriteFloat( stream, repair_ );
			StreamUtil.WriteInt( stream, color_ );
			StreamUtil.WriteInt( stream, nitro_ );
			StreamUtil.WriteInt( stream, kers_ );
			StreamUtil.WriteBoolean( stream, isLots_ );
			StreamUtil.WriteBoolean( stream, lock_ );

			// devExSpeck_ is written only while developing; Deserialize decides the same way from
			// the state_ value it has already read.
			if ( IsDevelop() )
			{
				for ( int i = 0; i < devExSpeck_.Length; i++ )
				{
					StreamUtil.WriteInt( stream, devExSpeck_[i] );
				}
			}

			StreamUtil.WriteBoolean( stream, devKit_ != null );
			if ( devKit_ != null )
			{
				devKit_.Serialize( stream );
			}

			StreamUtil.WriteBoolean( stream, restrictEntry_ != null );
			if ( restrictEntry_ != null )
			{
				StreamUtil.WriteInt( stream, restrictEntry_.id_ );
			}
		}

		/// <summary>
		/// Reads exactly what Serialize writes and in the same order; parts_ must already hold
		/// PARTS_DATA_MAX slots, as every constructor here ensures.
		/// </summary>
		public void Deserialize( InputStream stream )
		{
			id_ = StreamUtil.ReadInt( stream );
			name_ = StreamUtil.ReadString( stream );

			base_ = StreamUtil.ReadInt( stream );
			drive_ = StreamUtil.ReadInt( stream );
			developTime_ = StreamUtil.ReadInt( stream );
			grade_ = StreamUtil.ReadByte( stream );
			level_ = StreamUtil.ReadInt( stream );
			exp_ = StreamUtil.ReadInt( stream );
			int specCount = StreamUtil.ReadByte( stream );
			speck_ = new int[specCount];
			for ( int i = 0; i < speck_.Length; i++ )
			{
				speck_[i] = StreamUtil.ReadInt( stream );
			}

			for ( int i = 0; i < PARTS_DATA_MAX; i++ )
			{
				bool isData = StreamUtil.ReadBoolean( stream );

				parts_[i] = null;
				if ( isData )
				{
					parts_[i] = new Parts( (TeamData)null );
					parts_[i].Deserialize( stream );
				}
			}

			state_ = StreamUtil.ReadInt( stream );
			analyzeData_ = StreamUtil.ReadInt( stream );
			durability_ = StreamUtil.ReadInt( stream );
			repair_ = StreamUtil.ReadFloat( stream );
			color_ = StreamUtil.ReadInt( stream );
			nitro_ = StreamUtil.ReadInt( stream );
			kers_ = StreamUtil.ReadInt( stream );
			isLots_ = StreamUtil.ReadBoolean( stream );
			// lock_ is read only when save_.ints[13] is at least 10; otherwise it keeps its
			// current value.
			if ( apdat_.save_.ints[13] >= 10 )
				lock_ = StreamUtil.ReadBoolean( stream );

			// Because this test uses the state_ just read, state_ must be read from the stream
			// before this block.
			if ( IsDevelop() )
			{
				devExSpeck_ = new int[28];
				for ( int i = 0; i < devExSpeck_.Length; i++ )
				{
					devExSpeck_[i] = StreamUtil.ReadInt( stream );
				}
			}

			devKit_ = null;
			if ( StreamUtil.ReadBoolean( stream ) )
			{
				devKit_ = new CarKit();
				devKit_.Deserialize( stream );
			}

			restrictEntry_ = null;
			// The restricted-entry flag is read only when save_.ints[13] is at least 34, and the
			// stored id is resolved back to an EntryData object.
			if ( apdat_.save_.ints[13] >= 34 )
			{
				if ( StreamUtil.ReadBoolean( stream ) )
				{
					int entryId = StreamUtil.ReadInt( stream );
					restrictEntry_ = apdat_.entryData_[entryId];
				}
			}

			// Negative repair progress from the stream is floored at 0 so that Repair starts from
			// a valid remainder.
			if ( repair_ < 0 )
			{
				repair_ = 0;
			}
		}

		/// <summary>
		/// Overwrites stats 1, 2, 3, 18 and 19 with 1000 in the raw array; GetSpeck still adds
		/// bonuses on top of these values.
		/// </summary>
		public void mrnt()
		{
			speck_[1] = 1000;
			speck_[2] = 1000;
			speck_[3] = 1000;
			speck_[18] = 1000;
			speck_[19] = 1000;
		}

		/// <summary>
		/// Computes the effective value of one stat in layers: body bonuses, drive bonus, team save
		/// adjustments, body feature cap, then part flat values, part percentages, grip floor,
		/// feature multipliers and part weight, then team part bonus, and finally a floor at 0.
		/// parts and bonus switch off the part layer and the drive bonus.
		/// </summary>
		public int GetSpeck( int speckId, bool parts = true, bool bonus = true )
		{
			CarData data = GetData();

			if ( sample_ )
			{
				// sample_ cars skip the whole pipeline and return the body's base stat with no
				// drive.
				return data.GetSpeck( speckId, null, false, true );
			}

			// 性能値取得
			int value = speck_[speckId];

			// ｻﾝﾌﾟﾙｶｰは差し替え
			if ( state_ == Car.STATE_SAMPLE )
			{
				// Sample-state cars ignore their stored value and use the body stat for their
				// drive, but still go through the later layers.
				value = data.GetSpeck( speckId, GetDrive(), false, true );
			}

			// 開発中ならそのまま返す
			if ( IsDevelop() )
			{
				// Cars under development return the raw or sample value with no bonuses, part
				// effects or floor, so this result can be negative.
				return value;
			}

			// 素体による差
			if ( state_ != Car.STATE_ONLINE )
			{
				// Online cars skip the level, evolution and tune bonuses and, further down, the
				// feature cap, because their stored values already include them.
				value +=
					data.GetSpeckLevelBonus( speckId, level_ ) +
					data.GetSpeckEvolutionBonus( speckId, grade_ ) +
					data.GetSpeckTuneBonus( speckId );
			}

			// ドライブボーナスの加算
			if ( bonus )
			{
				value += driveBonus_[speckId];
			}

			// チーム変動
			if ( team_ == 0 ) // 自調查隊
			{
				if ( state_ != Car.STATE_SAMPLE )
				{
					// Team 0 adds save slots 67 and 68 directly; for stat 18 it adds slot 69
					// divided by three, rounded up, for example slot value 4 gives (4+2)/3 = 2.
					if ( (int)speckId == 1 )
						value += apdat_.save_.ints[67]; // 最大値変動

					else if ( (int)speckId == 2 )
						value += apdat_.save_.ints[68]; // 加速度変動

					else if ( (int)speckId == 18 )
						value += ( apdat_.save_.ints[69] + 2 ) / 3;
				}
			}

			if ( !mob_ )
			{
				// 素体の上限値と乗算補正
				if ( state_ != Car.STATE_ONLINE )
				{
					value = data.GetFeatureSpeck( speckId, value );
				}

				// パーツの補正値
				if ( parts )
				{
					// The returned array is a shared static buffer; it is used only inside this
					// method before any other call could refill it.
					int[] partsPer = GetPartsPerformance();
					for ( int pNo = 0; pNo < partsPer.Length; pNo++ )
					{
						if ( PartsData.PERPARAMS[pNo][2] == speckId )
						{
							int flag = CarData.SPECKPARAMS[speckId][4];
							// Stats flagged 1024 are replaced outright by a positive part value
							// instead of being summed; entries flagged as percentages (column 7 ==
							// 1) are skipped here.
							if ( BitUtil.Check( flag, 1024 ) && partsPer[pNo] > 0 )
							{
								value = partsPer[pNo];
							}
							else
							{
								if ( PartsData.PERPARAMS[pNo][7] == 1 )
									continue;
								value += partsPer[pNo];
							}
						}
					}
					// Percentage entries are applied in a second pass, after all flat sums, so
					// they scale the total, for example 200 with +10 gives 220.
					for ( int pNo = 0; pNo < partsPer.Length; pNo++ )
					{
						int[] per = PartsData.PERPARAMS[pNo];
						if ( per[2] == speckId && per[7] == 1 )
						{
							value += value * partsPer[pNo] / 100;
						}
					}

					//グリップ0対策
					if ( speckId == 22 ||
						speckId == 23 ||
						speckId == 25 )
					{
						// Values of 0 or below on these three grip stats are raised to 1.
						if ( value <= 0 )
							value = 1;
					}

					// パーツ特性による補正
					if ( speckId == 9 )
					{
						// Each part with feature 0 compounds the percentage again: two parts at
						// 10% turn 100 into 110 and then 121.
						for ( int i = 0; i < parts_.Length; i++ )
						{
							if ( parts_[i] != null && parts_[i].feature_ == 0 )
								value += value * apdat_.partsFeatureData_[0].value_ / 100;
						}
					}
					if ( speckId == 8 )
					{
						for ( int i = 0; i < parts_.Length; i++ )
						{
							if ( parts_[i] != null && parts_[i].feature_ == 1 )
								value += value * apdat_.partsFeatureData_[1].value_ / 100;
						}
					}

					// 重さはパーツの重さを加算
					if ( speckId == 26 )
					{
						// Weight (stat 26) adds each equipped part's own weight after all
						// percentage scaling, so part weight is never scaled.
						for ( int i = 0; i < parts_.Length; i++ )
						{
							if ( parts_[i] != null )
								value += parts_[i].GetWeight();
						}
					}
				}
			}

			// 自調查隊はパーツボーナス処理
			if ( team_ == 0 && state_ != Car.STATE_SAMPLE )
			{
				// Picks the team bonus percentage for the six supported stats; other stats keep 0
				// and get no bonus.
				float bonus_VS = 0.0f;
				if ( (int)speckId == 1 )//最高速
					bonus_VS = apdat_.aubBonusData_[0].GetValue();
				else if ( (int)speckId == 2 )//加速度
					bonus_VS = apdat_.aubBonusData_[1].GetValue();
				else if ( (int)speckId == 3 )
					bonus_VS = apdat_.aubBonusData_[2].GetValue();
				else if ( (int)speckId == 19 )
					bonus_VS = apdat_.aubBonusData_[3].GetValue();
				else if ( (int)speckId == 18 )
					bonus_VS = apdat_.aubBonusData_[4].GetValue();
				else if ( (int)speckId == 17 )
					bonus_VS = apdat_.aubBonusData_[5].GetValue();


				if ( bonus_VS > 0 )
				{
					// A positive bonus always adds at least 1, for example 0.5% of 100 truncates
					// to 0 but adds 1, giving 101.
					value += AppData.ClampMin( (int)( value * bonus_VS / 100 ), 1 );
				}
			}

			return AppData.ClampMin( value, 0 );
		}

		/// <summary>
		/// Routes stats 7 and 6 to their own calculations (fuel cost and nitro tank capacity);
		/// every other id falls through to GetSpeck.
		/// </summary>
		public int GetSpeck2( int speckId, bool parts = true, bool bonus = true )//生産化項目で参照されている性能値個別GET
		{
			if ( speckId == 7 )
			{
				return GetFuelCost( parts );
			}
			else if ( speckId == 6 )
			{
				return GetNitroTankCapacity();
			}
			return GetSpeck( speckId, parts, bonus );
		}

		/// <summary>
		/// Only road types 0, 1 and 3 map to grip stats 22, 23 and 25; any other road type returns
		/// 0.
		/// </summary>
		public int GetGrip( int roadType, bool parts = true, bool bonus = true )
		{
			int grip = 0;
			if ( roadType == 0 ) //グリップ西
			{
				grip = GetSpeck( 22, parts, bonus );
			}
			else if ( roadType == 1 ) //グリップ東
			{
				grip = GetSpeck( 23, parts, bonus );
			}
			else if ( roadType == 3 ) //グリップ南
			{
				grip = GetSpeck( 25, parts, bonus );
			}
			return grip;
		}

		public void ChangeState( int state )
		{
			state_ = state;
		}

		/// <summary>
		/// Sells at a percentage of the effective stat 27 that shrinks as that value grows. For
		/// example, 7500 gives 40%, so 3000, and a STATE_DESTROY car gets a third of that, 1000.
		/// The result is truncated to tens and is never below 100; development cars return 0.
		/// </summary>
		public int GetSalePrice()
		{
			if ( IsDevelop() )
			{
				return 0;
			}

			int price = GetSpeck( 27 );
			int percentage = 10;
			if ( price >= 9000 )
				percentage = 30;

			else if ( price >= 8000 )
				percentage = 35;

			else if ( price >= 7000 )
				percentage = 40;

			else if ( price >= 6000 )
				percentage = 45;

			else if ( price >= 5000 )
				percentage = 50;

			else if ( price >= 4000 )
				percentage = 55;

			else
				percentage = 60;

			price = price * percentage / 100;

			if ( state_ == STATE_DESTROY )
				price /= 3;

			// 下1桁切り捨て
			price = price / 10 * 10;

			return AppData.ClampMin( price, 100 );
		}

		/// <summary>
		/// Finds the index of the group whose car_ is this exact object, by reference; it returns
		/// -1 when no group holds it.
		/// </summary>
		public int GetGroup()
		{
			for ( int i = 0; i < apdat_.groups_.Length; i++ )
			{
				if ( apdat_.groups_[i].car_ == this )
				{
					return i;
				}
			}
			return -1;
		}

		public CarData GetData()
		{
			return apdat_.carData_[base_];
		}

		public SkillData GetFeature()
		{
			return GetData().GetFeature();
		}

		/// <summary>
		/// drive_ == -1 means no drive, which is the case for kit-built cars, so callers must
		/// handle null.
		/// </summary>
		public DriveData GetDrive()
		{
			return drive_ == -1 ? null : apdat_.driveData_[drive_];
		}

		/// <summary>
		/// Does nothing once durability is at the maximum. Otherwise it adds to the fractional
		/// progress and moves only whole points into durability_. For example, durability 50 with
		/// progress 0.4 + 0.8 = 1.2 gives durability 51 and leaves 0.2.
		/// </summary>
		public void Repair( float repair, bool effect = true )
		{
			int specDurability = GetSpeck( 0 );
			if ( durability_ >= specDurability )
				return;

			repair_ += repair;
			int d = (int)repair_;
			if ( d <= 0 )
				return;

			durability_ = AppData.ClampMax( durability_ + d, specDurability );
			repair_ -= d;

			// 修理完了エフェクト表示
			if ( durability_ >= specDurability )
			{
				// When repair completes, the leftover fraction is cleared; the effect is shown at
				// the first human in humans_[1] whose car_ is this car.
				repair_ = 0;
				if ( effect )
				{
					for ( int i = 0; i < apdat_.humans_[1].Size(); i++ )
					{
						Human human = (Human)apdat_.humans_[1].ElementAt( i );
						if ( human.car_ == this )
						{
							apdat_.AddEffectRepair( (int)human.x_, (int)human.y_, 9, 0, 0 );
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Chooses the tire in priority order: a fixed body tire, then an explicit tire_, then the
		/// carImage_ of the first equipped part of type 0 that has one, and finally 0.
		/// </summary>
		public int GetTire()
		{
			CarData data = GetData();
			if ( data.tire_ != -1 )
				return data.tire_;
			if ( tire_ != -1 )
				return tire_;

			foreach ( Parts parts in parts_ )
			{
				if ( parts == null )
					continue;
				PartsData partsData = parts.GetData();
				if ( partsData.GetPartsType().id_ == 0 && partsData.carImage_ != -1 )
					return partsData.carImage_;
			}
			return 0;
		}

		/// <summary>
		/// These static buffers are shared by every Car: the result is overwritten by the next call
		/// on any car, so callers must read it right away.
		/// </summary>
		public static int[] partsPerformance_tmp;
		public static int[] partsPerformance_tmp1;
		public static int[] partsPerformance_tmp2;
		/// <summary>
		/// Sums the performance arrays of all equipped parts into partsPerformance_tmp. When a
		/// driver is given, each part's entries marked in PERPARAMS column 5 are first scaled by
		/// the driver's skill plus the car body's skill for that part type.
		/// </summary>
		public int[] GetPartsPerformance( Character driver = null )
		{
			if ( partsPerformance_tmp == null )
				partsPerformance_tmp = new int[27];
			for ( int i = 0; i < partsPerformance_tmp.Length; i++ )
				partsPerformance_tmp[i] = 0;

			if ( partsPerformance_tmp1 == null )
				partsPerformance_tmp1 = new int[27];
			if ( partsPerformance_tmp2 == null )
				partsPerformance_tmp2 = new int[27];
			int[] value = partsPerformance_tmp1;
			int[] wk = partsPerformance_tmp2;

			foreach ( Parts parts in parts_ )
			{
				if ( parts == null )
					continue;
				PartsData data = parts.GetData();
				// GetPerformances receives the reusable buffer, and its returned array is used for
				// this part.
				value = parts.GetPerformances( value );

				if ( driver != null )
				{
					// 搭乗者と装着車の搭乗者補正値
					int skillValue = driver.GetSkillValue( data, false ) + GetSkillValue( data );
					for ( int j = 0; j < value.Length; j++ )
					{
						if ( PartsData.PERPARAMS[j][5] == 1 )
							value[j] += value[j] * skillValue / 100;
					}
				}

				for ( int j = 0; j < value.Length; j++ )
				{
					int v = value[j];
					if ( v == 0 && value[j] != 0 )
					{
						if ( value[j] < 0 )
							v = -1;
						else v = 1;
					}
					partsPerformance_tmp[j] += v;
				}
			}
			return partsPerformance_tmp;
		}

		/// <summary>
		/// Adds a group analysis bonus of GetAnalysys/5 that is halved past each threshold (half,
		/// one and two times the base) and capped at twice the base. For example, base 100 with
		/// bonus 200 becomes 125, then 112, so the result is 212.
		/// </summary>
		public int GetResearchFromAnalyze( Group group = null )
		{
			CarData data = GetData();
			int value = data.GetResearchFromAnalyze( analyzeData_ );
			if ( group != null )
			{
				// 調査隊の解析力補正
				int bonusValue = group.GetAnalysys( -1 ) / 5;
				if ( bonusValue > value / 2 ) //半分越えたら半分に
					bonusValue = value / 2 + ( bonusValue - value / 2 ) / 2;
				if ( bonusValue > value ) //１回分越えたら半分に
					bonusValue = value + ( bonusValue - value ) / 2;
				if ( bonusValue > value * 2 ) //2回分越えたら半分に
					bonusValue = value * 2 + ( bonusValue - value * 2 ) / 2;
				bonusValue = AppData.ClampMax( bonusValue, value * 2 );
				value += bonusValue;
			}

			return value;
		}

		/// <summary>
		/// The slot count is stat 4 plus the body's rarity, capped at PARTS_MAX (8).
		/// </summary>
		public int GetPartsMax()
		{
			return AppData.ClampMax( GetSpeck( 4 ) + GetData().rare_, PARTS_MAX );
		}

		public int GetWeight()
		{
			return GetSpeck( 26 );
		}

		public bool IsPartsBonus( Parts parts )
		{
			return false;
		}

		public int GetPartsNum( int category )
		{
			int num = 0;
			for ( int pNo = 0; pNo < parts_.Length; pNo++ )
			{
				if ( parts_[pNo] != null && parts_[pNo].GetPartsType().id_ == category )
					num++;
			}
			return num;
		}

		/// <summary>
		/// equipMax_ of -1 is reported as 99; a missing type returns 0.
		/// </summary>
		public int GetPartsMax( int category )
		{
			PartsTypeData data = apdat_.partsTypeData_[category];
			if ( data == null )
				return 0;
			if ( data.equipMax_ == -1 )
				return 99;
			return data.equipMax_;
		}

		public int GetNextExp()
		{
			return GetNextExp( level_ );
		}

		/// <summary>
		/// Returns -1 at or above the body style's level limit; GetLevelUpInfo relies on this to
		/// stop.
		/// </summary>
		public int GetNextExp( int level )
		{
			if ( level >= GetLevelMax() )
			{
				return -1;
			}

			CarData data = GetData();
			return data.GetNextExp( level );
		}

		/// <summary>
		/// Simulates gaining exp without changing the car and returns [levels gained, exp into the
		/// new level]. For example, level 1 with 30/50 exp gaining 40 reaches level 2 with 20 left;
		/// if the next level needs 60, it returns [1, 20]. Exp left over at the level cap is
		/// dropped.
		/// </summary>
		public int[] GetLevelUpInfo( int exp )
		{
			int[] ret = new int[2];
			int tmpLevel = level_;
			int tmpExp = exp_;
			while ( exp > 0 )
			{
				int next = GetNextExp( tmpLevel );
				if ( next == -1 )
					break;
				if ( tmpExp + exp < next )
				{
					tmpExp += exp;
					exp = 0;
				}
				else
				{
					exp -= ( next - tmpExp );
					tmpExp = 0;
					tmpLevel++;
				}
			}
			ret[0] = tmpLevel - level_;
			ret[1] = tmpExp;
			return ret;
		}

		public void LevelUp()
		{
			// Reads maximum durability before and after the change so that the durability gained
			// equals the maximum gained, capped at the new maximum.
			int old = GetSpeck( 0 );
			SetLevel( level_ + 1 );
			int urrent = GetSpeck( 0 );
			durability_ = AppData.ClampMax( durability_ + ( urrent - old ), urrent );

			apdat_.UpdateLevelHigh();
		}

		public void SetLevel( int level )
		{
			level_ = level;
		}

		public void SetRandomGrade()
		{
			SetRandomGrade( 0 );
		}

		public void SetRandomGrade( int bonus )
		{
		}

		public void SetGrade( int grade )
		{
			grade_ = grade;
		}

		/// <summary>
		/// Destroyed cars only increase the grade; other cars also gain durability equal to any
		/// rise in maximum durability.
		/// </summary>
		public void GradeUp()
		{
			if ( state_ != Car.STATE_DESTROY )
			{
				int old = GetSpeck( 0 );
				grade_++;
				int urrent = GetSpeck( 0 );
				int diff = urrent - old;
				if ( diff > 0 )
					durability_ = AppData.ClampMax( durability_ + diff, urrent );
			}
			else
			{
				grade_++;
			}
		}

		/// <summary>
		/// Returns a per-instance buffer filled with -1 for unused slots; a body with no partsSlot_
		/// gets the default three categories 1, 0 and 2.
		/// </summary>
		public int[] GetEquipCategory()
		{
			if ( equipCategory_ == null )
			{
				equipCategory_ = new int[PARTS_DATA_MAX];
			}
			Util.ArrayInit( equipCategory_, -1 );

			int[] slot = GetData().partsSlot_;
			if ( slot.Length == 0 )
			{
				equipCategory_[0] = 1;
				equipCategory_[1] = 0;
				equipCategory_[2] = 2;
			}
			else
			{
				for ( int i = 0; i < slot.Length; i++ )
				{
					equipCategory_[i] = slot[i];
				}
			}

			return equipCategory_;
		}

		public Seb GetSeb()
		{
			return GetData().GetSeb();
		}

		public Image GetImage()
		{
			return GetData().GetImage( color_, grade_, state_ == Car.STATE_DESTROY );
		}

		public string GetImageFile()
		{
			return GetData().GetImageFile( color_, grade_, false );
		}

		public int GetNitroTankCapacity()
		{
			return GetData().GetNitroTankCapacity( level_ );
		}

		public int GetNitroTankNum()
		{
			return GetSpeck( 5 );
		}

		public int GetNitroMax()
		{
			return GetNitroTankNum() * GetNitroTankCapacity();
		}

		public int GetKersCapacity()
		{
			return 100;
		}

		/// <summary>
		/// Both STATE_DEVELOP and STATE_TEST count as development; this test gates serialization,
		/// bonuses, sale price and entry.
		/// </summary>
		public bool IsDevelop()
		{
			return state_ == STATE_DEVELOP || state_ == STATE_TEST;
		}

		/// <summary>
		/// Returns -1 for destroyed cars and 0 when undamaged. Otherwise it scales a level-adjusted
		/// base cost by the missing durability percentage, with a minimum of 1. For example,
		/// maximum 200 and durability 150 give m = 25, and with tmp = 20 the result is 21*25/100 =
		/// 5.
		/// </summary>
		public int GetRepairPoint()
		{
			if ( state_ == STATE_DESTROY )
			{
				return -1;
			}
			int d = GetSpeck( 0 ) - durability_;
			if ( d <= 0 )
				return 0;

			int m = d * 100 / GetSpeck( 0 );
			int v = GetValue();
			int b = Graph.Easing( 10, 30, 10, v, 0 );
			float c = 0.1f + ( ( (float)b ) / 25.0f );
			int lv = level_ - 1;
			int tmp = (int)( b + lv * c );

			return AppData.ClampMin( ( tmp + 1 ) * m / 100, 1 );

		}

		/// <summary>
		/// Applies only to destroyed cars; any other state returns -1.
		/// </summary>
		public int GetRepairCoin()
		{
			if ( state_ != STATE_DESTROY )
			{
				return -1;
			}
			int v = GetData().GetValue( 0 );
			return Graph.Easing( 10, 30, 10, v, 20 );

		}

		public int GetAnalyzeValue()
		{
			int max = GetData().GetAnalyzeResearchDataMax();
			int data = GetResearchFromAnalyze();
			// Converts analysis research into a percentage of the body's maximum, clamped to
			// 1..100.
			return AppData.Clamp( data * 100 / max, 1, 100 );
		}

		/// <summary>
		/// Reports whether any part in store stock can go into this slot. A typed slot needs a
		/// matching part type. A free slot (-1) needs a type with flag 8 and without flag 16 that
		/// is not already fitted in another slot.
		/// </summary>
		public bool IsPartsChangePossible( int slot )
		{
			Store store = Store.GetInstance();
			int[] ptypes = GetEquipCategory();
			int ptype = ptypes[slot];

			// Only stock is searched, because n never reaches 1, so the partsData_ branch below
			// never runs.
			for ( int n = 0; n < 1; n++ )
			{ // 倉庫見ない
				for ( int i = n == 0 ? store.stock_.Count : apdat_.partsData_.Length; i-- > 0; )
				{
					PartsData parts = null;
					if ( n == 0 )
						parts = store.stock_[i].Get<PartsData>();
					else if ( apdat_.partsData_[i] != null && apdat_.partsData_[i].state_ == 1 )
						parts = apdat_.partsData_[i];
					if ( parts == null )
						continue;
					int ppttt = parts.GetPartsType().id_;
					// 種類一致しない場合
					if ( ptype != -1 && ppttt != ptype )
					{
						continue;
					}
					// 装備不可の場合
					if ( ptype == -1 && !apdat_.partsTypeData_[ppttt].Check( 8 ) )
					{
						continue;
					}

					// フリーですでに装着されているのか
					if ( ptype == -1 && apdat_.partsTypeData_[ppttt].Check( 16 ) )
					{
						continue;

					}
					if ( ptype == -1 )
					{
						bool flag = false;
						for ( int j = 0; j < parts_.Length; j++ )
						{
							if ( j != slot && parts_[j] != null &&
							   parts_[j].GetPartsType().id_ == ppttt )
							{
								flag = true;
							}
						}
						if ( flag )
							continue;
					}


					return true;
				}
			}
			return false;
		}

		public int GetSkillValue( SkillData.Script script )
		{
			return GetData().GetSkillValue( script );
		}

		public int GetSkillValue( PartsData parts )
		{
			return GetSkillValue( PartsTypeData.PARTS_SCRIPT[parts.type_] );
		}

		public long GetAnalysisProgressMax()
		{
			return game.factory.TimeManager.GetTime( game.factory.TimeManager.Type.Analysis, GetData().GetValue( 0 ) );
		}

		/// <summary>
		/// Writes a compact record for upload: stats are written as GetSpeck(i, false, false),
		/// which includes body bonuses but no part effects or drive bonus. Body and level are
		/// narrowed to short and drive, colour and grade to byte.
		/// </summary>
		public void SerializeUpload( OutputStream os )
		{
			StreamUtil.WriteShort( os, (short)apdat_.save_.ints[13] ); //DataCode
			StreamUtil.WriteByte( os, UPLOAD_CODE ); //CarCode
			StreamUtil.WriteShort( os, (short)base_ ); //CarData
			StreamUtil.WriteByte( os, (sbyte)drive_ );
			StreamUtil.WriteString( os, name_ ); //name
			StreamUtil.WriteByte( os, (sbyte)parts_.Length ); //--
			for ( int i = 0; i < parts_.Length; i++ )
			{
				StreamUtil.WriteBoolean( os, parts_[i] != null );
				if ( parts_[i] != null )
					parts_[i].SerializeUpload( os );
			}
			StreamUtil.WriteByte( os, (sbyte)speck_.Length );
			for ( int i = 0; i < speck_.Length; i++ )
			{
				StreamUtil.WriteInt( os, GetSpeck( i, false, false ) );
			}
			StreamUtil.WriteByte( os, (sbyte)color_ );

			StreamUtil.WriteShort( os, (short)level_ );
			StreamUtil.WriteByte( os, (sbyte)grade_ );
		}

		/// <summary>
		/// Reads what SerializeUpload writes, checks the record code, body and drive ranges and
		/// part count, and throws on any invalid value. It calls Init, which clears every field,
		/// before filling fields from the stream.
		/// </summary>
		public void DeserializeUpload( InputStream stream )
		{
			// データベースのバージョン
			int dbCode = StreamUtil.ReadShort( stream );
			int code = StreamUtil.ReadByte( stream );
			if ( code != UPLOAD_CODE )
			{
				throw new System.Exception( "ｷｬﾗｸﾀのﾃﾞｰﾀｺｰﾄﾞが不正:" + dbCode + "," + code );
			}

			// 車体データ
			int bodyId = StreamUtil.ReadShort( stream );
			int drive = StreamUtil.ReadByte( stream );
			if ( apdat_ == null )
			{
				apdat_ = AppData.GetInstance();
			}
			if ( bodyId < 0 || bodyId >= apdat_.carData_.Length ||
				drive < -1 || drive >= apdat_.driveData_.Length )
			{
				throw new System.Exception( "ｷｬﾗｸﾀのﾃﾞｰﾀｺｰﾄﾞが不正:" + bodyId + "," + drive );
			}
			Init( -1, -1, bodyId, drive );
			// 名前
			name_ = StreamUtil.ReadString( stream );
			// パーツ
			int partsNum = StreamUtil.ReadByte( stream );
			if ( partsNum < 0 || partsNum > parts_.Length )
			{
				throw new System.Exception( "ｷｬﾗｸﾀのﾃﾞｰﾀｺｰﾄﾞが不正:" + partsNum );
			}
			for ( int i = 0; i < partsNum; i++ )
			{
				bool isData = StreamUtil.ReadBoolean( stream );
				if ( !isData )
					continue;
				parts_[i] = new Parts( (TeamData)null );
				parts_[i].DeserializeUpload( stream );
			}
			// 性能
			partsNum = StreamUtil.ReadByte( stream );
			// Stat values beyond speck_'s length are still read, to stay aligned with the stream,
			// but are discarded.
			for ( int i = 0; i < partsNum; i++ )
			{
				int speck = StreamUtil.ReadInt( stream );
				if ( i < speck_.Length )
				{
					speck_[i] = speck;
				}
			}
			color_ = StreamUtil.ReadByte( stream );
			level_ = StreamUtil.ReadShort( stream );
			grade_ = StreamUtil.ReadByte( stream );
		}

		public int GetLevelMax()
		{
			return GetBodyStyle().levelLimit_;
		}

		public int GetValue()
		{
			return GetData().GetValue( grade_ );
		}

		public int GetRank()
		{
			return GetData().GetRank();
		}

		public int GetComposeExp( int grade = 0 )
		{
			return GetData().GetComposeExp( grade_ );
		}

		/// <summary>
		/// Another car is an evolution candidate only if it is in the normal state, unlocked, not
		/// the fame entry, a different object, and on the same body data and grade.
		/// </summary>
		public bool CheckEvolutionCar( Car car )
		{
			if ( car.state_ != 0 || car.lock_ || car.IsFameEntry() )
			{
				return false;
			}
			return this != car && GetData() == car.GetData() && grade_ == car.grade_;
		}

		public bool CheckEvolutionCar( CarKit car )
		{
			return GetData() == car.GetData() && grade_ == car.grade_ && !car.lock_;
		}

		/// <summary>
		/// Collects candidates from the garage and from store kits of type 9, wrapping garage cars
		/// in new DataPacks.
		/// </summary>
		public List<DataPack> GetEvolutionCars()
		{
			Store store = Store.GetInstance();
			List<DataPack> list = new List<DataPack>();
			foreach ( Car car in apdat_.garage_ )
			{
				if ( CheckEvolutionCar( car ) )
					list.Add( new DataPack( car ) );
			}
			foreach ( DataPack pack in store.kits_ )
			{
				if ( pack.type_ == 9 && CheckEvolutionCar( pack.Get<CarKit>() ) )
					list.Add( pack );
			}
			return list;
		}

		public BodyStyleData GetBodyStyle()
		{
			return GetData().GetBodyStyle();
		}

		public int GetGradeLimit()
		{
			return GetBodyStyle().gradeLimit_;
		}

		public long GetPrice()
		{
			int price = GetSpeck( 27 );
			// Subtracts the discount skill percentage and truncates to tens, with a minimum of 1.
			// For example, 1234 at 10% gives 1111, then 1110.
			price = AppData.ClampMin( ( price - price * apdat_.GetSkillValue( SkillData.Script.Discount ) / 100 ) / 10 * 10, 1 );
			return price;
		}

		private static string regex_;
		/// <summary>
		/// Builds a regex of all drive names once and caches it statically, then strips a trailing
		/// drive name and any digits after it from the name.
		/// </summary>
		public static string GetSimpleName( string name )
		{
			if ( regex_ == null )
			{
				AppData appData = AppData.GetInstance();
				regex_ = "(";
				for ( int i = 0; i < appData.driveData_.Length; i++ )
				{
					if ( i != 0 )
						regex_ += "|";
					regex_ += appData.driveData_[i].name_;
				}
				regex_ += ")[0-9]*$";
			}
			return System.Text.RegularExpressions.Regex.Replace( name, regex_, string.Empty );
		}

		private static string regex2_;
		/// <summary>
		/// Replaces a trailing drive name with the given drive and keeps any digits through $2.
		/// Non-Japanese text also takes up an optional whitespace character before the drive name
		/// and puts back a single space.
		/// </summary>
		public static string ChangeDriveName( string name, string drive )
		{
			if ( regex2_ == null )
			{
				AppData appData = AppData.GetInstance();
				regex2_ = "(";
				for ( int i = 0; i < appData.driveData_.Length; i++ )
				{
					if ( i != 0 )
						regex2_ += "|";
					regex2_ += appData.driveData_[i].name_;
				}
				regex2_ += ")([0-9]*)$";
			}
			if ( Language.Japanese() )
				return System.Text.RegularExpressions.Regex.Replace( name, regex2_, drive + "$2" );
			else return System.Text.RegularExpressions.Regex.Replace( name, @"\s?" + regex2_, " " + drive + "$2" );
		}

		public int GetEvolutionCost()
		{
			return GetData().GetEvolutionCost( grade_ );
		}

		public long GetEvolutionTime()
		{
			return GetData().GetEvolutionTime( grade_ );
		}

		/// <summary>
		/// Finds the body name inside the name and removes a single-character grade footer right
		/// after it, if one is there. It then inserts the footer for the new grade at that
		/// position; names without the body name are returned unchanged.
		/// </summary>
		public static string GetEvolutionName( CarData car, string name, int grade )
		{
			// 車体名の頭から次にある文字列(footer)を置き換
			int index = name.IndexOf( car.name_ );
			if ( index == -1 )
				return name;
			StringBuilder builder = new StringBuilder( name );
			int footerStart = index + car.name_.Length;
			if ( footerStart < name.Length )
			{
				foreach ( string str in AppData.CAR_GRADE_FOOTER )
				{
					if ( str.Length > 0 )
					{
						// 最初の文字がfooter
						if ( str == ( builder[footerStart].ToString() ) )
						{
							builder.Remove( footerStart, 1 );
							break;
						}
					}
				}
			}
			// 置き換え後のfooterを指定
			if ( grade < AppData.CAR_GRADE_FOOTER.Length && AppData.CAR_GRADE_FOOTER[grade].Length > 0 )
			{
				builder.Insert( footerStart, AppData.CAR_GRADE_FOOTER[grade] );
			}

			return builder.ToString();
		}

		/// <summary>
		/// Destroyed or developing cars can never enter; an entry, if given, also has to accept the
		/// car.
		/// </summary>
		public bool CanEntry( EntryData entry = null )
		{
			if ( state_ == Car.STATE_DESTROY || IsDevelop() )
			{
				return false;
			}
			if ( entry != null && !entry.CheckQualification( this ) )
			{
				return false;
			}
			return true;
		}

		public void RemoveAllParts()
		{
			for ( int i = 0; i < parts_.Length; i++ )
				SetEquip( i, null );
		}

		public int GetRare()
		{
			return GetData().rare_;
		}

		/// <summary>
		/// Computes durability before swapping because GetEquipDurability briefly installs the new
		/// part to measure it. The old part goes back to the store, the new one is removed from the
		/// store, and the store is re-sorted.
		/// </summary>
		public void SetEquip( int index, Parts parts )
		{
			if ( parts == parts_[index] )
				return;

			int[] d = GetEquipDurability( index, parts );
			durability_ = d[0];

			Store store = Store.GetInstance();
			if ( parts_[index] != null )
			{
				store.Add( parts_[index], true );
				parts_[index] = null;
			}
			parts_[index] = parts;
			if ( parts != null )
			{
				store.Sub( parts );
			}
			store.Sort( null );
		}

		// 取り外そうとしているパーツと同じならその耐久値を取得
		public int[] GetEquipDurability( int index, Parts parts )
		{
			int[] ret = GetEquipDurability_Result;
			if ( parts == parts_[index] )
			{
				ret[0] = durability_;
				ret[1] = GetSpeck( 0 );
				return ret;
			}

			int oldMax = GetSpeck( 0 );
			float percent = ( durability_ * 100.0f ) / oldMax;

			Parts old = parts_[index];
			// Installs the candidate part so that GetSpeck(0) reflects it; the finally block
			// always puts the previous part back, even if an exception is thrown.
			parts_[index] = parts;
			try
			{
				if ( state_ != Car.STATE_DESTROY &&
				   oldMax != GetSpeck( 0 ) )
				{
					int dura = (int)( GetSpeck( 0 ) * percent / 100 + 0.1f );
					ret[0] = AppData.Clamp( dura, 1, GetSpeck( 0 ) );
					ret[1] = GetSpeck( 0 );

					// During an equip session, the first durability seen for each maximum is
					// remembered and reused, so swapping a part away and back restores the exact
					// value instead of a rounded one.
					if ( durabilityRecords_ != null )
					{
						int record;
						if ( durabilityRecords_.TryGetValue( ret[1], out record ) )
						{
							ret[0] = record;
						}
						else
						{
							durabilityRecords_[ret[1]] = ret[0];
						}
					}
					return ret;
				}
				ret[0] = durability_;
				ret[1] = GetSpeck( 0 );
				return ret;
			}
			finally
			{
				parts_[index] = old;
			}
		}
		private int[] GetEquipDurability_Result = new int[2];

		/// <summary>
		/// Adds part fuel costs to the body cost for the level, then divides by stat 8 as a
		/// percentage. For example, (50 + 10) * 100 / 120 = 50.
		/// </summary>
		public int GetFuelCost( bool parts = true )
		{
			int val = GetData().GetFuelCost( level_ );
			if ( parts )
			{
				for ( int i = 0; i < parts_.Length; i++ )
				{
					if ( parts_[i] != null )
						val += parts_[i].GetFuelCost( -1 );
				}
			}

			// 燃料消費制限が大きいほど燃費が良い
			val = val * 100 / GetSpeck( 8, parts, true );

			return val;
		}

		/// <summary>
		/// Reloads raw stats from the body and drive; when copy is false, stats flagged 128 are
		/// left at 0 instead of being copied.
		/// </summary>
		public void ResetSpeck( bool copy )
		{
			CarData data = GetData();
			for ( int i = 0; i < speck_.Length; i++ )
			{
				speck_[i] = 0;
				// completeフラグの立っているものをコピーしないならスキップ
				if ( !copy && BitUtil.Check( CarData.SPECKPARAMS[i][4], 128 ) )
				{
					continue;
				}
				speck_[i] = data.GetSpeck( i, GetDrive(), false, true );
			}
		}

		/// <summary>
		/// Starts an equip session by recording the current durability under the current maximum;
		/// EndEquip ends the session.
		/// </summary>
		public void BeginEquip()
		{
			durabilityRecords_ = new Dictionary<int, int>();
			durabilityRecords_[GetSpeck( 0 )] = durability_;
		}

		public void EndEquip()
		{
			durabilityRecords_ = null;
		}

		public void UpdateEquipDurabilityRecord()
		{
			if ( durabilityRecords_ == null )
				return;
			durabilityRecords_[GetSpeck( 0 )] = durability_;
		}

		/// <summary>
		/// True only when this exact object is the fame car of entryData_[11] and save slot 23
		/// matches that entry's id.
		/// </summary>
		public bool IsFameEntry()
		{
			return apdat_.entryData_[11].fameCar_ == this &&
				apdat_.save_.ints[23] == apdat_.entryData_[11].id_;
		}

		public static readonly int[][] NITROBOOST = {
			new int[]{-10, -4, 2},
			new int[]{-16, -9, 2},
			new int[]{-9, -14, -30},
			new int[]{0, -14, -30},
			new int[]{8, -14, -30},
			new int[]{14, -9, 2},
			new int[]{8, -2, 2},
			new int[]{0, -1, 2},
		};
	}
}
