/*
 * Identifies a simulation instance by app id and instance id, with a 32-bit hash that, unlike
 * string.GetHashCode, is the same across processes.
 */
namespace Aldator.Modules.Hosting.Simulation;

internal readonly record struct InstanceKey(uint AppId, string InstanceId)
{
	public uint GetStableHash()
	{
		const uint FnvPrime = 16777619;
		uint hash = 2166136261;

		// Uses FNV-1 order, multiplying before XOR, and the arithmetic wraps in the default
		// unchecked context.
		hash = (hash * FnvPrime) ^ AppId;

		foreach (char c in InstanceId)
		{
			hash = (hash * FnvPrime) ^ c;
		}

		return hash;
	}
}
