/*
 * Starts the application as a single instance. The first process holds a named mutex, handles
 * service or log-upload commands or parses command-line options, and configures log4net. It then
 * runs the Options form, with its service host installed before the message loop and closed after
 * it. A second process instead broadcasts a registered window message and exits. The mutex is
 * released once the form closes.
 */
using CommandLine;
using CommandLine.Text;
using log4net;
using AutoAttachmentDownloader;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

internal static class Program
{
	[DllImport("kernel32.dll")]
	private static extern bool AllocConsole();

	/// <summary>
	/// Created when the class loads, using a name from resources; a named mutex is visible
	/// system-wide, so a second process sees it as already held.
	/// </summary>
	private static Mutex singleInstanceMutex = new Mutex(true, ResourceStringLoader.GetString(2050217661));

	[STAThread]
	private static void Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture(string.Empty);
		// A zero timeout makes the check immediate: if another instance holds the mutex, control
		// goes straight to the else branch.
		if (singleInstanceMutex.WaitOne(TimeSpan.Zero, true))
		{
			// Normal option parsing runs only when neither command helper consumed the arguments.
			if (!Options.TryParseServiceCommands(args) && !Options.parseLogUploadCommands(args))
			{
				try
				{
					MADCommandLineArgs args2 = new MADCommandLineArgs();
					// When parsing fails, help built from a fresh MADCommandLineArgs is shown and
					// Main returns before logging or the form start; exceptions thrown here are
					// ignored and startup continues.
					if (!Parser.Default.ParseArguments(args, args2))
					{
						HelpText text = HelpText.AutoBuild(new MADCommandLineArgs());
						text.Heading = AssemblyHelper.GetAssemblyTitle();
						text.Copyright = ResourceStringLoader.GetString(2050217614);
						MessageBox.Show(text.ToString(), ResourceStringLoader.GetString(2050217696), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						return;
					}
				}
				catch (Exception)
				{
				}
			}
			try
			{
				// Looks for a log4net configuration file beside the executable; without it, the
				// parameterless Configure reads the application's own config file.
				FileInfo fileInfo = new FileInfo(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), ResourceStringLoader.GetString(2050205712)));
				if (fileInfo.Exists)
				{
					log4net.Config.XmlConfigurator.Configure(fileInfo);
					LogManager.GetLogger(ResourceStringLoader.GetString(2050205915)).Debug(ResourceStringLoader.GetString(2050217534));
				}
				else
				{
					log4net.Config.XmlConfigurator.Configure();
					LogManager.GetLogger(ResourceStringLoader.GetString(2050205915)).Debug(ResourceStringLoader.GetString(2050217496));
				}
			}
			catch (Exception exception)
			{
				// Setup errors go to the console only, because no logger is configured at this
				// point.
				Console.WriteLine(ResourceStringLoader.GetString(2050217573) + exception);
			}
			LogManager.GetLogger(ResourceStringLoader.GetString(2050205915)).Debug(ResourceStringLoader.GetString(2050217544));
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			LogManager.GetLogger(ResourceStringLoader.GetString(2050205915)).Debug(ResourceStringLoader.GetString(2050218406));
			Options form = new Options(args);
			LogManager.GetLogger(ResourceStringLoader.GetString(2050205915)).Debug(ResourceStringLoader.GetString(2050218374));
			// The service host is installed, and later closed, only when the form is not already
			// shutting down after construction.
			if (!form.IsShuttingDown)
			{
				AppHelper.serviceHostHelper.InstallServiceHost(form);
			}
			Application.Run(form);
			if (!form.IsShuttingDown)
			{
				AppHelper.serviceHostHelper.CloseServiceHost();
			}
			LogManager.GetLogger(ResourceStringLoader.GetString(2050205915)).Debug(ResourceStringLoader.GetString(2050218475));
			singleInstanceMutex.ReleaseMutex();
		}
		else
		{
			// 0xffff is the Win32 broadcast handle, so the registered message is posted to
			// top-level windows.
			WindowMessageNative.PostMessage(new IntPtr(0xffff), WindowMessageNative.RegisteredMessageId, IntPtr.Zero, IntPtr.Zero);
		}
	}
}
