/*
 * Holds the PDF security settings for an action, keeping each password only in encrypted form in a
 * private field and decrypting it on every read. The user and decrypt passwords turn a blank or
 * whitespace value into null, so reading them back gives null rather than an empty string.
 */
using System;
using System.Collections.Generic;
using log4net;

using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Utils;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class SecurityInfo
    {
        /// <summary>
        /// Encrypted text of each password, or null when none is set; the properties below encrypt
        /// on write and decrypt on read.
        /// </summary>
        private string m_decryptPwd;
        private string m_encryptUserPwd;
        private string m_encryptOwnerPwd;

        public SecurityInfo() { }

        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public static List<string> GetPdfCryptoAlgorithms()
        {
            return new List<string>();
        }

        public bool PdfRemoveCertificate { get; set; }
        public bool EncryptionEnabled { get; set; }
        public string EncryptUserPassword {
            get
            {
                // A null field gives null without calling the decryptor. Otherwise the text is
                // decrypted with the shared key each time it is read.
                if (m_encryptUserPwd != null) { return EncryptionUtils.DecryptStringAES(m_encryptUserPwd, EncryptionUtils._ss); }
                return null;

            }
            set
            {
                // Blank input clears the password instead of encrypting it.
                if (string.IsNullOrWhiteSpace(value))
                {
                    m_encryptUserPwd = null;
                }
                else
                {
                    m_encryptUserPwd = EncryptionUtils.EncryptStringAES(value, EncryptionUtils._ss);
                }
            }
        }
        public string EncryptOwnerPassword {
            get { return EncryptionUtils.DecryptStringAES(m_encryptOwnerPwd, EncryptionUtils._ss); }
            set { m_encryptOwnerPwd = EncryptionUtils.EncryptStringAES(value, EncryptionUtils._ss); }
        }
        public string EncryptAlgo { get; set; }
        public string DecryptPassword {
            get
            {
                if (m_decryptPwd != null) { return EncryptionUtils.DecryptStringAES(m_decryptPwd, EncryptionUtils._ss); }
                return null;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    m_decryptPwd = null;
                }
                else
                {
                    m_decryptPwd = EncryptionUtils.EncryptStringAES(value, EncryptionUtils._ss);
                }
            }
        }

        public bool RemoveRestrictions { get; set; }
    }
}
