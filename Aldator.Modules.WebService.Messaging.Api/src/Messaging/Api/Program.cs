/*
 * Builds and runs the web host. Configuration chooses where Kestrel's HTTPS certificate comes
 * from: the Windows LocalMachine personal store, looked up by thumbprint, or a PKCS#12 file. Hosts
 * outside Development and containers add a settings file for Windows or Linux on top of the
 * defaults. Startup supplies services and the pipeline, and the host can run as a Windows service
 * or a systemd unit.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace Aldator.Modules.WebService.Messaging.Api;

/// <summary>
/// Program.
/// </summary>
public static class Program
{
    /// <summary>
    /// Main program.
    /// </summary>
    public static void Main(string[] args)
        => CreateHostBuilder(args)
            .Build().Run();

    /// <summary>
    /// Create host.
    /// </summary>
    public static IHostBuilder CreateHostBuilder(string[] args) =>
        Host.CreateDefaultBuilder(args)
            .ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder.ConfigureKestrel((context, options) =>
                {
                    // Serilog's static logger, tagged with Startup as its source context.
                    var logger = Log.ForContext<Startup>();

                    var section = context.Configuration.GetSection("Kestrel:Endpoints:Https:Certificate");
                    // A missing CertSource means file mode, and any value other than 'Store'
                    // (case-insensitive) also takes the file branch.
                    var certSource = section.GetValue<string>("CertSource") ?? "File";
                    string? certThumbprint = section.GetValue<string>("CertThumbprint");
                    var certPathRel = section.GetValue<string>("CertPath");
                    // A relative CertPath is resolved against the content root, and Path.Combine
                    // returns an absolute CertPath unchanged.
                    var certPath = string.IsNullOrEmpty(certPathRel) ? null : Path.Combine(context.HostingEnvironment.ContentRootPath ?? "", certPathRel);
                    var certPassword = section.GetValue<string>("CertPassword");

                    // A password written as 'env:NAME' is read from that environment variable, so
                    // 'env:CERT_PW' reads CERT_PW. If the variable is unset, the password becomes
                    // null.
                    if (!string.IsNullOrEmpty(certPassword) &&
                        certPassword.StartsWith("env:", StringComparison.OrdinalIgnoreCase))
                    {
                        var envVar = certPassword.Substring(4);
                        certPassword = Environment.GetEnvironmentVariable(envVar);
                    }

                    // The certificate is picked inside the HTTPS defaults callback, so the
                    // exceptions below surface when Kestrel sets up an HTTPS endpoint, not while
                    // the builder is being created.
                    options.ConfigureHttpsDefaults(httpsOptions =>
                    {
                        // Store mode never falls back to a file: a missing thumbprint, no matching
                        // certificate or a non-Windows OS each throws.
                        if (certSource.Equals("Store", StringComparison.OrdinalIgnoreCase))
                        {
                            // Windows Certificate Store mode
                            if (OperatingSystem.IsWindows())
                            {
                                if (!string.IsNullOrEmpty(certThumbprint))
                                {
                                    using var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                                    store.Open(OpenFlags.ReadOnly);
                                    // The thumbprint is stripped of spaces and upper-cased, so 'ab
                                    // 12 cd' is searched as 'AB12CD'. validOnly leaves out
                                    // certificates that fail chain validation, and the first match
                                    // is used.
                                    var certs = store.Certificates.Find(
                                        X509FindType.FindByThumbprint,
                                        certThumbprint.Replace(" ", "").ToUpperInvariant(),
                                        validOnly: true);

                                    if (certs.Count > 0)
                                    {
                                        httpsOptions.ServerCertificate = certs[0];
                                        logger.Information($"Loaded certificate from Windows store: '{certThumbprint}'");
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException($"Certificate with thumbprint '{certThumbprint}' not found.");
                                    }
                                }
                                else
                                {
                                    throw new InvalidOperationException("Certificate is configured to use a Windows certificate store, but the thumbprint is not specified.");
                                }
                            }
                            else
                            {
                                throw new PlatformNotSupportedException("Certificate Store is only available on Windows.");
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(certPath))
                        {
                            // File mode
                            logger.Debug($"cert path: {certPath}");

                            httpsOptions.ServerCertificate = X509CertificateLoader.LoadPkcs12FromFile(
                                certPath,
                                certPassword,
                                X509KeyStorageFlags.DefaultKeySet);

                            logger.Information($"Loaded certificate from file: {certPath}");
                        }
                        else
                        {
                            // Reached when CertSource is not 'Store' and CertPath is empty or
                            // whitespace, so HTTPS cannot start without a certificate.
                            throw new InvalidOperationException("No certificate configuration found.");
                        }
                    });

                });

                webBuilder.ConfigureAppConfiguration((context, config) =>
                {
                    // Sources added here come after the default ones, so keys in the OS-specific
                    // file override earlier values. With optional: true, a missing file is
                    // ignored.
                    if (!context.HostingEnvironment.IsDevelopment())
                    {
                        if (!context.HostingEnvironment.IsDocker())
                        {
                            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                            {
                                config.AddJsonFile("appsettings.windows.json", optional: true, reloadOnChange: true);
                            }
                            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                            {
                                config.AddJsonFile("appsettings.linux.json", optional: true, reloadOnChange: true);
                            }
                        }
                    }
                });

                webBuilder.UseStartup<Startup>();
            })
            .UseDefaultServiceProvider((context, options) =>
            {
                // Scope validation, which catches scoped services resolved from the root provider,
                // runs only in Development. ValidateOnBuild makes Build() fail on registrations
                // that cannot be constructed.
                options.ValidateScopes = context.HostingEnvironment.IsDevelopment();
                options.ValidateOnBuild = true;
            })
            .UseWindowsService()
            .UseSystemd();

    /// <summary>
    /// Extension method to check if the host is running inside a Docker container.
    /// </summary>
    /// <param name="environment">The IHostEnvironment instance.</param>
    /// <returns>True if running in Docker, false otherwise.</returns>
    /// <remarks>
    /// This method checks for the presence of the dotnet running in container environment variable
    /// and the existence of the .dockerenv file, which Docker automatically creates.
    /// </remarks>
    public static bool IsDocker(this IHostEnvironment environment)
    {
        // The comparison is exact and case-sensitive, so 'True' does not count, and the file check
        // then decides.
        if (Environment.GetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER") == "true")
        {
            return true;
        }

        if (File.Exists("/.dockerenv"))
        {
            return true;
        }

        return false;
    }
}
