/*
 * Holds a fixed set of two revoked entry strings and a public string value, all produced by ee.awh
 * when the class initialises.
 */
using System.Collections.Generic;

namespace AutoAttachmentDownloader
{
    public class LicenseRevokeManager
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(LicenseManager));

        private static readonly HashSet<string> revokedEntries = new HashSet<string>(new string[] { ee.awh(-1838825457), ee.awh(-1838825372) });

        public static readonly string MAD_FW_BP = ee.awh(-1838825379);
    }
}
