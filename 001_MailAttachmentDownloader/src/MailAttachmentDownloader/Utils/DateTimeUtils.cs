/*
 * Converts between DateTime values and epoch milliseconds, fills date placeholders inside text,
 * and parses mail-style date strings. ParseDateTimeWithFallback wraps ParseDateTime, which first
 * tries a header pattern with a zone abbreviation through ParseWithTimeZone. That method resolves
 * the abbreviation with getOffsetStringFromTimezone and the timezones2Offset table. If that fails,
 * ParseDateTime tries a current-culture parse and then a USA-date routine from the Cliver library.
 * Most parse failures are logged and swallowed, with DateTime.Now as the starting result, and the
 * shared table is only read.
 */
using Cliver;
using log4net;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MailAttachmentDownloader.Utils
{
    public class DateTimeUtils
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DateTimeUtils));

        /// <summary>
        /// Kind is Utc, so subtracting it from a UTC-converted time gives the true elapsed
        /// interval.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Each row holds an abbreviation followed by two offset strings.
        /// getOffsetStringFromTimezone returns the second entry of the first row whose name
        /// matches, so for names listed more than once, such as IST, CDT or BST, the earliest row
        /// decides.
        /// </summary>
        private static string[][] timezones2Offset = new string[][] { new string[] { "ACDT", "+10:30", "+10:30"}, new string[] { "ACST", "+09:30", "+09:30"}, new string[] { "ACT", "+08:00", "-05:00"}, new string[] { "ADT", "+03:00", "-04:00"}, new string[] { "AEDT", "+11:00", "+11:00"}, new string[] { "AEST", "+10:00", "+10:00"}, new string[] { "AFT", "+04:30", "+04:30"}, new string[] { "AKDT", "-08:00", "-08:00"}, new string[] { "AKST", "-09:00", "-09:00"}, new string[] { "AMST", "+05:00", "-03:00"}, new string[] { "AMT", "+04:00", "-04:00"}, new string[] { "ART", "-03:00", "-03:00"}, new string[] { "AST", "+03:00", "-04:00"}, new string[] { "AWDT", "+09:00", "+09:00"}, new string[] { "AWST", "+08:00", "+08:00"}, new string[] { "AZOST", "+00:00", "-01:00"}, new string[] { "AZOT", "-01:00", "-01:00"}, new string[] { "AZT", "+04:00", "+04:00"}, new string[] { "BDT", "+08:00", "+08:00"}, new string[] { "BIOT", "+06:00", "+06:00"}, new string[] { "BIT", "-12:00", "-12:00"}, new string[] { "BOT", "-04:00", "-04:00"}, new string[] { "BRST", "-02:00", "-03:00"}, new string[] { "BRT", "-03:00", "-03:00"}, new string[] { "BST", "+06:00", "+01:00"}, new string[] { "BST", "+06:00", "+06:00"}, new string[] { "BTT", "+06:00", "+06:00"}, new string[] { "CAT", "+02:00", "+02:00"}, new string[] { "CCT", "+06:30", "+06:30"}, new string[] { "CDT", "-05:00", "-04:00"}, new string[] { "CDT", "-05:00", "-05:00"}, new string[] { "CEDT", "+02:00", "+02:00"}, new string[] { "CEST", "+02:00", "+02:00"}, new string[] { "CET", "+01:00", "+01:00"}, new string[] { "CHADT", "+13:45", "+13:45"}, new string[] { "CHAST", "+12:45", "+12:45"}, new string[] { "CIST", "-08:00", "-08:00"}, new string[] { "CIT", "+08:00", "+08:00"}, new string[] { "CKT", "-10:00", "-10:00"}, new string[] { "CLST", "-03:00", "-04:00"}, new string[] { "CLT", "-04:00", "-04:00"}, new string[] { "COST", "-04:00", "-05:00"}, new string[] { "COT", "-05:00", "-05:00"}, new string[] { "CST", "-06:00", "-06:00"}, new string[] { "CT", "+08:00", "+08:00"}, new string[] { "CVT", "-01:00", "-01:00"}, new string[] { "CXT", "+07:00", "+07:00"}, new string[] { "DAVT", "+07:00", "+07:00"}, new string[] { "DDUT", "+10:00", "+10:00"}, new string[] { "DFT", "+01:00", "+01:00"}, new string[] { "EASST", "-05:00", "-06:00"}, new string[] { "EAST", "-06:00", "-06:00"}, new string[] { "EAT", "+03:00", "+03:00"}, new string[] { "ECT", "-04:00", "-05:00"}, new string[] { "EDT", "-04:00", "-04:00"}, new string[] { "EDT", "-04:00", "-05:00"}, new string[] { "EEDT", "+03:00", "+03:00"}, new string[] { "EEST", "+03:00", "+03:00"}, new string[] { "EET", "+02:00", "+02:00"}, new string[] { "EGST", "+00:00", "-01:00"}, new string[] { "EGT", "-01:00", "-01:00"}, new string[] { "EIT", "+09:00", "+09:00"}, new string[] { "EST", "+10:00", "+10:00"}, new string[] { "EST", "-05:00", "-05:00"}, new string[] { "FET", "+03:00", "+03:00"}, new string[] { "FJT", "+12:00", "+12:00"}, new string[] { "FKST", "-03:00", "-03:00"}, new string[] { "FKT", "-04:00", "-04:00"}, new string[] { "FNT", "-02:00", "-02:00"}, new string[] { "GALT", "-06:00", "-06:00"}, new string[] { "GET", "+04:00", "+04:00"}, new string[] { "GFT", "-03:00", "-03:00"}, new string[] { "GILT", "+12:00", "+12:00"}, new string[] { "GIT", "-09:00", "-09:00"}, new string[] { "GMT", "+00:00", "+00:00"}, new string[] { "GST", "+04:00", "-02:00"}, new string[] { "GST", "-02:00", "-02:00"}, new string[] { "GYT", "-04:00", "-04:00"}, new string[] { "HAA", "-03:00", "-03:00"}, new string[] { "HAC", "-05:00", "-05:00"}, new string[] { "HADT", "-09:00", "-09:00"}, new string[] { "HAE", "-04:00", "-04:00"}, new string[] { "HAP", "-07:00", "-07:00"}, new string[] { "HAR", "-06:00", "-06:00"}, new string[] { "HAST", "-10:00", "-10:00"}, new string[] { "HAT", "-02:30", "-02:30"}, new string[] { "HAY", "-08:00", "-08:00"}, new string[] { "HKT", "+08:00", "+08:00"}, new string[] { "HLV", "-04:30", "-04:30"}, new string[] { "HNA", "-04:00", "-04:00"}, new string[] { "HNC", "-06:00", "-06:00"}, new string[] { "HNE", "-05:00", "-05:00"}, new string[] { "HNP", "-08:00", "-08:00"}, new string[] { "HNR", "-07:00", "-07:00"}, new string[] { "HNT", "-03:30", "-03:30"}, new string[] { "HNY", "-09:00", "-09:00"}, new string[] { "HOVT", "+07:00", "+07:00"}, new string[] { "ICT", "+07:00", "+07:00"}, new string[] { "IDT", "+03:00", "+03:00"}, new string[] { "IOT", "+03:00", "+03:00"}, new string[] { "IRDT", "+04:30", "+04:30"}, new string[] { "IRKT", "+09:00", "+09:00"}, new string[] { "IRST", "+03:30", "+03:30"}, new string[] { "IST", "+02:00", "+03:00"}, new string[] { "IST", "+05:30", "+05:30"}, new string[] { "IST", "+01:00", "+01:00"}, new string[] { "JST", "+09:00", "+09:00"}, new string[] { "KGT", "+06:00", "+06:00"}, new string[] { "KOST", "+11:00", "+11:00"}, new string[] { "KRAT", "+08:00", "+08:00"}, new string[] { "KST", "+09:00", "+09:00"}, new string[] { "LHST", "+11:00", "+10:30"}, new string[] { "LHST", "+10:30", "+10:30"}, new string[] { "LINT", "+14:00", "+14:00"}, new string[] { "MAGT", "+11:00", "+11:00"}, new string[] { "MART", "-09:30", "-09:30"}, new string[] { "MAWT", "+05:00", "+05:00"}, new string[] { "MDT", "-06:00", "-06:00"}, new string[] { "MET", "+01:00", "+01:00"}, new string[] { "MEST", "+02:00", "+02:00"}, new string[] { "MHT", "+12:00", "+12:00"}, new string[] { "MIST", "+11:00", "+11:00"}, new string[] { "MIT", "-09:30", "-09:30"}, new string[] { "MMT", "+06:30", "+06:30"}, new string[] { "MSK", "+03:00", "+03:00"}, new string[] { "MST", "-07:00", "-07:00"}, new string[] { "MUT", "+04:00", "+04:00"}, new string[] { "MVT", "+05:00", "+05:00"}, new string[] { "MYT", "+08:00", "+08:00"}, new string[] { "NCT", "+11:00", "+11:00"}, new string[] { "NDT", "-02:30", "-02:30"}, new string[] { "NFT", "+11:30", "+11:30"}, new string[] { "NPT", "+05:45", "+05:45"}, new string[] { "NST", "-03:30", "-03:30"}, new string[] { "NT", "-03:30", "-03:30"}, new string[] { "NUT", "-11:00", "-11:00"}, new string[] { "NZDT", "+13:00", "+13:00"}, new string[] { "NZST", "+12:00", "+12:00"}, new string[] { "OMST", "+06:00", "+06:00"}, new string[] { "PDT", "-07:00", "-07:00"}, new string[] { "PET", "-05:00", "-05:00"}, new string[] { "PETT", "+12:00", "+12:00"}, new string[] { "PGT", "+10:00", "+10:00"}, new string[] { "PHOT", "+13:00", "+13:00"}, new string[] { "PHT", "+08:00", "+08:00"}, new string[] { "PKT", "+05:00", "+05:00"}, new string[] { "PMDT", "-02:00", "-02:00"}, new string[] { "PMST", "-03:00", "-03:00"}, new string[] { "PONT", "+11:00", "+11:00"}, new string[] { "PST", "-08:00", "-08:00"}, new string[] { "PWT", "+09:00", "+09:00"}, new string[] { "PYST", "-03:00", "-04:00"}, new string[] { "PYT", "-04:00", "-04:00"}, new string[] { "RET", "+04:00", "+04:00"}, new string[] { "ROTT", "-03:00", "-03:00"}, new string[] { "SAKT", "+11:00", "+11:00"}, new string[] { "SAMT", "+04:00", "+04:00"}, new string[] { "SAST", "+02:00", "+02:00"}, new string[] { "SBT", "+11:00", "+11:00"}, new string[] { "SCT", "+04:00", "+04:00"}, new string[] { "SGT", "+08:00", "+08:00"}, new string[] { "SLST", "+05:30", "+05:30"}, new string[] { "SRET", "+11:00", "+11:00"}, new string[] { "SRT", "-03:00", "-03:00"}, new string[] { "SST", "-11:00", "-11:00"}, new string[] { "SYOT", "+03:00", "+03:00"}, new string[] { "TAHT", "-10:00", "-10:00"}, new string[] { "TFT", "+05:00", "+05:00"}, new string[] { "THA", "+07:00", "+07:00"}, new string[] { "TJT", "+05:00", "+05:00"}, new string[] { "TK", "+13:00", "+13:00"}, new string[] { "TLT", "+09:00", "+09:00"}, new string[] { "TMT", "+05:00", "+05:00"}, new string[] { "TOT", "+13:00", "+13:00"}, new string[] { "TVT", "+12:00", "+12:00"}, new string[] { "UCT", "+00:00", "+00:00"}, new string[] { "ULAT", "+08:00", "+08:00"}, new string[] { "USZ1", "+00:00", "+06:00"}, new string[] { "UTC", "+00:00", "+00:00"}, new string[] { "UYST", "-02:00", "-02:00"}, new string[] { "UYT", "-03:00", "-03:00"}, new string[] { "UZT", "+05:00", "+05:00"}, new string[] { "VET", "-04:30", "-04:30"}, new string[] { "VLAT", "+10:00", "+10:00"}, new string[] { "VOLT", "+03:00", "+03:00"}, new string[] { "VOST", "+06:00", "+06:00"}, new string[] { "VUT", "+11:00", "+11:00"}, new string[] { "WAKT", "+12:00", "+12:00"}, new string[] { "WAST", "+02:00", "+02:00"}, new string[] { "WAT", "+01:00", "+01:00"}, new string[] { "WEDT", "+01:00", "+01:00"}, new string[] { "WEST", "+01:00", "+01:00"}, new string[] { "WET", "+00:00", "+00:00"}, new string[] { "WST", "+08:00", "+08:00"}, new string[] { "YAKT", "+10:00", "+10:00"}, new string[] { "YEKT", "+05:00", "+05:00"} };

        /// <summary>
        /// An Unspecified kind is treated as local by ToUniversalTime. The cast truncates
        /// fractional milliseconds, so 1500.7 ms after Epoch gives 1500.
        /// </summary>
        public static long GetEpochMillis(DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        /// <summary>
        /// Inverse of GetEpochMillis: 1500 gives Epoch plus 1.5 seconds. The value already has Kind
        /// Utc, so the final ToUniversalTime leaves it unchanged.
        /// </summary>
        public static DateTime GetDateTimeFromEpochMillis(long epochMillis)
        {
            DateTime dt = Epoch;
            dt = dt.AddMilliseconds(epochMillis);
            return dt.ToUniversalTime();
        }

        /// <summary>
        /// Replaces date placeholders built from SettingData's prefix and suffix markers around
        /// keyPrefix. The bracketed form carries a .NET format string between its start and end
        /// markers. When dateTime is MinValue, the unprocessed text or defaultValue is inserted
        /// instead.
        /// </summary>
        public static String FormatDate(String keyPrefix, String prependData, DateTime dateTime, String unprocessedDate, String defaultValue, bool replaceWithoutParanthesis)
        {
            // The bare placeholder gets dateTime.ToString(), which uses the current culture's
            // default pattern.
            if (replaceWithoutParanthesis)
            {
                //if dateformat is not defined inside paranthesis, use the default format.
                prependData = prependData.Replace(SettingData.SUBSTITUTION_PREFIX + keyPrefix + SettingData.SUBSTITUTION_SUFFIX, dateTime.ToString());
            }
            // The loop stops once no bracketed placeholder remains or after five passes, so a
            // sixth placeholder stays in the text unchanged.
            for (int cnt = 0; prependData.IndexOf(SettingData.SUBSTITUTION_PREFIX + keyPrefix + SettingData.SUBSTITUTION_SUFFIX_START) != -1 && cnt < 5; cnt++)
            {
                //for now, processing 5 date formats..
                int indexStart = prependData.IndexOf(SettingData.SUBSTITUTION_PREFIX + keyPrefix + SettingData.SUBSTITUTION_SUFFIX_START);
                // This finds the first end marker in the whole string, not the first one after
                // indexStart.
                int indexEnd = prependData.IndexOf(SettingData.SUBSTITUTION_SUFFIX_END);
                // The format text is taken to start keyPrefix.Length + 2 characters after
                // indexStart, and the end marker is skipped as two characters. These offsets hold
                // only when the prefix plus start suffix, and the end suffix, are each two
                // characters long.
                int subStrIndex = keyPrefix.Length + 2;
                if (indexStart != -1 && indexEnd != -1)
                {
                    try
                    {
                        int lengthOfPattern = prependData.Length;
                        // MinValue serves as the "no date" marker here.
                        if (dateTime != DateTime.MinValue)
                        {
                            String format = prependData.Substring(indexStart + subStrIndex, indexEnd - indexStart - subStrIndex);
                            // CreateSpecificCulture("") gives the invariant culture, so month and
                            // day names come out in English regardless of machine settings.
                            prependData = prependData.Substring(0, indexStart) + dateTime.ToString(format, CultureInfo.CreateSpecificCulture("")) + prependData.Substring(indexEnd + 2, lengthOfPattern - indexEnd - 2);
                        }
                        else
                        {
                            // A null unprocessedDate falls back to defaultValue. A non-null one,
                            // even if empty, is inserted as is.
                            prependData = prependData.Substring(0, indexStart) + (unprocessedDate == null ? defaultValue : unprocessedDate) + prependData.Substring(indexEnd + 2, lengthOfPattern - indexEnd - 2);
                        }
                    }
                    catch (Exception e)
                    {
                        log.Warn("Error while parsing Date:" + dateTime + " specifiedDate:" + unprocessedDate, e);
                        // Any failure, such as an invalid format string or an end marker placed
                        // before the start, stops all further substitution and returns the text as
                        // modified so far.
                        break;
                    }
                }
            }
            return prependData;
        }

        public static DateTime ParseDateTimeWithFallback(String dateTimeStr)
        {
            // Returned unchanged if both parse attempts throw. For example, a null input makes
            // ParseDateTime throw on Trim and DateTime.Parse throw on null, so the result is the
            // current local time.
            DateTime toDate = DateTime.Now;
            try
            {
                toDate = ParseDateTime(dateTimeStr);
            }
            catch (Exception e)
            {
                log.Debug("Attempt to parse: " + dateTimeStr, e);
                try
                {
                    // Second attempt with the invariant culture, after ParseDateTime threw.
                    toDate = DateTime.Parse(dateTimeStr, CultureInfo.CreateSpecificCulture(""));
                }
                catch (Exception e2)
                {
                    log.Warn("Unable to parse the date" + dateTimeStr, e2);
                }
            }
            return toDate;
        }

        /// <summary>
        /// Tries three strategies in order and returns the first that does not throw. The final
        /// library call replaces converted without an exception, so the DateTime.Now default
        /// survives only if that call itself throws a FormatException.
        /// </summary>
        public static DateTime ParseDateTime(String dateTime)
        {
			DateTime converted = DateTime.Now;
			bool failed = true;

			// Matches a header-style date such as "Mon, 1 Jan 2024 10:00:00 PST" anywhere in the
			// trimmed text; the pattern is unanchored. The TZ group captures only uppercase
			// letters, so a numeric offset like "+0100" or a missing zone leaves it empty.
			Match match = Regex.Match(dateTime.Trim(), @"(?'Day'Sun|Mon|Tue|Wed|Thu|Fri|Sat),{0,1} (?'Day'\d+) (?'Month'Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) (?'Year'\d+) (?'Hour'\d+):(?'Minute'\d+):{0,1}(?'Second'\d*){0,1} {0,1}(?'TZ'[A-Z]*)");

			// A successful match always has non-zero length, because the pattern requires literal
			// characters.
			if (match.Length != 0)
			{
				try
				{
					// An empty TZ capture makes string.Replace throw inside ParseWithTimeZone, and
					// an unknown abbreviation yields an empty offset that TimeSpan.Parse rejects.
					// Both land in the catch below and fall through to the plain parse.
					converted = ParseWithTimeZone(dateTime, match.Groups["TZ"].Value);
					failed = false;
				}
				catch (Exception e)
				{
					log.Debug("Attempt to parse with TZ is failed, parse as usual: " + dateTime + "; error: " + e.Message);
					failed = true;
				}
			}

			if (failed == true)
			{
				try
				{
					// This uses the current culture, unlike the invariant-culture parses elsewhere
					// in this class.
					converted = DateTime.Parse(dateTime);
				}
				catch (Exception parseEx)
				{
					log.Debug("Attempt to parse as usual is failed, parse as usaDate: " + dateTime + "; error: " + parseEx.Message);
					failed = true;
					try
					{
						// Last resort: converted takes whatever the routine writes to its out
						// argument.
						Cliver.DateTimeRoutines.TryParseDateOrTime(dateTime, Cliver.DateTimeRoutines.DateTimeFormat.USA_DATE, out converted);
					}
					catch (FormatException fEx)
					{
						log.Warn("Unable to parse all known date formats: " + dateTime + "; error: " + fEx.Message);
					}

				}
			}
            return converted;
        }

        /// <summary>
        /// Tries six fixed RFC-style patterns, first with the current culture and then with en-US
        /// names, returning the first exact match. A match with a zzz offset is converted to local
        /// time because DateTimeStyles.None is used. It throws when no pattern fits.
        /// </summary>
        private static DateTime parseDateTimeConventionalExact(string s)
        {
            System.Globalization.CultureInfo provider = new CultureInfo("en-US");
            string[] dateFormats = new[] { 
                "ddd, d MMM yyyy HH:mm:ss zzz", 
                "ddd, d MMM yyyy HH:mm:ss", 
                "ddd, dd MMM yyyy HH:mm:ss", 
                "d MMM yyyy HH:mm:ss zzz", 
                "d MMM yyyy HH:mm:ss",
                "dd MMM yyyy HH:mm:ss"
            };
            DateTime dateTimeResult;
            foreach (string format in dateFormats)
                if (DateTime.TryParseExact(s, format, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateTimeResult))
                    return dateTimeResult;

            if (CultureInfo.CurrentCulture != provider)
                foreach (string format in dateFormats)
                    if (DateTime.TryParseExact(s, format, provider, DateTimeStyles.None, out dateTimeResult))
                        return dateTimeResult;

            throw new Exception("Cannot parse date: " + s);
        }

        /// <summary>
        /// Parses the date without its zone abbreviation, then shifts it from the zone's offset to
        /// the machine's local offset. Example: "10:00 PST" maps to -08:00; on a machine at -05:00,
        /// offsetInput is smaller, midDiff is 3 hours, and the result is 13:00.
        /// </summary>
        private static DateTime ParseWithTimeZone(String dateString, String timePostfix)
        {
            // Replace removes every occurrence of the abbreviation, not only the trailing one, and
            // throws when timePostfix is empty.
            String dateStr = dateString.Replace(timePostfix, string.Empty).Trim();
            // Any "UTC" or "GMT" prefix and following spaces are stripped before TimeSpan.Parse.
            // An empty lookup result throws here, outside the try below, and the exception
            // propagates to ParseDateTime.
            TimeSpan offsetInput = TimeSpan.Parse(Regex.Replace(getOffsetStringFromTimezone(timePostfix), @"(?i:(UTC|GMT)\s*)", ""));
            // This is the local offset at the moment of the call, not at the parsed date, so a
            // date on the other side of a daylight-saving change is shifted by the current offset.
            TimeSpan offsetCurrent = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            TimeSpan midDiff = offsetInput - offsetCurrent;
            midDiff = midDiff.Duration();

            try
            {
                // Both branches amount to parsed time plus (offsetCurrent minus offsetInput);
                // Duration only makes midDiff non-negative for the sign choice.
                if (offsetInput < offsetCurrent) return DateTime.Parse(dateStr, CultureInfo.CreateSpecificCulture("")) + midDiff;
                else return DateTime.Parse(dateStr, CultureInfo.CreateSpecificCulture("")) - midDiff;
            }
            catch (FormatException e)
            {
                log.Warn("Unable to parse date string: " + dateStr, e);
                // Rethrown so that ParseDateTime falls back to its other parsers.
                throw e;
            }

        }

        private static String getOffsetStringFromTimezone(String timeZone)
        {
            // Input already in "+hh:mm" or "-hh:mm" form is returned as is.
            if (Regex.IsMatch(timeZone, @"^[+-]\d\d:\d\d$"))
            {
                return timeZone;

            }

            string output = string.Empty;
            
            foreach (string[] tzpair in timezones2Offset) {
                // Table names are upper-cased, but the input is not, so a lowercase abbreviation
                // finds no row.
                if (tzpair[0].ToUpperInvariant() == timeZone) {
                    output = tzpair[1];
                    break;
                }
            }
            
            // An unknown abbreviation returns the empty string.
            return output;
        }
    }
}
