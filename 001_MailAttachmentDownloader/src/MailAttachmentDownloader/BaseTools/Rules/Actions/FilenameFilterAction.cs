using MailAttachmentDownloader.Properties;
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class FilenameFilterAction : DownloadAction
    {
        public FilenameFilterAction()
          : base(DownloadActionType.FILENAME_FILTER)
        {
        }

        public string FilenameFilter { get; set; }

        public override bool CanHaveChildren()
        {
            return true;
        }

        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            return true;
        }


        public override bool executeMessageProcessCompleteAction(Base session, BaseState bState, TransientState tState, string messageId, Exception messageProcessingException)
        {
            return true;
        }

        public override string GetDisplayString()
        {
            return Language.FilenameFilter;
        }
    }
}
