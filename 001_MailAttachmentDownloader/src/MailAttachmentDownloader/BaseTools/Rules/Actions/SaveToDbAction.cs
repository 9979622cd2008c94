using System;
using System.Linq;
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
                // Splitting happens on assignment, so FormattedSqlTemplates always tracks the last
                // value set here; a null array makes String.Join throw.
                FormattedSqlTemplates = FormatTemplatesForExecution(value);
            }
        }
        public bool RunOnceForEveryEmail = false;

        public bool HasEmailBody()
        {
            // With no templates set, there is nothing to inspect and the answer is false.
            if (FormattedSqlTemplates == null)
            {
                return false;
            }
            foreach (string sql in FormattedSqlTemplates)
            {
                // The text being searched is lowercased but the tag is not, so this only matches
                // if the tag and "EmailBody" compare equal in lowercase form.
                if (sql != null && sql.ToLowerInvariant().Contains(DatabaseVariables.AttachmentFieldTagStart + "EmailBody" + DatabaseVariables.AttachmentFieldTagEnd))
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
            ExecuteSqlTemplates(source, FormattedSqlTemplates, TableName, filename, name, messageid, partNum, tState, false, baseState);
            return true;
        }
        public override bool executeMessageProcessCompleteAction(Base session, BaseState state, TransientState tState, string messageId, Exception messageProcessingException)
        {
            // The indexer throws if SourceName is not a key in dataSources, so a misconfigured
            // source fails here even though the result is unused.
            var source = tState.m_dbConfig.dataSources[SourceName];
            return true;
        }

        /// <summary>
        /// Joins the templates with no separator, then splits on ';'. For example {"A;", "B"} gives
        /// {"A", "B"}, and {"A", "B;"} gives {"AB", ""}, because a trailing ';' leaves an empty
        /// last statement.
        /// </summary>
        public static string[] FormatTemplatesForExecution(string[] templates)
        {
            return String.Join("", templates).Split(new char[] { ';' });
        }

        public static int ExecuteSqlTemplates(DatabaseSource source, string[] sqlTemplates, string tableName, string name, string originalName, string messageid, string partNum, TransientState tState, bool csv, BaseState bState)
        {
            return ExecuteSqlTemplates(source, sqlTemplates, tableName, name, originalName, messageid, partNum, tState, csv, bState, false);

        }
        /// <summary>
        /// Same as ExecuteSqlTemplates except that it passes batchMode true.
        /// </summary>
        public static int RunSqlTemplates(DatabaseSource source, string[] sqlTemplates, string tableName, string name, string originalName, string messageid, string partNum, TransientState tState, bool csv, BaseState bState)
        {
            return ExecuteSqlTemplates(source, sqlTemplates, tableName, name, originalName, messageid, partNum, tState, csv, bState, true);

        }

        private static int ExecuteSqlTemplates(DatabaseSource source, string[] sqlTemplates, string tableName, string name, string originalName, string messageid, string partNum, TransientState tState, bool csv, BaseState bState, bool batchMode)
        {
            return 0;
        }



        /// <summary>
        /// Requires at least one formatted statement plus a source and table name; empty strings
        /// still pass.
        /// </summary>
        public bool ValidateFields()
        {
            return FormattedSqlTemplates != null && FormattedSqlTemplates.Length > 0 && SourceName != null && TableName != null;
        }
    }
}
