using bririlin.unity.component;

namespace bririlin.unity.surface
{
	/// <summary>
	/// A touch area registered on a surface for one frame: id and value name it, x/y/width/height
	/// place it in panel units. Its key joins id (high 32 bits) and value (low 32 bits).
	/// </summary>
	public class TouchComponent
	{
		/** A press elsewhere keeps this component from getting anything but a fresh press. */
		public const int FLAG_EXCLUSIVE = 0x0002;
		/** The touch also goes on to the components below this one. */
		public const int FLAG_CONSUME = 0x0001;

		public SurfaceBase surface_;
		public int id;
		public int x;
		public int y;
		public int width;
		public int height;
		public int value;
		public TouchOption option;
		public UIComponent component;
		public bool isLock;
		public int hasCount;
		public int paintX;
		public int paintY;
		public int priority;

		public TouchComponent()
		{
		}

		public TouchComponent(TouchComponent src)
		{
			surface_ = src.surface_;
			id = src.id;
			x = src.x;
			y = src.y;
			width = src.width;
			height = src.height;
			value = src.value;
			option = src.option;
			component = src.component;
			isLock = src.isLock;
			hasCount = src.hasCount;
			paintX = src.paintX;
			paintY = src.paintY;
			priority = src.priority;
		}

		public void Init()
		{
			surface_ = null;
			id = value = 0;
			x = y = width = height = 0;
			option = null;
			component = null;
			isLock = false;
			hasCount = 0;
			paintX = paintY = 0;
			priority = 0;
		}

		public long GetKey()
		{
			return GetKey(id, value);
		}

		public static long GetKey(int id, int value)
		{
			return ((long)id << 32) | (uint)value;
		}

		public static int GetId(long key)
		{
			return (int)(key >> 32);
		}

		public int GetPriority()
		{
			return priority;
		}

		/// <summary>Whether the option holds the flag; a component with no option holds none.</summary>
		public bool Check(int flag)
		{
			return option != null && option.Check(flag);
		}

		/// <summary>Where the button was painted, for the touch effect.</summary>
		public void SetPaint(int x, int y)
		{
			paintX = x;
			paintY = y;
		}
	}
}
