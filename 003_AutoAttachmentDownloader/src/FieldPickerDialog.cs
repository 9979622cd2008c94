/*
 * Shows the given extractions' field names, each wrapped in braces (a field named Invoice appears
 * as {Invoice}), and returns the one chosen when the dialog closed with OK. A double-click or the
 * OK button sets DialogResult to OK, and the OK button is also the accept button, so Enter does
 * the same. GetSelectedField reads the selection only after that. The dialog never inserts the
 * text itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MailAttachmentDownloader.BaseTools.Extractions;

/// <summary>
/// Lists the rule group's extracted fields as template placeholders; the caller inserts the one
/// picked.
/// </summary>
public sealed class FieldPickerDialog : Form
{
    private readonly ListBox fieldList = new ListBox { Dock = DockStyle.Fill };

    public FieldPickerDialog(bool popLeftHandTableField, bool popRightHandTableField, List<Extraction> extractions, bool closeOnPick)
        : this(closeOnPick, extractions)
    {
    }

    public FieldPickerDialog(bool closeOnPick, List<Extraction> extractions)
    {
        Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
        // A null extraction list gives an empty list box rather than an exception.
        fieldList.Items.AddRange((extractions ?? new List<Extraction>()).Select(x => (object)("{" + x.FieldName + "}")).ToArray());
        // Setting DialogResult on a form shown with ShowDialog closes it, so a double-click picks
        // the field and confirms in one step.
        fieldList.DoubleClick += (sender, e) => { DialogResult = DialogResult.OK; };
        Controls.Add(fieldList);
        Controls.Add(ok);
        AcceptButton = ok;
        StartPosition = FormStartPosition.CenterParent;
    }

    public string GetSelectedField()
    {
        // Gives empty text when the dialog was cancelled or closed another way, or when OK came
        // with nothing selected. Otherwise it gives the braced field name, ready to insert into a
        // template.
        return DialogResult == DialogResult.OK ? (string)fieldList.SelectedItem ?? string.Empty : string.Empty;
    }
}
