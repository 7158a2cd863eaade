namespace bririlin.unity.ui {
	/// <summary>
	/// A text placement used outside Japanese: "font,x,y,anchor". An empty field keeps the
	/// caller's value, a signed one ("+2", "-1") moves it, and a plain number replaces it. For
	/// example "10,,+2" draws at font size 10, two dots lower.
	/// </summary>
	public class TextFormat {
		private int font_ = -1;
		private string[] fields_;

		private TextFormat(string format) {
			fields_ = (format ?? string.Empty).Split(',');
			if (fields_[0].Trim().Length > 0) {
				font_ = int.Parse(fields_[0].Trim());
			}
		}

		public static TextFormat Create(string format) {
			return new TextFormat(format);
		}

		/// <summary>The font size, or -1 to keep the current one.</summary>
		public int GetFont() {
			return font_;
		}

		public float GetX(float x) {
			return Apply(1, x);
		}

		public float GetY(float y) {
			return Apply(2, y);
		}

		public int GetAnchor(int anchor) {
			return (int)Apply(3, anchor);
		}

		private float Apply(int index, float value) {
			if (index >= fields_.Length) {
				return value;
			}
			string f = fields_[index].Trim();
			if (f.Length == 0) {
				return value;
			}
			if (f[0] == '+' || f[0] == '-') {
				return value + float.Parse(f, System.Globalization.CultureInfo.InvariantCulture);
			}
			return float.Parse(f, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
