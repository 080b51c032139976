using System.Text.Json;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.Exporters;
using Aldator.Connectors.Common.MessageRecording;
using Xunit;

namespace Aldator.Connectors.Common.Tests;

public class ConnectorsTests
{
    [Fact]
    public void ConnectionTypes_AreFoundByTheirShownNameOrTheirName()
    {
        var type = ConnectionType.Undefined;
        Assert.Equal(ConnectionType.MessageRecording, type.FromUiFriendlyString("message recording"));
        Assert.Equal(ConnectionType.KafkaOnPrem, type.FromUiFriendlyString("KafkaOnPrem"));
        Assert.Throws<ArgumentException>(() => type.FromUiFriendlyString("Carrier pigeon"));
        Assert.Contains(ConnectionTypeExtensions.GetConnectionCategories().SelectMany(c => c.AvailableConnectionTypes),
            d => d.Name == "Message Recording" && d.Value == (int)ConnectionType.MessageRecording);
    }

    [Fact]
    public void ControlCommands_EnableAndSuspendAConnector()
    {
        var metadata = new MessageRecordingConnectorMetadata("rec", ConnectorState.Stopped);
        ConnectorMetadata.ModifyConnectorState(ConnectorControlCommand.Start, metadata);
        Assert.True(metadata.ConnectorState.HasFlag(ConnectorState.Enabled));
        ConnectorMetadata.ModifyConnectorState(ConnectorControlCommand.Suspend, metadata);
        Assert.False(metadata.ConnectorState.HasFlag(ConnectorState.Enabled));
        ConnectorMetadata.ModifyConnectorState(ConnectorControlCommand.Resume, metadata);
        Assert.Equal(ConnectorState.Enabled, metadata.ConnectorState);
    }

    [Fact]
    public void AnExportRow_IsReadFromItsJson()
    {
        var item = new ExporterWorkItem(JsonDocument.Parse("{\"timestamp\":1767225600,\"values\":{\"pressure\":12.5,\"count\":3}}").RootElement);
        Assert.Equal(1767225600, item.Timestamp);
        Assert.Equal(new[] { ("pressure", 12.5), ("count", 3.0) }, item.Values);
    }

    [Fact]
    public void HostMetadata_KeepsTheRecordingsTimesThroughItsJson()
    {
        var control = new MessageRecordingStateControl { Id = "r1", Name = "night", StartTime = 1767225600, Status = MessageRecordingStatus.Started };
        var back = MessageRecordingHostMetadata.FromJson(MessageRecordingHostMetadata.ToJson(
            new MessageRecordingHostMetadata(control, DateTimeOffset.FromUnixTimeSeconds(1767229200))));
        Assert.Equal(("r1", "night", MessageRecordingStatus.Started), (back.Id, back.Name, back.Status));
        Assert.Equal(3600, (back.StopTime - back.StartTime).TotalSeconds);
    }
}
