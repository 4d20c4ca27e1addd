/*
 * Public holidays observed throughout Germany: the fixed ones (New Year, Labour Day, German Unity
 * Day, both Christmas days) and those that move with Easter (Good Friday, Easter Monday, Ascension,
 * Whit Monday). Regional holidays are not included.
 */
using System;

namespace BELVOVEX.Tools.SystemTools
{
    public static class Dates
    {
        public static bool IsHoliday(DateTime date)
        {
            date = date.Date;

            if ((date.Month == 1 && date.Day == 1) || (date.Month == 5 && date.Day == 1) || (date.Month == 10 && date.Day == 3) ||
                (date.Month == 12 && (date.Day == 25 || date.Day == 26)))
            {
                return true;
            }

            int offset = (date - EasterSunday(date.Year)).Days;
            return offset == -2 || offset == 1 || offset == 39 || offset == 50;
        }

        /// <summary>
        /// Gregorian Easter Sunday (anonymous Gregorian algorithm).
        /// </summary>
        private static DateTime EasterSunday(int year)
        {
            int a = year % 19, b = year / 100, c = year % 100, d = b / 4, e = b % 4;
            int f = (b + 8) / 25, g = (b - f + 1) / 3;
            int h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4, k = c % 4;
            int l = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            int month = (h + l - 7 * m + 114) / 31;
            int day = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(year, month, day);
        }
    }
}
