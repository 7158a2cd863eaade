/*
 * Draws one frame of a shop list window for the car, item, treasure and pawn shop modes of the sub
 * form. A window frame is drawn first, and the cell geometry that DrawWindow returns positions
 * everything else. Then comes a scrolling list of the current page's entries, one 20-pixel row
 * each, with a touch region, icon, name and price or count. Below the list is a detail panel for
 * the selected row. Drawing also sets the read flags on shown entries, outside the pawn shop, so
 * the "new" marks depend on this pass having run.
 */
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.surface;
using data;
using game;
using main;
using system;
using system.billing;
using system.billing.ui;
using system.form;
using System.Collections.Generic;
using surface;
using game.ui;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		private void TYPE_CAR_SHOP_Draw(Graphics g)
		{
			string title = string.Empty;

			if (type_ == TYPE_CAR_SHOP) title = LT("カーショップ");
			if (type_ == TYPE_ITEM_SHOP) title = LT("アイテムショップ");
			if (type_ == TYPE_TREASURE_SHOP) title = LT("お宝ショップ");
			if (type_ == TYPE_PAWN_SHOP) title = LT("買取");
			
			int windowPosY = 217;

            if (arg1_ != 0)
            {
                // When arg1_ is set, the window moves up 20 pixels for each visible slot the first
                // page cannot fill. For example, scrollMax_ 8 and 5 entries give 217 - 3*20 = 157.
                windowPosY -= (scrollMax_ - dataTable_[0].List.Count) * 20;
            }
			// The title style is switched only around DrawWindow and reset to 0 right after, so
			// later windows keep the default style.
			if (type_ == SubForm.TYPE_TREASURE_SHOP) apdat_.SetWindowTitle(1);
			int[] ws = DrawWindow(g, 218, windowPosY, title, 8, 32 , 21, 4);
			if (type_ == SubForm.TYPE_TREASURE_SHOP) apdat_.SetWindowTitle(0);

			int listTabId = dataTable_[page_].Id;
			List<DataPack> items = dataTable_[page_].List;

			bool isSeenItem = type_ != TYPE_PAWN_SHOP;

			int x = ws[9] + 10;
			int y = GetBoxHeaderY(ws[6]);
			
			// The background sprite and the swipe box are both clipped to the list area, which
			// runs from ws[3], ws[0] to the header row at ws[6].
			g.PushImageClip(ws[3] - 1, ws[0] + 1, ws[4] + 2, ws[6] - ws[0] - 1);
			apdat_.resCom_.DrawSeb(g, ws[3] - 1, ws[0] + 1, 111, type_ == SubForm.TYPE_TREASURE_SHOP ? 1 : 0);
			g.PopImageClip();
			
			g.PushClip(ws[3] - 1, ws[0] + 1, ws[4] + 2, ws[6] - ws[0] - 1);
			swipeBox_.Draw(g, ws[3], ws[0], ws[4], ws[6] - ws[0], null);
			g.PopClip();
			
			DrawSwipeScroll(g, ws, swipeBox_);
			DrawScroll(g, ws, items.Count, scrollMax_, 0, 131072);

			//アイテムの価格桁数(全リストみて最大の桁数を取得する)
			int max_priceKeta = 1;
			foreach (DataPack d in items)
			{
				int price2;
				int value;
				GetPrice(d, out price2, out value);
				if (price2 > 0 && max_priceKeta < Util.GetNumFigures(price2))
				{
					max_priceKeta = Util.GetNumFigures(price2);
				}
				if (value > 0 && max_priceKeta < Util.GetNumFigures(value))
				{
					max_priceKeta = Util.GetNumFigures(value);
				}
			}
			
			y = ws[6] + 8;
			// Only rows from scrollValue_ onward are drawn, at most scrollMax_ of them. The loop
			// stops early at the end of the list.
			for (int i = scrollValue_ ; i < scrollValue_ + scrollMax_; i++)
			{
				if (i >= items.Count) break;
				DataPack item = items[i];
				bool isSelected = select_ == i;
				int ed = ws[7] - 10;
				int rightx = ws[7] - 10;
				int fcol = isSelected ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
				int xxx;
				if (isSelected){
					xxx = x + 20;
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(xxx - 1, y - 1, ed - xxx + 2, 14);
				}
					
				// A row is disabled when it is a billing product and Config.PTW is off, or when it
				// is the type 6 entry with value 0. Disabled rows still get a touch region, but
				// with a null option.
				bool isEnable = true;
				if (item.type_ == 4){
					ItemData dd = item.Get<ItemData>();
					if (dd.productId_ != -1 && !bririlin.common.cfg.Config.PTW){
						isEnable = false;
					}
				}
				if (item.type_ == 6 && item.Get<int>() == 0){
					isEnable = false;
				}
					
				// The touch id is the row index OR'd into 131072, the same base passed to
				// DrawScroll above.
				surface.GameView.AddTouch(g, 11, x + 20 - 1, y - 1, ed - (x + 20) + 2, 14, 131072 | i, isEnable ? TouchOption.Create(16) : null);
					
				long sellPrice = 0;
				int medalValue = 0;
				int price = 0;
				bool isLocked = false;
					
				sellPrice = GetPrice(item, out price, out medalValue);
					
				BillingItem bitem = null;
					
				g.PushFont(10);
					
					
				sellPrice = GetPrice(item, out price, out medalValue);
				bool newr = false;
				// Type 6 entries are fixed action rows: 0 shows the store's total and maximum, and
				// 1 shows a text link.
				if (item.type_ == 6 && item.Get<int>() == 0)
				{//持ち物売却
					apdat_.resGame_.DrawSeb(g, x - 4, y - 1, 80);
					g.SetColor(fcol);
					g.DrawString(LT("持ち物の売却"), x + 20, y);
					g.DrawString(LT("<0>/<1>個", apdat_.store_.GetTotal() +"\t" +  apdat_.store_.GetMax()), ws[7] - 10, y, 4);
				}
				else if (item.type_ == 6 && item.Get<int>() == 1)
				{//利用規約
					apdat_.resCom_.DrawSeb(g, x, y - 1, 8, 65);
					g.SetColor(fcol);
					g.DrawString(LT("利用規約を読む"), x + 20, y);
				}
				else if (item.type_ == 4)
				{//アイテム
					ItemData dt = item.Get<ItemData>();
					if (dt.productId_ != -1) bitem = MyBilling.GetInstance().GetItem(dt.productId_);
                    g.PushClip(0, y - 6, view_.GetGameWidth(), 20);
					// Categories 6, 7 and 15 draw the icon at 0.75 scale, repeated by data_[0][0].
					// Below 50 gives one icon, below 100 gives two spread by ±dix, and otherwise
					// three in a triangle offset by diy.
					if (dt.category_ == 6 || dt.category_ == 7 || dt.category_ == 15)
					{
						float dix = 3.5f;
						float diy = 1.5f;
						if (dt.category_ == 7)
						{
							dix = 2.5f;
							diy = 1f;
						}
						
						g.PushMatrix(Matrix.ScaleTemporary(0.75f, 0.75f));
						if (dt.data_[0][0] < 50)
						{
							apdat_.DrawIcon(g, x + 2, y, dt, false);
						}
						else if (dt.data_[0][0] < 100)
						{
							apdat_.DrawIcon(g, x + 2 - dix, y, dt, false);
							apdat_.DrawIcon(g, x + 2 + dix, y, dt, false);
						}
						else
						{
							apdat_.DrawIcon(g, x + 2 - dix, y - diy, dt, false);
							apdat_.DrawIcon(g, x + 2 + dix, y - diy, dt, false);
							apdat_.DrawIcon(g, x + 2, y + diy, dt, false);
						}
						g.PopMatrix();
					}
					else
					{
						apdat_.DrawIcon(g, x, y - 2, dt, false);
					}
					g.SetColor(fcol);
						
					if (dt.category_ == 3)
					{
						string t;
						int cx;
						t = LT("メダル");
						g.DrawString(t, x + 20, y + 1);
						// cx lies past the label by five widths of sprite 92's bounding rect. The
						// medal count is drawn at cx and sprite 92 one pixel right of it.
						cx = x + 20 + g.StringWidth(t) + apdat_.resCom_.seb[92].GetBoundingRect()[2] * 5;
							
						FormUtil.DrawNumMedal(g, cx, y, bitem.GetProvisionValue(), 4);
						apdat_.resCom_.DrawSeb(g, cx + 1, y, 92, 10);
					}
					else if (dt.category_ == 16)
					{
                        g.DrawString(dt.name_, (float)(x + 20), (float)(y + 1));
					}
					else if (dt.category_ == 5)
					{
						// For point and money items, medalValue is recomputed from the item's
						// script value, replacing the one from GetPrice.
						medalValue = apdat_.GetMedalOfPoint(dt.execsScript_[0][2]);
                        g.DrawString(dt.name_, (float)(x + 20), (float)(y + 1));
						apdat_.DrawNumImage(g, 139, dt.execsScript_[0][2], x + 130, y, 0, 4);
					}
					else if (dt.category_ == 4)
					{
						medalValue = apdat_.GetMedalOfMoney(dt.execsScript_[0][2]);
						g.DrawString(dt.name_, x + 20, y + 1);
						g.DrawString(YEN(dt.execsScript_[0][2]), x + 130, y + 1, 4);
					}
					else if (dt.category_ == 6)
					{
						// The amount is the item's percentage of the fuel maximum, with the
						// remaining room passed as the ClampMax limit. For example, 50% of a
						// maximum of 200 gives 100, and the limit is 200 - 150 = 50. The same
						// pattern is used for nitro and grain below.
						int fuelv = AppData.ClampMax(dt.data_[0][0] * apdat_.GetFuelMax() / 100,
						                       apdat_.GetFuelMax() - apdat_.GetFuel());
						g.DrawString(dt.name_, x + 20, y + 1);
						medalValue = apdat_.GetMedalOfFuel(fuelv);
							
					}
					else if (dt.category_ == 7)
					{
						int nitroV = AppData.ClampMax(dt.data_[0][0] * apdat_.GetNitroMax() / 100,
						                              apdat_.GetNitroMax() - apdat_.GetNitro());
						g.DrawString(dt.name_, x + 20, y + 1);
						medalValue = apdat_.GetMedalOfNitro(nitroV);
					}
					else if (dt.category_ == 15)
					{
						int grainV = AppData.ClampMax(dt.data_[0][0] * apdat_.GetGrainMax() / 100,
						                              apdat_.GetGrainMax() - apdat_.GetGrain());
						g.DrawString(dt.name_, x + 20, y + 1);
						medalValue = apdat_.GetMedalOfGrain(grainV);
					}
					else
					{
						g.DrawString(dt.name_, x + 20, y + 1);
						// A count is shown only when the item is not sold out, flag 4096 is clear
						// and the entry's num_ is not negative. An item counts as sold out only if
						// it has a sale start date and no stock left.
						bool isSoldOut = dt.saleStartDate_ != -1 && dt.saleNum_ <= 0;
						
						if (!isSoldOut && !dt.Check(4096L) && item.num_ >= 0)
						{
							g.SetColor(fcol);
							g.DrawString(dt.GetNumText(item.num_), x + 130, y + 1, 4);
						}
					}
					
					// Drawing a row marks its data as read, and the row's new mark comes from that
					// data's shop flag. The pawn shop skips both.
					if (isSeenItem)
					{
						dt.read_ = true;
						newr = dt.shopNew_;
					}
					g.PopClip();
				}
				else if (item.type_ == 1)
				{//パーツ
					Parts prt = item.Get<Parts>();
					isLocked = prt.lock_;
					// The only difference between the two branches is the fifth DrawIcon argument,
					// which is true for the pawn shop.
					if (type_ == TYPE_PAWN_SHOP)
					{
						apdat_.DrawIcon(g, x, y - 2, prt, true, true, 50);
					}
					else
					{
						apdat_.DrawIcon(g, x, y - 2, prt, true, false, 50);
					}
					g.SetColor(fcol);
					g.DrawString(
						new DataPack(prt),
						x + 20, y + 1
					);
					if (isSeenItem)
					{
						prt.read_ = true;
						newr = prt.new_;
					}
					
				}
				else if (item.type_ == 9)
				{//カーキット
					CarKit ck = item.Get<CarKit>();

					Car mycar = ck.GetCar();

					CarData cara = mycar.GetData();

					isLocked = ck.lock_;

					if (type_ == TYPE_PAWN_SHOP)
					{
						apdat_.DrawIcon(g, x, y - 2, ck, true);
					}
					else
					{
						apdat_.DrawIcon(g, x, y - 2, ck, false);
					}

					

					g.SetColor(fcol);

					g.DrawString(ck.GetName(true), x + 20, y + 1);
					if (isSeenItem)
					{
						cara.read_ = true;
						newr = cara.shopNew_;
					}
				}
					
				// For parts outside the pawn shop, the owned count is the number of store stock
				// parts with the same modelId_ and grade_.
				if (type_ != SubForm.TYPE_PAWN_SHOP && item.type_ == 1)
				{
					Parts prt = item.Get<Parts>();
						
					int num = 0;
					for (int j = 0; j < apdat_.store_.stock_.Count; j++)
					{
						if (apdat_.store_.stock_[j].type_ == 1)
						{
							Parts cp = apdat_.store_.stock_[j].Get<Parts>();
							if (prt.modelId_ == cp.modelId_ && prt.grade_ == cp.grade_)
							{
								num++;
							}
						}
					}
					g.SetColor(fcol);
					g.DrawString(LT("<0>個", Format(num, 2)), x + 130, y + 1, 4);
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(LT("所持"), x + 130 - 22, y + 1, 4);
					
				}
					
				// The right column shows the first of these that applies: a billing product, a
				// lock mark, a money price, a medal price, or a sell price.
				if (bitem != null)
				{
					// A billing product shows as sold out when its state is 1 and it is one of the
					// two listed product ids, or when its matching item has saleNum_ 0. Otherwise
					// it shows its store price string, or a placeholder while that string is
					// empty.
					bool ummo = bitem.GetState() == 1 && (
						bitem.GetProductId() == ("ad_off_case0") ||
						bitem.GetProductId() == ("subscription_on_case0_00"));
					ItemData ss = apdat_.SearchProductItem((string)bitem.productId_);
					if (ss != null && ss.saleNum_ == 0) ummo = true;
						
					if (ummo)
					{
						g.SetColor(255, 0, 0);
						g.DrawString(BririlinText.LT("売り切れ"), ws[7] - 10, y + 1, 4);
					}
					else
					{
						g.SetColor(255, 255, 255);
							
						if (StringEx.Length(bitem.GetPrice()) > 0)
						{
							g.DrawStringBold(bitem.GetPrice(), ws[7] - 10, y + 1, Graphics.GetColorOfRGB(29, 73, 156), 4);
						}
						else
						{
							g.DrawStringBold("･･･", ws[7] - 10, y + 1, Graphics.GetColorOfRGB(29, 73, 156), 4);
						}
					}
				}
				else if (isLocked)
				{
                    apdat_.DrawLock(g, ws[7] - 10, y + 1, 4);
				}
				else if (price > 0)
				{
					g.PushMatrix(Matrix.ScaleTemporary(0.84f, 0.84f));
					apdat_.resCom_.DrawSebAnchor(g, ws[7] - 10 - max_priceKeta * 8 - 14, y + 6, 45, 34);
					g.PopMatrix();
					// The digit image set changes when the price exceeds save_.ints[21].
					int priceindex = price > apdat_.save_.ints[21] ? 63 : 139;
					apdat_.DrawNumImage(g, priceindex, price, ws[7] - 10, y , 0, 4);
				}
				else if (medalValue > 0)
				{
					g.PushMatrix(Matrix.ScaleTemporary(0.84f, 0.84f));
					apdat_.resCom_.DrawSebAnchor(g, ws[7] - 10 - max_priceKeta * 8 - 10, y + 6, 91, 34);
					g.PopMatrix();
					apdat_.DrawNumImage(g, 92, medalValue, ws[7] - 10, y, 0, 4);
				}
				else if (sellPrice > 0)
				{
					g.SetColor(fcol);
					// A sell price turns red when CheckMoney fails, except in the pawn shop.
					if (type_ != TYPE_PAWN_SHOP && !apdat_.CheckMoney(sellPrice))
					{
						g.SetColor(255, 0, 0);
					}
					g.DrawText(YEN(sellPrice), ws[7] - 10 - 48, y + 1, 48, 4);
				}
				g.PopFont();

				if (apdat_.CheckWorkEvolution(item)) {
					apdat_.DrawWorkEvolutionMark(g, ws[9] - 8, y + 14, item);
				}


				if (newr)
				{
					apdat_.DrawNew(g, x - 6, y - 2);
				}
				
				y += 20;
			}

			// The footer starts 19 pixels above ws[8]. The ruled line is drawn for every mode
			// except the treasure shop.
			y = ws[8] - 19;
			if (type_ == SubForm.TYPE_CAR_SHOP || type_ == SubForm.TYPE_ITEM_SHOP || type_ == SubForm.TYPE_PAWN_SHOP)
			{
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine(ws[9] + 2, y, ws[7] - 3, y , 1);
			}
			y += 4;
			
			// The bounds check means a select_ of -1, or one past the list, draws no detail panel.
			// Each entry type has its own info drawer plus an explanation line.
			if (0 <= select_ && select_ < items.Count)
			{
				if (items[select_].type_ == 4)
				{
					ItemData ta = items[select_].Get<ItemData>();
					DrawItemInfo(g, ws[9] + 5, y, ws[10] - 10, ta);
					g.SetColor(78, 100, 200);
                    g.DrawText(TextLayout.RemovePositionTag(ta.GetExplain()), ws[3] + 5, GetBoxFooterY(ws[8]), ws[4] - 10, 2);
				}
				else if (items[select_].type_ == 1)
				{
					Parts par = items[select_].Get<Parts>();
					
					DrawPartsInfo(g, ws[9] + 5, y , ws[10] - 10, par, null);
					g.SetColor(78, 100, 200);
					g.DrawText(par.GetExplain(), ws[3] + 5, GetBoxFooterY(ws[8]), ws[4] - 10, 2);
				}
				else if (items[select_].type_ == 9)
				{
					CarKit ta = items[select_].Get<CarKit>();
					DrawCarKitInfo(g, ws[9] + 5, y, ws[10] - 10, ta);
					g.SetColor(78, 100, 200);

					g.DrawString2(LT("キットを使って新車を作れます"), 120, GetBoxFooterY(ws[8]), 2);

				}
			}

			// The treasure shop adds a history button over the left half of the window, with its
			// own touch id 1310720. It draws a connecting overlay whenever thState_ is nonzero.
			if (type_ == TYPE_TREASURE_SHOP) {
				const int h = 24;

				int x0 = ( ws[4] / 2 );
				int x1 = ws[3];

				int y1 = ws[2] + 3;
				int y2 = y1 + 6 + 1;

				g.PushFont(10);
				apdat_.DrawRirekiBox(g, x1, y1, x0);
				g.SetColor(0, 0, 0);
				g.DrawString(LT("<pic=medal>メダルの購入履歴"), x1 + x0 / 2, y2, 2);
				g.PopFont();
				surface.GameView.AddTouch(g, 2, x1+3, y1+3, x0-6, h-6, 1310720, TouchOption.Create(256).Keys(0x4000000));

				if (thState_ != 0) {
					apdat_.DrawConnecting(g, TYPE_PARTS_INFO, TYPE_PARTS_INFO);
				}
			}
		}
	}
}
