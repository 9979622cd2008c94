/*
 * Fixed English texts returned as literals by read-only properties. Most are fragments or formats
 * that callers join with other values to build log and status messages.
 */
namespace MailAttachmentDownloader.Properties
{
    /// <summary>
    /// The core's message texts.
    /// </summary>
    public static class Resources
    {
        public static string EmailAttachmentIconIndex { get { return "EmailAttachment"; } }
        /// <summary>
        /// The spaces at the edges of these fragments are part of the text and keep the words of a
        /// joined message apart; trimming them would run words together.
        /// </summary>
        public static string Base_LogAllExceptions_ { get { return " Inner: "; } }
        public static string Base_LogAllExceptions_Caused_by_ { get { return "Caused by: "; } }
        public static string Base_createFile_File_already_exists { get { return "File already exists"; } }
        public static string Base_createFile_attachments { get { return "attachments"; } }
        public static string Base_createFile_core_image_exception { get { return "Core image exception "; } }
        public static string Base_createFile_exists { get { return "Exists: "; } }
        /// <summary>
        /// Seven comma-separated placeholders: string.Format with the values a through g gives
        /// "a,b,c,d,e,f,g", and fewer than seven values throws FormatException.
        /// </summary>
        public static string Base_createFile_logNoCScheck { get { return "{0},{1},{2},{3},{4},{5},{6}"; } }
        public static string Base_createFile_newer_file { get { return " with a newer file: "; } }
        public static string Base_createFile_older_file { get { return "Replacing older file "; } }
        public static string Base_createFile_older_file_and_parts { get { return "Replacing older file and parts "; } }
        public static string Base_createFile_processing_file_errors { get { return "Error processing file: "; } }
        public static string Base_createFile_while_attempting_to_save { get { return " while attempting to save "; } }
        public static string EventAnalytics_retrieveExceptionStackTrace_Couldn_t_get_file_line_number_use_IL_offset_instead { get { return "Couldn't get file line number, use IL offset instead"; } }
        public static string EventAnalytics_retrieveExceptionStackTrace_UNKNOWN { get { return "UNKNOWN"; } }
        /// <summary>
        /// The extension includes its dot, so a base name only needs it appended: "settings"
        /// becomes "settings.xml".
        /// </summary>
        public static string SearchSettings_GetFilename__settings__xml { get { return ".xml"; } }
        public static string SearchSettings_Load_Adv { get { return "Error loading advanced settings: "; } }
    }
}
