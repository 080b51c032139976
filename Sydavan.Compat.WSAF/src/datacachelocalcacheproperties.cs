/*
 * Holds local-cache settings that cannot change once the object is built, since no property has a
 * setter. The parameterless constructor gives a disabled instance with every value at its default.
 * The three-argument constructor checks the count and the timeout and marks the instance enabled.
 */
using System;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// Distributed cache local cache parameters.
    /// </summary>
    public class DataCacheLocalCacheProperties
    {
        #region Variables

        /// <summary>
        /// True only when the instance was built by the validating constructor.
        /// </summary>
        private bool _isEnabled;
        private Int64 _objectCount;
        private TimeSpan _defaultTimeout;
        private DataCacheLocalCacheInvalidationPolicy _invalidationPolicy;

        #endregion Variables

        /// <summary>
        /// DataCacheLocalCacheProperties
        /// </summary>
        public DataCacheLocalCacheProperties() {  }

        /// <summary>
        /// DefaultTimeout
        /// </summary>
        public TimeSpan DefaultTimeout
        {
            get { return _defaultTimeout; }
        }

        /// <summary>
        /// InvalidationPolicy
        /// </summary>
        public DataCacheLocalCacheInvalidationPolicy InvalidationPolicy
        {
            get { return _invalidationPolicy; }
        }

        /// <summary>
        /// IsEnabled
        /// </summary>
        public Boolean IsEnabled
        {
            get { return _isEnabled; }
        }

        /// <summary>
        /// ObjectCount
        /// </summary>
        public Int64 ObjectCount
        {
            get { return _objectCount; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="objectCount">objectCount.</param>
        /// <param name="defaultTimeout">defaultTimeout.</param>
        /// <param name="invalidationPolicy">invalidationPolicy.</param>
        public DataCacheLocalCacheProperties(Int64 objectCount, TimeSpan defaultTimeout, DataCacheLocalCacheInvalidationPolicy invalidationPolicy)
        {
            // Zero counts as invalid: objectCount 0 throws, while 1 is accepted.
            if (objectCount <= 0)
            {
                throw new ArgumentException("The objectCount parameter should be a positive value.");
            }

            // The timeout must be strictly positive; TimeSpan.Zero or any negative span throws.
            if (defaultTimeout.CompareTo(TimeSpan.Zero) <= 0)
            {
                throw new ArgumentException("The defaultTimeout parameter should be more than a zero.");
            }

            // Fields are assigned only after both checks pass, so no enabled instance holds a
            // non-positive count or timeout; invalidationPolicy is stored without any check.
            this._isEnabled = true;
            this._objectCount = objectCount;
            this._defaultTimeout = defaultTimeout;
            this._invalidationPolicy = invalidationPolicy;
        }
    }
}
