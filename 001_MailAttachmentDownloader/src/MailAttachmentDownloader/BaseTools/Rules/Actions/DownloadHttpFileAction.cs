/*
 * Fetches files from web addresses found in a saved file or held in an extraction field, and makes
 * each download a saved file of its own. executeDownloadAction picks one address; DownloadFile
 * names the target, checks its type, downloads it with WebClient, registers it with tState and
 * runs the child actions and, if set, all rules on it. DownloadAllHttpFilesAction reuses
 * FindAddresses and DownloadFile for many addresses.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class DownloadHttpFileAction : DownloadAction
    {
        [NonSerialized]
        private static readonly ILog m_log = LogManager.GetLogger(typeof(DownloadHttpFileAction));

        private static readonly Random random = new Random();

        public DownloadHttpFileAction() : base(DownloadActionType.DOWNLOAD_HTTP_FILE)
        {
        }

        /// <summary>
        /// Lets subclasses supply their own action type.
        /// </summary>
        public DownloadHttpFileAction(DownloadActionType type) : base(type)
        {
        }

        public string FilenameFormat { get; set; }

        public string ExtractionFieldName { get; set; }

        public bool RunAllRulesOnDownloadedFile { get; set; }

        public string ValidFileTypes { get; set; }
        public bool IgnoreValidationFailures { get; set; }

        public override string GetDisplayString()
        {
            return Language.DownloadHttpFile;
        }

        public override bool CanHaveChildren()
        {
            return true;
        }

        /// <summary>
        /// Downloads the address held by the extraction field, or else the first web address in
        /// the saved file.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            object field;
            // The field wins only when ExtractionFieldName is set, found in m_replacedExtractions
            // and not null; otherwise the file is searched.
            string address = !string.IsNullOrEmpty(ExtractionFieldName) && tState.m_replacedExtractions.TryGetValue(ExtractionFieldName, out field) && field != null
                ? field.ToString() : FindAddresses(filename).FirstOrDefault();
            // A file with no address and no field does nothing and still returns true.
            if (address != null)
            {
                // The result of DownloadFile is ignored, so a skipped file type still counts as
                // success.
                DownloadFile(new Uri(address), session, filename, name, messageid, partNum, baseState, tState);
            }
            return true;
        }

        /// <summary>
        /// The web addresses written in the saved file.
        /// </summary>
        protected static IEnumerable<string> FindAddresses(string filename)
        {
            return Regex.Matches(File.ReadAllText(filename), @"https?://[^\s""'<>]+").Cast<Match>().Select(m => m.Value).Distinct();
        }

        /// <summary>
        /// Saves the address's content beside the saved file (named by FilenameFormat, else by the
        /// address), checks its type against ValidFileTypes, and runs the child actions (and, if
        /// set, all rules) on it.
        /// </summary>
        protected bool DownloadFile(Uri uri, Base session, string filename, string name, string messageid,
            string partNum,
            BaseState baseState, TransientState tState)
        {
            // The last segment of the address path, without any query; an address ending in a
            // slash gives an empty name.
            string downloadName = Path.GetFileName(uri.LocalPath);
            if (string.IsNullOrEmpty(downloadName))
            {
                // Gives "download" followed by a random number, with no extension, so any
                // ValidFileTypes list rejects it.
                downloadName = "download" + random.Next();
            }
            // Without FilenameFormat the file goes beside the saved file; with it the template
            // gets the count of saved files as its index and its result is used as the target as
            // it stands.
            string target = string.IsNullOrEmpty(FilenameFormat)
                ? Path.Combine(Path.GetDirectoryName(filename), FileHelper.MakeSaveable(downloadName, true))
                : FilenameActionUtils.GetFormattedSaveFilename(tState.getSavedFilesWithPath().Count, FilenameFormat, session.Title, filename, downloadName, messageid, partNum, baseState, tState, false);

            // Types may be split by commas or semicolons and carry a leading dot, and are compared
            // case-insensitively with the name's ending; example: "pdf; .DOCX" accepts a.docx. The
            // check runs before downloading, so a rejected file is never fetched.
            if (!string.IsNullOrWhiteSpace(ValidFileTypes) && !ValidFileTypes.Split(',', ';').Select(t => t.Trim().TrimStart('.')).Where(t => t.Length > 0)
                .Any(t => downloadName.EndsWith("." + t, StringComparison.OrdinalIgnoreCase)))
            {
                if (IgnoreValidationFailures)
                {
                    m_log.Warn("Skipping " + uri + ": not one of the file types " + ValidFileTypes);
                    // With IgnoreValidationFailures the address is skipped with a warning;
                    // otherwise the exception below ends the action.
                    return false;
                }
                throw new Exception("The downloaded file " + uri + " is not one of the file types " + ValidFileTypes);
            }

            using (var client = new WebClient())
            {
                // Overwrites an existing target; a network failure throws out of the action.
                client.DownloadFile(uri, target);
            }
            tState.AddSavedFile(target, session.GetLocalDB());
            // The downloaded name, not the target path's name, is passed on as the attachment
            // name.
            RunSubActions(session, target, downloadName, messageid, partNum, baseState, tState);
            if (RunAllRulesOnDownloadedFile)
            {
                RunAllRules(session, target, downloadName, messageid, partNum, baseState, tState);
            }
            return true;
        }
    }
}
