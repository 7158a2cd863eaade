namespace bririlin.unity.ui {
	/// <summary>The application's message handler (the device side posts to it); kept by the application.</summary>
	public class Handler {
	}
}
