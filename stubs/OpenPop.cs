// Stand-in for OpenPop.NET: the POP3 client and message members that OpenPOP/POP3.cs calls,
// handing on to MailKit's Pop3Client and MimeKit's parser.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using MimeKit;

namespace OpenPop.Common.Logging
{
    public interface ILog
    {
        void LogError(string message);
        void LogDebug(string message);
    }

    public static class DefaultLogger
    {
        /// <summary>
        /// Null until SetLog is called, and nothing in this stub writes to it, whereas OpenPop's
        /// DefaultLogger starts with a logger that writes to System.Diagnostics trace output.
        /// </summary>
        public static ILog Log { get; private set; }

        public static void SetLog(ILog newLogger)
        {
            Log = newLogger;
        }
    }
}

namespace OpenPop.Pop3
{
    using OpenPop.Mime;

    /// <summary>Message numbers start at 1, as in POP3.</summary>
    public class Pop3Client : IDisposable
    {
        private readonly MailKit.Net.Pop3.Pop3Client client = new MailKit.Net.Pop3.Pop3Client();

        public bool Connected { get { return client.IsConnected; } }

        public void Connect(string hostname, int port, bool useSsl)
        {
            client.Connect(hostname, port, useSsl ? MailKit.Security.SecureSocketOptions.SslOnConnect : MailKit.Security.SecureSocketOptions.None);
        }

        public void Authenticate(string username, string password)
        {
            client.Authenticate(username, password);
        }

        public Dictionary<string, List<string>> Capabilities()
        {
            // Keys are MailKit's capability flag names split from their comma-joined text, each
            // with an empty argument list, whereas OpenPop sends CAPA and returns the server's own
            // capability lines with their arguments.
            client.NoOp();
            return client.Capabilities.ToString().Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries)
                .ToDictionary(c => c, c => new List<string>());
        }

        public List<string> GetMessageUids() { return client.GetMessageUids().ToList(); }

        public int GetMessageSize(int messageNumber) { return client.GetMessageSize(messageNumber - 1); }

        public Message GetMessage(int messageNumber)
        {
            using (var raw = new MemoryStream())
            {
                client.GetStream(messageNumber - 1).CopyTo(raw);
                return new Message(raw.ToArray());
            }
        }

        public void DeleteMessage(int messageNumber) { client.DeleteMessage(messageNumber - 1); }

        public void Disconnect()
        {
            if (client.IsConnected)
                client.Disconnect(true);
        }

        public void Dispose() { client.Dispose(); }
    }
}

namespace OpenPop.Mime
{
    using OpenPop.Mime.Header;

    public class MessagePart
    {
        private readonly MimeEntity entity;

        internal MessagePart(MimeEntity entity)
        {
            this.entity = entity;
            ContentType = new System.Net.Mime.ContentType(entity.ContentType.MimeType);
            if (entity.ContentType.Name != null)
                ContentType.Name = entity.ContentType.Name;
            if (entity.ContentType.Charset != null)
                ContentType.CharSet = entity.ContentType.Charset;
            if (entity.ContentDisposition != null)
            {
                ContentDisposition = new System.Net.Mime.ContentDisposition(entity.ContentDisposition.Disposition);
                if (entity.ContentDisposition.FileName != null)
                    ContentDisposition.FileName = entity.ContentDisposition.FileName;
            }
            using (var body = new MemoryStream())
            {
                if (entity is MimePart part && part.Content != null)
                    part.Content.DecodeTo(body);
                else if (entity is MimeKit.MessagePart rfc822)
                    rfc822.Message.WriteTo(body);
                Body = body.ToArray();
            }
        }

        public byte[] Body { get; }
        public System.Net.Mime.ContentType ContentType { get; }
        public System.Net.Mime.ContentDisposition ContentDisposition { get; }

        public string GetBodyAsText()
        {
            // A part that is not a text part is decoded as UTF-8 whatever its charset, where
            // OpenPop decodes the body with the charset its Content-Type names.
            return entity is TextPart text ? text.Text : Encoding.UTF8.GetString(Body);
        }
    }

    public class Message
    {
        private readonly MimeMessage message;

        public Message(byte[] rawMessageContent)
        {
            RawMessage = rawMessageContent;
            message = MimeMessage.Load(new MemoryStream(rawMessageContent));
            Headers = new MessageHeader(message);
        }

        public byte[] RawMessage { get; }
        public MessageHeader Headers { get; }

        public MessagePart FindFirstPlainTextVersion()
        {
            var part = message.BodyParts.OfType<TextPart>().FirstOrDefault(p => p.IsPlain && !p.IsAttachment);
            return part == null ? null : new MessagePart(part);
        }

        public MessagePart FindFirstHtmlVersion()
        {
            var part = message.BodyParts.OfType<TextPart>().FirstOrDefault(p => p.IsHtml && !p.IsAttachment);
            return part == null ? null : new MessagePart(part);
        }

        public List<MessagePart> FindAllAttachments()
        {
            return message.Attachments.Select(a => new MessagePart(a)).ToList();
        }
    }
}

namespace OpenPop.Mime.Header
{
    public class RfcMailAddress
    {
        private readonly string text;

        internal RfcMailAddress(InternetAddress address)
        {
            text = address.ToString();
        }

        /// <summary>
        /// Only the address text is kept; OpenPop's class also exposes Address, DisplayName and
        /// MailAddress, which this stub lacks.
        /// </summary>
        public override string ToString() { return text; }
    }

    public class MessageHeader
    {
        internal MessageHeader(MimeMessage message)
        {
            From = message.From.Count > 0 ? new RfcMailAddress(message.From[0]) : null;
            To = message.To.Select(a => new RfcMailAddress(a)).ToList();
            Cc = message.Cc.Select(a => new RfcMailAddress(a)).ToList();
            Bcc = message.Bcc.Select(a => new RfcMailAddress(a)).ToList();
            Subject = message.Subject ?? string.Empty;
            Date = message.Headers[HeaderId.Date];
            Importance = message.Importance == MessageImportance.High ? MailPriority.High
                : message.Importance == MessageImportance.Low ? MailPriority.Low : MailPriority.Normal;
            if (message.Body != null && message.Body.ContentDisposition != null)
            {
                ContentDisposition = new System.Net.Mime.ContentDisposition(message.Body.ContentDisposition.Disposition);
                if (message.Body.ContentDisposition.FileName != null)
                    ContentDisposition.FileName = message.Body.ContentDisposition.FileName;
            }
        }

        public RfcMailAddress From { get; }
        public List<RfcMailAddress> To { get; }
        public List<RfcMailAddress> Cc { get; }
        public List<RfcMailAddress> Bcc { get; }
        public string Subject { get; }
        public string Date { get; }
        public MailPriority Importance { get; }
        public System.Net.Mime.ContentDisposition ContentDisposition { get; }
    }
}
