/*
 * Converts a job type and its current level into a duration in milliseconds, and a duration into a
 * medal count for skipping it. Most types read TIMETABLE at level plus one; Research scales and
 * rounds a table value, Analysis is fixed, and Upgrade is then shortened by the Build skill.
 */
namespace game.factory {
    using main;

    public static class TimeManager {
        public const int MINUTE = 60000;
        public const int HOUR = 3600000;
        public const int DAY = MINUTE * 24 * 60;

        static object[] default_args = new object[0];
      	
      	public enum Type {
      		Upgrade, DevelopTraining, DevelopItem, Research, Tune, Analysis
      	}

      	static readonly long[] TIMETABLE = {
      		1 * MINUTE, // 1分
      		3 * MINUTE, // 3分
      		15 * MINUTE, // 15分
      		30 * MINUTE, // 30分
      		1 * HOUR, // 1時間
      		3 * HOUR, // 3時間
      		6 * HOUR, // 6時間
      		12 * HOUR, // 12時間
			24 * HOUR, // 24時間
			DAY * 2, // 2日
			DAY * 3, // 3日
			DAY * 4, // 4日
			DAY * 5, // 5日
			DAY * 6, // 6日
			DAY * 7, // 7日
			DAY * 8, // 8日
			DAY * 9, // 9日
			DAY * 10, // 10日
			DAY * 11, // 11日
			DAY * 12, // 12日
			DAY * 13, // 13日
      	};
        
		public static long GetTime(Type type, int nextLevel=0) {
			return GetTime(type, nextLevel, default_args);
		}
		
		public static long GetTime(Type type, int thisLevel, params object[] args) {
      		var app = AppData.GetInstance();
      
      		var nextLevel = thisLevel + 1;
      		long time = 0;
      		if (type == Type.Research) {
      			time = TIMETABLE[2+nextLevel];
				time = (int) (time / bririlin.unity.graph.Graph.Easing(6f, 1f, 5f, nextLevel, -80f));
      
				// Floored to 5 minutes, then to 15 minutes between 1 and 2 hours and to whole
				// hours from 2 hours: 95 minutes becomes 90.
				time = (time / (5 * 60000)) * 5 * 60000;
				if (time < 3600000) {
					
				} else if (time < 7200000) {
					time = (time / (15 * 60000)) * 15 * 60000;
				} else{
					time = (time / (1 * 3600000)) * 1 * 3600000;
				}
			} else if(type == Type.Analysis) {   // 解析にかかる時間　2時間
				time = 2 * 60 * 60 * 1000;
			} else {
      			if (nextLevel < TIMETABLE.Length) {
      				time = TIMETABLE[nextLevel];
      			} else {
      				// Past the end of the table, time grows by the last step: nextLevel 22 gives
      				// 13 days plus 1 day × 2 = 15 days.
      				var sa = TIMETABLE[TIMETABLE.Length - 1] - TIMETABLE[TIMETABLE.Length - 2];
      				var gap = nextLevel - TIMETABLE.Length + 1;
					time = TIMETABLE[TIMETABLE.Length - 1] + (sa * gap);
      			}
      		}

			
      		
      		if (type == Type.Upgrade) {
      			time = AppData.ClampMin(time - ((time * app.
				                                GetSkillValue(data.SkillData.Script.Build)) / 100), 0)
							/ 60000 * 60000;
      		}

            return time;
        }

		/// <summary>
		/// Rounds up to whole 3-minute blocks: 7 minutes gives 3 medals, and 0 gives 0.
		/// </summary>
		public static int GetSkipTimeMedal(long time) {
			return (int) (((time + 3 * MINUTE) - 1) / (3 * MINUTE));
		}
    }
}
