using System;
using Aldator.Client;

namespace Aldator.Modules.Hosting.Simulation
{
    /// <summary>
    /// Flags that can be applied to a simulation merge object.
    /// </summary>
    [Flags]
    public enum SimulationMergeObjectFlags : uint
    {
        /// <summary>No flags.</summary>
        None = 0,

        /// <summary>Stop has been requested via rules execution.</summary>
        StopRequested = 1,

        /// <summary>Instance is rekeying.</summary>
        Rekeying = 2
    }
}
