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

        /// <summary>
        /// Placeholders are written in braces. Unlike the prepend format there is no {Separator},
        /// and each line ends with "\n".
        /// </summary>
        public static String GetDefaultFormat()
        {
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
        /// Adds nothing and returns the base result, which is true.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid,
                                                   string partNum, BaseState baseState, TransientState tState)
        {
            return base.executeDownloadAction(session, filename, name, messageid, partNum, baseState, tState);
        }
    }
}
