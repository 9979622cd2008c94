/*
 * Declares the switches the CommandLine parser maps onto properties through Option attributes.
 * Every option is optional, so omitted flags stay false, strings null and sizes 0.
 */
using CommandLine;

namespace AutoAttachmentDownloader
{
	public class MADCommandLineArgs
	{
		[Option('e', "exit-after-run", HelpText = "Exit after run", Required = false)]
		public bool ExitAfterRun { get; set; }

		[Option('m', "minimized-run", HelpText = "Run minimized", Required = false)]
		public bool RunMinimized { get; set; }

		[Option('a', "account", HelpText = "Email account", Required = false)]
		public string EmailAccount { get; set; }

		[Option('p', "password", HelpText = "Email password", Required = false)]
		public string EmailPassword { get; set; }

		[Option('c', "config-dir", HelpText = "Config directory", Required = false)]
		public string ConfigDirectory { get; set; }

		/// <summary>
		/// Described by its help text as only taking effect together with ConfigDirectory, but this
		/// class does not check that pairing.
		/// </summary>
		[Option('l', "local-pwd", HelpText = "Do not use credential manager for saving passwords when using custom Config directory (with the -c option).", Required = false)]
		public bool LocalPwd { get; set; }

		[Option('k', "kiosk-mode", HelpText = "Kiosk mode. If you want the main window minimized, be sure to also specify -m along with this option.", Required = false)]
		public bool KioskMode { get; set; }

		/// <summary>
		/// Kiosk width and height have only long names and read 0 when not given.
		/// </summary>
		[Option("kiosk-window-width", HelpText = "Kiosk mode window width in pixels", Required = false)]
		public int KioskModeWidth { get; set; }

		[Option("kiosk-window-height", HelpText = "Kiosk mode window height in pixels", Required = false)]
		public int KioskModeHeight { get; set; }

		[Option('r', "run", HelpText = "Run after start for account or default", Required = false)]
		public bool AutoRun { get; set; }

		/// <summary>
		/// Nothing here stops InstallService and UninstallService from both being set.
		/// </summary>
		[Option("install-service", HelpText = "Install service", Required = false)]
		public bool InstallService { get; set; }

		[Option("uninstall-service", HelpText = "Uninstall service", Required = false)]
		public bool UninstallService { get; set; }
	}
}
