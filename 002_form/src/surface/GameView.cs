using System.Collections.Generic;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace surface
{
	/// <summary>
	/// The surface the forms play on. Forms register their touch areas here while they draw
	/// (the static AddTouch calls), read them back with CheckTouch, and the touch events of this
	/// surface go to the top form of the FormManager.
	/// </summary>
	public class GameView : SurfaceBase
	{
		internal static GameView instance_;

		internal IApplication app_;
		internal TouchEffectManager effMan_;

		/// <summary>
		/// Paints put off until the view is drawn, over the forms: {1, x, y, w, h} is the marker
		/// frame round a focused item.
		/// </summary>
		private List<int[]> delayPaintBuffer_ = new List<int[]>();

		private GameView()
		{
			app_ = IApplication.GetCurrentApp();
			effMan_ = TouchEffectManager.GetInstance();
			SetScaleRatio(app_.GetScaleRatio(false));
		}

		public static GameView GetInstance()
		{
			if (instance_ == null) {
				instance_ = new GameView();
			}
			return instance_;
		}

		/// <summary>
		/// The view draws its markers with plain frames and takes nothing from the archive.
		/// </summary>
		public static void Load(JarInflater jar)
		{
		}

		//---- touch registration ----

		/// <summary>
		/// A touch area over the whole view, e.g. "tap anywhere to go on".
		/// </summary>
		public static TouchComponent AddTouch(int id)
		{
			return AddTouch(id, 0, null);
		}

		public static TouchComponent AddTouch(int id, int value)
		{
			return AddTouch(id, value, null);
		}

		public static TouchComponent AddTouch(int id, TouchOption option)
		{
			return AddTouch(id, 0, option);
		}

		public static TouchComponent AddTouch(int id, int value, TouchOption option)
		{
			GameView view = GetInstance();
			TouchComponent component = view.AddTouchComponent(id, 0, 0, view.GetGameWidth(), view.GetGameHeight(), value, option);
			if (component != null && component.Check(TouchComponent.FLAG_EXCLUSIVE)) {
				component.priority = -1;
			}
			return component;
		}

		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int width, int height)
		{
			return AddTouch(g, id, x, y, width, height, 0, null);
		}

		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int width, int height, int value)
		{
			return AddTouch(g, id, x, y, width, height, value, null);
		}

		/// <summary>
		/// A touch area drawn at x, y of g (moved by g's origin). The option's margin (left, right,
		/// top, bottom) widens it. An exclusive area as wide as the view (a tap anywhere behind the
		/// title's buttons or a popup panel's tiles) is tried after the areas drawn over it, as one
		/// over the whole view is (behind a menu); a narrower one (a group page's member slot)
		/// keeps its place among them.
		/// </summary>
		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int width, int height, int value, TouchOption option)
		{
			x += g.GetOriginX();
			y += g.GetOriginY();
			if (option != null && option.margin != null) {
				x -= option.margin[0];
				width += option.margin[0] + option.margin[1];
				y -= option.margin[2];
				height += option.margin[2] + option.margin[3];
			}
			TouchComponent component = GetInstance().AddTouchComponent(id, x, y, width, height, value, option);
			if (component != null && component.Check(TouchComponent.FLAG_EXCLUSIVE) && width >= GetInstance().GetGameWidth()) {
				component.priority = -1;
			}
			return component;
		}

		/// <summary>
		/// A touch area the size of frame of seb, drawn at x, y.
		/// </summary>
		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value)
		{
			return AddTouch(g, id, x, y, seb, frame, value, null);
		}

		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value, TouchOption option)
		{
			short[] r = seb.GetBoundingRect(frame);
			return AddTouch(g, id, x + r[0], y + r[1], r[2], r[3], value, option);
		}

		//---- markers ----

		public void AddDelayPaintBuffer(Graphics g, int[] paint)
		{
			delayPaintBuffer_.Add(paint);
		}

		public static void ClearMarker()
		{
			GetInstance().delayPaintBuffer_.Clear();
		}

		//---- effects ----

		/// <summary>
		/// Starts touch effect id at x, y; componentId -1 ties it to no touch area.
		/// </summary>
		public TouchEffect AddEffect(int id, float x, float y, int componentId, object arg)
		{
			TouchComponent component = componentId < 0 ? null : GetComponentId(componentId);
			return effMan_.AddEffect(this, id, x, y, component, arg);
		}

		//---- forms ----

		/// <summary>
		/// Opens form over the top form.
		/// </summary>
		public void Push(FormBase form)
		{
			global::form.FormManager.GetInstance().GetTopForm().Push(form);
		}

		/// <summary>
		/// Hands the value packed in tv (type in the high 16 bits, value in the low 16, as
		/// MyFormBase.Tv packs them) to the top form.
		/// </summary>
		public void Set(int tv, TouchComponent component)
		{
			TouchValueAccessor accessor = global::form.FormManager.GetInstance().GetTopForm() as TouchValueAccessor;
			if (accessor != null) {
				accessor.SetTouchValue(tv & ~0xffff, (short)(tv & 0xffff));
			}
		}

		/// <summary>
		/// Width of the soft keys at each side of the view: the pad sits below the view, so none.
		/// </summary>
		public int GetSideSoftWidth()
		{
			return 0;
		}

		/// <summary>
		/// A touch event goes to the top form first; when the form lets it pass (true), a tap
		/// (click) on an area does what its id stands for:
		/// 1 an arrow: the key whose bit number is the value;
		/// 4 the whole view: SELECT, or the key whose bit number is the value;
		/// 2 a button, 3 a value: the option's extra value and the area's value are set on the form
		/// (kind in the high 16 bits, e.g. 0x20000 | row), then the option's keys, else SELECT;
		/// 8, 9, 10, 11 a row of a menu or list: the row is chosen, and a tap on the chosen row
		/// decides it (SELECT).
		/// </summary>
		protected override void OnTouchEvent(TouchEvent evt)
		{
			global::form.MyFormBase top = global::form.FormManager.GetInstance().GetTopForm() as global::form.MyFormBase;
			if (top == null || !top.OnTouchEvent(evt) || evt.type != TouchEvent.CLICK) {
				return;
			}
			TouchComponent c = evt.component;
			Canvas canvas = Canvas.GetInstance();
			switch (c.id) {
			case 1:
				canvas.KeyClick(1 << c.value);
				break;
			case 4:
				canvas.KeyClick(c.value == 0 ? Canvas.KEY_SELECT : 1 << c.value);
				break;
			case 18:
			case 24:
			case 25:
				// A list's arrows: the key they name (1 << value), or a row's value and left (24)
				// or right (25) on it.
				if (c.option != null && c.option.extendValues != 0) {
					Set(c.option.extendValues, c);
				}
				if ((c.value & ~0xffff) != 0) {
					Set(c.value, c);
					canvas.KeyClick(c.id == 24 ? Canvas.KEY_LEFT : Canvas.KEY_RIGHT);
				} else {
					canvas.KeyClick(1 << c.value);
				}
				break;
			case 2:
			case 3:
				if (c.option != null && c.option.extendValues != 0) {
					Set(c.option.extendValues, c);
				}
				Set(c.value, c);
				canvas.KeyClick(c.option != null && c.option.keys != 0 ? c.option.keys : Canvas.KEY_SELECT);
				break;
			case 8:
			case 9:
			case 10:
			case 11:
				bool chosen = top.GetTouchValue(c.value & ~0xffff, 0) == (c.value & 0xffff);
				Set(c.value, c);
				if (chosen) {
					canvas.KeyClick(Canvas.KEY_SELECT);
				}
				break;
			}
		}

		public override void Draw(Graphics g)
		{
			foreach (int[] paint in delayPaintBuffer_) {
				if (paint[0] == 1) {
					g.SetColor(255, 255, 0);
					g.DrawRect(paint[1], paint[2], paint[3], paint[4]);
				}
			}
			delayPaintBuffer_.Clear();
		}

		public override bool IsGameSurface()
		{
			return true;
		}

		public override void RotateClear()
		{
			ClearTouchComponent();
		}
	}
}
