using bririlin.unity.ui;

namespace bririlin.unity.surface
{
	/// <summary>
	/// One touch event that a surface hands to its OnTouchEvent: the type, the touch component it
	/// concerns, and the touch position and movement in panel units.
	/// </summary>
	public class TouchEvent
	{
		/** Pressed on the component. */
		public const int DOWN = 0;
		/** Released after a press on the component. */
		public const int RELEASE = 1;
		/** Dragged since the press. */
		public const int DRAG = 2;
		/** The touch is over the component. */
		public const int OVER = 3;
		/** The touch left the component. */
		public const int OUTSIDE = 4;
		/** Pressed and released within SENSITIVE pixels. */
		public const int CLICK = 5;
		/** The touch that started on the component ended. */
		public const int LEAVE = 6;
		/** Moved while touched, without a start point. */
		public const int MOVE = 7;
		/** Dragged by whole grid steps (TouchOption.Drag). */
		public const int GRID_DRAG = 8;
		/** Dragged to a cell (TouchOption dragCell). */
		public const int CELL_DRAG = 9;
		/** The component of the touch was not registered again (10 is the surface's removed event). */
		public const int CLOSED = 10;
		/** Two fingers went down on the component. */
		public const int MULTI_TOUCH = 11;
		/** Two fingers moved on the component; pinch holds the distance change. */
		public const int MULTI_TOUCH_DRAG = 12;
		/** Sent every frame while the component is touched. */
		public const int ON_DRAW = 13;

		public const int TYPE_PRESSED = DOWN;
		public const int TYPE_RELEASED = RELEASE;
		public const int TYPE_DRAGGED = DRAG;
		public const int TYPE_CLICK = CLICK;
		public const int TYPE_CLOSED = CLOSED;

		/** A release closer than this many pixels to the press is a click. */
		public const int SENSITIVE = 10;

		public int type;
		public TouchComponent component;
		public int x;
		public int y;
		public int dx;
		public int dy;
		public float speedX;
		public float speedY;
		public int pinch;
		public int[][] pinchPointBegin_;
		public int[][] pinchPointNow_;

		public TouchEvent()
		{
		}

		public void Init()
		{
			type = -1;
			component = null;
			x = y = dx = dy = 0;
			speedX = speedY = 0f;
			pinch = 0;
		}

		/// <summary>
		/// True while the event means the touch is on the component (pressed, over, dragging or
		/// held); false for the events that end it (release, click, outside, leave, closed).
		/// </summary>
		public bool IsPositive()
		{
			switch (type)
			{
				case DOWN:
				case DRAG:
				case OVER:
				case MOVE:
				case GRID_DRAG:
				case CELL_DRAG:
				case MULTI_TOUCH:
				case MULTI_TOUCH_DRAG:
				case ON_DRAW:
					return true;
			}
			return false;
		}

		public override string ToString()
		{
			return "TouchEvent[type=" + type + (component != null ? ",id=" + component.id + ",value=" + component.value : "") + ",x=" + x + ",y=" + y + "]";
		}
	}
}
