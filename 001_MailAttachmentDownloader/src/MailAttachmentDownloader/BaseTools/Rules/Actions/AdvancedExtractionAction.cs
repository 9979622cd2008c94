using System;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class AdvancedExtractionAction : DownloadAction
    {
        /// <summary>
        /// The extraction is built once here and the property is read-only, so field name and
        /// source cannot change later.
        /// </summary>
        public AdvancedExtractionAction(string FieldName, ExtractionSource source) : base(DownloadActionType.EXTRACTION_ADVANCED)
        {
            Extraction = new AdvancedExtraction(FieldName, source);

        }

        public AdvancedExtraction Extraction { get; }

        /// <summary>
        /// Always returns an empty array, whatever the name.
        /// </summary>
        public static string[] GetLinesFromFile(string name)
        {
            return new string[0];
        }

        /// <summary>
        /// Adds no behaviour of its own and returns the base result, which is true.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid,
            string partNum, BaseState baseState, TransientState tState)
        {
            return base.executeDownloadAction(session, filename, name, messageid, partNum, baseState, tState);
        }

        public override string GetDisplayString()
        {
            return Language.ExtractionAdvanced;
        }
    }
}
