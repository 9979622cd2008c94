/*
 * Client-side helpers for the MailAttachmentDownloaderService Windows service. They install and
 * uninstall it through a separate elevated installer executable and query its state with
 * ServiceController. They call it over a WCF named pipe through the shared serviceHostHelper.
 * Installing passes settings by serialising a ServiceArgs to a temp file with ArgsToString and
 * putting that path on the installer's command line. ArgsFromString reads such a file back and
 * deletes it whether or not the load worked. Bytes returned over the pipe are turned back into
 * objects here, and JSON helpers and license saving sit alongside.
 */
using System;
using log4net;
using log4net.Core;
using MailAttachmentDownloader.Utils;
using System.IO;
using System.Security;
using MailAttachmentDownloader;
using MailAttachmentDownloader.BaseTools.Folders;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters.Binary;
using MailAttachmentDownloaderApi;

using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.Serialization.Json;
using System.Text;

namespace AutoAttachmentDownloader
{
    /// <summary>
    /// This class is responsible for exposing service functionality to a client on a named pipe.
    /// The client provides command line arguments and upon that basis this module takes action,
    /// </summary>
    public static class ServiceHelper
    {        
        private static readonly ILog logger = LogManager.GetLogger(typeof(ServiceHelper));
          
        public const string SERVICE_NAME = "MailAttachmentDownloaderService";
        public const string NAMED_PIPE = "net.pipe://localhost";
        public static ServiceHostHelper<IMADService> serviceHostHelper = new ServiceHostHelper<IMADService>(NAMED_PIPE, SERVICE_NAME);

        #region UI API METHODS
        /// <summary>
        /// This method persists the text of the passed-in arguments to a temp path, and then 
        /// extracts the path to the command line to kick off an installation process based on the MailAttachmentDownloaderInstall.exe.
        /// </summary>
        /// <param name="licenseData"></param>
        /// <param name="serviceType"></param>
        /// <param name="serviceAutomatic"></param>
        /// <param name="skipValidation"></param>
        /// <param name="appDataPath"></param>
        /// <param name="defaultAccount"></param>
        /// <param name="accounts"></param>
        /// <param name="verboseLogging"></param>
        /// <param name="copyCredentialsFromLocalPath"></param>
        /// <exception cref="Exception"></exception>
        public static void InstallService(LicenseData licenseData, string serviceType, bool serviceAutomatic, bool skipValidation, string appDataPath, string defaultAccount, string[] accounts, bool verboseLogging, string copyCredentialsFromLocalPath)
        {
            logger.Info("MailAttachmentDownloader/" + Environment.OSVersion.ToString());
            ServiceArgs serviceArgs = new ServiceArgs();
            serviceArgs.defaultAccount = defaultAccount;
            serviceArgs.pathToCopyFrom = appDataPath;
            serviceArgs.emailAddresses = accounts;
            serviceArgs.loggedInUser = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            serviceArgs.copyCredentialsFromLocalPath = copyCredentialsFromLocalPath;
            serviceArgs.verboseLogging = verboseLogging;
            serviceArgs.serviceType = serviceType;
            serviceArgs.serviceAutomatic = serviceAutomatic;
            serviceArgs.licenseData = licenseData;            
            serviceArgs.skipValidation = skipValidation;

            // The installer is checked before the args file is written, so a missing executable
            // leaves no temp file behind.
            if (!DirectoryUtils.FileExists(ServiceManagementInstallerPath()))
            {
                throw new Exception("Please reinstall, unable to locate executable");
            }
            string argsPath = ArgsToString(serviceArgs);
            logger.Info("Launching Install Program");
            // The runas verb asks Windows for elevation, and it only takes effect with
            // UseShellExecute set to true; the args path is quoted so temp paths with spaces
            // survive.
            Process proc = Process.Start(new ProcessStartInfo(ServiceManagementInstallerPath(), "/install /settingsPath:\"" + argsPath + "\"") {Verb = "runas", UseShellExecute = true });
            logger.Info("Install Program exited");
            // Blocks the calling thread until the installer process ends.
            proc.WaitForExit();
            logger.Info("Install Program waited for exit");
        }

        /// <summary>
        /// Kick off uninstallation in a client process
        /// </summary>
        public static void UninstallService()
        {
            logger.Info("MailAttachmentDownloader/" + Environment.OSVersion.ToString());
            // Running state is read first because removing accounts is a pipe call that needs the
            // service up.
            bool wasRunning = IsServiceRunning();            
            logger.Info("Service was running = " + wasRunning);
            try
            {
                if (wasRunning)
                {
                    RemoveInstalledAccounts();
                }
            } catch (Exception e)
            {
                // A failure here is only logged, so the uninstaller below still runs.
                logger.Error("Unable to uninstall accounts (possibly because not installed)", e);
            }            
            logger.Info("Launching Uninstall Program");
            Process proc = Process.Start(new ProcessStartInfo(ServiceManagementInstallerPath(), "/install /uninstall") { Verb = "runas", UseShellExecute = true });           
            logger.Info("Uninstall Program exited");
            proc.WaitForExit();
            logger.Info("Uninstall Program waited for exit");
        }

        private static string ServiceManagementInstallerPath()
        {
            // The installer is expected in the same folder as the running executable.
            return Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "MailAttachmentDownloaderInstall.exe");
        }

        /**
        * Client API stuff
        * 
        */

        public static string GetLogsFolder()
        {
            // Goes through InvokeWithResult, so it throws when proxy calls are disabled.
            return serviceHostHelper.InvokeWithResult(ss => ss.GetLogsFolder());
        }

        public static string GetSettingsFolder()
        {
            return serviceHostHelper.InvokeWithResult(ss => ss.GetSettingsFolder());
        }

        public static Folder GetRootFolderForAccount(string account)
        {
            string acc = account;
            // The service returns the folder tree as serialized bytes; null bytes give a null
            // result rather than an exception.
            byte[] bytes = serviceHostHelper.InvokeWithResult(ss => ss.GetRootFolderForAccount(acc));
            Folder rootFolder = null;
            if (bytes != null)
            {
                using (MemoryStream memorystream = new MemoryStream(bytes))
                {
                    // BinaryFormatter needs Folder and everything it references to be serializable
                    // types available on this side of the pipe.
                    BinaryFormatter formatter = new BinaryFormatter();
                    // Casting our returned object to a Folder object
                    rootFolder = (Folder)formatter.Deserialize(memorystream);
                }
            }
            logger.Info("Retrieving root folder for account: " + acc + ", retrieved root folder is null? " + (rootFolder == null));
            return rootFolder;
        }

        internal static void SetImadNotification(bool b)
        {
            bool enabled = b;
            try
            {
                // Failures are logged as warnings and swallowed, unlike RemoveInstalledAccounts,
                // which lets them reach the caller.
                serviceHostHelper.InvokeVoid(ss => ss.SetIMADApplicationNotification(enabled));
            } catch (Exception e)
            {
                logger.Warn("Error from service when setting IMAD notificatoin to " + enabled, e);
            }
        }

        public static void RemoveInstalledAccounts()
        {
            // Accounts are removed only for the current Windows user, by name.
            string username = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            serviceHostHelper.InvokeVoid(ss => ss.RemoveInstalledAccounts(username));
        }

        public static bool IsInstalled()
        {
            // Reading Status on a controller for a service that does not exist throws, which is
            // taken to mean not installed.
            using (ServiceController service = new ServiceController(SERVICE_NAME))
            {
                try
                {
                    ServiceControllerStatus status = service.Status;
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        public static bool IsServiceRunning()
        {
            using (ServiceController service = new ServiceController(SERVICE_NAME))
            {
                // Checked first because reading Status on a missing service would throw.
                if (!IsInstalled())
                {
                    return false;
                }
                // Only Running counts; StartPending, Paused and the other states give false.
                return (service.Status == ServiceControllerStatus.Running);
            }
        }

        #endregion
        #region ARGS serialization
        
        public static ServiceArgs ArgsFromString(string args)
        {
            logger.Info("MailAttachmentDownloader/" + Environment.OSVersion.ToString());
            try
            {
                logger.Info("Loading arguments from: " + args);
                // Whatever LicenseManager.Load throws is logged and rethrown.
                ServiceArgs dummyArgs = LicenseManager.Load<ServiceArgs>(args);
                logger.Info("loaded args: " + dummyArgs);
                return dummyArgs;
            } catch(Exception err)
            {
                logger.Error("Unable to load input args from " + args);
                throw err;
            } finally
            {
                // The finally block deletes the args file on success and failure alike, so each
                // file can be loaded only once.
                SilentDelete(args, "Unable to remove temporary settings path");
            }
        }

        /// <summary>
        /// This method serializes the args out to the temp path, and returns it.
        /// </summary>
        /// <returns></returns>
        public static string ArgsToString(ServiceArgs args)
        {
            string path;
            // An IOException from anywhere inside, including one rethrown by the inner catch after
            // cleanup, is wrapped with advice that names the temp folder.
            try {
                logger.Info("MailAttachmentDownloader/" + Environment.OSVersion.ToString());
                // GetTempFileName creates an empty file under a unique name; it is deleted before
                // LicenseManager.Save writes to the same path.
                path = System.IO.Path.GetTempFileName();
                logger.Info("Creating Temporary file for args: " + path);
                if (DirectoryUtils.FileExists(path))
                {
                    SilentDelete(path, "Unable to remove temporary file prior to saving args");
                }

                try
                {
                    LicenseManager.Save(args, path, true);
                    logger.Info("Saved args to temporary file: " + path);
                    // Adds an allow rule for the Everyone SID with full control on the saved file.
                    GrantWorldFullControl(path);
                    logger.Info("Setup Permissions on: " + path);
                }
                catch (Exception err)
                {
                    // A failed save or permission change removes the half-written file before
                    // rethrowing.
                    SilentDelete(path, "Unable to remove temporary file prior to saving args");
                    throw err;
                }
            }
            catch (IOException ie)
            {
                // usually means that the temp space is too small, so let the user know.
                throw new Exception("Issue creating a Temporary file (there may not be enough space):" + ie.Message+ "; if this is the case you can try to move the temporary file folder " + System.IO.Path.GetTempPath() + " to a location with more space.", ie);
            }
            return path;
        }

        /// <summary>
        /// sets rws for the passed in path.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static bool GrantWorldFullControl(string s)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(s);
            DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();
            // The rule carries container and object inheritance with NoPropagateInherit, applied
            // through DirectoryInfo to the given path.
            directorySecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
            directoryInfo.SetAccessControl(directorySecurity);
            return true;
        }

        public static void SilentDelete(string file, string messagePrefix)
        {
            try
            {
                // File.Delete does not throw for a missing file, so only real failures such as
                // locks or access denial reach the warning.
                File.Delete(file);
            }
            catch (Exception e)
            {
                logger.Warn(messagePrefix + " " + file, e);
            }
        }

        /// <summary>
        /// JSON serialization utility method
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string SerializeJSon<T>(T t)
        {
            using (var ms = new MemoryStream())
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                ser.WriteObject(ms, t);
                // Each CRLF in the serializer output becomes the two characters backslash and n,
                // keeping the JSON on one line.
                return System.Text.Encoding.UTF8.GetString(ms.ToArray()).Replace("\r\n", "\\n");
            }
        }

        /// <summary>
        /// JSON deserialization
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public static T DeserializeJSon<T>(string jsonString)
        {
            // Reverses SerializeJSon: every backslash-n pair in the input, including any that were
            // already there, becomes CRLF before parsing.
            jsonString = jsonString.Replace("\\n", "\r\n");
            var ser = new DataContractJsonSerializer(typeof(T));
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {
                return (T)ser.ReadObject(ms);
            }
        }

        /// <summary>
        /// This method will save the current license if one is passed in via serviceArgs.
        /// It will also delete a corresponding legacy key if found on the way to make sure 
        /// that the new spec key file will always take precedence over this legacy key.
        /// </summary>
        /// <param name="serviceArgs"></param>
        public static void LoadSaveLicense(ServiceArgs serviceArgs)
        {
            // Does nothing when no license data was passed in.
            if (serviceArgs.licenseData != null)
            {
                string licensePath = Options.licenseKeySavePath(true);
                if (DirectoryUtils.FileExists(licensePath))
                {
                    try
                    {
                        // The loaded license is discarded; this call only shows in the log whether
                        // the existing file can be read.
                        LicenseData.Load(licensePath, AssemblyHelper.GetAssemblyTitle(), AssemblyHelper.GetFullVersion());
                    }
                    catch (Exception e)
                    {
                        logger.Warn("Unable to load license", e);
                    }
                }
                else
                {
                    logger.Debug("New license key file does not exist at: " + licensePath);
                }                
                if (serviceArgs == null || serviceArgs.licenseData == null)
                {
                    logger.Fatal("license file is null");
                    throw new Exception("license file is null");
                }
                try
                {
                    logger.Info("Trying to save license");
                    // Overwrites any license file at licensePath with the passed-in data; a
                    // failure is logged and rethrown to the caller.
                    serviceArgs.licenseData.Save(licensePath, true);
                    logger.Info("Saved license successfully");
                }
                catch (Exception e)
                {
                    logger.Error("error saving license", e);
                    throw e;
                }
            }
        }
        #endregion

    }
}
