/*
 * Holds a 4x4 float matrix in row-major order and applies it to points as column vectors, with the
 * translation in elements 3, 7 and 11. Rotate, Scale and Translate each build a temporary matrix
 * and post-multiply it onto this one through Multiply, so the operation applied last acts on
 * points first. LookAt overwrites the matrix with a view basis before translating. The TransVector
 * methods apply the upper three rows with no perspective divide.
 */
using System;
using java.lang;

namespace bririlin.unity.m3d4.util3d {
	public class Transform {
		private static readonly float[] identityMatrix_ = { 
			1, 0, 0, 0,
			0, 1, 0, 0,
			0, 0, 1, 0,
			0, 0, 0, 1
		};
		
		/// <summary>
		/// An element's index is row * 4 + column.
		/// </summary>
		private float[] mtx_ = new float[16];

		public Transform() {
			SetIdentity();
		}

		public Transform(Transform transform) {
			Set(transform);
		}
		
		/// <summary>
		/// Copies only matrix.Length entries, so a shorter array receives just the leading ones.
		/// </summary>
		public void Get(float[] matrix) {
			JSystem.Arraycopy(mtx_, 0, matrix, 0, matrix.Length);
		}

		public float Get(int index) {
			return mtx_[index];
		}

		public void Invert() {
		}
		
		/// <summary>
		/// Builds forward f from position to look, side s = f × up and u = s × f, and stores s, -u
		/// and f as rows. It then post-multiplies a translation by -position, which maps the eye to
		/// the origin. The caller's up vector is normalized in place, and a position equal to look
		/// makes Normalize throw.
		/// </summary>
		public void LookAt(Vector3D position, Vector3D look, Vector3D up) {
			Vector3D f = new Vector3D(look.GetX() - position.GetX(), look.GetY() - position.GetY(), look.GetZ() - position.GetZ());
			f.Normalize();
			up.Normalize();
			Vector3D s = new Vector3D();
			s.Cross(f, up);
			s.Normalize();
			Vector3D u = new Vector3D();
			u.Cross(s, f);

			mtx_[0] = s.GetX();
			mtx_[1] = s.GetY();
			mtx_[2] = s.GetZ();
			mtx_[3] = 0.0f;
			mtx_[4] = -u.GetX();
			mtx_[5] = -u.GetY();
			mtx_[6] = -u.GetZ();
			mtx_[7] = 0.0f;
			mtx_[8] = f.GetX();
			mtx_[9] = f.GetY();
			mtx_[10] = f.GetZ();
			mtx_[11] = 0.0f;
			mtx_[12] = 0.0f;
			mtx_[13] = 0.0f;
			mtx_[14] = 0.0f;
			mtx_[15] = 1.0f;
			Translate(-position.GetX(), -position.GetY(), -position.GetZ());
		}
		
		public void Multiply(Transform transform) {
			if (transform == null) {
				throw new NullReferenceException();
			}
			
			// Writes into a separate buffer so that Multiply(this) reads unchanged entries; the
			// result is this * transform.
			float[] result = new float[16];
			for (int i = 0; i < 4; ++i) {
				for (int j = 0; j < 4; ++j) {
					result[i * 4 + j] = 0.0f;
					for (int k = 0; k < 4; ++k) {
						result[i * 4 + j] += mtx_[i * 4 + k] * transform.mtx_[k * 4 + j];
					}
				}
			}
			Set(result);
		}
		
		/// <summary>
		/// The angle is in degrees because FastMath.Sin and Cos take degrees. Rotate(0, 0, 1, 90)
		/// puts about [0,-1,0] and [1,0,0] in the top rows, turning (1,0,0) into (0,1,0).
		/// </summary>
		public void Rotate(float x, float y, float z, float angle) {
			if (_checkArgumentException(x, y, z)
					|| _checkArgumentException(angle)
					|| (angle != 0.0f && x == 0 && y == 0 && z == 0)) {
				throw new ArgumentException();
			}

			// The axis is normalized, so any length gives the same rotation; a zero axis with a
			// zero angle passes the check above and then throws ArithmeticException here.
			Vector3D v = new Vector3D(x, y, z);
			v.Normalize();
			x = v.GetX();
			y = v.GetY();
			z = v.GetZ();
			float s = FastMath.Sin(angle);
			float c = FastMath.Cos(angle);
			Transform t = new Transform();
			t.Set(new float[] {
				x * x * (1.0f - c) + c, x * y * (1.0f - c) - z * s, x * z * (1.0f - c) + y * s, 0,
				y * x * (1.0f - c) + z * s, y * y * (1.0f - c) + c, y * z * (1.0f - c) - x * s, 0,
				x * z * (1.0f - c) - y * s, y * z * (1.0f - c) + x * s, z * z * (1.0f - c) + c, 0,
				0, 0, 0, 1});
			Multiply(t);
		}

		public void Rotate(Vector3D v, float angle) {
			Rotate(v.GetX(), v.GetY(), v.GetZ(), angle);
		}

		public void RotateQuat(float x, float y, float z, float w) {
		}

		public void RotateQuat(Vector3D v, float w) {
		}

		public void Scale(float x, float y, float z) {
			if (_checkArgumentException(x, y, z)) {
				throw new ArgumentException();
			}

			Transform t = new Transform();
			t.Set(new float[] { 
					x, 0, 0, 0,
					0, y, 0, 0,
					0, 0, z, 0,
					0, 0, 0, 1});
			Multiply(t);
		}

		public void Scale(Vector3D v) {
			Scale(v.GetX(), v.GetY(), v.GetZ());
		}

		public void Set(float[] matrix) {
			// Copies matrix.Length entries, so a shorter array leaves the remaining entries as
			// they were.
			JSystem.Arraycopy(matrix, 0, mtx_, 0, matrix.Length);
		}

		public void Set(int index, float value) {
			mtx_[index] = value;
		}

		public void Set(Transform transform) {
			JSystem.Arraycopy(transform.mtx_, 0, mtx_, 0, mtx_.Length);
		}
		
		public void SetIdentity() {
			JSystem.Arraycopy(identityMatrix_, 0, mtx_, 0, identityMatrix_.Length);
		}

		/// <summary>
		/// Translate(1, 2, 3) applied to the identity maps the origin to (1, 2, 3).
		/// </summary>
		public void Translate(float x, float y, float z) {
			if (_checkArgumentException(x, y, z)) {
				throw new ArgumentException();
			}
			
			Transform t = new Transform();
			t.Set(new float[] { 
					 1,  0,  0, x,
					 0,  1,  0, y,
					 0,  0,  1, z,
					 0,  0,  0, 1});
			Multiply(t);
		}

		public void Translate(Vector3D v) {
			Translate(v.GetX(), v.GetY(), v.GetZ());
		}

		public void Transpose() {
			float[] result = new float[16];
			result[0] = mtx_[0];
			result[1] = mtx_[4];
			result[2] = mtx_[8];
			result[3] = mtx_[12];
			result[4] = mtx_[1];
			result[5] = mtx_[5];
			result[6] = mtx_[9];
			result[7] = mtx_[13];
			result[8] = mtx_[2];
			result[9] = mtx_[6];
			result[10] = mtx_[10];
			result[11] = mtx_[14];
			result[12] = mtx_[3];
			result[13] = mtx_[7];
			result[14] = mtx_[11];
			result[15] = mtx_[15];
			Set(result);
		}
		
		public void TransVector(Vector3D v, Vector3D result) {
			if (v == null || result == null) {
				throw new NullReferenceException();
			}

			// Copies v into result first, so v and result may be the same object; result is then
			// transformed in place through its public fields.
			result.Set(v);
			TransVector(ref result.x_, ref result.y_, ref result.z_);
		}

		public void TransVector(ref float x, ref float y, ref float z) {
			// The inputs are buffered because x is overwritten before y and z are computed from
			// it.
			float bufX = x;
			float bufY = y;
			float bufZ = z;
			x = mtx_[0] * bufX + mtx_[1] * bufY + mtx_[2] * bufZ + mtx_[3];
			y = mtx_[4] * bufX + mtx_[5] * bufY + mtx_[6] * bufZ + mtx_[7];
			z = mtx_[8] * bufX + mtx_[9] * bufY + mtx_[10] * bufZ + mtx_[11];
		}

		/// <summary>
		/// Treats z as 0 and ignores the third column; TransVectorXZ likewise treats y as 0.
		/// </summary>
		public void TransVectorXY(ref float x, ref float y) {
			float bufX = x;
			float bufY = y;
			x = mtx_[0] * bufX + mtx_[1] * bufY + mtx_[3];
			y = mtx_[4] * bufX + mtx_[5] * bufY + mtx_[7];
		}

		public void TransVectorXZ(ref float x, ref float z) {
			float bufX = x;
			float bufZ = z;
			x = mtx_[0] * bufX + mtx_[2] * bufZ + mtx_[3];
			z = mtx_[8] * bufX + mtx_[10] * bufZ + mtx_[11];
		}
		
		private static bool _checkArgumentException(float x, float y, float z) {
			return _checkArgumentException(x)
					|| _checkArgumentException(y)
					|| _checkArgumentException(z);
		}
		
		private static bool _checkArgumentException(float v) {
			return v == float.NaN || v == float.PositiveInfinity || v == float.NegativeInfinity;
		}
	}
}
