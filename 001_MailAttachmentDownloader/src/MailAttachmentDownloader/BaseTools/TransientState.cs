/*
 * Holds the working state used while one mail message is processed: the account and folder, the
 * header fields decoded from MIME, the parsed date, the matching rule group, the actions applied,
 * the files saved and the extracted values. SetMessageHeader reads a flat name/value header list
 * and sends each known header to a setter that decodes it. SetDate also parses the raw date into
 * m_dateTime. AddSavedFile records each saved path once and, when a LocalDB is given, writes a
 * file-history row built from these header fields and the matching group's name.
 */
using System;
using System.IO;
using System.Linq;
using log4net;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using System.Collections;
using System.Collections.Generic;
using MailAttachmentDownloader.Database;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.ProcessMessages;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.BaseTools.MimeTools;

namespace MailAttachmentDownloader.BaseTools
{
    public class TransientState
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof (Base));

        /// <summary>
        /// Builds a state filled with fixed example values. The date is parsed with the same helper
        /// SetDate uses, so m_dateTime agrees with m_date and m_dateProcessedWithoutErrors is true.
        /// </summary>
        public static TransientState getSampleState()
        {
            TransientState tState = new TransientState
                {
                    m_from = "ned@domain.com",
                    m_dateProcessedWithoutErrors = true
                };
            tState.m_unprocessedDate = tState.m_date = "Wed, 24 Feb 2021 12:45:26 -0800";
            tState.m_dateTime = DateTimeUtils.ParseDateTimeWithFallback(tState.m_date);
            tState.m_cc = "cc@domain.com";
            tState.m_subject = "Example Subject";
            tState.m_to = "to@domain.com";
            tState.m_id = "MA_I_120C9C22-47FF-570D-a7f8-c09c46c7b5d4@domain.com";
            tState.m_accountEmail = "service-account@domain.com";
            tState.m_mailboxFolder = "InBox";
            return tState;
        }

        public TransientState()
        {
        }

        /// <summary>
        /// Copies field by field. The collections and the rule group are reference types, so the
        /// copy and the original share the same lists, sets and dictionaries. m_processedUris,
        /// m_matchedPart, MessageProcessingState and the two OriginalCommand fields are not copied:
        /// they keep the fresh values their initializers give, or null.
        /// </summary>
        public TransientState(TransientState tState)
        {
            m_accountEmail = tState.m_accountEmail;
            m_mailboxFolder = tState.m_mailboxFolder;
            m_from = tState.m_from;
            m_to = tState.m_to;
            m_cc = tState.m_cc;
            m_date = tState.m_date;
            m_subject = tState.m_subject;
            m_body = tState.m_body;
            m_unprocessedSubject = tState.m_unprocessedSubject;
            m_unprocessedDate = tState.m_unprocessedDate;
            m_id = tState.m_id;
            m_requiresBodySearch = tState.m_requiresBodySearch;
            m_isThrottled = tState.m_isThrottled;
            m_dateProcessedWithoutErrors = tState.m_dateProcessedWithoutErrors;
            m_dateTime = tState.m_dateTime;
            m_matchingRuleGroup = tState.m_matchingRuleGroup;
            m_applyToRuleGroups = tState.m_applyToRuleGroups;
            m_dbConfig = tState.m_dbConfig;
            m_appliedActions = tState.m_appliedActions;
            m_movedToFolder = tState.m_movedToFolder;
            m_convertedFilesForPrintAction = tState.m_convertedFilesForPrintAction;
            m_processedDate = tState.m_processedDate;
            m_size = tState.m_size;
            m_savedFiles = tState.m_savedFiles;
            m_failedActions = tState.m_failedActions;
            m_replacedExtractions = tState.m_replacedExtractions;
            m_filenameFilterActionState = tState.m_filenameFilterActionState;
            m_importance = tState.m_importance;
        }

        /// <summary>
        /// Header names that SetMessageHeader recognizes. Incoming names are upper-cased before
        /// they are compared with these.
        /// </summary>
        public const string From_String = "FROM";
        public const string To_String = "TO";
        public const string Cc_String = "CC";
        public const string Date_String = "DATE";
        public const string Subject_String = "SUBJECT";
        public const string Importance_String = "IMPORTANCE";
        public const string XPriority_String = "X-PRIORITY";
        public const string XMsMailPriority_String = "X-MSMAIL-PRIORITY";
        public string m_accountEmail;
        public string m_mailboxFolder;
        public string m_from;
        public string m_to;
        public string m_cc;
        public string m_date;
        public string m_subject;
        public string m_body;
        public string m_unprocessedSubject;
        public string m_unprocessedDate;


        /// <summary>
        /// Stays NORMAL unless an X-Priority, X-MSMail-Priority or Importance header sets HIGH or
        /// LOW.
        /// </summary>
        public Importance m_importance = Importance.NORMAL;


        public string m_id;
        public long m_size;

        public bool m_requiresBodySearch;
        public bool m_isThrottled;
        /// <summary>
        /// Set by SetDate. AddSavedFile uses it to decide whether m_dateTime can serve as the email
        /// date.
        /// </summary>
        public bool m_dateProcessedWithoutErrors;

        /// <summary>
        /// Defaults to the time of construction and keeps that value when no date header parses.
        /// </summary>
        public DateTime m_dateTime = DateTime.Now;

        public RuleGroup m_matchingRuleGroup;

        public HashSet<RuleGroup> m_applyToRuleGroups;

        public DatabaseConfig m_dbConfig;

        public List<ActionRuleGroupPair> m_appliedActions = new List<ActionRuleGroupPair>();

        public HashSet<string> m_movedToFolder = new HashSet<string>();

        public Dictionary<ConversionDetail, string> m_convertedFilesForPrintAction =
            new Dictionary<ConversionDetail, string>();

        public HashSet<string> m_processedUris = new HashSet<string>();

        public DateTime m_processedDate = DateTime.Now;

        public ArrayList OriginalCommandResponse;
        public string OriginalCommandRequest;


        /// <summary>
        /// Holds the paths exactly as they were given to AddSavedFile. getSavedFiles strips them to
        /// bare file names.
        /// </summary>
        private List<string> m_savedFiles = new List<string>();

        public SimplePart m_matchedPart = new SimplePart();

        public MessageProcessingState MessageProcessingState = new MessageProcessingState();

        public List<string> m_failedActions=new List<string>();

        public Dictionary<string,object> m_replacedExtractions=new Dictionary<string, object>();

        public Dictionary<object, FilenameFilterActionProcessingState> m_filenameFilterActionState = new Dictionary<object, FilenameFilterActionProcessingState>();



        /// <summary>
        /// Returns the live list, not a copy, so changes made by the caller change this state.
        /// </summary>
        internal List<string> getSavedFilesWithPath()
        {
            return m_savedFiles;
        }

        /// <summary>
        /// Returns a new list of file names only. For example, a saved path ending in \out\a.pdf
        /// becomes a.pdf. The result is null only after SetSavedFiles(null).
        /// </summary>
        internal List<string> getSavedFiles()
        {
            if (m_savedFiles != null)
            {
                return new List<string>(m_savedFiles.Select(e=>Path.GetFileName(e)));
            }

            return null;
        }

        /// <summary>
        /// Replaces the list by reference. AddSavedFile uses m_savedFiles without a null check, so
        /// the list must not be null when files are later added.
        /// </summary>
        public void SetSavedFiles(List<string> savedFiles)
        {
            this.m_savedFiles = savedFiles;
        }

        /// <summary>
        /// Records the file with the status "Success".
        /// </summary>
        public void AddSavedFile(string savedFile, LocalDB db)
        {
            AddSavedFile(savedFile, "Success", db);
        }

        /// <summary>
        /// Stores an extracted value under FieldName, replacing any earlier value for that name. A
        /// null value is ignored, so an earlier value for that name stays.
        /// </summary>
        public void AddExtraction(string FieldName, Object extracted)
        {
            if (m_replacedExtractions == null || extracted == null)
            {
                return;
            }
            if (m_replacedExtractions.ContainsKey(FieldName))
            {
                m_replacedExtractions.Remove(FieldName);
            }
            m_replacedExtractions.Add(FieldName, extracted);
        }

        /// <summary>
        /// The path is added to the in-memory list only if it is not already there. With no
        /// LocalDB, that is all that happens. Otherwise a history row is written, and any error
        /// while building or writing it is logged and not rethrown.
        /// </summary>
        public void AddSavedFile(string savedFile, string status, LocalDB db)
        {
            if (!m_savedFiles.Contains(savedFile))
            {
                m_savedFiles.Add(savedFile);
            }

            var tState = this;

            if (db == null)
            {
                return;
            }

            try
            {
                var exists = File.Exists(savedFile);
                // A row is written when the file exists or a status is given. With a null status
                // and a missing file, nothing is recorded. For a missing file that has a status,
                // Size is -1.
                if (exists || status != null)
                {
                    var fileHistoryInfo = new FileHistoryInfo
                        {
                            Account = tState.m_accountEmail,
                            DateProcessed = DateTime.Now,
                            Filename = savedFile,
                            Size = exists ? new FileInfo(savedFile).Length : -1,
                            RuleName = m_matchingRuleGroup != null ? m_matchingRuleGroup.GroupName : null,
                            EmailFrom = tState.m_from,
                            EmailTo = tState.m_to,
                            EmailCc = tState.m_cc,
                            Status = status,
                            EmailSubject = tState.m_subject,
                            EmailDate =
                                tState.m_dateProcessedWithoutErrors && tState.m_dateTime > DateTime.MinValue
                                    ? tState.m_dateTime
                                    : DateTime.Now,
                        };
                    db.AddFileProcessed(fileHistoryInfo);
                }
            }
            catch (Exception ee)
            {
                logger.Error("error updating conversion database table ", ee);
            }
        }

        /// <summary>
        /// Expects a flat list of alternating names and values, for example Subject, Hi,
        /// X-Priority, High. The index advances twice per pair. Names are compared
        /// case-insensitively, unknown headers are ignored, and a later header of the same name
        /// overwrites an earlier one. With an odd count, reading the last value fails. The same
        /// happens when an entry is not a string. That exception is logged and stops the loop,
        /// keeping the pairs already read.
        /// </summary>
        public void SetMessageHeader(ArrayList messageHeader)
        {
            for (int i = 0; i < messageHeader.Count; i++)
            {
                try
                {
                    string name = (string)messageHeader[i];
                    string value = (string)messageHeader[++i];

                    if (name.ToUpperInvariant() == From_String)
                    {
                        SetFrom(value);
                    }
                    else if (name.ToUpperInvariant() == To_String)
                    {
                        SetTo(value);
                    }
                    else if (name.ToUpperInvariant() == Cc_String)
                    {
                        SetCc(value);
                    }
                    else if (name.ToUpperInvariant() == Date_String)
                    {
                        SetDate(value);
                    }
                    else if (name.ToUpperInvariant() == Subject_String)
                    {
                        SetSubject(value);
                    }
                    else if (name.ToUpperInvariant() == XPriority_String || name.ToUpperInvariant() == XMsMailPriority_String)
                    {
                        // Only the words HIGH or LOW, in any case, change the importance here. Any
                        // other value leaves it as it was.
                        if (!String.IsNullOrWhiteSpace(value))
                        {
                            value = value.Trim();
                            if (value.ToUpperInvariant() == "HIGH")
                            {
                                this.m_importance = Importance.HIGH;
                            }
                            else if (value.ToUpperInvariant() == "LOW")
                            {
                                this.m_importance = Importance.LOW;
                            }
                        }
                    }
                    else if (name.ToUpperInvariant() == Importance_String)
                    {
                        if (!String.IsNullOrWhiteSpace(value))
                        {
                            value = value.Trim();
                            // The Importance header also accepts 1 for HIGH and -1 for LOW.
                            if (value.ToUpperInvariant() == "HIGH" || value.ToUpperInvariant() == "1")
                            {
                                this.m_importance = Importance.HIGH;
                            }
                            else if (value.ToUpperInvariant() == "LOW" || value.ToUpperInvariant() == "-1")
                            {
                                this.m_importance = Importance.LOW;
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    logger.Warn("error while parsing message header as pairs string --> " + messageHeader, e);
                    break;
                }
            }
        }

        public void SetSubject(string subject)
        {
            // The subject is MIME-decoded, and the decoded text is stored in both subject fields.
            subject = MIME_EncodingUtil.DecodeMime(subject);
            this.m_unprocessedSubject = subject;
            this.m_subject = subject;
        }

        public void SetFrom(string from)
        {
            from = MIME_EncodingUtil.DecodeMime(from);
            this.m_from = from;
        }

        public void SetBody(string body)
        {
            body = MIME_EncodingUtil.DecodeMime(body);
            this.m_body = body;
        }

        public void SetTo(string to)
        {
            to = MIME_EncodingUtil.DecodeMime(to);
            this.m_to = to;
        }

        public void SetCc(string cc)
        {
            cc = MIME_EncodingUtil.DecodeMime(cc);
            this.m_cc = cc;
        }

        /// <summary>
        /// The raw header value is kept in m_unprocessedDate and is the value parsed, while m_date
        /// holds the decoded text. When parsing returns DateTime.MinValue, the flag is cleared and
        /// m_dateTime keeps its earlier value.
        /// </summary>
        public void SetDate(string date)
        {
            this.m_unprocessedDate = date;
            date = MIME_EncodingUtil.DecodeMime(date);
            DateTime dateTimeTest = DateTimeUtils.ParseDateTimeWithFallback(this.m_unprocessedDate);
            if (dateTimeTest == DateTime.MinValue)
            {
                this.m_dateProcessedWithoutErrors = false;
            }
            else
            {
                this.m_dateProcessedWithoutErrors = true;
                this.m_dateTime = dateTimeTest;
            }
            this.m_date = date;
        }

        /// <summary>
        /// Pairs the action with whatever group is in m_matchingRuleGroup at the moment of the
        /// call, so that group must be set first. If it is not, RuleGroup is null.
        /// </summary>
        public void AddAppliedAction(DownloadAction action)
        {
            RuleGroup ruleGroup = this.m_matchingRuleGroup;
            ActionRuleGroupPair newActionPair = new ActionRuleGroupPair();
            newActionPair.Action = action;
            newActionPair.RuleGroup = ruleGroup;
            this.m_appliedActions.Add(newActionPair);
        }

        public string GetEmailBody(bool txt, bool html, bool source)
        {
            return null;
        }
    }
}
