namespace bririlin.unity.ui {
	public partial class Text {
	}
}
