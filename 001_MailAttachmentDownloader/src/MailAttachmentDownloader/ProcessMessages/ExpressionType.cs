/*
 * Expression categories as bit flags, so they combine: ET_ARITHMETIC | ET_LOGICAL is 5; no member
 * is 0.
 */
using System;

namespace MailAttachmentDownloader.ProcessMessages
{
    [Flags]
    public enum ExpressionType
    {
        ET_ARITHMETIC = 1,
        ET_COMPARISON = 2,
        ET_LOGICAL = 4
    }
}
