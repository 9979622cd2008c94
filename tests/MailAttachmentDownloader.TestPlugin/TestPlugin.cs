/*
 * Plugin built beside the core for ActionTests: it implements the filtering, extraction and
 * processing hooks, but only filtering and extraction change a run, and the processing hooks have
 * no effect.
 */
using System.Collections.Generic;
using System.Net.Mail;
using MailAttachmentDownloaderPluginAPI;

namespace TestPlugin
{
    /// <summary>
    /// Refuses attachments whose name holds "refused" and gives the actions the subject as the
    /// field PluginSubject.
    /// </summary>
    public class TestPlugin : IEmailFiltering, IEmailExtraction, IEmailProcessing
    {
        public bool ShouldProcessAttachment(string account, string ruleName, string attachmentFilename, string uniqueID, MailMessage message)
        {
            // string.Contains is ordinal and case-sensitive, so "Refused.txt" would still be
            // accepted. ActionTests relies on the lower-case name "refused.txt".
            return !attachmentFilename.Contains("refused");
        }

        public Dictionary<string, object> ExtractFromEmail(string account, string ruleName, string savedFilename, string attachmentFilename, string uniqueID, MailMessage message)
        {
            // The key becomes a field that a template can use as {PluginSubject}. For a mail with
            // the subject "Plugin accepts", the metadata file holds exactly that text.
            return new Dictionary<string, object> { { "PluginSubject", message.Subject } };
        }

        /// <summary>
        /// The remaining processing and error hooks are empty, so a run that reaches them sees no
        /// effect from this plugin.
        /// </summary>
        public void OnProcessFile(string account, string ruleName, string savedFilename, string attachmentFilename, string uniqueID, MailMessage message)
        {
        }

        public void AfterProcessingEmail(string account, string uniqueID, List<string> processedFiles, MailMessage message)
        {
        }

        public void OnException(string account, string uniqueID, MailMessage message, EmailProcessingException e)
        {
        }
    }
}
