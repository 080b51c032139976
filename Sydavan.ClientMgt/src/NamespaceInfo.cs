using System;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Describes an application namespace and, optionally, its statistics.
    /// </summary>
    public class NamespaceInfo
    {
        /// <summary>
        /// Constructs a NamespaceInfo from a native descriptor
        /// </summary>
        /// <param name="descr">Native application name descriptor</param>
        /// <param name="hasStats">true if the descriptor carries statistics</param>
        public NamespaceInfo(CLIMGT_APPNAME_DESCR_EXT descr, bool hasStats)
        {
            _hasStats = hasStats;
            if (descr.app_name_len == 0)
                _name = null;
            else
                _name = descr.app_name.Substring(0, (int)descr.app_name_len);

            // Named maps do not report statistics
            if (_name != null && _name.StartsWith("__SYDAVAN_NAMEDMAP_"))
            {
                _isNamedMap = true;
                _hasStats = false;
            }
            else
            {
                _isNamedMap = false;
            }

            _appId = descr.app_id;
            if (_hasStats)
            {
                _objCount = descr.count;
                _minSize = descr.min;
                _maxSize = descr.max;
                _totalSize = descr.bytes;
            }
            else
            {
                _objCount = 0;
                _minSize = 0;
                _maxSize = 0;
                _totalSize = 0;
            }
        }

        /// <summary>
        /// Name of the namespace, or null if unnamed
        /// </summary>
        public string Name { get { return _name; } }

        /// <summary>
        /// Application ID of the namespace
        /// </summary>
        public uint AppId { get { return _appId; } }

        /// <summary>
        /// Number of objects in the namespace
        /// </summary>
        public uint ObjectCount { get { return _objCount; } }

        /// <summary>
        /// Size of the smallest object
        /// </summary>
        public uint MinObjSize { get { return _minSize; } }

        /// <summary>
        /// Size of the largest object
        /// </summary>
        public uint MaxObjSize { get { return _maxSize; } }

        /// <summary>
        /// Total size of all objects in bytes
        /// </summary>
        public ulong SizeInBytes { get { return _totalSize; } }

        /// <summary>
        /// Indicates whether statistics are available
        /// </summary>
        public bool HasStats { get { return _hasStats; } }

        /// <summary>
        /// Indicates whether the namespace is a named map
        /// </summary>
        public bool IsNamedMap { get { return _isNamedMap; } }

        private uint _appId;
        private bool _hasStats;
        private bool _isNamedMap;
        private uint _maxSize;
        private uint _minSize;
        private string _name;
        private uint _objCount;
        private ulong _totalSize;
    }
}
