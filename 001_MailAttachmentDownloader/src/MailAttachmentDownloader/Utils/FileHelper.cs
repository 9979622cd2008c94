/*
 * Turns account and attachment names into file-system-safe names, infers a missing extension from
 * a MIME content type, and filters attachments by a bit set of wanted categories.
 * MatchFileTypeAndReturn drives the main path. It calls AddCommonExtensions, which appends an
 * extension and derives a coarse type such as "image". It then tests that type and the name
 * against each enabled category and returns the name to keep or null to skip. The MakeSaveable
 * overloads only rewrite characters, and DirectoryCopy copies a folder tree recursively.
 */
using MailAttachmentDownloader.BaseTools.MimeTools;
using MailAttachmentDownloaderApi;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using log4net;

namespace MailAttachmentDownloader.Utils
{
    public class FileHelper
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(FileHelper));

        /// <summary>
        /// Each '/' and '\' becomes its own token before MakeSaveable runs, so the two slash kinds
        /// stay distinguishable instead of turning into '-' or '_'. With dirChar true, ':' still
        /// becomes '_'. Example: "team/box:1" gives "team{UP-ARROW}box_1".
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "MailAttachmentDownloader.Utils.FileHelper.MakeSaveable(System.String,System.Boolean)")]
        public static string GetSaveableAccountName(string account)
        {
            account = account.Replace("/", FW_SLASH);

            account = account.Replace("\\", BW_SLASH);

            return MakeSaveable(account, true);
        }

        /// <summary>
        /// Public and writable, so changing a token changes every later account name; neither token
        /// holds a character that MakeSaveable rewrites.
        /// </summary>
        public static string FW_SLASH = "{UP-ARROW}";

        public static string BW_SLASH = "{DOWN-ARROW}";

        /// <summary>
        /// Shared rewrite: '&lt;' and '&gt;' become parentheses, '/' becomes '-' and a few symbols
        /// are dropped. ':' becomes '_' only with includePathChar, and the directory separator only
        /// with alphaMode; then the result is trimmed. Example with both true: " a&lt;b&gt;/c:d "
        /// gives "a(b)-c_d".
        /// </summary>
        private static string MakeSaveable(string data, bool alphaMode, bool includePathChar)
        {
            data = data.Replace('<', '(');
            data = data.Replace('>', ')');

            data = data.Replace('/', '-');

            data = data.Replace("¿", string.Empty);
            data = data.Replace("»", string.Empty);
            data = data.Replace("«", string.Empty);

            data = data.Replace("?", string.Empty);
            data = data.Replace("?", string.Empty);

            if (includePathChar)
            {
                data = data.Replace(':', '_');
            }

            if (alphaMode)
            {
                data = data.Replace(Path.DirectorySeparatorChar.ToString(), "_");

            }
            return data.Trim();
        }

        /// <summary>
        /// With dirChar true a path is flattened into one name: every ':' and separator becomes
        /// '_', so "C:\In" gives "C__In" where the separator is '\'. With dirChar false the path is
        /// kept. A drive-style start keeps its first three characters as they are, and the tail is
        /// rewritten with its colons and separators kept, so "C:\In\a&lt;1&gt;" gives "C:\In\a(1)".
        /// Other paths with a separator get colons replaced but keep their separators.
        /// </summary>
        public static string MakeSaveable(string data, bool dirChar)
        {
            data = data.Trim();
            if (!dirChar && data.IndexOf(Path.DirectorySeparatorChar) != -1)
            {
                // Only data[1] is tested, so for "C:x\y" the kept prefix is "C:x".
                if (data.Length > 2 && data[1] == ':')
                {
                    string prefix = data.Substring(0, 3);
                    string rest = data.Length > 3 ? data.Substring(3) : string.Empty;
                    rest = MakeSaveable(rest, dirChar, false);
                    data = prefix + rest;
                }
                else
                {
                    data = MakeSaveable(data, dirChar, true);
                }
            }
            else
            {
                data = MakeSaveable(data, dirChar, true);
            }
            return data;

        }

        /// <summary>
        /// Returns the MIME-decoded name, with an extension appended when it seems to lack one. It
        /// sets type when the caller passed null, or in one case below when it is blank. A name
        /// already has an extension when its last '.' starts a suffix of at most 10 characters, dot
        /// included: "report.pdf" does, "a.verylongsuffix" (15) does not. A null contentType
        /// returns the name as is, with type "Unknown".
        /// </summary>
        public static string AddCommonExtensions(ref string type, string name, string contentType)
        {
            name = MIME_EncodingUtil.DecodeMime(name);

            int extentionStartIndex = name.LastIndexOf(".");
            bool hasAnExtensionInNameAlready = extentionStartIndex != -1 && ((name.Length - extentionStartIndex) <= 10);

            if (contentType == null)
            {
                log.Debug("Not able to figure out the content type of this attachment ['" + name +
                          "']. Should be sure that this file is being handled");

                if (type == null)
                {
                    type = "Unknown";
                }


                return name;
            }

            // Parameters are cut off, so "Application/PDF; name=x" becomes "application/pdf";
            // later comparisons lowercase the value again, which covers the case without ';'.
            int semiColon = contentType.IndexOf(";");
            if (semiColon != -1)
            {
                contentType = contentType.Substring(0, semiColon).ToLowerInvariant();
            }

            string ext = null;

            // The map wins over the switch below. A name without an extension returns here with
            // the map's extension, and type is left as passed, which is null when called from
            // MatchFileTypeAndReturn.
            MimeTypes.mimeTypeToExtensionMap.TryGetValue(contentType.ToLowerInvariant(), out ext);

            if (ext != null && !hasAnExtensionInNameAlready)
            {
                log.Debug("Matched the content type extension, applied: " + name + ext);
                return name + ext;
            }

            // The part before '/' becomes type, lowercased: "image/png" gives "image", and a value
            // without '/' gives "Unknown". A non-null type from the caller is kept.
            int slash = contentType.IndexOf("/");
            if (slash != -1 && type == null)
            {
                type = contentType.Substring(0, slash).ToLower();

            }
            else if (type == null)
            {
                type = "Unknown";
            }

            if (hasAnExtensionInNameAlready)
            {
                log.Debug("No match against contenttype. Leaving as is as it seems to have a considered file extension: " + name);
                // type can be blank here, for example for content type "/x", whose major part is
                // empty; the name's own suffix, such as ".pdf", is then used instead.
                if (extentionStartIndex != -1 && String.IsNullOrWhiteSpace(type))
                {
                    type = name.Substring(extentionStartIndex).ToLowerInvariant();
                }
                
                return name;
            }

            // Reached only when the name has no extension and the map had no entry, so this table
            // covers types the map lacks. A type found in neither leaves the name unchanged.
            switch (contentType.ToLowerInvariant())
            {
                case "image/bmp":
                    return name + ".bmp";
                case "image/jpeg":
                    return name + ".jpeg";
                case "image/tiff":
                    return name + ".tiff";
                case "application/msword":
                    return name + ".doc";
                case "application/vnd.openxmlformats-officedocument.wordprocessingml.document":
                    return name + ".docx";
                case "application/vnd.openxmlformats-officedocument.presentationml.presentation":
                    return name + ".pptx";
                case "application/pdf":
                case "applicaiton/pdf":
                    return name + ".pdf";
                case "text/rtf":
                    return name + ".rtf";
                case "application/octet-stream":
                    return name + ".dat";
                case "application/xml":
                    return name + ".xml";
                case "application/csv":
                case "text/csv":
                    return name + ".csv";
                case "application/zip":
                    return name + ".zip";
                case "application/x-rar-compressed":
                    return name + ".rar";
                case "application/vnd.ms-excel":
                case "application/vnd.msexcel":
                    return name + ".xls";
                case "application/vnd.ms-excel.sheet.macroenabled.12":
                    return name + ".xlsm";
                case "application/vnd.msexcel.sheet.12":
                    return name + ".xlsx";
                case "message/rfc822":
                    return name + ".eml";
                case "application/x-ole-storage":
                case "application/vnd.ms-outlook":
                    return name + ".msg";
                case "text/calendar":
                    return name + ".ics";
                case "application/ms-tnef":
                    return name + ".tnef";
                case "application/vnd.google-earth.kml+xml":
                    return name + ".kml";
                default:
                    try
                    {
                        string extension = null;
                        MimeTypes.mimeTypeToExtensionMap.TryGetValue(contentType.ToLowerInvariant(), out extension);

                        if (extension != null)
                        {
                            string nameWithExtension = name + extension;
                            return nameWithExtension;
                        }
                    }
                    catch (Exception e)
                    {
                        log.Warn("Unable to determine extention for mime type " + contentType.ToLowerInvariant(), e);
                    }
                    break;
            }

            log.Debug(
                            "No match against contenttype, leaving as is: " + name);
            return name;
        }

        /// <summary>
        /// Returns the possibly extended name when the attachment is wanted, null otherwise. Bits
        /// 0x1, 0x2, 0x4 and 0x8 of fileTypeEnum test type and name, 0x10 tests otherTypesList, and
        /// 0 accepts everything. Categories are tried in that order and the first hit returns.
        /// </summary>
        public static string MatchFileTypeAndReturn(string name, string contentType, MailAttachmentDownloaderApi.DownloadFileType fileTypeEnum, ICollection<string> otherTypesList)
        {
            log.Debug("Processing attachment '" + name + "' with Content Type " + contentType);

            // This check comes before the flags, so such parts are skipped even when fileTypeId is
            // 0.
            if (contentType != null && contentType.ToLowerInvariant().Contains("application/x-pkcs7"))
            {
                return null;
            }

            name = MIME_EncodingUtil.DecodeMime(name);

            string type = null;

            int fileTypeId = (int)fileTypeEnum;

            name = FileHelper.AddCommonExtensions(ref type, name, contentType);
            // type is still null when the map supplied the extension; the empty string keeps the
            // Contains calls below from throwing.
            type = type ?? string.Empty;
            var lowerCaseName = name.ToLowerInvariant();

            log.Debug("Applied Content Type '" + name + "', the determined type is '" + type + "'");

            if (fileTypeId == 0)
            {
                return name;
            }

            // Document
            if (((fileTypeId & 0x1) > 0))
            {
                if (type.Contains("application") ||
                    lowerCaseName.Contains(".doc") ||
                    lowerCaseName.Contains(".docx") ||
                    lowerCaseName.Contains(".pptx") ||
                    lowerCaseName.Contains(".pdf") ||
                    lowerCaseName.Contains(".ppt") ||
                    lowerCaseName.Contains(".rtf") ||
                    lowerCaseName.Contains(".docm") ||
                    lowerCaseName.Contains(".dotx") ||
                    lowerCaseName.Contains(".dotm") ||
                    lowerCaseName.Contains(".pptm") ||
                    lowerCaseName.Contains(".potx") ||
                    lowerCaseName.Contains(".ppsx") ||
                    lowerCaseName.Contains(".pub") ||
                    lowerCaseName.Contains(".potm")

                    )
                {
                    return name;
                }
            }

            // Image
            if ((fileTypeId & 0x2) > 0)
            {
                if (
                 type.Contains("image") ||
                 lowerCaseName.Contains(".bmp") ||
                 lowerCaseName.Contains(".jpg") ||
                 lowerCaseName.Contains(".jpeg") ||
                 lowerCaseName.Contains(".png") ||
                 lowerCaseName.Contains(".psd") ||
                 lowerCaseName.Contains(".gif") ||
                 lowerCaseName.Contains(".tiff") ||
                 lowerCaseName.Contains(".tif") ||
                 lowerCaseName.Contains(".jpg"))
                {
                    return name;
                }
            }

            // type holds only the part before '/', so the "spreadsheet" test needs a major type
            // containing that word; otherwise the name decides.
            if ((fileTypeId & 0x4) > 0)
            {
                // Spreadsheet
                if (
                    type.Contains("spreadsheet") ||
                    lowerCaseName.Contains(".ods") ||
                    lowerCaseName.Contains(".xlsm") ||
                    lowerCaseName.Contains(".xls") ||
                    lowerCaseName.Contains(".csv") ||
                    lowerCaseName.Contains(".xlt") ||
                    lowerCaseName.Contains(".xltx") ||
                    lowerCaseName.Contains(".xlsx") ||
                    lowerCaseName.Contains(".xltm") ||
                    lowerCaseName.Contains(".xlsb") ||
                    lowerCaseName.Contains(".xlam") ||
                    lowerCaseName.Contains(".ots") ||
                    lowerCaseName.Contains(".xlw"))
                {
                    return name;
                }
            }

            if ((fileTypeId & 0x8) > 0)
            {
                // Email
                if (
                    type.Contains("message") ||
                    lowerCaseName.Contains(".eml") ||
                    lowerCaseName.Contains(".emlx") ||
                    lowerCaseName.Contains(".ics") ||
                    lowerCaseName.Contains(".wdseml") ||
                    lowerCaseName.Contains(".dbx") ||
                    lowerCaseName.Contains(".msg") ||
                    lowerCaseName.Contains(".pst") ||
                    lowerCaseName.Contains(".ost") ||
                    lowerCaseName.Contains(".vcs") ||
                    lowerCaseName.Contains(".tnef") ||
                    lowerCaseName.Contains(".rgss") ||
                    lowerCaseName.Contains(".box") ||
                    lowerCaseName.Contains(".p7m") ||
                    lowerCaseName.Contains(".p7z")
                    )
                {
                    return name;
                }
            }

            // Entries are lowercased and matched as substrings of the name, and null entries are
            // skipped. The list must be non-null when this bit is set, because foreach over null
            // throws.
            if ((fileTypeId & 0x10) > 0)
            {
                foreach (var ext in otherTypesList)
                {
                    log.Debug("Trying against other file types: " + ext);

                    if (ext != null && lowerCaseName.Contains(ext.ToLowerInvariant()))
                    {
                        return name;
                    }
                }
            }

            log.Debug("No type match found for '" + name + "' with Content Type " + contentType);
            return null;
        }

        /// <summary>
        /// Copies the files at this level first, then, with copySubDirs, recurses into each
        /// subdirectory with the same flag. A missing source throws DirectoryNotFoundException
        /// before anything is created.
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // Read before the destination is created, so a destination made directly inside the
            // source is not in this list and is not copied into itself.
            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            DirectoryUtils.CreateDirectoryForPath(destDirName, "DirectoryCopy");

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // overwrite is false, so an existing file of the same name throws and leaves the
                // copy partly done.
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
    }
}
