using log4net;
using System;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class CopySavedFileAction : DownloadAction
    {
        /// <summary>
        /// Logs under the CopySavedFileAction type name.
        /// </summary>
        public static readonly ILog loggerMain = LogManager.GetLogger(typeof(CopySavedFileAction));

        private string m_copyToPath;

        public CopySavedFileAction() : base(DownloadActionType.COPY_SAVED_FILE)
        {
        }

        /// <summary>
        /// Destination folder for the copy; it is stored as given with no checks.
        /// </summary>
        public string CopyPath
        {
            get { return m_copyToPath; }
            set { m_copyToPath = value; }
        }

        public string FileFormat { get; set; }

        public bool DeleteSourceAfterCopy { get; set; }

        public override string GetDisplayString()
        {
            return Language.CopySavedFile;
        }

        /// <summary>
        /// Adds nothing and returns the base result, which is true.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            return base.executeDownloadAction(session, filename, name, messageid, partNum, baseState, tState);
        }
    }
}
