/*
 * Holds what is needed to act on a locked item: the data accessor tied to the lock and an optional
 * version number. Both fields are data contract members, so they are written out when the handle
 * is serialized. Only code inside the assembly can create the handle or read its values.
 */
using Sydavan.Client;
using System;
using System.Runtime.Serialization;
using System.Globalization;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// Distributed cache item lock handle
    /// </summary>
    [DataContract(Name = "DataCacheLockHandle", Namespace = "http://schemas.microsoft.com/velocity/namespace")]
    public class DataCacheLockHandle
    {
        [DataMember]
        private CustomDataAccessor _lckTicket;
        /// <summary>
        /// Nullable, so a handle can exist without a version.
        /// </summary>
        [DataMember]
        private Int32? _version;
        internal CustomDataAccessor LockHandle
        {
            get { return this._lckTicket; }
            set { this._lckTicket = value; }
        }

        internal Int32? Version
        {
            get { return this._version; }
            set { this._version = value; }
        }

        #region Construction
        
        internal DataCacheLockHandle(CustomDataAccessor lockHandle, Int32? version)
        {
            this._lckTicket = lockHandle;
            this._version = version;
        }
        #endregion Construction

        #region Override Object
        /// <summary>
        /// Returns a string for the data cache lock handle.
        /// </summary>
        /// <returns>Returns a string.</returns>
        public override String ToString()
        {
            // Formats as "version:ticket"; version 3 gives "3:" followed by the accessor's text,
            // and a null version leaves the part before the colon empty. A null accessor makes
            // this throw NullReferenceException.
            return String.Format(CultureInfo.CurrentCulture, "{0}:{1}", new Object[] { _version, _lckTicket.ToString() });
        }
        #endregion Override Object
    }
}
