/*
 * Defines an exception type for POP3 failures, created with or without a message.
 */
using System;
using MailAttachmentDownloader.BaseTools;

namespace Pop3Tools
{
    public class Pop3Exception : ApplicationException
    {
        public Pop3Exception()
            : base()
        { }
        public Pop3Exception(string ErrorMessage)
            : base(ErrorMessage)
        { }
    }
}
