/*
 * Runs an external program for each saved file with arguments filled from the message details,
 * waiting for it within a time limit and logging its output. RunProcess does the work and is
 * shared with RunCommandLineAction, which supplies its own program and arguments. Nothing is
 * reported back: the action returns true and failures go only to the log.
 */
using log4net;
using MailAttachmentDownloader.Properties;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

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
        /// Runs the script with its arguments filled from the message and file.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // A null or empty Script makes RunProcess return at once without logging.
            RunProcess(Script, ScriptArgs, filename, name, messageid, partNum, baseState, tState);
            return true;
        }

        /// <summary>
        /// Starts the program and waits for it and its output, five minutes at the most; a
        /// failure to start is logged, not thrown.
        /// </summary>
        protected void RunProcess(string program, string args, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            if (string.IsNullOrEmpty(program))
            {
                return;
            }
            try
            {
                // set 5 minute timeout on processing this script
                int timeout_ms = 300000;

                // Unlike most actions, the template gets the full saved path, not just the file
                // name; null arguments are left null and the program starts with none.
                string argsToUse = args;
                if (argsToUse != null)
                {
                    argsToUse = MailAttachmentDownloader.Utils.TemplateHelper.ReplaceTemplate(argsToUse, filename, name, messageid, partNum, tState, false, baseState);
                }

                using (Process process = new Process())
                {
                    process.StartInfo.FileName = program;
                    process.StartInfo.Arguments = argsToUse;
                    // Redirecting the output streams requires UseShellExecute to be false.
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;

                    StringBuilder output = new StringBuilder();
                    StringBuilder error = new StringBuilder();

                    using (AutoResetEvent OutputWaitHandle = new AutoResetEvent(false))
                    using (AutoResetEvent ErrorWaitHandle = new AutoResetEvent(false))
                    {
                        // Both streams are read asynchronously so a program writing much to one of
                        // them cannot block on a full pipe while this waits on the other; a null
                        // line marks the end of a stream and releases its wait handle.
                        process.OutputDataReceived += (sender, e) =>
                        {
                            if (e.Data == null)
                                OutputWaitHandle.Set();
                            else
                                output.AppendLine(e.Data);
                        };
                        process.ErrorDataReceived += (sender, e) =>
                        {
                            if (e.Data == null)
                                ErrorWaitHandle.Set();
                            else
                                error.AppendLine(e.Data);
                        };

                        logger.Debug("SCRIPT EXECUTION STATE: Starting the process: " + program + " with arguments: " + argsToUse);
                        // The handlers are attached before Start, and reading begins right after
                        // it.
                        process.Start();
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();

                        // Each wait has its own 300000 ms (five minutes) limit, so the worst case
                        // before giving up is three times that; waiting for the null lines ensures
                        // all output is in the builders before it is logged.
                        if (process.WaitForExit(timeout_ms) &&
                            OutputWaitHandle.WaitOne(timeout_ms) &&
                            ErrorWaitHandle.WaitOne(timeout_ms))
                        {
                            // A nonzero exit code is only logged and does not fail the action.
                            logger.Debug("Completed processing script -- exit code: " + process.ExitCode + ", output: " + output + ", errors: " + error);
                        }
                        else
                        {
                            // Timed out.
                            logger.Warn("Failed to execute the following script in the time alotted:       " + program);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Also covers a program that cannot be started; the saved file's path, not the
                // program, is named in the message.
                logger.Error("Failed trying to run the following script:  " + filename, e);
            }
        }
    }
}
