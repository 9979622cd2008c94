/*
 * Downloads every web address found in a saved file, filtered by comma-separated include and
 * exclude lists, reusing DownloadHttpFileAction's address search and download.
 */
using System;
using System.Linq;
using log4net;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class DownloadAllHttpFilesAction : DownloadHttpFileAction
    {
        [NonSerialized]
        private static readonly ILog m_log = LogManager.GetLogger(typeof(DownloadAllHttpFilesAction));

        private static readonly Random random = new Random();

        public DownloadAllHttpFilesAction() : base(DownloadActionType.DOWNLOAD_ALL_HTTP_FILES)
        {
        }

        public string IncludeList { get; set; }

        public string ExcludeList { get; set; }

        public override string GetDisplayString()
        {
            return Language.DownloadAllHttpFiles;
        }

        public override bool CanHaveChildren()
        {
            return true;
        }

        /// <summary>
        /// Downloads every web address in the saved file that holds an entry of IncludeList (when
        /// set) and none of ExcludeList; both are comma-separated.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            string[] include = Split(IncludeList);
            string[] exclude = Split(ExcludeList);
            foreach (string address in FindAddresses(filename))
            {
                // Matching is a case-sensitive substring search; an empty include list admits all
                // addresses, and exclusion wins over inclusion. Example: IncludeList "pdf" and
                // ExcludeList "tmp" skip an address holding both.
                if ((include.Length == 0 || include.Any(address.Contains)) && !exclude.Any(address.Contains))
                {
                    // An address Uri cannot parse throws here and stops the remaining downloads.
                    DownloadFile(new Uri(address), session, filename, name, messageid, partNum, baseState, tState);
                }
            }
            return true;
        }

        private static string[] Split(string list)
        {
            // Entries are trimmed and empty ones dropped; example: " pdf, ,zip" gives pdf and zip,
            // and null gives none.
            return (list ?? string.Empty).Split(',').Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
        }
    }
}
