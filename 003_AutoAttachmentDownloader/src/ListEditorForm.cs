/*
 * Edits two lists for a caller: free-form lines in a rich text box, and a comma-separated list of
 * known senders in a single-line box. The caller loads them with SetLines and SetValues, shows the
 * form as a dialog whose OK and Cancel buttons set its result, and reads them back with GetLines
 * and GetValues. A single line can be edited in ExtractionSettingsForm, with a hidden text box
 * carrying the line there and back. Another button inserts a signature marker at the top.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

public sealed class ListEditorForm : Form
{
    private IContainer components;

    private Button buttonOk;

    private Button buttonCancel;

    private Label labelDescription;

    private Button buttonAppendSignature;

    private RichTextBox txtHashes;

    /// <summary>
    /// A hidden carrier passed to ExtractionSettingsForm; whatever it holds after an OK result
    /// replaces the line under the caret.
    /// </summary>
    private TextBox _txtLine;

    private Label labelEditLine;

    private Button _btnEditLine;

    private ToolTip toolTip;

    private Label labelKnownSenders;

    private TextBox txtKnownSenders;

    private readonly string _newSignature = "-- #Signature#";

    #region Constructors and Destructors

    public ListEditorForm()
    {
        InitializeComponent();
    }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// Only the known-senders box is affected; the line list stays editable.
    /// </summary>
    public void SetValuesEnabled(bool enabled)
    {
        txtKnownSenders.Enabled = enabled;
    }

    public List<string> GetLines()
    {
        var set = new List<string>();

        // Blank and whitespace-only lines are dropped, and all other lines are kept untrimmed.
        foreach (var line in txtHashes.Lines)
        {
            if (string.IsNullOrWhiteSpace(line))
            {
                continue;
            }
            set.Add(line);
        }

        return set;
    }

    #endregion

    #region Methods

    private void ButtonAppendSignatureClick(object sender, EventArgs e)
    {
        // The marker is inserted as the first line, and only when no line already equals it
        // exactly, so repeated clicks add it just once.
        if (!txtHashes.Lines.Contains(_newSignature))
        {
            txtHashes.Text = _newSignature + Environment.NewLine + txtHashes.Text;
        }

    }

    internal void SetLines(List<string> hashes)
    {
        txtHashes.Clear();

        if (hashes != null)
        {
            txtHashes.Lines = hashes.ToArray();
        }
    }

    public List<string> GetValues()
    {
        var set = new List<string>();

        // Entries are not trimmed. Because SetValues joins with a comma and a space, loading a and
        // b reads back as "a" and " b".
        foreach (
            var line in
            txtKnownSenders.Text.Split(new[] {','}))
        {
            if (string.IsNullOrWhiteSpace(line))
            {
                continue;
            }
            set.Add(line);
        }

        return set;
    }

    internal void SetValues(List<string> knownSenders)
    {
        txtKnownSenders.Clear();

        if (knownSenders != null)
        {
            txtKnownSenders.Text = string.Join(", ", knownSenders);
        }
    }

    private static void ReplaceLine(RichTextBox rtb, int line, string text)
    {
        var start = rtb.GetFirstCharIndexFromLine(line);
        var end = line < rtb.Lines.Count() - 1 ? rtb.GetFirstCharIndexFromLine(line + 1) - 1 : rtb.Text.Length;
        rtb.Select(start, end - start);
        rtb.SelectedText = text;
    }

    private void _btnEditLine_Click(object sender, EventArgs e)
    {
        var dialog = new ExtractionSettingsForm();

        var startIndex = txtHashes.SelectionStart;

        // On an OK result, the caret's line is replaced with the text _txtLine holds after the
        // dialog. Any exception along the way, such as an index outside Lines, is swallowed and
        // leaves the text unchanged.
        if (startIndex < 0)
        {
            return;
        }

        var currentLine = txtHashes.GetLineFromCharIndex(startIndex);

        try
        {
            _txtLine.Text = txtHashes.Lines[currentLine];

            dialog.LoadExtraction(_txtLine, null);

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                ReplaceLine(txtHashes, currentLine, _txtLine.Text);
            }
        }
        catch (Exception)
        {
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(ListEditorForm));
        buttonOk = new Button();
        buttonCancel = new Button();
        labelDescription = new Label();
        buttonAppendSignature = new Button();
        txtHashes = new RichTextBox();
        _txtLine = new TextBox();
        labelEditLine = new Label();
        _btnEditLine = new Button();
        toolTip = new ToolTip(components);
        labelKnownSenders = new Label();
        txtKnownSenders = new TextBox();
        SuspendLayout();

        buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        buttonOk.DialogResult = DialogResult.OK;
        buttonOk.Location = new Point(271, 349);
        buttonOk.Name = ResourceStringLoader.GetString(2050173916);
        buttonOk.Size = new Size(75, 23);
        buttonOk.TabIndex = 1;
        buttonOk.Text = ResourceStringLoader.GetString(2050172459);
        buttonOk.UseVisualStyleBackColor = true;

        buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Location = new Point(190, 349);
        buttonCancel.Name = ResourceStringLoader.GetString(2050173903);
        buttonCancel.Size = new Size(75, 23);
        buttonCancel.TabIndex = 2;
        buttonCancel.Text = ResourceStringLoader.GetString(2050172615);
        buttonCancel.UseVisualStyleBackColor = true;

        labelDescription.AutoSize = true;
        labelDescription.Location = new Point(12, 13);
        labelDescription.MaximumSize = new Size(5000, 1000);
        labelDescription.MinimumSize = new Size(334, 91);
        labelDescription.Name = ResourceStringLoader.GetString(2050172513);
        labelDescription.Size = new Size(337, 91);
        labelDescription.TabIndex = 3;
        labelDescription.Text = resources.GetString(ResourceStringLoader.GetString(2050120129));

        buttonAppendSignature.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        buttonAppendSignature.Location = new Point(12, 250);
        buttonAppendSignature.MinimumSize = new Size(109, 23);
        buttonAppendSignature.Name = ResourceStringLoader.GetString(2050119991);
        buttonAppendSignature.Size = new Size(109, 23);
        buttonAppendSignature.TabIndex = 4;
        buttonAppendSignature.Text = ResourceStringLoader.GetString(2050119981);
        toolTip.SetToolTip(buttonAppendSignature, ResourceStringLoader.GetString(2050119943));
        buttonAppendSignature.UseVisualStyleBackColor = true;
        buttonAppendSignature.Click += ButtonAppendSignatureClick;

        txtHashes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        txtHashes.Location = new Point(12, 97);
        txtHashes.Name = ResourceStringLoader.GetString(2050119880);
        txtHashes.Size = new Size(331, 117);
        txtHashes.TabIndex = 5;
        txtHashes.Text = string.Empty;

        _txtLine.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        _txtLine.Location = new Point(127, 250);
        _txtLine.Name = ResourceStringLoader.GetString(2050119698);
        _txtLine.Size = new Size(10, 20);
        _txtLine.TabIndex = 7;
        _txtLine.Visible = false;

        labelEditLine.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        labelEditLine.AutoSize = true;
        labelEditLine.Location = new Point(9, 225);
        labelEditLine.Name = ResourceStringLoader.GetString(2050173474);
        labelEditLine.Size = new Size(298, 13);
        labelEditLine.TabIndex = 10;
        labelEditLine.Text = ResourceStringLoader.GetString(2050119680);

        _btnEditLine.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        _btnEditLine.Location = new Point(313, 220);
        _btnEditLine.Name = ResourceStringLoader.GetString(2050119759);
        _btnEditLine.Size = new Size(37, 23);
        _btnEditLine.TabIndex = 9;
        _btnEditLine.Text = ResourceStringLoader.GetString(2050189608);
        toolTip.SetToolTip(_btnEditLine, resources.GetString(ResourceStringLoader.GetString(2050120609)));
        _btnEditLine.UseVisualStyleBackColor = true;
        _btnEditLine.Click += _btnEditLine_Click;

        labelKnownSenders.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        labelKnownSenders.AutoSize = true;
        labelKnownSenders.Location = new Point(9, 293);
        labelKnownSenders.Name = ResourceStringLoader.GetString(2050174105);
        labelKnownSenders.Size = new Size(270, 13);
        labelKnownSenders.TabIndex = 11;
        labelKnownSenders.Text = ResourceStringLoader.GetString(2050120579);

        txtKnownSenders.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        txtKnownSenders.Location = new Point(12, 309);
        txtKnownSenders.Name = ResourceStringLoader.GetString(2050120664);
        txtKnownSenders.Size = new Size(331, 20);
        txtKnownSenders.TabIndex = 12;

        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(360, 384);
        Controls.Add(txtKnownSenders);
        Controls.Add(labelKnownSenders);
        Controls.Add(labelEditLine);
        Controls.Add(_btnEditLine);
        Controls.Add(_txtLine);
        Controls.Add(txtHashes);
        Controls.Add(buttonAppendSignature);
        Controls.Add(labelDescription);
        Controls.Add(buttonCancel);
        Controls.Add(buttonOk);
        MinimumSize = new Size(376, 330);
        Name = ResourceStringLoader.GetString(2050120510);
        StartPosition = FormStartPosition.CenterParent;
        Text = ResourceStringLoader.GetString(2050120469);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
