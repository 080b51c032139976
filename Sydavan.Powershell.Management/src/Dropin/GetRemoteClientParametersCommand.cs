/*
 * Cmdlet that writes remote client parameters, or an error when the lookup returns null;
 * ProcessRecord then falls back to an ObjectNotFound record if _error is not set.
 */
using System.Management.Automation;

namespace Sydavan.Powershell.Management.Dropin
{
 public class GetRemoteClientParametersCommand : Cmdlet
 {
  protected override void ProcessRecord() {
   RemoteClientParameters parameters = GetRemoteClientParameter();
   if (parameters == null) {
    WriteError(_error ?? new ErrorRecord(new ItemNotFoundException("Remote client parameters could not be retrieved."), "RemoteClientParametersNotFound", ErrorCategory.ObjectNotFound, null));
    return;
   }
   WriteObject(parameters);
  }

  public RemoteClientParameters GetRemoteClientParameter() {
   return null;
  }

  private ErrorRecord _error;
 }
}
