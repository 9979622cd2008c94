/*
 * Drives a WinForms tree editor for one rule group, with email-rule filters under a filters root
 * node, extractions under an extractions root node, and an optional file type filter node. Every
 * tree node is registered in m_nodeMapping with a TabLoader that holds the node, its tab page, its
 * model object, a load delegate (model to controls) and a show delegate (controls to model, plus a
 * refresh of the node label). When the selection changes, UpdateFiltersModel runs the old node's
 * show delegate to save it, swaps in the new node's tab page and runs its load delegate. Adding or
 * removing a rule or extraction changes both the tree and the edited RuleGroup. Editor controls
 * are shared by all nodes of a kind, so their change events always save into whichever node is
 * currently selected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AutoAttachmentDownloader.Properties;
using log4net;
using MailAttachmentDownloader;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Properties;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloaderApi;

namespace AutoAttachmentDownloader
{
    public partial class RuleFilterViewModel
    {
        #region Members

        /// <summary>
        /// Logger used by the copy handler to record exceptions at debug level instead of showing
        /// them.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (RuleFilterViewModel));

        /// <summary>
        /// Bundle of every control this class touches: the tree view AvailableFilterOptions, the
        /// tab control FilterOptionDetails, the tab pages and the editor boxes. All reads and
        /// writes of the UI go through it.
        /// </summary>
        private readonly ControlBindings m_components;

        /// <summary>
        /// Resource string used as both the key and the text of the single file type filter node.
        /// AddFilterFileTypesNode looks the node up by this key, and RemoveSelectedCriteria
        /// recognises it by comparing node Text with it.
        /// </summary>
        private readonly string FileTypeTreeNodeName = ResourceStringLoader.GetString(2050116485);

        /// <summary>
        /// Registry from tree node to TabLoader. Model, tab page, load and save behaviour are all
        /// resolved through it, so a node added without a mapping has no model, no tab and does
        /// nothing when edited.
        /// </summary>
        private readonly RuleFilterOptionsDetails m_nodeMapping = new RuleFilterOptionsDetails();

        /// <summary>
        /// Controls already wired to OnControlValueChanged. Many nodes reuse the same editor
        /// control, and this set makes sure each control is subscribed once, not once per node.
        /// </summary>
        private readonly HashSet<Control> m_textChangedEventHandlers = new HashSet<Control>();

        /// <summary>
        /// Node whose values are currently in the editor controls. UpdateFiltersModel saves into
        /// this node's model before it moves to a new one.
        /// </summary>
        private TreeNode m_currentlySelectedTreeNode;

        /// <summary>
        /// Root under which extraction nodes are created. Paste only accepts an extraction when
        /// this node itself is selected.
        /// </summary>
        private TreeNode m_extractionsTreeNode;
        /// <summary>
        /// Empty-state child of the extractions root. It is removed when an extraction node is
        /// added and recreated by RemoveSelectedCriteria when the root has no children left.
        /// </summary>
        private TreeNode m_extractionPlaceholderNode;

        /// <summary>
        /// Root of the email rule tree. Rules placed directly under it go into the group's
        /// RegexRulesList, and deeper rules go into their parent rule's SubRules.
        /// </summary>
        private TreeNode m_filtersTreeNode;

        /// <summary>
        /// Empty-state child of the filters root. AddEmailRule treats a target equal to this node
        /// as the root itself.
        /// </summary>
        private TreeNode m_noRuleFiltersPlaceholderNode;

        /// <summary>
        /// Rule captured by the copy handler. Paste inserts a deep copy, so this object stays
        /// unchanged and can be pasted again.
        /// </summary>
        public EMailRule m_copiedRule;

        /// <summary>
        /// Extraction captured by the copy handler. It is pasted as a deep copy in the same way as
        /// m_copiedRule.
        /// </summary>
        public Extraction m_copiedExtraction;

        /// <summary>
        /// Rule group being edited. The add and remove methods change its RegexRulesList,
        /// Extractions, DownloadFileType and DownloadFileTypeOtherList directly.
        /// </summary>
        private readonly RuleGroup m_editRuleGroup;
        private LicenseData m_licData;

        /// <summary>
        /// Tooltip on the extraction test result box, so a long result or error text can be read in
        /// full.
        /// </summary>
        private ToolTip m_regexToolTip = new ToolTip();

        /// <summary>
        /// Settings source for DoNotShowRuleFilterWarning. It may be null; AddEmailRule then skips
        /// the misplacement warning and silently moves the rule to the root.
        /// </summary>
        private SettingsManager m_settingsManager;

        /// <summary>
        /// Context menu entry for pasting an extraction.
        /// </summary>
        private ToolStripMenuItem m_pasteExtractionsToolStripMenuItem;

        /// <summary>
        /// Context menu entry for pasting a rule filter.
        /// </summary>
        private ToolStripMenuItem m_pasteRuleFilterToolStripMenuItem;

        #endregion

        /// <summary>
        /// Stores the dependencies and then sets up the copy and paste menus. The tree root nodes
        /// are not set here, so they must be assigned before any load or add method runs.
        /// </summary>
        public RuleFilterViewModel(SettingsManager settingsManager, LicenseData licData, RuleGroup editRuleGroup,
            ControlBindings components)
        {
            m_settingsManager = settingsManager;
            m_licData = licData;
            this.m_components = components;
            m_editRuleGroup = editRuleGroup;

            // Runs after every field above has been assigned.
            InitCopyPasteMenus();
        }

        /// <summary>
        /// Copies the model of the selected node. A node's model is one object, so at most one of
        /// the two fields ends up non-null. If the node has neither a rule nor an extraction, both
        /// fields are null and a message is shown.
        /// </summary>
        private void OnCopyRuleFilterToolStripItemClick(object s, EventArgs t)
        {
            try
            {
                // Both fields are overwritten on each copy. Copying a rule therefore drops a
                // previously copied extraction, and the reverse, so a later paste acts on only one
                // kind.
                m_copiedRule = GetSelectedRule();
                m_copiedExtraction = GetSelectedExtraction();

                if (m_copiedRule == null && m_copiedExtraction == null)
                {
                    MessageBox.Show(Resources.cannotPasteIntoEmptyRuleTemplate);
                    return;
                }
            }
            catch (Exception ex)
            {
                log.Debug(Resources.qjtQJNqJ3DNxyJgzGjC1cg__, ex);
            }
        }

        /// <summary>
        /// Pastes the copied rule or extraction at the selected node. A rule is accepted only by
        /// the filters root or an And/Or operator rule. An extraction is accepted only by the
        /// extractions root. Each paste inserts a serialized deep copy.
        /// </summary>
        private void OnPasteRuleFilterToolStripItemClick(object s, EventArgs t)
        {
            // Model of the node currently selected as the paste target, not the clipboard rule; it
            // is null when the selection is not a rule node.
            EMailRule copiedEmailRule = GetSelectedRule();
            // True when the target is the filters root or any rule node. It only decides whether a
            // refused rule paste gets a message; for an extraction node the paste is skipped
            // without one.
            bool hasValidEmailSelected = m_components.AvailableFilterOptions.SelectedNode == m_filtersTreeNode ||
                                            copiedEmailRule != null;
            // Only the root or an operator can take children. Example: pasting onto a From rule
            // gives hasValidEmailSelected true and canAddSubRuleToParent false, so the
            // incompatible-node message is shown.
            bool canAddSubRuleToParent = m_components.AvailableFilterOptions.SelectedNode == m_filtersTreeNode ||
                ((copiedEmailRule != null &&
                 (copiedEmailRule.FilterType == RuleFilterType.AndOperator ||
                    copiedEmailRule.FilterType == RuleFilterType.OrOperator)));

            if (m_copiedRule != null)
            {
                if (canAddSubRuleToParent)
                {
                    // Round-trips the clipboard rule through a byte array, so the pasted rule and
                    // all its sub-rules form a new object graph. Editing the pasted node cannot
                    // change the clipboard copy or earlier pastes.
                    var copyOfCopiedRule = (EMailRule)ByteUtils.ByteArrayToObject(ByteUtils.ObjectToByteArray(m_copiedRule));
                    // AddEmailRule adds the copy to the model, builds its nodes with any children,
                    // and selects it.
                    AddEmailRule(copyOfCopiedRule, m_components.AvailableFilterOptions.SelectedNode);
                }
                else if (hasValidEmailSelected)
                {
                    MessageBox.Show(Resources.cannotPasteChildRuleIntoIncompatibleRuleNode);
                }
            }

            Extraction extraction = GetSelectedExtraction();
            // Only the extractions root counts as a target. Selecting an existing extraction node
            // makes the paste show the improper-node message.
            bool canAddExtractionToParent = m_components.AvailableFilterOptions.SelectedNode == m_extractionsTreeNode;

            if (m_copiedExtraction != null)
            {
                if (canAddExtractionToParent)
                {
                    // Same byte-array deep copy. The copy keeps the source FieldName, so the new
                    // node gets the same key and label as the one copied.
                    var copyOfCopiedExtraction = (Extraction) ByteUtils.ByteArrayToObject(ByteUtils.ObjectToByteArray(m_copiedExtraction));
                    AddExtraction(copyOfCopiedExtraction, m_components.AvailableFilterOptions.SelectedNode);
                }
                else
                {
                    MessageBox.Show(Resources.cannotPasteExtractionInImproperNode);
                }
            }
        }

        /// <summary>
        /// Empties the detail tab control, so that only the page of the node being shown is present
        /// afterwards.
        /// </summary>
        private void ResetTabControls()
        {
            foreach (TabPage tabPage in m_components.FilterOptionDetails.TabPages)
            {
                m_components.FilterOptionDetails.TabPages.Remove(tabPage);
            }
        }

        /// <summary>
        /// Builds tree nodes for a group's top-level rules under the filters root, with nested
        /// rules added recursively for operators. The model lists are not changed, because these
        /// rules already belong to the group.
        /// </summary>
        public void loadEmailRules(RuleGroup ruleGroup)
        {
            AddEMailRulesRecuriveHelper(ruleGroup.RegexRulesList, m_filtersTreeNode);
        }

        /// <summary>
        /// Builds nodes for a group's extractions under the extractions root without appending them
        /// to m_editRuleGroup again.
        /// </summary>
        public void loadExtractions(RuleGroup ruleGroup)
        {
            AddExtractionRecursiveHelper(ruleGroup.Extractions, m_extractionsTreeNode);
        }

        /// <summary>
        /// A null list adds nothing. Types are matched exactly, so an object whose type derives
        /// from StandardExtraction or AdvancedExtraction gets no node.
        /// </summary>
        private void AddExtractionRecursiveHelper(List<Extraction> extractions, TreeNode parent)
        {
            if (extractions == null)
            {
                return;
            }

            foreach (Extraction extraction in extractions)
            {
                // The cast selects the typed overload at compile time, and that overload only
                // builds the node. Calling the Extraction overload here would append the
                // extraction to the group's list a second time.
                if (extraction.GetType() == typeof (StandardExtraction))
                {
                    AddExtraction((StandardExtraction) extraction, parent);
                }
                else if (extraction.GetType() == typeof (AdvancedExtraction))
                {
                    AddExtraction((AdvancedExtraction) extraction, parent);
                }
            }
        }

        /// <summary>
        /// Null means no rules. Each rule goes through AddEMailRule, which recurses into operator
        /// sub-rules.
        /// </summary>
        private void AddEMailRulesRecuriveHelper(List<EMailRule> emailRules, TreeNode parent)
        {
            if (emailRules == null)
            {
                return;
            }

            foreach (EMailRule emailRule in emailRules)
            {
                // Uses the tree-only builder, not AddEmailRule, because loaded rules and nested
                // sub-rules are already in the model. The other method would add them again and
                // could show placement warnings.
                AddEMailRule(emailRule, parent);
            }
        }

        /// <summary>
        /// Adds the single file type filter node under the filters root and returns it. It returns
        /// null when that node already exists, so the caller does not select it again. The node's
        /// TabLoader uses this view model as its model and has empty delegates. File type
        /// checkboxes are saved by SaveFileTypeFromUI, not by selection changes.
        /// </summary>
        public TreeNode AddFilterFileTypesNode()
        {
            try
            {
                // The lookup is by node key. Any exception from the lookup is caught and the
                // method goes on to add the node.
                if (m_filtersTreeNode.Nodes[FileTypeTreeNodeName] != null)
                {
                    return null;
                }
            }
            catch (Exception e)
            {
            }

            // remove the "no data" option
            m_noRuleFiltersPlaceholderNode.Remove();

            // add new "File Type Filter" node
            TreeNode fileTypeTreeNode = m_filtersTreeNode.Nodes.Add(FileTypeTreeNodeName, FileTypeTreeNodeName);
            // The node is checked before it is styled, while the mapping below is added without a
            // check.
            if (fileTypeTreeNode != null)
            {
                // The image keys must match entries in the tree view's image list.
                fileTypeTreeNode.ImageKey = fileTypeTreeNode.SelectedImageKey = @"page_attach.png";
            }

            // add element that creates the UI
            m_nodeMapping.AddNodeMappings(fileTypeTreeNode,
                new TabLoader(fileTypeTreeNode,
                    this.m_components.TabPageFileTypeFilter,
                    this, delegate { },
                    delegate { }));

            // Returned so the click handler can select the node and show its tab.
            return fileTypeTreeNode;
        }

        /// <summary>
        /// Creates the filters empty-state node. The field is replaced each time, and AddNodeToTree
        /// and AddFilterFileTypesNode remove that node when real content arrives.
        /// </summary>
        private void AddTreeViewNodeForRemovingRules()
        {
            // add placeholder
            m_noRuleFiltersPlaceholderNode = m_filtersTreeNode.Nodes.Add(Resources.noFilterSpecifiedYet);
            // The selected image is set to the same key, so the icon does not change when the node
            // is selected.
            m_noRuleFiltersPlaceholderNode.SelectedImageKey = m_noRuleFiltersPlaceholderNode.ImageKey = @"delete_file16.png";
        }

        /// <summary>
        /// Creates the extractions empty-state node, the counterpart of
        /// AddTreeViewNodeForRemovingRules.
        /// </summary>
        private void AddTreeViewNodeForNoExtractions()
        {
            // add placeholder
            m_extractionPlaceholderNode = m_extractionsTreeNode.Nodes.Add(Resources.noExtractionSpecifiedYet);
            // Same icon for selected and unselected state.
            m_extractionPlaceholderNode.SelectedImageKey = m_extractionPlaceholderNode.ImageKey = @"delete_file16.png";
        }

        /// <summary>
        /// Entry point for new and pasted extractions. It builds the node through the typed
        /// overload, then appends the extraction to the group's Extractions. An unsupported type
        /// returns before the append, so no model entry exists without a node.
        /// </summary>
        private void AddExtraction(Extraction extraction, TreeNode parent)
        {
            if (extraction.GetType() == typeof (StandardExtraction))
            {
                AddExtraction((StandardExtraction) extraction, parent);
            }
            else if (extraction.GetType() == typeof (AdvancedExtraction))
            {
                AddExtraction((AdvancedExtraction) extraction, parent);
            }
            else
            {
                return;
            }
            // This is the only shown path that appends to Extractions. Loading uses the typed
            // overloads directly and skips it.
            m_editRuleGroup.Extractions.Add(extraction);
        }

        /// <summary>
        /// Builds a node for an advanced extraction, keyed and labelled by FieldName, on the
        /// advanced tab page. Load fills the field name, source and header boxes. Save writes them
        /// back, parses the source name into the enum and relabels the node.
        /// </summary>
        private void AddExtraction(AdvancedExtraction extraction, TreeNode parent)
        {
            // remove the "no data" extraction option
            m_extractionPlaceholderNode.Remove();

            // Add the node, but don't actually make this rule persist until the OK is hit
            TreeNode autoCreatedNewNode = parent.Nodes.Add(extraction.FieldName.ToString(), extraction.FieldName);
            // Name keeps the field name from creation time. Later renames in the save delegate
            // only change Text through UpdateRuleText.
            autoCreatedNewNode.Name = extraction.FieldName;

            // add element that creates the UI
            m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                new TabLoader(
                    autoCreatedNewNode,
                    this.m_components.ExtractionOptionsAdv,
                    extraction,
                    () =>
                    {
                        // Load delegate: copies the model into the shared advanced editor
                        // controls.
                        this.m_components.TextBoxAdvExtractionFieldName.Text = extraction.FieldName;
                        this.m_components.ComboBoxAdvExtractionSource.Text = extraction.Source.ToString();
                        // When the header is null the header box keeps whatever text it already
                        // had.
                        if (extraction.HeaderName != null)
                        {
                            this.m_components.TextBoxAdvExtractionHeaderName.Text = extraction.HeaderName;
                        }
                    },
                    () =>
                    {
                        // Save delegate: runs on selection change and, through
                        // OnControlValueChanged, on edits.
                        extraction.FieldName = this.m_components.TextBoxAdvExtractionFieldName.Text;
                        // Empty source text leaves Source unchanged. Otherwise Enum.Parse needs
                        // the exact name of an ExtractionSource member (case-sensitive) and throws
                        // for any other text.
                        if (this.m_components.ComboBoxAdvExtractionSource.Text.Length > 0)
                        {
                            extraction.Source = (ExtractionSource) Enum.Parse(typeof (ExtractionSource),
                                this.m_components.ComboBoxAdvExtractionSource.Text);
                        }
                        extraction.HeaderName = this.m_components.TextBoxAdvExtractionHeaderName.Text;
                        // The node label follows the edited field name.
                        UpdateRuleText(autoCreatedNewNode, extraction.FieldName);
                    }));

        }

        /// <summary>
        /// Builds a node for a standard extraction, with field name, pattern, replacement, source
        /// and skip-on-error flag on the standard tab page. It also wires the field name box, so
        /// typing renames the selected node at once.
        /// </summary>
        private void AddExtraction(StandardExtraction extraction, TreeNode parent)
        {
            // remove the "no data" extraction option
            m_extractionPlaceholderNode.Remove();

            // Add the node, but don't actually make this rule persist until the OK is hit
            TreeNode autoCreatedNewNode = parent.Nodes.Add(extraction.FieldName.ToString(), extraction.FieldName);
            // As with advanced extractions, Name keeps the original field name and only Text
            // follows later edits.
            autoCreatedNewNode.Name = extraction.FieldName;

            // add element that creates the UI
            autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"edit_code.png";
            // The TabLoader pairs this node with the standard tab page and with this extraction as
            // its model.
            var extractionDetails = new TabLoader(
                    autoCreatedNewNode,
                    this.m_components.ExtractionOptionsStd,
                    extraction,
                    () =>
                    {
                        // Load delegate: copies every stored value into the shared standard
                        // controls.
                        this.m_components.TextBoxStdExtractionFieldName.Text = extraction.FieldName;
                        this.m_components.TextBoxStdExtractionPattern.Text = extraction.Pattern;
                        this.m_components.TextBoxStdExtractionReplace.Text = extraction.Replacement;
                        this.m_components.ComboBoxStdExtractionSource.Text = extraction.Source.ToString();
                        // The checkbox is set directly from the bool.
                        this.m_components.CheckBoxStdExtractionSkipRuleOnError.Checked = extraction.SkipRuleOnError;

                    },
                    () =>
                    {
                        // Save delegate: writes all controls back into the extraction.
                        extraction.FieldName = this.m_components.TextBoxStdExtractionFieldName.Text;
                        extraction.Pattern = this.m_components.TextBoxStdExtractionPattern.Text;
                        extraction.Replacement = this.m_components.TextBoxStdExtractionReplace.Text;
                        // The same empty check and Enum.Parse rule as for advanced extractions.
                        if (this.m_components.ComboBoxStdExtractionSource.Text.Length > 0)
                        {
                            extraction.Source = (ExtractionSource) Enum.Parse(typeof (ExtractionSource),
                                this.m_components.ComboBoxStdExtractionSource.Text);
                        }
                        // The flag is stored as read from the checkbox.
                        extraction.SkipRuleOnError = this.m_components.CheckBoxStdExtractionSkipRuleOnError.Checked;
                        // The node label is kept equal to the field name.
                        UpdateRuleText(autoCreatedNewNode, extraction.FieldName);
                    });
            // Labels the node now, so it shows the field name before it is ever selected.
            UpdateRuleText(autoCreatedNewNode, extraction.FieldName);
            // Registers the node only after its label is set.
            m_nodeMapping.AddNodeMappings(autoCreatedNewNode, extractionDetails);

            // One subscription serves every standard extraction node. OnControlValueChanged looks
            // up the selected node when the event fires, not when it was wired.
            if (!m_textChangedEventHandlers.Contains(m_components.TextBoxStdExtractionFieldName))
            {
                m_textChangedEventHandlers.Add(m_components.TextBoxStdExtractionFieldName);
                m_components.TextBoxStdExtractionFieldName.TextChanged += OnControlValueChanged;
            }
        }


        /// <summary>
        /// Sets the label verbatim, unlike UpdateRuleDisplayText, which builds it from the node
        /// Name and a value.
        /// </summary>
        private void UpdateRuleText(TreeNode node, string text)
        {
            node.Text = text;
        }

        /// <summary>
        /// Adds a rule to both model and tree. A null target or the empty-state node means the
        /// root. A non-root target that is not an operator node, or has no mapped model, triggers a
        /// warning and then a move to the root. At the root the rule joins RegexRulesList;
        /// otherwise it joins the parent rule's SubRules. Finally the node is built and selected.
        /// </summary>
        private void AddEmailRule(EMailRule emailRuleForTreeNode, TreeNode emailFilterNode)
        {
            if (emailFilterNode == null || emailFilterNode == m_noRuleFiltersPlaceholderNode)
            {
                emailFilterNode = m_filtersTreeNode;
            }

            // The model is looked up before any move, because the warning test below needs the
            // original target's model.
            object model = m_nodeMapping.GetModelForNode(emailFilterNode);

            // Check if the parent node is a filter of any sort. If it isn't a filter
            // and it's not the filter root node, ask the user to position it somewhere else.
            bool isRootTreeNode = emailFilterNode == m_filtersTreeNode;
            // Operator nodes are named with their resource display names by AddNodeToTree, so this
            // test relies on those names containing one of these strings.
            bool parentIsFilterModel = emailFilterNode.Name.Contains(Resources.relational_operator) ||
                                       emailFilterNode.Name.Contains(@"Operator");
            // && binds tighter than ||, so this reads (not root and not operator) or (not root and
            // no model). Example: target is a From rule node, which is not root and whose name has
            // no operator text, so the warning is shown. Target is a mapped And node, so the
            // condition is false.
            if (!isRootTreeNode && !parentIsFilterModel || ((!isRootTreeNode && model == null)))
            {
                // should we warn the user?
                if (m_settingsManager != null && !m_settingsManager.DoNotShowRuleFilterWarning)
                {
                    // Answering No abandons the add with the model untouched. Answering Yes
                    // continues.
                    if (MessageBox.Show(
                        Resources.samoow0J4xOcz6zs__2lehrdit + emailFilterNode.Text +
                        Resources.DoYouWantToProceedAnywayQuestion,
                        Resources.ds7_r5ZKSlYdJG7wLE6u1A__,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation) == DialogResult.No)
                    {
                        return;
                    }

                    // After one Yes, later misplaced rules go to the root without asking again.
                    m_settingsManager.DoNotShowRuleFilterWarning = true;
                }

                // attempt to auto-correct
                emailFilterNode = m_filtersTreeNode;
                // After the move the target is always the root, so the parent model is looked up
                // again for it.
                isRootTreeNode = true;
                model = m_nodeMapping.GetModelForNode(emailFilterNode);
            }

            // Top-level rules live directly in the group's list.
            if (isRootTreeNode)
            {
                m_editRuleGroup.RegexRulesList.Add(emailRuleForTreeNode);
            }
            else
            {
                // Only an EMailRule parent can take sub-rules. An unmapped or other model shows a
                // message and nothing is added.
                if (model == null || model.GetType() != typeof (EMailRule))
                {
                    MessageBox.Show(Resources.sDoIwN7bpf0SWIo38DJ_wL__ + emailFilterNode.Text +
                                    Resources.N4pXc6z14weGEw4QOefFow__);
                    return;
                }

                var email = (EMailRule) model;
                // Operators created by the buttons start with a list, but a loaded rule may have
                // none, so one is created when first needed.
                if (email.SubRules == null)
                {
                    email.SubRules = new List<EMailRule>();
                }

                // The rule joins its parent's SubRules before its node exists under that parent's
                // node.
                email.SubRules.Add(emailRuleForTreeNode);
            }

            // Add the node, but don't actually make this rule persist until the OK is hit
            TreeNode autoCreatedNewNode = AddEMailRule(emailRuleForTreeNode, emailFilterNode);
            // The builder returns null for a null target or an unsupported filter type.
            if (autoCreatedNewNode != null)
            {
                // Makes the new rule the selected node.
                m_components.AvailableFilterOptions.SelectedNode = autoCreatedNewNode;
            }
        }

        /// <summary>
        /// Builds only the tree node, with its mapping, for one rule under the given parent. Each
        /// filter type gets its display name, icon and the helper for its tab page and controls.
        /// And/Or nodes get no tab and no-op delegates, then recurse into their sub-rules. A null
        /// parent returns null.
        /// </summary>
        private TreeNode AddEMailRule(EMailRule emailRuleForTreeNode, TreeNode emailFilterNode)
        {
            if (emailFilterNode == null)
            {
                return null;
            }

            TreeNode autoCreatedNewNode;
            switch (emailRuleForTreeNode.FilterType)
            {
                // Clone-file rules keep their value in Regex, edited through the clone options
                // text box.
                case RuleFilterType.CloneFile:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.ruleFilterType_cloneFiles);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"files.gif";
                    m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                  AddEmailRuleTextBoxHelperMapping(autoCreatedNewNode,
                                                                                   m_components.TabPageCloneFileOption,
                                                                                   emailRuleForTreeNode,
                                                                                   m_components.TextBoxCloneFileOptions));
                    break;
                // Only ImageKey is set here. The line after the switch copies it to
                // SelectedImageKey.
                case RuleFilterType.AndOperator:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_AndOperator);
                    autoCreatedNewNode.ImageKey = @"and_operator.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       new TabLoader(autoCreatedNewNode, null, emailRuleForTreeNode,
                                                                     delegate { }, delegate { }));
                    // Builds child nodes for sub-rules the operator already has. Example: a pasted
                    // And with two children produces three nodes.
                    AddEMailRulesRecuriveHelper(emailRuleForTreeNode.SubRules, autoCreatedNewNode);

                    break;
                // Same as the And case, with its own display name and icon.
                case RuleFilterType.OrOperator:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_OrOperator);
                    autoCreatedNewNode.ImageKey = @"or_operator.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       new TabLoader(autoCreatedNewNode, null, emailRuleForTreeNode,
                                                                     delegate { }, delegate { }));
                    AddEMailRulesRecuriveHelper(emailRuleForTreeNode.SubRules, autoCreatedNewNode);
                    break;
                // From, InSubject, HasAttachmentPattern, HasAttachment and HasNoAttachment all
                // store one value in Regex through a text box. They differ only in tab page,
                // control and display name.
                case RuleFilterType.From:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_From);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"rule.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleTextBoxHelperMapping(autoCreatedNewNode,
                                                                                        this.m_components.
                                                                                            TabPageFilterFrom,
                                                                                        emailRuleForTreeNode,
                                                                                        this.m_components.
                                                                                            TextBoxFilterFrom));
                    break;
                // Subject filter: the value comes from the subject text box.
                case RuleFilterType.InSubject:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_InSubject);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"rule.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleTextBoxHelperMapping(autoCreatedNewNode,
                                                                                        this.m_components.
                                                                                            TabPageFilterInSubject,
                                                                                        emailRuleForTreeNode,
                                                                                        this.m_components.
                                                                                            TextBoxFilterSubject));
                    break;
                // Attachment pattern filter: the value comes from the pattern text box.
                case RuleFilterType.HasAttachmentPattern:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_HasAttachmentPattern);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"rule.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleTextBoxHelperMapping(autoCreatedNewNode,
                                                                                        this.m_components.
                                                                                            TabPageFilterHasAttachmentPattern,
                                                                                        emailRuleForTreeNode,
                                                                                        this.m_components.
                                                                                            TextBoxFilterHasAttachmentPatternPattern));
                    break;
                // Has-attachment filter: same text box mapping on its own page.
                case RuleFilterType.HasAttachment:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_HasAttachment);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"rule.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleTextBoxHelperMapping(autoCreatedNewNode,
                                                                                        this.m_components.
                                                                                            TabPageFilterHasAttachment,
                                                                                        emailRuleForTreeNode,
                                                                                        this.m_components.
                                                                                            TextBoxFilterHasAttachment));
                    break;
                // Has-no-attachment filter: same text box mapping on its own page.
                case RuleFilterType.HasNoAttachment:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_HasNoAttachment);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"rule.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleTextBoxHelperMapping(autoCreatedNewNode,
                                                                                        this.m_components.
                                                                                            TabPageFilterHasNoAttachment,
                                                                                        emailRuleForTreeNode,
                                                                                        this.m_components.
                                                                                            TextBoxFilterHasNoAttachment));
                    break;
                // Email size uses its own helper, which stores operator, size and unit in
                // SupplementalData instead of Regex.
                case RuleFilterType.EmailSize:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_EmailSize);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"page_attach.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailSizeHelperMapping(autoCreatedNewNode,
                                                                                 emailRuleForTreeNode));
                    break;
                // GreaterThan and LessThan share the number-compare page. The bool only picks the
                // operator label the load delegate shows.
                case RuleFilterType.GreaterThan:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_GreaterThan);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"page_attach.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddNumberComparisonHelperMapping(autoCreatedNewNode,
                                                                                        emailRuleForTreeNode, true));
                    break;
                // Same page as GreaterThan, with false selecting the other operator label.
                case RuleFilterType.LessThan:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_LessThan);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"page_attach.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddNumberComparisonHelperMapping(autoCreatedNewNode,
                                                                                        emailRuleForTreeNode, false));
                    break;
                // The control is a DateTimePicker, so the shared helper parses and formats Regex
                // as a date in the invariant culture.
                case RuleFilterType.AfterDate:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_AfterDate);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = ResourceStringLoader.GetString(2050116388);
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleTextBoxHelperMapping(autoCreatedNewNode,
                                                                                        this.m_components.
                                                                                            TabPageFilterAfterDate,
                                                                                        emailRuleForTreeNode,
                                                                                        this.m_components.
                                                                                            DateTimePickerAfterDateOption));
                    break;
                // Same date handling as AfterDate, on the before-date page and picker.
                case RuleFilterType.BeforeDate:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_BeforeDate);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = ResourceStringLoader.GetString(2050116388);
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleTextBoxHelperMapping(autoCreatedNewNode,
                                                                                        this.m_components.
                                                                                            TabPageFilterBeforeDate,
                                                                                        emailRuleForTreeNode,
                                                                                        this.m_components.
                                                                                            DateTimePickerBeforeDateOption));
                    break;
                // Unread attachment filter: a plain text box mapping.
                case RuleFilterType.HasUnreadAttachment:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, Resources.RuleFilterType_HasUnreadAttachment);
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = @"page_attach.png";
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleTextBoxHelperMapping(autoCreatedNewNode,
                                                                                        this.m_components.
                                                                                            TabPageFilterHasUnreadAttachment,
                                                                                        emailRuleForTreeNode,
                                                                                        this.m_components.
                                                                                            TextBoxFilterHasUnreadAttachment));
                    break;
                // SizeEqualTo, SizeGreaterThan and SizeLessThan share one page, size box and units
                // combo. The display string is also passed as display metadata, so the load writes
                // it into the units combo's text.
                case RuleFilterType.SizeEqualTo:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, ResourceStringLoader.GetString(2050117755));
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = ResourceStringLoader.GetString(2050116424);
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleBoxAndComboBoxHelperMapping(autoCreatedNewNode,
                                                                                               this.m_components.
                                                                                                   TabPageFilterGreaterThanEquals,
                                                                                               emailRuleForTreeNode,
                                                                                               this.m_components.
                                                                                                   TextBoxFilterEmailSize,
                                                                                               this.m_components.
                                                                                                   ComboBoxEmailSizeUnits,
                                                                                               ResourceStringLoader.GetString(2050117755)));
                    break;
                // Differs from SizeEqualTo only in the display string.
                case RuleFilterType.SizeGreaterThan:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, ResourceStringLoader.GetString(2050117740));
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = ResourceStringLoader.GetString(2050116424);
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleBoxAndComboBoxHelperMapping(autoCreatedNewNode,
                                                                                               this.m_components.
                                                                                                   TabPageFilterGreaterThanEquals,
                                                                                               emailRuleForTreeNode,
                                                                                               this.m_components.
                                                                                                   TextBoxFilterEmailSize,
                                                                                               this.m_components.
                                                                                                   ComboBoxEmailSizeUnits,
                                                                                               ResourceStringLoader.GetString(2050117740)));
                    break;
                // Differs from SizeEqualTo only in the display string.
                case RuleFilterType.SizeLessThan:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, ResourceStringLoader.GetString(2050117702));
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = ResourceStringLoader.GetString(2050116424);
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleBoxAndComboBoxHelperMapping(autoCreatedNewNode,
                                                                                               this.m_components.
                                                                                                   TabPageFilterGreaterThanEquals,
                                                                                               emailRuleForTreeNode,
                                                                                               this.m_components.
                                                                                                   TextBoxFilterEmailSize,
                                                                                               this.m_components.
                                                                                                   ComboBoxEmailSizeUnits,
                                                                                               ResourceStringLoader.GetString(2050117702)));
                    break;
                // The account is chosen in ComboBoxBulkOps, so the helper's combo box branch
                // selects and reads it by item.
                case RuleFilterType.EmailAccount:
                    autoCreatedNewNode = AddNodeToTree(emailRuleForTreeNode, emailFilterNode, ResourceStringLoader.GetString(2050188743));
                    autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey = ResourceStringLoader.GetString(2050116467);
                    this.m_nodeMapping.AddNodeMappings(autoCreatedNewNode,
                                                       AddEmailRuleTextBoxHelperMapping(autoCreatedNewNode,
                                                                                        this.m_components.
                                                                                            TabPageFilterEmailAccount,
                                                                                        emailRuleForTreeNode,
                                                                                        this.m_components.
                                                                                            ComboBoxBulkOps));
                    break;
                // A filter type not listed above gets no node.
                default:
                    autoCreatedNewNode = null;
                    break;
            }

            // sync node and root have the same image
            autoCreatedNewNode.SelectedImageKey = autoCreatedNewNode.ImageKey;

            // Returns the new node for selection by AddEmailRule.
            return autoCreatedNewNode;
        }

        /// <summary>
        /// Mapping for greater-than and less-than rules. Load parses Regex as an int (whitespace or
        /// empty gives 0) into the numeric box, sets the operator label, and copies a non-empty
        /// string from SupplementalData into the data box. Save writes the numeric value as text
        /// into Regex and the data box into SupplementalData, then relabels the node.
        /// </summary>
        private TabLoader AddNumberComparisonHelperMapping(TreeNode node, EMailRule emailRule, bool isGreaterThan)
        {
            var numberMapping = new TabLoader(node, this.m_components.TabPageFilterNumberCompare, emailRule,
                delegate
                {
                    this.m_components.NumericUpDownNumberCompare.Value =
                        string.IsNullOrWhiteSpace(emailRule.Regex) ? 0 : int.Parse(emailRule.Regex);
                    this.m_components.LabelNumberCompareOperator.Text = isGreaterThan
                                                                            ? ResourceStringLoader.GetString(2050115690)
                                                                            : ResourceStringLoader.GetString(2050115596);
                    // SupplementalData must be a string or null here; another type throws on the
                    // cast. An empty value leaves the box unchanged.
                    if (!string.IsNullOrEmpty((string) emailRule.SupplementalData))
                    {
                        this.m_components.TextBoxNumberCompareData.Text = (string) emailRule.SupplementalData;
                    }
                },
                delegate
                {
                    // Stored as text so it can share the Regex field with the other filter types.
                    emailRule.Regex = this.m_components.NumericUpDownNumberCompare.Value.ToString();
                    emailRule.SupplementalData = this.m_components.TextBoxNumberCompareData.Text;
                    // The label becomes the node name, a separator, this value and a suffix.
                    UpdateRuleDisplayText(node, emailRule.Regex);
                });

            // Running save right after construction copies the current control values into the new
            // rule and labels its node. A new rule therefore takes whatever the numeric box and
            // data box hold at that moment.
            numberMapping.GetShowTrigger().Invoke();
            return numberMapping;
        }

        /// <summary>
        /// Mapping for email size rules. Their data lives in an EmailSizeSupplementalData object
        /// (operator text, size, unit text), and Regex is set to a fixed resource string. Save also
        /// builds a readable node label from the three values.
        /// </summary>
        private TabLoader AddEmailSizeHelperMapping(TreeNode node, EMailRule emailRule)
        {
            var sizeMapping = new TabLoader(node, this.m_components.TabPageFilterEmailSize, emailRule,
                delegate
                {
                    // Loads only when data exists, so a rule that was never saved leaves the
                    // controls as they are.
                    var sizeData = (EmailSizeSupplementalData) emailRule.SupplementalData;
                    if (sizeData != null)
                    {
                        this.m_components.ComboBoxEmailSizeOperator.Text = sizeData.eq;
                        this.m_components.NumericUpDownEmailSize.Value = sizeData.size;
                        this.m_components.ComboBoxEmailSizeUnit.Text = sizeData.strUnit;
                    }
                },
                delegate
                {
                    // Regex is rewritten on every save; the real criteria are in SupplementalData.
                    emailRule.Regex = ResourceStringLoader.GetString(2050115648);
                    var sizeData = (EmailSizeSupplementalData) emailRule.SupplementalData;
                    // The data object is created on the first save and reused afterwards.
                    if (sizeData == null)
                    {
                        sizeData = new EmailSizeSupplementalData();
                        emailRule.SupplementalData = sizeData;
                    }
                    sizeData.eq = this.m_components.ComboBoxEmailSizeOperator.Text;
                    // NumericUpDown holds a decimal. The cast to long drops any fraction.
                    sizeData.size = (long) this.m_components.NumericUpDownEmailSize.Value;
                    sizeData.strUnit = this.m_components.ComboBoxEmailSizeUnit.Text;

                    // Removes each listed resource substring from the operator text and trims the
                    // result, giving a shorter operator for the node label.
                    string operatorText = sizeData.eq
                        .Replace(ResourceStringLoader.GetString(2050116517), string.Empty)
                        .Replace(ResourceStringLoader.GetString(2050186593), string.Empty)
                        .Replace(ResourceStringLoader.GetString(2050116525), string.Empty)
                        .Replace(ResourceStringLoader.GetString(2050116501), string.Empty)
                        .Replace(ResourceStringLoader.GetString(2050116509), string.Empty)
                        .Trim();
                    // Label is a prefix, then the operator, a separator, the size, a separator and
                    // the unit.
                    node.Text = ResourceStringLoader.GetString(2050115663) + operatorText +
                                ResourceStringLoader.GetString(2050172039) + sizeData.size +
                                ResourceStringLoader.GetString(2050172039) + sizeData.strUnit;
                });

            // Puts both combo boxes on their first item before the save below, so a new size rule
            // starts with the first operator and the first unit.
            this.m_components.ComboBoxEmailSizeOperator.SelectedIndex = 0;
            this.m_components.ComboBoxEmailSizeUnit.SelectedIndex = 0;
            // Stores those defaults and the current size into the rule and labels the node.
            sizeMapping.GetShowTrigger().Invoke();

            // One check on the operator combo guards all three subscriptions, since they are
            // always added together.
            if (!m_textChangedEventHandlers.Contains(this.m_components.ComboBoxEmailSizeOperator))
            {
                m_textChangedEventHandlers.Add(this.m_components.ComboBoxEmailSizeOperator);
                this.m_components.ComboBoxEmailSizeOperator.TextChanged += OnControlValueChanged;
                this.m_components.NumericUpDownEmailSize.ValueChanged += OnControlValueChanged;
                this.m_components.ComboBoxEmailSizeUnit.TextChanged += OnControlValueChanged;
            }

            return sizeMapping;
        }

        /// <summary>
        /// Single-control form of the helper, with no secondary control or display metadata.
        /// </summary>
        private TabLoader AddEmailRuleTextBoxHelperMapping(TreeNode node,
                                                           TabPage tabPageToActivate,
                                                           EMailRule emailRule,
                                                           Control controlToOperateOn)
        {
            return AddEmailRuleBoxAndComboBoxHelperMapping(node, tabPageToActivate, emailRule, controlToOperateOn,
                null, null);
        }

        /// <summary>
        /// Generic mapping that stores one value in emailRule.Regex and chooses the behaviour by
        /// control type. A DateTimePicker reads and writes Regex as an invariant-culture date. A
        /// ComboBox selects by item and falls back to free text in DropDown style. Any other
        /// control uses Text, and in that case load can also write a display string into the
        /// secondary control.
        /// </summary>
        private TabLoader
            AddEmailRuleBoxAndComboBoxHelperMapping(TreeNode node, TabPage tabPageToActivate,
                                                    EMailRule emailRule,
                                                    Control controlToOperateOn,
                                                    Control secondaryControl,
                                                    string metaDataInformationForDisplay)
        {
            var regexEmailMapping = new TabLoader(node, tabPageToActivate, emailRule,
                delegate
                {
                    // Exact type match; CreateSpecificCulture with an empty name yields the
                    // invariant culture, so parsing does not depend on the user's locale.
                    if (controlToOperateOn.GetType() == typeof (DateTimePicker))
                    {
                        ((DateTimePicker) controlToOperateOn).Value =
                            ((DateTimePicker) controlToOperateOn).Value =
                            DateTime.Parse(emailRule.Regex,
                                CultureInfo.CreateSpecificCulture(string.Empty));
                    }
                    else if (controlToOperateOn is ComboBox)
                    {
                        try
                        {
                            // An empty or whitespace value clears the selection.
                            if (string.IsNullOrWhiteSpace(emailRule.Regex))
                            {
                                ((ComboBox) controlToOperateOn).SelectedItem = null;
                            }
                            else
                            {
                                ((ComboBox) controlToOperateOn).SelectedItem = emailRule.Regex;

                                // When the value is not in the item list, setting SelectedItem
                                // does not select it. In the editable DropDown style the value is
                                // then written as text so it still appears. The != compares object
                                // references, because SelectedItem is typed object.
                                if (((ComboBox) controlToOperateOn).DropDownStyle ==
                                    ComboBoxStyle.DropDown &&
                                    ((ComboBox) controlToOperateOn).SelectedItem != emailRule.Regex)
                                {
                                    ((ComboBox) controlToOperateOn).Text = emailRule.Regex;
                                }
                            }
                        }
                        catch (Exception e1)
                        {
                            // dont' update...nothing is selected
                        }
                    }
                    else
                    {
                        // Plain controls show Regex directly. The secondary control is filled only
                        // when both it and a display string are given, as the size rules do.
                        controlToOperateOn.Text = emailRule.Regex;
                        if (secondaryControl != null && metaDataInformationForDisplay != null)
                        {
                            secondaryControl.Text = metaDataInformationForDisplay;
                        }
                    }
                },
                delegate
                {
                    // update information in the actual rule
                    if (controlToOperateOn.GetType() == typeof (DateTimePicker))
                    {
                        // Month/day/year with a 12-hour clock, milliseconds and AM/PM marker, in
                        // the invariant culture, so the load's DateTime.Parse can read it back.
                        emailRule.Regex =
                            ((DateTimePicker) controlToOperateOn).Value.ToString("MM/dd/yyyy hh:mm:ss.fff tt",
                                CultureInfo.CreateSpecificCulture(string.Empty));
                    }
                    else if (controlToOperateOn is ComboBox)
                    {
                        try
                        {
                            // With no item selected, SelectedItem is null and ToString throws,
                            // which leads to the catch below.
                            emailRule.Regex = ((ComboBox) controlToOperateOn).SelectedItem.ToString();
                        }
                        catch (Exception e)
                        {
                            // The editable DropDown style falls back to the typed text. In
                            // DropDownList style Regex keeps its previous value.
                            if (((ComboBox) controlToOperateOn).DropDownStyle == ComboBoxStyle.DropDown)
                            {
                                emailRule.Regex = controlToOperateOn.Text;
                            }
                        }
                    }
                    else
                    {
                        // Any other control stores its Text.
                        emailRule.Regex = controlToOperateOn.Text;
                    }

                    // Relabels the node with the value just saved.
                    UpdateRuleDisplayText(node, emailRule.Regex);
                });

            // Labels the node at creation, so it shows its stored value before it is ever
            // selected.
            UpdateRuleDisplayText(node, emailRule.Regex);
            // Each control is wired once, however many nodes reuse it.
            if (!m_textChangedEventHandlers.Contains(controlToOperateOn))
            {
                m_textChangedEventHandlers.Add(controlToOperateOn);
                controlToOperateOn.TextChanged += OnControlValueChanged;
            }

            return regexEmailMapping;

        }

        /// <summary>
        /// Builds a label from the node Name, one of two separators, the value and a suffix. The
        /// second separator is used when the lowercased Name contains either of two resource
        /// substrings. Name is set once by AddNodeToTree and never changed here, so repeated calls
        /// replace the label and do not accumulate text.
        /// </summary>
        private void UpdateRuleDisplayText(TreeNode node, string value)
        {
            string lowerNodeName = node.Name.ToLowerInvariant();
            bool usesDefaultSeparator = !lowerNodeName.Contains(ResourceStringLoader.GetString(2050118587)) &&
                                        !lowerNodeName.Contains(ResourceStringLoader.GetString(2050118566));
            node.Text = node.Name +
                        (usesDefaultSeparator
                             ? ResourceStringLoader.GetString(2050118529)
                             : ResourceStringLoader.GetString(2050118552)) +
                        value + ResourceStringLoader.GetString(2050182656);
        }

        /// <summary>
        /// Adds a child node for a rule and removes the filters empty-state node. The key passed to
        /// Add is the filter type name, but Name is then overwritten with the display name.
        /// AddEmailRule's operator check and UpdateRuleDisplayText both read that display name.
        /// </summary>
        private TreeNode AddNodeToTree(EMailRule emailRuleForTreeNode, TreeNode emailFilterNode, string nodeName)
        {
            m_noRuleFiltersPlaceholderNode.Remove();
            TreeNode autoCreatedNewNode = emailFilterNode.Nodes.Add(emailRuleForTreeNode.FilterType.ToString(), nodeName);
            autoCreatedNewNode.Name = nodeName;
            return autoCreatedNewNode;
        }

        /// <summary>
        /// Extraction form of the rule overload: it removes the extractions empty-state node, keys
        /// the node by FieldName and sets Name to the display name.
        /// </summary>
        private TreeNode AddNodeToTree(Extraction extractionForTreeNode, TreeNode emailFilterNode, string nodeName)
        {
            m_extractionPlaceholderNode.Remove();
            TreeNode autoCreatedNewNode = emailFilterNode.Nodes.Add(extractionForTreeNode.FieldName.ToString(), nodeName);
            autoCreatedNewNode.Name = nodeName;
            return autoCreatedNewNode;
        }

        /// <summary>
        /// Shared change handler for editor controls. It runs the save delegate of the node
        /// selected at event time, so the model and the node label follow each edit. It does
        /// nothing when no node is selected or the node has no mapping.
        /// </summary>
        private void OnControlValueChanged(object sender, EventArgs e)
        {
            if (m_components.AvailableFilterOptions.SelectedNode != null)
            {
                TabLoader mapDetail =
                    this.m_nodeMapping.GetDetailsHandlerForNode(m_components.AvailableFilterOptions.SelectedNode);
                if (mapDetail != null)
                {
                    mapDetail.GetShowTrigger().Invoke();
                }
            }
        }

        /// <summary>
        /// Switches the detail editor to another node. Controls are shared among nodes of the same
        /// kind, so the old node must be saved before the new node's load overwrites them. It then
        /// removes all tab pages, adds the new node's page if there is one, and loads the node's
        /// values into it.
        /// </summary>
        public void UpdateFiltersModel(TreeNode node)
        {
            // Do the proper save/unmap the previous node
            if (m_currentlySelectedTreeNode != null)
            {
                TabLoader uiMapping = this.m_nodeMapping.GetDetailsHandlerForNode(m_currentlySelectedTreeNode);
                if (uiMapping != null)
                {
                    // Saving here writes the editor's current values into the node being left.
                    uiMapping.GetShowTrigger().Invoke();
                }
            }

            // set the sync node to the current one
            this.m_currentlySelectedTreeNode = node;

            // update the UI to map to the current node
            TabPage tab = this.m_nodeMapping.GetPageForNode(node);

            // remove any existing
            ResetTabControls();

            // And/Or and empty-state nodes have no page, so the detail area stays empty for them.
            if (tab != null)
            {
                m_components.FilterOptionDetails.TabPages.Add(tab);
            }

            TabLoader uiMapper = this.m_nodeMapping.GetDetailsHandlerForNode(node);
            if (uiMapper != null)
            {
                // Load runs after the page has been added back to the tab control.
                uiMapper.GetLoadTrigger().Invoke();
            }

            if (tab != null)
            {
                // Brings the added page forward.
                tab.Select();
            }
        }

        /// <summary>
        /// Removes the selected node together with its model entry. The file type node resets the
        /// file type settings. Otherwise the model is tried as a rule, then as an extraction, and
        /// the failed cast is caught so only the matching branch acts. Root nodes have no Parent
        /// and are never removed. Empty-state nodes are restored for any root left with no
        /// children.
        /// </summary>
        public void RemoveSelectedCriteria()
        {
            TreeNode selectedNode = m_components.AvailableFilterOptions.SelectedNode;
            if (selectedNode != null)
            {
                // The file type node is recognised by its text, not by its mapping.
                if (selectedNode.Text == FileTypeTreeNodeName)
                {
                    // A node with no parent is a root and is left in place.
                    if (selectedNode.Parent != null)
                    {
                        // Clears the checkboxes and saves, which sets DownloadFileType back to
                        // None before the node goes.
                        ClearFileTypeFilterSettings(this.m_editRuleGroup);
                        selectedNode.Parent.Nodes.Remove(selectedNode);
                        ResetTabControls();
                    }
                }
                else
                {
                    object selectedNodeModel = this.m_nodeMapping.GetModelForNode(selectedNode);
                    if (selectedNodeModel != null)
                    {
                        try
                        {
                            // Throws InvalidCastException for an extraction model. The catch below
                            // skips the rule branch, and the extraction branch then runs.
                            var emailFilterRuleModel = (EMailRule) selectedNodeModel;

                            // if we're farther down the tree, we need to remove just the email rule, not the actual rule,
                            // since other items can rely on it and we don't want to actually "delete" it, we just want to remove it from the current tree
                            if (selectedNode.Parent != null)
                            {
                                // Searches the top-level list and every nested SubRules list, so
                                // the rule is removed wherever it sits.
                                RemoveEmailRule(emailFilterRuleModel, m_editRuleGroup.RegexRulesList);
                                // Removing the node also removes all its child nodes from the
                                // tree.
                                selectedNode.Parent.Nodes.Remove(selectedNode);
                                ResetTabControls();
                            }

                        }
                        catch (Exception ee1)
                        {
                            // we're not operating with an email rule...do not remove
                        }

                        try
                        {
                            // Throws for a rule model, so a rule is never removed twice.
                            var extraction = (Extraction) selectedNodeModel;

                            if (selectedNode.Parent != null)
                            {
                                // Removes the extraction from the group's list before the node
                                // leaves the tree.
                                m_editRuleGroup.Extractions.Remove(extraction);
                                selectedNode.Parent.Nodes.Remove(selectedNode);
                                ResetTabControls();
                            }
                        }
                        catch (Exception ee0)
                        {
                            // we're not operating with an extraction...do not remove
                        }
                    }
                }
            }

            // re-render the placeholder text
            if (m_filtersTreeNode.Nodes.Count == 0)
            {
                // The empty-state node counts as a child, so this only runs once the root is truly
                // empty and never adds a second one.
                AddTreeViewNodeForRemovingRules();
            }
            if (m_extractionsTreeNode.Nodes.Count == 0)
            {
                // Same restore for the extractions root.
                AddTreeViewNodeForNoExtractions();
            }
        }

        /// <summary>
        /// Resets every file type control, then saves, so the group keeps no file type selection.
        /// </summary>
        private void ClearFileTypeFilterSettings(RuleGroup ruleGroup)
        {
            m_components.TextBoxFileTypesOtherFileTypes.Text = String.Empty;
            m_components.CheckBoxFileTypesDownloadAll.Checked = false;
            m_components.CheckBoxFileTypesPdf.Checked = false;
            m_components.CheckBoxFileTypesJpeg.Checked = false;
            m_components.CheckBoxFileTypesZip.Checked = false;
            m_components.CheckBoxFileTypesOther.Checked = false;

            // The controls are cleared first, so this save writes the cleared state.
            SaveFileTypeFromUI(ruleGroup);
        }

        /// <summary>
        /// Rebuilds DownloadFileType from the checkboxes. It starts at None and ORs in one flag per
        /// checked box. Example: JPEG and PDF checked gives Image | Pdf. Other adds its flag only
        /// after its list has been parsed.
        /// </summary>
        public void SaveFileTypeFromUI(RuleGroup ruleGroup)
        {
            ruleGroup.DownloadFileType = DownloadFileType.None;
            if (m_components.CheckBoxFileTypesDownloadAll.Checked)
            {
                ruleGroup.DownloadFileType |= DownloadFileType.Any;
            }

            if (m_components.CheckBoxFileTypesJpeg.Checked)
            {
                ruleGroup.DownloadFileType |= DownloadFileType.Image;
            }

            if (m_components.CheckBoxFileTypesPdf.Checked)
            {
                ruleGroup.DownloadFileType |= DownloadFileType.Pdf;
            }

            if (m_components.CheckBoxFileTypesZip.Checked)
            {
                ruleGroup.DownloadFileType |= DownloadFileType.Zip;
            }

            if (m_components.CheckBoxFileTypesOther.Checked)
            {
                // Parses the other-types text box and adds the Other flag on success.
                SaveOtherDownloadFilesTypes(ruleGroup);
            }
        }

        /// <summary>
        /// Rebuilds DownloadFileTypeOtherList from comma-separated text. Each segment is trimmed,
        /// and whitespace-only segments are skipped. Example: "pdf, docx ,txt" cuts "pdf", then
        /// "docx", then the rest "txt" is added after the loop, giving three entries and the Other
        /// flag.
        /// </summary>
        private void SaveOtherDownloadFilesTypes(RuleGroup ruleGroup)
        {
            try
            {
                ICollection<String> otherFilesContainer = ruleGroup.DownloadFileTypeOtherList;
                String otherFilesTypes = m_components.TextBoxFileTypesOtherFileTypes.Text;
                int pos = -1;

                // Empty text, or Other unchecked, clears the list and sets no Other flag.
                if ((otherFilesTypes == String.Empty) || (!m_components.CheckBoxFileTypesOther.Checked))
                {
                    otherFilesContainer.Clear();
                    return;
                }

                // The list is cleared before refilling, so repeated saves do not duplicate
                // entries.
                otherFilesContainer.Clear();
                // Each pass takes the text before the next comma and keeps the rest for the next
                // pass.
                while ((pos = otherFilesTypes.IndexOf(",")) > 0)
                {
                    String fileToDwl = otherFilesTypes.Substring(0, pos).Trim();
                    if (false == String.IsNullOrWhiteSpace(fileToDwl))
                    {
                        otherFilesContainer.Add(fileToDwl);
                    }
                    otherFilesTypes = otherFilesTypes.Substring(pos + 1);
                }

                // The segment after the last comma is handled here, with "*." removed from it.
                otherFilesTypes = otherFilesTypes.Replace(@"*.", String.Empty).Trim();

                if (false == String.IsNullOrWhiteSpace(otherFilesTypes))
                {
                    otherFilesContainer.Add(otherFilesTypes);
                }

                // The flag is added only after the list has been filled.
                ruleGroup.DownloadFileType |= DownloadFileType.Other;
            }
            catch (Exception e1)
            {
                // On failure a message is shown and the Other flag is not set.
                System.Windows.Forms.MessageBox.Show(Resources.ZtSFBsyJo0O_7lg6ML0G3w__);
            }


        }

        /// <summary>
        /// Depth-first removal by == from a rule list and its nested SubRules. It returns true only
        /// when the rule is found in the list passed in; results of the recursive calls are
        /// ignored. After a removal the method returns at once, so the loop does not continue over
        /// the changed list.
        /// </summary>
        private bool RemoveEmailRule(EMailRule emailRule, List<EMailRule> currentEditList)
        {
            if (currentEditList == null)
            {
                return false;
            }

            foreach (EMailRule emailRuleInList in currentEditList)
            {
                if (emailRuleInList == emailRule)
                {
                    currentEditList.Remove(emailRuleInList);
                    return true;
                }
                RemoveEmailRule(emailRule, emailRuleInList.SubRules);
            }

            return false;
        }

        /// <summary>
        /// Handles a rule placed at the root that belongs under an account rule. If such a rule
        /// exists, it informs the user, selects its node and opens the account combo box. Otherwise
        /// it offers to create a new account rule at the root and opens its combo box. In every
        /// case the bulk action drop-down is closed at the end.
        /// </summary>
        public void ShowMoveHelperDialogs(EMailRule existingAccountEmailRule)
        {
            // we've detected that a node was added at the root that should be moved to Acct,
            // give the user a chance to recover the positioning
            if (existingAccountEmailRule != null)
            {
                MessageBox.Show(Resources.dnaXuUm4Tr0lgHoCWHwkzg__,
                    Resources.QJlaGh5vLEqPK__K1jFhaw,
                    MessageBoxButtons.OK);

                // jump to the node of the existing account rule
                TreeNode newPosition = m_nodeMapping.GetTreeNodeForModel(existingAccountEmailRule);
                // The model may have no node in the mapping; the selection is then left unchanged.
                if (newPosition != null)
                {
                    m_components.AvailableFilterOptions.SelectedNode = newPosition;
                    m_components.ComboBoxBulkOps.DroppedDown = true;
                    m_components.ComboBoxBulkOps.Select();
                }
            }
            else if (MessageBox.Show(Resources.SDbMXucWsk7Q7PauqtpD_Q,
                Resources.KA6h2LjXeEi9bL__wOMbGQ,
                MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // create the account rule
                if (existingAccountEmailRule == null)
                {
                    // AddEmailRule selects the new node, so the opened combo box edits that
                    // account rule.
                    AddEmailRule(new EMailRule(RuleFilterType.EmailAccount, String.Empty), m_filtersTreeNode);
                    m_components.ComboBoxBulkOps.DroppedDown = true;
                    m_components.ComboBoxBulkOps.Select();
                }
            }

            // if nothing is done, collapse the drop down
            m_components.ComboBoxBulkOptsAction.DroppedDown = false;
        }

        /// <summary>
        /// Tests the selected standard extraction against sample text. It saves the editor first,
        /// so the extraction uses the values currently on screen. It then runs ExtractData on the
        /// sample box and shows the prefixed result, or the prefixed exception message, in the
        /// result box and its tooltip.
        /// </summary>
        public void ExecuteRegexTest()
        {
            String resultToolTipText = String.Empty;
            try
            {
                if (m_components.AvailableFilterOptions.SelectedNode != null)
                {
                    Object model =
                        m_nodeMapping.GetModelForNode(m_components.AvailableFilterOptions.SelectedNode);
                    TabLoader uiMapping =
                        m_nodeMapping.GetDetailsHandlerForNode(m_components.AvailableFilterOptions.SelectedNode);
                    if (uiMapping != null)
                    {
                        // Saves the current control values into the model before testing.
                        uiMapping.GetShowTrigger().Invoke();
                    }

                    String testInputValue = m_components.TextBoxAdvExtractionHeaderValue.Text;
                    if (testInputValue == null)
                    {
                        // The exception is caught below and shown as an error result.
                        throw new Exception(Resources.x7iLUcxe310GsoI180bEhA__);
                    }

                    String resultText;
                    m_components.TextBoxAdvExtractionValueResult.Text =
                        resultText =
                        Resources.z_0BbMcqxcoxw4wBzst2Pg__ + ((StandardExtraction) model).ExtractData(testInputValue);
                    resultToolTipText = resultText;
                }
            }
            catch (Exception e)
            {
                String resultText;
                // Any failure, including one from the extraction itself, becomes a resource prefix
                // followed by the exception message.
                m_components.TextBoxAdvExtractionValueResult.Text = resultText = Resources.OISEDnZ3Qkys26z8T8mFhw + e.Message;
                resultToolTipText = resultText;
            }

            // The tooltip is also set when no node is selected, in which case it stays empty.
            this.m_regexToolTip.SetToolTip(this.m_components.TextBoxAdvExtractionValueResult, resultToolTipText);
        }

        /// <summary>
        /// Returns null when no mapped node is selected or its model is not a rule.
        /// </summary>
        internal EMailRule GetSelectedRule()
        {
            var nodeModel = this.m_nodeMapping.GetModelForNode(m_components.AvailableFilterOptions.SelectedNode) as EMailRule;
            return nodeModel;
        }

        /// <summary>
        /// Returns null when no mapped node is selected or its model is not an extraction.
        /// </summary>
        internal Extraction GetSelectedExtraction()
        {
            var nodeModel = this.m_nodeMapping.GetModelForNode(m_components.AvailableFilterOptions.SelectedNode) as Extraction;
            return nodeModel;
        }

        /// <summary>
        /// Unlike the two methods above, this requires the exact runtime type. Asking for
        /// Extraction returns null when the model is a StandardExtraction.
        /// </summary>
        internal T GetSelectedModel<T>() where T : class
        {
            var nodeModel = this.m_nodeMapping.GetModelForNode(m_components.AvailableFilterOptions.SelectedNode);
            if (nodeModel.GetType() == typeof(T))
            {
                return (T)nodeModel;
            }
            
            return null;
        }

        #region Event Handlers

        /// <summary>
        /// New operators start with an empty sub-rule list, so children can be added without
        /// AddEmailRule creating one.
        /// </summary>
        private void OnButtonAndOperatorClick(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.AndOperator, new List<EMailRule>()),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Same as the And button, for an Or operator.
        /// </summary>
        private void OnButtonOrOperatorClick(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.OrOperator, new List<EMailRule>()),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Sets the picker to now, then stores that time in the same format the date helper's save
        /// uses, so its load can parse it back.
        /// </summary>
        private void OnAfterRadioButtonCheckedChanged(object s, EventArgs t)
        {
            m_components.DateTimePickerAfterDateOption.Checked = true;
            m_components.DateTimePickerAfterDateOption.Value = DateTime.Now;
            AddEmailRule(
                new EMailRule(RuleFilterType.AfterDate,
                    m_components.DateTimePickerAfterDateOption.Value.ToString("MM/dd/yyyy hh:mm:ss.fff tt",
                        CultureInfo.CreateSpecificCulture(string.Empty))),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Same as the after-date handler, for the before-date picker.
        /// </summary>
        private void OnBeforeRadioButtonCheckedChanged(object s, EventArgs t)
        {
            m_components.DateTimePickerBeforeDateOption.Checked = true;
            m_components.DateTimePickerBeforeDateOption.Value = DateTime.Now;
            AddEmailRule(
                new EMailRule(RuleFilterType.BeforeDate,
                    m_components.DateTimePickerBeforeDateOption.Value.ToString("MM/dd/yyyy hh:mm:ss.fff tt",
                        CultureInfo.CreateSpecificCulture(string.Empty))),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Each button below creates a rule of one filter type with an empty value and adds it at
        /// the selected node, where AddEmailRule decides its real parent.
        /// </summary>
        private void OnButtonFromClick(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.From, String.Empty),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds a subject filter.
        /// </summary>
        private void OnButtonSubjectClick(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.InSubject, String.Empty),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds an attachment pattern filter.
        /// </summary>
        private void OnButtonHasAttachmentPatternClick(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.HasAttachmentPattern, String.Empty),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds a has-attachment filter.
        /// </summary>
        private void OnButtonHasAttachmentClick(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.HasAttachment, String.Empty),
                         m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds a has-no-attachment filter.
        /// </summary>
        private void OnButtonNoAttachmentClick(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.HasNoAttachment, String.Empty),
                         m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds an unread-attachment filter.
        /// </summary>
        private void OnButtonHasUnreadAttachmentClick(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.HasUnreadAttachment, String.Empty),
                         m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Returns without doing anything when the file type node already exists.
        /// </summary>
        private void OnButtonFilterForFileTypeClick(object s, EventArgs t)
        {
            TreeNode result = AddFilterFileTypesNode();
            if (result != null)
            {
                this.m_components.AvailableFilterOptions.SelectedNode = result;
                // Called directly so the file type tab is shown at once.
                UpdateFiltersModel(result);
            }
        }

        /// <summary>
        /// Adds an email size rule; its helper sets the operator and unit defaults.
        /// </summary>
        private void OnRadioButtonEmailSizeCheckedChanged(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.EmailSize, String.Empty),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds a greater-than rule; its helper saves the current numeric box value into Regex at
        /// once.
        /// </summary>
        private void OnRadioButtonGreaterThanChecked(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.GreaterThan, String.Empty),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds a less-than rule, with the same immediate save as greater-than.
        /// </summary>
        private void OnLessThanRadioButtonCheckedChanged(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.LessThan, String.Empty),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds an account rule, edited through ComboBoxBulkOps.
        /// </summary>
        private void OnEmailAccountNameMenuItemClick(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.EmailAccount, String.Empty),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds a size-equal rule on the shared size comparison page.
        /// </summary>
        private void OnSizeEqualToRadioButtonCheckedChanged(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.SizeEqualTo, String.Empty),
                         m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds a size-greater rule on the shared size comparison page.
        /// </summary>
        private void OnSizeGreaterThanRadioButtonCheckedChanged(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.SizeGreaterThan, String.Empty),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds a size-less rule on the shared size comparison page.
        /// </summary>
        private void OnSizeLessThanRadioButtonCheckedChanged(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.SizeLessThan, String.Empty),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Adds a clone-file rule.
        /// </summary>
        private void OnButtonSaveCloneFileDetailsSelect(object s, EventArgs t)
        {
            AddEmailRule(new EMailRule(RuleFilterType.CloneFile, String.Empty),
                m_components.AvailableFilterOptions.SelectedNode);
        }

        /// <summary>
        /// Field name is "Custom" plus the current time in whole milliseconds (Ticks divided by
        /// 10,000), so two clicks within the same millisecond produce the same name and node key.
        /// New advanced extractions read from the subject.
        /// </summary>
        private void OnButtonAddAdvancedExtractionClick(object s, EventArgs t)
        {
            AddExtraction(new AdvancedExtraction(@"Custom" + (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) + "", ExtractionSource.Subject),
                m_extractionsTreeNode);
        }

        /// <summary>
        /// New standard extractions start with an empty pattern and replacement and read from the
        /// subject. They are named the same way as advanced ones.
        /// </summary>
        private void OnButtonAddStandardExtractionClick(object s, EventArgs t)
        {
            AddExtraction(new StandardExtraction(@"Custom" + (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) + "",
                string.Empty, string.Empty, ExtractionSource.Subject), m_extractionsTreeNode);
        }

        #endregion

    }
}
