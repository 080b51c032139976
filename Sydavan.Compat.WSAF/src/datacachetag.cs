/*
 * Wraps a tag string with a hash that is stored alongside it, and both are serialized as data
 * members. Equality compares the tag text ordinally with the other object's ToString. GetHashCode
 * returns the stored hash and never recomputes it.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// Cache tag.
    /// </summary>
    [Serializable]
    [DataContract(Name="DataCacheTag")]
    public class DataCacheTag
    {
        /// <summary>
        /// Seed.
        /// </summary>
        private const UInt32 seed = 0;

        [DataMember] 
        private string _tag;

        /// <summary>
        /// Set once at construction and never recomputed from _tag.
        /// </summary>
        [DataMember] 
        private Int32  _hash;

        internal Int32 Length
        {
            get { return this._tag.Length; }
        }

        /// <summary>
        /// DataCacheTag.
        /// </summary>
        /// <param name="tag">Tag.</param>
        public DataCacheTag(string tag)
        {
            _tag = tag;
            // Hashes the UTF-8 bytes of the tag; a null tag makes GetBytes throw
            // ArgumentNullException.
            _hash = (Int32)Hash.GetHash(Encoding.UTF8.GetBytes(_tag));
        }

        /// <summary>
        /// Stores the hash as given; it agrees with tags built by the public constructor only when
        /// the caller passes the value Hash.GetHash would give for the same text.
        /// </summary>
        internal DataCacheTag(string tag, Int32 hash)
        {
            _tag = tag;
            _hash = hash;
        }

        /// <summary>
        /// Override Equals
        /// </summary>
        /// <param name="obj">Object obj.</param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Compares against obj.ToString(), so a plain string with the same text also counts as
            // equal; new DataCacheTag("red").Equals("red") is true, and case matters because the
            // comparison is ordinal.
            return this._tag.Equals(obj.ToString(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Override GetHashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return this._hash;
        }

        /// <summary>
        /// Override ToString
        /// </summary>
        /// <returns>The tag.</returns>
        public override string ToString()
        {
            return _tag;
        }
    }
}
