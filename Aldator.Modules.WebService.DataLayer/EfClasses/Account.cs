/*
 * Accounts and organizations are linked many-to-many through AccountOrganization rows, each
 * holding one account's invitation and role in one organization, while Organization also owns the
 * deployments. DataContext keys each link on the account and organization ids, so a pair can
 * appear only once.
 */
namespace Aldator.Modules.WebService.DataLayer.EfClasses
{
    public class Account
    {
        public int AccountId { get; set; }
        public string? AccountName { get; set; }
        public string? DisplayName { get; set; }
        public ICollection<AccountOrganization> AccountOrganizations { get; set; } = new List<AccountOrganization>();
    }

    public class AccountOrganization
    {
        public int AccountId { get; set; }
        public int OrganizationId { get; set; }
        public string? InvitationCode { get; set; }
        public InvitationStatus InvitationStatus { get; set; }
        public DateTime? InviteSent { get; set; }
        public MembershipRole MembershipRole { get; set; }
        public Account Account { get; set; } = null!;
        public Organization Organization { get; set; } = null!;
    }

    public class Organization
    {
        public int OrganizationId { get; set; }
        /// <summary>
        /// Mapped as a required column, since null! only quiets the compiler, so OrgName must be
        /// set before saving; DataContext also makes it unique.
        /// </summary>
        public string OrgName { get; set; } = null!;
        public string? ExternalId { get; set; }
        public ActivationStatus ActivationStatus { get; set; }
        public OrgType OrgType { get; set; }
        public AccountTier ResourceTier { get; set; }
        public string? OpenAIKey { get; set; }
        public string? EsriKey { get; set; }
        public ICollection<Deployment> Deployments { get; set; } = new List<Deployment>();
        public ICollection<AccountOrganization> OrganizationAccounts { get; set; } = new List<AccountOrganization>();
    }
}
