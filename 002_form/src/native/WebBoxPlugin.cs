namespace native
{
	/// <summary>
	/// The in-game web view: one at a time, with its place on screen, its page and whether it
	/// shows. The page itself is not drawn.
	/// </summary>
	public static class WebBoxPlugin
	{
		private static bool created_;
		private static int[] rect_ = new int[4];
		private static string url_;
		private static bool visible_;
		private static bool javaScript_;

		/// <summary>Makes the view, replacing any open one.</summary>
		public static bool Create()
		{
			created_ = true;
			visible_ = true;
			url_ = null;
			return true;
		}

		public static void SetViewRect(int x, int y, int width, int height)
		{
			rect_ = new int[] { x, y, width, height };
		}

		public static void LoadUrl(string url)
		{
			url_ = url;
		}

		public static void Dispose()
		{
			created_ = false;
			visible_ = false;
			url_ = null;
		}

		public static bool Visible()
		{
			return created_ && visible_;
		}

		public static void SetVisible(bool visible)
		{
			visible_ = visible;
		}

		public static void SetJavaScriptEnabled(bool enabled)
		{
			javaScript_ = enabled;
		}

		public static void OpenAuthWebView(string url)
		{
			url_ = url;
			visible_ = true;
		}
	}
}
