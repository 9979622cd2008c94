/*
 * An exception carrying an ImapErrorEnum in Type, whose message is the enum name followed by any
 * details.
 */
using System;

namespace Alredor.Utils.Imap
{
    public class ImapException : Exception
    {
        public enum ImapErrorEnum
        {
            IMAP_ERR_UNKNOWN,
            IMAP_ERR_CONNECT,
            IMAP_ERR_NOTCONNECTED,
            IMAP_ERR_LOGIN,
            IMAP_ERR_INVALIDPARAM,
            IMAP_ERR_MESSAGEUID,
            IMAP_ERR_SELECT,
            IMAP_ERR_EXAMINE,
            IMAP_ERR_NOTSELECTED,
            IMAP_ERR_QUOTA,
            IMAP_ERR_FETCHMSG,
            IMAP_ERR_INVALIDHEADER,
            IMAP_ERR_INSUFFICIENT_DATA
        }

        public ImapException(ImapErrorEnum type)
            : this(type, null)
        {
        }

        /// <summary>
        /// For example, (IMAP_ERR_FETCHMSG, "bad uid") gives the message "IMAP_ERR_FETCHMSG: bad
        /// uid". Null or empty details leave just the name.
        /// </summary>
        public ImapException(ImapErrorEnum type, string details)
            : base(type + (string.IsNullOrEmpty(details) ? string.Empty : ": " + details))
        {
            Type = type;
        }

        /// <summary>
        /// A bare message gets the type IMAP_ERR_UNKNOWN.
        /// </summary>
        public ImapException(string message)
            : base(message)
        {
            Type = ImapErrorEnum.IMAP_ERR_UNKNOWN;
        }

        public ImapErrorEnum Type { get; }
    }
}
