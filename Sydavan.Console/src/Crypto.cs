/*
 * Encrypts and decrypts strings in two matched pairs, each returning or accepting Base64 text
 * built from the UTF-16 bytes of the plaintext. The single-argument pair uses Windows DPAPI for
 * the current user with the shared entropy field. The keyed pair derives a Triple DES key from the
 * password with PBKDF2. Each decrypt works only on output of its own pair's encrypt. Null or empty
 * input returns null, and any exception is traced and also returns null, so callers cannot tell
 * failure from empty input.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Sydavan.Console
{
    public static class Crypto
    {
        public static string EncryptAndEncode(string plaintext)
        {
            if (string.IsNullOrEmpty(plaintext))
                return null;
            try {
                // The result can only be unprotected under the same Windows user account and with
                // the same entropy bytes.
                return Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(plaintext),
                                                                    _additionalEntropy,
                                                                    DataProtectionScope.CurrentUser));
            }
            catch (Exception ex) {
                Trace.WriteLine(ex.Message);
                return null;
            }
        }

        public static string DecodeAndDecrypt(string encryptedInput)
        {
            if (string.IsNullOrEmpty(encryptedInput))
                return null;
            try {
                // Invalid Base64, another user's data or different entropy throws here, which ends
                // in a null return.
                var decryptedBytes = ProtectedData.Unprotect(Convert.FromBase64String(encryptedInput),
                                                             _additionalEntropy,
                                                             DataProtectionScope.CurrentUser);
                return Encoding.Unicode.GetString(decryptedBytes);
            }
            catch (Exception ex) {
                Trace.WriteLine(ex.Message);
                return null;
            }
        }

        public static string EncryptAndEncode(string plaintext, string key)
        {
            if (string.IsNullOrEmpty(plaintext))
                return null;
            try {
                byte[] dataToProcess = Encoding.Unicode.GetBytes(plaintext);
                using (var tDES = new TripleDESCryptoServiceProvider())
                using (var keyBytes = new Rfc2898DeriveBytes(key, _saltLength, _iterations, HashAlgorithmName.SHA256)) {
                    // 24 bytes gives a three-key Triple DES key.
                    tDES.Key = keyBytes.GetBytes(_keyLength);
                    using (var trans = tDES.CreateEncryptor()) {
                        // The salt and the fresh IV go before the ciphertext, for DecodeAndDecrypt.
                        return Convert.ToBase64String(keyBytes.Salt.Concat(tDES.IV)
                                                                   .Concat(trans.TransformFinalBlock(dataToProcess,
                                                                                                     0,
                                                                                                     dataToProcess.Length))
                                                                   .ToArray());
                    }
                }
            }
            catch (Exception ex) {
                Trace.WriteLine(ex.Message);
                return null;
            }
        }

        public static string DecodeAndDecrypt(string encryptedInput, string key)
        {
            if (string.IsNullOrEmpty(encryptedInput))
                return null;
            try {
                byte[] encryptedData = Convert.FromBase64String(encryptedInput);
                using (var tDES = new TripleDESCryptoServiceProvider())
                using (var keyBytes = new Rfc2898DeriveBytes(key, encryptedData.Take(_saltLength).ToArray(), _iterations, HashAlgorithmName.SHA256)) {
                    tDES.Key = keyBytes.GetBytes(_keyLength);
                    // The IV is the 8 bytes after the salt, one Triple DES block.
                    tDES.IV = encryptedData.Skip(_saltLength).Take(_ivLength).ToArray();
                    using (var trans = tDES.CreateDecryptor()) {
                        // A wrong password usually fails the padding check and throws, so null is
                        // returned.
                        return Encoding.Unicode.GetString(trans.TransformFinalBlock(encryptedData,
                                                                                    _saltLength + _ivLength,
                                                                                    encryptedData.Length - _saltLength - _ivLength));
                    }
                }
            }
            catch (Exception ex) {
                Trace.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Shared by both DPAPI methods, so changing it makes strings protected earlier unreadable.
        /// </summary>
        private static byte[] _additionalEntropy = {0, 0, 0, 0, 0};
        /// <summary>
        /// These constants must match between encrypt and decrypt. Changing any of them breaks
        /// decoding of strings that already exist.
        /// </summary>
        private const int _saltLength = 16;
        private const int _keyLength = 24;
        private const int _ivLength = 8;
        private const int _iterations = 100000;
    }
}
