/*
 * Runs as a Windows service that hosts the downloader's Options form on its own STA thread and
 * serves IMADService calls from a client application. OnStart applies the saved log level and,
 * when given exactly one argument, parses it to set the log level, license, stored credentials and
 * email validation; it then starts the run thread. That thread installs the service host, runs the
 * form's message loop until it ends, then closes the host. OnStop ends that loop through
 * Application.Exit. Progress and errors go to log4net and also to the client application through
 * AppHelper.sendApplicationMessage.
 */
namespace MailAttachmentDownloaderService
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.ServiceProcess;
    using System.Threading;
    using System.Windows.Forms;
    using AutoAttachmentDownloader;
    using log4net;
    using log4net.Config;
    using MailAttachmentDownloader.BaseTools.Folders;
    using MailAttachmentDownloader.ProcessMessages;
    using MailAttachmentDownloader.Utils;
    using MailAttachmentDownloaderApi;

    /// <summary>
    /// With InstanceContextMode.Single, WCF serves every call from one instance of this class, so
    /// the service methods share its fields, such as optionsForm, with the run thread.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class MailAttachmentDownloaderService : ServiceBase, IMADService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MailAttachmentDownloaderService));

        /// <summary>
        /// Assigned by runOptions on the run thread and read by RemoveInstalledAccounts; null until
        /// the form has been created.
        /// </summary>
        private Options optionsForm;

        /// <summary>
        /// Container that Dispose releases; created in InitializeComponent.
        /// </summary>
        private IContainer components;

        public MailAttachmentDownloaderService()
        {
            InitializeComponent();
        }
        
        #region Implement IMADService

        /// <summary>
        /// The config file name is resolved against the entry assembly's folder. If that file is
        /// missing, the parameterless XmlConfigurator.Configure reads log4net settings from the
        /// application config file instead. Any failure is written to the console only, because
        /// logging may not be working at that point.
        /// </summary>
        public static void enableLogging(string configFile)
        {
            try
            {
                var configFileInfo = new FileInfo(Path.Combine(
                    Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),configFile));
                if (configFileInfo.Exists)
                {
                    XmlConfigurator.Configure(configFileInfo);
                    LogManager.GetLogger("AAD").Debug("Using file setting to configure logging.");
                }
                else
                {
                    XmlConfigurator.Configure();
                    LogManager.GetLogger("AAD").Debug("Using builtin default setting to configure logging.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to configure logging: " + ex);
            }
        }

        /// <summary>
        /// Turns on or off the callbacks that ServiceHostHelper makes to the client application
        /// through its proxy.
        /// </summary>
        public void SetIMADApplicationNotification(bool enabled)
        {
            ServiceHostHelper<IMADApplication>.SetEnableInvokeUsingProxy(enabled);
        }

        /// <summary>
        /// Reads the saved level through Options.LSK and compares it ignoring case, so "VERBOSE"
        /// selects verbose while "debug", null or an exception all fall back to quiet. Exceptions
        /// from the read are swallowed so that startup never fails here.
        /// </summary>
        void configureLogging()
        {
            bool verboseLogging = false;
            try
            {
                string loggingLevel = Options.LSK(Options.LOG_LEVEL);
                if (loggingLevel != null && loggingLevel.Equals("verbose", StringComparison.OrdinalIgnoreCase))
                {
                    verboseLogging = true;
                }
            }
            catch (Exception) {}

            if (verboseLogging)
            {
                verboseLogLevel();
            }
            else
            {
                quietLogLevel();
            }
        }
        /// <summary>
        /// Storing the level through Options.SSK makes the next configureLogging call, on the next
        /// start, pick the same level.
        /// </summary>
        void verboseLogLevel()
        {
            enableLogging("log.verbose.config");
            // save settings that override config
            Options.SSK(Options.LOG_LEVEL, "verbose");
        }
        void quietLogLevel()
        {
            enableLogging("log.quiet.config");
            // save settings that override config
            Options.SSK(Options.LOG_LEVEL, "quiet");
        }

        /// <summary>
        /// Instance wrapper so the path is reachable through the IMADService contract.
        /// </summary>
        public string GetLogsFolder()
        {
            return StaticGetLogsFolder();
        }

        public string StaticGetLogsFolder()
        {
            // Path.GetTempPath depends on the account the process runs under, so the logs folder
            // is the service account's temp folder, not the caller's.
            return Path.Combine(Path.GetTempPath(), SettingsFoldersHelper.LOGGING_FOLDER);
        }

        public string GetSettingsFolder()
        {
            return StaticGetSettingsFolder();
        }

        public static string StaticGetSettingsFolder()
        {
            return SettingsManager.GetSettingsFolder(true);
        }

        /// <summary>
        /// Returns the account's root Folder as BinaryFormatter bytes, or null when SettingsManager
        /// has no folder for it. The caller has to deserialize with BinaryFormatter and the same
        /// Folder type. Exceptions are logged and then rethrown to the caller.
        /// </summary>
        public byte[] GetRootFolderForAccount(string account)
        {
            try
            {
                Folder rootFolder = SettingsManager.GetFolderForAccount(account, true);

                log.Info("GetRootFolderForAccount: " + account + " rootFolder is null = " + (rootFolder == null));

                byte[] serializedRootFolder = null;
                if (rootFolder != null)
                {
                    using (MemoryStream folderSerializationStream = new MemoryStream())
                    {
                        BinaryFormatter bf1 = new BinaryFormatter();
                        bf1.Serialize(folderSerializationStream, rootFolder);
                        folderSerializationStream.Position = 0;
                        serializedRootFolder = folderSerializationStream.GetBuffer();
                    }
                }
                return serializedRootFolder;
            }
            catch (Exception ex)
            {
                log.Error("GetRootFolderForAccount: ", ex);
                throw ex;
            }
        }

        /// <summary>
        /// The STA thread started by OnStart that runs the Options form and the service host.
        /// </summary>
        private Thread runThread;

        /// <summary>
        /// Always tries to stop a running download first. It clears stored accounts only when the
        /// service process's Windows identity name differs from currentUser, compared by exact,
        /// case-sensitive string equality. When the names match, only the cancel step and its
        /// message happen.
        /// </summary>
        public void RemoveInstalledAccounts(string currentUser)
        {
            // A local copy keeps the null check and the call on the same reference even if the run
            // thread reassigns the field between them.
            Options optionsForm = this.optionsForm;
            // When no form exists yet, the else branch runs and "Cancelled" is still reported.
            if (optionsForm != null && !optionsForm.CancelDownloadIfRunning())
            {
                log.Warn("RemoveInstalledAccounts: unable to cancel download if running");
                AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingInformation, "Unable to cancel");
            }
            else
            {
                AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingInformation, "Cancelled");
            }

            string serviceUserAccountName = WindowsIdentity.GetCurrent().Name;
            log.Info("RemoveInstalledAccounts: service user=" + serviceUserAccountName);
            log.Info("RemoveInstalledAccounts: current user=" + currentUser);
            
            if (serviceUserAccountName != currentUser)
            {
                AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingInformation, "Clearing Service Settings");
                log.Info("RemoveInstalledAccounts: clearing all service known accounts");

                var settingsManager = new SettingsManager(null, true, AssemblyHelper.GPT());

                var usernames = settingsManager.LoadUsernames();

                // Every username the service-side settings return is forgotten, one at a time.
                foreach (var username in usernames)
                {
                    settingsManager.ForgetAccount(username);
                }

                log.Info("RemoveInstalledAccounts: done");
                AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingInformation, "Cleared Service Settings");
            }
        }
        #endregion


        /// <summary>
        /// With zero or more than one argument, the setup block is skipped and defaultAccount stays
        /// null, so the form starts with already saved settings. Any exception in the block is
        /// rethrown, which fails the service start before the run thread is created.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Applies the saved level first so OnStart's own log lines use it; the argument may
            // switch the level below.
            configureLogging();

            log.Debug("OnStart: # args=" + args.Length);
            log.Info("OnStart: is admin = " + IsRunAsAdmin().ToString());
                        
            string defaultAccount = null;

            if (args.Length == 1)
            {
                try
                {
                    AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Getting arguments");

                    // The single argument carries all start options as one string that
                    // ServiceHelper parses into ServiceArgs.
                    ServiceArgs serv = ServiceHelper.ArgsFromString(args[0]);

                    if (serv.verboseLogging)
                    {
                        verboseLogLevel();
                    }
                    else
                    {
                        quietLogLevel();
                    }

                    AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Applying License");

                    ServiceHelper.LoadSaveLicense(serv);

                    AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Options");

                    defaultAccount = serv.defaultAccount;

                    AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Default Account: " + defaultAccount);

                    // A null address list throws, and the catch below reports it and fails the
                    // start.
                    if (serv.emailAddresses != null)
                    {
                        var settingsManager = new SettingsManager(null, true, AssemblyHelper.GPT());

                        AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Validating Global Settings");
                        settingsManager.ValidateGlobalSettings();
                        AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Global Settings Validation complete");
                        // passwords is indexed with the same i as emailAddresses, so it must have
                        // at least as many entries.
                        for (int i = 0; i < serv.emailAddresses.Length; i++)
                        {
                            AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Checking Email Address: " + serv.emailAddresses[i]);

                            try
                            {
                                // With an empty password no credentials are saved, but the address
                                // still goes on to validation.
                                if (!String.IsNullOrEmpty(serv.passwords[i]))
                                {
                                    // The password arrives AES-encrypted in the argument and is
                                    // decrypted with EncryptionUtils._ss before it is saved.
                                    LogonLogoffHelper.SaveCredentials(serv.emailAddresses[i],
                                                                      EncryptionUtils.DecryptStringAES(serv.passwords[i], EncryptionUtils._ss),
                                                                      true);
                                    log.Debug("OnStart: saving credentials for " + serv.emailAddresses[i]);
                                }
                                else
                                {
                                    log.Info("OnStart: NO password entered for " + serv.emailAddresses[i]);
                                    AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, 
                                                                     "NO password entered for " + serv.emailAddresses[i] 
                                                                     + ", a password is required to download attachments.");
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Error("OnStart: error saving credentials", ex);
                                AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Email Address not Valid: " + serv.emailAddresses[i]);
                                // A failure on one address stops the loop; the outer catch then
                                // reports it and fails the start.
                                throw ex;
                            }

                            // skipValidation lets an address through without ValidateEmailAddress
                            // checking it.
                            if (!serv.skipValidation)
                            {
                                settingsManager.ValidateEmailAddress(serv.emailAddresses[i]);
                            }

                            AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Email Address: " + serv.emailAddresses[i] + " validated");
                        }                                      
                    }
                    else
                    {
                        throw new Exception("No email addresses specified");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error loading email addresses", ex);
                    AppHelper.sendApplicationMessage(ProcessMailEventType.AaDExceptionOccurred, "Error validating email addresses: " + ex.Message);
                    throw ex;
                }
            }

            AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Starting Application");

            // The lambda captures defaultAccount. OnStart returns right after Start, so the
            // service start completes while the form keeps running on this thread.
            runThread = new Thread(() => startProcessThread(defaultAccount));
            // Windows Forms needs a single-threaded apartment, and the apartment state can only be
            // set before Start.
            runThread.SetApartmentState(ApartmentState.STA);
            runThread.Start();

            log.Debug("OnStart: thread started");
        }

        /// <summary>
        /// Body of the run thread: host, form loop, then host shutdown, all on one thread.
        /// </summary>
        [STAThread]
        private void startProcessThread(string defaultAccount)
        {
            log.Debug("startProcessThread: defaultAccount=" + defaultAccount);

            // Reconfigures log4net from log.quiet.config on this thread, replacing any verbose
            // configuration applied in OnStart; the saved level setting is not changed here.
            enableLogging("log.quiet.config");
            log.Debug("startProcessThread: enable logging");

            try
            {
                // The host is installed before the form runs so clients can call in while it is
                // open. CloseServiceHost is reached only after Application.Run returns normally;
                // the exception path skips it.
                ServiceHelper.serviceHostHelper.InstallServiceHost(this);
                AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingDebugInformation, "Service Host Installed");

                runOptions(defaultAccount);

                ServiceHelper.serviceHostHelper.CloseServiceHost();
            }
            catch (Exception ex)
            {
                log.Error("OnStart: ", ex);
                AppHelper.sendApplicationMessage(ProcessMailEventType.AaDExceptionOccurred, "Error Starting: " + ex.Message);
                // A rethrow here is unhandled on this thread, and in .NET that ends the process.
                throw ex;
            }
        }


        /// <summary>
        /// Application.Run blocks until the form closes or OnStop calls Application.Exit. For
        /// example, defaultAccount "a@b" gives the arguments {"MinimizeToTray", "a@b"}, and null
        /// gives {"MinimizeToTray"}.
        /// </summary>
        private void runOptions(string defaultAccount)
        {
            // These must be set before the first window on the thread is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string[] args = defaultAccount == null ? new string[] { "MinimizeToTray" }
                                                   : new string[] { "MinimizeToTray", defaultAccount };
            optionsForm = new Options(args);
            Application.Run(optionsForm);
            log.Debug("runOptions: Options UIHost Running");
        }

        /// <summary>
        /// Copies every file of the source folder into the destination and overwrites files that
        /// are already there. When copySubDirs is true it recurses into each subfolder under a
        /// folder of the same name.
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            var dir = new DirectoryInfo(sourceDirName);  

            DirectoryInfo[] dirs = dir.GetDirectories();  
            if (!dir.Exists)  
            {  
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);  
            }

            DirectoryUtils.CreateDirectoryForPath(destDirName, "overwrite destination directories (return value not used)");        

            FileInfo[] files = dir.GetFiles();  
            foreach (FileInfo file in files)
            {  
                string temppath = Path.Combine(destDirName, file.Name);  
                log.Info("DirectoryCopy: " + file.Name + " from " + sourceDirName + " to " + destDirName);
                
                try
                {
                    // A failed delete is only logged; CopyTo with overwrite true still attempts
                    // the copy.
                    if (DirectoryUtils.FileExists(temppath))
                    {
                        File.Delete(temppath);
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("DirectoryCopy: unable to delete destination file when copying from " + temppath + " to " + destDirName + "\\" + temppath, ex);
                }

                file.CopyTo(temppath, true);
            }

            if (copySubDirs)  
            {  
                foreach (DirectoryInfo subdir in dirs)  
                {  
                    string temppath = Path.Combine(destDirName, subdir.Name);  
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);  
                }  
            }  
        }

        /// <summary>
        /// Application.Exit closes the forms and ends the run thread's message loop, so that thread
        /// then goes on to close the service host. If stopping throws, the error is reported and
        /// the process ends with exit code 0 after a 10-second pause.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingInformation, "Stopping application");

                log.Debug("OnStop");
                Application.Exit();
                log.Debug("OnStop Application.Exit");

                AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingInformation, "Application Stopped");
            }
            catch (Exception ex)
            {
                log.Error("OnStop", ex);
                AppHelper.sendApplicationMessage(ProcessMailEventType.ProcessingInformation, "Error Stopping Service: " + ex.Message);
                Thread.Sleep(10000);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Reports whether the process identity is in the built-in Administrators role; any
        /// exception yields false.
        /// </summary>
        private static bool IsRunAsAdmin()
        {
            try
            {
                WindowsIdentity id = WindowsIdentity.GetCurrent();
                var principal = new WindowsPrincipal(id);
                bool isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                log.Info("IsRunAsAdmin");
                log.Info("IsRunAsAdmin: service user name = " + id.Name);
                log.Info("IsRunAsAdmin: is admin = " + isAdmin.ToString());
                log.Info("IsRunAsAdmin");
                return isAdmin;
            }
            catch (Exception ex)
            {
                log.Warn("IsRunAsAdmin", ex);
            }
            return false;
        }
        

        /// <summary>
        /// Releases the component container on explicit disposal before the base service cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The service name set here is the same name ProjectInstaller registers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "Auto Attachment Downloader";
        }

    }
}
