#region referencesManager
using System.Collections.Generic;
using System.Net.Mail;
#endregion

namespace MailAttachmentDownloaderPluginAPI
{
    /// <summary>
    /// Interface allowing access to certain stages of the email downloading and processing
    /// </summary>
    public interface IEmailProcessing
    {
        /// <summary>
        /// When a file has been detached and just before it is to be processed
        /// the status is not saved i.e. a file processing exception will have the same status as
        /// the initial download so that file will be reprocessed
        /// </summary>
        /// <param name="account"></param>
        /// <param name="ruleName"></param>
        /// <param name="savedFilename"></param>
        /// <param name="attachmentFilename"></param>
        /// <param name="uniqueID"></param>
        /// <param name="message"></param>
        void OnProcessFile(string account, string ruleName, string savedFilename, string attachmentFilename, string uniqueID, MailMessage message);

        /// <summary>
        /// Indicates when the email message has been downloaded, all attachments processed and the email
        /// moved or deleted.
        /// </summary>
        /// <param name="account"></param>
        /// <param name="uniqueID"></param>
        /// <param name="processedFiles"></param>
        /// <param name="message"></param>
        void AfterProcessingEmail(string account, string uniqueID, List<string> processedFiles, MailMessage message);

        /// <summary>
        /// Indicates that an exception has occured on a particular email. Will be logged and the email processing status set 
        /// to error which means the next time the email is scanned it will be reprocessed
        /// The method must throw an exception when reprocessing should be prevented
        /// </summary>
        /// <param name="account"></param>
        /// <param name="uniqueID"></param>
        /// <param name="message"></param>
        /// <param name="e"></param>
        void OnException(string account, string uniqueID, MailMessage message, EmailProcessingException e);
    }
}
