/*
 * Runs its child actions only for saved files whose name passes FilenameFilter, as judged by
 * EMailRule.checkMatch.
 */
using MailAttachmentDownloader.Properties;
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class FilenameFilterAction : DownloadAction
    {
        public FilenameFilterAction()
          : base(DownloadActionType.FILENAME_FILTER)
        {
        }

        public string FilenameFilter { get; set; }

        public override bool CanHaveChildren()
        {
            return true;
        }

        /// <summary>
        /// Runs the child actions on the files whose attachment name the filter matches.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // The attachment name is tested when present, else the file name of the saved path;
            // the display string is passed to checkMatch as well.
            if (EMailRule.checkMatch(name ?? System.IO.Path.GetFileName(filename), FilenameFilter, GetDisplayString()))
            {
                RunSubActions(session, filename, name, messageid, partNum, baseState, tState);
            }
            // True even without a match, so a filtered-out file does not stop the rule.
            return true;
        }

        public override string GetDisplayString()
        {
            return Language.FilenameFilter;
        }
    }
}
