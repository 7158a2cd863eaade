/*
 * Shows one of five Tapjoy flows chosen by type_: collecting earned currency, the offer wall, a
 * video ad, a free video, or a currency-sale notice. Static helpers push a new form only when no
 * TapjoyForm of the same type is already on the FormManager stack. Init starts the flow. Update
 * either advances a frame counter for the two animated report types or polls the Tapjoy offer
 * state for the others, popping the form when done. Draw renders the animated report window, or a
 * connecting indicator while waiting on Tapjoy. For collection, medals are granted and the Tapjoy
 * balance reduced only by an OK press at frame 50 or later.
 */
using system.tapjoy;
using system.tapjoy.ui;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using form;
using surface;

namespace system.form
{
	public class TapjoyForm : MyFormBase
	{
		public const int FORMID_TAPJOY = 907;
		
		public const int TYPE_GET_TAP_JOY		= 0;
		public const int TYPE_OFFERWALL			= 1;
		public const int TYPE_MOVIEAD			= 2;
		public const int TYPE_FREEMOVIE			= 3;
		public const int TYPE_CURRENCYSALE		= 4;
		
		
		/// <summary>
		/// Frame 25 starts the text reveal in the collect view; frame 50 shows the close button and
		/// makes the next OK press complete the flow.
		/// </summary>
		private const int MAKET_ITEM_GET_END_FRAME	= 25;
		private const int MAKET_ITEM_GET_END_FRAME2	= 50;
		private const int SE_GET					= 16;
		/// <summary>
		/// Used both as the frame where the sparkle animation starts and as the index of the close
		/// button in resCom_.seb.
		/// </summary>
		private const int SEB_PUSH					= 4;
		private const int KEY_OK					= 1048576;
		
		/// <summary>
		/// Public so the static helpers can check the type of forms already on the stack.
		/// </summary>
		public int type_;
		
		private MyTapjoy	tapjoy_;
		private int			balance_;

		/// <summary>
		/// frame_ counts Update calls for the animated types; process_ is 0 until the video is
		/// launched and 1 while it is playing.
		/// </summary>
		private int			frame_;
		private int			process_;
		/// <summary>
		/// Extra line for the currency-sale message, taken from the argument of ShowCurrencySale.
		/// </summary>
		private string		text_;

		/// <summary>
		/// Indexed by type_; column 0 and column 1 pick the two soft labels from
		/// AppData.softLabels_ in Draw, so every type value needs a row here.
		/// </summary>
		private static readonly int[][] configData_ = new int[][]{
			new int[2],
			new int[2],
			new int[2],
			new int[2],
			new int[2]
		};
		
		public TapjoyForm(int type) : base(TapjoyForm.FORMID_TAPJOY)
		{
			this.type_	= type;
		}
		
		public override string ToString()
		{
			return "TapjoyForm";
		}
		
		/// <summary>
		/// With no balance to collect, the form pops at once. The offer wall opens immediately,
		/// while the video types reset process_ so the video launches on the first Update.
		/// </summary>
		public override bool Init()
		{
			base.Init();
			this.tapjoy_	= MyTapjoy.GetInstance();
			if(type_ == TapjoyForm.TYPE_GET_TAP_JOY){
				this.balance_	= tapjoy_.GetBalance();
				if(balance_ <= 0){
					return Pop();
				}
			}else if(type_ == TYPE_OFFERWALL){
				//表示
				tapjoy_.ShowOffers();
			}else if(type_ == TYPE_MOVIEAD){
				process_	= 0;
			}else if(type_ == TYPE_FREEMOVIE){
				process_	= 0;
			}else if(type_ == TYPE_CURRENCYSALE){
				process_	= 0;
			}
			return true;
		}
		
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			// Centres a 240 by 240 area, lowered by 13, e.g. a game width of 320 gives an x origin
			// of 40. The finally block resets the origin even if drawing throws.
			g.SetOrigin((view_.GetGameWidth()-240)/2,(view_.GetGameHeight()-240)/2+13);
			try{
				if(this.type_ == TapjoyForm.TYPE_GET_TAP_JOY){
					string title	= BririlinText.LT("報告");
					int pond	= 4;
					int[] matp	= DrawWindow(g,214,118,title,6,4, 7,pond);
					
					//ちょめーるかめ　手紙だします
					apdat_.resBilling_.DrawSeb(g,matp[9]+4,matp[6]+6, 5, 0);
					int start = 20;
					int ownerx = matp[9] + 22+24;
					int ownery = matp[6] + 50+20;
					int box = 0;
					// The owner figure stays on body frame 0 until frame 20, then follows the
					// frame counter.
					if(frame_ >= start){
						box = frame_;
					}
					apdat_.DrawOwner(g, ownerx, ownery, 28, apdat_.GetBodyFrame(28, box), apdat_.owner_);
					
					//情報
					ownerx = matp[9] + 14 + 10;
					ownery = matp[6] + 15;
					apdat_.DrawMedal(g, ownerx, ownery, 0.5f);
					apdat_.resBilling_.DrawSeb(g,ownerx+20,ownery+3, 8);
					// Over frames 4 to 19, (frame_-4)/4 picks sparkle cells 0 to 3, e.g. frame 12
					// gives cell 2; the sound plays only on frame 4.
					if(frame_ >= SEB_PUSH && frame_ < 20){
						box = (frame_-SEB_PUSH)/4;
						apdat_.resBilling_.DrawSeb(g,ownerx+8,ownery+8, 9, box);
						if(frame_ == SEB_PUSH){
							apdat_.PlaySe(SE_GET);
						}
					}
					int ofs = 0;
					ownery = matp[6] + 41 - MAKET_ITEM_GET_END_FRAME;
					g.SetColor(0,128,255);
					// Slides the balance in from 80 pixels left over the first 10 frames;
					// afterwards the offset stays 0.
					if(frame_ < 10){
						ofs = Graph.Easing(-80, 0, 10, frame_, -80);
					}
					g.SetClip(117, ownery, 100, 16);
					g.DrawString(LT("L", balance_), 167+ofs, ownery, 2);
					g.ClearClip();
					
					
					if(frame_ >= MAKET_ITEM_GET_END_FRAME){
						ownery = matp[6] + 41;
						// The reveal clip grows one pixel per frame after frame 25 and is capped
						// at the screen bottom, e.g. frame 40 shows 15 pixels.
						int h = frame_-MAKET_ITEM_GET_END_FRAME;
						if(h > view_.GetGameHeight()-ownery){
							h = view_.GetGameHeight()-ownery;
						}
						g.SetClip(0, ownery, view_.GetGameWidth(), h);
						string text = "已成功到达\n五分钟后可再次开启";
						TextLayout.Draw(g, text, matp[9]+102-4, ownery, 100, 30, Graphics.GetColorOfRGB(55,55,55), 4, 1);
						g.ClearClip();
					}
					
					
					if(frame_ >= MAKET_ITEM_GET_END_FRAME2){
						//ダイアログ　閉じるボタン
						apdat_.resCom_.seb[SEB_PUSH].Draw(g,matp[1]-17,matp[2]-14, apdat_.resCom_.img, -1);
						
					}
					GameView.AddTouch(2);
				
				}else if(type_ == TYPE_OFFERWALL){
					//wait
					ConnectForm.DrawConnect(g);
				}else if(type_ == TYPE_MOVIEAD){
					//wait
					ConnectForm.DrawConnect(g);
				}else if(type_ == TYPE_FREEMOVIE){
					//wait
					ConnectForm.DrawConnect(g);
				}else if(type_ == TYPE_CURRENCYSALE){
					string title	= BririlinText.LT("報告");
					int pond	= 4;
					int[] matp	= DrawWindow(g,214,118,title,6,4, 7,pond);
					
					//ちょめーるかめ　手紙だします
					apdat_.resBilling_.DrawSeb(g,matp[9]+4,matp[6]+6, 5, 0);
					int start = 20;
					int ownerx = matp[9] + 22+24;
					int ownery = matp[6] + 50+20;
					int box = 0;
					if(frame_ >= start){
						box = frame_;
					}
					apdat_.DrawOwner(g, ownerx, ownery, 28, apdat_.GetBodyFrame(28, box), apdat_.owner_);
					
					//情報
					ownerx = matp[9] + 14 + 10;
					ownery = matp[6] + 15;
					apdat_.resBilling_.DrawSeb(g,ownerx+20,ownery+3, 8);
					if(frame_ >= SEB_PUSH && frame_ < 20){
						box = (frame_-SEB_PUSH)/4;
						apdat_.resBilling_.DrawSeb(g,ownerx+8,ownery+8, 9, box);
						if(frame_ == SEB_PUSH){
							apdat_.PlaySe(SE_GET);
						}
					}
					int ofs = 0;
					ownery = matp[6] + 41 - MAKET_ITEM_GET_END_FRAME;
					g.SetColor(0,128,255);
					if(frame_ < 10){
						ofs = Graph.Easing(-80, 0, 10, frame_, -80);
					}
					g.SetClip(117, ownery, 100, 16);
					g.ClearClip();
					
					// With y at 68, (y - 68)/2 is 0, so the text starts 9 pixels below the window
					// top.
					int y	= 68;
					
					
					if(frame_ >= 10){
						string text	= LT("カレンシーセールが\n始まりました！");
						// The sale detail is appended after a blank line only when non-empty.
						if(text_ != null && text_.Length > 0){
							text += StringUtil.Replace("\n\n<0>",text_);
						}
						ownery = matp[6] + 9 - (y - 68)/2;
						// The text is revealed two pixels per frame from frame 10, e.g. frame 30
						// shows 40 pixels, capped at the screen bottom.
						int h = (frame_-10)*2;
						if(h > view_.GetGameHeight()-ownery){
							h = view_.GetGameHeight()-ownery;
						}
						g.SetClip(0, ownery, view_.GetGameWidth(), h);
						TextLayout.Draw(g, text, matp[9]+90, ownery, 108, y, Graphics.GetColorOfRGB(55,55,55), 4, 34);
						g.ClearClip();
						
						
						if(frame_ >= MAKET_ITEM_GET_END_FRAME2){
							g.PushFont(10);
							int cy		= matp[8]+12;
							int cx		= matp[9];
							int cw		= matp[7]-matp[9];
							this.apdat_.DrawRirekiBox(g,cx,cy,cw);
							g.SetColor(0, 0, 0);
							g.DrawString(LT("この後、オファーウォールが表示されるよ"),cx+cw/2,cy+7, 2);
							g.PopFont();
						}
						
					}
					
					if(frame_ >= MAKET_ITEM_GET_END_FRAME2){
						//ダイアログ　閉じるボタン
						apdat_.resCom_.seb[SEB_PUSH].Draw(g,matp[1]-17,matp[2]-14, apdat_.resCom_.img, -1);
						
					}
					GameView.AddTouch(2);
	
				}
				int bt		= configData_[type_][0];
				int bi		= configData_[type_][1];
				SetSoftLabel(AppData.softLabels_[bt],AppData.softLabels_[bi],null,null);
			}finally{
				g.SetOrigin(0,0);
			}
		}
		
		public override bool Update()
		{
			base.Update();
			if(type_ == TapjoyForm.TYPE_GET_TAP_JOY){
				if(frame_ == 0){
					apdat_.PlaySe(SE_GET);
				}
				// Wraps to 0 instead of overflowing; reaching 0 again would replay the sound
				// played on frame 0.
				frame_	= (frame_+1)%int.MaxValue;
				if(frame_ >= MAKET_ITEM_GET_END_FRAME2){
					apdat_.resCom_.seb[SEB_PUSH].Frame();
				}
				// The first OK press skips the animation to frame 50, and a press from then on
				// completes the flow. Completing grants balance_ as medals, saves, and subtracts
				// the same amount from the Tapjoy balance.
				if(canvas_.CheckKeyPulse(KEY_OK)){
					if(frame_ < MAKET_ITEM_GET_END_FRAME2){
						frame_	= MAKET_ITEM_GET_END_FRAME2;
					}else{
						this.apdat_.AddMedal(balance_,2);
						this.apdat_.AutoSave();
						this.tapjoy_.SubBalance(balance_);
						return Pop();
					}
				}
			}else if(type_ == TYPE_OFFERWALL){
				// Failed pops this form and shows an error dialog; Closed just pops. Any other
				// state keeps the form waiting, drawing the connecting indicator.
				Tapjoy.OfferState state	= tapjoy_.GetOfferState();
				if(state == Tapjoy.OfferState.Failed){
					Pop();
					return Push(SubForm.MakeDialog(LT("通信に失敗しました")));
				}else if(state == Tapjoy.OfferState.Closed){
					return Pop();
				}
			}else if(type_ == TYPE_MOVIEAD){
				// The video is launched once, on the first Update, and later frames only poll the
				// offer state.
				if(process_ == 0){
					tapjoy_.ShowMovie();
					process_++;
				}else{
					Tapjoy.OfferState state	= tapjoy_.GetOfferState();
					if(state == Tapjoy.OfferState.Failed){
						Pop();
						return Push(SubForm.MakeDialog(LT("通信に失敗しました")));
					}else if(state == Tapjoy.OfferState.Closed){
						return Pop();
					}
				}
			}else if(type_ == TYPE_FREEMOVIE){
				if(process_ == 0){
					tapjoy_.ShowFreeMovie();
					process_++;
				}else{
					Tapjoy.OfferState state	= tapjoy_.GetOfferState();
					if(state == Tapjoy.OfferState.Failed){
						Pop();
						return Push(SubForm.MakeDialog(LT("通信に失敗しました")));
					}else if(state == Tapjoy.OfferState.Closed){
						return Pop();
					}
				}
			}else if(type_ == TYPE_CURRENCYSALE){
				if(frame_ == 0){
					apdat_.PlaySe(SE_GET);
				}
				frame_	= (frame_+1)%int.MaxValue;
				if(frame_ >= MAKET_ITEM_GET_END_FRAME2){
					apdat_.resCom_.seb[SEB_PUSH].Frame();
				}
				// Confirmation goes through soft label 3 rather than a raw key pulse. The
				// finishing press pushes the offer wall before this form pops.
				if(apdat_.IsPushSoftLabel(3,KEY_OK)){
					if(frame_ < MAKET_ITEM_GET_END_FRAME2){
						frame_	= MAKET_ITEM_GET_END_FRAME2;
					}else{
						ShowOfferwall();
						return Pop();
					}
				}
			}
			return true;
		}
		
		public override bool Finish()
		{
			base.Finish();
			return true;
		}
		

		//獲得Formがなかったら作成
		public static bool AcquireBalance(){
			MyTapjoy tapjoy	= MyTapjoy.GetInstance();
			if(tapjoy.GetBalance() <= 0){
				return false;
			}
			FormManager fm = FormManager.GetInstance();
			for(int i=0;i<fm.GetFormsNum();i++){
				FormBase fb		= fm.GetForm(i);
				if(fb is TapjoyForm && ((TapjoyForm)fb).type_ == TYPE_GET_TAP_JOY){
					return false;
				}
			}
			fm.Push(new TapjoyForm(TYPE_GET_TAP_JOY));
			return true;
		}
		
		//オファー起動
		public static void ShowOfferwall(){
			MyTapjoy tapjoy	= MyTapjoy.GetInstance();
			FormManager fm		= FormManager.GetInstance();
			for(int i=0;i<fm.GetFormsNum();i++){
				FormBase fb		= fm.GetForm(i);
				if(fb is TapjoyForm && ((TapjoyForm)fb).type_ == TYPE_OFFERWALL){
					return;
				}
			}
			if(BririlinPlugin.IsTapjoyRestriction()){
				fm.Push(SubForm.MakeDialog(BririlinText.LT("Tapjoyの機能をご利用する際には\n追跡型広告制限を解除し、アプリを再起動してください。\n設定アプリ > プライバシー > 広告 > 追跡型広告制限")));
			}else{
				fm.Push(new TapjoyForm(TYPE_OFFERWALL));
			}
		}
		
		//動画オファー起動
		public static void ShowMovieAd(){
			MyTapjoy tapjoy	= MyTapjoy.GetInstance();
			if(AlreadyTapjoyForm(TYPE_MOVIEAD)){
				return;
			}
			FormManager fm		= FormManager.GetInstance();
			fm.Push(new TapjoyForm(TYPE_MOVIEAD));
		}
		
		//動画オファー起動
		public static void ShowFreeMovie(){
			MyTapjoy tapjoy	= MyTapjoy.GetInstance();
			if(AlreadyTapjoyForm(TYPE_FREEMOVIE)){
				return;
			}
			FormManager fm		= FormManager.GetInstance();
			fm.Push(new TapjoyForm(TYPE_FREEMOVIE));
		}
		
		//カレンシーセール起動
		public static void ShowCurrencySale(string v){
			MyTapjoy tapjoy	= MyTapjoy.GetInstance();
			if(AlreadyTapjoyForm(TYPE_CURRENCYSALE)){
				return;
			}
			string text		= "";
			string[] ss		= StringUtil.Split(v, "_");
			if(ss.Length >= 2){
				text		= ss[1];
			}
			TapjoyForm f	= new TapjoyForm(TYPE_CURRENCYSALE);
			f.text_			= text;
			FormManager fm	= FormManager.GetInstance();
			fm.Push(f);
		}
		
		/// <summary>
		/// A linear scan of every form on the FormManager stack, matched on both class and type_.
		/// </summary>
		public static bool AlreadyTapjoyForm(int type){
			MyTapjoy tapjoy	= MyTapjoy.GetInstance();
			FormManager fm		= FormManager.GetInstance();
			for(int i=0;i<fm.GetFormsNum();i++){
				FormBase fb		= fm.GetForm(i);
				if(fb is TapjoyForm && ((TapjoyForm)fb).type_ == type){
					return true;
				}
			}
			return false;
		}
		

		public override bool CheckMainWindow(){
			return false;
		}
		
	}
}
