/*
 * A dialog for choosing e-mail accounts and validating them. The constructor ticks the preselected
 * accounts, and the check events keep the Validate button enabled only while something is ticked.
 * Validate runs the settings checks on a worker thread, which reports progress through AppendText.
 * Three particular resource strings reach AppendText as control signals rather than text: one
 * clears the output, one re-enables Validate and one sets DialogResult to OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;

using AutoAttachmentDownloader;

public sealed class ValidationForm : Form
{
    private SettingsManager m_settings;
    private IContainer components;
    private CheckedListBox m_emailList;
    private Button m_cancelButton;
    private Button m_validateButton;
    private Label m_titleLabel;
    private RichTextBox m_outputBox;
    
    /// <summary>
    /// Each available account is added, ticked if it also appears in checkedList. For example,
    /// available [a, b, c] with checked [b] ticks only b and enables Validate.
    /// </summary>
    public ValidationForm(List<string> availableList, List<string> checkedList, SettingsManager settings)
    {
        InitializeComponent();
        m_settings = settings;
        bool canSave = false;

        foreach (var listItem in availableList)
        {
            if (checkedList.Contains(listItem))
            {
                m_emailList.Items.Add(listItem, true);
                canSave = true;
            }
            else
            {
                m_emailList.Items.Add(listItem);
            }                
        }

        if (canSave)
            m_validateButton.Enabled = true;
    }

    private delegate void LogDelegate(string newText);
    private void AppendText(string newText)
    {
        // Invoke marshals the call to the UI thread synchronously, so the worker waits until the
        // text is shown.
        if (this.InvokeRequired)
        {
            LogDelegate d = new LogDelegate(AppendText);
            this.Invoke(d, new object[] { newText });
        }
        else
        {
            if (newText == ResourceStringLoader.GetString(2050189176))
                m_outputBox.Text = string.Empty;
            else if (newText == ResourceStringLoader.GetString(2050189157))
                m_validateButton.Enabled = true;
            else if (newText == ResourceStringLoader.GetString(2050189140))
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            else
#pragma warning disable 612,618
                m_outputBox.Text += newText;
#pragma warning restore 612,618
        }
    }

    /// <summary>
    /// Returns the ticked entries in list order, or an empty list when none are ticked.
    /// </summary>
    public List<string> GetCheckedEmails()
    {
        List<string> selectedEmails = new List<string>();

        if (m_emailList.CheckedItems.Count > 0)
        {
            for (int i = 0; i <= m_emailList.CheckedItems.Count - 1; i++)
            {
                selectedEmails.Add(m_emailList.CheckedItems[i].ToString());
            }
        }

        return selectedEmails;
    }

    private void installDialog_Load(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Validate is enabled while at least one account will be ticked once this check applies.
    /// </summary>
    private void emailList_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        // ItemCheck fires before the state changes, so CheckedItems is still stale and is
        // corrected by this change. For example, unticking the only ticked item gives 1 + 0 - 1 =
        // 0, which disables the button.
        int ticked = GetCheckedEmails().Count
            + (e.NewValue == CheckState.Checked ? 1 : 0) - (e.CurrentValue == CheckState.Checked ? 1 : 0);
        m_validateButton.Enabled = ticked > 0;
    }

    private void validateButton_Click(object sender, EventArgs e)
    {
        // Once a run has signalled success, the next click only closes the form.
        if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
        {
            this.Close();
            return;
        }

        // Validate stays disabled for the whole run, and only the failure signal turns it back on.
        m_validateButton.Enabled = false;

        Thread validationThread = new Thread(delegate()
        {
            try
            {
                // The clear signal empties the output box before the first progress line.
                AppendText(ResourceStringLoader.GetString(2050189176));
                AppendText(ResourceStringLoader.GetString(2050189800));
                m_settings.ValidateGlobalSettings();
                AppendText(ResourceStringLoader.GetString(2050189769));

                foreach (string email in GetCheckedEmails())
                {
                    AppendText(ResourceStringLoader.GetString(2050189626) + email + ResourceStringLoader.GetString(2050189608));
                    m_settings.ValidateEmailAddress(email);
                    AppendText(ResourceStringLoader.GetString(2050189590));
                }

                AppendText(ResourceStringLoader.GetString(2050189570));
                // Keeps the final message visible for two seconds before the success signal.
                System.Threading.Thread.Sleep(2000);
                AppendText(ResourceStringLoader.GetString(2050189140));
            }
            catch (Exception ex)
            {
                // The exception message is shown, then Validate is re-enabled so the user can
                // retry.
                AppendText(ResourceStringLoader.GetString(2050189677) + ex.Message + ResourceStringLoader.GetString(2050189647));
                AppendText(ResourceStringLoader.GetString(2050189157));
            }
        });

        validationThread.Start();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Designer generated code

    /// <summary>
    /// The list's selection, value and double-click events all recompute Validate from the ticked
    /// count.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ValidationForm));
        this.m_emailList = new System.Windows.Forms.CheckedListBox();
        this.m_cancelButton = new System.Windows.Forms.Button();
        this.m_validateButton = new System.Windows.Forms.Button();
        this.m_titleLabel = new System.Windows.Forms.Label();
        this.m_outputBox = new System.Windows.Forms.RichTextBox();
        this.SuspendLayout();
        // 
        // m_emailList
        // 
        this.m_emailList.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
        | AnchorStyles.Left)));
        this.m_emailList.FormattingEnabled = true;
        this.m_emailList.Location = new System.Drawing.Point(12, 12);
        this.m_emailList.Name = ResourceStringLoader.GetString(2050188862);
        this.m_emailList.Size = new System.Drawing.Size(208, 304);
        this.m_emailList.TabIndex = 0;
        this.m_emailList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.emailList_ItemCheck);
        this.m_emailList.SelectedIndexChanged += new System.EventHandler(delegate(object o, EventArgs ee)
        {
            m_validateButton.Enabled = GetCheckedEmails().Count > 0;
        });
        this.m_emailList.SelectedValueChanged += new System.EventHandler(delegate(object o, EventArgs ee)
        {
            m_validateButton.Enabled = GetCheckedEmails().Count > 0;
        });
        this.m_emailList.DoubleClick += new System.EventHandler(delegate(object o, EventArgs ee)
        {
            m_validateButton.Enabled = GetCheckedEmails().Count > 0;
        });
        this.m_emailList.Validated += new System.EventHandler(this.installDialog_Load);
        // 
        // m_cancelButton
        // 
        this.m_cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
        this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.m_cancelButton.Location = new System.Drawing.Point(12, 323);
        this.m_cancelButton.Name = ResourceStringLoader.GetString(2050173903);
        this.m_cancelButton.Size = new System.Drawing.Size(115, 23);
        this.m_cancelButton.TabIndex = 1;
        this.m_cancelButton.Text = ResourceStringLoader.GetString(2050172615);
        this.m_cancelButton.UseVisualStyleBackColor = true;
        this.m_cancelButton.Click += new System.EventHandler(delegate(object o, EventArgs ee)
        {
            this.Close();
        });
        // 
        // m_validateButton
        // 
        this.m_validateButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        this.m_validateButton.Enabled = false;
        this.m_validateButton.Location = new System.Drawing.Point(367, 323);
        this.m_validateButton.Name = ResourceStringLoader.GetString(2050188827);
        this.m_validateButton.Size = new System.Drawing.Size(176, 23);
        this.m_validateButton.TabIndex = 2;
        this.m_validateButton.Text = ResourceStringLoader.GetString(2050188808);
        this.m_validateButton.UseVisualStyleBackColor = true;
        this.m_validateButton.Click += new System.EventHandler(this.validateButton_Click);
        // 
        // m_titleLabel
        // 
        this.m_titleLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
        | AnchorStyles.Right)));
        this.m_titleLabel.AutoSize = true;
        this.m_titleLabel.Font = new System.Drawing.Font(ResourceStringLoader.GetString(2050162690), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_titleLabel.Location = new System.Drawing.Point(364, 12);
        this.m_titleLabel.Name = ResourceStringLoader.GetString(2050172513);
        this.m_titleLabel.Size = new System.Drawing.Size(48, 13);
        this.m_titleLabel.TabIndex = 3;
        this.m_titleLabel.Text = ResourceStringLoader.GetString(2050188904);
        // 
        // m_outputBox
        // 
        this.m_outputBox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
        | AnchorStyles.Left) 
        | AnchorStyles.Right)));
        this.m_outputBox.BackColor = System.Drawing.SystemColors.Control;
        this.m_outputBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.m_outputBox.Cursor = System.Windows.Forms.Cursors.Default;
        this.m_outputBox.Location = new System.Drawing.Point(240, 45);
        this.m_outputBox.Name = ResourceStringLoader.GetString(2050188891);
        this.m_outputBox.ReadOnly = true;
        this.m_outputBox.Size = new System.Drawing.Size(303, 271);
        this.m_outputBox.TabIndex = 5;
#pragma warning disable 612,618
        this.m_outputBox.Text = resources.GetString(ResourceStringLoader.GetString(2050189745));
#pragma warning restore 612,618
        // 
        // ValidationForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(555, 358);
        this.Controls.Add(this.m_outputBox);
        this.Controls.Add(this.m_titleLabel);
        this.Controls.Add(this.m_validateButton);
        this.Controls.Add(this.m_cancelButton);
        this.Controls.Add(this.m_emailList);
        this.MinimumSize = new System.Drawing.Size(466, 300);
        this.Name = ResourceStringLoader.GetString(2050189712);
        this.Text = ResourceStringLoader.GetString(2050189814);
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion
}
