/*
 * Deletes the saved file on disk as one step of a rule's action list; the message itself is left
 * alone.
 */
using log4net;
using System;
using System.IO;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class DeleteSavedFileAction : DownloadAction
    {
        public static readonly ILog loggerMain = LogManager.GetLogger(typeof(CopySavedFileAction));

        public DeleteSavedFileAction() : base(DownloadActionType.DELETE_SAVED_FILE)
        {
        }

        public override string GetDisplayString()
        {
            return Language.DeleteSavedFile;
        }

        /// <summary>
        /// Deletes the saved file, so the actions before it can use it and those after cannot.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // File.Delete raises no error when the file is already gone, so a second delete of the
            // same path does nothing.
            File.Delete(filename);
            return true;
        }

        /// <summary>
        /// Nothing is done when the message completes.
        /// </summary>
        public override bool executeMessageProcessCompleteAction(Base session, BaseState state, TransientState tState, string messageId, Exception messageProcessingException)
        {
            return true;
        }
    }
}
