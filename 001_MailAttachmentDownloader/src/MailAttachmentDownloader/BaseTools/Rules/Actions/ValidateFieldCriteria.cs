/*
 * Field-validation criteria: the field is empty, is not empty, or matches.
 */
namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    public enum ValidateFieldCriteria
    {
        EMPTY,
        NOT_EMPTY,
        MATCHES
    }
}
