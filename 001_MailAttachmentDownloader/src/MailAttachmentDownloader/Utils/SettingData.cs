namespace MailAttachmentDownloader.Utils
{
    /// <summary>
    /// Placeholder marks in user templates: {Field}, and {Field(format)} for a formatted value.
    /// </summary>
    public static class SettingData
    {
        public const string SUBSTITUTION_PREFIX = "{";
        public const string SUBSTITUTION_SUFFIX = "}";
        public const string SUBSTITUTION_SUFFIX_START = "(";
        public const string SUBSTITUTION_SUFFIX_END = ")}";
    }
}
