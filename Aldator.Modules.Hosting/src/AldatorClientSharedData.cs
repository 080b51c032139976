/*
 * Adapts a string-keyed byte-array cache to the ISharedData interface that instance code uses for
 * shared data. Each method awaits the matching cache call and translates its server result into a
 * AldatorClientCacheResult status. Any result outside the expected set throws a plain Exception
 * that names that result.
 */
using Aldator.Client;
using Aldator.Modules.DigitalTwin.Abstractions;
using System;
using System.Threading.Tasks;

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
		return new AldatorClientCacheResult(null, CacheOperationStatus.CacheCleared, null);
	}

	public async Task<ICacheResult> GetAsync(string key)
	{
		var res = await _cache.ReadAsync(key);

		// Only Retrieved carries bytes; NotFound yields a KeyNotFound result whose Value getter
		// throws.
		return res.Result switch
		{
			ServerResult.Retrieved => new AldatorClientCacheResult(key, CacheOperationStatus.ObjectRetrieved, res.Value),
			ServerResult.NotFound => new AldatorClientCacheResult(key, CacheOperationStatus.NotFound, null),
			_ => throw new Exception($"Unexpected server result {res.Result} returned from service during Get operation.")
		};
	}

	public async Task<ICacheResult> PutAsync(string key, byte[] value)
	{
		var res = await _cache.AddOrUpdateAsync(key, value);

		// Both a new key and an overwritten key report UpdateSuccess, so callers cannot tell the
		// two apart.
		return res.Result switch
		{
			ServerResult.Added or ServerResult.Updated => new AldatorClientCacheResult(key, CacheOperationStatus.ObjectPut, null),
			_ => throw new Exception($"Unexpected server result {res.Result} returned from service during Put operation.")
		};
	}

	public async Task<ICacheResult> RemoveAsync(string key)
	{
		var res = await _cache.RemoveAsync(key);

		// Removing an absent key also counts as success, so repeated removes don't fail.
		return res.Result switch
		{
			ServerResult.Removed or ServerResult.NotFound => new AldatorClientCacheResult(key, CacheOperationStatus.ObjectRemoved, null),
			_ => throw new Exception($"Unexpected server result {res.Result} returned from service during Remove operation.")
		};
	}
}
