/*
 * Fixed English display texts, each returned as the same literal by a read-only property, for the
 * labels of rule actions and for pieces of the download status line.
 */
namespace MailAttachmentDownloader.Properties
{
    /// <summary>
    /// Display texts of the rule actions and the download status.
    /// </summary>
    public static class Language
    {
        /// <summary>
        /// Each property gives the label of one action; for example, MoveEmailAction gives "Move
        /// Email".
        /// </summary>
        public static string ActionGroup { get { return "Action Group"; } }
        public static string CollatePDFs { get { return "Collate PDFs"; } }
        public static string CopySavedFile { get { return "Copy Saved File"; } }
        public static string DeleteEmail { get { return "Delete Email"; } }
        public static string DeleteSavedFile { get { return "Delete Saved File"; } }
        public static string DocumentConversion { get { return "Document Conversion"; } }
        public static string DownloadAllHttpFiles { get { return "Download All HTTP Files"; } }
        public static string DownloadHttpFile { get { return "Download HTTP File"; } }
        public static string ExtractionAdvanced { get { return "Advanced Extraction"; } }
        public static string FilenameFilter { get { return "Filename Filter"; } }
        public static string LookupFromDbAction { get { return "Lookup From DB"; } }
        public static string MarkAsReadAction { get { return "Mark As Read"; } }
        public static string MoveEmailAction { get { return "Move Email"; } }
        public static string PrependMetaDataTest { get { return "Prepend Metadata Text"; } }
        public static string Print { get { return "Print"; } }
        public static string RunCommandLineAction { get { return "Run Command Line"; } }
        public static string RunPythonScript { get { return "Run Python Script"; } }
        public static string SaveMetadataFile { get { return "Save Metadata File"; } }
        /// <summary>
        /// The trailing space lets a name follow directly: "Downloading " + "report.pdf" reads
        /// "Downloading report.pdf".
        /// </summary>
        public static string dowloadingStatus { get { return "Downloading "; } }
        /// <summary>
        /// The leading space lets a count come first: 2048 + " bytes" gives "2048 bytes".
        /// </summary>
        public static string messageSizeBytes { get { return " bytes"; } }
    }
}
