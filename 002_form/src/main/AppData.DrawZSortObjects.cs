/*
 * Draws one z-ordered list of game objects, where each entry is an int array whose slot 0 picks
 * the kind of drawing and slots 5 and 6 give the position in most kinds. Each entry is filtered by
 * the typeBits mask and skipped if it is flagged in param[7] while a non-default render mode is
 * active. An entry may push a render or blend mode from param[9] and a light tint from param[11],
 * then is dispatched by type to a drawing helper, then pops what it pushed. Map chips come from
 * mapRace_ when it is set, else from mapFactory_, and sprites come from the resCom_, resGame_,
 * resRace_, resBody_ and resChip_ managers.
 */
using System;using System.Linq;using game;using main;using bririlin.unity;using bririlin.unity.ui;
using bririlin.unity.util;using bririlin.unity.graph;using bririlin.unity.math;
using bririlin.unity.graphics;
using data;using form;using game.paint;
using game.map;

namespace main
{

public partial class AppData : SaveRecorder
{
	/// <summary>
	/// 
	///  ゾーンソート
	/// </summary>
	public void DrawZSortObjects(Graphics g, int zlist, int typeBits)
	{
		// Declared outside the loop, but every case that reads it assigns it first, so no value is
		// carried between entries.
		Human human = null;
		// Only the first gameObjectSize_[zlist] rows are drawn, so the row array can be longer
		// than the live count.
		int[][] gameObjectZList = gameObjects_[zlist];
		// True whenever the active render mode is anything other than operator 0 with source ratio
		// 255.
		bool s=!(g.GetRenderModeOperator() == 0 && (g.GetRenderModeSrcRatio() == 255));
		// When save_.ints[9] is 1, case 3 draws every chip-model chip whole instead of layer by
		// layer.
		bool unoptimized=save_.ints[9] == 1;
		int mlen=gameObjectSize_[zlist];
		MeshManager meshManager=g.GetMeshManager();
		for (int m=0; m<mlen; m++)
		{
			int[] param=gameObjectZList[m];
			int type=param[0];
			// The shift count of an int is masked to 5 bits in C#, so types 32 to 45 test the same
			// bits as types 0 to 13; for example, 1<<37 equals 1<<5 = 32.
			if (!BitUtil.Check(typeBits,1<<type))
			{
				continue;
			}
			bool isCloth=BitUtil.Check(param[7],1);
			//高モードで、影オブジェクトの場合は描画しない。
			if (isCloth && s)
			{
				continue;
			}
			// Stays -1 unless param[9] is set, and after the switch it decides which mode stack
			// gets popped.
			int targetMode=-1;
			//描画モードを変更
			if (param[9] != -1)
			{
				// param[9] packs mode*1000 + ratio; for example, 1128 gives mode 1 and ratio 128,
				// so PushRenderMode(0,128,0) is used, while mode 3 pushes a white blend with alpha
				// 128.
				targetMode = param[9] / 1000;
				int targetRatio = param[9] % 1000;
				if (targetMode == 0)
				{
					g.PushRenderMode(1, targetRatio, 255 - targetRatio);
				}
				if (targetMode == 1)
				{
					g.PushRenderMode(0, targetRatio, 0);
				}
				if (targetMode == 2)
				{
					g.PushRenderMode(1, targetRatio, 255);
				}
				if (targetMode == 3)
				{
					g.PushBlendMode(1, 255, 255, 255, targetRatio);
				}
			}
			// Depth is set before anything for this entry is drawn, so every mesh the case emits
			// gets this entry's param[2] depth.
			meshManager.SetDepth(param[2],false);
			//光色送り
			bool lightRecored=false;
			MapChip mapChip=null;
			// param[11] packs three 10-bit fields; for example, (2<<20)|(1<<10)|5 gives llBack 2,
			// lLayer 1 and lindex 5, which reads mapchips_[1][2][5] and lightMap_[1][2]. The light
			// colour is shared by a whole layer row rather than by a single chip.
			if (param[11] != -1)
			{
				//光色送り
				int llBack=((param[11] >> 20) & (1023));
				int lLayer=((param[11] >> 10) & (1023));
				int lindex=(param[11] & (1023));
				UnityEngine.Color lightColor;
				// mapChip keeps the chip found here for the switch, where cases 3, 7 and 19 read
				// it.
				if (mapRace_ != null)
				{

					try
{
					mapChip = mapRace_.mapchips_[lLayer][llBack][lindex];
					lightColor = mapRace_.lightMap_[lLayer][llBack];
}
catch
{
 throw  ;
}
				}
				else
				{
					mapChip = mapFactory_.mapchips_[lLayer][llBack][lindex];
					lightColor = mapFactory_.lightMap_[lLayer][llBack];
				}
				// Map chips (type 3) are looked up for their flags but not tinted. Other types get
				// blend mode 2 with the 0–1 colour channels scaled to 0–255, so 0.5 becomes 127
				// after truncation.
				if (type != 3)
				{
					g.PushBlendMode(2, (int)(lightColor.r * 255),
							(int)(lightColor.g * 255), (int)(lightColor.b * 255), 255);
					//チップ以外モード戻し
					lightRecored = true;
				}
			}
			// In most cases param[1] indexes allHumans_ or another table, param[3] is a sprite or
			// value, and param[4] is a frame or animation counter.
			switch (type)
			{
				// Cases 0 and 37 make the same call and differ only in the last argument, 1 versus
				// 0.67f.
				case 0:
				{
					DrawFukidashi(g,param[5],param[6],param[4],param[8],1);
					break;
				}
				case 37:
				{
					DrawFukidashi(g,param[5],param[6],param[4],param[8],0.67f);
					break;
				}
				// Cases 11, 13 and 21 share one timeline on param[4]. Below 20 only seb 53 is
				// drawn, from 20 to 24 nothing is drawn, and from 25 a second eased lift is added
				// and the balloon appears.
				case 11:
				{
					human = (Human)allHumans_.ElementAt(param[1]);
					int exy=param[6] - 25 + Graph.Easing(3,0,4,param[4],0);
					if (param[4] < 20)
					{
						resCom_.DrawSeb(g,param[5],exy - 2,53);
					}
					else if (param[4] >= 25)
					{
						exy += Graph.Easing(3,0,4,param[4] - 25,0);
						DrawFukidashiWindow(g,param[5],exy,30);
						resCom_.DrawSeb(g,param[5] - 17,exy - 16,45);
						int exx=param[5] + 5;
						// A count of two or more digits shifts the number 4 pixels left.
						if (human.fukidashiArg_ >= 10)
						{
							exx -= 4;
						}
						//数字
						DrawNumImage(g,44,human.fukidashiArg_,exx,exy - 15 + 1,2,0);
						resCom_.DrawSeb(g,param[5] + 5,exy - 22,52);
					}
					break;
				}
				case 13:
				{
					human = (Human)allHumans_.ElementAt(param[1]);
					int iy=param[6] - 25 + Graph.Easing(3,0,4,param[4],0);
					if (param[4] < 20)
					{
						resCom_.DrawSeb(g,param[5],iy - 2,53);
					}
					else if (param[4] >= 25)
					{
						iy += Graph.Easing(3,0,4,param[4] - 25,0);
						//出現
						string itemText=string.Empty;
						// Balloon ids 36 to 38 map to SPECKNAMES2 entries 1 to 3, and any other id
						// leaves the text empty.
						if (human.GetFukidashi() == 36)
						{
							itemText = CarData.SPECKNAMES2[1];
						}
						else if (human.GetFukidashi() == 37)
						{
							itemText = CarData.SPECKNAMES2[2];
						}
						else if (human.GetFukidashi() == 38)
						{
							itemText = CarData.SPECKNAMES2[3];
						}
						// Reserves one glyph width of seb 24 per digit, plus one glyph for the ';'
						// prefix, plus 1 pixel; with an 8-pixel glyph and a count of 12 this gives
						// 8*3+1 = 25.
						int iyItemTextWidth=resCom_.seb[24].GetBoundingRect()[2] * (Util.GetNumFigures(human.fukidashiArg_) + 1) + 1;
						Balloon itemWindow=new Balloon(itemText,-15972869);
						int iyItemCount=human.fukidashiArg_;
						// The count is copied into a local that the delegate captures, and the
						// delegate draws it at right.left + 1 inside the space reserved on the
						// right.
						itemWindow.SetSpace(0,iyItemTextWidth,0,0,delegate(Graphics g2,float y,RectangleF left,RectangleF right)
						{
							DrawNumImage(g2,24,";",iyItemCount,string.Empty,right.left + 1,y - 0.5f,0f,0);
						});
						//吹出し
						itemWindow.Draw(g,param[5],iy);
					}
					break;
				}
				case 21:
				{
					human = (Human)allHumans_.ElementAt(param[1]);
					int rexy=param[6] - 25 + Graph.Easing(3,0,4,param[4],0);
					if (param[4] < 20)
					{
						resCom_.DrawSeb(g,param[5],rexy - 2,53);
					}
					else if (param[4] >= 25)
					{
						rexy += Graph.Easing(3,0,4,param[4] - 25,0);
						//経験値
						int rexyOfItemCount=human.fukidashiArg_;
						int rexyOfItemTextWidth=resCom_.seb[24].GetBoundingRect()[2] * (Util.GetNumFigures(rexyOfItemCount) + 1) + 1;
						Balloon rexyOfItemWindow=new Balloon(Language.LT("経験",string.Empty),-15972869);
						rexyOfItemWindow.SetSpace(0,rexyOfItemTextWidth,0,0,delegate(Graphics g2,float y,RectangleF left,RectangleF right)
						{
							DrawNumImage(g2,24,";",rexyOfItemCount,string.Empty,right.left + 1,y - 0.5f,0f,0);
						});
						//吹出し
						rexyOfItemWindow.Draw(g,param[5],rexy);
					}
					break;
				}
				// Humans of type 1 draw as a car, types 0, 2 and 4 draw as a character using
				// param[3] and param[4], and any other type draws nothing.
				case 1:
				{
					human = (Human)allHumans_.ElementAt(param[1]);
					if (human.type_ == 1)
					{
						DrawCar(g,param[5],param[6],human,-1,0);
					}
					else if (human.type_ == 0 || human.type_ == 2
						|| human.type_ == 4)
					{
						data.Character humanCharacterData=characters_[human.characterIndex_];
						int drawFlag=human.flag_;
						DrawChara(g,param[5],param[6],param[3],param[4],humanCharacterData,drawFlag,human.headDir_);
					}
					break;
				}
				case 31:
				{
					resBody_.DrawSeb(g,param[5],param[6],param[3],param[4]);
					break;
				}
				case 2:
				{
					human = (Human)allHumans_.ElementAt(param[1]);
					DrawCar(g,param[5],param[6],human,-1,0);
					break;
				}
				case 3:
				{
					// param[3] packs sheet*1000 + sprite. Sprites 0 to 2 on sheet 1 also pick the
					// sub-resource: 1002 gives resChip_[1][2] with seb[2], 1005 gives
					// resChip_[1][0] with seb[5], and 2007 gives resChip_[2][0] with seb[7].
					int csm=param[3]/1000;
					int csd=0;
					if (csm == 1 && param[3] % 1000 < 3)
					{
						csd = param[3]  % 1000;
					}
					ResourceManager resource=resChip_[csm][csd];
					Seb mapChipSeb=resource.seb[param[3] % 1000];
					bool lvup=false;
					// lvup needs FLAG_RACELVUP plus a second bit that depends on the map: 256 on
					// the race map and 16 on the factory map. A chip with no light data (mapChip
					// null) is never recorded.
					if (mapChip != null && mapChip.Check(FLAG_RACELVUP))
					{
						if (mapRace_ != null)
						{
							lvup = mapChip.Check(256);
						}
						else
						{
							lvup = mapChip.Check(16);
						}
					}
					if (lvup)
					{
						// Begin and end recording share the same lvup test, so they are always
						// paired, and only this chip's draws end up merged into mapChip.mesh_.
						g.BeginMeshRecord();
					}
					if (param[1] == -1)
					{
						if (param[8] == -1)
						{
							DrawMapChip(g,param[5],param[6],mapChip,mapChipSeb,resource.img,param[4],-1);
						}
						else
						{
							// Here index[0] is the layer count and index[1] the first layer; for
							// example, {3,4} draws layers 4, 5 and 6. Cases 4, 5, 6 and 44 read
							// the two elements the other way round.
							short[] index=BitUtil.Split(param[8]);
							for (int i=0; i<index[0]; i++)
							{
								DrawMapChip(g,param[5],param[6],mapChip,mapChipSeb,resource.img,param[4],index[1]+i);
							}
						}
					}
					else
					{
						// The chip model is param[1]/10000. Unless unoptimized is set or the model
						// lists no solid layers, the chip is drawn once per listed solid layer, in
						// list order.
						int chipCode=param[1]/10000;
						ChipModel csc=chipModels_[chipCode];
						if (param[8] == -1)
						{
							if (unoptimized)
							{
								DrawMapChip(g,param[5],param[6],mapChip,mapChipSeb,resource.img,param[4],-1);
							}
							else if (csc.solidLayers_.Length == 0)
							{
								DrawMapChip(g,param[5],param[6],mapChip,mapChipSeb,resource.img,param[4],-1);
							}
							else
							{
								for (int i=0; i<csc.solidLayers_.Length; i++)
								{
									DrawMapChip(g,param[5],param[6],mapChip,mapChipSeb,resource.img,param[4],csc.solidLayers_[i]);
								}
							}
						}
						else
						{
							short[] index=BitUtil.Split(param[8]);
							for (int i=0; i<index[0]; i++)
							{
								DrawMapChip(g,param[5],param[6],mapChip,mapChipSeb,resource.img,param[4],index[1]+i);
							}
						}
					}
					if (lvup)
					{
						//新しいメッシュを作る
						mapChip.mesh_ = MeshRecord.Combine(mapChip.mesh_, g.EndMeshRecord());
					}
					break;
				}
				case 7:
				{
					// Picks the resource the same way as case 3, but with no chip model and no
					// mesh recording.
					int cmsm=param[3]/1000;
					int cmsd=0;
					if (cmsm == 1 && param[3] % 1000 < 3)
					{
						cmsd = param[3]  % 1000;
					}
					ResourceManager cmresource=resChip_[cmsm][cmsd];
					Seb cmMapChipSeb=cmresource.seb[param[3] % 1000];
					if (param[8] == -1)
					{
						DrawMapChip(g,param[5],param[6],mapChip,cmMapChipSeb,cmresource.img,param[4],-1);
					}
					else
					{
						short[] index=BitUtil.Split(param[8]);
						for (int i=0; i<index[0]; i++)
						{
							DrawMapChip(g,param[5],param[6],mapChip,cmMapChipSeb,cmresource.img,param[4],index[1]+i);
						}
					}
					break;
				}
				case 4:
				{
					// Nothing is drawn when no race resources are loaded.
					if (resRace_ != null)
					{
						if (param[8] == -1)
						{
							resRace_.seb[param[3]].DrawFrame(g,param[5],param[6],resRace_.img,param[4],
									param[8]);
						}
						else
						{
							short[] index=BitUtil.Split(param[8]);
							// index[0] is the first frame argument and index[1] the count, so
							// {2,3} draws with 2, 3 and 4.
							for (int i=0; i<index[1]; i++)
							{
								resRace_.seb[param[3]].DrawFrame(g,param[5],param[6],resRace_.img,
										param[4],index[0] + i);
							}
						}
					}
					break;
				}
				case 5:
				{
					if (param[8] == -1)
					{
						resGame_.seb[param[3]].DrawFrame(g,param[5],param[6],resGame_.img,param[4],
								param[8]);
					}
					else
					{
						short[] index=BitUtil.Split(param[8]);
						for (int i=0; i<index[1]; i++)
						{
							resGame_.seb[param[3]].DrawFrame(g,param[5],param[6],resGame_.img,param[4],
									index[0] + i);
						}
					}
					break;
				}
				case 6:
				{
					if (param[8] == -1)
					{
						resCom_.seb[param[3]].DrawFrame(g,param[5],param[6],resCom_.img,param[4],
								param[8]);
					}
					else
					{
						short[] index=BitUtil.Split(param[8]);
						for (int i=0; i<index[1]; i++)
						{
							resCom_.seb[param[3]].DrawFrame(g,param[5],param[6],resCom_.img,param[4],
									index[0] + i);
						}
					}
					break;
				}
				// Cases 8 and 9 draw nothing, yet they still pass through the mode and light push
				// and pop around the switch.
				case 8:
				{
					break;
				}
				case 9:
				{
					break;
				}
				case 10:
				{
					// Draws fixed sprite 120 frame 0 first, then layers sprite param[3] over it at
					// the same position.
					resGame_.DrawSeb(g,param[5],param[6],120, 0);
					DrawSeb(g,param[5],param[6],resGame_.seb[param[3]],resGame_.img,param[4],param[1],1000);
					break;
				}
				case 14:
				{
					//持ち主が表示処理をうけもつ
					DrawOwner(g,param[5],param[6],param[3],param[4],owner_);
					break;
				}
				case 15:
				{
					// param[1] splits into a chip pair read as mapchips_[index[1]][index[0]][0],
					// always from mapFactory_, and the chip is cast to MapChipF. Cases 17 and 39
					// use the same lookup.
					short[] index=BitUtil.Split(param[1]);
					DrawTankGauge(g, param[5], param[6], ((MapChipF)mapFactory_.mapchips_[index[1]][index[0]][0]).GetBuilding());
					break;
				}
				case 16:
				{
					// The base sprite is always drawn, but the timer or prompt appears only when
					// the store total exceeds its maximum.
					resGame_.DrawSeb(g,param[5],param[6],68, param[4]);
					//時間表示
					if (store_.GetTotal() > store_.GetMax())
					{
						int stoTop=param[6] - 20;
						GameObject selected=frmGame_.GetSelectObject();
						// When the selected object has type 4, the sprite is drawn a second time
						// under render mode 1 and a white blend, and a prompt balloon is shown
						// instead of the timer.
						if (selected != null && selected.type_ == 4)
						{
							g.PushRenderMode(1, 128, 128);
							g.PushBlendMode(1, 255, 255, 255, 255);
							resGame_.DrawSeb(g, param[5], param[6], 68, param[4]);
							g.PopBlendMode();
							g.PopRenderMode();
							// Moves the prompt up 0 or 1 pixel, switching every 4 loop counts.
							stoTop -= form.FormManager.GetInstance().loopCounter_ / 4 % 2;
							g.PushFont(6);
							string opentext=Language.LT("中を見る",string.Empty);
							int stoWindow=g.StringWidth(opentext);
							DrawFukidashiWindow(g,param[5],stoTop,stoWindow - 5);
							g.SetColor(172,172,172);
							g.DrawString(opentext,param[5],stoTop - 12 + 1,2);
							g.SetColor(12,69,144);
							g.DrawString(opentext,param[5],stoTop - 12,2);
							g.PopFont();
						}
						else
						{
							// Each text line is drawn twice: first in black 0.5 pixel lower as a
							// shadow, then in colour on top.
							string stoCollect=GetTimeTextUnit(store_.GetCollectTime(),true,2,true,' ');
							g.PushFont(6);
							int stoWindow=g.StringWidth(stoCollect);
							DrawFukidashiWindow(g,param[5],stoTop,stoWindow - 5);
							g.SetColor(0,0,0);
							g.DrawString(stoCollect,param[5],stoTop - 10 + 0.5f,2);
							g.SetColor(255,60,60);
							g.DrawString(stoCollect,param[5],stoTop - 10,2);
							g.PopFont();
							string lcollectTitle=Language.LT("破棄まで",string.Empty);
							g.PushFont(4);
							g.SetColor(0,0,0);
							g.DrawString(lcollectTitle,param[5],(float)(stoTop - 10 - 5.5f),2);
							g.PopFont();
						}
					}
					break;
				}
				case 17:
				{
					short[] index=BitUtil.Split(param[1]);
					Building rmb=((MapChipF)mapFactory_.mapchips_[index[1]][index[0]][0]).GetBuilding();
					// Construction takes precedence over upgrade. When there is no building, or it
					// is doing neither, rmTotal stays 0 and no bar is drawn.
					long rmPassed=0;long rmTotal=0;
					if (rmb != null)
					{
						if (rmb.isConstruct_)
						{
							rmPassed = rmb.progressConstructTime_;
							rmTotal = rmb.model_.GetBuildTime();
						}
						else if (rmb.isUpgrade_)
						{
							rmPassed = rmb.progressUpgradeTime_;
							rmTotal = rmb.GetUpgradeTime(-1);
						}
					}
					if (rmTotal != 0)
					{
						DrawBuildTime(g,param[5],param[6],rmPassed,rmTotal,1,38);
					}
					break;
				}
				case 18:
				{
					//常時。
					human = (Human)allHumans_.ElementAt(param[1]);
					DrawDuraCircle(g,param[5],param[6],param[4],param[3],1);
					break;
				}
				case 19:
				{
					//施設情報表示

					Building dBuildingLab=((MapChipF)mapChip).GetBuilding();
					int dlsx=param[5] + 30 + 5;
					//施設情報表示
					int dlsy=param[6] - 30;
					DrawBuildTime(g,dlsx,dlsy,dBuildingLab.laboTask_.passageTime_,dBuildingLab.laboTask_.totalTime_,0,38);
					int dli=dlsx - 35;
					int dlj=dlsy - 7;
					int dlw=14;
					int dlh=14;
					// The 14x14 clip is pushed before either icon branch and popped after both, so
					// neither the character nor the tech icon spills outside it.
					g.PushImageClip(dli,dlj,dlw,dlh);
					if (dBuildingLab.laboTask_.type_ == 1 && dBuildingLab.laboTask_.workTask_.Size() > 0)
					{
						int[] dlmixTask=(int[])(dBuildingLab.laboTask_.workTask_.ElementAt(0));
						data.Character dlcharacterData=characters_[dlmixTask[8]];
						DrawChara(g,dli + dlw / 2,dlj + dlh,0,2,dlcharacterData,0,-1);
					}
					else if (dBuildingLab.laboTask_.type_ == 0)
					{
						TechnologyData dlcharacterData=dBuildingLab.laboTask_.target_.Get<data.TechnologyData>();
						// The sprite array gives the image index in [1], the origin in [2],[3] and
						// the size in [4],[5]. The icon is trimmed 1 pixel top and bottom and made
						// square, centred horizontally; for example, x 100, w 20, h 20 gives a
						// height of 18, a width of 18 and dlix 101.
						int[] dltechIcon=resCom_.seb[8].GetSprite(dlcharacterData.icon_,0);
						int dliy=dltechIcon[3] + 1;
						int dlih=dltechIcon[5] - 2;
						int dliw=dlih;
						int dlix=dltechIcon[2] + (dltechIcon[4] - dliw) / 2;
						g.DrawScaledImage(resCom_.img[dltechIcon[1]],dli,dlj,dlw,dlh,dlix,dliy,dliw,dlih);
					}
					g.PopImageClip();
					break;
				}
				case 20:
				{
					resGame_.DrawSeb(g,param[5],param[6],92, param[4]);
					//持ち主が表示処理をうけもつ
					GameObject selected=frmGame_.GetSelectObject();
					// Same highlight as in case 16, applied when the selected object has type 8.
					if (selected != null && selected.type_ == 8)
					{
						g.PushRenderMode(1, 128, 128);
						g.PushBlendMode(1, 255, 255, 255, 255);
						resGame_.DrawSeb(g, param[5], param[6], 92, param[4]);
						g.PopBlendMode();
						g.PopRenderMode();
					}
					break;
				}
				case 23:
				{
					short[] index=BitUtil.Split(param[3]);
					human = (Human)allHumans_.ElementAt(param[1]);
					float per=1;
					// While the switch is on, ignition frames 0 or 1 give 1.8, frame 2 gives 2.0,
					// frame 3 gives 1.4, and later frames keep 1. Otherwise nitroPower_ is read as
					// a percentage, so 150 gives 1.5.
					if (human.nitroSwitch_)
					{
						if (human.nitroIgnitionFrame_ <= 1)
						{
							per = 1.8f;
						}
						else if (human.nitroIgnitionFrame_ == 2)
						{
							per = 2.0f;
						}
						else if (human.nitroIgnitionFrame_ == 3)
						{
							per = 1.4f;
						}
					}
					else
					{
						per = human.nitroPower_ / 100f;
					}
					DrawNitroBoost(g,param[5],param[6],param[4],index[0],index[1],per);
					break;
				}
				case 24:
				{
					// The matrix push and pop bracket only this one sprite, so the rotation does
					// not leak into later entries.
					g.PushMatrix(Matrix.RotateTemporary(param[3] + 180, 0, 0));
					resRace_.DrawSeb(g,param[5],param[6],39, param[4]);
					g.PopMatrix();
					break;
				}
				case 25:
				{
					RaceForm.AubPoint aub=frmRace_.aubPoints_[param[1]];
					int cSafe=0;
					// Only the Bririlin collaboration draws the 13x1 shadow bar and lifts the icon
					// by 4 pixels.
					if (GetCollabo() == Collabos.Bririlin)
					{
						cSafe = 4;
					}
					if (cSafe > 0)
					{
						g.SetColor(0,0,0,Graph.Easing(128,0,80,param[3],0));
						g.FillRect(param[5] - 6,param[6] - 1,13,1);
					}
					int cIconModeSrc=0;
					int cIconModeBright=255;
					float cIconModeDialy=1;
					// State 2 eases the scale and, for Bririlin, a white blend alpha. State 0
					// eases the brightness. A mode is pushed only when its value differs from the
					// default.
					if (aub.state_ == 2)
					{
						if (GetCollabo() == Collabos.Bririlin)
						{
							cIconModeSrc = Graph.Easing(255,0,3,aub.frame_,-80);
						}
						cIconModeDialy = Graph.Easing(cIconModeDialy,0,4,(aub.frame_ - 10),0);
					}
					if (aub.state_ == 0)
					{
						cIconModeBright = Graph.Easing(255,0,5,aub.frame_ - 10,0);
					}
					if (cIconModeSrc != 0)
					{
						g.PushBlendMode(1,255,255,255,cIconModeSrc);
					}
					if (cIconModeBright != 255)
					{
						g.PushRenderMode(1,cIconModeBright,
								255 - cIconModeBright);
					}
					g.PushMatrix(Matrix.ScaleTemporary(cIconModeDialy,cIconModeDialy,0,0));
					// State 2 animates at full speed (frame_ modulo the frame count), and other
					// states at half speed (frame_/2).
					if (aub.state_ == 2)
					{
						int cIconWin=-1;
						if (GetCollabo() == Collabos.Bririlin)
						{
							cIconWin = 190;
						}
						if (GetCollabo() == Collabos.Gumball)
						{
							cIconWin = RESCOM_G_MEDAL_GET;
						}
						resCom_.DrawSebAnchor(g,param[5],param[6] - param[3] - cSafe,cIconWin,
								(aub.frame_) % resCom_.seb[cIconWin].GetMaxFrame(),66);
					}
					else
					{
						int cIconDraw=-1;
						if (GetCollabo() == Collabos.Bririlin)
						{
							cIconDraw = 189;
						}
						if (GetCollabo() == Collabos.Gumball)
						{
							cIconDraw = RESCOM_G_MEDAL;
						}
						resCom_.DrawSebAnchor(g,param[5],param[6] - param[3] - cSafe,cIconDraw,
								(aub.frame_ / 2) % resCom_.seb[cIconDraw].GetMaxFrame(),66);
					}
					// The pops run in reverse order of the pushes and test the same conditions, so
					// the stacks stay balanced.
					g.PopMatrix();
					if (cIconModeBright != 255)
					{
						g.PopRenderMode();
					}
					if (cIconModeSrc != 0)
					{
						g.PopBlendMode();
					}
					break;
				}
				case 26:
				{
					resRace_.DrawSeb(g,param[5],param[6],7, param[3]);
					resRace_.DrawSeb(g,param[5],param[6],8, param[4]);
					break;
				}
				case 27:
				{
					//タイム
					string packTime=GetTimeTextUnit(param[3] * 1000L,true,3,true,' ');
					g.PushFont(6);
					g.SetColor(0,0,0);
					g.DrawText(packTime,param[5] + 0.5f - 22,param[6] + 0.5f,44,2);
					g.SetColor(255,255,255);
					g.DrawText(packTime,param[5] - 22,param[6],44,2);
					g.PopFont();
					break;
				}
				case 28:
				{
					// param[3] ranges choose the icon. Below 10000 it is an item, with 5123 giving
					// itemData_[512]. From 10000 to 19999 it is a fixed sprite. From 20000 to
					// 29999 it is a group, with 20003 giving groups_[3]. From 30000 up nothing is
					// drawn.
					if (param[3] < 10000)
					{
						ItemData item=itemData_[(param[3] % 10000) / 10];
						DrawIcon(g,param[5],param[6],item,false,false);
					}
					else if (param[3] < 20000)
					{
						//儲け取りおわった車
						resCom_.DrawSeb(g,param[5] + 1,param[6] + 1,8, 20);
					}
					else if (param[3] < 30000)
					{
						//グループビークルアイコン
						Group gp=groups_[param[3] % 10000];
						DataPack mec=gp.mecData_;
						if (mec.type_ == 1)
						{
							PartsTypeData partsType=mec.Get<game.Parts>().GetPartsType();
							resCom_.DrawSeb(g,param[5],param[6] + partsType.offset_ + 2,8, mec.Get<game.Parts>().GetData().GetTypeIcon());
						}
						if (mec.type_ == 9)
						{
							resCom_.DrawSeb(g,param[5] + 1,param[6] + 3,8, 64);
						}
					}
					break;
				}
				case 29:
				{
					DrawTouchGuide(g,param[5],param[6],param[4]);
					break;
				}
				case 30:
				{
					resGame_.DrawSeb(g,param[5],param[6],29, param[4]);
					//時間あれば時間表示
					long rest=-1;
					// save_.ints[23] selects the entry, and -1 leaves rest at -1, so no label is
					// drawn.
					if (save_.ints[23] != -1)
					{
						EntryData entry=entryData_[save_.ints[23]];
						int cnt=entry.nextCircuit_;
						// Counts one more circuit when save_.ints[17] is set and the entry's id
						// matches save_.ints[24], which can push cnt past the last circuit.
						if (save_.ints[17] != -1 && entry.id_ == save_.ints[24])
						{
							cnt++;
						}
						//最終ではない
						if (cnt < entry.circuits_.Length)
						{
							// Remaining time is slot 4 of the next circuit minus the time since
							// the last race, floored at 0; for example, 60000 - 45000 gives 15000,
							// and an overdue time gives 0.
							rest = ClampMin(entry.circuits_[entry.nextCircuit_][4] - (GetTimeMillis() - entry.lastRaceTime_),0);
						}
					}
					if (rest >= 0)
					{
						int figurex=param[5] - 24;
						int figurey=param[6] - 53 + param[4];
						int figurew=42;
						int figureb=24;
						g.PushFont(8);
						string figuret=Language.LT("レースまで",string.Empty);
						if (save_.ints[23] != -1)
						{
							EntryData entry=entryData_[save_.ints[23]];
							// The label changes when the next circuit is the last one in the
							// entry.
							if (entry.nextCircuit_ == entry.circuits_.Length - 1)
							{
								figuret = LT("最終戦まで");
							}
						}
						g.SetColor(252,72,10);
						Util.DrawTextShadow(g,figuret,figurex,figurey + 3,figurew,Graphics.GetColorOfRGB(245,222,214),2);
						Util.DrawTextShadow(g,GetTimeTextUnit(rest,true,1,false,' '),figurex,figurey + 13,34,Graphics.GetColorOfRGB(245,222,214),4);
						g.PopFont();
					}
					break;
				}
				case 32:
				{
					human = (Human)allHumans_.ElementAt(param[1]);
					// The lift is the same Easing value applied twice, so the balloon rises at
					// twice the rate used in cases 11, 13 and 21.
					int afy=param[6] - 25 + Graph.Easing(3,0,4,param[4],0);//フキダシ上昇
					afy += Graph.Easing(3,0,4,param[4],0);	//フキダシ上昇
					string afm=skillData_[human.fukidashiArg_].name_;
					Balloon afBalloon=new Balloon(afm,-15972869);
					afBalloon.Draw(g,param[5],afy);
					break;
				}
				case 33:
				{
					human = (Human)allHumans_.ElementAt(param[1]);
					int aify=param[6] - 25 + Graph.Easing(3,0,4,param[4],0);//フキダシ上昇
					aify += Graph.Easing(3,0,4,param[4],0);	//フキダシ上昇
					string aifm=itemData_[human.fukidashiArg_].name_;
					int itemId=(human.fukidashiArg_);
					Balloon aifBalloon=new Balloon(aifm,-15972869);
					aifBalloon.SetSpace(15,20,0,0,delegate(Graphics g2,float y,RectangleF left,RectangleF right)
					{
						//数量描画
						DrawNumImage(g2,24,";",itemId,string.Empty,right.left + 1,y - 0.5f,0f,0);
					});
					aifBalloon.Draw(g,param[5],aify);
					break;
				}
				case 34:
				{
					human = (Human)allHumans_.ElementAt(param[1]);
					data.Character healthChara=human.GetCharacter();
					// Draws the gauge at 0.5 scale from the character's current and maximum
					// energy.
					DrawEnergyGauge(g,param[5],param[6],healthChara.energy_,healthChara.GetEnergyMax(),0.5f);
					break;
				}
				case 35:
				{
					human = (Human)allHumans_.ElementAt(param[1]);
					int rex=param[6] + Graph.Easing(3,0,4,param[4],0);
					rex += Graph.Easing(3,0,4,param[4] - 25,0);
					int rup=(human.acquireExp_);
					// The reserved width is sprite 79's width plus one seb 24 glyph per digit,
					// plus one more glyph and 1 pixel.
					int rfy=resCom_.seb[79].GetBoundingRect()[2] + resCom_.seb[24].GetBoundingRect()[2] * (Util.GetNumFigures(rup) + 1) + 1;
					int rjump=0;	//上下
					// acquireExpFrame_ values 1 to 4 give a bounce of 1, 2, 2, 1, and any other
					// value gives 0.
					if (human.acquireExpFrame_ == 1)
					{
						rjump = 1;
					}
					if (human.acquireExpFrame_ == 2)
					{
						rjump = 2;
					}
					if (human.acquireExpFrame_ == 3)
					{
						rjump = 2;
					}
					if (human.acquireExpFrame_ == 4)
					{
						rjump = 1;
					}
					Balloon racexWindow=new Balloon(string.Empty,-15972869);
					// With Seb set to null, the balloon's content is drawn entirely by the static
					// AppData.draw callback.
					racexWindow.Seb = null;
					//経験値Upのマークと値を直接描く
					racexWindow.SetSpace(rfy,0,0,0,delegate(Graphics g2,float y,RectangleF left,RectangleF right)
					{
						AppData.draw(g2,y,left,right,rup,rjump);
					});
					racexWindow.Draw(g,param[5],rex);
					break;
				}
				case 36:
				{
					human = (Human)allHumans_.ElementAt(param[1]);
					int attention=human.attention_;
					Balloon attBalloon=new Balloon(string.Empty,-15972869);
					attBalloon.Seb = null;
					attBalloon.SetSpace(47,0,0,0,delegate(Graphics g2,float y,RectangleF left,RectangleF right)
					{
						//数字
						//中央詰め
						string text=(attention.ToString());
						// Attention is padded to two digits, so 7 becomes "07". A value of 99 or
						// more is drawn under a red blend whose alpha depends on right.left.
						text = Util.GetZeroFilledString(text,2);
						int gray=12;
						Graph.Easing(gray * 2,gray,50,right.left + 1.5f * gray - (int)(right.left + 1.5f * gray),10);
						int subh=2;
						int figW=11;
						int w=gray * 2 + figW * 2;
						int sublineY=(int)(y - 9 - subh);
						g2.PushFont(6);
						g2.DrawTextLine(Language.LT("警戒心",string.Empty),right.left,sublineY,gray * 2 + figW * 2,subh,subh,2);
						//att文字数字の数値を整える
						if (attention >= 99)
						{
							int alpha=Graph.Easing(255,0,50,(int)(right.left / gray),0);
							g2.PushBlendMode(1,255,0,0,alpha);
							DrawNumImage(g2,24,attention,right.left + gray / 2,y + 30,- 2,4);
							g2.PopBlendMode();
						}
						else
						{
							DrawNumImage(g2,24,attention,right.left + gray / 2,y + 30,- 2,4);
						}
					});
					attBalloon.Draw(g,param[5],param[6]);
					break;
				}
				case 38:
				{
					int yncoCost=0;
					// Costs of 5 or more lift the icon 2 pixels and add anchored sprite 148.
					if (param[3] >= 5)
					{
						yncoCost = - 2;
					}
					float yncoCostX=param[5] - 13;
					float yncoCostY=param[6] - 25 + yncoCost;
					// A cost of 0 draws a red balloon with sprite 144 at 0.8 scale instead of the
					// cost icon and number.
					if (param[3] == 0)
					{
						Balloon yncoCostBalloon=new Balloon(Language.LT("不足",string.Empty),Graphics.GetColorOfRGB(255,0,0));
						yncoCostBalloon.SetSpace(16,0,0,0,delegate(Graphics gra,float fy,RectangleF left,RectangleF right)
						{
							gra.PushMatrix(Matrix.ScaleTemporary(0.8f,0.8f,0,0));
							resGame_.DrawSeb(gra,left.left - 3,fy - 5,144);
							gra.PopMatrix();
						});
						yncoCostBalloon.Draw(g,param[5],param[6]);
					}
					else
					{
						resGame_.DrawSeb(g,param[5],param[6],143,0);
						DrawIcon(g,yncoCostX,yncoCostY,itemData_[510],false,false);
						DrawNumImage(g,24,param[3],yncoCostX + 15,yncoCostY + 5,0,0);
						if (param[3] >= 5)
						{
							resCom_.DrawSebAnchor(g,param[5],param[6] - 12,148, 2);
						}
					}
					break;
				}
				case 39:
				{
					short[] building=BitUtil.Split(param[3]);
					int buildingX=param[5];
					int buildingY=param[6];
					Building b=((MapChipF)mapFactory_.mapchips_[building[1]][building[0]][0]).GetBuilding();
					if (b != null)
					{
						int buildingType=param[4];
						int buildingDir=param[8];
						// Local coordinates start only when a building exists, so begin and end
						// stay paired inside this branch.
						g.BeginLocalCoordination(ref buildingX,ref buildingY);
						int bDialogPos=GetFukidashiY(buildingY,buildingType,buildingDir);
						//文字数
						int fymsub=(b.drawFukidashiArg_);
						//右吹き出し
						int fyx1=9 + Util.GetNumFigures(System.Math.Abs(fymsub)) * 8 + 10;
						Balloon balloon=new Balloon(b.model_.effOmit_,-15972869);
						balloon.SetSpace(0,fyx1,0,0,delegate(Graphics bg,float by,RectangleF bleft,RectangleF bright)
						{
							int id=fymsub >= 0?24:25;
							resCom_.DrawSebAnchor(bg,bright.right,bright.top - 1,id,13,4);
							DrawNumImage(bg,id,";",System.Math.Abs(fymsub),string.Empty,bright.right - 10,bright.top - 1,0,4);
						});
						//右吹き出し
						balloon.Draw(g,buildingX,bDialogPos);
						g.EndLocalCoordination();
					}
					break;
				}
				case 40:
				{
					int rcbX=param[5];
					int rcbY=param[6];
					// Nothing is drawn when the chip model has no winning record.
					CarRecord record=chipModels_[param[3]].GetWinningRecord();
					if (record != null)
					{
						DrawCar(g,rcbX,rcbY,new PaintCar(record.GetData(),param[4],record.color_,record.grade_,false,0,0,0,0),new PaintChara(characters_[10],5,- 1,0,- 1),1,- 1);
					}
					break;
				}
				case 41:
				{
					// A car id that is missing from the garage skips drawing.
					Car one=SearchGarage(param[1]);
					if (one == null)
					{
						break;
					}
					int seatX=param[5];
					int seatY=param[6];
					DrawCar(g,seatX,seatY,new PaintCar(one,param[3],0,0,0),0,- 1);
					break;
				}
				case 42:
				{
					int gardrobeX=param[5];
					int gardrobeY=param[6];
					// The angle comes from the ROTATE8VECTOR direction in param[3], with y
					// negated, minus 180 and then rotated a further 90.
					int gardrobeAngle=(int)BririlinMath.VecToAngle(ROTATE8VECTOR[param[3]][0],-ROTATE8VECTOR[param[3]][1]) - 180;
					g.PushMatrix(Matrix.RotateTemporary(90 + gardrobeAngle, 0, 0));
					// Case 42 alternates frames 0 and 1 with param[4]. Case 43 always shows frame
					// 2.
					resRace_.DrawSeb(g,gardrobeX,gardrobeY,81, param[4] % 2);
					g.PopMatrix();
					break;
				}
				case 43:
				{
					int gardrobeX=param[5];
					int gardrobeY=param[6];
					int gardrobeAngle=(int)BririlinMath.VecToAngle(ROTATE8VECTOR[param[3]][0],-ROTATE8VECTOR[param[3]][1]) - 180;
					g.PushMatrix(Matrix.RotateTemporary(90 + gardrobeAngle, 0, 0));
					resRace_.DrawSeb(g,gardrobeX,gardrobeY,81, 2);
					g.PopMatrix();
					break;
				}
				case 44:
				{
					if (param[8] == -1)
					{
						resGame_.seb[param[3]].DrawFrame(g,param[5],param[6],resGame_.img,param[4],
								param[8]);
					}
					else
					{
						short[] index=BitUtil.Split(param[8]);
						for (int i=0; i<index[1]; i++)
						{
							resGame_.seb[param[3]].DrawFrame(g,param[5],param[6],resGame_.img,param[4],
									index[0] + i);
						}
					}
					break;
				}
				case 45:
				{
					// param[1] indexes characters_ directly here, not allHumans_.
					data.Character resident=characters_[param[1]];
					DrawResident(g, param[5], param[6], param[3], param[4], resident);
					break;
				}
			}
			// Render and blend modes live on separate stacks. Mode 3 together with a light tint
			// therefore pops the blend stack twice, once here and once below.
			if (targetMode != - 1)
			{
				if (targetMode == 3)
				{
					g.PopBlendMode();
				}
				else
				{
					g.PopRenderMode();
				}
			}
			if (lightRecored)
			{
				g.PopBlendMode();
			}
		}
	}
}
}
