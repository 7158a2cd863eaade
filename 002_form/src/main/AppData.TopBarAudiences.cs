/*
 * Runs several game chores that share AppData state: a networked match sync, drawing of top-bar
 * and status widgets, choosing which character fires a support skill, assigning audience
 * characters to race entries, bookkeeping for carpenter offices and construction sites, and timers
 * for item effects. The match sync tries each server step up to three times and saves only after
 * every step succeeds. The drawing methods use the resCom_ and resGame_ sprite sets, and every
 * PushMatrix or PushFont is paired with a Pop before the method returns. The other methods read
 * and change save_, characters_, entryData_, usingItems_ and the map's building lists.
 */
using System.Collections.Generic;
using game;
using game.map;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.lang;
using form;
using data;
using system;
using surface;
using bririlin.unity.system;
using bririlin.unity.graph;
using bririlin.unity.form;
using java.util;
using game.multiplay;
using bririlin.unity.surface;
using bririlin.common.cfg;

namespace main
{

	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Sends the match result, then, when getServerLog is true, pulls the server match log and
		/// the server's value for key "v0". Each step is tried up to three times: a failure is
		/// logged only when Config.PRINT is set, and the third failure is rethrown, which also
		/// skips the save at the end.
		/// </summary>
		public void ConnectMatchRaceUpdate(bool getServerLog = true){
			BririlinService kserv = BririlinService.GetInstance ();
			// Runs once, outside any retry loop, so an exception here stops the method before
			// anything is sent.
			UpdateMatchLog ();
			for (int i = 0; i < 3; i++){
				try {
					SendMatch(false);
					break;
				} catch (System.Exception ex) {
					if (Config.PRINT)
						Log.Info (ex);
					if (i == 2)
						throw ex;
				}
			}
			if (getServerLog) {
				for (int i = 0; i < 3; i++) {
					try {
						UpdateServerMatchLog (false);
						break;
					} catch (System.Exception ex) {
						if (Config.PRINT)
							Log.Info (ex);
						if (i == 2)
							throw ex;
					}
				}
				for (int i = 0; i < 3; i++){
					try {
						// Asks the server for the "v0" value that belongs to this player's friend
						// id.
						GameDataRecord re = new GameDataRecord(kserv.GetFriendIdInt(), 0, true);
						re.Add ("v0");
						re = kserv.ConnectGameData (re);
						// When the record does not exist, nothing changes and the loop still
						// breaks, so this step is not retried.
						if (re.Exist ()) {
							int fameServer = re.GetInteger ("v0");
							// The server value becomes save_.ints[82], minus myScore_ of each log
							// in matchLog_[0] whose decision_ is false. Example: server 500, two
							// such logs scoring 30 and 20, result 450.
							save_.ints[82] = fameServer;
							for (int j = 0; j < matchLog_[0].Count; j++) {
								BattleLog log = matchLog_[0][j];
								if (!log.decision_)
									save_.ints[82] -= log.myScore_;
							}
							// A negative GetLeaguePoint is lifted back by its own size. Example:
							// lpoint -15 gives pointAdd 15, which is added to ints[82] and sent to
							// the server.
							int lpoint = GetLeaguePoint ();
							int pointAdd = 0;
							if (lpoint < 0) {
								pointAdd = -lpoint;
							}
							save_.ints [82] += pointAdd;
							if (pointAdd != 0) {
								// pointAdd is only set when it is positive, so the value sent
								// always has the form "v0+N", for example "v0+15".
								re.Add ("v0", "v0" + (pointAdd >= 0 ? "+" : "-") + System.Math.Abs(pointAdd));
								kserv.ConnectGameData (re);
							}
						}
						break;
					} catch (System.Exception ex) {
						if (Config.PRINT)
							Log.Info (ex);
						if (i == 2)
							throw ex;
					}
				}
			}
			// Reached only when none of the retried steps ran out of attempts.
			SaveGame(false, true);
		}

		/// <summary>
		/// Draws a circuit's icon and, when name is true, its place label. For entries of type 1 or
		/// 7 that are world entries, it uses the country icon (unless that is -1) and the country
		/// name.
		/// </summary>
		public void DrawCircuitIcon(Graphics g, int x, int y, EntryData entry, CircuitData circuit, bool name = false)
		{
			int icon = circuit.icon_;
			string place = circuit.place_;
			if (entry != null) {
				if (entry.type_ == 1 || entry.type_ == 7) {
					if (entry.IsWorld ()) {
						if (circuit.countryIcon_ != -1) {
							icon = circuit.countryIcon_;
						}
						place = circuit.country_;
					}
				}
			}
			int[] sp = resCom_.seb [32].GetSprite (0);
			// The sprite sheet holds 8 icons per row, with cells of sp[4] by sp[5]. Example: icon
			// 19 is column 3, row 2.
			int imgX = icon % 8;
			int imgY = icon / 8;
			g.DrawImage(resCom_.img[sp[1]], x, y, imgX * sp[4], imgY * sp[5], sp[4], sp[5]);

			if (name) {
				// The outline width is a static Graphics setting, so it is saved and put back to
				// avoid changing later text drawing.
				float w = Graphics.GetOutlineWidth ();
				Graphics.SetOutlineWidth (0.5f);
				g.PushFont (7);
				g.SetColor (243, 244, 204);
				g.DrawStringBold (place, x + 15.5f, y + 3.8f, Graphics.GetColorOfRGB (41, 41, 68));
				g.PopFont ();
				Graphics.SetOutlineWidth (w);
			}
		}

		/// <summary>
		/// Picks the label the same way DrawCircuitIcon does. The base 15.5 matches the text offset
		/// used there, so both methods must change together.
		/// </summary>
		public float GetCircuitIconWidth(Graphics g, EntryData entry, CircuitData circuit, bool name = false)
		{
			string place = circuit.place_;
			if (entry != null) {
				if (entry.type_ == 1 || entry.type_ == 7) {
					if (entry.IsWorld ()) {
						place = circuit.country_;
					}
				}
			}
			float result = 15.5f;
			if (name) {
				g.PushFont (7);
				result += g.StringWidthF (place);
				g.PopFont ();
			}
			return result;
		}

        public int GetRetryCost()
        {
            return 50;
        }

		/// <summary>
		/// A negative point means the current GetPoint value is used. barType 0 adds the rank
		/// level, rank gauge, point counter and the money text, and moves the medal block to the
		/// offset (53, 2).
		/// </summary>
		public void DrawTopBar(Graphics g, bool active, int point = -1, int barType = 0)
		{
			GameView gameView = GameView.GetInstance ();
			if (point < 0)
				point = GetPoint ();
			resGame_.DrawSeb (g, 0, 0, 4, barType);
			if (barType == 0) {
				resCom_.DrawSeb (g, 5, 3, 163, 0);
				DrawNumImage (g, 90, save_.ints [53], 46, 2, 0, 4);
				DrawRankGauge (g, 4, 13, 44, save_.ints[61], GetNextRankPoint (-1));
			}

			int mx = 0;
			int my = 0;
			if (barType == 0) {
				mx = 53;
				my = 2;
			}
			int nx = mx + 4;
			g.PushMatrix (Matrix.ScaleTemporary (0.8f, 0.8f));
			DrawMedal(g, nx - 1, my + 1.5f, 0.5f);
			g.PopMatrix ();
			int medal = GetMedal();
			// The medal number shrinks as it gets more digits. It uses 25/(digits*8), limited by
			// ClampMax against 0.92. Example: 4 digits give 25/32 ≈ 0.78.
			float mscale = ClampMax(0.92f, 25f/(Util.GetNumFigures(medal) * 8f));
			g.PushMatrix (Matrix.ScaleTemporary (mscale, mscale));
			DrawNumImage (g, 92, medal, nx + 37, my + 8, 0, 36);
			g.PopMatrix ();

			if (barType == 0) {
				nx = 116;
				g.PushMatrix (Matrix.ScaleTemporary (0.8f, 0.8f));
				resCom_.DrawSeb (g, nx, my + 2, 45);
				g.PopMatrix ();
				g.PushMatrix (Matrix.ScaleTemporary (0.92f, 0.92f));
				DrawNumImage (g, 139, point, nx + 39, my + 2.5f, 0, 4);
				g.PopMatrix ();
			}

			// When active, draws a plus button and registers touch area 50/3 over the medal block.
			// The block is highlighted while CheckTouch reports that area as touched.
			if (active) {
				int bx = mx + 49;
				int by = my + 8;
				resCom_.DrawSebAnchor (g, bx, by, 167, 1, 34);
				if (gameView.CheckTouch (50, 3)) {
					g.SetColor (255, 255, 255, 128);
					g.FillRect (mx, my, 53 + 5, 16);
				}
				GameView.AddTouch (g, 50, mx, my, 53 + 5, 16, 3, TouchOption.Create (FLAG_LOTTEY));
			}

			if (barType == 0) {
				g.PushFont (10);
				// The value in save_.lngs[0] is drawn in red when it is negative and in white
				// otherwise.
				if (save_.lngs [0] >= 0) {
					g.SetColor (Graphics.GetColorOfRGB (255, 255, 255));
				} else {
					g.SetColor (Graphics.GetColorOfRGB (255, 0, 0));
				}
				g.DrawText (form.MyFormBase.YEN (save_.lngs [0]), gameView.GetGameWidth () - 9 - 70, 5, 70, 4);
				g.PopFont ();
			}
		}

		/// <summary>
		/// Draws the rank bar from a left cap (sprite 0), a repeated middle (sprite 1) and a right
		/// cap (sprite 2). A max of 0 or less sets both max and value to 100, so the bar shows
		/// full.
		/// </summary>
		public void DrawRankGauge(Graphics g, float x, float y, int width, int value, int max, int add = 0)
		{
			if (max <= 0)
				max = value = 100;
			Seb seb = resCom_.seb[165];
			Image[] imgs = resCom_.img;
			int h = seb.GetSprite(1)[5];
			int lw = seb.GetSprite(0)[4];
			int rw = seb.GetSprite(2)[4];
			seb.DrawFrame(g, x, y, imgs, 0, -1);
			seb.DrawFrame(g, x + width - rw, y, imgs, 2, -1);
			DrawSebRepeat(g, resCom_, x + lw, y, 165, 1, width - lw - rw);
			// Moves y down so the fill sprite sits vertically centered inside the frame.
			y += (h - seb.GetSprite(3)[5]) / 2;
			int fame = GetNextRankPoint (-1);
			// Once the next rank threshold exists and value+add has reached it, the whole inner
			// width is drawn with sprite 5. The check uses GetNextRankPoint, not the max argument.
			if (fame != -1 && fame <= value + add){
				DrawSebRepeat(g, resCom_, x + lw, y, 165, 5, width - lw - rw);
			} else {
				int fillWidth = 0;
				// The preview fill for value+add (sprite 4) is drawn first, so the fill for the
				// current value (sprite 3) covers its start.
				if (add > 0) {
					fillWidth = Graph.Easing (1, width - lw - rw, max, value + add, 0);
				}
				if (fillWidth > 0){
					DrawSebRepeat(g, resCom_, x + lw, y, 165, 4, fillWidth);
				}
				fillWidth = 0;
				if (value > 0){
					fillWidth = Graph.Easing (1, width - lw - rw, max, value, 0);
				}
				if (fillWidth > 0){
					DrawSebRepeat(g, resCom_, x + lw, y, 165, 3, fillWidth);
				}
			}
		}

		/// <summary>
		/// Draws a gauge box for chip 206, 207 or CHIP_GRAIN_TANK. Each chip picks its own icon,
		/// fill sprite, touch id and item; any other chip leaves these at 0 and item at null.
		/// </summary>
		public void DrawFuelNitroBox(Graphics g, int x, int y, int width, int value, int max, int chip, bool plus, int anchor = 0)
		{
			GameView gameView = GameView.GetInstance ();
			int imgId = 0, sebId = 0, touch = 0;
			ItemData item = null;
			if (chip == 206) {
				imgId = 47;
				sebId = 3;
				touch = 0;
				item = itemData_ [3];
			}
			if (chip == 207) {
				imgId = 48;
				sebId = 4;
				touch = 1;
				item = itemData_ [4];
			}
			if (chip == CHIP_GRAIN_TANK) {
				imgId = 144;
				sebId = 5;
				touch = 2;
				item = itemData_ [5];
			}
			Seb seb = resCom_.seb [166];
            int n = Util.GetNumFigures(max);
            // Makes room for thousands separators. Example: max 12345 has 5 digits plus 1
            // separator, so n is 6, and the minimum width is 13 half-glyphs plus 3 plus both caps.
            // A smaller width is raised to this.
            n += (n - 1) / 3;
            int wm = (int)((n * 2 + 1) * resCom_.seb[102].GetBoundingRect(0)[2] * 0.5f) + 3 + seb.GetSprite(0)[4] + seb.GetSprite(2)[4];
			if (width < wm) {
				width = wm;
			}
			int[] po = Graphics.GetAnchorPosition (x, y, width, seb.GetBoundingRect()[3], anchor);
			int mnWidth = width - seb.GetSprite (0)[4] - seb.GetSprite (2)[4];
			int l = seb.GetSprite(0)[5];
			int poX = po[0];
			int poY = po[1];
			// ベース
			x = poX;
			y = poY;
			seb.DrawFrame(g, x, y, resCom_.img, 0);

			// アイコン
			g.PushMatrix (Matrix.ScaleTemporary (0.67f, 0.67f));
			resGame_.DrawSebAnchor (g, x + 7.5f, y + 6.5f, imgId, 0, 34);
			g.PopMatrix ();

			// ゲージ長さ
			x += seb.GetSprite (0)[4];
			DrawSebRepeat(g, resCom_, x, y, 166, 1, mnWidth);
			int fillWidth = 0;
			if (value > 0){
				// Maps value-1 against max-1, so a value of 1 gives the first step and value ==
				// max fills mnWidth.
				fillWidth = Graph.Easing (1, mnWidth, max - 1, value - 1, 0);
			}
			DrawSebRepeat(g, resCom_, x, y + 2, 166, sebId, fillWidth);
            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
			// Draws the numbers under a half-size matrix, with their position at the right end of
			// the gauge.
			DrawNumFuelMax (g, value, max, x + mnWidth - 2, y + 11, item, 68);
            g.PopMatrix();
			x += mnWidth;
			seb.DrawFrame(g, x, y, resCom_.img, 2);
			if (plus) {
				int bx = x + 6;
				int by = y + 7;
				resCom_.DrawSebAnchor (g, bx, by, 167, 0, 34);
				// With plus set, the whole box becomes touch area 50 with this chip's touch id. It
				// is highlighted after drawing when touched.
				GameView.AddTouch (g, 50, poX, poY, width, l, touch, TouchOption.Create(FLAG_LOTTEY));
			}

			if (plus && gameView.CheckTouch (50, touch)) {
				g.SetColor (255, 255, 255, 128);
				g.FillRect (poX, poY, width, l);
			}
		}

		/// <summary>
		/// Gives every group a chance to trigger, and ignores which character each call picks.
		/// </summary>
		public void SetPutSkillTrigger(params int[] skillIds)
		{
			for (int i = 0; i < groups_.Length; i++) {
				SetPutSkillTrigger (groups_ [i], skillIds);
			}
		}
		public Character SetPutSkillTrigger(Group group, params int[] skillIds)
		{
			return SetPutSkillTrigger (group, group.GetMembers (), skillIds);
		}
		/// <summary>
		/// Tries the skill ids in order and returns the first character picked to use one, or null.
		/// A pick for skills 116, 113 or 117 only reserves the skill with a delay; any other skill
		/// records the time it was used.
		/// </summary>
		public Character SetPutSkillTrigger(Group group, Character[] members, params int[] skillIds){
			long time = GetTimeMillis ();
			Character dri = null;
			if (group != null) {
				dri = group.GetDriver ();
			}
			List<int> reserved = new List<int> ();
			int putMemId = -1;
			// putMemId holds a skill id, not a member: the first reserved skill whose SkillData
			// passes Check(4). While it is set, every skill that passes Check(4) is skipped.
			for (int i = 0; i < members.Length; i++) {
				if (members [i].reservePutSKillId_ != -1 && skillData_ [members [i].reservePutSKillId_].Check (4)) {
					putMemId = members [i].reservePutSKillId_;
					break;
				}
			}
			for (int i = 0; i < skillIds.Length; i++){
				int id = skillIds [i];
				SkillData skill = skillData_ [id];
				// Skill 116 needs a driver whose energy is below max. Skill 113 needs a driver
				// with aura level 3 or less and no delayed aura pending.
				if (id == 116 && (dri == null || dri.energy_ >= dri.GetEnergyMax ()))
					continue;
				if (id == 113 && (dri == null || dri.auraLevel_ > 3 || dri.delayAuraLevel_ != -1))
					continue;
				if (skill.Check (4) && putMemId != -1)
					continue;
				List<int[]> memberRate = new List<int[]>();
				// A candidate must have no reserved skill, the skill must not be debug, and the
				// member's level in it must be above 0. Skill 117 also needs GetNextExp other than
				// -1.
				for (int j = 0; j < members.Length; j++) {
					if (members [j].reservePutSKillId_ != -1)
						continue;
					if (skill.debug_ ||  members [j].skillLevels_ [id] <= 0)
						continue;
					if (id == 117 && members [j].GetNextExp () == -1)
						continue;
					int rate = members [j].GetSkillValue (skill);
					if (rate > 0)
						memberRate.Add(new int[]{members [j].id_, rate});
				}
				// Bubble sort of the candidates by rate, highest first.
				for (int j = 0; j < memberRate.Count - 1; j++) {
					for (int k = memberRate.Count - 1; k > j; k--) {
						if (memberRate [k - 1] [1] < memberRate [k] [1]) {
							Util.ArrayChange (memberRate, k - 1, k);
						}
					}
				}
				// Works out the chance this skill fires: the best member counts fully, the next
				// half, then a quarter, and so on, each at least 1. A member still in its put
				// interval counts 0 but still halves r. Example: rates 40, 30, 20 give 40+15+5 =
				// 60, so a 60% chance.
				int r = 100;
				int rateSum = 0;
				for (int j = 0; j < memberRate.Count; j++) {
					if (!characters_[memberRate[j][0]].CheckPutInterval(skill)){
						memberRate [j] [1] = 0;
					} else {
						rateSum += ClampMin(memberRate[j][1] * r / 100, 1);
					}
					r = (r * 50) / 100;
				}
				// For 113, the chance is cut to 75% once for every aura level above -1, plus one
				// more time. Example: level 1 turns 60 into 45 and then 33.
				if (id == 113 && dri.auraLevel_ != -1) {
					for (int j = 0; j < dri.auraLevel_ + 1; j++) {
						rateSum = (rateSum * 75) / 100;
					}
				}
				// After the chance roll succeeds, one member is drawn with weights equal to the
				// raw rates. Members zeroed for their interval can't be drawn. Example: 40, 30, 20
				// means a roll in [0, 90) that picks the first member below 40.
				if (Util.Random (100) < rateSum) {
					rateSum = 0;
					for (int j = 0; j < memberRate.Count; j++) {
						rateSum += memberRate [j] [1];
					}
					int add = Util.Random (rateSum);
					rateSum = 0;
					for (int j = 0; j < memberRate.Count; j++) {
						rateSum += memberRate [j] [1];
						if (add < rateSum) {
							// Members are looked up in characters_ by their id_.
							Character cha = characters_ [memberRate [j] [0]];
							if (id == 116 || id == 113 || id == 117) {
								cha.reservePutSKillId_ = id;
								cha.reservePutSkillDelay_ = 40 + Util.Random (20);
							} else {
								cha.lastPutSkillTime_[id] = GetTimeMillis();
							}
							return cha;
						}
					}
				}

			}
			return null;
		}
		/// <summary>
		/// Fills each type-0 entry's audiences_ with characters that have flag 128. Races sorted by
		/// level get a progress percentile, and audiences sorted by audienceHope_ get a target
		/// percentile. Slots are filled by closeness to that target, with no repeated character or
		/// hope in one race and at most 3 uses per audience. Then each audience still unused is
		/// forced into some race.
		/// </summary>
		public void CreateAudiences()
		{
			List<EntryData> races = new List<EntryData> ();
			for (int i = 0; i < entryData_.Length; i++) {
				EntryData entry = entryData_ [i];
				if (entry == null)
					continue;
				if (entry.type_ == 0){
					races.Add (entry);
				}
			}
			for (int i = 0; i < races.Count - 1; i++) {
				for (int j = races.Count - 1; j > i; j--) {
					if (races [j - 1].level_ > races [j].level_) {
						Util.ArrayChange(races, j - 1, j);
					}
				}
			}
			List<Character> auds = new List<Character> ();
			for (int i = 0; i < this.characters_.Length; i++) {
				Character chara = this.characters_ [i];
				if (chara == null)
					continue;
				if (chara.Check (128)) {
					auds.Add (chara);
				}
			}
			for (int i = 0; i < auds.Count - 1; i++) {
				for (int j = auds.Count - 1; j > i; j--) {
					if (auds [j - 1].audienceHope_ > auds [j].audienceHope_) {
						Util.ArrayChange(auds, j - 1, j);
					}
				}
			}
			// Row layout: [0] character id, [1] score for the current slot, [2] times used across
			// all entries, [3] target percentile. Example: 5 audiences get targets 0, 20, 40, 60,
			// 80.
			int[][] audCout = new int[auds.Count][];
			for (int i = 0; i < audCout.Length; i++) {
				audCout [i] = new int[5];
				audCout [i] [0] = auds [i].id_;
				audCout [i] [1] = 0;
				audCout [i] [2] = 0;
				audCout [i] [3] = i * 100 / auds.Count;
			}

			// Counts audiences already placed in every entry, not only type-0 races.
			foreach (EntryData entryData in this.entryData_) {
				if (entryData == null)
					continue;
				foreach (int audId in entryData.audiences_) {
					foreach (int[] audCnt in audCout) {
						if (audCnt [0] == audId) {
							audCnt [2]++;
						}
					}
				}
			}

			for (int i = 0; i < races.Count; i++) {
				EntryData entryData = races [i];
				// cat counts the entry's existing audiences that have flag 128. Each one pushes
				// progress 10 points later.
				int cat = 0;
				for (int j = 0; j < entryData.audiences_.Length; j++) {
					if (characters_ [entryData.audiences_ [j]].Check (128)) {
						cat++;
					}
				}
				// The new length is the old count plus 2 or 3, limited by ClampMax against 3.
				// Existing ids are copied to the front, and only the slots after them are filled.
				int audiencesNum = ClampMax (entryData.audiences_.Length + 2 + Util.Random (2), 3);
				int aud0 = entryData.audiences_.Length;
				int[] audiences = new int[audiencesNum];
				System.Array.Copy (entryData.audiences_, 0, audiences, 0, entryData.audiences_.Length);
				entryData.audiences_ = audiences;
				int r = 10;
				for (int j = aud0; j < audiencesNum; j++) {
					int progress = ClampMin(i * 100 / races.Count + cat * 10 - 10, 0);
					for (int k = 0; k < audCout.Length; k++){
						Character audience = characters_[audCout [k] [0]];
						int required = audCout [k] [3];
						audCout [k] [1] = 0;
						if (audCout [k] [2] >= 3)
							continue;
						// The score is 100 minus the distance to the target, with the distance
						// doubled once progress is past the target. Example: progress 30 scores 90
						// against target 40 and 80 against target 20. Audiences used 3 or more
						// times score 0.
						if (progress <= required) {
							audCout [k] [1] = ClampMin (100 - System.Math.Abs (progress - required), 0);
						} else {
							audCout [k] [1] = ClampMin (100 - System.Math.Abs (progress - required) * 2, 0);
						}
					}
					for (int k = 0; k < audCout.Length - 1; k++) {
						for (int m = audCout.Length - 1; m > k; m--) {
							if (audCout [m - 1] [1] < audCout [m] [1]) {
								Util.ArrayChange (audCout, m - 1, m);
							}
						}
					}
					// After sorting by score, the score at position r% is found, and the pick is
					// random among all rows up to the last one with that score. Example: 10 rows
					// with r = 10 look at row 1.
					int across = audCout [audCout.Length * r / 100] [1];
					for (int k = audCout.Length - 1; k >= 0; k--) {
						if (audCout[k][1] == across) {
							across = k;
							break;
						}
					}
					int audInd = Util.Random (across + 1);
					bool chk = true;
					for (int k = 0; k < j; k++) {
						Character audience = characters_ [entryData.audiences_ [k]];
						Character audience2 = characters_ [audCout [audInd] [0]];
						if (audience == audience2 || audience.audienceHope_ == audience2.audienceHope_) {
							chk = false;
						}
					}
					// A pick that repeats a character or audienceHope_ already in this race
					// retries the same slot with r widened by 10. A successful pick resets r to
					// 10.
					if (!chk) {
						j--;
						r += 10;
					} else {
						entryData.audiences_ [j] = audCout [audInd] [0];
						audCout [audInd] [2]++;
						cat++;
						r = 10;
					}
				}
			}
			// Sorts the rows again by target percentile, which gives back the audienceHope_ order
			// they were built in.
			for (int i = 0; i < audCout.Length - 1; i++) {
				for (int j = audCout.Length - 1; j > i; j--) {
					if (audCout [j - 1] [3] > audCout [j] [3]) {
						Util.ArrayChange (audCout, j - 1, j);
					}
				}
			}
			int[] racePower = new int[races.Count];
			for (int i = 0; i < audCout.Length; i++) {
				if (audCout [i] [2] > 0)
					continue;
				Character cha = characters_ [audCout [i] [0]];
				Util.ArrayInit (racePower, 0);
				for (int j = 0; j < races.Count; j++) {
					EntryData ed = races [j];
					bool chk = false;
					foreach (int k in ed.audiences_) {
						if (characters_ [k].audienceHope_ == cha.audienceHope_) {
							chk = true;
						}
					}
					if (chk)
						continue;
					// A race that already has this hope is skipped. A race with fewer than 3
					// audiences weighs 10000. A full race weighs 5000 if any of its audiences is
					// used 2 or more times, otherwise 0.
					int rate = 0;
					if (ed.audiences_.Length < 3) {
						rate = 10000;
					} else {
						foreach (int k in ed.audiences_) {
							foreach (int[] dat in audCout) {
								if (dat [0] == k) {
									if (dat [2] >= 2) {
										rate = 5000;
									}
								}
							}
						}
					}
					if (rate <= 0)
						continue;
					int progress = j * 100 / races.Count;
					int required = audCout [i] [3];
					// The weight is scaled by closeness. The distance is doubled before the target
					// and multiplied by 4 after it. Example: progress 50 against target 40 gives
					// 10000*60/100 = 6000.
					if (progress <= required) {
						rate = rate * ClampMin (100 - System.Math.Abs (progress - required) * 2, 0) / 100;
					} else {
						rate = rate * ClampMin (100 - System.Math.Abs (progress - required) * 4, 0) / 100;
					}
					racePower [j] = rate;
				}
				int add = Util.RandomChoice (racePower);
				EntryData ed2 = races [add];
				// When the chosen race is full, one random audience used 2 or more times is
				// removed from it before this one is added.
				if (ed2.audiences_.Length >= 3) {
					List<int> acc = new List<int> ();
					for (int j = 0; j < ed2.audiences_.Length; j++) {
						foreach (int[] dat in audCout) {
							if (dat [0] == ed2.audiences_ [j]) {
								if (dat [2] >= 2) {
									acc.Add (j);
								}
							}
						}
					}
					int remove = acc [Util.Random (acc.Count)];
					ed2.audiences_ = Util.ArrayRemove (ed2.audiences_, remove);
				}
				ed2.audiences_ = Util.ArrayExpand (ed2.audiences_, ed2.audiences_.Length + 1);
				ed2.audiences_ [ed2.audiences_.Length - 1] = cha.id_;
				foreach (int[] dat in audCout) {
					if (dat [0] == cha.id_) {
						dat [2]++;
					}
				}
			}
			foreach (EntryData entryData in this.entryData_) {
				if (entryData == null || entryData.audiences_.Length == 0)
					continue;
				entryData.SortAudiences ();
			}
			Util.Randomize (JSystem.CurrentTimeMillis ());
		}

		/// <summary>
		/// Shows the max-fans sprite when fans are at max, frame 11 for characters without flag
		/// 128, and otherwise "fan / max". For that last case, every part's width is added up first
		/// so the whole string can be anchored as one piece.
		/// </summary>
		public void DrawFans(Graphics g, float x, float y, Character chara, int fan, float scale = 1, int anchor = -1)
		{
			int sebId = 118;
			Seb seb = resCom_.seb [sebId];
			g.PushMatrix (Matrix.ScaleTemporary (scale, scale));
			if (chara.fans_ >= chara.GetFansMax ()) {
				float sw = resCom_.seb [58].GetBoundingRect ()[2] * scale;
				float[] cp = Graphics.GetAnchorPositionF (x, y, sw, 0, anchor);
				resCom_.DrawSeb (g, cp[0], cp[1] + 0.5f * scale, 58);
			} else if (!chara.Check (128)) {
				float sw = seb.GetBoundingRect (11)[2] * scale;
				float[] cp = Graphics.GetAnchorPositionF (x, y, sw, 0, anchor);
				resCom_.DrawSeb (g, cp[0], cp[1], sebId, 11);
			} else {
				float fw = seb.GetBoundingRect ()[2] * Util.GetNumFigures (fan) * scale;
				float gw = 2 * scale;
				float uw = seb.GetBoundingRect (12)[2] * scale;
				float hw = 2 * scale;
				float vw = seb.GetBoundingRect ()[2] * Util.GetNumFigures (chara.GetFansMax ()) * scale;
				float jpw = 0;
				// Japanese adds a 2-unit gap and the suffix frame 10 after the max.
				if (Language.Japanese ()) {
					jpw = 2 * scale;
				}
				float jw = 0;
				if (Language.Japanese ()) {
					jw = seb.GetBoundingRect (10)[2] * scale;
				}
				float tw = fw + gw + uw + hw + vw + jpw + jw;
				float[] pa = Graphics.GetAnchorPositionF (x, y, tw, 0, anchor);
				DrawNumImage (g, sebId, fan, pa [0], pa [1], 0, 0);
				pa [0] += fw + gw;
				resCom_.DrawSeb (g, pa [0], pa [1], sebId, 12);
				pa [0] += uw + hw;
				DrawNumImage (g, sebId, chara.GetFansMax (), pa [0], pa [1], 0, 0);
				pa [0] += vw + jpw;
				if (Language.Japanese ()) {
					resCom_.DrawSeb (g, pa [0], pa [1] + 1, sebId, 10);
				}
			}
			g.PopMatrix ();
		}

		public void DrawLevel(Graphics g, int x, int y, Car car, int level = -1, int anchor = 0)
		{
			DrawLevel (g, x, y, car, null, null, level, false, anchor);
		}
		public void DrawLevel(Graphics g, int x, int y, CarKit car, int level = -1, int anchor = 0)
		{
			DrawLevel (g, x, y, null, car, null, level, false, anchor);
		}
		public void DrawLevel(Graphics g, int x, int y, Parts car, int level = -1, int anchor = 0)
		{
			DrawLevel (g, x, y, null, null, car, level, false, anchor);
		}
		/// <summary>
		/// The model is not passed on, so only the level argument is drawn and no max badge
		/// appears.
		/// </summary>
		public void DrawLevel(Graphics g, int x, int y, ChipModel model, int level = -1, int anchor = 0)
		{
			DrawLevel (g, x, y, null, null, null, level, false, anchor);
		}
		public void DrawMiniLevel(Graphics g, int x, int y, Car car, int level = -1, int anchor = 0)
		{
			DrawLevel (g, x, y, car, null, null, level, true, anchor);
		}
		public void DrawMiniLevel(Graphics g, int x, int y, Parts parts, int level = -1, int anchor = 0)
		{
			DrawLevel (g, x, y, null, null, parts, level, true, anchor);
		}
		/// <summary>
		/// A level of -1 means the object's own level is used. Parts without a level draw nothing.
		/// Badge 148/66 is centered above the number once level reaches levelMax. mini picks digit
		/// sprite 82 instead of 80.
		/// </summary>
		public void DrawLevel(Graphics g, int x, int y, Car car, CarKit kit, Parts parts, int level = -1, bool mini = false, int anchor = 0)
		{
			int levelMax = -1;
			if (car != null) {
				if (level == -1) {
					level = car.level_;
				}
				levelMax = car.GetLevelMax ();
			} else if (parts != null) {
				if (level == -1) {
					level = parts.level_;
				}
				if (!parts.HasLevel ())
					return;
				levelMax = parts.GetLevelMax ();
			} else if (kit != null) {
				if (level == -1) {
					level = kit.level_;
				}
				levelMax = kit.GetLevelMax ();
			}
			int sebId = mini ? 82 : 80;
			int w = resCom_.seb [sebId].GetBoundingRect () [2];
			int h = resCom_.seb [sebId].GetBoundingRect () [3];
			int width = w * Util.GetNumFigures(level);
			int[] pos = Graphics.GetAnchorPosition (x, y, width, h, anchor);
			if (levelMax != -1 && levelMax <= level) {
				resCom_.DrawSebAnchor (g, pos [0] + width / 2, pos [1] - 1, 148, 66);
			}
			DrawNumImage (g, sebId, level, pos [0], pos [1], 0, 0);
		}

		/// <summary>
		/// Counts carpenter offices on mapFactory_ that are not themselves under construction.
		/// </summary>
		public int GetCarpenters()
		{
			int c = 0;
			for (int i = 0; i < mapFactory_.modelBuildings_[CHIP_CARPENTER_OFFICE].Count; i++) {
				if (!mapFactory_.modelBuildings_ [CHIP_CARPENTER_OFFICE] [i].IsConstructing ()) {
					c++;
				}
			}
			return c;
		}
		/// <summary>
		/// Also requires that the office has no construction site assigned.
		/// </summary>
		public int GetIdleCarpenters()
		{
			int c = 0;
			for (int i = 0; i < mapFactory_.modelBuildings_[CHIP_CARPENTER_OFFICE].Count; i++) {
				Building office = mapFactory_.modelBuildings_ [CHIP_CARPENTER_OFFICE] [i];
				if (!office.IsConstructing () && office.constructionSite_ == null) {
					c++;
				}
			}
			return c;
		}
		/// <summary>
		/// Assigns the building to the nearest idle office on its own map, measured by grid
		/// (Manhattan) distance. A tie keeps the earlier office, and the building stays unassigned
		/// when no office is idle.
		/// </summary>
		public void StartConstruction(Building b)
		{
			if (b == null)
				return;
			Map m = b.map_;
			int dist = int.MaxValue;
			Building office = null;
			for (int i = 0; i < m.modelBuildings_[CHIP_CARPENTER_OFFICE].Count; i++) {
				Building mOffice = m.modelBuildings_ [CHIP_CARPENTER_OFFICE] [i];
				if (mOffice.constructionSite_ != null || mOffice.IsConstructing ()) {
					continue;
				}
				int thisDist = System.Math.Abs (mOffice.mapchip_.GetXi () - b.mapchip_.GetXi ()) + System.Math.Abs (mOffice.mapchip_.GetYi () - b.mapchip_.GetYi ());
				if (thisDist < dist) {
					dist = thisDist;
					office = mOffice;
				}
			}
			if (office != null) {
				office.constructionSite_ = b;
			}
		}
		/// <summary>
		/// Frees every office tied to this site and clears the script of every human in humans_[2]
		/// working there. For sped-up buildings, it also records the end time.
		/// </summary>
		public void EndConstruction(Building b)
		{
			Map m = b.map_;
			if (m.modelBuildings_ == null)
				return;
			for (int i = 0; i < m.modelBuildings_[CHIP_CARPENTER_OFFICE].Count; i++) {
				Building mOffice = m.modelBuildings_ [CHIP_CARPENTER_OFFICE] [i];
				if (mOffice.constructionSite_ == b) {
					mOffice.constructionSite_ = null;
				}
			}
			for (int i = 0; i < humans_ [2].Size (); i++) {
				Human man = (Human)humans_ [2].ElementAt (i);
				if (man.GetConstructionSite () == b) {
					man.ClearScript ();
				}
			}
			if (b.speedUp_) {
				b.speedUpLastTime_ = GetTimeMillis ();
			}
		}

		/// <summary>
		/// An entry holds [0] item id, [1] start time and [2] total duration. Using the item again
		/// adds useTime_ without moving the start. Example: two uses of 600000 run 1200000 from the
		/// first use. Items with useTime_ -1 are ignored.
		/// </summary>
		public void AddUsingItem(int itemId)
		{
				ItemData item = itemData_ [itemId];
				if (item.useTime_ != -1) {
					long[] use = GetUsingItem(itemId);
					if (use == null) {
						use = new long[10];
						use [0] = itemId;
						use [1] = GetTimeMillis ();
						usingItems_.Add (use);
					}
					use [2] += item.useTime_;
				}
		}

		public long[] GetUsingItem(int itemId)
		{
			for (int i = 0; i < usingItems_.Count; i++) {
				if (usingItems_ [i] [0] == itemId) {
					return usingItems_ [i];
				}
			}
			return null;
		}

		public void UpdateUsingItems(bool popup = true)
		{
			// Walks backwards so RemoveAt does not skip the next entry. An effect ends once
			// elapsed time reaches its total duration, with an optional popup naming the item.
			for (int i = usingItems_.Count - 1; i >= 0; i--) {
				long[] use = usingItems_ [i];
				long t = GetTimeMillis () - use [1];
				if (t >= use [2]) {
					if (popup) {
						AddPopupMessage (0, Language.LT ("<co=60,100,200><0></co>の効果が切れました", itemData_ [use [0]].name_));
					}
					usingItems_.RemoveAt (i);
				}
			}
		}
		/// <summary>
		/// True only when the top form has id 5 and, seen as a SubForm, reports IsMenu.
		/// </summary>
		public bool IsTopMenu()
		{
			FormBase ui = FormManager.GetInstance ().GetTopForm ();
			if (ui.GetId () == 5) {
				if (((SubForm)ui).IsMenu ()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same test as IsTopMenu, applied to every open form.
		/// </summary>
		public bool IsContainsMenu()
		{
			FormManager mgr = FormManager.GetInstance ();
			for (int i = 0; i < mgr.GetFormsNum (); i++) {
				FormBase ui = mgr.GetForm (i);
				if (ui.GetId () == 5) {
					if (((SubForm)ui).IsMenu ()) {
						return true;
					}
				}
			}
			return false;
		}

		public TeamData GetTeam(int teamId)
		{
			// -1 and ids past the end of teamData_ give null.
			if (teamId == -1)
				return null;
			if (teamId < teamData_.Length) {
				return teamData_ [teamId];
			}
			return null;
		}

		// type == 3, 9, 1何か
		public int GetEvolutionCost(DataPack data)
		{
			// Type 3 reads a Car, 9 a CarKit and 1 a Parts; any other type costs 0.
			// GetEvolutionTime uses the same mapping.
			if (data.type_ == 3) {
				return data.Get<Car> ().GetEvolutionCost();
			}
			if (data.type_ == 9) {
				return data.Get<CarKit> ().GetEvolutionCost();
			}
			if (data.type_ == 1) {
				return data.Get<Parts> ().GetEvolutionCost();
			}
			return 0;
		}
		public long GetEvolutionTime(DataPack data)
		{
			if (data.type_ == 3) {
				return data.Get<Car> ().GetEvolutionTime();
			}
			if (data.type_ == 9) {
				return data.Get<CarKit> ().GetEvolutionTime();
			}
			if (data.type_ == 1) {
				return data.Get<Parts> ().GetEvolutionTime();
			}
			return 0;
		}

		public void UpdateEvolutionTouchGuide()
		{
			// Does nothing unless something can evolve. Otherwise it shows touch guide 22 and
			// resets save_.ints[94] to 0.
			if (GetEvolutionable() <= 0)
				return;
			SetTouchGuide (22);
			save_.ints [94] = 0;

		}
	}
}
