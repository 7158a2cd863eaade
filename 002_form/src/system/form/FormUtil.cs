/*
 * Static helpers for forms that play sound effect 7 or draw looping animations and a number image
 * from AppData's shared resources.
 */
namespace system.form
{
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using main;

	class FormUtil
	{
		public FormUtil()
		{
		}

		public static void PlaySe()
		{
			AppData a = AppData.GetInstance(); a.PlaySe(7);
		}

		public static void DrawPush(Graphics g, int x, int y)
		{
			AppData a = AppData.GetInstance();
			// The frame index is the app's total frames modulo the animation's frame count, so it
			// loops; for example, frame 25 of an 8-frame animation shows frame 1.
			a.resCom_.DrawSeb(g, x, y, 4, IApplication.GetCurrentApp().GetTotalFrames() % a.resCom_.seb[4].GetMaxFrame());
		}
		public static void DrawFingerL(Graphics g, int x, int y)
		{
			AppData a = AppData.GetInstance();
			a.resCom_.DrawSeb(g, x, y, 0, IApplication.GetCurrentApp().GetTotalFrames() % a.resCom_.seb[0].GetMaxFrame());
		}
		public static void DrawFingerR(Graphics g, int x, int y)
		{
			AppData a = AppData.GetInstance();
			a.resCom_.DrawSeb(g, x, y, 1, IApplication.GetCurrentApp().GetTotalFrames() % a.resCom_.seb[1].GetMaxFrame());
		}
		public static void DrawNumMedal(Graphics g, int x, int y, int value, int anchor = 0)
		{
			// Draws value with number image set 92.
			AppData a = AppData.GetInstance(); a.DrawNumImage(g, 92, value, x, y, 0, anchor);
		}
	}
}
