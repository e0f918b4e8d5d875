using System;

namespace JalvaTor.Framework.util {
    /// <summary>
    /// Date boundaries used by searches and by the reference number.
    /// </summary>
    public static class DateUtil {

        /// <summary>
        /// The last digit of the current year, the first character of a reference number.
        /// </summary>
        public static string GetLastNumOfYear() {
            return (DateTime.Now.Year % 10).ToString();
        }

        public static DateTime BeginOfYear(DateTime date) {
            return new DateTime(date.Year, 1, 1);
        }

        /// <summary>
        /// The last instant of December 31, so it can be used as an inclusive upper bound.
        /// </summary>
        public static DateTime EndOfYear(DateTime date) {
            return BeginOfYear(date).AddYears(1).AddTicks(-1);
        }

        public static DateTime BeginOfDay(DateTime date) {
            return date.Date;
        }

        /// <summary>
        /// The last instant of the day, so it can be used as an inclusive upper bound.
        /// </summary>
        public static DateTime EndOfDay(DateTime date) {
            return date.Date.AddDays(1).AddTicks(-1);
        }

        /// <summary>
        /// The same moment three years back; callers take the start of that day.
        /// </summary>
        public static DateTime Get3YearsAgo() {
            return DateTime.Now.AddYears(-3);
        }

        /// <summary>
        /// The last day of the quarter holding today (March 31, June 30, September 30 or
        /// December 31); callers take the end of that day.
        /// </summary>
        public static DateTime GetEndOfCurrentQuarter() {
            DateTime now = DateTime.Now;
            int month = (now.Month - 1) / 3 * 3 + 3;
            return new DateTime(now.Year, month, DateTime.DaysInMonth(now.Year, month));
        }
    }
}
