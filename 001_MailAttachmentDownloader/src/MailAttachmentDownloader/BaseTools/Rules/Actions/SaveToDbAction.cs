/*
 * Runs configured SQL statements against an ODBC data source named in the database configuration,
 * filling field placeholders in each statement as bound parameters. Setting SqlTemplates also
 * stores the statement list split on ';' in FormattedSqlTemplates, and that split list is what
 * executes. The statements run for each saved attachment from executeDownloadAction, or once per
 * message from executeMessageProcessCompleteAction when RunOnceForEveryEmail is set.
 * StoreCsvToDbAction also calls the static entry points. Every path goes through the private
 * ExecuteSqlTemplates, which opens one connection per call and builds each command with
 * CreateCommand.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;
using log4net;

using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.BaseTools.Rules.Actions.Utils;
using MailAttachmentDownloader.ProcessMessages;
using MailAttachmentDownloader.Database;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public partial class SaveToDbAction : DownloadAction
    {

        public SaveToDbAction() 
            : base(DownloadActionType.SAVE_TO_DB) { }
        public SaveToDbAction(DownloadActionType type)
            : base(type) { }
#pragma warning disable CA2235 // Mark all non-serializable fields
        /// <summary>
        /// Backing field for SqlTemplates; the property setter keeps FormattedSqlTemplates in step
        /// with it, so assign through the property.
        /// </summary>
        private string[] sqlTemplates;
#pragma warning restore CA2235 // Mark all non-serializable fields

        public string SourceName { get; set; }
        public string TableName { get; set; }
        public string[] FormattedSqlTemplates { get; set; }
        public string[] SqlTemplates
        {
            get
            {
                return sqlTemplates;
            }
            set
            {
                sqlTemplates = value;
                // Recomputed on every set. Assigning FormattedSqlTemplates directly afterwards
                // leaves the two lists out of step.
                FormattedSqlTemplates = FormatTemplatesForExecution(value);
            }
        }
        /// <summary>
        /// Read by both entry points, and for any given setting only one of them runs the
        /// statements.
        /// </summary>
        public bool RunOnceForEveryEmail = false;

        /// <summary>
        /// A null list gives false, and null statements inside the list are passed over.
        /// </summary>
        public bool HasEmailBody()
        {
            if (FormattedSqlTemplates == null)
            {
                return false;
            }
            foreach (string sql in FormattedSqlTemplates)
            {
                // The text and the tag are both compared in lower case.
                if (sql != null && sql.ToLowerInvariant().Contains((DatabaseVariables.AttachmentFieldTagStart + "EmailBody" + DatabaseVariables.AttachmentFieldTagEnd).ToLowerInvariant()))
                {
                    return true;
                }
            }
            return false;
        }

        public override string GetDisplayString()
        {
            return "Save to DB";
        }

        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // With RunOnceForEveryEmail the statements run once the message is done instead.
            if (RunOnceForEveryEmail)
            {
                return true;
            }
            var source = tState.m_dbConfig.dataSources[SourceName];
            // The saved file path fills the name slot and the attachment name fills originalName.
            // The false argument for csv and the non-batch overload mean the statements run
            // without a transaction.
            ExecuteSqlTemplates(source, FormattedSqlTemplates, TableName, filename, name, messageid, partNum, tState, false, baseState);
            return true;
        }
        public override bool executeMessageProcessCompleteAction(Base session, BaseState state, TransientState tState, string messageId, Exception messageProcessingException)
        {
            // The indexer throws if SourceName is not a key in dataSources, so a misconfigured
            // source fails here.
            var source = tState.m_dbConfig.dataSources[SourceName];
            // Runs unless the message failed, and an action marked as an error action runs even
            // then. The per-file arguments are null because no single attachment applies.
            if (RunOnceForEveryEmail && (messageProcessingException == null || IsErrorAction))
            {
                ExecuteSqlTemplates(source, FormattedSqlTemplates, TableName, null, null, messageId, null, tState, false, state);
            }
            return true;
        }

        /// <summary>
        /// Joins the template lines with line breaks, then splits on ';'. For example {"A;", "B"}
        /// gives {"A", "\nB"}, and a trailing ';' leaves an empty last statement.
        /// </summary>
        public static string[] FormatTemplatesForExecution(string[] templates)
        {
            return String.Join("\n", templates).Split(new char[] { ';' });
        }

        /// <summary>
        /// Each statement runs on its own with no transaction, under the usual ODBC auto-commit, so
        /// statements before a failing one stay applied.
        /// </summary>
        public static int ExecuteSqlTemplates(DatabaseSource source, string[] sqlTemplates, string tableName, string name, string originalName, string messageid, string partNum, TransientState tState, bool csv, BaseState bState)
        {
            return ExecuteSqlTemplates(source, sqlTemplates, tableName, name, originalName, messageid, partNum, tState, csv, bState, false);

        }
        /// <summary>
        /// Same work as ExecuteSqlTemplates, but all statements share one transaction that is
        /// committed only after the last one has run.
        /// </summary>
        public static int RunSqlTemplates(DatabaseSource source, string[] sqlTemplates, string tableName, string name, string originalName, string messageid, string partNum, TransientState tState, bool csv, BaseState bState)
        {
            return ExecuteSqlTemplates(source, sqlTemplates, tableName, name, originalName, messageid, partNum, tState, csv, bState, true);

        }

        /// <summary>
        /// Runs each non-empty statement on the source and returns the rows they changed; in batch
        /// mode all of them in one transaction.
        /// </summary>
        private static int ExecuteSqlTemplates(DatabaseSource source, string[] sqlTemplates, string tableName, string name, string originalName, string messageid, string partNum, TransientState tState, bool csv, BaseState bState, bool batchMode)
        {
            int rows = 0;
            // A new connection is opened and disposed on every call, which includes once per CSV
            // row when called from StoreCsvToDbAction.
            using (OdbcConnection connection = source.getOdbcConnection())
            {
                connection.Open();
                OdbcTransaction transaction = batchMode ? connection.BeginTransaction() : null;
                // A null list runs nothing and returns 0. Blank pieces, such as the one left after
                // a trailing ';', are skipped.
                foreach (string template in sqlTemplates ?? new string[0])
                {
                    if (string.IsNullOrWhiteSpace(template))
                    {
                        continue;
                    }
                    using (OdbcCommand command = CreateCommand(connection, template, name, originalName, messageid, partNum, tState, csv, bState))
                    {
                        // This is null outside batch mode, so each statement then commits on its
                        // own.
                        command.Transaction = transaction;
                        // As in ADO.NET, statements that report no row count return -1, which
                        // lowers the total.
                        rows += command.ExecuteNonQuery();
                    }
                }
                if (transaction != null)
                {
                    // If any statement throws, execution never reaches this Commit.
                    transaction.Commit();
                }
            }
            return rows;
        }

        /// <summary>
        /// The statement with each {Field} it fills replaced by a parameter holding the field's
        /// value; placeholders with no value stay as written.
        /// </summary>
        protected static OdbcCommand CreateCommand(OdbcConnection connection, string template, string name, string originalName, string messageid, string partNum, TransientState tState, bool csv, BaseState bState)
        {
            OdbcCommand command = connection.CreateCommand();
            // Placeholders are a tag name, optionally followed by an argument list in parentheses,
            // between the tag markers. For example, 'INSERT INTO t VALUES ({Subject}, {Size})'
            // with both filled becomes 'INSERT INTO t VALUES (?, ?)' with two parameters added in
            // match order. ODBC binds '?' by position, so the parameter order must follow the
            // order of the placeholders in the text.
            command.CommandText = Regex.Replace(template, Regex.Escape(DatabaseVariables.AttachmentFieldTagStart) + @"\w+(\([^)]*\))?" + Regex.Escape(DatabaseVariables.AttachmentFieldTagEnd), match =>
            {
                string value = TemplateHelper.ReplaceTemplate(match.Value, name, originalName, messageid, partNum, tState, csv, bState);
                // An unchanged result means ReplaceTemplate has no value for this placeholder, so
                // it stays as literal text and takes no parameter.
                if (value == match.Value)
                {
                    return match.Value;
                }
                // Names run @p0, @p1 and so on from the current count, but binding is positional,
                // not by these names.
                command.Parameters.AddWithValue("@p" + command.Parameters.Count, value);
                return "?";
            });
            return command;
        }



        /// <summary>
        /// Checks only that statements, source and table are set, not that the source exists in the
        /// configuration.
        /// </summary>
        public bool ValidateFields()
        {
            return FormattedSqlTemplates != null && FormattedSqlTemplates.Length > 0 && SourceName != null && TableName != null;
        }
    }
}
