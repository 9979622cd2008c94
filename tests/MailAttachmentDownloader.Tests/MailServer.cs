using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AutoAttachmentDownloader;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.Database;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using MailAttachmentDownloader.ProcessMessages;
using MailAttachmentDownloaderApi;
using Xunit;

namespace MailAttachmentDownloader.Tests
{
    /// <summary>
    /// Dovecot serving IMAP (14143) and POP3 (11110) on 127.0.0.1 for user "test", password
    /// "secret", from a Maildir of its own; the settings folder is pointed at a folder of its own.
    /// </summary>
    public sealed class MailServer : IDisposable
    {
        /// <summary>
        /// High ports keep the servers off the standard mail, web and database ports; Settings
        /// picks between the first two by account type.
        /// </summary>
        public const ushort ImapPort = 14143;
        public const ushort Pop3Port = 11110;
        public const int SmtpPort = 10025;
        public const int HttpPort = 18080;
        public const int PostgresPort = 15432;
        /// <summary>
        /// pg_ctl and initdb are called by full path from here, so the fixture needs this
        /// PostgreSQL 15 layout on the machine.
        /// </summary>
        private const string PostgresBin = "/usr/lib/postgresql/15/bin/";

        /// <summary>ODBC connection to the test PostgreSQL database, user "test".</summary>
        public static string DatabaseConnection
        {
            // No password is given because initdb sets up the cluster with trust authentication
            // for user "test".
            get { return "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=" + PostgresPort + ";Database=postgres;Uid=test;"; }
        }
        public const string User = "test";
        public const string Password = "secret";

        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no dashes, so each fixture instance gets
        /// its own tree and Dispose can delete all of it at once.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "mad-tests-" + Guid.NewGuid().ToString("N"));
        private string Config { get { return Path.Combine(Folder, "dovecot.conf"); } }
        public string Maildir { get { return Path.Combine(Folder, "home", User, "Maildir"); } }
        public string Downloads { get { return Path.Combine(Folder, "downloads"); } }
        /// <summary>Maildir the SMTP sink delivers to.</summary>
        public string SentMail { get { return Path.Combine(Folder, "sent"); } }
        /// <summary>Folder the HTTP server serves.</summary>
        public string WebRoot { get { return Path.Combine(Folder, "web"); } }
        /// <summary>
        /// Both processes are started without waiting and are only killed in Dispose.
        /// </summary>
        private readonly Process smtp;
        private readonly Process http;
        public MailServer()
        {
            // Dovecot's Maildir needs the new, cur and tmp subfolders; Deliver writes into new.
            foreach (var sub in new[] { "new", "cur", "tmp" })
                Directory.CreateDirectory(Path.Combine(Maildir, sub));
            Directory.CreateDirectory(Downloads);
            Directory.CreateDirectory(Path.Combine(ExchangeMailbox, "INBOX"));
            // This is one passwd-file line: user, {PLAIN} password, uid 65534, gid 65534, an empty
            // field, and the home folder whose Maildir holds the mail.
            File.WriteAllText(Path.Combine(Folder, "users"), User + ":{PLAIN}" + Password + ":65534:65534::" + Path.Combine(Folder, "home", User) + "\n");
            // Runtime, state and log files all go under Folder. SSL is off and plaintext login is
            // allowed. Both passdb and userdb read the users file written above. The imaps and
            // pop3s listeners get port 0, so only ImapPort and PopPort remain.
            File.WriteAllText(Config, string.Join("\n",
                "base_dir = " + Folder + "/run", "state_dir = " + Folder + "/state", "log_path = " + Folder + "/dovecot.log",
                "protocols = imap pop3", "listen = 127.0.0.1", "ssl = no", "disable_plaintext_auth = no",
                "auth_mechanisms = plain login", "mail_location = maildir:~/Maildir",
                "passdb {", "  driver = passwd-file", "  args = scheme=PLAIN username_format=%u " + Folder + "/users", "}",
                "userdb {", "  driver = passwd-file", "  args = username_format=%u " + Folder + "/users", "}",
                "service imap-login {", "  inet_listener imap {", "    port = " + ImapPort, "  }", "  inet_listener imaps {", "    port = 0", "  }", "}",
                "service pop3-login {", "  inet_listener pop3 {", "    port = " + Pop3Port, "  }", "  inet_listener pop3s {", "    port = 0", "  }", "}", ""));
            // The home tree must belong to uid 65534 before Dovecot starts, because the users file
            // makes that uid the mail user.
            Run("chown", "-R 65534:65534 " + Path.Combine(Folder, "home"));
            Run("dovecot", "-c " + Config);
            Directory.CreateDirectory(WebRoot);
            string database = Path.Combine(Folder, "database");
            Directory.CreateDirectory(database);
            // initdb runs as postgres, so that account has to own the folder where it creates the
            // data directory.
            Run("chown", "postgres " + database);
            Run("su", "postgres -c \"" + PostgresBin + "initdb -D " + database + "/data -A trust -U test\"");
            Run("su", "postgres -c \"" + PostgresBin + "pg_ctl -w -D " + database + "/data -l " + database + "/log -o '-p " + PostgresPort + " -k " + database + " -c listen_addresses=127.0.0.1' start\"");
            // The aiosmtpd Mailbox handler stores each message it receives into the SentMail
            // Maildir, so tests can read back what the program sent.
            smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + SmtpPort + " -c aiosmtpd.handlers.Mailbox " + SentMail) { UseShellExecute = false });
            http = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m http.server " + HttpPort + " --bind 127.0.0.1 --directory " + WebRoot) { UseShellExecute = false, RedirectStandardError = true });
            // The two Python servers are not waited on, so this one-second pause gives them time
            // to bind their ports before any test connects.
            Thread.Sleep(1000);
            // The static override sends settings and the local database into this temp tree, and
            // it stays set for every test that shares the fixture.
            SettingsManager.OVERRIDE_CONFIG_DIR = Path.Combine(Folder, "settings");
            Directory.CreateDirectory(SettingsManager.OVERRIDE_CONFIG_DIR);
        }

        /// <summary>
        /// Puts a message into the inbox, as delivered mail.
        /// </summary>
        public void Deliver(string name, string message)
        {
            string path = Path.Combine(Maildir, "new", name);
            // CRLF is first folded to LF so existing CRLFs are not doubled; for example
            // "a\r\nb\nc" becomes "a\nb\nc" and then "a\r\nb\r\nc".
            File.WriteAllText(path, message.Replace("\r\n", "\n").Replace("\n", "\r\n"));
            // The file is created by the test process, so it is handed to the mail user or Dovecot
            // could not move it out of new.
            Run("chown", "65534:65534 " + path);
            // File.Copy throws if the name already exists, so each delivered name must be unique
            // for the fixture's lifetime.
            File.Copy(path, Path.Combine(ExchangeMailbox, "INBOX", name));
        }

        /// <summary>The folder the Exchange stand-in serves as the mailbox; it gets each delivery too.</summary>
        public string ExchangeMailbox { get { return Path.Combine(Folder, "exchange"); } }

        public MailServerSettings Settings(MailServerType type, string password = Password)
        {
            return new MailServerSettings("127.0.0.1", type == MailServerType.POP3 ? Pop3Port : ImapPort, User, Base.StringToSecureString(password),
                false, type, KnownMailServer.OTHER, false, null, "Tests", null, new Uri(ExchangeMailbox).AbsoluteUri, false, null, true, "127.0.0.1", SmtpPort, false, null, false);
        }

        /// <summary>
        /// Delivers a message with the attachment and runs the IMAP account once with one rule
        /// group: the subject, saving into a folder of its own, then the actions. Returns the
        /// folder.
        /// </summary>
        public string RunRule(string subject, string attachmentName, byte[] attachment, params DownloadAction[] actions)
        {
            // The group starts empty except for the actions; RunGroup adds the subject rule and
            // the output folder.
            var group = new RuleGroup();
            group.DownloadActionsList.AddRange(actions);
            return RunGroup(group, subject, attachmentName, attachment);
        }

        /// <summary>
        /// The same with a rule group of the test's own, which gets the subject rule and folder;
        /// the settings know the test database as source "test".
        /// </summary>
        public string RunGroup(RuleGroup group, string subject, string attachmentName, byte[] attachment)
        {
            // Spaces in the subject become dashes, so "Paid invoice" is delivered as
            // "Paid-invoice.eml" and saved under Downloads/Paid-invoice. Subjects therefore have
            // to differ between tests.
            string key = subject.Replace(' ', '-');
            Deliver(key + ".eml", Message(subject, attachmentName, attachment));
            group.GroupName = subject;
            group.OutputFolder = Path.Combine(Downloads, key);
            // The subject text itself is the rule pattern, so the delivered message matches it.
            group.RegexRulesList.Add(new EMailRule(RuleFilterType.EMAIL_SUBJECT, subject));
            var mail = new ProcessMail();
            AdvancedSearchSettings settings = mail.GetNewSettings();
            settings.RuleGroups.Add(group);
            settings.DbConfig.dataSources["test"] = new DatabaseSource { ConnectionString = DatabaseConnection };
            // RunGroup always runs over IMAP, whatever the test is about.
            Run(mail, Settings(MailServerType.IMAP));
            return group.OutputFolder;
        }

        /// <summary>
        /// One run of the account as the program starts it, waited for until it reports its end.
        /// </summary>
        public static void Run(ProcessMail mail, MailServerSettings account)
        {
            var finished = new ManualResetEvent(false);
            // The handler is attached before the run starts, so a run that ends at once still sets
            // the event.
            mail.StatusUpdateInstance = e =>
            {
                if (e.EventType == ProcessMailEventType.BATCH_COMPLETE || e.EventType == ProcessMailEventType.STOPPED_PROCESS)
                    finished.Set();
            };
            mail.SetMailServerSettings(account);
            // If StartDownloadingAttachments returns false, the run never started, so the wait
            // below is not reached.
            Assert.True(mail.StartDownloadingAttachments(false, false));
            Assert.True(finished.WaitOne(TimeSpan.FromSeconds(60)), "the run did not end");
            // Worker events reach every ProcessMail built; one that is done stops listening.
            mail.StatusUpdateInstance = null;
        }

        public static string Message(string subject, string attachmentName, byte[] attachment)
        {
            // The message is multipart/mixed with boundary "XX", a short text part and one base64
            // attachment part. Lines end in LF here; Deliver turns them into CRLF.
            return "From: Billing <billing@example.com>\nTo: test@example.com\nSubject: " + subject +
                "\nDate: Mon, 02 Dec 2024 10:00:00 +0000\nMIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"XX\"\n\n" +
                "--XX\nContent-Type: text/plain\n\nSee attached.\n--XX\nContent-Type: application/octet-stream; name=\"" + attachmentName +
                "\"\nContent-Disposition: attachment; filename=\"" + attachmentName + "\"\nContent-Transfer-Encoding: base64\n\n" +
                Convert.ToBase64String(attachment, Base64FormattingOptions.InsertLineBreaks) + "\n--XX--\n";
        }

        /// <summary>
        /// Gives a folder made under the Maildir to the mail user.
        /// </summary>
        public void Own(string path)
        {
            // Test code creates folders as the current user, so they must be given to uid 65534
            // before Dovecot can use them.
            Run("chown", "-R 65534:65534 " + path);
        }

        private static void Run(string program, string arguments)
        {
            // Only stdout is redirected; stderr goes straight to the test output.
            using (var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Standard output is read to the end before WaitForExit, so a child that fills the
                // pipe cannot block while this process waits on it.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(program + " " + arguments + " exited with " + process.ExitCode);
            }
        }

        /// <summary>
        /// Shutdown order is the two Python servers, then PostgreSQL, then Dovecot, and finally a
        /// short pause before the whole tree is removed.
        /// </summary>
        public void Dispose()
        {
            smtp.Kill();
            http.Kill();
            Run("su", "postgres -c \"" + PostgresBin + "pg_ctl -D " + Path.Combine(Folder, "database", "data") + " stop\"");
            Run("dovecot", "-c " + Config + " stop");
            Thread.Sleep(200);
            // An IOException from the delete is swallowed so disposal still completes.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// xUnit creates one MailServer for all classes marked [Collection("mail server")], runs those
    /// classes one after another, and disposes the fixture after the last one.
    /// </summary>
    [CollectionDefinition("mail server")]
    public class MailServerCollection : ICollectionFixture<MailServer>
    {
    }
}
