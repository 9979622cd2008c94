/*
 * Chooses what a failed extraction does: use a default, fail the rule, or fall back to the source.
 */
namespace MailAttachmentDownloader.BaseTools.Extractions
{
    public enum FailureStrategy
    {
        DEFAULT_TO,
        FAIL_RULE,
        DEFAULT_TO_SOURCE
    }
}
