/*
 * Reports exceptions and custom events from thread-pool threads to two remote collectors: an event
 * server reached through EventAnalytics, and an Airbrake endpoint reached through the SharpBrake
 * client. Public entry points wrap the exception or message, together with usage figures from
 * BuildErrorConfigParams, in an EventPayload and queue sendEventWorker. That worker loads the
 * remote configuration through LoadErrorAnalyticsConfig and sends to the event server when one is
 * configured; otherwise it falls back to sendErrorWorker for payloads that carry an exception.
 * Every path shares static counters of sends in progress and of Airbrake failures, and stops
 * sending once either passes 50. SetTestErrorSettings, called before the first load, replaces the
 * remote configuration with fixed values.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;
using SharpBrake;
using SharpBrake.Serialization;
using Environment = System.Environment;
using System.Net;
using System.IO;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.BaseTools;

namespace MailAttachmentDownloader.Analytics
{
    public static class ErrorAnalytics
    {
        /// <summary>
        /// Both limits are 50: m_asyncThreads is compared with the first and m_queueSize with the
        /// second, so either passing 50 stops sending.
        /// </summary>
        private static readonly int MAX_QUEUE_SIZE = 50;
        private static readonly int MAX_ASYNC_THREADS = 50;
        private static readonly ILog logger = LogManager.GetLogger(typeof(ErrorAnalytics));

        /// <summary>
        /// Incremented each time sendErrorWorker fails and never lowered in this class. Once it
        /// passes 50, every entry point returns early for the rest of the process.
        /// </summary>
        private static int m_queueSize = 0;
        /// <summary>
        /// Counts sends in progress, raised and lowered with Interlocked around each send.
        /// </summary>
        private static int m_asyncThreads = 0;

        /// <summary>
        /// Once m_configSet is true, LoadErrorAnalyticsConfig returns at once, so the URLs, key and
        /// ratio keep whatever the first load or SetTestErrorSettings gave them.
        /// </summary>
        private static volatile bool m_configSet = false;
        private static volatile string m_serverUrl = null;
        private static volatile string m_eventServerUrl = null;
        private static volatile string m_apiKey = null;
        /// <summary>
        /// Ratio used by sendErrorWorker to choose between the configured Airbrake server and key
        /// and the configuration's own defaults: 0 never uses them and 100 always does.
        /// </summary>
        private static volatile int m_getEventOrException = 0;
        private static volatile Dictionary<string, string> theErrorAnalyticsConfig = null;
        private static Random m_random = new Random();
        public static string PRODUCT_TITLE = null;

        /// <summary>
        /// MinValue means the install date is not yet known. The lookup is retried on each payload
        /// build until it yields a real date.
        /// </summary>
        private static DateTime m_installed=DateTime.MinValue;
        private static int m_installedDateMonths = 0;

        /// <summary>
        /// Built from the configuration of the first sendErrorWorker call that reaches it, then
        /// reused by all later calls.
        /// </summary>
        private static AirbrakeNoticeBuilder _notice = null;

        public static string VERSION = "1.0.0.0";

        /// <summary>
        /// Counts failed event-server sends. At 100 events stop going there, and only payloads
        /// carrying an exception continue, to Airbrake.
        /// </summary>
        private static int m_eventFailureCount = 0;

        //Use this ONLY if you want to set target environment for sending analytics (during development or testing)
        public static void SetTestErrorSettings()
        {
            m_configSet = true;
            m_serverUrl = "http://analytics-test.example:14604";
            m_apiKey = "YOUR_API_KEY";
            m_getEventOrException = 100;
        }

        //send exception to exception tracker
        public static void SendToErrorTracker(this Exception exception)
        {
            if (m_asyncThreads > MAX_QUEUE_SIZE || m_queueSize > MAX_ASYNC_THREADS)
            {
                logger.Warn("Will not send data as the error count is too high. MaxThreads:" + m_asyncThreads + " MaxQueue: " + m_queueSize);
                return;
            }
            EventPayload errorAnalyticsSendParams = new EventPayload();
            errorAnalyticsSendParams.SetException(exception);
            //Perform the QueueUserWorkItem call on a pool thread, so that it doesn't hinder the main thread
            ThreadPool.QueueUserWorkItem(new WaitCallback(sendEventWorker), errorAnalyticsSendParams);
        }

        /// <summary>
        /// Builds a payload with usage figures plus the given event type, classification and
        /// session id, then queues it. Such a payload has no exception, so it goes only to the
        /// event server and is dropped when that server is unavailable or has failed 100 times.
        /// Errors while building are logged.
        /// </summary>
        public static void sendAnalyticsEvent(string message, string classification, string eventType, string sessionIds, MailServerSettings mailServerSettings,BaseSearchSettings settings, TransientState tState, string ruleGroupCurrentAction )
        {
            try
            {
                if (m_asyncThreads > MAX_QUEUE_SIZE || m_queueSize > MAX_ASYNC_THREADS)
                {
                    logger.Warn("Will not send data as the error count is too high. MaxThreads:" + m_asyncThreads + " MaxQueue: " + m_queueSize);
                    return;
                }
                EventPayload errorAnalyticsSendParams = BuildErrorConfigParams(mailServerSettings, settings, tState, ruleGroupCurrentAction);
                errorAnalyticsSendParams.SetEventType(eventType);
                errorAnalyticsSendParams.SetClassification(classification);
                errorAnalyticsSendParams.SetSessionId(sessionIds);
                errorAnalyticsSendParams.SetMessage(message);
                //Perform the QueueUserWorkItem call on a pool thread, so that it doesn't hinder the main thread
                ThreadPool.QueueUserWorkItem(new WaitCallback(sendEventWorker), errorAnalyticsSendParams);
            }
            catch (Exception eventException)
            {
                logger.Warn("Error sending analytics", eventException);
            }
        }
        /// <summary>
        /// The session id becomes the session object's hash code, which identifies it only within
        /// the running process.
        /// </summary>
        public static void SendToErrorTracker(this Exception exception,string eventType, Base session, BaseSearchSettings settings, TransientState tState = null, string ruleGroupCurrentAction = null)
        {
            try
            {
                if (m_asyncThreads > MAX_QUEUE_SIZE || m_queueSize > MAX_ASYNC_THREADS)
                {
                    logger.Warn("Will not send data as the error count is too high. MaxThreads:" + m_asyncThreads + " MaxQueue: " + m_queueSize);
                    return;
                }
                EventPayload errorAnalyticsSendParams = BuildErrorConfigParams(session, settings, tState, ruleGroupCurrentAction);
                errorAnalyticsSendParams.SetException(exception);
                errorAnalyticsSendParams.SetEventType(eventType);
                //Perform the QueueUserWorkItem call on a pool thread, so that it doesn't hinder the main thread
                ThreadPool.QueueUserWorkItem(new WaitCallback(sendEventWorker), errorAnalyticsSendParams);
            }
            catch (Exception eventException)
            {
                logger.Warn("Error sending analytics", eventException);
            }
        }

        public static void SendToErrorTracker(this Exception exception, string eventType, MailServerSettings mailServerSettings, BaseSearchSettings settings, TransientState tState, string ruleGroupCurrentAction)
        {
            try
            {
                if (m_asyncThreads > MAX_QUEUE_SIZE || m_queueSize > MAX_ASYNC_THREADS)
                {
                    logger.Warn("Will not send data as the error count is too high. MaxThreads:" + m_asyncThreads + " MaxQueue: " + m_queueSize);
                    return;
                }
                EventPayload errorAnalyticsSendParams = BuildErrorConfigParams(mailServerSettings, settings, tState, ruleGroupCurrentAction);
                errorAnalyticsSendParams.SetException(exception);
                errorAnalyticsSendParams.SetEventType(eventType);
                SendToErrorTracker(exception);
            }
            catch (Exception eventException)
            {
                logger.Warn("Error sending analytics", eventException);
            }
        }


        /// <summary>
        /// Passes the session's MailServerSettings, or null without a session, to the
        /// settings-based builder, then replaces the session id on the result.
        /// </summary>
        private static EventPayload BuildErrorConfigParams(Base session, BaseSearchSettings settings, TransientState tState,string ruleGroupCurrentAction)
        {
            EventPayload adparams = BuildErrorConfigParams(session == null || session.MailServerSettings == null ? null : session.MailServerSettings,settings, tState, ruleGroupCurrentAction);
            adparams.SetSessionId(session == null ? null : session.GetHashCode().ToString());
            return adparams;
        }

        /// <summary>
        /// Gathers usage figures for one payload: coarse buckets go into the custom segments as
        /// strings, and exact numbers go into the custom properties as doubles.
        /// </summary>
        private static EventPayload BuildErrorConfigParams(MailServerSettings mailServerSettings,BaseSearchSettings settings, TransientState tState, string ruleGroupCurrentAction)
        {
            int numRuns = 0;

            EventDataCustomVars indexedCustomVars = new EventDataCustomVars();
            EventDataCustomVars customVars = new EventDataCustomVars();

            bool gotInstallTime = m_installed != DateTime.MinValue;
            // The install date is looked up only while unknown and while a product title is set.
            // Months are whole 30-day blocks computed at that moment, so 95 days gives 3, and the
            // value does not advance later in the same process.
            if (!gotInstallTime && PRODUCT_TITLE != null)
            {
                try
                {
                    m_installed = Utils.InstallUtils.GetAppInstalledDate(PRODUCT_TITLE);
                    m_installedDateMonths = (int)((DateTime.Now - m_installed).TotalDays / 30);
                    gotInstallTime = m_installed != DateTime.MinValue;
                }
                catch (Exception)
                {
                    
                }
            }

            try
            {
                // The run count comes from the settings when given, otherwise from the registry
                // value. A missing value, or one that fails to parse, leaves numRuns at 0 because
                // the exception is swallowed.
                if (settings != null)
                {
                    numRuns = settings.RunCountSetting;
                }
                else
                {
                    String val = RegistryUtils.GetValue(ProcessMessages.ProcessMail.REG_RC_KEYNAME);
                    if (val != null)
                    {
                        numRuns = int.Parse(val);
                    }
                }

            }
            catch (Exception)
            {

            }
            customVars = new EventDataCustomVars();
            customVars.stringData = new EventDataCustomVarStrings();
            if (mailServerSettings != null)
            {
                customVars.stringData.customData1 = mailServerSettings.MailServerType.ToString();
                customVars.stringData.customData2 = mailServerSettings.KnownMailServer.ToString();
            }
            if (tState != null)
            {
                  customVars.stringData.customData3 = tState.m_isThrottled.ToString();
            }

            if (gotInstallTime)
            {
                // Beyond a year, the age is rounded down to whole years expressed in months: 30
                // months gives 24, while 12 stays 12.
                if (m_installedDateMonths > 12)
                {
                    customVars.stringData.customData8 = (12 * (m_installedDateMonths / 12)).ToString();
                }
                else
                {
                    customVars.stringData.customData8 = m_installedDateMonths.ToString();
                }
            }


            string numRunsBucket = string.Empty;

            // Runs are rounded down to a bucket whose width grows with the count: 57 gives 50, 345
            // gives 300 and 2345 gives 2000.
            if (numRuns < 100)
            {
                numRunsBucket = (10 * (numRuns / 10)).ToString();
            }
            else if (numRuns < 1000)
            {
                numRunsBucket = (100 * (numRuns / 100)).ToString();
            }
            else
            {
                numRunsBucket = (1000 * (numRuns / 1000)).ToString();
            }

            if (!String.IsNullOrEmpty(numRunsBucket))
            {
                customVars.stringData.customData9 = numRunsBucket;
            }
            // Job: 2019.30433 Need to set the execution mode
            if (ruleGroupCurrentAction != null)
            {
                customVars.stringData.customData10 = ruleGroupCurrentAction; // execution mode value - SaveAsFile, InboxOnly, etc.
            }
            // Job: 2019.30433 Need to check if attachment type is inline or not
            // ------------- Start variable assignment 
            indexedCustomVars = new EventDataCustomVars();
            indexedCustomVars.stringData = new EventDataCustomVarStrings();


            if (tState != null && tState.m_matchingRuleGroup != null)
            {
                HashSet<string> recordTypeList = new HashSet<string>();
                // Collects the action types used by the matching rule group's download actions.
                // The HashSet drops duplicates before they are joined with semicolons.
                tState.m_matchingRuleGroup.CollectUsedActionTypes(tState.m_matchingRuleGroup.DownloadActionsList, recordTypeList);
                indexedCustomVars.stringData.customData1 = string.Join(";", recordTypeList);
            }

            indexedCustomVars.doubleData = new EventDataCustomVarDouble();
            // Reads ProcessMail's static download counters at the moment the payload is built.
            indexedCustomVars.doubleData.customData1 = (double)ProcessMessages.ProcessMail.s_downloadStats.DownloadSuccess;
            indexedCustomVars.doubleData.customData2 = (double)ProcessMessages.ProcessMail.s_downloadStats.DownloadFailures;

            if (gotInstallTime)
            {
                indexedCustomVars.doubleData.customData3 = (double)m_installedDateMonths;
            }
            indexedCustomVars.doubleData.customData4 = (double)numRuns;
            // ------------- End variable assignment 
           
            EventPayload eventPayload = new EventPayload();
            eventPayload.SetCustomProperties(indexedCustomVars);
            eventPayload.SetCustomSegments(customVars);
            return eventPayload;
        }

        public static Object Fingerprint
        {
            get;
            private set;
        }

        /// <summary>
        /// Sends to the event server only when fewer than 100 event sends have failed and the
        /// loaded configuration supplied an event server URL. When that send fails, or no event
        /// server is usable, a payload carrying an exception goes on to sendErrorWorker on the same
        /// thread. A payload without an exception is then dropped.
        /// </summary>
        public static void sendEventWorker(Object objectParam)
        {
            bool doErrExceptionAnayltics = false;
            EventPayload errorAnalyticsSendParams = null;
            try
            {
                errorAnalyticsSendParams = (EventPayload)objectParam;
            }
            catch (Exception)
            {
            }
            // Must run before m_eventServerUrl is checked, because that URL only ever comes from
            // the remote configuration.
            LoadErrorAnalyticsConfig();
            if (m_eventFailureCount < 100 && !String.IsNullOrWhiteSpace(m_eventServerUrl))
            {
                if (m_asyncThreads > MAX_QUEUE_SIZE || m_queueSize > MAX_ASYNC_THREADS)
                {
                    logger.Warn("Will not send data as the error count is too high. MaxThreads:" + m_asyncThreads + " MaxQueue: " + m_queueSize);
                    return;
                }
                Interlocked.Increment(ref m_asyncThreads);
                try
                {

                    Object exception = errorAnalyticsSendParams.GetException();
                    //Retrieve analytics configuration
                    LoadErrorAnalyticsConfig(); // incase it was not loaded


                    EventData analyticsEvent = new EventData();


                    String env = "";
                    // env is empty, so the environment name is empty and the user id is the
                    // FingerPrint value alone.
                    analyticsEvent.contextEnvName = "" + env;
                    analyticsEvent.contextAppVersion = VERSION;
                    analyticsEvent.eventUser = AutoAttachmentDownloader.FingerPrint.Value() + env;
                    // An explicitly set event type takes precedence. The exception's runtime type
                    // name is used only when no event type was set and an exception is present.
                    if(exception != null && String.IsNullOrEmpty(errorAnalyticsSendParams.GetEventType()))
                    {
                        analyticsEvent.eventType = exception.GetType().ToString();
                    }
                    else
                    {
                        analyticsEvent.eventType = errorAnalyticsSendParams.GetEventType();
                    }
                    analyticsEvent.eventStacktrace = EventTraceBuilder.GetEventTraces((Exception)exception);
                    // With an exception, its Message becomes the event message, appended after " :
                    // " if the event already has one. Without an exception the event message is
                    // left unchanged.
                    analyticsEvent.eventMessage = exception == null ? analyticsEvent.eventMessage : analyticsEvent.eventMessage == null ? ((Exception)exception).Message : analyticsEvent.eventMessage + " : " + ((Exception)exception).Message;
                    analyticsEvent.customProperties = errorAnalyticsSendParams.GetCustomProperties();
                    analyticsEvent.customSegments = errorAnalyticsSendParams.GetCustomSegments();
                    analyticsEvent.classification = errorAnalyticsSendParams.GetClassification();
                    // An event with a null or blank classification is logged at Info, and any
                    // other classification gives Error.
                    analyticsEvent.logLevel = String.IsNullOrWhiteSpace(analyticsEvent.classification) && analyticsEvent.classification != "Exception" ? "Info" : "Error";
                    analyticsEvent.eventSession = errorAnalyticsSendParams.GetSessionId() == null ? errorAnalyticsSendParams.GetSessionId() : errorAnalyticsSendParams.GetSessionId();

                    EventAnalytics eventAnalytics = new EventAnalytics(m_eventServerUrl, m_apiKey);
                    // A false result is turned into an exception, so it is counted and falls back
                    // to Airbrake like any other failure.
                    bool ok = eventAnalytics.SendEvent(analyticsEvent);
                    if (!ok)
                    {
                        throw new Exception("SharpBrake.SendEvent returned false!");
                    }

                }
                catch (Exception e)
                {
                    logger.Warn("sendEventAnalyticsThread:" + e.Message);

                    m_eventFailureCount++;
                    doErrExceptionAnayltics = true;
                }
                finally
                {
                    Interlocked.Decrement(ref m_asyncThreads);
                }
            }
            else
            {
                doErrExceptionAnayltics = true;
            }

            if (errorAnalyticsSendParams != null && doErrExceptionAnayltics && errorAnalyticsSendParams.GetException() != null)
            {
                sendErrorWorker(errorAnalyticsSendParams.GetException());
            }
        }

        /// <summary>
        /// Sends one exception to Airbrake through SharpBrake. The parameter is typed object so the
        /// method matches the WaitCallback shape. A failure is logged and adds to m_queueSize,
        /// which feeds the gate shared by every entry point.
        /// </summary>
        public static void sendErrorWorker(Object exception)
        {
            if (m_asyncThreads > MAX_QUEUE_SIZE || m_queueSize > MAX_ASYNC_THREADS)
            {
                logger.Warn("Will not send data as the error count is too high. MaxThreads:" + m_asyncThreads + " MaxQueue: " + m_queueSize);
                return;
            }
            Interlocked.Increment(ref m_asyncThreads);
            try
            {
                //Retrieve analytics configuration
                LoadErrorAnalyticsConfig(); // incase it was not loaded

                //Configure Sharpbrake
                var config = new AirbrakeConfiguration();

                //***** Added code to calculate ratio of events being captures and distributed.******
                if (m_getEventOrException == 100 || (m_getEventOrException != 0 && m_getEventOrException <= m_random.Next(0, 100)))
                {
                    //use Configuration with user values
                    if (m_serverUrl != null)
                    {
                        // Reached when the ratio is 100, or when it is nonzero and not above a
                        // random draw from 0 to 99; ratio 30, for instance, matches draws 30 to
                        // 99, 70 out of 100. Otherwise the configuration keeps the server and key
                        // it was created with.
                        config.ServerUri = m_serverUrl;
                    }
                    if (m_apiKey != null)
                    {
                        config.ApiKey = m_apiKey;
                    }
                }

                String env = "";
                
                // Because env is empty, the environment name is just the version string.
                config.EnvironmentName = "" + VERSION + env;
                config.AppVersion = VERSION;

                var sharpBrakeClient = new AirbrakeClient(config);

                if (_notice == null)
                {
                    _notice = new AirbrakeNoticeBuilder(config);
                }
                AirbrakeNotice notice = _notice.Notice((Exception)exception);
                // Replaces the notice's session variables with a single "user" entry holding the
                // FingerPrint value.
                notice.Request.Session = new AirbrakeVar[] { new AirbrakeVar("user", (AutoAttachmentDownloader.FingerPrint.Value() + env)) };
                sharpBrakeClient.Send(notice); //async send to reduce lag for user
            }
            catch (Exception e)
            {
                logger.Warn("sendErrorAnalyticsThread:" + e.Message);
                Interlocked.Increment(ref m_queueSize);
            }
            finally
            {
                Interlocked.Decrement(ref m_asyncThreads);
            }
        }


        /// <summary>
        /// Fetches a JSON string map at most once per process: the finally block marks the
        /// configuration as set even when the request or parsing fails. Keys map as follows:
        /// serverurl to the event server, sharpbrakeserverurl to the Airbrake server,
        /// getErrorOrEvents to the API key and getEventOrExceptionRatio to the ratio. Missing or
        /// empty entries leave the field unchanged.
        /// </summary>
        private static void LoadErrorAnalyticsConfig()
        {
            try
            {
                if (m_configSet)
                {
                    return;
                }

                WebRequest request = WebRequest.Create("http://www.error-analytics-config.example/v3/get_error_analytics.php");

                WebResponse Response = request.GetResponse();
                Console.WriteLine(((HttpWebResponse)Response).StatusDescription);


                StreamReader reader = new StreamReader(Response.GetResponseStream());

                Dictionary<string, string> analyticsConfig = Utils.JsonUtils.Deerialize<Dictionary<string, string>>(reader.ReadToEnd());
                theErrorAnalyticsConfig = analyticsConfig;


                String serverUrl = analyticsConfig.ContainsKey("serverurl") ? analyticsConfig["serverurl"] : null;
                if (!String.IsNullOrEmpty(serverUrl))
                {
                    m_eventServerUrl = serverUrl;
                }

                serverUrl = analyticsConfig.ContainsKey("sharpbrakeserverurl") ? analyticsConfig["sharpbrakeserverurl"] : null;
                if (!String.IsNullOrEmpty(serverUrl))
                {
                    m_serverUrl = serverUrl;
                }
                String getErrorOrEvents = analyticsConfig.ContainsKey("getErrorOrEvents") ? analyticsConfig["getErrorOrEvents"] : null;
                if (!String.IsNullOrEmpty(getErrorOrEvents))
                {
                    m_apiKey = getErrorOrEvents;
                }
                String getEventOrExceptionRatio = analyticsConfig.ContainsKey("getEventOrExceptionRatio") ? analyticsConfig["getEventOrExceptionRatio"] : null;
                if (!String.IsNullOrEmpty(getEventOrExceptionRatio))
                {
                    m_getEventOrException = int.Parse(getEventOrExceptionRatio);
                }

                
                reader.Close();

               Response.Close();

            }
            catch (Exception)
            {
                return;

            }
            finally
            {
                m_configSet = true;
            }
        }

        /// <summary>
        /// Carries one report from the caller's thread to a pool thread. Each getter returns what
        /// its setter stored, and a field that was never set stays null.
        /// </summary>
        private sealed class EventPayload
        {
            private Exception m_exception;
            private string m_message;
            private EventDataCustomVars m_customProperties;
            private EventDataCustomVars m_customSegments;
            private string m_classification;
            private string m_eventType;
            private string m_sessionId;

            public EventPayload()
            {
            }

            public Exception GetException()
            {
                return m_exception;
            }

            public void SetException(Exception exception)
            {
                m_exception = exception;
            }

            public string GetMessage()
            {
                return m_message;
            }

            public void SetMessage(string message)
            {
                m_message = message;
            }

            public EventDataCustomVars GetCustomProperties()
            {
                return m_customProperties;
            }

            public void SetCustomProperties(EventDataCustomVars customProperties)
            {
                m_customProperties = customProperties;
            }

            public EventDataCustomVars GetCustomSegments()
            {
                return m_customSegments;
            }

            public void SetCustomSegments(EventDataCustomVars customSegments)
            {
                m_customSegments = customSegments;
            }

            public string GetClassification()
            {
                return m_classification;
            }

            public void SetClassification(string classification)
            {
                m_classification = classification;
            }

            public string GetEventType()
            {
                return m_eventType;
            }

            public void SetEventType(string eventType)
            {
                m_eventType = eventType;
            }

            public string GetSessionId()
            {
                return m_sessionId;
            }

            public void SetSessionId(string sessionId)
            {
                m_sessionId = sessionId;
            }
        }
    }
}
