using Aldator.Modules.WebService.DataLayer.EfClasses;

namespace Aldator.Modules.WebService.ServiceLayer.Organization
{
    /// <summary>Keys of outside services that an organization keeps.</summary>
    public enum ExternalApiKeys { OpenAIApiKey, EsriApiKey }

    public class ExternalApiKeysResponse
    {
        public string? OpenAIKey { get; set; }
        public string? EsriKey { get; set; }
    }

    /// <summary>New values of an organization's outside-service keys; a key left null stays as it is.</summary>
    public class ExternalApiKeysUpdate
    {
        public string? OpenAIKey { get; set; }
        public string? EsriKey { get; set; }
    }

    /// <summary>An organization a user belongs to or is invited to.</summary>
    public class MembershipDetail
    {
        public string OrganizationName { get; set; } = null!;
        public string? OrganizationExternalId { get; set; }
        public OrgType OrgType { get; set; }
        public MembershipRole MembershipRole { get; set; }
        public InvitationStatus InvitationStatus { get; set; }
    }

    public class OrganizationDetails
    {
        public string Name { get; set; } = null!;
        public string? ExternalId { get; set; }
        public OrgType OrgType { get; set; }
        public AccountTier ResourceTier { get; set; }
        public ActivationStatus ActivationStatus { get; set; }
    }

    public class OrganizationMember
    {
        public string UserName { get; set; } = null!;
        public string? DisplayName { get; set; }
        public MembershipRole MembershipRole { get; set; }
        public InvitationStatus InvitationStatus { get; set; }
    }

    /// <summary>A member with a password-reset code, which the controller fills in.</summary>
    public class OrganizationMemberRPC : OrganizationMember
    {
        public string? RPCode { get; set; }
    }

    /// <summary>A member that an administrator adds with a password of the built-in identity provider.</summary>
    public class NewMemberRequest
    {
        public string UserId { get; set; } = null!;
        public string Password { get; set; } = null!;
    }
}
