using System;
using System.Globalization;

namespace Sydavan.Console
{
    public static class IFormattableExtensions
    {
        /// <summary>
        ///     Returns the current value as a string using the <see cref="CultureInfo.InvariantCulture" />.
        /// </summary>
        /// <typeparam name="TValue">The type of just the value argument that implements <see cref="IFormattable" />.</typeparam>
        /// <param name="value">
        ///     The <see cref="IFormattable" /> struct which automatically gets this extension method when the
        ///     <see cref="IFormattableExtensions" /> class is included in another class that uses it.
        /// </param>
        /// <returns>The formatted value as a string.</returns>
        /// <remarks>
        ///     This method is very helpful in that you do not have to explicitly cast <c>value</c> to something like
        ///     <see cref="IFormattable" /> in order to call the <see cref="IFormattable.ToString(string,IFormatProvider)" />
        ///     method.
        /// </remarks>
        public static string ToStringInvariant<TValue>(this TValue value)
            where TValue : struct, IFormattable => value.ToString(null, CultureInfo.InvariantCulture);

        /// <summary>
        ///     Returns the value as a string using the specified format in the <see cref="CultureInfo.InvariantCulture" />.
        /// </summary>
        /// <typeparam name="TValue">The type of just the value argument that implements <see cref="IFormattable" />.</typeparam>
        /// <param name="value">
        ///     The <see cref="IFormattable" /> struct which automatically gets this extension method when the
        ///     <see cref="IFormattableExtensions" /> class is included in another class that uses it.
        /// </param>
        /// <param name="format">The format string.</param>
        /// <returns>The formatted value as a string.</returns>
        /// <remarks>
        ///     This method is very helpful in that you do not have to explicitly cast <c>value</c> to something like
        ///     <see cref="IFormattable" /> in order to call the <see cref="IFormattable.ToString(string,IFormatProvider)" />
        ///     method.
        /// </remarks>
        public static string ToStringInvariant<TValue>(this TValue value, string format)
            where TValue : struct, IFormattable => value.ToString(format, CultureInfo.InvariantCulture);

        /// <summary>
        ///     Returns the current instance as a string using the <see cref="CultureInfo.InvariantCulture" />.
        /// </summary>
        /// <param name="value">
        ///     The <see cref="IFormattable" /> instance which automatically gets this extension method when the
        ///     <see cref="IFormattableExtensions" /> class is included in another class that uses it.
        /// </param>
        /// <returns>The formatted value as a string.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="value" /> does not have a value.</exception>
        /// <remarks>
        ///     This method is very helpful in that you do not have to explicitly cast the <paramref name="value" /> parameter
        ///     to something like <see cref="IFormattable" /> in order to call the
        ///     <see cref="IFormattable.ToString(string,IFormatProvider)" /> method.
        /// </remarks>
        public static string ToStringInvariant(this IFormattable value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            return value.ToString(null, CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///     Returns the value as a string using the specified format in the <see cref="CultureInfo.InvariantCulture" />.
        /// </summary>
        /// <param name="value">
        ///     The <see cref="IFormattable" /> instance which automatically gets this extension method when the
        ///     <see cref="IFormattableExtensions" /> class is included in another class that uses it.
        /// </param>
        /// <param name="format">The format string.</param>
        /// <returns>The formatted value as a string.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="value" /> does not have a value.</exception>
        /// <remarks>
        ///     This method is very helpful in that you do not have to explicitly cast the <paramref name="value" /> parameter
        ///     to something like <see cref="IFormattable" /> in order to call the
        ///     <see cref="IFormattable.ToString(string,IFormatProvider)" /> method.
        /// </remarks>
        public static string ToStringInvariant(this IFormattable value, string format)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///     Returns a string of the value or <see cref="string.Empty" /> if the value is <c>null</c>.
        /// </summary>
        /// <typeparam name="TValue">The type of just the value argument that implements <see cref="IFormattable" />.</typeparam>
        /// <param name="value">
        ///     The <see cref="Nullable{T}" /> struct which automatically gets this extension method when the
        ///     <see cref="IFormattableExtensions" /> class is included in another class that uses it.
        /// </param>
        /// <returns>The formatted value as a string.</returns>
        /// <remarks>
        ///     This method is very helpful in that you do not have to explicitly cast <c>value</c> to a
        ///     <see cref="Nullable{T}" /> in order to call the <see cref="Nullable{T}.ToString()" /> method.
        /// </remarks>
        public static string ToStringInvariant<TValue>(this TValue? value)
            where TValue : struct, IFormattable
        {
            if (!value.HasValue)
                return string.Empty;
            return value.Value.ToStringInvariant();
        }

        /// <summary>
        ///     Returns a string of the value using the specified format in the <see cref="CultureInfo.InvariantCulture" /> or
        ///     <see cref="string.Empty" /> if the value is <c>null</c>.
        /// </summary>
        /// <typeparam name="TValue">The type of just the value argument that implements <see cref="IFormattable" />.</typeparam>
        /// <param name="value">
        ///     The <see cref="Nullable{T}" /> struct which automatically gets this extension method when the
        ///     <see cref="IFormattableExtensions" /> class is included in another class that uses it.
        /// </param>
        /// <param name="format">The format string.</param>
        /// <returns>The formatted value as a string.</returns>
        /// <remarks>
        ///     This method is very helpful in that you do not have to explicitly cast <c>value</c> to a
        ///     <see cref="Nullable{T}" /> in order to call the <see cref="Nullable{T}.ToString()" /> method.
        /// </remarks>
        public static string ToStringInvariant<TValue>(this TValue? value, string format)
            where TValue : struct, IFormattable
        {
            if (!value.HasValue)
                return string.Empty;
            return value.Value.ToStringInvariant(format);
        }
    }
}
