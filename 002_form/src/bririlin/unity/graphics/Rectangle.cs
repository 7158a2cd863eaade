namespace bririlin.unity.graphics
{
	/// <summary>
	/// A rectangle by its edges: left, top, right and bottom (right and bottom exclusive).
	/// </summary>
	public class Rectangle
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public Rectangle()
		{
		}

		public Rectangle(int left, int top, int right, int bottom)
		{
			Set(left, top, right, bottom);
		}

		public void Set(int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		public void Set(Rectangle src)
		{
			Set(src.left, src.top, src.right, src.bottom);
		}

		public int Width()
		{
			return right - left;
		}

		public int Height()
		{
			return bottom - top;
		}

		public override bool Equals(object obj)
		{
			Rectangle r = obj as Rectangle;
			return r != null && r.left == left && r.top == top && r.right == right && r.bottom == bottom;
		}

		public override int GetHashCode()
		{
			return ((left * 31 + top) * 31 + right) * 31 + bottom;
		}
	}

	/// <summary>
	/// A rectangle by its edges in floats: left, top, right and bottom.
	/// </summary>
	public class RectangleF
	{
		public float left;
		public float top;
		public float right;
		public float bottom;

		public RectangleF()
		{
		}

		public void Set(float left, float top, float right, float bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		public void Set(RectangleF src)
		{
			Set(src.left, src.top, src.right, src.bottom);
		}

		public float Width()
		{
			return right - left;
		}

		public float Height()
		{
			return bottom - top;
		}

		/// <summary>The engine's rectangle: position and size.</summary>
		public UnityEngine.Rect ToRect()
		{
			return new UnityEngine.Rect(left, top, right - left, bottom - top);
		}
	}
}
