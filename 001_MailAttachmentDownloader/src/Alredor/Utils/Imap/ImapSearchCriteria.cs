using System;
using System.Collections.Generic;
using System.Globalization;

namespace Alredor.Utils.Imap
{
    /// <summary>
    /// The keys of an IMAP UID SEARCH; ToString gives them joined, or ALL when there are none.
    /// </summary>
    public class ImapSearchCriteria
    {
        private readonly List<string> m_keys = new List<string>();

        private static string Quote(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public void addMessageIDLargerThan(long uid) { m_keys.Add("UID " + (uid + 1) + ":*"); }
        public void addGMailAttachment() { m_keys.Add("X-GM-RAW " + Quote("has:attachment")); }
        public void addMultipart() { m_keys.Add("HEADER Content-Type " + Quote("multipart")); }
        public void addLargerThan(long size) { if (size > 0) m_keys.Add("LARGER " + size); }
        public void addFrom(string value) { m_keys.Add("FROM " + Quote(value)); }
        public void addTo(string value) { m_keys.Add("TO " + Quote(value)); }
        public void addCCorBCC(string value) { m_keys.Add("OR CC " + Quote(value) + " BCC " + Quote(value)); }
        public void addSubject(string value) { m_keys.Add("SUBJECT " + Quote(value)); }
        public void addBody(string value) { m_keys.Add("BODY " + Quote(value)); }
        public void addDateFrom(string date) { m_keys.Add("SINCE " + ImapDate(date)); }
        public void addDateTo(string date) { m_keys.Add("BEFORE " + ImapDate(date)); }

        /// <summary>
        /// A date as IMAP writes it (01-Feb-2024); text that is no date is passed on as it is.
        /// </summary>
        private static string ImapDate(string date)
        {
            DateTime parsed;
            return DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)
                ? parsed.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) : date;
        }

        public override string ToString()
        {
            return m_keys.Count == 0 ? "ALL" : string.Join(" ", m_keys);
        }
    }
}
