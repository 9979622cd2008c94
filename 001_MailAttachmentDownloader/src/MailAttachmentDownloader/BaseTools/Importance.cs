/*
 * Message priority levels; HIGH is 0, so a default-initialized value means high.
 */
namespace MailAttachmentDownloader.BaseTools
{
    public enum Importance
    {
        HIGH,
        NORMAL,
        LOW
    }
}
