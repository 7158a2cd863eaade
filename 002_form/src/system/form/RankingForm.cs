/*
 * Draws a ranking button and runs the coroutines that register a score with the ranking server and
 * open ranking pages in the browser. DrawButton keeps the requested proc, type and value in static
 * fields and registers a touch area. On release, OnTouchEvent passes those fields to
 * DoProcRanking, which creates a form and starts the matching coroutine on Main. The coroutines
 * first have the server encrypt identifiers, reading each result through
 * IApplication.GetRetOfSrvProc after the request's yield. When a result is empty they show an
 * error dialog carrying one of the E2xx codes. ret_ is shared: SetRankData fills it and
 * SetAndViewRankData consumes and clears it.
 */
using System;
using System.Collections;
using bririlin.unity.ui;
using static R.Library.Kairolib;
using java.net;
using java.util;
using main;
using bririlin.unity.form;
using bririlin.common.cfg;
using bririlin.unity.util;
using bririlin.unity.system;
using bririlin.unity.surface;
using cfg;
using form;
using surface;
using Canvas = bririlin.unity.ui.Canvas;

namespace system.form
{
	public class RankingForm : MyFormBase
	{
		public const int FORMID_RANKING = 912;

		public const int PROC_TYPE_OPEN = 10;
		public const int PROC_TYPE_OPEN_ALL = 11;
		public const int PROC_TYPE_SET = 20;
		public const int PROC_TYPE_SET_VIEW = 21;
		public const int PROC_TYPE_SET_OPEN = 22;
		public const int PROC_TYPE_SET_OPEN_ALL = 23;

		/// <summary>
		/// Each code is appended in parentheses to the generic server error dialog, one per request
		/// step, so the message shows which request came back empty.
		/// </summary>
		public const string ENC_PID_ERR_01 = "E201";
		public const string ENC_PID_ERR_02 = "E202";
	
		public const string ENC_USRID_ERR_01 = "E211";
		public const string ENC_USRID_ERR_02 = "E212";
		public const string ENC_USRID_ERR_03 = "E213";
	
		public const string ENC_RET_ERR_01 = "E221";
		public const string ENC_RET_ERR_02 = "E222";

		/// <summary>
		/// The id and value pair must match between GameView.AddTouch in DrawButton and the check
		/// in OnTouchEvent, or touches on the button are not recognised.
		/// </summary>
		private const int TOUCH_ID_RANKING_OPEN		= 3;
		private const int TOUCH_VALUE_RANKING_OPEN	= 20180209;
		private const int TOUCH_TYPE_RELEASED		= 1;
	
		private static string			msg_ = "";
		/// <summary>
		/// Holds the result of the last ranking registration so SetAndViewRankData can read it
		/// after SetRankData finishes; empty means no usable result.
		/// </summary>
		private static string			ret_ = "";
	
		/// <summary>
		/// These are static but assigned in the constructor, so a RankingForm must be constructed
		/// before static code uses them; DoProcRanking does this by creating one first.
		/// </summary>
		private static IApplication			app_;
		private static Main					main_;
		private static FormManager			formMan_;
	
		/// <summary>
		/// Each DrawButton call overwrites these, so with several buttons drawn a touch acts on the
		/// arguments of the last call.
		/// </summary>
		private static string			value_;
		private static string			type_;
		private static int				proc_;
	
		public RankingForm() : base(RankingForm.FORMID_RANKING)
		{
			app_		= IApplication.GetCurrentApp();
			main_		= Main.GetInstance();
			formMan_	= FormManager.GetInstance();
		}
	
		public override String ToString()
		{
			return "RankingForm";
		}
	
		public override bool Init()
		{
			base.Init();
	
			return true;
		}
	
		public override bool Finish()
		{
			base.Finish();
	
			return true;
		}
	
		/// <summary>
		/// The button is drawn at half scale. When CheckTouch reports it touched, a
		/// half-transparent blend and an extra 1.1 scale are pushed around it. Pops run in reverse
		/// push order so the matrix and blend stacks stay balanced.
		/// </summary>
		public static void DrawButton(Graphics g,int x,int y,int type = 0,string value = "0",int proc=PROC_TYPE_OPEN)
		{
			value_			= value;
			type_			= type.ToString();
			proc_			= proc;
	
			GameView view = GameView.GetInstance();
			// Resets the origin so x and y are absolute screen positions; PopOrigin at the end
			// restores the caller's origin.
			g.PushOrigin(0, 0, false);
	    	bool useTouchImage =view.CheckTouch(TOUCH_ID_RANKING_OPEN, TOUCH_VALUE_RANKING_OPEN);
			int[] mySprite = Ranking.GetSprite(0,0);
		    if (useTouchImage) {
				g.PushBlendMode (1, 0xFF, 0xFF, 0xFF, 0x80);
	            g.PushMatrix(Matrix.ScaleTemporary(1.1f, 1.1f, 0, 0));
	        }                                      
	        g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f, 0, 0));
			Ranking.Draw (g,x,y);
			g.PopMatrix();
	        if (useTouchImage)
	        {
	            g.PopMatrix();
				g.PopBlendMode();
	        }
			// Sprite entries 4 to 7 are halved to match the 0.5 draw scale, e.g. a sprite 200 wide
			// gives a touch area 100 wide.
			GameView.AddTouch (g, TOUCH_ID_RANKING_OPEN,(x+mySprite[6]/2),(y+mySprite[7]/2),mySprite[4]/2,mySprite[5]/2,TOUCH_VALUE_RANKING_OPEN);
	        g.PopOrigin();
		}
	
		/// <summary>
		/// Returns false for any event on this button, press or release, and true for every other
		/// component; only a release starts the stored proc.
		/// </summary>
		public static bool OnTouchEvent(TouchEvent e)
	    {
	    	TouchComponent c = e.component;
	    	if (c.id == TOUCH_ID_RANKING_OPEN && c.value == TOUCH_VALUE_RANKING_OPEN){
				if (e.type == TOUCH_TYPE_RELEASED){
					DoProcRanking(proc_,type_,value_);
				}
				return false;
			}
	        return true;
	    }
	
	
		/// <summary>
		/// A new instance is created on every call, which also refreshes the static app, main and
		/// form manager references before the coroutines use them.
		/// </summary>
		public static void DoProcRanking(int proc,string type = "0",string value = "0"){
			RankingForm rf = new RankingForm();
			switch(proc){
				case PROC_TYPE_OPEN:
					main_.StartCoroutine(rf.OpenRankPage(type,MyConfig.PID.ToString()));
					break;
			
				case PROC_TYPE_SET:
					main_.StartCoroutine(rf.SetRankData(value,type,MyConfig.PID.ToString()));
					break;
			
				case PROC_TYPE_SET_VIEW:
					main_.StartCoroutine(rf.SetAndViewRankData(value,type,MyConfig.PID.ToString()));
					break;
			
				case PROC_TYPE_SET_OPEN:
					main_.StartCoroutine(rf.SetAndOpenRankData(value,type,MyConfig.PID.ToString()));
					break;
			
				case PROC_TYPE_SET_OPEN_ALL:
					break;
			}
		}
	
		/// <summary>
		/// Requires a login and a value other than empty or "0". Commas are stripped, so "1,234" is
		/// sent as "1234". The player ID is encrypted first, then the user object ID, and both go
		/// to accessRankData.php with the type and value. Each request is awaited before its result
		/// is read, because GetRetOfSrvProc returns only the latest server result.
		/// </summary>
		public IEnumerator SetRankData(String value,String type,String pid)
	    {
			if(!LoginForm.IsLogined()){
				Log.Info("ランキング登録にはルミナアカウント連携が必要です。");
				yield break;
			}
	
			if(string.Empty == value || "0" == value){
	 			Log.Info("登録するランキングデータがありません。");
				yield break;           
			}
		
			string aftValue = value.Replace(",",string.Empty);
												
			//暗号化PID
			string[] prm = new string[]{pid,"2"};
			yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php",prm));
			string encPid = IApplication.GetRetOfSrvProc();
			if (string.Empty == encPid)
			{
				msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_PID_ERR_01);
				formMan_.Push(SubForm.MakeDialog(msg_));
				yield break;
			}
							
			//暗号化ユーザObjID
			string[] prm2 = new string[]{LoginForm.GetUsrObjId(),"3"};
			yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php",prm2));
			string encUsrObjId = IApplication.GetRetOfSrvProc();
			if (string.Empty == encUsrObjId)
			{
				msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_USRID_ERR_01);
				formMan_.Push(SubForm.MakeDialog(msg_));
				yield break;
			}				
							
			//パラメータ渡し
			string[] prm3 = new string[]{encPid,encUsrObjId,type,aftValue};
			yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "ranking/accessRankData.php",prm3));
			// Stored in the static ret_ rather than returned, since a coroutine cannot return a
			// value; SetAndViewRankData reads it from there.
			ret_ = IApplication.GetRetOfSrvProc();
			Log.Info(ret_);						
			//ちゃんとサーバで登録できたかのチェック
			if (string.Empty == ret_)
			{
				msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_RET_ERR_01);
				formMan_.Push(SubForm.MakeDialog(msg_));
				yield break;
			}
		}
		
	
		//ランキングデータセットしてから、ランキング表示
		IEnumerator SetAndViewRankData(String value,String type,String pid)
	    {
			// Waits for registration and then encrypts the server's reply joined with the raw
			// value. For example, reply "abc" and value "1,234" give "abc#1,234", sent with mode
			// "4". The encrypted text is opened as the keyword of retSetRanking.php.
			if(!LoginForm.IsLogined()){
				yield break;
			}
			if("0" != value && string.Empty != value){
				yield return main_.StartCoroutine(SetRankData(value,type,pid));
			}
			
			// ret_ is empty when the registration failed or returned nothing, and then no browser
			// page opens.
			if(string.Empty != ret_){
				ret_ = ret_ + "#" + value;
				string[] prm = new string[]{ret_,"4"};
				yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php",prm));
				string encRet = IApplication.GetRetOfSrvProc();
				if (string.Empty == encRet)
				{
					msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_RET_ERR_02);
					formMan_.Push(SubForm.MakeDialog(msg_));
					yield break;
				}   
				Canvas.OpenBrowser(Config.BRIRILIN_ACOUNT_SERVER + "retSetRanking.php?keyword=" + URLEncoder.Encode(encRet));
				// Cleared so a later call cannot reuse this registration result.
				ret_ = string.Empty;
			}
	    }
	
		/// <summary>
		/// Registration is awaited before the page coroutine starts, so the page opens after the
		/// score is stored. OpenRankPage is started but not yielded on, so this coroutine ends at
		/// once while the page request continues.
		/// </summary>
		public IEnumerator SetAndOpenRankData(String value,String type,String pid)
	    {
			if(LoginForm.IsLogined() && "0" != value && string.Empty != value){
				yield return main_.StartCoroutine(SetRankData(value,type,pid));
			}
			main_.StartCoroutine(OpenRankPage(type,pid));
			
			yield break;
	    }
	
		public IEnumerator SetAndOpenAllRankData()
	    {
			yield break;
	    }
	
		/// <summary>
		/// The player ID is always encrypted (mode "1"); the user object ID is encrypted only when
		/// logged in, otherwise keyword2 is sent empty. The type is appended without URL encoding.
		/// </summary>
		public IEnumerator OpenRankPage(String type,String pid)
	    {
		
			//暗号化PID
			string[] prm = new string[]{pid,"1"};
			yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php",prm));
			string encPid = IApplication.GetRetOfSrvProc();
			if (string.Empty == encPid)
			{
				msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_PID_ERR_02);
				formMan_.Push(SubForm.MakeDialog(msg_));
				yield break;
			}
		
		
			//帯域オープン&ユーザオブジェクト取得できたらユーザidを暗号化
			string encUsrObjId = string.Empty;
			if(LoginForm.IsLogined()){
				string[] prm2 = new string[]{LoginForm.GetUsrObjId(),"3"};
				yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php",prm2));
				encUsrObjId = IApplication.GetRetOfSrvProc();
				if (string.Empty == encUsrObjId)
				{
					msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_USRID_ERR_02);
					formMan_.Push(SubForm.MakeDialog(msg_));
					yield break;
				}			
			}
	
			Canvas.OpenBrowser(Config.BRIRILIN_ACOUNT_SERVER + "ranking.php?keyword1=" + URLEncoder.Encode(encPid) + "&keyword2=" + URLEncoder.Encode(encUsrObjId) + "&keyword3=" + type);
	
			yield break;
	    }
	
		/// <summary>
		/// Sends only the encrypted user object ID; without a login the keyword is empty and the
		/// page opens anyway.
		/// </summary>
		public IEnumerator OpenAllRankPage()
	    {
		
			//帯域オープン&ユーザオブジェクト取得できたらユーザidを暗号化
			string encUsrObjId = string.Empty;
			if(LoginForm.IsLogined()){
				string[] prm2 = new string[]{LoginForm.GetUsrObjId(),"3"};
				yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php",prm2));
				encUsrObjId = IApplication.GetRetOfSrvProc();
				if (string.Empty == encUsrObjId)
				{
					msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_USRID_ERR_03);
					formMan_.Push(SubForm.MakeDialog(msg_));
					yield break;
				}
			}
	
			Canvas.OpenBrowser(Config.BRIRILIN_ACOUNT_SERVER + "scoreRanking.php?keyword="+URLEncoder.Encode(encUsrObjId));
	
			yield break;
	    }
	
	}
}
