/*
 * Names the analytics events the program can report, from install and app start or stop through
 * download outcomes, file errors and a purchase click. Members take implicit values from 0 in
 * declaration order.
 */
namespace MailAttachmentDownloader.Analytics
{
    public enum AnalyticsType
    {
        INSTALL,
        APP_START,
        APP_STOP,
        DOWNLOAD_V2_START,
        DOWNLOAD_V2_END,
        DOWNLOAD_V2_CANCELLED,
        DOWNLOAD_V2_FAILED_LOGON,
        DOWNLOAD_V2_ERROR,
        DOWNLOAD_V2_FATAL,
        FILES_DOWNLOADED,
        FILES_ERROR,
        RUN_COUNT,
        BLKLIC2,
        FILES_ERROR_REASON,
        POST_ACTION_FAILED,
        FILES_SAVE_ERROR,
        BUY_PRO_CLICKED
    }
}
