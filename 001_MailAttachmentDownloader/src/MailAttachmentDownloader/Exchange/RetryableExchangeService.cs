using System;
using Microsoft.Exchange.WebServices.Data;

namespace MailAttachmentDownloader.Exchange
{
    /// <summary>
    /// The Exchange server versions an account can name.
    /// </summary>
    public static class RetryableExchangeService
    {
        public static string[] GetExchangeServerVersions()
        {
            return Enum.GetNames(typeof(ExchangeVersion));
        }
    }
}
