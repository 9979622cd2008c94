/*
 * Shows a browsable report of the emails handled in one recorded session, drilling down from email
 * to filename to rule to rule log entries. Every filter control rebuilds the email list through
 * LoadData, which clears all detail panes first. Picking an email sets selectedEmailData and fills
 * the body, the saved files, the filename tree and the filename combo. Picking a filename sets
 * selectedRuleMetrics and fills the rule combo, and picking a rule fills the log list, so each
 * step depends on the state left by the one before it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using log4net;
using AutoAttachmentDownloader;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Utils;

public sealed class LastRunReportForm : Form
{
	/// <summary>
	/// The logger is registered under the LastRunMetrics type, so this form's messages appear under
	/// that category.
	/// </summary>
	public static readonly ILog log = LogManager.GetLogger(typeof(LastRunMetrics));
	private LastRunMetrics lastRunMetrics;
	/// <summary>
	/// Maps each listed email's id to its row. LoadData fills it and DisablePanes clears it;
	/// Dictionary.Add throws if two emails in one load share an id.
	/// </summary>
	private Dictionary<string, ListViewItem> idMap = new Dictionary<string, ListViewItem>();
	/// <summary>
	/// Holds the text of the row's id column, which is the key passed to GetEmailData.
	/// </summary>
	private string selectedFromTo;
	private EmailData selectedEmailData;
	private RuleMetrics selectedRuleMetrics;
	private RuleLogEntries selectedRuleLogEntries;

	private IContainer components;
	private SplitContainer mainSplitContainer;
	private ComboBox ruleNameCb;
	private ComboBox filenameCb;
	private Label ruleNameLbl;
	private Label filenameLbl;
	private ListView rulesListView;
	private ColumnHeader typeColumn;
	private ColumnHeader matchedColumn;
	private ColumnHeader logDataColumn;
	private ListView filteredEmailsListView;
	private ColumnHeader fromColumn;
	private ColumnHeader toColumn;
	private ColumnHeader subjectColumn;
	private ColumnHeader dateColumn;
	private ColumnHeader idColumn;
	private RichTextBox bodyRt;
	private SplitContainer emailsSplitContainer;
	private CheckBox onlyFilesSavedCB;
	private Label rulesLbl;
	private TextBox rulesTb;
	private GroupBox filterGroupBox;
	private TextBox searchTb;
	private Label searchLbl;
	private Label savedFilenameLbl;
	private TextBox savedFilenameTb;
	private SplitContainer bodySplitContainer;
	private ListBox savedFilesLb;
	private Label bodyLbl;
	private Label savedFilesLbl;
	private Label sessionDatesLbl;
	private ComboBox sessionDates;
	private Label filterHintLbl;
	private Label filterInfoLbl;
	private Label ruleLogLbl;
	private ColumnHeader savedCountColumn;
	private Label emailsLbl;
	private Button infoBtn;
	private Button aboutBtn;
	private TreeView filenamesTree;
	private Panel readFilenamesPanel;
	private Label readFilenamesLbl;
	private CheckBox readFilenamesCB;
	private CheckBox ruleMatchExactCB;
	private Button settingsBtn;

	public LastRunReportForm(LastRunMetrics lastRunMetrics, string ruleName = null)
	{
		InitializeComponent();

		this.lastRunMetrics = lastRunMetrics;

		// Runs before any session date is in the combo, so DateSelected falls back to the latest
		// session here.
		LoadData();

		// add available session dates
		foreach (DateTime sessionDate in this.lastRunMetrics.GetSessionTimes())
		{
			sessionDates.Items.Add(sessionDate);
		}

		// set the filter rule name text box
		if (!string.IsNullOrWhiteSpace(ruleName))
		{
			// Setting the text raises rulesTb's TextChanged, which reloads the list with this rule
			// filter applied.
			this.rulesTb.Text = ruleName;
		}

		// select the first session in the list
		if (this.sessionDates.SelectedItem == null && this.sessionDates.Items.Count > 0)
		{
			// Selecting the item raises the combo's SelectedIndexChanged handler, which reloads
			// the list for that session.
			this.sessionDates.SelectedItem = this.sessionDates.Items[0];
		}
	}

	// get the selected session date - default to the last session
	private DateTime DateSelected()
	{
		// SelectedItem is null only until a session is picked, or when no sessions exist.
		if (this.sessionDates.SelectedItem != null)
		{
			return (DateTime)this.sessionDates.SelectedItem;
		}
		else
		{
			return this.lastRunMetrics.GetLatestSessionDate();
		}
	}

	private void BuildEmailDataFilenameTreeNodes(EmailData emailData)
	{
		try
		{
			this.filenamesTree.Nodes.Clear();

			// Images are added in order, so index 0 is the first image and index 1 the second;
			// GetImageIndex maps true to 1 and false to 0.
			ImageList ilist = new ImageList();
			ilist.Images.Add(Options.Lang("ImgEmailWithFile"), IconResources.GetImageEmailWithFile());
			ilist.Images.Add(Options.Lang("ImgEmail"), IconResources.GetImageEmail());
			ilist.ImageSize = new Size(14, 14);
			this.filenamesTree.ImageList = ilist;

			// Adds one top-level node per filename that passes the current filters, and counts
			// each file's saved copies under the same filters.
			this.filenamesTree.Nodes.AddRange(emailData.GetFilenames(GetSearchCriteria()).
				Select(filename => BuildFilenameTreeNode(filename, emailData.GetRuleMetricsForFilename(filename), emailData.GetSavedFilenames(GetSearchCriteria(), filename).Count)).
				ToArray());
		}
		catch (Exception ex)
		{
			// On failure the tree is left as far as it was built, and the error is logged.
			log.Error(Options.Lang("LogErrorBuildingTree"), ex);
		}
	}

	private TreeNode BuildFilenameTreeNode(string filename, RuleMetrics ruleMetrics, int savedCount)
	{
		// For example, savedCount 2 gives the CountTimes text, "2", the Plural text, " - " and the
		// filename; savedCount 0 uses the NotSaved text instead.
		TreeNode treeNode = new TreeNode(
			(savedCount > 0 ? Options.Lang("CountTimes") + savedCount + Options.Lang("Plural") : Options.Lang("NotSaved")) + " - " + filename,
			GetImageIndex(savedCount > 0),
			GetImageIndex(savedCount > 0));

		// Adds one child per rule name, in the order GetOrderedRuleNames returns under the current
		// criteria.
		treeNode.Nodes.AddRange(ruleMetrics.GetOrderedRuleNames(GetSearchCriteria()).Select(ruleName => BuildRuleTreeNode(ruleName, ruleMetrics.GetRuleLogEntriesForRuleName(ruleName), ruleMetrics.IsMatched(ruleName))).ToArray());

		return treeNode;
	}

	private int GetImageIndex(bool ok)
	{
		if (ok) return 1;
		else return 0;
	}

	private TreeNode BuildRuleTreeNode(string ruleName, RuleLogEntries ruleLogEntries, bool isRuleMatched)
	{
		TreeNode ruleTreeNode = new TreeNode(Options.Lang("Rule") + " " + (isRuleMatched ? Options.Lang("Yes") : Options.Lang("No")) + " - " + ruleName,
			GetImageIndex(isRuleMatched),
			GetImageIndex(isRuleMatched));
		// Adds one grandchild per log entry; the lambda's log parameter hides the static logger
		// inside it.
		ruleTreeNode.Nodes.AddRange(ruleLogEntries.LogEntries.Select(log =>
			new TreeNode((log.Matched ? Options.Lang("Yes") : Options.Lang("No")) + Options.Lang("Type") + log.Type + Options.Lang("Data") + log.LogData,
			GetImageIndex(log.Matched), GetImageIndex(log.Matched))).ToArray());
		return ruleTreeNode;
	}

	private void filteredEmailsListView_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Also fires when the selection is cleared, and then only the else branch runs.
		if (this.filteredEmailsListView.SelectedItems != null && this.filteredEmailsListView.SelectedItems.Count > 0)
		{
			ListViewItem selectedEmailData = this.filteredEmailsListView.SelectedItems[0];

			if (selectedEmailData != null)
			{
				this.ruleNameCb.Items.Clear();
				this.filenameCb.Items.Clear();

				this.ruleNameCb.Enabled = false;
				this.rulesListView.Items.Clear();
				this.rulesListView.Enabled = false;
				this.savedFilesLb.Items.Clear();

				// Sub-item 5 is the sixth value LoadData put in the row, the email id.
				this.selectedFromTo = selectedEmailData.SubItems[5].Text;
				// Looks the email up in the metrics of the currently selected session.
				this.selectedEmailData = this.lastRunMetrics.GetSessionMetricsForDate(DateSelected()).GetEmailData(this.selectedFromTo);

				BuildEmailDataFilenameTreeNodes(this.selectedEmailData);

				// add filesnames
				this.filenameCb.Items.AddRange(this.selectedEmailData.GetFilenames(GetSearchCriteria()).ToArray());

				// add saved filesnames
				this.savedFilesLb.Items.AddRange(this.selectedEmailData.GetSavedFilenames(GetSearchCriteria()).Select(x => System.IO.Path.GetFileName(x ?? string.Empty)).ToArray());

				this.filenameCb.Enabled = true;

				// add email body
				try
				{
					string bodyTxt = this.selectedEmailData.GetTransientState().GetEmailBodyText();
					// A null body is shown as a three-line notice instead of text.
					if (bodyTxt == null) this.bodyRt.Lines = new string[]{ Options.Lang("NoBodyForEmail0"),
						string.Empty,
						Options.Lang("MightHaveBeenDeleted")};
					else this.bodyRt.Lines = bodyTxt.Split('\n');
				}
				catch (Exception ex)
				{
					// Any exception while reading the body is shown in the pane rather than
					// raised.
					this.bodyRt.Lines = new string[] { Options.Lang("ErrorLoadingBody") + ex.Message };
				}
				this.bodyRt.Enabled = true;

				// Selecting the first filename fires the filename handler. That handler fills the
				// rule combo and calls this method again, which selects the first rule and fills
				// the log list.
				SelectDataAvailable();
			}
		}
		else
		{
			// Clears the detail panes but keeps the email list.
			DisablePanes(false);
		}
	}

	private void SelectDataAvailable()
	{
		if (this.sessionDates.Items.Count > 0 && this.sessionDates.SelectedItem == null)
			this.sessionDates.SelectedItem = this.sessionDates.Items[0];
		if (this.filenameCb.Items.Count > 0 && this.filenameCb.SelectedItem == null)
			this.filenameCb.SelectedItem = this.filenameCb.Items[0];
		if (this.ruleNameCb.Items.Count > 0 && this.ruleNameCb.SelectedItem == null)
			this.ruleNameCb.SelectedItem = this.ruleNameCb.Items[0];
	}

	/// <summary>
	/// With clearSession false, only the detail panes and idMap are reset; with true, the email
	/// list is emptied as well.
	/// </summary>
	private void DisablePanes(bool clearSession)
	{
		this.bodyRt.Clear();
		this.bodyRt.Enabled = false;
		this.filenameCb.Items.Clear();
		this.filenameCb.Enabled = false;
		this.ruleNameCb.Items.Clear();
		this.ruleNameCb.Enabled = false;
		this.rulesListView.Items.Clear();
		this.rulesListView.Enabled = false;
		this.idMap.Clear();
		this.savedFilesLb.Items.Clear();
		this.filenamesTree.Nodes.Clear();

		if (clearSession)
		{
			this.filteredEmailsListView.Items.Clear();
		}
	}

	private void ruleNameCb_SelectedIndexChanged(object sender, EventArgs e)
	{
		// get the selected rulename
		if (this.ruleNameCb.SelectedItem != null)
		{
			string rulename = this.ruleNameCb.SelectedItem.ToString();

			// load the RuleLogEntries for this rulename
			this.selectedRuleLogEntries = this.selectedRuleMetrics.GetRuleLogEntriesForRuleName(rulename);

			// populate the log entries
			this.rulesListView.Items.Clear();
			foreach (RuleLogEntry ruleLogEntry in this.selectedRuleLogEntries.LogEntries)
			{
				this.rulesListView.Items.Add(
					new ListViewItem(new string[] { ruleLogEntry.Type, ruleLogEntry.Matched.ToString(), ruleLogEntry.LogData.ToString() }));
			}
			this.rulesListView.Enabled = true;
		}
	}

	/// <summary>
	/// Rebuilds the email list from scratch. Each row holds from, to, subject, date, the saved-file
	/// count under the current filters, and the id.
	/// </summary>
	private void LoadData()
	{
		DisablePanes(true);

		SearchCriteria searchCriteria = GetSearchCriteria();

		foreach (EmailData emailData in lastRunMetrics.GetSessionMetricsForDate(DateSelected()).SearchEmailDataList(searchCriteria))
		{
			TransientState transientState = emailData.GetTransientState();
			ListViewItem listViewItem = new ListViewItem(new string[] { transientState.m_from, transientState.m_to,
				transientState.m_subject, transientState.m_date, emailData.GetSavedFilenames(searchCriteria).Count.ToString(),
				transientState.m_id });
			this.filteredEmailsListView.Items.Add(listViewItem);
			this.idMap.Add(transientState.m_id, listViewItem);
		}
	}

	/// <summary>
	/// Builds a new criteria object from the filter controls on every call; the three text filters
	/// pass through StringUtils.ToNull.
	/// </summary>
	private SearchCriteria GetSearchCriteria()
	{
		SearchCriteria searchCriteria = new SearchCriteria();
		searchCriteria.FromToOrSubject = StringUtils.ToNull(this.searchTb.Text, true);
		searchCriteria.RulesWithSavedFilesOnly = this.onlyFilesSavedCB.Checked;
		searchCriteria.SavedFilenameSearch = StringUtils.ToNull(this.savedFilenameTb.Text, true);
		searchCriteria.MatchingRuleName = StringUtils.ToNull(this.rulesTb.Text, true);
		searchCriteria.MatchingRuleNameExactMatch = this.ruleMatchExactCB.Checked;
		// SessionStartTime is left unset when no session is selected.
		if (this.sessionDates.SelectedItem != null) searchCriteria.SessionStartTime = (DateTime)this.sessionDates.SelectedItem;
		// As a side effect, the saved-filename box is enabled only while the saved-files-only box
		// is checked.
		this.savedFilenameTb.Enabled = this.onlyFilesSavedCB.Checked;
		return searchCriteria;
	}

	private void searchTb_TextChanged(object sender, EventArgs e)
	{
		// Wired to rulesTb's TextChanged; searchTb has its own handler in InitializeComponent.
		LoadData();
	}

	private void ruleMatchExactCB_CheckedChanged(object sender, EventArgs e)
	{
		// Wired to onlyFilesSavedCB; ruleMatchExactCB uses its own handler, which also relabels
		// rulesLbl.
		LoadData();
	}

	private void aboutBtn_Click(object sender, EventArgs e)
	{
		MessageBox.Show(Options.Lang("VisitWebsite"));
	}

	private void readFilenamesCB_CheckedChanged(object sender, EventArgs e)
	{
		// The panel lies over the right pane's rule controls, so hiding it reveals the filename
		// and rule combos.
		this.readFilenamesPanel.Visible = this.readFilenamesCB.Checked;
	}

	private void settingsBtn_Click(object sender, EventArgs e)
	{
		Options.ResetAppState();
	}

	protected override void Dispose(bool disposing)
	{
		// Disposes designer-owned components only on explicit disposal, then lets the base Form
		// release the rest.
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Control names and texts are loaded through ResourceStringLoader by numeric key. Several
	/// handlers (filename, session, search, saved filename, info, exact match) are attached as
	/// lambdas here rather than as named methods.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(LastRunReportForm));
		this.mainSplitContainer = new SplitContainer();
		this.emailsSplitContainer = new SplitContainer();
		this.readFilenamesCB = new CheckBox();
		this.emailsLbl = new Label();
		this.filteredEmailsListView = new ListView();
		this.fromColumn = new ColumnHeader();
		this.toColumn = new ColumnHeader();
		this.subjectColumn = new ColumnHeader();
		this.dateColumn = new ColumnHeader();
		this.savedCountColumn = new ColumnHeader();
		this.idColumn = new ColumnHeader();
		this.bodySplitContainer = new SplitContainer();
		this.bodyLbl = new Label();
		this.bodyRt = new RichTextBox();
		this.savedFilesLbl = new Label();
		this.savedFilesLb = new ListBox();
		this.readFilenamesPanel = new Panel();
		this.filenamesTree = new TreeView();
		this.readFilenamesLbl = new Label();
		this.infoBtn = new Button();
		this.aboutBtn = new Button();
		this.ruleLogLbl = new Label();
		this.rulesListView = new ListView();
		this.typeColumn = new ColumnHeader();
		this.matchedColumn = new ColumnHeader();
		this.logDataColumn = new ColumnHeader();
		this.ruleNameLbl = new Label();
		this.filenameLbl = new Label();
		this.ruleNameCb = new ComboBox();
		this.filenameCb = new ComboBox();
		this.rulesTb = new TextBox();
		this.rulesLbl = new Label();
		this.onlyFilesSavedCB = new CheckBox();
		this.filterGroupBox = new GroupBox();
		this.settingsBtn = new Button();
		this.ruleMatchExactCB = new CheckBox();
		this.filterHintLbl = new Label();
		this.filterInfoLbl = new Label();
		this.sessionDatesLbl = new Label();
		this.sessionDates = new ComboBox();
		this.savedFilenameLbl = new Label();
		this.savedFilenameTb = new TextBox();
		this.searchTb = new TextBox();
		this.searchLbl = new Label();
		((ISupportInitialize)this.mainSplitContainer).BeginInit();
		this.mainSplitContainer.Panel1.SuspendLayout();
		this.mainSplitContainer.Panel2.SuspendLayout();
		this.mainSplitContainer.SuspendLayout();
		((ISupportInitialize)this.emailsSplitContainer).BeginInit();
		this.emailsSplitContainer.Panel1.SuspendLayout();
		this.emailsSplitContainer.Panel2.SuspendLayout();
		this.emailsSplitContainer.SuspendLayout();
		((ISupportInitialize)this.bodySplitContainer).BeginInit();
		this.bodySplitContainer.Panel1.SuspendLayout();
		this.bodySplitContainer.Panel2.SuspendLayout();
		this.bodySplitContainer.SuspendLayout();
		this.readFilenamesPanel.SuspendLayout();
		this.filterGroupBox.SuspendLayout();
		this.SuspendLayout();
		// 
		// mainSplitContainer
		// 
		this.mainSplitContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.mainSplitContainer.Location = new Point(12, 121);
		this.mainSplitContainer.Name = ResourceStringLoader.GetString(2050164409);
		this.mainSplitContainer.Panel1.Controls.Add(this.emailsSplitContainer);
		this.mainSplitContainer.Panel2.Controls.Add(this.readFilenamesPanel);
		this.mainSplitContainer.Panel2.Controls.Add(this.infoBtn);
		this.mainSplitContainer.Panel2.Controls.Add(this.aboutBtn);
		this.mainSplitContainer.Panel2.Controls.Add(this.ruleLogLbl);
		this.mainSplitContainer.Panel2.Controls.Add(this.rulesListView);
		this.mainSplitContainer.Panel2.Controls.Add(this.ruleNameLbl);
		this.mainSplitContainer.Panel2.Controls.Add(this.filenameLbl);
		this.mainSplitContainer.Panel2.Controls.Add(this.ruleNameCb);
		this.mainSplitContainer.Panel2.Controls.Add(this.filenameCb);
		this.mainSplitContainer.Size = new Size(839, 318);
		this.mainSplitContainer.SplitterDistance = 425;
		this.mainSplitContainer.TabIndex = 1;
		// 
		// emailsSplitContainer
		// 
		this.emailsSplitContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.emailsSplitContainer.Location = new Point(3, 3);
		this.emailsSplitContainer.Name = ResourceStringLoader.GetString(2050164379);
		this.emailsSplitContainer.Orientation = Orientation.Horizontal;
		this.emailsSplitContainer.Panel1.Controls.Add(this.readFilenamesCB);
		this.emailsSplitContainer.Panel1.Controls.Add(this.emailsLbl);
		this.emailsSplitContainer.Panel1.Controls.Add(this.filteredEmailsListView);
		this.emailsSplitContainer.Panel2.Controls.Add(this.bodySplitContainer);
		this.emailsSplitContainer.Size = new Size(419, 312);
		this.emailsSplitContainer.SplitterDistance = 157;
		this.emailsSplitContainer.TabIndex = 3;
		// 
		// readFilenamesCB
		// 
		this.readFilenamesCB.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.readFilenamesCB.AutoSize = true;
		this.readFilenamesCB.Checked = true;
		this.readFilenamesCB.CheckState = CheckState.Checked;
		this.readFilenamesCB.Location = new Point(305, 7);
		this.readFilenamesCB.Name = ResourceStringLoader.GetString(2050164365);
		this.readFilenamesCB.Size = new Size(111, 17);
		this.readFilenamesCB.TabIndex = 4;
		this.readFilenamesCB.Text = ResourceStringLoader.GetString(2050164448);
		this.readFilenamesCB.UseVisualStyleBackColor = true;
		this.readFilenamesCB.CheckedChanged += new EventHandler(this.readFilenamesCB_CheckedChanged);
		// 
		// emailsLbl
		// 
		this.emailsLbl.AutoSize = true;
		this.emailsLbl.Location = new Point(15, 8);
		this.emailsLbl.Name = ResourceStringLoader.GetString(2050164443);
		this.emailsLbl.Size = new Size(288, 13);
		this.emailsLbl.TabIndex = 11;
		this.emailsLbl.Text = ResourceStringLoader.GetString(2050164421);
		// 
		// filteredEmailsListView
		// 
		this.filteredEmailsListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.filteredEmailsListView.Columns.AddRange(new ColumnHeader[] { this.fromColumn, this.toColumn, this.subjectColumn, this.dateColumn, this.savedCountColumn, this.idColumn });
		this.filteredEmailsListView.FullRowSelect = true;
		this.filteredEmailsListView.Location = new Point(4, 26);
		this.filteredEmailsListView.MultiSelect = false;
		this.filteredEmailsListView.Name = ResourceStringLoader.GetString(2050164239);
		this.filteredEmailsListView.Size = new Size(412, 128);
		this.filteredEmailsListView.TabIndex = 0;
		this.filteredEmailsListView.UseCompatibleStateImageBehavior = false;
		this.filteredEmailsListView.View = View.Details;
		this.filteredEmailsListView.SelectedIndexChanged += new EventHandler(this.filteredEmailsListView_SelectedIndexChanged);
		// 
		// fromColumn
		// 
		this.fromColumn.Text = ResourceStringLoader.GetString(2050164351);
		this.fromColumn.Width = 140;
		// 
		// toColumn
		// 
		this.toColumn.Text = ResourceStringLoader.GetString(2050164330);
		this.toColumn.Width = 120;
		// 
		// subjectColumn
		// 
		this.subjectColumn.Text = ResourceStringLoader.GetString(2050175008);
		this.subjectColumn.Width = 200;
		// 
		// dateColumn
		// 
		this.dateColumn.Text = ResourceStringLoader.GetString(2050164307);
		this.dateColumn.Width = 120;
		// 
		// savedCountColumn
		// 
		this.savedCountColumn.DisplayIndex = 5;
		this.savedCountColumn.Text = ResourceStringLoader.GetString(2050164318);
		// 
		// idColumn
		// 
		this.idColumn.DisplayIndex = 4;
		this.idColumn.Text = ResourceStringLoader.GetString(2050164300);
		// 
		// bodySplitContainer
		// 
		this.bodySplitContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.bodySplitContainer.Location = new Point(6, -1);
		this.bodySplitContainer.Name = ResourceStringLoader.GetString(2050165173);
		this.bodySplitContainer.Panel1.Controls.Add(this.bodyLbl);
		this.bodySplitContainer.Panel1.Controls.Add(this.bodyRt);
		this.bodySplitContainer.Panel2.Controls.Add(this.savedFilesLbl);
		this.bodySplitContainer.Panel2.Controls.Add(this.savedFilesLb);
		this.bodySplitContainer.Size = new Size(410, 149);
		this.bodySplitContainer.SplitterDistance = 246;
		this.bodySplitContainer.TabIndex = 3;
		// 
		// bodyLbl
		// 
		this.bodyLbl.AutoSize = true;
		this.bodyLbl.Location = new Point(3, 1);
		this.bodyLbl.Name = ResourceStringLoader.GetString(2050172513);
		this.bodyLbl.Size = new Size(150, 13);
		this.bodyLbl.TabIndex = 3;
		this.bodyLbl.Text = ResourceStringLoader.GetString(2050165167);
		// 
		// bodyRt
		// 
		this.bodyRt.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.bodyRt.Enabled = false;
		this.bodyRt.Location = new Point(3, 16);
		this.bodyRt.Name = ResourceStringLoader.GetString(2050165132);
		this.bodyRt.ReadOnly = true;
		this.bodyRt.Size = new Size(240, 127);
		this.bodyRt.TabIndex = 1;
		this.bodyRt.Text = string.Empty;
		// 
		// savedFilesLbl
		// 
		this.savedFilesLbl.AutoSize = true;
		this.savedFilesLbl.Location = new Point(3, 1);
		this.savedFilesLbl.Name = ResourceStringLoader.GetString(2050174431);
		this.savedFilesLbl.Size = new Size(120, 13);
		this.savedFilesLbl.TabIndex = 4;
		this.savedFilesLbl.Text = ResourceStringLoader.GetString(2050165219);
		// 
		// savedFilesLb
		// 
		this.savedFilesLb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.savedFilesLb.FormattingEnabled = true;
		this.savedFilesLb.HorizontalScrollbar = true;
		this.savedFilesLb.Location = new Point(3, 21);
		this.savedFilesLb.Name = ResourceStringLoader.GetString(2050165184);
		this.savedFilesLb.Size = new Size(154, 121);
		this.savedFilesLb.TabIndex = 0;
		// 
		// readFilenamesPanel
		// 
		this.readFilenamesPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.readFilenamesPanel.Controls.Add(this.filenamesTree);
		this.readFilenamesPanel.Controls.Add(this.readFilenamesLbl);
		this.readFilenamesPanel.Location = new Point(-1, 3);
		this.readFilenamesPanel.Name = ResourceStringLoader.GetString(2050165045);
		this.readFilenamesPanel.Size = new Size(408, 315);
		this.readFilenamesPanel.TabIndex = 104;
		// 
		// filenamesTree
		// 
		this.filenamesTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.filenamesTree.Location = new Point(1, 74);
		this.filenamesTree.Name = ResourceStringLoader.GetString(2050165033);
		this.filenamesTree.Size = new Size(404, 238);
		this.filenamesTree.TabIndex = 104;
		// 
		// readFilenamesLbl
		// 
		this.readFilenamesLbl.Anchor = AnchorStyles.Top;
		this.readFilenamesLbl.AutoSize = true;
		this.readFilenamesLbl.Location = new Point(17, 8);
		this.readFilenamesLbl.Name = ResourceStringLoader.GetString(2050164998);
		this.readFilenamesLbl.Size = new Size(323, 52);
		this.readFilenamesLbl.TabIndex = 7;
		this.readFilenamesLbl.Text = resources.GetString(ResourceStringLoader.GetString(2050165104));
		// 
		// infoBtn
		// 
		this.infoBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.infoBtn.Image = IconResources.GetImageInfo();
		this.infoBtn.Location = new Point(375, 38);
		this.infoBtn.Name = ResourceStringLoader.GetString(2050165095);
		this.infoBtn.Size = new Size(24, 24);
		this.infoBtn.TabIndex = 103;
		this.infoBtn.UseVisualStyleBackColor = true;
		this.infoBtn.Click += new EventHandler((sender, e) =>
		{
			MessageBox.Show(ResourceStringLoader.GetString(2050163913));
		});
		// 
		// aboutBtn
		// 
		this.aboutBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.aboutBtn.Image = IconResources.GetImageInfo();
		this.aboutBtn.Location = new Point(375, 11);
		this.aboutBtn.Name = ResourceStringLoader.GetString(2050165085);
		this.aboutBtn.Size = new Size(24, 24);
		this.aboutBtn.TabIndex = 102;
		this.aboutBtn.UseVisualStyleBackColor = true;
		this.aboutBtn.Click += new EventHandler(this.aboutBtn_Click);
		// 
		// ruleLogLbl
		// 
		this.ruleLogLbl.Anchor = AnchorStyles.Top;
		this.ruleLogLbl.AutoSize = true;
		this.ruleLogLbl.Location = new Point(11, 77);
		this.ruleLogLbl.Name = ResourceStringLoader.GetString(2050164927);
		this.ruleLogLbl.Size = new Size(383, 26);
		this.ruleLogLbl.TabIndex = 6;
		this.ruleLogLbl.Text = ResourceStringLoader.GetString(2050164904);
		// 
		// rulesListView
		// 
		this.rulesListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.rulesListView.Columns.AddRange(new ColumnHeader[] { this.typeColumn, this.matchedColumn, this.logDataColumn });
		this.rulesListView.Enabled = false;
		this.rulesListView.Location = new Point(3, 118);
		this.rulesListView.Name = ResourceStringLoader.GetString(2050164851);
		this.rulesListView.Size = new Size(404, 197);
		this.rulesListView.TabIndex = 5;
		this.rulesListView.UseCompatibleStateImageBehavior = false;
		this.rulesListView.View = View.Details;
		// 
		// typeColumn
		// 
		this.typeColumn.Text = ResourceStringLoader.GetString(2050164836);
		this.typeColumn.Width = 200;
		// 
		// matchedColumn
		// 
		this.matchedColumn.Text = ResourceStringLoader.GetString(2050164819);
		// 
		// logDataColumn
		// 
		this.logDataColumn.Text = ResourceStringLoader.GetString(2050164802);
		this.logDataColumn.Width = 600;
		// 
		// ruleNameLbl
		// 
		this.ruleNameLbl.AutoSize = true;
		this.ruleNameLbl.Location = new Point(8, 44);
		this.ruleNameLbl.Name = ResourceStringLoader.GetString(2050164809);
		this.ruleNameLbl.Size = new Size(89, 13);
		this.ruleNameLbl.TabIndex = 4;
		this.ruleNameLbl.Text = ResourceStringLoader.GetString(2050165693);
		// 
		// filenameLbl
		// 
		this.filenameLbl.AutoSize = true;
		this.filenameLbl.Location = new Point(8, 17);
		this.filenameLbl.Name = ResourceStringLoader.GetString(2050165653);
		this.filenameLbl.Size = new Size(99, 13);
		this.filenameLbl.TabIndex = 3;
		this.filenameLbl.Text = ResourceStringLoader.GetString(2050165641);
		// 
		// ruleNameCb
		// 
		this.ruleNameCb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.ruleNameCb.DropDownStyle = ComboBoxStyle.DropDownList;
		this.ruleNameCb.Enabled = false;
		this.ruleNameCb.FormattingEnabled = true;
		this.ruleNameCb.Location = new Point(113, 41);
		this.ruleNameCb.Name = ResourceStringLoader.GetString(2050165732);
		this.ruleNameCb.Size = new Size(256, 21);
		this.ruleNameCb.TabIndex = 2;
		this.ruleNameCb.SelectedIndexChanged += new EventHandler(this.ruleNameCb_SelectedIndexChanged);
		// 
		// filenameCb
		// 
		this.filenameCb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.filenameCb.DropDownStyle = ComboBoxStyle.DropDownList;
		this.filenameCb.Enabled = false;
		this.filenameCb.FormattingEnabled = true;
		this.filenameCb.Location = new Point(113, 14);
		this.filenameCb.Name = ResourceStringLoader.GetString(2050165721);
		this.filenameCb.Size = new Size(256, 21);
		this.filenameCb.TabIndex = 1;
		this.filenameCb.SelectedIndexChanged += new EventHandler((sender, e) =>
		{
			// load the rule metrics for the selected filename
			if (this.filenameCb.SelectedItem != null)
			{
				string filename = this.filenameCb.SelectedItem.ToString();
				this.selectedRuleMetrics = this.selectedEmailData.GetRuleMetricsForFilename(filename);
				this.ruleNameCb.Items.Clear();
				this.rulesListView.Items.Clear();
				this.rulesListView.Enabled = false;
				this.ruleNameCb.Items.AddRange(this.selectedRuleMetrics.GetOrderedRuleNames(GetSearchCriteria()).ToArray());
				this.ruleNameCb.Enabled = true;
				SelectDataAvailable();
			}
		});
		// 
		// rulesTb
		// 
		this.rulesTb.Location = new Point(148, 42);
		this.rulesTb.Name = ResourceStringLoader.GetString(2050165554);
		this.rulesTb.Size = new Size(234, 20);
		this.rulesTb.TabIndex = 0;
		this.rulesTb.TextChanged += new EventHandler(this.searchTb_TextChanged);
		// 
		// rulesLbl
		// 
		this.rulesLbl.AutoSize = true;
		this.rulesLbl.Location = new Point(41, 45);
		this.rulesLbl.Name = ResourceStringLoader.GetString(2050165543);
		this.rulesLbl.Size = new Size(101, 13);
		this.rulesLbl.TabIndex = 1;
		this.rulesLbl.Text = ResourceStringLoader.GetString(2050164585);
		// 
		// onlyFilesSavedCB
		// 
		this.onlyFilesSavedCB.AutoSize = true;
		this.onlyFilesSavedCB.Location = new Point(571, 44);
		this.onlyFilesSavedCB.Name = ResourceStringLoader.GetString(2050165533);
		this.onlyFilesSavedCB.Size = new Size(184, 17);
		this.onlyFilesSavedCB.TabIndex = 2;
		this.onlyFilesSavedCB.Text = ResourceStringLoader.GetString(2050165620);
		this.onlyFilesSavedCB.UseVisualStyleBackColor = true;
		this.onlyFilesSavedCB.CheckedChanged += new EventHandler(this.ruleMatchExactCB_CheckedChanged);
		// 
		// filterGroupBox
		// 
		this.filterGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.filterGroupBox.Controls.Add(this.settingsBtn);
		this.filterGroupBox.Controls.Add(this.ruleMatchExactCB);
		this.filterGroupBox.Controls.Add(this.filterHintLbl);
		this.filterGroupBox.Controls.Add(this.filterInfoLbl);
		this.filterGroupBox.Controls.Add(this.sessionDatesLbl);
		this.filterGroupBox.Controls.Add(this.sessionDates);
		this.filterGroupBox.Controls.Add(this.savedFilenameLbl);
		this.filterGroupBox.Controls.Add(this.savedFilenameTb);
		this.filterGroupBox.Controls.Add(this.searchTb);
		this.filterGroupBox.Controls.Add(this.searchLbl);
		this.filterGroupBox.Controls.Add(this.onlyFilesSavedCB);
		this.filterGroupBox.Controls.Add(this.rulesLbl);
		this.filterGroupBox.Controls.Add(this.rulesTb);
		this.filterGroupBox.Location = new Point(12, 12);
		this.filterGroupBox.Name = ResourceStringLoader.GetString(2050165599);
		this.filterGroupBox.Size = new Size(848, 103);
		this.filterGroupBox.TabIndex = 3;
		this.filterGroupBox.TabStop = false;
		this.filterGroupBox.Text = ResourceStringLoader.GetString(2050165583);
		// 
		// settingsBtn
		// 
		this.settingsBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.settingsBtn.Location = new Point(764, 16);
		this.settingsBtn.Name = ResourceStringLoader.GetString(2050165402);
		this.settingsBtn.Size = new Size(75, 23);
		this.settingsBtn.TabIndex = 12;
		this.settingsBtn.Text = ResourceStringLoader.GetString(2050165387);
		this.settingsBtn.UseVisualStyleBackColor = true;
		this.settingsBtn.Click += new EventHandler(this.settingsBtn_Click);
		// 
		// ruleMatchExactCB
		// 
		this.ruleMatchExactCB.AutoSize = true;
		this.ruleMatchExactCB.Location = new Point(388, 44);
		this.ruleMatchExactCB.Name = ResourceStringLoader.GetString(2050165499);
		this.ruleMatchExactCB.Size = new Size(85, 17);
		this.ruleMatchExactCB.TabIndex = 11;
		this.ruleMatchExactCB.Text = ResourceStringLoader.GetString(2050165456);
		this.ruleMatchExactCB.UseVisualStyleBackColor = true;
		this.ruleMatchExactCB.CheckedChanged += new EventHandler((sender, e) =>
		{
			this.rulesLbl.Text = this.ruleMatchExactCB.Checked ? ResourceStringLoader.GetString(2050164550) : ResourceStringLoader.GetString(2050164585);
			LoadData();
		});
		// 
		// filterHintLbl
		// 
		this.filterHintLbl.AutoSize = true;
		this.filterHintLbl.Location = new Point(388, 18);
		this.filterHintLbl.Name = ResourceStringLoader.GetString(2050165446);
		this.filterHintLbl.Size = new Size(307, 13);
		this.filterHintLbl.TabIndex = 10;
		this.filterHintLbl.Text = ResourceStringLoader.GetString(2050165299);
		// 
		// filterInfoLbl
		// 
		this.filterInfoLbl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.filterInfoLbl.AutoSize = true;
		this.filterInfoLbl.Location = new Point(542, 0);
		this.filterInfoLbl.Name = ResourceStringLoader.GetString(2050165371);
		this.filterInfoLbl.Size = new Size(294, 13);
		this.filterInfoLbl.TabIndex = 9;
		this.filterInfoLbl.Text = ResourceStringLoader.GetString(2050165348);
		// 
		// sessionDatesLbl
		// 
		this.sessionDatesLbl.AutoSize = true;
		this.sessionDatesLbl.Location = new Point(18, 18);
		this.sessionDatesLbl.Name = ResourceStringLoader.GetString(2050166182);
		this.sessionDatesLbl.Size = new Size(124, 13);
		this.sessionDatesLbl.TabIndex = 8;
		this.sessionDatesLbl.Text = ResourceStringLoader.GetString(2050166163);
		// 
		// sessionDates
		// 
		this.sessionDates.DropDownStyle = ComboBoxStyle.DropDownList;
		this.sessionDates.FormatString = ResourceStringLoader.GetString(2050166157);
		this.sessionDates.FormattingEnabled = true;
		this.sessionDates.Location = new Point(148, 15);
		this.sessionDates.Name = ResourceStringLoader.GetString(2050166261);
		this.sessionDates.Size = new Size(234, 21);
		this.sessionDates.TabIndex = 7;
		this.sessionDates.SelectedIndexChanged += new EventHandler((sender, e) =>
		{
			string sessionText = this.sessionDates.SelectedItem == null ? string.Empty : ((DateTime)this.sessionDates.SelectedItem).ToString();
			this.sessionDates.Text = sessionText;
			LoadData();
		});
		// 
		// savedFilenameLbl
		// 
		this.savedFilenameLbl.AutoSize = true;
		this.savedFilenameLbl.Location = new Point(442, 72);
		this.savedFilenameLbl.Name = ResourceStringLoader.GetString(2050174282);
		this.savedFilenameLbl.Size = new Size(123, 13);
		this.savedFilenameLbl.TabIndex = 6;
		this.savedFilenameLbl.Text = ResourceStringLoader.GetString(2050166253);
		// 
		// savedFilenameTb
		// 
		this.savedFilenameTb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.savedFilenameTb.Location = new Point(571, 69);
		this.savedFilenameTb.Name = ResourceStringLoader.GetString(2050166223);
		this.savedFilenameTb.Size = new Size(265, 20);
		this.savedFilenameTb.TabIndex = 5;
		this.savedFilenameTb.TextChanged += new EventHandler((sender, e) =>
		{
			LoadData();
		});
		// 
		// searchTb
		// 
		this.searchTb.Location = new Point(148, 68);
		this.searchTb.Name = ResourceStringLoader.GetString(2050166053);
		this.searchTb.Size = new Size(234, 20);
		this.searchTb.TabIndex = 4;
		this.searchTb.TextChanged += new EventHandler((sender, e) =>
		{
			LoadData();
		});
		// 
		// searchLbl
		// 
		this.searchLbl.AutoSize = true;
		this.searchLbl.Location = new Point(10, 71);
		this.searchLbl.Name = ResourceStringLoader.GetString(2050174105);
		this.searchLbl.Size = new Size(132, 13);
		this.searchLbl.TabIndex = 3;
		this.searchLbl.Text = ResourceStringLoader.GetString(2050166019);
		// 
		// LastRunReportForm
		// 
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.ClientSize = new Size(863, 451);
		this.Controls.Add(this.filterGroupBox);
		this.Controls.Add(this.mainSplitContainer);
		this.MinimumSize = new Size(879, 489);
		this.Name = ResourceStringLoader.GetString(2050166114);
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = ResourceStringLoader.GetString(2050166105);
		this.mainSplitContainer.Panel1.ResumeLayout(false);
		this.mainSplitContainer.Panel2.ResumeLayout(false);
		this.mainSplitContainer.Panel2.PerformLayout();
		((ISupportInitialize)this.mainSplitContainer).EndInit();
		this.mainSplitContainer.ResumeLayout(false);
		this.emailsSplitContainer.Panel1.ResumeLayout(false);
		this.emailsSplitContainer.Panel1.PerformLayout();
		this.emailsSplitContainer.Panel2.ResumeLayout(false);
		((ISupportInitialize)this.emailsSplitContainer).EndInit();
		this.emailsSplitContainer.ResumeLayout(false);
		this.bodySplitContainer.Panel1.ResumeLayout(false);
		this.bodySplitContainer.Panel1.PerformLayout();
		this.bodySplitContainer.Panel2.ResumeLayout(false);
		this.bodySplitContainer.Panel2.PerformLayout();
		((ISupportInitialize)this.bodySplitContainer).EndInit();
		this.bodySplitContainer.ResumeLayout(false);
		this.readFilenamesPanel.ResumeLayout(false);
		this.readFilenamesPanel.PerformLayout();
		this.filterGroupBox.ResumeLayout(false);
		this.filterGroupBox.PerformLayout();
		this.ResumeLayout(false);
	}
}
