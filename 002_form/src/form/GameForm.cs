/*
 * Runs the main map screen of the game. `state_` selects among start, main, build, road-building,
 * destruct, replace, catch, extension, transport, moving and fade-in modes. When `state_` is
 * `STATE_MOVING`, `Init` only starts a level-up move. Otherwise it hands two delegates to
 * `RunOnUiThread`: the first rebuilds humans, passer cars, panels, counters, camera and the
 * offscreen renderer; the second runs a first `Update`, refreshes buildings and character energy,
 * and saves. Map resources are loaded between those two calls, and one-shot events and an hourly
 * reset are checked afterwards. Each frame, `Update` checks a play-time limit, handles a forced
 * update dialog, runs the partial `_update` body, moves every human in the BSP map and stores the
 * cursor position for the next `Init`.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using cfg;
using game;
using game.map;
using main;
using surface;
using bririlin.unity;
using bririlin.unity.io;
using bririlin.unity.math;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using dalviren.bsp;
using System.Threading;
using bririlin.unity;
using Assets.Scripts;

namespace form
{
	public partial class GameForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// State codes held in `state_`; they are passed to `ChangeState` and reported through
		/// `SetStateSoftLabel` after every `Update`.
		/// </summary>
		public	const	int	STATE_START	= 0;
		public	const	int	STATE_MAIN		= 1;
		public	const	int	STATE_PROGRAM	= 2;
		public	const	int	STATE_TRANSPORT	= 3;
		public	const	int	STATE_MOVING	= 4;
		public	const	int	STATE_FADEIN	= 5;
		public	const	int	STATE_BUILD		= 6;
		public	const	int	STATE_BUILD_ROAD	= 7;
		public	const	int	STATE_DESTRUCT		= 8;
		public	const	int	STATE_REPLACE		= 9;
		public	const	int	STATE_CATCH			= 10;
		public	const	int	STATE_EXTENTION		= 11;
		
		/// <summary>
		/// Current screen state; `Init` takes its short path when this is `STATE_MOVING`, and
		/// `Update` shows the version dialog only in `STATE_MAIN`.
		/// </summary>
		public	int	state_;
		
		public	const	int	TOP_INFO_BAR		= 20;
		public	const	int	BOTTOM_INFO_BAR		= 20;
		public	const	int	BOTTOM_INFO_BAR_MAX	= 36;
		
		/// <summary>
		/// Caches the app data, canvas and form manager singletons that the rest of the class reads
		/// directly.
		/// </summary>
		public	GameForm()
			:	base(2)
		{
			apdat_	= AppData.GetInstance();
			canvas_	= bririlin.unity.ui.Canvas.GetInstance();
			formMan_	= FormManager.GetInstance();
		}
		
		public override string ToString()
		{
			// Diagnostic text made of the state and the recorded error function and line.
			return "RoomForm:" + state_ + "," + errFunc_ + "," + errLine_;
		}

		public	int	entryMapType_	= 1;
		private	SubForm		menu_;
		private	int			frame_;
		
		public	int		loopCounter_;
		public	int		selectCircuit_;
		public	bririlin.unity.ui.Image[][]	imgCircuits_;
		public	int[]	raceNoticeFrame_;
		
		public	int		transportFrame_;
		public	int		transportFade_;
		public	int		movingMode_;
		public	int		movingFrame_;
		public	int		startFrame_;
		public	int		eventWait_;
		
		public	game.ui.ShopPanel	shopPanel_;
		public	game.ui.PopupPanel	popupPanel_;
		public	Store				store_;
		public	BspMap<Human>		bspHuman_;
		private	List<MapChip>		drawMapChips_	= new List<MapChip>();
		public	List<Human>			passerCars_	= new List<Human>();
		
		private	bool	initialMatchUpdate_	= true;
		
		public	int		wayCheckTime_;
		public	int		select_;
		public	int		selectFukidashiWait_;
		public	int		scroll_;
		public	int		select2_;
		public	int		shopSaleFrame_;
		public	int		mainFrame_;
		public	List<data.ItemData>	popEggs_;
		private	const	int			SCROLL_MAX	=	1;
		
		public	bool	stop_;

		private	int		errFunc_;
		private	int		errLine_;

		public	int		seasonFrame_;
		public	int		result_;
		
		public	int[]	log_	= new int[10];

		public	int		mapViewMode_;
		public	int		mapViewX_;
		public	int		mapViewY_;
		public	int		mapViewFrame_;
		public	int		mapViewWait_;
		
		public	int		idleWait_;
		public	int		focusCount_;
		public	int		rackMoneyCount_;
		private	int		drawMapChipCount_;
		
		public	List<game.GameObject>	gameObjects_	= new List<game.GameObject>();

		/// <summary>
		/// `MakeArray` with `{4,3}` builds each of these as 4 rows of 3 ints.
		/// </summary>
		public	int[][] showCarStatus_		= java.util.JTool.MakeArray<int[][]>(new int[]{4,3});
		public	int[][] showCarStatusAdd_	= java.util.JTool.MakeArray<int[][]>(new int[]{4,3});
		public	int[][] showCarStatusFrame_	= java.util.JTool.MakeArray<int[][]>(new int[]{4,3});

		public	int[]		displayBegin_;
		public	int[]		displayValue_;
		public	long[]		displayTime_;
		
		public	object		selectTouchObject_;
		public	int			selectTouchFrame_;

		private	int			lastCheckRank_;
		private	int[]		lastCheckTechnology_;

		private	bool		deactiveRenderGameScreen_	= false;
		private	bool		buildRotate_	= false;
		
		private int[][]		buildPermissions_;
		
		private	bool			init_	= false;
		private	int				bootDayCheckFrame_;
		private	int				vsFriendId_;
		private	int				vsTime_;
		private bool			playChime_;
		public	bool			backRace_;
		public	bool			ReserveAutoSave;
		public long lastLaboUpgradePopup_;

		public int loginNewsWait_ = 0;
		public long loginNewsDate_;

		private	int			buildNo_;
		private	int			buildFrame_;
		private	int			constructBlinkWait_;
		public	int			buildEffectX_;
		public	int			buildEffectY_;
		public	int			buildEffectWait_;
		private	int			replaceFromX_;
		private	int			replaceFromY_;
		private	int			buildTouchFrame_;
		private	int[]		extentionRange_;
		private	int			extentionLines_;

		private	const	int	DLGID_RACE_READY	= 100;
		private	const	int	DLGID_TESTLIMIT		= 105;
		private	const	int	DLGID_BUILD			= 106;

		public	int			camX_;
		public	int			camY_;
		private	int			qCamX_;
		private	int			qCamY_;
		private	int			initCamX_;
		private	int			initCamY_;
		private	int			destructRoadModel_;
		private	int			buildRoadStartX_;
		private	int			buildRoadStartY_;

		private	const	int	CURSOR_HIDE_WAIT	= 40;
		private	int			cursorPressCnt_;
		private	int			cursorHideWait_;

		public	Human		focus_;
		public	bool		trackingFocus_;
		private	int			focusWait_;

		public	MapChip		catchMapChip_;
		private	int			catchFrame_;
		private	int			catchStartCursorX_;
		private	int			catchStartCursorY_;

		public	int			scale_;
		public	int			pinchScaleValue_;
		public	const	int	PINCH_SACLE_PADDING	= 40;

		private	Offscreen	offGameScreen_;
		private	bool		resetOffscreen_;

		public	bool		isBuildTrack_;
		public	int			buildDownX_;
		public	int			buildDownY_;
		public	bool		buildLock_;
		public	int			touchBuildDragFrame_;
		public	bool		touchSkip_;
		public	bool		touchCursorRevision_;

		public	long		appearTime_;
		public	long		appearTimeCount_;
		public	long		appearTimeBegin_;

		/// <summary>
		/// Status codes for the worker thread kept in `th_`, alongside `thExp_` and `thResult_`.
		/// </summary>
		private	const	int	THSTATE_NONE	= 0;
		private	const	int	THSTATE_RUN		= 1;
		private	const	int	THSTATE_OK		= 2;
		private	const	int	THSTATE_NG		= 3;
		private	java.lang.JThread	th_;
		private	Exception	thExp_;
		private	int			thState_;
		private	object		thResult_;

		private	const	int	THMODE_INIT		= 0;
		private	const	int	THMODE_ASYNC	= 1;
		private	const	int	THMODE_MATCH	= 2;
		private	int			thMode_;

		public	long		lastCheckVersionTime_;
		public	java.lang.JThread	threadVersion_;
		public	int			latestVersion_;

		public	const	int	DLGID_LOGIN_RETRY	= 100;

		private	int			atlasMode_;

		internal	bool	touchDragCamera_;
		internal	bool	touchBuildDrag_;

		private	const	int	BUILDINFO_OK			= 0;
		private	const	int	BUILDINFO_NG			= 1;
		private	const	int	BUILDINFO_YET			= 2;
		private	const	int	BUILDINFO_EXIST			= 3;
		private	const	int	BUILDINFO_WALL			= 4;
		private	const	int	BUILDINFO_EQUAL_PLACE	= 5;

		private	int			pullFactoryInfoFrame_;

		private	static	ArrayUtil.CompareMethod<long[]>	om;

		internal	Vector3D	touchCameraSpeed_	= new Vector3D();
		internal	Vector3D	touchCameraDecimal_	= new Vector3D();
		internal	FastVector	touchCameraPoint_	= new FastVector();

		/// <summary>
		/// Two-element scratch arrays held as fields so they are reused across calls rather than
		/// allocated each time.
		/// </summary>
		private	int[]		getScaleRange_tmp		= new int[2];
		private	int[]		getCurCellLocation_tmp	= new int[2];

		public override bool Init()
		{
			base.Init();

			// Returning from a move keeps every existing object: the room is levelled up, the
			// moving sequence restarts at mode 1, frame 0, and all the setup below is skipped.
			if (state_ == STATE_MOVING)
			{
				apdat_.RoomLevelUp();
				movingMode_ = 1;
				movingFrame_ = 0;

				return true;
			}

			IApplication app = IApplication.GetCurrentApp();
			app.RunOnUiThread(new ThreadStart(delegate {
				canvas_.DecideKeyState();
				
				// Copies the owner's career into system save slot 20.
				apdat_.sysSave_.ints[20] = apdat_.owner_.career_;
				
				store_ = Store.GetInstance();

				bspHuman_ = new BspMap<Human>(80, 80);
				
				apdat_.UpdateSeason();
				
				scale_ = 100;
				pinchScaleValue_ = 120;
				// The menu is built once and reused by later `Init` calls.
				if (menu_ == null)
				{
					menu_ = new SubForm(2, 5, 25);
				}
				// A value other than -1 in save slot 17 leads to `STATE_MAIN`. Before that, slots
				// 25 and 27 are each read as a group index unless they hold -1, and that group's
				// `mecLastTime_` is set to now.
				if (apdat_.save_.ints[17] != -1)
				{
					int[] sTaskIndexTbl = { 25, 27 };
					for (int j = 0; j < sTaskIndexTbl.Length; j++)
					{
						if (apdat_.save_.ints[sTaskIndexTbl[j]] == -1)
						{
							continue;
						}
						Group g = apdat_.groups_[apdat_.save_.ints[sTaskIndexTbl[j]]];
						g.mecLastTime_ = AppData.GetTimeMillis();
					}
					ChangeState(STATE_MAIN);
				}
				else
				{
					ChangeState(STATE_START);
				}

				BackgroundRepair();
				
				seasonFrame_ = int.MaxValue;
				
				// Humans are removed and every group's room objects reset before the resource list
				// below is rebuilt.
				apdat_.RemoveAllHumans(true);
				apdat_.RollbackChindons();

				gameObjects_.Clear();
				for (int gid = 0; gid < apdat_.groups_.Length; gid++)
				{
					apdat_.ResetRoomObjects(gid, false);
				}
	
				// Collects the default room resources, every current human and the passer cars
				// created below into one vector.
				java.util.Vector vct = new java.util.Vector();
				apdat_.AddRoomDefaultResource(vct);
				for (int i = 0; i < apdat_.allHumans_.Size(); i ++)
				{
					vct.AddElement(apdat_.allHumans_.ElementAt(i));
				}

				//暇つぶし用人通道行燈車
				passerCars_.Clear();
				// Nine idle passer cars are created, each with `belong_` -1 and a random colour
				// from `Util.Random(9)`; each also goes into `vct` with the other resources.
				for (int k = 0; k < 9; k++)
				{
					Human human = new Human(1, 1000);
					human.belong_ = -1;
					human.color_ = Util.Random(9);
					human.GetCarData().GetImage(human.color_, 0, false).SetExpiration(false,-1);
					passerCars_.Add(human);
					vct.Add(human);
				}

				loopCounter_ = 0;
				selectCircuit_ = 0;
				raceNoticeFrame_ = new int[2];
				
				transportFrame_ = 0;
				transportFade_ = -1;
				
				select_ = 0;
				scroll_ = 0;
				selectFukidashiWait_ = 0;
				
				idleWait_ = 0;
				focusCount_ = 0;
				
				frame_ = 0;
				mainFrame_ = 0;
				
				selectTouchObject_ = null;
				selectTouchFrame_ = 0;
				
				playChime_ = false;
				
				shopPanel_ = new game.ui.ShopPanel();
				
				popupPanel_ = new game.ui.PopupPanel();
				
				popEggs_ = new List<data.ItemData>();
				
				// The four display slots are, in order, point, fuel, nitro and grain;
				// `displayBegin_` starts as a copy of them and `displayTime_` holds one time per
				// slot.
				displayValue_ = new int[]{ apdat_.GetPoint(), apdat_.GetFuel(), apdat_.GetNitro(), apdat_.GetGrain()};
				displayBegin_ = Util.ArrayCopy(displayValue_);

				displayTime_ = new long[displayValue_.Length];
				
				apdat_.objects_.Clear();
				
				apdat_.UpdateLimitedItems();
				apdat_.UpdateLimitedLottery();
				apdat_.UpdateLimitedEntry();
				
				// Runs only on the first `Init` of this form instance, because `init_` is set at
				// the end of the block.
				if (!init_)
				{
					// When slot 73 is 1, `CheckTerm` runs on each script data entry that
					// `CheckNotFind` reports, in groups from index 1 up. Popups and objects are
					// then cleared and the flag is reset.
					if (apdat_.save_.ints[73] == 1)
					{
						for (int k = 1; k < apdat_.checkScriptData_.Length; k++)
						{
							foreach (data.BaseData db in apdat_.checkScriptData_[k])
							{
								if (db.CheckNotFind())
								{
									db.CheckTerm();
								}
							}
						}
						apdat_.popupMessages_.RemoveAllElements();
						apdat_.objects_.Clear();
						apdat_.save_.ints[73] = 0;
					}

					apdat_.save_.lngs[6] = AppData.GetTimeMillis();

					// Counts first `Init`s while reviews are enabled, slot 75 is 0 and event 342
					// has not occurred. When slot 74 reaches 42, slot 75 becomes 1 and counting
					// stops.
					if (cfg.MyConfig.REVIEW_ENABLE == true
						&& apdat_.save_.ints[75] == 0 
						&& apdat_.CheckAlreadyEvent(342) == false)
					{
						apdat_.save_.ints[74]++;
						if (apdat_.save_.ints[74] >= 42)
						{
							apdat_.save_.ints[75] = 1;
						}
					}

					// ランキングボーナスの販売数補正
					int[] sales = data.RankBonusData.GetRankSales(-1);
					// Brings each item's recorded rank-bonus sales up to the value from
					// `GetRankSales`; for example a target of 5 against 3 recorded sells 2, while
					// 6 recorded sells nothing. Non-positive targets are skipped.
					for (int i = 0; i < sales.Length; i ++)
					{
						if (sales[i] <= 0)
							continue;
						
						int diff = sales[i] - apdat_.itemData_[i].rankBonusSales_;

						if (diff > 0)
							data.RankBonusData.Sale(apdat_.itemData_[i], diff, true, true);
					}
					// Every model building in group 249 that has a `hen_` gets its `lastGrain_`
					// set to the current grain.
					foreach(game.map.Building b  in apdat_.mapFactory_.modelBuildings_[249])
					{
						if (b != null && b.hen_ != null)
							b.hen_.lastGrain_ = apdat_.GetGrain();
					}

					// v.1.1.1のVerupdateにてVER_OLDが正しく代入されるVerUp処理を実行
					apdat_.sysSave_.strs[8] = ((object)apdat_.sysSave_.strs[7]).ToString();
					lastCheckVersionTime_ = AppData.GetTimeMillis();
					
					// call from DebugForm.Init
					apdat_.WakeUp();

					init_ = true;
				}
				
				// 位置を復元
				if (apdat_.save_.ints[70] == 1)
				{
					ResetCamera();
					apdat_.save_.ints[70] = 0;
				}
				else
				{
					SetCursor(apdat_.save_.ints[71], apdat_.save_.ints[72]);
				}
				
				// Viewport初期化
				SetTouchValue(0x60000, GetTouchValue(0x60000, 0));
				
				// The offscreen is built from the render, static render and layout callbacks;
				// `ResetOffscreen` only raises a flag that is handled outside this method.
				offGameScreen_ = Offscreen.CreateOffscreen(RenderGameScreen, StaticRender, GameScreenLayout, 0, 1);

				ProgressRepair(AppData.GetTimeMillis());

				if (apdat_.save_.ints[54] == 1)
				{
					ResetPasser();
					apdat_.save_.ints[54] = 0;
				}

				// Reserved tasks are processed and autosaved only when at least one is queued.
				if (apdat_.reserveTask_.Count > 0)
				{
					apdat_.ProcessReserveTaskAll();
					apdat_.AutoSave();
				}
				
				UpdateFactoryObjects();
				
				// The starting camera is captured after the cursor or camera has been placed
				// above.
				initCamX_ = camX_;
				initCamY_ = camY_;
				
				apdat_.LoadMapChipResource(apdat_.mapFactory_);

				apdat_.StartUpdateRankOrTechnology();
				
				apdat_.UpdateShopSale(true);
				UpdateArrivalItem();
				UpdateGroupWork(false);

				apdat_.UpdateLaboEffect();
				apdat_.UpdateOfferList(0);

				// Hourly skill trigger. An unset timestamp starts at now; once 3,600,000 ms have
				// passed, skills 113, 116 and 117 are triggered and the timer restarts. For
				// example, an `Init` 59 minutes later does nothing, while one at 61 minutes
				// triggers.
				if (apdat_.save_.lngs[11] <= 0L)
				{
					apdat_.save_.lngs[11] = main.AppData.GetTimeMillis();
				}

				if (main.AppData.GetTimeMillis() - apdat_.save_.lngs[11] >= 3600000L)
				{
					apdat_.SetPutSkillTrigger(new int[] { 113, 116, 117 });
					apdat_.save_.lngs[11] = main.AppData.GetTimeMillis();
				}

				//タッチアップで進化中のマシンガイドを表示するかチェック
				if (apdat_.save_.ints[94] == 1)
				{
					apdat_.UpdateEvolutionTouchGuide();
				}

				apdat_.UpdateFriendHistory();

				SetFrameRate(true);
			}), true);

			// Game resources are loaded from record (1,14) only while `resGame_` is still null, so
			// later `Init`s reuse them.
			if(apdat_.resGame_ ==null)
			{
				apdat_.resGame_ = new ResourceManager(null, null, null, null, null, null, null);
				apdat_.resGame_.Load(RecordStore.ReadRecord(1,14), 3);
			}

			apdat_.LoadMapResource(apdat_.mapFactory_);
			apdat_.UpdateResource(apdat_.allHumans_);
			
			atlasMode_	= -1;
			UpdateAtlasMode();
			
			app.RunOnUiThread(new ThreadStart(delegate {
				apdat_.AdjustDelayEvents(20);

				// One `Update` runs before the buildings are refreshed. `update_` stays false
				// while each building's `Update(false)` runs and is set back to true afterwards.
				Update();
				apdat_.mapFactory_.update_ = false;
				// A building whose Update throws is skipped, and the loop moves on to the next
				// index.
				for(int i = 0; i < apdat_.mapFactory_.buildings_.Size(); i ++)
				{
					try{
						Building bld = (Building) apdat_.mapFactory_.buildings_.ElementAt(i);
						bld.Update(false);
					}catch(Exception)
					{
						continue;
					}
				}
				apdat_.mapFactory_.update_ = true;
				// Refreshes each group driver's energy, then that of every mechanic, whose
				// character index is stored as a `JInteger` in `mechanic_`.
				foreach(Group g in apdat_.groups_)
				{
					data.Character driver = g.GetDriver();
					if(driver != null)
					{
						driver.UpdateEnergy();
					}

					//メカにエネルギーを反映
					for(int i = 0; i < g.mechanic_.Size(); i ++)
					{
						int mec = ((java.lang.JInteger) g.mechanic_.ElementAt(i)).IntValue();
						apdat_.characters_[mec].UpdateEnergy();
					}
				}

				apdat_.UpdateDriverTension();

				
				apdat_.WakeUp();
				
				//Humanを移動させておく
				for (int i = 0; i < bspHuman_.Count; i ++)
				{
					bspHuman_.Update(bspHuman_[i]);
				}
				
				//サウンドのループ設定
				apdat_.resSound_.sound[14].SetLoop(0);

				apdat_.CheckStatus();

				// Saving is enabled before the save that ends the second UI-thread block.
				GameDefines.IsEnableSave = true;
				apdat_.SaveGame(false, true);
			}), true);
			// Coming back from a race fades in over 5; the flag is cleared either way.
			if (backRace_) GameFront.GetInstance().SetFade(GameFront.Fade.In, 5);
			backRace_	= false;

			// Until event 219 has occurred, finds the garage car, excluding cars in development,
			// with the highest integer research percent. For example, 30 of 120 gives 25, which
			// meets the 20 threshold and fires the event with that car's name and saves its id in
			// slot 90. Ties keep the earlier car because the comparison is strict.
			if (apdat_.CheckAlreadyEvent(219) == false)
			{
				int maxResearchPercent = -1;
				Car maxCar = null;
				for (int i = 0;i < apdat_.garage_.Count;i ++)
				{
					Car car = (Car) apdat_.garage_[i];
					if (car.IsDevelop() == true) continue;

					int researchMax = car.GetData().GetAnalyzeResearchDataMax();
					int research = car.GetResearchFromAnalyze(null);

					int percent = research * 100 / researchMax;
					if (percent > maxResearchPercent)
					{
						maxResearchPercent = percent;
						maxCar = car;
					}
				}

				if (maxResearchPercent >= 20)
				{
					apdat_.ExecEvent(219, LT(maxCar.name_), null);
					apdat_.save_.ints[90] = maxCar.id_;
				}
			}

			// 一時間毎のフラグリセット
			long beginTime = AppData.GetTimeMillis() / 3600000L * 3600000L;
			if (apdat_.save_.lngs[23] == 0)
			{
				apdat_.save_.lngs[23] = beginTime;
			}

			if (apdat_.save_.lngs[23] != beginTime)
			{
				foreach (data.EntryData d in apdat_.mainGrandprix_)
				{
					if (d.state_ == 1 && d.levelupCount_ > 0)
					{
						d.ResetWeather();
					}
				}

				apdat_.save_.lngs[23] = beginTime;
			}

			// Exceptions from the play-data log are swallowed so `Init` always continues.
			try
			{
				if (Assets.MonkeyScript.MonkeyGameLog.FirstEnterGame)
				{
					Assets.MonkeyScript.MonkeyGameLog.SendPlayerPlayData("createrole");
					Assets.MonkeyScript.MonkeyGameLog.FirstEnterGame = false;
				}
			}
			catch (Exception)
			{
			}
			// Runs once per process, as `isStartGameform` is static. Slots 154 and 155 are set to
			// 3 the first time the VIP or ad-removal value is positive, so each billing call is
			// made only once.
			if (!AppData.isStartGameform)
			{
				AppData.isStartGameform = true;
				
				AppData.FXGMoney = apdat_.save_.lngs[0] ^ AppData.FXGYHLong;
				AppData.FXGReportpoint = apdat_.save_.ints[21] ^ AppData.FXGYHInt;
				
				if (AppData.GetInstance().save_.ints[154] != 3 && AppData.isVip > 0)
				{
					AppData.GetInstance().save_.ints[154] = 3;
					system.billing.ui.BillingManager.GetInstance().NewNetPayVIP(AppData.isVip);
				}
				
				if (AppData.GetInstance().save_.ints[155] != 3 && AppData.isADRemove > 0)
				{
					AppData.GetInstance().save_.ints[155] = 3;
					system.billing.ui.BillingManager.GetInstance().NewNetPayAD();
				}
			}
			
			return true;
		}
		
		private void UpdateAtlasMode()
		{
		}
		
		private	void	SetCenterOrigin(bririlin.unity.ui.Graphics g, bool bar)
		{
			// Centers a 240 by 240 area; with the bar, it moves down by a quarter of the extra
			// height. For example, 400 by 480 gives an x of 80 and a y of 120 + 60 = 180, or 120
			// without the bar.
			int hh = view_.GetGameHeight();
			
			int diff = (hh - 240) / 4;
			if (!bar)
				diff = 0;
			
			g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2 + diff);
		}
		
		public void ResetOffscreen()
		{
			resetOffscreen_	= true;
		}

		public	override bool	Update()
		{
			base.Update();
			// ----------------------------------fcm
			if (AppData.isNeedFCM && AppData.FCMLV != 0)
			{
				if (AppData.FCMPlayGameState == 0)
				{
					FCMdtForLimit++;
					if (FCMdtForLimit >= 300)
					{
						// ちゃんと５分たったかな・・？
						FCMdtForLimit = 0;
						
						long currentsec = ClockTime.GetTime() / 1000;
						if (AppData.LastLimittime == 0)
						{
							AppData.LastLimittime = currentsec;
						}
						else
						{
							long sub = currentsec - AppData.LastLimittime;
							AppData.LastLimittime = currentsec;
							AppData.GetInstance().sysSave_.ints[30] += (int)sub;
							if (AppData.GetInstance().sysSave_.ints[30] >= AppData.FCMTimeLimitMax)
							{
								AppData.FCMPlayGameState = 1;
							}
						}
						if (AppData.FCMisTimeToQuit())
						{
							// 退出しろ的
							AppData.FCMPlayGameState = 2;
						}
						
					}
				}
				else
				{
					// Counts down from whatever `FCMdtForLimit` holds, so right after a switch
					// from state 0 (where it was just set to 0) it drops to -1 and fires on the
					// next frame. States 1 and 2 then record the quit time, show three notices and
					// save. State 4 then skips all of that, and forms close once 300 seconds have
					// passed since the recorded time.
					FCMdtForLimit--;
					if (FCMdtForLimit <= 0)
					{
						FCMdtForLimit = 300;
						long currentsec = ClockTime.GetTime() / 1000;
						if (AppData.FCMPlayGameState == 1)
						{
						
							AppData.LastTimeForQuite = currentsec;
							AppData.FCMLimitTimeTC("游戏会在五分钟后自动退出，请手动保存游戏，以防因自动退出对您的存档造成不便。");
							AppData.FCMLimitTimeTC("请您适度游戏，合理安排时间，谨防沉迷游戏！");
							AppData.FCMLimitTimeTC("应国家政策要求，对未成年用户游戏时间进行限制，您的游戏时间已到达限制。");
							
							AppData.GetInstance().SaveGame(false, true);
						} else if (AppData.FCMPlayGameState == 2)
						{
							
							AppData.LastTimeForQuite = currentsec;
							AppData.FCMLimitTimeTC("游戏会在五分钟后自动退出，请手动保存游戏，以防因自动退出对您的存档造成不便。");
							AppData.FCMLimitTimeTC("请您适度游戏，合理安排时间，谨防沉迷游戏！");
							AppData.FCMLimitTimeTC("应国家政策要求，对未成年用户游戏时间进行限制，在每日22时至次日8时禁止登陆游戏。");
							AppData.GetInstance().SaveGame(false, true);
						}
  
						AppData.FCMPlayGameState = 4;
						long dttime = currentsec - AppData.LastTimeForQuite;
						if (dttime >= 300)
						{
							// 游戏退出
							FormManager.GetInstance().RemoveAllForms();
						}
	
					}

					
				}
			}
			// ----------------------------------------fcm-
			if (dialog_ != null && dialog_.dialogId_ == 8008)
			{
				// セーブして終了します
				AppData.GetInstance().SaveGame(false, true);

				string p = IApplication.GetCurrentApp().GetPackageName();
				bririlin.unity.ui.Canvas.OpenBrowser("market://details?id=" + p);

				FormManager.GetInstance().RemoveAllForms();
				return true;
			}
			// A known latest version above 100 pushes that dialog, but only in the main state and
			// only when no other dialog is open.
			if (state_ == STATE_MAIN && 100 < latestVersion_ && dialog_ == null)
			{
				dialog_ = SubForm.MakeDialog(LT("現在の状況をｾｰﾌﾞし、\nｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います"));
				dialog_.dialogId_	= 8008;
				
				return Push(dialog_);
			}
			
			apdat_.UpdatePlayTime();
			
			// Slot 142 becomes 1 once slot 53 reaches 3 and never returns to 0 here.
			if (apdat_.save_.ints[142] == 0 
				&& apdat_.save_.ints[53] >= 3)
			{
				apdat_.save_.ints[142] = 1;
			}
			
			// The `finally` block refreshes the soft label from `state_` even when `_update`
			// throws.
			try
			{
				bool ret = _update();
				
				//Humanを移動させておく
				for (int i = 0; i < bspHuman_.Count; i ++)
				{
					bspHuman_.Update(bspHuman_[i]);
				}
				
				//落ちた時に元の位置に戻るため
				apdat_.save_.ints[71] = apdat_.save_.ints[4];
				apdat_.save_.ints[72] = apdat_.save_.ints[5];
				
				return ret;
			}
			finally
			{
				SetStateSoftLabel(state_);
			}
		}
	}
}
