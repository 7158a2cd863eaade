/*
 * Represents one figure on the map: a walking person, a vehicle, a carpenter, a special figure or
 * a chindon performer, as set by type_. In races it also holds a car's tuned stats and driving
 * state. The constructors fetch the shared AppData and Canvas singletons, then _init fills
 * defaults and _setup allocates the position history. SetCar derives the stat array from the car,
 * its parts and the driver, and SetPosition places the figure. ResetCornerSpeed precomputes a
 * speed limit for each corner of the race course. Script works through the queue of int[] commands
 * in script_, keeping some commands pending across calls.
 */
using System;							// デフォルトパッケージ
using System.IO;						// デフォルトパッケージ
using System.Text;						// デフォルトパッケージ
using System.Collections;				// コレクションパッケージ
using System.Collections.Generic;
using bririlin.unity.util;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using java.lang;
using java.util;
using main;
using data;
using game.map;
using bririlin.unity.math;					// BririlinMath

namespace game
{

	//==============================================================================
	//	class	Human
	//
	public partial class Human : dalviren.bsp.IBspObject
	{
// インスタンスフィールド	
		// 描画系
		private static main.AppData apdat_;			// @auto
		/// <summary>
		/// This field and apdat_ are static, so every constructor call reassigns the same shared
		/// references from the singletons' GetInstance.
		/// </summary>
		private static bririlin.unity.ui.Canvas canvas_;			// @auto

		/// <summary>
		/// type_ takes one of these values. TYPE_END equals the number of types before it. _setup
		/// branches on TYPE_VEHICLE and TYPE_CHINDON, and Script on TYPE_HUMAN, TYPE_CARPENTER and
		/// TYPE_CHINDON.
		/// </summary>
		public const int TYPE_HUMAN = 0;
		public const int TYPE_VEHICLE = 1;
		public const int TYPE_CARPENTER = 2;
		public const int TYPE_SPECIAL = 3;
		public const int TYPE_CHINDON = 4;
		public const int TYPE_END = 5;

		public bool debug_;
		public int id_;
		public int characterIndex_;
		public int type_;
		public float x_;
		public float y_;
		public float h_;
		public float vx_;
		public float vy_;
		public float nvx_;
		public float nvy_;
		public int dir_;
		public int delayDir_;
		public int delayDirCount_;
		public int frame_;
		public int flag_;
		public int headDir_;
		public int team_;
		public int color_;
		public int belong_;
		public int dataRank_;
		public int rank_;
		public int showRankWait_;
		public bool goal_;
		public bool goalReserve_;
		public int goalFrame_;
		public int goalTime_;
		public float goalCamX_;
		public float goalCamY_;
		public float goalX_;
		public float goalY_;
		public bool blowSpin_;
		public int blowTime_;
		public int blowScale_;
		public int blow_;
		public int jump_;
		public dalviren.bsp.BspKey bspKey_;
		public int acquireExpTotal_;
		public int acquireExp_;
		public int acquireExpAdd_;
		public int acquireExpFrame_;
		public int acquireExpValue_;
		public int acquireExpLast_;
		public int circleTime_;
		public int[][] acquireExpCount_;
		public int acquireExpHitCarWait_;
		public int acquireExpHitCarCount_;
		public int acquireExpHitObjWait_;
		public int acquireExpHitObjCount_;
		public int acquireCornerFailed_;
		public int attention_;
		public int attentionAdd_;
		public int attentionFrame_;
		public int startFrames_;
		public int rocketFrame_;
		public int rocketRatio_;
		public float rankDiffRevision_;
		public int rankDifRevChange_;
		public float betweenRevision_;
		public int betweenDistance_;
		public float startRevision_;
		public float learningRevision_;
		public bool isWind_;
		public int windFrame_;
		public int windEndFrame_;
		public int windLoopFrame_;
		public int[] shots_;
		public bool shooting_;

		/// <summary>
		/// corneringRevision_ takes one of these values and starts at CORNERINGREVISION_NONE in
		/// _init(type, charaIndex).
		/// </summary>
		public const int CORNERINGREVISION_NONE = 0;
		public const int CORNERINGREVISION_LOW = 1;
		public const int CORNERINGREVISION_MIDDLE = 2;
		public const int CORNERINGREVISION_HIGH = 3;
		public const int CORNERINGREVISION_TOP = 4;
		public const int CORNERINGREVISION_END = 5;
		public int corneringRevision_;
		public bool startCornering_;
		public int competeFrame_;
		public int competeSlow_;
		public const float COMPETESLOW_REVISION = 0.9f;

		public int drawX_;
		public int drawY_;
		public int[] lastOnMapChip_;
		public bool draw_;
		public data.Character driver_;
		public Group group_;
		public float rotate_;
		public float oldRapid_;
		public float rapid_;
		public float baseMaxRapid_;
		public Car car_;
		public int analyze_;
		public int oldAnalyzeDurability_;
		public int aubFrame_;
		public int aubFrameLength_;
		public int downForce_;
		public Human frontCar_;
		public Human backCar_;
		/// <summary>
		/// Number of calls after which an SCR_VISIT entry at a model-223 building crops money from
		/// it.
		/// </summary>
		public const int STARTDASH_LENGTH = 40;
		public int startDashFrame_;
		public bool startStraight_;
		public int grid_;
		public int targetSection_;
		public int targetSectionInLine_;
		public int targetSectionClipLine_;
		public int targetSectionOutLine_;
		public int targetSectionInLineBase_;
		public int targetSectionClipLineBase_;
		public int targetSectionOutLineBase_;
		public int smokeFrame_;
		public int geoFrame_;
		public int breakFrame_;
		public float accel_;
		public bool drift_;
		public int driftFrame_;
		public int driftDelay_;
		public float driftRotate_;
		public int driftSection_;
		public int cattleMutilation_;
		public form.RaceForm.Cow cow_;
		/// <summary>
		/// Used as an index into speck_; SetCar keeps that entry at 1 or more.
		/// </summary>
		public const int BSMOKE_RATIO = 25;
		public java.util.Vector route_;

		public const int STATE_NORMAL = 0;
		public const int STATE_HIDE = 1;
		public const int STATE_WORK = 2;
		public const int STATE_IDLE = 3;
		public const int STATE_ERASE = 4;
		public int state_;

		public int fukidashiTime_;
		public int fukidashiTimeMax_;
		public int fukidashiNo_;
		public int fukidashiDelay_;
		public int fukidashiArg_;
		public int drawFukidashiTime_;
		public int drawFukidashiTimeMax_;
		public int drawFukidashiNo_;
		public int drawFukidashiArg_;
		public const int FUKIDASHI_HEIGHT = 2;

		/// <summary>
		/// Opposite directions differ by exactly 2, which SCR_ROTATE relies on to detect a half
		/// turn.
		/// </summary>
		public const int DIR_UP = 0;
		public const int DIR_RIGHT = 1;
		public const int DIR_DOWN = 2;
		public const int DIR_LEFT = 3;

		/// <summary>
		/// Opcodes in slot 0 of each script_ entry. Script handles all fifteen; any other value is
		/// dropped. SCR_REMOVE makes Script return false.
		/// </summary>
		public const int SCR_MOVE = 0;
		public const int SCR_MOVE_STEP = 1;
		public const int SCR_MOVE_ROUTE = 2;
		public const int SCR_ROTATE = 3;
		public const int SCR_STATE = 4;
		public const int SCR_REMOVE = 5;
		public const int SCR_WAIT = 6;
		public const int SCR_FUKIDASHI = 7;
		public const int SCR_VISIT = 8;
		public const int SCR_VISIT_READY = 9;
		public const int SCR_HEAP_UP = 10;
		public const int SCR_HEAL = 11;
		public const int SCR_STUDY = 12;
		public const int SCR_CONSTRUCTION = 13;
		public const int SCR_CHINDON = 14;
		/// <summary>
		/// Queue of int[] commands; the head at index 0 is the command Script is currently running.
		/// </summary>
		public java.util.Vector script_;
		private int overwriteSeb_;
		/// <summary>
		/// Holds 1 while Script is processing an entry, and -1 at all other times.
		/// </summary>
		private int insertScriptIndex_;

		private int positionCheckIndex_;
		private int positionCheckListNum_;
		/// <summary>
		/// Ring buffers: an index to the next write slot, a count of filled slots up to the
		/// capacity, and rows of [x, y] pairs. _setup sizes positionList_ to 1 row for vehicles and
		/// 4 rows otherwise, and rotateList_ to 10 rows.
		/// </summary>
		private float[][] positionCheckList_;
		private int positionIndex_;
		private int positionListNum_;
		private float[][] positionList_;
		private int rotateIndex_;
		private int rotateListNum_;
		private float[][] rotateList_;

		public int paintNum_;
		public int paintCalcOffsetX_;
		public int paintCalcOffsetY_;
		public int headCenterX_;
		public int headCenterU_;
		public int headTopY_;
		public int headTopV_;
		public const float BASE_SPEED = 2.23f;
		public const float DEFAULT_SPEED = 2.23f;
		public long[] lapTime_;
		public int thisLap_;
		public bool startLine_;
		public bool measureTime_;
		public float movingLine_;
		public float movingPosition_;
		public float movingTotalPosition_;
		public int checkPoint_;
		public int checkPointLoop_;
		public Vector3D courseNormal_;
		public float attentionPosition_;
		public int changeLine_;
		public int changeLineTime_;
		public Human passCar_;
		public Human tackleCar_;
		public int tackleCount_;
		public int tackleWait_;
		public int tackleFinWait_;
		public int tackleSlowWait_;
		public int tacklePutCount_;
		public int changeLineWait_;
		public float lapTotalMovePosition_;
		public int turboFrame_;
		public int turboRatio_;
		public float nitroConsume_;
		public float nitroBuffer_;
		public int nitroPower_;
		public int nitroFrame_;
		public int nitroIgnitionFrame_;
		public int nitroIgnitionPower_;
		public int nitroResidualLength_;
		public int nitroResidualFrame_;
		public bool nitroSwitch_;
		public bool nitroSwitchFrame_;
		public float nitroBoostRotate_;
		public int nitroBoostDir_;
		public bool brakeLamp_;
		public int brakeLampFrame_;
		public int destroyRank_;
		public bool destroy_;
		public int destroyFrame_;
		public float damage_;
		public int orgDurability_;
		public int auraFrame_;
		public int workerControlCount_;
		public int aubTotal_;
		public bool lamp_;
		public bool lastSpurt_;
		public bool startStriaght_;
		public int hitSeFrame_;
		public float gridDashRatio_;
		public List<int[]> chindonFootPrint_;
		public int trackOffset_;
		public int chindonNumber_;
		public int chindonReadCnt_;
		public int chindonPlayCnt_;
		public int chindonTalkCnt_;
		public bool chindonCmEnd_;
		public bool chindonEnter_;
		public int adrenergicWait_;
		public int adrenergicBoost_;
		public const int ADRENERGIC_LENGTH = 15;
		public const int ADRENERGIC_WAIT = 100;
		public int escapeWait_;
		public int escapeBoost_;
		public const int ESCAPE_LENGTH = 15;
		public const int ESCAPE_WAIT = 100;
		public float sideBySideFrame_;
		public float sideBySidePower_;
		public int sideBySideBonus_;
		public Human sideBySideTarget_;
		public float aroundSideBySideBonus_;
		public int aroundSideBySideFrame_;
		public const int SIDEBYSIDE_BONUS = 100;
		public int irregularWait_;
		public int irregularCount_;
		public int gear_;
		public float exVX_;
		public float exVY_;
		public float exSlipstream_;
		public float oldX_;
		public float oldY_;
		public float oldVX_;
		public float oldVY_;
		public float oldPaintX_;
		public float oldPaintY_;
		public const float STEERING_ANGLE_MAX = 16f;
		public int[] speck_;
		public int[] partsPerformances_;
		public java.util.Vector analysisPoints_;

		/// <summary>
		/// Index the fourth dimension of cornerNodeMaxSpeed_, which ResetCornerSpeed sizes to
		/// CORNERSPEED_AERO + 1 = 5.
		/// </summary>
		public const int CORNERSPEED_AURA = 0;
		public const int CORNERSPEED_NITRO = 1;
		public const int CORNERSPEED_FLY = 2;
		public const int CORNERSPEED_CORNER = 3;
		public const int CORNERSPEED_AERO = 4;
		/// <summary>
		/// Built by ResetCornerSpeed with dimensions [2][2][2][5][2][number of course nodes].
		/// </summary>
		public float[][][][][][] cornerNodeMaxSpeed_;

		public int acquireCasketFrame_;
		public game.map.Building carpenterOffice_;
		public float kersBuffer_;
		public int kersFrame_;
		public bool useKers_;
		public float chargeKers_;
		public int kersBrake_;
		public bool userBrake_;
		public bool checkBrake_;
		public int checkBrakeFrame_;
		public const int GEARP_ACCEL = 0;
		public const int GEARP_SPEED = 1;
		private game.map.Map.WallObject _collisionWall_HitWall;
		private float _collisionWall_Length;
		public float[] hitLine_;
		private float frameVecX_;
		private float frameVecY_;
		private float odx_;
		private float ody_;
		private float ovx_;
		private float ovy_;
		public int fuelSpeckRatio_ = 100;
		public int[][] paintInfo_ = JTool.MakeArray<int[][]>(new int[]{10, 12});
		/// <summary>
		/// Starts as NaN, so any ordered comparison against it is false until a real value is
		/// assigned.
		/// </summary>
		public float lastAttentionPosition_ = float.NaN;
		/// <summary>
		/// Same length as the speck_ array that SetCar creates.
		/// </summary>
		public int[] aubPoints_ = new int[28];
		public float[] centerLinePosition_ = new float[2];
		private Vector3D _collisionWall_hit = new Vector3D();
		private int[] moveStart_tmp = new int[2];
		public float[] minCircle_ = new float[3];
		public float[] maxCircle_ = new float[3];
		public float[] thisCircle_ = new float[3];
		/// <summary>
		/// The three slots are null until a Vector3D is assigned to each.
		/// </summary>
		public Vector3D[] triangle_ = new Vector3D[3];

// パブリックメソッド
		//==========================================================================
		//	constructor
		//
		/**
		 *  コンストラクタです。
		 */
		public Human()
		{
			// Applies only the _init defaults. This form leaves script_, the position buffers and
			// id_ unset; the (type, charaIndex) form creates them.
			apdat_ = AppData.GetInstance();
			canvas_ = bririlin.unity.ui.Canvas.GetInstance();
			_init();
		}
		//==========================================================================
		//	constructor
		//
		/**
		 *  コンストラクタです。
		 */
		public Human(int type, int charaIndex)
		{
			// The statics must be assigned before _init runs, because it reads apdat_.save_ and
			// allHumans_, and _setup reads apdat_.mapRace_.
			apdat_ = AppData.GetInstance();
			canvas_ = bririlin.unity.ui.Canvas.GetInstance();
			_init(type, charaIndex);
		}
		//==========================================================================
		//	コンストラクタサブ
		//
		/**
		 *  コンストラクタサブです。
		 */
		private void _init()
		{
			// -1 marks "none" for the speech-balloon numbers, goal time and data rank. It also
			// marks insertScriptIndex_ while no script is running.
			overwriteSeb_ = -1;
			fukidashiNo_ = -1;
			drawFukidashiNo_ = -1;
			insertScriptIndex_ = -1;
			driver_ = null;
			goalTime_ = -1;
			dataRank_ = -1;
			courseNormal_ = new Vector3D();
			gear_ = 1;
		}
		//==========================================================================
		//	コンストラクタサブ
		//
		/**
		 *  コンストラクタ
		 */
		private void _init(int type, int charaIndex)
		{
			_init();
			// The id is the saved counter in ints[12]. The counter then advances until no human in
			// allHumans_ uses the new value, so the next allocation starts from a free number.
			// Example: counter 5 with ids 6 and 7 in use gives id_ = 5 and leaves the counter at
			// 8. Without save data, id_ stays 0.
			if(apdat_.save_ != null)
			{
				id_ = apdat_.save_.ints[12];
				while(true)
				{
					// The modulo wraps the counter to 0 when it would reach int.MaxValue, so it
					// never becomes negative.
					apdat_.save_.ints[12] = (apdat_.save_.ints[12] + 1) % int.MaxValue;
					bool unique = true;
					for(int i=0;i<apdat_.allHumans_.Size() && unique;++i)
					{
						Human human = (Human)apdat_.allHumans_.ElementAt(i);
						if(human.id_ == apdat_.save_.ints[12])unique = false;
					}
					if(unique)break;
				}
			}
			characterIndex_ = charaIndex;
			fukidashiNo_ = -1;
			drawFukidashiNo_ = -1;
			type_ = type;
			overwriteSeb_ = -1;
			dir_ = DIR_DOWN;
			script_ = new java.util.Vector();
			insertScriptIndex_ = -1;
			headDir_ = -1;
			dataRank_ = -1;
			driftSection_ = -1;
			sideBySideFrame_ = 0f;
			sideBySideBonus_ = 0;
			aroundSideBySideFrame_ = 0;
			aroundSideBySideBonus_ = 0f;
			isWind_ = false;
			windFrame_ = -1;
			windEndFrame_ = -1;
			windLoopFrame_ = -1;
			corneringRevision_ = CORNERINGREVISION_NONE;
			// type_ must already be set here, because _setup chooses the buffer sizes from it.
			ChangeState(STATE_NORMAL);
			_setup();
		}
		//==========================================================================
		//	車をセットする
		//
		/**
		 *  車をセットする
		 */
		public void SetCar(Car car, EntryData entry = null)
		{
			// Builds the 28-entry speck_ from the car's base stats. It then applies part
			// performances, part features and weights, then driver skill percentages, and finally
			// lower bounds.
			data.Character driver = driver_;
			speck_ = new int[28];
			for(int i=0;i<speck_.Length;++i)
			{
				speck_[i] = car.GetSpeck(i, false, true);
			}

			// partsPerformances_ gets its own copy of the returned array.
			int[] perf = car.GetPartsPerformance(driver);
			partsPerformances_ = new int[perf.Length];
			JSystem.Arraycopy(perf, 0, partsPerformances_, 0, perf.Length);
			for(int i=0;i<perf.Length;++i)
			{
				// PERPARAMS[i][2] is the speck_ index that performance i feeds; -1 means it feeds
				// none.
				int param = PartsData.PERPARAMS[i][2];
				// Unless the entry is of type 2, a member of a nonzero team whose team data type
				// is 0 skips performances whose PERPARAMS[i][4] is 0. Team 0 never skips them.
				if(!(entry != null && entry.type_ == 2))
				{
					if(team_ != 0 && apdat_.teamData_[team_].type_ == 0 && PartsData.PERPARAMS[i][4] == 0)continue;
				}
				if(param != -1)
				{
					// If the target stat's SPECKPARAMS flags include bit 1024 and the performance
					// is positive, the performance replaces the stat; otherwise it is added.
					// Example: stat 50 with performance 30 becomes 30 with the flag and 80
					// without.
					if(BitUtil.Check(CarData.SPECKPARAMS[param][4], 1024) && partsPerformances_[i] > 0)
					{
						speck_[param] = partsPerformances_[i];
					}
					else
					{
						speck_[param] += partsPerformances_[i];
					}
				}
			}

			// Runs once per non-null part, so two parts with the same feature compound. Example:
			// speck_[9] = 200 with a feature value of 10 becomes 220, then 242. Integer division
			// truncates, and each part's weight accumulates in speck_[26].
			for(int i=0;i<car.parts_.Length;++i)
			{
				Parts parts = car.parts_[i];
				if(parts == null)continue;
				if(parts.feature_ == 0)
				{
					speck_[9] += speck_[9] * apdat_.partsFeatureData_[0].value_ / 100;
				}
				if(parts.feature_ == 1)
				{
					speck_[8] += speck_[8] * apdat_.partsFeatureData_[1].value_ / 100;
				}
				speck_[26] += parts.GetWeight();
			}

			if(driver != null)
			{
				// Each skill value is a percentage increase. Example: speck_[16] = 80 with a skill
				// value of 25 gives 80 + 20 = 100.
				speck_[15] += speck_[15] * driver.GetSkillValue(SkillData.Script.Guard, true) / 100;
				speck_[16] += speck_[16] * driver.GetSkillValue(SkillData.Script.SlipStream, true) / 100;
				speck_[17] += speck_[17] * driver.GetSkillValue(SkillData.Script.StartDash, true) / 100;
			}
			// Entries 22, 23 and 25 are raised to at least 1 whatever the parts and skills
			// produced.
			speck_[22] = AppData.ClampMin(speck_[22], 1);
			speck_[23] = AppData.ClampMin(speck_[23], 1);
			speck_[BSMOKE_RATIO] = AppData.ClampMin(speck_[BSMOKE_RATIO], 1);

			// car_ and speck_ are both in place before baseMaxRapid_ is taken. Both durability
			// baselines start from the car's current durability.
			car_ = car;
			baseMaxRapid_ = GetMaxRapid(false);
			orgDurability_ = car.durability_;
			oldAnalyzeDurability_ = car.durability_;
		}
		//--------------------------------------------------------------------------
		//	位置をセットする
		//
		/**
		 *  位置をセットする
		 */
		public void SetPosition(float x, float y, int dir)
		{
			x_ = x;
			y_ = y;
			dir_ = dir;
			oldX_ = x_;
			oldY_ = y_;
			delayDir_ = dir_;
			delayDirCount_ = 0;
			// Clearing the index and count first makes the history restart with the new point as
			// its only entry.
			positionIndex_ = 0;
			positionListNum_ = 0;
			RecordPosition();
			UpdateMovingPosition();
		}
		//--------------------------------------------------------------------------
		// サブ
		/**
		 *  コーナリングに関する初期化
		 */
		private void _setup()
		{
			// positionList_ must exist before RecordPosition below, which stores the current x_
			// and y_.
			if(type_ == TYPE_VEHICLE)
			{
				positionList_ = JTool.MakeArray<float[][]>(new int[]{1, 2});
			}
			else
			{
				positionList_ = JTool.MakeArray<float[][]>(new int[]{4, 2});
			}
			if(type_ == TYPE_CHINDON)
			{
				chindonFootPrint_ = new List<int[]>();
			}
			positionIndex_ = 0;
			positionListNum_ = 0;
			RecordPosition();
			rotateList_ = JTool.MakeArray<float[][]>(new int[]{10, 2});
			rotateIndex_ = 0;
			rotateListNum_ = 0;
			rank_ = -1;
			targetSection_ = 0;
			route_ = new java.util.Vector();
			changeLine_ = -1;
			changeLineTime_ = 0;
			goal_ = false;
			goalReserve_ = false;
			// dir_ was set to DIR_DOWN by _init before this point.
			delayDir_ = dir_;
			delayDirCount_ = 0;
			destroy_ = false;
			destroyFrame_ = 0;
			driftSection_ = -1;
			damage_ = 0f;
			changeLineWait_ = main.Util.Random(20);
			betweenRevision_ = 1f;
			startRevision_ = 1f;
			startStraight_ = true;
			startCornering_ = true;
			cattleMutilation_ = 0;
			cow_ = null;
			// Check positions are reset only for vehicles, and only when a race map is loaded.
			if(apdat_.mapRace_ != null && type_ == TYPE_VEHICLE)
			{
				ResetCheckPosition();
			}
		}
		//--------------------------------------------------------------------------
		/**
		 *  コーナリングに関する初期化
		 */
		public void ResetCornerSpeed()
		{
			// Requires apdat_.mapRace_ to be set. For each combination of three flags, a
			// corner-speed mode and a final 0/1 index, it writes a limit for every corner node
			// into the array returned by GetCornerNodeMaxSpeedList.
			cornerNodeMaxSpeed_ = JTool.MakeArray<float[][][][][][]>(new int[]{2,
				2,2,CORNERSPEED_AERO+1,
				2,apdat_.mapRace_.course_.Length});
			for(int i=0;i<2;++i)
			{
				for(int j=0;j<2;++j)
				{
					for(int k=0;k<2;++k)
					{
						for(int l=0;l<CORNERSPEED_AERO+1;++l)
						{
							for(int a=0;a<2;++a)
							{
								// The casts below require the node after each corner to be a
								// StraightNode and the one after that a CornerNode, with indices
								// wrapping around the course. Any other layout throws
								// InvalidCastException.
								float[] cornerNodeMaxSpeed = GetCornerNodeMaxSpeedList(i==1,j==1,k==1,l,a);
								for(int m=0;m<apdat_.mapRace_.course_.Length;++m)
								{
									//もしコーナーじゃなかったら無視する
									if(apdat_.mapRace_.course_[m].GetNodeType() != 1)continue;
									
									//現在のコーナー
									CornerNode currentCurve = (CornerNode)apdat_.mapRace_.course_[m];
									//コーナーと次のコーナーの間にある直線
									StraightNode currentLine = (StraightNode)apdat_.mapRace_.course_[(m+1)%apdat_.mapRace_.course_.Length];
									//現在のコーナーの次にあるコーナー
									CornerNode nextCurve = (CornerNode)apdat_.mapRace_.course_[(m+2)%apdat_.mapRace_.course_.Length];
									
									// One steering value, taken from the current corner's road
									// type, is used for both the current and the next corner.
									float steering = GetSteering(i==1,j==1,k==1,l,a,currentCurve.roadType_);
									
									//現在のコーナーの速度を計算する
									cornerNodeMaxSpeed[m] = CalcSpeed(currentCurve.bestCircleRad_,steering);
									//次のコーナーの速度を計算する
									float nextCurvePath = CalcSpeed(nextCurve.bestCircleRad_,steering);
	
									// If the next corner allows at least this speed, no braking is
									// needed on the straight and the limit stays as is.
									if(cornerNodeMaxSpeed[m] <= nextCurvePath)continue;
									
									//現在のコーナーの出口の座標
									float nowCornerOutX = currentCurve.bestCircleX_ + currentLine.normal_.GetX() * currentCurve.bestCircleRad_;
									// The corner exit and the next corner's entry are the
									// best-circle centres pushed out by their radii along the
									// straight's normal. The normal's X and Z supply the 2D x and
									// y.
									float nowCornerOutY = currentCurve.bestCircleY_ + currentLine.normal_.GetZ() * currentCurve.bestCircleRad_;
									//次のコーナーの入口の座標
									float nextCornerInX = nextCurve.bestCircleX_ + currentLine.normal_.GetX() * nextCurve.bestCircleRad_;
									float nextCornerInY = nextCurve.bestCircleY_ + currentLine.normal_.GetZ() * nextCurve.bestCircleRad_;
									
									//現在のコーナーの出口と次のコーナーの入口の差分
									float diffX = nextCornerInX - nowCornerOutX;
									float diffY = nextCornerInY - nowCornerOutY;
									// Straight-line distance between the exit and the next entry,
									// used as the braking distance.
									float length = (float)FastMath.Sqrt(diffX * diffX + diffY * diffY);
	
									float[] vec = AppData.ROTATE8VECTOR[currentLine.rotate_];
									// Computed from the exit point, that point moved one step
									// along the straight's ROTATE8VECTOR direction, and the next
									// entry point. A negative value takes the first branch.
									float dot = BririlinMath.DotProduct(nowCornerOutX,nowCornerOutY,nowCornerOutX+vec[0],nowCornerOutY+vec[1],nextCornerInX,nextCornerInY);
									//直線の先にコーナーがない
									if(dot < 0)
									{
										// dot is negative here, so the radius shrinks. Example:
										// radius 100 with dot -20 evaluates CalcSpeed(80). Results
										// below 10 are ignored.
										float limitSpeed = CalcSpeed(currentCurve.bestCircleRad_ + dot,steering);
										if(limitSpeed >= 10f)
										{
											cornerNodeMaxSpeed[m] = AppData.ClampMax(limitSpeed,cornerNodeMaxSpeed[m]);
										}
									}
									//直線の先にコーナーがある
									else
									{
										// Simulates braking at 75% of GetBrake(). Each step covers
										// `speed` distance and then loses s, until the speed
										// reaches the next corner's limit. If distance is left
										// over, the candidate speed stands; otherwise it drops by
										// 0.2 and the simulation repeats. Example: length 30,
										// speed 12, next limit 8, s = 2 leaves 18, then 8
										// remaining, so 12 is kept.
										float s = GetBrake() * 0.75f;
										while(true)
										{
											float remain = length;
											float speed = cornerNodeMaxSpeed[m];
											while(length > 0 && speed > nextCurvePath)
											{
												remain -= speed;
												speed -= s;
											}
											if(remain > 0)break;

											cornerNodeMaxSpeed[m] -= 0.2f;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		//==========================================================================
		//	位置を記録する
		//
		/**
		 *  位置を記録する
		 */
		public void RecordPosition()
		{
			// Writes at the current slot, caps the count at the capacity and wraps the index.
			// Example: with 4 slots, after 5 calls the count is 4, the index is 1 and slot 0 holds
			// the newest point.
			positionList_[positionIndex_][0] = x_;
			positionList_[positionIndex_][1] = y_;
			positionListNum_++;
			if(positionListNum_ > positionList_.Length)
			{
				positionListNum_ = positionList_.Length;
			}
			positionIndex_ = (positionIndex_ + 1) % positionList_.Length;

			drawX_ = (int)x_;
			drawY_ = (int)y_;
		}
		//==========================================================================
		//	スクリプトを実行する
		//
		/**
		 *  スクリプトを実行する
		 */
		public bool Script()
		{
			// Runs queue entries one after another in the same call. Finished entries are removed
			// and the loop moves on; an entry that needs more calls returns true and stays at the
			// head. Several cases keep progress counters inside the entry array itself. The method
			// returns false for SCR_REMOVE, and for SCR_VISIT when the building lacks flag
			// 0x1000000.
			while(script_.Size() > 0)
			{
				// The finally block restores -1 after each entry, including on every return inside
				// the switch.
				insertScriptIndex_ = 1;
				try
				{
					int[] s = GetFirstScript();
					switch(s[0])
					{
						case SCR_MOVE_ROUTE:
						{
							// For walking types, each later SCR_MOVE waypoint is shifted sideways.
							// The direction of each segment is taken from the previous waypoint,
							// or from the current position for the first one. The offset uses
							// DIRECT4 of the next direction, with x scaled by 4 and y by 2: an
							// entry of (1, 0) gives (4, 0) and (0, 1) gives (0, 2). Each waypoint
							// except the last also receives the next segment's offset.
							MoveStart(s[1], s[2], s[3], false, s[4]);
							if(type_ == TYPE_HUMAN || type_ == TYPE_CARPENTER || type_ == TYPE_CHINDON)
							{
								int[] ss = null;
								for(int i=1;i<script_.Size();++i)
								{
									s = (int[])script_.ElementAt(i);
									if(s[0] != SCR_MOVE)continue;
									
									float vx = 0,vy = 0;
									if(ss == null)
									{
										vx = s[1] - x_;
										vy = s[2] - y_;
									}
									else
									{
										vx = s[1] - ss[1];
										vy = s[2] - ss[2];
									}
									int dir = GetHumanDirect(vx,vy);
									vx = 2 * AppData.DIRECT4[(dir+1)%4][0] * 2;
									vy = 2 * AppData.DIRECT4[(dir+1)%4][1];
									s[1] += (int)vx;
									s[2] += (int)vy;
									if(ss != null)
									{
										ss[1] += (int)vx;
										ss[2] += (int)vy;
									}
									ss = s;
								}
							}
							script_.RemoveElementAt(0);
							break;
						}
						case SCR_MOVE:
						{
							// The entry stays at the head until Move reports true, and the call
							// ends with true in the meantime.
							if(Move(s[1], s[2], s[3]))
							{
								script_.RemoveElementAt(0);
							}
							else
							{
								return true;
							}
							break;
						}
						case SCR_MOVE_STEP:
						{
							// s[4] = 1 forces stopPlayStep, and -1 derives it from facing left or
							// right. The step is expanded through AddMoveCommand starting from the
							// truncated current position.
							bool stopPlayStep = s[4] == 1;
							if(s[4] == -1)stopPlayStep = dir_ == DIR_LEFT || dir_ == DIR_RIGHT;
							AddMoveCommand((int)x_, (int)y_, s[1], s[2], s[3], stopPlayStep);
							script_.RemoveElementAt(0);
							break;
						}
						case SCR_STATE:
						{
							// s[2] = 1 goes through ChangeState; any other value assigns state_
							// directly.
							if(s[2] == 1)
							{
								ChangeState(s[1]);
							}
							else
							{
								state_ = s[1];
							}
							if(script_.Size() > 0)
							{
								script_.RemoveElementAt(0);
							}
							break;
						}
						case SCR_ROTATE:
						{
							// s[2] is a wait count. A half turn first passes through RIGHT when
							// facing up or down, and through DOWN otherwise. Example: UP toward
							// DOWN turns RIGHT on the first call, waits on the second, and faces
							// DOWN and finishes on the third.
							if(s[2] > 0)
							{
								s[2]--;
								return true;
							}
							else if(JMath.Abs(dir_-s[1]) == 2)
							{
								if(dir_ == DIR_UP || dir_ == DIR_DOWN)dir_ = DIR_RIGHT;
								else dir_ = DIR_DOWN;
								s[2] = 1;
								return true;
							}
							dir_ = s[1];
							script_.RemoveElementAt(0);
							break;
						}
						case SCR_REMOVE:
						{
							return false;
						}
						case SCR_WAIT:
						{
							// s[1] counts calls: an entry with 3 waits on two calls and is removed
							// on the third, and the next entry then runs in that same call. s[2] =
							// 1 resets frame_ on each call.
							if(s[2] == 1)
							{
								frame_ = 0;
							}
							s[1]--;
							if(s[1] <= 0)
							{
								script_.RemoveElementAt(0);
							}
							else
							{
								return true;
							}
							break;
						}
						case SCR_FUKIDASHI:
						{
							SetFukidashi(s[1], s[2], s[3], 0);
							script_.RemoveElementAt(0);
							break;
						}
						case SCR_VISIT_READY:
						{
							// Cell (s[1], s[2]) is indexed as mapchips_[y][x]. The whole queue is
							// cleared if the chip is missing, lacks flag 0x2000, or its building
							// is under construction or upgrade. It is also cleared if any human
							// whose head entry is SCR_VISIT stands in that cell. Otherwise only
							// this entry is dropped.
							bool end = false;
							MapChipF mc = (MapChipF)apdat_.mapFactory_.mapchips_[s[2]][s[1]][0];
							if(mc == null || !mc.Check(0x2000))
							{
								end = true;
							}
							else
							{
								game.map.Building building = mc.GetBuilding();
								if(building.IsConstructing() || building.isUpgrade_)
								{
									end = true;
								}
							}
							for(int i=0;i<apdat_.allHumans_.Size();++i)
							{
								Human human = (Human)apdat_.allHumans_.ElementAt(i);
								
								int[] s1 = human.GetFirstScript();
								if(s1 == null || s1[0] != SCR_VISIT)continue;
								
								int[] location = apdat_.mapFactory_.GetCellLocation((int)human.x_, (int)human.y_);
								if(location[0] == s[1] && location[1] == s[2])end = true;
							}
							
							if(end)
							{
								ClearScript();
								return true;
							}
							else
							{
								script_.RemoveElementAt(0);
							}
							break;
						}
						case SCR_VISIT:
						{
							// s[1] counts calls and s[2] is the duration. The queue is cleared if
							// the building under the figure is gone, lacks flag 0x2000, or is
							// under construction or upgrade.
							game.map.Building building = apdat_.mapFactory_.GetBuilding(x_, y_);
							if(building == null || !building.Check(0x2000) || building.IsConstructing() || building.isUpgrade_)
							{
								ClearScript();
								return true;
							}
							
							if(!building.Check(0x1000000))
							{
								return false;
							}
							
							//とりあえずスタートダッシュなのハードコード...
							ChipModel model = building.model_;
							// For model 223, the first call forces a duration of 60 and turns the
							// figure to the opposite of the building's rotated direction.
							if(s[1] == 0 && model.id_ == 223)
							{
								s[2] = 60;
								dir_ = (building.model_.GetRotateDirect(building.frame_)+2)%4;
							}
							
							++s[1];
							if(model.id_ == 223 && s[1] == STARTDASH_LENGTH && apdat_.save_.ints[54] == 0)
							{
								// The amount is the building value divided by 100, rounded down to
								// a multiple of 10, with a minimum of 10. Example: 2345 gives 20,
								// and 500 gives 0, which is raised to 10.
								building.CropMoney(AppData.ClampMin(building.GetValue(true,-1) / 100 / 10 * 10,10));
							}
							
							if(s[1] >= s[2])
							{
								script_.RemoveElementAt(0);
							}
							else
							{
								return true;
							}
							break;
						}
						case SCR_HEAP_UP:
						{
							// On the first call, the entry is dropped unless the group's driver
							// exists with an aura level below 4. If the driver qualifies, an aura
							// is put on, balloons appear at counts 11, 31 and 51, and the entry
							// ends at 70.
							if(s[1] == 0)
							{
								data.Character heapUp = null;
								int group = apdat_.characters_[characterIndex_].GetGroup();
								if(group != -1)
								{
									Group currentGroup = apdat_.groups_[group];
									heapUp = currentGroup.GetDriver();
								}
								if(heapUp != null && heapUp.auraLevel_ < 4)
								{
									heapUp.PutAura(-1,false,70);
								}
								else
								{
									script_.RemoveElementAt(0);
									break;
								}
							}
							
							++s[1];
							if(s[1] % 20 == 11)
							{
								SetFukidashi(43,10,0,0);
							}
							if(s[1] >= 70)
							{
								script_.RemoveElementAt(0);
							}
							else
							{
								return true;
							}
							break;
						}
						case SCR_HEAL:
						{
							// s[1] counts calls, s[2] carries leftover hundredths of healing, s[3]
							// counts calls at full energy, and s[4], when present, totals the
							// energy healed. This case always returns true unless it removes the
							// entry.
							++s[1];
							if(s[1] == 22)
							{
								SetFukidashi(44,20,0,0);
							}
							if(s[1] == 70)
							{
								data.Character heal = GetCharacter();
								//回復エフェクト
								apdat_.AddEffectHeal(apdat_.groups_[heal.GetGroup()].GetDriverId());
							}
							if(s[1] >= 70)
							{
								data.Character heal = GetCharacter();
								heal = apdat_.groups_[heal.GetGroup()].GetDriver();
								// The entry ends after 10 calls spent full, or after the total
								// healed reaches twice the maximum energy.
								if(heal.GetEnergyMax() <= heal.energy_ || (s.Length >= 5 && s[4] >= heal.GetEnergyMax()*2))
								{
									if(++s[3] >= 10)
									{
										script_.RemoveElementAt(0);
										break;
									}
								}
								else
								{
									// Each call adds 10% of the missing energy in hundredths, at
									// least 10. Example: maximum 100 and energy 40 adds 600, so 6
									// is healed with no remainder left.
									s[2] += AppData.ClampMin((heal.GetEnergyMax()-heal.energy_)*100 / 10, 10);
									int heal2 = s[2] / 100;
									s[2] %= 100;
									heal.energy_ += heal2;
									//総回復量
									if(s.Length >= 5)
									{
										s[4] += heal2;
									}
								}
							}
							return true;
						}
						case SCR_STUDY:
						{
							if(s[1] == 0)
							{
								data.Character study = GetCharacter();
								
								int nextExp = study.GetNextExp();
								if(nextExp == -1)
								{
									script_.RemoveElementAt(0);
									break;
								}

								// s[2] is the experience gain, a percentage of the next
								// requirement that depends on the character's level. A GetNextExp
								// of -1 means no further level exists, and the entry is dropped.
								s[2] = nextExp*Graph.Easing(100, 10, 98, study.level_-1,0)/100;
							}
							
							++s[1];
							if(s[1] == 1)
							{
								SetFukidashi(31,50,0,s[2]);
							}
							if(s[1] == 54)
							{
								data.Character study = GetCharacter();
								study.exp_ += s[2];
								// Levels up while the experience covers the next requirement,
								// counting levels in s[3]. Example: exp 80 with a requirement of
								// 100 and a gain of 150 goes 230, 130, 30, giving two levels.
								while(study.GetNextExp() != -1 && study.exp_ >= study.GetNextExp())
								{
									study.exp_ -= study.GetNextExp();
									s[3]++;
									study.level_++;
								}
								
								if(s[3] > 0)
								{
									SetFukidashi(32,30,0,0);
								}
								if(s[3] == 0)
								{
									script_.RemoveElementAt(0);
									break;
								}
							}
							
							if(s[1] >= 84)
							{
								data.Character study = GetCharacter();
								if(s[3] > 0)
								{
									// When any level was gained, a SubForm(41) is pushed with the
									// character id and the number of levels gained.
									form.SubForm subForm = new form.SubForm(41);
									subForm.ary1_ = new java.util.Vector();
									subForm.ary1_.AddElement(new int[]{study.id_,s[3]});
									apdat_.Push(subForm);
								}

								script_.RemoveElementAt(0);
							}
							else
							{
								return true;
							}
							break;
						}
						case SCR_CONSTRUCTION:
						{
							// Waits until the building in cell (s[1], s[2]) is no longer under
							// construction or upgrade.
							MapChipF mc = (MapChipF)apdat_.mapFactory_.mapchips_[s[2]][s[1]][0];
							game.map.Building building = mc.GetBuilding();
							if(building == null || (!building.IsConstructing() && !building.isUpgrade_))
							{
								script_.RemoveElementAt(0);
							}
							else
							{
								return true;
							}
							break;
						}
						case SCR_CHINDON:
						{
							// Faces down on every call and counts s[1] up to s[2]. On completion
							// it increments chindonPlayCnt_.
							dir_ = DIR_DOWN;
							if(++s[1] >= s[2])
							{
								chindonPlayCnt_++;
								script_.RemoveElementAt(0);
							}
							else
							{
								return true;
							}
							break;
						}
						default:
						{
							script_.RemoveElementAt(0);
							break;
						}
					}
				}
				finally
				{
					insertScriptIndex_ = -1;
				}
			}
			// An empty queue counts as success.
			return true;
		}
		//==========================================================================
		//	ポリゴン用centerを返す
		//
		/**
		 *  ポリゴン用centerを返す
		 */
		public float GetBoundingCircleX()
		{
			return x_;
		}
		//--------------------------------------------------------------------------
		/**
		 *  ポリゴン用centerを返す
		 */
		public float GetBoundingCircleY()
		{
			return y_ - 6f;
		}
	} // class Human
} // package game
