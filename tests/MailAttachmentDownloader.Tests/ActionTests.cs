/*
 * Runs each rule action end to end through the shared MailServer fixture. Every test delivers a
 * message with one attachment under a distinct subject, lets the pipeline save it and run the
 * given actions, then checks the effect on disk, in the Maildir, in the sent-mail folder or on the
 * web root. Because the collection shares a single server, subjects and target folders must stay
 * unique per test, or the Single and Empty checks would see another test's files. The tests expect
 * the rule's own download folder and the message key to be the subject with spaces turned into
 * hyphens.
 */
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using Xunit;

namespace MailAttachmentDownloader.Tests
{
    /// <summary>
    /// Each rule action run by the pipeline on an attachment saved from the dovecot account.
    /// </summary>
    [Collection("mail server")]
    public class ActionTests
    {
        /// <summary>
        /// ASCII with bare "\n" line ends, so byte comparisons and the expected prepend text match
        /// exactly, with no platform newline conversion.
        /// </summary>
        private static readonly byte[] Content = Encoding.ASCII.GetBytes("line one\nline two\n");
        /// <summary>
        /// Comes from the "mail server" collection fixture, which xUnit hands to every class in the
        /// collection. Those classes run one after another against the same server.
        /// </summary>
        private readonly MailServer server;

        public ActionTests(MailServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Targets under Downloads but outside any rule's own folder, so copies don't show up in
        /// the rule folder's file listing.
        /// </summary>
        private string Folder(string name)
        {
            return Path.Combine(server.Downloads, name);
        }

        /// <summary>
        /// The saved name may carry more in front of the attachment name, so EndsWith is used.
        /// Single fails the test when no file matches, or when more than one does.
        /// </summary>
        private static string Saved(string folder, string name)
        {
            return Directory.GetFiles(folder).Single(f => f.EndsWith(name));
        }

        /// <summary>Files of the message delivered as key.eml in the mail folder, with their flags.</summary>
        private string[] MessageFiles(string mailFolder, string key)
        {
            // Maildir keeps unseen mail in new and seen mail in cur, and a missing subfolder
            // counts as empty. Matching on the name prefix also catches the ":2,flags" suffix
            // added once a message moves to cur.
            return new[] { "new", "cur" }.SelectMany(sub => Directory.Exists(Path.Combine(mailFolder, sub)) ? Directory.GetFiles(Path.Combine(mailFolder, sub)) : new string[0])
                .Where(f => Path.GetFileName(f).StartsWith(key)).ToArray();
        }

        [Fact]
        public void CopySavedFileCopiesIntoItsFolder()
        {
            server.RunRule("Action copy", "copy.txt", Content, new CopySavedFileAction { CopyPath = Folder("copies") });
            // The copy keeps the saved file's name, so the name is taken from the rule folder and
            // the copy is compared byte for byte.
            Assert.Equal(Content, File.ReadAllBytes(Path.Combine(Folder("copies"), Path.GetFileName(Saved(Folder("Action-copy"), "copy.txt")))));
        }

        [Fact]
        public void DeleteSavedFileRemovesIt()
        {
            // RunRule returns the rule's download folder, which must be empty once the saved file
            // is deleted.
            string folder = server.RunRule("Action delete file", "gone.txt", Content, new DeleteSavedFileAction());
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void MoveEmailMovesTheMessageOnTheServer()
        {
            // Maildir++ keeps a subfolder as a dot-prefixed directory with new, cur and tmp, so
            // the Archive folder has to exist in that shape before the move.
            string archive = Path.Combine(server.Maildir, ".Archive");
            foreach (var sub in new[] { "new", "cur", "tmp" })
                Directory.CreateDirectory(Path.Combine(archive, sub));
            server.Own(archive);
            server.RunRule("Action move", "move.txt", Content, new MoveEmailAction { Folder = "Archive", LeaveACopyOfTheOriginalEmail = false });
            // With LeaveACopyOfTheOriginalEmail false, no file with the key may stay in the inbox.
            Assert.Empty(MessageFiles(server.Maildir, "Action-move"));
            // Exactly one message may sit in Archive, in new or cur. tmp is not counted.
            Assert.Single(Directory.GetFiles(Path.Combine(archive, "cur")).Concat(Directory.GetFiles(Path.Combine(archive, "new"))));
        }

        [Fact]
        public void DeleteEmailRemovesTheMessageOnTheServer()
        {
            server.RunRule("Action delete mail", "delete.txt", Content, new DeleteEmailAction());
            Assert.Empty(MessageFiles(server.Maildir, "Action-delete-mail"));
        }

        [Fact]
        public void MarkAsReadFlagsTheMessageOnTheServer()
        {
            server.RunRule("Action read", "read.txt", Content, new MarkAsReadAction());
            // Flags follow ":2," in the file name, and S means seen. For example,
            // "Action-read.eml:2,S" passes. Searching only after ":2," keeps an S earlier in the
            // name from counting.
            Assert.Contains(MessageFiles(server.Maildir, "Action-read"), f => f.Contains(":2,") && f.Substring(f.IndexOf(":2,")).Contains("S"));
        }

        [Fact]
        public void FilenameFilterRunsChildrenOnMatchingNamesOnly()
        {
            // ".pdf" matches "report.pdf" and ".xls" does not. The second copy target must never
            // be created, which shows that its child never ran.
            var matching = new FilenameFilterAction { FilenameFilter = ".pdf" };
            matching.SubActions.Add(new CopySavedFileAction { CopyPath = Folder("filtered-pdf") });
            var other = new FilenameFilterAction { FilenameFilter = ".xls" };
            other.SubActions.Add(new CopySavedFileAction { CopyPath = Folder("filtered-xls") });
            server.RunRule("Action filter", "report.pdf", Content, matching, other);
            Assert.Single(Directory.GetFiles(Folder("filtered-pdf")));
            Assert.False(Directory.Exists(Folder("filtered-xls")));
        }

        [Fact]
        public void ValidateFieldRunsChildrenWhenTheFieldMeetsTheCriteria()
        {
            // This rule has no extraction, so the skipped-text field is expected to be empty. Only
            // the EMPTY branch copies, and the NOT_EMPTY target must not exist.
            var empty = new ValidateFieldAction { ValidateFieldName = ConstantsUtils.EXTRACTED_INFO_SKIPPED_TEXT, Criteria = ValidateFieldCriteria.EMPTY };
            empty.SubActions.Add(new CopySavedFileAction { CopyPath = Folder("valid-empty") });
            var notEmpty = new ValidateFieldAction { ValidateFieldName = ConstantsUtils.EXTRACTED_INFO_SKIPPED_TEXT, Criteria = ValidateFieldCriteria.NOT_EMPTY };
            notEmpty.SubActions.Add(new CopySavedFileAction { CopyPath = Folder("valid-not-empty") });
            server.RunRule("Action validate", "valid.txt", Content, empty, notEmpty);
            Assert.Single(Directory.GetFiles(Folder("valid-empty")));
            Assert.False(Directory.Exists(Folder("valid-not-empty")));
        }

        [Fact]
        public void SaveMetaDataWritesTheFilledTemplate()
        {
            string folder = server.RunRule("Action metadata", "meta.txt", Content, new SaveMetaDataAction());
            // The metadata file is named after the saved file plus METADATA_EXTENSION. With no
            // IndexFormat set, it is expected to hold a "Subject: ..." line.
            string metadata = File.ReadAllText(Saved(folder, "meta.txt" + SaveMetaDataAction.METADATA_EXTENSION));
            Assert.Contains("Subject: Action metadata", metadata);
        }

        [Fact]
        public void PrependMetaDataPutsTheTextBeforeTheContent()
        {
            // The expected text shows {Separator} expanding to "\n" here: "Subject: Action
            // prepend\n" followed by "line one\nline two\n".
            string folder = server.RunRule("Action prepend", "prepend.txt", Content, new PrependMetaDataWithTextAction { IndexFormat = "Subject: {Subject}{Separator}" });
            Assert.Equal("Subject: Action prepend\n" + Encoding.ASCII.GetString(Content), File.ReadAllText(Saved(folder, "prepend.txt")));
        }

        [Fact]
        public void RunCommandLineAndRunScriptRunWithTheFileName()
        {
            string script = Path.Combine(server.Folder, "copy.sh");
            // The script copies its first argument to its second. WaitForExit makes sure chmod has
            // finished, and the file is executable, before the rule runs.
            File.WriteAllText(script, "#!/bin/sh\ncp \"$1\" \"$2\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            string byCommand = Path.Combine(server.Folder, "by-command.txt");
            string byScript = Path.Combine(server.Folder, "by-script.txt");
            // {Filename} expands to the saved file's path and is quoted in case it has spaces.
            // Both programs must write the same bytes to their own targets.
            server.RunRule("Action programs", "run.txt", Content,
                new RunCommandLineAction { Command = "cp", CommandArgs = "\"{Filename}\" \"" + byCommand + "\"" },
                new RunScriptAction { Script = script, ScriptArgs = "\"{Filename}\" \"" + byScript + "\"" });
            Assert.Equal(Content, File.ReadAllBytes(byCommand));
            Assert.Equal(Content, File.ReadAllBytes(byScript));
        }

        [Fact]
        public void UnzipFilesExtractsAndRunsChildren()
        {
            // Both entries sit under "inner/". The filter "*.txt" picks only data.txt, and
            // ShouldDeleteZipFile removes archive.zip.
            var zipped = new MemoryStream();
            using (var zip = new ZipFile())
            {
                zip.AddEntry("inner/data.txt", Content);
                zip.AddEntry("inner/skip.bin", new byte[] { 9 });
                // Disposing the ZipFile leaves the MemoryStream usable, and ToArray later gives
                // the archive bytes as the attachment.
                zip.Save(zipped);
            }
            var unzip = new UnzipFilesAction { FilesFilter = new[] { "*.txt" }, ShouldDeleteZipFile = true };
            unzip.SubActions.Add(new CopySavedFileAction { CopyPath = Folder("unzipped-copies") });
            string folder = server.RunRule("Action unzip", "archive.zip", zipped.ToArray(), unzip);
            // Only data.txt may remain at the top of the rule folder. This shows that the entry
            // was extracted without its inner/ path, that skip.bin was not extracted there, and
            // that the zip itself is gone.
            Assert.Equal(new[] { "data.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            // The copy child ran on the extracted file, not on the archive.
            Assert.Equal(Content, File.ReadAllBytes(Path.Combine(Folder("unzipped-copies"), "data.txt")));
        }

        [Fact]
        public void SendMailSendsTheSavedFile()
        {
            // FROM_PARENT_ACTION attaches the saved file, and "Got {Subject}" becomes "Got Action
            // send".
            server.RunRule("Action send", "send.txt", Content, new SendMailAction
            {
                Account = MailServer.User, From = "test@example.com", To = "boss@example.com", Subject = "Got {Subject}",
                Body = "See attached.", IncludeAttachment = SendMailAttachmentType.FROM_PARENT_ACTION
            });
            // Other tests may also send mail, so the sent message is picked by its subject, and
            // Single fails if none or several match.
            string sent = File.ReadAllText(Directory.GetFiles(Path.Combine(server.SentMail, "new")).Single(f => File.ReadAllText(f).Contains("Got Action send")));
            Assert.Contains("send.txt", sent);
            Assert.Contains("boss@example.com", sent);
        }

        [Fact]
        public void DownloadHttpFileAndAllHttpFilesFetchTheLinks()
        {
            // Files in WebRoot are served on HttpPort, so each link in the attachment text
            // resolves to one of these files.
            File.WriteAllText(Path.Combine(server.WebRoot, "first.txt"), "first");
            File.WriteAllText(Path.Combine(server.WebRoot, "second.txt"), "second");
            File.WriteAllText(Path.Combine(server.WebRoot, "third.txt"), "third");
            string links = "see http://127.0.0.1:" + MailServer.HttpPort + "/first.txt and http://127.0.0.1:" + MailServer.HttpPort + "/second.txt\n";
            string linksAll = links + "http://127.0.0.1:" + MailServer.HttpPort + "/third.txt\n";
            // The single-file action must fetch only the first link, so second.txt must be absent.
            string one = server.RunRule("Action http", "links.txt", Encoding.ASCII.GetBytes(links), new DownloadHttpFileAction());
            // ExcludeList "second" must keep second.txt out, while first.txt and third.txt are
            // both fetched.
            string all = server.RunRule("Action http all", "links.txt", Encoding.ASCII.GetBytes(linksAll), new DownloadAllHttpFilesAction { ExcludeList = "second" });
            Assert.Equal("first", File.ReadAllText(Path.Combine(one, "first.txt")));
            Assert.False(File.Exists(Path.Combine(one, "second.txt")));
            Assert.Equal("third", File.ReadAllText(Path.Combine(all, "third.txt")));
            Assert.True(File.Exists(Path.Combine(all, "first.txt")));
            Assert.False(File.Exists(Path.Combine(all, "second.txt")));
        }

        [Fact]
        public void PluginBesideTheCoreFiltersAndExtracts()
        {
            // mailattachmentdownloader.plugin.dll, built from tests/MailAttachmentDownloader.TestPlugin
            // into this folder, is loaded by the core.
            string refused = server.RunRule("Plugin refuses", "refused.txt", Content, new SaveMetaDataAction { IndexFormat = "{PluginSubject}" });
            // Both rules use the plugin field as their template, so the accepted one's metadata
            // holds only its subject.
            string accepted = server.RunRule("Plugin accepts", "accepted.txt", Content, new SaveMetaDataAction { IndexFormat = "{PluginSubject}" });
            // A refused attachment leaves the rule folder either missing or empty, and both count
            // as success.
            Assert.False(Directory.Exists(refused) && Directory.GetFiles(refused).Any());
            Assert.Equal("Plugin accepts", File.ReadAllText(Saved(accepted, "accepted.txt" + SaveMetaDataAction.METADATA_EXTENSION)));
        }

        [Fact]
        public void ActionGroupRunsItsChildren()
        {
            // An ActionGroup does nothing itself. The copy inside must still run, leaving exactly
            // one file.
            var group = new ActionGroup();
            group.SubActions.Add(new CopySavedFileAction { CopyPath = Folder("grouped") });
            server.RunRule("Action group", "group.txt", Content, group);
            Assert.Single(Directory.GetFiles(Folder("grouped")));
        }
    }
}
