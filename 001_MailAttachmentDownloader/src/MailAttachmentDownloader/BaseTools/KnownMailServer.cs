/*
 * Identifies well-known mail providers, with OTHER for the rest; values follow declaration order,
 * so OTHER is 4.
 */
namespace MailAttachmentDownloader.BaseTools
{
    public enum KnownMailServer
    {
        YAHOO,
        AOL,
        HOTMAIL,
        GMAIL,
        OTHER,
        EXCHANGE,
        ICLOUD
    }
}
