using System.Management.Automation;

namespace Sydavan.Powershell.Management.Dropin
{
 public class GetRemoteClientParametersCommand : Cmdlet
 {
  protected override void ProcessRecord() {
   RemoteClientParameters parameters = GetRemoteClientParameter();
   if (parameters == null) {
    WriteError(_error);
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
