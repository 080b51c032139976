/*
 * Holds a deployment's names, its scale set name and status text as settable strings with no
 * logic.
 */
namespace Aldator.Azure;

public class AzureDeploymentDetails
{
    public AzureDeploymentDetails()
    {
    }

    public string DeploymentName { get; set; }
    public string UniqueDeploymentName { get; set; }
    public string VMSSName { get; set; }
    public string DeploymentStatus { get; set; }
}
