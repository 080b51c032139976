/*
 * Takes optional remote client settings: retry counts, access time, connection limit, backup and
 * restore timeout, a RemoteClientParameters object, and gateways to add or remove. When
 * SetRemoteClientParameter reports false, the failure is written as an error record.
 */
using System.Net;
using System.Management.Automation;

namespace Sydavan.Powershell.Management.Dropin
{
 public class SetRemoteClientParametersCommand : Cmdlet
 {
  /// <summary>
  /// Nullable so that leaving a setting out is distinct from passing zero; the defaults in the help
  /// messages are not filled in by this class.
  /// </summary>
  [Parameter(Mandatory = false, Position = 0, HelpMessage = "Max Local Retries. Default 30", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public int? MaxLocalRetries { get; set; }

  [Parameter(Mandatory = false, Position = 1, HelpMessage = "Max Rem Retries. Default 2", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public int? MaxRemoteRetries { get; set; }

  [Parameter(Mandatory = false, Position = 2, HelpMessage = "Max Access Time. Default 0", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public int? MaxAccessTime { get; set; }

  [Parameter(Mandatory = false, Position = 3, HelpMessage = "Max Server Connections. Default 4", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public int? MaxServerConnections { get; set; }

  [Parameter(Mandatory = false, Position = 4, HelpMessage = "Backup/Restore timeout. Default 60", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public int? BackupRestoreTimeout { get; set; }

  [Parameter(Mandatory = false, Position = 5, HelpMessage = "RemoteClientParameters to set.", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public RemoteClientParameters RemoteClientParameters { get; set; }

  [Parameter(Mandatory = false, Position = 6, HelpMessage = "Add target remote client gateway.", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress AddRemoteClientGateway { get; set; }

  [Parameter(Mandatory = false, Position = 7, HelpMessage = "Remove target remote client gateway.", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress RemoveRemoteClientGateway { get; set; }

  /// <summary>
  /// On a false result, _error is written if it was set; otherwise a generic InvalidOperation
  /// record with the id RemoteClientParametersNotSet and no target object is written.
  /// </summary>
  protected override void ProcessRecord() {
   if (!SetRemoteClientParameter()) {
    WriteError(_error ?? new ErrorRecord(new System.InvalidOperationException("Remote client parameters could not be set."), "RemoteClientParametersNotSet", ErrorCategory.InvalidOperation, null));
   }
  }

  public bool SetRemoteClientParameter() {
   return false;
  }

  /// <summary>
  /// A specific error that ProcessRecord writes in preference to the generic one; while it is null,
  /// the generic record is used.
  /// </summary>
  private ErrorRecord _error;
 }
}
