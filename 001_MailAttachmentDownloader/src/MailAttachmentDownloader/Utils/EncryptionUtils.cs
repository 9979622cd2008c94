/*
 * Turns a password into a base64 string and back with AES, deriving the same key from the secret
 * and the fixed salt each time. Aes.Create supplies a fresh random IV for each encryption, and
 * that IV is stored ahead of the cipher text, so decryption needs only the string and the same
 * secret.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MailAttachmentDownloader.Utils
{
    /// <summary>
    /// Encrypts stored passwords with AES; the key is derived from a shared secret.
    /// </summary>
    public static class EncryptionUtils
    {
        /// <summary>
        /// The shared secret the program's stored passwords are encrypted with.
        /// </summary>
        public static readonly string _ss = "MailAttachmentDownloader.StoredSecret";

        private static readonly byte[] s_salt = Encoding.ASCII.GetBytes("MADsalt.2015");

        /// <summary>
        /// Returns base64 of the IV's length, the IV and the cipher text.
        /// </summary>
        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException("plainText");
            using (var aes = CreateAes(sharedSecret))
            using (var output = new MemoryStream())
            {
                // The layout is four bytes of IV length, then the IV, then the cipher text; with
                // AES's 16-byte IV, the first 20 bytes are header.
                output.Write(BitConverter.GetBytes(aes.IV.Length), 0, sizeof(int));
                output.Write(aes.IV, 0, aes.IV.Length);
                // The writer and crypto stream are closed before ToArray so that the final padded
                // block gets written; closing them also closes output, but MemoryStream.ToArray
                // still works after close.
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                using (var writer = new StreamWriter(crypto))
                    writer.Write(plainText);
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException("cipherText");
            using (var aes = CreateAes(sharedSecret))
            using (var input = new MemoryStream(Convert.FromBase64String(cipherText)))
            {
                var length = new byte[sizeof(int)];
                input.Read(length, 0, length.Length);
                // The length read from the header sizes the IV buffer, and the rest of the stream
                // is the cipher text.
                var iv = new byte[BitConverter.ToInt32(length, 0)];
                input.Read(iv, 0, iv.Length);
                aes.IV = iv;
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto))
                    return reader.ReadToEnd();
            }
        }

        private static Aes CreateAes(string sharedSecret)
        {
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException("sharedSecret");
            var aes = Aes.Create();
            using (var key = new Rfc2898DeriveBytes(sharedSecret, s_salt))
                aes.Key = key.GetBytes(aes.KeySize / 8);
            return aes;
        }
    }
}
