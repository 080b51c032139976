using System;
using System.Collections.Concurrent;
using System.Diagnostics;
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
                using (var mD5Cryp = new MD5CryptoServiceProvider()) {
                    tDES.Key = mD5Cryp.ComputeHash(Encoding.Unicode.GetBytes(key));
                    tDES.IV = _IV;
                    using (var trans = tDES.CreateEncryptor()) {
                        return Convert.ToBase64String(trans.TransformFinalBlock(dataToProcess,
                                                                                0,
                                                                                dataToProcess.Length));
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
                using (var tDES = new TripleDESCryptoServiceProvider())
                using (var mD5Cryp = new MD5CryptoServiceProvider()) {
                    tDES.Key = mD5Cryp.ComputeHash(Encoding.Unicode.GetBytes(key));
                    tDES.IV = _IV;
                    byte[] encryptedData = Convert.FromBase64String(encryptedInput);
                    using (var trans = tDES.CreateDecryptor()) {
                        return Encoding.Unicode.GetString(trans.TransformFinalBlock(encryptedData,
                                                                                    0,
                                                                                    encryptedData.Length));
                    }
                }
            }
            catch (Exception ex) {
                Trace.WriteLine(ex.Message);
                return null;
            }
        }

        private static byte[] _additionalEntropy = {0, 0, 0, 0, 0};
        private static byte[] _IV = {0, 0, 0, 0, 0, 0, 0, 0};
    }
}
