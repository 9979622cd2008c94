/*
 * Maps an email address to one of a fixed set of known providers and supplies preset incoming and
 * SMTP connection values for each. It also holds the full per-account configuration that the rest
 * of the program reads. getMailServer classifies an address, getSettings turns that classification
 * into a preset, and MailServerSettings carries host, port, credentials, Exchange and SMTP options
 * along with the predicates callers check. Fields marked NonSerialized (password, OAuth specs,
 * SMTP factory, the per-thread Exchange service cache and the settings manager) are skipped by
 * binary serialization. After deserialization they are null or default, and field initializers do
 * not run, so they must be assigned again.
 */
using System;
using System.Collections.Concurrent;
using System.Security;
using System.Threading;
using MailAttachmentDownloader.Database;
using MailAttachmentDownloader.OAuth;
using log4net;

namespace MailAttachmentDownloader.BaseTools
{
    /// <summary>
    /// Preset connection values for a known provider. The constructor is private, so instances come
    /// only from getSettings. The incoming port is kept as a string, while smtpPort is an int.
    /// </summary>
    public class KnownMailServerSettings
    {
        public string host;
        public string port;
        public bool imap;
        public bool tls;
        public string smtpHost;
        public int smtpPort;
        public bool smtpTls;

        private KnownMailServerSettings(string host, string port, bool imap, bool tls, string smtpHost, int smtpPort, bool smtpTls)
        {
            this.host = host;
            this.port = port;
            this.imap = imap;
            this.tls = tls;
            this.smtpHost = smtpHost;
            this.smtpPort = smtpPort;
            this.smtpTls = smtpTls;
        }

        public static KnownMailServer getMailServer(string email)
        {
            if (email.Contains("hotmail") ||
                email.Contains("live"))
            {
                return KnownMailServer.HOTMAIL;
            }
            else if (isGmail(email))
            {
                return KnownMailServer.GMAIL;
            }
            else if (email.Contains("aol"))
            {
                return KnownMailServer.AOL;
            }
            else if (email.Contains("yahoo"))
            {
                return KnownMailServer.YAHOO;
            }
            else if (email.Contains("icloud"))
            {
                return KnownMailServer.ICLOUD;
            }

            return KnownMailServer.OTHER;
        }

        public static bool isGmail(string email)
        {
            return email.Contains("@gmail");
        }

        /// <summary>
        /// Builds a new instance on every call. OTHER, and any value not listed, throws, so callers
        /// have to handle OTHER before asking for a preset.
        /// </summary>
        public static KnownMailServerSettings getSettings(KnownMailServer server)
        {
            switch (server)
            {
                case KnownMailServer.YAHOO:
                    return new KnownMailServerSettings("imap.mail.yahoo.com", "993", true, true, "smtp.mail.yahoo.com", 465, true);
                case KnownMailServer.AOL:
                    // The AOL preset is the only one using port 143 with the imap flag false;
                    // every other preset uses 993 with imap true.
                    return new KnownMailServerSettings("imap.aol.com", "143", false, true, "smtp.aol.com", 587, true);
                case KnownMailServer.HOTMAIL:
                    return new KnownMailServerSettings("imap-mail.outlook.com", "993", true, true, "smtp-mail.outlook.com", 587, true);
                case KnownMailServer.GMAIL:
                    return new KnownMailServerSettings("imap.gmail.com", "993", true, true, "smtp.gmail.com", 465, true);
                case KnownMailServer.ICLOUD:
                    return new KnownMailServerSettings("imap.mail.me.com", "993", true, true, "smtp.mail.me.com", 587, true);
                default:
                    throw new Exception("Unknown mail server");
            }
        }
    }

    [Serializable]
    public class MailServerSettings
    {
        /// <summary>
        /// Copies each argument into its backing field or property. IsAutoCreated,
        /// CachedExchangeServiceURL and m_runAsService are not set here and keep their defaults.
        /// exchangeOnPremOnly is false unless passed.
        /// </summary>
        public MailServerSettings(String host, ushort port, String username, SecureString password, bool useTLS,
            MailServerType serverType, KnownMailServer knownMailServer, bool saveCreds,
            OAuthClientSpecs oAuthClientSpecs, string productTitle, string exchangeCustomDomain,
            string exchangeCustomServiceUrl, bool exchangeUseDomainCreds, string exchangeServerVersion,
            bool smtpEnabled, string smtpHost, int smtpPort, bool smtpTls,
            AutoAttachmentDownloader.SettingsManager settingsManager, bool useExchangeImpersonation, bool exchangeOnPremOnly = false)
        {
            this.Host = host;
            this.Port = port;
            this.Username = username;
            this.Password = password;
            this.UseTLS = useTLS;
            this.mailServerType = serverType;
            this.SaveCreds = saveCreds;
            this.OAuthClientSpecs = oAuthClientSpecs;
            this.ProductTitle = productTitle;
            this.knownMailServer = knownMailServer;
            this.ExchangeCustomServiceUrl = exchangeCustomServiceUrl;
            this.ExchangeCustomDomain = exchangeCustomDomain;
            this.ExchangeUseDomainCreds = exchangeUseDomainCreds;
            this.ExchangeServerVersion = exchangeServerVersion;
            this.SmtpHost = smtpHost;
            this.SmtpPort = smtpPort;
            this.SmtpUseTls = smtpTls;
            this.SmtpEnabled = smtpEnabled;
            SettingsManager = settingsManager;
            this.useExchangeImpersonation = useExchangeImpersonation;
            this.exchangeOnPremOnly = exchangeOnPremOnly;
        }

        public bool exchangeOnPremOnly;

        private KnownMailServer knownMailServer;

        public KnownMailServer KnownMailServer
        {
            get { return knownMailServer; }
            set { knownMailServer = value; }
        }

        private MailServerType mailServerType;

        public MailServerType MailServerType
        {
            get { return mailServerType; }
            set { mailServerType = value; }
        }

        /// <summary>
        /// Excluded from serialization, so a deserialized instance has no OAuth specs and UsesOAuth
        /// reports false until they are set again.
        /// </summary>
        [NonSerialized]
        private OAuthClientSpecs oAuthClientSpecs;

        public OAuthClientSpecs OAuthClientSpecs
        {
            get { return oAuthClientSpecs; }
            set { oAuthClientSpecs = value; }
        }

        private String host;

        public String Host
        {
            get { return host; }
            set { host = value; }
        }

        private ushort port;

        public ushort Port
        {
            get { return port; }
            set { port = value; }
        }

        private String username;

        public String Username
        {
            get { return username; }
            set { username = value; }
        }

        /// <summary>
        /// The password is never serialized; a deserialized instance has a null Password until one
        /// is assigned.
        /// </summary>
        [NonSerialized]
        private SecureString password;

        public SecureString Password
        {
            get { return password; }
            set { password = value; }
        }

        private bool useTLS;

        public bool UseTLS
        {
            get { return useTLS; }
            set { useTLS = value; }
        }

        private bool saveCreds;

        public bool SaveCreds
        {
            get { return saveCreds; }
            set { saveCreds = value; }
        }

        private string exchangeCustomDomain;

        public string ExchangeCustomDomain
        {
            get { return exchangeCustomDomain; }
            set { exchangeCustomDomain = value; }
        }

        private string exchangeCustomServiceUrl;

        public string ExchangeCustomServiceUrl
        {
            get { return exchangeCustomServiceUrl; }
            set { exchangeCustomServiceUrl = value; }
        }

        private bool exchangeUseDomainCreds;

        public bool ExchangeUseDomainCreds
        {
            get { return exchangeUseDomainCreds; }
            set { exchangeUseDomainCreds = value; }
        }

        //Holds cached exchange services results
        [NonSerialized] private ConcurrentDictionary<Thread, Microsoft.Exchange.WebServices.Data.ExchangeService> cachedExchangeServiceByThreadInstance = new ConcurrentDictionary<Thread, Microsoft.Exchange.WebServices.Data.ExchangeService>();

        /// <summary>
        /// When the field is null, as it is after deserialization, the getter hands back a new
        /// empty dictionary without storing it. Entries added to that returned dictionary are not
        /// kept, so assign one through the setter to have the cache persist.
        /// </summary>
        public ConcurrentDictionary<Thread, Microsoft.Exchange.WebServices.Data.ExchangeService> CachedExchangeServiceByThreadInstance
        {
            get { return (cachedExchangeServiceByThreadInstance != null) ? cachedExchangeServiceByThreadInstance : new ConcurrentDictionary<Thread, Microsoft.Exchange.WebServices.Data.ExchangeService>(); }
            set { cachedExchangeServiceByThreadInstance = value; }
        }
        public string ProductTitle;

        public Uri CachedExchangeServiceURL;

        public bool useExchangeImpersonation = false;

        //Holds the server version that Exchange is running
        private string exchangeServerVersion;

        public string ExchangeServerVersion
        {
            // Never returns null: an unset version reads as an empty string.
            get { return (exchangeServerVersion != null) ? exchangeServerVersion : string.Empty; }
            set { exchangeServerVersion = value; }
        }

        internal bool MatchesExchangeVersion()
        {
            // True only when the version text contains "2010". An unset version gives an empty
            // string and therefore false.
            return ExchangeServerVersion != null && ExchangeServerVersion.Contains("2010");
        }

        public bool UsesOAuth()
        {
            // OAuth use is decided only by whether client specs are present, not by the server
            // type.
            return OAuthClientSpecs != null;
        }

        internal bool IsExchangeType()
        {
            return MailServerType == MailServerType.EXCHANGE;
        }

        public bool IsAutoCreated { get; set; }
        [NonSerialized]
        private MailAttachmentDownloader.Smtp.SmtpFactory smtpFactory;

        public MailAttachmentDownloader.Smtp.SmtpFactory SmtpFactory
        {
            get { return smtpFactory; }
            set { smtpFactory = value; }
        }

        public string SmtpHost {
            get; set;

        }
        public int SmtpPort { get; set; }
        public bool SmtpUseTls { get; set; }
        public bool SmtpEnabled { get; set; }

        [NonSerialized]
        private static readonly ILog logger = LogManager.GetLogger(typeof(MailServerSettings));

        /// <summary>
        /// The settings manager reference is dropped on serialization and is normally supplied
        /// through the constructor or the SettingsManager property.
        /// </summary>
        [NonSerialized]
        
        public AutoAttachmentDownloader.SettingsManager m_settingsManager;

        //if launched as a service
        [NonSerialized]
        public bool m_runAsService;

        public AutoAttachmentDownloader.SettingsManager SettingsManager
        {
            get
            {
                return m_settingsManager;
            }
            set
            {
                m_settingsManager = value;
            }
        }

        /// <summary>
        /// False for EXCHANGE and POP3, and true for every other server type.
        /// </summary>
        public bool SupportsMultipleConnections()
        {
            return MailServerType != MailServerType.EXCHANGE && MailServerType != MailServerType.POP3;
        }

        /// <summary>
        /// Inline content is reported only for EXCHANGE and IMAP.
        /// </summary>
        public bool SupportsInline()
        {
            return MailServerType == MailServerType.EXCHANGE || MailServerType == MailServerType.IMAP;
        }

        /// <summary>
        /// Exchange accounts skip the password requirement here, and validateHost likewise skips
        /// host and port checks for them.
        /// </summary>
        public bool IsPasswordNeeded()
        {
            return MailServerType != MailServerType.EXCHANGE;
        }

        private bool validateHost()
        {
            return MailServerType != MailServerType.EXCHANGE;
        }

        /// <summary>
        /// Invalid when the username is empty, when a non-Exchange account has an empty password,
        /// or when a non-Exchange account has an empty host or port 0 (Port is unsigned, so !(Port
        /// &gt; 0) means exactly 0). For example, IMAP with username "a", a password and host "" is
        /// invalid. Null Username, Password or Host throws instead of counting as invalid.
        /// </summary>
        public bool IsInvalid()
        {
            MailServerSettings m = this;
            return m.Username.Length == 0 || (IsPasswordNeeded() && m.Password.Length == 0)
                || (validateHost() && (m.Host.Length == 0 || !(m.Port > 0)));
        }

        public LocalDB GetLocalDB()
        {
            // Resolves the registration keyed "TYPED_LOCAL_DB", passing this settings instance as
            // the resolution argument, and casts the result to LocalDB.
            return (LocalDB)IoC.Resolve<LocalDB>("TYPED_LOCAL_DB", new[] { this });
        }

    }
}
