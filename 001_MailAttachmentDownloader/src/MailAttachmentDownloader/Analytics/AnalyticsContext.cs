/*
 * Holds one analytics event kind; a default-initialized struct carries INSTALL, the zero value.
 */
namespace MailAttachmentDownloader.Analytics
{
    public struct AnalyticsContext
    {
        public AnalyticsType analyticsType;
    }
}
