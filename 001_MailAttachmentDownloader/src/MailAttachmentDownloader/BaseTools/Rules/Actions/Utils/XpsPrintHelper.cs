using log4net;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.BaseTools.Actions;
using MailAttachmentDownloader.BaseTools.Callbacks;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions.Utils
{
    public class XpsPrintHelper
    {
        /// <summary>
        /// The private constructor stops any instance from being created.
        /// </summary>
        private XpsPrintHelper()
        {
        }
    }
}
