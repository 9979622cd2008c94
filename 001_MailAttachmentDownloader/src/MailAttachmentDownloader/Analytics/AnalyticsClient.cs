using System;
using System.Threading;

namespace MailAttachmentDownloader.Analytics
{
    /// <summary>
    /// Sends analytics hits to a copy ("BCC") address in the background.
    /// </summary>
    public class AnalyticsClient
    {
        private static readonly AnalyticsClient s_instance = new AnalyticsClient();

        public static AnalyticsClient getInstance()
        {
            return s_instance;
        }

        /// <summary>
        /// No copy address is set up in this build, so no hit is copied.
        /// </summary>
        public string GetBCCUrl()
        {
            return null;
        }

        public void QueueJobSendAnalytics(string url, string data, AnalyticsType analyticsType)
        {
            if (string.IsNullOrEmpty(url))
                return;
            ThreadPool.QueueUserWorkItem(new WaitCallback(Analytics.sendAnalyticsWorker),
                url + (url.Contains("?") ? "&" : "?") + "t=" + Uri.EscapeDataString(analyticsType.ToString()) + data);
        }
    }
}
