/*
 * Merges the pages of saved PDF files into one new PDF and treats the result as a saved file of
 * its own. CollatePDFsFileTypes picks when this happens: after each saved file, collating
 * everything saved so far, or once when the message completes. Both paths gather sources through
 * SavedPdfs, which drops missing files and earlier outputs held in m_outputs. They then build the
 * name with GetSaveFilename, write the merged document, log it, optionally delete the sources,
 * register the result with tState and run the child actions on it.
 */
using MailAttachmentDownloader.Properties;
using MailAttachmentDownloader.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class CollatePDFsAction : DownloadAction
    {
        public CollatePDFsAction() : base(DownloadActionType.COLLATE_PDFS)
        {
            // Sets DocConversionAction's shared ready flag each time an instance is built.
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
        /// With ALL_SAVED_FILES_UNTIL_NOW, collates the PDFs saved so far on each file.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // In the per-email mode this returns true without collating and leaves the work to
            // executeMessageProcessCompleteAction. Example: the first saved PDF a is collated
            // alone into out1; after b is saved, the list holds a, out1 and b, out1 is skipped as
            // it is in m_outputs, so a and b are merged (only b if DeleteAllSources removed a).
            if (CollatePDFsFileTypes == CollatePDFsFileTypes.ALL_SAVED_FILES_UNTIL_NOW)
            {
                executeDownloadAction(SavedPdfs(tState), session, filename, name, messageid, partNum, baseState, tState, null);
            }
            return true;
        }

        /// <summary>
        /// Appends the pages of the files into one new PDF beside the first, runs the child actions
        /// on it and, if set, deletes the sources. Returns the PDF made (none for no files).
        /// </summary>
        private List<string> executeDownloadAction(IEnumerable<string> filesToAppend, Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState, Exception messageProcessingException)
        {
            var outputFiles = new List<string>();
            var sources = filesToAppend.ToList();
            if (sources.Count == 0)
            {
                return outputFiles;
            }
            // In the message-complete path filename is null, so the first source stands in for it
            // when the name template is filled.
            string target = GetSaveFilename(sources, session, filename ?? sources[0], name, messageid, partNum, baseState, tState, outputFiles);
            using (var output = new PdfDocument())
            {
                foreach (string source in sources)
                {
                    // Import mode is what PDFsharp requires for pages that are to be added to
                    // another document.
                    using (PdfDocument input = PdfReader.Open(source, PdfDocumentOpenMode.Import))
                    {
                        foreach (PdfPage page in input.Pages)
                        {
                            output.AddPage(page);
                        }
                    }
                }
                // Save overwrites any file already at target.
                output.Save(target);
            }
            outputFiles.Add(target);
            // Reached only when some source passed IsOutput, which creates m_outputs, so the set
            // is not null here; recording the target keeps later SavedPdfs calls from merging this
            // output into a new one.
            m_outputs.Add(target);
            logger.Info("Collated into " + target + ":\n\t" + ImplodeList(sources));
            if (DeleteAllSources)
            {
                // Sources are deleted only after the merged file is saved, so a failed merge
                // leaves them in place.
                sources.ForEach(File.Delete);
            }
            // Registering the target lets later actions and rules find it among the saved files,
            // while m_outputs still keeps it out of later collations.
            tState.AddSavedFile(target, session.GetLocalDB());
            RunSubActions(session, target, Path.GetFileName(target), messageid, partNum, baseState, tState);
            return outputFiles;
        }

        /// <summary>
        /// With ALL_SAVED_FILES_BUT_ONCE_PER_EMAIL, collates the message's saved PDFs once it is
        /// processed.
        /// </summary>
        public override bool executeMessageProcessCompleteAction(Base session, BaseState state, TransientState tState, string messageId, Exception messageProcessingException)
        {
            // A failed message is collated only when this is an error action; "final" is passed as
            // the part number.
            if (CollatePDFsFileTypes == CollatePDFsFileTypes.ALL_SAVED_FILES_BUT_ONCE_PER_EMAIL && (messageProcessingException == null || IsErrorAction))
            {
                executeDownloadAction(SavedPdfs(tState), session, null, null, messageId, "final", state, tState, messageProcessingException);
            }
            return true;
        }

        /// <summary>
        /// Not serialized, so a deserialized action starts with this field null and IsOutput
        /// recreates it; outputs are remembered only while this instance lives.
        /// </summary>
        [NonSerialized]
        private HashSet<string> m_outputs = new HashSet<string>();

        private IEnumerable<string> SavedPdfs(TransientState tState)
        {
            // ToList evaluates the filter once, so IsOutput runs here before any new target is
            // added; the ".pdf" test ignores case, and with PDFsOnly off every existing saved file
            // passes, whatever its extension.
            return tState.getSavedFilesWithPath().Where(f => File.Exists(f) && !IsOutput(tState, f)
                && (!PDFsOnly || f.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))).ToList();
        }

        private bool IsOutput(TransientState tState, string filename)
        {
            if (m_outputs == null)
            {
                m_outputs = new HashSet<string>();
            }
            return m_outputs.Contains(filename);
        }

        private string GetSaveFilename(IEnumerable<string> filesToAppend, Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState, List<string> outputFiles)
        {
            var index = 1;
            var fileCountInfo = tState?.MessageProcessingState.SavedAttachments;
            // index is the value stored for this message in SavedAttachments, or 1 when there is
            // none; the template gets index + 1, so a stored 3 gives 4.
            if (fileCountInfo?.ContainsKey(messageid) == true)
            {
                index = fileCountInfo[messageid];
            }

            // ".pdf" is appended to whatever the template yields, so a template ending in .pdf
            // gives a name ending in .pdf.pdf.
            return FilenameActionUtils.GetFormattedSaveFilename(index + 1, FilenameFormat, session.Title, filename, name,
                    messageid, partNum, baseState, tState, false) + ".pdf";
        }

        private string ImplodeList(List<string> list)
        {
            var newList = new List<string>();
            foreach (var item in list)
            {
                // Paths that Path.GetFileName rejects are left out of the log text instead of
                // stopping the action.
                try
                {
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
