/*
 * Holds a position, scale, rotation, local offset and a protected image offset and scale, and
 * turns them into a 2x3 affine matrix in fixed point scaled by 4096. GetTransform fills and
 * returns the instance's own array, while GetPoint returns only the translated origin. Sine and
 * cosine are cached in static fields shared by all instances and are recomputed only when rotate
 * differs from the last angle seen.
 */
using bririlin.unity.m3d4.util3d;

namespace bririlin.unity.ui {

public class ImageTransform {
	public int x;
	public int y;
	public float scaleX;
	public float scaleY;
	public float rotate;
	public int localX;
	public int localY;

	/// <summary>
	/// Layout: elements 0, 1 and 2 give x' = [0]*x + [1]*y + [2], and elements 3, 4 and 5 give y'
	/// the same way; the array is returned directly and overwritten by the next call.
	/// </summary>
	protected int[] transform = new int[6];
	protected int imageTransX_;
	protected int imageTransY_;
	protected float imageScaleX_;
	protected float imageScaleY_;

	public ImageTransform() {
		Init();
	}

	public void Init() {
		x = y = 0;
		scaleX = scaleY = 1;
		rotate = 0.0F;
		localX = localY = 0;
		imageTransX_ = imageTransY_ = 0;
		// The image offset and scale can be changed only through the protected Set or through
		// Copy.
		imageScaleX_ = imageScaleY_ = 1;
	}

	public void Copy(ImageTransform from) {
		x = from.x;
		y = from.y;
		scaleX = from.scaleX;
		scaleY = from.scaleY;
		rotate = from.rotate;
		localX = from.localX;
		localY = from.localY;
		imageTransX_ = from.imageTransX_;
		imageTransY_ = from.imageTransY_;
		imageScaleX_ = from.imageScaleX_;
		imageScaleY_ = from.imageScaleY_;
	}

	public void Set(int x, int y, float scaleX, float scaleY, float rotate) {
		Set(x, y, scaleX, scaleY, rotate, 0, 0, 0, 0, 1, 1);
	}

	public void Set(int x, int y, float scaleX, float scaleY, float rotate, int localX, int localY) {
		Set(x, y, scaleX, scaleY, rotate, localX, localY, 0, 0, 1, 1);
	}

	protected void Set(int x, int y, float scaleX, float scaleY, float rotate, int localX, int localY, int imageTransX, int imageTransY, float imageScaleX, float imageScaleY)
	{
		this.x = x;
		this.y = y;
		this.scaleX = scaleX;
		this.scaleY = scaleY;
		this.rotate = rotate;
		this.localX = localX;
		this.localY = localY;
		this.imageTransX_ = imageTransX;
		this.imageTransY_ = imageTransY;
		this.imageScaleX_ = imageScaleX;
		this.imageScaleY_ = imageScaleY;
	}

	public void SetPosition(int x, int y) {
		this.x = x;
		this.y = y;
	}

	public void SetScale(float scale) {
		this.scaleX = scale;
		this.scaleY = scale;
	}

	public void SetScale(float sx, float sy) {
		this.scaleX = sx;
		this.scaleY = sy;
	}

	public void SetRotate(float angle) {
		rotate = angle;
	}

	public void SetLocalOffset(int x, int y) {
		this.localX = x;
		this.localY = y;
	}

	public int[] GetTransform() {
		return GetTransform(false);
	}

	/// <summary>
	/// NaN never compares equal, so the first call always computes the sine and cosine.
	/// </summary>
	static float cacheRotate = float.NaN;
	static float cacheSin;
	static float cacheCos;

	protected int[] GetTransform(bool translate) {
		if(cacheRotate != rotate) {
			cacheRotate = rotate;
			cacheSin = FastMath.Sin(cacheRotate);
			cacheCos = FastMath.Cos(cacheRotate);
		}
		float cos = cacheCos;
		float sin = cacheSin;
		int[] mt = transform;
		// With translate true, only elements 2 and 5 are refreshed; the other four keep the values
		// from the last full call.
		if(!translate) {
			mt[0] = (int)(cos * scaleX * imageScaleX_ * 4096);
			mt[1] = (int)(-sin * scaleY * imageScaleY_ * 4096);
			mt[3] = (int)(sin * scaleX * imageScaleX_ * 4096);
			mt[4] = (int)(cos * scaleY * imageScaleY_ * 4096);
		}
		// The translation is the rotated, scaled sum of image offset and local offset, plus (x,
		// y); for example, x=10, y=20, scale 1, rotate 0 and localX=5 give mt[2]=61440 and
		// mt[5]=81920.
		mt[2] = (int)((cos * scaleX * imageTransX_ + -sin * scaleY * imageTransY_ + cos * scaleX * localX + -sin * scaleY * localY + x) * 4096);
		mt[5] = (int)((sin * scaleX * imageTransX_ +  cos * scaleY * imageTransY_ + sin * scaleX * localX +  cos * scaleY * localY + y) * 4096);
		return mt;
	}

	private static int[] getPoint_result = new int[2];
	private static ImageTransform getPoint_transform = new ImageTransform();

	public int[] GetPoint() {
		int[] mt = getPoint_result;
		int[] points = GetTransform(true);
		// Integer division truncates toward zero, so 61440/4096 gives 15; the result array is
		// static and shared by all callers.
		mt[0] = points[2] / 4096;
		mt[1] = points[5] / 4096;
		return mt;
	}

	public static int[] GetPoint(int x, int y, float scaleX, float scaleY, float rotate, int localX, int localY) {
		// The static overload reuses one shared transform, with image offset 0 and image scale 1.
		getPoint_transform.Set(x, y, scaleX, scaleY, rotate, localX, localY);
		return getPoint_transform.GetPoint();
	}
}

}
