namespace MailAttachmentDownloader.BaseTools
{
    public static class BaseConstants
    {
        /// <summary>
        /// Recorded in the history in place of a file name that could not be found.
        /// </summary>
        public const string UNABLE_TO_FIND_FILENAME_ERROR = "Unable to find filename";
    }

    public static class ConstantsUtils
    {
        /// <summary>
        /// Stands for the part, name and file of a message that no rule matched.
        /// </summary>
        public const string NOT_MATCHED = "NotMatched";

        /// <summary>
        /// Extraction field that holds why extraction was skipped.
        /// </summary>
        public const string EXTRACTED_INFO_SKIPPED_TEXT = "ExtractedInfoSkipped";
    }

    /// <summary>
    /// Names the kind of value a rule pattern is checked against.
    /// </summary>
    public static class RuleSet
    {
        public const string FolderPathRule = "FolderPath";
    }
}
