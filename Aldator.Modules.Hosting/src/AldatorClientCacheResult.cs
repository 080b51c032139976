/*
 * Outcome of a shared-data operation: the key, the status and, for successful gets only, the value
 * bytes.
 */
using Aldator.Modules.DigitalTwin.Abstractions;
using System;
using System.Collections.Generic;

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
	public byte[] Value
	{
		get
		{
			// Reading Value is tied to the status: it throws KeyNotFoundException after a missed
			// get and InvalidOperationException after clear, put or remove.
			return Status switch
			{
				CacheOperationStatus.ObjectRetrieved => _value,
				CacheOperationStatus.NotFound => throw new KeyNotFoundException("The object was not found."),
				_ => throw new InvalidOperationException("Value is only returned from Get() operations."),
			};
		}
	}
}
