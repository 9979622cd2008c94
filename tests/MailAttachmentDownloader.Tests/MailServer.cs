using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AutoAttachmentDownloader;
using MailAttachmentDownloader.BaseTools;
using Xunit;

namespace MailAttachmentDownloader.Tests
{
    /// <summary>
    /// Dovecot serving IMAP (14143) and POP3 (11110) on 127.0.0.1 for user "test", password
    /// "secret", from a Maildir of its own; the settings folder is pointed at a folder of its own.
    /// </summary>
    public sealed class MailServer : IDisposable
    {
        public const ushort ImapPort = 14143;
        public const ushort Pop3Port = 11110;
        public const string User = "test";
        public const string Password = "secret";

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "mad-tests-" + Guid.NewGuid().ToString("N"));
        private string Config { get { return Path.Combine(Folder, "dovecot.conf"); } }
        public string Maildir { get { return Path.Combine(Folder, "home", User, "Maildir"); } }
        public string Downloads { get { return Path.Combine(Folder, "downloads"); } }

        public MailServer()
        {
            foreach (var sub in new[] { "new", "cur", "tmp" })
                Directory.CreateDirectory(Path.Combine(Maildir, sub));
            Directory.CreateDirectory(Downloads);
            File.WriteAllText(Path.Combine(Folder, "users"), User + ":{PLAIN}" + Password + ":65534:65534::" + Path.Combine(Folder, "home", User) + "\n");
            File.WriteAllText(Config, string.Join("\n",
                "base_dir = " + Folder + "/run", "state_dir = " + Folder + "/state", "log_path = " + Folder + "/dovecot.log",
                "protocols = imap pop3", "listen = 127.0.0.1", "ssl = no", "disable_plaintext_auth = no",
                "auth_mechanisms = plain login", "mail_location = maildir:~/Maildir",
                "passdb {", "  driver = passwd-file", "  args = scheme=PLAIN username_format=%u " + Folder + "/users", "}",
                "userdb {", "  driver = passwd-file", "  args = username_format=%u " + Folder + "/users", "}",
                "service imap-login {", "  inet_listener imap {", "    port = " + ImapPort, "  }", "  inet_listener imaps {", "    port = 0", "  }", "}",
                "service pop3-login {", "  inet_listener pop3 {", "    port = " + Pop3Port, "  }", "  inet_listener pop3s {", "    port = 0", "  }", "}", ""));
            Run("chown", "-R 65534:65534 " + Path.Combine(Folder, "home"));
            Run("dovecot", "-c " + Config);
            SettingsManager.OVERRIDE_CONFIG_DIR = Path.Combine(Folder, "settings");
            Directory.CreateDirectory(SettingsManager.OVERRIDE_CONFIG_DIR);
        }

        /// <summary>
        /// Puts a message into the inbox, as delivered mail.
        /// </summary>
        public void Deliver(string name, string message)
        {
            string path = Path.Combine(Maildir, "new", name);
            File.WriteAllText(path, message.Replace("\r\n", "\n").Replace("\n", "\r\n"));
            Run("chown", "65534:65534 " + path);
        }

        public MailServerSettings Settings(MailServerType type, string password = Password)
        {
            return new MailServerSettings("127.0.0.1", type == MailServerType.POP3 ? Pop3Port : ImapPort, User, Base.StringToSecureString(password),
                false, type, KnownMailServer.OTHER, false, null, "Tests", null, null, false, null, false, null, 0, false, null, false);
        }

        public static string Message(string subject, string attachmentName, byte[] attachment)
        {
            return "From: Billing <billing@example.com>\nTo: test@example.com\nSubject: " + subject +
                "\nDate: Mon, 02 Dec 2024 10:00:00 +0000\nMIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"XX\"\n\n" +
                "--XX\nContent-Type: text/plain\n\nSee attached.\n--XX\nContent-Type: application/octet-stream; name=\"" + attachmentName +
                "\"\nContent-Disposition: attachment; filename=\"" + attachmentName + "\"\nContent-Transfer-Encoding: base64\n\n" +
                Convert.ToBase64String(attachment, Base64FormattingOptions.InsertLineBreaks) + "\n--XX--\n";
        }

        private static void Run(string program, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(program + " " + arguments + " exited with " + process.ExitCode);
            }
        }

        public void Dispose()
        {
            Run("dovecot", "-c " + Config + " stop");
            Thread.Sleep(200);
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("mail server")]
    public class MailServerCollection : ICollectionFixture<MailServer>
    {
    }
}
