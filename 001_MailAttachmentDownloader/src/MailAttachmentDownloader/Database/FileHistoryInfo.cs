/*
 * One download-history row. LocalDB.AddFileProcessed writes each property into the FileHistory
 * column of the same name, storing null strings as NULL.
 */
using System;

namespace MailAttachmentDownloader.Database
{
    /// <summary>
    /// One row of the download history.
    /// </summary>
    public class FileHistoryInfo
    {
        public string Account { get; set; }
        public DateTime DateProcessed { get; set; }
        public string Filename { get; set; }
        public long Size { get; set; }
        public string RuleName { get; set; }
        public string EmailFrom { get; set; }
        public string EmailTo { get; set; }
        public string EmailCc { get; set; }
        public string Status { get; set; }
        public string EmailSubject { get; set; }
        public DateTime EmailDate { get; set; }
    }
}
