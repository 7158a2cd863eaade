/*
 * Hosts several modes picked by type_ (install bonus, no install, boot wait, web view), each with
 * its own Init/Update/Draw step. Install-bonus mode saves data, requires a login, then runs a
 * worker thread that fetches a one-time code and builds a page URL. When that worker succeeds, the
 * form pushes a web-view form and, if today's bonus is enabled, a boot-wait form. Boot-wait mode
 * starts a second worker that downloads and applies a bonus item. Workers report through
 * threadState_, threadType_ and error_, which _update polls each frame before running the mode
 * step.
 */
using bririlin.common.cfg;
using bririlin.unity.io;
using java.lang;
using bririlin.unity.ui;
using bririlin.unity.form;
using global::form;
using System;
using bririlin.unity.util;
using main;
using bririlin.unity.system;
using java.util;
using system.install;
using system.install.ui;

namespace system.form
{
	/// <summary>
	/// type_ must be 0–3, because SetSoftlabel and Draw index configData_ with it.
	/// </summary>
	public class InstallForm : MyFormBase, JRunnable
	{
	    public const int FORMID_INSTALL_BONUS = 905;

		public const int TYPE_INSTALL_BONUS = 0;
		
		public const int TYPE_NO_INSTALL = 1;
		
		public const int TYPE_BOOT_WAIT = 2;
		
		public const int TYPE_WEB_VIEW = 3;

		public int type_;

		/// <summary>
		/// True until the first _update, so the form draws nothing before it has been updated once.
		/// </summary>
		public bool untilActiveHide_;

		int x_;
		int y_;

		int loopCounter_;
		int frame_;
		int processStep_;

		public int dialogId_ = -1;
		public int result_ = -1;

		const int THTYPE_INSTALL_BONUS = 0;
		const int THTYPE_INSTALL_RECIEVE = 1;
		int threadType_;

		const int THSTATE_NONE = 0;
		const int THSTATE_RUN = 1;
		const int THSTATE_SUCCESS = 2;
		const int THSTATE_FAILURE = 3;
		int threadState_;
		int threadFrame_;
		string error_;
		JThread th_;
		/// <summary>
		/// Static, so it is shared by every instance. InitBootWait resets it, and setting it true
		/// makes a boot-wait form pop on its next update.
		/// </summary>
		public static bool close_;

		/// <summary>
		/// One row per type_: left soft-label index, right soft-label index, and a y offset added
		/// when the game form is at stack index 0.
		/// </summary>
		static readonly int[][] configData_ = new int[][]
			{
				new int[]{ 0, 3, 13 },
				new int[]{ 0, 0, 13 },
				new int[]{ 0, 0, 13 },
				new int[]{ 0, 3, 13 },
			};

		/// <summary>
		/// Filled by the install-bonus worker and passed to the web-view form. A web-view form gets
		/// it from CreateWeb.
		/// </summary>
		internal string url_;
		SecureString postData_;
		string arg_;

		const int WEB_VIEW_STEP_SAVE = 0;
		const int WEB_VIEW_STEP_SHOW = 1;
		const int WEB_VIEW_STEP_CLOSE = 2;

		/// <summary>
		/// Leaves type_ at 0, which is install-bonus mode.
		/// </summary>
		public InstallForm():base( FORMID_INSTALL_BONUS )
		{
			this.untilActiveHide_ = true;
		}

		public InstallForm( int type ):base( FORMID_INSTALL_BONUS )
		{
			this.type_ = type;
			this.untilActiveHide_ = true;
		}

		public override string ToString()
		{
			return "InstallForm:" + this.type_;
		}

		public override bool Init() 
		{
			base.Init();

			if ( type_ == TYPE_INSTALL_BONUS )
			{
				InitInstallBonus();
			}
			else if ( type_ == TYPE_NO_INSTALL )
			{
				InitNoInstall();
			}
			else if ( type_ == TYPE_BOOT_WAIT )
			{
				InitBootWait();
			}
			else if ( type_ == TYPE_WEB_VIEW )
			{
				InitWeb();
			}

			return true;
		}

		public override bool Update()
		{
			base.Update();

			bool ret = _update();

			// Soft labels are refreshed after the update, so a thread start or end changes them in
			// the same frame.
			SetSoftlabel();

			if ( apdat_.IsPushSoftLabel( 3 ) )
			{
				Pop();
			}

			return ret;
		}

		bool _update()
		{
			untilActiveHide_ = false;

			if ( threadState_ != 0 )
			{
				if ( threadState_ == THSTATE_RUN )
				{
					// Counts frames while the worker runs; _draw uses this count to pause and
					// redraw during the first frames.
					threadFrame_++;
					return true;
				}
				else if ( threadState_ == THSTATE_SUCCESS )
				{
		        	this.threadState_ = THSTATE_NONE;
					if ( threadType_ == THTYPE_INSTALL_BONUS )
					{
						// On install-bonus success, the web-view form is pushed first and the
						// boot-wait form carrying the one-time code second, then Pop's result is
						// returned.
						Push( CreateWeb( url_, null ) );
		        		if ( MyInstall.GetInstance().EnableTodayBonus() )
						{
							Push( MakeInstallBootWait( arg_ ) );
						}
						return Pop();
					}
					else if ( threadType_ == THTYPE_INSTALL_RECIEVE )
					{
						BririlinService.GetInstance().SaveAll();
						return Pop();
					}
				}
				else if ( threadState_ == THSTATE_FAILURE )
				{
		            this.threadState_ = THSTATE_NONE;
		            if ( Config.PRINT )
		            {
		                Log.Info( error_ );
		            }

		            //通信失敗
		            if ( threadType_ == THTYPE_INSTALL_BONUS )
		            {
						return Pop();
		            }
					else if ( threadType_ == THTYPE_INSTALL_RECIEVE )
					{
						return Pop();
					}
				}
			}

			// If more than one of these four key states is set at the same time, the key buffer is
			// cleared.
			int keyNum = 0;
			if ( canvas_.CheckKeyState( 131072 ) ){ keyNum++; };
			if ( canvas_.CheckKeyState( 524288 ) ){ keyNum++; };
			if ( canvas_.CheckKeyState( 65536 ) ){ keyNum++; };
			if ( canvas_.CheckKeyState( 262144 ) ){ keyNum++; };
			if ( keyNum > 1 )
			{	
				canvas_.ClearKeyBuffer();
			}

			// The modulo wraps the counter to 0 instead of overflowing: int.MaxValue-1 plus 1
			// gives int.MaxValue, and % int.MaxValue gives 0.
			this.loopCounter_ = ( this.loopCounter_ + 1 ) % int.MaxValue;
			if ( type_ == TYPE_INSTALL_BONUS )
			{
				UpdateInstallBonus();
			}
			else if ( type_ == TYPE_NO_INSTALL )
			{
				UpdateNoInstall();
			}
			else if ( type_ == TYPE_BOOT_WAIT )
			{
				UpdateBootWait();
			}
			else if ( type_ == TYPE_WEB_VIEW )
			{
				UpdateWeb();
			}

			return true;
		}


		public override void Draw( Graphics g )
		{
			base.Draw( g );

			// Starts from x_/y_ and adds configData_ column 2 when the game form is at the bottom.
			// When either side exceeds 240, both axes centre a 240-pixel area, e.g. width 480 adds
			// 120 to x, and width 200 subtracts 20.
			int x = x_;
			int y = y_;
			if ( formMan_.GetForm( 0 ) == apdat_.frmGame_ )
			{
				y += configData_[type_][2];
			}

			if ( view_.GetGameWidth() > 240 || view_.GetGameHeight() > 240 )
			{
				x += ( view_.GetGameWidth() - 240 ) / 2;
				y += ( view_.GetGameHeight() - 240 ) / 2;
			}

			g.SetOrigin( x, y );
			try
			{
				_draw( g );
			}
			catch ( System.Exception )
			{
			}
			finally
			{
				// The origin is reset even when _draw throws, so later drawing starts from 0,0.
				g.SetOrigin( 0, 0 );
			}
		}

		void _draw( Graphics g )
		{
			if ( untilActiveHide_ )
			{
				return;
			}

			// When not on top, the form draws only if the top form has id 5, is a SubForm of the
			// same type_, and every form between it and this one also has id 5.
			if ( ! apdat_.IsTopForm( this ) )
			{
				FormBase top = formMan_.GetTopForm();
				if ( top.GetId() != 5 )
				{
					return;
				}
				
				if ( ( ( SubForm )top ).type_ != type_ )
				{
					return;
				}

				for ( int i = formMan_.GetFormsNum() - 2; i >= 0; i-- )
				{
					top = formMan_.GetForm( i );
					if ( top == this )
					{
						break;
					}
					if ( top.GetId() != 5 )
					{
						return;
					}
				}
			}

			if ( ! Active() )
			{
				return;
			}

			// While a worker runs, the mode drawing is replaced by the loading overlay. On thread
			// frames 0 and 1 the drawing thread yields and sleeps 50 ms, and on frame 1 it also
			// redraws every form.
			if ( this.threadState_ != 0 )
			{
				if ( threadFrame_ == 1 )
				{
					FormManager formMan = FormManager.GetInstance();
					formMan.DrawAllForms();
				}
				if ( threadFrame_ <= 1 )
				{
					try
					{
						JThread.Yield();
						JThread.Sleep( 50 );
					}
					catch ( System.Exception )
					{
					}
				}
				FormManager.GetInstance().DrawLoading( g, 128, unchecked( (int)0xff000000 ), "Loading" );
				return;
			}

			if ( type_ == TYPE_INSTALL_BONUS )
			{
				DrawInstallBonus( g );
			}
			else if ( type_ == TYPE_NO_INSTALL )
			{
				DrawNoInstall( g );
			}
			else if ( this.type_ == TYPE_BOOT_WAIT )
			{
				DrawBootWait( g );
			}
			else if ( this.type_ == TYPE_WEB_VIEW )
			{
				DrawWeb( g );
			}
		}

		public override bool Resume()
		{
			base.Resume();

			return true;
		}

		public override bool Finish()
		{
			base.Finish();
			return true;
		}

		public void SetSoftlabel()
		{
			int leftId = configData_[type_][0];
			int rightId = configData_[type_][1];

			if ( this.threadState_ != 0 )
			{
				// Both labels use index 0 while a worker runs.
				leftId = rightId = 0;
			}
			SetSoftLabel( main.AppData.softLabels_[leftId], main.AppData.softLabels_[rightId], null, null );
		}

		/// <summary>
		/// Type, state, error and frame counter are reset before Start so neither the worker nor
		/// _update sees values from a previous run.
		/// </summary>
		public void ThreadStart( int type )
		{
			this.threadType_ = type;
			this.threadState_ = THSTATE_RUN;
			this.error_ = null;
			this.threadFrame_ = 0;

			this.th_ = new JThread( ( JRunnable )this );
			this.th_.Start();
		}

		public void Run()
		{
			try
			{
				MyInstall inst = MyInstall.GetInstance();

				if ( this.threadType_ == THTYPE_INSTALL_BONUS )
				{
					// Runs on the worker thread; threadType_ selects which request is made.
					byte[] sendData = MyInstall.GetInstance().WriteSendData( LoginForm.GetUsrObjId() );
					byte[] ret = BririlinBase.Connect( Config.BRIRILIN_ACOUNT_SERVER + "recv_app_data/oneTimePassword.php?tmtyp=1", sendData );
					// An empty reply ends the install without a link, and the form then closes.
					if ( ret.Length == 0 )
					{
						//リンクを表示せずインストール完了
						this.threadState_ = THSTATE_FAILURE;
						return;
					}
					// The reply text is the one-time code. It is kept in arg_ so the boot-wait
					// form can send it again.
					arg_ = JString.New( ret );

					string pass = "?code=" + arg_;

					//設置ページのurlを作成
					string tmzone = BririlinBase.MakeQuery( "tmzone", JTimeZone.GetDefault().GetID() );
					string locale = String.Empty;
					locale = BririlinBase.MakeQuery( "_lh", Language.GetLanguageCode() );
					// Built as server + page + "?code=" + code + timezone query + language query.
					this.url_ = Config.BRIRILIN_ACOUNT_SERVER + "installList.php" + pass + tmzone + locale;
				}

				if ( this.threadType_ == THTYPE_INSTALL_RECIEVE )
				{
					//ボーナスアイテム受け取り
					string pass = "?code=" + arg_;
					string tmzone = BririlinBase.MakeQuery( "tmzone", JTimeZone.GetDefault().GetID() );
					string locale = String.Empty;
					locale = BririlinBase.MakeQuery( "_lh", Language.GetLanguageCode() );

					byte[] sendData = MyInstall.GetInstance().WriteSendData( LoginForm.GetUsrObjId() );
					byte[] ret = BririlinBase.Connect( Config.BRIRILIN_ACOUNT_SERVER + "recv_app_data/getBonus.php" + pass + tmzone + locale, sendData );

					// An empty reply still ends in success, with nothing applied. A non-empty
					// reply is split on "|" into a result number, item text and a Base64 bonus
					// item. A parse error or a missing field throws and ends in failure.
					if ( ret.Length > 0 )
					{
						string retStr = JString.New( ret );
						string[] recieveData = StringUtil.Split( retStr, "|" );

						int result = int.Parse( recieveData[0].ToString() );
						string itemText = recieveData[1].ToString();

						MyInstall.GetInstance().SetIbResult( result, itemText );

						byte[] stream = Base64.Decode( recieveData[2].ToString() );
						BonusItem item = new BonusItem( stream );
						// The item is stored and applied only if EnableBonusItemData accepts it.
						if ( MyInstall.GetInstance().EnableBonusItemData( item ) )
						{
							MyInstall.GetInstance().SetIbBonus( item );

							//アイテム受け取り
							MyInstall.GetInstance().ExecuteApplyBonus( item );
						}
					}
				}

				this.threadState_ = THSTATE_SUCCESS;

			}
			catch ( System.Exception e )
			{
				// _update logs this text only when Config.PRINT is set.
				this.error_ = e.ToString();
				this.threadState_ = THSTATE_FAILURE;
				this.th_ = null;
			}
			finally
			{
				this.th_ = null;
			}
		}

		void InitInstallBonus()
		{
			processStep_ = 0;
		}

		/// <summary>
		/// Step 0 saves all data. Step 1 either starts the login page coroutine and pops when not
		/// logged in, or starts the worker. Step 2 does nothing while _update waits for the worker.
		/// </summary>
		bool UpdateInstallBonus()
		{
			if ( processStep_ == 0 )
			{
				BririlinService.GetInstance().SaveAll();
				
				processStep_ = 1;
			}
			else if ( processStep_ == 1 )
			{
				if ( ! LoginForm.IsLogined() )
				{
					LoginForm login = new LoginForm();
					Main.GetInstance().StartCoroutine( login.OpenLoginPage() );
					return Pop();
				}
				ThreadStart( THTYPE_INSTALL_BONUS );
				processStep_ = 2;
			}

			return true;
		}

		void DrawInstallBonus( Graphics g )
		{
		}

		void InitNoInstall()
		{
			processStep_ = 0;
		}

		/// <summary>
		/// Moves through its steps on successive updates: step 0 only advances, step 1 opens the
		/// site in a browser and pushes a failure dialog if that fails, and step 2 pops.
		/// </summary>
		bool UpdateNoInstall()
		{
			if ( processStep_ == 0 )
			{
				processStep_ = 1;
			}
			else if ( processStep_ == 1 )
			{
				//ボーナスページが閲覧できなかった場合－＞なにも受け取らない
				processStep_ = 2;
				if ( ! Canvas.OpenBrowser( BririlinClub.SITE_URL ) )
				{
					Push( SubForm.MakeDialog( BririlinText.LT( "通信に失敗しました" ) ) );
				}
			}
			else if ( processStep_ == 2 )
			{
				return Pop();
			}

			return true;
		}

		void DrawNoInstall( Graphics g )
		{
		}

		/// <summary>
		/// arg_ carries the one-time code that the receive request sends back.
		/// </summary>
		public static InstallForm MakeInstallBootWait( string arg )
		{
			return new InstallForm( TYPE_BOOT_WAIT ){ arg_ = arg };
		}

		void InitBootWait()
		{
			close_ = false;
		}

		/// <summary>
		/// close_ is checked before the step, so an outside close works even while waiting. After
		/// step 0 starts the receive worker, _update pops the form when that worker ends.
		/// </summary>
		bool UpdateBootWait()
		{
			this.frame_ = ( this.frame_ + 1 ) % int.MaxValue;

			if ( close_ )
			{
				return Pop();
			}

			if ( processStep_ == 0 )
			{
				ThreadStart( THTYPE_INSTALL_RECIEVE );
				processStep_ = 1;
			}
			return true;
		}

		/// <summary>
		/// postData is wrapped in a SecureString only when given; otherwise postData_ stays null.
		/// </summary>
		public static InstallForm CreateWeb( string url, string postData )
		{
			InstallForm form = new InstallForm( InstallForm.TYPE_WEB_VIEW );
			form.url_ = url;
			if ( postData != null )
			{
				form.postData_ = new SecureString( postData );
			}
			else
			{
				form.postData_ = null;
			}
			return form;
		}

		void InitWeb()
		{
			processStep_ = 0;
		}

		/// <summary>
		/// Web-view mode has no per-frame work; soft label 3 in Update closes it.
		/// </summary>
		bool UpdateWeb()
		{
			return true;
		}

		void DrawWeb( Graphics g )
		{
		}

		void DrawBootWait( Graphics g )
		{
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

	}

}
