/*
 * Drives an online ranking screen through four states: the top menu, the period menu, a ranking
 * page and the player's own ranks. Update reads keys for the current state and, for network
 * actions, calls Connect, which stores a comma-separated command and starts a JThread running Run.
 * The worker puts the reply bytes in recv_, then sets connected_ and clears th_. The next Update
 * sees connected_ and calls Connected, which parses recv_ according to state_ and moves to the
 * next state. While th_ is set, Update ignores input and _draw shows the waiting text instead of
 * the menus.
 */
using System;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;
using system;
namespace form
{
	public class RankForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// One row per state, indexed by state_: the left and right indices into
		/// AppData.softLabels_. For state 2, SetSoftLabel swaps the left index 10 for 9 when
		/// rankFocus_ is 1.
		/// </summary>
		private static readonly int[][] softLabels_ = new int[][]
		{
			new int[]
			{
				0,
				3
			},
			new int[]
			{
				0,
				3
			},
			new int[]
			{
				10,
				3
			},
			new int[]
			{
				0,
				3
			}
		};
		/// <summary>
		/// topMenuSelect_ indexes these rows; index 0 sends the score registration and index 1
		/// opens the period menu.
		/// </summary>
		private static readonly string[] TOP_MENU = new string[]
		{
			"自分の順位を表示",
			"ランキングを表示"
		};
		/// <summary>
		/// rankMenuSelect_ indexes this array, and the index is sent as the period field of ranking
		/// requests. State 3 also draws myRank_[k] beside entry k, so all four entries are needed.
		/// </summary>
		private static readonly string[] RANK_MENU = new string[]
		{
			"今日",
			"最近1週間",
			"最近1ヶ月",
			"歴代"
		};
		private int frame_;
		/// <summary>
		/// Feeds GetRankingMode and picks which sysSave_.strs entry is shown as current points.
		/// Init sets it from arg_, and touch type 1835008 sets it.
		/// </summary>
		private int page_;
		private const int STATE_TOP = 0;
		private const int STATE_RANK_MENU = 1;
		private const int STATE_RANK = 2;
		private const int STATE_MY_RANK = 3;
		/// <summary>
		/// Holds one of the STATE_ constants; it is changed through ChangeState so the soft labels
		/// follow.
		/// </summary>
		private int state_;
		private const int TOPMENU_MY_RANK = 0;
		private const int TOPMENU_RANK = 1;
		private int topMenuSelect_;
		private int rankMenuSelect_;
		private const int MYRANK_TODAY = 0;
		private const int MYRANK_WEEK = 1;
		private const int MYRANK_MONTH = 2;
		private const int MYRANK_ALL = 3;
		/// <summary>
		/// Filled by Connected in state 0 with one formatted rank/total string per period, then
		/// read in state 3.
		/// </summary>
		private string[] myRank_;
		private const int RANKFOCUS_MY = 0;
		private const int RANKFOCUS_HIGH = 1;
		/// <summary>
		/// Taken from the first reply line. The previous page may be requested only while it is
		/// above 0, and the next page only while rankPageNext_ is not -1.
		/// </summary>
		private int rankPage_;
		private int rankPageNext_;
		/// <summary>
		/// Each row holds rank, comma-formatted score and the Base64-decoded name, filled by
		/// Connected.
		/// </summary>
		private string[][] rankData_;
		private int rankFocus_;
		/// <summary>
		/// Set before a ranking request and copied to rankFocus_ only after the reply parses. A
		/// failed request therefore keeps the old focus and soft labels.
		/// </summary>
		private int nextRankFocus_;
		/// <summary>
		/// Despite the name, holds a command such as
		/// "ranking,&lt;mode&gt;,&lt;period&gt;,&lt;page&gt;", which Run splits on commas.
		/// </summary>
		private string url_;
		/// <summary>
		/// Written by the worker thread in Run and read by Connected on the UI side after
		/// connected_ is set.
		/// </summary>
		private byte[] recv_;
		private JThread th_;
		private bool connected_;
		/// <summary>
		/// Optional object[] from the caller. Element 0 is a JInteger: 0 means element 1 holds
		/// reply bytes already received, and 1 or 2 opens the period menu with page_ 0 or 1. While
		/// it is set, backing out of states 1 and 3 pops the form instead of returning to the top
		/// menu.
		/// </summary>
		public object arg_;
		public RankForm() : base(4)
		{
		}
		public override string ToString()
		{
			return "RankForm:" + this.state_;
		}
		public override bool Init()
		{
			base.Init();
			if (Config.TRIAL_VERSION)
			{
				return true;
			}
			this.topMenuSelect_ = 0;
			this.rankMenuSelect_ = 0;
			this.connected_ = false;
			// Resetting to state 0 first makes Connected parse the preloaded reply as a
			// personal-rank result.
			this.ChangeState(0);
			if (this.arg_ != null)
			{
				object[] array = (object[])this.arg_;
				int num = ((JInteger)array[0]).IntValue();
				if (num == 0)
				{
					// The preloaded reply goes through the same parsing as a network reply, with
					// no thread, and the buffer is dropped afterwards.
					this.recv_ = (byte[])array[1];
					this.Connected();
					this.recv_ = null;
				}
				else
				{
					if (num == 1)
					{
						this.page_ = 0;
					}
					else
					{
						if (num == 2)
						{
							this.page_ = 1;
						}
					}
					this.ChangeState(1);
				}
			}
			return true;
		}
		public override bool Update()
		{
			if (Config.TRIAL_VERSION)
			{
				return true;
			}
			// A request is still running, so input is ignored until Run clears th_.
			if (this.th_ != null)
			{
				return true;
			}
			// The worker's result is handled here rather than in Run, so parsing and state changes
			// happen in Update.
			if (this.connected_)
			{
				this.Connected();
				this.recv_ = null;
				this.connected_ = false;
				return true;
			}
			// The modulus keeps the counter below int.MaxValue, so it never overflows.
			this.frame_ = (this.frame_ + 1) % 2147483647;
			if (this.state_ == 0)
			{
				if (this.canvas_.CheckKeyRepeat(131072))
				{
					// Adding the length before the modulus wraps upward from 0 to the last entry:
					// (0 - 1 + 2) % 2 = 1.
					this.topMenuSelect_ = (this.topMenuSelect_ - 1 + RankForm.TOP_MENU.Length) % RankForm.TOP_MENU.Length;
				}
				else
				{
					if (this.canvas_.CheckKeyRepeat(524288))
					{
						this.topMenuSelect_ = (this.topMenuSelect_ + 1) % RankForm.TOP_MENU.Length;
					}
					else
					{
						if (this.canvas_.CheckKeyRepeat(65536))
						{
							// With a modulus of 1 the result is always 0, so page_ stays 0 here.
							this.page_ = (this.page_ - 1 + 1) % 1;
						}
						else
						{
							if (this.canvas_.CheckKeyRepeat(262144))
							{
								this.page_ = (this.page_ + 1) % 1;
							}
						}
					}
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					if (this.topMenuSelect_ == 0)
					{
						// A saved score of 0 is not sent; a dialog is pushed instead.
						if (this.apdat_.sysSave_.lngs[0] == 0L)
						{
							return this.formMan_.Push(SubForm.MakeDialog(form.MyFormBase.LT("0Pは登録できません。")));
						}
						// Sends "regist,<mode>,<score>,0"; Run passes fields 1 to 3 to
						// ConnectRegistScore.
						this.Connect("regist," + JString.ValueOf(this.GetRankingMode()) + "," + JString.ValueOf(this.apdat_.sysSave_.lngs[0]) + ",0");
					}
					else
					{
						if (this.topMenuSelect_ == 1)
						{
							this.rankMenuSelect_ = 0;
							this.ChangeState(1);
						}
					}
				}
				else
				{
					if (this.apdat_.IsPushSoftLabel(3))
					{
						return this.formMan_.Pop();
					}
				}
			}
			else
			{
				if (this.state_ == 1)
				{
					if (this.canvas_.CheckKeyRepeat(131072))
					{
						this.rankMenuSelect_ = (this.rankMenuSelect_ - 1 + RankForm.RANK_MENU.Length) % RankForm.RANK_MENU.Length;
					}
					else
					{
						if (this.canvas_.CheckKeyRepeat(524288))
						{
							this.rankMenuSelect_ = (this.rankMenuSelect_ + 1) % RankForm.RANK_MENU.Length;
						}
						else
						{
							if (this.canvas_.CheckKeyPulse(1048576))
							{
								this.nextRankFocus_ = 0;
								// Page -1 is requested together with focus 0, while the soft label
								// 10 path requests page 0 with focus 1.
								this.Connect(string.Concat(new string[]
								{
									"ranking,",
									JString.ValueOf(this.GetRankingMode()),
									",",
									JString.ValueOf(this.rankMenuSelect_),
									",-1"
								}));
							}
							else
							{
								if (this.apdat_.IsPushSoftLabel(3))
								{
									// A form opened with arg_ has no top-menu step to return to,
									// so it pops.
									if (this.arg_ != null)
									{
										return this.Pop();
									}
									this.ChangeState(0);
								}
							}
						}
					}
				}
				else
				{
					if (this.state_ == 3)
					{
						if (this.apdat_.IsPushSoftLabel(3))
						{
							if (this.arg_ != null)
							{
								return this.Pop();
							}
							this.ChangeState(0);
						}
					}
					else
					{
						if (this.state_ == 2)
						{
							// These use CheckKeyPulse rather than repeat, so each press requests
							// exactly one neighbouring page.
							if (this.canvas_.CheckKeyPulse(131072) && this.rankPage_ > 0)
							{
								this.Connect(string.Concat(new string[]
								{
									"ranking,",
									JString.ValueOf(this.GetRankingMode()),
									",",
									JString.ValueOf(this.rankMenuSelect_),
									",",
									JString.ValueOf(this.rankPage_ - 1)
								}));
							}
							else
							{
								if (this.canvas_.CheckKeyPulse(524288) && this.rankPageNext_ != -1)
								{
									this.Connect(string.Concat(new string[]
									{
										"ranking,",
										JString.ValueOf(this.GetRankingMode()),
										",",
										JString.ValueOf(this.rankMenuSelect_),
										",",
										JString.ValueOf(this.rankPageNext_)
									}));
								}
								else
								{
									if (this.apdat_.IsPushSoftLabel(9))
									{
										this.nextRankFocus_ = 0;
										this.Connect(string.Concat(new string[]
										{
											"ranking,",
											JString.ValueOf(this.GetRankingMode()),
											",",
											JString.ValueOf(this.rankMenuSelect_),
											",-1"
										}));
									}
									else
									{
										if (this.apdat_.IsPushSoftLabel(10))
										{
											this.nextRankFocus_ = 1;
											this.Connect(string.Concat(new string[]
											{
												"ranking,",
												JString.ValueOf(this.GetRankingMode()),
												",",
												JString.ValueOf(this.rankMenuSelect_),
												",0"
											}));
										}
										else
										{
											if (this.apdat_.IsPushSoftLabel(3))
											{
												this.formMan_.DrawAllForms();
												this.ChangeState(1);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Called from Update after Run finishes, or directly from Init with a preloaded reply. It
		/// restores the soft labels that Connect blanked before checking for errors.
		/// </summary>
		public void Connected()
		{
			if (Config.TRIAL_VERSION)
			{
				return;
			}
			this.SetSoftLabel();
			if (Http.GetErrorCode() != 0)
			{
				// Error code -1 gets a MakeNoMymenu subform; any other non-zero code gets a plain
				// dialog.
				if (Http.GetErrorCode() == -1)
				{
					this.formMan_.Push(SubForm.MakeNoMymenu(this.apdat_.GetHttpErrorText()));
				}
				else
				{
					this.formMan_.Push(SubForm.MakeDialog(this.apdat_.GetHttpErrorText()));
				}
				return;
			}
			try
			{
				if (this.state_ == 0)
				{
					// The first line holds comma-separated "rank|total" pairs. For example,
					// "5|100" is passed to LT as "5\t100" for the <0>/<1> pattern.
					string[] array = StringUtil.Split(JString.New(this.recv_), "\n");
					string[] array2 = StringUtil.Split(array[0], ",");
					this.myRank_ = new string[array2.Length];
					for (int i = 0; i < this.myRank_.Length; i++)
					{
						string[] array3 = StringUtil.Split(JString.New(array2[i]), "|");
						this.myRank_[i] = form.MyFormBase.LT("<0>/<1>位", array3[0] + "\t" + array3[1]);
						// The fourth pair, index 3, is also saved to strs[7] as "rank/total" and
						// refreshes the title form when it sits directly below.
						if (i == 3)
						{
							this.apdat_.sysSave_.strs[7] = array3[0] + "/" + array3[1];
							if (this.formMan_.GetDownForm() == this.apdat_.frmTitle_)
							{
								this.apdat_.frmTitle_.UpdatePlayRank();
							}
						}
					}
					this.apdat_.SaveSystem();
					this.ChangeState(3);
				}
				else
				{
					if (this.state_ == 1 || this.state_ == 2)
					{
						// The reply has two lines: "page,nextPage", then comma-separated
						// "rank|score|name" entries with the name in Base64.
						string[] array4 = StringUtil.Split(JString.New(this.recv_), "\n");
						string[] array5 = StringUtil.Split(array4[0], ",");
						this.rankPage_ = JInteger.ParseInt(array5[0]);
						this.rankPageNext_ = JInteger.ParseInt(array5[1]);
						array4 = StringUtil.Split(array4[1], ",");
						this.rankData_ = new string[array4.Length][];
						for (int j = 0; j < this.rankData_.Length; j++)
						{
							this.rankData_[j] = StringUtil.Split(array4[j], "|");
							// The score is reformatted here so _draw can compare it as text
							// against Comma of the player's own score.
							this.rankData_[j][1] = AppData.CommaSeparate(JLong.ParseLong(this.rankData_[j][1]));
							this.rankData_[j][2] = JString.New(Base64.Decode(this.rankData_[j][2]));
						}
						// The focus is committed only after every row has parsed.
						this.rankFocus_ = this.nextRankFocus_;
						this.apdat_.SaveSystem();
						this.ChangeState(2);
					}
				}
			}
			catch (System.Exception)
			{
				// A malformed reply, such as a missing field or a bad number, ends here. A dialog
				// is pushed on the UI thread, and in state 0 Pop is also called.
				IApplication.GetCurrentApp().RunOnUiThread(delegate
				{
					this.formMan_.Push(SubForm.MakeDialog(form.MyFormBase.LT("エラーが発生しました")));
					if (this.state_ == 0)
					{
						this.Pop();
					}
				}, true);
			}
		}
		/// <summary>
		/// Centres the 240x240 layout in the game view; a 320-wide view gives originX (320 - 240) /
		/// 2 = 40. The finally blocks reset the origin and end the window even if drawing throws.
		/// </summary>
		public override void Draw(Graphics g)
		{
			if (Config.TRIAL_VERSION)
			{
				return;
			}
			int originX = 0;
			int originY = 0;
			this.view_.BeginWindow(g);
			try
			{
				GameView instance = GameView.GetInstance();
				originX += (instance.GetGameWidth() - 240) / 2;
				originY += (instance.GetGameHeight() - 240) / 2;
				g.SetOrigin(originX, originY);
				try
				{
					this._draw(g);
				}
				finally
				{
					g.SetOrigin(0f, 0f);
				}
			}
			finally
			{
				this.view_.EndWindow();
			}
		}
		public void _draw(Graphics g)
		{
			Font activeFont = g.GetFont(null);
			if (this.state_ == 0)
			{
				// The title shows page_ + 1 out of a fixed 1.
				this.apdat_.DrawWindow(g, 180, 180, 0, form.MyFormBase.LT("Netランキング <0>/<1>", this.page_ + 1 + "\t" + 1), 0, 0);
				this.apdat_.DrawBox(g, 41, 57, 199, 199);
				this.apdat_.IsTopForm(this);
				string text = form.MyFormBase.LT("現在のﾌﾟﾚｲﾎﾟｲﾝﾄ");
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(text, 120 - activeFont.StringWidth(text) / 2, 68f);
				string text2 = this.apdat_.sysSave_.strs[this.page_];
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
				g.DrawString(text2, 120 - activeFont.StringWidth(text2) / 2, 94f);
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(form.MyFormBase.LT("ｽｺｱ"), 58f, 118f);
				string scoreText = form.MyFormBase.Comma(this.apdat_.sysSave_.lngs[0]) + "P";
				int scoreRight = 186;
				int scoreY = 118;
				int buttonWidth = AppData.ClampMin(activeFont.StringWidth(scoreText) + 12, 110);
				int buttonHeight = 25;
				int buttonX = scoreRight - buttonWidth + 6;
				int buttonY = scoreY - 6;
				bool pressed = this.view_.CheckTouch(56, this.page_);
				int frame = pressed ? 3 : 0;
				int localX = buttonX;
				int localY = buttonY;
				// The button parts are drawn under a 0.5 scale, which is why the offsets use
				// buttonWidth * 2.
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
				g.BeginLocalCoordination(ref localX, ref localY);
				this.apdat_.resCom_.DrawSebAnchor(g, localX, localY, 184, frame, 0);
				this.apdat_.DrawSebRepeat(g, this.apdat_.resCom_, localX + 20, localY, 184, frame + 1, buttonWidth * 2 - 40);
				this.apdat_.resCom_.DrawSebAnchor(g, localX + buttonWidth * 2, localY, 184, frame + 2, 4);
				g.EndLocalCoordination();
				g.PopMatrix();
				int pressOffset = pressed ? 1 : 0;
				g.SetColor(Graphics.GetColorOfRGB(200, 100, 60));
				g.DrawString(scoreText, scoreRight, scoreY + pressOffset, 4);
				// The touch area with id 56 is handled by OnTouchEvent, which opens SubForm(14).
				GameView.AddTouch(g, 56, buttonX - 2, buttonY - 2, buttonWidth + 4 - 1, buttonHeight + 4, this.page_);
				// Menus are drawn only when no request is running or waiting for Update; otherwise
				// the waiting text is shown.
				if (this.th_ == null && !this.connected_)
				{
					this.apdat_.DrawBox(g, 60, 150, 181, 190);
					int num10 = 62;
					int num11 = 117;
					g.SetColor(Graphics.GetColorOfRGB(205, 235, 111));
					g.FillRect(num10, 157 + 16 * this.topMenuSelect_ - 2, num11, 14f);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
					for (int i = 0; i < RankForm.TOP_MENU.Length; i++)
					{
						// Row y is 136 + 16 * (2 + i) - 12, giving 156 and 172. The highlight at
						// 157 + 16 * selection - 2 gives 155 and 171, one pixel above each row.
						int num12 = 136 + 16 * (2 + i) - 12;
						g.DrawString(RankForm.TOP_MENU[i], 120 - activeFont.StringWidth(RankForm.TOP_MENU[i]) / 2, num12);
						// The low 16 bits carry the row index. GetTouchValue and SetTouchValue
						// mask them off, so type 131072 maps to topMenuSelect_.
						GameView.AddTouch(g, 3, num10, num12 - 1, num11, 14, 131072 | i);
					}
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(form.MyFormBase.LT("通信中"), 102f, 166f);
				}
			}
			else
			{
				if (this.state_ == 1)
				{
					string text4 = form.MyFormBase.LT("ﾌﾟﾚｲﾎﾟｲﾝﾄ");
					this.apdat_.DrawWindow(g, 180, 180, 0, text4, 0, 0);
					this.apdat_.DrawBox(g, 41, 57, 199, 199);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
					g.DrawString(form.MyFormBase.LT("いつのﾗﾝｷﾝｸﾞ"), 84f, 80f);
					g.DrawString(form.MyFormBase.LT("を見ますか？"), 84f, 96f);
					if (this.th_ == null && !this.connected_)
					{
						this.apdat_.DrawBox(g, 70, 122, 171, 192);
						int num13 = 72;
						int num14 = 97;
						g.SetColor(Graphics.GetColorOfRGB(205, 235, 111));
						g.FillRect(num13, 126 + 16 * this.rankMenuSelect_, num14, 14f);
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
						for (int j = 0; j < RankForm.RANK_MENU.Length; j++)
						{
							// For j = 0 this gives 126, which matches the highlight at 126 + 16 *
							// rankMenuSelect_.
							int num15 = 122 + 16 * (1 + j) - 12;
							g.DrawString(RankForm.RANK_MENU[j], 120 - activeFont.StringWidth(RankForm.RANK_MENU[j]) / 2, num15);
							// Type 1376256 maps to rankMenuSelect_ in GetTouchValue and
							// SetTouchValue.
							GameView.AddTouch(g, 3, num13, num15 - 1, num14, 14, 1376256 | j);
						}
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						g.DrawString(form.MyFormBase.LT("通信中"), 102f, 154f);
					}
				}
				else
				{
					if (this.state_ == 3)
					{
						string text5 = form.MyFormBase.LT("ﾌﾟﾚｲﾎﾟｲﾝﾄ");
						this.apdat_.DrawWindow(g, 180, 180, 0, text5, 0, 0);
						this.apdat_.DrawBox(g, 41, 57, 199, 199);
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						g.DrawString(form.MyFormBase.LT("順位"), 108f, 66f);
						g.SetColor(Graphics.GetColorOfRGB(0, 90, 255));
						g.DrawLine(43f, 84f, 196f, 84f, 1f);
						for (int k = 0; k < RankForm.RANK_MENU.Length; k++)
						{
							g.SetColor(Graphics.GetColorOfRGB(0, 90, 255));
							// Row y is 98 + 26 * k - 2, so the four periods sit at 96, 122, 148
							// and 174.
							g.DrawString(RankForm.RANK_MENU[k], 106f, 98 + 26 * k + 6 - 8, 4);
							int x = 107;
							int num16 = 189;
							g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
							g.DrawText(this.myRank_[k], x, 98 + 26 * k + 6 - 8, num16 - x, 4);
						}
					}
					else
					{
						if (this.state_ == 2)
						{
							this.apdat_.DrawWindow(g, 180, 220, 0, form.MyFormBase.LT("<0>のランキング", RankForm.RANK_MENU[this.rankMenuSelect_]), 0, 0);
							this.apdat_.DrawBox(g, 41, 34, 199, 220);
							if (this.th_ == null && !this.connected_)
							{
								if (this.rankPage_ > 0)
								{
									bool flag2 = this.view_.CheckTouch(3, 1310720);
									if (flag2)
									{
										g.PushBlendMode(1, 255, 255, 255, 128);
									}
									this.apdat_.resCom_.seb[7].DrawFrame(g, 117f, 36f, this.apdat_.resCom_.img, 0, -1);
									if (flag2)
									{
										g.PopBlendMode();
									}
									// Each arrow gets a 20-pixel touch margin and is tied to the
									// same key code Update checks for paging.
									GameView.AddTouch(g, 3, 117, 36, 7, 5, 1310720, TouchOption.Create().Margin(20, 20, 20, 20).Keys(131072));
								}
								if (this.rankPageNext_ != -1)
								{
									bool flag3 = this.view_.CheckTouch(3, 1310721);
									if (flag3)
									{
										g.PushBlendMode(1, 255, 255, 255, 128);
									}
									this.apdat_.resCom_.seb[7].DrawFrame(g, 117f, 213f, this.apdat_.resCom_.img, 1, -1);
									if (flag3)
									{
										g.PopBlendMode();
									}
									GameView.AddTouch(g, 3, 117, 213, 7, 5, 1310721, TouchOption.Create().Margin(20, 20, 20, 20).Keys(524288));
								}
								g.PushFont(10);
								int num17 = 46;
								for (int l = 0; l < this.rankData_.Length; l++)
								{
									// Rows are matched by formatted score only, so every row with
									// a score equal to the player's is highlighted.
									if (this.rankData_[l][1] == form.MyFormBase.Comma(this.apdat_.sysSave_.lngs[0]))
									{
										int num18 = 150;
										g.SetColor(205, 235, 111);
										g.FillRect(120 - num18 / 2, num17 - 1, num18, 12f);
									}
									g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
									string text6 = form.MyFormBase.LT("<0>位\u3000", this.rankData_[l][0]);
									g.DrawString(text6, 50f, num17);
									g.SetColor(Graphics.GetColorOfRGB(0, 90, 255));
									g.DrawString(this.rankData_[l][2], 50 + activeFont.StringWidth(text6), num17);
									g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
									g.DrawString(this.rankData_[l][1] + "P", 190f, num17, 4);
									// Rows start at y 46 and are spaced 14 pixels apart.
									num17 += 14;
								}
								g.PopFont();
							}
							else
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
								g.DrawString(form.MyFormBase.LT("通信中"), 102f, 123f);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns page_ * 2, plus 1 for a cheater, so page 0 gives "0" or "1" and page 1 gives "2"
		/// or "3".
		/// </summary>
		private string GetRankingMode()
		{
			BririlinService instance = BririlinService.GetInstance();
			int num = this.page_ * 2;
			if (instance.IsCheater())
			{
				num++;
			}
			return num.ToString();
		}
		public override bool Resume()
		{
			return true;
		}
		public override bool Finish()
		{
			return true;
		}
		private void ChangeState(int state)
		{
			this.state_ = state;
			this.SetSoftLabel();
		}
		private void SetSoftLabel()
		{
			int[] array = RankForm.softLabels_[this.state_];
			if (array == null)
			{
				return;
			}
			int num = array[0];
			int num2 = array[1];
			// In the ranking state with focus 1, the left label uses index 9 in place of the row's
			// 10.
			if (this.state_ == 2 && this.rankFocus_ == 1)
			{
				num = 9;
			}
			this.SetSoftLabel(main.AppData.softLabels_[num], main.AppData.softLabels_[num2], null, null);
		}
		/// <summary>
		/// th_ is assigned before Start, so Update sees a running request at once. connected_ is
		/// cleared so an old result is not handled again.
		/// </summary>
		private void Connect(string url)
		{
			this.url_ = url;
			this.connected_ = false;
			this.SetSoftLabel(string.Empty, string.Empty, null, null);
			this.th_ = new JThread(this);
			this.th_.Start();
		}
		/// <summary>
		/// Runs on the worker thread. A "ranking" command first re-sends the current score with a
		/// freshly computed mode, then fetches fields 1 to 3. Exceptions are swallowed, and the
		/// finally block always sets connected_ and clears th_, so Update still calls Connected,
		/// which checks Http.GetErrorCode.
		/// </summary>
		public void Run()
		{
			try
			{
				BririlinService instance = BririlinService.GetInstance();
				string[] array = this.url_.Split(new char[]
				{
					','
				});
				if (array[0] == "regist")
				{
					this.recv_ = instance.ConnectRegistScore(array[1], array[2], array[3], "1");
				}
				else
				{
					if (array[0] == "ranking")
					{
						instance.ConnectRegistScore(JString.ValueOf(this.GetRankingMode()), JString.ValueOf(this.apdat_.sysSave_.lngs[0]), "0", "1");
						this.recv_ = instance.ConnectRanking(array[1], array[2], array[3]);
					}
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				this.connected_ = true;
				this.th_ = null;
			}
		}
		public override bool CheckMainWindow()
		{
			return false;
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public override int GetTouchValue(int type, int index)
		{
			// Masks off the low 16 bits, so 131072 | 1 becomes 131072 before the type is matched.
			type = (int)(type & (long)-65536);
			int result;
			if (type != 131072)
			{
				if (type != 1376256)
				{
					if (type != 1835008)
					{
						result = base.GetTouchValue(type, index);
					}
					else
					{
						result = this.page_;
					}
				}
				else
				{
					result = this.rankMenuSelect_;
				}
			}
			else
			{
				result = this.topMenuSelect_;
			}
			return result;
		}
		public override void SetTouchValue(int type, int value)
		{
			type = (int)(type & (long)-65536);
			if (type != 131072)
			{
				if (type != 1376256)
				{
					if (type != 1835008)
					{
						base.SetTouchValue(type, value);
					}
					else
					{
						// Type 1835008 sets page_, which GetRankingMode and the points text both
						// read.
						this.page_ = value;
					}
				}
				else
				{
					this.rankMenuSelect_ = value;
				}
			}
			else
			{
				this.topMenuSelect_ = value;
			}
		}
		public override bool ProcessBackKey()
		{
			return true;
		}
		public override bool OnTouchEvent(TouchEvent e)
		{
			// Id 56 is the score button registered in _draw. Type 5 pushes SubForm(14) and returns
			// false; other events go to the base.
			if (e.component.id == 56 && e.type == 5)
			{
				SubForm subForm = new SubForm(14);
				this.Push(subForm);
				return false;
			}
			return base.OnTouchEvent(e);
		}
	}
}
