using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MailAttachmentDownloader.BaseTools;

namespace MailAttachmentDownloader.Utils
{
    /// <summary>
    /// Fills {Field} placeholders in the user's templates (file names, metadata, SQL, commands)
    /// from the message being processed.
    /// </summary>
    public static class TemplateHelper
    {
        private static readonly Regex s_emailRegex = new Regex(@"[A-Za-z0-9._%+\-']+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}");

        /// <summary>
        /// Replaces the message fields, the extracted fields and {DateReceived(format)}; a
        /// placeholder with no value stays as written. With csv each value is CSV-quoted.
        /// </summary>
        public static string ReplaceTemplate(string template, string name, string originalName, string messageid, string partNum,
            TransientState tState, bool csv, BaseState state)
        {
            if (string.IsNullOrEmpty(template))
                return template;

            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "Filename", name },
                { "OriginalFilename", originalName },
                { "MessageId", messageid },
                { "PartNumber", partNum },
                { "Folder", state != null && state.m_currentFolder != null ? state.m_currentFolder.GetFullPath() : null },
            };
            if (tState != null)
            {
                values["ToField"] = tState.m_to;
                values["FromField"] = tState.m_from;
                values["CcField"] = tState.m_cc;
                values["Subject"] = tState.m_subject;
                values["BodyField"] = tState.m_body;
                values["Account"] = tState.m_accountEmail;
                if (tState.m_replacedExtractions != null)
                    foreach (var extraction in tState.m_replacedExtractions)
                        values[extraction.Key] = extraction.Value == null ? null : extraction.Value.ToString();
            }

            string result = Regex.Replace(template, Regex.Escape(SettingData.SUBSTITUTION_PREFIX) + @"(\w+)" + Regex.Escape(SettingData.SUBSTITUTION_SUFFIX), match =>
            {
                string value;
                if (!values.TryGetValue(match.Groups[1].Value, out value) || value == null)
                    return match.Value;
                return csv ? getLS(value, true) : value;
            });

            if (tState != null)
                result = DateTimeUtils.FormatDate("DateReceived", result, tState.m_dateProcessedWithoutErrors ? tState.m_dateTime : DateTime.MinValue,
                    tState.m_unprocessedDate, string.Empty, true);
            return result;
        }

        public static string ComposeUniqueId(string messageid, string partNum)
        {
            return messageid + "-" + partNum;
        }

        /// <summary>
        /// A value for a CSV line: with quote it is put in double quotes, inner quotes doubled.
        /// </summary>
        public static string getLS(string value, bool quote)
        {
            value = value ?? string.Empty;
            return quote ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }

        /// <summary>
        /// The e-mail addresses found in a header, joined by commas; with quote each is CSV-quoted.
        /// </summary>
        public static string ExtractEmailsToCSV(string addresses, bool quote)
        {
            if (string.IsNullOrEmpty(addresses))
                return string.Empty;
            var found = new List<string>();
            foreach (Match match in s_emailRegex.Matches(addresses))
                found.Add(quote ? getLS(match.Value, true) : match.Value);
            return string.Join(",", found);
        }
    }
}
