/*
 * Splits a saved PDF into new PDF files next to it, making either one file per page or one file
 * for a chosen page range. Each new file is recorded as saved in the transient state and then
 * handed to the child actions. Files that are not PDFs, and runs with neither split mode on, are
 * passed over unchanged.
 */
using System;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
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
        public int PageStart { get; set; }
        public int PageEnd { get; set; }
        public string FilenameFormat { get; set; }

        /// <summary>
        /// Writes each page (SplitIndividualPages) or the pages PageStart to PageEnd (SpecificPages)
        /// of a saved PDF into new PDFs beside it and runs the child actions on each.
        /// </summary>
        public override bool executeDownloadAction(Base session, String filename, String name, String messageid, String partNum, BaseState baseState, TransientState tState)
        {
            // Only the extension is checked, ignoring case, so report.PDF qualifies.
            if (!filename.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) || !(SplitIndividualPages || SpecificPages))
            {
                return true;
            }
            // Import mode lets pages of this document be copied into the new output documents.
            using (PdfDocument input = PdfReader.Open(filename, PdfDocumentOpenMode.Import))
            {
                // The range is clamped to the document, so PageStart 0 and PageEnd 10 on a
                // four-page file give pages 1 to 4. When both modes are on, SpecificPages wins.
                int first = SpecificPages ? Math.Max(PageStart, 1) : 1;
                int last = SpecificPages ? Math.Min(PageEnd, input.PageCount) : input.PageCount;
                var parts = SpecificPages ? new[] { Tuple.Create(first, last) }
                    : Enumerable.Range(1, input.PageCount).Select(page => Tuple.Create(page, page)).ToArray();
                foreach (var part in parts)
                {
                    // The default name is the source name plus the range. Splitting report.pdf per
                    // page gives report_1.pdf, report_2.pdf and so on, and the range 2 to 5 gives
                    // report_2-5.pdf. A FilenameFormat is given the first page number, and .pdf is
                    // appended to its result.
                    string target = string.IsNullOrEmpty(FilenameFormat)
                        ? Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + "_" + part.Item1 + (part.Item2 != part.Item1 ? "-" + part.Item2 : string.Empty) + ".pdf")
                        : FilenameActionUtils.GetFormattedSaveFilename(part.Item1, FilenameFormat, session.Title, filename, name, messageid, partNum, baseState, tState, false) + ".pdf";
                    using (var output = new PdfDocument())
                    {
                        for (int page = part.Item1; page <= part.Item2; page++)
                        {
                            // Page numbers here are 1-based, while the Pages collection is
                            // 0-based.
                            output.AddPage(input.Pages[page - 1]);
                        }
                        output.Save(target);
                    }
                    // Recorded among the saved files, with the session's local database, before
                    // the children run on it.
                    tState.AddSavedFile(target, session.GetLocalDB());
                    RunSubActions(session, target, Path.GetFileName(target), messageid, partNum, baseState, tState);
                }
            }
            return true;
        }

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
