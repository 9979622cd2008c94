/*
 * Edits one rule in two modes: a plain search expression written back to a caller control's text,
 * or an AdvancedExtraction whose settings are shown across the tab pages. LoadExtraction picks the
 * mode, fills the controls and, in extraction mode, builds a working copy, _newExtraction. Every
 * input control is wired to Control_Updated, which copies the controls into that working copy and
 * calls ViewUpdated to run it against the preview text. The caller's own object or control is only
 * written when Done is clicked. Radio button arrays map to enum values by position, so their order
 * must match the enums.
 */
using System;
using MailAttachmentDownloader.BaseTools;
using System.Windows.Forms;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using MailAttachmentDownloader.BaseTools.Rules;
using System.Linq;
using System.Collections.Generic;

public sealed partial class ExtractionSettingsForm : Form {
	/// <summary>
	/// Carries the full error message on lblResult when a preview run throws.
	/// </summary>
	private ToolTip tt = new ToolTip();
	/// <summary>
	/// Set only when LoadExtraction receives a null extraction; btnOk_Click checks it before
	/// _callerExtraction.
	/// </summary>
	private Control callerControl = null;
	/// <summary>
	/// The caller's extraction, changed only by btnOk_Click so that Cancel leaves it untouched.
	/// </summary>
	private AdvancedExtraction _callerExtraction = null;
	/// <summary>
	/// Working copy rebuilt from the controls for every preview run; null in plain criteria mode.
	/// </summary>
	private AdvancedExtraction _newExtraction = null;

	public ExtractionSettingsForm() {
		InitializeComponent();

		// other initialization
		rtxtText.AllowDrop = true;
		// Dropping a file onto the preview box loads that file's lines into it.
		rtxtText.DragDrop += new DragEventHandler(rtxtPreview_DragDrop);
		EventHandler changedEvent = new EventHandler(Control_Updated);
		// Passing the form itself lets registerControls walk the whole control tree; this runs
		// before any tab page is removed, so controls on every page get wired.
		registerControls(
			changedEvent,
			new[] { this });
	}

	/// <summary>
	/// Load a text file and load into the preview screen
	/// </summary>
	private void displayTextFromFile(string filename)
	{
		try
		{
			if (string.IsNullOrEmpty(filename))
				throw new Exception("No filename provided");

			// Assigning Lines replaces the whole preview text.
			string[] lines = AdvancedExtractionAction.GetLinesFromFile(filename);
			rtxtText.Lines = lines;
		}
		catch (Exception ex)
		{
			// An empty name or a read failure only shows a message box; the preview keeps its old
			// text.
			MessageBox.Show("Error opening file: " + ex.Message);
		}
	}

	/// <summary>
	/// Allow files that are dropped onto the preview screen
	/// </summary>
	private void rtxtPreview_DragDrop(object sender, DragEventArgs e)
	{
		// The data format name comes from resources; only the first dropped name is used.
		object fileNameObject = e.Data.GetData(ResourceStringLoader.GetString(2050219099));

		if (fileNameObject != null)
		{
			string[] fileNameArray = fileNameObject as string[];
			if (fileNameArray != null && !string.IsNullOrWhiteSpace(fileNameArray[0]))
			{
				displayTextFromFile(fileNameArray[0]);
			}
		}
	}

	private void registerControls(EventHandler eventHandler, IEnumerable<Control> controlArray)
	{
		foreach (Control loopControl in controlArray)
		{
			// The preview box is skipped so typing in it does not rerun the extraction; its Leave
			// handler does that instead.
			if (loopControl == rtxtText)
			{
				// leave event is attached
				continue;
			}
			// Exact type comparison, so subclasses of these controls are not wired; RichTextBox is
			// handled by its own branch below.
			if (loopControl.GetType() == typeof(RadioButton))
			{
				((RadioButton)loopControl).CheckedChanged += eventHandler;
			}
			if (loopControl.GetType() == typeof(TextBox))
			{
				((TextBox)loopControl).TextChanged += eventHandler;
			}
			if (loopControl.GetType() == typeof(ComboBox))
			{
				((ComboBox)loopControl).SelectedIndexChanged += eventHandler;
			}
			if (loopControl.GetType() == typeof(NumericUpDown))
			{
				((NumericUpDown)loopControl).ValueChanged += eventHandler;
			}
			if (loopControl.GetType() == typeof(RichTextBox))
			{
				((RichTextBox)loopControl).TextChanged += eventHandler;
			}
			if (loopControl.GetType() == typeof(CheckBox))
			{
				((CheckBox)loopControl).CheckedChanged += eventHandler;
			}
			// Recurses into containers such as tab pages, panels and group boxes so nested inputs
			// are reached.
			if (loopControl.HasChildren)
			{
				registerControls(eventHandler, loopControl.Controls.OfType<Control>());
			}
		}
	}

	/// <summary>
	/// In plain mode only the match check in ViewUpdated runs.
	/// </summary>
	private void Control_Updated(object sender, EventArgs e)
	{
		if (_newExtraction != null)
			ApplyControlsToObject(_newExtraction);
		ViewUpdated();
	}

	public void LoadExtraction(System.Windows.Forms.Control callerControl, AdvancedExtraction extraction)
	{
		// Cleared first so the list is refilled only from the criteria parsed below.
		rtxtSearchTerms.Lines = new string[0];
		txtRegEx.Enabled = true;
		EnableAndShowTabControl(extraction);

		if (extraction != null)
		{
			_callerExtraction = extraction;
			txtRegEx.Text = extraction.SearchRegEx;
			// Change events raised while the controls are filled act on the previous working copy,
			// or on none; the new copy is built afterwards and then takes every loaded value from
			// the controls.
			LoadExtractionControl(_callerExtraction);
			// Only FieldName and Source come from the caller's object; ApplyControlsToObject sets
			// everything else.
			_newExtraction = new AdvancedExtraction(_callerExtraction.FieldName, _callerExtraction.Source);
			ApplyControlsToObject(_newExtraction);
		}
		else
		{
			// called from EmailRule
			this.callerControl = callerControl;
			// Plain mode requires a non-null callerControl; its text becomes the criteria.
			txtRegEx.Text = this.callerControl.Text;
			_callerExtraction = null;
			_newExtraction = null;
		}

		if (!string.IsNullOrWhiteSpace(txtRegEx.Text))
		{
			// Splits on a separator string and then looks for a piece that is not a single
			// delimited term: it must start and end with the delimiter and contain neither the
			// delimiter nor a second resource string inside.
			string[] criteria = txtRegEx.Text.Split(new string[] { ResourceStringLoader.GetString(2050219082) }, StringSplitOptions.RemoveEmptyEntries);
			string badCriteria = criteria.FirstOrDefault(str => {return !str.StartsWith(ResourceStringLoader.GetString(2050182656)) || !str.EndsWith(ResourceStringLoader.GetString(2050182656)) || str.Substring(1, str.Length-2).Contains(ResourceStringLoader.GetString(2050182656)) || str.Substring(1, str.Length - 2).Contains(ResourceStringLoader.GetString(2050205884));});
			// Only when every piece passes is the list filled with the pieces, single quotes
			// trimmed. Setting Lines fires rtxtSearchTerms_TextChanged, which rebuilds txtRegEx.
			if (badCriteria == null || badCriteria.Length == 0)
			{
				// can be a multi valued field
				rtxtSearchTerms.Lines = criteria.Select(eq => eq.Trim('\'')).ToArray();
			}
			// The expression box stays editable only when no term list was recognised.
			txtRegEx.Enabled = (rtxtSearchTerms.Lines.Length == 0);
		}

		ViewUpdated();
	}

	/// <summary>
	/// Returns false and shows the exception message when the preview run throws.
	/// </summary>
	private bool ViewUpdated()
	{
		try
		{
			if (_newExtraction == null)
			{
				// Plain mode only reports whether the expression matches the preview text, using a
				// mode string from resources.
				bool match = EMailRule.checkMatch(rtxtText.Text, txtRegEx.Text, ResourceStringLoader.GetString(2050219953));
				lblResult.Text = (match ? "true" : "false");
				return true;
			}

			int start, length;
			ApplyControlsToObject(_newExtraction);
			object result = _newExtraction.ExtractData(rtxtText.Text, out start, out length);

			// only change the text box highlight if the cursor is not in the text box
			if (!rtxtText.Focused)
			{
				// The matched range is replaced in the preview by the extracted value and then
				// selected. Example: text "Invoice 123 due", start 8, length 3, result "0123"
				// gives "Invoice 0123 due" with characters 8 to 11 selected.
				if (start >= 0 && length > 0)
				{
					string originalText = rtxtText.Text;
					rtxtText.Text = originalText.Substring(0, start) + result + originalText.Substring(start + length);
					// Length is recomputed because the result can be longer or shorter than the
					// matched text.
					length = result.ToString().Length;
					rtxtText.Select(start, length);
					// Keeps the highlight visible while the box does not have focus.
					rtxtText.HideSelection = false;
				}
				else
				{
					rtxtText.Select(0, 0);
				}
			}
			// An empty or whitespace result is shown as a skipped rule rather than as a value.
			lblResult.Text = (string.IsNullOrWhiteSpace(result.ToString()) ? "[rule skipped]" : ("Value:" + result.ToString()));
			return true;
		}
		catch (Exception ex)
		{
			lblResult.Text = "Error:" + ex.Message;
			tt.SetToolTip(lblResult, "Error:" + ex.Message);
			return false;
		}
	}
	private void txtRegEx_TextChanged(object sender, EventArgs e)
	{
		ViewUpdated();
	}

	private void rtxtSearchTerms_TextChanged(object sender, EventArgs e)
	{
		// A non-empty list takes over the expression: each line is wrapped in the delimiter and
		// joined with the separator, the same format LoadExtraction parses back into lines.
		if (!string.IsNullOrWhiteSpace(rtxtSearchTerms.Text))
		{
			txtRegEx.Clear();
			txtRegEx.Enabled = false;
			txtRegEx.Text = string.Join(ResourceStringLoader.GetString(2050219082), rtxtSearchTerms.Lines.Select(line => ResourceStringLoader.GetString(2050182656) + line + ResourceStringLoader.GetString(2050182656)).ToArray());
			return;
		}
		// Emptying the list re-enables the box but keeps its current text.
		txtRegEx.Enabled = true;
	}

	private void btnShowExample_Click(object sender, EventArgs e)
	{
		DialogResult result;
		// The prompt text depends on the mode, but a Yes answer opens the same documentation page
		// in either mode.
		if (_callerExtraction == null)
			result = MessageBox.Show("This changes the rule entirely to the Advanced Extraction Rule. Continue?", "Append, List, Replace", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
		else
			result = MessageBox.Show("Regular Expression Examples will be opened in your web browser. Continue?", "Information", MessageBoxButtons.YesNo, MessageBoxIcon.Information);

		if (result == DialogResult.Yes)
		{
			try
			{
				// A failure to launch the browser is ignored.
				System.Diagnostics.Process.Start("http://msdn.microsoft.com/library/az24scfc.aspx");
			}
			catch (Exception)
			{
				return;
			}
		}
	}

	/// <summary>
	/// Copies every control into the given extraction; a null extraction is a no-op.
	/// </summary>
	private void ApplyControlsToObject(AdvancedExtraction extraction)
	{
		if (extraction == null)
			return;

		// TabPageMatching
		extraction.SearchRegEx = txtRegEx.Text;
		extraction.SearchOccurrence = (int)nudOccurrence.Value;
		extraction.SearchFollowedBy = txtFollowedBy.Text;
		extraction.SearchCaseSensitive = chkFollowedByCCaseSensitive.Checked;

		// TabPageExtraction
		int strategyIndex = which(getStrategyRadioButtons());
		// The checked button's index picks the enum value at that position in Enum.GetValues
		// order, which is sorted by underlying value. No checked button gives the default value.
		// Example: the third button checked gives index 2, the third enum value.
		extraction.ExtractionStrategy = (strategyIndex < 0 || strategyIndex > 3) ? default(ExtractionStrategy) : (ExtractionStrategy)Enum.GetValues(typeof(ExtractionStrategy)).GetValue(strategyIndex);
		extraction.ExtractionStrategyAnyWordsText = new List<string>(rtxtStrategyAnyWordsText.Lines);
		extraction.ExtractionStrategyNumberOfCharactersValue = (int)nudStrategyGetFirstOrLastCharactersValue.Value;

		// TabPageTransform
		extraction.TransformRemoveSpaces = chkTransformRemoveSpaces.Checked;
		extraction.TransformRemoveAtStart = (int)nudRemoveFromStart.Value;
		extraction.TransformRemoveAtEnd = (int)nudRemoveFromEnd.Value;
		extraction.TransformCase = chkTransformCase.Checked;
		// With no selection SelectedIndex is -1, and GetValue throws IndexOutOfRangeException.
		extraction.TransformCaseCharacters = (TransformCaseCharacters)Enum.GetValues(typeof(TransformCaseCharacters)).GetValue(cmbTransformCaseCharacters.SelectedIndex);
		extraction.TransformCaseType = (TransformCaseType)Enum.GetValues(typeof(TransformCaseType)).GetValue(cmbTransformCaseType.SelectedIndex);
		extraction.TransformTruncate = chkTransformTruncate.Checked;
		extraction.TransformTruncateNumberOfCharacters = (int)nudTruncateNumberOfCharacters.Value;
		extraction.TransformConvertToType = (TransformConvertToType)Enum.GetValues(typeof(TransformConvertToType)).GetValue(cmbTransformConvertToTypeCase.SelectedIndex);
		extraction.TransformRestrictNumberOfDecimals = (int)nudConvertToPrecisionValue.Value;

		Dictionary<string, string> substitutions = new Dictionary<string, string>();
		// The grid's blank new row has a null value and is skipped; for repeated keys the first
		// row wins.
		foreach (DataGridViewRow row in dataGridView1.Rows)
		{
			if (row.Cells["TransformSubstitutionsValue"].Value != null)
			{
				string key = row.Cells["TransformSubstitutionsValue"].Value.ToString();
				string replacement = (row.Cells["TransformSubstitutionsReplacement"].Value == null ? string.Empty : row.Cells["TransformSubstitutionsReplacement"].Value.ToString());
				if (!substitutions.ContainsKey(key))
					substitutions.Add(key, replacement);
			}
		}
		extraction.TransformSubstitutions = substitutions;

		// TabPageValidation
		int validationIndex = which(getValidationRadioButtons());
		// Four validation buttons, so valid indexes are 0 to 3.
		extraction.ValidationStrategy = (validationIndex < 0 || validationIndex > 3) ? default(ValidationStrategy) : (ValidationStrategy)Enum.GetValues(typeof(ValidationStrategy)).GetValue(validationIndex);
		extraction.ValidationStrategyBetweenStart = (int)txtValidationStrategyBetweenStart.Value;
		extraction.ValidationStrategyBetweenEnd = (int)txtValidationStrategyBetweenEnd.Value;

		// TabPageExtractionFailureStrategy
		int failureIndex = which(getFailureStrategyRadioButtons());
		// Three failure buttons, so valid indexes are 0 to 2.
		extraction.FailureStrategy = (failureIndex < 0 || failureIndex > 2) ? default(FailureStrategy) : (FailureStrategy)Enum.GetValues(typeof(FailureStrategy)).GetValue(failureIndex);
		extraction.FailureStrategyDefaultToText = txtFailureStrategyIfNoMatchKeepOriginalValueIs.Text;
	}

	private bool EnableAndShowTabControl(AdvancedExtraction extraction)
	{
		if (extraction == null)
		{
			// The chained assignment sets all three to the same value. Plain mode shows the term
			// list and removes the extraction pages and the occurrence panel.
			label1.Visible = rtxtSearchTerms.Enabled = label2.Enabled = true;

			HideTabPages(new[] { tabPageExtraction, tabPageTransform, tabPageValidation, tabPageNoMatch });
			groupbox2.Visible = false;

			chkFollowedByCCaseSensitive.Checked = false;
			panelLeft_Left.Text = "Criteria: Regular Expression";
			this.Text = "Standard Extraction rule";
			lblField.Text = "Type in some Text to check if it Matches";
			// Repaints at once so the mode switch is visible before loading continues.
			this.Update();
			return false;
		}
		else
		{
			label1.Visible = rtxtSearchTerms.Enabled = label2.Enabled = false;

			DisplayTabPages(new[] { tabPageExtraction, tabPageTransform, tabPageValidation, tabPageNoMatch });
			groupbox2.Visible = true;
			lblField.Text = "Add some text to check matching";
			panelLeft_Left.Text = "Rule";
			this.Text = "Extraction";
			this.Update();
			return true;
		}
	}

	private void LoadExtractionControl(AdvancedExtraction extraction)
	{
		// Returns early in plain mode; in extraction mode it shows the pages again.
		if (!EnableAndShowTabControl(extraction))
			return;

		// TabPageMatching
		nudOccurrence.Value = extraction.SearchOccurrence;
		txtFollowedBy.Text = extraction.SearchFollowedBy;
		chkFollowedByCCaseSensitive.Checked = extraction.SearchCaseSensitive;

		// TabPageExtraction
		SetRadioButtonChecked((int)extraction.ExtractionStrategy, getStrategyRadioButtons());
		rtxtStrategyAnyWordsText.Lines = (extraction.ExtractionStrategyAnyWordsText == null ? new string[0] : extraction.ExtractionStrategyAnyWordsText.ToArray());
		nudStrategyGetFirstOrLastCharactersValue.Value = extraction.ExtractionStrategyNumberOfCharactersValue;

		// TabPageTransform
		chkTransformRemoveSpaces.Checked = extraction.TransformRemoveSpaces;
		nudRemoveFromStart.Value = extraction.TransformRemoveAtStart;
		nudRemoveFromEnd.Value = extraction.TransformRemoveAtEnd;
		chkTransformCase.Checked = extraction.TransformCase;
		cmbTransformCaseCharacters.SelectedIndex = (int)extraction.TransformCaseCharacters;
		cmbTransformCaseType.SelectedIndex = (int)extraction.TransformCaseType;
		chkTransformTruncate.Checked = extraction.TransformTruncate;
		nudTruncateNumberOfCharacters.Value = extraction.TransformTruncateNumberOfCharacters;
		cmbTransformConvertToTypeCase.SelectedIndex = (int) extraction.TransformConvertToType;
		nudConvertToPrecisionValue.Value = extraction.TransformRestrictNumberOfDecimals;

		// The grid is rebuilt from the dictionary, one row per key.
		dataGridView1.Rows.Clear();
		if (extraction.TransformSubstitutions != null)
		{
			foreach (string key in extraction.TransformSubstitutions.Keys)
			{
				dataGridView1.Rows.Add(new object[] {key, extraction.TransformSubstitutions[key] });
			}
		}

		// TabPageValidation
		SetRadioButtonChecked((int)extraction.ValidationStrategy, getValidationRadioButtons());
		txtValidationStrategyBetweenStart.Value = extraction.ValidationStrategyBetweenStart;
		txtValidationStrategyBetweenEnd.Value = extraction.ValidationStrategyBetweenEnd;

		// TabPageExtractionFailureStrategy
		SetRadioButtonChecked((int) extraction.FailureStrategy, getFailureStrategyRadioButtons());
		txtFailureStrategyIfNoMatchKeepOriginalValueIs.Text = extraction.FailureStrategyDefaultToText;
	}

	/// <summary>
	/// The order of each button array defines which enum value each button stands for.
	/// </summary>
	private RadioButton[] getFailureStrategyRadioButtons()
	{
		return new RadioButton[] { rbFailureStrategyKeepOriginalValue, rbFailureStrategyIfValidationFails, rbFailureStrategyIfNoMatch };
	}

	private RadioButton[] getValidationRadioButtons()
	{
		return new RadioButton[] { rbValidationStrategyAlwaysTrue, rbValidationStrategyRegEx, rbValidationStrategyBetween, rbValidationStrategyIsNotEmpty };
	}

	private RadioButton[] getStrategyRadioButtons()
	{
		return new RadioButton[] { rbStrategyEntireRegExMatch, rbStrategyRegEx, rbStrategyGetFirstOrLastCharacters, rbStrategyAnyWordsText };
	}

	/// <summary>
	/// Returns the index of the first checked button, or -1 if none is checked.
	/// </summary>
	private int which(RadioButton[] radioButtons)
	{
		for (int n = 0; n < radioButtons.Length; n++)
		{
			if (radioButtons[n].Checked)
				return n;
		}
		return -1;
	}

	private RadioButton SetRadioButtonChecked(int setIndex, RadioButton[] radioButtons)
	{
		// An index past the end leaves the buttons unchanged and returns null; a negative index
		// throws.
		if (setIndex < radioButtons.Length)
		{
			radioButtons[setIndex].Checked = true;
			return radioButtons[setIndex];
		}

		return null;
	}

	private void button3_Click(object sender, EventArgs e)
	{
		// Run Extraction: refreshes the working copy and the preview on demand.
		if (_newExtraction != null)
		{
			ApplyControlsToObject(_newExtraction);
		}
		ViewUpdated();
	}

	private void btnExtract_Click(object sender, EventArgs e)
	{
		try
		{
			// Opens documentation in the browser; launch failures are ignored.
			System.Diagnostics.Process.Start("http://msdn.microsoft.com/en-us/library/system.text.regularexpressions.regex.aspx");
		}
		catch (Exception)
		{
			return;
		}
	}

	private void rtxtText_Leave(object sender, EventArgs e)
	{
		ViewUpdated();
	}

	/// <summary>
	/// Pages are removed from the TabControl rather than hidden; AddTabPage appends, so the call
	/// order fixes the tab order.
	/// </summary>
	private void HideTabPages(TabPage[] tabPages)
	{
		foreach (TabPage tabPage in tabPages)
		{
			RemoveTabPage(tabPage);
		}
	}

	private void AddTabPage(TabPage tabPage)
	{
		// The Contains check makes repeated calls harmless.
		if (!tabCtrlMain.TabPages.Contains(tabPage))
			tabCtrlMain.TabPages.Add(tabPage);
	}

	private void RemoveTabPage(TabPage tabPage)
	{
		if (tabCtrlMain.TabPages.Contains(tabPage))
			tabCtrlMain.TabPages.Remove(tabPage);
	}

	private void DisplayTabPages(TabPage[] tabPages)
	{
		foreach (TabPage tabPage in tabPages)
		{
			AddTabPage(tabPage);
		}
	}

	private void btnPasteFromFile_Click(object sender, EventArgs e)
	{
		OpenFileDialog openFileDialog1 = new OpenFileDialog();
		try
		{
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				displayTextFromFile(openFileDialog1.FileName);
			}
		}
		finally
		{
			// The dialog is disposed even if ShowDialog or loading throws.
			openFileDialog1.Dispose();
		}
	}

	private void btnOk_Click(object sender, EventArgs e)
	{
		// The designer gives this button DialogResult.OK, so the form closes after this runs.
		// Plain mode is written back first; otherwise the caller's extraction receives the control
		// values.
		if (callerControl != null)
		{
			callerControl.Text = txtRegEx.Text;
		}
		else if (_callerExtraction != null)
		{
			ApplyControlsToObject(_callerExtraction);
		}
	}
}
