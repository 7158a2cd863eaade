/*
 * Shows a support form from which the player uploads local save data to a server or downloads a
 * save by inquiry code. The player picks a command on the main screen. A background JThread then
 * runs Run(), which splits the transfer into 51200-byte chunks queued in task_. Update() polls
 * each frame until Run() clears th_, then reads succeed_ and either writes received data into
 * storage or offers a retry. State lives in state_ and drives the soft labels, the drawing and the
 * thread's branch. Draw() renders the command list or a progress percentage computed from task_
 * and taskMax_.
 */
namespace form
{
	using java;
	using java.io;
	using java.lang;
	using java.net;
	using java.util;
	using bririlin;
	using bririlin.common;
	using bririlin.common.cfg;
	using bririlin.unity.form;
	using bririlin.unity.io;
	using bririlin.unity.surface;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using System;
using bririlin.unity.system;
using UnityEngine;

	/// <summary>
	/// Runs as both the form and the transfer thread's body; Run() and Update() share task_, recv_,
	/// succeed_ and th_ without locks, and Update() reads results only once th_ is null.
	/// </summary>
	public class SpForm : MyFormBase, JRunnable {
		// Members
		private int frame_ = 0;
		/// <summary>
		/// Holds the error description sent or shown on the error screen; it stays null when no
		/// exception was passed to the constructor.
		/// </summary>
		private int page_ = 0;
		/// <summary>
		/// Holds the inquiry code for a download. Empty means the default file, and Run() then
		/// skips the server-side delete.
		/// </summary>
		private string recvDataId_ = string.Empty;
		private string text_;
		/// <summary>
		/// Holds a timestamp taken in Init() and attached to every upload URL, so all chunks of one
		/// send share it.
		/// </summary>
		private string date_;
		/// <summary>
		/// Written by Run() before it clears th_, so Update() sees the final value once th_ is
		/// null.
		/// </summary>
		private bool succeed_;
		/// <summary>
		/// Set by Show() before the form is pushed; Init() uses it to offer only the error-report
		/// command.
		/// </summary>
		private bool bootFailed_;
		private const int STATE_MAIN = 0;
		private const int STATE_SEND = 1;
		private const int STATE_RECV = 2;
		private int state_ = 0;
		/// <summary>
		/// Each element is a string[] of the form id, label, size in bytes, then for save slots
		/// time, encoded level and amount; built by AddCommand().
		/// </summary>
		private Vector commands_;
		private int select_ = 0;
		/// <summary>
		/// Records which command a transfer belongs to, so MakeSendDataTask() and retries use it
		/// even if select_ changes later.
		/// </summary>
		private int send_ = 0;
		private JThread th_;
		/// <summary>
		/// Pending chunk jobs; entries are removed only after they succeed, so a retry resumes from
		/// the first chunk that failed.
		/// </summary>
		private Vector task_;
		private byte[] recv_;
		/// <summary>
		/// Total job count when the queue was built; the progress bar is (taskMax_ - remaining) *
		/// 100 / taskMax_.
		/// </summary>
		private int taskMax_ = 0;

		// Static members
		private static readonly int[][] softLabels_ = new int[][]{new int[]{0, 3}, new int[2], new int[2]};

		// Constructors
		public SpForm() : base(4) {
		}

		/// <summary>
		/// Builds a one- or two-line error text from the last HTTP error and the exception. For
		/// example, an error URL "a/b/c.x" becomes "c" before the error code is appended.
		/// </summary>
		public SpForm(Exception th) : base(4) {
			this.text_ = null;
			if (th != null) {
				this.text_ = string.Empty;
				if (Http.GetErrorUrl() != null) {
					string xs_url = Http.GetErrorUrl();
					int xi_pos = xs_url.LastIndexOf('/');
					if (xi_pos != -1) {
						// Keeps only the last path segment and then drops its extension.
						xs_url = xs_url.SubstringJ(xi_pos + 1);
					}
					xi_pos = xs_url.LastIndexOf('.');
					if (xi_pos != -1) {
						xs_url = xs_url.SubstringJ(0, xi_pos);
					}
					this.text_ = this.text_ + xs_url + "," + Http.GetErrorCode() + "\n";
				}
				// Trims the exception text so it starts at the class's short name, which drops any
				// prefix before it.
				string xs_ext = string.Concat(string.Empty, th);
				string xs_cl = th.GetType().Name;
				int xi_pos2 = xs_cl.LastIndexOf('.');
				if (xi_pos2 != -1) {
					xs_cl = xs_cl.SubstringJ(xi_pos2 + 1);
				}
				xi_pos2 = xs_ext.IndexOf(xs_cl);
				if (xi_pos2 != -1) {
					xs_ext = xs_ext.SubstringJ(xi_pos2);
				}
				// Appends the status of connection and UI exceptions so that their codes appear in
				// the report.
				if (th is bririlin.unity.io.ConnectionException) {
					xs_ext = xs_ext + "," + ((bririlin.unity.io.ConnectionException)th).GetStatus();
				}
				if (th is bririlin.unity.ui.UIException) {
					xs_ext = xs_ext + "," + ((bririlin.unity.ui.UIException)th).GetStatus();
				}
				this.text_ += xs_ext;
			}
		}

		// Methods
		public override string ToString() {
			return "SpForm:" + this.state_ + "";
		}

		/// <summary>
		/// Resets to the main state and fills the command list. The send-all entry becomes an error
		/// report when boot failed, the whole-pad entry appears only for APPLI_TYPE 0, and code
		/// entry is left out after a boot failure.
		/// </summary>
		public override bool Init() {
			base.Init();
			this.ChangeState(0);
			bool xbool_emali = Config.APPLI_TYPE == 0 || Config.APPLI_TYPE == 1;
			// Add commands
			this.commands_ = new Vector();
			this.AddCommand(-1, this.bootFailed_ ? MyFormBase.LT("エラー情報を送信") : MyFormBase.LT("全てのﾃﾞｰﾀを送信"));
			if (Config.APPLI_TYPE == 0) {
				this.AddCommand(-2, "まるごと送信");
			}
			if (!this.bootFailed_) {
				this.AddCommand(-4, MyFormBase.LT("お問合せコードを入力"));
			}
			// Initialize date
			JCalendar xcal_ = JCalendar.GetInstance();
			xcal_.SetTime(new JDate(JSystem.CurrentTimeMillis()));
			string xs_year = string.Empty + xcal_.Get(1);
			string xs_month = string.Empty + (xcal_.Get(2) + 1);
			if (xs_month.Length == 1) {
				xs_month = "0" + xs_month;
			}
			string xs_day = string.Empty + xcal_.Get(5);
			if (xs_day.Length == 1) {
				xs_day = "0" + xs_day;
			}
			string xs_hour = string.Empty + xcal_.Get(11);
			if (xs_hour.Length == 1) {
				xs_hour = "0" + xs_hour;
			}
			string xs_minute = string.Empty + xcal_.Get(12);
			if (xs_minute.Length == 1) {
				xs_minute = "0" + xs_minute;
			}
			string xs_second = string.Empty + xcal_.Get(13);
			if (xs_second.Length == 1) {
				xs_second = "0" + xs_second;
			}
			this.date_ = string.Empty + xs_year + "." + xs_month + "." + xs_day + "_" + xs_hour + "." + xs_minute + "." + xs_second + string.Empty;
			return true;
		}

		/// <summary>
		/// Adds one command entry. A non-negative id is a save slot: tens digit 1 means autosave
		/// and the units digit is the slot. Negative ids are -1 for all data, -2 for both scratch
		/// pads, and any other value has no size (-1).
		/// </summary>
		internal void AddCommand(int id, string str) {
			RecordStore xrs_ = null;
			int xi_ = 0;
			if (id >= 0) {
				bool xbool_autoSave = id / 10 == 1;
				int xi_no = id % 10;
				string xs_time = this.apdat_.sysSave_.strs[2];
				string xs_save = this.apdat_.sysSave_.strs[3];
				int xi_level = this.apdat_.sysSave_.ints[6];
				// A level of -1 means no stored save, so the entry keeps only id and label; _draw
				// greys it and Update ignores presses on it.
				if (xi_level == -1) {
					this.commands_.AddElement(new string[]{JString.ValueOf(id), str});
				} else {
					// Storage errors are swallowed, so the size shown is whatever was measured
					// before the failure (0 if none).
					try {
						xrs_ = RecordStore.OpenRecordStore(0);
						xi_ = xrs_.GetRecordSize(1);
					} catch (Exception x_e) {
					} finally {
						if (xrs_ != null) {
							try {
								xrs_.CloseRecordStore();
							} catch (Exception x_e) {
							}
						}
					}
					this.commands_.AddElement(new string[]{JString.ValueOf(id), str, JString.ValueOf(xi_), xs_time, JString.ValueOf(xi_level), xs_save});
				}
			} else {
				// Total size is scratch pad 0 for APPLI_TYPE 0; otherwise it is the sum of every
				// record in store 0.
				if (id == -1) {
					try {
						if (Config.APPLI_TYPE == 0) {
							xi_ = ScratchPad.GetSPSize(0);
						} else {
							xrs_ = RecordStore.OpenRecordStore(0);
							int xi_max = xrs_.GetNumRecords();
							for (int xi_no = 0; xi_no < xi_max; ++xi_no) {
								xi_ += xrs_.GetRecordSize(xi_no);
							}
						}
					} catch (Exception x_e) {
					} finally {
						if (xrs_ != null) {
							try {
								xrs_.CloseRecordStore();
							} catch (Exception x_e) {
							}
						}
					}
					this.commands_.AddElement(new string[]{JString.ValueOf(id), str, JString.ValueOf(xi_)});
				} else if (id == -2) {
					try {
						// If either size call throws, the size stays 0.
						xi_ = ScratchPad.GetSPSize(0) + ScratchPad.GetSPSize(1);
					} catch (Exception x_e) {
					}
					this.commands_.AddElement(new string[]{JString.ValueOf(id), str, JString.ValueOf(xi_)});
				} else {
					this.commands_.AddElement(new string[]{JString.ValueOf(id), str, JString.ValueOf(-1)});
				}
			}
		}

		/// <summary>
		/// Handles the dialog result from the previous frame first, then keys, then completion of
		/// the background thread. Result 0 means the first button (yes or retry).
		/// </summary>
		public override bool Update() {
			// Check user's choice
			if (this.dialog_ != null) {
				if (this.state_ == STATE_MAIN && this.dialog_.result_ == 0) {
					// A confirmed command starts a fresh transfer. Clearing task_ makes Run()
					// rebuild the chunk list rather than reuse an old one.
					string[] xs_ = (string[])this.commands_.ElementAt(this.select_);
					int xi_ = JInteger.ParseInt(xs_[0]);
					this.send_ = this.select_;
					this.task_ = null;
					this.taskMax_ = 0;
					if (xi_ == -4) {
						this.ChangeState(STATE_RECV);
					} else {
						this.ChangeState(STATE_SEND);
					}
					this.th_ = new JThread(this);
					this.th_.Start();
				} else if (this.state_ == STATE_SEND || this.state_ == STATE_RECV) {
					// Try again?
					if (this.dialog_.result_ == 0) {
						// A retry keeps task_, so Run() continues with the chunks still queued.
						this.th_ = new JThread(this);
						this.th_.Start();
					} else {
						// Declining a retry discards the remaining jobs and returns to the list.
						if (this.task_ != null) {
							this.task_.RemoveAllElements();
						}
						this.task_ = null;
						this.ChangeState(STATE_MAIN);
					}
				}
				this.dialog_ = null;
			}
			// Act state
			this.frame_ = (this.frame_ + 1) % Int32.MaxValue;
			if (this.state_ == STATE_MAIN) {
				// Check Key
				if (this.canvas_.CheckKeyRepeat(131072/* Key.KEY_NORTH */)) {
					// Adding Size() before the modulo keeps the index non-negative when moving up
					// from entry 0.
					this.select_ = (this.select_ - 1 + this.commands_.Size()) % this.commands_.Size();
				} else if (this.canvas_.CheckKeyRepeat(524288/* Key.KEY_SOUTH */)) {
					this.select_ = (this.select_ + 1) % this.commands_.Size();
				} else if (this.canvas_.CheckKeyPulse(1048576/* Key.KEY_PUSH */)) {
					string[] xs_ = (string[])this.commands_.ElementAt(this.select_);
					// Entries with only two fields are empty save slots and cannot be chosen.
					if (xs_.Length > 2) {
						string xs_text = string.Empty;
						int xi_id = JInteger.ParseInt(xs_[0]);
						if (xi_id == -3) {
							this.canvas_.ImeOnBlock(this.text_, 0, 1);
						} else if (xi_id == -4) {
							string recvDataId = null;
							// Clears the soft labels while a modal panel is open; the finally
							// block restores the labels for the current state.
							this.SetSoftLabel(string.Empty, string.Empty, null, null);
							this.canvas_.UpdateSoftLabel();
							try {
							    if (Config.DEBUG) {
							        bririlin.unity.ui.Dialog dialog = new bririlin.unity.ui.Dialog(3, "※デバッグ※");
							        dialog.SetText("'save.bin'をダウンロードしますか？");
							        int result = dialog.Show();
								    // In debug builds, answering yes (result 4) selects the
								    // default file by using an empty code.
								    if (result == 4) {
									    recvDataId = string.Empty;
								    }

								    if (recvDataId != null) {
									    this.send_ = this.select_;
									    this.task_ = null;
									    this.taskMax_ = 0;
									    this.recvDataId_ = recvDataId;
									    this.ChangeState(STATE_RECV);
									    this.th_ = new JThread(this);
									    this.th_.Start();
									    return true;
								    }
							    }
							    
								if (recvDataId == null) {
									system.panel.InputPanel panel = new system.panel.InputPanel(system.BririlinText.LT("サポート専用\nお問合せｺｰﾄﾞを入力して下さい"), this.recvDataId_, 12, 0, system.BririlinText.LT("お問合せｺｰﾄﾞ"));
									// The panel calls back later with the entered code, or null
									// when cancelled; the transfer starts from inside this
									// callback.
									panel.Show(this.canvas_, delegate(string input) {
										// An input of exactly "save" is replaced with "sava"
										// before it is checked and used.
										if (input == "save") {
											input = "sava";
										};
										if (input != null) {
											data.StreamingData streamingData = data.StreamingData.GetInstance ();
											// A code containing a banned word shows a message and
											// starts nothing.
											if (streamingData.CheckIfHaveBanWord (input)) {
												FormManager.GetInstance ().Push (SubForm.MakeDialog ("不可使用禁用词，请重试"));
												return;
											}

											this.send_ = this.select_;
											this.task_ = null;
											this.taskMax_ = 0;
											this.recvDataId_ = input;
											this.ChangeState (STATE_RECV);
											this.th_ = new JThread (this);
											this.th_.Start ();
										}
									});
									return true;
								}
							} finally {
							    SetSoftLabel(main.AppData.softLabels_[softLabels_[this.state_][0]], main.AppData.softLabels_[softLabels_[this.state_][1]], null, null);
							}
						} else {
							// After a boot failure the report is sent without a confirmation
							// dialog.
							if (this.bootFailed_) {
								this.send_ = this.select_;
								this.task_ = null;
								this.taskMax_ = 0;
								this.ChangeState(STATE_SEND);
								this.th_ = new JThread(this);
								this.th_.Start();
								return true;
							}
							if (xi_id == -1) {
								this.ShowDialog(MyFormBase.LT("全てのデータを送信します"), MyFormBase.LT("はい\tいいえ"));
							} else if (xi_id == -2) {
								this.ShowDialog("まるごと送信します", "はい\tいいえ");
							} else {
								// Turns the id into a 1-based slot number: for example id 12 is
								// autosave slot 3 and id 1 is save slot 2.
								int xi_no = xi_id % 10 + 1;
								if (xi_id / 10 == 1) {
									this.ShowDialog(MyFormBase.LT("中断データ<0> を送信します", JString.ValueOf(xi_no)), MyFormBase.LT("はい\tいいえ"));
								} else {
									this.ShowDialog(MyFormBase.LT("セーブデータ<0> を送信します", JString.ValueOf(xi_no)), MyFormBase.LT("はい\tいいえ"));
								}
							}
							return true;
						}
					}
				} else if (this.apdat_.IsPushSoftLabel(3/* Key.KEY_SOFT_2 */)) {
					return this.Pop();
				}
			} else if (this.state_ == STATE_SEND) {
                // Waits until Run() sets th_ to null, which happens after succeed_ has been set.
                if (this.th_ != null) return true;
				if (this.succeed_) {
					// Clears the stored error text that MakeSendDataTask sent as "err=", so a
					// later report does not repeat it.
					this.apdat_.sysSave_.strs[4] = string.Empty;
					try {
						this.apdat_.SaveSystem();
					} catch (Exception x_e) {
					}
					bririlin.unity.ui.Dialog xdialog_d = new bririlin.unity.ui.Dialog(0, MyFormBase.LT("完了"));
					xdialog_d.SetText(MyFormBase.LT("送信を完了しました。\nご協力ありがとうございます。\n今後もサクラゲームズを宜しくお願い致します。"));
					xdialog_d.Show();
					return this.Pop();
				} else {
					this.ShowDialog(MyFormBase.LT("エラーが発生しました\nリトライしますか？"), MyFormBase.LT("はい\tいいえ"));
				}
			} else if (this.state_ == STATE_RECV) {
				// finish ?                  
                if (this.th_ != null) return true;
				if (this.succeed_) {
					// output file
					try {
						// Data that begins with "save" and has at least 7 bytes is the container
						// built by MakeSendDataTask. It holds four magic bytes, a version byte, a
						// platform byte and the command id, followed by data blocks.
						if (7 <= recv_.Length && recv_[0] == 's' && recv_[1] == 'a' && recv_[2] == 'v' && recv_[3] == 'e') {
							ByteArrayInputStream xin_2 = new ByteArrayInputStream(recv_);
							xin_2.Skip(4);
							int xi_version2 = StreamUtil.ReadByte(xin_2);
							int xi_platform = StreamUtil.ReadByte(xin_2);
							int xi_autoSave = StreamUtil.ReadByte(xin_2);
							byte[] xa_byte;
							// A slot id writes its single block to record 1. It then reparses that
							// block to update the slot summary kept in sysSave_.
							if (xi_autoSave >= 0) {
								xa_byte = StreamUtil.Read(xin_2, true);
								RecordStore.WriteRecord(0, 1, xa_byte);
								try {
									Property xp_ = new Property(main.AppData.defSaveP_, main.AppData.defSaveI_, main.AppData.defSaveL_, main.AppData.defSaveS_, main.AppData.defSaveB_);
									xp_.Load(xa_byte);
									// Packs three fields into one number: for example 2, 5 and 3
									// give 2*10000 + 5*100 + 3 = 20503, which _draw decodes again.
									this.apdat_.sysSave_.ints[6] = (((xp_.ints[0] * 100) * 100) + (xp_.ints[1] * 100)) + xp_.ints[2];
									this.apdat_.sysSave_.strs[3] = JString.ValueOf(xp_.lngs[0]);
									this.apdat_.sysSave_.strs[2] = xp_.strs[0];								
									this.apdat_.SaveSystem();
								} catch (Exception x_e) {
								}
							}
							// For the all-data id, APPLI_TYPE 0 restores scratch pad 0. Other
							// types restore one block per existing record in order.
							if (xi_autoSave == -1) {
								if (Config.APPLI_TYPE == 0) {
									xa_byte = StreamUtil.Read(xin_2, true);
									ScratchPad.WriteByteArray(0, 0, xa_byte);
								} else {
									RecordStore xrs_ = null;
									try {
										xrs_ = RecordStore.OpenRecordStore(0);
										int xi_max = xrs_.GetNumRecords();
										for (int xi_n = 0; xi_n < xi_max; ++xi_n) {
											xa_byte = StreamUtil.Read(xin_2, true);
											xrs_.WriteRecord(xi_n, xa_byte);
											// Record 0 is written but not parsed as a save
											// summary.
											if (xi_n == 0) {
												continue;
											}
											try {
												Property xp_ = new Property(main.AppData.defSaveP_, main.AppData.defSaveI_, main.AppData.defSaveL_, main.AppData.defSaveS_, main.AppData.defSaveB_);
												xp_.Load(xa_byte);
												this.apdat_.sysSave_.ints[6] = (((xp_.ints[0] * 100) * 100) + (xp_.ints[1] * 100)) + xp_.ints[2];
												this.apdat_.sysSave_.strs[3] = JString.ValueOf(xp_.lngs[0]);
												this.apdat_.sysSave_.strs[2] = xp_.strs[0];
											} catch (Exception x_e) {
											}
										}
									} finally {
										if (xrs_ != null) {
											xrs_.CloseRecordStore();
										}
										xrs_ = null;
									}
									try {
										this.apdat_.SaveSystem();
									} catch (Exception x_e) {
									}
								}
							}
							// The whole-pad id carries two blocks, restored to scratch pads 0 and
							// 1 in that order.
							if (xi_autoSave == -2) {
								xa_byte = StreamUtil.Read(xin_2, true);
								ScratchPad.WriteByteArray(0, 0, xa_byte);
								xa_byte = StreamUtil.Read(xin_2, true);
								ScratchPad.WriteByteArray(1, 0, xa_byte);
							}
							xin_2.Close();
						} else {
							// An empty download counts as a missing file, not as an error, and
							// returns to the list without a retry.
							if (recv_.Length == 0) {
								bririlin.unity.ui.Dialog xdialog_d2 = new bririlin.unity.ui.Dialog(0, MyFormBase.LT("失敗"));
								xdialog_d2.SetText(MyFormBase.LT("ファイルが見つかりません。"));
								xdialog_d2.Show();
								this.ChangeState(STATE_MAIN);
								return true;
							}
							// Data without the container header is treated as a bare save and
							// written straight to record 1.
							RecordStore.WriteRecord(0, 1, this.recv_);
							try {
								Property xp_ = new Property(main.AppData.defSaveP_, main.AppData.defSaveI_, main.AppData.defSaveL_, main.AppData.defSaveS_, main.AppData.defSaveB_);
								xp_.Load(recv_);
								this.apdat_.sysSave_.ints[6] = (((xp_.ints[0] * 100) * 100) + (xp_.ints[1] * 100)) + xp_.ints[2];
								this.apdat_.sysSave_.strs[3] = JString.ValueOf(xp_.lngs[0]);
								this.apdat_.sysSave_.strs[2] = xp_.strs[0];
								this.apdat_.SaveSystem();
							} catch (Exception x_e) {
							}
						};
					} catch (Exception e) {
						// A failure while storing the data turns the result into an error and
						// offers a retry.
						this.succeed_ = false;
						this.ShowDialog(MyFormBase.LT("エラーが発生しました\nリトライしますか？"), MyFormBase.LT("はい\tいいえ"));
						return true;
					}
					bririlin.unity.ui.Dialog xdialog_d3 = new bririlin.unity.ui.Dialog(0, MyFormBase.LT("完了"));
					xdialog_d3.SetText(MyFormBase.LT("受信完了しました。"));
					xdialog_d3.Show();
					return this.Pop();
				} else {
					this.ShowDialog(MyFormBase.LT("エラーが発生しました\nリトライしますか？"), MyFormBase.LT("はい\tいいえ"));
				}
			}
			return true;
		}

		/// <summary>
		/// Centres a 240x240 drawing area in the game view; PopOrigin sits in finally so the origin
		/// is restored even if drawing throws.
		/// </summary>
		public override void Draw(bririlin.unity.ui.Graphics g) {
			int xi_x = 0;
			int xi_y = 0;
			xi_x += (this.view_.GetGameWidth() - 240) / 2;
			xi_y += (this.view_.GetGameHeight() - 240) / 2;
			g.PushOrigin((float)xi_x, (float)xi_y, false);
			try {
				_draw(g);
			} finally {
				g.PopOrigin();
			}
		}

		/// <summary>
		/// Draws only when this form is on top, so dialogs pushed over it are not drawn over.
		/// </summary>
		private void _draw (bririlin.unity.ui.Graphics g) {
			if (!this.apdat_.IsTopForm(this)) {
				return;
			}
			// Calculate window size
			int xi_height = 48;
			for (int xi_ = 0; xi_ < this.commands_.Size(); ++xi_) {
				string[] xs_ = (string[])this.commands_.ElementAt(xi_);
				int xi_id = JInteger.ParseInt(xs_[0]);
				if (xi_id >= 0) {
					xi_height += 35;
				} else {
					xi_height += 19;
				}
			}
			xi_height = main.AppData.ClampMin(xi_height, 83);
			// Draw window
			int[] xia_wl_ = null;
			try {
				xia_wl_ = this.DrawWindow(g, 220, xi_height, MyFormBase.LT("セーブデータの送信"), 6, 6, 21, 4);
			} catch (Exception x_e) {
				xia_wl_ = new int[12];
				xia_wl_[0] = 240 / 2 - xi_height / 2 + 15;
				xia_wl_[3] = 10;
				xia_wl_[1] = xia_wl_[3] + 240 - 20;
				xia_wl_[2] = xia_wl_[0] + xi_height - 15;
				xia_wl_[9] = xia_wl_[3] + 6;
				xia_wl_[7] = xia_wl_[1] - 6;
				xia_wl_[6] = xia_wl_[0] + 6;
				xia_wl_[8] = xia_wl_[2] - 21;
			}
			int xi_left = xia_wl_[9] + 10;
			int xi_y = 0;
			xi_y = xia_wl_[6] + 6;
			if (this.state_ == STATE_MAIN) {
				// Draw commands'
				for (int xi_ = 0; xi_ < this.commands_.Size(); ++xi_) {
					string[] xs_ = (string[])this.commands_.ElementAt(xi_);
					bool xbool_valid = xs_.Length > 2;
					int xi_id = JInteger.ParseInt(xs_[0]);
					string xs_str = xs_[1];
					int xi_commandLeft = xia_wl_[9] + 10;
					int xi_commandWidth = xia_wl_[7] - xia_wl_[9] - 20;
					int xi_commandHeight = 0;
					if (xi_id >= 0) {
						xi_commandHeight += 16;
					}
					if (this.select_ == xi_) {
						g.SetColor(200, 200, 255);
						g.FillRect(xi_commandLeft - 6, xi_y - 2, xi_commandWidth + 12, xi_commandHeight + 16);
					}
					// The touch id combines the north-key bit with the row index; GetTouchValue
					// and SetTouchValue mask it to route the touch to select_.
					surface.GameView.AddTouch(g, 3, xi_commandLeft - 6, xi_y - 2, xi_commandWidth + 12, 16, (131072/* Key.KEY_NORTH */ | xi_), TouchOption.Create().Margin(0, 0, 10, xi_commandHeight + 10));
					if (xbool_valid) {
						g.SetColor(30, 30, 30);
					} else {
						g.SetColor(128, 128, 128);
					}
					if (xi_id >= 0) {
						g.DrawString(xs_str, (xi_left + 20), (xi_y + (xbool_valid ? 0 : 10)));
					} else {
						g.DrawString(xs_str, xi_left, xi_y);
					}
					if (xbool_valid && JInteger.ParseInt(xs_[2]) != -1) {
						// Shows the size in kilobytes rounded up, for example 1025 bytes gives
						// "2k"; a size of -1 shows nothing.
						g.DrawString(((JInteger.ParseInt(xs_[2]) + 1023) / 1024) + "k", xia_wl_[7] - 10, xi_y, 4);
					}

					if (xi_id >= 0) {
						int xi_commandItemLeft = xi_commandLeft + 20 + 60;
						int xi_commandItemRight = xia_wl_[7] - 10 - 24;
						g.DrawString(xbool_valid ? xs_[3] : string.Empty, xi_commandItemLeft + (xi_commandItemRight - xi_commandItemLeft) / 2, xi_y, 2);
					}
					int xi_imgY = xi_y - 2;
					if (xi_id >= 0) {
						xi_imgY += 8;
					}
					if (xi_id >= 0) {
						xi_y += 16;
						if (xbool_valid) {
							// Decodes the value packed on receive into three fields shown 1-based:
							// for example 20503 shows as 3, 6 and 4.
							int xi_level = JInteger.ParseInt(xs_[4]);
							int xi_year = xi_level / 10000;
							int xi_month = xi_level % 10000 / 100;
							int xi_week = xi_level % 100;
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString(LF("10,,+2"), MyFormBase.LT("<0>年<1>月<2>週", StringUtil.FormatString(JString.ValueOf(xi_year + 1), 2, ' ') + "\t" + StringUtil.FormatString(JString.ValueOf(xi_month + 1), 2, ' ', false) + "\t" + JString.ValueOf(xi_week + 1)), xi_left + 24 + 66 - 72, xi_y);
							g.DrawString(MyFormBase.YEN(JLong.ParseLong(xs_[5])), xia_wl_[7] - 10, xi_y, 4);
						}
					}
					if (this.select_ == xi_ && this.Active()) {
						try {
							this.apdat_.resCom_.seb[1].Draw(g, xi_commandLeft - 8, xi_imgY + 9, this.apdat_.resCom_.img, -1);
						} catch (Exception x_e) {
						}
						try {
							this.apdat_.resCom_.seb[1].Frame();
						} catch (Exception x_e) {
						}
					}
					if (xi_ < this.commands_.Size() - 1) {
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(206, 187, 153));
						g.DrawLine(xia_wl_[9] + 2, xi_y + 15, xia_wl_[7] - 3, xi_y + 15, 1f);
						// Rows followed by a separator line take 3 extra pixels.
						xi_y += 3;
					}
					xi_y += 16;
				}
				// Draw comments'
				xi_y = MyFormBase.GetBoxFooterY(xia_wl_[8]);
				g.SetColor(60, 100, 200);
				g.DrawString(MyFormBase.LT("送る内容を選んでください"), 240 / 2, xi_y, 2);
			} else if (this.state_ == STATE_SEND) {
				xi_y = xia_wl_[6] + (xia_wl_[8] - xia_wl_[6] - 28) / 2;
				bririlin.unity.ui.Font font = g.GetFont(null);
				g.SetColor(30, 30, 30);
				string xs_str = MyFormBase.LT("データの送信中");
				string xs_anime = string.Empty;
				// frame_ % 16 runs from 0 to 15, so this draws 0 to 3 dots: none for 0 to 4, one
				// for 5 to 8, two for 9 to 12, three for 13 to 15.
				for (int xi_ = 4; xi_ < this.frame_ % 16; xi_ += 4) {
					xs_anime += ".";
				}
				int xi_p = 0;
				if (this.taskMax_ != 0) {
					// The percentage counts finished jobs: with 5 jobs and 2 left it shows 60%.
					xi_p = (this.taskMax_ - (this.task_ == null ? 0 : this.task_.Size())) * 100 / this.taskMax_;
				}
				g.DrawString(xs_str + xs_anime, 105 - font.StringWidthF(xs_str) / 2f, xi_y);
				g.DrawString(xi_p + "%", 105 + font.StringWidthF(xs_str) / 2f + 19, xi_y);
				xs_str = MyFormBase.LT("電源キーを押さないでください。");
				g.DrawString(xs_str, 240 / 2, xi_y + 16, 2);
			} else if (this.state_ == STATE_RECV) {
				xi_y = xia_wl_[6] + (xia_wl_[8] - xia_wl_[6] - 28) / 2;
				bririlin.unity.ui.Font font = g.GetFont(null);
				g.SetColor(30, 30, 30);
				string xs_str = MyFormBase.LT("データの受信中");
				string xs_anime = string.Empty;
				for (int xi_ = 4; xi_ < this.frame_ % 16; xi_ += 4) {
					xs_anime += ".";
				}
				int xi_p = 0;
				if (this.taskMax_ != 0) {
					xi_p = (this.taskMax_ - (this.task_ == null ? 0 : this.task_.Size())) * 100 / this.taskMax_;
				}
				g.DrawString(xs_str + xs_anime, 105 - font.StringWidth(xs_str) / 2, xi_y);
				g.DrawString(xi_p + "%", 105 + font.StringWidth(xs_str) / 2 + 19, xi_y);
				xs_str = MyFormBase.LT("電源キーを押さないでください。");
				g.DrawString(xs_str, 240 / 2, xi_y + 16, 2);
			}
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		public override bool Resume () {
			return true;
		}

		public override bool Finish () {
			return true;
		}

		/// <summary>
		/// Keeps the soft labels in step with every state change.
		/// </summary>
		private void ChangeState(int state) {
			state_ = state;
			this.SetSoftLabel();
		}

		private void SetSoftLabel() {
			int[] xia_ = softLabels_[this.state_];
			if (xia_ == null) {
				return;
			}
			int xi_left = xia_[0];
			int xi_right = xia_[1];
			this.SetSoftLabel(main.AppData.softLabels_[xi_left], main.AppData.softLabels_[xi_right], null, null);
		}

		/// <summary>
		/// With common resources loaded, it pushes an in-form dialog whose result arrives through
		/// dialog_. Otherwise it shows a blocking dialog and fills dialog_ itself, so Update
		/// handles both cases the same way on the next frame.
		/// </summary>
		internal void ShowDialog(string text, string buttons) {
			if (this.apdat_.resCom_ != null) {
				this.Push(text, buttons);
			} else {
				int xi_ = 0;
				// A tab between button labels means two choices. In that case result 4 from the
				// native dialog maps to 0 (yes) and anything else maps to 1.
				if (buttons.IndexOf('\t') != -1) {
					xi_ = 3;
				}
				bririlin.unity.ui.Dialog dialog = new bririlin.unity.ui.Dialog(xi_, MyFormBase.LT("メッセージ"));
				dialog.SetText(text);
				int result = dialog.Show();
				if (xi_ == 3) {
					this.dialog_ = new SubForm(1);
					if (result == 4) {
						this.dialog_.result_ = 0;
					} else {
						this.dialog_.result_ = 1;
					}
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread. It performs the transfer for the current state, records
		/// success in succeed_, and clears th_ last, which tells Update() the work is finished.
		/// </summary>
		public void Run() {
			try {
				JThread.Sleep(100);
			} catch (System.Threading.ThreadAbortException x) {
			}
			try {
				if (this.state_ == STATE_SEND) {
					// Create URL
					string xs_url = Config.URL_SP + "&ver=" + 100;
					// The upload queue is built only on the first attempt; retries send whatever
					// is still queued.
					if (this.task_ == null) {
						this.MakeSendDataTask();
					}
					while (this.task_.Size() > 0) {
						object[] xo_ = (object[])this.task_.ElementAt(0);
						Http.Connect(xs_url + "&file=" + xo_[1] + "&index=" + xo_[2] + "&date=(" + this.date_ + ")" + URLEncoder.Encode(this.apdat_.sysSave_.strs[2].Trim('\b')), (byte[])xo_[0], true);
						// Drops the chunk's bytes once it is uploaded, before the job is removed
						// from the queue.
						xo_[0] = null;
						this.task_.RemoveElementAt(0);
					}
				} else if (this.state_ == STATE_RECV) {
					string xs_url = Config.URL_SP + "&ver=" + 100 + "&load=";
					if (this.recvDataId_ == null || this.recvDataId_.Length == 0) {
						xs_url += "save.bin";
					} else {
						xs_url += this.recvDataId_ + ".bin";
					}
					int xi_unit = 51200;
					if (this.task_ == null) {
						// The first request asks only for the file size, returned as text. A reply
						// starting with "NG" or a negative size counts as failure.
						byte[] xba_check = Http.Connect(xs_url + "&size=1", null, false);
						if (1 < xba_check.Length && xba_check[0] == (byte) 'N' && xba_check[1] == (byte) 'G') {
							throw new System.IO.IOException();
						}
						int xi_size = JInteger.ParseInt(JString.New(xba_check));
						if (xi_size < 0) {
							throw new System.IO.IOException();
						}
						this.task_ = new Vector();
						// Splits the file into 51200-byte ranges. For example, 120000 bytes gives
						// (0,51200), (51200,51200) and (102400,17600), so taskMax_ is 3.
						for (int xi_s = 0; xi_s < xi_size; xi_s += xi_unit) {
							int xi_read = xi_unit;
							if (xi_s + xi_read > xi_size) {
								xi_read = xi_size - xi_s;
							}
							this.task_.Add(new int[]{xi_s, xi_read});
						}
						this.taskMax_ = this.task_.Size();
						this.recv_ = new byte[xi_size];
					}
					while (this.task_.Size() > 0) {
						int[] xi_a = (int[])this.task_.ElementAt(0);
						byte[] xba_data = Http.Connect(xs_url + "&pos=" + xi_a[0] + "&len=" + xi_a[1], null, false);
						if (1 < xba_data.Length && xba_data[0] == (byte) 'N' && xba_data[1] == (byte) 'G') {
							throw new System.IO.IOException();
						}
						// Copies at most the requested length, so a longer reply cannot overrun
						// recv_.
						JSystem.Arraycopy(xba_data, 0, this.recv_, xi_a[0], System.Math.Min(xba_data.Length, xi_a[1]));
						this.task_.RemoveElementAt(0);
					}
					// After a download by code, asks the server to delete that file; the default
					// file is never deleted here.
					if (this.recvDataId_.Length > 0) {
						Http.Connect(Config.URL_SP + "&ver=" + 100 + "&delete=" + this.recvDataId_ + ".bin", null, true);
					}
				}
				this.succeed_ = true;
			} catch (Exception x_e) {
				this.succeed_ = false;
				if (Config.PRINT) {
					Log.Info(x_e);
				}
			}
			this.th_ = null;
		}

		/// <summary>
		/// Builds the upload queue: an "info" text job first, then the binary container split into
		/// 51200-byte "save" jobs numbered from 0.
		/// </summary>
		internal void MakeSendDataTask() {
			for (int xi_ = 0; xi_ < this.formMan_.GetFormsNum(); ++xi_) {
				FormBase xform_ = this.formMan_.GetForm(xi_);
				// If the game form is on the stack, saves the game first so the stored data is
				// current before it is read.
				if ((object)xform_ == (object)this.apdat_.frmGame_) {
					this.apdat_.SaveGame(false, true);
					break;
				}
			}
			string[] xs_ = (string[])this.commands_.ElementAt(this.send_);
			int xi_id = JInteger.ParseInt(xs_[0]);
			string platform = Config.UNITY_EDITOR ? "Editor" : "iOS";
			// On APPLI_TYPE 2 outside the editor, reads the Android device model on the UI thread
			// for the info text.
			if (!Config.UNITY_EDITOR && Config.APPLI_TYPE == 2)
				platform = (string)IApplication.GetCurrentApp().RunOnUiThread(delegate() {
					AndroidJavaClass _javaClass = new AndroidJavaClass("android.os.Build");
					return _javaClass.GetStatic<string>("MODEL");
				}, true);  
			string xs_file = "dev=" + this.apdat_.platform_ + "[" + platform + "]" + "\nver" + 100 + "\nuserid=" + BririlinBase.GetInstance().GetUserId() + "\n";
			if (Config.DEBUG) {
				try {
					for (int size = this.apdat_.entryData_.Length, i = 0; i < size; ++i) {
						if (this.apdat_.entryData_[i] != null && this.apdat_.entryData_[i].type_ == 4) {
							data.LicenseData license = this.apdat_.entryData_[i].GetLicense();
							if (license != null && license.state_ == 2) {
								if (this.apdat_.entryData_[i].record_ != null) {
									if (this.apdat_.entryData_[i].bestTime_ > 0) {
										xs_file = xs_file + this.apdat_.entryData_[i].GetName(false, -1) + ":" + this.apdat_.GetTimeString(this.apdat_.entryData_[i].bestTime_) + "\n";
									}
								}
							}
						}
					}
				} catch {}
			}
			// Includes the last stored error text; Update clears it after a successful send.
			xs_file += "err=" + this.apdat_.sysSave_.strs[4] + "\n";
			if (xi_id == -1) {
				xs_file += "system";
			} else if (xi_id == -2) {
				xs_file += "all";
			} else {
				if (xi_id / 10 == 1) {
					xs_file = xs_file + "auto" + (xi_id % 10 + 1);
				} else {
					xs_file = xs_file + "save" + (xi_id % 10 + 1);
				}
			}
			ByteListOutputStream xbos_ = new ByteListOutputStream();
			StreamUtil.WriteByte(xbos_, (sbyte)'s');
			StreamUtil.WriteByte(xbos_, (sbyte)'a');
			StreamUtil.WriteByte(xbos_, (sbyte)'v');
			StreamUtil.WriteByte(xbos_, (sbyte)'e');
			StreamUtil.WriteByte(xbos_, (sbyte)'0');
			StreamUtil.WriteByte(xbos_, (sbyte)Config.APPLI_TYPE);
			// A slot id sends record 1 only. If reading fails, the note goes into the info text
			// and the id falls back to -1, which sends all data.
			if (xi_id >= 0) {
				bool xbool_autoSave = xi_id / 10 == 1;
				int xi_n = xi_id % 10;
				try {
					// Read from RecordStore
					byte[] xba_data = null;
					xba_data = RecordStore.ReadRecord(0, 1);
					StreamUtil.WriteByte(xbos_, (sbyte)xi_id);
					StreamUtil.Write(xbos_, xba_data, true);
				} catch (Exception x_e) {
					// Failed
					xs_file = xs_file + "\nfailed-read[" + x_e.ToString() + "]";
					xi_id = -1;
				}
			}
			// The id byte written here is the one Update later reads to decide how to restore the
			// data.
			if (xi_id == -1) {
				StreamUtil.WriteByte(xbos_, (sbyte)xi_id);
				if (Config.APPLI_TYPE == 0) {
					byte[] xba_data = null;
					xba_data = ScratchPad.ReadByteArray(0, 0, ScratchPad.GetSPSize(0));
					StreamUtil.Write(xbos_, xba_data, true);
				} else {
					RecordStore xrs_ = null;
					try {
						xrs_ = RecordStore.OpenRecordStore(0);
						int xi_max = xrs_.GetNumRecords();
						for (int xi_n = 0; xi_n < xi_max; ++xi_n) {
							StreamUtil.Write(xbos_, xrs_.ReadRecord(xi_n), true);
						}
					} finally {
						if (xrs_ != null) {
							xrs_.CloseRecordStore();
						}
						xrs_ = null;
					}
				}
			}
			if (xi_id == -2) {
				StreamUtil.WriteByte(xbos_, (sbyte)xi_id);
				byte[] xba_data = null;
				xba_data = ScratchPad.ReadByteArray(0, 0, ScratchPad.GetSPSize(0));
				StreamUtil.Write(xbos_, xba_data, true);
				xba_data = null;
				xba_data = ScratchPad.ReadByteArray(1, 0, ScratchPad.GetSPSize(1));
				StreamUtil.Write(xbos_, xba_data, true);
			}
			this.task_ = new Vector();
			this.task_.Add(new object[]{StringEx.GetBytes(xs_file), "info", "0"});
			int xi_size = 0;
			int xi_count = 0;
			// For example, 120000 bytes gives save chunks 0, 1 and 2 of 51200, 51200 and 17600
			// bytes; with the info job, taskMax_ is 4.
			while (xi_size < xbos_.Size()) {
				int xi_read = xbos_.Size() - xi_size;
				if (xi_read > 51200) {
					xi_read = 51200;
				}
				this.task_.Add(new object[]{xbos_.ToByteArray(xi_size, xi_read), "save", JString.ValueOf(xi_count)});
				xi_size += 51200;
				++xi_count;
			}
			this.taskMax_ = this.task_.Size();
		}

		public override int GetTouchValue(int type, int index) {
			// The high 16 bits carry the key type and the low bits carry the row index added in
			// _draw.
			type = unchecked(type & (int)0xffff0000);
			switch (type) {
				case 131072/* Key.KEY_NORTH */: {
					return this.select_;
				}
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value) {
			type = unchecked(type & (int)0xffff0000);
			switch (type) {
				case 131072/* Key.KEY_NORTH */: {
					this.select_ = value;
					return;
				}
			}
			base.SetTouchValue(type, value);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// Replaces every open form with this one. bootFailed_ is set before Push so that Init()
		/// builds the right commands.
		/// </summary>
		public static bool Show(Exception th = null, bool bootFailed = false) {
			FormManager xfm_man_ = FormManager.GetInstance();
			xfm_man_.RemoveAllForms();
			SpForm xf_form_ = new SpForm(th);
			xf_form_.bootFailed_ = bootFailed;
			xfm_man_.Push(xf_form_);
			return true;
		}
	}
}
