/*
 * Target case for a case transform: upper or lower.
 */
namespace MailAttachmentDownloader.BaseTools.Extractions
{
    public enum TransformCaseType
    {
        UPPER_CASE,
        LOWER_CASE
    }
}
