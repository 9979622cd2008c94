/*
 * Holds one account's settings as public fields and stores them to a file with BinaryFormatter.
 * Save writes a version number followed by the settings object. Load reads both back in that same
 * order from the path returned by the migration helper, and accepts only the types its nested
 * binder allows. IO and serialization failures are logged and turn into false from Save or null
 * from Load. GetFilename builds the per-account file name that callers pass to both methods.
 */
namespace MailAttachmentDownloader.ProcessMessages
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using BaseTools;
    using log4net;
    using MailAttachmentDownloader.Utils;

    /// <summary>
    /// BinaryFormatter needs this attribute, and every instance field it writes, including the
    /// MailServerSettings object, must itself be serializable. The static logger is not written.
    /// </summary>
    [Serializable]
    public class OtherSettings
    {
        public static readonly ILog logger = LogManager.GetLogger(typeof(OtherSettings));
        /// <summary>
        /// Written ahead of every settings object. Load reads it back to move the stream past it.
        /// </summary>
        private static readonly int serializationVersion = 1;
        public bool m_useDefaultSearchSettings;
        public string m_customHost;
        public string m_customPort;
        public bool m_useTLS;
        public bool m_imap;
        public bool m_checkInNewMessages;
        public int m_numberOfTimesDownloaded = 0;
        public bool m_sysTrayApp;
        public bool m_baloonTips;

        public MailServerSettings m_mailServerSettings;

        public int m_scheduleDownload = -1;


        public OtherSettings()
        {
        }

        /// <summary>
        /// Given a settings as an argument, this function serializes the object to 
        /// the given file.
        /// </summary>
        public static bool Save(OtherSettings settings,
                                      string fileName)
        {
            System.IO.Stream stream = null;

            try
            {
                // Save and Load must write and read in the same order: the version int first, then
                // the settings.
                System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();

                // Open file for writing
                stream = new FileStream(fileName, FileMode.Create,
                                            FileAccess.Write, FileShare.None);

                // Store the version before the settings
                formatter.Serialize(stream, serializationVersion);
                // FileMode.Create replaces any existing file. A failure here can therefore leave a
                // file that holds only the version.
                formatter.Serialize(stream, settings);
                return true;
            }
            catch (IOException e)
            {
                // Only IOException and SerializationException are caught. Other exceptions, such
                // as UnauthorizedAccessException, reach the caller after the finally block runs.
                logger.Error("Error saving settings", e);
            }
            catch (SerializationException e)
            {
                logger.Error("Error saving settings", e);
            }
            finally
            {
                // The stream is closed on every path, including the successful return.
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// This method reads the file specified as serialized data and 
        /// converts into an instance of this class.
        /// </summary>
        public static OtherSettings Load(string fileName)
        {
            System.IO.Stream stream = null;
            OtherSettings settings = null;
            try
            {

                System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();
                // The binder is asked to approve every type named in the file before any object of
                // that type is created.
                formatter.Binder = new SettingsBinder();
                // The file opened is the one whose path the migration helper returns, which may
                // differ from the name passed in.
                fileName = SettingMigrationUtil.LoadMigratedSettings(fileName);
                stream = new FileStream(fileName, FileMode.Open,
                                            FileAccess.Read, FileShare.None);
                // Read past the version of the options file format
                int version = (int)formatter.Deserialize(stream);
                // A missing file throws FileNotFoundException, which is an IOException, so Load
                // logs it and returns null instead of throwing.
                settings = (OtherSettings)formatter.Deserialize(stream);
            }
            catch (IOException e)
            {
                logger.Error("Error reading settings from " + fileName, e);
            }
            catch (SerializationException e)
            {
                logger.Error("Error reading settings from " + fileName, e);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            // Null whenever reading failed; callers must check for it.
            return settings;
        }

        public static String GetFilename(String emailAddress)
        {
            // The file name is "settings", then the account name as made saveable by FileHelper,
            // then ".dat".
            return "settings" + FileHelper.GetSaveableAccountName(emailAddress) + ".dat";
        }

        /// <summary>
        /// Restricts the types that may be read from a settings file.
        /// </summary>
        private sealed class SettingsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The full assembly display name is reduced to its simple name, so only the name
                // is checked and version or key parts are ignored.
                string shortName = new AssemblyName(assemblyName).Name;
                // The prefix check is ordinal, so it is case-sensitive.
                if (shortName != "mscorlib" && shortName != "System"
                    && !shortName.StartsWith("MailAttachmentDownloader", StringComparison.Ordinal))
                {
                    throw new SerializationException("Type not allowed in settings: " + typeName);
                }

                // Returns null if the type cannot be resolved, and that case is refused below.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                // Delegate types are refused even when they come from an allowed assembly.
                if (type == null || typeof(Delegate).IsAssignableFrom(type))
                {
                    throw new SerializationException("Type not allowed in settings: " + typeName);
                }

                return type;
            }
        }
    }
}
