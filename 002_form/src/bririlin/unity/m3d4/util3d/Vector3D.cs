/*
 * A mutable three-float vector whose public fields let Transform pass components by ref. Instance
 * methods change the vector in place, while the operators return new vectors and leave both
 * operands unchanged. Serialize and Deserialize write and read x, y, z in that order through
 * StreamUtil, so the two must stay in step.
 */
using System;
using java.util;
using java.lang;
using java.io;
using bririlin.unity.util;
using bririlin.unity.m3d4;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.type;

namespace bririlin.unity.m3d4.util3d {
	public class Vector3D : ISerializable {
		public float x_ = 0;
		public float y_ = 0;
		public float z_ = 0;

		public Vector3D() {
			x_ = y_ = z_ = 0.0f;
		}

		public Vector3D(float x, float y, float z) {
			Set(x, y, z);
		}

		public Vector3D(Vector3D v) {
			Set(v);
		}

		public void Add(float x, float y, float z) {
			x_ += x; y_ += y; z_ += z;
		}

		public void Add(Vector3D v) {
			Add(v.x_, v.y_, v.z_);
		}

		/// <summary>
		/// Computes this × v; Cross(u, v) evaluates all three components before Set, so passing
		/// this as an operand gives the right result.
		/// </summary>
		public void Cross(Vector3D v) {
			Cross(this, v);
		}

		public void Cross(Vector3D u, Vector3D v) {
			Set(
					u.y_ * v.z_ - u.z_ * v.y_, 
					u.z_ * v.x_ - u.x_ * v.z_, 
					u.x_ * v.y_ - u.y_ * v.x_);
		}

		public float Dot(Vector3D v) {
			return x_ * v.x_ + y_ * v.y_ + z_ * v.z_;
		}

		public static float Dot(Vector3D v1, Vector3D v2) {
			return v1.x_ * v2.x_ + v1.y_ * v2.y_ + v1.z_ * v2.z_;
		}
		
		public float GetX() {
			return x_;
		}

		public float GetY() {
			return y_;
		}

		public float GetZ() {
			return z_;
		}

		/// <summary>
		/// (3, 4, 0) becomes (0.6, 0.8, 0). The zero vector throws, and the later zero-length
		/// return catches components so small that their squares underflow to 0, leaving them
		/// unchanged.
		/// </summary>
		public void Normalize() {
			if (x_ == 0 && y_ == 0 && z_ == 0) {
				throw new ArithmeticException();
			}
			
			float lengthSquared = x_ * x_ + y_ * y_ + z_ * z_;
			float length = FastMath.Sqrt(lengthSquared);
			if (length == 0) {
				return;
			}
			
			x_ = x_ / length;
			y_ = y_ / length;
			z_ = z_ / length;
		}

		public void Set(float x, float y, float z) {
			x_ = x;
			y_ = y;
			z_ = z;
		}

		public void Set(Vector3D v) {
			Set(v.x_, v.y_, v.z_);
		}

		public void SetX(float x) {
			x_ = x;
		}

		public void SetY(float y) {
			y_ = y;
		}

		public void SetZ(float z) {
			z_ = z;
		}
		
		public void Serialize(OutputStream stream) {
			StreamUtil.WriteFloat(stream, x_);
			StreamUtil.WriteFloat(stream, y_);
			StreamUtil.WriteFloat(stream, z_);
		}
		
		public void Deserialize(InputStream stream) {
			x_ = StreamUtil.ReadFloat(stream);
			y_ = StreamUtil.ReadFloat(stream);
			z_ = StreamUtil.ReadFloat(stream);
		}

		public static Vector3D operator +(Vector3D z,Vector3D w) {
			return(new Vector3D(z.x_ + w.x_,z.y_ + w.y_,z.z_ + w.z_));
		}
		public static Vector3D operator -(Vector3D z,Vector3D w) {
			return(new Vector3D(z.x_ - w.x_,z.y_ - w.y_,z.z_ - w.z_));
		}
		public static Vector3D operator *(Vector3D z,float w) {
			return(new Vector3D(z.x_ * w,z.y_ * w,z.z_ * w));
		}
		/// <summary>
		/// Dividing by zero follows float rules and gives infinities or NaN rather than an
		/// exception.
		/// </summary>
		public static Vector3D operator /(Vector3D z,float w) {
			return(new Vector3D(z.x_ / w,z.y_ / w,z.z_ / w));
		}
	}
}
