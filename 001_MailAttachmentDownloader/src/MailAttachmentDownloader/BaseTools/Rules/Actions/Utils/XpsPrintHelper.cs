/*
 * Has no members, and its private constructor blocks outside instantiation.
 */
using log4net;
using MailAttachmentDownloader.Utils;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions.Utils
{
    public class XpsPrintHelper
    {
        private XpsPrintHelper()
        {
        }
    }
}
