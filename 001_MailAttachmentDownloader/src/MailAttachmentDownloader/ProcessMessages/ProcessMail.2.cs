/*
 * Runs one download pass on the calling thread and shares its flags with the rest of ProcessMail.
 * _isRunning marks the pass, _cancel is tested only between folders, and _loggedOn tells the loop
 * whether to log on again. For each folder it searches, starts _numConnectionsToUse threads that
 * each run one worker's ThreadedDownload over the same _processMailMain and settings, and then
 * blocks until every worker signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloaderApi;

namespace MailAttachmentDownloader.ProcessMessages
{
    public partial class ProcessMail
    {
        private bool _licensedRun;

        /// <summary>
        /// One run: for each checked folder (the inbox when none is), log on, search, and let the
        /// workers process the results; then log off. An unlicensed run stops once no downloads
        /// remain.
        /// </summary>
        private void StartDownload(bool licensed, bool isWindowsServer, MailServerSettings mailServerSettings)
        {
            // Setting the running flag and zeroing the statistics under one lock lets any code
            // that takes the same lock see both changes together.
            lock (_isRunning.m_lockObject)
            {
                _isRunning.Set();
                s_downloadStats.ResetDownloadStats();
            }
            _licensedRun = licensed;
            // A cancel left over from an earlier stop would otherwise end this pass at once,
            // because the loop tests it before each folder.
            _cancel.Reset();
            foreach (ProcessMailWorker worker in _processMailWorker)
            {
                worker.CancelReset();
            }

            // Stays false when an exception escapes or the pass is cancelled, so the finally block
            // reports Stopped instead of Done.
            bool completed = false;
            try
            {
                MailStatusUpdate(new BaseEvent(ProcessMailEventType.STARTED_PROCESS, "Checking " + mailServerSettings.Username));
                bool inboxOnly;
                BaseTools.Folders.Folder folder = null;
                bool loggedOn = Logon(true, mailServerSettings);
                if (loggedOn)
                {
                    _processMailMain.CreateImapSessionIfNull(_settings).m_baseSearchCompoundRule = _settings.RuleGroups.Where(group => !group.DisableRuleGroup).ToList();
                }
                // Each worker logs out when its folder is done, so every further folder logs on again.
                while (loggedOn && !_cancel.IsSet() && (folder = GetFolder(folder, true, out inboxOnly)) != null)
                {
                    if (!licensed && m_remainingDownloads == 0)
                    {
                        MailStatusUpdate(new BaseEvent(ProcessMailEventType.WARNING, "No downloads remain for this unlicensed copy."));
                        break;
                    }
                    if (!_loggedOn.IsSet() && !Logon(true, mailServerSettings))
                    {
                        break;
                    }
                    SearchFolder(folder);

                    var contexts = new List<ProcessMailWorker.ThreadContext>();
                    // Each connection's thread takes _processMailWorker[i], so the list must hold
                    // at least _numConnectionsToUse workers.
                    for (int i = 0; i < _numConnectionsToUse; i++)
                    {
                        var context = new ProcessMailWorker.ThreadContext
                        {
                            m_instance = _processMailMain,
                            m_settings = _settings,
                            m_resetEvent = new ManualResetEvent(false),
                            m_folder = folder.GetFullPath()
                        };
                        contexts.Add(context);
                        new Thread(_processMailWorker[i].ThreadedDownload).Start(context);
                    }
                    // Blocks until every worker sets its event, so a worker that never sets it
                    // stalls the pass; WaitAll also throws NotSupportedException when given more
                    // than 64 handles.
                    WaitHandle.WaitAll(contexts.Select(context => (WaitHandle)context.m_resetEvent).ToArray());
                    _processMailMain.Clear();
                    // Clearing the flag makes the next folder log on again before its search.
                    _loggedOn.Reset();
                }
                completed = !_cancel.IsSet();
            }
            catch (Exception e)
            {
                MailStatusUpdate(new BaseEvent(ProcessMailEventType.FATAL_ERROR, GetAllExceptions("Download failed: " + e.Message, e)));
            }
            finally
            {
                // Runs on every exit path, so the session is logged off and the running flag
                // cleared even after a failure.
                Logoff(true);
                _isRunning.Reset();
                MailStatusUpdate(completed
                    ? new BaseEvent(ProcessMailEventType.BATCH_COMPLETE, "Done")
                    : new BaseEvent(ProcessMailEventType.STOPPED_PROCESS, "Stopped"));
            }
        }
    }
}
