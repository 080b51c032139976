/*
 * Carries the username and password that a login call submits.
 */
namespace Aldator.Modules.WebService.Api.Controllers;

public record LoginRequest(string Username, string Password);
