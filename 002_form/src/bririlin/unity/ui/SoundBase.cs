namespace bririlin.unity.ui {
	/// <summary>
	/// A sound the SoundPlayer plays on the channel of its type (0 music, 1 effects). Its state
	/// goes from STATE_STOP to STATE_PLAYING on Play, and to STATE_END when it has played to the
	/// end (a sound that loops -1 times never ends).
	/// </summary>
	public abstract class SoundBase {
		public const int STATE_STOP = 0;
		public const int STATE_PLAYING = 2;
		public const int STATE_END = 3;

		internal int state_ = STATE_STOP;
		internal int loop_;
		internal int soundType_;
		internal float playStart_;
		internal int volume_ = 255;
		private string name_;

		/// <summary>Play time in seconds.</summary>
		public abstract float GetLength();

		public int GetState() {
			return state_;
		}

		/// <summary>How many times the sound plays again; -1 repeats until stopped.</summary>
		public void SetLoop(int loop) {
			loop_ = loop;
		}

		/// <summary>The channel: 0 music, 1 effects.</summary>
		public void SetSoundType(int type) {
			soundType_ = type;
		}

		/// <summary>The sound's own volume (0-255) within its channel's.</summary>
		public void SetVolume(int volume, bool apply = true) {
			volume_ = volume;
		}

		public void Stop() {
			SoundPlayer.GetInstance().Stop(this);
		}

		public void SetName(string name) {
			name_ = name;
		}

		public virtual void Dispose() {
			state_ = STATE_STOP;
		}
	}
}
