namespace MailAttachmentDownloader.Database
{
    /// <summary>
    /// Marks around an attachment field in an SQL template, as in {EmailBody}.
    /// </summary>
    public static class DatabaseVariables
    {
        public const string AttachmentFieldTagStart = "{";
        public const string AttachmentFieldTagEnd = "}";
    }
}
