/*
 * Lists where an extraction reads its text: sender, recipients, subject, body, plain-text body,
 * date, filename, folder, account fields or file contents.
 */
namespace MailAttachmentDownloader.BaseTools.Extractions
{
    public enum ExtractionSource
    {
        EMAIL_FROM,
        EMAIL_TO,
        EMAIL_SUBJECT,
        EMAIL_BODY,
        EMAIL_DATE,
        EMAIL_FILENAME,
        EMAIL_CCBCC,
        MAILBOX_FOLDER,
        ACCOUNT_EMAIL,
        FILE_CONTENTS,
        ACCOUNT_MAILBOX,
        ACCOUNT_FOLDER,
        EMAIL_BODY_PLAIN_TEXT
    }
}
