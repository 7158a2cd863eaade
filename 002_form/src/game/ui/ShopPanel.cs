/*
 * Draws and runs a shop panel that slides in from the right edge. While it is closed only a tab
 * shows, and touching the tab opens it; while open it lists menu buttons from one of two pages.
 * Open builds those pages from AppData flags. Draw advances all timing each frame from the wall
 * clock: openTime_ eases between 0 and 100 ms, and changeTime_ runs the 500 ms page swap that
 * Change starts. OnTouchEvent routes touches by component id to Open, Decide or Close, and
 * GetShopItems supplies the availability and "new" state that both drawing paths read.
 */
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace game.ui
{
	public class ShopPanel
	{
		internal main.AppData apdat_;

		/// <summary>
		/// Target state only; the visible slide follows through openTime_, which lags behind this
		/// value.
		/// </summary>
		private bool open_;

		private bool change_;

		/// <summary>
		/// Index of the page shown from menus_; Draw advances it modulo menus_.Length when a swap
		/// finishes.
		/// </summary>
		private int page_;

		/// <summary>
		/// Wall-clock ms of the last Draw or state change. Open, Close and Change reset it so the
		/// next delta does not count idle time.
		/// </summary>
		private long lastTime_;

		/// <summary>
		/// Slide progress, kept in 0..OPEN_TIME by Draw's clamps.
		/// </summary>
		private long openTime_;

		private long changeTime_;

		private const long OPEN_TIME = 100L;

		private const long CHANGE_TIME = 500L;

		/// <summary>
		/// Built by Open: page 0 depends on flags, page 1 is fixed.
		/// </summary>
		private ShopPanel.Menu[][] menus_;

		/// <summary>
		/// Values double as touch component values and as frame indices for the button sprites,
		/// through the (int)menu casts.
		/// </summary>
		public enum Menu
		{
			Car,
			Item,
			Treasure,
			FreeMedal,
			Lottery,
			Friend,
			KaroLand,
			Tapjoy,
			Back
		}

		private const int BOX_W = 68;

		private const int BOX_H = 44;

		/// <summary>
		/// Row count used to size the panel: page 0's length after Open, reset to 5 once the panel
		/// is fully closed.
		/// </summary>
		private int MENU_MAX;

		/// <summary>
		/// Set by the press that opens the panel and cleared on the first Draw with no touch. Until
		/// then, button touches are neither registered nor acted on.
		/// </summary>
		private bool keyguard_;

		/// <summary>
		/// frame_ / 10 % 2 toggles between 0 and 1 every 10 frames, giving the bob of badges and
		/// arrows.
		/// </summary>
		private int frame_;

		public ShopPanel()
		{
		}

		public void Draw(Graphics g)
		{
			main.AppData instance = main.AppData.GetInstance();
			surface.GameView instance2 = surface.GameView.GetInstance();
			this.frame_++;
			if (!instance2.IsTouch())
			{
				this.keyguard_ = false;
			}
			// A negative delta, from the clock going backwards, counts as 0.
			long num = java.lang.JSystem.CurrentTimeMillis() - this.lastTime_;
			if (num < 0L)
			{
				num = 0L;
			}
			if (this.open_)
			{
				// E.g. openTime_ 80 plus a delta of 33 clamps to 100.
				this.openTime_ = main.AppData.ClampMax(this.openTime_ + num, 100L);
			}
			else
			{
				this.openTime_ = main.AppData.ClampMin(this.openTime_ - num, 0L);
			}
			if (this.change_)
			{
				this.changeTime_ += num;
				if (this.changeTime_ >= 500L)
				{
					this.change_ = false;
					// With two pages this alternates 0, 1, 0.
					this.page_ = (this.page_ + 1) % this.menus_.Length;
				}
			}
			this.lastTime_ = java.lang.JSystem.CurrentTimeMillis();
			// True only when fully closed; then just the tab is drawn and touchable.
			bool flag = !this.open_ && this.openTime_ <= 0L;
			try
			{
				instance2.BeginWindow(g);
				form.GameForm frmGame_ = instance.frmGame_;
				int num2 = instance.resGame_.seb[77].GetBoundingRect()[2];
				int num3 = instance.resGame_.seb[77].GetBoundingRect()[3];
				// num4 is the panel's right edge. The easing offset depends on openTime_, and
				// everything is drawn at num4 - num2, num2 being the panel width.
				int num4 = instance2.GetGameWidth() + (int)Graph.Easing((long)num2, 0L, 100L, this.openTime_, 80);
				int num5 = form.GameForm.VIEW_Y + 5;
				int num6 = instance2.GetGameHeight() - 36 - 5;
				if (flag)
				{
					this.MENU_MAX = 5;
				}
				float num7 = (float)((num6 - num5 - 10 - this.MENU_MAX * 44) / (this.MENU_MAX + 1));
				// E.g. MENU_MAX 5 gives 5*44 + 6 + 10 = 236 px; the box is centred, then pushed up
				// off the bottom margin, then down off y 0.
				int num8 = this.MENU_MAX * 44 + (this.MENU_MAX + 1) + 10;
				num5 += (num6 - num5) / 2 - num8 / 2;
				num6 = num5 + num8;
				if (num6 > instance2.GetGameHeight() - 36)
				{
					num6 = instance2.GetGameHeight() - 36;
					num5 = num6 - num8;
				}
				if (num5 < 0)
				{
					num5 = 0;
					num6 = num5 + num8;
				}
				num7 = 1f;
				if (!flag)
				{
					g.BeginGLRender(true);
				}
				if (!flag)
				{
					instance.resGame_.DrawSeb(g, (float)(num4 - num2), (float)num5, 77, 0);
					instance.resGame_.DrawSeb(g, (float)(num4 - num2), (float)(num6 - num3), 77, 2);
				}
				// Offset of the tab in the middle strip: half the strip minus 20, floored to a
				// multiple of num3 so it lands on a tile step.
				int num9 = (num6 - num5 - num3 * 2) / 2 - 20;
				num9 = num9 / num3 * num3;
				int num10 = 0;
				int num11 = 0;
				// Tiles the strip between the top and bottom caps. The tab replaces a filler tile
				// at the single step where the offset first reaches num9, because num10 < num9 <=
				// num11 holds only there.
				while (num11 < num6 - num5 - num3 * 2)
				{
					if (num10 < num9 && num9 <= num11)
					{
						// Stops at the first menu reporting something new. Car, Item and Lottery
						// are checked only when the same flags Open uses are on.
						bool flag2 = false;
						if (!flag2)
						{
							this.GetShopItems(ShopPanel.Menu.Treasure, out flag2);
						}
						if (!flag2 && instance.Check(512))
						{
							this.GetShopItems(ShopPanel.Menu.Item, out flag2);
						}
						if (!flag2 && instance.Check(256))
						{
							this.GetShopItems(ShopPanel.Menu.Car, out flag2);
						}
						if (!flag2 && instance.Check(1024))
						{
							this.GetShopItems(ShopPanel.Menu.Lottery, out flag2);
						}
						if (!flag2)
						{
							this.GetShopItems(ShopPanel.Menu.FreeMedal, out flag2);
						}
						if (flag2 && flag)
						{
							// Pulses the tab with a 20-frame period, only while closed and
							// something is new.
							g.PushBlendMode(1, 255, 255, 255, (int)main.Util.Easing2(0, 128, 20, (long)(this.frame_ % 20), 0));
						}
						int[] sprite = instance.resGame_.seb[77].GetSprite(3, 0);
						int num12 = num4 - num2 + sprite[6];
						int num13 = num5 + num3 + num11 + sprite[7];
						g.DrawImage(instance.resGame_.img[sprite[1]], (float)num12, (float)num13, sprite[2], sprite[3], sprite[4], sprite[5]);
						num10 = num11;
						num11 += sprite[5];
						if (flag2 && flag)
						{
							g.PopBlendMode();
						}
						if (flag)
						{
							// Shows a guide arrow at the tab if any visible touch guide has 1 as
							// its first parameter.
							for (int i = 0; i < 25; i++)
							{
								if (instance.IsTouchGuideVisible(i) && main.AppData.TOUCHGUIDE_PARAMS[i][0] == 1)
								{
									instance.resCom_.DrawSeb(g, (float)(num12 + 10 + this.frame_ / 10 % 2), (float)(num13 + sprite[5] / 2), 113, 1);
									break;
								}
							}
							if (flag2)
							{
								instance.DrawNew(g, num12 - 7, num13 - this.frame_ / 10 % 2, 0, 1f);
							}
						}
						if (flag)
						{
							// Component 42 is the id OnTouchEvent treats as an open request.
							surface.GameView.AddTouch(g, 42, num12, num13, sprite[4], sprite[5]);
						}
					}
					else
					{
						// Clips the last filler tile so it does not run past the bottom cap.
						int num14 = main.AppData.ClampMax(num3, num6 - num5 - num3 * 2 - num11);
						int[] sprite2 = instance.resGame_.seb[77].GetSprite(1, 0);
						if (!flag)
						{
							g.DrawImage(instance.resGame_.img[sprite2[1]], (float)(num4 - num2 + sprite2[6]), (float)(num5 + num3 + num11 + sprite2[7]), sprite2[2], sprite2[3], sprite2[4], num14);
						}
						num10 = num11;
						num11 += main.AppData.ClampMax(num3, num6 - num5 - num3 * 2 - num11);
					}
				}
				if (!flag)
				{
					if (this.open_)
					{
						surface.GameView.AddTouch(g, 36, num4 - num2, num5, num2, num6 - num5);
					}
					ShopPanel.Menu menu = ShopPanel.Menu.Back;
					float num15 = 0f;
					float num16 = 0f;
					bool flag3 = false;
					// The current page (j == 0) is always drawn; during a swap the next page is
					// drawn as well, so both animate.
					for (int j = 0; j < this.menus_.Length; j++)
					{
						if (this.change_ || j == 0)
						{
							int num17 = (this.page_ + j) % this.menus_.Length;
							for (int k = 0; k < this.menus_[num17].Length; k++)
							{
								ShopPanel.Menu menu2 = this.menus_[num17][k];
								bool flag4 = instance2.CheckTouch(35, (int)menu2);
								// Centres the 68 px box in the panel (half of 68 is 34) and adds
								// 3.
								float num18 = (float)(num4 - num2 / 2 - 34 + 3);
								float num19 = (float)num5 + 5f + num7 + 44f * (float)k + num7 * (float)k;
								if (this.change_)
								{
									if (j == 0)
									{
										// Outgoing rows slide out by 78 px, each starting 30 ms
										// (150/5) after the row above: row 4 starts at 120 ms.
										// Incoming rows start after 350 ms, bottom row first.
										num18 += (float)Graph.Easing(0L, 78L, 150L, this.changeTime_ - (long)k * 150L / 5L, -50);
									}
									else
									{
										num18 += (float)Graph.Easing(78L, 0L, 150L, this.changeTime_ - 200L - 150L + (long)(this.MENU_MAX - k - 1) * 150L / 5L, 50);
									}
								}
								// The touched button is held back and drawn after the loop, so its
								// highlight lands on top.
								if (flag4)
								{
									menu = menu2;
									num15 = num18;
									num16 = num19;
									flag3 = true;
								}
								else
								{
									this.DrawMenu(g, num18, num19, menu2, false);
									if (menu2 == ShopPanel.Menu.FreeMedal)
									{
										g.PushFont(8);
										g.SetColor(main.AppData.COLOR_FONT_BLACK);
										// Seconds shown as minutes and seconds: 125 gives 2分5秒 and
										// 45 gives 45秒. Every branch pops the font pushed above.
										if (GameDefines.AD_REMAINTIME > 0)
										{
											int aD_REMAINTIME = GameDefines.AD_REMAINTIME;
											int num20 = aD_REMAINTIME / 60;
											int num21 = aD_REMAINTIME % 60;
											if (aD_REMAINTIME / 60 == 0)
											{
												g.DrawString(num21 + "秒", num18 + 2f, num19 + 32f);
											}
											else
											{
												g.DrawString(string.Concat(new object[]
												{
													num20,
													"分",
													num21,
													"秒"
												}), num18 + 2f, num19 + 32f);
											}
											g.PopFont();
										}
										else
										{
											g.DrawString("免费广告", num18 + 2f, num19 + 32f);
											g.PopFont();
											instance.resCom_.DrawSeb(g, num18 + 10f + (float)(this.frame_ / 10 % 2), num19 + 22f, 113, 1);
										}
									}
									if (!flag)
									{
										for (int l = 0; l < 25; l++)
										{
											if (instance.IsTouchGuideVisible(l) && main.AppData.TOUCHGUIDE_PARAMS[l][0] == 1 && main.AppData.TOUCHGUIDE_PARAMS[l][1] == (int)menu2)
											{
												instance.resCom_.DrawSeb(g, num18 + 10f + (float)(this.frame_ / 10 % 2), num19 + 22f, 113, 1);
												break;
											}
										}
									}
								}
							}
						}
					}
					if (flag3)
					{
						this.DrawMenu(g, num15, num16, menu, true);
					}
				}
			}
			finally
			{
				// Always ends the window, and ends GL rendering under the same condition that
				// began it.
				instance2.EndWindow();
				if (!flag)
				{
					g.EndGLRender(false);
				}
			}
		}

		/// <summary>
		/// Draws one button as a frame plus an icon at half scale. A button with no shop items is
		/// drawn in blend mode 3 and is never highlighted or made touchable. A selected button is
		/// scaled by 1.01 and its frame redrawn as a bright overlay; the final PopMatrix balances
		/// that scale.
		/// </summary>
		private void DrawMenu(Graphics g, float x, float y, ShopPanel.Menu menu, bool isSelect = false)
		{
			main.AppData instance = main.AppData.GetInstance();
			int num = instance.resGame_.seb[77].GetBoundingRect()[2];
			int num2 = instance.resGame_.seb[77].GetBoundingRect()[3];
			bool flag = isSelect;
			bool flag2;
			bool flag3 = this.GetShopItems(menu, out flag2) > 0;
			if (!flag3)
			{
				flag = false;
			}
			if (flag)
			{
				g.PushMatrix(Matrix.ScaleTemporary(1.01f, 1.01f, (float)(num / 2), (float)(num2 / 2)));
			}
			if (!flag3)
			{
				g.PushBlendMode(3);
			}
			instance.resGame_.DrawSeb(g, x, y, 78, (int)menu);
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
			instance.resGame_.DrawSeb(g, x + 5f, y + 5f, 79, (int)menu);
			g.PopMatrix();
			if (!flag3)
			{
				g.PopBlendMode();
			}
			// The badge sits in a small bubble that bobs with frame_.
			if (flag2)
			{
				int num3 = (int)x + 53;
				int num4 = (int)y + 23 - this.frame_ / 10 % 2;
				instance.DrawFukidashiWindow(g, (float)num3, (float)num4, 12);
				instance.DrawNew(g, num3 - 13, num4 - 13, 0, 1f);
			}
			if (flag)
			{
				g.PushBlendMode(1, 255, 255, 255, 255);
				g.PushRenderMode(1, 128, 128);
				instance.resGame_.DrawSeb(g, x, y, 78, (int)menu);
				g.PopRenderMode();
				g.PopBlendMode();
				g.PopMatrix();
			}
			// Carries the menu as the component value, which OnTouchEvent passes to Decide.
			if (this.open_ && flag3 && !this.change_ && !this.keyguard_)
			{
				surface.GameView.AddTouch(g, 35, (int)x, (int)y, 68, 44, (int)menu);
			}
			if (this.open_ && !this.change_)
			{
				int touchGuide = instance.GetTouchGuide(1, (int)menu);
				if (instance.IsTouchGuideVisible(touchGuide) && instance.touchGuide_[touchGuide][1] == (int)menu)
				{
					instance.resCom_.DrawSeb(g, x + 10f + (float)(this.frame_ / 10 % 2), y + (float)(num2 / 2) + 2f, 113, 1);
				}
			}
		}

		/// <summary>
		/// Page 0 keeps a fixed order: Car and Item gated by flags, Treasure always, Lottery gated,
		/// FreeMedal unless isHW or Config.PTW, then Back. With every entry present that is 6 rows.
		/// skip shows the panel fully open at once.
		/// </summary>
		public void Open(bool skip = false)
		{
			this.open_ = true;
			this.page_ = 0;
			this.lastTime_ = java.lang.JSystem.CurrentTimeMillis();
			main.AppData instance = main.AppData.GetInstance();
			global::System.Collections.Generic.List<ShopPanel.Menu> list = new global::System.Collections.Generic.List<ShopPanel.Menu>();
			if (instance.Check(256))
			{
				list.Add(ShopPanel.Menu.Car);
			}
			if (instance.Check(512))
			{
				list.Add(ShopPanel.Menu.Item);
			}
			list.Add(ShopPanel.Menu.Treasure);
			if (instance.Check(1024))
			{
				list.Add(ShopPanel.Menu.Lottery);
			}
			if (!main.AppData.isHW && !Config.PTW)
			{
				list.Add(ShopPanel.Menu.FreeMedal);
			}
			list.Add(ShopPanel.Menu.Back);
			this.menus_ = new ShopPanel.Menu[2][];
			this.menus_[0] = list.ToArray();
			this.menus_[1] = new ShopPanel.Menu[]
			{
				ShopPanel.Menu.KaroLand,
				ShopPanel.Menu.Tapjoy,
				ShopPanel.Menu.Back
			};
			if (skip)
			{
				this.openTime_ = 100L;
			}
			this.MENU_MAX = this.menus_[0].Length;
		}

		/// <summary>
		/// skip zeroes openTime_, so the panel disappears on the next frame without sliding out.
		/// </summary>
		public void Close(bool skip = false)
		{
			this.open_ = false;
			this.lastTime_ = java.lang.JSystem.CurrentTimeMillis();
			if (skip)
			{
				this.openTime_ = 0L;
			}
		}

		/// <summary>
		/// Keeps the panel fully open and starts the 500 ms swap; Draw flips page_ when it ends.
		/// </summary>
		private void Change()
		{
			this.change_ = true;
			this.lastTime_ = java.lang.JSystem.CurrentTimeMillis();
			this.openTime_ = 100L;
			this.changeTime_ = 0L;
		}

		public bool IsOpen()
		{
			return this.open_;
		}

		/// <summary>
		/// Returns false for the ids it handles and true for anything else. A panel opens on type 0
		/// and a button acts on type 1, so the release of the opening press is blocked by
		/// keyguard_.
		/// </summary>
		public bool OnTouchEvent(bririlin.unity.surface.TouchEvent e)
		{
			if (!this.open_)
			{
				if (e.component.id == 42)
				{
					if (e.type == 0)
					{
						this.Open(false);
						this.keyguard_ = true;
					}
					return false;
				}
				return true;
			}
			else
			{
				if (e.component.id == 35)
				{
					if (e.type == 1 && !this.keyguard_)
					{
						this.Decide((ShopPanel.Menu)e.component.value);
					}
					return false;
				}
				if (e.component.id == 37)
				{
					if (e.type == 0)
					{
						this.Close(false);
					}
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Clears the menu's touch guide, then dispatches. Back swaps pages instead of closing.
		/// FreeMedal and Tapjoy call ShowJifen and leave the panel open. Any menu that builds a
		/// form pushes it and closes the panel at once.
		/// </summary>
		private void Decide(ShopPanel.Menu menu)
		{
			main.AppData instance = main.AppData.GetInstance();
			int touchGuide = instance.GetTouchGuide(1, (int)menu);
			instance.ClearTouchGuide(touchGuide);
			FormBase formBase = null;
			form.FormManager instance2 = form.FormManager.GetInstance();
			if (menu == ShopPanel.Menu.Car)
			{
				formBase = new form.SubForm(92);
			}
			if (menu == ShopPanel.Menu.Item)
			{
				formBase = new form.SubForm(93);
			}
			if (menu == ShopPanel.Menu.Treasure)
			{
				formBase = new form.SubForm(94);
			}
			if (menu == ShopPanel.Menu.FreeMedal)
			{
				instance.ShowJifen(false);
			}
			if (menu == ShopPanel.Menu.Back)
			{
				this.Change();
			}
			if (menu == ShopPanel.Menu.Friend)
			{
				formBase = new form.SubForm(96);
			}
			if (menu == ShopPanel.Menu.KaroLand)
			{
				instance.On(134217728);
				formBase = new system.form.InstallForm(0);
			}
			if (menu == ShopPanel.Menu.Tapjoy)
			{
				instance.ShowJifen(false);
			}
			if (menu == ShopPanel.Menu.Lottery)
			{
				formBase = new form.SubForm(97);
			}
			if (formBase != null)
			{
				instance2.Push(formBase);
				this.Close(true);
			}
		}

		/// <summary>
		/// Returns the item count, where 0 makes a button unavailable, and sets isNew. Car and Item
		/// forward to AppData categories 0 and 1 when their flags are on, and Treasure always
		/// forwards to category 2. Lottery returns 1 and is new if any limited entry is both shown
		/// and new. KaroLand and FreeMedal return 1 unless isHW, new when no ad time remains. Other
		/// menus return 1, except a flag-gated menu whose flag is off, which returns 0.
		/// </summary>
		public int GetShopItems(ShopPanel.Menu menu, out bool isNew)
		{
			main.AppData instance = main.AppData.GetInstance();
			bool flag = true;
			if (menu == ShopPanel.Menu.Car)
			{
				if (instance.Check(256))
				{
					return instance.GetShopItems(0, out isNew);
				}
				flag = false;
			}
			if (menu == ShopPanel.Menu.Item)
			{
				if (instance.Check(512))
				{
					return instance.GetShopItems(1, out isNew);
				}
				flag = false;
			}
			if (menu == ShopPanel.Menu.Lottery)
			{
				if (instance.Check(1024))
				{
					isNew = false;
					for (int i = 0; i < instance.limitedLotData_.Length; i++)
					{
						if (instance.limitedLotData_[i] != null && instance.limitedLotData_[i].shown_ && instance.limitedLotData_[i].new_)
						{
							isNew = true;
						}
					}
					return 1;
				}
				flag = false;
			}
			if (menu == ShopPanel.Menu.Treasure)
			{
				return instance.GetShopItems(2, out isNew);
			}
			if ((menu == ShopPanel.Menu.KaroLand || menu == ShopPanel.Menu.FreeMedal) && !main.AppData.isHW)
			{
				isNew = (GameDefines.AD_REMAINTIME <= 0);
				return 1;
			}
			isNew = false;
			if (!flag)
			{
				return 0;
			}
			return 1;
		}
	}
}
