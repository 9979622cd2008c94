using System.Reflection;
using log4net;

namespace MailAttachmentDownloader.Utils
{
    /// <summary>
    /// Traces entry to and exit from a method in the debug log.
    /// </summary>
    public static class MethodInfoUsageNotifier
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(MethodInfoUsageNotifier));

        public static void NotifyBeforeMethodExecution(object instance, MethodBase method)
        {
            logger.Debug("Enter " + method.DeclaringType.Name + "." + method.Name);
        }

        public static void NotifyAfterMethodExecution(object instance, MethodBase method)
        {
            logger.Debug("Exit " + method.DeclaringType.Name + "." + method.Name);
        }
    }
}
