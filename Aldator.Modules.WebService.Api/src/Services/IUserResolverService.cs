/*
 * Exposes a claims principal as User, which may be null.
 */
using System.Security.Claims;

namespace Aldator.Modules.WebService.Api.Services
{
   public interface IUserResolverService
   {
      ClaimsPrincipal? User { get; }
   }
}
