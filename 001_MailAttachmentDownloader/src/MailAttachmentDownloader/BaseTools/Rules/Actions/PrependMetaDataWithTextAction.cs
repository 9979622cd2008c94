using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class PrependMetaDataWithTextAction : DownloadAction
    {
        /// <summary>
        /// Each new instance starts with the default format, which ends in a {Separator}
        /// placeholder.
        /// </summary>
        private string m_indexFormat = GetDefaultFormat();
        private bool m_separateByNewLine = true;
        private bool m_csvEncoding = false;

        public PrependMetaDataWithTextAction()
            : base(DownloadActionType.PREPEND_META_DATA)
        {
        }

        /// <summary>
        /// Same as the SaveMetaDataAction default plus a trailing {Separator} line.
        /// </summary>
        public static String GetDefaultFormat()
        {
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
        /// Returns true without writing anything.
        /// </summary>
        public override bool executeDownloadAction(Base session, String filename, String name, String messageid,
                                                   String partNum, BaseState baseState, TransientState tState)
        {
            return true;
        }
    }
}
