using System;
using System.Collections.Generic;
using MailAttachmentDownloader.BaseTools.Folders;
using MailAttachmentDownloader.BaseTools.Rules;
using log4net;

namespace MailAttachmentDownloader.BaseTools
{
	/// <summary>
	/// Serialized to whatever the settings were at the time the user closes the application
	/// </summary>
	/// 
	[Serializable]
	public class BaseState
	{
		/// <summary>
		/// Account state kept between runs; subclasses override the already-downloaded hooks, which
		/// do nothing here.
		/// </summary>
		protected static readonly ILog logger = LogManager.GetLogger(typeof(BaseState));

		/// <summary>
		/// Sample state with an Inbox folder, used to preview names without a live connection.
		/// </summary>
		public static BaseState getSampleState()
		{
			return new BaseState { m_currentFolder = new Folder("Inbox", "com.sample.email") };
		}

		//Used to demarcate what folders are left to be polled while the search is running
		public const string INBOX = "INBOX";

		public Folder m_currentFolder;

		//the enabled rule groups an attachment is matched against
		public List<RuleGroup> m_baseSearchCompoundRule;

		//Used to store all the folders retrieved from the server
		public Folder m_folders = new Folder(string.Empty, string.Empty);

		//used to demarcate if only the INBOX needs to be searched or all folders
		public bool m_inboxOnly = true;

		//Used to demarcate if the already downloaded file should be downloaded since the user has specified
		//move to folder for downloaded attachments!
		public bool m_overwriteFiles;

		public string m_moveToFolder;
		/// <summary>
		/// The default uses the message id unchanged as the unique id.
		/// </summary>
		public virtual string getUniqueID(string messageID)
		{
			return messageID;
		}

		public virtual void CopyAlreadyDownloaded(BaseState newState)
		{
		}
		public virtual void ClearAlreadyDownloadedList()
		{
		}

		public virtual void PurgeAlreadyDownloadedList()
		{
		}

		private List<string> m_selectedFoldersRegex;

		public List<string> m_delegatedAccounts;

		/// <summary>
		/// Created on first access, so callers never get null.
		/// </summary>
		public List<string> GetSelectedFoldersRegex()
		{
			if (m_selectedFoldersRegex == null)
			{
                m_selectedFoldersRegex = new List<string>();
			}

			return m_selectedFoldersRegex;
		}

		/// <summary>
		/// A null list is ignored and the current selection is kept.
		/// </summary>
		public void SetSelectedFoldersRegex(List<string> list)
		{
			if (list != null)
			{
				this.m_selectedFoldersRegex = list;
			}

		}
	}
}
