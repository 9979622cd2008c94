#region referencesManager
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Mail;

#endregion

namespace MailAttachmentDownloaderPluginAPI
{
    /// <summary>
    /// Interface allowing the extraction of extra data from the email body
    /// This data will then be available in the File Tasks
    /// </summary>
    public interface IEmailExtraction
    {
        /// <summary>
        /// From the email body, extract a set of key/value pairs
        /// These will then be available including in the File Task
        /// </summary>
        /// <param name="account"></param>
        /// <param name="ruleName"></param>
        /// <param name="savedFilename"></param>
        /// <param name="attachmentFilename"></param>
        /// <param name="uniqueID"></param>
        /// <param name="message"></param>
        /// <returns>null or a populated dictionary of key/value pairs</returns>
        Dictionary<string, object> ExtractFromEmail(string account, string ruleName, string savedFilename, string attachmentFilename, string uniqueID, MailMessage message);

    }
}
