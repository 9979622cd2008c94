/*
 * Gives a rule a container action: the group does no file work of its own and passes each saved
 * file, with all its details, to its child actions in list order.
 */
using log4net;
using MailAttachmentDownloader.Properties;
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
	/// <summary>
	/// Groups child actions under one entry and runs them on each file.
	/// </summary>
	[Serializable]
	public class ActionGroup : DownloadAction
	{
		public static readonly ILog loggerMain = LogManager.GetLogger("MainLogger");

		public ActionGroup() : base(DownloadActionType.ACTION_GROUP)
		{
		}

		public override string GetDisplayString()
		{
			return Language.ActionGroup;
		}

		public override bool CanHaveChildren()
		{
			return true;
		}

		/// <summary>
		/// Always returns true, whatever the children do, so a group never reports failure to its
		/// caller; an exception thrown by a child still propagates out of RunSubActions.
		/// </summary>
		public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
		{
			RunSubActions(session, filename, name, messageid, partNum, baseState, tState);
			return true;
		}
	}
}
