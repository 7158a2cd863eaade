/*
 * Shows a connection dialog with animated dots while server communication runs. It can be shown as
 * a normal form under its form ID, or drawn through DrawConnect, which keeps its own lazily built
 * instance and draws and then updates it on each call. The static frame_ and close_ are shared by
 * every instance: setting close_ makes the next Update pop the form.
 */
using form;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using System;
using java.lang;

namespace system.form
{
	/// <summary>
	/// サーバー通信中の表示画面
	/// </summary>
	public class ConnectForm : MyFormBase
	{
		public static int FORMID_CONNECT = 902;

		public static int frame_ = 0;

		public static bool close_ = false;

		static private ConnectForm form_;

		internal static ResourceManager resConnect_;


		public ConnectForm()
			: base(FORMID_CONNECT)
		{
		}

        public override string ToString()
        {
            return "ConnectForm";
        }

        public override bool Init()
		{
			base.Init();

			apdat_ = main.AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();

			// The dialog resource is loaded once and then shared by all instances.
			if (resConnect_ == null)
			{
				resConnect_ =
				new ResourceManager(null, null, null, null, null, null, null)
				.
				SetRecordNameBits(0);
				resConnect_.Load(Storage.Read(3, false, "connect.dat"), 3);
			}

			// Restarts the dot animation each time a form initializes.
			frame_ = 0;

			SetSoftLabel(string.Empty, string.Empty, null, null);

			return true;
		}

		public override bool Update()
		{
			base.Update();

			// Wraps before the counter can overflow.
			frame_ = (frame_ + 1) % int.MaxValue;

			if (close_)
			{
				close_ = false;
				return Pop();
			}

			// Yields and sleeps 50 ms on each update to slow the loop while waiting; any exception
			// from this is ignored.
			try
			{
				JThread.Yield();
				JThread.Sleep(50);
			}
			catch (global::System.Exception e)
			{
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);

			// Centers a 240 by 240 area and shifts it down 13 pixels, then restores the origin
			// even if drawing throws.
			g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2 + 13);
			try
			{
				_draw(g);
			}
			finally
			{
				g.SetOrigin(0, 0);
			}
		}

		void _draw(Graphics g)
		{
			int width = 212, height = 102;
			int[] cor = DrawWindow(g, width, height, string.Empty, 5, 6, 7, 4);

			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));

			// Places the text near the middle of the window, using the corner values DrawWindow
			// returns, offset left by 19 and up by 6.
			int xx = cor[9] + (cor[7] - cor[9]) / 2 - 19, yy = cor[6] + (cor[8] - cor[6]) / 2 - 6;
			string str = BririlinText.LT("通信中");
			// Appends 0 to 3 dots, advancing every 4 frames: frames 0 to 3 show none, 4 to 7 show
			// one, 12 to 15 show three, and 16 starts over.
			for (int l = frame_ / 4 % 4, i = 0; i < l; i++)
			{
				str += ".";
			}

			g.DrawString(LF(",-20"), str, xx, yy, 1);
		}

		public static void DrawConnect(Graphics g)
		{
			// Exceptions are swallowed so that a failing overlay does not interrupt the caller's
			// drawing.
			try
			{
				if (form_ == null)
				{
					form_ = new ConnectForm();
					form_.Init();
				}
				form_.Draw(g);
				form_.Update();
			}
			catch (global::System.Exception e)
			{
			}
		}

		public override bool Resume()
		{
			return base.Resume();
		}

		public override bool Finish()
		{
			return base.Finish();
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
