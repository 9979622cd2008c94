/*
 * Connects the options form to the stored settings in both directions and keeps dated snapshots of
 * the application data folder. UpdateProgress redraws the progress bar and status line.
 * SaveSettings reads the form controls into a new GlobalSearchSettings and, for a single account,
 * into the per-account search and other settings. LoadAccountIntoForm does the reverse for the
 * account in AccountComboBox. RunDownloadCycle wraps a save between two calls to
 * RefreshTimestampedFile, which writes an archive and then calls PruneOldFiles. The two directions
 * share RunLock: a load sets it under its lock, and SaveSettings returns early while
 * RunLock.IsSet() reports it set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using MailAttachmentDownloader;
using MailAttachmentDownloader.Analytics;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.ProcessMessages;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloaderApi;

#pragma warning disable 1591

namespace AutoAttachmentDownloader
{
    public sealed partial class Options : System.Windows.Forms.Form, IMADApplication
    {
        /// <summary>
        /// Redraws the progress bar and status label from a downloaded count and a total. Any
        /// exception, such as a count outside the bar's 0..Maximum range, is caught and ignored,
        /// and the remaining updates are skipped.
        /// </summary>
        private void UpdateProgress(Boolean isDownloading, int numDownloaded, int numNow)
        {
            try
            {
                // The range is reset only when the total changes. Repeated calls with the same
                // total leave Maximum and Minimum as they are.
                if (this.AttachmentProgress.Maximum != numNow)
                {
                    this.AttachmentProgress.Maximum = numNow;
                    this.AttachmentProgress.Minimum = 0;
                }

                // The percentage label stays hidden until at least one message has been counted,
                // and it is hidden again whenever the count returns to zero.
                if (numDownloaded == 0)
                {
                    this.PercentLabel.Visible = false;
                }
                else
                {
                    if (!this.PercentLabel.Visible)
                    {
                        this.PercentLabel.Visible = true;
                    }
                }


                // Value has to fit inside the Maximum set above. For example, numDownloaded 5 with
                // numNow 3 throws here, and the status label is then not updated.
                this.AttachmentProgress.Value = numDownloaded;
                this.AttachmentProgress.Refresh();

                String extra = isDownloading ? " - downloading" : string.Empty;

                // Draws the bar's overlay text through SetProgressText with a null text argument,
                // in bold, centred and black.
                this.SetProgressText(AttachmentProgress, null, ProgressStateCallback.BoldMiddle, Color.Black, SystemFonts.DefaultFont);


                // Example: 4 of 10 while downloading gives "Messages: 4 / 10 - downloading"
                // followed by the loaded resource string. The tooltip repeats the same text, so a
                // label too narrow for it can still be read in full.
                this.StatusLabel.Text = "Messages: " + numDownloaded + " / " + numNow + extra + ResourceStringLoader.GetString(2050171590);
                this.StatusToolTip.SetToolTip(StatusLabel, StatusLabel.Text);
                this.StatusLabel.Refresh();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Runs one snapshot-and-save pass. The first refresh is not forced, so it writes a file
        /// only when none exists yet for today and its suffix. After the save, the second refresh
        /// is forced, so its file is rewritten once it is older than the configured age.
        /// </summary>
        public void RunDownloadCycle()
        {
            RefreshTimestampedFile(ResourceStringLoader.GetString(2050192705), false);

            // The first save attempt shows no error dialogs. If it throws, the code waits one
            // second and tries once more with dialogs enabled.
            try
            {
                SaveSettings(false);
            }
            catch (Exception ex)
            {
                Thread.Sleep(1000);
                this.SaveSettings(true);
            }

            this.RefreshTimestampedFile(ResourceStringLoader.GetString(2050192563), true);
        }

        /// <summary>
        /// Writes a copy of the application data to an archive file named after the version, the
        /// current long date and the suffix, then prunes the folder. Each suffix therefore gets one
        /// file per calendar day. The date text comes from ToLongDateString, so it follows the
        /// current culture.
        /// </summary>
        private void RefreshTimestampedFile(string suffix, bool force)
        {
            // Nothing is written once shutdown has started.
            if (IsShuttingDown)
                return;

            string folder = settingsManager.GetAppDataPath();
            folder += ResourceStringLoader.GetString(2050192546);

            try
            {
                DirectoryUtils.CreateDirectoryForPath(folder, ResourceStringLoader.GetString(2050192556));

                string archivePath = Path.Combine(folder,
                    AssemblyHelper.GetFullVersion() + ResourceStringLoader.GetString(2050192543) + DateTime.Now.ToLongDateString() + suffix + ResourceStringLoader.GetString(2050192048));

                // The maximum age in minutes comes from the registry and defaults to 60 when the
                // value is blank. A value that is not numeric makes int.Parse throw, and the catch
                // below logs a warning with the folder.
                string ageSetting = RegistryUtils.GetValue(ResourceStringLoader.GetString(2050192519), false);
                int maxAgeMinutes = string.IsNullOrWhiteSpace(ageSetting) ? 60 : int.Parse(ageSetting);

                // An unforced call never overwrites: if today's file already exists, it returns
                // here.
                if (DirectoryUtils.FileExists(archivePath) && !force)
                    return;

                // Example with force true and maxAgeMinutes 60: a file last written 90 minutes ago
                // is re-exported because 90 > 60, while one written 30 minutes ago is left alone.
                // A missing file is always exported.
                if (!DirectoryUtils.FileExists(archivePath) || (DateTime.Now - File.GetLastWriteTime(archivePath)).TotalMinutes > maxAgeMinutes)
                {
                    ExportAppDataArchive(archivePath, false);
                    // Pruning runs only after a new export, so the folder shrinks only when a file
                    // has just been added.
                    PruneOldFiles(folder);
                }
            }
            catch (Exception ex)
            {
                log.Warn(ResourceStringLoader.GetString(2050192611) + folder, ex);
            }
        }

        /// <summary>
        /// Keeps only the last keepCount files in the folder, as ordered by FileNameComparer, and
        /// deletes the rest.
        /// </summary>
        private void PruneOldFiles(string folder)
        {
            try
            {
                string[] files = Directory.GetFiles(folder);
                // The sort order decides which files are removed: the ones placed first by
                // FileNameComparer are deleted.
                Array.Sort<string>(files, FileNameComparer.Instance.Compare);

                string keepSetting = RegistryUtils.GetValue(ResourceStringLoader.GetString(2050192579), false);
                // The number of files to keep comes from the registry and defaults to 120 when
                // blank. A value that is not numeric throws, and the catch logs it.
                int keepCount = string.IsNullOrWhiteSpace(keepSetting) ? 120 : int.Parse(keepSetting);

                // Example: 125 files with keepCount 120 deletes files[0] through files[4], five
                // files in total. With 120 or fewer files, nothing is deleted.
                if (files.Length > keepCount)
                {
                    for (int i = 0; i < files.Length - keepCount; i++)
                    {
                        // If a delete throws, the loop stops and the warning is logged. Files
                        // already deleted stay deleted, and the later ones are kept.
                        File.Delete(files[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn(ResourceStringLoader.GetString(2050192433) + folder, ex);
            }
        }

        /// <summary>
        /// Copies the folder patterns held in UiState into the current search settings' base state
        /// and returns them. When either the base state or the list is null, nothing is copied, but
        /// the list is still returned and may be null.
        /// </summary>
        public List<string> SyncSelectedFoldersRegex()
        {
            List<string> folders = UiState.GetLines();

            if (GetCurrentSearchSettings().m_baseState != null && folders != null)
            {
                GetCurrentSearchSettings().m_baseState.SetSelectedFoldersRegex(folders);
            }

            return folders;
        }

        /// <summary>
        /// Same pattern as SyncSelectedFoldersRegex, but for delegated accounts. The list from
        /// UiState is assigned directly to m_delegatedAccounts, not merged into it.
        /// </summary>
        public List<string> SyncDelegatedAccounts()
        {
            List<string> accounts = UiState.GetValues();

            if (GetCurrentSearchSettings().m_baseState != null && accounts != null)
            {
                GetCurrentSearchSettings().m_baseState.m_delegatedAccounts = accounts;
            }

            return accounts;
        }

        /// <summary>
        /// Writes the form's current state to the global settings and, outside all-accounts mode,
        /// to the selected account's settings. Every exception is handled here: it is logged,
        /// reported as an error event and sent to the error tracker. A dialog is shown only when
        /// the app is interactive and showErrors is true.
        /// </summary>
        public void SaveSettings(bool showErrors)
        {
            try
            {
                log.Debug(ResourceStringLoader.GetString(2050192390));

                // A load in progress owns RunLock. Saving at that point would store controls that
                // are only partly filled, so the call exits.
                if (RunLock.IsSet())
                {
                    log.Debug(ResourceStringLoader.GetString(2050192505));
                    return;
                }

                if (string.IsNullOrEmpty(AccountComboBox.Text))
                {
                    log.Debug(ResourceStringLoader.GetString(2050192450));
                    return;
                }

                // Text typed into the combo box that does not match a listed account is not saved
                // as an account.
                if (!AccountComboBox.Items.Contains(AccountComboBox.Text))
                {
                    log.Debug(ResourceStringLoader.GetString(2050193322));
                    return;
                }

                // The run count is stored through SSK under a resource key before the global
                // settings are built.
                SSK(ResourceStringLoader.GetString(2050193362), runCount.ToString());

                // A disabled schedule timer is stored as interval 0.
                int interval = scheduleTimer.Enabled ? scheduleTimer.Interval : 0;

                GlobalSearchSettings globalSettings = new GlobalSearchSettings(
                    GetCurrentSearchSettings().RuleGroups,
                    GetCurrentSearchSettings().SelectedAccounts,
                    GetCurrentSearchSettings().DbConfig,
                    GetCurrentSearchSettings().RuleGroupsEnabled);

                // The three view radios become a three-state override: the list radio gives null,
                // the compact radio gives true, and anything else gives false.
                if (ViewListRadio.Checked)
                {
                    globalSettings.OverrideCheckInNewMessages = null;
                }
                else if (ViewCompactRadio.Checked)
                {
                    globalSettings.OverrideCheckInNewMessages = true;
                }
                else
                {
                    globalSettings.OverrideCheckInNewMessages = false;
                }

                globalSettings.OverrideInlineContent = ViewTimestampCheck.Checked;
                globalSettings.m_sysTrayApp = sysTrayCheck.Checked;
                globalSettings.m_baloonTips = balloonTipsCheck.Checked;
                // When the grid or legend check is cleared, the matching rule date is stored as
                // DateTime.MinValue instead of the current rule group date.
                globalSettings.m_rulesStartDate = ChartGridCheck.Checked ? GetCurrentSearchSettings().RuleGroupStartDate : DateTime.MinValue;
                globalSettings.m_rulesEndDate = ChartLegendCheck.Checked ? GetCurrentSearchSettings().RuleGroupEndDate : DateTime.MinValue;
                globalSettings.lookInsideNestedAttachments = AutoCheckCheck.Checked;
                globalSettings.m_scheduleDownload = interval;
                globalSettings.globalRunCount = runCount;
                globalSettings.m_enableDownloadHistory = settingsManager.m_enableDownloadHistory;

                // The service schedule, service account and skipValidation are not edited on this
                // form. They are copied over from the previous global settings when those exist,
                // so a save does not lose them.
                if (SearchSettings != null)
                {
                    globalSettings.m_serviceDurationSchedule = SearchSettings.m_serviceDurationSchedule;
                    globalSettings.m_serviceAccount = SearchSettings.m_serviceAccount;
                    globalSettings.skipValidation = SearchSettings.skipValidation;
                }

                log.Info(ResourceStringLoader.GetString(2050193373) + interval + ResourceStringLoader.GetString(2050193185) + globalSettings.m_serviceDurationSchedule);

                // The error-tracker key is replaced only when the box holds non-blank text. A
                // blank box leaves the key as the constructor set it and does not call
                // SetBugsnagKey.
                if (!string.IsNullOrWhiteSpace(bugsnagKeyBox.Text))
                {
                    globalSettings.bugsnagKey = bugsnagKeyBox.Text;
                    Bugsnag.SetBugsnagKey(globalSettings.bugsnagKey);
                }

                // The in-memory settings are replaced before the save is attempted, so they hold
                // the new values even if writing to storage fails.
                SearchSettings = globalSettings;

                if (!settingsManager.SaveGlobalSettings(globalSettings))
                {
                    HandleProcessEvent(false, new BaseEvent(ProcessMailEventType.Error, ResourceStringLoader.GetString(2050193158), true));
                }
                else
                {
                    log.Info(ResourceStringLoader.GetString(2050193233) + interval + ResourceStringLoader.GetString(2050193076) + globalSettings.m_serviceDurationSchedule);
                }

                // In all-accounts mode there is no single account to save per-account data for, so
                // only the global settings above are written.
                if (!IsAllAccountsMode())
                {
                    GetCurrentSearchSettings().SearchAllSetting = ModeAllRadio.Checked;
                    SyncSelectedFoldersRegex();
                    // SyncSelectedFoldersRegex runs first, so the folder patterns from UiState are
                    // already in the base state when the advanced settings for this account are
                    // saved.
                    settingsManager.SaveAdvancedSearchSettings(AccountComboBox.Text, null);

                    // The object read from MailProcessor.OtherSettings gets the current count,
                    // balloon, new-message and tray values, and is then saved under the account
                    // name.
                    OtherSettings otherSettings = MailProcessor.OtherSettings;
                    otherSettings.m_numberOfTimesDownloaded = SavedCount;
                    otherSettings.m_baloonTips = balloonTipsCheck.Checked;
                    otherSettings.m_checkInNewMessages = ModeNewRadio.Checked;
                    otherSettings.m_sysTrayApp = sysTrayCheck.Checked;

                    if (!settingsManager.SaveOtherSettings(AccountComboBox.Text, otherSettings))
                    {
                        log.Debug(ResourceStringLoader.GetString(2050193044));
                        HandleProcessEvent(false, new BaseEvent(ProcessMailEventType.Error, ResourceStringLoader.GetString(2050193158), true));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ResourceStringLoader.GetString(2050193032), ex);
                HandleProcessEvent(false, new BaseEvent(ProcessMailEventType.Error, ResourceStringLoader.GetString(2050193124) + ex.Message, true));

                // A failure while reporting to the error tracker is ignored, so it cannot hide the
                // original error.
                try
                {
                    ErrorAnalytics.SendToErrorTracker(new Exception(ResourceStringLoader.GetString(2050192951) + ex.Message, ex));
                }
                catch (Exception)
                {
                }

                if (IsInteractive() & showErrors)
                {
                    MessageBox.Show(ResourceStringLoader.GetString(2050192918) + ex.Message, ResourceStringLoader.GetString(2050193032));
                }
            }

            log.Debug(ResourceStringLoader.GetString(2050193008));
        }

        /// <summary>
        /// Copies the save folder and the two create-folder options from the form into settings,
        /// then resets the filter, rule, folder, size, date and header controls to their defaults
        /// and pushes the header filter values back into settings. A null settings throws at the
        /// first assignment. Any exception is logged, reported to the error tracker and rethrown to
        /// the caller.
        /// </summary>
        public void ApplySearchSettings(AdvancedSearchSettings settings)
        {
            log.Debug(ResourceStringLoader.GetString(2050193003));

            try
            {
                log.Debug(ResourceStringLoader.GetString(2050192973) + settings);

                settings.CreateFolderForMailbox = SaveAsPdfCheck.Checked;
                settings.CreateFolderForFrom = RecurseCheck.Checked;
                settings.SaveAttachmentsInDirectory = FolderPathBox.Text;

                ServerFolderRadio.Checked = true;
                VerifyCheck.Checked = false;

                // The LogToFile check starts unchecked for addresses that
                // KnownMailServerSettings.isGmail reports as Gmail, and checked for all others.
                if (KnownMailServerSettings.isGmail(AccountComboBox.Text))
                {
                    LogToFileCheck.Checked = false;
                }
                else
                {
                    LogToFileCheck.Checked = true;
                }

                ResetFileTypeOptions();
                ResetRuleOptions();
                UiState.SetLines(null);
                ResetFolderOptions();
                ResetSizeOptions();
                ResetDateOptions();
                ResetHeaderOptions();
                // This fills FilenameOrdering only when settings has none yet. An existing
                // ordering is kept as it is.
                BuildFilenameOrdering(settings);

                // Header slots 0, 1, 2, 4 and 5 take text from the text boxes, and slots 6 and 7
                // take the end and start dates formatted with each picker's CustomFormat. Slot 3
                // is not set here. Each call passes false as its last argument.
                SetHeaderFilter(0, TypeFilterCheck, SubjectTextBox.Text, false);
                SetHeaderFilter(1, SizeFilterCheck, SenderTextBox.Text, false);
                SetHeaderFilter(2, DateFilterCheck, RecipientTextBox.Text, false);
                SetHeaderFilter(4, AttachmentFilterCheck, ExtensionTextBox.Text, false);
                SetHeaderFilter(5, MailboxFilterCheck, PatternTextBox.Text, false);
                SetHeaderFilter(6, EndDateCheck, EndDatePicker.Value.ToString(EndDatePicker.CustomFormat, CultureInfo.CreateSpecificCulture(string.Empty)), false);
                SetHeaderFilter(7, StartDateCheck, StartDatePicker.Value.ToString(StartDatePicker.CustomFormat, CultureInfo.CreateSpecificCulture(string.Empty)), false);
            }
            catch (Exception ex)
            {
                log.Error(ResourceStringLoader.GetString(2050193825), ex);

                try
                {
                    ErrorAnalytics.SendToErrorTracker(new Exception(ResourceStringLoader.GetString(2050193803) + ex.Message, ex));
                }
                catch (Exception)
                {
                }

                throw ex;
            }

            log.Debug(ResourceStringLoader.GetString(2050193825));
        }

        /// <summary>
        /// Builds FilenameOrdering from five checkboxes, only when settings is non-null and has no
        /// ordering yet. Fields are always added in the fixed order Account, FROM, SUBJECT, DATE,
        /// Time, whatever order the boxes were ticked in. Example: with only DeleteAfterCheck and
        /// CreateDatedFolderCheck checked, the list is [FROM, Time].
        /// </summary>
        public void BuildFilenameOrdering(AdvancedSearchSettings settings)
        {
            if (settings != null && settings.FilenameOrdering == null)
            {
                // With no box checked, the list is empty but not null, so later calls do not
                // rebuild it.
                settings.FilenameOrdering = new List<Fields>();

                if (DebugLogCheck.Checked)
                {
                    settings.FilenameOrdering.Add(Fields.Account);
                }

                if (DeleteAfterCheck.Checked)
                {
                    settings.FilenameOrdering.Add(Fields.FROM);
                }

                if (AutoStartCheck.Checked)
                {
                    settings.FilenameOrdering.Add(Fields.SUBJECT);
                }

                if (ReplaceExistingCheck.Checked)
                {
                    settings.FilenameOrdering.Add(Fields.DATE);
                }

                if (CreateDatedFolderCheck.Checked)
                {
                    settings.FilenameOrdering.Add(Fields.Time);
                }
            }
        }

        /// <summary>
        /// Loads the selected account into the form without restoring the last account. If the
        /// first attempt throws, it waits one second and retries with error dialogs enabled.
        /// </summary>
        public void StartProcessing()
        {
            try
            {
                LoadAccountIntoForm(false, false);
            }
            catch (Exception)
            {
                Thread.Sleep(1000);
                LoadAccountIntoForm(false, true);
            }
        }

        /// <summary>
        /// Same as the parameterless overload, but passes restoreLastAccount on to both attempts.
        /// </summary>
        public void StartProcessing(bool restoreLastAccount)
        {
            try
            {
                LoadAccountIntoForm(restoreLastAccount, false);
            }
            catch (Exception)
            {
                Thread.Sleep(1000);
                LoadAccountIntoForm(restoreLastAccount, true);
            }
        }

        /// <summary>
        /// Loads the selected account's advanced and other settings into every control, or prepares
        /// all-accounts mode. Each early return inside the lock skips the closing debug log and
        /// RefreshUi, but the finally block still posts an Idle event and calls
        /// UpdateControlStates.
        /// </summary>
        private void LoadAccountIntoForm(bool restoreLastAccount, bool showErrors)
        {
            try
            {
                log.Debug(ResourceStringLoader.GetString(2050193896));

                // While RunLock is set, SaveSettings returns at once, so the control changes made
                // below are not written back as settings during the load.
                lock (RunLock)
                {
                    RunLock.Set();

                    // With no account selected, the code either clears ActiveAccountName and
                    // stops, or, when restoring, reads the last account through LSK. That account
                    // is used only if it is still listed in the combo box.
                    if (string.IsNullOrEmpty(AccountComboBox.Text))
                    {
                        if (!restoreLastAccount)
                        {
                            log.Debug(ResourceStringLoader.GetString(2050193764));
                            ActiveAccountName = null;
                            return;
                        }

                        try
                        {
                            string lastAccount = LSK(ConfigKey);

                            if (!string.IsNullOrEmpty(lastAccount) && AccountComboBox.Items.Contains(lastAccount))
                            {
                                AccountComboBox.Text = lastAccount;
                            }
                            else
                            {
                                log.Debug(ResourceStringLoader.GetString(2050193859));
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Debug(ResourceStringLoader.GetString(2050193708), ex);
                            return;
                        }
                    }

                    if (IsAllAccountsMode())
                    {
                        PrepareAllAccountsMode();
                    }

                    // Reloading the account that is already active is skipped. ActiveAccountName
                    // is set only at the end of a complete load.
                    if (ActiveAccountName != null && ActiveAccountName == AccountComboBox.Text)
                    {
                        log.Debug(ResourceStringLoader.GetString(2050193598));
                        return;
                    }

                    HandleProcessEvent(false, new BaseEvent(ProcessMailEventType.Busy, ResourceStringLoader.GetString(2050193543)));

                    AdvancedSearchSettings settings = null;

                    if (!IsAllAccountsMode())
                    {
                        log.Debug(ResourceStringLoader.GetString(2050193661) + AccountComboBox.Text);

                        // The stored password is kept in PasswordBuffer only when it is non-null
                        // and non-empty. Otherwise the existing buffer is left unchanged.
                        SecureString password = LogonLogoffHelper.GetPassword(AccountComboBox.Text, IsShuttingDown);
                        if (password != null && password.Length > 0)
                        {
                            PasswordBuffer = password;
                            log.Debug(ResourceStringLoader.GetString(2050193601) + AccountComboBox.Text);
                        }

                        log.Debug(ResourceStringLoader.GetString(2050193438) + AccountComboBox.Text);
                        PrepareAccountSettings();
                        settings = settingsManager.LoadAdvancedSearchSettings(AccountComboBox.Text, true);
                        EnableAllCheck.Visible = true;
                    }
                    else
                    {
                        EnableAllCheck.Visible = false;
                    }

                    // When nothing was loaded, either because the account has no stored settings
                    // or because all-accounts mode is on, the current in-memory settings are used
                    // and marked as not using an OAuth password. A single account gets UI defaults
                    // through ApplySearchSettings. All-accounts mode instead clears the folder
                    // tree and the base state.
                    if (settings == null)
                    {
                        log.Debug(ResourceStringLoader.GetString(2050193506));
                        settings = GetCurrentSearchSettings();
                        GetCurrentSearchSettings().usesOAuthPassword = false;

                        if (!IsAllAccountsMode())
                        {
                            ApplySearchSettings(settings);
                        }
                        else
                        {
                            ResetFolderTree();
                            settings.m_baseState = null;
                        }

                        log.Debug(ResourceStringLoader.GetString(2050193478));
                    }

                    if (settings != null)
                    {
                        if (!IsAllAccountsMode() && !IsShuttingDown)
                        {
                            UpdateAccountSettings(AccountComboBox.Text, settings);
                        }

                        // The two search-mode radios are set from SearchAllSetting here. They are
                        // set again later from the other settings when those load.
                        ModeNewRadio.Checked = !settings.SearchAllSetting;
                        ModeAllRadio.Checked = settings.SearchAllSetting;

                        log.Debug(ResourceStringLoader.GetString(2050193485));
                        PersistSearchSettings(settings);
                        log.Debug(ResourceStringLoader.GetString(2050194347));
                        log.Debug(ResourceStringLoader.GetString(2050194327));

                        VerifyCheck.Checked = settings.AreExclusionsLoaded();

                        if (MailProcessor.IsInboxOnly())
                        {
                            ServerFolderRadio.Checked = true;
                        }
                        else
                        {
                            LocalFolderRadio.Checked = true;
                        }

                        EnableAllCheck.Checked = settings.OverwriteFilesSetting;
                        UiState.SetLines(null);

                        // The folder tree is restored only when the local-folder radio is selected
                        // and the base state lists more than one folder. Otherwise the tree is
                        // reset and the server-folder radio is selected.
                        if (LocalFolderRadio.Checked
                            && settings.m_baseState != null
                            && settings.m_baseState.m_folders != null
                            && settings.m_baseState.m_folders.Count() > 1
                            && LocalFolderRadio.Checked)
                        {
                            // The move-to folder is read before RefreshFolders and written back
                            // afterwards, so the combo box shows the value held before the
                            // refresh. A null value, or any failure while selecting it, selects
                            // the empty string.
                            string moveToFolder = settings.m_baseState.m_moveToFolder;
                            ExportFormatComboBox.SelectedItem = null;

                            RefreshFolders(settings.m_baseState.m_folders);

                            if (settings.m_baseState.GetSelectedFoldersRegex() != null && settings.m_baseState.GetSelectedFoldersRegex().Count > 0)
                            {
                                log.Debug(ResourceStringLoader.GetString(2050194407) + settings.m_baseState.GetSelectedFoldersRegex());
                                UiState.SetLines(settings.m_baseState.GetSelectedFoldersRegex());
                            }

                            try
                            {
                                settings.m_baseState.m_moveToFolder = moveToFolder;

                                if (settings.m_baseState.m_moveToFolder != null)
                                {
                                    ExportFormatComboBox.SelectedItem = settings.m_baseState.m_moveToFolder;
                                }
                                else
                                {
                                    ExportFormatComboBox.SelectedItem = string.Empty;
                                }
                            }
                            catch (Exception)
                            {
                                ExportFormatComboBox.SelectedItem = string.Empty;
                            }

                            ChartExportButton.Enabled = ExportButton.Enabled = ExportCheck.Enabled = ExportFormatComboBox.Enabled = true;
                        }
                        else
                        {
                            ResetFolderTree();
                            ServerFolderRadio.Checked = true;
                        }

                        // The five filename checkboxes mirror FilenameOrdering membership. When
                        // the list is null they keep their current state, and the ordering is
                        // rebuilt from them after LoadSettings.
                        if (settings.FilenameOrdering != null)
                        {
                            DebugLogCheck.Checked = settings.FilenameOrdering.Contains(Fields.Account);
                            DeleteAfterCheck.Checked = settings.FilenameOrdering.Contains(Fields.FROM);
                            ReplaceExistingCheck.Checked = settings.FilenameOrdering.Contains(Fields.DATE);
                            AutoStartCheck.Checked = settings.FilenameOrdering.Contains(Fields.SUBJECT);
                            CreateDatedFolderCheck.Checked = settings.FilenameOrdering.Contains(Fields.Time);
                        }

                        SaveAsPdfCheck.Checked = settings.CreateFolderForMailbox;
                        RecurseCheck.Checked = settings.CreateFolderForFrom;

                        // Each bit of DownloadFilesOfType drives one checkbox. Example: a value of
                        // 9 (1 + 8) checks Ipv6Check and UseProxyCheck and clears the other three.
                        Ipv6Check.Checked = ((int)settings.DownloadFilesOfType & 1) > 0;
                        KeepAliveCheck.Checked = ((int)settings.DownloadFilesOfType & 2) > 0;
                        UseSystemProxyCheck.Checked = ((int)settings.DownloadFilesOfType & 4) > 0;
                        UseProxyCheck.Checked = ((int)settings.DownloadFilesOfType & 8) > 0;
                        UseAuthCheck.Checked = ((int)settings.DownloadFilesOfType & 16) > 0;

                        if (!string.IsNullOrEmpty(settings.DownloadFileTypeOther))
                        {
                            ProxyHostTextBox.Text = settings.DownloadFileTypeOther;
                        }

                        // Example: MaxConnections 3 checks MarkReadCheck and shows 3 in the
                        // up-down control, while 1 shows 1 and leaves it unchecked. A value of 0
                        // or less is corrected to 1 in settings, and the up-down control is not
                        // touched.
                        if (settings.MaxConnections > 0)
                        {
                            MarkReadCheck.Checked = settings.MaxConnections > 1;
                            MaxAttachmentsUpDown.Value = settings.MaxConnections;
                        }
                        else
                        {
                            settings.MaxConnections = 1;
                            MarkReadCheck.Checked = false;
                        }

                        FolderPathBox.Text = settings.SaveAttachmentsInDirectory;

                        // Header slots 0, 1, 2, 4 and 5 fill their text boxes. An empty slot
                        // clears the matching filter check, and a non-empty slot leaves the check
                        // as it was. A null slot also sets the box to empty text, which clears the
                        // check.
                        SubjectTextBox.Text = settings.MailSearchHeaderSettings[0];
                        if (SubjectTextBox.Text == string.Empty)
                        {
                            TypeFilterCheck.Checked = false;
                        }

                        SenderTextBox.Text = settings.MailSearchHeaderSettings[1];
                        if (SenderTextBox.Text == string.Empty)
                        {
                            SizeFilterCheck.Checked = false;
                        }

                        RecipientTextBox.Text = settings.MailSearchHeaderSettings[2];
                        if (RecipientTextBox.Text == string.Empty)
                        {
                            DateFilterCheck.Checked = false;
                        }

                        ExtensionTextBox.Text = settings.MailSearchHeaderSettings[4];
                        if (ExtensionTextBox.Text == string.Empty)
                        {
                            AttachmentFilterCheck.Checked = false;
                        }

                        PatternTextBox.Text = settings.MailSearchHeaderSettings[5];
                        if (PatternTextBox.Text == string.Empty)
                        {
                            MailboxFilterCheck.Checked = false;
                        }

                        // A non-null date slot checks both the picker and its check box. If
                        // Convert.ToDateTime cannot parse the text, only the check box is cleared,
                        // and the picker stays checked with its previous value.
                        if (settings.MailSearchHeaderSettings[6] != null)
                        {
                            try
                            {
                                EndDatePicker.Checked = true;
                                EndDatePicker.Value = Convert.ToDateTime(settings.MailSearchHeaderSettings[6]);
                                EndDateCheck.Checked = true;
                            }
                            catch (Exception)
                            {
                                EndDateCheck.Checked = false;
                            }
                        }
                        else
                        {
                            EndDateCheck.Checked = false;
                        }

                        if (settings.MailSearchHeaderSettings[7] != null)
                        {
                            try
                            {
                                StartDatePicker.Checked = true;
                                StartDatePicker.Value = Convert.ToDateTime(settings.MailSearchHeaderSettings[7]);
                                StartDateCheck.Checked = true;
                            }
                            catch (Exception)
                            {
                                StartDateCheck.Checked = false;
                            }
                        }
                        else
                        {
                            StartDateCheck.Checked = false;
                        }

                        // A minimum size above zero enables the size filter and applies that size.
                        // Zero or less only clears the check.
                        int minimumSize = settings.SizeGreaterThan;
                        if (minimumSize > 0)
                        {
                            UseTemplateCheck.Checked = true;
                            SetSizeFilter(minimumSize, true);
                        }
                        else
                        {
                            UseTemplateCheck.Checked = false;
                        }

                        log.Debug(ResourceStringLoader.GetString(2050194382));
                    }

                    // Other settings are loaded only for a single account. They are stored on
                    // MailProcessor even when the combo text is not a listed account, but they are
                    // shown in the controls only for a listed account.
                    OtherSettings otherSettings = null;

                    if (!IsAllAccountsMode())
                    {
                        otherSettings = settingsManager.LoadOtherSettings(AccountComboBox.Text);
                        MailProcessor.OtherSettings = otherSettings;

                        if (AccountComboBox.Items.Contains(AccountComboBox.Text))
                        {
                            ApplyOtherSettings(otherSettings);
                        }
                    }

                    if (otherSettings != null)
                    {
                        log.Debug(ResourceStringLoader.GetString(2050194222));

                        // These values override the search-mode radios set earlier from the
                        // advanced settings.
                        SavedCount = otherSettings.m_numberOfTimesDownloaded;
                        ModeNewRadio.Checked = otherSettings.m_checkInNewMessages;
                        ModeAllRadio.Checked = !otherSettings.m_checkInNewMessages;

                        if (IsAllAccountsMode())
                        {
                            StopButton.Enabled = true;
                        }

                        // Inline attachment search can be chosen only when the account's server
                        // settings report support for it. Otherwise the check is forced on and
                        // disabled. The supported branch reads settings, which is non-null at this
                        // point only if a load or fallback above produced one.
                        if (MailProcessor.OtherSettings.m_mailServerSettings != null && MailProcessor.OtherSettings.m_mailServerSettings.SupportsInline())
                        {
                            LogToFileCheck.Checked = settings.SearchInlinedAttachments;
                            LogToFileCheck.Enabled = true;
                        }
                        else
                        {
                            LogToFileCheck.Checked = true;
                            LogToFileCheck.Enabled = false;
                        }

                        log.Debug(ResourceStringLoader.GetString(2050194382));
                    }
                    else
                    {
                        // In all-accounts mode otherSettings stays null, so this warning is logged
                        // on every load in that mode.
                        log.Warn(ResourceStringLoader.GetString(2050194296) + AccountComboBox.Text);
                    }

                    LoadSettings(settings);
                    // Recording the account here makes the next load of the same account return
                    // early at the ActiveAccountName check.
                    ActiveAccountName = AccountComboBox.Text;

                    // An ordering that is still missing after LoadSettings is built from the
                    // filename checkboxes, so it matches what the form shows.
                    if (settings != null && settings.FilenameOrdering == null)
                    {
                        BuildFilenameOrdering(settings);
                    }

                    log.Debug(ResourceStringLoader.GetString(2050194244));
                    HandleProcessEvent(false, new BaseEvent(ProcessMailEventType.Idle, ResourceStringLoader.GetString(2050194066)));
                }
            }
            catch (Exception ex)
            {
                log.Error(ResourceStringLoader.GetString(2050194053), ex);

                try
                {
                    ErrorAnalytics.SendToErrorTracker(new Exception(ResourceStringLoader.GetString(2050194150) + ex.Message, ex));
                }
                catch (Exception)
                {
                }

                HandleProcessEvent(false, new BaseEvent(ProcessMailEventType.Error, ResourceStringLoader.GetString(2050194139) + ex.Message, true));

                if (IsInteractive() & showErrors)
                {
                    MessageBox.Show(ResourceStringLoader.GetString(2050193963) + ex.Message, ResourceStringLoader.GetString(2050194053));
                }
            }
            finally
            {
                // Always runs, including after the early returns. The Idle event uses a resource
                // message when no account is selected and an empty message otherwise.
                if (AccountComboBox.Text.Length == 0)
                {
                    HandleProcessEvent(false, new BaseEvent(ProcessMailEventType.Idle, ResourceStringLoader.GetString(2050193930)));
                }
                else
                {
                    HandleProcessEvent(false, new BaseEvent(ProcessMailEventType.Idle, string.Empty, true));
                }

                UpdateControlStates();
            }

            log.Debug(ResourceStringLoader.GetString(2050194014));
            RefreshUi();
        }
    }
}

#pragma warning restore 1591
