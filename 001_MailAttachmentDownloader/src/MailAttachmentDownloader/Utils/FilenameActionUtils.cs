using System.IO;
using MailAttachmentDownloader.BaseTools;

namespace MailAttachmentDownloader.Utils
{
    public static class FilenameActionUtils
    {
        /// <summary>
        /// The path of a file an action makes: the format's placeholders filled, {Index} and
        /// {Title} included, in the folder of the saved file; with no format, the saved file's
        /// name and the index.
        /// </summary>
        public static string GetFormattedSaveFilename(int index, string format, string title, string filename, string name,
            string messageid, string partNum, BaseState baseState, TransientState tState, bool csv)
        {
            string formatted = string.IsNullOrEmpty(format) ? Path.GetFileNameWithoutExtension(filename) + "_" + index
                : format.Replace("{Index}", index.ToString()).Replace("{Title}", title ?? string.Empty);
            formatted = TemplateHelper.ReplaceTemplate(formatted, Path.GetFileName(filename), name, messageid, partNum, tState, csv, baseState);
            return Path.Combine(Path.GetDirectoryName(filename) ?? string.Empty, FileHelper.MakeSaveable(formatted, false));
        }
    }
}
