using System;
using System.Collections.Generic;
using log4net;

using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.BaseTools.Extractions;
using System.Data.SQLite;

using MailAttachmentDownloader.BaseTools.Rules.Actions.Utils;
using MailAttachmentDownloader.Database;

using ThreadState = System.Threading.ThreadState;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using Thread = System.Threading.Thread;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Concurrent;
namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public partial class StoreCsvToDbAction : DownloadAction
    {

        public StoreCsvToDbAction() :
            base(DownloadActionType.STORE_CSV_TO_DB)
        {
            //Launch the license
            DocConversionAction.ActivateLicense();

            // Auto-property initial values are null, so this test is always true in the
            // constructor and the list always starts empty.
            if (FieldInfosByCsvFieldName == null)
            {
                FieldInfosByCsvFieldName = new List<FieldInfo>();
            }
        }

        #region general fields
        public string SourceName { get; set; }
        public string TableName { get; set; }

        public string[] FormattedSqlTemplates { get; set; }
        #pragma warning disable CA2235 // Mark all non-serializable fields
        private string[] sqlTemplates;
        #pragma warning restore CA2235 // Mark all non-serializable fields
        public string[] SqlTemplates
        {
            get
            {
                return sqlTemplates;
            }
            set
            {
                sqlTemplates = value;
                // Reuses the SaveToDbAction splitting on ';', so the same rules for empty and
                // trailing statements apply.
                FormattedSqlTemplates = SaveToDbAction.FormatTemplatesForExecution(value);
            }
        }
        #endregion

        #region CSV fields
        /// <summary>
        /// Index where reading starts on the column axis; RowStartIndex does the same for rows.
        /// </summary>
        public int ColumnStartIndex { get; set; }

        public int RowStartIndex { get; set; }
        /// <summary>
        /// StartsWithHeaderRow is a flag alongside RowStartIndex.
        /// </summary>
        public bool StartsWithHeaderRow { get; set; }
        public string[] SheetNames { get; set; }
        public string SelectedSheetName { get; set; }
        public string WorksheetName { get; set; }
        public List<FieldInfo> FieldInfosByCsvFieldName { get; set; }

        #endregion

        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            return true;
        }

        public override string GetDisplayString()
        {
            return "Store CSV to DB";
        }

        public string[] GetSheets(string filename) {
            return null;
        }

        public string[] GetColumns(string filename, string sheetName)
        {
            return null;
        }
    }
}
