/*
 * Resolves a cached client for the connection properties and keeps the project and zone that
 * derived services put into their requests.
 */
using Grpc.Core;
using Google.Api.Gax.Grpc;
using PrivaVex.BusinessLogic.Services.ClientFactories;

namespace PrivaVex.BusinessLogic.Services
{
  class ServiceBase<T, TFactory>
    where T: class
    where TFactory: IClientFactory<T>, new()
  {
    ///<summary>gRpc channel</summary>
    private volatile Channel channel = null;
    ///<summary>Call settings</summary>
    private volatile CallSettings callSettings = null;
    ///<summary>GCP client object</summary>
    public T Client { get; set; }
    ///<summary>Project name</summary>
    public string Project { get; set; }
    ///<summary>Zone name</summary>
    public string Zone { get; set; }

    public ServiceBase(ConnectionProperties connectionProperties)
    {
      // Clients come from the factory's static cache, so services built from equal properties
      // share one client object.
      Client  = new TFactory().GetClient(connectionProperties);
      Project = connectionProperties.ProjectId;
      Zone    = connectionProperties.Zone;
    }
  }
}
