using System;

namespace Aldator.Modules.Hosting
{
    /// <summary>
    /// Enum describing the kind of <see cref="DigitalTwinModel"/>.
    /// </summary>
    internal enum DigitalTwinModelKind
    {
        /// <summary>Real-time model.</summary>
        RealTime,

        /// <summary>Simulation model.</summary>
        Simulation
    }
}
