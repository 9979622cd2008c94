/*
 * Holds a list of file names and a list of action-rule pairs; the constructor leaves both null.
 */
using MailAttachmentDownloader.ProcessMessages;
using System;
using System.Collections.Generic;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    public class FilenameFilterActionProcessingState
    {
        public List<String> filteredFiles;
        public List<ActionRuleGroupPair> appliedActions;

        public FilenameFilterActionProcessingState()
        {
        }
    }
}
