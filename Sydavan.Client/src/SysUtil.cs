using System;

namespace Sydavan.Client
{
    /// <summary>
    /// A collection of system utility methods.
    /// </summary>
    ///
    /// <remarks>
    /// These methods are useful for dealing with states or modes that are encoded bitwise
    /// in a word, e.g. holding either a small integer and some modes, or several modes.
    /// </remarks>
    ///
    /// <notes>
    /// <para>
    /// The methods implement shortcuts for operations on ints and uints.
    /// </para>
    /// </notes>
    ///
    public class SysUtil
    {
        /// <summary>
        /// Returns a Boolean indicating whether any mode defined in the mask is set in the
        /// object specified by the first argument.
        /// </summary>
        /// <param name="val">
        /// is the object in which the mode is sought
        /// </param>
        /// <param name="bitmask">
        /// is the mode ("mask") sought
        /// </param>
        /// <returns>
        /// a Boolean indicating if any mode defined in the mask is set in the object specified by the first argument
        /// </returns>
        public static bool BitIsSet<T>(T val, T bitmask) where T : Enum
        {
            Type fieldType = Enum.GetUnderlyingType(typeof(T));
            if (fieldType == typeof(uint))
            {
                return ((uint)(object)val & (uint)(object)bitmask) != 0;
            }
            if (fieldType == typeof(int))
            {
                return ((int)(object)val & (int)(object)bitmask) != 0;
            }
            return (Convert.ToUInt64(bitmask) & Convert.ToUInt64(val)) != 0;
        }

        /// <summary>
        /// Returns a Boolean indicating whether any mode defined in the mask is set in the
        /// object specified by the first argument.
        /// </summary>
        /// <param name="val">
        /// is the object in which the mode is sought
        /// </param>
        /// <param name="bitmask">
        /// is the mode ("mask") sought
        /// </param>
        /// <returns>
        /// a Boolean indicating if any mode defined in the mask is set in the object specified by the first argument
        /// </returns>
        public static bool BitIsSet(int val, int bitmask)
        {
            return (val & bitmask) != 0;
        }
        /// <summary>
        /// Returns a Boolean indicating whether any mode defined in the mask is set in the
        /// object specified by the first argument.
        /// </summary>
        /// <param name="val">
        /// is the object in which the mode is sought
        /// </param>
        /// <param name="bitmask">
        /// is the mode ("mask") sought
        /// </param>
        /// <returns>
        /// a Boolean indicating if any mode defined in the mask is set in the object specified by the first argument
        /// </returns>
        public static bool BitIsSet(uint val, uint bitmask)
        {
            return (val & bitmask) != 0;
        }

        /// <summary>
        /// Returns a Boolean indicating whether no mode defined in the mask is set in the
        /// object specified by the first argument.  Equivalent to !BitIsSet(val,bitmask).
        /// </summary>
        /// <param name="val">
        /// is the object in which the mode is sought
        /// </param>
        /// <param name="bitmask">
        /// is the mode ("mask") sought
        /// </param>
        /// <returns>
        /// a Boolean indicating if no mode defined in the mask is set in the object specified by the first argument
        /// </returns>
        public static bool BitIsClear<T>(T val, T bitmask) where T : Enum
        {
            Type fieldType = Enum.GetUnderlyingType(typeof(T));
            if (fieldType == typeof(uint))
            {
                return ((uint)(object)val & (uint)(object)bitmask) == 0;
            }
            if (fieldType == typeof(int))
            {
                return ((int)(object)val & (int)(object)bitmask) == 0;
            }
            return (Convert.ToUInt64(bitmask) & Convert.ToUInt64(val)) == 0;
        }
        /// <summary>
        /// Returns a Boolean indicating whether no mode defined in the mask is set in the
        /// object specified by the first argument.  Equivalent to !BitIsSet(val,bitmask).
        /// </summary>
        /// <param name="val">
        /// is the object in which the mode is sought
        /// </param>
        /// <param name="bitmask">
        /// is the mode ("mask") sought
        /// </param>
        /// <returns>
        /// a Boolean indicating if no mode defined in the mask is set in the object specified by the first argument
        /// </returns>
        public static bool BitIsClear(int val, int bitmask)
        {
            return (val & (int)bitmask) == 0;
        }
        /// <summary>
        /// Returns a Boolean indicating whether no mode defined in the mask is set in the
        /// object specified by the first argument.  Equivalent to !BitIsSet(val,bitmask).
        /// </summary>
        /// <param name="val">
        /// is the object in which the mode is sought
        /// </param>
        /// <param name="bitmask">
        /// is the mode ("mask") sought
        /// </param>
        /// <returns>
        /// a Boolean indicating if no mode defined in the mask is set in the object specified by the first argument
        /// </returns>
        public static bool BitIsClear(uint val, uint bitmask)
        {
            return (val & (uint)bitmask) == 0;
        }

        #region Sequnce number comparison

        /// <summary>
        /// Tests if a sequence number is less than another, where sequence numbers may overflow.
        /// </summary>
        /// <param name="a">is the first sequence number</param>
        /// <param name="b">is the second sequence number</param>
        /// <param name="max">is the value at which sequence numbers wrap around</param>
        /// <param name="win">is the window within which the numbers are compared</param>
        /// <returns>a Boolean indicating whether a precedes b</returns>
        public static bool SeqNoLt(int a, int b, int max, int win)
        {
            return ((((a) < (b)) && ((b) - (a) < ((int)(win)))) ||
                    (((b) < (a)) && ((b) - (a) + ((int)(max)) < ((int)(win)))));

        }


        #endregion Sequnce number comparison
    }
}
