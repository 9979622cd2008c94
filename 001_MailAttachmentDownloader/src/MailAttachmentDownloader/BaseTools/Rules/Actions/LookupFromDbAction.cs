/*
 * Reads values from a database into the message's extraction fields, reusing the data source, SQL
 * templates and command builder of SaveToDbAction.
 */
using MailAttachmentDownloader.Properties;
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class LookupFromDbAction : SaveToDbAction
    {
        public LookupFromDbAction() : base(DownloadActionType.LOOKUP_FROM_DB)
        {
        }

        public override string GetDisplayString()
        {
            return Language.LookupFromDbAction;
        }

        /// <summary>
        /// Runs each query and keeps the columns of its first row as fields, by column name.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            var source = tState.m_dbConfig.dataSources[SourceName];
            // One connection, opened once, serves all templates and is closed by the using block
            // even when a query throws.
            using (var connection = source.getOdbcConnection())
            {
                connection.Open();
                foreach (string template in FormattedSqlTemplates ?? new string[0])
                {
                    // Blank templates are skipped without running a query.
                    if (string.IsNullOrWhiteSpace(template))
                    {
                        continue;
                    }
                    // The template is filled with the saved file's name, not its path.
                    using (var command = CreateCommand(connection, template, System.IO.Path.GetFileName(filename), name, messageid, partNum, tState, false, baseState))
                    using (var reader = command.ExecuteReader())
                    {
                        // Only the first row is read, so a query returning no rows adds no fields;
                        // each column's value is added under its column name, in column order.
                        if (reader.Read())
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                tState.AddExtraction(reader.GetName(i), reader.GetValue(i));
                            }
                        }
                    }
                }
            }
            return true;
        }
    }
}
