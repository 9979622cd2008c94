/*
 * Downloads mail over POP3 with the OpenPop client. It saves each message's HTML body, plain-text
 * body and attachments to disk through the m_processPart and m_downloadDone callbacks. Login opens
 * or reuses the session. SearchMessage then compares the server's UID list with the folder's
 * previous list and returns the 1-based message numbers of new messages. GetBodyStructure is
 * called per number: it applies the size, header, body and date filters from the settings
 * SearchMessage stored, then hands the message to ForAllAttachment. Pop3BaseState turns message
 * numbers back into server UIDs and drops failed downloads from the folder's new list.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Net.Mail;
using System.Xml;
using System.Resources;
using System.Web.Script.Serialization;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Exceptions;
using MailAttachmentDownloader.Analytics;
using MailAttachmentDownloader.ProcessMessages;
using MailAttachmentDownloader.Utils;
using OpenPop.Pop3;
using MailAttachmentDownloaderApi;

namespace OpenPOP
{
	public class Pop3 : Base
	{
		private Pop3Client client;
		/// <summary>
		/// Message numbers already sent a delete in the current message's handling, so a repeated
		/// MoveMesage call does not delete twice; DoneWithUid empties it.
		/// </summary>
		HashSet<string> messagesIDDeletedForDownload = new HashSet<string>();

		public Pop3() : base() { }

		public override BaseState GetNewState()
		{
			return new Pop3BaseState();
		}        

		public override void Restore(bool bSelectFolder)
		{
			// bSelectFolder is ignored; this only logs in again with the stored settings, and
			// Login keeps the current session if it still answers.
			Login(m_mailServerSettings, m_statsUpdater);
		}

		public override void DoneWithUid(string messageUid, string folderPath)
		{
			// Both arguments are ignored and the whole set is cleared, ready for the next message.
			this.messagesIDDeletedForDownload.Clear();
		}

		public override void MarkAsRead(TransientState tState, string sMessageUid)
		{
			logger.Warn("POP3 do not support marked as read functionallity, please check it on the email client on e-mail server");
		}

		public override bool MoveMesage(Base session, BaseState state, TransientState tState, string sMessageUid, string folderPath, bool deleteOriginalEmail, string FolderId)
		{
			// sMessageUid here is the message number from SearchMessage, hence int.Parse. A number
			// already in the set falls to the else branch and returns true without another delete.
			// Under POP3 a delete only marks the message; the server removes it when the session
			// ends with QUIT.
			if (folderPath == null && deleteOriginalEmail && !this.messagesIDDeletedForDownload.Contains(sMessageUid))
			{
				try
				{
					this.client.DeleteMessage(int.Parse(sMessageUid));
					this.messagesIDDeletedForDownload.Add(sMessageUid);
					return true;
				}
				catch (Exception e)
				{
					logger.Warn("Problems with deletion of email: " + sMessageUid, e);
					return false;
				}
			}
			else
			{
				logger.Warn("POP3 do not support moving emails to another folder");
				return true;
			}
		}

		/// <summary>
		/// Sends a CAPA request as a liveness probe; any exception, including a dropped connection,
		/// means the session is treated as dead.
		/// </summary>
		private bool isSesionValid()
		{
			try
			{
				client.Capabilities();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override void Login(MailServerSettings mailServerSettings, StatusUpdate statsUpdater)
		{
			try
			{
				base.Login(mailServerSettings, statsUpdater);
				string host = mailServerSettings.Host;
				System.Security.SecureString password = mailServerSettings.Password;
				string username = mailServerSettings.Username;
				ushort port = mailServerSettings.Port;
				m_statsUpdater = statsUpdater;
				// A new client is built when the flag is off, there is no client, it is
				// disconnected, or the CAPA probe fails; otherwise the open session is reused as
				// is.
				if (!m_bIsLoggedIn || client == null || !client.Connected || !isSesionValid())
				{
					logger.Info("Measures POP3 need a new client for unknown reason");
					client = new Pop3Client();

					// Installs MyOpenPopLog as OpenPop's default logger before connecting, so
					// library messages from Connect and Authenticate go there too.
					OpenPop.Common.Logging.DefaultLogger.SetLog(new MyOpenPopLog());
					client.Connect(host, (int)port, mailServerSettings.UseTLS);
					// The SecureString password is turned into a plain string only for the
					// Authenticate call.
					client.Authenticate(username, MailAttachmentDownloader.BaseTools.Base.SecureStringToString(password));
					m_bIsLoggedIn = true;
					m_mailServerSettings = mailServerSettings;
					m_statsUpdater = statsUpdater;
				}
				else
				{
					logger.Info("Measures All fine with the POP3 session, it was used");
				}
            }
			catch (Exception e)
			{
				logger.Error("Problems with the login on the mail host", e);
				m_bIsLoggedIn = false;
				// Any failure, including one from base.Login, clears the logged-in flag and is
				// rethrown wrapped in LogonLogoffException.
				throw new LogonLogoffException(e);
			}
		}

		public override void LogOut()
		{
			try
			{
				if (client != null)
					client.Disconnect();
			}
			catch (Exception e)
			{
				logger.Warn("Error Signing Out", e);
			}
			// Cleared even when Disconnect throws, so the next Login builds a fresh client.
			m_bIsLoggedIn = false;
		}

		public override void Cancel()
		{
			try
			{
				if (client != null)
					client.Disconnect();
			}
			catch (Exception)
			{
			}
			// Same as LogOut but a disconnect error is swallowed without logging.
			m_bIsLoggedIn = false;
		}

		/// <summary>
		/// Lists the inbox: the folder's new list maps each UID to its message number, and the
		/// numbers of messages whose UID the last completed run did not list are the results.
		/// </summary>
		public override BaseState SearchMessage(AdvancedSearchSettings settings, Boolean bExactMatch, ArrayList asSearchResult)
		{
			m_searchSettings = settings;
			BaseState state = settings.m_baseState;
			// Keys are server UIDs and values are 1-based message numbers, the form POP3 commands
			// take. Example: server UIDs a, b, c with a already in m_list give newList {a:1, b:2,
			// c:3} and results "2", "3". With a null m_list every message is a result.
			SortedList<string, long> newList = new SortedList<string, long>();
			List<string> uids = client.GetMessageUids();
			for (int i = 0; i < uids.Count; i++)
			{
				newList[uids[i]] = i + 1;
				if (state.m_currentFolder.m_list == null || !state.m_currentFolder.m_list.ContainsKey(uids[i]))
				{
					asSearchResult.Add((i + 1).ToString());
				}
			}
			state.m_currentFolder.SetNewList(newList);
			return state;
		}

		/// <summary>
		/// Tries the first plain-text part and falls back to the first HTML part; any parsing
		/// exception is swallowed and yields whatever was found so far, possibly null.
		/// </summary>
		private string GetEmailBody(OpenPop.Mime.Message message)
		{
			string result = null;
			try
			{
				OpenPop.Mime.MessagePart plainTextPart = message.FindFirstPlainTextVersion();
				if (plainTextPart != null)
					result = plainTextPart.GetBodyAsText();
				if (result == null)
				{
					OpenPop.Mime.MessagePart htmlPart = message.FindFirstHtmlVersion();
					if (htmlPart != null)
						result = htmlPart.GetBodyAsText();
				}
			}
			catch (Exception)
			{
			}
			return result;
		}
        
		/// <summary>
		/// Builds a copy of tState, or a new one if it is null, so each saved part gets its own
		/// state. fileName resolves in order: the part's Content-Disposition filename, the part's
		/// Content-Type name, the message's Content-Disposition filename, else null.
		/// </summary>
		private TransientState SetEmailData(OpenPop.Mime.Message message, TransientState tState, string sMessageUid, OpenPop.Mime.MessagePart messagePart, out string fileName)
		{
			if (tState == null)
			{
				logger.Warn("ACHTUNG m_tempState or sMessageUid is null");
				tState = new TransientState();
			}
			else
			{
				tState = new TransientState(tState);
			}
			tState.m_id = sMessageUid;
			string body = GetEmailBody(message);

			if (body != null)
			{
				tState.SetBody(body);
			}
			else
			{
				logger.Debug("No body on the email?");
			}
			// Store some useful information for later retrieval
			// Importance
			if (message.Headers.Importance == MailPriority.High) tState.m_importance = Importance.HIGH;
			// Normal priority leaves m_importance as copied from tState or as the default.
			if (message.Headers.Importance == MailPriority.Low) tState.m_importance = Importance.LOW;

			// From
			if (message.Headers.From != null)
				tState.SetFrom(message.Headers.From.ToString());
			else
				logger.Debug("No from on the email?");

			// To
			if (message.Headers.To != null)
				tState.SetTo(string.Join(",", message.Headers.To));
			else
				logger.Debug("No to on the email?");

			// Cc
			if (message.Headers.Cc != null)
				tState.SetCc(string.Join(",", message.Headers.Cc));
			else
				logger.Debug("No cc on the email?");

			// Date
			if (message.Headers.Date != null)
				tState.SetDate(message.Headers.Date);
			else
				logger.Debug("No date on the email?");

			// Subject
			if (message.Headers.Subject != null && message.Headers.Subject.ToString() != null && message.Headers.Subject.ToString() != String.Empty)
				tState.SetSubject(message.Headers.Subject.ToString());
			else
				logger.Debug("No subject on the email?");

			// Identify attachments
			if (messagePart != null && messagePart.ContentDisposition != null && messagePart.ContentDisposition.FileName != null)
				fileName = messagePart.ContentDisposition.FileName;
			else if (messagePart != null && messagePart.ContentType != null && messagePart.ContentType.Name != null)
				fileName = messagePart.ContentType.Name;
			else if (message.Headers.ContentDisposition != null && message.Headers.ContentDisposition.FileName != null)
				fileName = message.Headers.ContentDisposition.FileName;
			else
				fileName = null;

			if (messagePart != null && messagePart.ContentType == null)
			{
				logger.Debug("m_messagePart.ContentType == null: filename?");
			}

			if (messagePart != null && messagePart.ContentDisposition == null)
			{
				logger.Debug("m_messagePart.ContentDisposition == null");
			}

			if (messagePart != null && messagePart.Body == null)
			{
				logger.Debug("m_messagePart.Body == null");
			}

			if (messagePart != null && messagePart.Body != null)
			{
				tState.m_size = messagePart.Body.Length;
			}
			else
			{
				// Without a part body the size falls back to the body text length, then to the raw
				// message length.
				tState.m_size = tState.m_body != null ? tState.m_body.Length : message.RawMessage.Length;
				logger.Debug("Message part body is null, use message one email");
			}

			return tState;
		}

		/// <summary>
		/// store in disk the email part downloaded
		/// </summary>
		private bool SavePart(OpenPop.Mime.Message message, OpenPop.Mime.MessagePart messagePart, BaseState state, TransientState tState, string sMessageUid, string hash)
		{
			string strNewDate = null;
			string bodyText = null;
			// The out value is the resolved attachment file name from SetEmailData, despite the
			// variable name.
			tState = SetEmailData(message, tState, sMessageUid, messagePart, out bodyText);

			if (state != null)
			{                
				// Turns the message number into the server UID through Pop3BaseState; everything
				// after this uses that ID.
				sMessageUid = state.getUniqueID(sMessageUid);                    
				// m_processPart returns the target file path, or null when the part should not be
				// saved.
				strNewDate = m_processPart(state, tState, sMessageUid, hash, messagePart.ContentType.ToString(), bodyText);

			}
			else
			{				
				logger.Warn("state is null");
				BaseState hackyState = new BaseState();
				strNewDate = m_processPart(hackyState, tState, sMessageUid, hash, messagePart.ContentType.ToString(), bodyText);
			}

			// Nothing is written, and false is returned, unless a path came back and the part has
			// a body.
			if(strNewDate != null && messagePart.Body != null)
            {
				FileStream file = null;
				BinaryWriter writer = null;

				bool bRenamedByApi = false;
				Int64 iFileSize = messagePart.Body.Length;
				UpdateStatus(new BaseEvent(ProcessMailEventType.PROCESS_FILE_STARTING, "Generating file", strNewDate));
				// createFile opens the stream and writer and may change strNewDate; false ends
				// this part.
				if (!createFile(ref state, tState, sMessageUid, hash, bodyText, ref strNewDate, out file, out writer, out bRenamedByApi)) {
					return false;
				}

				try
				{
					byte[] aBuf = messagePart.Body;					
					// Writes the whole decoded body in one call; its length is cast to int for
					// Write.
					writer.Write(aBuf, 0, (int)iFileSize);
				}
				catch (Exception e)
				{
					// Rule error actions run only when the session was not cancelled; analytics
					// and failure events are sent either way.
					if (!IsCancelled())
					{
						ProcessMailWorker.runErrorActions(this, tState.m_matchingRuleGroup, state, tState, sMessageUid, hash, bodyText, strNewDate, e.Message, false);
					}
					Analytics.sendAnalyticsEvent(AnalyticsType.FILES_SAVE_ERROR, e.Message, "Error in the generation of files local device", new List<string> { e.Message });
					UpdateStatus(new BaseEvent(ProcessMailEventType.PROCESS_FILE_PROGRESS_ERROR, "Error while saving file: " + e.Message, strNewDate));
					UpdateStatus(new BaseEvent(ProcessMailEventType.PROCESS_FILE_FAILED, "Error while saving file: " + e.Message, strNewDate));
					tState.AddSavedFile(strNewDate, "Error during download correpted: " + e.Message, GetLocalDB());

					// Removes the UID from the folder's new list, closes the streams and deletes
					// the partial file.
					DownloadFailed(state, sMessageUid, strNewDate, file, writer);
					return false;
				}

				try
				{
					if (writer != null)
						writer.Close();
					if (file != null)
						file.Close();
				}
				catch (Exception e)
				{
					Analytics.sendAnalyticsEvent(AnalyticsType.FILES_SAVE_ERROR, e.Message, "Error in the generation of files local device", new List<string> { e.Message });
					UpdateStatus(new BaseEvent(ProcessMailEventType.PROCESS_FILE_PROGRESS_ERROR, "Error while saving file: " + e.Message, strNewDate));
					UpdateStatus(new BaseEvent(ProcessMailEventType.PROCESS_FILE_FAILED, "Error while saving file: " + e.Message, strNewDate));
					tState.AddSavedFile(strNewDate, "Error writing the output streams: " + e.Message, GetLocalDB());

					DownloadFailed(state, sMessageUid, strNewDate, file, writer);
					return false;
				}

				UpdateStatus(new BaseEvent(ProcessMailEventType.PROCESS_FILE_COMPLETE, "Generating file", strNewDate));

				UpdateStatus(new FileDownloadCompleteEvent(ProcessMailEventType.PROCESS_FILE_COMPLETED, "File download completed : ", strNewDate, tState));

				//updating creation time
				try
				{
					// Sets the file's creation time to the message date; any failure here is
					// ignored and the save still counts as successful.
					FileInfo info = new FileInfo(strNewDate);
					if (info != null && state != null)
					{
						info.CreationTime = tState.m_dateTime;
                    }
                }
				catch (Exception)
				{
				}

                // The saved path is recorded in the local database before m_downloadDone, which
                // gets a fresh BaseState if state is null.
                tState.AddSavedFile(strNewDate, GetLocalDB());
				if (m_downloadDone != null && messagePart.ContentType != null)
				{
					m_downloadDone(this, (state == null ? new BaseState() : state), tState, sMessageUid, hash, messagePart.ContentType.ToString(), bodyText, strNewDate);
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Does nothing without a m_processPart callback. Saves the HTML version, then the
		/// plain-text version, then every attachment except those two same part objects. Each part
		/// is keyed by the MD5 hash of its body. SavePart results are ignored, so one failed part
		/// does not stop the others.
		/// </summary>
		private void ForAllAttachment(BaseState state, TransientState tState, OpenPop.Mime.Message message, string sMessageUid)
		{
			if (m_processPart == null) return;
			OpenPop.Mime.MessagePart htmlVersion = message.FindFirstHtmlVersion();
			if (htmlVersion != null) SavePart(message, htmlVersion, state, tState, sMessageUid, BinaryUtility.GetMd5Hash(htmlVersion.Body));

			OpenPop.Mime.MessagePart plainTextVersion = message.FindFirstPlainTextVersion();
			if (plainTextVersion != null) SavePart(message, plainTextVersion, state, tState, sMessageUid, BinaryUtility.GetMd5Hash(plainTextVersion.Body));

			List<OpenPop.Mime.MessagePart> attachments = message.FindAllAttachments();
			if (attachments.Count > 0)
			{
				for (int i = 0; i < attachments.Count; i++)
				{
					OpenPop.Mime.MessagePart objPOPPart = (OpenPop.Mime.MessagePart)attachments[i];
					if (objPOPPart == htmlVersion || objPOPPart == plainTextVersion) continue;
					SavePart(message, objPOPPart, state, tState, sMessageUid, BinaryUtility.GetMd5Hash(objPOPPart.Body));
				}
			}
		}

        /// <summary>
        /// state must be a Pop3BaseState, as GetNewState creates; the stream close and file delete
        /// each have their own try so a close error still allows deletion.
        /// </summary>
        public void DownloadFailed(BaseState state, string uniqueID, string filename, Stream file, BinaryWriter writer)
        {
			((Pop3BaseState)state).DownloadFailed(uniqueID);
			try
            {
                if (writer != null) writer.Close();
                if (file != null) file.Close();
            }
            catch (Exception e)
            {
                logger.Warn("Exception deleting incorrupted file ", e);
            }

            try
			{
                if (File.Exists(filename)) File.Delete(filename);
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// sMessageUID is the message number from SearchMessage. m_searchSettings must already be
		/// set by SearchMessage or this throws. The size is checked with a LIST-size call before
		/// the full message is downloaded, so small messages are skipped cheaply.
		/// </summary>
		public override void GetBodyStructure(ref BaseState state, TransientState tState, string sMessageUID, System.Xml.XmlTextWriter oXmlWriter, Boolean bFetchBody)
		{
			logger.Debug("Trying to fetch the body structure for the email: " + sMessageUID);
			try
			{
				if (client == null)
				{
					throw new Exception("the POP3 client it was null");
				}

				string strPos;
				OpenPop.Mime.Message message;
				string emailToken;
				DateTime fromDate, toDate, emailDate;
				
				int iMessageUID = Convert.ToInt32(sMessageUID);
				message = null;
				int messageSize = client.GetMessageSize(iMessageUID);
				if (m_searchSettings == null)
				{
					throw new Exception("the search settings it was null");
				}
				if (messageSize < m_searchSettings.SizeGreaterThan)
				{
					return;
				}

				message = client.GetMessage(iMessageUID);
				if (message == null)
				{
					throw new Exception("Getting the message with UID: " + iMessageUID);
				}
				emailToken = null;
				strPos = null;
				fromDate = DateTime.Today;
				toDate = DateTime.Today;
				// Each header token is optional; a message is rejected only when the header exists
				// and does not contain the token, using a case-sensitive substring test. A missing
				// header passes.
				emailToken = m_searchSettings.MailSearchHeaderSettings[0];
				if (emailToken != null && message.Headers.From != null && !message.Headers.From.ToString().Contains(emailToken))
				{
					return;
				}
				emailToken = m_searchSettings.MailSearchHeaderSettings[1];
				if (emailToken != null && message.Headers.To != null && !string.Join(",", message.Headers.To).Contains(emailToken))
				{
					return;
				}
				emailToken = m_searchSettings.MailSearchHeaderSettings[2];
				if (emailToken !=  null && message.Headers.Cc != null && !string.Join(",", message.Headers.Cc).Contains(emailToken))
				{
					return;
				}
				if (emailToken != null && message.Headers.Bcc != null && !string.Join(",", message.Headers.Bcc).Contains(emailToken))
				{
					return;
				}
				emailToken = m_searchSettings.MailSearchHeaderSettings[4];
				if (emailToken != null && message.Headers.Subject != null && !message.Headers.Subject.ToString().Contains(emailToken))
				{
					return;
				}
				emailToken = m_searchSettings.MailSearchHeaderSettings[5];
				// The body filter likewise passes messages whose body could not be read.
				if (emailToken != null)
				{
					string strBody = GetEmailBody(message);
					if (strBody != null && !strBody.Contains(emailToken))
					{
						return;
					}
				}
				// Index 6 is the lower date bound and index 7 the upper, both inclusive. When only
				// one is set, only that bound is tested. A parse failure here is logged and
				// reported, but the message is still processed below.
				try
				{
					emailToken = m_searchSettings.MailSearchHeaderSettings[6];
					if (emailToken != null)
					{
						fromDate = DateTime.Parse(emailToken, CultureInfo.CreateSpecificCulture(String.Empty));
					}

					strPos = m_searchSettings.MailSearchHeaderSettings[7];
					if (strPos != null)
					{
						toDate = DateTime.Parse(strPos, CultureInfo.CreateSpecificCulture(String.Empty));
					}
					emailDate = Pop3.GetDate(message);
					
					// A DateTime.MinValue email date skips every date check.
					if ((emailDate != DateTime.MinValue) && (emailToken != null) && (strPos != null))
					{
						if (!(emailDate >= fromDate && emailDate <= toDate))
						{
							return;
						}
					}
					if (emailDate != DateTime.MinValue)
					{
						if (emailToken == null || strPos == null)
						{
							if (emailToken != null && !(emailDate >= fromDate))
							{
								return;
							}
							if (strPos != null && !(emailDate <= toDate))
							{
								return;
							}
						}
					}
				}
				catch (Exception e)
				{
					string strExceptionMessage = "Matching Rule error matching the dates header date " + message.Headers.Date + " from date " + emailToken + " to date " + strPos + " exception " + e.Message;
					logger.Error(strExceptionMessage, e);
					new Exception(strExceptionMessage, e);
					if (!IsCancelled())
					{
						ErrorAnalytics.SendToErrorTracker(new Exception("Email parsing not valid one, the dates are faulty: " + e.Message, e), 
							"Checking the email header date parsing",
							(Base)this, m_searchSettings, tState, null);
					}	                    
				}
				// Reached only after all filters pass or the date checks threw.
				ForAllAttachment(state, tState, message, sMessageUID);
			}
			catch (Exception e)
			{
				logger.Error("Pop3 Email processing and downloading problem, needs to check it : " + sMessageUID, e);
				// Errors are logged with the number and rethrown to the caller.
				throw e;
			}
			logger.Debug("Email processing process finished for UID: " + sMessageUID);
		}

		/// <summary>
		/// Uses the current time when the message has no Date header, so an undated message counts
		/// as sent now for the date range.
		/// </summary>
		public static DateTime GetDate(OpenPop.Mime.Message message)
		{
			DateTime emailDate = DateTime.Now;
			if (message.Headers.Date != null)
				emailDate = DateTimeUtils.ParseDateTimeWithFallback(message.Headers.Date);
			return emailDate;
		}

	}    

	[Serializable]
	public class Pop3BaseState : BaseState
	{
		public Pop3BaseState() : base() { }        

		/// <summary>
		/// Reverse lookup from message number to UID by value in the folder's m_list. Example:
		/// m_list {a:1, b:2} with "2" gives "b". A number not found, or one that fails to convert,
		/// falls back to the base ID.
		/// </summary>
		public override string getUniqueID (string messageID)
		{
			if (m_currentFolder == null) return base.getUniqueID(messageID);
			if (m_currentFolder.m_list != null) 
			{
				try 
				{
					int index = m_currentFolder.m_list.IndexOfValue(Convert.ToInt32(messageID));
					if (index != -1) 
					{
						return m_currentFolder.m_list.Keys.ElementAt(index);		
					}	
				} catch (Exception) {}
			}
			return base.getUniqueID(messageID);
		}

		/// <summary>
		/// Removes messageID's entry from the current folder's m_newList; a missing folder or list
		/// is skipped and exceptions are swallowed.
		/// </summary>
		public void DownloadFailed(string messageID)
		{
			try {
				if (m_currentFolder != null && m_currentFolder.m_newList != null) 
				{
					m_currentFolder.m_newList.Remove(messageID);
				}
			} catch (Exception) {

			}
		}
	}
}
