/*
 * Per-frame update logic for the lottery, friend-invite, shop, gift and build sub-forms. Each
 * method returns true to keep the form or the result of Push/Pop/ChangeCurrentForm when switching.
 * Each one advances mode_ and frame_ counters that the matching Draw methods read. The lottery
 * update is a state machine: fade in, choose a lottery, arm scissors, drop and open boxes in
 * batches from boxBuffer_, show results, close. The other methods read key pulses and soft labels,
 * check money, medals and stock, then fire numbered events or push dialogs whose result the next
 * update call consumes through dialog_.
 */
using System.Collections.Generic;
using System.Linq;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using native;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Advances the lottery state machine one frame. Mode 99 fades out and pops, and thState_
		/// other than 0 freezes all other modes. Effect arrays are aged every active frame
		/// regardless of mode.
		/// </summary>
		private bool TYPE_LOTTERY_Update()
		{
			data.LotData lotData = this.lot_;
			// Mode 0 lasts 15 frames while the previous forms keep rendering underneath; then the
			// dialog is popped and mode 1 begins.
			if (this.mode_ == 0)
			{
				this.frame_++;
				this.formMan_.DrawAllForms();
				if (this.frame_ >= 15)
				{
					if (this.dialog_ != null)
					{
						this.formMan_.Pop(this.dialog_);
					}
					this.dialog_ = null;
					this.frame_ = 0;
					this.mode_ = 1;
					// When opened with a ticket item, the first lottery whose ticket_ equals that
					// item id is chosen immediately, skipping manual selection.
					if (this.itemData_ != null)
					{
						foreach (data.LotData lottery in this.apdat_.lotData_)
						{
							if (lottery != null && lottery.ticket_ == this.itemData_.id_)
							{
								this.DecideLotteryCategory(lottery.category_);
								this.lotteryDecide(lottery);
								break;
							}
						}
					}
					return false;
				}
				return true;
			}
			else if (this.mode_ == 99)
			{
				this.frame_++;
				if (this.frame_ >= 15)
				{
					return this.Pop();
				}
				return true;
			}
			else
			{
				bool resultsConfirmed = false;
				// With thState_ set, nothing advances, including effects; the draw method also
				// hides its UI in this state.
				if (this.thState_ != 0)
				{
					return true;
				}
				if (this.mode_ == 1 || this.mode_ == 2)
				{
					// Limited lotteries cycle with wraparound only when there are two or more. For
					// example, with 3 entries index 0 steps back to 2 and index 2 steps forward to
					// 0.
					if (this.lotMan_.limitedLottery_ != null && this.lotMan_.limitedLotteries_.Count > 1)
					{
						int index = this.lotMan_.limitedLotteries_.IndexOf(this.lotMan_.limitedLottery_);
						int oldIndex = index;
						if (this.canvas_.CheckKeyRepeat(67108864))
						{
							index = (index - 1 + this.lotMan_.limitedLotteries_.Count) % this.lotMan_.limitedLotteries_.Count;
						}
						else if (this.canvas_.CheckKeyRepeat(134217728))
						{
							index = (index + 1 + this.lotMan_.limitedLotteries_.Count) % this.lotMan_.limitedLotteries_.Count;
						}
						if (oldIndex != index)
						{
							this.lotMan_.limitedLottery_ = this.lotMan_.limitedLotteries_[index];
						}
					}
				}
				if (this.mode_ == 1)
				{
					// In mode 1 the back soft label closes the form unless key 1048576 was pulsed
					// in the same frame.
					if (!this.canvas_.CheckKeyPulse(1048576) && this.apdat_.IsPushSoftLabel(3))
					{
						return this.Pop();
					}
				}
				else if (this.mode_ == 2)
				{
					this.frame_++;
					if (this.swipeBox_.GetDecide() != -1)
					{
						lotData = this.lotMan_.lotteries_[this.swipeBox_.GetDecide()];
						this.swipeBox_.CancelDecide();
						// Lotteries with ratios_[0] ≥ 100 are refused if the new kits would take
						// the store past 500 kits.
						if (lotData.ratios_[0] >= 100 && game.Store.GetInstance().kits_.Count + lotData.num_ > 500)
						{
							return this.Push(MyFormBase.LT("キットはこれ以上保管出来ません"));
						}
						// Free lotteries, or those with free tickets left, skip the medal check;
						// otherwise the coin_ cost must not exceed the medal count.
						if (lotData.free_ || lotData.GetFreeTicketsNum() > 0)
						{
							this.lotteryDecide(lotData);
						}
						else
						{
							if (lotData.coin_ > this.apdat_.GetMedal())
							{
								return this.Push(MyFormBase.LT("GPメダルが足りません"), 2, lotData.coin_);
							}
							this.lotteryDecide(lotData);
						}
					}
					else if (this.apdat_.IsPushSoftLabel(3))
					{
						return this.Pop();
					}
				}
				else if (this.mode_ == 3)
				{
					// Mode 3 is an 8-frame lead-in to mode 4, and backing out returns to the
					// lottery list.
					this.frame_++;
					if (this.frame_ >= 8)
					{
						this.mode_ = 4;
						this.frame_ = 0;
					}
					else if (this.apdat_.IsPushSoftLabel(3))
					{
						this.mode_ = 2;
						this.frame_ = 0;
					}
				}
				else if (this.mode_ == 4)
				{
					// In mode 4 the confirm key starts the draw. On other frames the scissor
					// targets are rerolled each frame, which makes them jump between ropes.
					this.frame_++;
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						this.apdat_.PlaySe(51);
						this.lotteryRun();
					}
					else if (this.apdat_.IsPushSoftLabel(3))
					{
						this.mode_ = 2;
						this.frame_ = 0;
					}
					else
					{
						for (int i = 0; i < this.lotMan_.scissors_.Length; i++)
						{
							// Each scissor takes a random rope index not already taken, and a
							// duplicate retries the same slot. This loop needs at least as many
							// ropes as scissors to finish.
							int rope = main.Util.Random(this.lotMan_.lotRopes_.Count);
							if (main.Util.Search(this.lotMan_.scissors_, rope, 0, -1) != -1)
							{
								i--;
							}
							else
							{
								this.lotMan_.scissors_[i] = rope;
							}
						}
					}
				}
				else if (this.mode_ == 5)
				{
					// Holding key 1048576 runs 5 simulation steps per frame, which fast-forwards
					// the drop and open sequence.
					int steps = 1;
					if (this.canvas_.CheckKeyState(1048576))
					{
						steps = 5;
					}
					for (int j = 0; j < steps; j++)
					{
						this.frame_++;
						this.lotMan_.scissorFrame_++;
						// Boxes are shown in batches: when the current vector is empty, the next
						// queued batch from boxBuffer_ becomes boxes_.
						if (this.lotMan_.boxes_.Size() == 0 && this.lotMan_.boxBuffer_.Size() > 0)
						{
							this.lotMan_.boxes_ = (java.util.Vector)this.lotMan_.boxBuffer_.FirstElement();
							this.lotMan_.boxBuffer_.RemoveElementAt(0);
						}
						bool allOpened = true;
						for (int k = 0; k < this.lotMan_.boxes_.Size(); k++)
						{
							game.ui.LotObject lotObject = (game.ui.LotObject)this.lotMan_.boxes_.ElementAt(k);
							lotObject.frame_++;
							if (lotObject.mode_ == 0)
							{
								// A waiting box starts dropping after 2 frames. Its starting
								// height adds 5 px per box still behind it, so later boxes in the
								// list start lower.
								if (lotObject.frame_ >= 2)
								{
									lotObject.mode_ = 1;
									lotObject.frame_ = 0;
									// For example, with a 240 px screen, 3 boxes and k 0, h_ is
									// 200 + 0 + 2·5 = 210. Batches of 5 or more add 17, and 10 or
									// more add 52.
									lotObject.h_ = 200 + (this.view_.GetGameHeight() - 240) + (this.lotMan_.boxes_.Size() - k - 1) * 5;
									if (this.lotMan_.boxes_.Size() >= 10)
									{
										lotObject.h_ += 52f;
									}
									else if (this.lotMan_.boxes_.Size() >= 5)
									{
										lotObject.h_ += 17f;
									}
									lotObject.vh_ = 0f;
									// Box sprite set 16 is used when the lottery's ratios_[0] is
									// positive, otherwise 14.
									lotObject.seb_ = ((this.lot_.ratios_[0] > 0) ? 16 : 14);
								}
							}
							else if (lotObject.mode_ == 1)
							{
								// Gravity of 1 per frame. On reaching the ground, the overshoot is
								// scaled into a bounce at one sixth of the speed.
								if (!lotObject.droped_)
								{
									lotObject.vh_ -= 1f;
									lotObject.h_ += lotObject.vh_;
									if (lotObject.h_ <= 0f)
									{
										// ratio is the fraction of the step spent below ground. It
										// is reused with the reversed velocity to place the box
										// just above the ground.
										float ratio = lotObject.h_ / lotObject.vh_;
										lotObject.vh_ = -lotObject.vh_ / 6f;
										lotObject.h_ = (int)(lotObject.vh_ * ratio);
										if (java.lang.JMath.Abs(lotObject.vh_) <= 1f)
										{
											lotObject.vh_ = 0f;
											// A bounce of speed 1 or less counts as landed. Only
											// the first box is opened here; each later box is
											// opened by the box before it.
											if (k == 0)
											{
												game.ui.LotObject firstBox = (game.ui.LotObject)this.lotMan_.boxes_.ElementAt(0);
												firstBox.Open();
											}
											lotObject.droped_ = true;
										}
										else
										{
											// A stronger bounce spawns two dust effects at x−13
											// and x+13. Each gets a horizontal speed of |l|·300/13
											// = 300 (3 px per frame after dividing by 100),
											// pointing outward.
											int spread = 13;
											for (int l = -spread; l <= spread; l += 26)
											{
												int speed = java.lang.JMath.Abs(l) * 300 / java.lang.JMath.Abs(spread);
												if (l < 0)
												{
													speed *= -1;
												}
												this.lotMan_.effects_.AddElement(new int[]
												{
													0,
													0,
													(int)lotObject.x_ + l,
													(int)lotObject.y_,
													0,
													speed,
													0,
													0
												});
											}
											this.apdat_.PlaySe(50);
										}
									}
								}
							}
							else if (lotObject.mode_ == 2)
							{
								// A normal open takes 50 frames with a sound at frame 20. At frame
								// 35 the next box in the list is opened, so openings overlap.
								int openFrames = 50;
								if (lotObject.frame_ == 20)
								{
									this.apdat_.PlaySe(7);
								}
								if (lotObject.frame_ == 35 && k + 1 < this.lotMan_.boxes_.Size())
								{
									((game.ui.LotObject)this.lotMan_.boxes_.ElementAt(k + 1)).Open();
								}
								if (lotObject.frame_ >= openFrames)
								{
									lotObject.mode_ = 3;
									lotObject.frame_ = 0;
								}
							}
							else if (lotObject.mode_ == 5)
							{
								// A long open (mode 5) runs 100 frames and opens the next box only
								// at its end.
								int longOpenFrames = 100;
								if (lotObject.frame_ == 100 && k + 1 < this.lotMan_.boxes_.Size())
								{
									((game.ui.LotObject)this.lotMan_.boxes_.ElementAt(k + 1)).Open();
								}
								if (lotObject.frame_ >= longOpenFrames)
								{
									lotObject.mode_ = 3;
									lotObject.frame_ = 0;
								}
							}
							// The batch counts as finished only when every box reached mode 3 in
							// this step.
							if (lotObject.mode_ != 3)
							{
								allOpened = false;
							}
						}
						// Ropes whose frame_ was started elsewhere keep counting, which drives the
						// cut animation in the draw method.
						for (int m = 0; m < this.lotMan_.lotRopes_.Count; m++)
						{
							if (this.lotMan_.lotRopes_[m].frame_ > 0)
							{
								this.lotMan_.lotRopes_[m].frame_++;
							}
						}
						// Leaving the step loop early keeps a fast-forward from running past the
						// switch to mode 6.
						if (allOpened)
						{
							this.mode_ = 6;
							this.frame_ = 0;
							break;
						}
					}
				}
				else if (this.mode_ == 6)
				{
					// Mode 6 plays the result jingle on its first frame and waits for confirmation
					// while switch1_ is set.
					this.frame_++;
					if (this.frame_ == 1)
					{
						this.apdat_.PlayJingle(48, 20);
					}
					if (this.switch1_ && this.canvas_.CheckKeyPulse(1048576))
					{
						resultsConfirmed = true;
						// Chip items (category 12) are counted per chip model id, and one get-item
						// form (type 52) is pushed for each model with at least one chip.
						int[] chipCounts = new int[this.apdat_.chipModels_.Length];
						for (int n = 0; n < this.lotMan_.boxes_.Size(); n++)
						{
							game.ui.LotObject box = (game.ui.LotObject)this.lotMan_.boxes_.ElementAt(n);
							game.DataPack pack = box.data_;
							if (pack.type_ == 4)
							{
								data.ItemData itemData = pack.Get<data.ItemData>();
								if (itemData.category_ == 12)
								{
									data.ChipModel chipModel = this.apdat_.chipModels_[itemData.execsScript_[0][1]];
									chipCounts[chipModel.id_]++;
								}
							}
						}
						for (int chipId = 0; chipId < chipCounts.Length; chipId++)
						{
							if (chipCounts[chipId] > 0)
							{
								SubForm getItemForm = new SubForm(52);
								getItemForm.list1_ = new int[]
								{
									4,
									chipId
								};
								getItemForm.arg1_ = 1;
								this.Push(getItemForm);
							}
						}
					}
				}
				else if (this.mode_ == 7)
				{
					// Mode 7 waits 15 frames for the closing animation, then returns to the list
					// at frame 10. That skips the list's slide-in, whose easing runs over the
					// first 5 frames.
					this.frame_++;
					int waitFrames = 15;
					if (this.frame_ >= waitFrames)
					{
						this.mode_ = 2;
						this.frame_ = 10;
						this.swipeBox2_ = null;
						this.lotMan_.boxes_.RemoveAllElements();
					}
				}
				if (this.lotMan_.effects_ != null)
				{
					// Iterates backwards so RemoveElementAt does not skip the next effect. Every
					// kind expires after 10 frames.
					for (int effectIndex = this.lotMan_.effects_.Size() - 1; effectIndex >= 0; effectIndex--)
					{
						int[] effect = (int[])this.lotMan_.effects_.ElementAt(effectIndex);
						// Kind 0 moves by its velocities divided by 100, and x and y velocities
						// decay by 1% per frame.
						if (effect[0] == 0)
						{
							effect[2] += effect[5] / 100;
							effect[3] += effect[6] / 100;
							effect[4] += effect[7] / 100;
							effect[5] = effect[5] * 99 / 100;
							effect[6] = effect[6] * 99 / 100;
							if (++effect[1] >= 10)
							{
								this.lotMan_.effects_.RemoveElementAt(effectIndex);
							}
						}
						else if (effect[0] == 1)
						{
							if (++effect[1] >= 10)
							{
								this.lotMan_.effects_.RemoveElementAt(effectIndex);
							}
						}
						else if (effect[0] == 2 && ++effect[1] >= 10)
						{
							this.lotMan_.effects_.RemoveElementAt(effectIndex);
						}
					}
				}
				// After results are confirmed: if no batches remain, the game autosaves and closes
				// (mode 7). Otherwise the boxes are cleared so mode 5 loads the next batch.
				if (resultsConfirmed)
				{
					if (this.lotMan_.boxBuffer_.Size() == 0)
					{
						this.apdat_.AutoSave();
						this.mode_ = 7;
						this.frame_ = 0;
					}
					else
					{
						this.lotMan_.boxes_.RemoveAllElements();
						this.mode_ = 5;
						this.frame_ = 0;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Drives the invite screen. A key pulse only sets value1_, and the mailer is launched on
		/// the next call after event 276 has been executed.
		/// </summary>
		private bool TYPE_FRIEND_INVITE_Update()
		{
			// The first-issue dialog (type 90) returning means the bonus was granted, so
			// save_.ints[58] is set to 1 and saved. That is the flag the invite table reads for
			// row 0.
			if (this.dialog_ != null)
			{
				if (this.dialog_.type_ == 90)
				{
					this.apdat_.save_.ints[58] = 1;
					this.apdat_.AutoSave();
				}
				this.dialog_ = null;
			}
			if (this.value1_ == 1)
			{
				this.value1_ = 0;
				// The invite link is built from the app's package name with the player's friend id
				// as referrer data, then passed into the mail body.
				string inviteUrl = "https://play.google.com/store/apps/details?id=" + bririlin.unity.ui.IApplication.GetCurrentApp().GetPackageName() + "&referrer=friend_invitation%3D" + bririlin.unity.system.BririlinBase.GetInstance().GetFriendId();
				string subject = MyFormBase.LT("フレンド紹介 パドックGP2");
				string body = MyFormBase.LT("", new object[]
				{
					inviteUrl
				});
				native.AppPlugin.LaunchMailer(subject, body);
				this.apdat_.save_.ints[8] = this.chara_.id_;
				this.apdat_.ExecEvent(275, null, null);
				// The bonus dialog is pushed only while ints[58] is still 0, so it appears at most
				// once per save.
				if (this.apdat_.save_.ints[58] == 0)
				{
					this.dialog_ = new SubForm(90);
					this.dialog_.data_ = new game.DataPack(this.apdat_.itemData_[2]).SetOption(this.apdat_.GetFriendInviteBonus());
					this.dialog_.chara_ = this.chara_;
					return this.Push(this.dialog_);
				}
			}
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				this.apdat_.ExecEvent(276, null, null);
				this.value1_ = 1;
			}
			else
			{
				if (this.apdat_.IsPushSoftLabel(3))
				{
					return this.Pop();
				}
				// Key 33554432 is the one the draw method registers on the character tap; it runs
				// event 274 with the character id stored in save_.ints[8].
				if (this.canvas_.CheckKeyPulse(33554432))
				{
					this.apdat_.save_.ints[8] = this.chara_.id_;
					this.apdat_.ExecEvent(274, null, null);
				}
			}
			return true;
		}

		/// <summary>
		/// Drives the shop list. The two-pass loop lets a purchase that sets switch1_ in pass 0
		/// rebuild the filtered tables in pass 1 of the same frame.
		/// </summary>
		private bool TYPE_CAR_SHOP_Update()
		{
			this.apdat_.save_.ints[8] = this.chara_.id_;
			// frame2_ counts 1→4 after a tab change and then wraps to 0, where it stays until the
			// next decide.
			if (this.frame2_ > 0)
			{
				this.frame2_ = (this.frame2_ + 1) % 5;
			}
			if (this.swipeBox_.GetDecide() != -1)
			{
				this.page_ = this.swipeBox_.GetDecide();
				this.frame2_ = 1;
				this.swipeBox_.CancelDecide();
			}
			// A closed sell dialog (type 95) re-runs event list5_[4]; a type-1 dialog with result
			// 0 continues with ShopProcess.
			if (this.dialog_ != null)
			{
				if (this.dialog_.type_ == 95)
				{
					if (this.list5_[4] != -1)
					{
						this.apdat_.ExecEvent(this.list5_[4], null, null);
					}
				}
				else if (this.dialog_.type_ == 1 && this.dialog_.result_ == 0)
				{
					this.ShopProcess(false);
					this.dialog_ = null;
					return true;
				}
				this.dialog_ = null;
			}
			for (int i = 0; i < 2; i++)
			{
				if (this.switch1_)
				{
					if (!this.Active())
					{
						return true;
					}
					// Refill items are removed when the resource has no capacity, when the refill
					// is 100% and the tank is already full, or when the refill would overflow. For
					// example, with capacity 100, amount 70 and 50%, 50 > 30, so the item is
					// removed.
					foreach (game.map.DataTable table in this.dataTable_)
					{
						// Iterates backwards so RemoveAt does not shift entries that have not been
						// checked yet.
						for (int j = table.List.Count - 1; j >= 0; j--)
						{
							game.DataPack dataPack = table.List[j];
							if (dataPack.type_ == 4)
							{
								data.ItemData itemData = dataPack.Get<data.ItemData>();
								if (itemData.category_ == 6 || itemData.category_ == 7 || itemData.category_ == 15)
								{
									int capacity = 0;
									int amount = 0;
									if (itemData.category_ == 6)
									{
										capacity = this.apdat_.GetFuelMax();
										amount = this.apdat_.GetFuel();
									}
									if (itemData.category_ == 7)
									{
										capacity = this.apdat_.GetNitroMax();
										amount = this.apdat_.GetNitro();
									}
									if (itemData.category_ == 15)
									{
										capacity = this.apdat_.GetGrainMax();
										amount = this.apdat_.GetGrain();
									}
									int percent = itemData.data_[0][0];
									int refill = capacity * percent / 100;
									if (capacity <= 0)
									{
										table.List.RemoveAt(j);
									}
									else if (percent == 100)
									{
										if (capacity <= amount)
										{
											table.List.RemoveAt(j);
										}
									}
									else if (refill > capacity - amount)
									{
										table.List.RemoveAt(j);
									}
								}
							}
						}
					}
					// The selection is clamped into the current page. An empty page gives ClampMax
					// −1 and then ClampMin 0.
					this.select_ = main.AppData.ClampMax(this.select_, this.dataTable_[this.page_].List.Count - 1);
					this.select_ = main.AppData.ClampMin(this.select_, 0);
					this.ScrollUpdate(this.dataTable_[this.page_].List.Count, this.scrollMax_);
					// When arg1_ is set and the first table is emptied, event list5_[2] runs (if
					// set) and the shop closes. list5_[5] also closes it on an empty first table.
					if (this.arg1_ != 0 && this.dataTable_[0].List.Count == 0)
					{
						if (this.list5_[2] != -1)
						{
							this.apdat_.ExecEvent(this.list5_[2], null, null);
						}
						return this.Pop();
					}
					if (this.list5_[5] != -1 && this.dataTable_[0].List.Count == 0)
					{
						this.apdat_.ExecEvent(this.list5_[5], null, null);
						return this.Pop();
					}
					if (this.list5_[4] != -1)
					{
						this.apdat_.ExecEvent(this.list5_[4], null, null);
					}
					// Clearing switch1_ means the tables are filtered only after something changed
					// rather than every frame.
					this.switch1_ = false;
				}
				else if (i == 0)
				{
					this.frame_ = (this.frame_ + 1) % 20;
					int oldPage = this.page_;
					// Tabs wrap with the same modular step as the lottery list. For example, with
					// 3 tabs page 0 goes left to 2, and a tab change resets scroll and selection.
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
					}
					else if (this.canvas_.CheckKeyRepeat(262144))
					{
						this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
					}
					if (oldPage != this.page_)
					{
						this.scrollValue_ = 0;
						this.select_ = 0;
					}
					List<game.DataPack> packs = this.dataTable_[this.page_].List;
					if (packs.Count > 0)
					{
						this.ScrollControl(packs.Count, this.scrollMax_);
						if (this.canvas_.CheckKeyPulse(1048576))
						{
							game.DataPack selectedPack = packs.ElementAt(this.select_);
							// Type 6 entries are menu actions rather than goods: value 0 opens the
							// sell dialog (only if stock exists), and value 1 pushes form 160.
							if (selectedPack.type_ == 6 && selectedPack.Get<int>() == 0)
							{
								if (this.apdat_.store_.stock_.Count == 0)
								{
									return this.Push(MyFormBase.LT("売れる持ち物がありません"));
								}
								this.dialog_ = new SubForm(95);
								this.dialog_.chara_ = this.chara_;
								return this.Push(this.dialog_);
							}
							else
							{
								if (selectedPack.type_ == 6 && selectedPack.Get<int>() == 1)
								{
									return this.Push(new SubForm(160));
								}
								int pointPrice;
								int medalPrice;
								long price = this.GetPrice(selectedPack, out pointPrice, out medalPrice);
								// A type-95 form is the selling side: type 4 items flagged 512 are
								// refused, and sold items trigger event list5_[3] with name and
								// price.
								if (this.type_ == 95)
								{
									if (selectedPack.type_ == 4)
									{
										if (selectedPack.Get<data.ItemData>().Check(512L))
										{
											return this.Push(MyFormBase.LT("それは売れません"));
										}
										if (this.list5_[3] != -1)
										{
											this.apdat_.ExecEvent(this.list5_[3], selectedPack.GetName() + "\t" + MyFormBase.YEN(selectedPack.Get<data.ItemData>().GetPurchasePrice()), null);
										}
										this.ShopPurchaseGoods(selectedPack);
										this.switch1_ = true;
									}
									else if (selectedPack.type_ == 1)
									{
										this.ShopProcess(false);
									}
									else if (selectedPack.type_ == 9)
									{
										this.ShopProcess(false);
									}
								}
								else if (selectedPack.num_ != 0)
								{
									// Only one currency is checked per entry, in this order:
									// points, then medals, then money.
									if (pointPrice > 0)
									{
										if (!this.apdat_.CheckPoint(pointPrice))
										{
											return this.Push(MyFormBase.LT("<pic=pt>研究データが足りません"), 1, pointPrice);
										}
									}
									else if (medalPrice > 0)
									{
										if (!this.apdat_.CheckMedal(medalPrice))
										{
											return this.Push(MyFormBase.LT("GPメダルが足りません"), 2, medalPrice);
										}
									}
									else if (price > 0L && !this.apdat_.CheckMoney(price))
									{
										return this.Push(MyFormBase.LT("お金が足りません"), 0, price);
									}
									if (selectedPack.type_ == 4)
									{
										data.ItemData shopItem = selectedPack.Get<data.ItemData>();
										// Items with a productId_ are billing products. Two
										// name-substring checks redirect to form 184 or the
										// OpenImg screen depending on GameDefines flags, and the
										// rest must pass the FCMisCanBuying check before
										// BuyBillingItem.
										if (shopItem.productId_ != -1)
										{
											if (shopItem.name_.Contains("畅玩") && GameDefines.ADMOB_ENABLE)
											{
												SubForm activityForm = new SubForm(184);
												activityForm.activity_Index = 1;
												if (GameDefines.IsVIP)
												{
													activityForm.activity_Index = 0;
												}
												this.Push(activityForm);
												return this.Pop();
											}
											if (shopItem.name_.Contains("黄金") && !GameDefines.IsVIP)
											{
												main.Main.GetInstance().OpenImg(main.OpenUGUIType.Vip);
												return this.Pop();
											}
											if (!main.AppData.FCMisCanBuying(main.AppData.FCMgetpjprice(shopItem.name_)))
											{
												return true;
											}
											this.BuyBillingItem(shopItem);
											return true;
										}
										else
										{
											// Items 170–172 are refused while points are already
											// at GetPointMax.
											if (shopItem.id_ == 170 || shopItem.id_ == 171 || shopItem.id_ == 172)
											{
												if (this.apdat_.GetPointMax() <= this.apdat_.GetPoint())
												{
													return this.Push("研究数据已达上限");
												}
											}
											this.ShopBuyGoods(selectedPack, false);
											if (this.Active() && this.list5_[3] != -1)
											{
												this.apdat_.ExecEvent(this.list5_[3], selectedPack.GetName(), null);
											}
											// Setting switch1_ makes pass 1 refilter the tables
											// after the purchase.
											this.switch1_ = true;
										}
									}
									else if (selectedPack.type_ == 1 || selectedPack.type_ == 0)
									{
										this.ShopProcess(false);
									}
									else if (selectedPack.type_ == 9)
									{
										this.ShopProcess(false);
									}
								}
							}
						}
					}
					// On back, a running thread is interrupted, and event list5_[2] runs only for
					// a non-arg1_ shop where something was bought.
					if (this.apdat_.IsPushSoftLabel(3))
					{
						if (this.th_ != null)
						{
							this.th_.Interrupt();
						}
						if (this.list5_[2] != -1 && this.arg1_ == 0 && this.shopBuyCount_ > 0)
						{
							this.apdat_.ExecEvent(this.list5_[2], null, null);
						}
						return this.Pop();
					}
					if (this.canvas_.CheckKeyPulse(67108864))
					{
						return this.Push(new SubForm(165));
					}
					// Key 134217728 opens the support FAQ page chosen by debug setting, platform
					// and language.
					if (this.canvas_.CheckKeyPulse(134217728))
					{
						string url = Config.DEBUG ? "http://test.support-site.example/" : "http://support-site.example/";
						if (main.AppData.GetPlatform() == 3)
						{
							url += "iphone";
						}
						else
						{
							url += "android";
						}
						if (!MyFormBase.Jp())
						{
							url += "/en";
						}
						url += "/faq";
						string baseUrl = url;
						url = baseUrl + "/faq_gm" + Config.PID + ".html#billing";
						bririlin.unity.ui.Canvas.OpenBrowser(url);
					}
					else if (this.apdat_.IsPushSoftLabel(38))
					{
						return this.Push(new SubForm(160));
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Shows the gift screen. After frame 17 a confirm key pulse grants the gift (for listed
		/// form types) and pops; with DEBUG_CMD, key 64 skips the wait.
		/// </summary>
		private bool TYPE_GIFT_Update()
		{
			if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))
			{
				this.frame_ = 17;
			}
			if (this.frame_ >= 17)
			{
				this.apdat_.resCom_.seb[4].Frame();
				if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
				{
					if (this.type_ == 90 || this.type_ == 91 || this.type_ == 147 || this.type_ == 151 || this.type_ == 154)
					{
						game.Store store = game.Store.GetInstance();
						int count = 1;
						// Type 151 grants every pack in ary1_; the other types grant the single
						// data_ pack.
						if (this.type_ == 151)
						{
							count = this.ary1_.Size();
						}
						for (int i = 0; i < count; i++)
						{
							game.DataPack dataPack = this.data_;
							if (this.type_ == 151)
							{
								dataPack = (game.DataPack)this.ary1_.ElementAt(i);
							}
							if (dataPack.type_ == 4)
							{
								data.ItemData itemData = dataPack.Get<data.ItemData>();
								int amount = 1;
								// The count comes from opt_[0] when present, otherwise it is 1.
								if (dataPack.opt_ != null && 0 < dataPack.opt_.Length)
								{
									amount = dataPack.opt_[0];
								}
								// Chips are pushed one by one into the chip model's stock, and a
								// model in state 0 moves to state 1.
								if (itemData.category_ == 12)
								{
									data.ChipModel chipModel = this.apdat_.chipModels_[itemData.execsScript_[0][1]];
									for (int j = 0; j < amount; j++)
									{
										chipModel.PushStock(j, 0L, string.Empty);
									}
									if (chipModel.state_ == 0)
									{
										chipModel.ChangeState(1);
									}
								}
								else if (itemData.category_ == 1)
								{
									itemData.Find(true);
								}
								else
								{
									// Other items run their scripts once, regardless of amount,
									// before stock is added.
									if (itemData.execsScript_.Length > 0)
									{
										this.apdat_.ExecuteScript(itemData.execsScript_, true, null, null, 0);
									}
									itemData.AddStock(amount);
								}
							}
							else if (dataPack.type_ == 1)
							{
								game.Parts parts = dataPack.Get<game.Parts>();
								store.Add(parts, true);
							}
							else if (dataPack.type_ == 9)
							{
								game.CarKit carKit = dataPack.Get<game.CarKit>();
								store.Add(carKit);
							}
						}
					}
					return this.Pop();
				}
			}
			return true;
		}

		/// <summary>
		/// Moves a cursor over a two-column build grid. It switches among 3 categories when moving
		/// off a side edge and starts building on confirm. Input is ignored for the first 3 frames.
		/// </summary>
		private bool TYPE_BUILD_Update()
		{
			this.formMan_.DrawAllForms();
			if (this.frame_ >= 3)
			{
				// lastIndex is at least 5 and always odd, so both columns share the same number of
				// rows. For example, 7 entries give 6, which is bumped to 7.
				int lastIndex = 5;
				if (this.buildList_[this.buildCategory_].Length - 1 > lastIndex)
				{
					lastIndex = this.buildList_[this.buildCategory_].Length - 1;
				}
				if (lastIndex % 2 == 0)
				{
					lastIndex++;
				}
				int oldCategory = this.buildCategory_;
				int oldSelect = this.select_;
				int categoryStep = 0;
				// Up moves one row. Past the top it wraps to the last row in the same column:
				// select 1 goes to 7, and select 0 goes to 7 and then 6.
				if (this.canvas_.CheckKeyRepeat(131072))
				{
					if (this.select_ - 2 >= 0)
					{
						this.select_ -= 2;
					}
					else
					{
						int column = this.select_ % 2;
						this.select_ = lastIndex;
						if (this.select_ % 2 != column)
						{
							this.select_ = main.AppData.ClampMin(this.select_ - 1, 0);
						}
					}
				}
				if (this.canvas_.CheckKeyRepeat(524288))
				{
					if (this.select_ + 2 <= lastIndex)
					{
						this.select_ += 2;
					}
					else
					{
						int column = this.select_ % 2;
						this.select_ = 0;
						if (this.select_ % 2 != column)
						{
							this.select_ = main.AppData.ClampMax(this.select_ + 1, lastIndex);
						}
					}
				}
				// Left inside the right column moves to the left column; from the left column it
				// changes category. Right works the same way in the other direction.
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					if (this.select_ % 2 == 1)
					{
						this.select_--;
					}
					else
					{
						categoryStep = -1;
					}
				}
				if (this.canvas_.CheckKeyRepeat(262144))
				{
					if (this.select_ % 2 == 0)
					{
						this.select_++;
					}
					else
					{
						categoryStep = 1;
					}
				}
				if (categoryStep != 0)
				{
					// Adding 3 keeps the modulo non-negative, so category 0 stepping −1 becomes 2.
					// Entering from the right lands on the right column (select 1).
					this.buildCategory_ = (this.buildCategory_ + categoryStep + 3) % 3;
					this.scrollValue_ = 0;
					this.select_ = 0;
					if (categoryStep == -1)
					{
						this.select_++;
					}
				}
				if (oldCategory != this.buildCategory_ || oldSelect != this.select_)
				{
					// The left soft label becomes label 14 (info) only when the selection is a
					// real chip entry whose model has flag 16384.
					if (this.select_ < this.buildList_[this.buildCategory_].Length && this.buildList_[this.buildCategory_][this.select_][0] >= 0 && this.apdat_.chipModels_[this.buildList_[this.buildCategory_][this.select_][1]].Check(16384L))
					{
						base.SetSoftLabel(main.AppData.softLabels_[14], main.AppData.softLabels_[SubForm.configData_[this.type_][1]], null, null);
					}
					else
					{
						base.SetSoftLabel(main.AppData.softLabels_[SubForm.configData_[this.type_][0]], main.AppData.softLabels_[SubForm.configData_[this.type_][1]], null, null);
					}
				}
				// Three rows are visible. The scroll follows the cursor: row 5 with scroll 2 gives
				// scroll 3.
				int row = this.select_ / 2;
				if (row >= this.scrollValue_ + 3)
				{
					this.scrollValue_ = row - 2;
				}
				if (row < this.scrollValue_)
				{
					this.scrollValue_ = row;
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					if (this.select_ < this.buildList_[this.buildCategory_].Length)
					{
						int[] entry = this.buildList_[this.buildCategory_][this.select_];
						// Entry codes −1 and −2 switch the game form to destruct or replace mode
						// instead of building.
						if (entry[0] == -1)
						{
							if (this.apdat_.frmGame_.DestructMode(true))
							{
								return this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
							}
						}
						else if (entry[0] == -2)
						{
							if (this.apdat_.frmGame_.ReplaceMode(null))
							{
								return this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
							}
						}
						else
						{
							data.ChipModel chipModel = this.apdat_.chipModels_[entry[1]];
							int buildCost = chipModel.buildCost_;
							// Models flagged 64 are built from stock. With no stock, the message
							// depends on whether any building of that model exists.
							if (chipModel.Check(64L) && chipModel.GetStockNum() <= 0)
							{
								if (this.apdat_.mapFactory_.modelBuildings_[chipModel.id_].Count == 0)
								{
									return this.Push(MakeDialog(MyFormBase.LT("その施設は持っていません")));
								}
								return this.Push(MakeDialog(MyFormBase.LT("在庫がありません<br>既存の施設を撤去してください")));
							}
							else
							{
								if (!this.apdat_.CheckMoney(buildCost))
								{
									return this.Push(MyFormBase.LT("資金が足りません"), 0, buildCost);
								}
								// Builds that take time need an idle carpenter; instant builds
								// skip this check.
								if (this.apdat_.GetIdleCarpenters() <= 0 && chipModel.GetBuildTime() > 0L)
								{
									return this.Push(MyFormBase.LT("全ての<co=60,100,200><0></co>が作業中です", new object[]
									{
										this.apdat_.chipModels_[246].name_
									}));
								}
								// When BuildMode succeeds the game form takes over, and tutorial
								// events 321 and 322 run once depending on its state.
								if (this.apdat_.frmGame_.BuildMode(entry[1], true))
								{
									this.apdat_.frmGame_.buildEffectWait_ = 0;
									this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
									if (this.apdat_.frmGame_.state_ == 6 && !this.apdat_.CheckAlreadyEvent(321))
									{
										this.apdat_.ExecEvent(321, chipModel.name_, null);
									}
									else if (this.apdat_.frmGame_.state_ == 7 && !this.apdat_.CheckAlreadyEvent(322))
									{
										this.apdat_.ExecEvent(322, chipModel.name_, null);
									}
									return true;
								}
								// When the game form does not accept build mode, DecideBuild is
								// called instead.
								this.DecideBuild(chipModel);
								return true;
							}
						}
					}
				}
				else if (this.apdat_.IsPushSoftLabel(14))
				{
					// The info form gets the chip ids of every real entry in the category, with
					// its page set to the selected entry's position in that list.
					List<int> chipIds = new List<int>();
					int infoPage = 0;
					for (int i = 0; i < this.buildList_[this.buildCategory_].Length; i++)
					{
						if (this.buildList_[this.buildCategory_][i].Length > 1)
						{
							chipIds.Add(this.buildList_[this.buildCategory_][i][1]);
							if (i == this.select_)
							{
								infoPage = chipIds.Count - 1;
							}
						}
					}
					SubForm infoForm = new SubForm(84);
					infoForm.list1_ = chipIds.ToArray();
					infoForm.page_ = infoPage;
					infoForm.chipModel_ = this.apdat_.chipModels_[this.buildList_[this.buildCategory_][this.select_][1]];
					return this.Push(infoForm);
				}
			}
			if (this.apdat_.IsPushSoftLabel(3))
			{
				return this.Pop();
			}
			return true;
		}
	}
}
