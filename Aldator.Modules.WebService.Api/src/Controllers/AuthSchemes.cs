/*
 * Maps the local port a request arrived on to per-console authentication settings: a cookie scheme
 * name chosen from two fixed ports, and the identity-server client whose redirect URI uses that
 * port. The scheme and cookie name constants give each console its own values. Client lookup reads
 * the full client list on every call, and it throws rather than falling back when nothing matches.
 */
using Microsoft.AspNetCore.Http;
using Aldator.Modules.WebService.ServiceLayer.Auth;

namespace Aldator.Modules.WebService.Api.Controllers;

public static class AuthSchemes
{
    public const string ACAuthSchemeName = "ACAuthSIS";
    public const string DTAuthSchemeName = "DTAuthSIS";
    public const string ACAuthCookieName = "__AldaTor-AC-ISAuth";
    public const string DTAuthCookieName = "__AldaTor-DT-ISAuth";

    public static string GetCookieScheme(HttpContext httpContext)
    {
        var localPort = httpContext.Connection.LocalPort;
        // Any port that equals neither AppSSLPorts.ACPort nor AppSSLPorts.DTPort falls back to the
        // AC scheme, so this method never returns an unknown scheme name.
        return localPort switch
        {
            var p when p == AppSSLPorts.ACPort => ACAuthSchemeName,
            var p when p == AppSSLPorts.DTPort => DTAuthSchemeName,
            _ => ACAuthSchemeName
        };
    }

    /// <summary>
    /// Returns the ClientId registered with Identity Server that corresponds to this
    /// app instance, determined by the local port. Keeping the Identity Server
    /// configuration as the single source of truth — no IConfiguration key is involved.
    /// Throws if no client is configured for this local port or the registered ClientId
    /// is empty, both of which indicate an environment misconfiguration.
    /// </summary>
    public static string GetAuthClientId(HttpContext httpContext, IIdentityClients identityClients)
    {
        var localPort = httpContext.Connection.LocalPort;

        var client = identityClients.GetAll().FirstOrDefault(c =>
            c.RedirectUris.Any(uri => Uri.TryCreate(uri, UriKind.Absolute, out var u) && u.Port == localPort));

        if (client is null)
        {
            throw new InvalidOperationException(
                $"No identity client is configured with a RedirectUris entry matching local port {localPort}.");
        }

        if (string.IsNullOrWhiteSpace(client.ClientId))
        {
            throw new InvalidOperationException(
                $"Identity client matching local port {localPort} has an empty ClientId.");
        }

        return client.ClientId;
    }

    /// <summary>
    /// Returns the full <see cref="IdentityClient"/> configured for this app instance,
    /// determined by the local port. Throws if no client matches the local port or the
    /// registered ClientId is empty.
    /// </summary>
    public static IdentityClient GetIdentityClient(HttpContext httpContext, IIdentityClients identityClients)
    {
        var localPort = httpContext.Connection.LocalPort;

        // This uses the same port match and checks as GetAuthClientId, but returns the whole
        // client so callers can read more than its id.
        var client = identityClients.GetAll().FirstOrDefault(c =>
            c.RedirectUris.Any(uri => Uri.TryCreate(uri, UriKind.Absolute, out var u) && u.Port == localPort));

        if (client is null)
        {
            throw new InvalidOperationException(
                $"No identity client is configured with a RedirectUris entry matching local port {localPort}.");
        }

        if (string.IsNullOrWhiteSpace(client.ClientId))
        {
            throw new InvalidOperationException(
                $"Identity client matching local port {localPort} has an empty ClientId.");
        }

        return client;
    }
}
