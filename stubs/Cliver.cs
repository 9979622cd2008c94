// Stand-in for Cliver's DateTimeRoutines: finds the first date (and a time after it) in free text.
using System;
using System.Text.RegularExpressions;

namespace Cliver
{
    public static class DateTimeRoutines
    {
        public enum DateTimeFormat { USA_DATE, UK_DATE }

        private static readonly string[] Months = { "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec" };

        /// <summary>
        /// Finds a numeric date (month first for USA_DATE, day first for UK_DATE), an ISO date or a
        /// date with a month name, then an optional h:mm[:ss] [AM|PM]. With no date, a time alone
        /// gives today at that time. Returns false, leaving DateTime.MinValue, when neither is found.
        /// </summary>
        public static bool TryParseDateOrTime(string str, DateTimeFormat defaultFormat, out DateTime dateTime)
        {
            dateTime = DateTime.MinValue;
            if (string.IsNullOrEmpty(str))
                return false;

            DateTime date = DateTime.Today;
            int timeFrom = 0;
            Match m = Regex.Match(str, @"\b(\d{4})[-/.](\d{1,2})[-/.](\d{1,2})\b");
            int year = 0, month = 0, day = 0;
            if (m.Success)
            {
                year = int.Parse(m.Groups[1].Value); month = int.Parse(m.Groups[2].Value); day = int.Parse(m.Groups[3].Value);
            }
            else if ((m = Regex.Match(str, @"\b(\d{1,2})[-/.](\d{1,2})[-/.](\d{2,4})\b")).Success)
            {
                int a = int.Parse(m.Groups[1].Value), b = int.Parse(m.Groups[2].Value);
                month = defaultFormat == DateTimeFormat.USA_DATE ? a : b;
                day = defaultFormat == DateTimeFormat.USA_DATE ? b : a;
                year = int.Parse(m.Groups[3].Value);
            }
            else if ((m = Regex.Match(str, @"\b(?:(\d{1,2})\s+([a-z]{3})[a-z]*\.?,?\s+(\d{2,4})|([a-z]{3})[a-z]*\.?\s+(\d{1,2})(?:st|nd|rd|th)?,?\s+(\d{2,4}))\b", RegexOptions.IgnoreCase)).Success)
            {
                bool dayFirst = m.Groups[1].Success;
                month = Array.IndexOf(Months, m.Groups[dayFirst ? 2 : 4].Value.ToLowerInvariant()) + 1;
                day = int.Parse(m.Groups[dayFirst ? 1 : 5].Value);
                year = int.Parse(m.Groups[dayFirst ? 3 : 6].Value);
            }
            if (m.Success)
            {
                if (year < 100)
                    year += 2000;
                if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month))
                    return false;
                date = new DateTime(year, month, day);
                timeFrom = m.Index + m.Length;
            }

            Match t = Regex.Match(str.Substring(timeFrom), @"\b(\d{1,2}):(\d{2})(?::(\d{2}))?\s*([AaPp][Mm])?");
            if (!m.Success && !t.Success)
                return false;
            if (t.Success)
            {
                int hour = int.Parse(t.Groups[1].Value);
                if (t.Groups[4].Success)
                    hour = hour % 12 + (char.ToUpperInvariant(t.Groups[4].Value[0]) == 'P' ? 12 : 0);
                int minute = int.Parse(t.Groups[2].Value), second = t.Groups[3].Success ? int.Parse(t.Groups[3].Value) : 0;
                if (hour > 23 || minute > 59 || second > 59)
                    return false;
                date = date.Add(new TimeSpan(hour, minute, second));
            }
            dateTime = date;
            return true;
        }
    }
}
