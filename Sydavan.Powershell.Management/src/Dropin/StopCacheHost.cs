/*
 * Stop-CacheHost makes one host leave the store through RemoveHostCommand inside a progress
 * record; a false result from LeaveHost writes the command's last error.
 */
using System.Net;
using System.Management.Automation;

namespace Sydavan.Powershell.Management.Dropin
{
 [CmdletAttribute("Stop", "CacheHost")]
 public class StopCacheHost : Cmdlet
 {
  [Parameter(Mandatory = true, Position = 0, HelpMessage = "Stop the local (default/empty) or target host by leaving it from the SYDAVAN store.", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress HostAddress { get; set; }

  protected override void ProcessRecord() {
   RemoveHostCommand command = new RemoveHostCommand();
   command.HostAddress = HostAddress;
   ProgressRecord progress = new ProgressRecord(0, "Removing target SYDAVAN host from the SYDAVAN store.", "SYDAVAN Leave Command Issued.");
   WriteProgress(progress);
   if (!command.LeaveHost()) {
    WriteError(command.GetLastError());
   }
   // Marked completed on both paths, so the progress display also closes after a failure.
   progress.RecordType = ProgressRecordType.Completed;
   WriteProgress(progress);
  }
 }
}
