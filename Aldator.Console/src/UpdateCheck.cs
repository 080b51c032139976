/*
 * Enumerations describing an update check: its outcome, how often it runs, and whether only
 * maintenance releases or all updates matter.
 */
using System;

namespace Aldator.Console
{
    public enum ProductVersionStatus
    {
        UpToDate,
        UpdateAvailable,
        ErrorDuringCheck
    }

    public enum UpdateCheckFrequency
    {
        EveryTime,
        Daily,
        Weekly,
        Monthly,
        Never,
        Unconfigured
    }

    public enum UpdateInterest
    {
        AllUpdates,
        MaintenanceReleasesOnly
    }
}
