/*
 * Talks IMAP to the test server through the program's logon helper and IMAP session. One test
 * delivers a message with a binary attachment, lists and selects INBOX, searches it, and fetches
 * each result's body structure. A part callback decides where the attachment is saved, and the
 * saved bytes must equal what was sent. The other test checks that a wrong password fails the
 * logon.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Alredor.Utils.Imap;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Exceptions;
using MailAttachmentDownloader.ProcessMessages;
using Xunit;

namespace MailAttachmentDownloader.Tests
{
    [Collection("mail server")]
    public class ImapTests
    {
        private readonly MailServer server;

        public ImapTests(MailServer server)
        {
            this.server = server;
        }

        [Fact]
        public void ListsFoldersFindsAndDownloadsAnAttachment()
        {
            // (byte)(i * 7) wraps modulo 256, so the 5000 bytes cover every byte value and test
            // the transfer encoding round trip.
            byte[] attachment = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            server.Deliver("imap-1.eml", MailServer.Message("Invoice 42", "invoice.bin", attachment));

            var helper = new LogonLogoffHelper();
            Assert.True(helper.Logon(server.Settings(MailServerType.IMAP), true));
            var imap = Assert.IsType<Imap>(helper.GetImapSession());

            BaseState state = imap.GetNewState();
            Assert.True(imap.ListFolders(ref state, null));
            Assert.Contains("INBOX", state.m_folders.GetFolders());

            // The search reads its folder from the shared state. The state's current folder and
            // the server-side selection are both set to INBOX before searching.
            var settings = new AdvancedSearchSettings { m_baseState = state };
            state.m_currentFolder = state.m_folders.GetChildFolder("INBOX");
            imap.SelectFolder("INBOX");
            var results = new ArrayList();
            imap.SearchMessage(settings, true, results);
            Assert.NotEmpty(results);

            string saved = Path.Combine(server.Downloads, "imap-invoice.bin");
            // The callback returns the path to save a part to, or null to skip it. Only
            // invoice.bin is saved.
            imap.m_processPart = (s, t, id, part, type, name) => name == "invoice.bin" ? saved : null;
            var subjects = new System.Collections.Generic.List<string>();
            foreach (string uid in results)
            {
                var tState = new TransientState();
                // Fetching the body structure hands each part to m_processPart and fills in the
                // subject on the transient state.
                imap.GetBodyStructure(ref state, tState, uid, null, false);
                subjects.Add(tState.m_subject);
            }
            Assert.Contains("Invoice 42", subjects);
            helper.Logoff();

            // The saved file is compared only after logoff, so it is checked once the session has
            // ended.
            Assert.Equal(attachment, File.ReadAllBytes(saved));
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheLogonError()
        {
            var helper = new LogonLogoffHelper();
            // A wrong password must raise LogonLogoffException and leave the helper logged off.
            Assert.Throws<LogonLogoffException>(() => helper.Logon(server.Settings(MailServerType.IMAP, "wrong"), true));
            Assert.False(helper.isLoggedOn());
        }
    }
}
