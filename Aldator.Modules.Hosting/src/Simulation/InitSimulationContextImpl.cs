/*
 * Gives simulation initialization code the per-model and global shared-data stores passed in at
 * construction.
 */
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.Hosting.Simulation;

internal class InitSimulationContextImpl : InitSimulationContext
{
	private readonly ISharedData _sharedModelData;
	private readonly ISharedData _sharedGlobalData;

	public InitSimulationContextImpl(ISharedData sharedModelData, ISharedData sharedGlobalData)
	{
		_sharedModelData = sharedModelData;
		_sharedGlobalData = sharedGlobalData;
	}

	public override ISharedData SharedModelData => _sharedModelData;
	public override ISharedData SharedGlobalData => _sharedGlobalData;
}
