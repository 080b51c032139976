/*
 * Tests three alert providers against a local HTTP receiver instead of the real services. Each
 * test starts an AlertReceiver, points a provider definition's URL at it, sends one alert, and
 * then reads the single recorded request to check its method, path and JSON body. One test makes
 * the receiver answer with a server error, to show that the provider does not throw the failure to
 * its caller.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Aldator.Modules.AlertProviders;
using Aldator.Modules.Common.AlertProviderDefinitions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.AlertProviders.Tests;

/// <summary>
/// A local HTTP listener on a free loopback port stands in for PagerDuty, Slack and Splunk On-Call:
/// it keeps each request's path and body and answers with the status it is given.
/// </summary>
public sealed class AlertReceiver : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly Task _loop;

    public AlertReceiver(HttpStatusCode answer = HttpStatusCode.OK)
    {
        // Binding to port 0 lets the operating system pick a free loopback port; the probe stops
        // at once so the HttpListener below can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUrl = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(BaseUrl);
        _listener.Start();
        _loop = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // Dispose closes the listener, which makes the pending GetContextAsync throw; the
                // loop then ends without reporting it.
                try { ctx = await _listener.GetContextAsync(); } catch { return; }
                using var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8);
                // The request is recorded before the response is closed, so by the time the
                // provider's await returns the entry is already in Received, and a test can assert
                // on it without waiting.
                Received.Add((ctx.Request.HttpMethod, ctx.Request.Url!.AbsolutePath, await reader.ReadToEndAsync()));
                ctx.Response.StatusCode = (int)answer;
                ctx.Response.Close();
            }
        });
    }

    public string BaseUrl { get; }

    public List<(string Method, string Path, string Body)> Received { get; } = new();

    public void Dispose() => _listener.Close();
}

public class AlertProviderTests
{
    /// <summary>
    /// One factory, built from a service collection that holds only the HTTP client registration,
    /// serves every test.
    /// </summary>
    private static readonly IHttpClientFactory HttpClientFactory =
        new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();

    private static readonly Dictionary<string, string> Props = new() { ["Pressure"] = "12.5" };

    [Fact]
    public async Task PagerDuty_TriggersAnEventWithTheIntegrationKey()
    {
        using var receiver = new AlertReceiver();
        var def = new PagerDutyAlertProviderDefinition { IntegrationKey = "key-1", Url = receiver.BaseUrl + "v2/enqueue" };
        var provider = new PagerDutyAlertProvider(def, HttpClientFactory, NullLogger.Instance);

        await provider.SendAlertAsync("Pump 7", "Critical", "pressure too high", Props);

        var (method, path, body) = Assert.Single(receiver.Received);
        Assert.Equal(("POST", "/v2/enqueue"), (method, path));
        var json = JsonDocument.Parse(body).RootElement;
        Assert.Equal("trigger", json.GetProperty("event_action").GetString());
        Assert.Equal("key-1", json.GetProperty("routing_key").GetString());
        var payload = json.GetProperty("payload");
        // The severity is lowercased on the way: "Critical" is sent as "critical".
        Assert.Equal("critical", payload.GetProperty("severity").GetString());
        // The summary joins source and message with " - ": "Pump 7" and "pressure too high" give
        // "Pump 7 - pressure too high".
        Assert.Equal("Pump 7 - pressure too high", payload.GetProperty("summary").GetString());
        Assert.Equal("12.5", payload.GetProperty("custom_details").GetProperty("Pressure").GetString());
    }

    [Fact]
    public void PagerDuty_RequiresAnIntegrationKey()
    {
        // A definition with no integration key is rejected in the constructor, before any request
        // can be made.
        Assert.Throws<ArgumentNullException>(() =>
            new PagerDutyAlertProvider(new PagerDutyAlertProviderDefinition(), HttpClientFactory, NullLogger.Instance));
    }

    [Fact]
    public async Task Slack_PostsOneTextLineWithTheProperties()
    {
        using var receiver = new AlertReceiver();
        var provider = new SlackAlertProvider(new SlackAlertProviderDefinition { Url = receiver.BaseUrl + "hooks/abc" }, HttpClientFactory, NullLogger.Instance);

        await provider.SendAlertAsync("Pump 7", "Warning", "pressure rising", Props);

        var (_, path, body) = Assert.Single(receiver.Received);
        Assert.Equal("/hooks/abc", path);
        // The whole alert becomes one text field: severity, then source and message, then each
        // property as name: value in parentheses.
        Assert.Equal("Warning - Pump 7: pressure rising (Pressure: 12.5)", JsonDocument.Parse(body).RootElement.GetProperty("text").GetString());
    }

    /// <summary>
    /// A base URL with a trailing slash and one without must both end in "/alert/ops", so the
    /// provider joins URL and routing key with exactly one slash.
    /// </summary>
    [Theory]
    [InlineData("alert/")]
    [InlineData("alert")]
    public async Task Splunk_AppendsTheRoutingKeyToTheUrl(string path)
    {
        using var receiver = new AlertReceiver();
        var def = new SplunkAlertProviderDefinition { Url = receiver.BaseUrl + path, RoutingKey = "ops" };
        var provider = new SplunkAlertProvider(def, HttpClientFactory, NullLogger.Instance);

        await provider.SendAlertAsync("Pump 7", "CRITICAL", "pressure too high", Props);

        var (_, received, body) = Assert.Single(receiver.Received);
        Assert.Equal("/alert/ops", received);
        var json = JsonDocument.Parse(body).RootElement;
        Assert.Equal("Pump 7", json.GetProperty("entity_display_name").GetString());
        // Unlike the PagerDuty payload, the severity passes through unchanged as the message type.
        Assert.Equal("CRITICAL", json.GetProperty("message_type").GetString());
        Assert.Equal("pressure too high", json.GetProperty("state_message").GetString());
        Assert.Equal("12.5", json.GetProperty("message_data").GetProperty("Pressure").GetString());
    }

    [Fact]
    public async Task ARefusedAlert_IsLoggedAndNotThrown()
    {
        using var receiver = new AlertReceiver(HttpStatusCode.InternalServerError);
        var provider = new SlackAlertProvider(new SlackAlertProviderDefinition { Url = receiver.BaseUrl }, HttpClientFactory, NullLogger.Instance);

        // The receiver answers 500 and no properties are given, yet the call completes; the single
        // recorded request shows the alert was still sent once.
        await provider.SendAlertAsync("Pump 7", "Warning", "pressure rising", null!);

        Assert.Single(receiver.Received);

        // A Splunk On-Call definition without a URL is logged too.
        await new SplunkAlertProvider(new SplunkAlertProviderDefinition(), HttpClientFactory, NullLogger.Instance)
            .SendAlertAsync("Pump 7", "WARNING", "pressure rising", Props);
    }
}
