namespace bririlin.unity.panel
{
	/// <summary>A part of an input panel: placed at x, y with a size made from its text.</summary>
	public class Component
	{
		/** Character width and line height of the panel font (dots). */
		internal const int CHAR_WIDTH = 6;
		internal const int LINE_HEIGHT = 12;

		private int x_;
		private int y_;
		protected int width_;
		protected int height_;

		public void SetLocation(int x, int y)
		{
			x_ = x;
			y_ = y;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}
	}

	public class Label : Component
	{
		private string text_;

		public Label(string text)
		{
			text_ = text;
			width_ = FepPanel.GetStringLength(text) * CHAR_WIDTH;
			height_ = LINE_HEIGHT;
		}

		public string GetText()
		{
			return text_;
		}
	}

	public class Button : Component
	{
		private string label_;

		public Button(string label)
		{
			label_ = label;
			width_ = FepPanel.GetStringLength(label) * CHAR_WIDTH + 8;
			height_ = LINE_HEIGHT + 4;
		}

		public string GetLabel()
		{
			return label_;
		}
	}

	/// <summary>A text box of the given columns and rows; text longer than the maximum is cut.</summary>
	public class TextBox : Component
	{
		private string text_;
		private int inputMode_;
		private int maxLength_;

		public TextBox(string text, int columns, int rows, int mode)
		{
			text_ = text ?? string.Empty;
			inputMode_ = mode;
			width_ = columns * CHAR_WIDTH;
			height_ = rows * LINE_HEIGHT + 4;
		}

		public void SetInputMode(int mode)
		{
			inputMode_ = mode;
		}

		public int GetInputMode()
		{
			return inputMode_;
		}

		/// <summary>Sets the maximum length in half-width characters and cuts the text to it.</summary>
		public void SetMaxLength(int maxLength)
		{
			maxLength_ = maxLength;
			while (maxLength_ > 0 && FepPanel.GetStringLength(text_) > maxLength_)
			{
				text_ = text_.Substring(0, text_.Length - 1);
			}
		}

		public int GetMaxLength()
		{
			return maxLength_;
		}

		public string GetText()
		{
			return text_;
		}

		public void SetText(string text)
		{
			text_ = text ?? string.Empty;
		}
	}
}
