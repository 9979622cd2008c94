using System;
using System.Globalization;
using Microsoft.Win32;

namespace MailAttachmentDownloader.Utils
{
    /// <summary>
    /// Registry values of the current user (encrypted on request) and the install date kept there.
    /// </summary>
    public static class Util
    {
        private const string INSTALL_DATE_SUFFIX = "InstallDate";
        private const int MAX_COUNTDOWN_SECONDS = 30;

        public static void SetValue(string subKey, string keyName, string valueToSet, bool createSubKeyIfNotFound, bool useEncryption)
        {
            using (RegistryKey key = createSubKeyIfNotFound ? Registry.CurrentUser.CreateSubKey(subKey) : Registry.CurrentUser.OpenSubKey(subKey, true))
            {
                if (key == null)
                    return;
                key.SetValue(keyName, useEncryption ? EncryptionUtils.EncryptStringAES(valueToSet, EncryptionUtils._ss) : valueToSet);
            }
        }

        /// <summary>
        /// Null when the key or value is missing.
        /// </summary>
        public static string GetValue(string subKey, string keyName, bool useEncryption)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey))
            {
                string value = key == null ? null : key.GetValue(keyName) as string;
                return value == null || !useEncryption ? value : EncryptionUtils.DecryptStringAES(value, EncryptionUtils._ss);
            }
        }

        /// <summary>
        /// Stores compareValue when it is greater than the stored number (or none is stored) and
        /// returns the number now stored.
        /// </summary>
        public static int SetIntValueIfGreater(string keyName, int compareValue)
        {
            return SetIntValueIf(keyName, compareValue, (stored, value) => value > stored);
        }

        public static int SetIntValueIfSmaller(string keyName, int compareValue)
        {
            return SetIntValueIf(keyName, compareValue, (stored, value) => value < stored);
        }

        private static int SetIntValueIf(string keyName, int compareValue, Func<int, int, bool> replace)
        {
            int stored;
            if (int.TryParse(RegistryUtils.GetValue(keyName), out stored) && !replace(stored, compareValue))
                return stored;
            RegistryUtils.SetValue(keyName, compareValue.ToString(CultureInfo.InvariantCulture));
            return compareValue;
        }

        /// <summary>
        /// The date the product first ran on this machine for this user, recorded on that first
        /// call.
        /// </summary>
        public static DateTime GetInstalledDate(string productName)
        {
            string keyName = productName + INSTALL_DATE_SUFFIX;
            DateTime installed;
            if (DateTime.TryParse(RegistryUtils.GetValue(keyName), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out installed))
                return installed;
            installed = DateTime.Now;
            RegistryUtils.SetValue(keyName, installed.ToString("o", CultureInfo.InvariantCulture));
            return installed;
        }

        public static DateTime GetAppInstalledDate(string productNameToCheck)
        {
            return GetInstalledDate(productNameToCheck);
        }

        /// <summary>
        /// Seconds an unlicensed start waits: one more for each run, up to a limit.
        /// </summary>
        public static int GetCountDownSeconds(bool isExchange, bool isWindowsServer, int runCount, string productName)
        {
            return Math.Min(Math.Max(runCount, 0), MAX_COUNTDOWN_SECONDS);
        }
    }
}
