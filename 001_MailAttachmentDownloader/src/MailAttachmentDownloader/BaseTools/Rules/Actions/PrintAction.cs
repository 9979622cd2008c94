using System;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class PrintAction : DownloadAction
    {
        public PrintAction() : base(DownloadActionType.PRINT_FILE)
        {
        }

        public String PrinterName { get; set; }
        public bool WaitToFinish;

        /// <summary>
        /// Uses the same licence activation as the conversion action.
        /// </summary>
        public static void ActivateLicense()
        {
            DocConversionAction.ActivateLicense();
        }

        public override String GetDisplayString()
        {
            return Language.Print;
        }

        /// <summary>
        /// Returns the base result, true.
        /// </summary>
        public override bool executeDownloadAction(Base session, String filename, String name, String messageid,
                                                   String partNum, BaseState baseState, TransientState tState)
        {
            return base.executeDownloadAction(session, filename, name, messageid, partNum, baseState, tState);
        }

    }

}
