using bririlin.unity.ui;

namespace bririlin.unity.form {
	/// <summary>An application event handed to every form.</summary>
	public class AppEvent {
		public AppEventType Type { get; private set; }

		public AppEvent(AppEventType type) {
			Type = type;
		}
	}
}
