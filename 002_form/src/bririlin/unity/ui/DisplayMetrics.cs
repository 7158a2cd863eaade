namespace bririlin.unity.ui {
	/// <summary>
	/// The screen's size in pixels and its density (dots per inch over 160), read again by
	/// Update when the screen may have changed.
	/// </summary>
	public class DisplayMetrics {
		public static float Density { get; private set; } = 1f;
		public static int WidthPixels { get; private set; }
		public static int HeightPixels { get; private set; }

		public DisplayMetrics() {
			Update();
		}

		public static void Update() {
			Density = UnityEngine.Screen.dpi / 160f;
			WidthPixels = UnityEngine.Screen.width;
			HeightPixels = UnityEngine.Screen.height;
		}
	}
}
