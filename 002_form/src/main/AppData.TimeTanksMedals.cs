/*
 * Game-state helpers for a partial AppData class: synthesis experience and cost, affordability
 * checks, small HUD sprites, map and map-chip loading, time and calendar formatting, routing
 * lookups on the factory map, shared resource tanks, medals and points. The tank helpers split one
 * amount across a factory tank kept in save_.ints and the matching buildings in mapFactory_, and
 * fuel, nitro, grain and point changes then restart a gauge animation on frmGame_. Several helpers
 * return static buffers that are overwritten on each call. Times are game time from GetTimeMillis,
 * which adds a saved offset outside the title form.
 */
using System;
using System.Linq;
using global::data;
using form;
using game;
using game.map;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using global::java.lang;
using global::java.util;
using system.billing.ui;
using system.coin;

namespace main
{
	public partial class AppData : bririlin.unity.ui.SaveRecorder
	{
		/// <summary>
		/// Returns the experience gained by synthesising the material in data, or 0 when data is
		/// null. A compatibility rank of 1 or more uses RANK_MAX as the percentage, 0 uses 100% and
		/// negative values use 50%. Cars (type 3) and car kits (type 9) also pay back the
		/// experience of their past levels, at a falling rate. Parts (type 1) are handled the same
		/// way. Items (type 4) give only their fixed value, and -1 means none.
		/// </summary>
		public int GetComposeExp(Car car, Parts parts, DataPack data)
		{
			if (data == null)
			{
				return 0;
			}
			int rank_x = GetComposeCompatible(car, parts, data);
			if (rank_x >= 1)
			{
				rank_x = RANK_MAX;
			}
			else
			{
				if (rank_x == 0)
				{
					rank_x = 100;
				}
				else
				{
					if (rank_x <= -1)
					{
						rank_x = 50;
					}
				}
			}
			int exp = 0;
			int rank = 0;
			if (data.type_ == 3 || data.type_ == 9)
			{
				CarData carData = null;
				int level = 1;
				if (data.type_ == 3)
				{
					Car c = data.Get<Car>();
					rank = c.grade_;
					level = c.level_;
					carData = c.GetData();
				}
				else if (data.type_ == 9)
				{
					CarKit kit = data.Get<CarKit>();
					rank = kit.grade_;
					level = kit.level_;
					carData = kit.car_;
				}
				// The base experience is scaled by rank_x percent. For example, a base of 200 with
				// rank 0 stays at 200, and with rank -1 it becomes 100.
				exp = carData.GetComposeExp(rank) * rank_x / 100;
				int per = 100;
				// Levels 1 and 2 refund at 100%, levels 3 and 4 at 60%, and level 5 onward at 30%,
				// because per changes only after step i has been added. A level-6 car therefore
				// adds 100% of levels 1 and 2, 60% of levels 3 and 4, and 30% of level 5.
				for (int i = 1; i < level; ++i)
				{
					exp += carData.GetNextExp(i) * per / 100;
					if (i == 2)
					{
						per = 60;
					}
					if (i == 4)
					{
						per = 30;
					}
				}
				// The material car's own SyntheticBonus skill is applied before the player-wide
				// bonuses below, so the bonuses compound.
				exp += exp * carData.GetSkillValue(SkillData.Script.SyntheticBonus) / 100;
			}
			else
			{
				if (data.type_ == 1)
				{
					Parts parts2 = data.Get<Parts>();
					exp += parts2.GetComposeExp() * rank_x / 100;
					int per = 100;
					for (int i = 1; i < parts2.level_; ++i)
					{
						exp += parts2.GetNextExp(i) * per / 100;
						if (i == 2)
						{
							per = 60;
						}
						if (i == 4)
						{
							per = 30;
						}
					}
				}
				else
				{
					if (data.type_ == 4)
					{
						ItemData item = data.Get<ItemData>();
						if (item.composeExperience_ != -1)
						{
							exp = item.composeExperience_ * rank_x / 100;
						}
					}
				}
			}
			// The player's SyntheticBonus skill and the percentage in save_.ints[130] each add a
			// share of the running total. The result is then truncated down to a multiple of 5, so
			// 123 becomes 120.
			exp += exp * GetSkillValue(SkillData.Script.SyntheticBonus) / 100;
			exp += exp * save_.ints[130] / 100;
			exp = exp / 5 * 5;
			return exp;
		}
		/// <summary>
		/// Returns the synthesis cost in money. With parts set, the cost depends on the target
		/// part's level and the material type. Otherwise, with car set, it depends on the car's
		/// level and the material. The cost grows quadratically with level_x (level minus 1): for
		/// parts at level 3, level_x is 2, which adds 10*2 + 4*2*2 = 36 to the base. The result is
		/// rounded by Util.GetRoundValue and never falls below 1.
		/// </summary>
		public int GetComposeCost(Car car, Parts parts, DataPack data)
		{
			if (data == null)
			{
				return 0;
			}
			float temp = 0.0f;
			if (parts != null)
			{
				int level_x = parts.level_ - 1;
				if (data.type_ == 1)
				{
					Parts comp = data.Get<Parts>();
					temp = (RANK_MAX + level_x * 10 + level_x * level_x * 4) *
						   (1.0f + comp.GetData().GetValue(0) / 6.0f);
				}
				else
				{
					if (data.type_ == 4)
					{
						ItemData item_el = data.Get<ItemData>();
						temp = (EVENT_DESIGNER_DECIDE_A + level_x * 10 + level_x * level_x * 2) *
							   (1.0f + item_el.GetValue() / 6.0f);
						// Items without bit 4 set cost a third of the computed amount.
						if (!item_el.Check(1 << 4))
						{
							temp /= 3;
						}
					}
				}
			}
			else
			{
				if (car != null)
				{
					if (data == null)
					{
						return 0;
					}
					int level_x = car.level_ - 1;
					if (data.type_ == 3 || data.type_ == 9)
					{
						int grade = 1;
						if (data.type_ == 3)
						{
							// The material's GetValue(0) sets the multiplier, 1 + grade/5. Car
							// kits read it from the kit's data.
							grade = data.Get<Car>().GetData().GetValue(0);
						}
						else
						{
							grade = data.Get<CarKit>().GetData().GetValue(0);
						}
						temp =
							(EVENT_DESIGNER_DECIDE_A + level_x * 10 + level_x * level_x * 5) * (1.0f + grade / 5.0f);
					}
					else
					{
						if (data.type_ == 4)
						{
							ItemData item_el = data.Get<ItemData>();
							temp = (EVENT_MOVING2_CALL_NG + level_x * 10 + level_x * level_x * 3) *
								   (1.0f + item_el.GetValue() / 5.0f);
							if (!item_el.Check(1 << 4))
							{
								temp /= 3;
							}
						}
					}
				}
			}
			// The fractional cost is truncated to long before rounding. When no branch matched,
			// temp is 0 and the result is 1.
			return (int)ClampMin(Util.GetRoundValue((long)temp), 1L);
		}
		/// <summary>
		/// Any price of 0 or below is always affordable. Otherwise the price is compared with the
		/// money held in save_.lngs[0].
		/// </summary>
		public bool CheckMoney(long price)
		{
			if (price <= 0 || price <= save_.lngs[0])
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Points use the same rule as CheckMoney: a cost of 0 or below always passes, otherwise it
		/// is checked against the current points.
		/// </summary>
		public bool CheckPoint(int point)
		{
			if (point <= 0 || point <= GetPoint())
			{
				return true;
			}
			return false;
		}
		public bool CheckMedal(int medal)
		{
			if (medal <= 0 || medal <= GetMedal())
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Draws sprite 16 of resCom_ scaled about the origin. Anchor 0 draws unanchored with a
		/// 3-pixel x offset, and any other anchor uses the anchored variant. The pushed matrix must
		/// be popped before returning, or later drawing would stay scaled.
		/// </summary>
		public void DrawNew(Graphics g, float x, float y, int anchor = 0, float scale = 0.67f)
		{
			g.PushMatrix(Matrix.Scale(scale, scale, 0, 0));
			if (anchor == 0)
			{
				resCom_.DrawSeb(g, x + 3, y, 16, 0);
			}
			else
			{
				resCom_.DrawSebAnchor(g, x, y, 16, 0, anchor);
			}
			g.PopMatrix();
		}

		public void DrawConnecting(Graphics g, int x, int y) {
			DrawConnecting(g, x, y, false);
		}

		/// <summary>
		/// Draws the connecting indicator and advances connectFrame_ by one on every call,
		/// including simple mode. The base sprite changes frame every 12 calls. The top sprite bobs
		/// one pixel every 6 calls and cycles through three frames every 2 calls. Simple mode draws
		/// only the static piece at y+11. Nothing is drawn, and the counter does not advance, while
		/// resConnect_ is null.
		/// </summary>
		public void DrawConnecting(Graphics g, int x, int y, bool simple)
		{
			if (resConnect_ == null)
			{
				return;
			}
			if (!simple)
			{
				resConnect_.DrawSeb(g, x, y, 0, (connectFrame_ / 12) % 2);
			}
			resConnect_.DrawSeb(g, x, y + 11, 2);
			if (!simple)
			{
				resConnect_.DrawSeb(g, x, y - 5 - (connectFrame_ / 6) % 2, 1,
					(connectFrame_ / 2) % 3);
			}
			++connectFrame_;
		}

		public string GetTeamName()
		{
			return GetTeamName(save_.strs[0]);
		}

		/// <summary>
		/// Prefixes picture tags to the name for each of items 185 and 186 that is in stock. The
		/// tag for 186 is added last, so when both are held it appears first:
		/// "&lt;pic=pltwpn&gt;&lt;pic=gldwpn&gt;name".
		/// </summary>
		public string GetTeamName(string name)
		{
			if (itemData_[185].GetStock() > 0)
			{
				name = "<pic=gldwpn>" + name;
			}
			if (itemData_[186].GetStock() > 0)
			{
				name = "<pic=pltwpn>" + name;
			}
			return name;
		}
		/// <summary>
		/// Builds a Map from the named file in the "map" archive. A file name containing "factory"
		/// marks the map as a factory map. With init set, the map is built through Init; otherwise
		/// it goes through LoadMap. The archive is closed in the finally block even when loading
		/// throws, and the exception still reaches the caller.
		/// </summary>
		public Map LoadMap(string file, bool init = false, EntryData entry = null)
		{
			Map map = null;
			bririlin.unity.util.JarInflater jar = null;
			try
			{
				jar = new bririlin.unity.util.JarInflater("map");
				map = new Map(file, file.Contains("factory"));
				if (init)
				{
					map.Init(jar.GetData(file), entry);
				}
				else
				{
					map.LoadMap(jar.GetData(file), entry);
				}
			}
			finally
			{
				if (jar != null)
				{
					jar.Close();
				}
				jar = null;
			}
			return map;
		}

		/// <summary>
		/// Replaces the map chip resources for a map. The previous resChip_[2][0] and every
		/// resChip_[1] slot are disposed before being replaced, so their old resources are released
		/// first.
		/// </summary>
		public void LoadMapResource(Map map)
		{
			bririlin.unity.util.JarInflater zip = null;
			if (resChip_[2][0] != null)
			{
				resChip_[2][0].Dispose();
			}
			try
			{
				// ローカルに保存しているJarファイルを読み込む
				zip = new bririlin.unity.util.JarInflater(RecordStore.ReadRecord(1, 16));
				resChip_[2][0] = new ResourceManager(string.Empty, null,
					null,
					null,
					null,
					null,
					null
				);
				resChip_[2][0].LoadReady(zip);
				// Tire images are named with two zero-padded digits, so tire 3 loads "03.gif". The
				// file list must be set between LoadReady and LoadStart, while the archive is
				// still open.
				string[] file = new string[] {Format(map.tire_[0], 2, '0') + ".gif", Format(map.tire_[1], 2, '0') + ".gif"};
				resChip_[2][0].SetLoadFileList(0, file);
				resChip_[2][0].LoadStart(zip, 3);
			}
			finally
			{
				if (zip != null)
				{
					zip.Close();
				}
				zip = null;
			}
			for (int i = 0; i < resChip_[1].Length; ++i)
			{
				if (resChip_[1][i] != null)
				{
					resChip_[1][i].Dispose();
				}
				// Each road slot i loads "img" plus map.GetRoad(i) plus ".inf" from record store
				// entry (1, 17).
				resChip_[1][i] = new ResourceManager("img" + map.GetRoad(i) + ".inf", null, null, null, null, null, null);
				resChip_[1][i].Load(RecordStore.ReadRecord(1, 17), 3);
			}
		}

		/// <summary>
		/// Returns the clock time plus the offset saved in save_.lngs[3]. The offset is skipped
		/// while the title form is current or before save_ exists, so the title screen sees the
		/// unshifted clock.
		/// </summary>
		public static long GetTimeMillis()
		{
			AppData appData = GetInstance();
			long result = ClockTime.GetTime();
			if (appData.save_ != null)
			{
				FormManager formManager = FormManager.GetInstance();
				bririlin.unity.form.FormBase current = formManager.GetCurrentForm();
				if (current != appData.frmTitle_)
				{
					result += appData.save_.lngs[3];
				}
			}
			return result;
		}
		public static string GetTimeText(long time)
		{
			return GetTimeText(time, false);
		}
		/// <summary>
		/// Formats a duration in milliseconds. Negative values become 0. For example, 90061000 ms
		/// splits into 1 day, 1 hour, 1 minute and 1 second. Digital mode gives "1d 01:01:01".
		/// Otherwise only the largest unit and the next one are shown, and the second is left out
		/// when it is zero, giving "1日1時間". Below one minute the seconds are always written, even
		/// when 0.
		/// </summary>
		public static string GetTimeText(long time, bool digital)
		{
			if (time < 0)
			{
				time = 0;
			}
			time /= 1000;
			string text = string.Empty;
			long sec = time % 60;
			time /= 60;
			long min = time % 60;
			time /= 60;
			long hur = time % 24;
			time /= 24;
			long day = time;
			if (digital)
			{
				string result = null;
				result = StringUtil.FormatString(java.lang.JString.ValueOf(hur), 2, '0') + ":" + StringUtil.FormatString(java.lang.JString.ValueOf(min), 2, '0') +
						 ":" + StringUtil.FormatString(java.lang.JString.ValueOf(sec), 2, '0');
				if (day > 0)
				{
					result = day + "d " + result;
				}
				return result;
			}
			if (day > 0)
			{
				text += Language.LT("<0>日", day);
				if (hur > 0)
				{
					text += Language.LT("<0>時間", hur);
				}
			}
			else
			{
				if (hur > 0)
				{
					text += Language.LT("<0>時間", hur);
					if (min > 0)
					{
						text += Language.LT("<0>分", min);
					}
				}
				else
				{
					if (min > 0)
					{
						text += Language.LT("<0>分", min);
						if (sec > 0)
						{
							text += Language.LT("<0>秒", sec);
						}
					}
					else
					{
						text += Language.LT("<0>秒", sec);
					}
				}
			}
			return text;
		}
		/// <summary>
		/// Formats a duration using at most unitMax units, counted from the first non-zero unit. A
		/// remainder left below the last shown unit rounds that unit up. Without useDay, days are
		/// folded into hours. With fig, every unit after the first is shown, including zeros,
		/// padded to two characters with fill. Otherwise zero units are skipped, although a zero
		/// duration still prints as seconds. Languages other than Japanese get a space between
		/// units.
		/// </summary>
		public static string GetTimeTextUnit(long time, bool useDay = false, int unitMax = 1, bool fig = false, char fill = ' ')
		{
			if (time < 0)
			{
				time = 0;
			}
			int frames = bririlin.unity.ui.IApplication.GetCurrentApp().GetTotalFrames();
			time /= 1000;
			// The unit tables are static and built once, and cal and self are cleared on every
			// call. The results do not depend on earlier calls, but the buffers are shared between
			// them.
			if (GetTimeTextUnit_Cal == null)
			{
				GetTimeTextUnit_Cal = new int[4];
				GetTimeTextUnit_Times = new long[4];
				GetTimeTextUnit_Mul = new long[] { 24l * 60 * 60, 60 * 60, 60, 1 };
				GetTimeTextUnit_Unit = new string[] {
					Language.LT("<0>日", string.Empty),
					Language.LT("<0>時間", string.Empty),
					Language.LT("<0>分", string.Empty),
					Language.LT("<0>秒", string.Empty)
				};
			}
			int[] cal = GetTimeTextUnit_Cal;
			var self = GetTimeTextUnit_Times;
			var mul = GetTimeTextUnit_Mul;
			var unit = GetTimeTextUnit_Unit;
			Util.ArrayInit(cal, 0);
			Util.ArrayInit(self, 0L);
			if (!useDay)
			{
				mul[0] = 0;
			}
			else
			{
				mul[0] = 24l * 60 * 60;
			}
			// cal[i] holds the whole count of unit i, and self[i] holds the seconds still left
			// when unit i was reached. A unit whose multiplier is 0 stays at 0.
			for (int i = 0; i < cal.Length; ++i)
			{
				if (mul[i] == 0)
				{
					continue;
				}
				cal[i] = (int)(time / mul[i]);
				self[i] = time;
				time = time % mul[i];
			}
			int len = 0;
			// Repeats until the last shown unit leaves no remainder. For example, 3570 s (59 min
			// 30 s) with unitMax 1 gives 59 minutes with 3570 > 3540, so minutes become 60. Since
			// 60*60 reaches one hour, the hour count is raised and minutes are cleared. The next
			// pass finds 1 hour with 3570 not above 3600 and stops, so the result is "1時間".
			while (true)
			{
				len = 0;
				bool adjust = true;
				for (int i = 0; i < cal.Length; ++i)
				{
					if (len == 0 && cal[i] <= 0)
					{
						continue;
					}
					++len;
					if (len == unitMax)
					{
						if (self[i] > (cal[i] * mul[i]))
						{
							++cal[i];
							if (i > 0 && mul[i - 1] > 0 && (cal[i] * mul[i]) >= mul[i - 1])
							{
								++cal[i - 1];
								cal[i] = 0;
								self[i] = 0;
							}
							adjust = false;
						}
						break;
					}
				}
				if (adjust)
				{
					break;
				}
			}
			string text = string.Empty;
			len = 0;
			for (int i = 0; i < cal.Length; ++i)
			{
				// The first unit is skipped while it is zero, except seconds when nothing has been
				// written yet. With fig, every later unit is written even when zero.
				if (len > 0 && fig)
				{
					// NOP
				}
				else
				{
					if (len == 0 && i == (cal.Length - 1))
					{
						// NOP
					}
					else
					{
						if (cal[i] == 0)
						{
							continue;
						}
					}
				}
				if (!Language.Japanese() && text.Length > 0)
				{
					text += " ";
				}
				if (len > 0 && fig)
				{
					text += Language.LT(unit[i], Format(cal[i], 2, fill));
				}
				else
				{
					text += Language.LT(unit[i], cal[i]);
				}
				++len;
				if (unitMax <= len)
				{
					break;
				}
			}
			return text;
		}
		// 時間を構成する単位毎の値
		public static int[] GetTimeElements(long time)
		{
			if (time < 0)
			{
				time = 0;
			}
			var r = getTimeElements_result;
			r[0] = (int)(time % 1000);
			time /= 1000;
			r[1] = (int)(time % 60);
			time /= 60;
			r[2] = (int)(time % 60);
			time /= 60;
			r[3] = (int)(time % 24);
			time /= 24;
			r[4] = (int)time;
			return r;
		}
		// 日時を得る
		// inは、配列の再利用
		public int[] GetCalendar(int[] inAry = null, bool currentTimeZone = false)
		{
			return GetCalendar(inAry, GetTimeMillis(), currentTimeZone);
		}
		// 日時を得る
		// 「0=年、1=月、2=日、3=曜日、4=時、5=分、6=秒、7=ミリ秒」が要素
		// 月は頭が1月、曜日は頭が日曜日
		// timeは、基準となる時刻
		public int[] GetCalendar(long time, bool currentTimeZone = false)
		{
			return GetCalendar(null, time, currentTimeZone);
		}
		/// <summary>
		/// Fills inAry with the eight calendar fields, or uses the shared getCalendar_result when
		/// inAry is null. Callers that keep the shared array will see it change on the next call. A
		/// supplied array needs at least 8 elements. DAY_OF_WEEK and MONTH are shifted so that both
		/// count from 0 and 1 as described above.
		/// </summary>
		public int[] GetCalendar(int[] inAry, long time, bool currentTimeZone = false)
		{
			if (time < 0)
			{
				time = 0;
			}
			JTimeZone tz = JTimeZone.GetTimeZone(sysSave_.strs[5]);
			JCalendar calendar = JCalendar.GetInstance(tz);
			calendar.SetTime(new JDate(time));
			int year = calendar.Get(JCalendar.YEAR);
			int month = calendar.Get(JCalendar.MONTH) + 1;
			int day = calendar.Get(JCalendar.DATE);
			int dayOfWeek = calendar.Get(JCalendar.DAY_OF_WEEK) - 1;
			int hour = calendar.Get(JCalendar.HOUR_OF_DAY);
			int minute = calendar.Get(JCalendar.MINUTE);
			int second = calendar.Get(JCalendar.SECOND);
			int ms = calendar.Get(JCalendar.MILLISECOND);
			if (getCalendar_result == null)
			{
				getCalendar_result = new int[8];
			}
			if (inAry == null)
			{
				inAry = getCalendar_result;
			}
			inAry[0] = year;
			inAry[1] = month;
			inAry[2] = day;
			inAry[3] = dayOfWeek;
			inAry[4] = hour;
			inAry[5] = minute;
			inAry[6] = second;
			inAry[7] = ms;
			return inAry;
		}
		// 日時をUNIX時刻で得る
		public long GetCalendarTime(int year, int month = 1, int day = 1, int hour = 0, int minute = 0, int second = 0, int ms = 0,
			bool currentTimeZone = false)
		{
			JTimeZone tz = JTimeZone.GetTimeZone(sysSave_.strs[5]);
			JCalendar calendar = JCalendar.GetInstance(tz);
			calendar.SetTime(new JDate(GetTimeMillis()));
			calendar.Set(JCalendar.YEAR, year);
			calendar.Set(JCalendar.MONTH, month - 1);
			calendar.Set(JCalendar.DATE, day);
			calendar.Set(JCalendar.HOUR_OF_DAY, hour);
			calendar.Set(JCalendar.MINUTE, minute);
			calendar.Set(JCalendar.SECOND, second);
			calendar.Set(JCalendar.MILLISECOND, ms);
			return (long)calendar.GetTimeInMillis();
		}
		/// <summary>
		/// Finds the tile of a multi-tile chip on map that is cheapest to reach from the route map.
		/// It first climbs to the parent chip, whose coordinates are the far corner, so the
		/// footprint extends width-1 and height-1 back from it. Each tile's neighbours are scored
		/// as edge cost plus node cost. Only neighbours with non-negative edge cost and node flag
		/// bit 0 set are considered. The DFS costs are tried first, and the Dijkstra costs only
		/// when DFS finds nothing.
		/// </summary>
		public MapChipF GetLowestMapChip(Map map, RouteMap nodeMap, int xi, int yi)
		{
			MapChipF mcf = (MapChipF)map.mapchips_[yi][xi][0];
			if (mcf == null)
			{
				return null;
			}
			mcf = mcf.GetParent();
			xi = mcf.GetXi();
			yi = mcf.GetYi();
			int width = 1;
			int height = 1;
			if (mcf != null)
			{
				ChipModel model = mcf.GetModel();
				width = model.sizeWidth_;
				height = model.sizeHeight_;
			}
			int _xi = xi - (width - 1);
			int _yi = yi - (height - 1);
			foreach (int i in new int[] { nodeMap.NROUTE_DFS, nodeMap.NROUTE_DIJKSTRA })
			{
				int nearestCost = int.MaxValue;
				MapChipF nearestMc = null;
				for (int y = 0; y < height; ++y)
				{
					for (int x = 0; x < width; ++x)
					{
						mcf = (MapChipF)map.mapchips_[_yi + y][_xi + x][0];
						if (mcf == null)
						{
							continue;
						}
						for (int _i = 0; _i < mcf.neighborRouteCost_[i].Length; ++_i)
						{
							if (mcf.neighborRouteCost_[i][_i] < 0)
							{
								continue;
							}
							int _xi_ = mcf.GetXi() + DIRECT1[_i][0];
							int _yi_ = mcf.GetYi() + DIRECT1[_i][1];
							RouteNode nearestNode = nodeMap.Route[_yi_][_xi_];
							if ((nearestNode.flag_ & 1) == 0)
							{
								continue;
							}
							// The sum is taken in long and capped at int.MaxValue, so a large node
							// cost cannot wrap to a negative value and win.
							int nodeCost = (int)ClampMax(mcf.neighborRouteCost_[i][_i] + (long)nearestNode.cost_, int.MaxValue);
							if (nodeCost < nearestCost)
							{
								nearestCost = nodeCost;
								nearestMc = mcf;
							}
						}
					}
				}
				if (nearestMc != null)
				{
					return nearestMc;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the cheapest reachable route node next to tile (x, y) of mapFactory_, scored as
		/// edge cost plus node cost. A routeType of -1 tries DFS and then Dijkstra, stopping at the
		/// first type that finds a node. The shared getNearNeighborNode_list holds the route types
		/// to try. The result is null when the tile has no chip or no neighbour qualifies.
		/// </summary>
		public RouteNode GetNearNeighborNode(RouteMap nodeMap, int x, int y, int routeType = -1)
		{
			int routeCount = 1;
			int[] list = getNearNeighborNode_list;
			list[0] = routeType;
			if (routeType == -1)
			{
				routeCount = 2;
				list[0] = nodeMap.NROUTE_DFS;
				list[1] = nodeMap.NROUTE_DIJKSTRA;
			}
			for (int i = 0; i < routeCount; ++i)
			{
				int nearestCost = int.MaxValue;
				RouteNode nearestNode = null;
				int _i = list[i];
				MapChipF mcf = (MapChipF)mapFactory_.mapchips_[y][x][0];
				if (mcf == null)
				{
					continue;
				}
				for (int _i_ = 0; _i_ < mcf.neighborRouteCost_[_i].Length; ++_i_)
				{
					if (mcf.neighborRouteCost_[_i][_i_] < 0)
					{
						continue;
					}
					int _xi = x + DIRECT1[_i_][0];
					int _yi = y + DIRECT1[_i_][1];
					RouteNode _nearestNode = nodeMap.Route[_yi][_xi];
					if ((_nearestNode.flag_ & 1) == 0)
					{
						continue;
					}
					int nodeCost = (int)ClampMax(mcf.neighborRouteCost_[_i][_i_] + (long)_nearestNode.cost_, int.MaxValue);
					if (nodeCost < nearestCost)
					{
						nearestCost = nodeCost;
						nearestNode = _nearestNode;
					}
				}
				if (nearestNode != null)
				{
					return nearestNode;
				}
			}
			return null;
		}
		/// <summary>
		/// Does the same as the overload above, but on mapFactory_, taking the footprint size from
		/// GetWidthNum and GetHeightNum.
		/// </summary>
		public MapChipF GetLowestMapChip(RouteMap nodeMap, int xi, int yi)
		{
			MapChipF mcf = (MapChipF)mapFactory_.mapchips_[yi][xi][0];
			if (mcf == null)
			{
				return null;
			}
			mcf = mcf.GetParent();
			xi = mcf.GetXi();
			yi = mcf.GetYi();
			int width = 1;
			int height = 1;
			if (mcf != null)
			{
				ChipModel model = mcf.GetModel();
				width = model.GetWidthNum();
				height = model.GetHeightNum();
			}
			int _xi = xi - (width - 1);
			int _yi = yi - (height - 1);
			foreach (int i in new int[] { nodeMap.NROUTE_DFS, nodeMap.NROUTE_DIJKSTRA })
			{
				int nearestCost = int.MaxValue;
				MapChipF nearestMc = null;
				for (int y = 0; y < height; ++y)
				{
					for (int x = 0; x < width; ++x)
					{
						mcf = (MapChipF)mapFactory_.mapchips_[_yi + y][_xi + x][0];
						if (mcf == null)
						{
							continue;
						}
						for (int _i = 0; _i < mcf.neighborRouteCost_[i].Length; ++_i)
						{
							if (mcf.neighborRouteCost_[i][_i] < 0)
							{
								continue;
							}
							int _xi_ = mcf.GetXi() + DIRECT1[_i][0];
							int _yi_ = mcf.GetYi() + DIRECT1[_i][1];
							RouteNode nearestNode = nodeMap.Route[_yi_][_xi_];
							if ((nearestNode.flag_ & 1) == 0)
							{
								continue;
							}
							int nodeCost = (int)ClampMax(mcf.neighborRouteCost_[i][_i] + (long)nearestNode.cost_, int.MaxValue);
							if (nodeCost < nearestCost)
							{
								nearestCost = nodeCost;
								nearestMc = mcf;
							}
						}
					}
				}
				if (nearestMc != null)
				{
					return nearestMc;
				}
			}
			return null;
		}
		/// <summary>
		/// Drops every chip whose cost is int.MaxValue and returns the rest sorted by ascending
		/// cost. The bubble sort swaps only on a strictly smaller cost, so equal costs keep their
		/// order. For example, costs [5, Max, 2] give [mcs[2], mcs[0]]. costs is assumed to be at
		/// least as long as mcs.
		/// </summary>
		public MapChip[] AdjustMapChip(MapChip[] mcs, int[] costs)
		{
			int num = 0;
			for (int i = 0; i < costs.Length; ++i)
			{
				if (costs[i] < int.MaxValue)
				{
					++num;
				}
			}
			MapChip[] ret = new MapChip[num];
			int[] _costs = new int[num];
			int n = 0;
			for (int i = 0; i < mcs.Length; ++i)
			{
				if (costs[i] == int.MaxValue)
				{
					continue;
				}
				ret[n] = mcs[i];
				_costs[n] = costs[i];
				++n;
			}
			for (int i = 0; i < (ret.Length - 1); ++i)
			{
				for (int j = (ret.Length - 1); j > i; --j)
				{
					if (_costs[j] < _costs[j - 1])
					{
						MapChip mc = ret[j];
						ret[j] = ret[j - 1];
						ret[j - 1] = mc;
						int cost = _costs[j];
						_costs[j] = _costs[j - 1];
						_costs[j - 1] = cost;
					}
				}
			}
			return ret;
		}
		/// <summary>
		/// Ranks chips by the DFS cost of the node next to each one. Null chips, unreachable chips
		/// and chips under construction are dropped, unless includeConstruction keeps the last
		/// group. A null or empty array is returned unchanged.
		/// </summary>
		public MapChip[] AdjustLinkedMapChip(MapChip[] mcs, RouteMap nodeMap, bool includeConstruction)
		{
			if (mcs == null || mcs.Length == 0)
			{
				return mcs;
			}
			int[] costs = new int[mcs.Length];
			for (int i = 0; i < mcs.Length; ++i)
			{
				costs[i] = int.MaxValue;
				if (mcs[i] == null || (!includeConstruction && ((MapChipF)mcs[i]).IsConstructing()))
				{
					continue;
				}
				MapChip mc = mcs[i];
				RouteNode nearestNode = GetNearNeighborNode(nodeMap, mc.GetXi(), mc.GetYi(), nodeMap.NROUTE_DFS);
				if (nearestNode != null)
				{
					costs[i] = nearestNode.cost_;
				}
			}
			return AdjustMapChip(mcs, costs);
		}
		/// <summary>
		/// Draws frame 1 of sprite 91 at half scale by default, in local coordinates. The local
		/// coordination and matrix calls must stay paired in this order.
		/// </summary>
		public void DrawMedal(Graphics g, float x, float y, float scale = 0.5f)
		{
			g.BeginLocalCoordination(ref x, ref y);
			g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
			resCom_.DrawSeb(g, x, y, 91, 1);
			g.PopMatrix();
			g.EndLocalCoordination();
		}
		/// <summary>
		/// Adds fuel to the tanks when v is positive. The fuel gauge animation restarts from the
		/// currently shown value whenever the game form is the top form, even when v is zero.
		/// </summary>
		public void AddFuel(int v)
		{
			if (v > 0)
			{
				AddTank(206, v);
			}
			if (FormManager.GetInstance().GetForm(0) == frmGame_)
			{
				frmGame_.displayBegin_[1] = frmGame_.displayValue_[1];
				frmGame_.displayTime_[1] = GetTimeMillis();
			}
		}
		public void SubFuel(int v)
		{
			if (v > 0)
			{
				AddTank(206, -v);
			}
			if (FormManager.GetInstance().GetForm(0) == frmGame_)
			{
				frmGame_.displayBegin_[1] = frmGame_.displayValue_[1];
				frmGame_.displayTime_[1] = GetTimeMillis();
			}
		}
		public int GetFuel()
		{
			return GetTankTotal(206);
		}
		public int GetFuelMax()
		{
			return GetTankMax(206);
		}
		/// <summary>
		/// Adds nitro like AddFuel and always restarts gauge 2. The first positive amount also sets
		/// FLAG_NITRO, and fires EVENT_GET_NITRO if that event has not run yet.
		/// </summary>
		public void AddNitro(int v, bool limit = true)
		{
			if (v > 0)
			{
				AddTank(207, v);
			}
			frmGame_.displayBegin_[2] = frmGame_.displayValue_[2];
			frmGame_.displayTime_[2] = GetTimeMillis();
			if (!Check(FLAG_NITRO) && v > 0)
			{
				On(FLAG_NITRO);
			}
			if (!CheckAlreadyEvent(EVENT_GET_NITRO) && v > 0)
			{
				ExecEvent(EVENT_GET_NITRO, null, null);
			}
		}
		public void SubNitro(int v)
		{
			if (v > 0)
			{
				AddTank(207, -v);
			}
			frmGame_.displayBegin_[2] = frmGame_.displayValue_[2];
			frmGame_.displayTime_[2] = GetTimeMillis();
		}
		public int GetNitro()
		{
			return GetTankTotal(207);
		}
		public int GetNitroMax()
		{
			return GetTankMax(207);
		}
		/// <summary>
		/// Adds grain and restarts gauge 3. Like the nitro helpers, it writes to frmGame_ without
		/// checking which form is shown.
		/// </summary>
		public void AddGrain(int v, bool limit = true)
		{
			if (v > 0)
			{
				AddTank(CHIP_GRAIN_TANK, v);
			}
			frmGame_.displayBegin_[3] = frmGame_.displayValue_[3];
			frmGame_.displayTime_[3] = GetTimeMillis();
		}
		public void SubGrain(int v)
		{
			if (v > 0)
			{
				AddTank(CHIP_GRAIN_TANK, -v);
			}
			frmGame_.displayBegin_[3] = frmGame_.displayValue_[3];
			frmGame_.displayTime_[3] = GetTimeMillis();
		}
		public int GetGrain()
		{
			return GetTankTotal(CHIP_GRAIN_TANK);
		}
		public int GetGrainMax()
		{
			return GetTankMax(CHIP_GRAIN_TANK);
		}
		/// <summary>
		/// Spreads v across the factory tank and every finished building of this chip type.
		/// Positive v fills tanks that have room, and negative v drains tanks that hold stock. Each
		/// pass gives every eligible tank a share of ceil(|v|/count), scaled by 80 +
		/// Util.Random(41) percent and capped by the tank's room or stock and by what is left of v.
		/// Passes repeat until v is used up. When no tank can take or give any more, the remainder
		/// is dropped.
		/// </summary>
		public void AddTank(int chip, int v)
		{
			while (v != 0)
			{
				int count = 0;
				if (v > 0)
				{
					foreach (Building b in mapFactory_.modelBuildings_[chip])
					{
						int max = b.GetValue(true);
						if (!b.IsConstructing() && b.stock_ < max)
						{
							++count;
						}
					}
					if (GetFactoryTankTotal(chip) < GetFactoryTankMax(chip))
					{
						++count;
					}
					if (count <= 0)
					{
						break;
					}
					// This is ceiling division, so v = 101 over 2 tanks gives a share of 51.
					int av = (v + count - 1) / count;
					if (GetFactoryTankTotal(chip) < GetFactoryTankMax(chip))
					{
						int tv = ClampMax(av * (80 + Util.Random(41)) / 100, GetFactoryTankMax(chip) - GetFactoryTankTotal(chip));
						tv = ClampMax(tv, v);
						SetFactoryTankTotal(chip, GetFactoryTankTotal(chip) + tv);
						v -= tv;
					}
					foreach (Building b in mapFactory_.modelBuildings_[chip])
					{
						int max = b.GetValue(true);
						if (!b.IsConstructing() && b.stock_ < max)
						{
							int tv = ClampMax(av * (80 + Util.Random(41)) / 100, max - b.stock_);
							tv = ClampMax(tv, v);
							b.stock_ += tv;
							v -= tv;
						}
					}
				}
				else
				{
					foreach (Building b in mapFactory_.modelBuildings_[chip])
					{
						if (!b.IsConstructing() && b.stock_ > 0)
						{
							++count;
						}
					}
					if (GetFactoryTankTotal(chip) > 0)
					{
						++count;
					}
					if (count <= 0)
					{
						break;
					}
					int av = (Math.Abs(v) + count - 1) / count;
					if (GetFactoryTankTotal(chip) > 0)
					{
						int tv = ClampMax(av * (80 + Util.Random(41)) / 100, GetFactoryTankTotal(chip));
						tv = ClampMax(tv, Math.Abs(v));
						SetFactoryTankTotal(chip, GetFactoryTankTotal(chip) - tv);
						v += tv;
					}
					foreach (Building b in mapFactory_.modelBuildings_[chip])
					{
						if (!b.IsConstructing() && b.stock_ > 0)
						{
							int tv = ClampMax(av * (80 + Util.Random(41)) / 100, b.stock_);
							tv = ClampMax(tv, Math.Abs(v));
							b.stock_ -= tv;
							v += tv;
						}
					}
				}
			}
		}
		/// <summary>
		/// Total stock is the factory tank plus every building not under construction. It is 0
		/// before the factory map and its building lists exist.
		/// </summary>
		public int GetTankTotal(int chip)
		{
			if (mapFactory_ == null || mapFactory_.modelBuildings_ == null)
			{
				return 0;
			}
			int result = GetFactoryTankTotal(chip);
			foreach (Building b in mapFactory_.modelBuildings_[chip])
			{
				if (!b.IsConstructing())
				{
					result += b.stock_;
				}
			}
			return result;
		}
		/// <summary>
		/// Capacity counts only buildings that are finished and linked to a gate, on top of the
		/// factory tank's fixed 500. AddTank fills every finished building, so the total can exceed
		/// this capacity.
		/// </summary>
		public int GetTankMax(int chip)
		{
			if (mapFactory_ == null || mapFactory_.modelBuildings_ == null)
			{
				return 0;
			}
			int result = GetFactoryTankMax(chip);
			foreach (Building b in mapFactory_.modelBuildings_[chip])
			{
				if (!b.IsConstructing() && b.linkedGate_)
				{
					result += b.GetValue(true);
				}
			}
			return result;
		}
		/// <summary>
		/// The factory tank for chips 206, 207 and CHIP_GRAIN_TANK is kept in save_.ints at 111,
		/// 112 and 123. Other chips are ignored here and read as 0 below.
		/// </summary>
		public void SetFactoryTankTotal(int chip, int value)
		{
			if (chip == 206)
			{
				save_.ints[111] = value;
			}
			if (chip == 207)
			{
				save_.ints[112] = value;
			}
			if (chip == CHIP_GRAIN_TANK)
			{
				save_.ints[123] = value;
			}
		}
		public int GetFactoryTankTotal(int chip)
		{
			if (chip == 206)
			{
				return save_.ints[111];
			}
			if (chip == 207)
			{
				return save_.ints[112];
			}
			if (chip == CHIP_GRAIN_TANK)
			{
				return save_.ints[123];
			}
			return 0;
		}
		public int GetFactoryTankMax(int chip)
		{
			return 500;
		}
		public int GetMedal()
		{
			MyCoin mc = MyCoin.GetInstance();
			return mc.GetCoin();
		}
		/// <summary>
		/// Each AddMedal overload returns the balance after the change. A billing item sets log
		/// type 3, and no item sets 0.
		/// </summary>
		public int AddMedal(int add, int logType = 0, params int[] logParams)
		{
			return AddMedal(add, (BillingItem)null, logType, logParams);
		}
		public int AddMedal(int add, BillingItem item)
		{
			int logType = (item != null) ? 3 : 0;
			return AddMedal(add, item, logType);
		}
		public int AddMedal(int add, BillingItem item, int logType, params int[] logParams)
		{
			MyCoin mc = MyCoin.GetInstance();
			mc.AddCoin(add, item, logType, logParams);
			return GetMedal();
		}
		/// <summary>
		/// Reports the spend first, then takes the coins, and returns the new balance widened to
		/// long.
		/// </summary>
		public long SubMedal(int sub, int useType, int logType = 4, params int[] logParams)
		{
			// Medalの利用情報を通知する
			TrackEvent_UseMedal(sub, useType);
			MyCoin mc = MyCoin.GetInstance(); 
			mc.UseCoin(sub, logType, logParams);
			return GetMedal();
		}


		/// <summary>
		/// Reports medal spending to the tracking service when sub is positive. Users flagged as
		/// cheaters are never reported, and debug builds prefix the event name with "D_". Any
		/// exception is swallowed, so a tracking failure never reaches SubMedal.
		/// </summary>
		public void TrackEvent_UseMedal(int sub, int useType)
		{
			try
			{
				if (sub > 0)
				{
					system.BririlinService service = system.BririlinService.GetInstance();
					if (service == null)
					{
						return;
					}

					// チート対象ユーザーは送信しない
					if (service.IsCheater())
					{
						return;
					}


					// 名称
					string name = Language.LT("メダル", string.Empty);
					if (bririlin.common.cfg.Config.DEBUG)
					{
						name = "D_" + name;
					}

					// 回数
					int times = (useType / 27) + 1;

					// The count label shows a number only from 2 upward. For example, a useType of
					// 30 gives 30/27 + 1 = 2.
					TapjoyUnity.Tapjoy.TrackEvent(name, Language.LT("回数<0>", times == 1 ? string.Empty : times.ToString()),
						TRACKEVENT_USEMEDAL_NAMES[useType], "Normal", 1);

					// ( が含まれる場合は
					if (TRACKEVENT_USEMEDAL_NAMES[useType].Contains('('))
					{
						// A name of the form "X(Y)" is split, so "X" is sent as the target and "Y"
						// as the detail.
						var text = TRACKEVENT_USEMEDAL_NAMES[useType];
						var s = text.IndexOf('(');
						var e = text.IndexOf(')');
						var n = text.Substring(s + 1, e - s - 1);
						text = text.Substring(0, s);
					
						// 使用先、使用内容の順で送信する
						TapjoyUnity.Tapjoy.TrackEvent(name, Language.LT("消費量", string.Empty), text, n, sub);
					}
					else
					{
						// 消費量、使用先の順で送信する
						TapjoyUnity.Tapjoy.TrackEvent(name, Language.LT("消費量", string.Empty), TRACKEVENT_USEMEDAL_NAMES[useType], "Normal",
							sub);
					}
				}
			}
			catch { }
		}
		public int GetPointMax()
		{
			return 999;
		}

		public int GetPoint()
		{
			return save_.ints[21];
		}
		/// <summary>
		/// Adds points, capped at GetPointMax. The first positive addition that makes some staff
		/// member's unlearned slot skill affordable fires EVENT_ACQUIRE_SKILL_LEAD once. That staff
		/// id is stored in save_.ints[8] and the skill name is passed to the event. The scan stops
		/// at the first match. The point gauge restarts only when frmGame_ and its display arrays
		/// exist, and the new total is returned.
		/// </summary>
		public int AddPoint(int add)
		{
			CheckMyData();
			if (add > 0)
			{
				save_.ints[21] = ClampMax(save_.ints[21] + add, GetPointMax());
			}
			if (add > 0 && !CheckAlreadyEvent(EVENT_ACQUIRE_SKILL_LEAD))
			{
				bool ret = false;
				foreach (Character chara in GetStaffs())
				{
					int[] ss = chara.GetSkillSlots();
					for (int i = 0; i < ss.Length && !ret; ++i)
					{
						SkillData sd = skillData_[ss[i]];
						if (chara.skillLevels_[sd.id_] != 0 || save_.ints[21] < sd.GetLevelupData(chara, -1))
						{
							continue;
						}
						save_.ints[8] = chara.id_;
						ExecEvent(EVENT_ACQUIRE_SKILL_LEAD, sd.name_);
						ret = true;
						break;
					}
					if (ret)
					{
						break;
					}
				}
			}
			if (frmGame_ != null && frmGame_.displayBegin_ != null && frmGame_.displayValue_ != null && frmGame_.displayTime_ != null)
			{
				frmGame_.displayBegin_[0] = frmGame_.displayValue_[0];
				frmGame_.displayTime_[0] = GetTimeMillis();
			}
			SetReportpoint();
			return save_.ints[21];
		}
		/// <summary>
		/// Subtracts points without going below 0, restarts the point gauge on frmGame_, and
		/// returns the remaining total.
		/// </summary>
		public int SubPoint(int sub)
		{
			CheckMyData();
			if (sub > 0)
			{
				save_.ints[21] = ClampMin(save_.ints[21] - sub, 0);
			}
			frmGame_.displayBegin_[0] = frmGame_.displayValue_[0];
			frmGame_.displayTime_[0] = GetTimeMillis();
			SetReportpoint();
			return save_.ints[21];
		}
	}
}
