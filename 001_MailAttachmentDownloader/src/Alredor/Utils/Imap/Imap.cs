/*
 * Drives one IMAP session for downloading attachments: login over LOGIN or XOAUTH, folder SELECT
 * or EXAMINE, LIST into a Folder tree, quota queries, building search criteria and fetching each
 * message. FetchMessage reads selected header fields and then calls GetBodyStructure2.
 * ParseBodyStructure walks BODYSTRUCTURE text recursively through
 * getAttachmentAndDirNameFromSubjectAndName and the Parse* helpers. For each leaf part,
 * m_processPart may supply a file path; downloadAttachment then fetches the part through
 * DownloadPart and downloadToString, decodes it by transfer encoding and writes it with
 * WriteRawAttachment. The connection flags, m_sCurrentFolder and m_partInfo are shared across
 * these calls, and several commands first call Restore when the session is not logged in.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using System.Security;
using log4net;
using System.Xml;
using MailAttachmentDownloader;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Folders;
using MailAttachmentDownloader.BaseTools.Exceptions;
using MailAttachmentDownloader.BaseTools.MimeTools;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.OAuth;
using MailAttachmentDownloader.ProcessMessages;
using MailAttachmentDownloader.Analytics;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloaderApi;

namespace Alredor.Utils.Imap
{
    public partial class Imap : ImapBase
    {
        protected static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Built anew for each child part of a multipart body, with index 0 holding the dotted part
        /// number, or created with part "1" for a single-part message. Index 1 receives
        /// "type/subtype". Index 2 is overwritten by a decoded name parameter or a MIME-Version
        /// parameter. It is set back to null after each leaf part is handled, and it is saved and
        /// restored around the parse of an embedded message/rfc822 body so the nested parse does
        /// not clobber the outer part's values.
        /// </summary>
        private string[] m_partInfo = null; // attachment props. [3] elements: part number, MIME type, file name
        /// <summary>
        /// SelectFolder clears this when another folder is requested, and Restore clears it before
        /// reselecting. DownloadPart, FetchPartHeader and FetchMessage refuse to run unless this
        /// flag or m_bIsExamined is set.
        /// </summary>
        private bool m_bIsSelected = false;       // Is folder selected
        /// <summary>
        /// Set by a successful EXAMINE or GETQUOTA reply. ExamineFolder returns early when this is
        /// set and the folder name matches m_sCurrentFolder.
        /// </summary>
        private bool m_bIsExamined = false;       // Is folder examined
        private int m_nMessageCount;  // number of messages
        private int m_nRecentCount;// number of recent messages
        /// <summary>
        /// Stays -1 until a SELECT or EXAMINE reply carries UIDNEXT. Only a positive value is added
        /// to the log text.
        /// </summary>
        private int m_nUidNext = -1;

        public Imap() { }

        private object m_syncRoot = new object();

        /// <summary>
        /// Holds the folder exactly as it was sent. SelectFolder stores it with surrounding quotes,
        /// while ExamineFolder and GetQuota store the argument unchanged. Restore resends this
        /// value, and SearchMessage passes it as the folder to search.
        /// </summary>
        private string m_sCurrentFolder = "";

        /// <summary>
        /// Keys of STORE and COPY commands already sent for the current message: "unread:"+uid for
        /// MarkAsRead, uid+folderPath for a copy, and the bare uid for the delete flag. A key is
        /// added only after the server accepts the command. DoneWithUid clears the whole set, so
        /// repeated calls for one message send each command once.
        /// </summary>
        HashSet<string> m_completedActions = new HashSet<string>();

        /// <summary>
        /// Returns the largest entry that converts to Int64 and skips nulls. Entries that fail
        /// conversion count as 0, and a null or empty list gives 0. For example, ["5", null, "x",
        /// 12] yields 12.
        /// </summary>
        private long GetLargestValue(ArrayList asArray)
        {
            long retVal = 0;

            if (asArray == null) return retVal;

            for (int i = 0; i < asArray.Count; i++)
            {
                if (asArray[i] != null)
                {
                    long e = 0;
                    try
                    {
                        e = Convert.ToInt64(asArray[i]);
                    }
                    catch (Exception e1)
                    {
                    }

                    if (e > retVal)
                    {
                        retVal = e;
                    }
                }
            }

            return retVal;
        }

        /**
         * <summary>Checks validity of the result of performing an IMAP SEARCH or equivalent operation</summary>
         */
        public override bool isResultValid(ArrayList result, Folder oldState)
        {
            // A missing result or a missing previous folder state is treated as valid, so the
            // caller keeps whatever the search returned.
            if (result == null || oldState == null)
                return true;

            // Only a one-element result can be rejected. With a previous greatest UID of 120, a
            // result of ["120"] returns false, while ["121"] or any result with two or more
            // elements returns true. A first element that does not convert to Int64 also falls
            // through to true.
            if (result.Count == 1)
            {
                // Check if the one valid message that was downloaded before is the one returned
                // If so, there are no valid messages
                try
                {
                    if (Convert.ToInt64(result[0]) == oldState.GetGreatestUID())
                        return false;
                }
                catch (Exception e)
                {
                }
            }

            return true;
        }

        public override void Login(MailServerSettings mailServerSettings, Base.StatusUpdate statsUpdater)
        {
            // The base login runs first, and OAuth is attempted only when client specs are
            // configured. A LogonLogoffException from LoginInternal is rethrown, and exceptions
            // from base.Login propagate as they are.
            base.Login(mailServerSettings, statsUpdater);

            try
            {
                LoginInternal(mailServerSettings, statsUpdater, (mailServerSettings.OAuthClientSpecs != null));
            }
            catch (LogonLogoffException logonLogoffEx)
            {
                throw logonLogoffEx;
            }
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added in front of a
        /// quote is not doubled again: a"b\c becomes a\"b\\c. A null value is returned as null.
        /// </summary>
        private static string EscapeQuoted(string value)
        {
            if (value == null)
                return value;

            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Validates the settings and reuses an existing session when host, port and credentials
        /// match. Otherwise it connects and authenticates with XOAUTH or LOGIN. The outer catch
        /// wraps every failure inside, validation errors included, in a LogonLogoffException.
        /// </summary>
        private void LoginInternal(MailServerSettings mailServerSettings, Base.StatusUpdate statusUpdate, bool tryOAuth)
        {
            try
            {
                string srvname = mailServerSettings.Host;
                SecureString pwd = mailServerSettings.Password; string uid = mailServerSettings.Username;
                ushort port = mailServerSettings.Port;
                Log(LogTypeEnum.DEBUG, "[LOGIN] Attempting login.");

                this.CheckAndResetCancel();
                m_statsUpdater = statusUpdate;

                ImapBase.ImapResponseEnum e = ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE;

                ArrayList asResponse = new ArrayList();

                // The three exceptions are created up front and thrown only on their own branches.
                // The host exception carries the host, the port separator and the port, with an
                // empty host when Host is null.
                ImapException hostUnknownEx = new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_CONNECT,
                    ((srvname == null) ? "" : srvname) + Locale.kPORTSEP_COLON + port);

                ImapException parameterEx = new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_LOGIN, uid);

                ImapException invalidParamEx = new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_MESSAGEUID);

                // An empty host, user or password each throws invalidParamEx. A null value fails
                // on Length instead; either way the outer catch turns it into a
                // LogonLogoffException.
                if (srvname.Length == 0)
                {
                    Log(LogTypeEnum.ERROR, "[LOGIN] parameter error - Host is null!");
                    throw invalidParamEx;
                }

                if (uid.Length == 0)
                {
                    Log(LogTypeEnum.ERROR, "[LOGIN] parameter error - user is null!");
                    throw invalidParamEx;
                }

                if (pwd.Length == 0)
                {
                    Log(LogTypeEnum.ERROR, "[LOGIN] parameter error - password is null");
                    throw invalidParamEx;
                }

                // With a live, logged-in session, a matching host, port, username and password
                // returns without sending anything. The same host and port with other credentials
                // logs out first, and a different host or port disconnects. In each case that does
                // not return, the flags below are reset and a fresh connection follows.
                if (m_bIsConnected && m_bIsLoggedIn)
                {
                    if (m_mailServerSettings != null && m_mailServerSettings.Host == srvname && mailServerSettings.Port == port)
                    {
                        if (m_mailServerSettings.Username == uid && m_mailServerSettings.Password == pwd)
                        {
                            Log(LogTypeEnum.DEBUG, "[LOGIN] Already connected.");
                            return;
                        }
                        else
                            this.LogOut();
                    }
                    else
                        this.Disconnect();
                }

                // Cleared before Connect so that a failed connect or login leaves the object
                // marked as neither connected nor logged in.
                this.m_bIsConnected = false;
                this.m_bIsLoggedIn = false;

                try
                {
                    // A non-success Connect result throws hostUnknownEx, which the catch below
                    // wraps at once, as it does any transport exception. The message carries host
                    // and port, plus only whether the username and password are non-blank, not
                    // their values.
                    e = this.Connect(srvname, port, mailServerSettings.UseTLS);
                    if (e == ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
                    {
                        this.m_bIsConnected = true;
                    }
                    else
                    {
                        throw hostUnknownEx;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Error connecting to server: " + ex.Message + ".  host: " + srvname + ". port: " + port + ". If you are using a proxy, verify that you have set the proxy settings correctly. username:" + (!String.IsNullOrWhiteSpace(uid)).ToString() + ". password:" + (!String.IsNullOrWhiteSpace(MailAttachmentDownloader.BaseTools.Base.SecureStringToString(pwd))).ToString() + ",skipTls:" + true, ex);
                }


                string login = null;

                // XOAUTH is used only when requested and when both m_supportsSASLIR and
                // m_supportsXOAUTH are set; otherwise plain LOGIN is sent even with OAuth specs
                // present. In the OAuth path the stored password is treated as a refresh token and
                // exchanged for an access token by EmailOAuthHelper.refreshState.
                if (tryOAuth && m_supportsSASLIR && m_supportsXOAUTH)
                {
                    try
                    {
                        string refeshToken = SecureStringToString(pwd);
                        var state = EmailOAuthHelper.refreshState(mailServerSettings.OAuthClientSpecs, refeshToken);

                        // The SASL XOAUTH2 payload is the user and then auth=Bearer with the
                        // token; fields are separated by \x01 and the payload ends with two of
                        // them. For user a@b and token T the text is user=a@b\x01auth=Bearer
                        // T\x01\x01, which is then UTF-8 encoded and Base64 encoded onto the
                        // command line.
                        string saslPlainText = (string.Format("user={0}\x01auth=Bearer {1}\x01\x01", uid, state.AccessToken));
                        var saslPlainEncoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(saslPlainText));

                        login = Alredor.Utils.Imap.Imap.XOAUTH_COMMAND_IDENTIFIER + " " + saslPlainEncoded + LINE_BREAK_SEQUENCE;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error constructing SASL command: " + ex.Message, ex);
                    }
                }
                else
                {
                    // login command
                    login = Alredor.Utils.Imap.Imap.LOGIN_COMMAND_IDENTIFIER;
                    // Username and password both go out as IMAP quoted strings. EscapeQuoted
                    // escapes them so an embedded quote or backslash does not end the string
                    // early.
                    login = login + " \"" + EscapeQuoted(uid) + "\" \"" +
                        EscapeQuoted(SecureStringToString(pwd)) + "\"";

                    login += LINE_BREAK_SEQUENCE;
                }

                try
                {
                    // Only a success response marks the session logged in and stores the settings
                    // that Restore later reuses. Any other response builds an IMAP_ERR_LOGIN
                    // exception holding the server lines, the response code and the cancel state.
                    e = SendAndReceive(login, ref asResponse);

                    if (e == ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
                    {
                        this.m_bIsLoggedIn = true;

                        m_mailServerSettings = mailServerSettings;
                    }
                    else
                    {
                        ImapException ex = new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_LOGIN,
                                                 StringUtils.ArrayListToString(asResponse, LINE_BREAK) +
                                                 ". Response: " + e +
                           ", isCancelled()" + this.IsCancelled());
                        throw ex;
                    }

                }
                catch (Exception ex)
                {
                    // any exception will be sent to its upper level
                    LogAllExceptions("[LOGIN] login Error ", LogTypeEnum.ERROR, ex);

                    // The rethrown exception adds host and port to the server's reason. Like the
                    // connect path, it reveals only whether the credentials were blank.
                    string msg = "Error authenticating on server: " + ex.Message +
                        ". host: " + srvname + ". port: " + port + ". username:" + (!String.IsNullOrWhiteSpace(uid)).ToString() + ". password:" + (!String.IsNullOrWhiteSpace(MailAttachmentDownloader.BaseTools.Base.SecureStringToString(pwd))).ToString() + ",skipTls:" + true;

                    throw new Exception(msg, ex);
                }

                Log(LogTypeEnum.DEBUG, "[LOGIN] Login successful.");
            }
            catch (Exception ex)
            {
                // Callers of Login therefore see a LogonLogoffException for connect, validation
                // and authentication failures alike.
                throw new LogonLogoffException(ex);
            }

        }

        /// <summary>
        /// The LOGOUT command is sent only when logged in and not cancelled; a cancelled session is
        /// still disconnected. A send failure disconnects and clears the flag, and the outer catch
        /// swallows the rethrown exception, so errors from the LOGOUT exchange do not escape this
        /// method.
        /// </summary>
        public override void LogOut()
        {
            Log(LogTypeEnum.DEBUG, "[LOGOUT] Attempting logout.");

            base.LogOut();

            if (m_bIsLoggedIn)
            {
                try
                {
                    ArrayList asResponse = new ArrayList();

                    string logout = LOGOUT_COMMAND_IDENTIFIER;
                    logout += LINE_BREAK_SEQUENCE;

                    if (!this.IsCancelled())
                    {
                        try
                        {
                            this.SendAndReceive(logout, ref asResponse);
                        }
                        catch (Exception e)
                        {
                            Disconnect();
                            m_bIsLoggedIn = false;
                            throw e;
                        }
                    }

                    Disconnect();
                }
                catch (Exception ex)
                {
                }

                // Cleared after both the success path and the swallowed-failure path, so Restore
                // reconnects next time.
                m_bIsLoggedIn = false;

                Log(LogTypeEnum.DEBUG, "[LOGOUT] Logout performed.");
            }

            Log(LogTypeEnum.DEBUG, "[LOGOUT] Logout complete.");
        }

        /// <summary>
        /// Quotes the name unless it already starts with a quote. INBOX is therefore sent and
        /// stored as "INBOX", and a value already stored in m_sCurrentFolder is not quoted twice
        /// when Restore passes it back. Any failure, including not being connected, is rethrown as
        /// a SelectFolderException.
        /// </summary>
        public override void SelectFolder(String sFolder)
        {
            try
            {

                if (!sFolder.StartsWith("\""))
                {
                    sFolder = "\"" + sFolder + "\"";
                }

                Log(LogTypeEnum.DEBUG, "[SELECTFOLDER] attempting folder select : " + sFolder);

                // A dropped session is restored without reselecting, because this call performs
                // the select itself. Missing stored settings surface as IMAP_ERR_NOTCONNECTED.
                if (m_bIsLoggedIn == false)
                {
                    try
                    {
                        Restore(false);
                    }
                    catch (ImapException ex)
                    {
                        if (ex.Type == ImapException.ImapErrorEnum.IMAP_ERR_INSUFFICIENT_DATA)
                        {
                            throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTCONNECTED, ex.Message);
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                }

                ImapException folderInfoEx = new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_SELECT, sFolder);
                ImapException invalidParamEx = new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_INVALIDPARAM);

                if (sFolder.Length == 0)
                    throw invalidParamEx;

                // When the same folder is already selected, the method returns without a SELECT. A
                // different folder clears the flag first, so a failed SELECT leaves nothing marked
                // selected. m_bIsExamined is not changed here.
                if (m_bIsSelected == true)
                {
                    if (m_sCurrentFolder == sFolder)
                    {
                        Log(LogTypeEnum.DEBUG, "[SELECTFOLDER] Folder already selected.");
                        return;
                    }
                    else m_bIsSelected = false;
                }

                ArrayList asResult = new ArrayList();

                string select = SELECT_COMMAND_IDENTIFIER;
                select += " " + sFolder;
                select += LINE_BREAK_SEQUENCE;

                try
                {
                    // The folder name and the flag are recorded as soon as the server answers with
                    // success, before the untagged lines are parsed.
                    if (SendAndReceive(select, ref asResult) == ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
                    {
                        this.m_sCurrentFolder = sFolder;
                        this.m_bIsSelected = true;
                    }
                    else
                    {
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_SELECT, sFolder +
                                ". Response: " + StringUtils.ArrayListToString(asResult, LINE_BREAK));
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }

                bool blGotTerminationString = false;

                // Each line is trimmed and stripped of the command identifier and line breaks, and
                // untagged lines are split on spaces. Word 1 is the count when word 2 is the
                // EXISTS or RECENT keyword; for UIDNEXT, word 3 without its last character is
                // parsed, so "4392]" gives 4392. The untagged test runs before the OK test, so an
                // untagged line containing OK never ends the loop.
                foreach (string asLine in asResult)
                {
                    if (asLine != null)
                    {
                        string sResult = asLine.Trim().Replace(IMAP_COMMAND_IDENTIFIER, string.Empty).Replace(LINE_BREAK, string.Empty);

                        if (sResult.IndexOf(IMAP_SERVER_RESPONSE_MARKER) != -1)
                        {
                            try
                            {
                                string[] asWords = sResult.Split(new char[] { ' ' });
                                if (asWords[2] == IMAP_SERVER_RESPONSE_EXISTS)
                                {
                                    this.m_nMessageCount = Convert.ToInt32(asWords[1]);
                                }
                                else if (asWords[2] == IMAP_SERVER_RESPONSE_RECENT)
                                {
                                    this.m_nRecentCount = Convert.ToInt32(asWords[1]);
                                }
                                else if (asWords[2] == IMAP_SERVER_RESPONSE_UIDN)
                                {
                                    string sUID = asWords[3].Substring(0, asWords[3].Length - 1);
                                    this.m_nUidNext = Convert.ToInt32(sUID);
                                }
                                continue;

                            }
                            catch (Exception ex)
                            {
                                // A line that is too short or not numeric is logged, reported
                                // unless cancelled, and skipped, so one bad line does not fail the
                                // SELECT.
                                logger.Warn("IMAP SELECT folder response parse error : " + sResult, ex);
                                Exception integrationException = new Exception("IMAP SELECT folder response parse error : " + sResult + ". Exception: " + ex.Message, ex);

                                if (!this.IsCancelled())
                                {
                                    ErrorAnalytics.SendToErrorTracker(integrationException, "imap", this, m_searchSettings, null);
                                }
                                continue;
                            }
                        }

                        if (sResult.IndexOf(IMAP_SERVER_RESPONSE_OK) != -1)
                        {
                            blGotTerminationString = true;
                            break;
                        }
                    }
                }

                // Without a non-untagged line containing OK, the select counts as failed even
                // though the server returned success.
                if (blGotTerminationString == false)
                {
                    throw folderInfoEx;
                }

                string strMessage = "[SELECTFOLDER] Folder selected successfully:" + m_nMessageCount.ToString() + ".";
                strMessage = strMessage + ", Recent:" + m_nRecentCount.ToString() + ".";
                if (m_nUidNext > 0)
                    strMessage += " UIDNEXT:" + m_nUidNext.ToString() + ".";

                Log(LogTypeEnum.DEBUG, "[SELECTFOLDER] Folder selected successfully.");
            }
            catch (System.Exception ex)
            {
                // Every error, including NOTCONNECTED from Restore and the parameter exceptions,
                // is logged and reported to the error tracker unless cancelled. A failure while
                // reporting is ignored, and the error is rethrown as a SelectFolderException.
                logger.Error("[SELECTFOLDER] Error occurred selecting folder. Message:" + ex.Message, ex);

                if (!this.IsCancelled())
                {
                    try
                    {
                        ErrorAnalytics.SendToErrorTracker(new Exception("[SELECTFOLDER] Error occurred selecting folder. Message:" + ex.Message, ex), "select", this, m_searchSettings);
                    }
                    catch (Exception e) { }
                }

                throw new SelectFolderException(ex);
            }
        }

        /// <summary>
        /// Rebuilds state.m_folders from a LIST of every folder under LIST_ROOT_FOLDER_PATTERN. It
        /// returns false for a null state or a non-success LIST reply, and true after the tree is
        /// stored. Any exception becomes a ListFoldersException.
        /// </summary>
        public bool ListFolders(ref BaseState state, string sFolder)
        {
            Log(LogTypeEnum.DEBUG, "[LISTFOLDERS] Attempting ListFolders." + sFolder);

            if (state == null)
            {
                return false;
            }

            Folder currentFolder = null;

            // A state without folders, or one whose root folder path is inbox in any case, gets a
            // fresh unnamed root. In the inbox case the current folder is pointed at that root as
            // well.
            if (state.m_folders == null)
            {
                currentFolder = new Folder(string.Empty, string.Empty);
            }
            else
            {
                currentFolder = state.m_folders;
                if (currentFolder.GetFullPath().ToLowerInvariant() == "inbox")
                {
                    currentFolder = new Folder(string.Empty, string.Empty);
                    state.m_folders = currentFolder;
                    state.m_currentFolder = state.m_folders; // inbox folder will be selected
                }
            }


            // Restored without reselecting, because LIST does not need a selected mailbox.
            if (m_bIsLoggedIn == false)
            {
                try
                {
                    Restore(false);
                }
                catch (ImapException ex)
                {
                    if (ex.Type == ImapException.ImapErrorEnum.IMAP_ERR_INSUFFICIENT_DATA)
                    {
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTCONNECTED);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            ArrayList asResult = new ArrayList();


            string listcmd = IMAP_COMMAND_LIST_IDENTIFIER;
            listcmd += " \"" + LIST_ROOT_FOLDER_PATTERN + "\"" + " \"*\"";
            listcmd += LINE_BREAK_SEQUENCE;

            try
            {
                if (SendAndReceive(listcmd, ref asResult) == ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
                {
                    // DeleteAll is called on the root before any reply line is added back through
                    // AddFolder, and ExpungeAll is called after the last one.
                    currentFolder.DeleteAll();
                    foreach (string r in asResult)
                    {
                        // The prefix is the list response marker followed by the lowercase LIST
                        // keyword, compared against the lowercased line, so the match ignores
                        // case. The rest must parse as an attribute atom list (NIL allowed), then
                        // a quoted delimiter, then the name. The name is read as a quoted string
                        // or, when it does not start with a quote, as a bare atom. Lines that fail
                        // any step are skipped.
                        string sListStart = IMAP_RESPONSE_LIST + IMAP_COMMAND_LIST_IDENTIFIER.ToLowerInvariant();
                        if (r.ToLowerInvariant().StartsWith(sListStart))
                        {
                            ArrayList asArray = new ArrayList();

                            string sResponseEnding = r.Substring(sListStart.Length);

                            string sFolderAttr = string.Empty, sTmpFolder = string.Empty;

                            if (this.ParseAtomList(ref sResponseEnding, asArray, true) &&
                                  this.ParseQuotedString(ref sResponseEnding, ref sFolderAttr))
                            {
                                sResponseEnding = sResponseEnding.Trim();

                                if (this.ParseQuotedString(ref sResponseEnding, ref sTmpFolder) ||
                                    (!sResponseEnding.StartsWith(@"""") && this.ParseString(ref sResponseEnding, ref sTmpFolder)))
                                {
                                    {
                                        Folder subFolder = currentFolder;

                                        string sLastFolderPath = string.Empty;
                                        // Splits the name on '/' and adds one level per segment.
                                        // Each AddFolder call is made on the folder returned by
                                        // the previous one, together with the path so far. For
                                        // Work/Clients/Acme the calls are ("Work", ""),
                                        // ("Clients", "Work") and ("Acme", "Work" +
                                        // FOLDER_SEPARATOR + "Clients").
                                        while (true)
                                        {
                                            string sMyFolder = sTmpFolder;
                                            int index = sTmpFolder.IndexOf('/');
                                            if (index != -1)
                                            {
                                                sMyFolder = sTmpFolder.Substring(0, index);
                                            }

                                            subFolder = subFolder.AddFolder(sMyFolder, sLastFolderPath);

                                            // The \noselect test looks at the whole LIST line.
                                            // When it matches, every folder added for that line,
                                            // parents included, is flagged NoSelect.
                                            if (r.ToLowerInvariant().Contains(@"\noselect"))
                                            {
                                                subFolder.NoSelect = true;
                                            }


                                            if (index == -1)
                                            {
                                                break;
                                            }

                                            if (sLastFolderPath == string.Empty)
                                            {
                                                sLastFolderPath = sMyFolder;
                                            }
                                            else
                                            {
                                                sLastFolderPath += Folder.FOLDER_SEPARATOR + sMyFolder;
                                            }

                                            sTmpFolder = sTmpFolder.Substring(index + 1);
                                        }
                                    }
                                }
                            }
                        }


                    }

                    currentFolder.ExpungeAll();

                    state.m_folders = currentFolder;

                    return true;

                }
            }
            catch (System.Exception ex)
            {
                // State is not updated on failure. The error is logged, reported unless cancelled,
                // and wrapped in a ListFoldersException.
                logger.Error("[LISTFOLDERS] Error occurred listing folders. Message:" + ex.Message, ex);

                if (!this.IsCancelled())
                {
                    try
                    {
                        ErrorAnalytics.SendToErrorTracker(new Exception("[LISTFOLDERS] Error occurred listing folders. Message:" + ex.Message, ex), "listfolders", this, m_searchSettings);
                    }
                    catch (Exception e) { }
                }

                throw new ListFoldersException(ex);
            }

            // Reached only when the LIST reply is not a success.
            return false;
        }
        /// <summary>
        /// Sends EXAMINE with the name as given, with no quoting, and reads EXISTS, RECENT and
        /// UIDNEXT from the reply. Unlike SelectFolder, it does not trim lines and does not catch
        /// parse errors per line, so a malformed untagged line makes this method throw.
        /// </summary>
        public void ExamineFolder(string sFolder)
        {
            Log(LogTypeEnum.DEBUG, "[EXAMINEFOLDER] Attempting examine folder." + sFolder);

            if (this.m_bIsLoggedIn == false)
            {
                try
                {
                    this.Restore(false);
                }
                catch (ImapException ie)
                {
                    if (ie.Type == ImapException.ImapErrorEnum.IMAP_ERR_INSUFFICIENT_DATA)
                    {
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTCONNECTED);
                    }
                    else
                    {
                        throw ie;
                    }

                }
            }


            ImapException folderInfoEx = new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_EXAMINE, sFolder);
            ImapException invalidParamEx = new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_INVALIDPARAM);

            if (sFolder.Length == 0)
            {
                throw invalidParamEx;
            }


            // Returns early only when the folder is already examined under the same name. A folder
            // that was selected but not examined is examined again.
            if (this.m_bIsExamined == true)
            {
                if (this.m_sCurrentFolder == sFolder)
                {
                    Log(LogTypeEnum.DEBUG, "[EXAMINEFOLDER] Folder already examined.");
                    return;
                }
                else this.m_bIsExamined = false;
            }


            ArrayList asResult = new ArrayList();

            string select = EXAMINE_COMMAND_IDENTIFIER;
            select += " " + sFolder;
            select += LINE_BREAK_SEQUENCE;

            try
            {
                // As in SelectFolder, the name and m_bIsExamined are set on a success reply before
                // the lines are checked.
                if (SendAndReceive(select, ref asResult) == ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
                {
                    this.m_sCurrentFolder = sFolder;
                    this.m_bIsExamined = true;
                }
                else
                {
                    throw folderInfoEx;
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            bool blGotTerminationString = false;

            foreach (string sLine in asResult)
            {

                // Untrimmed lines are split directly, so the word positions match SelectFolder
                // only for lines without leading spaces.
                if (sLine.IndexOf(IMAP_SERVER_RESPONSE_MARKER) != -1)
                {
                    string[] asWords = sLine.Split(new char[] { ' ' });
                    if (asWords[2] == IMAP_SERVER_RESPONSE_EXISTS)
                    {
                        this.m_nMessageCount = Convert.ToInt32(asWords[1]);
                    }
                    else if (asWords[2] == IMAP_SERVER_RESPONSE_RECENT)
                    {
                        this.m_nRecentCount = Convert.ToInt32(asWords[1]);
                    }
                    else if (asWords[2] == IMAP_SERVER_RESPONSE_UIDN)
                    {
                        string sUID = asWords[3].Substring(0, asWords[3].Length - 1);
                        this.m_nUidNext = Convert.ToInt32(sUID);
                    }
                    continue;
                }

                if (sLine.IndexOf(IMAP_SERVER_RESPONSE_OK) != -1)
                {
                    blGotTerminationString = true;
                    break;
                }
            }

            // If no reply line contains OK, folderInfoEx is thrown.
            if (blGotTerminationString == false)
            {
                throw folderInfoEx;
            }


            string strMessage = "[EXAMINEFOLDER] Folder examined successfully:" + this.m_nMessageCount.ToString() + ".";
            strMessage = strMessage + ", Recent " + this.m_nRecentCount.ToString() + ".";
            if (this.m_nUidNext > 0)
                strMessage += " UIDNEXT:" + this.m_nUidNext.ToString() + ".";

            Log(LogTypeEnum.DEBUG, "[EXAMINEFOLDER] Folder examined successfully.");
        }

        /// <summary>
        /// The null folder argument appears only in the log line.
        /// </summary>
        public override bool GetFolders(ref BaseState state)
        {
            return ListFolders(ref state, null);
        }
        /// <summary>
        /// Logs in again with the stored settings and can return to the folder that was open. It
        /// needs stored settings with a non-empty host, username and password; otherwise it throws
        /// IMAP_ERR_INSUFFICIENT_DATA, which the folder and fetch methods translate into
        /// IMAP_ERR_NOTCONNECTED.
        /// </summary>
        public override void Restore(bool bSelectFolder)
        {
            Log(LogTypeEnum.DEBUG, "[RESTORE] Attempting to restore.");

            ImapException insufficientDataEx = new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_INSUFFICIENT_DATA);

            if (this.m_mailServerSettings == null ||
                this.m_mailServerSettings.Host.Length == 0 ||
                this.m_mailServerSettings.Username.Length == 0 ||
                this.m_mailServerSettings.Password.Length == 0)
            {
                throw insufficientDataEx;
            }

            try
            {
                // Clearing the flag keeps LoginInternal from taking its already-connected early
                // return, so a new connection is made.
                this.m_bIsLoggedIn = false;

                this.Login(this.m_mailServerSettings, m_statsUpdater);

                // The matching flag is cleared before reselecting so that SelectFolder or
                // ExamineFolder does not return early with "already selected". With neither flag
                // set, the stored folder is selected. An empty stored folder means nothing is
                // reselected.
                if (bSelectFolder)
                {
                    if (this.m_sCurrentFolder.Length > 0)
                    {
                        if (this.m_bIsSelected)
                        {
                            this.m_bIsSelected = false;
                            this.SelectFolder(m_sCurrentFolder);
                        }
                        else if (this.m_bIsExamined)
                        {
                            this.m_bIsExamined = false;
                            this.ExamineFolder(m_sCurrentFolder);
                        }
                        else
                        {
                            this.SelectFolder(m_sCurrentFolder);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                if (e != null)
                    Log(LogTypeEnum.ERROR, "[RESTORE] error occurred : " + e.Message);
                throw e;
            }

            Log(LogTypeEnum.DEBUG, "[RESTORE] restore completed successfully.");
        }

        /// <summary>
        /// Used after a failed command. Unless cancelled, it logs out (ignoring errors) and calls
        /// Restore(true) to reconnect and reselect, wrapping any failure with the m_r tag. When
        /// cancelled it throws instead, which stops the caller's retry.
        /// </summary>
        protected override void TryReconnect()
        {
            if (!IsCancelled())
            {
                try
                {
                    Log(LogTypeEnum.DEBUG, DEBUG_LOG_IDENTIFIER + m_r + "Cannot talk to server. Error=X1002. Attempting Logout.");
                    try
                    {
                        Log(LogTypeEnum.DEBUG, DEBUG_LOG_IDENTIFIER + m_r + DEBUG_NOT_FINE_NOT_COMPLETED_RETRY_LOGOUT_LINE);
                        LogOut();
                    }
                    catch (Exception ex)
                    {
                    }
                    Log(LogTypeEnum.DEBUG, DEBUG_LOG_IDENTIFIER + m_r + DEBUG_NOT_FINE_NOT_COMPLETED_RETRY_RESTORE_LINE);
                    Restore(true);
                }
                catch (Exception ex)
                {
                    throw new Exception(DEBUG_LOG_IDENTIFIER + m_r + "Resume failed. Throwing exception to error out:" + ex.Message, ex);
                }
            }
            else
            {
                Log(LogTypeEnum.DEBUG, DEBUG_LOG_IDENTIFIER + m_r + "Cancelling thread...");
                throw new Exception(DEBUG_LOG_IDENTIFIER + m_r + " - Terminating...");
            }
        }

        /// <summary>
        /// True when the quota is unlimited or usage is strictly below the limit, so 900 of 1000 KB
        /// passes and 1000 of 1000 fails. When no usable quota line was parsed, both values stay 0
        /// and the result is false.
        /// </summary>
        public bool HasEnoughQuota(string sFolderName)
        {
            try
            {
                bool bUnlimitedQuota = false;
                int usedKBytes = 0;
                int MaxKBytes = 0;

                this.GetQuota(sFolderName, ref bUnlimitedQuota, ref usedKBytes, ref MaxKBytes);

                if (bUnlimitedQuota ||
                    usedKBytes < MaxKBytes)
                {
                    return true;
                }

                return false;
            }
            catch (ImapException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends the quota command for sFolderName and fills the three outputs, which start as
        /// false, 0 and 0. A non-success reply returns with those defaults and no exception. A
        /// success reply also records the folder as current and examined, which affects
        /// ExamineFolder's early return and what Restore reselects.
        /// </summary>
        public void GetQuota(string sFolderName, ref bool bUnlimitedQuota, ref int nUsedKBytes, ref int nTotalKBytes)
        {
            bool blGotTerminationString = false;

            bUnlimitedQuota = false;
            nUsedKBytes = 0;
            nTotalKBytes = 0;

            if (m_bIsLoggedIn == false)
            {
                try
                {
                    Restore(false);
                }
                catch (ImapException ex)
                {
                    if (ex.Type == ImapException.ImapErrorEnum.IMAP_ERR_INSUFFICIENT_DATA)
                    {
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTCONNECTED);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (sFolderName.Length == 0)
            {
                throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_INVALIDPARAM);
            }

            ArrayList asResult = new ArrayList();

            string getquota = IMAP_COMMAND_GQUOTA_IDENTIFIER;
            getquota += " " + sFolderName + LINE_BREAK_SEQUENCE;

            try
            {
                if (SendAndReceive(getquota, ref asResult) == ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
                {
                    this.m_sCurrentFolder = sFolderName;
                    this.m_bIsExamined = true;

                    string sQuotaStart = IMAP_RESPONSE_LIST;
                    sQuotaStart += IMAP_RESPONSE_QUOTA;

                    foreach (string sLine in asResult)
                    {
                        // Quota lines start with the list prefix plus the QUOTA keyword, and the
                        // text between the first '(' and the following ')' is read. When there are
                        // three words and the first equals Locale.STORAGE, the next two are usage
                        // and limit, so (X 512 2048) with X equal to that constant gives 512 and
                        // 2048. Empty parentheses mean unlimited.
                        if (sLine.StartsWith(sQuotaStart))
                        {
                            int nLeftBracket = sLine.IndexOf('(');
                            int nRightBracket = sLine.IndexOf(')', nLeftBracket);

                            if (nLeftBracket != -1 &&
                                nRightBracket != -1 &&
                                nRightBracket > nLeftBracket)
                            {

                                string sInnerQuota = sLine.Substring(nLeftBracket + 1, nRightBracket - nLeftBracket - 1);
                                if (sInnerQuota.Length > 0)
                                {
                                    string[] vals = sInnerQuota.Split(new char[] { ' ' });
                                    if (vals.Length == 3 &&
                                        vals[0] == Locale.STORAGE)
                                    {
                                        nUsedKBytes = Convert.ToInt32(vals[1], 10);
                                        nTotalKBytes = Convert.ToInt32(vals[2], 10);
                                    }
                                    else
                                    {
                                        // Unrecognized content, or a line without brackets, breaks
                                        // out of the loop before the OK line is seen. That leads
                                        // to IMAP_ERR_QUOTA being thrown below.
                                        string strLog = "[GETQUOTA] WARNING: unknown response inside Quota response: " + sInnerQuota;
                                        Log(LogTypeEnum.ERROR, strLog);
                                        break;
                                    }
                                }
                                else
                                {
                                    bUnlimitedQuota = true;
                                }
                            }
                            else
                            {
                                string strLog = "[GETQUOTA] WARNING: expected bracketed quota information, but found none: " + sLine;
                                Log(LogTypeEnum.ERROR, strLog);
                                break;
                            }
                            // Skips the OK test for the quota line itself.
                            continue;
                        }

                        if (sLine.IndexOf(IMAP_SERVER_RESPONSE_OK) != -1)
                        {
                            blGotTerminationString = true;
                            break;
                        }
                    }

                    if (blGotTerminationString == false)
                    {
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_QUOTA);
                    }

                    if (bUnlimitedQuota)
                    {
                        Log(LogTypeEnum.DEBUG, "[GETQUOTA] Getquota completed successfully.");
                    }
                    else
                    {
                        string strMessage = "[GETQUOTA] Getquota completed successfully:" + nUsedKBytes.ToString() + "/" + nTotalKBytes.ToString() + ".";
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

        }

        /**
         * <summary>Constructs the search criteria for the whole search process (different from the search criteria of the sub-searches</summary>
         */
        ImapSearchCriteria BuildSearchCriteria(AdvancedSearchSettings searchSettings)
        {
            // Combines three independent filters: a UID lower bound from the saved folder state,
            // an attachment filter, and either rule-group date bounds or the simple header fields.
            // The UID bound is added only when the saved greatest UID is positive, so a fresh
            // state adds no UID bound.
            string strTmp = null;
            ImapSearchCriteria criteria = new ImapSearchCriteria();

            logger.Debug("Making IMAP search criteria...");

            if (searchSettings.m_baseState != null)
            {
                long largestUidTillNow = ((ImapBaseState)searchSettings.m_baseState).m_currentFolder.GetGreatestUID();
                logger.Debug("Going to addMessageIDLargerThan. - greatestUidTillNow=" + largestUidTillNow);

                if (largestUidTillNow > 0)
                {
                    criteria.addMessageIDLargerThan(largestUidTillNow);
                }

            }

            logger.Debug("Adding criteria");

            // Unless inline attachments are wanted, servers with the X-GM-RAW extension get an
            // attachment criterion and other servers a multipart criterion.
            if (searchSettings.SearchInlinedAttachments == false)
            {
                if (m_supportsXGMRAW)
                {
                    criteria.addGMailAttachment();
                }
                else
                {
                    criteria.addMultipart();
                }
            }

            if (searchSettings.AreRuleGroupsEnabled() && searchSettings.RuleGroups != null)
            {
                logger.Debug("searchSettings.RuleGroups != null");

                // A user start date fixes the lower bound. Without one, minDate starts at
                // DateTime.MaxValue as a none-found marker and is lowered by rule dates. The end
                // date works the same way, starting from DateTime.MinValue.
                bool blDateFromSearchGiven = (searchSettings.RuleGroupStartDate != DateTime.MinValue);
                DateTime minDate = (blDateFromSearchGiven) ? searchSettings.RuleGroupStartDate : DateTime.MaxValue;
                // This will either store the user selected "From" date if it's the earliest of the search text From dates,
                // or the earliest From date in the search text.
                string sDateFrom = null;

                bool blAllFromDatesSet = false;

                bool blDateToSearchGiven = (searchSettings.RuleGroupEndDate != DateTime.MinValue);
                DateTime maxDate = (blDateToSearchGiven) ? searchSettings.RuleGroupEndDate : DateTime.MinValue;
                // This will either store the user selected "To" date if it's the latest of the search text To dates,
                // or the latest To date in the search text.
                string sDateTo = null;

                bool blAllToDatesSet = false;

                if (!blDateFromSearchGiven || !blDateToSearchGiven)
                {
                    // Only go through rules if from dates and to dates were not already specified
                    // So either we find relevant rules inside the rule set, or we use the earliest/latest from the search string.
                    // If neither are present, from/to date will be entirely ignored.
                    foreach (RuleGroup ruleGroup in searchSettings.RuleGroups)
                    {
                        if (!ruleGroup.DisableRuleGroup)
                        {
                            // Within each enabled group, a FROM rule clears toDatesInRuleGroup and
                            // a TO rule clears fromDatesInRuleGroup. toDatesInRuleGroup still
                            // being true therefore means the group has no FROM rule, and the
                            // reverse holds for fromDatesInRuleGroup.
                            bool fromDatesInRuleGroup = true;
                            bool toDatesInRuleGroup = true;

                            foreach (EMailRule rule in ruleGroup.RegexRulesList)
                            {
                                MailAttachmentDownloader.BaseTools.Rules.RuleFilterType filter = rule.FilterType;
                                string sSearchCriteria = rule.Regex;
                                switch (filter)
                                {
                                    case MailAttachmentDownloader.BaseTools.Rules.RuleFilterType.EMAIL_DATE_FROM:
                                        // Rule dates go through DateTime.Parse, so rule text that
                                        // is not a date throws out of this method.
                                        DateTime dt_searchCriteria = DateTime.Parse(sSearchCriteria, CultureInfo.CreateSpecificCulture(string.Empty));
                                        // Keeps the earliest FROM date and its original rule text.
                                        // With groups whose FROM dates are D1 and an earlier D2,
                                        // minDate ends at D2 and sDateFrom holds D2's rule string.
                                        if (dt_searchCriteria <= minDate && !blDateFromSearchGiven)
                                        {
                                            minDate = dt_searchCriteria;
                                            sDateFrom = rule.Regex;
                                        }
                                        toDatesInRuleGroup = false;
                                        break;

                                    case MailAttachmentDownloader.BaseTools.Rules.RuleFilterType.EMAIL_DATE_TO:
                                        DateTime dt2_searchCriteria = DateTime.Parse(sSearchCriteria, CultureInfo.CreateSpecificCulture(string.Empty));
                                        if (dt2_searchCriteria >= maxDate && !blDateToSearchGiven)
                                        {
                                            maxDate = dt2_searchCriteria;
                                            sDateTo = rule.Regex;
                                        }
                                        fromDatesInRuleGroup = false;
                                        break;
                                }
                            }

                            // A single enabled group without a FROM rule sets blAllFromDatesSet,
                            // which later suppresses the global start date, since that group
                            // places no lower bound. TO rules and the end date follow the same
                            // logic.
                            if (toDatesInRuleGroup && !blDateFromSearchGiven)
                                blAllFromDatesSet = true;

                            if (fromDatesInRuleGroup && !blDateToSearchGiven)
                                blAllToDatesSet = true;
                        }
                    }
                }

                // A start date is added when it is not suppressed and a date was found or given.
                // The rule's own text is sent when a rule supplied the bound; a user date is
                // formatted as dd-MMM-yyyy with the same culture used for parsing.
                if (!blAllFromDatesSet && minDate != DateTime.MaxValue)
                {
                    sDateFrom = (sDateFrom == null) ? minDate.ToString("dd-MMM-yyyy", CultureInfo.CreateSpecificCulture(string.Empty)) : sDateFrom;
                    logger.Debug("Going to addDateFrom. - " + sDateFrom);
                    criteria.addDateFrom(sDateFrom);
                }

                if (!blAllToDatesSet && maxDate != DateTime.MinValue)
                {
                    sDateTo = (sDateTo == null) ? maxDate.ToString("dd-MMM-yyyy", CultureInfo.CreateSpecificCulture(string.Empty)) : sDateTo;
                    logger.Debug("Going to addDateTo. - " + sDateTo);
                    criteria.addDateTo(sDateTo);
                }

            }
            else
            {
                // Without enabled rule groups, the size bound is added unconditionally. Each
                // non-blank header setting (from, to, cc/bcc, subject, body, start date and end
                // date) adds its criterion, read from MailSearchHeaderSettings by MailSearchHeader
                // index.
                logger.Debug("It is a first time search with simple strings specified...");

                criteria.addLargerThan(searchSettings.SizeGreaterThan);

                strTmp = null;

                strTmp = searchSettings.MailSearchHeaderSettings[(int)MailSearchHeader.FROM_ADDR];
                if (!String.IsNullOrWhiteSpace(strTmp))
                {
                    criteria.addFrom(strTmp);
                }

                strTmp = searchSettings.MailSearchHeaderSettings[(int)MailSearchHeader.TO_ADDR];
                if (!String.IsNullOrWhiteSpace(strTmp))
                {
                    criteria.addTo(strTmp);
                }

                strTmp = searchSettings.MailSearchHeaderSettings[(int)MailSearchHeader.CC_ADDR];
                if (!String.IsNullOrWhiteSpace(strTmp))
                {
                    criteria.addCCorBCC(strTmp);
                }

                strTmp = searchSettings.MailSearchHeaderSettings[(int)MailSearchHeader.SUBJECT_TEXT];
                if (!String.IsNullOrWhiteSpace(strTmp))
                {
                    criteria.addSubject(strTmp);
                }

                strTmp = searchSettings.MailSearchHeaderSettings[(int)MailSearchHeader.BODY_TEXT];
                if (!String.IsNullOrWhiteSpace(strTmp))
                {
                    criteria.addBody(strTmp);
                }

                strTmp = searchSettings.MailSearchHeaderSettings[(int)MailSearchHeader.START_DATE];
                if (!String.IsNullOrWhiteSpace(strTmp))
                {
                    criteria.addDateFrom(strTmp);
                }

                strTmp = searchSettings.MailSearchHeaderSettings[(int)MailSearchHeader.END_DATE];
                if (!String.IsNullOrWhiteSpace(strTmp))
                {
                    criteria.addDateTo(strTmp);
                }
            }

            return criteria;
        }

        /// <summary>
        /// Searches m_sCurrentFolder using the settings' saved state.
        /// </summary>
        public override BaseState SearchMessage(AdvancedSearchSettings settings, bool bExactMatch, System.Collections.ArrayList asSearchResult)
        {
            return this.SearchMessage_InboxPart(settings.m_baseState, m_sCurrentFolder, settings, bExactMatch, asSearchResult);
        }

        public override BaseState GetNewState()
        {
            return new ImapBaseState();
        }

        /// <summary>
        /// Restores the session with reselect if needed, requires a selected or examined folder and
        /// a non-empty message id, then fetches through the eight-argument downloadToString.
        /// Restore errors keep their type except INSUFFICIENT_DATA, which becomes NOTCONNECTED.
        /// ImapExceptions from the fetch are rethrown with an "Error" prefix and the same type.
        /// </summary>
        private bool DownloadPart(ref BaseState state, TransientState tState, string sName, string messageid,
           string sMessagePart, ref string data, BinaryWriter writer, string contenttransferencoding)
        {
            if (m_bIsLoggedIn == false)
            {
                try
                {
                    Restore(true);
                }
                catch (ImapException ex)
                {
                    string msg = ((ex.Message == null) ? string.Empty : ex.Message);
                    if (ex.Type != ImapException.ImapErrorEnum.IMAP_ERR_INSUFFICIENT_DATA)
                    {
                        throw new ImapException(ex.Type, "Error downloading - " + msg);
                    }
                    else
                    {
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTCONNECTED, "Error downloading, not connected - " + msg);
                    }
                }
            }

            if (m_bIsSelected == false && m_bIsExamined == false)
            {
                throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTSELECTED, "not selected.");
            }

            if (messageid.Length == 0)
            {
                throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_INVALIDPARAM, "messageid is empty");
            }

            string sFixedMessagePart = sMessagePart;

            try
            {
                // The eight-argument overload names its first two strings messageid and
                // sResponseUid, but here they receive sName and the message id. The nine-argument
                // overload then uses them as the name and the UID.
                return this.downloadToString(ref state, tState, sName, messageid, sFixedMessagePart, ref data, writer, contenttransferencoding);
            }
            catch (ImapException ex)
            {
                string msg = ((ex.Message == null) ? "unkown error" : ex.Message);
                throw new ImapException(ex.Type, "Error " + msg);
            }
        }

        /// <summary>
        /// Fetches the header of one part into asMessageHeader as key/value pairs, and an empty
        /// part number requests "mime". The Restore and validation rules are the same as in
        /// DownloadPart.
        /// </summary>
        public void FetchPartHeader(string sMessageUID, string sMessagePart, ArrayList asMessageHeader)
        {
            string strRequest;

            if (m_bIsLoggedIn == false)
            {
                try
                {
                    Restore(true);
                }
                catch (ImapException ex)
                {
                    if (ex.Type == ImapException.ImapErrorEnum.IMAP_ERR_INSUFFICIENT_DATA)
                    {
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTCONNECTED);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (m_bIsSelected == false && m_bIsExamined == false)
            {
                throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTSELECTED);
            }

            if (sMessageUID.Length == 0)
            {
                throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_INVALIDPARAM);
            }

            strRequest = sMessagePart;

            if (strRequest.Length == 0)
            {
                strRequest = "mime";
            }

            try
            {
                this.fetchMessageHeader(sMessageUID, strRequest, asMessageHeader);
            }
            catch (ImapException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Skips messages the state already records as downloaded. Otherwise it fetches FLAGS and a
        /// fixed set of header fields, writes them into an optional XML BODY element, hands the
        /// header list to tState, and then walks the body structure through GetBodyStructure2.
        /// </summary>
        public void FetchMessage(ref BaseState state, TransientState tState, string sMessageUID, XmlTextWriter oXmlWriter, bool bFetchBody)
        {
            if (m_bIsLoggedIn == false)
            {
                Log(LogTypeEnum.ERROR, "[FETCH] NOT LOGGGED IN ");
                try
                {
                    Restore(true);
                }
                catch (ImapException ex)
                {
                    if (ex.Type == ImapException.ImapErrorEnum.IMAP_ERR_INSUFFICIENT_DATA)
                    {
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTCONNECTED);
                    }
                    else
                    {
                        throw ex;
                    }
                }

                Log(LogTypeEnum.ERROR, "[FETCH] NOW LOGGED IN ");
            }

            if (m_bIsSelected == false && m_bIsExamined == false)
            {
                Log(LogTypeEnum.ERROR, "[FETCH] NOT SELECTED IN ");
                throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTSELECTED);
            }

            try
            {
                if (state != null && ((ImapBaseState)state).HasBeenDownloaded(state.m_currentFolder, sMessageUID))
                {
                    logger.Info("Not fetching details of part for message id " + sMessageUID);
                    return;
                }

                ArrayList asMessageHeader = new ArrayList();

                fetchMessageHeader(sMessageUID, "(FLAGS BODY.PEEK[HEADER.FIELDS (CONTENT-TYPE CONTENT-TRANSFER-ENCODING " +
                      "CONTENT-ID CONTENT-DISPOSITION CONTENT-DESCRIPTION SUBJECT FROM DATE MESSAGE-ID SENDER REPLY-TO RETURN-PATH)])", asMessageHeader);

                if (oXmlWriter != null)
                {
                    oXmlWriter.WriteStartElement("BODY");
                    oXmlWriter.WriteAttributeString("noname", "(FLAGS BODY.PEEK[HEADER.FIELDS (CONTENT-TYPE CONTENT-TRANSFER-ENCODING " +
                      "CONTENT-ID CONTENT-DISPOSITION CONTENT-DESCRIPTION SUBJECT FROM DATE MESSAGE-ID SENDER REPLY-TO RETURN-PATH)])");

                    // asMessageHeader alternates key and value, so the loop steps by two and
                    // writes each pair as an element named after the header key.
                    int nHeaderSize = asMessageHeader.Count;
                    for (int i = 0; i < nHeaderSize; i += 2)
                    {
                        if (oXmlWriter != null)
                        {
                            oXmlWriter.WriteElementString(asMessageHeader[i].ToString(), asMessageHeader[i + 1].ToString());
                        }
                    }

                    if (!IsMultipart(asMessageHeader))
                    {
                        oXmlWriter.WriteStartElement("BODY");
                        oXmlWriter.WriteAttributeString("noname", "part1");
                    }
                }

                // The id and the header are stored before GetBodyStructure2 runs, so the part
                // callbacks invoked during body parsing can read them.
                if (tState != null)
                {
                    tState.m_id = sMessageUID;
                    tState.SetMessageHeader(asMessageHeader);
                }

                GetBodyStructure2(ref state, tState, sMessageUID, oXmlWriter, bFetchBody);

                if (oXmlWriter != null)
                {
                    oXmlWriter.WriteEndElement(); /*End of Body element*/
                }
            }
            catch (ImapException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Null arguments are replaced with empty states. A new BaseState reaches the caller
        /// through ref, while a new TransientState is seen only by this call chain.
        /// </summary>
        public override void GetBodyStructure(ref BaseState state, TransientState tState, string sMessageUID, XmlTextWriter oXmlWriter, bool bFetchBody)
        {
            if (state == null)
            {
                logger.Warn("Why is the state null...");
                state = new ImapBaseState();
            }

            if (tState == null)
            {
                logger.Warn("Why is the tState null...");
                tState = new TransientState();
            }

            FetchMessage(ref state, tState, sMessageUID, oXmlWriter, bFetchBody);
        }

        /// <summary>
        /// Wraps GetBodyStructure2_unsafe in before and after usage notifications. The after
        /// notification is in finally, so it is sent even when parsing throws.
        /// </summary>
        public void GetBodyStructure2(ref BaseState state, TransientState tState, String sMessageUID,
            XmlTextWriter oXmlWriter, bool bFetchBody)
        {
            MethodInfoUsageNotifier.NotifyBeforeMethodExecution(this, MethodInfo.GetCurrentMethod());

            try
            {
                GetBodyStructure2_unsafe(ref state, tState, sMessageUID,
                    oXmlWriter, bFetchBody);
            }
            finally
            {

                MethodInfoUsageNotifier.NotifyAfterMethodExecution(this, MethodInfo.GetCurrentMethod());
            }
        }

        private void SetPartSize(ref BaseState state, TransientState tState, string newSize)
        {
        }

        /// <summary>
        /// Fetches the message's text into the transient state once, when its rules or extractions
        /// search the body.
        /// </summary>
        public void DownloadAndSetMailMessage(ref BaseState state,
                                               TransientState tState, string messageid, bool saveBody)
        {
            // Fetches only when saveBody is true, tState exists, tState.m_body is still null and a
            // body search is required. The TEXT section is fetched with no transfer encoding, so
            // its bytes are kept undecoded.
            if (!saveBody || tState == null || tState.m_body != null || !tState.m_requiresBodySearch)
            {
                return;
            }
            string data = null;
            downloadToString(ref state, tState, messageid, "TEXT", null, ref data);
            tState.SetBody(data);
        }

        /// <summary>
        /// Fetches a part into a memory stream through DownloadPart and then reads the stream back
        /// as text into data. The name passed down is a "[downloadToString:" tag plus the id, used
        /// for logging and by WriteRawAttachment. Errors are logged, reported unless cancelled, and
        /// rethrown, and the writer and stream are closed in finally.
        /// </summary>
        public void downloadToString(ref BaseState state
            , TransientState tState, String messageid, String partNum, String contenttransferencoding, ref String data)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            try
            {
                string msg = "[downloadToString:" + messageid;
                logger.Debug("[downloadToString:" + msg + ". Entering.]");
                DownloadPart(ref state, tState, msg, messageid, partNum,
                      ref data, writer, contenttransferencoding);

                writer.Flush();

                ms.Flush();
                ms.Position = 0;

                StreamReader reader = new StreamReader(ms);
                // StreamReader decodes the bytes with its default UTF-8 handling.
                data = reader.ReadToEnd();
                logger.Debug("[downloadToString:" + msg + ". Returning.]");

            }
            catch (Exception e)
            {
                LogAllExceptions("[downloadToString:", LogTypeEnum.ERROR, e);

                if (!this.IsCancelled())
                {
                    try
                    {
                        ErrorAnalytics.SendToErrorTracker(new Exception("[downloadToString: error occurred selecting message. Message:" + e.Message, e), "message", this, m_searchSettings, tState);
                    }
                    catch (Exception ex) { }
                }
                throw e;
            }
            finally
            {
                try
                {
                    if (writer != null)
                        writer.Close();
                    if (ms != null)
                        ms.Close();
                }
                catch (Exception e) { }
            }
        }

        /// <summary>
        /// Saves one attachment part to filename, using the stream and writer that createFile
        /// supplies. When createFile declines and the status is already known, the part is marked
        /// done. Otherwise the part is streamed through DownloadPart. Afterwards the file is
        /// deleted on failure or given the message date as its creation time on success, and the
        /// outcome is recorded in tState and reported as status events. Exceptions are wrapped with
        /// a "[downloadAttachment:" prefix.
        /// </summary>
        public bool downloadAttachment(ref BaseState state
            , TransientState tState, String messageid, String partNum, String name, string filename,
            String contenttransferencoding)
        {
            try
            {
                logger.Debug("[downloadAttachment: " + filename);

                bool returnValue = false;

                System.IO.FileStream fStream = null;
                BinaryWriter writer = null;

                bool download_status_already_known;
                // A false return from createFile ends the call with false. filename is passed by
                // ref and may be changed by it.
                if (!createFile(ref state, tState, messageid, partNum, name,
                    ref filename, out fStream, out writer, out download_status_already_known))
                {
                    if (download_status_already_known)
                        ((ImapBaseState)state).DownloadDone(state.m_currentFolder, this, messageid, filename);

                    logger.Debug("[downloadAttachment: " + filename + ". Not downloading because skip or overwrite status was provided. returning]");
                    return returnValue;
                }

                // A file already recorded as downloaded for this message returns false without
                // fetching.
                if (state != null && ((ImapBaseState)state).HasBeenDownloaded(state.m_currentFolder, messageid, filename))
                {
                    logger.Debug("[downloadAttachment: " + filename + ". Download already completed.]");
                    return returnValue;
                }

                Exception exception = null;

                try
                {
                    logger.Debug("[downloadAttachment: " + filename + ". Entering.]");
                    string dataNotUsed = string.Empty;
                    UpdateStatus(new BaseEvent(ProcessMailEventType.MESSAGE_DOWNLOAD_START,
                        "Downloading...", filename));


                    // The below calls fetch and eventually writing file
                    returnValue = DownloadPart(ref state, tState, filename, messageid,
                        partNum, ref dataNotUsed, writer, contenttransferencoding);

                    logger.Debug("[downloadAttachment: " + filename + ". Returning.]");
                }
                catch (System.Exception ex)
                {

                    // Kept so the finally block can tell a thrown failure from a plain false
                    // result.
                    exception = ex;

                    LogAllExceptions("[downloadAttachment: ", LogTypeEnum.ERROR, ex);

                    throw ex;

                }
                finally
                {
                    try
                    {
                        if (writer != null)
                        {
                            writer.Close();
                        }
                    }
                    catch (System.Exception e) { }

                    try
                    {
                        if (fStream != null)
                        {
                            fStream.Close();
                        }
                    }
                    catch (System.Exception e) { }

                    try
                    {
                        // This cleanup runs before any exception propagates. A failed download's
                        // file is deleted, and a saved file gets the message time as its creation
                        // time when tState exists.
                        if (returnValue == false)
                        {
                            System.IO.File.Delete(filename);
                        }
                        else
                        {
                            System.IO.FileInfo fInfo = new System.IO.FileInfo(filename);
                            if (fInfo != null && tState != null)
                            {
                                fInfo.CreationTime = tState.m_dateTime;
                            }
                        }
                    }
                    catch (System.Exception e) { }

                    if (returnValue)
                    {
                        tState.AddSavedFile(filename, GetLocalDB());

                        UpdateStatus(new FileDownloadCompleteEvent(ProcessMailEventType.MESSAGE_SAVE_END,
                            "Saved " + filename, filename, tState));
                    }
                    else
                    {
                        // When cancelled, a false result is reported as stopped. When an exception
                        // occurred, it runs the rule group's error actions, sends an analytics
                        // event, reports the failure and records the file with its reason. A false
                        // result with no exception and no cancel adds no record.
                        if (this.IsCancelled())
                        {
                            UpdateStatus(new BaseEvent(ProcessMailEventType.DOWNLOAD_FAIL,
                                "Download stopped - " + filename, filename));
                        }
                        else if (exception != null)
                        {
                            ProcessMailWorker.runErrorActions(this, tState.m_matchingRuleGroup, state, tState,
                                messageid, partNum.ToString(), name, filename,
                                (exception != null) ? exception.Message : "Unspecified error occurred while downloading.", false);

                            string errorInfo = (exception == null) ? "UnKnown Reason" : exception.Message;

                            MailAttachmentDownloader.Analytics.Analytics.sendAnalyticsEvent(MailAttachmentDownloader.Analytics.AnalyticsType.FILES_ERROR_REASON, errorInfo, "-1", new List<string> { errorInfo });

                            UpdateStatus(new BaseEvent(ProcessMailEventType.DOWNLOAD_FAIL,
                                "Download Failed - Reason:" + errorInfo, filename));

                            tState.AddSavedFile(filename, "Failed - " + errorInfo, GetLocalDB());
                        }
                    }
                }


                return returnValue;

            }
            catch (Exception e)
            {
                throw new Exception("[downloadAttachment: " + e.Message, e);
            }
        }

        /// <summary>
        /// Consumes text up to and including the ')' that closes the current level, recursing into
        /// each nested '(' group. For "a (b c) d) rest", the nested call eats "b c)", and the outer
        /// loop then stops at the ')' after d, leaving " rest". Reaching the end without a ')'
        /// throws "Inconsistent Body Structure". Errors are logged and rethrown.
        /// </summary>
        public void ParseTillNext(ref string sBodyStruct)
        {
            try
            {
                if (sBodyStruct.Length == 0)
                {
                    return;
                }

                int i = 0;

                while (sBodyStruct[i] != ')')
                {
                    if (sBodyStruct[i] == '(')
                    {
                        sBodyStruct = sBodyStruct.Substring(i + 1);

                        ParseTillNext(ref sBodyStruct);
                        // Scanning restarts at 0 because the recursive call has already removed
                        // the nested group from the string.
                        i = 0;
                    }
                    else
                    {
                        i++;
                    }

                    if (i == sBodyStruct.Length)
                    {

                        throw new System.Exception("Inconsistent Body Structure - '" + sBodyStruct + "'");
                    }

                }
                sBodyStruct = sBodyStruct.Substring(i + 1);

            }
            catch (System.Exception ex)
            {
                Log(LogTypeEnum.ERROR, "Error parsing body structure - " + sBodyStruct + ", " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Reads an unquoted token, with NIL giving "". When the token is non-empty, it appends the
        /// label and the token as a header pair; the label is also the log prefix. Returns the
        /// token, or null when parsing throws.
        /// </summary>
        private string ParseAtomHeader(ref string sBodyStruct, string sErrorOnFail, ref System.Collections.ArrayList asMessageHeader)
        {
            try
            {
                string s = string.Empty;
                if (!ParseString(ref sBodyStruct, ref s))
                {
                    Log(LogTypeEnum.ERROR, sErrorOnFail + " Cannot parse - " + sBodyStruct + "<-- remaining - data <--. full data = ");
                    return null;
                }

                if (s.Length > 0)
                {
                    asMessageHeader.Add(sErrorOnFail);
                    asMessageHeader.Add(s);
                }
                return s;
            }
            catch (System.Exception ex)
            {
                Log(LogTypeEnum.ERROR, sErrorOnFail + " Cannot parse - " + sBodyStruct + "<-- remaining - data <--. full data = " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Works like ParseAtomHeader but reads a quoted string or a {n} literal. It returns null
        /// when the text is neither of these nor NIL, so callers must handle null.
        /// </summary>
        private string ParseQuotedHeader(ref string sBodyStruct, string sErrorOnFail, ref System.Collections.ArrayList asMessageHeader)
        {
            try
            {
                string s = string.Empty;
                if (!ParseQuotedString(ref sBodyStruct, ref s))
                {
                    Log(LogTypeEnum.WARN, sErrorOnFail + " Cannot parse - " + sBodyStruct + "<-- remaining - data <--. full data = ");
                    return null;
                }

                if (s.Length > 0)
                {
                    asMessageHeader.Add(sErrorOnFail);
                    asMessageHeader.Add(s);
                }
                return s;
            }
            catch (System.Exception ex)
            {
                Log(LogTypeEnum.WARN, sErrorOnFail + " Cannot parse - " + sBodyStruct + "<-- remaining - data <--. full data = " + ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Scans key/value pairs for a mime-version key in any case and stores its DecodeMime value
        /// in m_partInfo[2], stopping at the first match. An odd trailing key ends the scan.
        /// m_partInfo must already exist; the single-part path creates it before ParseType calls
        /// this.
        /// </summary>
        private void ParseMimeVersionParameter(ArrayList asHeader)
        {
            if (asHeader == null)
            {
                return;
            }

            for (int i = 0; i < asHeader.Count; i += 2)
            {
                if (i + 1 >= asHeader.Count)
                {
                    Log(LogTypeEnum.DEBUG, "HEADER_TYPE: counter(" + i + ") broke before pair - header elements = " + asHeader);
                    return;
                }

                string key = (string)asHeader[i];
                string value = (string)asHeader[i + 1];

                if (key != null && key.ToLowerInvariant() == "mime-version")
                {
                    Log(LogTypeEnum.DEBUG, "Got MIME-Version as " + value);
                    m_partInfo[2] = MIME_EncodingUtil.DecodeMime(value);
                    Log(LogTypeEnum.DEBUG, "MIME-Version in Mime format is " + m_partInfo[2]);
                    return;
                }
            }
        }

        /// <summary>
        /// Looks for a name= parameter after the first ';' of a built description such as
        /// "APPLICATION - PDF; NAME=a.pdf". It trims quotes and spaces from the value, decodes it
        /// with DecodeMime and stores it in m_partInfo[2]. The key must be exactly name, in any
        /// case, with no space before '='. Errors, including a null input, are logged and
        /// swallowed.
        /// </summary>
        private void ParseContentTypeName(String sContentTypeLine)
        {
            try
            {
                sContentTypeLine = sContentTypeLine.Trim();
                int semicolonIndex = sContentTypeLine.IndexOf(";");
                // Each pass cuts off everything up to the next ';' and examines the text before
                // the following one, so the segment before the first ';' is never tested.
                while (semicolonIndex != -1)
                {
                    sContentTypeLine = sContentTypeLine.Substring(semicolonIndex + 1);
                    semicolonIndex = sContentTypeLine.IndexOf(";");

                    string sHeaderEl = sContentTypeLine;
                    if (semicolonIndex != -1)
                        sHeaderEl = sHeaderEl.Substring(0, semicolonIndex);

                    sHeaderEl = sHeaderEl.Trim();
                    int equalToIndex = sHeaderEl.IndexOf("=");
                    if (equalToIndex != -1)
                    {
                        string sKey = sHeaderEl.Substring(0, equalToIndex);
                        string sValue = sHeaderEl.Substring(equalToIndex + 1);

                        if (sKey.ToLowerInvariant().Equals("name"))
                        {

                            sValue = sValue.Trim(new char[] { '"', ' ' });
                            Log(LogTypeEnum.DEBUG, "Got item name as " + sValue);
                            m_partInfo[2] = MIME_EncodingUtil.DecodeMime(sValue);
                            Log(LogTypeEnum.DEBUG, "item name in Mime format is " + m_partInfo[2]);
                            break;
                        }

                    }
                }

            }
            catch (System.Exception e)
            {
                logger.Error("Error occurred in TryParseContentType.  - full header element = " + sContentTypeLine, e);
            }

        }

        /// <summary>
        /// Recursive walker over the BODYSTRUCTURE text held in downloadFileName, which it
        /// consumes; downloadSubject is the dotted part number of the current level. A leading '('
        /// marks a multipart level, whose children are numbered and parsed in turn. Otherwise the
        /// part's type and fields are read, and m_processPart may choose a file path to download
        /// the part to. Failures set blSuccess to false, and parse exceptions are rethrown with
        /// context.
        /// </summary>
        private void getAttachmentAndDirNameFromSubjectAndName(ref BaseState state, TransientState tState, String msgId, ref string downloadFileName, string downloadSubject, ref bool blSuccess, bool bDownloadInChunks, String data)
        {
            uint no = 0;

            string useThisSubject = string.Empty;

            string thisSub = string.Empty;

            System.Collections.ArrayList asMessageHeader = new System.Collections.ArrayList();

            Log(LogTypeEnum.DEBUG, "[parseBodyStructure: recursion start for \"" + downloadSubject + "\" for: \"" + downloadFileName + "\".]");

            try
            {
                if (downloadFileName.Length > 0 && downloadFileName[0] == '(')
                {
                    // multipart

                    Log(LogTypeEnum.DEBUG, "[parseBodyStructure: message part for \"" + downloadSubject + "\". It is multipart.]");

                    string cType = string.Empty;
                    // Children are numbered from 1 under the current prefix: "1", "2" at the top
                    // level, and "2.1", "2.2" under part "2". Each child gets a fresh m_partInfo
                    // holding that number before the recursive call.
                    while (downloadFileName.Length > 0 && downloadFileName[0] == '(')
                    {
                        this.ParseLeftParenthesis(ref downloadFileName, '(');

                        no++; /* recursion for encapsulated messages*/

                        if (downloadSubject.Length > 0)
                            thisSub = downloadSubject + "." + no;
                        else
                            thisSub = no.ToString();

                        m_partInfo = new string[3];
                        m_partInfo[0] = thisSub;

                        getAttachmentAndDirNameFromSubjectAndName(ref state, tState, msgId, ref downloadFileName, thisSub, ref blSuccess, bDownloadInChunks, data);
                    }

                    Log(LogTypeEnum.DEBUG, "[parseBodyStructure: message part getting content headers for \"" + downloadSubject + "\". thisSub =" + thisSub);

                    // After the last child come the multipart subtype, its parameter list (NIL is
                    // not accepted here), a disposition and any remaining extension data.
                    // ParseTillNext skips that data up to the closing ')'.
                    cType = this.ParseQuotedHeader(ref downloadFileName, "bodysub-type", ref asMessageHeader);

                    Log(LogTypeEnum.DEBUG, "[parseBodyStructure: message part got content header cType for multi: '" + cType + "'");

                    System.Collections.ArrayList asCTypeAttrParts = new System.Collections.ArrayList();
                    this.ParseParenthesisList(ref downloadFileName, asCTypeAttrParts, false);
                    Log(LogTypeEnum.DEBUG, "[parseBodyStructure: message part got content header attribute parts. asCTypeAttrParts size: " + asCTypeAttrParts.Count);

                    this.ParseDisposition(ref downloadFileName, ref cType);
                    this.ParseContentTypeName(cType);

                    Log(LogTypeEnum.DEBUG, "[parseBodyStructure: message part TryParseContentType cType: '" + cType + "'");

                    this.ParseTillNext(ref downloadFileName);

                    Log(LogTypeEnum.DEBUG, "[parseBodyStructure: message part after parsing till next.]");
                }
                else if (downloadFileName.Length > 0)
                {
                    // single part
                    Log(LogTypeEnum.DEBUG, "[parseBodyStructure: single part \"" + downloadSubject + "\" for: \"" + downloadFileName + "'");

                    // Only a message whose top level is a single part reaches this point with
                    // m_partInfo null, since multipart levels create it per child. That part
                    // becomes part "1".
                    if (m_partInfo == null)
                    {
                        m_partInfo = new string[3];
                        m_partInfo[0] = "1";
                    }

                    string downloadMimeType_withType = string.Empty;
                    string useSub = string.Empty;
                    if (!this.ParseType(ref downloadFileName, ref downloadMimeType_withType, ref useSub, ref useThisSubject))
                    {
                        blSuccess = false;
                        return;
                    }

                    Log(LogTypeEnum.DEBUG, "[Downloading thisType='" + downloadMimeType_withType);

                    // A NIL type, which ParseType reports for a plain, html or x-vcard type, skips
                    // field parsing, and the rest of the part is skipped below.
                    if (downloadMimeType_withType != "NIL")
                    {
                        asMessageHeader.Add("TYPE");
                        asMessageHeader.Add(useThisSubject);
                        m_partInfo[1] = downloadMimeType_withType + "/" + useSub;

                        // Following the IMAP field order after the parameters, the id, description
                        // and transfer encoding are read as quoted strings. The size is then read
                        // as an atom and stored in tState.m_size when it parses.
                        this.ParseQuotedHeader(ref downloadFileName, "CONID", ref asMessageHeader);
                        this.ParseQuotedHeader(ref downloadFileName, "124", ref asMessageHeader);
                        this.ParseQuotedHeader(ref downloadFileName, "content-transfer-encoding", ref asMessageHeader);

                        string sSize = this.ParseAtomHeader(ref downloadFileName, "Size", ref asMessageHeader);

                        try
                        {
                            if (string.IsNullOrWhiteSpace(sSize))
                            {
                                logger.Warn("Error parsing size: " + sSize);
                            }
                            else
                            {
                                tState.m_size = long.Parse(sSize);
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Warn("Error converting size.", e);
                        }

                        // An embedded message/rfc822 part carries an envelope and its own body
                        // structure, which is parsed recursively with bFetchBody true, so no file
                        // names are requested for parts inside it. m_partInfo is saved and
                        // restored around that call, and the inner result replaces blSuccess.
                        if (m_partInfo[1].ToLowerInvariant().StartsWith("message/rfc822".ToLowerInvariant()))
                        {
                            System.Collections.ArrayList asNotUsed = new System.Collections.ArrayList();
                            if (!ParseNil(ref downloadFileName, false))
                            {
                                this.ParseEnvelope(ref downloadFileName, asMessageHeader);

                                bool blInnerSuccess = blSuccess;
                                string[] savedPartInfo = m_partInfo;
                                this.ParseBodyStructure(ref state, tState, msgId, ref downloadFileName, null
                                      , downloadSubject, true, out blInnerSuccess, true, data);
                                blSuccess = blInnerSuccess;
                                m_partInfo = savedPartInfo;

                                this.ParseAtomHeader(ref downloadFileName, "Size", ref asMessageHeader);
                            }

                        }
                        else if (m_partInfo[1].ToLower().StartsWith("application/octet-stream"))
                        {
                            // binary
                            this.ParseAtomHeader(ref downloadFileName, "Size", ref asMessageHeader);
                        }

                        // Reads one more quoted field and then the disposition. The disposition's
                        // "; key=value" parameters are appended to the description so
                        // ParseContentTypeName can find a name parameter.
                        this.ParseQuotedHeader(ref downloadFileName, "9123812839821982138", ref asMessageHeader);

                        this.ParseDisposition(ref downloadFileName, ref useThisSubject);
                        this.ParseContentTypeName(useThisSubject);

                        Log(LogTypeEnum.DEBUG, "[parseBodyStructure: message part TryParseContentType cType: '" + useThisSubject + "'");
                    }
                    else
                    {
                        Log(LogTypeEnum.WARN, "[parseBodyStructure: part existed with nil mime type '" + downloadFileName + "'");
                    }

                    this.ParseTillNext(ref downloadFileName);

                    Log(LogTypeEnum.DEBUG, "[parseBodyStructure: message part after parsing till next.]");

                    // The first DownloadAndSetMailMessage call passes saveBody false and returns
                    // at once; the body text is fetched by the second call, after m_processPart
                    // has run for the part. With bDownloadInChunks set, m_processPart is not
                    // called and no attachment is downloaded.
                    if (this.m_processPart != null && m_partInfo != null)
                    {
                        DownloadAndSetMailMessage(ref state, tState, msgId, false);
                        Log(LogTypeEnum.DEBUG, "[Checking mimetype stuff " + this.m_processPart + ". bas = " + m_partInfo);

                        string attachmentFileNameOnDisk = bDownloadInChunks ? null : this.m_processPart.Invoke(state, tState, msgId, m_partInfo[0], m_partInfo[1], m_partInfo[2]);

                        DownloadAndSetMailMessage(ref state, tState, msgId, true);
                        if (attachmentFileNameOnDisk != null)
                        {
                            Log(LogTypeEnum.DEBUG, "asAttachmentFileNameOnDisk is non-null " + attachmentFileNameOnDisk);

                            // The transfer encoding comes from the part's own parsed fields. A
                            // failed download clears blSuccess; a successful one raises
                            // m_downloadDone with the part's number, type and name.
                            if (!this.downloadAttachment(ref state, tState, msgId,
                                    m_partInfo[0], m_partInfo[2],
                                    attachmentFileNameOnDisk,
                                    GetContentTransferEncoding(asMessageHeader)))
                            {
                                blSuccess = false;
                            }
                            else
                            {
                                if (this.m_downloadDone != null)
                                {
                                    this.m_downloadDone(this, state, tState, msgId,
                                        m_partInfo[0], m_partInfo[1], m_partInfo[2], attachmentFileNameOnDisk);
                                }
                            }
                        }
                        Log(LogTypeEnum.DEBUG, "[Checked mimetype stuff " + this.m_processPart + ". bas = " + m_partInfo);
                    }
                    else
                    {
                        Log(LogTypeEnum.DEBUG, "[Skipping mimetype stuff because " + this.m_processPart + ". bas = " + m_partInfo);
                    }

                    // Cleared so the next sibling part or the next message does not reuse this
                    // part's values.
                    m_partInfo = null;
                }

                return;
            }
            catch (System.Exception e)
            {
                // The "ShowMessage failed to parse" prefix is added once, so an error rethrown
                // through several recursion levels keeps a single prefix and the innermost
                // context.
                string sErrorReason = ((e.Message.StartsWith("ShowMessage failed to parse")) ? e.Message + ". s->" : "ShowMessage failed to parse " + e.Message + ". s->'" + data + "' and it's file -> '" + downloadFileName);
                if (tState != null)
                {
                    sErrorReason = sErrorReason + " Cancelled=" + IsCancelled();
                    sErrorReason += (". this.OriginalCommandResponse = " + arrayListToString(tState.OriginalCommandResponse));
                    sErrorReason += (". this.OriginalCommandRequest = " + ((tState.OriginalCommandRequest != null) ? tState.OriginalCommandRequest : "was null"));
                }

                if (!IsCancelled())
                    logger.Error(sErrorReason);
                else
                    logger.Debug(sErrorReason);

                throw new Exception(sErrorReason, e);
            }
            finally
            {
                Log(LogTypeEnum.DEBUG, "[parseBodyStructure: recursion end for \"" + downloadSubject + "\" for: \"" + downloadFileName + "\".]");
            }
        }

        /// <summary>
        /// Joins the non-null items, each followed by CRLF, inside brackets: [a, null, b] gives
        /// "[a\r\nb\r\n]", and a null list gives "[]".
        /// </summary>
        private string arrayListToString(ArrayList list)
        {
            string sMsg = "[";
            if (list != null)
            {
                foreach (object o in list)
                {
                    if (o != null)
                    {
                        sMsg += o.ToString();
                        sMsg += StringUtils.CRLF;
                    }
                }
            }
            sMsg += "]";
            return sMsg;
        }


        /**
         * <summary>Parses the body structure</summary>
         */
        public bool ParseBodyStructure(ref BaseState state, TransientState tState,
              string sMessageUID, ref string sBodyStruct, System.Xml.XmlTextWriter oXmlBodyPart, string sPartPrefix, bool bFetchBody, out bool fileWritten)
        {
            // The untouched copy is kept for error messages, since parsing consumes sBodyStruct.
            // This entry point parses the input as a top-level structure.
            string inData = string.Copy(sBodyStruct);
            return ParseBodyStructure(ref state, tState, sMessageUID, ref sBodyStruct, oXmlBodyPart,
                 sPartPrefix, bFetchBody, out fileWritten, false, inData);
        }

        /// <summary>
        /// Returns true for NIL. Otherwise it removes the opening '(' and hands the rest to the
        /// recursive walker; at the top level, any remaining text must start with ')'. Exceptions
        /// are logged, reported unless cancelled, and turned into a false result instead of
        /// propagating.
        /// </summary>
        private bool ParseBodyStructure(ref BaseState state, TransientState tState,
            string messageUid, ref string sBodyStruct, System.Xml.XmlTextWriter oXmlBodyPart, string sPartPrefix, bool bFetchBody, out bool fileWritten, bool multipart, string inData)
        {
            Log(LogTypeEnum.DEBUG, "[parseBodyStructure: recursion start \"" + sBodyStruct + "\".]");

            try
            {
                bool blSuccess = true;
                // Starts as true so a NIL structure counts as handled; the walker's blSuccess then
                // replaces it.
                fileWritten = true;

                if (this.ParseNil(ref sBodyStruct))
                {
                    return true;
                }

                this.ParseLeftParenthesis(ref sBodyStruct, '(');

                this.getAttachmentAndDirNameFromSubjectAndName(ref state, tState, messageUid,
                      ref sBodyStruct, sPartPrefix, ref blSuccess, bFetchBody, inData);

                fileWritten = blSuccess;

                if (!multipart)
                {
                    if (sBodyStruct.Length > 0)
                    {
                        if (!sBodyStruct.StartsWith(")"))
                        {
                            Log(LogTypeEnum.ERROR, "ParseBodyStructure failed at parse right parenthesis: body.structure = " + inData +
                                  ", body structure removed = '" + sBodyStruct + "'.");
                            fileWritten = false;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                this.LogAllExceptions("ParseBodyStructure Error ", LogTypeEnum.ERROR, e);
                if (!IsCancelled())
                {
                    try
                    {
                        ErrorAnalytics.SendToErrorTracker(new Exception("Error parsing body structure:" + e.Message, e), "body", this, m_searchSettings, tState);
                    }
                    catch (Exception ex) { }
                }
                fileWritten = false;
            }

            Log(LogTypeEnum.DEBUG, "[parseBodyStructure: Recursion end");
            return fileWritten;
        }

        private bool downloadToString(ref BaseState state
            , TransientState tState, String messageid, String sResponseUid, String partNum, ref String data,
            BinaryWriter writer, String contenttransferencoding)
        {
            // Enables one retry after an IO error.
            return downloadToString(ref state, tState, messageid, sResponseUid, partNum,
                ref data, writer, contenttransferencoding, true);
        }

        /// <summary>
        /// Clears every recorded action whatever the arguments, so the next message starts with an
        /// empty set.
        /// </summary>
        public override void DoneWithUid(string messageUid, string folderPath)
        {
            m_completedActions.Clear();
        }

        /// <summary>
        /// Adds \SEEN with one STORE per message. The key is recorded only after the server accepts
        /// the command, so a failed attempt is sent again on the next call. Errors are logged and
        /// rethrown.
        /// </summary>
        public override void MarkAsRead(TransientState tState, string sMessageUid)
        {
            try
            {
                logger.Debug("[markAsRead() Enter Method.]");

                string unreadKey = "unread:" + sMessageUid;
                if (m_completedActions.Contains(unreadKey))
                    return;

                string sCommand = IMAP_COMMAND_STORE_IDENTIFIER + " " + sMessageUid + " +FLAGS \\SEEN";
                sCommand += LINE_BREAK_SEQUENCE;

                imapSendCommandWithRetryOption(sCommand);
                m_completedActions.Add(unreadKey);
            }
            catch (System.Exception e)
            {
                logger.Error("[markAsRead() Exception:", e);
                throw e;
            }
            finally
            {
                logger.Debug("[markAsRead() Exit method.]");
            }
        }

        /// <summary>
        /// Copies the message to folderPath and, when asked, flags the original \Deleted; the
        /// deleted message goes away only when ExpungeFolder later sends EXPUNGE. Each step is
        /// skipped when its key is already in m_completedActions. Errors are logged and return
        /// false, but the keys of steps that succeeded remain, so after a successful copy and a
        /// failed delete, a repeat call sends only the STORE.
        /// </summary>
        public override bool MoveMesage(MailAttachmentDownloader.BaseTools.Base session, BaseState state, TransientState tState, string sMessageUid, string folderPath, bool deleteOriginalEmail, string FolderId)
        {
            bool result = false;
            try
            {
                if (folderPath != null && (!m_completedActions.Contains(sMessageUid + folderPath)))
                {
                    logger.Debug("[moveMessageToFolder start()");

                    string sCommand = IMAP_COMMAND_COPY_IDENTIFIER + " " + sMessageUid + " " + "\"" + folderPath + "\"";
                    sCommand += LINE_BREAK_SEQUENCE;

                    imapSendCommandWithRetryOption(sCommand);
                    m_completedActions.Add(sMessageUid + folderPath);
                }

                if (deleteOriginalEmail && (!m_completedActions.Contains(sMessageUid)))
                {
                    logger.Debug("[moveMessageToFolder delete()");

                    string sCommand = IMAP_COMMAND_STORE_IDENTIFIER + " " + sMessageUid + " +FLAGS (\\Deleted)";
                    sCommand += LINE_BREAK_SEQUENCE;

                    imapSendCommandWithRetryOption(sCommand);
                    m_completedActions.Add(sMessageUid);
                }
                result = true;
            }
            catch (System.Exception e)
            {
                LogAllExceptions("[moveMessageToFolder General failure. ", MailAttachmentDownloader.BaseTools.Base.LogTypeEnum.WARN, e);
            }

            return result;
        }

        /// <summary>
        /// Sends EXPUNGE for the selected mailbox, and returns true at once when cancelled. After a
        /// failure it reconnects through TryReconnect and tries once more, ignoring errors from
        /// that second try. The first error is logged, and reported only when the retry also
        /// failed.
        /// </summary>
        public bool ExpungeFolder(string folderPath)
        {
            if (this.IsCancelled())
            {
                return true;
            }

            bool result = false;

            try
            {
                string sCommand = IMAP_COMMAND_EXPUNGE_IDENTIFIER;
                sCommand += LINE_BREAK_SEQUENCE;

                imapSendCommandWithRetryOption(sCommand);

                result = true;
            }
            catch (System.Exception e)
            {
                try
                {
                    TryReconnect();
                    string sCommand = IMAP_COMMAND_EXPUNGE_IDENTIFIER;
                    sCommand += LINE_BREAK_SEQUENCE;
                    imapSendCommandWithRetryOption(sCommand);

                    result = true;
                }
                catch (Exception e1)
                {
                }

                LogAllExceptions("[moveMessageToFolder General failure. ", MailAttachmentDownloader.BaseTools.Base.LogTypeEnum.WARN, e);
                if (!this.IsCancelled() && !result)
                {
                    try
                    {
                        ErrorAnalytics.SendToErrorTracker(new Exception("[moveMessageToFolder General failure. " + e.Message, e), "expunge", this, m_searchSettings);
                    }
                    catch (Exception ex) { }
                }
            }

            return result;
        }



        /// <summary>
        /// The expunge result is ignored.
        /// </summary>
        public override void FolderDownloadCompleteForThread(string folderPath)
        {
            ExpungeFolder(folderPath);
        }



        /// <summary>
        /// Sends the command once. When the result is not a success, it throws an ImapException
        /// carrying the command, the result code and the response lines; otherwise it returns the
        /// response lines.
        /// </summary>
        private ArrayList imapSendCommandWithRetryOption(string sCommand)
        {
            ArrayList response = new ArrayList();
            ImapBase.ImapResponseEnum iresult = SendAndReceive(sCommand, ref response);
            if (iresult != ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
            {
                throw new ImapException(string.Concat(new object[]{
            "[imapSendCommand: Fail - Command='", sCommand, "', Response='", iresult, 
            "', ResponseDetails='", this.arrayListToString(response), "']"}));
            }

            return response;
        }

        /// <summary>
        /// Fetches one section with BODY.PEEK and decodes it by transfer encoding. It writes the
        /// result to writer, or reads and discards it when writer is null. Part "1" is requested as
        /// "mime", and message 42 part 2.1 gives the request "42 BODY.PEEK[2.1]". On an
        /// IOException, if retry is allowed and the run is not cancelled, it reconnects and repeats
        /// once with retry turned off, so there is at most one retry.
        /// </summary>
        private bool downloadToString(ref BaseState state, TransientState tState, String sName, String sMessageUid,
            String partNum, ref String data, BinaryWriter writer, String contenttransferencoding, bool bRetryOnIOError)
        {
            ImapBase.ImapResponseEnum response = ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE;
            bool result;
            string sRequest = string.Empty;

            if (partNum == "1")
            {
                partNum = "mime";
            }

            sRequest = sMessageUid + " BODY.PEEK[" + partNum + "]";
            string sCommand = MIME_COMMAND_START_IDENTIFIER + sRequest + LINE_BREAK_SEQUENCE;

            Log(LogTypeEnum.DEBUG, "[downloadToString: fetching '" + sName + "'.");

            ArrayList asResult = new ArrayList();

            try
            {
                // FETCH, the UID and "BODY[part]" are passed as the substrings that identify the
                // data line. The literal content is read afterwards with ReceiveBuffer.
                response = SendAndReceiveUptoCommandResponseSubstring(sCommand, "FETCH", sMessageUid, "BODY[" + partNum + "]", ref asResult);

                if (response == ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
                {
                    Log(LogTypeEnum.DEBUG, "[downloadToString: response " + response + ", lines " + asResult.Count +
                        ", first line '" + (asResult.Count > 0 ? asResult[0] : null) + "'.");

                    if (asResult.Count == 0)
                    {
                        Log(LogTypeEnum.ERROR, "[downloadToString: no response received.]");
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_FETCHMSG, "[downloadToString: no response received.]");
                    }

                    string sFirstLine = asResult[0].ToString();
                    // The first line must be untagged. A single line of another kind is logged and
                    // treated as success with nothing written; more lines throw IMAP_ERR_FETCHMSG.
                    if (!sFirstLine.StartsWith(IMAP_SERVER_RESPONSE_MARKER))
                    {
                        string sUnexpected = "[downloadToString: unexpected response '" + sFirstLine + "'.";
                        string sDetails = "[downloadToString: command '" + sCommand + "'.";
                        if (asResult.Count > 0)
                        {
                            sDetails = "[downloadToString: response '" + asResult[0] + "'.";
                        }

                        if (asResult.Count == 1)
                        {
                            Log(LogTypeEnum.WARN, sUnexpected);
                            Log(LogTypeEnum.WARN, sDetails);
                            return true;
                        }

                        Log(LogTypeEnum.ERROR, sUnexpected);
                        Log(LogTypeEnum.ERROR, sDetails);
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_FETCHMSG, sDetails);
                    }

                    // The literal size comes from {n} in the first line, so "… BODY[2] {1024}"
                    // gives 1024. It is the number of bytes read next.
                    long nLength = GetLiteralLength(sFirstLine);
                    if (nLength == 0)
                    {
                        Log(LogTypeEnum.WARN, "[downloadToString: part has zero length.]");
                    }

                    data = string.Empty;

                    if (writer != null)
                    {
                        Log(LogTypeEnum.DEBUG, "[downloadToString: encoding " + contenttransferencoding + " for '" + sName + "'.");

                        if (contenttransferencoding == "BASE64")
                        {
                            // The literal is read in full before decoding, and the ASCII text is
                            // then decoded in stages. The stages are: plain Base64, Base64 after
                            // UUCodec padding removal, Base64 after removing NUL characters and
                            // trimming, and finally the longest leading run of Base64 characters
                            // and line breaks. The padding error is rethrown only when every stage
                            // fails.
                            int nSize = Convert.ToInt32(nLength);
                            byte[] rawData = new byte[0];
                            response = ReceiveBuffer(ref nSize, ref rawData);

                            byte[] decoded = null;
                            try
                            {
                                if (rawData != null && rawData.Length != 0)
                                {
                                    string sText = System.Text.Encoding.ASCII.GetString(rawData);
                                    try
                                    {
                                        decoded = Convert.FromBase64String(sText);
                                    }
                                    catch (Exception)
                                    {
                                        try
                                        {
                                            sText = UUCodec.TryRemovePaddingFromBase64(sText);
                                            decoded = Convert.FromBase64String(sText);
                                        }
                                        catch (Exception paddingEx)
                                        {
                                            try
                                            {
                                                if (logger.IsDebugEnabled)
                                                {
                                                    try
                                                    {
                                                        if (sText.Contains("\0"))
                                                        {
                                                            logger.Error("Base64 data contains invalid characters.");
                                                            logger.Debug("---- base64 data start ----");
                                                            logger.Debug(sText);
                                                            logger.Debug("---- base64 data end ----");
                                                        }
                                                    }
                                                    catch (Exception) { }
                                                }

                                                sText = sText.Replace("\0", string.Empty);
                                                sText = sText.Trim();
                                                decoded = Convert.FromBase64String(sText);
                                            }
                                            catch (Exception) { }

                                            // Takes characters up to the first one that is not a
                                            // letter, a digit, '=', '/', '+', CR or LF, so
                                            // trailing junk after valid Base64 is dropped before
                                            // decoding.
                                            if (decoded == null)
                                            {
                                                try
                                                {
                                                    decoded = rawData;
                                                    string sAll = System.Text.Encoding.ASCII.GetString(rawData);
                                                    int nValid = 0;
                                                    foreach (char c in sAll)
                                                    {
                                                        if (!char.IsLetterOrDigit(c) && c != '=' && c != '/' && c != '+' && c != '\r' && c != '\n')
                                                        {
                                                            break;
                                                        }
                                                        nValid++;
                                                    }
                                                    decoded = Convert.FromBase64String(UUCodec.TryRemovePaddingFromBase64(sAll.Substring(0, nValid)));
                                                }
                                                catch (Exception) { }
                                            }

                                            if (decoded == null)
                                            {
                                                throw paddingEx;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    Log(LogTypeEnum.WARN, "No data received for " + sName);
                                    decoded = new byte[0];
                                }

                                rawData = new byte[0];
                            }
                            catch (Exception decodeEx)
                            {
                                // A decode failure runs the error actions unless cancelled and
                                // reports DOWNLOAD_FAIL, but does not throw. decoded stays null
                                // and still goes through TryUUDecode and WriteRawAttachment below.
                                if (!IsCancelled())
                                {
                                    ProcessMailWorker.runErrorActions(this, tState.m_matchingRuleGroup, state, tState,
                                        sMessageUid, partNum, sName, sName, "Error decoding attachment - " + decodeEx.Message, false);
                                }
                                LogAllExceptions("Error decoding '" + sName + "'.", LogTypeEnum.ERROR, decodeEx);
                                Log(LogTypeEnum.ERROR, "---- data start ----");
                                Log(LogTypeEnum.ERROR, System.Text.Encoding.ASCII.GetString(rawData) ?? string.Empty);
                                Log(LogTypeEnum.ERROR, "---- data end ----");
                                UpdateStatus(new BaseEvent(ProcessMailEventType.DOWNLOAD_FAIL,
                                    "Error decoding attachment - " + decodeEx.Message, sName));
                            }

                            decoded = UUCodec.TryUUDecode(decoded);
                            result = WriteRawAttachment(ref state, tState, sMessageUid, partNum, sName, sName, decoded, writer);
                        }
                        else if (contenttransferencoding == "QUOTED-PRINTABLE")
                        {
                            int nSize = Convert.ToInt32(nLength);
                            byte[] rawData = new byte[0];
                            response = ReceiveBuffer(ref nSize, ref rawData);

                            // Quoted-printable data is turned from bytes into text and back
                            // through s_binaryEncoding, around DecodeQP. An empty result writes an
                            // empty array, and a conversion error throws rather than being
                            // reported.
                            data = new string(MIME_EncodingUtil.s_binaryEncoding.GetChars(rawData));
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("Quoted printable data: " + data);
                            }

                            data = MIME_EncodingUtil.DecodeQP(data);
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("Decoded data: " + data);
                            }

                            byte[] decoded = null;
                            try
                            {
                                if (data != null && data.Length > 0)
                                {
                                    decoded = MIME_EncodingUtil.s_binaryEncoding.GetBytes(data);
                                }
                                else
                                {
                                    Log(LogTypeEnum.WARN, "No data received for " + sName);
                                    decoded = new byte[0];
                                }
                            }
                            catch (Exception qpEx)
                            {
                                LogAllExceptions("Error decoding quoted printable '" + sName + "'.", LogTypeEnum.ERROR, qpEx);
                                Log(LogTypeEnum.ERROR, "---- data start ----");
                                Log(LogTypeEnum.ERROR, data);
                                Log(LogTypeEnum.ERROR, "---- data end ----");
                                throw new Exception("Error decoding quoted printable: " + qpEx.Message + ". Data: " + data, qpEx);
                            }

                            decoded = UUCodec.TryUUDecode(decoded);
                            result = WriteRawAttachment(ref state, tState, sMessageUid, partNum, sName, sName, decoded, writer);
                        }
                        else if (contenttransferencoding == null || contenttransferencoding == "7BIT" ||
                            contenttransferencoding == "8BIT" || contenttransferencoding == "BINARY")
                        {
                            // For null, 7BIT, 8BIT and BINARY the raw bytes are written, so a part
                            // whose encoding could not be read is saved undecoded. Every branch
                            // passes its bytes through UUCodec.TryUUDecode first.
                            int nSize = Convert.ToInt32(nLength);
                            byte[] rawData = new byte[0];
                            response = ReceiveBuffer(ref nSize, ref rawData);
                            rawData = UUCodec.TryUUDecode(rawData);
                            result = WriteRawAttachment(ref state, tState, sMessageUid, partNum, sName, sName, rawData, writer);
                        }
                        else
                        {
                            // Unknown encodings are also saved as received.
                            Log(LogTypeEnum.WARN, "Unknown encoding '" + contenttransferencoding + "', saving data as it is.");
                            int nSize = Convert.ToInt32(nLength);
                            byte[] rawData = new byte[0];
                            response = ReceiveBuffer(ref nSize, ref rawData);
                            rawData = UUCodec.TryUUDecode(rawData);
                            result = WriteRawAttachment(ref state, tState, sMessageUid, partNum, sName, sName, rawData, writer);
                        }

                        Log(LogTypeEnum.DEBUG, "[downloadToString: data written.]");
                    }
                    else
                    {
                        // Without a writer the literal is still read, so its bytes are not left on
                        // the connection for the next command. The result counts as success.
                        Log(LogTypeEnum.WARN, "[downloadToString: no writer, discarding " + nLength + " bytes.]");
                        int nSize = Convert.ToInt32(nLength);
                        byte[] rawData = new byte[0];
                        response = ReceiveBuffer(ref nSize, ref rawData);
                        rawData = UUCodec.TryUUDecode(rawData);
                        result = true;
                    }

                    // A failed ReceiveBuffer in any branch throws after the write attempt.
                    if (response != ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
                    {
                        Log(LogTypeEnum.ERROR, "[downloadToString: receive failed: " + response + ".");
                        throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_FETCHMSG, "Fetch failed. Response: " +
                            StringUtils.ArrayListToString(asResult, LINE_BREAK) + ". Command: " + sCommand);
                    }
                }
                else
                {
                    result = false;
                    string sError = "Fetch failed. Response: " + StringUtils.ArrayListToString(asResult, LINE_BREAK) + ". Command: " + sCommand;
                    Log(LogTypeEnum.ERROR, sError);
                    throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_FETCHMSG, sError);
                }
            }
            catch (IOException ioEx)
            {
                // At most one retry happens, because the recursive call passes false. A second
                // IOException is wrapped as IMAP_ERR_FETCHMSG with the response and the command.
                if (bRetryOnIOError && !IsCancelled())
                {
                    Log(LogTypeEnum.ERROR, "[downloadToString: IO error downloading '" + sName + "'.");
                    TryReconnect();
                    Log(LogTypeEnum.ERROR, "[downloadToString: retrying '" + sName + "' once.");
                    bool bRetried = downloadToString(ref state, tState, sName, sMessageUid, partNum, ref data, writer, contenttransferencoding, false);
                    Log(LogTypeEnum.ERROR, "[downloadToString: retried '" + sName + "': " + bRetried.ToString() + ".");
                    return bRetried;
                }

                logger.Error("[downloadToString: IO error.]", ioEx);
                string sError = "IO error: " + ioEx.Message + ". Response: " + StringUtils.ArrayListToString(asResult, LINE_BREAK) + ". Command: " + sCommand;
                throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_FETCHMSG, sError);
            }
            catch (ImapException imapEx)
            {
                LogAllExceptions("Error ", LogTypeEnum.ERROR, imapEx);
                throw imapEx;
            }

            return result;
        }

        /**
         * <summary>Writes the downloaded attachment data to the writer</summary>
         */
        private bool WriteRawAttachment(ref BaseState state, TransientState tState, String sMessageId, String sMessagePart, String sName, String sFileName, byte[] rawImapAttachment, BinaryWriter writer)
        {
            // Writes the decoded bytes and, unless the name starts with '(', records the part as
            // downloaded in ImapBaseState. Null data only logs a warning and returns false. A
            // write failure reports FILE_SAVE_FAIL, runs the error actions unless cancelled, and
            // returns false instead of throwing.
            bool fileWritten = false;

            try
            {
                if (rawImapAttachment != null)
                {
                    /* dump the message */
                    UpdateStatus(new BaseEvent(ProcessMailEventType.FILE_SAVE_START,
                      "Saving (Encoded - No filename known)", sFileName));

                    writer.Write(rawImapAttachment);

                    UpdateStatus(new BaseEvent(ProcessMailEventType.FILE_SAVE_END,
                        "Saved (Encoded - No filename set)", sFileName));

                    if (!sFileName.StartsWith("("))
                    {
                        ((ImapBaseState)state).DownloadDone(state.m_currentFolder, this, sMessageId, sFileName);
                    }

                    fileWritten = true;
                }
                else
                {
                    Log(LogTypeEnum.WARN, "failed to download and so could not write " + sFileName + " to local file.");
                }
            }
            catch (System.Exception ex)
            {
                LogAllExceptions("Error Saving attachment '" + sFileName + "'.", LogTypeEnum.ERROR, ex);
                UpdateStatus(new BaseEvent(ProcessMailEventType.FILE_SAVE_FAIL,
                "Failed To Save - Exception: " + ex.Message, sFileName));

                if (!IsCancelled())
                {
                    ProcessMailWorker.runErrorActions(this, tState.m_matchingRuleGroup, state, tState,
                        sMessageId, sMessagePart, sName, sFileName,
                        "Error Writing part (001) - Exception: " + ex.Message + ". File: " + sFileName, false);

                }
            }

            return fileWritten;
        }

        /// <summary>
        /// Scans key/value pairs, advancing by two each pass (the loop step plus ++i). It returns
        /// the content-transfer-encoding value upper-cased, so it matches the "BASE64" and
        /// "QUOTED-PRINTABLE" tests. A missing key, or an odd-length list that throws on its last
        /// value, logs an error and returns null, which downloadToString treats as raw data.
        /// </summary>
        private string GetContentTransferEncoding(System.Collections.ArrayList asMessageHeader)
        {
            try
            {
                for (int i = 0; i < asMessageHeader.Count; i++)
                {
                    string sKey = (string)asMessageHeader[i];
                    string sValue = (string)asMessageHeader[++i];

                    if (sKey.ToLowerInvariant() == "content-transfer-encoding")
                    {
                        return sValue.ToUpperInvariant();
                    }
                }
            }
            catch (System.Exception e)
            {
                LogAllExceptions("getContentTransferEncoding", LogTypeEnum.ERROR, e);
            }

            Log(LogTypeEnum.ERROR, "Failed to get Encoding Type, will not decode.");
            return null;
        }

        /**
         * <summary>Returns a character that represents an encoded unit, or a whitespace if the character is neither '=' nor
         * a a valid base64 encoded character. Increases the index of the array of characters that's being passed</summary>
         */
        private char NextBase64Char(char[] chars, ref int idx, int length)
        {
            // Advances idx past characters outside the Base64 alphabet and '=', and returns the
            // character found without moving past it; once idx reaches length it returns ' '. For
            // "\r\nQ" starting at 0, idx ends at 2 and 'Q' is returned.
            while (idx < length)
            {
                if ((chars[idx] >= 'a' && chars[idx] <= 'z') ||
                    (chars[idx] >= 'A' && chars[idx] <= 'Z') ||
                    (chars[idx] >= '0' && chars[idx] <= '9') ||
                    chars[idx] == '+' || chars[idx] == '/' ||
                   chars[idx] == '=')
                    return chars[idx];

                idx++;
            }
            return ' ';

        }

        /**
         * <summary>Converts base 64 encoded text to plain text</summary>
         * <param name="num_bytes_to_read">The size of the attachment as encoded on the email</param>
         * <param name="writer">The file writer object</param>
         */
        private void DecodeBase64FromStream(long num_bytes_to_read, System.IO.BinaryWriter writer)
        {
            // Reads num_bytes_to_read bytes straight from m_oNetStrm in chunks of at most 64000
            // and collects Base64 characters into groups of four. It decodes each group and writes
            // the bytes once per chunk. On the first group that fails to decode, it writes the
            // current chunk as code page 28591 bytes, reads the rest with ReceiveBuffer, writes it
            // unchanged and returns. It throws when cancelled and reports progress after each
            // chunk.
            int singleReadSize = 64000;

            int ll, nn;
            char[] cbuf = new char[singleReadSize + 1];

            //decoded data, output buffer
            byte[] abuf;
            abuf = new byte[singleReadSize + 1];

            //reading characters
            int nlen = Convert.ToInt32(num_bytes_to_read);

            char ch;
            int i;

            //decoding sextets
            char[] cset;
            cset = new char[4];

            int nptr;

            System.Text.Encoding enUTF8 = new System.Text.UTF8Encoding();
            System.Text.Decoder dcUTF8 = enUTF8.GetDecoder();

            nptr = 0;

            int downloaded = 0;
            bool haveTriedBinaryDownload = false;

            byte[] data = new byte[singleReadSize + 1];
            while (nlen > 0)
            {
                if (singleReadSize > nlen)
                    singleReadSize = nlen;


                nn = 0;

                int actualLength = m_oNetStrm.Read(data, 0, singleReadSize);
                nlen -= actualLength;

                cbuf = System.Text.Encoding.UTF8.GetString(data).ToCharArray();

                // nptr is kept across chunks, so a group split by a chunk boundary is completed
                // from the next chunk. The for loop's i++ then steps past the character
                // NextBase64Char returned.
                for (i = 0; i < actualLength; i++)
                {

                    //go for base64 decoding
                    ch = NextBase64Char(cbuf, ref i, actualLength);

                    if (ch == ' ')
                        continue;

                    cset[nptr] = ch;
                    nptr++;

                    if (nptr == 4)
                    {
                        try
                        {
                            byte[] decoded = Convert.FromBase64CharArray(cset, 0, 4);

                            for (ll = 0; ll < decoded.Length; ll++)
                                abuf[nn++] = decoded[ll];

                        }
                        catch (Exception e)
                        {
                            if (!haveTriedBinaryDownload)
                            {
                                haveTriedBinaryDownload = true;
                                Log(LogTypeEnum.ERROR, e.Message);
                                abuf = System.Text.Encoding.GetEncoding(28591).GetBytes(cbuf, 0, actualLength);
                                nn = abuf.Length;

                                writer.Write(abuf, 0, nn);

                                byte[] finaldata = new byte[0];
                                int downloadSize = Convert.ToInt32(nlen);

                                ReceiveBuffer(ref downloadSize, ref finaldata);

                                writer.Write(finaldata);

                                return;
                            }
                        }
                        nptr = 0;
                    }
                }

                //writer dumps bytes
                writer.Write(abuf, 0, nn);

                downloaded += nn;

                if (this.IsCancelled())
                {
                    throw new Exception(IMAP_SERVER_RESPONSE_CANCELLED_DEBUG);
                }

                UpdateStatus(new BaseEvent(ProcessMailEventType.FILE_SAVE_PROGRESS,
                    "Downloaded " + (nlen) + " bytes", true));

            }




        }

        /// <summary>
        /// Fetches a header and parses it into alternating key/value entries. The fixed
        /// FLAGS/HEADER.FIELDS request is sent as is after the UID, and any other request is
        /// wrapped as "uid BODY.PEEK[request])". A non-success reply throws IMAP_ERR_FETCHMSG;
        /// because asMessageHeader is cleared first, it is empty on failure.
        /// </summary>
        private void fetchMessageHeader(string sMessageUID,
            string partRequest, ArrayList asMessageHeader)
        {
            asMessageHeader.Clear();

            ImapBase.ImapResponseEnum iresult = ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE;

            string breq = string.Empty;
            if (partRequest == "(FLAGS BODY.PEEK[HEADER.FIELDS (CONTENT-TYPE CONTENT-TRANSFER-ENCODING " +
                      "CONTENT-ID CONTENT-DISPOSITION CONTENT-DESCRIPTION SUBJECT FROM DATE MESSAGE-ID SENDER REPLY-TO RETURN-PATH)])")
            {
                breq = sMessageUID + " " + partRequest;
            }
            else
            {
                breq = sMessageUID + " BODY.PEEK[" + partRequest + "])";
            }

            string fetchHeader = MIME_COMMAND_START_IDENTIFIER + breq + LINE_BREAK_SEQUENCE;

            try
            {
                ArrayList asResult = new ArrayList();

                iresult = SendAndReceive(fetchHeader, ref asResult);
                if (iresult == ImapBase.ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
                {

                    string lastkey = string.Empty;
                    string lastvalue = string.Empty;

                    string sEndOfResultLine = IMAP_SERVER_RESPONSE_OK;

                    foreach (string s in asResult)
                    {
                        // Empty lines, untagged lines and bare line breaks are ignored, and the
                        // first line starting with the OK constant ends parsing.
                        if (!(s.Length <= 0 || s.StartsWith(IMAP_SERVER_RESPONSE_MARKER) || s == LINE_BREAK))
                        {
                            if (s.StartsWith(sEndOfResultLine))
                            {
                                break;
                            }

                            // A key needs ": " or a trailing ':'. For "Content-Type: text/plain;
                            // a=b:c" the key is cut at the first colon, giving Content-Type. Lines
                            // without a key are folded continuations, appended trimmed and without
                            // a space, so "Subject: Hello" followed by "  World" gives Subject =
                            // HelloWorld.
                            int endofkey = s.IndexOf(": ");
                            if (endofkey != -1)
                            {
                                endofkey = s.Substring(0, endofkey + 1).IndexOf(":");
                            }
                            else if (s.EndsWith(":"))
                            {
                                endofkey = s.IndexOf(":");
                            }

                            if (endofkey != -1)
                            {
                                // The previous pair is flushed when a new key starts, and the last
                                // pair is flushed after the loop.
                                if (lastkey.Length > 0)
                                {
                                    asMessageHeader.Add(lastkey);
                                    asMessageHeader.Add(lastvalue);
                                }
                                lastkey = s.Substring(0, endofkey).Trim();
                                if (s.Length > endofkey + 1)
                                    lastvalue = s.Substring(endofkey + 1).Trim();
                            }
                            else
                            {
                                lastvalue = lastvalue + s.Trim();
                            }
                        }
                    }

                    if (lastkey.Length > 0)
                    {
                        asMessageHeader.Add(lastkey);
                        asMessageHeader.Add(lastvalue);
                    }

                }
                else
                {
                    throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_FETCHMSG,
                        breq + ". Response: " +
                          StringUtils.ArrayListToString(asResult, LINE_BREAK) + ". Result: " + iresult.ToString());
                }
            }
            catch (ImapException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The first content-type key, in any case, decides the result: a value starting with
        /// multipart/ or message/ gives true, and anything else gives false. A header with no
        /// content-type is not multipart.
        /// </summary>
        public bool IsMultipart(System.Collections.ArrayList asHeader)
        {
            for (int i = 0; i < asHeader.Count; i += 2)
            {
                if (asHeader[i].ToString().ToLowerInvariant() == "content-type".ToLowerInvariant())
                {
                    string h = asHeader[i + 1].ToString();
                    h = h.ToLower();
                    if (h.StartsWith("multipart/".ToLowerInvariant()) || h.StartsWith("message/".ToLowerInvariant()))
                    {
                        return true;
                    }
                    else
                        return false;
                }

            }

            return false;
        }

        private bool ParseNil(ref String sData)
        {
            return ParseNil(ref sData, true);
        }

        /// <summary>
        /// Trims sData in every case, then checks for a case-sensitive "NIL" prefix. The three
        /// letters are removed only when forceInvalidateNil is true, so the false form only peeks.
        /// Input shorter than three characters after trimming is not NIL.
        /// </summary>
        private bool ParseNil(ref String sData, bool forceInvalidateNil)
        {
            sData = sData.Trim();

            if (sData.Length < 3)
                return false;

            if (sData.Substring(0, 3) == "NIL")
            {
                if (forceInvalidateNil)
                {
                    sData = sData.Substring(3);
                }
                return true;
            }

            return false;
        }



        /// <summary>
        /// Reads the type (unless szType is already set), the subtype and the parameter list, and
        /// builds a description in fileName. Type APPLICATION, subtype PDF and parameter (NAME
        /// a.pdf) give "APPLICATION - PDF; NAME=a.pdf". A type of plain, html or x-vcard in any
        /// case is reported as NIL and nothing more is consumed. False means the type or subtype
        /// could not be read; a failed parameter list still returns true.
        /// </summary>
        private bool ParseType(ref string szBodyStruct, ref string szType,
            ref string szSubtype, ref String fileName)
        {
            Log(LogTypeEnum.DEBUG, "[ParseType IN: " + szType);
            fileName = "";

            if (szType.Length < 1 && this.ParseQuotedString(ref szBodyStruct, ref szType) == false)
            {
                Log(LogTypeEnum.ERROR, "szType.Length < 1 && this.ParseQuotedString(ref szBodyStruct, ref szType)");
                return false;
            }

            string useType = szType.ToLowerInvariant();

            if (useType == "plain" || useType == "html" || useType == "x-vcard")
            {
                szType = "NIL";
                return true;
            }

            szSubtype = "";

            Log(LogTypeEnum.DEBUG, "[ParseType Get subtype: " + szType);
            if (this.ParseQuotedString(ref szBodyStruct, ref szSubtype) == false)
            {
                Log(LogTypeEnum.ERROR, "[ParseType Get subtype: failed.]");
                return false;
            }


            if (szType.Length > 0 && szSubtype.Length > 0)
                fileName = szType + " - " + szSubtype;


            Log(LogTypeEnum.DEBUG, "[ParseType getting bodystructure params: ");
            System.Collections.ArrayList asBodyStructParams = new System.Collections.ArrayList();
            if (!this.ParseParenthesisList(ref szBodyStruct, asBodyStructParams, true))
            {
                Log(LogTypeEnum.ERROR, "asBodyStructParams is null.");
                return true;
            }

            Log(LogTypeEnum.DEBUG, "[ParseType checking if params exist: ");
            // Before the description is built, any mime-version parameter is also copied into
            // m_partInfo[2].
            ParseMimeVersionParameter(asBodyStructParams);

            for (int i = 0; i < asBodyStructParams.Count; i += 2)
            {
                string buf = "; " + asBodyStructParams[i].ToString() + "=" +
                  asBodyStructParams[i + 1].ToString();

                fileName = fileName + buf;
            }

            Log(LogTypeEnum.DEBUG, "[ParseType OUT.]");
            return true;
        }

        /// <summary>
        /// Parses a disposition such as ("ATTACHMENT" ("FILENAME" "a.txt")) and appends its
        /// parameters to parList as "; FILENAME=a.txt"; the disposition word itself is not
        /// appended. NIL returns true with nothing added. A parameter list that fails is skipped
        /// with ParseTillNext, and false is returned.
        /// </summary>
        private bool ParseDisposition(ref string szBodyStruct, ref String parList)
        {
            szBodyStruct = szBodyStruct.Trim();

            if (this.ParseNil(ref szBodyStruct))
                return true;

            if (!this.ParseLeftParenthesis(ref szBodyStruct, '('))
                return false;

            string disposition = "";
            if (!this.ParseQuotedString(ref szBodyStruct, ref disposition))
            {
                Log(LogTypeEnum.ERROR, "Unable to parse parameter list for CID type.");
                return false;
            }

            System.Collections.ArrayList asParLst = new System.Collections.ArrayList();
            if (!this.ParseParenthesisList(ref szBodyStruct, asParLst, true))
            {
                Log(LogTypeEnum.WARN, "Unable to parse inner param list for CID part against expectation");
                ParseTillNext(ref szBodyStruct);
                return false;
            }

            string buf = "";

            for (int i = 0; i < asParLst.Count; i += 2)
            {
                if ((i + 1) > asParLst.Count)
                    break;

                buf = "; " + asParLst[i].ToString() +
                      "=" + asParLst[i + 1].ToString();

                parList = parList + buf;
            }
            return this.ParseLeftParenthesis(ref szBodyStruct, ')');
        }

        /// <summary>
        /// Reads a quoted string, a {n} literal or NIL, which gives "". A quoted string ends at the
        /// first unescaped quote and keeps its backslashes: for the text "a\"b" rest (quotes
        /// included) the value is a\"b and " rest" remains. For {5}hello rest, the five characters
        /// after '}' are taken, leaving " rest". Anything else logs a warning and returns false
        /// without consuming.
        /// </summary>
        public bool ParseQuotedString(ref string sBodyStruct, ref string sString)
        {
            sString = "";

            sBodyStruct = sBodyStruct.Trim();
            if (this.ParseNil(ref sBodyStruct) == true)
                return true;


            if (sBodyStruct[0] == '"')
            {
                int pos = 1;
                while (sBodyStruct[pos] != '"')
                {
                    if (sBodyStruct[pos] == '\\')
                    {
                        pos++;
                    }
                    pos++;
                }
                sString = sBodyStruct.Substring(1, pos - 1);

                sBodyStruct = sBodyStruct.Substring(pos + 1);
                return true;
            }
            else if (sBodyStruct[0] == '{')
            {
                int endcharacter = sBodyStruct.IndexOf("}");
                try
                {
                    if (endcharacter == -1)
                    {
                        throw new System.Exception("Could not find opening curly bracket");
                    }

                    int numberread = int.Parse(sBodyStruct.Substring(1, endcharacter - 1));

                    sString = sBodyStruct.Substring(endcharacter + 1, numberread);
                    sBodyStruct = sBodyStruct.Substring(endcharacter + numberread + 1);

                    return true;
                }
                catch (System.Exception ex)
                {
                    logger.Error("Error parsing character count " + sBodyStruct, ex);
                }
            }

            string failure = "main: got unexpected datatype " + sBodyStruct + ".";
            Log(LogTypeEnum.WARN, failure);
            return false;

        }

        /// <summary>
        /// Reads an unquoted token up to a space or ')', so "12 rest" gives "12"; NIL gives "" and
        /// is consumed. It returns true unless it throws, and an empty token leaves sBodyStruct
        /// unchanged.
        /// </summary>
        private bool ParseString(ref string sBodyStruct, ref string sString)
        {
            sString = "";
            sBodyStruct = sBodyStruct.Trim();

            if (this.ParseNil(ref sBodyStruct))
                return true;

            int length = sBodyStruct.Length;
            int pos = 0;

            // any character except parenthesis and space
            while (pos < length && sBodyStruct[pos] != ' ' && sBodyStruct[pos] != ')')
            {
                pos++;
            }

            if (pos > 0)
            {
                sString = sBodyStruct.Substring(0, pos);
                sBodyStruct = sBodyStruct.Substring(pos);
            }

            return true;
        }

        /// <summary>
        /// Accepts an empty parenthesis pair, leaving sString empty, or a quoted string. Other text
        /// logs an error and returns false.
        /// </summary>
        private bool ParseCidEnvelope(ref String sBodyStruct, ref String sString)
        {
            sString = "";

            sBodyStruct = sBodyStruct.Trim();
            if (sBodyStruct[0] == '(')
            {
                if (!this.ParseLeftParenthesis(ref sBodyStruct, '('))
                {
                    return false;
                }

                if (!this.ParseLeftParenthesis(ref sBodyStruct, ')'))
                {
                    return false;
                }
            }
            else if (!this.ParseQuotedString(ref sBodyStruct, ref sString))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse cid envelope");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses "(atom atom …)" into asAtomList, so (\HasNoChildren \Marked) gives two entries.
        /// NIL is accepted only when bMustBeNull is true, and a missing parenthesis on either side
        /// returns false.
        /// </summary>
        private bool ParseAtomList(ref string sBodyStruct, System.Collections.ArrayList asAtomList, bool bMustBeNull)
        {
            sBodyStruct = sBodyStruct.Trim();
            if (bMustBeNull && this.ParseNil(ref sBodyStruct))
                return true;

            if (!this.ParseLeftParenthesis(ref sBodyStruct, '('))
                return false;

            string atomSting = "";

            while (sBodyStruct[0] != ')')
            {
                if (!this.ParseString(ref sBodyStruct, ref atomSting))
                {
                    Log(LogTypeEnum.ERROR, "Failed to parse parenthesis list");
                    return false;
                }
                asAtomList.Add(atomSting);
            }


            if (!this.ParseLeftParenthesis(ref sBodyStruct, ')'))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse parenthesis list");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses a list of quoted key/value pairs into asParamList as alternating entries, and
        /// accepts NIL only when bMustBeNull is true. A value given as {n} takes n−1 characters
        /// after '}', trimmed, and parsing resumes at that offset. A failing key returns false. A
        /// failing value or literal consumes one ')' and returns true with the pairs read so far.
        /// </summary>
        private bool ParseParenthesisList(ref string sBodyStruct, ArrayList asParamList, bool bMustBeNull)
        {
            sBodyStruct = sBodyStruct.Trim();
            if (bMustBeNull && this.ParseNil(ref sBodyStruct))
                return true;

            if (!this.ParseLeftParenthesis(ref sBodyStruct, '('))
                return false;

            string sKey = string.Empty;
            string sValue = string.Empty;

            while (sBodyStruct[0] != ')')
            {
                if (!this.ParseQuotedString(ref sBodyStruct, ref sKey))
                {
                    Log(LogTypeEnum.ERROR, "Failed to parse key in parameter list");
                    return false;
                }

                sBodyStruct = sBodyStruct.Trim();
                if (sBodyStruct.StartsWith("{"))
                {
                    // for example  in ((ITEM-CLASS{17}IPM.Notification))
                    try
                    {
                        int endcharacter = sBodyStruct.IndexOf("}");
                        int x = int.Parse(sBodyStruct.Substring(1, endcharacter - 1));
                        sValue = (sBodyStruct.Substring(endcharacter + 1, x - 1)).Trim();
                        sBodyStruct = sBodyStruct.Substring(endcharacter + 1 + x - 1);
                    }
                    catch (System.Exception ex)
                    {
                        logger.Warn("Error reading ITEM-CLASS.", ex);
                        this.ParseLeftParenthesis(ref sBodyStruct, ')');
                        return true;
                    }
                }
                else if (!this.ParseQuotedString(ref sBodyStruct, ref sValue))
                {
                    Log(LogTypeEnum.ERROR, "Failed to parse parameter value in parameter list");
                    this.ParseLeftParenthesis(ref sBodyStruct, ')');
                    return true;                    
                }

                asParamList.Add(sKey);
                asParamList.Add(sValue);


                Log(LogTypeEnum.DEBUG, "['" + sKey + ";" + sValue);

                // When a part is being parsed, a mime-version parameter also updates
                // m_partInfo[2]. With no part in progress, a non-blank value is only logged.
                if (sKey != null && sKey.ToLowerInvariant() == "mime-version")
                {
                    if (m_partInfo != null)
                    {
                        Log(LogTypeEnum.DEBUG, "Got MIME-Version as " + sValue);
                        m_partInfo[2] = MIME_EncodingUtil.DecodeMime(sValue);
                        Log(LogTypeEnum.DEBUG, "MIME-Version in Mime format is " + m_partInfo[2]);
                    }
                    else if (!string.IsNullOrWhiteSpace(sValue))
                    {
                        logger.Warn("MIME Version Reference not found, but was detected as " + sValue);
                    }
                }
            }

            if (!this.ParseLeftParenthesis(ref sBodyStruct, ')'))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse parameter list");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops a leading NIL if present and returns true regardless.
        /// </summary>
        private bool SkipNil(ref string sBodyStruct, ref string sString)
        {
            sString = "";
            sBodyStruct = sBodyStruct.Trim();

            ParseNil(ref sBodyStruct);

            return true;
        }

        /// <summary>
        /// Reads "((addr)(addr)…)" or NIL and joins the non-empty formatted addresses into sString
        /// with single spaces. If an address fails, it returns true at once with what has been
        /// joined so far.
        /// </summary>
        private bool ParseAddressList(ref string sBodyStruct, ref string sString)
        {
            sString = "";

            sBodyStruct = sBodyStruct.Trim();
            if (this.ParseNil(ref sBodyStruct))
                return true;

            if (!this.ParseLeftParenthesis(ref sBodyStruct, '('))
            {
                return false;
            }

            string sTmpString = "";

            while (sBodyStruct[0] == '(')
            {
                if (this.ParseAddress(ref sBodyStruct, ref sTmpString))
                {
                    if (sTmpString.Length > 0)
                    {
                        if (sString.Length > 0)
                        {
                            sString = sString + " ";
                        }
                        sString = sString + sTmpString;
                    }
                }
                else
                {
                    return true;
                }
                sBodyStruct = sBodyStruct.Trim();
            }

            return this.ParseLeftParenthesis(ref sBodyStruct, ')');
        }

        /// <summary>
        /// Reads the four quoted fields of "(f1 f2 f3 f4)" into sName, sTransferType, sType and
        /// sAttachment, in that order, and formats them. The third field is required for any
        /// output. ("A" NIL "x" "y") gives A - 'x' (y), and (NIL NIL "x" NIL) gives x.
        /// </summary>
        private bool ParseAddress(ref string sBodyStruct, ref string sString)
        {
            sString = "";

            sBodyStruct = sBodyStruct.Trim();
            if (this.ParseNil(ref sBodyStruct))
                return true;

            if (!this.ParseLeftParenthesis(ref sBodyStruct, '('))
            {
                return false;
            }

            string sName = "";
            string sAttachment = "";
            string sType = "";
            string sTransferType = "";

            if (!this.ParseQuotedString(ref sBodyStruct, ref sName))
            {
                Log(LogTypeEnum.ERROR, "failed to parse media name when parsing disposition");
                return false;
            }

            if (!this.ParseQuotedString(ref sBodyStruct, ref sTransferType))
            {
                Log(LogTypeEnum.ERROR, "failed to parse media content transfer type when parsing disposition");
                return false;
            }

            if (!this.ParseQuotedString(ref sBodyStruct, ref sType))
            {
                Log(LogTypeEnum.ERROR, "failed to parse media type when parsing disposition");
                return false;
            }

            if (!this.ParseQuotedString(ref sBodyStruct, ref sAttachment))
            {
                Log(LogTypeEnum.ERROR, "failed to parse media attachment when parsing disposition");
                return false;
            }

            if (sType.Length > 0)
            {
                if (sName.Length > 0)
                {
                    if (sAttachment.Length > 0)
                    {
                        sString = sName + " - '" + sType + "' (" + sAttachment + ")";
                    }
                    else
                    {
                        sString = sName + " - '" + sType + "'";
                    }
                }
                else
                {
                    if (sAttachment.Length > 0)
                    {
                        sString = sType + " (" + sAttachment + ")";
                    }
                    else
                    {
                        sString = sType;
                    }
                }
            }

            return this.ParseLeftParenthesis(ref sBodyStruct, ')');
        }

        /// <summary>
        /// Parses an envelope list in order: two quoted fields, six address lists, then two more
        /// quoted fields. Each non-empty value is added under the label in the comment above it.
        /// The first failure returns false and leaves the rest of sBodyStruct unparsed; NIL returns
        /// true with nothing added.
        /// </summary>
        private bool ParseEnvelope(ref string sBodyStruct, ArrayList asMessageEnvelope)
        {
            sBodyStruct = sBodyStruct.Trim();
            if (this.ParseNil(ref sBodyStruct))
                return true;

            if (!this.ParseLeftParenthesis(ref sBodyStruct, '('))
                return false;

            string envelope = string.Empty;

            //arrival time
            if (!this.ParseQuotedString(ref sBodyStruct, ref envelope))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse arrival time in body envelope");
                return false;
            }
            if (envelope.Length > 0)
            {
                asMessageEnvelope.Add("Arrival Time");
                asMessageEnvelope.Add(envelope);
            }

            //sent time
            if (!this.ParseQuotedString(ref sBodyStruct, ref envelope))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse sent time in body envelope");
                return false;
            }
            if (envelope.Length > 0)
            {
                asMessageEnvelope.Add("Sent Time");
                asMessageEnvelope.Add(envelope);
            }

            //from
            if (!this.ParseAddressList(ref sBodyStruct, ref envelope))
            {
                Log(LogTypeEnum.IMAP, "Failed to parse from in body envelope");
                return false;
            }
            if (envelope.Length > 0)
            {
                asMessageEnvelope.Add("From");
                asMessageEnvelope.Add(envelope);
            }

            //reply to
            if (!this.ParseAddressList(ref sBodyStruct, ref envelope))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse reply to in body envelope");
                return false;
            }
            if (envelope.Length > 0)
            {
                asMessageEnvelope.Add("Reply-To");
                asMessageEnvelope.Add(envelope);
            }

            //to
            if (!this.ParseAddressList(ref sBodyStruct, ref envelope))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse 'to' field in body envelope");
                return false;
            }
            if (envelope.Length > 0)
            {
                asMessageEnvelope.Add("To");
                asMessageEnvelope.Add(envelope);
            }

            //cc
            if (!this.ParseAddressList(ref sBodyStruct, ref envelope))
            {
                Log(LogTypeEnum.IMAP, "Failed to parse 'cc' field in body envelope");
                return false;
            }
            if (envelope.Length > 0)
            {
                asMessageEnvelope.Add("CC");
                asMessageEnvelope.Add(envelope);
            }

            //bcc
            if (!this.ParseAddressList(ref sBodyStruct, ref envelope))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse 'bcc' field in body envelope");
                return false;
            }
            if (envelope.Length > 0)
            {
                asMessageEnvelope.Add("BCC");
                asMessageEnvelope.Add(envelope);
            }

            //answered to
            if (!this.ParseAddressList(ref sBodyStruct, ref envelope))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse 'answered to' field in body envelope");
                return false;
            }
            if (envelope.Length > 0)
            {
                asMessageEnvelope.Add("Answered To");
                asMessageEnvelope.Add(envelope);
            }

            //subject
            if (!this.ParseQuotedString(ref sBodyStruct, ref envelope))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse subject field in body envelope");
                return false;
            }
            if (envelope.Length > 0)
            {
                asMessageEnvelope.Add("Subject");
                asMessageEnvelope.Add(envelope);
            }

            //client id
            if (!this.ParseQuotedString(ref sBodyStruct, ref envelope))
            {
                Log(LogTypeEnum.ERROR, "Failed to parse client id field in body envelope");
                return false;
            }
            if (envelope.Length > 0)
            {
                asMessageEnvelope.Add("23237");
                asMessageEnvelope.Add(envelope);
            }

            return this.ParseLeftParenthesis(ref sBodyStruct, ')');
        }

        /// <summary>
        /// Checks for the given character, which callers pass as either '(' or ')'. It trims the
        /// text, compares the first character and removes it only on a match; a mismatch logs a
        /// warning and returns false.
        /// </summary>
        private bool ParseLeftParenthesis(ref string sBodyStruct, char cLeft)
        {
            sBodyStruct = sBodyStruct.Trim();
            if (sBodyStruct[0] != cLeft)
            {
                Log(LogTypeEnum.WARN, "Parsing failed: found \'" + sBodyStruct + "\' expected '" + cLeft.ToString() + "'");
                return false;
            }

            sBodyStruct = sBodyStruct.Substring(1);

            return true;
        }

        /// <summary>
        /// Extracts n from a literal marker {n}, so "* 3 FETCH (BODY[2] {1024}" gives 1024. A line
        /// that contains NIL or lacks '{' gives 0. A missing '}', or one found before '{', throws
        /// IMAP_ERR_INVALIDHEADER. Zero or negative counts are logged and returned as they are.
        /// </summary>
        private long GetLiteralLength(string sExpression)
        {
            if (sExpression.IndexOf("NIL") != -1)
            {
                Log(LogTypeEnum.WARN, "ImapGetStringPattern: found a NIL in a list expecting a string type.");
                return 0;
            }

            int leftBracketIndex = sExpression.IndexOf('{');

            if (leftBracketIndex == -1)
            {
                Log(LogTypeEnum.WARN, "ImapGetStringPattern: Could not find left bracket '{' in expression" + sExpression + ". Returning with file length 0!");
                return 0;
            }

            int rightBracketIndex = sExpression.IndexOf('}');

            if (rightBracketIndex == -1 || rightBracketIndex < leftBracketIndex)
            {
                string sMessage = "ImapGetStringPattern: Could not find right bracket '}' in expression" + sExpression + ".";
                Log(LogTypeEnum.WARN, sMessage);
                throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_INVALIDHEADER);
            }

            long cnt = Convert.ToInt64(sExpression.Substring(leftBracketIndex + 1, rightBracketIndex - leftBracketIndex - 1), 10);
            if (cnt <= 0)
            {
                string sMessage = "ImapGetStringPattern: Could not find right bracket '}' in expression" + sExpression + ".";
                Log(LogTypeEnum.WARN, sMessage);
            }
            return cnt;
        }
    }
}
