/*
 * A 3x3 affine matrix stored row-major in nine floats, with points treated as row vectors, so
 * elements 6 and 7 hold the translation. Post operations multiply on the right, so they apply
 * after the existing transform; Pre operations multiply on the left, so they apply before it. Set
 * variants reset to identity first; the static factories return new matrices, while the Temporary
 * variants return one shared static matrix each.
 */
using System;

using bririlin.unity.m3d4.util3d;

namespace bririlin.unity.ui {
public class Matrix {
	private float[] mtx_ = new float[9];
        private static readonly float[] identityMatrix_ = {1,0,0,0,1,0,0,0,1};
	/// <summary>
	/// mul_ and set_ are per-instance scratch buffers, so products and rotations allocate nothing.
	/// </summary>
	private float[] mul_ = new float[9];
	private float[] set_ = new float[9];

	public Matrix() {
		Reset();
	}

	public Matrix(Matrix transform) {
		Set(transform);
	}

	public Matrix Reset() {
		java.lang.JSystem.Arraycopy(identityMatrix_, 0, mtx_, 0, identityMatrix_.Length);
		return this;
	}

	public Matrix SetValues(float[] matrix) {
		// Copies only matrix.Length values, so a shorter array leaves the remaining elements
		// unchanged.
		java.lang.JSystem.Arraycopy(matrix, 0, mtx_, 0,	matrix.Length);
		return this;
	}

	public Matrix Set(Matrix transform) {
		java.lang.JSystem.Arraycopy(transform.mtx_, 0, mtx_, 0, mtx_.Length);
		return this;
	}

	public void GetValues(float[] matrix) {
		java.lang.JSystem.Arraycopy(mtx_, 0, matrix, 0, matrix.Length);
	}

	/// <summary>
	/// Compares exactly, so a rotation by 2π that leaves tiny float residue is not treated as
	/// identity.
	/// </summary>
	public bool IsIdentity() {
		for (int i = 0; i < identityMatrix_.Length; i++) {
			if (identityMatrix_[i] != mtx_[i]) {
				return false;
			}
		}
		return true;
	}

	public Matrix PostConcat(float[] transform) {
		if(transform == null) {
			throw new NullReferenceException();
		}
		for(int i = 0;i < mul_.Length; i ++) {
			mul_[i] = 0.0f;
		}
		// The product mtx_ * transform is built in mul_ and copied back at the end, because mtx_
		// is still being read during the loop.
		for(int i = 0;i < 3; i ++) {
			for(int j = 0;j < 3; j ++) {
				mul_[i * 3 + j] = 0.0f;
				for(int k = 0;k < 3; k ++) {
					mul_[i * 3 + j] += mtx_[i * 3 + k] * transform[k * 3 + j];
				}
			}
		}
		SetValues(mul_);
		return this;
	}

	public Matrix PreConcat(float[] transform) {
		if(transform == null) {
			throw new NullReferenceException();
		}
		for(int i = 0;i < mul_.Length; i ++) {
			mul_[i] = 0.0f;
		}
		// Here the operand is on the left: transform * mtx_.
		for(int i = 0;i < 3; i ++) {
			for(int j = 0;j < 3; j ++) {
				mul_[i * 3 + j] = 0.0f;
				for(int k = 0;k < 3; k ++) {
					mul_[i * 3 + j] += transform[i * 3 + k] * mtx_[k * 3 + j];
				}
			}
		}
		SetValues(mul_);
		return this;
	}

	public Matrix SetConcat(float[] a, float[] b) {
		// The result is a*b, so a point is mapped by a first and then by b.
		java.lang.JSystem.Arraycopy(a, 0, mtx_, 0, a.Length);
		PostConcat(b);
		return this;
	}

	public Matrix PostConcat(Matrix transform) {
		PostConcat(transform.mtx_);
		return this;
	}

	public Matrix PreConcat(Matrix transform) {
		PreConcat(transform.mtx_);
		return this;
	}

	public Matrix SetConcat(Matrix a, Matrix b) {
		SetConcat(a.mtx_, b.mtx_);
		return this;
	}

	public Matrix PostRotate(float angle, float px = 0.0f, float py = 0.0f) {
		if (float.IsNaN(angle)) {
			throw new ArgumentException();
		}
		// For a pivot (px, py), the matrix translates the pivot to the origin, rotates, then
		// translates back.
		if (px != 0.0f || py != 0.0f) {
			PostTranslate(-px, -py);
		}
		float sin = FastMath.Sin(angle);
		float cos = FastMath.Cos(angle);
		// With row vectors this gives x' = x·cos − y·sin and y' = x·sin + y·cos.
		set_[0] = cos;
		set_[1] = sin;
		set_[2] = 0.0f;
		set_[3] = -sin;
		set_[4] = cos;
		set_[5] = 0.0f;
		set_[6] = 0.0f;
		set_[7] = 0.0f;
		set_[8] = 1.0f;
		PostConcat(set_);
		if (px != 0.0f || py != 0.0f) {
			PostTranslate(px, py);
		}
		return this;
	}

	public Matrix PreRotate(float angle, float px = 0.0f, float py = 0.0f) {
		if (float.IsNaN(angle)) {
			throw new ArgumentException();
		}
		if (px != 0.0f || py != 0.0f) {
			// The pivot translations are in reverse order because each Pre step applies before the
			// ones already added.
			PreTranslate(px, py);
		}
		float sin = FastMath.Sin(angle);
		float cos = FastMath.Cos(angle);
		set_[0] = cos;
		set_[1] = sin;
		set_[2] = 0.0f;
		set_[3] = -sin;
		set_[4] = cos;
		set_[5] = 0.0f;
		set_[6] = 0.0f;
		set_[7] = 0.0f;
		set_[8] = 1.0f;
		PreConcat(set_);
		if (px != 0.0f || py != 0.0f) {
			PreTranslate(-px,-py);
		}
		return this;
	}

	public Matrix SetRotate(float angle, float px = 0.0f, float py = 0.0f) {
		Reset();
		PostRotate(angle, px, py);
		return this;
	}

	public static Matrix Rotate(float angle, float px = 0.0f, float py = 0.0f) {
		Matrix m = new Matrix();
		m.SetRotate(angle, px, py);
		return m;
	}

	private static Matrix RotateTempMatrix_ = new Matrix();

	public static Matrix RotateTemporary(float angle, float px = 0.0f, float py = 0.0f) {
		// The returned matrix is shared, and the next call to this method overwrites it.
		return RotateTempMatrix_.SetRotate(angle, px, py);
	}

	public Matrix PostScale(float x, float y, float px = 0.0f, float py = 0.0f) {
		if (float.IsNaN(x) || float.IsNaN(y)) {
			throw new ArgumentException();
		}
		if (px != 0.0f || py != 0.0f) {
			PostTranslate(-px, -py);
		}
		// This scales columns 0 and 1, the same as multiplying on the right by diag(x, y, 1).
		mtx_[0] *= x;
		mtx_[1] *= y;
		mtx_[3] *= x;
		mtx_[4] *= y;
		mtx_[6] *= x;
		mtx_[7] *= y;
		if (px != 0.0f || py != 0.0f) {
			PostTranslate(px, py);
		}
		return this;
	}

	public Matrix PreScale(float x, float y, float px = 0.0f, float py = 0.0f) {
		if (float.IsNaN(x) || float.IsNaN(y)) {
			throw new ArgumentException();
		}
		if (px != 0.0f || py != 0.0f) {
			PreTranslate(px, py);
		}
		// This scales rows 0 and 1, the same as multiplying on the left by diag(x, y, 1).
		mtx_[0] *= x;
		mtx_[1] *= x;
		mtx_[2] *= x;
		mtx_[3] *= y;
		mtx_[4] *= y;
		mtx_[5] *= y;
		if (px != 0.0f || py != 0.0f) {
			PreTranslate(-px, -py);
		}
		return this;
	}

	public Matrix SetScale(float x, float y, float px = 0.0f, float py = 0.0f) {
		Reset();
		PostScale(x, y, px, py);
		return this;
	}

	public static Matrix Scale(float x, float y, float px = 0.0f, float py = 0.0f) {
		Matrix m = new Matrix();
		m.SetScale(x, y, px, py);
		return m;
	}

	private static Matrix ScaleTemporaryMatrix_ = new Matrix();

	public static Matrix ScaleTemporary(float x, float y, float px = 0.0f, float py = 0.0f) {
		return ScaleTemporaryMatrix_.SetScale(x, y, px, py);
	}

	public static Matrix ScaleTemporary(float scale) {
		return ScaleTemporary(scale, scale);
	}

	public Matrix PostTranslate(float x, float y) {
		if (float.IsNaN(x) || float.IsNaN(y)) {
			throw new ArgumentException();
		}
		// This right-multiplies by a translation: each row gains its third-column value times x or
		// y, so SetTranslate(3, 4) puts 3 and 4 in elements 6 and 7.
		mtx_[0] += mtx_[2] * x;
		mtx_[1] += mtx_[2] * y;
		mtx_[3] += mtx_[5] * x;
		mtx_[4] += mtx_[5] * y;
		mtx_[6] += mtx_[8] * x;
		mtx_[7] += mtx_[8] * y;
		return this;
	}

	public Matrix PreTranslate(float x, float y) {
		if (float.IsNaN(x) || float.IsNaN(y)) {
			throw new ArgumentException();
		}
		// This left-multiplies by a translation: row 2 gains x times row 0 plus y times row 1.
		mtx_[6] += mtx_[0] * x + mtx_[3] * y;
		mtx_[7] += mtx_[1] * x + mtx_[4] * y;
		mtx_[8] += mtx_[2] * x + mtx_[5] * y;
		return this;
	}

	public Matrix SetTranslate(float x, float y) {
		Reset();
		PostTranslate(x, y);
		return this;
	}

	public static Matrix Translate(float x, float y) {
		Matrix m = new Matrix();
		m.SetTranslate(x, y);
		return m;
	}

	private static Matrix TranslateTempMatrix_ = new Matrix();

	public static Matrix TranslateTemporary(float x, float y) {
		return TranslateTempMatrix_.SetTranslate(x, y);
	}

	public void MapPoints(ref float x, ref float y) {
		float cx = x;
		float cy = y;
		// Column 2 is not used and there is no perspective divide; after SetTranslate(3, 4), the
		// point (1, 2) maps to (4, 6).
		x = mtx_[0] * cx + mtx_[3] * cy +	mtx_[6];
		y = mtx_[1] * cx + mtx_[4] * cy + mtx_[7];
	}

	public void MapPoints(float[] pts) {
		MapPoints(pts, pts);
	}

	public void MapPoints(float[] src, float[] dst) {
		// src is read as x,y pairs and must have an even length, with dst at least as long; each
		// pair is read before it is written, so src and dst may be the same array.
		for (int i = 0; i < src.Length; i += 2) {
			float cx = src[i];
			float cy = src[i + 1];
			dst[i] = mtx_[0] * cx + mtx_[3] * cy + mtx_[6];
			dst[i + 1] = mtx_[1] * cx + mtx_[4] * cy + mtx_[7];
		}
	}

	public override bool Equals(object obj) {
		if (!ReferenceEquals(obj, null) && obj is Matrix) {
			Matrix matrix = (Matrix) obj;
			for (int i = 0; i < mtx_.Length; i++) {
				if (mtx_[i] != matrix.mtx_[i]) {
					return false;
				}
			}
		}
		return base.Equals(obj);
	}

	public override int GetHashCode() {
		return base.GetHashCode();
	}
}

}
