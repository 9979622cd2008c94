using System;
using System.ServiceModel;

namespace MailAttachmentDownloaderApi
{
    /// <summary>
    /// Receives every event a mail run raises.
    /// </summary>
    public delegate void StatusUpdate(IProcessMailEvent processMailEvent);

    /// <summary>
    /// A message from the downloader to the application window.
    /// </summary>
    public delegate void MAD_OnMessageHandler(ProcessMailEventType evnt, string source, string msg);

    public interface IProcessMail
    {
    }

    public interface IProcessMailEvent
    {
        ProcessMailEventType EventType { get; set; }
        string StatusString { get; set; }
        string FilenameOrFolder { get; set; }
        bool IsFatalError();
    }

    public interface IProcessSearchResultEvent : IProcessMailEvent
    {
    }

    public interface IProcessMailDownloadCompleteEvent : IProcessMailEvent
    {
    }

    public interface IMailSearchSettings
    {
    }

    public interface IFolder
    {
    }

    public interface IDownloadStats
    {
    }

    /// <summary>
    /// Kinds of attachment a rule group downloads; FileHelper.MatchFileTypeAndReturn tests each bit.
    /// </summary>
    [Flags]
    public enum DownloadFileType
    {
        None = 0,
        Documents = 1,
        Images = 2,
        Spreadsheets = 4,
        Emails = 8,
        Other = 16
    }

    /// <summary>
    /// The parts a saved file's name is built from, in BaseSearchSettings.FilenameOrdering.
    /// </summary>
    public enum Fields
    {
        FROM,
        ID,
        DATE,
        SUBJECT,
        FILENAME,
        Account,
        Time
    }

    /// <summary>
    /// Texts the window shows in its results list and folder tree.
    /// </summary>
    public static class MADException
    {
        public const string ERROR_CONSOLE = "Error";
        public const string EMAIL_FOLDERS_PROTOCOL = "Email folders";
        public const string UPLOADING = "Uploading ";
        public const string SERVICE_CONSOLE = "Service";
        public const string WARNING_CONSOLE = "Warning ";
    }

    /// <summary>
    /// What the program asks of the running service.
    /// </summary>
    [ServiceContract]
    public interface IMADService
    {
        [OperationContract]
        string GetLogsFolder();

        [OperationContract]
        string GetSettingsFolder();

        [OperationContract]
        byte[] GetRootFolderForAccount(string account);

        [OperationContract]
        void SetIMADApplicationNotification(bool enabled);

        [OperationContract]
        void RemoveInstalledAccounts(string currentUser);
    }

    /// <summary>
    /// What the service tells the running program.
    /// </summary>
    [ServiceContract]
    public interface IMADApplication
    {
        [OperationContract(IsOneWay = true)]
        void Message(ProcessMailEventType evnt, string source, string msg);
    }
}
