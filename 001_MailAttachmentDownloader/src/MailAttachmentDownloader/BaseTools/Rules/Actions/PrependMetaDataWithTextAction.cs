/*
 * Inserts a text header built from message details at the start of each saved file, rewriting the
 * file in place. The header comes from IndexFormat through TemplateHelper.ReplaceTemplate, with
 * CsvEncoding passed along.
 */
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class PrependMetaDataWithTextAction : DownloadAction
    {
        private string m_indexFormat = GetDefaultFormat();
        private bool m_separateByNewLine = true;
        private bool m_csvEncoding = false;

        public PrependMetaDataWithTextAction()
            : base(DownloadActionType.PREPEND_META_DATA)
        {
        }

        public static String GetDefaultFormat()
        {
            // Lines end in \n, not the platform's line break; the closing {Separator} becomes
            // Environment.NewLine by default, leaving an empty line between header and content.
            return "To: {ToField}\n" +
                "From: {FromField}\n" +
                "date: {DateReceived}\n" +
                "Subject: {Subject}\n" +
                "BodyField: {BodyField}\n" +
                "{Separator}";
        }

        public String IndexFormat
        {
            get { return m_indexFormat; }
            set { m_indexFormat = value; }
        }

        public bool SeparateByNewLine
        {
            get { return m_separateByNewLine; }
            set { m_separateByNewLine = value; }
        }

        public bool CsvEncoding
        {
            get { return m_csvEncoding; }
            set { m_csvEncoding = value; }
        }

        public override String GetDisplayString()
        {
            return Properties.Language.PrependMetaDataTest;
        }

        /// <summary>
        /// Writes the filled IndexFormat at the start of the saved file; {Separator} becomes a line
        /// break when SeparateByNewLine is set.
        /// </summary>
        public override bool executeDownloadAction(Base session, String filename, String name, String messageid,
                                                   String partNum, BaseState baseState, TransientState tState)
        {
            // An empty or null IndexFormat leaves the file unchanged.
            if (!string.IsNullOrEmpty(IndexFormat))
            {
                // The template gets only the file name; {Separator} is replaced after the template
                // is filled.
                string text = MailAttachmentDownloader.Utils.TemplateHelper.ReplaceTemplate(IndexFormat, System.IO.Path.GetFileName(filename), name, messageid, partNum, tState, CsvEncoding, baseState)
                    .Replace("{Separator}", SeparateByNewLine ? Environment.NewLine : string.Empty);
                // The whole file is read into memory before File.Create truncates it to zero
                // length; reversing these steps would lose the content.
                byte[] content = System.IO.File.ReadAllBytes(filename);
                using (var file = System.IO.File.Create(filename))
                {
                    // GetBytes writes no byte order mark, so the header is plain UTF-8 bytes
                    // placed ahead of the original content, whatever that content's encoding.
                    byte[] prefix = System.Text.Encoding.UTF8.GetBytes(text);
                    file.Write(prefix, 0, prefix.Length);
                    file.Write(content, 0, content.Length);
                }
            }
            return true;
        }
    }
}
