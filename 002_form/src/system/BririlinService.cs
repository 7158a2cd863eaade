/*
 * Acts as the app's service hub. Its private constructor gathers the billing, friend, lineup,
 * install, coin and notification singletons, and its overrides pass the shared and per-game save
 * streams to them as separate blocks in a fixed order. OnStart runs the startup sequence and
 * reports progress as it goes: version gate, pending billing work, lineup start, then friend
 * registration. Update watches the topmost form and starts a background thread to provision
 * pending purchases. The arena-log methods build query paths for one server script and hand them
 * to the base Connect calls, and BririlinText supplies the localisation helper used for on-screen
 * strings.
 */
namespace system
{
	//========================================================================
	/// <summary>
	/// Kairoサービス.
	/// </summary>
	//------------------------------------------------------------------------
	public class BririlinService : bririlin.unity.system.BririlinBase
	{
		/// <summary>
		/// These static references are set by the private constructor, so they are only usable
		/// after GetInstance has run once. OnInit, the load and save overrides, and Finish all
		/// reach the subsystems through them.
		/// </summary>
		private static main.AppData apdat_;
		private static system.billing.MyBilling billing_;
		private static system.friend.MyFriend friend_;
		private static system.lineup.MyLineup lineup_;
		private static system.install.MyInstall install_;
		private static system.coin.MyCoin coin_;
		private static system.notification.MyNotify notify_;

		/// <summary>
		/// Holds the background provisioning thread. It is non-null only while a run started by
		/// Update is in progress, and the thread clears it in its own finally block, which lets
		/// Update start another run.
		/// </summary>
		private java.lang.JThread provideThread_ = null;

		/// <summary>
		/// Bit flags tested with the base class's Check. Only the two install-bonus flags are
		/// consulted in this class.
		/// </summary>
		public const int FLAG_BILLING_LIST_ERR = 0x00010000;
		public const int FLAG_BILLING_IN = 0x00020000;
		public const int FLAG_BILLING_OUT = 0x00040000;
		public const int FLAG_BILLING_NOTES = 0x00080000;
		public const int FLAG_BILLING_CONFIRM = 0x00100000;
		public const int FLAG_INSTALL_BONUS_GAME_SAVE_DATA = 0x00200000;
		public const int FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA = 1;

		private const string ARENALOG_CGI = "arena_log.php";

		/// <summary>
		/// Cleared when the provisioning thread's consume check succeeds or the thread throws.
		/// Nothing in this class sets it back to true, so auto provisioning stops for the life of
		/// the service once it is cleared.
		/// </summary>
		private bool autoProvision_ = true;
		/// <summary>
		/// Id of the top form seen on the previous settled Update. Provisioning is only tried when
		/// the current top form's id differs from it. The initial -1 makes the first form seen
		/// count as a change.
		/// </summary>
		private int lastFormId_ = -1;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		private BririlinService() : base()
		{
			apdat_ = main.AppData.GetInstance();
			billing_ = system.billing.MyBilling.GetInstance();
			friend_ = system.friend.MyFriend.GetInstance();
			lineup_ = system.lineup.MyLineup.GetInstance();
			install_ = system.install.MyInstall.GetInstance();
			coin_ = system.coin.MyCoin.GetInstance();
			notify_ = system.notification.MyNotify.GetInstance();
		}

		/// <summary>
		/// インスタンスの取得.
		/// </summary>
		/// <returns>インスタンス</returns>
		public static BririlinService GetInstance()
		{
			// The instance_ slot comes from the base class and is filled lazily on first call. It
			// is cast back to this type on return.
			if (instance_ == null)
			{
				instance_ = new BririlinService();
			}

			return (BririlinService)instance_;
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		protected override void OnInit()
		{
			// notify_ is fetched in the constructor but is not initialised here.
			billing_.Init();

			friend_.Init();
			lineup_.Init();
			install_.Init();
			coin_.Init();
		}

		/// <summary>
		/// 起動時の処理.
		/// </summary>
		public override void OnStart()
		{
			// If the installed version is older than the latest one, a dialog is pushed and this
			// method waits until it closes. It then opens the store page for this package, removes
			// every form and skips the rest of startup.
			global::form.FormManager mg = global::form.FormManager.GetInstance();

			/*** アップデートチェック, 問い合せ ***/
			if (appliVersion_ < GetLatestVersion())
			{
				// アップデートのフォームを表示
				global::form.SubForm f = global::form.SubForm.MakeDialog(BririlinText.LT("ｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います"));
				mg.Push(f);

				// Polls every 10 ms and ignores interruptions. The dialog has to be closed by some
				// other code running the forms, or this loop never ends.
				while (f.IsAlive())
				{
					try { java.lang.JThread.Sleep(10L); }
					catch (System.Exception e) { }
				}

				// Google Playストア上のアプリページへ飛ばす
				string packageName = bririlin.unity.ui.IApplication.GetCurrentApp().GetPackageName();
				bririlin.unity.ui.Canvas.OpenBrowser("market://details?id=" + packageName);

				// フォームを削除
				mg.RemoveAllForms();

				// Returning here means SetOnStartProgress is never called on this path.
				return;
			}


			/*** 未処理のプロダクトの取得 ***/
			billing_.UpdateBillingItems(false);

			// Progress moves in 20-point steps after each stage. 80 and 100 are set back to back
			// because no stage runs between them.
			SetOnStartProgress(20);

			/*** 未処理のプロダクトの取得 ***/
			billing_.UpdateApplyTask(false);

			SetOnStartProgress(40);

			lineup_.Start();
			SetOnStartProgress(60);


			// When a registration is due, the stored string at strs[0] and the int at ints[1] are
			// sent to the server, and the friend list is refreshed. Random friends are fetched
			// only while the list is below FRIEND_FREE_MAX. Any exception is logged only when
			// Config.PRINT is set, and startup continues.
			if (friend_.CheckRegistFriend())
			{
				try
				{
					string mail = bririlin.unity.util.SecureString.ToString(friend_.friSave_.strs[0]);
					friend_.CgiRegistFriend(mail, friend_.friSave_.ints[1].Get());
					friend_.RefreshFriendList();

					if (friend_.friendList_.Size() < friend_.FRIEND_FREE_MAX)
					{
						friend_.UpdateRandomFriend();
					}
				}
				catch (System.Exception e)
				{
					if (bririlin.common.cfg.Config.PRINT) bririlin.unity.util.Log.Info(e);
				}
			}

			SetOnStartProgress(80);


			SetOnStartProgress(100);
		}

		/// <summary>
		/// サーバーとの接続後処理.
		/// </summary>
		/// <param name="cgi">CGI名</param>
		/// <param name="send">送信データ</param>
		/// <param name="split">レスポンスが分割だったらtrue</param>
		protected override void Connected(string cgi, byte[] send, bool split)
		{
			base.Connected(cgi, send, split);

			// After the base handling, a logged-in session also registers market purchases. Any
			// exception from that step is swallowed, so it cannot interrupt the connection
			// handling.
			if (login_)
			{
				try
				{
					system.billing.ui.BillingManager mg = system.billing.ui.BillingManager.GetInstance();
					mg.ConnectRegistMarketPurchase();
				}
				catch (System.Exception e) { }
			}
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public override void Update()
		{
			base.Update();

			// Nothing beyond the base update runs until start_ is set.
			if (!start_)
			{
				return;
			}

			global::form.FormManager mg = global::form.FormManager.GetInstance();

			// Skipped while there are no forms or a form transition is running, so GetForm(0) is
			// only read when the top form is settled.
			if (0 < mg.GetFormsNum() && !mg.IsFormChanging())
			{
				// 一番上位のフォーム
				bririlin.unity.form.FormBase f = mg.GetForm(0);

				// 自動処理用プロダクトの付与処理実行
				if (autoProvision_ && provideThread_ == null && f.GetId() != lastFormId_ && f.GetId() != 1)
				{
					// Reached only when auto provisioning is on, no thread is running, the top
					// form changed since the last settled Update, and its id is not 1. If billing
					// has something to consume, the work runs on a new thread; otherwise the apply
					// tasks are updated right here on the calling thread.
					if (billing_.CheckNextConsume())
					{
						// 付与処理
						provideThread_ = new java.lang.JThread(
							delegate()
							{
								try
								{
									// Registers and updates apply tasks through the BillingManager
									// singleton. Any exception also turns auto provisioning off.
									system.billing.ui.BillingManager bm = system.billing.ui.BillingManager.GetInstance();

									// ドロッパーのプロダクト登録
									bm.RegistApplyTask(true);

									bm.UpdateApplyTask(true);
									if (bm.CheckNextConsume())
									{
										// プロダクトが無くなったら、プロダクト付与処理を終了
										autoProvision_ = false;
									}
								}
								catch (System.Exception e)
								{
									if (bririlin.common.cfg.Config.PRINT) bririlin.unity.util.Log.Info(e);
									autoProvision_ = false;
								}
								finally
								{
									// Always runs: it tells ConnectForm to close and clears
									// provideThread_. This dismisses the wait form pushed below
									// and lets a later Update start another run.
									system.form.ConnectForm.close_ = true;
									provideThread_ = null;
								}
							}
						);
						provideThread_.Start();

						// Waits 0x14 (20) ms after starting the thread. If the run has already
						// finished by then, provideThread_ is null again and no ConnectForm is
						// pushed.
						try { java.lang.JThread.Sleep(0x14); }
						catch (System.Exception e) { }

						if (provideThread_ != null)
						{
							// フォーム展開
							mg.Push(new system.form.ConnectForm());
						}
					}
					else
					{
						billing_.UpdateApplyTask(true);
					}
				}
				// Recorded on every settled Update, including those that skipped provisioning, so
				// the next attempt waits for another form change.
				lastFormId_ = f.GetId();
			}
		}

		/// <summary>
		/// 終了処理.
		/// </summary>
		public override void Finish()
		{
			// billing_ is only assigned once the constructor has run, hence the null check.
			if (billing_ != null)
			{
				billing_.Finish();
			}

			base.Finish();
		}

		// 共有データの取得
		protected override void OnLoad(java.io.InputStream stream)
		{
			billing_.Load(bririlin.unity.util.StreamUtil.Read(stream, true));
			friend_.Load(bririlin.unity.util.StreamUtil.Read(stream, true));
			lineup_.Load(bririlin.unity.util.StreamUtil.Read(stream, true));

			// The block order must match OnWrite; the install block is always read, and applied
			// only when this flag is set.
			byte[] installData = bririlin.unity.util.StreamUtil.Read(stream, true);
			if (Check(FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA))
			{
				// インストールボーナスのシステムデータ有効の場合
				install_.Load(installData);
			}
			// The coin block is optional. A stream that ends right after the install block still
			// loads and leaves the coin data untouched.
			if (stream.Available() > 0)
			{
				coin_.Load(bririlin.unity.util.StreamUtil.Read(stream, true));
			}
		}
		// 共有データの保存
		protected override void OnWrite(java.io.OutputStream os)
		{
			// All five blocks are written every time, including the install block, which is why
			// OnLoad must always read that block even when it does not apply it.
			bririlin.unity.util.StreamUtil.Write(os, billing_.Write(), true);
			bririlin.unity.util.StreamUtil.Write(os, friend_.Write(), true);
			bririlin.unity.util.StreamUtil.Write(os, lineup_.Write(), true);
			bririlin.unity.util.StreamUtil.Write(os, install_.Write(), true);
			bririlin.unity.util.StreamUtil.Write(os, coin_.Write(), true);
		}
		// 初期化
		protected override void OnNewGame(bool take)
		{
			// lineup_ has no part in per-game data: it is absent here and has no block in
			// OnWriteGame or OnLoadGame.
			billing_.NewGame(take);
			friend_.NewGame(take);
			install_.NewGame(take);
			coin_.NewGame(take);
		}
		// データの取得
		protected override void OnLoadGame(java.io.InputStream stream)
		{
			billing_.LoadGame(bririlin.unity.util.StreamUtil.Read(stream, true));
			friend_.LoadGame(bririlin.unity.util.StreamUtil.Read(stream, true));

			// Same rule as OnLoad: order must match OnWriteGame, install block always read and
			// applied only when the game save flag is set, coin block optional.
			byte[] installData = bririlin.unity.util.StreamUtil.Read(stream, true);
			if (Check(FLAG_INSTALL_BONUS_GAME_SAVE_DATA))
			{
				// インストールボーナスのセーブデータ有効の場合
				install_.LoadGame(installData);
			}
			if (stream.Available() > 0)
			{
				coin_.LoadGame(bririlin.unity.util.StreamUtil.Read(stream, true));
			}
		}
		// データの保存
		protected override void OnWriteGame(java.io.OutputStream os)
		{
			// Writes four blocks in this order: billing, friend, install, coin. OnLoadGame reads
			// them in the same order.
			bririlin.unity.util.StreamUtil.Write(os, billing_.WriteGame(), true);
			bririlin.unity.util.StreamUtil.Write(os, friend_.WriteGame(), true);
			bririlin.unity.util.StreamUtil.Write(os, install_.WriteGame(), true);
			bririlin.unity.util.StreamUtil.Write(os, coin_.WriteGame(), true);
		}

		public override void Save()
		{
			apdat_.SaveSystem();
		}

		/// <summary>
		/// Save writes only the system data. SaveAll, when a game save exists, first writes the
		/// game save twice (first argument true, then false) and then writes the system data.
		/// </summary>
		public override void SaveAll()
		{
			if (apdat_.save_ != null)
			{
				apdat_.SaveGame(true, true);
				apdat_.SaveGame(false, true);
			}
			apdat_.SaveSystem();
		}

		public override void OnSaveGameBegin()
		{
			// Sends the coin payment record before a game save starts. OnSaveGameEnd has nothing
			// to do.
			system.coin.MyCoin coin = system.coin.MyCoin.GetInstance();
			coin.SendPaymentRecord(true);
		}

		public override void OnSaveGameEnd()
		{

		}

		public void ConnectArenaLogInsert(game.multiplay.BattleLog log)
		{
			// Every arena-log call returns early when CheckUserId fails. Insert and clear do
			// nothing, the list call returns an empty array, and the data call returns null.
			if (!CheckUserId())
			{
				return;
			}

			// The query carries mode=add, both friend ids, the key, the info text, the result and
			// both scores. The log's data_ bytes are passed along to Connect.
			string path = ARENALOG_CGI
				+ MakeQuery("mode",			"add")
				+ MakeQuery("friendid",		GetFriendId())
				+ MakeQuery("vs_friendid",	log.vsFriendid_.ToString())
				+ MakeQuery("key",			log.key_.ToString())
				+ MakeQuery("info",			log.myInfo_)
				+ MakeQuery("result",		log.result_.ToString())
				+ MakeQuery("my_score",		log.myScore_.ToString())
				+ MakeQuery("vs_score",		log.vsScore_.ToString());

			Connect(path, log.data_, false, true);
		}

		/// <summary>
		/// 自分の警告些策時のログの取得.
		/// </summary>
		public game.multiplay.BattleLog[] ConnectArenaLogList(long time)
		{
			if (!CheckUserId())
			{
				return new game.multiplay.BattleLog[]{};
			}

			// time is in milliseconds and is sent as whole seconds cast to int. For example,
			// 1500000 ms is sent as 1500.
			string path = ARENALOG_CGI
				+ MakeQuery("mode",			"list")
				+ MakeQuery("friendid",		GetFriendId())
				+ MakeQuery("time",			(int)(time/1000));

			// Each element of the returned array is decoded as one log record.
			byte[][] datas = Connect(path, null, true, true);
			game.multiplay.BattleLog[] logs = new game.multiplay.BattleLog[ datas.Length ];
			for (int i = 0; i < logs.Length; ++i)
			{
				// Every fetched log is built as a Defence log and marked new_.
				game.multiplay.BattleLog log = logs[i] = new game.multiplay.BattleLog( game.multiplay.BattleLog.LogType.Defence );
				java.io.ByteArrayInputStream  stream = new java.io.ByteArrayInputStream(datas[i]);
				// Record layout: five ints (opponent id, key, result, own score, opponent score),
				// then an int timestamp in seconds that is scaled back to milliseconds, then the
				// opponent info string. Reads must stay in this order.
				log.vsFriendid_	= bririlin.unity.util.StreamUtil.ReadInt(stream);
				log.key_		= bririlin.unity.util.StreamUtil.ReadInt(stream);
				log.result_		= bririlin.unity.util.StreamUtil.ReadInt(stream);
				log.myScore_	= bririlin.unity.util.StreamUtil.ReadInt(stream);
				log.vsScore_	= bririlin.unity.util.StreamUtil.ReadInt(stream);
				log.timestamp_	= bririlin.unity.util.StreamUtil.ReadInt(stream) * 1000L;
				log.vsInfo_		= bririlin.unity.util.StreamUtil.ReadString(stream);
				stream.Close();
				log.new_	= true;
			}

			return logs;
		}

		/// <summary>
		/// 自分の警告些策時のログを全て消す
		/// </summary>
		public void ConnectArenaLogClear()
		{
			if (!CheckUserId())
			{
				return;
			}

			string path = ARENALOG_CGI
				+ MakeQuery("mode",			"clear")
				+ MakeQuery("friendid",		GetFriendId());

			// Sends only mode=clear and the own friend id, with no body.
			Connect(path, null);
		}

		/// <summary>
		/// 戦闘データの取得;
		/// </summary>
		public byte[] ConnectArenaLogData(game.multiplay.BattleLog log)
		{
			if (!CheckUserId())
			{
				return null;
			}

			string path = ARENALOG_CGI
				+ MakeQuery("mode",				"data")
				+ MakeQuery("friendid",			GetFriendId())
				+ MakeQuery("vs_friendid",		log.vsFriendid_)
				+ MakeQuery("key",				log.key_);

			byte[] data = Connect(path);

			// A zero-length reply is turned into null, so callers get null both for no data and
			// for a failed user check.
			if (data != null && data.Length == 0)
			{
				data = null;
			}

			return data;
		}
	}




//============================================================
//	メッセージデータ
//============================================================
	public class BririlinText
	{
		//========================================================================
		static private string[][] TRANSLATE_TABLE =
		{
		};

		/// 翻訳フラグ
		private static bool convertTranslateTable_ = false;

		//========================================================================
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public BririlinText(){}

		//========================================================================
		/// <summary>
		/// テキストのローカライズ.
		/// </summary>
		/// <param name="text"></param>
		public static string LT(string text)
		{
			// Lookup order: a per-string translation from Language wins first; in Japanese the
			// text is returned unchanged; otherwise the built-in table is searched with newlines
			// written as <br>; failing all of these, the original text is returned.
			string translate = bririlin.unity.util.Language.TranslateText(text, true);
			if (translate != text)
			{
				// 個別の翻訳が見つかった場合、それを返却
				return translate;
			}

			//日本語の場合そのまま
			if(bririlin.unity.util.Language.Japanese())
			{
				return text;
			}

			//翻訳フラグのチェック
			if (!convertTranslateTable_)
			{
				// Converts newlines in every table entry to <br> once, so entries compare equal to
				// the converted input. With the table as declared, both this loop and the lookup
				// run zero times.
				for (int n = 0; n < TRANSLATE_TABLE.Length; n++)
				{
					for (int i = 0; i < TRANSLATE_TABLE[n].Length; i++)
					{
						TRANSLATE_TABLE[n][i] = bririlin.unity.util.StringUtil.Replace(TRANSLATE_TABLE[n][i], "\n", "<br>");
					}
				}
				// 翻訳フラグ
				convertTranslateTable_ = true;
			}

			// 翻訳
			string str = bririlin.unity.util.StringUtil.Replace(text, "\n", "<br>");
			// Column 0 is the key and column back (1) is the translation. Rows with fewer than two
			// columns are skipped.
			int back = 1;
			for (int n = 0; n < TRANSLATE_TABLE.Length; n++)
			{
				if (back < TRANSLATE_TABLE[n].Length && TRANSLATE_TABLE[n][0].Equals(str))
				{
					return TRANSLATE_TABLE[n][back];
				}
			}

			//見つからない場合はそのまま
			return text;
		}

		//========================================================================
		/// <summary>
		/// テキストのローカライズ.
		/// </summary>
		/// <param name="text">文字列</param>
		/// <param name="arg">文字列</param>
		public static string LT(string text, string arg)
		{
			// Translates first and then substitutes arg, so arg is inserted into the translated
			// text, not the source text.
			return bririlin.unity.util.StringUtil.Replace(LT(text), arg);
		}
		
		//========================================================================
		/// <summary>
		/// テキストのローカライズ.
		/// </summary>
		/// <param name="text">文字列</param>
		/// <param name="arg">数値</param>
		public static string LT(string text, int arg)
		{
			// The int is turned into a string with JString.ValueOf and then handled like the
			// string overload.
			return bririlin.unity.util.StringUtil.Replace(LT(text), java.lang.JString.ValueOf(arg));
		}
	}
}
