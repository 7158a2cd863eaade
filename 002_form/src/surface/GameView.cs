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
			return view.AddTouchComponent(id, 0, 0, view.GetGameWidth(), view.GetGameHeight(), value, option);
		}

		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int width, int height)
		{
			return AddTouch(g, id, x, y, width, height, 0, null);
		}

		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int width, int height, int value)
		{
			return AddTouch(g, id, x, y, width, height, value, null);
		}

		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int width, int height, int value, TouchOption option)
		{
			return GetInstance().AddTouchComponent(id, x, y, width, height, value, option);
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

		protected override void OnTouchEvent(TouchEvent evt)
		{
			global::form.MyFormBase top = global::form.FormManager.GetInstance().GetTopForm() as global::form.MyFormBase;
			if (top != null) {
				top.OnTouchEvent(evt);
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
