/*
 * Exposes an array of T by index, as raw bytes, and by length.
 */
using System;

namespace Sydavan.Client
{
    public interface IArrayAccessor<T>
    {
        T this[int index] { get; set; }

        Byte[] AsBytes { get; set; }

        int Length { get; }
    }
}
