/*
 * Builds a modal dialog that sets up a document conversion: a source type, a target type, a
 * save-filename format and per-format render and PDF security options. The two constructors fill
 * the source list from DocConversionAction, and the second also restores a saved ConversionDetail.
 * Selection-change handlers repopulate the target list and call TypingHandlers, which enables or
 * disables option controls for the chosen pair. After the dialog closes with OK, the caller reads
 * the choices back through the internal getters and BuildSecurityInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using System.Security;

public sealed class ConversionForm : Form
{

    #region - COMPLEX -

    private ListView.ListViewItemCollection Collection;
    private AutoAttachmentDownloader.LicenseData LicenseInfo;
    /// <summary>
    /// Set through SetExtractions and handed to the field picker that the filename-format button
    /// opens.
    /// </summary>
    private List<Extraction> Extractions;

    #endregion

    #region - BOOLEAN -

    /// <summary>
    /// True only while the detail constructor copies saved values into controls, so change handlers
    /// can tell loading apart from user edits.
    /// </summary>
    private volatile bool _loadInProgress;

    #endregion

    #region - CONTAINERS -   

    private IContainer components;

    #endregion

    #region - TEXT BOX -

    private TextBox SaveFilenameFormatTextBox;

    #endregion

    #region - LABELS -

    private Label SaveAsLabel;
    private Label ForEachLabel;
    private Label ConversionSetupLabel;
    private Label PdfSecurityPasswordLabel;
    private Label PdfSecurityRestrictionsLabel;
    private Label OwnerPasswordLabel;

    #endregion

    #region - COMBO BOXES -

    private ComboBox ToBox;
    private ComboBox FromBox;

    #endregion

    #region - BUTTONS -

    private Button IncludeFilenameFormat;
    private Button OkBtn;
    private Button CancelBtn;

    #endregion

    #region - CHECK BOXES -

    private CheckBox RunRulesAgainstNewAttachment;

    #endregion

    #region - PASSWORD TEXTBOXES -

    /// <summary>
    /// Both secure boxes keep the real secret in SecureText; their Text holds only mask characters.
    /// </summary>
    private SecurePasswordTextBox.SecureTextBox DecryptPassword;
    private SecurePasswordTextBox.SecureTextBox EncryptUserPasswordCheckBox;

    #endregion

    #region - GROUP BOXES -

    private GroupBox _pdfEncryptionGroupBox;
    private Label algorithmLabel;
    private ComboBox CryptoAlgorithm;
    private SecurePasswordTextBox.SecureTextBox OwnerPassword;
    private CheckBox _pdfSecurityEncryptCheckBox;
    private GroupBox _pdfSecurityGroupBox;
    private NumericUpDown ImageResolution;
    private Label ImageResolutionMagnitude;
    private NumericUpDown ImageQuality;
    private Label ImageQualityMagnitude;
    private CheckBox PdfRemoveSignature;
    private GroupBox _renderingOptionsGroupBox;
    private CheckBox CellAutofitRowsAndColumns;
    private CheckBox PdfRemoveRestrictions;
    private CheckBox RenderFitToPage;
    private ComboBox ImageCompressionBox;
    private Label ImageCompressionLabel;
    private GroupBox EmailOptionsGroupBox;
    private CheckBox IncludeAttachmentInRenderCheckBox;
    private CheckBox IncludeEmailHeaderInRenderCheckBox;
    private CheckBox RemovePageMargins;

    #endregion

    #region - TOOLTIPS -

    private ToolTip PdfToolTip;

    #endregion

    #region - METHODS -

    public ConversionForm(ListView.ListViewItemCollection cols, AutoAttachmentDownloader.LicenseData licenseInfo)
    {
        InitializeComponent();

        DocConversionAction.ActivateLicense();

        LicenseInfo = licenseInfo;
        Collection = cols;

        // Only the source list is filled here; the target list stays empty until a source is
        // selected.
        ToBox.Items.AddRange(DocConversionAction.GetAllTypes());
    }

    public ConversionForm(ListView.ListViewItemCollection cols, AutoAttachmentDownloader.LicenseData licenseInfo, ConversionDetail detail)
        : this(cols, licenseInfo)
    {
        try
        {
            _loadInProgress = true;
            // The source must be set first, because selecting it raises
            // ComboBox_SelectedIndexChanged and fills the target list. A DropDownList cannot
            // select a target text that is not yet among its items.
            ToBox.Text = detail.ConvertFromType;
            FromBox.Text = detail.ConvertToType;
            // Assigned after the target, because the target's selection handler overwrites the
            // filename with a default prefix plus extension.
            SaveFilenameFormatTextBox.Text = detail.SaveFilenameFormat;
            RunRulesAgainstNewAttachment.Checked = detail.RunRules;
            // Zero keeps the designer default of 100. Nonzero values outside a NumericUpDown's
            // Minimum and Maximum throw. Resolution allows 20 to 1000 and quality keeps the
            // default 0 to 100, so a saved quality of 150 would throw.
            if (detail.ImageQuality > 0)
                ImageQuality.Value = detail.ImageQuality;
            if (detail.ImageResolution > 0)
                ImageResolution.Value = detail.ImageResolution;
            if (!string.IsNullOrWhiteSpace(detail.ImageCompression))
                ImageCompressionBox.SelectedItem = detail.ImageCompression;

            RenderFitToPage.Checked = detail.FitToPage;
            // The check box means "no margins", so the flag is inverted here and again in
            // ShouldApplyMargins. For example, Margins true leaves the box unchecked, and
            // ShouldApplyMargins then returns true.
            RemovePageMargins.Checked = !detail.Margins;
            CellAutofitRowsAndColumns.Checked = detail.AutofitRowsColumns;
            IncludeAttachmentInRenderCheckBox.Checked = detail.EmailSkipAttachments;
            IncludeEmailHeaderInRenderCheckBox.Checked = detail.EmailSkipHeader;

            if (detail.Security != null)
            {
                if (!string.IsNullOrWhiteSpace(detail.Security.DecryptPassword))
                    DecryptPassword.SecureText = Base.StringToSecureString(detail.Security.DecryptPassword);
                // Shows one mask character per secret character, so a 6-character password
                // displays as "******".
                DecryptPassword.Text = new string(DecryptPassword.PasswordChar, DecryptPassword.SecureText.Length);

                PdfRemoveSignature.Checked = detail.Security.PdfRemoveCertificate;
                PdfRemoveRestrictions.Checked = detail.Security.RemoveRestrictions;
                _pdfSecurityEncryptCheckBox.Checked = detail.Security.EncryptionEnabled;

                if(_pdfSecurityEncryptCheckBox.Checked)
                {
                    CryptoAlgorithm.Text = detail.Security.EncryptAlgo;
                    OwnerPassword.SecureText = Base.StringToSecureString(detail.Security.EncryptOwnerPassword);
                    OwnerPassword.Text = new string(OwnerPassword.PasswordChar, OwnerPassword.SecureText.Length);

                    if (detail.Security.EncryptUserPassword != null)
                        EncryptUserPasswordCheckBox.SecureText = Base.StringToSecureString(detail.Security.EncryptUserPassword);
                    EncryptUserPasswordCheckBox.Text = new string(EncryptUserPasswordCheckBox.PasswordChar, EncryptUserPasswordCheckBox.SecureText.Length);
                }
            }
            // Re-run after loading so that saved values still satisfy the enablement rules. If the
            // source is not PDF, a restored decrypt password is cleared again here.
            TypingHandlers();
        }
        finally
        {
            _loadInProgress = false;
        }
    }

    public List<Extraction> GetExtractions()
    {
        return Extractions;
    }

    public void SetExtractions(List<Extraction> extractions)
    {
        Extractions = extractions;
    }

    private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        FromBox.Items.Clear();
        // The valid targets depend on the source, so the list is cleared first and stale targets
        // cannot remain selectable.
        string[] possibleConvs = DocConversionAction.GetPossibleConversionTypesFor(ToBox.Text);
        FromBox.Items.AddRange(possibleConvs);
        EmailOptionsGroupBox.Enabled = (ToBox.Text == DocConversionAction.EMAIL_KEY);
        TypingHandlers();
    }

    private void OkBtn_Click(object sender, EventArgs e)
    {
    }

    private void ConversionForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // OK needs a source and a target type.
        e.Cancel = DialogResult == DialogResult.OK && (string.IsNullOrEmpty(ToBox.Text) || string.IsNullOrEmpty(FromBox.Text));
    }

    /// <summary>
    /// The header and attachment check boxes map straight onto the detail's EmailSkipHeader and
    /// EmailSkipAttachments, so a saved value round-trips unchanged.
    /// </summary>
    internal bool ShouldSkipHeader()
    {
        return IncludeEmailHeaderInRenderCheckBox.Checked;
    }

    internal bool ShouldSkipAttachments()
    {
        return IncludeAttachmentInRenderCheckBox.Checked;
    }

    internal bool ShouldAutofit()
    {
        return CellAutofitRowsAndColumns.Checked;
    }

    internal bool ShouldFitToPage()
    {
        return RenderFitToPage.Checked;
    }

    internal bool ShouldApplyMargins()
    {
        return !RemovePageMargins.Checked;
    }

    internal string GetConvertFromType()
    {
        return ToBox.Text;
    }

    internal string GetConvertToType()
    {
        return FromBox.Text;
    }

    /// <summary>
    /// Sets up check boxes and other controls so the user can only choose what has been chosen to convert with.
    /// Most conversion types are more involved than just import the type you want and export the type you want.
    /// Some have options that are specific to them.
    /// This method sets up the controls necessary to set those options.
    /// </summary>
    private void TypingHandlers()
    {
        CellAutofitRowsAndColumns.Enabled = (ToBox.Text == DocConversionAction.ALL_KEY || ToBox.Text == DocConversionAction.CELLS_KEY);

        CheckBox margins = RemovePageMargins;
        CheckBox fitToPage = RenderFitToPage;
        bool isEnabled;
        bool show;
        // One test on the target type decides the decrypt box, the encrypt check box, fit-to-page
        // and margins together. The decrypt box's state is decided again below.
        DecryptPassword.Enabled = isEnabled = _pdfSecurityEncryptCheckBox.Enabled = PdfEncryptAndDecryptTypes();
        fitToPage.Enabled = show = isEnabled;
        margins.Enabled = isEnabled = show;
        // Unchecking raises the encrypt box's CheckedChanged, which calls this method once more.
        // The nested call finds it already unchecked, so it does not recurse further.
        if(show == false)
            _pdfSecurityEncryptCheckBox.Checked = false;

        // A PDF source unlocks decrypt password, remove-restrictions and remove-signature. Any
        // other source also wipes the decrypt secret, so BuildSecurityInfo then returns an empty
        // decrypt password.
        if (!HitCodeNineteen())
        {
            DecryptPassword.SecureText.Clear();
            DecryptPassword.Text = string.Empty;
            DecryptPassword.Enabled = false;
            CheckBox pdfRemoveSignature = PdfRemoveSignature;
            PdfRemoveRestrictions.Enabled = isEnabled = false;
            pdfRemoveSignature.Enabled = isEnabled;
        }
        else
        {
            CheckBox pdfRemoveSignature = PdfRemoveSignature;
            PdfRemoveRestrictions.Enabled = isEnabled = true;
            pdfRemoveSignature.Enabled = isEnabled;
            DecryptPassword.Enabled = true;
        }

        _pdfEncryptionGroupBox.Enabled = _pdfSecurityEncryptCheckBox.Checked;

        if(_pdfSecurityEncryptCheckBox.Checked)
        {
            // Cleared before refilling, because this method runs on every selection or encrypt
            // toggle and would otherwise add duplicate algorithm entries.
            CryptoAlgorithm.Items.Clear();
            CryptoAlgorithm.Items.AddRange(SecurityInfo.GetPdfCryptoAlgorithms().ToArray());
        }
    }

    private bool PdfEncryptAndDecryptTypes()
    {
        return FromBox.Text == ResourceStringLoader.GetString(2050173203);
    }

    private bool HitCodeNineteen()
    {
        return ToBox.Text == DocConversionAction.PDF_KEY;
    }

    internal string GetSaveFilenameFormat()
    {
        return SaveFilenameFormatTextBox.Text;
    }

    internal string GetRunRules()
    {
        // Returns the bool's text form, "True" or "False".
        return RunRulesAgainstNewAttachment.Checked.ToString();
    }

    /// <summary>
    /// The decrypt password and the removal flags are always copied. The algorithm and both
    /// encryption passwords are copied only when encryption is checked; otherwise they keep
    /// whatever SecurityInfo's constructor leaves.
    /// </summary>
    internal SecurityInfo BuildSecurityInfo()
    {
        SecurityInfo rtn = new SecurityInfo();
        rtn.DecryptPassword = Base.SecureStringToString(DecryptPassword.SecureText);
        rtn.EncryptionEnabled = _pdfSecurityEncryptCheckBox.Checked;
        rtn.PdfRemoveCertificate = PdfRemoveSignature.Checked;
        rtn.RemoveRestrictions = PdfRemoveRestrictions.Checked;

        if(rtn.EncryptionEnabled)
        {
            rtn.EncryptAlgo = CryptoAlgorithm.Text;
            rtn.EncryptOwnerPassword = Base.SecureStringToString(OwnerPassword.SecureText);
            rtn.EncryptUserPassword = Base.SecureStringToString(EncryptUserPasswordCheckBox.SecureText);
        }

        return rtn;
    }

    internal int GetResolution()
    {
        // DecimalPlaces stays at its default of zero, so the cast drops no fraction.
        return (int)ImageResolution.Value;
    }

    internal int GetImageQuality()
    {
        return (int)ImageQuality.Value;
    }

    internal string GetImageCompression()
    {
        // Null when nothing is chosen, matching the constructor, which skips a blank saved
        // compression.
        if (ImageCompressionBox.SelectedItem == null) return null;
        return ImageCompressionBox.SelectedItem.ToString();
    }

    private void ImageResolutionMagnitude_Click(object sender, EventArgs e)
    {
        
    }

    private void RenderFitToPage_CheckedChanged(object sender, EventArgs e)
    {
        // Returns at once during a restore; after that it has no further body.
        if (_loadInProgress) return;
    }

    protected override void Dispose(bool disposing)
    {
        // The container owns the tooltip component created with it.
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    #endregion

    #region - DESIGNER -

    /// <summary>
    /// Creates and lays out every control and wires the handlers. The target list's handler ignores
    /// the event while either type is blank. Otherwise it enables the image group and the
    /// compression list for particular targets, runs TypingHandlers, and resets the filename to a
    /// prefix plus the extension for the pair.
    /// </summary>
    private void InitializeComponent()
    {
         this.components = new System.ComponentModel.Container();
         System.Security.SecureString secureString1 = new System.Security.SecureString();
         System.Security.SecureString secureString2 = new System.Security.SecureString();
         System.Security.SecureString secureString3 = new System.Security.SecureString();
         this.SaveFilenameFormatTextBox = new System.Windows.Forms.TextBox();
         this.SaveAsLabel = new System.Windows.Forms.Label();
         this.ForEachLabel = new System.Windows.Forms.Label();
         this.FromBox = new System.Windows.Forms.ComboBox();
         this.ToBox = new System.Windows.Forms.ComboBox();
         this.ConversionSetupLabel = new System.Windows.Forms.Label();
         this.IncludeFilenameFormat = new System.Windows.Forms.Button();
         this.OkBtn = new System.Windows.Forms.Button();
         this.CancelBtn = new System.Windows.Forms.Button();
         this.RunRulesAgainstNewAttachment = new System.Windows.Forms.CheckBox();
         this.PdfSecurityPasswordLabel = new System.Windows.Forms.Label();
         this.PdfSecurityRestrictionsLabel = new System.Windows.Forms.Label();
         this.DecryptPassword = new SecurePasswordTextBox.SecureTextBox();
         this.OwnerPasswordLabel = new System.Windows.Forms.Label();
         this.algorithmLabel = new System.Windows.Forms.Label();
         this.EncryptUserPasswordCheckBox = new SecurePasswordTextBox.SecureTextBox();
         this._pdfEncryptionGroupBox = new System.Windows.Forms.GroupBox();
         this.CryptoAlgorithm = new System.Windows.Forms.ComboBox();
         this.OwnerPassword = new SecurePasswordTextBox.SecureTextBox();
         this._pdfSecurityEncryptCheckBox = new System.Windows.Forms.CheckBox();
         this._pdfSecurityGroupBox = new System.Windows.Forms.GroupBox();
         this.ImageCompressionLabel = new System.Windows.Forms.Label();
         this.ImageCompressionBox = new System.Windows.Forms.ComboBox();
         this.ImageQuality = new System.Windows.Forms.NumericUpDown();
         this.ImageQualityMagnitude = new System.Windows.Forms.Label();
         this.ImageResolution = new System.Windows.Forms.NumericUpDown();
         this.ImageResolutionMagnitude = new System.Windows.Forms.Label();
         this.PdfRemoveSignature = new System.Windows.Forms.CheckBox();
         this._renderingOptionsGroupBox = new System.Windows.Forms.GroupBox();
         this.PdfRemoveRestrictions = new System.Windows.Forms.CheckBox();
         this.CellAutofitRowsAndColumns = new System.Windows.Forms.CheckBox();
         this.RenderFitToPage = new System.Windows.Forms.CheckBox();
         this.PdfToolTip = new System.Windows.Forms.ToolTip(this.components);
         this.EmailOptionsGroupBox = new System.Windows.Forms.GroupBox();
         this.IncludeAttachmentInRenderCheckBox = new System.Windows.Forms.CheckBox();
         this.IncludeEmailHeaderInRenderCheckBox = new System.Windows.Forms.CheckBox();
         this.RemovePageMargins = new System.Windows.Forms.CheckBox();
         this._pdfEncryptionGroupBox.SuspendLayout();
         this._pdfSecurityGroupBox.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.ImageQuality)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.ImageResolution)).BeginInit();
         this._renderingOptionsGroupBox.SuspendLayout();
         this.EmailOptionsGroupBox.SuspendLayout();
         this.SuspendLayout();
         // 
         // SaveFilenameFormatTextBox
         // 
         this.SaveFilenameFormatTextBox.Location = new System.Drawing.Point(147, 34);
         this.SaveFilenameFormatTextBox.Name = "SaveFilenameFormatTextBox";
         this.SaveFilenameFormatTextBox.Size = new System.Drawing.Size(318, 20);
         this.SaveFilenameFormatTextBox.TabIndex = 16;
         // 
         // SaveAsLabel
         // 
         this.SaveAsLabel.AutoSize = true;
         this.SaveAsLabel.Location = new System.Drawing.Point(295, 9);
         this.SaveAsLabel.Name = "SaveAsLabel";
         this.SaveAsLabel.Size = new System.Drawing.Size(47, 13);
         this.SaveAsLabel.TabIndex = 13;
         this.SaveAsLabel.Text = "Save As:";
         // 
         // ForEachLabel
         // 
         this.ForEachLabel.AutoSize = true;
         this.ForEachLabel.Location = new System.Drawing.Point(48, 9);
         this.ForEachLabel.Name = "ForEachLabel";
         this.ForEachLabel.Size = new System.Drawing.Size(57, 13);
         this.ForEachLabel.TabIndex = 12;
         this.ForEachLabel.Text = "For Each...";
         // 
         // FromBox
         // 
         this.FromBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.FromBox.FormattingEnabled = true;
         this.FromBox.Location = new System.Drawing.Point(348, 6);
         this.FromBox.Name = "FromBox";
         this.FromBox.Size = new System.Drawing.Size(153, 21);
         this.FromBox.TabIndex = 11;
         this.FromBox.SelectedIndexChanged += new System.EventHandler((sender, e) =>
        {
             if (string.IsNullOrWhiteSpace(ToBox.Text) || string.IsNullOrWhiteSpace(FromBox.Text))
                 return;

             this._pdfSecurityGroupBox.Enabled = (FromBox.Text == ResourceStringLoader.GetString(2050173177) || FromBox.Text == ResourceStringLoader.GetString(2050173156) || FromBox.Text == ResourceStringLoader.GetString(2050173138));
             this.ImageCompressionBox.Enabled = FromBox.Text == ResourceStringLoader.GetString(2050173138);

             TypingHandlers();

             SaveFilenameFormatTextBox.Text = ResourceStringLoader.GetString(2050173145) + DocConversionAction.GetExtension(ToBox.Text, FromBox.Text);
         });
         // 
         // ToBox
         // 
         this.ToBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.ToBox.FormattingEnabled = true;
         this.ToBox.Location = new System.Drawing.Point(111, 6);
         this.ToBox.Name = "ToBox";
         this.ToBox.Size = new System.Drawing.Size(178, 21);
         this.ToBox.TabIndex = 10;
         this.ToBox.SelectedIndexChanged += new System.EventHandler(ComboBox_SelectedIndexChanged);
         // 
         // ConversionSetupLabel
         // 
         this.ConversionSetupLabel.AutoSize = true;
         this.ConversionSetupLabel.Location = new System.Drawing.Point(12, 37);
         this.ConversionSetupLabel.Name = "ConversionSetupLabel";
         this.ConversionSetupLabel.Size = new System.Drawing.Size(116, 13);
         this.ConversionSetupLabel.TabIndex = 17;
         this.ConversionSetupLabel.Text = "Conversion filename:";
         // 
         // IncludeFilenameFormat
         // 
         this.IncludeFilenameFormat.Image = IconResources.ld();
         this.IncludeFilenameFormat.Location = new System.Drawing.Point(471, 33);
         this.IncludeFilenameFormat.Name = "IncludeFilenameFormat";
         this.IncludeFilenameFormat.Size = new System.Drawing.Size(24, 24);
         this.IncludeFilenameFormat.TabIndex = 102;
         this.IncludeFilenameFormat.UseVisualStyleBackColor = true;
         this.IncludeFilenameFormat.Click += new System.EventHandler((sender, e) =>
            {
                FieldPickerDialog grf = new FieldPickerDialog(false, GetExtractions());
                grf.ShowDialog();
            });
         // 
         // OkBtn
         // 
         this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.OkBtn.Location = new System.Drawing.Point(423, 333);
         this.OkBtn.Name = "OkBtn";
         this.OkBtn.Size = new System.Drawing.Size(75, 23);
         this.OkBtn.TabIndex = 103;
         this.OkBtn.Text = "Ok";
         this.OkBtn.UseVisualStyleBackColor = true;
         this.OkBtn.Click += new System.EventHandler(OkBtn_Click);
         // 
         // CancelBtn
         // 
         this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.CancelBtn.Location = new System.Drawing.Point(345, 333);
         this.CancelBtn.Name = "CancelBtn";
         this.CancelBtn.Size = new System.Drawing.Size(75, 23);
         this.CancelBtn.TabIndex = 104;
         this.CancelBtn.Text = "Cancel";
         this.CancelBtn.UseVisualStyleBackColor = true;
         // 
         // RunRulesAgainstNewAttachment
         // 
         this.RunRulesAgainstNewAttachment.AutoSize = true;
         this.RunRulesAgainstNewAttachment.Enabled = false;
         this.RunRulesAgainstNewAttachment.Location = new System.Drawing.Point(12, 339);
         this.RunRulesAgainstNewAttachment.Name = "RunRulesAgainstNewAttachment";
         this.RunRulesAgainstNewAttachment.Size = new System.Drawing.Size(184, 17);
         this.RunRulesAgainstNewAttachment.TabIndex = 105;
         this.RunRulesAgainstNewAttachment.Text = "Run rules against converted file?";
         this.RunRulesAgainstNewAttachment.UseVisualStyleBackColor = true;
         // 
         // PdfSecurityPasswordLabel
         // 
         this.PdfSecurityPasswordLabel.AutoSize = true;
         this.PdfSecurityPasswordLabel.Location = new System.Drawing.Point(6, 19);
         this.PdfSecurityPasswordLabel.Name = "PdfSecurityPasswordLabel";
         this.PdfSecurityPasswordLabel.Size = new System.Drawing.Size(131, 13);
         this.PdfSecurityPasswordLabel.TabIndex = 108;
         this.PdfSecurityPasswordLabel.Text = "Password for document:";
         // 
         // PdfSecurityRestrictionsLabel
         // 
         this.PdfSecurityRestrictionsLabel.AutoSize = true;
         this.PdfSecurityRestrictionsLabel.Location = new System.Drawing.Point(219, 29);
         this.PdfSecurityRestrictionsLabel.Name = "PdfSecurityRestrictionsLabel";
         this.PdfSecurityRestrictionsLabel.Size = new System.Drawing.Size(117, 13);
         this.PdfSecurityRestrictionsLabel.TabIndex = 109;
         this.PdfSecurityRestrictionsLabel.Text = "User Restricitons:";
         // 
         // DecryptPassword
         // 
         this.DecryptPassword.Location = new System.Drawing.Point(143, 16);
         this.DecryptPassword.PasswordChar = '*';
         this.DecryptPassword.Name = "DecryptPassword";
         this.DecryptPassword.SecureText = secureString3;
         this.DecryptPassword.Size = new System.Drawing.Size(140, 20);
         this.DecryptPassword.TabIndex = 106;
         // 
         // OwnerPasswordLabel
         // 
         this.OwnerPasswordLabel.AutoSize = true;
         this.OwnerPasswordLabel.Location = new System.Drawing.Point(18, 29);
         this.OwnerPasswordLabel.Name = "OwnerPasswordLabel";
         this.OwnerPasswordLabel.Size = new System.Drawing.Size(81, 13);
         this.OwnerPasswordLabel.TabIndex = 114;
         this.OwnerPasswordLabel.Text = "Owner Password";
         // 
         // algorithmLabel
         // 
         this.algorithmLabel.AutoSize = true;
         this.algorithmLabel.Location = new System.Drawing.Point(210, 55);
         this.algorithmLabel.Name = "algorithmLabel";
         this.algorithmLabel.Size = new System.Drawing.Size(126, 13);
         this.algorithmLabel.TabIndex = 111;
         this.algorithmLabel.Text = "User Permit Restrictions";
         // 
         // EncryptUserPasswordCheckBox
         // 
         this.EncryptUserPasswordCheckBox.Location = new System.Drawing.Point(342, 26);
         this.EncryptUserPasswordCheckBox.PasswordChar = '*';
         this.EncryptUserPasswordCheckBox.Name = "EncryptUserPasswordCheckBox";
         this.EncryptUserPasswordCheckBox.SecureText = secureString2;
         this.EncryptUserPasswordCheckBox.Size = new System.Drawing.Size(145, 20);
         this.EncryptUserPasswordCheckBox.TabIndex = 107;
         // 
         // _pdfEncryptionGroupBox
         // 
         this._pdfEncryptionGroupBox.Controls.Add(this.OwnerPasswordLabel);
         this._pdfEncryptionGroupBox.Controls.Add(this.CryptoAlgorithm);
         this._pdfEncryptionGroupBox.Controls.Add(this.OwnerPassword);
         this._pdfEncryptionGroupBox.Controls.Add(this.algorithmLabel);
         this._pdfEncryptionGroupBox.Controls.Add(this.PdfSecurityRestrictionsLabel);
         this._pdfEncryptionGroupBox.Controls.Add(this.EncryptUserPasswordCheckBox);
         this._pdfEncryptionGroupBox.Enabled = false;
         this._pdfEncryptionGroupBox.Location = new System.Drawing.Point(6, 135);
         this._pdfEncryptionGroupBox.Name = "_pdfEncryptionGroupBox";
         this._pdfEncryptionGroupBox.Size = new System.Drawing.Size(495, 86);
         this._pdfEncryptionGroupBox.TabIndex = 112;
         this._pdfEncryptionGroupBox.TabStop = false;
         this._pdfEncryptionGroupBox.Text = "PDF Security";
         // 
         // CryptoAlgorithm
         // 
         this.CryptoAlgorithm.FormattingEnabled = true;
         this.CryptoAlgorithm.Location = new System.Drawing.Point(105, 26);
         this.CryptoAlgorithm.Name = "CryptoAlgorithm";
         this.CryptoAlgorithm.Size = new System.Drawing.Size(99, 21);
         this.CryptoAlgorithm.TabIndex = 113;
         // 
         // OwnerPassword
         // 
         this.OwnerPassword.Location = new System.Drawing.Point(342, 52);
         this.OwnerPassword.Name = "OwnerPassword";
         this.OwnerPassword.PasswordChar = '*';
         this.OwnerPassword.SecureText = secureString1;
         this.OwnerPassword.Size = new System.Drawing.Size(145, 20);
         this.OwnerPassword.TabIndex = 110;
         // 
         // _pdfSecurityEncryptCheckBox
         // 
         this._pdfSecurityEncryptCheckBox.AutoSize = true;
         this._pdfSecurityEncryptCheckBox.Location = new System.Drawing.Point(292, 42);
         this._pdfSecurityEncryptCheckBox.Name = "_pdfSecurityEncryptCheckBox";
         this._pdfSecurityEncryptCheckBox.Size = new System.Drawing.Size(86, 17);
         this._pdfSecurityEncryptCheckBox.TabIndex = 112;
         this._pdfSecurityEncryptCheckBox.Text = "Encrypt PDF";
         this._pdfSecurityEncryptCheckBox.UseVisualStyleBackColor = true;
         this._pdfSecurityEncryptCheckBox.CheckedChanged += new System.EventHandler((sender, e) =>
        {
            TypingHandlers();
        });
         // 
         // _pdfSecurityGroupBox
         // 
         this._pdfSecurityGroupBox.Controls.Add(this.ImageCompressionLabel);
         this._pdfSecurityGroupBox.Controls.Add(this.ImageCompressionBox);
         this._pdfSecurityGroupBox.Controls.Add(this.ImageQuality);
         this._pdfSecurityGroupBox.Controls.Add(this.ImageQualityMagnitude);
         this._pdfSecurityGroupBox.Controls.Add(this.ImageResolution);
         this._pdfSecurityGroupBox.Controls.Add(this.ImageResolutionMagnitude);
         this._pdfSecurityGroupBox.Enabled = false;
         this._pdfSecurityGroupBox.Location = new System.Drawing.Point(6, 227);
         this._pdfSecurityGroupBox.Name = "_pdfSecurityGroupBox";
         this._pdfSecurityGroupBox.Size = new System.Drawing.Size(495, 44);
         this._pdfSecurityGroupBox.TabIndex = 113;
         this._pdfSecurityGroupBox.TabStop = false;
         this._pdfSecurityGroupBox.Text = "PDF Security";
         // 
         // ImageCompressionLabel
         // 
         this.ImageCompressionLabel.AutoSize = true;
         this.ImageCompressionLabel.Location = new System.Drawing.Point(6, 20);
         this.ImageCompressionLabel.Name = "ImageCompressionLabel";
         this.ImageCompressionLabel.Size = new System.Drawing.Size(85, 13);
         this.ImageCompressionLabel.TabIndex = 5;
         this.ImageCompressionLabel.Text = "Image Filtering";
         // 
         // ImageCompressionBox
         // 
         this.ImageCompressionBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.ImageCompressionBox.FormattingEnabled = true;
         this.ImageCompressionBox.Items.AddRange(new object[] {
        "Original Filters",
        "Flate",
        "Jpeg",
        "LZW",
        "RunLength"});
         this.ImageCompressionBox.Location = new System.Drawing.Point(97, 17);
         this.ImageCompressionBox.Name = "ImageCompressionBox";
         this.ImageCompressionBox.Size = new System.Drawing.Size(103, 21);
         this.ImageCompressionBox.TabIndex = 4;
         // 
         // ImageQuality
         // 
         this.ImageQuality.Location = new System.Drawing.Point(416, 18);
         this.ImageQuality.Name = "ImageQuality";
         this.ImageQuality.Size = new System.Drawing.Size(71, 20);
         this.ImageQuality.TabIndex = 3;
         this.ImageQuality.Value = new decimal(new int[] {
        100,
        0,
        0,
        0});
         // 
         // ImageQualityMagnitude
         // 
         this.ImageQualityMagnitude.AutoSize = true;
         this.ImageQualityMagnitude.Location = new System.Drawing.Point(371, 20);
         this.ImageQualityMagnitude.Name = "ImageQualityMagnitude";
         this.ImageQualityMagnitude.Size = new System.Drawing.Size(39, 13);
         this.ImageQualityMagnitude.TabIndex = 2;
         this.ImageQualityMagnitude.Text = "Quality";
         // 
         // ImageResolution
         // 
         this.ImageResolution.Location = new System.Drawing.Point(292, 18);
         this.ImageResolution.Maximum = new decimal(new int[] {
        1000,
        0,
        0,
        0});
         this.ImageResolution.Minimum = new decimal(new int[] {
        20,
        0,
        0,
        0});
         this.ImageResolution.Name = "ImageResolution";
         this.ImageResolution.Size = new System.Drawing.Size(71, 20);
         this.ImageResolution.TabIndex = 1;
         this.ImageResolution.Value = new decimal(new int[] {
        100,
        0,
        0,
        0});
         // 
         // ImageResolutionMagnitude
         // 
         this.ImageResolutionMagnitude.AutoSize = true;
         this.ImageResolutionMagnitude.Location = new System.Drawing.Point(206, 20);
         this.ImageResolutionMagnitude.Name = "ImageResolutionMagnitude";
         this.ImageResolutionMagnitude.Size = new System.Drawing.Size(80, 13);
         this.ImageResolutionMagnitude.TabIndex = 0;
         this.ImageResolutionMagnitude.Text = "Image Resolution";
         this.ImageResolutionMagnitude.Click += new System.EventHandler(ImageResolutionMagnitude_Click);
         // 
         // PdfRemoveSignature
         // 
         this.PdfRemoveSignature.AutoSize = true;
         this.PdfRemoveSignature.Enabled = false;
         this.PdfRemoveSignature.Location = new System.Drawing.Point(9, 42);
         this.PdfRemoveSignature.Name = "PdfRemoveSignature";
         this.PdfRemoveSignature.Size = new System.Drawing.Size(87, 17);
         this.PdfRemoveSignature.TabIndex = 114;
         this.PdfRemoveSignature.Text = "Remove sign";
         this.PdfRemoveSignature.UseVisualStyleBackColor = true;
         this.PdfRemoveSignature.CheckedChanged += new System.EventHandler((sender, e) =>
            {
            });
         // 
         // _renderingOptionsGroupBox
         // 
         this._renderingOptionsGroupBox.Controls.Add(this.RemovePageMargins);
         this._renderingOptionsGroupBox.Controls.Add(this.PdfRemoveRestrictions);
         this._renderingOptionsGroupBox.Controls.Add(this.CellAutofitRowsAndColumns);
         this._renderingOptionsGroupBox.Controls.Add(this.RenderFitToPage);
         this._renderingOptionsGroupBox.Controls.Add(this.PdfRemoveSignature);
         this._renderingOptionsGroupBox.Controls.Add(this._pdfSecurityEncryptCheckBox);
         this._renderingOptionsGroupBox.Controls.Add(this.DecryptPassword);
         this._renderingOptionsGroupBox.Controls.Add(this.PdfSecurityPasswordLabel);
         this._renderingOptionsGroupBox.Location = new System.Drawing.Point(6, 60);
         this._renderingOptionsGroupBox.Name = "_renderingOptionsGroupBox";
         this._renderingOptionsGroupBox.Size = new System.Drawing.Size(495, 69);
         this._renderingOptionsGroupBox.TabIndex = 115;
         this._renderingOptionsGroupBox.TabStop = false;
         this._renderingOptionsGroupBox.Text = "Rendering Options";
         // 
         // PdfRemoveRestrictions
         // 
         this.PdfRemoveRestrictions.AutoSize = true;
         this.PdfRemoveRestrictions.Enabled = false;
         this.PdfRemoveRestrictions.Location = new System.Drawing.Point(143, 42);
         this.PdfRemoveRestrictions.Name = "PdfRemoveRestrictions";
         this.PdfRemoveRestrictions.Size = new System.Drawing.Size(119, 17);
         this.PdfRemoveRestrictions.TabIndex = 117;
         this.PdfRemoveRestrictions.Text = "Remove Restrictions";
         this.PdfRemoveRestrictions.UseVisualStyleBackColor = true;
         // 
         // CellAutofitRowsAndColumns
         // 
         this.CellAutofitRowsAndColumns.AutoSize = true;
         this.CellAutofitRowsAndColumns.Location = new System.Drawing.Point(293, 18);
         this.CellAutofitRowsAndColumns.Name = "CellAutofitRowsAndColumns";
         this.CellAutofitRowsAndColumns.Size = new System.Drawing.Size(105, 17);
         this.CellAutofitRowsAndColumns.TabIndex = 116;
         this.CellAutofitRowsAndColumns.Text = "Autofit Rows/Cols";
         this.CellAutofitRowsAndColumns.UseVisualStyleBackColor = true;
         // 
         // RenderFitToPage
         // 
         this.RenderFitToPage.AutoSize = true;
         this.RenderFitToPage.Location = new System.Drawing.Point(403, 19);
         this.RenderFitToPage.Name = "RenderFitToPage";
         this.RenderFitToPage.Size = new System.Drawing.Size(76, 17);
         this.RenderFitToPage.TabIndex = 115;
         this.RenderFitToPage.Text = "Fit to Page";
         this.PdfToolTip.SetToolTip(this.RenderFitToPage, "Zoom extents to Fit everything on 1 page");
         this.RenderFitToPage.UseVisualStyleBackColor = true;
         this.RenderFitToPage.CheckedChanged += new System.EventHandler(RenderFitToPage_CheckedChanged);
         // 
         // EmailOptionsGroupBox
         // 
         this.EmailOptionsGroupBox.Controls.Add(this.IncludeAttachmentInRenderCheckBox);
         this.EmailOptionsGroupBox.Controls.Add(this.IncludeEmailHeaderInRenderCheckBox);
         this.EmailOptionsGroupBox.Enabled = false;
         this.EmailOptionsGroupBox.Location = new System.Drawing.Point(6, 276);
         this.EmailOptionsGroupBox.Name = "EmailOptionsGroupBox";
         this.EmailOptionsGroupBox.Size = new System.Drawing.Size(495, 51);
         this.EmailOptionsGroupBox.TabIndex = 116;
         this.EmailOptionsGroupBox.TabStop = false;
         this.EmailOptionsGroupBox.Text = "Email Document Options";
         // 
         // IncludeAttachmentInRenderCheckBox
         // 
         this.IncludeAttachmentInRenderCheckBox.AutoSize = true;
         this.IncludeAttachmentInRenderCheckBox.Location = new System.Drawing.Point(44, 22);
         this.IncludeAttachmentInRenderCheckBox.Name = "IncludeAttachmentInRenderCheckBox";
         this.IncludeAttachmentInRenderCheckBox.Size = new System.Drawing.Size(214, 17);
         this.IncludeAttachmentInRenderCheckBox.TabIndex = 116;
         this.IncludeAttachmentInRenderCheckBox.Text = "Render Email Attachments into document";
         this.IncludeAttachmentInRenderCheckBox.UseVisualStyleBackColor = true;
         // 
         // IncludeEmailHeaderInRenderCheckBox
         // 
         this.IncludeEmailHeaderInRenderCheckBox.AutoSize = true;
         this.IncludeEmailHeaderInRenderCheckBox.Location = new System.Drawing.Point(264, 22);
         this.IncludeEmailHeaderInRenderCheckBox.Name = "IncludeEmailHeaderInRenderCheckBox";
         this.IncludeEmailHeaderInRenderCheckBox.Size = new System.Drawing.Size(164, 17);
         this.IncludeEmailHeaderInRenderCheckBox.TabIndex = 115;
         this.IncludeEmailHeaderInRenderCheckBox.Text = "Render Email Header Into File";
         this.IncludeEmailHeaderInRenderCheckBox.UseVisualStyleBackColor = true;
         // 
         // RemovePageMargins
         // 
         this.RemovePageMargins.AutoSize = true;
         this.RemovePageMargins.Checked = true;
         this.RemovePageMargins.CheckState = System.Windows.Forms.CheckState.Checked;
         this.RemovePageMargins.Location = new System.Drawing.Point(403, 42);
         this.RemovePageMargins.Name = "RemovePageMargins";
         this.RemovePageMargins.Size = new System.Drawing.Size(79, 17);
         this.RemovePageMargins.TabIndex = 118;
         this.RemovePageMargins.Text = "No Margins";
         this.PdfToolTip.SetToolTip(this.RemovePageMargins, "Zoom extents to Fit everything on 1 page");
         this.RemovePageMargins.UseVisualStyleBackColor = true;
         // 
         // ConversionForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(505, 368);
         this.Controls.Add(this.EmailOptionsGroupBox);
         this.Controls.Add(this._pdfSecurityGroupBox);
         this.Controls.Add(this.RunRulesAgainstNewAttachment);
         this.Controls.Add(this.CancelBtn);
         this.Controls.Add(this.OkBtn);
         this.Controls.Add(this.IncludeFilenameFormat);
         this.Controls.Add(this.ConversionSetupLabel);
         this.Controls.Add(this.SaveFilenameFormatTextBox);
         this.Controls.Add(this.SaveAsLabel);
         this.Controls.Add(this.ForEachLabel);
         this.Controls.Add(this.FromBox);
         this.Controls.Add(this.ToBox);
         this.Controls.Add(this._pdfEncryptionGroupBox);
         this.Controls.Add(this._renderingOptionsGroupBox);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.Name = "DConversionForm";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "Setup document conversion";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(ConversionForm_FormClosing);
         this._pdfEncryptionGroupBox.ResumeLayout(false);
         this._pdfEncryptionGroupBox.PerformLayout();
         this._pdfSecurityGroupBox.ResumeLayout(false);
         this._pdfSecurityGroupBox.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.ImageQuality)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.ImageResolution)).EndInit();
         this._renderingOptionsGroupBox.ResumeLayout(false);
         this._renderingOptionsGroupBox.PerformLayout();
         this.EmailOptionsGroupBox.ResumeLayout(false);
         this.EmailOptionsGroupBox.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
    }

    #endregion

}
