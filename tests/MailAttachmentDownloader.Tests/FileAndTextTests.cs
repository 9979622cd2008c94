/*
 * Unit tests without the mail server: decoding MIME header words, matching attachments against a
 * file-type choice, replacing bytes, and recognising mail providers from an address.
 */
using System.Linq;
using System.Text;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.MimeTools;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloaderApi;
using Xunit;

namespace MailAttachmentDownloader.Tests
{
    public class FileAndTextTests
    {
        [Fact]
        public void EncodedHeaderWordsAreDecoded()
        {
            // A B-encoded UTF-8 word must decode to the shown name, and text with no encoded word
            // passes through unchanged.
            Assert.Equal("Rechnung März.pdf", MIME_EncodingUtil.DecodeMime("=?UTF-8?B?UmVjaG51bmcgTcOkcnoucGRm?="));
            Assert.Equal("plain.pdf", MIME_EncodingUtil.DecodeMime("plain.pdf"));
        }

        [Fact]
        public void FileTypeFilterUsesTheContentType()
        {
            // "photo" has no extension and gets ".png" from image/png. text/plain is refused when
            // only images are wanted. Other accepts a name whose extension is in the given list.
            Assert.Equal("photo.png", FileHelper.MatchFileTypeAndReturn("photo", "image/png", DownloadFileType.Images, new string[0]));
            Assert.Null(FileHelper.MatchFileTypeAndReturn("notes.txt", "text/plain", DownloadFileType.Images, new string[0]));
            Assert.Equal("data.xyz", FileHelper.MatchFileTypeAndReturn("data.xyz", "application/octet-stream", DownloadFileType.Other, new[] { ".xyz" }));
        }

        [Fact]
        public void ByteReplaceRestartsOnABrokenMatch()
        {
            // In "xaab", the match "ab" starts at the first "a" and breaks on the second "a". The
            // search must restart at that second "a", so bytes 2 and 3 become "Z", giving "xaZ".
            byte[] result = BinaryUtility.Replace(Encoding.ASCII.GetBytes("xaab"), Encoding.ASCII.GetBytes("ab"), Encoding.ASCII.GetBytes("Z")).ToArray();
            Assert.Equal("xaZ", Encoding.ASCII.GetString(result));
        }

        [Fact]
        public void KnownProvidersAreRecognised()
        {
            // The provider is picked from the address's domain.
            Assert.Equal(KnownMailServer.YAHOO, KnownMailServerSettings.getMailServer("me@yahoo.com"));
            Assert.Equal(KnownMailServer.AOL, KnownMailServerSettings.getMailServer("me@aol.com"));
            Assert.Equal(KnownMailServer.HOTMAIL, KnownMailServerSettings.getMailServer("me@hotmail.com"));
            Assert.Equal(KnownMailServer.GMAIL, KnownMailServerSettings.getMailServer("me@gmail.com"));
        }
    }
}
