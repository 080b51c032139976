/*
 * Drives the management module's cmdlets in pwsh and checks their printed results. It covers host
 * listing, parameters and statistics, adding and removing hosts, namespaces and clearing, store
 * tests, backup and restore, remote-store commands without a licence, the cache-style cmdlets and
 * unknown-host errors. Tests seed data with PwshSession.Fill, send one script per test and look
 * for lines in the merged output, where the Run wrapper turns each error into "ERROR: message".
 * Because Run catches errors, a failing command does not stop the later lines of the same script.
 */
namespace Sydavan.Powershell.Management.Tests;

/// <summary>The module's jobs, each run in pwsh against the StateServer stand-in.</summary>
public sealed class CmdletTests : IDisposable
{
    readonly PwshSession _s = new();

    public void Dispose() => _s.Dispose();

    [Fact]
    public void ListsHostsWithTheirParametersAndStatistics()
    {
        _s.Fill("orders", 1001, 25);
        string output = _s.Run(@"
            Run { Get-Host | ForEach-Object { 'host=' + $_.HostAddress + ' ' + $_.Status + ' local=' + $_.IsLocal } }
            Run { $p = Get-HostParameters -HostAddress 127.0.0.1; 'port=' + $p.ServerPort + ' mcast=' + $p.MulticastIP + ' mgtpack=' + $p.ManagementPackEnabled }
            Run { 'hostcount=' + (Get-HostStatistics -HostAddress 127.0.0.1).ObjectCount }
            Run { 'storecount=' + (Get-HostStatistics).ObjectCount + ' kb=' + (Get-HostStatistics).ObjectMemory }");
        Assert.Contains("host=127.0.0.1 Active local=True", output);
        Assert.Contains("port=721 mcast=224.0.0.17 mgtpack=False", output);
        Assert.Contains("hostcount=25", output);
        // The 25 filled values of 60 bytes come to 1500 bytes, which the statistics report as 2
        // KB.
        Assert.Contains("storecount=25 kb=2", output);
    }

    [Fact]
    public void SetsAHostParameterOnlyWhileTheHostIsInactive()
    {
        // The first port change is refused while the host is active; after Remove-Host -Wait
        // $true, the same change together with AutoJoin is expected to be accepted.
        string output = _s.Run(@"
            Run { Set-HostParameters -HostAddress 127.0.0.1 -ServerPort 7210 }
            Run { Remove-Host -HostAddress 127.0.0.1 -Wait $true }
            Run { Set-HostParameters -HostAddress 127.0.0.1 -ServerPort 7210 -AutoJoin $true }
            Run { $p = Get-HostParameters -HostAddress 127.0.0.1; 'port=' + $p.ServerPort + ' autojoin=' + $p.AutoJoin }
            Run { Set-HostParameters -HostAddress 127.0.0.1 -LicenseKey ABCD-1234 }
            Run { 'key=' + (Get-HostParameters -HostAddress 127.0.0.1).LicenseKey + '.' }");
        Assert.Contains("ERROR: Cannot change network interface, subnet mask, multicast usage, multicast IP address, or ports unless host is inactive.", output);
        Assert.Contains("port=7210 autojoin=True", output);
        Assert.Contains("ERROR: The license key is not valid.", output);
        // The rejected licence key leaves nothing stored, so the line reads "key=." with no text
        // before the dot.
        Assert.Contains("key=.", output);
    }

    [Fact]
    public void AddsRemovesAndRestartsAHost()
    {
        // Each command is tried twice: a second Remove-Host, given no address, reports the host
        // already inactive, and a second Add-Host reports it already joined.
        string output = _s.Run(@"
            Run { Remove-Host -HostAddress 127.0.0.1 -Wait $true; 'after remove: ' + (Get-Host).Status }
            Run { Remove-Host }
            Run { Add-Host -Wait $true; 'after add: ' + (Get-Host).Status }
            Run { Add-Host -HostAddress 127.0.0.1 }
            Run { Remove-AllHosts; 'after remove all: ' + (Get-Host).Status }
            Run { Restart-Host; 'after restart: ' + (Get-Host).Status }");
        Assert.Contains("after remove: Inactive", output);
        Assert.Contains("ERROR: Host 127.0.0.1 is already inactive.", output);
        Assert.Contains("after add: Active", output);
        Assert.Contains("ERROR: Host 127.0.0.1 already joined to the SYDAVAN store.", output);
        Assert.Contains("after remove all: Inactive", output);
        Assert.Contains("after restart: Active", output);
    }

    [Fact]
    public void ListsNamespacesAndClearsTheStore()
    {
        _s.Fill("orders", 1001, 12);
        _s.Fill("people", 1002, 3);
        string output = _s.Run(@"
            Run { Get-NamespaceInfo | ForEach-Object { 'ns=' + $_.Name + ' ' + $_.AppId + ' ' + $_.ObjectCount + ' ' + $_.SizeInBytes } }
            Run { Get-Namespace | ForEach-Object { 'name=' + $_.CacheName } }
            Run { Clear-Store }
            Run { 'after clear: ' + (Get-HostStatistics).ObjectCount }");
        // SizeInBytes here equals 60 bytes per object: 12 × 60 = 720 and 3 × 60 = 180.
        Assert.Contains("ns=orders 1001 12 720", output);
        Assert.Contains("ns=people 1002 3 180", output);
        Assert.Contains("name=people", output);
        Assert.Contains("after clear: 0", output);
        // Count asks the server directly over the wire, so this confirms that Clear-Store emptied
        // app 1001 in the store itself.
        Assert.Equal(0, _s.Count(1001));
    }

    [Fact]
    public void TestsTheStoreAndReportsAnInactiveStore()
    {
        string output = _s.Run(@"
            Run { Test-Store; 'tested' }
            Run { Remove-AllHosts }
            Run { Test-Store }");
        Assert.Contains("tested", output);
        // Test-Store succeeds on an active store, so 'tested' prints; after Remove-AllHosts it
        // reports the inactive store as an error.
        Assert.Contains("ERROR: The store is not active.", output);
    }

    [Fact]
    public void BacksUpAndRestoresAllHosts()
    {
        _s.Fill("orders", 1001, 40);
        // The interpolated string inserts the session directory, so PowerShell's own braces are
        // doubled; each while loop polls Backup-Status until it returns nothing, and the pause
        // before the second loop gives the restore time to show up there.
        string output = _s.Run($@"
            Run {{ Backup-AllHosts -BackupPath '{_s.Dir}' -BackupID b1 }}
            while ((Backup-Status -ErrorAction SilentlyContinue) -ne $null) {{ Start-Sleep -Milliseconds 100 }}
            Run {{ Clear-Store; 'cleared: ' + (Get-HostStatistics).ObjectCount }}
            Run {{ Restore-AllHosts -RestorePath '{_s.Dir}' -BackupID b1 -OverwriteObjects $true }}
            Start-Sleep -Milliseconds 200
            while ((Backup-Status -ErrorAction SilentlyContinue) -ne $null) {{ Start-Sleep -Milliseconds 100 }}
            Run {{ 'restored: ' + (Get-HostStatistics).ObjectCount }}
            Run {{ Backup-AllHosts -BackupPath '{_s.Dir}' -BackupID b1 }}
            Start-Sleep -Milliseconds 500
            Run {{ $b = (New-Object Sydavan.ClientMgt.SydavanRoot).LocalStore.BackRest; $b.Refresh(); 'summary: ' + $b.LastRunSummary }}");
        Assert.Contains("cleared: 0", output);
        Assert.Contains("restored: 40", output);
        // The backup file is expected to hold exactly one line for each of the 40 objects.
        Assert.Equal(40, File.ReadAllLines(Path.Combine(_s.Dir, "b1.sbk")).Length);
        // The second backup reuses ID b1 and fails; its failure is read from BackRest's
        // LastRunSummary after a Refresh, not from the cmdlet's output.
        Assert.Contains("summary: The backup failed: A backup with this ID already exists.", output);
    }

    [Fact]
    public void StopsABackupInProgress()
    {
        // 8000 objects are expected to keep the backup running long enough for Stop-Backup to
        // catch it, leaving the file with fewer than 8000 lines.
        _s.Fill("orders", 1001, 8000);
        string output = _s.Run($@"
            Run {{ Stop-Backup }}
            Run {{ Backup-AllHosts -BackupPath '{_s.Dir}' -BackupID big }}
            Run {{ 'in progress: ' + (Backup-Status).BackupID }}
            Run {{ Stop-Backup }}
            Run {{ $b = (New-Object Sydavan.ClientMgt.SydavanRoot).LocalStore.BackRest; $b.Refresh(); 'summary: ' + $b.LastRunSummary }}");
        // The first Stop-Backup comes before any backup has started, so it must fail.
        Assert.Contains("ERROR: No backup or restore is in progress.", output);
        Assert.Contains("in progress: big", output);
        Assert.Contains("summary: Backup has been cancelled", output);
        Assert.True(File.ReadAllLines(Path.Combine(_s.Dir, "big.sbk")).Length < 8000);
    }

    [Fact]
    public void RemoteStoreCommandsAreRefusedWithoutTheGeoServerLicence()
    {
        string output = _s.Run(@"
            Run { Add-RemoteStore -StoreName east -GatewayAddress 127.0.0.1 -ServerPort 721 -ManagementPort 720 }
            Run { 'stores: ' + @(Get-RemoteStoreParameters).Count }
            Run { Remove-RemoteStore -StoreName east }
            Run { Sync-AllRemoteStoreReplication; 'sync all done' }
            Run { 'licensed: ' + (New-Object Sydavan.ClientMgt.SydavanRoot).IsGeosLicensed }");
        // Add-RemoteStore is refused for lack of the licence, so no remote store exists; removing
        // one fails on store access, while syncing all remote stores finishes without an error.
        Assert.Contains("ERROR: The client is not licensed for GeoServer.", output);
        Assert.Contains("stores: 0", output);
        Assert.Contains("ERROR: Could not access store to complete request.", output);
        Assert.Contains("sync all done", output);
        Assert.Contains("licensed: False", output);
    }

    [Fact]
    public void DropinCacheCommandsWorkThroughTheHostCommands()
    {
        _s.Fill("orders", 1001, 5);
        // A namespace named in this form is expected to show up as cache "sales" with region
        // "east" beside its default region, while plain "orders" gets only Default_Region_orders.
        _s.Fill("__WSAF_R_NC:sales_R:east", 1003, 2);
        string output = _s.Run(@"
            Run { Get-CacheHost | ForEach-Object { 'cachehost=' + $_.HostAddress + ' ' + $_.Status } }
            Run { 'config port=' + (Get-CacheHostConfig -HostAddress 127.0.0.1).ServerPort }
            Run { 'cache stats=' + (Get-CacheStatistics).ObjectCount }
            Run { Get-Cache | ForEach-Object { 'cache=' + $_.CacheName + ' ' + ($_.HostToRegionMapping['127.0.0.1'] -join ',') } }
            Run { Get-CacheRegion | ForEach-Object { 'region=' + $_.HostAddress + ' ' + $_.CacheName + ' ' + $_.Region } }
            Run { Set-CacheHostConfig -HostAddress 127.0.0.1 -ServerPort 7300 }
            Run { Stop-CacheCluster; 'stopped: ' + (Get-CacheHost).Status }
            Run { Set-CacheHostConfig -HostAddress 127.0.0.1 -ServerPort 7300; 'config port=' + (Get-CacheHostConfig -HostAddress 127.0.0.1).ServerPort }
            Run { Start-CacheHost -HostAddress 127.0.0.1; 'started: ' + (Get-CacheHost).Status }
            Run { Stop-CacheHost -HostAddress 127.0.0.1; Start-CacheCluster; Restart-CacheCluster; 'cluster: ' + (Get-CacheHost).Status }");
        Assert.Contains("cachehost=127.0.0.1 Active", output);
        Assert.Contains("config port=721", output);
        // The 5 objects in orders and the 2 in the second namespace give 7.
        Assert.Contains("cache stats=7", output);
        Assert.Contains("cache=orders Default_Region_orders", output);
        Assert.Contains("cache=sales Default_Region_sales,east", output);
        Assert.Contains("region=127.0.0.1 sales east", output);
        // As with Set-HostParameters, the port change is refused until Stop-CacheCluster has made
        // the host inactive.
        Assert.Contains("ERROR: Cannot change network interface, subnet mask, multicast usage, multicast IP address, or ports unless host is inactive.", output);
        Assert.Contains("stopped: Inactive", output);
        Assert.Contains("config port=7300", output);
        Assert.Contains("started: Active", output);
        Assert.Contains("cluster: Active", output);
    }

    [Fact]
    public void ACmdletGivenAnUnknownHostAnswersWithItsOwnError()
    {
        string output = _s.Run(@"
            Run { Get-HostParameters -HostAddress 192.0.2.7 }
            Run { Add-Host -HostAddress 192.0.2.7 }
            Run { Get-HostStatistics -HostAddress 192.0.2.7 }
            Run { Set-CacheHostConfig -HostAddress 192.0.2.7 -ServerPort 7300 }");
        // Four cmdlets are given an unknown host, so exactly four lines must end in the not-found
        // message; the full output is shown if the check fails.
        Assert.True(4 == output.Split('\n').Count(l => l.TrimEnd().EndsWith("ERROR: Host 192.0.2.7 not found in group list.")), output);
    }
}
