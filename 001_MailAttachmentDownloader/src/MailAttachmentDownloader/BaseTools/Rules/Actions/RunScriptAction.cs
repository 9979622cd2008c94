using log4net;
using MailAttachmentDownloader.Properties;
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class RunScriptAction : DownloadAction
    {
        public static readonly ILog loggerMain = LogManager.GetLogger("MainLogger");

        private string m_scriptToRun;
        private string m_scriptArgs;

        public RunScriptAction() : base(DownloadActionType.RUN_SCRIPT)
        {
        }

        /// <summary>
        /// Lets subclasses such as the command-line action set their own type.
        /// </summary>
        public RunScriptAction(DownloadActionType actionType) : base(actionType)
        {
        }


        public string Script
        {
            get { return m_scriptToRun; }
            set { m_scriptToRun = value; }
        }

        public string ScriptArgs
        {
            get { return m_scriptArgs; }
            set { m_scriptArgs = value; }
        }


        public override string GetDisplayString()
        {
            return Language.RunPythonScript;
        }

        /// <summary>
        /// Always returns true; the script is not run here.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            var ret = true;

            return ret;
        }
    }
}
