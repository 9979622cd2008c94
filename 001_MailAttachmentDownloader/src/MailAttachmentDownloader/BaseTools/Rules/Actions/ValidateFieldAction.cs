using System;
using System.Reflection;

using log4net;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Utils;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class ValidateFieldAction : DownloadAction
    {
        public new static readonly ILog loggerMain = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ValidateFieldAction()
            : base(DownloadActionType.VALIDATE_FIELD)
        {
        }

        /// <summary>
        /// Criteria says how ValidateFieldMatches is applied to the field named in
        /// ValidateFieldName.
        /// </summary>
        public ValidateFieldCriteria Criteria { get; set; }
        public String ValidateFieldName { get; set; }
        public String ValidateFieldMatches { get; set; }

        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum,
            BaseState baseState, TransientState tState)
        {
            return base.executeDownloadAction(session, filename, name, messageid, partNum, baseState, tState);
        }

        public override string GetDisplayString()
        {
            return "Validate Field";
        }

        /// <summary>
        /// Children may be attached and run under this action.
        /// </summary>
        public override bool CanHaveChildren()
        {
            return true;
        }
    }
}
