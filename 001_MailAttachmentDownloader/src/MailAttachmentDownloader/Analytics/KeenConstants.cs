namespace MailAttachmentDownloader.Analytics
{
    public static class KeenConstants
    {
        /// <summary>
        /// Event value that marks an event as the program's own.
        /// </summary>
        public const string KEEN_INTERNAL_PROJECTS_NAME = "internal";
    }
}
