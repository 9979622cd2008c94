/*
 * Edits one rule group: filters on sender, recipient, message ID, subject, body, received dates,
 * attachment names, account and folder, plus the attachment types to keep, the output folder and
 * file name format, and optional follow-up actions configured on separate tabs. tabsMap links each
 * action name in checkedListBox1 to its tab page by position; ticking an item adds and selects the
 * tab, unticking removes it. In Edit mode the Populate methods copy an existing RuleGroup into the
 * controls. On OK, ClickedOkay validates the input, picks or creates the target group in the
 * shared RuleGroups list, and the Set methods write the controls back, rebuilding the action list.
 * The license decides which action tabs exist and whether actions can be edited at all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AutoAttachmentDownloader;
using AutoAttachmentDownloader.Properties;
using log4net;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using MailAttachmentDownloader.Database;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloaderApi;

namespace AutoAttachmentDownloader
{
    public partial class RuleFilterOptions : Form
    {
        /// <summary>
        /// Shared logger for this form; used for populate and save failures and for database and
        /// connection errors.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(RuleFilterOptions));
        /// <summary>
        /// Settings object passed in by the caller; ClickedOkay adds, removes and overwrites groups
        /// directly in its RuleGroups list, so changes are visible to the caller without copying.
        /// </summary>
        private AdvancedSearchSettings advancedSearchSettings;
        /// <summary>
        /// Action name to TabPage, in insertion order. The position of an entry equals the index of
        /// the same name in checkedListBox1, because the list is cleared and refilled from this map
        /// in the same order.
        /// </summary>
        private readonly OrderedDictionary tabsMap = new OrderedDictionary();
        /// <summary>
        /// Create or Edit; only Create mode treats an existing group with the typed name as a
        /// duplicate in CheckRuleName.
        /// </summary>
        private Mode mode;
        /// <summary>
        /// Name of the group being edited (null when creating); ClickedOkay updates it to the typed
        /// name after a rename is confirmed.
        /// </summary>
        private string ruleFilterEditName;
        /// <summary>
        /// Set only at the end of a successful SaveWindowFieldsToRuleGroup, so it stays null when
        /// the dialog is cancelled.
        /// </summary>
        private RuleGroup ruleGroup;
        /// <summary>
        /// Every row in con_format_listview must have an entry here, because
        /// getConDetailFromListView indexes the dictionary directly and a missing row would throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ListViewItem, ConversionDetail> conDetailDic = new Dictionary<ListViewItem, ConversionDetail>();
        private List<string> accounts;
        private SettingsManager settingsManager;
        /// <summary>
        /// One dialog instance reused by every "..." picker button; each handler retargets it with
        /// setTextBox before showing it.
        /// </summary>
        private readonly Detail_FieldList detailFieldList = new Detail_FieldList();
        /// <summary>
        /// True only after a successful Check Database run, or when a stored valid save-to-database
        /// action was loaded; any change to datasource, table or templates clears it.
        /// </summary>
        private bool dbActionChecked;
        /// <summary>
        /// May be null; every license test treats null the same as the most restricted case.
        /// </summary>
        private LicenseData licenseData;

        public RuleFilterOptions(LicenseData licenseData, SettingsManager settingsManager, List<string> accounts, AdvancedSearchSettings advancedSearchSettings,
                                 Mode mode, string ruleFilterEditName, string saveFolder) {
            // Must run first, since every later line reads or changes designer-created controls.
            InitializeComponent();
            this.licenseData = licenseData;

            // Datasource names are added before any population, so PopulateSaveToDbActionInfo can
            // find a stored source name in the combo box.
            foreach (string connectionName in advancedSearchSettings.DbConfig.dataSources.Keys) {
                datasourceList.Items.Add(connectionName);
            }

            // The extract-zips and save-to-database tabs are only entered into tabsMap for a
            // server license, so without one they get no list entry and getTabMapIndex returns -1
            // for them.
            if (licenseData != null && licenseData.IsLicenseTypeServer())
                tabsMap.Add(Resources.UnzipFilesAction_Name, unzipFilesActionTab);

            tabsMap.Add(Resources.SaveMetaDataAction_Name, saveMetaDataActionTab);

            if (licenseData != null && licenseData.IsLicenseTypeServer()) {
                tabsMap.Add(Resources.SaveToDbAction_Name, tabSaveToDb);
            }

            tabsMap.Add(Resources.AddToEmailAction_Name, tabAddMetaData);
            tabsMap.Add(Resources.FileOperationAction_Name, tabSaveToPdf);
            tabsMap.Add(Resources.PrintAction_Name, printAction);
            tabsMap.Add(Resources.RunCommandLineAction_Name, runCommandLineActionTab);
            tabsMap.Add(Resources.RunScriptAction_Name, runScriptActionTab);
            tabsMap.Add(Resources.DeleteEmailAction_Name, tabMarkEmailAsDeleted);
            tabsMap.Add(Resources.MoveEmailAction_Name, tabMoveMailAction);
            tabsMap.Add(Resources.CopySavedFile_Name, tabCopySavedFile);
            tabsMap.Add(Resources.UploadToSharepoint_Name, tabOptions);
            // The designer filled the list with its own labels; they are discarded so that list
            // indexes line up with tabsMap positions.
            checkedListBox1.Items.Clear();
            foreach (DictionaryEntry tabs in tabsMap) {
                checkedListBox1.Items.Add(tabs.Key);
            }

            this.accounts = accounts;
            this.settingsManager = settingsManager;

            // Null or limited license: the action list, the save-text-body option and the tab area
            // are all disabled, so no action can be ticked or edited.
            if (licenseData == null || licenseData.IsLicenseTypeLimited()) {
                checkedListBox1.Enabled = false;
                cbSaveTextBody.Enabled = false;
                tabControl1.Enabled = false;
            }

            // Pages outside tabsMap are never touched by the sync loop below, so they are disabled
            // and taken out of the tab control here explicitly.
            if (licenseData == null || !licenseData.IsLicenseTypeServer()) {
                EnableTab(tabSaveToDb, false);
                EnableTab(unzipFilesActionTab, false);

                if (tabControl1.TabPages.Contains(tabSaveToDb)) tabControl1.TabPages.Remove(tabSaveToDb);
                if (tabControl1.TabPages.Contains(unzipFilesActionTab)) tabControl1.TabPages.Remove(unzipFilesActionTab);
            }


            foreach (string account in accounts) {
                moveEmailAccount.Items.Add(account);
            }

            // Changing the picker value raises ValueChanged, whose handlers tick the Before and
            // After boxes, so the next line unticks them again to start with no date filter.
            dateTimePicker5.Value = dateTimePicker6.Value = DateTime.Today;
            cbBeforeDate.Checked = cbAfterDate.Checked = false;

            this.advancedSearchSettings = advancedSearchSettings;
            this.mode = mode;
            this.ruleFilterEditName = ruleFilterEditName;
            // In Edit mode the controls are loaded from the named group; otherwise only the output
            // folder is set from saveFolder.
            if (this.mode == Mode.Edit) {
                PopulateWindowFields(findRuleGroup(this.advancedSearchSettings.RuleGroups, ruleFilterEditName));
            } else {
                PopulateWindowFields(saveFolder);
            }

            // The designer placed every tab page in the tab control; this pass adds checked pages
            // and removes unchecked ones so the visible tabs match the ticks exactly.
            for (int i = 0; i < checkedListBox1.Items.Count; i++) {
                CheckState state = checkedListBox1.GetItemChecked(i) ? CheckState.Checked : CheckState.Unchecked;
                AddOrRemoveTabPage(i, state);
            }
            // Hides the tab area when the pass above left it with no pages.
            SetVisible();
            // Sets the initial OK button state and the status line from the name and filename
            // format.
            CheckRuleName();
        }

        /// <summary>
        /// The RuleGroup which was requested to be set or edited, the RuleGroup which will not be null if the 'OK' btn was pressed.
        /// </summary>
        public RuleGroup RuleGroup {
            get { return ruleGroup; }
        }

        /// <summary>
        /// Disables or enables each direct child control of the page; the page itself and nested
        /// children are left to their containers.
        /// </summary>
        public static void EnableTab(TabPage page, bool enable) {
            foreach (object comp in page.Controls) {
                ((Control)comp).Enabled = enable;
            }
        }

        /// <summary>
        /// Linear search with case-sensitive string equality; returns the first match, skips groups
        /// whose name is null, and returns null for a null name or when nothing matches.
        /// </summary>
        public static RuleGroup findRuleGroup(List<RuleGroup> groups, string name) {
            RuleGroup found = null;
            if (name == null) {
                return found;
            }
            foreach (RuleGroup rgroup in groups) {
                if (rgroup.GroupName != null && rgroup.GroupName.Equals(name)) {
                    found = rgroup;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Create-mode overload: only the output folder is set. If the assignment throws, the
        /// user's Personal (Documents) folder is used instead.
        /// </summary>
        private void PopulateWindowFields(string saveFolder) {
            try {
                txtSaveLocation.Text = saveFolder;
            } catch (Exception) {
                txtSaveLocation.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// False both when the item is unticked and when the page has no entry in tabsMap.
        /// </summary>
        private bool isTabChecked(TabPage tabPage) {
            int pageNum = getTabMapIndex(tabPage);

            return pageNum != -1 && checkedListBox1.GetItemChecked(pageNum);
        }

        /// <summary>
        /// Setting the tick raises ItemCheck, so tabControl1_SelectedIndexChanged adds or removes
        /// the tab as a side effect. Pages not in tabsMap are ignored.
        /// </summary>
        private void checkTabPage(TabPage tabPage, bool check) {
            int pageNum = getTabMapIndex(tabPage);

            if (pageNum != -1) {
                checkedListBox1.SetItemChecked(pageNum, check);
            }
        }

        /// <summary>
        /// Compares by reference and counts positions in tabsMap order; -1 means the page has no
        /// action entry.
        /// </summary>
        private int getTabMapIndex(TabPage tabPage) {
            int i = 0;
            foreach (DictionaryEntry dentry in tabsMap) {
                if (dentry.Value == tabPage) {
                    return i;
                }

                ++i;
            }

            return -1;
        }


        /// <summary>
        /// Edit-mode overload. Each Populate method fills its controls and ticks or unticks its
        /// action. The group name is written last, and its TextChanged runs CheckRuleName against
        /// the filled-in filename format.
        /// </summary>
        private void PopulateWindowFields(RuleGroup ruleGroup) {
            try {
                PopulateDownloadFileTypes(ruleGroup);
                PopulateRegexRules(ruleGroup);
                PopulateOutputFileInfo(ruleGroup);
                PopulateSaveMetaDataActionInfo(ruleGroup);
                PopulatePrependMetaDataActionInfo(ruleGroup);
                PopulateRunScriptActionInfo(ruleGroup);
                PopulateRunCommandLineActionInfo(ruleGroup);
                PopulateMoveEmailInfo(ruleGroup);
                PopulateMarkEmailAsDeletedInfo(ruleGroup);
                PopulateCopySavedFileActionInfo(ruleGroup);
                PopulateUnzipActionInfo(ruleGroup);
                PopulateSaveToDbActionInfo(ruleGroup);
                PopulateFileConversionActionInfo(ruleGroup);
                PopulateSharepointOptions(ruleGroup);
                PopulatePrintActionInfo(ruleGroup);

                tbGroupName.Text = ruleGroup.GroupName;
            } catch (Exception e) {
                log.Error(Resources.DownloadOptions_PopulateWindowFields_Failed_to_populate_download_settings_windows_fields_from_the_specified_RuleGroup_, e);
                // The error is logged and rethrown, so a failure here makes the constructor throw
                // and the form is never shown.
                throw e;
            }
        }

        private void PopulatePrintActionInfo(RuleGroup ruleGroup) {
            PrintAction printAction = (PrintAction)ruleGroup.getDownloadAction(DownloadActionType.Print);
            // The print action only counts as present when it has a non-blank printer name;
            // otherwise the Print entry is left unticked.
            if (printAction != null && !string.IsNullOrWhiteSpace(printAction.PrinterName)) {
                txtPrinterName.Text = printAction.PrinterName;
                checkTabPage(this.printAction, true);
            } else {
                checkTabPage(this.printAction, false);
            }
        }

        private void PopulateSharepointOptions(RuleGroup ruleGroup) {
            UploadToSharepointAction upAction = (UploadToSharepointAction)ruleGroup.getDownloadAction(DownloadActionType.UploadToSharepoint);
            if (upAction != null) {
                cbUploadType.Text = upAction.CredType;
                txtUsername.Text = upAction.CredUsername;
                // A stored password is decrypted into the SecureString; a null one becomes an
                // empty SecureString.
                txtPassword.SecureText = upAction.CredPassword == null ? Base.StringToSecureString(String.Empty) : Base.StringToSecureString(EncryptionUtils.DecryptStringAES(upAction.CredPassword, EncryptionUtils._ss));
                // The visible text is only mask characters of the same length, e.g. an 8-character
                // password shows as eight '*'.
                txtPassword.Text = new String(txtPassword.PasswordChar, txtPassword.SecureText.Length);
                txtSite.Text = upAction.SharepointSite;
                txtSharepointFolder.Text = upAction.Folder;
                cbOverwrite.Checked = upAction.OverwriteFiles;
                checkTabPage(tabOptions, true);
            } else {
                checkTabPage(tabOptions, false);
            }
        }

        private void PopulateFileConversionActionInfo(RuleGroup ruleGroup) {
            DocConversionAction docConversionAction = (DocConversionAction)ruleGroup.getDownloadAction(DownloadActionType.DocConversion);
            if (docConversionAction != null && docConversionAction.ConversionDetails != null) {
                List<ConversionDetail> details = docConversionAction.ConversionDetails;
                foreach (ConversionDetail detail in details) {
                    // Without a server license only details that convert to the text type are
                    // listed. Because SetFileConversionInfo rebuilds the detail list from the list
                    // view, skipped details are not written back on OK.
                    if ((licenseData == null || !licenseData.IsLicenseTypeServer()) && detail.ConvertToType != Resources.ConversionDetail_CONVERT_TO_TEXT_)
                        continue;
                    ListViewItem item =
                        new ListViewItem(new[] { detail.ConvertFromType, detail.ConvertToType, detail.SaveFilenameFormat, detail.RunRules.ToString() });
                    // Each row is registered in conDetailDic at the same time as it is added,
                    // keeping the row-to-detail map complete.
                    conDetailDic.Add(item, detail);
                    con_format_listview.Items.Add(item);
                }

                checkboxDocConDeleteFile.Checked = docConversionAction.DeleteFileAfterConversion;

                checkTabPage(tabSaveToPdf, true);
            } else {
                checkTabPage(tabSaveToPdf, false);
            }
        }

        private void PopulateSaveToDbActionInfo(RuleGroup ruleGroup) {
            SaveToDbAction saveToDbAction = (SaveToDbAction)ruleGroup.getDownloadAction(DownloadActionType.SaveToDb);
            if (saveToDbAction != null) {
                // The stored source is only selected when it is still among the configured
                // datasources. Selecting it raises datasourceList_SelectedIndexChanged, which
                // reloads the table list and marks the action unchecked.
                if (!string.IsNullOrWhiteSpace(saveToDbAction.SourceName) && datasourceList.Items.Contains(saveToDbAction.SourceName)) {
                    datasourceList.SelectedItem = saveToDbAction.SourceName;
                }
                if (!string.IsNullOrWhiteSpace(saveToDbAction.TableName)) {
                    // Set as text, not as a selection, so a table name missing from the loaded
                    // list is still shown.
                    tableList.Text = saveToDbAction.TableName;
                }
                if (saveToDbAction.SqlTemplates != null && saveToDbAction.SqlTemplates.Length > 0) {
                    // Assigning Lines raises TextChanged, which marks the action unchecked again.
                    sqlTemplateBox.Lines = saveToDbAction.SqlTemplates;
                }

                checkTabPage(tabSaveToDb, true);
                // A stored action that is complete is treated as already checked, so OK is
                // accepted without rerunning Check Database.
                if (isSavedToDbActionValid()) setDbActionToValid();
            } else {
                checkTabPage(tabSaveToDb, false);
            }
        }

        private void PopulateRunScriptActionInfo(RuleGroup ruleGroup) {
            RunScriptAction runScriptAction = (RunScriptAction)ruleGroup.getDownloadAction(DownloadActionType.RunScript);
            if (runScriptAction != null) {
                execuatableFilenameBox.Text = runScriptAction.Script;
                execuatableArgsBox.Text = runScriptAction.ScriptArgs;
                checkTabPage(runScriptActionTab, true);
            } else {
                checkTabPage(runScriptActionTab, false);
            }
        }

        private void PopulateCopySavedFileActionInfo(RuleGroup ruleGroup) {
            CopySavedFileAction copySavedFileAction = (CopySavedFileAction)ruleGroup.getDownloadAction(DownloadActionType.CopySaveFile);
            if (copySavedFileAction != null) {
                txtCopyFile.Text = copySavedFileAction.CopyPath;
                checkTabPage(tabCopySavedFile, true);
            } else {
                checkTabPage(tabCopySavedFile, false);
            }
        }

        private void PopulateMoveEmailInfo(RuleGroup ruleGroup) {
            MoveEmailAction moveEmailAction = (MoveEmailAction)ruleGroup.getDownloadAction(DownloadActionType.MoveEmail);
            if (moveEmailAction != null) {
                // Folder text is set before the account text; moveEmailAccount_TextChanged then
                // clears the folder combo again.
                moveEmailFolder.Text = moveEmailAction.Folder;
                moveEmailAccount.Text = moveEmailAction.Email;
                leaveACopyOfEmail.Checked = moveEmailAction.LeaveACopyOfTheOriginalEmail;
                checkTabPage(tabMoveMailAction, true);
            } else {
                checkTabPage(tabMoveMailAction, false);
            }
        }

        private void PopulateMarkEmailAsDeletedInfo(RuleGroup ruleGroup) {
            DeleteEmailAction deleteEmailAction = (DeleteEmailAction)ruleGroup.getDownloadAction(DownloadActionType.DeleteEmail);
            if (deleteEmailAction != null) {
                // The delete action has no settings of its own, so only the tick is restored.
                checkTabPage(tabMarkEmailAsDeleted, true);
            } else {
                checkTabPage(tabMarkEmailAsDeleted, false);
            }
        }

        private void PopulateRunCommandLineActionInfo(RuleGroup ruleGroup) {
            RunCommandLineAction runCammondLineAction = (RunCommandLineAction) ruleGroup.getDownloadAction(DownloadActionType.RunCommandLine);
            if (runCammondLineAction != null) {
                tbCommand.Text = runCammondLineAction.Command;
                tbCommandArgs.Text = runCammondLineAction.CommandArgs;
                checkTabPage(runCommandLineActionTab, true);
            } else {
                checkTabPage(runCommandLineActionTab, false);
            }
        }

        private void PopulateSaveMetaDataActionInfo(RuleGroup ruleGroup) {
            SaveMetaDataAction saveMetaDataAction =
                ruleGroup.getDownloadAction(DownloadActionType.SaveMetaDataAction) as SaveMetaDataAction;

            if (saveMetaDataAction != null) {
                tbMetaDataIndexFormat.Text = saveMetaDataAction.IndexFormat;
                cbMetaDataCsvFormat.Checked = saveMetaDataAction.CsvEncoding;
                checkTabPage(saveMetaDataActionTab, true);
            } else {
                checkTabPage(saveMetaDataActionTab, false);
            }
        }

        private void PopulateUnzipActionInfo(RuleGroup ruleGroup) {
            UnzipFilesAction unzipFilesAction =
                ruleGroup.getDownloadAction(DownloadActionType.UnzipFiles) as UnzipFilesAction;

            if (unzipFilesAction != null) {
                // Without a server license this tab is not in tabsMap, so these values are loaded
                // but the checkTabPage calls have no effect.
                cbRunAllRulesUnzip.Checked = unzipFilesAction.RunAllRules;
                cbRemoveZipAfterSave.Checked = unzipFilesAction.ShouldDeleteZipFile;
                rtbUnzipFilters.Lines = unzipFilesAction.FilesFilter;
                cbPreserveDirStructure.Checked = unzipFilesAction.PreserveDirStructure;


                checkTabPage(unzipFilesActionTab, true);
            } else {
                checkTabPage(unzipFilesActionTab, false);
            }
        }

        private void PopulatePrependMetaDataActionInfo(RuleGroup ruleGroup) {
            PrependMetaDataWithTextAction prependMetaDataWithTextAction =
                ruleGroup.getDownloadAction(DownloadActionType.PrependMetaDataWithTextAction) as PrependMetaDataWithTextAction;

            if (prependMetaDataWithTextAction != null) {
                addIndexFormat.Text = prependMetaDataWithTextAction.IndexFormat;
                cbPrependCsvFormat.Checked = prependMetaDataWithTextAction.CsvEncoding;
                cbPrependAddSepLine.Checked = prependMetaDataWithTextAction.SeparateByNewLine;

                checkTabPage(tabAddMetaData, true);
            } else {
                checkTabPage(tabAddMetaData, false);
            }
        }

        private void PopulateRegexRules(RuleGroup ruleGroup) {
            // The returned flag comes only from the top-level list, which SetRegexRules writes
            // with one All or Any wrapper; e.g. a stored AnyHeaderMatches wrapper selects Match
            // Any.
            bool allMailHeadersPassed = PopulateRegexRules(ruleGroup.RegexRulesList);
            allHeadersMatch.Checked = allMailHeadersPassed;
            anyHeadersMatch.Checked = !allMailHeadersPassed;
        }


        /// <summary>
        /// Walks the rule tree and copies each rule's text into its control. Wrapper rules recurse
        /// into their sub-rules; the flag returned by nested calls is ignored. Filling a header
        /// text box ticks its checkbox through the TextChanged handlers, but an empty stored value
        /// leaves it unticked.
        /// </summary>
        private bool PopulateRegexRules(List<EMailRule> regexRulesList) {
            bool allMailHeadersPassed = true;

            // A missing list keeps the default of Match All.
            if (regexRulesList == null) return allMailHeadersPassed;

            foreach (EMailRule rule in regexRulesList) {
                switch (rule.FilterType) {
                    case RuleFilterType.AllHeadersMatch:
                        allMailHeadersPassed = true;
                        PopulateRegexRules(rule.SubRules);
                        break;
                    case RuleFilterType.AnyHeaderMatches:
                        allMailHeadersPassed = false;
                        PopulateRegexRules(rule.SubRules);
                        break;
                    case RuleFilterType.SenderMatches:
                        emailSenderTextBox.Text = rule.Regex;
                        break;
                    case RuleFilterType.RecipientMatches:
                        emailRecipientTextBox.Text = rule.Regex;
                        break;
                    case RuleFilterType.MessageIdMatches:
                        tbMessageId.Text = rule.Regex;
                        break;
                    case RuleFilterType.SubjectMatches:
                        emailSubjectTextBox.Text = rule.Regex;
                        break;
                    case RuleFilterType.MessageBodyMatches:
                        emailMsgBodyTextBox.Text = rule.Regex;
                        break;
                    case RuleFilterType.ReceivedOnOrBefore:
                        // Date rules hold "yyyy-MM-dd" strings. The Before box is ticked by
                        // dateTimePicker6_ValueChanged when this assignment changes the picker
                        // value.
                        dateTimePicker6.Text = rule.Regex;
                        break;
                    case RuleFilterType.ReceivedOnOrAfter:
                        dateTimePicker5.Text = rule.Regex;
                        break;
                    case RuleFilterType.HasAttachmentsWithFilenameLike:
                        filenameFilterTextBox.Text = rule.Regex;
                        break;
                    case RuleFilterType.EmailFolderMatches:
                        emailFolderTextBox.Text = rule.Regex;
                        break;
                    case RuleFilterType.EmailAccountMatches:
                        // The account filter shares the move-email account combo box, so the same
                        // text drives both the filter and the move target.
                        moveEmailAccount.Text = rule.Regex;
                        break;
                }
            }

            return allMailHeadersPassed;
        }

        private void PopulateDownloadFileTypes(RuleGroup ruleGroup) {
            // Other-types text is rebuilt as a comma list, e.g. ["pdf","zip"] becomes "pdf,zip",
            // which also ticks the Other box through TextChanged.
            if (ruleGroup.DownloadFileTypeOtherList != null) {
                tbListOtherFiletypes.Text = BuildFiletypeListText(ruleGroup.DownloadFileTypeOtherList);
            }

            // Each box is ticked when its flag bit is set in the stored DownloadFileType value.
            cbListAllAttachments.Checked = (ruleGroup.DownloadFileType & DownloadFileType.All) > 0;
            cbListTxtHtml.Checked = (ruleGroup.DownloadFileType & DownloadFileType.FilesTxtHtml) > 0;
            cbListImages.Checked = (ruleGroup.DownloadFileType & DownloadFileType.FilesImages) > 0;
            cbListOffice.Checked = (ruleGroup.DownloadFileType & DownloadFileType.FilesOffice) > 0;
            cbListOtherFileTypes.Checked = (ruleGroup.DownloadFileType & DownloadFileType.Other) > 0;
        }

        private void PopulateOutputFileInfo(RuleGroup ruleGroup) {
            tbFilenameFormat.Text = ruleGroup.OutputFilenameConvention;

            txtSaveLocation.Text = ruleGroup.OutputFolder;
            cbSaveTextBody.Checked = ruleGroup.SaveTextBody;
        }

        private void ClickedOkay(object sender, EventArgs e) {
            // rgroupToFind is the group already using the typed name; rgroupExisting is the group
            // opened for editing (null in Create mode).
            RuleGroup rgroupToFind = findRuleGroup(advancedSearchSettings.RuleGroups, tbGroupName.Text);
            RuleGroup rgroupExisting = findRuleGroup(advancedSearchSettings.RuleGroups, ruleFilterEditName);
            // Typed name belongs to another group, e.g. editing "A" renamed to "B" while "B"
            // exists. On Yes, "B" becomes the target and is overwritten; "A" stays in the list.
            if (rgroupToFind != null && ruleFilterEditName != tbGroupName.Text) {
                DialogResult result = MessageBox.Show(Resources.DownloadOptions_ClickedOkay_Are_you_sure__but_there_is_already_a_rule_filter_with_this_name_and_will_be_overwritten_with_the_new_name_, Resources.DownloadOptions_ClickedOkay_Duplicate_Group_Name, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No) {
                    return;
                }
                ruleFilterEditName = tbGroupName.Text;
            } else if (rgroupExisting != null && rgroupExisting != rgroupToFind) {
                DialogResult result = MessageBox.Show("You have changed the name of " + ruleFilterEditName + ", do you want to delete " + ruleFilterEditName + " .", "Would you like to delete the previous rule", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes) {
                    advancedSearchSettings.RuleGroups.Remove(rgroupExisting);
                }
                ruleFilterEditName = tbGroupName.Text;
            }

            // This check also refreshes the status line; the dialog stays open when the folder is
            // missing or not writable.
            if (!CheckForOutputFolderStatus()) {
                MessageBox.Show(Resources.DownloadOptions_CheckForOutputFolderStatus_Directory_does_not_exist_);
                return;
            }

            // Save-to-database needs at least one template line and a selected datasource before
            // OK is accepted.
            if (isTabChecked(tabSaveToDb) && !isSavedToDbActionValid()) {
                MessageBox.Show(Resources.DownloadOptions_ClickedOkay_You_must_execute_the_SQL_script_on_the_datasource_table_and_you_have_not_yet_indicated_that_it_was_executed);
                return;
            }

            // A complete configuration is still refused until Check Database has succeeded since
            // the last change.
            if (isTabChecked(tabSaveToDb) && isSavedToDbActionValid() && !dbActionChecked) {
                MessageBox.Show(Resources.DownloadOptions_ClickedOkay_You_must_use_the_Check_button_to_indicate_that_the_SQL_script_has_been_executed___done_manually_and_it_will_check_the_database_to_confirm_);
                return;
            }

            RuleGroup ruGroup;
            // A new group is added to the shared list before its fields are written.
            if (rgroupToFind == null) {
                ruGroup = new RuleGroup();
                advancedSearchSettings.RuleGroups.Add(ruGroup);
            } else {
                ruGroup = rgroupToFind;
            }

            SaveWindowFieldsToRuleGroup(ruGroup);
            // OnLoad runs on the group after all fields and actions are set.
            ruGroup.OnLoad();

            // Setting DialogResult and closing lets the caller read RuleGroup; Cancel paths leave
            // it null.
            DialogResult = DialogResult.OK;

            Close();
        }

        private void SaveWindowFieldsToRuleGroup(RuleGroup ruleGroup) {
            try {
                SetDownloadFileTypes(ruleGroup);
                SetRegexRules(ruleGroup);
                SetOutputFileInfo(ruleGroup);

                // The action list is emptied first, so each Set method below finds no existing
                // action and builds a fresh one, and the order of these calls is the order actions
                // are appended. The removal branches then act on an already empty list.
                ruleGroup.DownloadActionsList.Clear();
                SetUnzipActionInfo(ruleGroup);
                SetSaveToDbActionInfo(ruleGroup);
                SetSaveMetaDataActionInfo(ruleGroup);
                SetPrependMetaDataActionInfo(ruleGroup);
                SetCopySavedFileActionInfo(ruleGroup);
                SetMoveEmailInfo(ruleGroup);
                SetMarkEmailAsDeletedInfo(ruleGroup);
                SetRunScriptActionInfo(ruleGroup);
                SetRunCommandLineActionInfo(ruleGroup);
                SetFileConversionInfo(ruleGroup);
                SetSharepointOptions(ruleGroup);
                SetPrintActionInfo(ruleGroup);
                // The name is written after all actions, and the field is assigned last, so
                // RuleGroup stays null if any step throws.
                ruleGroup.GroupName = tbGroupName.Text;
                this.ruleGroup = ruleGroup;
            } catch (Exception e) {
                log.Error(Resources.DownloadOptions_SaveWindowFieldsToRuleGroup_Failed_to_save_the_specific_settings_to_the_specified_RuleGroup_, e);
                throw e;
            }
        }

        private void SetPrintActionInfo(RuleGroup ruleGroup) {
            if (isTabChecked(printAction) && !String.IsNullOrWhiteSpace(txtPrinterName.Text)) {
                // ActivateLicense is called each time the print action is saved, before the action
                // is looked up or created.
                PrintAction.ActivateLicense();
                PrintAction printAction = (PrintAction)ruleGroup.getDownloadAction(DownloadActionType.Print);
                if (printAction == null) {
                    printAction = new PrintAction();
                    ruleGroup.DownloadActionsList.Add(printAction);
                }

                printAction.PrinterName = txtPrinterName.Text;
            } else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.Print);
                ruleGroup.DownloadActionsList.Remove(action);
            }
        }

        private void SetSharepointOptions(RuleGroup ruleGroup) {
            if (isTabChecked(tabOptions)) {
                UploadToSharepointAction action = (UploadToSharepointAction)ruleGroup.getDownloadAction(DownloadActionType.UploadToSharepoint);
                if (action == null) {
                    // A new action is filled and appended; the following call fills the same
                    // instance again. The folder prefix is only added when missing, so the second
                    // pass gives the same folder text.
                    action = setSharepointPlugin(null);
                    ruleGroup.DownloadActionsList.Add(action);
                }
                action = setSharepointPlugin(action);
            } else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.UploadToSharepoint);
                ruleGroup.DownloadActionsList.Remove(action);
            }
        }

        private ConversionDetail getConDetailFromListView(ListViewItem item) {
            // Throws KeyNotFoundException for a row that was never registered in conDetailDic.
            return conDetailDic[item];
        }

        private void SetFileConversionInfo(RuleGroup ruleGroup) {
            if (isTabChecked(tabSaveToPdf)) {
                DocConversionAction docConversionAction = (DocConversionAction)ruleGroup.getDownloadAction(DownloadActionType.DocConversion);
                if (docConversionAction == null) {
                    docConversionAction = new DocConversionAction();
                    ruleGroup.DownloadActionsList.Add(docConversionAction);
                }
                // Details are rebuilt from the list view rows in display order, so rows removed or
                // added in this dialog are reflected exactly.
                List<ConversionDetail> conDetails = new List<ConversionDetail>();
                foreach (ListViewItem item in con_format_listview.Items) {
                    conDetails.Add(getConDetailFromListView(item));
                }
                docConversionAction.ConversionDetails = conDetails;
                docConversionAction.DeleteFileAfterConversion = checkboxDocConDeleteFile.Checked;
            } else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.DocConversion);
                ruleGroup.DownloadActionsList.Remove(action);
            }
        }

        private bool isSavedToDbActionValid() {
            // Requires at least one template line and a selected datasource; the table text is
            // only checked against null.
            return sqlTemplateBox.Lines.Length != 0 && datasourceList.SelectedItem != null && tableList.Text != null;
        }

        private void SetSaveToDbActionInfo(RuleGroup ruleGroup) {
            if (isTabChecked(tabSaveToDb) && isSavedToDbActionValid()) {
                SaveToDbAction saveToDbAction = (SaveToDbAction)ruleGroup.getDownloadAction(DownloadActionType.SaveToDb);
                if (saveToDbAction == null) {
                    saveToDbAction = new SaveToDbAction();
                    ruleGroup.DownloadActionsList.Add(saveToDbAction);
                }
                saveToDbAction.SqlTemplates = sqlTemplateBox.Lines;
                // Safe to dereference here because isSavedToDbActionValid required a selected
                // item.
                saveToDbAction.SourceName = datasourceList.SelectedItem.ToString();
                saveToDbAction.TableName = tableList.Text;
            } else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.SaveToDb);
                ruleGroup.DownloadActionsList.Remove(action);
            }
        }

        private void SetPrependMetaDataActionInfo(RuleGroup ruleGroup) {
            // The insert-metadata action is only kept when its format text is non-empty; the
            // stored format is trimmed.
            if (isTabChecked(tabAddMetaData) && addIndexFormat.Text != string.Empty) {
                PrependMetaDataWithTextAction prependMetaDataWithTextAction =
                    ruleGroup.getDownloadAction(DownloadActionType.PrependMetaDataWithTextAction) as PrependMetaDataWithTextAction;
                if (prependMetaDataWithTextAction == null) {
                    prependMetaDataWithTextAction = new PrependMetaDataWithTextAction();
                    ruleGroup.DownloadActionsList.Add(prependMetaDataWithTextAction);
                }

                prependMetaDataWithTextAction.SeparateByNewLine = cbPrependAddSepLine.Checked;
                prependMetaDataWithTextAction.IndexFormat = addIndexFormat.Text.Trim();
                prependMetaDataWithTextAction.CsvEncoding = cbPrependCsvFormat.Checked;
            } else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.PrependMetaDataWithTextAction);

                ruleGroup.DownloadActionsList.Remove(action);
            }
        }

        private void SetCopySavedFileActionInfo(RuleGroup ruleGroup) {
            // The copy action is dropped without a message when the path is empty or does not name
            // an existing directory.
            if (isTabChecked(tabCopySavedFile) && txtCopyFile.Text.Length > 0 && Directory.Exists(txtCopyFile.Text)) {
                CopySavedFileAction copySavedFileAction = (CopySavedFileAction)ruleGroup.getDownloadAction(DownloadActionType.CopySaveFile);
                if (copySavedFileAction == null) {
                    copySavedFileAction = new CopySavedFileAction
                                              {
                                                  CopyPath = txtCopyFile.Text
                                              };
                    ruleGroup.DownloadActionsList.Add(copySavedFileAction);
                } else copySavedFileAction.CopyPath = txtCopyFile.Text;
            } else {
                CopySavedFileAction action =
                    (CopySavedFileAction)ruleGroup.getDownloadAction(DownloadActionType.CopySaveFile);

                ruleGroup.DownloadActionsList.Remove(action);
            }
        }
        private void SetMoveEmailInfo(RuleGroup ruleGroup) {
            // A folder must be chosen or typed; the account text is stored as the Email value,
            // possibly empty.
            if (isTabChecked(tabMoveMailAction) && moveEmailFolder.Text != null && moveEmailFolder.Text != string.Empty) {
                MoveEmailAction moveEmailAction =
                    ruleGroup.getDownloadAction(DownloadActionType.MoveEmail) as MoveEmailAction;
                if (moveEmailAction == null) moveEmailAction = new MoveEmailAction();

                moveEmailAction.Folder = moveEmailFolder.Text;
                moveEmailAction.Email = moveEmailAccount.Text;
                moveEmailAction.LeaveACopyOfTheOriginalEmail = leaveACopyOfEmail.Checked;

                // Appended unconditionally; after the list clear in SaveWindowFieldsToRuleGroup
                // the lookup above returns null, so one new action is added.
                ruleGroup.DownloadActionsList.Add(moveEmailAction);
            } else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.MoveEmail);
                if (action != null) {
                    ruleGroup.DownloadActionsList.Remove(action);
                }
            }
        }

        private void SetMarkEmailAsDeletedInfo(RuleGroup ruleGroup) {
            if (isTabChecked(tabMarkEmailAsDeleted)) {
                DeleteEmailAction markEmailAsDeletedInfo =
                    ruleGroup.getDownloadAction(DownloadActionType.DeleteEmail) as DeleteEmailAction;
                // The delete action carries no settings; the tick alone decides whether it exists.
                if (markEmailAsDeletedInfo == null) {
                    markEmailAsDeletedInfo = new DeleteEmailAction();
                    ruleGroup.DownloadActionsList.Add(markEmailAsDeletedInfo);
                }
            } else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.DeleteEmail);
                ruleGroup.DownloadActionsList.Remove(action);
            }
        }

        private void SetRunScriptActionInfo(RuleGroup ruleGroup) {
            // An empty script path drops the action even when the tab is ticked; arguments may be
            // empty.
            if (isTabChecked(runScriptActionTab) && execuatableFilenameBox.Text != string.Empty) {
                RunScriptAction runScriptAction =
                    ruleGroup.getDownloadAction(DownloadActionType.RunScript) as RunScriptAction;
                if (runScriptAction == null) {
                    runScriptAction = new RunScriptAction();
                    ruleGroup.DownloadActionsList.Add(runScriptAction);
                }

                runScriptAction.Script = execuatableFilenameBox.Text;
                runScriptAction.ScriptArgs = execuatableArgsBox.Text;
            } else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.RunScript);

                ruleGroup.DownloadActionsList.Remove(action);
            }
        }

        private void SetRunCommandLineActionInfo(RuleGroup ruleGroup) {
            // Same rule as the script action: the command text must be non-empty, arguments are
            // optional.
            if (isTabChecked(runCommandLineActionTab) && tbCommand.Text != string.Empty) {
                RunCommandLineAction runScriptAction =
                    ruleGroup.getDownloadAction(DownloadActionType.RunCommandLine) as RunCommandLineAction;
                if (runScriptAction == null) {
                    runScriptAction = new RunCommandLineAction();
                    ruleGroup.DownloadActionsList.Add(runScriptAction);
                }

                runScriptAction.Command = tbCommand.Text;
                runScriptAction.CommandArgs = tbCommandArgs.Text;
            }
            else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.RunCommandLine);

                ruleGroup.DownloadActionsList.Remove(action);
            }
        }

        private void SetUnzipActionInfo(RuleGroup ruleGroup) {
            if (isTabChecked(unzipFilesActionTab)) {
                UnzipFilesAction unzipFilesAction =
                    ruleGroup.getDownloadAction(DownloadActionType.UnzipFiles) as UnzipFilesAction;
                if (unzipFilesAction == null) {
                    unzipFilesAction = new UnzipFilesAction();
                    ruleGroup.DownloadActionsList.Add(unzipFilesAction);
                }

                unzipFilesAction.RunAllRules = cbRunAllRulesUnzip.Checked;
                unzipFilesAction.ShouldDeleteZipFile = cbRemoveZipAfterSave.Checked;
                unzipFilesAction.PreserveDirStructure = cbPreserveDirStructure.Checked;
                // Each line of the filter box becomes one filter entry.
                unzipFilesAction.FilesFilter = rtbUnzipFilters.Lines;
            } else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.UnzipFiles);

                if (action != null)
                    ruleGroup.DownloadActionsList.Remove(action);
            }
        }

        private void SetSaveMetaDataActionInfo(RuleGroup ruleGroup) {
            // An empty format drops the metadata-file action; the kept format is trimmed of
            // surrounding spaces.
            if (isTabChecked(saveMetaDataActionTab) && tbMetaDataIndexFormat.Text != string.Empty) {
                SaveMetaDataAction saveMetaDataAction =
                    ruleGroup.getDownloadAction(DownloadActionType.SaveMetaDataAction) as SaveMetaDataAction;
                if (saveMetaDataAction == null) {
                    saveMetaDataAction = new SaveMetaDataAction();
                    ruleGroup.DownloadActionsList.Add(saveMetaDataAction);
                }

                saveMetaDataAction.IndexFormat = tbMetaDataIndexFormat.Text.Trim();
                saveMetaDataAction.CsvEncoding = cbMetaDataCsvFormat.Checked;
            } else {
                DownloadAction action = ruleGroup.getDownloadAction(DownloadActionType.SaveMetaDataAction);

                ruleGroup.DownloadActionsList.Remove(action);
            }
        }

        private void SetOutputFileInfo(RuleGroup ruleGroup) {
            ruleGroup.OutputFilenameConvention = tbFilenameFormat.Text;

            // One trailing separator is stripped, e.g. "C:\Out\" becomes "C:\Out". Writing back to
            // the box raises txtSaveLocation_TextChanged, which rechecks the folder status.
            if (txtSaveLocation.Text.Length > 0) {
                if (txtSaveLocation.Text.EndsWith(Path.DirectorySeparatorChar + string.Empty))
                    txtSaveLocation.Text = txtSaveLocation.Text.Substring(0, txtSaveLocation.Text.Length - 1);
            }

            // ClickedOkay already required an existing directory, so the text is non-empty here
            // and GetFullPath turns a relative path into an absolute one.
            ruleGroup.OutputFolder = Path.GetFullPath(txtSaveLocation.Text);
            ruleGroup.SaveTextBody = cbSaveTextBody.Checked;
        }

        private void SetRegexRules(RuleGroup ruleGroup) {
            // Rules are rebuilt from scratch each save; nothing from the previous list is kept.
            ruleGroup.RegexRulesList.Clear();

            try {
                // Only ticked header boxes contribute, each with its text box content as the
                // pattern; an unticked box drops its filter even if text remains.
                List<EMailRule> headerList = new List<EMailRule>();

                if (cbEmailSender.Checked) {
                    headerList.Add(new EMailRule(RuleFilterType.SenderMatches, emailSenderTextBox.Text));
                }
                if (cbEmailRecipient.Checked) {
                    headerList.Add(new EMailRule(RuleFilterType.RecipientMatches, emailRecipientTextBox.Text));
                }
                if (cbMessageId.Checked) {
                    headerList.Add(new EMailRule(RuleFilterType.MessageIdMatches, tbMessageId.Text));
                }
                if (cbEmailSubject.Checked) {
                    headerList.Add(new EMailRule(RuleFilterType.SubjectMatches, emailSubjectTextBox.Text));
                }
                if (cbEmailMsgBody.Checked) {
                    headerList.Add(new EMailRule(RuleFilterType.MessageBodyMatches, emailMsgBodyTextBox.Text));
                }


                // The header rules are always wrapped in exactly one All or Any rule, even when
                // the list is empty, which is the shape PopulateRegexRules reads back.
                if (allHeadersMatch.Checked)
                    ruleGroup.RegexRulesList.Add(new EMailRule(RuleFilterType.AllHeadersMatch, headerList));
                else
                    ruleGroup.RegexRulesList.Add(new EMailRule(RuleFilterType.AnyHeaderMatches, headerList));
                ruleGroup.AllMailHeadersCheck = allHeadersMatch.Checked;

                if (cbBeforeDate.Checked) {
                    // The date is stored as text in "yyyy-MM-dd" with en-US culture, e.g. 9
                    // February 2013 becomes "2013-02-09".
                    ruleGroup.RegexRulesList.Add(new EMailRule(RuleFilterType.ReceivedOnOrBefore,
                                                            dateTimePicker6.Value.ToString(dateTimePicker6.CustomFormat,
                                                                                            CultureInfo
                                                                                                .CreateSpecificCulture
                                                                                                ("en-US")))
                    );
                }

                if (cbAfterDate.Checked) {
                    ruleGroup.RegexRulesList.Add(new EMailRule(RuleFilterType.ReceivedOnOrAfter,
                                                            dateTimePicker5.Value.ToString(dateTimePicker6.CustomFormat,
                                                                                            CultureInfo
                                                                                                .CreateSpecificCulture
                                                                                                ("en-US"))
                    ));
                }

                // These three filters are added only when their text is non-empty; there are no
                // checkboxes for them.
                if (filenameFilterTextBox.Text.Length > 0) {
                    ruleGroup.RegexRulesList.Add(new EMailRule(RuleFilterType.HasAttachmentsWithFilenameLike, filenameFilterTextBox.Text));
                }

                if (moveEmailAccount.Text.Length > 0) {
                    ruleGroup.RegexRulesList.Add(new EMailRule(RuleFilterType.EmailAccountMatches, moveEmailAccount.Text));
                }

                if (emailFolderTextBox.Text.Length > 0) {
                    ruleGroup.RegexRulesList.Add(new EMailRule(RuleFilterType.EmailFolderMatches, emailFolderTextBox.Text));
                }
            } catch (Exception e) {
                // On failure only a message is shown; rules added before the error remain in the
                // list and saving continues.
                MessageBox.Show(Resources.DownloadOptions_SetRegexRules_Failed_to_set_RegexRules__n_ + e.Message);
            }
        }


        private void SetDownloadFileTypes(RuleGroup ruleGroup) {
            // Cleared first, then one bit ORed in per ticked box, e.g. Images and Office ticked
            // gives FilesImages | FilesOffice.
            ruleGroup.DownloadFileType = 0;

            if (cbListAllAttachments.Checked) {
                ruleGroup.DownloadFileType |= DownloadFileType.All;
            }
            if (cbListImages.Checked) {
                ruleGroup.DownloadFileType |= DownloadFileType.FilesImages;
            }
            if (cbListTxtHtml.Checked) {
                ruleGroup.DownloadFileType |= DownloadFileType.FilesTxtHtml;
            }
            if (cbListOffice.Checked) {
                ruleGroup.DownloadFileType |= DownloadFileType.FilesOffice;
            }

            // The Other bit is only set inside SetDownloadFiletypeOtherList. When the box is
            // unticked, the stored other-types list is left as it was and only the bit stays
            // clear.
            if (cbListOtherFileTypes.Checked) {
                SetDownloadFiletypeOtherList(ruleGroup);
            }
        }


        /// <summary>
        /// Splits the comma list into DownloadFileTypeOtherList and sets the Other bit when the
        /// input is non-empty. Any error is reported by a message and leaves the list partly
        /// filled.
        /// </summary>
        private void SetDownloadFiletypeOtherList(RuleGroup ruleGroup) {
            try {
                ICollection<string> filetypeList = ruleGroup.DownloadFileTypeOtherList;
                string filetypeListInput = tbListOtherFiletypes.Text;
                int index = -1;
                if (filetypeListInput == string.Empty || !cbListOtherFileTypes.Checked) {
                    filetypeList.Clear();

                    return;
                }
                filetypeList.Clear();
                // Example: "pdf,zip,xml" adds "pdf", then "zip", and leaves "xml" for the last
                // step. A comma at position 0 ends the loop, so ",pdf" is kept as one entry.
                while ((index = filetypeListInput.IndexOf(",")) > 0) {
                    filetypeList.Add(filetypeListInput.Substring(0, index));
                    filetypeListInput = filetypeListInput.Substring(index + 1);
                }

                // Pipe characters are removed only from the last piece; an empty last piece, as in
                // "pdf,", is not added.
                filetypeListInput = filetypeListInput.Replace("|", string.Empty); // remove pipe char
                if (filetypeListInput != string.Empty)
                    filetypeList.Add(filetypeListInput);

                ruleGroup.DownloadFileType |= DownloadFileType.Other;
            } catch (Exception) {
                MessageBox.Show(Resources.DownloadOptions_SetDownloadFiletypeOtherList_An_error_occurred_when_setting_the_download_file_type_);
            }
        }

        /// <summary>
        /// Inverse of the split above: joins entries with commas and no spaces, e.g. ["pdf","zip"]
        /// gives "pdf,zip".
        /// </summary>
        private string BuildFiletypeListText(ICollection<string> filetypeList) {
            string listText = string.Empty;
            foreach (string filetype in filetypeList) {
                if (listText != string.Empty)
                    listText += ",";
                listText += filetype;
            }
            return listText;
        }

        private void ClickedCancel(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// These handlers only tick their checkbox when text is typed; clearing the text does not
        /// untick it.
        /// </summary>
        private void TbEmailSenderTextChanged(object sender, EventArgs e) {
            if (emailSenderTextBox.Text.Length > 0) {
                cbEmailSender.Checked = true;
            }
        }

        private void TbEmailRecipientTextChanged(object sender, EventArgs e) {
            if (emailRecipientTextBox.Text.Length > 0) {
                cbEmailRecipient.Checked = true;
            }
        }

        private void tbMessageId_TextChanged(object sender, EventArgs e) {
            if (tbMessageId.Text.Length > 0) {
                cbMessageId.Checked = true;
            }
        }

        private void TbEmailSubjectTextChanged(object sender, EventArgs e) {
            if (emailSubjectTextBox.Text.Length > 0) {
                cbEmailSubject.Checked = true;
            }
        }

        private void TbEmailMsgBodyTextChanged(object sender, EventArgs e) {
            if (emailMsgBodyTextBox.Text.Length > 0) {
                cbEmailMsgBody.Checked = true;
            }
        }

        /// <summary>
        /// Any value change ticks the Before filter, including changes made while loading a stored
        /// rule.
        /// </summary>
        private void dateTimePicker6_ValueChanged(object sender, EventArgs e) {
            cbBeforeDate.Checked = true;
        }

        private void dateTimePicker5_ValueChanged(object sender, EventArgs e) {
            cbAfterDate.Checked = true;
        }

        private void ClickedSelectFilenameFormat(object sender, EventArgs e) {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK) {
                txtSaveLocation.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void OpenSaveLocation(object sender, EventArgs e) {
            // Opens the typed folder in Explorer without checking that it exists first.
            Process.Start("explorer.exe", txtSaveLocation.Text);
        }

        /// <summary>
        /// Revalidates on every keystroke so the OK button follows the current name.
        /// </summary>
        private void tbGroupName_TextChanged(object sender, EventArgs e) {
            CheckRuleName();
        }

        /// <summary>
        /// OK is enabled only when the trimmed name is non-empty, the filename format is non-empty
        /// and, in Create mode, no group already has the trimmed name. With several faults only the
        /// first in the order empty name, duplicate, empty format is shown.
        /// </summary>
        private bool CheckRuleName() {
            bool nameDuplicate = mode == Mode.Create && findRuleGroup(advancedSearchSettings.RuleGroups, tbGroupName.Text.Trim()) != null;
            bool hasNullName = tbGroupName.Text.Trim().Length == 0;
            bool hasNullFilenameFormat = tbFilenameFormat.Text.Trim().Length == 0;
            if (!nameDuplicate && !hasNullName && !hasNullFilenameFormat) {
                btnOk.Enabled = true;
                errorDescriptionLabel.Text = Resources.FilenameHelpPopup_GenerateNameButtonClicked_OK__Generate________;
                errorDescriptionLabel.ForeColor = Color.Black;
                return true;
            }
            if (hasNullName) {
                errorDescriptionLabel.Text = Resources.DownloadOptions_ClickedFilenameHelp_Rule_Name_must_not_be_empty;
            } else if (nameDuplicate) {
                errorDescriptionLabel.Text = Resources.DownloadOptions_ClickedFilenameHelp_Rule_Name_must_be_unique;
            } else if (hasNullFilenameFormat) {
                errorDescriptionLabel.Text = Resources.DownloadOptions_ClickedFilenameHelp_Filename_Format_must_not_be_empty;
            }

            errorDescriptionLabel.ForeColor = Color.Red;
            btnOk.Enabled = false;
            return false;
        }

        private void tbListOtherFiletypes_TextChanged(object sender, EventArgs e) {
            // Ticks the Other box while there is text and unticks it when the text is cleared.
            cbListOtherFileTypes.Checked = tbListOtherFiletypes.Text.Length > 0;
        }

        /// <summary>
        /// Wired to the filename format TextChanged: after validation it shows a preview built from
        /// sample states and placeholder sender, subject and filename values, with ".ext" appended.
        /// </summary>
        private void ButtonGenerateFilenameClick(object sender, EventArgs e) {
            if (CheckRuleName()) {
                TransientState state = TransientState.getSampleState();
                BaseState bstate = BaseState.getSampleState();

                errorDescriptionLabel.Text = Resources.Generate_name_as_Filename__ +
                                             advancedSearchSettings.GetFullyQualifiedFilename(bstate, state, "sender", "subject of the email", 
                                             "filename", string.Empty, tbFilenameFormat.Text) +
                                             ".ext";
          }
        }
        /// <summary>
        /// Opens the help popup with true; the other help buttons pass false through openHelper.
        /// </summary>
        private void buttonFilenameHelp_Click(object sender, EventArgs e) {
            FilenameHelpPopup popup = new FilenameHelpPopup(true);
            popup.ShowDialog();
        }
        private void openHelper() {
            FilenameHelpPopup popup = new FilenameHelpPopup(false);
            popup.ShowDialog();
        }
        private void helpMeFormatLink(object sender, EventArgs e) {
            openHelper();
        }
        private void buttonModifyMetaDataActionClick(object sender, EventArgs e) {
            // Restores the default metadata-file field list from resources.
            tbMetaDataIndexFormat.Text = Resources.RuleFilterOptions_btnMetaIndexInfo_Click_Filename_MetaFilename_From_email_To_email_SentDateTime_yyyyMMdd_hh_mm_ss_Subject_Subject_Size_Size_TotalAttachments_TotalAttachments_OriginalFilename_OriginalFilename_;
        }

        /// <summary>
        /// Despite its name, this handles checkedListBox1.ItemCheck, which fires before the tick
        /// changes, so the new state is taken from e.NewValue rather than from the list.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, ItemCheckEventArgs e) {
            AddOrRemoveTabPage(e.Index, e.NewValue);
            SetVisible();
        }
        /// <summary>
        /// A ticked action adds its page if missing and selects it; an unticked one removes the
        /// page. The index comes from tabsMap order.
        /// </summary>
        private void AddOrRemoveTabPage(int index, CheckState ch) {
            TabPage page = GetTabByIndex(index);

            if (ch == CheckState.Checked) {
                if (!tabControl1.TabPages.Contains(page)) {
                    tabControl1.TabPages.Add(page);
                }
                tabControl1.SelectedTab = page;
            } else if (ch == CheckState.Unchecked && tabControl1.TabPages.Contains(page)) {
                tabControl1.TabPages.Remove(page);
            }
        }
        /// <summary>
        /// Shows the tab area only while it holds at least one page.
        /// </summary>
        private void SetVisible() {
            if(tabControl1.TabPages.Count == 0 && tabControl1.Visible == true) {
                tabControl1.Visible = false;
            }
            else if(tabControl1.TabPages.Count > 0 && tabControl1.Visible == false) {
                tabControl1.Visible = true;
            }
        }

        private TabPage GetTabByIndex(int i) {
            // Returns null for an index past the end of tabsMap.
            if (i >= tabsMap.Count)
                return null;
            return (TabPage)tabsMap[i];
        }

        private void checkedListBox1_SelectedIndexChanged(object sender, EventArgs e) {

        }

        private void tabControl1_Selected(object sender, TabControlEventArgs e) {
            // Clears the list selection whenever a tab is selected.
            checkedListBox1.SelectedItem = null;
        }

        private void buttonFilenameHelpClick(object sender, EventArgs e) {
            openHelper();
        }

        private void cbEmailMsgBody_CheckedChanged(object sender, EventArgs e) {

        }

        private void txtSaveLocation_TextChanged(object sender, EventArgs e) {
            // Refreshes the status line on each edit of the output folder.
            CheckForOutputFolderStatus();
        }

        /// <summary>
        /// Shows either the OK status in black or the problem in red, and returns whether the
        /// folder can be used.
        /// </summary>
        private bool CheckForOutputFolderStatus() {
            string message = checkFolderStatus();
            if (message == null) {
                errorDescriptionLabel.ForeColor = Color.Black;
                errorDescriptionLabel.Text = Resources.DownloadOptions_CheckForOutputFolderStatus_Output_Folder_Status_OK;
                return true;
            }
            errorDescriptionLabel.ForeColor = Color.Red;
            errorDescriptionLabel.Text = message;
            return false;
        }

        /// <summary>
        /// Returns null when the folder exists and is writable, otherwise the message for the first
        /// failed check.
        /// </summary>
        private string checkFolderStatus() {
            if (!Directory.Exists(txtSaveLocation.Text))
                return Resources.DownloadOptions_CheckForOutputFolderStatus_Directory_does_not_exist_;

            if (!SettingsManager.IsFolderWritable(txtSaveLocation.Text))
                return Resources.DownloadOptions_CheckForOutputFolderStatus_Cannot_write_to_directory_;
            return null;
        }

        private void cbListOtherFileTypes_CheckedChanged(object sender, EventArgs e) {

        }

        private void btnEmailAccountInfo_Click(object sender, EventArgs e) {
            // Retargets the shared picker dialog to this field before showing it modally.
            detailFieldList.setTextBox(moveEmailAccount);
            detailFieldList.ShowDialog();
        }

        private void filenameFilterTextBoxRefreshBtn_Click(object sender, EventArgs e) {
            detailFieldList.setTextBox(filenameFilterTextBox);
            detailFieldList.ShowDialog();
        }

        private void btnEmailFolderInfo_Click(object sender, EventArgs e) {
            detailFieldList.setTextBox(emailFolderTextBox);
            detailFieldList.ShowDialog();
        }

        private void emailSenderTextBoxRefreshBtn_Click(object sender, EventArgs e) {
            detailFieldList.setTextBox(emailSenderTextBox);
            detailFieldList.ShowDialog();
        }

        private void emailRecipientTextBoxRefreshBtn_Click(object sender, EventArgs e) {
            detailFieldList.setTextBox(emailRecipientTextBox);
            detailFieldList.ShowDialog();
        }

        private void tbMessageIdRefreshBtn_Click(object sender, EventArgs e) {
            detailFieldList.setTextBox(tbMessageId);
            detailFieldList.ShowDialog();
        }

        private void emailSubjectTextBoxRefreshBtn_Click(object sender, EventArgs e) {
            detailFieldList.setTextBox(emailSubjectTextBox);
            detailFieldList.ShowDialog();
        }

        private void emailMsgBodyTextBoxRefreshBtn_Click(object sender, EventArgs e) {
            detailFieldList.setTextBox(emailMsgBodyTextBox);
            detailFieldList.ShowDialog();
        }

        private void moveEmailFolder_DropDown(object sender, EventArgs e) {
            // Folders are loaded only for an account that is in the list, and only once while the
            // folder list is empty. They are sorted by name; a failure shows its message and
            // leaves the list empty.
            if (moveEmailAccount.Items.Contains(moveEmailAccount.Text)) {
                if (moveEmailFolder.Items.Count == 0) {
                    try {
                        List<string> temp = settingsManager.GetFolders(moveEmailAccount.Text);
                        temp.Sort();
                        foreach (string folder in temp) {
                            moveEmailFolder.Items.Add(folder);
                        }

                    } catch (Exception ex) {
                        MessageBox.Show("Invalid Folders:" + ex.Message);
                    }
                }
            } else
                MessageBox.Show("Specified Email is not valid.");
        }

        private void moveEmailAccount_SelectedValueChanged(object sender, EventArgs e) {
            clearMoveEmailFolder();
        }

        private void moveEmailAccount_TextChanged(object sender, EventArgs e) {
            clearMoveEmailFolder();
        }

        /// <summary>
        /// Runs on every account change, so the folder list is reloaded for the new account on the
        /// next drop-down. It also unticks the action at position 3 of checkedListBox1, which is
        /// whichever tabsMap entry was added fourth under the current license.
        /// </summary>
        private void clearMoveEmailFolder() {
            moveEmailFolder.Items.Clear();
            moveEmailFolder.Text = string.Empty;
            checkedListBox1.SetItemCheckState(3, CheckState.Unchecked);
        }

        private void btnDeleteEmailHelp_Click(object sender, EventArgs e) {
            try {
                // Any error while opening the help link is ignored.
                Process.Start(HelpLinks.GetDeleteEmailHelpUrl());
            } catch (Exception) {
            }
        }

        private void btnCopyFileBrowse_Click(object sender, EventArgs e) {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK) {
                txtCopyFile.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void btnCopyFileView_Click(object sender, EventArgs e) {
            Process.Start("explorer.exe", txtCopyFile.Text);
        }

        private void btnCommandInfo_Click(object sender, EventArgs e) {
            openHelper();
        }

        private void btnRegexInfo_Click(object sender, EventArgs e) {
            openHelper();
        }

        private void buttonRegexReset_Click(object sender, EventArgs e) {
            // Restores the default insert-metadata format from resources.
            addIndexFormat.Text = Resources.FilenameHelpPopup_InitializeComponent_Click__sender__subject__message__attachmentsSavePath__;
        }

        /// <summary>
        /// Changing the datasource invalidates the database check and reloads the table names; if
        /// loading fails the table list stays empty and only a warning is logged.
        /// </summary>
        private void datasourceList_SelectedIndexChanged(object sender, EventArgs e) {
            setDbActionToInvalid();
            DatabaseSource source = getSelectedDatabaseSource();
            if (source != null) {
                tableList.Items.Clear();
                try {
                    tableList.Items.AddRange(DatabaseFactory.INSTANCE.GetTables(source));
                } catch (Exception ex) {
                    log.Warn(Resources.RuleFilterOptions_datasourceList_Failed_to_load_tables, ex);
                }
            }
        }

        private DatabaseSource getSelectedDatabaseSource() {
            object selected = datasourceList.SelectedItem;
            if (selected != null) {
                // Names in the combo box were copied from the dataSources keys in the constructor,
                // so the lookup key exists.
                return advancedSearchSettings.DbConfig.dataSources[selected.ToString()];
            }
            return null;
        }

        private static bool IsValidTableName(string tableName) {
            // Allows only word characters, '.', '$' and '#', e.g. "dbo.Mail_Log" passes and "a b"
            // or "x;y" fail. The name is concatenated into the statement text below.
            return !string.IsNullOrEmpty(tableName) && Regex.IsMatch(tableName, @"^[\w.$#]+$");
        }

        private void btnCreateSql_Click(object sender, EventArgs e) {
            if (MessageBox.Show(Resources.RuleFilterOptions_btnCreateSql_Click_Confirm, Resources.RuleFilterOptions_btnCreateSql_Click_Confirm_Title, MessageBoxButtons.YesNo) == DialogResult.Yes) {
                // The second question decides whether the created table and the generated template
                // include an id column.
                bool withIdColumn = MessageBox.Show(Resources.RuleFilterOptions_btnCreateSql_Click_IdColumn, Resources.RuleFilterOptions_btnCreateSql_Click_IdColumn_Title, MessageBoxButtons.YesNo) == DialogResult.Yes;
                DatabaseSource source = getSelectedDatabaseSource();
                if (source == null) {
                    MessageBox.Show(Resources.RuleFilterOptions_No_datasource_selected);
                    return;
                }
                if (!IsValidTableName(tableList.Text)) {
                    MessageBox.Show("The table name may only contain letters, digits, '_', '.', '$' and '#'.");
                    return;
                }
                using (OdbcConnection connection = source.getOdbcConnection()) {
                    try {
                        OdbcCommand command = connection.CreateCommand();
                        // Two cleanup statements from resources run first with the table name
                        // spliced in; their failures are only logged at debug level and the flow
                        // continues.
                        command.CommandText = Resources.RuleFilterOptions_Sql_FirstCleanup + tableList.Text + Resources.RuleFilterOptions_Sql_StatementEnd;
                        command.ExecuteNonQuery();
                    } catch (Exception ex) {
                        log.Debug(Resources.RuleFilterOptions_btnCreateSql_Click_First_cleanup_failed, ex);
                    }
                    // Before each later statement the connection is opened again if it is not
                    // open.
                    if (connection.State != ConnectionState.Open) {
                        connection.Open();
                    }
                    try {
                        OdbcCommand command = connection.CreateCommand();
                        command.CommandText = Resources.RuleFilterOptions_Sql_SecondCleanup + tableList.Text + Resources.RuleFilterOptions_Sql_StatementEnd;
                        command.ExecuteNonQuery();
                    } catch (Exception ex) {
                        log.Debug(Resources.RuleFilterOptions_btnCreateSql_Click_Second_cleanup_failed, ex);
                    }
                    if (connection.State != ConnectionState.Open) {
                        connection.Open();
                    }
                    try {
                        OdbcCommand command = connection.CreateCommand();
                        // Table creation failure stops the process with a message, so no template
                        // is generated.
                        command.CommandText = Resources.RuleFilterOptions_Sql_CreateTable + tableList.Text + Resources.RuleFilterOptions_Sql_CreateTable_Columns +
                                              (withIdColumn ? Resources.RuleFilterOptions_Sql_CreateTable_IdColumn : string.Empty) + Resources.RuleFilterOptions_Sql_CreateTable_End;
                        command.ExecuteNonQuery();
                    } catch (Exception ex) {
                        log.Error(Resources.RuleFilterOptions_btnCreateSql_Click_Create_table_failed, ex);
                        MessageBox.Show(Resources.RuleFilterOptions_btnCreateSql_Click_Create_table_failed_message + ex.Message, Resources.RuleFilterOptions_btnCreateSql_Click_Create_table_failed_title);
                        return;
                    }
                    if (connection.State != ConnectionState.Open) {
                        connection.Open();
                    }
                    try {
                        OdbcCommand command = connection.CreateCommand();
                        command.CommandText = Resources.RuleFilterOptions_Sql_FinalStatement + tableList.Text + Resources.RuleFilterOptions_Sql_FinalStatement_End;
                        command.ExecuteNonQuery();
                    } catch (Exception ex) {
                        log.Error(Resources.RuleFilterOptions_btnCreateSql_Click_Final_statement_failed, ex);
                        MessageBox.Show(Resources.RuleFilterOptions_btnCreateSql_Click_Final_statement_failed_message + ex.Message, Resources.RuleFilterOptions_btnCreateSql_Click_Final_statement_failed_title);
                        return;
                    }
                }
                // After every statement has run, the template box is filled with a generated
                // insert template matching the id column choice; this raises TextChanged and marks
                // the action unchecked until Check Database succeeds.
                MessageBox.Show(Resources.RuleFilterOptions_btnCreateSql_Click_Table_created);
                sqlTemplateBox.Text = Resources.RuleFilterOptions_SqlTemplate_Start + (withIdColumn ? Resources.RuleFilterOptions_SqlTemplate_IdColumn : string.Empty) +
                                      Resources.RuleFilterOptions_SqlTemplate_Values + (withIdColumn ? Resources.RuleFilterOptions_SqlTemplate_IdValue : string.Empty) +
                                      Resources.RuleFilterOptions_SqlTemplate_End;
            }
        }

        private void btnCheckDb_Click(object sender, EventArgs e) {
            DatabaseSource source = getSelectedDatabaseSource();
            if (source == null) {
                MessageBox.Show(Resources.RuleFilterOptions_No_datasource_selected);
                return;
            }
            try {
                TransientState state = TransientState.getSampleState();
                BaseState bstate = BaseState.getSampleState();
                // Runs the templates against the selected datasource with sample states and
                // placeholder values; more than zero affected rows marks the action checked,
                // otherwise or on error it stays unchecked.
                string[] templates = SaveToDbAction.FormatTemplatesForExecution(sqlTemplateBox.Lines);
                if (SaveToDbAction.ExecuteSqlTemplates(source, templates, tableList.Text, "sender", "subject of the email", "filename", "folder", state, false, bstate) > 0) {
                    MessageBox.Show(Resources.RuleFilterOptions_btnCheckDb_Click_Success);
                    setDbActionToValid();
                } else {
                    MessageBox.Show(Resources.RuleFilterOptions_btnCheckDb_Click_No_rows);
                    setDbActionToInvalid();
                }
            } catch (Exception ex) {
                log.Error(Resources.RuleFilterOptions_btnCheckDb_Click_Failed, ex);
                MessageBox.Show(Resources.RuleFilterOptions_btnCheckDb_Click_Failed_message + ex.Message);
                setDbActionToInvalid();
            }
        }

        private void btnSqlTemplateInfo_Click(object sender, EventArgs e) {
            FilenameHelpPopup popup = new FilenameHelpPopup(false);
            popup.ShowDialog();
        }

        private void tableList_SelectedIndexChanged(object sender, EventArgs e) {
            // Any table change requires a new database check.
            setDbActionToInvalid();
        }

        private void sqlTemplateBox_TextChanged(object sender, EventArgs e) {
            setDbActionToInvalid();
        }

        private void setDbActionToValid() {
            dbActionChecked = true;
            // The Check button is disabled while the current configuration counts as checked, and
            // enabled again by setDbActionToInvalid.
            btnCheckDb.Enabled = false;
        }

        private void setDbActionToInvalid() {
            dbActionChecked = false;
            btnCheckDb.Enabled = true;
        }

        private void cbUploadType_SelectedIndexChanged(object sender, EventArgs e) {
            // The credential fields are editable only when a type other than "None" is chosen.
            bool enable = cbUploadType.Text != "None";
            txtPassword.Enabled = txtUsername.Enabled = enable;
        }

        /// <summary>
        /// Creates an action when passed null, otherwise overwrites the given one, and copies the
        /// upload fields into it. The password is read from the SecureString and stored encrypted.
        /// </summary>
        private UploadToSharepointAction setSharepointPlugin(UploadToSharepointAction action) {
            if (action == null) {
                action = new UploadToSharepointAction();
            }
            action.CredType = cbUploadType.Text;
            action.CredUsername = txtUsername.Text;
            action.CredPassword = EncryptionUtils.EncryptStringAES(Base.SecureStringToString(txtPassword.SecureText), EncryptionUtils._ss);
            action.SharepointSite = txtSite.Text;
            // Adds the configured folder prefix only when missing, e.g. "Docs" becomes prefix +
            // "Docs", while text already starting with the prefix is kept as is.
            action.Folder = txtSharepointFolder.Text.StartsWith(Resources.UploadToSharepoint_Folder_Prefix) ? txtSharepointFolder.Text : Resources.UploadToSharepoint_Folder_Prefix + txtSharepointFolder.Text;
            action.OverwriteFiles = cbOverwrite.Checked;
            return action;
        }

        private void btnTestConnection_Click(object sender, EventArgs e) {
            // Tests a temporary action built from the current fields; it is not added to any
            // group.
            UploadToSharepointAction action = setSharepointPlugin(null);
            try {
                action.TestConnection();
                MessageBox.Show(Resources.RuleFilterOptions_btnTestConnection_Click_Connection_succeeded);
            } catch (Exception ex) {
                log.Warn(Resources.RuleFilterOptions_btnTestConnection_Click_Connection_failed, ex);
                MessageBox.Show(Resources.RuleFilterOptions_btnTestConnection_Click_Connection_failed_message + ex.Message);
            }
        }

        private void btnDeleteFile_Click(object sender, EventArgs e) {
            // Each removed row is also removed from conDetailDic so the map holds only visible
            // rows.
            foreach (ListViewItem item in con_format_listview.SelectedItems) {
                conDetailDic.Remove(item);
                con_format_listview.Items.Remove(item);
            }
        }

        /// <summary>
        /// Opens the dialog prefilled with the first selected row's detail. On OK a new row built
        /// from the dialog is appended; the selected row is not removed here.
        /// </summary>
        private void btnEditFileConversion_Click(object sender, EventArgs e) {
            if (con_format_listview.SelectedItems.Count > 0) {
                ConversionDetail detail = getConDetailFromListView(con_format_listview.SelectedItems[0]);
                DocConversionDialog dialog = new DocConversionDialog(con_format_listview.Items, licenseData, detail);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    ListViewItem item = getConverionDetailFromDialog(dialog);
                    con_format_listview.Items.Add(item);
                }
            }
        }

        private void btnAddFileConversion_Click(object sender, EventArgs e) {
            // The dialog receives the current rows and the license.
            DocConversionDialog dialog = new DocConversionDialog(con_format_listview.Items, licenseData);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                ListViewItem item = getConverionDetailFromDialog(dialog);
                con_format_listview.Items.Add(item);
            }
        }

        private ListViewItem getConverionDetailFromDialog(DocConversionDialog dialog) {
            ConversionDetail detail = new ConversionDetail();
            detail.ConvertFromType = dialog.getConvertFrom();
            detail.ConvertToType = dialog.getConvertTo();
            detail.SaveFilenameFormat = dialog.getSaveAsText();
            // The dialog's run-rules text is parsed with Boolean.Parse, so it must be "True" or
            // "False"; the row shows the same text. Security settings are kept only in the detail,
            // not in the row.
            detail.RunRules = Boolean.Parse(dialog.getRunRules());
            detail.Security = dialog.getPasswordDetail();
            ListViewItem item = new ListViewItem(new[] { dialog.getConvertFrom(), dialog.getConvertTo(), dialog.getSaveAsText(), dialog.getRunRules() });
            // Registers the new row before it is returned, so the caller only has to add it to the
            // list view.
            conDetailDic.Add(item, detail);
            return item;
        }

        private void printerSettingsButton_Click(object sender, EventArgs e) {
            PrintDialog pd = new PrintDialog();
            if (pd.ShowDialog() == DialogResult.OK) {
                // Only the printer name is kept; other settings chosen in the dialog are not
                // stored.
                txtPrinterName.Text = pd.PrinterSettings.PrinterName;
            }
        }
    }


}
