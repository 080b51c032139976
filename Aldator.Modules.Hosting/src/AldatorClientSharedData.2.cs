/*
 * Adapts an Aldator client cache of string keys and byte values to the ISharedData interface. Each
 * method awaits one cache call and turns the server result into an AldatorClientCacheResult with
 * the matching status. Any server result outside the expected set raises a general Exception that
 * names the result and the operation.
 */
using Aldator.Client;
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.Hosting;

internal class AldatorClientSharedData : ISharedData
{
    private Cache<string, byte[]> _cache;

    public AldatorClientSharedData(Cache<string, byte[]> cache)
    {
        _cache = cache;    
    }

    public async Task<ICacheResult> ClearAsync()
    {
        await _cache.ClearAsync();

        // A Cleared result carries a null key and a null value, so only its Status means anything.
        return new AldatorClientCacheResult(null, CacheOperationStatus.Cleared, null);
    }

    public async Task<ICacheResult> GetAsync(string key)
    {
        var ret = await _cache.ReadAsync(key);
        return ret.Result switch
        {
            ServerResult.Retrieved => new AldatorClientCacheResult(key, CacheOperationStatus.Found, ret.Value),
            ServerResult.NotFound => new AldatorClientCacheResult(key, CacheOperationStatus.NotFound, null),
            _ => throw new Exception("Unexpected server result " + ret.Result + " returned from service during Get operation.")
        };
    }

    public async Task<ICacheResult> PutAsync(string key, byte[] value)
    {
        var ret = await _cache.AddOrUpdateAsync(key, value);
        if (ret.Result == ServerResult.Added || ret.Result == ServerResult.Updated)
        {
            // Added and Updated both map to Set, and the result holds no value, so reading Value
            // on it throws.
            return new AldatorClientCacheResult(key, CacheOperationStatus.Set, null);
        }
        else
        {
            throw new Exception("Unexpected server result " + ret.Result + " returned from service during Put operation.");
        }
    }

    public async Task<ICacheResult> RemoveAsync(string key)
    {
        var ret = await _cache.RemoveAsync(key);
        // A missing key counts as removed, so removing the same key twice reports Removed both
        // times.
        if (ret.Result == ServerResult.NotFound || ret.Result == ServerResult.Removed)
        {
            return new AldatorClientCacheResult(key, CacheOperationStatus.Removed, null);
        }
        else
        {
            throw new Exception("Unexpected server result " + ret.Result + " returned from service during Remove operation.");
        }
    }
}
