/*
 * Sends event notifications to another process through one shared ServiceHostHelper for the
 * IMADApplication contract, and writes a debug log entry for each attempt.
 */
using System;
using log4net;
using MailAttachmentDownloaderApi;

namespace AutoAttachmentDownloader
{
	public class AppHelper
	{
		public const string SERVICE_NAME = "MailAttachmentDownloaderApplication";
		public const string NAMED_PIPE = "net.pipe://localhost";

		private static readonly ILog log = LogManager.GetLogger(typeof(AppHelper));

		/// <summary>
		/// Built once, when AppHelper is first used, and shared by every call; both constructor
		/// arguments are read from the resource string table.
		/// </summary>
		public static ServiceHostHelper<IMADApplication> serviceHostHelper =
			new ServiceHostHelper<IMADApplication>(ResourceStringLoader.GetString(2050172308), ResourceStringLoader.GetString(2050172403));

		public static void sendApplicationMessage(ProcessMailEventType eventType, string message)
		{
			// Exceptions from the remote call or the success log are caught and logged with their
			// message, so a failed delivery does not reach the caller.
			try
			{
				serviceHostHelper.InvokeVoid(new ServiceHostHelper<IMADApplication>.ServiceAction(application =>
				{
					application.Message(eventType, (string)null, message);
				}));
				log.Debug(string.Concat(new object[]
				{
					ResourceStringLoader.GetString(2050172377), eventType,
					ResourceStringLoader.GetString(2050172221), message
				}));
			}
			catch (Exception ex)
			{
				log.Debug(string.Concat(new object[]
				{
					ResourceStringLoader.GetString(2050172179), eventType,
					ResourceStringLoader.GetString(2050172221), message,
					ResourceStringLoader.GetString(2050172276), ex.Message
				}));
			}
		}
	}
}
