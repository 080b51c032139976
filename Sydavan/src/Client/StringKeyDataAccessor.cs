using System;
namespace Sydavan.Client
{
    /// <summary>
    /// DataAccessor class that uses String types for Keys.
    /// </summary>
    internal class StringKeyDataAccessor : DataAccessor
    {
        /// <summary>
        /// Generate internal key for SYDAVAN for specified string key within application namespace 0 (ASP.NET OutProc namespace).
        /// </summary>
        /// <param name="key">String key to use.</param>
        /// <param name="lockWhenReading">True, if reading this from cache should aquire a write lock to prevent other writes.</param>
        internal StringKeyDataAccessor(string key, bool lockWhenReading) : base(GenerateKey(key), lockWhenReading) {}
        /// <summary>
        /// Generate internal key for SYDAVAN fro specified string key within the specified application namespace.
        /// </summary>
        /// <param name="key">String key to use.</param>
        /// <param name="appId">Applciation Namespace to use for this key.</param>
        /// <param name="lockWhenReading">True, if reading this from cache should aquire a write lock to prevent other writes.</param>
        internal StringKeyDataAccessor(string key, uint appId, bool lockWhenReading) : base(GenerateKey(key, appId), lockWhenReading) {}
        /// <summary>
        /// Generate key for default namespace (ASP.NET OutProc)
        /// </summary>
        private static StateServerKey GenerateKey(string key) {
            return ApplicationNamespace.DefaultNamespace.CreateKey(key);
        }
        internal static StateServerKey GenerateKey(string key, uint appId) {
            ApplicationNamespace ns = ApplicationNamespace.GetNamespaceFor(appId);
            return ns.CreateKey(key);
        }
    }
}
