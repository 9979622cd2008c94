/*
 * Partial class holding the main form's event handlers and helpers for the rule tree, the action
 * editor panels, database setup, window layout and links. Column names for a data source are read
 * from a per-source cache or loaded on a new background thread, and FillColumnItems marshals back
 * to the UI thread with Invoke before filling the combo box. The CSV-to-database editor reads the
 * action currently selected in actionViewModel on each call, so its sheet list, column list,
 * field-name box and start indexes always follow the selected tree node. Saved layout is passed in
 * and out as Size values, where Size.Empty means nothing to restore, and splitter distances are
 * rescaled by a scale factor built up in ScaleControl.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using log4net;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.Database;
using MailAttachmentDownloader.BaseTools;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

public sealed partial class MainForm
{

   /// <summary>
   /// Depth-first search that returns the first rule whose FilterType is TextExtractor, testing
   /// each rule before its SubRules and moving to the next sibling only when that subtree has no
   /// match. It returns null when excludeRuleGroup is null, even though that field plays no other
   /// part in the search, and a null SubRules list simply ends that branch.
   /// </summary>
   private EMailRule FindFilterRule( List<EMailRule> r)
   {
      if ( excludeRuleGroup == null || r == null)
         return null;
      foreach( var rule in r)
      {
         if ( rule.FilterType == RuleFilterType.TextExtractor)
            return rule;
         var ruleL2 = FindFilterRule(rule.SubRules);
         if ( ruleL2 != null)
            return ruleL2;
      }
      return null;
   }

   /// <summary>
   /// Called from the UI thread or from a worker; when InvokeRequired is true it re-enters itself
   /// through Invoke so that the combo box is only changed on its owning thread. A null list leaves
   /// one empty-string item rather than an empty list. Both paths end with the box enabled, which
   /// undoes the disabled state set by RefreshItemsForGroup while a load is running.
   /// </summary>
   private void FillColumnItems(List<string> value)
   {
      if (columnComboBox.InvokeRequired)
      {
         ColumnFillCallback d = new ColumnFillCallback(FillColumnItems);
         this.Invoke(d, new object[] { value });
      }
      else
      {
         columnComboBox.Items.Clear();
         if ( value != null)
         {
            foreach (string k in value)
               columnComboBox.Items.Add(k);
         }
         else {
            columnComboBox.Items.Add(String.Empty);
         }

         columnComboBox.Enabled = true;
      }
   }

   private void RefreshItemsForGroup(bool forceRefreshColumns)
   {
      // The anonymous object captures the selected data source text and the form before the worker
      // thread starts, so the thread reads a fixed string rather than the combo box, which may
      // change meanwhile.
      var c = new {
         dataSource = comboBox16.SelectedItem == null ? string.Empty : comboBox16.SelectedItem.ToString(),
         parent = this
      };
      // The selection must be non-blank and also present in comboBox01's items; otherwise only a
      // message is shown and the columns are left as they are.
      if (!string.IsNullOrWhiteSpace(c.dataSource) && comboBox01.Items.Contains(c.dataSource))
      {
         var foundKeys = (List<string>)null;
         // A reload happens when the source is not cached, when the caller forces it, or when the
         // cached list is null or empty. An empty cached list therefore never counts as a hit and
         // is fetched again on each call.
         if ( !fieldValueCache.TryGetValue( c.dataSource, out foundKeys) || forceRefreshColumns || foundKeys == null || foundKeys.Count == 0)
         {
            // While the load runs, the box is disabled and holds the defaultOutputText placeholder
            // plus a second resource string; ClearPlaceholderSelection recognises this state by
            // the first item.
            columnComboBox.Enabled = false;
            columnComboBox.Items.Clear();
            columnComboBox.Items.Add(defaultOutputText);
            columnComboBox.Items.Add(ResourceStringLoader.GetString(2050112294));
            new Thread(() =>
            {
               c.parent.UpdateColumnsThread(c.dataSource);
            }).Start();
         }
         else
         {
            FillColumnItems((List<string>)foundKeys);
         }
      }
      else
         MessageBox.Show(ResourceStringLoader.GetString(2050112283));
   }

   /// <summary>
   /// Deselects the box only while the placeholder list is showing, identified by item 0 being
   /// defaultOutputText; with real column names loaded, the selection is left alone.
   /// </summary>
   private void ClearPlaceholderSelection(object sender, EventArgs e)
   {
      if (columnComboBox.Items.Count > 0 && columnComboBox.Items[0].ToString() == defaultOutputText)
         columnComboBox.SelectedIndex = -1;
   }

   private void ClearItems()
   {
      columnComboBox.Items.Clear();
      columnComboBox.Text = String.Empty;
   }

   /// <summary>
   /// Any exception from starting the documentation URL is swallowed with no log and no message,
   /// unlike OpenUrl, which logs a warning.
   /// </summary>
   private void OpenHelpLink(object sender, EventArgs e)
   {
      try
      {
         Process.Start(HelpLinks.GetUserDocumentationUrl());
      }
      catch (Exception) { }
   }



   /// <summary>
   /// AllowPrintToFile is set on each call. When the dialog is not confirmed, the field is replaced
   /// by a fresh PrintDialog, so options the user changed before cancelling are not kept.
   /// </summary>
   private void ShowPrintDialog(object sender, EventArgs e)
   {
      printDialog.AllowPrintToFile = true;
      if (printDialog.ShowDialog() != DialogResult.OK)
         printDialog = new PrintDialog();
   }



   private void BrowseFolder(object sender, EventArgs e)
   {
      if (folderBrowser.ShowDialog() == DialogResult.OK)
         folderPathBox.Text = folderBrowser.SelectedPath;
   }

   private void SelectPrependText(object sender, EventArgs e)
   {
      InsertTextInCurTextBox(prependTextBox);
   }

   private void SelectPrependFormat(object sender, EventArgs e)
   {
      InsertTextInCurTextBox(prependFormatBox);
   }


   private void ResetPrependFormatClicked(object sender, EventArgs e)
   {
      ResetPrependFormat();
   }

   public void ResetPrependFormat()
   {
      prependFormatBox.Text = PrependMetaDataWithTextAction.GetDefaultFormat();
   }

   /// <summary>
   /// GetSelectedSource, GetSelectedTestSource and GetSelectedStoreSource share one pattern: the
   /// selected item's text from comboBox04, comboBox21 or comboBox15 is the key into
   /// DbConfig.dataSources, and no selection gives null.
   /// </summary>
   private DatabaseSource GetSelectedSource()
   {
      var cmdCompletionListSelectedItem = comboBox04.SelectedItem;
      if (cmdCompletionListSelectedItem != null)
         return advancedSearchSettings.DbConfig.dataSources[cmdCompletionListSelectedItem.ToString()];
      return null;
   }

   private DatabaseSource GetSelectedTestSource()
   {
      var logCompletionListSelectedItem = comboBox21.SelectedItem;
      if (logCompletionListSelectedItem != null)
         return advancedSearchSettings.DbConfig.dataSources[logCompletionListSelectedItem.ToString()];
      return null;
   }

   /// <summary>
   /// True only for a non-empty name made entirely of word characters and dots, so for example
   /// "dbo.Mail_1" passes while "mail log" or "a;b" fail; the table name is joined straight into
   /// the command text below, so this check runs before any connection is made.
   /// </summary>
   private static bool IsSafeTableName(string tableName)
   {
      return !string.IsNullOrEmpty(tableName) && Regex.IsMatch(tableName, @"^[\w\.]+$");
   }


   private void RecreateOdbcTable(object sender, EventArgs e)
   {
      if (MessageBox.Show(ResourceStringLoader.GetString(2050112330), ResourceStringLoader.GetString(2050112048), MessageBoxButtons.YesNo) == DialogResult.Yes)
      {
         // The answer to this second question is kept as a flag that decides whether an extra
         // fragment is added to the create command and to the text written to richTextBox02.
         var chkCmdIsByHost = (MessageBox.Show(ResourceStringLoader.GetString(2050112039), ResourceStringLoader.GetString(2050112957), MessageBoxButtons.YesNo) == DialogResult.Yes);
         var odbcDataSource = GetSelectedSource();
         if (odbcDataSource == null) {
            MessageBox.Show( ResourceStringLoader.GetString(2050112927));
            return;
         }
         if (!IsSafeTableName(comboBox03.Text))
         {
            MessageBox.Show("The table name may only contain letters, digits, underscores and dots.");
            return;
         }
         var odbcConn = odbcDataSource.getOdbcConnection();

         // Runs four commands in order on one connection. Failures of the first two are only
         // logged at debug level and the sequence goes on, while failures of the third or fourth
         // are logged as errors, shown to the user and end the method early. The finally block
         // disposes the connection on every path, including those early returns.
         try
         {
               try
               {
                  var cmdDeleteTable = odbcConn.CreateCommand();
                  cmdDeleteTable.CommandText = ResourceStringLoader.GetString(2050113004) + comboBox03.Text + ResourceStringLoader.GetString(2050112969);
                  cmdDeleteTable.ExecuteNonQuery();
               }
               catch (Exception exAny)
               {
                  log.Debug(ResourceStringLoader.GetString(2050112817), exAny);
               }

               // The state is checked before each of the later commands and the connection is
               // opened if needed; nothing opens it before the first command, so its state at that
               // point depends on getOdbcConnection.
               if (odbcConn.State != ConnectionState.Open)
                  odbcConn.Open();
               try
               {
                  var cmdDeleteIndex = odbcConn.CreateCommand();
                  cmdDeleteIndex.CommandText = ResourceStringLoader.GetString(2050112813) + comboBox03.Text + ResourceStringLoader.GetString(2050112969);
                  cmdDeleteIndex.ExecuteNonQuery();

               }
               catch (Exception exAny)
               {
                  log.Debug(ResourceStringLoader.GetString(2050112771), exAny);
               }

               if (odbcConn.State != ConnectionState.Open)
                  odbcConn.Open();

               OdbcCommand createCmdCompletionCmd = null;
               try
               {
                  createCmdCompletionCmd = odbcConn.CreateCommand();
                  createCmdCompletionCmd.CommandText = ResourceStringLoader.GetString(2050112895) + comboBox03.Text
                  + ResourceStringLoader.GetString(2050112851)
                  + (chkCmdIsByHost ? ResourceStringLoader.GetString(2050112639) : string.Empty)
                  + ResourceStringLoader.GetString(2050112599);
                  createCmdCompletionCmd.ExecuteNonQuery();
               }
               catch (Exception exAny)
               {
                  log.Error(ResourceStringLoader.GetString(2050112604), exAny);
                  MessageBox.Show(ResourceStringLoader.GetString(2050113441) + exAny.Message, ResourceStringLoader.GetString(2050113408));
                  return;
               }


               if (odbcConn.State != ConnectionState.Open)
                  odbcConn.Open();
               try
               {
                  var cmdCreateIndex = odbcConn.CreateCommand();
                  cmdCreateIndex.CommandText = ResourceStringLoader.GetString(2050113529) + comboBox03.Text + ResourceStringLoader.GetString(2050113496);
                  cmdCreateIndex.ExecuteNonQuery();
               }
               catch (Exception exAny)
               {
                  log.Error(ResourceStringLoader.GetString(2050113406), exAny);
                  MessageBox.Show(ResourceStringLoader.GetString(2050113349) + exAny.Message, ResourceStringLoader.GetString(2050113198));
                  return;
               }
         }

         finally
         {
            if (odbcConn != null)
               odbcConn.Dispose();
         }

         // Reached only when all four commands either succeeded or, for the first two, failed and
         // were ignored; a failed create command or create index returns before this message.
         MessageBox.Show(ResourceStringLoader.GetString(2050113161));
         richTextBox02.Text = ResourceStringLoader.GetString(2050113241) + (chkCmdIsByHost ? ResourceStringLoader.GetString(2050097445) : string.Empty) + ResourceStringLoader.GetString(2050097432) + (chkCmdIsByHost ? ResourceStringLoader.GetString(2050097371) : string.Empty) + ResourceStringLoader.GetString(2050097356);
      }

   }

   private void EnableRunButton(object sender, EventArgs e)
   {
      EndBusy();
   }

   /// <summary>
   /// BeginBusy and EndBusy are paired: isDirty and the enabled state of button25 are always set
   /// together and to opposite values.
   /// </summary>
   private void BeginBusy()
   {
      isDirty = true;
      button25.Enabled = false;
   }

   private void EndBusy()
   {
      isDirty = false;
      button25.Enabled = true;
   }

   private void SelectPrinter(object sender, EventArgs e)
   {
      PrintDialog printerDialog = new PrintDialog();
      if (printerDialog.ShowDialog() == DialogResult.OK)
         printerNameBox.Text = printerDialog.PrinterSettings.PrinterName;
   }

   private void OnRuleTreeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
   {

   }

   private void OnUnusedClick(object sender, EventArgs e)
   {

   }

   /// <summary>
   /// Only the splitter distance is stored, in Width; Height is always 0. A saved distance of 0
   /// therefore equals Size.Empty and is skipped by the setter.
   /// </summary>
   internal Size GetMainSplitterSize()
   {
      return new Size(mainSplitter.SplitterDistance, 0);
   }

   internal void SetMainSplitterSize(Size value)
   {
      if (value == Size.Empty)
         return;
      mainSplitter.SplitterDistance = value.Width;
   }

   internal Size GetSideSplitterSize()
   {
      return new Size(sideSplitter.SplitterDistance, 0);
   }

   internal void SetSideSplitterSize(Size value)
   {
      if (value == Size.Empty)
         return;
      sideSplitter.SplitterDistance = value.Width;
   }

   internal Size GetWindowSize()
   {
      return this.Size;
   }

   internal void SetWindowSize(Size size)
   {
      if (size == Size.Empty)
         return;
      this.Size = size;
   }

   /// <summary>
   /// The location is packed into a Size with Left as Width and Top as Height. A window at 0,0
   /// gives Size.Empty, which SetWindowLocation treats as nothing to restore, so that position is
   /// left unchanged.
   /// </summary>
   internal Size GetWindowLocation()
   {
      return new Size(this.Left, this.Top);
   }

   internal void SetWindowLocation(Size size)
   {
      if (size == Size.Empty)
         return;
      this.Left = size.Width;
      this.Top = size.Height;
   }
   private void OnRegexTestClick(object sender, EventArgs e)
   {
      filterViewModel.ExecuteRegexTest();
   }

   private void OnPatternKeyPress(object sender, KeyPressEventArgs e)
   {

   }

   private void OnOpenLinksClick(object sender, EventArgs e)
   {
      OpenSupportLinks();
   }

   private void OnOpenLinksAltClick(object sender, EventArgs e)
   {
      OpenSupportLinks();
   }

   public void OpenSupportLinks()
   {
      OpenUrl(ResourceStringLoader.GetString(2050098139));
      OpenUrl(ResourceStringLoader.GetString(2050105462));
   }

   private void OnBlankClick(object sender, EventArgs e)
   {

   }

   /// <summary>
   /// The actions model is rebuilt for the new node first, and the CSV field editor is refreshed
   /// only while the actions tab is showing, since UpdateFieldEditor reads the model that was just
   /// updated.
   /// </summary>
   private void OnRuleTreeSelected(object sender, TreeViewEventArgs e)
   {

      actionViewModel.UpdateActionsModel(ruleTree.SelectedNode);
      if (mainTabs.SelectedTab == actionsTabPage)
         UpdateFieldEditor();
   }

   private void OnRuleNodeClicked(object sender, TreeNodeMouseClickEventArgs e)
   {
      actionViewModel.UpdateActionsModel(ruleTree.SelectedNode);
   }

   private void RemoveCriteria(object sender, EventArgs e)
   {
      actionViewModel.RemoveSelectedCriteria();
   }

   /// <summary>
   /// After the move the same TreeNode object is selected again, which keeps the selection on the
   /// node that moved.
   /// </summary>
   private void MoveRuleNodeUp(object sender, EventArgs e)
   {
      TreeNode selectedNode = ruleTree.SelectedNode;
      if (selectedNode != null)
      {

         actionViewModel.MoveActionUp(selectedNode);
         ruleTree.SelectedNode = selectedNode;
      }
   }

   private void MoveRuleNodeDown(object sender, EventArgs e)
   {
      TreeNode selectedNode = ruleTree.SelectedNode;
      if (selectedNode != null)
      {

         actionViewModel.MoveActionDown(selectedNode);
         ruleTree.SelectedNode = selectedNode;
      }
   }

   private void OnSelectionNoOp(object sender, EventArgs e)
   {

   }

   private void ClearNotes(object sender, EventArgs e)
   {
      InsertTextInCurTextBox(true, false, noteRichTextBox);
   }



   private void OnRegexPreviewClick(object sender, EventArgs e)
   {
      filterViewModel.ExecuteRegexTest();
   }



   /// <summary>
   /// Runs only when a StoreCsvToDbAction is selected, the file in csvPathBox exists and the user
   /// confirms. After the sheet names are loaded, the sheet selection and the action's
   /// SelectedSheetName are both cleared, so the LoadCsvColumns call that follows finds no selected
   /// sheet and only empties the column list and the field-name box.
   /// </summary>
   private void LoadSheetsFromCsv(object sender, EventArgs e)
   {
      StoreCsvToDbAction xlRule = actionViewModel.GetSelectedModel<StoreCsvToDbAction>();
      if (xlRule != null && DirectoryUtils.FileExists(csvPathBox.Text) && MessageBox.Show(ResourceStringLoader.GetString(2050098033), ResourceStringLoader.GetString(2050097999), MessageBoxButtons.YesNo) == DialogResult.Yes)
      {
         comboBox13.Items.Clear();
         var sheets = xlRule.GetSheets(csvPathBox.Text);
         // A null result from GetSheets shows an error message; the sheet box has already been
         // cleared at this point and stays empty.
         if (sheets != null)
         {
            comboBox13.Items.AddRange(sheets);
            comboBox13.SelectedItem = null;
            comboBox13.Text = String.Empty;
            xlRule.SelectedSheetName = null;
            comboBox13.SelectedIndex = -1;
            LoadCsvColumns();

         }
         else
            MessageBox.Show( ResourceStringLoader.GetString(2050097833));
      }
   }

   /// <summary>
   /// Needs a non-blank path, a selected StoreCsvToDbAction and an existing file; the column list
   /// is cleared only once all three hold, and filled only when a sheet is also selected.
   /// </summary>
   private void LoadCsvColumns()
   {
      if (String.IsNullOrWhiteSpace(csvPathBox.Text) )
         return;
      var xlRule = actionViewModel.GetSelectedModel<StoreCsvToDbAction>();
      if (xlRule == null || !DirectoryUtils.FileExists(csvPathBox.Text))
         return;
      checkedListBox01.Items.Clear();
      checkedListBox01.SelectedItem = null;
      fieldNameBox.Text = String.Empty;
      checkedListBox01.Items.Clear();
      if (comboBox13.SelectedItem != null)
      {
         var cols = xlRule.GetColumns(csvPathBox.Text, comboBox13.SelectedItem.ToString());
         if (cols == null)
         {
            log.Error(ResourceStringLoader.GetString(2050097882) + csvPathBox.Text);
         }
         else
         {
            checkedListBox01.Items.AddRange(cols);
            // The i-th entry of FieldInfosByCsvFieldName sets the check state of the i-th list
            // item, so the field infos must be in the same order as the columns returned by
            // GetColumns and no more numerous, or the indexes will not line up.
            int i = 0;
            foreach (var fi in xlRule.FieldInfosByCsvFieldName)
            {
               checkedListBox01.SetItemCheckState(i++, (fi.Selected ? CheckState.Checked : CheckState.Unchecked));
            }


            // The start column and start row inputs are synced from the action only when they
            // differ, keeping the inputs in line with the model for the sheet just loaded.
            if (xlRule.ColumnStartIndex != columnStartInput.Value)
               columnStartInput.Value = xlRule.ColumnStartIndex;
            if (xlRule.RowStartIndex != numericUpDown03.Value)
               numericUpDown03.Value = xlRule.RowStartIndex;
         }
      }
   }

   private void OnStartColumnChanged(object sender, EventArgs e)
   {
      var xlRule = actionViewModel.GetSelectedModel<StoreCsvToDbAction>();
      if (xlRule != null)
         xlRule.ColumnStartIndex = (int)columnStartInput.Value;
   }

   /// <summary>
   /// The list's selected index also indexes FieldInfosByCsvFieldName, which relies on the order
   /// match set up in LoadCsvColumns. With no selection or no CSV action, the name box is emptied
   /// and both it and button43 are disabled.
   /// </summary>
   private void UpdateFieldEditor()
   {
      var xlRule = actionViewModel.GetSelectedModel<StoreCsvToDbAction>();
      if (xlRule != null && checkedListBox01.SelectedIndex != -1)
      {
         fieldNameBox.Enabled = button43.Enabled = true;
         var fi = xlRule.FieldInfosByCsvFieldName[checkedListBox01.SelectedIndex];
         fieldNameBox.Text = fi.FieldName;
      }
      else
      {
         fieldNameBox.Text = String.Empty;
         fieldNameBox.Enabled = button43.Enabled = false;
      }
   }

   /// <summary>
   /// The new name is written both to the field info and to its Extraction, so the two stay equal;
   /// EditExtraction does the same before opening the editor.
   /// </summary>
   private void OnFieldNameChanged(object sender, EventArgs e)
   {
      var xlRule = actionViewModel.GetSelectedModel<StoreCsvToDbAction>();
      if (xlRule != null && checkedListBox01.SelectedIndex != -1)
      {
         var fi = xlRule.FieldInfosByCsvFieldName[checkedListBox01.SelectedIndex];
         fi.FieldName = fieldNameBox.Text;
         (fi.Extraction as Extraction).FieldName = fieldNameBox.Text;
      }
   }

   private void OnFieldEditorIdle(object sender, EventArgs e)
   {

   }

   private void EditExtraction(object sender, EventArgs e)
   {
      var xlRule = actionViewModel.GetSelectedModel<StoreCsvToDbAction>();
      if (xlRule != null && checkedListBox01.SelectedIndex != -1)
      {
         var fi = xlRule.FieldInfosByCsvFieldName[checkedListBox01.SelectedIndex];
         (fi.Extraction as Extraction).FieldName = fieldNameBox.Text;
         extractionEditor.LoadExtraction(null, fi.Extraction);
         extractionEditor.ShowDialog();
      }
   }

   private DatabaseSource GetSelectedStoreSource()
   {
      var cmdCompletionListSelectedItem = comboBox15.SelectedItem;
      if (cmdCompletionListSelectedItem != null)
         return advancedSearchSettings.DbConfig.dataSources[cmdCompletionListSelectedItem.ToString()];
      return null;
   }

   /// <summary>
   /// The actions model is refreshed from the selected node first, and any error from that step is
   /// ignored so that the checks and confirmation below still run.
   /// </summary>
   private void StoreCsvToDatabase(object sender, EventArgs e)
   {
      try
      {
         actionViewModel.UpdateActionsModel(ruleTree.SelectedNode);
      }
      catch (Exception)
      {
      }

      var selDataCellSource = GetSelectedStoreSource();
      if (selDataCellSource == null)
      {
         MessageBox.Show( ResourceStringLoader.GetString(2050112927));
         return;
      }

      if ( string.IsNullOrWhiteSpace( csvPathBox.Text))
      {
         MessageBox.Show( ResourceStringLoader.GetString(2050097702));
         return;

      }

      if (MessageBox.Show( ResourceStringLoader.GetString(2050097767), ResourceStringLoader.GetString(2050098561), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
      {
         try
         {
            var xlStoreAction = actionViewModel.GetSelectedModel<StoreCsvToDbAction>();
            // Sample states from getSampleState are passed in place of state from a real run, with
            // a null first argument and the CSV file name taken from the path.
            var transientState = TransientState.getSampleState();
            var baseState = BaseState.getSampleState();
            xlStoreAction.StoreCsvToDb(null, csvPathBox.Text, Path.GetFileName(csvPathBox.Text), ResourceStringLoader.GetString(2050098680), ResourceStringLoader.GetString(2050216753), baseState, transientState, selDataCellSource);
            MessageBox.Show( ResourceStringLoader.GetString(2050097255));
         }
         catch (Exception ex)
         {
            log.Error(ResourceStringLoader.GetString(2050098088), ex);
            MessageBox.Show(ResourceStringLoader.GetString(2050098161) + ex.Message);
            // On failure the error is logged and shown, and EndBusy clears isDirty and re-enables
            // button25; the success path does not call it.
            EndBusy();
         }

      }
   }

   private void OnSheetChanged(object sender, EventArgs e)
   {
      if (actionViewModel.GetSelectedModel<StoreCsvToDbAction>() != null && comboBox13.SelectedItem != null && DirectoryUtils.FileExists(csvPathBox.Text))
         LoadCsvColumns();
   }

   /// <summary>
   /// On a right-click over a node, that node becomes selected while the context menu of
   /// splitButton02 is shown at the click point, and then the previous selection is put back.
   /// rulesRootNode only holds that previous node during the call and is null again afterwards.
   /// </summary>
   private void OnTreeMouseDown(object sender, MouseEventArgs e)
   {
      if (e.Button == MouseButtons.Right)
      {
         Point loc = new Point(e.X, e.Y);
         TreeNode clickedNode = ruleTree.GetNodeAt(loc);
         if (clickedNode != null)
         {

            rulesRootNode = ruleTree.SelectedNode;

            ruleTree.SelectedNode = clickedNode;


            splitButton02.ContextMenuStrip.Show(this.ruleTree, loc);
            ruleTree.SelectedNode = rulesRootNode;
            rulesRootNode = null;
         }
      }
   }

   private void EditPathPattern(object sender, EventArgs e)
   {
      extractionEditor.LoadExtraction(pathPatternBox, null);
      extractionEditor.ShowDialog();
   }

   private void ClearHeaderText(object sender, EventArgs e)
   {
      InsertTextInCurTextBox(headerTextBox);
   }

   private void ClearFooterText(object sender, EventArgs e)
   {
      InsertTextInCurTextBox(footerTextBox);
   }

   private void OnLayoutIdle(object sender, EventArgs e)
   {

   }

   private void OnLayoutChanged2(object sender, EventArgs e)
   {

   }

   private void ShowPrintMenu(object sender, EventArgs e)
   {
      menuSplitButton.SplitMenuStrip.Show(menuSplitButton, 0, menuSplitButton.Height);
   }

   /// <summary>
   /// The factor is multiplied into autoScaleFactor rather than replacing it, so scaling by 1.25
   /// and then by 1.2 leaves a total of 1.5 for ScaleSplitter to apply.
   /// </summary>
   protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
   {
      autoScaleFactor = new SizeF(autoScaleFactor.Width * factor.Width, autoScaleFactor.Height * factor.Height);
      base.ScaleControl(factor, specified);
   }

   /// <summary>
   /// Walks every control recursively. A SplitContainer has its distance rescaled before its two
   /// panels are visited, and other controls are only descended into.
   /// </summary>
   private void ScaleControlTree(Control parent)
   {
      foreach (Control child in parent.Controls)
      {
         var splitter = child as SplitContainer;
         if (splitter != null)
         {
            ScaleSplitter(splitter);
            ScaleControlTree(splitter.Panel1);
            ScaleControlTree(splitter.Panel2);
         }
         else
            ScaleControlTree(child);
      }
   }

   /// <summary>
   /// A vertical splitter uses the width factor and a horizontal one the height factor. With Panel1
   /// fixed the distance itself is scaled, so 200 at 1.5 becomes 300. With Panel2 fixed, Panel2's
   /// size is scaled instead and the distance moves by the growth, so a 100-pixel Panel2 at 1.5
   /// becomes 150 and the distance drops by 50. With no fixed panel nothing changes.
   /// </summary>
   private void ScaleSplitter(SplitContainer splitter)
   {
      float scale = splitter.Orientation == Orientation.Vertical ? autoScaleFactor.Width : autoScaleFactor.Height;
      if (splitter.FixedPanel == FixedPanel.Panel1)
      {
         splitter.SplitterDistance = (int)Math.Round(splitter.SplitterDistance * scale);
      }
      else if (splitter.FixedPanel == FixedPanel.Panel2)
      {
         int panelSize = splitter.Orientation == Orientation.Vertical ? splitter.Panel2.ClientSize.Width : splitter.Panel2.ClientSize.Height;
         int scaledSize = (int)(panelSize * scale);
         splitter.SplitterDistance -= scaledSize - panelSize;
      }
   }

   private void OnRescaleClick(object sender, EventArgs e)
   {
      ScaleControlTree(this);
   }

   private void ClearSampleText(object sender, EventArgs e)
   {
      InsertTextInCurTextBox(sampleTextBox);
   }

   private void OpenProjectPage(object sender, EventArgs e)
   {
      OpenUrl(ResourceStringLoader.GetString(2050098361));
   }

   private void OpenDocumentation(object sender, EventArgs e)
   {
      OpenUrl(ResourceStringLoader.GetString(2050098385));
   }

   /// <summary>
   /// Any failure to start the URL is logged as a warning together with the URL and then swallowed,
   /// so callers such as OpenSupportLinks go on to their next URL.
   /// </summary>
   public void OpenUrl(string url)
   {
      try
      {
         Process.Start(url);
      }
      catch (Exception ex)
      {
         log.Warn(ResourceStringLoader.GetString(2050169166) + url, ex);
      }
   }

   private void ShowAbout(object sender, EventArgs e)
   {
      MessageBox.Show(ResourceStringLoader.GetString(2050099188), ResourceStringLoader.GetString(2050099298), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
   }

   private void OpenTesseractDataFolder(object sender, EventArgs e)
   {
      try
      {
         // The data folder path is passed as the argument to the program named by the resource
         // string; on failure the message includes the error text and the folder path.
         Process.Start(ResourceStringLoader.GetString(2050167162), OcrTesseractAction.GetDataFolder());
      }
      catch (Exception ex)
      {
         MessageBox.Show(ResourceStringLoader.GetString(2050100175) + ex.Message + ResourceStringLoader.GetString(2050099986) + OcrTesseractAction.GetDataFolder());
      }
   }

   private void EditOcrPattern(object sender, EventArgs e)
   {
      extractionEditor.LoadExtraction(ocrPatternBox, null);
      extractionEditor.ShowDialog();
   }

   private void OpenTrainingDataPage()
   {
      OpenUrl(ResourceStringLoader.GetString(2050106034));
   }

   private void OnTrainingClick(object sender, EventArgs e)
   {
      OpenTrainingDataPage();
   }

   private void OnTrainingAltClick(object sender, EventArgs e)
   {
      OpenTrainingDataPage();
   }

   /// <summary>
   /// Shows a message and returns when there are no metrics from a previous run; otherwise the
   /// report form is opened modally with the metrics and the current text of reportTextBox.
   /// </summary>
   private void ShowMetrics(object sender, EventArgs e)
   {
      if (lastRunMetrics == null)
      {
         MessageBox.Show(ResourceStringLoader.GetString(2050099974));
         return;
      }
      LastRunReportForm reportForm = new LastRunReportForm(lastRunMetrics, reportTextBox.Text);
      reportForm.ShowDialog();
   }

   private void OnMetricsClosed(object sender, EventArgs e)
   {

   }

   /// <summary>
   /// Returns every ToolStripMenuItem in pre-order, each item before its drop-down children. Other
   /// item types, such as separators, are skipped along with anything beneath them.
   /// </summary>
   private List<ToolStripMenuItem> FlattenMenuItems(ToolStripItemCollection items)
   {
      var menuItems = new List<ToolStripMenuItem>();
      foreach (object item in items)
      {
         var menuItem = item as ToolStripMenuItem;
         if (menuItem != null)
         {
            menuItems.Add(menuItem);
            if (menuItem.HasDropDownItems)
               menuItems.AddRange(FlattenMenuItems(menuItem.DropDownItems));
         }
      }
      return menuItems;
   }

   /// <summary>
   /// Rebuilds the full key combination from the event, for example Ctrl+Shift+S as Keys.S with
   /// Control and Shift added, and clicks the first flattened menu item whose ShortcutKeys equal
   /// it. SuppressKeyPress is set whether or not an item matched.
   /// </summary>
   private void HandleMenuShortcut(ToolStripItemCollection items, KeyEventArgs e)
   {
      Keys keys = e.KeyCode;
      if (e.Control)
         keys |= Keys.Control;
      if (e.Shift)
         keys |= Keys.Shift;
      if (e.Alt)
         keys |= Keys.Alt;
      ToolStripMenuItem match = FlattenMenuItems(items).Where(menuItem => menuItem.ShortcutKeys == keys).FirstOrDefault();
      if (match != null)
         match.PerformClick();
      e.SuppressKeyPress = true;
   }

   private void ClearSearchText(object sender, EventArgs e)
   {
      InsertTextInCurTextBox(searchTextBox);
   }

   /// <summary>
   /// Disposes the designer's component container only when called with disposing true, then hands
   /// off to the base class.
   /// </summary>
   protected override void Dispose(bool disposing)
   {
      if (disposing && components != null)
         components.Dispose();
      base.Dispose(disposing);
   }


}
