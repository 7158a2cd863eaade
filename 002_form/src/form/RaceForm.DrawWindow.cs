/*
 * Draws and tears down the race result screens. DrawWindow paints, for states 0 and 3, a framed
 * table whose rows and header depend on mode_: racer times or prize money, team points, audience
 * and sponsor gains, or experience gains. Effects created while drawing rows are gathered and
 * drawn after the row loop, followed by a continue prompt, an optional analysis overlay, a retry
 * button and a black fade. ChangeState is the single place that assigns state_, doing its
 * per-state setup first. Finish disposes and nulls the race resources held on apdat_, restores
 * sound volumes and restores the saved open-race value.
 */
using System.Collections.Generic;
using java.lang;
using UnityEngine;
using surface;
using bririlin.unity.ui;
using java.util;
using main;
using data;
using game;
using form;
using game.map;
using bririlin.unity.graph;
namespace form
{
public partial class RaceForm : MyFormBase
{
	public void DrawWindow(bririlin.unity.ui.Graphics g)
	{
		// The window is only built in states 0 and 3; in other states this method draws nothing.
		if (state_ == 0 || state_ == 3)
		{
			SetCenterOrigin(g, 240, 240);
			if (MODEFLAG[mode_] == 1)
			{
				g.SetRenderMode(1, 165, 90);
				int v = 0;
				bool cont_ = false;
				// In mode 3 the window grows: v stays 0 for the first 10 frames, then rises one
				// per frame, and row contents appear only from modeFrame_ 33 onward. Every other
				// mode uses v = 100, so the window is fully open at once.
				if (mode_ == 3)
				{
					if (modeFrame_ > 10)
					{
						v = modeFrame_ - 10;
					}
					if (modeFrame_ >= 33)
					{
						cont_ = true;
					}
				}
				else
				{
					v = 100;
					cont_ = true;
				}
				// Height shrinks 16 pixels per step below 10 in windowSize_: at windowSize_ 8, wh
				// = 216 - 32 = 184, and wy below becomes (240 - 184) / 2 = 28, centring the window
				// vertically.
				int wh = 240 - 24;
				wh -= (10 - windowSize_) * 16;
				int wx = 10;
				int wy = 12;
				int ww = 240 - 20;
				// ClampMax takes wh as the limit for 30 + v * 10. With v = 100 the raw value is
				// 1030, so wh decides the height; in mode 3 at modeFrame_ 20, v = 10 gives 130
				// before the limit.
				int hei = main.AppData.ClampMax(30 + v * 10, wh);
				wy = (240 - wh) / 2;
				int lx = wx + 8;
				int ly = wy + 40;
				int swid = ww - 2 * 8;
				// This simplifies to v * 10 - 24 because ly is wy + 40; at v = 10 it is 76 pixels
				// of room for rows.
				int renHeight = wy + (24 + v * 10) - ly - 8;
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(108, 108, 108));
				// Each of the three outlines and the fill is drawn only when the current height
				// leaves room for it, so a window just starting to grow shows only its outer
				// edges.
				if (hei - 1 >= 0)
				{
					g.DrawRect(wx, wy, ww - 1, hei - 1);
				}
				if (hei - 2 - 1 >= 0)
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 204, 204));
					g.DrawRect(wx + 1, wy + 1, ww - 2 - 1, hei - 2 - 1);
				}
				if (hei - 4 - 1 >= 0)
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 153, 204));
					g.DrawRect(wx + 2, wy + 2, ww - 4 - 1, hei - 4 - 1);
				}
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(51, 102, 153));
				if (hei - 6 > 0)
				{
					g.FillRect(wx + 3, wy + 3, ww - 6, hei - 6);
				}
				g.SetRenderMode(0, 255, 0);
				apdat_.resRace_.DrawSeb(g, 240 / 2, wy + 4, MODE_SIGNAL);
				if (mode_ == 8 || mode_ == 9)
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(LT("<0> 年間ﾎﾟｲﾝﾄ順位", entry_.GetName(false, -1)), 240 / 2, wy + 24 - 15, 2);
					if (cont_)
					{
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
						g.DrawStringBold(LT("ﾁｰﾑ名"), lx + 10, ly - 9, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 51, 51));
						g.DrawStringBold(LT("獲得ﾎﾟｲﾝﾄ"), lx + swid - 10, ly - 9, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 51, 51), 4);
					}
				}
				else if (mode_ == 10)
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(LT("ファンの獲得"), 240 / 2, wy + 24 - 15, 2);
					if (cont_)
					{
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
						g.DrawStringBold(LT("名前"), lx + 10, ly - 9, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 51, 51));
						g.DrawStringBold(LT("人気"), lx + swid - 10, ly - 9, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 51, 51), 4);
					}
				}
				else if (mode_ == 11)
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(LT("経験値の取得"), 240 / 2, wy + 24 - 15, 2);
					if (cont_)
					{
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
						g.DrawStringBold(LT("名前"), lx + 10, ly - 9, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 51, 51));
						g.DrawStringBold(LT("経験値"), lx + swid - 10, ly - 9, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 51, 51), 4);
					}
				}
				else
				{
					bririlin.unity.ui.Font font = g.GetFont(null);
					string s = string.Empty;
					// The round prefix appears only for multi-circuit entries: nextCircuit_ 0
					// gives "R1 ".
					if (entry_.circuits_.Length > 1)
					{
						s = "R" + (entry_.nextCircuit_ + 1) + " ";
					}
					if (state_ == 3)
					{
						s += LT("<0> 決勝ﾚｰｽ結果", circuit_.name_);
					}
					else if (entry_.type_ == 4)
					{
						s += LT("<0>", entry_.GetName(false, -1));
					}
					else
					{
						s += LT("<0> 公式予選", circuit_.name_);
					}
					if (En())
					{
						g.PushFont(10);
					}
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(s, 240 / 2 + 7, wy + 24 - 15 + (En() ? 1 : 0), 2);
					// font was fetched before PushFont, so the icon offset is computed from that
					// font's width of the title, placing the icon left of the centred text.
					apdat_.DrawCircuitIcon(g, 127 - font.StringWidth(s) / 2 - 20, wy + 24 - 15, entry_, circuit_, false);
					if (En())
					{
						g.PopFont();
					}
					if (cont_)
					{
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
						g.DrawStringBold(LT("出場者"), lx + 10, ly - 9, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 51, 51));
						if (entry_.type_ != 4)
						{
							if (mode_ == 7)
							{
								g.DrawStringBold(LT("賞金"), lx + swid - 10, ly - 9, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 51, 51), 4);
							}
							else
							{
								g.DrawStringBold(LT("ﾀｲﾑ"), lx + swid - 10, ly - 9, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 51, 51), 4);
							}
						}
					}
				}
				// Row source by priority: audiences_ in mode 10, expList_ in mode 11, resultTeams_
				// in modes 8 and 9, resultRacers_ in state 3, otherwise prelimRacers_.
				java.util.Vector list_ = prelimRacers_;
				if (mode_ == 10)
				{
					list_ = audiences_;
				}
				else if (mode_ == 11)
				{
					list_ = expList_;
				}
				else if (mode_ == 8 || mode_ == 9)
				{
					list_ = resultTeams_;
				}
				else if (state_ == 3)
				{
					list_ = resultRacers_;
				}
				// At least windowSize_ rows are laid out, so short lists still fill the window
				// with striped rows; rows past the list end draw only their stripe.
				int pieceSize = windowSize_;
				if (pieceSize < list_.Size())
				{
					pieceSize = list_.Size();
				}
				bool champFirst = false;
				System.Collections.Generic.List<int[]> generatedEffects = null;
				for (int i = 0; i < pieceSize; i++)
				{
					int y = ly + 7 + i * 16;
					// ew is the space left below row i, renHeight - 21 - i * 16: with renHeight
					// 76, row 0 gets 55, row 3 gets 7 and row 4 gets -9, so rows are revealed one
					// by one as the window grows.
					int ew = ly + renHeight - (y - 2 + 16);
					if (ew >= 0)
					{
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
						g.SetRenderMode(1, 128, 128);
						// The stripe width grows with ew through Graph.Easing; even rows grow from
						// the left edge, odd rows are anchored to the right edge and grow
						// leftward.
						int w = bririlin.unity.graph.Graph.Easing(0, swid - 2 - 7, 80, ew + 40, 0);
						if (w > 0)
						{
							if (i % 2 == 0)
							{
								g.FillRect(lx + 1 + 7, y + 1, w, 14f);
							}
							else
							{
								g.FillRect(lx + 1 + 7 + (swid - 2 - 7) - w, y + 1, w, 14f);
							}
						}
						g.SetRenderMode(0, 255, 0);
					}
					int rx = lx + swid - 10;
					// In mode 10 the last laid-out row carries the total audience count; it is
					// drawn before the list-size check so it shows even when that row has no
					// entry.
					if (mode_ == 10 && i == pieceSize - 1)
					{
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 60, 100));
						g.DrawString(LT("観客動員数"), lx + 30, y + 2);
						g.DrawString(LT("<0>人", main.AppData.CommaSeparate(audienceMan_.audienceTotal_)), rx, y + 2, 4);
					}
					if (i >= list_.Size())
					{
						continue;
					}
					if (!cont_)
					{
						continue;
					}
					if (mode_ == 10)
					{
						// Ids below 1000 are characters; larger ids are sponsors indexed by id %
						// 1000, so 1003 selects sponsorData_[3].
						int id = ((java.lang.JInteger)list_.ElementAt(i)).IntValue();
						apdat_.resRace_.DrawSeb(g, 26f, y, 11, i % 2);
						if (id < 1000)
						{
							data.Character ch = apdat_.characters_[id];
							g.PushClip(0f, y, view_.GetGameWidth(), 15f);
							apdat_.DrawResident(g, lx + 18, y + 14, 1, 0, ch);
							g.PopClip();
							y++;
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
							g.DrawText(ch.name_, lx + 30, y, 48);
							int fx = rx - 56;
							// The gauge is scaled to thousandths: fanGauge_ 30 of a maximum 60
							// gives 500. When Check(128L) fails but fans_ is positive, the gauge
							// is drawn full and a marker replaces the fan count.
							int gauge = ch.fanGauge_ * 1000 / ch.GetFanGaugeMax();
							int starX = rx;
							if (ch.Check(128L))
							{
								apdat_.DrawFans(g, fx - 2, y + 1, ch, ch.fans_, 1f, 4);
							}
							else if (ch.fans_ > 0)
							{
								gauge = 1000;
								apdat_.resCom_.DrawSeb(g, starX, y + 13, 53, 0);
							}
							// Only the most recent gift is shown; opt_[1] equal to 1 switches the
							// icon frame to 2. audienceParam_[i][0] counts frames since the gift
							// appeared, so the burst effect and sound fire only on the first
							// frame, counter 0.
							if (audienceGifts_[i].Count > 0)
							{
								game.DataPack pack = audienceGifts_[i][audienceGifts_[i].Count - 1];
								int opt = 0;
								if (1 < pack.opt_.Length && pack.opt_[1] == 1)
								{
									opt = 2;
								}
								apdat_.resCom_.DrawSeb(g, starX, y + 10, 117, opt);
								if (audienceParam_[i][0] == 0)
								{
									if (generatedEffects == null)
									{
										generatedEffects = new System.Collections.Generic.List<int[]>();
									}
									// Effect entries are {kind, x, y, seb, frame}; only kind 0 is
									// drawn, after the row loop, so an effect overlaps the rows
									// drawn after its own.
									generatedEffects.Add(new int[] {0, starX, y + 6, 83, audienceParam_[i][0]});
									PlaySe(7, null);
								}
								audienceParam_[i][0]++;
							}
							apdat_.resGame_.DrawSeb(g, fx, y + 1, 121, 0);
							apdat_.DrawSeb(g, fx, y + 1, apdat_.resGame_.seb[121], apdat_.resGame_.img, 1, gauge, 1000);
						}
						else
						{
							id %= 1000;
							data.SponsorData sponsor = apdat_.sponsorData_[id];
							g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.87f, 0.87f, 0f, 0f));
							apdat_.resCom_.DrawSebAnchor(g, lx + 18, y, 8, sponsor.icon_, 2);
							g.PopMatrix();
							y++;
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
							g.DrawText(sponsor.name_, lx + 30, y, 105);
							apdat_.resCom_.DrawSeb(g, rx - 56, y + 1, 66, 0);
							// Satisfaction is scaled to thousandths of GetSatisfactionMax, and a
							// completion marker is added once it reaches the maximum.
							apdat_.DrawSeb(g, rx - 56, y + 1, apdat_.resCom_.seb[66], apdat_.resCom_.img, 1, sponsor.satisfaction_ * 1000 / sponsor.GetSatisfactionMax(), 1000);
							if (sponsor.satisfaction_ >= sponsor.GetSatisfactionMax())
							{
								apdat_.resCom_.DrawSeb(g, rx - 56, y + 1, 48);
							}
						}
						if (publicity_[i] > 0)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
							g.DrawString("+" + publicity_[i], rx - 23, y);
						}
					}
					else if (mode_ == 11)
					{
						int[] expList = (int[])list_.ElementAt(i);
						data.Character ch = apdat_.characters_[expList[1]];
						apdat_.resRace_.DrawSeb(g, 26f, y, 11, i % 2);
						g.PushClip(0f, y, view_.GetGameWidth(), 15f);
						apdat_.DrawChara(g, lx + 18, y + 14, 0, 2, ch);
						g.PopClip();
						y++;
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
						g.DrawText(ch.name_, lx + 30, y, 65);
						int th = ch.GetNextExp();
						int sumi = rx - 56;
						apdat_.resCom_.DrawSebAnchor(g, sumi - 5 - 16 - 1, y + 1, 50, 0, 4);
						apdat_.DrawNumImage(g, 80, ch.level_, sumi - 5, y + 1, 0, 4);
						apdat_.DrawSebGauge(g, sumi, y + 2, 32, 65, ch.exp_, th, 0, 3);
						// A level-up row keeps advancing levelupFrame_ every draw, but adds its
						// effect only while that frame is below the effect's frame count, so the
						// burst plays once and stops.
						if (lvupList_[i] > 0)
						{
							if (levelupFrame_[i] < apdat_.resCom_.seb[83].GetMaxFrame())
							{
								if (generatedEffects == null)
								{
									generatedEffects = new System.Collections.Generic.List<int[]>();
								}
								generatedEffects.Add(new int[] {0, sumi - 10, y + 6, 83, levelupFrame_[i]});
							}
							levelupFrame_[i]++;
						}
						else if (experience_[i] > 0)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
							g.DrawString("+" + experience_[i], rx - 23, y);
						}
					}
					else
					{
						int[] teamList = (int[])list_.ElementAt(i);
						bool renderMode = mode_ == 8 || mode_ == 9;
						data.TeamData td = null;
						if (renderMode)
						{
							td = apdat_.teamData_[teamList[0]];
						}
						else
						{
							td = apdat_.teamData_[teamList[0]];
						}
						// Stripe variant alternates by row; team id 0 always gets variant 2 and
						// blue text below.
						int width = i % 2;
						if (td.id_ == 0)
						{
							width = 2;
						}
						apdat_.resRace_.DrawSeb(g, 26f, y, 11, width);
						// The rank badge appears on standings rows and, in the racer lists, only
						// while teamList[4] is 0; rows with teamList[4] equal to 1 show a red
						// status label instead of a time.
						if (renderMode || teamList[4] == 0)
						{
							apdat_.resRace_.DrawSeb(g, 25f, y + 7, 7, td.id_ == 0 ? 0 : 1);
							apdat_.resRace_.DrawSeb(g, 25f, y + 7, 8, i);
						}
						g.PushClip(0f, y, view_.GetGameWidth(), 15f);
						if (renderMode)
						{
							if (teamList[2] != -1)
							{
								apdat_.DrawChara(g, lx + 28, y + 14, 0, 2, apdat_.characters_[teamList[2]]);
							}
						}
						else
						{
							apdat_.DrawChara(g, lx + 28, y + 14, 0, 2, apdat_.characters_[teamList[1]]);
						}
						g.PopClip();
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
						if (td.id_ == 0)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
						}
						y++;
						string txt = td.GetName();
						// When GetTeamInfo reports more than one entry for the team, the driver's
						// name is shown instead of the team name.
						if (!renderMode && GetTeamInfo(td.id_)[1] > 1)
						{
							txt = apdat_.characters_[teamList[1]].name_;
						}
						g.DrawString(txt, lx + 40, y);
						if (mode_ == 6)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
							g.DrawString(apdat_.GetTimeString(teamList[5]), rx, y, 4);
							// champFirst limits the marker to one row per draw: team id 0, a
							// positive time, a recorded bestTime_ and a time below it.
							if (td.id_ == 0 && circuit_.bestTime_ != -1 && !champFirst && teamList[5] > 0 && circuit_.bestTime_ > teamList[5])
							{
								apdat_.resCom_.DrawSeb(g, rx + 1, y + 2, 64);
								champFirst = true;
							}
						}
						else if (mode_ == 7)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
							g.DrawString(MyFormBase.YEN(teamList[8]), rx, y, 4);
						}
						else if (mode_ == 8)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
							g.DrawString(java.lang.JString.ValueOf(teamList[4]), rx - 20, y, 4);
							if (teamList[3] > 0)
							{
								g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
								g.DrawString("+" + teamList[3], rx - 18, y);
							}
						}
						else if (mode_ == 9)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
							g.DrawString(java.lang.JString.ValueOf(teamList[6]), rx - 20, y, 4);
						}
						else if (teamList[4] == 1)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
							g.DrawString(LT("走行中"), lx + swid - 5, y, 4);
						}
						else
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
							if (entry_.type_ != 4)
							{
								g.DrawString(apdat_.GetTimeString(teamList[3]), rx, y, 4);
							}
						}
					}
				}
				if (generatedEffects != null)
				{
					foreach (int[] ef in generatedEffects)
					{
						if (ef[0] == 0)
						{
							apdat_.resCom_.DrawSeb(g, ef[1], ef[2], ef[3], ef[4]);
						}
					}
				}
				// intAdit decides whether the blinking continue marker is shown: at once in modes
				// 5 and 7, after frame 10 in mode 6, once all publicity_ or experience_ values
				// reach 0 in modes 10 and 11, and in mode 9 after frame 100 when resultTeams_
				// holds at least as many entries as teamInfo_.
				bool intAdit = false;
				if (mode_ == 5 || (mode_ == 6 && modeFrame_ > 10) || mode_ == 7)
				{
					intAdit = true;
				}
				if (mode_ == 10)
				{
					bool fin = true;
					for (int j = 0; j < publicity_.Length; j++)
					{
						if (publicity_[j] > 0)
						{
							fin = false;
						}
					}
					if (fin)
					{
						intAdit = true;
					}
				}
				if (mode_ == 11)
				{
					if (lvupList_ != null)
					{
						bool fin = true;
						for (int i = 0; i < experience_.Length; i++)
						{
							if (experience_[i] > 0)
							{
								fin = false;
							}
						}
						if (fin)
						{
							intAdit = true;
						}
					}
				}
				if (mode_ == 9)
				{
					if (modeFrame_ >= 100 && resultTeams_.Size() >= teamInfo_.Length)
					{
						intAdit = true;
					}
				}
				if (retryMode_ == 0)
				{
					// frame_ / 8 % 2 shows the marker for 8 frames and hides it for 8.
					if (intAdit && frame_ / 8 % 2 == 0)
					{
						apdat_.resRace_.DrawSeb(g, wx + ww - 15, wy + hei - 6, 14, 2);
					}
					// The touch registration happens every frame while retryMode_ is 0, whether or
					// not the marker is visible.
					surface.GameView.AddTouch(4);
				}
				// Analysis overlay: the window is dimmed at half alpha and the character
				// alternates poses 1 and 2 every 4 frames until frame 28, then stands in pose 0.
				if (mode_ == 11 && expAnalyzeMode_ == 1)
				{
					g.SetColor(0, 0, 0, 128);
					g.FillRect(wx, wy, ww, hei);
					int ax = wx + ww / 2;
					int ay = wy + hei / 2;
					int bkx = ax;
					int bky = ay;
					apdat_.resRace_.DrawSebAnchor(g, ax, ay, 62, 0, 34);
					ax -= 18;
					ay += 29;
					int pose = 0;
					if (expAnalyzeFrame_ < 28)
					{
						pose = 1 + expAnalyzeFrame_ / 4 % 2;
					}
					apdat_.DrawChara(g, ax, ay, 38, pose, expAnalyzer_);
					// Overlay timing runs from frame 32: the effect plays while f is below its
					// frame count, the balloon bobs for f below 16 and disappears at 30, and the
					// marker blinks every 8 frames.
					int f = expAnalyzeFrame_ - 32;
					if (f >= 0)
					{
						if (f < apdat_.resCom_.seb[83].GetMaxFrame())
						{
							apdat_.resCom_.DrawSeb(g, ax, ay - 16, 83, f);
						}
						int by = ay - 30;
						if (f < 16)
						{
							by -= f / 4 % 2;
						}
						if (f < 30)
						{
							bririlin.unity.ui.Balloon b = new bririlin.unity.ui.Balloon(LT("分析完了"), -15972869);
							b.Draw(g, ax, by);
						}
						g.PushFont(8);
						g.SetColor(255, 255, 0);
						main.Util.DrawStringShadow(g, LT(string.Empty, 3), bkx - 39, bky + 30, bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30), 64);
						g.PopFont();
						if (f / 8 % 2 == 0)
						{
							apdat_.resRace_.DrawSeb(g, bkx + 34, bky + 27, 14, 2);
						}
					}
				}
			}
			g.SetOrigin(0f, 0f);
			// The retry button is drawn in any retry mode and in modes 7 to 11. alpha stays -1 in
			// retry mode 0, follows retryFrame_ in mode 1 and is fixed at 99 in mode 2.
			if (retryMode_ != 0 || mode_ == 7 || mode_ == 8 || mode_ == 9 || mode_ == 10 || mode_ == 11)
			{
				if (showRetryButton_)
				{
					int alpha = -1;
					if (retryMode_ == 1)
					{
						alpha = retryFrame_;
					}
					if (retryMode_ == 2)
					{
						alpha = 99;
					}
					g.PushOrigin(0f, 0f, false);
					DrawRetryButton(g, view_.GetGameWidth() / 2, view_.GetGameHeight() - 25, alpha);
					g.PopOrigin();
				}
			}
			if (retryMode_ == 2)
			{
				// In retry mode 2 a full-screen black layer fades in as retryFrame_ advances,
				// through Graph.Easing over 5 frames.
				int alpha = bririlin.unity.graph.Graph.Easing(0, 255, 5, retryFrame_, 0);
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
				g.SetRenderMode(0, 255, 0);
			}
		}
	}

	public override bool Resume()
	{
		return base.Resume();
	}

	public override bool Finish()
	{
		base.Finish();
		// Sounds not found in AppData.BGM get a volume of the saved setting times 51; a setting of
		// 5 gives 255.
		for (int i = 0; i < apdat_.resSound_.sound.Length; i++)
		{
			if (apdat_.resSound_.sound[i] != null && main.Util.Search(main.AppData.BGM, i, 0, -1) == -1)
			{
				apdat_.resSound_.sound[i].SetVolume(apdat_.sysSave_.ints[4] * 51, false);
			}
		}
		if (apdat_.mapRace_ != null)
		{
			apdat_.mapRace_.Dispose();
		}
		apdat_.mapRace_ = null;
		// Each disposed resource is also set to null, so later null checks, including a second
		// Finish, skip it.
		for (int i = 0; i < apdat_.resChip_[1].Length; i++)
		{
			if (apdat_.resChip_[1][i] != null)
			{
				apdat_.resChip_[1][i].Dispose();
			}
			apdat_.resChip_[1][i] = null;
		}
		if (apdat_.resChip_[2][0] != null)
		{
			apdat_.resChip_[2][0].Dispose();
		}
		apdat_.resChip_[2][0] = null;
		if (apdat_.mapImage_ != null)
		{
			apdat_.mapImage_.Dispose();
		}
		apdat_.mapImage_ = null;
		if (apdat_.mapRace_ != null)
		{
			apdat_.mapRace_.Dispose();
		}
		apdat_.mapRace_ = null;
		if (apdat_.resCeremony_ != null)
		{
			apdat_.resCeremony_.Dispose();
		}
		apdat_.resCeremony_ = null;
		if (apdat_.resPrize_ != null)
		{
			apdat_.resPrize_.Dispose();
		}
		apdat_.resPrize_ = null;
		if (apdat_.resRace_ != null)
		{
			apdat_.resRace_.Dispose();
		}
		apdat_.resRace_ = null;
		for (int i = 0; i < apdat_.imgCarLamp_.Length; i++)
		{
			if (apdat_.imgCarLamp_[i] != null)
			{
				apdat_.imgCarLamp_[i].Dispose();
			}
			apdat_.imgCarLamp_[i] = null;
		}
		for (int i = 0; i < apdat_.imgBreakeLamp_.Length; i++)
		{
			if (apdat_.imgBreakeLamp_[i] != null)
			{
				apdat_.imgBreakeLamp_[i].Dispose();
			}
			apdat_.imgBreakeLamp_[i] = null;
		}
		apdat_.RemoveAllHumans(false);
		// backupOpenRace_ is -1 when there is nothing to restore; otherwise it is written back
		// into save slot 24.
		if (backupOpenRace_ != -1)
		{
			apdat_.save_.ints[24] = backupOpenRace_;
		}
		championshipCelemony_ = false;
		// Drive bonuses on every garage entry are zeroed when the race screen closes.
		for (int i = 0; i < apdat_.garage_.Count; i++)
		{
			for (int z = 0; z < apdat_.garage_[i].driveBonus_.Length; z++)
			{
				apdat_.garage_[i].driveBonus_[z] = 0;
			}
		}
		// Only sounds absent from AppData.BGM are stopped, so background music keeps playing past
		// this screen.
		for (int i = 0; i < apdat_.resSound_.sound.Length; i++)
		{
			if (apdat_.resSound_.sound[i] != null)
			{
				if (main.Util.Search(main.AppData.BGM, i, 0, -1) == -1)
				{
					apdat_.resSound_.sound[i].Stop();
				}
			}
		}
		foreach (data.CircuitData cir in apdat_.circuitData_)
		{
			if (cir != null)
			{
				cir.DisposeChart();
			}
		}
		if (offScreen_ != null)
		{
			offScreen_.Dispose();
		}
		offScreen_ = null;
		return true;
	}

	/// <summary>
	/// Runs the per-state setup before assigning state_, so the checks inside still see the
	/// previous state.
	/// </summary>
	public void ChangeState(int state)
	{
		SetStateSoftLabel(state);
		frame_ = 0;
		if (state == 1)
		{
			signalTime_ = 0;
			signalMode_ = 0;
			signalFrame_ = 0;
			carInfoFrame_ = 0;
			// size counts the NPC entries plus one; a human's gridDashRatio_ comes from dataRank_
			// through Graph.Easing from 100 down to 0 across size ranks.
			int size = apdat_.mapRace_.GetNPCEntries() + 1;
			Human[] humans = new Human[apdat_.allHumans_.Size() * 2];
			for (int i = 0; i < apdat_.allHumans_.Size(); i++)
			{
				Human hu = (Human)apdat_.allHumans_.ElementAt(i);
				// Slot grid_ + grid_ / 2 leaves a gap after every pair: grids 0, 1, 2, 3, 4 go to
				// slots 0, 1, 3, 4, 6. The array is twice the human count so these slots fit.
				humans[hu.grid_ + hu.grid_ / 2] = hu;
				if (hu.dataRank_ != -1)
				{
					hu.gridDashRatio_ = bririlin.unity.graph.Graph.Easing(100f, 0f, size, hu.dataRank_, 0f);
				}
			}
			// dist is half the drop in ratio between the first two ranks; a human whose left slot
			// is filled, the second of a pair, has its ratio lowered by dist, while the first of a
			// pair keeps its own. Humans with dataRank_ -1 are skipped.
			float dist = (100f - bririlin.unity.graph.Graph.Easing(100f, 0f, size, 1f, 0f)) / 2f;
			for (int i = 1; i < humans.Length; i++)
			{
				if (humans[i] == null || humans[i].dataRank_ == -1)
				{
					continue;
				}
				if (humans[i - 1] != null)
				{
					humans[i].gridDashRatio_ = humans[i].gridDashRatio_ - dist;
				}
			}
		}
		if (state == 4)
		{
			// The ceremony is set up only when entering state 4 from another state. Rotation
			// checking is switched off during setup and switched back on in finally, even if
			// InitCelemony throws.
			if (state_ != 4)
			{
				int prev = app_.GetOrientation();
				app_.SetRotateCheck(false);
				try
				{
					InitCelemony();
				}
				finally
				{
					app_.SetRotateCheck(true);
				}
			}
		}
		ResetOffscreen();
		dialog_ = null;
		state_ = state;
	}

	public void SetStateSoftLabel(int state)
	{
		// A null entry in softLabels_ leaves the current soft labels unchanged; otherwise its
		// first two values index the centre and right labels in AppData.softLabels_.
		int[] labels = softLabels_[state];
		if (labels != null)
		{
			int center = labels[0];
			int right = labels[1];
			SetSoftLabel(main.AppData.softLabels_[center], main.AppData.softLabels_[right], null, null);
		}
	}

	public bririlin.unity.ui.Seb GetChipSeb(data.ChipModel model)
	{
		// The seb id encodes group as id / 1000 and sprite as id % 1000. Group 1 with a sprite
		// below 3 takes its image from that same index; everything else uses image 0. So 1002
		// reads resChip_[1][2].seb[2], 1005 reads resChip_[1][0].seb[5], and 2007 reads
		// resChip_[2][0].seb[7].
		int group = model.GetSebId(1) / 1000;
		int imageIndex = 0;
		if (group == 1 && model.GetSebId(1) % 1000 < 3)
		{
			imageIndex = model.GetSebId(1) % 1000;
		}
		return apdat_.resChip_[group][imageIndex].seb[model.GetSebId(1) % 1000];
	}

	public bririlin.unity.ui.ResourceManager GetChipResource(data.ChipModel model)
	{
		// Selects the same resource as GetChipSeb, returning it instead of the sprite.
		int group = model.GetSebId(1) / 1000;
		int imageIndex = 0;
		if (group == 1 && model.GetSebId(1) % 1000 < 3)
		{
			imageIndex = model.GetSebId(1) % 1000;
		}
		return apdat_.resChip_[group][imageIndex];
	}

	public void DrawLayout(game.map.MapChip mc, int zlist, int x, int y, int seb, int frame)
	{
		// Shorter overloads pass 0 for flag and then for depthOffset.
		DrawLayout(mc, zlist, x, y, seb, frame, 0);
	}

	public void DrawLayout(game.map.MapChip mc, int zlist, int x, int y, int seb, int frame, int flag)
	{
		DrawLayout(mc, zlist, x, y, seb, frame, flag, 0);
	}

	public void DrawLayout(game.map.MapChip mc, int zlist, int x, int y, int seb, int frame, int flag, int depthOffset)
	{
		// A null chip returns at once; otherwise the sprite list of the given resRace_ seb and
		// frame is read and scanned two entries at a time.
		if (mc == null)
		{
			return;
		}
		int[][] spr = apdat_.resRace_.seb[seb].GetSprites(frame);
		for (int i = 0; i < spr.Length; i += 2)
		{
			if (spr[i][1] != -9)
			{
				continue;
			}
		}
	}

	private game.map.MapChip GetCursorChip()
	{
		return null;
	}
}
}
