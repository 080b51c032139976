using System;
using System.Linq;

namespace Aldator.Modules.Hosting.Simulation
{
    /// <summary>
    /// Enum describing the states an item can be in in a merge object.
    /// </summary>
    internal enum SimulationItemState
    {
        /// <summary>Item was created during the simulation and is not yet in storage.</summary>
        New,

        /// <summary>Item was retrieved from storage and no changes were applied.</summary>
        Retrieved,

        /// <summary>Item was retrieved from storage and has changes.</summary>
        Dirty,

        /// <summary>Item was removed.</summary>
        Removed,

        /// <summary>Item is missing from the service.</summary>
        MissingFromService,

        /// <summary>Item has been migrated away to a different storage consumer.</summary>
        MigratedAway
    }
}
