/*
 * Shows a text-entry panel with a label, a text box and confirm/back buttons, validates the entry,
 * and hands it back either from a blocking loop or through a callback. Init derives a width limit
 * from a run of 'w' characters and, outside Japanese, cuts the default text to fit it. On confirm,
 * ComponentAction checks length or width, banned characters, blank input and the "';" pair,
 * showing one dialog per error. A valid entry becomes result_: originalText_ when it is unchanged,
 * otherwise the entry plus a '\b' end mark that is stripped again when endMark_ is off. Ending
 * restores the previous canvas and soft labels; otherwise the panel restarts.
 */
using System;
using java.lang;
using bririlin.unity.panel;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace dalviren.panel
{
	/**
	 * 文字列入力用パネル
	 */
	public class MainPanel : FepPanel
	{
		private Label lbl1;

		private TextBox txtBox;

		private Button btn;

		private Button btn2;

		private Canvas bkCanvas_;

		private int maxLength_ = 0;

		/// <summary>
		/// Pixel width of maxLength_ 'w' characters, computed in Init; it is the limit for
		/// non-Japanese input.
		/// </summary>
		private int maxWidth_ = 0;

		private bool trim_ = false;

		/// <summary>
		/// Set by ComponentAction when the panel closes; the blocking Show loop polls it.
		/// </summary>
		private bool end_;

		/** 結果 */
		public string result_;

		/** テキストボックスに引継ぎたいテキストのラベル */
		public string defaultText_;

		/** 元のデフォルトテキスト */
		public string originalText_;

		/** 禁止文字 */
		private char[] prohibition_ = new char[] { '/', '|', '<', '>' };

		/** 名前 */
		private string itemName_ = "名前";

		/** 決定ボタン押下時にEnd記号を付加するか */
		private bool endMark_ = true;

		/** 入力モード */
		private int inputMode_ = 2;

		/// <summary>
		/// Called with result_ when the panel ends; it stays null when the blocking Show is used.
		/// </summary>
		private OnFinishMethod onFinishMethod_;

		/** 切り替え前のソフトラベル中身 */
		private String[] bkSoftLabels_ = new String[4];

		public MainPanel()
		{
		}

		/// <summary>
		/// maxLength defaults to 14 and inputMode to 2. Mode 2 keeps the end mark and skips
		/// trimming; any other mode turns trimming on and the end mark off.
		/// </summary>
		public MainPanel(string label, string defaultText, int maxLength = 14, int inputMode = 2, string itemName = null)
		{
			Init(label, defaultText, maxLength, inputMode, itemName);
		}

		private void Init(string label, string defaultText, int maxLength, int inputMode, string itemName)
		{
			originalText_ = defaultText;

			maxLength_ = maxLength;

			this.inputMode_ = inputMode;

			if (itemName != null)
			{
				this.itemName_ = itemName;
			}

			//入力モードによってトリムや末尾マークを変える
			if (inputMode != 2)
			{
				endMark_ = false;
				trim_ = true;
			}

			string temp = string.Empty;
			// For maxLength_ 14 this builds fourteen 'w' characters. A maxLength of 0 or less
			// leaves the string empty, so maxWidth_ becomes the width of an empty string.
			for (int i = 0; i < maxLength_; i++)
			{
				temp += 'w';
			}

			//最大入力可能な文字列幅を算出
			maxWidth_ = GetStringWidth(temp);

			// 日本語でなければフォント幅を意識する
			if (!Language.Japanese())
			{
				// 入力上限数を判定するためにdefaultTextからフォント幅なりの文字数を割り出す
				string buffer = string.Empty;
				// Adds one character at a time and stops at the first one that pushes the width
				// past maxWidth_, so defaultText keeps the longest prefix that fits. A null
				// defaultText throws at this point.
				for (int i = 0; i < defaultText.Length; i++)
				{
					temp = buffer + defaultText[i];

					int width = GetStringWidth(temp);

					if (width > maxWidth_)
					{
						break;
					}

					buffer = temp;
				}

				defaultText = buffer;
			}

			lbl1 = new Label(label);
			// The box gets the possibly shortened default, but its own limit is still the
			// character count maxLength.
			txtBox = new TextBox(defaultText, 20, 1, 0);
			txtBox.SetInputMode(inputMode);
			txtBox.SetMaxLength(maxLength);
			btn = new Button("決定");
			btn2 = new Button("戻る");

			// Records what the box shows at the start, so confirming unchanged text later returns
			// originalText_ instead.
			defaultText_ = txtBox.GetText();

			// With no layout manager, the SetLocation calls below place each component by hand
			// around the panel centre.
			SetLayoutManager(null);
			lbl1.SetLocation(GetWidth() / 2 - lbl1.GetWidth() / 2, GetHeight() / 2 - lbl1.GetHeight() - 16);
			txtBox.SetLocation(GetWidth() / 2 - txtBox.GetWidth() / 2 , GetHeight() / 2 - 16 + 4);
			// The two buttons sit 4 pixels either side of the centre line, below the text box.
			btn.SetLocation(GetWidth() / 2 - btn.GetWidth() - 4, GetHeight() / 2 + txtBox.GetHeight() - 16 + 8);
			btn2.SetLocation(GetWidth() / 2 + 4, GetHeight() / 2 + txtBox.GetHeight() - 16 + 8);

			Add(lbl1);
			Add(txtBox);
			Add(btn);
			Add(btn2);

			// The panel is its own listener, so button presses arrive in ComponentAction.
			SetComponentListener(this);
		}

		/** 
		 * 表示する
		 * 
		 * @param canvas
		 * @return 入力された文字列
		 */

		[Obsolete("入力パネルはiPhone対応に向けて処理をブロックさせず、第二引数にイベントハンドラを指定する方式に書き換えてください。")]
		public virtual string Show(Canvas canvas)
		{
			// Blocks the caller. Show() repeats with a Sleep(1) between passes until
			// ComponentAction sets end_, then result_ is returned, which is null if back was
			// pressed.
			bkCanvas_ = canvas;
			Display.SetCurrent(this);

			SetSoftLabel(0, string.Empty);
			SetSoftLabel(1, string.Empty);

			end_ = false;
			while (!end_)
			{
				Show();
				IApplication.Sleep(1);
			}

			return result_;
		}
		
		/**
		 * 表示する。
		 * iPhone対応に向け、本データ入力後に自動で描画を戻る機能が追加。
		 * 取得は指定したデリゲートにて行われる。
		 */
		public virtual void Show(Canvas canvas, OnFinishMethod onFinishMethod)
		{
			this.bkCanvas_ = canvas;
			// Saves all four soft labels so that ComponentAction can put them back when the panel
			// ends.
			bkSoftLabels_[0] = canvas.GetSoftLabel(0);
			bkSoftLabels_[1] = canvas.GetSoftLabel(1);
			bkSoftLabels_[2] = canvas.GetSoftLabel(2);
			bkSoftLabels_[3] = canvas.GetSoftLabel(3);

			canvas.SetSoftLabel(string.Empty, string.Empty, null, null);
			canvas.UpdateSoftLabel();
			Display.SetCurrent(this);		

			this.end_ = false;
			this.onFinishMethod_ = onFinishMethod;

			// Returns at once; the result arrives later through onFinishMethod.
			this.Start();
		}

		/**
		 * コンポーネントのイベント処理
		 */
		public override void ComponentAction(Component c, int type, int param)
		{
			var errorNo = 0;
			// Only event type 1 is handled. Any other type skips to the end_ check and restarts
			// the panel.
			if (type == 1)
			{
				if (c == btn)
				{
					// Newlines become spaces before any check. trim_ is on unless inputMode is 2
					// or SetTrim changed it.
					string text = txtBox.GetText().Replace('\n', ' ');
					if (trim_) text = text.Trim();

					errorNo = 0;
					bool isNotJpn = !Language.Japanese();
					if (isNotJpn)
					{
						if (GetStringWidth(text) > maxWidth_)
						{
							errorNo = 1;
						}
					}
					// 日本語の場合は文字数でチェック
					else if (GetStringLength(text) > maxLength_)
					{
						errorNo = 1;
					}

					// Later checks overwrite errorNo, so when several checks fail the last one
					// wins: "';" (4) over blank (3), blank over a banned character (2), and a
					// banned character over overlength (1).
					for (int i = 0; i < prohibition_.Length; i++)
					{
						if (text.IndexOf(prohibition_[i]) != -1)
						{
							errorNo = 2;
							break;
						}
					}

					// '\b' marks and whitespace are stripped first, so text made only of these
					// counts as blank.
					if (StringEx.Length(text.Trim(new char[] { '\b' }).Trim()) == 0)
					{
						errorNo = 3;
					}

					if (text.Contains("';"))
					{
						errorNo = 4;
					}

					if (errorNo == 0)
					{
						//デフォルトテキストのままなら元の値を入れる
						result_ = text;
						// If the box still shows its starting text, result_ becomes originalText_,
						// which may be the untruncated default passed to Init.
						if (result_.Equals(defaultText_))
						{
							result_ = originalText_;
						}
						else
						{
							//endmarkを入れる
							result_ += '\b';
						}

						//サーバーへそのまま送れるように変換
						while(!endMark_ && result_.EndsWith('\b'))
						{
							//\bを除く
							result_ = StringEx.SubstringJ(result_, 0, StringEx.Length(result_) - 1);
						}

						// Only a valid entry or the back button switches back to bkCanvas_; on an
						// error the panel stays up.
						Display.SetCurrent(bkCanvas_);
						end_ = true;
					}
					else if (errorNo == 1)
					{
						// In Japanese the displayed limit is halved, so maxLength_ 14 shows 7
						// full-width characters. A mode other than 2 shows the full count, and
						// outside Japanese a generic "shorten" message replaces both.
						int maxLengthJ = maxLength_;
						if (Language.Japanese())
						{
							maxLengthJ = maxLengthJ / 2;
						}

						string message = "全角<0>文字以内にして下さい";
						if (inputMode_ != 2)
						{
							message = "<0>文字以内にして下さい";
							maxLengthJ = maxLength_;
						}

						if (isNotJpn)
						{
							message = "内容を短くして下さい";
						}

						Dialog dialog = new Dialog(1, "ﾒｯｾｰｼﾞ");
						// Replace fills the <0> placeholder of the translated message with the
						// limit.
						dialog.SetText(StringUtil.Replace(Language.TranslateText(message, true), java.lang.JString.ValueOf(maxLengthJ)));
						dialog.Show();
					}
					else if (errorNo == 2)
					{
						Dialog dialog = new Dialog(1, "ﾒｯｾｰｼﾞ");

						var prohibitions = string.Empty;
						// Joins the banned characters with spaces; the default set gives "/ | <
						// >".
						for (int i = 0; i < prohibition_.Length; i++)
						{
							if (StringEx.Length(prohibitions) > 0)
							{
								prohibitions += " ";
							}

							prohibitions += prohibition_[i];
						}

						dialog.SetText(StringUtil.Replace(Language.TranslateText("システムの都合上 <0> は使えません", true), prohibitions));
						dialog.Show();
					}
					else if (errorNo == 3)
					{
						Dialog dialog = new Dialog(1, "ﾒｯｾｰｼﾞ");
						dialog.SetText(StringUtil.Replace(Language.TranslateText("<0>を入力して下さい", true), itemName_));
						dialog.Show();

					}
					else if (errorNo == 4)
					{
						Dialog dialog = new Dialog(1, "ﾒｯｾｰｼﾞ");
						dialog.SetText(StringUtil.Replace(Language.TranslateText("システムの都合上 <0> は使えません", true), "';"));
						dialog.Show();
					}
				}
				else
				{
					// Any other type-1 component, meaning the back button, cancels with a null
					// result.
					result_ = null;
					Display.SetCurrent(bkCanvas_);

					end_ = true;
				}
			}

			// Runs for both confirm and cancel. The callback receives result_ before the soft
			// labels saved by the two-argument Show are restored.
			if (end_)
			{
				//描画を戻す際は、直前のソフトラベルを設定し直す
				if(onFinishMethod_ != null)
				{
					onFinishMethod_(result_);
				}
				bkCanvas_.SetSoftLabel(bkSoftLabels_[0], bkSoftLabels_[1], bkSoftLabels_[2], bkSoftLabels_[3]);
			}
			else
			{
				// When the panel has not ended, after an error dialog or an unhandled event type,
				// Start runs again so the panel keeps taking input.
				ReStart();
			}
		}

		private void ReStart()
		{
			Start();
		}

		/**
		 * 禁止文字を設定する
		 * @param words
		 */
		public void SetProhibition(char[] words)
		{
			// A null argument empties the banned list. Otherwise the characters are copied into a
			// new array, so later changes to words do not reach the panel.
			if (words == null)
			{
				prohibition_ = new char[0];
				return;
			}

			prohibition_ = new char[words.Length];
			Array.Copy(words, 0, prohibition_, 0, words.Length);
		}

		/**
		 * 入力欄の名称を設定する
		 * @param name
		 */
		public void SetItemName(String name)
		{
			itemName_ = name;
		}
		/**
		 * 末尾にマーク\bを付加するかどうかを設定する
		 */
		public void SetEndMark(bool enable)
		{
			endMark_ = enable;
		}

		/**
		 * 入力文字を比較する場合、Trimを行うかどうかを設定する
		 */
		public void SetTrim(bool enable)
		{
			trim_ = enable;
		}

		/**
		 * 入力した文字の横幅を取得する
		 * @param str　入力した文字列
		 * @return　横幅
		 */
		private int GetStringWidth(string str)
		{
			// Measures with a new Font on each call and disposes it before returning the width.
			var font = new Font();
			int width = font.StringWidth(str);
			font.Dispose();
			return width;
		}

		public delegate void OnFinishMethod(string result);
	}
}
