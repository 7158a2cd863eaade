/*
 * Runs a billing restore on a background thread while a connecting indicator is shown, then closes
 * itself. Init marks the work as running and starts the thread, which records success as 1 or 0
 * and may set a message. Update polls that value each frame. When it changes, Update pushes the
 * optional next form and the message, then pops this form.
 */
using System.Threading;
using java.lang;
using bririlin.common.cfg;
using system.billing.ui;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.util;
using main;
using form;

namespace system.form
{
	public class RestoreForm : MyFormBase
	{
		public const int FORMID_RESTORE	= 906;
		
		private FormBase	next_;
		private string		message_;

		public RestoreForm(FormBase next = null) : base(RestoreForm.FORMID_RESTORE)
		{
			next_	= next;
		}

		public override string ToString()
		{
			return "RestoreForm";
		}

		public override bool Init()
		{
			base.Init();
			SetSoftLabel("","",null,null);
			// Must be set before the thread starts, since Draw and Update treat any value other
			// than -1 as finished.
			result_	= -1;
			new JThread(new ThreadStart(() => {
				BillingManager bm	= BillingManager.GetInstance();
				result_ = bm.CallRestoreFlow(out message_)?1:0;
			})).Start();
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			if(result_ == -1){
				ConnectForm.DrawConnect(g);
			}
		}
		
		public override bool Update()
		{
			base.Update();
			if(result_ != -1){
				if(next_ != null){
					Push(next_);
				}
				if(message_ != null){
					Push(message_);
				}
				return Pop();
			}
			
			return true;
		}
		

		public override bool CheckMainWindow(){
			return false;
		}
	}
}
