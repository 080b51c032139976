/*
 * Runs IgBootstrapper.dll in a child dotnet process and checks its exit code, its standard error
 * and what the worker it starts leaves behind. Each test first stores an InvocationGridRecord in
 * the in-process Server through Deploy, then calls RunBootstrapper with that record's id and the
 * server's port. Worker scripts write their environment, arguments and working folder to the
 * Output file, so the assertions can see how the worker was started. Folders made under the common
 * application data folder are listed in _cleanup and deleted with the temporary folder in Dispose.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using StateServer;
using Xunit;

namespace IgBootstrapper.Tests;

/// <summary>
/// The IG bootstrapper run as the grid runs it, "dotnet IgBootstrapper.dll igId serverPort", against
/// the grid stand-in, for each deployment type and its error paths.
/// </summary>
public sealed class IgBootstrapperTests : IDisposable
{
    static readonly string Bootstrapper = Path.Combine(AppContext.BaseDirectory, "IgBootstrapper.dll");
    static readonly string CommonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

    // No bootstrapper path: deploys are only stored, and each test runs IgBootstrapper itself.
    readonly Server _server = Server.Start(0, bootstrapperPath: "");
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own temporary
    /// folder.
    /// </summary>
    readonly string _temp = Directory.CreateTempSubdirectory("igboot").FullName;
    /// <summary>
    /// Folders outside _temp that a test creates; Dispose deletes them after stopping the server.
    /// </summary>
    readonly List<string> _cleanup = new();

    public void Dispose()
    {
        _server.Dispose();
        foreach (var dir in _cleanup.Append(_temp))
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }

    (int exitCode, string log) RunBootstrapper(params string[] args)
    {
        // Standard error carries the bootstrapper's log that the tests assert on.
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardError = true, RedirectStandardOutput = true };
        psi.ArgumentList.Add(Bootstrapper);
        foreach (var a in args) psi.ArgumentList.Add(a);
        // The bootstrapper gets the server's port in its environment as well as on its command
        // line. This also holds in the tests whose command-line port is missing or invalid.
        psi.Environment["SVCCLI_SERVER_PORT"] = _server.Port.ToString();
        using var p = Process.Start(psi)!;
        // Standard error is read to its end before WaitForExit, so the child cannot block on a
        // full pipe. The read returns once the process closes the stream.
        string log = p.StandardError.ReadToEnd();
        p.WaitForExit();
        return (p.ExitCode, log);
    }

    uint Deploy(string name, IgDeploymentType type, string codeLocation, string exe = "worker.sh", string arguments = "", byte[]? zip = null)
    {
        // The id is derived from the name, so tests use distinct names to keep their records
        // apart. The record is written under Grid.Sync, the lock the tests also take when reading
        // grid state.
        uint id = name.ToInvocationGridId();
        lock (_server.Grid.Sync)
            _server.Grid.InvocationGrids[id] = new InvocationGridRecord
            {
                Id = id, Name = name, DeploymentType = (int)type, CodeLocation = codeLocation,
                ExecutableName = exe, Arguments = arguments, Zip = zip ?? Array.Empty<byte>(),
            };
        return id;
    }

    /// <summary>A worker script (not marked executable) that records its IG id, server port, arguments and folder, then keeps running.</summary>
    const string RecordingWorker = "#!/bin/sh\necho \"$SYDAVAN_IG_ID $SYDAVAN_SERVER_PORT $1 $2 $(pwd)\" > \"$3\"\nsleep 6\n";

    /// <summary>
    /// Creates the folder, writes worker.sh with the given script and returns the folder so callers
    /// can use the result inline.
    /// </summary>
    string WorkerFolder(string dir, string script = RecordingWorker)
    {
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "worker.sh"), script);
        return dir;
    }

    string Output => Path.Combine(_temp, "worker.out");

    [Theory]
    [InlineData(new[] { "1", "2", "3" }, 2, "Incorrect number of arguments")]
    [InlineData(new[] { "ig", "721" }, 3, "Invalid IG ID value 'ig'")]
    [InlineData(new[] { "7", "70000" }, 4, "Invalid AldaTor server port '70000'")]
    public void WrongCommandLineIsLoggedAndAnsweredWithItsExitCode(string[] args, int exitCode, string message)
    {
        // The three rows cover three cases: too many arguments (exit 2), a non-numeric IG id (exit
        // 3) and a port above 65535 (exit 4).
        var (code, log) = RunBootstrapper(args);

        Assert.Equal(exitCode, code);
        Assert.Contains("IG Bootstrapper: " + message, log);
        // The same message must also reach the server's ServiceLog, which is read under Grid.Sync.
        lock (_server.Grid.Sync) Assert.Contains(_server.Grid.ServiceLog, l => l.Contains(message));
    }

    [Fact]
    public void UnknownInvocationGridEndsWithExitCode5()
    {
        // No record was deployed for id 12345, so the launch fails with exit code 5.
        var (code, log) = RunBootstrapper("12345", _server.Port.ToString());

        Assert.Equal(5, code);
        Assert.Contains("Error Launching IG 12345", log);
    }

    [Fact]
    public void BinaryDeploymentStartsTheWorkerInCodeLocationWithItsIdPortAndArguments()
    {
        string dir = WorkerFolder(Path.Combine(_temp, "bin"));
        // The doubled braces in the interpolated string leave the literal placeholders
        // {InvocationGridId} and {ServerPort} for the bootstrapper to fill in. Output becomes the
        // worker's third argument.
        uint id = Deploy("binary-ig", IgDeploymentType.Binary, dir, arguments: $"{{InvocationGridId}} {{ServerPort}} {Output}");

        var (code, log) = RunBootstrapper(id.ToString(), _server.Port.ToString());

        Assert.True(code == 0, log);
        string port = _server.Port.ToString();
        // The expected text has three parts. First come the id and port from the SYDAVAN_
        // environment variables, then the same two from the filled-in placeholders, then the
        // working folder, which must equal CodeLocation. For id 42 on port 5000 it reads "42 5000
        // 42 5000 <dir>".
        Assert.Equal($"{id} {port} {id} {port} {dir}", File.ReadAllText(Output).Trim());
    }

    [Fact]
    public void WorkerThatExitsAtOnceEndsWithExitCode7()
    {
        // It exits within the bootstrapper's first second of watching, after the bootstrapper has read its main module
        // (which a process already gone has none of: under load, a worker that exits in no time was reported as error 5).
        string dir = WorkerFolder(Path.Combine(_temp, "quits"), "#!/bin/sh\nsleep 0.3\nexit 3\n");
        // No arguments are set, so the script only sleeps briefly and exits with 3, which the log
        // must report.
        uint id = Deploy("quitting-ig", IgDeploymentType.Binary, dir);

        var (code, log) = RunBootstrapper(id.ToString(), _server.Port.ToString());

        Assert.True(code == 7, log);
        Assert.Contains("exited immediately with code 3", log);
    }

    [Fact]
    public void ContentRootPathRunsTheWorkerFromThePreinstalledFolder()
    {
        // A Guid-based folder name keeps runs from colliding in the shared preinstalled folder.
        string folder = "test-" + Guid.NewGuid().ToString("N");
        string dir = Path.Combine(CommonData, "aldator", "preinstalled-ig", folder);
        _cleanup.Add(dir);
        WorkerFolder(dir);
        // CodeLocation holds only the folder name, which the bootstrapper resolves under
        // aldator/preinstalled-ig in the common application data folder.
        uint id = Deploy("preinstalled-ig", IgDeploymentType.ContentRootPath, folder, arguments: $"a b {Output}");

        var (code, log) = RunBootstrapper(id.ToString(), _server.Port.ToString());

        Assert.True(code == 0, log);
        // EndsWith skips the id and port fields; only $1, $2 and the working folder are checked.
        Assert.EndsWith($"a b {dir}", File.ReadAllText(Output).Trim());
    }

    [Theory]
    [InlineData("/tmp", "must be relative to preinstalled folder")]
    [InlineData("apps/../../etc", "containing \"..\" are not permitted")]
    public void ContentRootPathOutsideThePreinstalledFolderIsRefused(string codeLocation, string message)
    {
        // The first row is an absolute path, and the second is a relative one that climbs out with
        // "..". Both must end with exit code 5 and their own message.
        uint id = Deploy("escaping-ig", IgDeploymentType.ContentRootPath, codeLocation);

        var (code, log) = RunBootstrapper(id.ToString(), _server.Port.ToString());

        Assert.Equal(5, code);
        Assert.Contains(message, log);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ZipArchiveIsUnpackedIntoItsVersionFolderAndOlderVersionsAreRemoved(bool anUnfinishedExtractionLeftTheVersionFolder)
    {
        // A unique IG name gives each run its own folder under aldator/ig.
        string name = "zip-ig-" + Guid.NewGuid().ToString("N");
        string igFolder = Path.Combine(CommonData, "aldator", "ig", name);
        _cleanup.Add(igFolder);
        // Any other folder in the IG folder counts as an older version and must be gone after the
        // run.
        string oldVersion = Path.Combine(igFolder, "older-version-folder");
        Directory.CreateDirectory(oldVersion);
        // Worked example of the rule noted below: without the trailing "==", the last 16
        // characters of CodeLocation are "A+k9Vv2Q8f3X/1pL". Replacing '+' and '/' with '_' gives
        // this folder name.
        string workerDir = Path.Combine(igFolder, "A_k9Vv2Q8f3X_1pL");
        // An earlier start stopped while unpacking: the version folder stands, the worker in it doesn't.
        if (anUnfinishedExtractionLeftTheVersionFolder)
            Directory.CreateDirectory(workerDir);
        // The archive is opened with leaveOpen, so disposing it finishes the archive inside zip
        // without closing the stream. ToArray afterwards then returns the complete bytes.
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var w = new StreamWriter(archive.CreateEntry("worker.sh").Open()))
            w.Write(RecordingWorker);
        // CodeLocation names the archive's version; the worker folder is its last 16 characters, '/' and '+' made '_'.
        uint id = Deploy(name, IgDeploymentType.ZipArchive, "AAAAAAAAAAAAAAAA+k9Vv2Q8f3X/1pL==", arguments: $"x y {Output}", zip: zip.ToArray());

        var (code, log) = RunBootstrapper(id.ToString(), _server.Port.ToString());

        Assert.True(code == 0, log);
        // The unpacked worker must be present in both cases, so an existing but empty version
        // folder is filled rather than treated as complete.
        Assert.True(File.Exists(Path.Combine(workerDir, "worker.sh")));
        Assert.False(Directory.Exists(oldVersion));
        Assert.EndsWith($"x y {workerDir}", File.ReadAllText(Output).Trim());
    }

    [Fact]
    public async Task AttachRunningWorkerSendsTheIgIdAndServerPortToTheWorkersPort()
    {
        // The test itself plays the running worker: it listens on a free loopback port and passes
        // that port as CodeLocation.
        var worker = new TcpListener(IPAddress.Loopback, 0);
        worker.Start();
        int workerPort = ((IPEndPoint)worker.LocalEndpoint).Port;
        uint id = Deploy("attached-ig", IgDeploymentType.AttachRunningWorker, workerPort.ToString());
        var received = Task.Run(() =>
        {
            using var c = worker.AcceptTcpClient();
            var buf = new byte[16];
            int n = 0, r;
            while ((r = c.GetStream().Read(buf, n, buf.Length - n)) > 0) n += r;
            return buf.Take(n).ToArray();
        });

        var (code, log) = RunBootstrapper(id.ToString(), _server.Port.ToString());

        Assert.True(code == 0, log);
        // WaitAsync limits the wait to 10 seconds in case the bootstrapper never connects.
        byte[] got = await received.WaitAsync(TimeSpan.FromSeconds(10));
        // Ten bytes are expected: 0, 0, 0, 1, then the IG id big-endian in four bytes, then the
        // low two bytes of the port, big-endian. For id 0x01020304 on port 5000 that is
        // 0,0,0,1,1,2,3,4,19,136.
        byte[] expected = [0, 0, 0, 1, (byte)(id >> 24), (byte)(id >> 16), (byte)(id >> 8), (byte)id,
            (byte)(_server.Port >> 8), (byte)_server.Port];
        Assert.Equal(expected, got);
        worker.Stop();
    }

    [Fact]
    public void AttachRunningWorkerWithoutAPortInCodeLocationEndsWithExitCode5()
    {
        // A CodeLocation that does not parse as a port is refused, ending with exit code 5.
        uint id = Deploy("attached-nowhere", IgDeploymentType.AttachRunningWorker, "not-a-port");

        var (code, log) = RunBootstrapper(id.ToString(), _server.Port.ToString());

        Assert.Equal(5, code);
        Assert.Contains("CodeLocation is not a valid network port", log);
    }
}
