/*
 * Shows a panel over a darkened screen for the first entry from MyLineup's showable lineups: its
 * image, its explanation text revealed in growing clip steps, and, once the reveal ends, a close
 * button. Init loads the layout resource into a static manager and fetches the lineups. Draw
 * builds and caches the text layout, and sets push_ when the reveal is done. Update advances
 * frame_ and, only after push_ is set, moves select_ with keys and either opens the selected
 * entry's URL or clears open_. Finish disposes the layout resource and unloads the lineup images.
 */
using form;
using bririlin.unity.graph;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.unity.system.lineup.ui;
using bririlin.unity.ui;
using bririlin.unity.util;
using surface;
using system.lineup;

namespace system.form
{
	public class LineupForm : MyFormBase
	{
		public new static int FORMID_LINEUP = 903;
		
		public static int TYPE_MAIN = 0;
		/// <summary>
		/// Soft-label index pairs per form type. SetSoftlabel reads row type_, so type_ must be 0,
		/// the only row.
		/// </summary>
		static int[][] configData_ = {
			new int[] { 0, 0 }
		};

		public int type_;
		public int select_;
		int loopCounter_;
		int frame_	=	0;
		internal static ResourceManager resLineupLayout_;
		internal static int RESLINEUPLAY_SEB_BG     = 0;
		private LineupData[] linups_;
		TextLayout lay_;
		int[] clip_;
		bool push_;
		public bool open_ = false;

		public LineupForm() : base(FORMID_LINEUP) {
			
		}
		
		public LineupForm(int type)
			: base(FORMID_LINEUP) {
			type_ = type;
			select_ = 0;
		}
		
		public override string ToString() {
			return "LineupForm:" + type_;
		}
		
		/// <summary>
		/// Must run before Draw, which reads resLineupLayout_ and linups_[0]. select_ starts at
		/// linups_.Length, the extra position after the last lineup that Update treats as close.
		/// </summary>
		public override bool Init() {
			base.Init();

			MyLineup mLineup = MyLineup.GetInstance();
			resLineupLayout_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			resLineupLayout_.Load(Storage.Read(3, false, "" + "lineup_layout.dat"), 3);


            linups_ = mLineup.GetShowableLineups();

			select_ = linups_.Length;
			open_ = true;
			apdat_.SaveSystem();

			SetSoftlabel();
			return true;
		}
		public override void  Draw(Graphics g)
		{
			base.Draw(g);
		    g.SetColor(0, 0, 0, Graph.Easing(0, 160, 5, frame_, 0));
            g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			Font.PushLocalizeSetting(false);

			int[] rect = resLineupLayout_.seb[RESLINEUPLAY_SEB_BG].GetSprite(0, 0);
			// Centers a 240-wide panel horizontally, and the sprite height rect[5] plus 30
			// vertically. For example, a game height of 400 and rect[5] of 150 give y = (400 -
			// 180) / 2 = 110.
			int x = (view_.GetGameWidth() - 240) / 2;
			int y = (view_.GetGameHeight() - (rect[5] + 30)) / 2;
			g.SetColor(255, 255, 255);
			g.DrawString(BririlinText.LT("オススメアプリ情報"), 240 / 2, y - 31, 2);

	        g.DrawScaledImage(resLineupLayout_.img[rect[1]],
				0, y,
				view_.GetGameWidth(), rect[5],
				rect[2], rect[3], rect[4], rect[5]);

			LineupData l = linups_[0];

            g.DrawImage(l.GetImage(), x + 5, y + 9);
		    int cx = x + 40 + 33;
		    int cy = y + 12;

		    if (select_ < linups_.Length && push_)
		    {
			}
			// The text layout is built once from the first lineup's explain text and then cached.
			// clip_ holds the heights the text is revealed in, chosen by the laid-out height
			// against the 58-pixel box: up to 36 gives 19, 38, 58; up to 46 gives 29, 58; anything
			// taller gives 19, 38, 58.
			if (lay_ == null)
			{
				string text = l.GetExplain();
				int h = 58;
				lay_ = new TextLayout();
				lay_.SetSize(160, h);
				lay_.SetAnchor(34);
				lay_.SetColor(Graphics.GetColorOfRGB(255, 255, 254));
				lay_.SetLineSpace(8);
				lay_.SetText(text);
				lay_.Flush();
				int height = lay_.GetHeight();
				if (height <= (h / 2) + 6 + 1)
				{
					clip_ = new int[] { 19, 38, 58 };
				 }
				else if (height <= (h / 2) + 16 + 1)
				{
					clip_ = new int[] { 29, 58 };
				}
				else
				{
					clip_ = new int[] { 19, 38, 58 };
				}
			}
			// Nothing is shown for the first 10 frames, then each 10 frames add one clip step.
			// With three steps, frame_ 25 gives count 1, which shows 38 pixels. frame_ 40 gives
			// count 3, which sets push_ and is clamped to the last step, 58.
			int loop = frame_ - 10;
			if (loop >= 0 && lay_ != null)
			{
				int count = loop / 10;
				if (!push_ && count >= clip_.Length)
				{
					push_ = true;
				}
				if (count >= clip_.Length)
				{
					count = clip_.Length - 1;
				}
				g.ClipRect(0, cy - 2, view_.GetGameWidth(), clip_[count], true);
                lay_.Draw(g, cx, cy-2);
				g.PopClip();
			}
			if (push_)
			{
                GameView.AddTouch(g, (int) MyTouch.Type.FORM_SELECT, 0, y, view_.GetGameWidth(), 77, 128 << 10);
			}
			int btnY = y + 109;
			if (push_)
			{
                g.SetColor(79, 79, 79);
                g.FillRect(x + 49, btnY, 142, 37);
                g.SetColor(217, 237, 255);
                g.FillRect(x + 49 + 1, btnY + 1, 140, 1);
                g.SetColor(108, 167, 255);
                g.FillRect(x + 49 + 1, btnY + 2, 140, 34);
                g.SetColor(255, 255, 254);
                g.DrawString(LT("閉じる"), 240 / 2, btnY + 14, 2);

		        // The close button's touch value packs 128 << 10 with linups_.Length in the low
		        // bits, the position Update treats as close. The margins widen the touch area
		        // beyond the drawn 142 by 37 button.
		        TouchOption opt = TouchOption.Create().Margin(50, 50, 10, 20);
				GameView.AddTouch(g, (int) MyTouch.Type.FORM_SELECT, x + 49, btnY, 142, 37, (128 << 10) | (linups_.Length << 0), opt);
			}
			Font.PopLocalizeSetting();
		}
		
		public override bool Finish() {
			base.Finish();
			if (resLineupLayout_ != null)
			{
				resLineupLayout_.Dispose();
			}
			resLineupLayout_ = null;

            MyLineup mLineup = MyLineup.GetInstance();
            
            mLineup.UnloadImage();
			return true;
		}
		
		public override bool Resume() {
			base.Resume();
			return true;
		}
		
		public override bool Update() {
			base.Update();
			frame_	=	(frame_ + 1 ) % int.MaxValue;
			if (push_)
			{
				// select_ cycles through linups_.Length + 1 positions, the last being close. With
				// one lineup, length is 2, and stepping down from 0 gives (0 - 1 + 2) % 2 = 1.
				int length = linups_.Length + 1;
				if (canvas_.CheckKeyPulse(131072))
				{
					select_ = ((select_ - 1 + length) % length);
				}
				if (canvas_.CheckKeyPulse(524288))
				{
					select_ = ((select_ + 1 + length) % length);
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ < linups_.Length)
					{
                        Canvas.OpenBrowser(linups_[select_].GetURL());
					}
					else
					{
						open_ = false;
					}
				}
			}
			return true;
		}
		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
		{
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
		}
		/// <summary>
		/// Only the upper 16 bits of type are compared. For 128 &lt;&lt; 10, which is 131072, the
		/// form's select_ is returned; other types go to the base. SetTouchValue below follows the
		/// same rule.
		/// </summary>
		public override int GetTouchValue(int type, int index)
		{
			type = (int) (type & 0xffff0000L);
			if (type != (128 << 10))
			{
				return base.GetTouchValue(type, index);
			}
			return select_;
		}
		public override void SetTouchValue(int type, int value)
		{
			type = (int) (type & 0xffff0000L);
			if (type != (128 << 10))
			{
				base.SetTouchValue(type, value);
				return;
			}
			select_ = value;
		}
		public override bool CheckMainWindow()
		{
			return false;
		}
		public void SetSoftlabel()
		{
			int a = configData_[type_][0];
			int b = configData_[type_][1];
			SetSoftLabel(main.AppData.softLabels_[a],
					main.AppData.softLabels_[b], null, null);
		}

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        
	}

}
