/*
 * Holds the connection settings for one mail server as a mutable object, with the constructor
 * routing every value through the property setters, which store it unchecked.
 */
using System.Security;

namespace MailAttachmentDownloader.ProcessMessages {
    public class MailServerSettings {
        private string host;
        /// <summary>
        /// The ushort type limits the port to the range 0 through 65535, and zero is accepted
        /// because no setter checks the range.
        /// </summary>
        private ushort port;
        private string username;
        /// <summary>
        /// The setter stores the caller's SecureString reference itself, so disposing or changing
        /// that instance elsewhere affects what Password returns.
        /// </summary>
        private SecureString password;
        private bool useTLS;
        private bool isImap;
        private bool saveCreds;

        /// <summary>
        /// No argument is validated, so a null host, username or password passes straight through.
        /// </summary>
        public MailServerSettings( string host, ushort port, string username,
                SecureString password, bool useTLS, bool isImap, bool saveCreds) {
            Host = host;
            Port = port;
            Username = username;
            Password = password;
            UseTLS = useTLS;
            IsImap = isImap;
            SaveCreds = saveCreds;
        }

        public string Host {
            get { return host; }
            set { host = value; }
        }
        public ushort Port {
            get { return port; }
            set { port = value; }
        }
        public string Username {
            get { return username; }
            set { username = value; }
        }
        public SecureString Password {
            get { return password; }
            set { password = value; }
        }
        public bool UseTLS {
            get { return useTLS; }
            set { useTLS = value; }
        }
        public bool IsImap {
            get { return isImap; }
            set { isImap = value; }
        }
        public bool SaveCreds {
            get { return saveCreds; }
            set { saveCreds = value; }
        }
    }
}
