/*
 * Looks up and creates accounts over the EF Core DataContext. An account reaches organizations
 * through AccountOrganization membership rows, and one private rule picks its default
 * organization: the accepted membership with the lowest OrganizationId. GetAccountDetails and
 * GetDefaultOrganization load the memberships with their organizations in a single query, then
 * apply that rule; IsActive builds on GetAccountDetails. AddNewAccount creates the account, its
 * membership and, when needed, an organization with one deployment, then saves them all in one
 * SaveChanges call.
 */
using System.Data;
using System.Security.Authentication;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Deployment;
using Microsoft.EntityFrameworkCore;

namespace Aldator.Modules.WebService.ServiceLayer.Account
{
    /// <summary>An account as the API shows it; tier and status are those of the account's default organization.</summary>
    public class AccountDetails
    {
        public string Name { get; set; } = null!;
        public string? DisplayName { get; set; }
        public AccountTier ResourceTier { get; set; }
        public ActivationStatus Status { get; set; }
        /// <summary>Codes of the invitations to join organizations that wait for an answer.</summary>
        public List<string> PendingOrgInvitations { get; set; } = new List<string>();
    }

    public interface IAccountService
    {
        AccountDetails GetAccountDetails(string userId);
        DataLayer.EfClasses.Organization GetDefaultOrganization(string userId);
        void AddNewAccount(AccountDetails details, string? orgName = null, MembershipRole role = MembershipRole.OrganizationOwner, DeploymentType deploymentType = DeploymentType.SaaS);
        bool IsActive(string email);
    }

    public class AccountService : IAccountService
    {
        private readonly DataContext _context;
        public AccountService(DataContext context) { _context = context; }

        /// <summary>The account's details; AuthenticationException when there is no such account.</summary>
        public AccountDetails GetAccountDetails(string userId)
        {
            // The user id is matched against AccountName, and SingleOrDefault throws if two
            // accounts share it. The Include chain is needed because DefaultMembership reads
            // Organization from the membership rows.
            var account = _context.Accounts.Include(a => a.AccountOrganizations).ThenInclude(ao => ao.Organization)
                .SingleOrDefault(a => a.AccountName == userId)
                ?? throw new AuthenticationException($"No account for user {userId}.");
            // An account with no accepted membership still gets details: its tier falls back to
            // Evaluation and its status to Hold, so IsActive reports it as inactive.
            var org = DefaultMembership(account)?.Organization;
            return new AccountDetails {
                Name = account.AccountName!,
                DisplayName = account.DisplayName,
                ResourceTier = org?.ResourceTier ?? AccountTier.Evaluation,
                Status = org?.ActivationStatus ?? ActivationStatus.Hold,
                PendingOrgInvitations = account.AccountOrganizations
                    .Where(ao => ao.InvitationStatus == InvitationStatus.Pending && ao.InvitationCode != null)
                    .Select(ao => ao.InvitationCode!).ToList()
            };
        }

        /// <summary>The first organization the account joined; InvalidOperationException when it has none.</summary>
        public DataLayer.EfClasses.Organization GetDefaultOrganization(string userId)
        {
            var account = _context.Accounts.Include(a => a.AccountOrganizations).ThenInclude(ao => ao.Organization)
                .SingleOrDefault(a => a.AccountName == userId)
                ?? throw new AuthenticationException($"No account for user {userId}.");
            // Unlike GetAccountDetails, which falls back to defaults, a missing default
            // organization is an error here.
            return DefaultMembership(account)?.Organization
                ?? throw new InvalidOperationException($"User {userId} belongs to no organization.");
        }

        /// <summary>
        /// Adds an account. Without an organization name it gets a personal organization of its own name; else it joins
        /// the organization of that name, which is made when missing. A new organization gets one deployment.
        /// DuplicateNameException when the account exists.
        /// </summary>
        public void AddNewAccount(AccountDetails details, string? orgName = null, MembershipRole role = MembershipRole.OrganizationOwner, DeploymentType deploymentType = DeploymentType.SaaS)
        {
            // This check runs before anything is added to the context, so a duplicate leaves the
            // context untouched.
            if (_context.Accounts.Any(a => a.AccountName == details.Name)) {
                throw new DuplicateNameException($"Account {details.Name} already exists.");
            }
            var account = new DataLayer.EfClasses.Account { AccountName = details.Name, DisplayName = details.DisplayName ?? details.Name };
            var personal = string.IsNullOrEmpty(orgName);
            // A personal account never looks up an existing organization. A named one joins the
            // organization of that name if it exists, and SingleOrDefault throws if that name
            // isn't unique.
            var org = personal ? null : _context.Organizations.SingleOrDefault(o => o.OrgName == orgName);
            if (org == null) {
                // For user "ann", a null orgName makes a Personal organization "ann", while
                // orgName "acme", if absent, makes a Shared organization "acme". Only a new
                // organization takes its tier, status and deployment name from the arguments; an
                // existing one keeps its own.
                org = NewOrganization(personal ? details.Name : orgName!, personal ? OrgType.Personal : OrgType.Shared,
                    details.ResourceTier, details.Status,
                    deploymentType == DeploymentType.OnPrem ? DeploymentService.OnPremDeploymentName : DeploymentService.DefaultDeploymentName);
                _context.Organizations.Add(org);
            }
            // The caller's role applies only when joining a named organization; a personal
            // organization's member is always OrganizationOwner. As the new account's only
            // accepted membership, this becomes its default organization.
            account.AccountOrganizations.Add(new AccountOrganization {
                Organization = org, MembershipRole = personal ? MembershipRole.OrganizationOwner : role,
                InvitationStatus = InvitationStatus.Accepted
            });
            _context.Accounts.Add(account);
            // One SaveChanges inserts the new organization and its deployment together with the
            // account and its membership.
            _context.SaveChanges();
        }

        /// <summary>Whether the account's default organization is active; InvalidOperationException when there is no account.</summary>
        public bool IsActive(string email)
        {
            try {
                // The email is matched against AccountName. Only Active and Approved count, so
                // Hold, the fallback for an account with no organization, gives false.
                var status = GetAccountDetails(email).Status;
                return status == ActivationStatus.Active || status == ActivationStatus.Approved;
            }
            catch (AuthenticationException ex) {
                // Turns the missing-account case into InvalidOperationException and keeps the
                // original as InnerException; other exceptions pass through unchanged.
                throw new InvalidOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds the organization and its one deployment, each with a fresh ExternalId, but
        /// neither adds nor saves them; the caller must add the organization to the context.
        /// </summary>
        internal static DataLayer.EfClasses.Organization NewOrganization(string name, OrgType type, AccountTier tier, ActivationStatus status, string deploymentName)
        {
            var org = new DataLayer.EfClasses.Organization {
                OrgName = name, OrgType = type, ResourceTier = tier, ActivationStatus = status,
                ExternalId = DataContextExtensions.NewExternalId()
            };
            org.Deployments.Add(new DataLayer.EfClasses.Deployment { Name = deploymentName, ExternalId = DataContextExtensions.NewExternalId() });
            return org;
        }

        /// <summary>
        /// Memberships that aren't Accepted, such as pending invitations, are ignored. Ordering
        /// makes the choice stable: accepted memberships in organizations 7 and 3 give organization
        /// 3. Null when none is accepted.
        /// </summary>
        private static AccountOrganization? DefaultMembership(DataLayer.EfClasses.Account account) =>
            account.AccountOrganizations.Where(ao => ao.InvitationStatus == InvitationStatus.Accepted)
                .OrderBy(ao => ao.OrganizationId).FirstOrDefault();
    }
}
