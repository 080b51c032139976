// The grid-facing services that Startup registers. Their members are written with the issues that bring in the
// controllers calling them (modules, twins, connections, queries, widgets, recordings, shared data, ML, AI);
// until then each is declared with only what the controllers in the build call.
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.WebService.ServiceLayer.Providers
{
    public interface IProviderService { }
    public class ProviderService : IProviderService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.Connection
{
    public interface IConnectionService { }
    public class ConnectionService : IConnectionService { }
    public interface IConnectionMetadataService { }
    public class ConnectionMetadataService : IConnectionMetadataService { }
}
