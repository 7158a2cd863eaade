/*
 * Draws six modal SubForm screens: a machine development result table, a medal purchase and coin
 * log history list, a terms-of-use prompt, an animated report of a delivered item, a billing
 * purchase confirmation and a billing error message. Each method reads form state that is set
 * elsewhere, such as page_, select_, frame_, scrollValue_ and the list arrays, and uses it only to
 * draw on the given Graphics. Animations are driven by frame_, which each method compares against
 * fixed thresholds. Touch regions are registered through GameView.AddTouch with numeric ids such
 * as 131072|row or 131172, which the input handling must match.
 */
using System;

using main;
using system.billing;
using system.coin;
using system.coin.ui;
using game;
using game.paint;

using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.util;
using bririlin.unity.graph;

using java.lang;

namespace form {
public partial class SubForm : MyFormBase, JRunnable {

/// <summary>
/// Draws the car with its crew, then a table of three spec rows comparing design values (list5_)
/// with results (list1_); rows reveal their difference once select_ has passed them.
/// </summary>
private void TYPE_DEVELOPED_MACHINE_Draw(Graphics g) {
	// When another form is on top, nothing is drawn, so list2_ counters do not advance and no
	// touch is registered.
	if ( apdat_.IsTopForm(this) == false ) {
		return;
	}

	Group group = apdat_.groups_[arg1_];
	Car car = group.car_;

	data.CarData carData = car.GetData();

	string caption = LT("マシンの開発結果");
	int w = 190;
	int[] r = DrawWindow(g, 203, w, caption, 8, 8, 8, 4);
	
	// eventIds_[page_] picks which event resource set supplies the frame and sprites for this
	// page.
	int resId = eventIds_[page_];

	resEvents_[resId].seb[0].DrawFrame(g, (float)(r[9]+4), (float)(r[6]+4), resEvents_[resId].img, 0, -1);

	int y = r[6]+4+TYPE_COMPOSE_MATERIAL;
	
	int f = 0;
	if ( select_ >= list1_.Length && list3_[0] > list3_[1] ) {
		f = frame_;
	}
	resEvents_[resId].DrawSeb(g, (float)120, (float)(y-TYPE_ENTRY_GRANDPRIX), 1);
	apdat_.DrawCar(g, (float)120, (float)(y-TYPE_ENTRY_GRANDPRIX+24), new PaintCar(car, 4, 0, 0, 0), 0, -1);
	// An empty group shows two looping sprites at x 60 and 180; loop 4 replaces loop 2 once every
	// row is revealed (select_ >= list1_.Length) and list3_[0] < list3_[1].
	if ( group.GetMemberNum() == 0 ) {
		int loopId = 2;
		if ( select_ >= list1_.Length && list3_[0] < list3_[1] ) {
			loopId = 4;
		}
		resEvents_[resId].DrawSeb(g, (float)60, (float)(y-1), loopId, frame_%resEvents_[resId].seb[loopId].GetMaxFrame());
		resEvents_[resId].DrawSeb(g, (float)180, (float)(y-1), loopId, frame_%resEvents_[resId].seb[loopId].GetMaxFrame());
	} else {
		// Slot layout: when driver_ is -1 all members come from mechanic_ and k = 1 shifts every
		// slot right by one; otherwise slot 0 is the driver, raised 5 pixels, and mechanic m-1
		// fills slot m. Example: a driver plus two mechanics gives driver, mechanic_[0],
		// mechanic_[1] at xs[0], xs[1], xs[2].
		int n = group.GetMemberNum();
		int k = 0;
		if ( group.driver_ == -1 ) {
			k = 1;
		}
		// Offsets are added to TYPE_PARTS_INFO; n + k must not exceed the seven entries or xs[idx]
		// goes out of range.
		int[] xs = new int[]{23, -47, TYPE_TUNEUP_GROUP, -62, TYPE_ENTRY_MENU, -77, TYPE_COMPOSE_CAR_SELECT};
		for ( int m=0; m<n; m++ ) {
			int charaId = -1;
			int dy = y-1;
			if ( group.driver_ == -1 ) {
				charaId = ((JInteger)group.mechanic_.ElementAt(m)).IntValue();
			} else if ( m == 0 ) {
				charaId = group.driver_;
				dy -= 5;
			} else {
				charaId = ((JInteger)group.mechanic_.ElementAt(m-1)).IntValue();
			}
			int idx = k+m;
			int resIdx = 3;
			if ( select_ >= list1_.Length && list3_[0] < list3_[1] ) {
				resIdx = 4;
			}
			// Shifting frame_ by BODY_PARAMS[resIdx][1]-4 offsets the body animation phase for the
			// chosen pose.
			f = frame_+main.AppData.BODY_PARAMS[resIdx][1]-4;
			apdat_.DrawChara(g, TYPE_PARTS_INFO+xs[idx], dy, resIdx, apdat_.GetBodyFrame(resIdx, f), apdat_.characters_[charaId], 0, -1);
		}
	}

	y += 6;
			
	// 設計
	y--;
	// Row val (0..2) maps to spec 1..3 for SPECKNAMES and list5_, while list1_, list2_ and
	// highRecord_ are indexed by val itself.
	int[] indexs = new int[]{1, 2, 3};
	// val = -1 is the header row, drawn without the left cell; each pass moves y down 16 pixels (3
	// before the text, 13 after).
	for ( int val=-1; val<indexs.Length; val++ ) {
		g.SetColor(Graphics.GetColorOfRGB(TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT));
		if ( val != -1 ) {
			g.DrawRect((float)32, (float)y, (float)36, (float)16);
		}
		g.DrawRect((float)68, (float)y, (float)37, (float)16);
		g.DrawRect((float)105, (float)y, (float)103, (float)16);
		y += 3;
		if ( val == -1 ) {
			g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
			g.PushFont(10);
			g.DrawString(LT("設計"), (float)88, (float)y, 2);
			g.PopFont();
			g.DrawString(LT("開発結果"), (float)158, (float)y, 2);
		} else {
			int spec = indexs[val];
			g.PushFont(11);
			g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
			g.DrawString(data.CarData.SPECKNAMES[spec], 52, (float)y, 2);
			g.PopFont();
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString((long)list5_[spec], (float)100, (float)y, 4);
			int xo = TYPE_EVOLUTION_WINDOW;
			apdat_.DrawNumImage(g, 23, (long)list1_[val], (float)xo, (float)y+1, 0, 4);
			// The marker at x 201 appears only when a positive earlier record exists and the new
			// result exceeds it.
			if ( carData.highRecord_[val] > 0 && carData.highRecord_[val] < list1_[val] ) {
				apdat_.resCom_.DrawSeb(g, (float)201, (float)(y+2), 64);
			}
			// Only rows before select_ show the difference. Example: result 54 against design 50
			// gives amari 4, a blue "+4" and an upward arrow; result 47 gives red "-3" and a
			// downward arrow.
			if ( val < select_ ) {
				int amari = list1_[val]-list5_[spec];
				// These colours are overridden below for nonzero amari; with amari 0 no difference
				// text is drawn.
				if ( amari == 0 ) {
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30)); 
				} else if ( amari > 0 ) {
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 255)); 
				} else {
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0)); 
				}
				if ( amari > 0 ) {
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
					g.DrawString(("+"+amari), (float)(xo+5), (float)y);
					apdat_.resCom_.DrawSeb(g, (float)((xo+35+5)), (float)(y-1+Graph.Easing(3, 0, 5, list2_[val], TYPE_COMPOSE_EXECUTE)), TYPE_RACE_MACHINE, 0);
				} else if ( amari < 0 ) {
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
					g.DrawString(JString.ValueOf(amari), (float)(xo+5), (float)y);
					apdat_.resCom_.DrawSeb(g, (float)((xo+35)), (float)(y-1-Graph.Easing(3, 0, 5, list2_[val], TYPE_COMPOSE_EXECUTE)), TYPE_RACE_MACHINE, 1);
				}
				// list2_[val] counts frames since the row was revealed and feeds the easing that
				// moves the arrow, so it grows on every draw.
				list2_[val]++;
			}
		}
		y += 13;
	}
	
	// The continue marker appears only after all rows are revealed.
	if ( select_ >= list1_.Length ) {
		apdat_.resCom_.seb[4].Draw(g, 203, (float)(r[8]+3), apdat_.resCom_.img, -1);
	}
	surface.GameView.AddTouch(4);
}

/// <summary>
/// Page 0 lists purchased medal sets from ary1_, and page 1 lists the coin log from MyCoin, newest
/// first; seven rows are shown starting at scrollValue_.
/// </summary>
private void TYPE_MARKET_RIREKI_Draw(Graphics g) {
	string caption = page_ == 0 ? LT("メダルの購入履歴") : LT("メダルの増減状況");
	int[] r = DrawWindow(g, 218, 197, system.BririlinText.LT(caption), 9, 24, 21, 4, page_, 2, 0, 0);

	int x = r[9]+10;
	int y = GetBoxHeaderY(r[6]);
	g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));

	var cl = MyCoin.GetInstance().GetLog();
	int n = 0;
	if ( page_ == 0 ) {
		g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
		g.DrawString(LT("合計"), (float)(r[9]+10), (float)y);
		g.SetColor(30, 30, 30);
		if ( MyFormBase.Jp() ) {
			// In the Jp branch value1_ and value2_ are passed tab-separated to fill the text's
			// placeholders; the other branch prints only value1_.
			g.DrawString(LT("<0>枚", value1_+"\t"+value2_), (float)(r[9]+TYPE_TRAINING), (float)y);
		} else {
			g.DrawString((long)value1_, (float)(r[9]+TYPE_TRAINING), (float)y);
		}

		g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
		g.DrawString(system.BririlinText.LT("購入日"), (float)(r[7]-10), (float)y, 4);

		n = ary1_.Size();
	} else {
		g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
		g.DrawString(LT("直近のﾒﾀﾞﾙの取得・使用履歴"), (float)120, (float)y, 2);

		n = cl.Count;
	}

	// 131072 is the same base id that the per-row touches below combine with the row index.
	DrawScroll(g, r, n, 7, 0, 131072);

	// 日付
	var billing = MyBilling.GetInstance();
	var coin = MyCoin.GetInstance();
	var cur_date = apdat_.GetCalendar(null, false);
	// Today's year, month and day are kept to decide per log entry whether to print a time or a
	// date.
	cur_date = main.Util.ArrayCopy(cur_date);
	y = r[6]+9;
	// The loop covers at most seven rows and stops early at n, so a short list leaves the rest of
	// the box empty.
	for ( int i=scrollValue_; i<scrollValue_+7; i++ ) {
		if ( i >= n ) {
			break;
		}
		if ( select_ == i ) { // 選択
			g.SetColor(main.AppData.COLOR_SELECT_BG);
			g.FillRect(x-1, y-1, r[7]-10-x+2, 14);
		}
		// The row index is ORed into 131072, so row 5 registers id 131077.
		surface.GameView.AddTouch(g, 11, x-1, y-1, r[7]-10-x+2, 14, 131072|i);
		if ( page_ == 0 ) {
			var set = (CoinSet)ary1_.ElementAt(i);
			var item = billing.GetItem((int)set.ItemId);
			var o = apdat_.SearchProductItem((string)item.productId_);
			// Sets that are expired or have no coins left are drawn in the dimmed colour, and the
			// selected row always uses the selection colour.
			int color = set.Expiration == false && (int)set.Num > 0 ? Graphics.GetColorOfRGB(30, 30, 30) : Graphics.GetColorOfRGB(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
			color = select_ == i ? main.AppData.COLOR_SELECT_TEXT : color;
			g.SetColor(color);
			// For category 3 products the name is split on "|" and the provision value is inserted
			// between the parts, so "A|B" with value 100 reads "A 100B"; the name must contain a
			// "|" for l[1] to exist.
			if ( o.category_ == 3 ) {
				g.PushMatrix(Matrix.Scale(0.8f, 0.8f));
				apdat_.resCom_.DrawSeb(g, (float)r[3]+20, (float)(y-1), TYPE_WAIRO_GIFT);
				g.PopMatrix();
				var l = StringUtil.Split(item.GetName(), "|");
				var xe = r[3]+20+16;
				var w = g.StringWidth(l[0]);
				g.DrawString(LF(",+40,"), l[0]+" "+item.GetProvisionValue()+l[1], (float)xe, (float)y, 1);
				// cd[0], cd[1] and cd[2] are printed as year/MM/DD, with month and day zero-padded
				// to two digits.
				var cd = apdat_.GetCalendar((long)set.PurchaseTime, false);
				g.DrawString(cd[0]+"/"+MyFormBase.Format(cd[1], 2, '0')+"/"+MyFormBase.Format(cd[2], 2, '0'), (float)(r[7]-10), (float)y, 4);
			} else { 
				apdat_.DrawIcon(g, (float)r[3]+20-2, (float)y-2, o, false, false);
				g.DrawString(o.name_, (float)r[3]+20+16, (float)y, 1);
				var cd = apdat_.GetCalendar((long)set.PurchaseTime, false);
				g.DrawString(cd[0]+"/"+MyFormBase.Format(cd[1], 2, '0')+"/"+MyFormBase.Format(cd[2], 2, '0'), (float)(r[7]-10), (float)y, 4);
			} 
		} else {
			// Indexing from the end reverses the log, so row 0 is the last record.
			var log = (CoinLogRecord)cl[cl.Count-1-i];
			int color = Graphics.GetColorOfRGB(30, 30, 30);
			color = select_ == i ? main.AppData.COLOR_SELECT_TEXT : color;
			// A balance decrease turns the row red, even over the selection colour.
			if ( (int)log.Before > (int)log.After ) {
				color = Graphics.GetColorOfRGB(255, 0, 0);
			}
			g.SetColor(color);
			var cd = apdat_.GetCalendar((long)log.Time, false);
			// Entries from today print cd[4]:cd[5], and older entries print cd[1]/cd[2].
			if ( cur_date[0] == cd[0] && cur_date[1] == cd[1] && cur_date[2] == cd[2] ) {
				g.DrawString(MyFormBase.Format(cd[4], 2)+":"+MyFormBase.Format(cd[5], 2, '0'), (float)x, (float)y);
			} else {
				g.DrawString(MyFormBase.Format(cd[1], 2)+"/"+MyFormBase.Format(cd[2], 2, '0'), (float)x, (float)y);
			}
			g.DrawText(MyCoin.LOGTYPENAMES[(int)log.Type], (float)x+TYPE_TRAINING, (float)y, 65, 0);
			int xe = r[7]-TYPE_COMPOSE_EXECUTE;
			g.PushMatrix(Matrix.Scale(0.5f, 0.5f));
			apdat_.resCom_.DrawSeb(g, (float)xe-4, (float)(y-2), TYPE_WAIRO_GIFT, 1);
			g.PopMatrix();
			g.DrawText(log.Before+"=>"+log.After, (float)(xe+14), (float)y, 57, 0);
		}
		if ( select_ == i ) { // 選択
			apdat_.resCom_.seb[1].Draw(g, (float)x-10, (float)y+6, apdat_.resCom_.img, -1);
		}
		y += 18;
	}

	// The page 0 footer describes the selected set, so select_ must be a valid index into ary1_
	// whenever the list is not empty.
	y = GetBoxFooterY(r[8]);
	if ( page_ == 0 ) {
		if ( ary1_.Size() == 0 ) {
			g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
			g.DrawString(LT("メダルの購入履歴はありません"), (float)120, (float)y, 2);
		} else {
			var set = (CoinSet)ary1_.ElementAt(select_);
			var item = billing.GetItem((int)set.ItemId);
			// Expiration takes precedence over the remaining count, and remaining days are shown
			// only while coins are left.
			if ( set.Expiration ) {
				g.SetColor(30, 30, 30);
				g.DrawString(LT("期限切れ"), (float)x, (float)y);
			} else if ( (int)set.Num > 0 ) {
				g.SetColor(30, 30, 30);
				g.DrawString(LT("残り <0>枚", (long)(int)set.Num), (float)x, (float)y);
			} else {
				g.SetColor(30, 30, 30);
				g.DrawString(LT("使用済み"), (float)x, (float)y);
			}
			if ( (long)set.RemainDays > 0 && (int)set.Num > 0 ) {
				g.SetColor(30, 30, 30);
				g.DrawString(LT("有効期間 <0>日", set.RemainDays.ToString()), (float)(r[7]-10), (float)y, 4);
			}
		}
	} else {
		// Page 1's footer shows the paid coin balance from MyCoin.
		int n1 = coin.GetPayCoin();
		g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
		g.DrawString(LF(",-20"), LT("有料"), (float)(r[9]+15), (float)y);
		g.SetColor(30, 30, 30);
		g.DrawString(LF(",+5"), LT("", (long)n1), (float)105, (float)y, 4);
	}
}

/// <summary>
/// Draws the terms-of-use prompt, whose vertical position and alpha come from easing on frame_,
/// with a confirm button (touch id 131172) and an agree-and-start button (131173).
/// </summary>
private void TYPE_KIYAKU_Draw(Graphics g) {

	int y = 33+Graph.Easing(10, 0, 10, frame_, 0);

	int a = Graph.Easing(10, 255, 10, frame_, TYPE_COMPOSE_EXECUTE);
	// The eased alpha a and its complement set the blend for the whole panel.
	g.SetRenderMode(1, a, 255-a);

	int[] r = FillCaption4(g, 6, y, 228, TYPE_OWNER_SKILL, 
			Graphics.GetColorOfRGB(TYPE_CAR_COLOR_SELECT, TYPE_CAR_COLOR_SELECT, 209), Graphics.GetColorOfRGB(TYPE_CAR_COLOR_SELECT, TYPE_CAR_COLOR_SELECT, 209),
			Graphics.GetColorOfRGB(TYPE_FRIENDAUB_GET, TYPE_FRIENDAUB_GET, 252), Graphics.GetColorOfRGB(TYPE_FRIENDAUB_GET, TYPE_FRIENDAUB_GET, 252));
	g.SetColor(255, 255, 255);
	g.DrawString(LT("ゲームの前に…"), (float)(r[0]+r[2]/2), (float)(r[1]+15), 2);
	g.DrawString(LT("利用規約を読んで同意してね。"), (float)(r[0]+r[2]/2), (float)(r[1]+35), 2);
	int[] r2 = FillCaption(g, r[0]+(r[2]-TYPE_TECH_UPGRADE)/2, r[1]+TYPE_MEMBER_MENU, TYPE_TECH_UPGRADE, 22, Graphics.GetColorOfRGB(TYPE_SCRAP, TYPE_SCRAP, 212));
	main.AppData.FillGradientRect(g, r2[0]+1, r2[1]+1, r2[2]-2, r2[3]-2, 
					Graphics.GetColorOfRGB(199, 199, 248), Graphics.GetColorOfRGB(TYPE_OWNER_INFO, TYPE_OWNER_INFO, 241), 0);
	TextLayout.Draw(g, LT("確認する"), (float)(r2[0]), (float)(r2[1]), (float)(r2[2]), (float)(r2[3]), 
					Graphics.GetColorOfRGB(255, 255, 255), 0, 34);
	surface.GameView.AddTouch(g, TYPE_GETITEM, r2[0], r2[1], r2[2], r2[3], 131172, TouchOption.Create(2048).Margin(0, 0, 0, 0));
	r2 = FillCaption(g, r[0]+r[2]/2-TYPE_GETITEM, r[1]+TYPE_MEMBER_MENU+31, 105, TYPE_GROUPINFO, Graphics.GetColorOfRGB(TYPE_MEC_TRAINING_SELECT, TYPE_MEC_TRAINING_SELECT, TYPE_MEC_TRAINING_SELECT));
	main.AppData.FillGradientRect(g, r2[0]+1, r2[1]+1, r2[2]-2, r2[3]-2, 
					Graphics.GetColorOfRGB(TYPE_LT_004, 206, 255), Graphics.GetColorOfRGB(TYPE_ITEM_SHOP, TYPE_FRIENDAUB_GET, 255), 0);
	g.SetColor(255, 255, 255);
	g.DrawStringBold(LT("同意してスタート"), (float)(r2[0]+r2[2]/2), (float)(r2[1]+r2[3]/2), Graphics.GetColorOfRGB(1, TYPE_MACINE_MENU, TYPE_MEC_TRAINING_PLAN), 34);
	surface.GameView.AddTouch(g, TYPE_GETITEM, r2[0], r2[1], r2[2], r2[3], 131173, TouchOption.Create(2048).Margin(0, 0, 0, 0));

	// Restores the default render mode so the blending does not carry over to later drawing.
	g.SetRenderMode(0, 255, 0);
}

/// <summary>
/// Draws the delivery report in phases of frame_: a sparkle over the icon during frames 4 to 19, a
/// name sliding in over the first 10 frames, a message unrolling from frame 25 and the continue
/// marker from frame 50+y2.
/// </summary>
private void TYPE_RECEIVED_MARKET_Draw(Graphics g) {
	
	string caption = system.BririlinText.LT("報告");
	int view_h = 4;
	int[] r = DrawWindow(g, 214, TYPE_LVUP_SKILL, caption, 6, 4, 7, view_h);

	apdat_.resBilling_.DrawSeb(g, r[9]+4, r[6]+6, 5);

	int idle = 20;
	int x = r[9]+TYPE_DEVCAR_GROUP;
	int y = r[6]+TYPE_TUNEUPD_MACHINE;
	int n = 0;
	// n stays 0 for the first 20 frames, so the owner or fallback sprite holds its first pose
	// before animating.
	if ( frame_ >= idle ) {
		n = frame_;
	}

	//チンドン屋
	if ( apdat_.owner_ != null ) {
		apdat_.DrawOwner(g, x, y, 28, apdat_.GetBodyFrame(28, n), apdat_.owner_);
	} else {
		int e = apdat_.resBilling_.seb[6].GetMaxFrame();
		apdat_.resBilling_.seb[6].DrawFrame(g, (float)x, (float)y, apdat_.resBilling_.img, n%e, -1);
	}
			
	// アイテム
	x = r[9]+14+10;
	y = r[6]+15;
	// The icon comes from data_ if set, otherwise from applyTask_'s product (a medal for category
	// 3), and otherwise a medal is drawn.
	if ( data_ != null ) {
		apdat_.DrawIcon(g, (float)x, (float)y, data_, 0);
	} else if ( applyTask_ != null && applyTask_.item_ != null ) {
		var info = apdat_.SearchProductItem((string)applyTask_.item_.productId_);
		if ( info.category_ == 3 ) {
			apdat_.DrawMedal(g, x, y, 0.5f);
		} else {
			apdat_.DrawIcon(g, (float)x, (float)y, info, false, false);
		}
	} else {
		apdat_.DrawMedal(g, x, y, 0.5f);
	}
	apdat_.resBilling_.DrawSeb(g, (float)x+20, (float)y+3, 8);

	if ( frame_ >= 4 && frame_ < 20 ) {
		// Frames 4..19 give sparkle frames 0..3 through integer division by 4; the sound plays
		// once, on frame 4.
		n = (frame_-4)/4;
		apdat_.resBilling_.DrawSeb(g, (float)x+8, (float)y+8, 9, n);
		if ( frame_ == 4 ) {
			apdat_.PlaySe(16);
		}
	}

	// アイテム名
	int fx = 0;
	y = r[6]+TYPE_LEVELUP-25;
	g.SetColor(0, TYPE_MATCHRACE_RESULT, 255);
	if ( frame_ < 10 ) {
		// fx eases the name in from -80 to 0 during the first 10 frames, and the clip keeps it
		// inside a 100-pixel box starting at x 117.
		fx = Graph.Easing(-80, 0, 10, frame_, -80);
	}
	g.SetClip(117, (float)y, 100, 16);
	if ( type_ == TYPE_RECEIVED_MARKET ) {
		if ( data_ != null ) {
			string name = data_.GetName();
			// A quantity suffix is added only for counts above 1; type 4 items use their own count
			// text.
			if ( data_.opt_[0] > 1 ) {
				if ( data_.type_ == 4 ) {
					name += data_.Get<data.ItemData>().GetNumText(data_.opt_[0]);
				} else {
					name += LT("<0>個", (long)data_.opt_[0]);
				}
			}
			g.DrawString(name, (float)(TYPE_CHINDON+fx), (float)y, 2);
		} else {
			// A name with one "|"-separated part prints as is; with two parts provisionValueI_ is
			// placed between them.
			var names = StringUtil.Split(SecureString.ToString(applyTask_.name_), "|");
			if ( names.Length == 1 ) {
				g.DrawString(names[0], (float)(TYPE_CHINDON+fx), (float)y, 2);
			} else {
				g.DrawString(system.BririlinText.LT(names[0])+applyTask_.provisionValueI_+system.BririlinText.LT(names[1]), (float)(TYPE_CHINDON+fx), (float)y, 2);	
			}
		}
	} else { // ログインボーナス
		// This branch covers any other type_: item 2's name, then value1_, then the unit.
		g.DrawString(apdat_.itemData_[2].name_+value1_+system.BririlinText.LT("枚"), (float)(TYPE_CHINDON+fx), (float)y, 2);
	}
	g.ClearClip();

	int y2 = 0;
	int moji_y = 30;
	if ( frame_ >= 25 ) {
		int xe = 0, xr = 0;
		string msg = system.BririlinText.LT("アイテムが無事に\n届きました");
		if ( applyTask_ != null && applyTask_.item_ != null ) {
			var type = SecureString.ToString(applyTask_.provisionType_);
			var value = applyTask_.provisionValueI_.Get();
			// A "pack" uses the first gift from GetBillingGift; an empty array switches to the
			// limit message. Otherwise the medal count and gift name fill the placeholders, the
			// gift's icon replaces "@", the text box grows to moji_y and y2 = 14 delays the
			// continue marker by 14 frames.
			if ( type.Equals("pack") ) {
				var item = apdat_.SearchProductItem((string)applyTask_.item_.productId_);
				DataPack[] ps = item.GetBillingGift();
				if ( ps.Length == 0 ) {
					msg = system.BririlinText.LT("ｱｲﾃﾑは上限に達しています", value);
				} else {
					DataPack p = ps[0];
					string name = p.GetName();
					if ( p.num_ > 1 ) {
						name += p.Get<data.ItemData>().GetNumText(p.num_);
					}
					msg = system.BririlinText.LT(MyFormBase.Replace(LT("<pic=medal>メダル<0>枚\n<pic=icon,@><1>\n無事に届きました"), "@", ""+(p.Get<data.ItemData>().GetIcon())), value+"\t"+name);
					moji_y = TYPE_TALENT_MENU;
					y2 = 14;
				}
			} else if ( type.Equals("subscription") ) {
				msg = "星光姬*1\n每月赠送AE86\n每周赠送宝物抽奖券\n次日起每日登陆赠送\n50GP";
				moji_y = TYPE_TALENT_MENU;
				xr = 3;
				xe = 20;
			}
		}
		// Push-notification mode 1 overrides whichever message was chosen above.
		if ( type_ == TYPE_RECEIVED_MARKET && mode_ == 1 ) {
			msg = system.BririlinText.LT("ﾌﾟｯｼｭ通知により\nﾎﾞｰﾅｽが届きました");
		}
		// A taller text box moves y up by half of its extra height, keeping the text centred.
		y = r[6]+TYPE_LEVELUP-(moji_y-30)/2;
		// The clip height grows by one pixel per frame after frame 25 and is capped at the screen
		// bottom, so the message appears to unroll.
		n = frame_-25;
		if ( n > view_.GetGameHeight()-y ) {
			n = view_.GetGameHeight()-y;
		}
		g.SetClip(0, y, view_.GetGameWidth(), n);
		TextLayout.Draw(g, msg, r[9]+102-4-xr, y, 100+xe, moji_y, Graphics.GetColorOfRGB(TYPE_SALE_CAR, TYPE_SALE_CAR, TYPE_SALE_CAR), 4, 1);
		g.ClearClip();

		// The notice box under the window is drawn only in push mode, and only when the Tapjoy
		// check for 3 passes.
		if ( type_ == TYPE_RECEIVED_MARKET && mode_ == 1 && system.form.TapjoyForm.AlreadyTapjoyForm(3) ) {
			g.PushFont(10);
			int y3 = r[8]+12;
			int x3 = r[9];
			int w3 = r[7]-r[9];
			apdat_.DrawRirekiBox(g, x3, y3, w3);
			g.SetColor(0, 0, 0);
			g.DrawString(LT("この後、動画広告が表示されるよ"), (float)(x3+w3/2), (float)(y3+7), 2);
			g.PopFont();
		}
	}

	if ( frame_ >= 50+y2 ) {
		apdat_.resCom_.seb[4].Draw(g, r[1]-17, r[2]-14, apdat_.resCom_.img, -1);
	}

	surface.GameView.AddTouch(2);
}

/// <summary>
/// Draws the purchase confirmation with a terms link (touch 131072) and a buy button (131073);
/// select_ 0 or 1 highlights one of them.
/// </summary>
private void TYPE_BUY_BILLING_ITEM_Draw(Graphics g) {
	int w = 222;
	int h = 191;
	int[] r = DrawWindow(g, w, h, system.BririlinText.LT("アイテムの購入"), 9, 21, 25, 4);

	g.SetColor(Graphics.GetColorOfRGB(TYPE_SALE_CAR, TYPE_SALE_CAR, TYPE_SALE_CAR));
	int x = r[0]+5;
	int[] r1 = DrawCommand(g, system.BririlinText.LT("利用規約を読む(必読)"), TYPE_PARTS_INFO, x, 
							2, select_ == 0, 10, select_ == 0);

	surface.GameView.AddTouch(g, 3, r1[0], r1[1], r1[2], r1[3], 131072, TouchOption.Create(256).Arg(new int[] {r1[0],r1[1],r1[2],r1[3]}).Margin(20, 20, 20, 20));

	// From here x holds a vertical coordinate, used as the top of the banner box.
	x = r[6]+4+8;
	int x_ox = 23;
	int xw = 193;
	int xh = TYPE_SCRAP;
	// Outside Jp the box starts 2 pixels further left and is 4 pixels wider.
	if ( !MyFormBase.Jp() ) {
		x_ox = 21;
		xw = 197;
		xh = TYPE_SCRAP;
	}

	g.SetColor(Graphics.GetColorOfRGB(19, TYPE_RECONTRACT, TYPE_MATCHRACE_REVANGE));
	g.DrawRect(x_ox, x, xw-1, xh-1);
	main.AppData.FillGradientRect(g, x_ox+1, x+1, xw-2, xh-2, Graphics.GetColorOfRGB(12, TYPE_LT_001, 255), Graphics.GetColorOfRGB(TYPE_EVOLUTION_WINDOW, 228, 255), 0);
	// Clipping at the banner's bottom edge keeps the owner and the sprites from spilling below the
	// box.
	g.SetClip(0, 0, view_.GetGameWidth(), x+1+xh-2);
	if ( apdat_.owner_ != null ) {
		apdat_.DrawOwner(g, r[9]+TYPE_DEVELOPED_PARTS, r[6]+64+10, 27, apdat_.GetBodyFrame(27, 0), apdat_.owner_);
	}
	apdat_.resBilling_.DrawSeb(g, r[9]+TYPE_BUILD_INFO, r[6]+64+10, 3);
	apdat_.resBilling_.DrawSeb(g, r[3]+TYPE_MATCHRACE_RESULT, r[6]+64+9, 0, 1);
	g.ClearClip();

	// 商品
	x_ox = r[9]+35;
	FillRect2(g, x_ox, TYPE_GARBAGE, TYPE_RACE_READY_RETRY, 21, Graphics.GetColorOfRGB(TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL), Graphics.GetColorOfRGB(236, 241, 249));
	string provisionType = billingItem_.GetProvisionType();
	// For medals the name is split on "|" and names[2] is drawn after the number at 9 pixels per
	// digit; a value of 500 has 3 digits, giving a 27-pixel offset. The name needs at least three
	// parts.
	if ( provisionType.Equals("medal") ) {
		apdat_.DrawMedal(g, x_ox+4, x+6+9, 0.5f);
		var names = StringUtil.Split(billingItem_.GetName(), "|");
		apdat_.DrawNumImage(g, 24, (long)billingItem_.GetProvisionValue(), (float)(x_ox+4+18+3), (float)(x+3+6+9+1), 0, 1);
		g.SetColor(TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL);
		int digits = StringEx.Length(JString.ValueOf(billingItem_.GetProvisionValue()));
		g.DrawString(LF("10,,+2"), names[2], (float)(x_ox+4+18+9*digits+(MyFormBase.Jp() ? 3 : 5)), (float)(x+3+6+9), 1);
	} else {
		g.SetColor(TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL);
		g.DrawString(LF("10,+70,+3"), billingItem_.GetName(), (float)(x_ox+4), (float)(x+3+6+9), 1);
	}
	g.SetColor(248, 248, 251);
	// The price is drawn only when the string is non-empty.
	if ( StringEx.Length(billingItem_.GetPrice()) > 0 ) {
		g.DrawStringBold(billingItem_.GetPrice(), (float)(r[9]+TYPE_BUY_BILLING_ITEM), (float)(x+3+6+9), Graphics.GetColorOfRGB(29, TYPE_RECONTRACT, TYPE_LVUP_RACE), 4);
	}

	int y = r[6]+TYPE_OFFERLIST+8;
	x_ox = 23;
	xh = TYPE_DEVCAR_GROUP;
	FillRect3(g, x_ox, y, xw, xh, Graphics.GetColorOfRGB(7, TYPE_MEMBER, TYPE_COMPENSATION), 
				Graphics.GetColorOfRGB(206, 217, TYPE_FRIENDAUB_GET), Graphics.GetColorOfRGB(TYPE_MEC_TRAINING_RESULT, TYPE_EVOLUTION_WINDOW, TYPE_ASSIGN_CHANGE));
	string txt = system.BririlinText.LT("規約に同意してﾏｰｹｯﾄへ移動");
	g.SetColor(255, 251, 240);
	y += 8;
	g.DrawString(LF("10,,+1"), txt, (float)120, (float)(y+14), 2);
	g.SetColor(Graphics.GetColorOfRGB(TYPE_SALE_CAR, TYPE_SALE_CAR, TYPE_SALE_CAR));
	y = GetBoxFooterY(r[8]);
	// skipUpdateBillingSales_ selects the shorter button label.
	var s = skipUpdateBillingSales_ ? system.BririlinText.LT("買いに行く") : system.BririlinText.LT("規約に同意して買いに行く");
	int[] bt3 = DrawCommand(g, s, TYPE_PARTS_INFO, y+2, 2, select_ == 1, 10, select_ == 1);
	surface.GameView.AddTouch(g, 3, bt3[0], bt3[1], bt3[2], bt3[3], 131073, TouchOption.Create(256).Arg(new int[] {bt3[0],bt3[1],bt3[2],bt3[3]}).Margin(20, 20, 20, 20));
}

/// <summary>
/// Draws a fixed message window showing the prepared textLay_ and a single acknowledge command.
/// </summary>
private void TYPE_BILLING_ERR_Draw(Graphics g) {
	// draw wakugumi
	int w = 190;
	int h = TYPE_CAREER_CHANGE;
	apdat_.DrawWindow(g, w, h, 0, system.BririlinText.LT("メッセージ"), 0, 0);

	apdat_.DrawBox(g, 34, TYPE_SCRAP, 206, TYPE_CAREER_EXEC);
	this.textLay_.Draw(g, (float)40, (float)68);
	DrawCommand(g, system.BririlinText.LT("了解"), TYPE_PARTS_INFO, 189, 2, true, true);

	surface.GameView.AddTouch(4);
}
}

}
