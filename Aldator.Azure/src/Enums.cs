using System;
using System.ComponentModel.DataAnnotations;

namespace Aldator.Azure
{
    [Flags]
    public enum PromptOptions
    {
        /// <summary>
        /// Default behavior - prompt user if no cache is available
        /// </summary>
        None = 0,
        /// <summary>
        /// Prompt user to select Azure account explicitly
        /// </summary>
        SelectAccount = 1,
        /// <summary>
        /// Priorty over SelectAccount: if no user identifier is provided in call, forces user to login into Azure
        /// account, otherwise will login with mentioned account.
        /// </summary>
        ForceLogin = 2,
        Consent = 4,
        NoPrompt = 8,
        /// <summary>
        /// Default for some platforms; user will not be redirected to Azure to validate existing auth
        /// cookie.
        /// </summary>
        Never = 16,

        Create = 31
    }

    public enum AzureOperationType
    {
        LaunchNew = 0,
        UpdateServiceConfiguration = 1
    }

    public enum AzureRoleInstanceStatus
    {
        Deploying = 0,
        Rebooting = 1,
        Updating = 2,
        Upgrading = 3
    }

    public enum VMPublicIPUsage
    {
        [Display(Name="No Public IP")]
        DoNotUse = 0,
        
        [Display(Name = "Allocate New")]
        AllocateNew = 1,

        [Display(Name = "Allocate From PIPPrefix")]
        AllocateFromPIPPrefix = 2
    }

    public enum WindowsServerVersion
    {
        [Display(Name = "2016-Datacenter", Description = "Windows Server 2016 Datacenter")]
        WindowsServer2016Datacenter = 0,
        [Display(Name = "2019-Datacenter", Description = "Windows Server 2019 Datacenter")]
        WindowsServer2019Datacenter = 1,
        [Display(Name = "2022-Datacenter", Description = "Windows Server 2022 Datacenter")]
        WindowsServer2022Datacenter = 2,
        [Display(Name = "2025-Datacenter", Description = "Windows Server 2025 Datacenter")]
        WindowsServer2025Datacenter = 3
    }
}
