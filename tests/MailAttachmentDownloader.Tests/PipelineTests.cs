/*
 * Runs the whole download pipeline against the shared MailServer fixture. One test checks that
 * only the message whose subject matches a rule group has its attachment saved, that the save is
 * recorded in the local database and counted, and that a second run saves nothing new. Another
 * checks that a run with no downloads left saves nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AutoAttachmentDownloader;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Database;
using MailAttachmentDownloader.ProcessMessages;
using MailAttachmentDownloaderApi;
using Xunit;

namespace MailAttachmentDownloader.Tests
{
    [Collection("mail server")]
    public class PipelineTests
    {
        private readonly MailServer server;

        public PipelineTests(MailServer server)
        {
            this.server = server;
        }

        [Theory]
        [InlineData(MailServerType.IMAP)]
        [InlineData(MailServerType.POP3)]
        [InlineData(MailServerType.EXCHANGE)]
        public void RunSavesOnlyTheMatchingAttachmentOnce(MailServerType type)
        {
            // The 2000 bytes follow i*3 wrapped to a byte (i=100 gives 300, stored as 44), so any
            // corruption shows in the byte comparison.
            byte[] attachment = Enumerable.Range(0, 2000).Select(i => (byte)(i * 3)).ToArray();
            // The type prefix keeps the names and subjects of the three theory cases apart in the
            // shared inbox, where a repeated delivery name would throw.
            server.Deliver(type + "-pipe-1.eml", MailServer.Message(type + " pipeline invoice", "pipe.bin", attachment));
            // This subject does not contain the rule text, so other.bin must not be saved.
            server.Deliver(type + "-pipe-2.eml", MailServer.Message(type + " pipeline other", "other.bin", new byte[] { 1, 2, 3 }));
            string folder = Path.Combine(server.Downloads, type + "-pipeline");
            var mail = new ProcessMail();
            var group = new RuleGroup { GroupName = "Invoices", OutputFolder = folder };
            group.RegexRulesList.Add(new EMailRule(RuleFilterType.EMAIL_SUBJECT, type + " pipeline invoice"));
            mail.GetNewSettings().RuleGroups.Add(group);
            MailServer.Run(mail, server.Settings(type));
            string saved = Assert.Single(Directory.GetFiles(folder));
            Assert.Equal(attachment, File.ReadAllBytes(saved));
            // The static counter is expected to show this run's successful saves: 1 here and 0
            // after the repeat run below.
            Assert.Equal(1, ProcessMail.s_downloadStats.GetSuccessDownloadStats());
            // The local database lives under the override folder set by the fixture; its
            // FileHistory row for the saved path must have status "Success".
            using (var connection = LocalDB.GetConnection(SettingsManager.OVERRIDE_CONFIG_DIR, false).GetConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "SELECT Status FROM FileHistory WHERE Filename = @file";
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@file";
                parameter.Value = saved;
                command.Parameters.Add(parameter);
                Assert.Equal("Success", command.ExecuteScalar());
            }

            // The same ProcessMail and settings run again, and the message already handled must
            // not produce a second file.
            MailServer.Run(mail, server.Settings(type));
            Assert.Single(Directory.GetFiles(folder));
            Assert.Equal(0, ProcessMail.s_downloadStats.GetSuccessDownloadStats());
        }

        [Fact]
        public void UnlicensedRunWithNoDownloadsLeftSavesNothing()
        {
            server.Deliver("pipe-3.eml", MailServer.Message("Trial invoice", "trial.bin", new byte[] { 4, 5, 6 }));
            string folder = Path.Combine(server.Downloads, "trial");
            // With m_remainingDownloads at 0, the run must not write any file even though the
            // subject matches.
            var mail = new ProcessMail { m_remainingDownloads = 0 };
            var group = new RuleGroup { GroupName = "Trial", OutputFolder = folder };
            group.RegexRulesList.Add(new EMailRule(RuleFilterType.EMAIL_SUBJECT, "Trial invoice"));
            mail.GetNewSettings().RuleGroups.Add(group);

            MailServer.Run(mail, server.Settings(MailServerType.IMAP));

            // This passes whether the folder was never created or was created but left empty.
            Assert.False(Directory.Exists(folder) && Directory.GetFiles(folder).Any());
        }

    }
}
