/*
 * Keeps account settings keyed by user name and, on request, wraps one account's settings in a
 * private sender. The sender builds a MailMessage, sends it through SmtpClient using the account's
 * host, port and TLS flag, and then reports success through the optional status callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using MailAttachmentDownloader.BaseTools;

namespace MailAttachmentDownloader.Smtp
{
    /// <summary>
    /// Gives the SMTP sender of each account it knows, keyed by user name.
    /// </summary>
    public class SmtpFactory
    {
        /// <summary>
        /// Keys compare case-sensitively under the default string comparer, so "Bob" and "bob" are
        /// different accounts.
        /// </summary>
        public Dictionary<string, MailServerSettings> MailServerSettings { get; } = new Dictionary<string, MailServerSettings>();

        /// <summary>
        /// Null when the account is unknown or sends no mail.
        /// </summary>
        public ISmtp GetSmtpClient(string username, Base.StatusUpdate statusUpdate, bool reportSending)
        {
            MailServerSettings settings;
            // The null check comes first because TryGetValue throws on a null key; an account
            // without an SMTP host also yields null.
            if (username == null || !MailServerSettings.TryGetValue(username, out settings) || string.IsNullOrEmpty(settings.SmtpHost))
            {
                return null;
            }
            return new SmtpSender(settings, reportSending ? statusUpdate : null);
        }

        private class SmtpSender : ISmtp
        {
            private readonly MailServerSettings settings;
            private readonly Base.StatusUpdate statusUpdate;

            public SmtpSender(MailServerSettings settings, Base.StatusUpdate statusUpdate)
            {
                this.settings = settings;
                this.statusUpdate = statusUpdate;
            }

            public void SendMail(string from, string to, string cc, string bcc, string subject,
                string body, bool isHtmlBody, bool importance, string[] fileAttachments, bool saveCopy)
            {
                // Disposing the message also releases its attachments' file handles, and both
                // objects are disposed even when Send throws.
                using (var message = new MailMessage { From = new MailAddress(from), Subject = subject, Body = body, IsBodyHtml = isHtmlBody })
                using (var client = new SmtpClient(settings.SmtpHost, settings.SmtpPort) { EnableSsl = settings.SmtpUseTls })
                {
                    AddAddresses(message.To, to);
                    AddAddresses(message.CC, cc);
                    AddAddresses(message.Bcc, bcc);
                    if (importance)
                    {
                        message.Priority = MailPriority.High;
                    }
                    if (saveCopy)
                    {
                        // A saved copy is sent as a blind copy to the sender's own address.
                        message.Bcc.Add(from);
                    }
                    foreach (string file in fileAttachments ?? new string[0])
                    {
                        message.Attachments.Add(new Attachment(file));
                    }
                    // With a null or empty password, no credentials are set on the client.
                    if (settings.Password != null && settings.Password.Length > 0)
                    {
                        client.Credentials = new NetworkCredential(settings.Username, settings.Password);
                    }
                    // A failed send throws out of this method before the notification, so only
                    // mail that was actually sent gets reported.
                    client.Send(message);
                }
                if (statusUpdate != null)
                {
                    statusUpdate(new BaseEvent(MailAttachmentDownloaderApi.ProcessMailEventType.NOTIFICATION, "Mail sent to " + to));
                }
            }

            private static void AddAddresses(MailAddressCollection collection, string addresses)
            {
                foreach (string address in (addresses ?? string.Empty).Split(',', ';').Select(a => a.Trim()).Where(a => a.Length > 0))
                {
                    collection.Add(address);
                }
            }
        }
    }
}
