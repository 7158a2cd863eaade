using System.Collections.Generic;
using System;
using java;
using game;
using main;
using game.map;
using bririlin.unity.surface;
using bririlin.unity.io;
using bririlin.unity.system.appli;
using bririlin.unity.ui;
using bririlin.unity.util;
using surface;
using bririlin.unity.system;
using data;
using form;
using game.ui;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// タッチ位置を直接的に関数で取得する.
		/// </summary>
		/// <returns>The touch value.</returns>
		/// <param name="type">Type.</param>
		/// <param name="index">Index.</param>
		public override int GetTouchValue (int type, int index)
		{
			type = (int)(type & 0xffff0000);
			switch (type) {
			case 0x00020000:
				{
					return select_;
				}
			case 0x00050000:
				{
					return buildCategory_;
				}
			case 0x00040000:
				{
					return scrollValue_;
				}
			case 0x000c0000:
				{
					return list1_ [0];
				}
			case 0x000d0000:
				{
					return list1_ [1];
				}
			case 0x000e0000:
				{
					return value3_;
				}
			case 0x00110000:
				{
					return list3_ [page_];
				}
			case 0x00150000:
				{
					return select2_;
				}
			case 0x001b0000:
				{
					return select3_;
				}
			case 0x00160000:
				{
					return focus_;
				}
			case 0x001a0000:
				{
					return value1_;
				}
			case 0x1c0000:
				{
					return page_;
				}
			case 0x1d0000:
				{
					// 車とパーツのペアを返す.
					return (int)BitUtil.Join ((byte)selects_ [0], (byte)selects_ [1]);
				}
			}
			return base.GetTouchValue (type, index);

		}

		/// <summary>
		/// タッチイベント処理.
		/// </summary>
		/// <param name="e">E.</param>
		public override bool OnTouchEvent (bririlin.unity.surface.TouchEvent e)
		{
			if (GameDefines.ShowUGUIChange) {
				return false;
			}
			if (popupPanel_ != null && !popupPanel_.OnTouchEvent (e)) {
				if (!Active () && !popupPanel_.IsOpen ()) {
					return Pop ();
				}
				return false;
			}
			if (swipeBox2_ != null && !swipeBox2_.OnTouchEvent (e)) {
				return false;
			}
			if (swipeBox_ != null && !swipeBox_.OnTouchEvent (e)) {
				return false;
			}
			if (IsMenu () && type_ != 5) {
				if (apdat_.frmGame_.OnTouchFactoryInfo (e) == false) {
					if (apdat_.IsTopForm (this) == false) {
						apdat_.RemoveAllMenuForms ();
					}
					return false;
				}
				else if (apdat_.frmGame_.OnTouchShopPanel (e) == false) {
					if (apdat_.IsTopForm (this) == false) {
						apdat_.RemoveAllMenuForms ();
					}
					return false;
				}
			}

			if (e.component.id == TYPE_MEMBER_MENU && e.type == 5) {
				if (!apdat_.CheckAlreadyEvent (478)) {
					apdat_.ExecEvent (478);
				} else {
					Push (new SubForm (TYPE_SHARE));
					return Pop ();
				}
			}

			if (e.component.id == TYPE_OFFER) {
				switch (e.type) {
				case 2:
				case 1:
					view_.Set (e.component.value, e.component);
					if (e.type == 1) {
						int id = list1_ [select_];
						if (id >= 0) {
							list2_ [select_] = e.component.option.args [0];
						}
					}
					break;

				}
				return false;
			}

			if (e.component.id == TYPE_GARAGE && e.type == 5) {
				const int id = 0x0000FFFF;
				int carIndex = e.component.value & id;
				if (0 <= carIndex && carIndex < apdat_.garage_.Count) {
					Car c = apdat_.garage_ [carIndex];
					if (c.nitro_ == 0 && apdat_.GetNitro () <= 0) {
						Toast.Add (LT ("補充出来るナイトロがありません"), Graphics.GetColorOfRGB (0, 255, 255));
					} else if (c.nitro_ < c.GetNitroMax () && apdat_.GetNitro () > 0) {// 足りない.足す.
						int supply = AppData.ClampMax (c.GetNitroMax () - c.nitro_, apdat_.GetNitro ());
						if (supply > 0) {
							nitroAnimationTime_ = java.lang.JSystem.CurrentTimeMillis ();
							nitroAnimCar_ = c;
							nitroAnimValue_ = c.nitro_;
							c.nitro_ += supply;
							apdat_.SubNitro (supply);
							Toast.Add (LT ("ナイトロを補充しました"), Graphics.GetColorOfRGB (0, 255, 255));
							apdat_.PlaySe (TYPE_SCRAP);
							apdat_.save_.ints [TYPE_USE_TOOL] = 0;
						}
					} else {
						int supply = AppData.ClampMax (c.nitro_, apdat_.GetNitroMax () - apdat_.GetNitro ());
						if (supply > 0) {
							nitroAnimationTime_ = java.lang.JSystem.CurrentTimeMillis ();
							nitroAnimCar_ = c;
							nitroAnimValue_ = c.nitro_;
							c.nitro_ -= supply;
							apdat_.AddNitro (supply);
							Toast.Add (LT ("ナイトロを回収しました"), Graphics.GetColorOfRGB (0, 255, 255));
							apdat_.PlaySe (TYPE_LEVELUP_MACHINE_PARTS);
							apdat_.save_.ints [TYPE_USE_TOOL] = 0;
						}
					}
				}
			}

			if (e.component.id == TYPE_SALE_CAR && e.type == 5) {
				// 売上で回収.
				int fuelSum = 0;
				int nitroSum = 0;
				foreach (Building b in apdat_.mapFactory_.modelBuildings_[216]) {
					if (b != null && !b.IsConstructing () && !b.isUpgrade_) {
						fuelSum += b.stock_;
					}
				}
				foreach (Building b in apdat_.mapFactory_.modelBuildings_[217]) {
					if (b != null && !b.IsConstructing () && !b.isUpgrade_) {
						nitroSum += b.stock_;
					}
				}
				if (fuelSum <= 0 && nitroSum <= 0) {
					Toast.Add (LT ("回収できる量が溜まってません"), Toast.COLOR_RED);
				} else {
					fuelSum = AppData.ClampMax (fuelSum, apdat_.GetFuelMax () - apdat_.GetFuel ());
					nitroSum = AppData.ClampMax (nitroSum, apdat_.GetNitroMax () - apdat_.GetNitro ());
					string bonus = "";
					if (fuelSum > 0) {
						bonus += LT ("燃料+<0>", Comma (fuelSum));
					}
					if (nitroSum > 0) {
						if (bonus.Length > 0) {
							bonus += " ";
						}
						bonus += LT ("ﾅｲﾄﾛ+<0>", Comma (nitroSum));
					}
					if (bonus.Length <= 0) {
						Toast.Add (LT ("タンクが満杯です"), Toast.COLOR_RED);
					} else {
						Toast.Add (bonus, Toast.COLOR_AQUA);
					}

					if (fuelSum > 0) {
						apdat_.PlaySe (TYPE_TUNEUPD_PARTS);
						apdat_.AddFuel (fuelSum);
						foreach (Building b in apdat_.mapFactory_.modelBuildings_[216]) {
							if (b != null && !b.IsConstructing () && !b.isUpgrade_) {
								int save = AppData.ClampMax (b.stock_, fuelSum);
								b.stock_ -= save;
								fuelSum -= save;
								if (fuelSum <= 0) {
									break;
								}
							}
						}
					}
					if (nitroSum > 0) {
						apdat_.PlaySe (TYPE_LEVELUP_MACHINE_PARTS);
						apdat_.AddNitro (nitroSum);
						foreach (Building b in apdat_.mapFactory_.modelBuildings_[217]) {
							if (b != null && !b.IsConstructing () && !b.isUpgrade_) {
								int save = AppData.ClampMax (b.stock_, nitroSum);
								b.stock_ -= save;
								nitroSum -= save;
								if (nitroSum <= 0) {
									break;
								}
							}
						}
					}
				}
			}
			if (type_ == TYPE_ITEM_SHOP && e.component.id == 11 && e.type == 0) {
				int itemIndex = e.component.value & 0xffff;
				List<DataPack> selectedItems = dataTable_ [page_].List;
				if (itemIndex < selectedItems.Count) {
					DataPack dp = selectedItems [itemIndex];
					if (dp.type_ == 4) { //アイテムを選択した時.
						ItemData id = dp.Get<ItemData> ();
						if (id.category_ == 7) {
							if (!apdat_.CheckAlreadyEvent (436)) {
								apdat_.ExecEvent (436);
							}
						}
					}
				}
			}
			if (e.component.id == TYPE_EMPROY_GROUP && e.type == 5) {
				int subtype = -1;
				if (e.component.value == 2) {
					subtype = 0;
				}
				if (e.component.value == 3) {
					subtype = 1;
				}
				if (e.component.value == 4) {
					subtype = 2;
				}
				if (subtype != -1) {
					SubForm sf = new SubForm (TYPE_GROUPINFO);
					sf.value1_ = subtype;
					Push (sf);
					return Pop ();
				}

				if (e.component.value == 13) {
					dialog_ = new SubForm (TYPE_EVOLUTION_WINDOW);
					if (car_ != null) {
						dialog_.data_ = new DataPack (car_);
					} else {
						dialog_.data_ = new DataPack (parts_);
					}
					return Push (dialog_);
				}
			}

			if (e.component.id == TYPE_EVOLUTION_GROUP && e.type == 0) {
				mode_ = 2;
				frame_ = 0;
				lotMan_.category_ = lotMan_.categories_ [e.component.value].category_;
				List<LotData> ld = new List<LotData> ();
				foreach (LotData l in apdat_.lotData_) {
					if (l != null && l.category_ == lotMan_.category_) {
						ld.Add (l);
					}
				}
				lotMan_.lotteries_ = ld.ToArray ();
				swipeBox_ = new SwipeBox ();
				swipeBox_.Init (TYPE_COMPOSE_MATERIAL, TYPE_LEVELUP_MACHINE_PARTS, lotMan_.lotteries_.Length, 0, true);
			}
			//チャレンジ.
			if (e.component.id == TYPE_SCRAP && e.type == 5) {
				if (type_ == TYPE_LOTTERY) {
					LimitedLotteryData llotData = apdat_.limitedLotData_ [e.component.value];
					if (llotData.banner_ [0].type_ == 0) {
						SubForm modelInfo = new SubForm (TYPE_MODELCAR_INFO);
						modelInfo.list1_ = new int[llotData.contents_.Length];
						for (int Lcnt = 0; Lcnt < modelInfo.list1_.Length; Lcnt++) {
							modelInfo.list1_ [Lcnt] = llotData.contents_ [Lcnt] [0];
						}
						return Push (modelInfo);
					}
					if (llotData.banner_ [0].type_ == 3) {
						ItemData tgtItem = apdat_.itemData_ [llotData.contents_ [0] [0]];
						if (tgtItem.category_ == 12) {
							ChipModel chipModel = apdat_.chipModels_ [tgtItem.execsScript_ [0] [1]];
							SubForm modelInfo = new SubForm (TYPE_BUILD_INFO);
							modelInfo.list1_ = new int[]{ chipModel.id_ };
							modelInfo.chipModel_ = chipModel;
							modelInfo.arg1_ = 1;
							return Push (modelInfo);
						}
					}
				} else {
					SubForm newScreen = new SubForm (TYPE_LOTTERY);
					return Push (newScreen);
				}
			}
		
			if (e.component.id == TYPE_MEMBER && e.type == 5) {
				ItemData id = apdat_.itemData_ [e.component.value];
				if (id.productId_ != -1) {
					if (!AppData.FCMisCanBuying (AppData.FCMgetpjprice (id.name_))) {
					} else {
						BuyBillingItem (apdat_.itemData_ [e.component.value]);
					}
				} else {
					SubForm item = null;
					if (id.saleShop_ == 0) {
						item = new SubForm (TYPE_CAR_SHOP);
					}
					if (id.saleShop_ == 1) {
						item = new SubForm (TYPE_ITEM_SHOP);
					}
					if (id.saleShop_ == 2) {
						item = new SubForm (TYPE_TREASURE_SHOP);
					}
					item.itemData_ = id;
					return Push (item);
				}
			}

			if (e.component.id == TYPE_LAYOFF && e.type == 5) {
				Push (new SubForm (TYPE_ACTIVITY));
				return Pop ();
			}

			#if UNITY_ANDROID
			if (e.component.id == TYPE_ENTRY_MENU && e.type == 5) {
				switch (e.component.value) {
				case (100):
					if (!AppData.FCMisCanBuying (12)) {
					} else {
						system.billing.ui.BillingItem item = system.billing.ui.BillingManager.GetInstance ().GetItem (0);
						BuyBillingItem (item);
					}
					break;
				case (101):
					Main.GetInstance ().OpenImg (OpenUGUIType.Vip);
					break;
				case (102):

					try {
						string requestSite = GameDefines.PHP_Server_Name + "/android/gm132/cgi/BtSiteClick.php?pid=" + GameDefines.GAME_ID;
						int increase = 0;
						if (!UnityEngine.PlayerPrefs.HasKey("Zhoubian_IsClick"))
						{
							increase = 1;
							UnityEngine.PlayerPrefs.SetInt("Zhoubian_IsClick",1);
						}
						string siteChannel = "&channel=" + ThirdPartyPlatform.ChannelId;
						string siteplayerid = "&roleid=" + Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID;
						string siteBtId = "&buttonid=" + GameDefines.BtId;
						string siteIncreate = "&increase_P=" + increase;
						Http.Connect (requestSite + siteChannel + siteplayerid + siteBtId + siteIncreate);
					}catch (System.Exception) {
					}

					UnityEngine.Application.OpenURL (GameDefines.ZhoubianSite);
					break;
				case (103):
					Main.GetInstance ().OpenImg (OpenUGUIType.Weixin);
					break;
				}
			}
			#endif
			if (e.component.id == TYPE_OFFERLIST && e.type == 5) {
				int type = e.component.value;
				BririlinBase sum = BririlinBase.GetInstance ();
				if (type == 1000) {
					string url = "http://publisher.example";
					Canvas.OpenBrowser (url);
				} else {
					string pkgName = null;
					foreach (GameAppli app in sum.GetAppList (true, true)) {
						if (app.Pid == type) {
							pkgName = app.AndPkg;
							break;
						}
					}
					if (pkgName != null) {
						string url = "market://details?id=" + pkgName + "&referrer=" +
                            "utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3Dpaddock2_ja_pirateship%26utm_campaign%3Dmapchip";
						Canvas.OpenBrowser (url);
					}
				}
			}
			return base.OnTouchEvent (e);
		}

		/// <summary>
		/// Gets the hash code.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		/// <summary>
		/// Draws the parts table.
		/// </summary>
		/// <param name="g">Screen.</param>
		/// <param name="wnd">Window.</param>
		/// <param name="cateId">IDx.</param>
		/// <param name="list">List.</param>
		/// <param name="pageId">Page identifier.</param>
		private void DrawPartsTable (Graphics g, int[] wnd, int cateId, java.util.Vector list, int pageId)
		{
			DrawPartsTable (g, wnd, cateId, list, pageId, null);
		}

		/// <summary>
		/// Draws the parts table.
		/// </summary>
		/// <param name="g">Screen.</param>
		/// <param name="wnd">Window.</param>
		/// <param name="cateId">IDx.</param>
		/// <param name="list">List.</param>
		/// <param name="pageId">Page identifier.</param>
		/// <param name="equipCar">Car.</param>
		private Parts DrawPartsTable (Graphics g, int[] wnd, int cateId, java.util.Vector list, int pageId, Car equipCar)
		{
			int lineH = 20;

			int x3 = wnd [9] + 10;
			int x4 = TYPE_TRAINING;
			int shortpar = -1;
		
			wnd [7] += 2;
			DrawScroll (g, wnd, list.Size (), 5, 0, 0x00020000);
			wnd [7] -= 2;
			int py;
			int x5 = x4;

			py = GetBoxHeaderY (wnd [6]);
			g.SetColor (TYPE_OFFER, 100, 200);
			if (cateId == -1) {
				g.DrawString (LT ("全て"), wnd [9], py);
			} else {
				PartsTypeData pa = apdat_.partsTypeData_ [list1_ [page_]];
				apdat_.resCom_.DrawSeb (g, wnd [9], py - 2, 8, pa.icon_);
				g.DrawString (pa.name_, wnd [9] + 20, py);
			}

			g.SetColor (TYPE_OFFER, 100, 200);
			g.DrawString (LT ("重さ"), wnd [7] - 10 + 3, py, 4);

			py = wnd [6] + 7;

			if (equipCar != null && list.Size () == 0) {
				g.SetColor (TYPE_OFFER, 100, 200);
				g.DrawString (LT ("装着可能なパーツがありません"), 120, py, 2);
				surface.GameView.AddTouch (2, 22);
			}

			{
				for (int i = scrollValue_; i < scrollValue_ + 5; i++) {
					if (i >= list.Size ()) {
						break;
					}
					DataPack d = (DataPack)list.ElementAt (i);
					Parts r = d.Get<Parts> ();
					Car c = d.Get<Car> ();
					if (c != null) {
						int tx = wnd [9] + 5;
						int tw = wnd [7] - 5;
						g.SetColor (Graphics.GetColorOfRGB (255, 200, 100));
						g.FillRect (tx, py - 3, tw - tx, 16f);
						g.SetColor (TYPE_OFFER, 100, 200);
						g.DrawString (LT ("<0> のﾊﾟｰﾂ", c.name_), wnd [9] + 30, py - 1);
						g.SetColor (TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT);
						g.DrawLine (tx, py + 13, tw - 1, py + 13, 1);
					} else {
						int px = x3 + 20;
						int tx = px;
						int tw = wnd [7] - 10;
						if (select_ == i) {
							g.SetColor (main.AppData.COLOR_SELECT_BG);
							g.FillRect (tx - 1, py - 1, tw - tx + 2, 14f);
						}
						surface.GameView.AddTouch (g, 11, tx - 1, py - 1, tw - tx + 2, 14, 0x00020000 | (int)i);
					
						bool sliver = false;
						int fontColor = (select_ == i) ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB (30, 30, 30);
						if (type_ == TYPE_COMPOSE_PARTS_SELECT && r != null && !r.HasLevel ()) {
							sliver = true;
							fontColor = Graphics.GetColorOfRGB (TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
						}
						if (r == null) {
							g.SetColor (fontColor);
							g.DrawString (LT ("[パーツを外す]"), 120, py, 2);
						} else {
							if (car_ != null && car_.IsPartsBonus (r)) {
								apdat_.resCom_.DrawSeb (g, wnd [7] - 8, py, TYPE_COMPOSE_CAR_SELECT, 0);
							}
							apdat_.DrawIcon (g, x3, py - 2, r, true, true, 50);
							g.SetColor (fontColor);
							if (pageId == 0) {
								g.DrawString (new DataPack (r), px, py, 0);
								if (type_ == TYPE_EQUIP_PARTS) {
									g.DrawString (apdat_.GetWeight (r.GetWeight (), 2), wnd [7] - TYPE_SPONSOR_PAY, py, 4);
								} else {
									g.DrawString (apdat_.GetWeight (r.GetWeight (), 2), wnd [7] - 10, py, 4);
								}
							} else if (pageId == 1) {
								if (r.GetPartsType ().id_ == 10) {
									g.DrawString (new DataPack (r), x3 + 20, py, 0);
								}
						
								px = wnd [7] - TYPE_GETITEM;
								g.DrawString (apdat_.GetWeight (r.GetWeight (), 2), px, py, 4);
								px -= x5;
								PartsTypeData tpd = r.GetPartsType ();
							}

							if (ary3_ != null && ary3_.Contains (r)) {
								apdat_.resCom_.DrawSeb (g, wnd [7] - 8, py, TYPE_COMPOSE_PARTS_SELECT);
							}
						}

						if (select_ == i) {
							apdat_.resCom_.seb [1].Draw (g, x3 - 10, py + 6, apdat_.resCom_.img, -1);
						}
					}
					py += lineH;
				}
			}

			const int padding = 10;
			py = wnd [8] - TYPE_LEVELUP;
			g.SetColor (AppData.COLOR_RULED_LINE);
			g.DrawLine (wnd [9] + 2, py, wnd [7] - 3, py, 1);
			py += padding - 4;
			Parts p1 = null;
			if (0 <= select_ && select_ < list.Size ()) {
				DataPack d = (DataPack)list.ElementAt (select_);
				p1 = d.Get<Parts> ();
				DrawPartsInfo (g, wnd [9] + 5, py, wnd [10] - 10, p1, null, true, 10);
			}
			return p1;
		}

		public void DrawItemInfo (Graphics g, int x, int y, int width, ItemData item)
		{
			int va = 0;
			int mx = -1;
			ItemData msg = null;
			if (item.Check (4)) {
				g.PushFont (10);
				g.SetColor (TYPE_OFFER, 100, 200);
				g.DrawString (LT ("好相性"), x + 5, y);

				int fx = x + TYPE_TRAINING;
				foreach (int[] condtion in item.composeCompatible_) {
					if (condtion [1] != 1) {
						continue;
					}
					string str = string.Empty;
					float retios = 0.875f;
					g.PushMatrix (Matrix.ScaleTemporary (retios, retios, 0f, 0f));
					if (condtion [0] == -1) {
						str = LT ("車");
						apdat_.resCom_.DrawSeb (g, fx, y - 2.5f, 8, 20);
						fx += (int)(19f * retios) + 2;
					} else {
						str = apdat_.partsTypeData_ [condtion [0]].name_;
						apdat_.resCom_.DrawSeb (g, fx, y - 2.5f, 8, apdat_.partsTypeData_ [condtion [0]].icon_);
						fx += (int)(16f * retios) + 2;
					}
					g.PopMatrix ();

					g.SetColor (30, 30, 30);
					g.DrawText (str, fx, y, 30f);
					fx += g.StringWidth (str) + 5;
				}

				g.PopFont ();
			} else if (item.category_ == 6) {
				int nextFuel = AppData.ClampMax (item.data_ [0] [0] * apdat_.GetFuelMax () / 100, apdat_.GetFuelMax () - apdat_.GetFuel ());
				int space = TYPE_BUILD_LIST;
				int len = x + width - 5 - space;
				apdat_.DrawSebGauge (g, space, y - 2, len, TYPE_RECEIVED_INSTALLBONUS, apdat_.GetFuel () + nextFuel, apdat_.GetFuelMax (), 0, 3);
				va = apdat_.GetFuel () + nextFuel;
				mx = apdat_.GetFuelMax ();
				msg = apdat_.itemData_ [3];
			} else if (item.category_ == 7) {
				int nextNitro = AppData.ClampMax (item.data_ [0] [0] * apdat_.GetNitroMax () / 100, apdat_.GetNitroMax () - apdat_.GetNitro ());
				int space = TYPE_BUILD_LIST;
				int len = x + width - 5 - space;
				apdat_.DrawSebGauge (g, space, y - 2, len, TYPE_RECEIVED_INSTALLBONUS, apdat_.GetNitro () + nextNitro, apdat_.GetNitroMax (), 0, 4);
				va = apdat_.GetNitro () + nextNitro;
				mx = apdat_.GetNitroMax ();
				msg = apdat_.itemData_ [4];
			} else if (item.category_ == 15) {
				int nextGrain = AppData.ClampMax (item.data_ [0] [0] * apdat_.GetGrainMax () / 100, apdat_.GetGrainMax () - apdat_.GetGrain ());
				int space = TYPE_BUILD_LIST;
				int len = x + width - 5 - space;
				apdat_.DrawSebGauge (g, space, y - 2, len, TYPE_RECEIVED_INSTALLBONUS, apdat_.GetGrain () + nextGrain, apdat_.GetGrainMax (), 0, 5);
				va = apdat_.GetGrain () + nextGrain;
				mx = apdat_.GetGrainMax ();
				msg = apdat_.itemData_ [5];
			} else if (item.saleStartDate_ != -1) {
				g.PushFont (10);
				int[] date2 = apdat_.GetCalendar (item.saleLastDate_, false);
				g.SetColor (30, 30, 30);
				g.DrawString (LT ("販売期間:") + LT ("<0>年<1>月<2>日まで", "" + date2 [0] + "\t" + date2 [1] + "\t" + date2 [2]), x + 5, y);
				g.PopFont ();
			}

			if (mx != -1) {
				int w = main.Util.GetNumFigures (mx);
				w += (w - 1) / 3;
				w = w * 2 + 1;
				float r = AppData.ClampMax (100f / (w * apdat_.resCom_.seb [102].GetBoundingRect (0) [2]), 1f);
				if (msg != null) {
					va = (int)AppData.ChangeMeasurementSystem (va, msg.unit_);
					mx = (int)AppData.ChangeMeasurementSystem (mx, msg.unit_);
				}
				g.PushMatrix (Matrix.ScaleTemporary (r, r, 0f, 0f));
				apdat_.DrawNumFuelMax (g, va, mx, 125f, y + 1f, item, 4);
				g.PopMatrix ();
			}
		}

		public void DrawPartsInfo (Graphics g, int x, int y, int width, Parts parts, PartsData data = null, bool explain = false, int padding = 10)
		{
			g.PushFont (10);
			// 攻～圧のあたり.
			int x1 = x + 30 + 9; //左横の横幅.	
			int x2 = x + width - 4;
			int[][] pos = drawPartsInfo_pos;
			if (parts == null && data == null) {
				g.PopFont ();
				return;
			}
			if (parts != null) {
				data = parts.GetData ();
			}
			PartsTypeData tpd = data.GetPartsType ();
			for (int i = 0; i < pos.Length; i++) {
				int[] ret = apdat_.GetEvenlyDivisionArea (x1, x2, padding, i, 3);
				if (i == 0) {
					ret [1] += 3; // 攻  (32*3 - padding*2) / 3.
				}
				if (i == 1) {
					ret [0] += 3; //  輪
					ret [1] += 6;
				}
				if (i == 2) {
					ret [0] += 6;
				}
				java.lang.JSystem.Arraycopy (ret, 0, pos [i], 0, 2);
			}

			int drawX = x + 1 + 15; // バーの幅．
			int drawY = y;                                           //目盛りより下の文字の高さ.
			g.SetColor (30, TYPE_RIVALRACE_RESULT, TYPE_COMPOSE_EXECUTE);
			g.FillRect (drawX - 15 - 1, drawY - 0.5f, 32f, 11f);
			g.SetColor (255, 255, 255);
			g.DrawText (tpd.name_, drawX - 16, drawY, 32f, 2);

			DrawPartsSpeckInfo (g, x1, y, x2 - x1, parts, data, padding);

			if (explain) {
				g.SetColor (TYPE_OFFER, 100, 200);
				g.DrawString2 (parts != null ? parts.GetExplain () : data.explain_, x + width / 2, y + 16, 2);
			}
			g.PopFont ();

		}

		/// <summary>
		/// Draws the parts speck info.
		/// </summary>
		/// <param name="g">G.</param>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="width">Width.</param>
		/// <param name="parts">Parts.</param>
		/// <param name="data">Data.</param>
		/// <param name="padding">Padding.</param>
		public void DrawPartsSpeckInfo (Graphics g, int x, int y, int width, Parts parts, PartsData data = null, int padding = 10)
		{
			if (parts == null && data == null) {
				return;
			}
			if (data == null) {
				data = parts.GetData ();
			}
			int[][] pos = drawPartsInfo_pos;
			for (int i = 0; i < pos.Length; i++) {
				int[] ret = apdat_.GetEvenlyDivisionArea (x, x + width, padding, i, 3);
				if (i == 0) {
					ret [1] += 3;
				}
				if (i == 1) {
					ret [0] += 3;
					ret [1] += 6;
				}
				if (i == 2) {
					ret [0] += 6;
				}
				java.lang.JSystem.Arraycopy (ret, 0, pos [i], 0, 2); // 'pos'が2次配列.
			}
			if (data.displayPerformances_.Length > 0) {
				int py = y;
				PartsTypeData tpd = data.GetPartsType ();
				for (int i = 0; i < data.displayPerformances_.Length; i++) {
					bool bl = DrawPartsPerfomanceInfo (g, pos [i] [0], py, pos [i] [1] - pos [i] [0], data.displayPerformances_ [i], parts, data, padding);
					if (!bl) {
						break;
					}
				}
			}
			g.SetColor (AppData.COLOR_LINE);
			g.FillRect (pos [2] [1] - 36, y, 2f, 10f);
			int nn = parts != null ? parts.GetFuelCost (-1) : data.GetFuelCost (1);
			g.SetColor (30, 30, 30);
			g.DrawString (Comma (AppData.ChangeMeasurementSystem (nn, apdat_.itemData_ [3].unit_)), pos [2] [1], y, 4);
		}

		/// <summary>
		/// Draws the parts perfomance info.
		/// </summary>
		/// <returns><c>true</c>, if parts perfomance info was drawn, <c>false</c> otherwise.</returns>
		/// <param name="g">Screen.</param>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="width">Width.</param>
		/// <param name="index">Index.</param>
		/// <param name="parts">Parts.</param>
		/// <param name="data">Data.</param>
		/// <param name="padding">Padding.</param>
		public bool DrawPartsPerfomanceInfo (Graphics g, int x, int y, int width, int index, Parts parts, PartsData data = null, int padding = 10)
		{
			int py = y;
			if (data == null) {
				data = parts.GetData ();
			}
			int perKind = data.performance_ [index] [0];
			if (data.performance_.Length >= 3) {
				// グリップはそのまま表示.
				if (perKind == 12 || perKind == 13 || perKind == 15 || perKind == 14) {
					DrawPartsGrip (g, x + width + 2, y - 1, parts, data, 0, 4, 0.85714287f);
					return false;
				}
			}
			g.SetColor (TYPE_OFFER, 100, 200);
			g.DrawString (PartsData.PERNAMES [perKind], x, py);

			g.SetColor (30, 30, 30);
			int pv = 0;
			if (parts != null) {
				pv = parts.GetPerformance (perKind);
			} else {
				pv = data.GetPerformance (perKind);
			}
			// 'GetPerformanceParam'は性能タイプと値プラスかマイナスで数値の返しを変えてる.
			if ((PartsData.GetPerformanceParam (perKind, 5) == 1) == pv < 0) {
				g.SetColor (255, 0, 0);
			}
			if (parts != null) {
				g.DrawString (parts.GetPerformanceText (perKind), x + width, py, 4);
			} else {
				g.DrawString (data.GetPerformanceText (perKind), x + width, py, 4);
			}
			return true;
		}

		/// <summary>
		/// グリップ情報.
		/// </summary>
		public void DrawPartsGrip (Graphics g, int x, int y, Parts parts, int margin = 0, int anchor = 0, float scale = 0.85714287f)
		{
			DrawPartsGrip (g, x, y, parts, parts.GetData (), margin, anchor, scale);
		}

		private void DrawPartsGrip (Graphics g, int x, int y, Parts parts, PartsData data, int margin, int anchor, float scale)
		{
			int num = 0;
			int fn = -1;
			for (int cnt = 0; cnt < data.performance_.Length; cnt++) {
				int perKind = data.performance_ [cnt] [0];
				if (perKind == 12 || perKind == 13 || perKind == 15 || perKind == 14) {
					num++;
					if (fn == -1) {
						fn = cnt;
					}
				}
			}
			int snx = (int)(14f * scale + 0.1f);
			int px = snx + margin;
			for (int cnt = 0; cnt < num; cnt++) {
				int iidx = fn + cnt;
				int perKind = data.performance_ [iidx] [0];
				int grType = perKind - 12;
				int pv = 0;
				if (parts != null) {
					pv = parts.GetPerformance (data.performance_ [iidx] [0]);
				} else {
					pv = data.GetPerformance (data.performance_ [iidx] [0]);
				}
		
				int tx = x;
				if (BitUtil.Check (anchor, 4)) {
					tx -= snx + (num - 1) * px;
				}
				tx += cnt * px;
				int ty = y;
				// アイコン描画
				g.PushMatrix (Matrix.ScaleTemporary (scale, scale, 0f, 0f));
				apdat_.resCom_.DrawSeb (g, tx, ty, TYPE_ANALYSIS_GROUP, grType);
				g.PopMatrix ();
				if (pv < 0) {
					ty += loopCounter_ / 10 % 2;
				} else {
					ty -= loopCounter_ / 10 % 2;
				}
				for (int i = (Math.Abs (pv) + 9) / 10, j = 0; j < i; j++) {
					apdat_.resCom_.DrawSebAnchor (g, tx + 9.5f + (snx - 12) / 2 - (i - 1) * 4 / 2 + j * 4,
						ty + 1 + (snx - 12) / 2, TYPE_RACE_READY_RETRY, pv > 0 ? 0 : 1, 4);
				}
			}
		}
		
		public void DrawCarKitInfo (Graphics g, int x, int y, int width, CarKit kit, int padding = 5)
		{
			g.PushFont (10);
			int x1 = x;
			int x2 = x + width;
			int[] speckNames = new int[] {
				0,
				1,
				2,
				3,
			};
			for (int i = 0; i < speckNames.Length; i++) {
				int[] pos = apdat_.GetEvenlyDivisionArea (x1, x2, padding, i, speckNames.Length);
				int speck = speckNames [i];
				g.SetColor (TYPE_OFFER, 100, 200);
				g.DrawString (CarData.SPECKNAMES2 [speck], pos [0], y);
				g.SetColor (30, 30, 30);
				g.DrawString (kit.GetCar ().GetSpeck (speck, true, true), pos [1], y, 4);
			}
			g.PopFont ();
		}
	}
}
