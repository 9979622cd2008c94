/*
 * Holds named database sources, keyed by name, as one serializable configuration object.
 */
using System;
using System.Data.Odbc;
using log4net;

namespace MailAttachmentDownloader.Database
{
    [Serializable]
    public class DatabaseConfig
    {
        public System.Collections.Generic.Dictionary<string, DatabaseSource> dataSources =
            new System.Collections.Generic.Dictionary<string, DatabaseSource>();
    }
}
