/*
 * Handles a set of the settings form's tasks: drag-reordering rule groups, zipping the app-data
 * folder, account logon and logoff with saved credentials, and paging and charting the download
 * history held in a local SQLite database. Most handlers that edit a rule group or setting end by
 * calling PersistSearchSettings and RunDownloadCycle on GetActiveSettings(). RunLock is the shared
 * busy flag: several handlers return early while it is set, and ApplyMailServerSettings sets it
 * under a lock while it fills the account controls. History data moves in order: ReadFilterInputs
 * fills LastStatus, IsBusy, LastRefreshTime and FilterType; RefreshPageCount asks the database for
 * LastIndex; LoadHistoryStatistics fills the grid and chart using those same fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using Ionic.Zip;
using System.Data.SQLite;

using MailAttachmentDownloaderApi;

using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;

using MailAttachmentDownloader.Database;

using MailAttachmentDownloader.Analytics;
using MailAttachmentDownloader.ProcessMessages;

namespace AutoAttachmentDownloader
{
    public sealed partial class Options : Form, IMADApplication
    {
        #region DRAGDROP

        /// <summary>
        /// Collects each row's GetItemStatus text in display order. ReorderRuleGroupsOnDrop takes
        /// one snapshot before moving rows and one after, and then compares the two by position.
        /// </summary>
        private List<string> GetListItemNames(ListView.ListViewItemCollection lst)
        {
            List<string> originalListItems = new List<string>();
            for (int i = 0; i < lst.Count; i++)
            {
                originalListItems.Add(GetItemStatus(lst[i]));
            }
            return originalListItems;
        }

        /// <summary>
        /// Moves the selected rows to the row under the drop point, then rebuilds the settings'
        /// RuleGroups list to match the new row order and persists it. It returns with nothing
        /// changed when no row is selected or the drop lands on no item.
        /// </summary>
        private void ReorderRuleGroupsOnDrop(object sender, DragEventArgs e)
        {
            if (LogListView.SelectedItems.Count == 0)
                return;

            int index = 0;

            List<string> originalListItems = GetListItemNames(LogListView.Items);

            ListViewItem dragToItem;
            // Drag event coordinates are in screen space, so they are converted to the list's
            // client space before hit-testing.
            Point cp = LogListView.PointToClient(new Point(e.X, e.Y));

            dragToItem = LogListView.GetItemAt(cp.X, cp.Y);
            if (dragToItem == null)
                return;

            int dropIndex = dragToItem.Index;

            //Store the selected items in the order they appear in listview, instead of the Hilighted order.
            ListViewItem[] selectedItems = new ListViewItem[LogListView.SelectedItems.Count];
            // The copy matters because the loop below inserts and removes rows, which would change
            // the live SelectedItems collection while it is being read.
            for (int i = 0; i <= LogListView.SelectedItems.Count - 1; i++)
            {
                selectedItems[i] = LogListView.SelectedItems[i];
            }

            for (int i = 0; i < selectedItems.GetLength(0); i++)
            {
                ListViewItem dragItem = selectedItems[i];
                // Each pass starts again from the drop row. Dragging row 1 onto row 4 gives index
                // 5, so the clone goes in after row 4; removing the original then leaves it at 4.
                // Dragging upward with i = 1 onto row 2 gives index 3, which keeps it after the
                // item moved in the previous pass.
                index = dropIndex;
                // Dropping a row onto itself ends the whole method, so no later row moves and
                // nothing is saved.
                if (index == dragItem.Index)
                    return;

                if (dragItem.Index < index)
                {
                    index++;
                }
                else
                {
                    index = dropIndex + i;
                }

                // The clone is inserted before the original is removed, so the index computed
                // above counts the original as still present.
                ListViewItem insertItem = (ListViewItem)dragItem.Clone();

                string ruleGroupName = GetItemStatus(insertItem);

                // Rows whose name matches no rule group stay where they are.
                if (MainForm.FindRuleGroup(GetActiveSettings().RuleGroups, ruleGroupName) == null)
                    continue;

                LogListView.Items.Insert(index, insertItem);
                LogListView.Items.Remove(dragItem);

            }

            List<string> reorderedListItems = GetListItemNames(LogListView.Items);

            List<RuleGroup> rgList = new List<RuleGroup>();
            int sortCounter = 0;
            List<RuleGroup> ruleGroups = GetActiveSettings().RuleGroups;
            // Walks the stored groups in order. When a group has the name expected at the next
            // snapshot position, it is replaced by the group named at that position after the
            // drop; any other group passes through unchanged. Example: stored [A,B,C], rows before
            // [A,B,C] and after [B,A,C] give [B,A,C].
            foreach (RuleGroup group in ruleGroups)
            {
                if (sortCounter >= originalListItems.Count || group.GroupName != originalListItems[sortCounter])
                    rgList.Add(group);
                else
                {
                    rgList.Add(ruleGroups.Find(g => g.GroupName == reorderedListItems[sortCounter]));
                    sortCounter++;
                }
            }

            // Replacing the list before persisting makes the saved settings carry the new order.
            GetActiveSettings().RuleGroups = rgList;
            PersistSearchSettings(GetActiveSettings());
        }

        #endregion

        /// <summary>
        /// Zips the whole app-data directory, drops the first entry whose lowercased name contains
        /// a looked-up resource text, and saves to sFile. On any error it logs with the folder path
        /// and, if bShowMessage is set, also tells the user; a false flag lets callers export
        /// silently.
        /// </summary>
        private void ExportAppDataArchive(string sFile, bool bShowMessage)
        {
            try
            {
                using (ZipFile zip = new ZipFile())
                {
                    zip.AddDirectory(settingsManager.GetAppDataPath());

                    // Entries are removed while the zip is being enumerated, so the loop breaks
                    // straight after the first removal and never continues over the changed
                    // collection.
                    foreach (ZipEntry e in zip)
                    {
                        if (e.FileName.ToLower().Contains(ResourceStringLoader.GetString(2050198649)))
                        {
                            zip.RemoveEntry(e);
                            break;
                        }
                    }

                    // LastRunDateText is appended only when it is missing, so a path that already
                    // ends with it does not get it twice.
                    if (!sFile.EndsWith(LastRunDateText))
                        sFile += LastRunDateText;

                    zip.Save(sFile);

                    if (bShowMessage)
                        MessageBox.Show(ResourceStringLoader.GetString(2050198614), ResourceStringLoader.GetString(2050199457), MessageBoxButtons.OK);
                }
            }
            catch (Exception e)
            {
                log.Error(ResourceStringLoader.GetString(2050199450) + settingsManager.GetAppDataPath(), e);

                if (bShowMessage)
                    MessageBox.Show(ResourceStringLoader.GetString(2050199544) + e.Message, ResourceStringLoader.GetString(2050199513), MessageBoxButtons.OK);
            }
        }

        void OnStubEvent(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Empties the filter text, unchecks ConfirmExitCheck and disables ApplyFilterButton.
        /// EditSelectedRuleGroup calls it after its dialog closes.
        /// </summary>
        void ClearSearchFields(object sender, EventArgs e)
        {
            FilterTextBox.Text = string.Empty;
            ConfirmExitCheck.Checked = false;
            ApplyFilterButton.Enabled = false;
        }

        void CheckBusyState(object sender, EventArgs e)
        {
            RunLock.IsSet();
        }

        /// <summary>
        /// Refills HistoryListView with one row per data source: its key in the first column and
        /// its driver name in the second. EditSelectedDatabase reads the key back from the first
        /// column.
        /// </summary>
        void LoadDatabaseSources()
        {
            HistoryListView.Items.Clear();
            foreach (KeyValuePair<string, DatabaseSource> kvp in GetActiveSettings().DbConfig.dataSources)
                HistoryListView.Items.Add(new ListViewItem(new string[] { kvp.Key, kvp.Value.driverName }));
        }

        /// <summary>
        /// Packs the form, the sender and the event args, in that order, into a three-item array
        /// and passes it to ActionDispatcher.
        /// </summary>
        void RaiseExtensionEvent(object sender, EventArgs e)
        {
            object[] args = new object[3];
            args[0] = this;
            args[1] = sender;
            args[2] = e;
            ActionDispatcher.hz().agq(ActionDispatcher.ia(), "^8H*qF)l8>", args);
        }

        /// <summary>
        /// Opens the editor for the first selected source by key, and reloads the list after the
        /// modal dialog closes so edits show. When nothing is selected it does nothing.
        /// </summary>
        void EditSelectedDatabase(object sender, EventArgs e)
        {
            if (HistoryListView.SelectedItems.Count > 0)
            {
                DatabaseEditor dbcf = new DatabaseEditor(GetActiveSettings().DbConfig, HistoryListView.SelectedItems[0].Text);
                dbcf.ShowDialog();
                LoadDatabaseSources();
                return;
            }
        }

        void OnStubClick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Places three buttons left to right after AccountComboBox, each 3 pixels past the
        /// previous right edge. Example: combo Left 10 and Width 200 give 213; a 24-wide button
        /// then puts the next one at 240.
        /// </summary>
        void RepositionToolbarControls(object sender, EventArgs e)
        {
            ShowPasswordButton.Left = AccountComboBox.Left + AccountComboBox.Width + 3;
            ChartRefreshButton.Left = ShowPasswordButton.Left + ShowPasswordButton.Width + 3;
            ClearFilterButton.Left = ChartRefreshButton.Left + ChartRefreshButton.Width + 3;
        }

        /// <summary>
        /// A null argument does nothing. The finally block posts the LoadSetting status even if a
        /// step throws, but UpdateAccountControls runs only when everything succeeds, because an
        /// exception leaves the method after the finally block.
        /// </summary>
        private void ApplyMailServerSettings(MailServerSettings mss)
        {
            if (mss == null)
                return;

            try
            {

                lock (RunLock)
                {

                    // Setting RunLock makes the handlers that check RunLock.IsSet skip their
                    // saving while these controls are filled in code.
                    RunLock.Set();

                    AccountComboBox.Text = mss.Username;

                    this.SetServerFilterGroup(AccountComboBox.Text);

                    //Set User credentials
                    bool usesOAuth = GetActiveSettings().usesOAuthPassword;
                    // usesOAuth was read before these credential steps and is written back after
                    // them, so the flag ends with the value it had before loading, whatever the
                    // steps in between did to it.
                    SetPassword(mss.Password);
                    RememberPasswordCheck.Checked = mss.SaveCreds;
                    ResolveSavedCredentials(false);
                    StartProcessing();

                    //Set MailServerSettings
                    MailProcessor.OtherSettings.m_mailServerSettings = mss;
                    GetActiveSettings().usesOAuthPassword = usesOAuth;

                    RunDownloadCycle();

                    ActiveAccountName = null;

                    StartProcessing();
                }
            }
            finally
            {
                UpdateStatus(new BaseEvent(ProcessMailEventType.LoadSetting, string.Empty, true));
            }

            UpdateAccountControls();

        }

        void OnStubKeyPress(object sender, KeyPressEventArgs e)
        {

        }

        void OnKeyDownSubmit(object sender, KeyEventArgs e)
        {
            // Key value 13 is Enter, so pressing Enter in the field loads the account's settings.
            if (e.KeyValue == 13)
            {
                LoadAccountSettings();
            }
        }

        /// <summary>
        /// Runs only while RunLock is clear. If OAuth is in use and the app is not shutting down,
        /// it turns the flag off and deletes cached credentials for the account named in the combo.
        /// It then copies the password box into the current server settings, invalidates
        /// credentials, and re-resolves saved credentials when Remember is checked.
        /// </summary>
        private void OnLogoffClicked(object sender, EventArgs e)
        {
            if (!RunLock.IsSet())
            {
                MailServerSettings mss = MailProcessor.OtherSettings.m_mailServerSettings;

                if (!IsShuttingDown && MailProcessor.getSettings() != null && ((BaseSearchSettings)MailProcessor.getSettings()).usesOAuthPassword)
                {
                    ((BaseSearchSettings)MailProcessor.getSettings()).usesOAuthPassword = false;

                    if (settingsManager != null)
                        settingsManager.DeleteCachedCredentials(AccountComboBox.Text);
                }

                // mss is null until an account has been loaded, so the password copy is skipped
                // then.
                if (mss != null)
                    mss.Password = PasswordBox.SecureText;

                MailProcessor.InvalidateCredentials();

                // Checking IsEnabledFor first avoids building the concatenated message when Info
                // logging is off.
                if (log.Logger.IsEnabledFor(log4net.Core.Level.Info))
                    log.Info(ResourceStringLoader.GetString(2050199631) + AccountComboBox.Text);

                if (RememberPasswordCheck.Checked)
                {
                    ResolveSavedCredentials(false);
                }

                UpdateAccountControls();
            }
        }

        void OnLogonClicked(object sender, EventArgs e)
        {
            if (RunLock.IsSet())
                return;

            if (log.Logger.IsEnabledFor(log4net.Core.Level.Info))
                log.Info(ResourceStringLoader.GetString(2050200459) + AccountComboBox.Text);

            // Passing true makes a successful resolve also run a download cycle; the account
            // controls refresh only when it reports success.
            if (ResolveSavedCredentials(true))
                UpdateAccountControls();
        }

        /// <summary>
        /// Acts only when the typed account is one of the combo's items and
        /// MultiTenantUsesOAuthRedirecter is false. With Remember checked it marks SaveCreds,
        /// stores the password and returns true. Unchecked, it finds any stored non-empty password
        /// and asks whether to discard it. Yes deletes it and returns true; No restores Remember
        /// and returns false. All other paths return false. bManual adds a download cycle and a
        /// status message to both true paths.
        /// </summary>
        private bool ResolveSavedCredentials(bool bManual)
        {

            if (AccountComboBox.Items.Contains(AccountComboBox.Text) && !MultiTenantUsesOAuthRedirecter())
            {
                // OtherSettings may be null, so mss may be null, and every use below checks for
                // that.
                MailServerSettings mss = MailProcessor.OtherSettings == null ? null : MailProcessor.OtherSettings.m_mailServerSettings;
                if (RememberPasswordCheck.Checked)
                {
                    if (mss != null)
                        mss.SaveCreds = true;

                    LogonLogoffHelper.SaveCredentials(AccountComboBox.Text, Base.SecureStringToString(PasswordBox.SecureText), IsShuttingDown);

                    if (bManual)
                    {
                        RunDownloadCycle();
                        UpdateStatus(new BaseEvent(ProcessMailEventType.CheckingMail, ResourceStringLoader.GetString(2050200527)));
                    }

                    return true;
                }
                else
                {
                    // During shutdown it returns before the prompt, so no dialog appears while
                    // closing.
                    if (IsShuttingDown)
                        return false;

                    SecureString savedPassword = LogonLogoffHelper.GetPassword(AccountComboBox.Text, IsShuttingDown);
                    if (savedPassword != null && savedPassword.Length > 0)
                    {
                        if (MessageBox.Show(ResourceStringLoader.GetString(2050200353), ResourceStringLoader.GetString(2050200412),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            if (mss != null)
                                mss.SaveCreds = false;

                            LogonLogoffHelper.DeleteCredentials(AccountComboBox.Text, IsShuttingDown);

                            if (bManual)
                            {
                                RunDownloadCycle();
                                UpdateStatus(new BaseEvent(ProcessMailEventType.CheckingMail, ResourceStringLoader.GetString(2050200255)));
                            }

                            return true;
                        }
                        else
                        {
                            if (mss != null)
                                mss.SaveCreds = true;
                            // Answering No puts the checkbox back on so the UI agrees with the
                            // credentials that were kept.
                            RememberPasswordCheck.Checked = true;
                        }
                    }
                }
            }

            return false;
        }

        void OnStubKeyPressAlt(object sender, KeyPressEventArgs e)
        {

        }

        /// <summary>
        /// Writes FirstIndex and LastIndex into the label and StartTicks into the second label.
        /// EditScheduleButton is enabled while more pages follow and DeleteScheduleButton once past
        /// page 1. Example: FirstIndex 1, LastIndex 3 enables the first and disables the second.
        /// </summary>
        private void UpdatePagingControls()
        {
            ScheduleNameLabel.Text = ResourceStringLoader.GetString(2050200215) + FirstIndex + ResourceStringLoader.GetString(2050192730) + LastIndex;
            ScheduleDaysLabel.Text = StartTicks.ToString();
            EditScheduleButton.Enabled = (FirstIndex < LastIndex);
            DeleteScheduleButton.Enabled = (FirstIndex > 1);
        }

        /// <summary>
        /// PriorityCombo index 1 selects the database in the service's settings folder, but only
        /// while the service runs. Otherwise the combo is forced back to 0 and the app-data
        /// database is used.
        /// </summary>
        private LocalDB OpenDatabaseConnection()
        {
            bool useCache = PriorityCombo.SelectedIndex == 1;
            if (useCache && !ServiceHelper.IsServiceRunning())
            {
                PriorityCombo.SelectedIndex = 0;
                useCache = false;
            }
            if (useCache)
                return LocalDB.GetConnection(ServiceHelper.GetSettingsFolder(), true);
            else
                return LocalDB.GetConnection(settingsManager.GetAppDataPath(), false);
        }

        /// <summary>
        /// Setting -1 first makes the change to 0 raise SelectedIndexChanged even when 0 was
        /// already selected.
        /// </summary>
        private void ResetPageSelection()
        {
            ScheduleNameCombo.SelectedIndex = -1;
            ScheduleNameCombo.SelectedIndex = 0;
        }

        //Optional boolean will select first item which will invoke the
        //selected event.
        private void RefreshPageCount(bool selectFirst)
        {

            // Skipped during shutdown. A null connection also ends it early. Any failure,
            // including a combo item that is not a number, is caught and logged with the database
            // file name when one was opened.
            if (IsShuttingDown)
                return;

            LocalDB localDB = null;
            try
            {
                localDB = OpenDatabaseConnection();

                if (localDB == null)
                    return;

                // With no selection, SplitterPosition is -1. GetPageCount also fills StartTicks
                // through its out parameter.
                SplitterPosition = ScheduleNameCombo.SelectedIndex < 0 ? -1 : int.Parse(ScheduleNameCombo.SelectedItem.ToString());
                LastIndex = localDB.GetPageCount(SplitterPosition, out StartTicks, LastStatus, IsBusy, LastRefreshTime, FilterType);

                // The else branch runs only when LastIndex is at most zero and FirstIndex is below
                // it. It then clears the selection and zeroes all three counters.
                if (LastIndex > 0 || FirstIndex >= LastIndex)
                {
                    FirstIndex = 1;
                    if (selectFirst)
                    {
                        ScheduleNameCombo.SelectedIndex = -1;
                        ScheduleNameCombo.SelectedIndex = 0;
                    }

                    LoadHistoryStatistics();
                }
                else
                {
                    ScheduleNameCombo.SelectedIndex = -1;
                    FirstIndex = 0;
                    LastIndex = 0;
                    StartTicks = 0;
                }
            }
            catch (Exception ex)
            {
                log.Error(ResourceStringLoader.GetString(2050200195) + ex.Message +
                    ResourceStringLoader.GetString(2050200301) + (localDB == null ? ResourceStringLoader.GetString(2050200263) : localDB.getDBFilename()), ex);
            }
        }

        /// <summary>
        /// Loads page FirstIndex of the history rows, using the current filter fields, into
        /// ScheduleGrid. stage is set before each step and passed by ref, so a caller's error log
        /// can name the step that failed. The using block disposes the connection even on failure.
        /// </summary>
        private void LoadHistoryRows(LocalDB db, ref string stage)
        {
            using (SQLiteConnection cnn = db.GetConnection())
            {
                stage = ResourceStringLoader.GetString(2050200113);
                cnn.Open();

                DataSet dsEvents = new DataSet();
                SQLiteDataAdapter daEvents = new SQLiteDataAdapter(LocalDB.FetchRowsSql(FirstIndex, SplitterPosition, false, LastStatus, IsBusy, LastRefreshTime, FilterType), cnn);
                stage = ResourceStringLoader.GetString(2050200109);
                daEvents.Fill(dsEvents);

                stage = ResourceStringLoader.GetString(2050200064);
                int firstRowIndex = 0;
                // The first visible row and the horizontal offset are saved before rebinding,
                // which replaces the rows, and restored afterward. The row is restored only when
                // it is still within the new row count.
                if (ScheduleGrid.Rows.Count > 0 && ScheduleGrid.FirstDisplayedCell != null)
                    firstRowIndex = ScheduleGrid.FirstDisplayedCell.RowIndex;
                int iHorizScroll = ScheduleGrid.HorizontalScrollingOffset;
                ScheduleGrid.DataSource = dsEvents.Tables[0].DefaultView;
                stage = ResourceStringLoader.GetString(2050200182);
                if (firstRowIndex != 0 && firstRowIndex < ScheduleGrid.Rows.Count)
                    ScheduleGrid.FirstDisplayedScrollingRowIndex = firstRowIndex;
                ScheduleGrid.HorizontalScrollingOffset = iHorizScroll;

                stage = ResourceStringLoader.GetString(2050200164);
            }
        }

        /// <summary>
        /// Returns during shutdown or when the previous call was under 5 seconds ago. Within this
        /// method, only the skip branch and the very first call move LastSaveTime. Example: a call
        /// at 0 s loads and stamps 0; 3 s is skipped and stamps 3; 7 s is skipped and stamps 7; 13
        /// s loads and leaves 7.
        /// </summary>
        private void LoadHistoryStatistics()
        {
            if (IsShuttingDown)
                return;

            if ((DateTime.Now - LastSaveTime).TotalSeconds < 5)
            {
                LastSaveTime = DateTime.Now;
                return;
            }

            if (LastSaveTime == DateTime.MinValue)
            {
                LastSaveTime = DateTime.Now;
            }

            LocalDB db = OpenDatabaseConnection();

            if (db == null)
                return;

            UpdatePagingControls();

            string stage = string.Empty;

            try
            {
                // On failure the grid is emptied and the load is tried once more. If that also
                // fails, the warning and the error-tracker report carry the first exception's
                // message and the last stage reached.
                LoadHistoryRows(db, ref stage);
            }
            catch (Exception e)
            {

                try
                {
                    ScheduleGrid.DataSource = null;
                    ScheduleGrid.Rows.Clear();

                    stage = ResourceStringLoader.GetString(2050200148);

                    LoadHistoryRows(db, ref stage);
                }
                catch (Exception)
                {
                    log.Warn(ResourceStringLoader.GetString(2050200139) + stage + ResourceStringLoader.GetString(2050179317) + e.Message);

                    ErrorAnalytics.SendToErrorTracker(new Exception(ResourceStringLoader.GetString(2050200988) + e.Message, e));
                }
            }

            // Fills the chart from FetchStatsSql with the same filters. An empty chart type is
            // first given a default from resources. The second series is styled red and 2 wide,
            // which needs at least two series; a failure here is logged, and is reported to the
            // tracker unless processing was cancelled. The finally block closes the connection
            // before using disposes it.
            using (SQLiteConnection cnn = db.GetConnection())
            {
                try
                {
                    stage = ResourceStringLoader.GetString(2050200113);
                    cnn.Open();

                    DataSet dsStats = new DataSet();

                    if (ChartTypeCombo.Text == string.Empty)
                        ChartTypeCombo.Text = ResourceStringLoader.GetString(2050201083);

                    SQLiteDataAdapter daStats = new SQLiteDataAdapter(LocalDB.FetchStatsSql(LastStatus, IsBusy, LastRefreshTime, FilterType, ChartTypeCombo.Text), cnn);
                    stage = ResourceStringLoader.GetString(2050200109);
                    daStats.Fill(dsStats);

                    stage = ResourceStringLoader.GetString(2050200064);
                    StatisticsChart.DataSource = null;
                    stage = ResourceStringLoader.GetString(2050200148);
                    StatisticsChart.DataSource = dsStats.Tables[0].DefaultView;
                    stage = ResourceStringLoader.GetString(2050200182);

                    StatisticsChart.Visible = true;

                    StatisticsChart.DataBind();

                    stage = ResourceStringLoader.GetString(2050201060);

                    StatisticsChart.Series[1].Color = Color.Red;
                    StatisticsChart.Series[1].BorderWidth = 2;
                    StatisticsChart.Legends[0].TextWrapThreshold = 50;
                    StatisticsChart.Legends[0].Docking = Docking.Bottom;

                    stage = ResourceStringLoader.GetString(2050200164);
                }
                catch (Exception e)
                {
                    log.Warn(ResourceStringLoader.GetString(2050201045) + stage, e);

                    if (!MailProcessor.IsCancelled())
                        ErrorAnalytics.SendToErrorTracker(new Exception(ResourceStringLoader.GetString(2050200875) + e.Message, e));
                }
                finally
                {
                    cnn.Close();
                }
            }
        }

        void OnPageSelectionChanged(object sender, EventArgs e)
        {
            // Ignores the -1 step used to force reselection. Passing false keeps RefreshPageCount
            // from reselecting and so re-entering this handler.
            if (ScheduleNameCombo.SelectedIndex >= 0)
                RefreshPageCount(false);
        }

        /// <summary>
        /// Puts the filter controls back to their defaults and then copies them into the filter
        /// fields through ReadFilterInputs.
        /// </summary>
        void ResetFilterInputs()
        {
            ScheduleDatePicker.Value = ExpiredSentinelDate;
            FromCombo.SelectedItem = ResourceStringLoader.GetString(2050200862);
            MessageTextBox.Text = string.Empty;
            ConfirmExitCheck.Checked = false;

            ReadFilterInputs();
        }

        /// <summary>
        /// A filter counts as active when status text is set. Otherwise it is active when the date
        /// picker holds a date other than ExpiredSentinelDate and MinValue. Otherwise IsBusy
        /// decides.
        /// </summary>
        private bool HasActiveFilter()
        {
            if (LastStatus == null)
            {
                if ((ScheduleDatePicker.Value != ExpiredSentinelDate) && (ScheduleDatePicker.Value != DateTime.MinValue))
                    return true;
                return IsBusy;
            }
            return true;
        }

        /// <summary>
        /// With the panel visible, SendButton sits at AddScheduleButton in front. With it hidden
        /// and no active filter, the picker jumps to now and SendButton moves to CancelSendButton
        /// in front. With it hidden and a filter active, SendButton goes to AddScheduleButton
        /// behind other controls.
        /// </summary>
        void ToggleFilterPopup()
        {
            if (SchedulePanel.Visible)
            {
                SendButton.Location = AddScheduleButton.Location;
                SendButton.BringToFront();
            }
            else
            {
                if (!HasActiveFilter())
                {
                    ScheduleDatePicker.Value = DateTime.Now;
                    SendButton.Location = CancelSendButton.Location;
                    SendButton.BringToFront();
                }
                else
                {
                    SendButton.Location = AddScheduleButton.Location;
                    SendButton.SendToBack();
                }
            }
        }

        void ReadFilterInputs()
        {
            // Blank or whitespace-only text becomes null, which means no status filter.
            LastStatus = string.IsNullOrWhiteSpace(MessageTextBox.Text) ? null : MessageTextBox.Text;
            IsBusy = ConfirmExitCheck.Checked;

            // The stored limit is the picked date plus one day, so rows from the picked day itself
            // fall before it. A picker at MaxValue leaves the previous LastRefreshTime in place.
            if (ScheduleDatePicker.Value != DateTime.MaxValue)
                LastRefreshTime = ScheduleDatePicker.Value + TimeSpan.FromDays(1);

            // Nothing selected, or the item shown as the default, gives -1. Any other item must
            // parse as an integer, or int.Parse throws.
            if (FromCombo.SelectedItem != null && FromCombo.SelectedItem.ToString() != ResourceStringLoader.GetString(2050200862))
                FilterType = int.Parse(FromCombo.SelectedItem.ToString());
            else
                FilterType = -1;
        }

        void OnHistoryToggled(object sender, EventArgs e)
        {
            // Checking the option adds the Output and Chart tabs when missing, and unchecking
            // removes them.
            if (SilentCheck.Checked)
            {
                if (!SettingsTabs.TabPages.Contains(OutputTab))
                    SettingsTabs.TabPages.Add(OutputTab);
                if (!SettingsTabs.TabPages.Contains(ChartTab))
                    SettingsTabs.TabPages.Add(ChartTab);

                // The stored flag is written only at the end, so this comparison still sees the
                // old value. The history is reloaded only when the setting really changes.
                if (SilentCheck.Checked != settingsManager.m_enableDownloadHistory)
                    RefreshPageCount(true);
            }
            else
            {
                if (SettingsTabs.TabPages.Contains(ChartTab))
                    SettingsTabs.TabPages.Remove(ChartTab);
                if (SettingsTabs.TabPages.Contains(OutputTab))
                    SettingsTabs.TabPages.Remove(OutputTab);
            }

            settingsManager.m_enableDownloadHistory = SilentCheck.Checked;
        }

        void OnServiceTabRefresh(object sender, EventArgs e)
        {
            UpdateServiceOption();
        }

        /// <summary>
        /// Shows the service entry in PriorityCombo only while the service runs. The Contains
        /// checks keep it from being added twice or removed when absent.
        /// </summary>
        void UpdateServiceOption()
        {
            if (!(ServiceHelper.IsServiceRunning()))
            {
                if (PriorityCombo.Items.Contains(ResourceStringLoader.GetString(2050200778)))
                    PriorityCombo.Items.Remove(ResourceStringLoader.GetString(2050200778));
            }
            else
            {
                if (!(PriorityCombo.Items.Contains(ResourceStringLoader.GetString(2050200778))))
                {
                    PriorityCombo.Items.Add(ResourceStringLoader.GetString(2050200778));
                }
            }
        }

        void ShowChartTooltip(object sender, MouseEventArgs e)
        {
            Point location = e.Location;
            // The same mouse position as last time returns at once, so the tooltip is not rebuilt
            // while the pointer rests.
            if (SavedLocation.HasValue && location == SavedLocation.Value)
                return;

            ChartToolTip.RemoveAll();
            SavedLocation = location;

            foreach (HitTestResult result in StatisticsChart.HitTest(location.X, location.Y, false, ChartElementType.DataPoint))
            {
                if (result.ChartElementType == ChartElementType.DataPoint)
                {
                    DataPoint point = result.Object as DataPoint;
                    if (point != null)
                    {
                        string secondValue = string.Empty;
                        // For each hit point it appends the first Y value of the second-series
                        // point with the same axis label, then shows the text 60 pixels above the
                        // cursor.
                        foreach (DataPoint other in StatisticsChart.Series[1].Points)
                        {
                            if (other.AxisLabel == point.AxisLabel)
                            {
                                secondValue = ResourceStringLoader.GetString(2050200636) + other.YValues[0];
                                break;
                            }
                        }

                        ChartToolTip.Show(ResourceStringLoader.GetString(2050200598) + point.AxisLabel + ResourceStringLoader.GetString(2050200576) + point.YValues[0] + secondValue,
                            StatisticsChart, location.X, location.Y - 60);
                    }
                }
            }
        }

        void OnResetClicked(object sender, EventArgs e)
        {
            try
            {
                // Errors from the download cycle are swallowed so the form is still cleared and
                // focused.
                RunDownloadCycle();
            }
            catch (Exception)
            {
            }

            ClearFormState();
            UpdateAccountControls();
            AccountComboBox.Focus();
        }

        /// <summary>
        /// Clears the account text, name and selection and the credentials, collapses the folder
        /// panel, and adds the root node back.
        /// </summary>
        void ClearFormState()
        {
            AccountComboBox.Text = string.Empty;
            ActiveAccountName = string.Empty;
            AccountComboBox.SelectedItem = null;
            ClearCredentials();
            FolderSplitter.Panel1Collapsed = true;
            AddRootNode();
        }

        void ToggleDisplayFlag(object sender, EventArgs e)
        {
            IsClosing = !IsClosing;
        }

        /// <summary>
        /// Skipped while busy. A checked box stores its picker's date and an unchecked one stores
        /// MinValue, meaning no date. The boxes are then set back from the stored values so they
        /// always match.
        /// </summary>
        void SaveRuleGroupDates()
        {
            if (RunLock.IsSet())
                return;

            GetActiveSettings().RuleGroupStartDate = ChartGridCheck.Checked ? ChartToPicker.Value : DateTime.MinValue;
            GetActiveSettings().RuleGroupEndDate = ChartLegendCheck.Checked ? ChartFromPicker.Value : DateTime.MinValue;
            ChartGridCheck.Checked = GetActiveSettings().RuleGroupStartDate != DateTime.MinValue;
            ChartLegendCheck.Checked = GetActiveSettings().RuleGroupEndDate != DateTime.MinValue;
            RunDownloadCycle();
        }

        /// <summary>
        /// Follows the same busy check and stores whether nested email attachments are saved.
        /// </summary>
        void SaveNestedAttachmentOption()
        {
            if (RunLock.IsSet())
                return;

            GetActiveSettings().SaveNestedEmailAttachments = AutoCheckCheck.Checked;
            RunDownloadCycle();
        }

        void OnDatesChanged(object sender, EventArgs e)
        {
            SaveRuleGroupDates();
        }

        void OnRuleGroupAction(object sender, EventArgs e)
        {
            AddNewRuleGroup(sender, e);
        }

        void OnRuleGroupSelected(object sender, EventArgs e)
        {
            EditRuleOption(sender, e);
        }

        void OnStubToolStripClick(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        void ShowHelpTip(object sender, EventArgs e)
        {
            HintToolTip.Show(ResourceStringLoader.GetString(2050202056), ThemeGroup, 30000);
        }

        /// <summary>
        /// Skipped while busy. It runs a cycle, reloads the settings into the controls, and enables
        /// ViewTimestampCheck only when ViewListRadio is not checked.
        /// </summary>
        void RefreshRuleGroupView()
        {
            if (RunLock.IsSet())
                return;

            RunDownloadCycle();
            LoadSettings(GetActiveSettings());
            ViewTimestampCheck.Enabled = !ViewListRadio.Checked;
        }

        void OnRuleGroupChanged(object sender, EventArgs e)
        {
            RefreshRuleGroupView();
        }

        void OnRuleFilterChanged(object sender, EventArgs e)
        {
            RefreshRuleGroupView();
        }

        void OnRuleOptionChanged(object sender, EventArgs e)
        {
            RefreshRuleGroupView();
        }

        void ResetRuleGroupSelection(object sender, EventArgs e)
        {
            DeleteRuleOption();
        }

        /// <summary>
        /// Opens MainForm in Edit mode for the selected group as a modal dialog owned by this form.
        /// After it closes, the search fields are cleared, settings are saved, a cycle runs, and
        /// the dialog's grid becomes the active one.
        /// </summary>
        void EditSelectedRuleGroup(object sender, EventArgs e)
        {
            ListViewItem selectedItem = GetTutorialGroupItem();
            if (selectedItem == null)
                return;

            MainForm rg = new MainForm(LastRunStats, License, settingsManager, GetSearcher(), GetActiveSettings(), EditMode.Edit,
                                        GetItemStatus(selectedItem), FolderPathBox.Text, RuleGroup.DependencyType.NONE, null);
            SetRuleControlPositions(rg);
            rg.ShowDialog(this);
            ClearSearchFields(sender, e);
            PersistSearchSettings(GetActiveSettings());
            RunDownloadCycle();

            SetActiveRuleGrid(rg);
        }

        void ShowSplitMenu(object sender, EventArgs e)
        {
            // Drops the menu just below the split button, aligned to its left edge.
            UpdateSplitButton.SplitMenuStrip.Show(UpdateSplitButton, 0, UpdateSplitButton.Height);
        }

        /// <summary>
        /// Sets DisableRuleGroup on the group of each selected row and skips names with no match.
        /// It saves and runs a cycle once after the loop.
        /// </summary>
        void SetRuleGroupsDisabled(bool disable)
        {
            if (LogListView.SelectedItems == null)
                return;

            foreach (ListViewItem lvi in LogListView.SelectedItems)
            {
                string str = GetItemStatus(lvi);
                RuleGroup rulegroup = MainForm.FindRuleGroup(GetActiveSettings().RuleGroups, str);
                if (rulegroup != null)
                    rulegroup.DisableRuleGroup = disable;
            }

            RunDownloadCycle();
            PersistSearchSettings(GetActiveSettings());
        }

        void OpenRuleGroupOutputFolder(object sender, EventArgs e)
        {
            ListViewItem selectedProvider = GetTutorialGroupItem();
            if (selectedProvider == null)
                return;

            // A row with no matching group fails inside the try below and is reported like a
            // failed process start.
            RuleGroup ruleGroup = GetActiveSettings().RuleGroups.Find(r => r.GroupName == GetItemStatus(selectedProvider));

            try
            {
                Process.Start(ResourceStringLoader.GetString(2050167162), ruleGroup.OutputFolder);
            }
            catch (Exception exc)
            {
                log.Error(ResourceStringLoader.GetString(2050202580), exc);
                MessageBox.Show(ResourceStringLoader.GetString(2050202428) + exc.Message);
            }
        }

        /// <summary>
        /// With no selection it shows an error and stops. With exactly one row selected, multiple
        /// false, and a dependency count of exactly 1, the action is applied directly with that
        /// dependency string and saved. Otherwise a picker dialog asks for a group, and OK applies
        /// it to every eligible selected row.
        /// </summary>
        private void ApplyDependencyAction(string state, RuleGroup.DependencyType dep, Func<RuleGroup, string, object> action, bool multiple)
        {
            if (LogListView.SelectedItems.Count == 0)
            {
                MessageBox.Show(ResourceStringLoader.GetString(2050202492), ResourceStringLoader.GetString(2050202279), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            List<RuleGroup> ruleGroups = GetActiveSettings().RuleGroups;

            if (LogListView.SelectedItems.Count == 1 && !multiple)
            {
                string groupName = GetItemStatus(LogListView.SelectedItems[0]);
                RuleGroup ruleGroup = ruleGroups.Find(r => r.GroupName == groupName);
                int count = 0;
                // count is filled through ref by GetDependentRuleString, and only its value
                // decides whether the picker can be skipped.
                string dependencies = ruleGroup.GetDependentRuleString(ref count);
                if (count == 1)
                {
                    action(ruleGroup, dependencies);

                    PersistSearchSettings(GetActiveSettings());
                    RunDownloadCycle();
                    return;
                }
            }

            RuleGroupPicker newGroupForm = new RuleGroupPicker(state, ruleGroups, dep);
            if (newGroupForm.ShowDialog() == DialogResult.OK)
            {
                string change = newGroupForm.GetSelectedGroup();

                ApplyToSelectedDependents(change, action);
            }
        }

        /// <summary>
        /// Applies the action only to selected rows whose group exists and has dependency NONE,
        /// then saves and runs a cycle once.
        /// </summary>
        private void ApplyToSelectedDependents(string change, Func<RuleGroup, string, object> action)
        {
            List<RuleGroup> ruleGroups = GetActiveSettings().RuleGroups;

            foreach (ListViewItem item in LogListView.SelectedItems)
            {
                string str = GetItemStatus(item);
                RuleGroup ruleGroup = ruleGroups.Find(r => r.GroupName == str);
                if (ruleGroup != null && ruleGroup.RuleGroupDependency == RuleGroup.DependencyType.NONE)
                {
                    action(ruleGroup, change);
                }
            }

            PersistSearchSettings(GetActiveSettings());
            RunDownloadCycle();
        }

        private void ApplyDependencyRule(string state, RuleGroup.DependencyType dep, bool add, bool multiple)
        {
            // The action is the Apply method of a DependencyFilterState built from add and from
            // whether dep is DEPENDENT.
            Func<RuleGroup, string, object> newaction = new Func<RuleGroup, string, object>(
                new DependencyFilterState { Add = add, IsDependent = dep == RuleGroup.DependencyType.DEPENDENT }.Apply);

            ApplyDependencyAction(state, dep, newaction, multiple);
        }

        private void RemoveEmailRuleActions(string state)
        {
            foreach (RuleGroup ruleGroup in GetActiveSettings().RuleGroups)
            {
                // For each group, only the first DownloadFromDetectedLink with this extension is
                // removed, because Find and Remove handle one item.
                Predicate<DownloadAction> da = (downloadAction) => (downloadAction is DownloadFromDetectedLink && ((DownloadFromDetectedLink)downloadAction).DetectedLinkExtension == state);
                List<DownloadAction> dar = ruleGroup.DownloadActionsList;
                var removedaction = dar.Find(da);
                if (removedaction != null)
                    dar.Remove(removedaction);

                // The call with false serves as an existence check before the same lookup is made
                // with true.
                if (ruleGroup.FindEmailRule(ruleGroup.RegexRulesList, RuleFilterType.LINK_EXT, state, false) != null)
                    ruleGroup.FindEmailRule(ruleGroup.RegexRulesList, RuleFilterType.LINK_EXT, state, true);
            }
        }

        /// <summary>
        /// Only opens the address read from resources through OpenURL.
        /// </summary>
        public static void ResetAppState()
        {
            OpenURL(ResourceStringLoader.GetString(2050203063));
        }

        void OnServiceCheckChanged(object sender, EventArgs e)
        {
            RestartButton.Enabled = LiveUpdateCheck.Checked;
        }

        void RaiseSettingsEvent()
        {
            UpdateStatus(new BaseEvent(ProcessMailEventType.CheckingMail, ResourceStringLoader.GetString(2050202756)));
        }

        void OnStubEventB(object sender, EventArgs e)
        {

        }

        void OnStubEventC(object sender, EventArgs e)
        {

        }

        void OnRecalcRequested(object sender, EventArgs e)
        {
            RecalculateRules();
        }

        /// <summary>
        /// The warning is shown only while the service runs, but the download cycle runs either
        /// way.
        /// </summary>
        void WarnIfServiceRunning(object sender, EventArgs e)
        {
            if (ServiceHelper.IsServiceRunning())
            {
                MessageBox.Show(ResourceStringLoader.GetString(2050220525));
            }

            RunDownloadCycle();
        }

        protected override void WndProc(ref Message m)
        {
            // A second start of the program asks this instance to show its window.
            if (m.Msg != 0 && m.Msg == WindowMessageNative.RegisteredMessageId)
            {
                Show();
                WindowState = FormWindowState.Normal;
                Activate();
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            // Components is disposed only on an explicit dispose, not from a finalizer, and then
            // the base form releases its own resources.
            if (disposing && Components != null)
            {
                Components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
