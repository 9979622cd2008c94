using System;
using System.Reflection;
using log4net;

using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.BaseTools.Extractions;

using MailAttachmentDownloader.BaseTools.Rules.Actions.Utils;

using MailAttachmentDownloader.ProcessMessages;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class UnzipFilesAction : DownloadAction
    {
        /// <summary>
        /// `new` hides any base loggerMain, so code in this class logs under the UnzipFilesAction
        /// type.
        /// </summary>
        public new static readonly ILog loggerMain = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UnzipFilesAction()
            : base(DownloadActionType.UNZIP_FILES)
        {
        }

        private Boolean m_runAllRules;
        /// <summary>
        /// Tells the unzip action whether to run all rules.
        /// </summary>
        public Boolean RunAllRules
        {
            get { return m_runAllRules; }
            set { m_runAllRules = value; }
        }
        private Boolean m_deleteZipFile;
        /// <summary>
        /// Tells the unzip action whether to delete the zip file.
        /// </summary>
        public Boolean ShouldDeleteZipFile
        {
            get { return m_deleteZipFile; }
            set { m_deleteZipFile = value; }
        }

        private Boolean m_preserveDirStructure;
        public Boolean PreserveDirStructure
        {
            get { return m_preserveDirStructure; }
            set { m_preserveDirStructure = value; }
        }

        private String[] m_filesFilter;
        /// <summary>
        /// May be null.
        /// </summary>
        public String[] FilesFilter
        {
            get { return m_filesFilter; }
            set { m_filesFilter = value; }
        }

        public override string GetDisplayString()
        {
            // Other code may compare against this exact text.
            return "Unzip Files"; //don't chage the string, will break everything
        }

        public override bool CanHaveChildren()
        {
            return true;
        }

        public override bool executeDownloadAction(Base session, String filename, String name, String messageid, String partNum, BaseState baseState, TransientState tState)
        {
            // Always reports failure.
            return false;
        }
    }
}
