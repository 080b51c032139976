using System.Text;

namespace Aldator.Modules.Common;

/// <summary>The status a module returns from a single-object invoke (SMI).</summary>
public enum SmiResponseStatus
{
    Success,
    UnknownOperation,
    AppLogicError,
    ObjectNotFound,
    CacheAccessError,
    MessageProcessingError,
    ObjectAlreadyExists
}

/// <summary>
/// The argument of a single-object invoke: the object's key and the caller's bytes. On the wire:
/// the key's UTF-8 length and bytes, then the payload's length (-1 for none) and bytes.
/// </summary>
public class SmiRequestPayload
{
    public string StringKey { get; set; } = string.Empty;

    public byte[]? Payload { get; set; }

    public byte[] ToBytes()
    {
        using var ms = new MemoryStream();
        using (var writer = new BinaryWriter(ms))
        {
            var key = Encoding.UTF8.GetBytes(StringKey ?? string.Empty);
            writer.Write(key.Length);
            writer.Write(key);
            SmiWire.WriteBytes(writer, Payload);
        }
        return ms.ToArray();
    }

    public static SmiRequestPayload ParseSmiRequestPayload(byte[] bytes)
    {
        ArgumentNullException.ThrowIfNull(bytes);
        using var reader = new BinaryReader(new MemoryStream(bytes));
        var key = Encoding.UTF8.GetString(SmiWire.ReadBytes(reader) ?? throw new InvalidDataException("The SMI request has no key."));
        return new SmiRequestPayload { StringKey = key, Payload = SmiWire.ReadBytes(reader) };
    }
}

/// <summary>The answer of a single-object invoke: the status as an int32, then the payload's length (-1 for none) and bytes.</summary>
public class SmiResponsePayload
{
    public SmiResponseStatus ResponseStatus { get; set; }

    public byte[]? Payload { get; set; }

    public byte[] ToBytes()
    {
        using var ms = new MemoryStream();
        using (var writer = new BinaryWriter(ms))
        {
            writer.Write((int)ResponseStatus);
            SmiWire.WriteBytes(writer, Payload);
        }
        return ms.ToArray();
    }

    public static SmiResponsePayload ParseSmiResponsePayload(byte[] bytes)
    {
        ArgumentNullException.ThrowIfNull(bytes);
        using var reader = new BinaryReader(new MemoryStream(bytes));
        var status = (SmiResponseStatus)reader.ReadInt32();
        return new SmiResponsePayload { ResponseStatus = status, Payload = SmiWire.ReadBytes(reader) };
    }
}

internal static class SmiWire
{
    internal static void WriteBytes(BinaryWriter writer, byte[]? bytes)
    {
        writer.Write(bytes?.Length ?? -1);
        if (bytes != null)
        {
            writer.Write(bytes);
        }
    }

    internal static byte[]? ReadBytes(BinaryReader reader)
    {
        int length = reader.ReadInt32();
        if (length < 0)
        {
            return null;
        }
        var bytes = reader.ReadBytes(length);
        if (bytes.Length != length)
        {
            throw new InvalidDataException("The SMI payload is shorter than its length says.");
        }
        return bytes;
    }
}
