/*
 * Converts saved documents to other formats by running soffice headless, then treats each output
 * as a new saved file. GetConversionTypeFor maps the file's extension to one of the bracketed type
 * keys; each ConversionDetail whose ConvertFromType is that key or ALL_KEY yields one conversion
 * in Convert, done inside a private temporary folder. The static members list the keys, the
 * targets offered for each and the extensions used, and ActivateLicense is shared with
 * CollatePDFsAction and PrintAction.
 */
using System;
using System.Diagnostics;
using System.IO;
using MailAttachmentDownloader.Utils;
using System.Collections.Generic;
using System.Linq;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class DocConversionAction : DownloadAction
    {
        /// <summary>
        /// Shared by all instances and set by ActivateLicense while holding o_object.
        /// </summary>
        [NonSerialized] private static bool m_licenseActivated = false;

        [NonSerialized] private static object o_object = new object();

        /// <summary>
        /// Marks the document libraries ready once per process. The ones used here (PDFsharp and
        /// the converters the action starts) need no licence key, so none is loaded.
        /// </summary>
        public static void ActivateLicense()
        {
            lock (o_object)
            {
                m_licenseActivated = true;
            }
        }

        /// <summary>
        /// The type keys are bracketed labels compared by value with ConvertFromType; PDF_KEY,
        /// CELLS_KEY, EMAIL_KEY and ALL_KEY are public, the others private.
        /// </summary>
        [NonSerialized] public static string PDF_KEY = "\u27EAPDF\u27EB";
        [NonSerialized] private static string DOCX_KEY = "\u27EADOCX\u27EB";
        [NonSerialized] private static string ODT_KEY = "\u27EAODT\u27EB";

        [NonSerialized] public static string CELLS_KEY = "\u27EACSV/XLS/XLSX\u27EB";

        [NonSerialized] private static string HTML_KEY = "\u27EAHTML\u27EB";

        [NonSerialized] public static string EMAIL_KEY = "\u27EAEMAIL\u27EB";

        /// <summary>
        /// Matches every saved file in executeDownloadAction, whatever its detected type.
        /// </summary>
        [NonSerialized] public static string ALL_KEY = "\u27EALAST_DOWNLOADED\u27EB";

        [NonSerialized]
        public static Dictionary<string, CustomConvert> customConversions = new Dictionary<string, CustomConvert>();

        public DocConversionAction() : base(DownloadActionType.DOC_CONVERSION)
        {
        }

        public List<ConversionDetail> ConversionDetails { get; set; }

        public bool DeleteFileAfterConversion { get; set; }
        public bool IgnoreFailures { get; set; }

        /// <summary>
        /// The types a document of the given type can be converted to.
        /// </summary>
        public static string[] GetPossibleConversionTypesFor(string fromType)
        {
            // DOCX, ODT and HTML sources share one list of targets, spreadsheets get their own and
            // ALL_KEY offers only PDF; PDF_KEY, EMAIL_KEY and any other value give an empty array.
            if (fromType == DOCX_KEY || fromType == ODT_KEY || fromType == HTML_KEY)
            {
                return new[] { "PDF", "DOCX", "ODT", "RTF", "HTML", "TXT" };
            }
            if (fromType == CELLS_KEY)
            {
                return new[] { "PDF", "XLSX", "ODS", "CSV", "HTML" };
            }
            if (fromType == ALL_KEY)
            {
                return new[] { "PDF" };
            }
            return new string[0];
        }

        /// <summary>
        /// Converts the saved file by each conversion whose source type it has, with LibreOffice
        /// (soffice) running headless; each result is kept as a saved file and the child actions
        /// run on it.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // Detected once per file; example: report.XLSX gives CELLS_KEY, so only details from
            // CELLS_KEY or ALL_KEY run.
            string type = GetConversionTypeFor(Path.GetExtension(filename));
            // A null list counts as having no conversions.
            foreach (ConversionDetail detail in ConversionDetails ?? new List<ConversionDetail>())
            {
                if (detail.ConvertFromType != type && detail.ConvertFromType != ALL_KEY)
                {
                    continue;
                }
                try
                {
                    string target = Convert(filename, detail, session, name, messageid, partNum, baseState, tState);
                    // Keyed by the ConversionDetail object, so a later file converted by the same
                    // detail replaces the stored target.
                    tState.m_convertedFilesForPrintAction[detail] = target;
                    tState.AddSavedFile(target, session.GetLocalDB());
                    // The children run on the result first; only after them, and only when
                    // RunRules is set, does every rule of the session run on it.
                    RunSubActions(session, target, Path.GetFileName(target), messageid, partNum, baseState, tState);
                    if (detail.RunRules)
                    {
                        RunAllRules(session, target, Path.GetFileName(target), messageid, partNum, baseState, tState);
                    }
                }
                catch (Exception e)
                {
                    // Without IgnoreFailures the first failure leaves the loop, so remaining
                    // details and the delete below are skipped.
                    if (!IgnoreFailures)
                    {
                        throw;
                    }
                    logger.Warn("Conversion of " + filename + " to " + detail.ConvertToType + " failed", e);
                }
            }
            // Runs after all details, so each conversion has read the source before it is removed.
            if (DeleteFileAfterConversion)
            {
                File.Delete(filename);
            }
            return true;
        }

        private static string Convert(string filename, ConversionDetail detail, Base session, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // Only ConvertToType matters here; example: "PDF" gives pdf.
            string extension = GetExtension(null, detail.ConvertToType);
            // A fresh folder per call, named from a new GUID, so soffice's output is the only file
            // in it and parallel conversions do not collide.
            string work = Path.Combine(Path.GetTempPath(), "conversion-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            try
            {
                // Paths are wrapped in double quotes so names with spaces stay one argument each.
                var start = new ProcessStartInfo("soffice", "--headless --convert-to " + extension + " --outdir \"" + work + "\" \"" + filename + "\"") { UseShellExecute = false };
                using (Process process = Process.Start(start))
                {
                    // Waits two minutes at most (120000 ms); ExitCode is read only after
                    // WaitForExit returned true, because reading it from a running process throws.
                    if (!process.WaitForExit(120000) || process.ExitCode != 0)
                    {
                        throw new Exception("soffice could not convert " + filename + " to " + extension);
                    }
                }
                // The first file found is taken as the result, since the folder held nothing else.
                string converted = Directory.GetFiles(work).FirstOrDefault();
                if (converted == null)
                {
                    throw new Exception("soffice made nothing from " + filename + " as " + extension);
                }
                // Without SaveFilenameFormat the result lands beside the source with the new
                // extension, e.g. /in/a.docx converted to pdf gives /in/a.pdf; a format is filled
                // with index 1 and the extension added after a dot.
                string target = string.IsNullOrEmpty(detail.SaveFilenameFormat) ? Path.ChangeExtension(filename, extension)
                    : FilenameActionUtils.GetFormattedSaveFilename(1, detail.SaveFilenameFormat, session.Title, filename, name, messageid, partNum, baseState, tState, false) + "." + extension;
                // Overwrites, so converting the same file again replaces the earlier output.
                File.Copy(converted, target, true);
                return target;
            }
            finally
            {
                // Runs on success and failure alike, removing the folder and its contents.
                Directory.Delete(work, true);
            }
        }

        public static string[] GetAllTypes()
        {
            // ALL_KEY and EMAIL_KEY are not in this list.
            return new List<string>()
            {
                DOCX_KEY,
                PDF_KEY,
                ODT_KEY,
                CELLS_KEY,
                HTML_KEY
            }.ToArray();
        }

        public static string GetExtension(string fromType, string toType)
        {
            // Example: "JPEG" becomes jpg and ".PDF" becomes pdf.
            toType = toType.ToLowerInvariant();
            if (toType == "jpeg")
            {
                toType = "jpg";
            }

            if (toType.StartsWith("."))
            {
                toType = toType.Substring(1);
            }

            return toType;
        }

        public static List<string> GetTypesForEnum(Type enumType)
        {
            // Takes the enum's member names, drops the five listed ones where present (Remove on a
            // missing name does nothing) and returns the rest in lower case.
            var wordColors = Enum.GetNames(enumType).ToList();
            wordColors.Remove("Auto");
            wordColors.Remove("GrayText");
            wordColors.Remove("ThreeDDarkShadow");
            wordColors.Remove("ThreeDHighlight");
            wordColors.Remove("ThreeDLightShadow");
            return wordColors.ConvertAll(d => { return d.ToLowerInvariant(); });
        }

        public override string GetDisplayString()
        {
            return Language.DocumentConversion;
        }

        public override bool CanHaveChildren()
        {
            return true;
        }

        private string GetConversionTypeFor(string ext)
        {
            // Checks run in order and each match overwrites ret, so the last matching group wins;
            // matching is by substring of the lower-cased extension. Example: ".pdf" gives
            // PDF_KEY, ".htm" DOCX_KEY, ".epub" contains pub and gives HTML_KEY, and ".zip"
            // matches none and stays ALL_KEY.
            string ret = ALL_KEY;
            string lwrExt = ext.ToLowerInvariant();
            if (lwrExt.Contains("pdf"))
            {
                ret = PDF_KEY;
            }

            if (lwrExt.Contains("xlsx") || lwrExt.Contains("xlsf") || lwrExt.Contains("excel") || lwrExt.Contains("xls")
                || lwrExt.Contains("csv"))
            {
                ret = CELLS_KEY;
            }

            if (lwrExt.Contains("doc") || lwrExt.Contains("word") || lwrExt.Contains("gif")
                || lwrExt.Contains("wordx")
                || lwrExt.Contains("docx")
                || lwrExt.Contains("tif")
                || lwrExt.Contains("txt")
                || lwrExt.Contains("tiff")
                || lwrExt.Contains("hml")
                || lwrExt.Contains("html")
                || lwrExt.Contains("htm"))
            {
                ret = DOCX_KEY;
            }

            if (lwrExt.Contains("odt") || lwrExt.Contains("odf"))
            {
                ret = ODT_KEY;
            }

            if (lwrExt.Contains("pub") || lwrExt.Contains("page") || lwrExt.Contains("ps"))
            {
                ret = HTML_KEY;
            }

            DownloadAction.logger.Debug("Detected " + ret + " using " + ext);
            return ret;
        }

        public delegate void CustomConvert(object sourceDoc, DocConversionAction action);
    }
}
