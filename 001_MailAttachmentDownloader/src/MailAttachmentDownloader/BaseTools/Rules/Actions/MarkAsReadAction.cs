/*
 * Marks a message as read through the session once its processing ends, with no per-file work.
 */
using System;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
	[Serializable]
	public class MarkAsReadAction : DownloadAction
	{
		public MarkAsReadAction()
			: base(DownloadActionType.MARK_AS_READ)
		{
		}


		public override bool executeMessageProcessCompleteAction(Base session, BaseState state, TransientState tState, string messageId, Exception messageProcessingException)
		{
			// A failed message is marked only when IsErrorAction is set; the base call then
			// returns true.
			if (messageProcessingException == null || IsErrorAction)
			{
				session.MarkAsRead(tState, messageId);
			}

			return base.executeMessageProcessCompleteAction(session, state, tState, messageId, messageProcessingException);
		}

		public override string GetDisplayString()
		{
			return Language.MarkAsReadAction;
		}
	}
}
