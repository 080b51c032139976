/*
 * Get-CacheStatistics fetches statistics for the given address, which may be null, and writes them
 * as a CacheStatistics, or writes the command's last error when none come back.
 */
using System.Net;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management.Dropin
{
 [CmdletAttribute("Get", "CacheStatistics")]
 public class GetCacheStatisticsCommand : Cmdlet
 {
  [Parameter(Mandatory = false, Position = 0, HelpMessage = "Target Host's IP Address", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress HostAddress { get; set; }

  protected override void ProcessRecord() {
   GetHostStatisticsCommand command = new GetHostStatisticsCommand();
   command.HostAddress = HostAddress;
   HostStatistics stats = command.GetHostStatistics();
   if (stats != null) {
    CacheStatistics statistics = new CacheStatistics(stats);
    // CacheStatistics is not enumerable, so passing true still writes it as a single object.
    WriteObject(statistics, true);
    return;
   }
   WriteError(command.GetLastError());
  }
 }
}
