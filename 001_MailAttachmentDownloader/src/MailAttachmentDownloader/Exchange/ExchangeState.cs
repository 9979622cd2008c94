/*
 * A serializable BaseState subtype that adds no members or behavior of its own.
 */
using MailAttachmentDownloader.BaseTools;
using System;

namespace MailAttachmentDownloader.Exchange
{
    [Serializable]
    public class ExchangeState : BaseState
    {
        public ExchangeState()
        {
            // nothing to do
        }
    }
}
