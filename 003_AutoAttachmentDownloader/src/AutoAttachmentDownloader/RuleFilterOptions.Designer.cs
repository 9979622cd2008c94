using System.ComponentModel;
using System.Windows.Forms;
using AutoAttachmentDownloader.Properties;

namespace AutoAttachmentDownloader {
    partial class RuleFilterOptions {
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RuleFilterOptions));
            System.Security.SecureString secureString1 = new System.Security.SecureString();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.uploadPanel = new System.Windows.Forms.Panel();
            this.anyHeadersMatch = new System.Windows.Forms.RadioButton();
            this.allHeadersMatch = new System.Windows.Forms.RadioButton();
            this.emailMsgBodyTextBoxRefreshBtn = new System.Windows.Forms.Button();
            this.emailSubjectTextBoxRefreshBtn = new System.Windows.Forms.Button();
            this.tbMessageIdRefreshBtn = new System.Windows.Forms.Button();
            this.emailRecipientTextBoxRefreshBtn = new System.Windows.Forms.Button();
            this.emailSenderTextBoxRefreshBtn = new System.Windows.Forms.Button();
            this.emailMsgBodyTextBox = new System.Windows.Forms.TextBox();
            this.emailSubjectTextBox = new System.Windows.Forms.TextBox();
            this.tbMessageId = new System.Windows.Forms.TextBox();
            this.emailRecipientTextBox = new System.Windows.Forms.TextBox();
            this.emailSenderTextBox = new System.Windows.Forms.TextBox();
            this.cbEmailMsgBody = new System.Windows.Forms.CheckBox();
            this.cbEmailSubject = new System.Windows.Forms.CheckBox();
            this.cbMessageId = new System.Windows.Forms.CheckBox();
            this.cbEmailRecipient = new System.Windows.Forms.CheckBox();
            this.cbEmailSender = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.dateTimePicker5 = new System.Windows.Forms.DateTimePicker();
            this.cbAfterDate = new System.Windows.Forms.CheckBox();
            this.cbBeforeDate = new System.Windows.Forms.CheckBox();
            this.dateTimePicker6 = new System.Windows.Forms.DateTimePicker();
            this.labelName = new System.Windows.Forms.Label();
            this.tbGroupName = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cbListOffice = new System.Windows.Forms.CheckBox();
            this.cbListImages = new System.Windows.Forms.CheckBox();
            this.cbListOtherFileTypes = new System.Windows.Forms.CheckBox();
            this.tbListOtherFiletypes = new System.Windows.Forms.TextBox();
            this.cbListAllAttachments = new System.Windows.Forms.CheckBox();
            this.cbListTxtHtml = new System.Windows.Forms.CheckBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.cbSaveTextBody = new System.Windows.Forms.CheckBox();
            this.buttonFilenameHelp = new System.Windows.Forms.Button();
            this.filenameFilterTextBoxRefreshBtn = new System.Windows.Forms.Button();
            this.tbFilenameFormat = new System.Windows.Forms.TextBox();
            this.filenameFilterTextBox = new System.Windows.Forms.TextBox();
            this.labelOutputStatus = new System.Windows.Forms.Label();
            this.labelFilenameFilter = new System.Windows.Forms.Label();
            this.labelFilenameFormat = new System.Windows.Forms.Label();
            this.labelOutputFolderStatus = new System.Windows.Forms.Label();
            this.txtSaveLocation = new System.Windows.Forms.TextBox();
            this.buttonSaveLocation = new System.Windows.Forms.Button();
            this.buttonOpenSaveLocation = new System.Windows.Forms.Button();
            this.labelOutputFolder = new System.Windows.Forms.Label();
            this.btnOutputCancel = new System.Windows.Forms.Button();
            this.btnOutputOk = new System.Windows.Forms.Button();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.errorDescriptionLabel = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.tbMetaDataIndexFormat = new System.Windows.Forms.TextBox();
            this.cbMetaDataCsvFormat = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.btnModifyMetaDataAction = new System.Windows.Forms.Button();
            this.btnMetaIndexInfo = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.unzipFilesActionTab = new System.Windows.Forms.TabPage();
            this.cbPreserveDirStructure = new System.Windows.Forms.CheckBox();
            this.rtbUnzipFilters = new System.Windows.Forms.RichTextBox();
            this.labelUnzipFilters = new System.Windows.Forms.Label();
            this.cbRemoveZipAfterSave = new System.Windows.Forms.CheckBox();
            this.cbRunAllRulesUnzip = new System.Windows.Forms.CheckBox();
            this.saveMetaDataActionTab = new System.Windows.Forms.TabPage();
            this.tabSaveToDb = new System.Windows.Forms.TabPage();
            this.btnCheckDb = new System.Windows.Forms.Button();
            this.btnSqlTemplateInfo = new System.Windows.Forms.Button();
            this.btnCreateSql = new System.Windows.Forms.Button();
            this.sqlTemplateBox = new System.Windows.Forms.RichTextBox();
            this.sqlTemplateLabel = new System.Windows.Forms.Label();
            this.tableList = new System.Windows.Forms.ComboBox();
            this.datasourceLabel = new System.Windows.Forms.Label();
            this.datasourceList = new System.Windows.Forms.ComboBox();
            this.tableLabel = new System.Windows.Forms.Label();
            this.runCommandLineActionTab = new System.Windows.Forms.TabPage();
            this.btnCommandInfo = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.tbCommandArgs = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbCommand = new System.Windows.Forms.TextBox();
            this.runScriptActionTab = new System.Windows.Forms.TabPage();
            this.btnScriptArgsInfo = new System.Windows.Forms.Button();
            this.runScriptLabelFormat = new System.Windows.Forms.Label();
            this.execuatableArgsBox = new System.Windows.Forms.TextBox();
            this.execuatableLabel = new System.Windows.Forms.Label();
            this.execuatableFilenameBox = new System.Windows.Forms.TextBox();
            this.tabMarkEmailAsDeleted = new System.Windows.Forms.TabPage();
            this.btnDeleteEmailHelp = new System.Windows.Forms.Button();
            this.labelDeleteEmailNote = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.tabMoveMailAction = new System.Windows.Forms.TabPage();
            this.leaveACopyOfEmail = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.moveEmailFolder = new System.Windows.Forms.ComboBox();
            this.tabCopySavedFile = new System.Windows.Forms.TabPage();
            this.labelCopyFile = new System.Windows.Forms.Label();
            this.txtCopyFile = new System.Windows.Forms.TextBox();
            this.btnCopyFileBrowse = new System.Windows.Forms.Button();
            this.btnCopyFileView = new System.Windows.Forms.Button();
            this.tabAddMetaData = new System.Windows.Forms.TabPage();
            this.gbAddDataToEmail = new System.Windows.Forms.GroupBox();
            this.cbPrependAddSepLine = new System.Windows.Forms.CheckBox();
            this.buttonRegexReset = new System.Windows.Forms.Button();
            this.btnRegexInfo = new System.Windows.Forms.Button();
            this.cbPrependCsvFormat = new System.Windows.Forms.CheckBox();
            this.addIndexFormat = new System.Windows.Forms.TextBox();
            this.tabSaveToPdf = new System.Windows.Forms.TabPage();
            this.checkboxDocConDeleteFile = new System.Windows.Forms.CheckBox();
            this.btnDeleteFileConversion = new System.Windows.Forms.Button();
            this.btnAddFileConversion = new System.Windows.Forms.Button();
            this.con_format_listview = new System.Windows.Forms.ListView();
            this.from_type = new System.Windows.Forms.ColumnHeader();
            this.to_type = new System.Windows.Forms.ColumnHeader();
            this.filename = new System.Windows.Forms.ColumnHeader();
            this.runRules = new System.Windows.Forms.ColumnHeader();
            this.tabOptions = new System.Windows.Forms.TabPage();
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.labelSite = new System.Windows.Forms.Label();
            this.txtSharepointFolder = new System.Windows.Forms.TextBox();
            this.txtSite = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.cbOverwrite = new System.Windows.Forms.CheckBox();
            this.cbUploadType = new System.Windows.Forms.ComboBox();
            this.printAction = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPrinterName = new System.Windows.Forms.TextBox();
            this.btnSetPrinter = new System.Windows.Forms.Button();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.labelQuickSetGroup = new System.Windows.Forms.Label();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.moveEmailAccount = new System.Windows.Forms.ComboBox();
            this.btnEmailFolderInfo = new System.Windows.Forms.Button();
            this.btnEmailAccountInfo = new System.Windows.Forms.Button();
            this.emailFolderTextBox = new System.Windows.Forms.TextBox();
            this.labelEmailFolder = new System.Windows.Forms.Label();
            this.labelEmailAccount = new System.Windows.Forms.Label();
            this.txtPassword = new SecurePasswordTextBox.SecureTextBox();
            this.groupBox1.SuspendLayout();
            this.uploadPanel.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.unzipFilesActionTab.SuspendLayout();
            this.saveMetaDataActionTab.SuspendLayout();
            this.tabSaveToDb.SuspendLayout();
            this.runCommandLineActionTab.SuspendLayout();
            this.runScriptActionTab.SuspendLayout();
            this.tabMarkEmailAsDeleted.SuspendLayout();
            this.tabMoveMailAction.SuspendLayout();
            this.tabCopySavedFile.SuspendLayout();
            this.tabAddMetaData.SuspendLayout();
            this.gbAddDataToEmail.SuspendLayout();
            this.tabSaveToPdf.SuspendLayout();
            this.tabOptions.SuspendLayout();
            this.printAction.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.uploadPanel);
            this.groupBox1.Controls.Add(this.emailMsgBodyTextBoxRefreshBtn);
            this.groupBox1.Controls.Add(this.emailSubjectTextBoxRefreshBtn);
            this.groupBox1.Controls.Add(this.tbMessageIdRefreshBtn);
            this.groupBox1.Controls.Add(this.emailRecipientTextBoxRefreshBtn);
            this.groupBox1.Controls.Add(this.emailSenderTextBoxRefreshBtn);
            this.groupBox1.Controls.Add(this.emailMsgBodyTextBox);
            this.groupBox1.Controls.Add(this.emailSubjectTextBox);
            this.groupBox1.Controls.Add(this.tbMessageId);
            this.groupBox1.Controls.Add(this.emailRecipientTextBox);
            this.groupBox1.Controls.Add(this.emailSenderTextBox);
            this.groupBox1.Controls.Add(this.cbEmailMsgBody);
            this.groupBox1.Controls.Add(this.cbEmailSubject);
            this.groupBox1.Controls.Add(this.cbMessageId);
            this.groupBox1.Controls.Add(this.cbEmailRecipient);
            this.groupBox1.Controls.Add(this.cbEmailSender);
            this.groupBox1.Location = new System.Drawing.Point(221, 120);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(423, 145);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Common Filters";
            // 
            // uploadPanel
            // 
            this.uploadPanel.Controls.Add(this.anyHeadersMatch);
            this.uploadPanel.Controls.Add(this.allHeadersMatch);
            this.uploadPanel.Location = new System.Drawing.Point(256, -5);
            this.uploadPanel.Name = "uploadPanel";
            this.uploadPanel.Size = new System.Drawing.Size(155, 22);
            this.uploadPanel.TabIndex = 112;
            // 
            // anyHeadersMatch
            // 
            this.anyHeadersMatch.AutoSize = true;
            this.anyHeadersMatch.Location = new System.Drawing.Point(77, 3);
            this.anyHeadersMatch.Name = "anyHeadersMatch";
            this.anyHeadersMatch.Size = new System.Drawing.Size(75, 17);
            this.anyHeadersMatch.TabIndex = 1;
            this.anyHeadersMatch.Text = "Match Any";
            this.anyHeadersMatch.UseVisualStyleBackColor = true;
            // 
            // allHeadersMatch
            // 
            this.allHeadersMatch.AutoSize = true;
            this.allHeadersMatch.Checked = true;
            this.allHeadersMatch.Location = new System.Drawing.Point(3, 3);
            this.allHeadersMatch.Name = "allHeadersMatch";
            this.allHeadersMatch.Size = new System.Drawing.Size(68, 17);
            this.allHeadersMatch.TabIndex = 0;
            this.allHeadersMatch.TabStop = true;
            this.allHeadersMatch.Text = "Match All";
            this.allHeadersMatch.UseVisualStyleBackColor = true;
            // 
            // emailMsgBodyTextBoxRefreshBtn
            // 
            this.emailMsgBodyTextBoxRefreshBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.emailMsgBodyTextBoxRefreshBtn.Location = new System.Drawing.Point(386, 118);
            this.emailMsgBodyTextBoxRefreshBtn.Name = "emailMsgBodyTextBoxRefreshBtn";
            this.emailMsgBodyTextBoxRefreshBtn.Size = new System.Drawing.Size(21, 23);
            this.emailMsgBodyTextBoxRefreshBtn.TabIndex = 111;
            this.emailMsgBodyTextBoxRefreshBtn.Text = "...";
            this.emailMsgBodyTextBoxRefreshBtn.UseVisualStyleBackColor = true;
            this.emailMsgBodyTextBoxRefreshBtn.Click += new System.EventHandler(this.emailMsgBodyTextBoxRefreshBtn_Click);
            // 
            // emailSubjectTextBoxRefreshBtn
            // 
            this.emailSubjectTextBoxRefreshBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.emailSubjectTextBoxRefreshBtn.Location = new System.Drawing.Point(386, 94);
            this.emailSubjectTextBoxRefreshBtn.Name = "emailSubjectTextBoxRefreshBtn";
            this.emailSubjectTextBoxRefreshBtn.Size = new System.Drawing.Size(21, 23);
            this.emailSubjectTextBoxRefreshBtn.TabIndex = 110;
            this.emailSubjectTextBoxRefreshBtn.Text = "...";
            this.emailSubjectTextBoxRefreshBtn.UseVisualStyleBackColor = true;
            this.emailSubjectTextBoxRefreshBtn.Click += new System.EventHandler(this.emailSubjectTextBoxRefreshBtn_Click);
            // 
            // tbMessageIdRefreshBtn
            // 
            this.tbMessageIdRefreshBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMessageIdRefreshBtn.Location = new System.Drawing.Point(386, 70);
            this.tbMessageIdRefreshBtn.Name = "tbMessageIdRefreshBtn";
            this.tbMessageIdRefreshBtn.Size = new System.Drawing.Size(21, 23);
            this.tbMessageIdRefreshBtn.TabIndex = 109;
            this.tbMessageIdRefreshBtn.Text = "...";
            this.tbMessageIdRefreshBtn.UseVisualStyleBackColor = true;
            this.tbMessageIdRefreshBtn.Click += new System.EventHandler(this.tbMessageIdRefreshBtn_Click);
            // 
            // emailRecipientTextBoxRefreshBtn
            // 
            this.emailRecipientTextBoxRefreshBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.emailRecipientTextBoxRefreshBtn.Location = new System.Drawing.Point(386, 46);
            this.emailRecipientTextBoxRefreshBtn.Name = "emailRecipientTextBoxRefreshBtn";
            this.emailRecipientTextBoxRefreshBtn.Size = new System.Drawing.Size(21, 23);
            this.emailRecipientTextBoxRefreshBtn.TabIndex = 108;
            this.emailRecipientTextBoxRefreshBtn.Text = "...";
            this.emailRecipientTextBoxRefreshBtn.UseVisualStyleBackColor = true;
            this.emailRecipientTextBoxRefreshBtn.Click += new System.EventHandler(this.emailRecipientTextBoxRefreshBtn_Click);
            // 
            // emailSenderTextBoxRefreshBtn
            // 
            this.emailSenderTextBoxRefreshBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.emailSenderTextBoxRefreshBtn.Location = new System.Drawing.Point(386, 22);
            this.emailSenderTextBoxRefreshBtn.Name = "emailSenderTextBoxRefreshBtn";
            this.emailSenderTextBoxRefreshBtn.Size = new System.Drawing.Size(21, 23);
            this.emailSenderTextBoxRefreshBtn.TabIndex = 107;
            this.emailSenderTextBoxRefreshBtn.Text = "...";
            this.emailSenderTextBoxRefreshBtn.UseVisualStyleBackColor = true;
            this.emailSenderTextBoxRefreshBtn.Click += new System.EventHandler(this.emailSenderTextBoxRefreshBtn_Click);
            // 
            // emailMsgBodyTextBox
            // 
            this.emailMsgBodyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.emailMsgBodyTextBox.Location = new System.Drawing.Point(91, 120);
            this.emailMsgBodyTextBox.Name = "emailMsgBodyTextBox";
            this.emailMsgBodyTextBox.Size = new System.Drawing.Size(289, 20);
            this.emailMsgBodyTextBox.TabIndex = 22;
            this.emailMsgBodyTextBox.TextChanged += new System.EventHandler(this.TbEmailMsgBodyTextChanged);
            // 
            // emailSubjectTextBox
            // 
            this.emailSubjectTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.emailSubjectTextBox.Location = new System.Drawing.Point(91, 96);
            this.emailSubjectTextBox.Name = "emailSubjectTextBox";
            this.emailSubjectTextBox.Size = new System.Drawing.Size(289, 20);
            this.emailSubjectTextBox.TabIndex = 20;
            this.emailSubjectTextBox.TextChanged += new System.EventHandler(this.TbEmailSubjectTextChanged);
            // 
            // tbMessageId
            // 
            this.tbMessageId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMessageId.Location = new System.Drawing.Point(91, 72);
            this.tbMessageId.Name = "tbMessageId";
            this.tbMessageId.Size = new System.Drawing.Size(289, 20);
            this.tbMessageId.TabIndex = 18;
            this.tbMessageId.TextChanged += new System.EventHandler(this.tbMessageId_TextChanged);
            // 
            // emailRecipientTextBox
            // 
            this.emailRecipientTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.emailRecipientTextBox.Location = new System.Drawing.Point(91, 48);
            this.emailRecipientTextBox.Name = "emailRecipientTextBox";
            this.emailRecipientTextBox.Size = new System.Drawing.Size(289, 20);
            this.emailRecipientTextBox.TabIndex = 16;
            this.emailRecipientTextBox.TextChanged += new System.EventHandler(this.TbEmailRecipientTextChanged);
            // 
            // emailSenderTextBox
            // 
            this.emailSenderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.emailSenderTextBox.Location = new System.Drawing.Point(91, 24);
            this.emailSenderTextBox.Name = "emailSenderTextBox";
            this.emailSenderTextBox.Size = new System.Drawing.Size(289, 20);
            this.emailSenderTextBox.TabIndex = 14;
            this.emailSenderTextBox.TextChanged += new System.EventHandler(this.TbEmailSenderTextChanged);
            // 
            // cbEmailMsgBody
            // 
            this.cbEmailMsgBody.AutoSize = true;
            this.cbEmailMsgBody.Location = new System.Drawing.Point(9, 122);
            this.cbEmailMsgBody.Name = "cbEmailMsgBody";
            this.cbEmailMsgBody.Size = new System.Drawing.Size(50, 17);
            this.cbEmailMsgBody.TabIndex = 21;
            this.cbEmailMsgBody.Text = "Message Contains";
            this.cbEmailMsgBody.UseVisualStyleBackColor = true;
            this.cbEmailMsgBody.CheckedChanged += new System.EventHandler(this.cbEmailMsgBody_CheckedChanged);
            // 
            // cbEmailSubject
            // 
            this.cbEmailSubject.AutoSize = true;
            this.cbEmailSubject.Location = new System.Drawing.Point(9, 98);
            this.cbEmailSubject.Name = "cbEmailSubject";
            this.cbEmailSubject.Size = new System.Drawing.Size(62, 17);
            this.cbEmailSubject.TabIndex = 19;
            this.cbEmailSubject.Text = "Subject Like";
            this.cbEmailSubject.UseVisualStyleBackColor = true;
            // 
            // cbMessageId
            // 
            this.cbMessageId.AutoSize = true;
            this.cbMessageId.Location = new System.Drawing.Point(9, 74);
            this.cbMessageId.Name = "cbMessageId";
            this.cbMessageId.Size = new System.Drawing.Size(76, 17);
            this.cbMessageId.TabIndex = 17;
            this.cbMessageId.Text = "Message ID";
            this.cbMessageId.UseVisualStyleBackColor = true;
            // 
            // cbEmailRecipient
            // 
            this.cbEmailRecipient.AutoSize = true;
            this.cbEmailRecipient.Location = new System.Drawing.Point(9, 50);
            this.cbEmailRecipient.Name = "cbEmailRecipient";
            this.cbEmailRecipient.Size = new System.Drawing.Size(39, 17);
            this.cbEmailRecipient.TabIndex = 15;
            this.cbEmailRecipient.Text = "To";
            this.cbEmailRecipient.UseVisualStyleBackColor = true;
            // 
            // cbEmailSender
            // 
            this.cbEmailSender.AutoSize = true;
            this.cbEmailSender.Location = new System.Drawing.Point(9, 26);
            this.cbEmailSender.Name = "cbEmailSender";
            this.cbEmailSender.Size = new System.Drawing.Size(49, 17);
            this.cbEmailSender.TabIndex = 13;
            this.cbEmailSender.Text = "From";
            this.cbEmailSender.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.dateTimePicker5);
            this.groupBox2.Controls.Add(this.cbAfterDate);
            this.groupBox2.Controls.Add(this.cbBeforeDate);
            this.groupBox2.Controls.Add(this.dateTimePicker6);
            this.groupBox2.Location = new System.Drawing.Point(12, 36);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(203, 78);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Email Received Date";
            // 
            // dateTimePicker5
            // 
            this.dateTimePicker5.CustomFormat = "yyyy-MM-dd";
            this.dateTimePicker5.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker5.Location = new System.Drawing.Point(80, 46);
            this.dateTimePicker5.Name = "dateTimePicker5";
            this.dateTimePicker5.Size = new System.Drawing.Size(117, 20);
            this.dateTimePicker5.TabIndex = 5;
            this.dateTimePicker5.Value = new System.DateTime(2013, 2, 9, 0, 0, 0, 0);
            this.dateTimePicker5.ValueChanged += new System.EventHandler(this.dateTimePicker5_ValueChanged);
            // 
            // cbAfterDate
            // 
            this.cbAfterDate.AutoSize = true;
            this.cbAfterDate.Location = new System.Drawing.Point(6, 49);
            this.cbAfterDate.Name = "cbAfterDate";
            this.cbAfterDate.Size = new System.Drawing.Size(69, 17);
            this.cbAfterDate.TabIndex = 4;
            this.cbAfterDate.Text = "After";
            this.cbAfterDate.UseVisualStyleBackColor = true;
            // 
            // cbBeforeDate
            // 
            this.cbBeforeDate.AutoSize = true;
            this.cbBeforeDate.Location = new System.Drawing.Point(6, 22);
            this.cbBeforeDate.Name = "cbBeforeDate";
            this.cbBeforeDate.Size = new System.Drawing.Size(72, 17);
            this.cbBeforeDate.TabIndex = 2;
            this.cbBeforeDate.Text = "Before";
            this.cbBeforeDate.UseVisualStyleBackColor = true;
            // 
            // dateTimePicker6
            // 
            this.dateTimePicker6.CustomFormat = "yyyy-MM-dd";
            this.dateTimePicker6.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker6.Location = new System.Drawing.Point(80, 19);
            this.dateTimePicker6.Name = "dateTimePicker6";
            this.dateTimePicker6.Size = new System.Drawing.Size(117, 20);
            this.dateTimePicker6.TabIndex = 3;
            this.dateTimePicker6.Value = new System.DateTime(2013, 2, 9, 0, 0, 0, 0);
            this.dateTimePicker6.ValueChanged += new System.EventHandler(this.dateTimePicker6_ValueChanged);
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(12, 13);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(80, 13);
            this.labelName.TabIndex = 16;
            this.labelName.Text = "Name";
            // 
            // tbGroupName
            // 
            this.tbGroupName.Location = new System.Drawing.Point(98, 10);
            this.tbGroupName.Name = "tbGroupName";
            this.tbGroupName.Size = new System.Drawing.Size(546, 20);
            this.tbGroupName.TabIndex = 1;
            this.tbGroupName.TextChanged += new System.EventHandler(this.tbGroupName_TextChanged);
            // 
            // btnOk
            // 
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(569, 618);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 27;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.ClickedOkay);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(481, 618);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 26;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.ClickedCancel);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cbListOffice);
            this.groupBox3.Controls.Add(this.cbListImages);
            this.groupBox3.Controls.Add(this.cbListOtherFileTypes);
            this.groupBox3.Controls.Add(this.tbListOtherFiletypes);
            this.groupBox3.Controls.Add(this.cbListAllAttachments);
            this.groupBox3.Controls.Add(this.cbListTxtHtml);
            this.groupBox3.Location = new System.Drawing.Point(12, 123);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(203, 142);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Download File Type";
            // 
            // cbListOffice
            // 
            this.cbListOffice.AutoSize = true;
            this.cbListOffice.Location = new System.Drawing.Point(6, 95);
            this.cbListOffice.Name = "cbListOffice";
            this.cbListOffice.Size = new System.Drawing.Size(152, 17);
            this.cbListOffice.TabIndex = 10;
            this.cbListOffice.Text = "Docs (Office, retrieve, csv)";
            this.cbListOffice.UseVisualStyleBackColor = true;
            // 
            // cbListImages
            // 
            this.cbListImages.AutoSize = true;
            this.cbListImages.Location = new System.Drawing.Point(6, 72);
            this.cbListImages.Name = "cbListImages";
            this.cbListImages.Size = new System.Drawing.Size(157, 17);
            this.cbListImages.TabIndex = 9;
            this.cbListImages.Text = "Images (BMP, JPG, GIF, PNG)";
            this.cbListImages.UseVisualStyleBackColor = true;
            // 
            // cbListOtherFileTypes
            // 
            this.cbListOtherFileTypes.AutoSize = true;
            this.cbListOtherFileTypes.Location = new System.Drawing.Point(6, 118);
            this.cbListOtherFileTypes.Name = "cbListOtherFileTypes";
            this.cbListOtherFileTypes.Size = new System.Drawing.Size(52, 17);
            this.cbListOtherFileTypes.TabIndex = 11;
            this.cbListOtherFileTypes.Text = "Other File Types";
            this.cbListOtherFileTypes.UseVisualStyleBackColor = true;
            this.cbListOtherFileTypes.CheckedChanged += new System.EventHandler(this.cbListOtherFileTypes_CheckedChanged);
            // 
            // tbListOtherFiletypes
            // 
            this.tbListOtherFiletypes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbListOtherFiletypes.Location = new System.Drawing.Point(62, 116);
            this.tbListOtherFiletypes.Name = "tbListOtherFiletypes";
            this.tbListOtherFiletypes.Size = new System.Drawing.Size(135, 20);
            this.tbListOtherFiletypes.TabIndex = 12;
            this.tbListOtherFiletypes.TextChanged += new System.EventHandler(this.tbListOtherFiletypes_TextChanged);
            // 
            // cbListAllAttachments
            // 
            this.cbListAllAttachments.AutoSize = true;
            this.cbListAllAttachments.Location = new System.Drawing.Point(6, 26);
            this.cbListAllAttachments.Name = "cbListAllAttachments";
            this.cbListAllAttachments.Size = new System.Drawing.Size(162, 17);
            this.cbListAllAttachments.TabIndex = 7;
            this.cbListAllAttachments.Text = "All Attachment Files";
            this.cbListAllAttachments.UseVisualStyleBackColor = true;
            // 
            // cbListTxtHtml
            // 
            this.cbListTxtHtml.AutoSize = true;
            this.cbListTxtHtml.Location = new System.Drawing.Point(6, 49);
            this.cbListTxtHtml.Name = "cbListTxtHtml";
            this.cbListTxtHtml.Size = new System.Drawing.Size(154, 17);
            this.cbListTxtHtml.TabIndex = 8;
            this.cbListTxtHtml.Text = "Text & HTML (txt, html, eml)";
            this.cbListTxtHtml.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.cbSaveTextBody);
            this.groupBox5.Controls.Add(this.buttonFilenameHelp);
            this.groupBox5.Controls.Add(this.filenameFilterTextBoxRefreshBtn);
            this.groupBox5.Controls.Add(this.tbFilenameFormat);
            this.groupBox5.Controls.Add(this.filenameFilterTextBox);
            this.groupBox5.Controls.Add(this.labelOutputStatus);
            this.groupBox5.Controls.Add(this.labelFilenameFilter);
            this.groupBox5.Controls.Add(this.labelFilenameFormat);
            this.groupBox5.Controls.Add(this.labelOutputFolderStatus);
            this.groupBox5.Controls.Add(this.txtSaveLocation);
            this.groupBox5.Controls.Add(this.buttonSaveLocation);
            this.groupBox5.Controls.Add(this.buttonOpenSaveLocation);
            this.groupBox5.Controls.Add(this.labelOutputFolder);
            this.groupBox5.Controls.Add(this.btnOutputCancel);
            this.groupBox5.Controls.Add(this.btnOutputOk);
            this.groupBox5.Location = new System.Drawing.Point(12, 271);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(632, 113);
            this.groupBox5.TabIndex = 6;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Output Filename";
            // 
            // cbSaveTextBody
            // 
            this.cbSaveTextBody.AutoSize = true;
            this.cbSaveTextBody.Location = new System.Drawing.Point(522, 22);
            this.cbSaveTextBody.Name = "cbSaveTextBody";
            this.cbSaveTextBody.Size = new System.Drawing.Size(98, 17);
            this.cbSaveTextBody.TabIndex = 103;
            this.cbSaveTextBody.Text = "Save Text Body";
            this.cbSaveTextBody.UseVisualStyleBackColor = true;
            // 
            // buttonFilenameHelp
            // 
            this.buttonFilenameHelp.Location = new System.Drawing.Point(590, 85);
            this.buttonFilenameHelp.Name = "buttonFilenameHelp";
            this.buttonFilenameHelp.Size = new System.Drawing.Size(30, 23);
            this.buttonFilenameHelp.TabIndex = 101;
            this.buttonFilenameHelp.Text = "...";
            this.buttonFilenameHelp.UseVisualStyleBackColor = true;
            this.buttonFilenameHelp.Click += new System.EventHandler(this.buttonFilenameHelp_Click);
            // 
            // filenameFilterTextBoxRefreshBtn
            // 
            this.filenameFilterTextBoxRefreshBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.filenameFilterTextBoxRefreshBtn.Location = new System.Drawing.Point(489, 17);
            this.filenameFilterTextBoxRefreshBtn.Name = "filenameFilterTextBoxRefreshBtn";
            this.filenameFilterTextBoxRefreshBtn.Size = new System.Drawing.Size(21, 23);
            this.filenameFilterTextBoxRefreshBtn.TabIndex = 108;
            this.filenameFilterTextBoxRefreshBtn.Text = "...";
            this.filenameFilterTextBoxRefreshBtn.UseVisualStyleBackColor = true;
            this.filenameFilterTextBoxRefreshBtn.Click += new System.EventHandler(this.filenameFilterTextBoxRefreshBtn_Click);
            // 
            // tbFilenameFormat
            // 
            this.tbFilenameFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFilenameFormat.Location = new System.Drawing.Point(143, 87);
            this.tbFilenameFormat.Name = "tbFilenameFormat";
            this.tbFilenameFormat.Size = new System.Drawing.Size(440, 20);
            this.tbFilenameFormat.TabIndex = 25;
            this.tbFilenameFormat.Text = "Filename.ext";
            this.tbFilenameFormat.TextChanged += new System.EventHandler(this.ButtonGenerateFilenameClick);
            // 
            // filenameFilterTextBox
            // 
            this.filenameFilterTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filenameFilterTextBox.Location = new System.Drawing.Point(143, 20);
            this.filenameFilterTextBox.Name = "filenameFilterTextBox";
            this.filenameFilterTextBox.Size = new System.Drawing.Size(334, 20);
            this.filenameFilterTextBox.TabIndex = 6;
            // 
            // labelOutputStatus
            // 
            this.labelOutputStatus.AutoSize = true;
            this.labelOutputStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelOutputStatus.Location = new System.Drawing.Point(0, 184);
            this.labelOutputStatus.Name = "labelOutputStatus";
            this.labelOutputStatus.Size = new System.Drawing.Size(64, 13);
            this.labelOutputStatus.TabIndex = 37;
            this.labelOutputStatus.Text = "Status :";
            // 
            // labelFilenameFilter
            // 
            this.labelFilenameFilter.AutoSize = true;
            this.labelFilenameFilter.Location = new System.Drawing.Point(3, 23);
            this.labelFilenameFilter.Name = "labelFilenameFilter";
            this.labelFilenameFilter.Size = new System.Drawing.Size(130, 13);
            this.labelFilenameFilter.TabIndex = 103;
            this.labelFilenameFilter.Text = "Has Filenames";
            // 
            // labelFilenameFormat
            // 
            this.labelFilenameFormat.AutoSize = true;
            this.labelFilenameFormat.Location = new System.Drawing.Point(19, 90);
            this.labelFilenameFormat.Name = "labelFilenameFormat";
            this.labelFilenameFormat.Size = new System.Drawing.Size(112, 13);
            this.labelFilenameFormat.TabIndex = 33;
            this.labelFilenameFormat.Text = "Filename Format";
            // 
            // labelOutputFolderStatus
            // 
            this.labelOutputFolderStatus.AutoSize = true;
            this.labelOutputFolderStatus.Location = new System.Drawing.Point(70, 184);
            this.labelOutputFolderStatus.Name = "labelOutputFolderStatus";
            this.labelOutputFolderStatus.Size = new System.Drawing.Size(16, 13);
            this.labelOutputFolderStatus.TabIndex = 36;
            this.labelOutputFolderStatus.Text = "...";
            // 
            // txtSaveLocation
            // 
            this.txtSaveLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSaveLocation.Location = new System.Drawing.Point(143, 53);
            this.txtSaveLocation.Name = "txtSaveLocation";
            this.txtSaveLocation.Size = new System.Drawing.Size(401, 20);
            this.txtSaveLocation.TabIndex = 94;
            this.txtSaveLocation.TabStop = false;
            this.txtSaveLocation.TextChanged += new System.EventHandler(this.txtSaveLocation_TextChanged);
            // 
            // buttonSaveLocation
            // 
            this.buttonSaveLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSaveLocation.Image = ((System.Drawing.Image)(resources.GetObject("buttonSaveLocation.Image")));
            this.buttonSaveLocation.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonSaveLocation.Location = new System.Drawing.Point(551, 47);
            this.buttonSaveLocation.Name = "buttonSaveLocation";
            this.buttonSaveLocation.Size = new System.Drawing.Size(32, 31);
            this.buttonSaveLocation.TabIndex = 23;
            this.buttonSaveLocation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonSaveLocation.UseVisualStyleBackColor = true;
            this.buttonSaveLocation.Click += new System.EventHandler(this.ClickedSelectFilenameFormat);
            // 
            // buttonOpenSaveLocation
            // 
            this.buttonOpenSaveLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpenSaveLocation.Image = Resources.OpenFolder;
            this.buttonOpenSaveLocation.Location = new System.Drawing.Point(589, 47);
            this.buttonOpenSaveLocation.Name = "buttonOpenSaveLocation";
            this.buttonOpenSaveLocation.Size = new System.Drawing.Size(31, 31);
            this.buttonOpenSaveLocation.TabIndex = 24;
            this.buttonOpenSaveLocation.UseVisualStyleBackColor = true;
            this.buttonOpenSaveLocation.Click += new System.EventHandler(this.OpenSaveLocation);
            // 
            // labelOutputFolder
            // 
            this.labelOutputFolder.AutoSize = true;
            this.labelOutputFolder.Location = new System.Drawing.Point(70, 56);
            this.labelOutputFolder.Name = "labelOutputFolder";
            this.labelOutputFolder.Size = new System.Drawing.Size(61, 13);
            this.labelOutputFolder.TabIndex = 100;
            this.labelOutputFolder.Text = "Output Folder";
            // 
            // btnOutputCancel
            // 
            this.btnOutputCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOutputCancel.Location = new System.Drawing.Point(469, 179);
            this.btnOutputCancel.Name = "btnOutputCancel";
            this.btnOutputCancel.Size = new System.Drawing.Size(75, 23);
            this.btnOutputCancel.TabIndex = 26;
            this.btnOutputCancel.Text = "Cancel";
            this.btnOutputCancel.UseVisualStyleBackColor = true;
            this.btnOutputCancel.Click += new System.EventHandler(this.ClickedCancel);
            // 
            // btnOutputOk
            // 
            this.btnOutputOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOutputOk.Enabled = false;
            this.btnOutputOk.Location = new System.Drawing.Point(557, 179);
            this.btnOutputOk.Name = "btnOutputOk";
            this.btnOutputOk.Size = new System.Drawing.Size(75, 23);
            this.btnOutputOk.TabIndex = 27;
            this.btnOutputOk.Text = "OK";
            this.btnOutputOk.UseVisualStyleBackColor = true;
            this.btnOutputOk.Click += new System.EventHandler(this.ClickedOkay);
            // 
            // errorDescriptionLabel
            // 
            this.errorDescriptionLabel.AutoSize = true;
            this.errorDescriptionLabel.Location = new System.Drawing.Point(82, 623);
            this.errorDescriptionLabel.MaximumSize = new System.Drawing.Size(380, 16);
            this.errorDescriptionLabel.Name = "errorDescriptionLabel";
            this.errorDescriptionLabel.Size = new System.Drawing.Size(16, 13);
            this.errorDescriptionLabel.TabIndex = 36;
            this.errorDescriptionLabel.Text = "...";
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStatus.Location = new System.Drawing.Point(12, 623);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(64, 13);
            this.labelStatus.TabIndex = 37;
            this.labelStatus.Text = "Status :";
            // 
            // tbMetaDataIndexFormat
            // 
            this.tbMetaDataIndexFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMetaDataIndexFormat.Location = new System.Drawing.Point(7, 19);
            this.tbMetaDataIndexFormat.Name = "tbMetaDataIndexFormat";
            this.tbMetaDataIndexFormat.Size = new System.Drawing.Size(395, 20);
            this.tbMetaDataIndexFormat.TabIndex = 105;
            this.tbMetaDataIndexFormat.Text = "Filename,MetaFilename,From,To,SentDateTime(yyyyMMdd_hh:mm:ss),Subject,Size,Tota" +
    "lAttachments,OriginalFilename";
            // 
            // cbMetaDataCsvFormat
            // 
            this.cbMetaDataCsvFormat.AutoSize = true;
            this.cbMetaDataCsvFormat.Checked = true;
            this.cbMetaDataCsvFormat.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbMetaDataCsvFormat.Location = new System.Drawing.Point(7, 51);
            this.cbMetaDataCsvFormat.Name = "cbMetaDataCsvFormat";
            this.cbMetaDataCsvFormat.Size = new System.Drawing.Size(94, 17);
            this.cbMetaDataCsvFormat.TabIndex = 106;
            this.cbMetaDataCsvFormat.Text = "CSV data format";
            this.cbMetaDataCsvFormat.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btnModifyMetaDataAction);
            this.groupBox4.Controls.Add(this.btnMetaIndexInfo);
            this.groupBox4.Controls.Add(this.cbMetaDataCsvFormat);
            this.groupBox4.Controls.Add(this.tbMetaDataIndexFormat);
            this.groupBox4.Location = new System.Drawing.Point(6, 6);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(444, 85);
            this.groupBox4.TabIndex = 107;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Add MetaData To MetaDataFile";
            // 
            // btnModifyMetaDataAction
            // 
            this.btnModifyMetaDataAction.Location = new System.Drawing.Point(282, 47);
            this.btnModifyMetaDataAction.Name = "btnModifyMetaDataAction";
            this.btnModifyMetaDataAction.Size = new System.Drawing.Size(156, 23);
            this.btnModifyMetaDataAction.TabIndex = 108;
            this.btnModifyMetaDataAction.Text = "Reset to Defaults";
            this.btnModifyMetaDataAction.UseVisualStyleBackColor = true;
            this.btnModifyMetaDataAction.Click += new System.EventHandler(this.buttonModifyMetaDataActionClick);
            // 
            // btnMetaIndexInfo
            // 
            this.btnMetaIndexInfo.Location = new System.Drawing.Point(408, 17);
            this.btnMetaIndexInfo.Name = "btnMetaIndexInfo";
            this.btnMetaIndexInfo.Size = new System.Drawing.Size(30, 23);
            this.btnMetaIndexInfo.TabIndex = 107;
            this.btnMetaIndexInfo.Text = "...";
            this.btnMetaIndexInfo.UseVisualStyleBackColor = true;
            this.btnMetaIndexInfo.Click += new System.EventHandler(this.helpMeFormatLink);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.unzipFilesActionTab);
            this.tabControl1.Controls.Add(this.saveMetaDataActionTab);
            this.tabControl1.Controls.Add(this.tabSaveToDb);
            this.tabControl1.Controls.Add(this.runCommandLineActionTab);
            this.tabControl1.Controls.Add(this.runScriptActionTab);
            this.tabControl1.Controls.Add(this.tabMarkEmailAsDeleted);
            this.tabControl1.Controls.Add(this.tabMoveMailAction);
            this.tabControl1.Controls.Add(this.tabCopySavedFile);
            this.tabControl1.Controls.Add(this.tabAddMetaData);
            this.tabControl1.Controls.Add(this.tabSaveToPdf);
            this.tabControl1.Controls.Add(this.tabOptions);
            this.tabControl1.Controls.Add(this.printAction);
            this.tabControl1.Location = new System.Drawing.Point(3, 5);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(464, 180);
            this.tabControl1.TabIndex = 108;
            this.tabControl1.Visible = false;
            this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Selected);
            // 
            // unzipFilesActionTab
            // 
            this.unzipFilesActionTab.BackColor = System.Drawing.SystemColors.Control;
            this.unzipFilesActionTab.Controls.Add(this.cbPreserveDirStructure);
            this.unzipFilesActionTab.Controls.Add(this.rtbUnzipFilters);
            this.unzipFilesActionTab.Controls.Add(this.labelUnzipFilters);
            this.unzipFilesActionTab.Controls.Add(this.cbRemoveZipAfterSave);
            this.unzipFilesActionTab.Controls.Add(this.cbRunAllRulesUnzip);
            this.unzipFilesActionTab.Location = new System.Drawing.Point(4, 22);
            this.unzipFilesActionTab.Name = "unzipFilesActionTab";
            this.unzipFilesActionTab.Padding = new System.Windows.Forms.Padding(3);
            this.unzipFilesActionTab.Size = new System.Drawing.Size(456, 154);
            this.unzipFilesActionTab.TabIndex = 7;
            this.unzipFilesActionTab.Text = "Extract Zips";
            // 
            // cbPreserveDirStructure
            // 
            this.cbPreserveDirStructure.AutoSize = true;
            this.cbPreserveDirStructure.Checked = true;
            this.cbPreserveDirStructure.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbPreserveDirStructure.Location = new System.Drawing.Point(233, 31);
            this.cbPreserveDirStructure.Name = "cbPreserveDirStructure";
            this.cbPreserveDirStructure.Size = new System.Drawing.Size(185, 17);
            this.cbPreserveDirStructure.TabIndex = 115;
            this.cbPreserveDirStructure.Text = "Preserve Zip File\'s Output Directory Structure (CorrelatingDirectory)";
            this.cbPreserveDirStructure.UseVisualStyleBackColor = true;
            // 
            // rtbUnzipFilters
            // 
            this.rtbUnzipFilters.Location = new System.Drawing.Point(11, 76);
            this.rtbUnzipFilters.Name = "rtbUnzipFilters";
            this.rtbUnzipFilters.Size = new System.Drawing.Size(309, 71);
            this.rtbUnzipFilters.TabIndex = 114;
            this.rtbUnzipFilters.Text = "";
            // 
            // labelUnzipFilters
            // 
            this.labelUnzipFilters.AutoSize = true;
            this.labelUnzipFilters.Location = new System.Drawing.Point(8, 60);
            this.labelUnzipFilters.Name = "labelUnzipFilters";
            this.labelUnzipFilters.Size = new System.Drawing.Size(415, 13);
            this.labelUnzipFilters.TabIndex = 113;
            this.labelUnzipFilters.Text = "Extraction Filters ( New Line Delimited. Not Applied To Source Attachment Zip Fil" +
    "e.)";
            // 
            // cbRemoveZipAfterSave
            // 
            this.cbRemoveZipAfterSave.AutoSize = true;
            this.cbRemoveZipAfterSave.Checked = true;
            this.cbRemoveZipAfterSave.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbRemoveZipAfterSave.Location = new System.Drawing.Point(8, 31);
            this.cbRemoveZipAfterSave.Name = "cbRemoveZipAfterSave";
            this.cbRemoveZipAfterSave.Size = new System.Drawing.Size(218, 17);
            this.cbRemoveZipAfterSave.TabIndex = 111;
            this.cbRemoveZipAfterSave.Text = "Remove Zip After Extract Done";
            this.cbRemoveZipAfterSave.UseVisualStyleBackColor = true;
            // 
            // cbRunAllRulesUnzip
            // 
            this.cbRunAllRulesUnzip.AutoSize = true;
            this.cbRunAllRulesUnzip.Location = new System.Drawing.Point(8, 8);
            this.cbRunAllRulesUnzip.Name = "cbRunAllRulesUnzip";
            this.cbRunAllRulesUnzip.Size = new System.Drawing.Size(256, 17);
            this.cbRunAllRulesUnzip.TabIndex = 110;
            this.cbRunAllRulesUnzip.Text = "Try All Rules (Extracted Files Only)";
            this.cbRunAllRulesUnzip.UseVisualStyleBackColor = true;
            // 
            // saveMetaDataActionTab
            // 
            this.saveMetaDataActionTab.BackColor = System.Drawing.SystemColors.Control;
            this.saveMetaDataActionTab.Controls.Add(this.groupBox4);
            this.saveMetaDataActionTab.Location = new System.Drawing.Point(4, 22);
            this.saveMetaDataActionTab.Name = "saveMetaDataActionTab";
            this.saveMetaDataActionTab.Padding = new System.Windows.Forms.Padding(3);
            this.saveMetaDataActionTab.Size = new System.Drawing.Size(456, 154);
            this.saveMetaDataActionTab.TabIndex = 0;
            this.saveMetaDataActionTab.Text = "Metadata File";
            // 
            // tabSaveToDb
            // 
            this.tabSaveToDb.BackColor = System.Drawing.SystemColors.Control;
            this.tabSaveToDb.Controls.Add(this.btnCheckDb);
            this.tabSaveToDb.Controls.Add(this.btnSqlTemplateInfo);
            this.tabSaveToDb.Controls.Add(this.btnCreateSql);
            this.tabSaveToDb.Controls.Add(this.sqlTemplateBox);
            this.tabSaveToDb.Controls.Add(this.sqlTemplateLabel);
            this.tabSaveToDb.Controls.Add(this.tableList);
            this.tabSaveToDb.Controls.Add(this.datasourceLabel);
            this.tabSaveToDb.Controls.Add(this.datasourceList);
            this.tabSaveToDb.Controls.Add(this.tableLabel);
            this.tabSaveToDb.Location = new System.Drawing.Point(4, 22);
            this.tabSaveToDb.Name = "tabSaveToDb";
            this.tabSaveToDb.Padding = new System.Windows.Forms.Padding(3);
            this.tabSaveToDb.Size = new System.Drawing.Size(456, 154);
            this.tabSaveToDb.TabIndex = 8;
            this.tabSaveToDb.Text = "Save To Datasource";
            // 
            // btnCheckDb
            // 
            this.btnCheckDb.Location = new System.Drawing.Point(347, 124);
            this.btnCheckDb.Name = "btnCheckDb";
            this.btnCheckDb.Size = new System.Drawing.Size(102, 23);
            this.btnCheckDb.TabIndex = 7;
            this.btnCheckDb.Text = "Check Database";
            this.btnCheckDb.UseVisualStyleBackColor = true;
            this.btnCheckDb.Click += new System.EventHandler(this.btnCheckDb_Click);
            // 
            // btnSqlTemplateInfo
            // 
            this.btnSqlTemplateInfo.Location = new System.Drawing.Point(16, 52);
            this.btnSqlTemplateInfo.Name = "btnSqlTemplateInfo";
            this.btnSqlTemplateInfo.Size = new System.Drawing.Size(30, 23);
            this.btnSqlTemplateInfo.TabIndex = 108;
            this.btnSqlTemplateInfo.Text = "...";
            this.btnSqlTemplateInfo.UseVisualStyleBackColor = true;
            this.btnSqlTemplateInfo.Click += new System.EventHandler(this.btnSqlTemplateInfo_Click);
            // 
            // btnCreateSql
            // 
            this.btnCreateSql.Location = new System.Drawing.Point(347, 4);
            this.btnCreateSql.Name = "btnCreateSql";
            this.btnCreateSql.Size = new System.Drawing.Size(102, 23);
            this.btnCreateSql.TabIndex = 6;
            this.btnCreateSql.Text = "Generate Insert Statement to Database";
            this.btnCreateSql.UseVisualStyleBackColor = true;
            this.btnCreateSql.Click += new System.EventHandler(this.btnCreateSql_Click);
            // 
            // sqlTemplateBox
            // 
            this.sqlTemplateBox.Location = new System.Drawing.Point(52, 33);
            this.sqlTemplateBox.Name = "sqlTemplateBox";
            this.sqlTemplateBox.Size = new System.Drawing.Size(398, 85);
            this.sqlTemplateBox.TabIndex = 5;
            this.sqlTemplateBox.Text = "";
            this.sqlTemplateBox.TextChanged += new System.EventHandler(this.sqlTemplateBox_TextChanged);
            // 
            // sqlTemplateLabel
            // 
            this.sqlTemplateLabel.AutoSize = true;
            this.sqlTemplateLabel.Location = new System.Drawing.Point(18, 36);
            this.sqlTemplateLabel.Name = "sqlTemplateLabel";
            this.sqlTemplateLabel.Size = new System.Drawing.Size(28, 13);
            this.sqlTemplateLabel.TabIndex = 4;
            this.sqlTemplateLabel.Text = "Statements to Upload ( New Line Delimited. Wildcards )";
            // 
            // tableList
            // 
            this.tableList.FormattingEnabled = true;
            this.tableList.Location = new System.Drawing.Point(217, 6);
            this.tableList.Name = "tableList";
            this.tableList.Size = new System.Drawing.Size(124, 21);
            this.tableList.TabIndex = 3;
            this.tableList.SelectedIndexChanged += new System.EventHandler(this.tableList_SelectedIndexChanged);
            // 
            // datasourceLabel
            // 
            this.datasourceLabel.AutoSize = true;
            this.datasourceLabel.Location = new System.Drawing.Point(5, 9);
            this.datasourceLabel.Name = "datasourceLabel";
            this.datasourceLabel.Size = new System.Drawing.Size(41, 13);
            this.datasourceLabel.TabIndex = 0;
            this.datasourceLabel.Text = "Datasource";
            // 
            // datasourceList
            // 
            this.datasourceList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.datasourceList.FormattingEnabled = true;
            this.datasourceList.Location = new System.Drawing.Point(52, 6);
            this.datasourceList.Name = "datasourceList";
            this.datasourceList.Size = new System.Drawing.Size(97, 21);
            this.datasourceList.Sorted = true;
            this.datasourceList.TabIndex = 1;
            this.datasourceList.SelectedIndexChanged += new System.EventHandler(this.datasourceList_SelectedIndexChanged);
            // 
            // tableLabel
            // 
            this.tableLabel.AutoSize = true;
            this.tableLabel.Location = new System.Drawing.Point(155, 9);
            this.tableLabel.Name = "tableLabel";
            this.tableLabel.Size = new System.Drawing.Size(63, 13);
            this.tableLabel.TabIndex = 2;
            this.tableLabel.Text = "Table Within The Selected Datasource";
            // 
            // runCommandLineActionTab
            // 
            this.runCommandLineActionTab.BackColor = System.Drawing.SystemColors.Control;
            this.runCommandLineActionTab.Controls.Add(this.btnCommandInfo);
            this.runCommandLineActionTab.Controls.Add(this.label5);
            this.runCommandLineActionTab.Controls.Add(this.tbCommandArgs);
            this.runCommandLineActionTab.Controls.Add(this.label6);
            this.runCommandLineActionTab.Controls.Add(this.tbCommand);
            this.runCommandLineActionTab.Location = new System.Drawing.Point(4, 22);
            this.runCommandLineActionTab.Name = "runCommandLineActionTab";
            this.runCommandLineActionTab.Padding = new System.Windows.Forms.Padding(3);
            this.runCommandLineActionTab.Size = new System.Drawing.Size(456, 154);
            this.runCommandLineActionTab.TabIndex = 5;
            this.runCommandLineActionTab.Text = "Run Command";
            // 
            // btnCommandInfo
            // 
            this.btnCommandInfo.Location = new System.Drawing.Point(420, 78);
            this.btnCommandInfo.Name = "btnCommandInfo";
            this.btnCommandInfo.Size = new System.Drawing.Size(30, 23);
            this.btnCommandInfo.TabIndex = 113;
            this.btnCommandInfo.Text = "...";
            this.btnCommandInfo.UseVisualStyleBackColor = true;
            this.btnCommandInfo.Click += new System.EventHandler(this.btnCommandInfo_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(50, 83);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 13);
            this.label5.TabIndex = 112;
            this.label5.Text = "Command Arguments:";
            // 
            // tbCommandArgs
            // 
            this.tbCommandArgs.Location = new System.Drawing.Point(152, 80);
            this.tbCommandArgs.Name = "tbCommandArgs";
            this.tbCommandArgs.Size = new System.Drawing.Size(263, 20);
            this.tbCommandArgs.TabIndex = 111;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 57);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(140, 13);
            this.label6.TabIndex = 110;
            this.label6.Text = "Command:";
            // 
            // tbCommand
            // 
            this.tbCommand.Location = new System.Drawing.Point(152, 54);
            this.tbCommand.Name = "tbCommand";
            this.tbCommand.Size = new System.Drawing.Size(298, 20);
            this.tbCommand.TabIndex = 109;
            // 
            // runScriptActionTab
            // 
            this.runScriptActionTab.BackColor = System.Drawing.SystemColors.Control;
            this.runScriptActionTab.Controls.Add(this.btnScriptArgsInfo);
            this.runScriptActionTab.Controls.Add(this.runScriptLabelFormat);
            this.runScriptActionTab.Controls.Add(this.execuatableArgsBox);
            this.runScriptActionTab.Controls.Add(this.execuatableLabel);
            this.runScriptActionTab.Controls.Add(this.execuatableFilenameBox);
            this.runScriptActionTab.Location = new System.Drawing.Point(4, 22);
            this.runScriptActionTab.Name = "runScriptActionTab";
            this.runScriptActionTab.Padding = new System.Windows.Forms.Padding(3);
            this.runScriptActionTab.Size = new System.Drawing.Size(456, 154);
            this.runScriptActionTab.TabIndex = 1;
            this.runScriptActionTab.Text = "Run Script";
            // 
            // btnScriptArgsInfo
            // 
            this.btnScriptArgsInfo.Location = new System.Drawing.Point(420, 68);
            this.btnScriptArgsInfo.Name = "btnScriptArgsInfo";
            this.btnScriptArgsInfo.Size = new System.Drawing.Size(30, 23);
            this.btnScriptArgsInfo.TabIndex = 108;
            this.btnScriptArgsInfo.Text = "...";
            this.btnScriptArgsInfo.UseVisualStyleBackColor = true;
            this.btnScriptArgsInfo.Click += new System.EventHandler(this.buttonFilenameHelpClick);
            // 
            // runScriptLabelFormat
            // 
            this.runScriptLabelFormat.AutoSize = true;
            this.runScriptLabelFormat.Location = new System.Drawing.Point(30, 73);
            this.runScriptLabelFormat.Name = "runScriptLabelFormat";
            this.runScriptLabelFormat.Size = new System.Drawing.Size(70, 13);
            this.runScriptLabelFormat.TabIndex = 3;
            this.runScriptLabelFormat.Text = "Arguments to pass to script ( Delimited By Spaces, Surround With  Quotes)";
            // 
            // execuatableArgsBox
            // 
            this.execuatableArgsBox.Location = new System.Drawing.Point(110, 70);
            this.execuatableArgsBox.Name = "execuatableArgsBox";
            this.execuatableArgsBox.Size = new System.Drawing.Size(305, 20);
            this.execuatableArgsBox.TabIndex = 2;
            // 
            // execuatableLabel
            // 
            this.execuatableLabel.AutoSize = true;
            this.execuatableLabel.Location = new System.Drawing.Point(6, 47);
            this.execuatableLabel.Name = "execuatableLabel";
            this.execuatableLabel.Size = new System.Drawing.Size(98, 13);
            this.execuatableLabel.TabIndex = 1;
            this.execuatableLabel.Text = "Script to execute passing the attachment as argument";
            // 
            // execuatableFilenameBox
            // 
            this.execuatableFilenameBox.Location = new System.Drawing.Point(110, 44);
            this.execuatableFilenameBox.Name = "execuatableFilenameBox";
            this.execuatableFilenameBox.Size = new System.Drawing.Size(340, 20);
            this.execuatableFilenameBox.TabIndex = 0;
            // 
            // tabMarkEmailAsDeleted
            // 
            this.tabMarkEmailAsDeleted.BackColor = System.Drawing.SystemColors.Control;
            this.tabMarkEmailAsDeleted.Controls.Add(this.btnDeleteEmailHelp);
            this.tabMarkEmailAsDeleted.Controls.Add(this.labelDeleteEmailNote);
            this.tabMarkEmailAsDeleted.Controls.Add(this.labelDescription);
            this.tabMarkEmailAsDeleted.Location = new System.Drawing.Point(4, 22);
            this.tabMarkEmailAsDeleted.Name = "tabMarkEmailAsDeleted";
            this.tabMarkEmailAsDeleted.Padding = new System.Windows.Forms.Padding(3);
            this.tabMarkEmailAsDeleted.Size = new System.Drawing.Size(456, 154);
            this.tabMarkEmailAsDeleted.TabIndex = 2;
            this.tabMarkEmailAsDeleted.Text = "Delete Email";
            // 
            // btnDeleteEmailHelp
            // 
            this.btnDeleteEmailHelp.Location = new System.Drawing.Point(155, 122);
            this.btnDeleteEmailHelp.Name = "btnDeleteEmailHelp";
            this.btnDeleteEmailHelp.Size = new System.Drawing.Size(121, 23);
            this.btnDeleteEmailHelp.TabIndex = 2;
            this.btnDeleteEmailHelp.Text = "More Information";
            this.btnDeleteEmailHelp.UseVisualStyleBackColor = true;
            this.btnDeleteEmailHelp.Click += new System.EventHandler(this.btnDeleteEmailHelp_Click);
            // 
            // labelDeleteEmailNote
            // 
            this.labelDeleteEmailNote.AutoSize = true;
            this.labelDeleteEmailNote.Location = new System.Drawing.Point(18, 72);
            this.labelDeleteEmailNote.Name = "labelDeleteEmailNote";
            this.labelDeleteEmailNote.Size = new System.Drawing.Size(417, 13);
            this.labelDeleteEmailNote.TabIndex = 1;
            this.labelDeleteEmailNote.Text = "Deleted emails may be kept by the mail server depending on its settings.";
            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new System.Drawing.Point(18, 46);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(378, 13);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "Mark the email as deleted ( This is applied to the Saved Downloaded File only )";
            // 
            // tabMoveMailAction
            // 
            this.tabMoveMailAction.BackColor = System.Drawing.SystemColors.Control;
            this.tabMoveMailAction.Controls.Add(this.leaveACopyOfEmail);
            this.tabMoveMailAction.Controls.Add(this.label14);
            this.tabMoveMailAction.Controls.Add(this.label21);
            this.tabMoveMailAction.Controls.Add(this.label22);
            this.tabMoveMailAction.Controls.Add(this.label9);
            this.tabMoveMailAction.Controls.Add(this.moveEmailFolder);
            this.tabMoveMailAction.Location = new System.Drawing.Point(4, 22);
            this.tabMoveMailAction.Name = "tabMoveMailAction";
            this.tabMoveMailAction.Padding = new System.Windows.Forms.Padding(3);
            this.tabMoveMailAction.Size = new System.Drawing.Size(456, 154);
            this.tabMoveMailAction.TabIndex = 3;
            this.tabMoveMailAction.Text = "Move Email";
            // 
            // leaveACopyOfEmail
            // 
            this.leaveACopyOfEmail.AutoSize = true;
            this.leaveACopyOfEmail.Checked = true;
            this.leaveACopyOfEmail.CheckState = System.Windows.Forms.CheckState.Checked;
            this.leaveACopyOfEmail.Location = new System.Drawing.Point(114, 98);
            this.leaveACopyOfEmail.Name = "leaveACopyOfEmail";
            this.leaveACopyOfEmail.Size = new System.Drawing.Size(223, 17);
            this.leaveACopyOfEmail.TabIndex = 6;
            this.leaveACopyOfEmail.Text = "Leave a copy of the original email";
            this.leaveACopyOfEmail.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(3, 8);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(334, 13);
            this.label14.TabIndex = 4;
            this.label14.Text = "Search for Emails containing the Rule or";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(28, 47);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(288, 13);
            this.label21.TabIndex = 3;
            this.label21.Text = "...";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(28, 28);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(292, 13);
            this.label22.TabIndex = 2;
            this.label22.Text = "Rule";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(49, 74);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(58, 13);
            this.label9.TabIndex = 1;
            this.label9.Text = "Folder To Move To";
            // 
            // moveEmailFolder
            // 
            this.moveEmailFolder.FormattingEnabled = true;
            this.moveEmailFolder.Location = new System.Drawing.Point(113, 71);
            this.moveEmailFolder.Name = "moveEmailFolder";
            this.moveEmailFolder.Size = new System.Drawing.Size(224, 21);
            this.moveEmailFolder.TabIndex = 0;
            this.moveEmailFolder.DropDown += new System.EventHandler(this.moveEmailFolder_DropDown);
            // 
            // tabCopySavedFile
            // 
            this.tabCopySavedFile.BackColor = System.Drawing.SystemColors.Control;
            this.tabCopySavedFile.Controls.Add(this.labelCopyFile);
            this.tabCopySavedFile.Controls.Add(this.txtCopyFile);
            this.tabCopySavedFile.Controls.Add(this.btnCopyFileBrowse);
            this.tabCopySavedFile.Controls.Add(this.btnCopyFileView);
            this.tabCopySavedFile.Location = new System.Drawing.Point(4, 22);
            this.tabCopySavedFile.Name = "tabCopySavedFile";
            this.tabCopySavedFile.Padding = new System.Windows.Forms.Padding(3);
            this.tabCopySavedFile.Size = new System.Drawing.Size(456, 154);
            this.tabCopySavedFile.TabIndex = 4;
            this.tabCopySavedFile.Text = "Copy Files";
            // 
            // labelCopyFile
            // 
            this.labelCopyFile.AutoSize = true;
            this.labelCopyFile.Location = new System.Drawing.Point(6, 62);
            this.labelCopyFile.Name = "labelCopyFile";
            this.labelCopyFile.Size = new System.Drawing.Size(107, 13);
            this.labelCopyFile.TabIndex = 101;
            this.labelCopyFile.Text = "Copy To Folder";
            // 
            // txtCopyFile
            // 
            this.txtCopyFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCopyFile.Location = new System.Drawing.Point(116, 59);
            this.txtCopyFile.Name = "txtCopyFile";
            this.txtCopyFile.Size = new System.Drawing.Size(253, 20);
            this.txtCopyFile.TabIndex = 100;
            this.txtCopyFile.TabStop = false;
            // 
            // btnCopyFileBrowse
            // 
            this.btnCopyFileBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCopyFileBrowse.Image = ((System.Drawing.Image)(resources.GetObject("btnCopyFileBrowse.Image")));
            this.btnCopyFileBrowse.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCopyFileBrowse.Location = new System.Drawing.Point(375, 53);
            this.btnCopyFileBrowse.Name = "btnCopyFileBrowse";
            this.btnCopyFileBrowse.Size = new System.Drawing.Size(32, 31);
            this.btnCopyFileBrowse.TabIndex = 98;
            this.btnCopyFileBrowse.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCopyFileBrowse.UseVisualStyleBackColor = true;
            this.btnCopyFileBrowse.Click += new System.EventHandler(this.btnCopyFileBrowse_Click);
            // 
            // btnCopyFileView
            // 
            this.btnCopyFileView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCopyFileView.Image = Resources.OpenFolder;
            this.btnCopyFileView.Location = new System.Drawing.Point(413, 53);
            this.btnCopyFileView.Name = "btnCopyFileView";
            this.btnCopyFileView.Size = new System.Drawing.Size(31, 31);
            this.btnCopyFileView.TabIndex = 99;
            this.btnCopyFileView.UseVisualStyleBackColor = true;
            this.btnCopyFileView.Click += new System.EventHandler(this.btnCopyFileView_Click);
            // 
            // tabAddMetaData
            // 
            this.tabAddMetaData.BackColor = System.Drawing.SystemColors.Control;
            this.tabAddMetaData.Controls.Add(this.gbAddDataToEmail);
            this.tabAddMetaData.Location = new System.Drawing.Point(4, 22);
            this.tabAddMetaData.Name = "tabAddMetaData";
            this.tabAddMetaData.Padding = new System.Windows.Forms.Padding(3);
            this.tabAddMetaData.Size = new System.Drawing.Size(456, 154);
            this.tabAddMetaData.TabIndex = 6;
            this.tabAddMetaData.Text = "Add Metadata File";
            // 
            // gbAddDataToEmail
            // 
            this.gbAddDataToEmail.Controls.Add(this.cbPrependAddSepLine);
            this.gbAddDataToEmail.Controls.Add(this.buttonRegexReset);
            this.gbAddDataToEmail.Controls.Add(this.btnRegexInfo);
            this.gbAddDataToEmail.Controls.Add(this.cbPrependCsvFormat);
            this.gbAddDataToEmail.Controls.Add(this.addIndexFormat);
            this.gbAddDataToEmail.Location = new System.Drawing.Point(6, 19);
            this.gbAddDataToEmail.Name = "gbAddDataToEmail";
            this.gbAddDataToEmail.Size = new System.Drawing.Size(444, 86);
            this.gbAddDataToEmail.TabIndex = 108;
            this.gbAddDataToEmail.TabStop = false;
            this.gbAddDataToEmail.Text = "Insert Metadata";
            // 
            // cbPrependAddSepLine
            // 
            this.cbPrependAddSepLine.AutoSize = true;
            this.cbPrependAddSepLine.Checked = true;
            this.cbPrependAddSepLine.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbPrependAddSepLine.Location = new System.Drawing.Point(107, 51);
            this.cbPrependAddSepLine.Name = "cbPrependAddSepLine";
            this.cbPrependAddSepLine.Size = new System.Drawing.Size(137, 17);
            this.cbPrependAddSepLine.TabIndex = 109;
            this.cbPrependAddSepLine.Text = "Add new line separator";
            this.cbPrependAddSepLine.UseVisualStyleBackColor = true;
            // 
            // buttonRegexReset
            // 
            this.buttonRegexReset.Location = new System.Drawing.Point(282, 47);
            this.buttonRegexReset.Name = "buttonRegexReset";
            this.buttonRegexReset.Size = new System.Drawing.Size(156, 23);
            this.buttonRegexReset.TabIndex = 108;
            this.buttonRegexReset.Text = "Reset to Defaults";
            this.buttonRegexReset.UseVisualStyleBackColor = true;
            this.buttonRegexReset.Click += new System.EventHandler(this.buttonRegexReset_Click);
            // 
            // btnRegexInfo
            // 
            this.btnRegexInfo.Location = new System.Drawing.Point(408, 17);
            this.btnRegexInfo.Name = "btnRegexInfo";
            this.btnRegexInfo.Size = new System.Drawing.Size(30, 23);
            this.btnRegexInfo.TabIndex = 107;
            this.btnRegexInfo.Text = "...";
            this.btnRegexInfo.UseVisualStyleBackColor = true;
            this.btnRegexInfo.Click += new System.EventHandler(this.btnRegexInfo_Click);
            // 
            // cbPrependCsvFormat
            // 
            this.cbPrependCsvFormat.AutoSize = true;
            this.cbPrependCsvFormat.Location = new System.Drawing.Point(7, 51);
            this.cbPrependCsvFormat.Name = "cbPrependCsvFormat";
            this.cbPrependCsvFormat.Size = new System.Drawing.Size(94, 17);
            this.cbPrependCsvFormat.TabIndex = 106;
            this.cbPrependCsvFormat.Text = "CSV data format";
            this.cbPrependCsvFormat.UseVisualStyleBackColor = true;
            // 
            // addIndexFormat
            // 
            this.addIndexFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.addIndexFormat.Location = new System.Drawing.Point(7, 19);
            this.addIndexFormat.Name = "addIndexFormat";
            this.addIndexFormat.Size = new System.Drawing.Size(395, 20);
            this.addIndexFormat.TabIndex = 105;
            this.addIndexFormat.Text = "Filename,MetaFilename,From,To,SentDateTime(yyyyMMdd_hh:mm:ss),Subject,Size,Total" +
    "Attachments,OriginalFilename";
            // 
            // tabSaveToPdf
            // 
            this.tabSaveToPdf.BackColor = System.Drawing.SystemColors.Control;
            this.tabSaveToPdf.Controls.Add(this.checkboxDocConDeleteFile);
            this.tabSaveToPdf.Controls.Add(this.btnDeleteFileConversion);
            this.tabSaveToPdf.Controls.Add(this.btnAddFileConversion);
            this.tabSaveToPdf.Controls.Add(this.con_format_listview);
            this.tabSaveToPdf.Location = new System.Drawing.Point(4, 22);
            this.tabSaveToPdf.Name = "tabSaveToPdf";
            this.tabSaveToPdf.Size = new System.Drawing.Size(456, 154);
            this.tabSaveToPdf.TabIndex = 9;
            this.tabSaveToPdf.Text = "Convert Files";
            // 
            // checkboxDocConDeleteFile
            // 
            this.checkboxDocConDeleteFile.AutoSize = true;
            this.checkboxDocConDeleteFile.Location = new System.Drawing.Point(13, 132);
            this.checkboxDocConDeleteFile.Name = "checkboxDocConDeleteFile";
            this.checkboxDocConDeleteFile.Size = new System.Drawing.Size(152, 17);
            this.checkboxDocConDeleteFile.TabIndex = 107;
            this.checkboxDocConDeleteFile.Text = "Remove Source File";
            this.checkboxDocConDeleteFile.UseVisualStyleBackColor = true;
            // 
            // btnDeleteFileConversion
            // 
            this.btnDeleteFileConversion.Location = new System.Drawing.Point(206, 128);
            this.btnDeleteFileConversion.Name = "btnDeleteFileConversion";
            this.btnDeleteFileConversion.Size = new System.Drawing.Size(110, 23);
            this.btnDeleteFileConversion.TabIndex = 4;
            this.btnDeleteFileConversion.Text = "Remove";
            this.btnDeleteFileConversion.UseVisualStyleBackColor = true;
            this.btnDeleteFileConversion.Click += new System.EventHandler(this.btnDeleteFile_Click);
            // 
            // btnAddFileConversion
            // 
            this.btnAddFileConversion.Location = new System.Drawing.Point(322, 128);
            this.btnAddFileConversion.Name = "btnAddFileConversion";
            this.btnAddFileConversion.Size = new System.Drawing.Size(110, 23);
            this.btnAddFileConversion.TabIndex = 3;
            this.btnAddFileConversion.Text = "Add";
            this.btnAddFileConversion.UseVisualStyleBackColor = true;
            this.btnAddFileConversion.Click += new System.EventHandler(this.btnAddFileConversion_Click);
            // 
            // con_format_listview
            // 
            this.con_format_listview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.from_type,
            this.to_type,
            this.filename,
            this.runRules});
            this.con_format_listview.Location = new System.Drawing.Point(3, 8);
            this.con_format_listview.Name = "con_format_listview";
            this.con_format_listview.Size = new System.Drawing.Size(450, 114);
            this.con_format_listview.TabIndex = 2;
            this.con_format_listview.UseCompatibleStateImageBehavior = false;
            this.con_format_listview.View = System.Windows.Forms.View.Details;
            this.con_format_listview.DoubleClick += new System.EventHandler(this.btnEditFileConversion_Click);
            // 
            // from_type
            // 
            this.from_type.Text = "Convert From";
            this.from_type.Width = 150;
            // 
            // to_type
            // 
            this.to_type.Text = "Convert To";
            this.to_type.Width = 46;
            // 
            // filename
            // 
            this.filename.Text = "Save As";
            this.filename.Width = 131;
            // 
            // runRules
            // 
            this.runRules.Text = "Run Rules";
            // 
            // tabOptions
            // 
            this.tabOptions.BackColor = System.Drawing.SystemColors.Control;
            this.tabOptions.Controls.Add(this.btnTestConnection);
            this.tabOptions.Controls.Add(this.label13);
            this.tabOptions.Controls.Add(this.labelSite);
            this.tabOptions.Controls.Add(this.txtSharepointFolder);
            this.tabOptions.Controls.Add(this.txtSite);
            this.tabOptions.Controls.Add(this.label17);
            this.tabOptions.Controls.Add(this.txtPassword);
            this.tabOptions.Controls.Add(this.label16);
            this.tabOptions.Controls.Add(this.txtUsername);
            this.tabOptions.Controls.Add(this.label15);
            this.tabOptions.Controls.Add(this.cbOverwrite);
            this.tabOptions.Controls.Add(this.cbUploadType);
            this.tabOptions.Location = new System.Drawing.Point(4, 22);
            this.tabOptions.Name = "tabOptions";
            this.tabOptions.Padding = new System.Windows.Forms.Padding(3);
            this.tabOptions.Size = new System.Drawing.Size(456, 154);
            this.tabOptions.TabIndex = 10;
            this.tabOptions.Text = "Upload";
            // 
            // btnTestConnection
            // 
            this.btnTestConnection.Location = new System.Drawing.Point(321, 127);
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.Size = new System.Drawing.Size(129, 23);
            this.btnTestConnection.TabIndex = 11;
            this.btnTestConnection.Text = "Test Connection";
            this.btnTestConnection.UseVisualStyleBackColor = true;
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(27, 105);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(60, 13);
            this.label13.TabIndex = 10;
            this.label13.Text = "Upload Path";
            // 
            // labelSite
            // 
            this.labelSite.AutoSize = true;
            this.labelSite.Location = new System.Drawing.Point(4, 75);
            this.labelSite.Name = "labelSite";
            this.labelSite.Size = new System.Drawing.Size(83, 13);
            this.labelSite.TabIndex = 9;
            this.labelSite.Text = "Sharepoint Site URL";
            // 
            // txtSharepointFolder
            // 
            this.txtSharepointFolder.Location = new System.Drawing.Point(93, 98);
            this.txtSharepointFolder.Name = "txtSharepointFolder";
            this.txtSharepointFolder.Size = new System.Drawing.Size(357, 20);
            this.txtSharepointFolder.TabIndex = 8;
            // 
            // txtSite
            // 
            this.txtSite.Location = new System.Drawing.Point(93, 72);
            this.txtSite.Name = "txtSite";
            this.txtSite.Size = new System.Drawing.Size(357, 20);
            this.txtSite.TabIndex = 7;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(220, 49);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(53, 13);
            this.label17.TabIndex = 6;
            this.label17.Text = "Password/Secret Key";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(32, 49);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(55, 13);
            this.label16.TabIndex = 4;
            this.label16.Text = "Username/Key";
            // 
            // txtUsername
            // 
            this.txtUsername.Enabled = false;
            this.txtUsername.Location = new System.Drawing.Point(93, 46);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(121, 20);
            this.txtUsername.TabIndex = 3;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 22);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(81, 13);
            this.label15.TabIndex = 2;
            this.label15.Text = "Credentials Type";
            // 
            // cbOverwrite
            // 
            this.cbOverwrite.AutoSize = true;
            this.cbOverwrite.Location = new System.Drawing.Point(93, 131);
            this.cbOverwrite.Name = "cbOverwrite";
            this.cbOverwrite.Size = new System.Drawing.Size(87, 17);
            this.cbOverwrite.TabIndex = 1;
            this.cbOverwrite.Text = "Overwrite Existing Files";
            this.cbOverwrite.UseVisualStyleBackColor = true;
            // 
            // cbUploadType
            // 
            this.cbUploadType.FormattingEnabled = true;
            this.cbUploadType.Items.AddRange(new object[] {
            "None",
            "Nintex Workflow Cloud",
            "Basic Authentication ( NTLM )"});
            this.cbUploadType.Location = new System.Drawing.Point(93, 19);
            this.cbUploadType.Name = "cbUploadType";
            this.cbUploadType.Size = new System.Drawing.Size(121, 21);
            this.cbUploadType.TabIndex = 0;
            this.cbUploadType.Text = "None";
            this.cbUploadType.SelectedIndexChanged += new System.EventHandler(this.cbUploadType_SelectedIndexChanged);
            // 
            // printAction
            // 
            this.printAction.BackColor = System.Drawing.SystemColors.Control;
            this.printAction.Controls.Add(this.label3);
            this.printAction.Controls.Add(this.txtPrinterName);
            this.printAction.Controls.Add(this.btnSetPrinter);
            this.printAction.Location = new System.Drawing.Point(4, 22);
            this.printAction.Name = "printAction";
            this.printAction.Size = new System.Drawing.Size(456, 154);
            this.printAction.TabIndex = 11;
            this.printAction.Text = "Print";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 62);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(82, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Printer To Use";
            // 
            // txtPrinterName
            // 
            this.txtPrinterName.Location = new System.Drawing.Point(93, 59);
            this.txtPrinterName.Name = "txtPrinterName";
            this.txtPrinterName.ReadOnly = true;
            this.txtPrinterName.Size = new System.Drawing.Size(232, 20);
            this.txtPrinterName.TabIndex = 1;
            // 
            // btnSetPrinter
            // 
            this.btnSetPrinter.Location = new System.Drawing.Point(331, 57);
            this.btnSetPrinter.Name = "btnSetPrinter";
            this.btnSetPrinter.Size = new System.Drawing.Size(122, 23);
            this.btnSetPrinter.TabIndex = 0;
            this.btnSetPrinter.Text = "Choose Printer";
            this.btnSetPrinter.UseVisualStyleBackColor = true;
            this.btnSetPrinter.Click += new System.EventHandler(this.printerSettingsButton_Click);
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBox1.BackColor = System.Drawing.SystemColors.Control;
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Items.AddRange(new object[] {
            "Extract Zips",
            "Source Types",
            "Run Command",
            "Save Email",
            "Save To Text\\HTML",
            "Save To PDF",
            "Copy Files",
            "Add Metadata File"});
            this.checkedListBox1.Location = new System.Drawing.Point(7, 35);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new System.Drawing.Size(130, 154);
            this.checkedListBox1.TabIndex = 109;
            this.checkedListBox1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.tabControl1_SelectedIndexChanged);
            this.checkedListBox1.SelectedIndexChanged += new System.EventHandler(this.checkedListBox1_SelectedIndexChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(18, 409);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.labelQuickSetGroup);
            this.splitContainer1.Panel1.Controls.Add(this.checkedListBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Size = new System.Drawing.Size(620, 197);
            this.splitContainer1.SplitterDistance = 140;
            this.splitContainer1.TabIndex = 110;
            // 
            // labelQuickSetGroup
            // 
            this.labelQuickSetGroup.AutoSize = true;
            this.labelQuickSetGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelQuickSetGroup.Location = new System.Drawing.Point(33, 9);
            this.labelQuickSetGroup.Name = "labelQuickSetGroup";
            this.labelQuickSetGroup.Size = new System.Drawing.Size(71, 16);
            this.labelQuickSetGroup.TabIndex = 110;
            this.labelQuickSetGroup.Text = "Quick Setup";
            // 
            // groupBox10
            // 
            this.groupBox10.Location = new System.Drawing.Point(12, 390);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Size = new System.Drawing.Size(632, 222);
            this.groupBox10.TabIndex = 111;
            this.groupBox10.TabStop = false;
            this.groupBox10.Text = "groupBox10";
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.moveEmailAccount);
            this.groupBox7.Controls.Add(this.btnEmailFolderInfo);
            this.groupBox7.Controls.Add(this.btnEmailAccountInfo);
            this.groupBox7.Controls.Add(this.emailFolderTextBox);
            this.groupBox7.Controls.Add(this.labelEmailFolder);
            this.groupBox7.Controls.Add(this.labelEmailAccount);
            this.groupBox7.Location = new System.Drawing.Point(221, 36);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(423, 78);
            this.groupBox7.TabIndex = 112;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Email Source";
            // 
            // moveEmailAccount
            // 
            this.moveEmailAccount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.moveEmailAccount.FormattingEnabled = true;
            this.moveEmailAccount.Location = new System.Drawing.Point(91, 19);
            this.moveEmailAccount.Name = "moveEmailAccount";
            this.moveEmailAccount.Size = new System.Drawing.Size(289, 21);
            this.moveEmailAccount.TabIndex = 108;
            this.moveEmailAccount.SelectedValueChanged += new System.EventHandler(this.moveEmailAccount_SelectedValueChanged);
            this.moveEmailAccount.TextChanged += new System.EventHandler(this.moveEmailAccount_TextChanged);
            // 
            // btnEmailFolderInfo
            // 
            this.btnEmailFolderInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEmailFolderInfo.Location = new System.Drawing.Point(386, 44);
            this.btnEmailFolderInfo.Name = "btnEmailFolderInfo";
            this.btnEmailFolderInfo.Size = new System.Drawing.Size(21, 23);
            this.btnEmailFolderInfo.TabIndex = 107;
            this.btnEmailFolderInfo.Text = "...";
            this.btnEmailFolderInfo.UseVisualStyleBackColor = true;
            this.btnEmailFolderInfo.Click += new System.EventHandler(this.btnEmailFolderInfo_Click);
            // 
            // btnEmailAccountInfo
            // 
            this.btnEmailAccountInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEmailAccountInfo.Location = new System.Drawing.Point(386, 19);
            this.btnEmailAccountInfo.Name = "btnEmailAccountInfo";
            this.btnEmailAccountInfo.Size = new System.Drawing.Size(21, 23);
            this.btnEmailAccountInfo.TabIndex = 106;
            this.btnEmailAccountInfo.Text = "...";
            this.btnEmailAccountInfo.UseVisualStyleBackColor = true;
            this.btnEmailAccountInfo.Click += new System.EventHandler(this.btnEmailAccountInfo_Click);
            // 
            // emailFolderTextBox
            // 
            this.emailFolderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.emailFolderTextBox.Location = new System.Drawing.Point(91, 46);
            this.emailFolderTextBox.Name = "emailFolderTextBox";
            this.emailFolderTextBox.Size = new System.Drawing.Size(289, 20);
            this.emailFolderTextBox.TabIndex = 104;
            // 
            // labelEmailFolder
            // 
            this.labelEmailFolder.AutoSize = true;
            this.labelEmailFolder.Location = new System.Drawing.Point(6, 50);
            this.labelEmailFolder.Name = "labelEmailFolder";
            this.labelEmailFolder.Size = new System.Drawing.Size(75, 13);
            this.labelEmailFolder.TabIndex = 105;
            this.labelEmailFolder.Text = "Email Folder";
            // 
            // labelEmailAccount
            // 
            this.labelEmailAccount.AutoSize = true;
            this.labelEmailAccount.Location = new System.Drawing.Point(6, 23);
            this.labelEmailAccount.Name = "labelEmailAccount";
            this.labelEmailAccount.Size = new System.Drawing.Size(75, 13);
            this.labelEmailAccount.TabIndex = 103;
            this.labelEmailAccount.Text = "Email Account To Use";
            // 
            // txtPassword
            // 
            this.txtPassword.Enabled = false;
            this.txtPassword.Location = new System.Drawing.Point(279, 46);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.SecureText = secureString1;
            this.txtPassword.Size = new System.Drawing.Size(171, 20);
            this.txtPassword.TabIndex = 5;
            // 
            // RuleFilterOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(653, 653);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.errorDescriptionLabel);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tbGroupName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.groupBox10);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RuleFilterOptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Download Options";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.uploadPanel.ResumeLayout(false);
            this.uploadPanel.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.unzipFilesActionTab.ResumeLayout(false);
            this.unzipFilesActionTab.PerformLayout();
            this.saveMetaDataActionTab.ResumeLayout(false);
            this.tabSaveToDb.ResumeLayout(false);
            this.tabSaveToDb.PerformLayout();
            this.runCommandLineActionTab.ResumeLayout(false);
            this.runCommandLineActionTab.PerformLayout();
            this.runScriptActionTab.ResumeLayout(false);
            this.runScriptActionTab.PerformLayout();
            this.tabMarkEmailAsDeleted.ResumeLayout(false);
            this.tabMarkEmailAsDeleted.PerformLayout();
            this.tabMoveMailAction.ResumeLayout(false);
            this.tabMoveMailAction.PerformLayout();
            this.tabCopySavedFile.ResumeLayout(false);
            this.tabCopySavedFile.PerformLayout();
            this.tabAddMetaData.ResumeLayout(false);
            this.gbAddDataToEmail.ResumeLayout(false);
            this.gbAddDataToEmail.PerformLayout();
            this.tabSaveToPdf.ResumeLayout(false);
            this.tabSaveToPdf.PerformLayout();
            this.tabOptions.ResumeLayout(false);
            this.tabOptions.PerformLayout();
            this.printAction.ResumeLayout(false);
            this.printAction.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox emailMsgBodyTextBox;
        private System.Windows.Forms.TextBox emailSubjectTextBox;
        private System.Windows.Forms.TextBox tbMessageId;
        private System.Windows.Forms.TextBox emailRecipientTextBox;
        private System.Windows.Forms.TextBox emailSenderTextBox;
        private System.Windows.Forms.CheckBox cbEmailMsgBody;
        private System.Windows.Forms.CheckBox cbEmailSubject;
        private System.Windows.Forms.CheckBox cbMessageId;
        private System.Windows.Forms.CheckBox cbEmailRecipient;
        private System.Windows.Forms.CheckBox cbEmailSender;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.DateTimePicker dateTimePicker5;
        private System.Windows.Forms.CheckBox cbAfterDate;
        private System.Windows.Forms.CheckBox cbBeforeDate;
        private System.Windows.Forms.DateTimePicker dateTimePicker6;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox tbGroupName;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox cbListOffice;
        private System.Windows.Forms.CheckBox cbListImages;
        private System.Windows.Forms.CheckBox cbListOtherFileTypes;
        private System.Windows.Forms.TextBox tbListOtherFiletypes;
        private System.Windows.Forms.CheckBox cbListAllAttachments;
        private System.Windows.Forms.CheckBox cbListTxtHtml;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Label labelOutputFolder;
        private System.Windows.Forms.TextBox txtSaveLocation;
        private System.Windows.Forms.Button buttonSaveLocation;
        private System.Windows.Forms.Button buttonOpenSaveLocation;
        private System.Windows.Forms.Label labelFilenameFormat;
        private System.Windows.Forms.TextBox tbFilenameFormat;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.TextBox filenameFilterTextBox;
        private System.Windows.Forms.Label labelFilenameFilter;
        private System.Windows.Forms.Label errorDescriptionLabel;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonFilenameHelp;
        private System.Windows.Forms.TextBox tbMetaDataIndexFormat;
        private System.Windows.Forms.CheckBox cbMetaDataCsvFormat;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button btnMetaIndexInfo;
        private System.Windows.Forms.Button btnModifyMetaDataAction;
        private System.Windows.Forms.Label labelOutputStatus;
        private System.Windows.Forms.Label labelOutputFolderStatus;
        private System.Windows.Forms.Button btnOutputCancel;
        private System.Windows.Forms.Button btnOutputOk;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage saveMetaDataActionTab;
        private System.Windows.Forms.TabPage runScriptActionTab;
        private System.Windows.Forms.CheckedListBox checkedListBox1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox groupBox10;
        private System.Windows.Forms.Label labelQuickSetGroup;
        private System.Windows.Forms.Button btnScriptArgsInfo;
        private System.Windows.Forms.Label runScriptLabelFormat;
        private System.Windows.Forms.TextBox execuatableArgsBox;
        private System.Windows.Forms.Label execuatableLabel;
        private System.Windows.Forms.TextBox execuatableFilenameBox;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Label labelEmailAccount;
        private System.Windows.Forms.TextBox emailFolderTextBox;
        private System.Windows.Forms.Label labelEmailFolder;
        private System.Windows.Forms.Button btnEmailAccountInfo;
        private System.Windows.Forms.Button emailMsgBodyTextBoxRefreshBtn;
        private System.Windows.Forms.Button emailSubjectTextBoxRefreshBtn;
        private System.Windows.Forms.Button tbMessageIdRefreshBtn;
        private System.Windows.Forms.Button emailRecipientTextBoxRefreshBtn;
        private System.Windows.Forms.Button emailSenderTextBoxRefreshBtn;
        private System.Windows.Forms.Button btnEmailFolderInfo;
        private System.Windows.Forms.Button filenameFilterTextBoxRefreshBtn;
        private System.Windows.Forms.TabPage tabMarkEmailAsDeleted;
        private System.Windows.Forms.ComboBox moveEmailAccount;
        private System.Windows.Forms.TabPage tabMoveMailAction;
        private System.Windows.Forms.ComboBox moveEmailFolder;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.CheckBox leaveACopyOfEmail;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnDeleteEmailHelp;
        private System.Windows.Forms.Label labelDeleteEmailNote;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Panel uploadPanel;
        private System.Windows.Forms.RadioButton anyHeadersMatch;
        private System.Windows.Forms.RadioButton allHeadersMatch;
        private System.Windows.Forms.CheckBox cbSaveTextBody;
        private System.Windows.Forms.TabPage tabCopySavedFile;
        private System.Windows.Forms.Label labelCopyFile;
        private System.Windows.Forms.TextBox txtCopyFile;
        private System.Windows.Forms.Button btnCopyFileBrowse;
        private System.Windows.Forms.Button btnCopyFileView;
        private System.Windows.Forms.TabPage runCommandLineActionTab;
        private System.Windows.Forms.Button btnCommandInfo;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbCommandArgs;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbCommand;
        private System.Windows.Forms.TabPage tabAddMetaData;
        private System.Windows.Forms.GroupBox gbAddDataToEmail;
        private System.Windows.Forms.CheckBox cbPrependAddSepLine;
        private System.Windows.Forms.Button buttonRegexReset;
        private System.Windows.Forms.Button btnRegexInfo;
        private System.Windows.Forms.CheckBox cbPrependCsvFormat;
        private System.Windows.Forms.TextBox addIndexFormat;
        private System.Windows.Forms.TabPage unzipFilesActionTab;
        private System.Windows.Forms.CheckBox cbRemoveZipAfterSave;
        private System.Windows.Forms.CheckBox cbRunAllRulesUnzip;
        private System.Windows.Forms.RichTextBox rtbUnzipFilters;
        private System.Windows.Forms.Label labelUnzipFilters;
        private System.Windows.Forms.CheckBox cbPreserveDirStructure;
        private System.Windows.Forms.TabPage tabSaveToDb;
        private System.Windows.Forms.ComboBox tableList;
        private System.Windows.Forms.Label datasourceLabel;
        private System.Windows.Forms.Label tableLabel;
        private System.Windows.Forms.RichTextBox sqlTemplateBox;
        private System.Windows.Forms.ComboBox datasourceList;
        private System.Windows.Forms.Label sqlTemplateLabel;
        private System.Windows.Forms.Button btnCreateSql;
        private System.Windows.Forms.Button btnCheckDb;
        private System.Windows.Forms.Button btnSqlTemplateInfo;
        private System.Windows.Forms.TabPage tabSaveToPdf;
        private System.Windows.Forms.TabPage tabOptions;
        private System.Windows.Forms.Label label17;
        private SecurePasswordTextBox.SecureTextBox txtPassword;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.CheckBox cbOverwrite;
        private System.Windows.Forms.ComboBox cbUploadType;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label labelSite;
        private System.Windows.Forms.TextBox txtSharepointFolder;
        private System.Windows.Forms.TextBox txtSite;
        private System.Windows.Forms.Button btnTestConnection;
        private System.Windows.Forms.Button btnDeleteFileConversion;
        private System.Windows.Forms.Button btnAddFileConversion;
        private System.Windows.Forms.ListView con_format_listview;
        private System.Windows.Forms.ColumnHeader from_type;
        private System.Windows.Forms.ColumnHeader to_type;
        private System.Windows.Forms.ColumnHeader filename;
        private System.Windows.Forms.ColumnHeader runRules;
        private System.Windows.Forms.CheckBox checkboxDocConDeleteFile;
        private System.Windows.Forms.TabPage printAction;
        private System.Windows.Forms.Button btnSetPrinter;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtPrinterName;
    }
}
