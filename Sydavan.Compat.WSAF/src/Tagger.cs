/*
 * Delegate shapes for custom serialization to and from a stream.
 */
namespace Sydavan.Compat.WSAF
{
    internal delegate object Deserializer(System.IO.Stream stream);
    internal delegate void Serializer(System.IO.Stream stream, object obj);
}
