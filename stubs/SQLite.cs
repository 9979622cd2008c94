// Stand-in for System.Data.SQLite, whose package does not run on Linux: hands each call on to
// Mono's Mono.Data.Sqlite over the system's libsqlite3.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    /// <summary>
    /// Commands come back as Mono.Data.Sqlite's SqliteCommand and transactions as its transaction
    /// type, whereas the real System.Data.SQLite connection hands out its own SQLiteCommand and
    /// SQLiteTransaction.
    /// </summary>
    public class SQLiteConnection : DbConnection
    {
        private readonly SqliteConnection inner;

        public SQLiteConnection(string connectionString)
        {
            inner = new SqliteConnection(connectionString);
        }

        internal SqliteConnection Inner { get { return inner; } }

        public override string ConnectionString { get { return inner.ConnectionString; } set { inner.ConnectionString = value; } }
        public override string Database { get { return inner.Database; } }
        public override string DataSource { get { return inner.DataSource; } }
        public override string ServerVersion { get { return inner.ServerVersion; } }
        public override ConnectionState State { get { return inner.State; } }
        public override void ChangeDatabase(string databaseName) { inner.ChangeDatabase(databaseName); }
        public override void Open() { inner.Open(); }
        public override void Close() { inner.Close(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return inner.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return inner.CreateCommand(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SQLiteDataAdapter : DbDataAdapter
    {
        public SQLiteDataAdapter(string commandText, SQLiteConnection connection)
        {
            SelectCommand = new SqliteCommand(commandText, connection.Inner);
        }
    }
}
