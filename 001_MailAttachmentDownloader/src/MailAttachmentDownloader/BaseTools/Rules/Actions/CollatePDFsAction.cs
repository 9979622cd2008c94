using MailAttachmentDownloader.Properties;
using MailAttachmentDownloader.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class CollatePDFsAction : DownloadAction
    {
        /// <summary>
        /// Every instance activates the conversion licence when constructed, before any collation
        /// runs.
        /// </summary>
        public CollatePDFsAction() : base(DownloadActionType.COLLATE_PDFS)
        {
            DocConversionAction.ActivateLicense();
        }

        public bool PDFsOnly { get; set; }
        public string FilenameFormat { get; set; }
        public CollatePDFsFileTypes CollatePDFsFileTypes { get; set; }
        public bool DeleteAllSources { get; set; }
        public bool OrderingBodyEnd { get; set; }

        public override bool CanHaveChildren()
        {
            return true;
        }
        /// <summary>
        /// Returns true for each file without doing any work.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            return true;
        }

        private List<string> executeDownloadAction(IEnumerable<string> filesToAppend, Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState, Exception messageProcessingException)
        {
            return new List<string>();
        }

        /// <summary>
        /// Returns true at message completion without doing any work.
        /// </summary>
        public override bool executeMessageProcessCompleteAction(Base session, BaseState state, TransientState tState, string messageId, Exception messageProcessingException)
        {
            return true;
        }

        private bool IsOutput(TransientState tState, string filename)
        {
            return false;
        }

        private string GetSaveFilename(IEnumerable<string> filesToAppend, Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState, List<string> outputFiles)
        {
            // Numbering starts at 1 when no count is recorded for the message, and the formatter
            // receives one more than the stored count; with 3 saved attachments it gets 4.
            var index = 1;
            var fileCountInfo = tState?.MessageProcessingState.SavedAttachments;
            if (fileCountInfo?.ContainsKey(messageid) == true)
            {
                index = fileCountInfo[messageid];
            }

            return FilenameActionUtils.GetFormattedSaveFilename(index + 1, FilenameFormat, session.Title, filename, name,
                    messageid, partNum, baseState, tState, false) + ".pdf";
        }

        private string ImplodeList(List<string> list)
        {
            var newList = new List<string>();
            foreach (var item in list)
            {
                try
                {
                    // Entries whose file name cannot be taken from the path are skipped rather
                    // than failing the whole list.
                    newList.Add(Path.GetFileName(item));
                }
                catch (Exception)
                {
                }
            }
            return newList.ArrayListToString("\n\t");
        }

        public override string GetDisplayString()
        {
            return Language.CollatePDFs;
        }
    }
}
