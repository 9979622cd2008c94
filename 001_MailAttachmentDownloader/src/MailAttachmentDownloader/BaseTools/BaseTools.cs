/*
 * Decides which email attachments a rule group accepts, and defines the actions that run for an
 * accepted attachment's file. EMailRule tests one message field from TransientState, or the
 * attachment name, against a pattern string whose prefix picks the kind of comparison; date rules
 * instead treat that string as an inclusive bound. RuleGroup first checks the attachment's name
 * and MIME type through AdvancedSearchSettings.MatchFileTypeAndReturn, then requires every one of
 * its rules to pass, and also carries the DownloadAction list and output settings. The two
 * actions, launching a script with templated arguments and writing a templated metadata file
 * beside the given file, both expand their templates with BaseSearchSettings.ReplaceTemplate. The
 * fields of TransientState must be filled for the current message before any matching, because
 * rules read them directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Linq;
using MailAttachmentDownloaderApi;
using log4net;



namespace MailAttachmentDownloader.BaseTools
{
    ///////////////////////////////////////////
    //// BaseTools.cs
    ///////////////////////////////////////////
    [System.Serializable]
    public enum RuleFilterType
    {
        /// <summary>
        /// Each value picks the field EMailRule.Matches tests: the first four and EMAIL_CCBCC read
        /// TransientState text fields, the two DATE values turn the rule text into a date bound,
        /// and EMAIL_FILENAME tests the attachment name passed in.
        /// </summary>
        EMAIL_FROM,
        EMAIL_TO,
        EMAIL_SUBJECT,
        EMAIL_BODY,
        EMAIL_DATE_FROM,
        EMAIL_DATE_TO,
        EMAIL_FILENAME,
        /// <summary>
        /// Compared only against tState.m_cc by Matches.
        /// </summary>
        EMAIL_CCBCC
    }

    /// <summary>
    /// Each action stores its DownloadActionType at construction, so RuleGroup.getDownloadAction
    /// can look it up by kind.
    /// </summary>
    [System.Serializable]
    public abstract class DownloadAction
    {
        public static readonly ILog logger = LogManager.GetLogger(typeof(DownloadAction));
        private DownloadActionType m_actionType;

        /// <summary>
        /// Implementations take the file path, attachment name, message id and part number together
        /// with both state objects, and pass them on to template expansion.
        /// </summary>
        public abstract void executeDownloadAction(string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState);

        protected DownloadAction(DownloadActionType actionType)
        {
            m_actionType = actionType;
        }

        public DownloadActionType getDownloadActionType()
        {
            return m_actionType;
        }

    }

    /// <summary>
    /// One filter made of a field selector and a pattern string.
    /// </summary>
    [System.Serializable]
    public class EMailRule
    {
        private RuleFilterType m_filterType;
        /// <summary>
        /// Despite the name, this holds more than a regex: a leading "-" means exact match, "!-"
        /// means not equal, "r " means regular expression, anything else means substring; for date
        /// filters it holds a date string.
        /// </summary>
        private string m_regex;

        public EMailRule()
        {
        }

        public EMailRule(RuleFilterType filterType, string regex)
        {
            this.FilterType = filterType;
            this.Regex = regex;
        }

        public RuleFilterType FilterType
        {
            get
            {
                return m_filterType;
            }
            set
            {
                m_filterType = value;
            }
        }

        public string Regex
        {
            get
            {
                return m_regex;
            }
            set
            {
                m_regex = value;
            }
        }

        /// <summary>
        /// A null or empty pattern makes the rule pass for every message, whatever its type.
        /// </summary>
        public bool Matches(TransientState tState, string name)
        {
            // If there is no regex text to match against, then just return true.
            if ((Regex == null) || (Regex.Length == 0))
            {
                return true;
            }

            // Now we do the matching
            bool ret_val = false;

            switch (this.FilterType)
            {
                case RuleFilterType.EMAIL_FROM:
                    ret_val = matchStrings(tState.m_from, RuleFilterType.EMAIL_FROM);
                    break;
                case RuleFilterType.EMAIL_TO:
                    ret_val = matchStrings(tState.m_to, RuleFilterType.EMAIL_TO);
                    break;
                case RuleFilterType.EMAIL_CCBCC:
                    ret_val = matchStrings(tState.m_cc, RuleFilterType.EMAIL_CCBCC);
                    break;
                case RuleFilterType.EMAIL_SUBJECT:
                    ret_val = matchStrings(tState.m_subject, RuleFilterType.EMAIL_SUBJECT);
                    break;
                case RuleFilterType.EMAIL_BODY:
                    ret_val = matchStrings(tState.m_body, RuleFilterType.EMAIL_BODY);
                    break;
                case RuleFilterType.EMAIL_DATE_FROM:
                    // The text is parsed with the invariant culture, and a value that is not a
                    // date throws here; Matches does not catch it.
                    DateTime fromDate = DateTime.Parse(Regex, CultureInfo.InvariantCulture);
                    if (tState.m_dateProcessedWithoutErrors)
                    {
                        // The bound is inclusive, and a rule date with no time part parses to
                        // midnight, so it admits the whole of that day.
                        ret_val = tState.m_dateTime >= fromDate;
                    }
                    else
                    {
                        // treat it as OK if the date is unparseable
                        // better to get something than to get nothing.
                        BaseSearchSettings.logger.Warn("DateOnFilter: Date is not formatted in an acceptable way.  Value: "
                            + tState.m_unprocessedDate + ".  Instead the DateTime: " + tState.m_dateTime);
                        // A message whose own date could not be parsed passes both date filters
                        // rather than being dropped.
                        ret_val = true;
                    }
                    break;
                case RuleFilterType.EMAIL_DATE_TO:
                    // A date-only bound parses to midnight, so a message sent at 10:00 on that
                    // same day fails the <= test below.
                    DateTime toDate = DateTime.Parse(Regex, CultureInfo.InvariantCulture);
                    if (tState.m_dateProcessedWithoutErrors)
                    {
                        ret_val = tState.m_dateTime <= toDate;
                    }
                    else
                    {
                        // treat it as OK if the date is unparseable
                        // better to get something than to get nothing.
                        BaseSearchSettings.logger.Warn("DateToFilter: Date is not formatted in an acceptable way.  Value: "
                            + tState.m_unprocessedDate + ".  Instead the DateTime: " + tState.m_dateTime);

                        ret_val = true;
                    }
                    break;
                case RuleFilterType.EMAIL_FILENAME:
                    {
                        // Unlike the other text filters, this one tests the name argument, not a
                        // field of tState.
                        ret_val = matchStrings(name, RuleFilterType.EMAIL_FILENAME);
                        break;
                    }
            }

            return ret_val;
        }

        /// <summary>
        /// Chooses the comparison from the prefix of Regex, and returns true on a match or false
        /// after falling through.
        /// </summary>
        private bool matchStrings(string theString, RuleFilterType filterType)
        {
            BaseSearchSettings.logger.Debug("Beginning matchStrings, FilterType: [" + filterType + "], Filter: [" + Regex + "], Value: [" + theString);

            // An empty or null field value passes even exact-match and not-equal filters, since
            // this returns before any prefix is examined.
            if ((theString == null) || (theString.Length == 0) || (Regex == null) || (Regex.Length == 0))
            {
                BaseSearchSettings.logger.Debug("MatchStrings will automatically return matched because of the lack of a regex filter or value");
                return true;
            }

            // The lowercased copy makes the exact, not-equal and substring modes case-insensitive;
            // the regex mode below uses the original text.
            string sourceString = theString.ToLowerInvariant();

            // The operation that matches strings exactly
            if (Regex.StartsWith("-"))
            {
                // For example, "-Invoice.pdf" matches a value of "invoice.PDF", because both sides
                // are lowercased before Equals.
                string notFilter = Regex.Substring(1);
                // We always use string comparison here
                if (sourceString.Equals(notFilter.ToLowerInvariant()))
                {
                    return true;
                }
            }
            // This is a Not operation: matches when the strings differ
            else if (Regex.StartsWith("!-"))
            {
                // For example, "!-spam" passes every value except "spam" in any letter case.
                string exactMatchFilter = Regex.Substring(2);
                if (!sourceString.Equals(exactMatchFilter.ToLowerInvariant()))
                {
                    return true;
                }
            }
            // The regex version
            else if (Regex.StartsWith("r "))
            {
                string filter = Regex.Substring(2);
                // The pattern is the text after "r ", built with default options, so it is
                // case-sensitive; an invalid pattern throws ArgumentException, which is not caught
                // here.
                Regex regexMatch = new Regex(filter);
                if (regexMatch.IsMatch(theString))
                {
                    return true;
                }
            }
            // The default version that is contains
            else
            {
                // The second test, with both sides lowercased, covers the first; for example,
                // "report" matches "Monthly_Report.pdf".
                if (theString.Contains(Regex) || sourceString.Contains(Regex.ToLowerInvariant()))
                {
                    return true;
                }
            }

            // Reached only when the chosen mode found no match.
            BaseSearchSettings.logger.Debug("Ending matchStrings, FilterType: [" + filterType + "], Filter: [" + Regex + "], Value: [" + theString);
            return false;
        }
    }

    /// <summary>
    /// A named set of rules, joined by AND, together with its download actions, file-type filter
    /// and output settings.
    /// </summary>
    [System.Serializable]
    public class RuleGroup
    {
        private string m_groupName = null;
        private List<EMailRule> m_regexRulesList = new List<EMailRule>();
        private List<DownloadAction> m_actionsList = new List<DownloadAction>();
        /// <summary>
        /// DownloadFileType and the list below are handed to
        /// AdvancedSearchSettings.MatchFileTypeAndReturn by MatchRule.
        /// </summary>
        private DownloadFileType m_downloadFileType;
        private ICollection<string> m_downloadFileTypeOtherList = new List<string>();
        public static readonly ILog logger = LogManager.GetLogger(typeof(RuleGroup));

        private string m_outputFolder;
        private string m_outputFilenameConvention;
        private string m_indexFormat;
        private bool m_csvEncoding;

        public RuleGroup() { }

        public void OnLoad()
        {
        }

        public string GroupName
        {
            get
            {
                // Null is replaced with an empty string, so callers always get a string back.
                if (m_groupName == null) { m_groupName = string.Empty; }
                return m_groupName;
            }
            set { m_groupName = value; }
        }

        public List<EMailRule> RegexRulesList {
            get
            {
                // Lists that were set to null are recreated on read, so callers never see null.
                if (m_regexRulesList == null) { m_regexRulesList = new List<EMailRule>(); }
                return m_regexRulesList;
            }
            set { m_regexRulesList = value; }
        }

        public List<DownloadAction> DownloadActionsList
        {
            get
            {
                if (m_actionsList == null) { m_actionsList = new List<DownloadAction>(); }
                return m_actionsList;
            }
            set { m_actionsList = value; }
        }

        /// <summary>
        /// Returns the first action of the requested kind; later actions of the same kind are never
        /// returned, and the result is null when none exists.
        /// </summary>
        public DownloadAction getDownloadAction(DownloadActionType actionType)
        {
            foreach (var daction in this.DownloadActionsList)
            {
                if (daction.getDownloadActionType() == actionType)
                {
                    return daction;
                }
            }
            return null;
        }

        public DownloadFileType DownloadFileType
        {
            get
            {
                return m_downloadFileType;
            }
            set
            {
                m_downloadFileType = value;
            }
        }

        public ICollection<string> DownloadFileTypeOtherList
        {
            get
            {
                if (m_downloadFileTypeOtherList == null) { m_downloadFileTypeOtherList = new List<string>(); }
                return m_downloadFileTypeOtherList;
            }
            set { m_downloadFileTypeOtherList = value; }
        }

        public String OutputFolder
        {
            get
            {
                return m_outputFolder;
            }
            set
            {
                m_outputFolder = value;
            }
        }

        public String OutputFilenameConvention
        {
            get
            {
                return m_outputFilenameConvention;
            }
            set
            {
                m_outputFilenameConvention = value;
            }
        }

        public String IndexFormat
        {
            get
            {
                return m_indexFormat;
            }
            set
            {
                m_indexFormat = value;
            }
        }

        public bool CsvEncoding
        {
            get
            {
                return m_csvEncoding;
            }
            set
            {
                m_csvEncoding = value;
            }
        }

        /// <summary>
        /// True when any rule filters on EMAIL_BODY, even one whose pattern is empty and would
        /// therefore pass every message.
        /// </summary>
        public bool requiresSearchBody()
        {
            foreach (var rule in this.RegexRulesList)
            {
                if (rule.FilterType.Equals(RuleFilterType.EMAIL_BODY))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the regex's against a filename
        /// </summary>
        public bool MatchRule(AdvancedSearchSettings settings, BaseState state, TransientState tState, string messageid, string partNum, string contentType, string name)
        {
            // Starts as true, so a group with no rules accepts any attachment that passes the type
            // check.
            bool ret_val = true;

            BaseSearchSettings.logger.Debug("MatchRule: Beginning rule matching for filename: " + messageid);

            // When name is null, neither the type check nor any rule runs, and the method returns
            // true.
            if (name != null)
            {
                // make sure to check the file extension against the MIME type...
                if ((null == contentType) || (null != settings.MatchFileTypeAndReturn(name, contentType, DownloadFileType, DownloadFileTypeOtherList)))
                {
                    // Reached when there is no content type to check, or when
                    // MatchFileTypeAndReturn gave a non-null result, which counts as accepting the
                    // type.
                    BaseSearchSettings.logger.Debug("Passed MatchFile");

                    // Rules are tested in list order.
                    foreach (var rule in RegexRulesList)
                    {
                        if (rule.Matches(tState, name))
                        {
                            if ((rule.Regex != null) && (rule.Regex.Length > 0))
                            {
                                BaseSearchSettings.logger.Debug("Passed MatchRule on regex: " + rule.FilterType);
                            }
                        }
                        else
                        {
                            BaseSearchSettings.logger.Debug("MatchRule: Failed Match on rule type: [" + rule.FilterType + "] and rule regex: [" + rule.Regex);
                            ret_val = false;
                            // Stops at the first failing rule, so later rules, including date
                            // rules whose text could throw, are not evaluated.
                            break;
                        }
                    }
                }
                else
                {
                    // The type check failed, so the rules are not tested at all.
                    ret_val = false;
                }
            }
            else
            {
                BaseSearchSettings.logger.Debug("MatchRule is disregarding this message: " + tState.m_subject);
            }

            BaseSearchSettings.logger.Debug("Ending matchRule.  Messageid: " + messageid + "    Ret_val: " + ret_val);
            return ret_val;
        }
    }

    /// <summary>
    /// Identifies an action's kind for lookup via getDownloadAction.
    /// </summary>
    [System.Serializable]
    public enum DownloadActionType
    {
        SAVE_META_DATA,
        RUN_SCRIPT
    }


    /// <summary>
    /// Runs an external program for a file, with arguments built from a template.
    /// </summary>
    [System.Serializable]
    public class RunScriptAction : DownloadAction
    {
        private string m_scriptToRun;
        private string m_scriptArgs;

        public RunScriptAction() : base(DownloadActionType.RUN_SCRIPT)
        {
        }

        public string Script
        {
            get
            {
                return m_scriptToRun;
            }
            set
            {
                m_scriptToRun = value;
            }
        }

        public string ScriptArgs
        {
            get
            {
                return m_scriptArgs;
            }
            set
            {
                m_scriptArgs = value;
            }
        }

        /// <summary>
        /// Executes the action according to the setting configured
        /// </summary>
        public override void executeDownloadAction(string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // With no script set, the action does nothing.
            if (Script != null && Script.Length > 0)
            {
                try
                {
                    // set 5 minute timeout on processing this script
                    int timeout_ms = 300000;

                    // Arguments are expanded without CSV encoding; null arguments stay null and
                    // are passed as they are.
                    string argsToUse = this.ScriptArgs;
                    if (argsToUse != null)
                    {
                        argsToUse = BaseSearchSettings.ReplaceTemplate(argsToUse, filename, name, messageid, partNum, tState, false, baseState);
                    }

                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = Script;
                        process.StartInfo.Arguments = argsToUse;
                        // Shell execution must be off for the standard output and error
                        // redirection below to be allowed.
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardError = true;

                        StringBuilder output = new StringBuilder();
                        StringBuilder error = new StringBuilder();

                        DataReceivedEventHandler outputHandler = null;
                        DataReceivedEventHandler errorHandler = null;

                        // Each handle is signalled when its stream delivers a null Data, which
                        // marks the end of that stream, so the waits below know all output has
                        // been read.
                        using (AutoResetEvent OutputWaitHandle = new AutoResetEvent(false))
                        using (AutoResetEvent ErrorWaitHandle = new AutoResetEvent(false))
                        {
                            outputHandler = (sender, e) =>
                            {
                                if (e.Data == null)
                                {
                                    OutputWaitHandle.Set();
                                }
                                else
                                {
                                    // Lines are added from the process's reader callbacks, not
                                    // from this thread.
                                    output.AppendLine(e.Data);
                                }

                            };
                            errorHandler = (sender, e) =>
                            {
                                if (e.Data == null)
                                {
                                    ErrorWaitHandle.Set();
                                }
                                else
                                {
                                    error.AppendLine(e.Data);
                                }
                            };

                            // Handlers are attached before Start, so no output line is missed.
                            process.OutputDataReceived += outputHandler;
                            process.ErrorDataReceived += errorHandler;

                            DownloadAction.logger.Debug("SCRIPT EXECUTION STATE: Starting the process: " + Script + " with arguments: " + argsToUse);

                            process.Start();

                            DownloadAction.logger.Debug("SCRIPT EXECUTION STATE: Started the process: " + Script + " with arguments: " + argsToUse);

                            // Both streams are read asynchronously, so a script that fills one
                            // pipe cannot block while this code waits on the other.
                            process.BeginOutputReadLine();
                            process.BeginErrorReadLine();

                            DownloadAction.logger.Debug("SCRIPT EXECUTION STATE: Set-up output handling for process: " + Script + " with arguments: " + argsToUse);

                            // The waits run one after another, each up to 300000 ms, so the worst
                            // case is about 15 minutes; if the process does not exit, the stream
                            // handles are not waited on.
                            if (process.WaitForExit(timeout_ms) &&
                                OutputWaitHandle.WaitOne(timeout_ms) &&
                                ErrorWaitHandle.WaitOne(timeout_ms))
                            {
                                // Success means the process exited and both streams reached their
                                // end within the timeouts.
                                DownloadAction.logger.Debug("Completed processing script -- exit code: " + process.ExitCode);
                            }
                            else
                            {
                                // Timed out.
                                DownloadAction.logger.Warn("Failed to execute the following script in the time alotted:       " + Script);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure, such as template expansion or starting a missing program, is
                    // logged with the file path and is not rethrown, so the caller carries on.
                    DownloadAction.logger.Error("Failed trying to run the following script:  " + filename, e);
                }
            }
        }

    }

    /// <summary>
    /// Writes an index text file, expanded from a template, next to the given file.
    /// </summary>
    [System.Serializable]
    public class SaveMetaDataAction : DownloadAction
    {
        private string m_indexFormat;
        private bool m_csvEncoding;

        public SaveMetaDataAction() : base(DownloadActionType.SAVE_META_DATA)
        {
        }

        public string IndexFormat
        {
            get
            {
                return m_indexFormat;
            }
            set
            {
                m_indexFormat = value;
            }
        }

        public bool CsvEncoding
        {
            get
            {
                return m_csvEncoding;
            }
            set
            {
                m_csvEncoding = value;
            }
        }


        /// <summary>
        /// Executes the action according to the setting configured
        /// </summary>
        public override void executeDownloadAction(string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // With no index format set, no file is written.
            if (IndexFormat != null && IndexFormat.Length > 0)
            {
                try
                {
                    // Replace the variables in the index file

                    string indexString = BaseSearchSettings.ReplaceTemplate(IndexFormat, filename, name, messageid, partNum, tState, this.CsvEncoding, baseState);
                    // The metadata path is the full file path with METADATA_EXTENSION appended:
                    // "a.pdf" becomes "a.pdf" followed by that extension.
                    string indexFilename = filename + BaseSearchSettings.METADATA_EXTENSION;

                    // Write the index file to disk
                    System.IO.File.WriteAllText(indexFilename, indexString);
                }
                catch (Exception e)
                {
                    // A failed write is logged and not rethrown, so the downloaded file stays in
                    // place.
                    DownloadAction.logger.Error("Failed to write metadata index file.  " + filename, e);
                }
            }
        }

    }
}
