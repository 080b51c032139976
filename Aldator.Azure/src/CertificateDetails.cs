/*
 * Summarizes a certificate with its dates kept as text. ToString returns Subject alone, so any
 * string conversion shows only the subject.
 */
namespace Aldator.Azure;

public class CertificateDetails
{
    public override string ToString()
    {
        return this.Subject;
    }

    public string FriendlyName { get; set; }
    public string Thumbprint { get; set; }
    public string Subject { get; set; }
    public string IssuedBy { get; set; }
    public string ValidFrom { get; set; }
    public string ValidTo { get; set; }
    public bool HasPrivateKey { get; set; }
}
