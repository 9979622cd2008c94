/*
 * Declares one call that sends a mail with addressing, subject, body, flags, attachment strings
 * and a save-copy option.
 */
namespace MailAttachmentDownloader.Smtp {
    public interface ISmtp {
        void SendMail(
            string from, string to, string cc, string bcc, string subject,
            string body, bool isHtmlBody, bool importance, string[] fileAttachments, bool saveCopy);
    }
}
