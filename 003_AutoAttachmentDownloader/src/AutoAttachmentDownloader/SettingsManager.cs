/*
 * Reads and writes per-account and global settings as XML files in one settings folder, and uses
 * those settings to log on to a mail account, check output folders and list IMAP folders. The
 * folder is chosen once in the constructor from the service/app flag and an optional static
 * override, and every load, save, delete and account listing works inside it. Account-specific
 * file names embed the email address after slash characters are replaced by marker strings, and
 * LoadUsernames turns those markers back into slashes. getLogonLogoffHelper returns a logged-on
 * helper, so ValidateEmailAddress and GetFolders always log it off in their finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Security;
using DotNetOpenAuth.OAuth2;
using log4net;
using MailAttachmentDownloader;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Folders;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.OAuth;
using MailAttachmentDownloader.Utils;
using System.Security.Permissions;
using MailAttachmentDownloader.ProcessMessages;

namespace AutoAttachmentDownloader
{
    public class SettingsManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(SettingsManager));

        /// <summary>
        /// Marker strings that replace '/' and '\' in email addresses inside file names;
        /// LoadUsernames swaps them back, so changing them hides accounts saved under the old
        /// markers.
        /// </summary>
        public static string FW_SLASH  = "-fwSlash-";
        public static string BW_SLASH = "-bwSlash-"; 

        public static string CONFIG_SERVICE_DIRECTORY_PREFIX = "IxriRioMailAttachmentDownloader";
        public static string CONFIG_APP_DIRECTORY_PREFIX = "SolutionsMailAttachmentDownloader";

        /// <summary>
        /// Only GetSettingsFolder reads this, and each instance calls it once in its constructor,
        /// so it must be set before a SettingsManager is created to take effect.
        /// </summary>
        public static string OVERRIDE_CONFIG_DIR = null; // If set, overrides the normal settings directory.

        /// <summary>
        /// The settings folder is resolved here and kept for the object's lifetime, so every later
        /// load and save uses the same folder even if the static override changes afterwards.
        /// </summary>
        public SettingsManager(MailAttachmentDownloader.ProcessMessages.ProcessMail processMessages, bool runAsService)
        {
            this.runAsService = runAsService;
            this.appDataFolder = SettingsManager.GetSettingsFolder(this.runAsService);
            // A missing ProcessMail is replaced with a new one, so processMail is never null for
            // LoadAdvancedSearchSettings or SaveAdvancedSearchSettings.
            if (processMessages == null)
            {
                processMessages = new MailAttachmentDownloader.ProcessMessages.ProcessMail();
            }
            this.processMail = processMessages;
        }

        private string appDataFolder;
        private MailAttachmentDownloader.ProcessMessages.ProcessMail processMail;        
        private bool runAsService = false;

        public LicenseData m_licenseData = null;

        /// <summary>
        /// A service uses the machine-wide CommonApplicationData folder and the interactive app
        /// uses the user's roaming ApplicationData folder, each with its own subfolder name.
        /// </summary>
        public static string GetSettingsFolder(bool runAsService) {
	        string configDir = runAsService ? SettingsManager.CONFIG_SERVICE_DIRECTORY_PREFIX : SettingsManager.CONFIG_APP_DIRECTORY_PREFIX;
	        string appDataPath = Path.Combine(
                runAsService ?
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) :
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
            configDir);
    
            // When an override is set but its directory does not exist yet, the normal folder is
            // copied into it with subdirectories so existing settings carry over; a copy failure
            // is logged and rethrown, which makes the constructor fail.
            if ( OVERRIDE_CONFIG_DIR != null ) {
                if ( ! Directory.Exists( OVERRIDE_CONFIG_DIR)) {
                    try {
                        FileHelper.DirectoryCopy( appDataPath, OVERRIDE_CONFIG_DIR, /*copySubDirs:*/ true);
                    }
                    catch (Exception e) {
                        _logger.Error( "Failed to establish Override Config Dir at " + OVERRIDE_CONFIG_DIR);
                        throw e;
                    }
                }
                return OVERRIDE_CONFIG_DIR;
            } else {
		        return appDataPath;
	        }
        }

        /**
         * Load the settings from the AppData directory.
         * 
         * Can return null
         */
        public GlobalSearchSettings LoadGlobalSettings()
        {
            string fileName = Path.Combine(appDataFolder, "GlobalSearchSettings.xml");
            _logger.Debug("Loading global settings from " + fileName);
            return GlobalSearchSettings.Load(fileName);
        }

        /**
         * Load the settings from the AppData directory.
         * 
         * Can return null
         */
        public AdvancedSearchSettings LoadAdvancedSearchSettings(string emailAddress, bool useProcessMail)
        {
            string fileName = Path.Combine(appDataFolder, "AdvancedSearchSettings_" + ToFileNamePart(emailAddress) + ".xml");
            _logger.Debug("Loading advanced search settings from " + fileName);
            // With useProcessMail the file is loaded through the ProcessMail instance, otherwise
            // through the static AdvancedSearchSettings.Load; getLogonLogoffHelper uses the static
            // path.
            AdvancedSearchSettings settings = useProcessMail ? processMail.Load(fileName, false) : AdvancedSearchSettings.Load(fileName, false);
            _logger.Debug("Settings loaded: " + (settings != null).ToString());
            return settings;
        }

        /**
         * Load the other settings from the AppData directory.
         * 
         * Can return null
         */
        public OtherSettings LoadOtherSettings(string emailAddress)
        {
            string fileName = Path.Combine(appDataFolder, "OtherSettings_" + ToFileNamePart(emailAddress) + ".xml");
            _logger.Debug("Loading other settings from " + fileName);
            OtherSettings settings = OtherSettings.Load(fileName);
            _logger.Debug("Settings loaded: " + (settings != null).ToString());
            return settings;
        }

        /**
         * Save the settings into the AppData directory
         */
        public bool SaveGlobalSettings(GlobalSearchSettings globalSettings)
        {
            string fileName = Path.Combine(appDataFolder, "GlobalSearchSettings.xml");
            _logger.Debug("Saving global settings to " + fileName);
            bool saved = GlobalSearchSettings.Save(globalSettings, fileName);
            _logger.Debug("Settings saved");
            return saved;
        }

        /**
         * Save the settings into the AppData directory - using process mail settings in case someone has changed the values via the GUI
         */
        public bool SaveAdvancedSearchSettings(string emailAddress)
        {
            string fileName = Path.Combine(appDataFolder, "AdvancedSearchSettings_" + ToFileNamePart(emailAddress) + ".xml");
            _logger.Debug("Saving advanced search settings to " + fileName);
            // The data written is processMail.getSettings(), not a passed-in object, and the
            // method returns true whenever Save does not throw.
            AdvancedSearchSettings.Save(fileName, processMail.getSettings(), false);
            _logger.Debug("Settings saved");
            return true;
        }

        /**
         * Save the settings into the AppData directory
         */
        public bool SaveOtherSettings(string emailAddress, OtherSettings settings)
        {
            string fileName = Path.Combine(appDataFolder, "OtherSettings_" + ToFileNamePart(emailAddress) + ".xml");
            _logger.Debug("Saving other settings to " + fileName);
            bool saved = OtherSettings.Save(settings, fileName);
            _logger.Debug("Settings saved");
            return saved;
        }

        /**
         * Validates the global search settings ensuring we can write to the specified folders
         */
        public void ValidateGlobalSettings()
        {
            // Missing global settings or a null rule-group list count as valid and return without
            // checks.
            GlobalSearchSettings globalSettings = LoadGlobalSettings();
            if (globalSettings == null || globalSettings.RuleGroups == null)
            {
                return;
            }
            _logger.Info("Validating global settings");
            foreach (RuleGroup ruleGroup in globalSettings.RuleGroups)
            {
                // Empty or null output folders are skipped; the first unwritable one throws, so
                // later rule groups are not checked.
                if (ruleGroup.OutputFolder != null && ruleGroup.OutputFolder.Length > 0 && !IsFolderWritable(ruleGroup.OutputFolder))
                {
                    throw new Exception("Cannot write to output folder " + ruleGroup.OutputFolder);
                }
            }
        }

        /**
         * Validate the account against the mail server. If there's nothing wrong, no exception will be thrown
         */
        public void ValidateEmailAddress(string emailAddress)
        {
            // Validation is a full logon followed by an immediate logoff, so it runs every check
            // in getLogonLogoffHelper, including the password lookup and the output-folder check.
            _logger.Info("Validating email address");
            LogonLogoffHelper helper = null;
            try
            {
                helper = getLogonLogoffHelper(emailAddress);
            }
            catch (Exception e)
            {
                _logger.Error("Logon failed", e);
                throw new Exception("Could not log on to " + emailAddress + ": " + e.Message);
            }
            finally
            {
                // A logoff failure is swallowed so it cannot replace the logon exception or turn a
                // successful validation into a failure.
                try
                {
                    if (helper != null)
                    {
                        helper.Logoff();
                    }
                }
                catch (Exception)
                {
                }
            }
            _logger.Info("Email address validated");
        }

        /**
         * If we can, get the folders. An exception is thrown if this is not possible.
         */
        public List<string> GetFolders(string emailAddress)
        {
            _logger.Info("Getting folders");
            LogonLogoffHelper helper = null;
            try
            {
                helper = getLogonLogoffHelper(emailAddress);
                Base session = helper.GetImapSession();
                BaseState state = session.GetNewState();
                // The type checks are exact type comparisons, so a session of any other type,
                // including a subclass, ends at the "Could not list the folders" exception.
                if (session.GetType() == typeof(Pop3Tools.Pop3))
                {
                    // This exception is caught by the catch below and rethrown with the "Could not
                    // get the folders of" prefix.
                    throw new Exception("POP3 accounts have no folders");
                }
                // ListFolders fills state.m_folders with the folder tree, which the traversal
                // below walks from the root.
                if (session.GetType() == typeof(Alredor.Utils.Imap.Imap) && ((Alredor.Utils.Imap.Imap)session).ListFolders(ref state, (string)null))
                {
                    List<string> folderPaths = new List<string>();
                    Folder rootFolder = state.m_folders;
                    // Depth-first walk with an explicit stack; the root's own path comes first,
                    // and children are popped in reverse order, so for root children A then B the
                    // list is root, B and its subtree, then A and its subtree.
                    Stack<Folder> pending = new Stack<Folder>();
                    pending.Push(rootFolder);
                    while (pending.Count > 0)
                    {
                        Folder folder = pending.Pop();
                        folderPaths.Add(folder.GetFullPath());
                        foreach (string childName in folder.GetFolders())
                        {
                            pending.Push(folder.GetChildFolder(childName));
                        }
                    }
                    return folderPaths;
                }
                throw new Exception("Could not list the folders");
            }
            catch (Exception e)
            {
                _logger.Error("Logon failed", e);
                throw new Exception("Could not get the folders of " + emailAddress + ": " + e.Message);
            }
            finally
            {
                try
                {
                    if (helper != null)
                    {
                        helper.Logoff();
                    }
                }
                catch (Exception)
                {
                }
                // Logged from finally, so it appears on success and on failure.
                _logger.Info("Done getting folders");
            }
        }

        /// <summary>
        /// Checks run in order (advanced settings file, other settings file, stored password,
        /// output folder) and each failure throws before any network connection is opened. On
        /// success the caller owns the returned logged-on helper and must call Logoff.
        /// </summary>
        public LogonLogoffHelper getLogonLogoffHelper(string emailAddress)
        {
            AdvancedSearchSettings settings = LoadAdvancedSearchSettings(emailAddress, false);
            if (settings == null)
            {
                throw new Exception("No advanced search settings found for " + emailAddress);
            }
            OtherSettings otherSettings = LoadOtherSettings(emailAddress);
            if (otherSettings == null)
            {
                throw new Exception("No other settings found for " + emailAddress);
            }
            _logger.Info("Getting password for " + emailAddress);
            SecureString password = LogonLogoffHelper.GetPassword(emailAddress);
            if (password == null)
            {
                throw new Exception("No password stored for " + emailAddress);
            }
            _logger.Info("Checking output folder for " + emailAddress);
            // An empty or null save directory is not checked; only a non-empty path that fails
            // IsFolderWritable stops the logon.
            if (settings.SaveAttachmentsInDirectory != null && settings.SaveAttachmentsInDirectory.Length > 0 && !IsFolderWritable(settings.SaveAttachmentsInDirectory))
            {
                throw new Exception("Cannot write to output folder " + settings.SaveAttachmentsInDirectory);
            }
            _logger.Info("Logging on as " + emailAddress);
            LogonLogoffHelper helper = new LogonLogoffHelper();
            KnownMailServer mailServer = KnownMailServerSettings.getMailServer(emailAddress);
            string host, port;
            bool useTls, useImap;
            // For a Custom server, host, port, TLS and IMAP come from the account's OtherSettings;
            // for a known server they come from KnownMailServerSettings, and the stored custom
            // values are ignored.
            if (mailServer == KnownMailServer.Custom)
            {
                host = otherSettings.m_customHost;
                port = otherSettings.m_customPort;
                useTls = otherSettings.m_useTLS;
                useImap = otherSettings.m_imap;
            }
            else
            {
                KnownMailServerSettings serverSettings = KnownMailServerSettings.getSettings(mailServer);
                host = serverSettings.host;
                port = serverSettings.port;
                useTls = serverSettings.tls;
                useImap = serverSettings.imap;
            }
            // Convert.ToUInt16 runs before the try, so a port such as "993" becomes 993 while
            // "abc" or "70000" throws a format or overflow exception that reaches the caller
            // without the "Could not log on" wrapping or logging below. OAuth specs are attached
            // only when the account uses an OAuth password and the host is Gmail.
            MailServerSettings serverInfo = new MailServerSettings(host, Convert.ToUInt16(port), emailAddress, password, useTls, useImap, true, discoverOAuthClientSpecs(settings.usesOAuthPassword, host), Program.GetClientInfo());
            try
            {
                helper.Logon(serverInfo, false, true);
                // Logon may return without throwing yet not be logged on; that case is turned into
                // an exception so the caller never receives an unconnected helper.
                if (!helper.isLoggedOn())
                {
                    throw new Exception("Logon failed");
                }
                return helper;
            }
            catch (Exception e)
            {
                try
                {
                    // A helper that did log on before the failure is logged off here, and errors
                    // from that logoff are ignored so the original error is the one reported.
                    if (helper != null && helper.isLoggedOn())
                    {
                        helper.Logoff();
                    }
                }
                catch (Exception)
                {
                }
                _logger.Error("Logon failed", e);
                throw new Exception("Could not log on to " + emailAddress + ": " + e.Message);
            }
        }

        public static OAuthClientSpecs discoverOAuthClientSpecs(bool usesOAuthPassword, string host)
        {
            return discoverOAuthClientSpecs(false, usesOAuthPassword, host);
        }

        /// <summary>
        /// The override flag forces the Gmail lookup even when the account is not marked as using
        /// an OAuth password. Gmail hosts get GMailOAuthClientSpecs and every other host gets null,
        /// for example (false, true, "imap.gmail.com") gives Gmail specs while (false, false,
        /// "imap.gmail.com") gives null.
        /// </summary>
        public static OAuthClientSpecs discoverOAuthClientSpecs(bool overrideAuthPasswordSetting, bool usesOAuthPassword, string host)
        {
            if (!(overrideAuthPasswordSetting || usesOAuthPassword))
            {
                return null;
            }
            if (isHostGmail(host))
            {
                return new GMailOAuthClientSpecs();
            }
            return null;
        }

        public static bool isHostGmail(string host)
        {
            // Case-insensitive substring match, so "IMAP.GMail.com" is true and a null host is
            // false.
            return host != null && host.ToLowerInvariant().Contains("gmail");
        }

        /**
         * Turns the email address of an account into a string usable in a file name.
         */
        private string ToFileNamePart(string emailAddress)
        {
            // Slashes are replaced before MakeSaveable so "a/b@x" becomes "a-fwSlash-b@x", which
            // LoadUsernames can map back; any other change MakeSaveable makes is not undone there.
            emailAddress = emailAddress.Replace("/", FW_SLASH);
            emailAddress = emailAddress.Replace("\\", BW_SLASH);
            return FileHelper.MakeSaveable(emailAddress, true);
        }

        /**
         * Returns the account names for which advanced search settings files exist.
         * If the settings folder does not exist yet, it is created and the files of the
         * old local app data folder are copied into it.
         */
        public List<string> LoadUsernames()
        {
            // The folder name is recomputed here because the old location lives under
            // LocalApplicationData, not under the folder from GetSettingsFolder.
            string configDir = runAsService ? CONFIG_SERVICE_DIRECTORY_PREFIX : CONFIG_APP_DIRECTORY_PREFIX;
            List<string> usernames = new List<string>();
            string oldFolder = null;
            string settingsFolder = null;
            try
            {
                oldFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), configDir);
                // An old folder that does not exist, or whose check throws, is treated as absent
                // so no migration is attempted.
                if (!Directory.Exists(oldFolder))
                {
                    oldFolder = null;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Could not check old settings folder " + oldFolder, e);
                oldFolder = null;
            }
            _logger.Debug("Old settings folder: " + oldFolder);
            try
            {
                settingsFolder = appDataFolder;
                _logger.Debug("Settings folder: " + appDataFolder);
                // Migration only happens when the settings folder does not exist yet; once it
                // exists the old folder is never read again. Only top-level files are copied.
                if (!Directory.Exists(appDataFolder))
                {
                    _logger.Debug("Creating settings folder " + appDataFolder);
                    Directory.CreateDirectory(appDataFolder);
                    if (oldFolder != null)
                    {
                        _logger.Debug("Copying settings from old settings folder");
                        foreach (string file in Directory.GetFiles(oldFolder))
                        {
                            File.Copy(file, Path.Combine(appDataFolder, Path.GetFileName(file)));
                            _logger.Debug("Copied " + file);
                        }
                        _logger.Debug("Done copying settings");
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Could not prepare settings folder " + appDataFolder, e);
                // When the folder cannot be created or the migration copy fails, the result is an
                // empty list rather than an exception.
                return usernames;
            }
            // The listing is outside any try block, so an error while enumerating the folder
            // propagates to the caller.
            foreach (string entry in Directory.GetFileSystemEntries(settingsFolder, "AdvancedSearchSettings_*.xml"))
            {
                try
                {
                    string username = entry.Substring(entry.IndexOf("AdvancedSearchSettings_"));
                    username = username.Substring("AdvancedSearchSettings_".Length);
                    username = username.Substring(0, username.LastIndexOf('.'));
                    username = username.Replace(FW_SLASH, "/");
                    username = username.Replace(BW_SLASH, "\\");
                    usernames.Add(username);
                    _logger.Debug("Found account " + username);
                }
                catch (Exception e)
                {
                    _logger.Error("Could not read account name from " + entry, e);
                }
            }
            return usernames;
        }

        /**
         * Remove all information about a specific account.
         */
        public void ForgetAccount(string account)
        {
            // Credential removal and file removal are guarded separately, so a failure deleting
            // the credentials does not keep the settings files.
            try
            {
                LogonLogoffHelper.DeleteCredentials(account);
            }
            catch (Exception e)
            {
                _logger.Error("Could not delete credentials of " + account, e);
            }
            try
            {
                // File names are built the same way as in the load and save methods so the same
                // files are removed; if the first delete throws, the second file is left in place.
                File.Delete(appDataFolder + "\\AdvancedSearchSettings_" + ToFileNamePart(account) + ".xml");
                File.Delete(appDataFolder + "\\OtherSettings_" + ToFileNamePart(account) + ".xml");
            }
            catch (Exception e)
            {
                _logger.Warn("Could not delete settings files", e);
            }
        }

        /**
         * Tests the writability of a specified directory.
         */
        public static bool IsFolderWritable(string directoryName)
        {
            _logger.Info("Checking whether folder is writable: " + directoryName);
            FileIOPermission permission;
            try
            {
                // A relative path is resolved against the current working directory; if that
                // fails, the demand below uses the path as given.
                directoryName = Path.GetFullPath(directoryName);
                _logger.Info("Full path: " + directoryName);
            }
            catch (Exception e)
            {
                _logger.Warn("Could not get full path of " + directoryName + ": " + e.Message);
            }
            // The result comes from a code-access write-permission demand for the path, with no
            // file created or written; an exception while building the permission is not caught
            // here.
            permission = new FileIOPermission(FileIOPermissionAccess.Write, directoryName);
            try
            {
                permission.Demand();
                return true;
            }
            catch (Exception e)
            {
                _logger.Warn("Folder is not writable: " + directoryName, e);
                return false;
            }
        }

        /**
         * Returns the AppDataPath
         */
        public string GetAppDataPath()
        {
            // This is the folder fixed at construction, which is the override directory when one
            // was set.
            return appDataFolder;
        }
    }
}
