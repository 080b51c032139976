/*
 * Supplies a fixed principal, built once from an injected identity, so every read of User returns
 * the same instance regardless of any request.
 */
using System.Security.Claims;

namespace Aldator.Modules.WebService.Api.Services
{
	internal class DevUserResolverService : IUserResolverService
    {
        private readonly ClaimsPrincipal _fakePrincipal;

        public DevUserResolverService(ClaimsIdentity fakeIdentity)
        {
            _fakePrincipal = new ClaimsPrincipal(fakeIdentity);
        }

        public ClaimsPrincipal? User => _fakePrincipal;
    }
}
