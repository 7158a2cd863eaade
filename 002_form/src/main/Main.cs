/*
 * Runs the application lifecycle as an IApplication subclass. OnCreate sets up global scripts,
 * streaming data, the native plugin, the canvas and the first form. OnUpdate runs once per frame:
 * it drives the FormManager at a target frame rate and polls static flags (login, server, network,
 * version, payment) to show dialogs, clear forms or terminate. OnDraw lets the FormManager draw
 * unless a UGUI overlay is open. The overlay objects are found once by name, toggled by CloseImg
 * and OpenImg, and share state with OnDraw through GameDefines.IsShowUGUIImg and ShowUGUIChange. A
 * static jingle with a frame countdown keeps volume channel 0 muted until it finishes.
 */
using bririlin.common.cfg;
using Assets;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.util;
using form;
using analytics;
using UnityEngine;
using Assets.Scripts.data;
using data;
using Assets.MonkeyScript;
using system.form;
using cfg;
using Canvas = bririlin.unity.ui.Canvas;
using Graphics = bririlin.unity.ui.Graphics;

namespace main
{
    public class Main : IApplication
    {
        /// <summary>
        /// Sound currently held as the jingle; while it is non-null, OnUpdate counts jingleWait_
        /// down once the sound stops, and SetJingle keeps channel 0 muted.
        /// </summary>
        public static SoundBase jingle_;
        /// <summary>
        /// Frames left to wait after the jingle reaches state 3 or 0; it is decremented only in
        /// those frames.
        /// </summary>
        public static int jingleWait_;

		/// <summary>
		/// Overlay root and its three children, looked up once by name in OnCreate; any of them may
		/// be null if no object of that name exists, so every use is null-checked.
		/// </summary>
		private GameObject Img_Canvas;
		private GameObject Vip_Img;
		private GameObject Weixin_Img;
		private GameObject GameExplain_View;
		/// <summary>
		/// Counter used by OnDraw to hold GameDefines.ShowUGUIChange true for a few draws after
		/// CloseImg.
		/// </summary>
		private int frame_ = 0;
		
        public Main()
        {
            Init(this);
        }
        /// <summary>
        /// Casts GetCurrentApp's result to Main; the cast throws InvalidCastException if the
        /// current app is another IApplication type.
        /// </summary>
        public static Main GetInstance()
        {
            return (Main)GetCurrentApp();
        }
        protected override void OnCreate()
        {
            base.OnCreate();

			Starter.CreateGlobalScript();

            // StartCoroutine runs each loader only up to its first yield, so the ban-word data and
            // the storage copy can finish after OnCreate returns.
            StreamingData streamingData = StreamingData.GetInstance();
            StartCoroutine(streamingData.LoadBanWordData());
            MonkeyForBanhao monkeyForBanHao = MonkeyForBanhao.GetInstance();

            StartCoroutine(monkeyForBanHao.FirstTimeCopyStorage());

            // Picks one of two key strings by language code, the first for code 0; it must be set
            // before AppPlugin.Init, which receives it.
            Config.BASE64_PUBLIC_KEY = Language.Get() == 0 ? "YOUR_JP_PUBLIC_KEY" : "YOUR_US_PUBLIC_KEY";
            // The overlay objects must be found before CloseImg, which hides them and marks the UI
            // as not showing an overlay.
            Img_Canvas = GameObject.Find("Canvas");
            Vip_Img = GameObject.Find("Vip_Img");
            Weixin_Img = GameObject.Find("Weixin_Img");
            GameExplain_View = GameObject.Find("GameExplain_View");

            CloseImg();

            native.AppPlugin.Init(Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);

            SetViewport(240, 280);

            AppData appData = AppData.GetInstance();
            Canvas canvas = Canvas.GetInstance();
            canvas.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));
            FormManager formManager = FormManager.GetInstance();
            canvas.SetDisplayCurrent(this);
            surface.SurfaceManager.Setup();
            formManager.ChangeCurrentForm(appData.frmTitle_, false);

            Language.LoadTranslateTable();

            // A key is created only when GetKey returns an empty string.
            if (string.Empty == LoginForm.GetKey())
                LoginForm.SetKey();
        }
        protected override void OnUpdate()
        {
            AppData appData = AppData.GetInstance();
            Canvas canvas = Canvas.GetInstance();
            FormManager formManager = FormManager.GetInstance();

            try
            {
                // Defaults to 20 fps until a save exists, then takes the rate from the saved ints
                // array. The debug keys below can override it, but only for this frame, since the
                // rate is set again here every frame.
                int fps = 20;
                if (appData.save_ != null)
                {
                    fps = appData.save_.ints[116];
                }
                formManager.SetTargetFps(fps);
                formManager.Execute();

                // Countdown with the default wait of 20: the post-decrement compares the old
                // value, so the check sees 20, 19, ... 0, and SetJingle(null) runs in the 21st
                // frame in which the jingle is in state 3 or 0, restoring channel 0 volume.
                if (jingle_ != null)
                {
                    if (jingle_.GetState() == 3 || jingle_.GetState() == 0)
                    {
                        if (jingleWait_-- <= 0)
                        {
                            SetJingle(null);
                        }
                    }
                }

                if (Config.DEBUG_FAST)
                {
                    if (canvas.CheckKeyState(16))
                    {
                        formManager.SetTargetFps(400);
                    }
                }

                if (Config.DEBUG_SLOW)
                {
                    if (canvas.CheckKeyState(1024))
                    {
                        formManager.SetTargetFps(2);
                    }
                }

                // Reads the rate back after the debug overrides; vSyncCount must be 0 for Unity to
                // honor Application.targetFrameRate.
                fps = formManager.GetTargetFps();
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = fps;

                // Shows the dialog, clears all forms and terminates; the flag is cleared
                // afterwards so the next frame does not show it again.
                if (GameDefines.useMScript && GameDefines.isMultiPlayerLogin)
                {
                    Dialog dl = new Dialog(0, "账号问题");
                    dl.SetText("账号重复登陆， 即将下线");
                    dl.Show();
                    formManager.RemoveAllForms();
                    Terminate();
                    GameDefines.isMultiPlayerLogin = false;
                }

                if (CYReceiver.RealTimeError)
                {
                    string title = string.Empty;
                    // Message "30030" gets its own title and has its text replaced before display;
                    // any other message is shown as received under a generic title.
                    if (CYReceiver.RealTimeErrorMsg == "30030")
                    {
                        title = "暂停过长";
                        CYReceiver.RealTimeErrorMsg = "暂停时间超过十分钟,\n退出游戏,还请重新登录哦";
                    }
                    else
                    {
                        title = "游戏异常";
                    }
                    Dialog dl = new Dialog(0, title);
                    dl.SetText("   " + CYReceiver.RealTimeErrorMsg);
                    dl.Show();
                    formManager.RemoveAllForms();
                    Terminate();
                    CYReceiver.RealTimeError = false;
                }

                // ConnectErrorState works as a small state machine. Here 0 becomes 1 with a dialog
                // and a pushed SubForm(185), and the block below turns 3 back into 0 with a
                // success dialog. A restart flag seen while the state is not 0 is cleared without
                // another dialog.
                if (Globals.Instance.Is_NextFlagRestart)
                {
                    if (AppData.ConnectErrorState == 0)
                    {
                        AppData.ConnectErrorState = 1;
                        Dialog dl = new Dialog(0, "网络问题");
                        dl.SetText("网络链接断开，请检查，正在重连 ");
                        dl.Show();
                        FormManager.GetInstance().Push(new SubForm(185));
                    }
                    Globals.Instance.Is_NextFlagRestart = false;
                }

                if (AppData.ConnectErrorState == 3)
                {
                    AppData.ConnectErrorState = 0;
                    Dialog dl = new Dialog(0, "网络问题");
                    dl.SetText("重连成功");
                    dl.Show();
                }

                if (GameDefines.isServerFull)
                {
                    Dialog dl = new Dialog(0, "服务器问题");
                    dl.SetText("本次测试名额已满，敬请期待下次测试!");
                    dl.Show();
                    formManager.RemoveAllForms();
                    Terminate();
                    GameDefines.isServerFull = false;
				}

				if(GameDefines.MrNisServerFull)
				{
                    Dialog dl = new Dialog(0, "公告");
                    dl.SetText("游戏暂未开服，请各位主任耐心等待。");
                    dl.Show();
                    formManager.RemoveAllForms();
                    Terminate();
                    GameDefines.MrNisServerFull = false;
				}

                if (GameDefines.isBeBanedLogin)
                {
                    Dialog dl = new Dialog(0, "账号问题");
                    dl.SetText("您的账号已被封禁！ ");
                    dl.Show();
                    formManager.RemoveAllForms();
                    Terminate();
                }

                // Any URL longer than one character triggers the update dialog; the URL is opened
                // and then cleared before the forms are removed, so it is opened once.
                if (GameDefines.DownloadSkipToUrl.Length > 1)
                {
                    Dialog dl = new Dialog(0, "版本问题");
                    dl.SetText("需要更新最新的版本 ");
                    dl.Show();
                    Application.OpenURL(GameDefines.DownloadSkipToUrl);
                    GameDefines.DownloadSkipToUrl = string.Empty;
                    formManager.RemoveAllForms();
                    Terminate();
                }

                // Accumulates seconds while B_GameUpdateWaiting is set and resets to 0 as soon as
                // it clears.
                if (MonkeyMC.B_GameUpdateWaiting)
                {
                    MonkeyMC.F_GameUpdateWaitTime += Time.deltaTime;
                }
                else
                {
                    MonkeyMC.F_GameUpdateWaitTime = 0;
                }

                // A pending payment stays pending while the billing manager is not initialized and
                // is retried next frame. Once the manager is initialized, the state is reset to 0
                // after dispatch, including for state values that match no branch.
                if (MonkeyGameLog.PlayerPayDataValue.state > 0)
                {
                    system.billing.ui.BillingManager billingManager = system.billing.ui.BillingManager.GetInstance();
                    if (billingManager.IsInitialized())
                    {
                        if (MonkeyGameLog.PlayerPayDataValue.state == 1)
                        {

                            // When isNeedFCM is set, the goods ID maps to an amount added to
                            // sysSave_.ints[31]; for example "medal_1950_case0" adds 78, and an ID
                            // not listed keeps the default of 6.
                            if (AppData.isNeedFCM)
                            {
                                string goodID = MonkeyGameLog.PlayerPayDataValue.AddCoinData.goodsID;
                                int money = 6;
                                if (goodID.Equals("medal_150_case0"))
                                {
                                    money = 6;
                                }
                                else if (goodID.Equals("medal_750_case0"))
                                {
                                    money = 30;
                                }
                                else if (goodID.Equals("medal_1950_case0"))
                                {
                                    money = 78;
                                }
                                else if (goodID.Equals("medal_4450_case0"))
                                {
                                    money = 178;
                                }
                                else if (goodID.Equals("medal_8700_case0"))
                                {
                                    money = 348;
                                }
                                else if (goodID.Equals("medal_16800_case0"))
                                {
                                    money = 648;
                                }
                                else if (goodID.Equals("pack_120_case0"))
                                {
                                    money = 6;
                                }
                                AppData.GetInstance().sysSave_.ints[31] += money;
                            }
                            billingManager.NetPayMedal(MonkeyGameLog.PlayerPayDataValue.AddCoinData.goodsID, MonkeyGameLog.PlayerPayDataValue.AddCoinData.goodsNum);
                        }
                        else if (MonkeyGameLog.PlayerPayDataValue.state == 2)
                        {
                            // States 2 and 3 add the fixed amounts 12 and 38 to the same counter
                            // before dispatching.
                            if (AppData.isNeedFCM)
                            {
                                AppData.GetInstance().sysSave_.ints[31] += 12;
                            }
                            billingManager.NetPayAD(MonkeyGameLog.PlayerPayDataValue.AdTime);
                        }
                        else if (MonkeyGameLog.PlayerPayDataValue.state == 3)
                        {
                            if (AppData.isNeedFCM)
                            {
                                AppData.GetInstance().sysSave_.ints[31] += 38;
                            }
                            billingManager.NetPayVIP(MonkeyGameLog.PlayerPayDataValue.VipTime);
                        }
                        else if (MonkeyGameLog.PlayerPayDataValue.state == 99)
                        {
                            billingManager.NetFlashPayMedal();
                        }

                        MonkeyGameLog.PlayerPayDataValue.state = 0;
                    }
                }

                // Both config flags are copied from GameDefines every frame, so a change there
                // takes effect on the next update.
                MyConfig.ADMOB_ENABLE = GameDefines.ADMOBGOOLE_ENABLE;
                Config.ADMOB_ENABLE = GameDefines.ADMOBGOOLE_ENABLE;

            }
            catch (NotPermitException ex)
            {
                // A NotPermitException ends the session: the forms are cleared, and Terminate runs
                // only if the manager then reports no forms.
                Dialog dl = new Dialog(0, Language.LT("確認"));
                dl.SetText(Language.LT("起動できません。") + "<br>" + ex.DisplayMessage);
                dl.Show();
                formManager.RemoveAllForms();


                if (formManager.GetFormsNum() == 0)
                {
                    Terminate();
                }
            }
            catch (System.Exception ex)
            {
                // Any other exception is shown with its full text appended to the message; the
                // forms are cleared, and the app terminates only when no form remains.
                if (Config.PRINT)
                {
                    Log.Info(ex);
                }

                bool isDebug = false;

                Dialog dl = new Dialog(1, Language.LT("ｴﾗｰ"));
                string msg = "抱歉，发生了一些错误，请联系客服(20020)\n";
                msg += ex;
                dl.SetText(msg);
                int res = dl.Show();

                if (isDebug)
                {
                    formManager.RemoveAllForms();
                    formManager.Push(new SpForm(ex));
                }
                else
                {
                    formManager.RemoveAllForms();
                }

                if (formManager.GetFormsNum() == 0)
                {
                    Terminate();
                }
            }
        }
        protected override void OnDraw()
        {
            try

            {
				// While an overlay is open, neither the counter nor the forms are updated.
				// Otherwise, after CloseImg sets ShowUGUIChange, frame_ goes from 0 to 7 over
				// seven draws; on the eighth draw it resets to 0 and the flag is cleared.
				if (!GameDefines.IsShowUGUIImg) {
					if (GameDefines.ShowUGUIChange) {
						if (frame_ <= 6) {
							frame_++;
						} else {
							frame_ = 0;
							GameDefines.ShowUGUIChange = false;
						}
					}

					FormManager formManager = FormManager.GetInstance();
					formManager.OnDraw();
				}

            }
            catch (System.Exception e)
            {
                // Draw exceptions are only logged, so drawing resumes on the next frame.
                Log.Info(e);
            }
        }

		/// <summary>
		/// Hides the overlay children and the canvas, then sets ShowUGUIChange and clears
		/// IsShowUGUIImg so that OnDraw resumes drawing forms.
		/// </summary>
		public void CloseImg()
		{
			if (Vip_Img != null) {
				Vip_Img.SetActive (false);
			}

			if (Weixin_Img != null)
			{
				Weixin_Img.SetActive(false);
			}

            if (GameExplain_View != null)
            {
                GameExplain_View.SetActive(false);
            }

            if (Img_Canvas != null) {
				Img_Canvas.SetActive (false);
			}

			GameDefines.ShowUGUIChange = true;
			GameDefines.IsShowUGUIImg = false;
		}
		/// <summary>
		/// Counts each object it activates and reports success only when both the canvas and the
		/// requested child were activated (open == 2). Only then is IsShowUGUIImg set, which stops
		/// OnDraw from drawing forms. If only the canvas is found, it stays active and false is
		/// returned.
		/// </summary>
		public bool OpenImg(OpenUGUIType type_)
		{
			int open = 0;
			if (Img_Canvas != null) {
				Img_Canvas.SetActive (true);
				open ++;
			}

			switch (type_) {
			case OpenUGUIType.Vip:
				if (Vip_Img != null) {
					Vip_Img.SetActive (true);
					open++;
				}

			break;

			case OpenUGUIType.Weixin:
					if (Weixin_Img != null) {
						Weixin_Img.SetActive (true);
						open++;
					}

				break;
            case OpenUGUIType.GameExplain:
                if (GameExplain_View != null)
                {
                    GameExplain_View.SetActive(true);
                    open++;
                }

                break;
            }

			if (open == 2) {
				GameDefines.IsShowUGUIImg = true;
				return true;
			} else {
				
				return false;
			}

		}


		public void BuyVip()
		{
			// The flag is set before CloseImg; nothing here starts a purchase itself.
			GameDefines.IsBuyVipForUGUI = true;
			CloseImg();
		}

        protected override void OnResume()
        {
            // When the login page is open, requests the user object id again for the stored key,
            // running the coroutine on the current app instance.
            if (LoginForm.isOpenLoginPage())
            {
                LoginForm loginForm = new LoginForm();
                GetInstance().StartCoroutine(loginForm.GetUsrObjIdFromSrv(LoginForm.GetKey()));
            }
        }
        protected override void OnSuspend()
        {
            AnalyticsTracker.DispatchPageView();
        }
        protected override void OnDestroy()
        {
            native.AppPlugin.Finish();
        }

        /// <summary>
        /// Replaces the jingle and its wait. A non-null sound mutes channel 0, while null restores
        /// it to sysSave_.ints[3] * 51, so a stored 2 gives 102. OnUpdate calls this with null when
        /// the countdown ends.
        /// </summary>
        public static void SetJingle(SoundBase sound, int wait = 20)
        {
            AppData appData = AppData.GetInstance();
            SoundPlayer soundPlayer = SoundPlayer.GetInstance();
            jingle_ = sound;
            jingleWait_ = wait;
            if (jingle_ == null)
            {
                soundPlayer.SetVolume(0, appData.sysSave_.ints[3] * 51);
            }
            else
            {
                soundPlayer.SetVolume(0, 0);
            }
        }
        public static SoundBase GetJingle()
        {
            return jingle_;
        }


        /// <summary>
        /// Returns the shared FormManager singleton, the same one the lifecycle methods above use.
        /// </summary>
        public override FormManagerBase GetFormManager()
        {
            return FormManager.GetInstance();
        }

    }
}
