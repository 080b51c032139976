/*
 * Holds login form input: the credentials, plus a redirect URI and a state value posted with them.
 */
namespace Aldator.Modules.WebService.Api.Models
{
	public class LoginViewModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string RedirectUri { get; set; }
        public string State { get; set; }

    }
}
