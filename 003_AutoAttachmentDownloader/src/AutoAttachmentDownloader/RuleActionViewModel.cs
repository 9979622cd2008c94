/*
 * Binds a rule group's action lists to a WinForms tree. Actions under the pre-actions root live in
 * DownloadActionsList, those under the post-actions root live in ErrorActionsList, and nested
 * nodes live in their parent's SubActions. Each action node is registered in
 * m_filterOptionsDetails with its model, a tab page and two delegates: one copies action fields
 * into shared controls and the other copies control values back. Add, paste, delete and move steps
 * change the tree and the model lists together so that nesting and order match. The dependency
 * type decides which actions the menus offer and which loaded actions are kept, and
 * UpdateActionsModel drives tab switching on selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using MailAttachmentDownloader.Properties;
using log4net;
using System.Drawing;
using System.Security;
using MailAttachmentDownloader.Utils;

namespace AutoAttachmentDownloader
{
    /// <summary>
    /// Provides interface between structured program components and gui portion of AAD.
    /// </summary>
    public partial class RuleActionViewModel
    {
        private readonly HashSet<Control> ControlSet = new HashSet<Control>();
        /// <summary>
        /// Holds every control this class reads or writes. The tab pages and their fields are
        /// shared, so one set of controls serves every action node of a given type, and whichever
        /// action was loaded last decides what they show.
        /// </summary>
        private ControlBindings m_components;

        #region fields

        /// <summary>
        /// Registry from each tree node to its action model, tab page and TabLoader handler.
        /// GetModelForNode, GetPageForNode, GetDetailsHandlerForNode and GetTreeNodeForModel all
        /// read it. Every Add helper except the mark-as-read one writes to it through
        /// AddNodeMappings.
        /// </summary>
        private RuleFilterOptionsDetails m_filterOptionsDetails = new RuleFilterOptionsDetails();
        private static readonly ILog _log = LogManager.GetLogger(typeof(RuleActionViewModel));
        /// <summary>
        /// Rule group being edited. Its DownloadActionsList and ErrorActionsList are changed in
        /// place when actions are added, deleted or reordered.
        /// </summary>
        private RuleGroup m_editRuleGroup;
        private AdvancedSearchSettings m_advancedSearchSettings;
        /// <summary>
        /// License data. When null, the license-gated menu entries (database lookup, OCR, PDF split
        /// and collate) are left out, and document-conversion rows are listed only if they convert
        /// to IMAGE.
        /// </summary>
        private LicenseData _licData;
        /// <summary>
        /// Node whose tab was last shown by UpdateActionsModel; its show trigger runs before the
        /// next node's tab replaces it.
        /// </summary>
        private TreeNode m_selectedActionGroup;
        /// <summary>
        /// Root of the pre-actions tree, whose direct children map to DownloadActionsList. It has
        /// no model of its own, so getDownloadActionForNode returns null for it.
        /// </summary>
        private TreeNode m_preActionsGroup;
        /// <summary>
        /// Root of the post-actions tree, whose direct children map to ErrorActionsList.
        /// AddDownloadActionToModel routes actions added directly under it to that list.
        /// </summary>
        private TreeNode m_postActionsGroup;
        /// <summary>
        /// Menu whose drop-down lists the pre-actions. menuItemFor maps it to m_preActionsGroup and
        /// maps any other menu item to m_postActionsGroup.
        /// </summary>
        private ToolStripMenuItem m_menuItemAddPreAction;
        private ToolStripMenuItem m_menuItemAddPostAction;
        private ToolStripMenuItem menuItemPaste;
        private ToolStripMenuItem menuItemCut;
        private bool m_disableObjects = false;
        /// <summary>
        /// Settings holder. Its DoNotShowRuleActionWarning flag suppresses the childless-parent
        /// warning in AddActionToTreeView once the user has accepted it.
        /// </summary>
        private SettingsManager m_settingsManager;
        /// <summary>
        /// Action stored by the copy command. Paste does nothing while it is null, and it stays set
        /// after pasting, so the same action can be pasted again.
        /// </summary>
        public DownloadAction m_copiedAction = null;
        /// <summary>
        /// Folder list keyed by folder name, consulted by the move-email save delegate to fill
        /// FolderId. When the list is null or lacks the name, FolderId is cleared.
        /// </summary>
        public Dictionary<string, MailAttachmentDownloader.BaseTools.Folders.Folder> m_moveFolderRefreshedList = null;
        /// <summary>
        /// Display strings of actions that accept child actions, gathered while loading and while
        /// building menus. AddActionToTreeView joins them with commas in the warning shown when the
        /// chosen parent cannot hold children.
        /// </summary>
        public List<string> ActionsThatCanHaveChildren = new List<string>();
        /// <summary>
        /// Current dependency type. Completion and Failure exclude actions that require a file
        /// download, and any type other than Download stops nested SubActions from being loaded
        /// into the tree.
        /// </summary>
        private RuleGroup.DependencyType m_dependencyType;
        /// <summary>
        /// Maps each row of the conversions list to the ConversionDetail it stands for. The
        /// document-conversion save delegate rebuilds ConversionDetails through it, so every row
        /// must be added via this mapping.
        /// </summary>
        private Dictionary<ListViewItem, ConversionDetail> m_conversionToListViewItemMapping = new Dictionary<ListViewItem, ConversionDetail>();
        #endregion

        /// <summary>
        /// Builds one action node and returns it with its model. AddActionToTreeView calls it only
        /// after choosing, and if needed selecting, the target parent.
        /// </summary>
        private delegate ActionNodeResult ActionFactory();

        #region Constructor
        /// <summary>
        /// RuleActionViewModel constructor.
        /// </summary>
        ///
        public RuleActionViewModel(SettingsManager settingsManager, LicenseData licData, AdvancedSearchSettings advancedSearchSettings, RuleGroup editRuleGroup, ControlBindings components, RuleGroup.DependencyType dependencyType)
        {
            // Every field is assigned before InitializeActionTree runs, so that call sees the
            // settings, license, rule group, controls and dependency type already in place.
            this.m_dependencyType = dependencyType;
            m_settingsManager = settingsManager;
            m_components = components;
            m_editRuleGroup = editRuleGroup;
            m_advancedSearchSettings = advancedSearchSettings;
            _licData = licData;
            InitializeActionTree();
        }


        #endregion

        #region private methods

        #region PasteAction
        /// <summary>
        /// Handles the Click event of the copy menu item. Used to 
        /// copy the action of the selected node into the clipboard.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void menuItemCopy_Click(object sender, EventArgs e)
        {
            try
            {
                // Reads the selected action node, or the group root for this menu when a root or
                // nothing is selected. A root has no model, so that case ends in the error message
                // below.
                var node = getActionGroup((ToolStripMenuItem)sender);
                m_copiedAction = getDownloadActionForNode(node);
                if (null == m_copiedAction)
                {
                    MessageBox.Show(Resources.AAD_ErrorCopyingRuleActionNode);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged at debug level only, and the user sees no message in
                // that case.
                _log.Debug(Resources.AAD_ErrorCopyingRuleActionNode, ex);
            }
        }

        /// <summary>
        /// Pastes the copied action under the selected node. The target must be a group root, whose
        /// model is null, or an action whose CanHaveChildren is true; anything else, including no
        /// selection, shows AAD_UnableToPasteHere.
        /// </summary>
        private void menuItemPaste_Click(object sender, EventArgs e)
        {
            if (null != m_copiedAction)
            {
                var groupNode = getActionGroupForCurrentlySelectedNode();
                var destinationAction = getDownloadActionForNode(groupNode);
                if (groupNode != null && (destinationAction == null || destinationAction.CanHaveChildren()))
                {
                    // The instance added comes from ByteUtils.ByteArrayToObject applied to the
                    // serialized m_copiedAction, not m_copiedAction itself.
                    var actionToAdd = (DownloadAction)ByteUtils.ByteArrayToObject(ByteUtils.ObjectToByteArray(this.m_copiedAction));

                    // The handler built by AddActionToTreeView is invoked at once with this
                    // click's arguments, so the same parent checks, model update and selection
                    // steps apply as for an add from the menu.
                    AddActionToTreeView(groupNode, this.m_preActionsGroup, () =>
                    {
                        return AddDownloadActionUIElements(actionToAdd.getDownloadActionType(), actionToAdd, groupNode, true);
                    })(sender, e);
                    return;
                }

                MessageBox.Show(Resources.AAD_UnableToPasteHere);
            }
        }


        /// <summary>
        /// Initialize event handlers and handles the display of menu item assemblage - naming, tooltips,
        /// invisible/visible, licensed/unlicensed based on license information.
        /// </summary>
        /// <param name="showCriteria">if set to <c>true</c> [show criteria].</param>
        private void SetupMenuItemAssemblage(bool showCriteria)
        {
            // Both drop-downs are emptied before being refilled, because AddActionToTreeHeirarchy
            // only appends items and this method runs again on every dependency type change.
            m_menuItemAddPostAction.DropDownItems.Clear();
            m_menuItemAddPreAction.DropDownItems.Clear();

            LoadPreActionItems();
            LoadPostActionItems();

            // With showCriteria set, actions already in either tree that fail
            // doesDownloadActionQualify for the current type are deleted from both the tree and
            // the rule group.
            if (showCriteria)
            {
                IterateOverModels(this.m_preActionsGroup, m => !doesDownloadActionQualify(m, m_dependencyType));
                IterateOverModels(this.m_postActionsGroup, m => !doesDownloadActionQualify(m, m_dependencyType));
            }

            // Both roots use the same resource image key for normal and selected state.
            // AddActionToTreeHeirarchy registers that key when it first creates the tree's image
            // list.
            this.m_preActionsGroup.SelectedImageKey
                = this.m_postActionsGroup.SelectedImageKey
                = this.m_postActionsGroup.ImageKey
                = this.m_preActionsGroup.ImageKey
                = MailAttachmentDownloader.Properties.Resources.EmailAttachmentIconIndex;
        }

        /// <summary>
        /// Changes the dependency type for the action view model.
        /// Enables/Disables fields pertaining to the dependency types passed.
        /// </summary>
        /// <param name="newType"></param>
        public void ChangeDependencyType(RuleGroup.DependencyType newType)
        {
            // The type is stored first because SetupMenuItemAssemblage reads m_dependencyType,
            // both to filter menu entries and to prune existing actions.
            this.m_dependencyType = newType;
            SetupMenuItemAssemblage(true);

            // Download enables the valid-rule checkbox and both after-rule group boxes. Completion
            // and Validity disable only the checkbox, Failure disables all three, and other values
            // leave the controls as they are.
            switch (m_dependencyType)
            {
                case RuleGroup.DependencyType.Download:
                    this.m_components.m_checkBoxValidRule.Enabled = true;
                    this.m_components.m_groupBoxAfterClosingRule.Enabled = this.m_components.m_groupBoxAfterDownloadingRule.Enabled = true;
                    break;
                case RuleGroup.DependencyType.Completion:
                case RuleGroup.DependencyType.Validity:
                    this.m_components.m_checkBoxValidRule.Enabled = false;
                    this.m_components.m_groupBoxAfterClosingRule.Enabled = this.m_components.m_groupBoxAfterDownloadingRule.Enabled = true;
                    break;
                case RuleGroup.DependencyType.Failure:
                    this.m_components.m_checkBoxValidRule.Enabled = false;
                    this.m_components.m_groupBoxAfterClosingRule.Enabled = this.m_components.m_groupBoxAfterDownloadingRule.Enabled = false;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Reports whether switching to newType would make any existing pre- or post-action fail
        /// doesDownloadActionQualify, that is, whether ChangeDependencyType would delete something.
        /// The trees are only read here.
        /// </summary>
        public bool RequiresDeletionOfAction(RuleGroup.DependencyType newType)
        {
            return IterateUntil(m_preActionsGroup, m => !doesDownloadActionQualify(m, newType)) ||
            IterateUntil(m_postActionsGroup, m => !doesDownloadActionQualify(m, newType));
        }

        /// <summary>
        /// Completion and Failure accept only actions whose RequiresFileDownload is false, and
        /// every other type accepts all. For example, an action that requires a download gets false
        /// under Failure and true under Validity.
        /// </summary>
        private bool doesDownloadActionQualify(DownloadAction action, RuleGroup.DependencyType type)
        {
            return (type == RuleGroup.DependencyType.Completion || type == RuleGroup.DependencyType.Failure ? !action.RequiresFileDownload() : true);
        }

        /// <summary>
        /// Depth-first search that returns true at the first action for which the predicate holds.
        /// The roots are walked without a model check. A non-root node without a DownloadAction
        /// model ends that branch with false, and its children are not visited.
        /// </summary>
        private bool IterateUntil(TreeNode node, Func<DownloadAction, bool> predicate)
        {
            if (node == null)
            {
                return false;
            }
            if (!(node == m_preActionsGroup || node == m_postActionsGroup))
            {

                var o = m_filterOptionsDetails.GetModelForNode(node);
                if (o == null || !(o is DownloadAction))
                {
                    return false;
                }
                var model = (DownloadAction)o;
                if (predicate(model))
                {
                    return true;
                }
            }
            foreach (TreeNode n in node.Nodes)
            {
                if (IterateUntil(n, predicate))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the tree in the same order as IterateUntil but deletes every action the predicate
        /// selects instead of stopping. A node without a DownloadAction model ends its branch.
        /// </summary>
        private void IterateOverModels(TreeNode node, Func<DownloadAction, bool> predicate)
        {
            if (node == null)
            {
                return;
            }
            if (!(node == m_preActionsGroup || node == m_postActionsGroup))
            {
                var o = m_filterOptionsDetails.GetModelForNode(node);
                if (o == null || !(o is DownloadAction))
                {
                    return;
                }
                var model = (DownloadAction)o;
                if (predicate(model))
                {
                    DeleteDownloadActionFromModel(model, null);
                }
            }
            // Children are copied to a separate list before recursing because deleting an action
            // removes its node from the collection being walked, and walking a TreeNodeCollection
            // while it shrinks could skip nodes.
            List<TreeNode> nodes = new List<TreeNode>();

            foreach (TreeNode n in node.Nodes)
            {
                nodes.Add(n);
            }

            foreach (var n in nodes)
            {
                IterateOverModels(n, predicate);
            }
        }

        /// <summary>
        /// Any menu item other than the pre-action menu, including the copy item, resolves to the
        /// post-actions root.
        /// </summary>
        private TreeNode menuItemFor(ToolStripMenuItem mi)
        {
            if (mi != m_menuItemAddPreAction)
            {
                return this.m_postActionsGroup;
            }
            return this.m_preActionsGroup;
        }

        /// <summary>
        /// Returns the selected node when it is a real action node. When nothing or a root is
        /// selected, it falls back to the root that the given menu item belongs to.
        /// </summary>
        private TreeNode getActionGroup(ToolStripMenuItem toolStripMenuItem)
        {
            if (this.m_components.m_treeViewFilterOptions.SelectedNode != null &&
                this.m_components.m_treeViewFilterOptions.SelectedNode != this.m_preActionsGroup &&
                this.m_components.m_treeViewFilterOptions.SelectedNode != this.m_postActionsGroup)
            {
                return this.m_components.m_treeViewFilterOptions.SelectedNode;
            }
            else
            {
                return menuItemFor(toolStripMenuItem);
            }

        }

        /// <summary>
        /// Returns whatever node is selected, root or action, and null when nothing is selected.
        /// </summary>
        private TreeNode getActionGroupForCurrentlySelectedNode()
        {
            if (this.m_components.m_treeViewFilterOptions.SelectedNode != null)
            {
                if (this.m_components.m_treeViewFilterOptions.SelectedNode == this.m_preActionsGroup)
                {
                    return this.m_preActionsGroup;
                }
                else if (this.m_components.m_treeViewFilterOptions.SelectedNode == this.m_postActionsGroup)
                {
                    return this.m_postActionsGroup;
                }
                else
                {
                    return this.m_components.m_treeViewFilterOptions.SelectedNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Find the second parent of the currently selected node.
        /// </summary>
        /// <param name="tree"></param>
        /// <returns></returns>
        private TreeNode findSecondParent(TreeNode tree)
        {
            // Climbs from the given node until it reaches one of the two roots and returns that
            // root, which tells which rule-group list the node's top-level action sits in. The
            // node must lie inside one of the roots; otherwise the walk reaches null and the next
            // Parent access throws.
            while (tree != this.m_preActionsGroup && tree != this.m_postActionsGroup)
            {
                tree = tree.Parent;
            }

            return tree;
        }

        /// <summary>
        /// Resolves the insertion node and the root from the menu item when this is called, and the
        /// returned handler captures both.
        /// </summary>
        private System.EventHandler AddActionToTreeView(ToolStripMenuItem menuItem, ActionFactory addAction)
        {
            TreeNode parentNode = getActionGroup(menuItem);
            TreeNode actionGroup = menuItemFor(menuItem);
            return AddActionToTreeView(parentNode, actionGroup, addAction);
        }

        /// <summary>
        /// Builds the click handler that adds one action. When parentNode lies outside actionGroup,
        /// it switches to the root; when the parent cannot hold children, it lets the user agree to
        /// add at the root instead. It then runs the factory, records the new action in the rule
        /// group and selects the new node.
        /// </summary>
        private System.EventHandler AddActionToTreeView(TreeNode parentNode, TreeNode actionGroup, ActionFactory addAction)
        {
            return new EventHandler(delegate
            {
                if (findSecondParent(parentNode) != actionGroup)
                {
                    // Setting SelectedNode matters here because the menu-built factories call
                    // getActionGroup, which reads the current selection to choose the node the new
                    // action is added under.
                    this.m_components.m_treeViewFilterOptions.SelectedNode = parentNode = actionGroup;
                }
                // For a root this cast yields null, since roots have no model; the check below
                // runs only for non-root parents.
                DownloadAction action = (DownloadAction)m_filterOptionsDetails.GetModelForNode(parentNode);
                //check for null here or model cast, null only if actionGroup is selected
                if (parentNode != m_preActionsGroup && parentNode != m_postActionsGroup)
                {
                    if (action == null || !action.CanHaveChildren())
                    {
                        // The warning appears only when a settings manager exists and the user has
                        // not yet accepted it. Answering Yes sets DoNotShowRuleActionWarning, so
                        // later adds under a childless parent go straight to the root without
                        // asking, and with no settings manager they do so silently.
                        if (this.m_settingsManager != null && !this.m_settingsManager.DoNotShowRuleActionWarning)
                        {
                            if (MessageBox.Show(Resources.AAD_OverrideActionToAddAsChild1 +
                                parentNode.Text + Resources.AAD_OverrideActionToAddAsChild2 + string.Join(",", this.ActionsThatCanHaveChildren) +
                                Resources.AAD_OverrideActionToAddAsChild3,
                                Resources.AAD_ActionNeedsToHaveParent,
                                 MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Error) == DialogResult.No)
                            {
                                return;
                            }

                            this.m_settingsManager.DoNotShowRuleActionWarning = true;
                        }
                        //select the first parent
                        parentNode = actionGroup;
                        action = null;
                        this.m_components.m_treeViewFilterOptions.SelectedNode = parentNode;
                    }
                }
                // The model is updated from newDownloadAction.Node.Parent rather than from
                // parentNode, so the rule-group list chosen matches where the factory put the
                // node. A null result, such as from an unhandled action type, adds nothing.
                var newDownloadAction = addAction();
                if (newDownloadAction != null && newDownloadAction.Node != null)
                {
                    AddDownloadActionToModel(newDownloadAction.Action, newDownloadAction.Node.Parent);
                    this.m_components.m_treeViewFilterOptions.SelectedNode = newDownloadAction.Node;
                }
            });
        }

        /// <summary>
        /// Appends the action to DownloadActionsList when the parent is the pre-actions root and to
        /// ErrorActionsList when it is the post-actions root. Otherwise it appends to the parent
        /// action's SubActions, creating that list on first use.
        /// </summary>
        private void AddDownloadActionToModel(DownloadAction action, TreeNode parent)
        {
            // Read before the loop below, which reassigns parent while it climbs.
            DownloadAction parentAction = (DownloadAction)m_filterOptionsDetails.GetModelForNode(parent);
            bool isPreAction = parent == this.m_preActionsGroup;
            bool isPostAction = parent == this.m_postActionsGroup;
            do
            {
                if (parent == this.m_postActionsGroup)
                {
                    action.IsErrorAction = true;
                }
                parent = parent.Parent;
            } while (parent != null && parent != this.m_preActionsGroup && parent != this.m_postActionsGroup);

            if (isPreAction)
            {
                m_editRuleGroup.DownloadActionsList.Add(action);
                return;
            }
            if (isPostAction)
            {
                m_editRuleGroup.ErrorActionsList.Add(action);
                return;
            }
            if (parentAction.SubActions == null)
            {
                parentAction.SubActions = new List<DownloadAction>();
            }
            parentAction.SubActions.Add(action);
        }

        /// <summary>
        /// Builds tree nodes for an existing rule group's actions. Only UI nodes and mappings are
        /// created and nothing is added back to the rule group's lists, so loading does not
        /// duplicate actions.
        /// </summary>
        public void LoadDownloadActions(RuleGroup ruleGroup)
        {
            AppendTreeNodeChildren(ruleGroup.DownloadActionsList, this.m_preActionsGroup, true);
            AppendTreeNodeChildren(ruleGroup.ErrorActionsList, this.m_postActionsGroup, true);
        }

        /// <summary>
        /// Pairs a created action with its tree node. Factories return it so AddActionToTreeView
        /// can record the action under Node.Parent and then select Node.
        /// </summary>
        public sealed class ActionNodeResult
        {
            public DownloadAction Action;
            public TreeNode Node;
        }

        /// <summary>
        /// Adds a node for each action that qualifies under the current dependency type, where
        /// Download accepts all. For Download only, it recurses into SubActions under the new node,
        /// so nesting in the tree mirrors nesting in the model. A null list adds nothing.
        /// </summary>
        private void AppendTreeNodeChildren(List<DownloadAction> actions, TreeNode node, bool showCriteria)
        {
            if (actions != null)
            {
                foreach (DownloadAction action in actions)
                {
                    if (m_dependencyType == RuleGroup.DependencyType.Download || doesDownloadActionQualify(action, m_dependencyType))
                    {

                        // Names of parent-capable actions feed the warning text built in
                        // AddActionToTreeView.
                        if (action.CanHaveChildren())
                        {
                            this.ActionsThatCanHaveChildren.Add(action.GetDisplayString());
                        }
                        var res = AddDownloadActionUIElements(action.getDownloadActionType(), action, node, showCriteria);
                        if (action.SubActions != null && this.m_dependencyType == RuleGroup.DependencyType.Download)
                        {
                            AppendTreeNodeChildren(action.SubActions, res.Node, showCriteria);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Overload used when a fresh default action of the given type is wanted; a null action
        /// makes each helper construct one.
        /// </summary>
        private ActionNodeResult AddDownloadActionUIElements(DownloadActionType actionType, TreeNode node, bool showCriteria)
        {
            return AddDownloadActionUIElements(actionType, null, node, showCriteria);
        }

        /// <summary>
        /// Adds one menu entry for an action type. The passed instance is only a prototype for the
        /// qualification check and the display text; the click handler's factory passes no action,
        /// so each click builds a fresh default one. Returns false, adding nothing, when the
        /// prototype fails doesDownloadActionQualify.
        /// </summary>
        private bool AddActionToTreeHeirarchy(ToolStripMenuItem treeMenuParent, DownloadAction downloadAction, DownloadActionType myDelegateType, Bitmap icon)
        {
            RuleActionViewModel me = this;

            if (!doesDownloadActionQualify(downloadAction, this.m_dependencyType))
            {
                return false;
            }

            if (downloadAction.CanHaveChildren())
            {
                ActionsThatCanHaveChildren.Add(downloadAction.GetDisplayString());
            }
            // The image list is created once, on first use, with 14 by 14 images and two keys, one
            // of them the key the roots use; later calls reuse it.
            if (this.m_components.m_treeViewFilterOptions.ImageList == null)
            {
                this.m_components.m_treeViewFilterOptions.ImageList = new ImageList();
                this.m_components.m_treeViewFilterOptions.ImageList.Images.Add("Closed.png", Resources.Closed);
                this.m_components.m_treeViewFilterOptions.ImageList.Images.Add(Resources.EmailAttachmentIconIndex, Resources.Closed);
                this.m_components.m_treeViewFilterOptions.ImageList.ImageSize = new Size(14, 14);
            }
            // Each action type's icon is registered once under the type's name. A second entry for
            // the same type, such as move email in both menus, keeps the first icon.
            if (!this.m_components.m_treeViewFilterOptions.ImageList.Images.ContainsKey(myDelegateType.ToString()))
            {
                this.m_components.m_treeViewFilterOptions.ImageList.Images.Add(myDelegateType.ToString(), icon);
            }

            // The factory calls getActionGroup at click time, after AddActionToTreeView's handler
            // may have changed the selection, so the new node goes under the node that handler
            // settled on.
            treeMenuParent.DropDownItems.Add(downloadAction.GetDisplayString(), icon,
                me.AddActionToTreeView(treeMenuParent, () => me.AddDownloadActionUIElements(myDelegateType, me.getActionGroup(treeMenuParent), true)));
            return true;
        }


        private void LoadPreActionItems()
        {
            // The pre-actions menu offers only the move-email action.
            AddActionToTreeHeirarchy(this.m_menuItemAddPreAction, new MoveEmailAction(),
                    DownloadActionType.MOVE_EMAIL, Resources.folder);
        }

        private void LoadPostActionItems()
        {
            // Lookup-from-database is offered only when the save-to-database entry was added, that
            // is, when it qualifies for the current type, and the license is server or
            // workstation.
            if (AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new SaveToDbAction(),
                  DownloadActionType.STORE_METADATA_TO_DB, Resources.database))
            {
                if (_licData != null && (_licData.IsLicensedByType(LicenseType.Server) || _licData.IsLicensedByType(LicenseType.Workstation)))
                {
                    AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new LookupFromDbAction(),
                       DownloadActionType.LOOKUP_FROM_DB, Resources.database);
                }
            }

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new StoreCsvToDbAction(),
                  DownloadActionType.STORE_CSV_TO_DB, Resources.database);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new RunDependentRuleAction(),
                DownloadActionType.RUN_DEPENDENT_RULE, Resources.database);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new DocConversionAction(),
                DownloadActionType.CONVERT_DOCUMENTS, Resources.image);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new UploadToSharepointAction(),
                DownloadActionType.UPLOAD_TO_SHAREPOINT, Resources.image);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new MoveEmailAction(),
                DownloadActionType.MOVE_EMAIL, Resources.folder);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new DeleteEmailAction(),
                DownloadActionType.DELETE_EMAIL, Resources.database);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new RunScriptAction(),
                DownloadActionType.RUN_SCRIPT, Resources.copyIcon);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new RunCommandLineAction(),
                DownloadActionType.RUN_COMMAND_LINE, Resources.copyIcon);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new SaveMetaDataAction(),
                DownloadActionType.META_DATA_FILE, Resources.copyIcon);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new PrependMetaDataWithTextAction(),
                DownloadActionType.PREPEND_METADATA_WITH_TEXT, Resources.copyIcon);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new AdvancedExtractionAction(),
                DownloadActionType.ADVANCED_EXTRACTION_FIELD, Resources.web);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new MarkAsReadAction(),
                DownloadActionType.MARK_AS_READ, Resources.database);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new SaveNestedEmailAttachments(),
                DownloadActionType.SAVE_NESTED_EMAIL_ATTACHMENTS, Resources.web);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new ValidateFieldAction(),
                DownloadActionType.VALIDATE_FIELD, Resources.database);

            // OCR needs a server or workstation license, and with null license data it is not
            // offered.
            if (_licData != null && (_licData.IsLicensedByType(LicenseType.Server) || _licData.IsLicensedByType(LicenseType.Workstation)))
            {
                AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new OcrTesseractAction(),
                    DownloadActionType.OCR_TESSERACT, Resources.web);
            }

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new DownloadHttpFileAction(),
                DownloadActionType.DOWNLOAD_HTTP_FILE, Resources.web);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new DownloadAllHttpFilesAction(),
                DownloadActionType.DOWNLOAD_ALL_HTTP_FILES, Resources.web);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new CopySavedFileAction(),
                DownloadActionType.COPY_SAVED_FILE, Resources.gear);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new DeleteSavedFileAction(),
                DownloadActionType.DELETE_SAVED_FILE, Resources.trash);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new PrintAction(),
                DownloadActionType.PRINT_ACTION, Resources.database);

            AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new SendMailAction(),
                DownloadActionType.SEND_MAIL, Resources.database);
            // PDF split and collate share the same server-or-workstation license condition.
            if (_licData != null && (_licData.IsLicensedByType(LicenseType.Server) || _licData.IsLicensedByType(LicenseType.Workstation)))
            {
                //SplitPDFsAction
                AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new SplitPDFsAction(),
                    DownloadActionType.SPLIT_PDFS, Resources.pdf);

                AddActionToTreeHeirarchy(this.m_menuItemAddPostAction, new CollatePDFsAction(),
                    DownloadActionType.COLLATE_PDFS, Resources.pdf);
            }
        }

        /// <summary>
        /// Adds the download action UI elements.
        /// </summary>
        /// <param name="downloadActionType">Download action type.</param>
        /// <param name="da">Da.</param>
        /// <param name="node">Node.</param>
        /// <param name="showCriteria">Whether validation messages may be shown.</param>
        /// <returns>DownloadAction, TreeNode pair of the newly created node and its action</returns>
        private ActionNodeResult AddDownloadActionUIElements(DownloadActionType downloadActionType, DownloadAction da, TreeNode node, bool showCriteria)
        {
            // Dispatches on the action type to the helper that builds that action's node and tab
            // mapping. The as cast yields null when the given action is null or of another type,
            // and each helper then creates a default instance. SAVE_TO_DB and STORE_METADATA_TO_DB
            // share one helper, and an unlisted type returns null.
            switch (downloadActionType)
            {
                case DownloadActionType.ADVANCED_EXTRACTION_FIELD:
                    return AddAdvancedExtractionAction(da as AdvancedExtractionAction, node);

                case DownloadActionType.COLLATE_PDFS:
                    return AddCollatePDFsAction(da as CollatePDFsAction, node);

                case DownloadActionType.DOWNLOAD_HTTP_FILE:
                    return AddDownloadHttpFileAction(da as DownloadHttpFileAction, node, showCriteria);

                case DownloadActionType.DOWNLOAD_ALL_HTTP_FILES:
                    return AddDownloadAllHttpFileAction(da as DownloadAllHttpFilesAction, node, showCriteria);

                case DownloadActionType.DELETE_EMAIL:
                    return AddDeleteEmailAction(da as DeleteEmailAction, node);

                case DownloadActionType.RUN_DEPENDENT_RULE:
                    return AddRunDependentAction(da as RunDependentRuleAction, node);

                case DownloadActionType.META_DATA_FILE:
                    return AddSaveMetaDataAction(da as SaveMetaDataAction, node);

                case DownloadActionType.PREPEND_METADATA_WITH_TEXT:
                    return AddPrependMetaDataWithTextAction(da as PrependMetaDataWithTextAction, node);

                case DownloadActionType.RUN_COMMAND_LINE:
                    return AddRunCommandLineAction(da as RunCommandLineAction, node);

                case DownloadActionType.RUN_SCRIPT:
                    return AddRunScriptAction(da as RunScriptAction, node);

                case DownloadActionType.MARK_AS_READ:
                    return AddMarkAsReadAction(da as MarkAsReadAction, node);

                case DownloadActionType.MOVE_EMAIL:
                    return AddMoveEmailAction(da as MoveEmailAction, node);

                case DownloadActionType.SAVE_NESTED_EMAIL_ATTACHMENTS:
                    return AddSaveNestedEmailAttachments(da as SaveNestedEmailAttachments, node);

                case DownloadActionType.SAVE_TO_DB:
                case DownloadActionType.STORE_METADATA_TO_DB:
                    return AddSaveToDbAction(da as SaveToDbAction, node);
                case DownloadActionType.STORE_CSV_TO_DB:
                    return AddStoreCsvToDbAction(da as StoreCsvToDbAction, node);

                case DownloadActionType.LOOKUP_FROM_DB:
                    return AddLookupFromDbAction(da as LookupFromDbAction, node);

                case DownloadActionType.UPLOAD_TO_SHAREPOINT:
                    return AddUploadSharepointAction(da as UploadToSharepointAction, node);

                case DownloadActionType.CONVERT_DOCUMENTS:
                    return AddDocConversionAction(da as DocConversionAction, node);

                case DownloadActionType.OCR_TESSERACT:
                    return AddOcrTesseractAction(da as OcrTesseractAction, node);

                // UNZIP_FILES and FILENAME_FILTER are not offered by LoadPreActionItems or
                // LoadPostActionItems. This switch still builds nodes for them when given such
                // actions, for example from LoadDownloadActions.
                case DownloadActionType.UNZIP_FILES:
                    return AddUnzipFilesAction(da as UnzipFilesAction, node);

                case DownloadActionType.COPY_SAVED_FILE:
                    return AddCopySavedFileAction(da as CopySavedFileAction, node);

                case DownloadActionType.DELETE_SAVED_FILE:
                    return AddDeleteSavedFileAction(da as DeleteSavedFileAction, node);

                case DownloadActionType.PRINT_ACTION:
                    return AddPrintAction(da as PrintAction, node);

                case DownloadActionType.SEND_MAIL:
                    return AddSendMailAction(da as SendMailAction, node);

                case DownloadActionType.SPLIT_PDFS:
                    return AddSplitPDFsAction(da as SplitPDFsAction, node);

                case DownloadActionType.FILENAME_FILTER:
                    return AddFilenameFilterAction(da as FilenameFilterAction, node);

                case DownloadActionType.VALIDATE_FIELD:
                    return AddValidateFieldAction(da as ValidateFieldAction, node);

                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Builds the split-PDF node. The load delegate shows page bounds of zero or less as 1, so
        /// an unset PageStart of 0 displays as 1 and is saved as 1 once the tab's values are
        /// written back. A blank filename format shows the resource default.
        /// </summary>
        private ActionNodeResult AddSplitPDFsAction(SplitPDFsAction da, TreeNode node)
        {
            var _da = da;
            var result = new ActionNodeResult();

            if (_da == null)
            {
                _da = new SplitPDFsAction();
            }
            // TreeNodeCollection.Add appends, so each helper's node becomes the last child and
            // siblings appear in the order the helpers are called.
            var actionNode = node.Nodes.Add(_da.GetDisplayString());
            m_filterOptionsDetails.AddNodeMappings(actionNode, new TabLoader(actionNode, m_components.splitPDFsAction,
                _da, () =>
                {
                    m_components.splitIndividualPages.Checked = _da.SplitIndividualPages;
                    m_components.splitSpecificPages.Checked = _da.SpecificPages;
                    m_components.splitSpecificPageStart.Value = (_da.PageStart <= 0 ? 1 : _da.PageStart);
                    m_components.splitSpecificPageEnd.Value = (_da.PageEnd <= 0 ? 1 : _da.PageEnd);
                    m_components.splitFilenameFormat.Text =
                        (string.IsNullOrWhiteSpace(_da.FilenameFormat) ? Resources.Default_FilenameFormat : _da.FilenameFormat);
                }, () =>
                {
                    _da.SplitIndividualPages = m_components.splitIndividualPages.Checked;
                    _da.SpecificPages = m_components.splitSpecificPages.Checked;
                    _da.PageStart = (int)m_components.splitSpecificPageStart.Value;
                    _da.PageEnd = (int)m_components.splitSpecificPageEnd.Value;
                    _da.FilenameFormat = m_components.splitFilenameFormat.Text;
                }));

            result.Action = _da;
            result.Node = actionNode;
            return result;
        }

        /// <summary>
        /// Builds the filename-filter node; its tab has one text field bound to FilenameFilter in
        /// both directions.
        /// </summary>
        private ActionNodeResult AddFilenameFilterAction(FilenameFilterAction da, TreeNode node)
        {
            var _da = da;
            var result = new ActionNodeResult();

            if (_da == null)
            {
                _da = new FilenameFilterAction();
            }
            var actionNode = node.Nodes.Add(_da.GetDisplayString());
            m_filterOptionsDetails.AddNodeMappings(actionNode, new TabLoader(actionNode, m_components.FilenameFilterAction,
                _da, () =>
                {
                    m_components.FilenameFilterField.Text =_da.FilenameFilter;
                }, () =>
                {
                    _da.FilenameFilter = m_components.FilenameFilterField.Text;
                }));

            result.Action = _da;
            result.Node = actionNode;
            return result;
        }

        /// <summary>
        /// Builds the collate-PDF node. Loading writes the default name attachments.pdf into the
        /// action itself when FilenameFormat is blank, so the model changes even if nothing is
        /// saved afterwards.
        /// </summary>
        private ActionNodeResult AddCollatePDFsAction(CollatePDFsAction da, TreeNode node)
        {
            var _da = da;
            var result = new ActionNodeResult();

            if (_da == null)
            {
                _da = new CollatePDFsAction();
            }
            var actionNode = node.Nodes.Add(_da.GetDisplayString());
            m_filterOptionsDetails.AddNodeMappings(actionNode, new TabLoader(actionNode, m_components.collatePDFsAction,
                _da, () =>
                {
                    // A selection is forced before the index is set from the model, so the combo
                    // is not left at -1.
                    if (this.m_components.collatePDFsFileTypes.SelectedIndex == -1)
                    {
                        this.m_components.collatePDFsFileTypes.SelectedIndex = 0;
                    }

                    if (string.IsNullOrWhiteSpace(_da.FilenameFormat))
                    {
                        _da.FilenameFormat = "attachments.pdf";
                    }
                    m_components.collateFilename.Text = (_da.FilenameFormat);

                    // The enum's integer value is used as the combo index, while saving maps the
                    // index back through Enum.GetValues order. The two agree only when the values
                    // run 0, 1, 2 and so on in the same order as the combo items.
                    this.m_components.collatePDFsFileTypes.SelectedIndex = (int)_da.CollatePDFsFileTypes;
                    m_components.collateDeleteAfterCollation.Checked = _da.DeleteAllSources;
                    m_components.checkBoxOrderBodyLast.Checked = _da.OrderingBodyEnd;
                }, () =>
                {
                    _da.FilenameFormat = (m_components.collateFilename.Text);

                    if (this.m_components.collatePDFsFileTypes.SelectedIndex == -1)
                    {
                        this.m_components.collatePDFsFileTypes.SelectedIndex = 0;
                    }
                    // Enum.GetValues returns members sorted by value, so index 2, for example,
                    // becomes the third value in that order.
                    _da.CollatePDFsFileTypes = (CollatePDFsFileTypes)Enum.GetValues(typeof(CollatePDFsFileTypes)).GetValue(this.m_components.collatePDFsFileTypes.SelectedIndex);
                    _da.DeleteAllSources = m_components.collateDeleteAfterCollation.Checked;
                    _da.OrderingBodyEnd = m_components.checkBoxOrderBodyLast.Checked;
                }));

            result.Action = _da;
            result.Node = actionNode;
            return result;
        }

        /// <summary>
        /// Opens the conversion dialog with the current rows and the rule's extractions. On OK, a
        /// row and its ConversionDetail are added together through CreateConversionListViewItem.
        /// </summary>
        private void AddConversion_Click(object sender, EventArgs e)
        {
            ConversionForm conversionForm = new ConversionForm(this.m_components.listViewConversions.Items, _licData);
            conversionForm.SetExtractions(m_editRuleGroup.Extractions);

            if (conversionForm.ShowDialog() == DialogResult.OK)
            {
                ListViewItem item = CreateConversionListViewItem(conversionForm);
                this.m_components.listViewConversions.Items.Add(item);
                this.m_components.listViewConversions.Refresh();
            }
        }

        /// <summary>
        /// Removes each selected row's mapping entry along with the row, keeping the mapping
        /// limited to rows still in the list.
        /// </summary>
        private void RemoveConversion_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in this.m_components.listViewConversions.SelectedItems)
            {
                m_conversionToListViewItemMapping.Remove(item);
                this.m_components.listViewConversions.Items.Remove(item);
                this.m_components.listViewConversions.Refresh();
            }
        }

        /// <summary>
        /// Opens the dialog pre-filled with the first selected row's detail; on OK, a row built
        /// from the dialog is appended to the list.
        /// </summary>
        private void EditConversion_Click(object sender, EventArgs e)
        {
            if (this.m_components.listViewConversions.SelectedItems.Count > 0)
            {
                ConversionDetail detail = ConversionDetailForListViewItem(this.m_components.listViewConversions.SelectedItems[0]);
                ConversionForm conversionForm = new ConversionForm(this.m_components.listViewConversions.Items, _licData, detail);
                conversionForm.SetExtractions(m_editRuleGroup.Extractions);
                if (conversionForm.ShowDialog() == DialogResult.OK)
                {
                    ListViewItem item = CreateConversionListViewItem(conversionForm);
                    this.m_components.listViewConversions.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Builds a ConversionDetail from the dialog's getters and a four-column row of source
        /// type, target type, filename format and run-rules text, then registers the pair.
        /// GetRunRules must return text that bool.Parse accepts, such as True or false, or a
        /// FormatException is thrown.
        /// </summary>
        private ListViewItem CreateConversionListViewItem(ConversionForm conversionForm)
        {
            ConversionDetail detail = new ConversionDetail();
            detail.ConvertFromType = conversionForm.GetConvertFromType();
            detail.ConvertToType = conversionForm.GetConvertToType();
            detail.SaveFilenameFormat = conversionForm.GetSaveFilenameFormat();
            detail.RunRules = bool.Parse(conversionForm.GetRunRules());
            detail.Security = conversionForm.BuildSecurityInfo();
            detail.ImageResolution = conversionForm.GetResolution();
            detail.ImageCompression = conversionForm.GetImageCompression();
            detail.ImageQuality = conversionForm.GetImageQuality();
            detail.FitToPage = conversionForm.ShouldFitToPage();
            detail.Margins = conversionForm.ShouldApplyMargins();
            detail.AutofitRowsColumns = conversionForm.ShouldAutofit();
            detail.EmailSkipAttachments = conversionForm.ShouldSkipAttachments();
            detail.EmailSkipHeader = conversionForm.ShouldSkipHeader();

            ListViewItem item = new ListViewItem(new string[] {
                conversionForm.GetConvertFromType(),
                conversionForm.GetConvertToType(),
                conversionForm.GetSaveFilenameFormat(),
                conversionForm.GetRunRules()
            });
            m_conversionToListViewItemMapping.Add(item, detail);
            return item;
        }

        /// <summary>
        /// Indexer lookup, so a row missing from the mapping throws KeyNotFoundException; every row
        /// must be created through one of the mapping paths.
        /// </summary>
        private ConversionDetail ConversionDetailForListViewItem(ListViewItem item)
        {
            return m_conversionToListViewItemMapping[item];
        }

        /// <summary>
        /// Builds the advanced-extraction node. The source enum is shown by its name and parsed
        /// back with Enum.Parse from the combo's selected item, so the combo items must be the
        /// enum's member names. With no selection, the source is left unchanged.
        /// </summary>
        private ActionNodeResult AddAdvancedExtractionAction(AdvancedExtractionAction da, TreeNode node)
        {
            var self = this;
            var result = new ActionNodeResult();

            //Add default, if not provided
            if (da == null)
            {
                da = new AdvancedExtractionAction();
            }
            var actionNode = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(actionNode,
                new TabLoader(actionNode, m_components.advancedExtraction,
                da, () =>
                {
                    self.m_components.advancedFieldName.Text = da.Extraction.FieldName;
                    string source = da.Extraction.Source.ToString();
                    self.m_components.advancedSource.Text = source;
                    self.m_components.advancedSource.SelectedItem = source;
                    // HeaderName is copied only when non-null. Otherwise the shared header box
                    // keeps its previous text, which the save delegate then writes into this
                    // action.
                    if (da.Extraction.HeaderName != null)
                    {
                        self.m_components.advancedHeader.Text = da.Extraction.HeaderName;
                    }

                }, () =>
                {
                    da.Extraction.FieldName = self.m_components.advancedFieldName.Text;
                    da.Extraction.HeaderName = self.m_components.advancedHeader.Text;
                    if (self.m_components.advancedSource.SelectedItem != null)
                    {
                        da.Extraction.Source = (ExtractionSource)Enum.Parse(typeof(ExtractionSource), self.m_components.advancedSource.SelectedItem.ToString());
                    }
                }));

            result.Action = da;
            result.Node = actionNode;
            return result;
        }

        /// <summary>
        /// Builds the document-conversion node, whose tab lists conversions. Loading clears and
        /// refills both the list and the row mapping from ConversionDetails, creating an empty list
        /// first if it is null.
        /// </summary>
        private ActionNodeResult AddDocConversionAction(DocConversionAction da, TreeNode node)
        {
            var self = this;
            var result = new ActionNodeResult();

            if (da == null)
            {
                da = new DocConversionAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());
            // All tab pages are removed when the node is created; UpdateActionsModel adds the
            // node's page back when it is selected.
            this.m_components.actionsPanel.TabPages.Clear();

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.convertDocument,
                da, () =>
            {
                m_components.listViewConversions.Items.Clear();
                m_conversionToListViewItemMapping.Clear();

                if (da.ConversionDetails == null)
                {
                    da.ConversionDetails = new List<ConversionDetail>();
                }

                foreach (var conversionDetail in da.ConversionDetails)
                {
                    // Without a server license, only conversions whose target is IMAGE are listed.
                    // Because the save delegate rebuilds ConversionDetails from the listed rows
                    // alone, unlisted conversions are not kept once the tab's values are written
                    // back.
                    if ((this._licData != null && this._licData.IsLicenseTypeServer()) ||
                        conversionDetail.ConvertToType == "IMAGE")
                    {
                        ListViewItem item = new ListViewItem(new String[] {
                                    conversionDetail.ConvertFromType,
                                    conversionDetail.ConvertToType,
                                    conversionDetail.SaveFilenameFormat,
                                    conversionDetail.RunRules.ToString(),
                                });
                        m_conversionToListViewItemMapping.Add(item, conversionDetail);
                        self.m_components.listViewConversions.Items.Add(item);
                        self.m_components.listViewConversions.Refresh();
                    }
                }

                m_components.deleteFileAfterConversion.Checked = da.DeleteFileAfterConversion;
                m_components.ignoreFailures.Checked = da.IgnoreFailures;
            },
            () =>
            {
                // The new list follows the list view's row order, with each row resolved through
                // the mapping.
                List<ConversionDetail> set = new List<ConversionDetail>();
                foreach (ListViewItem listViewItem in self.m_components.listViewConversions.Items)
                {
                    set.Add(ConversionDetailForListViewItem(listViewItem));
                }
                da.ConversionDetails = set;
                da.DeleteFileAfterConversion = m_components.deleteFileAfterConversion.Checked;
                da.IgnoreFailures = m_components.ignoreFailures.Checked;
            }));
            result.Action = da;
            result.Node = ttn;
            return result;
        }

        /// <summary>
        /// Builds the OCR node. A null filename format shows the resource default, which is saved
        /// as shown when the tab's values are written back.
        /// </summary>
        private ActionNodeResult AddOcrTesseractAction(OcrTesseractAction da, TreeNode node)
        {
            RuleActionViewModel self = this;
            ActionNodeResult ret = new ActionNodeResult();

            if (da == null)
            {
                da = new OcrTesseractAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            this.m_components.actionsPanel.TabPages.Clear();

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.OCRTesseract,
                    da, () =>
                    {
                        m_components.tesseractOCRFilenameFormat.Text =
                            (da.SaveFilenameFormat == null ? Resources.Default_OCR_FilenameFormat : da.SaveFilenameFormat);
                        m_components.tesseractOCRFileLanguage.Text = da.Language;
                    },
                    () =>
                    {
                        da.SaveFilenameFormat = m_components.tesseractOCRFilenameFormat.Text;
                        da.Language = m_components.tesseractOCRFileLanguage.Text;
                    }));

            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Builds the single HTTP file download node. ValidateDownloadLinkAction runs when the node
        /// is created and again each time the tab's values are saved, with showCriteria deciding
        /// whether its message box may appear.
        /// </summary>
        private ActionNodeResult AddDownloadHttpFileAction(DownloadHttpFileAction da, TreeNode node, bool showCriteria)
        {
            RuleActionViewModel self = this;
            ValidateDownloadLinkAction(showCriteria);
            ActionNodeResult ret = new ActionNodeResult();

            if (da == null)
            {
                da = new DownloadHttpFileAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.DownloadHttpFile,
                da, () =>
                {
                    m_components.downloadHttpFileFormat.Text =
                        (string.IsNullOrWhiteSpace(da.FilenameFormat) ? Resources.Default_Downloaded_filename_format : da.FilenameFormat);
                    m_components.downloadHttpRunAllRulesOnFile.Checked = da.RunAllRulesOnDownloadedFile;
                    m_components.extractionFieldName.Text = da.ExtractionFieldName;
                },
                () =>
                {
                    da.ExtractionFieldName = m_components.extractionFieldName.Text;
                    da.FilenameFormat = m_components.downloadHttpFileFormat.Text;
                    da.RunAllRulesOnDownloadedFile = m_components.downloadHttpRunAllRulesOnFile.Checked;
                    ValidateDownloadLinkAction(showCriteria);
                }));

            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Builds the download-all node, checking the link sources once at creation. A blank
        /// filename format leaves the shared format box as it was rather than clearing it; the
        /// regex lists, valid file types and validation-failure flag go both ways.
        /// </summary>
        private ActionNodeResult AddDownloadAllHttpFileAction(DownloadAllHttpFilesAction da, TreeNode node, bool showCriteria)
        {
            RuleActionViewModel self = this;
            ValidateDownloadLinkAction(showCriteria);
            ActionNodeResult ret = new ActionNodeResult();

            if (da == null)
            {
                da = new DownloadAllHttpFilesAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.DownloadAllHttpFile,
                da,
                () =>
                {
                    m_components.downloadAllHttpFilesIncludeRegex.Text = da.IncludeList;
                    m_components.downloadAllHttpFilesExcludeRegex.Text = da.ExcludeList;
                    if (da.FilenameFormat != null && !string.IsNullOrWhiteSpace(da.FilenameFormat))
                    {
                        m_components.downloadAllHttpFileFormat.Text = da.FilenameFormat;
                    }
                    m_components.downloadAllhttpRunAllRulesOnFile.Checked = da.RunAllRulesOnDownloadedFile;
                    m_components.downloadAllHttpValidFileTypesField.Text = da.ValidFileTypes;
                    m_components.ignoreValidationFailuresCheckbox.Checked = da.IgnoreValidationFailures;
                },
                () =>
                {
                    da.IncludeList = m_components.downloadAllHttpFilesIncludeRegex.Text;
                    da.ExcludeList = m_components.downloadAllHttpFilesExcludeRegex.Text;
                    da.FilenameFormat = m_components.downloadAllHttpFileFormat.Text;
                    da.RunAllRulesOnDownloadedFile = m_components.downloadAllhttpRunAllRulesOnFile.Checked;
                    da.ValidFileTypes = m_components.downloadAllHttpValidFileTypesField.Text;
                    da.IgnoreValidationFailures = m_components.ignoreValidationFailuresCheckbox.Checked;
                }));

            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Processes the save nested email attachments.
        /// </summary>
        /// <param name="da">Download action.</param>
        /// <param name="node">Node.</param>
        private ActionNodeResult AddSaveNestedEmailAttachments(SaveNestedEmailAttachments da, TreeNode node)
        {

            // Defaults the action when none is given. The include and exclude lists and the
            // run-all-rules flag go both ways, and a blank filename format leaves the box's
            // previous text.
            if (da == null)
            {
                da = new SaveNestedEmailAttachments();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());
            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.SaveNestedEmailDetails,
                da, () =>
                {
                    m_components.saveEmailFilenameIncludeRegex.Text = da.IncludeList;
                    m_components.saveEmailFilenameExcludeRegex.Text = da.ExcludeList;

                    if (da.FilenameFormat != null && !string.IsNullOrWhiteSpace(da.FilenameFormat))
                    {
                        m_components.saveEmailAttachmentsFilenameFormat.Text = da.FilenameFormat;
                    }
                    m_components.saveEmailAllowFilenameMatchingOnDownloadedFiles.Checked = da.RunAllRulesOnDownloadedFile;
                },
                () =>
                {
                    da.IncludeList = m_components.saveEmailFilenameIncludeRegex.Text;
                    da.ExcludeList = m_components.saveEmailFilenameExcludeRegex.Text;
                    da.FilenameFormat = m_components.saveEmailAttachmentsFilenameFormat.Text;
                    da.RunAllRulesOnDownloadedFile = m_components.saveEmailAllowFilenameMatchingOnDownloadedFiles.Checked;
                }));

            ActionNodeResult ret = new ActionNodeResult();
            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Builds the mark-as-read node without calling AddNodeMappings, so the node has no
        /// registered model, tab page or handlers.
        /// </summary>
        private ActionNodeResult AddMarkAsReadAction(MarkAsReadAction da, TreeNode node)
        {

            if (da == null)
            {
                da = new MarkAsReadAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            ActionNodeResult ret = new ActionNodeResult();
            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }
        /// <summary>
        /// Validates that at least one of the two checkboxes is checked, defaulting to the body-based one.
        /// </summary>
        /// <param name="interactive"></param>
        public void ValidateDownloadLinkAction(bool interactive)
        {
            // When neither header-based nor body-based link extraction is checked, the body-based
            // box is checked, and the error box explaining this appears only when interactive is
            // true. If either box is already checked, nothing changes.
            if (!this.m_components.tabEnableHeaderBasedDownloadLinks.Checked
                        && !this.m_components.tabEnableBodyBasedDownloadLinks.Checked)
            {
                this.m_components.tabEnableBodyBasedDownloadLinks.Checked = true;
                if (interactive)
                {
                    MessageBox.Show(Resources.DownloadLinkIsDefaultedToBody,
                        Resources.MissingExtractionSource,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }



        /// <summary>
        /// Builds the unzip node. File filters are stored as the text box's lines, one filter per
        /// line, in both directions.
        /// </summary>
        private ActionNodeResult AddUnzipFilesAction(UnzipFilesAction da, TreeNode node)
        {
            RuleActionViewModel self = this;
            ActionNodeResult ret = new ActionNodeResult();

            if (da == null)
            {
                da = new UnzipFilesAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.UnzipFiles,
                da, () =>
                {
                    m_components.UnzipAllRules.Checked = da.RunAllRules;
                    m_components.UnzipDeleteZipFile.Checked = da.ShouldDeleteZipFile;
                    m_components.UnzipFileFilters.Lines = da.FilesFilter;
                    m_components.PreserveDirStructure.Checked = da.PreserveDirStructure;
                },
                () =>
                {
                    da.RunAllRules = m_components.UnzipAllRules.Checked;
                    da.ShouldDeleteZipFile = m_components.UnzipDeleteZipFile.Checked;
                    da.FilesFilter = m_components.UnzipFileFilters.Lines;
                    da.PreserveDirStructure = m_components.PreserveDirStructure.Checked;
                }));

            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Builds the upload node. The password is held encrypted in the action and is decrypted
        /// only into the password control's SecureText, while the visible text is just mask
        /// characters.
        /// </summary>
        private ActionNodeResult AddUploadSharepointAction(UploadToSharepointAction da, TreeNode node)
        {
            var result = new ActionNodeResult();

            UploadToSharepointAction actionCast = da as UploadToSharepointAction;

            if (actionCast == null)
            {
                actionCast = new UploadToSharepointAction();
            }
            var parent = node.Nodes.Add(actionCast.GetDisplayString());

            result.Action = actionCast;
            result.Node = parent;
            m_filterOptionsDetails.AddNodeMappings(parent, new TabLoader(parent, m_components.uploadToSharepointAction,
                actionCast, () =>
                {
                    m_components.uploadToSharepointCredType.Text = actionCast.CredType;
                    m_components.uploadToSharepointCredUsername.Text = actionCast.CredUsername;
                    // A null stored password gives an empty secure string.
                    m_components.uploadToSharepointCredPassword.SecureText
                        = (actionCast.CredPassword == null ? Base.StringToSecureString(string.Empty)
                        : Base.StringToSecureString(EncryptionUtils.DecryptStringAES(actionCast.CredPassword, EncryptionUtils._ss)));

                    // Text gets PasswordChar repeated SecureText.Length times, for example eight
                    // mask characters for an eight-character password, so the real value is not
                    // placed in Text.
                    this.m_components.uploadToSharepointCredPassword.Text = new string(this.m_components.uploadToSharepointCredPassword.PasswordChar, m_components.uploadToSharepointCredPassword.SecureText.Length);
                    m_components.uploadToSharepointSite.Text = actionCast.SharepointSite;
                    m_components.uploadToSharepointFolder.Text = actionCast.Folder;
                    m_components.uploadToSharepointOverwriteFiles.Checked = actionCast.OverwriteFiles;

                }, () =>
                {
                    actionCast.CredType = m_components.uploadToSharepointCredType.Text;
                    actionCast.CredUsername = m_components.uploadToSharepointCredUsername.Text;

                    // The password is re-encrypted only when the secure text is non-empty, so
                    // leaving the field empty keeps the previously stored password.
                    if (m_components.uploadToSharepointCredPassword.SecureText != null
                         && m_components.uploadToSharepointCredPassword.SecureText.Length > 0)
                    {
                        actionCast.CredPassword = EncryptionUtils.EncryptStringAES(Base.SecureStringToString(m_components.uploadToSharepointCredPassword.SecureText), EncryptionUtils._ss);
                    }

                    actionCast.SharepointSite = m_components.uploadToSharepointSite.Text;
                    // The folder is stored with a leading caret: Docs becomes ^Docs, while ^Docs
                    // stays as it is.
                    actionCast.Folder = (m_components.uploadToSharepointFolder.Text.StartsWith("^") ? m_components.uploadToSharepointFolder.Text : "^" + m_components.uploadToSharepointFolder.Text);
                    actionCast.OverwriteFiles = m_components.uploadToSharepointOverwriteFiles.Checked;
                }));
            return result;
        }

        /// <summary>
        /// Tests the connection for the selected upload action; other selections and nodes without
        /// a handler return early. The node's show trigger, the one UpdateActionsModel runs for a
        /// node being left, is invoked before TestConnection. Any exception is logged as a warning
        /// and its message shown.
        /// </summary>
        void TestSettings(object sender, EventArgs e)
        {
            if (this.m_components.m_treeViewFilterOptions.SelectedNode == null)
                return;
            var upload = m_filterOptionsDetails.GetModelForNode(m_components.m_treeViewFilterOptions.SelectedNode);
            TabLoader details = m_filterOptionsDetails.GetDetailsHandlerForNode(m_components.m_treeViewFilterOptions.SelectedNode);

            if (upload.GetType() != typeof(UploadToSharepointAction) || details == null)
                return;
            UploadToSharepointAction up = (UploadToSharepointAction)upload;

            try
            {
                details.GetShowTrigger().Invoke();

                up.TestConnection();
                MessageBox.Show(Resources.ConnectionSuccess);
            }
            catch (Exception err)
            {
                _log.Warn(Resources.UnhandledExceptionTestingSharepointSettings, err);
                MessageBox.Show(Resources.SomethingWentWrongWhenTryingToCheckTheSharepointSettings + err.Message);
            }
        }

        /// <summary>
        /// Builds the CSV-to-database node. The connection name is selected only when it is one of
        /// the combo's items, and the sheet names and checked field list are rebuilt from the
        /// action on each load.
        /// </summary>
        private ActionNodeResult AddStoreCsvToDbAction(StoreCsvToDbAction da, TreeNode node)
        {
            RuleActionViewModel self = this;
            StoreCsvToDbAction actionCast = da as StoreCsvToDbAction;

            if (da == null)
            {
                actionCast = new StoreCsvToDbAction();
            }
            TreeNode ttn = node.Nodes.Add(actionCast.GetDisplayString());
            ActionNodeResult ret = new ActionNodeResult();

            ret.Action = actionCast;
            ret.Node = ttn;

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.storeCsvToDb,
                    actionCast,
                    () =>
                    {
                        if (!string.IsNullOrWhiteSpace(actionCast.SourceName)
                            && self.m_components.StoreCsvToDb_DbConnections.Items.Contains(actionCast.SourceName))
                        {
                            self.m_components.StoreCsvToDb_DbConnections.SelectedItem = actionCast.SourceName;
                        }
                        if (!string.IsNullOrWhiteSpace(actionCast.TableName))
                            self.m_components.StoreCsvToDb_TableName.Text = actionCast.TableName;
                        if (actionCast.SqlTemplates != null && actionCast.SqlTemplates.Length > 0)
                        {
                            self.m_components.StoreCsvToDb_SqlTemplates.Lines = actionCast.SqlTemplates;
                        }
                        self.m_components.NeedsHeaderCheckbox.Checked = actionCast.StartsWithHeaderRow;
                        self.m_components.headerRowStartIndex.Value = actionCast.RowStartIndex;
                        self.m_components.headerColumnStartIndex.Value = actionCast.ColumnStartIndex;
                        self.m_components.StoreCsvToDb_SheetNames.Items.Clear();
                        if (actionCast.SheetNames != null)
                        {
                            self.m_components.StoreCsvToDb_SheetNames.Items.AddRange(actionCast.SheetNames);
                        }

                        self.m_components.StoreCsvToDb_SheetNames.SelectedItem = actionCast.SelectedSheetName;

                        self.m_components.FieldInfoList.Items.Clear();

                        // Each field column is added with its Selected flag as the check state;
                        // resetting SelectedIndex afterwards leaves no row highlighted.
                        foreach (var val in actionCast.FieldInfosByCsvFieldName)
                        {
                            var index = self.m_components.FieldInfoList.Items.Add(val.ColumnName);
                            self.m_components.FieldInfoList.SetItemChecked(index, val.Selected);
                        }
                        self.m_components.FieldInfoList.SelectedIndex = -1;
                    },
                    () =>
                    {
                        actionCast.SqlTemplates = self.m_components.StoreCsvToDb_SqlTemplates.Lines;
                        // With no connection selected, SourceName is set to null.
                        if (self.m_components.StoreCsvToDb_DbConnections.SelectedItem != null)
                        {
                            actionCast.SourceName = self.m_components.StoreCsvToDb_DbConnections.SelectedItem.ToString();
                        }
                        else
                        {
                            actionCast.SourceName = null;
                        }
                        actionCast.TableName = self.m_components.StoreCsvToDb_TableName.Text;
                        actionCast.StartsWithHeaderRow = self.m_components.NeedsHeaderCheckbox.Checked;
                        actionCast.RowStartIndex = (int)self.m_components.headerRowStartIndex.Value;
                        actionCast.ColumnStartIndex = (int)self.m_components.headerColumnStartIndex.Value;
                        actionCast.SelectedSheetName = (self.m_components.StoreCsvToDb_SheetNames.SelectedItem == null
                            ? null
                            : self.m_components.StoreCsvToDb_SheetNames.SelectedItem.ToString());
                        // SheetNames becomes a new array sized to the combo's item count and
                        // filled by CopyTo, so it matches the combo's items, even when there are
                        // none.
                        actionCast.SheetNames = new string[self.m_components.StoreCsvToDb_SheetNames.Items.Count];
                        self.m_components.StoreCsvToDb_SheetNames.Items.CopyTo(actionCast.SheetNames, 0);
                    }));

            return ret;
        }
        /// <summary>
        /// Builds the save-to-database node, also used for STORE_METADATA_TO_DB. Unlike the CSV
        /// variant, a missing connection selection leaves SourceName unchanged, and ValidateFields
        /// runs on the action after each load.
        /// </summary>
        private ActionNodeResult AddSaveToDbAction(SaveToDbAction da, TreeNode node)
        {
            RuleActionViewModel self = this;
            SaveToDbAction actionCast = da as SaveToDbAction;

            if (da == null)
            {
                actionCast = new SaveToDbAction();
            }
            TreeNode ttn = node.Nodes.Add(actionCast.GetDisplayString());
            ActionNodeResult ret = new ActionNodeResult();

            ret.Action = actionCast;
            ret.Node = ttn;

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.SaveToDbDetails,
                    actionCast,
                    () =>
                    {
                        if (!string.IsNullOrWhiteSpace(actionCast.SourceName)
                            && self.m_components.SaveToDB_DbConnectionName.Items.Contains(actionCast.SourceName))
                        {
                            self.m_components.SaveToDB_DbConnectionName.SelectedItem = actionCast.SourceName;
                        }
                        if (!string.IsNullOrWhiteSpace(actionCast.TableName))
                            self.m_components.SaveToDB_TableName.Text = actionCast.TableName;
                        if (actionCast.SqlTemplates != null && actionCast.SqlTemplates.Length > 0)
                        {
                            self.m_components.SaveToDB_SqlTemplates.Lines = actionCast.SqlTemplates;
                        }
                        self.m_components.SaveToDB_RunOnceCheckbox.Checked = actionCast.RunOnceForEveryEmail;
                        actionCast.ValidateFields();
                    },
                    () =>
                    {
                        actionCast.SqlTemplates = self.m_components.SaveToDB_SqlTemplates.Lines;
                        if (self.m_components.SaveToDB_DbConnectionName.SelectedItem != null)
                        {
                            actionCast.SourceName = self.m_components.SaveToDB_DbConnectionName.SelectedItem.ToString();
                        }
                        actionCast.TableName = self.m_components.SaveToDB_TableName.Text;
                        actionCast.RunOnceForEveryEmail = this.m_components.SaveToDB_RunOnceCheckbox.Checked;
                    }));

            return ret;
        }

        static public string ConvertAttachmentTypeToFriendlyString(string input)
        {
            // Turns an enum name into combo text by replacing underscores with spaces and
            // lower-casing, so SOME_NAME becomes some name.
            return input.Replace('_', ' ').ToLowerInvariant();
        }

        static public SendMailAttachmentType ConvertFriendlyStringToAttachmentType(string input)
        {
            // Reverses ConvertAttachmentTypeToFriendlyString: some name becomes SOME_NAME before
            // Enum.Parse, which is case-sensitive here, so the round trip works only for
            // upper-case member names. Text matching no member throws ArgumentException.
            return (SendMailAttachmentType)Enum.Parse(typeof(SendMailAttachmentType), input.Replace(' ', '_').ToUpperInvariant());
        }

        /// <summary>
        /// Adds the lookup from database action.
        /// </summary>
        /// <param name="da">Download action.</param>
        /// <param name="node">Selected node.</param>
        private ActionNodeResult AddLookupFromDbAction(LookupFromDbAction da, TreeNode node)
        {
            // Builds the lookup-from-database node. Loading resets the connection, table and SQL
            // template controls when the action has no value, so nothing from a previously shown
            // action carries over; ValidateFields then runs on the action.
            RuleActionViewModel self = this;
            LookupFromDbAction actionCast = da as LookupFromDbAction;

            if (da == null)
            {
                actionCast = new LookupFromDbAction();
            }
            TreeNode ttn = node.Nodes.Add(actionCast.GetDisplayString());
            ActionNodeResult ret = new ActionNodeResult();

            ret.Action = actionCast;
            ret.Node = ttn;

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.LookupFromDbDetails,
                    actionCast,
                    () =>
                    {
                        if (!string.IsNullOrWhiteSpace(actionCast.SourceName)
                            && self.m_components.LookupFromDb_DbConnectionName.Items.Contains(actionCast.SourceName))
                        {
                            self.m_components.LookupFromDb_DbConnectionName.SelectedItem = actionCast.SourceName;
                        }
                        else
                        {
                            self.m_components.LookupFromDb_DbConnectionName.SelectedItem = null;
                        }

                        if (!string.IsNullOrWhiteSpace(actionCast.TableName))
                        {
                            self.m_components.LookupFromDb_TableName.Text = actionCast.TableName;
                        }
                        else
                        {
                            self.m_components.LookupFromDb_TableName.Text = string.Empty;
                        }
                        if (actionCast.SqlTemplates != null && actionCast.SqlTemplates.Length > 0)
                        {
                            self.m_components.LookupFromDb_SqlTemplates.Lines = actionCast.SqlTemplates;
                        }
                        else
                        {
                            self.m_components.LookupFromDb_SqlTemplates.Lines = new string[0];
                        }

                        actionCast.ValidateFields();
                    },
                    () =>
                    {
                        actionCast.SqlTemplates = self.m_components.LookupFromDb_SqlTemplates.Lines;
                        if (self.m_components.LookupFromDb_DbConnectionName.SelectedItem != null)
                        {
                            actionCast.SourceName = self.m_components.LookupFromDb_DbConnectionName.SelectedItem.ToString();
                        }
                        actionCast.TableName = self.m_components.LookupFromDb_TableName.Text;
                        if (self.m_components.LookupFromDb_SqlTemplates.Lines != null && self.m_components.LookupFromDb_SqlTemplates.Lines.Length > 0)
                        {
                            actionCast.SqlTemplates = self.m_components.LookupFromDb_SqlTemplates.Lines;
                        }
                    }));

            return ret;
        }

        /// <summary>
        /// Adds the run dependent rule action.
        /// </summary>
        /// <param name="da">Download action.</param>
        /// <param name="node">Selected node.</param>
        private ActionNodeResult AddRunDependentAction(RunDependentRuleAction da, TreeNode node)
        {
            // Builds the run-dependent-rule node. Any exception from selecting the stored rule
            // name is swallowed, leaving the combo as it was, and saving reads the combo's Text
            // rather than its selected item.
            RuleActionViewModel self = this;
            RunDependentRuleAction actionCast = da as RunDependentRuleAction;

            if (da == null)
            {
                actionCast = new RunDependentRuleAction();
            }
            TreeNode ttn = node.Nodes.Add(actionCast.GetDisplayString());
            ActionNodeResult ret = new ActionNodeResult();

            ret.Action = actionCast;
            ret.Node = ttn;

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.RunDependentRuleDetails,
                    actionCast,
                    () =>
                    {

                        try
                        {
                            self.m_components.DependentRuleName.SelectedItem = actionCast.DependentRuleName;
                        }
                        catch (Exception)
                        {
                            //do nothing
                        }
                    },
                    () =>
                    {
                        actionCast.DependentRuleName = self.m_components.DependentRuleName.Text;
                    }));

            return ret;
        }

        /// <summary>
        /// Builds the validate-field node. Each radio button is checked when the stored criteria
        /// matches it. On save, the last checked button wins, and with none checked the criteria
        /// stays unchanged.
        /// </summary>
        private ActionNodeResult AddValidateFieldAction(ValidateFieldAction da, TreeNode node)
        {
            RuleActionViewModel self = this;
            ValidateFieldAction actionCast = da as ValidateFieldAction;

            if (da == null)
            {
                actionCast = new ValidateFieldAction();
            }
            TreeNode ttn = node.Nodes.Add(actionCast.GetDisplayString());
            ActionNodeResult ret = new ActionNodeResult();

            ret.Action = actionCast;
            ret.Node = ttn;

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.ValidateFieldDetails,
                    actionCast,
                    () =>
                    {

                        self.m_components.radioButton_ValidateIfNull.Checked = (actionCast.Criteria == ValidateFieldCriteria.IS_NULL);
                        self.m_components.radioButton_ValidateIfNotNull.Checked = (actionCast.Criteria == ValidateFieldCriteria.NOT_NULL);
                        self.m_components.radioButton_ValidateIfRegex.Checked = (actionCast.Criteria == ValidateFieldCriteria.REGEX);
                        self.m_components.validateFieldName.Text = actionCast.ValidateFieldName;
                        self.m_components.validateFieldRegex.Text = actionCast.ValidateFieldMatches;
                    },
                    () =>
                    {
                        if (self.m_components.radioButton_ValidateIfNull.Checked)
                        {
                            actionCast.Criteria = ValidateFieldCriteria.IS_NULL;
                        }
                        if (self.m_components.radioButton_ValidateIfNotNull.Checked)
                        {
                            actionCast.Criteria = ValidateFieldCriteria.NOT_NULL;
                        }
                        if (self.m_components.radioButton_ValidateIfRegex.Checked)
                        {
                            actionCast.Criteria = ValidateFieldCriteria.REGEX;
                        }
                        actionCast.ValidateFieldName = self.m_components.validateFieldName.Text;
                        actionCast.ValidateFieldMatches = self.m_components.validateFieldRegex.Text;
                    }));

            return ret;
        }

        /// <summary>
        /// Adds the move email action.
        /// </summary>
        /// <param name="da">Download action.</param>
        /// <param name="node">Node.</param>
        private ActionNodeResult AddMoveEmailAction(MoveEmailAction da, TreeNode node)
        {
            // Builds the move-email node, creating a default action when none is given.
            if (da == null)
            {
                da = new MoveEmailAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.moveEmailAction,
                    da, () =>
                    {
                        m_components.moveEmailAccount.Text = da.Email;
                        // A blank account clears the folder, forces leave-copy on and disables
                        // both controls, then returns before the folder and copy flag are loaded.
                        if (string.IsNullOrWhiteSpace(da.Email))
                        {
                            m_components.moveEmailFolder.Text = string.Empty;
                            m_components.moveEmailLeaveCopy.Checked = true;
                            m_components.moveEmailFolder.Enabled = m_components.moveEmailLeaveCopy.Enabled = false;
                            return;
                        }
                        m_components.moveEmailFolder.Enabled = m_components.moveEmailLeaveCopy.Enabled = true;
                        m_components.moveEmailFolder.Text = da.Folder;
                        m_components.moveEmailLeaveCopy.Checked = da.LeaveACopyOfTheOriginalEmail;
                    },
                    () =>
                    {
                        da.Folder = m_components.moveEmailFolder.Text;
                        da.Email = m_components.moveEmailAccount.Text;
                        da.LeaveACopyOfTheOriginalEmail = m_components.moveEmailLeaveCopy.Checked;
                        // FolderId is taken from the refreshed folder list by folder name when
                        // that list exists and has the name; otherwise it is set to null.
                        if (m_moveFolderRefreshedList != null && m_moveFolderRefreshedList.ContainsKey(da.Folder))
                        {
                            da.FolderId = m_moveFolderRefreshedList[da.Folder].UniqueID;
                        }
                        else
                        {
                            da.FolderId = null;
                        }
                    }));

            ActionNodeResult ret = new ActionNodeResult();
            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Delete action.
        /// </summary>
        /// <param name="da">Download action.</param>
        /// <param name="node">Node.</param>
        private ActionNodeResult AddDeleteEmailAction(DeleteEmailAction da, TreeNode node)
        {

            // Builds the delete-email node; its tab has no fields, so both delegates are empty.
            if (da == null)
            {
                da = new DeleteEmailAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.DeleteEmailAction,
                    da, () =>
                    {
                    },
                    () =>
                    {
                    }));

            ActionNodeResult ret = new ActionNodeResult();
            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Builds the run-script node. A timeout of zero or less leaves the timeout control at its
        /// current value. The run-once setting is stored as the combo index cast to the enum, so
        /// the combo items must follow the enum order.
        /// </summary>
        private ActionNodeResult AddRunScriptAction(RunScriptAction da, TreeNode node)
        {
            ActionNodeResult ret = new ActionNodeResult();

            if (da == null)
            {
                da = new RunScriptAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.runScriptAction,
                da, () =>
                {
                    m_components.runScriptPath.Text = da.Script;
                    m_components.runScriptArgs.Text = da.ScriptArgs;
                    if (da.TimeoutSeconds > 0)
                    {
                        m_components.runScriptTimeout.Value = da.TimeoutSeconds;
                    }
                    m_components.runScriptRunOnce.SelectedIndex = (int)da.RunOnceSetting;
                },
                () =>
                {
                    da.Script = m_components.runScriptPath.Text;
                    da.ScriptArgs = m_components.runScriptArgs.Text;
                    da.TimeoutSeconds = (int)m_components.runScriptTimeout.Value;
                    da.RunOnceSetting = (RunScriptAction.RunOnceType)m_components.runScriptRunOnce.SelectedIndex;
                }));

            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Same layout as the script node, and the run-once setting reuses
        /// RunScriptAction.RunOnceType.
        /// </summary>
        private ActionNodeResult AddRunCommandLineAction(RunCommandLineAction da, TreeNode node)
        {
            ActionNodeResult ret = new ActionNodeResult();

            if (da == null)
            {
                da = new RunCommandLineAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.runCommandLineAction,
                da, () =>
                {
                    m_components.runCommandLineCommand.Text = da.Command;
                    m_components.runCommandLineArgs.Text = da.CommandArgs;
                    if (da.TimeoutSeconds > 0)
                    {
                        m_components.runCommandLineTimeout.Value = da.TimeoutSeconds;
                    }
                    m_components.runCommandLineRunOnce.SelectedIndex = (int)da.RunOnceSetting;
                },
                () =>
                {
                    da.Command = m_components.runCommandLineCommand.Text;
                    da.CommandArgs = m_components.runCommandLineArgs.Text;
                    da.TimeoutSeconds = (int)m_components.runCommandLineTimeout.Value;
                    da.RunOnceSetting = (RunScriptAction.RunOnceType)m_components.runCommandLineRunOnce.SelectedIndex;
                }));

            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Builds the metadata-file node. A blank file format shows GetDefaultFileFormat, and the
        /// index format has leading and trailing spaces trimmed on save.
        /// </summary>
        private ActionNodeResult AddSaveMetaDataAction(SaveMetaDataAction da, TreeNode node)
        {
            ActionNodeResult ret = new ActionNodeResult();

            if (da == null)
            {
                da = new SaveMetaDataAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.saveMetaDataAction,
                da, () =>
                {
                    m_components.saveMetaDataIndexFormat.Text = da.IndexFormat;
                    m_components.saveMetaDataCsvEncoding.Checked = da.CsvEncoding;
                    m_components.saveMetaDataFileFormat.Text =
                        (string.IsNullOrWhiteSpace(da.FileFormat) ? SaveMetaDataAction.GetDefaultFileFormat() : da.FileFormat);
                },
                () =>
                {
                    da.IndexFormat = m_components.saveMetaDataIndexFormat.Text.Trim();
                    da.CsvEncoding = m_components.saveMetaDataCsvEncoding.Checked;
                    da.FileFormat = m_components.saveMetaDataFileFormat.Text;
                }));

            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Builds the prepend-metadata node; the index format is trimmed on save as in the
        /// metadata-file node.
        /// </summary>
        private ActionNodeResult AddPrependMetaDataWithTextAction(PrependMetaDataWithTextAction da, TreeNode node)
        {
            ActionNodeResult ret = new ActionNodeResult();

            if (da == null)
            {
                da = new PrependMetaDataWithTextAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.prependMetaDataAction,
                da, () =>
                {
                    m_components.prependMetaDataIndexFormat.Text = da.IndexFormat;
                    m_components.prependMetaDataCsvEncoding.Checked = da.CsvEncoding;
                    m_components.prependMetaDataSeparateByNewLine.Checked = da.SeparateByNewLine;
                },
                () =>
                {
                    da.SeparateByNewLine = m_components.prependMetaDataSeparateByNewLine.Checked;
                    da.IndexFormat = m_components.prependMetaDataIndexFormat.Text.Trim();
                    da.CsvEncoding = m_components.prependMetaDataCsvEncoding.Checked;
                }));

            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Adds the delete saved file action.
        /// </summary>
        /// <param name="da">Da.</param>
        /// <param name="node">Node.</param>
        /// <returns></returns>
        private ActionNodeResult AddDeleteSavedFileAction(DeleteSavedFileAction da, TreeNode node)
        {

            // Builds the delete-saved-file node with an empty tab, so both delegates do nothing.
            if (da == null)
            {
                da = new DeleteSavedFileAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.DeleteSavedFileAction,
                    da, () =>
                    {
                    },
                    () =>
                    {
                    }));

            ActionNodeResult ret = new ActionNodeResult();
            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Builds the print node; the save delegate calls PrintAction.ActivateLicense before
        /// copying the printer name and wait flag.
        /// </summary>
        private ActionNodeResult AddPrintAction(PrintAction da, TreeNode node)
        {
            RuleActionViewModel self = this;
            ActionNodeResult ret = new ActionNodeResult();

            if (da == null)
            {
                da = new PrintAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.PrintAction,
                da, () =>
                {
                    this.m_components.printName.Text = da.PrinterName;
                    this.m_components.printWaitToFinish.Checked = da.WaitToFinish;
                },
                () =>
                {
                    PrintAction.ActivateLicense();
                    da.PrinterName = this.m_components.printName.Text;
                    da.WaitToFinish = this.m_components.printWaitToFinish.Checked;
                }));

            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Processes the email send action.
        /// </summary>
        /// <param name="da">Download action.</param>
        /// <param name="node">Node.</param>
        private ActionNodeResult AddSendMailAction(SendMailAction da, TreeNode node)
        {
            // Builds the send-mail node. Loading fills only the text fields that hold a value, and
            // the account only when it is one of the combo's items. Saving copies every field,
            // mapping the attachment combo text through ConvertFriendlyStringToAttachmentType and
            // importance combo index 1 to true.
            RuleActionViewModel self = this;
            ActionNodeResult ret = new ActionNodeResult();

            //Add action if it doesn't exist
            if (da == null)
            {
                da = new SendMailAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.SendMailAction,
                da,
                () =>
                {
                    if (!string.IsNullOrWhiteSpace(da.Account) &&
                        self.m_components.SendAsAccount.Items.Contains(da.Account))
                    {
                        self.m_components.SendAsAccount.SelectedItem = da.Account;
                    }
                    if (!string.IsNullOrWhiteSpace(da.From))
                    {
                        string froms = da.From;
                        self.m_components.fromAddress.Text = froms;
                    }
                    if (!string.IsNullOrWhiteSpace(da.To))
                    {
                        string tos = da.To;
                        self.m_components.toAddresses.Text = tos;
                    }
                    if (!string.IsNullOrWhiteSpace(da.Cc))
                    {
                        string ccs = da.Cc;
                        self.m_components.ccAddresses.Text = ccs;
                    }
                    if (!string.IsNullOrWhiteSpace(da.Bcc))
                    {
                        string bccs = da.Bcc;
                        self.m_components.bccAddresses.Text = bccs;
                    }
                    if (!string.IsNullOrWhiteSpace(da.Subject))
                    {
                        self.m_components.subjectText.Text = da.Subject;
                    }
                    if (!string.IsNullOrWhiteSpace(da.Body))
                    {
                        self.m_components.bodyText.Text = da.Body;
                    }
                    // The attachment enum is shown in its friendly form, so the combo items must
                    // be the lower-cased, space-separated member names.
                    self.m_components.sendMailAttachmentSecurityLevelComboBox.SelectedItem
                        = RuleActionViewModel.ConvertAttachmentTypeToFriendlyString(da.IncludeAttachment.ToString());
                    self.m_components.important.SelectedIndex = (da.Important ? 1 : 0);
                }, () =>
                {
                    da.Account = (self.m_components.SendAsAccount.SelectedItem == null
                        ? null
                        : self.m_components.SendAsAccount.SelectedItem.ToString());
                    da.From = self.m_components.fromAddress.Text;
                    da.To = self.m_components.toAddresses.Text;
                    da.Cc = self.m_components.ccAddresses.Text;
                    da.Bcc = self.m_components.bccAddresses.Text;
                    da.Subject = self.m_components.subjectText.Text;
                    // Line breaks are normalized in two steps: every CRLF becomes LF, then every
                    // LF becomes Environment.NewLine. On Windows, text such as a CRLF b LF c comes
                    // out with CRLF after both a and b.
                    da.Body = self.m_components.bodyText.Text.Replace(Environment.NewLine, "\n").Replace("\n", Environment.NewLine);
                    da.IncludeAttachment =
                        RuleActionViewModel.ConvertFriendlyStringToAttachmentType(self.m_components.sendMailAttachmentSecurityLevelComboBox.SelectedItem.ToString());
                    da.Important = self.m_components.important.SelectedIndex == 1;
                }));
            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Processes the copy saved file action.
        /// </summary>
        /// <param name="da">Download action.</param>
        /// <param name="node">Node.</param>
        private ActionNodeResult AddCopySavedFileAction(CopySavedFileAction da, TreeNode node)
        {
            // Builds the copy-saved-file node; a blank file format shows the resource default.
            RuleActionViewModel self = this;

            if (da == null)
            {
                da = new CopySavedFileAction();
            }
            TreeNode ttn = node.Nodes.Add(da.GetDisplayString());
            ActionNodeResult ret = new ActionNodeResult();

            m_filterOptionsDetails.AddNodeMappings(ttn, new TabLoader(ttn, m_components.CopySavedFileAction,
                da, () =>
                {
                    m_components.copySavedFileActionPath.Text = da.CopyPath;
                    m_components.copyActionFileFormat.Text =
                        (string.IsNullOrWhiteSpace(da.FileFormat) ? Resources.Default_Copied_filename_format : da.FileFormat);
                    m_components.copyActionDeleteSourceAfterCopy.Checked = da.DeleteSourceAfterCopy;
                }, () =>
                {
                    da.CopyPath = m_components.copySavedFileActionPath.Text;
                    da.FileFormat = m_components.copyActionFileFormat.Text;
                    da.DeleteSourceAfterCopy = m_components.copyActionDeleteSourceAfterCopy.Checked;
                }));

            ret.Action = da;
            ret.Node = ttn;
            return ret;
        }

        /// <summary>
        /// Switches the detail panel to the given node. The previously shown node's show trigger
        /// runs first, while its tab controls still hold its values. The panel is then cleared, the
        /// new node's page is added and shown, its load trigger runs and the page is selected; a
        /// node without a page or handler leaves the panel empty.
        /// </summary>
        public void UpdateActionsModel(TreeNode node)
        {
            if (this.m_selectedActionGroup != null)
            {
                TabLoader previous = m_filterOptionsDetails.GetDetailsHandlerForNode(this.m_selectedActionGroup);
                if (previous != null)
                {
                    previous.GetShowTrigger().Invoke();
                }
            }
            this.m_selectedActionGroup = node;
            var tabPage = m_filterOptionsDetails.GetPageForNode(node);
            clearActionsTab();
            if (tabPage != null)
            {
                this.m_components.actionsPanel.TabPages.Add(tabPage);
                tabPage.Show();
            }

            var handle = m_filterOptionsDetails.GetDetailsHandlerForNode(node);
            if (handle != null)
            {
                handle.GetLoadTrigger().Invoke();
            }

            if (tabPage != null)
            {
                tabPage.Select();
            }
        }

        /// <summary>
        /// Removes the tab pages from the actions panel; called when switching nodes and after a
        /// delete.
        /// </summary>
        private void clearActionsTab()
        {
            foreach (var tabPage in this.m_components.actionsPanel.TabPages)
            {
                this.m_components.actionsPanel.TabPages.Remove((TabPage)tabPage);
            }
        }

        /// <summary>
        /// Deletes the selected node's action, passing the node so no reverse lookup is needed;
        /// nothing happens without a selection.
        /// </summary>
        public void RemoveSelectedCriteria()
        {
            var selectedNode = this.m_components.m_treeViewFilterOptions.SelectedNode;
            if (selectedNode != null)
            {
                var model = m_filterOptionsDetails.GetModelForNode(selectedNode);
                DeleteDownloadActionFromModel(model, selectedNode);
            }
        }

        /// <summary>
        /// Deletes an action from the tree and from the rule group. The node comes from the
        /// argument or, when that is null, from the model mapping. The list searched is
        /// DownloadActionsList or ErrorActionsList, according to the root above the node.
        /// </summary>
        public void DeleteDownloadActionFromModel(object model, TreeNode selectedNode)
        {
            if (model != null)
            {
                try
                {
                    // Any exception, for example from a model that is not a DownloadAction failing
                    // this cast, is swallowed and nothing further is done.
                    var da = (DownloadAction)model;
                    TreeNode actionNode = selectedNode != null ? selectedNode : m_filterOptionsDetails.GetTreeNodeForModel(da);
                    if (actionNode != null)
                    {
                        var secParent = findSecondParent(actionNode);

                        // A node with no parent, such as a root, is not deleted.
                        if (actionNode.Parent != null)
                        {
                            deleteActionRecursive(da, (secParent == m_preActionsGroup ? m_editRuleGroup.DownloadActionsList : m_editRuleGroup.ErrorActionsList));
                            actionNode.Parent.Nodes.Remove(actionNode);
                            clearActionsTab();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Removes the first reference-equal match found depth-first, searching each action's
        /// SubActions before moving to the next sibling. Returning right after Remove matters,
        /// because continuing a foreach over a List that has just changed throws
        /// InvalidOperationException. A removal deeper down leaves this level's list unchanged, so
        /// its loop can go on.
        /// </summary>
        private void deleteActionRecursive(DownloadAction action, List<DownloadAction> list)
        {
            if (list == null)
            {
                return;
            }
            foreach (var a in list)
            {
                if (a == action)
                {
                    list.Remove(a);
                    return;
                }
                deleteActionRecursive(action, a.SubActions);
            }
        }

        /// <summary>
        /// Swaps the action with its predecessor in the parent's model list, then moves the tree
        /// node, so list and tree order stay the same. With actions A, B and C and B selected, B is
        /// found at index 1 and the list becomes B, A, C.
        /// </summary>
        internal void MoveActionUp(TreeNode selectedNode)
        {
            if (selectedNode == null || selectedNode == this.m_preActionsGroup || selectedNode.PrevNode == null)
            {
                return; //not allowed
            }

            var secondParent = selectedNode.Parent;
            if (secondParent != null)
            {
                var listActions = getDownloadActionsForNode(secondParent);
                var model = (DownloadAction)m_filterOptionsDetails.GetModelForNode(selectedNode);
                if (model != null && listActions != null)
                {
                    int i = 0;
                    for (; i < listActions.Count; i++)
                    {
                        if (listActions[i] == model)
                        {
                            break;
                        }
                    }
                    if (i > 0)
                    {
                        var tmp = listActions[i - 1];
                        listActions[i - 1] = listActions[i];
                        listActions[i] = tmp;
                        TreeNodeExtensions.MoveNodeUp(selectedNode);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of MoveActionUp: with A, B and C and B selected, the list becomes A, C, B. The
        /// last node, having no NextNode, is not moved.
        /// </summary>
        internal void MoveActionDown(TreeNode selectedNode)
        {
            if (selectedNode == null || selectedNode == this.m_preActionsGroup || selectedNode.NextNode == null)
            {
                return; //not allowed
            }
            var secondParent = selectedNode.Parent;
            if (secondParent != null)
            {
                var listActions = getDownloadActionsForNode(secondParent);
                var model = (DownloadAction)m_filterOptionsDetails.GetModelForNode(selectedNode);
                if (model != null && listActions != null)
                {
                    int i = 0;
                    for (; i < listActions.Count; i++)
                    {
                        if (listActions[i] == model)
                        {
                            break;
                        }
                    }
                    if (i < listActions.Count - 1)
                    {
                        var tmp = listActions[i + 1];
                        listActions[i + 1] = listActions[i];
                        listActions[i] = tmp;
                        TreeNodeExtensions.MoveNodeDown(selectedNode);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for the two roots, which have no model, and otherwise the node's mapped
        /// action.
        /// </summary>
        private DownloadAction getDownloadActionForNode(TreeNode node)
        {
            DownloadAction action;
            if (node == this.m_preActionsGroup || node == this.m_postActionsGroup)
            {
                action = null;
            }
            else
            {
                action = (DownloadAction)m_filterOptionsDetails.GetModelForNode(node);
            }
            return action;
        }

        /// <summary>
        /// Returns the list that holds a node's children: the rule group's lists for the roots,
        /// otherwise the action's SubActions, which may be null for an action that never had
        /// children.
        /// </summary>
        private List<DownloadAction> getDownloadActionsForNode(TreeNode node)
        {
            List<DownloadAction> list;
            if (node == this.m_preActionsGroup)
            {
                list = this.m_editRuleGroup.DownloadActionsList;
            }
            else if (node == this.m_postActionsGroup)
            {
                list = this.m_editRuleGroup.ErrorActionsList;
            }
            else
            {
                list = ((DownloadAction)m_filterOptionsDetails.GetModelForNode(node)).SubActions;
            }
            return list;
        }

        /// <summary>
        /// Returns the selected model only when its runtime type is exactly T. A subclass does not
        /// match, so asking for DownloadAction returns null when a MoveEmailAction is selected.
        /// </summary>
        internal T GetSelectedModel<T>() where T : class
        {
            var selectedModel = m_filterOptionsDetails.GetModelForNode(this.m_components.m_treeViewFilterOptions.SelectedNode);
            if (selectedModel != null && selectedModel.GetType() == typeof(T))
            {
                return (T)selectedModel;
            }
            return null;
        }

        /// <summary>
        /// Runs the selected node's show trigger, the same one UpdateActionsModel runs for a node
        /// being left; nodes without a handler are ignored.
        /// </summary>
        public void RefrehUIForSelectedNode()
        {
            var details = m_filterOptionsDetails.GetDetailsHandlerForNode(this.m_components.m_treeViewFilterOptions.SelectedNode);
            if (details != null)
            {
                details.GetShowTrigger().Invoke();
            }
        }

        #endregion

        #endregion
    }
}
