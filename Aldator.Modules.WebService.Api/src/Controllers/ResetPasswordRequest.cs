/*
 * Carries the user id, code and new password for a reset.
 */
namespace Aldator.Modules.WebService.Api.Controllers;

public record ResetPasswordRequest(string UserId, string Code, string Password);
