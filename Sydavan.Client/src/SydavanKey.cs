using System;



namespace Sydavan.Client
{
    /// <summary>
    /// Provides support for interacting with native SydavanObjKey structures.  A SydavanObjKey structure is needed to
    /// identify any data item held by the State Server.
    /// </summary>
    ///
    public class SydavanKey
    {
        /// <summary>
        /// Sets all fields of the SydavanObjKey structure to 0
        /// </summary>
        ///
        /// <param name="key">
        /// is the SydavanObjKey structure
        /// </param>
        ///
        public static unsafe void SetNull(SydavanObjKey key)
        {
            SYDAVAN_OBJKEY* ptr = (ObjKeyStructBase)key;
            *(int*)ptr = 0;
            *(long*)((byte*)ptr + 24) = 0L;
            *(long*)((byte*)ptr + 32) = 0L;
            *(sbyte*)((byte*)ptr + 4) = 0;
            *(sbyte*)((byte*)ptr + 5) = 0;
            *(short*)((byte*)ptr + 6) = 0;
            *(long*)((byte*)ptr + 8) = 0L;
            *(long*)((byte*)ptr + 16) = 0L;
        }

        /// <summary>
        /// Determines if a SydavanObjKey structure is NULL by looking at certain fields within the structure
        /// </summary>
        /// <param name="key">
        /// is the SydavanObjKey structure
        /// </param>
        /// <returns>
        /// a Boolean indicating whether the provided SydavanObjKey structure is NULL
        /// </returns>
        ///
        public static unsafe bool IsNull(SydavanObjKey key)
        {
            SYDAVAN_OBJKEY* ptr = (ObjKeyStructBase)key;
            return (*(int*)ptr == 0) && (*(long*)((byte*)ptr + 24) == 0L) && (*(long*)((byte*)ptr + 32) == 0L) && (*(long*)((byte*)ptr + 8) == 0L) && (*(long*)((byte*)ptr + 16) == 0L) && (*(sbyte*)((byte*)ptr + 4) == 0);
        }

        /// <summary>
        /// Determines if two SydavanObjKey structures are equal based on a few of their fields
        /// </summary>
        /// <param name="k1">
        /// is the first SydavanObjKey structure
        /// </param>
        /// <param name="k2">
        /// is the second SydavanObjKey structure
        /// </param>
        /// <returns>
        /// a Boolean indicating whether the two SydavanObjKey structures are equal
        /// </returns>
        ///
        public static unsafe bool ObjkeyIsEq(SydavanObjKey k1, SydavanObjKey k2)
        {
            if ((SYDAVAN_OBJKEY*)(ObjKeyStructBase)k1 == null)
            {
                return (SYDAVAN_OBJKEY*)(ObjKeyStructBase)k2 == null;
            }
            if ((SYDAVAN_OBJKEY*)(ObjKeyStructBase)k2 == null)
            {
                return false;
            }
            SYDAVAN_OBJKEY* ptr;
            SYDAVAN_OBJKEY* ptr2 = (ObjKeyStructBase)k2;
            ptr = (ObjKeyStructBase)k1;
            return (*(int*)ptr == *(int*)ptr2) && (*(long*)((byte*)ptr + 24) == *(long*)((byte*)ptr2 + 24)) && (*(long*)((byte*)ptr + 32) == *(long*)((byte*)ptr2 + 32) && ((((*(sbyte*)((byte*)ptr + 4) & 2) == 0) && ((*(sbyte*)((byte*)ptr2 + 4) & 2) == 0)) || (((*(sbyte*)((byte*)ptr + 4) & 2) != 0) && ((*(sbyte*)((byte*)ptr2 + 4) & 2) != 0) && (*(long*)((byte*)ptr + 8) == *(long*)((byte*)ptr2 + 8)) && (*(long*)((byte*)ptr + 16) == *(long*)((byte*)ptr2 + 16)))));
        }

        /// <summary>
        /// Initializes the fields of a SydavanObjKey structure for use by the .NET client.
        /// </summary>
        /// <param name="key">
        /// is the SydavanObjKey structure
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// if key does not refer to a native SydavanObjKey structure
        /// </exception>
        ///
        public static unsafe void ObjkeySetDotnetDelegates(SydavanObjKey key)
        {
            if ((SYDAVAN_OBJKEY*)(ObjKeyStructBase)key == null)
            {
                throw new ArgumentNullException("key");
            }
            SYDAVAN_OBJKEY* ptr = (ObjKeyStructBase)key;
            *(int*)ptr = 805306368;
            *(int*)((byte*)ptr + 24) = -1111680743;
            *(int*)((byte*)ptr + 28) = 1;
            *(long*)((byte*)ptr + 32) = 0L;
            *(sbyte*)((byte*)ptr + 4) = 0;
            *(short*)((byte*)ptr + 6) = 0;
            *(sbyte*)((byte*)ptr + 5) = 0;
            *(long*)((byte*)ptr + 8) = 0L;
            *(long*)((byte*)ptr + 16) = 0L;
        }
    }
}
