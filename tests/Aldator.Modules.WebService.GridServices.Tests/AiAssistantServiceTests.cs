/*
 * Exercises the AI assistant service against a throwaway test deployment and a local chat server.
 * The server's URL goes into an in-memory configuration, so every language-model request the
 * service makes reaches that server, and the test reads it back from its Requests list. The first
 * test covers the stored user settings and the notification log: logging, filtering by time,
 * module, instance and type, and clearing. The second covers the calls that need the
 * organization's model key, and also which saved queries are listed for anomaly detection.
 */
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.AiAssistant;
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.QueryHistoricalData;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class AiAssistantServiceTests : IDisposable
{
    private readonly TestDeployment _d = new();
    /// <summary>
    /// Started on port 0; the test takes its address from Url rather than a fixed port.
    /// </summary>
    private readonly LlmChat.Server _llm = LlmChat.Server.Start(0);
    private readonly AiAssistantService _ai;
    private readonly ExternalOrganizationKey _org;

    public AiAssistantServiceTests()
    {
        // One configuration instance feeds both the prompt cache and the service, so both see the
        // same chat URL.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["AiAssistant:ChatCompletionsUrl"] = _llm.Url
        }).Build();
        _ai = new AiAssistantService(_d.Context, new AiPromptCache(configuration), configuration, NullLogger<AiAssistantService>.Instance);
        // Built from the deployment's external organization id; every language-model call below
        // takes it together with the deployment key.
        _org = new ExternalOrganizationKey(_d.Key.ExtOrgId);
    }

    public void Dispose()
    {
        // The chat server is disposed before the deployment that the service reads from.
        _llm.Dispose();
        _d.Dispose();
    }

    [Fact]
    public async Task SettingsAndNotificationLog()
    {
        // A fresh deployment has no stored settings for the user, so consent reads as false.
        Assert.False(_ai.GetSettings(TestDeployment.User, _d.Key).ConsentGiven);
        _ai.AddOrUpdateSettings(TestDeployment.User, _d.Key, new AiAssistantSettings { ConsentGiven = true, AiEnabled = true, DetectionRefreshInterval = 30 });
        Assert.Equal(30, _ai.GetSettings(TestDeployment.User, _d.Key).DetectionRefreshInterval);

        await _ai.LogAsync(TestDeployment.User, _d.Key, new AiMessageDetails { Type = AiMessageType.Anomaly, ModuleName = "Pump", InstanceId = "p1", Message = "hot", Timestamp = 10 });
        await _ai.LogAsync(TestDeployment.User, _d.Key, new AiMessageDetails { Type = AiMessageType.Info, ModuleName = "Valve", Message = "ok", Timestamp = 20 });
        // The two entries were logged at timestamps 10 and 20 and are expected back in that order.
        Assert.Equal(new[] { "hot", "ok" }, _ai.GetAiMessageHistory(TestDeployment.User, _d.Key, null, null).Select(m => m.Message));
        // A lower bound of 15 leaves out the entry stamped 10.
        Assert.Equal("ok", Assert.Single(_ai.GetAiMessageHistory(TestDeployment.User, _d.Key, 15, null)).Message);
        Assert.Equal("hot", Assert.Single(_ai.QueryAiMessageHistory(TestDeployment.User, _d.Key, null, null, null, "p1", null, null, null, AiMessageType.Anomaly)).Message);
        // Valve's only entry is Info, so asking for Anomaly entries from Valve yields nothing.
        Assert.Empty(_ai.QueryAiMessageHistory(TestDeployment.User, _d.Key, "Valve", null, null, null, null, null, null, AiMessageType.Anomaly));

        // Clearing by module name removes only that module's entries; a null name then clears the
        // rest.
        await _ai.ClearAiMessageHistoryAsync(TestDeployment.User, _d.Key, "Pump");
        Assert.Equal("Valve", Assert.Single(_ai.GetAiMessageHistory(TestDeployment.User, _d.Key, null, null)).ModuleName);
        await _ai.ClearAiMessageHistoryAsync(TestDeployment.User, _d.Key, null);
        Assert.Empty(_ai.GetAiMessageHistory(TestDeployment.User, _d.Key, null, null));
    }

    [Fact]
    public async Task LanguageModelTasksGoToTheConfiguredServiceWithTheOrganizationsKey()
    {
        _d.PutPumps(("p1", new() { Site = "North", Temperature = 80 }));
        var prompt = new AiPrompt { Prompt = "Which pumps run hot?" };
        // With no key stored on the organization, generating a response throws
        // ApplicationException.
        Assert.Throws<ApplicationException>(() => _ai.GenerateAiChatResponse(TestDeployment.User, _d.Key, _org, "Pump", prompt));

        _d.Context.Organizations.Single().OpenAIKey = "sk-test";
        _d.Context.SaveChanges();
        // The reply equals the prompt, so the chat server answers with the user's own text.
        Assert.Equal("Which pumps run hot?", _ai.GenerateAiChatResponse(TestDeployment.User, _d.Key, _org, "Pump", prompt).Response);
        var sent = Assert.Single(_llm.Requests);
        // The first message sent names the pump's Temperature property, which came from the pump
        // stored at the start of the test.
        Assert.Contains("Temperature", (string)sent["messages"]![0]!["content"]!);

        // Because the reply repeats the prompt, this JSON text comes back as the model's answer
        // and is read as the generated query.
        var generated = _ai.GenerateQuery(TestDeployment.User, _d.Key, _org, "Pump",
            new AiPrompt { Prompt = "{\"queryName\":\"hot\",\"propertyNames\":[\"Temperature\"],\"where\":\"Temperature > 50\"}" });
        // The model name comes from the argument and the filter from the JSON, and the query is
        // flagged as AI-generated.
        Assert.Equal(("Pump", "Temperature > 50", true), (generated.Query!.ModelName, generated.Query.Where, generated.Query.AIGenerated));
        Assert.Null(_ai.GenerateChart(TestDeployment.User, _d.Key, _org, "Pump", prompt).Chart);

        var history = new QueryHistoricalDataResult { QueryName = "hot", ModelName = "Pump" };
        // A history with no results throws before any request is made.
        Assert.Throws<Exception>(() => _ai.DetectQueryAnomalies(TestDeployment.User, _d.Key, _org, history));
        history.Results.Add(new QueryResult { QueryName = "hot", Items = { new() { ["Id"] = "p1", ["Temperature"] = 80m } } });
        Assert.Empty(_ai.DetectQueryAnomalies(TestDeployment.User, _d.Key, _org, history).Anomalies);

        _d.Context.Queries.Add(new Query { DeploymentId = 1, QueryName = "hot", ModelName = "Pump", PropertyNamesCollection = "Temperature", AnomalyDetectionEnabled = true });
        _d.Context.Widgets.Add(new Widget { DeploymentId = 1, WidgetName = "temps", ModelName = "Pump", StateField = "Temperature" });
        await _d.Context.SaveChangesAsync();
        var enabled = _ai.GetDetectionEnabledQueries(TestDeployment.User, _d.Key);
        // Only the query that has detection enabled is listed; the widget sets no such flag and is
        // not counted.
        Assert.Equal(("hot", 0), (Assert.Single(enabled.QueryNames), enabled.WidgetNames.Count));
    }
}
