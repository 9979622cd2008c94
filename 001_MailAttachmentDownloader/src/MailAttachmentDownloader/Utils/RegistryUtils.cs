/*
 * Reads and writes registry values through Util. The shorter SetValue and GetValue overloads fill
 * in defaults and chain down to the longest one, which alone calls Util. The default subkey comes
 * from registrySubKey.Reveal(), and encryption defaults to on, as does creating a missing subkey
 * when writing. DeleteKey is the only member here that opens the registry directly.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace MailAttachmentDownloader.Utils
{
    public class RegistryUtils
    {
        public static string RUN_AT_STARTUP_SUBKEY;
        static ProtectedString registrySubKey;
        static ProtectedString encodingMethod;

        /// <summary>
        /// A static constructor runs before any static member is used, so both protected strings
        /// are set before the first Reveal call. RUN_AT_STARTUP_SUBKEY is only a path, and the hive
        /// is chosen by whoever opens it.
        /// </summary>
        static RegistryUtils()
        {
            RUN_AT_STARTUP_SUBKEY = @"Software\Microsoft\Windows\CurrentVersion\Run";

            string subKey = @"REGISTRY_SUBKEY_REPRESENTATION_PLACEHOLDER";
            registrySubKey.SetRepresentation(subKey);

            string enc = @"ENCODING_REPRESENTATION_PLACEHOLDER";
            encodingMethod.SetRepresentation(enc);
        }

        public static void SetValue(string keyName, string valueToSet)
        {
            SetValue(keyName, valueToSet, true);
        }

        /// <summary>
        /// SetValue(a, b, false) binds here, meaning the default subkey with encryption off, not
        /// the four-argument form whose bool is createSubKeyIfNotFound. Likewise, GetValue(a, b)
        /// binds to the subkey form, while GetValue(a, false) binds to the keyName form.
        /// </summary>
        public static void SetValue(string keyName, string valueToSet, bool useEncryption)
        {
            SetValue(registrySubKey.Reveal(), keyName, valueToSet, true, useEncryption);
        }

        public static void SetValue(string subKey, string keyName, string valueToSet, bool createSubKeyIfNotFound)
        {
            SetValue(subKey, keyName, valueToSet, createSubKeyIfNotFound, true);
        }

        public static void SetValue(string subKey, string keyName, string valueToSet, bool createSubKeyIfNotFound, bool useEncryption)
        {
            Util.SetValue(subKey, keyName, valueToSet, createSubKeyIfNotFound, useEncryption);
        }

        public static string GetValue(string keyName)
        {
            return GetValue(keyName, true);
        }

        public static string GetValue(string keyName, bool useEncryption)
        {
            return GetValue(registrySubKey.Reveal(), keyName, useEncryption);
        }

        public static string GetValue(string subKey, string keyName)
        {
            return GetValue(subKey, keyName, true);
        }

        public static string GetValue(string subKey, string keyName, bool useEncryption)
        {
            return Util.GetValue(subKey, keyName, useEncryption);
        }

        public static int SetIntValueIfGreater(string keyName, int compareValue)
        {
            return Util.SetIntValueIfGreater(keyName, compareValue);
        }

        public static int SetIntValueIfSmaller(string keyName, int compareValue)
        {
            return Util.SetIntValueIfSmaller(keyName, compareValue);
        }

        /// <summary>
        /// Deletes a value, not a subkey: the value keyName under the default subkey in
        /// HKEY_CURRENT_USER. A missing subkey returns early, and a missing value makes DeleteValue
        /// throw, which the catch absorbs.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA5122:PInvokesShouldNotBeSafeCriticalFxCopRule", Justification = "Registry key")]
        public static void DeleteKey(string keyName)
        {
            try
            {
                RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registrySubKey.Reveal(), true);
                {
                    if (rk == null)
                    {
                        return;
                    }

                    rk.DeleteValue(keyName);
                }
            }
            catch (Exception)
            {
                // don't care if we can't delete
            }
        }
    }
}
