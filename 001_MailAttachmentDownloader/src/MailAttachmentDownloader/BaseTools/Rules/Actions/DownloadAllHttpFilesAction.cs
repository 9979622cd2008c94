using System;
using log4net;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class DownloadAllHttpFilesAction : DownloadHttpFileAction
    {
        [NonSerialized]
        private static readonly ILog m_log = LogManager.GetLogger(typeof(DownloadAllHttpFilesAction));

        /// <summary>
        /// Not excluded from serialization, unlike the logger; being static it is not written
        /// either way.
        /// </summary>
        private static readonly Random random = new Random();

        public DownloadAllHttpFilesAction() : base(DownloadActionType.DOWNLOAD_ALL_HTTP_FILES)
        {
        }

        /// <summary>
        /// Both lists are stored as single strings exactly as given.
        /// </summary>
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
    }
}
