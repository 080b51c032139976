/*
 * Loads the signing certificate from the PKCS#12 file at the configured path once, at
 * construction, and exposes it with its RSA private key as the token-signing key. A missing or
 * blank path throws InvalidOperationException, and a relative path resolves against the process's
 * current directory.
 */
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;

namespace Aldator.Modules.WebService.ServiceLayer.Auth
{
    public interface IRsaKeyService
    {
        RsaSecurityKey Key { get; }
        X509Certificate2 Certificate { get; }
    }

    /// <summary>
    /// The key that signs the tokens of the built-in identity provider: the private key of the certificate in
    /// Security:Authentication:SigningCertificate:Path (PKCS#12, password in ...:Password).
    /// </summary>
    public class RsaKeyService : IRsaKeyService
    {
        public RsaKeyService(IConfiguration configuration)
        {
            Certificate = LoadSigningCertificate(configuration);
            // Using the thumbprint as KeyId lets a token's kid header name this certificate.
            Key = new RsaSecurityKey(Certificate.GetRSAPrivateKey()) { KeyId = Certificate.Thumbprint };
        }

        public RsaSecurityKey Key { get; }
        public X509Certificate2 Certificate { get; }

        public static X509Certificate2 LoadSigningCertificate(IConfiguration configuration)
        {
            var path = configuration["Security:Authentication:SigningCertificate:Path"];
            if (string.IsNullOrWhiteSpace(path)) {
                throw new InvalidOperationException("Security:Authentication:SigningCertificate:Path is not set.");
            }
            // A missing password setting is passed on as null.
            return X509CertificateLoader.LoadPkcs12FromFile(Path.GetFullPath(path),
                configuration["Security:Authentication:SigningCertificate:Password"], X509KeyStorageFlags.Exportable);
        }
    }
}
