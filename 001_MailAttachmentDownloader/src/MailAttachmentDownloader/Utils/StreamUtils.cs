/*
 * Wraps a string in a MemoryStream positioned at 0. The writer is flushed but not disposed,
 * because disposing it would close the stream; the caller owns the returned stream.
 */
using System.IO;
using System.Xml.Schema;
using System.Xml.Xsl;
using log4net;
using System.Diagnostics.CodeAnalysis;

namespace MailAttachmentDownloader.Utils
{
    public class StreamUtils
    {
        public static Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
