/*
 * Runs its child actions only when a named extracted field meets the chosen criteria. A failed
 * check skips the children but still reports success.
 */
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
        /// EMPTY and NOT_EMPTY test only the value's length. Any other criteria match the value
        /// against ValidateFieldMatches with EMailRule.checkMatch.
        /// </summary>
        public ValidateFieldCriteria Criteria { get; set; }
        public String ValidateFieldName { get; set; }
        public String ValidateFieldMatches { get; set; }

        /// <summary>
        /// Runs the child actions when the extracted field meets the criteria.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum,
            BaseState baseState, TransientState tState)
        {
            object field;
            // A missing name, a missing field or a null value all count as the empty string.
            string value = tState.m_replacedExtractions != null && ValidateFieldName != null && tState.m_replacedExtractions.TryGetValue(ValidateFieldName, out field) && field != null
                ? field.ToString() : string.Empty;
            // Because checkMatch rejects empty data, an empty field fails every criteria other
            // than EMPTY, even a != pattern.
            bool valid = Criteria == ValidateFieldCriteria.EMPTY ? value.Length == 0
                : Criteria == ValidateFieldCriteria.NOT_EMPTY ? value.Length > 0
                : EMailRule.checkMatch(value, ValidateFieldMatches, GetDisplayString());
            if (valid)
            {
                RunSubActions(session, filename, name, messageid, partNum, baseState, tState);
            }
            return true;
        }

        public override string GetDisplayString()
        {
            return "Validate Field";
        }

        public override bool CanHaveChildren()
        {
            return true;
        }
    }
}
