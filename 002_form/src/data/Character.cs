/*
 * Holds one character's definition, parsed from a tab-separated row by Load, together with its
 * per-save runtime state. NewGame resets that state, and Serialize and Deserialize write and
 * restore it in matching field order, branching on type_, the team and the role flags. Drivers and
 * mechanics also get generated starting stats, per-level growth ranges, skills and abilities,
 * while audience characters track fans and gifts. Deserialize parks each team id in a static
 * queue, so DeserializeFinal must run afterwards to resolve team_. Most methods reach shared game
 * state through the static apdat_, which the first Load fills.
 */
using java.lang;
using bririlin.unity.util;
using bririlin.unity.io;
using bririlin.unity.graph;
using main;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace data
{
	public class Character : BaseData
	{
		/// <summary>
		/// Shared by every instance and set from AppData.GetInstance() on the first Load; NewGame
		/// and most other methods dereference it, so some instance must have loaded first.
		/// </summary>
		static AppData apdat_;

		//**************************************************
		// メタデータ
		//**************************************************
		//基本
		public string name_;
		public string omit_;
		public int gender_;
		public string home_;
		public string alsoKnownAs_;
		public string organization_;

		//見た目
		public int head_;
		public int[] body_;
		public int talk_;
		public int headHeight_;
		public int color_;
		public int capHeight_;
		public bool capCut_;

		//内容
		public int firstCost_;
		public int recruitEnv_;
		public int firstLevel_;
		public int potential_;
		public int[] statusInit_;
		public int[] firstSkills_;
		public int firstAudienceHope_;
		public int audienceMax_;
		public int[] audienceCompGift_;
		/// <summary>
		/// Rows read by RandomGift, with columns given by the GIFTPARAM_* indices: fan threshold
		/// (-1 puts the row in the random pool), item id (-1 disables the row), pick weight, and
		/// the option passed to SetOption.
		/// </summary>
		public int[][] audienceGift_;
		public int timing_;
		public int[][] termsScript_;
		public int[][] execsScript_;
		public int[][] fanScript_;
		public string employComment_;
		public int[][] employScript_;
		public string layoffComment_;
		public int[][] layoffScript_;
			
		//求人
		public bool isOffer_;
		public long offerTime_;
		public long contractLastCheckTime_;
		public long layoffWaitTime_;

		//**************************************************
		// データ
		//**************************************************
		public int level_;
				
		// オーラ
		public const int AURA_BLUE = 0;
		public const int AURA_RED = 1;
		public const int AURA_SILVER = 2;
		public const int AURA_GOLD = 3;
		public const int AURA_RAINBOW = 4;
		public const int AURA_END = 5;
		
		/// <summary>
		/// Held aura level, -1 when none; UseAura moves it into useAuraLevel_, and PutAura raises
		/// it one step at a time.
		/// </summary>
		public int auraLevel_;
		public int auraBuf_;
		/// <summary>
		/// Level scheduled by PutAura, paired with the wait in delayAuraWait_; NewGame sets it to
		/// -1 for nothing pending.
		/// </summary>
		public int delayAuraLevel_;
		public int delayAuraWait_;

		public const int AURAP_TRAINING_UP = 0;
		public const int AURAP_TRAINING_MAX = 1;
		public const int AURAP_ARBEIT = 2;
		public const int AURAP_DEVELOP = 3;
		public const int AURAP_SETUP = 4;
		public const int AURAP_RACE = 5;
		/// <summary>
		/// Rows follow the aura levels AURA_BLUE to AURA_RAINBOW and columns follow the AURAP_*
		/// indices, so AURAPARAM[AURA_GOLD][AURAP_ARBEIT] is 1000.
		/// </summary>
		public static readonly int[][] AURAPARAM = new int[][]
		{
			new int[] { 240, 140,  400, 110, 50, 10 },
			new int[] { 260, 160,  600, 115, 60, 15 },
			new int[] { 280, 180,  800, 120, 70, 20 },
			new int[] { 300, 200, 1000, 125, 80, 25 },
			new int[] { 300, 200, 1000, 130, 80, 30 }
		};
		public const int RACEAURA_SPEED = 150;
		public const int RACEAURA_ACCEL = 1000;
		public const int RACEAURA_CURVE = 500;

		/// <summary>
		/// Type values passed to UseAura and stored in useAuraType_; PutAura treats any value other
		/// than -1 as an aura in use.
		/// </summary>
		public const int USEAURA_TRAINING = 0;
		public const int USEAURA_DEVELOP = 1;
		public const int USEAURA_SETUP = 2;
		public const int USEAURA_RACE = 3;
		public const int USEAURA_END = 4;

		/// <summary>
		/// One value per circuit, allocated only for drivers; it is saved as index and value byte
		/// pairs, so each value must fit in a byte.
		/// </summary>
		public int[] circuitLearning_;
		/// <summary>
		/// Indexed by skill id across all of apdat_.skillData_. -1 means not held, 0 means held
		/// with no level bonus, and higher values feed SkillData.GetValue.
		/// </summary>
		public int[] skillLevels_;
		/// <summary>
		/// Last put time of each skill in milliseconds, read by CheckPutInterval; only driver and
		/// mechanic instances allocate it.
		/// </summary>
		public long[] lastPutSkillTime_;
		public int reservePutSKillId_;
		public int reservePutSkillDelay_;
		public bool decideLevel_;

		//コンディション
		public const int TENSION_VERY_BAD = 0;
		public const int TENSION_BAD = 1;
		public const int TENSION_NORMAL = 2;
		public const int TENSION_GOOD = 3;
		public const int TENSION_VERY_GOOD = 4;
		public int tension_ = TENSION_NORMAL;
		/// <summary>
		/// Angle in degrees, kept modulo 360, whose sine picks the tension band.
		/// </summary>
		public float tensionR_;
		/// <summary>
		/// Recent manual tension offset and the time it was applied; AddTensionR and
		/// AddTensionRevise both fade it by the time elapsed within one hour.
		/// </summary>
		public int tensionReviseValue_;
		public long tensionReviseTime_;
		public static readonly string[] TENSIONNAMES = new string[] { "絶不調", "不調", "普通", "好調", "絶好調" };
		/// <summary>
		/// Indexed by the TENSION_* constants.
		/// </summary>
		public static readonly int[] TENSIONVALUES = new int[] { -20, -10, 0, 10, 20 };

		//ステータス
		public static readonly string[] STATUSNAME = new string[] { "筋力", "俊敏", "技術", "ＩＱ", "分析", "魅力" };
		/// <summary>
		/// Two labels per status in STATUS_* order; the charm row has no second label.
		/// </summary>
		public static readonly string[][] STATUSEXPLAIN = new string[][]
		{
			new string[]{ "速度ｱｯﾌﾟ", "ﾃｽﾄ走行" },
			new string[]{ "加速ｱｯﾌﾟ", "修理速度" },
			new string[]{ "ｶｰﾌﾞｱｯﾌﾟ", "開発力" },
			new string[]{ "経験値", "新車設計" },
			new string[]{ "解析力", "風洞実験" },
			new string[]{ "宣伝力", null },
		};
		/// <summary>
		/// Lists all six status ids; GetAuraLevelBase and LevelUp iterate it.
		/// </summary>
		public static readonly int[] MAIN_STATUS = new int[]{ 0, 1, 2, 3, 4, 5 };
		/// <summary>
		/// Twelve [min, max] ranges. ResetInitialStatus first produces a row index per status
		/// (normally up to 9, up to 11 in the talent case), then draws a real value inside that
		/// row, so index 3 yields 36 to 49.
		/// </summary>
		static int[][] AUTOSTATUS_TABLE = new int[][]
		{
			new int[]{  5, 10 },
			new int[]{ 10, 23 },
			new int[]{ 23, 36 },
			new int[]{ 36, 49 },
			new int[]{ 49, 62 },
			new int[]{ 62, 78 },
			new int[]{ 78, 88 },
			new int[]{ 88,101 },
			new int[]{101,114 },
			new int[]{114,127 },
			new int[]{127,140 },
			new int[]{140,153 },
		};

		public const int STATUS_STR = 0;
		public const int STATUS_AGI = 1;
		public const int STATUS_TEC = 2;
		public const int STATUS_INT = 3;
		public const int STATUS_ANALYSIS = 4;
		public const int STATUS_CHR = 5;
		public const int STATUS_END = 6;

		//フラグ
		public const int FLAG_INIT_FIND = 0x01;
		public const int FLAG_INIT_MEMBER = 0x02;
		public const int FLAG_DRIVER = 0x04;
		public const int FLAG_MECHANIC = 0x08;
		public const int FLAG_EMPLOY = 0x10;
		public const int FLAG_PASSER = 0x20;
		public const int FLAG_WORKER = 0x40;
		public const int FLAG_AUDIENCE = 0x80;
		public const int FLAG_SPECIAL = 0x100;
		public const int FLAG_BASE = 0x200;
		public const int FLAG_FORCE_AUDIENCE = 0x400;
		public const int FLAG_CHINDON= 0x800;
		public const int FLAG_GUMBALL = 0x1000;
		public const int FLAG_RM_LINEUP = 0x2000;
		public const int FLAG_REMAIN = 0x4000;

		//ギフト
		public int totalGift_;
		/// <summary>
		/// Column indices into each audienceGift_ row.
		/// </summary>
		public const int GIFTPARAM_FAN = 0;
		public const int GIFTPARAM_ITEM = 1;
		public const int GIFTPARAM_WEIGHT = 2;
		public const int GIFTPARAM_NUM = 3;

		//その他
		public static readonly string[] GENDERNAMES = new string[]{ "男", "女" };
		public const int GENDER_MALE = 0;
		public const int GENDER_FEMALE = 1;
		public const int CONTRACT_DAYS = 7;

		public int type_;
		public const int TYPE_NORMAL = 0;
		public const int TYPE_CREATE = 1;
		/// <summary>
		/// TYPE_RECYCLE entries save and restore only the type value, while TYPE_CREATE entries
		/// also write id, head, gender, body, talk and flags ahead of the common fields.
		/// </summary>
		public const int TYPE_RECYCLE = -1;

		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		/// <summary>
		/// Changed through ChangeState so the found side effects fire; Deserialize assigns it
		/// directly.
		/// </summary>
		public int state_;
		public bool new_;

		public const int LEVEL_MAX = 99;
		/// <summary>
		/// Largest number of equipped TYPE_SKILL skills that GetSkillSlots returns.
		/// </summary>
		public const int SKILL_MAX = 2;

		/// <summary>
		/// Marker byte written by SerializeUpload and required by DeserializeUpload.
		/// </summary>
		public const int UPLOAD_CODE = 0;

		//**************************************************
		// 使用途中データ
		//**************************************************
		public int[] status_;
		public int[] trainingStatus_;
		public TeamData team_;
		public int energy_;
		public int contract_;
		public int exp_;
		/// <summary>
		/// Elements are int[]{ code, count } pairs built by AddRaceRecord.
		/// </summary>
		public java.util.Vector raceRecord_;
		/// <summary>
		/// Time from which UpdateEnergy counts the next whole minutes of regeneration.
		/// </summary>
		public long energyHealTime_;

		public int audienceHope_;
		public int entryCount_;
		public int entryWin_;
		public int sponsorPoint_;
		public int prizeTotal_;
		public int fans_;
		public int fanGauge_;
		/// <summary>
		/// Counts, per audienceGift_ row, how often RandomGift's milestone or weighted pick chose
		/// that row.
		/// </summary>
		public int[] giftCount_ = new int[ 6 ];
		public bool fansComplete_;
		public int employCount_;

		/// <summary>
		/// [status][0] and [status][1] hold the minimum and maximum per-level gain, filled by
		/// ResetLevelUpStatusRange.
		/// </summary>
		public int[][] lvupStatusRange_;

		/// <summary>
		/// Static, so it keeps team ids in read order between each character's Deserialize and the
		/// later DeserializeFinal pass.
		/// </summary>
		static Queue<int> deserializeBuffer_ = new Queue<int>();

		// オーラデータ
		public int useAuraType_;
		public int useAuraLevel_;
		public int useAuraFrame_;

		//**************************************************
		// メソッド
		//**************************************************
		public Character()
		{
		}
		
		public Character(int id)
		{
			id_ = id;
		}
		
		public Character(string src)
		{
			Load(src);
		}
		
		/// <summary>
		/// Resets runtime state from the definition fields. It needs apdat_ set, and drivers or
		/// mechanics that are not TYPE_CREATE need statusInit_ with at least six entries.
		/// </summary>
		public override void NewGame()
		{
			//ステータス初期化
			status_ = new int[ STATUS_END ];
			// Copied into a new array, so later status growth leaves statusInit_ as it was.
			if (statusInit_ != null)
				System.Array.Copy(statusInit_, 0, status_, 0, statusInit_.Length);
			trainingStatus_ = new int[ STATUS_END ];
			energy_ = GetEnergyMax();
			team_ = null;
			level_ = firstLevel_;
			layoffWaitTime_ = 0;
			raceRecord_ = new java.util.Vector();
			auraLevel_ = -1;
			auraBuf_ = 0;
			useAuraType_ = -1;
			useAuraLevel_ = -1;
			delayAuraLevel_ = -1;
			delayAuraWait_ = 0;
			useAuraFrame_ = 0;
			entryCount_ = 0;
			entryWin_ = 0;
			sponsorPoint_ = 0;
			prizeTotal_ = 0;
			fans_ = 0;
			fanGauge_ = 0;
			fansComplete_ = false;
			decideLevel_ = false;
			tension_ = TENSION_NORMAL;
			tensionR_ = Util.Random(360);
			exp_ = 0;
			isOffer_ = false;
			offerTime_ = 0;
			contractLastCheckTime_ = 0;
			employCount_ = 0;
			
			totalGift_ = 0;
			Util.ArrayInit( giftCount_ , 0 );

			//観客数初期化
			audienceHope_ = firstAudienceHope_;

			//保持技能初期化
			skillLevels_ = new int[ apdat_.skillData_.Length ];
			// -1 marks every skill as not held before firstSkills_ are granted at level 0.
			Util.ArrayInit( skillLevels_ , -1 );
			if ( firstSkills_ != null )
			{
				for ( int i = 0; i < firstSkills_.Length; ++i )
				{
					int sid = firstSkills_[ i ];
					skillLevels_[ sid ] = 0;
				}
			}

			//保持技能自動決定
			if( type_ != TYPE_CREATE )
			{
				if ( Check( FLAG_DRIVER ) || Check( FLAG_MECHANIC ))
				{
					// A character with both role flags also draws from the driver table.
					SkillData[] tabl = Check( FLAG_DRIVER ) ? apdat_.driverAbilities_ : apdat_.mechanicAbilities_;
					// Average of the six initial stats. With an average of 45, num becomes 1 plus
					// Random(2), so one or two draws.
					int harf = ( statusInit_[ 0 ] + statusInit_[ 3 ] + statusInit_[ 1 ] + statusInit_[ 2 ] + statusInit_[ 4 ] + statusInit_[ 5 ] ) / 6;
					if ( harf > 0 )
					{
						// Seeding with the name hash plus id ties these draws to the character;
						// the previous seed is restored afterwards so the shared random sequence
						// continues.
						long prevRand = Util.Randomize( name_.GetHashCode() + id_ );
						int num = 1;
						num += Util.Random( ( harf / 30 ) + 1 );
						for (; num > 0 ; --num )
						{
							int a = Util.Random( tabl.Length );
							// An entry drawn twice gains a level each time, and the first draw of
							// an unheld ability lifts it from -1 to 0.
							skillLevels_[  tabl[ a ].id_] += 1;
						}
						Util.Randomize( prevRand );
					}
				}
			}

			//シフト
			if ( Check( FLAG_DRIVER ) || Check ( FLAG_MECHANIC ))
			{
				// Serialize and CheckPutInterval index this array for these roles.
				lastPutSkillTime_ = new long[ apdat_.skillData_.Length ];
			}
			reservePutSKillId_ = -1;
			reservePutSkillDelay_= 0;

			//状態初期化
			new_ = false;
			// new_ is cleared first, so within NewGame only the FLAG_INIT_FIND transition below
			// leaves it true.
			ChangeState( STATE_UNFINDED );
			if ( Check( FLAG_INIT_FIND ))
				ChangeState( STATE_FINDED );

			//サーキット初期化
			if ( Check( FLAG_DRIVER ))
			{
				circuitLearning_ = new int[ apdat_.circuitData_.Length ];
			}
			
			//パワー系
			if ( type_ != TYPE_CREATE )
			{
				// TYPE_CREATE characters skip both the ability grant and the growth ranges here.
				AcquireAbilities();
				ResetLevelUpStatusRange();
			}
		}
		
		/// <summary>
		/// For drivers and mechanics, turns statusInit_ into real starting stats. An all-zero set
		/// is first filled with generated row indices into AUTOSTATUS_TABLE, and any set whose
		/// entries are all below 10 is then converted to real values. When firstSkills_ is empty,
		/// one or two skills are also picked. Through Graph.Easing, index measured against max
		/// scales the point budget and the floor.
		/// </summary>
		public void ResetInitialStatus( int index , int max )
		{
			if ( Check( FLAG_DRIVER ) || Check ( FLAG_MECHANIC ))
			{
				//ちょうどいい状態
				bool isZeroStatus = true;
				bool isOneStatus = true;
				for ( int i = 0; i < statusInit_.Length; ++i )
				{
					if ( statusInit_[ i ] >= 10 )
						isZeroStatus = false;
					if ( statusInit_[ i ] >= 1 )
						isOneStatus = false;
				}
				if ( isOneStatus )
				{
					// Cap on generated indices; the talent branch raises it to 11, the last table
					// row.
					int statusMax = 9;

					//参照値取得
					int dist = bririlin.unity.graph.Graph.Easing( 5 , 40 , max , index );
					int restDist = dist;
					int max2 = 0;
					int steps = 0;
					int[] weights = new int[ statusInit_.Length ];

					//才能型質実剛健判定
					int rand = Util.Random( 100 );
					int plusTec = 0;
					if ( rand < 30 )
					{
						plusTec = 1;
					}
					else if ( rand > 85 )
					{
						plusTec = 2;
					}

					//才能の場合
					if ( plusTec == 2 )
					{
						//才能定義
						statusMax = AUTOSTATUS_TABLE.Length - 1;

						//微調整
						int sindex = Util.Random( 6 );
						// Pours up to a quarter of the budget into one random stat and stops at
						// the top row; with dist 40 that is up to 10 points.
						for ( int i = 0; i < ( dist / 4 ); ++i )
						{
							if ( statusInit_[ sindex ] >= ( AUTOSTATUS_TABLE.Length - 1 ))
								break;
							statusInit_[ sindex ] += 1;
							restDist -= 1;
						}
					}

					//残距離配分
					while ( restDist > 0 )
					{
						for ( int i = 0; i < weights.Length; ++i )
							weights[ i ] = 100;

						//初回・４分の１ステップで主力ステを全力強化
						if ( steps < 1 )
						{
							if ( Check( FLAG_DRIVER ))
							{
								weights[ 4 ] = 0;
							}
							else
							{
								weights[ STATUS_TEC ] = 10000;
								weights[ STATUS_CHR  ] = 0;
							}
						}
						else if ( steps < ( dist / 4 ))
						{
							if ( Check( FLAG_DRIVER ))
							{
								weights[ STATUS_ANALYSIS ] = 50;
							}
							else
							{
								weights[ STATUS_TEC    ] = 150;
								weights[ STATUS_CHR  ] = 50;
							}
						}
						else if ( plusTec == 1 ) //質実剛健の場合
						{
							//低いステータスほど伸ばす
							int maxIndex = int.MaxValue;
							int minIndex = int.MinValue;
							for ( int i = 0; i < statusInit_.Length; ++i )
							{
								if ( statusInit_[ i ] < maxIndex )
									maxIndex = statusInit_[ i ];
								if ( statusInit_[ i ] > minIndex )
									minIndex = statusInit_[ i ];
							}
							for ( int i = 0; i < statusInit_.Length; ++i )
							{
								weights[ i ] = 100 + ((minIndex - statusInit_[ i ] ) * 100 );
							}
						}

						//全ステの底上げ部
						int index2 = Util.RandomChoice( weights );

						//加算値取得
						int add = 1;
						if ( Util.Random( 5 ) == 0 )
							add += 1;

						//越えそうなときは抑える
						add = AppData.ClampMax( add , restDist );

						//加算
						statusInit_[ index2 ] += add;
						restDist -= add;
						steps += 1;
						if ( max2 < statusInit_[ index2 ] )
							max2 = statusInit_[ index2 ];
					}

					//天才型以外の場合はステータスが下限を下回らないように
					if ( plusTec != 2 )
					{
						// Floor for every stat. Points move one at a time from stats at or above
						// the floor, and RandomChoice returning -1 (no donor) stops the move. From
						// here on, index no longer holds the argument.
						int under = bririlin.unity.graph.Graph.Easing( 0 , 3 , max , index );
						for (int i = 0; i < statusInit_.Length ; ++i )
						{
							while ( statusInit_[ i ] < under )
							{
								for ( int i2 = 0; i2 < weights.Length; ++i2 )
								{
									weights[ i2 ] = 100;
									if ( statusInit_[ i2 ] < under )
										weights[ i2 ] = 0;
								}
								index = Util.RandomChoice( weights );
								if ( index == -1 )
									break;
								statusInit_[ i ] += 1;
								statusInit_[ index ] -= 1;
							}
						}
					}

					//全ステで上限を超えているものを調整
					for (int i = 0; i < statusInit_.Length ; ++i )
					{
						// Stats above the cap hand points one at a time to stats below it, so the
						// total stays the same.
						while ( statusInit_[ i ] > statusMax )
						{
							for ( int i2 = 0; i2 < weights.Length; ++i2 )
							{
								weights[ i2 ] = 100;
								if ( statusInit_[ i2 ] >= statusMax )
									weights[ i2 ] = 0;
							}
							index = Util.RandomChoice( weights );
							if ( index == -1 )
								break;
							statusInit_[ i ] -= 1;
							statusInit_[ index ] += 1;
						}
					}
				}

				//ちょうどいい状態
				if ( isZeroStatus )
				{
					//テーブルから実数値に変換
					for ( int i = 0; i < statusInit_.Length; ++i )
					{
						// Indices above 11 are clamped to the last row.
						int idx = AppData.ClampMax( statusInit_[ i ] , AUTOSTATUS_TABLE.Length - 1 );
						int _min = AUTOSTATUS_TABLE[ idx ][ 0 ];
						int _max = AUTOSTATUS_TABLE[ idx ][ 1 ];
						int base_ = _min + Util.Random( _max - _min + 1 );
						statusInit_[ i ] = base_;
					}
					if ( Check( FLAG_MECHANIC ))
					{
						// Technique and IQ get 10 to 19 more and then another 10 percent: 40 + 15
						// = 55, then + 5 gives 60.
						statusInit_[ STATUS_TEC ] += 10 + Util.Random( 10 );
						statusInit_[ STATUS_INT ] += 10 + Util.Random( 10 );
						statusInit_[ STATUS_TEC ] += ( statusInit_[ STATUS_TEC ] * 10 / 100 );
						statusInit_[ STATUS_INT ] += ( statusInit_[ STATUS_INT ] * 10 / 100 );
					}
				}

				//特殊ステ使用スキルの自動決定
				if( firstSkills_ == null || firstSkills_.Length <= 0 )
				{
					int harf = ( statusInit_[ 0 ] + statusInit_[ 3 ] + statusInit_[ 1 ] + statusInit_[ 2 ] + statusInit_[ 4 ] + statusInit_[ 5 ] ) / 6;
					if ( harf > 0 )
					{
						long prevRand = Util.Randomize( name_.GetHashCode() + id_ );
						
						int num = 1;
						// The chance of a second skill, in percent, is (average - 20) * 2. An
						// average of 45 gives 50 percent, 20 or less never, and 70 or more always.
						if ( Util.Random( 100 ) < (( harf - 20 ) * 2 ))
							num = 2;

						List< SkillData > candList = new List< SkillData >();
						foreach ( SkillData sd in apdat_.skillData_)
						{
							// Candidates are TYPE_SKILL entries learnable by the character's role;
							// null entries in skillData_ are skipped.
							if ( sd == null || sd.type_ != SkillData.TYPE_SKILL )
								continue;

							if ( Check( FLAG_DRIVER ) && !BitUtil.Check( sd.learners_ , SkillData.LEARN_DRIVER))
								continue;
							if ( Check( FLAG_MECHANIC ) && !BitUtil.Check( sd.learners_ , SkillData.LEARN_MECHANIC))
								continue;
							
							candList.Add( sd );	
						}

						List< int > result = new List< int >();
						// Picks without replacement, so the two skills differ, and fewer are
						// picked if candidates run out.
						for (; num > 0 && candList.Count > 0; --num )
						{
							index = Util.Random( candList.Count );
							result.Add( candList[ index ].id_ );
							candList.RemoveAt( index );
						}
						firstSkills_ = result.ToArray();

						Util.Randomize( prevRand );
					}
				}
			}
		}
		
		/// <summary>
		/// Gives each stat a gain range in proportion to its share of the initial total. With
		/// potential 4 the sum is 24, and a stat of 60 out of 300 (20 percent) gets a maximum of 1
		/// + 24*20/100 = 5 and a minimum of 3. If the initial stats total zero, only the maximum is
		/// set, to 1.
		/// </summary>
		public void ResetLevelUpStatusRange()
		{
			if ( Check( FLAG_DRIVER ) || Check ( FLAG_MECHANIC ))
			{
				int sum = 20 + potential_;
				lvupStatusRange_ = bririlin.unity.util.ArrayUtil.MakeArray< int[][] > ( new int[]{ STATUS_END , 2 } );
				int statusSum = Util.Sum( statusInit_ );
				for ( int i = 0; i < STATUS_END; ++i )
				{
					if ( statusSum <= 0 )
					{
						lvupStatusRange_[ i ][ 1 ] = 1;
					}
					else
					{
						int sumR = statusInit_[ i ] * 100 / statusSum;
						lvupStatusRange_[ i ][ 1 ] = 1 + sum * sumR / 100;
						lvupStatusRange_[ i ][ 0 ] = lvupStatusRange_[ i ][ 1 ] * 7 / 10;
					}
				}
			}
		}

		/// <summary>
		/// Columns follow a fixed tab-separated order and num advances once per column, so adding a
		/// column shifts every later read.
		/// </summary>
		public void Load(string src)
		{
			if ( apdat_ == null )
				apdat_ = AppData.GetInstance();
			
			int num = 0;
			string[] param = StringUtil.Split( src , "\t" );
			id_ = JInteger.ParseInt( param[ num++ ] );
			name_ = param[ num++ ];
			omit_ = param[ num++ ];
			gender_ = JInteger.ParseInt( param[ num++ ] );
			home_ = param[ num++ ];
			alsoKnownAs_ = param[ num++ ];
			organization_ = param[ num++ ];
			head_ = JInteger.ParseInt( param[ num++ ] );
			body_ = AppData.GetIntArray( param[ num++ ] );
			talk_ = JInteger.ParseInt( param[ num++ ] );
			headHeight_ = JInteger.ParseInt( param[ num++ ] );
			color_ = JInteger.ParseInt( param[ num++ ] );
			capHeight_ = JInteger.ParseInt( param[ num++ ] );
			capCut_ = ( JInteger.ParseInt( param[ num++ ] ) == 1 );
			firstCost_ = JInteger.ParseInt( param[ num++ ] );
			recruitEnv_ = JInteger.ParseInt( param[ num++ ] );
			firstLevel_ = JInteger.ParseInt( param[ num++ ] );
			potential_ = JInteger.ParseInt( param[ num++ ] );
			statusInit_ = AppData.GetIntArray( param[ num++ ] );
			firstSkills_ = AppData.GetIntArray( param[ num++ ] );
			firstAudienceHope_ = JInteger.ParseInt( param[ num++ ] );
			audienceMax_ = JInteger.ParseInt( param[ num++ ] );
			audienceCompGift_ = AppData.GetIntArray( param[ num++ ] );
			audienceGift_ = AppData.GetInt2Array( param[ num++ ] );
			timing_ = JInteger.ParseInt( param[ num++ ] );
			termsScript_ = EventData.ReadScript( param[ num++ ] );
			execsScript_ = EventData.ReadScript( param[ num++ ] );
			fanScript_ = EventData.ReadScript( param[ num++ ] );
			employComment_ = param[ num++ ];
			employScript_ = EventData.ReadScript( param[ num++ ] );
			layoffComment_ = param[ num++ ];
			layoffScript_ = EventData.ReadScript( param[ num++ ] );
			flag_ = JInteger.ParseInt( param[ num++ ] );
			
			// A body_ entry of -1 falls back to the head id when one is set.
			if ( body_[ 0 ] == -1 && head_ != -1 )
				body_[ 0 ] = head_;

			if ( StringEx.Length( layoffComment_ ) == 0 )
			{
				string[] c = new string[]
				{
					Language.LT ( "家のローンがあと30年あります" , "" ),
					Language.LT ( "ふふふ、わたしを切れるかな…" , "" ),
					Language.LT ( "まだまだ活躍できると思います" , "" ),
					Language.LT ( "ちょうど引退を考えてました" , "" ),
					Language.LT ( "私はこれから伸びると思います" , "" ),
					Language.LT ( "考え直すと良いでしょう…" , "" ),
					Language.LT ( "わたしの貯金は3000円ですよ？" , "" ),
					Language.LT ( "再就職が楽しみです" , "" ),
					Language.LT ( "まだ輝けると思うんです" , "" ),
					Language.LT ( "いやいや、他の人こそ…" , "" ),
					Language.LT ( "明日からもっと頑張りますよ…" , "" ),
					Language.LT ( "わたしはこれから伸び盛りです" , "" ),
				};
				// An empty layoff comment becomes one of twelve localized lines chosen by id_
				// modulo 12, so a given id always gets the same line.
				layoffComment_ = c[ id_ % c.Length ];
			}
		
			//ユーザ作成ドライバー判定
			type_ = TYPE_NORMAL;
		}
		
		/// <summary>
		/// Side effects run only on a transition into STATE_FINDED from another state, so repeated
		/// finds do not stack.
		/// </summary>
		public void ChangeState( int state )
		{
			if(
				state_ != STATE_FINDED &&
				state == STATE_FINDED
			)
			{
				if ( Check( FLAG_AUDIENCE ) && !Check( FLAG_FORCE_AUDIENCE ))
				{
					// Each non-forced audience character found adds the shared counter
					// save_.ints[78] to its hope and then bumps the counter, so each later find
					// gets one more than the previous one.
					audienceHope_ += apdat_.save_.ints[ 78 ];
					apdat_.save_.ints[ 78 ] += 1;
				}
				new_ = true;

				Debug.LogWarning( "测试的长度与为" + apdat_.sysSave_.bins[ 0 ].Length );
				// Records the find by id_ in the system save, so id_ must lie within that array.
				apdat_.sysSave_.bins[ 0 ][ id_ ] = 1;
			}

			state_ = state;
		}

		/// <summary>
		/// Field order and every condition must match Deserialize exactly, or all later reads
		/// shift.
		/// </summary>
		public override void Serialize(java.io.OutputStream os)
		{
			StreamUtil.WriteInt( os , type_ );

			if ( type_ == TYPE_RECYCLE )
				return;
			if ( type_ == TYPE_CREATE )
			{
				StreamUtil.WriteInt( os , id_ );
				StreamUtil.WriteInt( os , head_ );
				StreamUtil.WriteInt( os , gender_ );
				StreamUtil.WriteArray( os , body_ , 4 );
				StreamUtil.WriteInt( os , talk_ );
				StreamUtil.WriteInt( os , ( int )flag_ );
			}
			// -1 stands for no team.
			StreamUtil.WriteInt( os , team_ == null ? -1 : team_.id_ );
			StreamUtil.WriteShort( os , ( short )state_ );
			StreamUtil.WriteBoolean( os , new_ );
			// && binds tighter than ||, so this block is written for non-special characters with
			// no team or team 0, and for every TYPE_CREATE character.
			if ( !Check( FLAG_SPECIAL ) && ((team_ == null || team_.id_ == 0)) || type_ == TYPE_CREATE )
			{
				for (int i = 0; i < status_.Length; ++i )
					StreamUtil.WriteShort( os , ( short )status_[ i ] );
				for (int i = 0; i < trainingStatus_.Length; ++i )
					StreamUtil.WriteShort( os , ( short )trainingStatus_[ i ]);
				StreamUtil.WriteShort( os , ( short )energy_ );
				StreamUtil.WriteLong( os , energyHealTime_ );
				StreamUtil.WriteShort( os , ( short )contract_ );
	
				StreamUtil.WriteLong( os , offerTime_ );
				StreamUtil.WriteBoolean( os , isOffer_ );
				StreamUtil.WriteLong( os , contractLastCheckTime_ );
	
				StreamUtil.WriteInt ( os , level_ );
				StreamUtil.WriteLong( os , layoffWaitTime_ );
				// The record count and each repeat count are written as shorts.
				StreamUtil.WriteShort( os , ( short )raceRecord_.Size() );
				for (int i = 0; i < raceRecord_.Size(); ++i )
				{
					int[] o = ( raceRecord_.ElementAt( i ) as int[] );
					StreamUtil.WriteInt( os , o[ 0 ] );
					StreamUtil.WriteShort( os , ( short )o[ 1 ] );
				}
				if ( Check( FLAG_DRIVER ) )
				{
					StreamUtil.WriteInt( os , entryCount_ );
					StreamUtil.WriteInt( os , entryWin_ );
					StreamUtil.WriteInt( os , sponsorPoint_ );
					StreamUtil.WriteInt( os , prizeTotal_ );
				}
			}

			if ( Check( FLAG_DRIVER ))
			{
				// GetTeamId gives -1 with no team, so team-less drivers skip the aura block unless
				// created. Aura values are written as signed bytes, so -1 survives.
				if ( (GetTeamId() == 0) || type_ == TYPE_CREATE )
				{
					StreamUtil.WriteByte( os , ( sbyte )auraLevel_ );
					StreamUtil.WriteInt( os , auraBuf_ );
					StreamUtil.WriteByte( os , ( sbyte )useAuraType_ );
					StreamUtil.WriteByte( os , ( sbyte )useAuraLevel_ );
					StreamUtil.WriteByte( os , ( sbyte )delayAuraLevel_ );
					StreamUtil.WriteByte( os , ( sbyte )delayAuraWait_ );
					StreamUtil.WriteShort( os , ( short )useAuraFrame_ );
				}
			}

			StreamUtil.WriteInt( os , audienceHope_ );
			StreamUtil.WriteInt( os , fans_ );
			StreamUtil.WriteInt( os , fanGauge_ );
			StreamUtil.WriteBoolean( os , fansComplete_ );
			StreamUtil.WriteInt( os , totalGift_ );
			StreamUtil.WriteArray( os , giftCount_ , 4 );
			
			if ( Check( FLAG_DRIVER ) || Check( FLAG_MECHANIC ))
			{
				StreamUtil.WriteArray( os , statusInit_ , 4 );
				StreamUtil.WriteInt( os , exp_ );
				StreamUtil.WriteBoolean( os , decideLevel_ );
				StreamUtil.WriteInt( os , tension_ );
				StreamUtil.WriteFloat( os , tensionR_ );
				StreamUtil.WriteInt( os , tensionReviseValue_ );
				StreamUtil.WriteLong( os , tensionReviseTime_ );
				StreamUtil.WriteInt( os , employCount_ );
			}

			if ( Check( FLAG_DRIVER ))
			{
				List< byte[] > list = new List< byte[] >();
				for (int i = 0; i < circuitLearning_.Length; ++i )
				{
					// Values are narrowed to bytes.
					list.Add( new byte[]{ ( byte )i , ( byte )circuitLearning_[ i ]} );
				}
				StreamUtil.WriteInt( os , list.Count );
				for (int i = 0; i < list.Count; ++i )
				{
					StreamUtil.WriteByte( os , list[ i ][ 0 ] );
					StreamUtil.WriteByte( os , list[ i ][ 1 ] );
				}
			}

			if ( Check( FLAG_DRIVER ) || Check( FLAG_MECHANIC ))
			{
				List< int > list = new List< int >();
				// Only held skills (level 0 or more) are written, each as id, level and last put
				// time.
				for (int i = 0; i < skillLevels_.Length; ++i )
				{
					if ( skillLevels_[ i ] >= 0 )
						list.Add( i );
				}
				StreamUtil.WriteInt( os , list.Count );
				for (int i = 0; i < list.Count; ++i )
				{
					StreamUtil.WriteInt( os , list[ i ] );
					StreamUtil.WriteInt( os , skillLevels_[ list[ i ] ] );
					StreamUtil.WriteLong( os , lastPutSkillTime_[ list[ i ] ]);
				}
				StreamUtil.WriteInt( os , reservePutSKillId_ );
				StreamUtil.WriteInt( os , reservePutSkillDelay_ );
			}
		}

		/// <summary>
		/// NewGame runs first, so every field absent from the stream gets its fresh value before
		/// stored fields overwrite it. team_ is resolved later by DeserializeFinal from the queued
		/// id.
		/// </summary>
		public override void Deserialize(java.io.InputStream stream)
		{
			type_ = StreamUtil.ReadInt( stream );
			
			if ( type_ == TYPE_RECYCLE )
				return;

			if ( type_ == TYPE_CREATE )
			{
				id_ = StreamUtil.ReadInt( stream );
				head_ = StreamUtil.ReadInt( stream );
				gender_ = StreamUtil.ReadInt( stream );
				body_ = StreamUtil.ReadArray< int[] >( stream , 4 );
				talk_ = StreamUtil.ReadInt( stream );
				flag_ = StreamUtil.ReadInt( stream );
			}
			NewGame();
			int team = StreamUtil.ReadInt( stream );
			deserializeBuffer_.Enqueue( team );
			state_ = StreamUtil.ReadShort( stream );
			new_ = StreamUtil.ReadBoolean( stream );
			// Same precedence as in Serialize; team -1 here matches a null team_ there.
			if ( !Check( FLAG_SPECIAL ) && ((team == -1 || team == 0)) || type_ == TYPE_CREATE )
			{
				status_ = new int[ STATUS_END ];
				for(var i=0;i< status_.Length;++i )
					status_[ i ] = StreamUtil.ReadShort( stream );
				trainingStatus_ = new int[ STATUS_END ];
				for(var i=0;i< trainingStatus_.Length;++i )
					trainingStatus_[ i ] = StreamUtil.ReadShort( stream );
				energy_ = StreamUtil.ReadShort( stream );
				energyHealTime_ = StreamUtil.ReadLong( stream );
				contract_ = StreamUtil.ReadShort( stream );
	
				offerTime_ = StreamUtil.ReadLong( stream );
				isOffer_ = StreamUtil.ReadBoolean( stream );
				contractLastCheckTime_ = StreamUtil.ReadLong( stream );
	
				level_ = StreamUtil.ReadInt( stream );
				layoffWaitTime_ = StreamUtil.ReadLong( stream );
				raceRecord_ = new java.util.Vector();
				var rvsl = StreamUtil.ReadShort( stream );
				for ( int i = 0; i < rvsl; ++i )
				{
					int entry  = StreamUtil.ReadInt( stream );
					int rank = StreamUtil.ReadShort( stream );
					raceRecord_.AddElement( new int[]{ entry , rank } );
				}
				if ( Check( FLAG_DRIVER ) )
				{
					entryCount_ = StreamUtil.ReadInt( stream );
					entryWin_ = StreamUtil.ReadInt( stream );
					sponsorPoint_ = StreamUtil.ReadInt( stream );
					prizeTotal_ = StreamUtil.ReadInt( stream );
				}
			}
			if ( Check( FLAG_DRIVER ))
			{
				// A team of -1 reads no aura block, matching the GetTeamId() == 0 test in
				// Serialize.
				if ( team == 0 || type_ == TYPE_CREATE)
				{
					auraLevel_ = StreamUtil.ReadByte( stream );
					auraBuf_ = StreamUtil.ReadInt( stream );
					useAuraType_ = StreamUtil.ReadByte( stream );
					useAuraLevel_ = StreamUtil.ReadByte( stream );
					delayAuraLevel_ = StreamUtil.ReadByte( stream );
					delayAuraWait_ = StreamUtil.ReadByte( stream );
					useAuraFrame_ = StreamUtil.ReadShort( stream );
				}
			}
			audienceHope_ = StreamUtil.ReadInt( stream );
			fans_ = StreamUtil.ReadInt( stream );
			fanGauge_ = StreamUtil.ReadInt( stream );
			fansComplete_ = StreamUtil.ReadBoolean( stream );
	
			totalGift_ = StreamUtil.ReadInt( stream );
			giftCount_ = StreamUtil.ReadArray< int[] >( stream , 4 );

			if ( Check( FLAG_DRIVER ) || Check( FLAG_MECHANIC ))
			{
				statusInit_ = StreamUtil.ReadArray< int[] >( stream , 4 );
				exp_ = StreamUtil.ReadInt( stream );
				decideLevel_ = StreamUtil.ReadBoolean( stream );
				tension_ = StreamUtil.ReadInt( stream );
				tensionR_ = StreamUtil.ReadFloat( stream );
				tensionReviseValue_ = StreamUtil.ReadInt( stream );
				tensionReviseTime_ = StreamUtil.ReadLong( stream );
				// Read only when save_.ints[13] is 2 or more; SerializeUpload writes that same
				// slot as its version field.
				if ( apdat_.save_.ints[ 13 ] >= 2 )
					employCount_ = StreamUtil.ReadInt( stream );
			}

			if ( Check( FLAG_DRIVER ))
			{
				int num = StreamUtil.ReadInt( stream );
				for (int i = 0; i < num; ++i )
				{
					int k = StreamUtil.ReadByte( stream );
					int v = StreamUtil.ReadByte( stream );
					// Entries whose index is past the current circuit count are dropped.
					if ( k < circuitLearning_.Length )
						circuitLearning_[ k ] = v;
				}

			}

			if ( Check( FLAG_DRIVER ) || Check( FLAG_MECHANIC ))
			{
				// Both skill arrays are rebuilt, so skills absent from the stream end up unheld.
				lastPutSkillTime_ = new long[ apdat_.skillData_.Length ];
				skillLevels_ = new int[ apdat_.skillData_.Length ];
				Util.ArrayInit( skillLevels_ , -1 );
				int num = StreamUtil.ReadInt( stream );
				for (int i = 0; i < num; ++i )
				{
					int k = StreamUtil.ReadInt( stream );
					int l = StreamUtil.ReadInt( stream );
					long t = StreamUtil.ReadLong( stream );
					skillLevels_[ k ] = l;
					lastPutSkillTime_[ k ] = t;
				}
				reservePutSKillId_ = StreamUtil.ReadInt( stream );
				reservePutSkillDelay_ = StreamUtil.ReadInt( stream );
			}

			// Re-grants missing firstSkills_ at level 0, but skips a TYPE_SKILL entry once two or
			// more TYPE_SKILL skills are already held.
			if ( firstSkills_ != null )
			{
				int equipNum = 0;
				for (int i = 0; i < skillLevels_.Length; ++i )
				{
					if ( skillLevels_[ i ] != -1 &&
						apdat_.skillData_[ i ].type_ == SkillData.TYPE_SKILL )
						equipNum += 1;
				}
				for ( int i = 0; i < firstSkills_.Length; ++i )
				{
					int sid = firstSkills_[ i ];
					if ( apdat_.skillData_[ sid ].type_ == SkillData.TYPE_SKILL && equipNum >= 2 )
						continue;
					if ( skillLevels_[ sid ] == -1 )
						skillLevels_[ sid ] = 0;
				}
			}

			AcquireAbilities();

			if ( Check( FLAG_FORCE_AUDIENCE ))
				audienceHope_ = firstAudienceHope_;

			// When save_.ints[13] is below 6, an audience character keeps half its gain above
			// firstAudienceHope_: 100 first and 160 saved give 130.
			if (apdat_.save_.ints[ 13 ] < 6 && this.Check( FLAG_AUDIENCE ))
				audienceHope_ = (firstAudienceHope_ + ((audienceHope_ - firstAudienceHope_) / 2));
			ResetLevelUpStatusRange();
		}
		
		/// <summary>
		/// Makes every ability in the role's table held (at least level 0) and drops abilities that
		/// appear only in the other role's table. With both flags the mechanic tables win because
		/// they are assigned last; with neither flag nothing changes.
		/// </summary>
		void AcquireAbilities()
		{
			SkillData[] need = null;
			SkillData[] remove = null;
			if ( Check( FLAG_DRIVER ) )
			{
				need = apdat_.driverAbilities_;
				remove = apdat_.mechanicAbilities_;
			}
			if ( Check( FLAG_MECHANIC ))
			{
				need = apdat_.mechanicAbilities_;
				remove = apdat_.driverAbilities_;
			}
			if ( need == null )
				return;

			foreach( var it in need )
			{
				if ( skillLevels_[ it.id_ ] == -1 )
					skillLevels_[ it.id_ ] = 0;
			}
			foreach( var it in remove )
			{
				// Abilities present in both tables are kept.
				if ( Util.Search( need , it , 0 , -1 ) != -1 )
					continue;
				if ( skillLevels_[ it.id_ ] != -1 )
					skillLevels_[ it.id_ ] = -1;
			}
		}

		/// <summary>
		/// Must run once per Deserialize call, in the same order, after apdat_.teamData_ is set; it
		/// dequeues the team id and looks the team up by index. Recycled entries neither enqueue
		/// nor dequeue.
		/// </summary>
		public void DeserializeFinal()
		{
			if ( type_ == TYPE_RECYCLE )
				return;

			int team = deserializeBuffer_.Dequeue();
			this.team_ = null;
			if ( team != -1 )
				this.team_ = apdat_.teamData_[ team ];
		}

		/// <summary>
		/// Returns the index of the group whose driver, or one of whose mechanics, has this id, or
		/// -1.
		/// </summary>
		public int GetGroup()
		{
			for (int idx = 0 ; idx < apdat_.groups_.Length ; ++idx )
			{
				game.Group group = apdat_.groups_[ idx ];
				if ( group.driver_ == id_ )
					return idx;
				for (int i2 = 0 ; i2 < group.mechanic_.Size() ; i2 += 1 )
				{
					if ((( group.mechanic_.ElementAt( i2 ) as JInteger )).IntValue() == id_ )
						return idx;
				}
			}
			return -1;
		}
		
		public override int GetTiming()
		{
			return timing_;
		}
		
		public override bool CheckTerm()
		{
			// A passing terms script also finds the character and runs its exec script with name_.
			bool result = apdat_.CheckTermScript( termsScript_ );
			if ( result )
				Find();
			return result;
		}
		
		public override bool CheckNotFind()
		{
			return state_ == STATE_UNFINDED;
		}
		
		public void Find()
		{
			ChangeState( STATE_FINDED );
			apdat_.ExecuteScript( execsScript_ , true , name_ );
		}
		
		public bool CheckLevelMax()
		{
			return level_ >= LEVEL_MAX;
		}

		public int GetContractCost()
		{
			// Negative costs are returned as they are, without rounding.
			if( firstCost_ < 0 )
				return firstCost_;
			int cost = firstCost_;
			return main.Util.GetRoundValue(cost);
		}

		public int GetReContractCost()
		{
			int cost = GetContractCost();
			// Half the contract cost, rounded again.
			return main.Util.GetRoundValue( cost / 2 );
		}
		
		/// <summary>
		/// Packs entry, circuit and rank into one code (entry 3, circuit 12, rank 1 gives 31201)
		/// and counts repeats. Circuit and rank must stay below 100 to keep codes distinct, and
		/// ranks of 0 or less are ignored.
		/// </summary>
		public void AddRaceRecord( int entry , int circuit , int rank )
		{
			if ( rank <= 0 )
				return;

			int code = entry * 10000 + circuit * 100 + rank;
			for (int i = 0; i < raceRecord_.Size(); ++i )
			{
				int[] elem = (int[])raceRecord_.ElementAt( i );
				if ( elem[0] == code )
				{
					elem[1]++;
					return;
				}
			}
			raceRecord_.AddElement( new int[]{ code , 1 } );
		}

		public bool CheckOffer()
		{
			return isOffer_;
		}

		/// <summary>
		/// Moves the held aura into use and restarts the in-use frame counter.
		/// </summary>
		public void UseAura( int type )
		{
			useAuraType_ = type;
			useAuraLevel_ = auraLevel_;
			auraLevel_ = -1;
			auraBuf_ = 0;
			useAuraFrame_ = 0;
		}

		/// <summary>
		/// Base level from the average effective stat: below 200 blue, below 500 red, else silver,
		/// so an average of 350 gives 1.
		/// </summary>
		int GetAuraLevelBase()
		{
			int status = 0;
			for (int i = 0; i < MAIN_STATUS.Length; ++i )
				status += GetStatus( MAIN_STATUS[ i ]);
			status /= MAIN_STATUS.Length;
			int level = -1;
			if ( status < 200 )
				level = 0;
			else if ( status < 500)
				level = 1;
			else
				level = 2;
			return level;
		}

		public void PutAura( bool bonus = false , int wait = -1 )
		{
			int level = GetAuraLevelBase();
			// A bonus raises the base one step, capped at rainbow.
			if ( bonus == true )
				level = AppData.Clamp( level + 1 , AURA_BLUE , AURA_RAINBOW );
			PutAura( level , bonus , wait );
		}

		/// <summary>
		/// Stamps the group's last put time and then takes one of three paths. A held aura rises
		/// one level; an aura in use only fills auraBuf_ to one below GetAuraBufMax; otherwise a
		/// new aura is scheduled with a delay.
		/// </summary>
		public void PutAura( int level , bool bonus = false, int wait = -1 )
		{
			game.Human h = apdat_.SearchHuman( id_ );
			int groupIdx = GetGroup();
			if ( groupIdx != -1 )
			{
				apdat_.groups_[ groupIdx ].lastPutAuraTime_ = AppData.GetTimeMillis();
			}

			if ( auraLevel_ != -1 )
			{
				int maxLevel = AURA_RAINBOW;
				// When a level is given, the cap is the base level plus one, and the given level
				// is then replaced by one above the held level. Held 1 with base 1 gives cap 2, so
				// the new level is 2.
				if ( level != -1 )
					maxLevel = AppData.ClampMax( GetAuraLevelBase() + 1 , AURA_RAINBOW );
				level = AppData.ClampMax( auraLevel_ + 1 , maxLevel );
				auraBuf_ = 0;
				if ( auraLevel_ < level )
				{
					// With a wait, the raise is deferred into delayAuraLevel_. Otherwise it
					// applies now, and the on-screen human, if found, gets bubble 0 for a bonus or
					// 23 otherwise.
					if ( wait != -1 )
					{
						delayAuraLevel_ = level;
						delayAuraWait_ = wait;
						auraBuf_ = 0;
					}
					else
					{
						auraLevel_ = level;
						if ( h != null )
						{
							if ( bonus )
								h.SetFukidashi( 0 , 40 , 20 , 0 );
							else
								h.SetFukidashi( 23 , 40 , 20 , 0 );
						}
					}
				}
			}
			else if ( useAuraType_ != -1 )
			{
				//オーラ主が使用中のとき
				auraBuf_ = GetAuraBufMax() - 1;
			}
			else
			{
				if ( wait == -1 )
					wait = 40 + Util.Random( 40 );
				if ( level == -1 )
				{
					level = GetAuraLevelBase();
					if ( bonus == true )
						level = AppData.Clamp( level + 1 , AURA_BLUE , AURA_RAINBOW );
				}
				delayAuraLevel_ = level;
				delayAuraWait_ = wait;
				auraBuf_ = 0;
			}
		}
		
		public int GetAuraBufMax()
		{
			return 1000000;
		}

		/// <summary>
		/// Uses its own color unless -1; otherwise the team's color, falling back to team 0's color
		/// for team-less characters, or 0 when there is no team data.
		/// </summary>
		public int GetColor()
		{
			if ( color_ != -1 )
				return color_;
			int ret = 0;
			if ( apdat_.teamData_ != null )
			{
				ret = apdat_.teamData_[ 0 ].color_;
			}
			if ( team_ != null )
			{
				ret = team_.color_;
			}
			return ret;
		}
		
		/// <summary>
		/// Sets all six status values to 1000.
		/// </summary>
		public void mrnt()
		{
			status_[ 0 ] = 1000;
			status_[ 1 ] = 1000;
			status_[ 2 ] = 1000;
			status_[ 3 ] = 1000;
			status_[ 4 ] = 1000;
			status_[ 5 ] = 1000;
		}
		
		/// <summary>
		/// Applies the skill bonus percentage s twice: a flat 2s (with the part above 30 halved),
		/// then s percent of that result. Status 100 with s 20: 40 becomes 35, giving 135, and +27
		/// gives 162.
		/// </summary>
		public int GetStatus( int statusId )
		{
			int ret = status_[ statusId ];
			SkillData.Script st = SkillData.Script.None;
			if (statusId == STATUS_STR )
				st = SkillData.Script.Vit;
			if (statusId == STATUS_INT )
				st = SkillData.Script.Int;
			if (statusId == STATUS_TEC )
				st = SkillData.Script.Tec;
			if (statusId == STATUS_AGI )
				st = SkillData.Script.Agi;
			if (statusId == STATUS_ANALYSIS )
				st = SkillData.Script.Analysis;
			if (statusId == STATUS_CHR )
				st = SkillData.Script.Chr;
			if ( st != SkillData.Script.None )
			{
				int s = GetSkillValue( st , true );
				int sum = s * 2;
				if ( sum > 30 )
					sum = 30 + (sum - 30) / 2;
				ret += sum;
				ret += ( ret * s ) / 100;
			}
			return ret;
		}
		
		/// <summary>
		/// Average of strength, technique and agility, skill bonuses included.
		/// </summary>
		public int GetDrivePower()
		{
			return ( GetStatus( 0 ) + GetStatus( 2 ) + GetStatus( 1 ) ) / 3;
		}

		/// <summary>
		/// The gift count is softened (halved above 20, again above 40, capped at 60), turned into
		/// 20 plus 5 per gift, then halved above 50, 100, 150 and 200. 10 gifts give 70, then 60;
		/// 30 gifts soften to 25, give 145, then 97.
		/// </summary>
		public int GetFanGaugeMax()
		{
			//ギフト数
			int gs = totalGift_;
			if ( gs > 20 )
				gs = 20 + ( gs - 20 ) / 2;
			if ( gs > 40 )
				gs = 40 + ( gs - 40 ) / 2;
			gs = AppData.ClampMax( gs , 60 );

			//ギフト効果
			int result = 20 + gs * 5;

			//強烈な負荷
			if ( result > 50 )
				result = 50 + ( result - 50) / 2;
			if ( result > 100 )
				result = 100 + ( result - 100) / 2;
			if ( result > 150 )
				result = 150 + ( result - 150) / 2;
			if ( result > 200 )
				result = 200 + ( result - 200) / 2;

			return result;
		}
		
		/// <summary>
		/// Uses the same softened gift count as a percentage bonus, so hope 200 with 25 gives 250.
		/// </summary>
		public int GetHope()
		{
			//ギフト数
			int gs = totalGift_;
			if ( gs > 20 )
				gs = 20 + ( gs - 20 ) / 2;
			if ( gs > 40 )
				gs = 40 + ( gs - 40 ) / 2;
			gs = AppData.ClampMax( gs , 60 );
			
			//倍率計算
			int result = audienceHope_ * ( 100 + gs ) / 100;

			return result;
		}
		
		/// <summary>
		/// Audience characters gain 4 to 9 fans and others 1, clamped to the room left below
		/// GetFansMax; returns the amount added.
		/// </summary>
		public int FanUp()
		{
			int plus = 4 + Util.Random( 6 );
			if ( !Check( FLAG_AUDIENCE ))
				plus = 1;
			plus = AppData.ClampMax( plus , GetFansMax() - fans_ );
			fans_ += plus;

			return plus;
		}
		
		public game.DataPack RandomGift()
		{
			List< int > candidate = new List< int >();

			//ファン数上限到達時の完了ギフト
			apdat_.save_.ints[ 110 ] += 1;
			// Completion gift once fans reach the maximum; this method does not set fansComplete_
			// itself.
			if ( fans_ >= GetFansMax() && !fansComplete_ && audienceCompGift_[ 0 ] != -1 )
			{
				return new game.DataPack( apdat_.itemData_[ audienceCompGift_[ 0 ]] ).SetOption( audienceCompGift_[ 1 ] , 1 );
			}
			
			//2回目以降は確率で特別アイテム
			if ( apdat_.save_.ints[ 110 ] >= 2 )
			{
				// From the second call on, the item at index RACEAURA_SPEED may be offered when
				// its stock is empty, save_.lngs[12] is positive and no entry in
				// apdat_.audienceGifts_ already holds it.
				ItemData item = apdat_.itemData_[ RACEAURA_SPEED ];
				if ( item.GetStock() <= 0 && apdat_.save_.lngs[ 12 ] > 0 )
				{
					int num = 0;
					for ( int i = 0; i < apdat_.audienceGifts_.Count; ++i )
					{
						game.DataPack pack = ( game.DataPack )apdat_.audienceGifts_[ i ][ 1 ];
						if ( ( object )pack.Get< ItemData >() == ( object )item )
							num += 1;
					}
					if ( num <= 0 )
					{
						long res = AppData.GetTimeMillis() - apdat_.save_.lngs[ 12 ];
						// Time since save_.lngs[12], minus 12 hours, is mapped by Graph.Easing
						// from 0 to 30 over a one-day span and used as a percent chance.
						int val = ( int )bririlin.unity.graph.Graph.Easing( 0L , 30L , 1000L * 60 * 60 * 24 , res - ( 1000L * 60 * 60 * 12 ));
						if ( Util.Random( 100 ) < val )
						{
							return new game.DataPack( item ).SetOption( 1 );
						}
					}
				}
			}

			//１回目は最初のギフト
			if ( this.totalGift_ == 0 && audienceGift_.Length > 0 )
			{
				int[] pair = audienceGift_[ 0 ];
				return new game.DataPack( apdat_.itemData_[ pair[ 1 ]]).SetOption( pair[ 3 ] );
			}

			// Milestone pass: the first row whose fan threshold is reached and that was not yet
			// given becomes the only candidate.
			for ( int i = 0; i < audienceGift_.Length; ++i )
			{
				int[] pair = audienceGift_[ i ];
				if ( pair[ 1 ] == -1 || pair[ 0 ] == -1 )
					continue;
				if ( this.fans_ >= pair[ 0 ] && giftCount_[i] == 0 )
				{
					candidate.Add( i );
					break;
				}
			}
			// Otherwise every row with threshold -1 and an item joins the pool.
			if ( candidate.Count == 0 )
			{
				for ( int i = 0; i < audienceGift_.Length; ++i )
				{
					int[] pair = audienceGift_[ i ];
					if ( pair[ 1 ] == -1 || pair[ 0 ] != -1 )
						continue;
					candidate.Add( i );
				}
			}
			if ( candidate.Count == 0 )
				return null;
			
			int allWeight = 0;
			foreach ( int i in candidate )
			{
				int[] pair = audienceGift_[ i ];
				allWeight += pair[ 2 ];
			}
			if ( allWeight <= 0 )
				return null;

			// Weighted pick: weights 30 and 70 give the first row for draws 0 to 29 and the second
			// for draws 30 to 99.
			int randomWeight = Util.Random( allWeight );
			allWeight = 0;
			foreach ( int i in candidate )
			{
				int[] pair = audienceGift_[ i ];
				allWeight += pair[ 2 ];
				if ( randomWeight < allWeight )
				{
					giftCount_[ i ] += 1;
					return new game.DataPack( apdat_.itemData_[ pair[ 1 ]] ).SetOption( pair[ 3 ] );
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Computes (2a + a*a/300)/6 from effective IQ a, so a = 150 gives 62. A limit halves the
		/// part above it and again the part above twice it, so limit 40 turns 62 into 51.
		/// </summary>
		public int GetExpInt( int limit = -1)
		{
			int add = GetStatus( STATUS_INT );
			int result = ( add * 2 + ( add * add / 300 )) / 6;
			if ( limit != -1 )
			{
				if ( result > limit )
					result = limit + ( result - limit ) / 2;
				if ( result > limit * 2 )
					result = ( limit * 2 ) + ( result - limit * 2 ) / 2;
			}
			return result;
		}
		
		/// <summary>
		/// Returns -1 at GetLevelMax, otherwise looks up the table by level - 1. Past the table the
		/// last step repeats linearly: with 50 entries, level 55 needs the last entry plus 5 gaps,
		/// which needs at least two entries.
		/// </summary>
		public int GetNextExp()
		{
			if ( level_ >= GetLevelMax() )
				return -1;
			
			int grow = level_ - 1;
			if ( grow < AppData.nextExpTable_.Length )
			{
				return AppData.nextExpTable_[ grow ];
			}
			
			//増加量算出
			int gap = AppData.nextExpTable_[ AppData.nextExpTable_.Length - 1] - AppData.nextExpTable_[ AppData.nextExpTable_.Length - 2 ];
			int result = AppData.nextExpTable_[ AppData.nextExpTable_.Length - 1 ] + ( grow - AppData.nextExpTable_.Length + 1 ) * gap;
			return result;
		}
		
		public int GetLevelMax()
		{
			// Returns 150, the value of RACEAURA_SPEED, which is separate from LEVEL_MAX.
			return RACEAURA_SPEED;
		}
		
		public void LevelUp()
		{
			level_ += 1;

			int maxLevel = 0;
			// Potential 0 or less gives 15, each further two points add 15 up to 75, and above 8
			// gives 90.
			if ( potential_ <= 0 )
				maxLevel = 15;
			else if ( potential_ <= 2 )
				maxLevel = 30;
			else if ( potential_ <= 4 )
				maxLevel = 45;
			else if ( potential_ <= 6 )
				maxLevel = 60;
			else if ( potential_ <= 8 )
				maxLevel = 75;
			else
				maxLevel = 90;

			//ステータスアップ
			int total = 0;
			for (int i = 0; i < MAIN_STATUS.Length; ++i )
			{
				int s = MAIN_STATUS[ i ];
				int min = lvupStatusRange_[ s ][ 0 ];
				int max = lvupStatusRange_[ s ][ 1 ];
				// A range of 3 to 5 with maxLevel 45 becomes 1 to 2 past level 45 and 0 to 1 past
				// level 90.
				if ( level_ > maxLevel )
				{
					min /= 2;
					max = AppData.ClampMin( max / 2 , min + 1 );
				}
				if ( level_ > maxLevel * 2 )
				{
					min /= 2;
					max = AppData.ClampMin( max / 2 , min + 1 );
				}
				int add = min + Util.Random( max - min + 1 );
				status_[ s ] += add;
				total += add;
			}

			//全振りした場合のダミーで、１つは加算する
			if ( total <= 0 )
			{
				int index = Util.Random( MAIN_STATUS.Length );
				int index2 = MAIN_STATUS[ index ];
				status_[ index2 ] += 1;
			}

			//エネルギー全快
			if ( energy_ < GetEnergyMax() )
			{
				energy_ = GetEnergyMax();
			}
			
			//ユーザドライバーだったらレベル修正
			if ( team_ == apdat_.teamData_[ 0 ] )
			{
				apdat_.UpdateAvgLevel();
			}
		}
		
		/// <summary>
		/// Three cached arrays of length 0, 1 and 2, so the result length equals the skill count
		/// without a new allocation. Each call overwrites them, so a caller that keeps a result
		/// must copy it.
		/// </summary>
		int[][] GetSkillSlots_skillSlots_;
		int[] GetSkillSlots_skillSlotBuffer_ = new int[ SKILL_MAX ];
		public int[] GetSkillSlots()
		{
			if ( GetSkillSlots_skillSlots_ == null )
			{
				GetSkillSlots_skillSlots_ = new int[ 3 ][];
				for (int i = 0; i < GetSkillSlots_skillSlots_.Length ; ++i )
					GetSkillSlots_skillSlots_[ i ] = new int[ i ];
			}

			Util.ArrayInit( GetSkillSlots_skillSlots_ , -1 );
			Util.ArrayInit( GetSkillSlots_skillSlotBuffer_ , -1 );

			int set = 0;
			if ( Check( FLAG_DRIVER ) || Check( FLAG_MECHANIC ))
			{
				// Takes held TYPE_SKILL skills in id order, at most SKILL_MAX of them.
				for ( int i = 0; i < skillLevels_.Length && set < GetSkillSlots_skillSlotBuffer_.Length; ++i )
				{
					if ( skillLevels_[ i ] == -1 )
						continue;
					if ( apdat_.skillData_[ i ].type_ != SkillData.TYPE_SKILL )
						continue;
					GetSkillSlots_skillSlotBuffer_[ set ] = i;
					set++;
				}
			}
			if ( set > 0 )
				System.Array.Copy( GetSkillSlots_skillSlotBuffer_ , 0 , GetSkillSlots_skillSlots_[ set ] , 0 , set );
			return GetSkillSlots_skillSlots_[ set ];
		}
		
		/// <summary>
		/// Returns the bonus above a base of 100 from this skill's level; level 0 adds nothing. For
		/// debug skills on team 0 with a matching role, skill flag 8 adds 100, or a level-0 skill
		/// gets its level 9 value.
		/// </summary>
		public int GetSkillValue( SkillData skill , bool includeTeamSkill = true )
		{
			int value = 100;
			if (skillLevels_[ skill.id_ ] > 0 )
				value = SkillData.AddValue( skill , value , skill.GetValue( (int)skillLevels_[ skill.id_ ]) );

			//デバッグ用
			if ( skill != null && skill.debug_ && GetTeamId() == 0 )
			{
				if ( BitUtil.Check( skill.learners_ , SkillData.LEARN_DRIVER ) && Check( FLAG_DRIVER ) ||
					BitUtil.Check( skill.learners_ , SkillData.LEARN_MECHANIC ) && Check( FLAG_MECHANIC ))
				{
					if ( skill.Check( 8 ))
					{
						value = SkillData.AddValue( skill , value , 100 );
					}
					else if ( skillLevels_[ skill.id_ ] == 0 )
					{
						value = SkillData.AddValue( skill , value , skill.GetValue( 9 ) );
					}
				}
			}

			return value - 100;
		}
		
		/// <summary>
		/// Adds every held skill with this script through SkillData.AddValue, plus the team-wide
		/// value for team 0 when asked, and returns the excess over 100, so 0 means no effect.
		/// Debug skills the role can learn count as level 9 on team 0.
		/// </summary>
		public int GetSkillValue( SkillData.Script script , bool includeTeamSkill = true )
		{
			if ( script == SkillData.Script.None )
				return 0;
			
			int value = 100;
			for (int i = 0; i < skillLevels_.Length; ++i )
			{
				int level = skillLevels_[ i ];
				SkillData skill = apdat_.skillData_[ i ];
				if ( skill != null && skill.debug_ && GetTeamId() == 0 )
				{
					if ( BitUtil.Check( skill.learners_ , SkillData.LEARN_DRIVER ) && Check( FLAG_DRIVER ) ||
						BitUtil.Check( skill.learners_ , SkillData.LEARN_MECHANIC ) && Check( FLAG_MECHANIC ))
					{
						level = 9;
					}
				}
				if( level <= 0 )
					continue;

				if ( skill != null && skill.script_ == script )
				{
					value = SkillData.AddValue( script , value , skill.GetValue( level ) );
				}
			}
			if ( GetTeamId() == 0 && includeTeamSkill )
			{
				value = SkillData.AddValue( script , value , apdat_.GetSkillValue( script ));
			}
			return value - 100;
		}
		
		public int GetSkillValue( CarData car , bool includeTeamSkill = true )
		{
			// Each body style maps to a car-type script; any other style gives 0.
			if ( car.bodyStyle_ == BodyStyleData.ID_GT )
				return GetSkillValue( SkillData.Script.GTCar , includeTeamSkill );
			if ( car.bodyStyle_ == BodyStyleData.ID_SPORTS )
				return GetSkillValue( SkillData.Script.SportsCar , includeTeamSkill );
			if ( car.bodyStyle_ == BodyStyleData.ID_RACING )
				return GetSkillValue( SkillData.Script.RacingCar , includeTeamSkill );
			if ( car.bodyStyle_ == BodyStyleData.ID_RALLY )
				return GetSkillValue( SkillData.Script.RallyCar , includeTeamSkill );
			return 0;
		}
		
		public int GetSkillValue( PartsData parts , bool includeTeamSkill = true )
		{
			// The part type picks the script through PartsTypeData.PARTS_SCRIPT.
			return GetSkillValue(PartsTypeData.PARTS_SCRIPT[ parts.type_ ] , includeTeamSkill );
		}
		
		/// <summary>
		/// 24 plus half the levels above 1, with the bonus above 25 halved and the total capped at
		/// 99; level 61 gives 24 + 27 = 51.
		/// </summary>
		public int GetEnergyMax()
		{
			int ret = 24;
			int growBonus = ( level_ - 1 ) / 2;
			if ( growBonus > 25 )
				growBonus = 25 + ( growBonus - 25 ) / 2;
			return AppData.ClampMax( ret + growBonus , LEVEL_MAX );
		}
		
		public long GetEnergyHealTime()
		{
			int min = 1;
			// One energy point per minute.
			return min * 60 * 1000;
		}
		
		/// <summary>
		/// Adds one point per whole elapsed minute up to the maximum and advances energyHealTime_
		/// by whole minutes only, keeping the remainder: 150 seconds at 20 of 24 adds 2 and carries
		/// 30 seconds. A future time is pulled back to now, and at full energy the clock restarts
		/// at now, so time spent full is not banked.
		/// </summary>
		public void UpdateEnergy()
		{
			long timeMillis = AppData.GetTimeMillis();
			if ( energyHealTime_ > timeMillis )
				energyHealTime_ = timeMillis;
			if ( energy_ < GetEnergyMax() )
			{
				long diff = timeMillis - energyHealTime_;
				int add = ( int )AppData.ClampMax(diff / GetEnergyHealTime() , (long)( GetEnergyMax() - energy_ ));
				if ( add > 0 )
				{
					energy_ += add;
				}
				energyHealTime_ += ( diff / GetEnergyHealTime() ) * GetEnergyHealTime();
			}
			if ( energy_ >= GetEnergyMax() )
			{
				energyHealTime_ = timeMillis;
			}
		}
		
		/// <summary>
		/// Compact format read by DeserializeUpload: version from save_.ints[13], UPLOAD_CODE,
		/// level, tension, six stats, then each skill above level 0 as a short id and a byte level.
		/// Level-0 skills are left out.
		/// </summary>
		public void SerializeUpload( java.io.OutputStream os )
		{
			List< int > skills = new List< int >();
			for ( int i = 0; i < skillLevels_.Length; ++i )
			{
				if ( skillLevels_[ i ] > 0 )
					skills.Add( i );
			}

			StreamUtil.WriteShort( os , ( short )apdat_.save_.ints[ 13 ] );
			StreamUtil.WriteByte( os , ( sbyte )UPLOAD_CODE );
			StreamUtil.WriteShort( os , ( short )level_ );
			StreamUtil.WriteInt( os , tension_ );
			for ( int i = 0; i < status_.Length; ++i )
				StreamUtil.WriteInt( os , status_[ i ]);
			StreamUtil.WriteByte( os , ( sbyte )skills.Count );
			for ( int i = 0; i < skills.Count; ++i )
			{
				StreamUtil.WriteShort( os , ( short )skills[ i ]);
				StreamUtil.WriteByte( os , ( sbyte )skillLevels_[ skills[ i ]]);
			}
		}
		
		/// <summary>
		/// Builds a created driver. NewGame runs first for a fresh driver layout, a wrong code byte
		/// throws, tension is read only from version 15 on, and skill ids outside the table are
		/// ignored.
		/// </summary>
		public void DeserializeUpload( java.io.InputStream stream )
		{
			type_ = TYPE_CREATE;
			flag_ = FLAG_DRIVER;
			NewGame();
			int version =  StreamUtil.ReadShort( stream );
			var bcode = StreamUtil.ReadByte( stream );
			if ( bcode != UPLOAD_CODE )
				throw new System.Exception( "ｷｬﾗｸﾀのﾃﾞｰﾀｺｰﾄﾞが不正:" + version + "," + bcode );
			level_ = StreamUtil.ReadShort( stream );
			if ( version >= 15 )
			{
				tension_ = StreamUtil.ReadInt( stream );
			}
			else
			{
				tension_ = TENSION_NORMAL;
			}
			for (int i = 0 ; i < status_.Length ; i += 1 )
			{
				status_[ i ] = StreamUtil.ReadInt( stream );
			}
			int ss = StreamUtil.ReadByte( stream );
			for (int i = 0 ; i < ss ; i += 1 )
			{
				int id = StreamUtil.ReadShort( stream );
				int lv = StreamUtil.ReadByte( stream );
				if ( id >= 0 && id < skillLevels_.Length )
					skillLevels_[ id ] = lv;
			}
		}
		
		/// <summary>
		/// Only normal, found, team-less characters with an offer qualify; mechanics also need the
		/// FLAG_EMPLOY bit in save_.ints[6].
		/// </summary>
		public bool CheckOfferList()
		{
			if ( type_ != TYPE_NORMAL )
				return false;
			if ( state_ == STATE_UNFINDED || team_ != null || !isOffer_ )
				return false;
			if ( Check( FLAG_MECHANIC ) && !BitUtil.Check( apdat_.save_.ints[ 6 ] , FLAG_EMPLOY ) )
				return false;
			return true;
		}

		public void AddOfferList()
		{
			// Marks the offer with the current time and clears the layoff wait.
			isOffer_ = true;
			offerTime_ = AppData.GetTimeMillis();
			layoffWaitTime_ = 0;
		}

		/// <summary>
		/// Returns false while less than the skill's put interval has passed since its last put,
		/// and -1 means no interval. A 30000 ms interval with the last put 10 seconds ago gives
		/// false.
		/// </summary>
		public bool CheckPutInterval( SkillData skill )
		{
			long prev = lastPutSkillTime_[ skill.id_ ];
			if ( skill.putInterval_ != -1 && AppData.GetTimeMillis() - prev < skill.putInterval_ )
				return false;
			return true;
		}
		
		public int GetFansMax()
		{
			return audienceMax_;
		}
		
		public int GetTeamId()
		{
			return team_ == null ? -1 : team_.id_;
		}

		/// <summary>
		/// Turns the angle by r modulo 360 and maps five times its sine to a band: up to -4 bad, up
		/// to 3 normal, up to 4.5 good, otherwise very good. It then adds the faded revise offset
		/// and clamps to the band range.
		/// </summary>
		public void AddTensionR( float r )
		{
			//時間経過補修
			int disturbance = 0;
			long border = 1 * 60 * 60 * 1000;
			long dist = AppData.GetTimeMillis() - tensionReviseTime_;
			if ( dist < border && tensionReviseValue_ > 0 )
			{
				disturbance = AppData.ClampMax( (int)bririlin.unity.graph.Graph.Easing( 1 , tensionReviseValue_ + 1 , border , dist ) , tensionReviseValue_ );
			}

			tensionR_ = ( tensionR_ + r ) % 360;
			
			//-4.4～4.4
			float sin = bririlin.unity.m3d4.util3d.FastMath.Sin( tensionR_ ) * 5;
			if ( sin <= -4 )
				tension_ = TENSION_BAD;
			else if ( sin <= 3 )
				tension_ = TENSION_NORMAL;
			else if ( sin <= 4.5f )
				tension_ = TENSION_GOOD;
			else
				tension_ = TENSION_VERY_GOOD;

			tension_ = AppData.Clamp( tension_ + disturbance , TENSION_VERY_BAD , TENSION_VERY_GOOD );
		}

		/// <summary>
		/// Fades the stored offset by the time since the last revise within one hour, stamps the
		/// current time, adds v to the offset and shifts tension_ by v directly.
		/// </summary>
		public void AddTensionRevise( int v )
		{
			long border = 1 * 60 * 60 * 1000;
			long dist = AppData.GetTimeMillis() - tensionReviseTime_;
			if ( dist < border && tensionReviseValue_ > 0 )
			{
				tensionReviseValue_ = AppData.ClampMax( ( int)bririlin.unity.graph.Graph.Easing( 1 , tensionReviseValue_ + 1 , border , dist ) , tensionReviseValue_ );
			}
			tensionReviseTime_ = AppData.GetTimeMillis();

			tensionReviseValue_ += v;
			tension_ = AppData.Clamp( tension_ + v , TENSION_VERY_BAD , TENSION_VERY_GOOD );
		}

		/// <summary>
		/// Finds a direction by scanning ahead in 10-degree steps for the first different band (1
		/// toward a higher band, -1 lower). It then turns the angle until GetTension reaches the
		/// band v above the current one and steps back while lower angles stay in that band.
		/// tension_ itself just rises by v, capped at very good.
		/// </summary>
		public void TensionUp( int v )
		{
			//回転方向ブレ
			int tc = GetTension( tensionR_ );
			int d = 0;
			for (int i = 0; i < 360 ; i += 10 )
			{
				int tc2 = GetTension( tensionR_ + i );
				if ( tc == tc2 )
					continue;
				if ( tc < tc2 )
					d = 1;
				else
					d = -1;
				break;
			}

			//目標テンションまで回転
			int b = AppData.ClampMax( GetTension( tensionR_ ) + v , TENSION_VERY_GOOD );
			for ( int idx = 0; idx < 360; ++idx )
			{
				int cutate = GetTension( tensionR_ );
				if ( cutate == b )
					break;
				tensionR_ = ( tensionR_ + idx * d ) % 360;
			}
			
			for ( int idx = 1; idx < 360; ++idx )
			{
				int cutate = GetTension( tensionR_ - idx );
				if ( cutate != b )
					break;
				tensionR_ = tensionR_ - idx;
			}

			tension_ = AppData.ClampMax( tension_ + v , TENSION_VERY_GOOD );
		}

		/// <summary>
		/// Band edges at -3, -1, 1 and 3 of five times the sine; TensionUp steers by this mapping.
		/// </summary>
		int GetTension( float r )
		{
			//-4.4～4.4
			float sin = bririlin.unity.m3d4.util3d.FastMath.Sin( r ) * 5;
			if ( sin < -3 )
				return TENSION_VERY_BAD;
			if ( sin < -1 )
				return TENSION_BAD;
			if ( sin < 1 )
				return TENSION_NORMAL;
			if ( sin < 3 )
				return TENSION_GOOD;
			return TENSION_VERY_GOOD;
		}

		public string GetOrganization()
		{
			// Falls back to name_ when organization_ is empty.
			if ( organization_.Length > 0 )
				return organization_;
			return name_;
		}

		/// <summary>
		/// Needs FLAG_EMPLOY and save_.ints[53] at least recruitEnv_; both role branches compare
		/// that same slot.
		/// </summary>
		public bool CheckOfferPass()
		{
			if ( !Check( FLAG_EMPLOY ))
				return false;
			if ( Check( FLAG_MECHANIC ))
			{
				var mvp = apdat_.save_.ints[ 53 ];
				if ( mvp < recruitEnv_ )
					return false;
			}
			else
			{
				var win = apdat_.save_.ints[ 53 ];
				if ( win < recruitEnv_ )
					return false;
			}
			return true;
		}

		/// <summary>
		/// Scales the cost by levels above 1 (lv). A positive cost becomes cost + lv*cost/100 +
		/// 2*lv*lv, so 1000 at level 11 gives 1300. A negative cost works on its magnitude as |c| +
		/// lv*|c|/40 + lv*lv/10, so -400 at level 11 gives -510. The result is then rounded.
		/// </summary>
		public int GetTrainingCost( TrainingData training )
		{
			int lvideal = level_ - 1;
			long ret;
			if ( training.cost_ < 0 )
			{     
				ret = System.Math.Abs( training.cost_ );
				ret = ret + ( lvideal * ret / 40 ) + ( lvideal * lvideal / 10 );
				ret *= -1;
			}
			else
			{
				ret = training.cost_ + ( lvideal * training.cost_ / 100 ) + ( lvideal * lvideal * 2 );
			}
			return main.Util.GetRoundValue( ( int)ret );
		}
	}
}
