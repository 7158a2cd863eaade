/*
 * Plays a looping frame animation. Each Update advances the fractional frame_ by an eased step,
 * scaled by the wall-clock time since the previous call. It loads the matching PNG from the
 * "movie" archive only when the integer frame changes. Draw calls Update, draws the current image,
 * then overlays a black rectangle whose alpha comes from Graph.Easing on the frame position.
 * Dispose releases the loaded image.
 */
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.graph;

namespace game
{
	public class Movie
	{
		public Image image_;
		public float frame_ = 1.0f;
		const int START = 1;
		const int END = 60;
		const int WAIT = 3;
		long lastTime_;

		public Movie()
		{}

		public bool Update()
		{
			float cache = frame_;
			// While no image is loaded, lastTime_ is pushed 50 ms back, so this step is measured
			// as roughly one 50 ms step.
			if (image_ == null)
			{
				this.lastTime_ = java.lang.JSystem.CurrentTimeMillis() - 50;
			}

			//ふよ〜んとさせてみる
			float e = Graph.Easing(0.3333f + 0.0001f, 0.25f, 5, frame_ - (17 - 1), 0);
			// From frame 35 on, the step comes from a second easing curve, offset from 35 instead
			// of 16.
			if (frame_ >= 36 - 1)
			{
				e = Graph.Easing(0.25f, 0.3333f + 0.0001f, 5, frame_ - (36 - 1), 0);
			}
			long time = java.lang.JSystem.CurrentTimeMillis() - this.lastTime_;
			this.lastTime_ = java.lang.JSystem.CurrentTimeMillis();
			// Elapsed time is kept within 1 to 1000 ms, and a non-positive value counts as 50. The
			// step is then scaled relative to 50 ms: 100 ms doubles it and 1000 ms multiplies it
			// by 20.
			if (time <= 0)
			{
				time = 50;
			}
			if (time >= 1000)
			{
				time = 1000;
			}
			e = e * time / 50;
			frame_ += e;

			// 31 * 2 + 1 is 63. Reaching it rewinds to frame 1 and returns true, so callers can
			// tell a loop finished.
			if (frame_ >= 31 * 2 + 1)
			{
				frame_ = 1.0f;
				return true;
			}
			else if (image_ == null || (int)cache != (int)frame_)
			{
				if (image_ != null)
				{
					image_.Dispose();
				}
				image_ = null;
				// Frames at END (60) or above load no image, so the remaining steps run with
				// image_ null.
				if ((int)frame_ < END)
				{
					JarInflater jar = new JarInflater("movie");
					byte[] data = jar.GetData("frame-" + bririlin.unity.util.StringUtil.FormatString("" + (int)frame_, 2, '0') + ".png");
					image_ = ResourceManager.LoadImage(data, Image.Format.Default, Image.Filter.Default);
					jar.Close();
				}
			}

			return false;
		}

		public bool Draw(Graphics g, int x, int y)
		{
			bool ret = Update();

			int w = 121;
			int h = 66;
			if (image_ != null)
			{
				g.DrawScaledImage(image_, x + 4, y, w - 4, h, 8, 0, image_.GetWidth() - 8, image_.GetHeight());
			}

			int a = (int)Graph.Easing(255, 0, 3, frame_, 0);
			// After frame 30, alpha is taken from a second curve offset by 57. An alpha of 0 skips
			// the fill entirely.
			if (frame_ > 30)
			{
				a = (int)Graph.Easing(0, 255, 3, frame_ - 57, 0);
			}
			if (a != 0)
			{
				g.SetColor(0, 0, 0, a);
				g.FillRect(x + 4, y, w - 4, h);
			}

			return ret;
		}

		public void Dispose()
		{
			if (image_ != null) image_.Dispose();
			image_ = null;
		}
	}
}
