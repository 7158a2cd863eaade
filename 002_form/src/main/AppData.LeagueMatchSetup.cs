/*
 * Helpers on the shared AppData partial class for league and match racing, car setup and a few
 * drawing routines. Entry lists are built by scanning entryData_. Setup ranges and performance
 * points are combined from driver status and skills, car specs, simulator chip buildings in
 * mapFactory_ and a tension range. League scores read and write the point total in save_.ints[82].
 * Match logs sit in two lists: matchLog_[1] holds logs this player creates and matchLog_[0] holds
 * logs fetched from BririlinService. UpdateServerMatchLog fetches logs and settles expired revenge
 * windows, and SendMatch uploads pending score totals and logs and then sets their sent flags.
 */
using bririlin.unity.ui;
using bririlin.unity.util;
using main;

using java.lang;
using java.util;
using java.io;

using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.native;
using data;
using game;
using game.map;
using game.multiplay;
using bririlin.unity.system;
using system;
using System.Linq;
using System.Collections.Generic;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Returns a boost emitter position for direction rot (0 to 7): the base point from
		/// Car.NITROBOOST[rot] plus the car's per-image offset.
		/// </summary>
		public int[] GetBoostPosition(CarData car, int rot)
		{
			// This array is not allocated here, so each call writes into and returns the same
			// array held in GetBoostPosition_Result; callers must copy any values they keep before
			// calling again.
			int[] result_ = GetBoostPosition_Result;
			// Copies as many coordinates as the buffer holds, so the buffer length decides how
			// many are taken.
			System.Array.Copy(Car.NITROBOOST[rot], 0, result_, 0, result_.Length);
			// Maps a direction to an image index, and a value of 10 or more marks a mirrored
			// image; other rot values leave imgId at 0.
			int imgId = 0;
			if(rot == 0) imgId = 1;
			else if(rot == 1) imgId = 2;
			else if(rot == 2) imgId = 3;
			else if(rot == 3) imgId = 4;
			else if(rot == 4) imgId = 13;
			else if(rot == 5) imgId = 12;
			else if(rot == 6) imgId = 11;
			else if(rot == 7) imgId = 0;

			// For mirrored images the x offset of boostOffset_[imgId % 10] is subtracted. For
			// example rot 5 gives 12, so it reuses rot 1's offset row 2 with x flipped.
			if(imgId < 10)
			{
				result_[0] += car.boostOffset_[imgId][0];
				result_[1] += car.boostOffset_[imgId][1];
			}
			else
			{
				result_[0] -= car.boostOffset_[imgId % 10][0];
				result_[1] += car.boostOffset_[imgId % 10][1];
			}
			return result_;
		}

		/// <summary>
		/// Draws a progress bar from sprite set 99 for time out of max and, when width is positive,
		/// the remaining time as centred text; nothing is drawn when max is 0.
		/// </summary>
		void DrawBuildTime(Graphics g, int x, int y, long time, long max, int frame, int width = -1)
		{
			if(max == 0) return;

			// The remaining time is max minus time, held at 0 or more so an overrun shows zero.
			string timestr = GetTimeTextUnit(ClampMin(max - time, 0), true);
			
			g.PushFont(6);
			
			int x_ = x;
			int y_ = y;
			resGame_.DrawSeb(g, x_, y_, 99, frame);
			
			int[] sp = resGame_.seb[99].GetSprite(5, 0);
			// The bar's full width sp[4] is scaled by time out of max through Graph.Easing, and
			// that length is used both as the destination and the source width so the image is
			// cropped, not stretched.
			int length = (int)Graph.Easing(0, sp[4], max, time, 0);
			g.DrawScaledImage(resGame_.img[sp[1]], x_ + sp[6], y_ + sp[7], length, sp[5], sp[2], sp[3], length, sp[5]);
			float tx = y_ -3;
			if(width > 0)
			{
				// Black text half a pixel lower, then white on top, gives a drop shadow; the font
				// pushed above must be popped on every path that reaches here.
				g.SetColor(0,0,0);
				g.DrawText(timestr, x_ - width/2, tx + 0.5f, width, 2);
				g.SetColor(0xff,0xff,0xff);
				g.DrawText(timestr, x_ - width/2, tx, width, 2);
			}
			g.PopFont();
		}

		/// <summary>
		/// Collects living characters (state_ 1) on team 0 that pass Check(8L); groupId -1 accepts
		/// every group. An empty list is returned when none match.
		/// </summary>
		public List<Character> GetMechanics(int groupId = -1)
		{
			List<Character> mechanics = new List<Character>();
			for(int i = 0;i < characters_.Length;i++)
			{
				Character chara = characters_[i];
				if(chara == null || chara.state_ != 1 || chara.GetTeamId() != 0) continue;
				if(groupId != -1 && chara.GetGroup() != groupId) continue;
				if(chara.Check(8L))
				{
					mechanics.Add(chara);
				}
			}
			return mechanics;
		}

		/// <summary>
		/// Unlike GetMechanics, this applies no state, team or flag test: it adds every member of
		/// every group whose id matches, or of all groups when groupId is -1.
		/// </summary>
		public List<Character> GetStaffs(int groupId = -1)
		{
			List<Character> staffs = new List<Character>();
			foreach (Group group in groups_)
			{
				if(groupId != -1 && group.id_ != groupId) continue;
				foreach (Character member in group.GetMembers())
				{
					staffs.Add(member);
				}
			}
			return staffs;
		}
		
		/// <summary>
		/// Draws a circular gauge at half scale by default. The base frame is drawn first, and the
		/// full frame is drawn when value reaches max.
		/// </summary>
		public void DrawEnergyGauge(Graphics g, int x, int y, int value, int max, float scale = 0.5f)
		{
			g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0,0));
			g.BeginLocalCoordination(ref x, ref y);
			

			resCom_.DrawSeb(g, x, y, 130, 0);
			// A value at or below 0 shows only the base.
			if(value >= max){
				resCom_.DrawSeb(g, x, y, 130, 1);
			}
			// Partial values draw an arc from 137 with a sweep of -value_, where value_ runs up to
			// 94 as value approaches max.
			if(0 < value && value < max){
				int value_ = (int)Graph.Easing(0, 94, max, value);
				int[] sp = resCom_.seb[130].GetSprite(1, 0);
				g.DrawImageArc(resCom_.img[sp[1]], x + sp[6], y + sp[7], sp[2], sp[3], sp[4], sp[5], 137, -value_);
			}
			// The local coordinates and the pushed matrix are undone in reverse order of setup.
			g.EndLocalCoordination();
			g.PopMatrix();
		}

		/// <summary>
		/// Makes the guide icon bob: (frame / 10) % 2 is 0 for ten frames and 1 for the next ten,
		/// so the icon steps back by DIRECT1[dir] on alternate ten-frame spans.
		/// </summary>
		public void DrawTouchGuide(Graphics g, int x, int y, int dir)
		{
			int frame = IApplication.GetCurrentApp().GetTotalFrames() ;
			x -= DIRECT1[dir][0] * ((frame / 10) % 2);
			y -= DIRECT1[dir][1] * ((frame / 10) % 2);
			resCom_.DrawSeb(g, x, y, 113, dir);
			// Records the frame the guide was last shown in showTouchGuideFrames_.
			this.showTouchGuideFrames_ = IApplication.GetCurrentApp().GetTotalFrames();
		}


		/// <summary>
		/// Returns ids of active (state_ 1) type-0 entries, scanned from the last slot down, so ids
		/// come out in descending order.
		/// </summary>
		public int[] GetNormalEntries()
		{
			Vector entrys = new Vector();
			for(int i=entryData_.Length-1;i>=0;i--)
			{
				EntryData ed = entryData_[i];
				if(ed == null || ed.state_ != 1 || ed.type_ != 0) continue;
				entrys.AddElement(new JInteger(ed.id_));
			}
			return Util.IntegerVectorToIntAry(entrys);
		}

		/// <summary>
		/// Special entries are gated by FLAG_SPECIAL_RACE and ignore state_; types 3 and 5 count
		/// only inside their appearance window.
		/// </summary>
		public int[] GetSpecialEntries()
		{
			Vector entrys = new Vector();
			if(Check(AppData.FLAG_SPECIAL_RACE))
			{
				for(int i=entryData_.Length-1;i>=0;i--)
				{
					EntryData ed = entryData_[i];
					if(ed == null)continue;
					if(ed.type_ == 3 || ed.type_ == 5)
					{
						// For example, with appearBeginTime_ 1000, appearTimeLength_ 500 and a
						// current time of 1400, 400 < 500 includes the entry; at 1500 it drops
						// out.
						if(GetTimeMillis() - ed.appearBeginTime_ < ed.appearTimeLength_)
						{
							entrys.AddElement(new JInteger(ed.id_));
						}
					}
				}
			}
			return Util.IntegerVectorToIntAry(entrys);
		}

		/// <summary>
		/// Grand prix entries need flag 1 and cover active entries of type 1 or 7.
		/// </summary>
		public int[] GetGrandPrixEntries()
		{
			Vector entrys = new Vector();
			if(Check(1))
			{
				for(int i=entryData_.Length-1;i>=0;i--)
				{
					EntryData ed = entryData_[i];
					if(ed == null || ed.state_ != 1)continue;
					if(ed.type_ == 1 || ed.type_ == 7)
					{
						entrys.AddElement(new JInteger(ed.id_));
					}
				}
			}
			return Util.IntegerVectorToIntAry(entrys);
		}

		/// <summary>
		/// Lists active rival entries (type 6) under FLAG_RIVAL, then appends -1 last when
		/// FLAG_MATCHRACE is set. Callers must handle that -1, which indexes no entryData_ slot.
		/// </summary>
		public int[] GetMatchEntries()
		{
			Vector entrys = new Vector();
			if(Check(AppData.FLAG_RIVAL))
			{
				for(int i=entryData_.Length-1;i>=0;i--)
				{
					EntryData ed = entryData_[i];
					if(ed != null && ed.type_ == 6 && ed.state_ == 1)
					{
						entrys.Add(new JInteger(ed.id_));
					}
				}
			}
			if(Check(AppData.FLAG_MATCHRACE))
			{
				entrys.Add(new JInteger(-1));
			}
			return Util.IntegerVectorToIntAry(entrys);
		}



		/// <summary>
		/// Draws four stars, 17 pixels apart and 68 wide in all. Anchor bit 2 centres them on x and
		/// bit 4 right-aligns them.
		/// </summary>
		public void DrawCourseLevelStar(Graphics g, int x, int y, EntryData entry, int anchor = 0)
		{
			g.BeginLocalCoordination(ref x, ref y);
			
			int x_	= x;
			int w	= 68;
			if(BitUtil.Check(anchor, 2))
			{
				x_ -= w/2;
			}
			else if(BitUtil.Check(anchor, 4))
			{
				x_ -= w;
			}

			for(int i = 0;i < 4;i++)
			{
				// Each star covers two levels: frame 2 (full) when i * 2 < level - 1, frame 1
				// (half) when equal, otherwise 0. For example, level 3 gives a full star, a half
				// star and two empty ones.
				int sputter_ = 0;
				if(i * 2 == entry.level_-1) sputter_ = 1;
				else if(i * 2 < entry.level_-1) sputter_ = 2;
				// The empty frame 0 is drawn under every star before its fill frame.
				resGame_.DrawSeb(g, x_, y-1, 22, 0);
				resGame_.DrawSeb(g, x_, y-1, 22, sputter_);
				x_ += 17;
			}
			g.EndLocalCoordination();
		}

		/// <summary>
		/// Opens each license still in state 0 whose achievement term is met: it is marked new and
		/// announced.
		/// </summary>
		public void UpdateLicense()
		{
			foreach (var license in licenseData_)
			{
				if(license == null)continue;
				if(license.state_ == 0
				&& license.CheckAchievementTerm())
				{
					license.ChangeState(1);
					license.new_ = true;
					// The first license to appear triggers the EVENT_APPEAR_LICENSE event; later
					// ones only queue a popup message carrying the license name.
					if(!CheckAlreadyEvent(EVENT_APPEAR_LICENSE)){
						ExecEvent(EVENT_APPEAR_LICENSE, license.name_);
					}
					else AddPopupScriptBuffer(null, 0, Language.LT("<co=60,100,200><0></co>が受験可能です", license.name_));
				}
			}
		}

		/// <summary>
		/// Recomputes three lab bonus values in save_.ints (67 to 69) from building models 234 to
		/// 236; it does nothing when no map is loaded.
		/// </summary>
		public void UpdateLaboEffect()
		{
			if(this.mapFactory_ == null)return;
			
			int[][] idset = new int[][]{
				new int[]{234, 67},
				new int[]{235, 68},
				new int[]{236, 69},
			};

			foreach(int[] pair in idset)
			{
				int bid = pair[0];
				int propertyid = pair[1];
				int[] power = new int[mapFactory_.modelBuildings_[bid].Count];
				for(int j = 0;j < power.Length;j++)
				{
					Building l = mapFactory_.modelBuildings_[bid][j];
					// Only toggled power-up lab buildings contribute, and the others stay 0 in the
					// array.
					if(l.IsPowerUpLabo() && l.isToggle_)
					{
						power[j] = mapFactory_.modelBuildings_[bid][j].GetValue(true); 
					}
				}
				int[] p_buildPoints_ = power;
				// The comparator b - a puts larger values first, and the loop below reads power,
				// the same array.
				ArrayUtil.Sort(p_buildPoints_, delegate(int a, int b)
				{
					return b - a;
				});
				// The weights halve for each building: 100, 50, 25 and so on. Values 40, 30 and 20
				// give 40 + 15 + 5 = 60, and in integer math the eighth building onward adds
				// nothing.
				int mul = 100;
				save_.ints[propertyid] = 0;
				for(int j = 0;j < power.Length;j++)
				{
					save_.ints[propertyid] += power[j] * mul/100;
					mul /= 2;
				}
			}
		}

		/// <summary>
		/// Fills a vertical gradient in bands of step rows from startColor to endColor. Empty sizes
		/// or missing colors draw nothing.
		/// </summary>
		public static void FillRect(Graphics g, int x, int y, int w, int h, int[] startColor, int[] endColor, int step)
		{
			if(w <= 0 || h <= 0)return;
			if(startColor == null || endColor == null)return;
			
			// Weak drawing devices get a single solid fill in the end color instead of many bands.
			if(BririlinPlugin.IsWeakDrawDevice())
			{
				g.SetColor(endColor[0], endColor[1], endColor[2]);
				g.FillRect(x, y, w, h);
				return;
			}
			
			if(step <= 0)
			{
				step = 1;
			}
			int red	= 0;
			int green= 0;
			int blue = 0;
			for(int i = 0;i + step <= h;i += step){
				// The blend rate is the row offset as an integer percent of h. With h 10 and step
				// 3, bands start at rows 0, 3 and 6 with rates 0, 30 and 60.
				int rate = (i * 100 / h);
				red		= startColor[0] + (endColor[0] - startColor[0]) * rate/100;
				green	= startColor[1] + (endColor[1] - startColor[1]) * rate/100;
				blue	= startColor[2] + (endColor[2] - startColor[2]) * rate/100;
				g.SetColor(red,green,blue);
				g.FillRect(x, y+i, w, step);
			}
			// Leftover rows (1 in the example above) reuse the last band's color.
			if(h%step != 0)
			{
				g.SetColor(red,green,blue);
				g.FillRect(x, y+(h-h%step), w, h%step);
			}
		}


		
		/// <summary>
		/// The bonus id selects a bit of calendarBonus_. Because 1 &lt;&lt; bonusId is an int
		/// shift, ids of 32 or more wrap onto lower bits.
		/// </summary>
		public bool CheckCalendarBonus(int bonusId)
		{
			return BitUtil.Check(calendarBonus_, 1 << bonusId);
		}

		public void SetCalendarBonus(int bonusId, bool enable)
		{
			if(enable)
			{
				calendarBonus_ = BitUtil.On(calendarBonus_, 1 << bonusId);
			}
			else
			{
				calendarBonus_ = BitUtil.Off(calendarBonus_, 1 << bonusId);
			}
		}

		/// <summary>
		/// Overlays weather on a rectangle: weather 1 tiles sprite 47 under a dark translucent
		/// wash, weather 2 scrolls sprite 50 under a light wash, and any other value draws nothing.
		/// </summary>
		public void DrawWeather(Graphics g, int x, int y, int width, int height, int weather, int frame)
		{
			if(weather == 1)
			{
				int[] sp = resRace_.seb[47].GetSprite(0,0);
				// The tile origin jumps left by 0, 50 or 100 pixels, changing every 2 frames.
				int x_	 = x - (frame / 2 % 3) * 50;
				int y_	 = 0;
				for(float px = x_;px < x + width;px += sp[4] + 0.25f)
				{
					for(float py = y;py < y + height; py += sp[5] + 0.25f)
					{
						g.DrawImage(resRace_.img[sp[1]], px, py, sp[2], sp[3], sp[4], sp[5]);
					}
				}
				g.SetColor(0,0,0,64);
				g.FillRect(x,y,width,height);
			}
			else if(weather == 2)
			{
				for(int i = 0;i < 1;i++)
				{
					int[] sp = resRace_.seb[50].GetSprite(i,0);
					// With i at 0, speed is 8.
					int speed = i==0?8:12;
					// Tiles are drawn at half size, so the horizontal scroll wraps at half the
					// sprite width. With sp[4] 128 and frame 10, 80 % 64 shifts the origin 16
					// pixels left.
					int x_	 = x - (frame * speed % (sp[4] / 2));
					// The vertical origin starts half a tile above y and moves down, wrapping at
					// half the height, so the area stays covered.
					int y_	 = y + frame * speed * RANK_MAX/150 % (sp[5] / 2) - sp[5] / 2;
					for(int px = x_;px < x + width;px += sp[4] / 2)
					{
						for(int py = y_;py < y + height; py += sp[5] / 2)
						{
							g.DrawScaledImage(resRace_.img[sp[1]], px, py, sp[4]/2, sp[5]/2,
							                  sp[2], sp[3], sp[4], sp[5]);
						}
					}
				}
				g.SetColor(0xff,0xff,0xff,64);
				g.FillRect(x,y,width,height);
			}
		}
	

		/// <summary>
		/// The player's league points are kept in save slot 82.
		/// </summary>
		public int GetLeaguePoint()
		{
			return save_.ints[82];
		}

		/// <summary>
		/// Rates an opponent against the player's points: 0 if at least 50 below, 2 if at least 100
		/// above, otherwise 1. With 500 points, 450 gives 0, 600 gives 2 and 520 gives 1.
		/// </summary>
		public int GetLeagueRate(OnlineTeam team)
		{
			int point = GetLeaguePoint();
			if(team.leaguePoint_ <= point - 50) return 0;
			if(team.leaguePoint_ >= point + 100) return 2;
			return 1;
		}

		/// <summary>
		/// Index 0 holds the player's change, using save_.ints[80] as count, and index 1 holds the
		/// opponent's change for the opposite outcome with count 99. The same GetArenaScores_Result
		/// array is returned on each call.
		/// </summary>
		public int[] GetLeagueResultScores(OnlineTeam team, bool win)
		{
			int[] result = GetArenaScores_Result;
			result[0] = GetLeagueResultScore(GetLeaguePoint(), save_.ints[80], team.leaguePoint_, win);
			result[1] = GetLeagueResultScore(team.leaguePoint_, 99, GetLeaguePoint(), !win);
			return result;
		}	

		/// <summary>
		/// Returns the signed point change for one result. It moves point a twenty-fifth of the way
		/// toward targetPoint, shifted by EVENT_MOVING2_OK on a win and by its negative on a loss,
		/// with integer division.
		/// </summary>
		public int GetLeagueResultScore(int point, int count, int targetPoint, bool win)
		{
			if(point < 0)point = 0;
			if(targetPoint < 0)targetPoint = 0;
			int SCORE_TENDENCY	= 25;
			int pytherus = (AppData.EVENT_MOVING2_OK) * (win ? 1:-1);
			int targetScore = point + (targetPoint - point + pytherus) / SCORE_TENDENCY;
			int result = targetScore - point;
			
			// The cap on the change comes from Graph.Easing over count.
			int max = Graph.Easing(99, 31, 25, count, -80);
			if(win)
			{
				// A win always gains at least 1 point and at most max.
				result = Clamp(result, 1, max);
			}
			else
			{
				// A loss costs between 1 and max points, but never more than point itself; at 0
				// points a loss costs nothing.
				result = Clamp(result, -max, -1);
				result = ClampMin(result, -point);
				if(point + result < 0)
				{
					result = ClampMax(-point, 0);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Prize money rises by 1 per 20 target points from a base of 5, and half of anything above
		/// 30 is kept. Road 1 adds 10 percent, road 3 adds 20 percent and timezone 3 adds 20
		/// percent. For example, 1000 target points give 55, softened to 42, then 50 on road 3 and
		/// 60 at timezone 3.
		/// </summary>
		public int GetLeagueResultPrize(int point, int targetPoint, int roadType, int weather, int temper, int timezone)
		{
			int money = 5 + targetPoint / 20;
			
			if(money > 30)
			{
				money = 30 + (money - 30) / 2;
			}
			
			if(roadType == 1)
			{
				money = money * 110 / 100;
			}
			else if(roadType == 3)
			{
				money = money * 120 / 100;
			}
			
			if(timezone == 3)
			{
				money = money * 120 / 100;
			}
			if(money < 0)
			{
				money = 1;
			}
			return money;
		}


		/// <summary>
		/// Records an offence log against an online team in matchLog_[1], with both sides' info and
		/// the uploaded owner, car and driver data.
		/// </summary>
		public void AddMatchOffenceLog(TeamData team, Car car, Character driver)
		{
			OnlineTeam ot = team.onlineTeam_;
			BattleLog newLog = new BattleLog(BattleLog.LogType.Offence);
			newLog.vsFriendid_ = team.GetFriendId();
			newLog.myInfo_ = BattleLog.MakeInfo(teamData_[0], GetLeaguePoint(), owner_, car, driver, GetSimulatorPowers());
			newLog.
			vsInfo_ = BattleLog.MakeInfo(team, ot.leaguePoint_, ot.owner_, ot.car_, ot.driver_, ot.simulator_);
			newLog.timestamp_ = ClockTime.GetTime();
			
			ByteArrayOutputStream arraystream = new ByteArrayOutputStream();
			// The owner, car and driver are serialized in this order into data_.
			owner_.SerializeUpload(arraystream);
			car.SerializeUpload(arraystream);
			driver.SerializeUpload(arraystream);
			newLog.data_ = arraystream.ToByteArray();
			arraystream.Close();
			
			// The scores are computed as a loss, and result_ is set to 0.
			int[] scores = GetLeagueResultScores(ot, false);
			newLog.result_ = 0;
			newLog.myScore_ = scores[0];
			newLog.vsScore_ = scores[1];

			// Keys are redrawn below 100000 until no existing offence log against the same friend
			// has the same key, so that pair stays unique in the list.
			while(true)
			{
				newLog.key_ = Util.Random(100000);
				bool pass = false;
				foreach (var c in matchLog_[1])
				{
					if(c.vsFriendid_ == newLog.vsFriendid_ && c.key_ == newLog.key_)
					{
						pass = true;
					}
				}
				if(!pass)break;
			}
			
			newLog.UnpackInfo();
			this.matchLog_[1].Add(newLog);
			// Only the newest 30 logs are kept, with the oldest removed from the front.
			while(30 < matchLog_[1].Count)
			{
				matchLog_[1].RemoveAt(0);
			}
		}

		/// <summary>
		/// Settles received logs whose revenge time has run out: each is marked decided and as a
		/// revenge, and its myScore_ is added to the league points. decision_ keeps a log from
		/// being applied twice.
		/// </summary>
		public void UpdateMatchLog()
		{
			foreach (var c in matchLog_[0])
			{
				if(c.decision_)continue;
				if(c.GetRevangeRemainTime() <= 0)
				{
					c.decision_ = true;
					c.isRevenge_ = true;
					c.revengeScore_ = c.myScore_;
					save_.ints[82] += c.revengeScore_;
				}
			}
		}


		/// <summary>
		/// Reports whether SendMatch has anything to do: an offence log with an unsent score, a
		/// decided received log with an unsent score, or an offence log not yet uploaded.
		/// </summary>
		public bool IsSendMatch()
		{
			foreach (var newLog in matchLog_[1])
			{
				if(newLog.sendScore_)continue;
				return true;
			}

			foreach (var c in matchLog_[0])
			{
				if(c.sendScore_ || !c.decision_)continue;
				return true;
			}
			
			foreach (var c in matchLog_[1])
			{
				if(!c.sendLog_)return true;
			}
			return false;
		}

		/// <summary>
		/// Totals the score changes per friend id. Unsent offence logs add myScore_ to the player
		/// and vsScore_ to the opponent, except when the opponent id is -1. Two logs with myScore
		/// -3 and -5 against friend 7 with vsScore +4 and +6 give {me: -8, 7: +10}.
		/// </summary>
		public void SendMatch(bool isSave)
		{
			BririlinService k = BririlinService.GetInstance();

			Dictionary<int, int> sendScore = new Dictionary<int, int>();
			int myFriendId = k.GetFriendIdInt();
			foreach (var newLog in matchLog_[1])
			{
				if(newLog.sendScore_)continue;

				if(sendScore.ContainsKey(myFriendId))
				{
					sendScore[myFriendId] += newLog.myScore_;
				}
				else
				{
					sendScore[myFriendId] = newLog.myScore_;
				}
				if(newLog.vsFriendid_ != -1)
				{
					if(sendScore.ContainsKey(newLog.vsFriendid_))
					{
						sendScore[newLog.vsFriendid_] += newLog.vsScore_;
					}
					else
					{
						sendScore[newLog.vsFriendid_] = newLog.vsScore_;
					}
				}
			}
			// Each decided received log with an unsent score adds its revengeScore_ minus its
			// myScore_ to the player's total.
			foreach (var l in matchLog_[0])
			{
				if(l.sendScore_ || !l.decision_)continue;
				int add = 0;
				sendScore.TryGetValue(myFriendId, out add);
				sendScore[myFriendId] = add - l.myScore_ + l.revengeScore_;
			}
			if(sendScore.Count > 0)
			{
				List<GameDataRecord> grs = new List<GameDataRecord>();
				foreach (var item in sendScore)
				{
					// Net-zero totals are skipped. Each other total becomes a "v0" expression such
					// as "v0+10", and negative totals also carry "money / 2" and "grain / 2"
					// entries.
					if(item.Value == 0)continue;
					GameDataRecord gr = new GameDataRecord(item.Key, 0, false);
					gr.Add("v0", "v0" + (item.Value >= 0 ? "+":"") + item.Value);
					if(item.Value < 0)
					{
						gr.Add("money", "money / 2");
						gr.Add("grain", "grain / 2");
					}
					grs.Add(gr);
				}
				k.ConnectGameData(grs.ToArray());
				// The sent flags are set after ConnectGameData returns, with no check of its
				// result, and only when some total was gathered.
				foreach (var l in matchLog_[1])
				{
					if(l.sendScore_)continue;
					l.sendScore_ = true;
				}
				foreach (var l in matchLog_[0])
				{
					if(l.sendScore_ || !l.decision_)continue;
					l.sendScore_ = true;
				}
			}
			
			// Unuploaded offence logs are sent in reverse list order, newest first, and each is
			// flagged as sent.
			List<BattleLog> sendLogs = new List<BattleLog>();
			foreach (var newLog in matchLog_[1])
			{
				if(!newLog.sendLog_)sendLogs.Add(newLog);
			}
			for(int i = sendLogs.Count-1;i >= 0;i--)
			{
				k.ConnectArenaLogInsert(sendLogs[i]);
				sendLogs[i].sendLog_ = true;
			}
			if(isSave)SaveGame(false, true);
		}

		
		/// <summary>
		/// Fetches logs newer than the last received timestamp (0 when none), adds those that
		/// unpack, trims to 30, sorts them, settles revenge windows and returns how many logs the
		/// server sent.
		/// </summary>
		public int UpdateServerMatchLog(bool isSave)
		{
			long secondtTime = 0;
			if(this.matchLog_[0].Count > 0)
			{
				secondtTime = matchLog_[0].Last().timestamp_;
			}
			BririlinService k = BririlinService.GetInstance();
			BattleLog[] logarray = k.ConnectArenaLogList(secondtTime);
			for(int i = 0;i < logarray.Length;i++)
			{
				try
				{
					logarray[i].UnpackInfo();
				}
				catch(System.FormatException)
				{
					// A log whose info fails to unpack with a FormatException is skipped, but it
					// is still counted in the return value.
					continue;
				}
				this.matchLog_[0].Add(logarray[i]);
			}
			while(30 < matchLog_[0].Count)
			{
				matchLog_[0].RemoveAt(0);
			}
			// copy names the same list, so this adjacent-swap sort reorders matchLog_[0] by
			// ascending timestamp. Equal timestamps keep their order.
			var copy = matchLog_[0];
			for (var i = 0; i < copy.Count - 1; ++i)
				for (var j = copy.Count - 1; j > i; --j)
					if (copy[j-1].timestamp_ > copy[j].timestamp_){
						BattleLog temp = copy[j];
						copy[j] = copy[j-1];
						copy[j-1] = temp;
					}
			UpdateMatchLog();
			// The game is saved only when the server returned logs and isSave is true.
			if(logarray.Length > 0 && isSave)
			{
				SaveGame(false, true);
			}
			return logarray.Length;
		}

		/// <summary>
		/// Returns the undecided received log nearest the end of the list, which is the newest
		/// after the sort above, or null if every log is decided.
		/// </summary>
		public BattleLog GetMatchChallenger()
		{
			for(int i = matchLog_[0].Count-1;i >= 0;i--)
			{
				BattleLog log = matchLog_[0][i];
				if(!log.decision_)
				{
					return log;
				}
			}
			return null;
		}

		
		/// <summary>
		/// The setup bonus is 100 plus the driver's skill percent for this car's data, plus 50 for
		/// car data id 58. A skill of 20 gives 120, or 170 on that car.
		/// </summary>
		public int GetSetupBonus(Car car, Character driver, int weather, int temperature, int timezone)
		{
			int temperLevel = EntryData.GetTemperaturesLevel(temperature);
			int bonus = 100;
			bonus += bonus * driver.GetSkillValue(car.GetData()) / 100;
			if(car.GetData().id_ == 58)
			{
				bonus += 50;
			}
			return bonus;
		}
		
		/// <summary>
		/// Weights simulator power by road type. In weather 0 each of the circuit's four
		/// stageRoads_ percentages scales its road's power; otherwise only the entry's road counts.
		/// Shares 60 and 40 with powers 50 and 30 give 30 + 12 = 42.
		/// </summary>
		public int GetSimulatorPower(EntryData entry, int[] simulator)
		{
			if(simulator == null)
			{
				return 0;
			}
			int ret = 0;
			int weather = entry.GetWeather();
			if(weather == 0)
			{
				CircuitData circuit = entry.GetCircuit();
				for(int i = 0;i < 4;i++)
				{
					int spac = circuit.stageRoads_[i];
					if(spac <= 0)continue;
					ret += simulator[i] * spac/100;
				}
			}
			else
			{
				int road = entry.GetRoad();
				ret += simulator[road];
			}
			return ret;
		}
		
		/// <summary>
		/// Roads 0, 1 and 3 map to simulator chip models, and other roads give 0. Every building of
		/// the model counts, sorted high first with halving weights as in UpdateLaboEffect, so 40,
		/// 30 and 20 give 60.
		/// </summary>
		public int GetSimulatorPower(int road)
		{
			ChipModel model = null;
			if(road == 0)
			{
				model = chipModels_[228];
			}
			if(road == 1)
			{
				model = chipModels_[CHIP_RALLY_SIM];
			}
			if(road == 3)
			{
				model = chipModels_[230];
			}
			if(model != null)
			{
				int[] power = new int[mapFactory_.modelBuildings_[model.id_].Count];
				for(int j = 0;j < power.Length;j++)
				{
					power[j] = mapFactory_.modelBuildings_[model.id_][j].GetValue(true); 
				}
				int[] p_buildPoints_ = power;
				ArrayUtil.Sort(p_buildPoints_, delegate(int a, int b)
				{
					return b - a;
				});
				int ret = 0;
				int mul = 100;
				for(int j = 0;j < power.Length;j++)
				{
					ret += power[j] * mul/100;
					mul = mul / 2;
				}
				return ret;
			}
			return 0;
		}

		/// <summary>
		/// Index 2 stays 0 because no simulator model exists for road 2.
		/// </summary>
		public int[] GetSimulatorPowers()
		{
			int[] ret = new int[4];
			ret[0] = GetSimulatorPower(0);
			ret[1] = GetSimulatorPower(1);
			ret[3] = GetSimulatorPower(3);
			return ret;
		}

		/// <summary>
		/// Builds low and high setup bounds for speed, accel and curve. Each uses driver status 0,
		/// 1 or 2 and the matching driver skill, softened above 50 and again above RANK_MAX, then
		/// adds half of car spec 13 and half of simPower.
		/// </summary>
		public int[][] GetSetupStatusRange(Car car, Character driver, int bonus = 100, int simPower = 0)
		{
			int carbonus = car.GetSpeck(13);
			
			int[] dStId = new int[3]{0, 1, 2};
			int[] enhance = new int[3]{1,2,3};
			
			int[][] limits = new int[3][]{new int[2],new int[2],new int[2]};
			SkillData.Script[] sc = new SkillData.Script[]{SkillData.Script.DrvSpeed, SkillData.Script.DrvAccel, SkillData.Script.DrvCurve};
			
			for(int i = 0;i < limits.Length;i++)
			{
				limits[i] = new int[limits.Length];
				// Status 40 gives a base of 30 (never below 3); a skill of 10 adds 3 and then 10,
				// giving 43.
				int score = ClampMin(driver.GetStatus(dStId[i])-10, 3);
				int skill = driver.GetSkillValue(sc[i]);
				score += score * skill /100;
				score += skill;
				if(score > 50)
				{
					score = 50 + (score - 50) / 2;
				}
				if(score > RANK_MAX)
				{
					score = RANK_MAX + (score - RANK_MAX) / 2;
				}
				score += carbonus/2;
				score += simPower/2;

				// With bonus of 100 or more the low bound is 60 percent of score; otherwise it is
				// 60 percent of the reduced high bound. Score 53 with bonus 120 gives 31 and 63.
				if(bonus >= 100)
				{
					limits[i][0] = score * 60/100;
					limits[i][1] = score * bonus/100;
				}
				else
				{
					limits[i][1] = score * bonus/100;
					limits[i][0] = limits[i][1] * 60/100;
				}
				limits[i][0] = ClampMin(limits[i][0], 1);
				// The high bound is kept at least one above the low bound, which is at least 1.
				limits[i][1] = ClampMin(limits[i][1], limits[i][0] + 1);
				for(int j = 0;j < limits[i].Length;j++)
				{
					score = limits[i][j];
					if(score/2 < score)
					{
						// Every positive value is cut to about three quarters: 31 becomes 15 + 8 =
						// 23 and 63 becomes 31 + 16 = 47.
						score = score/2 + (score - score/2)/2;
					}
					if(score < score)
					{
						score = score + (score - score) / 2;
					}
					limits[i][j] = score;
				}
				// This keeps the low bound strictly below the high bound after the cut.
				if(limits[i][0] >= limits[i][1])
				{
					limits[i][0] = limits[i][1]-1;
				}
			}
			return limits;
		}

		//	セットアップの緊張調整値
		public int[] GetSetupStatusTension(int tension = 2)
		{
			// Tensions 1 to 4 give 0 to 30, 0 to 95, 30 to 100 and 65 to 100; any other value
			// gives 0 to 100.
			int tensionMin = 0;
			int tensionMax = 100;
			if(tension == 1)
			{
				tensionMin = 0;
				tensionMax = 30;
			}
			if(tension == 2)
			{
				tensionMin = 0;
				tensionMax = 95;
			}
			if(tension == 3)
			{
				tensionMin = 30;
				tensionMax = 100;
			}
			if(tension == 4)
			{
				tensionMin = 65;
				tensionMax = 100;
			}
			return new int[]{tensionMin, tensionMax};
		}

		
		/// <summary>
		/// Estimates an online team's performance from its stored car specs, driver and simulator
		/// values, taking each setup stat at the middle of the driver's tension range.
		/// </summary>
		public int GetPerformancePoint(EntryData entry, OnlineTeam team,
		                               int road, int weather, int temperature, int timezone)
		{
			int bonus = GetSetupBonus(team.car_,  team.driver_,
			                          weather, temperature, timezone);
			int simPower = 0;
			if(entry != null)
			{
				simPower = GetSimulatorPower(entry, team.simulator_);
			}
			int[][] limits = GetSetupStatusRange(team.car_, team.driver_, bonus, simPower);

			int tensionMin = 0;
			int tensionMax = 100;
			if(team.driver_ != null)
			{
				int[] tensionRange = GetSetupStatusTension(team.driver_.tension_);
				tensionMin = tensionRange[0];
				tensionMax = tensionRange[1];
			}

			// The midpoint of the tension range, for example 0 + 95 / 2 = 47 for tension 2, picks
			// a point between the low and high bounds out of 100, and that value is added to the
			// car's spec.
			int speed	= team.carSpeck_[1] + Graph.Easing(limits[0][0], limits[0][1], 100, tensionMin + (tensionMax - tensionMin)/2);
			int accel	= team.carSpeck_[2] + Graph.Easing(limits[1][0], limits[1][1], 100, tensionMin + (tensionMax - tensionMin)/2);
			int curve	= team.carSpeck_[3] + Graph.Easing(limits[2][0], limits[2][1], 100, tensionMin + (tensionMax - tensionMin)/2);
			int aptitude= team.carSpeck_[22 + road];

			// Accel and curve are scaled by the road aptitude percent, curve gets spec 18 as an
			// extra percent, and the three are averaged. For example, speed 200, accel 150 and
			// curve 120 with aptitude 80 and spec 18 of 10 give (200 + 120 + 105) / 3 = 141.
			accel = accel * aptitude/100;							
			curve = curve * aptitude/100;							
			curve = curve + curve * team.carSpeck_[18]/100;	
			return (speed + accel + curve)/3;
		}

		/// <summary>
		/// Uses the same road aptitude and averaging as the other overloads, but from raw car specs
		/// only, with no driver setup range.
		/// </summary>
		public int GetPerformancePoint(Car car,
		                               int road, int weather, int temperature, int timezone)
		{
			int	accel	= car.GetSpeck(2);
			int	curve	= car.GetSpeck(3);
			int	max		= car.GetSpeck(1);
			int aptitude= car.GetSpeck(22 + road);

			accel	= accel * aptitude/100;							
			curve	= curve * aptitude/100;							
			curve	= curve + curve * car.GetSpeck(18)/100;	
			return (max + accel + curve)/3;
		}
		
		public int GetPerformancePoint(EntryData entry, TeamData team,
		                               Car car, Character driver,
		                               int road, int weather, int temperature, int timezone)
		{
			int bonus = GetSetupBonus(car,  driver, weather, temperature, timezone);
			int simPower = 0;
			// Only team id 0 gets its own simulator powers added; every other team uses 0.
			if(team != null && entry != null && team.id_ == 0)//自分
			{
				simPower = GetSimulatorPower(entry, GetSimulatorPowers());//シミュレータ考慮
			}
			int[][] limits = GetSetupStatusRange(car, driver, bonus, simPower);

			int tensionMin = 0;
			int tensionMax = 100;
			if(driver != null)
			{
				int[] tensionRange = GetSetupStatusTension(driver.tension_);
				tensionMin = tensionRange[0];
				tensionMax = tensionRange[1];
			}

			int speed	= car.GetSpeck(1) + Graph.Easing(limits[0][0], limits[0][1], 100, tensionMin + (tensionMax - tensionMin)/2);
			int accel	= car.GetSpeck(2) + Graph.Easing(limits[1][0], limits[1][1], 100, tensionMin + (tensionMax - tensionMin)/2);
			int curve	= car.GetSpeck(3) + Graph.Easing(limits[2][0], limits[2][1], 100, tensionMin + (tensionMax - tensionMin)/2);
			int aptitude= car.GetSpeck(22 + road);

			accel = accel * aptitude/100;							
			curve = curve * aptitude/100;							
			curve = curve + curve * car.GetSpeck(18)/100;	
			return (speed + accel + curve)/3;
		}

		/// <summary>
		/// The prize is five times the opponent's league points, with half of anything above 500
		/// kept, rounded down to a multiple of 50. For example, 150 points give 750, then 625, then
		/// 600.
		/// </summary>
		public int GetMatchRacePrize(OnlineTeam team, CircuitData circuit, int roadType, int weather, int temper, int timezone)
		{
			int money = team.leaguePoint_ * 5;
			
			if(money > 500)
			{
				money = 500 + (money - 500) / 2;
			}
			money = money / 50 * 50;
			return money;
		}

		
		/// <summary>
		/// Places a character in the highest slot holding a character with type_ -1 when recycling.
		/// Otherwise it grows the array to at least 501 slots and uses the last one, and id_ always
		/// matches the slot index.
		/// </summary>
		public void AddCharacter(Character chara, bool recycle = true)
		{
			int id = -1;
			if(recycle)
			{
				for(int i = 0;i < characters_.Length;i++)
				{
					if(characters_[i] != null && characters_[i].type_ == -1)
					{
						id = i;
					}
				}
			}
			if(id == -1)
			{
				// With 10 slots the new array has 501 slots, the character goes to index 500, and
				// slots 10 to 499 stay null.
				id = ClampMin(this.characters_.Length, 500);
				Character[] cl = new Character[id + 1];
				System.Array.Copy(this.characters_, 0, cl, 0, this.characters_.Length);
				this.characters_ = cl;
			}
			this.characters_[id] = chara;
			chara.id_ = id;
		}

		/// <summary>
		/// Same slot reuse as AddCharacter, but a new team always grows the array by exactly one
		/// slot.
		/// </summary>
		public void AddTeam(TeamData team, bool recycle = true)
		{	
			int id = -1;
			if(recycle)
			{
				for(int i = 0;i < teamData_.Length;i++)
				{
					if(teamData_[i] != null && teamData_[i].type_ == -1)
					{
						id = i;
					}
				}
			}
			if(id == -1)
			{
				TeamData[] tlist = new TeamData[teamData_.Length+1];
				System.Array.Copy(teamData_,0, tlist, 0, teamData_.Length);
				teamData_ = tlist;
				id = teamData_.Length-1;
			}
			teamData_[id] = team;
			team.id_ = id;
		}
		
		/// <summary>
		/// Same as AddCharacter, with RANK_MAX as the minimum index for a newly grown slot.
		/// </summary>
		public void AddEntry(EntryData entry, bool recycle = true)
		{
			int id = -1;
			if(recycle)
			{
				for(int i = 0;i < entryData_.Length;i++)
				{
					if(entryData_[i] != null && entryData_[i].type_ == -1)
					{
						id = i;
					}
				}
			}
			if(id == -1)
			{
				id = ClampMin(this.entryData_.Length, RANK_MAX);
				EntryData[] list = new EntryData[id + 1];
				System.Array.Copy(entryData_, 0, list, 0, entryData_.Length);
				entryData_ = list;
			}
			entryData_[id] = entry;
			entry.id_ = id;
		}

		/// <summary>
		/// Draws the gradient row by row with Graph.Easing and the given easing type. Row offset y
		/// - y0 out of h sets the progress, so the last row is at (h - 1) / h; weak devices get a
		/// solid fill in the second color.
		/// </summary>
		public static void FillGradientRect(Graphics g, int x, int y, int w, int h,
                                     		int red1, int green1, int blue1 ,
		                             		int red2, int green2, int blue2,
		                                 	int easing = 0)
		{
			if(BririlinPlugin.IsWeakDrawDevice())
			{
				g.SetColor(red2, green2, blue2);
				g.FillRect(x, y, w, h);
				return;
			}
			
			int y0 = y,y1 = y + h - 1;
			for(; y <= y1;y++)
			{
				int red		= Graph.Easing(red1, red2, h, y - y0, easing);
				int green	= Graph.Easing(green1, green2, h, y - y0, easing);
				int blue	= Graph.Easing(blue1, blue2, h, y - y0, easing);
				g.SetColor(red,green,blue);
				g.FillRect(x, y, w, 1);
			}
		}
	}
}
