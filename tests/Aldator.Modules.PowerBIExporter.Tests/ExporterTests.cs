/*
 * Runs the Power BI exporter end to end in one process, with a sign-in server and a state server
 * on free ports. DataExporterManager starts the exporter grid, and the worker's Startup is run
 * with the parameters that grid was deployed with. A chart written to the exporter's cache must
 * then appear as one dataset named after the chart, holding one row. Stopping the exporter must
 * remove its invocation grid.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Modules.Common;
using Aldator.Modules.DataExporter.Client;
using Aldator.Modules.PowerBIExporter.IgHost;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.PowerBI.Api;
using Xunit;
using Constants = Aldator.Modules.PowerBIExporter.IgHost.Constants;

namespace Aldator.Modules.PowerBIExporter.Tests;

public class ExporterTests
{
    [Fact]
    public async Task TheStartedExporterTurnsChartDataWritesIntoRowsOfADatasetPerChart()
    {
        // Sign-in goes to the Azure AD stand-in, trusted for this test.
        var (signIn, certificate) = AzureAd.Program.Start(0);
        using var roots = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        roots.Open(OpenFlags.ReadWrite);
        // The sign-in server's certificate goes into the current user's root store so HTTPS calls
        // to it are accepted. The finally block removes it again even when an assertion fails.
        roots.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
        using var server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        try
        {
            Constants.AuthorityCommonUri = signIn.Urls.First() + "/";
            // Both endpoints are set before the worker is configured below, and the same API
            // address is used later to read the stored datasets back.
            Constants.PowerBIApiUri = "https://127.0.0.1:1/powerbi/";
            var conn = GridConnection.Connect($"bootstrapGateways=127.0.0.1:{server.Port}");
            string workspace = Guid.NewGuid().ToString();

            // The client starts the user's exporter grid; the worker gets the parameters the grid was deployed with.
            await DataExporterManager.StartExporterAsync(conn, "PowerBI Data Exporter", "Jane Doe", new Dictionary<string, string>
            {
                ["Azure AD Tenant ID"] = "tenant1", ["Azure AD Client ID"] = "client1", ["Azure AD Client Secret"] = "secret", ["Power BI Workspace ID"] = workspace,
            });
            byte[] startup;
            // The grid table is shared with the server's own threads, so it is read under its Sync
            // lock.
            lock (server.Grid.Sync) startup = server.Grid.InvocationGrids["__aldator_export_JaneDoe".ToInvocationGridId()].StartupParameters;
            new Startup().Configure(conn, NullLogger.Instance, startup, "__aldator_export_JaneDoe");

            // The web service writes chart data to the exporter's cache with write-behind.
            var charts = new CacheBuilder<string, object>("__aldator_export_data_JaneDoe", conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<object>, CamelCaseJsonSerialization.Deserialize<object>).Build();
            var policy = charts.GetPolicyBuilder();
            policy.BackingStoreMode = BackingStoreMode.WriteBehind;
            // Write-behind passes the write on to the backing store at this 50 ms interval, and
            // that is the path by which the chart reaches the exporter.
            policy.BackingStoreEventInterval = TimeSpan.FromMilliseconds(50);
            await charts.AddOrUpdateAsync("Pressure", new { timestamp = 1_700_000_000, values = new Dictionary<string, double> { ["Inlet"] = 12.4, ["Outlet"] = 7.0 } }, policy.Build());

            var api = new Uri(Constants.PowerBIApiUri);
            Assert.True(await Eventually(() => PowerBIClient.GetStoredDatasets(api, new Guid(workspace)).Count == 1));
            var dataset = PowerBIClient.GetStoredDatasets(api, new Guid(workspace)).Single();
            Assert.Equal("Pressure", dataset.Name);
            Assert.True(await Eventually(() => PowerBIClient.GetStoredRows(api, new Guid(workspace), dataset.Id, "Pressure").Count == 1));
            var row = (Dictionary<string, object>)PowerBIClient.GetStoredRows(api, new Guid(workspace), dataset.Id, "Pressure").Single();
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1_700_000_000).UtcDateTime, row["Timestamp"]);
            // 12.4 is read back as 12L and 7.0 as 7L, so the row holds these values as whole
            // numbers.
            Assert.Equal(12L, row["Inlet"]);
            Assert.Equal(7L, row["Outlet"]);

            await DataExporterManager.StopExporterAsync(conn, "PowerBI Data Exporter", "Jane Doe");
            lock (server.Grid.Sync) Assert.DoesNotContain("__aldator_export_JaneDoe".ToInvocationGridId(), server.Grid.InvocationGrids.Keys);
        }
        finally
        {
            roots.Remove(X509CertificateLoader.LoadCertificate(certificate.RawData));
            await signIn.StopAsync();
        }
    }

    private static async Task<bool> Eventually(Func<bool> condition)
    {
        // Polls every 100 ms for up to 15 s, about 150 checks. It returns false at the deadline,
        // so the calling Assert.True fails instead of the test hanging.
        var deadline = DateTime.UtcNow.AddSeconds(15);
        while (DateTime.UtcNow < deadline)
        {
            if (condition()) return true;
            await Task.Delay(100);
        }
        return false;
    }
}
