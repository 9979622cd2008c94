using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using log4net;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Database;
using MailAttachmentDownloaderApi;
using MailAttachmentDownloader.ProcessMessages;
using MailAttachmentDownloader.Properties;
using MailAttachmentDownloader.Utils;
using System.Security;
using System.Runtime.InteropServices;

namespace MailAttachmentDownloader.BaseTools
{
    public abstract class Base
    {
        public static bool m_approved = false;

        protected const ushort IMAP_DEFAULT_PORT = 143;
        protected MailServerSettings m_mailServerSettings;
        protected bool m_bIsLoggedIn = false;
        private bool m_cancel = false;
        public StatusUpdate m_statsUpdater = null;
        public ProcessPart m_processPart = null;
        public DownloadDone m_downloadDone = null;
        public MessageProcessComplete m_messageProcessComplete = null;
        protected AdvancedSearchSettings m_searchSettings;
        private Object m_cancelLock = new Object();
        private TextWriter m_log = null;
        public static int s_fileNum = 1;
        public static bool s_logAll = false;
        private static Object m_logLockObject = new Object();
        public bool m_isThrottled = false;
        public Dictionary<String, MailServerSettings> m_settingsForAllAccounts = null;
        protected LocalDB m_localDb;
        protected int m_r = -1;

        /* This settings are used for Encryption module so that it can use same password everytime.
         * Since this has relation to server type we are keeping mailServerSettings is a member variable here
         * with its Property getter and setter.
        */
        private MailServerSettings m_mailServerSettingsForEncryption;

        protected static readonly ILog logger = LogManager.GetLogger(typeof(Base));

        /// <summary>
        /// The account this session is logged on to.
        /// </summary>
        public string Title
        {
            get { return m_mailServerSettings != null ? m_mailServerSettings.Username : null; }
        }

        /// <summary>
        /// The actions of every rule group in this session's search settings.
        /// </summary>
        public IEnumerable<DownloadAction> Rules
        {
            get
            {
                return m_searchSettings == null ? Enumerable.Empty<DownloadAction>()
                    : m_searchSettings.RuleGroups.SelectMany(group => group.DownloadActionsList);
            }
        }

        public delegate void DownloadDone(Base session, BaseState state, TransientState tState, String messageId, String partNum, String contentType, String name, String filename);
        public delegate void StatusUpdate(BaseEvent imapEvent);
        public delegate String ProcessPart(BaseState state, TransientState tState, String messageId, String partNum, String contentType, String name);
        public delegate void MessageProcessComplete(Base session, BaseState state, TransientState tState, String messageId, Exception messageProcessingException);

        abstract public void Restore(bool selectFolder);

        abstract public BaseState SearchMessage(AdvancedSearchSettings settings, Boolean bExactMatch, ArrayList asSearchResult);

        /// <summary>
        /// Get the body stucture.
        /// </summary>
        abstract public void GetBodyStructure(ref BaseState state, TransientState tState, string sMessageUID, XmlTextWriter oXmlWriter, bool bFetchBody);

        /// <summary>
        /// Send message or file uploaded completed.
        /// </summary>
        /// <param name="messageUid"></param>
        /// <param name="folderPath"></param>
        abstract public void DoneWithUid(string messageUid, string folderPath);
        abstract public Boolean MoveMesage(Base session, BaseState state, TransientState tState, String sMessageUid, String folderPath, bool deleteOriginalEmail, String folderId);
        abstract public void MarkAsRead(TransientState tState, String sMessageUid);

        # region helper funcitons

        // creates a file. in the case of the file already exisitng it tries to use
        // the base file name with the message id appened to it
        // then it tries to create the file .. to hell with it if still fails
        // messageid is so that we can capture file exists exception
        private String createOldFilename(String basedOnfilename, String messageid)
        {
            int i = 0;
            String newFilename;
            do
            {
                string folderPath = Path.Combine(Path.GetDirectoryName(basedOnfilename), Path.GetFileNameWithoutExtension(basedOnfilename) + "." + messageid + "." + (i++) + Path.GetExtension(basedOnfilename));
                newFilename = folderPath;
            } while (File.Exists(newFilename) && i < 1000);
            return newFilename;
        }

        /// <summary>
        /// Return true if file creation is successful.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="tState"></param>
        /// <param name="messageid"></param>
        /// <param name="partNum"></param>
        /// <param name="name"></param>
        /// <param name="filename">out parameter</param>
        /// <param name="file">output param</param>
        /// <param name="writer">output param</param>
        /// <param name="alreadyExists"> output param, Is set to true wen file already exits, false otherwise</param>
        /// <returns></returns>
        public bool createFile(ref BaseState state, TransientState tState, string messageid, string partNum, string name, ref String filename, out FileStream file, out BinaryWriter writer, out bool alreadyExists)
        {
            file = null;
            writer = null;
            bool fileCreated = false;
            alreadyExists = false;

            for (int i = 0; i < 2; ++i)
            {
                FileMode fmode = FileMode.CreateNew;
                if (state.m_overwriteFiles)
                {
                    fmode = FileMode.Create;
                }
                try                
                {                    
                    if (!state.m_overwriteFiles && File.Exists(filename)) //Note: No need to diffrentiate between correct/Incorrect oldfilename passed here
                    {
                        UpdateStatus(new BaseEvent(ProcessMailEventType.EXCEPTION_ON_CREATE_FILE, Resources.Base_createFile_File_already_exists, filename));
                        alreadyExists = true;
                        return fileCreated;
                    }

                    DirectoryUtils.CreateDirectoryForFilename(filename, Resources.Base_createFile_attachments); //Note: No need to diffrentiate between correct/Incorrect oldfilename passed here

                    file = new FileStream(filename, fmode);
                    writer = new BinaryWriter(file, Encoding.UTF8);
                    fileCreated = true;
                    try
                    {
                        LogManager.GetLogger("logNoCScheck").Debug(String.Format(Resources.Base_createFile_logNoCScheck,
                            TemplateHelper.getLS(filename, true), 
                            TemplateHelper.getLS(null != tState.m_date ? tState.m_date.ToString() : String.Empty, true),
                            TemplateHelper.getLS(null != tState.m_unprocessedDate ? tState.m_unprocessedDate.ToString() : String.Empty, true), //Note: This might be undigested state.m_date. So might not be good to verify.
                            TemplateHelper.getLS(TemplateHelper.ExtractEmailsToCSV(tState.m_from, false), true),
                            TemplateHelper.getLS(TemplateHelper.ExtractEmailsToCSV(tState.m_to, false), true),
                            TemplateHelper.getLS(TemplateHelper.ExtractEmailsToCSV(tState.m_cc, false), true),
                            TemplateHelper.getLS(tState.m_subject, true)
                            ));
                    }
                    catch(Exception){}

                }
                catch (IOException e1)
                {
                    try {
                        if (writer != null)
                        {
                            writer.Close();
                        }
                        if (file != null)
                        {
                            file.Close();
                        }
                    } catch(Exception e2) {} 
		            if (i == 0)
                    {
                        logger.Warn("File not created: " + filename + ". attempting to rename file to include messageID", e1);
                        try
                        {
                            // rename the file then create it
                            filename = createOldFilename(filename, messageid);
                            logger.Warn("File already exists: " + filename + ". attempting to rename file to include messageID", e1);
                            continue; // the next for iteration will try to recreate the file
                        }
                        catch (Exception e3)
                        {
                            logger.Error("Failed to open: " + filename, e3);
                            continue;
                        }
                    }
                    else
                    {
                        logger.Error("File not created: " + filename + ". it already exists", e1);
                    }
                    UpdateStatus(new BaseEvent(ProcessMailEventType.EXCEPTION_ON_CREATE_FILE, e1.Message, filename));
                    if (!IsCancelled())
                    {
                        ProcessMailWorker.runErrorActions(this,tState.m_matchingRuleGroup, state, tState, messageid, partNum, name, filename, Resources.Base_createFile_exists + e1.Message + Resources.Base_createFile_while_attempting_to_save + filename, false);
                    }
                    return fileCreated;
                }
                catch (Exception e)
                {
                    string temp = filename;
                    if (i == 0)
                    {
                        // it's possible filename has forbidden chars and results in directory not found exception so get message digest to create new filename and retry.
                        filename = m_processPart(state, tState, messageid, null /*partNum*/, null /*contentType*/, "Attempt to create file with valid chars");
                        UpdateStatus(new BaseEvent(ProcessMailEventType.EXCEPTION_ON_CREATE_FILE, Resources.Base_createFile_older_file + Path.GetFileName(filename) + Resources.Base_createFile_newer_file + e.Message, temp));
                        try
                        {
                            if (writer != null)
                            {
                                writer.Close();
                            }
                            if (file != null)
                            {
                                file.Close();
                            }
                        }
                        catch (Exception e2)
                        {}
                        continue;
                    }
                    else
                    {
                        UpdateStatus(new BaseEvent(ProcessMailEventType.EXCEPTION_ON_CREATE_FILE, Resources.Base_createFile_older_file_and_parts + Path.GetFileName(filename) + Resources.Base_createFile_newer_file + e.Message, temp));
                    }
                    LogAllExceptions(Resources.Base_createFile_core_image_exception, LogTypeEnum.ERROR, e);
                    if (!IsCancelled())
                    {
                        ProcessMailWorker.runErrorActions(this, tState.m_matchingRuleGroup, state, tState, messageid, partNum, name, filename, Resources.Base_createFile_processing_file_errors + e.Message + Resources.Base_createFile_while_attempting_to_save + filename, false);
                    }
                    throw e;
                }
                break;
            }
            return fileCreated;
        }


        public virtual void CloseLog()
        {
            if (m_log != null)
            {
                try
                {
                    m_log.Flush();
                }
                catch (Exception e)
                {
                }

                try
                {
                    m_log.Close();
                }
                catch (Exception e)
                {
                }
                m_log = null;
            }
        }

        public void Log(LogTypeEnum type, String log)
        {

            if (log == null)
            {
                log = "";
            }
            if (log.ToLowerInvariant().Contains("password"))
            {
                log = "PASSWORD COMMAND";
            }
            //log4net here

            switch (type)
            {
                case LogTypeEnum.ERROR:
                    logger.Error(log);
                    break;
                case LogTypeEnum.INFO:
                    logger.Info(log);
                    break;
                case LogTypeEnum.WARN:
                    logger.Warn(log);
                    break;
            	default: // covers debug and imap
                    logger.Debug(log);
                    break;
            }


        }

        protected void LogAllExceptions(string name, LogTypeEnum type, Exception e)
        {
            LogAllExceptions(name, e); 
        }
        
        protected virtual void LogAllExceptions(string name, Exception e)
        {
            logger.Error(name + e.Message + " :: " + e.StackTrace + Resources.Base_LogAllExceptions_ + e.InnerException, e); //do not change it as it is also used for extracting error log in database

            if (e.InnerException != null)
            {
                LogAllExceptions(Resources.Base_LogAllExceptions_Caused_by_, e.InnerException);
            }
        }
        
        #endregion //helperfunctions

        #region statusUpdateFunctions
        protected void UpdateStatus(BaseEvent imapEvent)
        {
            // localdb, folderfolder
            if (imapEvent.FilenameOrFolder != null && imapEvent.FilenameOrFolder.StartsWith(m_mailServerSettings.GetLocalDB().GetBasePath()))
            {
                return;
            }

            if (this.m_statsUpdater != null)
            {
                this.m_statsUpdater(imapEvent);
            }
        }
        public virtual bool isLoggedIn()
        {
            return m_bIsLoggedIn;
        }
        public virtual void Cancel()
        {
            lock (m_cancelLock)
            {
                if (isLoggedIn())
                {
                    this.m_cancel = true;
                }
            }
        }
        public bool IsCancelled()
        {
            lock (m_cancelLock)
            {
                return m_cancel;
            }
        }
        public void ResetSettings()
        {
            CheckAndResetCancel();
        }
        protected bool CheckAndResetCancel()
        {
            lock (m_cancelLock)
            {
                if (m_cancel)
                {
                    m_cancel = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public virtual bool GetFolders(ref BaseState state)
        {
            return false;
        }
        #endregion //statusUpdateFunctions
        
        # region databasefolderstuff

        public LocalDB GetLocalDB()
        {
            return m_localDb;
        }

        #endregion//databasefolderstuff

        #region Get & Set
        
        /* This settings are used for Encryption module so that it can use same password everytime.
        * Since this has relation to server type we are keeping mailServerSettings is a member variable here
        * with its Property getter and setter.
        */
        public MailServerSettings MailServerSettings
        {
            get { return m_mailServerSettingsForEncryption; }
            set { m_mailServerSettingsForEncryption = value; }
        }

        #endregion

        #region methodsThatAreOverridden

        //implemented only in imap
        public virtual void Login(MailServerSettings mailServerSettings, StatusUpdate statsUpdater)
        {
            this.MailServerSettings = mailServerSettings;
            m_localDb = null == mailServerSettings ? null : mailServerSettings.GetLocalDB();
        }

        public virtual void LogOut()
        {
        }

        //imap does not implement. Not sure if it should. pol only selects folder from settings
        public virtual void SelectFolder(String sFolder)
        {
        }

        public virtual void FolderDownloadCompleteForThread(String folderPath)
        {
            //local thing, no need for pol
        }

        public virtual bool isResultValid(System.Collections.ArrayList result, MailAttachmentDownloader.BaseTools.Folders.Folder folder)
        {
            //local.. not used in pol
            return true;
        }
        #endregion

        #region Secure String Methods

        /// <summary>
        /// Create a secure string with value to Clear exisiting content 
        /// and create new content
        /// </summary>
        /// <param name="secureString"></param>
        /// <param name="newValue"></param>
        public static void SetSecureString(SecureString secureString, string newValue)
        {
            secureString.Clear();

            for (int i = 0; i < newValue.Length; ++i)
            {
                secureString.AppendChar(newValue[i]);
            }
        }

        /// <summary>
        /// Createaa a string out of the secure string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static String SecureStringToString(SecureString value)
        {
            IntPtr valuePtr = Marshal.SecureStringToBSTR(value);
            try
            {
                return Marshal.PtrToStringBSTR(valuePtr);
            }
            finally
            {
                Marshal.FreeBSTR(valuePtr);
            }
        }
        
        /// <summary>
        /// Create a secure string with value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static SecureString StringToSecureString(string value)
        {
            SecureString tmp = new SecureString();
            SetSecureString(tmp, value);
            return tmp;
        }

        #endregion

        public enum LogTypeEnum
        {
            DEBUG, INFO, WARN, ERROR, IMAP
        }
        public virtual BaseState GetNewState()
        {
            return null;
        }

    }

}
