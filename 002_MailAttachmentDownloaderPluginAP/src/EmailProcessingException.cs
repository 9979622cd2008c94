using System;


namespace MailAttachmentDownloaderPluginAPI
{
    /// <summary>
    /// Thrown when a plugin encounters an exception during email processing
    /// </summary>
    public class EmailProcessingException : Exception
    {
        /// <summary>
        /// Carries only a message and no inner exception, so the original exception's stack trace
        /// is not kept.
        /// </summary>
        public EmailProcessingException(string message)
            : base(message)
        { }
    }
}
