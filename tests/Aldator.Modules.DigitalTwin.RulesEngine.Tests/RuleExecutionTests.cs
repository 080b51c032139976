/*
 * Runs the Thermostat rules directly through RuleBasedTwinMessageProcessor, with no grid.
 * CreateTwin deserializes a model definition, optionally edited by string replacement, initializes
 * a twin from it, and pairs the twin with a processor. TestProcessingContext records what the
 * rules do, and its settable clock drives spike and trend detection. Each fragment passed to
 * Replace must appear verbatim in ThermostatModel.Json; otherwise Replace changes nothing.
 */
using System.Text;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime;
using Newtonsoft.Json;
using Xunit;

namespace Aldator.Modules.DigitalTwin.RulesEngine.Tests;

public class RuleExecutionTests
{
    private static (RuleBasedDigitalTwinModel Twin, RuleBasedTwinMessageProcessor Processor) CreateTwin(string id, string json = ThermostatModel.Json)
    {
        var definition = JsonConvert.DeserializeObject<RuleBasedModelDefinition>(json)!;
        // The definition is assigned before Init, unlike DeploymentTests, where the twin gets its
        // definition from the grid.
        var twin = new RuleBasedDigitalTwinModel { ModelDefinition = definition };
        twin.Init(id, definition.ModelName);
        return (twin, new RuleBasedTwinMessageProcessor(definition));
    }

    private static byte[] Message(string temp) =>
        Encoding.UTF8.GetBytes("{\"Properties\":{\"Temp\":{\"Type\":\"Number\",\"Value\":\"" + temp + "\"}}}");

    [Fact]
    public async Task MessageRulesUpdatePropertiesSendAlertsStartTimersAndShareData()
    {
        var (twin, processor) = CreateTwin("t1");
        var context = new TestProcessingContext();

        // 25 is not above 30, so Temperature updates but no alert or timer follows.
        await processor.ProcessMessageAsync(context, twin, Message("25"));
        Assert.Equal(25, double.Parse(twin.InstanceProperties["Temperature"].Value));
        Assert.Empty(context.Alerts);
        Assert.Empty(context.Timers);

        // 31.5 above 30 with Alarm false fires TooHot. It sets Alarm, sends one critical alert and
        // starts the Cooldown timer.
        await processor.ProcessMessageAsync(context, twin, Message("31.5"));
        Assert.Equal("True", twin.InstanceProperties["Alarm"].Value);
        var alert = Assert.Single(context.Alerts);
        Assert.Equal(("critical", "Too hot", "Above 30"), (alert.Severity, alert.Title, alert.Message));

        // The timer the rule started runs its own rules.
        var timer = context.Timers["Cooldown"];
        // The test calls the recorded timer callback twice itself. Ticks reaching 2 shows each run
        // adds 1.
        await timer("Cooldown", twin, context);
        await timer("Cooldown", twin, context);
        Assert.Equal(2, double.Parse(twin.InstanceProperties["Ticks"].Value));

        // The data collection was stored in the model's shared data under the twin's id.
        var shared = await context.SharedModelData.GetAsync("t1");
        // Shared data holds JSON for a SharedDataPayload whose properties carry the latest
        // Temperature, 31.5.
        var payload = JsonConvert.DeserializeObject<SharedDataPayload>(Encoding.UTF8.GetString(shared.Value))!;
        Assert.Equal(31.5, double.Parse(payload.Properties.Properties["Temperature"].Value));
    }

    [Fact]
    public async Task MessageWithUnparsableValueIsLoggedAndChangesNothing()
    {
        var (twin, processor) = CreateTwin("t1");
        var context = new TestProcessingContext();

        // "warm" cannot be parsed as a Number. Temperature stays at its initial 20, and the
        // failure only shows up in the log.
        await processor.ProcessMessageAsync(context, twin, Message("warm"));

        Assert.Equal(20, double.Parse(twin.InstanceProperties["Temperature"].Value));
        Assert.Contains(context.Logs, l => l.Message.Contains("Could not parse the value for Temp"));
    }

    [Fact]
    public async Task ChainedDivisionIsComputedFromTheLeft()
    {
        // 100 / 2 / 5 computed from the left gives 10. Computed from the right it would be 100 /
        // 0.4 = 250.
        var (twin, processor) = CreateTwin("t1", ThermostatModel.Json.Replace("DO Temperature = Incoming.Temp", "DO Temperature = Incoming.Temp / 2 / 5"));

        await processor.ProcessMessageAsync(new TestProcessingContext(), twin, Message("100"));

        Assert.Equal(10, double.Parse(twin.InstanceProperties["Temperature"].Value));
    }

    [Fact]
    public void PropertyWithAValueDiffersFromOneWithAnEmptyValue()
    {
        // A property with an empty Value is not equal to one holding 5, or true, even when both
        // have the same Type.
        var empty = new ModelPropertyObject { Type = ModelPropertyType.Number, Value = "" };
        Assert.False(ModelPropertyObject.CreateNewPropertyObject(ModelPropertyType.Number, 5).Equals(empty));
        empty.Type = ModelPropertyType.Boolean;
        Assert.False(ModelPropertyObject.CreateNewPropertyObject(ModelPropertyType.Boolean, true).Equals(empty));
    }

    [Fact]
    public async Task SpikeInAPropertyIsReportedAsAnAnomalyAlert()
    {
        var (twin, processor) = CreateTwin("t1");
        var context = new TestProcessingContext();

        // 24 readings one second apart cycle through 20, 20.5 and 21 to build a steady history.
        // Then a jump to 28 must raise exactly one warning spike alert naming 'Temperature'.
        for (var i = 0; i < 24; i++)
        {
            // Detection reads time from the context, so the clock is moved forward one second per
            // message.
            context.Now = context.Now.AddSeconds(1);
            await processor.ProcessMessageAsync(context, twin, Message((20 + (i % 3) * 0.5).ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        Assert.DoesNotContain(context.Alerts, a => a.Title.Contains("spike"));

        context.Now = context.Now.AddSeconds(1);
        await processor.ProcessMessageAsync(context, twin, Message("28"));

        var spike = Assert.Single(context.Alerts, a => a.Title.Contains("spike"));
        Assert.Equal("warning", spike.Severity);
        Assert.Contains("'Temperature'", spike.Message);
    }

    [Theory]
    [InlineData(50)]
    [InlineData(20)]
    public async Task RisingValuesAfterAFlatPeriodAreReportedAsATrendChange(int size)
    {
        // Replaces the spike definition with trend detection: threshold 10, a 60-second time
        // frame, severity info, and a window Size taken from the theory data (50 or 20).
        var json = ThermostatModel.Json.Replace(
            "{ \"PropertyName\": \"Temperature\", \"SpikeDetectionEnabled\": true, \"SpikeSeverity\": \"warning\", \"Size\": 20 }",
            "{ \"PropertyName\": \"Temperature\", \"TrendDetectionEnabled\": true, \"TrendSeverity\": \"info\", \"TrendDetectionThreshold\": 10, \"TrendDetectionTimeFrameInSeconds\": 60, \"Size\": " + size + " }");
        var (twin, processor) = CreateTwin("t1", json);
        var context = new TestProcessingContext();

        async Task SendAsync(double temperature)
        {
            context.Now = context.Now.AddSeconds(1);
            await processor.ProcessMessageAsync(context, twin, Message(temperature.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        // 120 flat readings of 20, one per second, must produce no trend alert.
        for (var i = 0; i < 120; i++)
        {
            await SendAsync(20);
        }

        Assert.DoesNotContain(context.Alerts, a => a.Message.Contains("change in trend"));

        // 60 readings rise by 0.1 each, from 20.1 to 26.0, over 60 seconds. Every trend alert must
        // be info and say "going Up".
        for (var i = 1; i <= 60; i++)
        {
            await SendAsync(20 + i * 0.1);
        }

        var trends = context.Alerts.Where(a => a.Message.Contains("change in trend")).ToList();
        Assert.NotEmpty(trends);
        Assert.All(trends, t => Assert.Equal("info", t.Severity));
        Assert.All(trends, t => Assert.Contains("going Up", t.Message));
    }

    [Fact]
    public async Task DataCollectionFlaggedByTheTrainedAlgorithmRaisesAnAlertAndAnEvent()
    {
        // Inserts an event list and an automated detection on the Readings data collection before
        // the property definitions array. Both refer to the provider name HeatDetector.
        var json = ThermostatModel.Json.Replace("\"PropertyAnomalyDetectionDefinitions\": [", """
            "EventListDefinitions": [ { "Name": "Anomalies", "DataCollectionName": "Readings", "RetentionPolicy": { "MaxCount": 10, "ExpirationInDays": 1 } } ],
            "DataCollectionAnomalyDetectionDefinitions": [
              { "DataCollectionName": "Readings", "IsAutomated": true, "MachineLearningAlgorithmReferenceName": "HeatDetector", "Severity": "error", "EventListName": "Anomalies" }
            ],
            "PropertyAnomalyDetectionDefinitions": [
            """);
        var (twin, processor) = CreateTwin("t1", json);
        var context = new TestProcessingContext();
        // The provider is registered under the reference name the definition uses, with a
        // threshold of 50.
        context.Providers["HeatDetector"] = new ThresholdDetector(50);

        await processor.ProcessMessageAsync(context, twin, Message("45"));
        Assert.DoesNotContain(context.Alerts, a => a.Title.StartsWith("Anomaly detected"));

        // 45 is below 50, so no alert. 60 is above, giving one error alert and one Anomalies entry
        // whose Temperature is 60.
        await processor.ProcessMessageAsync(context, twin, Message("60"));
        var alert = Assert.Single(context.Alerts, a => a.Title.StartsWith("Anomaly detected"));
        Assert.Equal("error", alert.Severity);
        var recorded = Assert.Single(twin.EventLists["Anomalies"]);
        Assert.Equal(60, double.Parse(recorded.Properties["Temperature"].Value));
    }

    /// <summary>A trained algorithm as the host hands it in: an anomaly above a threshold.</summary>
    private sealed class ThresholdDetector(float threshold) : Aldator.Modules.DigitalTwin.Abstractions.IAnomalyDetectionProvider
    {
        /// <summary>
        /// A reading counts as an anomaly when any value exceeds the threshold. Reported data is
        /// discarded.
        /// </summary>
        public bool DetectAnomaly(Dictionary<string, float> data) => data.Values.Any(v => v > threshold);

        public Task ReportAnomalyDataAsync(Dictionary<string, float> data, bool isAnomaly) => Task.CompletedTask;
    }
}
