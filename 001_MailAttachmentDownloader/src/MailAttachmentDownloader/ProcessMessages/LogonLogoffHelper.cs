/*
 * Manages one mail session per instance, created as POP3, Exchange or IMAP from the server
 * settings. It stores account passwords either in a DPAPI-encrypted local file or in the Windows
 * Credential Manager. Logon, Logoff and Cancel serialize on theLock and replace or close the
 * session held in mIMapBase. Session events pass through MailStatusUpdate, which can turn logon
 * failures into warnings before calling the handlers that RegisterMessageHandler sets once. The
 * static LOCAL_PWD flag picks the store: SaveCredentials writes only to that store, while
 * GetPassword reads the local file first and, when the flag is off, falls back to the Credential
 * Manager.
 */
using AutoAttachmentDownloader;
using log4net.Core;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloaderApi;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using CredentialManagement;

namespace MailAttachmentDownloader.ProcessMessages
{
    /// <summary>
    /// The common logon logoff helper is used for basic email server setup and
    /// link management. It handles encryption/decryption of password information.
    /// </summary>
    public partial class LogonLogoffHelper
    {
        /// <summary>
        /// Class to serialize stored passwords with. This class stores a stored password with an encrypted password string.
        /// </summary>
        [Serializable]
        public class StoredPwd
        {
            /// <summary>
            /// Create a new encrypted stored password from a SecureString.
            /// </summary>
            /// <param name="pwd">Password</param>
            public StoredPwd(SecureString pwd)
            {
                // Each stored password gets 20 fresh random entropy bytes, kept next to the
                // cipher. Unprotect needs these same bytes, so the two fields must stay together.
                entropy = new byte[20];
                using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                {
                    rng.GetBytes(entropy);
                }
                // LocalMachine scope ties decryption to this computer rather than to the user who
                // saved the password, so the data cannot be unprotected on another machine.
                cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(MailAttachmentDownloader.BaseTools.Base.SecureStringToString(pwd)), entropy, DataProtectionScope.LocalMachine);
            }

            /// <summary>
            /// Get the current password as a SecureString
            /// </summary>
            /// <returns>Password</returns>
            public SecureString GetPwd()
            {
                // Reverses the constructor: it unprotects with the stored entropy, decodes the
                // UTF-8 bytes and wraps the text in a SecureString. Mismatched data or entropy
                // makes Unprotect throw.
                return MailAttachmentDownloader.BaseTools.Base.StringToSecureString(Encoding.UTF8.GetString(ProtectedData.Unprotect(cipher, entropy, DataProtectionScope.LocalMachine)));
            }
            private byte[] cipher; private byte[] entropy;
        }

        /// <summary>
        /// Restricts the types that may be read from a stored password file.
        /// </summary>
        private sealed class StoredPwdBinder : SerializationBinder
        {
            /// <summary>
            /// Allows only StoredPwd and int, matched by full type name; any other type throws.
            /// LoadSavedPassword catches that and returns null. The assembly name is not checked.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(StoredPwd).FullName)
                    return typeof(StoredPwd);
                if (typeName == typeof(int).FullName)
                    return typeof(int);
                throw new SerializationException("Unexpected type in password file: " + typeName);
            }
        }

        /// <summary>
        /// StatusUpdate delegate defines the format of the status and progress update functions.
        /// </summary>
        /// <param name="imapEvent">BaseEvent argument describing the action that generated the progress update.</param>
        public delegate void StatusUpdate(BaseEvent imapEvent);
        /// <summary>
        /// Receives the forwarded events. Handlers are added through RegisterMessageHandler, and
        /// MailStatusUpdate invokes them.
        /// </summary>
        public StatusUpdate m_statsUpdater;
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(LogonLogoffHelper));
        /// <summary>
        /// Guards the credential flag and every session change. Monitor locks are reentrant, so
        /// Logon can call AreCredentialsValid and ClearInvalidCredentials while it already holds
        /// this lock.
        /// </summary>
        private object theLock = new Object();
        private Base mIMapBase;
        /// <summary>
        /// Set by InvalidateCredentials. While it is set, Logon refuses to run unless forced, and a
        /// logon whose Login call does not throw clears it.
        /// </summary>
        private bool m_bInvalidCredentials = false;
        private Base.StatusUpdate mBaseSleepStatusUpdate;
        private bool m_filterLogonErrors = false;

        /// <summary>
        /// The Credential Manager target is this prefix followed by the account name. Save, load
        /// and delete all build it the same way, so they address the same entry.
        /// </summary>
        public static string CredentialPrefix = "mail.attachment.downloader:";
        public LogonLogoffHelper()
        {
            // nothing to do
        }
        public LogonLogoffHelper(bool filterLogonErrors)
        {
            m_filterLogonErrors = filterLogonErrors;
        }
        /// <summary>
        /// True selects the encrypted local file and false selects the Credential Manager. Because
        /// the flag is static, it applies to every instance and every caller in the process.
        /// </summary>
        public static bool LOCAL_PWD = false;
        /// <summary>
        /// Method to use to update status/progress from imap operations. Posts an imap event to baseState.
        /// </summary>
        /// <param name="imapEvent">Event containing information on what action was performed, potentially including progress information.</param>
        public void MailStatusUpdate(BaseEvent imapEvent)
        {
            // do nothing if event handler hasn't been set
            if (null == m_statsUpdater) return;
            // The event object itself is modified, so every handler, and any other holder of that
            // event, sees LogonWarn in place of LogonFail.
            if (m_filterLogonErrors)
            {
                if (ProcessMailEventType.LogonFail == imapEvent.EventType)
                    imapEvent.EventType = ProcessMailEventType.LogonWarn;
            }
            m_statsUpdater(imapEvent);
        }

        private ThreadsafeBool m_registerHandlerCalled = new ThreadsafeBool();

        /// <summary>
        /// Only the first call has any effect; later calls are ignored, even if the first one
        /// passed null handlers. The check and the set both happen under the flag's lock object, so
        /// two threads cannot both register.
        /// </summary>
        public void RegisterMessageHandler(StatusUpdate instance, MailAttachmentDownloader.BaseTools.Base.StatusUpdate baseInstance)
        {
            lock(m_registerHandlerCalled.m_lockObject)
            {
                if ( m_registerHandlerCalled.IsSet() == false )
                {
                    if( null != instance )
                        m_statsUpdater += instance;

                    if( null != baseInstance )
                        mBaseSleepStatusUpdate += baseInstance;

                    m_registerHandlerCalled.Set();
                }
            }
        }

        private void ClearInvalidCredentials()
        {
            lock (theLock)
            {
                m_bInvalidCredentials = false;
            }
        }

        public void InvalidateCredentials()
        {
            lock (theLock)
            {
                m_bInvalidCredentials = true;
            }
        }

        /// <summary>
        /// Returns true until InvalidateCredentials is called, and true again after a Logon whose
        /// Login call does not throw.
        /// </summary>
        public bool AreCredentialsValid()
        {
            lock (theLock)
            {
                return m_bInvalidCredentials == false;
            }
        }

        /// <summary>
        /// Returns whether there is a current imap session or not.
        /// </summary>
        public bool isLoggedOn()
        {
            // False before the first Logon. Afterwards it is true only while the session reports
            // itself logged in.
            return (mIMapBase != null && mIMapBase.isLoggedIn());
        }
        public Base GetImapSession()
        {
            return mIMapBase;
        }
        /// <summary>
        /// Function to determine whether IMAP handler can transition to a restored state without intervention.
        /// </summary>
        public bool Restore()
        {
            // With no session object there is nothing to restore, and a session that is already
            // logged in counts as restored without calling Restore.
            if (mIMapBase == null) return false;
            if (mIMapBase.isLoggedIn()) return true;
            try
            {
                // Success is judged by isLoggedIn after the call, not by the call itself.
                mIMapBase.Restore(false);
                return mIMapBase.isLoggedIn();
            }
            catch (Exception)
            {
                // suppress Restore exceptions - intended to silently fail, chances are the next login attempt should fail with an exception
            }
            return false;
        }

		public string GetAccount()
		{
            // Holds the username of the last Logon whose Login call did not throw. It is null
            // before any logon and is not cleared by Logoff or Cancel.
            return mLoggedOnEmailAccount;
		}
 
        /// <summary>
        /// Method to logon to a mail server using stored logon credentials
        /// </summary>
        public bool Logon(MailServerSettings mailServerSettings, bool skipStatusUpdate)
        {
            // Not forced, so while credentials are invalidated this returns false without trying
            // to log on.
            return (Logon(mailServerSettings, skipStatusUpdate, false));
        }

        /// <summary>
        /// Logs on with a new session of the settings' server type. After InvalidateCredentials
        /// it returns false without trying, unless forced. A failed logon is reported (unless
        /// skipStatusUpdate) and its exception rethrown.
        /// </summary>
        public bool Logon(MailServerSettings mailServerSettings, bool skipStatusUpdate, bool force)
        {
            lock (theLock)
            {
                // force skips this check, so a logon after InvalidateCredentials is attempted only
                // when the caller explicitly asks for it.
                if (!force && !AreCredentialsValid())
                {
                    logger.Warn("Credentials were invalidated, not logging on " + mailServerSettings.Username);
                    return false;
                }
                try
                {
                    // The previous session is logged out before it is replaced, so at most one
                    // session is in use per helper. If LogOut throws, the catch below treats it as
                    // a failed logon, and the old session stays in mIMapBase.
                    if (mIMapBase != null)
                    {
                        mIMapBase.LogOut();
                    }
                    mIMapBase = CreateSession(mailServerSettings.MailServerType);
                    // Progress goes to MailStatusUpdate first and then to the base handlers from
                    // RegisterMessageHandler. If no base handler was registered, the combined
                    // delegate is just MailStatusUpdate.
                    mIMapBase.Login(mailServerSettings, new Base.StatusUpdate(MailStatusUpdate) + mBaseSleepStatusUpdate);
                    mLoggedOnEmailAccount = mailServerSettings.Username;
                    // Reached only when Login did not throw. The return value still comes from
                    // isLoggedIn, so false is possible with the flag already cleared.
                    ClearInvalidCredentials();
                    return mIMapBase.isLoggedIn();
                }
                catch (Exception e)
                {
                    logger.Warn("Logon failed for " + mailServerSettings.Username, e);
                    if (!skipStatusUpdate)
                    {
                        // A LogonLogoffException is reported as AUTHENTICATION_FAILED and any
                        // other exception as LogonFail, which MailStatusUpdate may then turn into
                        // LogonWarn.
                        MailStatusUpdate(new BaseEvent(e is MailAttachmentDownloader.BaseTools.Exceptions.LogonLogoffException
                            ? ProcessMailEventType.AUTHENTICATION_FAILED : ProcessMailEventType.LogonFail, e.Message));
                    }
                    // Rethrown after reporting, so callers see the original exception. If Login
                    // threw, mIMapBase keeps the new session, which is not logged in.
                    throw;
                }
            }
        }

        private static Base CreateSession(MailServerType serverType)
        {
            // Any server type other than POP3 and EXCHANGE, including unknown values, gets an IMAP
            // session.
            switch (serverType)
            {
                case MailServerType.POP3:
                    return new OpenPOP.Pop3();
                case MailServerType.EXCHANGE:
                    return new MailAttachmentDownloader.Exchange.Exchange();
                default:
                    return new Alredor.Utils.Imap.Imap();
            }
        }

		/// <summary>
		/// Volatile so that GetAccount, which takes no lock, reads the latest value written under
		/// theLock.
		/// </summary>
		private volatile string mLoggedOnEmailAccount;

        public void Logoff()
        {
            lock (theLock)
            {
                // LogOut failures are logged and swallowed. The session object stays in mIMapBase,
                // so isLoggedOn afterwards reflects whatever state the session reports.
                try
                {
                    if (mIMapBase != null)
                    {
                        mIMapBase.LogOut();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Exception during logoff.", ex);
                }

            }
        }

        public void Cancel()
        {
            // Because this takes theLock, it waits until any Logon or Logoff in progress on this
            // instance has returned.
            lock (theLock)
            {
                try
                {
                    if (mIMapBase != null)
                    {
                        // Cancel is called before LogOut. A LogOut failure is logged, while a
                        // failure in Cancel itself ends silently in the outer catch.
                        mIMapBase.Cancel();
                        try
                        {
                            mIMapBase.LogOut();
                        }
                        catch (Exception ex)
                        {
                            logger.Error("Exception during logoff (cancel).", ex);
                        }
                    }
                }
                catch (Exception)
                {
                }

            }
        }

        public void CloseLog()
        {
            if (mIMapBase != null)
            {
                mIMapBase.CloseLog();
            }
        }

        public static void DeleteCredentials(string emailAccount, bool runAsService)
        {
            // Only the empty string returns early here.
            if ( emailAccount == "" )
                return;

            // The Credential Manager entry is deleted only when a non-empty password can be read
            // for the account, from whichever store it came. The local password file is not
            // removed here.
            SecureString pwd = GetPassword(emailAccount, runAsService);
            if( pwd != null && pwd.Length > 0 )
            {
                logger.Info( "enter delete credentials for " + emailAccount );
                // Target, type and persistence are built the same way as in SaveCredentials and
                // GetPassword, so this addresses the same entry.
                Credential crWindows = new Credential()
                { 
                    Target = CredentialPrefix + emailAccount, 
                    Type = CredentialType.Generic, 
                    Username = emailAccount, 
                    PersistanceType = persistCredentialsInDomain() ? PersistanceType.Enterprise : PersistanceType.LocalComputer 
                };
                crWindows.Delete();
                logger.Info( "exit delete credentials for " + emailAccount );
            }
        }

        private static bool persistCredentialsInDomain()
        {
            // Returns true, meaning Enterprise persistence, when the user's domain differs from
            // the machine name, and false, meaning LocalComputer persistence, otherwise. Example:
            // a local account on machine PC1 reports domain PC1, so the result is false.
            string domain = Environment.UserDomainName.ToUpperInvariant();

            if (String.IsNullOrWhiteSpace(domain))
            {
                return false;
            }

            if ( domain != null )
            {
                string machine = Environment.MachineName.ToUpperInvariant();

                if (String.IsNullOrWhiteSpace(machine))
                {
                    return false;                    
                }

                if ( domain == machine )
                { 
                    logger.Info( "using local machine to manage credentials" );
                    return false;
                }
            }
            logger.Info( "credentials managed by domain" );
            return true;
        }

        private static string GetPasswordFile( string emailAccount, bool runAsService )
        {
            string settingsFolder = SettingsManager.GetSettingsFolder(runAsService);
			string pwdFile = FileHelper.GetSaveableAccountName( emailAccount );

			// Example: settings folder S and an account whose saveable name is N give S\pwd.N.dat.
			return Path.Combine(settingsFolder, "pwd." + pwdFile + ".dat");
        }

        public static void SaveCredentials(string emailAccount, string password, bool runAsService)
        {
            string pwdPath = GetPasswordFile( emailAccount, runAsService );

            // Local mode writes the int marker 1 and then the StoredPwd, the order in which
            // LoadSavedPassword reads them back. FileMode.Create replaces any existing file.
            if( LOCAL_PWD )
            {
                Stream SaveFileStream = null;

                try
                {
                    BinaryFormatter serializer = new BinaryFormatter();

                    SaveFileStream = new FileStream(pwdPath, FileMode.Create, FileAccess.Write, FileShare.None);
                    serializer.Serialize(SaveFileStream, 1);
                    serializer.Serialize(SaveFileStream, new StoredPwd(MailAttachmentDownloader.BaseTools.Base.StringToSecureString(password)));
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so the method returns normally even when nothing
                    // was stored.
                    BaseSearchSettings.logger.Error("Exception storing password.", ex);
                }
                finally
                {
                    if( SaveFileStream != null )
                        SaveFileStream.Close();
                }
                return;
            }

            // remove old pwd stored in local file.
            try
            {
                // Credential Manager mode first deletes any leftover local file, because
                // GetPassword reads the file before the Credential Manager and would otherwise
                // keep returning the old password.
                if( File.Exists( pwdPath ))
                {
                    logger.Warn( "Removing old password file " + pwdPath + " for " + emailAccount );
                    File.Delete( pwdPath );
                }
            }
            catch (Exception)
            {
            }

            Credential crWindows = new Credential()
            { 
                Target = CredentialPrefix + emailAccount, 
                Username = emailAccount, 
                Password = password, 
                Type = CredentialType.Generic, 
                PersistanceType = persistCredentialsInDomain() ? PersistanceType.Enterprise : PersistanceType.LocalComputer 
            };
            crWindows.Save();
        }

        /// <summary>
        /// Load a saved password for the specified account.
        /// </summary>
        /// <param name="username">Account whose stored password is read.</param>
        /// <returns>The stored password, or null if it could not be read.</returns>
        private static SecureString LoadSavedPassword(string username, bool runAsService)
        {
            Stream SaveFileStream = null;
            try
            {
                string pwdPath = GetPasswordFile( username, runAsService );
                IFormatter serializer = new BinaryFormatter();
                serializer.Binder = new StoredPwdBinder();

                SaveFileStream = new FileStream(pwdPath, FileMode.Open, FileAccess.Read, FileShare.None);
                // The marker is read to move past it in the stream, but its value is not checked.
                int version = (int)serializer.Deserialize(SaveFileStream);
                return ((StoredPwd)serializer.Deserialize(SaveFileStream)).GetPwd();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing file, gives null. In Credential Manager mode
                // SaveCredentials removes this file, so a missing file there is logged only at
                // Info level.
                if( LOCAL_PWD )
                    BaseSearchSettings.logger.Warn( "Unable to load saved local password for " + username + " - " + ex.Message );
                else
                    BaseSearchSettings.logger.Info("Ignore prior password credential prompt. Consider enabling Windows Credential Manager as an alternative to multiple credential prompts. Username: " + username + " - " + ex.Message);
            }
            finally
            {
                if( SaveFileStream != null )
                    SaveFileStream.Close();
            }
            return null;
        }

        /// <summary>
        /// Method to try to retrieve an email password from the Windows Password Vault
        /// </summary>
        /// <returns>the retrieved password, or null if none could be retrieved</returns>
        public static SecureString GetPassword(string username, bool runAsService)
        {
            try
            {
                // The local file is read first even when LOCAL_PWD is false, so a file that still
                // exists takes precedence over the Credential Manager.
                SecureString saved = LoadSavedPassword( username, runAsService );
                if( saved == null && !LOCAL_PWD )
                {
                    logger.Debug( "Check password in Credential Manager for " + username );
                    Credential crWindows = new Credential();
                    crWindows.Username = username;
                    crWindows.Target = CredentialPrefix + username;
                    crWindows.Type = CredentialType.Generic;
                    crWindows.PersistanceType = persistCredentialsInDomain() ? PersistanceType.Enterprise : PersistanceType.LocalComputer;
                    // The bool that Load returns is ignored. DeleteCredentials treats a null or
                    // empty result from here as no stored password.
                    crWindows.Load();
                    return MailAttachmentDownloader.BaseTools.Base.StringToSecureString(crWindows.Password);
                }

                logger.Debug( "exit getting password for " + username );
                return saved;
            }
            catch (Exception ex)
            {
                // Errors are logged and give null, the same result as having no stored password.
                logger.Warn("Exception retrieving password for " + username, ex);
            }
            return null;
        }
    }
}
