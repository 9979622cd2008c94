using System;
using System.Data.Odbc;

namespace MailAttachmentDownloader.Database
{
    /// <summary>
    /// A named ODBC data source that the database actions use.
    /// </summary>
    [Serializable]
    public class DatabaseSource
    {
        /// <summary>
        /// Tried when "SELECT 1" fails, for databases that need a FROM clause.
        /// </summary>
        public const string OPEN_TEST_QUERY = "SELECT 1 FROM DUAL";

        public string ConnectionString { get; set; }

        public string driverName
        {
            get { return new OdbcConnectionStringBuilder(ConnectionString ?? string.Empty).Driver; }
        }

        public OdbcConnection getOdbcConnection()
        {
            return new OdbcConnection(ConnectionString);
        }
    }
}
