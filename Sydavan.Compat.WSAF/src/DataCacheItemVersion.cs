using Sydavan;
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// Distributed cache item version object
    /// </summary>
    [Serializable]
    [DataContract(Name="DataCacheItemVersion")]
    public class DataCacheItemVersion : IComparable<DataCacheItemVersion>
    {
        #region Variables

        [DataMember]
        private Int32 _internalVersion;

        #endregion Variables
        #region Interface

        /// <summary>
        /// CompareTo. Takes a DataCacheItemVersion and returns an value indicating
        /// whether that version is less than, greater than or equal
        /// to the current DataCacheItemVersion.
        /// </summary>
        /// <param name="other">DataCacheItemVersion to compare against.</param>
        /// <returns>Returns -1 if less than, 0 if equal and 1 if greater than the current value.</returns>
        public Int32 CompareTo(DataCacheItemVersion other)
        {
            // handle null
            if (Object.Equals(other, null))
                return 1;

            if (Utils.SYDAVAN_OBJ_VER_LT((uint)this.InternalVersion, (uint)other.InternalVersion))
                return -1;
            else if (this.InternalVersion == other.InternalVersion)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj">Object to compare against.</param>
        /// <returns>Returns true if the versions are equivalent.</returns>
        public override bool Equals(Object obj)
        {
            if (Object.Equals(obj, null))
            {
                return false;
            }
            else
            {
                return ((DataCacheItemVersion)obj)._internalVersion == this._internalVersion;
            }
        }

        /// <summary>
        /// Returns a hashcode for the version
        /// </summary>
        /// <returns>Returns a hashcode</returns>
        public override Int32 GetHashCode()
        {
            return this._internalVersion.GetHashCode();
        }

        #endregion Interface

        #region Internal

        internal static Boolean IsEmpty(DataCacheItemVersion version)
        {
            if (version == null)
                return true;

            return (version._internalVersion == 0);
        }

        /// <summary>
        /// Equality check.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="right">Right value.</param>
        /// <returns></returns>
        public static bool operator ==(DataCacheItemVersion left, DataCacheItemVersion right)
        {
            if (Object.Equals(left, null) && Object.Equals(right, null))
            {
                return true;
            }
            else if (Object.Equals(left, null))
            {
                return false;
            }
            else
            {
                return left.Equals(right);
            }
        }

        /// <summary>
        /// Greater than check.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="right">Right value.</param>
        /// <returns></returns>
        public static bool operator >(DataCacheItemVersion left, DataCacheItemVersion right)
        {
            if (Object.Equals(left, null) && Object.Equals(right, null))
            {
                return false;
            }
            else if (Object.Equals(left, null))
            {
                return false;
            }
            else
            {
                return left.CompareTo(right) > 0;
            }
        }

        /// <summary>
        /// Inequality check.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="right">Right value.</param>
        /// <returns></returns>
        public static bool operator !=(DataCacheItemVersion left, DataCacheItemVersion right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Less than check.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="right">Right value.</param>
        /// <returns></returns>
        public static bool operator <(DataCacheItemVersion left, DataCacheItemVersion right)
        {
            if (Object.Equals(left, null) && Object.Equals(right, null))
            {
                return false;
            }
            else if (Object.Equals(left, null))
            {
                return true;
            }
            else
            {
                return left.CompareTo(right) < 0;
            }
        }

        /// <summary>
        /// Returns a string for this object.
        /// </summary>
        /// <returns>Returns a string.</returns>
        public override String ToString()
        {
            return String.Format(CultureInfo.CurrentCulture, "Version:{0}", new object[] { this._internalVersion });
        }
        #endregion Internal
        
        #region Internal variables
        
        internal Int32 InternalVersion
        {
            get { return this._internalVersion; }
            set { this._internalVersion = value; }
        }

        internal Int32 Size
        {
            get { return 4; }
        }

        #endregion Internal variables

        #region Construction
        internal DataCacheItemVersion(Int32 internalVersion)
        {
            this._internalVersion = internalVersion;
        }
        #endregion Construction
    }
}
