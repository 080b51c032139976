/*
 * Reports a value's length and copies the value into a BlobValue.
 */
using System.Runtime.CompilerServices;

namespace Sydavan.Client
{
    public interface IBlobValueWriter
    {
        int ValueLength { get; }

        void CopyTo(BlobValue blobValue);
    }
}
