/*
 * Minimal Java date, time zone and calendar types built over DateTime and TimeZoneInfo. Every type
 * holds time as milliseconds since the UTC epoch. JCalendar converts that instant to its zone's
 * local DateTime on each Get or Set, and Set rebuilds the instant from the edited fields, so each
 * call works on the time stored at that moment.
 */
using System;

namespace java.util
{
	/// <summary>
	/// java.util.Date: a point in time in milliseconds since 1970-01-01 UTC.
	/// </summary>
	public class JDate
	{
		internal static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private long time_;

		public JDate()
			: this(java.lang.JSystem.CurrentTimeMillis())
		{
		}

		public JDate(long time)
		{
			time_ = time;
		}

		public JDate(DateTime time)
		{
			// ToUniversalTime treats a DateTime of unspecified kind as local time, and the cast
			// drops any fraction of a millisecond.
			time_ = (long)(time.ToUniversalTime() - EPOCH).TotalMilliseconds;
		}

		public long GetTime()
		{
			return time_;
		}
	}

	/// <summary>
	/// java.util.TimeZone over TimeZoneInfo.
	/// </summary>
	public class JTimeZone
	{
		internal readonly TimeZoneInfo info_;
		private readonly string id_;

		private JTimeZone(TimeZoneInfo info, string id)
		{
			info_ = info;
			id_ = id;
		}

		public static JTimeZone GetDefault()
		{
			return new JTimeZone(TimeZoneInfo.Local, TimeZoneInfo.Local.Id);
		}

		/// <summary>
		/// The zone of the given id; an unknown id gives GMT, as in Java.
		/// </summary>
		public static JTimeZone GetTimeZone(string id)
		{
			// Any failure of the lookup, whether the id is unknown or null, gives UTC reported as
			// "GMT".
			try {
				return new JTimeZone(TimeZoneInfo.FindSystemTimeZoneById(id), id);
			} catch (Exception) {
				return new JTimeZone(TimeZoneInfo.Utc, "GMT");
			}
		}

		public string GetID()
		{
			return id_;
		}
	}

	/// <summary>
	/// java.util.Calendar (Gregorian, lenient): fields read and set in the calendar's time zone.
	/// </summary>
	public class JCalendar
	{
		/// <summary>
		/// Field numbers follow Java's, which is why DATE and DAY_OF_MONTH are the same field 5.
		/// </summary>
		public const int YEAR = 1;
		public const int MONTH = 2;
		public const int DATE = 5;
		public const int DAY_OF_MONTH = 5;
		public const int DAY_OF_WEEK = 7;
		public const int HOUR = 10;
		public const int HOUR_OF_DAY = 11;
		public const int MINUTE = 12;
		public const int SECOND = 13;
		public const int MILLISECOND = 14;

		private long time_;
		private JTimeZone zone_;

		private JCalendar(JTimeZone zone)
		{
			zone_ = zone;
			time_ = java.lang.JSystem.CurrentTimeMillis();
		}

		public static JCalendar GetInstance()
		{
			return new JCalendar(JTimeZone.GetDefault());
		}

		public static JCalendar GetInstance(JTimeZone zone)
		{
			return new JCalendar(zone);
		}

		public void SetTimeZone(JTimeZone zone)
		{
			zone_ = zone;
		}

		public void SetTime(JDate date)
		{
			time_ = date.GetTime();
		}

		public void SetTimeInMillis(long millis)
		{
			time_ = millis;
		}

		public long GetTimeInMillis()
		{
			return time_;
		}

		public JDate GetTime()
		{
			return new JDate(time_);
		}

		private DateTime Local()
		{
			return TimeZoneInfo.ConvertTimeFromUtc(JDate.EPOCH.AddMilliseconds(time_), zone_.info_);
		}

		public int Get(int field)
		{
			DateTime t = Local();
			switch (field) {
			case YEAR: return t.Year;
			case MONTH: return t.Month - 1;
			case DATE: return t.Day;
			// DayOfWeek counts Sunday as 0, so Sunday gives 1 and Saturday 7. HOUR gives 0 for
			// both midnight and noon, and 13:00 gives 1.
			case DAY_OF_WEEK: return (int)t.DayOfWeek + 1;
			case HOUR: return t.Hour % 12;
			case HOUR_OF_DAY: return t.Hour;
			case MINUTE: return t.Minute;
			case SECOND: return t.Second;
			case MILLISECOND: return t.Millisecond;
			}
			throw new ArgumentException("field " + field);
		}

		/// <summary>
		/// Sets one field; a value past its range carries into the larger fields (lenient).
		/// </summary>
		public void Set(int field, int value)
		{
			DateTime t = Local();
			int[] f = { t.Year, t.Month - 1, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond };
			switch (field) {
			case YEAR: f[0] = value; break;
			case MONTH: f[1] = value; break;
			case DATE: f[2] = value; break;
			// HOUR keeps the current half of the day: at 15:00, setting HOUR to 2 gives 12 + 2 =
			// 14.
			case HOUR: f[3] = (t.Hour / 12) * 12 + value; break;
			case HOUR_OF_DAY: f[3] = value; break;
			case MINUTE: f[4] = value; break;
			case SECOND: f[5] = value; break;
			case MILLISECOND: f[6] = value; break;
			default: throw new ArgumentException("field " + field);
			}
			// The date is rebuilt from January 1 by adding each field in turn, and that is what
			// carries overflow. MONTH 13 lands in February of the next year, and DATE 0 lands on
			// the last day of the previous month. On Jan 31, setting MONTH to 1 gives Feb 1 plus
			// 30 days, which is March 3 in a non-leap year.
			DateTime local = new DateTime(f[0], 1, 1, 0, 0, 0, DateTimeKind.Unspecified)
				.AddMonths(f[1]).AddDays(f[2] - 1).AddHours(f[3]).AddMinutes(f[4])
				.AddSeconds(f[5]).AddMilliseconds(f[6]);
			// The zone's offset for that local time is applied; a local time inside a skipped
			// daylight-saving hour makes ConvertTimeToUtc throw.
			DateTime utc = TimeZoneInfo.ConvertTimeToUtc(local, zone_.info_);
			time_ = (long)(utc - JDate.EPOCH).TotalMilliseconds;
		}

		/// <summary>
		/// Sets year, month, date, hour of day, minute and second, leniently like Set(field, value).
		/// </summary>
		public void Set(int year, int month, int date, int hourOfDay, int minute, int second)
		{
			// Month and day are first reset to January 1, so a current day such as the 31st cannot
			// push the later month change into the following month. Month and date are set last,
			// and milliseconds keep their current value.
			Set(YEAR, year);
			Set(MONTH, 0);
			Set(DATE, 1);
			Set(HOUR_OF_DAY, hourOfDay);
			Set(MINUTE, minute);
			Set(SECOND, second);
			Set(MONTH, month);
			Set(DATE, date);
		}
	}
}
