/*
 * Declares small nested helpers for MainForm that carry state into delegates. These are predicates
 * over EMailRule and DownloadAction, a folder loader that refreshes a move-folder list, and a
 * group-rename step. FolderLoader reads folders through the form's settingsManager and keeps the
 * raw result on actionViewModel. It then caches the sorted names in the shared static
 * fieldValueCache under the folder name and hands them to FillColumnItems. The two delegate types
 * describe callbacks that take a list of strings or one rule.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AutoAttachmentDownloader;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;

public sealed partial class MainForm : Form
{
	/// <summary>
	/// Holds the group that rules are compared against; Group must be set before
	/// MatchesGroupNameFilter runs, since its GroupName is read on every call.
	/// </summary>
	private sealed class GroupNameMatch
	{
		public MailAttachmentDownloader.BaseTools.Rules.RuleGroup Group;

		public GroupNameMatch()
		{
		}

		internal bool MatchesGroupNameFilter(MailAttachmentDownloader.BaseTools.Rules.EMailRule s)
		{
			// True only when both conditions hold: the filter type is value 18 and the rule's
			// Regex equals the held group's name.
			return s.FilterType == (MailAttachmentDownloader.BaseTools.Rules.RuleFilterType)18 && s.Regex == this.Group.GroupName;
		}
	}

	/// <summary>
	/// Both fields must be set before LoadFolders runs; owner supplies the settings manager, the
	/// view model and the column-filling method.
	/// </summary>
	private sealed class FolderLoader
	{
		public string folderName;

		public MainForm owner;

		public FolderLoader()
		{
		}

		internal void LoadFolders()
		{
			try
			{
				// The refreshed dictionary replaces the view model's list first, so its keys are
				// what the column later shows.
				this.owner.actionViewModel.m_moveFolderRefreshedList = this.owner.settingsManager.GetFolders(this.folderName, false);
				List<string> folders = new List<string>(this.owner.actionViewModel.m_moveFolderRefreshedList.Keys);
				// Sorts with the default string comparer, so keys Inbox, Archive become Archive,
				// Inbox.
				folders.Sort();
				// Removing any existing entry first lets the Add below store fresh names for a
				// folder that was loaded before.
				if (MainForm.fieldValueCache.ContainsKey(this.folderName))
				{
					MainForm.fieldValueCache.Remove(this.folderName);
				}
				MainForm.fieldValueCache.Add(this.folderName, folders);
				this.owner.FillColumnItems(folders);
			}
			catch (Exception ex)
			{
				// On any failure the column is filled with null, the message is shown to the user,
				// and the error is logged with the folder name appended.
				this.owner.FillColumnItems(null);
				MessageBox.Show(ex.Message, ResourceStringLoader.GetString(2050110272), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				MainForm.log.Error(ResourceStringLoader.GetString(2050110119) + ex.Message + ResourceStringLoader.GetString(2050110199) + this.folderName, ex);
			}
		}
	}

	/// <summary>
	/// Carries the group and the form for a rename step applied to each group passed to
	/// RealignDependencies.
	/// </summary>
	private sealed class GroupRenameHandler
	{
		public MailAttachmentDownloader.BaseTools.Rules.RuleGroup group;

		public MainForm owner;

		public GroupRenameHandler()
		{
		}

		internal void RealignDependencies(MailAttachmentDownloader.BaseTools.Rules.RuleGroup s)
		{
			// Passes the held group's GroupName together with the reportTextBox text, which is
			// read at call time and not when the handler was built.
			s.RealignDependenciesOnGroupNameRename(this.group.GroupName, this.owner.reportTextBox.Text);
		}
	}

	/// <summary>
	/// Static delegate slots paired with one shared Instance; its methods keep no state, so each
	/// gives the same answer for the same input.
	/// </summary>
	[Serializable]
	private sealed class DelegateCache
	{
		public static Func<string, string> friendlyAttachmentNameSelector;

		public static Predicate<MailAttachmentDownloader.BaseTools.Rules.EMailRule> isGroupNamedRule;

		public static Predicate<MailAttachmentDownloader.BaseTools.Rules.EMailRule> isMatchingRule;

		public static Predicate<DownloadAction> isActionTypeThirteen;

		public static Predicate<DownloadAction> isActionTypeTwentyThree;

		public static Func<KeyValuePair<string, object>, string> keyValueSelector;

		public static readonly MainForm.DelegateCache Instance = new MainForm.DelegateCache();

		public DelegateCache()
		{
		}

		internal string ToFriendlyAttachmentType(string s)
		{
			return RuleActionViewModel.ConvertAttachmentTypeToFriendlyString(s);
		}

		internal bool IsFilterTypeSix(MailAttachmentDownloader.BaseTools.Rules.EMailRule s)
		{
			return s.FilterType == (MailAttachmentDownloader.BaseTools.Rules.RuleFilterType)6;
		}

		internal bool MatchesEmptyContext(MailAttachmentDownloader.BaseTools.Rules.EMailRule s)
		{
			// Evaluates the rule with all three context arguments null and one fixed resource
			// string as input.
			return s.Matches((MailAttachmentDownloader.BaseTools.Base)null, (MailAttachmentDownloader.BaseTools.BaseState)null, (MailAttachmentDownloader.BaseTools.TransientState)null, ResourceStringLoader.GetString(2050110332));
		}

		internal bool IsActionTypeThirteenDownload(DownloadAction s)
		{
			// Compares the action type enum directly with 13 here and with 23 below; every other
			// type fails both checks.
			return s.getDownloadActionType() == (DownloadActionType)13;
		}

		internal bool IsActionTypeTwentyThreeDownload(DownloadAction s)
		{
			return s.getDownloadActionType() == (DownloadActionType)23;
		}
	}

	/// <summary>
	/// Same parameter shape as the list FillColumnItems receives, which is null after a failed
	/// folder load.
	/// </summary>
	private delegate void ColumnFillCallback(List<string> p0);

	private sealed class KeyHolder
	{
		public Keys Key;
	}

	private delegate void RuleHandler(MailAttachmentDownloader.BaseTools.Rules.EMailRule p0);
}
