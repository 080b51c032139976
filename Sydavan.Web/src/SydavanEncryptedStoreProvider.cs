/*
 * Encrypts session state on its way into the store and decrypts it on the way out, adding AES-256
 * in CBC mode on top of the base provider's serializer. A static constructor derives one key from
 * the configured password and salt, and every instance shares it. Serialize lets the base class
 * produce plain bytes, then writes a fresh 16-byte IV followed by the ciphertext. Deserialize
 * reads that IV back, decrypts the rest and hands the plain bytes to the base class, falling back
 * to a new empty session when decryption fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Configuration;
using System.IO;
using System.Web.SessionState;
using System.Web;

namespace Sydavan.Web
{
    /// <summary>
    /// This storeprovider adds encryption to the standard AldaTor storeprovider. It is a drop in replacement.
    /// </summary>
    public class SydavanEncryptedStoreProvider : SydavanStoreProvider
    {
        /// <summary>
        /// 32 bytes gives a 256-bit AES key.
        /// </summary>
        private const int AES_KEY_LENGTH_BYTES = 32;
        private static byte[] s_secretKey; // the encryption key
        private static RNGCryptoServiceProvider s_rng; // random number generator used to create IV's

        /// <summary>
        /// Runs once, before first use. A configuration exception thrown here surfaces as a
        /// TypeInitializationException, and no instance can be created until the section is present
        /// and has a password.
        /// </summary>
        static SydavanEncryptedStoreProvider()
        {
            s_rng = new RNGCryptoServiceProvider();

            // Read the preshared encryption key
            var section = ConfigurationManager.GetSection(SydavanEncryptedStoreProviderSection.ConfigSectionName) as SydavanEncryptedStoreProviderSection;
            if (section == null)
            {
                throw new ConfigurationErrorsException("The config file does not contain a section named '" + SydavanEncryptedStoreProviderSection.ConfigSectionName + "'.");
            }

            var password = section.Password;
            var salt = section.Salt;

            if (string.IsNullOrWhiteSpace(password))
            {
                throw new ConfigurationErrorsException(
                    "The '" + SydavanEncryptedStoreProviderSection.ConfigSectionName + "' config section does not have a password attribute set.");
            }

            // Generate the encryption key from the pre-shared password.
            using (var key = new Rfc2898DeriveBytes(password, BitConverter.GetBytes(salt)))
            {
                // The ulong salt becomes exactly 8 bytes in machine byte order, the minimum
                // Rfc2898DeriveBytes accepts. The same password and salt always yield the same
                // key, so every server sharing the store needs identical settings to read the
                // others' sessions.
                s_secretKey = key.GetBytes(AES_KEY_LENGTH_BYTES);
            }
        }

        public SydavanEncryptedStoreProvider() : base()
        {
        }

        /// <summary>
        /// Serialize the session to the stream given, performing encryption using the encryption key.
        /// </summary>
        protected override void Serialize(SessionStateStoreData item, Stream stream)
        {
            // Let the base class first serialize the session into a memory stream.
            var ms = new MemoryStream();
            base.Serialize(item, ms);

            // Generate the initialization vector and write it into the stream.
            // The initialization vector is public, but prevents an attacker
            // from being able to work out any common header data that might be
            // present in the data between encrypted sessions.
            var iv = GenerateRandomBytes(16);
            // The stored layout is the 16-byte IV followed by the ciphertext, and Deserialize
            // relies on the IV coming first.
            stream.Write(iv, 0, iv.Length);

            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = s_secretKey;
                aes.IV = iv;

                // Everything below will be performed on the stream.
                var cs = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write);

                // Write the serialized session data into the encryption stream.
                ms.Position = 0;
                ms.CopyTo(cs);

                // FlushFinalBlock writes the last PKCS7-padded block, without which the tail of
                // the data is missing. Padding always adds 1 to 16 bytes: 100 plaintext bytes
                // become 112, and so do 96, so the stored size is 16 plus that rounded-up length.
                cs.FlushFinalBlock();
            }
        }

        /// <summary>
        /// Deserialize the stream given into a session, performing decryption first using the encryption key. If decryption fails then a new session will be created.
        /// </summary>
        protected override SessionStateStoreData Deserialize(HttpContext context, Stream stream)
        {
            // Read the initialization vector (always starts at the beginning).
            var iv = new byte[16];
            // The CryptoStream below continues from the current position, just past the IV.
            stream.Read(iv, 0, 16);
           
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = s_secretKey;
                aes.IV = iv;

                // Everything below will be performed on the stream.
                var cs = new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read);

                // Read and decrypt the session data from the stream.
                try
                {
                    // Let the base class go and deserialize the decrypted session from a memory stream.
                    var ms = new MemoryStream();
                    cs.CopyTo(ms);
                    ms.Position = 0;
                    // Only CryptographicException is caught below, so a failure inside the base
                    // deserializer still propagates.
                    return base.Deserialize(context, ms);
                }
                catch (CryptographicException e)
                {
                    if (traceLevel.TraceWarning && !traceLevel.TraceVerbose)
                    {
                        Log("Error decrypting session: " + e.Message);
                    }
                    else if (traceLevel.TraceVerbose)
                    {
                        Log("Error decrypting session: " + e.ToString());
                    }
                    // A wrong key or corrupted data normally shows up as a padding error. The
                    // caller then gets a new session with the default timeout instead of an
                    // exception.
                    return CreateNewStoreData(context, GetDefaultTimeout()); // return a new session store
                }
            }
        }

        private static byte[] GenerateRandomBytes(int length)
        {
            var bytes = new byte[length];
            // One static generator serves all instances, so each session write gets its own random
            // IV.
            s_rng.GetBytes(bytes);
            return bytes;
        }

    }
}
