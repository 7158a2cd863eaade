using bririlin.unity.ui;

namespace bririlin.unity.component
{
	/// <summary>
	/// A UI part held by a form. It takes key input through its own keypad as its KeyInputMode
	/// says, and touch areas registered while it is Current belong to it.
	/// </summary>
	public class UIComponent
	{
		public enum DisplayModes
		{
			Dock,
			Float,
		}

		public enum KeyInputModes
		{
			/** Takes no key input. */
			None,
			/** Gets key input together with the others. */
			Shared,
			/** Takes all key input while it is on the highest layer. */
			Modal,
		}

		/// <summary>The component whose touch areas are being registered; null for the form's own.</summary>
		public static UIComponent Current { get; set; }

		public bool Visible { get; set; } = true;
		public bool Enable { get; set; } = true;
		public KeyInputModes KeyInputMode { get; set; } = KeyInputModes.None;
		public DisplayModes DisplayMode { get; set; } = DisplayModes.Dock;
		public int Layer { get; set; }
		public Keypad Keypad { get; } = new Keypad();
	}
}
