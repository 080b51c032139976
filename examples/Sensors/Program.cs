/*
 * An example module package: a worker program built on the module hosting library (Aldator.Modules.Hosting). The grid runs it from the
 * package's zip in the invocation grid named after the zip. Its message module Readings counts the readings posted
 * to each sensor; its API module Limits keeps a limit per sensor, set and read through single-object invokes.
 * Started as "Sensors invoke <connection string> <module> <object id> <operation> [payload]", it makes one such invoke.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Sensors;

internal class Program
{
    static async Task Main(string[] args)
    {
        if (args.Length >= 5 && args[0] == "invoke")
        {
            await InvokeAsync(args[1], args[2], args[3], args[4], args.Length > 5 ? args[5] : "");
            return;
        }
        var builder = Host.CreateApplicationBuilder(args);
        var gridConnection = GridConnection.Connect(builder.Configuration.GetValue<string>("AldatorConnString")!);
        builder.Services.AddHttpClient();
        builder.Services.AddSingleton(gridConnection);
        builder.Services.AddSingleton(new MetricsManager(gridConnection));
        builder.Services.AddSingleton<ModulePackage>();
        builder.Services.AddSingleton<IInvocationGridStartup, Startup>();
        builder.Services.AddHostedService<InvocationGridService>();
        builder.Build().Run();
    }

    /// <summary>Invokes an operation of an API module on one of its objects, as a client program does, and prints the answer.</summary>
    static async Task InvokeAsync(string connectionString, string module, string objectId, string operation, string payload)
    {
        var cache = new CacheBuilder<string, byte[]>(module, GridConnection.Connect(connectionString)).Build();
        var request = new SmiRequestPayload { StringKey = objectId, Payload = Encoding.UTF8.GetBytes(payload) };
        var response = await cache.SingleObjectInvokeAsync(objectId, operation, request.ToBytes());
        if (response.Result != ServerResult.InvokeCompleted)
        {
            Console.WriteLine(response.Result);
            return;
        }
        var answer = SmiResponsePayload.ParseSmiResponsePayload(response.ResultObject);
        Console.WriteLine($"{answer.ResponseStatus} {Encoding.UTF8.GetString(answer.Payload ?? [])}");
    }
}

/// <summary>Registers the package's modules (the names its appsettings.json lists under AldatorModules).</summary>
internal class Startup(ModulePackage modulePackage) : IInvocationGridStartup
{
    public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName)
    {
        modulePackage.AddMsgModule<Sensor, ReadingsProcessor>("Readings");
        modulePackage.AddApiModule<Limit, LimitsApi>("Limits");
        logger.LogInformation("Modules Readings and Limits are running in invocation grid {IgName}.", igName);
    }
}

public class Sensor
{
    public int Count { get; set; }
    public double Last { get; set; }
}

/// <summary>Each message is a JSON object such as {"value":21.5}: counts it and keeps its value.</summary>
public class ReadingsProcessor : MessageProcessor<Sensor>
{
    public override Task<ProcessingResult> ProcessMessageAsync(MessageProcessingContext<Sensor> context, Sensor sensor, byte[] message)
    {
        sensor.Count++;
        sensor.Last = JsonDocument.Parse(message).RootElement.GetProperty("value").GetDouble();
        return Task.FromResult(ProcessingResult.Success);
    }

    public override Sensor CreateObject(string moduleName, string objectId) => new();
}

public class Limit
{
    public double Value { get; set; }
}

/// <summary>"set" stores the number sent (making the sensor's limit if it is new); "get" answers it.</summary>
public class LimitsApi : ApiProcessor<Limit>
{
    [SydavanApiMethod(OperationId = "set", LockingMode = ApiProcessorLockingMode.Exclusive, ObjNotFoundBehavior = ObjNotFoundBehavior.Create)]
    public Task<InvokeResult> SetAsync(ApiProcessingContext<Limit> context, Limit limit, byte[] payload)
    {
        limit.Value = double.Parse(Encoding.UTF8.GetString(payload), CultureInfo.InvariantCulture);
        return Answer(limit, ProcessingResult.Success);
    }

    [SydavanApiMethod(OperationId = "get")]
    public Task<InvokeResult> GetAsync(ApiProcessingContext<Limit> context, Limit limit, byte[] payload) => Answer(limit, ProcessingResult.NoChanges);

    static Task<InvokeResult> Answer(Limit limit, ProcessingResult result) =>
        Task.FromResult(new InvokeResult { ProcessingResult = result, ResultBytes = Encoding.UTF8.GetBytes(limit.Value.ToString(CultureInfo.InvariantCulture)) });

    public override Limit CreateObject(string moduleName, string objectId) => new();
}
