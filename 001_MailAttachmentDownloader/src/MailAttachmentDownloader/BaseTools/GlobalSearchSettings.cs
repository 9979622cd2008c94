/*
 * Holds the settings that apply across all accounts (rule groups, accounts to process, database
 * configuration, schedule values, a date range and display flags) and keeps them in a binary file.
 * Save writes an int version and then the object. Load reads the two back in the same order, after
 * first passing the file name through SettingMigrationUtil.LoadMigratedSettings. It also installs
 * a nested binder that rewrites type names found in the stream before they are resolved. Both
 * methods log and swallow IO and serialization errors, reporting them as false or a null result.
 */
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Database;
using MailAttachmentDownloader.Utils;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace MailAttachmentDownloader.BaseTools
{
    [Serializable]
    public class GlobalSearchSettings
    {
        private List<String> m_multipleAccountsToProcess = new List<String>();

        private List<RuleGroup> m_listOfRules = new List<RuleGroup>();

        //The following are message action parameters that will override the connection
        //alerting whether new messages should be checked and whether image related information
        //should be transferred inline or treated as an attachment
        public int m_scheduleDownload = -1;
        public int m_serviceDurationSchedule = -1;

        public int globalRunCount = 0;

        private DatabaseConfig m_dbConfig = new DatabaseConfig();

        public string m_serviceAccount = null;

        // Rule Date Ranges
        public DateTime m_rulesStartDate = DateTime.MinValue; // Download emails after this date
        /// <summary>
        /// Both ends of the range start at DateTime.MinValue until something sets them.
        /// </summary>
        public DateTime m_rulesEndDate = DateTime.MinValue;   // Download emails before this date

        //enable/disable download history
        public Boolean? m_enableDownloadHistory = null;

        //disable warnings
        public Boolean m_doNotShowRuleFilterWarning = false;
        public Boolean m_doNotShowRuleActionWarning = false;

        //Once settings are upgraded
        public Boolean m_sysTrayApp = false;
        public Boolean m_baloonTips = false;

        /// <summary>
        /// These three fields have no initializer and the constructor does not set them, so a new
        /// instance starts with false, false and null.
        /// </summary>
        public bool lookInsideNestedAttachments;
        public bool skipValidation;
        public string bugsnagKey;

        /// <summary>
        /// Stores the passed lists and config by reference, replacing the field initializers. A
        /// null argument therefore leaves that field null, and later changes to the caller's lists
        /// show up here.
        /// </summary>
        public GlobalSearchSettings(List<RuleGroup> ruleGroups
            , List<String> selectedAccounts, DatabaseConfig dbConfig, bool? ruleGroupsEnabled)
        {
            this.m_listOfRules = ruleGroups;
            this.m_multipleAccountsToProcess = selectedAccounts;
            this.m_dbConfig = dbConfig;
            this.RuleGroupsEnabled = ruleGroupsEnabled;
        }

        public Boolean? RuleGroupsEnabled = null;
        /// <summary>
        /// Returns false whatever RuleGroupsEnabled holds.
        /// </summary>
        public bool AreRuleGroupsEnabled()
        {
            // Disable RuleGroups for future releases
            return false;
        }

        public void setAccounts(List<String> accounts)
        {
            m_multipleAccountsToProcess = accounts;
        }

        public List<String> getAccounts()
        {
            return m_multipleAccountsToProcess;
        }

        public DatabaseConfig getDbConfig()
        {
            return m_dbConfig;
        }

        public List<RuleGroup> RuleGroups
        {
            set
            {
                this.m_listOfRules = value;
            }
            get
            {
                return this.m_listOfRules;
            }
        }

        public bool? OverrideCheckInNewMessages
        {
            get;
            set;
        }

        public bool OverrideInlineContent
        {
            get;
            set;
        }

        /// <summary>
        /// Save writes this int ahead of the settings object, so Load has to read an int first to
        /// reach the object.
        /// </summary>
        private static int globalFileVersion = 1;

        /// <summary>
        /// Returns only a file name with no directory part.
        /// </summary>
        public static string GetFilename()
        {
            return "GlobalSearchSettings.dat";
        }

        public static bool Save(GlobalSearchSettings settings, String fileName)
        {
            Stream stream = null;
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // FileMode.Create replaces any existing file at this path.
                stream = new FileStream(fileName,
                    FileMode.Create, FileAccess.Write, FileShare.None);

                //stream the version number first, so that the loader can tell which version to expect
                formatter.Serialize(stream, GlobalSearchSettings.globalFileVersion);
                //stream the class
                formatter.Serialize(stream, settings);
                // Reached only after both the version and the object are written. A caught IO or
                // serialization error falls through to return false, and any other exception
                // propagates once the finally block has closed the stream.
                return true;

            }
            catch (IOException ex)
            {
                BaseSearchSettings.logger.Error("Error writing settings", ex);
            }
            catch (SerializationException ex)
            {
                BaseSearchSettings.logger.Error("Error writing settings", ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return false;
        }

        public static GlobalSearchSettings Load(String fileName)
        {
            Stream stream = null;
            GlobalSearchSettings settings = null;
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // With this binder installed, every type name read from the stream goes through
                // BindToType.
                formatter.Binder = new SerializationBinder();
                // The file opened is the path LoadMigratedSettings returns, which need not be the
                // argument.
                fileName = SettingMigrationUtil.LoadMigratedSettings(fileName);

                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);

                //read the serialized version of the class and instantiate it
                int version = (int)formatter.Deserialize(stream);
                // The version must be read first because Save wrote it before the object.
                settings = (GlobalSearchSettings)formatter.Deserialize(stream);
            }
            catch (IOException ex)
            {
                BaseSearchSettings.logger.Error("Error reading settings", ex);
            }
            catch (SerializationException ex)
            {
                BaseSearchSettings.logger.Error("Error reading settings", ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            // Null when a caught IO or serialization error occurred; other exception types
            // propagate.
            return settings;
        }

        private sealed class SerializationBinder : System.Runtime.Serialization.SerializationBinder
        {
            public static readonly ILog logger = LogManager.GetLogger(typeof(SerializationBinder));

            Dictionary<String, String> loadedTypes = new Dictionary<string, string>();

            /// <summary>
            /// Defers to the base, so writing keeps the default names and only reading is remapped.
            /// </summary>
            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                base.BindToName(serializedType, out assemblyName, out typeName);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // A name containing "MailAttachmentDownloader" and "DownloaderApi))" but not
                // "DownloaderPluginAPI" has that text swapped for "DownloaderPluginAPI". Any other
                // name containing it, and not "UploaderSDK", gets "UploaderSDK" instead, so
                // "MailAttachmentDownloader.BaseTools.Folders.Folder" becomes
                // "UploaderSDK.BaseTools.Folders.Folder". Replace changes every occurrence,
                // including those inside generic arguments.
                if (typeName.Contains("MailAttachmentDownloader") && typeName.Contains("DownloaderApi))")
                    && !typeName.Contains("DownloaderPluginAPI"))
                {
                    typeName = typeName.Replace("MailAttachmentDownloader", "DownloaderPluginAPI");
                }
                else if (typeName.Contains("MailAttachmentDownloader") && !typeName.Contains("UploaderSDK"))
                {
                    typeName = typeName.Replace("MailAttachmentDownloader", "UploaderSDK");
                }
                // The assembly name is passed through unchanged. Type.GetType returns null when
                // the combined name cannot be resolved.
                return System.Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            }
        }
    }
}
