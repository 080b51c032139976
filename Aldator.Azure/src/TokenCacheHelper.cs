/*
 * Stores the MSAL token cache either in a file beside the assembly or in an in-memory stream.
 * Before-access and after-access handlers load and save the serialized MsalV3 bytes. The
 * FromFile/ToFile pair shares the file, and the FromStream/ToStream pair shares the stream.
 * GetTokenCache and SetTokenCache let callers export or seed the in-memory bytes, and ClearCache
 * empties them.
 */
using System.IO;
using System.Reflection;
using Microsoft.Identity.Client;

namespace Aldator.Azure
{
    public static class TokenCacheHelper
    {
        /// <summary>
        /// The file name is appended to the assembly file path with no separator, so
        /// C:\app\Aldator.Azure.dll gives C:\app\Aldator.Azure.dllmsal_token_cache.txt.
        /// </summary>
        public static string CacheFilePath = Assembly.GetExecutingAssembly().Location + "msal_token_cache.txt";
        private static readonly object _syncLock = new object();
        private static MemoryStream _cacheStream = new MemoryStream();

        public static void BeforeAccessNotification_FromFile(TokenCacheNotificationArgs args)
        {
            lock (_syncLock)
            {
                // A missing file passes null, which leaves the cache empty.
                args.TokenCache.DeserializeMsalV3(File.Exists(CacheFilePath) ? File.ReadAllBytes(CacheFilePath) : null);
            }
        }

        public static void AfterAccessNotification_ToFile(TokenCacheNotificationArgs args)
        {
            // The file is written only when MSAL reports that the cache changed, which avoids a
            // write on every token lookup.
            if (args.HasStateChanged)
            {
                lock (_syncLock)
                {
                    File.WriteAllBytes(CacheFilePath, args.TokenCache.SerializeMsalV3());
                }
            }
        }

        public static void BeforeAccessNotification_FromStream(TokenCacheNotificationArgs args)
        {
            lock (_syncLock)
            {
                if (_cacheStream.Length > 0)
                {
                    byte[] data = new byte[_cacheStream.Length];
                    // The stream is rewound first, because an earlier read leaves its position at
                    // the end.
                    _cacheStream.Position = 0;
                    _cacheStream.Read(data, 0, (int)(_cacheStream.Length));
                    args.TokenCache.DeserializeMsalV3(data);
                }
                else
                    args.TokenCache.DeserializeMsalV3(null);
            }
        }

        public static void AfterAccessNotification_ToStream(TokenCacheNotificationArgs args)
        {
            if (args.HasStateChanged)
            {
                lock (_syncLock)
                {
                    byte[] data = args.TokenCache.SerializeMsalV3();
                    // The old stream is replaced rather than overwritten, so the stream's length
                    // always matches the newest serialized cache.
                    _cacheStream.Dispose();
                    _cacheStream = new MemoryStream(data);
                }
            }
        }

        public static void ClearCache()
        {
            lock (_syncLock)
            {
                _cacheStream.Dispose();
                _cacheStream = new MemoryStream();
            }
        }

        public static byte[] GetTokenCache()
        {
            // Returns null rather than an empty array when nothing is cached.
            if (_cacheStream == null || (_cacheStream != null && _cacheStream.Length == 0)) return null;
            else
            {
                lock (_syncLock)
                {
                    byte[] data = new byte[_cacheStream.Length];
                    _cacheStream.Position = 0;
                    _cacheStream.Read(data, 0, (int)(_cacheStream.Length));
                    return data;
                }
            }
        }

        public static void SetTokenCache(byte[] bytes)
        {
            // Null or empty input leaves the cache unchanged. Use ClearCache to empty it.
            if (bytes == null || bytes.Length == 0)
                return;

            lock (_syncLock)
            {
                _cacheStream.Dispose();
                _cacheStream = new MemoryStream(bytes);
            }
        }

        public static bool IsTokenCacheEmpty()
        {
            lock (_syncLock)
            {
                return (_cacheStream == null || (_cacheStream != null && _cacheStream.Length == 0));
            }
        }
    }
}
