/*
 * Target type when converting an extracted value: string, integer or decimal.
 */
namespace MailAttachmentDownloader.BaseTools.Extractions
{
    public enum TransformConvertToType
    {
        STRING,
        INTEGER,
        DECIMAL
    }
}
