/*
 * Coordinates a mail-attachment session over one main connection (ProcessMailMain) and a fixed
 * pool of worker connections. The constructor makes MailStatusUpdate the handler for the main
 * object, each worker and a static worker event, so status events funnel through it. There,
 * download successes and failures are counted in the static DownloadStats before being passed to
 * the caller's StatusUpdate delegate. SetMailServerSettings must be called before
 * StartDownloadingAttachments or StartListFolders, and each of those runs its work on a new
 * thread. Listing folders logs on with the main connection only, records the checked folders
 * through GetFolder, fetches the server tree and reselects folders by path or rule. Cancel sets a
 * shared flag and forwards cancellation to the main object and each worker.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloaderApi;
using MailAttachmentDownloader.BaseTools.Folders;
using MailAttachmentDownloader.BaseTools.Rules;
using System.Threading;

namespace MailAttachmentDownloader.ProcessMessages
{
    public partial class ProcessMail : IProcessMail
    {

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ProcessMail));

        public static string REG_RC_KEYNAME = "Software\\Tormeria\\MailAttachmentsDownloader\\JalbeBex";

        /// <summary>
        /// Set by SetMailServerSettings; while it is null, StartDownloadingAttachments returns
        /// false and StartListFolders returns false without starting a thread.
        /// </summary>
        private MailServerSettings _mailServerSettings = null;

        private ProcessMailMain _processMailMain = new ProcessMailMain();
        /// <summary>
        /// Fixed pool of 20 workers filled in Init; Logon uses the first _numConnectionsToUse of
        /// them, while InvalidateCredentials and Cancel index all 20 slots directly.
        /// </summary>
        private ProcessMailWorker[] _processMailWorker = new ProcessMailWorker[20];

        /// <summary>
        /// Caller-supplied sink for forwarded events; MailStatusUpdate returns at once, without
        /// counting anything, while it is null.
        /// </summary>
        private StatusUpdate _statusUpdater;

        public StatusUpdate StatusUpdateInstance
        {
            get { return _statusUpdater; }
            set { _statusUpdater = value; }
        }

        /// <summary>
        /// Success and failure counters, shared through the static s_downloadStats; the methods
        /// below read and change them under one private lock, while the public properties do not
        /// take that lock.
        /// </summary>
        public class DownloadStats : IDownloadStats
        {
            private int _success;
            public int DownloadSuccess
            {
                get { return _success; }
                set { _success = value; }
            }

            private int _failures;
            public int DownloadFailures
            {
                get { return _failures; }
                set { _failures = value; }
            }

            private object _syncLock = new object();

            public DownloadStats()
            {
            }

            public int GetSuccessDownloadStats()
            {
                lock (_syncLock)
                {
                    return DownloadSuccess;
                }
            }

            public int GetFailuresDownloadStats()
            {
                lock (_syncLock)
                {
                    return DownloadFailures;
                }
            }

            /// <summary>
            /// Reads both counters under a single lock so the pair belongs together, never a
            /// success count from before a reset paired with a failure count from after it.
            /// </summary>
            public void GetDownloadStats(out int success, out int failures)
            {
                lock (_syncLock)
                {
                    success = DownloadSuccess;
                    failures = DownloadFailures;
                }
            }

            public void ResetDownloadStats()
            {
                lock (_syncLock)
                {
                    DownloadSuccess = DownloadFailures = 0;
                }
            }

            public void IncremenentSuccess()
            {
                lock (_syncLock)
                {
                    DownloadSuccess++;
                }
            }

            public void IncrementFailure()
            {
                lock (_syncLock)
                {
                    DownloadFailures++;
                }
            }
        }

        private int _numConnectionsToUse;
        private AdvancedSearchSettings _settings;
        /// <summary>
        /// When false, Logon uses a single worker that shares the main connection's logon helper,
        /// even if the server and settings allow more connections.
        /// </summary>
        public bool m_useMultipleConnections = true;
        /// <summary>
        /// Downloads left for an unlicensed run; MailStatusUpdate only decrements positive values,
        /// so -1 and 0 disable the countdown. A value of 3 cancels the run on the third success.
        /// </summary>
        public int m_remainingDownloads = -1;
        /// <summary>
        /// Static, so every ProcessMail instance shares these counts; UpdateFolders resets them and
        /// SearchFolder also locks on this object.
        /// </summary>
        public static DownloadStats s_downloadStats = new DownloadStats();
        private OtherSettings _otherSettings;
        public OtherSettings OtherSettings
        {
            get
            {
                // Created lazily, so the getter never returns null, even after null has been
                // assigned through the setter.
                if (_otherSettings == null) _otherSettings = new OtherSettings();
                return _otherSettings;
            }
            set { _otherSettings = value; }
        }

        /// <summary>
        /// Set by Cancel and checked by Logon, SelectInboxFoldersAndRetrieveChecked and the failure
        /// counting in MailStatusUpdate.
        /// </summary>
        private ThreadsafeBool _cancel = new ThreadsafeBool();
        /// <summary>
        /// UpdateFolders sets this flag and _isRunningListFolders together under this flag's lock,
        /// and clears both in its finally block.
        /// </summary>
        private ThreadsafeBool _isRunning = new ThreadsafeBool();
        private ThreadsafeBool _isRunningListFolders = new ThreadsafeBool();
        private ThreadsafeBool _loggedOn = new ThreadsafeBool();
        private readonly object _syncLock = new object();

        /// <summary>
        /// Logs the exception and returns the message followed by the messages of the exception
        /// and its inner exceptions, so callers can log and build event text in one expression.
        /// </summary>
        public static string GetAllExceptions(string s, Exception e)
        {
            // The error is logged with the message as given, before it is extended. With s null
            // the result starts with the outer message: for e with message "a" wrapping an inner
            // exception with message "b", the result is "a b".
            logger.Error(s, e);
            for (Exception inner = e; inner != null; inner = inner.InnerException)
            {
                s = (s == null ? string.Empty : s + " ") + inner.Message;
            }
            return s;
        }


        public ProcessMail()
        {
            Init();
        }

        private void Init()
        {
            // Main-connection events arrive two ways: through this delegate, which ListFolders and
            // Search call, and through the logon helper's handlers registered on the next line.
            _processMailMain.m_statsUpdater += new ProcessMailMain.StatusUpdate(MailStatusUpdate);
            _processMailMain.RegisterHandler(MailStatusUpdate, MailStatusUpdate);
            for (int i = 0; i < _processMailWorker.Length; i++)
            {
                _processMailWorker[i] = new ProcessMailWorker();
                // Workers register only the base handler; the static s_statsUpdater subscription
                // below is added once for each ProcessMail constructed.
                _processMailWorker[i].RegisterHandler(null, MailStatusUpdate);
            }
            ProcessMailWorker.s_statsUpdater += new ProcessMailWorker.StatusUpdate(MailStatusUpdate);
        }

        public AdvancedSearchSettings getSettings()
        {
            return _settings;
        }

        public IDownloadStats GetDownloadStatistics()
        {
            return s_downloadStats;
        }

        public void ResetState()
        {
        }

        public bool IsFolderListRunning()
        {
            return _isRunningListFolders.IsSet();
        }

        public bool IsRunning()
        {
            return _isRunning.IsSet();
        }

        public void SetOverwriteFiles(bool overwriteFiles)
        {
            if (_settings != null)
                _settings.OverwriteFilesSetting = overwriteFiles;
        }

        public bool GetOverwriteFiles()
        {
            return _settings != null && _settings.OverwriteFilesSetting;
        }

        public void SetInboxOnly()
        {
            if (_settings != null && _settings.m_baseState != null)
                _settings.m_baseState.m_inboxOnly = true;
        }

        public bool IsInboxOnly()
        {
            // Reports true when there are no settings or no base state, so an unconfigured session
            // counts as inbox only.
            return _settings == null || _settings.m_baseState == null || _settings.m_baseState.m_inboxOnly;
        }

        public void MailStatusUpdate(BaseEvent imapEvent)
        {
            // With no sink attached nothing is counted either, so the statistics only advance
            // while a caller is listening.
            if (StatusUpdateInstance == null) return;
            switch (imapEvent.EventType)
            {
                case ProcessMailEventType.DOWNLOAD_SUCCESS:
                    s_downloadStats.IncremenentSuccess();
                    // An unlicensed run stops when its last remaining download is used.
                    if (!_licensedRun && m_remainingDownloads > 0 && --m_remainingDownloads == 0)
                        Cancel();
                    break;
                case ProcessMailEventType.DOWNLOAD_FAILED:
                    // Failures that arrive after Cancel are not counted, so transfers aborted by
                    // cancellation do not raise the failure total.
                    if (!_cancel.IsSet())
                        s_downloadStats.IncrementFailure();
                    break;
                default:
                    break;
            }
            // A fatal error is only logged here; the event is still forwarded like any other.
            if (_isRunning.IsSet())
            {
                if (imapEvent.IsFatalError())
                {
                    logger.Warn("On fatal error ....****************************");
                }

            }

            StatusUpdateInstance(imapEvent);
        }

        public void InvalidateCredentials()
        {
            _processMailMain.InvalidateCredentials();
            // Covers all 20 slots that Init filled.
            for (int i = 0; i < 20; i++)
                _processMailWorker[i].InvalidateCredentials();
        }

        /// <summary>
        /// Closes the main log and, when all is true, each worker's log. Exceptions are swallowed,
        /// so _loggedOn is always reset.
        /// </summary>
        public void CloseLogAll(bool all)
        {
            try
            {
                _processMailMain.CloseLog();
                if (all)
                {
                    try
                    {
                        foreach (ProcessMailWorker w in _processMailWorker)
                        {
                            if (w != null) w.CloseLog();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            _loggedOn.Reset();
        }

        /// <summary>
        /// Unlike CloseLogAll, an exception from the main or a worker logoff propagates and leaves
        /// _loggedOn unchanged.
        /// </summary>
        private void Logoff(bool all)
        {
            _processMailMain.Logoff();
            if (all)
            {
                foreach (ProcessMailWorker w in _processMailWorker)
                {
                    if (w != null) w.Logoff();
                }
            }
            _loggedOn.Reset();
        }

        /// <summary>
        /// Logs on the main connection first; with all false that alone counts as success and
        /// _loggedOn is not touched. With all true it then picks the worker count: one worker on
        /// the shared helper, or as many workers as manage their own logon.
        /// </summary>
        private bool Logon(bool all, MailServerSettings mailServerSettings)
        {
            try
            {
                if (!_processMailMain.Logon(mailServerSettings)) return false;
                if (all)
                {
                    // Any of these three conditions forces single-connection mode: the server
                    // lacks multiple connections, MaxConnections is 1 or less, or the flag is off.
                    if (!mailServerSettings.SupportsMultipleConnections() 
                        || _settings.MaxConnections <= 1 || 
                        !m_useMultipleConnections)
                    {
                        _numConnectionsToUse = 1;
                        _processMailWorker[0].Logon(_processMailMain.GetLogonLogoffHelper(), mailServerSettings);
                        StatusUpdateInstance(new BaseEvent(ProcessMailEventType.NOTIFICATION, "Logon successful"));
                        _loggedOn.Set();
                        return true;
                    }

                    // This capped value is overwritten below by the number of workers that
                    // actually log on.
                    _numConnectionsToUse = _settings.MaxConnections;

                    if (_numConnectionsToUse > 30)
                        _numConnectionsToUse = 30;


                    int i = 0;

                    StatusUpdateInstance(new BaseEvent(ProcessMailEventType.INFO, "Trying to logon with multiple workers at once..."));
                    // Stops at the first worker that fails, throws, or finds cancel set. With
                    // MaxConnections 5 and worker 3 failing, i stops at 3 and three workers are
                    // used.
                    for (; i < _settings.MaxConnections; i++)
                    {
                        try
                        {
                            if (_cancel.IsSet() || !_processMailWorker[i].Logon(mailServerSettings))
                                break;
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }
                    _numConnectionsToUse = i;
                    // i is never negative, so success depends only on cancel not being set; if it
                    // was set, control falls through to reset _loggedOn and return false.
                    if (i >= 0 && !_cancel.IsSet())
                    {
                        // No worker logged on with its own connection, so worker 0 falls back to
                        // sharing the main logon helper.
                        if (i == 0)
                        {
                            _numConnectionsToUse = 1;
                            _processMailWorker[0].Logon(_processMailMain.GetLogonLogoffHelper(), mailServerSettings);
                        }
                        StatusUpdateInstance(new BaseEvent(ProcessMailEventType.NOTIFICATION, "Logon successful"));
                        _loggedOn.Set();
                        return true;
                    }
                }
                else
                {
                    StatusUpdateInstance(new BaseEvent(ProcessMailEventType.NOTIFICATION, "Logon successful"));
                    return true;
                }
            }
            catch (Exception)
            {
                // Sent through MailStatusUpdate rather than straight to the sink, so the event
                // also passes the fatal-error check.
                MailStatusUpdate(new BaseEvent(ProcessMailEventType.LOGON_FAILED, "Trying to logon ***"));
            }
            _loggedOn.Reset();
            return false;
        }

        /// <summary>
        /// Adds one to the shared saved-file counter and reports progress as s_numFiles of
        /// s_totalNumFiles. Returns the success count minus remainingMsgNum; for example, 10
        /// successes with 4 remaining gives 6.
        /// </summary>
        private int UpdateStatusFromMsgNum(int remainingMsgNum, int totalMessagesToSave)
        {
            Interlocked.Increment(ref ProcessMailWorker.s_numFiles);
            int success = 0, failures = 0;
            s_downloadStats.GetDownloadStats(out success, out failures);
            success = success - remainingMsgNum;

            BaseProcessEvent imapEvent = new BaseProcessEvent();
            imapEvent.EventType = ProcessMailEventType.FILE_SAVING_DONE;
            imapEvent.MessageNumberBeingProcessed = ProcessMailWorker.s_numFiles;
            imapEvent.TotalNumberOfMessages = ProcessMailWorker.s_totalNumFiles;
            StatusUpdateInstance(imapEvent);

            return success;
        }

        public void SetMailServerSettings(MailServerSettings settings)
        {
            _mailServerSettings = settings;
        }

        /// <summary>
        /// Walks the checked folders: pass null to get the first, then the previous result to get
        /// the next, until null comes back. inboxOnly ends true when no folder was found; with
        /// resetInboxOnly the folder tree is then replaced by a lone selected INBOX folder, which
        /// is returned. With no settings it returns null.
        /// </summary>
        public MailAttachmentDownloader.BaseTools.Folders.Folder GetFolder(MailAttachmentDownloader.BaseTools.Folders.Folder checkedFolder, bool resetInboxOnly, out bool inboxOnly)
        {
            inboxOnly = true;
            if (_settings == null) return null;
            
            if (_settings.m_baseState == null || _settings.m_baseState.m_folders == null)
            {
                inboxOnly = true;
            }
            else if (checkedFolder == null && _settings.m_baseState.m_inboxOnly)
            {
                // In inbox-only mode, a tree whose root path equals INBOX (ignoring case) is
                // returned as the only folder. The following call passes that folder, so it goes
                // to GetNextCheckedFolder.
                if (_settings.m_baseState.m_folders.GetFullPath().ToLowerInvariant() == BaseState.INBOX.ToLowerInvariant())
                {
                    checkedFolder = _settings.m_baseState.m_folders;
                    inboxOnly = false;
                }
                else inboxOnly = true;
            }
            else
            {
                if (checkedFolder == null)
                {
                    checkedFolder = _settings.m_baseState.m_folders.GetCheckedFolder();
                }
                else
                {
                    // The end of the list returns null at once, skipping the INBOX fallback even
                    // when resetInboxOnly is set.
                    checkedFolder = checkedFolder.GetNextCheckedFolder();
                    if (checkedFolder == null)
                        return null;
                }
                if (checkedFolder != null)
                    inboxOnly = false;
            }
            if (inboxOnly && resetInboxOnly)
            {
                checkedFolder = new MailAttachmentDownloader.BaseTools.Folders.Folder(BaseState.INBOX, string.Empty);
                checkedFolder.Selected = true;
                // Ensures a base state exists before its folder tree is replaced.
                _processMailMain.CreateImapSessionIfNull(_settings);
                _settings.m_baseState.m_folders = checkedFolder;
            }
            return checkedFolder;
        }

        /// <summary>
        /// Counts by iterating GetFolder without the INBOX fallback. sum starts at -1 so the final
        /// null call is not counted: calls returning A, B, null give 2. With no base state or
        /// folder tree it reports 1.
        /// </summary>
        public int GetCheckedFolderCount()
        {
            MailAttachmentDownloader.BaseTools.Folders.Folder folder = null;
            bool inboxOnly = false;
            if (_settings.m_baseState == null || _settings.m_baseState.m_folders == null) return 1;

            int sum = -1;
            do
            {
                sum++;
                folder = GetFolder(folder, false, out inboxOnly);
            } while (folder != null);
            return sum;
        }

        /// <summary>
        /// Searches the folder and adds the number of hits to the shared total that the progress
        /// events report; the folder itself is returned unchanged.
        /// </summary>
        private MailAttachmentDownloader.BaseTools.Folders.Folder SearchFolder(MailAttachmentDownloader.BaseTools.Folders.Folder folder)
        {
            ArrayList searchResults = null;
            searchResults = _processMailMain.Search(_settings, folder);
            if (searchResults != null && searchResults.Count > 0)
            {
                lock (s_downloadStats)
                {
                    // The lock on s_downloadStats serialises this read-and-add among callers of
                    // SearchFolder.
                    Interlocked.Exchange(ref ProcessMailWorker.s_totalNumFiles, ProcessMailWorker.s_totalNumFiles + searchResults.Count);
                }
            }
            return folder;
        }

        private bool UpdateFolders(MailServerSettings mailServerSettings)
        {
            return UpdateFolders(mailServerSettings, false);
        }

        /// <summary>
        /// Marks both running flags and resets the statistics, logs on with the main connection
        /// only, records the checked folders, fetches the server tree and reselects folders.
        /// Returns true even when listing fails, because ListFolders reports that failure itself.
        /// </summary>
        private bool UpdateFolders(MailServerSettings mailServerSettings, bool silent)
        {
            try
            {
                if (_processMailMain == null) return false;
                lock (_isRunning.m_lockObject)
                {
                    _isRunning.Set();
                    _isRunningListFolders.Set();
                    s_downloadStats.ResetDownloadStats();
                }

                if (!Logon(false, mailServerSettings))
                {
                    _statusUpdater(new BaseEvent(ProcessMailEventType.FOLDERS_LIST_FAILED, string.Empty));
                    return false;
                }

                // Taken before the tree is fetched so the earlier selection can be reapplied by
                // full path. This pass may replace an empty tree with a lone INBOX folder.
                HashSet<string> checkedFolders = SelectInboxFoldersAndRetrieveChecked();

                if (_processMailMain.ListFolders(_settings) != null)
                {
                    UpdateCheckedFolders(checkedFolders);
                    // With silent set, the event carries a null message.
                    _statusUpdater(new BaseEvent(ProcessMailEventType.FOLDERS_LIST_DONE,
                        silent ? null : "Please select folders to monitor and add rules from <i>'Search setup'</i> tab if required."));
                }
                return true;
            }
            catch (Exception e)
            {
                _statusUpdater(new BaseEvent(ProcessMailEventType.FOLDERS_LIST_FAILED, "Exception: " + e.Message));
                logger.Error("UpdateFolders(string)", e);
                return false;
            }
            finally
            {
                _isRunning.Reset();
                _isRunningListFolders.Reset();
            }
        }

        private void UpdateCheckedFolders(HashSet<string> checkedFolders)
        {
            try
            {
                if (_settings == null || _settings.m_baseState == null || _settings.m_baseState.m_folders == null)
                    return;

                UpdateCheckedFolders(_settings.m_baseState.m_folders, _settings.m_baseState.GetSelectedFoldersRegex(), checkedFolders);
            }
            catch (Exception e)
            {
                logger.Error("UpdateCheckedFolders()", e);
            }
        }

        /// <summary>
        /// Depth-first walk: a folder is selected if its path was checked before or matches any
        /// non-blank folder rule, and selection is only ever added, never cleared. A rule that
        /// throws is logged and skipped; any other exception silently ends the walk below this
        /// folder.
        /// </summary>
        private void UpdateCheckedFolders(MailAttachmentDownloader.BaseTools.Folders.Folder folder, List<string> selectedFolders, HashSet<string> checkedFolders)
        {
            try
            {
                if (folder == null) return;

                if (checkedFolders.Contains(folder.GetFullPath()))
                {
                    folder.Selected = true;
                }
                
                if (!folder.Selected)
                {
                    foreach (string s in selectedFolders)
                    {
                        try
                        {
                            if (string.IsNullOrWhiteSpace(s)) continue;
                            if (EMailRule.checkMatch(folder.GetFullPath(), s, RuleSet.FolderPathRule))
                            {
                                folder.Selected = true;
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error("UpdateCheckedFolders(Folder, List<string>, HashSet<string>) :: Error processing rule " + s + " on " + folder.GetFullPath(), e);
                        }
                    }
                }

                foreach (string child in folder.GetFolders())
                {
                    MailAttachmentDownloader.BaseTools.Folders.Folder fl = folder.GetChildFolder(child);
                    UpdateCheckedFolders(fl, selectedFolders, checkedFolders);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Collects the full paths of the checked folders through GetFolder with the INBOX fallback
        /// on, stopping early if cancel is set. When nothing is checked, the set holds the fallback
        /// INBOX folder's path.
        /// </summary>
        private HashSet<string> SelectInboxFoldersAndRetrieveChecked()
        {
            HashSet<string> checkedFolders = new HashSet<string>();
            bool inboxOnly;
            MailAttachmentDownloader.BaseTools.Folders.Folder folder = null;
            while (!_cancel.IsSet())
            {
                folder = GetFolder(folder, true, out inboxOnly);
                if (folder == null) break;
                checkedFolders.Add(folder.GetFullPath());
            }
            return checkedFolders;
        }

        public bool StartDownloadingAttachments()
        {
            return StartDownloadingAttachments(false, true);
        }

        /// <summary>
        /// Clears the shared file counters and hands the session to a new thread; a true result
        /// only means the thread was started, not that anything was downloaded.
        /// </summary>
        public bool StartDownloadingAttachments(bool licensed, bool isWindowsServer)
        {
            bool _licensed = licensed;
            bool _isWindowsServer = isWindowsServer;
            try
            {
                if (_mailServerSettings == null) throw new Exception("Initialize first MailServerSettings!");

                Interlocked.Exchange(ref ProcessMailWorker.s_numFiles, 0);
                Interlocked.Exchange(ref ProcessMailWorker.s_totalNumFiles, 0);
                // The delegate reads _mailServerSettings when the thread runs, not when the
                // delegate is created.
                Thread th = new Thread(new ThreadStart(delegate()
                                                    {
                                                        StartDownload(_licensed, _isWindowsServer, _mailServerSettings);
                                                    }));
                th.Start();

                return true;
            }
            catch (Exception e)
            {
                logger.Error("StartDownladingAttachments()", e);
            }
            return false;
        }

        /// <summary>
        /// Starts thread that will list the IMAP folders
        /// </summary>
        public bool StartListFolders()
        {
            try
            {
                if (_mailServerSettings == null) return false;
                if (_processMailMain == null) return false;
                Thread th = new Thread(new ThreadStart(ListFoldersThread));
                th.Start();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public void SaveSearchSettings(string fileName)
        {
            SaveSearchSettings(fileName, true);
        }

        public void SaveSearchSettings(string fileName, bool throwException)
        {
            if (_settings == null) return;
            MailAttachmentDownloader.BaseTools.AdvancedSearchSettings.Save(fileName, _settings, throwException);
        }

        public IMailSearchSettings GetSearchSettings()
        {
            return GetNewSettings();
        }

        /// <summary>
        /// Returns the current settings, creating empty ones only when none exist, so the result is
        /// never null.
        /// </summary>
        public AdvancedSearchSettings GetNewSettings()
        {
            AdvancedSearchSettings settings = _settings;
            if (settings == null)
            {
                logger.Info("GetSearchSettings(), _settings == null; CreateSettings ");
                _settings = settings = new AdvancedSearchSettings();
            }
            return getSettings();
        }

        public IMailSearchSettings LoadSearchSettings(string filename)
        {
            return Load(filename, true);
        }

        /// <summary>
        /// A successful load replaces the settings. A failed load (null) keeps the old settings but
        /// drops their base state, after which IsInboxOnly reports true and GetCheckedFolderCount
        /// reports 1.
        /// </summary>
        public AdvancedSearchSettings Load(string fileName, bool throwException)
        {
            AdvancedSearchSettings set = (AdvancedSearchSettings)AdvancedSearchSettings.Load(fileName, throwException);
            if (set != null)
            {
                _settings = set;
                logger.Info("LoadSearchSettings(), loaded from file '" + fileName);
            }
            if (set == null && _settings != null)
            {
                _settings.m_baseState = null;
            }
            return set;
        }

        /// <summary>
        /// Sets the shared flag first so loops that check it stop, then cancels the main object and
        /// the workers. Each stage swallows its exceptions, and an exception inside the worker loop
        /// ends that loop.
        /// </summary>
        public void Cancel()
        {
            try
            {
                _cancel.Set();
                if (_processMailMain != null) _processMailMain.Cancel();
            }
            catch (Exception)
            {
            }
            try
            {
                for (int i = 0; i < 20; i++)
                    _processMailWorker[i].Cancel();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Waits one second after Cancel, then, if still marked running, empties the main result
        /// queue so GetNext returns null.
        /// </summary>
        public void ForceCancelAll()
        {
            Cancel();
            Thread.Sleep(1000);
            if (IsRunning())
            {
                if (_processMailMain != null) _processMailMain.Clear();
            }
        }

        public bool IsCancelled()
        {
            return _cancel.IsSet();
        }

        public void Close()
        {
            Cancel();
        }

        /// <summary>
        /// Writes a diagnostic dump at Fatal level: each process thread's id, start time, state and
        /// CPU time, then the current thread's stack and those of the main object and each worker.
        /// Errors while listing threads are swallowed; errors in the second part propagate after
        /// the closing line is logged.
        /// </summary>
        public void LogErrorStackTrace()
        {
            try
            {
                logger.Fatal("ProcessMail ***************************************************************************");

                foreach (System.Diagnostics.ProcessThread thread in System.Diagnostics.Process.GetCurrentProcess().Threads)
                {
                    logger.Fatal(string.Format("Thread {0}", thread.Id));
                    logger.Fatal(string.Format("StartTime: {0}", thread.StartTime));
                    logger.Fatal(string.Format("ThreadState: {0}", Enum.GetName(typeof(System.Diagnostics.ThreadState), thread.ThreadState)));
                    logger.Fatal(string.Format("TotalProcessorTime: {0}", thread.TotalProcessorTime));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                logger.Fatal("End threads ***************************************************************************");
            }
            logger.Fatal("ProcessMail (MailAttachmentDownloaderImplApi)");
            try
            {
                logger.Fatal("This:" + this);
                System.Diagnostics.StackTrace ste = ThreadUtils.GetStackTrace(System.Threading.Thread.CurrentThread);
                logger.Fatal("StackTrace: " + ((ste == null) ? "null" : ste.ToString()));
                logger.Fatal("MailMain: " + _processMailMain);
                if (_processMailMain != null) _processMailMain.LogErrorStackTrace();
                if (_processMailWorker != null)
                {
                    foreach (ProcessMailWorker w in _processMailWorker)
                    {
                        logger.Fatal("Worker: " + w);
                        if (w != null) w.LogErrorStackTrace();
                    }
                }
            }
            finally
            {
                logger.Fatal("End ProcessMail (MailAttachmentDownloaderImplApi)");
            }
        }

        private void ListFoldersThread()
        {
            // UpdateFolders catches its own exceptions, so the listing thread ends quietly on
            // failure.
            UpdateFolders(_mailServerSettings);
        }
    }
}
