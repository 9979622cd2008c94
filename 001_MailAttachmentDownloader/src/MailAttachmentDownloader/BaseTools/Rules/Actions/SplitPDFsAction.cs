using System;
using log4net;

using MailAttachmentDownloader.BaseTools.Rules.Actions.Utils;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Utils;

using MailAttachmentDownloader.ProcessMessages;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class SplitPDFsAction : DownloadAction
    {
        public SplitPDFsAction()
            : base(DownloadActionType.SPLIT_PDFS)
        {
            //Launch the license
            DocConversionAction.ActivateLicense();
        }

        public bool SplitIndividualPages { get; set; }
        public bool SpecificPages { get; set; }
        /// <summary>
        /// PageStart and PageEnd are read alongside SpecificPages.
        /// </summary>
        public int PageStart { get; set; }
        public int PageEnd { get; set; }
        public string FilenameFormat { get; set; }

        public override bool executeDownloadAction(Base session, String filename, String name, String messageid, String partNum, BaseState baseState, TransientState tState)
        {
            return base.executeDownloadAction(session, filename, name, messageid, partNum, baseState, tState);
        }

        /// <summary>
        /// Children may be attached and run under this action.
        /// </summary>
        public override bool CanHaveChildren()
        {
            return true;
        }

        public override string GetDisplayString()
        {
            return "Split PDFs" ;
        }
    }
}
