/*
 * Unit tests for EMailRule matching against a TransientState that holds only From and Subject.
 * They show that a plain pattern matches as a case-insensitive substring, that a leading "="
 * matches the whole From value regardless of case, that "regex:" applies a regular expression, and
 * that GROUP_OR and GROUP_AND combine child rules.
 */
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Rules;
using Xunit;

namespace MailAttachmentDownloader.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Only From and Subject are set, which is all the subject and from rules here read.
        /// </summary>
        private static TransientState Message(string from, string subject)
        {
            var tState = new TransientState();
            tState.SetFrom(from);
            tState.SetSubject(subject);
            return tState;
        }

        [Fact]
        public void SubjectAndFromRulesMatchOnlyTheirMessages()
        {
            var invoice = Message("Billing <billing@example.com>", "Invoice 42 for March");

            // "invoice" is found in "Invoice 42 for March" despite the capital I.
            Assert.True(new EMailRule(RuleFilterType.EMAIL_SUBJECT, "invoice").Matches(new BaseState(), invoice, "a.pdf"));
            Assert.False(new EMailRule(RuleFilterType.EMAIL_SUBJECT, "receipt").Matches(new BaseState(), invoice, "a.pdf"));
            Assert.True(new EMailRule(RuleFilterType.EMAIL_FROM, "=billing <billing@example.com>").Matches(new BaseState(), invoice, "a.pdf"));
            // The From value starts with "Billing", so the anchored "^Sales" pattern fails.
            Assert.False(new EMailRule(RuleFilterType.EMAIL_FROM, "regex:^Sales").Matches(new BaseState(), invoice, "a.pdf"));
        }

        [Fact]
        public void GroupsCombineTheirRules()
        {
            var invoice = Message("billing@example.com", "Invoice 42");
            var subject = new EMailRule(RuleFilterType.EMAIL_SUBJECT, "invoice");
            var from = new EMailRule(RuleFilterType.EMAIL_FROM, "sales@");

            // The subject rule matches and the from rule does not, since "sales@" is not in the
            // From value; OR passes and AND fails.
            Assert.True(new EMailRule(RuleFilterType.GROUP_OR, new System.Collections.Generic.List<EMailRule> { subject, from }).Matches(new BaseState(), invoice, "a.pdf"));
            Assert.False(new EMailRule(RuleFilterType.GROUP_AND, new System.Collections.Generic.List<EMailRule> { subject, from }).Matches(new BaseState(), invoice, "a.pdf"));
        }
    }
}
