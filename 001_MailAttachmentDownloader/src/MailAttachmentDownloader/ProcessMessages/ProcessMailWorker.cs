/*
 * Drives one worker thread's pass over a mail folder. ThreadedDownload selects the folder and
 * pulls message ids from the shared ProcessMailMain queue. For each id it asks the session to walk
 * the body structure, with this worker's ProcessPart, DownloadDone and MessageProcessComplete
 * installed as the session's callbacks. ProcessPart picks a rule group and output path for a part,
 * DownloadDone runs extractions, plugins and that group's download actions on the saved file, and
 * MessageProcessComplete runs the queued completion actions and notifies the processing plugin.
 * The rule group and matched part pass between these callbacks in the per-message TransientState,
 * while progress counters and the status callback are static and shared by all workers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Net.Mime;
using System.Text.RegularExpressions;
using System.Threading;

using MailAttachmentDownloaderApi;
using MailAttachmentDownloader.Analytics;
using System.Collections;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.ProcessMessages;

using System.Diagnostics;

namespace MailAttachmentDownloader.ProcessMessages
{
    /// <summary>
    /// Owns one logon helper and its session; ThreadedDownload records the thread it runs on so
    /// LogErrorStackTrace can dump that thread's stack later.
    /// </summary>
    public class ProcessMailWorker
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ProcessMailWorker));
        /// <summary>
        /// Static, so every worker uses the same plugins; each plugin property may be null and is
        /// checked before it is called.
        /// </summary>
        public static readonly MADPluginHelper pluginHelper = new MADPluginHelper();
        /// <summary>
        /// Receives progress, success and failure events raised while messages are processed.
        /// </summary>
        public delegate void StatusUpdate(BaseEvent imapEvent);

        /// <summary>
        /// The single argument ThreadedDownload expects, passed as object and cast back; m_instance
        /// supplies message ids through GetNext until it returns null, and m_resetEvent tells the
        /// waiting caller that the thread has finished.
        /// </summary>
        public class ThreadContext : CancellationTokenSource
        {
            public ProcessMailMain m_instance;
            public AdvancedSearchSettings m_settings;
            /// <summary>
            /// Set on the normal exit and also on the early return when the folder cannot be
            /// selected.
            /// </summary>
            public ManualResetEvent m_resetEvent;
            public string m_folder;
        }

        /// <summary>
        /// When multiple threads are running this will be the number of files being processed out
        /// of the totalNumFiles
        /// </summary>
        public static int s_numFiles = 0;
        /// <summary>
        /// Read here only to fill TotalNumberOfMessages in progress events.
        /// </summary>
        public static int s_totalNumFiles = 0;
        /// <summary>
        /// One handler, shared by every worker, receives the events all workers raise.
        /// </summary>
        public static ProcessMailWorker.StatusUpdate s_statsUpdater = null;
        /// <summary>
        /// Assigned at the start of ThreadedDownload and read by ProcessPart, so ProcessPart relies
        /// on the thread having started.
        /// </summary>
        private AdvancedSearchSettings m_settings = null;
        /// <summary>
        /// Set by ThreadedDownload so LogErrorStackTrace knows which thread to inspect; it stays
        /// null until then.
        /// </summary>
        private Thread m_app = null;
        private MailServerSettings m_mailServerSettings;
        /// <summary>
        /// Lives across jobs: once set it stays set until CancelReset, and ThreadedDownload checks
        /// it after each message.
        /// </summary>
        private ThreadsafeBool m_isCancelled = new ThreadsafeBool();
        private object m_logoffLock = new object();
        /// <summary>
        /// Created with the worker, but the two-argument Logon can replace it with a helper built
        /// elsewhere.
        /// </summary>
        private LogonLogoffHelper m_logonLogoffHelper = new LogonLogoffHelper(true);
        /// <summary>
        /// Measures the time from the start of one message to the start of the next;
        /// ThreadedDownload uses it to pace requests while the server throttles.
        /// </summary>
        private Stopwatch hangStopWatch = new Stopwatch();

        #region PUBLIC_HELPER_METHODS

        public ProcessMailWorker()
        {

        }

        /// <summary>
        /// Forwards the handlers to the current helper, so a later call to the two-argument Logon
        /// leaves them behind on the helper it replaces.
        /// </summary>
        public void RegisterHandler(LogonLogoffHelper.StatusUpdate instance, Base.StatusUpdate baseUpdate)
        {
            m_logonLogoffHelper.RegisterMessageHandler(instance, baseUpdate);
        }

        /// <summary>
        /// The flag stops the message loop at the next message boundary, while the helper's Cancel
        /// acts on the work now running.
        /// </summary>
        public void Cancel()
        {
            // cancel all jobs
            m_isCancelled.Set();

            // cancel current job
            m_logonLogoffHelper.Cancel();
        }

        public bool IsCancelled()
        {
            return m_isCancelled.IsSet();
        }

        /// <summary>
        /// Needed before the worker runs again after a cancel, because while the flag is set
        /// ThreadedDownload skips the message loop entirely.
        /// </summary>
        public void CancelReset()
        {
            m_isCancelled.Reset();
        }

        public void InvalidateCredentials()
        {
            if (m_logonLogoffHelper != null)
            {
                m_logonLogoffHelper.InvalidateCredentials();
            }
        }

        /// <summary>
        /// Keeps the settings even when logon fails; the result is true only if the helper reports
        /// success and also reports that it is logged on.
        /// </summary>
        public bool Logon(MailServerSettings mailServerSettings)
        {
            m_mailServerSettings = mailServerSettings;
            bool success = m_logonLogoffHelper.Logon(mailServerSettings, true);
            if (!success)
            {
                return false;
            }

            return m_logonLogoffHelper.isLoggedOn();
        }

        public void CloseLog()
        {
            if (m_logonLogoffHelper != null)
            {
                m_logonLogoffHelper.CloseLog();
            }
        }

        /// <summary>
        /// Adopts an already prepared helper and settings without contacting the server; handlers
        /// registered on the previous helper stay with that helper.
        /// </summary>
        public void Logon(LogonLogoffHelper helper, MailServerSettings mailServerSettings)
        {
            m_logonLogoffHelper = helper;
            m_mailServerSettings = mailServerSettings;
        }

        public void Logoff()
        {
            if (m_logonLogoffHelper != null)
            {
                m_logonLogoffHelper.Logoff();
            }
        }

        /// <summary>
        /// Runs the message-complete actions, then tells the processing plugin: the processed
        /// files, or the error. A plugin that throws EmailProcessingException for the error marks
        /// the message done, so it is not processed again.
        /// </summary>
        public void MessageProcessComplete(Base session, BaseState state, TransientState tState, 
            string messageId, Exception messageProcessingException)
        {
            // The completion actions run first and run whether or not a processing plugin is
            // loaded.
            RunAppliedActions(session, state, tState, messageId, messageProcessingException);
            if (pluginHelper.ProcessingPlugin == null)
            {
                return;
            }
            if (messageProcessingException == null)
            {
                // On success the plugin gets the full paths of every file saved for this message.
                pluginHelper.ProcessingPlugin.AfterProcessingEmail(tState.m_accountEmail, messageId, tState.getSavedFilesWithPath(), MADPluginHelper.BuildMailMessage(tState));
                return;
            }
            try
            {
                pluginHelper.ProcessingPlugin.OnException(tState.m_accountEmail, messageId, MADPluginHelper.BuildMailMessage(tState),
                    new MailAttachmentDownloaderPluginAPI.EmailProcessingException(messageProcessingException.Message));
            }
            catch (MailAttachmentDownloaderPluginAPI.EmailProcessingException e)
            {
                logger.Info("Plugin stops reprocessing of " + messageId + ": " + e.Message);
                // Only an IMAP state can record the message as downloaded; for any other state the
                // plugin's request is logged and nothing else happens.
                var imapState = state as Alredor.Utils.Imap.ImapBaseState;
                if (imapState != null)
                {
                    imapState.DownloadDone(state.m_currentFolder, session as Alredor.Utils.Imap.Imap, messageId, null);
                }
            }
        }

        /// <summary>
        /// Walks the actions that runActions and runErrorActions queued for the message, in the
        /// order they were queued, and runs each one's completion step. An action queued by several
        /// rule groups runs only once, with the rule group of its first entry set as the matching
        /// group. A false return stops all remaining entries. An action that throws is not marked
        /// as run, so a later entry for the same action runs it again.
        /// </summary>
        public static void RunAppliedActions(Base session, BaseState state, TransientState tState, 
            string messageId, Exception messageProcessingException)
        {
            HashSet<DownloadAction> actionsRun = new HashSet<DownloadAction>();
            foreach (ActionRuleGroupPair actionEntry in tState.m_appliedActions)
            {
                DownloadAction action = actionEntry.Action;
                RuleGroup r = actionEntry.RuleGroup;
                try
                {
                    if (actionsRun.Contains(action))
                    {
                        // we have already run this action, do not run again
                        continue;
                    }

                    // since we run this action in the end, we need to make sure we pull out
                    // the correct rulegroup responsible for that set of actions.
                    tState.m_matchingRuleGroup = r;

                    bool isContinue = 
                        action.executeMessageProcessCompleteAction(session, state, tState, messageId, messageProcessingException);
                    // Marked only after it returns; a throwing action never reaches this line.
                    actionsRun.Add(action);

                    // Stops every later entry, including entries queued by other rule groups.
                    if (!isContinue)
                    {
                        break;
                    }
                    
                }
                catch (Exception e)
                {
                    logger.Error("Error running MessageProcessCompleteAction for " + action.GetType() + " for " + messageId, e);
                    tState.m_failedActions.Add(action.GetDisplayString() + ": " + e.Message);
                    // m_failedActions accumulates across the message, so this text lists every
                    // failure so far and not only this one.
                    string rulesApplied = "Rule Group " + r.GroupName + " : " + string.Join(";", tState.m_failedActions) + @"
";
                    // Each saved file is recorded again with the failure text, and one event is
                    // raised per file.
                    foreach (String extractedFilename in tState.getSavedFilesWithPath())
                    {
                        FileDownloadCompleteEvent evt = new FileDownloadCompleteEvent(
                            ProcessMailEventType.PROCESS_MAIL_SAVING_FILE, " Rule: " + rulesApplied, extractedFilename, tState);
                        s_statsUpdater(evt);
                        tState.AddSavedFile(extractedFilename, rulesApplied, session.GetLocalDB());
                    }

                    // to avoid running error action I reference from MessageProcessCompleteAction, need to include below
                    if (!action.IsErrorAction)
                    {
                        // Passing true makes each error action run its completion step immediately
                        // instead of being queued among the applied actions, which this loop is
                        // still walking.
                        runErrorActions(session, r, state, tState, messageId, ConstantsUtils.NOT_MATCHED, ConstantsUtils.NOT_MATCHED, ConstantsUtils.NOT_MATCHED, rulesApplied, true);
                    }
                }
                finally
                {
                    // Cleared after every entry so no later step sees the rule group of an earlier
                    // action.
                    tState.m_matchingRuleGroup = null;
                }
            }
        }

        /// <summary>
        /// Called after a part has been saved to filename. It acts only when ProcessPart left a
        /// rule group in tState; without one it raises the success event and returns. The order is
        /// extractions, then the two plugins, then the group's download actions, so the plugins and
        /// actions can use the extracted fields. Any failure is rethrown with the rule name
        /// attached, and the group is cleared afterwards in every case.
        /// </summary>
        public void DownloadDone(Base session, BaseState state, TransientState tState, string messageid, 
            string partNum, string contentType, string name, string filename)
        {
            if (tState == null)
            {
                logger.Error("For download done notification for filename " + filename + " and messageid " + messageid + ", unable to find transient state " + tState);
                return;
            }

            logger.Debug("Start: DownloadDone for filename " + filename + " and messageid " + messageid + ", transient state " + tState);
            if (s_statsUpdater != null)
            {
                s_statsUpdater(new FileDownloadCompleteEvent(ProcessMailEventType.DOWNLOAD_SUCCESS, "Saved " + filename, filename, tState));
            }
            try
            {
                // run the rules
                RuleGroup matched = tState.m_matchingRuleGroup;
                if (matched != null)
                {
                    // The rule group's fields are extracted before its actions use them; a failed
                    // extraction that must skip the rule runs the error actions instead.
                    try
                    {
                        foreach (Extraction extraction in matched.Extractions)
                        {
                            extraction.ExtractData(filename, state, tState);
                        }
                    }
                    catch (ExtractionFailedException e)
                    {
                        // With false, the error actions are queued and their completion steps run
                        // later in MessageProcessComplete; the return skips the plugins and the
                        // download actions for this file.
                        runErrorActions(session, matched, state, tState, messageid, partNum, name, filename, e.Message, false);
                        return;
                    }
                    // The plugins see the saved file before its actions, and may add fields for them.
                    System.Net.Mail.MailMessage message = pluginHelper.ExtractionPlugin != null || pluginHelper.ProcessingPlugin != null
                        ? MADPluginHelper.BuildMailMessage(tState) : null;
                    if (pluginHelper.ExtractionPlugin != null)
                    {
                        var fields = pluginHelper.ExtractionPlugin.ExtractFromEmail(tState.m_accountEmail, matched.GroupName, filename, name, messageid, message);
                        // A null result from the plugin is treated as no fields.
                        foreach (var field in fields ?? new Dictionary<string, object>())
                        {
                            tState.AddExtraction(field.Key, field.Value);
                        }
                    }
                    if (pluginHelper.ProcessingPlugin != null)
                    {
                        pluginHelper.ProcessingPlugin.OnProcessFile(tState.m_accountEmail, matched.GroupName, filename, name, messageid, message);
                    }
                    // Runs after the plugin fields are added, so the actions can use them.
                    runActions(session, matched, state, tState, messageid, partNum, name, filename);
                }

            }
            catch (Exception e)
            {
                // The catch runs before the finally clears the group, so the name is still
                // available here.
                string ruleName = tState.m_matchingRuleGroup != null ? tState.m_matchingRuleGroup.GroupName : "RULE_NOT_FOUND";
                throw new Exception("Rule Name " + ruleName + " Error: " + e.Message, e);
            }
            finally
            {
                tState.m_matchingRuleGroup = null;
            }

            logger.Debug("End: DownloadDone for filename " + filename + " and messageid " + messageid + ", transient state " + tState);
        }

        /// <summary>
        /// Returns the full path under which a part should be saved, or null to skip it. A repeat
        /// call for the message id and part number already matched reuses the rule group in tState.
        /// Any other part starts a search: FindMatchingRule proposes the first candidate that fits
        /// the name and content type, and if MatchRule rejects it, the search continues with the
        /// groups after it. For example, with groups A, B and C, if A is proposed and rejected, the
        /// candidates become B and C; if C is then proposed and accepted, C is used.
        /// </summary>
        public string ProcessPart(BaseState state, TransientState tState, string messageid, string partNum, string contentType, string name)
        {
            SimplePart matchedPart = tState.m_matchedPart;
            RuleGroup matchingRuleGroup = tState.m_matchingRuleGroup;
            if (matchedPart.m_messageid != messageid || matchedPart.m_partNum != partNum)
            {
                // The message id and/or part number doesn't match, so check to see if this part matches the downloader
                List<RuleGroup> candidates = state.m_baseSearchCompoundRule;
                do
                {
                    // Null means no remaining candidate fits, so the part is skipped.
                    matchingRuleGroup = pluginHelper.FindMatchingRule(candidates, name, contentType);
                    if (matchingRuleGroup == null)
                    {
                        logger.Debug("Unable to find matching rule for " + messageid + ":" + partNum + ", skipping");
                        return null;
                    }
                    // Dropping the rejected group and everything before it keeps the search from
                    // proposing the same group again.
                    candidates = candidates.Skip(candidates.IndexOf(matchingRuleGroup) + 1).ToList();
                }
                while (!matchingRuleGroup.MatchRule(m_settings, state, tState, messageid, partNum, contentType, name));

                // The filtering plugin may refuse the attachment before it is saved.
                if (pluginHelper.FilteringPlugin != null && !pluginHelper.FilteringPlugin.ShouldProcessAttachment(
                    tState.m_accountEmail, matchingRuleGroup.GroupName, name, messageid, MADPluginHelper.BuildMailMessage(tState)))
                {
                    return null;
                }
                // Cached only after the filter accepts, so DownloadDone and any repeat call for
                // this part see the chosen group.
                tState.m_matchingRuleGroup = matchingRuleGroup;
                matchedPart.m_messageid = messageid;
                matchedPart.m_partNum = partNum;
            }

            // An empty output folder on the group falls back to the global attachment directory.
            string folder = string.IsNullOrEmpty(matchingRuleGroup.OutputFolder) ? m_settings.SaveAttachmentsInDirectory : matchingRuleGroup.OutputFolder;
            return m_settings.GetFullyQualifiedFilename(state, tState, name, messageid, partNum, folder, matchingRuleGroup.OutputFilenameConvention);
        }

        private bool CheckCancel()
        {
            if (m_isCancelled.IsSet())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs a rule group's error actions in order, first storing errorMessage as the
        /// skipped-text extraction so the actions can report it. A null group is only logged. When
        /// runMessageProcessCompleteAction is true, each action's completion step runs at once;
        /// otherwise the action is queued for RunAppliedActions. An action that throws is recorded
        /// in m_failedActions and the loop moves on, and the outer catch discards any other
        /// exception.
        /// </summary>
        public static void runErrorActions(Base session, RuleGroup r, BaseState state, 
            TransientState tState, string messageid, string partNum, string name, string filename, 
            string errorMessage, bool runMessageProcessCompleteAction)
        {
            try
            {
                if (r == null)
                {
                    logger.Warn("runErrorActions: Failed action did not have a matching Rule " + filename + " with retrieved reason " + errorMessage);
                    return;
                }

                // DownloadAction is of multiple types, iterate through all types and execute each type of DownloadAction.
                foreach (DownloadAction errorAction in r.ErrorActionsList)
                {
                    if (errorAction != null)
                    {
                        try
                        {
                            // Set again before every action, so each one sees the reason even if
                            // an earlier action changed it.
                            tState.AddExtraction(ConstantsUtils.EXTRACTED_INFO_SKIPPED_TEXT, errorMessage);
                            bool isContinue = 
                                errorAction.executeDownloadAction(session, filename, name, messageid, partNum, state, tState);

                            if (runMessageProcessCompleteAction)
                            {
                                errorAction.executeMessageProcessCompleteAction(session, state, tState, messageid, null);
                            }
                            else
                            {
                                tState.AddAppliedAction(errorAction);
                            }
                            
                            // Only a false return stops the remaining error actions; a throwing
                            // action does not.
                            if (!isContinue)
                            {
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error("Failed to execute DownloadAction " + errorAction.getDownloadActionType() + " for " + name + " fileName: " + filename, e);
                            string errorTrace = errorAction.getDownloadActionType() + ": " + e.Message;
                            tState.m_failedActions.Add(errorTrace);
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs the group's download actions in order and skips null entries. Each action that
        /// returns is queued so its completion step runs in MessageProcessComplete. A false return
        /// ends the list. An action that throws is logged and recorded, is not queued, and does not
        /// stop the actions after it.
        /// </summary>
        private void runActions(Base session, RuleGroup r, BaseState state, TransientState tState, string messageid,
                                   string partNum, string name, string filename)
        {
            bool isContinue = false;

            foreach (DownloadAction action in r.DownloadActionsList)
            {
                if (action == null)
                {
                    continue;
                }

                try
                {
                    isContinue = action.executeDownloadAction(session, filename, name, messageid, partNum, state, tState);
                    tState.AddAppliedAction(action);
                    if (!isContinue)
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    logger.Error("Failed to execute DownloadAction " + action.getDownloadActionType() + " for " + name + " filename: " + filename, e);
                    string errorTrace = action.getDownloadActionType() + ": " + e.Message;
                    tState.m_failedActions.Add(errorTrace);
                }
            }
        }

        /// <summary>
        /// Thread entry point for one folder. It selects the folder, installs the callbacks, then
        /// loops over message ids until GetNext returns null or the worker is cancelled. A failed
        /// message is retried once on the same id after the session is restored. For example, a
        /// first failure sets retryCount to 1, so the loop condition re-enters without calling
        /// GetNext; a second failure counts the message as a download failure and resets retryCount
        /// to 0, and the next pass takes a new id. The folder-complete notice and logout always run
        /// at the end.
        /// </summary>
        public void ThreadedDownload(object threadContextObj)
        {
            // Recorded so LogErrorStackTrace can take this thread's stack while it is still
            // running.
            m_app = Thread.CurrentThread;
            // Starts at zero, so no delay is added until throttling has been seen.
            int backoffAmountMilliseconds = 0;

            logger.Debug("Start thread");
            ThreadContext threadContext = (ThreadContext)threadContextObj;
            m_settings = threadContext.m_settings;
            Base imapSession = m_logonLogoffHelper.GetImapSession();
            string nextUid = null;
            int retryCount = 0;
            TransientState tState = null;
            try
            {
                try
                {
                    logger.Debug("Selecting Folder " + threadContext.m_folder + ": Start");
                    imapSession.SelectFolder(threadContext.m_folder);
                    logger.Debug("Selecting Folder " + threadContext.m_folder + ": Done");
                }
                catch (Exception e)
                {
                    logger.Debug("Selecting Folder " + threadContext.m_folder + " FAILED, trying again in 5s", e);
                    try
                    {
                        // If this second attempt fails, the return still passes through the outer
                        // finally, so the folder-complete notice and logout run, but only after
                        // the reset event is already set.
                        imapSession.SelectFolder(threadContext.m_folder);
                    }
                    catch (Exception)
                    {
                        // we just give up on this thread
                        threadContext.m_resetEvent.Set();
                        return;
                    }
                }

                if (!IsCancelled())
                {
                    // Installed before any message is fetched, so the session's body-structure
                    // walk calls back into this worker.
                    imapSession.m_processPart = ProcessPart;
                    imapSession.m_downloadDone = DownloadDone;
                    imapSession.m_messageProcessComplete = MessageProcessComplete;

                    // The check on retryCount comes first, so during a retry GetNext is not called
                    // and nextUid still holds the message that failed.
                    while (retryCount > 0 || (nextUid = threadContext.m_instance.GetNext()) != null)
                    {
                        // Also counted on a retry, so one message retried once adds two to the
                        // shared count.
                        Interlocked.Increment(ref s_numFiles);

                        if (s_statsUpdater != null)
                        {
                            BaseProcessEvent message = new BaseProcessEvent();
                            message.m_isThrottled = imapSession.m_isThrottled;
                            message.EventType = ProcessMailEventType.PROCESS_MAIL_PROCESSING_MESSAGE;
                            message.MessageNumberBeingProcessed = s_numFiles;
                            message.TotalNumberOfMessages = s_totalNumFiles;
                            s_statsUpdater(message);
                        }

                        // An empty id is counted but not processed.
                        if (nextUid != null && nextUid != String.Empty)
                        {
                            // A fresh state for each message; the skipped-text field starts empty
                            // so that only an error action fills it in.
                            tState = new TransientState();

                            tState.AddExtraction(ConstantsUtils.EXTRACTED_INFO_SKIPPED_TEXT, string.Empty);

                            try
                            {
                                try
                                {
                                    // On the first message the stopwatch is not running, so no
                                    // wait happens. The wait uses the backoff from earlier
                                    // messages, and only then is the backoff updated. For example,
                                    // with a backoff of 500 and a previous message that took 200
                                    // ms, the thread sleeps 300 ms, and if the server is still
                                    // throttling the backoff becomes 1000. While throttling lasts
                                    // it grows by 500 up to 5000, and without throttling it
                                    // shrinks by 50 per message down to 0.
                                    if (hangStopWatch.IsRunning)
                                    {
                                        hangStopWatch.Stop();
                                        if (imapSession.m_isThrottled || backoffAmountMilliseconds > 0)
                                        {
                                            if (hangStopWatch.ElapsedMilliseconds < backoffAmountMilliseconds)
                                            {
                                                System.Threading.Thread.Sleep((int)(backoffAmountMilliseconds - hangStopWatch.ElapsedMilliseconds));
                                            }
                                        }

                                        // update backoffAmountMilliseconds
                                        if (imapSession.m_isThrottled && backoffAmountMilliseconds < 5000)
                                        {
                                            // throttling detected, increase backoff amount gradually
                                            backoffAmountMilliseconds += 500;
                                        }
                                        else if (!imapSession.m_isThrottled && backoffAmountMilliseconds > 10)
                                        {
                                            // no throttling detected, decrease backoff amount gradually
                                            backoffAmountMilliseconds -= 50;
                                        }
                                    }
                                    hangStopWatch = new Stopwatch();
                                    hangStopWatch.Start();

                                    logger.Debug("Processing message uid " + nextUid + ": Start");
                                    // When the rules need the body, the message is walked twice:
                                    // first with the body-search flag set, then in the normal
                                    // pass.
                                    bool searchBody = threadContext.m_settings.requiresSearchBody();

                                    tState.m_accountEmail = m_logonLogoffHelper.GetAccount();
                                    tState.m_mailboxFolder = threadContext.m_folder;
                                    tState.m_dbConfig = threadContext.m_settings.DbConfig;

                                    Exception applyActionException = null;

                                    try
                                    {
                                        Stopwatch stopWatch1 = new Stopwatch();

                                        if (searchBody)
                                        {
                                            stopWatch1.Start();
                                            tState.m_requiresBodySearch = true;
                                            logger.Debug("Processing message attachment uid " + nextUid + ": Start");
                                            // Passing by ref lets the session replace the shared
                                            // base state held in the settings.
                                            imapSession.GetBodyStructure(ref threadContext.m_settings.m_baseState, tState, nextUid, null, true);
                                            stopWatch1.Stop();
                                            logger.Debug("Processing message attachment uid " + nextUid + ": Done " + stopWatch1.ElapsedMilliseconds);
                                        }

                                        Stopwatch stopWatch2 = new Stopwatch();
                                        stopWatch2.Start();
                                        logger.Debug("Processing message body uid " + nextUid + ": Start");
                                        imapSession.GetBodyStructure(ref threadContext.m_settings.m_baseState, tState, nextUid, null, false);
                                        stopWatch2.Stop();
                                        logger.Debug("Processing message body uid " + nextUid + ": Done " + stopWatch2.ElapsedMilliseconds);
                                    }
                                    catch (Exception e)
                                    {
                                        // Kept so that the completion step below learns that
                                        // fetching failed.
                                        applyActionException = e;

                                        if (!IsCancelled())
                                        {
                                            logger.Error("GetBodyStructure failed for " + nextUid, e);
                                            ErrorAnalytics.SendToErrorTracker(new Exception("GetBodyStructure: " + e.Message, e), "GetBodyStructure failed", imapSession, threadContext.m_settings, tState, null);
                                        }
                                    }
                                    finally
                                    {
                                        // In the finally, so completion actions and the plugin
                                        // notice run whether or not the fetch threw; an exception
                                        // from here goes to the retry handling below.
                                        imapSession.m_messageProcessComplete(imapSession, threadContext.m_settings.m_baseState, tState, nextUid, applyActionException);
                                    }

                                    logger.Debug("Processing message uid " + nextUid + ": Done");
                                    // Only a message that completes clears the retry, so the next
                                    // pass takes a new id.
                                    retryCount = 0;
                                }
                                catch (Exception e)
                                {
                                    logger.Debug("Processing message uid " + nextUid + ": Failed");

                                    // After a cancel there is no reconnect; the loop ends at the
                                    // cancellation check below.
                                    if (!IsCancelled())
                                    {
                                        logger.Error("ProcessMessage failed for " + e.Message, e);
                                        imapSession.CloseLog();

                                        // force close socket
                                        try
                                        {
                                            // Closes the socket so Restore can reconnect; a
                                            // failure while logging out is ignored.
                                            imapSession.LogOut();
                                        }
                                        catch (Exception)
                                        {

                                        }

                                        // restore state prior to logon
                                        m_logonLogoffHelper.Restore();
                                        imapSession.Log(Base.LogTypeEnum.DEBUG, "\n\n Restore() was called, attempting retry #" + retryCount + "\n\n");
                                        imapSession.SelectFolder(threadContext.m_folder);
                                        imapSession.m_processPart = ProcessPart;
                                        imapSession.m_downloadDone = DownloadDone;
                                        retryCount++;

                                        // The second failure for the same message gives up on it
                                        // instead of retrying again.
                                        if (retryCount > 1)
                                        {
                                            ProcessMail.s_downloadStats.IncrementFailure();

                                            string exceptionMessage = "Message Download Failure, reason: " + e.Message;
                                            s_statsUpdater(
                                                new BaseEvent(ProcessMailEventType.PROCESS_MAIL_MESSAGE_DOWNLOAD_FAILURE, exceptionMessage)
                                            );

                                            // Reset so the loop condition calls GetNext again and
                                            // moves on to the next message.
                                            retryCount = 0;

                                            ErrorAnalytics.SendToErrorTracker(new Exception("ProcessMessage: Processing message failed: " + e.Message, e), "Retry failed, processing message failed", imapSession, threadContext.m_settings, tState, null);
                                            Analytics.Analytics.sendAnalyticsEvent(AnalyticsType.FILES_ERROR_REASON, e.Message, KeenConstants.KEEN_INTERNAL_PROJECTS_NAME,
                                            new List<string> { e.Message });

                                            try
                                            {
                                                // we will still attempt to write to file.  The worked scenario was, error occurred beyond copy to
                                                // here, where a file was downloaded but not moved, here we try to capture the file that was downloaded
                                                // but not moved to location specified in the rule.
                                                tState.AddSavedFile(BaseConstants.UNABLE_TO_FIND_FILENAME_ERROR, exceptionMessage, imapSession.GetLocalDB());
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // Runs for every non-empty id, whether the message succeeded,
                                // failed or will be retried.
                                if (imapSession != null)
                                {
                                    // cleanup for pst so that next temp pst will not have dependency with folders created from linked folder.
                                    // so that the pst attachment file can be removed.
                                    imapSession.DoneWithUid(nextUid, threadContext.m_folder);
                                }
                            }
                        }

                        // Cancellation is checked only between messages, never during one.
                        if (IsCancelled())
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when an error escapes the per-message handling, for example from
                // reconnecting during a retry; it ends the whole thread, not just one message.
                Analytics.Analytics.sendExceptionEvent("Exception occurred in thread " + e.Message, !IsCancelled());

                logger.Error("Thread execution error", e);
                string message = "Message Download Failure, reason: " + e.Message;
                if (!IsCancelled())
                {
                    try
                    {
                        ErrorAnalytics.SendToErrorTracker(new Exception("ThreadDownload: " + e.Message, e), "Download failure", imapSession, threadContext.m_settings, tState, null);
                    }
                    catch (Exception)
                    {
                        // NOOP
                    }

                    ProcessMail.s_downloadStats.IncrementFailure();
                    Analytics.Analytics.sendAnalyticsEvent(AnalyticsType.FILES_ERROR_REASON, e.Message, KeenConstants.KEEN_INTERNAL_PROJECTS_NAME, null);

                    s_statsUpdater(
                        new BaseEvent(ProcessMailEventType.PROCESS_MAIL_MESSAGE_DOWNLOAD_FAILURE, message)
                    );
                }

                try
                {
                    // tState is still null if the failure came before the first message was
                    // started.
                    if (tState != null)
                    {
                        tState.AddSavedFile(BaseConstants.UNABLE_TO_FIND_FILENAME_ERROR, message, imapSession.GetLocalDB());
                    }
                }
                catch (Exception)
                {

                }
            }
            finally
            {
                logger.Debug("Logging out");

                try
                {
                    // Here we need to notify other threads that we have logged out form this thread
                    FolderDownloadCompleteForThread(threadContext.m_folder);
                    logger.Debug("Logging out: Done");
                }
                catch (Exception e)
                {
                    logger.Warn("Error logging out", e);
                }

                // The session is logged out on every exit path, including the early return after
                // folder selection fails.
                if (imapSession != null)
                {
                    imapSession.CloseLog();

                    // force close socket
                    try
                    {
                        imapSession.LogOut();
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            logger.Debug("End thread");
            // On the normal path the caller is signalled only after logout has been attempted.
            threadContext.m_resetEvent.Set();
        }

        /// <summary>
        /// Returns null only when there is no helper; otherwise it returns whatever session the
        /// helper holds.
        /// </summary>
        internal Base GetSession()
        {
            if (m_logonLogoffHelper != null)
            {
                return m_logonLogoffHelper.GetImapSession();
            }
            return null;
        }

        /// <summary>
        /// Goes through the helper's current session, so it needs a helper with a session.
        /// </summary>
        public void FolderDownloadCompleteForThread(string folderPath)
        {
            m_logonLogoffHelper.GetImapSession().FolderDownloadCompleteForThread(folderPath);
        }

        #endregion

        /// <summary>
        /// Logs the stack of the thread that last ran ThreadedDownload, and does nothing before any
        /// thread has run.
        /// </summary>
        public void LogErrorStackTrace()
        {
            if (m_app == null)
            {
                return;
            }

            StackTrace sT = ThreadUtils.GetStackTrace(m_app);
            logger.Fatal("Stack Trace for " + (sT == null ? "null" : sT.ToString()));
        }
    }
} 
