/*
 * Tests that the system statistics service derives its figures from metrics snapshots in the
 * grid's metrics namespace. The service returns null before any snapshot exists. Two snapshots
 * then give an average message size, and a later snapshot, taken after a wait of more than a
 * second, gives a message rate.
 */
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.Common.Diagnostics;
using Aldator.Modules.WebService.ServiceLayer.SystemStatistics;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class SystemStatisticsServiceTests
{
    [Fact]
    public async Task System_statistics_come_from_the_published_metrics_and_are_absent_before_any()
    {
        using var f = new GridFixture();
        using var ctx = f.NewContext();
        var svc = new SystemStatisticsService(ctx);
        // With no snapshots published, the statistics are null.
        Assert.Null(await svc.GetAsync(GridFixture.User, f.Key, "Default"));

        var metrics = new CacheBuilder<string, MetricsSnapshot>(Constants.MetricsNamespace, f.Grid)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MetricsSnapshot>).Build();
        // Worked example: the two snapshots hold 10 + 30 = 40 messages and 1000 + 1000 = 2000
        // bytes, so the average size is 2000 / 40 = 50. A first reading has no earlier one to
        // compare with, so the rate is 0.
        await metrics.AddOrUpdateAsync("DigitalTwin:T@h1", new MetricsSnapshot { Name = "T", Kind = "DigitalTwin", Host = "h1", MessagesProcessed = 10, BytesProcessed = 1000 });
        await metrics.AddOrUpdateAsync("Module:M@h2", new MetricsSnapshot { Name = "M", Kind = "Module", Host = "h2", MessagesProcessed = 30, BytesProcessed = 1000 });
        var stats = await svc.GetAsync(GridFixture.User, f.Key, "Default");
        Assert.Equal(50, stats!.AverageMessageSize);
        Assert.Equal(0, stats.MessagesPerSecond);

        // The wait gives more than one second between the two readings, so a rate can be computed.
        await Task.Delay(1100);
        // M goes from 30 to 60 messages, 30 more in a little over one second, which gives about 27
        // per second. The range 15 to 30 leaves room for timing.
        await metrics.AddOrUpdateAsync("Module:M@h2", new MetricsSnapshot { Name = "M", Kind = "Module", Host = "h2", MessagesProcessed = 60, BytesProcessed = 2500 });
        stats = await svc.GetAsync(GridFixture.User, f.Key, "Default");
        Assert.InRange(stats!.MessagesPerSecond, 15, 30);
    }
}
