/*
 * Decides whether a message or attachment meets a rule, and rules can be nested into AND and OR
 * groups. Matches first handles groups, message size and attachment counts, which read SubRules or
 * SupplementalData. For the other types an empty pattern matches; otherwise the field from the
 * transient state is tested with checkMatch or, for dates, compared directly. checkMatch reads a
 * small pattern language (=, !=, regex: and plain text) and falls back to checkBoolean, which
 * rewrites %( ) parts into true or false and evaluates the result. EmailSizeSupplementalData holds
 * the size test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MailAttachmentDownloader.BaseTools.Extractions;
using log4net;
using System.Text.RegularExpressions;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.ProcessMessages;

namespace MailAttachmentDownloader.BaseTools.Rules
{
    [Serializable]
    public class EMailRule
    {
        public static readonly ILog logger = LogManager.GetLogger(typeof(EMailRule));

        private RuleFilterType m_filterType;
        /// <summary>
        /// Pattern text for checkMatch. For count rules it holds a whole number and for date rules
        /// a date, both parsed from this text.
        /// </summary>
        private string m_regex;
        private List<EMailRule> m_subRules;
        public Extraction m_extractionRule;

        public EMailRule() { }

        public EMailRule(RuleFilterType filterType, string regex)
        {
            this.FilterType = filterType;
            this.Regex = regex;
        }
        public EMailRule(RuleFilterType filterType, List<EMailRule> subRules)
        {
            this.FilterType = filterType;
            this.m_subRules = subRules;
        }

        
        /// <summary>
        /// Greedy, so one match runs from the first %( to the last ) in the text.
        /// </summary>
        static Regex boolRegex = new Regex(@"\%\(.*\)");
        /// <summary>
        /// A pattern is treated as boolean only if it contains %(%( followed later by )).
        /// </summary>
        static Regex checkBoolRegex = new Regex(@"%\(%\(.*\)\)");

        public RuleFilterType FilterType { get { return m_filterType; } set { m_filterType = value; } }
        public string Regex { get { return m_regex; } set { m_regex = value; } }

        /// <summary>
        /// Extra rule data: an EmailSizeSupplementalData for size rules, and a file name filter
        /// string for count rules.
        /// </summary>
        public object SupplementalData { get; set; }

        public List<EMailRule> SubRules { get { return m_subRules; } set { m_subRules = value; } }
        public Extraction ExtractionRule { get { return m_extractionRule; } set { m_extractionRule = value; } }
        
        public int GetMatchingAttachmentCount(TransientState tState)
        {
            // A null or empty filter string is passed on as null.
            return GetMatchingAttachmentCount(SupplementalData != null && !String.IsNullOrEmpty((String)SupplementalData) ? (String)SupplementalData : null, tState);
        }

        public static string ReplaceMatchingAttachmentCountTemplate(string keyPrefix, string templateStr, TransientState tState, string defaultValue)
        {
            return string.Empty;
        }
        public static int GetMatchingAttachmentCount(string filenameFilter, TransientState tState)
        {
            int nnum=0;
            return nnum;
        }

        /// <summary>
        /// An empty pattern matches. A header, folder or account with no value matches too, as
        /// does a date that could not be read; groups match when any (OR) or all (AND) of their
        /// rules do.
        /// </summary>
        public bool Matches(BaseState state, TransientState tState, String name)
        {
            switch (FilterType)
            {
                case RuleFilterType.GROUP_OR:
                    // An OR group with no rules matches. An AND group with no rules matches too,
                    // because All over an empty list is true.
                    return SubRules == null || SubRules.Count == 0 || SubRules.Any(rule => rule.Matches(state, tState, name));
                case RuleFilterType.GROUP_AND:
                    return SubRules == null || SubRules.All(rule => rule.Matches(state, tState, name));
                case RuleFilterType.EMAIL_SIZE:
                    // A size rule without size data matches every message.
                    return !(SupplementalData is EmailSizeSupplementalData) || ((EmailSizeSupplementalData)SupplementalData).Matches(tState.m_size);
                case RuleFilterType.ATTACHMENT_COUNT_GREATER_THAN:
                    // Regex holds the count limit. A null limit converts to 0, while non-numeric
                    // text throws a FormatException.
                    return GetMatchingAttachmentCount(tState) > Convert.ToInt32(Regex);
                case RuleFilterType.ATTACHMENT_COUNT_LESS_THAN:
                    return GetMatchingAttachmentCount(tState) < Convert.ToInt32(Regex);
            }

            // From here on, an empty pattern matches everything.
            if (String.IsNullOrEmpty(Regex))
            {
                return true;
            }

            switch (FilterType)
            {
                case RuleFilterType.EMAIL_FROM:
                    return matchValue(tState.m_from);
                case RuleFilterType.EMAIL_TO:
                    return matchValue(tState.m_to);
                case RuleFilterType.EMAIL_CCBCC:
                    return matchValue(tState.m_cc);
                case RuleFilterType.EMAIL_SUBJECT:
                    return matchValue(tState.m_subject);
                case RuleFilterType.EMAIL_BODY:
                    return matchValue(tState.m_body);
                case RuleFilterType.EMAIL_BODY_PLAIN_TEXT:
                    return matchValue(tState.GetEmailBody(true, false, false));
                case RuleFilterType.EMAIL_FILENAME:
                    return matchValue(name);
                case RuleFilterType.MAILBOX_FOLDER:
                case RuleFilterType.ACCOUNT_FOLDER:
                    return matchValue(tState.m_mailboxFolder);
                case RuleFilterType.ACCOUNT_EMAIL:
                case RuleFilterType.ACCOUNT_MAILBOX:
                    return matchValue(tState.m_accountEmail);
                case RuleFilterType.EMAIL_DATE_FROM:
                    // Both bounds are inclusive, and Regex is parsed with the invariant culture. A
                    // message whose date failed to parse passes both tests.
                    return !tState.m_dateProcessedWithoutErrors || tState.m_dateTime >= DateTime.Parse(Regex, System.Globalization.CultureInfo.InvariantCulture);
                case RuleFilterType.EMAIL_DATE_TO:
                    return !tState.m_dateProcessedWithoutErrors || tState.m_dateTime <= DateTime.Parse(Regex, System.Globalization.CultureInfo.InvariantCulture);
            }
            // Types not handled above never match.
            return false;
        }

        /// <summary>
        /// An empty field matches, so a rule on an empty Cc line passes. This check is needed
        /// because checkMatch returns false for empty data.
        /// </summary>
        private bool matchValue(string value)
        {
            return String.IsNullOrEmpty(value) || checkMatch(value, Regex, FilterType.ToString());
        }

        private bool evalAttachmentByNameRule(String name, RuleFilterType t)
        {
            return checkMatch(name, Regex, t.ToString());
        }
        

        /// <summary>
        /// Example: =Invoice matches exactly invoice, ignoring case, and !=Invoice matches anything
        /// else. regex:^INV\d+ is a case-sensitive regex on the original text, and plain inv
        /// matches any text containing it in any case.
        /// </summary>
        public static bool checkMatch(String data, String Regex, String type)
        {
            BaseSearchSettings.logger.Debug("Checking (" + type + ") against (" + Regex + ") with data=" + data);
            if (data == null || data.Length == 0 || Regex == null || Regex.Length == 0)
            {
                BaseSearchSettings.logger.Debug("Regex or Data was invalid, not continuing.");
                return false;
            }
            String lowerData = data.ToLowerInvariant();
            // The = test comes first; a != pattern is not caught by it, since it starts with !.
            if (Regex.StartsWith("="))
            {
                String str = Regex.Substring(1);
                if (lowerData.Equals(str.ToLowerInvariant()))
                {
                    return true;
                }
            }
            else if (Regex.StartsWith("!="))
            {
                String str = Regex.Substring(2);
                if (!lowerData.Equals(str.ToLowerInvariant()))
                {
                    return true;
                }
            }
            else if (Regex.StartsWith("regex:"))
            {
                // A new Regex is built on each call, and an invalid pattern throws an
                // ArgumentException here.
                var r = new Regex(Regex.Substring("regex:".Length));
                if (r.IsMatch(data))
                {
                    return true;
                }
            }
            else
            {
                //Otherwise, regular checks apply.
                if (data.Contains(Regex) || lowerData.Contains(Regex.ToLowerInvariant()))
                {
                    // Reached when the pattern occurs as written, or when both sides lowercased
                    // contain it.
                    return true;
                }
                else { 
                    // Only plain patterns fall back to the boolean form.
                    if (checkBoolean(data, Regex))
                    {
                        return true;
                    }
                }
            }
            BaseSearchSettings.logger.Debug("No match for (" + type + ") against (" + Regex + ") with data=" + data);
            return false;
        }

        public static bool checkBoolean(String data, String regex)
        {
            string orig = data;
            //If it doesn't match the boolean regex, immediately return false
            if (!checkBoolRegex.IsMatch(regex)) { return false; }

            // Each %( ) match loses its first and last characters and is compiled as a
            // case-insensitive regex against the data. It is then replaced by True or False, and
            // the whole result is lowercased and trimmed.
            var processedRegex = boolRegex.Replace(regex, x => { 
                var r = new Regex(x.ToString().Substring(1, x.Length - 2), RegexOptions.IgnoreCase);
                return r.IsMatch(orig).ToString();
            }).ToLowerInvariant().Trim();

            //if nothing changed, return false immediately
            if (processedRegex == regex) { return false; }

            //Otherwise, check for the simplest of situations
            if (processedRegex == "false" || processedRegex == "true")
            {
                // A pattern reduced to a single true or false needs no parser.
                return Convert.ToBoolean(processedRegex);
            }
            else {
                //Check actual expressions
                RPNParser m = new RPNParser();
                // Anything else goes to RPNParser as a boolean expression, and a null result
                // counts as no match.
                var ret = m.EvaluateExpression(processedRegex, System.Type.GetType("System.Boolean"), false, null);
                return ret != null ? Convert.ToBoolean(ret) : false;
            }
        }
    }


    [Serializable]
    public class EmailSizeSupplementalData
    {
        /// <summary>
        /// size is counted in strUnit units, and eq holds the comparison.
        /// </summary>
        public long size;
        public string eq;
        public string strUnit;
        public EmailSizeSupplementalData() { }

        public bool Matches(long actualSize)
        {
            int mul = 1;
            // Units are powers of 1000, and any other unit, including none, means bytes. For
            // example, size 5 with MB and eq >= needs at least 5,000,000 bytes.
            if (strUnit == "KB") { mul = 1000; }
            else if (strUnit == "MB") { mul = 1000 * 1000; }
            else if (strUnit == "GB") { mul = 1000 * 1000 * 1000; }
            var realSize = size * mul;
            // A blank comparison never matches.
            if (string.IsNullOrWhiteSpace(eq))
            {
                return false;
            }
            //(>=|<=|=|<|>)
            if (eq.StartsWith(">="))
            {
                // Two-character operators are tested before > and <, because those share their
                // first character.
                return actualSize >= realSize;
            }
            else if (eq.StartsWith("<="))
            {
                return actualSize <= realSize;
            }
            else if (eq.StartsWith(">"))
            {
                return actualSize > realSize;
            }
            else if (eq.StartsWith("<"))
            {
                return actualSize < realSize;
            }
            return false;
        }

    }
    

}
