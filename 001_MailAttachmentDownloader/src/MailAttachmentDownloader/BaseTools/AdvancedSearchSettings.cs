using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using MailAttachmentDownloaderApi;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.Database;
using MailAttachmentDownloader.BaseTools.Rules;
using System.Runtime.Serialization.Formatters.Binary;
using MailAttachmentDownloader.Properties;
using MailAttachmentDownloader.Utils;

namespace MailAttachmentDownloader.BaseTools
{
    /// <summary>
    /// This class stores the search settings that are used to find
    /// mail and download attachments.
    /// </summary>
    [Serializable]
    public class AdvancedSearchSettings : BaseSearchSettings, IMailSearchSettings
    {
        #region Old fields, May be needed for backward compatability with old serialized settings
        public bool? RuleGroupsEnabled = null;// Used for old serialized settings.
        #endregion

        #region Search models
        [NonSerializedAttribute]
        private List<RuleGroup> m_ruleGroups = new List<RuleGroup>();
        [NonSerializedAttribute]
        private List<String> m_selectedAccounts = new List<string>();
        public DateTime RuleGroupStartDate = DateTime.MinValue;
        public DateTime RuleGroupEndDate = DateTime.MinValue;
        private string[] m_mailSettings = new string[10];
        [NonSerializedAttribute]
        private DatabaseConfig m_dbConfig = new DatabaseConfig();
        #endregion

        private static int m_saveCount = 1; //used to determine type/order 

        public AdvancedSearchSettings()
        {
        }

        public string[] MailSearchHeaderSettings
        {
            get
            {
                return m_mailSettings;
            }
            set
            {
                m_mailSettings = value;
            }
        }

        /// <summary>
        /// Advanced rules.
        /// </summary>
        public List<RuleGroup> RuleGroups
        {
            get
            {
                if (m_ruleGroups == null) { m_ruleGroups = new List<RuleGroup>(); }
                return m_ruleGroups;
            }
            set
            {
                m_ruleGroups = value;
            }
        }

        // True if one of the rule groups require a search of the body
        public bool requiresSearchBody()
        {
            if (AreRuleGroupsEnabled())
            {
                foreach (RuleGroup ruleGroup in RuleGroups)
                {
                    if (!ruleGroup.DisableRuleGroup && ruleGroup.requiresSearchBody())
                    {
                        return true;
                    }
                } 
            }
            return false;
        }


        /// <summary>
        /// The Selected accounts for search mail .
        /// </summary>
        public List<String> SelectedAccounts
        {
            get
            {
                if (m_selectedAccounts == null) { m_selectedAccounts = new List<string>(); }
                return m_selectedAccounts;
            }
            set
            {
                m_selectedAccounts = value;
            }
        }

        public DatabaseConfig DbConfig
        {
            get
            {
                if (m_dbConfig == null) { m_dbConfig = new DatabaseConfig(); }
                return m_dbConfig;
            }
            set
            {
                m_dbConfig = value;
            }
        }

        public void ClearRuleGroups()
        {
            if (RuleGroups != null)
            {
                RuleGroups.Clear();
            }

            RuleGroupStartDate = DateTime.MinValue;
            RuleGroupEndDate = DateTime.MinValue;
        }

        // Path to the settings file .eg. settings.xml. 
        public static AdvancedSearchSettings Load(String fileName, Boolean throwException)
        {
            Stream stream = null;
            AdvancedSearchSettings searchSettings = null;
            try
            {
                //first check if settings has been migrated
                BinaryFormatter bf = new BinaryFormatter();
                fileName = SettingMigrationUtil.LoadMigratedSettings(fileName);
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                //un-serialize the version first to determine types of next
                int version = (int)bf.Deserialize(stream);
                //un-serialize the settings
                searchSettings = (AdvancedSearchSettings)bf.Deserialize(stream);
            }
            catch (Exception e)
            {
                logger.Error(Resources.SearchSettings_Load_Adv + fileName, e);
                if (throwException)
                {
                    throw;
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return searchSettings;
        }

        public static void Save(String fileName, AdvancedSearchSettings settings, Boolean throwException)
        {
            Stream stream = null;
            try
            {
                BinaryFormatter bf = new BinaryFormatter();

                stream = new FileStream(fileName, FileMode.Create, System.IO.FileAccess.Write, FileShare.None);

                //serialize the version first so we know types of next ;)
                bf.Serialize(stream, m_saveCount);

                //serialize the settings
                bf.Serialize(stream, settings);
            }
            catch (System.Exception e)
            {
                if (throwException)
                {
                    throw;
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Start of every account's settings file name; LoadUsernames takes it as 9 characters.
        /// </summary>
        private const string m_settingsFile = "settings_";

        public static string getFilenamePrefix()
        {
            return m_settingsFile;
        }

        public static string GetFilename(string emailAddress)
        {
            return m_settingsFile + FileHelper.GetSaveableAccountName(emailAddress) + Resources.SearchSettings_GetFilename__settings__xml;
        }

        /*
         * Returns if ruleGroups are enabled in user's settings
        */
        public bool AreRuleGroupsEnabled()
        {
            // [1.6] In earlier version rule groups were disabled by default and setting was saved as ruleGroupsEnabled. Since Sep 18th 2018 they are always enabled.
            return true;
        }

    }

}
