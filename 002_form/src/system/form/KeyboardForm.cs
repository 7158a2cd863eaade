/*
 * Shows a text-entry panel for a given input id, title, initial text and length limit, and closes
 * on its first update. MakeKeyboardForm sets those values. Update builds a MainPanel, shows it,
 * stores the entered text or the initial text in resultText_, sets isChange_ only when the panel
 * returned text, then pops. Callers read inputID_, resultText_ and isChange_ afterwards.
 */
using bririlin.unity.ui;

namespace system.form
{
	public class KeyboardForm : global::form.MyFormBase
	{
		public static int FORMID_KEYBOARD = 910;

		public int frame_;

		public int inputID_;
	    public string resultText_;
		public bool isChange_;

		string title_;
		string text_;
		int	maxLength_;
		
	    public KeyboardForm():base( FORMID_KEYBOARD )
	    {   
			// -1 and null mark a form made without MakeKeyboardForm.
			this.inputID_ = -1;
			this.resultText_ = null;
			this.isChange_ = false;
	    }

		public override string ToString()
		{
			return "KeyboardForm";
		}
	
		public static KeyboardForm MakeKeyboardForm( int inputID, string title, string text, int maxLength )
		{
			return new KeyboardForm(){ inputID_ = inputID, title_ = title, text_ = text, maxLength_ = maxLength };
		}
	    
	    public override bool Init()
	    {   
	        base.Init();

			this.apdat_ = main.AppData.GetInstance();
			this.canvas_ = Canvas.GetInstance();
			this.formMan_ = global::form.FormManager.GetInstance();

			this.frame_ = 0;

			SetSoftLabel( string.Empty, string.Empty, null, null );

			return true;
		}

		public override bool Update()
		{
			base.Update();
			
			this.frame_ = ( this.frame_ + 1 ) % int.MaxValue;

			global::panel.MainPanel p = new global::panel.MainPanel( title_, text_, maxLength_ );

			// The panel result is handled in this same Update call, then the form pops right away.
			string ret = p.Show( this.canvas_ );
			if ( ret != null )
			{
				this.resultText_ = ret;
				this.isChange_ = true;
			}
			else
			{
				// A null result counts as no change: the initial text is kept and isChange_ stays
				// false.
				this.resultText_ = this.text_;
			}

			return Pop();
		}

	    public override void Draw( Graphics g )
	    {
	        base.Draw( g );
	    }
	    
	    public override bool Resume()
	    {
	        bool ret = base.Resume();
			return ret;
	    }
	    
	    public override bool Finish()
	    {
	        base.Finish();
	        return true;
	    }

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

}
