// Stand-in for the data grid client SDK's invocation-grid deployment API: the IG object is stored in
// the StateServer stand-in, which then has the IG bootstrapper start the IG's worker.
using System;
using System.Text;
using Aldator.Client.KeyEncoding;
using GridWire;

namespace Aldator.Client.GridDeployment
{
    /// <summary>How an invocation grid's worker program reaches the host. The numbers are the IG bootstrapper's.</summary>
    public enum IgDeploymentType
    {
        /// <summary>CodeLocation is the worker's working directory.</summary>
        Binary = 0,
        /// <summary>The worker's files are a zip archive stored with the IG; CodeLocation names its version.</summary>
        ZipArchive = 1,
        /// <summary>CodeLocation is a folder under the host's preinstalled-IG folder.</summary>
        ContentRootPath = 2,
        /// <summary>CodeLocation is the loopback port of a worker that is already running.</summary>
        AttachRunningWorker = 3,
    }

    public sealed class InvocationGridOptions
    {
        public bool EnableSimulationSupport { get; set; }
    }

    /// <summary>An invocation grid as the grid stores it.</summary>
    public sealed class InvocationGrid
    {
        public uint ID { get; internal set; }
        public string Name { get; internal set; }
        public IgDeploymentType IgDeploymentType { get; internal set; }
        public string CodeLocation { get; internal set; }
        public string ExectuableName { get; internal set; }
        public string Arguments { get; internal set; }
        internal byte[] StartupParameters { get; set; }
        internal bool EnableSimulationSupport { get; set; }

        internal static InvocationGrid FromWire(string[] r) => new InvocationGrid
        {
            // Retrieved igId name type codeLocation exe args startup simSupport
            ID = uint.Parse(r[1]),
            Name = Wire.Text(r[2]),
            IgDeploymentType = (IgDeploymentType)int.Parse(r[3]),
            CodeLocation = Wire.Text(r[4]),
            ExectuableName = Wire.Text(r[5]),
            Arguments = Wire.Text(r[6]),
            StartupParameters = Wire.Bytes(r[7]),
            EnableSimulationSupport = r[8] == "1",
        };
    }

    public static class InvocationGridExtensions
    {
        /// <summary>The invocation grid's id: a 32-bit FNV-1a hash of the name's UTF-8 bytes.</summary>
        public static uint ToInvocationGridId(this string invocationGridName) =>
            CacheNameExtensions.Fnv(Encoding.UTF8.GetBytes(invocationGridName ?? ""));
    }

    public static class InvocationGridManager
    {
        /// <summary>
        /// Deploys an invocation grid whose worker is preinstalled on the hosts (CodeLocation is the
        /// folder under the preinstalled-IG folder) and has the grid start its worker.
        /// </summary>
        public static void StartPreinstalledIG(GridConnection conn, string invocationGridName, string executableName,
            string arguments, string workingDirectory, byte[] startupParameters, InvocationGridOptions options = null)
        {
            if (string.IsNullOrWhiteSpace(invocationGridName)) throw new ArgumentException("An invocation grid needs a name.", nameof(invocationGridName));
            conn.Call("IG_DEPLOY", invocationGridName.ToInvocationGridId().ToString(), Wire.B64(invocationGridName),
                ((int)IgDeploymentType.ContentRootPath).ToString(), Wire.B64(workingDirectory), Wire.B64(executableName),
                Wire.B64(arguments), Wire.B64(startupParameters), "-", options?.EnableSimulationSupport == true ? "1" : "0");
        }

        /// <summary>
        /// Deploys an invocation grid whose worker's files travel with it as a zip archive (CodeLocation
        /// names the archive's version) and has the grid start its worker.
        /// </summary>
        public static void DeployZipIG(GridConnection conn, string invocationGridName, string executableName,
            string arguments, byte[] zipArchive, byte[] startupParameters, InvocationGridOptions options = null)
        {
            if (string.IsNullOrWhiteSpace(invocationGridName)) throw new ArgumentException("An invocation grid needs a name.", nameof(invocationGridName));
            string version;
            using (var sha = System.Security.Cryptography.SHA256.Create()) version = Convert.ToBase64String(sha.ComputeHash(zipArchive));
            conn.Call("IG_DEPLOY", invocationGridName.ToInvocationGridId().ToString(), Wire.B64(invocationGridName),
                ((int)IgDeploymentType.ZipArchive).ToString(), Wire.B64(version), Wire.B64(executableName),
                Wire.B64(arguments), Wire.B64(startupParameters), Wire.B64(zipArchive), options?.EnableSimulationSupport == true ? "1" : "0");
        }

        /// <summary>Sends a signal (RunSimulation: "flags time iterationMs") to the workers of an invocation grid; returns how many got it.</summary>
        public static int SignalIG(GridConnection conn, string invocationGridName, string signalName, string payload)
        {
            string[] r = conn.Call("IG_SIGNAL", invocationGridName.ToInvocationGridId().ToString(), Wire.B64(signalName), Wire.B64(payload));
            return r[0] == nameof(ServerResult.NotFound) ? 0 : int.Parse(r[1]);
        }

        /// <summary>Removes the invocation grid and stops its workers.</summary>
        public static void StopIG(GridConnection conn, string invocationGridName)
        {
            string[] r = conn.Call("IG_STOP", invocationGridName.ToInvocationGridId().ToString());
            if (r[0] == nameof(ServerResult.NotFound)) throw new ObjectNotFoundException($"Invocation grid '{invocationGridName}' is not deployed.");
        }

        public static InvocationGrid RetrieveInvocationGridObject(GridConnection conn, uint invocationGridId)
        {
            string[] r = conn.Call("IG_GET", invocationGridId.ToString());
            if (r[0] == nameof(ServerResult.NotFound)) throw new ObjectNotFoundException($"Invocation grid {invocationGridId} is not deployed.");
            return InvocationGrid.FromWire(r);
        }

        /// <summary>The zip archive of a ZipArchive-deployed invocation grid.</summary>
        public static byte[] RetrieveZipFile(InvocationGrid ig, GridConnection conn)
        {
            string[] r = conn.Call("IG_ZIP", ig.ID.ToString());
            if (r[0] == nameof(ServerResult.NotFound)) throw new ObjectNotFoundException($"Invocation grid '{ig.Name}' has no zip archive.");
            return Wire.Bytes(r[1]);
        }
    }
}
