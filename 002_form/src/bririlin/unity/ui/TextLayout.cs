using System;
using System.Collections.Generic;
using System.Text;

using bririlin.unity.util;

namespace bririlin.unity.ui {
	/// <summary>
	/// Lays out text with markup and draws it: "&lt;br&gt;" or a newline breaks the line,
	/// "&lt;co=r,g,b&gt;" or "&lt;co=rrggbb&gt;" colours the text up to "&lt;/co&gt;",
	/// "&lt;pic=key&gt;" draws the pictograph registered under the key, and "&lt;pos=n&gt;" moves
	/// the pen to n dots from the line's left. Lines are wrapped at the width. A layout object
	/// keeps a text, can show it character by character (SetSpeed, Frame) and scroll it.
	/// </summary>
	public class TextLayout {

		private class Run {
			public string Text;
			public int Color;
			public bool HasColor;
			public Pictograph Pic;
			public float X;
			public float Width;
		}

		private class Line {
			public List<Run> Runs = new List<Run>();
			public float Width;
		}

		private static Dictionary<string, Pictograph> pictographs_ = new Dictionary<string, Pictograph>();
		private static bool pictographVisible_ = true;

		private string text_ = string.Empty;
		private int width_;
		private int height_;
		private int lineSpace_;
		private int color_ = unchecked((int)0xFF000000);
		private int anchor_ = Graphics.ANCHOR_LEFT | Graphics.ANCHOR_TOP;
		private int fontSize_ = -1;
		private int speed_;
		private float shown_;
		private int length_;
		private int lineHeight_ = 12;
		private int lineCount_;

		public TextLayout() {
		}

		/// <summary>A layout for a message window: with wrap it breaks at the width, with type the
		/// text comes out character by character at the set speed.</summary>
		public TextLayout(bool wrap, bool type) {
		}

		/// <summary>Registers a pictograph drawn for "&lt;pic=key&gt;".</summary>
		public static Pictograph AddPictograph(string key, Seb seb, int frame = -1, int wait = 1, int x = 0, int y = 0, int margin = 0) {
			Pictograph p = new Pictograph(key, seb, frame, wait, x, y, margin);
			pictographs_[key] = p;
			return p;
		}

		public static void SetPictographVisible(bool visible) {
			pictographVisible_ = visible;
		}

		public static bool IsPictographVisible() {
			return pictographVisible_;
		}

		/// <summary>The text without its colour tags.</summary>
		public static string RemoveColorTag(string text) {
			return RemoveTags(text, "co");
		}

		/// <summary>The text without its position tags.</summary>
		public static string RemovePositionTag(string text) {
			return RemoveTags(text, "pos");
		}

		private static string RemoveTags(string text, string name) {
			if (text == null) {
				return null;
			}
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < text.Length) {
				if (text[i] == '<') {
					int end = text.IndexOf('>', i);
					if (end > 0) {
						string tag = text.Substring(i + 1, end - i - 1).TrimStart('/');
						int eq = tag.IndexOf('=');
						if ((eq >= 0 ? tag.Substring(0, eq) : tag) == name) {
							i = end + 1;
							continue;
						}
					}
				}
				sb.Append(text[i]);
				i++;
			}
			return sb.ToString();
		}

		/// <summary>Measurements are made anew from the current font; nothing is kept between calls.</summary>
		public static void ClearCache() {
		}

		/// <summary>The width of the widest line of the text (unwrapped) in the font.</summary>
		public static float StringWidthF(TextFormat lf, Font font, string text) {
			float max = 0;
			foreach (Line line in Layout(delegate(string s) { return font.StringWidthF(lf, s); }, text, 0, 0)) {
				max = Math.Max(max, line.Width);
			}
			return max;
		}

		/// <summary>Draws the text at the point, with no wrapping, placed by the anchor.</summary>
		public static void Draw(Graphics g, string text, float x, float y, int color, int anchor) {
			Draw(null, g, text, x, y, color, anchor);
		}

		/// <summary>Draws the text at the point, with no wrapping, placed by the anchor.</summary>
		public static void Draw(TextFormat lf, Graphics g, string text, float x, float y, int color, int anchor) {
			if (lf != null && !Language.Japanese()) {
				x = lf.GetX(x);
				y = lf.GetY(y);
				anchor = lf.GetAnchor(anchor);
			}
			List<Line> lines = Layout(g, text, 0, color);
			int lh = g.GetFont(null).GetHeight();
			float w = 0;
			foreach (Line l in lines) {
				w = Math.Max(w, l.Width);
			}
			if ((anchor & Graphics.ANCHOR_CENTER) != 0) {
				x -= w / 2;
			} else if ((anchor & Graphics.ANCHOR_RIGHT) != 0) {
				x -= w;
			}
			float h = lines.Count * lh;
			if ((anchor & Graphics.ANCHOR_MIDDLE) != 0) {
				y -= h / 2;
			} else if ((anchor & Graphics.ANCHOR_BOTTOM) != 0) {
				y -= h;
			}
			DrawLines(g, lines, x, y, w, lh, Graphics.ANCHOR_LEFT, int.MaxValue);
		}

		/// <summary>
		/// Draws the text in the box, wrapped at its width. The anchor places the lines across the
		/// box and the block of lines in its height.
		/// </summary>
		public static void Draw(Graphics g, string text, float x, float y, float width, float height, int color, int lineSpace = 0, int anchor = Graphics.ANCHOR_LEFT | Graphics.ANCHOR_TOP) {
			List<Line> lines = Layout(g, text, width, color);
			int step = g.GetFont(null).GetHeight() + lineSpace;
			float h = lines.Count * step - lineSpace;
			if ((anchor & Graphics.ANCHOR_MIDDLE) != 0) {
				y += (height - h) / 2;
			} else if ((anchor & Graphics.ANCHOR_BOTTOM) != 0) {
				y += height - h;
			}
			DrawLines(g, lines, x, y, width, step, anchor, int.MaxValue);
		}

		private static List<Line> Layout(Graphics g, string text, float width, int color) {
			return Layout(delegate(string s) { return g.StringWidthF(s); }, text, width, color);
		}

		/// <summary>Splits the text into lines of runs; a width above 0 wraps there.</summary>
		private static List<Line> Layout(Func<string, float> measure, string text, float width, int color) {
			// A run is plain text: it is measured with the markup layout off, as it is drawn (with it
			// on, a run that keeps a '<' with no tag would be laid out again without end).
			Func<string, float> measureMarkup = measure;
			measure = delegate(string s) {
				Graphics.PushAutoTextLayout(false);
				try { return measureMarkup(s); } finally { Graphics.PopAutoTextLayout(); }
			};
			List<Line> lines = new List<Line>();
			Line line = new Line();
			lines.Add(line);
			Stack<int> colors = new Stack<int>();
			int cur = color;
			bool hasColor = false;
			StringBuilder sb = new StringBuilder();
			float pen = 0;

			Action flush = delegate {
				if (sb.Length == 0) {
					return;
				}
				Run r = new Run { Text = sb.ToString(), Color = cur, HasColor = hasColor, X = pen };
				r.Width = measure(r.Text);
				line.Runs.Add(r);
				pen += r.Width;
				line.Width = Math.Max(line.Width, pen);
				sb.Length = 0;
			};
			Action newLine = delegate {
				flush();
				line = new Line();
				lines.Add(line);
				pen = 0;
			};

			text = text ?? string.Empty;
			int i = 0;
			while (i < text.Length) {
				char c = text[i];
				if (c == '<') {
					int end = text.IndexOf('>', i);
					if (end > 0) {
						string tag = text.Substring(i + 1, end - i - 1);
						int eq = tag.IndexOf('=');
						string name = eq >= 0 ? tag.Substring(0, eq) : tag;
						string arg = eq >= 0 ? tag.Substring(eq + 1) : null;
						bool known = true;
						if (name == "br") {
							newLine();
						} else if (name == "co" && arg != null) {
							flush();
							colors.Push(hasColor ? cur : color);
							cur = ParseColor(arg, cur);
							hasColor = true;
						} else if (name == "/co") {
							flush();
							cur = colors.Count > 0 ? colors.Pop() : color;
							hasColor = colors.Count > 0;
						} else if (name == "pic" && arg != null) {
							flush();
							Pictograph p;
							if (pictographs_.TryGetValue(arg, out p) && p.Seb != null) {
								short[] rc = p.Seb.GetBoundingRect(Math.Max(0, p.Frame));
								float[] v = new float[9];
								p.Transform.GetValues(v);
								float w = rc[2] * v[0] + p.Margin * 2;
								if (width > 0 && pen + w > width && pen > 0) {
									newLine();
								}
								line.Runs.Add(new Run { Pic = p, X = pen, Width = w });
								pen += w;
								line.Width = Math.Max(line.Width, pen);
							}
						} else if (name == "pos" && arg != null) {
							flush();
							pen = float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
						} else {
							known = false;
						}
						if (known) {
							i = end + 1;
							continue;
						}
					}
				}
				if (c == '\n') {
					newLine();
					i++;
					continue;
				}
				if (width > 0 && pen + measure(sb.ToString() + c) > width && (sb.Length > 0 || pen > 0)) {
					newLine();
				}
				sb.Append(c);
				i++;
			}
			flush();
			return lines;
		}

		private static int ParseColor(string arg, int current) {
			try {
				if (arg.Contains(",")) {
					string[] p = arg.Split(',');
					return Graphics.GetColorOfRGB(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]));
				}
				return unchecked((int)0xFF000000) | Convert.ToInt32(arg, 16);
			} catch (FormatException) {
				return current;
			}
		}

		/// <summary>Draws the lines from the top; at most limit characters are shown.</summary>
		private static void DrawLines(Graphics g, List<Line> lines, float x, float y, float width, float step, int anchor, int limit) {
			int prevColor = g.GetColor();
			Graphics.PushAutoTextLayout(false);
			try {
				for (int n = 0; n < lines.Count; n++) {
					Line line = lines[n];
					float lx = x;
					if (width > 0 && (anchor & Graphics.ANCHOR_CENTER) != 0) {
						lx += (width - line.Width) / 2;
					} else if (width > 0 && (anchor & Graphics.ANCHOR_RIGHT) != 0) {
						lx += width - line.Width;
					}
					float ly = y + n * step;
					foreach (Run r in line.Runs) {
						if (limit <= 0) {
							return;
						}
						if (r.Pic != null) {
							if (pictographVisible_) {
								Pictograph p = r.Pic;
								int frame = p.Frame >= 0 ? p.Frame : (UnityEngine.Time.frameCount / p.Wait) % p.Seb.GetMaxFrame();
								p.Seb.Draw(g, lx + r.X + p.Margin + p.X, ly + p.Y, frame, -1);
							}
							limit--;
							continue;
						}
						string s = r.Text.Length > limit ? r.Text.Substring(0, limit) : r.Text;
						limit -= s.Length;
						g.SetColor(r.HasColor ? r.Color : prevColor);
						g.DrawString(s, lx + r.X, ly, Graphics.ANCHOR_LEFT | Graphics.ANCHOR_TOP);
					}
				}
			} finally {
				Graphics.PopAutoTextLayout();
				g.SetColor(prevColor);
			}
		}

		public void SetText(string text) {
			text_ = text ?? string.Empty;
			shown_ = 0;
			length_ = CountChars(text_);
		}

		private static int CountChars(string text) {
			int n = 0;
			foreach (Line l in Layout(delegate(string s) { return s.Length; }, text, 0, 0)) {
				foreach (Run r in l.Runs) {
					n += r.Pic != null ? 1 : r.Text.Length;
				}
			}
			return n;
		}

		public string GetText() {
			return text_;
		}

		public void SetSize(int width, int height) {
			width_ = width;
			height_ = height;
		}

		public void SetSize(float width, float height) {
			SetSize((int)width, (int)height);
		}

		public void SetLineSpace(int space) {
			lineSpace_ = space;
		}

		public void SetColor(int color) {
			color_ = color;
		}

		public void SetAnchor(int anchor) {
			anchor_ = anchor;
		}

		public void SetFontSize(int size) {
			fontSize_ = size;
		}

		/// <summary>Characters shown per minute; 0 shows the whole text at once.</summary>
		public void SetSpeed(int speed) {
			speed_ = speed;
		}

		/// <summary>Shows the whole text now (ends the typing).</summary>
		public void Flush() {
			shown_ = length_;
		}

		/// <summary>Moves the typing on by one frame.</summary>
		public void Frame() {
			if (speed_ <= 0) {
				shown_ = length_;
				return;
			}
			float fps = Math.Max(1, UnityEngine.Application.targetFrameRate);
			shown_ = Math.Min(length_, shown_ + speed_ / 60f / fps);
		}

		public bool IsEnd() {
			return speed_ <= 0 || shown_ >= length_;
		}

		public int GetLineHeight() {
			return lineHeight_;
		}

		/// <summary>Line height and line space: how far one line is below the one before.</summary>
		public int GetLineStep() {
			return lineHeight_ + lineSpace_;
		}

		/// <summary>The height of all the lines as last drawn.</summary>
		public int GetHeight() {
			return lineCount_ * GetLineStep() - lineSpace_;
		}

		/// <summary>The height drawn in the box: the lines' height, at most the box's.</summary>
		public int GetRenderingHeight() {
			return height_ > 0 ? Math.Min(GetHeight(), height_) : GetHeight();
		}

		public void Draw(Graphics g, float x, float y) {
			Draw(g, x, y, 0);
		}

		/// <summary>Draws the text in the layout's box, scrolled up by scroll dots.</summary>
		public void Draw(Graphics g, float x, float y, int scroll) {
			bool font = fontSize_ > 0;
			if (font) {
				Font f = g.GetFont(null);
				f.SetSize(fontSize_, false);
				g.PushFont();
				g.SetFont(f);
			}
			try {
				lineHeight_ = g.GetFont(null).GetHeight();
				List<Line> lines = Layout(g, text_, width_, color_);
				lineCount_ = lines.Count;
				int step = GetLineStep();
				float top = y - scroll;
				if (height_ > 0 && (anchor_ & Graphics.ANCHOR_MIDDLE) != 0) {
					top += (height_ - GetHeight()) / 2;
				} else if (height_ > 0 && (anchor_ & Graphics.ANCHOR_BOTTOM) != 0) {
					top += height_ - GetHeight();
				}
				int prev = g.GetColor();
				g.SetColor(color_);
				try {
					DrawLines(g, lines, x, top, width_, step, anchor_, speed_ > 0 ? (int)shown_ : int.MaxValue);
				} finally {
					g.SetColor(prev);
				}
			} finally {
				if (font) {
					g.PopFont();
				}
			}
		}
	}
}
