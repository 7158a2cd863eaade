/*
 * Draws three states of a sub-form: a dialog that moves nitro between the player's stock and a
 * car's tank, a progress screen for designing a car, and a paged garage list. Each routine first
 * calls DrawWindow and takes its layout positions from the returned box array. It then draws from
 * the form's fields (car_, value1_, the list1_/list2_/ary1_/ary2_/qlist1_ collections, page_,
 * scrollValue_, select_). Touch rectangles are registered through GameView.AddTouch, so input
 * handling keyed on those ids and values depends on this drawing. Beyond drawing, the garage list
 * sets each visible part's read_ flag and the design screen advances a shared sprite's frame.
 */
using UnityEngine;
using Graphics = bririlin.unity.ui.Graphics;
using System.IO;
using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.surface;
using main;
using data;
using game;
using game.paint;
using surface;

namespace form{
	public partial class SubForm:MyFormBase,java.lang.JRunnable{
		// draw
		void TYPE_NITRO_CHARGE_Draw(Graphics g){
			int[] box=DrawWindow(g,186,206,LT("ナイトロの補充"),8,24,21,4);
			int y;
			
			y=GetBoxHeaderY(box[6]);
			g.SetColor(60,100,200);
			g.DrawString(car_.name_,120,y,2);
			
			// Despite their names, by and by4 are x positions: by is box[9]+box[10]/2 and serves
			// as the horizontal centre of both gauges.
			int by=box[9]+box[10]/2;
			int by2=box[8]-45-10;
			int by3=by2-30,by4=by-35;
			// num is the player's stock after the pending change is applied, where value1_ is the
			// proposed tank amount: stock 50, tank 10, value1_ 30 gives 50-(30-10)=30.
			int num=apdat_.GetNitro()-(value1_-car_.nitro_);
			int w=apdat_.resGame_.seb[93].GetBoundingRect()[2];
			apdat_.resGame_.DrawSebAnchor(g,by,by2,93,0,66);
			apdat_.DrawTankGauge(g,by-w/2-3,by2-28,num,apdat_.GetNitroMax(),207);
			by4=by+35;
			apdat_.DrawCar(g,by4,by2-15,new PaintCar(car_,3,0,0,0),0,-1);
			
			apdat_.DrawNitroTank(g,122,by2-10,car_,1,value1_,2,11);
			
			// The digit count of the larger limit sets one shared scale so either number fits
			// about 50px at 14px per digit: 4 digits gives 50/56≈0.89, and 3 digits gives 50/42,
			// which is capped to 1.
			int maxNum2=AppData.ClampMin(apdat_.GetNitroMax(),car_.GetNitroMax());
			int maxFig=Util.GetNumFigures(maxNum2);
			float scale=AppData.ClampMax(50f/(maxFig*14),1f);
			// i==0 draws the player's stock gauge 35px left of centre, and i==1 draws the car tank
			// 35px right of centre, each against its own maximum.
			for(int i=0;i<2;i++){
				int x2=by,value=0,value2=0;
				if(i==0){
					x2-=35; value=num; value2=apdat_.GetNitroMax();
				}
				else{
					x2+=35; value=value1_; value2=car_.GetNitroMax();
				}
				by3=by2-37;
				apdat_.resGame_.DrawSeb(g,x2,by3,95,0);
				int[] sp=apdat_.resGame_.seb[95].GetSprite(1+i,0);
				int renderTop=0;
				// renderTop is the filled height, eased from value against its maximum; the
				// value>0 guard leaves an empty gauge at zero instead of easing with value-1 = -1.
				if(value>0) renderTop=Graph.Easing(1,sp[5],value2-1,value-1,0);
				// Only the bottom renderTop rows of the frame are drawn, offset down by the
				// unfilled part, so the fill rises from the bottom of the gauge.
				g.DrawImage(apdat_.resGame_.img[sp[1]],x2+sp[6],by3+sp[7]+sp[5]-renderTop,sp[2],
					sp[3]+sp[5]-renderTop,sp[4],renderTop);
				g.PushMatrix(Matrix.ScaleTemporary(scale,scale,0,0));
				apdat_.DrawNumImage(g,120,AppData.ChangeMeasurementSystem(value,apdat_.itemData_[4].unit_),
					x2-0.5f,by3-36+8.5f,0,0x22);
				g.PopMatrix();
			}
			
			by3=by-70;
			by4=by+70;
			by2=box[8]-30-10;
			// Two step buttons (0x15 on the left, 0x14 on the right) flank a drag strip between
			// them that spans car_.GetNitroMax()+1 positions; the strip passes current tank, tank
			// max and stock as its argument.
			GameView.AddTouch(g,0x15,by3-8,by2-6,30,24,0x00020000,TouchOption.Create().ExtendValues(0x00010010));
			GameView.AddTouch(g,0x14,by4-20,by2-6,30,24,0x00020000,TouchOption.Create().ExtendValues(0x00010012));
			GameView.AddTouch(g,TYPE_LEVELUP,by3+25,by2-6,by4-by3-50,24,0x001A0000,
				TouchOption.Drag(g.GetOriginX()+by3+25,g.GetOriginY(),by4-by3-50,0,car_.GetNitroMax()+1,0).Flag(4).ExtendValues(0x00020000)
					.Arg(new int[]{car_.nitro_,car_.GetNitroMax(),apdat_.GetNitro()}));
			
			y=box[8]-22;
			if(value1_>0){
				// The boost percent is the proposed amount over tank capacity, capped at 100: 15
				// of 20 gives 75; a full tank shows "100%!!".
				int boostPercent=AppData.ClampMax(value1_*100/car_.GetNitroTankCapacity(),100);
				g.SetColor(60,100,200);
				g.DrawString(LT("加速力"),120,y,4);
				g.SetColor(30,30,30);
				if(boostPercent<100) g.DrawString(boostPercent+"%",125,y);
				else g.DrawString(boostPercent+"%!!",125,y);
			}
			y=GetBoxFooterY(box[8]);
			g.SetColor(30,30,30);
			// An unchanged amount greys the command and registers no touch; lowering the amount
			// labels it as withdrawal, otherwise as refill.
			if(value1_==car_.nitro_) g.SetColor(128,128,128);
			string nitroCommand;
			if(value1_<car_.nitro_) nitroCommand=LT("回収する");
			else nitroCommand=LT("補充する");
			int[] recv=DrawCommand(g,nitroCommand,120,y,2,!(value1_==car_.nitro_),10,false);
			if(value1_!=car_.nitro_) GameView.AddTouch(g,2,recv[0],recv[1],recv[2],recv[3],
				0x00020001,TouchOption.Create().Margin(31,31,5,18));
		}
		
		/// <summary>
		/// type_ selects the phase: 100 body design, 102 wind tunnel, 104 test run; each phase
		/// draws its own scene in the left panel, and all share the spec readouts and floating
		/// markers below.
		/// </summary>
		void TYPE_DESIGN_Draw(Graphics g){
			int[] box=DrawWindow(g,218,152,LT("<0>さん",chara_.name_),8,24,21,4);
			int y;
			
			y=GetBoxHeaderY(box[6]);
			g.SetColor(60,100,200);			
			if(type_==100) g.DrawString(LT("車体設計中"),120,y,2);
			else if(type_==102) g.DrawString(LT("風洞実験中"),120,y,2);
			else if(type_==104) g.DrawString(LT("テスト走行中"),120,y,2);
			
			int bx=82,h=64;
			int bx2=box[9]+10,by2=box[8]-23+10-h;
			int x2=0,y2=0,ty=0;
			if(type_==100){
				x2=bx2+43+5; y2=by2+39; ty=y2;
				int pose=1;
				// The character pose comes from list2_: kind 0 with opt below 4, or kind 99, gives
				// pose 0; for kind 2, cmpOpt is list1_[6]/2-1 clamped to 0..1 (list1_[6]=4 gives
				// 1), and opt at or under it switches pose.
				int kind=list2_[0],opt=list2_[1];
				if(kind==0){
					if(opt<4) pose=0;
				}
				else if(kind==1){}
				else if(kind==2){
					int cmpOpt=AppData.Clamp((int)list1_[6]/2-1,0,1);
					if(opt<=cmpOpt) pose=3;
				}
				else if(kind==99) pose=0;
				apdat_.resDevCar_.DrawSeb(g,bx2,by2,0,0);
				apdat_.resDevCar_.DrawSeb(g,bx2,by2,4);
				apdat_.DrawChara(g,x2,y2,39,pose,chara_,0,-1);
			}
			else if(type_==102){
				x2=bx2+18+5; y2=by2+61; ty=y2;
				int pose=2;
				int kind=list2_[0],opt=list2_[1];
				if(kind==0){
					if(opt<4) pose=0;
				}
				else if(kind==1){}
				else if(kind==2){
					int cmpOpt=AppData.Clamp((int)list1_[6]/2-1,0,1);
					if(opt<=cmpOpt) pose=1;
				}
				else if(kind==99) pose=0;
				int n=0;
				// Backdrop frames 1..3 cycle every 2 ticks for every kind but 0 and
				// 99, which keep the still frame 0.
				if(kind!=0&&kind!=99) n=1+loopCounter_/2%3;
				apdat_.resDevCar_.DrawSeb(g,bx2,by2,1,n);
				apdat_.resDevCar_.DrawSeb(g,bx2,by2,4);
				apdat_.DrawChara(g,x2,y2,38,pose,chara_,0,-1);
			}
			else if(type_==104){
				// In the test run, list1_[11] lifts or lowers the car, list1_[10] scrolls the
				// ground, and list1_[12] speeds the wheel loop by 1+list1_[12]/8 when positive.
				x2=bx2+bx/2+5; y2=by2+h-2-10+list1_[11]; ty=by2+h-2-10-5;
				g.SetColor(98,237,253);
				g.FillRect(bx2,by2,bx,h);
				PaintCar paintCar1=new PaintCar(car_,5,0,0,0);
				bool flag1=list1_[12]>0;
				if(flag1) paintCar1.SetLoop(loopCounter_*(1+list1_[12]/8));
				g.SetClip(bx2,by2,bx,h);
				short[] sp=apdat_.resDevCar_.seb[2].GetBoundingRect();
				// Tiles start one tile width left of the panel, shifted by the scroll modulo the
				// width, so the strip loops seamlessly: width 32 and scroll 40 start at bx2-32-8.
				int tx1=bx2-sp[2]-list1_[10]%sp[2];
				for(int i=tx1;i<bx2+bx;i+=sp[2]){
					apdat_.resDevCar_.DrawSeb(g,i,by2,2,0);
				}
				bool carDrawn=false;
				// The loop runs Size()+1 times so the car is still drawn after the last object; it
				// is drawn just before the first object whose y offset n1[1] is at least
				// list1_[11], so later objects overlap it.
				for(int j=0;j<ary2_.Size()+1;j++){
					int[] n1=null;
					if(j<ary2_.Size()) n1=(int[])ary2_.ElementAt(j);
					if(!carDrawn){
						if(n1==null||list1_[11]<=n1[1]){
							apdat_.DrawCar(g,x2,y2,paintCar1,new PaintChara(chara_,-1,-1,0,-1),0,-1);
							// An extra animated effect is shown over the car once list1_[12]
							// reaches 10.
							if(list1_[12]>=10) apdat_.resDevCar_.DrawSeb(g,x2-15,y2-22,3,loopCounter_/2%4);
							carDrawn=true;
						}
					}
					if(n1==null) break;
					int px=x2+n1[0]-list1_[10],py=by2+h-2-10+n1[1];
					// The object's frame is n1[3]/2, held at the sprite's last frame so long-lived
					// objects do not run past it.
					int index1=AppData.ClampMax(n1[3]/2,apdat_.resDevCar_.seb[5].GetMaxFrame()-1);
					apdat_.resDevCar_.DrawSeb(g,px,py,5,index1);
				}
				g.ClearClip();
				apdat_.resDevCar_.DrawSeb(g,bx2,by2,4);
			}
			int acx=bx2+bx+10,gy=box[8]-23-12;
			for(int i=0;i<CarData.DESIGNSPECKS.Length;i++){
				int spi=CarData.DESIGNSPECKS[i];
				int t=0;
				// qlist1_[spi][1] is a 1-based step into DESIGN_PARAM_ANIM that bobs the spec
				// icon; 0 means no offset.
				if(qlist1_[spi][1]!=0) t=DESIGN_PARAM_ANIM[qlist1_[spi][1]-1];
				
				int[] rect=apdat_.GetEvenlyDivisionArea(acx,box[7]-10,0,i,CarData.DESIGNSPECKS.Length,true);
				apdat_.DrawNumImage(g,57,qlist1_[spi][0],rect[2],gy,0,2);
				apdat_.resDevCar_.DrawSebAnchor(g,rect[2],gy-23+t,6,i,2);
				g.PushFont(8);
				g.SetColor(60,100,200);
				g.DrawString(CarData.SPECKNAMES[spi],rect[2],gy+14,2);
				g.PopFont();
			}
			g.SetClip(0,box[6]+1,240,240);
			// Each ary1_ marker picks a frame from its spec id (2 gives 1, 3 gives 2, else 0).
			// With n1[3]==1 it floats at 0.75 scale above the character, 30px up in the wind
			// tunnel and 20px otherwise; else it rises over that spec's column, found with
			// Util.Search.
			for(int i=0;i<ary1_.Size();i++){
				int[] n1=(int[])ary1_.ElementAt(i);
				int n7=0;
				if(n1[0]==2) n7=1;
				else if(n1[0]==3) n7=2;
				int px=0,py=0;
				if(n1[3]==1){
					int ax=20;
					if(type_==102) ax=30;
					px=x2;
					py=ty-ax+n1[1];
					g.PushMatrix(Matrix.ScaleTemporary(0.75f,0.75f,0,0));
					apdat_.resDevCar_.DrawSebAnchor(g,px,py,6,n7,66);
					g.PopMatrix();
				}
				else{
					int n8=Util.Search(CarData.DESIGNSPECKS,n1[0],0,-1);
					int[] n9=apdat_.GetEvenlyDivisionArea(acx,box[7]-10,0,n8,CarData.DESIGNSPECKS.Length,true);
					px=n9[2];
					py=gy-23+n1[1];
					apdat_.resDevCar_.DrawSebAnchor(g,px,py,6,n7,2);
				}
			}
			g.ClearClip();
			string s1="";
			// The attempt count is shown from the second round on, and the finished label replaces
			// it once switch1_ is set.
			if(list1_[0]>=2) s1=LT("<0>回目",list1_[0]);
			if(switch1_) s1=LT("完了");
			g.SetColor(60,100,200);
			g.DrawString(s1,acx+(box[7]-10-acx)/2,gy-48+4,2);
			y=GetBoxFooterY(box[8]);
			if(text_!=null){
				g.SetColor(30,30,30);
				g.DrawString(text_,120,y,2);
			}
			// When finished, a continue indicator is drawn and animated, and touch id 2 is
			// registered to leave the screen.
			if(switch1_){
				apdat_.resCom_.DrawSeb(g,box[7]-5,box[2]-3,4);
				apdat_.resCom_.seb[4].Frame();
				GameView.AddTouch(2);
			}
		}
		
		/// <summary>
		/// page_ 0 lists list1_ entries, which index garage_ cars, with -1 meaning the
		/// develop-new-car row; page_ 1 lists car kits and higher pages list parts, both from
		/// dataTable_[page_-1].
		/// </summary>
		void TYPE_GARAGE_LIST_Draw(Graphics g){
			List<DataPack> list=null;
			if(page_>0) list=dataTable_[page_-1].List;
			int width1=218;
			int height1=216;
			// The window height eases in over the first frames; content is skipped until frame_
			// reaches 5.
			height1=Graph.Easing(height1/10,height1,5,frame_,80);
			int[] bx=DrawWindow(g,width1,height1,LT("ガレージ"),8,24,8,4);
			if(frame_<5) return;
			int px,py;
			int itCnt=page_==0?list1_.Length:list.Count;
			// Car and kit pages show 3 tall rows (51px plus 4px for the separator); parts pages
			// show 6 rows of 20px.
			int gh=page_==0||page_==1?3:6;
			g.PushImageClip(bx[3]-1,bx[0]+1,bx[4]+2,bx[6]-bx[0]-1);
			apdat_.resCom_.DrawSeb(g,bx[3]-1,bx[0]+1,0x6f,0);
			g.PopImageClip();
			g.PushClip(bx[3],bx[0],bx[4],bx[6]-bx[0]);
			swipeBox_.Draw(g,bx[3]-1,bx[0],bx[4]+2,bx[6]-bx[0],null);
			g.PopClip();
			DrawSwipeScroll(g,bx,swipeBox_);
			DrawScroll(g,bx,itCnt,gh,0,0x00020000);
			
			g.SetColor(Graphics.GetColorOfRGB(60,100,200));
			px=bx[9]+15;
			py=bx[6]+9;
			// This font push pairs with the final PopFont; the second push on car and kit pages
			// pairs with the PopFont after their loop.
			g.PushFont(10);
			if(page_==0||page_==1){
				g.PushFont(10);
				px=bx[9]+5;
				py=bx[6]+5;
				int cnt2=0;
				for(int i=scrollValue_;i<scrollValue_+gh && i<itCnt;i++){
					int color1=Graphics.GetColorOfRGB(30,30,30);
					g.SetColor(30,30,30);
					if(select_==i){
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(px-1,py-2,bx[7]-5-px+2,52);
						color1=AppData.COLOR_SELECT_TEXT;
						g.SetColor(color1);
					}
					// The row index goes in the low bits of the touch value, so 0x00020000|i tells
					// the handler which row was tapped.
					GameView.AddTouch(g,0xb,px-1,py-2,bx[7]-5-px+1,52,0x00020000|i,TouchOption.Create(0x10));
					int cw=bx[9]+45,cy=py+50-12;
					int lineH=12,gx=bx[9]+90;
					if(page_==1){
						CarKit kit=list[i].Get<CarKit>();
						apdat_.DrawDuraCircle(g,cw-30,cy-3,kit.duraRatio_,100,0.34f);
						g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
						apdat_.DrawNumImage(g,104,"",kit.duraRatio_,":",cw-30+1,cy-3-4,0,2);
						g.PopMatrix();
						apdat_.DrawKit(g,cw,cy,kit,0.5f,false,false);
						if(list[i].opt_[0]>1) apdat_.DrawNumImage(g,0x1a,":",list[i].opt_[0],"",cw+16,cy-5,1,0x40);
						long cost=apdat_.GetDevelopCarCost(list[i],-1);
						g.SetColor(30,30,30);
						if(!apdat_.CheckMoney(cost)) g.SetColor(255,0,0);
						string s1=YEN(cost);
						int foundDrives=0;
						for(int j=0;j<apdat_.driveData_.Length;j++){
							if(apdat_.driveData_[j]!=null&&apdat_.driveData_[j].state_==data.DriveData.STATE_FINDED) foundDrives++;
						}
						// With more than one found drive, a suffix is appended to the cost,
						// because GetDevelopCarCost was asked with -1 rather than a specific
						// drive.
						if(foundDrives>1) s1+=LT("～");
						g.PushFont(8);
						g.DrawString(s1,cw,py+50-2,66);
						g.PopFont();
						int n2=py;
						g.PushMatrix(Matrix.ScaleTemporary(0.83f,0.83f,0,0));
						apdat_.DrawSebLevel(g,px,n2+2,kit.GetData().rare_,0);
						apdat_.DrawLevel(g,px+32,n2+2,kit,kit.level_,4);
						g.PopMatrix();
						g.PushMatrix(Matrix.ScaleTemporary(0.8f,0.8f,0,0));
						apdat_.resCom_.DrawSeb(g,px+37,n2+2,0x22,kit.GetRank());
						g.PopMatrix();
						g.SetColor(color1);
						g.DrawString(kit.name_,px+37+16,n2+2);
						if(kit.lock_) apdat_.DrawLock(g,px+4,n2+15,0);
						for(int j=0;j<CarData.ROADSPECKS.Length;j++){
							int specki=CarData.ROADSPECKS[j];
							int sheight=12,s2w=sheight+2;
							// Spec icons are right-aligned 14px apart, ending 17px inside the
							// right edge; a spec of 100 draws its icon in another render mode and
							// gets no rank badge.
							int sx=bx[7]-5-sheight-(CarData.ROADSPECKS.Length-1)*s2w+j*s2w;
							int speck=kit.GetCar().GetSpeck(specki,true,true);
							if(speck==100) g.PushRenderMode(1,0x40,191);
							g.PushMatrix(Matrix.ScaleTemporary(sheight/14f,sheight/14f,0,0));
							apdat_.resCom_.DrawSeb(g,sx,n2+2,131,j);
							g.PopMatrix();
							if(speck==100) g.PopRenderMode();
							if(speck!=100){
								int s2x=apdat_.GetCompatiRank(speck);
								g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
								apdat_.resCom_.DrawSebAnchor(g,sx+sheight,n2+2,43,s2x,4);
								g.PopMatrix();
							}
						}
						n2+=lineH+5;
						// Secondary specs 1, 2 and 3 get a number and a gauge each, stacked 11px
						// apart.
						int[] record=new int[]{1,2,3};
						for(int k=0;k<record.Length;k++){
							int j=record[k];
							int ax=n2+k*11;
							int n3=kit.GetCar().GetSpeck2(j,true,true);
							int r=gx+25,l=bx[7]-5-r;
							g.PushMatrix(Matrix.ScaleTemporary(0.83f,0.83f,0,0));
							apdat_.DrawNumImage(g,23,n3,r-5,ax,0,4);
							g.PopMatrix();
							apdat_.DrawCarGauge(g,r,ax,l,j,n3,0);
						}
					}
					else if(list1_[i]==-1){
						cy+=2;
						Character driver=null;
						// The driver shown is the first group's non-null GetDriver result; if none
						// is found, only the car sprites are drawn.
						for(int j=0;j<apdat_.groups_.Length;j++){
							Group group=apdat_.groups_[j];
							driver=group.GetDriver();
							if(driver!=null) break;
						}
						if(driver!=null){
							apdat_.DrawChara(g,cw-12,cy-7,0xe,2+loopCounter_/8%2,driver,0,-1);
						}
						apdat_.resGame_.DrawSeb(g,cw,cy,0x14,0);
						for(int j=0;j<apdat_.resGame_.seb[0x15].GetMaxFrame();j++){
							apdat_.resGame_.DrawSeb(g,cw,cy,0x15,j);
						}
						g.SetColor(0,0,0);
						g.DrawString(LT("新車を開発する"),140,py+25,0x22);
						int qc=0,qs=0;
						// The tally counts acquired cars over listed cars, leaving out cars
						// flagged 0x400 that are neither acquired nor within their special lottery
						// term.
						for(int j=0;j<apdat_.carData_.Length;j++){
							CarData data=apdat_.carData_[j];
							if(data==null) continue;
							if(data.Check(0x400) && !data.acquired_ && !data.CheckSpecialLotteryTerm()) continue;
							if(data.acquired_) qc++;
							qs++;
						}
						g.PushFont(8);
						g.SetColor(30,30,30);
						g.DrawString(LT("<0>/<1>台",qc+"\t"+qs),bx[7]-8,py+50-2,68);
						g.SetColor(60,100,200);
						g.DrawString(LT("獲得車種"),bx[7]-8-34,py+50-2,68);
						g.PopFont();
						if(apdat_.IsTouchGuideVisible(6)){
							apdat_.DrawTouchGuide(g,bx[9]+65,py+25,3);
						}
					}
					else{
						Car car1=apdat_.garage_[list1_[i]];
						apdat_.DrawDuraCircle(g,cw,cy,car1.durability_,car1.GetSpeck(0,true,true),1);
						apdat_.DrawCar(g,cw,cy,new PaintCar(car1,4,0,0,0).SetLoop(loopCounter_),0,-1);
						// Cars in state 5 show no nitro, KERS or fuel readout; states 4 and 6 get
						// status marks at the row's lower left.
						if(car1.state_!= 5){
							g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
							float x=px+1,y=py+50-10;
							x=apdat_.DrawNitroTank(g,x,y-0.5f,car1,1,car1.nitro_,0,5.5f);
							if(apdat_.Check(0x100000)) apdat_.DrawCarKers(g,(int)x+2,(int)y,car1,car1.kers_,0f,0,0.5f,0);
							g.PopMatrix();
							g.PushMatrix(Matrix.ScaleTemporary(0.83f,0.83f,0,0));
							apdat_.DrawNumFuel(g,car1.GetFuelCost(true),px+75,py+50-2,apdat_.itemData_[3],68);
							g.PopMatrix();
						}
						int n2=py;
						g.PushMatrix(Matrix.ScaleTemporary(0.83f,0.83f,0,0));
						apdat_.DrawSebLevel(g,px,n2+2,car1.GetRare(),0);
						apdat_.DrawLevel(g,px+32,n2+2,car1,car1.level_,4);
						g.PopMatrix();
						g.PushMatrix(Matrix.ScaleTemporary(0.8f,0.8f,0,0));
						apdat_.resCom_.DrawSeb(g,px+37,n2+2,0x22,car1.GetRank());
						g.PopMatrix();
						g.SetColor(color1);
						g.DrawString(car1.name_,px+37+16,n2+2);
						if(car1.lock_) apdat_.DrawLock(g,px,n2+2+13,0);
						if(car1.IsFameEntry()){
							g.PushMatrix(Matrix.ScaleTemporary(0.67f,0.67f,0,0));
							apdat_.DrawIcon(g,px,n2+2+13+10,apdat_.entryData_[11]);
							g.PopMatrix();
						}
						for(int j=0;j<CarData.ROADSPECKS.Length;j++){
							int specki=CarData.ROADSPECKS[j];
							int sheight=12,s2w=sheight+2;
							int sx=bx[7]-5-sheight-(CarData.ROADSPECKS.Length-1)*s2w+j*s2w;
							int speck=car1.GetSpeck(specki,true,true);
							if(speck==100) g.PushRenderMode(1,0x40,191);
							g.PushMatrix(Matrix.ScaleTemporary(sheight/14f,sheight/14f,0,0));
							apdat_.resCom_.DrawSeb(g,sx,n2+2,131,j);
							g.PopMatrix();
							if(speck==100) g.PopRenderMode();
							if(speck!=100){
								int s2x= apdat_.GetCompatiRank(speck);
								g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
								apdat_.resCom_.DrawSebAnchor(g,sx+sheight,n2+2,43,s2x,4);
								g.PopMatrix();
							}
						}
						n2+=lineH+5;
						int[] record=new int[]{1,2,3};
						for(int k=0;k<record.Length;k++){
							int j=record[k];
							int ax=n2+k*11;
							int n3=car1.GetSpeck2(j,true,true);
							int r=gx+25,l=bx[7]-5-r;
							g.PushMatrix(Matrix.ScaleTemporary(0.83f,0.83f,0,0));
							apdat_.DrawNumImage(g,23,n3,r-5,ax,0,4);
							g.PopMatrix();
							apdat_.DrawCarGauge(g,r,ax,l,j,n3,0);
						}
						if(car1.state_==4) apdat_.resGame_.DrawSebAnchor(g,px,py+50-1, 0x23,4,65);
						if(car1.state_==6) apdat_.resGame_.DrawSebAnchor(g,px,py+50-1, 0x23,5,65);
						// A touch guide is shown only on the car whose id matches the saved value
						// at save_.ints[90].
						if(apdat_.IsTouchGuideVisible(18)&&apdat_.save_.ints[90]==car1.id_){
							apdat_.DrawTouchGuide(g,bx[9]+65,py+25,3);
						}
					}
					// The last visible slot draws no separator, so gh rows use gh-1 lines.
					if(cnt2<gh-1){
						py+=51;
						g.SetColor(AppData.COLOR_RULED_LINE);
						g.DrawLine(bx[9]+2,py,bx[7]-3,py,1);
						py+=4;
					}
					cnt2++;
				}
				g.PopFont();
			}
			else{
				for(int i=scrollValue_;i<scrollValue_+gh;i++){
					if(i>=itCnt) break;
					bool f=false;
					int color1=Graphics.GetColorOfRGB(30,30,30);
					g.SetColor(30,30,30);
					if(select_==i){
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(px-1,py-2,bx[7]-10-px+2,16);
						color1=AppData.COLOR_SELECT_TEXT;
						g.SetColor(color1);
					}
					GameView.AddTouch(g,0xb,px-1,py-2,bx[7]-10-px+1,16,0x00020000|i,TouchOption.Create(0x10));
					DataPack rows=list[i];
					Parts parts=(Parts)rows.Get<Parts>();
					apdat_.DrawIcon(g,px,py-2,parts,true,true,50);
					int dx=px+20;
					
					g.DrawString(rows,dx,py+1,0);
					if(parts.lock_){
						apdat_.DrawLock(g,bx[7]-70,py+1,2);
					}
					else{
						g.SetColor(60,100,200);
						g.DrawText(parts.GetPartsType().name_,bx[7]-70-21,py+1,42,2);
					}
					if(parts.HasLevel()){
						apdat_.DrawSebLevel(g,bx[7]-32,py+0,parts.GetRare(),4);
						apdat_.DrawLevel(g,bx[7]-10,py+0,parts,parts.level_,4);
					}
					if(apdat_.CheckWorkEvolution(list[i])) 
						apdat_.DrawWorkEvolutionMark(g,bx[9]-8,py-3,rows,0);
					// Drawing a part marks its data as read, but new_ is read afterwards, so the
					// new badge still shows on this draw.
					parts.GetData().read_=true;
					f=parts.GetData().new_;
					Car car=parts.GetEquipCar();
					if(car!=null) apdat_.DrawIcon(g,bx[9]-6,py-2,car,true);
					
					if(f) apdat_.DrawNew(g,px-6,py-2,0,0.67f);
					py+=160/8;
				}
			}
			// Page 2 pins a detail panel for the selected part above the footer, shown only while
			// select_ is inside the list.
			if(page_==2){
				py=bx[8]-19-160/8;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine(bx[9]+2,py,bx[7]-3,py,1);
				py+=6;
				int vy=16;
				if(select_<list.Count){
					Parts parts=(Parts)list[select_].Get<Parts>();
					DrawPartsInfo(g,bx[9]+5,py,bx[10]-10,parts,null,false,10);
					g.SetColor(30,30,30);
					g.DrawText(parts.GetExplain(),bx[9],py+vy,bx[10],2);
				}
			}
			g.PopFont();
		}
	// end
	}
}
