/*
 * Sends usage analytics as Google Analytics Measurement Protocol hits, each an HTTP GET to a
 * collect URL issued from a thread-pool thread. The public send methods build the URL and queue
 * sendAnalyticsWorker, which performs the request. The worker updates two static counters shared
 * by all threads: one for requests in progress and one for failures since the last success. Every
 * send path checks both counters first and drops the hit when either exceeds 30. An event hit is
 * always paired with an appview hit, and FILES_ERROR_REASON events are also passed to the error
 * tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Management;
using log4net;

namespace MailAttachmentDownloader.Analytics
{
    public class Analytics
    {
        #region Vars
        private static readonly int MAX_QUEUE_SIZE = 30;
        private static readonly int MAX_ASYNC_THREADS = 30;
        /// <summary>
        /// Reset to zero by any successful request, so it counts consecutive failed hits.
        /// </summary>
        private static int m_hitFailureCounter = 0;
        /// <summary>
        /// Raised when a worker starts a request and lowered in the worker's outer finally block,
        /// so it counts requests in progress.
        /// </summary>
        private static int m_asyncThreadsCounter = 0;
        private static readonly ILog logger = LogManager.GetLogger(typeof(Analytics));

        public static string  VERSION = "501";
        public static string GUID = "FC0D093F-6641-11E4-9E61-05E826CA3C4B";
        public static string CAMPAIGN = "retail-trial";
        public static string MEDIUM = "app";
        public static string PRODUCT_ID = "103";

        #endregion
        #region Methods

        /// <summary>
        /// This is a WRAPPER method for sending analytics data.
        /// It queues a job that sends the analytics data.
        /// </summary>
        /// <param name="analyticsType"></param>
        public static void sendAnalytics(AnalyticsType analyticsType)
        {
            // Hands the hit to AnalyticsClient's own queue with the URL from its GetBCCUrl and an
            // empty second argument. The counter gate used by the other methods is not checked
            // here.
            AnalyticsClient.getInstance().QueueJobSendAnalytics(AnalyticsClient.getInstance().GetBCCUrl(), "", analyticsType);
        }
        /// <summary>
        /// A null customDimension becomes an empty list, so the event URL carries no cd parameters.
        /// Each call queues two hits: an appview named after the type, and an event whose category
        /// and action are both the type name.
        /// </summary>
        public static void sendAnalyticsEvent(AnalyticsType analyticsType, string eventLabel, string eventValue, List<string> customDimension)
        {
            if (customDimension == null)
            {
                customDimension = new List<String>();
            }

            if (m_hitFailureCounter > MAX_ASYNC_THREADS || m_asyncThreadsCounter > MAX_QUEUE_SIZE)
            {
                logger.Warn("Will not send data as the error count is too high. BadReq:" + m_asyncThreadsCounter + " Queue Size: " + m_hitFailureCounter);
                return;
            }

            try
            {
                // This type is also sent to the error tracker as a new exception whose message is
                // the type, label and value joined by " : ".
                if (analyticsType == AnalyticsType.FILES_ERROR_REASON)
                {
                    (new Exception(analyticsType.ToString() + " : " + eventLabel + " : " + eventValue)).SendToErrorTracker();
                }

                ThreadPool.QueueUserWorkItem(new WaitCallback(sendAnalyticsWorker), buildGoogleAppUrl(analyticsType.ToString()));
                ThreadPool.QueueUserWorkItem(new WaitCallback(sendAnalyticsWorker), buildGoogleEventUrl(analyticsType.ToString(), eventLabel, eventValue, customDimension));
            }
            catch (Exception)
            {
                //Not caring about analytics if it doesn't work correctly
            }
        }

        /// <summary>
        /// Queues a single exception hit, with isFatal mapped to exf=1 or exf=0. Unlike
        /// sendAnalyticsEvent, errors while building or queueing are not caught.
        /// </summary>
        public static void sendExceptionEvent(string exceptionType, bool isFatal)
        {
            if (m_hitFailureCounter > MAX_ASYNC_THREADS || m_asyncThreadsCounter > MAX_QUEUE_SIZE)
            {
                logger.Warn("Will not send data as the error count is too high. BadReq:" + m_asyncThreadsCounter + " Queue Size: " + m_hitFailureCounter);
                return;
            }
            ThreadPool.QueueUserWorkItem(new WaitCallback(sendAnalyticsWorker), buildGoogleExceptionUrl(exceptionType, isFatal));
        }

        /// <summary>
        /// Queries WMI for the operating system and returns the Caption of the first row. It
        /// returns "Unknown" when the query fails or yields no rows.
        /// </summary>
        public static string GetOSFriendlyName()
        {
            string result = "Unknown";
            try
            {
                System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                foreach (ManagementObject os in searcher.Get())
                {
                    result = os["Caption"].ToString();
                    break;
                }
            }
            catch (Exception e)
            {
                logger.Warn("Error Getting OSFriendlyName from WMI.", e);
            }
            return result;
        }
        /// <summary>
        /// Receives the URL string as its WaitCallback state. The gate is checked again here
        /// because hits queued earlier may run after the counters have crossed their limits. Any
        /// exception from creating or executing the request adds one failure and is logged, not
        /// rethrown.
        /// </summary>
        public static void sendAnalyticsWorker(object analyticsUrl)
        {
            if (m_hitFailureCounter > MAX_ASYNC_THREADS || m_asyncThreadsCounter > MAX_QUEUE_SIZE)
            {
                logger.Warn("Will not send data as the error count is too high. BadReq:" + m_asyncThreadsCounter + " Queue Size: " + m_hitFailureCounter);
                return;
            }


            try
            {
                Interlocked.Increment(ref m_asyncThreadsCounter);


                HttpWebResponse response = null;
                try
                {
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create((string)analyticsUrl);
                    httpWebRequest.UserAgent = "Mozilla/5.0 (" + System.Environment.OSVersion.ToString() + "; Analytics/Software/6.02)";
                    response = (HttpWebResponse)httpWebRequest.GetResponse();
                    Interlocked.Exchange(ref m_hitFailureCounter, 0);
                   
                }
                catch (Exception httpWebRequestEx)
                {
                    Interlocked.Increment(ref m_hitFailureCounter);
                    logger.Error("Issue sending request to Analytics URL.", httpWebRequestEx);
                }
                finally
                {
                    if (response != null)
                    {
                        try
                        {
                            // Only the response stream is closed, and errors while closing are
                            // ignored. The in-progress counter is lowered in the outer finally
                            // whatever happens.
                            response.GetResponseStream().Close();
                        }
                        catch (Exception)
                        {
                        }
                    }

                }

            }
            finally
            {
                Interlocked.Decrement(ref m_asyncThreadsCounter);
            }
        }

        public static string buildGoogleExceptionUrl(string exception,bool isFatal)
        {
            // {0} is the product id sent as app name, {1} the GUID sent as client id, and {2} the
            // version. {3} is the escaped exception text, used both as screen name and as
            // description, and {4} is the fatal flag.
            return string.Format("http://www.google-analytics.com/collect?v=1&tid=UA-XXXXXXXX-X&cid={1}&t=exception&an={0}&av={2}&cd={3}&exd={3}&exf={4}", PRODUCT_ID, GUID, VERSION, Uri.EscapeDataString(exception), isFatal?"1":"0");
        }
        public static string buildGoogleAppUrl(string source)
        {
            return string.Format("http://www.google-analytics.com/collect?v=1&tid=UA-XXXXXXXX-X&cid={1}&t=appview&an={0}&av={2}&cd={3}", PRODUCT_ID, GUID, VERSION, Uri.EscapeDataString(source));
        }

        public static string buildGoogleEventUrl(string source)
        {
            // Label "null" and value "1" are literal strings, and no custom dimensions are added.
            return buildGoogleEventUrl(source,"null","1",null);
        }

        /// <summary>
        /// Dots in the label and value become underscores. Source, label and value are otherwise
        /// inserted as given, with source used as both event category and action.
        /// </summary>
        public static string buildGoogleEventUrl(string source, string eventLabel, string eventValue, List<string> customDimension)
        {
            //If Event Label contains period or dot... replace with '_'
            eventLabel = eventLabel.Replace('.', '_');

            //If Event Value contains period or dot... replace with '_'
            eventValue = eventValue.Replace('.', '_');
            if (customDimension != null && customDimension.Count > 0)
            {
                string dimensionString = string.Empty;
                int i = 0;
                foreach (string dim in customDimension)
                {
                    // Dimensions are numbered from zero in list order, with dots replaced. For
                    // example, ["v1.2", "x"] appends "&cd0=v1_2&cd1=x".
                    dimensionString +="&cd" + i++ + "=" + dim.Replace('.','_') ;
                }
                return string.Format("http://www.google-analytics.com/collect?v=1&tid=UA-XXXXXXXX-X&cid={1}&t=event&an={0}&av={2}&ec={3}&ea={3}&el={4}&ev={5}{6}", PRODUCT_ID, GUID, VERSION, source, eventLabel, eventValue, dimensionString);
            }
            else
            {
                return string.Format("http://www.google-analytics.com/collect?v=1&tid=UA-XXXXXXXX-X&cid={1}&t=event&an={0}&av={2}&ec={3}&ea={3}&el={4}&ev={5}", PRODUCT_ID, GUID, VERSION, source, eventLabel, eventValue);
            }
        }
        #endregion
    }
}
