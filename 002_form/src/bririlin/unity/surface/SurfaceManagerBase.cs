using java.util;
using bririlin.unity.ui;

namespace bririlin.unity.surface
{
	/// <summary>
	/// Holds the application's surfaces (drawing panels) and runs them each frame: the touch input
	/// of the frame is turned into touch events against the areas registered in the frame before,
	/// then the forms and the surfaces register their areas again while they draw. Key presses go
	/// to every surface.
	/// </summary>
	public abstract class SurfaceManagerBase
	{
		/// <summary>The surface being drawn now, or the last one drawn.</summary>
		public static SurfaceBase CurrentSurface { get; private set; }

		protected Vector<SurfaceBase> surfaceList_ = new Vector<SurfaceBase>();

		public Vector<SurfaceBase> GetSurfaceList()
		{
			return surfaceList_;
		}

		/// <summary>Places the surfaces on the screen (size changes, rotation).</summary>
		public virtual void AdjustSurfaceLayout()
		{
		}

		/// <summary>
		/// Starts a frame, before the forms draw: the surfaces are laid out on the screen, then each
		/// surface turns the frame's touch input into
		/// touch events against the areas registered in the frame before (the area registered
		/// last, on top, is tried first, and a hit stops the search unless the area lets the touch
		/// through), hands them out, and opens the registration of this frame's areas.
		/// </summary>
		internal void BeginDraw(Graphics g)
		{
			AdjustSurfaceLayout();
			for (int i = 0; i < surfaceList_.Size(); i++)
			{
				SurfaceBase s = surfaceList_.ElementAt(i);
				CurrentSurface = s;
				s.DoBegin();
				for (int k = s.GetComponentLength() - 1; k >= 0; k--)
				{
					if (s.DoEvent(s.GetComponent(k)))
					{
						break;
					}
				}
				s.DoEnd();
				s.ClearTouchComponent();
				s.BeginTouchRegist(g);
			}
		}

		/// <summary>Draws every surface over the forms and closes the registration of touch areas.</summary>
		public virtual void Draw(Graphics g)
		{
			for (int i = 0; i < surfaceList_.Size(); i++)
			{
				SurfaceBase s = surfaceList_.ElementAt(i);
				CurrentSurface = s;
				try
				{
					s.OnDraw(g);
				}
				finally
				{
					s.EndTouchRegist(g);
				}
			}
			DrawComponents(g);
		}

		/// <summary>Outlines the registered touch areas of every surface.</summary>
		public virtual void DrawComponents(Graphics g)
		{
			for (int i = 0; i < surfaceList_.Size(); i++)
			{
				SurfaceBase s = surfaceList_.ElementAt(i);
				float scale = s.GetScaleRatio() / 100f;
				for (int k = 0; k < s.GetComponentLength(); k++)
				{
					TouchComponent c = s.GetComponent(k);
					g.DrawRect(s.GetX() + c.x * scale, s.GetY() + c.y * scale, c.width * scale, c.height * scale);
				}
			}
		}

		public void OnKeyDown(int key)
		{
			for (int i = 0; i < surfaceList_.Size(); i++)
			{
				surfaceList_.ElementAt(i).OnKeyDown(key);
			}
		}

		public void OnKeyDown(int keyCode, KeyEvent evt)
		{
			for (int i = 0; i < surfaceList_.Size(); i++)
			{
				surfaceList_.ElementAt(i).OnKeyDown(keyCode, evt);
			}
		}

		public void OnKeyUp(int key)
		{
			for (int i = 0; i < surfaceList_.Size(); i++)
			{
				surfaceList_.ElementAt(i).OnKeyUp(key);
			}
		}
	}
}
