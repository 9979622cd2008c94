/*
 * Sends an email through a configured SMTP account when a rule fires, filling the sender,
 * recipients, subject and body from templates. The IncludeAttachment mode decides both when the
 * mail goes out and what it carries. The once-per-email modes send from
 * executeMessageProcessCompleteAction after the message is done, and the other modes send from
 * executeDownloadAction for each file. ExecuteSendMailAction finds or builds the SMTP factory,
 * picks the files and sends.
 */
using System;
using System.IO;
using System.Linq;
using MailAttachmentDownloader.Smtp;
using log4net;

using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.BaseTools.Extractions;

using MailAttachmentDownloader.BaseTools.Rules.Actions.Utils;

using MailAttachmentDownloader.ProcessMessages;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class SendMailAction : DownloadAction
    {
        public SendMailAction()
            : base(DownloadActionType.SEND_MAIL)
        {
        }

        /// <summary>
        /// Name of the sending account to look up in the SMTP factory. With no account set, the
        /// action never sends and reports success.
        /// </summary>
        public string Account { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Cc { get; set; }
        public string Bcc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public SendMailAttachmentType IncludeAttachment { get; set; }
        public bool Important { get; set; }


        public override bool executeDownloadAction(Base session, String filename, String name, String messageid, String partNum, BaseState baseState, TransientState tState)
        {
            if (Account == null)
            {
                return true;
            }
            if (IsOncePerEmail())
            {
                return true;
            }
            ExecuteSendMailAction(session, filename, name, messageid, partNum, baseState, tState);
            return base.executeDownloadAction(session, filename, name, messageid, partNum, baseState, tState);
        }
        public override bool executeMessageProcessCompleteAction(Base session, BaseState state, TransientState tState, string messageId, Exception messageProcessingException)
        {
            if (Account == null)
            {
                return true;
            }
            if (!IsOncePerEmail())
            {
                return true;
            }
            // A failed message sends nothing unless this is an error action; the failure is logged
            // and still reported as success.
            if (messageProcessingException != null && !IsErrorAction)
            {
                logger.Error("Message " + messageId + " falied to process as error occured with account=" + Account);
                return true;
            }
            // No single file applies here, so filename and name are null and the part number is
            // the fixed text final for the templates.
            ExecuteSendMailAction(session, null, null, messageId, "final", state, tState);
            return true;
        }

        private bool IsOncePerEmail()
        {
            return IncludeAttachment == SendMailAttachmentType.NONE_BUT_ONCE_PER_EMAIL || IncludeAttachment == SendMailAttachmentType.ALL_SAVED_FILES_BUT_ONCE_PER_EMAIL;
        }

        /// <summary>
        /// Sends the filled message through the SMTP settings of Account (the session's own account
        /// when no factory has been set up), with the files IncludeAttachment names.
        /// </summary>
        private void ExecuteSendMailAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            MailServerSettings current = session.MailServerSettings;
            // Reuses the session's factory when there is one. Otherwise a new factory is built,
            // holding only the session's own settings under its user name.
            SmtpFactory factory = current != null ? current.SmtpFactory : null;
            if (factory == null)
            {
                factory = new SmtpFactory();
                if (current != null)
                {
                    factory.MailServerSettings[current.Username] = current;
                }
            }
            ISmtp smtp = factory.GetSmtpClient(Account, session.m_statsUpdater, true);
            // Having no client for Account is an error that stops this action.
            if (smtp == null)
            {
                throw new Exception("No mail can be sent from account " + Account);
            }

            string[] files;
            switch (IncludeAttachment)
            {
                case SendMailAttachmentType.FROM_PARENT_ACTION:
                    // The file the parent action passed in, or no files when there is none.
                    files = filename == null ? new string[0] : new[] { filename };
                    break;
                case SendMailAttachmentType.ALL_SAVED_FILES_UNTIL_NOW:
                case SendMailAttachmentType.ALL_SAVED_FILES_BUT_ONCE_PER_EMAIL:
                    // Every file saved so far for the message, dropping any that no longer exist
                    // on disk, such as files moved or deleted by earlier actions.
                    files = tState.getSavedFilesWithPath().Where(File.Exists).ToArray();
                    break;
                default:
                    files = new string[0];
                    break;
            }
            // Placeholders in each text see the saved file's name without its folder. From falls
            // back to Account when unset.
            Func<string, string> fill = text => TemplateHelper.ReplaceTemplate(text, filename == null ? null : Path.GetFileName(filename), name, messageid, partNum, tState, false, baseState);
            smtp.SendMail(fill(From ?? Account), fill(To), fill(Cc), fill(Bcc), fill(Subject), fill(Body), false, Important, files, false);
        }

        public override string GetDisplayString()
        {
            return "Send Mail" ;
        }
    }
}
