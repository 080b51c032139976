/*
 * Get-CacheHost asks GetHostCommand for host information, optionally for one address. It writes
 * each HostInfo as its own pipeline object, or writes the command's last error when the result is
 * null.
 */
using System.Collections.Generic;
using System.Net;
using System.Management.Automation;
using Sydavan.ClientMgt;
using Sydavan.Client;

namespace Sydavan.Powershell.Management.Dropin
{
 [CmdletAttribute("Get", "CacheHost")]
 public class GetCacheHostCommand : Cmdlet
 {
  /// <summary>
  /// Left null when not given and handed to GetHostCommand unchanged.
  /// </summary>
  [Parameter(Mandatory = false, Position = 0, HelpMessage = "Target Host's IP Address", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress HostAddress { get; set; }

  protected override void ProcessRecord() {
   GetHostCommand command = new GetHostCommand();
   command.HostAddress = HostAddress;
   List<HostInfo> hosts = command.GetHost();
   if (hosts == null) {
    WriteError(command.GetLastError());
    return;
   }
   WriteObject(hosts, true);
  }
 }
}
