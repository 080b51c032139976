/*
 * Starts an in-process state server, deploys the Thermostat model to it from a zip, points the
 * rules engine statics at it, and then answers create, delete and posted-message traffic on the
 * model's cache itself. Twins live in an in-memory dictionary keyed by twin id, so tests can read
 * their state directly. Dispose restores the host environment captured when the instance was
 * created and stops the server.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text;
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Client;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime;
using Aldator.Modules.DigitalTwin.RulesEngine.Tests;
using Microsoft.Extensions.Logging.Abstractions;

namespace Aldator.DigitalTwin.Client.Tests;

/// <summary>
/// The grid with the Thermostat rule model deployed (Aldator.Modules.DigitalTwin.RulesEngine.Client) and, in place of the twin hosting worker
/// that normally runs the model, handlers on the model's cache: "create" and "delete" invokes and
/// posted messages, run through the rules engine's own serialization and message processor.
/// </summary>
internal sealed class ThermostatWorker : IDisposable
{
    private readonly StateServer.Server _server;
    /// <summary>
    /// Captured before the constructor overwrites the static, so Dispose can restore it.
    /// </summary>
    private readonly RulesEngineHostEnvironment _environment = RulesEngineEnvironmentStatics.HostEnvironment;

    public ThermostatWorker()
    {
        _server = StateServer.Server.Start(0);
        ConnectionString = $"bootstrapGateways=127.0.0.1:{_server.Port}";
        Connection = GridConnection.Connect(ConnectionString);

        // The archive is disposed before ToArray so its entries are fully written; leaveOpen keeps
        // the memory stream usable after that.
        using var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(archive.CreateEntry("ModelDefinition-Thermostat.json").Open()))
        {
            writer.Write(ThermostatModel.Json);
        }
        DeploymentManager.AddRulesBasedModelToCacheAsync(zip.ToArray(), "Thermostat", Connection, NullLogger.Instance).GetAwaiter().GetResult();

        // These statics are set after deployment and stay in effect for the whole process until
        // Dispose restores the host environment.
        RulesEngineEnvironmentStatics.HostEnvironment = RulesEngineHostEnvironment.AldatorClientInvocationGrid;
        RulesEngineEnvironmentStatics.ConnectionStringToCache = ConnectionString;
        RulesEngineEnvironmentStatics.ModelName = "Thermostat";
        RulesEngineEnvironmentStatics.RulesEngineModelDefinition = null;

        var modelCache = new CacheBuilder<string, byte[]>("Thermostat", Connection).Build();
        ServiceEvents.SetSingleObjectInvokeAsyncHandler(modelCache, (key, args) => Task.FromResult(Invoke(key, args)));
        // Each posted payload is split into its messages, which run in order through the processor
        // on the twin stored under the key. Twins[key] throws when no twin has that key, which is
        // the error EndpointTests expects for t9.
        ServiceEvents.SetPostedEventHandler(modelCache, async (key, payload) =>
        {
            foreach (var message in MessageList.ParsePostEventPayload(payload.Bytes).Messages)
            {
                await Processor.ProcessMessageAsync(Context, Twins[key], message);
            }
        });

        // The column types the hosting publishes for loading the model's twins from CSV files.
        var columns = RuleBasedModelDefinition.GetProperties(Twin("probe").ModelDefinition.InstancePropertyDefinitions, true);
        new CacheBuilder<string, Dictionary<string, string>>(Constants.CsvPropertyInfoNamespace, Connection)
            .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<Dictionary<string, string>>)
            .Build()
            .AddOrUpdate("Thermostat", columns);
    }

    public string ConnectionString { get; }
    public GridConnection Connection { get; }
    public ConcurrentDictionary<string, RuleBasedDigitalTwinModel> Twins { get; } = new();
    public TestProcessingContext Context { get; } = new();
    private RuleBasedTwinMessageProcessor Processor { get; } = new();

    private static RuleBasedDigitalTwinModel Twin(string id)
    {
        var twin = new RuleBasedDigitalTwinModel();
        twin.Init(id, "Thermostat");
        return twin;
    }

    /// <summary>
    /// create deserializes the payload into a twin and adds it only if the key is free, so a
    /// repeated create keeps the first twin and answers ObjectAlreadyExists. delete answers
    /// ObjectNotFound for an absent key, and any other operation answers UnknownOperation.
    /// </summary>
    private byte[] Invoke(string key, SingleObjectInvokeArgs args)
    {
        var request = SmiRequestPayload.ParseSmiRequestPayload(args.Bytes);
        var status = SmiResponseStatus.UnknownOperation;
        if (args.OperationId == "create")
        {
            var twin = RuleBasedModuleSerialization.Deserialize<RuleBasedDigitalTwinModel>(new MemoryStream(request.Payload!));
            twin.Init(request.StringKey, "Thermostat");
            status = Twins.TryAdd(request.StringKey, twin) ? SmiResponseStatus.Success : SmiResponseStatus.ObjectAlreadyExists;
        }
        else if (args.OperationId == "delete")
        {
            status = Twins.TryRemove(request.StringKey, out _) ? SmiResponseStatus.Success : SmiResponseStatus.ObjectNotFound;
        }

        return new SmiResponsePayload { ResponseStatus = status }.ToBytes();
    }

    public void Dispose()
    {
        RulesEngineEnvironmentStatics.HostEnvironment = _environment;
        RulesEngineEnvironmentStatics.RulesEngineModelDefinition = null;
        _server.Dispose();
    }
}
