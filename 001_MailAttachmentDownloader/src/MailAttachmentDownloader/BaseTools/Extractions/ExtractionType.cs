/*
 * Distinguishes standard from advanced extraction; STANDARD is 0, the default value.
 */
namespace MailAttachmentDownloader.BaseTools.Extractions
{
    public enum ExtractionType
    {
        STANDARD,
        ADVANCED
    }
}
