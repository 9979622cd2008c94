/*
 * Keeps a serializable record of which IMAP messages and attachments have already been downloaded,
 * so the record can be persisted and reused across runs. Each key joins the folder's full path and
 * the message UID, sometimes followed by an attachment filename or preceded by a "FullMessage:"
 * marker. DownloadDone adds keys and HasBeenDownloaded looks them up, both under one lock object.
 * MoveMessage moves a message only once its "FullMessage:" key exists. CopyAlreadyDownloaded takes
 * over another state's record, and PurgeAlreadyDownloadedList empties it at most once per 24
 * hours.
 */
using System;
using System.Collections.Generic;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Folders;

namespace Alredor.Utils.Imap
{
    /// <summary>
    /// the persistent storage object that survives a closdown and restart
    /// </summary>
    [Serializable]
    public class ImapBaseState : BaseState
    {
        /// <summary>
        /// Keys take three forms: folder:uid for a message processed without an attachment,
        /// folder:uid followed by the filename for each attachment, and "FullMessage:" plus
        /// folder:uid once any attachment of that message was saved. For example, folder "INBOX",
        /// UID "42" and file "a.pdf" give "INBOX:42a.pdf" and "FullMessage:INBOX:42". Only true is
        /// ever stored as a value.
        /// </summary>
        private Dictionary<string, bool> m_alreadyDownloadedUIDs = new Dictionary<string, bool>();
        private Object m_lock = new Object();

        public ImapBaseState()
            : base()
        {
        }

        /// <summary>
        /// A non-empty filename records both the attachment key and the message's FullMessage key.
        /// A null filename records only the plain message key, and an empty string records nothing.
        /// Any exception inside the lock is swallowed, so a failed record does not reach the
        /// caller.
        /// </summary>
        public void DownloadDone(Folder folder, Imap imapSession, string messageUID, string filename)
        {
            string uniqueMessageIdentifier = CreateUniqueMessageIdentifier(folder, messageUID);

            lock (m_lock)
            {
                try
                {
                    if (filename != null && filename != String.Empty)
                    {
                        if (!m_alreadyDownloadedUIDs.ContainsKey(uniqueMessageIdentifier + filename))
                        {
                            m_alreadyDownloadedUIDs.Add(uniqueMessageIdentifier + filename, true);
                        }
                        else
                        {
                            m_alreadyDownloadedUIDs[uniqueMessageIdentifier + filename] = true;
                        }
                        
                        //remember all messages
                        if (!m_alreadyDownloadedUIDs.ContainsKey("FullMessage:" + uniqueMessageIdentifier))
                        {
                            m_alreadyDownloadedUIDs.Add("FullMessage:" + uniqueMessageIdentifier, true);
                        }
                        else
                        {
                            m_alreadyDownloadedUIDs["FullMessage:" + uniqueMessageIdentifier] = true;
                        }
                    }
                    else if (filename == null)
                    //only full message processed... no attachment.
                    {
                        if (!m_alreadyDownloadedUIDs.ContainsKey(uniqueMessageIdentifier))
                        {
                            m_alreadyDownloadedUIDs.Add(uniqueMessageIdentifier, true);
                        }
                        else
                        {
                            m_alreadyDownloadedUIDs[uniqueMessageIdentifier] = true;
                        }
                    }

                }
                catch (Exception)
                {
                   
                }
            }
        }


        /// <summary>
        /// Moves the message to m_moveToFolder only when DownloadDone has stored its FullMessage
        /// key, that is, after an attachment with a non-empty filename was saved. A message
        /// recorded with a null filename is not moved, and a warning is logged for it when a target
        /// folder is set. Errors from the move are logged, not rethrown.
        /// </summary>
        public void MoveMessage(Base session, BaseState state, TransientState tState, Folder folder, Imap imapSession, string messageUID)
        {
            string uniqueMessageIdentifier = CreateUniqueMessageIdentifier(folder, messageUID);

            try
            {
                // Presence and a true value are both required, but every value written by
                // DownloadDone is true, so presence alone decides.
                if (m_alreadyDownloadedUIDs.ContainsKey("FullMessage:" + uniqueMessageIdentifier) && m_alreadyDownloadedUIDs["FullMessage:" + uniqueMessageIdentifier])
                {
                    if (m_moveToFolder != null && m_moveToFolder != string.Empty)
                    {
                        logger.Debug("MoveMessageToFolder START. ToFolder:" + m_moveToFolder + " Imap Uid:" + messageUID + " Unique Id: " + uniqueMessageIdentifier + " Folder: " + folder.GetFullPath());
                        imapSession.MoveMesage(session, state, tState, messageUID, m_moveToFolder, true, null);
                        logger.Debug("MoveMessageToFolder SUCCESS. ToFolder:" + m_moveToFolder + " Imap Uid:" + messageUID + " Unique Id: " + uniqueMessageIdentifier + " Folder: " + folder.GetFullPath());
                    }
                }
                else
                {
                    if (m_moveToFolder != null && m_moveToFolder.Length > 0)
                    {
                        logger.Warn("MoveMessageToFolder SKIPPED (Attachments not downloaded yet)... ToFolder:" + m_moveToFolder + " Imap Uid:" + messageUID + " Unique Id: " + uniqueMessageIdentifier + " Folder: " + folder.GetFullPath());
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn("MoveMessageToFolder FAILED. ToFolder:" + m_moveToFolder + " Imap Uid:" + messageUID + " Unique Id: " + uniqueMessageIdentifier + " Folder: " + folder.GetFullPath(), ex);
            }
        }

        /// <summary>
        /// Looks up folder:uid followed by filename. Since C# concatenation treats null as empty, a
        /// null or empty filename checks the plain message key written by DownloadDone with a null
        /// filename. A null folder returns false without consulting the record.
        /// </summary>
        public bool HasBeenDownloaded(Folder folder, string messageUID, string filename)
        {
            if (folder == null)
            {
                return false;
            }

            string uniqueMessageIdentifier = CreateUniqueMessageIdentifier(folder, messageUID);

            lock (m_lock)
            {
                try
                {
                    if (m_alreadyDownloadedUIDs.ContainsKey(uniqueMessageIdentifier + filename) && m_alreadyDownloadedUIDs[uniqueMessageIdentifier + filename])
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        public bool HasBeenDownloaded(Folder folder, string messageUID)
        {
            return HasBeenDownloaded(folder, messageUID, String.Empty);
        }

        public override void CopyAlreadyDownloaded(BaseState newState)
        {
            if (newState != null && newState.GetType() == GetType())
            {
                // Assigns the other state's dictionary by reference rather than copying it, so
                // afterwards both objects share one set of keys. This only happens when the two
                // runtime types match exactly.
                m_alreadyDownloadedUIDs = ((ImapBaseState)((Object)newState)).m_alreadyDownloadedUIDs;
                m_folders = newState.m_folders;
            }
        }

        public override void ClearAlreadyDownloadedList()
        {
            m_alreadyDownloadedUIDs.Clear();
        }

        //imap has a unique number that doesn't get changed
        //append the folder path to it to make it unique
        private string CreateUniqueMessageIdentifier(Folder folder, string messageUID)
        {
            // A null folder gives ":" + uid, the same key a folder with an empty path would
            // produce.
            return CreateUniqueMessageIdentifier(folder == null ? null : folder.GetFullPath(), messageUID);
        }

        private string CreateUniqueMessageIdentifier(string currentFolderPath, string messageUID)
        {
            if (currentFolderPath != null)
            {
                return currentFolderPath + ":" + messageUID;
            }
            else
            {
                return ":" + messageUID;
            }
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first purge call always clears the record.
        /// </summary>
        private DateTime lastPurged;
        public override void PurgeAlreadyDownloadedList()
        { 
            // After the first call, the record is cleared only when more than 24 hours of local
            // time have passed since the previous clear.
            if ((DateTime.Now - lastPurged).TotalHours > 24)
            {
                ClearAlreadyDownloadedList();
                lastPurged = DateTime.Now;
            }
        }
    }
}
