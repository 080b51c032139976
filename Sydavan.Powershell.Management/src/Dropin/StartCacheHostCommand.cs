/*
 * Start-CacheHost joins one host to the store through AddHostCommand inside a progress record; a
 * false result from AddHost writes the command's last error.
 */
using System.Management.Automation;
using Sydavan.ClientMgt;
using System.Net;

namespace Sydavan.Powershell.Management.Dropin
{
 [CmdletAttribute("Start", "CacheHost")]
 public class StartCacheHostCommand : Cmdlet
 {
  [Parameter(Mandatory = true, Position = 0, HelpMessage = "Target host IP Address", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress HostAddress { get; set; }

  protected override void ProcessRecord() {
   AddHostCommand command = new AddHostCommand();
   command.HostAddress = HostAddress;
   ProgressRecord progress = new ProgressRecord(0, "Joining target SYDAVAN host to the SYDAVAN store.", "SYDAVAN Join Command Issued.");
   WriteProgress(progress);
   if (!command.AddHost()) {
    WriteError(command.GetLastError());
   }
   // Completion is written even after an error, so the progress display closes either way.
   progress.RecordType = ProgressRecordType.Completed;
   WriteProgress(progress);
  }
 }
}
