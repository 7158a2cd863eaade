using UnityEngine;

namespace bririlin.unity.ui {
	/// <summary>
	/// An Ogg Vorbis sound from the resources folder. The stand-in engine plays no audio; the
	/// length is read from the file (last granule position over the sample rate), so a played
	/// sound ends when it would have ended.
	/// </summary>
	public class SoundOGG : SoundBase {
		private float length_;

		private SoundOGG(float length) {
			length_ = length;
		}

		public static SoundBase Load(string file) {
			TextAsset asset = Resources.Load(file) as TextAsset;
			return new SoundOGG(asset != null ? ReadLength(asset.bytes) : 0f);
		}

		public override float GetLength() {
			return length_;
		}

		private static float ReadLength(byte[] b) {
			// The identification header follows the first page header: 27 bytes and the segment table.
			if (b.Length < 58 || b[0] != 'O' || b[1] != 'g' || b[2] != 'g' || b[3] != 'S') {
				return 0f;
			}
			int p = 27 + b[26];
			if (p + 16 > b.Length || b[p] != 1) {
				return 0f;
			}
			int rate = b[p + 12] | (b[p + 13] << 8) | (b[p + 14] << 16) | (b[p + 15] << 24);
			for (int i = b.Length - 14; i >= 0; i--) {
				if (b[i] == 'O' && b[i + 1] == 'g' && b[i + 2] == 'g' && b[i + 3] == 'S') {
					long granule = 0;
					for (int k = 7; k >= 0; k--) {
						granule = (granule << 8) | b[i + 6 + k];
					}
					return rate > 0 ? (float)granule / rate : 0f;
				}
			}
			return 0f;
		}
	}
}
