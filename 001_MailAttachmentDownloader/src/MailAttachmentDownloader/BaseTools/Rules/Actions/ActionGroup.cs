using log4net;
using MailAttachmentDownloader.Properties;
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
	/// <summary>
	/// Groups child actions under one entry; it adds nothing beyond its display name.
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
	}
}
