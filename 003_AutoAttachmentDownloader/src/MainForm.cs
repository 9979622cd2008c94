/*
 * A Windows Forms dialog for adding, editing or cloning one rule group in the advanced search
 * settings: its mail filters, extractions, file types, output folder, filename pattern and
 * download actions. The constructor puts a deep clone of the chosen group, or a new group, into
 * excludeRuleGroup. The filter and action view models edit that working copy through a shared set
 * of control bindings. On save the form checks the input and applies the UI once to a throwaway
 * group. It then applies it to the matching or newly added group in the settings list and closes
 * with DialogResult.OK. Other handlers keep the status label, the visible tabs and inserted
 * extraction variables in step with the user's edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using AutoAttachmentDownloader;
using log4net;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using MailAttachmentDownloaderApi;

public sealed partial class MainForm : Form
{
	/// <summary>
	/// One logger shared by every MainForm instance; LoadRuleGroup and ApplyToRuleGroup log caught
	/// exceptions here before rethrowing them.
	/// </summary>
	private static readonly ILog log = LogManager.GetLogger(typeof (MainForm));
	/// <summary>
	/// Static, so this one dictionary is shared by every MainForm opened in the process.
	/// </summary>
	private static Dictionary<string, List<string>> fieldValueCache = new Dictionary<string, List<string>>();
	private static string defaultOutputText = "savedParseSamples";
	PrintDialog printDialog = new PrintDialog();
	/// <summary>
	/// Ordered, so GetTabIndex and GetTabPageAt can treat an entry's insertion position as its
	/// index.
	/// </summary>
	private OrderedDictionary tabPageMap = new OrderedDictionary();
	/// <summary>
	/// A single editor instance that all three help buttons reuse; each click reloads it with a
	/// different text box before showing it.
	/// </summary>
	private ExtractionSettingsForm extractionEditor = new ExtractionSettingsForm();
	SizeF autoScaleFactor = new SizeF(1, 1);

	/// <summary>
	/// Sets up the dialog for one of three modes. EditLabel and Clone start from a deep clone of
	/// the group named selectedLabel. Any other mode starts from a new RuleGroup. lastPath keeps
	/// the name the dialog was opened with, and OnSaveClicked uses it to spot a rename.
	/// </summary>
	public MainForm(LastRunMetrics m, LicenseData l, SettingsManager s, List<string> accounts,
		AdvancedSearchSettings searchsettings, EditMode currentMode, string selectedLabel, string currentLabel,
		RuleGroup.DependencyType starterDependency = RuleGroup.DependencyType.NONE, RuleGroup ruleToTemplate = null)
	{
		InitializeComponent();
		RuleGroup loadSelectedRuleGroup = null;
		lastRunMetrics = m;
		searchFilterState = currentMode;
		advancedSearchSettings = searchsettings;
		lastPath = selectedLabel;
		settingsManager = s;
		selectedExtensions = accounts;
		textBox08.Text = currentLabel;
		if (searchFilterState == EditMode.EditLabel || searchFilterState == EditMode.Clone)
		{
			// FindRuleGroup matches GroupName exactly. The clone keeps edits off the stored group
			// until OnSaveClicked copies them back.
			loadSelectedRuleGroup = FindRuleGroup(advancedSearchSettings.RuleGroups, selectedLabel);
			excludeRuleGroup = DeepClone(loadSelectedRuleGroup);
			// A clone gets a new name, for example "Reports" becomes "Reports_copy_" followed by
			// the current short time. That way it does not collide with its source.
			lastPath = searchFilterState == EditMode.Clone
				? selectedLabel + "_copy_" + DateTime.Now.ToShortTimeString()
				: selectedLabel;
		}
		else
		{
			excludeRuleGroup = loadSelectedRuleGroup = new RuleGroup();
		}

		// The same account list fills two combo boxes, while comboBox10 only gets the accounts
		// that SettingsManager reports as SMTP-capable.
		comboBox01.Items.AddRange(accounts.ToArray());
		comboBox16.Items.AddRange(accounts.ToArray());
		comboBox10.Items.AddRange(s.GetSmtpCapableAccounts(accounts).ToArray());
		comboBox11.Items.Clear();
		// Each SendMailAttachmentType member name is split at camel-case boundaries for display,
		// so item order follows the enum's declaration order.
		comboBox11.Items.AddRange(Enum.GetNames(typeof(SendMailAttachmentType)).Select(str => SettingsManager.SplitCamelCase(str)).ToArray());
		comboBox11.SelectedIndex = 0;
		ResetPrependFormat();
		treeView01.HideSelection = false;
		ruleTree.HideSelection = false;
		// Gathers the designer controls into one ControlBindings object, which both view models
		// created below receive.
		ControlBindings bindings = new ControlBindings
		{
			textBox01 = textBox01,
			textBox02 = textBox02,
			textBox03 = textBox03,
			textBox04 = textBox04,
			textBox05 = textBox05,
			checkBox01 = checkBox01,
			checkBox02 = checkBox02,
			checkBox03 = checkBox03,
			checkBox04 = checkBox04,
			checkBox05 = checkBox05,
			dateTimePicker01 = dateTimePicker01,
			checkBox06 = checkBox06,
			checkBox07 = checkBox07,
			dateTimePicker02 = dateTimePicker02,
			label01 = label01,
			reportTextBox = reportTextBox,
			button01 = button01,
			button02 = button02,
			groupBox01 = groupBox01,
			checkBox08 = checkBox08,
			checkBox09 = checkBox09,
			checkBox10 = checkBox10,
			textBox07 = textBox07,
			checkBox11 = checkBox11,
			checkBox12 = checkBox12,
			groupBox02 = groupBox02,
			label02 = label02,
			textBox08 = textBox08,
			button03 = button03,
			button04 = button04,
			label03 = label03,
			textBox09 = textBox09,
			folderBrowser = folderBrowser,
			textBox10 = textBox10,
			label04 = label04,
			label05 = label05,
			label06 = label06,
			button05 = button05,
			textBox11 = textBox11,
			checkBox13 = checkBox13,
			groupBox03 = groupBox03,
			button06 = button06,
			button07 = button07,
			label07 = label07,
			label08 = label08,
			button08 = button08,
			mainTabs = mainTabs,
			tabPage01 = tabPage01,
			tabPage02 = tabPage02,
			sideSplitter = sideSplitter,
			groupBox04 = groupBox04,
			label09 = label09,
			button09 = button09,
			label10 = label10,
			textBox12 = textBox12,
			label11 = label11,
			textBox13 = textBox13,
			label12 = label12,
			textBox14 = textBox14,
			label13 = label13,
			button10 = button10,
			button11 = button11,
			button12 = button12,
			button13 = button13,
			button14 = button14,
			button15 = button15,
			button16 = button16,
			button17 = button17,
			tabPage03 = tabPage03,
			comboBox01 = comboBox01,
			tabPage04 = tabPage04,
			columnComboBox = columnComboBox,
			label14 = label14,
			label15 = label15,
			label16 = label16,
			checkBox14 = checkBox14,
			button18 = button18,
			label17 = label17,
			label18 = label18,
			checkBox15 = checkBox15,
			tabPage05 = tabPage05,
			label19 = label19,
			folderPathBox = folderPathBox,
			button19 = button19,
			button20 = button20,
			tabPage06 = tabPage06,
			button21 = button21,
			label20 = label20,
			prependTextBox = prependTextBox,
			label21 = label21,
			textBox17 = textBox17,
			tabPage07 = tabPage07,
			groupBox05 = groupBox05,
			checkBox16 = checkBox16,
			button22 = button22,
			button23 = button23,
			checkBox17 = checkBox17,
			prependFormatBox = prependFormatBox,
			tabPage08 = tabPage08,
			checkBox18 = checkBox18,
			checkBox19 = checkBox19,
			richTextBox01 = richTextBox01,
			label22 = label22,
			checkBox20 = checkBox20,
			tabPage09 = tabPage09,
			comboBox03 = comboBox03,
			label23 = label23,
			label24 = label24,
			richTextBox02 = richTextBox02,
			comboBox04 = comboBox04,
			label25 = label25,
			button24 = button24,
			button25 = button25,
			button26 = button26,
			tabPage10 = tabPage10,
			tabPage11 = tabPage11,
			label26 = label26,
			secureTextBox01 = secureTextBox01,
			label27 = label27,
			textBox19 = textBox19,
			label28 = label28,
			checkBox21 = checkBox21,
			comboBox05 = comboBox05,
			label29 = label29,
			label30 = label30,
			textBox20 = textBox20,
			textBox21 = textBox21,
			button27 = button27,
			button28 = button28,
			button29 = button29,
			listView01 = listView01,
			columnHeader01 = columnHeader01,
			columnHeader02 = columnHeader02,
			columnHeader03 = columnHeader03,
			columnHeader04 = columnHeader04,
			checkBox22 = checkBox22,
			tabPage12 = tabPage12,
			button30 = button30,
			label31 = label31,
			printerNameBox = printerNameBox,
			treeView01 = treeView01,
			tabControl02 = tabControl02,
			tabPage13 = tabPage13,
			tabPage14 = tabPage14,
			tabPage15 = tabPage15,
			groupBox06 = groupBox06,
			menuSplitButton = menuSplitButton,
			tabPage16 = tabPage16,
			tabPage17 = tabPage17,
			tabPage18 = tabPage18,
			tabPage19 = tabPage19,
			tabPage20 = tabPage20,
			tabPage21 = tabPage21,
			tabPage22 = tabPage22,
			tabPage23 = tabPage23,
			mainSplitter = mainSplitter,
			button31 = button31,
			panel01 = panel01,
			tabPage24 = tabPage24,
			textBox23 = textBox23,
			label32 = label32,
			label33 = label33,
			comboBox06 = comboBox06,
			label34 = label34,
			richTextBox04 = richTextBox04,
			label35 = label35,
			textBox24 = textBox24,
			label36 = label36,
			textBox25 = textBox25,
			label37 = label37,
			button32 = button32,
			button33 = button33,
			checkBox23 = checkBox23,
			tabPage25 = tabPage25,
			button34 = button34,
			textBox26 = textBox26,
			label38 = label38,
			comboBox07 = comboBox07,
			checkBox24 = checkBox24,
			label39 = label39,
			splitButton02 = splitButton02,
			ruleTree = ruleTree,
			button35 = button35,
			tabPage26 = tabPage26,
			label42 = label42,
			numericUpDown01 = numericUpDown01,
			comboBox08 = comboBox08,
			comboBox09 = comboBox09,
			tabPage27 = tabPage27,
			label43 = label43,
			comboBox10 = comboBox10,
			label44 = label44,
			label45 = label45,
			label46 = label46,
			textBox27 = textBox27,
			textBox31 = textBox31,
			textBox28 = textBox28,
			button38 = button38,
			textBox29 = textBox29,
			comboBox11 = comboBox11,
			noteRichTextBox = noteRichTextBox,
			label47 = label47,
			textBox30 = textBox30,
			label48 = label48,
			comboBox12 = comboBox12,
			checkBox25 = checkBox25,
			comboBox16 = comboBox16,
			tabPage29 = tabPage29,
			comboBox17 = comboBox17,
			textBox33 = textBox33,
			checkBox26 = checkBox26,
			tabPage30 = tabPage30,
			button41 = button41,
			label59 = label59,
			comboBox18 = comboBox18,
			textBox34 = textBox34,
			textBox49 = textBox49,
			label101 = label101,
			label60 = label60,
			button42 = button42,
			richTextBox05 = richTextBox05,
			fieldNameBox = fieldNameBox,
			actionsTabPage = actionsTabPage,
			comboBox13 = comboBox13,
			label51 = label51,
			button39 = button39,
			csvPathBox = csvPathBox,
			label52 = label52,
			checkedListBox01 = checkedListBox01,
			label53 = label53,
			comboBox14 = comboBox14,
			label54 = label54,
			comboBox15 = comboBox15,
			label55 = label55,
			label56 = label56,
			columnStartInput = columnStartInput,
			numericUpDown03 = numericUpDown03,
			checkBox27 = checkBox27,
			tabPage33 = tabPage33,
			button45 = button45,
			headerTextBox = headerTextBox,
			label64 = label64,
			label65 = label65,
			comboBox19 = comboBox19,
			pathPatternBox = pathPatternBox,
			tabPage34 = tabPage34,
			tabPage35 = tabPage35,
			label68 = label68,
			numericUpDown04 = numericUpDown04,
			numericUpDown05 = numericUpDown05,
			checkBox28 = checkBox28,
			checkBox29 = checkBox29,
			button47 = button47,
			footerTextBox = footerTextBox,
			label69 = label69,
			checkBox30 = checkBox30,
			tabPage36 = tabPage36,
			tabPage37 = tabPage37,
			button48 = button48,
			richTextBox06 = richTextBox06,
			comboBox20 = comboBox20,
			comboBox21 = comboBox21,
			button49 = button49,
			checkBox31 = checkBox31,
			numericUpDown06 = numericUpDown06,
			label74 = label74,
			tabPage38 = tabPage38,
			checkBox32 = checkBox32,
			tabPage39 = tabPage39,
			textBox40 = textBox40,
			textBox39 = textBox39,
			searchTextBox = searchTextBox,
			checkBox33 = checkBox33,
			textBox42 = textBox42,
			tabPage40 = tabPage40,
			checkBox34 = checkBox34,
			tabPage41 = tabPage41,
			textBox43 = textBox43,
			radioButton01 = radioButton01,
			radioButton02 = radioButton02,
			radioButton03 = radioButton03,
			textBox44 = textBox44,
			checkBox35 = checkBox35,
			textBox45 = textBox45,
			checkBox36 = checkBox36,
			checkBox37 = checkBox37,
			sampleTextBox = sampleTextBox,
			textBox46 = textBox46,
			textBox47 = textBox47,
			numericUpDown07 = numericUpDown07,
			numericUpDown08 = numericUpDown08,
			tabPage43 = tabPage43,
			comboBox23 = comboBox23,
			tabPage44 = tabPage44,
			comboBox24 = comboBox24,
			comboBox25 = comboBox25,
			comboBox26 = comboBox26,
			tabPage45 = tabPage45,
			ocrPatternBox = ocrPatternBox,
			comboBox27 = comboBox27,
			textBox50 = textBox50,
			tabPage46 = tabPage46,
			textBox51 = textBox51,
			checkBox38 = checkBox38,
			richTextBox09 = richTextBox09,
			textBox52 = textBox52,
			textBox53 = textBox53
		};
		// Lists parent-type group names in comboBox23 and child-type group names in comboBox24.
		// Groups with any other dependency appear in neither.
		foreach (RuleGroup group in searchsettings.RuleGroups) {
			if (group.RuleGroupDependency == RuleGroup.DependencyType.PARENT) {
				comboBox23.Items.Add(group.GroupName);
			}
			if (group.RuleGroupDependency == RuleGroup.DependencyType.CHILD) {
				comboBox24.Items.Add(group.GroupName);
			}
		}
		licenseData = l;
		// starterDependency applies only when there is no name yet, that is when adding a new
		// group. An edited or cloned group keeps its own dependency.
		excludeRuleGroup.RuleGroupDependency = string.IsNullOrWhiteSpace(lastPath) ? starterDependency : excludeRuleGroup.RuleGroupDependency;
		// The combo index is the enum's integer value, so the combo's items must be in the same
		// order as DependencyType's values.
		comboBox22.SelectedIndex = (int) (string.IsNullOrWhiteSpace(lastPath) ? starterDependency : excludeRuleGroup.RuleGroupDependency);
		filterViewModel = new RuleFilterViewModel(settingsManager, licenseData, excludeRuleGroup, bindings);
		// The action view model gets the dependency as read back from the combo, which matches the
		// value set just above.
		actionViewModel = new RuleActionViewModel(settingsManager, licenseData, searchsettings, excludeRuleGroup, bindings, (RuleGroup.DependencyType) comboBox22.SelectedIndex);
		// With a template group, adds a RuleGroupName filter naming it. The Find call skips this
		// when an identical filter already exists, so reopening does not add a duplicate.
		if (ruleToTemplate != null && excludeRuleGroup.RegexRulesList.Find(rule => rule.EmailFilterType == RuleFilterType.RuleGroupName && rule.SearchString == ruleToTemplate.GroupName) == null) {
			excludeRuleGroup.RegexRulesList.Add(new EMailRule(RuleFilterType.RuleGroupName, ruleToTemplate.GroupName));
		}
		// Loading must follow the view models' creation, because LoadRuleGroup calls into both.
		// ValidateInputs then sets the save button and status label for the starting name.
		LoadRuleGroup(excludeRuleGroup);
		ValidateInputs();
	}

	/// <summary>
	/// Returns the group most recently filled by ApplyToRuleGroup. After a successful save this is
	/// the group stored in the settings list.
	/// </summary>
	public RuleGroup GetRuleGroup()
	{
		return includeRuleGroup;
	}

	/// <summary>
	/// Copies an object graph by a BinaryFormatter round trip through a memory stream. Every type
	/// reachable from the argument must be serializable, or Serialize throws.
	/// </summary>
	public static T DeepClone<T>(T ruleGroup)
	{
		var ms = new MemoryStream();

		try {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(ms, ruleGroup);

			// Serialize leaves the stream at its end, so it is rewound before Deserialize reads it
			// back.
			ms.Position = 0;
			return (T) bf.Deserialize(ms);
		} finally {
			ms.Dispose();
		}
	}

	/// <summary>
	/// Changes only the page's direct child controls; controls nested inside them are not visited
	/// individually.
	/// </summary>
	public static void SetTabEnabled(TabPage srcPage, bool enabled)
	{
		foreach (object c in srcPage.Controls) {
			((Control) c).Enabled = enabled;
		}
	}

	/// <summary>
	/// Returns the first group whose GroupName equals label exactly, with case-sensitive ordinal
	/// comparison. It returns null when label is null or nothing matches. Groups with a null name
	/// are skipped.
	/// </summary>
	public static RuleGroup FindRuleGroup(List<RuleGroup> ruleGroups, string label)
	{
		RuleGroup selectedGroup = null;
		if (label != null) {
			foreach (RuleGroup g in ruleGroups) {
				if (g.GroupName != null && g.GroupName.Equals(label)) {
					selectedGroup = g;
					break;
				}
			}
		}
		return selectedGroup;
	}

	private void SetOutputFolderText(string folder)
	{
		try {
			textBox08.Text = folder;
		} catch (Exception) {
			// If the assignment throws, the box falls back to the user's Personal folder.
			textBox08.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}
	}

	/// <summary>
	/// Returns false for every page, so callers treat no tab as locked.
	/// </summary>
	private bool IsTabLocked(TabPage selectedPage)
	{
		return false;
	}

	private void RefreshTab(TabPage toggledPage, bool show)
	{
		GetTabIndex(toggledPage);
	}

	/// <summary>
	/// Returns the page's position in tabPageMap's insertion order, comparing by reference, or -1
	/// when the page is not in the map.
	/// </summary>
	private int GetTabIndex(TabPage toggledPage)
	{
		int i = 0;
		foreach (DictionaryEntry entry in tabPageMap) {
			if (entry.Value == toggledPage) {
				return i;
			}
			i++;
		}
		return -1;
	}

	/// <summary>
	/// Fills the UI from a group in a fixed order: dependency combo, file types, filters and
	/// extractions, output options, actions, then copied items and name. The clipboard-like copied
	/// rule, extraction and action come from SettingsManager so paste works across dialogs. Any
	/// exception is logged and rethrown to the caller.
	/// </summary>
	private void LoadRuleGroup(RuleGroup g)
	{
		try {
			comboBox22.SelectedIndex = (int) g.RuleGroupDependency;
			LoadFileTypeChecks(g);
			// Filters and extractions are always loaded from the working copy excludeRuleGroup,
			// whatever group is passed in.
			filterViewModel.loadEmailRules(excludeRuleGroup);
			filterViewModel.loadExtractions(excludeRuleGroup);
			LoadOutputOptions(g);
			actionViewModel.LoadDownloadActions(g);
			actionViewModel.m_copiedAction = settingsManager.CopiedDownloadAction;
			filterViewModel.m_copiedRule = settingsManager.CopiedEMailRule;
			filterViewModel.m_copiedExtraction = settingsManager.CopiedExtraction;
			// The name box shows lastPath when there is one, so a clone shows its "_copy_" name.
			// Otherwise it shows the group's own name.
			reportTextBox.Text = string.IsNullOrWhiteSpace(lastPath) ? g.GroupName : lastPath;
			treeView01.ExpandAll();
		} catch (Exception e) {
			log.Error("loadRuleGroup caught an exception", e);
			throw e;
		}
	}

	/// <summary>
	/// Turns the DownloadFileType flags into one checkbox per flag and the extra extensions into a
	/// space-separated list. For example, PDFs|MP3s checks checkBox08 and checkBox11.
	/// </summary>
	private void LoadFileTypeChecks(RuleGroup g)
	{
		if (g.DownloadFileTypeOtherList != null) {
			textBox07.Text = JoinFileTypes(g.DownloadFileTypeOtherList);
		}
		checkBox11.Checked = (g.DownloadFileType & DownloadFileType.MP3s) > 0;
		checkBox12.Checked = (g.DownloadFileType & DownloadFileType.WAVs) > 0;
		checkBox09.Checked = (g.DownloadFileType & DownloadFileType.ImageFiles) > 0;
		checkBox08.Checked = (g.DownloadFileType & DownloadFileType.PDFs) > 0;
		checkBox10.Checked = (g.DownloadFileType & DownloadFileType.OtherFiles) > 0;

		// The file-type filter node is added when any type box is checked. OtherFiles counts only
		// when the extension text is non-empty.
		if ((textBox07.Text != String.Empty && checkBox10.Checked) || checkBox11.Checked ||
			checkBox12.Checked || checkBox09.Checked || checkBox08.Checked) {
			filterViewModel.AddFilterFileTypesNode();
		}
	}

	/// <summary>
	/// Null folder or filename values leave the text boxes unchanged. The folder box then keeps the
	/// label the constructor put there.
	/// </summary>
	private void LoadOutputOptions(RuleGroup g)
	{
		if (g.OutputFilenameConvention != null) {
			textBox09.Text = g.OutputFilenameConvention;
		}
		if (g.OutputFolder != null) {
			textBox08.Text = g.OutputFolder;
		}
		checkBox15.Checked = g.SaveTextBody;
		checkBox30.Checked = g.SaveAsEmail;
		checkBox23.Checked = g.ExcludeInlineAttachments;
	}

	/// <summary>
	/// Save runs in stages and stops at the first failure. The stages are: resolve name clashes or
	/// a rename, check variable names, check the output folder, and trial-apply the UI to a scratch
	/// group. Then come the email and text-body restrictions, and finally applying to the real
	/// group in the settings list. Only the last stage closes the dialog.
	/// </summary>
	private void OnSaveClicked(object sender, EventArgs e)
	{
		RuleGroup selectedGroup;
		// oldSelected is the stored group that owns the typed name. oldEditedGroup is the stored
		// group the dialog was opened with.
		RuleGroup oldSelected = FindRuleGroup(advancedSearchSettings.RuleGroups, reportTextBox.Text);
		RuleGroup oldEditedGroup = FindRuleGroup(advancedSearchSettings.RuleGroups, lastPath);

		// The typed name belongs to some other stored group. Confirming means that group is
		// overwritten in place further down.
		if (oldSelected != null && lastPath != reportTextBox.Text) {
			DialogResult result = MessageBox.Show("This Name has been used by another group. Do you want to OverWrite?",
				"Used Name", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (result == DialogResult.No) {
				return;
			}
			lastPath = reportTextBox.Text;
		} else if (oldEditedGroup != null && oldEditedGroup != oldSelected) {
			DialogResult result = MessageBox.Show(
				ResourceStringLoader.GetString(2050110863) + lastPath + ResourceStringLoader.GetString(2050110918) + lastPath + ResourceStringLoader.GetString(2050110766),
				"Save under a new name?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (result == DialogResult.Yes) {
				advancedSearchSettings.RuleGroups.Remove(oldEditedGroup);
				advancedSearchSettings.RuleGroups.ForEach(rg => updateRuleGroupDependencies(rg, oldEditedGroup.GroupName, reportTextBox.Text));
			}
			lastPath = reportTextBox.Text;
		}
		if (excludeRuleGroup.RegexRulesList != null) {
			foreach (Extraction extraction in excludeRuleGroup.Extractions) {
				// Each extraction field name must be wrapped as %<...>%. For example, "%<Total>%"
				// passes, while "Total" or "%<Total" stops the save.
				if (!extraction.FieldName.StartsWith("%<") || !extraction.FieldName.EndsWith(">%")) {
					MessageBox.Show("Variable names must start with the prefix: %< and end with >% \n\n Error on field: " +
									extraction.FieldName);
					return;
				}
			}
		}

		if (!ValidateOutputFolder()) {
			MessageBox.Show("Your output folder does not exist, please fix it");
			return;
		}
		// Both branches require IsTabLocked, which returns false, so neither message is shown.
		if (IsTabLocked(tabPage09) && ActionsAreValid(excludeRuleGroup.DownloadActionsList))
		{
			MessageBox.Show("You must provide at least one download action for this rule.");
			return;
		}
		else if (IsTabLocked(tabPage09) && ActionsAreValid(excludeRuleGroup.DownloadActionsList) && !isDirty)
		{
			MessageBox.Show("DMC User Application can be downloaded using GetDataById or GetDataByMultiParams");
			return;
		}

		// A scratch group receives the UI first, so conversion errors are reported before any
		// stored group is touched. ApplyToRuleGroup also sets includeRuleGroup to this scratch
		// group until the final apply.
		selectedGroup = new RuleGroup();
		try {
			ApplyToRuleGroup(selectedGroup, false);
		} catch (Exception ex) {
			MessageBox.Show("Error saving your rule regexs. Error = " + ex.Message);
			return;
		}

		// For save-as-email, any selected file type must include OtherFiles with "html" or "htm"
		// in the extension list. For example, PDFs alone is rejected.
		if (checkBox30.Checked) {
			if (selectedGroup.DownloadFileType != DownloadFileType.None)
			{
				if (!(((int)selectedGroup.DownloadFileType & (int)DownloadFileType.OtherFiles) != 0 && (selectedGroup.DownloadFileTypeOtherList.Contains("html") || selectedGroup.DownloadFileTypeOtherList.Contains("htm")))) {
					MessageBox.Show("You cannot create an mail with links and no attachments.");
					return;
				}
			}
			// Among filters that target MessageContentLeadFragment, at least one must be a Subject
			// or BodyContents filter. If none target it, the check passes.
			List<EMailRule> rules = selectedGroup.RegexRulesList.FindAll((rule) => rule.MessageSearchTarget == EMailRule.MessageTarget.MessageContentLeadFragment);
			int interarts = rules.FindAll(rule => rule.EmailFilterType == RuleFilterType.Subject || rule.EmailFilterType == RuleFilterType.BodyContents).Count;
			if (rules.Count > 0 && interarts == 0)
			{
				MessageBox.Show("You must have at least one Title/Subject or Body filter");
				return;
			}
		}

		// For saving the text body, any selected file type must include OtherFiles with one of
		// html, htm, pdf, xlsx, csv or json.
		if (checkBox15.Checked && selectedGroup.DownloadFileType != DownloadFileType.None)
		{
			if (!(((int)selectedGroup.DownloadFileType & (int)DownloadFileType.OtherFiles) != 0 && (selectedGroup.DownloadFileTypeOtherList.Contains("html") || selectedGroup.DownloadFileTypeOtherList.Contains("htm") || selectedGroup.DownloadFileTypeOtherList.Contains("pdf") || selectedGroup.DownloadFileTypeOtherList.Contains("xlsx") || selectedGroup.DownloadFileTypeOtherList.Contains("csv") || selectedGroup.DownloadFileTypeOtherList.Contains("json"))))
			{
				MessageBox.Show("You can only attach table data HTML, pdf, xlsx, csv, or json attachment for a Download Link Email");
				return;
			}
		}

		// A new name adds a fresh group to the settings list. An existing name reuses oldSelected,
		// so its object is updated in place.
		if (oldSelected == null) {
			selectedGroup = new RuleGroup();
			advancedSearchSettings.RuleGroups.Add(selectedGroup);
		} else {
			selectedGroup = oldSelected;
		}
		try {
			ApplyToRuleGroup(selectedGroup, true);
		} catch (Exception ex) {
			MessageBox.Show("Error saving your rule regexs. Error = " + ex.Message);
			return;
		}
		// OnLoad runs after the group holds its final values. Setting DialogResult to OK tells the
		// caller to read GetRuleGroup.
		selectedGroup.OnLoad();
		DialogResult = DialogResult.OK;
		Close();
	}

	/// <summary>
	/// Walks the actions and their SubActions recursively. It returns false at the first
	/// SaveToDbAction whose ValidateFields fails. The type test is exact, so subclasses of
	/// SaveToDbAction are not checked. A null list counts as valid.
	/// </summary>
	private bool ActionsAreValid(List<DownloadAction> actionsList)
	{
		if (actionsList == null) return true;
		foreach (var action in actionsList) {
			if (action.GetType() == typeof(SaveToDbAction) && !((SaveToDbAction)action).ValidateFields()) {
				log.Info("A save to DB form was missing some fields");
				return false;
			}
			if (!ActionsAreValid(action.SubActions)) return false;
		}
		return true;
	}

	/// <summary>
	/// Compares the group's dependency enum name with the old group name. On a match it parses
	/// newName as a DependencyType member, and Enum.Parse throws ArgumentException if no member has
	/// that name.
	/// </summary>
	private void updateRuleGroupDependencies(RuleGroup ruleGroup, string oldName, string newName)
	{
		if (ruleGroup.RuleGroupDependency.ToString().Equals(oldName))
			ruleGroup.RuleGroupDependency = (RuleGroup.DependencyType)(int)Enum.Parse(typeof(RuleGroup.DependencyType), newName);
	}

	/// <summary>
	/// Copies the whole UI into g, in order: dependency, file types, filters, extractions, output
	/// options, actions, then name. grabAuxFields is passed only to the link-action validation.
	/// Exceptions are logged and rethrown, and OnSaveClicked shows them as a message.
	/// </summary>
	private void ApplyToRuleGroup(RuleGroup g, bool grabAuxFields)
	{
		try {
			g.RuleGroupDependency = (RuleGroup.DependencyType)comboBox22.SelectedIndex;
			filterViewModel.SaveFileTypeFromUI(g);
			ApplyRegexRules(g);
			ApplyExtractions(g);
			ApplyOutputOptions(g);
			g.DownloadActionsList.Clear();
			ApplyDownloadActions(g);
			g.GroupName = reportTextBox.Text;
			// When an Outlook send action or an Exchange mailbox store action is present, the link
			// action is validated. Output options are then applied again so g reflects the text
			// boxes as they stand after that call.
			if (g.DownloadActionsList.Find(item => item.GetType() == typeof(SendMailAttachmentsToOutlookAction)) != null
			|| g.DownloadActionsList.Find(item => item.GetType() == typeof(StoreAttachmentsInExchangeMailboxAction)) != null)
			{
				actionViewModel.ValidateDownloadLinkAction(grabAuxFields);
				ApplyOutputOptions(g);
			}
			includeRuleGroup = g;
			// Stores the action view model's copied action in SettingsManager so a later dialog
			// can paste it.
			settingsManager.CopiedDownloadAction = actionViewModel.m_copiedAction;

		} catch (Exception e) {
			log.Error("readFromUi caught an exception", e);
			throw e;
		}
	}

	private void ApplyOutputOptions(RuleGroup g)
	{
		g.OutputFilenameConvention = textBox09.Text;
		// Removes one trailing directory separator before resolving, so "C:\Out\" becomes
		// "C:\Out". The trimmed text is also written back to the box.
		if (textBox08.Text.Length > 0) { 
			var last = textBox08.Text;
			if (last.EndsWith(System.IO.Path.DirectorySeparatorChar + "")) {
				textBox08.Text = textBox08.Text.Substring(0, textBox08.Text.Length - 1);
			}
		}
		// GetFullPath resolves a relative entry against the current directory. During save, an
		// empty or missing folder has already been rejected by ValidateOutputFolder.
		g.OutputFolder = Path.GetFullPath(textBox08.Text);
		g.SaveTextBody = checkBox15.Checked;
		g.SaveAsEmail = checkBox30.Checked;
		g.ExcludeInlineAttachments = checkBox23.Checked;
	}

	private void ApplyRegexRules(RuleGroup g)
	{
		g.RegexRulesList.Clear();
		// The selected filter node's edits are committed to the model through the view model
		// before the list is taken from the working copy.
		if (treeView01.SelectedNode != null) {
			filterViewModel.UpdateFiltersModel(treeView01.SelectedNode);
		}
		g.RegexRulesList = excludeRuleGroup.RegexRulesList;
	}

	private void ApplyDownloadActions(RuleGroup g)
	{
		g.DownloadActionsList.Clear();
		// As with filters, the selected action node is committed first. Both the download and
		// error action lists then come from the working copy.
		if (ruleTree.SelectedNode != null) {
			actionViewModel.UpdateActionsModel(ruleTree.SelectedNode);
		}
		g.DownloadActionsList = excludeRuleGroup.DownloadActionsList;
		g.ErrorActionsList = excludeRuleGroup.ErrorActionsList;
	}

	private void ApplyExtractions(RuleGroup g)
	{
		g.Extractions.Clear();
		g.Extractions = excludeRuleGroup.Extractions;
	}

	/// <summary>
	/// Joins extensions with single spaces, for example {"html", "csv"} becomes "html csv". An
	/// empty collection yields an empty string.
	/// </summary>
	private string JoinFileTypes(ICollection<String> otherfileTypes)
	{
		string returnFormat = string.Empty;
		foreach (string currentFormat in otherfileTypes) {
			if (returnFormat != string.Empty) {
				returnFormat += " ";
			}
			returnFormat += currentFormat;
		}
		return returnFormat;
	}

	/// <summary>
	/// Typing into a field ticks its matching checkbox. Clearing the text does not untick it.
	/// </summary>
	private void OnSubjectTextChanged(object sender, EventArgs e)
	{
		if (textBox04.Text.Length > 0) {
			checkBox04.Checked = true;
		}
	}

	private void OnNameTextChanged(object sender, EventArgs e)
	{
		if (textBox02.Text.Length > 0) {
			checkBox02.Checked = true;
		}
	}

	private void OnSenderTextChanged(object sender, EventArgs e)
	{
		if (textBox01.Text.Length > 0) {
			checkBox01.Checked = true;
		}
	}

	private void OnEditorChanged(object sender, EventArgs e)
	{
		checkBox06.Checked = true;
	}

	/// <summary>
	/// Returns true and enables the save button only when the name is non-blank and the filename
	/// pattern is non-blank. In AddNew mode the trimmed name must also not match a stored group.
	/// Errors are reported in this order: empty name, name in use, empty pattern. For example, "
	/// Reports " in AddNew mode with "Reports" stored reports "Name is already used".
	/// </summary>
	private bool ValidateInputs()
	{
		bool startsWithNoneSelected = (searchFilterState == EditMode.AddNew && FindRuleGroup(advancedSearchSettings.RuleGroups, reportTextBox.Text.Trim()) != null);
		bool nameEmpty = reportTextBox.Text.Trim().Length == 0;
		bool fillenameConventionEmpty = textBox09.Text.Trim().Length == 0;
		if (!startsWithNoneSelected && !nameEmpty && !fillenameConventionEmpty) {
			button01.Enabled = true;
			label05.Text = "Name is okay.";
			label05.ForeColor = Color.Black;
			return true;
		} else if (nameEmpty) {
			label05.Text = "Name is empty";
		} else if (startsWithNoneSelected) {
			label05.Text = "Name is already used";
		} else if (fillenameConventionEmpty) {
			label05.Text = "Sample Filename is empty";
		}
		label05.ForeColor = Color.Red;
		button01.Enabled = false;
		return false;
	}

	/// <summary>
	/// Builds an example filename from sample state objects, fixed placeholder values and the
	/// pattern in textBox09. The result replaces the status message that ValidateInputs just set.
	/// </summary>
	private void OnPreviewClicked(object sender, EventArgs e)
	{
		if (ValidateInputs()) {
			TransientState transientState = TransientState.getSampleState();
			BaseState state = BaseState.getSampleState();
			label05.Text = "Possible Name "
				+ advancedSearchSettings.GetFullyQualifiedFilename(state, transientState, "_1", "emailAddress", "sender",
					string.Empty, textBox09.Text)
				+ ". ";
		}
	}

	/// <summary>
	/// Inserts at SelectionStart and moves the caret past the insert; any selected text is kept,
	/// not replaced. For example, caret 2 in "abcd" plus "%&lt;x&gt;%" gives "ab%&lt;x&gt;%cd" with
	/// the caret at 7. A null result leaves the box unchanged.
	/// </summary>
	private void InsertTextAtCaret(TextBoxBase stringTb, string result)
	{
		if (result == null)
			return;
		int position = stringTb.SelectionStart;
		stringTb.Text = stringTb.Text.Insert(position, result);
		stringTb.SelectionStart = position + result.Length;
	}

	private void createVariableAndAddTextToExtractionColumn(TextBoxBase caller)
	{
		createVariableAndAddTextToExtractionColumn(false, false, caller);
	}

	/// <summary>
	/// Opens a modal field picker over the working copy's extractions and inserts the chosen field
	/// name at the caller's caret.
	/// </summary>
	private void createVariableAndAddTextToExtractionColumn(bool popLeftHandTableField, bool popRightHandTableField, TextBoxBase caller)
	{
		FieldPickerDialog n = new FieldPickerDialog(popLeftHandTableField, popRightHandTableField, excludeRuleGroup.Extractions, false);
		n.ShowDialog();
		InsertTextAtCaret(caller, n.GetSelectedField());
	}

	/// <summary>
	/// ItemCheck fires before the item's state changes, so the new state is taken from e.NewValue
	/// rather than the list.
	/// </summary>
	private void OnTabItemChecked(object sender, ItemCheckEventArgs e)
	{
		SetTabVisibility(e.Index, e.NewValue);
		UpdateTabControlVisibility();
	}

	/// <summary>
	/// The index is looked up by position in tabPageMap, so the checked list's items must follow
	/// the map's order. Checking adds the page if absent and selects it. Unchecking removes it, and
	/// an indeterminate state changes nothing.
	/// </summary>
	private void SetTabVisibility(int index, CheckState newState)
	{
		TabPage selectedTabPage = GetTabPageAt(index);
		if (newState == CheckState.Checked) {
			if (!mainTabs.TabPages.Contains(selectedTabPage)) {
				mainTabs.TabPages.Add(selectedTabPage);
			}
			mainTabs.SelectedTab = selectedTabPage;
		} else if (newState == CheckState.Unchecked && mainTabs.TabPages.Contains(selectedTabPage)) {
			mainTabs.TabPages.Remove(selectedTabPage);
		}
	}

	/// <summary>
	/// Hides the tab control when its last page is removed and shows it again once a page returns.
	/// </summary>
	private void UpdateTabControlVisibility() {
		if (mainTabs.TabPages.Count == 0 && mainTabs.Visible) {
			mainTabs.Visible = false;
		} else if (mainTabs.TabPages.Count > 0 && !mainTabs.Visible) {
			mainTabs.Visible = true;
		}
	}

	private TabPage GetTabPageAt(int index)
	{
		// Only the upper bound is checked; an index past the end returns null.
		if (index >= tabPageMap.Count) {
			return null;
		}
		return (TabPage) tabPageMap[index];
	}

	private void OnTabSelected(object sender, TabControlEventArgs e)
	{
		// The field editor is refreshed each time the actions page becomes the selected tab.
		if (mainTabs.SelectedTab == actionsTabPage) {
			UpdateFieldEditor();
		}
	}

	private void OnExtractionButtonClick(object sender, EventArgs e)
	{
		createVariableAndAddTextToExtractionColumn(textBox12);
	}

	private void OnNoOpClick(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Sets the status label from GetOutputFolderError: black with the success text when the folder
	/// passes, red with the error otherwise.
	/// </summary>
	private bool ValidateOutputFolder()
	{
		string error = GetOutputFolderError();
		if (error == null) {
			label05.ForeColor = Color.Black;
			label05.Text = ResourceStringLoader.GetString(2050112511);
			return true;
		}
		label05.ForeColor = Color.Red;
		label05.Text = error;
		return false;
	}

	/// <summary>
	/// Existence is checked before writability, so a missing folder always reports the existence
	/// message. Returns null when both checks pass.
	/// </summary>
	private string GetOutputFolderError()
	{
		if (!Directory.Exists(textBox08.Text)) {
			return "Your output folder does not exist, please fix it";
		}
		if (!SettingsManager.IsFolderWritable(textBox08.Text)) {
			return ResourceStringLoader.GetString(2050112467);
		}
		return null;
	}

	private void OnLayoutChanged(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Each help button loads its own text box into the shared extraction editor and shows it
	/// modally.
	/// </summary>
	private void OnFileNameHelpClick(object sender, EventArgs e)
	{
		extractionEditor.LoadExtraction(textBox10, null);
		extractionEditor.ShowDialog();
	}

	private void OnSenderHelpClick(object sender, EventArgs e)
	{
		extractionEditor.LoadExtraction(textBox14, null);
		extractionEditor.ShowDialog();
	}

	private void OnSubjectHelpClick(object sender, EventArgs e)
	{
		extractionEditor.LoadExtraction(textBox04, null);
		extractionEditor.ShowDialog();
	}
}
