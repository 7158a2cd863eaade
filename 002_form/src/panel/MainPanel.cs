/*
 * Thin subclass of dalviren.panel.MainPanel: its constructors pass 2 and null to the base, with
 * maxLength 14 when none is given, and both Show overloads forward unchanged.
 */
using bririlin.unity.ui;

namespace panel
{
	public class MainPanel : dalviren.panel.MainPanel
	{
		public MainPanel()
		{
		}

		public MainPanel(string label, string defaultText) : base(label, defaultText, 14, 2, null)
		{
		}

		public MainPanel(string label, string defaultText, int maxLength) : base(label, defaultText, maxLength, 2, null)
		{
		}

		public override string Show(Canvas canvas)
		{
			return base.Show(canvas);
		}

		public override void Show(Canvas canvas, OnFinishMethod onFinishMethod)
		{
			base.Show(canvas, onFinishMethod);
		}
	}

}
