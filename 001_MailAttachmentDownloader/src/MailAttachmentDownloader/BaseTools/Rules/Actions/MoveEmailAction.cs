/*
 * Moves a processed message to another folder, or copies it there, through the session's
 * MoveMesage call; per saved file it does nothing.
 */
using System;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
	[Serializable]
	public class MoveEmailAction : DownloadAction
	{
		public MoveEmailAction()
			: base(DownloadActionType.MOVE_EMAIL)
		{
		}

		private string m_folderPath;
		private string m_accountEmail;
		/// <summary>
		/// Defaults to keeping the original, so a new action copies rather than moves.
		/// </summary>
		private bool m_leaveOriginalEmailCopy = true;
		private string m_folderId;

		public string Folder
		{
			get { return m_folderPath; }
			set { m_folderPath = value; }
		}

		public string Email
		{
			get { return m_accountEmail; }
			set { m_accountEmail = value; }
		}


		public bool LeaveACopyOfTheOriginalEmail
		{
			get { return m_leaveOriginalEmailCopy; }
			set { m_leaveOriginalEmailCopy = value; }
		}

		/// <summary>
		/// Passed to MoveMesage alongside Folder.
		/// </summary>
		public string FolderId
		{
			get { return m_folderId; }
			set { m_folderId = value; }
		}


		public override bool executeDownloadAction(Base session, string filename, string name, string messageid,
												   string partNum, BaseState baseState, TransientState tState)
		{
			return base.executeDownloadAction(session, filename, name, messageid, partNum, baseState, tState);
		}

		/// <summary>
		/// Moves (or copies) the message to Folder once it is processed; an error action moves a
		/// failed one too.
		/// </summary>
		public override bool executeMessageProcessCompleteAction(Base session, BaseState state, TransientState tState,
																 string messageid, Exception messageProcessingException)
		{
			if (messageProcessingException == null || IsErrorAction)
			{
				// The flag passed is the negation of LeaveACopyOfTheOriginalEmail: keeping a copy
				// passes false, moving passes true.
				session.MoveMesage(session, state, tState, messageid, Folder, !LeaveACopyOfTheOriginalEmail, FolderId);
			}
			return true;
		}


		public override string GetDisplayString()
		{
			return Language.MoveEmailAction;
		}
	}
}
