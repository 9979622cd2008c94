using log4net;
using System;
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
        /// Lets subclasses reuse this class under their own action type.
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
        /// The uri is not used; this returns the base result, which is true.
        /// </summary>
        protected bool DownloadFile(Uri uri, Base session, string filename, string name, string messageid,
            string partNum,
            BaseState baseState, TransientState tState)
        {
            return base.executeDownloadAction(session, filename, name, messageid, partNum, baseState, tState);
        }
    }
}
