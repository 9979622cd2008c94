/*
 * Reads a saved CSV file and runs the configured SQL statements once per data row, passing the
 * selected columns to the statements as named fields. Rows before RowStartIndex, and the header
 * row when there is one, are skipped, and columns are counted from ColumnStartIndex. Each row goes
 * through SaveToDbAction.RunSqlTemplates, so that row's statements share one transaction on a
 * connection of their own. GetSheets and GetColumns serve setup and use the same parsing as the
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

            // Starts with an empty field list, because executeDownloadAction filters this list
            // without a null check.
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
                // Split the same way as in SaveToDbAction, keeping FormattedSqlTemplates in step
                // with SqlTemplates.
                FormattedSqlTemplates = SaveToDbAction.FormatTemplatesForExecution(value);
            }
        }
        #endregion

        #region CSV fields
        /// <summary>
        /// Zero-based column where the data starts; field indexes are counted from here.
        /// </summary>
        public int ColumnStartIndex { get; set; }

        public int RowStartIndex { get; set; }
        public bool StartsWithHeaderRow { get; set; }
        public string[] SheetNames { get; set; }
        public string SelectedSheetName { get; set; }
        public string WorksheetName { get; set; }
        /// <summary>
        /// The columns to store. Only entries marked Selected are used, each one read at its
        /// FieldIndex (counted from ColumnStartIndex) and stored under its FieldName.
        /// </summary>
        public List<FieldInfo> FieldInfosByCsvFieldName { get; set; }

        #endregion

        /// <summary>
        /// Runs the statements once for each data row of the saved CSV file, with the selected
        /// columns as fields.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            var source = tState.m_dbConfig.dataSources[SourceName];
            List<string[]> rows = ReadRows(filename);
            // For example, RowStartIndex 2 with a header row skips three rows, so the data starts
            // on the fourth line.
            foreach (string[] row in rows.Skip(RowStartIndex + (StartsWithHeaderRow ? 1 : 0)))
            {
                // Each row gets a fresh state with its own copy of the message's extraction
                // dictionary, so the message's dictionary is not the one this row works on.
                var rowState = new TransientState(tState);
                rowState.m_replacedExtractions = new Dictionary<string, object>(tState.m_replacedExtractions);
                foreach (FieldInfo field in FieldInfosByCsvFieldName.Where(f => f.Selected))
                {
                    // A column past the end of the row gives an empty value. With ColumnStartIndex
                    // 1 and FieldIndex 3, a five-cell row yields cell 4 (zero-based), while a
                    // three-cell row yields an empty string.
                    int column = ColumnStartIndex + field.FieldIndex;
                    rowState.AddExtraction(field.FieldName, column < row.Length ? row[column] : string.Empty);
                }
                // The file name without its folder fills the name slot.
                SaveToDbAction.RunSqlTemplates(source, FormattedSqlTemplates, TableName, System.IO.Path.GetFileName(filename), name, messageid, partNum, rowState, false, baseState);
            }
            return true;
        }

        public override string GetDisplayString()
        {
            return "Store CSV to DB";
        }

        /// <summary>
        /// A CSV file holds one sheet, named after the file.
        /// </summary>
        public string[] GetSheets(string filename) {
            return new[] { System.IO.Path.GetFileNameWithoutExtension(filename) };
        }

        /// <summary>
        /// The column names: the cells of the header row from the start column on, or the column
        /// numbers when the file has no header row.
        /// </summary>
        public string[] GetColumns(string filename, string sheetName)
        {
            // The first row after the skipped ones is read as the header. An empty file gives no
            // columns.
            string[] first = ReadRows(filename).Skip(RowStartIndex).FirstOrDefault() ?? new string[0];
            // For a row id,a,b with ColumnStartIndex 1, a header gives a and b; with no header the
            // result is 1 and 2.
            return first.Skip(ColumnStartIndex).Select((cell, i) => StartsWithHeaderRow ? cell : (i + 1).ToString()).ToArray();
        }

        /// <summary>
        /// The rows of a CSV file: cells split on commas, double quotes around a cell with commas,
        /// quotes or line breaks, and a doubled quote inside.
        /// </summary>
        private static List<string[]> ReadRows(string filename)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var cell = new System.Text.StringBuilder();
            // True while inside a quoted cell, where commas and line breaks count as data.
            bool quoted = false;
            string text = System.IO.File.ReadAllText(filename);
            // Example: a,"b,""c""" followed by a line break and then d gives two rows. The first
            // has the cells a and b,"c", and the second has the single cell d.
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else cell.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\n')
                {
                    // A carriage return before the newline is trimmed, so both CRLF and LF line
                    // ends work. Inside quotes, line breaks stay in the cell.
                    row.Add(cell.ToString().TrimEnd('\r'));
                    cell.Clear();
                    rows.Add(row.ToArray());
                    row.Clear();
                }
                else cell.Append(c);
            }
            // Keeps a last line that has no closing newline, while a file ending in a newline adds
            // no empty row. A blank line in the middle gives a row with one empty cell.
            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row.ToArray());
            }
            return rows;
        }
    }
}
