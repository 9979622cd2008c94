/*
 * Describes one field column: its index, column name, field name, selection flag and the
 * extraction that fills it.
 */
using MailAttachmentDownloader.BaseTools.Extractions;
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class FieldInfo
    {
        public FieldInfo()
        {
        }

        public int FieldIndex;
        public string ColumnName;
        public bool Selected;
        public String FieldName;
        public AdvancedExtraction m_extraction;
        public AdvancedExtraction Extraction
        {
            get
            {
                // Created once on first read, from the FieldName at that moment and the EMAIL_FROM
                // source; a value set directly in m_extraction is returned instead.
                if (m_extraction == null)
                {
                    m_extraction = new AdvancedExtraction(FieldName, ExtractionSource.EMAIL_FROM);
                }

                return m_extraction;
            }
        }
    }
}
