/*
 * Restart-CacheCluster sends a restart to all hosts. It shows a progress record before the call,
 * marks it completed once the call returns, and then writes a verbose line.
 */
using System.Management.Automation;

namespace Sydavan.Powershell.Management.Dropin
{
 [CmdletAttribute("Restart", "CacheCluster")]
 public class RestartCacheClusterCommand : Cmdlet
 {
  protected override void ProcessRecord() {
   RestartAllHostsCommand command = new RestartAllHostsCommand();
   ProgressRecord progress = new ProgressRecord(0, "Restarting All SYDAVAN hosts.", "SYDAVAN Restart All Command Issued.");
   WriteProgress(progress);
   command.RestartAllHosts();
   progress.RecordType = ProgressRecordType.Completed;
   WriteProgress(progress);
   WriteVerbose("All SYDAVAN hosts restarted.");
  }
 }
}
