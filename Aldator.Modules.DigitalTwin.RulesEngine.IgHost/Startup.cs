using System.Text.Json;
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.DigitalTwin.RulesEngine.Client;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime;
using Aldator.Modules.Hosting;
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.DigitalTwin.RulesEngine.IgHost;

/// <summary>
/// Reads the model name from the startup parameters Aldator.Modules.DigitalTwin.RulesEngine.Client deploys the worker with, points the rules engine at
/// the model's definition in the grid and registers the model's twins with Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime's rule-based processor; a model
/// whose definition has simulation rules is registered as a simulation module, so that Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime's simulation processor
/// runs them at each step of a simulation.
/// </summary>
internal class Startup(ModulePackage modulePackage) : IInvocationGridStartup
{
    public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName)
    {
        var startupParams = JsonSerializer.Deserialize<RulesEngineStartupParams>(startupParam)
            ?? throw new ArgumentException("The rules-engine worker's startup parameter names no model.", nameof(startupParam));

        RulesEngineEnvironmentStatics.HostEnvironment = RulesEngineHostEnvironment.AldatorClientInvocationGrid;
        RulesEngineEnvironmentStatics.ConnectionStringToCache = gridConnection.ConnectionString;
        RulesEngineEnvironmentStatics.ModelName = startupParams.ModelName;

        var definition = modulePackage.RulesEngineCache.Read(startupParams.ModelName).Value;
        if (definition?.SimulationRules?.Count > 0)
        {
            modulePackage.IsRulesBasedModel = true;
            modulePackage.AddSimulationModule<RuleBasedDigitalTwinModel, RuleBasedTwinSimulationProcessor, RuleBasedTwinMessageProcessor>(startupParams.ModelName);
        }
        else
        {
            modulePackage.AddRuleBasedDigitalTwinModule<RuleBasedDigitalTwinModel, RuleBasedTwinMessageProcessor>(startupParams.ModelName);
        }
        logger.LogInformation("Rule model {ModelName} is running in invocation grid {IgName}.", startupParams.ModelName, igName);
    }
}
