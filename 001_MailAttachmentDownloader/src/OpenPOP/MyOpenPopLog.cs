using log4net;

namespace OpenPOP
{
    /// <summary>
    /// Sends the POP3 client's own log lines to log4net.
    /// </summary>
    public class MyOpenPopLog : OpenPop.Common.Logging.ILog
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(MyOpenPopLog));

        public void LogError(string message)
        {
            logger.Error(message);
        }

        public void LogDebug(string message)
        {
            logger.Debug(message);
        }
    }
}
