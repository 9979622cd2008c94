/*
 * Carries IMAP over one TCP connection. Connect opens the socket with 60-second timeouts, adds TLS
 * if asked, and wraps the stream in a buffer. It then checks for a "* OK" greeting and reads
 * CAPABILITY to set the m_supports flags. Every command goes through Send, which prefixes a fresh
 * tag; ReceiveUntilTagged then reads lines until the line carrying that tag, reading any {n}
 * literals byte-exact. For a raw download, call SendAndReceiveUptoCommandResponseSubstring and
 * then ReceiveBuffer, with no other command in between, so that the literal's bytes are still
 * waiting on the stream under the same tag.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using MailAttachmentDownloader.BaseTools;

namespace Alredor.Utils.Imap
{
    /// <summary>
    /// The IMAP connection under Imap: it connects (plain or TLS), tags each command, and reads
    /// the server's lines and literals up to the tagged status line.
    /// </summary>
    public abstract class ImapBase : Base
    {
        /// <summary>
        /// The tagged status maps as follows: OK gives success, NO gives failure, and any other
        /// tagged status gives bad. Cancelled comes only from the user-cancel check.
        /// </summary>
        public enum ImapResponseEnum
        {
            IMAP_SUCCESS_RESPONSE,
            IMAP_FAILURE_RESPONSE,
            IMAP_BAD_RESPONSE,
            IMAP_CANCELLED_RESPONSE
        }

        public const string LINE_BREAK_SEQUENCE = "\r\n";
        public const string LINE_BREAK = "\r\n";
        /// <summary>
        /// Send appends a four-digit counter, so the tags run MAD0001, MAD0002, and so on.
        /// </summary>
        public const string IMAP_COMMAND_IDENTIFIER = "MAD";
        public const string IMAP_SERVER_RESPONSE_MARKER = "*";
        public const string IMAP_SERVER_RESPONSE_OK = "OK";
        public const string IMAP_SERVER_RESPONSE_EXISTS = "EXISTS";
        public const string IMAP_SERVER_RESPONSE_RECENT = "RECENT";
        public const string IMAP_SERVER_RESPONSE_UIDN = "[UIDNEXT";
        public const string IMAP_SERVER_RESPONSE_CANCELLED_DEBUG = "Cancelled by the user.";
        public const string IMAP_RESPONSE_LIST = "* ";
        public const string IMAP_RESPONSE_QUOTA = "QUOTA";
        public const string LOGIN_COMMAND_IDENTIFIER = "LOGIN";
        public const string XOAUTH_COMMAND_IDENTIFIER = "AUTHENTICATE XOAUTH2";
        public const string LOGOUT_COMMAND_IDENTIFIER = "LOGOUT";
        public const string SELECT_COMMAND_IDENTIFIER = "SELECT";
        public const string EXAMINE_COMMAND_IDENTIFIER = "EXAMINE";
        public const string IMAP_COMMAND_LIST_IDENTIFIER = "LIST";
        public const string LIST_ROOT_FOLDER_PATTERN = "";
        public const string IMAP_COMMAND_GQUOTA_IDENTIFIER = "GETQUOTAROOT";
        public const string IMAP_COMMAND_STORE_IDENTIFIER = "UID STORE";
        public const string IMAP_COMMAND_COPY_IDENTIFIER = "UID COPY";
        public const string IMAP_COMMAND_EXPUNGE_IDENTIFIER = "EXPUNGE";
        public const string IMAP_COMMAND_SEARCH_IDENTIFIER = "UID SEARCH";
        public const string MIME_COMMAND_START_IDENTIFIER = "UID FETCH ";
        public const string DEBUG_LOG_IDENTIFIER = "[IMAP] ";
        public const string DEBUG_NOT_FINE_NOT_COMPLETED_RETRY_LOGOUT_LINE = " Command not completed, logging out before a retry.";
        public const string DEBUG_NOT_FINE_NOT_COMPLETED_RETRY_RESTORE_LINE = " Command not completed, restoring the session for a retry.";

        /// <summary>
        /// Used for both receive and send, so a server that stays silent longer than 60 s makes the
        /// blocked read throw.
        /// </summary>
        private const int TIMEOUT_MILLISECONDS = 60000;

        /// <summary>
        /// Disconnect sets this back to false.
        /// </summary>
        protected bool m_bIsConnected = false;
        protected bool m_supportsSASLIR = false;
        protected bool m_supportsXOAUTH = false;
        protected bool m_supportsXGMRAW = false;

        /// <summary>
        /// The server stream. Lines are read from it byte by byte, so a caller may read a literal's
        /// bytes from it directly.
        /// </summary>
        protected Stream m_oNetStrm;

        private TcpClient m_client;
        /// <summary>
        /// Disconnect never resets this counter, so tags keep rising across reconnects. Past 9999
        /// the "D4" format just gives five digits.
        /// </summary>
        private int m_tagCounter = 0;
        /// <summary>
        /// Tag of the last command sent. ReceiveUntilTagged ends only on a line with this tag.
        /// </summary>
        private string m_currentTag;

        protected abstract void TryReconnect();

        /// <summary>
        /// Connects and reads the greeting and the server's capabilities.
        /// </summary>
        public ImapResponseEnum Connect(string host, ushort port, bool useTLS)
        {
            // Dropping any earlier connection first lets Connect be called again to reconnect.
            Disconnect();
            m_client = new TcpClient { ReceiveTimeout = TIMEOUT_MILLISECONDS, SendTimeout = TIMEOUT_MILLISECONDS };
            m_client.Connect(host, port);
            Stream stream = m_client.GetStream();
            if (useTLS)
            {
                var ssl = new SslStream(stream, false);
                ssl.AuthenticateAsClient(host);
                stream = ssl;
            }
            // ReadLine pulls one byte at a time, so the buffer keeps those reads from hitting the
            // socket or TLS layer one by one.
            m_oNetStrm = new BufferedStream(stream);

            string greeting = ReadLine();
            // The greeting must start with "* OK". A "* PREAUTH" or "* BYE" greeting, or an
            // immediate close, returns failure without sending anything.
            if (greeting == null || !greeting.StartsWith(IMAP_SERVER_RESPONSE_MARKER + " " + IMAP_SERVER_RESPONSE_OK, StringComparison.OrdinalIgnoreCase))
            {
                return ImapResponseEnum.IMAP_FAILURE_RESPONSE;
            }

            ArrayList capabilities = new ArrayList();
            ImapResponseEnum result = SendAndReceive("CAPABILITY" + LINE_BREAK_SEQUENCE, ref capabilities);
            foreach (string line in capabilities)
            {
                // Padding with spaces makes each test match a whole token. For example, "*
                // CAPABILITY IMAP4rev1 SASL-IR AUTH=XOAUTH2" becomes " * CAPABILITY IMAP4REV1
                // SASL-IR AUTH=XOAUTH2 ", which contains " SASL-IR ".
                string upper = " " + line.ToUpperInvariant() + " ";
                m_supportsSASLIR |= upper.Contains(" SASL-IR ");
                m_supportsXOAUTH |= upper.Contains(" AUTH=XOAUTH2 ");
                m_supportsXGMRAW |= upper.Contains(" X-GM-EXT-1 ");
            }
            // The flags are set from whatever lines arrived, even when the CAPABILITY status
            // itself is not OK.
            return result;
        }

        public void Disconnect()
        {
            // Errors while closing are logged and swallowed. The fields below are cleared either
            // way, so Send afterwards throws IMAP_ERR_NOTCONNECTED.
            try
            {
                if (m_oNetStrm != null)
                    m_oNetStrm.Close();
                if (m_client != null)
                    m_client.Close();
            }
            catch (Exception e)
            {
                logger.Debug("Error closing the IMAP connection", e);
            }
            m_oNetStrm = null;
            m_client = null;
            m_bIsConnected = false;
        }

        /// <summary>
        /// Sends a command (ending in a line break) under a new tag and collects every line of the
        /// answer, literals split into lines, the tagged status line last without its tag.
        /// </summary>
        public ImapResponseEnum SendAndReceive(string command, ref ArrayList response)
        {
            Send(command);
            return ReceiveUntilTagged(response, null);
        }

        /// <summary>
        /// Like SendAndReceive, but stops after the first untagged line that holds all three
        /// texts, before its literal; ReceiveBuffer then reads the literal and the rest.
        /// </summary>
        public ImapResponseEnum SendAndReceiveUptoCommandResponseSubstring(string command, string text1, string text2, string text3, ref ArrayList response)
        {
            Send(command);
            // Matches an untagged line containing all three texts, ignoring case. It returns
            // success before ReadLiterals runs, so the literal announced on that line stays
            // unread.
            return ReceiveUntilTagged(response, line => line.StartsWith(IMAP_SERVER_RESPONSE_MARKER)
                && line.IndexOf(text1, StringComparison.OrdinalIgnoreCase) != -1
                && line.IndexOf(text2, StringComparison.OrdinalIgnoreCase) != -1
                && line.IndexOf(text3, StringComparison.OrdinalIgnoreCase) != -1);
        }

        /// <summary>
        /// Reads size bytes of a pending literal into data, then the rest of the answer.
        /// </summary>
        public ImapResponseEnum ReceiveBuffer(ref int size, ref byte[] data)
        {
            // Reads exactly size bytes or throws, so size must equal the literal's announced
            // length. The rest of the answer, up to the tagged line, is read and discarded.
            data = ReadBytes(size);
            size = data.Length;
            return ReceiveUntilTagged(new ArrayList(), null);
        }

        private void Send(string command)
        {
            if (m_oNetStrm == null)
                throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_NOTCONNECTED);
            // For example, the twelfth command gets the tag "MAD0012".
            m_currentTag = IMAP_COMMAND_IDENTIFIER + (++m_tagCounter).ToString("D4");
            // The command must already end in CRLF. It is sent as UTF-8 after the tag and a space.
            byte[] bytes = Encoding.UTF8.GetBytes(m_currentTag + " " + command);
            m_oNetStrm.Write(bytes, 0, bytes.Length);
            m_oNetStrm.Flush();
        }

        private ImapResponseEnum ReceiveUntilTagged(ArrayList response, Func<string, bool> stopAt)
        {
            while (true)
            {
                // Cancellation is checked only between lines, so a blocked read still waits for
                // the timeout. After a cancel, the rest of the answer stays unread on the stream.
                if (IsCancelled())
                    return ImapResponseEnum.IMAP_CANCELLED_RESPONSE;
                string line = ReadLine();
                if (line == null)
                    throw new IOException("The IMAP server closed the connection.");
                // "MAD0012 OK SEARCH completed" is stored as "OK SEARCH completed", which is
                // always the last entry.
                if (line.StartsWith(m_currentTag + " "))
                {
                    string status = line.Substring(m_currentTag.Length + 1);
                    response.Add(status);
                    if (status.StartsWith(IMAP_SERVER_RESPONSE_OK, StringComparison.OrdinalIgnoreCase))
                        return ImapResponseEnum.IMAP_SUCCESS_RESPONSE;
                    // A NO status gives failure; BAD or any other status gives bad.
                    return status.StartsWith("NO", StringComparison.OrdinalIgnoreCase) ? ImapResponseEnum.IMAP_FAILURE_RESPONSE : ImapResponseEnum.IMAP_BAD_RESPONSE;
                }
                if (line.StartsWith("+"))
                {
                    // A challenge: answer with an empty line, which ends or cancels the exchange.
                    byte[] empty = Encoding.ASCII.GetBytes(LINE_BREAK_SEQUENCE);
                    m_oNetStrm.Write(empty, 0, empty.Length);
                    m_oNetStrm.Flush();
                    response.Add(line);
                    continue;
                }
                response.Add(line);
                // The stop test runs before literals are read, which is what leaves a literal for
                // ReceiveBuffer.
                if (stopAt != null && stopAt(line))
                    return ImapResponseEnum.IMAP_SUCCESS_RESPONSE;
                ReadLiterals(line, response);
            }
        }

        /// <summary>
        /// While a line ends in {n}, reads the n bytes as lines and adds the text after them to
        /// the line that announced the literal.
        /// </summary>
        private void ReadLiterals(string line, ArrayList response)
        {
            // Index of the line just added, which is the one announcing the literal.
            int index = response.Count - 1;
            long length;
            // Loops because the text after one literal can end in another {n}. For example, "* 3
            // FETCH (BODY[] {5}" reads 5 bytes and adds them as lines, then the next line ")" is
            // appended, giving "* 3 FETCH (BODY[] {5})".
            while ((length = LiteralLength(line)) >= 0)
            {
                string literal = Encoding.UTF8.GetString(ReadBytes((int)length));
                foreach (string literalLine in literal.Split(new[] { LINE_BREAK }, StringSplitOptions.None))
                    response.Add(literalLine);
                // An end of stream here appends nothing rather than throwing.
                line = ReadLine() ?? string.Empty;
                response[index] = response[index] + line;
            }
        }

        private static long LiteralLength(string line)
        {
            // "{342}" gives 342. "{}", or a line without "{", gives -1, and so does text that is
            // not a number, such as "{5+}".
            if (!line.EndsWith("}"))
                return -1;
            int open = line.LastIndexOf('{');
            long length;
            // The substring length subtracts the two braces, so for "x {12}" it takes the two
            // characters between them.
            return open != -1 && long.TryParse(line.Substring(open + 1, line.Length - open - 2), out length) ? length : -1;
        }

        private byte[] ReadBytes(int size)
        {
            byte[] data = new byte[size];
            int read = 0;
            // Read may return fewer bytes than asked, so the loop continues until all size bytes
            // are in. A result of 0 means the server closed.
            while (read < size)
            {
                int n = m_oNetStrm.Read(data, read, size - read);
                if (n <= 0)
                    throw new IOException("The IMAP server closed the connection.");
                read += n;
            }
            return data;
        }

        /// <summary>
        /// One line without its line break; null at the end of the stream.
        /// </summary>
        private string ReadLine()
        {
            var bytes = new MemoryStream();
            int b;
            // Reads up to and including LF, keeping only the bytes before it. A trailing CR is
            // stripped after the bytes are decoded as UTF-8.
            while ((b = m_oNetStrm.ReadByte()) != -1)
            {
                if (b == '\n')
                    break;
                bytes.WriteByte((byte)b);
            }
            // Null only when the stream ended before any byte was read. A last line without an LF
            // is still returned.
            if (b == -1 && bytes.Length == 0)
                return null;
            string line = Encoding.UTF8.GetString(bytes.ToArray());
            return line.EndsWith("\r") ? line.Substring(0, line.Length - 1) : line;
        }
    }
}
