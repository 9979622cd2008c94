/*
 * Runs a mail session against Exchange Web Services. Login builds the service from a custom URL or
 * the host plus credentials, probes it with a one-folder request, and caches it for the current
 * thread. SelectFolder only remembers a folder id, and SearchMessage lists the id of every item in
 * that folder. GetBodyStructure binds a message, copies its headers into TransientState, offers
 * each attachment to m_processPart, and saves and reports the ones it names. MoveMesage and
 * MarkAsRead bind the message again by id and act on it directly on the server.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Exceptions;
using MailAttachmentDownloaderApi;
using Microsoft.Exchange.WebServices.Data;

namespace MailAttachmentDownloader.Exchange
{
    /// <summary>
    /// An Exchange (EWS) mail session: folders, the messages of a folder, their file attachments,
    /// mark as read, move and delete.
    /// </summary>
    public class Exchange : Base
    {
        /// <summary>
        /// The largest possible page, so one FindFolders or FindItems call asks for all entries at
        /// once.
        /// </summary>
        private const int PAGE_SIZE = int.MaxValue;

        private ExchangeService m_service;
        private string m_currentFolder = string.Empty;

        public override void Login(MailServerSettings mailServerSettings, StatusUpdate statsUpdater)
        {
            base.Login(mailServerSettings, statsUpdater);
            m_mailServerSettings = mailServerSettings;
            m_statsUpdater = statsUpdater;
            try
            {
                // A non-blank custom service URL takes precedence. Otherwise Host must be a full
                // URL, because new Uri throws on anything else, and that error ends up as a
                // LogonLogoffException.
                string url = string.IsNullOrWhiteSpace(mailServerSettings.ExchangeCustomServiceUrl) ? mailServerSettings.Host : mailServerSettings.ExchangeCustomServiceUrl;
                m_service = new ExchangeService(ExchangeVersion.Exchange2010_SP2)
                {
                    Url = new Uri(url),
                    Credentials = new WebCredentials(mailServerSettings.Username, SecureStringToString(mailServerSettings.Password))
                };
                // Asking for one folder checks the URL and credentials; a failure throws here.
                m_service.FindFolders(WellKnownFolderName.MsgFolderRoot, new FolderView(1));
                // Cached per thread, along with the resolved URL.
                mailServerSettings.CachedExchangeServiceByThreadInstance[Thread.CurrentThread] = m_service;
                mailServerSettings.CachedExchangeServiceURL = m_service.Url;
                m_bIsLoggedIn = true;
            }
            catch (Exception e)
            {
                m_bIsLoggedIn = false;
                // Any failure during login, including a bad URL, is wrapped in this exception and
                // leaves the session logged out.
                throw new LogonLogoffException(e);
            }
        }

        public override void LogOut()
        {
            m_bIsLoggedIn = false;
        }

        /// <summary>
        /// Restoring simply logs in again with the saved settings.
        /// </summary>
        public override void Restore(bool selectFolder)
        {
            Login(m_mailServerSettings, m_statsUpdater);
        }

        public override BaseState GetNewState()
        {
            return new ExchangeState();
        }

        public override bool GetFolders(ref BaseState state)
        {
            // The folder list is cleared and then rebuilt by the recursive walk below.
            state.m_folders.DeleteAll();
            AddFolders(state.m_folders, new FolderId(string.Empty), string.Empty);
            state.m_folders.ExpungeAll();
            return true;
        }

        private void AddFolders(BaseTools.Folders.Folder parent, FolderId parentId, string parentPath)
        {
            foreach (Folder folder in m_service.FindFolders(parentId, new FolderView(PAGE_SIZE)))
            {
                BaseTools.Folders.Folder child = parent.AddFolder(folder.DisplayName, parentPath);
                // A depth-first walk. Each child's full path becomes the prefix for its own
                // children.
                AddFolders(child, folder.Id, child.GetFullPath());
            }
        }

        public override void SelectFolder(string sFolder)
        {
            // No server call is made. SearchMessage later uses this string as an EWS folder id.
            m_currentFolder = sFolder;
        }

        public override BaseState SearchMessage(AdvancedSearchSettings settings, bool bExactMatch, ArrayList asSearchResult)
        {
            m_searchSettings = settings;
            // The remembered value must be a folder id, since it is passed to new FolderId.
            foreach (Item item in m_service.FindItems(new FolderId(m_currentFolder), new ItemView(PAGE_SIZE)))
            {
                asSearchResult.Add(item.Id.UniqueId);
            }
            return settings.m_baseState;
        }

        /// <summary>
        /// Offers each file attachment to the rules (m_processPart) and saves the ones they name.
        /// </summary>
        public override void GetBodyStructure(ref BaseState state, TransientState tState, string sMessageUID, XmlTextWriter oXmlWriter, bool bFetchBody)
        {
            EmailMessage message = EmailMessage.Bind(m_service, new ItemId(sMessageUID));
            // Headers are copied before the m_processPart check, so tState holds them even when no
            // rules are set.
            tState.m_id = sMessageUID;
            tState.SetFrom(message.From);
            tState.SetTo(message.DisplayTo);
            tState.SetCc(message.DisplayCc);
            tState.SetSubject(message.Subject);
            // The "r" pattern writes the received time in RFC 1123 form.
            tState.SetDate(message.DateTimeReceived.ToString("r"));
            if (m_processPart == null)
            {
                return;
            }

            // Parts are numbered from 1 in attachment order, and that number, as a string, is the
            // part id given to the rules, createFile and m_downloadDone.
            int partNum = 0;
            foreach (FileAttachment attachment in message.Attachments)
            {
                partNum++;
                string filename = m_processPart(state, tState, sMessageUID, partNum.ToString(), attachment.ContentType, attachment.Name);
                // A null file name means no rule wants this attachment.
                if (filename == null)
                {
                    continue;
                }
                // The content is loaded only for chosen attachments, so unwanted ones are never
                // downloaded.
                attachment.Load();
                FileStream file;
                BinaryWriter writer;
                bool alreadyExists;
                // When createFile returns false, this attachment is skipped and the loop moves on
                // to the next one.
                if (!createFile(ref state, tState, sMessageUID, partNum.ToString(), attachment.Name, ref filename, out file, out writer, out alreadyExists))
                {
                    continue;
                }
                // Disposing closes both the writer and the file before the saved file is recorded.
                using (file)
                using (writer)
                {
                    writer.Write(attachment.Content);
                }
                // The file is recorded in the history first, then the completion status is sent,
                // then the optional m_downloadDone callback runs.
                tState.AddSavedFile(filename, GetLocalDB());
                UpdateStatus(new FileDownloadCompleteEvent(ProcessMailEventType.PROCESS_FILE_COMPLETED, "File download completed : ", filename, tState));
                if (m_downloadDone != null)
                {
                    m_downloadDone(this, state, tState, sMessageUID, partNum.ToString(), attachment.ContentType, attachment.Name, filename);
                }
            }
        }

        public override void DoneWithUid(string messageUid, string folderPath)
        {
        }

        public override bool MoveMesage(Base session, BaseState state, TransientState tState, string sMessageUid, string folderPath, bool deleteOriginalEmail, string folderId)
        {
            EmailMessage message = EmailMessage.Bind(m_service, new ItemId(sMessageUid));
            // A target folder takes precedence; the message is deleted only when no folder path is
            // given. The method returns true whenever no exception is thrown.
            if (folderPath != null)
            {
                message.Move(new FolderId(folderPath));
            }
            else if (deleteOriginalEmail)
            {
                // HardDelete removes the item permanently instead of moving it to Deleted Items.
                message.Delete(DeleteMode.HardDelete);
            }
            return true;
        }

        public override void MarkAsRead(TransientState tState, string sMessageUid)
        {
            EmailMessage message = EmailMessage.Bind(m_service, new ItemId(sMessageUid));
            message.IsRead = true;
            // Saves the IsRead change to the server, letting EWS settle any change conflict
            // automatically.
            message.Update(ConflictResolutionMode.AutoResolve);
        }
    }
}
