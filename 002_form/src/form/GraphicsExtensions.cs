using bririlin.unity.ui;
using main;

namespace form
{
	/// <summary>
	/// Drawing of named things (a DataPack, a character...) on the framework's Graphics.
	/// </summary>
	public static class GraphicsExtensions
	{
		/// <summary>
		/// Draws the thing's name at x, y, in the current colour and font.
		/// </summary>
		public static void DrawString(this Graphics g, IName name, float x, float y)
		{
			g.DrawString(name.GetName(), x, y);
		}

		/// <summary>
		/// Draws the thing's name at x, y with the anchor, in the current colour and font.
		/// </summary>
		public static void DrawString(this Graphics g, IName name, float x, float y, int anchor)
		{
			g.DrawString(name.GetName(), x, y, anchor);
		}
	}
}
