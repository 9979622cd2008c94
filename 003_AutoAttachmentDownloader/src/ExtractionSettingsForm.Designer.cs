partial class ExtractionSettingsForm {
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing) {
		if (disposing && (components != null)) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
		this.btnCancel = new System.Windows.Forms.Button();
		this.btnOk = new System.Windows.Forms.Button();
		this.lblField = new System.Windows.Forms.Label();
		this.txtRegEx = new System.Windows.Forms.TextBox();
		this.pnlExample = new System.Windows.Forms.Panel();
		this.lblResult = new System.Windows.Forms.Label();
		this.lblExample = new System.Windows.Forms.Label();
		this.button2 = new System.Windows.Forms.Button();
		this.panelLeft = new System.Windows.Forms.SplitContainer();
		this.panelLeft_Left = new System.Windows.Forms.GroupBox();
		this.tabCtrlMain = new System.Windows.Forms.TabControl();
		this.tabPageMatching = new System.Windows.Forms.TabPage();
		this.pnLRegEx = new System.Windows.Forms.Panel();
		this.label1 = new System.Windows.Forms.Label();
		this.rtxtSearchTerms = new System.Windows.Forms.RichTextBox();
		this.label2 = new System.Windows.Forms.Label();
		this.groupbox2 = new System.Windows.Forms.Panel();
		this.chkFollowedByCCaseSensitive = new System.Windows.Forms.CheckBox();
		this.lblPatternTypes = new System.Windows.Forms.Label();
		this.label4 = new System.Windows.Forms.Label();
		this.txtFollowedBy = new System.Windows.Forms.TextBox();
		this.nudOccurrence = new System.Windows.Forms.NumericUpDown();
		this.tabPageExtraction = new System.Windows.Forms.TabPage();
		this.rtxtStrategyAnyWordsText = new System.Windows.Forms.RichTextBox();
		this.nudStrategyGetFirstOrLastCharactersValue = new System.Windows.Forms.NumericUpDown();
		this.rbStrategyAnyWordsText = new System.Windows.Forms.RadioButton();
		this.rbStrategyGetFirstOrLastCharacters = new System.Windows.Forms.RadioButton();
		this.rbStrategyRegEx = new System.Windows.Forms.RadioButton();
		this.rbStrategyEntireRegExMatch = new System.Windows.Forms.RadioButton();
		this.tabPageTransform = new System.Windows.Forms.TabPage();
		this.nudConvertToPrecisionValue = new System.Windows.Forms.NumericUpDown();
		this.lblConvertToPrecision = new System.Windows.Forms.Label();
		this.lblConvertTo = new System.Windows.Forms.Label();
		this.cmbTransformConvertToTypeCase = new System.Windows.Forms.ComboBox();
		this.pnlTransformSubstitutions = new System.Windows.Forms.Panel();
		this.lblTransformSubstitutionsClickToEdit = new System.Windows.Forms.Label();
		this.dataGridView1 = new System.Windows.Forms.DataGridView();
		this.TransformSubstitutionsValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.TransformSubstitutionsReplacement = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.chkTransformTruncate = new System.Windows.Forms.CheckBox();
		this.lblTruncateNumberOfCharacters = new System.Windows.Forms.Label();
		this.nudTruncateNumberOfCharacters = new System.Windows.Forms.NumericUpDown();
		this.lblAtEndCharacters = new System.Windows.Forms.Label();
		this.lblAtStartCharacters = new System.Windows.Forms.Label();
		this.chkTransformRemoveSpaces = new System.Windows.Forms.CheckBox();
		this.lblRemoveFromStart = new System.Windows.Forms.Label();
		this.chkTransformCase = new System.Windows.Forms.CheckBox();
		this.lblRemoveFromEnd = new System.Windows.Forms.Label();
		this.cmbTransformCaseCharacters = new System.Windows.Forms.ComboBox();
		this.nudRemoveFromEnd = new System.Windows.Forms.NumericUpDown();
		this.cmbTransformCaseType = new System.Windows.Forms.ComboBox();
		this.lblRemoveFromStartCharacters = new System.Windows.Forms.Label();
		this.nudRemoveFromStart = new System.Windows.Forms.NumericUpDown();
		this.tabPageValidation = new System.Windows.Forms.TabPage();
		this.grBoxValidationStrategyBetween = new System.Windows.Forms.GroupBox();
		this.rtxtBetween = new System.Windows.Forms.RichTextBox();
		this.rbValidationStrategyRegEx = new System.Windows.Forms.RadioButton();
		this.rbValidationStrategyIsNotEmpty = new System.Windows.Forms.RadioButton();
		this.rbValidationStrategyAlwaysTrue = new System.Windows.Forms.RadioButton();
		this.lblValidationStrategyBetween = new System.Windows.Forms.Label();
		this.rbValidationStrategyBetween = new System.Windows.Forms.RadioButton();
		this.txtValidationStrategyBetweenEnd = new System.Windows.Forms.NumericUpDown();
		this.txtValidationStrategyBetweenStart = new System.Windows.Forms.NumericUpDown();
		this.tabPageNoMatch = new System.Windows.Forms.TabPage();
		this.grBoxFailureStrategyDefaultToText = new System.Windows.Forms.GroupBox();
		this.rbFailureStrategyIfNoMatch = new System.Windows.Forms.RadioButton();
		this.rbFailureStrategyIfValidationFails = new System.Windows.Forms.RadioButton();
		this.txtFailureStrategyIfNoMatchKeepOriginalValueIs = new System.Windows.Forms.TextBox();
		this.rbFailureStrategyKeepOriginalValue = new System.Windows.Forms.RadioButton();
		this.grouboxRuleType = new System.Windows.Forms.GroupBox();
		this.rtxtText = new System.Windows.Forms.RichTextBox();
		this.btnValidationHelp = new System.Windows.Forms.Button();
		this.btnExtract = new System.Windows.Forms.Button();
		this.btnPasteFromFile = new System.Windows.Forms.Button();
		this.pnlExample.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.panelLeft)).BeginInit();
		this.panelLeft.Panel1.SuspendLayout();
		this.panelLeft.Panel2.SuspendLayout();
		this.panelLeft.SuspendLayout();
		this.panelLeft_Left.SuspendLayout();
		this.tabCtrlMain.SuspendLayout();
		this.tabPageMatching.SuspendLayout();
		this.pnLRegEx.SuspendLayout();
		this.groupbox2.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.nudOccurrence)).BeginInit();
		this.tabPageExtraction.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.nudStrategyGetFirstOrLastCharactersValue)).BeginInit();
		this.tabPageTransform.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.nudConvertToPrecisionValue)).BeginInit();
		this.pnlTransformSubstitutions.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nudTruncateNumberOfCharacters)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nudRemoveFromEnd)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nudRemoveFromStart)).BeginInit();
		this.tabPageValidation.SuspendLayout();
		this.grBoxValidationStrategyBetween.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.txtValidationStrategyBetweenEnd)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.txtValidationStrategyBetweenStart)).BeginInit();
		this.tabPageNoMatch.SuspendLayout();
		this.grBoxFailureStrategyDefaultToText.SuspendLayout();
		this.grouboxRuleType.SuspendLayout();
		this.SuspendLayout();
		// 
		// btnCancel
		// 
		this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.btnCancel.Location = new System.Drawing.Point(629, 477);
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.Size = new System.Drawing.Size(75, 23);
		this.btnCancel.TabIndex = 2;
		this.btnCancel.Text = "Cancel";
		this.btnCancel.UseVisualStyleBackColor = true;
		// 
		// btnOk
		// 
		this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.btnOk.Location = new System.Drawing.Point(710, 477);
		this.btnOk.Name = "btnOk";
		this.btnOk.Size = new System.Drawing.Size(101, 23);
		this.btnOk.TabIndex = 1;
		this.btnOk.Text = "&Done";
		this.btnOk.UseVisualStyleBackColor = true;
		this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
		// 
		// lblField
		// 
		this.lblField.AutoSize = true;
		this.lblField.Location = new System.Drawing.Point(7, 6);
		this.lblField.Name = "lblField";
		this.lblField.Size = new System.Drawing.Size(221, 13);
		this.lblField.TabIndex = 3;
		this.lblField.Text = "Enter a Regular Expression for SEARCH operations:";
		// 
		// txtRegEx
		// 
		this.txtRegEx.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.txtRegEx.Location = new System.Drawing.Point(10, 22);
		this.txtRegEx.Name = "txtRegEx";
		this.txtRegEx.Size = new System.Drawing.Size(248, 20);
		this.txtRegEx.TabIndex = 5;
		this.txtRegEx.TextChanged += new System.EventHandler(this.txtRegEx_TextChanged);
		// 
		// pnlExample
		// 
		this.pnlExample.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.pnlExample.BackColor = System.Drawing.Color.Black;
		this.pnlExample.Controls.Add(this.lblResult);
		this.pnlExample.Controls.Add(this.lblExample);
		this.pnlExample.Location = new System.Drawing.Point(14, 447);
		this.pnlExample.Name = "pnlExample";
		this.pnlExample.Size = new System.Drawing.Size(796, 24);
		this.pnlExample.TabIndex = 6;
		// 
		// lblResult
		// 
		this.lblResult.AutoSize = true;
		this.lblResult.ForeColor = System.Drawing.Color.White;
		this.lblResult.Location = new System.Drawing.Point(45, 5);
		this.lblResult.Name = "lblResult";
		this.lblResult.Size = new System.Drawing.Size(27, 13);
		this.lblResult.TabIndex = 1;
		this.lblResult.Text = "<no result>";
		// 
		// lblExample
		// 
		this.lblExample.AutoSize = true;
		this.lblExample.ForeColor = System.Drawing.Color.White;
		this.lblExample.Location = new System.Drawing.Point(3, 5);
		this.lblExample.Name = "lblExample";
		this.lblExample.Size = new System.Drawing.Size(46, 13);
		this.lblExample.TabIndex = 0;
		this.lblExample.Text = "Example";
		// 
		// button2
		// 
		this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.button2.Image = IconResources.Information_16xLG;
		this.button2.Location = new System.Drawing.Point(264, 20);
		this.button2.Name = "button2";
		this.button2.Size = new System.Drawing.Size(24, 24);
		this.button2.TabIndex = 8;
		this.button2.UseVisualStyleBackColor = true;
		this.button2.Click += new System.EventHandler(this.btnShowExample_Click);
		// 
		// panelLeft
		// 
		this.panelLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.panelLeft.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
		this.panelLeft.Location = new System.Drawing.Point(11, 12);
		this.panelLeft.Name = "panelLeft";
		// 
		// panelLeft.Panel1
		// 
		this.panelLeft.Panel1.Controls.Add(this.panelLeft_Left);
		this.panelLeft.Panel1MinSize = 318;
		// 
		// panelLeft.Panel2
		// 
		this.panelLeft.Panel2.Controls.Add(this.grouboxRuleType);
		this.panelLeft.Size = new System.Drawing.Size(797, 429);
		this.panelLeft.SplitterDistance = 318;
		this.panelLeft.TabIndex = 12;
		// 
		// panelLeft_Left
		// 
		this.panelLeft_Left.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.panelLeft_Left.Controls.Add(this.tabCtrlMain);
		this.panelLeft_Left.Location = new System.Drawing.Point(3, 6);
		this.panelLeft_Left.Name = "panelLeft_Left";
		this.panelLeft_Left.Size = new System.Drawing.Size(312, 423);
		this.panelLeft_Left.TabIndex = 9;
		this.panelLeft_Left.TabStop = false;
		this.panelLeft_Left.Text = "Rule";
		// 
		// tabCtrlMain
		// 
		this.tabCtrlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.tabCtrlMain.Controls.Add(this.tabPageMatching);
		this.tabCtrlMain.Controls.Add(this.tabPageExtraction);
		this.tabCtrlMain.Controls.Add(this.tabPageTransform);
		this.tabCtrlMain.Controls.Add(this.tabPageValidation);
		this.tabCtrlMain.Controls.Add(this.tabPageNoMatch);
		this.tabCtrlMain.Location = new System.Drawing.Point(4, 16);
		this.tabCtrlMain.Name = "tabCtrlMain";
		this.tabCtrlMain.SelectedIndex = 0;
		this.tabCtrlMain.Size = new System.Drawing.Size(302, 407);
		this.tabCtrlMain.TabIndex = 13;
		// 
		// tabPageMatching
		// 
		this.tabPageMatching.BackColor = System.Drawing.SystemColors.Control;
		this.tabPageMatching.Controls.Add(this.pnLRegEx);
		this.tabPageMatching.Location = new System.Drawing.Point(4, 22);
		this.tabPageMatching.Name = "tabPageMatching";
		this.tabPageMatching.Padding = new System.Windows.Forms.Padding(3);
		this.tabPageMatching.Size = new System.Drawing.Size(294, 381);
		this.tabPageMatching.TabIndex = 0;
		this.tabPageMatching.Text = "Matching";
		// 
		// pnLRegEx
		// 
		this.pnLRegEx.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.pnLRegEx.Controls.Add(this.label1);
		this.pnLRegEx.Controls.Add(this.rtxtSearchTerms);
		this.pnLRegEx.Controls.Add(this.label2);
		this.pnLRegEx.Controls.Add(this.button2);
		this.pnLRegEx.Controls.Add(this.lblField);
		this.pnLRegEx.Controls.Add(this.txtRegEx);
		this.pnLRegEx.Controls.Add(this.groupbox2);
		this.pnLRegEx.Location = new System.Drawing.Point(0, 29);
		this.pnLRegEx.Name = "pnLRegEx";
		this.pnLRegEx.Size = new System.Drawing.Size(298, 346);
		this.pnLRegEx.TabIndex = 17;
		// 
		// label1
		// 
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(128, 53);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(23, 13);
		this.label1.TabIndex = 26;
		this.label1.Text = "OR";
		// 
		// rtxtSearchTerms
		// 
		this.rtxtSearchTerms.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.rtxtSearchTerms.Location = new System.Drawing.Point(12, 92);
		this.rtxtSearchTerms.Name = ResourceStringLoader.GetString(2050106762);
		this.rtxtSearchTerms.Size = new System.Drawing.Size(276, 136);
		this.rtxtSearchTerms.TabIndex = 25;
		this.rtxtSearchTerms.Text = "";
		this.rtxtSearchTerms.TextChanged += new System.EventHandler(this.rtxtSearchTerms_TextChanged);
		// 
		// label2
		// 
		this.label2.AutoSize = true;
		this.label2.Location = new System.Drawing.Point(9, 76);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(262, 13);
		this.label2.TabIndex = 24;
		this.label2.Text = "List search terms, one on each line, to match an exact value";
		// 
		// groupbox2
		// 
		this.groupbox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.groupbox2.Controls.Add(this.chkFollowedByCCaseSensitive);
		this.groupbox2.Controls.Add(this.lblPatternTypes);
		this.groupbox2.Controls.Add(this.label4);
		this.groupbox2.Controls.Add(this.txtFollowedBy);
		this.groupbox2.Controls.Add(this.nudOccurrence);
		this.groupbox2.Location = new System.Drawing.Point(3, 234);
		this.groupbox2.Name = "groupbox2";
		this.groupbox2.Size = new System.Drawing.Size(295, 92);
		this.groupbox2.TabIndex = 23;
		// 
		// chkFollowedByCCaseSensitive
		// 
		this.chkFollowedByCCaseSensitive.AutoSize = true;
		this.chkFollowedByCCaseSensitive.Location = new System.Drawing.Point(9, 61);
		this.chkFollowedByCCaseSensitive.Name = "chkFollowedByCCaseSensitive";
		this.chkFollowedByCCaseSensitive.Size = new System.Drawing.Size(94, 17);
		this.chkFollowedByCCaseSensitive.TabIndex = 22;
		this.chkFollowedByCCaseSensitive.Text = "Case sensitive";
		this.chkFollowedByCCaseSensitive.UseVisualStyleBackColor = true;
		// 
		// lblPatternTypes
		// 
		this.lblPatternTypes.AutoSize = true;
		this.lblPatternTypes.Location = new System.Drawing.Point(80, 10);
		this.lblPatternTypes.Name = "lblPatternTypes";
		this.lblPatternTypes.Size = new System.Drawing.Size(203, 13);
		this.lblPatternTypes.TabIndex = 15;
		this.lblPatternTypes.Text = "Only use specific occurrence whom is followed by:";
		// 
		// label4
		// 
		this.label4.AutoSize = true;
		this.label4.Location = new System.Drawing.Point(6, 10);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(63, 13);
		this.label4.TabIndex = 21;
		this.label4.Text = "Occurrence:";
		// 
		// txtFollowedBy
		// 
		this.txtFollowedBy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.txtFollowedBy.Location = new System.Drawing.Point(83, 26);
		this.txtFollowedBy.Name = "txtFollowedBy";
		this.txtFollowedBy.Size = new System.Drawing.Size(208, 20);
		this.txtFollowedBy.TabIndex = 19;
		// 
		// nudOccurrence
		// 
		this.nudOccurrence.Location = new System.Drawing.Point(9, 26);
		this.nudOccurrence.Maximum = new decimal(new int[] {
        99999,
        0,
        0,
        0});
		this.nudOccurrence.Name = "nudOccurrence";
		this.nudOccurrence.Size = new System.Drawing.Size(68, 20);
		this.nudOccurrence.TabIndex = 20;
		this.nudOccurrence.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
		// 
		// tabPageExtraction
		// 
		this.tabPageExtraction.BackColor = System.Drawing.SystemColors.Control;
		this.tabPageExtraction.Controls.Add(this.rtxtStrategyAnyWordsText);
		this.tabPageExtraction.Controls.Add(this.nudStrategyGetFirstOrLastCharactersValue);
		this.tabPageExtraction.Controls.Add(this.rbStrategyAnyWordsText);
		this.tabPageExtraction.Controls.Add(this.rbStrategyGetFirstOrLastCharacters);
		this.tabPageExtraction.Controls.Add(this.rbStrategyRegEx);
		this.tabPageExtraction.Controls.Add(this.rbStrategyEntireRegExMatch);
		this.tabPageExtraction.Location = new System.Drawing.Point(4, 22);
		this.tabPageExtraction.Name = "tabPageExtraction";
		this.tabPageExtraction.Padding = new System.Windows.Forms.Padding(3);
		this.tabPageExtraction.Size = new System.Drawing.Size(294, 381);
		this.tabPageExtraction.TabIndex = 1;
		this.tabPageExtraction.Text = "Extraction";
		// 
		// rtxtStrategyAnyWordsText
		// 
		this.rtxtStrategyAnyWordsText.Location = new System.Drawing.Point(22, 128);
		this.rtxtStrategyAnyWordsText.Name = "rtxtStrategyAnyWordsText";
		this.rtxtStrategyAnyWordsText.Size = new System.Drawing.Size(266, 76);
		this.rtxtStrategyAnyWordsText.TabIndex = 4;
		this.rtxtStrategyAnyWordsText.Text = "";
		// 
		// nudStrategyGetFirstOrLastCharactersValue
		// 
		this.nudStrategyGetFirstOrLastCharactersValue.Location = new System.Drawing.Point(169, 210);
		this.nudStrategyGetFirstOrLastCharactersValue.Maximum = new decimal(new int[] {
        99999,
        0,
        0,
        0});
		this.nudStrategyGetFirstOrLastCharactersValue.Name = "nudStrategyGetFirstOrLastCharactersValue";
		this.nudStrategyGetFirstOrLastCharactersValue.Size = new System.Drawing.Size(119, 20);
		this.nudStrategyGetFirstOrLastCharactersValue.TabIndex = 7;
		this.nudStrategyGetFirstOrLastCharactersValue.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
		// 
		// rbStrategyAnyWordsText
		// 
		this.rbStrategyAnyWordsText.AutoSize = true;
		this.rbStrategyAnyWordsText.Location = new System.Drawing.Point(3, 210);
		this.rbStrategyAnyWordsText.Name = "rbStrategyAnyWordsText";
		this.rbStrategyAnyWordsText.Size = new System.Drawing.Size(156, 17);
		this.rbStrategyAnyWordsText.TabIndex = 6;
		this.rbStrategyAnyWordsText.TabStop = true;
		this.rbStrategyAnyWordsText.Text = "Get first/last ## characters";
		this.rbStrategyAnyWordsText.UseVisualStyleBackColor = true;
		// 
		// rbStrategyGetFirstOrLastCharacters
		// 
		this.rbStrategyGetFirstOrLastCharacters.AutoSize = true;
		this.rbStrategyGetFirstOrLastCharacters.Location = new System.Drawing.Point(6, 105);
		this.rbStrategyGetFirstOrLastCharacters.Name = "rbStrategyGetFirstOrLastCharacters";
		this.rbStrategyGetFirstOrLastCharacters.Size = new System.Drawing.Size(240, 17);
		this.rbStrategyGetFirstOrLastCharacters.TabIndex = 2;
		this.rbStrategyGetFirstOrLastCharacters.TabStop = true;
		this.rbStrategyGetFirstOrLastCharacters.Text = "From the match, list all words containing any of";
		this.rbStrategyGetFirstOrLastCharacters.UseVisualStyleBackColor = true;
		// 
		// rbStrategyRegEx
		// 
		this.rbStrategyRegEx.AutoSize = true;
		this.rbStrategyRegEx.Location = new System.Drawing.Point(6, 82);
		this.rbStrategyRegEx.Name = "rbStrategyRegEx";
		this.rbStrategyRegEx.Size = new System.Drawing.Size(142, 17);
		this.rbStrategyRegEx.TabIndex = 1;
		this.rbStrategyRegEx.TabStop = true;
		this.rbStrategyRegEx.Text = "Extract captured groups";
		this.rbStrategyRegEx.UseVisualStyleBackColor = true;
		// 
		// rbStrategyEntireRegExMatch
		// 
		this.rbStrategyEntireRegExMatch.AutoSize = true;
		this.rbStrategyEntireRegExMatch.Location = new System.Drawing.Point(6, 59);
		this.rbStrategyEntireRegExMatch.Name = "rbStrategyEntireRegExMatch";
		this.rbStrategyEntireRegExMatch.Size = new System.Drawing.Size(116, 17);
		this.rbStrategyEntireRegExMatch.TabIndex = 0;
		this.rbStrategyEntireRegExMatch.TabStop = true;
		this.rbStrategyEntireRegExMatch.Text = "Use entire match";
		this.rbStrategyEntireRegExMatch.UseVisualStyleBackColor = true;
		// 
		// tabPageTransform
		// 
		this.tabPageTransform.BackColor = System.Drawing.SystemColors.Control;
		this.tabPageTransform.Controls.Add(this.nudConvertToPrecisionValue);
		this.tabPageTransform.Controls.Add(this.lblConvertToPrecision);
		this.tabPageTransform.Controls.Add(this.lblConvertTo);
		this.tabPageTransform.Controls.Add(this.cmbTransformConvertToTypeCase);
		this.tabPageTransform.Controls.Add(this.pnlTransformSubstitutions);
		this.tabPageTransform.Location = new System.Drawing.Point(4, 22);
		this.tabPageTransform.Name = "tabPageTransform";
		this.tabPageTransform.Padding = new System.Windows.Forms.Padding(3);
		this.tabPageTransform.Size = new System.Drawing.Size(294, 381);
		this.tabPageTransform.TabIndex = 3;
		this.tabPageTransform.Text = "Transformation";
		// 
		// nudConvertToPrecisionValue
		// 
		this.nudConvertToPrecisionValue.Location = new System.Drawing.Point(128, 344);
		this.nudConvertToPrecisionValue.Name = "nudConvertToPrecisionValue";
		this.nudConvertToPrecisionValue.Size = new System.Drawing.Size(120, 20);
		this.nudConvertToPrecisionValue.TabIndex = 2;
		this.nudConvertToPrecisionValue.Value = new decimal(new int[] {
        2,
        0,
        0,
        0});
		// 
		// lblConvertToPrecision
		// 
		this.lblConvertToPrecision.AutoSize = true;
		this.lblConvertToPrecision.Location = new System.Drawing.Point(21, 346);
		this.lblConvertToPrecision.Name = "lblConvertToPrecision";
		this.lblConvertToPrecision.Size = new System.Drawing.Size(100, 13);
		this.lblConvertToPrecision.TabIndex = 3;
		this.lblConvertToPrecision.Text = "Decimal precision:";
		// 
		// lblConvertTo
		// 
		this.lblConvertTo.AutoSize = true;
		this.lblConvertTo.Location = new System.Drawing.Point(42, 320);
		this.lblConvertTo.Name = ResourceStringLoader.GetString(2050173474);
		this.lblConvertTo.Size = new System.Drawing.Size(79, 13);
		this.lblConvertTo.TabIndex = 1;
		this.lblConvertTo.Text = ResourceStringLoader.GetString(2050106930);
		// 
		// cmbTransformConvertToTypeCase
		// 
		this.cmbTransformConvertToTypeCase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbTransformConvertToTypeCase.FormattingEnabled = true;
		this.cmbTransformConvertToTypeCase.Items.AddRange(new object[] {
        "Do not convert",
        "Convert to number",
        "Convert to date"});
		this.cmbTransformConvertToTypeCase.Location = new System.Drawing.Point(127, 317);
		this.cmbTransformConvertToTypeCase.Name = "cmbTransformConvertToTypeCase";
		this.cmbTransformConvertToTypeCase.Size = new System.Drawing.Size(121, 21);
		this.cmbTransformConvertToTypeCase.TabIndex = 0;
		// 
		// pnlTransformSubstitutions
		// 
		this.pnlTransformSubstitutions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.pnlTransformSubstitutions.Controls.Add(this.lblTransformSubstitutionsClickToEdit);
		this.pnlTransformSubstitutions.Controls.Add(this.dataGridView1);
		this.pnlTransformSubstitutions.Controls.Add(this.chkTransformTruncate);
		this.pnlTransformSubstitutions.Controls.Add(this.lblTruncateNumberOfCharacters);
		this.pnlTransformSubstitutions.Controls.Add(this.nudTruncateNumberOfCharacters);
		this.pnlTransformSubstitutions.Controls.Add(this.lblAtEndCharacters);
		this.pnlTransformSubstitutions.Controls.Add(this.lblAtStartCharacters);
		this.pnlTransformSubstitutions.Controls.Add(this.chkTransformRemoveSpaces);
		this.pnlTransformSubstitutions.Controls.Add(this.lblRemoveFromStart);
		this.pnlTransformSubstitutions.Controls.Add(this.chkTransformCase);
		this.pnlTransformSubstitutions.Controls.Add(this.lblRemoveFromEnd);
		this.pnlTransformSubstitutions.Controls.Add(this.cmbTransformCaseCharacters);
		this.pnlTransformSubstitutions.Controls.Add(this.nudRemoveFromEnd);
		this.pnlTransformSubstitutions.Controls.Add(this.cmbTransformCaseType);
		this.pnlTransformSubstitutions.Controls.Add(this.lblRemoveFromStartCharacters);
		this.pnlTransformSubstitutions.Controls.Add(this.nudRemoveFromStart);
		this.pnlTransformSubstitutions.Location = new System.Drawing.Point(0, 6);
		this.pnlTransformSubstitutions.Name = "pnlTransformSubstitutions";
		this.pnlTransformSubstitutions.Size = new System.Drawing.Size(291, 305);
		this.pnlTransformSubstitutions.TabIndex = 16;
		// 
		// lblTransformSubstitutionsClickToEdit
		// 
		this.lblTransformSubstitutionsClickToEdit.AutoSize = true;
		this.lblTransformSubstitutionsClickToEdit.Location = new System.Drawing.Point(5, 124);
		this.lblTransformSubstitutionsClickToEdit.Name = "lblTransformSubstitutionsClickToEdit";
		this.lblTransformSubstitutionsClickToEdit.Size = new System.Drawing.Size(256, 13);
		this.lblTransformSubstitutionsClickToEdit.TabIndex = 22;
		this.lblTransformSubstitutionsClickToEdit.Text = "List undesired text values with replacement values.";
		// 
		// dataGridView1
		// 
		this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.TransformSubstitutionsValue,
        this.TransformSubstitutionsReplacement});
		this.dataGridView1.Location = new System.Drawing.Point(2, 140);
		this.dataGridView1.Name = "dataGridView1";
		this.dataGridView1.Size = new System.Drawing.Size(286, 162);
		this.dataGridView1.TabIndex = 21;
		// 
		// TransformSubstitutionsValue
		// 
		this.TransformSubstitutionsValue.HeaderText = "Value to replace";
		this.TransformSubstitutionsValue.Name = "TransformSubstitutionsValue";
		// 
		// TransformSubstitutionsReplacement
		// 
		this.TransformSubstitutionsReplacement.HeaderText = "Replacement";
		this.TransformSubstitutionsReplacement.Name = "TransformSubstitutionsReplacement";
		// 
		// chkTransformTruncate
		// 
		this.chkTransformTruncate.AutoSize = true;
		this.chkTransformTruncate.Location = new System.Drawing.Point(6, 100);
		this.chkTransformTruncate.Name = "chkTransformTruncate";
		this.chkTransformTruncate.Size = new System.Drawing.Size(101, 17);
		this.chkTransformTruncate.TabIndex = 20;
		this.chkTransformTruncate.Text = "Truncate value";
		this.chkTransformTruncate.UseVisualStyleBackColor = true;
		// 
		// lblTruncateNumberOfCharacters
		// 
		this.lblTruncateNumberOfCharacters.AutoSize = true;
		this.lblTruncateNumberOfCharacters.Location = new System.Drawing.Point(200, 101);
		this.lblTruncateNumberOfCharacters.Name = "lblTruncateNumberOfCharacters";
		this.lblTruncateNumberOfCharacters.Size = new System.Drawing.Size(57, 13);
		this.lblTruncateNumberOfCharacters.TabIndex = 19;
		this.lblTruncateNumberOfCharacters.Text = "characters";
		// 
		// nudTruncateNumberOfCharacters
		// 
		this.nudTruncateNumberOfCharacters.Location = new System.Drawing.Point(113, 99);
		this.nudTruncateNumberOfCharacters.Maximum = new decimal(new int[] {
        99999,
        0,
        0,
        0});
		this.nudTruncateNumberOfCharacters.Name = "nudTruncateNumberOfCharacters";
		this.nudTruncateNumberOfCharacters.Size = new System.Drawing.Size(81, 20);
		this.nudTruncateNumberOfCharacters.TabIndex = 18;
		// 
		// lblAtEndCharacters
		// 
		this.lblAtEndCharacters.AutoSize = true;
		this.lblAtEndCharacters.Location = new System.Drawing.Point(24, 106);
		this.lblAtEndCharacters.Name = "lblAtEndCharacters";
		this.lblAtEndCharacters.Size = new System.Drawing.Size(0, 13);
		this.lblAtEndCharacters.TabIndex = 17;
		// 
		// lblAtStartCharacters
		// 
		this.lblAtStartCharacters.AutoSize = true;
		this.lblAtStartCharacters.Location = new System.Drawing.Point(3, 49);
		this.lblAtStartCharacters.Name = "lblAtStartCharacters";
		this.lblAtStartCharacters.Size = new System.Drawing.Size(66, 13);
		this.lblAtStartCharacters.TabIndex = 15;
		this.lblAtStartCharacters.Text = "At start/sof:";
		// 
		// chkTransformRemoveSpaces
		// 
		this.chkTransformRemoveSpaces.AutoSize = true;
		this.chkTransformRemoveSpaces.Location = new System.Drawing.Point(6, 3);
		this.chkTransformRemoveSpaces.Name = "chkTransformRemoveSpaces";
		this.chkTransformRemoveSpaces.Size = new System.Drawing.Size(194, 17);
		this.chkTransformRemoveSpaces.TabIndex = 4;
		this.chkTransformRemoveSpaces.Text = "Remove unnecessary white spaces";
		this.chkTransformRemoveSpaces.UseVisualStyleBackColor = true;
		// 
		// lblRemoveFromStart
		// 
		this.lblRemoveFromStart.AutoSize = true;
		this.lblRemoveFromStart.Location = new System.Drawing.Point(3, 26);
		this.lblRemoveFromStart.Name = "lblRemoveFromStart";
		this.lblRemoveFromStart.Size = new System.Drawing.Size(66, 13);
		this.lblRemoveFromStart.TabIndex = 14;
		this.lblRemoveFromStart.Text = "Remove first:";
		// 
		// chkTransformCase
		// 
		this.chkTransformCase.AutoSize = true;
		this.chkTransformCase.Location = new System.Drawing.Point(6, 75);
		this.chkTransformCase.Name = "chkTransformCase";
		this.chkTransformCase.Size = new System.Drawing.Size(56, 17);
		this.chkTransformCase.TabIndex = 5;
		this.chkTransformCase.Text = "Change";
		this.chkTransformCase.UseVisualStyleBackColor = true;
		// 
		// lblRemoveFromEnd
		// 
		this.lblRemoveFromEnd.AutoSize = true;
		this.lblRemoveFromEnd.Location = new System.Drawing.Point(162, 49);
		this.lblRemoveFromEnd.Name = "lblRemoveFromEnd";
		this.lblRemoveFromEnd.Size = new System.Drawing.Size(57, 13);
		this.lblRemoveFromEnd.TabIndex = 13;
		this.lblRemoveFromEnd.Text = "characters";
		// 
		// cmbTransformCaseCharacters
		// 
		this.cmbTransformCaseCharacters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbTransformCaseCharacters.FormattingEnabled = true;
		this.cmbTransformCaseCharacters.Items.AddRange(new object[] {
        "First character only",
        "All first characters",
        "All non-first characters"});
		this.cmbTransformCaseCharacters.Location = new System.Drawing.Point(65, 73);
		this.cmbTransformCaseCharacters.Name = "cmbTransformCaseCharacters";
		this.cmbTransformCaseCharacters.Size = new System.Drawing.Size(113, 21);
		this.cmbTransformCaseCharacters.TabIndex = 6;
		// 
		// nudRemoveFromEnd
		// 
		this.nudRemoveFromEnd.Location = new System.Drawing.Point(75, 47);
		this.nudRemoveFromEnd.Maximum = new decimal(new int[] {
        99999,
        0,
        0,
        0});
		this.nudRemoveFromEnd.Name = "nudRemoveFromEnd";
		this.nudRemoveFromEnd.Size = new System.Drawing.Size(81, 20);
		this.nudRemoveFromEnd.TabIndex = 12;
		// 
		// cmbTransformCaseType
		// 
		this.cmbTransformCaseType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbTransformCaseType.FormattingEnabled = true;
		this.cmbTransformCaseType.Items.AddRange(new object[] {
        "lower case",
        "UPPER CASE"});
		this.cmbTransformCaseType.Location = new System.Drawing.Point(184, 73);
		this.cmbTransformCaseType.Name = "cmbTransformCaseType";
		this.cmbTransformCaseType.Size = new System.Drawing.Size(104, 21);
		this.cmbTransformCaseType.TabIndex = 7;
		// 
		// lblRemoveFromStartCharacters
		// 
		this.lblRemoveFromStartCharacters.AutoSize = true;
		this.lblRemoveFromStartCharacters.Location = new System.Drawing.Point(162, 26);
		this.lblRemoveFromStartCharacters.Name = "lblRemoveFromStart";
		this.lblRemoveFromStartCharacters.Size = new System.Drawing.Size(57, 13);
		this.lblRemoveFromStartCharacters.TabIndex = 10;
		this.lblRemoveFromStartCharacters.Text = "characters";
		// 
		// nudRemoveFromStart
		// 
		this.nudRemoveFromStart.Location = new System.Drawing.Point(75, 24);
		this.nudRemoveFromStart.Maximum = new decimal(new int[] {
        99999,
        0,
        0,
        0});
		this.nudRemoveFromStart.Name = "nudRemoveFromStart";
		this.nudRemoveFromStart.Size = new System.Drawing.Size(81, 20);
		this.nudRemoveFromStart.TabIndex = 9;
		// 
		// tabPageValidation
		// 
		this.tabPageValidation.BackColor = System.Drawing.SystemColors.Control;
		this.tabPageValidation.Controls.Add(this.grBoxValidationStrategyBetween);
		this.tabPageValidation.Location = new System.Drawing.Point(4, 22);
		this.tabPageValidation.Name = "tabPageValidation";
		this.tabPageValidation.Size = new System.Drawing.Size(294, 381);
		this.tabPageValidation.TabIndex = 2;
		this.tabPageValidation.Text = "Validation";
		// 
		// grBoxValidationStrategyBetween
		// 
		this.grBoxValidationStrategyBetween.Controls.Add(this.rtxtBetween);
		this.grBoxValidationStrategyBetween.Controls.Add(this.rbValidationStrategyRegEx);
		this.grBoxValidationStrategyBetween.Controls.Add(this.rbValidationStrategyIsNotEmpty);
		this.grBoxValidationStrategyBetween.Controls.Add(this.rbValidationStrategyAlwaysTrue);
		this.grBoxValidationStrategyBetween.Controls.Add(this.lblValidationStrategyBetween);
		this.grBoxValidationStrategyBetween.Controls.Add(this.rbValidationStrategyBetween);
		this.grBoxValidationStrategyBetween.Controls.Add(this.txtValidationStrategyBetweenEnd);
		this.grBoxValidationStrategyBetween.Controls.Add(this.txtValidationStrategyBetweenStart);
		this.grBoxValidationStrategyBetween.Location = new System.Drawing.Point(3, 49);
		this.grBoxValidationStrategyBetween.Name = "grBoxValidationStrategyBetween";
		this.grBoxValidationStrategyBetween.Size = new System.Drawing.Size(288, 165);
		this.grBoxValidationStrategyBetween.TabIndex = 8;
		this.grBoxValidationStrategyBetween.TabStop = false;
		this.grBoxValidationStrategyBetween.Text = "Validation Strategy";
		// 
		// rtxtBetween
		// 
		this.rtxtBetween.Location = new System.Drawing.Point(20, 109);
		this.rtxtBetween.Name = "rtxtBetween";
		this.rtxtBetween.Size = new System.Drawing.Size(258, 51);
		this.rtxtBetween.TabIndex = 7;
		this.rtxtBetween.Text = "";
		// 
		// rbValidationStrategyRegEx
		// 
		this.rbValidationStrategyRegEx.AutoSize = true;
		this.rbValidationStrategyRegEx.Location = new System.Drawing.Point(6, 43);
		this.rbValidationStrategyRegEx.Name = "rbValidationStrategyRegEx";
		this.rbValidationStrategyRegEx.Size = new System.Drawing.Size(165, 17);
		this.rbValidationStrategyRegEx.TabIndex = 1;
		this.rbValidationStrategyRegEx.TabStop = true;
		this.rbValidationStrategyRegEx.Text = "Value must match search field";
		this.rbValidationStrategyRegEx.UseVisualStyleBackColor = true;
		// 
		// rbValidationStrategyIsNotEmpty
		// 
		this.rbValidationStrategyIsNotEmpty.AutoSize = true;
		this.rbValidationStrategyIsNotEmpty.Location = new System.Drawing.Point(6, 89);
		this.rbValidationStrategyIsNotEmpty.Name = "rbValidationStrategyIsNotEmpty";
		this.rbValidationStrategyIsNotEmpty.Size = new System.Drawing.Size(213, 17);
		this.rbValidationStrategyIsNotEmpty.TabIndex = 6;
		this.rbValidationStrategyIsNotEmpty.TabStop = true;
		this.rbValidationStrategyIsNotEmpty.Text = "Value must not match ALL of the below";
		this.rbValidationStrategyIsNotEmpty.UseVisualStyleBackColor = true;
		// 
		// rbValidationStrategyAlwaysTrue
		// 
		this.rbValidationStrategyAlwaysTrue.AutoSize = true;
		this.rbValidationStrategyAlwaysTrue.Location = new System.Drawing.Point(6, 20);
		this.rbValidationStrategyAlwaysTrue.Name = "rbValidationStrategyAlwaysTrue";
		this.rbValidationStrategyAlwaysTrue.Size = new System.Drawing.Size(135, 17);
		this.rbValidationStrategyAlwaysTrue.TabIndex = 0;
		this.rbValidationStrategyAlwaysTrue.TabStop = true;
		this.rbValidationStrategyAlwaysTrue.Text = "Always valid if any match";
		this.rbValidationStrategyAlwaysTrue.UseVisualStyleBackColor = true;
		// 
		// lblValidationStrategyBetween
		// 
		this.lblValidationStrategyBetween.AutoSize = true;
		this.lblValidationStrategyBetween.Location = new System.Drawing.Point(187, 68);
		this.lblValidationStrategyBetween.Name = "lblValidationStrategyBetween";
		this.lblValidationStrategyBetween.Size = new System.Drawing.Size(25, 13);
		this.lblValidationStrategyBetween.TabIndex = 5;
		this.lblValidationStrategyBetween.Text = "and";
		// 
		// rbValidationStrategyBetween
		// 
		this.rbValidationStrategyBetween.AutoSize = true;
		this.rbValidationStrategyBetween.Location = new System.Drawing.Point(6, 66);
		this.rbValidationStrategyBetween.Name = "rbValidationStrategyBetween";
		this.rbValidationStrategyBetween.Size = new System.Drawing.Size(110, 17);
		this.rbValidationStrategyBetween.TabIndex = 2;
		this.rbValidationStrategyBetween.TabStop = true;
		this.rbValidationStrategyBetween.Text = "Character Between";
		this.rbValidationStrategyBetween.UseVisualStyleBackColor = true;
		// 
		// txtValidationStrategyBetweenEnd
		// 
		this.txtValidationStrategyBetweenEnd.Location = new System.Drawing.Point(226, 66);
		this.txtValidationStrategyBetweenEnd.Maximum = new decimal(new int[] {
        99999,
        0,
        0,
        0});
		this.txtValidationStrategyBetweenEnd.Name = "txtValidationStrategyBetweenEnd";
		this.txtValidationStrategyBetweenEnd.Size = new System.Drawing.Size(52, 20);
		this.txtValidationStrategyBetweenEnd.TabIndex = 4;
		// 
		// txtValidationStrategyBetweenStart
		// 
		this.txtValidationStrategyBetweenStart.Location = new System.Drawing.Point(122, 66);
		this.txtValidationStrategyBetweenStart.Maximum = new decimal(new int[] {
        99999,
        0,
        0,
        0});
		this.txtValidationStrategyBetweenStart.Name = "txtValidationStrategyBetweenStart";
		this.txtValidationStrategyBetweenStart.Size = new System.Drawing.Size(54, 20);
		this.txtValidationStrategyBetweenStart.TabIndex = 3;
		// 
		// tabPageNoMatch
		// 
		this.tabPageNoMatch.BackColor = System.Drawing.SystemColors.Control;
		this.tabPageNoMatch.Controls.Add(this.grBoxFailureStrategyDefaultToText);
		this.tabPageNoMatch.Location = new System.Drawing.Point(4, 22);
		this.tabPageNoMatch.Name = "tabPageNoMatch";
		this.tabPageNoMatch.Padding = new System.Windows.Forms.Padding(3);
		this.tabPageNoMatch.Size = new System.Drawing.Size(294, 381);
		this.tabPageNoMatch.TabIndex = 4;
		this.tabPageNoMatch.Text = "No Match";
		// 
		// grBoxFailureStrategyDefaultToText
		// 
		this.grBoxFailureStrategyDefaultToText.Controls.Add(this.rbFailureStrategyIfNoMatch);
		this.grBoxFailureStrategyDefaultToText.Controls.Add(this.rbFailureStrategyIfValidationFails);
		this.grBoxFailureStrategyDefaultToText.Controls.Add(this.txtFailureStrategyIfNoMatchKeepOriginalValueIs);
		this.grBoxFailureStrategyDefaultToText.Controls.Add(this.rbFailureStrategyKeepOriginalValue);
		this.grBoxFailureStrategyDefaultToText.Location = new System.Drawing.Point(3, 77);
		this.grBoxFailureStrategyDefaultToText.Name = "grBoxFailureStrategyDefaultToText";
		this.grBoxFailureStrategyDefaultToText.Size = new System.Drawing.Size(287, 119);
		this.grBoxFailureStrategyDefaultToText.TabIndex = 9;
		this.grBoxFailureStrategyDefaultToText.TabStop = false;
		this.grBoxFailureStrategyDefaultToText.Text = "Failure Strategy";
		// 
		// rbFailureStrategyIfNoMatch
		// 
		this.rbFailureStrategyIfNoMatch.AutoSize = true;
		this.rbFailureStrategyIfNoMatch.Location = new System.Drawing.Point(6, 61);
		this.rbFailureStrategyIfNoMatch.Name = "rbFailureStrategyIfNoMatch";
		this.rbFailureStrategyIfNoMatch.Size = new System.Drawing.Size(106, 17);
		this.rbFailureStrategyIfNoMatch.TabIndex = 2;
		this.rbFailureStrategyIfNoMatch.TabStop = true;
		this.rbFailureStrategyIfNoMatch.Text = "If no match found";
		this.rbFailureStrategyIfNoMatch.UseVisualStyleBackColor = true;
		// 
		// rbFailureStrategyIfValidationFails
		// 
		this.rbFailureStrategyIfValidationFails.AutoSize = true;
		this.rbFailureStrategyIfValidationFails.Location = new System.Drawing.Point(6, 84);
		this.rbFailureStrategyIfValidationFails.Name = "rbFailureStrategyIfValidationFails";
		this.rbFailureStrategyIfValidationFails.Size = new System.Drawing.Size(273, 17);
		this.rbFailureStrategyIfValidationFails.TabIndex = 3;
		this.rbFailureStrategyIfValidationFails.TabStop = true;
		this.rbFailureStrategyIfValidationFails.Text = "If validation fails (defaults to the Validation tab setting)";
		this.rbFailureStrategyIfValidationFails.UseVisualStyleBackColor = true;
		// 
		// txtFailureStrategyIfNoMatchKeepOriginalValueIs
		// 
		this.txtFailureStrategyIfNoMatchKeepOriginalValueIs.Location = new System.Drawing.Point(83, 34);
		this.txtFailureStrategyIfNoMatchKeepOriginalValueIs.Name = "txtFailureStrategyIfNoMatchKeepOriginalValueIs";
		this.txtFailureStrategyIfNoMatchKeepOriginalValueIs.Size = new System.Drawing.Size(194, 20);
		this.txtFailureStrategyIfNoMatchKeepOriginalValueIs.TabIndex = 1;
		// 
		// rbFailureStrategyKeepOriginalValue
		// 
		this.rbFailureStrategyKeepOriginalValue.AutoSize = true;
		this.rbFailureStrategyKeepOriginalValue.Location = new System.Drawing.Point(6, 35);
		this.rbFailureStrategyKeepOriginalValue.Name = "rbFailureStrategyKeepOriginalValue";
		this.rbFailureStrategyKeepOriginalValue.Size = new System.Drawing.Size(71, 17);
		this.rbFailureStrategyKeepOriginalValue.TabIndex = 0;
		this.rbFailureStrategyKeepOriginalValue.TabStop = true;
		this.rbFailureStrategyKeepOriginalValue.Text = "Keep the";
		this.rbFailureStrategyKeepOriginalValue.UseVisualStyleBackColor = true;
		// 
		// grouboxRuleType
		// 
		this.grouboxRuleType.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.grouboxRuleType.Controls.Add(this.btnPasteFromFile);
		this.grouboxRuleType.Controls.Add(this.rtxtText);
		this.grouboxRuleType.Location = new System.Drawing.Point(3, 3);
		this.grouboxRuleType.Name = "grouboxRuleType";
		this.grouboxRuleType.Size = new System.Drawing.Size(469, 422);
		this.grouboxRuleType.TabIndex = 10;
		this.grouboxRuleType.TabStop = false;
		this.grouboxRuleType.Text = "Preview";
		// 
		// rtxtText
		// 
		this.rtxtText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.rtxtText.Location = new System.Drawing.Point(6, 19);
		this.rtxtText.Name = "rtxtText";
		this.rtxtText.Size = new System.Drawing.Size(457, 363);
		this.rtxtText.TabIndex = 0;
		this.rtxtText.Text = "";
		this.rtxtText.Leave += new System.EventHandler(this.rtxtText_Leave);
		// 
		// btnValidationHelp
		// 
		this.btnValidationHelp.Location = new System.Drawing.Point(25, 477);
		this.btnValidationHelp.Name = "btnValidationHelp";
		this.btnValidationHelp.Size = new System.Drawing.Size(101, 23);
		this.btnValidationHelp.TabIndex = 13;
		this.btnValidationHelp.Text = "&Run Extraction";
		this.btnValidationHelp.UseVisualStyleBackColor = true;
		this.btnValidationHelp.Click += new System.EventHandler(this.button3_Click);
		// 
		// btnExtract
		// 
		this.btnExtract.Location = new System.Drawing.Point(132, 477);
		this.btnExtract.Name = "btnExtract";
		this.btnExtract.Size = new System.Drawing.Size(101, 23);
		this.btnExtract.TabIndex = 14;
		this.btnExtract.Text = "Pop Out Preview";
		this.btnExtract.UseVisualStyleBackColor = true;
		this.btnExtract.Click += new System.EventHandler(this.btnExtract_Click);
		// 
		// btnPasteFromFile
		// 
		this.btnPasteFromFile.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
		this.btnPasteFromFile.Location = new System.Drawing.Point(137, 388);
		this.btnPasteFromFile.Name = "btnPasteFromFile";
		this.btnPasteFromFile.Size = new System.Drawing.Size(205, 23);
		this.btnPasteFromFile.TabIndex = 1;
		this.btnPasteFromFile.Text = "Browse...";
		this.btnPasteFromFile.UseVisualStyleBackColor = true;
		this.btnPasteFromFile.Click += new System.EventHandler(this.btnPasteFromFile_Click);
		// 
		// ExtractionSettingsForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(821, 512);
		this.Controls.Add(this.btnExtract);
		this.Controls.Add(this.btnValidationHelp);
		this.Controls.Add(this.panelLeft);
		this.Controls.Add(this.pnlExample);
		this.Controls.Add(this.btnCancel);
		this.Controls.Add(this.btnOk);
		this.MaximumSize = new System.Drawing.Size(3000, 550);
		this.MinimumSize = new System.Drawing.Size(837, 550);
		this.Name = "ExtractionControlBuilderForm";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Standard Extraction rule";
		this.pnlExample.ResumeLayout(false);
		this.pnlExample.PerformLayout();
		this.panelLeft.Panel1.ResumeLayout(false);
		this.panelLeft.Panel2.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.panelLeft)).EndInit();
		this.panelLeft.ResumeLayout(false);
		this.panelLeft_Left.ResumeLayout(false);
		this.tabCtrlMain.ResumeLayout(false);
		this.tabPageMatching.ResumeLayout(false);
		this.pnLRegEx.ResumeLayout(false);
		this.pnLRegEx.PerformLayout();
		this.groupbox2.ResumeLayout(false);
		this.groupbox2.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.nudOccurrence)).EndInit();
		this.tabPageExtraction.ResumeLayout(false);
		this.tabPageExtraction.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.nudStrategyGetFirstOrLastCharactersValue)).EndInit();
		this.tabPageTransform.ResumeLayout(false);
		this.tabPageTransform.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.nudConvertToPrecisionValue)).EndInit();
		this.pnlTransformSubstitutions.ResumeLayout(false);
		this.pnlTransformSubstitutions.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nudTruncateNumberOfCharacters)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nudRemoveFromEnd)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nudRemoveFromStart)).EndInit();
		this.tabPageValidation.ResumeLayout(false);
		this.grBoxValidationStrategyBetween.ResumeLayout(false);
		this.grBoxValidationStrategyBetween.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.txtValidationStrategyBetweenEnd)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.txtValidationStrategyBetweenStart)).EndInit();
		this.tabPageNoMatch.ResumeLayout(false);
		this.grBoxFailureStrategyDefaultToText.ResumeLayout(false);
		this.grBoxFailureStrategyDefaultToText.PerformLayout();
		this.grouboxRuleType.ResumeLayout(false);
		this.ResumeLayout(false);

	}

	#endregion

	private System.Windows.Forms.Button btnCancel;
	private System.Windows.Forms.Button btnOk;
	private System.Windows.Forms.Label lblField;
	private System.Windows.Forms.TextBox txtRegEx;
	private System.Windows.Forms.Panel pnlExample;
	private System.Windows.Forms.Label lblResult;
	private System.Windows.Forms.Label lblExample;
	private System.Windows.Forms.Button button2;
	private System.Windows.Forms.SplitContainer panelLeft;
	private System.Windows.Forms.GroupBox panelLeft_Left;
	private System.Windows.Forms.TabControl tabCtrlMain;
	private System.Windows.Forms.TabPage tabPageMatching;
	private System.Windows.Forms.Panel pnLRegEx;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.RichTextBox rtxtSearchTerms;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Panel groupbox2;
	private System.Windows.Forms.CheckBox chkFollowedByCCaseSensitive;
	private System.Windows.Forms.Label lblPatternTypes;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.TextBox txtFollowedBy;
	private System.Windows.Forms.NumericUpDown nudOccurrence;
	private System.Windows.Forms.TabPage tabPageExtraction;
	private System.Windows.Forms.TabPage tabPageValidation;
	private System.Windows.Forms.TabPage tabPageTransform;
	private System.Windows.Forms.TabPage tabPageNoMatch;
	private System.Windows.Forms.CheckBox chkTransformCase;
	private System.Windows.Forms.NumericUpDown nudRemoveFromEnd;
	private System.Windows.Forms.NumericUpDown nudRemoveFromStart;
	private System.Windows.Forms.GroupBox grouboxRuleType;
	private System.Windows.Forms.RichTextBox rtxtText;
	private System.Windows.Forms.Button btnExtract;
	private System.Windows.Forms.RadioButton rbStrategyAnyWordsText;
	private System.Windows.Forms.RadioButton rbStrategyEntireRegExMatch;
	private System.Windows.Forms.NumericUpDown nudStrategyGetFirstOrLastCharactersValue;
	private System.Windows.Forms.Button btnValidationHelp;
	private System.Windows.Forms.RadioButton rbValidationStrategyRegEx;
	private System.Windows.Forms.GroupBox grBoxValidationStrategyBetween;
	private System.Windows.Forms.RadioButton rbValidationStrategyIsNotEmpty;
	private System.Windows.Forms.RadioButton rbValidationStrategyAlwaysTrue;
	private System.Windows.Forms.Label lblValidationStrategyBetween;
	private System.Windows.Forms.RadioButton rbValidationStrategyBetween;
	private System.Windows.Forms.NumericUpDown txtValidationStrategyBetweenEnd;
	private System.Windows.Forms.NumericUpDown txtValidationStrategyBetweenStart;
	private System.Windows.Forms.GroupBox grBoxFailureStrategyDefaultToText;
	private System.Windows.Forms.RadioButton rbFailureStrategyIfNoMatch;
	private System.Windows.Forms.RadioButton rbFailureStrategyIfValidationFails;
	private System.Windows.Forms.TextBox txtFailureStrategyIfNoMatchKeepOriginalValueIs;
	private System.Windows.Forms.RadioButton rbFailureStrategyKeepOriginalValue;
	private System.Windows.Forms.CheckBox chkTransformTruncate;
	private System.Windows.Forms.Label lblTruncateNumberOfCharacters;
	private System.Windows.Forms.NumericUpDown nudTruncateNumberOfCharacters;
	private System.Windows.Forms.Label lblAtEndCharacters;
	private System.Windows.Forms.Label lblAtStartCharacters;
	private System.Windows.Forms.CheckBox chkTransformRemoveSpaces;
	private System.Windows.Forms.Label lblRemoveFromStart;
	private System.Windows.Forms.Label lblRemoveFromEnd;
	private System.Windows.Forms.ComboBox cmbTransformCaseCharacters;
	private System.Windows.Forms.ComboBox cmbTransformCaseType;
	private System.Windows.Forms.Label lblRemoveFromStartCharacters;
	private System.Windows.Forms.RichTextBox rtxtStrategyAnyWordsText;
	private System.Windows.Forms.RadioButton rbStrategyGetFirstOrLastCharacters;
	private System.Windows.Forms.RadioButton rbStrategyRegEx;
	private System.Windows.Forms.Panel pnlTransformSubstitutions;
	private System.Windows.Forms.Label lblTransformSubstitutionsClickToEdit;
	private System.Windows.Forms.DataGridView dataGridView1;
	private System.Windows.Forms.DataGridViewTextBoxColumn TransformSubstitutionsValue;
	private System.Windows.Forms.DataGridViewTextBoxColumn TransformSubstitutionsReplacement;
	private System.Windows.Forms.Label lblConvertToPrecision;
	private System.Windows.Forms.NumericUpDown nudConvertToPrecisionValue;
	private System.Windows.Forms.Label lblConvertTo;
	private System.Windows.Forms.ComboBox cmbTransformConvertToTypeCase;
	private System.Windows.Forms.RichTextBox rtxtBetween;
	private System.Windows.Forms.Button btnPasteFromFile;
}
