/*
 * Prepares a settings file that still contains the old type name find. The file is first copied to
 * a .bak beside it, overwriting any earlier backup. ByteUtils.ReplaceInBinaryFile is then given a
 * fresh temp path as its last argument, and that temp path is returned for loading.
 */
using System;
using System.IO;
using System.Linq;

namespace MailAttachmentDownloader.Utils
{
    public static class SettingMigrationUtil
    {
        static readonly string find = @"MailAttachmentDownloaderConfigNamespace.Settings.SettIngs";
        static readonly string replace = @"MailAttachmentDownloaderConfigNamespace.Settings.SettIngs2";

        public static string LoadMigratedSettings(string fileName)
        {
            // A missing file, text without find, or any exception returns the path unchanged,
            // since fileName is reassigned only after the replacement call returns.
            if (File.Exists(fileName))
            {
                try
                {
                    string contents = File.ReadAllText(fileName);

                    if (contents.Contains(find))
                    {
                        File.Copy(fileName, fileName + ".bak", true);

                        string temp = Path.GetTempFileName();
                        ByteUtils.ReplaceInBinaryFile(fileName, find, replace, temp);

                        fileName = temp;
                    }
                }
                catch (Exception)
                {
                    // the original file is used when migration fails
                }
            }
            return fileName;
        }
    }
}
