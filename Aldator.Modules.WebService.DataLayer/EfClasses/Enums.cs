using System.Runtime.Serialization;

namespace Aldator.Modules.WebService.DataLayer.EfClasses
{
    /// <summary>Account level of service.</summary>
    public enum AccountTier { Evaluation, Premium }

    /// <summary>Whether an account or organization may use the service.</summary>
    public enum ActivationStatus { Hold, Active, Approved }

    /// <summary>Role of an account within an organization.</summary>
    public enum MembershipRole { Member, Administrator, OrganizationOwner }

    /// <summary>State of an invitation to join an organization.</summary>
    public enum InvitationStatus { Pending, Accepted }

    /// <summary>A personal organization belongs to one account; a shared one has members.</summary>
    public enum OrgType { Personal, Shared }

    /// <summary>Kind of a stored deployment resource; map icons are stored without a type, so they are 0.</summary>
    public enum ResourceType { MapIcon, Connection }

    /// <summary>Kind of a file stored with a module.</summary>
    public enum ResourceFileType { Module, Twin, InstanceCsv, MachineLearningAlgorithm }

    /// <summary>State of a module in the web service's database. Asked of an upload, Stored keeps it undeployed; a deployed module is Deployed.</summary>
    public enum ModuleStatus { Added, Stored, Deployed }

    /// <summary>Runtime a module package targets.</summary>
    public enum TargetRuntime { DotNet }

    /// <summary>State of a data connection.</summary>
    public enum ConnectionStatus
    {
        [EnumMember(Value = "Disabled")] Disabled,
        [EnumMember(Value = "Deployed")] Deployed
    }
}

namespace Aldator.Modules.WebService.DataLayer.EfClasses
{
    /// <summary>What a user asks of a deployment's simulation.</summary>
    public enum SimulationCommand { Start, Pause, Resume, Stop }

    /// <summary>State of a deployment's simulation (Simulation.Status).</summary>
    public enum SimulationStatus { Stopped, Running, Paused }
}
