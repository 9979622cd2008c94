/*
 * Describes one serializable group of mail-processing rules: the regex rules an attachment must
 * pass, the extractions, the download and error actions, the file-type filter and the output
 * settings. MatchRule first applies the file-type filter to an attachment's name and content type,
 * then requires every rule in the group's list to match through MatchRules. Other methods walk the
 * nested action and rule trees depth-first to find the first action or rule of a given type, to
 * collect every action type used, or to join the account-email patterns into one string.
 * requiresSearchBody and RequiresMailMessage scan extractions, rules and actions to report whether
 * processing needs the message body or the whole message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using log4net;

namespace MailAttachmentDownloader.BaseTools.Rules
{
    [Serializable]
    public class RuleGroup
    {
        public static readonly ILog logger = LogManager.GetLogger(typeof(RuleGroup));
        private bool m_saveTextBody;
        private bool m_excludeInlineAttachments;
        private string m_groupName;
        /// <summary>
        /// The list fields start out empty. Each matching property getter replaces a null, such as
        /// one assigned through its setter, with a new empty list, so code that reads through the
        /// properties never gets null.
        /// </summary>
        private List<EMailRule> m_regexRulesList = new List<EMailRule>();
        private List<Extraction> m_extractions = new List<Extraction>();
        private List<DownloadAction> m_actionsList = new List<DownloadAction>();
        /// <summary>
        /// Passed to FileHelper.MatchFileTypeAndReturn in MatchRule, together with
        /// DownloadFileTypeOtherList, to decide whether an attachment's type is wanted.
        /// </summary>
        private MailAttachmentDownloaderApi.DownloadFileType m_downloadFileType;
        private ICollection<string> m_downloadFileTypeOtherList = new List<string>();

        /// <summary>
        /// How a rule group or action depends on another: none, a group another depends on, a
        /// dependent group, parent or child, which way a rule and a group depend, and on what
        /// step of a message an action runs.
        /// </summary>
        public enum DependencyType
        {
            NONE,
            DEPENDENCY_FOR,
            DEPENDENT,
            PARENT,
            CHILD,
            RuleDependsOnGroup,
            GroupDependsOnRule,
            Download,
            Completion,
            Validity,
            Failure
        }

        private string m_id;

        /// <summary>
        /// Identifies the group for the groups that depend on it; made on first use.
        /// </summary>
        public string ID
        {
            // A new GUID string is made the first time ID is read and is kept in m_id, so every
            // later read on the same object returns that same value. There is no setter.
            get
            {
                if (m_id == null) m_id = Guid.NewGuid().ToString();
                return m_id;
            }
        }

        public DependencyType RuleGroupDependency { get; set; }

        /// <summary>
        /// The ID of the group this one depends on.
        /// </summary>
        public string Dependency { get; set; }

        public void OnLoad()
        {
            
        }

        public bool SaveTextBody
        {
            get { return m_saveTextBody; }
            set { m_saveTextBody = value; }
        }

        public bool ExcludeInlineAttachments
        {
            get { return m_excludeInlineAttachments; }
            set { m_excludeInlineAttachments = value; }
        }

        public string GroupName
        {
            get {
                // GroupName never returns null: a null value is stored back as an empty string.
                // Contains relies on this when it lower-cases the name.
                if (m_groupName == null) m_groupName = string.Empty;
                return m_groupName; 
            }
            set { m_groupName = value; }
        }

        public List<EMailRule> RegexRulesList
        {
            get
            {
                if (m_regexRulesList == null) 
                    m_regexRulesList = new List<EMailRule>();
                return m_regexRulesList;
            }
            set { m_regexRulesList = value; }
        }

        public List<Extraction> Extractions
        {
            get
            {
                if (m_extractions == null)
                    m_extractions = new List<Extraction>();
                return m_extractions;
            }
            set { m_extractions = value; }
        }

        public List<DownloadAction> DownloadActionsList
        {
            get
            {
                if (m_actionsList == null) {
                     m_actionsList = new List<DownloadAction>();
                }
                return m_actionsList;
            }
            set { m_actionsList = value; }
        }


        /// <summary>
        /// Searches the group's own action list, which is never null when read through the
        /// property.
        /// </summary>
        public DownloadAction getDownloadAction(DownloadActionType actionType)
        {
            return getDownloadAction(DownloadActionsList, actionType);
        }

 

        /// <summary>
        /// Returns the first action of the given type in a depth-first search. Each top-level
        /// action is checked, and if it does not match, its SubActions are searched before the next
        /// top-level action. For example, with top-level actions [A, B] where A has sub-action C of
        /// the wanted type and B is also of that type, the result is C. A null list gives null.
        /// </summary>
        public DownloadAction getDownloadAction(List<DownloadAction> actions, DownloadActionType actionType)
        {
            if (actions == null)
            {
                return null;
            }

            foreach (DownloadAction action in actions)
            {
                if (action.getDownloadActionType() == actionType)
                {
                    return action;
                }
                else
                {
                    if (action.SubActions != null)
                    {
                        foreach (DownloadAction a in action.SubActions)
                        {
                            if (a.getDownloadActionType() == actionType)
                            {
                                return a;

                            }
                            else
                            {
                                // Deeper levels are reached through this recursive call. The
                                // recursion returns null at once for a null SubActions list.
                                DownloadAction a1 = getDownloadAction(a.SubActions, actionType);
                                if (a1 != null)
                                {
                                    return a1;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Adds the ToString name of every action type found in the list and in all nested
        /// SubActions to usedActionsHash. The set removes duplicates, so a type used several times
        /// appears once. A null list adds nothing.
        /// </summary>
        internal  void CollectUsedActionTypes(List<DownloadAction> actions, HashSet<string> usedActionsHash)
        {
            if (actions == null)
            {
                return;
            }

            foreach (DownloadAction action in actions)
            {
                string actionType = action.getDownloadActionType().ToString();
                if (!usedActionsHash.Contains(actionType))
                {
                    usedActionsHash.Add(actionType);
                }
                CollectUsedActionTypes(action.SubActions,usedActionsHash);
            }
        }

        public MailAttachmentDownloaderApi.DownloadFileType DownloadFileType
        {
            get { return m_downloadFileType; }
            set { m_downloadFileType = value; }
        }

        public ICollection<string> DownloadFileTypeOtherList
        {
            get
            {
                if (m_downloadFileTypeOtherList == null) 
                    m_downloadFileTypeOtherList = new List<string>();
                return m_downloadFileTypeOtherList;
            }
            set { m_downloadFileTypeOtherList = value; }
        }

        private string m_outputFolder;

        public string OutputFolder
        {
            get { return m_outputFolder; }
            set { m_outputFolder = value; }
        }

        private string m_outputFilenameConvention;

        public string OutputFilenameConvention
        {
            get { return m_outputFilenameConvention; }
            set { m_outputFilenameConvention = value; }
        }

        private string m_indexFormat;

        public string IndexFormat
        {
            get { return m_indexFormat; }
            set { m_indexFormat = value; }
        }

        private bool m_csvEncoding;

        public bool CsvEncoding
        {
            get { return m_csvEncoding; }
            set { m_csvEncoding = value; }
        }

        private bool m_saveAsEmail;

        public bool SaveAsEmail
        {
            get { return m_saveAsEmail; }
            set { m_saveAsEmail = value; }
        }

        public bool DisableRuleGroup;

        /// <summary>
        /// True when any extraction reads from EMAIL_BODY, whether STANDARD or ADVANCED, or when
        /// any rule filters on EMAIL_BODY.
        /// </summary>
        public bool requiresSearchBody()
        {
            foreach (Extraction e in this.Extractions)
            {
                // The Type tag chooses the cast. An extraction whose Type is STANDARD must really
                // be a StandardExtraction, and one whose Type is ADVANCED an AdvancedExtraction,
                // or the cast throws InvalidCastException.
                if ((e.Type == ExtractionType.STANDARD &&
                     ((StandardExtraction) e).Source == ExtractionSource.EMAIL_BODY) ||
                    (e.Type == ExtractionType.ADVANCED && ((AdvancedExtraction) e).Source == ExtractionSource.EMAIL_BODY)
                    )
                    return true;
            }

            // Only the group's own rules are checked here. SubRules of those rules are not
            // scanned.
            foreach (EMailRule e in RegexRulesList)
            {
                if (e.FilterType == RuleFilterType.EMAIL_BODY)
                    return true;
            }

            return false;
        }

        private bool m_allMailHeaders = true;

        /// <summary>
        /// The result starts as true, so an attachment with no name counts as a match without any
        /// filter or rule being tested. When there is a name, a null contentType skips the
        /// file-type filter and goes straight to the rules. Otherwise a non-null result from
        /// FileHelper.MatchFileTypeAndReturn is taken as a type match. A null result rejects the
        /// attachment without evaluating any rule.
        /// </summary>
        public bool MatchRule(AdvancedSearchSettings settings, BaseState state, TransientState tState, string messageid, string partNum, string contentType, string name)
        {
            bool allRulesMatchinRuleGroup = true;
            BaseSearchSettings.logger.Debug("starting to evalutate attachment rule name " + messageid);
            if (name != null)
            {
                if (contentType == null || MailAttachmentDownloader.Utils.FileHelper.MatchFileTypeAndReturn(name, contentType, this.DownloadFileType, DownloadFileTypeOtherList) != null)
                {
                    BaseSearchSettings.logger.Debug("checking if file matches rules");
                    allRulesMatchinRuleGroup = MatchRules(this.RegexRulesList, state, tState, name, true);
                }
                else
                {
                    allRulesMatchinRuleGroup = false;
                }
            }
            else
            {
                BaseSearchSettings.logger.Debug("no name for attachment =" + tState.m_subject);
            }

            BaseSearchSettings.logger.Debug("finished evaluting rule group name = " + messageid + " result " + allRulesMatchinRuleGroup.ToString());
            return allRulesMatchinRuleGroup;
        }

        /// <summary>
        /// True when allMatched is and every rule of the list matches; an empty list matches.
        /// </summary>
        public static bool MatchRules(List<EMailRule> rules, BaseState state, TransientState tState, string name, bool allMatched)
        {
            if (!allMatched) return false;
            // A null list counts as matching. All stops at the first rule whose Matches returns
            // false, so the later rules are not evaluated. An empty list gives true.
            return rules == null || rules.All(rule => rule.Matches(state, tState, name));
        }

        // Check to see if this group is using any extractions that require the mail message
        public bool RequiresMailMessage()
        {
            bool requiresMailmessage = false;
            
            // Any top-level SAVE_TO_DB action that uses the body sets the flag. Nested sub-actions
            // are not checked.
            if (DownloadActionsList != null && DownloadActionsList.Count > 0)
            {
                foreach (DownloadAction action in DownloadActionsList)
                {
                    if (action.getDownloadActionType()== DownloadActionType.SAVE_TO_DB)
                    {
                        // Rules out of the SAVE_TO_DB type tag means the action must be a
                        // SaveToDbAction, or this cast throws InvalidCastException. The |= keeps
                        // the flag true once any such action has set it.
                        requiresMailmessage |= ((SaveToDbAction) action).HasEmailBody();
                    }
                }
            }
            // The whole message is also needed when an ADVANCED extraction reads EMAIL_BODY, or
            // when a rule in the group's list filters on attachment count greater than or less
            // than. Find scans only the group's own lists, not rule SubRules. STANDARD body
            // extractions are not counted here, unlike in requiresSearchBody.
            return (Extractions.Find((e) =>
                (e.Type == ExtractionType.ADVANCED && ((AdvancedExtraction) e).Source == ExtractionSource.EMAIL_BODY)
                ) != null
                    || RegexRulesList.Find((e) => (e.FilterType == RuleFilterType.ATTACHMENT_COUNT_GREATER_THAN || e.FilterType == RuleFilterType.ATTACHMENT_COUNT_LESS_THAN)) != null
                    || requiresMailmessage);
        }

        /// <summary>
        /// Case-insensitive substring test on the group name. An empty searchStr matches every
        /// group, and searchStr must not be null because ToLowerInvariant is called on it.
        /// </summary>
        public bool Contains(string searchStr)
        {
            return GroupName.ToLowerInvariant().Contains(searchStr.ToLowerInvariant());
        }

        /// <summary>
        /// Joins the Regex of every ACCOUNT_EMAIL rule in the tree, each wrapped in brackets and
        /// separated by semicolons, in depth-first order. For example, a rule with regex a whose
        /// sub-rule has regex b gives "[a];[b]". The result is empty when there are no such rules.
        /// </summary>
        public string GetAccountMatchesString()
        {
            string rtn = string.Empty;
            // Loop thru list of rules, and find all the account matches
            foreach (EMailRule subRule in RegexRulesList)
            {
                rtn = StringAccountMatches(rtn, subRule);
            }
            return rtn;
        }

        private string StringAccountMatches(string accountMatchesString, EMailRule emailRule)
        {
            // The separator is added only when something is already collected, so the first
            // pattern has no leading semicolon.
            if (emailRule.FilterType == RuleFilterType.ACCOUNT_EMAIL)
                accountMatchesString = accountMatchesString + (accountMatchesString == string.Empty ? string.Empty : ";") + "[" + emailRule.Regex + "]";

            if (emailRule.SubRules != null)
            {
                foreach (EMailRule subRule in emailRule.SubRules)
                {
                    accountMatchesString = StringAccountMatches(accountMatchesString, subRule);
                }
            }
            return accountMatchesString;
        }

        /// <summary>
        /// Returns the first rule of filter type t, searching depth-first: a rule is tested before
        /// its SubRules, and the SubRules before the next sibling. A null rulesList means the
        /// group's own list is searched. Null entries in a list are skipped. The result is null
        /// when no rule matches.
        /// </summary>
        public EMailRule FindEmailRule(List<EMailRule> rulesList,RuleFilterType t)
        {
            if (rulesList == null) rulesList = RegexRulesList;

            foreach(EMailRule r in rulesList)
            {
                if (r != null)
                {
                    if (r.FilterType == t)
                    {
                        return r;
                    }
                    else if (r.SubRules != null)
                    {
                        EMailRule r2 = FindEmailRule(r.SubRules, t);
                        if (r2 != null)
                        {
                            return r2;
                        }
                    }
                }
            }

            return null;
        }

        private List<DownloadAction> m_errorActionsList=new List<DownloadAction>();

        /// <summary>
        /// Like the other list properties, a null list is replaced by a new empty one on read.
        /// </summary>
        public List<DownloadAction> ErrorActionsList
        {
            get
            {
                if (m_errorActionsList == null)
                {
                    m_errorActionsList = new List<DownloadAction>();
                }
                return m_errorActionsList;
            }
            set { m_errorActionsList = value; }
        }
    }
}
