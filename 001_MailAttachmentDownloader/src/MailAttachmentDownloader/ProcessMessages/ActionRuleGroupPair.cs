/*
 * Pairs a RuleGroup with a DownloadAction. Both start null and are set only through the property
 * setters, which perform no validation.
 */
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using System;

namespace MailAttachmentDownloader.ProcessMessages
{
    public class ActionRuleGroupPair
    {
        private RuleGroup _ruleGroup;
        private DownloadAction _downloadAction;

        public ActionRuleGroupPair()
        {
            //nothing to do
        }

        public RuleGroup RuleGroup
        {
            get { return _ruleGroup; }
            set { _ruleGroup = value; }
        }

        public DownloadAction Action
        {
            get { return _downloadAction; }
            set { _downloadAction = value; }
        }
    }
}
