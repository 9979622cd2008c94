/*
 * Copies each saved file into the CopyPath folder, or moves it there when DeleteSourceAfterCopy is
 * set, keeping its own name or one built from FileFormat.
 */
using log4net;
using System;
using System.IO;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class CopySavedFileAction : DownloadAction
    {
        public static readonly ILog loggerMain = LogManager.GetLogger(typeof(CopySavedFileAction));

        private string m_copyToPath;

        public CopySavedFileAction() : base(DownloadActionType.COPY_SAVED_FILE)
        {
        }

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
        /// Copies (or moves) the saved file into CopyPath, named by FileFormat when one is set.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // With FileFormat set, the template is filled with the message details and then made
            // saveable; example: no FileFormat, CopyPath /archive and filename /tmp/r.pdf give
            // /archive/r.pdf.
            string targetName = string.IsNullOrEmpty(FileFormat) ? Path.GetFileName(filename)
                : FileHelper.MakeSaveable(TemplateHelper.ReplaceTemplate(FileFormat, Path.GetFileName(filename), name, messageid, partNum, tState, false, baseState), true);
            string target = Path.Combine(CopyPath, targetName);
            // Creates the folder and any missing parents, and does nothing when it already exists.
            Directory.CreateDirectory(CopyPath);
            if (DeleteSourceAfterCopy)
            {
                // Unlike the copy, the move throws if the target exists, and afterwards actions
                // given filename find no file there.
                File.Move(filename, target);
            }
            else
            {
                // The true argument overwrites an existing target.
                File.Copy(filename, target, true);
            }
            return true;
        }
    }
}
