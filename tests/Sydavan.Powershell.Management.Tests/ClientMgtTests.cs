/*
 * Runs pwsh scripts against a PwshSession's server to check SydavanRoot's object model. It covers
 * the local store's heat map and remote clients, its object-memory figures after a large value is
 * written straight over the wire protocol, and the StoreStatusChanged event raised by auto-refresh
 * once every host has left. Each test owns its own session, and xUnit disposes it after the test.
 */
namespace Sydavan.Powershell.Management.Tests;

/// <summary>Sydavan.ClientMgt's own object model (what the console uses beside the cmdlets), run in pwsh against the stand-in.</summary>
public sealed class ClientMgtTests : IDisposable
{
    readonly PwshSession _s = new();

    public void Dispose() => _s.Dispose();

    [Fact]
    public void TheLocalStoreHasItsHeatMapAndNoStoreAccessWithoutTheGeoServerLicence()
    {
        // Each block prints "name=value" so the assertions can find its result in the merged
        // output with Contains.
        string output = _s.Run(@"
            Run { $r = New-Object Sydavan.ClientMgt.SydavanRoot; $r.LocalStore.HeatMap.Refresh(); 'idle parts on this host=' + @($r.LocalStore.HeatMap | Where-Object { $_.HostIP.ToString() -eq '127.0.0.1' -and $_.Status -eq 'Idle' }).Count }
            Run { $r = New-Object Sydavan.ClientMgt.SydavanRoot; $r.LocalStore.RemoteClients.Refresh(); 'remote clients=' + $r.LocalStore.RemoteClients.Count }
            Run { $r = New-Object Sydavan.ClientMgt.SydavanRoot; 'store access=' + ($null -eq $r.StoreAccessConfigurations) + ' client config=' + ($null -eq $r.RemoteClientConfig) }");
        Assert.Contains("idle parts on this host=1024", output);
        Assert.Contains("remote clients=0", output);
        // Both properties are null without the licence, so each comparison prints True.
        Assert.Contains("store access=True client config=True", output);
    }

    [Fact]
    public void TheLocalStoreGivesItsObjectMemoryInMegabytes()
    {
        using (var c = new GridWire.WireConnection("127.0.0.1", _s.Server.Port))
        {
            Assert.Equal("OK", c.Call("NS", "1001", GridWire.Wire.B64("big"))[0]);
            // One value of 1536 × 1024 characters is stored, which is 1536 KB or 1.5 MB; the
            // expected "mb=2" shows that the megabyte figure is not truncated.
            Assert.Equal("Added", c.Call("PUT", "1001", GridWire.Wire.B64("k"), GridWire.Wire.B64(new string('v', 1536 * 1024)), "0", "Absolute", "None", "0")[0]);
        }
        string output = _s.Run(@"
            Run { $s = (New-Object Sydavan.ClientMgt.SydavanRoot).LocalStore; 'kb=' + $s.ObjectMemoryKBytes + ' mb=' + $s.ObjectMemoryMegabytes }");
        Assert.Contains("kb=1536 mb=2", output);
    }

    [Fact]
    public void AutoRefreshTellsOfAHostThatLeavesTheStore()
    {
        // The event is subscribed before AutoRefresh is switched on, and $null = keeps the
        // subscription object out of the output; Wait-Event then allows up to 20 seconds for
        // StoreStatusChanged after Remove-AllHosts.
        string output = _s.Run(@"
            $store = (New-Object Sydavan.ClientMgt.SydavanRoot).LocalStore
            $null = Register-ObjectEvent -InputObject $store -EventName StoreStatusChanged -SourceIdentifier changed
            $store.AutoRefresh = $true
            Start-Sleep -Milliseconds 300
            Run { Remove-AllHosts }
            Run { 'event=' + ($null -ne (Wait-Event -SourceIdentifier changed -Timeout 20)) + ' status=' + $store.Status }");
        Assert.Contains("event=True status=Inactive", output);
    }
}
