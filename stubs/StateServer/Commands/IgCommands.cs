// Stand-in for the in-memory data grid server: invocation grids. A deployed IG is stored, and the server
// runs the IG bootstrapper with the IG id and its own port, as the grid's host service does;
// the bootstrapper starts (or attaches) the worker, which then joins the IG (IG_JOIN).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GridWire;

namespace StateServer.Commands
{
    internal static class IgCommands
    {
        /// <summary>
        /// IG_DEPLOY igId name type codeLocation executable arguments startupParameters zip simulation(0|1)
        /// → Added | Updated; then runs the bootstrapper for the IG.
        /// </summary>
        [Command("IG_DEPLOY")]
        static string Deploy(Session s, string[] a)
        {
            var g = s.Grid;
            uint id = uint.Parse(a[0]);
            var ig = new InvocationGridRecord
            {
                Id = id, Name = Wire.Text(a[1]), DeploymentType = int.Parse(a[2]), CodeLocation = Wire.Text(a[3]),
                ExecutableName = Wire.Text(a[4]), Arguments = Wire.Text(a[5]), StartupParameters = Wire.Bytes(a[6]),
                Zip = Wire.Bytes(a[7]), EnableSimulationSupport = a[8] == "1",
            };
            string result;
            lock (g.Sync)
            {
                result = g.InvocationGrids.ContainsKey(id) ? "Updated" : "Added";
                g.InvocationGrids[id] = ig;
            }
            RunBootstrapper(s.Server, ig);
            return result;
        }

        /// <summary>Runs "dotnet IgBootstrapper.dll igId port" and logs its exit code.</summary>
        static void RunBootstrapper(Server server, InvocationGridRecord ig)
        {
            if (!File.Exists(server.BootstrapperPath))
            {
                server.Grid.Log($"IG '{ig.Name}' ({ig.Id}) stored; no IG bootstrapper at {server.BootstrapperPath} to start its worker.");
                return;
            }
            var psi = new ProcessStartInfo("dotnet") { UseShellExecute = false };
            psi.ArgumentList.Add(server.BootstrapperPath);
            psi.ArgumentList.Add(ig.Id.ToString());
            psi.ArgumentList.Add(server.Port.ToString());
            // The bootstrapper sets these two for the worker itself; the native service library finds the server by SVCCLI_SERVER_PORT.
            psi.Environment.Remove("SYDAVAN_SERVER_PORT");
            psi.Environment.Remove("SYDAVAN_IG_ID");
            psi.Environment["SVCCLI_SERVER_PORT"] = server.Port.ToString();
            var p = Process.Start(psi);
            p.EnableRaisingEvents = true;
            p.Exited += (_, _) =>
            {
                lock (server.Grid.Sync) ig.BootstrapperExitCode = p.ExitCode;
                server.Grid.Log($"IG bootstrapper for '{ig.Name}' ({ig.Id}) exited with code {p.ExitCode}.");
            };
        }

        /// <summary>IG_GET igId → Retrieved igId name type codeLocation executable arguments startupParameters simulation | NotFound</summary>
        [Command("IG_GET")]
        static string Get(Session s, string[] a)
        {
            lock (s.Grid.Sync)
            {
                if (!s.Grid.InvocationGrids.TryGetValue(uint.Parse(a[0]), out var ig)) return "NotFound";
                return Wire.Join("Retrieved", ig.Id.ToString(), Wire.B64(ig.Name), ig.DeploymentType.ToString(), Wire.B64(ig.CodeLocation),
                    Wire.B64(ig.ExecutableName), Wire.B64(ig.Arguments), Wire.B64(ig.StartupParameters), ig.EnableSimulationSupport ? "1" : "0");
            }
        }

        /// <summary>IG_ZIP igId → Retrieved zip | NotFound</summary>
        [Command("IG_ZIP")]
        static string Zip(Session s, string[] a)
        {
            lock (s.Grid.Sync)
            {
                if (!s.Grid.InvocationGrids.TryGetValue(uint.Parse(a[0]), out var ig) || ig.Zip.Length == 0) return "NotFound";
                return Wire.Join("Retrieved", Wire.B64(ig.Zip));
            }
        }

        /// <summary>IG_JOIN igId pid listenerId → OK: a worker of the IG is running.</summary>
        [Command("IG_JOIN")]
        static string Join(Session s, string[] a)
        {
            lock (s.Grid.Sync)
            {
                if (!s.Grid.InvocationGrids.TryGetValue(uint.Parse(a[0]), out var ig)) return "NotFound";
                ig.WorkerPids.Add(int.Parse(a[1]));
                s.Grid.Log($"Worker {a[1]} joined IG '{ig.Name}' ({ig.Id}).");
                return "OK";
            }
        }

        /// <summary>IG_STOP igId → Removed | NotFound: removes the IG and ends its workers.</summary>
        [Command("IG_STOP")]
        static string Stop(Session s, string[] a)
        {
            int[] pids;
            lock (s.Grid.Sync)
            {
                if (!s.Grid.InvocationGrids.Remove(uint.Parse(a[0]), out var ig)) return "NotFound";
                pids = ig.WorkerPids.ToArray();
            }
            foreach (int pid in pids)
                try { Process.GetProcessById(pid).Kill(true); } catch (Exception) { }
            return "Removed";
        }

        /// <summary>IG_SIGNAL igId name payload → OK workersSignalled: RunSimulation (payload "flags time iterationMs"), RekeySimulation, StartRecording, StopRecording.</summary>
        [Command("IG_SIGNAL")]
        static string Signal(Session s, string[] a)
        {
            var listeners = s.Grid.FindListeners("SIGNAL", a[0]);
            foreach (var l in listeners) _ = l.SendEventAsync("SIGNAL", a[0], null, new[] { a[1], a[2] }, Grid.HandlerWait);
            return Wire.Join("OK", listeners.Count.ToString());
        }
    }
}
