/*
 * Formats and parses date strings and converts times to epoch values. Parsing expects fixed
 * yyyy-MM-dd or yyyy-MM-dd HH:mm:ss input with invariant culture, while the display formats use
 * the current culture.
 */
using System;
using System.Globalization;

namespace core.utilities
{
    public class DateHelper
    {
        public static DateTime Now()
        {
            return DateTime.Now;
        }

        public static string NowDate()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }

        public static string NowDateTime()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string ParseDateToMonthFirst(DateTime date)
        {
            var month = VarHelper.FirstCharToUpper(date.ToString("MMMM"));
            return month + " " + date.ToString("dd") + " " + date.ToString("yyyy");
        }

        public static DateTime ParseDateTime(string date)
        {
            // An all-zero timestamp has month and day 0, which ParseExact rejects, so it is
            // replaced with a fixed early time before parsing.
            date = date == "0000-00-00 00:00:00" ? "1971-01-01 01:01:01" : date;

            return DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss",
                CultureInfo.InvariantCulture);
        }

        public static DateTime ParseDate(string date)
        {
            return DateTime.ParseExact(date, "yyyy-MM-dd",
                CultureInfo.InvariantCulture);
        }

        public static DateTime ParseServerDateTime(string dateTime)
        {
            // The parsed time is marked as UTC before conversion, so server strings are read as
            // UTC and returned in local time.
            return DateTime.SpecifyKind(ParseDateTime(dateTime), DateTimeKind.Utc)
                .ToLocalTime();
        }

        public static string MonthDayHourFormat(DateTime date)
        {
            return date.ToString("MMM d yyyy, HH:mm");
        }

        private static string NoZero(int number, string text)
        {
            // For example, NoZero(3, " days") gives ", 3 days"; zero or a negative number gives an
            // empty string.
            return number > 0 ? ", " + number + text : "";
        }

        public static int DiffInSeconds(DateTime dateTime1, DateTime dateTime2)
        {
            return (int) (dateTime1 - dateTime2).TotalSeconds;
        }

        public static long ToUnixTime(DateTime datetime)
        {
            var date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // DateTime subtraction compares ticks and ignores Kind, so the input is used as given;
            // ToMilliseconds converts to UTC first.
            return (long) (datetime - date).TotalSeconds;
        }

        public static long ToMilliseconds(DateTime datetime)
        {
            var utcDate = datetime.ToUniversalTime();
            var date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var diff = utcDate.Subtract(date);

            return (long) diff.TotalMilliseconds;
        }
    }
}
