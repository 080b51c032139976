/*
 * Records a user's answer to an organization invitation. Accepting marks the membership row
 * Accepted; declining deletes the row. Both changes are saved at once. Find loads the row by its
 * invitation code together with its account. It allows an answer only from the invited account and
 * only while the row is still pending, so a second answer throws.
 */
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Microsoft.EntityFrameworkCore;

namespace Aldator.Modules.WebService.ServiceLayer.Invitation
{
    public interface IInvitationService
    {
        void AcceptInvitation(string invitationCode, string userId);
        void DeclineInvitation(string invitationCode, string userId);
    }

    /// <summary>Answers to the invitations that organization administrators send (OrganizationService.AddMembers).</summary>
    public class InvitationService : IInvitationService
    {
        private readonly DataContext _context;
        public InvitationService(DataContext context) { _context = context; }

        public void AcceptInvitation(string invitationCode, string userId)
        {
            Find(invitationCode, userId).InvitationStatus = InvitationStatus.Accepted;
            _context.SaveChanges();
        }

        public void DeclineInvitation(string invitationCode, string userId)
        {
            _context.AccountOrganizations.Remove(Find(invitationCode, userId));
            _context.SaveChanges();
        }

        private AccountOrganization Find(string invitationCode, string userId)
        {
            // An unknown code gives KeyNotFoundException. SingleOrDefault throws if two rows share
            // the code.
            var invitation = _context.AccountOrganizations.Include(ao => ao.Account)
                .SingleOrDefault(ao => ao.InvitationCode == invitationCode)
                ?? throw new KeyNotFoundException("The invitation was not found.");
            // The account name is compared with the caller's id by ordinary string equality, which
            // is case-sensitive.
            if (invitation.Account.AccountName != userId) {
                throw new InvalidOperationException("The invitation is for another user.");
            }
            // Only pending invitations can be answered, so an accepted row can be neither
            // re-accepted nor declined here.
            if (invitation.InvitationStatus != InvitationStatus.Pending) {
                throw new InvalidOperationException("The invitation was already answered.");
            }
            return invitation;
        }
    }
}
