/*
 * Downloads attachments from a POP3 mailbox through a Pop3MimeClient, saves them as files and
 * fills in the shared Base workflow hooks. Login must run first: it opens the client connection
 * and wires up its status callback, and later calls reuse that connection until LogOut or Cancel
 * clear the logged-in flag. GetBodyStructure fetches one message by number and drops it unless it
 * passes the size, header and date filters in m_searchSettings. A message that passes goes through
 * processMessageEntity to processEmail, which walks MIME entities recursively, asks m_processPart
 * for a target path, writes each attachment and raises status events. Pop3BaseState maps message
 * numbers to stored unique IDs, and moves are limited to deleting messages, tracked in a set that
 * DoneWithUid empties.
 */
using System;

using System.Xml;

using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using log4net;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Exceptions;
using MailAttachmentDownloader.ProcessMessages;
using MailAttachmentDownloaderApi;
using MailAttachmentDownloader.Analytics;


namespace Pop3Tools
{
    public class Pop3 : MailAttachmentDownloader.BaseTools.Base
    {
        protected static readonly ILog logger = LogManager.GetLogger(typeof(Pop3));
        
        /// <summary>
        /// Open POP3 client created by Login; it is null until the first Login, and deletion,
        /// message download and disconnect all go through it.
        /// </summary>
        private Pop3MimeClient m_client;
        /// <summary>
        /// Message numbers already sent a delete in this session, so a repeated MoveMesage call for
        /// the same number skips a second delete; DoneWithUid empties it.
        /// </summary>
        private HashSet<string> deletedMessages = new HashSet<string>();

        public Pop3()
        {
            
        }

        #region implementing Base
        /// <summary>
        /// Supplies the POP3 state type, which the cast in DownloadFailed and the number-to-UID
        /// lookup in getUniqueID depend on.
        /// </summary>
        public override BaseState GetNewState()
        {
            return new Pop3BaseState();
        }

        /// <summary>
        /// Re-runs Login with the stored settings; while m_bIsLoggedIn is still true this keeps the
        /// existing connection, and bSelectFolder is ignored.
        /// </summary>
        public override void Restore(bool bSelectFolder)
        {
            Login(m_mailServerSettings, m_statsUpdater);
        }

        /// <summary>
        /// Clears every recorded deletion, not just messageUid, so after this call any message
        /// number can be deleted again.
        /// </summary>
        public override void DoneWithUid(string messageUid, string folderPath)
        {
            deletedMessages.Clear();
        }

        /// <summary>
        /// Only logs a warning; the message itself is not changed.
        /// </summary>
        public override void MarkAsRead(TransientState tState, string sMessageUid)
        {
            logger.Warn(Translations.UNREAD_NOT_SUPPORTED);
        }
        
        /// <summary>
        /// Only deletion is carried out, and only when folderPath is null, deleteOriginalEmail is
        /// true and the number is not already deleted. sMessageUid is parsed as the POP3 message
        /// number, so a non-numeric value throws inside the try and yields false. Every other case,
        /// including a repeat delete of the same number, only logs a warning and returns true.
        /// </summary>
        public override bool MoveMesage(Base session, BaseState state, TransientState tState, string sMessageUid, string folderPath, bool deleteOriginalEmail, string FolderId)
        {
            if (folderPath == null && deleteOriginalEmail && !deletedMessages.Contains(sMessageUid)) {
                try {
                    m_client.DeleteEmail(int.Parse(sMessageUid));
                    // Recorded only after the delete call returns without throwing.
                    deletedMessages.Add(sMessageUid);
                    return true;
                } catch(Exception e) {
                    logger.Warn("Error deleting message "+sMessageUid, e);
                    return false;
                }
            } else {
                logger.Warn(Translations.MOVE_ONLY_DELETE);
                return true;
            }
        }

        /**
         * After login the mailServerSettings must be set
         */
        public override void Login(MailServerSettings mailServerSettings, StatusUpdate statsUpdater)
        {
            base.Login(mailServerSettings, statsUpdater);
            try
            {
                Pop3MailClient.StatusUpdate statsUpdateDel;
                
                string mailbox = mailServerSettings.Host;
                SecureString password = mailServerSettings.Password;
                string username = mailServerSettings.Username;
                ushort port = mailServerSettings.Port;

                m_statsUpdater = statsUpdater;
                // Connects only when not already logged in; a second Login keeps the existing
                // client and only refreshes m_statsUpdater.
                if (!m_bIsLoggedIn)
                {
                    m_client = new Pop3MimeClient(mailbox, port, mailServerSettings.UseTLS, username, password);
                    m_client.Connect();
                    //  override the status function
                    statsUpdateDel = UpdateStatus;
                    // Routes the client's progress callbacks through this class's UpdateStatus.
                    m_client.m_statsUpdater = statsUpdateDel;
                    m_bIsLoggedIn = true;
                    // The settings are stored only after Connect succeeds, and Restore later
                    // reuses them.
                    this.m_mailServerSettings = mailServerSettings;
                    m_statsUpdater = statsUpdater;
                }
            }
            catch (Exception e)
            {
                logger.Error("Logon did not work ", e);
                // Any failure, including one in the constructor or in Connect, leaves the object
                // logged out and is rethrown wrapped in LogonLogoffException.
                m_bIsLoggedIn = false;
                throw new LogonLogoffException(e);
            }

        }

        /// <summary>
        /// Errors from Disconnect are logged rather than thrown, and the logged-in flag is cleared
        /// either way, so the next Login reconnects.
        /// </summary>
        public override void LogOut()
        {
            try
            {
                if(m_client!=null)
                    m_client.Disconnect();
            }
            catch (Exception e)
            {
                logger.Error("Error logging off", e);
            }
            m_bIsLoggedIn = false;
        }

        /// <summary>
        /// Works like LogOut but discards any Disconnect error without logging it.
        /// </summary>
        public override void Cancel()
        {
            try
            {
                if (m_client != null)
                    m_client.Disconnect();
            }
            catch (Exception)
            {
            }
            m_bIsLoggedIn = false;
        }

        /// <summary>
        /// Calls the static SearchMessage of Base in the loaded MailAttachmentDownloaderCore
        /// assembly by reflection, passing this session as the first argument. First throws
        /// InvalidOperationException if that assembly is not loaded in the current AppDomain.
        /// </summary>
        public override BaseState SearchMessage(AdvancedSearchSettings settings, bool bExactMatch, ArrayList asSearchResult)
        {
            return (BaseState)AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "MailAttachmentDownloaderCore").GetType("MailAttachmentDownloader.BaseTools.Base").InvokeMember("SearchMessage", BindingFlags.Default | BindingFlags.InvokeMethod, null, null, new object[] { this, settings, bExactMatch, asSearchResult });
        }

        #endregion

        /// <summary>
        /// Handles the child entities of mmMessage one by one. Each entity with a content type or
        /// disposition gets its own TransientState filled from the parent's headers and a target
        /// path from m_processPart, its stream is written to that path, and then its own children
        /// are processed the same way. Returns at once if no m_processPart handler is set or there
        /// are no entities.
        /// </summary>
        private void processEmail(BaseState state, TransientState tState, RxMailMessage mmMessage, string folder)
        {
            if (m_processPart == null)
                return;
            if (mmMessage.Entities == null || mmMessage.Entities.Count <= 0)
                return;

            List<RxMailMessage> tbe = mmMessage.Entities;
            if (tbe.Count > 0)
            {
                for (int i = 0; i < tbe.Count; i++)
                {
                    RxMailMessage attachment = tbe[i];
                    string fullFilename = null;
                    string filename = null;

                    // Entities with neither header get no metadata and no path, so nothing is
                    // written for them, but their children are still visited below.
                    if (attachment.ContentType != null || attachment.ContentDisposition != null)
                    {
                        // A fresh copy per entity keeps the header values set here apart from the
                        // caller's state; tState is reassigned, so the next entity copies this
                        // one.
                        if (tState == null)
                        {
                            logger.Warn("no tState");
                            tState = new TransientState();
                        }
                        else
                        {
                            tState = new TransientState(tState);
                        }
                        // m_id receives the folder value, which for top-level calls is the message
                        // number passed in from GetBodyStructure.
                        tState.m_id = folder;
                        if (mmMessage.Body != null)
                            tState.SetBody(mmMessage.Body.ToString());
                        else
                            logger.Debug("no Body");
                        if (mmMessage.From != null)
                            tState.SetFrom(mmMessage.From.ToString());
                        else
                            logger.Debug("no From");
                        if (mmMessage.To != null)
                            tState.SetTo(mmMessage.To.ToString());
                        else
                            logger.Debug("no To");
                        if (mmMessage.CC != null)
                            tState.SetCc(mmMessage.CC.ToString());
                        else
                            logger.Debug("no CC");
                        tState.SetDate(mmMessage.DeliveryDate.ToString());

                        if (mmMessage.Subject != null && mmMessage.Subject.ToString() != null && mmMessage.Subject.ToString() != String.Empty)
                            tState.SetSubject(mmMessage.Subject.ToString());
                        else
                            logger.Debug("no subject");
                        // The filename comes first from the entity's Content-Disposition filename,
                        // then from its Content-Type name, then from the parent message's
                        // disposition filename. For example, an entity with only a Content-Type
                        // name of a.pdf is named a.pdf, and if none of the three is present
                        // filename stays null.
                        if (attachment.ContentDisposition != null && attachment.ContentDisposition.FileName != null)
                            filename = attachment.ContentDisposition.FileName;
                        else if (attachment.ContentType != null && attachment.ContentType.Name != null)
                            filename = attachment.ContentType.Name;
                        else if (mmMessage.ContentDisposition != null && mmMessage.ContentDisposition.FileName != null)
                            filename = mmMessage.ContentDisposition.FileName;

                        if (attachment.ContentType == null)
                            logger.Debug("no ContentType");
                        if (attachment.ContentDisposition == null)
                            logger.Debug("no ContentDisposition");
                        if (attachment.ContentStream == null)
                            logger.Debug("no ContentStream");
                        if (attachment.Entities == null)
                            logger.Debug("no Entities");

                        // m_size stays unset when the entity has no stream.
                        if (attachment.ContentStream != null)
                            tState.m_size = attachment.ContentStream.Length;
                        else
                            logger.Debug("no attachment.ContentStream");

                        if (state != null)
                        {
                            // Converts the message number to its stored unique ID through
                            // getUniqueID; folder is reassigned, so later entities and the
                            // recursion below receive the converted value.
                            folder = state.getUniqueID(folder);
                            fullFilename = m_processPart(state, tState, folder, Convert.ToString(i), attachment.ContentType.ToString(), filename);
                        }
                        else
                        {
                            // Without a state, a new BaseState is passed to the handler and is not
                            // kept after the call.
                            logger.Warn("no state");
                            BaseState myState = new BaseState();
                            fullFilename = m_processPart(myState, tState, folder, Convert.ToString(i), attachment.ContentType.ToString(), filename);
                        }
                    }

                    #region write file and queue events
                    // A file is written only when the handler returned a path and the entity has
                    // data.
                    if (fullFilename != null && attachment.ContentStream != null)
                    {
                        FileStream writer = null;
                        BinaryWriter bw = null;
                        int size = (int)attachment.ContentStream.Length;
                        // write the file
                        UpdateStatus(new BaseEvent(ProcessMailEventType.fileDownloadStarted, "Saving file: ", fullFilename));
                        bool bNewFile = false;
                        // If createFile fails, continue skips this attachment, which also skips
                        // its nested entities.
                        if (!createFile(ref state, tState, folder, i.ToString(), filename, ref fullFilename, out writer, out bw, out bNewFile))
                            continue;
                        try
                        {
                            // The cast throws if the stream is not a MemoryStream, and that lands
                            // in the catch below like any write error; ToArray copies the buffer,
                            // of which Length bytes are written.
                            byte[] attachmentData = ((MemoryStream)attachment.ContentStream).ToArray();
                            bw.Write(attachmentData, 0, (int)attachment.ContentStream.Length);
                        }
                        catch (Exception failedToSave)
                        {
                            // Error actions run only when the session is not cancelled. The
                            // analytics event, the failure and cancel statuses and the error entry
                            // in the saved-file list are produced either way, and DownloadFailed
                            // closes the streams and deletes the partial file.
                            if (!IsCancelled())
                                ProcessMailWorker.runErrorActions(this, tState.m_matchingRuleGroup, state, tState, folder, Convert.ToString(i), filename, fullFilename, failedToSave.Message, false);
                            Analytics.sendAnalyticsEvent(AnalyticsType.FILES_SAVE_ERROR, failedToSave.Message, "File data save to file failed.", new List<string>(new string[] { failedToSave.Message }));
                            UpdateStatus(new BaseEvent(ProcessMailEventType.fileDownloadFailed, "Error saving file: " + failedToSave.Message, fullFilename));
                            UpdateStatus(new BaseEvent(ProcessMailEventType.fileDownloadCanceled, "Error saving file: " + failedToSave.Message, fullFilename));
                            tState.AddSavedFile(fullFilename, "error saving file: " + failedToSave.Message, GetLocalDB());
                            DownloadFailed(state, folder, fullFilename, writer, bw);
                            continue;  // process next attachment
                        }
                        try
                        {
                            // The writer is closed before the file stream under it, and a close
                            // error is handled the same way as a write error.
                            if (bw != null)
                                bw.Close();
                            if (writer != null)
                                writer.Close();
                        }
                        catch (Exception ex)
                        {
                            Analytics.sendAnalyticsEvent(AnalyticsType.FILES_SAVE_ERROR, ex.Message, "File data save to file failed.", new List<string>(new string[] { ex.Message }));
                            UpdateStatus(new BaseEvent(ProcessMailEventType.fileDownloadFailed, "Error closing file: " + ex.Message, fullFilename));
                            UpdateStatus(new BaseEvent(ProcessMailEventType.fileDownloadCanceled, "Error closing file: " + ex.Message, fullFilename));
                            tState.AddSavedFile(fullFilename, "error closing file: " + ex.Message, GetLocalDB());
                            DownloadFailed(state, folder, fullFilename, writer, bw);
                            continue;   // process next attachment
                        }

                        // Completion events are raised only after both streams have closed
                        // cleanly.
                        UpdateStatus(new BaseEvent(ProcessMailEventType.fileDownloadEnded, "Saving of file successful: ", fullFilename));
                        UpdateStatus(new FileDownloadCompleteEvent(ProcessMailEventType.fileDownloadComplete, "Download complete.", fullFilename, tState));
                        try
                        {
                            // Sets the file's creation time to the message date only when a state
                            // exists; errors are ignored, so they cannot undo a completed
                            // download.
                            FileInfo fi = new FileInfo(fullFilename);
                            if (fi != null)
                                if (state != null)
                                    fi.CreationTime = tState.m_dateTime;
                        }
                        catch (Exception) { }
                        tState.AddSavedFile(fullFilename, GetLocalDB());
                        // m_downloadDone needs a content type string, so entities without one get
                        // no callback; a missing state is replaced with a new BaseState.
                        if (m_downloadDone != null)
                            if (attachment.ContentType != null)
                                m_downloadDone(this, state == null ? new BaseState() : state, tState, folder, Convert.ToString(i), attachment.ContentType.ToString(), filename, fullFilename);
                    }
                    #endregion
                    // Recurses into nested multipart entities with the current tState and the
                    // converted folder.
                    if (attachment.Entities != null && attachment.Entities.Count > 0)
                    {
                        processEmail(state, tState, attachment, folder);
                    }
                }
            }
        }

        #region UID tracking
        /// <summary>
        /// Removes the failed message from the state's new-message list, closes the writer and then
        /// the stream it writes to, and deletes any partial file. Close and delete errors do not
        /// propagate, and state must be a Pop3BaseState for the cast to succeed.
        /// </summary>
        public void DownloadFailed(BaseState state, string uniqueID, string filename, Stream file, BinaryWriter writer)
        {
            ((Pop3BaseState)(state)).DownloadFailed(uniqueID);
            try
            {
                if (writer != null)
                    writer.Close();
                if (file != null)
                    file.Close();
            }
            catch (Exception e)
            {
                logger.Warn("File writing encountered an error trying to close the file stream", e);
            }
            
            // this below can get hit if we bail out while initializing the download in ProcessMailEventHandler
            try
            {
                if (File.Exists(filename))
                    File.Delete(filename);
            }
            catch (Exception) { }
        }
        #endregion

        /// <summary>
        /// Downloads one message by its POP3 number and processes its attachments only if it passes
        /// every filter in m_searchSettings. A failed filter returns silently, while a missing
        /// client, missing settings, a bad number or a failed download is logged and rethrown.
        /// </summary>
        public override void GetBodyStructure(ref BaseState state, TransientState tState, string sMessageUID, XmlTextWriter oXmlWriter, bool bFetchBody)
        {
            logger.Debug("GetBodyStructure for message " + sMessageUID);
            try
            {
                if (m_client == null)
                    throw new Exception("Object not initalized");
                RxMailMessage message = null;

                int id = Convert.ToInt32(sMessageUID);
                message = null;

                int size = m_client.GetEmailSize(id);
                // Validate Size
                if (m_searchSettings == null)
                    throw new Exception("No serach parameter");
                // Messages smaller than SizeGreaterThan are skipped before the message is fetched;
                // with SizeGreaterThan 5000, for example, a 4000-byte message returns here.
                if (size < m_searchSettings.SizeGreaterThan)
                {
                    return;
                }

                // if needed, disable loading of body and attachment data by setting size to some threshold
                m_client.SetSize(size);
                m_client.GetEmail(id, out message);
                // Set the loading threshold back to 0, to load everything
                m_client.SetSize(0);

                if (message == null)
                    throw new Exception("Error while downloading message");

                // Both bounds default to today, and each is used only when its setting is
                // non-null.
                DateTime start = DateTime.Today;
                DateTime end = DateTime.Today;

                // Validate From
                string s = m_searchSettings.MailSearchHeaderSettings[0];
                if (s != null)
                    if (message.From != null)
                        if (!message.From.ToString().Contains(s))
                            return;

                // Validate To
                s = m_searchSettings.MailSearchHeaderSettings[1];
                if (s != null)
                    if (message.To != null)
                        if (!message.To.ToString().Contains(s))
                            return;

                // validate cc
                s = m_searchSettings.MailSearchHeaderSettings[2];
                // The CC filter must match both CC and Bcc, each of them only when present.
                if (s != null)
                {
                    if (message.CC != null)
                        if (!message.CC.ToString().Contains(s))
                            return;

                    if (message.Bcc != null)
                        if (!message.Bcc.ToString().Contains(s))
                            return;
                }
                // Validate Subject
                s = m_searchSettings.MailSearchHeaderSettings[4];
                if (s != null)
                    if (message.Subject != null)
                        if (!message.Subject.ToString().Contains(s))
                            return;

                // Validate body
                s = m_searchSettings.MailSearchHeaderSettings[5];
                if (s != null)
                    if (message.Body != null)
                        if (!message.Body.ToString().Contains(s))
                            return;

                // validate time
                string dtStart = m_searchSettings.MailSearchHeaderSettings[6];
                string dtEnd = m_searchSettings.MailSearchHeaderSettings[7];
                if (dtStart != null)
                    start = DateTime.Parse(dtStart, System.Globalization.CultureInfo.CreateSpecificCulture(string.Empty));
                if (dtEnd != null)
                    end = DateTime.Parse(dtEnd, System.Globalization.CultureInfo.CreateSpecificCulture(string.Empty));
                // With both dates set, a message passes only if its delivery date lies between
                // them, both ends included; with one set, only that bound is checked.
                if (dtStart != null && dtEnd != null)
                {
                    //  both dates must have values
                    if (message.DeliveryDate < start || message.DeliveryDate > end)
                        return;
                }
                if (dtStart == null || dtEnd == null)
                {
                    //  one date set, not both
                    if (dtStart != null)
                    {//  Start
                        if (message.DeliveryDate < start)
                        {
                            return;
                        }
                    }
                    if (dtEnd != null)
                    {//  End
                        if (message.DeliveryDate > end)
                        {
                            return;
                        }
                    }
                }
                // Resets the subject, because processEmail sets it again only when the message has
                // a non-empty subject.
                if (tState != null)
                    tState.SetSubject(string.Empty);
                // The message number is passed on as the folder argument, which processEmail maps
                // to a unique ID.
                processMessageEntity(state, tState, sMessageUID, message);

            }
            catch (Exception e)
            {
                logger.Error("download failed for message " + sMessageUID, e);
                throw e;
            }
            logger.Debug("processed message " + sMessageUID);
        }

        /// <summary>
        /// Process a message entity
        /// </summary>
        private void processMessageEntity(BaseState state, TransientState tState, string folder, RxMailMessage mmMessage)
        {
            // Messages without child entities are only logged and never reach processEmail; the
            // body length is logged only when it is above 100000 characters, and as 0 otherwise.
            if (mmMessage == null)
            {
                logger.Debug("nothing to do, message is null");
                return;
            }
            if(mmMessage!=null)
                if (mmMessage.Entities == null || mmMessage.Entities.Count <= 0)
                {
                    logger.Debug("no Entities found in the mailMessage");
                    int length1 = 0;
                    if (mmMessage.Body!=null && mmMessage.Body.Length > 100000)
                    {
                        length1 = mmMessage.Body.Length;
                        logger.Warn("Body Length extreme");
                    }
                    logger.Debug("Message Body Length = " + length1
                        + "\nSubject = " + mmMessage.Subject
                            + "\nFrom = " + mmMessage.From
                                + "\nReceived Date = " + mmMessage.DeliveryDate.ToString()
                                    + "\nContentType = " + mmMessage.ContentType.ToString()
                                        + "\n\n");
                    return;
                }
            logger.Debug("about to start processing message");
            processEmail(state, tState, mmMessage, folder);
            logger.Debug("Done processing message");
        }
    } // end pop3 class

    /// <summary>
    /// Marked Serializable; adds a lookup of stored unique IDs by message number and removal of
    /// failed downloads from the new-message list.
    /// </summary>
    [Serializable]
    public class Pop3BaseState : BaseState
    {
        public Pop3BaseState()
        {
        }
        /// <summary>
        /// Looks up messageID as a message number among the values of m_currentFolder.m_list and
        /// returns the key at the same index, so a list holding key K with value 3 turns "3" into
        /// K. With no current folder, no list, no match or a non-numeric ID, the base
        /// implementation decides.
        /// </summary>
        public override string getUniqueID(string messageID)
        {
            // find the UID of an istance of messageNumber
            if (m_currentFolder == null)
                return base.getUniqueID(messageID);
            if (m_currentFolder.m_list != null)
            {
                try
                {
                    int index = m_currentFolder.m_list.IndexOfValue(Convert.ToInt32(messageID));
                    if (index != -1)
                    {
                        // so the index given back is the UniqueID
                        return m_currentFolder.m_list.Keys.ElementAt(index);
                    }
                }
                catch(Exception) { }
            }
            return base.getUniqueID(messageID);
        }
        /// <summary>
        /// Removes messageID from the folder's new-message list; does nothing without a current
        /// folder or list, and swallows any exception.
        /// </summary>
        public void DownloadFailed(string messageID)
        {
            try {
                if (m_currentFolder == null)
                    return;
                if (m_currentFolder.m_newList != null)
                {
                    m_currentFolder.m_newList.Remove(messageID);
                }
            }
            catch(Exception) { }
        }
    }
}
