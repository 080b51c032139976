namespace Aldator.Modules.Common.Diagnostics;

/// <summary>The counts of one module, twin model or connector on this host, as published to the grid.</summary>
public class MetricsSnapshot
{
    public string Name { get; set; } = string.Empty;

    public string Kind { get; set; } = string.Empty;

    public string Host { get; set; } = string.Empty;

    public long MessagesProcessed { get; set; }

    public long BytesProcessed { get; set; }

    public long IgFailures { get; set; }

    public DateTimeOffset Updated { get; set; }
}
