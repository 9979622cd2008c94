/*
 * Checks on an extracted value: none, not blank or empty, a numeric range, or list membership.
 */
namespace MailAttachmentDownloader.BaseTools.Extractions
{
    public enum ValidationStrategy
    {
        NO_VALIDATION,
        NOT_BLANK_OR_EMPTY,
        BETWEEN_NUMBERS,
        IN_LIST
    }
}
