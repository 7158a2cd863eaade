/*
 * Runs the game's title screen: it animates a sliding logo and a lane of cars, starts a worker
 * thread that loads resources, data tables, the save and online state, and sends the player on to
 * a new game, a continued game, data migration or a server backup. Update calls _update, which
 * first reacts to the dialog that just closed, then steps the animation through Frame, then takes
 * the worker's result from thState_ and thMode_, and last reads input for the current state_.
 * ThreadStart sets thMode_ and thState_ and starts Run on a new thread. Run writes thResult_,
 * thError_ and thState_, and _update handles them and sets thState_ back to THSTATE_NONE. Draw
 * paints from the same fields. Init must run first, since it loads the system save, the title
 * resources and the sounds and starts the first THMODE_LOAD job.
 */
using System;
using System.Collections.Generic;
using java.io;
using java.lang;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.io;
using bririlin.unity.system;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.form;
using bririlin.unity.surface;
using system.friend.ui;
using system;
using system.friend;
using game.friend;
using main;
using data;
using game.multiplay;
using game;
using game.ui;
using system.billing;
using Assets;
using Assets.Scripts.data;
using system.form;
using Thread = java.lang.JThread;
using Runnable = java.lang.JRunnable;
using ext.util;
using UnityEngine;
using Graphics = bririlin.unity.ui.Graphics;
using Canvas = bririlin.unity.ui.Canvas;
using Font = bririlin.unity.ui.Font;
using Debug = UnityEngine.Debug;
using PlayerPrefs = UnityEngine.PlayerPrefs;

namespace form
{
	public class TitleForm : MyFormBase, Runnable
	{
		/// <summary>
		/// One {left, right} soft-label pair per state_ value, indexed by the STATE_ constants 0 to
		/// 7. SetSoftlabel reads the row for the current state and may then override it, so a new
		/// state needs a new row here.
		/// </summary>
		int[][] softLabels_ = new int[][] {
			new int[]{ 0, 0 }, 
			new int[]{ 11, 2 }, 
			new int[]{ 0, 3 }, 
			new int[]{ 0, 0 }, 
			new int[]{ 0, 0 }, 
			new int[]{ 0, 0 },
			new int[]{ 0, 3 },
			new int[]{ 0, 3 }
		};

		/// <summary>
		/// Values of state_, set only through ChangeState. Each value also indexes softLabels_.
		/// </summary>
		const int STATE_LOAD   = 0;
		const int STATE_MENU   = 1;
		const int STATE_ERROR  = 2;
		const int STATE_FINISH = 3;
		const int STATE_VERSIONUP = 4;
		const int STATE_START     = 5;
		const int STATE_MIGRATION = 6;
		const int STATE_BACKUP    = 7;

		int    state_;

		/// <summary>
		/// Static, so AppData.GetMD runs only on the first Init of the process, even when a new
		/// TitleForm is built later.
		/// </summary>
		public static bool isFirstGetMD = true;

		/// <summary>
		/// Values of selMenu_, which the touch layer writes through SetTouchValue. On key 33554432,
		/// _update sends MENU_START to the migration screen, MENU_RANKING to the friend form and
		/// MENU_END to the backup screen.
		/// </summary>
		const int MENU_START   = 0;
		const int MENU_RANKING = 1;
		const int MENU_END     = 2;
		int    selMenu_;

		/// <summary>
		/// Cars of the title animation. Frame sorts this list by pos_ before moving the cars, and
		/// Draw sorts it again by screen y before painting.
		/// </summary>
		List<Car> cars_ = new List<Car>();
		/// <summary>
		/// One animated car: pos_ runs along the road and line_ across it, both in road units that
		/// GetPos maps to the screen. car_ and driver_ pick sprite cells, and wait_ counts down the
		/// frames before the car starts changing speed.
		/// </summary>
		class Car {
			public int   car_;
			public int   driver_;
			public float pos_;
			public float line_;
			public float speed_;
			public float speedMax_;
			public int   frame_;
			public int   wait_;
			/// <summary>
			/// Speed added per step while the car is below speedMax_.
			/// </summary>
			public float acceel_      = 0.7f;
			/// <summary>
			/// Shared buffer that GetPos returns. Each call overwrites it, so a caller must copy
			/// both values before it calls GetPos on the same car again.
			/// </summary>
			float[]      coord_       = new float[2];
			public Car () {
			}
			/// <summary>
			/// Maps road units to the screen: each unit of pos_ moves the car 2 left and 1 down,
			/// and each unit of line_ moves it 2 right and 1 down. Example: pos_ 10 and line_ 4
			/// give x = 252 - 20 + 8 = 240 and y = -193 + 10 + 4 = -179.
			/// </summary>
			public float[] GetPos () {
				coord_[0] = TitleForm.CARBEGIN_X - pos_ * 2 + line_ * 2;
				coord_[1] = TitleForm.CARBEGIN_Y + pos_ * 1 + line_ * 1;
				return coord_;
			}
		}
		/// <summary>
		/// Nine Human models, one for each color 0 to 8. Load builds them, and StartGame hands them
		/// to the new-team dialog.
		/// </summary>
		public Vector carModels_ = new Vector ();
		/// <summary>
		/// AddCar marks the used car_ and driver_ indices in arrays of these sizes. At most eight
		/// cars can exist at once, and no two share a car or a driver.
		/// </summary>
		const int CAR_MAX      = 8;
		const int DRIVER_MAX   = 8;

		/// <summary>
		/// Screen origin that Car.GetPos maps road position 0, lane 0 to.
		/// </summary>
		const int CARBEGIN_X   = 252;
		const int CARBEGIN_Y   = -193;
		/// <summary>
		/// New cars get a random lane in the range of this value. Init also uses it as
		/// ResourceManager.YieldTime while the title is up.
		/// </summary>
		const int CARLINES     = 30;
		/// <summary>
		/// Two cars count as sharing a lane when their line_ values differ by at most 9. They count
		/// as touching when their pos_ values differ by at most 11. AddCar and ControlCar use both
		/// tests.
		/// </summary>
		const int CARHIT_LINES = 9;
		const int CARHIT_SIZE  = 11;

		/// <summary>
		/// Rank gains shown beside the ranking rows. Only index 0 is filled, by UpdatePlayRank.
		/// </summary>
		int[] rankingUp_ = new int[3];

		/// <summary>
		/// The logo's y position. It starts at -170 in Init and Frame slides it toward 10.
		/// </summary>
		float  titleY_;
		/// <summary>
		/// Steps since Init, capped below Int32.MaxValue. Draw passes it, minus 100, as the phase
		/// of the logo shine.
		/// </summary>
		int    titleFrame_;
		/// <summary>
		/// Steps since Init. At 55 it plays the start sound and lets cars move, and from 100 on new
		/// cars may spawn.
		/// </summary>
		int    startFrame_;
		const int START_FRAME    = 55;
		/// <summary>
		/// Besides timing car spawns, the value 100 is reused as the "all done" mark of
		/// loadTaskProgress_, as the full span of the load-bar easing, as the first argument of the
		/// service Init, and as a sprite image index in DrawCar.
		/// </summary>
		const int APPEAR_FRAME   = 100;
		/// <summary>
		/// Steps since the last ChangeState. STATE_START waits for it to pass START_FADE_LENGTH.
		/// </summary>
		int    frame_;
		/// <summary>
		/// Counts steps once the menu has been shown. It drives the menu icons sliding in, the
		/// prompt blink and the friend panel dropping in.
		/// </summary>
		int    menuFrame_;
		/// <summary>
		/// Set on the first step in STATE_MENU and never cleared, so menuFrame_ keeps counting in
		/// every later state.
		/// </summary>
		bool   showLog_;

		/// <summary>
		/// Number of consecutive steps key 2048 has been held. It drops to 0 on any step the key is
		/// up.
		/// </summary>
		int POUND_PRESS_CNT = 0;
		
		/// <summary>
		/// Layout values for the notice panel that DrawNotifyMessage paints.
		/// </summary>
		int ox = 30;
		int oy = 93;

		int mWidth = 188;
		int mHeight = 173;

		int timeX = 90;
		int timeY = 5;

		int STEP = 16;
		int clipX = 10;
		int clipY = 36;								//剪切框的y轴
		int clipW = 170;
		int clipH = 118;
		int posY = 62;							//这些是设置公告显示的长宽

		//===============
		int loadMax_;
		/// <summary>
		/// loadCnt_ out of loadMax_ gives the file-loading share of the load bar. Run, Load and the
		/// pool threads that LoadResource queues all increment loadCnt_.
		/// </summary>
		int loadCnt_;
		/// <summary>
		/// Millisecond clock that Frame uses in STATE_LOAD to run one animation step per 50 ms of
		/// real time.
		/// </summary>
		long lastTime_;

		/// <summary>
		/// Selected row on the backup screen: 0 is the auto-backup toggle, 1 uploads a backup, 2
		/// asks for a data code and reads it.
		/// </summary>
		int backupSelect_;
		/// <summary>
		/// Set to null by Init; nothing shown here reads it.
		/// </summary>
		byte[] regist_;

		/// <summary>
		/// Jobs that Run can do on the worker thread. thMode_ holds the job that is running or has
		/// just finished.
		/// </summary>
		const int THMODE_LOAD = 0;
		const int THMODE_START = 1;
		const int THMODE_MIG_START = 2;
		const int THMODE_MIG_READ  = 3;
		const int THMODE_MIG_CANCEL = 4;
		const int THMODE_MIG_STATE = 5;
		const int THMODE_BACKUP = 6;

		/// <summary>
		/// Lifecycle of thState_: ThreadStart sets RUN, Run ends in SUCCEED or FAILURE, and _update
		/// handles that result and sets NONE again.
		/// </summary>
		const int THSTATE_NONE = -1;
		const int THSTATE_RUN  = 0;
		const int THSTATE_SUCCEED = 1;
		const int THSTATE_FAILURE = 2;

		/// <summary>
		/// The worker thread running Run. Run's finally sets it back to null, and ThreadInterrupt
		/// waits for that.
		/// </summary>
		Thread thread_;
		int    thMode_;
		int    thState_;
		/// <summary>
		/// Data passed between the threads: the data code going to migration calls, the call's
		/// result coming back, and the error text shown when the job fails.
		/// </summary>
		object thArguments_;
		object thResult_;
		Exception thException_;
		string thError_;

		bririlin.unity.ad.InterstitialAd interstitial_;
		int    adType_;

		/// <summary>
		/// Set by InitApp when it has to create the record store.
		/// </summary>
		bool   firstBoot_;

		/// <summary>
		/// Set by the language button's callback in Draw just before that callback runs Init again.
		/// </summary>
		bool changedLangaugePack_;

		/// <summary>
		/// Set once the player accepts restoring the older save. A second failure to load then does
		/// not offer the restore again.
		/// </summary>
		bool restoreTry_;

		/// <summary>
		/// Selected row on the migration screen: 0 starts a migration, 1 asks for a data code.
		/// </summary>
		int migrationSelect_;
		/// <summary>
		/// Time of the last migration-state poll. A new poll starts once 10 seconds have passed
		/// with no worker running.
		/// </summary>
		long migrationCheckTime_;
		/// <summary>
		/// Set after a migration read, just before the title form is replaced. Init then counts a
		/// migration, and StartGame clears the flag.
		/// </summary>
		public bool migrationReboot_;

		/// <summary>
		/// ResourceManager.YieldTime as it was before Init changed it. Finish puts it back.
		/// </summary>
		int backupYieldTime_;

		/// <summary>
		/// Length and CRC64 of the last save bytes that LoadGame passed to apdat_.LoadGame. When
		/// both match the next bytes, LoadGame skips the reload.
		/// </summary>
		int loadSaveLength_;
		long loadSaveHash_;
		/// <summary>
		/// Set once a save has loaded. With a launch argument it adds the backup icon to the menu.
		/// </summary>
		bool saveDataExist_;

		bool showMovie_;
		bool showMoving_;

		/// <summary>
		/// Choices from the new-team dialog (type 18). _update copies them here before it switches
		/// to STATE_START.
		/// </summary>
		public string newGameName_;
		public int newTeamColor_;
		public Owner newTeamOwner_;
		public bool isNewGame_;

		/// <summary>
		/// Optional overlay form. While it is set, it is updated and drawn on top, both soft labels
		/// are blank, and touch values of type 131072 go to it.
		/// </summary>
		LineupForm lineupForm_;

		/// <summary>
		/// Index of the next THMODE_LOAD step. Finished steps are skipped when the load runs again,
		/// and 100 marks the whole load as done.
		/// </summary>
		int loadTaskProgress_;
		/// <summary>
		/// loadCnt_ at the start of the step now running. A rerun of the load restores loadCnt_
		/// from it.
		/// </summary>
		int loadTaskBackup_;
		/// <summary>
		/// Set when the player taps start before loading has finished, so the rerun load ends in
		/// StartGame instead of the menu.
		/// </summary>
		bool startGame_;

		/// <summary>
		/// Set by Run once the user id is set. _update then sends the login play data one time.
		/// </summary>
		bool is_ReadSendLoginData;
		/// <summary>
		/// Lines of course_info.txt. LoadMap fills it, and Load reads it and sets it back to null.
		/// </summary>
		string[] mapInfo_;

		/// <summary>
		/// Number of steps the closing bars of STATE_START run before GameForm replaces this form.
		/// </summary>
		public const int START_FADE_LENGTH = 6;

		public TitleForm () : base (1) 
		{
		}

		/// <summary>
		/// Shows the current state number, for example "TitleForm:1" in the menu.
		/// </summary>
		public override String ToString ()
		{
			return "TitleForm:" + state_;
		}

		/// <summary>
		/// Loads the system save, falling back to older copies if it is broken, then loads the
		/// title graphics and sounds, sets the volumes, places the first eight cars, starts the
		/// THMODE_LOAD worker and the intro music, and registers where backup data comes from.
		/// Every path shown returns true.
		/// </summary>
		public override bool Init ()
		{
			base.Init ();
			if(isFirstGetMD)
			{
				isFirstGetMD=false;
				#region 请求MD
				AppData.GetMD();
				#endregion
			}
			canvas_.SetBackground (Graphics.GetColorOfRGB (255, 255, 255));
	
			canvas_.DecideKeyState ();
			canvas_.SetKeyRepeatInterval(10);
			canvas_.SetKeyDoubleInterval(4);

			Graphics.SetOutlineQuality(1);

			try
			{
				// LoadSystem returning false means there is no system data yet, so InitApp creates
				// the record store and a fresh system save.
				if (!apdat_.LoadSystem (null, false))
				{
					InitApp ();
				}
			} 
			catch 
			{
				// If LoadSystem throws, the system record is treated as broken. The loop reads
				// record 4 on the first pass and record 2 on the third, while the second pass
				// reads nothing. The first non-empty copy that parses wins.
				bool result = false;
				for (int i = 0; i < 3; i++) 
				{
					try 
					{
						byte[] data = null;
						if (i == 0) 
						{
							data = RecordStore.ReadRecord (0, 4);
						}
						else if (i == 2) 
						{
							data = RecordStore.ReadRecord (0, 2);
						}
						if (data != null && data.Length > 0) {
							// Parsing into a throwaway Property first lets broken data throw here,
							// before it reaches apdat_ or overwrites record 0.
							Property work = new Property (AppData.defSysSaveP_, AppData.defSysSaveI_, AppData.defSysSaveL_, AppData.defSysSaveS_, AppData.defSysSaveB_);
							work.Load (data);
							work = null;
							apdat_.LoadSystem (data, false);
							// A copy that parsed is written back over record 0, so the next boot
							// reads it directly.
							RecordStore.WriteRecord (0, 0, data);

							result = true;
							break;
						}

					} 
					catch (System.Exception) 
					{
					}
				}

				if (!result) 
				{
					// With no usable copy, the system save is reset to its defaults and written.
					apdat_.InitSystemSaveData ();
					apdat_.SaveSystem ();
				}
			}

			apdat_.resTitle_ = new ResourceManager (null, null, null, null, null, null, null);
			// Loads the title graphics from record 1, entry 2. Draw and Finish use
			// apdat_.resTitle_.
			apdat_.resTitle_.Load (RecordStore.ReadRecord (1, 2), 3);

			// Any sound set from an earlier Init is disposed first, so a rerun through the
			// language button does not keep two sets.
			if (apdat_.resSound_ != null) apdat_.resSound_.Dispose ();
			apdat_.resSound_ = new ResourceManager (null, null, null, null, null, null, null);
			apdat_.resSound_.Load (AppData.RSFILENAMESS[1][4], 3);
			// Sounds whose index appears in AppData.BGM get sound type 0 and loop forever, except
			// sound 63, which plays once. Every other loaded sound gets type 1. Empty slots are
			// skipped.
			for (int i = 0; i < apdat_.resSound_.sound.Length; i++) {
				if (apdat_.resSound_.sound[i] == null) continue;
				if (Util.Search (AppData.BGM, i, 0, -1) != -1) 
				{
					if (i != 63) apdat_.resSound_.sound[i].SetLoop (-1);
					apdat_.resSound_.sound[i].SetSoundType (0);
				}
				else 
				{
					apdat_.resSound_.sound[i].SetSoundType (1);
				}
			}
			
			SoundPlayer player = SoundPlayer.GetInstance ();
			// A stored volume setting times 51 gives the port volume, so setting 5 gives 255 and
			// setting 0 mutes the port.
			player.SetVolume (0, (apdat_.sysSave_.ints[3] * 51));
			player.SetMute (0, apdat_.sysSave_.ints[3] == 0);
			player.SetVolume (1, (apdat_.sysSave_.ints[4] * 51));
			player.SetMute (1, apdat_.sysSave_.ints[4] == 0);
			apdat_.resSound_.sound[77].SetLoop (-1);
			apdat_.resSound_.sound[65].SetLoop (-1);
			apdat_.resSound_.sound[66].SetLoop (-1);
			apdat_.resSound_.sound[67].SetLoop (-1);

			isNewGame_ = false;
			newGameName_ = string.Empty;

			// STATE_LOAD shows the load bar while the worker started below runs.
			ChangeState (STATE_LOAD);
			titleY_ = -170;
			selMenu_ = MENU_START;
			titleFrame_ = 0;
			menuFrame_ = 0;
			showLog_ = false;
			startFrame_ = 0;
			restoreTry_ = false; 
			
			saveDataExist_ = false;
			loadSaveLength_ = 0;

			for (int i = 0; i < CAR_MAX; i++) {
				int pos = 50 - i * 10 - (i / 2) * 20;
				int line = 4 + (i % 2) * 22;
				AddCar (pos, line);
			}

			game.ServerData gs = game.ServerData.GetInstance ();
			// Restores the cached server data from system blob 4.
			gs.Read (apdat_.sysSave_.bins[4]);
			
			BririlinService service = BririlinService.GetInstance ();
			
			if(migrationReboot_) {
				Counter.CountUp (Counter.Type.Migration);
			}
			
			regist_ = null;
			// The load worker starts before the music. Run itself waits until _update has
			// initialised the service, so its network work starts only after login.
			ThreadStart (THMODE_LOAD);
			lastTime_ = JSystem.CurrentTimeMillis();
			
			// YieldTime is saved here and restored in Finish, so the value 30 holds only while
			// this form is up.
			backupYieldTime_ = ResourceManager.YieldTime;
			ResourceManager.YieldTime = CARLINES;

			loadTaskProgress_ = 0;
			loadTaskBackup_ = 0;
			startGame_ = false;

			#region 背景音乐
			SoundPlayer sp = SoundPlayer.GetInstance ();
			// The stored BGM and SE levels, default 5, override the sysSave_ volumes set above for
			// now. _update sets the sysSave_ volumes again on every update.
			SoundPlayer.GetInstance ().SetVolume (0, PlayerPrefs.GetInt ("BGM", 5) * 51);
			SoundPlayer.GetInstance ().SetMute (0, PlayerPrefs.GetInt ("BGM", 5) == 0);
			SoundPlayer.GetInstance ().SetVolume (1, PlayerPrefs.GetInt ("SE", 5) * 51);
			SoundPlayer.GetInstance ().SetMute (1, PlayerPrefs.GetInt ("SE", 5) == 0);

			sp.Play (apdat_.resSound_.sound[63]);
			// Sound 63 plays first. A separate thread polls every 10 ms while its state is 2 and
			// then starts BGM 64, so Init does not block. Any exception still falls through to the
			// BGM.
			Thread t = new Thread (
				delegate() 
				{
					try 
					{
						while(apdat_.resSound_.sound[63].GetState () == 2) 
						{
							Thread.Sleep (10);
						}
					} 
					catch 
					{
					}
					apdat_.PlayBgm (64);
				}
			);
			t.Start();
			#endregion

			apdat_.resSound_.sound[14].SetLoop (-1);
			apdat_.PlaySe (14);
			player.SetPortMax (6);
			// While a form loads asynchronously, the form manager calls apdat_.DrawLoadingScreen.
			formMan_.SetAsyncMethod (new FormManagerBase.AsyncMethod (apdat_.DrawLoadingScreen));


			SetSoftlabel ();

			apdat_.InitRankPointTable ();
			rankList_.Clear ();
			rankTexts_.Clear ();

			// Supplies the bytes the service uploads as a backup: records 0 and 1 written in order
			// to one stream with StreamUtil.Write. This is the same layout THMODE_MIG_START sends
			// and THMODE_MIG_READ splits apart. It returns null when no game save is loaded.
			service.SetBackupMethod (delegate() {
				if (apdat_.save_ == null) 
				{
					return null;
				}

				// セーブデータの取得.
				ByteArrayOutputStream stream = new ByteArrayOutputStream ();
				StreamUtil.Write (stream, RecordStore.ReadRecord (0, 0), true);
				StreamUtil.Write (stream, RecordStore.ReadRecord (0, 1), true);
				byte[] tmp = stream.ToByteArray ();
				stream.Close ();

				return tmp;
			});
			
			return true;
		}

		/// <summary>
		/// Advances the title animation by one step, or in STATE_LOAD by one step per 50 ms of real
		/// time, at most 5, so the animation keeps time while the loader slows the frame rate.
		/// Example: 237 ms since lastTime_ gives 4 steps and moves lastTime_ on by 200, carrying 37
		/// ms to the next call.
		/// </summary>
		public void Frame ()
		{
			int frmCnt = 1;
			if(state_ == STATE_LOAD) {
				// A negative count means the clock went backwards: the timer restarts and no step
				// runs on this call, because the loop needs a count above 0.
				frmCnt = (int)((JSystem.CurrentTimeMillis() - lastTime_) / 50);
				if(frmCnt < 0) {
					// タイマーリセット.
					lastTime_ = JSystem.CurrentTimeMillis();
				}
				else {
					lastTime_ += frmCnt * 50;
				}
				// The cap drops the extra steps. lastTime_ has already moved past them, so they
				// are not replayed later.
				if(frmCnt > 5) frmCnt = 5;
			}
			while(frmCnt > 0) {
				frmCnt--;

				// titleFrame_ stops just below Int32.MaxValue, while frame_ wraps back to 0.
				titleFrame_ = AppData.ClampMax (titleFrame_ + 1, Int32.MaxValue - 1);
				frame_ = (frame_ + 1) % Int32.MaxValue;

				startFrame_ ++;
				// Runs once, when startFrame_ reaches 55 on its way up. The thread plays sound 65,
				// waits 120 ms, fades it to 200, 128, 64 and 32 in 60 ms steps, then stops it and
				// puts its volume back to 255 for its next play.
				if (startFrame_ == START_FRAME) 
				{
					Thread t = new Thread (delegate() 
					{
						apdat_.PlaySe (65);
						Thread.Sleep (120);
						apdat_.resSound_.sound[65].SetVolume (256 - 56);
						Thread.Sleep (60);
						apdat_.resSound_.sound[65].SetVolume (128);
						Thread.Sleep (60);
						apdat_.resSound_.sound[65].SetVolume (64);
						Thread.Sleep (60);
						apdat_.resSound_.sound[65].SetVolume (32);
						Thread.Sleep (60);
						SoundPlayer sp = SoundPlayer.GetInstance ();
						sp.Stop (apdat_.resSound_.sound[65]);
						apdat_.resSound_.sound[65].SetVolume (255);
					});
					t.Start ();
				}

				if (canvas_.CheckKeyState(2048))
				{
					POUND_PRESS_CNT++;
				}else{
					POUND_PRESS_CNT=0;
				}

				// タイトル.
				float to = 10;
				if (titleY_ < to)
				{
					// The step is a tenth of the remaining distance, held between 0.5 and 2. From
					// -170 the logo moves 2 per step, and within 5 of the target it moves 0.5, so
					// it can pass 10 by up to 0.5 and then stops.
					titleY_ += AppData.ClampMax (2f, AppData.ClampMin ((to - titleY_) / 10f, 0.5f));
				}

				// 車.
				if (startFrame_ >= APPEAR_FRAME) {
					// A new car is tried only when Util.Random(bornRate) returns 0, and the rate
					// is smaller when there are fewer cars, so an empty road fills sooner. AddCar
					// can still refuse when every car or driver is taken or the random spot is
					// blocked.
					int bornRate = 40;
					if (cars_.Count == 0) bornRate = 10;
					if (cars_.Count == 1) bornRate = 20;
					if (cars_.Count == 2) bornRate = 30;
					if(Util.Random (bornRate) == 0) AddCar ();
				}
				// Bubble sort by pos_ ascending, so cars are in road order before the collision
				// and movement passes. The list never holds more than eight cars.
				for (int j = 0; j < cars_.Count - 1; j++) {
					for (int k = cars_.Count - 1; k > j; k--) {
						if (cars_[k - 1].pos_ > cars_[k].pos_) {
							Car tmp = cars_[k];
							cars_[k] = cars_[k - 1];
							cars_[k - 1] = tmp;
						}
					}
				}
				// ControlCar runs on every car before any car moves, so every speed swap uses this
				// step's positions.
				for (int j = cars_.Count - 1; j >= 0; j--) {
					ControlCar (cars_[j]);
				}
				// Runs backwards so RemoveAt does not shift cars not yet visited. UpdateCar
				// returns false once a car passes pos_ 200.
				for (int j = cars_.Count - 1; j >= 0; j--) {
					bool remains = UpdateCar (cars_[j]);
					if (!remains) cars_.RemoveAt (j);
				}

				if (state_ == STATE_MENU || showLog_)
				{
					// Stays set after the menu appears, so menuFrame_ keeps counting even in other
					// states.
					showLog_ = true;
					menuFrame_++;
				}
			}
		}

		/// <summary>
		/// Picks the soft labels for the state from softLabels_, then applies overrides in order,
		/// with the later ones winning. sysSave_.ints[19] of 0 shows only label 24 on the right,
		/// and 1 hides both. A running worker other than the migration poll hides both, and so does
		/// an open lineup form.
		/// </summary>
		public void SetSoftlabel ()
		{
			int labelLeft = softLabels_[state_][0];
			int labelRight = softLabels_[state_][1];
			
			if (apdat_.sysSave_.ints[19] == 0)
			{
				labelLeft = 0;
				labelRight = 24;				
			}
			
			if (apdat_.sysSave_.ints[19] == 1)
			{
				labelLeft = labelRight = 0;
			}

			if (thread_ != null && thMode_ != THMODE_MIG_STATE)
			{
				labelLeft = labelRight = 0;
			}

			if (lineupForm_ != null)
			{
				labelLeft = labelRight = 0;
			}

			SetSoftLabel (labelLeft, labelRight, -1, -1);
		}

		/// <summary>
		/// The labels are set after _update, so they match any state or worker change made during
		/// this update.
		/// </summary>
		public override bool Update ()
		{
			bool tmp = _update ();
			SetSoftlabel ();
			return tmp;
		}


		/// <summary>
		/// Works in a fixed order: login flags from key 1048576, the platform and service login
		/// steps, a billing check, the reaction to the closed dialog, the animation, the lineup
		/// overlay, the worker result, and last the input for the current state. It returns early
		/// while a worker other than the migration poll runs, so no menu input is read then.
		/// </summary>
		public bool _update ()
		{

			base.Update ();
			
			// While the notice shows, a press of key 1048576 closes it and raises
			// waitLoadingLogin, which the login block below handles.
			if (ThirdPartyPlatform.NoticeContralLoginServer && canvas_.CheckKeyPulse (1048576))
			{
				ThirdPartyPlatform.NoticeContralLoginServer = false;
				GameDefines.waitLoadingLogin = true;
			}

			if(AppData.IsShowLoginBTN && canvas_.CheckKeyPulse(1048576))
			{
				AppData.IsShowLoginBTN = false;
				TalkingDataGA.LoginAg ();
			}

			#region SDK登录

			// 准备发送登录成功
			if (GameDefines.waitLoadingLogin) 
			{
				if (GameDefines.sdkHasTellUseMScript) 
				{
					// With sdkHasTellUseMScript set, the login request is sent only while
					// hasAsksdkLogin is still false. Without SDK login, the platform login starts
					// directly. Both paths clear waitLoadingLogin.
					if (!GameDefines.hasAsksdkLogin) {
						GameDefines.hasAsksdkLogin = true;
						GameDefines.waitLoadingLogin = false;
						// 各种第三方请求
						TalkingDataGA.Login ();
					}
				} else if (!ThirdPartyPlatform.useSDKLogin) {
					GameDefines.hasAsksdkLogin = true;
					GameDefines.waitLoadingLogin = false;
					ThirdPartyPlatform.AtlanticLogin();
				} else {
					Debug.LogWarning ("useSDKLogin else");
				}
			}

			// 如果已经发送过登录成功，并且读取到用户资料后，发送登录信息
			if (GameDefines.hasAsksdkLogin && is_ReadSendLoginData) 
			{
				// Sends the login play data once. Both the login request here and the user-id step
				// in Run must have happened first.
				GameDefines.hasAsksdkLogin = false;
				Assets.MonkeyScript.MonkeyGameLog.SendPlayerPlayData("login");
			}
			#endregion

			#region 联网登录
			// Raised when the system data download finishes. It is cleared first, so
			// OnOssDownLoadSysSuccess runs once per download.
			if (Singleton<Globals>.Instance.MOssManager.isDownLoadDataPrepared) 
			{
				Singleton<Globals>.Instance.MOssManager.isDownLoadDataPrepared = false;
				OnOssDownLoadSysSuccess ();
			}

			// 当net login 流程全部结束并连上服务器后
			if (GameDefines.loginFinish && !kiaroService_init) 
			{
				// Initialises the service once, after login has finished. Setting
				// kiaroService_init also releases Run, which waits for it, so no worker job starts
				// its network work before this point.
				BririlinService ks = BririlinService.GetInstance ();
				ks.Init (APPEAR_FRAME, GameDefines.PHP_Server_Name, GameDefines.PHP_Server_Name, AppData.GetInstance ().sysSave_.bins [5], 2, false);
				setLogLevel (ks);
				kiaroService_init = true;
			}
			
			// Runs only when IsGetRefreshPay is exactly 1 and then moves it to 2, so this block
			// runs once.
			if(GameDefines.IsGetRefreshPay == 1) 
			{
				GameDefines.IsGetRefreshPay++;
		        MyBilling a = MyBilling.GetInstance();
		        if (GameDefines.ISOpenBilling)
		        {
		            // If billing item 0 exists and its state is not 0, ads are switched off and
		            // the ad call is made only on OPPO. Otherwise the ad call is always made.
		            if ((a.GetItem(0)  != null) && (a.GetItem(0).GetState() != 0))
		            {
		                GameDefines.ADMOB_ENABLE = false;
		                if (AppData.isOPPO)
		                {
		                    TalkingDataGA.DoCallAD (CYReceiver.ADchannelStr);
		                }
		            }
		            else
		            {
						TalkingDataGA.DoCallAD (CYReceiver.ADchannelStr);
		            }
		        }
			}
			#endregion
			
			// ダイアログの反応.
			if (dialog_ != null)
			{
				
				// Dialog 8000 is the restore offer made by ContinueGame or by a THMODE_START
				// failure. Result 0 swaps records 1 and 3, so the older save becomes current and
				// the failed one is kept as the backup, then the load runs again with restoreTry_
				// set.
				if (dialog_.dialogId_ == 8000)
				{
					if (dialog_.result_ == 0)
					{
						byte[] save = null;
						byte[] backup = null;
						try 
						{
							// A missing record throws IllegalFileException and leaves its variable
							// null, so only records that exist and are not empty are copied.
							save = RecordStore.ReadRecord (0, 1);
						}
						catch (IllegalFileException) 
						{
							/* 存在しない場合 */
						}
						try 
						{
							backup = RecordStore.ReadRecord (0, 3);
						}
						catch (IllegalFileException) 
						{
							/* 存在しない場合 */
						}

						if (backup != null && backup.Length > 0) 
						{
							RecordStore.WriteRecord (0, 1, backup);
						}
						if (save != null && save.Length > 0) 
						{
							RecordStore.WriteRecord (0, 3, save);
						}
						restoreTry_ = true;
						ContinueGame(true);
					}
					dialog_ = null;
				}
				else if (dialog_.dialogId_ == 8001 && dialog_.result_ == 0)
				{
					// Dialog 8001 confirms cancelling a migration. The cancel job sends the data
					// code kept in strs[6].
					ThreadStart(THMODE_MIG_CANCEL, apdat_.sysSave_.strs[6].ToString());
				}
				else if (dialog_.type_ == 18 && dialog_.result_ == 1)
				{
					// Result 1 of the new-team dialog copies its name, owner and color, then
					// enters STATE_START, whose fade later opens GameForm.
					newGameName_ = dialog_.text_;
					newTeamOwner_ = dialog_.owner_;
					newTeamColor_ = dialog_.human_.color_;
					isNewGame_ = true;
					ChangeState(STATE_START);
				}
				else if (state_ == STATE_MENU)
				{

					// value1_ tells which menu dialog closed. Value 0 is the exit confirmation
					// from soft label 2, and its result 0 removes every form. Value 1 with result
					// 0 opens the site.
					if (dialog_.value1_== 0  && dialog_.result_ == 0)
					{
						dialog_ = null;
						TalkingDataGA.DoGameOver();
						formMan_.RemoveAllForms(); return true;
					}

					if (dialog_.value1_== 1 && dialog_.result_ == 0)
					{
						dialog_ = null;
						Canvas.OpenBrowser(Config.URL_SITE);
					}
				}
				else if (state_ == STATE_ERROR)
				{
					// In STATE_ERROR any dialog closing ends the app by removing all forms.
					formMan_.RemoveAllForms(); return true;
				}
				else if (state_ == STATE_MIGRATION)
				{
					// On the migration and backup screens the only dialog is the confirmation that
					// the selected row pushes. Result 0 starts that row's job, and the update
					// stops there.
					if (dialog_.result_ == 0 && migrationSelect_ == 0)
					{
						ThreadStart(THMODE_MIG_START);
					}
					dialog_ = null;
					return false;
				}
				else if (state_ == STATE_BACKUP)
				{
					if (dialog_.result_ == 0 && backupSelect_ == 1)
					{
						ThreadStart(THMODE_BACKUP);
					}
					dialog_ = null;
					return false;
				}
				dialog_ = null;
			}

			// アニメーション.
			Frame ();
			
			// ラインナップフォーム.
			if (lineupForm_ != null)
			{
				// The overlay gets its own update, and it is finished and dropped once open_ goes
				// false.
				lineupForm_.Update ();
				if (!lineupForm_.open_)
				{
					lineupForm_.Finish ();
					lineupForm_ = null;
				}
			}

			// スレッド制御.
			if (thState_ != THSTATE_NONE)
			{
				if (thState_ == THSTATE_RUN)
				{
					// While a job runs, the update ends here, except for the migration poll, which
					// runs quietly behind the normal input.
					if (thMode_ != THMODE_MIG_STATE)
					{
						return true;
					}
				}
				else
				{
					// The finally below resets the worker fields in every outcome, even when a
					// branch returns, so each result is handled only once.
					try
					{
						if (thState_ == THSTATE_SUCCEED)
						{
							if (thMode_ == THMODE_LOAD)
							{
								// startGame_ means the player already pressed start, so the game
								// opens at once. Otherwise the menu opens, with the lineup overlay
								// if it is due.
								if(startGame_) 
								{
									StartGame();
								}
								else 
								{
									ChangeState(STATE_MENU);
									if (system.lineup.MyLineup.GetInstance ().CheckShowableLineup ())
									{
										lineupForm_ = new LineupForm (LineupForm.TYPE_MAIN);
										lineupForm_.Init ();
									}
								}
							}
							else if (thMode_ == THMODE_START)
							{
								ContinueGame();
							}
							else if (thMode_ == THMODE_MIG_START)
							{
								// 移行開始やり直し用に移行IDを保存しておく.
								apdat_.sysSave_.ints[19] = 0;
								// Keeps the data code from the server in strs[6] and sets ints[19]
								// to 0, which switches the title to the migration-wait display and
								// its 10-second poll.
								apdat_.sysSave_.strs[6] = (string)thResult_;
								apdat_.SaveSystem ();
								ChangeState(STATE_MENU);
							}
							else if (thMode_ == THMODE_MIG_READ)
							{
								// The downloaded records 0 and 1 replace the local system and save
								// records. The system is then reloaded, a completion message is
								// shown, the app is rebooted, and a fresh title form is put in
								// place, marked by migrationReboot_.
								byte[][] data = (byte[][])thResult_;
								RecordStore.WriteRecord (0, 0, data[0]);
								RecordStore.WriteRecord (0, 1, data[1]);
								
								apdat_.LoadSystem (null, false);
								
								Dialog dialog = new Dialog (0, LT ("完了"));
								dialog.SetText (LT ("データの移行が完了しました。\nアプリを再起動します"));
								dialog.Show ();
								BririlinService.GetInstance ().Reboot ();
								apdat_.PlayBgm (-1);
								migrationReboot_ = true;
								return formMan_.ChangeCurrentForm (apdat_.frmTitle_, false);
							}
							else if (thMode_ == THMODE_MIG_CANCEL || thMode_ == THMODE_MIG_STATE)
							{
								// The server's migration state replaces ints[19] only when it has
								// changed. Any non-zero state also clears ints[27], the flag that
								// makes the menu start a migration again.
								int tmp_type = (int)thResult_;
								if (tmp_type != apdat_.sysSave_.ints[19]) 
								{
									apdat_.sysSave_.ints[19] = tmp_type;
									if (tmp_type != 0)
									{
										apdat_.sysSave_.ints[27] = 0;
									}
									apdat_.SaveSystem ();
								}
							}
							else if (thMode_ == THMODE_BACKUP)
							{
								Dialog dialog = new Dialog (0, LT ("完了"));
								dialog.SetText (LT ("バックアップに成功しました。\nもしデータが消えた時は、サポートへ連絡してください。"));
								dialog.Show ();
							}
						}
						else if (thState_ == THSTATE_FAILURE)
						{
							if (thMode_ == THMODE_LOAD)
							{
								// A short error, under 50 characters, goes to the game's own
								// dialog once the common resources exist. A longer one, or one
								// raised before they load, uses a native dialog. The menu opens
								// either way.
								if (apdat_.resCom_ != null && thError_.Length < 50)
								{
									Push (thError_);
								}
								else
								{
									Dialog dialog = new Dialog (0, LT ("ｴﾗｰ"));
									dialog.SetText (thError_);
									dialog.Show ();
								}
								ChangeState(STATE_MENU);
							}
							else if (thMode_ == THMODE_START)
							{
								// After a failed start the half-loaded save is dropped. A new game
								// only reports the failure. A continue offers the restore only if
								// none was tried yet and record 3 holds data.
								apdat_.save_ = null;
								
								if(isNewGame_) {
									return Push (LT ("ゲーム開始に失敗しました"));
								}

								bool hasOldDataFile = false;
								if (!restoreTry_) 
								{
									byte[] data = RecordStore.ReadRecord (0, 3);
									if (data != null && data.Length > 0) 
									{
										hasOldDataFile = true;
									}
								}

								if (hasOldDataFile) 
								{
									dialog_ = SubForm.MakeDialog (LT ("ロードに失敗しました\n１つ前のデータへ戻しますか？"), LT ("はい\tいいえ"));
									dialog_.dialogId_ = 8000;
									return Push (dialog_);
								}
								return Push (LT ("ロードに失敗しました"));
							}
							else if (thMode_ != THMODE_MIG_STATE) 
							{
								// Other jobs that fail report the HTTP error text when Http has an
								// error code, else a general message. Failures of the migration
								// poll stay silent.
								if (bririlin.unity.io.Http.GetErrorCode() == 0) 
								{
									Push(LT("エラーが発生しました"));
								}
								else 
								{
									Push(bririlin.unity.io.Http.GetErrorText());
								}
							}
						}
					}
					finally
					{
						thState_ = THSTATE_NONE;
						thException_ = null;
						thArguments_ = null;
						thResult_ = null;
					}
					// A finished job takes the whole update, and state input resumes on the next
					// one.
					return true;
				}
			}
			
			// 引き継ぎ待ち時間.
			if (apdat_.sysSave_.ints[19] == 0 ||
			    apdat_.sysSave_.ints[19] == 1)
			{
				// While migration waits (ints[19] is 0 or 1), only soft label 24 and the poll are
				// handled. With ints[27] set the cancel goes straight to the server; otherwise
				// dialog 8001 asks first.
				if (apdat_.IsPushSoftLabel(24))
				{
					if (apdat_.sysSave_.ints[27] == 1)
					{
						ThreadStart(THMODE_MIG_CANCEL, apdat_.sysSave_.strs[6].ToString());
						return true;
					}
					else
					{
						dialog_ = SubForm.MakeDialog (LT ("データ移行を中止します"), LT ("はい\tいいえ"), 1);
						dialog_.dialogId_ = 8001;
						return Push (dialog_);
					}
				}
				
				// The poll timer restarts while any job runs, so a poll starts only 10 seconds
				// after the worker is idle. Example: a cancel that ends at time t makes the next
				// poll start just after t + 10 s.
				if (migrationCheckTime_ == 0 || thState_ != THSTATE_NONE)
				{
					migrationCheckTime_ = JSystem.CurrentTimeMillis();
				}
				if (thState_ == THSTATE_NONE && JSystem.CurrentTimeMillis() - migrationCheckTime_ > 10000L)
				{
					migrationCheckTime_ = JSystem.CurrentTimeMillis();
					ThreadStart(THMODE_MIG_STATE, apdat_.sysSave_.strs[6].ToString());
				}
			}
			else if (state_ == STATE_MENU)
			{
				if (apdat_.IsPushSoftLabel(2))
				{
					// When the platform asks for its own quit flow, that replaces the exit dialog.
					if (GameDefines.B_NeedCallSDKQuit)
					{
						TalkingDataGA.DoSDKCallQuit ();
						return true;
					}
					dialog_ = SubForm.MakeDialog (LT ("ゲームを終了します"), LT ("はい\tいいえ"), 1);
					dialog_.value1_ = 0;
					return formMan_.Push (dialog_);
				}
				if (apdat_.IsPushSoftLabel (11))
				{
					Canvas.OpenBrowser(Config.URL_SITE);
					return true;
				}

				if (canvas_.CheckKeyPulse(1048576))
				{
					// If the load has not finished (loadTaskProgress_ is not 100), the load runs
					// again with startGame_ set. Finished steps are skipped, and StartGame follows
					// its success.
					if(loadTaskProgress_ != APPEAR_FRAME) 
					{
						startGame_ = true;
						ChangeState(STATE_LOAD);
						ThreadStart(THMODE_LOAD);
					}
					else 
					{
						StartGame();
					}
				}
				else if (canvas_.CheckKeyPulse (33554432))
				{
					// selMenu_ holds the value of the last touched menu icon, set through
					// SetTouchValue.
					if (selMenu_ == MENU_START)
					{
						ChangeState (STATE_MIGRATION);
						return true;
					}
					if (selMenu_ == MENU_RANKING)
					{
						Push (system.friend.ui.FriendData.GetInstance ().GetCurrentForm ());
						return true;
					}
					if (selMenu_ == MENU_END)
					{
						ChangeState (STATE_BACKUP);
						return true;
					}
				}
				else if (canvas_.CheckKeyPulse (67108864))
				{
					// Key 67108864 also comes from a touch on the ranking box drawn by Draw.
					return Push (new SubForm (14));
				}

				// もし引き継ぎ待ち状態なら、サブ画面を切り替え.
				if(apdat_.sysSave_.ints[27] == 1) 
				{
					ChangeState (STATE_MIGRATION);
					ThreadStart (THMODE_MIG_START);
				}
			}
			else if (state_ == STATE_ERROR)
			{
				if (apdat_.resCom_ != null)
				{
					// With the common resources loaded the error uses the game's dialog. Otherwise
					// a native dialog shows it and the app closes.
					dialog_ = SubForm.MakeDialog (thError_);
					return formMan_.Push (dialog_);
				}
				Dialog dialog = new Dialog (0, LT ("ｴﾗｰ"));
				dialog.SetText (thError_);
				dialog.Show ();
				formMan_.RemoveAllForms ();
				return true;
			}
			else if (state_ == STATE_VERSIONUP)
			{
				Canvas.VersionUp(Config.URL_VERSIONUP);
				formMan_.RemoveAllForms();
				IApplication.GetCurrentApp().Terminate();				
				return true;
			}
			else if (state_ == STATE_FINISH)
			{
				// Swaps apdat_.frmTitle_ in as the current form, with no transition.
				formMan_.ChangeCurrentForm (apdat_.frmTitle_, false);				
			}
			else if (state_ == STATE_START)
			{
				// Waits until the fade drawn in Draw has run START_FADE_LENGTH steps, then builds
				// GameForm and switches to it.
				if(frame_ > START_FADE_LENGTH) 
				{
					apdat_.frmGame_ = new GameForm ();
					GameForm gameForm = apdat_.frmGame_;
					return formMan_.ChangeCurrentForm (gameForm, true);
				}
			}
			else if (state_ == STATE_MIGRATION)
			{
				int length = 2;
				if (Active ())
				{
					if (canvas_.CheckKeyRepeat (131072))
					{
						// Moves the row with wrap-around over 2 rows: from 0, up gives (0 - 1 + 2)
						// % 2 = 1, and down from 1 gives (1 + 1 + 2) % 2 = 0.
						migrationSelect_ = (migrationSelect_ - 1 + length) % length;
					}
					if (canvas_.CheckKeyRepeat (524288))
					{
						migrationSelect_ = (migrationSelect_ + 1 + length) % length;
					}
					if (canvas_.CheckKeyPulse (1048576))
					{
						if (migrationSelect_ == 0)
						{
							return Push (LT ("ゲームデータの移行を始めます"), LT ("はい\tいいえ"));
						}
						else
						{
							// Asks for a data code of up to 12 characters. A non-null code is
							// checked against the banned-word list, and if it passes,
							// THMODE_MIG_READ downloads that code's data. The callback runs later,
							// so this update returns at once.
							dalviren.panel.MainPanel tmp = new dalviren.panel.MainPanel (BririlinText.LT ("ﾃﾞｰﾀｺｰﾄﾞを入力して下さい"), string.Empty, 12, 1, BririlinText.LT ("ﾃﾞｰﾀｺｰﾄﾞ"));
							tmp.Show (canvas_, delegate(string code) {
								if(code != null) 
								{
									StreamingData streamData = StreamingData.GetInstance ();
									if (streamData.CheckIfHaveBanWord (code)) 
									{
										FormManager.GetInstance ().Push (SubForm.MakeDialog ("不可使用禁用词，请重试"));
									}
									else 
									{
										ThreadStart (THMODE_MIG_READ, code);
									}
								}
							});
							return true;
						}
					}
					if (apdat_.IsPushSoftLabel (3))
					{
						ChangeState (STATE_MENU);
					}
				}
			}
			else if (state_ == STATE_BACKUP)
			{
				int length = 3;
				if (Active ())
				{
					if (canvas_.CheckKeyRepeat (131072))
					{
						// Same wrap-around as the migration screen, over 3 rows: up from 0 gives
						// (0 - 1 + 3) % 3 = 2.
						backupSelect_ = (backupSelect_ - 1 + length) % length;
					}
					if (canvas_.CheckKeyRepeat (524288))
					{
						backupSelect_ = (backupSelect_ + 1 + length) % length;
					}
					if (backupSelect_ == 0)
					{
						// Row 0 flips auto-backup on key 65536 or 262144. Pressing key 1048576 on
						// it does nothing.
						if (canvas_.CheckKeyRepeat (65536) ||
						    canvas_.CheckKeyRepeat (262144))
						{
							BririlinService service = BririlinService.GetInstance ();
							service.IsAutoBackup = !service.IsAutoBackup;
						}
					}
					if (canvas_.CheckKeyPulse (1048576))
					{
						if (backupSelect_ == 0)
						{
						}
						else if (backupSelect_ == 1)
						{
							return Push (LT ("ゲームデータをサーバーへ\nバックアップします"), LT ("はい\tいいえ"));
						}
						else
						{
							// Reads a backup through the same data-code path as migration,
							// THMODE_MIG_READ.
							dalviren.panel.MainPanel tmp = new dalviren.panel.MainPanel (BririlinText.LT ("ﾃﾞｰﾀｺｰﾄﾞを入力して下さい"), string.Empty, 12, 1, BririlinText.LT ("ﾃﾞｰﾀｺｰﾄﾞ"));
							tmp.Show (canvas_, delegate(string code) {
								if(code != null) 
								{
									StreamingData streamData = StreamingData.GetInstance ();
									if (streamData.CheckIfHaveBanWord (code)) 
									{
										FormManager.GetInstance ().Push (SubForm.MakeDialog ("不可使用禁用词，请重试"));
									}
									else 
									{
										ThreadStart (THMODE_MIG_READ, code);								
									}
								}
							});
							return true;
						}
					}
					else if (apdat_.IsPushSoftLabel (3))
					{
						ChangeState (STATE_MENU);
					}
				}
			}
			
			SoundPlayer player = SoundPlayer.GetInstance();
			// Volumes are set again from sysSave_ on every update, so a changed setting takes
			// effect within one update. Settings 0 to 5 map to 0 to 255.
			player.SetVolume (0, (apdat_.sysSave_.ints[3] * 51));
			player.SetMute (0, apdat_.sysSave_.ints[3] == 0);
			player.SetVolume (1, (apdat_.sysSave_.ints[4] * 51));
			player.SetMute (1, apdat_.sysSave_.ints[4] == 0);

			return true;
		}


		/// <summary>
		/// Loads the saved game and, when change is true, moves to the start state. When change is
		/// false, as in the background preload, no state or dialog changes happen. Failures inside
		/// LoadGame reach the outer catch, which clears the save and offers the restore when change
		/// is true.
		/// </summary>
		void ContinueGame(bool change = true)
		{
			// Loads only when a save is recorded (ints[6] is not -1) and Has_GameSave is set.
			// Otherwise, with change true, an error dialog is pushed.
			if (apdat_.sysSave_.ints[6] != -1 && GameDefines.Has_GameSave)
			{
				try
				{
					if (change)
					{
						// The soft labels are cleared on the canvas at once, since the switch to
						// the game follows.
						canvas_.SetSoftLabel (string.Empty, string.Empty, (string)null, (string)null);
						canvas_.UpdateSoftLabel ();
					}

					try
					{
						LoadGame ();
						// A load that leaves save_ null counts as a failure and goes to the outer
						// catch.
						if(apdat_.save_ == null) 
						{
							throw new Exception();
						}
					}
					catch (Exception)
					{
						throw;
					}
					
					if (change)
					{
						ChangeState (STATE_START);
					}
				}
				catch(Exception e)
				{
					apdat_.save_ = null;
					if (Config.PRINT)
					{
						Log.Info (e);
					}
					
					if (change)
					{
						// Compares record 1 with the backup record 3 byte by byte. The restore
						// offer appears only when they differ, because an identical copy would
						// fail in the same way. Unequal lengths decide at once; equal lengths stop
						// at the first differing byte.
						byte[] save = RecordStore.ReadRecord (0, 1);
						byte[] backup = RecordStore.ReadRecord (0, 3);
						bool equal = (save.Length == backup.Length);
						for (int size = 0; size < save.Length && equal; size++) 
						{
							equal = (save[size] == backup[size]);
						}

						if (equal) 
						{
							formMan_.Push (SubForm.MakeDialog (LT ("ロードに失敗しました")));
						}
						else 
						{
							dialog_ = SubForm.MakeDialog (LT ("ロードに失敗しました\n１つ前のデータへ戻しますか？"), LT ("はい\tいいえ"));
							dialog_.dialogId_ = 8000;
							formMan_.Push (dialog_);
						}
					}
				}
			}
			else if (change)
			{
				formMan_.Push (SubForm.MakeDialog (LT ("加载资源有误，请联系客服(13_apdat_.sysSave_.ints[AppData.SYSSAVEI_SAVE_DATE])")));
			}
		}

		/// <summary>
		/// Gets the save bytes: the cloud copy when OssManager.IsUseOss is set, otherwise the data
		/// passed in or record 1. It loads them unless they match the last load in length and
		/// CRC64. Example: Run's preload loads record 1 and records its length and hash, and
		/// StartGame's later ContinueGame reads the same bytes and returns without loading again.
		/// </summary>
		private void LoadGame(byte[] data = null)
		{
			if (OssManager.IsUseOss) 
			{
				if (Singleton<Globals>.Instance.MOssManager.isDownLoadDataPrepared_Save) 
				{
					// In the Windows editor, or in the HTTP or C# download modes, the copy already
					// downloaded into memory is used. Otherwise the local file for slot 1 of this
					// player is read.
					if (UnityEngine.Application.platform == RuntimePlatform.WindowsEditor || GameDefines.USE_Http_Download_Store || GameDefines.UseCsharpOss) 
					{
						data = MonkeyData.TestDownloadNetPlayerData_Save;
					} 
					else 
					{
						string gamavaluedataId = GameDefines.GAME_ID + "_" + Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID + "_slotNum" + 1;
						data = MonkeyData.LoadDataFromLocal(gamavaluedataId);
					}
				}
				else if(GameDefines.Has_GameSave)
                {
					Push ("数据加载有误，请联系客服(11)");
				}
				else 
				{
					Push ("莫名情况，请联系客服(12)");
				}
			} 
			else if (data == null) 
			{
				data = RecordStore.ReadRecord (0, 1);
			}



			long hash = CRC64.GetValue (data);
			if (loadSaveLength_ == data.Length && loadSaveHash_ == hash) 
			{
				return;
			}

			apdat_.LoadGame (data);

			// Recorded only after apdat_.LoadGame returns, so a load that throws is redone in full
			// on the next call.
			loadSaveLength_ = data.Length;
			loadSaveHash_ = hash;
			saveDataExist_ = true;
		}

		/// <summary>
		/// Opens the new-team dialog, type 18, prefilled with the last chosen name. _update handles
		/// its result.
		/// </summary>
		private void NewGame ()
		{
			dialog_ = new SubForm (18);
			dialog_.text_ = newGameName_;
			Push (dialog_);
		}

		/// <summary>
		/// Fills the game area with black and moves the origin so a 240-wide layout sits in the
		/// middle: a view 320 wide gives an origin x of (320 - 240) / 2 = 40.
		/// </summary>
		public void SmartBeginPaint(Graphics g)
		{
			g.SetColor (0, 0, 0);
			g.FillRect (0, 0, view_.GetGameWidth (), view_.GetGameHeight ());

			g.SetOrigin ((view_.GetGameWidth () - 240) / 2, 0);
			
		}

		/// <summary>
		/// Paints in layers. Inside the GL block come the background, cars, logo, caption, frame,
		/// load bar, then the migration box, menu or backup window by state, and the connecting
		/// mark. Outside it come the start fade, friend panel, language button, lineup overlay,
		/// activation prompt, notice and login button. Touch areas are registered while drawing, so
		/// touches follow what the last Draw showed.
		/// </summary>
		public override void Draw (Graphics g)
		{
			base.Draw (g);

			g.BeginGLRender (true);
			{
				if (lineupForm_ != null){
					// While the overlay is open, touch registration is off for everything drawn
					// before it. The overlay turns it back on just before it draws, so only the
					// overlay takes touches.
					view_.SetTouchRegistEnable (false);
				}
				
				int height = view_.GetGameHeight ();
				apdat_.resTitle_.DrawSeb (g, 0, height, 0);
				
				// 車.
				apdat_.resTitle_.DrawSeb (g, 0, height, 17, apdat_.sysSave_.ints[28]);

				// Sorted again by screen y from GetPos, so cars lower on the screen are drawn
				// later and cover the ones behind. Frame sorts the list back by pos_.
				for (int j = 0; j < cars_.Count - 1; j++) {
					for (int k = cars_.Count - 1; k > j; k--) {
						if (cars_[k - 1].GetPos()[1] > cars_[k].GetPos()[1]) {
							Car tmp = cars_[k];
							cars_[k] = cars_[k - 1];
							cars_[k - 1] = tmp;
						}
					}
				}

				apdat_.resTitle_.seb[8].GetSprites(0);		//车

				foreach(Car car in cars_){
					DrawCar(g, 0, height, car);
				}

				apdat_.resTitle_.DrawSeb (g, 0, height, 1);

				g.PushMatrix (Matrix.ScaleTemporary (0.5f, 0.5f, 0, 0));
				apdat_.resTitle_.DrawSeb (g, 120f, titleY_, 2, 0);
				// The shine's phase is titleFrame_ minus 100, so it is negative during the first
				// 100 steps.
				Util.DrawShine (g, 120f, titleY_, apdat_.resTitle_.seb[2], 1, titleFrame_ - APPEAR_FRAME, 2, 80, 1);
				g.PopMatrix ();

				// A caption under the logo is shown for languages other than Japanese and en-US,
				// and not for codes starting with "*". Its backing box is at least 80 wide.
				if (Jp () == false && Language.GetLanguageCode () != null && Language.GetLanguageCode () != "en-US" && !Language.GetLanguageCode ().StartsWith ("*")) {
					String str = LT ("パドックGP2");
					g.PushFont (9);
					int x = 120, width = AppData.ClampMin (g.StringWidth (str), 80), y = 125;
					g.SetColor (0, 0, 0, 96);
					g.FillRect (x - width / 2 - 1, y - 0.5f, width + 2, g.GetFont ().GetHeight () + 1);
					g.SetColor (255, 255, 255);
					g.DrawString (str, x, y, 2);
					g.PopFont ();
				}

				apdat_.resTitle_.DrawSeb (g, 0, 0, 3, 0);
				apdat_.resTitle_.DrawSeb (g, 0, height, 3, 1);
				
				if(state_ == STATE_LOAD && loadMax_ > 0) 
				{
					// The frame sprite is centred on x 120, and the bar inside it grows to the
					// sprite's full width, sprite[4], as GetProgress goes from 0 to 100.
					short[] rect = apdat_.resTitle_.seb[5].GetBoundingRect (0);
					int x = 120 - rect[2] / 2;
					int y = height - 19;
					apdat_.resTitle_.DrawSeb (g, x, y, 5, 0);
					
					int[] sprite = apdat_.resTitle_.seb[5].GetSprite (1, 0);
					int barWidth = Graph.Easing (0, sprite[4], APPEAR_FRAME, GetProgress(), 0);
					if (barWidth > 0) 
					{
						g.DrawImage (apdat_.resTitle_.img[sprite[1]], x + sprite[6], y + sprite[7], sprite[2], sprite[3], barWidth, sprite[5]);
					}
				}

				if(apdat_.sysSave_.ints[19] == 0 ||
				   apdat_.sysSave_.ints[19] == 1) 
				{
					// The migration box shows when no job runs, or while only the poll runs. It
					// sits in the middle of the space below y 160: a view 320 high gives y = 160 +
					// 80 - 40 = 200.
					if (thState_ == THSTATE_NONE || thMode_ == THMODE_MIG_STATE) 
					{
						int width = 210;
						int height2 = 80;
						int x = view_.GetGameWidth () / 2 - width / 2;
						int y = 160 + (view_.GetGameHeight () - 160) / 2 - height2 / 2;
						g.SetColor (255, 255, 255);
						apdat_.FillArcRect (g, x, y, width, height2, 3);
						g.SetColor (0, 60, 120);
						apdat_.FillArcRect (g, x + 2, y + 2, width - 4, height2 - 4, 2);
						
						string text = string.Empty;
						if (apdat_.sysSave_.ints[19] == 0) 
						{
							text = LT ("移行先の端末を起動して、\nﾃﾞｰﾀｺｰﾄﾞを入力してください。" +
								"\n\nﾃﾞｰﾀｺｰﾄﾞ『<co=255,255,0><0></co>』", apdat_.sysSave_.strs[6]);
						} 
						else 
						{
							text = LT ("データの移行が完了しました。\nこちらのアプリは削除して下さい。" +
								"\nﾃﾞｰﾀｺｰﾄﾞ『<0>』", apdat_.sysSave_.strs[6]);
						}
						TextLayout.Draw (g, text, x + 5, y + 5, width - 10, height2 - 10, Graphics.GetColorOfRGB (255, 255, 255), 6, 34);
					}
				}
				else if(state_ == STATE_MENU && thState_ == THSTATE_NONE)
				{
					// Menu touches and icons exist only while this form is on top, so a pushed
					// dialog is not clicked through.
					bool fc = (formMan_.GetTopForm () == this);
					if (fc)
					{
						// A touch anywhere with id 34 is turned into a press of key 1048576 by
						// OnTouchEvent.
						surface.GameView.AddTouch(g, 34, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), 0, TouchOption.Create (2));

						int x = view_.GetGameWidth () - 40;
						int y;

						// The entries are sprite numbers. Sprite 6 is skipped, yet i still counts
						// it, so the sprite 7 icon has index 1 and the sprite 16 icon index 2. x
						// moves 38 left for each icon drawn.
						int[] menu = new int[]{ 6, 7 };
						if(saveDataExist_) 
						{
							BririlinBase bririlin = BririlinBase.GetInstance ();
							// The third icon, sprite 16, is added only when a save has loaded and
							// the second launch argument is at least 2.
							if (1 < bririlin.GetArgumentsNum () && 2 <= bririlin.GetArgumentInt (1)) 
							{
								menu = new int[]{ 6, 7, 16 };
							}
						}

						for (int i = 0; i < menu.Length; i++) 
						{
							int ms = menu[i];
							if(ms == 6) continue;

							int ss = 13;
							// Each icon rises as menuFrame_ grows, one step later for each index.
							// The easing input is capped at 13 / 2 + 2 = 8.
							y = view_.GetGameHeight() - Util.Easing2 (0, 44, ss, AppData.ClampMax (menuFrame_ - i, ss / 2 + 2), 80);
							int as_ = 40;
							// Index 1 is shown only when a friend is registered.
							if( i == 1  &&!system.friend.MyFriend.GetInstance().CheckRegistFriend())continue;
							// The touch value 196608 | i puts the icon index in the low bits.
							// GetTouchValue and SetTouchValue mask off those bits to route it to
							// selMenu_.
							bool focus = view_.CheckTouch (3, 196608 | i);
							if (focus) 
							{
								g.PushMatrix (Matrix.ScaleTemporary (1.1f, 1.1f, as_ / 2, as_ / 2));
							}
							apdat_.resTitle_.DrawSeb (g, x, y, ms);
							if (focus) 
							{
								g.PushRenderMode (1, 128, 128);
								g.PushBlendMode (1, 255, 255, 255, 255);
								apdat_.resTitle_.DrawSeb (g, x, y, ms);
								g.PopBlendMode ();
								g.PopRenderMode ();
							}
							// Index 2 gets a text label chosen by language: Japanese, zh-cn, other
							// zh codes, or English.
							if(i == 2) 
							{
								float iix = x, iiy = y;
								g.BeginLocalCoordination (ref iix, ref iiy);
								String lb = String.Empty;
								if(Jp()) 
								{
									lb = "ﾊﾞｯｸｱｯﾌﾟ";
								}
								else if(Language.GetLanguageCode().Equals("zh-cn", System.StringComparison.CurrentCultureIgnoreCase)){
									lb = "??";
								}
								else if(Language.GetLanguageCode().StartsWith("zh")){
									lb = "備?";
								}
								else 
								{
									lb = "Backup";
								}
								g.PushFont (6);
								g.SetColor (255, 255, 255);
								g.DrawText (lb, iix+5, iiy+as_ - 12, as_ - 10, 2);
								g.PopFont ();
								g.EndLocalCoordination ();
							}
							// The new-data mark bobs by 1 px, following draw_ / 8 % 2.
							if (i == 1 && system.friend.ui.FriendData.GetInstance ().IsFriendDataUpdated ()) 
							{
								apdat_.DrawNew (g, x + as_ / 2, y - (draw_ / 8 % 2), 2);
							}
							surface.GameView.AddTouch (g, 3, x, y, as_, as_, 196608 | i, TouchOption.Create ().Keys (33554432));

							if (focus) 
							{
								g.PopMatrix ();
							}
							x -= 38;
						}

						x = 120;
						y = view_.GetGameHeight () * 75 / 100;
						// The prompt blinks: it is drawn while menuFrame_ / 10 is odd, so steps 10
						// to 19 show it and steps 20 to 29 hide it.
						if((menuFrame_ / 10) % 2 == 1) {
							apdat_.resTitle_.DrawSeb (g, x, y, 4, 0);
						}

						// ランキング
						if (rankList_.Count > 0)
						{
							// Rows are 12 high with 13 between their tops, so n rows need a box
							// 13(n - 1) + 12 + 4 high: 16 for the single play-point row that Run
							// adds.
							int logw = 140;
							int page = 12;
							int STEP = page + 1;
							int logm = logw + 4;
							int logh = STEP * (rankList_.Count - 1) + page + 4;
							
							int logx = 120 - logm / 2;
							int logy = view_.GetGameHeight () * 62 / 100;
							
							int plex = logx + 2;
							int ply = logy + 2;
							
							g.SetColor(0, 0, 0, 128);
							g.FillRect(logx, logy, logm, logh);
							g.SetColor(0, 0, 0);
							g.DrawRect2(logx, logy, logm, logh);

							for (int i = 0; i < rankList_.Count; i++)
							{
								int idx = rankList_[i];
								
								int bs = 50;
								int bx = plex + bs + 1;
								
								g.SetColor(0, 0, 0, 64);
								g.FillRect(plex, ply, bs, page);
								g.SetColor(255, 255, 255, 48);
								g.FillRect(bx, ply, plex + logw - bx, page);
								
								int textY = ply + 2;
								int scoreX = plex + logw - 30;
								g.PushFont (8);

								g.SetColor (255, 255, 255);
								g.DrawString (rankTexts_[i][0], plex + bs / 2, textY, 2);
								g.SetColor (0, 0, 0);
								g.DrawString (rankTexts_[i][1], scoreX, textY + 1, 4);
								g.SetColor (255, 255, 255);
								g.DrawString (rankTexts_[i][1], scoreX, textY, 4);

								// A rank gain draws an icon at two-thirds scale and the gain text
								// from rankTexts_, with a 1 px shadow.
								if (rankingUp_[idx] > 0)
								{
									string str = rankTexts_[i][2];
									g.PushMatrix (Matrix.ScaleTemporary (0.67f, 0.67f, 0, 0));
									apdat_.resCom_.DrawSeb(g, scoreX + 2, textY - 0.5f, 77);
									g.PopMatrix ();

									g.SetColor (0, 0, 0);
									g.DrawString (str, scoreX + 2 + 7, textY + 1);
									g.SetColor (255, 255, 0);
									g.DrawString (str, scoreX + 2 + 7, textY);
								}
								g.PopFont ();
								ply += STEP;
							}

							// A touch on the box sends key 67108864, which opens SubForm 14 in
							// _update.
							surface.GameView.AddTouch (g, 2, logx, logy, logm, logh, 0, TouchOption.Create (4).Keys (67108864).Margin (31, 31, 18, 5));
						}
					}
				}
				
				// Drawn only while no job runs and the form is active, in a 240 by 240 space
				// centred in the view. Rows go from the bottom up, i from 2 to 0, each 21 px
				// higher, and the help text fills the space above the top row.
				if(state_ == STATE_BACKUP && thState_ == THSTATE_NONE && Active()) 
				{
					g.PushOrigin ((view_.GetGameWidth () - 240) / 2, (view_.GetGameHeight() - 240 )/ 2, false);

					string sub = LT ("<co=60,100,200>◆ ゲームデータのバックアップ ◆</co>");
					int[] props = DrawWindow (g, 218, 246, sub, 8, 8, 21, 4);

					height = props[8] - 3;
					for (int i = 2; i >= 0; i--) 
					{
						g.SetColor (AppData.COLOR_RULED_LINE);
						g.DrawLine (props[9] + 3, height - 20, props[7] - 3, height - 20);
						if (i == 0) 
						{
							g.SetColor (AppData.COLOR_LINE);
							g.DrawLine (props[9] + 1, height - 20 - 1, props[7] - 1, height - 20 - 1);
						}
						int x = props[9] + 5;
						int y = height - 20 + 4;

						g.SetColor (30, 30, 30);
						if (i == backupSelect_) 
						{
							g.SetColor (AppData.COLOR_SELECT_BG);
							g.FillRect (props[9] + 4, height - 20 + 1, props[10] - 8 - 1, 18);
							g.SetColor (AppData.COLOR_SELECT_TEXT);
						} 

						if (i == 0) 
						{
							BririlinService ks = BririlinService.GetInstance ();
							g.DrawString (LT ("自動バックアップ"), x, y);

							int stw = 40;
							g.DrawText (ks.IsAutoBackup ? LT ("する") : LT ("しない"), props[7] - 20 - stw, y, stw, 2);

							// Two arrow touches sit either side of the on/off text and bob by
							// (frame_ % 20) / 5, that is 0 to 3 px. Their value 131072 | i routes
							// to backupSelect_.
							surface.GameView.AddTouch (g, 18, props[7] - 20 - 5 - stw - (frame_ % 20) / 5 - 5, y + 5, apdat_.resCom_.seb[5], 3, 16, TouchOption.Create (4).Margin (0, 0, -5, -5).ExtendValues (131072 | i));
							surface.GameView.AddTouch (g, 18, props[7] - 20 + 5 + (frame_ % 20) / 5, y + 5, apdat_.resCom_.seb[5], 1, 18, TouchOption.Create (4).Margin (0, 0, -5, -5).ExtendValues (131072 | i));
						} 
						else if (i == 1) 
						{
							apdat_.resCom_.DrawSeb (g, x, y - 2, 101, 0);
							g.DrawString (LT ("バックアップする"), x + 42, y);
						} 
						else 
						{
							apdat_.resCom_.DrawSeb (g, x, y - 2, 101, 1);
							g.DrawString (LT ("データを復旧する"), x + 42, y);
						}

						surface.GameView.AddTouch (g, 3, props[9], height - 20, props[10], 20, 131072 | i);

						if (backupSelect_ == i && Active ())
						{
							apdat_.resCom_.seb[1].Draw (g, x - 5, y + 6, apdat_.resCom_.img, -1);
							apdat_.resCom_.seb[1].Frame ();
						}
						height -= 21;
					}
					
					string bkho = LT ("ゲームデータをバックアップして、\nトラブルに備えましょう。\nもしデータが消えてしまっても、\nサポートに連絡して復旧可能です。\n\n<co=255,64,0>バックアップの保管期限は一ヶ月です</co>");
					
					g.PushFont (10);
					g.SetColor (30, 30, 30);
					
					Font.PushLocalizeSetting (false);
					TextLayout.Draw (g, bkho, props[9] + 5, props[6] + 5, props[10] - 10, height - 5 - (props[6] + 5), g.GetColor (), 4, 34);
					Font.PopLocalizeSetting ();

					g.PopFont ();

					height = GetBoxFooterY (props[8]);
					g.SetColor (60, 100, 200);
					g.DrawString (LT ("最終ﾊﾞｯｸｱｯﾌﾟ"), props[9], height);
					long lastBackupTime = BririlinService.GetInstance ().GetLastBackupTime ();
					// A last-backup time of 0 draws dashes instead of a date.
					if (lastBackupTime == 0) 
					{
						g.SetColor (128, 128, 128);
						g.DrawString ("--------", props[7], height, 4);
					}
					else 
					{
						int[] cal = apdat_.GetCalendar(lastBackupTime, false);
						g.SetColor (30, 30, 30);
						g.DrawString (cal[0] + "/" + cal[1] + "/" + cal[2] + " " + cal[4] + ":" + cal[5] + ":" + cal[6], props[7], height, 4);
					}

					g.PopOrigin ();
				}
				
				// The connecting mark shows while any job other than the migration poll runs,
				// except during loading, which has its own bar.
				if (state_ != STATE_LOAD && thState_ != THSTATE_NONE && thMode_ != THMODE_MIG_STATE)
				{
					apdat_.DrawConnecting (g, view_.GetGameWidth () / 2, view_.GetGameHeight () / 2);
				}
			}
			g.EndGLRender (false);
			
			// Closing effect of STATE_START: 2 px bars from y 12 down to 22 px above the bottom.
			// Each bar's alpha eases with its distance from the middle, shifted by an easing of
			// START_FADE_LENGTH - frame_, so the dark closes in as frame_ grows until GameForm
			// takes over.
			if (state_ == STATE_START)
			{
				// フェードアウト.
				int sc = 12;
				int barHeight = view_.GetGameHeight () - 22 - sc;
				
				g.BeginGLRender (true);
				int MBARHEIGHT = 2;
				int by = 0;
				while (by < barHeight)
				{
					int h = AppData.ClampMax (MBARHEIGHT, barHeight - by);
					int alpha = 255;
					int fd = START_FADE_LENGTH;
					int ed = START_FADE_LENGTH - frame_;
					int tp = Math.Abs (barHeight / 2 - (by + h / 2));
					alpha = Graph.Easing (0, 255, barHeight / 2, tp + Graph.Easing (barHeight / 2, -barHeight / 2, fd, ed, 0), 80);
									
					g.SetColor (0, 0, 0, alpha);
					g.FillRect (0, sc + by, view_.GetGameWidth (), h);
					by += MBARHEIGHT;
				}
				g.EndGLRender (false);
			}
			
			
			// The friend panel shows only when no job runs, no migration is pending (ints[19] is
			// -1), the menu is up, a random friend exists, the start count is over 1 and a friend
			// is registered. It drops in over 12 steps of menuFrame_, and its touch value 1001
			// opens the friend form.
			if(thState_ == THSTATE_NONE && apdat_.sysSave_.ints[19] == -1) 
			{
				BririlinService service = BririlinService.GetInstance ();
				system.friend.ui.FriendData fds = system.friend.ui.FriendData.GetInstance ();
				if (state_ == STATE_MENU && fds.ExistRandomFriend () &&
				    service.GetStartCount () > 1 && system.friend.MyFriend.GetInstance().CheckRegistFriend())
				{
					int fy = Graph.Easing (0 - 60, 0 + 15, 12, menuFrame_, 80);
					int[] eyes = FriendForm.DrawRandomFriend (g, view_.GetGameWidth () / 2, fy);
					if(eyes != null) 
					{
						surface.GameView.AddTouch (g, 2, eyes[0], eyes[1], eyes[2], eyes[3], 1001, TouchOption.Create().Margin (31, 31, 18, 0));
					}
				}
			}

			if (GameDefines.NoLanguageFrom) {
				// The button's callback sets changedLangaugePack_ and runs Init again, which
				// reloads the title resources and sounds and restarts the load.
				LanguageForm.DrawButton (g, delegate() {
				    changedLangaugePack_=true;
				    Init();
				}, 20);
			}

			// ラインナップフォーム.
			if (lineupForm_ != null)
			{
				view_.SetTouchRegistEnable (true);
				lineupForm_.Draw (g);
			}

			//激活流程
			if (ThirdPartyPlatform.needActivtionCode) {
				NeedInputActivtionCode(g);
			}

			//绘制公告
			if (ThirdPartyPlatform.NoticeContralLoginServer) 
			{
				// Counted per Draw, so the notice appears from the 51st draw on.
				ThirdPartyPlatform.showNotifyWait++;
				if (ThirdPartyPlatform.showNotifyWait > 50) 
				{
					NoticeInfo noticeInfo = Singleton<Globals>.Instance.MGameDataManager.MActorData.GetNoticeInfo ();
					string dd = noticeInfo.content;
					DrawNotifyMessage (g, dd);
				} 
			}


			//登陆按钮

			#region 登录按钮
			if(AppData.IsShowLoginBTN)
			{
				g.SetColor (AppData.COLOR_COMMAND_BG);
				g.FillRect (90, 202, 60, 17);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString("点击登录", 119, 202+2, 2);
				surface.GameView.AddTouch(4);
			}
			#endregion
		}
		
		
		public override bool Resume ()
		{
			return base.Resume ();
		}
		
		/// <summary>
		/// Closes the lineup overlay, stops sound 14, disposes the title resources and restores the
		/// YieldTime saved by Init. The shared apdat_ resources from Load stay loaded.
		/// </summary>
		public override bool Finish ()
		{
			base.Finish ();
			
			if(lineupForm_ != null) {
				lineupForm_.Finish();
				lineupForm_ = null;
			}

			SoundPlayer sp = SoundPlayer.GetInstance ();
			sp.Stop (apdat_.resSound_.sound[14]);
			if(apdat_.resTitle_ != null) apdat_.resTitle_.Dispose();
			apdat_.resTitle_ = null;
			
			ResourceManager.YieldTime = backupYieldTime_;
			return true;

		}

		/// <summary>
		/// Has an empty body.
		/// </summary>
		public void LoadBox (Graphics g, string str, int cnt, int num)
		{

		}

		/// <summary>
		/// Always resets frame_, which the STATE_START fade counts. The first entry to STATE_MENU
		/// sets ints[23] to 1 in memory, which the next SaveSystem writes.
		/// </summary>
		private void ChangeState (int state)
		{
			state_ = state;
			frame_ = 0;
			if (state == STATE_MENU && apdat_.sysSave_.ints[23] == 0)
			{
				apdat_.sysSave_.ints[23] = 1;
			}
		}

		/// <summary>
		/// Creates the record store with six records, alternating 4096 and 102400 bytes, so records
		/// 0, 2 and 4 are system-sized and 1, 3 and 5 save-sized. This matches Init's fallbacks to
		/// records 4 and 2 and the use of 1 and 3 for the save and its backup. It then writes
		/// default system data.
		/// </summary>
		private void InitApp ()
		{
			RecordStore.CreateRecordStore ();
			firstBoot_ = true;

			RecordStore store = null;
			try
			{
				store = RecordStore.OpenRecordStore (0);
				int systemSize = 4096;
				int saveSize = 102400;
				store.AddRecord (systemSize);
				store.AddRecord (saveSize);
				store.AddRecord (systemSize);
				store.AddRecord (saveSize);
				store.AddRecord (systemSize);
				store.AddRecord (saveSize);
			}
			finally
			{
				if (store != null) store.CloseRecordStore ();
				store = null;
			}

			apdat_.InitSystemSaveData ();
			apdat_.SaveSystem ();

			if (Config.DEBUG && !Config.PTW)
			{
				// In debug builds that are not PTW, a save.bin file, if present, is copied record
				// by record over the new store.
				byte[] data = Storage.Read (3, false, "save.bin");
				if (data != null)
				{
					try
					{
						ByteArrayInputStream stream = new ByteArrayInputStream (data);
						store = RecordStore.OpenRecordStore (0);
						int num = store.GetNumRecords ();
						for (int i = 0; i < num; i++)
						{
							data = StreamUtil.Read (stream, true);
							store.WriteRecord (i, data);
							// Record 0 is the system record. Every other record is parsed as a
							// game save to fill sysSave_ ints[6], strs[3] and strs[2], and a later
							// record overwrites an earlier one. Example: save ints 2, 3 and 15
							// give 2*10000 + 3*100 + 15 = 20315. Records that fail to parse are
							// skipped.
							if (i == 0) continue;

							try
							{
								Property save = new Property (AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
								save.Load (data);
								apdat_.sysSave_.ints[6] = save.ints[0] * 100 * 100 + save.ints[1] * 100 + save.ints[2];
								apdat_.sysSave_.strs[3] = JString.ValueOf (save.lngs[0]);
								apdat_.sysSave_.strs[2] = save.strs[0];
							}
							catch (Exception)
							{
							}
						}
						stream.Close ();
					}
					finally
					{
						if (store != null) store.CloseRecordStore ();
						store = null;
					}

					try
					{
						apdat_.SaveSystem ();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Keeps one worker at a time: the old one is interrupted and waited for, for up to about a
		/// second, then the fields are reset and a new thread runs Run. The soft labels are cleared
		/// at once.
		/// </summary>
		public void ThreadStart (int thMode, object arg = null)
		{
			SetSoftLabel (0, 0, -1, -1);
			ThreadInterrupt ();
			thException_ = null;
			thError_ = null;
			thMode_ = thMode;
			thState_ = THSTATE_RUN;
			thArguments_ = arg;
			thread_ = new Thread ((Runnable)this);
			thread_.Start ();
		}

		/// <summary>
		/// Waits in 100 ms sleeps for Run's finally to set thread_ to null, and gives up after 10
		/// tries, about one second.
		/// </summary>
		public void ThreadInterrupt ()
		{
			try
			{
				if (thread_ != null)
				{
					thread_.Interrupt ();
				}
			}
			catch (Exception)
			{
			}

			int count = 0;
			while (thread_ != null)
			{
				try
				{
					Thread.Sleep (100);
				}
				catch (Exception)
				{
				}
				count++;
				if (count >= 10) break;
			}
		}

		/// <summary>
		/// Worker body for every THMODE job. It waits until _update has initialised the service,
		/// sets the user id, then runs the job for thMode_ and stores thResult_ and the final
		/// thState_; any exception that escapes becomes THSTATE_FAILURE with its text. After a
		/// successful job it also fetches the mail list and starts GetArgs on its own thread.
		/// </summary>
		public void Run ()
		{
			while (!kiaroService_init)
			{
				Thread.Sleep (30);
			}

			BririlinBase bririlinBase = BririlinBase.GetInstance ();
			bririlinBase.SetUserId ();
			is_ReadSendLoginData = true;

			BririlinService service = BririlinService.GetInstance ();
			// A load that runs again keeps loadMax_ and restores loadCnt_ to where the pending
			// step began, so the bar does not jump back. A fresh job sets 53 steps, or 54 when
			// there is a save to load.
			if (thMode_ == THMODE_LOAD && loadTaskProgress_ != 0)
			{
				loadCnt_ = loadTaskBackup_;
			}
			else
			{
				loadMax_ = 53;
				loadCnt_ = 0;
				if (apdat_.sysSave_.ints[6] != -1 && GameDefines.Has_GameSave)
				{
					loadMax_++;
				}
			}

			bool batching = false;
			try
			{
				if (thMode_ == THMODE_LOAD)
				{
					batching = true;
					bool hasSave = apdat_.sysSave_.ints[6] != -1 && GameDefines.Has_GameSave;
					// Each block runs only when loadTaskProgress_ equals its index and moves the
					// progress on after it succeeds. A failing step returns with the progress
					// unchanged, so the next THMODE_LOAD starts again at that step. Example: if
					// the service step, index 2, throws, the rerun skips steps 0 and 1 and does
					// not reload the files.
					int task = 0;

					if (loadTaskProgress_ == task++)
					{
						loadTaskBackup_ = loadCnt_;
						loadTaskProgress_++;
					}

					if (loadTaskProgress_ == task++)
					{
						loadTaskBackup_ = loadCnt_;
						try
						{
							Load ();
							apdat_.SaveSystem ();
						}
						catch (Exception e)
						{
							if (Config.PRINT) Log.Info (e);
							thException_ = e;
							thError_ = LT ("読み込みに失敗しました。") + (Config.DEBUG ? "\n" + e : string.Empty);
							thState_ = THSTATE_FAILURE;
							return;
						}
						loadTaskProgress_++;
					}

					if (loadTaskProgress_ == task++)
					{
						loadTaskBackup_ = loadCnt_;
						try
						{
							service.Start ();
							// No forms left means the app is closing, so the load stops without
							// reporting a result.
							if (formMan_.GetFormsNum () == 0)
							{
								return;
							}
						}
						catch (Exception e)
						{
							if (Config.PRINT) Log.Info (e);
							thException_ = e;
							thError_ = Http.GetErrorText ();
							thState_ = THSTATE_FAILURE;
							return;
						}
						loadTaskProgress_++;
					}

					if (loadTaskProgress_ == task++)
					{
						loadTaskBackup_ = loadCnt_;
						try
						{
							GameFriendManager friendManager = GameFriendManager.GetInstance ();
							friendManager.RefreshFriend (true);
							MyFriend myFriend = MyFriend.GetInstance ();
							if (myFriend.ExistRandomFriend ())
							{
								// The random friend's id is parsed as an int so that one friend is
								// refreshed as well.
								friendManager.Refresh (new int[]{ int.Parse ((string)myFriend.GetRandomFriend ().friendId_) });
							}
							apdat_.SaveSystem ();
						}
						catch (Exception e)
						{
							if (Config.PRINT) Log.Info (e);
							thException_ = e;
							thError_ = Http.GetErrorText ();
							thState_ = THSTATE_FAILURE;
							return;
						}
						loadTaskProgress_++;
					}

					if (loadTaskProgress_ == task++)
					{
						loadTaskBackup_ = loadCnt_;
						if (hasSave)
						{
							try
							{
								// Preloads the save with no state change. A failure fails the job
								// only if the player already asked to start; otherwise the menu
								// opens, and the error comes back when StartGame loads again.
								ContinueGame (false);
								try
								{
									apdat_.sysSave_.lngs[0] = apdat_.GetPlayPoint ();
									apdat_.sysSave_.strs[0] = apdat_.save_.strs[0];
									apdat_.SaveSystem ();

									game.ServerData serverData = game.ServerData.GetInstance ();
									serverData.playPoint_ = apdat_.sysSave_.lngs[0];

									int cheat = 0;
									if (service.IsCheater ()) cheat++;
									byte[] res = service.ConnectRegistScore (cheat.ToString (), apdat_.sysSave_.lngs[0].ToString (), "0", "0");
									// Only the first response row is read. Its fourth comma
									// column, for example 12|3400, is stored in strs[7] as
									// 12/3400.
									string[] rows = StringUtil.Split (JString.New (res), "\n");
									string[] cols = StringUtil.Split (rows[0], ",");
									if (3 < cols.Length)
									{
										string[] rank = StringUtil.Split (JString.New (cols[3]), "|");
										apdat_.sysSave_.strs[7] = rank[0] + "/" + rank[1];
									}

									// Rebuilds the ranking rows: one row, index 0, when a rank is
									// stored, with its label, the rank and any gain from
									// rankingUp_.
									UpdatePlayRank ();
									rankList_.Clear ();
									rankTexts_.Clear ();
									if (apdat_.sysSave_.strs[7].Length () > 0)
									{
										rankList_.Add (0);
									}
									for (int i = 0; i < rankList_.Count; i++)
									{
										int idx = rankList_[i];
										string[] rank = apdat_.sysSave_.strs[7].ToString ().Split ('/');
										rankTexts_.Add (new string[]{ LT ("ﾌﾟﾚｲﾎﾟｲﾝﾄ"), LT ("<0>位", rank[0]), rankingUp_[idx] > 0 ? "+" + rankingUp_[idx] : string.Empty });
									}
								}
								catch
								{
								}
							}
							catch (Exception e)
							{
								if (Config.PRINT) Log.Info (e);
								if (startGame_)
								{
									thException_ = e;
									thError_ = LT ("読み込みに失敗しました。") + (Config.DEBUG ? "\n" + e : string.Empty);
									thState_ = THSTATE_FAILURE;
								}
								else
								{
									thState_ = THSTATE_SUCCEED;
								}
								return;
							}
						}
						loadTaskProgress_++;
					}
					// These increments run even for steps that are skipped, so a rerun reaches the
					// same loadCnt_ as a first run.
					loadCnt_++;

					if (loadTaskProgress_ == task++)
					{
						loadTaskBackup_ = loadCnt_;
						try
						{
							MyBilling billing = MyBilling.GetInstance ();
							billing.UpdateBillingItems (true);
						}
						catch
						{
						}
						loadTaskProgress_++;
					}
					loadCnt_++;

					if (loadTaskProgress_ == task++)
					{
						loadTaskBackup_ = loadCnt_;
						// The server's invite count f_invite is compared with save ints[55].
						// Example: server 7 and local 4 give diff 3, so ints[55] becomes 7, and
						// ints[57] and ints[56] each gain 3, limited so ints[57] does not pass
						// GetFriendInviteMax.
						if (hasSave && apdat_.save_ != null)
						{
							GameDataRecord record = null;
							try
							{
								record = new GameDataRecord (service.GetFriendIdInt (), 0, true);
								record.Add ("f_invite");
								record = service.ConnectGameData (record);
								if (record.Exist ())
								{
									int diff = record.GetInteger ("f_invite") - apdat_.save_.ints[55];
									if (diff != 0)
									{
										apdat_.save_.ints[55] += diff;
										if (diff > 0)
										{
											int add = AppData.ClampMax (diff, apdat_.GetFriendInviteMax () - apdat_.save_.ints[57]);
											apdat_.save_.ints[57] += add;
											apdat_.save_.ints[56] += add;
										}
									}
								}
							}
							catch
							{
							}
						}
						loadTaskProgress_++;
					}
					loadCnt_++;

					if (loadTaskProgress_ == task++)
					{
						loadTaskBackup_ = loadCnt_;
						// When save ints[83] is 1, the match race state is updated, and the stored
						// length and hash are taken from record 1 as it now is, so a later
						// LoadGame of those same bytes is skipped.
						if (hasSave && apdat_.save_ != null && apdat_.save_.ints[83] == 1)
						{
							try
							{
								apdat_.ConnectMatchRaceUpdate (true);
								byte[] save = RecordStore.ReadRecord (0, 1);
								long hash = CRC64.GetValue (save);
								loadSaveLength_ = save.Length;
								loadSaveHash_ = hash;
							}
							catch
							{
							}
						}
						loadTaskProgress_++;
					}
					loadCnt_++;

					if (loadTaskProgress_ == task++)
					{
						loadTaskBackup_ = loadCnt_;
						if (apdat_.sysSave_.ints[6] != -1 && GameDefines.Has_GameSave)
						{
							apdat_.LoadMapChipResource (apdat_.mapFactory_);
						}
						loadTaskProgress_++;
					}
					loadCnt_++;

					if (loadTaskProgress_ == task++)
					{
						loadTaskBackup_ = loadCnt_;
						// 100 marks the load as complete. The menu's start press checks for it
						// before it calls StartGame directly.
						loadTaskProgress_ = APPEAR_FRAME;
					}
					loadCnt_++;

					Thread.Sleep (100);
				}
				else if (thMode_ == THMODE_MIG_START)
				{
					// Packs records 0 and 1 as one stream and sends it. The data code that comes
					// back becomes thResult_.
					ByteArrayOutputStream stream = new ByteArrayOutputStream ();
					StreamUtil.Write (stream, RecordStore.ReadRecord (0, 0), true);
					StreamUtil.Write (stream, RecordStore.ReadRecord (0, 1), true);
					byte[] tmp = stream.ToByteArray ();
					stream.Close ();
					thResult_ = service.ConnectMigrationStart (tmp);
				}
				else if (thMode_ == THMODE_MIG_READ)
				{
					string code = (string)thArguments_;
					// The downloaded stream is split back into records until no bytes remain,
					// completion is reported to the server, and the records become thResult_ for
					// _update to write.
					byte[] data = service.ConnectMigrationRead (code);
					List<byte[]> records = new List<byte[]> ();
					ByteArrayInputStream input = new ByteArrayInputStream (data);
					while (input.Available () > 0)
					{
						records.Add (StreamUtil.Read (input, true));
					}
					input.Close ();
					service.ConnectMigrationComplete (code);
					thResult_ = records.ToArray ();
				}
				else if (thMode_ == THMODE_MIG_CANCEL)
				{
					thResult_ = service.ConnectMigrationCancel ((string)thArguments_);
				}
				else if (thMode_ == THMODE_MIG_STATE)
				{
					thResult_ = service.ConnectMigrationState ((string)thArguments_);
				}
				else if (thMode_ == THMODE_BACKUP)
				{
					service.BackupUpload ();
				}

				// Every successful job also refreshes the mail list and starts GetArgs on a
				// separate thread.
				NetSender.Instance.GetMailList (0, 30);
				HttpThread = new Thread (new System.Threading.ThreadStart (GetArgs));
				HttpThread.Start ();
				thState_ = THSTATE_SUCCEED;
			}
			catch (Exception e)
			{
				thException_ = e;
				thError_ = e.ToString ();
				thState_ = THSTATE_FAILURE;
			}
			finally
			{
				// Clearing thread_ is what ThreadInterrupt waits for. Batching opened by
				// THMODE_LOAD is ended on every path.
				thread_ = null;
				if (batching)
				{
					service.EndConnectBatching ();
				}
			}
		}

		/// <summary>
		/// Loads what the game needs after the title: vehicle and shared resources through
		/// LoadResource, course details, the parts table, vehicle images, the experience table,
		/// text pictographs and the car models. Some steps run through RunOnUiThread with true, and
		/// loadCnt_ grows as they finish.
		/// </summary>
		public void Load ()
		{
			new PopupPanel ();
			new SwipeBox ();

			if (apdat_.resVehicle_ != null) apdat_.resVehicle_.Dispose ();
			apdat_.resVehicle_ = new ResourceManager (null, null, null, null, null, null, null);
			apdat_.resVehicle_.Load ("vehicle", 3);

			LoadResource ();

			// mapInfo_ is filled by LoadMap during LoadResource. Each line has seven tab-separated
			// columns: course, reversible flag, light flag, then the roads, geologies, distances
			// and curves arrays, indexed by stage. Every circuit of that course takes the entries
			// for its own stage.
			string[] infos = mapInfo_;
			mapInfo_ = null;
			for (int i = 0; i < infos.Length; i++)
			{
				string[] cols = infos[i].Split ('\t');
				int c = 0;
				int course = int.Parse (cols[c++]);
				bool reversible = int.Parse (cols[c++]) == 1;
				bool hasLight = int.Parse (cols[c++]) == 1;
				int[][] roads = Util.GetInt2Array (cols[c++]);
				int[][] geologies = Util.GetInt2Array (cols[c++]);
				int[] distances = Util.GetIntArray (cols[c++]);
				int[][] curves = Util.GetInt2Array (cols[c++]);
				foreach (CircuitData circuit in apdat_.circuitData_)
				{
					if (circuit == null) continue;
					if (circuit.course_ == course)
					{
						circuit.reversible_ = reversible;
						circuit.hasLight_ = hasLight;
						circuit.stageGeologies_ = geologies[circuit.stage_];
						circuit.stageRoads_ = roads[circuit.stage_];
						circuit.stageDistance_ = distances[circuit.stage_];
						circuit.stageCurves_ = curves[circuit.stage_];
					}
				}
			}

			// Groups parts by type_: row t of the table holds, in partsData_ order, the parts
			// whose type_ is t, with one row per parts type.
			apdat_.partsDataTable_ = new PartsData[apdat_.partsTypeData_.Length][];
			for (int type = 0; type < apdat_.partsDataTable_.Length; type++)
			{
				List<PartsData> list = new List<PartsData> ();
				foreach (PartsData parts in apdat_.partsData_)
				{
					if (parts != null && parts.type_ == type)
					{
						list.Add (parts);
					}
				}
				apdat_.partsDataTable_[type] = list.ToArray ();
			}

			Image.SetSourceImageValidateFrames (20);
			// Vehicle images are built only on the first load. A later Load keeps the images
			// already there.
			if (apdat_.imgVehicle_ == null)
			{
				apdat_.imgVehicle_ = new Image[apdat_.carData_.Length][][];
				apdat_.imgDamagedVehicle_ = new Image[apdat_.carData_.Length][][];
				for (int i = 0; i < apdat_.carData_.Length; i++)
				{
					CarData car = apdat_.carData_[i];
					if (car == null)
					{
						apdat_.imgVehicle_[i] = new Image[0][];
						apdat_.imgDamagedVehicle_[i] = new Image[0][];
						continue;
					}

					int grades = CarData.GRADEFILES.Length;
					// Cars with flag 4 have 9 color variations, others 1. Damaged images use flag
					// 8 in the same way. Image files that do not exist leave their slot null.
					int variations = car.Check (4) ? 9 : 1;
					apdat_.imgVehicle_[i] = new Image[variations][];
					for (int v = 0; v < variations; v++)
					{
						apdat_.imgVehicle_[i][v] = new Image[grades];
						for (int gr = 0; gr < grades; gr++)
						{
							string file = "vehicle/" + car.GetImageFile (v, gr, false) + ".png";
							if (Storage.Exists (3, file))
							{
								apdat_.imgVehicle_[i][v][gr] = new Image (file, Image.Format.Default, Image.Filter.Default);
							}
						}
					}

					variations = car.Check (8) ? 9 : 1;
					apdat_.imgDamagedVehicle_[i] = new Image[variations][];
					for (int v = 0; v < variations; v++)
					{
						apdat_.imgDamagedVehicle_[i][v] = new Image[grades];
						for (int gr = 0; gr < grades; gr++)
						{
							string file = "vehicle/" + car.GetImageFile (v, gr, true) + ".png";
							if (Storage.Exists (3, file))
							{
								apdat_.imgDamagedVehicle_[i][v][gr] = new Image (file, Image.Format.Default, Image.Filter.Default);
							}
						}
					}
				}
			}
			AppData.Gc ();

			// SubForm 182 is initialised and drawn into a new Graphics on the UI thread, then
			// updated here, before the game needs it.
			SubForm form = new SubForm (182);
			IApplication.GetCurrentApp ().RunOnUiThread (delegate () {
				form.Init ();
			}, true);
			loadCnt_++;
			IApplication.GetCurrentApp ().RunOnUiThread (delegate () {
				Graphics graphics = new Graphics ();
				form.Draw (graphics);
			}, true);
			loadCnt_++;
			form.Update ();
			loadCnt_++;

			// Builds the experience needed for each of 200 levels. exp starts at 30 and grows by
			// step, and step rises by the bonus at levels 5, 10, 20 up to 90. From index 100,
			// entries are scaled by the rate of the last rateFrom threshold below the index.
			// Example: index 0 gives 30 and index 4 gives 70; then step becomes 12, and index 100
			// gives double its exp.
			int[] rateFrom = { 99, 105, 110, 115, 120, 125, 130, 135, 140, 145, 150, 155, 160, 165, 170, 175, 180, 185, 190, 195 };
			int[] rates = { 200, 400, 600, 800, 1100, 1500, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000, 11000, 12000, 13000, 14000, 15000 };
			int[] bonusLevels = { 5, 10, 20, 30, 40, 50, 60, 70, 80, 90 };
			int[] bonuses = { 2, 4, 6, 8, 10, 15, 20, 25, 35, 50 };

			AppData.nextExpTable_ = new int[200];
			int exp = 30;
			int step = 10;
			for (int i = 0; i < AppData.nextExpTable_.Length; i++)
			{
				int level = i + 1;
				int rate = 100;
				for (int r = 0; r < rateFrom.Length; r++)
				{
					if (rateFrom[r] < i) rate = rates[r];
				}
				AppData.nextExpTable_[i] = exp * rate / 100;

				for (int b = 0; b < bonusLevels.Length; b++)
				{
					if (level == bonusLevels[b]) step += bonuses[b];
				}
				exp += step;
			}

			if (apdat_.sysSave_.bins[0].Length == 0)
			{
				// Blob 0 of the system save gets one byte per character when it is empty.
				apdat_.sysSave_.bins[0] = new byte[apdat_.characters_.Length];
			}
			apdat_.LoadTakeData ();

			Graphics.SetAutoTextLayout (true);
			// Names that text can use to show a sprite inline, such as "pt" or "medal", each with
			// its own scale.
			TextLayout.AddPictograph ("pt", apdat_.resCom_.seb[45], 0, 1, 0, 0, 0).Transform = Matrix.Scale (0.75f, 0.75f, 0, 0);
			TextLayout.AddPictograph ("medal", apdat_.resCom_.seb[91], 1, 1, 0, 0, 0).Transform = Matrix.Scale (0.38f, 0.38f, 0, 0);
			TextLayout.AddPictograph ("gold", apdat_.resCom_.seb[93], 0, 1, 0, 0, 0).Transform = Matrix.Scale (0.85f, 0.85f, 0, 0);
			TextLayout.AddPictograph ("icon", apdat_.resCom_.seb[8], 0, 1, 0, 0, 2).Transform = Matrix.Scale (0.85f, 0.85f, 0, 0);
			TextLayout.AddPictograph ("score", apdat_.resCom_.seb[135], 0, 1, 0, 0, 0).Transform = Matrix.Scale (0.92f, 0.92f, 0, 0);
			TextLayout.AddPictograph ("grade", apdat_.resCom_.seb[133], 0, 1, 0, 0, 0);
			TextLayout.AddPictograph ("grade_num", apdat_.resCom_.seb[178], 0, 1, 0, 0, 0);
			TextLayout.AddPictograph ("feat", apdat_.resCom_.seb[162], 0, 1, 0, 0, 0);
			TextLayout.AddPictograph ("flag", apdat_.resCom_.seb[170], -1, 4, 0, -3, 2);
			TextLayout.AddPictograph ("gldwpn", apdat_.resCom_.seb[177], 0, 1, 0, 0, 0).Transform = Matrix.Scale (0.5f, 0.5f, 0, 0);
			TextLayout.AddPictograph ("pltwpn", apdat_.resCom_.seb[177], 1, 1, 0, 0, 0).Transform = Matrix.Scale (0.5f, 0.5f, 0, 0);
			TextLayout.AddPictograph ("key", apdat_.resCom_.seb[183], 0, 1, 0, 0, 0).Transform = Matrix.Scale (0.92f, 0.92f, 0, 0);

			Vector carres = new Vector ();
			carModels_ = new Vector ();
			// One Human model per color 0 to 8, kept in carModels_ for the new-team dialog and
			// sent to UpdateResource.
			for (int color = 0; color < 9; color++)
			{
				Human human = new Human (1, 1000);
				human.color_ = color;
				carModels_.AddElement (human);
				carres.AddElement (human);
			}

			// Team 0 takes its color from system setting 11.
			apdat_.teamData_[0].color_ = apdat_.sysSave_.ints[11];
			if (apdat_.defaultOnlineTeams_ == null)
			{
				apdat_.defaultOnlineTeams_ = new OnlineTeam[apdat_.onlineTeamData_.Length];
				for (int i = 0; i < apdat_.defaultOnlineTeams_.Length; i++)
				{
					apdat_.defaultOnlineTeams_[i] = new OnlineTeam (apdat_.onlineTeamData_[i]);
				}
			}

			// UpdateResource runs on the UI thread with the nine models, and is the last counted
			// step of Load.
			IApplication.GetCurrentApp ().RunOnUiThread (delegate () {
				apdat_.UpdateResource (carres);
			}, true);
			loadCnt_++;
		}

		/// <summary>
		/// Combines the two parts of loading, out of 100: up to 70 from loadCnt_ over loadMax_, and
		/// up to 30 from the service's start progress. Example: 27 of 54 files gives 27*70/54 = 35,
		/// and service progress 50 gives 15, so 50 in all. With loadMax_ 0 it is 0.
		/// </summary>
		private int GetProgress ()
		{
			if (loadMax_ <= 0)
			{
				return 0;
			}
			BririlinService service = BririlinService.GetInstance ();
			return AppData.ClampMax (loadCnt_ * 70 / loadMax_, 70) + AppData.ClampMax (service.GetStartProgress () * 30 / 100, 30);
		}

		/// <summary>
		/// Starts play. A time-limit check can stop here with a message. The first start records a
		/// fixed marker in ints[33]. Then a recorded save continues, or else the new-team dialog
		/// opens with the nine car models.
		/// </summary>
		private void StartGame ()
		{
			if (AppData.isNeedFCM && AppData.FCMLV != 0)
			{
				if (AppData.FCMPlayGameState == 0)
				{
					AppData.FCMfirstLoadDaatTime ();
				}
				if (AppData.FCMPlayGameState == 1)
				{
					AppData.FCMLimitTimeTC ("应国家政策要求，对未成年用户游戏时间进行限制，您的游戏时间已到达限制，请您适度游戏，合理安排时间，谨防沉迷游戏！");
					return;
				}
				if (AppData.FCMPlayGameState == 2)
				{
					AppData.FCMLimitTimeTC ("应国家政策要求，对未成年用户游戏时间进行限制，在每日22时至次日8时禁止登陆游戏，请您适度游戏，合理安排时间，谨防沉迷游戏！");
					return;
				}
			}

			if (apdat_.sysSave_.ints[33] == 0)
			{
				apdat_.sysSave_.ints[33] = 1475369;
				TalkingDataGA.FirstLogin ();
			}

			migrationReboot_ = false;
			if (apdat_.sysSave_.ints[6] != -1 && GameDefines.Has_GameSave)
			{
				ContinueGame (true);
			}
			else
			{
				dialog_ = new SubForm (18);
				dialog_.ary1_ = carModels_;
				dialog_.text_ = newGameName_;
				Push (dialog_);
			}
		}

		#region new draw

		/// <summary>
		/// Draws one car from title sprite set 8 at its GetPos position plus the sprite offsets.
		/// Sprites using image 100 move right by driver_ cells. Sprites using image 50 pick a cell
		/// in a 4 by 2 grid from car_ % 8: car 5 gives column 1, row 1.
		/// </summary>
		private void DrawCar (Graphics g, int x, int y, Car car)
		{
			// car_ is always below CAR_MAX, so car_ / 8 * 2 selects frame 0.
			int[][] sprites = apdat_.resTitle_.seb[8].GetSprites (car.car_ / 8 * 2);
			foreach (int[] sprite in sprites) {
				int sx = sprite[2];
				int sy = sprite[3];

				if (sprite[1] == APPEAR_FRAME) {
					sx += sprite[4] * car.driver_;
				}

				if (sprite[1] == 50) {
					int c = car.car_ % 8;
					sx += sprite[4] * (c % 4);
					sy += sprite[5] * (c / 4);
				}

				float[] pos = car.GetPos ();
				g.DrawImage (apdat_.resTitle_.img[sprite[1]], x + pos[0] + sprite[6], y + pos[1] + sprite[7], sx, sy, sprite[4], sprite[5]);
			}
		}
		#endregion
		/// <summary>
		/// Adds a car with an unused car index and driver, or returns null when none is free or it
		/// would overlap another car. Without a line, the car goes into a random lane at full
		/// speed. With a line, it starts standing still at that place.
		/// </summary>
		private Car AddCar (int pos = 0, int line = int.MaxValue)
		{
			bool[] bices = new bool[CAR_MAX];
			bool[] socis = new bool[DRIVER_MAX];
			foreach (Car car in cars_)
			{
				bices[car.car_] = true;
				socis[car.driver_] = true;
			}

			List<int> cars = new List<int>();
			List<int> drivers = new List<int>();
			for (int i = 0; i < bices.Length; i++)
			{
				if (!bices[i])
				{
					cars.Add(i);
				}
			}
			for (int i = 0; i < socis.Length; i++)
			{
				if (!socis[i])
				{
					drivers.Add(i);
				}
			}
			if (cars.Count <= 0 || drivers.Count <= 0)
			{
				return null;
			}
				
			Car newCar = new Car();
			newCar.pos_ = pos;

			// Top speed is 6 plus a tenth of Util.Random(30). A draw of 15, for example, gives
			// 7.5.
			newCar.speedMax_ = 6 + Util.Random(CARLINES) / 10f;
			if (line == int.MaxValue)
			{
				newCar.line_ = Util.Random(CARLINES);
				newCar.speed_ = newCar.speedMax_;
			}
			else
			{
				newCar.line_ = line;
				newCar.speed_ = 0;
			}
			
			foreach (Car car in cars_)
			{
				// Rejects the spot if another car is within 9 lanes and 11 road units, so a new
				// car never appears on top of one.
				if (Math.Abs(car.line_ - newCar.line_) <= CARHIT_LINES && Math.Abs(car.pos_ - newCar.pos_) <= CARHIT_SIZE)
				{
					return null;
				}
			}

			newCar.car_ = cars[Util.Random(cars.Count)];
			newCar.driver_ = drivers[Util.Random(drivers.Count)];
			// A random delay that UpdateCar counts down before the car first changes speed.
			newCar.wait_ = Util.Random(4);
			
			cars_.Add(newCar);
			
			return newCar;
		}

		/// <summary>
		/// Moves the car once the start sound step (55) has passed. After wait_ runs out, a
		/// standing car jumps to speed 1 and then gains 0.7 per step up to speedMax_, and a car
		/// above its top speed loses 2% per step, never going below speedMax_. Returns false once
		/// pos_ passes 200, so Frame removes it.
		/// </summary>
		private bool UpdateCar (Car car)
		{
			if (START_FRAME <= startFrame_)
			{
				car.pos_ += car.speed_;
				if (car.wait_-- <= 0)
				{
					if (car.speed_ < car.speedMax_)
					{
						if (car.speed_ <= 0)
						{
							car.speed_ = 1;
						}
						else
						{
							car.speed_ = AppData.ClampMax(car.speed_ + car.acceel_, car.speedMax_);
						}
					}
					else
					{
						car.speed_ = AppData.ClampMin(car.speed_ * 0.98f, car.speedMax_);
					}
				}
			}

			car.frame_ ++;
			if (car.pos_ > 200)
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// If this car is faster than a car ahead in its lane and would come within 11 units of it
		/// after both move, the two swap speeds, with this car taking 90% of the front car's speed.
		/// Example: rear at pos 0 with speed 7 and front at 10 with speed 5 land 8 apart, so the
		/// rear drops to 4.5 and the front rises to 7.
		/// </summary>
		private void ControlCar (Car car)
		{
			foreach (Car tmp in cars_)
			{
				if (tmp == car)
				{
					continue;
				}
				if (Math.Abs(tmp.line_ - car.line_) <= CARHIT_LINES &&
				    car.speed_ > tmp.speed_ &&
				    car.pos_ < tmp.pos_ &&
				    tmp.pos_ + tmp.speed_ - (car.pos_ + car.speed_) <= CARHIT_SIZE)
				{
					float sp = car.speed_;
					car.speed_ = tmp.speed_ * 0.90f;
					tmp.speed_ = sp;
				}
			}
		}
		
		/// <summary>
		/// Loads the 16 resource sets listed below through ThreadLoadResource, using delegates that
		/// read, store and fill each apdat_ field by id. It also queues the chip, map and
		/// data-table loads on ThreadPool and waits until the pool has no work, so Load continues
		/// only with all of them done.
		/// </summary>
		void LoadResource ()
		{
			int[][] services = new int[][] {
				new int[]{ 1, -1 }, 
				new int[]{ 21, -1 }, 
				new int[]{ 14, -1 }, 
				new int[]{ 11, -1 }, 
				new int[]{ 7, -1 }, 
				new int[]{ 22, -1 }, 
				new int[]{ 26, -1 }, 
				new int[]{ 12, -1 }, 
				new int[]{ 13, -1 },
				new int[]{ 18, -1 },
				new int[]{ 20, -1 },
				new int[]{ 5, -1 },
				new int[]{ 15, -1 },
				new int[]{ 19, -1 },
				new int[]{ 25, -1 },
				new int[]{ 29, -1 }
			};
			ThreadLoadResource.Init (services, null, null);
			// Gives ThreadLoadResource the current resource for an id, and null for ids not in the
			// switch.
			ThreadLoadResource.RegistGetFunc (delegate(int rsId) {
				switch (rsId) {
					case 1:
						return apdat_.resCom_;
					case 21:
						return apdat_.resConnect_;
					case 14:
						return apdat_.resGame_;
					case 11:
						return apdat_.resRace_;
					case 7:
						return apdat_.resChip_[0][0];
					case 17:
						return null;
					case 16:
						return null;
					case 22:
						return apdat_.resChip_[3][0];
					case 26:
						return apdat_.resChip_[4][0];
					case 12:
						return apdat_.resBody_;
					case 13:
						return apdat_.resHead_;
					case 18:
						return apdat_.resCaps_;
					case 20:
						return apdat_.resOwnerCaps_;
					case 5:
						return apdat_.resResident_;
					case 15:
						return apdat_.resChart_;
					case 19:
						return apdat_.resParts_;
					case 25:
						return apdat_.resDevCar_;
					case 29:
						return apdat_.resBilling_;
				}
				return null;
			});
			// Stores a loaded resource in its apdat_ field. An id with no case here throws.
			ThreadLoadResource.RegistSetFunc (delegate(int rsId, ResourceManager res) {
				switch (rsId) {
					case 1:
						apdat_.resCom_ = res;
						break;
					case 21:
						apdat_.resConnect_ = res;
						break;
					case 14:
						apdat_.resGame_ = res;
						break;
					case 11:
						apdat_.resRace_ = res;
						break;
					case 7:
						apdat_.resChip_[0][0] = res;
						break;
					case 17:
						break;
					case 16:
						break;
					case 22:
						apdat_.resChip_[3][0] = res;
						break;
					case 26:
						apdat_.resChip_[4][0] = res;
						break;
					case 12:
						apdat_.resBody_ = res;
						break;
					case 13:
						apdat_.resHead_ = res;
						break;
					case 18:
						apdat_.resCaps_ = res;
						break;
					case 20:
						apdat_.resOwnerCaps_ = res;
						break;
					case 5:
						apdat_.resResident_ = res;
						break;
					case 15:
						apdat_.resChart_ = res;
						break;
					case 19:
						apdat_.resParts_ = res;
						break;
					case 25:
						apdat_.resDevCar_ = res;
						break;
					case 29:
						apdat_.resBilling_ = res;
						break;
					default:
						throw new Exception ("未対応のリソースID : " + rsId);
				}
			});
			// Most ids load from record 1 entry rsId. Id 1 comes from a jar that also holds the
			// hint texts. Id 7 loads from "chip". Id 12 builds the body images on the UI thread.
			ThreadLoadResource.RegistLoadImage (delegate(int rsId, ResourceManager res) {
				if (rsId == 1)
				{
					JarInflater jar = new JarInflater (RecordStore.ReadRecord (1, 1));
					res.Load (jar, 3);
					if (jar.Exist ("game_hint.txt")) 
					{
						apdat_.atlasHintGame_ = JString.New(jar.GetData ("game_hint.txt"));
					}
					if (jar.Exist ("race_hint.txt"))
					{
						apdat_.atlasHintRace_ = JString.New(jar.GetData ("race_hint.txt"));
					}
					jar.Close ();
				}
				else if (rsId == 7) 
				{
					res.Load ("chip", 3);
				}
				else if (rsId == 17) 
				{
				}
				else if (rsId == 16) 
				{
				}
				else if (rsId == 12) 
				{
					IApplication.GetCurrentApp ().RunOnUiThread (delegate() {
						JarInflater jar = new JarInflater (RecordStore.ReadRecord (1, 12));
						res.Load (jar, 3);
						apdat_.imgBody_[0] = new Image[9][];
						for (int i = 0; i < 9; i++) 
						{
							apdat_.imgBody_[0][i] = new Image[2];
							for(int j = 0; j < 2; j++) 
							{
								string fileName = AppData.GetBodyFile (i, j);
								apdat_.imgBody_[0][i][j] = Image.Load (jar.GetData (fileName + ".png"), Image.Format.Default, Image.Filter.Default);
								fileName += ".opt";
								if(jar.Exist(fileName)) {
									apdat_.imgBody_[0][i][j].LoadOptimize (jar.GetData(fileName), (Image[])null);
								}
							}
						}

						// For each body sprite set, stores the negated y offset of the sprite that
						// uses image 0, the last such sprite winning, as that body's head height.
						apdat_.bodyHeadHeight_ = new int[res.seb.Length];
						for(int i = 0; i < apdat_.bodyHeadHeight_.Length; i++) 
						{
							int[][] sprites = res.seb[i].GetSprites (0);
							for(int j = 0; j < sprites.Length; j++) 
							{
								if(sprites[j][1] != 0) continue;
								apdat_.bodyHeadHeight_[i] = - sprites[j][7];
							}
						}
						jar.Close ();
					}, true);
				}
				else 
				{
					res.Load (RecordStore.ReadRecord (1, rsId), 3);
				}
			});
			ext.util.ThreadLoadResource.Load (null, ref loadCnt_, ref loadMax_);

			// Every slot of resChip_[1] is refilled from record 1 entry 17, and resChip_[2][0]
			// from entry 16, each on a pool thread that adds 1 to loadCnt_ when done.
			ext.util.ThreadPool.QueueThread (delegate(object state) {
				for(int i = 0; i < apdat_.resChip_[1].Length; i++) 
				{
					if(apdat_.resChip_[1][i] != null)
						apdat_.resChip_[1][i].Dispose();
					apdat_.resChip_[1][i] = new bririlin.unity.ui.ResourceManager(string.Empty, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					apdat_.resChip_[1][i].Load (RecordStore.ReadRecord (1, 17), 3);
				}
				loadCnt_ ++;
			}, null);
			ext.util.ThreadPool.QueueThread (delegate(object state) {
				if(apdat_.resChip_[2][0] != null)
					apdat_.resChip_[2][0].Dispose();
				apdat_.resChip_[2][0] = new bririlin.unity.ui.ResourceManager(string.Empty, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				apdat_.resChip_[2][0].Load (RecordStore.ReadRecord (1, 16), 3);
				loadCnt_ ++;
			}, null);
			ext.util.ThreadPool.QueueThread (LoadMap, null);
			ext.util.ThreadPool.QueueThread (LoadXls, null);

			// Spins until ThreadPool.IsWork is false, so the map info and data tables exist before
			// Load reads them.
			while (ext.util.ThreadPool.IsWork()) 
			{
			}
		}
		
		/// <summary>
		/// Reads the chart map info and course_info.txt from the "map" jar on the UI thread.
		/// mapInfo_ is then ready for Load. The jar and store are closed even when reading throws.
		/// </summary>
		private void LoadMap (object state)
		{
			IApplication.GetCurrentApp ().RunOnUiThread (delegate() {
				RecordStore store = null;
				JarInflater jar = null;
				try
				{
					store = RecordStore.OpenRecordStore (1);
					jar = new JarInflater ("map");
					apdat_.LoadChartMapInfo (JString.New(jar.GetData ("info.csv")));
					mapInfo_ = JString.New (jar.GetData("course_info.txt")).Split ('\n');
				}
				finally
				{
					if (jar != null) jar.Close ();
					jar = null;

					if (store != null) store.CloseRecordStore ();
					store = null;
				}
			}, true);
			loadCnt_ ++;
	    }
		
		/// <summary>
		/// Reads the data tables from the jar in record 1 entry 0, one line per entry, in a fixed
		/// order, adding to loadCnt_ along the way. Most arrays pass through AdjustDataList after
		/// parsing. A failure logs loadCnt_ when Config.PRINT is set and rethrows, so the load step
		/// fails; the jar is closed either way.
		/// </summary>
		private void LoadXls (object state)
		{
			byte[] xls = RecordStore.ReadRecord (1, 0);
			loadCnt_ ++;
			string[] lines;
			JarInflater jar = null;
			
			try
			{
				jar = new JarInflater (xls);
				InputStream stream = null;
				loadCnt_ ++;
				try
				{
					stream = jar.GetInputStream ("talk.txt");
					byte[] buf = StreamUtil.Read (stream);
					AppData.talks_ = StringUtil.Split(JString.New(buf), "|");
				}
				finally
				{
					if (stream != null) stream.Close ();
					stream = null;
				}

				loadCnt_ ++;
				try
				{
					stream = jar.GetInputStream ("news.txt");
					byte[] buf = StreamUtil.Read (stream);
					string[] lines2 = StringUtil.Split(JString.New(buf), "|");
					apdat_.newsTypes_ = new int[lines2.Length];
					apdat_.newsTitles_ = new string[lines2.Length];
					apdat_.newsTexts_ = new string[lines2.Length];
					for (int i = 0; i < lines2.Length; i ++)
					{
						try
						{
							string[] cols = StringUtil.Split (lines2[i], "\t");
							apdat_.newsTypes_[i] = JInteger.ParseInt (cols[0]);
							apdat_.newsTitles_[i] = cols[1];
							apdat_.newsTexts_[i] = cols[2];
						}
						catch
						{
							// Logs the index of the news line that failed before rethrowing it.
							bririlin.unity.util.Log.Info ("[" + i + "]");
							throw;
						}
					}
				}
				finally
				{
					if (stream != null) stream.Close ();
					stream = null;
				}
				
				loadCnt_ ++;
				Vector eventUpdatableList = new Vector ();
				
				lines = StringUtil.LoadStringArray (jar, "events.txt");
				apdat_.eventData_ = new EventData[lines.Length];
				for (int i = 0; i < lines.Length; i ++) 
				{
					apdat_.eventData_[i] = new EventData(lines[i]);
					// Events without a terms script, or whose first term is not 0, go to
					// updateEventData_ as well as eventData_.
					if (apdat_.eventData_[i].termsScript_.Length == 0 || apdat_.eventData_[i].termsScript_[0][0] != 0)
					{
						eventUpdatableList.AddElement (apdat_.eventData_[i]);
					}
				}
				apdat_.eventData_ = apdat_.AdjustDataList (apdat_.eventData_);

				apdat_.updateEventData_ = new EventData[eventUpdatableList.Size()];
				for(int i = 0; i < apdat_.updateEventData_.Length; i++) 
				{
					apdat_.updateEventData_[i] = (EventData)eventUpdatableList.ElementAt (i);
				}
				
				loadCnt_ ++;
				try
				{
					stream = jar.GetInputStream ("evtmsgs.txt");
					byte[] buf = StreamUtil.Read (stream);
					apdat_.eventMsgs_ = StringUtil.Split (JString.New(buf), "|");
				}
				finally
				{
					if (stream != null) stream.Close ();
					stream = null;
				}
				
				loadCnt_ ++;
				try
				{
					stream = jar.GetInputStream ("strtbl.txt");
					byte[] buf = StreamUtil.Read (stream);
					EventData.LoadStringTable (JString.New (buf));
				}
				finally
				{
					if (stream != null) stream.Close ();
					stream = null;
				}
				
				loadCnt_ ++;
				apdat_.characterSource_ = StringUtil.LoadStringArray (jar, "charas.txt");
				apdat_.characters_ = new Character[apdat_.characterSource_.Length];
				for (int i = 0; i < apdat_.characterSource_.Length; i ++)
				{
					apdat_.characters_[i] = new Character (apdat_.characterSource_[i]);
				}
				apdat_.characters_ = apdat_.AdjustDataList (apdat_.characters_);
				// The passers-by of the grounds (GameForm.AppearCar, AppearPasser): the characters flagged so.
				List<int> passers = new List<int> ();
				for (int i = 0; i < apdat_.characters_.Length; i ++)
				{
					if (apdat_.characters_[i] != null && apdat_.characters_[i].Check (Character.FLAG_PASSER)) passers.Add (i);
				}
				apdat_.passers_ = passers.ToArray ();
				
				lines = StringUtil.LoadStringArray (jar, "chips.txt");
				apdat_.chipModels_ = new ChipModel[lines.Length];
				List<ChipModel> envChipModelList = new List<ChipModel>();
				for (int i = 0; i < apdat_.chipModels_.Length; i ++)
				{
					apdat_.chipModels_[i] = new ChipModel(i, lines[i]);
					// Chips with an environment or an environment team value other than -1 also go
					// to envChipModels_.
					if (apdat_.chipModels_[i].environment_ != -1 || apdat_.chipModels_[i].environmentTeam_ != -1) {
						envChipModelList.Add(apdat_.chipModels_[i]);
					}
				}
				apdat_.chipModels_ = apdat_.AdjustDataList (apdat_.chipModels_);
				apdat_.envChipModels_ = envChipModelList.ToArray ();
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "circuits.txt");
				apdat_.circuitData_ = new CircuitData[lines.Length];
				for (int i = 0; i < apdat_.circuitData_.Length; i ++)
				{
					apdat_.circuitData_[i] = new CircuitData (i, lines[i]);
				}
				apdat_.circuitData_ = apdat_.AdjustDataList (apdat_.circuitData_);
				
				loadCnt_ ++;
				apdat_.entrySource_ = StringUtil.LoadStringArray (jar, "entries.txt");
				apdat_.entryData_ = new EntryData[apdat_.entrySource_.Length];
				for (int i = 0; i < apdat_.entryData_.Length; i ++)
				{
					apdat_.entryData_[i] = new EntryData (i, apdat_.entrySource_[i]);
				}
				apdat_.entryData_ = apdat_.AdjustDataList (apdat_.entryData_);
				List<EntryData> mainGrandprixList = new List<EntryData> ();
				foreach (EntryData data in apdat_.entryData_)
				{
					// Entries with flag 4 form mainGrandprix_.
					if (data != null && data.Check (4))
					{
						mainGrandprixList.Add (data);
					}
				}
				apdat_.mainGrandprix_ = mainGrandprixList.ToArray ();
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "sponsors.txt");
				apdat_.sponsorData_ = new SponsorData[lines.Length];
				for (int i = 0; i < apdat_.sponsorData_.Length; i ++)
				{
					apdat_.sponsorData_[i] = new SponsorData (i, lines[i]);
				}
				apdat_.sponsorData_ = apdat_.AdjustDataList (apdat_.sponsorData_);
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "teams.txt");
				apdat_.teamData_ = new TeamData[lines.Length];
				for (int i = 0; i < apdat_.teamData_.Length; i ++)
				{
					apdat_.teamData_[i] = new TeamData (i, lines[i]);
				}
				apdat_.teamData_ = apdat_.AdjustDataList (apdat_.teamData_);
				
				lines = StringUtil.LoadStringArray (jar, "online_teams.txt");
				apdat_.onlineTeamData_ = new OnlineTeamData[lines.Length];
				for (int i = 0; i < apdat_.onlineTeamData_.Length; i ++)
				{
					apdat_.onlineTeamData_[i] = new OnlineTeamData (i, lines[i]);
				}
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "carBodies.txt");
				apdat_.carData_ = new CarData[lines.Length];
				for (int i = 0; i < apdat_.carData_.Length; i ++)
				{
					apdat_.carData_[i] = new CarData (i, lines[i]);
				}
				apdat_.carData_ = apdat_.AdjustDataList (apdat_.carData_);
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "drives.txt");
				apdat_.driveData_ = new DriveData[lines.Length];
				for (int i = 0; i < apdat_.driveData_.Length; i ++)
				{
					apdat_.driveData_[i] = new DriveData (i, lines[i]);
				}
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "body_styles.txt");
				apdat_.bodyStyleData_ = new BodyStyleData[lines.Length];
				for (int i = 0; i < apdat_.bodyStyleData_.Length; i ++)
				{
					apdat_.bodyStyleData_[i] = new BodyStyleData (i, lines[i]);
				}
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "items.txt");
				apdat_.itemData_ = new ItemData[lines.Length];
				for (int i = 0; i < apdat_.itemData_.Length; i ++)
				{
					apdat_.itemData_[i] = new ItemData (i, lines[i]);
				}
				apdat_.itemData_ = apdat_.AdjustDataList (apdat_.itemData_);
				
				// Ten lists, nine of them filled, sorted by sort_ below. Category 1 gives research
				// items, 10 technology, 13 use items and 14 the aub list. Category 1 items whose
				// first exec script starts with 16 are also training items, and flags 16, 8, 32
				// and 64 give the egg, ingot, seed and book lists. One item can appear in several
				// lists.
				List<ItemData>[] dataList = new List<ItemData>[10];
				for (int i = 0; i < dataList.Length; i ++)
				{
					dataList[i] = new List<ItemData> ();
				}
				foreach (ItemData data in apdat_.itemData_)
				{
					if (data == null)
					{
						continue;
					}
					if (data.category_ == 1)
					{
						dataList[0].Add (data);
					}
					if (data.category_ == 10)
					{
						dataList[1].Add (data);
					}
					if (data.category_ == 1 && data.execsScript_.Length > 0 && data.execsScript_[0][0] == 16)
					{
						dataList[2].Add (data);
					}
					if (data.Check (16))
					{
						dataList[3].Add (data);
					}
					if (data.Check (8))
					{
						dataList[4].Add (data);
					}
					if (data.Check (32))
					{
						dataList[5].Add (data);
					}
					if (data.Check (64))
					{
						dataList[6].Add (data);
					}
					if (data.category_ == 13)
					{
						dataList[7].Add (data);
					}
                    if (data.category_ == 14)
                    {
                        dataList[8].Add(data);
                    }
                }

                for (int i = 0; i < dataList.Length; i++)
                {
                    List<ItemData> list = dataList[i];
                    ArrayUtil.Sort(list, delegate(ItemData x, ItemData y)
                    {
                        return x.sort_ - y.sort_;
                    });
                }
                apdat_.researchItemData_ = dataList[0].ToArray();
                apdat_.technologyItemData_ = dataList[1].ToArray();
                apdat_.trainingItemData_ = dataList[2].ToArray();
                apdat_.eggItemData_ = dataList[3].ToArray();
                apdat_.ingotItemData_ = dataList[4].ToArray();
                apdat_.seedItemData_ = dataList[5].ToArray();
                apdat_.bookItemData_ = dataList[6].ToArray();
                apdat_.useItemData_ = dataList[7].ToArray();
                apdat_.aubItemData_ = dataList[8].ToArray();

                ItemData[] itemarr8 = apdat_.eggItemData_;
                ArrayUtil.Sort(itemarr8, delegate(ItemData x, ItemData y)
                {
                    return x.sort_ - y.sort_;
                });
                ItemData[] itemarr9 = apdat_.ingotItemData_;
                ArrayUtil.Sort(itemarr9, delegate(ItemData x, ItemData y)
                {
                    return x.sort_ - y.sort_;
                });
                ItemData[] itemarr10 = apdat_.seedItemData_;
                ArrayUtil.Sort(itemarr10, delegate(ItemData x, ItemData y)
                {
                    return x.sort_ - y.sort_;
                });
                ItemData[] itemarr11 = apdat_.bookItemData_;
                ArrayUtil.Sort(itemarr11, delegate(ItemData x, ItemData y)
                {
                    return x.sort_ - y.sort_;
                }
                );
                loadCnt_++;

				lines = StringUtil.LoadStringArray (jar, "lottery.txt");
				apdat_.lotData_ = new LotData[lines.Length];
				for (int i = 0; i < apdat_.lotData_.Length; i ++)
				{
					apdat_.lotData_[i] = new LotData (lines[i]);
				}
				apdat_.lotData_ = apdat_.AdjustDataList (apdat_.lotData_);

                lines = StringUtil.LoadStringArray(jar, "limited_lottery.txt");
                apdat_.limitedLotData_ = new LimitedLotteryData[lines.Length];
                for (int i = 0; i < apdat_.limitedLotData_.Length; i++)
                {
                    apdat_.limitedLotData_[i] = new LimitedLotteryData(lines[i]);
                    // sort_ records the file order of each entry before AdjustDataList runs.
                    apdat_.limitedLotData_[i].sort_ = i;
                }
                apdat_.limitedLotData_ = apdat_.AdjustDataList(apdat_.limitedLotData_);
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "trainings.txt");
				apdat_.trainingData_ = new TrainingData[lines.Length];
				for (int i = 0; i < apdat_.trainingData_.Length; i ++)
				{
					apdat_.trainingData_[i] = new TrainingData (i, lines[i]);
				}
				apdat_.trainingData_ = apdat_.AdjustDataList (apdat_.trainingData_);
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "parts.txt");
				apdat_.partsData_ = new PartsData[lines.Length];
				for (int i = 0; i < apdat_.partsData_.Length; i ++)
				{
					apdat_.partsData_[i] = new PartsData(i, lines[i]);
					apdat_.partsData_[i].sort_ = i;
				}
				apdat_.partsData_ = apdat_.AdjustDataList (apdat_.partsData_);
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "partsType.txt");
				apdat_.partsTypeData_ = new PartsTypeData[lines.Length];
				for (int i = 0; i < apdat_.partsTypeData_.Length; i ++)
				{
					apdat_.partsTypeData_[i] = new PartsTypeData (i, lines[i]);
				}
				
				loadCnt_ ++;
				lines = StringUtil.LoadStringArray (jar, "parts_features.txt");
				apdat_.partsFeatureData_ = new PartsFeatureData[lines.Length];
				for (int i = 0; i < apdat_.partsFeatureData_.Length; i ++)
				{
					apdat_.partsFeatureData_[i] = new PartsFeatureData(i, lines[i]);
				}
				
				loadCnt_ ++;

							lines = StringUtil.LoadStringArray(jar, "skills.txt");
				apdat_.skillData_ = new SkillData[lines.Length];
				for (int i = 0; i < apdat_.skillData_.Length; i ++)
				{
					apdat_.skillData_[i] = new SkillData(lines[i]);
					apdat_.skillData_[i].sort_ = i;
				}
				apdat_.skillData_ = apdat_.AdjustDataList (apdat_.skillData_);

				// Skills with flag 1 become driver abilities and those with flag 2 mechanic
				// abilities; one skill can be both.
				List<SkillData> drivers = new List<SkillData>();
				List<SkillData> mechanics = new List<SkillData>();
				foreach (SkillData data in apdat_.skillData_)
				{
					if (data != null && data.Check(1))
					{
						drivers.Add(data);
					}
					if (data != null && data.Check(2))
					{
						mechanics.Add(data);
					}
				}
				apdat_.driverAbilities_ = drivers.ToArray();
				apdat_.mechanicAbilities_ = mechanics.ToArray();

				lines = StringUtil.LoadStringArray(jar, "careers.txt");
                apdat_.careerData_ = new CareerData[lines.Length];
                for (int i = 0; i < apdat_.careerData_.Length; i++)
				{
					apdat_.careerData_[i] = new CareerData (lines[i]);
				}
				apdat_.careerData_ = apdat_.AdjustDataList (apdat_.careerData_);
				
				lines = StringUtil.LoadStringArray (jar, "technology.txt");
				apdat_.technologyData_ = new TechnologyData[lines.Length];
				for (int i = 0; i < apdat_.technologyData_.Length; i ++)
				{
					apdat_.technologyData_[i] = new TechnologyData (i, lines[i]);
				}
				
				lines = StringUtil.LoadStringArray (jar, "licenses.txt");
				apdat_.licenseData_ = new LicenseData[lines.Length];
				for (int i = 0; i < apdat_.licenseData_.Length; i ++)
				{
					apdat_.licenseData_[i] = new LicenseData (lines[i]);
				}
				apdat_.licenseData_ = apdat_.AdjustDataList (apdat_.licenseData_);
				
				// A license with flag 2 gives the national staff and president characters, and any
				// other license the world ones. A later license overwrites an earlier one.
				foreach (LicenseData data in apdat_.licenseData_)
				{
					if (data == null)
					{
						continue;
					}
					if (data.Check (2))
					{
						apdat_.charaNationalStaff_ = data.charaStaff_;
						apdat_.charaNationalPresident_ = data.charaPresident_;
					}
					else
					{
						apdat_.charaWorldStaff_ = data.charaStaff_;
						apdat_.charaWorldPresident_ = data.charaPresident_;
					}
				}


				lines = StringUtil.LoadStringArray(jar, "rank_bonus.txt");
				apdat_.rankBonusData_ = new RankBonusData[lines.Length];
				List<RankBonusData> rankBonusList = new List<RankBonusData> ();
				for (int i = 0; i < apdat_.rankBonusData_.Length; i ++)
				{
					apdat_.rankBonusData_[i] = new RankBonusData (lines[i]);
					
					// A rank bonus goes into rankBonusTable_ only when its rank, or the first
					// column of any sales row, is not -1.
					bool registed = false;
					if (apdat_.rankBonusData_[i].rank_ != -1)
					{
						registed = true;
					}
					for (int j = 0; j < apdat_.rankBonusData_[i].sales_.Length; j ++)
					{
						if (apdat_.rankBonusData_[i].sales_[j][0] != -1)
						{
							registed = true;
						}
					}
					if (registed)
					{
						rankBonusList.Add (apdat_.rankBonusData_[i]);
					}
				}
				apdat_.rankBonusData_ = apdat_.AdjustDataList (apdat_.rankBonusData_);
				apdat_.rankBonusTable_ = rankBonusList.ToArray ();

				lines = StringUtil.LoadStringArray(jar, "aub_bonus.txt");
				apdat_.aubBonusData_ = new AubBonusData[lines.Length];
				for (int i = 0; i < apdat_.aubBonusData_.Length; i ++)
				{
					apdat_.aubBonusData_[i] = new AubBonusData (lines[i]);
				}
				apdat_.aubBonusData_ = apdat_.AdjustDataList(apdat_.aubBonusData_);

				loadCnt_ ++;

				lines = StringUtil.LoadStringArray (jar, "hints.txt");
				apdat_.hintData_ = new HintData[lines.Length];
				for (int i = 0; i < apdat_.hintData_.Length; i ++)
				{
					apdat_.hintData_[i] = new HintData (lines[i]);
				}
				apdat_.hintData_ = apdat_.AdjustDataList (apdat_.hintData_);

				loadCnt_ ++;
			}
			catch (Exception e)
			{
				if (Config.PRINT)
				{
					bririlin.unity.util.Log.Info ("読み込み=" + loadCnt_);
				}
				throw e;
			}
			finally
			{
				if (jar != null)
				{
					jar.Close ();
				}
				jar = null;
				lines = null;
				xls = null;
			}
		}

		/// <summary>
		/// Sets rankingUp_[0] to the rank in strs[8] minus the rank in strs[7], both stored as
		/// "rank/total", when both are non-empty. Example: "120/5000" in strs[7] and "150/5000" in
		/// strs[8] give 30, shown as "+30". Otherwise every gain stays 0.
		/// </summary>
		public void UpdatePlayRank ()
		{
			Util.ArrayInit (rankingUp_, 0);
			if (apdat_.sysSave_.strs[7].Length() > 0 && apdat_.sysSave_.strs[8].Length() > 0)
			{
				string[] old = apdat_.sysSave_.strs[7].ToString().Split ('/');
				string[] now = apdat_.sysSave_.strs[8].ToString().Split ('/');
				rankingUp_[0] = int.Parse (now[0]) - int.Parse (old[0]);
			}
		}
		/// <summary>
		/// Ranking rows drawn on the menu: indices into rankingUp_, and the matching {label, rank,
		/// gain} texts, both filled by Run.
		/// </summary>
		List<int> rankList_ = new List<int> ();
		List<string[]> rankTexts_ = new List<string[]> ();

		/// <summary>
		/// 激活码的激活流程
		/// </summary>
		int inputActivtionCodeIndex=0;
		/// <summary>
		/// Shows the activation-code prompt and opens the input panel once, guarded by
		/// IsInputActivtionCodeing. A non-empty code, with backspace characters removed, is sent to
		/// the login server and switches the prompt to the checking message.
		/// inputActivtionCodeIndex counts attempts, so every prompt after the first shows the retry
		/// text.
		/// </summary>
		private void NeedInputActivtionCode(bririlin.unity.ui.Graphics g)
		{
			g.SetOrigin(25, 150);

			if (!ThirdPartyPlatform.IsInputActivtionCode) {
				string tip = "请输入激活码";
				if(inputActivtionCodeIndex>0)
				{
					tip = "激活码错误，请重新输入。。";
				}

				g.SetColor (255, 255, 255);
				g.DrawString(tip, 94, 28, 2);
				if (!ThirdPartyPlatform.IsInputActivtionCodeing) {
					ThirdPartyPlatform.IsInputActivtionCodeing=true;
					dalviren.panel.MainPanel panel = new dalviren.panel.MainPanel ("输入激活码",string.Empty,10);
					panel.Show (canvas_, (name) => {
						if (name != null){
							StreamingData streamData = StreamingData.GetInstance();
							if (streamData.CheckIfHaveBanWord(name)) {
								FormManager.GetInstance().Push(SubForm.MakeDialog("不可使用禁用词，请重试"));
								return;
							}
							++inputActivtionCodeIndex;
							name = name.Replace("\b",string.Empty);//退格
							if(name.Length>0){
								ThirdPartyPlatform.IsInputActivtionCode=true;
								Singleton<Globals>.Instance.MGSNetManager.RequestEnterLoginServer(name);
							}
						}
						ThirdPartyPlatform.IsInputActivtionCodeing = false;
					});
				}
			} else {
				string tip = "正在验证激活码中。。。";
				g.SetColor (255, 255, 255);
				g.DrawString(tip, 94, 28, 2);
			}
		}

		/// <summary>
		/// Draws the notice panel with today's month and day and the notice text, clipped to the
		/// panel. JCalendar field 2 is the zero-based month, hence the + 1, and field 5 is the day
		/// of the month.
		/// </summary>
		public void DrawNotifyMessage(bririlin.unity.ui.Graphics g,string ary1_)
		{
			surface.GameView.AddTouch(4);
			java.util.JCalendar z = java.util.JCalendar.GetInstance();
			z.SetTimeZone(java.util.JTimeZone.GetDefault());
			z.SetTime(new java.util.JDate(System.DateTime.Now));
			string str3 = LT("<0>月<1>日", (z.Get(2) + 1) + "\t" + z.Get(5));
			g.SetColor(Graphics.GetColorOfRGB(164, 195, 233));
			g.FillRect((float)ox,(float)oy - 40 - 2 - 6, (float)mWidth, (float)mHeight + 20);
			g.SetColor(Graphics.GetColorOfRGB(218, 226, 89));
			g.DrawRect(ox, oy - 40 - 2 - 6, mWidth, mHeight + 20);
			g.SetColor(Graphics.GetColorOfRGB(134, 202, 182));
			g.FillRect(ox + 2, oy - 5 - 40, 183, 30);
				
			g.DrawString2("公告", 123,50, 2, -15972869);
			g.SetColor(31, 19, 244);
				
			g.PushFont(9);
			g.DrawString(str3, 29 + timeX + 3, 62 + timeY, 2, Graphics.GetColorOfRGB(141, 99, 65));
			g.SetColor(Graphics.GetColorOfRGB(217, 196, 178));

			g.FillRect((float)ox + 6,(float)oy - 5, (float)mWidth - 11, (float)mHeight - 35);
			g.SetColor(Graphics.GetColorOfRGB(0, 164, 197));
			g.DrawRect(ox + 6, oy - 5, mWidth - 11, mHeight - 35);

			g.SetClip(clipX, clipY, clipW+20, clipH + 60);
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.PushFont(9);
			g.DrawString(ary1_, 119, posY + 30, 2);
			g.ClearClip();
		}

		#region Override

        public override int GetHashCode()
        {
            // Same as the base class.
            return base.GetHashCode();
        }

		#endregion
		#region 第三方SDK
		
		/// <summary>
		/// Called once the system data download finishes. With no stored slots, login is finished
		/// on the local system data. Otherwise the downloaded system data is decompressed and
		/// loaded. loginFinish takes LoadSystem's result, and the game save is fetched only when
		/// that load succeeded.
		/// </summary>
		void OnOssDownLoadSysSuccess()
		{
			// 读取sys，只要通过即视为登陆成功
			Dictionary<int, OssManager.ScordStru> scordList = Singleton<Globals>.Instance.MOssManager.GetScordList();
			if (scordList == null || scordList.Count == 0) 
			{
				GameDefines.loginFinish = true;
				main.AppData.GetInstance().SaveSystem();
			}
			else
			{
				// 继续下载存档
				string gamavaluedataId = GameDefines.GAME_ID + "_" + Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID+"_slotNum"+APPEAR_FRAME;
				TalkingDataGA.AndroidShowLog("continue load file   "+gamavaluedataId);
				byte[] sysdata = null;
				
				if(UnityEngine.Application.platform == RuntimePlatform.WindowsEditor || GameDefines.USE_Http_Download_Store || GameDefines.UseCsharpOss)
				{
					gamavaluedataId = gamavaluedataId+"1";
					sysdata = MonkeyData.TestDownloadNetPlayerData;
				}
				else
				{				
					sysdata = MonkeyData.LoadDataFromLocal(gamavaluedataId);
				}
				// The cloud keeps the data compressed (MonkeyData.SaveData), as AppData.LoadGame
				// reads a save.
				sysdata = CompressioManager.Instance.DecompressionMemoryData(sysdata);
				// This is an assignment: loginFinish receives LoadSystem's result, and the same
				// value decides the branch.
				if(GameDefines.loginFinish = apdat_.LoadSystem(sysdata, true))
				{
					DownLoadGameSave ();
				}
			}
		}

        /// <summary>
        ///第一次进入游戏,根据game_ID获取当前id
        /// 下载存档
        /// </summary>
		public void DownLoadGameSave()
		{
			// Picks the slot whose _type is 2. If several match, the last one enumerated wins.
			// With none, Has_GameSave is cleared and no save is fetched.
			Dictionary<int, OssManager.ScordStru> scordList = Singleton<Globals>.Instance.MOssManager.GetScordList();
			OssManager.ScordStru scord = null;
			if(scordList != null && scordList.Count != 0)
			{
				foreach(OssManager.ScordStru scords in scordList.Values)
				{
					if(scords._type == 2)
					{
						scord = scords;
					}
				}
			}
			Debug.LogWarning("。。。。。。。。。。。。。。。。。。。。。。。。。。。。。。。【开始下载11存档】");
			if(scord == null)
			{
				GameDefines.Has_GameSave  = false;
				return;
			}
			
			GameDefines.Has_GameSave  = true;
			// The save to continue is the cloud's (LoadGame reads the download).
			OssManager.IsUseOss = true;
			string gamavaluedataId = GameDefines.GAME_ID + "_" + Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID+"_slotNum"+1;
			int operateId = scord.operatId;

			// The Windows editor and the HTTP download mode fetch over HTTP with the "1"-suffixed
			// id. Other platforms download by the slot's operation id.
			if(UnityEngine.Application.platform == RuntimePlatform.WindowsEditor || GameDefines.USE_Http_Download_Store)
			{
				string developInfoId = gamavaluedataId+"1";
				Assets.Scripts.data.MonkeyData.DownloadPlayerNetData_Save(developInfoId);
			}
			else
			{				
				Singleton<Globals>.Instance.MOssManager.DownLoadFromOss(operateId);
			}
		}

        /// <summary>
        /// Sets three levels for each named server call.
        /// </summary>
        private void setLogLevel(BririlinService ks)
        {
            ks.SetLogLevel("login", 2, 2, 2);
            ks.SetLogLevel("time", 2, 2, 2);
            ks.SetLogLevel("gift", 1, 2, 2);
            ks.SetLogLevel("lineup", 2, 1, 2);
            ks.SetLogLevel("gamedata", 1, 1, 2);
            ks.SetLogLevel("regist_market_purchase", 2, 2, 2);
            ks.SetLogLevel("regist_score", 2, 2, 2);
            ks.SetLogLevel("get_score", 2, 2, 2);
            ks.SetLogLevel("get_my_ranking", 2, 1, 2);
            ks.SetLogLevel("ranking", 2, 1, 2);
            ks.SetLogLevel("counter", 2, 2, 2);
            ks.SetLogLevel("user_counter", 2, 2, 2);
            ks.SetLogLevel("friend_apply", 2, 2, 2);
            ks.SetLogLevel("friend_approve", 2, 2, 2);
            ks.SetLogLevel("friend_get", 2, 2, 2);
            ks.SetLogLevel("friend_random", 2, 2, 2);
            ks.SetLogLevel("friend_refuse", 2, 2, 2);
            ks.SetLogLevel("friend_search", 2, 2, 2);
            ks.SetLogLevel("regist_friend", 2, 2, 2);
        }

		private Thread HttpThread;
		/// <summary>
		/// Fetches server flags as text split on '_'. A first field of "1" sets IsRefreshInResult,
		/// and a second field of "1" fetches the site settings. Example: "0_1" only fetches the
		/// site. An empty reply or an exception ends quietly, and HttpThread is cleared in every
		/// case.
		/// </summary>
		private void GetArgs ()
		{
			try 
			{
				// http通信を行う.
				string url = GameDefines.PHP_Server_Name + "/android/gm132/cgi/GetArgs.php";
				byte[] tmp_arg = bririlin.unity.io.Http.Connect(url, null, false);
				if (tmp_arg == null || tmp_arg.Length == 0) 
				{
					return ;
				}
				string result1 = System.Text.Encoding.UTF8.GetString(tmp_arg);
				string[] cs = result1.Split('_');
				if(cs.Length > 0 && cs[0] == "1") 
				{
					GameDefines.IsRefreshInResult = true;
				}
				if(cs.Length > 1 && cs[1] == "1") 
				{
					getSelfSite ();
				}
			} 
			catch (System.Exception ) 
			{
				HttpThread = null;
			} 
			finally 
			{
				HttpThread = null;
			}
		}

		/// <summary>
		/// Set by _update after the service Init. Run waits on it before doing any job.
		/// </summary>
		private bool kiaroService_init = false;
		private void getSelfSite()
		{
			try
			{
				string fUrl = GameDefines.PHP_Server_Name + "/android/gm132/cgi/GetBtSite.php?pid=" + GameDefines.GAME_ID;
				string dUrl = "&channel=" + ThirdPartyPlatform.ChannelId;
				byte[] site = Http.Connect(fUrl + dUrl, null, false);
				if (site == null || site.Length == 0) 
				{
					return;
				}
				string siteString = System.Text.Encoding.UTF8.GetString(site);
				if (siteString.Contains("~"))
				{
					string[] splitResult = siteString.Split('~');
					GameDefines.BtId = System.Convert.ToInt32(splitResult[0]);
					int isShowImg = System.Convert.ToInt32(splitResult[1]);
					if(isShowImg == 0)
					{
						GameDefines.IsShowZhoubianImg = false;
					}
					if(splitResult[2].Contains("https://") || splitResult[2].Contains("http://"))
					{
						GameDefines.ZhoubianSite = splitResult[2];
					}
					else
					{
						GameDefines.ZhoubianSite = "https://"+splitResult[2];
					}
				}
			}
			catch(System.Exception)
			{
				Debug.LogError("获取内推参数失败");
			}
		}

		/// <summary>
		/// Masking with 0xFFFF0000 drops the index that touch values carry in their low 16 bits.
		/// Type 196608 reads selMenu_. Type 131072 reads the lineup overlay's selection when it is
		/// open, else the backup row on the backup screen, else the migration row.
		/// </summary>
		public override int GetTouchValue (int type, int index)
		{
			type = (int)(type & 0xFFFF0000);
			if (type == 196608)
			{
				return selMenu_;
			}
			if (type == 131072)
			{
				if (lineupForm_ != null)
				{
					return lineupForm_.select_;
				}
				if (state_ == STATE_BACKUP)
				{
					return backupSelect_;
				}
				return migrationSelect_;
			}
			return base.GetTouchValue (type, index);
		}

		/// <summary>
		/// Writes the same fields that GetTouchValue reads, in the same order of priority.
		/// </summary>
		public override void SetTouchValue (int type, int value)
		{
			type = (int)(type & 0xFFFF0000);
			if (type == 196608)
			{
				selMenu_ = value;
				return ;
			}
			if (type == 131072)
			{
				if (lineupForm_ != null)
				{
					lineupForm_.select_ = value;
				}
				else if (state_ == STATE_BACKUP)
				{
					backupSelect_ = value;
				}
				else
				{
					migrationSelect_ = value;
				}
				return ;
			}
			base.SetTouchValue (type, value);
		}

		/// <summary>
		/// The language and login handlers see each touch first, and a false from either stops it
		/// here. Id 34, the full-screen area, presses key 1048576 on event type 0. Id 2 with value
		/// 1001, the friend panel, opens the random friend's form on event type 5 and redraws every
		/// form.
		/// </summary>
		public override bool OnTouchEvent (TouchEvent e)
		{
			TouchComponent tc = e.component;
			if (!system.form.LanguageForm.OnTouchEvent (e))
			{
				return false;
			}
			if (!system.form.LoginForm.OnTouchEvent (e))
			{
				return false;
			}
			switch (tc.id)
			{
			case 34:
				if (e.type == 0)
				{
					canvas_.KeyClick (1048576);
				}
				break;
			case 2:
				if (tc.value == 1001 && e.type == 5)
				{
					system.friend.ui.FriendData fds = system.friend.ui.FriendData.GetInstance ();
					FriendForm form = fds.GetCurrentForm (fds.GetRandomFriend ());
					
					Push (form);
					FormManager.GetInstance ().DrawAllForms ();
					return false;
				}
				break;
			}
			return base.OnTouchEvent (e);
		}
		#endregion
		#region 言語パック変換表示
		/// <summary>
		/// Holds two parallel string lists, japanese_ and translates_, both starting empty.
		/// </summary>
		public class LocalizeSet
		{
			public System.Collections.Generic.List<string> japanese_ = new System.Collections.Generic.List<string>();
			public System.Collections.Generic.List<string> translates_ = new System.Collections.Generic.List<string>();
			public LocalizeSet()
			{
			}
		}
		#endregion
	}
}
