namespace Aldator.Modules.WebService.Messaging.Api;

/// <summary>
/// Authentication options.
/// </summary>
public class AuthenticationOptions
{
    /// <summary>Whether requests must carry an API key.</summary>
    public bool RequireApiKey { get; set; }

    /// <summary>Default Aldator connection string.</summary>
    public string? DefaultAldatorConnectionString { get; set; }
}
