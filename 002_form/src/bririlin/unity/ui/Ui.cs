namespace bririlin.unity.ui {
	public partial class Ui {
	}
}
