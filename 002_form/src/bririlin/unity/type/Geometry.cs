namespace bririlin.unity.type
{
	/// <summary>A map point: X, Y and height H.</summary>
	public class Point
	{
		public int X;
		public int Y;
		public int H;
	}

	/// <summary>A map point in floats: X, Y and height H.</summary>
	public class PointF
	{
		public float X;
		public float Y;
		public float H;

		public PointF()
		{
		}

		public PointF(float x, float y, float h)
		{
			X = x;
			Y = y;
			H = h;
		}
	}

	/// <summary>A map cell: column Xi, row Yi and level Hi.</summary>
	public class Location
	{
		public int Xi;
		public int Yi;
		public int Hi;

		public Location()
		{
		}

		public Location(int xi, int yi, int hi)
		{
			Xi = xi;
			Yi = yi;
			Hi = hi;
		}
	}

	public class Circle
	{
		public int X;
		public int Y;
		public int H;
		public int Radius;
	}

	public class CircleF
	{
		public float X;
		public float Y;
		public float H;
		public float Radius;
	}

	public class Cylinder
	{
		public int X;
		public int Y;
		public int H;
		public int Radius;
		public int Height;
	}

	public class CylinderF
	{
		public float X;
		public float Y;
		public float H;
		public float Radius;
		public float Height;
	}

	/// <summary>A rectangle by corner X, Y and its Width and Height.</summary>
	public class Rect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public Rect()
		{
		}

		public Rect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	public class RectF
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;
	}

	public class Size
	{
		public int Width;
		public int Height;
	}

	public class SizeF
	{
		public float Width;
		public float Height;

		public SizeF()
		{
		}

		public SizeF(float width, float height)
		{
			Width = width;
			Height = height;
		}
	}
}
