/*
 * Runs an external command for each saved file, using RunScriptAction's RunProcess with its own
 * Command and CommandArgs in place of Script and ScriptArgs.
 */
using System;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class RunCommandLineAction : RunScriptAction
    {
        private string m_commandToRun;
        private string m_commandArgs;

        public RunCommandLineAction() : base(DownloadActionType.RUN_COMMAND_LINE)
        {
        }

        public string Command
        {
            get { return m_commandToRun; }
            set { m_commandToRun = value; }
        }

        public string CommandArgs
        {
            get { return m_commandArgs; }
            set { m_commandArgs = value; }
        }

        public override string GetDisplayString()
        {
            return Language.RunCommandLineAction;
        }

        /// <summary>
        /// Runs the command with its arguments filled from the message and file.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // Behaves as scripts do: an empty Command does nothing, and start errors and timeouts
            // are only logged.
            RunProcess(Command, CommandArgs, filename, name, messageid, partNum, baseState, tState);
            return true;
        }
    }
}
