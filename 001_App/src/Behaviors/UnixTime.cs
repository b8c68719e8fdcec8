namespace Behaviors {
	using System;
	using System.Globalization;

	/// <summary>
	/// Conversions between DateTime and Unix time (seconds since 1970-01-01 UTC).
	/// </summary>
	public static class UnixTime {
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Whole seconds since the epoch, now. Fits an int until 2038-01-19.
		/// </summary>
		public static int NowSeconds() {
			return (int)((DateTime.UtcNow - Epoch).Ticks / TimeSpan.TicksPerSecond);
		}

		/// <summary>
		/// Whole milliseconds since the epoch, now.
		/// </summary>
		public static long NowMilliseconds() {
			return (DateTime.UtcNow - Epoch).Ticks / TimeSpan.TicksPerMillisecond;
		}

		/// <summary>
		/// The UTC time the given Unix seconds stand for.
		/// </summary>
		public static DateTime FromUnixSeconds(long seconds) {
			return Epoch.AddSeconds(seconds);
		}

		/// <summary>
		/// Unix seconds of a DateTime given by its Ticks, taken as UTC; the inverse of
		/// FromUnixSeconds(s).Ticks.
		/// </summary>
		public static long TicksToSeconds(long ticks) {
			return (ticks - Epoch.Ticks) / TimeSpan.TicksPerSecond;
		}

		/// <summary>
		/// Week number of the date, weeks starting on Monday and week 1 being the first with four
		/// days in the year.
		/// </summary>
		public static int GetWeekOfYear(DateTime date) {
			return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
		}
	}
}
