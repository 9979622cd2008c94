/*
 * Loads saved global settings into the options window, orders rule groups, and keeps two views
 * current while mail is processed: a results list and a folder tree. Processing events arrive
 * through Message, which moves itself onto the list view's UI thread and then hands each event
 * type to the row helpers, tray balloons and counters. Row helpers share MessageCount, which
 * numbers every row, and FolderNameMap, which maps a path to its row key so later events can
 * rewrite that row's status. The folder tree keeps FolderNodeMap and NodeFolderMap as two-way
 * lookups, rebuilt together by RefreshFolders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Folders;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.ProcessMessages;
using System.Windows.Forms.DataVisualization.Charting;
using System.Diagnostics;
using MailAttachmentDownloader.Analytics;
using Ionic.Zip;
using MailAttachmentDownloaderApi;

namespace AutoAttachmentDownloader
{
    public sealed partial class Options : Form, IMADApplication
    {
        /// <summary>
        /// Copies the stored global settings onto the form's controls and into the given search
        /// settings; the order matters because the run count and rule-group flag are set on
        /// settings before ApplyGlobalSettings and the schedule interval are applied.
        /// </summary>
        private void LoadSettings(AdvancedSearchSettings settings)
        {

            // A null result means nothing was stored, and the method returns with every control
            // left as it was and SearchSettings unchanged.
            GlobalSearchSettings globalSettings = this.settingsManager.LoadGlobalSettings();
            if (globalSettings == null)
            {
                return;
            }
            // Stored before anything else because the later schedule and run-count steps read
            // SearchSettings rather than the local variable.
            this.SearchSettings = globalSettings;

            // A blank or whitespace-only key is skipped, so an existing Bugsnag key and the text
            // box are left untouched.
            if (!string.IsNullOrWhiteSpace(globalSettings.bugsnagKey))
            {
                Bugsnag.SetBugsnagKey(globalSettings.bugsnagKey);
                this.bugsnagKeyBox.Text = globalSettings.bugsnagKey;
                log.Info("Bugsnag Key is set");

            }

            // The override values are only applied when an override is actually stored; otherwise
            // the list view mode is chosen and the mode radios keep their current state.
            if ((this.ConfigActivationType() || globalSettings.AreRuleGroupsEnabled()) && globalSettings.OverrideCheckInNewMessages.HasValue)
            {
                // The override is inverted: an override value of true selects "new messages" mode,
                // and false selects "all" mode and sets SearchAllSetting to true.
                this.ModeAllRadio.Checked = settings.SearchAllSetting = !globalSettings.OverrideCheckInNewMessages.Value;
                this.ModeNewRadio.Checked = !this.ModeAllRadio.Checked;
                // One chained assignment gives the timestamp check, the log-to-file check and
                // SearchInlinedAttachments the same OverrideInlineContent value.
                this.ViewTimestampCheck.Checked = this.LogToFileCheck.Checked = settings.SearchInlinedAttachments = globalSettings.OverrideInlineContent;
                this.ViewCompactRadio.Checked = globalSettings.OverrideCheckInNewMessages.Value;
                this.ViewTreeRadio.Checked = !globalSettings.OverrideCheckInNewMessages.Value;
            }
            else
            {
                this.ViewListRadio.Checked = true;
            }
            
            this.sysTrayCheck.Checked = globalSettings.m_sysTrayApp;
            this.balloonTipsCheck.Checked = globalSettings.m_baloonTips;

            // Credentials load after the global settings are in SearchSettings and before the
            // schedule is read.
            this.LoadCredentials();

            log.Info($"Load Access ForceCheck={this.IsShuttingDown.ToString()}, DurationFromSchedule:{this.SearchSettings.m_serviceDurationSchedule} StarupSchedule:{this.IsFirstRun}");
            // The stored schedule is in milliseconds and is only shown and started when it is
            // positive and this is not the first run.
            if (SearchSettings.m_serviceDurationSchedule > 0 && !this.IsFirstRun)
            {
                // Integer division gives whole hours: 5,400,000 ms / 3,600,000 = 1.
                this.TrialDaysUpDown.Value = SearchSettings.m_serviceDurationSchedule / 3600000;
                // The remainder after whole hours, in minutes: 5,400,000 % 3,600,000 = 1,800,000,
                // and 1,800,000 / 60,000 = 30.
                this.GraceDaysUpDown.Value = (SearchSettings.m_serviceDurationSchedule % (3600 * 1000)) / (60 * 1000);
                log.Info($"Test ForceCheck={this.IsShuttingDown.ToString()}, Timer.Enaable:{this.scheduleTimer.Enabled.ToString()} and Timer.Interval:${this.scheduleTimer.Interval}");

                // The timer is only started and the service message only sent when IsShuttingDown
                // is set.
                if (IsShuttingDown)
                {
                    if (SearchSettings.m_serviceDurationSchedule == 0)
                    {
                        log.Warn("Service Duration Hours was set to 0 and forceCheck is set so setting to 30 minutes.");
                        SearchSettings.m_serviceDurationSchedule = 30 * 60 * 1000;
                    }
                    this.StartScheduleTimer(SearchSettings.m_serviceDurationSchedule);
                    log.Info($"Test ForceCheck={this.IsShuttingDown.ToString()}, Timer.Enaable:{this.scheduleTimer.Enabled.ToString()} and Timer.Interval:${this.scheduleTimer.Interval}");

                    // Dividing by 1000 reports the duration in whole seconds, so 5,400,000 ms is
                    // logged as 5400.
                    string stringValue = $"Scheduled Service Duration is set to {SearchSettings.m_serviceDurationSchedule/1000} seconds";
                    log.Info(stringValue);
                    AppHelper.sendApplicationMessage(ProcessMailEventType.CONSOLE_SERVICE_MESSAGE, stringValue);
                    AppHelper.sendApplicationMessage(ProcessMailEventType.CONSOLE_SERVICE_MESSAGE, "Downloading attachements called from Service thread");
                }
            }


            this.StartMinimizedCheck.Checked = SearchSettings.skipValidation;
            // Rule groups on the passed settings are cleared before the enabled flag is copied, so
            // ApplyGlobalSettings starts from an empty set.
            settings.ClearRuleGroups();
            settings.RuleGroupsEnabled = globalSettings.RuleGroupsEnabled;
            this.runCount = globalSettings.globalRunCount;
            // A stored "RunCount" value only replaces the global count when the global count is
            // below 60 and the stored value is larger; for example, global 12 and stored 45 give
            // 45.
            if (runCount < 60)
            {
                var storedRunCount = ReadStoredValue("RunCount");
                if (storedRunCount != null)
                {
                    // Convert.ToInt32 throws on a value that is not numeric text, and nothing here
                    // catches it.
                    int amt = Convert.ToInt32(storedRunCount);
                    if (amt > this.runCount)
                    {
                        // Writing back into globalRunCount means the threshold check below sees
                        // the larger count.
                        this.runCount = globalSettings.globalRunCount = amt;
                    }
                }
            }
            // Strictly above 60, so a count of exactly 60 leaves RunCountSetting alone; a smaller
            // setting such as 10 is raised to 30.
            if (globalSettings.globalRunCount > 60 && settings.RunCountSetting < 30)
            {
                settings.RunCountSetting = 30;
            }
            if (globalSettings != null)
            {
                log.Debug("Loading global settings");
                // The form, the search settings and the global settings are handed to
                // dynamicCode.GPa here.
                this.ApplyGlobalSettings(settings, globalSettings);
                this.SilentCheck.Checked = this.settingsManager.m_enableDownloadHistory;
                // m_scheduleDownload is passed in milliseconds; ApplyScheduleInterval turns it
                // into a radio choice.
                this.ApplyScheduleInterval(globalSettings.m_scheduleDownload);
                log.Debug("Done loading global settings");
            }
            log.Debug("Done loading advanced options");
        }

        /// <summary>
        /// The form, the search settings and the global settings are passed to dynamicCode.GPa.
        /// </summary>
        private void ApplyGlobalSettings(AdvancedSearchSettings settings, GlobalSearchSettings globalSettings)
        {
            dynamicCode.GPa(this, settings, globalSettings);
        }

        /// <summary>
        /// Index 2 is the status column: rows are built as key, then name, then status.
        /// </summary>
        private string GetItemStatus(ListViewItem s)
        {
            return s.SubItems[2].Text;
        }

        /// <summary>
        /// Builds a new list from s, leaving s unchanged. Groups whose action is PERMANENTLY_DELETE
        /// come first. Then, in input order, each DEPENDENCY_FOR group is followed by its DEPENDENT
        /// groups and by the delete group it depends on. Any other group is added once unless its
        /// dependent-rule count is exactly 1.
        /// </summary>
        private List<RuleGroup> OrderRuleGroups(List<RuleGroup> s)
        {
            List<RuleGroup> r = new List<RuleGroup>();
#pragma warning disable CC0004 // Catch block cannot be empty
            // An exception from GetActionEvent counts as "not a delete", so that group is not
            // pulled to the front and is handled by the loop like any other.
            r.AddRange(s.FindAll(i =>
            {
                try
                {
                    return i.GetActionEvent() == AdvancedSearchSettings.PERMANENTLY_DELETE;
                }
                catch (Exception)
                {
                    return false;
                }
            }));
            foreach (RuleGroup rg in s)
            {
                // GetDependentRuleString fills count through the ref argument; only that count is
                // used here, and the returned string is ignored.
                int count = 0;
                rg.GetDependentRuleString(ref count);
                // A group that is not DEPENDENCY_FOR and reports a count of exactly 1 is left out
                // of the result unless the first pass or a DEPENDENCY_FOR group already added it.
                if (rg.RuleGroupDependency != RuleGroup.DependencyType.DEPENDENCY_FOR && count == 1)
                {
                    continue;
                }
                if (rg.RuleGroupDependency == RuleGroup.DependencyType.DEPENDENCY_FOR)
                {
                    r.Add(rg);
                    // These appends do not check Contains, unlike the else branch, so a delete
                    // group taken in the first pass can appear again here.
                    r.AddRange(s.FindAll(j => j.RuleGroupDependency == RuleGroup.DependencyType.DEPENDENT && j.Dependency == rg.ID));
                    r.AddRange(s.FindAll(j => j.GetActionEvent() == AdvancedSearchSettings.PERMANENTLY_DELETE && j.ID == rg.Dependency));
                }
                else
                {
                    // The Contains check stops a delete group from the first pass, or a dependent
                    // already added after its parent, from being added a second time.
                    if (!r.Contains(rg))
                    {
                        r.Add(rg);
                    }
                }
            }
#pragma warning restore CC0004 // Catch block cannot be empty
            return r;
        }

        /// <summary>
        /// Passes the form and the settings to dynamicCode.LPa.
        /// </summary>
        private void PersistSearchSettings(AdvancedSearchSettings s)
        {
            dynamicCode.LPa(this, s);
        }

        /// <summary>
        /// Maps a millisecond interval onto the schedule radios. A value of zero or less selects
        /// Custom. The exact values 900000, 3600000 and 86400000 select Hourly, Monthly and Weekly.
        /// Any other positive value selects Daily and is split into the two up-down controls.
        /// </summary>
        private void ApplyScheduleInterval(int seconds)
        {
            log.Info($"SetTimerInterval ${seconds} and Timer.Enaable:{this.IsShuttingDown.ToString()}");
            CustomRadio.Checked = seconds <= 0;
            HourlyRadio.Checked = seconds == 900000;
            MonthlyRadio.Checked = seconds == 3600000;
            WeeklyRadio.Checked = seconds == 86400000;
            // Daily is only chosen when no other radio matched and the value is positive, so the
            // up-down controls keep their old values for the four fixed cases.
            if (!CustomRadio.Checked && !HourlyRadio.Checked && !MonthlyRadio.Checked && !WeeklyRadio.Checked && seconds > 0)
            {
                DailyRadio.Checked = true;
                // Whole hours by integer division: 5,400,000 / 3,600,000 = 1.
                FrequencyUpDown.Value = seconds / 3600000;
                // FrequencyUpDown.Value is decimal, so the subtraction is done in decimal and cast
                // back: (5,400,000 - 1 * 3,600,000) / 60,000 = 30 minutes.
                TimeUpDown.Value = (int)((seconds - FrequencyUpDown.Value * 3600000) / 60000);
            }
        }


        /// <summary>
        /// Finds the tree node for the event's folder path and shows the status in its label and
        /// colour. Events for paths not in FolderNodeMap, or nodes without a Folder, change
        /// nothing.
        /// </summary>
        private void UpdateFolderNode(MailAttachmentDownloaderApi.IProcessMailEvent s)
        {
            TreeNode node = null;
            if (s.FilenameOrFolder == null)
            {
                return;
            }

            // FolderNodeMap only holds paths added by AddFolderNodes, so a file path that is not a
            // folder's full path is ignored.
            if (this.FolderNodeMap.ContainsKey(s.FilenameOrFolder))
            {
                node = this.FolderNodeMap[s.FilenameOrFolder];
                if (NodeFolderMap.ContainsKey(node))
                {
                    Folder folder = NodeFolderMap[node];
                    // The label becomes the folder name with the status in brackets, for example
                    // "Inbox(3 saved)".
                    node.Text = folder.Name() + "(" + s.StatusString + ")";
                    // Colours are set on every update, so the default case resets a node that was
                    // shown as an error earlier back to the list view's colours.
                    switch (s.EventType)
                    {
                        case MailAttachmentDownloaderApi.ProcessMailEventType.MESSAGE_DELETION_ERROR:
                            node.BackColor = Color.Red;
                            node.ForeColor = Color.White;
                            break;
                        case MailAttachmentDownloaderApi.ProcessMailEventType.SKIPPING_FILE_WARNING:
                            node.BackColor = Color.DarkGreen;
                            node.ForeColor = Color.White;
                            break;
                        case MailAttachmentDownloaderApi.ProcessMailEventType.ERROR:
                            node.BackColor = Color.Black;
                            node.ForeColor = Color.White;
                            break;
                        default:
                            node.BackColor = this.ResultsListView.BackColor;
                            node.ForeColor = this.ResultsListView.ForeColor;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a row for an event that has no row yet and records its key in FolderNameMap. The
        /// key is the row counter padded to 10 digits, then "|", then the directory and a trailing
        /// backslash. For example, count 7 and "C:\a\b.pdf" give "0000000007|C:\a\".
        /// </summary>
        private void AddResultRow(MailAttachmentDownloaderApi.IProcessMailEvent s)
        {
            string key = Convert.ToString(this.MessageCount);
            key = key.PadLeft(10, '0');
            // Path.GetDirectoryName throws PathTooLongException on overlong paths; the fallback
            // uses the whole string as the directory part.
            try
            {
                key = key + "|" + Path.GetDirectoryName(s.FilenameOrFolder) + "\\";
            }
            catch (PathTooLongException)
            {
                key = key + "|" + s.FilenameOrFolder + "\\";
            }
            ListViewItem li = new ListViewItem(key);
            li.SubItems.Add(s.FilenameOrFolder.ToLowerInvariant().StartsWith("email folders://") ? s.FilenameOrFolder : System.IO.Path.GetFileName(s.FilenameOrFolder));
            li.SubItems.Add(s.StatusString);
            this.ResultsListView.Items.Add(li);
            // Removing first lets a repeated path point at its newest row, because Dictionary.Add
            // throws on a duplicate key.
            if (this.FolderNameMap.ContainsKey(s.FilenameOrFolder))
            {
                this.FolderNameMap.Remove(s.FilenameOrFolder);
            }
            this.FolderNameMap.Add(s.FilenameOrFolder, key);
            // Incremented after the row is added, so each row's padded counter is unique and rows
            // sort in arrival order.
            this.MessageCount++;
        }

        /// <summary>
        /// Console rows through this overload are registered in FolderNameMap.
        /// </summary>
        private void AddMessageRow(string s, string t)
        {
            AddMessageRow(s, t, true);
        }

        /// <summary>
        /// Adds a row keyed by the padded counter and s. When addEntry is false the row is not
        /// placed in FolderNameMap, so UpdateResultRow can never rewrite it and instead adds a new
        /// row for the same name.
        /// </summary>
        private void AddMessageRow(string s, string t, bool addEntry)
        {
            string key = Convert.ToString(this.MessageCount);
            key = key.PadLeft(10, '0');
            key = key + "|" + s + "\\";
            ListViewItem li = new ListViewItem(key);
            li.SubItems.Add(s);
            li.SubItems.Add(t);
            this.ResultsListView.Items.Add(li);
            if (addEntry == true)
            {
                if (this.FolderNameMap.ContainsKey(s))
                {
                    this.FolderNameMap.Remove(s);
                }
                this.FolderNameMap.Add(s, key);
            }
            this.MessageCount++;
        }

        /// <summary>
        /// Rewrites the status of the row already recorded for the event's path, or adds a new row
        /// when none is recorded. When update is true the new status is prefixed with "UPDATE: ".
        /// </summary>
        private void UpdateResultRow(bool update, MailAttachmentDownloaderApi.IProcessMailEvent s)
        {
            // An event with no path cannot be keyed; with update set, its status goes to a console
            // row, and otherwise it is dropped.
            if (s.FilenameOrFolder == null)
            {
                if (update)
                {
                    this.AddMessageRow(MailAttachmentDownloaderApi.MADException.ERROR_CONSOLE, s.StatusString);
                }
                return;
            }
            // Any exception from the lookup leaves key null, which sends the event down the
            // add-row branch.
            String key = null;
            try
            {
                String aKey = s.FilenameOrFolder;
                if (FolderNameMap.ContainsKey(aKey))
                {
                    key = FolderNameMap[aKey];
                }
            }
            catch (Exception)
            {
            }
            if (key != null && key.Length > 0)
            {
                // FindItemWithText returns the first item whose text begins with the key. Because
                // the key starts with a unique counter, this finds the row created for it.
                ListViewItem item = ResultsListView.FindItemWithText(key);
                if (item != null)
                {
                    // When the mapped row has been removed from the list, item is null and the
                    // event is dropped without adding a row.
                    if (update)
                    {
                        item.SubItems[2].Text = "UPDATE: " + s.StatusString;
                    }
                    else
                    {
                        item.SubItems[2].Text = s.StatusString;
                    }
                }
            }
            else
            {
                AddResultRow(s);
            }
        }

        /// <summary>
        /// Shows the new-file and duplicate-file totals from the shared download stats. A zero new
        /// count shows "No new files", and the duplicate label is hidden while the duplicate count
        /// is zero or less.
        /// </summary>
        private void UpdateCounters()
        {
#pragma warning disable CC0004 // Catch block cannot be empty
            // it receives the new-file count and df the duplicate count, both from
            // ProcessMail.s_downloadStats.
            ProcessMail.s_downloadStats.GetDownloadStats(out int it, out int df);
            if (it == 0)
            {
                this.HintLabel.Text = "No new files";
            }
            else
            {
                this.HintLabel.Text = "New Files: " + it;
            }
            if (df <= 0)
            {
                if (NoteLabel.Visible)
                {
                    this.NoteLabel.Visible = false;
                }
            }
            else
            {
                if (!this.NoteLabel.Visible)
                {
                    this.NoteLabel.Visible = true;
                }
                this.NoteLabel.Text = $"Duplicate Files: {df}";
            }
#pragma warning restore CC0004 // Catch block cannot be empty
        }

        /// <summary>
        /// Rebuilds the folder tree and the folder combo from root and keeps the combo's previous
        /// selection where it can. ResetFolderTree must run first, because AddFolderNodes only adds
        /// to the maps and never replaces entries.
        /// </summary>
        private void RefreshFolders(Folder root)
        {
            // The selection is saved before ResetFolderTree clears the combo's items.
            string selected = (string)this.ExportFormatComboBox.SelectedItem;
            this.ResetFolderTree();
            this.AddFolderNodes(null, root);
            // The permanent-delete entry is added after the folder paths, so it appears once at
            // the end of the list.
            if (!this.ExportFormatComboBox.Items.Contains(AdvancedSearchSettings.PERMANENTLY_DELETE_FOLDER))
            {
                this.ExportFormatComboBox.Items.Add(AdvancedSearchSettings.PERMANENTLY_DELETE_FOLDER);
            }
            // Expanding and scrolling happen after the tree is filled, and the tree is only
            // enabled at the end.
            this.FolderTree.ExpandAll();
            if (FolderTree.Nodes.Count > 0)
            {
                this.FolderTree.TopNode = this.FolderTree.Nodes[0];
            }
            this.FolderSplitter.Panel1Collapsed = false;
            this.FolderTree.Enabled = true;
            try
            {
                // When the saved item is not in the rebuilt list, the assignment fails or is
                // ignored and the combo keeps its current state.
                this.ExportFormatComboBox.SelectedItem = selected;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Clears all nodes and adds one root labelled with EMAIL_FOLDERS_PROTOCOL; the new root is
        /// returned so children can be attached to it.
        /// </summary>
        private TreeNode AddRootNode()
        {
            string value = MailAttachmentDownloaderApi.MADException.EMAIL_FOLDERS_PROTOCOL;
            this.FolderTree.Nodes.Clear();
            return this.FolderTree.Nodes.Add(value);
        }

        /// <summary>
        /// Walks the folder hierarchy depth-first and adds a node for each child name. Each node is
        /// checked to match its folder's Selected flag and is registered in both lookup maps. The
        /// folder's full path is also added to the combo, parent before children.
        /// </summary>
        private void AddFolderNodes(TreeNode parent, Folder folder)
        {
            ICollection<string> subfolders = folder.GetFolders();
            if (parent == null)
            {
                // A null parent starts a new tree, and AddRootNode clears whatever nodes were
                // there.
                parent = this.AddRootNode();
            }
            foreach (string childFolderName in subfolders)
            {
                // The node is added even when GetChildFolder returns null; such a node is not
                // mapped and its subtree is not walked.
                TreeNode node = parent.Nodes.Add(childFolderName);
                Folder childFolder = folder.GetChildFolder(childFolderName);
                if (childFolder != null)
                {
                    node.Checked = childFolder.Selected;
                    // Only the first registration is kept, so when two folders share a full path,
                    // FolderNodeMap points at the earlier node.
                    if (!this.NodeFolderMap.ContainsKey(node))
                    {
                        this.NodeFolderMap.Add(node, childFolder);
                    }
                    if (!this.FolderNodeMap.ContainsKey(childFolder.GetFullPath()))
                    {
                        this.FolderNodeMap.Add(childFolder.GetFullPath(), node);
                    }
                    this.ExportFormatComboBox.Items.Add(childFolder.GetFullPath());
                    this.AddFolderNodes(node, childFolder);
                }
            }
        }

        /// <summary>
        /// Disables the tree and starts new, empty lookup maps and combo items before
        /// RefreshFolders fills them again.
        /// </summary>
        private void ResetFolderTree()
        {
            this.FolderTree.Enabled = false;
            this.NodeFolderMap = new Dictionary<TreeNode, Folder>();
            this.FolderNodeMap = new Dictionary<string, TreeNode>();
            this.AddRootNode();
            this.ExportFormatComboBox.Items.Clear();
        }

        /// <summary>
        /// Passes the form and the event type to dynamicCode.ECA.
        /// </summary>
        private void RaiseEvent(MailAttachmentDownloaderApi.ProcessMailEventType evnt)
        {
            dynamicCode.ECA(this, evnt);
        }

        /// <summary>
        /// Returns dynamicCode.AgT(this) cast to int.
        /// </summary>
        private int GetState()
        {
            return (int)dynamicCode.AgT(this);
        }


        /// <summary>
        /// Entry point for events from the processing engine, which may arrive on any thread. The
        /// call is moved to the list view's thread first. RaiseEvent is then called, and each event
        /// type is turned into rows, row updates, tray balloons and counter changes. Any exception
        /// in the handling is logged as a warning rather than passed back to the caller.
        /// </summary>
        public void Message(MailAttachmentDownloaderApi.ProcessMailEventType evnt, string source, string msg)
        {
            log.Info($"Message from MAD->{msg}");
            // Invoke blocks the calling thread until the handler has run on the UI thread, and the
            // return stops the event from being handled twice.
            if (this.ResultsListView.InvokeRequired)
            {
                MAD_OnMessageHandler d = new MAD_OnMessageHandler(Message);
                this.ResultsListView.Invoke(d, new object[] { evnt, source, msg });
                return;
            }
            // RaiseEvent runs before the switch and outside the try, so an exception from it
            // reaches the caller.
            this.RaiseEvent(evnt);
            try
            {
                switch (evnt)
                {
                    case MailAttachmentDownloaderApi.ProcessMailEventType.NEW_FILE_FOUND:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.FULL_MESSAGE_LOADED:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.NEW_UPLOAD_COMPLETE:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.FOLDER_TRACK_CHANGES:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.ENTRY_PAYLOAD_START:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.ENTRY_PAYLOAD_END:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.MERGE_ENTRY_START:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.MERGE_ENTRY_END:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.NEW_FILE_SAVED:
                        {
                            // A null source means the event has no row to update, so it is written
                            // as an unmapped console row. Messages containing "uploading:" also
                            // call CopyToClipboard.
                            if (source == null)
                            {
                                AddMessageRow(MailAttachmentDownloaderApi.MADException.ERROR_CONSOLE, msg, false);
                                if (msg != null && msg.ToLowerInvariant().Contains("uploading:"))
                                {
                                    CopyToClipboard();
                                }
                            }
                            else
                            {
                                UpdateResultRow(true, new BaseEvent(evnt, msg, source));
                            }
                            // Only NEW_UPLOAD_COMPLETE shows a balloon, raises ProcessingCount and
                            // refreshes the tray title; the balloon is only shown when a source is
                            // known.
                            if (evnt == MailAttachmentDownloaderApi.ProcessMailEventType.NEW_UPLOAD_COMPLETE)
                            {
                                if (this.balloonTipsCheck.Checked && !this.IsShuttingDown)
                                {
                                    try
                                    {
                                        string fileName = string.Empty;
                                        if (source != null)
                                        {
                                            fileName = Path.GetFileName(source);
                                            TrayIcon.ShowBalloonTip(5000, "MAD - Attachment Download", "Message: New file uploaded to - " + fileName, ToolTipIcon.Info);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                ++this.ProcessingCount;
                                UpdateTitle();
                            }
                            // The observer is told about the file only when one is attached; the
                            // source is passed as given and may be null.
                            if (evnt == MailAttachmentDownloaderApi.ProcessMailEventType.NEW_UPLOAD_COMPLETE && DownloadObserver != null)
                            {
                                DownloadObserver.AddFile(source);
                            }
                        }
                        break;
                    // These three events always add a console row and call CopyToClipboard. A
                    // balloon is shown only for FULL_MSG_DELETED, because the condition excludes
                    // the other two.
                    case MailAttachmentDownloaderApi.ProcessMailEventType.FINISHED_PROCESS_ITEM:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.FULL_MSG_DELETED:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.DELETING_MSG_EMPTY_FOLDER:
                        {
                            AddMessageRow(MailAttachmentDownloaderApi.MADException.ERROR_CONSOLE, msg, false);
                            if (sysTrayCheck.Checked && !this.IsShuttingDown &&
                                evnt != MailAttachmentDownloaderApi.ProcessMailEventType.FINISHED_PROCESS_ITEM &&
                                evnt != MailAttachmentDownloaderApi.ProcessMailEventType.DELETING_MSG_EMPTY_FOLDER)
                            {
                                try
                                {
                                    TrayIcon.ShowBalloonTip(5000, "MAD - Attachment Download", msg, ToolTipIcon.Info);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            CopyToClipboard();
                        }
                        break;
                    // Besides the row and balloon, this event moves PriorityCombo to index 1 and
                    // calls UpdateServiceOption first. Both are skipped when index 1 is already
                    // selected, and any exception is ignored.
                    case MailAttachmentDownloaderApi.ProcessMailEventType.CONSOLE_SERVICE_MESSAGE:
                        {
                            AddMessageRow(MailAttachmentDownloaderApi.MADException.ERROR_CONSOLE, msg, false);
                            if (sysTrayCheck.Checked && !this.IsShuttingDown && evnt == MailAttachmentDownloaderApi.ProcessMailEventType.CONSOLE_SERVICE_MESSAGE)
                            {
                                try
                                {
                                    TrayIcon.ShowBalloonTip(5000, "MAD - Attachment Download", "New Service Duration Interval: " + msg, ToolTipIcon.Info);
                                }
                                catch (Exception)
                                {
                                }
                            }

                            if (PriorityCombo.SelectedIndex != 1)
                            {
                                try
                                {
                                    UpdateServiceOption();
                                    PriorityCombo.SelectedIndex = 1;
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                        break;
                    // The message box is modal and appears only when not shutting down, so the
                    // rest of this handler waits for the user to close it.
                    case MailAttachmentDownloaderApi.ProcessMailEventType.STOPPED_PROCESS:
                        log.Error($"Message from MAD->{msg}");
                        this.AddMessageRow(MailAttachmentDownloaderApi.MADException.ERROR_CONSOLE, msg, false);
                        if (!this.IsShuttingDown)
                        {
                            System.Windows.Forms.MessageBox.Show(msg, "MAD - Error");
                        }
                        if (sysTrayCheck.Checked && !this.IsShuttingDown)
                        {
                            try
                            {
                                TrayIcon.ShowBalloonTip(5000, "MAD - Attachment Download", "Message: " + msg, ToolTipIcon.Error);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;
                    // Clears the visible rows and the observer's files. FolderNameMap keeps its
                    // keys, so later updates for those paths find no row and are dropped.
                    case MailAttachmentDownloaderApi.ProcessMailEventType.HIDE_FILE:
                        this.ResultsListView.Items.Clear();
                        DownloadObserver?.ClearFiles();
                        break;
                    case MailAttachmentDownloaderApi.ProcessMailEventType.UPLOADING_FILE:
                        // Clearing the map means rows from the previous run can no longer be
                        // rewritten; each path gets a fresh row from here on.
                        this.FolderNameMap.Clear();
                        AddMessageRow(MailAttachmentDownloaderApi.MADException.UPLOADING + source, msg);
                        if (this.balloonTipsCheck.Checked && !this.IsShuttingDown)
                        {
                            try
                            {
                                TrayIcon.ShowBalloonTip(5000, "MAD - Attachment Download", "Uploading started" + source, ToolTipIcon.Info);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // Resets the count that NEW_UPLOAD_COMPLETE raises, so the tray title
                        // counts from zero again at the next upload.
                        this.ProcessingCount = 0;
                        break;
                    // The batch row is registered in FolderNameMap under SERVICE_CONSOLE, and the
                    // balloon names the folder only when a source is given.
                    case MailAttachmentDownloaderApi.ProcessMailEventType.BATCH_COMPLETE:
                        AddMessageRow(MailAttachmentDownloaderApi.MADException.SERVICE_CONSOLE, msg);
                        if (balloonTipsCheck.Checked && !this.IsShuttingDown)
                        {
                            try
                            {
                                TrayIcon.ShowBalloonTip(5000, "MAD - Attachment Download", "Downloader Timer->" + (source == null ? String.Empty : " Folder=" + source), ToolTipIcon.Info);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;
                    case MailAttachmentDownloaderApi.ProcessMailEventType.ERROR:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.SKIPPING_FILE_WARNING:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.WARNING:
                        // The source is appended to the warning prefix to form the row name, so a
                        // null source leaves just the prefix.
                        AddMessageRow(MailAttachmentDownloaderApi.MADException.WARNING_CONSOLE + source, msg);
                        break;
                    case MailAttachmentDownloaderApi.ProcessMailEventType.WARNING_SIGN_OUT:
                        AddMessageRow(MailAttachmentDownloaderApi.MADException.WARNING_CONSOLE + evnt.ToString(), msg);
                        break;
                    // These events are logged at error level and written as a row named by the
                    // prefix plus the event's name.
                    case MailAttachmentDownloaderApi.ProcessMailEventType.FATAL_ERROR:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.ATTACHMENT_DELETION_ERROR:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.MESSAGE_DELETION_ERROR:
                    case MailAttachmentDownloaderApi.ProcessMailEventType.BATCH_COMPLETE_WITH_WARNINGS:
                        log.Error($"Message from MAD->{evnt}{msg}");
                        AddMessageRow(MailAttachmentDownloaderApi.MADException.WARNING_CONSOLE + evnt.ToString(), msg);
                        break;
                    case MailAttachmentDownloaderApi.ProcessMailEventType.STARTED_PROCESS:
                    default:
                        log.Debug($"Message from MAD->{evnt}{msg}");
                        break;
                }
                // After the switch, both batch-complete kinds call RefreshPageCount(true), but
                // only while PriorityCombo is on index 1.
                if (evnt == MailAttachmentDownloaderApi.ProcessMailEventType.BATCH_COMPLETE || evnt == MailAttachmentDownloaderApi.ProcessMailEventType.BATCH_COMPLETE_WITH_WARNINGS)
                {
                    if (this.PriorityCombo.SelectedIndex == 1)
                    {
                        RefreshPageCount(true);
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn("Failed to send message=>", e);
            }
        }

        /// <summary>
        /// Shows ProcessingCount in the tray text. Nothing is changed during shutdown, and any
        /// exception from building or setting the text is ignored.
        /// </summary>
        private void UpdateTitle()
        {
            if (IsShuttingDown)
            {
                return;
            }
            try
            {
                this.TrayIcon.Text = $"{AssemblyHelper.GetAssemblyTitle()} - Messages Sent: {this.ProcessingCount}";
            }
            catch (Exception)
            {
            }
        }
    }
}
