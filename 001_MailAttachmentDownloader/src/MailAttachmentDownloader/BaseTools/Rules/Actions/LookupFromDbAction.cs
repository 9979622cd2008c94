using MailAttachmentDownloader.Properties;
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    /// <summary>
    /// Reuses the database settings of SaveToDbAction and differs only in its action type and
    /// display name.
    /// </summary>
    [Serializable]
    public class LookupFromDbAction : SaveToDbAction
    {
        public LookupFromDbAction() : base(DownloadActionType.LOOKUP_FROM_DB)
        {
        }

        public override string GetDisplayString()
        {
            return Language.LookupFromDbAction;
        }
    }
}
