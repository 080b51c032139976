/*
 * Get-CacheHostConfig fetches one host's parameters and writes them as a single CacheHostConfig,
 * or writes the fetching command's last error when nothing comes back.
 */
using System.Net;
using System.Management.Automation;

namespace Sydavan.Powershell.Management.Dropin
{
 [CmdletAttribute("Get", "CacheHostConfig")]
 public class GetCacheHostConfigCommand : Cmdlet
 {
  [Parameter(Mandatory = true, Position = 0, HelpMessage = "Target Host's IP Address", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress HostAddress { get; set; }

  protected override void ProcessRecord() {
   GetHostParametersCommand command = new GetHostParametersCommand();
   command.HostAddress = HostAddress;
   HostParameters parameters = command.GetHostParameters();
   // A null result means failure; the error is then read from the same command instance that
   // failed.
   if (parameters != null) {
    CacheHostConfig config = new CacheHostConfig(parameters);
    WriteObject(config);
    return;
   }
   WriteError(command.GetLastError());
  }
 }
}
