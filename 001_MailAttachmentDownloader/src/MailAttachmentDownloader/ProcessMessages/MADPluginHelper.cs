/*
 * Loads an optional plugin assembly that sits beside the running assembly and creates one object
 * for each of three plugin interfaces. The constructor does all of the loading. Each interface is
 * tried on its own, so a failure for one still lets the other two load. A plugin that is not found
 * stays null behind its read-only property. Two other helpers serve the plugins: one builds a
 * MailMessage from the transient message state, and the other picks the first enabled rule group
 * whose file types accept an attachment.
 */
namespace MailAttachmentDownloader.ProcessMessages
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using log4net;

    /// <summary>
    /// General purpose helper class for plugin invocation
    /// </summary>
    public class MADPluginHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(MADPluginHelper));

        /// <summary>
        /// CodeBase is a file URI, and UriBuilder.Path keeps its percent-encoding, so the path is
        /// unescaped first. A "%20" in a folder name then becomes a space before the directory part
        /// is taken.
        /// </summary>
        private static String getCurrentDir()
        {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }

        /// <summary>
        /// Set only by the constructor. It stays null when the assembly is missing or has no type
        /// that implements the interface.
        /// </summary>
        private MailAttachmentDownloaderPluginAPI.IEmailProcessing processingPlugin = null;

        /// <summary>
        /// The email processing plugin.
        /// </summary>
        public MailAttachmentDownloaderPluginAPI.IEmailProcessing ProcessingPlugin
        {
            get
            {
                return processingPlugin;
            }
        }

        private MailAttachmentDownloaderPluginAPI.IEmailFiltering filteringPlugin = null;

        /// <summary>
        /// The email filtering plugin.
        /// </summary>
        public MailAttachmentDownloaderPluginAPI.IEmailFiltering FilteringPlugin
        {
            get
            {
                return filteringPlugin;
            }
        }

        private MailAttachmentDownloaderPluginAPI.IEmailExtraction extractionPlugin = null;

        /// <summary>
        /// The email extraction plugin.
        /// </summary>
        public MailAttachmentDownloaderPluginAPI.IEmailExtraction ExtractionPlugin
        {
            get
            {
                return extractionPlugin;
            }
        }

        /// <summary>
        /// Find and load plugins that implement this library's interfaces
        /// </summary>
        public MADPluginHelper()
        {
            string assemblyPath = string.Empty;

            try
            {
                // The plugin file name is fixed and is looked for only in the directory of the
                // executing assembly.
                assemblyPath = Path.Combine(getCurrentDir(), "mailattachmentdownloader.plugin.dll");

                // If the file is missing this throws FileNotFoundException, which the outer
                // handler logs as information instead of an error.
                Assembly myNotyetLoadedDll = Assembly.LoadFile(assemblyPath);

                Type desiredType = typeof(MailAttachmentDownloaderPluginAPI.IEmailProcessing);
                try
                {
                    // First runs at once, so reassigning desiredType for the next interface has no
                    // effect on this lookup. If no type matches, First throws
                    // InvalidOperationException. That exception, a type-load failure from
                    // GetTypes, or a type that Activator cannot build without arguments all land
                    // in the inner handler, so the property stays null and the next interface is
                    // still tried.
                    Type activatedType = myNotyetLoadedDll.GetTypes().First(t => desiredType.IsAssignableFrom(t));
                    this.processingPlugin = (MailAttachmentDownloaderPluginAPI.IEmailProcessing)Activator.CreateInstance(activatedType);
                }
                catch (Exception ex)
                {
                    _logger.Warn("Unable to load processing plugin from " + assemblyPath, ex);
                }

                desiredType = typeof(MailAttachmentDownloaderPluginAPI.IEmailFiltering);
                try
                {
                    Type activatedType = myNotyetLoadedDll.GetTypes().First(t => desiredType.IsAssignableFrom(t));
                    this.filteringPlugin = (MailAttachmentDownloaderPluginAPI.IEmailFiltering)Activator.CreateInstance(activatedType);
                }
                catch (Exception ex)
                {
                    _logger.Warn("Unable to load filtering plugin from " + assemblyPath, ex);
                }

                desiredType = typeof(MailAttachmentDownloaderPluginAPI.IEmailExtraction);
                try
                {
                    Type activatedType = myNotyetLoadedDll.GetTypes().First(t => desiredType.IsAssignableFrom(t));
                    this.extractionPlugin = (MailAttachmentDownloaderPluginAPI.IEmailExtraction)Activator.CreateInstance(activatedType);
                }
                catch (Exception ex)
                {
                    _logger.Warn("Unable to load extraction plugin from " + assemblyPath, ex);
                }

                // Information is logged when at least one of the three plugins was created;
                // otherwise an error is logged.
                if ((myNotyetLoadedDll != null) && ((this.processingPlugin != null) || (this.filteringPlugin != null) || (this.extractionPlugin != null)))
                {
                    _logger.Info("Plugins found: Processing=" + (this.processingPlugin != null).ToString() + "; Filtering=" + (this.filteringPlugin != null).ToString() + "; Extraction=" + (this.extractionPlugin != null).ToString());
                }
                else
                {
                    if (myNotyetLoadedDll != null)
                    {
                        _logger.Error("Unable to instantiate any plugin types");
                    }
                    else
                    {
                        _logger.Error("Unable to instantiate plugin assembly");
                    }
                }

            }
            catch (FileNotFoundException)
            {
                // Not an error, no plugin is provided in this build
                _logger.Info("No login plugin found, searched " + assemblyPath);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a file that is not a valid assembly, is logged here
                // and leaves all three properties null.
                _logger.Error("Error instantiating PluginManager for login plugin from " + assemblyPath, ex);
            }
        }

        /// <summary>
        /// The message being processed, as the plugins take it: sender, recipients, subject and
        /// body. Addresses that cannot be read are left out.
        /// </summary>
        public static System.Net.Mail.MailMessage BuildMailMessage(MailAttachmentDownloader.BaseTools.TransientState tState)
        {
            // Subject and body are copied as they are; only the address headers are parsed.
            var message = new System.Net.Mail.MailMessage { Subject = tState.m_subject, Body = tState.m_body };
            // Only the first parsed sender address is used, because the loop breaks after one.
            foreach (string from in Addresses(tState.m_from))
            {
                message.From = new System.Net.Mail.MailAddress(from);
                break;
            }
            // Every parsed To and CC address is added in the order the extractor returns it.
            foreach (string to in Addresses(tState.m_to))
            {
                message.To.Add(to);
            }
            foreach (string cc in Addresses(tState.m_cc))
            {
                message.CC.Add(cc);
            }
            return message;
        }

        /// <summary>
        /// Splits the CSV from the extractor into addresses. An empty CSV gives an empty array
        /// rather than Split's one-element array holding "", which would otherwise reach the
        /// MailAddress and collection calls as an address.
        /// </summary>
        private static string[] Addresses(string header)
        {
            string csv = MailAttachmentDownloader.Utils.TemplateHelper.ExtractEmailsToCSV(header, false);
            return csv.Length == 0 ? new string[0] : csv.Split(',');
        }

        /// <summary>
        /// The first enabled rule group whose file types take the attachment; null if none does.
        /// </summary>
        public MailAttachmentDownloader.BaseTools.Rules.RuleGroup FindMatchingRule(System.Collections.Generic.List<MailAttachmentDownloader.BaseTools.Rules.RuleGroup> ruleGroups, string name, string contentType)
        {
            // With no rule groups or no attachment name there is nothing to match, so the result
            // is null.
            if (ruleGroups == null || name == null)
            {
                return null;
            }
            // Groups are checked in list order and disabled ones are skipped. A null contentType
            // makes the first enabled group match without any file-type check. For example, with
            // groups [A disabled, B enabled and matching, C enabled and matching], the result is
            // B.
            return ruleGroups.FirstOrDefault(group => !group.DisableRuleGroup
                && (contentType == null || MailAttachmentDownloader.Utils.FileHelper.MatchFileTypeAndReturn(name, contentType, group.DownloadFileType, group.DownloadFileTypeOtherList) != null));
        }

    }
}
