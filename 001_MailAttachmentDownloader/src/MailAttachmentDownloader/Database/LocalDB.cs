/*
 * Keeps the download history in history.sqlite inside a base folder taken from the settings.
 * GetConnection creates the folder and the FileHistory table if needed on every call, holding a
 * static lock, and hands back the connection closed. Callers open it themselves, as
 * AddFileProcessed does, and dispose it. Each AddFileProcessed call inserts exactly one row with
 * parameterised values, so text in a file name or subject is never spliced into the SQL.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using MailAttachmentDownloader.BaseTools;

namespace MailAttachmentDownloader.Database
{
    /// <summary>
    /// The download history, an SQLite file in the settings folder.
    /// </summary>
    public class LocalDB
    {
        public const string DB_FILE = "history.sqlite";

        private static readonly object s_lock = new object();

        private readonly string m_basePath;

        /// <summary>
        /// Uses the SettingsManager's app-data path when the settings have one. Otherwise it uses
        /// the settings folder chosen by the service flag.
        /// </summary>
        public LocalDB(MailServerSettings settings)
            : this(settings.SettingsManager != null ? settings.SettingsManager.GetAppDataPath()
                : AutoAttachmentDownloader.SettingsManager.GetSettingsFolder(settings.m_runAsService))
        {
        }

        private LocalDB(string basePath)
        {
            m_basePath = basePath;
        }

        public static LocalDB GetConnection(string basePath, bool runAsService)
        {
            return new LocalDB(basePath);
        }

        public string GetBasePath()
        {
            return m_basePath;
        }

        /// <summary>
        /// A connection to the history file; the file and its table are made on first use.
        /// </summary>
        public SQLiteConnection GetConnection()
        {
            // The lock is static, so creation of the folder and table is serialised across every
            // LocalDB instance.
            lock (s_lock)
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(m_basePath);
                var connection = new SQLiteConnection("Data Source=" + Path.Combine(m_basePath, DB_FILE));
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "CREATE TABLE IF NOT EXISTS FileHistory (Id INTEGER PRIMARY KEY AUTOINCREMENT, Account TEXT, DateProcessed DATETIME, Filename TEXT, Size INTEGER, RuleName TEXT, EmailFrom TEXT, EmailTo TEXT, EmailCc TEXT, Status TEXT, EmailSubject TEXT, EmailDate DATETIME)";
                    command.ExecuteNonQuery();
                }
                // The connection is returned closed, so callers must call Open before using it.
                connection.Close();
                return connection;
            }
        }

        public void AddFileProcessed(FileHistoryInfo info)
        {
            // Disposing the connection at the end of the using block closes it.
            using (var connection = GetConnection())
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO FileHistory (Account, DateProcessed, Filename, Size, RuleName, EmailFrom, EmailTo, EmailCc, Status, EmailSubject, EmailDate) VALUES (@Account, @DateProcessed, @Filename, @Size, @RuleName, @EmailFrom, @EmailTo, @EmailCc, @Status, @EmailSubject, @EmailDate)";
                    AddParameter(command, "@Account", info.Account);
                    AddParameter(command, "@DateProcessed", info.DateProcessed);
                    AddParameter(command, "@Filename", info.Filename);
                    AddParameter(command, "@Size", info.Size);
                    AddParameter(command, "@RuleName", info.RuleName);
                    AddParameter(command, "@EmailFrom", info.EmailFrom);
                    AddParameter(command, "@EmailTo", info.EmailTo);
                    AddParameter(command, "@EmailCc", info.EmailCc);
                    AddParameter(command, "@Status", info.Status);
                    AddParameter(command, "@EmailSubject", info.EmailSubject);
                    AddParameter(command, "@EmailDate", info.EmailDate);
                    command.ExecuteNonQuery();
                }
            }
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            // Null values become DBNull, so missing fields are stored as SQL NULL.
            parameter.Value = value ?? (object)DBNull.Value;
            command.Parameters.Add(parameter);
        }
    }
}
