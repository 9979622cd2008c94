/*
 * Declares the state of the sealed MainForm window: the search settings, the include and exclude
 * RuleGroup pair, the selected extensions, a SettingsManager, license data, last-run metrics and
 * the filter and action view models, followed by the WinForms controls and components the window
 * shows. The class is partial, so every part of MainForm shares these fields, and nothing here
 * runs any logic. Only selectedExtensions and settingsManager are created when the form is
 * constructed. Every other field starts at its type's default value, which is null, false or the
 * default EditMode. Reading a member of one still holding null throws NullReferenceException.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using AutoAttachmentDownloader;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Rules;

public sealed partial class MainForm : Form {
    #region Fields

    /// <summary>
    ///     Holds the search setting for the software
    /// </summary>
    private AdvancedSearchSettings advancedSearchSettings;

    /// <summary>
    /// Has no initializer, so it starts at the default value of EditMode.
    /// </summary>
    private EditMode searchFilterState;

    /// <summary>
    /// Starts as null, so code that treats it as a path has to handle the case where nothing has
    /// been stored yet.
    /// </summary>
    private string lastPath;

    /// <summary>
    /// Pairs with excludeRuleGroup below; both are RuleGroup fields with no initializer, so both
    /// are null until something assigns them.
    /// </summary>
    private RuleGroup includeRuleGroup;

    /// <summary>
    ///     Holds the exclusions for the email search
    /// </summary>
    private RuleGroup excludeRuleGroup;

    /// <summary>
    /// Created empty along with the form, so it is not null at construction and its Count is 0
    /// until entries are added; assigning a new value to the field drops this guarantee.
    /// </summary>
    private List<string> selectedExtensions = new List<string>();

    /// <summary>
    ///     Holds the settings of the executable
    /// </summary>
    private SettingsManager settingsManager = new SettingsManager();

    /// <summary>
    /// Starts false, since bool fields default to false and no initializer is given.
    /// </summary>
    private bool isDirty;

    /// <summary>
    /// Starts as null, as does lastRunMetrics below; neither has an initializer.
    /// </summary>
    private LicenseData licenseData;

    /// <summary>
    /// A view object to manage filters
    /// </summary>
    private RuleFilterViewModel filterViewModel;

    /// <summary>
    /// A view object to manage actions
    /// </summary>
    private RuleActionViewModel actionViewModel;

    private LastRunMetrics lastRunMetrics;

    /// <summary>
    /// Set to null explicitly, which matches the default value; the node does not exist until some
    /// code creates or assigns one.
    /// </summary>
    private TreeNode rulesRootNode = null;

    /// <summary>
    /// Also null at first; a WinForms TreeNode can belong to only one TreeView at a time, so the
    /// same node object cannot be added to two trees.
    /// </summary>
    private TreeNode actionsRootNode = null;

    /// <summary>
    ///     The designer container
    /// </summary>
    private IContainer components = null;

    /// <summary>
    /// The fields from here on are WinForms controls and components; most are known only by a type
    /// and a number, and these declarations set none of their text, layout or events.
    /// </summary>
    private TextBox textBox01;

    private TextBox textBox02;

    private TextBox textBox03;

    private TextBox textBox04;

    private TextBox textBox05;

    private CheckBox checkBox01;

    private CheckBox checkBox02;

    private CheckBox checkBox03;

    private CheckBox checkBox04;

    private CheckBox checkBox05;

    private DateTimePicker dateTimePicker01;

    private CheckBox checkBox06;

    private CheckBox checkBox07;

    private DateTimePicker dateTimePicker02;

    private Label label01;

    private TextBox reportTextBox;

    private Button button01;

    private Button button02;

    private GroupBox groupBox01;

    private CheckBox checkBox08;

    private CheckBox checkBox09;

    private CheckBox checkBox10;

    private TextBox textBox07;

    private CheckBox checkBox11;

    private CheckBox checkBox12;

    private GroupBox groupBox02;

    private Label label02;

    private TextBox textBox08;

    private Button button03;

    private Button button04;

    private Label label03;

    private TextBox textBox09;

    /// <summary>
    /// FolderBrowserDialog is a component, not a control, so it is not laid out on the form and
    /// shows only when its ShowDialog method is called.
    /// </summary>
    private FolderBrowserDialog folderBrowser;

    private TextBox textBox10;

    private Label label04;

    private Label label05;

    private Label label06;

    private Button button05;

    private TextBox textBox11;

    private CheckBox checkBox13;

    private GroupBox groupBox03;

    private Button button06;

    private Button button07;

    private Label label07;

    private Label label08;

    private Button button08;

    /// <summary>
    /// One of three TabControls declared here, with tabControl02 and tabControl03; a TabPage has at
    /// most one parent at a time, so each TabPage field can sit in only one of them.
    /// </summary>
    private TabControl mainTabs;

    private TabPage tabPage01;

    private TabPage tabPage02;

    /// <summary>
    /// A SplitContainer has two panels with a movable splitter between them, like mainSplitter
    /// declared further down.
    /// </summary>
    private SplitContainer sideSplitter;

    private GroupBox groupBox04;

    private Label label09;

    private Button button09;

    private Label label10;

    private TextBox textBox12;

    private Label label11;

    private TextBox textBox13;

    private Label label12;

    private TextBox textBox14;

    private Label label13;

    private Button button10;

    private Button button11;

    private Button button12;

    private Button button13;

    private Button button14;

    private Button button15;

    private Button button16;

    private Button button17;

    private TabPage tabPage03;

    private ComboBox comboBox01;

    private TabPage tabPage04;

    private ComboBox columnComboBox;

    private Label label14;

    private Label label15;

    private Label label16;

    private CheckBox checkBox14;

    private Button button18;

    private Label label17;

    private Label label18;

    private CheckBox checkBox15;

    private TabPage tabPage05;

    private Label label19;

    private TextBox folderPathBox;

    private Button button19;

    private Button button20;

    private TabPage tabPage06;

    private Button button21;

    private Label label20;

    private TextBox prependTextBox;

    private Label label21;

    private TextBox textBox17;

    private TabPage tabPage07;

    private GroupBox groupBox05;

    private CheckBox checkBox16;

    private Button button22;

    private Button button23;

    private CheckBox checkBox17;

    private TextBox prependFormatBox;

    private TabPage tabPage08;

    private CheckBox checkBox18;

    private CheckBox checkBox19;

    /// <summary>
    /// A RichTextBox can hold formatted text, unlike a TextBox; its Text property returns only the
    /// plain characters without the formatting.
    /// </summary>
    private RichTextBox richTextBox01;

    private Label label22;

    private CheckBox checkBox20;

    private TabPage tabPage09;

    private ComboBox comboBox03;

    private Label label23;

    private Label label24;

    private RichTextBox richTextBox02;

    private ComboBox comboBox04;

    private Label label25;

    private Button button24;

    private Button button25;

    private Button button26;

    private TabPage tabPage10;

    private TabPage tabPage11;

    private Label label26;

    /// <summary>
    /// Typed as SecureTextBox from the SecurePasswordTextBox namespace rather than as a standard
    /// WinForms TextBox.
    /// </summary>
    private SecurePasswordTextBox.SecureTextBox secureTextBox01;

    private Label label27;

    private TextBox textBox19;

    private Label label28;

    private CheckBox checkBox21;

    private ComboBox comboBox05;

    private Label label29;

    private Label label30;

    private TextBox textBox20;

    private TextBox textBox21;

    private Button button27;

    private Button button28;

    private Button button29;

    /// <summary>
    /// The only ListView declared in this class; the four ColumnHeader fields after it are the kind
    /// of object a ListView holds in its Columns collection.
    /// </summary>
    private ListView listView01;

    private ColumnHeader columnHeader01;

    private ColumnHeader columnHeader02;

    private ColumnHeader columnHeader03;

    private ColumnHeader columnHeader04;

    private CheckBox checkBox22;

    private TabPage tabPage12;

    private Button button30;

    private Label label31;

    private TextBox printerNameBox;

    private TreeView treeView01;

    private TabControl tabControl02;

    private TabPage tabPage13;

    private TabPage tabPage14;

    private TabPage tabPage15;

    private GroupBox groupBox06;

    /// <summary>
    /// A SplitButton from the wyDay.Controls library rather than a standard WinForms Button;
    /// splitButton02 is the other field of this type.
    /// </summary>
    private wyDay.Controls.SplitButton menuSplitButton;

    private TabPage tabPage16;

    private TabPage tabPage17;

    private TabPage tabPage18;

    private TabPage tabPage19;

    private TabPage tabPage20;

    private TabPage tabPage21;

    private TabPage tabPage22;

    private TabPage tabPage23;

    private SplitContainer mainSplitter;

    private Button button31;

    private Panel panel01;

    private TabPage tabPage24;

    private TextBox textBox23;

    private Label label32;

    private Label label33;

    private ComboBox comboBox06;

    private Label label34;

    private Label label35;

    private TextBox textBox24;

    private Label label36;

    private TextBox textBox25;

    private Label label37;

    private Button button32;

    private Button button33;

    private CheckBox checkBox23;

    private TabPage tabPage25;

    private Button button34;

    private TextBox textBox26;

    private Label label38;

    private ComboBox comboBox07;

    private CheckBox checkBox24;

    private Label label39;

    private wyDay.Controls.SplitButton splitButton02;

    private TreeView ruleTree;

    private Button button35;

    private Button button36;

    private Button button37;

    private Panel panel02;

    private Label label40;

    private Label label41;

    private TabPage tabPage26;

    private Label label42;

    /// <summary>
    /// A NumericUpDown holds a decimal Value kept between its Minimum and Maximum, which default to
    /// 0 and 100 unless set.
    /// </summary>
    private NumericUpDown numericUpDown01;

    private ComboBox comboBox08;

    private ComboBox comboBox09;

    private TabPage tabPage27;

    private Label label43;

    private ComboBox comboBox10;

    private Label label44;

    private Label label45;

    private Label label46;

    private TextBox textBox27;

    private TextBox textBox28;

    private Button button38;

    private TextBox textBox29;

    private RichTextBox noteRichTextBox;

    private Label label47;

    private TextBox textBox30;

    private Label label48;

    private Label label49;

    private ComboBox comboBox11;

    private Label label50;

    private TextBox textBox31;

    private ComboBox comboBox12;

    private RichTextBox richTextBox04;

    private CheckBox checkBox25;

    private TabPage actionsTabPage;

    private ComboBox comboBox13;

    private Label label51;

    private Button button39;

    private TextBox csvPathBox;

    private Label label52;

    /// <summary>
    /// A CheckedListBox keeps its checked entries in a separate CheckedItems collection next to
    /// Items, so checked state is read from there rather than from Items.
    /// </summary>
    private CheckedListBox checkedListBox01;

    private Label label53;

    private ComboBox comboBox14;

    private Label label54;

    private ComboBox comboBox15;

    private Label label55;

    private Label label56;

    private ComboBox comboBox16;

    private TabPage tabPage29;

    private Button button40;

    private Label label57;

    private ComboBox comboBox17;

    private TextBox textBox33;

    private Label label58;

    private CheckBox checkBox26;

    private TabPage tabPage30;

    private Button button41;

    private Label label59;

    private ComboBox comboBox18;

    private TextBox textBox34;

    private Label label60;

    private Button button42;

    private RichTextBox richTextBox05;

    private TextBox fieldNameBox;

    private TabControl tabControl03;

    private TabPage tabPage31;

    private TabPage tabPage32;

    private Label label61;

    private Label label62;

    private NumericUpDown columnStartInput;

    private Label label63;

    private NumericUpDown numericUpDown03;

    private CheckBox checkBox27;

    private Button button43;

    private Button button44;

    private TabPage tabPage33;

    private Button button45;

    private TextBox headerTextBox;

    private Label label64;

    private Label label65;

    private ComboBox comboBox19;

    private TabPage tabPage34;

    private TextBox pathPatternBox;

    private Label label66;

    private Button button46;

    private Label label67;

    private TabPage tabPage35;

    private Label label68;

    private NumericUpDown numericUpDown04;

    private NumericUpDown numericUpDown05;

    private CheckBox checkBox28;

    private CheckBox checkBox29;

    private Button button47;

    private TextBox footerTextBox;

    private Label label69;

    private CheckBox checkBox30;

    private TabPage tabPage36;

    private Label label70;

    private TabPage tabPage37;

    private Button button48;

    private RichTextBox richTextBox06;

    private Label label71;

    private ComboBox comboBox20;

    private Label label72;

    private ComboBox comboBox21;

    private Label label73;

    private Button button49;

    /// <summary>
    /// A ToolTip is a component, not a control; it attaches hint text to other controls through its
    /// SetToolTip method and is not placed on the form itself.
    /// </summary>
    private ToolTip toolTip01;

    private CheckBox checkBox31;

    private TabPage tabPage38;

    private NumericUpDown numericUpDown06;

    private Label label74;

    private CheckBox checkBox32;

    private TabPage tabPage39;

    private RichTextBox richTextBox07;

    private Label label75;

    private Label label76;

    private TextBox textBox39;

    private TextBox textBox40;

    private TextBox searchTextBox;

    private Label label77;

    private CheckBox checkBox33;

    private Label label78;

    private TextBox textBox42;

    private TabPage tabPage40;

    private Label label79;

    private CheckBox checkBox34;

    private RichTextBox richTextBox08;

    private TabPage tabPage41;

    private Label label80;

    private TextBox textBox43;

    private Label label81;

    /// <summary>
    /// Three RadioButtons; WinForms makes RadioButtons exclude each other only among siblings in
    /// the same parent container, so which of these turn each other off depends on where they are
    /// placed.
    /// </summary>
    private RadioButton radioButton01;

    private RadioButton radioButton02;

    private RadioButton radioButton03;

    private TextBox textBox44;

    private CheckBox checkBox35;

    private Button button50;

    private Label label82;

    private TextBox textBox45;

    private CheckBox checkBox36;

    private CheckBox checkBox37;

    private Button button51;

    private TextBox sampleTextBox;

    private Label label83;

    private Button button52;

    private Button button53;

    private Button button54;

    private TabPage tabPage42;

    private Button button55;

    private Button button56;

    private Button button57;

    private Label label84;

    private TextBox textBox47;

    /// <summary>
    /// Like the other NumericUpDown fields, its Value is a decimal, so code that needs an integer
    /// from it has to convert.
    /// </summary>
    private NumericUpDown numericUpDown07;

    private Label label85;

    private NumericUpDown numericUpDown08;

    private Label label86;

    private Label label87;

    private Label label88;

    private Button button58;

    private Button button59;

    private Button button60;

    private ComboBox comboBox22;

    private TabPage tabPage43;

    private Label label89;

    private ComboBox comboBox23;

    private Label label90;

    private TabPage tabPage44;

    private Label label91;

    private Label label92;

    private ComboBox comboBox24;

    private Label label93;

    private Label label94;

    private ComboBox comboBox25;

    private Label label95;

    private ComboBox comboBox26;

    private Label label96;

    private TabPage tabPage45;

    private TextBox ocrPatternBox;

    private Label label97;

    private Label label98;

    private Label label99;

    private Label label100;

    private ComboBox comboBox27;

    private Button button61;

    private Button button62;

    private Button button63;

    private Button button64;

    private Label label101;

    private TextBox textBox49;

    private Button button65;

    private Button button66;

    private TextBox textBox50;

    private Label label102;

    private Button button67;

    private Button button68;

    private TabPage tabPage46;

    private TextBox textBox51;

    private Label label103;

    private CheckBox checkBox38;

    private RichTextBox richTextBox09;

    private Label label104;

    private Label label105;

    private TextBox textBox52;

    private TextBox textBox53;

    private Button button69;

    private Button button70;

    #endregion
}
