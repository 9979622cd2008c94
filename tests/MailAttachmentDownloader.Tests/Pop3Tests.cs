/*
 * Drives the POP3 client directly, without ProcessMail. It logs on, searches the inbox with a
 * subject filter, and fetches each hit's body structure, while a part callback decides where
 * report.bin is written. The test delivers one message and checks that a matching filter saves the
 * attachment byte for byte, while a non-matching filter leaves its target file unwritten.
 */
using System.Collections;
using System.IO;
using System.Linq;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.ProcessMessages;
using Xunit;

namespace MailAttachmentDownloader.Tests
{
    [Collection("mail server")]
    public class Pop3Tests
    {
        private readonly MailServer server;

        public Pop3Tests(MailServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Lists the inbox and offers every message's parts, with the subject filter given.
        /// </summary>
        private string Download(string subjectFilter, string savedName)
        {
            var helper = new LogonLogoffHelper();
            Assert.True(helper.Logon(server.Settings(MailServerType.POP3), true));
            // The session returned by LogonLogoffHelper must be the OpenPOP client for a POP3
            // account.
            var pop3 = Assert.IsType<OpenPOP.Pop3>(helper.GetImapSession());
            BaseState state = pop3.GetNewState();
            // The search and part handling use this state, so it has to name the inbox first.
            state.m_currentFolder = new BaseTools.Folders.Folder(BaseState.INBOX, string.Empty);
            var settings = new AdvancedSearchSettings { m_baseState = state };
            settings.MailSearchHeaderSettings[4] = subjectFilter;

            var results = new ArrayList();
            pop3.SearchMessage(settings, true, results);
            Assert.NotEmpty(results);
            string saved = Path.Combine(server.Downloads, savedName);
            // The callback returns a save path only for parts named report.bin; returning null for
            // every other part, including the text part, leaves them unsaved.
            pop3.m_processPart = (s, t, id, part, type, name) => name == "report.bin" ? saved : null;
            foreach (string number in results)
            {
                // Each search result is a message number, and fetching its structure calls
                // m_processPart for every part.
                pop3.GetBodyStructure(ref state, new TransientState(), number, null, false);
            }
            helper.Logoff();
            return saved;
        }

        [Fact]
        public void DownloadsTheAttachmentAndAFilterSkipsIt()
        {
            // The 3000 bytes follow i*13 wrapped to a byte, a pattern the byte comparison can
            // check.
            byte[] attachment = Enumerable.Range(0, 3000).Select(i => (byte)(i * 13)).ToArray();
            server.Deliver("pop3-1.eml", MailServer.Message("Monthly report", "report.bin", attachment));

            Assert.Equal(attachment, File.ReadAllBytes(Download("Monthly", "pop3-report.bin")));
            // A different save name is used so the file from the first call cannot make this check
            // pass or fail.
            Assert.False(File.Exists(Download("Weekly", "pop3-skipped.bin")));
        }
    }
}
