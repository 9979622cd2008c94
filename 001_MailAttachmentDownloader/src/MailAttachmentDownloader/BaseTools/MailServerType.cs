/*
 * Mail access protocol for an account: IMAP, POP3 or Exchange.
 */
namespace MailAttachmentDownloader.BaseTools
{
    public enum MailServerType
    {
        IMAP,
        POP3,
        EXCHANGE
    }
}
