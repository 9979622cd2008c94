/*
 * Helpers that check file existence and ensure a directory exists before files are written,
 * logging each step under a caller-supplied prefix. CreateDirectoryForFilename derives the folder
 * from a file path and delegates to CreateDirectoryForPath.
 */
using log4net;
using System;
using System.IO;

namespace MailAttachmentDownloader.Utils
{
    public static class DirectoryUtils
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DirectoryUtils));

        /// <summary>
        /// False for an empty path as well as a missing file.
        /// </summary>
        public static bool FileExists(String path)
        {
            return !String.IsNullOrEmpty(path) && File.Exists(path);
        }
        public static void CreateDirectoryForFilename(String bodyFilename, String logPrefix)
        {
            // A bare file name yields an empty directory name, which CreateDirectory rejects, so
            // the call ends in the wrapped exception below.
            CreateDirectoryForPath(Path.GetDirectoryName(bodyFilename), logPrefix);
        }

        public static void CreateDirectoryForPath(String dir, String logPrefix)
        {
            log.Debug(logPrefix + " - Directory: " + dir);
            if (!Directory.Exists(dir))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (Exception e)
                {
                    // The directory may appear despite the exception, for instance when created
                    // concurrently elsewhere, so only a still-missing directory is treated as
                    // failure.
                    if (!Directory.Exists(dir))
                    {
                        String msg = logPrefix + ": cannot create directory: " + dir + "; error: " + e.Message;
                        log.Warn(msg);
                        // The original exception is kept as the inner exception.
                        throw new Exception(msg, e);
                    }

                    log.Debug(logPrefix + ": an exception was thrown, but the directory has been created properly: " + dir + "; error: " + e.Message);
                }
            }
            log.Debug(logPrefix + " - Directory created  :" + dir);
        }

    }
}
