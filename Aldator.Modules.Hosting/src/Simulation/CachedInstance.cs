/*
 * Tracks a cached simulation instance. The non-generic base lets callers hold instances of any
 * digital twin type, with the id, run state, stop request and next timestep. The generic subclass
 * holds the twin and checkpoints through its model registration.
 */
using System.Threading.Tasks;
using Aldator.Modules.Abstractions;
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.Hosting.Simulation;

internal abstract class CachedInstance
{
	public required string InstanceId { get; init; }
	public abstract ulong NextScheduledTimestep { get; set; }
	public required ModelRegistration ModelRegistration { get; init; }
	public SimulationItemState State { get; set; }
	public bool StopRequested { get; set; }

	public abstract Task CheckpointAsync();
}

internal class CachedInstance<TDigtalTwin> : CachedInstance
	where TDigtalTwin : DigitalTwinBase<TDigtalTwin>, new()
{
	public required TDigtalTwin Instance { get; set; }

	public override Task CheckpointAsync()
	{
		return ModelRegistration.CheckpointAsync(this);
	}

	public override ulong NextScheduledTimestep
	{
		// The timestep is not stored separately but reads and writes the twin's
		// NextSimulationTimeUnixMsec, so a change through either path is seen by both.
		get => Instance.NextSimulationTimeUnixMsec;
		set => Instance.NextSimulationTimeUnixMsec = value;
	}
}
