/*
 * Kinds of rule filters: message fields, date bounds, size, attachment-count limits, mailbox and
 * account fields, plus OR and AND groups. Implicit values run from 0 in declaration order, so
 * order matters.
 */
using System;

namespace MailAttachmentDownloader.BaseTools.Rules
{
    [Serializable]
    public enum RuleFilterType
    {
        EMAIL_FROM,
        EMAIL_TO,
        EMAIL_SUBJECT,
        EMAIL_BODY,
        EMAIL_DATE_FROM,
        EMAIL_DATE_TO,
        EMAIL_FILENAME,
        EMAIL_CCBCC,
        MAILBOX_FOLDER,
        ACCOUNT_EMAIL,
        GROUP_OR,
        GROUP_AND,
        EMAIL_SIZE,
        ACCOUNT_MAILBOX,
        ACCOUNT_FOLDER,
        ATTACHMENT_COUNT_GREATER_THAN,
        ATTACHMENT_COUNT_LESS_THAN,
        EMAIL_BODY_PLAIN_TEXT
    }
}
