/*
 * Exposes MainPanel's input panel under this namespace, forwarding both constructors and both Show
 * overloads unchanged.
 */
namespace system.panel
{
	using bririlin.common.cfg;
	using bririlin.common;
	using bririlin.unity.form;
	using bririlin.unity;
	using bririlin.unity.ui;
	using bririlin.unity.surface;
	using bririlin.unity.util;
	using dalviren;
	using dalviren.panel;
	using UnityEngine;

	public class InputPanel : MainPanel
	{
		public InputPanel ()
		{
		}
		
		/// <summary>
		/// Defaults to a maximum length of 14 and input mode 2, passed to the base as given.
		/// </summary>
		public InputPanel(string label, string defaultText, int maxLength = 14, int inputMode = 2, string itemName = null)
			: base(label, defaultText, maxLength, inputMode, itemName)
		{
		}
		
		public override string Show(bririlin.unity.ui.Canvas canvas)
		{
			return base.Show(canvas);
		}
		
		public override void Show(bririlin.unity.ui.Canvas canvas, MainPanel.OnFinishMethod onFinishMethod)
		{
			base.Show(canvas, onFinishMethod);
		}
	}
}
