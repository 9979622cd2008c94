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
        /// The lines of a sample file, to try an extraction on.
        /// </summary>
        public static string[] GetLinesFromFile(string name)
        {
            return System.IO.File.ReadAllLines(name);
        }

        /// <summary>
        /// Extracts its field from the saved file (or the message) for the actions after it.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid,
            string partNum, BaseState baseState, TransientState tState)
        {
            Extraction.ExtractData(filename, baseState, tState);
            return true;
        }

        public override string GetDisplayString()
        {
            return Language.ExtractionAdvanced;
        }
    }
}
