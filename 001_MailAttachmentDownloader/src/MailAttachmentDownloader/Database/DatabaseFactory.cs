/*
 * Offers one shared factory for ODBC work. It lists the installed ODBC driver names from the
 * machine registry, lists the tables a source exposes, and tests whether a source's connection
 * works. Each query method opens its own connection from the DatabaseSource and disposes it before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SQLite;
using log4net;
using Microsoft.Win32;

namespace MailAttachmentDownloader.Database
{
    public class DatabaseFactory
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof (DatabaseFactory));
        /// <summary>
        /// Created once when the type is first used. The constructor reads the registry at that
        /// point, so drivers installed later are not listed until the process restarts.
        /// </summary>
        public static DatabaseFactory INSTANCE = new DatabaseFactory();

        private string[] m_drivers;

        public string[] Drivers
        {
            get { return m_drivers; }
        }

        private void setDrivers(string[] drivers)
        {
            m_drivers = drivers;
        }

        // Private constructor preventing instantiation
        private DatabaseFactory()
        {
            this.setDrivers(getInstalledODBCDatabaseDrivers());
        }


        // Get the ODBC drivers installed on the machine
        private static string[] getInstalledODBCDatabaseDrivers()
        {
            // Returns null, not an empty array, when the ODBC Drivers key is missing, so Drivers
            // can be null.
            string[] rtn = null;
            using (RegistryKey subKey = Registry.LocalMachine)
            {
                using (RegistryKey regKey = subKey.OpenSubKey("SOFTWARE\\ODBC\\ODBCINST.INI\\ODBC Drivers"))
                {
                    if (regKey != null)
                    {
                        rtn = regKey.GetValueNames();
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Reads the Tables schema collection and returns each table as schema.table, or as the
        /// bare table name when the schema is blank. For example, dbo and Orders give dbo.Orders.
        /// The HashSet removes duplicates, and the order of the result is not fixed. An open or
        /// schema failure is not caught here.
        /// </summary>
        public string[] GetTables(DatabaseSource source)
        {
            using (var conn = source.getOdbcConnection())
            {
                conn.Open();

                using (DataTable dt = conn.GetSchema(OdbcMetaDataCollectionNames.Tables))
                {
                    var list = new HashSet<string>();
                    foreach (DataRow row in dt.Rows)
                    {
                        string tableschema = null;
                        string tablename = null;

                        for (int i = 0; i < row.Table.Columns.Count; i++)
                        {
                            // Columns are found by a case-insensitive name prefix, so drivers that
                            // report TABLE_NAME or TABLE_SCHEM in any case are handled.
                            if (row.Table.Columns[i].ColumnName.ToLowerInvariant().StartsWith("table_name"))
                            {
                                tablename = row.ItemArray[i].ToString();
                            }
                            else if (row.Table.Columns[i].ColumnName.ToLowerInvariant().StartsWith("table_schem"))
                            {
                                tableschema = row.ItemArray[i].ToString();
                            }
                        }

                        // Rows without both a name column and a schema column are skipped.
                        if (tablename != null && tableschema != null)
                        {
                            list.Add(string.IsNullOrWhiteSpace(tableschema) ? tablename : tableschema + "." + tablename);
                        }
                    }

                    String[] rtn = new string[list.Count];
                    list.CopyTo(rtn);
                    return rtn;
                }
            }
        }

        /// <summary>
        /// Returns true when SELECT 1 returns 1. When that query throws, the exception is logged.
        /// In that case, and also when the query returns something other than 1, the
        /// OPEN_TEST_QUERY check runs next, and any exception from that second check reaches the
        /// caller.
        /// </summary>
        public bool TestConnection(DatabaseSource source)
        {
            try
            {
                if (testConnection(source, "SELECT 1"))
                    return true;
            }
            catch (Exception e)
            {
               logger.Warn("Error running test query on a connection assuming it is a blob store",e);
            }
            // Does not support running a query, instead just test opening the connection
            
            
            return testConnection(source, DatabaseSource.OPEN_TEST_QUERY);
        }

        private bool testConnection(DatabaseSource source, string testQuery)
        {
            using (var conn = source.getOdbcConnection())
            {
                conn.Open();
                logger.Info("Test Query --> " + testQuery);

                using (var cmd = new OdbcCommand(testQuery, conn))
                {
                    var result = cmd.ExecuteScalar();

                    logger.Info("Result of test query --> " + ((result == null) ? "null" : result.ToString()));

                    // Convert.ToInt32 throws for a result that is not numeric, so a non-numeric
                    // scalar surfaces as an exception, not as false.
                    if (result != null && Convert.ToInt32(result) == 1)
                    {
                        return true;
                    }
                    return false;
                }
            }
        }
    }
}
