namespace bririlin.unity.ui
{
    public partial class Canvas
    {
        /// <summary>The status bar stands at the top of the screen (BririlinPlugin.GetStatusBarPosition).</summary>
        public const int STATUSBAR_TOP = 1;
    }
}
