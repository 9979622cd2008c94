using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

using log4net;

using MailAttachmentDownloader.ProcessMessages;
using OpenPop.Pop3;
using MailAttachmentDownloader;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.Exchange;
using MailAttachmentDownloader.OAuth;
using System.Collections.Concurrent;
using System.Threading;
using System.Security;
using Microsoft.Exchange.WebServices.Data;

namespace AutoAttachmentDownloader {
    /// <summary>
    /// Each instance resolves its data path once, in the constructor, so a later change to
    /// OVERRIDE_CONFIG_DIR does not move the folder of an existing instance.
    /// </summary>
    public class SettingsManager {
       
        private static readonly ILog m_log = LogManager.GetLogger(typeof(SettingsManager));
        public static string CONFIG_SERVICE_DIRECTORY_PREFIX = "MailAttachmentDownloaderService";
        public static string CONFIG_APP_DIRECTORY_PREFIX = "MailAttachmentDownloaderApp";
        /// <summary>
        /// When this is null the standard per-mode folder is used. It must be set before any
        /// SettingsManager is constructed, because the path is resolved at construction.
        /// </summary>
        public static string OVERRIDE_CONFIG_DIR = null;
        private string m_appDataPath;
        private ProcessMail m_processMessages;
        private bool m_runAsService;
        public LicenseData m_licenseData;
        private string m_productTitle;

        /// <summary>
        /// A null processMessages is replaced by a new ProcessMail. That way
        /// LoadAdvancedSearchSettings with useProcessMail and SaveAdvancedSearchSettings without
        /// settings always have an instance to call.
        /// </summary>
        public SettingsManager(ProcessMail processMessages, bool runAsService, string productTitle) {
            m_runAsService = runAsService;
            m_appDataPath = GetSettingsFolder(m_runAsService);
            if (processMessages == null) {
                processMessages = new ProcessMail();
            }
            m_processMessages = processMessages;
            m_productTitle = productTitle;
            m_log.Info("SettingsManager Constructor called:"
                            + " runAsService=" + runAsService.ToString() + ", AppDataPath = " + m_appDataPath + ", productTitle=" + m_productTitle);
        }

        /// <summary>
        /// Service mode uses CommonApplicationData, which all users share, and app mode uses the
        /// per-user roaming ApplicationData. A mode-specific subfolder is added to either one, so
        /// runAsService=false gives ApplicationData\MailAttachmentDownloaderApp.
        /// </summary>
        public static string GetSettingsFolder(bool runAsService) {

            string configDirPrefix = runAsService ? SettingsManager.CONFIG_SERVICE_DIRECTORY_PREFIX : SettingsManager.CONFIG_APP_DIRECTORY_PREFIX;
            string appPath = System.IO.Path.Combine(
                                runAsService ?
                                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData)
                                    : System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), configDirPrefix);

            // HACK: overriding path for debug
            if (OVERRIDE_CONFIG_DIR != null) {
                //copy dir if destination directory does not exist or is empty
                if (!Directory.Exists(appPath)) {
                    // The standard folder does not exist, so there is nothing to copy, and the
                    // override folder is only created.
                    Directory.CreateDirectory(OVERRIDE_CONFIG_DIR);
                }
                else if (!Directory.Exists(OVERRIDE_CONFIG_DIR) || !Directory.EnumerateFileSystemEntries(OVERRIDE_CONFIG_DIR).Any()) {
                    // The copy runs only when the override folder is missing or has no entries, so
                    // an override folder that already holds files keeps its contents.
                    try {
                        m_log.Info("Creating Override Directory =" + OVERRIDE_CONFIG_DIR);
                        FileHelper.DirectoryCopy(appPath, OVERRIDE_CONFIG_DIR, true);
                    } catch (Exception e) {
                        m_log.Error("Directory specified for override does not exist, could not create directory path by copying config =" + OVERRIDE_CONFIG_DIR);
                        // The error is rethrown after logging, so a failed copy also fails the
                        // constructor that called this method.
                        throw e;
                    }

                }
                m_log.Info("OVERRIDE!!AppDataPath = " + OVERRIDE_CONFIG_DIR);
                return OVERRIDE_CONFIG_DIR;
            }
            else {
                return appPath;
            }

        }

        /// <summary>
        /// Builds a throwaway manager titled "Tool" and reads the stored advanced settings without
        /// going through ProcessMail. The account must have a settings file that loads to a
        /// non-null object, because RootFolder is read from it directly.
        /// </summary>
        public static MailAttachmentDownloader.BaseTools.Folders.Folder GetFolderForAccount(string account, bool runAsService) {
            SettingsManager settingsManager = new SettingsManager(new ProcessMail(), runAsService, "Tool");
            var settings = settingsManager.LoadAdvancedSearchSettings(account, false);
            var rootFolder = (MailAttachmentDownloader.BaseTools.Folders.Folder) settings.RootFolder;
            return rootFolder;
        }

        public MailAttachmentDownloader.BaseTools.GlobalSearchSettings LoadGlobalSettings() {
            string filename = Path.Combine(m_appDataPath, MailAttachmentDownloader.BaseTools.GlobalSearchSettings.GetFilename());
            m_log.Debug("LoadGlobalSettings: Filename=" + filename);
            var globalSettings = MailAttachmentDownloader.BaseTools.GlobalSearchSettings.Load(filename);
            // Download history is on unless a loaded file explicitly stores false. For example, no
            // file gives true, a file with the value unset gives true, and a stored false gives
            // false.
            m_enableDownloadHistory = (globalSettings == null || !globalSettings.m_enableDownloadHistory.HasValue || globalSettings.m_enableDownloadHistory.Value);
            //set warning settings right away to make sure they start out with the right values
            if (globalSettings != null) {
                // Both warning flags are copied onto this instance so the properties match the
                // file. SaveGlobalSettings writes these properties back, not the values held in
                // the object.
                this.DoNotShowRuleActionWarning = globalSettings.m_doNotShowRuleActionWarning;
                this.DoNotShowRuleFilterWarning = globalSettings.m_doNotShowRuleFilterWarning;
            }
            return globalSettings;
        }

        /// <summary>
        /// The filename comes from the email address. With useProcessMail the load goes through the
        /// ProcessMail instance held by this manager; otherwise the static
        /// AdvancedSearchSettings.Load is used.
        /// </summary>
        public MailAttachmentDownloader.BaseTools.AdvancedSearchSettings LoadAdvancedSearchSettings(string emailAddress, bool useProcessMail) {
            string filename = Path.Combine(m_appDataPath, MailAttachmentDownloader.BaseTools.AdvancedSearchSettings.GetFilename(emailAddress));
            m_log.Debug("LoadAdvancedSearchSettings: filename=" + filename);
            var settings = useProcessMail ?
                            m_processMessages.Load(filename, false)
                            : MailAttachmentDownloader.BaseTools.AdvancedSearchSettings.Load(filename, false);
            m_log.Debug("LoadAdvancedSearchSettings: Returning data:" + (settings != null).ToString());
            return settings;
        }

        /// <summary>
        /// Keeps the input order. Each account triggers file loads and a password lookup through
        /// IsSmtpCapable, so the cost grows with the list.
        /// </summary>
        public List<string> GetSmtpCapableAccounts(List<string> accounts) {
            return accounts.FindAll(delegate (string account) {
                return IsSmtpCapable(account);
            });
        }

        /// <summary>
        /// An Exchange account counts as SMTP-capable whatever its SmtpEnabled value. Any other
        /// account needs loadable advanced settings, other settings and server settings with
        /// SmtpEnabled set. Any exception during loading gives false.
        /// </summary>
        public bool IsSmtpCapable(String account) {
            try {
                MailAttachmentDownloader.BaseTools.AdvancedSearchSettings searchSettings = LoadAdvancedSearchSettings(account, false);
                OtherSettings otherSettings = LoadOtherSettings(account);
                if (otherSettings != null && otherSettings.m_mailServerSettings.MailServerType == MailAttachmentDownloader.BaseTools.MailServerType.EXCHANGE) {
                    return true;
                }
                else if (searchSettings != null && otherSettings != null && otherSettings.m_mailServerSettings != null && otherSettings.m_mailServerSettings.SmtpEnabled) {
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Returns null when no other-settings file loads. Otherwise the returned object carries
        /// server settings filled in at run time: the password, product title, this manager and an
        /// empty Exchange cache.
        /// </summary>
        public OtherSettings LoadOtherSettings(string emailAddress) {
            string filename = Path.Combine(m_appDataPath, MailAttachmentDownloader.ProcessMessages.OtherSettings.GetFilename(emailAddress));
            m_log.Debug("LoadOtherSetting: " + filename);
            var otherSettings = MailAttachmentDownloader.ProcessMessages.OtherSettings.Load(filename);
            if (otherSettings != null) {

                if (otherSettings == null) {
                    throw new Exception("LoadOtherSettings: Could not load other settings:" + emailAddress);
                }
                m_log.Debug("LoadOtherSettings: Getting Password:" + emailAddress);
                // The password always comes from the credential store through LogonLogoffHelper,
                // and it replaces whatever Password the stored server settings had.
                System.Security.SecureString password = LogonLogoffHelper.GetPassword(emailAddress, m_runAsService);

                MailAttachmentDownloader.BaseTools.MailServerSettings mailServerSettings;
                if (otherSettings.m_mailServerSettings != null) {
                    mailServerSettings = otherSettings.m_mailServerSettings;
                    mailServerSettings.Password = password;
                }
                else {
                    // With no stored server settings, they are built from the known-provider table
                    // or the custom host fields. They are attached to otherSettings, so a later
                    // SaveOtherSettings persists them.
                    mailServerSettings = TryGetMailServerSettingsFromKnownEmail(emailAddress, password, otherSettings, this, m_productTitle);
                    otherSettings.m_mailServerSettings = mailServerSettings;
                }
                // A missing password is only logged here. GetValidatedMailServerSettings is where
                // a non-OAuth account without a password is rejected.
                if (mailServerSettings != null && mailServerSettings.IsPasswordNeeded()) {
                    if (password == null || password.Length == 0) {
                        m_log.Warn("LoadOtherSettings: Password is null or empty:" + emailAddress);
                    }
                }


                mailServerSettings.ProductTitle = m_productTitle;
                mailServerSettings.SettingsManager = this;
                m_log.Debug("mailServerSettings " + this + " " + mailServerSettings.SettingsManager.m_licenseData);
                // Each load gets a new, empty per-thread ExchangeService cache, so cached services
                // are not shared between separately loaded settings objects.
                mailServerSettings.CachedExchangeServiceByThreadInstance = new ConcurrentDictionary<Thread, ExchangeService>();
            }
            m_log.Debug("LoadAdvancedSearchSettings: Returning data:" + (otherSettings != null).ToString());
            return otherSettings;
        }

        /// <summary>
        /// If password is null because of first run, keep a copy of the passowrd and set
        /// it in mailServerSettings once it is built for easy retrieval later.
        /// </summary>
        /// <returns></returns>
        public static MailAttachmentDownloader.BaseTools.MailServerSettings TryGetMailServerSettingsFromKnownEmail(
                                                                                string emailAddress,                                                 
                                                                                System.Security.SecureString password,
                                                                                OtherSettings otherSettings,
                                                                                SettingsManager settingsManager,
                                                                                string productTitle) {                                
            // Picks the provider from the email address. OTHER means no entry in the known table,
            // and then the custom fields stored in otherSettings are used instead.
            MailAttachmentDownloader.BaseTools.KnownMailServer knownMailServer = MailAttachmentDownloader.BaseTools.KnownMailServerSettings.getMailServer(emailAddress);

            string host;
            string port;
            bool tls;
            string smtpHost="";
            int smtpPort=587;
            bool smtpTls=true;
            bool forceOAuth = false;
            MailAttachmentDownloader.BaseTools.MailServerType serverType;
            if (knownMailServer == MailAttachmentDownloader.BaseTools.KnownMailServer.OTHER) {
                // Only the custom-server branch needs otherSettings. A known provider can be built
                // even when otherSettings is null.
                if (otherSettings == null)
                    return null;
                host = otherSettings.m_customHost;
                port = otherSettings.m_customPort;
                tls = otherSettings.m_useTLS;
                forceOAuth = false;
                // Custom servers get no SMTP host, with port 587 and TLS on. The SMTP side has to
                // be configured elsewhere.
                smtpHost = "";
                smtpPort = 587;
                smtpTls = true;
                forceOAuth = false;
                if (otherSettings.m_imap)
                    serverType = MailAttachmentDownloader.BaseTools.MailServerType.IMAP;
                else
                    serverType = MailAttachmentDownloader.BaseTools.MailServerType.POP3;
            }
            else {
                // The known-provider table supplies both the incoming settings (host, port, TLS,
                // IMAP or POP3) and the SMTP host, port and TLS.
                var settings = MailAttachmentDownloader.BaseTools.KnownMailServerSettings.getSettings(knownMailServer);
                host = settings.host;
                port = settings.port;
                tls = settings.tls;
                smtpHost = settings.smtpHost;
                smtpPort = settings.smtpPort;
                smtpTls = settings.smtpTls;
                forceOAuth = false;
                if (settings.imap)
                    serverType = MailAttachmentDownloader.BaseTools.MailServerType.IMAP;
                else
                    serverType = MailAttachmentDownloader.BaseTools.MailServerType.POP3;
            }

            // The port is stored as a string and converted here. A non-numeric value throws
            // FormatException, and a value above 65535, such as "70000", throws OverflowException.
            var mailServerSettings = new MailAttachmentDownloader.BaseTools.MailServerSettings(host, Convert.ToUInt16(port), emailAddress, password, tls,
                                                                                    serverType, knownMailServer, true, null, productTitle, string.Empty,
                                                                                    string.Empty, false, null, forceOAuth, smtpHost, smtpPort, smtpTls, settingsManager, false);

            return mailServerSettings;
        }

        public bool SaveGlobalSettings(MailAttachmentDownloader.BaseTools.GlobalSearchSettings globalSettings) {
            // The flags held by this instance overwrite the ones in the passed object, so warning
            // choices made through the properties are the ones persisted.
            globalSettings.m_doNotShowRuleActionWarning = this.DoNotShowRuleActionWarning;
            globalSettings.m_doNotShowRuleFilterWarning = this.DoNotShowRuleFilterWarning;
            string globalSettingsPath = Path.Combine(m_appDataPath, MailAttachmentDownloader.BaseTools.GlobalSearchSettings.GetFilename());
            m_log.Debug("SaveGlobalSettings:" + globalSettingsPath);
            var s = MailAttachmentDownloader.BaseTools.GlobalSearchSettings.Save(globalSettings, globalSettingsPath);
            m_log.Debug("SaveGlobalSettings: Returning.  Data saved. ");
            return s;
        }

        internal bool IsRunAsService() {
            return m_runAsService;
        }

        /// <summary>
        /// With no settings passed, the current settings held by ProcessMail are saved. The method
        /// returns true whenever Save returns without throwing.
        /// </summary>
        public bool SaveAdvancedSearchSettings(string emailAddress,
                                        MailAttachmentDownloader.BaseTools.AdvancedSearchSettings settings = null) {
            string powerShellPath = Path.Combine(m_appDataPath, MailAttachmentDownloader.BaseTools.AdvancedSearchSettings.GetFilename(emailAddress));
            m_log.Debug("SaveAdvancedSearchSettings:" + powerShellPath);
            if (settings == null)
                settings = m_processMessages.getSettings();
            MailAttachmentDownloader.BaseTools.AdvancedSearchSettings.Save(powerShellPath, settings, false);
            m_log.Debug("SaveGlobalSettings: Returning.  Data saved. ");
            return true;
        }

        /// <summary>
        /// Persists the object as given, including any m_mailServerSettings that LoadOtherSettings
        /// attached when the file held none.
        /// </summary>
        public bool SaveOtherSettings(string emailAddress, OtherSettings settings) {
            string otherSettingsPath = Path.Combine(m_appDataPath, MailAttachmentDownloader.ProcessMessages.OtherSettings.GetFilename(emailAddress));
            m_log.Debug("SaveOtherSettings:" + otherSettingsPath);
            var s = MailAttachmentDownloader.ProcessMessages.OtherSettings.Save(settings, otherSettingsPath);
            m_log.Debug("SaveGlobalSettings: Returning.  Data saved. ");
            return s;
        }

        /// <summary>
        /// Stops at the first rule group whose non-empty OutputFolder fails IsFolderWritable and
        /// throws. Rule groups with a null or empty OutputFolder are not checked.
        /// </summary>
        public void ValidateGlobalSettings() {
            var globalSettings = LoadGlobalSettings();
            if (globalSettings == null || globalSettings.RuleGroups == null) {
                //No rulegroups so nothing to validate
                return;
            }
            m_log.Info("ValidateGlobalSettings: Validating global settings.       ");

            foreach (MailAttachmentDownloader.BaseTools.Rules.RuleGroup ruleGroup in globalSettings.RuleGroups) {
                if (ruleGroup.OutputFolder != null && ruleGroup.OutputFolder.Length > 0
                    && !IsFolderWritable(ruleGroup.OutputFolder)) {
                    throw new Exception("Output folder for ruleGroup is not writable:" + ruleGroup.OutputFolder);
                }
            }
        }

        /// <summary>
        /// The account counts as valid if a full logon succeeds. The helper is only used to log off
        /// again.
        /// </summary>
        public void ValidateEmailAddress(string emailAddress) {
            m_log.Info("ValidateEmailAddress: Validating email address.       ");
            LogonLogoffHelper logonLogoffHelper = null;
            try {
                logonLogoffHelper = getLogonLogoffHelper(emailAddress);
            }
            catch (Exception e) {
                m_log.Error("GetFolders:    Exception", e);
                throw new Exception("Cannot login to email:" + emailAddress + ": " + e.Message);
            }
            finally {
                // Errors during logoff are swallowed so they cannot replace the result of the
                // logon check.
                try {
                    if (logonLogoffHelper != null) {
                        logonLogoffHelper.Logoff();
                    }
                }
                catch (Exception) { }
            }
            m_log.Info("ValidateEmailAddress: Done");
        }

        public Dictionary<string, MailAttachmentDownloader.BaseTools.Folders.Folder> GetFolders(string emailAddress, bool includeSelectable) {
            m_log.Info("GetFolders: ");
            LogonLogoffHelper logonLogoffHelper = null;
            try {
                logonLogoffHelper = getLogonLogoffHelper(emailAddress);
                // The returned session object can be the POP3, IMAP or Exchange protocol type, and
                // the type checks below choose the branch.
                MailAttachmentDownloader.BaseTools.Base baseProtocol = logonLogoffHelper.GetImapSession();
                MailAttachmentDownloader.BaseTools.BaseState baseState = null;
                try {
                    //try to get existing basestate
                    var settings = LoadAdvancedSearchSettings(emailAddress, false);

                    // A stored base state is reused when there is one; a failure to read it only
                    // falls back to a new state.
                    if (settings != null && settings.m_baseState != null) {
                        baseState = settings.m_baseState;
                    }
                }
                catch (Exception e) {
                    //if we cannot, we will just create new one.
                    m_log.Warn("GetFolders: Could not determine existing basestate.  Will just create new one", e);
                }
                if (baseState == null) {
                    baseState = baseProtocol.GetNewState();
                }


                // POP3 exposes only the inbox, so folder listing is rejected. The catch below
                // wraps this message into the general error.
                if (baseProtocol.GetType() == typeof(OpenPOP.Pop3)) {
                    throw new Exception("POP3 does not support folders, only inbox");
                }
                else if (baseProtocol.GetType() == typeof(Alredor.Utils.Imap.Imap)
                    && ((Alredor.Utils.Imap.Imap)(object)baseProtocol).ListFolders(ref baseState, null)
                    || baseProtocol.GetType() == typeof(MailAttachmentDownloader.Exchange.Exchange)
                    && ((MailAttachmentDownloader.Exchange.Exchange)(object)baseProtocol).GetFolders(ref baseState)) {
                    // Reached only when the session is IMAP and ListFolders succeeded, or Exchange
                    // and GetFolders succeeded. Because && binds tighter than ||, a listing that
                    // returns false ends in the unsupported-address exception.
                    var folders = new Dictionary<string, MailAttachmentDownloader.BaseTools.Folders.Folder>();
                    MailAttachmentDownloader.BaseTools.Folders.Folder rootFolder = baseState.m_folders;
                    // Walks the folder tree depth-first from the root with an explicit stack
                    // instead of recursion.
                    Stack<MailAttachmentDownloader.BaseTools.Folders.Folder> stack
                        = new Stack<MailAttachmentDownloader.BaseTools.Folders.Folder>();
                    stack.Push(rootFolder);
                    while (stack.Count > 0) {
                        MailAttachmentDownloader.BaseTools.Folders.Folder folder = stack.Pop();
                        // When includeSelectable is false, folders marked NoSelect are left out of
                        // the result, but their children are still walked and can be included.
                        if (includeSelectable || folder.NoSelect == false) {
                            // Keys are full paths. When two folders share a path, the one popped
                            // first is kept and later ones are only logged.
                            if (!folders.ContainsKey(folder.GetFullPath())) {
                                folders.Add(folder.GetFullPath(), folder);
                            }
                            else {
                                m_log.Warn("GetFolders: Ignoring Folder.  More than one folder with same name.  folder=" + folder.GetFullPath());
                            }
                        }

                        // Children are pushed in GetFolders order, so they are popped and visited
                        // in reverse of that order.
                        foreach (var subFolder in folder.GetFolders()) {
                            stack.Push(folder.GetChildFolder(subFolder));
                        }
                    }
                    return folders;
                }
                else {
                    throw new Exception("GetFolders: provided email address is not supported by application yet.");
                }
            }
            catch (Exception e) {
                m_log.Error("GetFolders:    Exception", e);
                throw new Exception("Cannot get folders for email:" + emailAddress + ": " + e.Message);
            }
            finally {
                // Logoff runs on success and on failure, and its own errors are swallowed so they
                // do not hide the thrown exception or the returned dictionary.
                try {
                    if (logonLogoffHelper != null) {
                        logonLogoffHelper.Logoff();
                    }
                }
                catch (Exception) { }
                m_log.Info("GetFolders: Done");
            }
        }

        /// <summary>
        /// Checks run in this order: the advanced settings must exist, a non-empty output directory
        /// must be writable, the other settings must load, and a non-OAuth account must have a
        /// password. Only then are the OAuth client specs assigned.
        /// </summary>
        public MailAttachmentDownloader.BaseTools.MailServerSettings GetValidatedMailServerSettings(string emailAddress) {
            try {
                MailAttachmentDownloader.BaseTools.AdvancedSearchSettings advancedSettings = LoadAdvancedSearchSettings(emailAddress, false);
                if (advancedSettings == null) {
                    throw new Exception("AdvancedSettings not found for this email address:" + emailAddress);
                }
                m_log.Debug("GetValidatedMailServerSettings: Obtained search settings:" + emailAddress);

                if (advancedSettings.SaveAttachmentsInDirectory != null
                        && advancedSettings.SaveAttachmentsInDirectory.Length > 0
                        && !IsFolderWritable(advancedSettings.SaveAttachmentsInDirectory)) {
                    throw new Exception("Output directory is not writable:" + advancedSettings.SaveAttachmentsInDirectory);
                }

                OtherSettings otherSettings = LoadOtherSettings(emailAddress);
                if (otherSettings == null) {
                    throw new Exception("LoadOtherSettings: Could not load other settings:" + emailAddress);
                }
                m_log.Debug("LoadOtherSettings: Getting Password:" + emailAddress);

                // The password is read again from the credential store here, separately from the
                // lookup inside LoadOtherSettings.
                System.Security.SecureString password = LogonLogoffHelper.GetPassword(emailAddress, m_runAsService);
                if (otherSettings != null && otherSettings.m_mailServerSettings != null && !otherSettings.m_mailServerSettings.UsesOAuth()) {
                    if (password == null || password.Length == 0) {
                        throw new Exception("GetValidatedMailServerSettings: BasicAuthentication requires password and one was not provided. username=" + emailAddress);
                    }
                }

                MailAttachmentDownloader.BaseTools.MailServerSettings mailServerSettings
                            = otherSettings.m_mailServerSettings;

                if (advancedSettings.usesOAuthPassword) {
                    m_log.Info(emailAddress + ": USES OAUTH Password!! " + advancedSettings.usesOAuthPassword);
                }
                // The specs are reassigned on every call: Gmail-type specs when the advanced
                // settings use an OAuth password and the host is Gmail, otherwise null.
                mailServerSettings.OAuthClientSpecs = discoverOAuthClientSpecs(advancedSettings.usesOAuthPassword, mailServerSettings.Host, mailServerSettings.SmtpEnabled);

                if (mailServerSettings.OAuthClientSpecs != null) {
                    m_log.Info(emailAddress + ": USES OAUTH Client Specs!! " + (mailServerSettings.OAuthClientSpecs != null));
                }

                m_log.Info("GetValidatedMailServerSettings: Returning successfully for:" + emailAddress);
                return mailServerSettings;
            } catch (Exception e) {
                m_log.Warn("GetValidatedMailServerSettings: Failed: " + emailAddress + " : " + e.Message);
                throw e;
            }

        }

        /// <summary>
        /// On success the caller owns the logged-on helper and must call Logoff, as GetFolders and
        /// ValidateEmailAddress do in their finally blocks.
        /// </summary>
        public LogonLogoffHelper getLogonLogoffHelper(string emailAddress) {
            m_log.Info("GetLogonLogoffHelper: " + emailAddress);
            LogonLogoffHelper logonLogoffHelper = new LogonLogoffHelper();
            try {
                MailAttachmentDownloader.BaseTools.MailServerSettings mailServerSettings = GetValidatedMailServerSettings(emailAddress);
                logonLogoffHelper.Logon(mailServerSettings, false, true);
                if (!logonLogoffHelper.isLoggedOn()) {
                    throw new Exception("GetLogonLogoffHelper: Unexpectedly, login returned, but we are not logged in");
                }
                return logonLogoffHelper;
            }
            catch (Exception e) {
                // On any failure a helper that did get logged on is logged off before the wrapped
                // exception is thrown, so no session is left open.
                try {
                    if (logonLogoffHelper != null && logonLogoffHelper.isLoggedOn()) {
                        logonLogoffHelper.Logoff();
                    }
                }
                catch (Exception) { }
                m_log.Error("GetFolders:    Exception", e);
                throw new Exception("Cannot login to email:" + emailAddress + ": " + e.Message);
            }
        }

        public static OAuthClientSpecs discoverOAuthClientSpecs(bool usesOAuthPassword, String host, bool smtpEnabled) {
            return discoverOAuthClientSpecs(false, usesOAuthPassword, host, smtpEnabled);
        }
        /// <summary>
        /// The override flag makes usesOAuthPassword irrelevant. For example, (false, true,
        /// "imap.gmail.com", true) gives GMailOAuthClientSpecs(true), (false, false,
        /// "imap.gmail.com", true) gives null, and any host without "gmail" gives null.
        /// </summary>
        public static OAuthClientSpecs discoverOAuthClientSpecs(bool overrideAuthPasswordSetting, bool usesOAuthPassword, String host, bool smtpEnabled) {
            if (!overrideAuthPasswordSetting && !usesOAuthPassword)
                return null;
            if (isHostGmail(host))
                return new GMailOAuthClientSpecs(smtpEnabled);
            return null;
        }

        public static OAuthClientSpecs discoverOAuthClientSpecsForSettings(MailAttachmentDownloader.BaseTools.MailServerSettings settings, bool canUserInteract, bool usesOAuthPassword) {
            // canUserInteract is passed in the override position, so true gives Gmail specs for a
            // Gmail host even when usesOAuthPassword is false. Null settings give null.
            return settings == null ? null : discoverOAuthClientSpecs(canUserInteract, usesOAuthPassword, settings.Host, settings.SmtpEnabled);
        }

        public static bool isHostGmail(string host) {
            // The match ignores case and looks for a substring, so "IMAP.GMAIL.COM" matches, as
            // does any host containing "gmail" anywhere.
            return host != null && host.ToLowerInvariant().Contains("gmail");
        }

        public List<string> LoadUsernames() {
            string configDirPrefix = m_runAsService ? SettingsManager.CONFIG_SERVICE_DIRECTORY_PREFIX : SettingsManager.CONFIG_APP_DIRECTORY_PREFIX;
            var settings = new List<string>();
            string oldFilePath = null;
            string newFilePath = null;
            try {
                // The older LocalApplicationData location is only a source for migration, and it
                // is ignored when it does not exist.
                oldFilePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), configDirPrefix);
                if (!Directory.Exists(oldFilePath)) {
                    oldFilePath = null;
                }
            }
            catch (Exception e) {
                m_log.Error("LoadUsernames: Failed to get old file path=" + oldFilePath, e);
                oldFilePath = null;
            }
            m_log.Debug("LoadUsernames OldFilePath=" + oldFilePath);
            try {
                newFilePath = m_appDataPath;
                m_log.Debug("LoadUsernames NewFilePath=" + m_appDataPath);
                //create directory if it does not exist
                if (!Directory.Exists(m_appDataPath)) {
                    m_log.Debug("LoadUsernames: Creating new file directory because it does not exist=" + m_appDataPath);
                    Directory.CreateDirectory(m_appDataPath);
                    if (oldFilePath != null) {
                        m_log.Debug("LoadUsernames: Copying files from old filepath to new");
                        // Directory.GetFiles is not recursive, so only top-level files are copied.
                        // The new folder was just created, so File.Copy without overwrite finds no
                        // existing targets.
                        string[] oldFilePaths = Directory.GetFiles(oldFilePath);
                        //copy any previous settings to new location
                        foreach (string oldFile in oldFilePaths) {
                            File.Copy(oldFile, System.IO.Path.Combine(m_appDataPath, System.IO.Path.GetFileName(oldFile)));
                            m_log.Debug("LoadUsernames: Copying file:" + oldFile);
                        }
                        m_log.Debug("LoadUsernames: Done copying");
                    }
                }
            }
            catch (Exception e) {
                // A failure to resolve or create the folder gives an empty list rather than an
                // exception.
                m_log.Error("LoadUsernames: Failed loading directory (returning empty list):" + m_appDataPath, e);
                return settings;
            }
            // Only entries whose names start with the advanced-settings prefix are read as
            // accounts, and other-settings files are ignored.
            string[] filePaths = Directory.GetFileSystemEntries(newFilePath, MailAttachmentDownloader.BaseTools.AdvancedSearchSettings.getFilenamePrefix() + "*");
            foreach (string filePath in filePaths) {
                try {
                    // The name is cut at the first occurrence of the prefix, then its first nine
                    // characters are dropped and the extension after the last dot is removed.
                    string s = filePath.Substring(filePath.IndexOf(MailAttachmentDownloader.BaseTools.AdvancedSearchSettings.getFilenamePrefix()));
                    s = s.Substring(9);
                    // A name with no dot makes LastIndexOf return -1. Substring then throws
                    // ArgumentOutOfRangeException, which the per-file catch logs, and only that
                    // entry is skipped.
                    s = s.Substring(0, s.LastIndexOf('.'));
                    // The slash tokens from FileHelper are turned back into slashes. The names
                    // returned here are what the Load and Save methods pass to GetFilename, so this
                    // mapping has to stay in step with how GetFilename encodes them.
                    s = s.Replace(FileHelper.FW_SLASH, "/");
                    s = s.Replace(FileHelper.BW_SLASH, "\\");
                    settings.Add(s);
                    m_log.Debug("LoadUsernames Found account=" + s);
                }
                catch (Exception e) {
                    m_log.Error("LoadUsernames Failed for settings file=" + filePath, e);
                }
            }
            return settings;
        }

        /// <summary>
        /// The credential deletion and the file deletion fail independently, so a credential error
        /// still lets the files be removed. File.Delete does nothing for a file that is missing.
        /// </summary>
        public void ForgetAccount(string account) {
            try {
                LogonLogoffHelper.DeleteCredentials(account, m_runAsService);
            }
            catch (Exception e) {
                m_log.Error("DeleteSettings:  Failed to delete account secure credentials for email address " + account, e);
            }
            try {
                File.Delete(Path.Combine(m_appDataPath, MailAttachmentDownloader.BaseTools.AdvancedSearchSettings.GetFilename(account)));
                // Both deletes share one try, so if the first one throws, the other-settings file
                // is left in place.
                File.Delete(Path.Combine(m_appDataPath, MailAttachmentDownloader.ProcessMessages.OtherSettings.GetFilename(account)));
            }
            catch (Exception e) {
                m_log.Warn("DeleteSettings: Failed to delete settings: ", e);
            }
        }

        /// <summary>
        /// Unlike ForgetAccount, exceptions from the credential store reach the caller, and the
        /// settings files are left in place.
        /// </summary>
        public void DeleteCachedCredentials(string account) {
            LogonLogoffHelper.DeleteCredentials(account, m_runAsService);
        }

        /// <summary>
        /// What the rule editor copied, kept for the next editor this program opens.
        /// </summary>
        public MailAttachmentDownloader.BaseTools.Rules.Actions.DownloadAction CopiedDownloadAction;
        public MailAttachmentDownloader.BaseTools.Rules.EMailRule CopiedEMailRule;
        public MailAttachmentDownloader.BaseTools.Extractions.Extraction CopiedExtraction;

        /// <summary>
        /// "SaveToFolder" reads "Save To Folder".
        /// </summary>
        public static string SplitCamelCase(string text) {
            // Inserts a space only where a lowercase letter or digit is followed by a capital, so
            // "Rule2Action" becomes "Rule2 Action" while "HTMLFile" stays unchanged. Null text
            // throws ArgumentNullException.
            return System.Text.RegularExpressions.Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])", " ");
        }

        public static bool IsFolderWritable(string directoryName) {
            m_log.Debug("IsFolderWritable: Directory=" + directoryName);
            try {
                // Relative paths are resolved against the process's current directory. If
                // resolving fails, the raw string is used for the permission check.
                directoryName = System.IO.Path.GetFullPath(directoryName);
                m_log.Debug("IsFolderWritable: DirectoryName=" + directoryName);
            }
            catch (Exception e) {
                m_log.Warn("IsFolderWritable: Failed GetFullPath, will try directory name exactly: directoryName=" + directoryName + ": " + e.Message);
            }
            // The permission object is built outside the try, so an exception thrown while
            // constructing it reaches the caller instead of returning false.
            System.Security.Permissions.FileIOPermission permission = new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.Write,
                                                                        directoryName);
            try {
                // Returns true when Demand throws nothing. Any exception from Demand gives false
                // and a warning in the log.
                permission.Demand();
                return true;
            }
            catch (Exception e) {
                m_log.Warn("IsFolderWritable: " + directoryName, e);
                return false;
            }
        }

        #region Warning Suppression Members
        /// <summary>
        /// Set only by LoadGlobalSettings in this class, and false until the global settings are
        /// loaded.
        /// </summary>
        public bool m_enableDownloadHistory;
        private bool m_doNotShowRuleFilterWarning = false;
        private bool m_doNotShowRuleActionWarning = false;
        /// <summary>
        /// Persisted through the global settings: filled by LoadGlobalSettings and written out by
        /// SaveGlobalSettings.
        /// </summary>
        public bool DoNotShowRuleFilterWarning {
            get {
                return m_doNotShowRuleFilterWarning;
            }
            set {
                m_doNotShowRuleFilterWarning = value;
            }
        }
        public bool DoNotShowRuleActionWarning {
            get {
                return m_doNotShowRuleActionWarning;
            }
            set {
                m_doNotShowRuleActionWarning = value;
            }
        }

        #endregion
        /// <summary>
        /// Returns the folder fixed at construction, which is the override folder when one was set
        /// at that time.
        /// </summary>
        public string GetAppDataPath() {
            return m_appDataPath;
        }

        public void SetSmtpFactory(MailAttachmentDownloader.BaseTools.MailServerSettings mailServerSettings) {
        }

    }
}
