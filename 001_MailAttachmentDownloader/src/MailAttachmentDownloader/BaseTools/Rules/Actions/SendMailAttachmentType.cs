/*
 * Which files a send-mail action attaches: none, the parent action's, all saved so far, or once
 * per email.
 */
namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    public enum SendMailAttachmentType
    {
        NONE,
        FROM_PARENT_ACTION,
        ALL_SAVED_FILES_UNTIL_NOW,
        ALL_SAVED_FILES_BUT_ONCE_PER_EMAIL,
        NONE_BUT_ONCE_PER_EMAIL
    }
}
