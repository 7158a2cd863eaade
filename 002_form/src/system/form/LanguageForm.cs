using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using surface;

namespace system.form
{
	/// <summary>
	/// The title's language button: it shows the language in use and, when tapped, switches
	/// between the built-in Japanese and English tables, then tells the screen that drew it.
	/// </summary>
	public static class LanguageForm
	{
		const int BUTTON_W = 60;
		const int BUTTON_H = 20;

		/// <summary>What the screen that last drew the button runs after a switch.</summary>
		static System.Action onChanged_;

		/// <summary>
		/// Draws the button at the right edge, y from the top, in screen coordinates.
		/// </summary>
		public static void DrawButton(Graphics g, System.Action onChanged, int y)
		{
			onChanged_ = onChanged;
			GameView gameView = GameView.GetInstance();
			int x = gameView.GetGameWidth() - BUTTON_W - 4;

			g.PushOrigin(0, 0, false);
			g.DrawString(Language.Japanese() ? "日本語" : "English", x + BUTTON_W / 2, y + BUTTON_H / 2, Graphics.ANCHOR_CENTER | Graphics.ANCHOR_MIDDLE);
			GameView.AddTouch(g, (int)MyTouch.Type.LANGUAGE_BUTTON, x, y, BUTTON_W, BUTTON_H, 1);
			g.PopOrigin();
		}

		/// <summary>
		/// False when the touch was the button's (a release switches the language); true lets
		/// the screen go on handling it.
		/// </summary>
		public static bool OnTouchEvent(TouchEvent e)
		{
			TouchComponent component = e.component;
			if (component == null || component.id != (int)MyTouch.Type.LANGUAGE_BUTTON)
			{
				return true;
			}
			if (e.type == TouchEvent.RELEASE)
			{
				if (Language.SetLanguagePack(Language.Japanese() ? "*English" : "*Japanese") && onChanged_ != null)
				{
					onChanged_();
				}
			}
			return false;
		}
	}
}
