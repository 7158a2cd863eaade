/*
 * Shows a window that either lists up to three other players' inns picked from a server search, or
 * shows a visitor ranking with the player's own rank. ThreadStart sets threadType_ and
 * threadState_ and starts Run on a background thread. Run talks to the service, fills userList_ or
 * rankList_, and ends in a success or failure state. _update polls that state on later frames to
 * show an error dialog, reload the game form or close. Draw and _draw read the same fields to
 * render rows, touch areas and a connecting overlay, and touch areas report choices back through
 * SetTouchValue into select_ and command_.
 */
namespace system.form
{

	using MyFormBase = global::form.MyFormBase;
	using SubForm = global::form.SubForm;
	using GameDataRecord = bririlin.unity.system.GameDataRecord;
	using Http = bririlin.unity.io.Http;
	using RecordStore = bririlin.unity.io.RecordStore;
	using Image = bririlin.unity.ui.Image;
	using TouchOption = bririlin.unity.surface.TouchOption;
	using FormBase = bririlin.unity.form.FormBase;
	using Util = main.Util;
	using Log = bririlin.unity.util.Log;
	using StringUtil = bririlin.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using JRunnable = java.lang.JRunnable;
	using JString = java.lang.JString;
	using JThread = java.lang.JThread;
	using JTool = java.util.JTool;
	using Vector = java.util.Vector;
	using Config = bririlin.common.cfg.Config;
	using Graphics = bririlin.unity.ui.Graphics;
	using GameView = global::surface.GameView;

	public class MatchForm : MyFormBase, JRunnable
	{

		/// <summary>
		/// 画面ID </summary>
		public static int FORMID_MATCH = 904;

		/// <summary>
		/// マッチング </summary>
		public static int TYPE_MATCHING = 0;

		/// <summary>
		/// ランキング </summary>
		public static int TYPE_RANKING = 1;

		/// <summary>
		/// Filled only at the end of a matching search in Run, with at most USER_MAX entries; empty
		/// until then, so _draw shows blank rows.
		/// </summary>
		private UserRecord[] userList_ = new UserRecord[0];
		/// <summary>
		/// Index 0 holds the top ranking rows and index 1 the player's own row, as returned by the
		/// ranking request; both start with zero length.
		/// </summary>
		private UserRecord[][] rankList_ = JTool.MakeArray<UserRecord[][]>(new int[] {2, 0});

		public int type_ = 0;

		/// <summary>
		/// Number of inn rows; a select_ value equal to USER_MAX means the command row below them.
		/// </summary>
		internal int USER_MAX = 3;
		internal int TOPRANK_MAX = 7;
		/// <summary>
		/// Kept true until the first Update, so nothing is drawn before the form has been updated
		/// once.
		/// </summary>
		public bool untilActiveHide_ = false;

		/// <summary>
		/// Highlighted row from 0 to USER_MAX; command_ picks between the two buttons (0 refresh, 1
		/// ranking) when select_ is on the command row.
		/// </summary>
		private int select_ = 0;
		private int command_ = 0;

		private int x_;
		private int y_;

		private int loopCounter_ = 0;
		/// <summary>
		/// Set after the first full draw; until then a running request shows only the connecting
		/// overlay.
		/// </summary>
		private bool draw_ = false;

		/// <summary>
		/// Record chosen for download, read by Run on the background thread.
		/// </summary>
		private UserRecord dlUser_ = null;

		private int threadType_ = 0;
		/// <summary>
		/// Written by Run on the worker thread and polled by _update; THSTATE_RUN blocks input,
		/// touch areas and soft labels.
		/// </summary>
		private int threadState_ = 0;
		private string error_;
		private JThread th_ = null;
		/// <summary>
		/// Static, so pending upload data outlives any one form instance; Run sends it before its
		/// request and then clears it.
		/// </summary>
		private static byte[] upload_ = null;

		/// <summary>
		/// 設定 </summary>
		private static readonly int[][] configData_ = new int[][]{new int[]{0, 3, 13}, new int[]{0, 3, 13}};

		/// <summary>
		/// 通信情報 </summary>
		private static readonly int THTYPE_MATCHING = 0;

		/// <summary>
		/// 通信情報 </summary>
		private static readonly int THTYPE_RANKING = 1;

		/// <summary>
		/// 通信情報 </summary>
		private static readonly int THTYPE_DOWNLOAD = 2;

		/// <summary>
		/// 通信情報 </summary>
		private static readonly int THSTATE_NONE = 0;

		/// <summary>
		/// 通信情報 </summary>
		private static readonly int THSTATE_RUN = 1;

		/// <summary>
		/// 通信情報 </summary>
		private static readonly int THSTATE_SUCCESS = 2;

		/// <summary>
		/// 通信情報 </summary>
		private static readonly int THSTATE_FAILURE = 3;

		/// <summary>
		/// Holds the fields one row needs: matching fills inn, date, money, country, name and
		/// image, while ranking fills rank, visitor, name and inn name.
		/// </summary>
		private class UserRecord
		{
			public int rank_;
			public int friendId_;
			public int number_;
			public int visitor_;
			public string innName_;
			public int year_;
			public int month_;
			public int week_;
			public long money_;
			public string country_;
			public string name_;
			public Image image_;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MatchForm() : base(FORMID_MATCH)
		{
			// Drawing stays hidden until the first Update clears this flag.
			untilActiveHide_ = true;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="type"> 状態 </param>
		public MatchForm(int type) : base(FORMID_MATCH)
		{
			type_ = type;
			select_ = 0;
			untilActiveHide_ = true;
		}

		/// <summary>
		/// 文字列参照
		/// </summary>
		/// <returns> 文字列 </returns>
		public override string ToString()
		{
			return "MatchForm:" + type_;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <returns> 処理の継続 </returns>
		public override bool Init()
		{
			base.Init();

			if (type_ == TYPE_MATCHING)
			{
			}
			else if (type_ == TYPE_RANKING)
			{
				// The ranking form starts its request at once; the matching form waits until the
				// player chooses refresh.
				ThreadStart(THTYPE_RANKING);
			}

			SetSoftlabel();
			return true;
		}

		/// <summary>
		/// 描画
		/// </summary>
		/// <param name="g"> グラフィックス </param>
		public override void Draw(Graphics g)
		{
			base.Draw(g);

			int x = x_;
			int y = y_;
			// Shift down by the per-type offset from configData_ when form index 0 is the game
			// form.
			if (formMan_.GetForm(0) == apdat_.frmGame_)
			{
				y += configData_[type_][2];
			}

			// Layout is fixed for a 240 by 240 area, so larger screens center it; a 320 by 240
			// game adds 40 to x and nothing to y.
			if (view_.GetGameWidth() > 240 || view_.GetGameHeight() > 240)
			{
				x += (view_.GetGameWidth() - 240) / 2;
				y += (view_.GetGameHeight() - 240) / 2;
			}
			g.SetOrigin(x, y);

			// The origin is reset in finally, so later drawing is unshifted even when _draw
			// throws; such exceptions are ignored.
			try
			{
				_draw(g);
			}
			catch (System.Exception)
			{
			}
			finally
			{
				g.SetOrigin(0f, 0f);
			}
		}

		/// <summary>
		/// 描画
		/// </summary>
		/// <param name="g"> グラフィックス </param>
		private void _draw(Graphics g)
		{
			if (untilActiveHide_)
			{
				return;
			}

			/*
			* 表示、暗幕不要
			*/
			if (apdat_.IsTopForm(this) == false)
			{
				/*
				* 表示、暗幕不要
				*/
				FormBase form = formMan_.GetTopForm();
				// When another form is on top, this form keeps drawing only if that form has ID 5
				// and is a menu or has the same type_; the cast to SubForm relies on ID 5
				// identifying one.
				if (form.GetId() != 5)
				{
					return;
				}

				SubForm subForm = (SubForm) form;
				if (subForm.IsMenu() == false)
				{
					if (subForm.type_ != type_)
					{
						return;
					}
				}

				// Walking down from the second-highest index, every form above this one must also
				// be an ID 5 menu, or this form is covered and skips drawing.
				for (int i = formMan_.GetFormsNum() - 2;i >= 0;i--)
				{
					form = formMan_.GetForm(i);
					if (form == this)
					{
						break;
					}

					if (form.GetId() != 5)
					{
						return;
					}
					if (((SubForm) form).IsMenu() == false)
					{
						return;
					}
				}
			}

			if (this.Active() == false)
			{
				return;
			}

			// While a request runs before the first full draw, only the connecting overlay is
			// shown; after that, the list stays visible under the overlay.
			if (threadState_ != THSTATE_NONE && draw_ == false)
			{
				ConnectForm.DrawConnect(g);
				return;
			}
			draw_ = true;

			if (type_ == TYPE_MATCHING)
			{
				int[] box = DrawWindow(g, 226, 220, LT("全国の旅館"), 8, 24, 21, 0);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("訪問する旅館を選びましょう"), 120, GetBoxHeaderY(box[6]), 2);

				int itemSize = 54;
				int itemH = 54;
				int itemMarginH = 51;

				int x = box[9];
				int y = box[6] + 2;
				int w = box[7] - x;
				// Rows are spaced 51 apart but 54 tall, so neighbours overlap by 3 pixels; with
				// three rows h is 2*51+54 = 156.
				int h = (USER_MAX - 1) * itemMarginH + itemH;

				g.SetColor(51, 25, 18);
				g.FillRect(x, y, w, h);
				g.SetColor(108, 57, 46);
				g.FillRect(x, y, w - 1, h - 1);
				g.SetColor(168, 95, 80);
				g.FillRect(x + 1, y + 1, w - 2, h - 2);

				for (int i = 0;i < USER_MAX;i++)
				{
					// Rows past the end of userList_ are drawn as empty placeholders with no touch
					// area.
					UserRecord item = (i < userList_.Length) ? userList_[i] : null;
					g.SetColor(131, 68, 55);
					g.FillRect(x + 2, y + 2, itemSize - 4, itemH - 4);
					if (item != null)
					{
						g.DrawImage(userList_[i].image_, x + 3, y + 3);
					}
					else
					{
						g.SetColor(238, 206, 149);
						g.FillRect(x + 3, y + 3, 48, 48);
					}

					int xx = x + itemSize - 1;
					g.SetColor(131, 68, 55);
					g.FillRect(xx, y + 2, box[7] - xx - 2, itemH - 4);
					if (item != null)
					{
						g.SetColor(254, 242, 222);
						g.FillRect(xx + 1, y + 3, box[7] - xx - 4, itemH - 6);

						int lx = xx + 10;
						int rx = box[7] - 4 - 10;
						int yy = y + 5;

						g.SetColor(60, 100, 200);
						g.DrawString(item.innName_, lx, yy);

						g.SetColor(30, 30, 30);
						g.DrawString(item.name_, rx - 15, yy, 4);

						g.SetColor(60, 200, 100);
						g.DrawString(item.country_, rx, yy, 4);

						yy += 16;
						g.SetColor(30, 30, 30);
						// Year and month are shown one higher than their stored values.
						g.DrawString(LT("<0>年<1>月", Format(item.year_ + 1, 2) + "\t" + Format(item.month_ + 1, 2)), lx, yy);
						g.DrawString(YEN(item.money_), rx, yy, 4);

						yy += 16;
						g.SetColor(60, 100, 200);
						g.DrawString(LT("訪問者"), lx, yy);

						g.SetColor(30, 30, 30);
						g.DrawString(LT("<0> 人", item.visitor_), rx, yy, 4);

						// Touch areas are added only while no request runs, so taps cannot start a
						// second request.
						if (threadState_ == THSTATE_NONE)
						{
							GameView.AddTouch(g, 10, x, y, w, itemH, 0x20000 | i, TouchOption.Create(16));
						}
					}
					else
					{
						g.SetColor(238, 206, 149);
						g.FillRect(xx + 1, y + 3, box[7] - xx - 4, itemH - 6);
					}

					// The pointer marks the selected inn row; for the command row the highlight is
					// passed to DrawCommand instead.
					if (i == select_ && threadState_ == THSTATE_NONE)
					{
						FormUtil.DrawFingerL(g, box[1] - 12, y + 10);
					}

					y += itemMarginH;
				}

				y = GetBoxFooterY(box[8]);
				int[] rect = null;
				g.SetColor(0, 0, 0);
				// Both buttons share the select_ value USER_MAX; each one's extended touch value
				// carries its command_ code under the 0x30000 prefix that SetTouchValue handles.
				rect = DrawCommand(g, LT("リストを更新"), 65, y, 2, select_ == USER_MAX && command_ == 0 && threadState_ == THSTATE_NONE, 10, select_ == USER_MAX && command_ == 0 && threadState_ == THSTATE_NONE);

				if (threadState_ == THSTATE_NONE)
				{
					GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3], 0x20000 | USER_MAX, TouchOption.Create().ExtendValues(0x30000 | 0));
				}

				rect = DrawCommand(g, LT("ランキング"), 175, y, 2, select_ == USER_MAX && command_ == 1 && threadState_ == THSTATE_NONE, 10, select_ == USER_MAX && command_ == 1 && threadState_ == THSTATE_NONE);

				if (threadState_ == THSTATE_NONE)
				{
					GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3], 0x20000 | USER_MAX, TouchOption.Create().ExtendValues(0x30000 | 1));
				}

				// Drawn last so the overlay covers the list while a request runs.
				if (threadState_ != THSTATE_NONE)
				{
					ConnectForm.DrawConnect(g);
				}
			}
			else if (type_ == TYPE_RANKING)
			{
				int[] box = DrawWindow(g, 226, 220, LT("訪問者ランキング"), 8, 24, 21, 4);

				int x = box[9] + 10;
				int y = GetBoxHeaderY(box[6]);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("", TOPRANK_MAX), x, y);
				g.DrawString(LT("女将"), x + 115 + 18, y, 2);
				g.DrawString(LT("訪問者"), box[7] - 5, y, 4);

				y = box[6] + 11;
				for (int i = 0;i < TOPRANK_MAX;i++)
				{
					// Only the top list in rankList_[0] is drawn here, padded to TOPRANK_MAX
					// lines.
					UserRecord item = (i < rankList_[0].Length) ? rankList_[0][i] : null;

					g.SetColor(206, 187, 153);
					g.DrawLine(x - 1, y + 12, box[7] - 10, y + 12, 1f);
					if (item != null)
					{
						g.SetColor(60, 100, 200);
						// A rank label appears only when it differs from the row above, so tied
						// players share one label.
						if (i == 0 || rankList_[0][i - 1].rank_ != item.rank_)
						{
							g.DrawString(LT("<0>位", item.rank_), x, y);
						}

						g.SetColor(30, 30, 30);
						g.DrawString(item.innName_, x + 24 + 42, y, 2);

						g.SetColor(60, 100, 200);
						g.DrawString(item.name_, x + 115 + 18, y, 2);

						g.SetColor(30, 30, 30);
						g.DrawString(LT("<0>人", item.visitor_), box[7] - 10, y , 4);
					}
					y += 21;
				}

				y = GetBoxFooterY(box[8]);
				// The player's own entry, when returned, fills the footer with its visitor count
				// and rank.
				if (rankList_[1].Length > 0)
				{
					UserRecord item = rankList_[1][0];
					g.SetColor(0, 0, 0);
					g.DrawString2(LT("貴方の旅館は <co=60,100,200><0>人</co>に訪問され <co=60,100,200><1>位</co>です", Comma(item.visitor_) + "\t" + item.rank_), 240 / 2, y, 2);
				}

				if (threadState_ != THSTATE_NONE)
				{
					ConnectForm.DrawConnect(g);
				}
			}
		}

		/// <summary>
		/// 終了
		/// </summary>
		/// <returns> 処理の継続 </returns>
		public override bool Finish()
		{
			base.Finish();
			return true;
		}

		/// <summary>
		/// 復帰
		/// </summary>
		/// <returns> 処理の継続 </returns>
		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <returns> 処理の継続 </returns>
		public override bool Update()
		{
			base.Update();
			bool next = _update();
			SetSoftlabel();
			return next;
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <returns> 処理の継続 </returns>
		private bool _update()
		{
			// The first update enables drawing.
			untilActiveHide_ = false;

			// Worker results are handled here: running blocks all input, success returns to idle,
			// and failure shows the error text in a dialog.
			if (threadState_ != THSTATE_NONE)
			{
				if (threadState_ == THSTATE_RUN)
				{
					return true;
				}
				else if (threadState_ == THSTATE_SUCCESS)
				{
					threadState_ = THSTATE_NONE;
					// After a download the game form is initialized again and this form closes.
					if (threadType_ == THTYPE_DOWNLOAD)
					{
						apdat_.frmGame_.Init();
						return Pop();
					}
				}
				else if (threadState_ == THSTATE_FAILURE)
				{
					threadState_ = THSTATE_NONE;
					if (Config.PRINT)
					{
						Log.Info(error_, null);
					}
					Push(SubForm.MakeDialog(error_));
					// A ranking form has nothing to show after a failure, so it also returns Pop()
					// after pushing the dialog.
					if (type_ == TYPE_RANKING)
					{
						return Pop();
					}
				}
			}

			// Wraps to 0 instead of overflowing: after int.MaxValue - 1 the next value is
			// int.MaxValue % int.MaxValue = 0.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;

			if (type_ == TYPE_MATCHING)
			{
				// Up and down cycle through the inn rows plus the command row; with length 4, up
				// from 0 gives (0-1+4)%4 = 3 and down from 3 gives 0.
				int length = USER_MAX + 1;
				if (canvas_.CheckKeyRepeat(0x20000))
				{
					select_ = (select_ - 1 + length) % length;
				}
				else if (canvas_.CheckKeyRepeat(0x80000))
				{
					select_ = (select_ + 1 + length) % length;
				}

				if (canvas_.CheckKeyPulse(0x100000))
				{
					// On the command row, command_ 0 starts a matching search and command_ 1 opens
					// a new ranking form.
					if (select_ == length - 1)
					{
						if (command_ == 0)
						{
							ThreadStart(THTYPE_MATCHING);
						}
						else if (command_ == 1)
						{
							return Push(new MatchForm(TYPE_RANKING));
						}
					}
					else if (select_ < userList_.Length)
					{
						// Confirming an empty row does nothing; a filled row stores that user and
						// starts the download.
						dlUser_ = userList_[select_];
						ThreadStart(THTYPE_DOWNLOAD);
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else if (type_ == TYPE_RANKING)
			{
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}

			return true;
		}

		/// <summary>
		/// コマンドの表示
		/// </summary>
		/// <param name="g"> グラフィックス </param>
		/// <param name="str"> 文字列 </param>
		/// <param name="x"> X座標 </param>
		/// <param name="y"> Y座標 </param>
		/// <param name="anchor"> アンカー </param>
		/// <param name="active"> 有効フラグ </param>
		/// <param name="margin"> マージン </param>
		/// <param name="cursor"> カーソルフラグ </param>
		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
		{
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
		}

		public override int GetTouchValue(int type, int index)
		{
			// Only the high 16 bits select the field, so 0x20002 and 0x20000 both map to select_;
			// other prefixes go to the base form.
			type = (int)(type & 0xFFFF0000L);
			switch (type)
			{
				case 0x20000:
				return select_;
				case 0x30000:
				return command_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			// Uses the same masking as GetTouchValue; the touch areas from _draw use the 0x20000
			// and 0x30000 prefixes.
			type = (int)(type & 0xFFFF0000L);
			switch (type)
			{
				case 0x20000:
				select_ = value;
				break;
				case 0x30000:
				command_ = value;
				break;
				default:
				base.SetTouchValue(type, value);
				break;
			}
		}

		/// <summary>
		/// メイン画面か判定
		/// </summary>
		/// <returns> メイン画面フラグ </returns>
		public override bool CheckMainWindow()
		{
			return false;
		}

		public void SetSoftlabel()
		{
			// configData_ rows are indexed by type_: entries 0 and 1 are the left and right soft
			// label indexes, and entry 2 is the vertical offset used in Draw.
			int left = configData_[type_][0];
			int right = configData_[type_][1];

			// Both labels fall back to index 0 while a request runs.
			if (threadState_ != THSTATE_NONE)
			{
				left = right = 0;
			}

			SetSoftLabel(main.AppData.softLabels_[left], main.AppData.softLabels_[right], null, null);
		}

		public void ThreadStart(int type)
		{
			// State is set to RUN before the thread starts, so _update and _draw already treat the
			// form as busy.
			threadType_ = type;
			threadState_ = THSTATE_RUN;
			error_ = null;
			th_ = new JThread(this);
			th_.Start();
		}

		public void Run()
		{
			try
			{
				BririlinService service = BririlinService.GetInstance();
				// Logs in first when the service reports no session.
				if (!service.IsLogin())
				{
					service.ConnectLogin(true, false);
				}

				// A pending upload is sent before every request type; its s1 field is the comma
				// list that matching later parses back as year, month, week and money.
				if (upload_ != null)
				{
					string logEx = apdat_.save_.ints[0] + "," + apdat_.save_.ints[1] + "," + apdat_.save_.ints[2];

					GameDataRecord record = new GameDataRecord(0, true);
					record.Add("v0", (long) apdat_.save_.ints[0]);
					record.Add("s0", apdat_.save_.strs[0]);
					record.Add("s1", logEx + "," + apdat_.save_.lngs[0]);
					record.Add("d0", upload_);
					record.Add("d1", RecordStore.ReadRecord(0, 1));
					record.Add("is_alive", 1L);
					service.ConnectGameData(record);

					upload_ = null;
				}

				if (threadType_ == THTYPE_MATCHING)
				{
					string record = "friendid, number, v0";
					string cond = "pid=" + Config.PID + ", ban=0, is_alive=1, reg_friend=1";
					// Searches for other players whose v0 lies within 5 of the player's own save
					// value ints[0].
					GameDataRecord[] recordList = service.ConnectGameDataSearch(record, cond, null, "v0", apdat_.save_.ints[0], apdat_.save_.ints[0] - 5, apdat_.save_.ints[0] + 5, "50,50", 2);
					int friendId = JInteger.ParseInt(service.GetFriendId());
					int[] countList = new int[recordList.Length];
					// Every record except the player's own gets weight 100; the own record keeps 0
					// and is never picked.
					for (int i = 0;i < recordList.Length;i++)
					{
						int fid = recordList[i].GetFriendId();
						if (fid == friendId)
						{
							continue;
						}

						countList[i] = 100;
					}

					Vector list = new Vector();
					// Picks up to USER_MAX distinct records by weighted random choice, zeroing
					// each pick's weight, and stops early when no weight remains; with weights
					// 100, 0, 100 and rand 150, the running sums 100, 100, 200 select the third
					// record.
					for (int j = 0;j < USER_MAX;j++)
					{
						int total = 0;
						for (int i = 0;i < countList.Length;i++)
						{
							total += countList[i];
						}
						if (total <= 0)
						{
							break;
						}

						int rand = Util.Random(total);
						total = 0;
						for (int i = 0;i < countList.Length;i++)
						{
							total += countList[i];
							if (rand < total)
							{
								list.AddElement(recordList[i]);
								countList[i] = 0;
								break;
							}
						}
					}

					// A second request fetches the display fields for the picked records only.
					GameDataRecord[] searchList = new GameDataRecord[list.Size()];
					for (int i = 0;i < list.Size();i++)
					{
						GameDataRecord item = (GameDataRecord) list.ElementAt(i);
						GameDataRecord searchItem = new GameDataRecord(item.GetFriendId(), item.GetNumber(), true);
						searchItem.Add("v1");
						searchItem.Add("s0");
						searchItem.Add("s1");
						searchItem.Add("d0");
						searchItem.Add("country");
						searchItem.Add("t_user.name");
						searchList[i] = searchItem;
					}
					searchList = service.ConnectGameData(searchList);

					UserRecord[] userList = new UserRecord[searchList.Length];
					for (int i = 0;i < userList.Length;i++)
					{
						GameDataRecord item = searchList[i];
						UserRecord user = new UserRecord();
						user.friendId_ = item.GetFriendId();
						user.number_ = item.GetNumber();
						user.visitor_ = (int) item.GetValue("v1");
						user.innName_ = item.GetString("s0");
						user.country_ = item.GetString("country");
						user.name_ = item.GetString("t_user.name");
						user.image_ = Image.Load(item.GetData("d0"), Image.Format.Default, Image.Filter.Default);

						// s1 must hold at least four comma-separated fields.
						string[] logEx = StringUtil.Split(item.GetString("s1"), ",");
						user.year_ = JInteger.ParseInt(logEx[0]);
						user.month_ = JInteger.ParseInt(logEx[1]);
						user.week_ = JInteger.ParseInt(logEx[2]);
						user.money_ = java.lang.JLong.ParseLong(logEx[3]);

						userList[i] = user;
					}
					// userList_ is replaced in one assignment after all rows are built.
					this.userList_ = userList;
				}
				else if (threadType_ == THTYPE_RANKING)
				{
					string record = "friendid, number, v0, t_user.name, s0";
					string cond = "pid=" + Config.PID + ", ban=0, is_alive=1";
					// Each returned group becomes one rankList_ entry; _draw reads group 0 as the
					// top list and group 1 as the player's own row.
					GameDataRecord[][] recordList = service.ConnectGameDataRanking(service.GetFriendId(), record, cond, "v0", JString.ValueOf(TOPRANK_MAX), true, null);
					for (int i = 0;i < recordList.Length;i++)
					{
						rankList_[i] = new UserRecord[recordList[i].Length];
						for (int j = 0;j < rankList_[i].Length;j++)
						{
							GameDataRecord item = recordList[i][j];
							UserRecord user = rankList_[i][j] = new UserRecord();
							user.friendId_ = item.GetFriendId();
							user.number_ = item.GetNumber();
							user.visitor_ = (int) item.GetValue("v0");
							user.name_ = item.GetString("t_user.name");
							user.innName_ = item.GetString("s0");
							user.rank_ = (int) item.GetValue("_rank");
							// Missing user names are shown as --.
							if (user.name_ == null)
							{
								user.name_ = "--";
							}
						}
					}
				}
				else if (threadType_ == THTYPE_DOWNLOAD)
				{
					// Sends v1 with the expression v1+1 for the chosen user and asks for d1 and v1
					// back.
					GameDataRecord record = new GameDataRecord(dlUser_.friendId_, dlUser_.number_, true);
					record.Add("v1", "v1+1");
					record.Add("d1");
					record.Add("v1");
					record = service.ConnectGameData(record);
				}

				// Success is reported only after the whole request path finishes; any exception
				// goes to catch instead.
				threadState_ = THSTATE_SUCCESS;
				return;
			}
			catch (System.Exception)
			{
				// The error text from Http is kept for the dialog that _update shows.
				error_ = Http.PopErrorText();
				threadState_ = THSTATE_FAILURE;
				th_ = null;
			}
			finally
			{
				th_ = null;
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

	}

}
