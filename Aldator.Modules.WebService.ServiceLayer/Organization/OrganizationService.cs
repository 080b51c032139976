/*
 * Reads and changes organizations, their members and their outside-service keys through the EF
 * DataContext. Most operations resolve the organization by external id, or by name in one read.
 * They then check through Member or Admin that the caller has an accepted membership, and changes
 * also go through Shared to refuse personal organizations. Changes are made on tracked entities
 * and saved by one SaveChanges at the end. When a check throws partway through a loop over several
 * names, this call saves nothing. Accounts that are named but missing are created on the fly by
 * AccountOf.
 */
using System.Data;
using System.Security.Authentication;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Account;
using Aldator.Modules.WebService.ServiceLayer.Deployment;
using Microsoft.EntityFrameworkCore;
using Org = Aldator.Modules.WebService.DataLayer.EfClasses.Organization;

namespace Aldator.Modules.WebService.ServiceLayer.Organization
{
    public interface IOrganizationService
    {
        IEnumerable<MembershipDetail> GetOrganizations(string userId);
        OrganizationDetails GetOrganizationDetails(string userId, ExternalOrganizationKey orgKey);
        OrganizationDetails GetOrganizationDetails(string userId, string orgName);
        void CreateOrganization(string orgName, string userId);
        void UpdateOrganizationName(string userId, ExternalOrganizationKey orgKey, string newName);
        void UpdateExternalApiKeys(string userId, ExternalOrganizationKey orgKey, ExternalApiKeysUpdate keys);
        string? GetExternalApiKeys(string userId, ExternalOrganizationKey orgKey, ExternalApiKeys keyType);
        IEnumerable<OrganizationMember> GetMembers(string userId, ExternalOrganizationKey orgKey);
        OrganizationMemberRPC GetMember(string userId, ExternalOrganizationKey orgKey, string memberName);
        void UpdateMember(string userId, ExternalOrganizationKey orgKey, string memberName, string? displayName, MembershipRole? role);
        void AddNewMember(string userId, ExternalOrganizationKey orgKey, NewMemberRequest request);
        void AddMembers(string userId, ExternalOrganizationKey orgKey, params string[] userNames);
        void RemoveMembers(string userId, ExternalOrganizationKey orgKey, DeploymentType deploymentType, params string[] userNames);
    }

    /// <summary>
    /// Organizations and their members. Members may read; administrators and owners may change.
    /// KeyNotFoundException: no such organization or member; UnauthorizedAccessException: the user may not;
    /// InvalidOperationException: the change does not apply to a personal organization.
    /// </summary>
    public class OrganizationService : IOrganizationService
    {
        private readonly DataContext _context;
        public OrganizationService(DataContext context) { _context = context; }

        public IEnumerable<MembershipDetail> GetOrganizations(string userId)
        {
            // An unknown user is an authentication failure here. A known user with no memberships
            // gets an empty list. The list covers all invitation statuses, in organization id
            // order.
            if (!_context.Accounts.Any(a => a.AccountName == userId)) throw new AuthenticationException($"No account for user {userId}.");
            return _context.AccountOrganizations.Where(ao => ao.Account.AccountName == userId)
                .OrderBy(ao => ao.OrganizationId)
                .Select(ao => new MembershipDetail {
                    OrganizationName = ao.Organization.OrgName, OrganizationExternalId = ao.Organization.ExternalId,
                    OrgType = ao.Organization.OrgType, MembershipRole = ao.MembershipRole, InvitationStatus = ao.InvitationStatus
                }).ToList();
        }

        /// <summary>
        /// Any accepted member may read, whatever the role, and personal organizations are
        /// included.
        /// </summary>
        public OrganizationDetails GetOrganizationDetails(string userId, ExternalOrganizationKey orgKey) =>
            Details(Member(userId, _context.Organizations.SingleOrDefault(o => o.ExternalId == orgKey.ExtOrgId), false));

        public OrganizationDetails GetOrganizationDetails(string userId, string orgName) =>
            Details(Member(userId, _context.Organizations.SingleOrDefault(o => o.OrgName == orgName), false));

        /// <summary>Makes a shared organization owned by the user. InvalidOperationException when the user already belongs to one.</summary>
        public void CreateOrganization(string orgName, string userId)
        {
            // Memberships and their organizations are loaded with the account, since the checks
            // below run in memory on them.
            var account = _context.Accounts.Include(a => a.AccountOrganizations).ThenInclude(ao => ao.Organization)
                .SingleOrDefault(a => a.AccountName == userId) ?? throw new AuthenticationException($"No account for user {userId}.");
            // Only an accepted membership in a shared organization blocks. A pending invitation or
            // the personal organization does not.
            if (account.AccountOrganizations.Any(ao => ao.InvitationStatus == InvitationStatus.Accepted && ao.Organization.OrgType == OrgType.Shared)) {
                throw new InvalidOperationException($"User {userId} already belongs to an organization.");
            }
            if (_context.Organizations.Any(o => o.OrgName == orgName)) throw new DuplicateNameException($"Organization {orgName} already exists.");
            // The new organization takes its tier and activation from the personal one. Without a
            // personal organization, it falls back to Evaluation and Hold.
            var personal = account.AccountOrganizations.Select(ao => ao.Organization).FirstOrDefault(o => o.OrgType == OrgType.Personal);
            var org = AccountService.NewOrganization(orgName, OrgType.Shared, personal?.ResourceTier ?? AccountTier.Evaluation,
                personal?.ActivationStatus ?? ActivationStatus.Hold, DeploymentService.DefaultDeploymentName);
            // The membership is added through the account, so one SaveChanges inserts the
            // organization and the caller's owner membership together.
            account.AccountOrganizations.Add(new AccountOrganization {
                Organization = org, MembershipRole = MembershipRole.OrganizationOwner, InvitationStatus = InvitationStatus.Accepted
            });
            _context.SaveChanges();
        }

        public void UpdateOrganizationName(string userId, ExternalOrganizationKey orgKey, string newName)
        {
            // Checked before any lookup, so an empty or blank name fails even for an organization
            // the user may not change.
            if (string.IsNullOrWhiteSpace(newName)) throw new ArgumentException("The organization name cannot be empty.");
            var org = Shared(Admin(userId, orgKey));
            // The organization's own id is excluded, so renaming to its current name is allowed.
            if (_context.Organizations.Any(o => o.OrgName == newName && o.OrganizationId != org.OrganizationId)) {
                throw new DuplicateNameException($"Organization {newName} already exists.");
            }
            org.OrgName = newName;
            _context.SaveChanges();
        }

        public void UpdateExternalApiKeys(string userId, ExternalOrganizationKey orgKey, ExternalApiKeysUpdate keys)
        {
            var org = Shared(Admin(userId, orgKey));
            // Only null leaves a key as it is. An empty string overwrites the stored key with an
            // empty one.
            if (keys.OpenAIKey != null) org.OpenAIKey = keys.OpenAIKey;
            if (keys.EsriKey != null) org.EsriKey = keys.EsriKey;
            _context.SaveChanges();
        }

        public string? GetExternalApiKeys(string userId, ExternalOrganizationKey orgKey, ExternalApiKeys keyType)
        {
            // Any accepted member may read the keys, but not those of a personal organization. Any
            // keyType other than OpenAIApiKey returns the other key.
            var org = Shared(Member(userId, _context.Organizations.SingleOrDefault(o => o.ExternalId == orgKey.ExtOrgId), false));
            return keyType == ExternalApiKeys.OpenAIApiKey ? org.OpenAIKey : org.EsriKey;
        }

        public IEnumerable<OrganizationMember> GetMembers(string userId, ExternalOrganizationKey orgKey)
        {
            var org = Member(userId, _context.Organizations.SingleOrDefault(o => o.ExternalId == orgKey.ExtOrgId), false);
            // Every membership is listed, whatever its status, so pending and declined invitations
            // appear with the members who joined.
            return _context.AccountOrganizations.Where(ao => ao.OrganizationId == org.OrganizationId)
                .Select(ao => new OrganizationMember {
                    UserName = ao.Account.AccountName!, DisplayName = ao.Account.DisplayName,
                    MembershipRole = ao.MembershipRole, InvitationStatus = ao.InvitationStatus
                }).ToList();
        }

        public OrganizationMemberRPC GetMember(string userId, ExternalOrganizationKey orgKey, string memberName)
        {
            // Needs an admin but not a shared organization. RPCode is left unset, and the member
            // may have any invitation status.
            var membership = Membership(Admin(userId, orgKey), memberName);
            return new OrganizationMemberRPC {
                UserName = membership.Account.AccountName!, DisplayName = membership.Account.DisplayName,
                MembershipRole = membership.MembershipRole, InvitationStatus = membership.InvitationStatus
            };
        }

        public void UpdateMember(string userId, ExternalOrganizationKey orgKey, string memberName, string? displayName, MembershipRole? role)
        {
            // Null leaves a field as it is. A given role replaces the member's role as is. The
            // display name is stored on the account, so it changes in every organization.
            var membership = Membership(Shared(Admin(userId, orgKey)), memberName);
            if (displayName != null) membership.Account.DisplayName = displayName;
            if (role.HasValue) membership.MembershipRole = role.Value;
            _context.SaveChanges();
        }

        /// <summary>Adds an account (made when missing) as a member who has joined already.</summary>
        public void AddNewMember(string userId, ExternalOrganizationKey orgKey, NewMemberRequest request)
        {
            var org = Shared(Admin(userId, orgKey));
            var account = AccountOf(request.UserId);
            // Any existing membership blocks, including a pending invitation. This method throws
            // DuplicateNameException, where AddMembers throws InvalidOperationException.
            if (account.AccountOrganizations.Any(ao => ao.OrganizationId == org.OrganizationId)) {
                throw new DuplicateNameException($"{request.UserId} is already a member of {org.OrgName}.");
            }
            account.AccountOrganizations.Add(new AccountOrganization {
                OrganizationId = org.OrganizationId, MembershipRole = MembershipRole.Member, InvitationStatus = InvitationStatus.Accepted
            });
            _context.SaveChanges();
        }

        /// <summary>Invites accounts (made when missing); each invitation has a code that its user accepts or declines.</summary>
        public void AddMembers(string userId, ExternalOrganizationKey orgKey, params string[] userNames)
        {
            var org = Shared(Admin(userId, orgKey));
            // An existing membership for any name throws before SaveChanges, so none of the names
            // in the call are saved.
            foreach (var name in userNames) {
                var account = AccountOf(name);
                if (account.AccountOrganizations.Any(ao => ao.OrganizationId == org.OrganizationId)) {
                    throw new InvalidOperationException($"{name} is already a member of {org.OrgName} or invited to it.");
                }
                account.AccountOrganizations.Add(new AccountOrganization {
                    OrganizationId = org.OrganizationId, MembershipRole = MembershipRole.Member, InvitationStatus = InvitationStatus.Pending,
                    InvitationCode = Guid.NewGuid().ToString("N"), InviteSent = DateTime.UtcNow
                });
            }
            _context.SaveChanges();
        }

        /// <summary>Removes members; on premises an account left in no organization is removed too.</summary>
        public void RemoveMembers(string userId, ExternalOrganizationKey orgKey, DeploymentType deploymentType, params string[] userNames)
        {
            var org = Shared(Admin(userId, orgKey));
            foreach (var name in userNames) {
                var membership = Membership(org, name);
                // Owners stay. Admins can remove other admins and members, including pending
                // invitees.
                if (membership.MembershipRole == MembershipRole.OrganizationOwner) {
                    throw new InvalidOperationException($"{name} owns {org.OrgName} and cannot be removed.");
                }
                _context.AccountOrganizations.Remove(membership);
                // The database query still sees the membership being removed, since it is not
                // saved yet. Excluding this organization makes it look only at others. Example: an
                // account that is also in a second organization stays.
                if (deploymentType == DeploymentType.OnPrem &&
                    !_context.AccountOrganizations.Any(ao => ao.AccountId == membership.AccountId && ao.OrganizationId != org.OrganizationId)) {
                    _context.Accounts.Remove(membership.Account);
                }
            }
            _context.SaveChanges();
        }

        private DataLayer.EfClasses.Account AccountOf(string name)
        {
            // Memberships are loaded so that callers can check them in memory. A new account takes
            // its name as display name and is inserted by the caller's SaveChanges.
            var account = _context.Accounts.Include(a => a.AccountOrganizations).SingleOrDefault(a => a.AccountName == name);
            if (account == null) {
                account = new DataLayer.EfClasses.Account { AccountName = name, DisplayName = name };
                _context.Accounts.Add(account);
            }
            return account;
        }

        /// <summary>
        /// Admin means an accepted membership with any role other than Member.
        /// </summary>
        private Org Admin(string userId, ExternalOrganizationKey orgKey) =>
            Member(userId, _context.Organizations.SingleOrDefault(o => o.ExternalId == orgKey.ExtOrgId), true);

        private Org Member(string userId, Org? org, bool admin)
        {
            if (org == null) throw new KeyNotFoundException("The organization does not exist.");
            // Pending or declined invitations give no rights. SingleOrDefault throws when two
            // matching memberships exist.
            var membership = _context.AccountOrganizations.SingleOrDefault(ao => ao.OrganizationId == org.OrganizationId &&
                ao.Account.AccountName == userId && ao.InvitationStatus == InvitationStatus.Accepted);
            // Example: admin true with role Member is refused. OrganizationOwner, or any other
            // role, passes.
            if (membership == null || (admin && membership.MembershipRole == MembershipRole.Member)) {
                throw new UnauthorizedAccessException($"User {userId} may not {(admin ? "change" : "see")} organization {org.OrgName}.");
            }
            return org;
        }

        private static Org Shared(Org org) =>
            org.OrgType == OrgType.Personal ? throw new InvalidOperationException($"{org.OrgName} is a personal organization.") : org;

        /// <summary>
        /// Matches any invitation status. The account is loaded because callers read its fields,
        /// and RemoveMembers may delete it.
        /// </summary>
        private AccountOrganization Membership(Org org, string memberName) =>
            _context.AccountOrganizations.Include(ao => ao.Account)
                .SingleOrDefault(ao => ao.OrganizationId == org.OrganizationId && ao.Account.AccountName == memberName)
            ?? throw new KeyNotFoundException($"{memberName} is not a member of {org.OrgName}.");

        /// <summary>
        /// A plain copy of the organization's fields, with no keys or members.
        /// </summary>
        private static OrganizationDetails Details(Org org) => new() {
            Name = org.OrgName, ExternalId = org.ExternalId, OrgType = org.OrgType,
            ResourceTier = org.ResourceTier, ActivationStatus = org.ActivationStatus
        };
    }
}
