using System.Collections.Generic;

namespace bririlin.unity.ui {
	/// <summary>
	/// Plays sounds on two channels (0 music, 1 effects), each with its own volume (0-255) and
	/// mute, up to the set number of sounds at once. Every frame it moves the sounds that have
	/// played to their end to STATE_END. The stand-in engine makes no sound.
	/// </summary>
	public class SoundPlayer {
		private static SoundPlayer instance_;

		private int[] volume_ = { 255, 255 };
		private bool[] mute_ = new bool[2];
		private int portMax_ = 4;
		private List<SoundBase> playing_ = new List<SoundBase>();

		public static SoundPlayer GetInstance() {
			if (instance_ == null) {
				instance_ = new SoundPlayer();
			}
			return instance_;
		}

		public void SetVolume(int channel, int volume) {
			volume_[channel] = volume;
		}

		public void SetMute(int channel, bool mute) {
			mute_[channel] = mute;
		}

		/// <summary>Applies the channel volumes and mutes to the sounds that are playing.</summary>
		public void ReflectVolumeAndMute() {
			foreach (SoundBase s in playing_.ToArray()) {
				if (mute_[s.soundType_] || volume_[s.soundType_] == 0) {
					Stop(s);
				}
			}
		}

		/// <summary>How many sounds may play at once; the oldest is stopped to make room.</summary>
		public void SetPortMax(int max) {
			portMax_ = max;
		}

		/// <summary>Plays the sound from the start; a muted channel plays nothing.</summary>
		public void Play(SoundBase sound) {
			if (sound == null || mute_[sound.soundType_]) {
				return;
			}
			playing_.Remove(sound);
			while (playing_.Count >= portMax_ && playing_.Count > 0) {
				Stop(playing_[0]);
			}
			sound.state_ = SoundBase.STATE_PLAYING;
			sound.playStart_ = UnityEngine.Time.time;
			playing_.Add(sound);
		}

		public void Stop(SoundBase sound) {
			if (sound == null) {
				return;
			}
			playing_.Remove(sound);
			sound.state_ = SoundBase.STATE_STOP;
		}

		/// <summary>Ends the sounds that have played their length (times their loops).</summary>
		public void UpdateJingle() {
			foreach (SoundBase s in playing_.ToArray()) {
				if (s.loop_ < 0) {
					continue;
				}
				if (UnityEngine.Time.time - s.playStart_ >= s.GetLength() * (s.loop_ + 1)) {
					playing_.Remove(s);
					s.state_ = SoundBase.STATE_END;
				}
			}
		}

		/// <summary>The application went to the background: every sound stops.</summary>
		public void Suspend() {
			StopAll();
		}

		public void StopAll() {
			foreach (SoundBase s in playing_.ToArray()) {
				Stop(s);
			}
		}
	}
}
