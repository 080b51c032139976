/*
 * Stop-CacheCluster makes all hosts leave the store through RemoveAllHostsCommand. It shows
 * progress before the call, marks it completed after, and ends with a verbose line.
 */
using System.Management.Automation;

namespace Sydavan.Powershell.Management.Dropin
{
 [CmdletAttribute("Stop", "CacheCluster")]
 public class StopCacheCluster : Cmdlet
 {
  protected override void ProcessRecord() {
   RemoveAllHostsCommand command = new RemoveAllHostsCommand();
   ProgressRecord progress = new ProgressRecord(0, "Removing All SYDAVAN hosts.", "SYDAVAN Leave All Command Issued.");
   WriteProgress(progress);
   command.RemoveAllHosts();
   progress.RecordType = ProgressRecordType.Completed;
   WriteProgress(progress);
   WriteVerbose("All SYDAVAN hosts have left the SYDAVAN store.");
  }
 }
}
