/*
 * Start-CacheCluster joins all hosts through AddAllHostsCommand, showing a progress record before
 * the call and marking it completed after the call returns.
 */
using System.Management.Automation;

namespace Sydavan.Powershell.Management.Dropin
{
 [CmdletAttribute("Start", "CacheCluster")]
 public class StartCacheCluster : Cmdlet
 {
  protected override void ProcessRecord() {
   AddAllHostsCommand command = new AddAllHostsCommand();
   ProgressRecord progress = new ProgressRecord(0, "Starting All SYDAVAN Hosts.", "SYDAVAN Join All Command Issued.");
   WriteProgress(progress);
   command.AddAllHosts();
   progress.RecordType = ProgressRecordType.Completed;
   WriteProgress(progress);
  }
 }
}
