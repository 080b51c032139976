/*
 * Resolves the current user from the ambient HTTP context on each read, and returns null when no
 * HttpContext is available.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace Aldator.Modules.WebService.Api.Services
{
    public class UserResolverService : IUserResolverService
    {
        private readonly IHttpContextAccessor _context;
        public UserResolverService(IHttpContextAccessor context)
        {
            _context = context;            
        }
        public ClaimsPrincipal? User => _context.HttpContext?.User;       
    }
}
