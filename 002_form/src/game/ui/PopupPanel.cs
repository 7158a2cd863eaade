/*
 * Shows a row of popup action buttons above a point on the game screen, animates them in, draws
 * each button's icon, badge count, "new" mark and touch guide, and turns a tap into opening a form
 * or running an action. A caller calls Open with an anchor and then Add with entries in display
 * order. Draw runs each frame: it advances the open timer and, on its first call, builds a
 * SwipeBox sized from the current entries, rendering each one through ItemRender and DrawPopup.
 * OnTouchEvent sends a decided swipe item, or a tap on touch id 39, to Decide. Decide asks
 * GetPopupItems whether the entry is enabled before pushing a form.
 */
using System.Collections.Generic;
using form;
using java.lang;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;
using data;
using game.map;

namespace game.ui {

public class PopupPanel {
	/// <summary>
	/// One panel entry. Value is only read for Car entries, where it is the index into app.garage_
	/// of the car to draw and open.
	/// </summary>
	public struct Popup {
		public PopupType Type;
		public int Value;

		public Popup(PopupType type, int value = 0) {
			this.Type = type;
			this.Value = value;
		}

		public int GetKey() {
			return ((int)this.Type << 0x1F) | this.Value;
		}
	}

	public enum PopupType {
		Garage,
		MakeCar,
		Group1,
		Group2,
		Group3,
		Car,
		Tune,
		Employ,
		Layoff,
		Store,
		Item,
		Parts,
		Kit,
		Evolution,
		Paint,
		Lock,
		SpeedUp,
		SpeedUpTime,
	}

	/// <summary>
	/// Groups of popup types by row, indexed by the static IsShowTouchGuide: row 0 holds the store
	/// types, row 1 the garage types and row 2 the group types.
	/// </summary>
	private static readonly PopupType[][] HIERARCHY = {
		new PopupType[] { PopupType.Store, PopupType.Item, PopupType.Parts, PopupType.Kit },
		new PopupType[] { PopupType.Garage, PopupType.MakeCar, PopupType.Car, PopupType.Tune, PopupType.Evolution, PopupType.Paint, PopupType.Lock },
		new PopupType[] { PopupType.Group1, PopupType.Group2, PopupType.Group3, PopupType.Employ, PopupType.Layoff },
	};

	/// <summary>
	/// Entries in display order; a list index is also the SwipeBox item index and the value of the
	/// touch zone registered for that entry.
	/// </summary>
	private List<Popup> popups_ = new List<Popup>();
	private bool open_ = false;
	/// <summary>
	/// Timestamp of the previous Draw, Open or Close, used to measure how many milliseconds passed
	/// since then.
	/// </summary>
	private long lastTime_;
	/// <summary>
	/// Milliseconds the panel has spent opening. It grows while open_ is set and is clamped at zero
	/// while closed; dividing it by 50 gives the animation step.
	/// </summary>
	private long openTime_;
	private const long OPEN_TIME = 100; //ms

	private int boxWidth_ = 50;
	private int boxHeight_ = 50;
	private const int BOX_W = 50;
	private const int BOX_H = 50;
	private const int MARGIN = 1;
	private int center_;
	/// <summary>
	/// The bottom edge of the boxes, so each box is drawn at y = bottom_ - boxHeight_.
	/// </summary>
	private int bottom_;
	private SwipeBox swipeBox_;

	public PopupPanel() {
	}

	public void Draw(Graphics g) {
		AppData app = AppData.GetInstance();
		GameView view = GameView.GetInstance();

		// Box width is recomputed every frame; a list that starts with SpeedUp gets wider
		// 110-pixel boxes for the timer and cost digits.
		boxWidth_ = BOX_W;
		if (popups_.Count > 0) {
			if (popups_[0].Type == PopupType.SpeedUp) {
				boxWidth_ = 110;
			}
		}

		// A clock that went backwards yields a negative delta, which is treated as no elapsed time
		// so openTime_ cannot be pushed the wrong way.
		long t = JSystem.CurrentTimeMillis() - lastTime_;
		if (t < 0) {
			t = 0;
		}
		if (open_) {
			openTime_ += t;
		}
		else {
			openTime_ = AppData.ClampMin(openTime_ - t, 0);
		}
		lastTime_ = JSystem.CurrentTimeMillis();

		// Nothing is drawn or registered for touch once the panel is closed and its timer has run
		// down to zero.
		if (!open_ && openTime_ <= 0) {
			return;
		}

		int margin = MARGIN;
		// With five or more entries the boxes overlap by 3 pixels instead of leaving a 1-pixel
		// gap.
		if (popups_.Count >= 5) {
			margin = -3;
		}

		// Total row width, for example 3 boxes of 50 with margin 1 give 150 + 2 = 152; a single
		// box adds no margin, and an empty list gives 0.
		int total = popups_.Count*boxWidth_ + AppData.ClampMin(popups_.Count-1, 0)*margin;
		// The swipe box is built once per Open or Close from the entry count at that moment, so
		// entries must be added before the first Draw or they get no item.
		if (swipeBox_ == null) {
			swipeBox_ = new SwipeBox();
			swipeBox_.Init(boxWidth_, boxHeight_, popups_.Count, margin);
			swipeBox_.focusLight_ = false;
			swipeBox_.focusScale_ = false;

			// Scrolling is turned on only when the row is wider than the game screen.
			swipeBox_.scrollEnable_ = total > view.GetGameWidth();
			swipeBox_.componentKey_ = 1;
		}

		SwipeBox.SwipeItem[] items = swipeBox_.GetItems();
		for (int i = 0; i < items.Length; i++) {
			int n = 13;//ANIMATION_NUM
			// Item i becomes visible after 50 * (i + 1) ms, so the boxes appear left to right. For
			// example, at openTime_ 120 the step is 2, so items 0 and 1 show and item 2 does not.
			int m = (int)(openTime_ / 50) - i;
			if (m <= 0) {
				items[i].Visible = false;
				continue;
			}
			items[i].Visible = true;
			// The slide offset uses boxHeight_ and 0 as its endpoints over 13 steps, with the step
			// held at 13/2 + 2 = 8 so the easing stops partway along the curve.
			items[i].OffsetY = Util.Easing2(boxHeight_, 0, n, AppData.ClampMax(m, n / 2 + 2), 0);

			bool isN, isE;
			// Only the enable flag is taken here; it lets the swipe box tell disabled items apart.
			this.GetPopupItems(popups_[i], out isN, out isE);
			items[i].Enable = isE;
		}

		// A row that fits is centred on center_ and then clamped to the screen. For example, with
		// center 20, total 152 and width 240, x = max(20 - 76, 0) = 0. A wider row spans the whole
		// screen and scrolls.
		if (total <= view.GetGameWidth()) {
			int x = AppData.ClampMin(center_ - total/2, 0);
			x = AppData.ClampMax(x, view.GetGameWidth() - total);
			swipeBox_.Draw(g, x, bottom_ - boxHeight_, total, boxHeight_, center_, this.ItemRender);
		}
		else {
			swipeBox_.Draw(g, 0, bottom_ - boxHeight_, view.GetGameWidth(), boxHeight_, center_, this.ItemRender);
		}
		return;
	}

	private void ItemRender(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item) {
		int n = 13;//ANIMATION_NUM
		// The item's animation step, computed as in Draw; while it is below 8, the jump flag
		// passed to DrawPopup keeps the touch guide hidden.
		int m = (int)(openTime_ / 50) - item.Index;

		this.DrawPopup(g, x, y, item.Index, popups_[item.Index], item.Focus, m < n-5);
	}

	private void DrawPopup(Graphics g, int x, int y, int index, Popup popup, bool isSelect = false, bool jump = false) {
		AppData app = AppData.GetInstance();
		SubForm sub = app.GetSubForm(FormType.Building);
		bool select = isSelect;
		int width = boxWidth_;
		int height = boxHeight_;
        bool isSpeedUp = false;
		long speedUpTime = 0;
		Building building = null;
		// For SpeedUp the building comes from the Building sub-form, and the remaining time is
		// read only when a speed-up is already running.
		if (popup.Type == PopupType.SpeedUp) {
			SubForm buildingForm = app.GetSubForm(FormType.Building);
            if (buildingForm != null) {
                building = buildingForm.building_;
            }
            if (buildingForm != null && buildingForm.building_ != null && buildingForm.building_.speedUp_) {
				isSpeedUp = true;
				speedUpTime = buildingForm.building_.speedUpTime_;
			}
        }
	    bool isN, isEnable=true;
	    int itemNum = this.GetPopupItems(popup, out isN, out isEnable);
	    if (!isEnable) {
	        select = false;
	    }
		// The 1.05 scale around the box centre pushed here is popped by the highlight pass at the
		// end; both depend on the same select flag, which is not changed in between.
		if (select) { //animation
			g.PushMatrix(Matrix.ScaleTemporary(1.05f, 1.05f, width/2, height/2));
		}
		if (!isEnable) {
	        g.PushBlendMode(3, 0);
		}

		// The icon frame index is the popup type, or 17 while a speed-up is running. Frames 0 and
		// 1 are two layers of the same icon.
		app.resGame_.DrawSeb(g, x, y, (int)AppData.RESGAME_POPUP_ICON, isSpeedUp ? 17 : (int)popup.Type, 0);
		app.resGame_.DrawSeb(g, x, y, (int)AppData.RESGAME_POPUP_ICON, isSpeedUp ? 17 : (int)popup.Type, 1);

		if (!isEnable) {
	        g.PopBlendMode();
		}

		if (popup.Type == PopupType.Group1 || popup.Type == PopupType.Group2 || popup.Type == PopupType.Group3) {
			Group group = null;
			if (popup.Type == PopupType.Group1) {
				group = app.groups_[0];
			}
			if (popup.Type == PopupType.Group2) {
				group = app.groups_[1];
			}
			if (popup.Type == PopupType.Group3) {
				group = app.groups_[2];
			}
			// The driver portrait is shown only for a group whose driver_ is not -1; it sits in
			// the bottom-right corner and moves 2 pixels when selected to follow the scale.
			if (group != null && group.driver_ != -1) {
				int driverX = (int)(x+width-15);
				int driverY = (int)(y+height-8);
				if (select) {
					driverX += 2;
					driverY += 2;
				}
                app.DrawChara(g, driverX, driverY, 0, 0, group.GetDriver(), 0, -1);
			}

			int frame = group != null ? group.GetWorkStrFrame() : -1;
			if (frame != -1) {
				int anchorX = (int)(x + width / 2);
				int anchorY = (int)(y - 4);
				if (select) {
					anchorX ++;
				}
				app.resGame_.DrawSebAnchor(g, anchorX, anchorY, (int)AppData.RESGAME_WORKSTR, frame, 2);
			}
		}
		if (popup.Type == PopupType.Car) {
			Car car = app.garage_[popup.Value];
			g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0, 0));
			float carX = (int)(x+width/2) + 2;
			float carY = (int)(y+height-8);
			if (car.IsDevelop()) {
				carX -= 2f;
				carY -= 5f;
			}
			app.DrawCar(g, carX, carY, new paint.PaintCar(car, 4, 0, 0, 0), 0, -1);
			g.PopMatrix();
			
			float carNameX = (int)(x+width/2) - 2;
			float carNameY = y+9;
			int fontNum = 7;
			Font font = g.GetFont();
			font.SetSize(fontNum);
			// Long car names drop from font size 7 to 6 and move down one pixel so they fit within
			// the box width minus 6.
			if (font.StringWidth(car.name_) >= boxWidth_ - 6) {
				fontNum = 6;
				carNameY += 1;
			}
			if (select) {
				carNameX += 2;
 				g.PushFont(fontNum+1);
			}
			else {
 				g.PushFont(fontNum);
			}
			g.SetColor(255, 255, 255);
			Util.DrawStringShadow(g, car.name_, carNameX, carNameY, Graphics.GetColorOfRGB(30, 30, 30), 2);
			g.PopFont();
		}
		if (popup.Type == PopupType.Store || popup.Type == PopupType.Item || popup.Type == PopupType.Parts || popup.Type == PopupType.Kit) {
			// The count badge uses the number from GetPopupItems and sits at the bottom-right
			// corner.
			int countX = x+width-5;
			int countY = y+height-5;
            if (select) {
                countX += 2;
                countY += 2;
            }

	        if (!isEnable) {
		        g.PushBlendMode(3, 0);
	        }
			app.DrawNumImage(g, 95, itemNum, countX, countY, 0, 68);

	        if (!isEnable) {
		        g.PopBlendMode();
	        }
		}
		if (popup.Type == PopupType.SpeedUp) {
			int px = x;
		    int py = y;
			// The speed-up digits are drawn in local coordinates, starting from the box origin.
			g.BeginLocalCoordination(ref px, ref py);
            if (isSpeedUp) {
				app.DrawTimeDigital2(g, px+width-17, py+height-11, speedUpTime, 68);
            }
			else {
		        if (!isEnable) {
			        g.PushBlendMode(3, 0);
		        }

				// The hour count defaults to 24 when no Building sub-form or building is present.
				int hour = 24;
				if (sub != null && sub.building_ != null) {
					hour = sub.building_.GetSpeedUpHour();
				}
				app.DrawNumImage(g, 186, hour, px+width-22, py+height-11, 0, 68);
				// The medal cost is drawn under these sub-form conditions. With no building the
				// cost is 0, and a cost below 100 is moved 8 pixels left.
				if (sub == null || sub.building_ == null || sub.building_.model_.appliId_ == -1 || sub.lineup_ == null) {
					app.DrawMedal(g, px+8, py+height-26, 0.5f);
					int medal = 0;
					if (building != null) {
						medal = building.GetSpeedUpCost();
					}
					app.DrawNumImage(g, 92, medal, px+50+(medal < 100 ? -8 : 0), py+height-12, 0, 68);
				}

			    if (!isEnable) {
				    g.PopBlendMode();
			    }
			}
			g.EndLocalCoordination();
		}
		if (isN) {
			app.DrawNew(g, x-1, y+2, 0, 1f);
		}

		// The highlight pass redraws the icon with blend mode 1 and render mode 1 on top of it,
		// then pops the scale matrix pushed for the selection.
		if (select) {
	        g.PushBlendMode(1, 255, 255, 255, 255);
	        g.PushRenderMode(1, 128, 128);
			app.resGame_.DrawSeb(g, (float)x, (float)y, (int)AppData.RESGAME_POPUP_ICON, (int)popup.Type);
	        g.PopRenderMode();
	        g.PopBlendMode();
			g.PopMatrix();
		}
		
		if (open_) {
			// Touch zone 39 is registered only while open, with 5 pixels of padding on each side,
			// and carries the entry index that OnTouchEvent uses.
			GameView.AddTouch(g, 39, x-5, y-5, boxWidth_+10, boxHeight_+10, index);
		}

		//タッチガイド
		if (open_ && !jump && IsShowTouchGuide(popup)) {
			// For Parts the guide is skipped when showTouchGuideFrames_ equals the current total
			// frame count.
			if (popup.Type == PopupType.Parts && app.showTouchGuideFrames_ == IApplication.GetCurrentApp().GetTotalFrames()) {
				return;
			}
			app.DrawTouchGuide(g, x + boxWidth_/2 - 2, y + 7, 2);
		}
	}

	public bool IsShowTouchGuide(Popup popup) {
		AppData app = AppData.GetInstance();
		// Returns on the first touch-guide parameter row whose kind is 2, whose target is this
		// popup type and which is visible. The analyze guide is hidden once a factory car exists
		// for the id kept in save_.ints[90].
		for (int j = 0; j < AppData.TGUIDE_END; j++) {
			int[] param = AppData.TOUCHGUIDE_PARAMS[j];
			if (param[0] == 2 && param[1] == (int)popup.Type && app.IsTouchGuideVisible(j)) {
				if (j == AppData.TGUIDE_ANALYZE && app.ExistFactoryCar(app.save_.ints[90])) {
					return false;
				}
				return true;
			}
		}
		// A Car entry also shows the analyze guide when its own car has that saved id and no
		// factory car for it exists yet.
		if (popup.Type == PopupType.Car && app.IsTouchGuideVisible(AppData.TGUIDE_ANALYZE) && app.garage_[popup.Value].id_ == app.save_.ints[90]) {
			if (app.ExistFactoryCar(app.save_.ints[90])) {
				return false;
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Same check as the instance version, but over every type in one HIERARCHY row; row 1 also
	/// shows the analyze guide when any garage car has the saved id.
	/// </summary>
	public static bool IsShowTouchGuide(int index) {
		AppData app = AppData.GetInstance();
		for (int i = 0; i < HIERARCHY[index].Length; i++) {
			PopupType type = HIERARCHY[index][i];
			for (int j = 0; j < AppData.TGUIDE_END; j++) {
				int[] param = AppData.TOUCHGUIDE_PARAMS[j];
				if (param[0] == 2 && param[1] == (int)type && app.IsTouchGuideVisible(j)) {
					if (j == AppData.TGUIDE_ANALYZE && app.ExistFactoryCar(app.save_.ints[90])) {
						return false;
					}
					return true;
				}
			}
		}
		if (index == 1 && app.IsTouchGuideVisible(AppData.TGUIDE_ANALYZE)) {
			if (app.ExistFactoryCar(app.save_.ints[90])) {
				return false;
			}
			for (int i = 0; i < app.garage_.Count; i++) {
				if (app.garage_[i].id_ == app.save_.ints[90]) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Clears previous entries and the swipe box, so the caller adds entries after Open. With skip,
	/// openTime_ starts at 100 ms, so items 0 and 1 show at once with animation steps 2 and 1.
	/// </summary>
	public PopupPanel Open(int center, int bottom, bool skip = false) {
		this.open_ = true;
		this.lastTime_ = JSystem.CurrentTimeMillis();
		popups_.Clear();
		if (skip) {
			openTime_ = OPEN_TIME;
		}
		center_ = center;
		bottom_ = bottom;
		swipeBox_ = null;
		return this;
	}

	public void SetCenter(int center) {
		center_ = center;
	}

	public void SetBottom(int bottom) {
		bottom_ = bottom;
	}
	
	/// <summary>
	/// Each type is added with Value 0, so this overload is not suited to Car entries, which need a
	/// garage index.
	/// </summary>
	public PopupPanel Add(params PopupType[] popups) {
		for (int i = 0; i < popups.Length; i++) {
			popups_.Add(new Popup(popups[i]));
		}
		return this;
	}
	
	public PopupPanel Add(Popup popup, params Popup[] popups) {
		popups_.Add(popup);
		for (int i = 0; i < popups.Length; i++) {
			popups_.Add(popups[i]);
		}
		return this;
	}

	/// <summary>
	/// Clears the timer and the swipe box, so the next Draw returns early until the panel is opened
	/// again.
	/// </summary>
	public void Close(bool skip = false) {
		this.open_ = false;
		this.lastTime_ = JSystem.CurrentTimeMillis();
		if (skip) {
			openTime_ = 0;
		}
		openTime_ = 0;
		swipeBox_ = null;
	}
	
	public bool IsOpen() {
		return open_;
	}

	/// <summary>
	/// Returns false when the event was used and true to let it pass on; a closed panel passes
	/// every event.
	/// </summary>
	public bool OnTouchEvent(bririlin.unity.surface.TouchEvent e) {
		if (!open_) {
			return true;
		}

		//swipe box
		if (swipeBox_ != null) {
			//決定検出はタッチハンドラを抜けた直後に検出するので、先にここで決定検出する
	        int select = swipeBox_.GetDecide();
			if (select != -1) {//decide
				Decide(popups_[select]);
				if (IsOpen()) {
					swipeBox_.CancelDecide();//たぶんsizeが変わるため、StaticXmlがリセットされる。記憶しておいたポップアップ番号も変わる恐れがある
				}
				return false;
			}
			// An event the swipe box handles is not checked against the touch ids below.
			if (!swipeBox_.OnTouchEvent(e)) {
				return false;
			}
		}

		if (e.component.id == 39) {
			if (e.type == 1) {
				Decide(popups_[e.component.value]);
			}
			return false;
		}
		// Touch id 40 closes the panel on event type 0.
		if (e.component.id == 40) {
			if (e.type == 0) {
				Close();
			}
			return false;
		}
	    return true;
	}

	/// <summary>
	/// A disabled entry does nothing. Store entries, and group entries whose form is not already
	/// open, end with Close(true), as do Garage, Tune, Car, Evolution and MakeCar when there is
	/// space. Employ, Layoff, Paint, Lock, SpeedUp, a full garage and an already open group or
	/// store form return and leave the panel open.
	/// </summary>
	private void Decide(Popup popup) {
		AppData app = AppData.GetInstance();
		bool isN, isEnable;
		this.GetPopupItems(popup, out isN, out isEnable);
		if (!isEnable) {
			return;
		}

		GameView.ClearMarker();

		FormManager f = FormManager.GetInstance();
		if (popup.Type == PopupType.Garage) {
			f.Push(new SubForm(FormType.EGarage));
		}
		if (popup.Type == PopupType.Tune) {
			f.Push(new SubForm(FormType.ETune));
		}
		if (popup.Type == PopupType.MakeCar) {
			// When the car count has reached the maximum, a message dialog is shown instead and
			// the panel stays open.
			if (app.GetCarMax() <= app.GetCarTotal()) {
				f.Push(SubForm.MakeDialog(Language.LT("車庫に空きがありません")));
				return;
			}
			f.Push(new SubForm(FormType.EMakeCar));
		}
		if (popup.Type == PopupType.Car) {
			SubForm sub = new SubForm(FormType.EGarageCar);
			sub.page_ = popup.Value;
			f.Push(sub);
		}
		if (popup.Type == PopupType.Group1 || popup.Type == PopupType.Group2 || popup.Type == PopupType.Group3) {
			SubForm sub = app.GetSubForm(FormType.EGroup);
			int g = 0;
			if (popup.Type == PopupType.Group1) {
				g = 0;
			}
			if (popup.Type == PopupType.Group2) {
				g = 1;
			}
			if (popup.Type == PopupType.Group3) {
				g = 2;
			}
			// An existing group form is switched to the chosen group (0 to 2) rather than opening
			// a second copy.
			if (sub != null) {
				sub.value1_ = g;
				return;
			}
			else {
				sub = new SubForm(FormType.EGroup);
				sub.value1_ = g;
				f.Push(sub);
			}
		}
		if (popup.Type == PopupType.Employ) {
			SubForm sub = app.GetSubForm(FormType.EGroup);
			SubForm request = new SubForm(FormType.EEmploy);
			request.value1_ = -1;
			if (sub != null) {
				// When a group form is open, the new request is tied to the group it shows.
				request.group_ = app.groups_[sub.value1_];
			}
			f.Push(request);
			return;
		}
		if (popup.Type == PopupType.Layoff) {
			SubForm sub = app.GetSubForm(FormType.EGroup);
			SubForm request = new SubForm(FormType.ELayoff);
			request.arg1_ = -1;
			request.arg2_ = 2;
			if (sub != null) {
				request.group_ = app.groups_[sub.value1_];
			}
			f.Push(request);
			return;
		}
		if (popup.Type == PopupType.Store || popup.Type == PopupType.Item || popup.Type == PopupType.Parts || popup.Type == PopupType.Kit) {
			// The store tab index follows the type: Store 0, Item 1, Parts 2, Kit 3. An open store
			// form only switches tabs.
			SubForm sub = app.GetSubForm(FormType.EStore_);
			int index = 0;
			if (popup.Type == PopupType.Item) {
				index = 1;
			}
			if (popup.Type == PopupType.Parts) {
				index = 2;
			}
			if (popup.Type == PopupType.Kit) {
				index = 3;
			}
			if (sub != null) {
				sub.ChangeStoreWindow(index);
				return;
			} else {
				sub = new SubForm(FormType.EStore_);
				sub.arg1_ = index;
				f.Push(sub);
			}
		}
		if (popup.Type == PopupType.Evolution) {
			SubForm sub = new SubForm(FormType.EBuildingDebelopList);
			f.Push(sub);
		}
		// The paint form opens only on garage page 0 for the selected car when its state_ is 0,
		// starting from the car's current colour.
		if (popup.Type == PopupType.Paint) {
			SubForm sub = app.GetSubForm(FormType.EGarage);
			if (sub != null) {
				if (sub.page_ == 0) {
					if (sub.list1_.Length > 0) {
						Car car = app.garage_[sub.list1_[sub.select_]];
						if (car.state_ == 0) {
							sub = new SubForm(FormType.ETunePaint);
							sub.car_ = car;
							sub.select_ = car.color_;
							sub.arg1_ = 1;
							f.Push(sub);
						}
					}
				}
			}
			return;
		}
		// Toggles the lock of the selected car on page 0, kit on page 1 or parts on page 2, and
		// plays sound 47 on lock and 46 on unlock. Pages 1 and 2 read dataTable_ at page_ - 1.
		if (popup.Type == PopupType.Lock) {
			SubForm sub = app.GetSubForm(FormType.EGarage);
			if (sub != null) {
				if (sub.page_ == 0 && sub.list1_.Length > 0 && sub.list1_[sub.select_] != -1) {
					Car car = app.garage_[sub.list1_[sub.select_]];
					car.lock_ = !car.lock_;
					if (car.lock_) {
						app.PlaySe(47);
					}
					else {
						app.PlaySe(46);
					}
				}
				if (sub.page_ == 1 && sub.dataTable_[sub.page_-1].List.Count > 0) {
					DataPack dataPack = sub.dataTable_[sub.page_-1].List[sub.select_];
					CarKit carKit = dataPack.Get<CarKit>();
					carKit.lock_ = !carKit.lock_;
					if (carKit.lock_) {
						app.PlaySe(47);
					}
					else {
						app.PlaySe(46);
					}
				}
				if (sub.page_ == 2 && sub.dataTable_[sub.page_-1].List.Count > 0) {
					DataPack dataPack = sub.dataTable_[sub.page_-1].List[sub.select_];
					Parts parts = dataPack.Get<Parts>();
					parts.lock_ = !parts.lock_;
					if (parts.lock_) {
						app.PlaySe(47);
					}
					else {
						app.PlaySe(46);
					}
				}
			}
			return;
		}
		if (popup.Type == PopupType.SpeedUp) {
			SubForm sub = app.GetSubForm(FormType.Building);
			// Only a building without a running speed-up gets a dialog. It is either the medal
			// shortage notice or the confirm prompt, and both carry dialog id 8007.
			if (sub != null && sub.building_ != null && !sub.building_.speedUp_) {
            	int medal = sub.building_.GetSpeedUpCost();
				if (!app.CheckMedal(medal)) {
					sub.dialog_ = SubForm.MakeDialog(Language.LT("GPメダルが不足しています"), 2, medal);
				}
				else {
					sub.dialog_ = SubForm.MakeDialog(Language.LT("メダルを使って\nスピードアップします"), Language.LT("はい\tいいえ"));
				}
				sub.dialog_.dialogId_ = 8007;
				app.Push(sub.dialog_);
			}
			return;
		}

		Close(true);//食わないように気をつける
	}

	/// <summary>
	/// Returns the badge count and sets the new and enable flags; Decide and Draw both rely on the
	/// enable flag, so a change here also changes whether a tap works.
	/// </summary>
	private int GetPopupItems(Popup popup, out bool isNew, out bool isEnable) {
		isNew = false;
		isEnable = true;
		int itemNum = 0;
		AppData app = AppData.GetInstance();
		Store store = Store.GetInstance();
		// Garage shows the number of cars and is disabled when there are none.
		if (popup.Type == PopupType.Garage) {
			if (app.garage_.Count <= 0) {
				isEnable = false;
			}
			itemNum = app.garage_.Count;
		}
		else if (popup.Type == PopupType.Layoff) {
			for (int i = 0; i < app.groups_.Length; i++) {
				Group group = app.groups_[i];
				if (group != null) {
			    	itemNum += group.GetMemberNum();
				}
			}
		}
		else if (popup.Type == PopupType.Employ) {
			for (int i = 0; i < app.characters_.Length; i++) {
				Character tmpChara = app.characters_[i];
			    if (tmpChara == null || !tmpChara.CheckOfferList()) {
			    	continue;
			    }
		    	itemNum++;
				if (tmpChara.new_) {
		    		isNew = true;
				}
			}
		}
		else if (popup.Type == PopupType.Store) {
			// Store counts the store total plus the stock of item 200 plus every non-null part on
			// garage cars; store entries of type 4 or 1 with their new flag mark the entry as new.
			itemNum += store.GetTotal() + app.itemData_[200].stock_;
			for (int i = 0; i < store.stock_.Count; i++) {
				DataPack dataPack = store.stock_[i];
				if (dataPack.type_ == 4 && dataPack.Get<ItemData>().storeNew_) {
					isNew = true;
				}
				if (dataPack.type_ == 1 && dataPack.Get<Parts>().new_) {
					isNew = true;
				}
			}
			for (int i = 0; i < app.garage_.Count; i++) {
				for (int j = 0; j < app.garage_[i].parts_.Length; j++) {
					if (app.garage_[i].parts_[j] == null) {
						continue;
					}
					itemNum++;
					if (app.garage_[i].parts_[j].new_) {
						isNew = true;
					}
				}
			}
			if (itemNum <= 0) {
				isEnable = false;
			}
		}
		else if (popup.Type == PopupType.Item) {
			// Item counts the stock of item 200 plus store entries of type 4.
			itemNum += app.itemData_[200].stock_;
			for (int i = 0; i < store.stock_.Count; i++) {
				DataPack dataPack = store.stock_[i];
				if (dataPack.type_ != 4) {
					continue;
				}
				itemNum++;
				if (dataPack.Get<ItemData>().storeNew_) {
					isNew = true;
				}
			}
			if (itemNum <= 0) {
				isEnable = false;
			}
		}
		else if (popup.Type == PopupType.Parts) {
			// Parts counts store entries of type 1 plus every non-null part fitted to garage cars.
			for (int i = 0; i < store.stock_.Count; i++) {
				DataPack dataPack = store.stock_[i];
				if (dataPack.type_ != 1) {
					continue;
				}
				itemNum++;
				if (dataPack.Get<Parts>().new_) {
					isNew = true;
				}
			}
			for (int i = 0; i < app.garage_.Count; i++) {
				for (int j = 0; j < app.garage_[i].parts_.Length; j++) {
					if (app.garage_[i].parts_[j] == null) {
						continue;
					}
					itemNum++;
					if (app.garage_[i].parts_[j].new_) {
						isNew = true;
					}
				}
			}
			if (itemNum <= 0) {
				isEnable = false;
			}
		}
		else if (popup.Type == PopupType.Kit) {
			itemNum = store.kits_.Count;
			if (itemNum <= 0) {
				isEnable = false;
			}
		}
		else if (popup.Type == PopupType.Evolution) {
			itemNum = 1;
		}
		else if (popup.Type == PopupType.Tune) {
			for (int i = 0; i < app.carData_.Length; i++) {
				data.CarData carData = app.carData_[i];
				if (carData == null || !carData.tunePossible_) {
					continue;
				}
				itemNum++;
				if (carData.tuneNew_) {
					isNew = true;
				}
			}
		}
		else if (popup.Type == PopupType.Paint) {
			// Paint is enabled only for the selected car on garage page 0 with state_ 0 whose car
			// data passes Check(4).
			SubForm sub = app.GetSubForm(FormType.EGarage);
			if (sub != null) {
				if (sub.page_ == 0) {
					if (sub.list1_.Length > 0 && sub.list1_[sub.select_] != -1) {
						Car car = app.garage_[sub.list1_[sub.select_]];
						if (car.state_ == 0 && car.GetData().Check(4)) {
							itemNum++;
						}						
					}
				}
			}
			if (itemNum == 0) {
				isEnable = false;
			}
		}
		else if (popup.Type == PopupType.Lock) {
			SubForm sub = app.GetSubForm(FormType.EGarage);
			// Lock is disabled without a garage form, when the selected page-0 slot is -1 or when
			// the current data page is empty.
			if (sub == null ||
				(sub.page_ == 0 && sub.list1_.Length > 0 && sub.list1_[sub.select_] == -1) ||
				(sub.page_ >= 1 && sub.dataTable_[sub.page_-1].List.Count == 0)) {
				isEnable = false;
			}
			else {
				itemNum++;
			}
		}
		else if (popup.Type == PopupType.SpeedUp) {
			SubForm sub = app.GetSubForm(FormType.Building);
			// SpeedUp is disabled only when a speed-up is running, the model's appliId_ is -1 and
			// the building is not linked to a gate; its count stays 0.
			if (sub != null && sub.building_ != null && sub.building_.speedUp_ && sub.building_.model_.appliId_ == -1 && !sub.building_.linkedGate_) {
				isEnable = false;
			}
		}
		else {
			// MakeCar, Car, the group types and SpeedUpTime use a count of 1.
			itemNum = 1;
		}
		return itemNum;
	}

	/// <summary>
	/// Linear scan by type, so Car entries with different Values all match the same query.
	/// </summary>
	public bool Contains(PopupType popup) {
		for (int i = 0; i < popups_.Count; i++) {
			if (popups_[i].Type == popup) {
				return true;
			}
		}
		return false;
	}
}
}
