/*
 * Shows a small dialog whose drop-down list holds the names of only those given rule groups that
 * match one dependency type, with label texts chosen by that type. The OK and Cancel buttons close
 * the dialog through DialogResult, after which the caller reads the chosen name from
 * GetSelectedGroup.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using MailAttachmentDownloader.BaseTools.Rules;

#pragma warning disable 1591

public sealed class RuleGroupPicker : Form {
	private IContainer components;
	private ComboBox cboGroupSelection;
	private Button btnOk;
	private Button btnCancel;
	private Label lblGroupSelection;
	private Label lblDescription;


	public RuleGroupPicker( string title, List<RuleGroup> groups, RuleGroup.DependencyType dependencyType ) {
		InitializeComponent();

		// This is set after InitializeComponent, so the caller's title replaces the resource title
		// assigned there.
		Text = title;
		cboGroupSelection.Items.AddRange(groups.Where(g => g.RuleGroupDependency == dependencyType).Select(g => g.GroupName).ToArray());

		if (dependencyType == RuleGroup.DependencyType.RuleDependsOnGroup) {
			lblGroupSelection.Text = ResourceStringLoader.GetString(2050118962);
			lblDescription.Text = ResourceStringLoader.GetString(2050118952);
		} else if (dependencyType == RuleGroup.DependencyType.GroupDependsOnRule) {
			lblGroupSelection.Text = ResourceStringLoader.GetString(2050118976);
			lblDescription.Text = ResourceStringLoader.GetString(2050118847);
		} else {
			lblDescription.Text = string.Empty;
		}
	}

	/// <summary>
	/// Returns null when nothing was picked, which also covers an empty list when no group has the
	/// requested dependency type.
	/// </summary>
	public string GetSelectedGroup() {
		if (cboGroupSelection.SelectedItem != null) {
			return cboGroupSelection.SelectedItem.ToString();
		}
		return null;
	}

	protected override void Dispose(bool disposing) {
		if (disposing && (components != null)) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		cboGroupSelection = new System.Windows.Forms.ComboBox();
		btnOk = new System.Windows.Forms.Button();
		btnCancel = new System.Windows.Forms.Button();
		lblGroupSelection = new System.Windows.Forms.Label();
		lblDescription = new System.Windows.Forms.Label();
		this.SuspendLayout();
		cboGroupSelection.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
		cboGroupSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		cboGroupSelection.FormattingEnabled = true;
		cboGroupSelection.Location = new System.Drawing.Point(142, 15);
		cboGroupSelection.Name = ResourceStringLoader.GetString(2050118868);
		cboGroupSelection.Size = new System.Drawing.Size(368, 21);
		cboGroupSelection.TabIndex = 0;
		btnOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
		btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
		btnOk.Location = new System.Drawing.Point(435, 54);
		btnOk.Name = ResourceStringLoader.GetString(2050173916);
		btnOk.Size = new System.Drawing.Size(75, 23);
		btnOk.TabIndex = 1;
		btnOk.Text = ResourceStringLoader.GetString(2050172459);
		btnOk.UseVisualStyleBackColor = true;
		btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
		btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		btnCancel.Location = new System.Drawing.Point(354, 54);
		btnCancel.Name = ResourceStringLoader.GetString(2050173903);
		btnCancel.Size = new System.Drawing.Size(75, 23);
		btnCancel.TabIndex = 2;
		btnCancel.Text = ResourceStringLoader.GetString(2050172615);
		btnCancel.UseVisualStyleBackColor = true;
		lblGroupSelection.AutoSize = true;
		lblGroupSelection.Location = new System.Drawing.Point(12, 18);
		lblGroupSelection.Name = ResourceStringLoader.GetString(2050118863);
		lblGroupSelection.Size = new System.Drawing.Size(84, 13);
		lblGroupSelection.TabIndex = 3;
		lblGroupSelection.Text = ResourceStringLoader.GetString(2050118718);
		lblDescription.AutoSize = true;
		lblDescription.Location = new System.Drawing.Point(12, 54);
		lblDescription.Name = ResourceStringLoader.GetString(2050118675);
		lblDescription.Size = new System.Drawing.Size(164, 26);
		lblDescription.TabIndex = 4;
		lblDescription.Text = ResourceStringLoader.GetString(2050118659);
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(522, 93);
		this.Controls.Add(lblDescription);
		this.Controls.Add(lblGroupSelection);
		this.Controls.Add(btnCancel);
		this.Controls.Add(btnOk);
		this.Controls.Add(cboGroupSelection);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
		this.MaximumSize = new System.Drawing.Size(1200, 127);
		this.MinimumSize = new System.Drawing.Size(360, 127);
		this.Name = ResourceStringLoader.GetString(2050118734);
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = ResourceStringLoader.GetString(2050119587);
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
