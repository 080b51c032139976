/*
 * Holds a rule-based Thermostat twin model as JSON for the rules engine tests. It defines instance
 * properties with initial values, one incoming message property, three message rules, a recurring
 * timer with its own rule, a data collection tracking Temperature, and spike detection on
 * Temperature.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Tests;

/// <summary>A small rule-based model: message rules, a timer, a data collection shared between twins, spike detection.</summary>
internal static class ThermostatModel
{
    /// <summary>
    /// Rules run in the listed order, so Store copies Incoming.Temp into Temperature before TooHot
    /// tests it. TooHot fires only while Alarm is false, and it sets Alarm, so the alert and the
    /// Cooldown start happen once until Alarm is cleared. The Tick rule then adds 1 to Ticks every
    /// 60 seconds while Alarm stays true.
    /// </summary>
    public const string Json = """
    {
      "ModelName": "Thermostat",
      "LanguageVersion": "2",
      "InstancePropertyDefinitions": [
        { "Name": "Id", "Type": "String" },
        { "Name": "Model", "Type": "String" },
        { "Name": "Temperature", "Type": "Number", "InitialValue": 20 },
        { "Name": "Alarm", "Type": "Boolean", "InitialValue": false },
        { "Name": "Ticks", "Type": "Number" }
      ],
      "MessagePropertiesDefinition": { "Incoming": [ { "Name": "Temp", "Type": "Number" } ] },
      "MessageRules": [
        { "Name": "Store", "Text": "DO Temperature = Incoming.Temp" },
        { "Name": "TooHot", "Text": "IF Temperature > 30 AND Alarm = false THEN Alarm = true AND SEND_ALERT(\"critical\", \"Too hot\", \"Above 30\") AND START_TIMER(\"Cooldown\")" },
        { "Name": "Share", "Text": "DO PUT(\"Readings\", Id) // the last reading, for the other thermostats" }
      ],
      "TimerDefinitions": [
        { "Name": "Cooldown", "TimerType": "Recurring", "IntervalInSeconds": 60, "Rules": [ { "Name": "Tick", "Text": "IF Alarm = true THEN Ticks = Ticks + 1" } ] }
      ],
      "DataCollectionDefinitions": [ { "Name": "Readings", "PropertiesToTrack": [ "Temperature" ] } ],
      "PropertyAnomalyDetectionDefinitions": [
        { "PropertyName": "Temperature", "SpikeDetectionEnabled": true, "SpikeSeverity": "warning", "Size": 20 }
      ]
    }
    """;
}
