/*
 * Writes a text file of message details next to each saved file, filled from IndexFormat through
 * TemplateHelper.ReplaceTemplate with CsvEncoding passed along; the saved file itself is not
 * changed.
 */
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class SaveMetaDataAction : DownloadAction
    {
        private string m_indexFormat = GetDefaultFormat();
        private bool m_csvEncoding = false;

        public SaveMetaDataAction()
            : base(DownloadActionType.SAVE_META_DATA)
        {
        }

        public static String GetDefaultFormat()
        {
            // Lines end in \n whatever the platform.
            return "To: {ToField}\n" +
                "From: {FromField}\n" +
                "date: {DateReceived}\n" +
                "Subject: {Subject}\n" +
                "BodyField: {BodyField}\n";
        }

        public String IndexFormat
        {
            get { return m_indexFormat; }
            set { m_indexFormat = value; }
        }

        public bool CsvEncoding
        {
            get { return m_csvEncoding; }
            set { m_csvEncoding = value; }
        }

        public override string GetDisplayString()
        {
            return Properties.Language.SaveMetadataFile;
        }

        /// <summary>
        /// Written beside the saved file: its name plus this extension.
        /// </summary>
        public const string METADATA_EXTENSION = ".metadata.txt";

        /// <summary>
        /// Writes the filled IndexFormat beside the saved file.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid,
                                                   string partNum, BaseState baseState, TransientState tState)
        {
            // An empty or null IndexFormat writes nothing.
            if (!string.IsNullOrEmpty(IndexFormat))
            {
                // The template gets only the saved file's name, not its path.
                string indexString = MailAttachmentDownloader.Utils.TemplateHelper.ReplaceTemplate(IndexFormat, System.IO.Path.GetFileName(filename), name, messageid, partNum, tState, CsvEncoding, baseState);
                // Example: report.pdf gets report.pdf.metadata.txt beside it; an existing file of
                // that name is overwritten, written in UTF-8 without a byte order mark.
                System.IO.File.WriteAllText(filename + METADATA_EXTENSION, indexString);
            }
            return true;
        }
    }
}
