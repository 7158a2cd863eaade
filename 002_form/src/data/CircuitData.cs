using System;
using java.io;
using main;
using form;
using game;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace data {
	/// <summary>
	/// A circuit of circuits.txt: one stage of a course of the map pack. The course_info.txt row
	/// of its course (TitleForm.Load) adds the stage's roads, geologies, distance and curves.
	/// The best time and the best rank are kept in the save.
	/// </summary>
	public class CircuitData : BaseData {
		private static AppData apdat_ = null;

		/// <summary>
		/// Temperature range { min, max } per climate, read as [climate_ + 3] for climates -3..3.
		/// </summary>
		public static readonly int[][] CLIMATETEMPERTATURES = new int[][] {
			new int[] { -15, -5 },
			new int[] { -5, 5 },
			new int[] { 3, 12 },
			new int[] { 10, 22 },
			new int[] { 18, 28 },
			new int[] { 24, 34 },
			new int[] { 30, 40 },
		};

		public string name_;
		public string place_;
		public string country_;
		public int course_;
		public int stage_;
		public int rank_;
		public int lapsMin_;
		public int climate_;
		public int icon_;
		public int countryIcon_;
		/// <summary>
		/// The frame of the country on the world chart, -1 for a circuit abroad.
		/// </summary>
		public int chartCountry_;
		public int chart_;
		public bool reverse_;
		public int entrySE_;
		/// <summary>
		/// Chance of rain [0] and of snow [1], in percent.
		/// </summary>
		public int[] weatherRatios_;
		public int[] speckRatio_;

		public bool reversible_;
		public bool hasLight_;
		/// <summary>
		/// Share of each road kind (AppData.ROAD_*) on the stage, in percent.
		/// </summary>
		public int[] stageRoads_ = new int[AppData.ROAD_END];
		public int[] stageGeologies_;
		/// <summary>
		/// Length of one lap in meters.
		/// </summary>
		public int stageDistance_;
		/// <summary>
		/// Corners of the stage: [0] gentle, [1] sharp.
		/// </summary>
		public int[] stageCurves_ = new int[2];

		public int bestTime_ = -1;
		public int highRank_ = -1;

		private Image chart_image_;

		public CircuitData(int id) {
			if (apdat_ == null) apdat_ = AppData.GetInstance();
			id_ = id;
		}

		public CircuitData(int id, string src) {
			if (apdat_ == null) apdat_ = AppData.GetInstance();
			id_ = id;
			Load(src);
		}

		public override void NewGame() {
			bestTime_ = -1;
			highRank_ = -1;
		}

		/// <summary>
		/// Columns: id, name, place, country, course, stage, rank, minimum laps, climate, icon,
		/// country icon, chart country, chart frame, reverse, entry SE, weather ratios, speck
		/// ratios, flag.
		/// </summary>
		public void Load(string src) {
			int ct = 0;
			string[] tmp = StringUtil.Split(src, "\t");
			id_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			name_ = tmp[ct++];
			place_ = tmp[ct++];
			country_ = tmp[ct++];
			course_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			stage_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			rank_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			lapsMin_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			climate_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			icon_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			countryIcon_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			chartCountry_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			chart_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			reverse_ = java.lang.JInteger.ParseInt(tmp[ct++]) == 1;
			entrySE_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			weatherRatios_ = AppData.GetIntArray(tmp[ct++]);
			speckRatio_ = AppData.GetIntArray(tmp[ct++]);
			flag_ = java.lang.JInteger.ParseInt(tmp[ct++]);
		}

		/// <summary>
		/// The road kind a race runs on in a weather (EntryData.WEATHER_*): the kind with the
		/// largest share, where rain makes an on-road stage wet and snow freezes any stage.
		/// </summary>
		public int GetRoad(int weather) {
			int road = AppData.ROAD_ONROAD;
			for (int i = 0; i < stageRoads_.Length; i++) {
				if (stageRoads_[i] > stageRoads_[road]) {
					road = i;
				}
			}
			if (weather == EntryData.WEATHER_RAIN && road == AppData.ROAD_ONROAD) {
				road = AppData.ROAD_WET;
			}
			if (weather == EntryData.WEATHER_SNOW || weather == EntryData.WEATHER_SNOW2) {
				road = AppData.ROAD_FROZEN;
			}
			return road;
		}

		public int GetDistance() {
			return stageDistance_;
		}

		/// <summary>
		/// The length of laps laps in km, with decimals digits, e.g. "4.5km".
		/// </summary>
		public string GetCourseKm(int laps, int decimals) {
			double km = (double)stageDistance_ * laps / 1000.0;
			return km.ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture) + "km";
		}

		/// <summary>
		/// The name of the stage's map, e.g. "course03_2" (the map pack also holds its chart
		/// as course03_2.png).
		/// </summary>
		public string GetFileName() {
			return "course" + StringUtil.FormatString(java.lang.JString.ValueOf(course_), 2, '0') + "_" + stage_;
		}

		/// <summary>
		/// The frame of the circuit on the chart.
		/// </summary>
		public int GetChartPos(EntryData entry) {
			return chart_;
		}

		/// <summary>
		/// How the team travels to the circuit: 0 by road, 1 by air for a race abroad.
		/// </summary>
		public int GetTransportTraffic(EntryData entry) {
			return entry.IsWorld() ? 1 : 0;
		}

		/// <summary>
		/// The course chart of the stage. With cache it is loaded once and kept until
		/// DisposeChart.
		/// </summary>
		public Image GetChart(bool cache) {
			if (!cache) {
				return apdat_.LoadChart(this);
			}
			if (chart_image_ == null) {
				chart_image_ = apdat_.LoadChart(this);
			}
			return chart_image_;
		}

		public void DisposeChart() {
			if (chart_image_ != null) {
				chart_image_.Dispose();
			}
			chart_image_ = null;
		}

		/// <summary>
		/// The estimated time of one lap in ms of a car with these specks: the straights at the
		/// speed, each corner (a sharp one counts three) at the curve speck, and the start at the
		/// accel speck. The driver's status 0..2 adds half its value to each speck, and the
		/// circuit's speck ratios weigh them.
		/// </summary>
		public int GetPreliminary(EntryData entry, int team, int speed, int accel, int curve, Car car, Character chara) {
			int[] specks = new int[] { speed, accel, curve };
			for (int i = 0; i < specks.Length; i++) {
				if (chara != null && chara.status_ != null) {
					specks[i] += chara.GetStatus(i) / 2;
				}
				if (speckRatio_ != null && i < speckRatio_.Length) {
					specks[i] = specks[i] * speckRatio_[i] / 100;
				}
				specks[i] = Math.Max(1, specks[i]);
			}
			long corners = stageCurves_[0] + stageCurves_[1] * 3L;
			long time = stageDistance_ * 3600L / specks[0];
			time += corners * 100000L / specks[2];
			time += 100000L / specks[1];
			return (int)time;
		}

		public int GetPreliminary(EntryData entry, int team, Car car, bool parts, Human human) {
			return GetPreliminary(entry, team, car.GetSpeck(1, parts, true), car.GetSpeck(2, parts, true), car.GetSpeck(3, parts, true), car, human != null ? human.GetDriver() : null);
		}

		public override void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, bestTime_);
			StreamUtil.WriteInt(os, highRank_);
		}

		public override void Deserialize(InputStream stream) {
			bestTime_ = StreamUtil.ReadInt(stream);
			highRank_ = StreamUtil.ReadInt(stream);
		}
	}
}
