/*
 * Prints saved files by running the lp command; PrinterName picks a printer and WaitToFinish makes
 * a failed lp call throw.
 */
using System;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class PrintAction : DownloadAction
    {
        public PrintAction() : base(DownloadActionType.PRINT_FILE)
        {
        }

        public String PrinterName { get; set; }
        /// <summary>
        /// A public field, not a property, so it is set directly.
        /// </summary>
        public bool WaitToFinish;

        public static void ActivateLicense()
        {
            // Sets DocConversionAction's shared ready flag.
            DocConversionAction.ActivateLicense();
        }

        public override String GetDisplayString()
        {
            return Language.Print;
        }

        /// <summary>
        /// Hands the saved file to the system's print spooler (lp), on PrinterName when one is
        /// set; with WaitToFinish it waits until the job is queued.
        /// </summary>
        public override bool executeDownloadAction(Base session, String filename, String name, String messageid,
                                                   String partNum, BaseState baseState, TransientState tState)
        {
            // Example: PrinterName Office and filename /tmp/a.pdf give -d "Office" "/tmp/a.pdf";
            // an empty name leaves the printer choice to lp.
            string arguments = (string.IsNullOrEmpty(PrinterName) ? string.Empty : "-d \"" + PrinterName + "\" ") + "\"" + filename + "\"";
            using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("lp", arguments) { UseShellExecute = false }))
            {
                // Without waiting, the process handle is disposed at once and lp's exit code is
                // never checked.
                if (WaitToFinish)
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new Exception("Printing " + filename + " failed with exit code " + process.ExitCode);
                    }
                }
            }
            return true;
        }

    }

}
