/*
 * Drives a stack of modal friend screens. One class covers every step, chosen by type_: entering
 * or changing a nickname, the paged friend list, searching by ID, applying, approving and refusing
 * requests, error reports, the help text, and the play and new-friend bonus animations. Each
 * frame, Update runs the branch for type_ and moves to the next step by pushing new FriendForm
 * instances, setting friend_ before the push. Draw renders the same type_ inside a centred
 * 240-pixel area. Server calls run on a JThread stored in th_. While th_ is non-null, input is
 * ignored, a connecting indicator is drawn and both soft labels use entry 0. The worker clears th_
 * in its finally block. Shared state lives in the MyFriend and GameFriendManager singletons, in
 * the apdat_ save arrays and in the static resFriend_ resource set.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.util;
using bririlin.unity.io;
using bririlin.unity.system;
using game;
using form;
using game.paint;
using java.lang;
using bririlin.unity.graph;
using System.Collections.Generic;
using dalviren.panel;
using bririlin.unity.form;
using data;
using surface;
using system.panel;
using system.friend.ui;
using system.friend;
using game.friend;
using bririlin.common.cfg;
using bririlin.unity.native;
namespace system.form
{
	
	
	/// <summary>
	/// One form class whose behaviour and layout depend on type_, which must be one of the TYPE_
	/// constants 0 to 15 because it indexes softLabels_. Screens link to one another through Push
	/// and Pop of new instances, never by changing type_ on a live form.
	/// </summary>
	public class FriendForm : MyFormBase
	{
		
		
		/// <summary>
		/// Selects the screen. Init, _update and _draw each branch on it, and it indexes
		/// softLabels_, so any value outside 0 to 15 throws during Init.
		/// </summary>
		public int type_;
		
		/// <summary>
		/// Frame counter for the animated screens (approval, play bonus, new-friend bonus). Update
		/// advances it once per call. Drawing and the input gates compare it with 24, 30 and
		/// PLAY_BONUS2_END_FRAME.
		/// </summary>
		private int frame_;
		
		/// <summary>
		/// Cursor position. For most screens it is 0 or 1. On the friend list it is 0 to
		/// FRIEND_LIST_MAX - 1 for a row, or FRIEND_LIST_MAX for the command bar at the bottom.
		/// </summary>
		private int select_;
		
		/// <summary>
		/// Secondary cursor. On the friend list it picks between the two bottom commands (0 or 1).
		/// On the search screen a non-zero value, set through the 65536000 touch type, means the ID
		/// box was tapped.
		/// </summary>
		private int select2_;
		
		/// <summary>
		/// Current page of the friend list. Its range is 0 to nPage - 1, where nPage =
		/// ceil(FRIEND_MAX / FRIEND_LIST_MAX).
		/// </summary>
		private int page_;
		
		/// <summary>
		/// Holds the value of GetPlayBonus at the moment a TYPE_PLAY_BONUS2 form is created from
		/// the first bonus screen.
		/// </summary>
		private int value1_;
		
		/// <summary>
		/// Animation clock for cars, owners and command cursors. It is advanced modulo
		/// Int32.MaxValue, so it returns to 0 before it could overflow.
		/// </summary>
		private int loopCounter_;
		
		/// <summary>
		/// Child form most recently pushed by a TYPE_APPROVE form, either TYPE_APPROVE2 or
		/// TYPE_REFUSE. When this form's Update runs again with next_ set, it knows the child has
		/// finished and chooses what to show next.
		/// </summary>
		private FriendForm next_;
		
		/// <summary>
		/// Text of the current screen: the nickname being edited, the ID typed for a search, or the
		/// smaller second line of an error report.
		/// </summary>
		private string text_;
		
		/// <summary>
		/// Copy of text_ with commas removed. The search worker sends this string, so the input
		/// stays intact on screen.
		/// </summary>
		private string text2_;
		
		/// <summary>
		/// Pre-laid-out multi-line text. It is built in MakeErrorMsgForm for error reports and in
		/// Init for the help screen, and those two screens draw it.
		/// </summary>
		private bririlin.unity.ui.TextLayout textLay_;
		
		private system.friend.MyFriend friendData_;
		
		/// <summary>
		/// Friend this screen acts on. The code that creates the form sets it before Push. Init
		/// reads its friendId_ to look up gameFriend_.
		/// </summary>
		public system.friend.ui.Friend friend_;
		
		/// <summary>
		/// Game-side profile matching friend_. It is null when the manager has no entry for that
		/// ID, and drawing then falls back to friend_.name_ and skips cars, ranks and points.
		/// </summary>
		private game.friend.GameFriend gameFriend_;
		
		/// <summary>
		/// Friends named in the play-bonus banner. Init builds this array for TYPE_PLAY_BONUS1.
		/// </summary>
		private game.friend.GameFriend[] gameFriends_;
		
		/// <summary>
		/// Shared GameFriendManager singleton. Init assigns it, and the worker threads and the
		/// static drawing code use it.
		/// </summary>
		private static game.friend.GameFriendManager gameFriendMan_;
		
		/// <summary>
		/// Background worker for server calls. Its being non-null is the busy flag checked by
		/// Update, _update and _draw. Every worker sets it back to null in finally, which unblocks
		/// input.
		/// </summary>
		private java.lang.JThread th_;
		
		/// <summary>
		/// Image and sprite set loaded from friend.dat. It is shared by all instances and by
		/// DrawRandomFriend, and it stays null if loading failed.
		/// </summary>
		internal static bririlin.unity.ui.ResourceManager resFriend_;
		
		/// <summary>
		/// Form ID passed to the base constructor. Draw uses it to recognise other friend forms on
		/// the stack.
		/// </summary>
		public static int FORMID_FRIEND = 901;
		
		public static int TYPE_INPUT_NAME = 0;
		
		public static int TYPE_RENAME = 1;
		
		public static int TYPE_FRIEND_LIST = 2;
		
		public static int TYPE_SEARCH = 3;
		
		public static int TYPE_APPLY = 4;
		
		public static int TYPE_APPLY_CONFIRM = 5;
		
		public static int TYPE_APPROVE = 6;
		
		public static int TYPE_APPROVE2 = 7;
		
		public static int TYPE_REFUSE = 8;
		
		public static int TYPE_REFUSE2 = 9;
		
		public static int TYPE_ERROR_MSG = 10;
		
		public static int TYPE_ABOUT_FRIEND = 11;
		
		public static int TYPE_PLAY_BONUS1 = 12;
		
		public static int TYPE_PLAY_BONUS2 = 13;
		
		public static int TYPE_NEW_FRIEND_BONUS1 = 14;
		
		public static int TYPE_NEW_FRIEND_BONUS2 = 15;
		
		/// <summary>
		/// Soft-label pair for each type_, as indices into main.AppData.softLabels_. Most rows are
		/// {0, 3}. Rows 7 and 12 to 15 (approval animation and the bonus screens) are new int[2],
		/// which means {0, 0}. Add a row here whenever a TYPE_ constant is added.
		/// </summary>
		private static int[][] softLabels_ = new int[][] { new int[] {
                    0,
                    3}, new int[] {
                    0,
                    3}, new int[] {
                    0,
                    3}, new int[] {
                    0,
                    3}, new int[] {
                    0,
                    3}, new int[] {
                    0,
                    3}, new int[] {
                    0,
                    3}, new int[2], new int[] {
                    0,
                    3}, new int[] {
                    0,
                    3}, new int[] {
                    0,
                    3}, new int[] {
                    0,
                    3}, new int[2], new int[2], new int[2], new int[2]};
		
		/// <summary>
		/// Frame from which the first bonus screens accept input and show their buttons.
		/// TYPE_APPROVE2 uses the same number written as a literal.
		/// </summary>
		private static int PLAY_BONUS_END_FRAME = 24;
		
		/// <summary>
		/// Frame from which the second bonus screens accept dismissal. Pressing select earlier
		/// jumps frame_ straight to this value.
		/// </summary>
		private static int PLAY_BONUS2_END_FRAME = 50;
		
		/// <summary>
		/// Number of rows shown per friend-list page. The command bar takes the cursor position
		/// equal to this value.
		/// </summary>
		private static int FRIEND_LIST_MAX = 5;
		
		/// <summary>
		/// Sprite indices into resFriend_.seb, used as res.seb[...] in the drawing code.
		/// </summary>
		internal static int RESFRIEND_SEB_TRIAL = 0;
		
		internal static int RESFRIEND_SEB_STUDENT = 1;
		
		internal static int RESFRIEND_SEB_OBJ01 = 2;
		
		internal static int RESFRIEND_SEB_EXCLAMATION_MARK00 = 3;
		
		internal static int RESFRIEND_SEB_EFFECT00 = 4;
		
		internal static int RESFRIEND_SEB_FOUNDATION = 5;
		
		internal static int RESFRIEND_SEB_JUMP_ASSIST00 = 6;
		
		internal static int RESFRIEND_SEB_JUMP_ASSIST01 = 7;
		
		internal static int RESFRIEND_SEB_TALK_ASSIST00D = 8;
		
		internal static int RESFRIEND_SEB_TALK_ASSIST00R = 9;
		
		internal static int RESFRIEND_SEB_TALK_ASSIST01D = 10;
		
		internal static int RESFRIEND_SEB_TALK_ASSIST01R = 11;
		
		internal static int RESFRIEND_SEB_CLAP_ASSIST00D = 12;
		
		internal static int RESFRIEND_SEB_CLAP_ASSIST00R = 13;
		
		internal static int RESFRIEND_SEB_CLAP_ASSIST01D = 14;
		
		internal static int RESFRIEND_SEB_CLAP_ASSIST01R = 15;
		
		internal static int RESFRIEND_SEB_TICKET = 16;
		
		internal static int RESFRIEND_SEB_NUM_TICKET = 17;
		
		internal static int RESFRIEND_SEB_GET = 18;
		
		/// <summary>
		/// Packed colours built once through Graphics.GetColorOfRGB for use with SetColor and
		/// TextLayout.
		/// </summary>
		public static int COLOR_WHITE = bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255);
		
		public static int COLOR_BLACK = bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0);
		
		public static int COLOR_RED = bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0);
		
		public static int COLOR_GREEN = bririlin.unity.ui.Graphics.GetColorOfRGB(0, 255, 0);
		
		public static int COLOR_BLUE = bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255);
		
		public static int COLOR_AQUA = bririlin.unity.ui.Graphics.GetColorOfRGB(0, 128, 255);
		
		/// <summary>
		/// Rectangle returned by DrawRandomFriend. The same static array is reused on every call,
		/// so a caller must copy the values before calling again.
		/// </summary>
		private static int[] drawRandomFriend_result = new int[4];
		
		/// <summary>
		/// Leaves type_ at its default 0, which is TYPE_INPUT_NAME. MakeErrorMsgForm uses this
		/// constructor and then sets type_ itself.
		/// </summary>
		public FriendForm() : 
				base(FORMID_FRIEND)
		{
		}
		
		/// <summary>
		/// Creates a form for one screen. Fields such as friend_ must be set before the form is
		/// pushed, because Init reads them.
		/// </summary>
		public FriendForm(int type) : 
				base(FORMID_FRIEND)
		{
			this.type_ = type;
			this.select_ = 0;
		}
		
		/// <summary>
		/// For example, a friend list form prints as "FriendForm:2".
		/// </summary>
		public override string ToString()
		{
			return "FriendForm:" + this.type_;
		}
		
		/// <summary>
		/// Builds a two-part error report. msg goes into a 140x44 layout that _draw places between
		/// two exclamation sprites, and msg_sub is drawn in grey below it. MakeErrorDialog reaches
		/// this method when its message contains an "&amp;" separator.
		/// </summary>
		public static FriendForm MakeErrorMsgForm(string msg, string msg_sub)
		{
			FriendForm ret = new FriendForm();
			ret.type_ = TYPE_ERROR_MSG;
			ret.textLay_ = new TextLayout();
			ret.textLay_.SetSize(140f, 44f);
			ret.textLay_.SetColor(COLOR_BLACK);
			ret.textLay_.SetAnchor(34);
			ret.textLay_.SetLineSpace(4);
			ret.textLay_.SetText(msg);
			ret.textLay_.Flush();
			ret.text_ = msg_sub;
			return ret;
		}
		
		/// <summary>
		/// Loads friend.dat into resFriend_ only once. If reading or parsing throws, the field is
		/// set back to null, so the next call tries again.
		/// </summary>
		internal static void LoadResource()
		{
			if (resFriend_ != null)
				{
					return;
				}
			try
			{
				resFriend_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
				resFriend_.Load(bririlin.unity.io.Storage.Read(3, false, "friend.dat"), 3);
			}
			catch (System.Exception)
			{
				resFriend_ = null;
			}
		}
		
		/// <summary>
		/// Prepares the screen for type_: picks up the singletons, resolves gameFriend_ from
		/// friend_, loads resources and fills per-type state. The friend-list case also starts a
		/// refresh worker. Soft labels are first set to entry 0 and then set by whether a worker is
		/// running.
		/// </summary>
		public override bool Init()
		{
			base.Init();
			friendData_ = system.friend.MyFriend.GetInstance();
			gameFriendMan_ = game.friend.GameFriendManager.GetInstance();
			if (friend_ != null)
			{
				// friendId_ is a string ID parsed as an int for the game-side lookup. A
				// non-numeric ID would throw here.
				gameFriend_ = gameFriendMan_.Get(int.Parse((string)friend_.friendId_));
			}
			this.SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
			LoadResource();
			// Reads the label pair from the row of softLabels_ for type_. These are applied at the
			// end of Init only if no worker was started.
			int leftLabel = softLabels_[this.type_][0];
			int rightLabel = softLabels_[this.type_][1];
			if (this.type_ == TYPE_INPUT_NAME)
			{
				this.text_ = string.Empty;
			}
			else
			{
				if (this.type_ == TYPE_RENAME)
				{
					// Rename starts from the stored nickname in friSave_.strs[0], so the input box
					// opens with the current name.
					this.text_ = bririlin.unity.util.SecureString.ToString(system.friend.MyFriend.GetInstance().friSave_.strs[0]);
				}
				else
				{
					if (this.type_ == TYPE_FRIEND_LIST)
					{
						// Refresh worker for the friend list. It saves first. It re-registers with
						// the server only when previousUpdateMinute_ differs from
						// friSave_.ints[1], and then remembers that value so the call is not
						// repeated. It then reloads the friend and application lists and the
						// game-side profiles. On failure it pushes an error dialog and pops the
						// list.
						this.th_ = new java.lang.JThread(delegate()
						    {
							try
							{
								bririlin.unity.system.BririlinBase kb = bririlin.unity.system.BririlinBase.GetInstance();
								kb.Save();
								if (friendData_.previousUpdateMinute_.Get() != friendData_.friSave_.ints[1].Get())
								{
									friendData_.CgiRegistFriend(null, friendData_.friSave_.ints[1].Get());
									friendData_.previousUpdateMinute_ = new bririlin.unity.util.SecureInt(friendData_.friSave_.ints[1]);
								}
								friendData_.RefreshFriendList();
								gameFriendMan_.RefreshFriend(false);
							}
							catch (System.Exception e1)
							{
								if (bririlin.common.cfg.Config.PRINT)
								{
									bririlin.unity.util.Log.Info(e1);
								}
								this.Push(this.MakeErrorDialog());
								this.Pop();
							}
							finally
							{
								this.th_ = null;
							}
						    });
						this.th_.Start();
						// Uses BitUtil.Check and BitUtil.On with argument 1 on friSave_.ints[0] as
						// a once-only flag. The first time the list opens, the flag is set and the
						// help screen is pushed on top.
						if (!bririlin.unity.util.BitUtil.Check(friendData_.friSave_.ints[0].Get(), 1))
						{
							friendData_.friSave_.ints[0] = new bririlin.unity.util.SecureInt(bririlin.unity.util.BitUtil.On(friendData_.friSave_.ints[0].Get(), 1));
							this.Push(new FriendForm(TYPE_ABOUT_FRIEND));
						}
					}
					else
					{
						if (this.type_ == TYPE_SEARCH)
						{
							this.text_ = string.Empty;
						}
						else
						{
							if (this.type_ == TYPE_APPLY)
							{
							}
							else
							{
								if (this.type_ == TYPE_APPLY_CONFIRM)
								{
								}
								else
								{
									if (this.type_ == TYPE_APPROVE)
									{
									}
									else
									{
										if (this.type_ == TYPE_APPROVE2)
										{
										}
										else
										{
											if (this.type_ == TYPE_REFUSE)
											{
											}
											else
											{
												if (this.type_ == TYPE_REFUSE2)
												{
												}
												else
												{
													if (this.type_ == TYPE_ERROR_MSG)
													{
													}
													else
													{
														if (this.type_ == TYPE_ABOUT_FRIEND)
														{
															// The <0> placeholder in this text is replaced with
															// friendData_.FRIEND_MAX before the layout is built,
															// so the help text always shows the current limit.
															string str = BririlinText.LT("全国に散らばるユーザーを<br>フレンドとして最大<0>人まで<br>登録できます。<br>フレンドが増えるとボーナスが<br>入ります。IDを聞いて友達<br>に申請してみましょう。");
															this.textLay_ = new bririlin.unity.ui.TextLayout();
															this.textLay_.SetSize(204f, 128f);
															this.textLay_.SetColor(COLOR_BLACK);
															this.textLay_.SetAnchor(34);
															this.textLay_.SetLineSpace(4);
															this.textLay_.SetText(bririlin.unity.util.StringUtil.Replace(str, JString.ValueOf(friendData_.FRIEND_MAX)));
															this.textLay_.Flush();
														}
														else
														{
															if (this.type_ == TYPE_PLAY_BONUS1)
															{
																// Reads the friend IDs stored in
																// apdat_.save_.strs[1] and keeps only those the
																// GameFriendManager knows. Unknown IDs are dropped,
																// so gameFriends_ may be shorter than the stored
																// list or empty.
																int[] friend_game_ids = main.Util.GetIntArray(apdat_.save_.strs[1]);
																System.Collections.Generic.List<game.friend.GameFriend> list = new System.Collections.Generic.List<game.friend.GameFriend>();
																foreach (Int32 id in friend_game_ids)
																{
                                                                    GameFriend gameFriend = gameFriendMan_.Get(id);
                                                                    if (gameFriend != null)
                                                                    {
                                                                        list.Add(gameFriend);
                                                                    }
																}
																this.gameFriends_ = list.ToArray();
															}
															else
															{
																if (this.type_ == TYPE_PLAY_BONUS2)
																{
																}
																else
																{
																	if (this.type_ == TYPE_NEW_FRIEND_BONUS2)
																	{
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// A running worker forces label entry 0 on both sides. Update applies the same rule
			// again every frame.
			if (th_ != (java.lang.JThread)null)
			{
				this.SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
			}
			else
			{
				this.SetSoftLabel(main.AppData.softLabels_[leftLabel], main.AppData.softLabels_[rightLabel], null, null);
			}
			return true;
		}
		
		/// <summary>
		/// Runs the per-type logic and, in finally, resets the soft labels even if _update returned
		/// early or threw. Labels therefore switch back to the row for type_ as soon as a worker
		/// clears th_.
		/// </summary>
		public override bool Update()
		{
			try
			{
				return _update();
			}
			finally
			{
				if (th_ != (java.lang.JThread)null)
				{
					this.SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
				}
				else
				{
					this.SetSoftLabel(main.AppData.softLabels_[softLabels_[this.type_][0]], main.AppData.softLabels_[softLabels_[this.type_][1]], null, null);
				}
			}
		}
		
		/// <summary>
		/// Handles one frame of input for the current type_. The return value passes back the
		/// result of Push or Pop when the screen changes, and true otherwise. Nothing is handled
		/// while a worker runs.
		/// </summary>
		private bool _update()
		{
			base.Update();
			global::form.FormManager fmgr = global::form.FormManager.GetInstance();
			// Kept below Int32.MaxValue by the modulo, so (n + 1) % MaxValue wraps to 0 instead of
			// overflowing.
			this.loopCounter_ = (this.loopCounter_ + 1) % Int32.MaxValue;
			// Busy state: all input is ignored until the worker's finally clears th_.
			if (th_ != (java.lang.JThread)null)
			{
				return true;
			}
			if (this.type_ == TYPE_INPUT_NAME)
			{
				int nElement = 2;
				if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP))
				{
					// Wraps the two-item cursor: from 0, pressing up gives (0 - 1 + 2) % 2 = 1.
					this.select_ = (this.select_ - 1 + nElement) % nElement;
				}
				if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN))
				{
					this.select_ = (this.select_ + 1) % nElement;
				}
				if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
				{
					if (this.select_ == 0)
					{
						// Opens the text input panel seeded with text_. The callback keeps the old
						// text when the panel returns null or an empty string, and also when
						// StreamingData reports a banned word, in which case it shows a dialog
						// instead.
						system.panel.InputPanel panel = new system.panel.InputPanel(BririlinText.LT("ﾆｯｸﾈｰﾑ"), this.text_, 12, 2, null);
						panel.SetItemName(BririlinText.LT("ﾆｯｸﾈｰﾑ ").Trim());
						panel.Show(canvas_, delegate(string ret)
						{
							if ((ret != null) && (StringEx.Length(ret) > 0))
							{
								StreamingData sd = StreamingData.GetInstance();
								if (sd.CheckIfHaveBanWord(ret))
								{
									global::form.FormManager.GetInstance().Push(global::form.SubForm.MakeDialog("不可使用禁用词，请重试"));
									return;
								}
								this.text_ = ret;
							}
						});
						return true;
					}
					else
					{
						// OK is checked in this order: empty text, then whitespace only, then
						// characters rejected by FriendData.IsEffectiveRegistName. Each failure
						// shows its own dialog and nothing is sent.
						if (this.select_ == 1)
						{
							if (StringEx.Length(this.text_) == 0)
							{
								return this.Push(global::form.SubForm.MakeDialog(BririlinText.LT("ﾆｯｸﾈｰﾑを入力してください")));
							}
							if (StringEx.Length(this.text_.Trim()) == 0)
							{
								return this.Push(global::form.SubForm.MakeDialog(BririlinText.LT("空白以外で入力してください")));
							}
							if (!FriendData.IsEffectiveRegistName(this.text_))
							{
								return this.Push(global::form.SubForm.MakeDialog(BririlinText.LT("利用できない文字があります")));
							}
							// Registration worker. It registers the name together with
							// friSave_.ints[1], stores it locally and saves. It then looks through
							// the form stack for a form whose GetId is 0. Only if none exists does
							// it push the friend list before popping itself. On failure the form
							// stays open and an error dialog is pushed.
							this.th_ = new java.lang.JThread(delegate()
							    {
								try
								{
									friendData_.CgiRegistFriend(text_, friendData_.friSave_.ints[1].Get());
									friendData_.SetFriendName(text_);
									bririlin.unity.system.BririlinBase kb = bririlin.unity.system.BririlinBase.GetInstance();
									kb.Save();
									bool bounty = false;
									for (int i = 0; i < fmgr.GetFormsNum(); i++)
									{
										if (fmgr.GetForm(i).GetId() == 0)
										{
											bounty = true;
											break;
										}
									}
									if (!bounty)
									{
										this.Push(new FriendForm(TYPE_FRIEND_LIST));
									}
									this.Pop();
								}
								catch (System.Exception e1)
								{
									if (bririlin.common.cfg.Config.PRINT)
									{
										bririlin.unity.util.Log.Info(e1);
									}
									this.Push(this.MakeErrorDialog());
								}
								finally
								{
									this.th_ = null;
								}
							    });
							this.th_.Start();
							return true;
						}
					}
				}
				// IsPushSoftLabel(3) tests the label index placed on the right-hand side for this
				// type in softLabels_, and closes the form.
				if (apdat_.IsPushSoftLabel(3))
				{
					return this.Pop();
				}
			}
			else
			{
				// Rename follows the nickname flow. It differs in three ways: it opens with the
				// current name, it pops without any server call when the name is unchanged, and it
				// registers with -1 instead of the saved minute value.
				if (this.type_ == TYPE_RENAME)
				{
					int nElement = 2;
					if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP))
					{
						this.select_ = (this.select_ - 1 + nElement) % nElement;
					}
					if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN))
					{
						this.select_ = (this.select_ + 1) % nElement;
					}
					if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
					{
						if (this.select_ == 0)
						{
							system.panel.InputPanel panel = new system.panel.InputPanel(BririlinText.LT("ﾆｯｸﾈｰﾑ"), this.text_, 12, 2, null);
							panel.SetItemName(BririlinText.LT("ﾆｯｸﾈｰﾑ ").Trim());
							panel.Show(canvas_, delegate(string ret)
							{
								if ((ret != null) && (StringEx.Length(ret) > 0))
								{
									StreamingData sd = StreamingData.GetInstance();
									if (sd.CheckIfHaveBanWord(ret))
									{
										global::form.FormManager.GetInstance().Push(global::form.SubForm.MakeDialog("不可使用禁用词，请重试"));
										return;
									}
									this.text_ = ret;
								}
							});
							return true;
						}
						else
						{
							if (this.select_ == 1)
							{
								if (StringEx.Length(this.text_) == 0)
								{
									return this.Push(global::form.SubForm.MakeDialog(BririlinText.LT("ﾆｯｸﾈｰﾑを入力してください")));
								}
								if (StringEx.Length(this.text_.Trim()) == 0)
								{
									return this.Push(global::form.SubForm.MakeDialog(BririlinText.LT("空白以外で入力してください")));
								}
								if (!FriendData.IsEffectiveRegistName(this.text_))
								{
									return this.Push(global::form.SubForm.MakeDialog(BririlinText.LT("利用できない文字があります")));
								}
								if (this.text_.Equals(bririlin.unity.util.SecureString.ToString(this.friendData_.friSave_.strs[0])))
								{
									return this.Pop();
								}
								// Rename worker. It sends the new name, writes it to
								// friSave_.strs[0] as a SecureString, saves and closes. If the
								// server call throws, the stored name is left unchanged.
								this.th_ = new java.lang.JThread(delegate()
								    {
									try
									{
										friendData_.CgiRegistFriend(text_, -1);
										friendData_.friSave_.strs[0] = bririlin.unity.util.SecureString.ValueOf(text_);
										bririlin.unity.system.BririlinBase kb = bririlin.unity.system.BririlinBase.GetInstance();
										kb.Save();
										this.Pop();
									}
									catch (System.Exception e1)
									{
										if (bririlin.common.cfg.Config.PRINT)
										{
											bririlin.unity.util.Log.Info(e1);
										}
										this.Push(this.MakeErrorDialog());
									}
									finally
									{
										this.th_ = null;
									}
								    });
								this.th_.Start();
								return true;
							}
						}
					}
					if (apdat_.IsPushSoftLabel(3))
					{
						return this.Pop();
					}
				}
				else
				{
					// Friend list input. select_ 0 to 4 are rows on the current page and 5 is the
					// command bar, which gives six cursor positions in total. Rows that would
					// point past FRIEND_MAX are skipped.
					if (this.type_ == TYPE_FRIEND_LIST)
					{
						int nElement = FRIEND_LIST_MAX + 1;
						if (this.canvas_.CheckKeyPulse(Canvas.KEY_UP))
						{
							this.select_ = (this.select_ - 1 + nElement) % nElement;
							// Keeps the cursor off empty slots past FRIEND_MAX on the last page.
							// Example: FRIEND_MAX 12 on page 2, with the cursor moving up from the
							// command bar to row 4. Index 14 is at least 12, so the cursor snaps
							// to (12 - 1) % 5 = 1, the last real slot.
							if (this.select_ < FRIEND_LIST_MAX && this.page_ * FRIEND_LIST_MAX + this.select_ >= friendData_.FRIEND_MAX)
							{
								this.select_ = (friendData_.FRIEND_MAX - 1) % FRIEND_LIST_MAX;
							}
						}
						if (this.canvas_.CheckKeyPulse(Canvas.KEY_DOWN))
						{
							this.select_ = (this.select_ + 1 + nElement) % nElement;
							// Moving down past the last real slot jumps to the command bar
							// instead. With FRIEND_MAX 12 on page 2, moving down from row 1
							// reaches index 12 and lands on select_ 5.
							if (this.select_ < FRIEND_LIST_MAX && this.page_ * FRIEND_LIST_MAX + this.select_ >= friendData_.FRIEND_MAX)
							{
								this.select_ = FRIEND_LIST_MAX;
							}
						}
						if (this.select_ < FRIEND_LIST_MAX)
						{
							// Page count rounded up. FRIEND_MAX 12 gives (12 + 4) / 5 = 3 pages,
							// and left and right wrap between them.
							int nPage = (friendData_.FRIEND_MAX + FRIEND_LIST_MAX - 1) / FRIEND_LIST_MAX;
							if (this.canvas_.CheckKeyPulse(Canvas.KEY_LEFT))
							{
								this.page_ = (this.page_ - 1 + nPage) % nPage;
							}
							if (this.canvas_.CheckKeyPulse(Canvas.KEY_RIGHT))
							{
								this.page_ = (this.page_ + 1) % nPage;
							}
							// After a page change the cursor may point past FRIEND_MAX, so it is
							// clamped to the last slot just as for up.
							if (this.select_ < FRIEND_LIST_MAX && this.page_ * FRIEND_LIST_MAX + this.select_ >= friendData_.FRIEND_MAX)
							{
								this.select_ = (friendData_.FRIEND_MAX - 1) % FRIEND_LIST_MAX;
							}
						}
						else
						{
							int nElement2 = 2;
							if (this.canvas_.CheckKeyPulse(Canvas.KEY_LEFT))
							{
								this.select2_ = (this.select2_ - 1 + nElement2) % nElement2;
							}
							if (this.canvas_.CheckKeyPulse(Canvas.KEY_RIGHT))
							{
								this.select2_ = (this.select2_ + 1) % nElement2;
							}
						}
						if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
						{
							if (this.select_ < FRIEND_LIST_MAX)
							{
								// Maps the slot to content. When there are pending applications
								// and the list is not full, one slot is the application entry. It
								// is the last slot (FRIEND_MAX - 1) when everything fits on one
								// page, and otherwise slot 0, with friends shifted down by one.
								// Example: FRIEND_MAX 12, 3 friends, 2 applications gives slot 0
								// for the application, slots 1 to 3 for friends 0 to 2 and slots 4
								// to 11 for search. _draw repeats this mapping and the two must
								// stay in step.
								int index = this.page_ * FRIEND_LIST_MAX + this.select_;
								Friend friend = null;
								bool app = false;
								if (friendData_.applyList_.Size() > 0 && friendData_.friendList_.Size() < friendData_.FRIEND_MAX)
								{
									if (friendData_.FRIEND_MAX <= FRIEND_LIST_MAX)
									{
										if (index == (friendData_.FRIEND_MAX - 1))
										{
											app = true;
										}
										else
										{
											if (index < friendData_.friendList_.Size())
											{
												friend = (Friend)friendData_.friendList_.ElementAt(index);
											}
										}
									}
									else
									{
										if (index == 0)
										{
											app = true;
										}
										else
										{
											if ((index - 1) < friendData_.friendList_.Size())
											{
												friend = (Friend)friendData_.friendList_.ElementAt(index - 1);
											}
										}
									}
								}
								else
								{
									if (index < friendData_.friendList_.Size())
									{
										friend = (Friend)friendData_.friendList_.ElementAt(index);
									}
								}
								// A friend opens the refuse or delete screen, the application slot
								// opens approval of the first application, and any other slot
								// below FRIEND_MAX opens the search screen.
								if (friend != null)
								{
									FriendForm form = new FriendForm(TYPE_REFUSE);
									form.friend_ = friend;
									return this.Push(form);
								}
								else
								{
									if (app)
									{
										FriendForm form = new FriendForm(TYPE_APPROVE);
										form.friend_ = (Friend)friendData_.applyList_.FirstElement();
										return this.Push(form);
									}
									else
									{
										if (index < friendData_.FRIEND_MAX)
										{
											return this.Push(new FriendForm(TYPE_SEARCH));
										}
									}
								}
							}
							else
							{
								// On the command bar, select2_ 0 opens the help screen and 1
								// composes an introduction mail whose placeholder is filled with
								// this player's friend ID. If composing throws, an error dialog is
								// pushed.
								if (this.select2_ == 0)
								{
									return Push(new FriendForm(TYPE_ABOUT_FRIEND));
								}
								else
								{
									if (this.select2_ == 1)
									{
										try
										{
											FriendData.ActionSendMail(friendData_.INTRODUCTION_SUBJECT, bririlin.unity.util.StringUtil.Replace(friendData_.INTRODUCTION_TEXT, friendData_.GetFriendID()));
										}
										catch (System.Exception)
										{
											return Push(MakeErrorDialog());
										}
									}
								}
							}
						}
						else
						{
							if (apdat_.IsPushSoftLabel(3))
							{
								return this.Pop();
							}
							// Soft label 22 opens the rename screen from the friend list.
							if (apdat_.IsPushSoftLabel(22))
							{
								return this.Push(new FriendForm(TYPE_RENAME));
							}
						}
					}
					else
					{
						if (this.type_ == TYPE_SEARCH)
						{
							int nElement = 2;
							if (this.canvas_.CheckKeyPulse(Canvas.KEY_UP))
							{
								this.select_ = (this.select_ - 1 + nElement) % nElement;
							}
							if (this.canvas_.CheckKeyPulse(Canvas.KEY_DOWN))
							{
								this.select_ = (this.select_ + 1) % nElement;
							}
							if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
							{
								// A non-zero select2_ here comes from tapping the ID box, which
								// SetTouchValue routes through the 65536000 touch type. It is
								// reset to 0 and the ID is offered by mail instead of starting a
								// search.
								if (this.select2_ != 0)
								{
									this.select2_ = 0;
									try
									{
										string str = this.friendData_.GetFriendID();
										FriendData.ActionSendMail(friendData_.INTRODUCTION_SUBJECT, bririlin.unity.util.StringUtil.Replace(friendData_.INTRODUCTION_TEXT, str));
									}
									catch (System.Exception)
									{
										return Push(MakeErrorDialog());
									}
								}
								else
								{
									if (select_ == 0)
									{
										// ID input panel seeded with text_. Its callback has the
										// same empty-text and banned-word rules as the nickname
										// panel.
										system.panel.InputPanel panel = new system.panel.InputPanel(BririlinText.LT("フレンドのID"), this.text_, 9, 0, BririlinText.LT("フレンドのID ").Trim());
										panel.Show(canvas_, delegate(string ret)
										{
											if ((ret != null) && (StringEx.Length(ret) > 0))
											{
												StreamingData sd = StreamingData.GetInstance();
												if (sd.CheckIfHaveBanWord(ret))
												{
													global::form.FormManager.GetInstance().Push(global::form.SubForm.MakeDialog("不可使用禁用词，请重试"));
													return;
												}
												this.text_ = ret;
											}
										});
										return true;
									}
									else
									{
										if (this.select_ == 1)
										{
											// Commas are stripped before searching, so an ID typed
											// with the grouping shown on screen, such as
											// "1,234,567", is sent as "1234567".
											this.text2_ = this.text_;
											this.text2_ = bririlin.unity.util.StringUtil.Replace(this.text2_, ",", string.Empty);
											if (StringEx.Length(this.text2_) == 0)
											{
												return this.Push(global::form.SubForm.MakeDialog(BririlinText.LT("フレンドIDを入力してください")));
											}
											// Search worker. It finds the friend, loads the
											// game-side profile if the manager does not already
											// hold that ID, and pushes the apply screen. On
											// failure, Http.PopErrorText is matched by substring
											// to choose between a not-found message, an
											// already-requested message and the generic dialog.
											this.th_ = new java.lang.JThread(delegate()
											    {
												try
												{
													Friend friend = friendData_.CgiSearchFriend(text2_);
													if (!gameFriendMan_.Contains(int.Parse((string)friend.friendId_)))
													{
														gameFriendMan_.Refresh(new int[] {
                                                                    int.Parse((string)friend.friendId_)});
													}
													FriendForm form = new FriendForm(TYPE_APPLY);
													form.friend_ = friend;
													Push(form);
												}
												catch (System.Exception e1)
												{
													if (bririlin.common.cfg.Config.PRINT)
													{
														bririlin.unity.util.Log.Info(e1);
													}
													string errText = bririlin.unity.io.Http.PopErrorText();
													if (errText.Contains("Friend not found"))
													{
														Push(this.MakeErrorDialog("抱歉,您的好友未找到!", null));
													}
													else
													{
														if (errText.Contains("a friend request") || errText.Contains("alreadly sent"))
														{
															Push(this.MakeErrorDialog("您已经发送了一条好友请求!", null));
														}
														else
														{
															Push(this.MakeErrorDialog());
														}
													}
												}
												finally
												{
													this.th_ = null;
												}
											    });
											th_.Start();
											return true;
										}
									}
								}
							}
							if (apdat_.IsPushSoftLabel(3))
							{
								return this.Pop();
							}
						}
						else
						{
							if (this.type_ == TYPE_APPLY)
							{
								int nElement = 2;
								if (this.canvas_.CheckKeyPulse(Canvas.KEY_LEFT))
								{
									this.select_ = (this.select_ - 1 + nElement) % nElement;
								}
								if (this.canvas_.CheckKeyPulse(Canvas.KEY_RIGHT))
								{
									this.select_ = (this.select_ + 1) % nElement;
								}
								if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
								{
									if (select_ == 0)
									{
										// Apply worker. On success it pushes the confirmation
										// screen for the same friend and then calls Pop, so the
										// confirmation takes the place of this screen. Failures
										// push a dialog only when the error text matches one of
										// the two known substrings.
										this.th_ = new java.lang.JThread(delegate()
										    {
											try
											{
												friendData_.CgiApplyFriend(bririlin.unity.util.SecureString.ToString(friend_.friendId_));
												FriendForm form = new FriendForm(TYPE_APPLY_CONFIRM);
												form.friend_ = friend_;
												Push(form);
												Pop();
											}
											catch (System.Exception e1)
											{
												if (bririlin.common.cfg.Config.PRINT)
												{
													bririlin.unity.util.Log.Info(e1);
												}
												string errText = bririlin.unity.io.Http.PopErrorText();
												if (errText.Contains("Friend not found"))
												{
													Push(this.MakeErrorDialog("抱歉,您的好友未找到!", null));
												}
												else
												{
													if (errText.Contains("a friend request") || errText.Contains("alreadly sent"))
													{
														Push(this.MakeErrorDialog("您已经发送了一条好友请求!", null));
													}
												}
											}
											finally
											{
												this.th_ = null;
											}
										    });
										this.th_.Start();
										return true;
									}
									else
									{
										return this.Pop();
									}
								}
								if (apdat_.IsPushSoftLabel(3))
								{
									return this.Pop();
								}
							}
							else
							{
								if (this.type_ == TYPE_APPLY_CONFIRM)
								{
									int nElement = 2;
									if (this.canvas_.CheckKeyPulse(Canvas.KEY_LEFT))
									{
										this.select_ = (this.select_ - 1 + nElement) % nElement;
									}
									if (this.canvas_.CheckKeyPulse(Canvas.KEY_RIGHT))
									{
										this.select_ = (this.select_ + 1) % nElement;
									}
									if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
									{
										if (this.select_ == 0)
										{
											// Composing the follow-up mail leaves this screen
											// open, so the player can still close it afterwards.
											FriendData.ActionSendMail(friendData_.INTRODUCTION_APPLY_SUBJECT, friendData_.INTRODUCTION_APPLY_TEXT);
										}
										else
										{
											return this.Pop();
										}
									}
									if (apdat_.IsPushSoftLabel(3))
									{
										return this.Pop();
									}
								}
								else
								{
									if (this.type_ == TYPE_APPROVE)
									{
										// next_ is set only when this form pushed a child, so this
										// branch runs when control returns after that child. After
										// a refuse it shows the next pending application or
										// closes. After an approval it reloads the lists in a
										// worker first, then does the same. next_ is cleared so
										// the step runs once.
										if (this.next_ != null)
										{
											if (this.next_.type_ == TYPE_REFUSE)
											{
												if (friendData_.applyList_.Size() > 0)
												{
													this.friend_ = (Friend)friendData_.applyList_.FirstElement();
												}
												else
												{
													return this.Pop();
												}
											}
											else
											{
												this.th_ = new java.lang.JThread(delegate()
												    {
													try
													{
														friendData_.RefreshFriendList();
														gameFriendMan_.RefreshFriend(false);
														if (friendData_.applyList_.Size() > 0)
														{
															friend_ = (Friend)friendData_.applyList_.FirstElement();
														}
														else
														{
															Pop();
														}
													}
													catch (System.Exception e1)
													{
														if (bririlin.common.cfg.Config.PRINT)
														{
															bririlin.unity.util.Log.Info(e1);
														}
														string errText = bririlin.unity.io.Http.PopErrorText();
														if (errText.Contains("Friend not found"))
														{
															Push(this.MakeErrorDialog("抱歉,您的好友未找到!", null));
														}
														else
														{
															if (errText.Contains("a friend request") || errText.Contains("alreadly sent"))
															{
																Push(this.MakeErrorDialog("您已经发送了一条好友请求!", null));
															}
														}
													}
													finally
													{
														this.th_ = null;
													}
												    });
												th_.Start();
											}
											next_ = null;
											return true;
										}
										// Approval input: select_ 0 approves and 1 moves to the
										// refuse screen. Both record the pushed form in next_ so
										// the return path above can react.
										int nElement = 2;
										if (this.canvas_.CheckKeyPulse(Canvas.KEY_LEFT))
										{
											this.select_ = (this.select_ - 1 + nElement) % nElement;
										}
										if (this.canvas_.CheckKeyPulse(Canvas.KEY_RIGHT))
										{
											this.select_ = (this.select_ + 1) % nElement;
										}
										if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
										{
											if (this.select_ == 0)
											{
												// Approve worker. On success it stores the
												// TYPE_APPROVE2 screen in next_ and pushes it.
												// Failures fall back to an error form that also
												// carries the friend's name.
												this.th_ = new java.lang.JThread(delegate()
												    {
													try
													{
														friendData_.CgiApproveFriend(bririlin.unity.util.SecureString.ToString(friend_.friendId_));
														next_ = new FriendForm(TYPE_APPROVE2);
														next_.friend_ = friend_;
														Push(next_);
													}
													catch (System.Exception e1)
													{
														if (bririlin.common.cfg.Config.PRINT)
														{
															bririlin.unity.util.Log.Info(e1);
														}
														string errText = bririlin.unity.io.Http.PopErrorText();
														if (errText.Contains("Friend not found"))
														{
															Push(this.MakeErrorDialog("抱歉,您的好友未找到!", null));
														}
														else
														{
															if (errText.Contains("a friend request") || errText.Contains("alreadly sent"))
															{
																Push(this.MakeErrorDialog("您已经发送了一条好友请求!", null));
															}
															else
															{
																Push(MakeErrorDialog(bririlin.unity.io.Http.PopErrorText(), bririlin.unity.util.SecureString.ToString(friend_.name_)));
															}
														}
													}
													finally
													{
														this.th_ = null;
													}
												    });
												this.th_.Start();
												return true;
											}
											else
											{
												next_ = new FriendForm(TYPE_REFUSE);
												next_.friend_ = friend_;
												return Push(next_);
											}
										}
										if (apdat_.IsPushSoftLabel(3))
										{
											return this.Pop();
										}
									}
									else
									{
										if (this.type_ == TYPE_APPROVE2)
										{
											// The approval animation ignores input until frame_
											// reaches 24. Then select or soft label 3 closes it.
											frame_ = (frame_ + 1) % Int32.MaxValue;
											if (frame_ >= 24)
											{
												bool pop = false;
												if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
												{
													pop = true;
												}
												if (apdat_.IsPushSoftLabel(3))
												{
													pop = true;
												}
												if (pop)
												{
													return this.Pop();
												}
											}
										}
										else
										{
											if (this.type_ == TYPE_REFUSE)
											{
												int nElement = 2;
												if (this.canvas_.CheckKeyPulse(Canvas.KEY_LEFT))
												{
													this.select_ = (this.select_ - 1 + nElement) % nElement;
												}
												if (this.canvas_.CheckKeyPulse(Canvas.KEY_RIGHT))
												{
													this.select_ = (this.select_ + 1) % nElement;
												}
												if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
												{
													if (this.select_ == 0)
													{
														// A friend whose state_ is 3 goes through the extra
														// TYPE_REFUSE2 confirmation, and the button label
														// changes to match. Execution then falls through to
														// the Pop below, so the confirmation takes the place
														// of this screen.
														if (friend_.state_.Get() == 3)
														{
															FriendForm form = new FriendForm(TYPE_REFUSE2);
															form.friend_ = friend_;
															Push(form);
														}
														else
														{
															// Refuse worker. It refuses, reloads both the friend
															// lists and the game-side profiles, and closes. The
															// busy flag is cleared in finally whatever the
															// outcome.
															this.th_ = new java.lang.JThread(delegate()
															    {
																try
																{
																	friendData_.CgiRefuseFriend(bririlin.unity.util.SecureString.ToString(friend_.friendId_));
																	friendData_.RefreshFriendList();
																	gameFriendMan_.RefreshFriend(false);
																	Pop();
																}
																catch (System.Exception e1)
																{
																	if (bririlin.common.cfg.Config.PRINT)
																	{
																		bririlin.unity.util.Log.Info(e1);
																	}
																	string errText = bririlin.unity.io.Http.PopErrorText();
																	if (errText.Contains("Friend not found"))
																	{
																		Push(this.MakeErrorDialog("抱歉,您的好友未找到!", null));
																	}
																	else
																	{
																		if (errText.Contains("a friend request") || errText.Contains("alreadly sent"))
																		{
																			Push(this.MakeErrorDialog("您已经发送了一条好友请求!", null));
																		}
																	}
																}
																finally
																{
																	this.th_ = null;
																}
															    });
															th_.Start();
															return true;
														}
													}
													return this.Pop();
												}
												if (apdat_.IsPushSoftLabel(3))
												{
													return this.Pop();
												}
											}
											else
											{
												if (this.type_ == TYPE_REFUSE2)
												{
													int nElement = 2;
													if (this.canvas_.CheckKeyPulse(Canvas.KEY_LEFT))
													{
														this.select_ = (this.select_ - 1 + nElement) % nElement;
													}
													if (this.canvas_.CheckKeyPulse(Canvas.KEY_RIGHT))
													{
														this.select_ = (this.select_ + 1) % nElement;
													}
													if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
													{
														if (this.select_ == 0)
														{
															// Second-step refuse worker, the same sequence as
															// the first-step one, reached only after the extra
															// confirmation.
															this.th_ = new java.lang.JThread(delegate()
															    {
																try
																{
																	friendData_.CgiRefuseFriend(bririlin.unity.util.SecureString.ToString(friend_.friendId_));
																	friendData_.RefreshFriendList();
																	gameFriendMan_.RefreshFriend(false);
																	Pop();
																}
																catch (System.Exception e1)
																{
																	if (bririlin.common.cfg.Config.PRINT)
																	{
																		bririlin.unity.util.Log.Info(e1);
																	}
																	string errText = bririlin.unity.io.Http.PopErrorText();
																	if (errText.Contains("Friend not found"))
																	{
																		Push(this.MakeErrorDialog("抱歉,您的好友未找到!", null));
																	}
																	else
																	{
																		if (errText.Contains("a friend request") || errText.Contains("alreadly sent"))
																		{
																			Push(this.MakeErrorDialog("您已经发送了一条好友请求!", null));
																		}
																	}
																}
																finally
																{
																	this.th_ = null;
																}
															    });
															th_.Start();
															return true;
														}
														else
														{
															return this.Pop();
														}
													}
													if (apdat_.IsPushSoftLabel(3))
													{
														return this.Pop();
													}
												}
												else
												{
													if (this.type_ == TYPE_ERROR_MSG)
													{
														if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
														{
															return this.Pop();
														}
														if (apdat_.IsPushSoftLabel(3))
														{
															return this.Pop();
														}
													}
													else
													{
														if (this.type_ == TYPE_ABOUT_FRIEND)
														{
                                                            // Closing the help screen tests soft label 3 with an
                                                            // extra argument of 1048576.
                                                            if (apdat_.IsPushSoftLabel(3, 1048576))
															{
																return this.Pop();
															}
														}
														else
														{
															if (this.type_ == TYPE_PLAY_BONUS1)
															{
																// The first bonus screens count frames and call
																// DrawAllForms on the form manager every update.
																// Input waits until frame_ reaches
																// PLAY_BONUS_END_FRAME (24).
																frame_ = (frame_ + 1) % Int32.MaxValue;
																formMan_.DrawAllForms();
																if (frame_ >= PLAY_BONUS_END_FRAME)
																{
																	bool pop = false;
																	bool plus = false;
																	// Left, right and select are checked as
																	// alternatives, so only one of them acts in a given
																	// frame, with left taking priority.
																	if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
																	{
																		this.select_ = (this.select_ - 1 + 2) % 2;
																	}
																	else
																	{
																		if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
																		{
																			this.select_ = (this.select_ + 1 + 2) % 2;
																		}
																		else
																		{
																			if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
																			{
																				if (this.select_ == 0)
																				{
																					plus = true;
																				}
																				pop = true;
																			}
																		}
																	}
																	if (apdat_.IsPushSoftLabel(3))
																	{
																		pop = true;
																	}
																	if (pop)
																	{
																		// Accepting pushes the payout screen, records
																		// GetPlayBonus in value1_, zeroes friSave_.ints[3]
																		// and saves, ignoring any save failure. Declining
																		// only sets alreadyCheckPlayTimeBonus_. Both paths
																		// then close this screen.
																		if (plus)
																		{
																			FriendForm form = new FriendForm(TYPE_PLAY_BONUS2);
																			form.value1_ = friendData_.GetPlayBonus();
																			friendData_.friSave_.ints[3] = new bririlin.unity.util.SecureInt(0);
																			try
																			{
																				bririlin.unity.system.BririlinBase kb = bririlin.unity.system.BririlinBase.GetInstance();
																				kb.SaveAll();
																			}
																			catch (System.Exception)
																			{
																			}
																			Push(form);
																		}
																		else
																		{
																			this.friendData_.alreadyCheckPlayTimeBonus_ = true;
																		}
																		return this.Pop();
																	}
																}
															}
															else
															{
																if (this.type_ == TYPE_PLAY_BONUS2)
																{
																	frame_ = (frame_ + 1) % Int32.MaxValue;
																	formMan_.DrawAllForms();
																	// Once frame_ reaches 50, dismissing pays
																	// apdat_.save_.ints[104] through PlayBonus, then
																	// zeroes that amount and clears strs[1], the ID list
																	// Init reads for TYPE_PLAY_BONUS1. After that it
																	// saves everything. This save is not wrapped in try.
																	if (frame_ >= PLAY_BONUS2_END_FRAME)
																	{
																		bool pop = false;
																		if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
																		{
																			pop = true;
																		}
																		if (apdat_.IsPushSoftLabel(3))
																		{
																			pop = true;
																		}
																		if (pop)
																		{
																			system.friend.MyFriend fdata = system.friend.MyFriend.GetInstance();
																			fdata.PlayBonus(apdat_.save_.ints[104]);
																			apdat_.save_.ints[104] = 0;
																			apdat_.save_.strs[1] = string.Empty;
																			BririlinBase kb = BririlinBase.GetInstance();
																			kb.SaveAll();
																			return this.Pop();
																		}
																	}
																	else
																	{
																		// Pressing select before frame 50 skips the
																		// animation by jumping frame_ to the end frame.
																		if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
																		{
																			this.frame_ = PLAY_BONUS2_END_FRAME;
																		}
																	}
																}
																else
																{
																	if (this.type_ == TYPE_NEW_FRIEND_BONUS1)
																	{
																		frame_ = (frame_ + 1) % Int32.MaxValue;
																		formMan_.DrawAllForms();
																		if (frame_ >= PLAY_BONUS_END_FRAME)
																		{
																			bool pop = false;
																			bool plus = false;
																			if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
																			{
																				this.select_ = (this.select_ - 1 + 2) % 2;
																			}
																			else
																			{
																				if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
																				{
																					this.select_ = (this.select_ + 1 + 2) % 2;
																				}
																				else
																				{
																					if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
																					{
																						if (this.select_ == 0)
																						{
																							plus = true;
																						}
																						pop = true;
																					}
																				}
																			}
																			if (apdat_.IsPushSoftLabel(3))
																			{
																				pop = true;
																			}
																			if (pop)
																			{
																				// Accepting pushes a talk form and then one
																				// TYPE_NEW_FRIEND_BONUS2 screen for each entry in
																				// newFriendList_. Declining sets
																				// alreadyCheckNewFriendBonus_. UpdateFriendHistory
																				// runs in both cases.
																				if (plus)
																				{
																					this.Push(global::form.SubForm.MakeTalkForm(0, BririlinText.LT("おめでとうございます!<br>新しい<co=60,100,200>フレンド</co>が登録されボーナスが入りました!"), string.Empty));
																					for (int i = 0; i < friendData_.newFriendList_.Size(); i++)
																					{
																						FriendForm form = new FriendForm(TYPE_NEW_FRIEND_BONUS2);
																						form.friend_ = (Friend)friendData_.newFriendList_.ElementAt(i);
																						Push(form);
																					}
																				}
																				else
																				{
																					this.friendData_.alreadyCheckNewFriendBonus_ = true;
																				}
																				apdat_.UpdateFriendHistory();
																				return this.Pop();
																			}
																		}
																	}
																	else
																	{
																		if (this.type_ == TYPE_NEW_FRIEND_BONUS2)
																		{
																			frame_ = (frame_ + 1) % Int32.MaxValue;
																			formMan_.DrawAllForms();
																			if (frame_ >= PLAY_BONUS2_END_FRAME)
																			{
																				bool pop = false;
																				if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
																				{
																					pop = true;
																				}
																				if (apdat_.IsPushSoftLabel(3))
																				{
																					pop = true;
																				}
																				if (pop)
																				{
																					system.friend.MyFriend fdata = system.friend.MyFriend.GetInstance();
																					// apdat_.save_.ints[143] counts new-friend bonuses
																					// already paid, up to 40. With the count at 39, this
																					// friend pays PLAY_NEW_FRIEND_BONUS and raises it to
																					// 40. Later friends pay nothing but are still
																					// removed from newFriendList_.
																					if (apdat_.save_.ints[143] < 40)
																					{
																						fdata.PlayBonus(friendData_.PLAY_NEW_FRIEND_BONUS);
																						apdat_.save_.ints[143]++;
																					}
																					friendData_.newFriendList_.RemoveElement(friend_);
																					// Save failures are logged when Config.PRINT is set
																					// and otherwise ignored, and the screen still
																					// closes.
																					try
																					{
																						BririlinBase kb = BririlinBase.GetInstance();
																						kb.SaveAll();
																					}
																					catch (System.Exception e)
																					{
																						if (Config.PRINT)
																						{
																							Log.Info(e);
																						}
																					}
																					return this.Pop();
																				}
																			}
																			else
																			{
																				if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
																				{
																					this.frame_ = PLAY_BONUS2_END_FRAME;
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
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
		/// When this form is not on top and any form on the stack is a friend help screen, nothing
		/// is drawn, so the help window is not mixed with the screens beneath it. Otherwise drawing
		/// uses a 240x240 area centred in the game view.
		/// </summary>
		public override void Draw(bririlin.unity.ui.Graphics g)
		{
			base.Draw(g);
			if (!apdat_.IsTopForm(this))
			{
				for (int i = 0; i < formMan_.GetFormsNum(); i++)
				{
					bririlin.unity.form.FormBase form = formMan_.GetForm(i);
					if ((form.GetId() == FORMID_FRIEND) && (((FriendForm)form).type_ == TYPE_ABOUT_FRIEND))
					{
						return;
					}
				}
			}
			// A game width of 320 gives ox = (320 - 240) / 2 = 40. The finally block restores the
			// origin to (0, 0) even when _draw throws.
			int ox = (this.view_.GetGameWidth() - 240) / 2;
			int oy = (this.view_.GetGameHeight() - 240) / 2;
			g.SetOrigin(ox, oy);
			try
			{
				_draw(g);
			}
			catch (System.Exception e4)
			{
				if (bririlin.common.cfg.Config.PRINT)
				{
					bririlin.unity.util.Log.Info(e4);
				}
				if (bririlin.common.cfg.Config.PRINT)
				{
					bririlin.unity.util.Log.Info("type_" + this.type_);
				}
			}
			finally
			{
				g.SetOrigin(0, 0);
			}
		}
		
		/// <summary>
		/// Draws the current screen in the 240x240 coordinate space set up by Draw, with x and y
		/// centred near 120. Each branch also registers touch areas whose type codes GetTouchValue
		/// and SetTouchValue map back onto select_ or select2_.
		/// </summary>
		public void _draw(bririlin.unity.ui.Graphics g)
		{
			bool AUB = false;
			if (apdat_.save_ != null)
			{
				// AUB is true when apdat_.save_.ints[9] is non-zero. The four bonus screens then
				// draw a translucent black layer over the whole view first.
				AUB = (apdat_.save_.ints[9] != 0);
			}
			bririlin.unity.ui.ResourceManager res = resFriend_;
			// While a worker runs, only the connecting indicator is drawn.
			if (this.th_ != (java.lang.JThread)null)
			{
				ConnectForm.DrawConnect(g);
				return;
			}
			if (this.type_ == TYPE_INPUT_NAME)
			{
				int x = 12;
				int y = 60;
				int width = 216;
				int height = 128;
				FillRect2(g, x, y, width, height, bririlin.unity.ui.Graphics.GetColorOfRGB(149, 149, 171), bririlin.unity.ui.Graphics.GetColorOfRGB(204, 206, 241));
				DrawGradation(g, x + 2, y + 2, 0, 0, width - 4, height - 4, 1, 125, 255, 107, 220, 255);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(164, 168, 178));
				g.DrawString(BririlinText.LT("ゲームの前に"), 120, y + 10, 2);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(BririlinText.LT("あなたのﾆｯｸﾈｰﾑを入力してね"), 120, y + 28, 2);
				FillRect2(g, x + 24, y + 47, 171, 24, bririlin.unity.ui.Graphics.GetColorOfRGB(184, 184, 184), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				g.SetColor(166, 167, 179);
				string str = BririlinText.LT("ここをタッチ");
				if (this.text_ != null && StringEx.Length(this.text_) > 0)
				{
					str = this.text_;
				}
				g.DrawString(str, 120, y + 53, 2);
				// Touch type 131072 covers the text box and 131073 the OK button. Both mask to
				// 131072, so a touch sets select_, and the box and the button stand for cursor
				// positions 0 and 1.
				GameView.AddTouch(g, 3, x + 24, y + 47, 171, 24, 131072, TouchOption.Create().Margin(5, 5, 10, 10));
				if (this.select_ == 0)
				{
					FormUtil.DrawFingerL(g, x + 24 + 171, y + 47 + 12);
				}
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(BririlinText.LT("※あとで変更できます※"), 120, y + 77, 2);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(70, 70, 70));
				int[] command = DrawCommand(g, BririlinText.LT("OK"), 120, y + height - 25, 2, true, 20, this.select_ == 1);
				GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(40, 40, 10, 20));
				res.seb[RESFRIEND_SEB_OBJ01].DrawFrame(g, x + 142, y + 109, res.img);
			}
			else
			{
				if (this.type_ == TYPE_RENAME)
				{
					int x = 12;
					int y = 60;
					int width = 216;
					int height = 128;
					FillRect2(g, x, y, width, height, bririlin.unity.ui.Graphics.GetColorOfRGB(149, 149, 171), bririlin.unity.ui.Graphics.GetColorOfRGB(204, 206, 241));
					DrawGradation(g, x + 2, y + 2, 0, 0, width - 4, height - 4, 1, 125, 255, 107, 220, 255);
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(207, 245, 255));
					g.DrawString(BririlinText.LT("新しいﾆｯｸﾈｰﾑを入力してね"), 120, y + 28, 2);
					FillRect2(g, x + 24, y + 47, 171, 24, bririlin.unity.ui.Graphics.GetColorOfRGB(184, 184, 184), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
					g.SetColor(166, 167, 179);
					string str = BririlinText.LT("ここをタッチ");
					if (this.text_ != null && StringEx.Length(this.text_) > 0)
					{
						str = this.text_;
					}
					g.DrawString(str, 120, y + 53, 2);
					GameView.AddTouch(g, 3, x + 24, y + 47, 171, 24, 131072, TouchOption.Create().Margin(5, 5, 10, 10));
					if (this.select_ == 0)
					{
						FormUtil.DrawFingerL(g, x + 24 + 171, y + 47 + 12);
					}
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(207, 245, 255));
					g.DrawString(BririlinText.LT("※あとで変更できます※"), 120, y + 77, 2);
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(70, 70, 70));
					int[] command = DrawCommand(g, BririlinText.LT("OK"), 120, y + height - 25, 2, true, 20, this.select_ == 1);
					GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(40, 40, 10, 20));
					res.seb[RESFRIEND_SEB_OBJ01].DrawFrame(g, x + 142, y + 109, res.img);
				}
				else
				{
					if (this.type_ == TYPE_FRIEND_LIST)
					{
						int width = 230;
						int height = 247;
						// Same page count as in _update. When there is more than one page,
						// DrawWindow also receives page_ and nPage.
						int nPage = (friendData_.FRIEND_MAX + FRIEND_LIST_MAX - 1) / FRIEND_LIST_MAX;
						string teamName = apdat_.GetTeamName((string)friendData_.friSave_.strs[0]);
						int[] draw = null;
						if (nPage > 1)
						{
							draw = DrawWindow(g, width, height, teamName, 4, 44, 21, 4, this.page_, nPage, 0, 0);
						}
						else
						{
							draw = DrawWindow(g, width, height, teamName, 4, 44, 21, 4);
						}
						int y = global::form.MyFormBase.GetBoxHeaderY(draw[6]);
						int x = draw[6] + 6;
						x = draw[9] + 6;
						x = draw[0] + 6;
						int h = draw[6] - 1 - x;
						apdat_.DrawBox(g, draw[9], x, draw[7], x + h);
						g.PushFont(10);
						if (this.apdat_.owner_ != null)
						{
							// sysSave_.ints[21] packs three decimal fields: car = value % 100,
							// colour = the hundreds digit, grade = the thousands digit. For
							// example 3207 gives car 7, colour 2 and grade 3.
							int codeCar = apdat_.sysSave_.ints[21] % 100;
							int codeColor = (apdat_.sysSave_.ints[21] / 100) % 10;
							int codeGrade = (apdat_.sysSave_.ints[21] / 1000) % 10;
							apdat_.DrawCar(g, draw[7] - 17, x + h - 8, (new PaintCar(this.apdat_.carData_[codeCar], 4, codeColor, codeGrade, false, 0, 0, 0, 0)).SetLoop(loopCounter_), new PaintChara(apdat_.owner_, 55, -1, 0, -1), 0, -1);
						}
						int yy = x + 7;
						apdat_.resCom_.DrawSeb(g, draw[9] + 10, yy, 163);
						if (this.apdat_.save_ != null)
						{
							apdat_.DrawNumImage(g, 90, apdat_.save_.ints[53], (draw[9] + 10 + 9), (yy + 14 - 1), 0, 2);
						}
						g.SetColor(60, 100, 200);
						g.DrawString(LT("あなたのID"), (draw[9] + 45), yy);
						string id = friendData_.GetFriendID();
                        
						string strFormatId = string.Empty;
						try
						{
							// Builds the ID with a comma every three digits from the right.
							// "1234567" becomes "7", "67", "567", ",567", "4,567", "34,567",
							// "234,567", ",234,567" and finally "1,234,567". No comma is added
							// before the first digit because of the i != 0 test.
							for (int i = StringEx.Length(id) - 1; i >= 0; i--)
							{
								strFormatId = StringEx.SubstringJ(id, i, i + 1) + strFormatId;
								int count = StringEx.Length(id) - 1 - i;
								if ((i != 0) && (count % 3 == 2))
								{
									strFormatId = "," + strFormatId;
								}
							}
						}
						catch (System.Exception)
						{
							strFormatId = string.Empty;
						}
						g.SetColor(30, 30, 30);
						g.DrawString(strFormatId, draw[7] - 40, yy, 4);
						yy += 14;
						g.SetColor(60, 100, 200);
						g.DrawString(LT("プレイ評価"), (draw[9] + 45), yy);
						g.SetColor(30, 30, 30);
						g.DrawString(global::form.MyFormBase.Comma(apdat_.sysSave_.lngs[0]) + "pt", draw[7] - 40, yy, 4);
						g.PopFont();
						// From here x holds the vertical position of each 32-pixel row, starting
						// just below the header box.
						x = draw[6] + 3;
						int x2 = draw[9] + 10 + 10;
						int x3 = 120;
						int x4 = draw[7] - 10;
						g.PushFont(10);
						for (int i = 0; i < FRIEND_LIST_MAX; i++)
						{
							int index = this.page_ * FRIEND_LIST_MAX + i;
							if (index < friendData_.FRIEND_MAX)
							{
								system.friend.ui.Friend friend = null;
								bool app = false;
								// Same slot mapping as the select handling in _update, so the slot
								// that is highlighted and the slot that is opened agree.
								if (friendData_.applyList_.Size() > 0 && friendData_.friendList_.Size() < friendData_.FRIEND_MAX)
								{
									if (friendData_.FRIEND_MAX <= FRIEND_LIST_MAX)
									{
										if (index == (friendData_.FRIEND_MAX - 1))
										{
											app = true;
										}
										else
										{
											if (index < friendData_.friendList_.Size())
											{
												friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index);
											}
										}
									}
									else
									{
										if (index == 0)
										{
											app = true;
										}
										else
										{
											if ((index - 1) < friendData_.friendList_.Size())
											{
												friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index - 1);
											}
										}
									}
								}
								else
								{
									if (index < friendData_.friendList_.Size())
									{
										friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index);
									}
								}
								int yy1 = x + 3;
								int yy2 = x + 17;
								int yy3 = x + 10;
								int xx4 = x2 + 40;
								if (friend != null)
								{
									FillRect2(g, draw[9] + 3, x, draw[10] - 7, 32, bririlin.unity.ui.Graphics.GetColorOfRGB(31, 80, 75), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
									// The local friend_ here is the game-side profile, which hides
									// the field of the same name. When it is null, only the name
									// from the friend list is drawn.
									game.friend.GameFriend friend_ = gameFriendMan_.Get(int.Parse((string)friend.friendId_));
									apdat_.DrawAubPoint(g, (draw[9] + 10), x + 6, friend_, 0);
									if (friend_ != null)
									{
										apdat_.DrawCar(g, draw[7] - 50, x + 25, (new PaintCar(apdat_.carData_[friend_.carId_], 4, friend_.carColor_, friend_.carGrade_, false, 0, 0, 0, 0)), 0, -1);
										apdat_.DrawOwner(g, draw[7] - 50 + 15, x + 30, 27, apdat_.GetBodyFrame(27, loopCounter_), friend_.owner_);
									}
									int xxx = draw[9] + 92;
									g.SetColor(COLOR_BLACK);
									string name = BririlinText.LT("<0>", bririlin.unity.util.SecureString.ToString(apdat_.RemoveDoubleWappenPhotoGraph(friend_ != null ? friend_.GetName() : friend.name_.Get())));
									g.DrawString(name, xxx, yy1 + 1, 2);
									g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.84f, 0.84f));
									if (friend_ != null)
									{
										int length = xxx - 5;
										apdat_.resCom_.DrawSeb(g, length - 35, yy2 + 1 - 2, 135);
										apdat_.DrawNumImage(g, 136, friend_.leaguePoint_, (length + 0), (yy2 + 1), 0, 4);
									}
									int length2 = xxx + 5;
									apdat_.resCom_.DrawSeb(g, length2, (yy2 + 2), 163);
									if (friend_ != null)
									{
										apdat_.DrawNumImage(g, 90, friend_.rank_, length2 + 30, (yy2 + 2 - 1), 0, 4);
									}
									g.PopMatrix();
								}
								else
								{
									if (app)
									{
										FillRect2(g, draw[9] + 3, x, draw[10] - 7, 32, bririlin.unity.ui.Graphics.GetColorOfRGB(31, 80, 75), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
										friend = (system.friend.ui.Friend)friendData_.applyList_.FirstElement();
										game.friend.GameFriend friend_ = gameFriendMan_.Get(int.Parse((string)friend.friendId_));
										apdat_.DrawAubPoint(g, (draw[9] + 10), x + 6, friend_, 0);
										if (friend_ != null)
										{
											apdat_.DrawOwner(g, draw[9] + 45, x + 30, 27, apdat_.GetBodyFrame(27, loopCounter_), friend_.owner_);
										}
										g.SetColor(COLOR_BLACK);
										g.DrawString(LF("10,,+1"), BririlinText.LT("<0>", bririlin.unity.util.SecureString.ToString(apdat_.RemoveDoubleWappenPhotoGraph(friend_ != null ? friend_.GetName() : friend.name_.Get()))), xx4, yy1 + 1, 1);
										g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.84f, 0.84f));
										if (friend_ != null)
										{
											int xLeague = draw[7] - 54;
											apdat_.resCom_.DrawSeb(g, xLeague - 35, yy1 + 2 - 2, 135);
											apdat_.DrawNumImage(g, 136, friend_.leaguePoint_, xLeague, yy1 + 2, 0, 4);
										}
										apdat_.resCom_.DrawSeb(g, x4 - 38, (yy1 + 3), 163, 1);
										if (friend_ != null)
										{
											apdat_.DrawNumImage(g, 90, friend_.rank_, x4 + 0, yy1 + 3 - 1, 0, 4);
										}
										g.PopMatrix();
										g.DrawString(LF("10,,+1"), BririlinText.LT("から申請があります。"), xx4, yy2 + 1, 1);
										// The application row shows the first applicant and, when
										// more are waiting, the count of the others, for example 2
										// for three pending applications.
										if (friendData_.applyList_.Size() - 1 > 0)
										{
											g.DrawString(LF("10,,+1"), BririlinText.LT("他<0>件", friendData_.applyList_.Size() - 1), x4 + 0, yy2 + 1, 4);
										}
									}
									else
									{
										FillRect2(g, draw[9] + 3, x, draw[10] - 7, 32, bririlin.unity.ui.Graphics.GetColorOfRGB(31, 80, 75), bririlin.unity.ui.Graphics.GetColorOfRGB(89, 167, 153));
										g.SetColor(COLOR_WHITE);
										g.DrawString(LF("10,,+1"), BririlinText.LT("フレンドを探す"), x3, yy3, 2);
									}
								}
								if (this.Active() && i == select_)
								{
									apdat_.resCom_.seb[0].Draw(g, draw[9] + 3 + draw[10] - 7 + 5, (x + 14), apdat_.resCom_.img);
								}
								// Each row registers touch type 131072 | i. The mask in
								// SetTouchValue reduces all of them to 131072, so a row touch sets
								// select_.
								GameView.AddTouch(g, 3, draw[9] + 3, x, draw[10] - 7, 32, 131072 | i, TouchOption.Create().Margin(5, 5, 0, 0));
							}
							x += 32;
						}
						g.PopFont();
						int cmdLen = draw[9] + draw[10] / 3 - 16;
						int x5 = draw[9] + draw[10] * 2 / 3 + 16;
						g.SetColor(COLOR_BLACK);
						x = global::form.MyFormBase.GetBoxFooterY(draw[8]);
						// The two commands register 131072 | 5 and 131072 | 6. SetTouchValue turns
						// a value of 5 or 6 on the list into select_ 5 with select2_ 0 or 1.
						int[] command = DrawCommand(g, BririlinText.LT("ﾌﾚﾝﾄﾞ説明"), cmdLen, x, 2, this.select_ == FRIEND_LIST_MAX && this.select2_ == 0, 10, this.select_ == FRIEND_LIST_MAX && this.select2_ == 0);
						GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131072 | FRIEND_LIST_MAX, TouchOption.Create().Margin(20, 20, 10, 10));
						command = DrawCommand(g, BririlinText.LT("IDを教える"), x5, x, 2, this.select_ == FRIEND_LIST_MAX && this.select2_ == 1, 10, this.select_ == FRIEND_LIST_MAX && this.select2_ == 1);
						GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131072 | (FRIEND_LIST_MAX + 1), TouchOption.Create().Margin(20, 20, 10, 10));
					}
					else
					{
						if (this.type_ == TYPE_SEARCH)
						{
							int x = 12;
							int y = 60;
							int width = 216;
							int height = 128;
							FillRect2(g, x, y, width, height, bririlin.unity.ui.Graphics.GetColorOfRGB(149, 149, 171), bririlin.unity.ui.Graphics.GetColorOfRGB(204, 206, 241));
							DrawGradation(g, x + 2, y + 2, 0, 0, width - 4, height - 4, 1, 125, 255, 107, 220, 255);
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(207, 245, 255));
							g.DrawString(BririlinText.LT("あなたのIDはこちら(ﾀｯﾁしてね)"), 120, y + 10, 2);
							FillRect2(g, x + 24, y + 25, 171, 24, bririlin.unity.ui.Graphics.GetColorOfRGB(106, 106, 106), bririlin.unity.ui.Graphics.GetColorOfRGB(152, 152, 152));
							g.SetColor(COLOR_WHITE);
							string id = friendData_.GetFriendID();
							string strFormatId = string.Empty;
							try
							{
								for (int i = StringEx.Length(id) - 1; i >= 0; i--)
								{
									strFormatId = StringEx.SubstringJ(id, i, i + 1) + strFormatId;
									int count = StringEx.Length(id) - 1 - i;
									if ((i != 0) && (count % 3 == 2))
									{
										strFormatId = "," + strFormatId;
									}
								}
							}
							catch (System.Exception)
							{
								strFormatId = string.Empty;
							}
							g.DrawString(strFormatId, 120, y + 32, 2);
							// Touch type 65536001 masks to 65536000, which maps to select2_.
							// Tapping the ID box therefore sets select2_ and, on select, triggers
							// the mail path in _update.
							GameView.AddTouch(g, 3, x + 24, y + 25, 171, 24, 65536001, TouchOption.Create().Margin(40, 40, 10, 10));
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(207, 245, 255));
							g.DrawString(BririlinText.LT("検索はこちら"), 120, y + 56, 2);
							FillRect2(g, x + 24, y + 71, 171, 24, bririlin.unity.ui.Graphics.GetColorOfRGB(184, 184, 184), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
							g.SetColor(166, 167, 179);
							string str = BririlinText.LT("ここに入力");
							if (this.text_ != null && StringEx.Length(this.text_) > 0)
							{
								str = this.text_;
							}
							g.DrawString(str, 120, y + 77, 2);
							GameView.AddTouch(g, 3, x + 24, y + 71, 171, 24, 131072, TouchOption.Create().Margin(5, 5, 20, 5));
							// The finger cursor is drawn only when this search form is the top
							// form and the input box is selected.
							if ((formMan_.GetTopForm() == this) && this.select_ == 0)
							{
								FormUtil.DrawFingerL(g, x + 24 + 171, y + 71 + 12);
							}
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(70, 70, 70));
							int[] command = DrawCommand(g, BririlinText.LT("検索"), 120, y + height - 25, 2, true, 10, this.select_ == 1);
							GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(40, 40, 10, 20));
						}
						else
						{
							if (this.type_ == TYPE_APPLY)
							{
								int width = 222;
								int height = 118;
								int[] draw = DrawWindow(g, width, height, BririlinText.LT("確認"), 5, 6, 7, 4);
								int y = draw[6] + 13;
								int x = draw[9] + 13;
								x = draw[7] - 34;
								x = draw[9] + 65;
								y = draw[6] + 27;
								g.SetColor(COLOR_BLACK);
								g.DrawString(BririlinText.LT("<0>さん", bririlin.unity.util.SecureString.ToString(this.gameFriend_ != null ? this.gameFriend_.GetName() : this.friend_.name_.Get())), 120, y, 2);
								if (this.gameFriend_ != null)
								{
									apdat_.DrawAubPoint(g, draw[9] + 30, draw[6] + 14, this.gameFriend_, 2);
									y = draw[6] + 11;
									apdat_.resCom_.DrawSeb(g, x, y - 2, 135);
									apdat_.DrawNumImage(g, 136, this.gameFriend_.leaguePoint_, ((x + 18) + 0), (y + 1), 0, 0);
									x = x + 50;
									apdat_.resCom_.DrawSeb(g, x, (y + 2), 163);
									apdat_.DrawNumImage(g, 90, this.gameFriend_.rank_, ((x + 22) + 0), (y + 1), 0, 0);
									apdat_.DrawCar(g, draw[7] - 30, draw[6] + 34, (new PaintCar(apdat_.carData_[this.gameFriend_.carId_], 4, this.gameFriend_.carColor_, this.gameFriend_.carGrade_, false, 0, 0, 0, 0)).SetLoop(loopCounter_), new PaintChara(this.gameFriend_.owner_, 55, -1, 0, -1), 0, -1);
								}
								g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(181, 181, 186));
								y = draw[6] + 46;
								g.DrawString(BririlinText.LT("承認まで時間がかかります"), 120, y, 2);
								int cmdLen = draw[9] + draw[10] / 3 - 16;
								int cmdLen2 = draw[9] + draw[10] * 2 / 3 + 16;
								g.SetColor(COLOR_BLACK);
								y = draw[8] - 19;
								int[] command = DrawCommand(g, BririlinText.LT("申請する"), cmdLen, y, 2, this.select_ == 0, 10, this.select_ == 0);
								GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
								command = DrawCommand(g, BririlinText.LT("やめる"), cmdLen2, y, 2, this.select_ == 1, 10, this.select_ == 1);
								GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
							}
							else
							{
								if (this.type_ == TYPE_APPLY_CONFIRM)
								{
									int width = 232;
									int height = 118;
									int[] draw = DrawWindow(g, width, height, BririlinText.LT("報告"), 4, 6, 7, 4);
									g.SetColor(COLOR_BLACK);
									int cmdY = draw[6] + 11;
									string name = BririlinText.LT("<0>さん", bririlin.unity.util.SecureString.ToString(this.gameFriend_ != null ? this.gameFriend_.GetName() : this.friend_.name_.Get()));
									g.DrawString(LF(",,+16"), name, 120, cmdY, 2);
									cmdY = draw[6] + 27;
									g.DrawString(LF(",,-16"), BririlinText.LT("に申請しました。"), 120, cmdY, 2);
									g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(181, 181, 186));
									cmdY = draw[6] + 46;
									g.DrawString(BririlinText.LT("許可されるまでお待ちください"), 120, cmdY, 2);
									int cmdLen = draw[9] + draw[10] / 3 - 8;
									int cmdLen2 = draw[9] + draw[10] * 2 / 3 + 24;
									g.SetColor(COLOR_BLACK);
									cmdY = draw[8] - 19;
									int[] command = DrawCommand(g, BririlinText.LT("友達に知らせよう"), cmdLen, cmdY, 2, this.select_ == 0, 10, this.select_ == 0);
									GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
									command = DrawCommand(g, BririlinText.LT("閉じる"), cmdLen2, cmdY, 2, this.select_ == 1, 10, this.select_ == 1);
									GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
								}
								else
								{
									if (this.type_ == TYPE_APPROVE)
									{
										int width = 222;
										int height = 118;
										int[] draw = DrawWindow(g, width, height, BririlinText.LT("確認"), 5, 6, 7, 4);
										int y = draw[6] + 13;
										int x = draw[9] + 13;
										x = draw[7] - 34;
										x = draw[9] + 65;
										y = draw[6] + 27;
										g.SetColor(COLOR_BLACK);
										g.DrawString(BririlinText.LT("<0>さん", bririlin.unity.util.SecureString.ToString(this.gameFriend_ != null ? this.gameFriend_.GetName() : this.friend_.name_.Get())), 120, y, 2);
										if (this.gameFriend_ != null)
										{
											apdat_.DrawAubPoint(g, draw[9] + 30, draw[6] + 14, this.gameFriend_, 2);
											y = draw[6] + 11;
											apdat_.resCom_.DrawSeb(g, x, y - 2, 135);
											apdat_.DrawNumImage(g, 136, this.gameFriend_.leaguePoint_, ((x + 18) + 0), (y + 1), 0, 0);
											x = x + 50;
											apdat_.resCom_.DrawSeb(g, x, (y + 2), 163);
											apdat_.DrawNumImage(g, 90, this.gameFriend_.rank_, ((x + 22) + 0), (y + 1), 0, 0);
											apdat_.DrawCar(g, draw[7] - 30, draw[6] + 34, (new PaintCar(apdat_.carData_[this.gameFriend_.carId_], 4, this.gameFriend_.carColor_, this.gameFriend_.carGrade_, false, 0, 0, 0, 0)).SetLoop(loopCounter_), new PaintChara(this.gameFriend_.owner_, 55, -1, 0, -1), 0, -1);
										}
										g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(181, 181, 186));
										y = draw[6] + 46;
										g.DrawString(BririlinText.LT("反映まで時間がかかります"), 120, y, 2);
										int cmdLen = draw[9] + draw[10] / 3 - 16;
										int cmdLen2 = draw[9] + draw[10] * 2 / 3 + 16;
										g.SetColor(COLOR_BLACK);
										y = draw[8] - 19;
										int[] command = DrawCommand(g, BririlinText.LT("承認する"), cmdLen, y, 2, this.select_ == 0, 10, this.select_ == 0);
										GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
										command = DrawCommand(g, BririlinText.LT("拒否する"), cmdLen2, y, 2, this.select_ == 1, 10, this.select_ == 1);
										GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
									}
									else
									{
										if (this.type_ == TYPE_APPROVE2)
										{
											int width = 212;
											int height = 132;
											string title = BririlinText.LT("フレンドの承認");
											int[] draw = DrawWindow(g, width, height, title, 5, 6, 21, 4);
											res.seb[RESFRIEND_SEB_FOUNDATION].DrawFrame(g, draw[9] + 4, draw[6] + 6, res.img, 0, -1);
											int actOffset = 30;
											int x = draw[9] + 46;
											int y = draw[6] + 70;
											int gArm = 0;
											// gArm stays 0 until frame 30 and then follows frame_,
											// which starts the owner's animation.
											if (frame_ >= actOffset)
											{
												gArm = frame_;
											}
											if (this.apdat_.owner_ != null)
											{
												apdat_.DrawOwner(g, x, y, 28, apdat_.GetBodyFrame(28, gArm), apdat_.owner_);
											}
											x = draw[9] + 46;
											y = draw[6] + 15;
											// The effect sprite plays over frames 30 to 45,
											// advancing one cell every 4 frames ((frame_ - 30) / 4
											// gives cells 0 to 3). The sound plays once, on frame
											// 30.
											if ((frame_ >= actOffset) && frame_ < actOffset + 16)
											{
												gArm = (frame_ - actOffset) / 4;
												res.seb[RESFRIEND_SEB_EFFECT00].DrawFrame(g, x, y + 8, res.img, gArm, -1);
												if (frame_ == actOffset)
												{
													FormUtil.PlaySe();
												}
											}
											res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, draw[9] + 94, y - 2, res.img);
											g.SetColor(COLOR_AQUA);
											g.DrawString(BririlinText.LT("フレンド増加"), (draw[9] + 124), (draw[6] + 19), 1);
											y = draw[6] + 41;
											// The clip height grows by one pixel per frame and is
											// capped at the bottom of the 240-pixel area, so the
											// message is revealed from top to bottom.
											int y2 = frame_;
											if (y2 > 240 - y)
											{
												y2 = 240 - y;
											}
											g.SetClip(0, y, 240, y2);
											string str = BririlinText.LT("<co=0070FF><0>さん</co><br>を承認しました。");
											str = bririlin.unity.util.StringUtil.Replace(str, bririlin.unity.util.SecureString.ToString(this.gameFriend_ != null ? this.gameFriend_.GetName() : this.friend_.name_.Get()));
											TextLayout.Draw(g, str, draw[9] + 102, y, 100f, 30f, COLOR_BLACK, 4, Jp() ? 1 : 2);
											g.ClearClip();
											if (frame_ >= 24)
											{
												FormUtil.DrawPush(g, draw[1] - 8, draw[2] - 8);
											}
											g.SetColor(COLOR_BLACK);
											y = global::form.MyFormBase.GetBoxFooterY(draw[8]);
											g.DrawString(BririlinText.LT("ｹﾞｰﾑを進めるとﾎﾞｰﾅｽがあるかも"), 120, y, 2);
											GameView.AddTouch(2);
										}
										else
										{
											if (this.type_ == TYPE_REFUSE)
											{
												int width = 222;
												int height = 118;
												int[] draw = DrawWindow(g, width, height, BririlinText.LT("確認"), 5, 6, 7, 4);
												int y = draw[6] + 13;
												int x = draw[9] + 13;
												x = draw[7] - 34;
												x = draw[9] + 65;
												y = draw[6] + 27;
												g.SetColor(COLOR_BLACK);
												g.DrawString(BririlinText.LT("<0>さん", bririlin.unity.util.SecureString.ToString(this.gameFriend_ != null ? this.gameFriend_.GetName() : this.friend_.name_.Get())), 120, y, 2);
												if (this.gameFriend_ != null)
												{
													apdat_.DrawAubPoint(g, draw[9] + 30, draw[6] + 14, this.gameFriend_, 2);
													y = draw[6] + 11;
													apdat_.resCom_.DrawSeb(g, x, y - 2, 135);
													apdat_.DrawNumImage(g, 136, this.gameFriend_.leaguePoint_, ((x + 18) + 0), (y + 1), 0, 0);
													x = x + 50;
													apdat_.resCom_.DrawSeb(g, x, (y + 2), 163);
													apdat_.DrawNumImage(g, 90, this.gameFriend_.rank_, ((x + 22) + 0), (y + 1), 0, 0);
													apdat_.DrawCar(g, draw[7] - 30, draw[6] + 34, (new PaintCar(apdat_.carData_[this.gameFriend_.carId_], 4, this.gameFriend_.carColor_, this.gameFriend_.carGrade_, false, 0, 0, 0, 0)).SetLoop(loopCounter_), new PaintChara(this.gameFriend_.owner_, 55, -1, 0, -1), 0, -1);
												}
												g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(181, 181, 186));
												y = draw[6] + 46;
												g.DrawString(BririlinText.LT("※相手には通知されません※"), 120, y, 2);
												int cmdLen = draw[9] + draw[10] / 3 - 16;
												int cmdLen2 = draw[9] + draw[10] * 2 / 3 + 16;
												g.SetColor(COLOR_BLACK);
												y = draw[8] - 19;
												string str2 = BririlinText.LT("拒否する");
												// A friend with state_ 3 gets the alternative button
												// label. _update also routes such friends through
												// TYPE_REFUSE2.
												if (this.friend_.state_.Get() == 3)
												{
													str2 = BririlinText.LT("削除する");
												}
												int[] command = DrawCommand(g, str2, cmdLen, y, 2, this.select_ == 0, 10, this.select_ == 0);
												GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
												command = DrawCommand(g, BririlinText.LT("もどる"), cmdLen2, y, 2, this.select_ == 1, 10, this.select_ == 1);
												GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
											}
											else
											{
												if (this.type_ == TYPE_REFUSE2)
												{
													int width = 212;
													int height = 118;
													int[] draw = DrawWindow(g, width, height, BririlinText.LT("確認"), 5, 6, 7, 4);
													int y = draw[6] + 13;
													int x = draw[9] + 13;
													res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img);
													x = draw[7] - 34;
													res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img);
													g.SetColor(COLOR_BLACK);
													y = draw[6] + 11;
													string str = bririlin.unity.util.StringUtil.Replace(LT("<0>さん\nを削除しますか?"), bririlin.unity.util.SecureString.ToString(this.gameFriend_ != null ? this.gameFriend_.GetName() : this.friend_.name_.Get()));
													TextLayout.Draw(g, str, 30, y, 180f, 28f, bririlin.unity.ui.Graphics.GetColorOfRGB(55, 55, 55), 4, 34);
													g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(181, 181, 186));
													y = draw[6] + 46;
													g.DrawString(BririlinText.LT("※相手には通知されません※"), 120, y, 2);
													int cmdLen = draw[9] + draw[10] / 3 - 16;
													int cmdLen2 = draw[9] + draw[10] * 2 / 3 + 16;
													g.SetColor(COLOR_BLACK);
													y = draw[8] - 19;
													int[] command = DrawCommand(g, BririlinText.LT("削除する"), cmdLen, y, 2, this.select_ == 0, 10, this.select_ == 0);
													GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
													command = DrawCommand(g, BririlinText.LT("もどる"), cmdLen2, y, 2, this.select_ == 1, 10, this.select_ == 1);
													GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
												}
												else
												{
													if (this.type_ == TYPE_ERROR_MSG)
													{
														int width = 212;
														int height = 118;
														int[] draw = DrawWindow(g, width, height, BririlinText.LT("報告"), 5, 6, 7, 4);
														int y = draw[6] + 13;
														int x = draw[9] + 13;
														res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img);
														x = draw[7] - 34;
														res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img);
														g.SetColor(COLOR_BLACK);
														y = draw[6] + 8;
														x = draw[9] + 34;
														// Draws the pre-built layout from MakeErrorMsgForm,
														// then text_ as the grey second line.
														this.textLay_.Draw(g, x, y);
														g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(181, 181, 186));
														y = draw[6] + 61;
														g.DrawString(LF("10,,+1"), text_, 120, y, 2);
														FormUtil.DrawPush(g, draw[1] - 11, draw[2] - 11);
														GameView.AddTouch(2);
													}
													else
													{
														if (this.type_ == TYPE_ABOUT_FRIEND)
														{
															int width = 224;
															int height = 173;
															int[] draw = DrawWindow(g, width, height, BririlinText.LT("フレンドについて"), 10, 5, 25, 4);
															this.textLay_.Draw(g, draw[9], draw[6]);
															if (this.apdat_.owner_ != null)
															{
																apdat_.DrawOwner(g, draw[9] + 17, draw[8] - 5, 27, apdat_.GetBodyFrame(27, loopCounter_), apdat_.owner_);
															}
															// The talk sprite loops through its frames with
															// loopCounter_ modulo the sprite's frame count.
															res.seb[RESFRIEND_SEB_TALK_ASSIST00D].DrawFrame(g, draw[7] - 17, draw[8] - 5, res.img, (loopCounter_ % res.seb[RESFRIEND_SEB_TALK_ASSIST00D].GetMaxFrame()));
															int cmdLen = global::form.MyFormBase.GetBoxFooterY(draw[8]);
															this.DrawCommand(g, BririlinText.LT("閉じる"), 120, cmdLen, 2, true, 10, true);
															GameView.AddTouch(2, TouchOption.Create(2));
														}
														else
														{
															if (this.type_ == TYPE_PLAY_BONUS1)
															{
																if (AUB)
																{
																	g.SetRenderMode(1, 48, 207);
																	g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
																	int ox = g.GetOriginX();
																	int oy = g.GetOriginY();
																	g.SetOrigin(0, 0);
																	g.FillRect(0, 0, this.view_.GetGameWidth(), this.view_.GetGameHeight());
																	g.SetOrigin(ox, oy);
																	g.SetRenderMode(0, 255, 0);
																}
																int bakOx = g.GetOriginX();
																int bakOy = g.GetOriginY();
																// The horizontal origin is reset to 0 so the banner
																// spans the full view width, while the centred
																// vertical origin is kept. yCenter is half the
																// remaining height: with origin y 40 it is (240 -
																// 40) / 2 = 100.
																g.SetOrigin(0, bakOy);
																int xCenter = this.view_.GetGameWidth() / 2;
																int yCenter = (240 - g.GetOriginY()) / 2;
																int speed = 4;
																int effect1Start = 8;
																int effect1End = 8;
																int effect2End = 16;
																int originStart = 8;
																int originDistance = this.view_.GetGameWidth();
																int originEnd = 66;
																int x = 0;
																int y = 0;
																int width = 60;
																int height = 12;
																// Band growth per frame. With a view width of 240
																// the width grows by (240 - 60) / 4 = 45 per frame
																// and the height by (66 - 12) / 4 = 13, so both
																// reach their caps (240 and 66) by frame 6.
																width = frame_ * ((originDistance - 60) / speed);
																if (width > originDistance)
																{
																	width = originDistance;
																}
																height = frame_ * ((originEnd - 12) / speed);
																if (height > originEnd)
																{
																	height = originEnd;
																}
																x = 0;
																y = yCenter - height / 2;
																g.SetRenderMode(1, 192, 63);
                                                                DrawBonusObi(g, x, y, width, height, bririlin.unity.ui.Graphics.GetColorOfRGB(241, 178, 50), bririlin.unity.ui.Graphics.GetColorOfRGB(234, 215, 12), bririlin.unity.ui.Graphics.GetColorOfRGB(246, 222, 12));
																g.SetRenderMode(0, 255, 0);
																if (frame_ >= effect1Start)
																{
																	width = 153;
																	height = 19;
																	// The title strip eases in from off-screen left
																	// (-width) towards the horizontal centre, starting
																	// at frame 8. The main panel below follows from
																	// frame 16.
																	x = Graph.Easing(-width, (this.view_.GetGameWidth() - width) / 2, originStart, frame_ - effect1Start, 80);
																	y = yCenter - 39;
																	FillRect3(g, x, y, width, height, bririlin.unity.ui.Graphics.GetColorOfRGB(255, 210, 25), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 224, 72), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 250, 226));
																	g.SetColor(COLOR_BLACK);
																	string str = BririlinText.LT("ﾌﾚﾝﾄﾞﾎﾞｰﾅｽ", JString.ValueOf(friendData_.PLAY_BONUS_INTERVAL_MINUTE));
																	g.DrawString(LF("10,,+1"), str, (x + width / 2), (y + 3), 2);
																}
																if (frame_ >= effect2End)
																{
																	width = 204;
																	height = 54;
																	x = Graph.Easing(-width, (this.view_.GetGameWidth() - width) / 2, effect1End, frame_ - effect2End, 80);
																	y = yCenter - 16;
																	FillRect2(g, x, y, width, height, bririlin.unity.ui.Graphics.GetColorOfRGB(7, 56, 158), bririlin.unity.ui.Graphics.GetColorOfRGB(206, 217, 152));
																	DrawGradation(g, x + 2, y + 2, 0, 0, width - 4, height - 4, 114, 142, 176, 80, 86, 155);
																	// From frame 24 (16 + 8) the owner and the second
																	// sprite switch from a still pose to an animated
																	// one, the sprite changing frame every 12 frames.
																	int armBound = effect2End + effect1End;
																	g.SetClip(x + 2, y + 2, width - 4, height - 4);
																	if (frame_ < armBound)
																	{
																		apdat_.DrawOwner(g, x + 16, y + 57 + 2, 28, 0, apdat_.owner_);
																		apdat_.resGame_.DrawSeb(g, x + 190, y + 57 + 2, 111, 0);
																	}
																	else
																	{
																		int numArmFrame = res.seb[RESFRIEND_SEB_CLAP_ASSIST00R].GetMaxFrame();
																		apdat_.DrawOwner(g, x + 16, y + 57 + 3, 28, apdat_.GetBodyFrame(28, frame_ - armBound), apdat_.owner_);
																		apdat_.resGame_.DrawSeb(g, x + 190, y + 57 + 3, 111, ((frame_ - armBound) / 12) % 2);
																	}
																	g.ClearClip();
																	g.SetColor(COLOR_WHITE);
																	string userList = null;
																	// One friend is named directly. Otherwise the count
																	// is shown, through ClampMin, which turns an empty
																	// array into 1.
																	if (gameFriends_.Length == 1)
																	{
																		userList = BririlinText.LT("<co=254,233,1><0></co> がﾗﾝｸｱｯﾌﾟ!!", gameFriends_[0].name_);
																	}
																	else
																	{
																		userList = BririlinText.LT("ﾌﾚﾝﾄﾞ <co=254,233,1><0>人</co> がﾗﾝｸｱｯﾌﾟ!!", main.AppData.ClampMin(gameFriends_.Length, 1));
																	}
																	// Centres the icon strip and the text as one block:
																	// the total width is the text width plus 20 pixels
																	// per friend icon, and the text starts after the
																	// last icon.
																	int c3 = g.StringWidth(LF("10,,+1"), userList) + gameFriends_.Length * 20;
																	int left2 = x + width / 2 - c3 / 2;
																	for (int i = 0; i < gameFriends_.Length; i++)
																	{
																		apdat_.DrawOwner(g, left2 + 10, y + 5 + 12, 54, 3, gameFriends_[i].owner_);
																		left2 += 20;
																	}
																	g.SetColor(COLOR_WHITE);
																	g.DrawString(LF("10,,+1"), userList, left2, y + 5);
																	apdat_.DrawMedal(g, x + 57, y + 9 + 9, 0.5f);
																	// Shows apdat_.save_.ints[104], the same amount that
																	// dismissing TYPE_PLAY_BONUS2 pays out.
																	int plus = apdat_.save_.ints[104];
																	apdat_.DrawNumImage(g, 92, string.Empty, plus, ":", x + 80 + 7, y + 12 + 9, 0, 2);
																	res.seb[RESFRIEND_SEB_GET].DrawFrame(g, x + 98 + 5, y + 11 + 9 + 1, res.img);
																}
																if (frame_ >= PLAY_BONUS_END_FRAME)
																{
																	g.SetColor(COLOR_WHITE);
																	int[] command = DrawCommand(g, BririlinText.LT("受け取る"), x + 67, y + 37, 2, this.select_ == 0, 10, this.select_ == 0);
																	GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131072, TouchOption.Create().Margin(20, 10, 15, 15));
																	command = DrawCommand(g, BririlinText.LT("また次回"), x + 139, y + 37, 2, this.select_ == 1, 10, this.select_ == 1);
																	GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(10, 20, 15, 15));
																}
															}
															else
															{
																if (this.type_ == TYPE_PLAY_BONUS2)
																{
																	if (AUB)
																	{
																		g.SetRenderMode(1, 48, 207);
																		g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
																		int ox = g.GetOriginX();
																		int oy = g.GetOriginY();
																		g.SetOrigin(0, 0);
																		g.FillRect(0, 0, this.view_.GetGameWidth(), this.view_.GetGameHeight());
																		g.SetOrigin(ox, oy);
																		g.SetRenderMode(0, 255, 0);
																	}
																	int width = 214;
																	int height = 118;
																	string title = BririlinText.LT("報告");
																	int frame_height = 4;
																	int[] draw = DrawWindow(g, width, height, title, 6, 4, 7, frame_height);
																	res.seb[RESFRIEND_SEB_FOUNDATION].DrawFrame(g, draw[9] + 4, draw[6] + 6, res.img, 0, -1);
																	int actOffset = 30;
																	int x = draw[9] + 46;
																	int y = draw[6] + 70;
																	int armMotion = 0;
																	if (frame_ >= actOffset)
																	{
																		// From frame 30 the owner's animation starts at body
																		// frame 12 and advances one per frame.
																		armMotion = 12 + frame_ - actOffset;
																	}
																	apdat_.DrawOwner(g, x, y, 28, apdat_.GetBodyFrame(28, armMotion), apdat_.owner_);
																	x = draw[9] + 10;
																	y = draw[6] + 15;
																	apdat_.DrawMedal(g, x, y, 0.5f);
																	int plus = apdat_.save_.ints[104];
																	apdat_.DrawNumImage(g, 92, string.Empty, plus, ":", x + 25 + 4, y + 3, 0, 2);
																	res.seb[RESFRIEND_SEB_GET].DrawFrame(g, x + 43, y + 4, res.img);
																	if ((frame_ >= actOffset) && (frame_ < (actOffset + 16)))
																	{
																		armMotion = (frame_ - actOffset) / 4;
																		res.seb[RESFRIEND_SEB_EFFECT00].DrawFrame(g, x + 8, y + 8, res.img, armMotion);
																		if (frame_ == actOffset)
																		{
																			FormUtil.PlaySe();
																		}
																	}
																	res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, draw[9] + 94, draw[6] + 13, res.img);
																	g.SetColor(COLOR_AQUA);
																	g.DrawString(LF("10,,+1"), BririlinText.LT("ﾌﾚﾝﾄﾞﾎﾞｰﾅｽGET"), (draw[9] + 120), (draw[6] + 19), 1);
																	y = draw[6] + 41;
																	int y2 = frame_;
																	if (y2 > 240 - y)
																	{
																		y2 = 240 - y;
																	}
																	g.SetClip(0, y, 240, y2);
																	string str = BririlinText.LT("<co=0070FF>GPﾒﾀﾞﾙ<0>枚</co><br>入手できました。");
																	str = bririlin.unity.util.StringUtil.Replace(str, JString.ValueOf(apdat_.save_.ints[104]));
																	TextLayout.Draw(g, str, draw[9] + 88, y, 120f, 30f, COLOR_BLACK, 4, 2);
																	g.ClearClip();
																	if (frame_ >= PLAY_BONUS2_END_FRAME)
																	{
																		FormUtil.DrawPush(g, draw[1] - 17, draw[2] - 14);
																	}
																	GameView.AddTouch(2);
																}
																else
																{
																	if (this.type_ == TYPE_NEW_FRIEND_BONUS1)
																	{
																		if (AUB)
																		{
																			g.SetRenderMode(1, 48, 207);
																			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
																			int ox = g.GetOriginX();
																			int oy = g.GetOriginY();
																			g.SetOrigin(0, 0);
																			g.FillRect(0, 0, this.view_.GetGameWidth(), this.view_.GetGameHeight());
																			g.SetOrigin(ox, oy);
																			g.SetRenderMode(0, 255, 0);
																		}
																		int bakOx = g.GetOriginX();
																		int bakOy = g.GetOriginY();
																		g.SetOrigin(0, bakOy);
																		int xCenter = this.view_.GetGameWidth() / 2;
																		int yCenter = (240 - g.GetOriginY()) / 2;
																		int speed = 4;
																		int effect1Start = 8;
																		int effect1End = 8;
																		int effect2End = 16;
																		int originStart = 8;
																		int originDistance = this.view_.GetGameWidth();
																		int originEnd = 66;
																		int x = 0;
																		int y = 0;
																		int width = 60;
																		int height = 12;
																		width = frame_ * ((originDistance - 60) / speed);
																		if (width > originDistance)
																		{
																			width = originDistance;
																		}
																		height = frame_ * ((originEnd - 12) / speed);
																		if (height > originEnd)
																		{
																			height = originEnd;
																		}
																		x = 0;
																		y = yCenter - height / 2;
																		g.SetRenderMode(1, 192, 63);
                                                                        DrawBonusObi(g, x, y, width, height, bririlin.unity.ui.Graphics.GetColorOfRGB(241, 178, 50), bririlin.unity.ui.Graphics.GetColorOfRGB(234, 215, 12), bririlin.unity.ui.Graphics.GetColorOfRGB(246, 222, 12));
                                                                        g.SetRenderMode(0, 255, 0);
																		if (frame_ >= effect1Start)
																		{
																			width = 153;
																			height = 19;
																			x = Graph.Easing(-width, (this.view_.GetGameWidth() - width) / 2, originStart, frame_ - effect1Start, 80);
																			y = yCenter - 39;
																			FillRect3(g, x, y, width, height, bririlin.unity.ui.Graphics.GetColorOfRGB(255, 210, 25), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 224, 72), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 250, 226));
																			// Remaining new-friend bonuses after this batch,
																			// never below zero. With 38 already paid and 5 new
																			// friends, 40 - 38 - 5 = -3 is clamped to 0.
																			int n = main.AppData.ClampMin(40 - apdat_.save_.ints[143] - friendData_.newFriendList_.Size(), 0);
																			g.SetColor(COLOR_BLACK);
																			g.DrawString(BririlinText.LT("", n), (x + width / 2), (y + 3), 2);
																		}
																		if (frame_ >= effect2End)
																		{
																			width = 204;
																			height = 54;
																			x = Graph.Easing(-width, (this.view_.GetGameWidth() - width) / 2, effect1End, frame_ - effect2End, 80);
																			y = yCenter - 16;
																			FillRect2(g, x, y, width, height, bririlin.unity.ui.Graphics.GetColorOfRGB(7, 56, 158), bririlin.unity.ui.Graphics.GetColorOfRGB(206, 217, 152));
																			DrawGradation(g, x + 2, y + 2, 0, 0, width - 4, height - 4, 114, 142, 176, 80, 86, 155);
																			int armBound = effect2End + effect1End;
																			g.SetClip(x + 2, y + 2, width - 4, height - 4);
																			if (frame_ < armBound)
																			{
																				int numArmFrame = res.seb[RESFRIEND_SEB_TALK_ASSIST00R].GetMaxFrame();
																				apdat_.DrawOwner(g, x + 16, y + 57 + 2, 28, 0, apdat_.owner_);
																				apdat_.resGame_.DrawSeb(g, x + 190, y + 57 + 2, 111, 0);
																			}
																			else
																			{
																				int numArmFrame = res.seb[RESFRIEND_SEB_CLAP_ASSIST00R].GetMaxFrame();
																				apdat_.DrawOwner(g, x + 16, y + 57 + 3, 28, apdat_.GetBodyFrame(28, frame_ - armBound), apdat_.owner_);
																				apdat_.resGame_.DrawSeb(g, x + 190, y + 57 + 3, 111, ((frame_ - armBound) / 12) % 2);
																			}
																			g.ClearClip();
																			g.SetColor(COLOR_WHITE);
																			string str = BririlinText.LT("フレンドが<co=254,233,1><0>人</co>増えました!", JString.ValueOf(friendData_.newFriendList_.Size()));
																			TextLayout.Draw(g, str, (x + width / 2), (y + 5), COLOR_WHITE, 2);
																			apdat_.DrawMedal(g, x + 57, y + 9 + 9, 0.5f);
																			// Only as many friends as remain under the 40 cap
																			// pay out. With 38 already paid and 5 new friends,
																			// size is 2 and the amount shown is 2 ×
																			// PLAY_NEW_FRIEND_BONUS, which matches what
																			// TYPE_NEW_FRIEND_BONUS2 actually grants.
																			int size = main.AppData.ClampMax(friendData_.newFriendList_.Size(), 40 - apdat_.save_.ints[143]);
																			int plus = friendData_.PLAY_NEW_FRIEND_BONUS * size;
																			apdat_.DrawNumImage(g, 92, string.Empty, plus, ":", x + 80 + 7, y + 12 + 9, 0, 2);
																			res.seb[RESFRIEND_SEB_GET].DrawFrame(g, x + 98 + 5, y + 11 + 9 + 1, res.img);
																		}
																		if (frame_ >= PLAY_BONUS_END_FRAME)
																		{
																			g.SetColor(COLOR_WHITE);
																			int[] command = DrawCommand(g, BririlinText.LT("受け取る"), x + 67, y + 37, 2, this.select_ == 0, 10, this.select_ == 0);
																			GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131072, TouchOption.Create().Margin(20, 10, 15, 15));
																			command = DrawCommand(g, BririlinText.LT("また次回"), x + 139, y + 37, 2, this.select_ == 1, 10, this.select_ == 1);
																			GameView.AddTouch(g, 3, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(10, 20, 15, 15));
																		}
																	}
																	else
																	{
																		if (this.type_ == TYPE_NEW_FRIEND_BONUS2)
																		{
																			if (AUB)
																			{
																				g.SetRenderMode(1, 48, 207);
																				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
																				int ox = g.GetOriginX();
																				int oy = g.GetOriginY();
																				g.SetOrigin(0, 0);
																				g.FillRect(0, 0, this.view_.GetGameWidth(), this.view_.GetGameHeight());
																				g.SetOrigin(ox, oy);
																				g.SetRenderMode(0, 255, 0);
																			}
																			int width = 214;
																			int height = 118;
																			string title = BririlinText.LT("報告");
																			int frame_height = 4;
																			int[] draw = DrawWindow(g, width, height, title, 6, 4, 7, frame_height);
																			res.seb[RESFRIEND_SEB_FOUNDATION].DrawFrame(g, draw[9] + 4, draw[6] + 6, res.img, 0, -1);
																			int actOffset = 30;
																			int x = draw[9] + 46;
																			int y = draw[6] + 70;
																			int armMotion = 0;
																			if (frame_ >= actOffset)
																			{
																				armMotion = 12 + frame_ - actOffset;
																			}
																			if (this.apdat_.owner_ != null)
																			{
																				apdat_.DrawOwner(g, x, y, 28, apdat_.GetBodyFrame(28, armMotion), apdat_.owner_);
																			}
																			res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, draw[9] + 94, draw[6] + 13, res.img);
																			g.SetColor(COLOR_AQUA);
																			g.DrawString(LF("10,,+1"), BririlinText.LT("ﾌﾚﾝﾄﾞﾎﾞｰﾅｽGET"), (draw[9] + 120), (draw[6] + 19), 1);
																			y = draw[6] + 41;
																			int y2 = frame_;
																			if (y2 > 240 - y)
																			{
																				y2 = 240 - y;
																			}
																			g.SetClip(0, y, 240, y2);
																			x = draw[9] + 90;
																			string str = BririlinText.LT("<co=0,128,255><0></co>さんが<br>ﾌﾚﾝﾄﾞになりました!");
																			str = bririlin.unity.util.StringUtil.Replace(str, bririlin.unity.util.SecureString.ToString(this.gameFriend_ != null ? this.gameFriend_.GetName() : this.friend_.name_.Get()));
																			TextLayout.Draw(g, str, x, y, draw[7] - 2 - x, 28f, COLOR_BLACK, 4, Jp() ? 1 : 2);
																			g.ClearClip();
																			if (frame_ >= PLAY_BONUS2_END_FRAME)
																			{
																				FormUtil.DrawPush(g, draw[1] - 17, draw[2] - 14);
																			}
																			GameView.AddTouch(2);
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		public override bool Resume()
		{
			bool ret = base.Resume();
			return ret;
		}
		
		public override bool Finish()
		{
			base.Finish();
			return true;
		}
		
		/// <summary>
		/// The touch type is masked with 0xFFFF0000, so 131072, 131073 and 131072 | i all read
		/// select_, and 65536000 and 65536001 read select2_. Other types go to the base form.
		/// </summary>
		public override int GetTouchValue(int type, int index)
		{
			type = (int)(type & 0xFFFF0000);
			switch (type)
			{
				case 131072:
				{
					return this.select_;
				}
				
				case 65536000:
				{
					return this.select2_;
				}
				
				default:
				{
					return base.GetTouchValue(type, index);
				}
				
			}
		}
		
		/// <summary>
		/// Uses the same masking as GetTouchValue. On the friend list, a value at or above
		/// FRIEND_LIST_MAX is a command button: select_ is pinned to the command bar and select2_
		/// takes the offset, so 6 gives select_ 5 and select2_ 1.
		/// </summary>
		public override void SetTouchValue(int type, int value)
		{
			type = (int)(type & 0xFFFF0000);
			switch (type)
			{
				case 131072:
				{
					this.select_ = value;
					if (this.type_ == TYPE_FRIEND_LIST && value >= FRIEND_LIST_MAX)
					{
						this.select2_ = value - FRIEND_LIST_MAX;
						this.select_ = FRIEND_LIST_MAX;
					}
					break;
				}
				
				case 65536000:
				{
					this.select2_ = value;
					break;
				}
				
				default:
				{
					base.SetTouchValue(type, value);
					break;
				}
				
			}
		}
		
		/// <summary>
		/// Reports every touch event as handled.
		/// </summary>
		public override bool OnTouchEvent(bririlin.unity.surface.TouchEvent e)
		{
			TouchComponent c = e.component;
			return true;
		}
		
		/// <summary>
		/// Forwards to the shared command drawer with anchor 0 and margin 1. All overloads pass
		/// this form and loopCounter_ and return the int[] whose first four values the callers
		/// register as the touch rectangle.
		/// </summary>
		public int[] DrawCommand(bririlin.unity.ui.Graphics g, string str, int x, int y, bool active, bool cursor)
		{
			return DrawCommand(g, str, x, y, 0, active, 1, cursor);
		}
		
		public int[] DrawCommand(bririlin.unity.ui.Graphics g, string str, int x, int y, int anchor, bool active, bool cursor)
		{
			return DrawCommand(g, str, x, y, anchor, active, 1, cursor);
		}
		
		public int[] DrawCommand(bririlin.unity.ui.Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
		{
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
		}
		
		public int[] DrawCommand(bririlin.unity.ui.Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor)
		{
			return apdat_.DrawCommand(g, str, x, y, w, anchor, active, cursor, this, loopCounter_);
		}
		
		/// <summary>
		/// Takes indices into main.AppData.softLabels_ rather than label objects, which are looked
		/// up here.
		/// </summary>
		public void SetSoftLabel(int left, int right)
		{
			this.SetSoftLabel(main.AppData.softLabels_[left], main.AppData.softLabels_[right], null, null);
		}
		
		public static void DrawLine(bririlin.unity.ui.Graphics g, int x1, int y1, int x2, int y2, int color)
		{
			g.SetColor(color);
			g.DrawLine(x1, y1, x2, y2, 1);
		}

       
		/// <summary>
		/// Steps x by 3 and draws from (x, y1) to (x + 1, y2). When y1 equals y2 this gives a short
		/// dash every three pixels.
		/// </summary>
		public static void DrawDotLine(bririlin.unity.ui.Graphics g, int x1, int y1, int x2, int y2, int color)
		{
			g.SetColor(color);
			for (int x = x1; x < x2; x += 3)
			{
				g.DrawLine(x, y1, x + 1, y2, 1);
			}
		}
		
		public static void DrawRect(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int color)
		{
			g.SetColor(color);
			g.DrawRect(x, y, width, height);
		}
		
		/// <summary>
		/// Two nested outlines, the inner one inset by one pixel on each side.
		/// </summary>
		public static void DrawRect2(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 2, height - 2);
		}
		
		public static void DrawRect3(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 2, height - 2);
			g.SetColor(color3);
			g.DrawRect(x + 2, y + 2, width - 4, height - 4);
		}
		
		public static void FillRect(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int color)
		{
			g.SetColor(color);
			g.FillRect(x, y, width, height);
		}
		
		/// <summary>
		/// One outline in color1 around an interior filled with color2 and inset by one pixel.
		/// </summary>
		public static void FillRect2(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			FillRect(g, x + 1, y + 1, width - 2, height - 2, color2);
		}
		
		public static void FillRect3(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			FillRect(g, x + 2, y + 2, width - 4, height - 4, color3);
		}
		
		public static void FillRect4(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int color1, int color2, int color3, int color4)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			DrawRect(g, x + 2, y + 2, width - 5, height - 5, color3);
			FillRect(g, x + 3, y + 3, width - 6, height - 6, color4);
		}
		
		/// <summary>
		/// A color1 outline, right and bottom inner edges in color2, and a color3 fill inside.
		/// </summary>
		public static void FillRectShadow(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawLine(g, x + 1, (y + (height - 2)), (x + (width - 2)), (y + (height - 2)), color2);
			DrawLine(g, (x + (width - 2)), y + 1, (x + (width - 2)), (y + (height - 2)), color2);
			FillRect(g, x + 1, y + 1, width - 3, height - 3, color3);
		}
		
		/// <summary>
		/// A horizontal band: one-pixel lines of color1 at top and bottom around a color2 middle of
		/// height - 2 rows.
		/// </summary>
		public static void DrawObi(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			FillRect(g, x, y, width, 1, color1);
			FillRect(g, x, y + 1, width, height - 2, color2);
			FillRect(g, x, (y + height - 1), width, 1, color1);
		}


		/// <summary>
		/// Vertical gradient drawn in 4-pixel bands. The colour step per band is (end - start) / (h
		/// / 4 + 1). For h 124 with red going from 1 to 107, that is 106 / 32 = 3.3125 per band. sy
		/// starts the gradient sy / 4 bands in and shortens the first band to sy % 4 rows. Channels
		/// are clamped to 0 to 255. Zero or negative sizes draw nothing, and devices reported as
		/// weak get a flat fill in the start colour.
		/// </summary>
		public static void DrawGradation(bririlin.unity.ui.Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db)
		{
			if (w <= 0 || h <= 0)
			{
				return;
			}
			if (BririlinPlugin.IsWeakDrawDevice())
			{
				g.SetColor(sr, sg, sb);
				g.FillRect(dx, dy, w, h);
				return;
			}
			int x1 = dx;
			int y1 = dy;
			int x2 = dx + w;
			int y2 = dy + h;
			double adder_r = ((double)(dr - sr) / (h / 4 + 1));
			double adder_g = ((double)(dg - sg) / (h / 4 + 1));
			double adder_b = ((double)(db - sb) / (h / 4 + 1));
			double r = sr + (sy / 4) * adder_r;
			double colG = sg + (sy / 4) * adder_g;
			double b = sb + (sy / 4) * adder_b;
			while (y1 < y2)
			{
				r = (r > 255) ? 255 : r;
				r = (r < 0) ? 0 : r;
				colG = (colG > 255) ? 255 : colG;
				colG = (colG < 0) ? 0 : colG;
				b = (b > 255) ? 255 : b;
				b = (b < 0) ? 0 : b;
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB((int)r, (int)colG, (int)b));
				int addY = 0;
				if (y1 == dy && sy % 4 != 0)
				{
					addY = (sy % 4);
				}
				else
				{
					// The last band is cut to the rows left, so the fill never passes dy + h.
					if (y1 + 4 > y2)
					{
						addY = y2 - y1;
					}
					else
					{
						addY = 4;
					}
				}
				g.FillRect(x1, y1, w, addY);
				y1 += addY;
				r += adder_r;
				colG += adder_g;
				b += adder_b;
			}
		}
		
		/// <summary>
		/// Layered band scaled to height. At height 66 it draws 5 rows of color1, 1 row of color2,
		/// 54 rows of color3, 1 row of color2 and 5 rows of color1. Each layer is skipped when the
		/// height is too small for it, so heights of 5 or less draw nothing.
		/// </summary>
		public static void DrawBonusObi(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			if (height > 5)
			{
				FillRect(g, x, y, width, 5, color1);
			}
			if (height > 6)
			{
				FillRect(g, x, y + 5, width, 1, color2);
			}
			if (height > 12)
			{
				FillRect(g, x, y + 6, width, height - 12, color3);
			}
			if (height > 6)
			{
				FillRect(g, x, (y + height - 6), width, 1, color2);
			}
			if (height > 5)
			{
				FillRect(g, x, (y + height - 5), width, 5, color1);
			}
		}
		
		public void DrawNumImage(bririlin.unity.ui.Graphics g, int seb, long value, int x, int y)
		{
			this.DrawNumImage(g, seb, value, x, y, 0, 1);
		}
		
		public void DrawNumImage(bririlin.unity.ui.Graphics g, int seb, long value, int x, int y, int padding)
		{
			this.DrawNumImage(g, seb, value, x, y, padding, 1);
		}
		
		/// <summary>
		/// Draws a number from digit frames of resFriend_ sprite seb, with each cell as wide as
		/// frame 0. Anchor bit 2 centres the number on x and bit 4 right-aligns it. Bit 32 centres
		/// it vertically and bit 64 bottom-aligns it.
		/// </summary>
		public void DrawNumImage(bririlin.unity.ui.Graphics g, int seb, long value, int x, int y, int padding, int anchor)
		{
			bririlin.unity.ui.ResourceManager res = resFriend_;
			int[] size = res.seb[seb].GetSprite(0, 0);
			int w = size[4];
			int h = size[5];
			bool minus = (value < 0);
			if (value < 0)
			{
				value *= -1;
			}
			long unit = 1;
			long n2 = 1;
			long value2 = value;
			// Counts digits and the leading place value. 305 gives unit 3 and n2 100. 0 gives unit
			// 1, so a single 0 is drawn.
			while ((value2 / 10) > 0)
			{
				value2 /= 10;
				n2 *= 10;
				unit++;
			}
			long n = unit;
			if (minus)
			{
				n++;
			}
			// Total width: (digits + minus sign) × (w + padding) - padding. For -305 with w 8 and
			// padding 0 that is 4 × 8 = 32 pixels, so a centred anchor moves x left by 16.
			n = n * (w + padding) - padding;
			if ((anchor & 2) != 0)
			{
				x -= (int)(n / 2);
			}
			else
			{
				if ((anchor & 4) != 0)
				{
					x -= (int)n;
				}
			}
			if ((anchor & 32) != 0)
			{
				y -= h / 2;
			}
			else
			{
				if ((anchor & 64) != 0)
				{
					y -= h;
				}
			}
			if (minus)
			{
				// minus image
				if (45 < res.seb[seb].GetMaxFrame())
				{
					res.seb[seb].DrawFrame(g, x, y, res.img, 45);
				}
				else
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawString("-", x + 1, y + 1);
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString("-", x + 0, y + 0);
				}
				x += w + padding;
			}
			value2 = value;
			for (int i = 0; i < unit; i++)
			{
				// Takes the digits from the most significant down: 305 / 100 = 3, then 5 / 10 = 0,
				// then 5 / 1 = 5.
				res.seb[seb].DrawFrame(g, x, y, res.img, (int)(value2 / n2));
				value2 %= n2;
				n2 /= 10;
				x += w + padding;
			}
		}
		
		public bririlin.unity.form.FormBase MakeErrorDialog()
		{
			return this.MakeErrorDialog(null, null);
		}
		
		/// <summary>
		/// Builds an error screen. An empty or null msg uses the default message. Then
		/// &lt;friend_max&gt; is filled with FRIEND_MAX, args is inserted with the same
		/// two-argument Replace used for &lt;0&gt; placeholders elsewhere, and every "|" is
		/// removed. A message without "&amp;" becomes a plain dialog. Otherwise the parts before
		/// and after the first "&amp;" become the main and secondary lines of a TYPE_ERROR_MSG
		/// form, and any further parts are dropped. The default message contains "&amp;", so it
		/// always becomes the two-line form.
		/// </summary>
		public bririlin.unity.form.FormBase MakeErrorDialog(string msg, string args)
		{
			if (msg == null || StringEx.Length(msg) == 0)
			{
				msg = BririlinText.LT("通信できませんでした。|設定を確認し時間を|おいて挑戦して下さい。&ﾌﾚﾝﾄﾞは<friend_max>人まで登録できます");
			}
			msg = bririlin.unity.util.StringUtil.Replace(msg, "<friend_max>", JString.ValueOf(friendData_.FRIEND_MAX));
			if (args != null)
			{
				msg = bririlin.unity.util.StringUtil.Replace(msg, args);
			}
			msg = bririlin.unity.util.StringUtil.Replace(msg, "|", string.Empty);
			string[] lines = bririlin.unity.util.StringUtil.Split(msg, "&");
			if (lines.Length == 1)
			{
				return global::form.SubForm.MakeDialog(lines[0]);
			}
			return MakeErrorMsgForm(lines[0], lines[1]);
		}
		
		/// <summary>
		/// Draws a 150x53 card for a random friend, centred on center with its top at top. It
		/// returns null when friend.dat could not be loaded or no random friend exists. Otherwise
		/// it returns the card rectangle in the shared static array, which the next call
		/// overwrites.
		/// </summary>
		public static int[] DrawRandomFriend(bririlin.unity.ui.Graphics g, int center, int top)
		{
			LoadResource();
			FriendData fdata = system.friend.MyFriend.GetInstance();
			if (resFriend_ == null || (!fdata.ExistRandomFriend()))
			{
				return null;
			}
			Friend f = fdata.GetRandomFriend();
			int w = 150;
			int h = 53;
			int x = center + -w / 2;
			int y = top + 0;
			g.SetRenderMode(1, 200, 55);
			DrawGradation(g, x + 1, y + 1, 0, 0, w - 2, h - 2, 99, 84, 149, 159, 128, 186);
			g.SetRenderMode(0, 255, 0);
			g.SetColor(92, 50, 104);
			g.DrawRect(x, y, w - 2, h - 2);
			// friendId_ is parsed as an int for the game-side lookup. Without a profile, only the
			// name and the prompt are drawn, with no points, owner or rank.
			game.friend.GameFriend gf = game.friend.GameFriendManager.GetInstance().Get(int.Parse(f.friendId_.Get()));
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
			g.DrawString(BririlinText.LT("<0>さん", bririlin.unity.util.SecureString.ToString(gf != null ? gf.GetName() : f.name_.Get())), (center + 10), (y + 20), 2);
			if (gf != null)
			{
				bririlin.unity.ui.IApplication fw = bririlin.unity.ui.IApplication.GetCurrentApp();
				main.AppData gdat = main.AppData.GetInstance();
				gdat.DrawAubPoint(g, center - 70 - 1, y + 2, gf, 0);
				gdat.DrawOwner(g, center - 60, y + 50, 27, gdat.GetBodyFrame(27, fw.GetTotalFrames()), gf.owner_);
				int length = y + 6;
				int xScore = center + 10 - 40;
				gdat.resCom_.DrawSeb(g, xScore, length - 2, 135);
				gdat.DrawNumImage(g, 136, gf.leaguePoint_, ((xScore + 18) + 0), (length + 1), 0, 0);
				xScore = xScore + 50;
				gdat.resCom_.DrawSeb(g, xScore, (length + 2), 163);
				gdat.DrawNumImage(g, 90, gf.rank_, ((xScore + 22) + 0), (length + 1), 0, 0);
			}
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(85, 50, 16));
			g.DrawStringBold(BririlinText.LT("申請してみる"), (center + 10), (y + 37), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 246, 222), 2);
			resFriend_.seb[RESFRIEND_SEB_TRIAL].DrawFrame(g, (x + 42), (y - 11), resFriend_.img);
			drawRandomFriend_result[0] = x;
			drawRandomFriend_result[1] = y;
			drawRandomFriend_result[2] = w;
			drawRandomFriend_result[3] = h;
			return drawRandomFriend_result;
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
