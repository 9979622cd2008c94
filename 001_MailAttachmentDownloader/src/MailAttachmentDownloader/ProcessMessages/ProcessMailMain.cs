/*
 * Owns the main mail connection through a LogonLogoffHelper and does the folder-level work: logon,
 * listing the folder tree, and searching one folder. A search selects the folder, prepares the
 * base state and keeps the string results as a queue that GetNext drains. GetNext, GetResultCount,
 * Clear and SetResultList all share one lock. Progress and errors go to m_statsUpdater, which
 * ListFolders and Search call without a null check, so it must be assigned first, as ProcessMail
 * does. Methods that talk to the server record the calling thread so LogErrorStackTrace can dump
 * its stack.
 */
using System;
using System.Collections;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Exceptions;
using MailAttachmentDownloaderApi;
using System.Threading;

namespace MailAttachmentDownloader.ProcessMessages
{
    public class ProcessMailMain
    {
        public delegate void StatusUpdate(BaseEvent imapEvent);

        public StatusUpdate m_statsUpdater = null;

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ProcessMailMain));

        private ArrayList _stringsResults = null;
        private object _syncLock = new object();
        private LogonLogoffHelper _logonLogoff = new LogonLogoffHelper();
        /// <summary>
        /// Last thread that called Logon, ListFolders or Search; used only for stack dumps.
        /// </summary>
        private Thread _workerThread;


        public ProcessMailMain()
        {
        }

        public void RegisterHandler(LogonLogoffHelper.StatusUpdate instance, MailAttachmentDownloader.BaseTools.Base.StatusUpdate baseUpdate)
        {
            _logonLogoff.RegisterMessageHandler(instance, baseUpdate);
        }

        public LogonLogoffHelper GetLogonLogoffHelper()
        {
            return _logonLogoff;
        }

        /// <summary>
        /// Succeeds only if the helper's logon returns true and the helper then reports logged on;
        /// exceptions are logged and give false.
        /// </summary>
        public bool Logon(MailServerSettings mailServerSettings)
        {
            _workerThread = Thread.CurrentThread;
            try
            {
                if (!_logonLogoff.Logon(mailServerSettings, false)) return false;
                return _logonLogoff.isLoggedOn();
            }
            catch (Exception e)
            {
                logger.Warn("Logon() :: Exception while login: " + mailServerSettings, e);
            }
            return false;
        }

        public void Logoff()
        {
            if (_logonLogoff != null) _logonLogoff.Logoff();
        }

        public void CloseLog()
        {
            if (_logonLogoff != null) _logonLogoff.CloseLog();
        }

        public void InvalidateCredentials()
        {
            if (_logonLogoff != null) _logonLogoff.InvalidateCredentials();
        }
        
        public BaseState ListFolders(BaseSearchSettings settings)
        {
            _workerThread = Thread.CurrentThread;

            BaseState state = settings.m_baseState;
            m_statsUpdater(new BaseEvent(ProcessMailEventType.FOLDERS_FETCHING, "Fetching mail server settings ..."));
            // Ensures the settings hold a base state of the session's type before the folder fetch
            // fills it.
            state = CreateImapSessionIfNull(settings);

            string err = "Mail login failed or no permissions ..";
            try
            {
                if (_logonLogoff.GetImapSession().GetFolders(ref state))
                {
                    // A freshly fetched tree switches off inbox-only mode.
                    state.m_inboxOnly = false;
                    return state;
                }
            }
            catch (Exception e)
            {
                err = e.Message;
                logger.Error("ListFolders()", e);
            }
            // Failure is signalled by null; the message carries the exception text or the default.
            m_statsUpdater(new BaseEvent(ProcessMailEventType.FOLDERS_LIST_FAILED, "Fetching folder tree failed, " + err + "\n"));
            return null;
        }

        /// <summary>
        /// Replaces settings.m_baseState with the session's new state only when it is null or of a
        /// different runtime type; otherwise the existing state, with its folders and download
        /// lists, is kept.
        /// </summary>
        public BaseState CreateImapSessionIfNull(BaseSearchSettings settings)
        {
            BaseState state = settings.m_baseState;
            BaseState newState = _logonLogoff.GetImapSession().GetNewState();
           if (state == null || state.GetType() != newState.GetType())
            {
                  settings.m_baseState = state = newState;
            }
            return state;
        }

        public ArrayList Search(BaseSearchSettings settings, MailAttachmentDownloader.BaseTools.Folders.Folder folder)
        {
            _workerThread = Thread.CurrentThread;
            ArrayList results;
            Base imapSession = _logonLogoff.GetImapSession();
            BaseState state = settings.m_baseState;
            try
            {
                if (settings == null) throw new Exception("Search settings are not set");
                if (folder == null) throw new Exception("No folder to search in");

                state = CreateImapSessionIfNull(settings);
                m_statsUpdater(new BaseEvent(ProcessMailEventType.FOLDER_SELECTING, "\nSelecting " + folder.GetFullPath() + "\nCalculating statistics and searching for possible changes in selected folder.."));
                imapSession.SelectFolder(folder.GetFullPath());
                settings.m_baseState.m_currentFolder = folder;

                // The already-downloaded list is purged on every search; with SearchAllSetting the
                // list and the folder's greatest UID are also cleared.
                state.PurgeAlreadyDownloadedList();

                if (settings.SearchAllSetting)
                {
                    state.ClearAlreadyDownloadedList();
                    folder.ClearGreatestUID();
                }
                results = new ArrayList();

                imapSession.SearchMessage((AdvancedSearchSettings)settings, true, results);
                // The queue holds the same list object, so clearing an invalid result below also
                // empties the queue.
                SetResultList(results);

                // The validity check is skipped when searching everything.
                if (!settings.SearchAllSetting && !imapSession.isResultValid(results, folder))
                {
                    if (results != null) results.Clear();
                    m_statsUpdater(new BaseEvent(ProcessMailEventType.SEARCH_RESULT_INVALID, "The results set is not valid ..."));
                }
                else
                {
                    m_statsUpdater(new BaseEvent(ProcessMailEventType.SEARCH_RESULT_SUCCESS, "Search successful. Starting downloading " + results.Count + " attachments ..."));
                }
                return results;
            }
            catch (SelectFolderException e)
            {
                m_statsUpdater(new BaseEvent(ProcessMailEventType.FOLDER_SELECT_FAILED, "Selecting folder failed: " + e.Message));
                m_statsUpdater(new BaseEvent(ProcessMailEventType.EXCEPTION_ERROR, "Selecting folder failed: " + ProcessMail.GetAllExceptions(null, e)));
                throw e;
            }
            catch (ListFoldersException e)
            {
                m_statsUpdater(new BaseEvent(ProcessMailEventType.SEARCH_RESULT_FAILED, "Listing folders failed: " + e.Message));
                m_statsUpdater(new BaseEvent(ProcessMailEventType.EXCEPTION_ERROR, "Listing folders failed, details: " + ProcessMail.GetAllExceptions(null, e)));
                throw e;
            }
            catch (SearchException e)
            {
                m_statsUpdater(new BaseEvent(ProcessMailEventType.SEARCH_RESULT_FAILED, "Searching failed: " + e.Message));
                m_statsUpdater(new BaseEvent(ProcessMailEventType.EXCEPTION_ERROR, "Searching failed: " + ProcessMail.GetAllExceptions(null, e)));
                throw e;
            }
            catch (Exception e)
            {
                m_statsUpdater(new BaseEvent(ProcessMailEventType.SEARCH_RESULT_FAILED, "Searching failed: " + e.Message));
                m_statsUpdater(new BaseEvent(ProcessMailEventType.EXCEPTION_ERROR, "Searching failed: " + ProcessMail.GetAllExceptions(null, e)));
                throw e;
            }
        }

        /// <summary>
        /// -1 means no search has set a result list yet, as distinct from 0 for an empty one.
        /// </summary>
        public int GetResultCount()
        {
            lock (_syncLock)
            {
                if (_stringsResults != null)
                {
                    return _stringsResults.Count;
                }
            }
            return -1;
        }

        /// <summary>
        /// Removes and returns the first result, keeping search order, or returns null when no list
        /// was set or all results have been taken.
        /// </summary>
        public string GetNext()
        {
            lock (_syncLock)
            {
                if (_stringsResults == null) return null;
                if (_stringsResults.Count <= 0) return null;
                string s = (string)_stringsResults[0];
                _stringsResults.RemoveAt(0);
                return s;
            }
        }

        public void Clear()
        {
            lock (_syncLock)
            {
                if (_stringsResults == null) return;
                _stringsResults.Clear();
            }
        }

        private void SetResultList(ArrayList stringsResults)
        {
            lock (_syncLock)
            {
                _stringsResults = stringsResults;
            }
        }

        public void Cancel()
        {
            try
            {
                if (_logonLogoff != null) _logonLogoff.Cancel();
            }
            catch (Exception)
            {
            }
        }

        public void LogErrorStackTrace()
        {
            // Does nothing until a logon, listing or search has recorded a thread.
            if (_workerThread == null) return;

            System.Diagnostics.StackTrace ste = ThreadUtils.GetStackTrace(_workerThread);
            logger.Fatal("StackTrace: " + ((ste == null) ? "null" : ste.ToString()));
        }
    }
}
