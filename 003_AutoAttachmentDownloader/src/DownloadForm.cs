/*
 * Shows a small always-on-top window with three parts: a button that starts or stops downloading
 * through the shared Options object, a button that shows or hides a list of processed file names,
 * and a close that asks for confirmation. Callers fill the list with AddFile and ClearFiles. They
 * also switch the main button caption with SetReadyLabel and SetStartLabel, because the click
 * handler never changes it. Once exit is confirmed, shutdown is handed to Options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AutoAttachmentDownloader;

public sealed class DownloadForm : Form
{
    #region Fields

    private Options options;

    /// <summary>
    /// Stays false until the user confirms exit; while it is false, every close attempt is
    /// cancelled and the confirmation box is shown.
    /// </summary>
    public bool exitConfirmed = false;

    private IContainer components;

    private Button buttonEnableDisable;

    private Button buttonToggleList;

    private ListView listWatchFolder;

    private ColumnHeader columnFile;

    private Panel panelButtons;

    private Panel panelFiles;

    #endregion

    #region Constructors and Destructors

    public DownloadForm(Options options)
    {
        InitializeComponent();
        // The caption is the assembly title followed by a resource string, and TopMost keeps the
        // window above other windows.
        Text = AssemblyHelper.GetAssemblyTitle() + ResourceStringLoader.GetString(2050163070);
        this.options = options;
        TopMost = true;
    }

    #endregion

    #region Public Methods and Operators

    public void ClearFiles()
    {
        listWatchFolder.Items.Clear();
    }

    public void AddFile(string filePath)
    {
        try
        {
            // Each row holds only the file name without its directory, plus a fixed status text.
            // The first column is then resized to fit the longest name, and any exception from
            // either step is swallowed.
            listWatchFolder.Items.Add(new ListViewItem(new[] {Path.GetFileName(filePath), "Processed"}));
            listWatchFolder.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
        }
        catch (Exception)
        {
        }
    }

    internal void SetReadyLabel()
    {
        buttonEnableDisable.Text = "Run &AutoAttachmentDownloader";
    }

    internal void SetStartLabel()
    {
        buttonEnableDisable.Text = "Stop &AutoAttachmentDownloader";
    }

    #endregion

    #region Methods

    private void ButtonEnableDisableClick(object sender, EventArgs e)
    {
        if (buttonEnableDisable.Text.Contains("Disable") &&
            MessageBox.Show("Do you really want to Stop AutoAttachmentDownloader?", "Really stop?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
        {
            return;
        }

        // The actual start or stop is left to Options; the caption is not updated here, so callers
        // must use SetReadyLabel or SetStartLabel.
        options.EnableDisableDownloading();
    }

    private void ButtonToggleListClick(object sender, EventArgs e)
    {
        if (panelFiles.Visible)
        {
            panelFiles.Hide();
            return;
        }

        panelFiles.Show();
    }

    private void DownloadFormFormClosing(object sender, FormClosingEventArgs e)
    {
        if (exitConfirmed)
        {
            return;
        }

        var result = MessageBox.Show(ResourceStringLoader.GetString(2050162936),
            ResourceStringLoader.GetString(2050162734), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        // The close is cancelled whichever answer is given. On Yes, the flag is set so that any
        // later close passes straight through the check above.
        e.Cancel = true;

        if (result == DialogResult.No)
        {
            return;
        }

        exitConfirmed = true;
        options.Close();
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
        var resources = new ComponentResourceManager(typeof(DownloadForm));
        buttonEnableDisable = new Button();
        buttonToggleList = new Button();
        listWatchFolder = new ListView();
        columnFile = new ColumnHeader();
        panelButtons = new Panel();
        panelFiles = new Panel();
        panelButtons.SuspendLayout();
        panelFiles.SuspendLayout();
        SuspendLayout();

        buttonEnableDisable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        buttonEnableDisable.Font = new Font(ResourceStringLoader.GetString(2050162690), 12f, FontStyle.Bold,
            GraphicsUnit.Point, 0);
        buttonEnableDisable.Location = new Point(6, 4);
        buttonEnableDisable.Name = ResourceStringLoader.GetString(2050162809);
        buttonEnableDisable.Size = new Size(360, 71);
        buttonEnableDisable.TabIndex = 0;
        buttonEnableDisable.Text = "Stop &AutoAttachmentDownloader";
        buttonEnableDisable.UseVisualStyleBackColor = true;
        buttonEnableDisable.Click += ButtonEnableDisableClick;

        buttonToggleList.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        buttonToggleList.Location = new Point(6, 99);
        buttonToggleList.Name = ResourceStringLoader.GetString(2050162776);
        buttonToggleList.Size = new Size(360, 39);
        buttonToggleList.TabIndex = 1;
        buttonToggleList.Text = ResourceStringLoader.GetString(2050163634);
        buttonToggleList.UseVisualStyleBackColor = true;
        buttonToggleList.Click += ButtonToggleListClick;

        listWatchFolder.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        listWatchFolder.Columns.AddRange(new[] {columnFile});
        listWatchFolder.Location = new Point(3, 3);
        listWatchFolder.Name = ResourceStringLoader.GetString(2050163626);
        listWatchFolder.Size = new Size(363, 199);
        listWatchFolder.TabIndex = 2;
        listWatchFolder.UseCompatibleStateImageBehavior = false;
        listWatchFolder.View = View.Details;

        columnFile.Text = ResourceStringLoader.GetString(2050163610);
        columnFile.Width = 458;

        panelButtons.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        panelButtons.Controls.Add(buttonToggleList);
        panelButtons.Controls.Add(buttonEnableDisable);
        panelButtons.Location = new Point(12, 12);
        panelButtons.Name = ResourceStringLoader.GetString(2050163589);
        panelButtons.Size = new Size(369, 141);
        panelButtons.TabIndex = 4;

        panelFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        panelFiles.Controls.Add(listWatchFolder);
        panelFiles.Location = new Point(12, 159);
        panelFiles.MinimumSize = new Size(369, 202);
        panelFiles.Name = ResourceStringLoader.GetString(2050163702);
        panelFiles.Size = new Size(369, 202);
        panelFiles.TabIndex = 5;
        panelFiles.Visible = false;

        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        ClientSize = new Size(393, 373);
        Controls.Add(panelFiles);
        Controls.Add(panelButtons);
        Icon = (Icon)resources.GetObject(ResourceStringLoader.GetString(2050163683));
        Name = ResourceStringLoader.GetString(2050163664);
        StartPosition = FormStartPosition.CenterScreen;
        Text = ResourceStringLoader.GetString(2050163648);
        FormClosing += DownloadFormFormClosing;
        panelButtons.ResumeLayout(false);
        panelFiles.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
}
