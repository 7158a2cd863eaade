using System;

using bririlin.unity.m3d4.util3d;

namespace bririlin.unity.math
{
	/// <summary>
	/// Plane geometry for the map and the race. Points given as Vector3D use x and z; angles are
	/// in degrees, measured clockwise from the +y axis: VecToAngle(x, y) is 0 for (0, 1) and 90
	/// for (1, 0).
	/// </summary>
	public static class BririlinMath
	{
		public static int Pow(int x, int n)
		{
			int ret = 1;
			for (int i = 0; i < n; i++)
			{
				ret *= x;
			}
			return ret;
		}

		public static double Cbrt(double x)
		{
			return Math.Cbrt(x);
		}

		public static float DotProduct(float ax, float ay, float bx, float by)
		{
			return ax * bx + ay * by;
		}

		/// <summary>The dot product of (x2, y2) - (x1, y1) and (x3, y3) - (x1, y1).</summary>
		public static float DotProduct(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			return (x2 - x1) * (x3 - x1) + (y2 - y1) * (y3 - y1);
		}

		/// <summary>
		/// The side of the line from a to b on which p lies: 1 where the cross product of b - a and
		/// p - a is positive, -1 where it is negative, 0 on the line.
		/// </summary>
		public static int GetLineSide(int px, int py, int ax, int ay, int bx, int by)
		{
			long cross = (long)(bx - ax) * (py - ay) - (long)(by - ay) * (px - ax);
			return Math.Sign(cross);
		}

		/// <summary>The angle of the vector (x, y) in [0, 360); a zero vector has none.</summary>
		public static float VecToAngle(float x, float y)
		{
			if (x == 0f && y == 0f)
			{
				throw new ArithmeticException("VecToAngle: zero vector");
			}
			float angle = (float)(Math.Atan2(x, y) * 180.0 / Math.PI);
			if (angle < 0f)
			{
				angle += 360f;
			}
			return angle;
		}

		/// <summary>The turn from the first vector to the second, in [0, 360).</summary>
		public static float VecToAngle(float x1, float y1, float x2, float y2)
		{
			float angle = VecToAngle(x2, y2) - VecToAngle(x1, y1);
			if (angle < 0f)
			{
				angle += 360f;
			}
			return angle;
		}

		/// <summary>The turn from angle a to angle b, in (-180, 180].</summary>
		public static float GetDifferenceAngle(float a, float b)
		{
			float d = (b - a) % 360f;
			if (d > 180f)
			{
				d -= 360f;
			}
			else if (d <= -180f)
			{
				d += 360f;
			}
			return d;
		}

		/// <summary>A normal of the line from (x1, y1) to (x2, y2): (dy, -dx), not normalised.</summary>
		public static float[] GetNormalVector2D(float x1, float y1, float x2, float y2)
		{
			return new float[] { y2 - y1, -(x2 - x1) };
		}

		public static float GetTriangleArea(float ax, float ay, float bx, float by, float cx, float cy)
		{
			return Math.Abs((bx - ax) * (cy - ay) - (cx - ax) * (by - ay)) / 2f;
		}

		/// <summary>Whether the point lies in the rect, edges included.</summary>
		public static bool CheckHitPointRect(float px, float py, float rx, float ry, float rw, float rh)
		{
			return rx <= px && px <= rx + rw && ry <= py && py <= ry + rh;
		}

		/// <summary>Whether the two rects (x, y, width, height) overlap.</summary>
		public static bool CheckHitRect(float x1, float y1, float w1, float h1, float x2, float y2, float w2, float h2)
		{
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}

		public static bool CheckHitPointCircle(Vector3D p, Vector3D center, float radius)
		{
			float dx = p.GetX() - center.GetX();
			float dz = p.GetZ() - center.GetZ();
			return dx * dx + dz * dz <= radius * radius;
		}

		/// <summary>
		/// Whether the segments (x1, y1)-(x2, y2) and (x3, y3)-(x4, y4) cross; touching ends
		/// count. The crossing point, when there is one, goes into cross[0], cross[1].
		/// </summary>
		public static bool CheckHitLine(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4, float[] cross)
		{
			float dx1 = x2 - x1, dy1 = y2 - y1;
			float dx2 = x4 - x3, dy2 = y4 - y3;
			float den = dx1 * dy2 - dy1 * dx2;
			if (den == 0f)
			{
				return false;
			}
			float t = ((x3 - x1) * dy2 - (y3 - y1) * dx2) / den;
			float u = ((x3 - x1) * dy1 - (y3 - y1) * dx1) / den;
			if (t < 0f || t > 1f || u < 0f || u > 1f)
			{
				return false;
			}
			if (cross != null)
			{
				cross[0] = x1 + dx1 * t;
				cross[1] = y1 + dy1 * t;
			}
			return true;
		}

		/// <summary>Whether the segments (x1, y1)-(x2, y2) and (x3, y3)-(x4, y4) cross.</summary>
		public static bool CheckHitLinePlane(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
		{
			return CheckHitLine(x1, y1, x2, y2, x3, y3, x4, y4, null);
		}

		/// <summary>Whether the segments a1-a2 and b1-b2 cross on the x-z plane.</summary>
		public static bool CheckHitLinePlane(Vector3D a1, Vector3D a2, Vector3D b1, Vector3D b2)
		{
			return CheckHitLine(a1.GetX(), a1.GetZ(), a2.GetX(), a2.GetZ(), b1.GetX(), b1.GetZ(), b2.GetX(), b2.GetZ(), null);
		}

		/// <summary>
		/// Where the line through (x1, y1), (x2, y2) meets the line through (x3, y3), (x4, y4).
		/// Parallel lines give false and NaN.
		/// </summary>
		public static bool GetCrossLine(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4, out float x, out float y)
		{
			float dx1 = x2 - x1, dy1 = y2 - y1;
			float dx2 = x4 - x3, dy2 = y4 - y3;
			float den = dx1 * dy2 - dy1 * dx2;
			if (den == 0f)
			{
				x = float.NaN;
				y = float.NaN;
				return false;
			}
			float t = ((x3 - x1) * dy2 - (y3 - y1) * dx2) / den;
			x = x1 + dx1 * t;
			y = y1 + dy1 * t;
			return true;
		}

		/// <summary>The crossing of the two lines as a point (x, 0, y); null when they are parallel.</summary>
		public static Vector3D GetCrossLine(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
		{
			float x, y;
			if (!GetCrossLine(x1, y1, x2, y2, x3, y3, x4, y4, out x, out y))
			{
				return null;
			}
			return new Vector3D(x, 0f, y);
		}

		/// <summary>The crossing of the line a1-a2 with the line b1-b2 on the x-z plane; null when parallel.</summary>
		public static Vector3D GetCrossLine(Vector3D a1, Vector3D a2, Vector3D b1, Vector3D b2)
		{
			return GetCrossLine(a1.GetX(), a1.GetZ(), a2.GetX(), a2.GetZ(), b1.GetX(), b1.GetZ(), b2.GetX(), b2.GetZ());
		}

		/// <summary>The foot of the perpendicular from p to the line through a and b, on the x-z plane.</summary>
		public static Vector3D GetCrossPlane(Vector3D a, Vector3D b, Vector3D p)
		{
			float dx = b.GetX() - a.GetX();
			float dz = b.GetZ() - a.GetZ();
			float len2 = dx * dx + dz * dz;
			if (len2 == 0f)
			{
				return new Vector3D(a.GetX(), 0f, a.GetZ());
			}
			float t = ((p.GetX() - a.GetX()) * dx + (p.GetZ() - a.GetZ()) * dz) / len2;
			return new Vector3D(a.GetX() + dx * t, 0f, a.GetZ() + dz * t);
		}

		/// <summary>
		/// Whether the segment from start along vec meets the circle. cross, when given, gets the
		/// first point of contact (start itself when start is already inside).
		/// </summary>
		public static bool CheckHitLineCircle(Vector3D start, Vector3D vec, Vector3D center, float radius, Vector3D cross)
		{
			float fx = start.GetX() - center.GetX();
			float fz = start.GetZ() - center.GetZ();
			float c = fx * fx + fz * fz - radius * radius;
			float t;
			if (c <= 0f)
			{
				t = 0f;
			}
			else
			{
				float vx = vec.GetX();
				float vz = vec.GetZ();
				float a = vx * vx + vz * vz;
				float b = 2f * (fx * vx + fz * vz);
				float disc = b * b - 4f * a * c;
				if (a == 0f || disc < 0f)
				{
					return false;
				}
				t = (-b - (float)Math.Sqrt(disc)) / (2f * a);
				if (t < 0f || t > 1f)
				{
					return false;
				}
			}
			if (cross != null)
			{
				cross.Set(start.GetX() + vec.GetX() * t, 0f, start.GetZ() + vec.GetZ() * t);
			}
			return true;
		}

		private static float[] Result(float[] result)
		{
			return (result != null && result.Length >= 3) ? result : new float[3];
		}

		private static float Dist(float ax, float ay, float bx, float by)
		{
			float dx = bx - ax, dy = by - ay;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>The circle inside triangle abc touching its three sides: { x, y, radius }.</summary>
		public static float[] GetInscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, float[] result = null)
		{
			float[] ret = Result(result);
			float a = Dist(bx, by, cx, cy);
			float b = Dist(cx, cy, ax, ay);
			float c = Dist(ax, ay, bx, by);
			float p = a + b + c;
			ret[0] = (a * ax + b * bx + c * cx) / p;
			ret[1] = (a * ay + b * by + c * cy) / p;
			ret[2] = 2f * GetTriangleArea(ax, ay, bx, by, cx, cy) / p;
			return ret;
		}

		/// <summary>The circle through the three corners of triangle abc: { x, y, radius }.</summary>
		public static float[] GetCircumscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, float[] result = null)
		{
			float[] ret = Result(result);
			float d = 2f * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
			float a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
			ret[0] = (a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d;
			ret[1] = (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d;
			ret[2] = Dist(ret[0], ret[1], ax, ay);
			return ret;
		}

		/// <summary>
		/// The circle outside triangle abc touching side number side (0: bc, 1: ca, 2: ab) and the
		/// other two sides extended: { x, y, radius }.
		/// </summary>
		public static float[] GetEscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, int side, float[] result = null)
		{
			float[] ret = Result(result);
			float a = Dist(bx, by, cx, cy);
			float b = Dist(cx, cy, ax, ay);
			float c = Dist(ax, ay, bx, by);
			if (side == 0) a = -a;
			else if (side == 1) b = -b;
			else c = -c;
			float p = a + b + c;
			ret[0] = (a * ax + b * bx + c * cx) / p;
			ret[1] = (a * ay + b * by + c * cy) / p;
			ret[2] = 2f * GetTriangleArea(ax, ay, bx, by, cx, cy) / p;
			return ret;
		}
	}
}
