namespace bririlin.unity.surface
{
	/// <summary>
	/// One pointer event from the screen: the action and, per pointer, its id, position (x, y)
	/// and movement (dx, dy, dt).
	/// </summary>
	public class MotionEvent
	{
		public const int ACTION_DOWN = 0;
		public const int ACTION_UP = 1;
		public const int ACTION_MOVE = 2;
		public const int ACTION_CANCEL = 3;
		public const int ACTION_OUTSIDE = 4;

		private int action_;
		private int[] pointerIds_;
		private float[] pos_;
		private float[] delta_;
		private bool mouse_;

		public MotionEvent(int action, int[] pointerIds, float[] pos, float[] delta, bool mouse)
		{
			action_ = action;
			pointerIds_ = pointerIds;
			pos_ = pos;
			delta_ = delta;
			mouse_ = mouse;
		}

		public int GetAction() { return action_; }
		public bool IsMousePointer() { return mouse_; }
		public int GetPointerCount() { return pointerIds_.Length; }
		public int GetPointerId(int index) { return pointerIds_[index]; }
		public float GetX() { return GetX(0); }
		public float GetY() { return GetY(0); }
		public float GetDeltaX() { return GetDeltaX(0); }
		public float GetDeltaY() { return GetDeltaY(0); }
		public float GetDeltaTime() { return GetDeltaTime(0); }
		public float GetX(int index) { return pos_[index * 2]; }
		public float GetY(int index) { return pos_[index * 2 + 1]; }
		/// <summary>A mouse event carries no movement; its deltas read 0.</summary>
		public float GetDeltaX(int index) { return delta_ == null ? 0f : delta_[index * 3]; }
		public float GetDeltaY(int index) { return delta_ == null ? 0f : delta_[index * 3 + 1]; }
		public float GetDeltaTime(int index) { return delta_ == null ? 0f : delta_[index * 3 + 2]; }
	}
}
