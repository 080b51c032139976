/*
 * Holds the outcome of one shared-data cache call: its key, a status, and a byte payload that
 * Value hands back only when the status is Found.
 */
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.Hosting;

internal class AldatorClientCacheResult : ICacheResult
{
    private byte[] _value;

    public AldatorClientCacheResult(string key, CacheOperationStatus status, byte[] value)
    {
        Key = key;
        Status = status;
        _value = value;
    }

    public string Key { get; }

    public CacheOperationStatus Status { get; }

    /// <summary>
    /// On NotFound this throws KeyNotFoundException, and on any other status
    /// InvalidOperationException, so callers must check Status before reading Value.
    /// </summary>
    public byte[] Value => Status switch
    {
        CacheOperationStatus.Found => this._value,
        CacheOperationStatus.NotFound => throw new KeyNotFoundException("The object was not found."),
        _ => throw new InvalidOperationException("Value is only returned from Get() operations.")
    };
}
