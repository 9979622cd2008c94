/*
 * Which saved files PDF collation gathers: all saved files once per email, all saved files so far,
 * or per attachment with the body.
 */
namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    public enum CollatePDFsFileTypes
    {
        ALL_SAVED_FILES_BUT_ONCE_PER_EMAIL,
        ALL_SAVED_FILES_UNTIL_NOW,
        PER_ATTACHMENT_WITH_BODY
    }
}
