using System.Net;
using Aldator.Modules.WebService.DataLayer.EfIdentity;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Auth;
using Microsoft.AspNetCore.Identity;
using Microsoft.IdentityModel.Tokens;

namespace Aldator.Modules.WebService.Api
{
    /// <summary>
    /// Starts the web service: Kestrel serves HTTPS on the Active Caching (AC) and Digital Twin (DT) console ports of
    /// AppSSLPorts, with the certificate of Kestrel:Certificates:Default, and Startup configures the rest.
    /// </summary>
    public class Program
    {
        /// <summary>The public key of the signing certificate, which access tokens of the built-in identity provider are checked against.</summary>
        public static SecurityKey? AldatorJwkFromSigningCert { get; private set; }

        public static void Main(string[] args)
        {
            var host = CreateHostBuilder(args).Build();
            host.Start();   // Startup.Configure migrates the databases
            SeedOnPremAdmin(host.Services);
            host.WaitForShutdown();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder => {
                    webBuilder.ConfigureKestrel((context, options) => {
                        AppSSLPorts.Initialize(context.Configuration);
                        var address = IPAddress.Parse(context.Configuration["AppSSLPorts:ListenAddress"] ?? "127.0.0.1");
                        options.Listen(address, AppSSLPorts.ACPort, listen => listen.UseHttps());
                        options.Listen(address, AppSSLPorts.DTPort, listen => listen.UseHttps());
                    });
                    webBuilder.ConfigureServices((context, services) => {
                        if (!string.IsNullOrEmpty(context.Configuration["Security:Authentication:SigningCertificate:Path"])) {
                            AldatorJwkFromSigningCert = new X509SecurityKey(RsaKeyService.LoadSigningCertificate(context.Configuration));
                        }
                    });
                    webBuilder.UseStartup<Startup>();
                });

        /// <summary>
        /// On premises with the built-in identity provider, gives the administrator (Security:Authentication:OnPremAdminUserName)
        /// a sign-in with the password of Security:Authentication:OnPremAdminPassword, when it has none yet.
        /// </summary>
        public static void SeedOnPremAdmin(IServiceProvider services)
        {
            var configuration = services.GetRequiredService<IConfiguration>();
            var password = configuration["Security:Authentication:OnPremAdminPassword"];
            if (SLHelper.GetDeploymentType(configuration) != DeploymentType.OnPrem ||
                SLHelper.IdentityServiceProvider != IdentityServiceProviderType.Built || string.IsNullOrEmpty(password)) {
                return;
            }
            var adminUserName = configuration["Security:Authentication:OnPremAdminUserName"] ?? "admin@localhost.net";
            using var scope = services.CreateScope();
            var userManager = scope.ServiceProvider.GetRequiredService<UserManager<AldatorUser>>();
            if (userManager.FindByNameAsync(adminUserName).GetAwaiter().GetResult() != null) return;
            var result = userManager.CreateAsync(new AldatorUser {
                UserName = adminUserName, Email = adminUserName, EmailConfirmed = true, IsEnabled = true
            }, password).GetAwaiter().GetResult();
            if (!result.Succeeded) {
                throw new InvalidOperationException("The administrator's sign-in could not be made: " +
                    string.Join(" ", result.Errors.Select(e => e.Description)));
            }
        }
    }
}
