/*
 * Describes one drawable item: either a Seb frame, with the rectangle taken from its bounding
 * rect, or a delegate with an arbitrary object and a given rectangle. Draw wraps either kind in a
 * blend mode push and pop when BlendMode is non-zero.
 */
using System;

namespace bririlin.unity.ui {
public class RenderContents {
	public delegate void RenderMethodDelegate(Graphics g, float x, float y);

	public Seb Seb {
		get; set;
	}

	public int Frame {
		get; set;
	}

	private RenderMethodDelegate RenderMethod {
		get; set;
	}

	public int BlendMode { get; set; }
	public int BlendColor { get; set; }
	public bririlin.unity.type.Rect Rectangle;
	public object Object;

	public RenderContents(Seb seb, int frame, int blednMode = 0, int blendColor = 0) {
		Seb = seb;
		Frame = frame;
		BlendMode = blednMode;
		BlendColor = blendColor;

		// The four bounding-rect values are passed to Rect in the order they come back.
		short[] r = seb.GetBoundingRect(frame);
		Rectangle = new bririlin.unity.type.Rect(r[0], r[1], r[2], r[3]);
	}

	public RenderContents(RenderMethodDelegate method, object obj, bririlin.unity.type.Rect rect, int blednMode = 0, int blendColor = 0) {
		RenderMethod = method;
		Object = obj;
		Rectangle = rect;
		BlendMode = blednMode;
		BlendColor = blendColor;
	}

	public static implicit operator RenderContents(Seb seb) {
		// The implicit conversion from Seb uses frame 0 and no blending.
		return new RenderContents(seb, 0, 0, 0);
	}

	public void Draw(Graphics g, float x, float y) {
		if(BlendMode != 0) {
			g.PushBlendMode(BlendMode, BlendColor);
		}
		// A delegate takes priority over the Seb when both are present.
		if(RenderMethod != null) {
			RenderMethod(g, x, y);
		} else {
			Seb.Draw(g, x, y, Frame, -1);
		}
		if(BlendMode != 0) {
			g.PopBlendMode();
		}
	}

	public override string ToString() {
		if(Seb != null) {
			return "" + Seb.GetName();
		}
		return base.ToString();
	}
}

}
