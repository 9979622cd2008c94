#region referencesManager
using System.Net.Mail;

#endregion

namespace MailAttachmentDownloaderPluginAPI
{
    /// <summary>
    /// Interface allowing the determination of if a file should be processed
    /// </summary>
    public interface IEmailFiltering
    {
        /// <summary>
        /// Determine if the attachment file should be processed a further (i.e. the file task executed)
        /// If false it does not save the email attachment file and therefore won't process it, but will still
        /// process the email as a whole (i.e. send to bin or delete as appropriate)
        /// </summary>
        /// <param name="account"></param>
        /// <param name="ruleName"></param>
        /// <param name="attachmentFilename"></param>
        /// <param name="uniqueID"></param>
        /// <param name="message"></param>
        /// <returns>true if the file should be saved to disk and  processed</returns>
        bool ShouldProcessAttachment(string account, string ruleName, string attachmentFilename, string uniqueID, MailMessage message);
    }
}
