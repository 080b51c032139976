/*
 * Hosts the server the pwsh tests talk to and runs scripts in a fresh pwsh process. Fill and Count
 * speak the wire protocol directly to seed and check data. Run starts pwsh with the server's port
 * in its environment, imports the module, defines the Run helper and feeds the script on standard
 * input. Dir is a temporary directory that tests can write into; Dispose deletes it after stopping
 * the server.
 */
using System.Diagnostics;
using System.Text;
using GridWire;
using StateServer;

namespace Sydavan.Powershell.Management.Tests;

/// <summary>A StateServer stand-in on a free port, and pwsh runs of the module against it.</summary>
public sealed class PwshSession : IDisposable
{
    public readonly Server Server = Server.Start(0, bootstrapperPath: "");
    public readonly string Dir = Directory.CreateTempSubdirectory("mgmt-tests").FullName;

    /// <summary>Puts count objects of about 60 bytes into the named cache.</summary>
    public void Fill(string cacheName, uint appId, int count)
    {
        using var c = new WireConnection("127.0.0.1", Server.Port);
        // NS registers the cache name under the app ID before any PUT for that ID; each reply's
        // first field is checked, so a refused write fails the test at once.
        Assert.Equal("OK", c.Call("NS", appId.ToString(), Wire.B64(cacheName))[0]);
        for (int i = 0; i < count; i++)
            Assert.Equal("Added", c.Call("PUT", appId.ToString(), Wire.B64("key" + i), Wire.B64(new string('v', 60)), "0", "Absolute", "None", "0")[0]);
    }

    public int Count(uint appId)
    {
        using var c = new WireConnection("127.0.0.1", Server.Port);
        // The second field of the COUNT reply holds the object count.
        return int.Parse(c.Call("COUNT", appId.ToString())[1]);
    }

    static string Pwsh()
    {
        // PATH is split on ':' as on Unix-like systems, and the per-user .dotnet/tools folder is
        // searched last because global dotnet tools are installed there.
        foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(':')
                 .Append(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dotnet", "tools")))
            if (File.Exists(Path.Combine(dir, "pwsh"))) return Path.Combine(dir, "pwsh");
        throw new InvalidOperationException("pwsh (dotnet tool install --global PowerShell) is not installed.");
    }

    /// <summary>Imports the module in a new pwsh and runs the script; each error record comes out as a line "ERROR: message".</summary>
    public string Run(string script)
    {
        string module = Path.Combine(AppContext.BaseDirectory, "Sydavan.Powershell.Management.dll");
        var psi = new ProcessStartInfo(Pwsh()) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        // "-Command -" makes pwsh read its commands from standard input, and closing that stream
        // after the script ends the session.
        foreach (var a in new[] { "-NoProfile", "-NonInteractive", "-Command", "-" }) psi.ArgumentList.Add(a);
        psi.RedirectStandardInput = true;
        // Both variables hand the server's port to the pwsh process and the module it loads.
        psi.Environment["SVCCLI_SERVER_PORT"] = Server.Port.ToString();
        psi.Environment["SYDAVAN_SERVER"] = "127.0.0.1:" + Server.Port;
        psi.Environment["POWERSHELL_TELEMETRY_OPTOUT"] = "1";
        psi.Environment["POWERSHELL_UPDATECHECK"] = "Off";
        using var p = Process.Start(psi)!;
        var output = new StringBuilder();
        // Output and error lines arrive on separate threads, so both append to one builder under
        // its lock.
        p.OutputDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        p.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        // Plain-text rendering and silent progress keep escape codes and progress records out of
        // the text the tests search.
        p.StandardInput.WriteLine("$PSStyle.OutputRendering = 'PlainText'; $ProgressPreference = 'SilentlyContinue'");
        p.StandardInput.WriteLine($"Import-Module '{module}'");
        p.StandardInput.WriteLine("function Run([scriptblock]$block) { try { & $block 2>&1 | ForEach-Object { if ($_ -is [System.Management.Automation.ErrorRecord]) { 'ERROR: ' + $_.Exception.Message } else { $_ } } } catch { 'ERROR: ' + $_.Exception.Message } }");
        // Each line is trimmed because the test scripts are indented verbatim strings.
        foreach (var line in script.Split('\n')) p.StandardInput.WriteLine(line.Trim());
        p.StandardInput.Close();
        Assert.True(p.WaitForExit(120_000), "pwsh did not finish");
        // The timed wait can return before the asynchronous readers have delivered their last
        // lines; the parameterless wait also waits for them, so the returned output is complete.
        p.WaitForExit();
        return output.ToString();
    }

    public void Dispose()
    {
        Server.Dispose();
        Directory.Delete(Dir, true);
    }
}
