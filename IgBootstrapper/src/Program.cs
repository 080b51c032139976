using System;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Aldator.Client.GridDeployment;

namespace IgBootstrapper
{
    /// <summary>
    /// The IG Bootstrapper is an executable program that is called by 
    /// the AldaTor host and worker-service. The bootstrapper receives 
    /// two command line parameters: a matching invocation grid ID and
    /// the server port for the local AldaTor service. Using the ID,
    /// the bootstrapper retrieves an <see cref="InvocationGrid"/> object 
    /// from the AldaTor grid. Based on the IG's deployment type, it 
    /// launches the corresponding IG process.
    /// 
    /// For an IG deployment type of Binary and ContentRootPath, the 
    /// bootstrapper launches the IG worker process using the InvocationGrid's
    /// ExecutableName, WorkingDir, and Arguments properties. For an
    /// IG deployment type of ZipArchive, it creates a private working 
    /// folder in the local common application data folder, unpacks the 
    /// contents of the IG archive into that folder, and then launches the 
    /// IG's executable.
    /// </summary>
    internal class Program
    {
        static int Main(string[] args)
        {
            // This program runs without a user interface, and it runs rather quickly. Suppose that 
            // the process gets stuck in a deadlock where it cannot terminate on its own, or it requires
            // handholding or inputs at runtime. Attaching a debugger wuold allow remediation and recovery
            // in that case. The following exit thread provides a way for an attached debugger to keep
            // the process alive, while allowing the process to terminate on its own if no debugger is
            // attached. Statistically-wise, the process should rurx for only a tiny fraction of a second, 
            // but the 10-second deadline provides ample headroom in case the AldaTor host is under load.
            var cancelSelfDestruct = new ManualResetEventSlim();

            if (!Debugger.IsAttached) {
                SpawnSelfDestructThread(TimeSpan.FromSeconds(10), cancelSelfDestruct);
            }

            try {
                // This program should only even be spawned by an IG host process. The first argument
                // must be the IG ID, and the second argument must be the local server port.
                if (args.Length != 2) {
                    Sosslib.Log("Incorrect number of arguments to IG Bootstrapper. Expecting IG ID and local server port.");
                    return 2;
                }
                bool success = uint.TryParse(args[0], out uint igId);
                if (success == false) {
                    Sosslib.Log($"Invalid IG ID value '{args[0]}' passed as first argument to IG Bootstrapper.");
                    return 3;
                }
                success = ushort.TryParse(args[1], out ushort serverPort);
                if (success == false) {
                    Sosslib.Log($"Invalid AldaTor server port '{args[1]}' passed as second argument to IG Bootstrapper.");
                    return 4;
                }

                // Use the grid connection string to connect to the locally-running AldaTor host service.
                string gridConnectionString = $"bootstrapGateways=127.0.0.1:{serverPort};useSecure=false;maxPoolsize=4;eventConnectionCount=0";

                var grid = Aldator.Client.GridConnection.Connect(gridConnectionString);

                // Retrieve the matching IG object and process it my IG deployment type. The types Binary (0) and ContentRootPath (2) don't
                // require any special processing. They just need us to change our working folder to match the IG executable and/or its 
                // content files. Everything else should just work. The ZipFile type (1) tells us to retrieve the IG registration's zip
                // deployment archive and unpack its contents into a temporary folder on the local host, then use that temp folder as our
                // working folder within which to spawn the IG worker process.
                var ig = InvocationGridManager.RetrieveInvocationGridObject(grid, igId);

                string workingDir;
                switch (ig.IgDeploymentType)
                {
                    case IgDeploymentType.ContentRootPath:
                        // Treat CodeLocation as a path relative to the preinstalled IG folder on the current node:
                        string preinstalledIGFolder;
    
                        if (Path.IsPathRooted(ig.CodeLocation)) {
                            throw new ArgumentException(
                                "Working directory must be relative to preinstalled folder on AldaTor host(s). " +
                                @"The folder must be under C:\ProgramData\AldaTor Software\PreinstalledIG (Windows) or /usr/share/aldator/preinstalled-ig (Linux)",
                                "workingDir");
                        }
                        if (ig.CodeLocation.Contains("..")) {
                            throw new ArgumentException(
                                "Relative paths containing \"..\" are not permitted.",
                                "workingDir");
                        }

                        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
                            preinstalledIGFolder = Path.Join(
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                "AldaTor Software",
                                "PreinstalledIG");
                        }
                        else {
                            preinstalledIGFolder = Path.Join(
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                "aldator",
                                "preinstalled-ig");
                        }

                        workingDir = Path.Join(preinstalledIGFolder, ig.CodeLocation);
                        break;

                    case IgDeploymentType.Binary:
                        // Treat the CodeLocation as the working directory for the IG executable. No other processing required.
                        workingDir = ig.CodeLocation;
                        break;

                    case IgDeploymentType.ZipArchive:
                        // Cancel the self-destruct thread. It's safe to start unpacking the zip file.
                        cancelSelfDestruct.Set();
                        // Unpack the zip file into a local temporary folder, and use that folder as our working directory.
                        workingDir = WriteZipToTempDir(grid, ig);
                        break;

                    case IgDeploymentType.AttachRunningWorker:
                        // Assume that the IG has already been deployed to the current node, and simply attach it to this host's running worker service process.
                        AttachRunningWorkerProcess(ig, serverPort);
                        return 0;

                    default:
                        throw new NotSupportedException($"Unsupported IG deployment type {ig.IgDeploymentType}.");
                }

                // Change the bootstrap process's working directory for the IG executable and also any dynamically-deployed files:
                Environment.CurrentDirectory = workingDir;

                // Spawn and start the worker process.
                var startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;

                startInfo.EnvironmentVariables.Add("SYDAVAN_SERVER_PORT", serverPort.ToString());
                startInfo.EnvironmentVariables.Add("SYDAVAN_IG_ID", igId.ToString());

                string fileName = ig.ExectuableName;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) == false && fileName.TrimEnd().EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) {
                    // Trim away a sneaky ".exe" file extension, if present. Having it is harmless. The Windows ProcessStartInfo class will find and execute foo.exe if foo file extension was included.
                    fileName = fileName.TrimEnd().Substring(0, fileName.TrimEnd().Length - 4);
                }

                startInfo.FileName = fileName;
                startInfo.WorkingDirectory = workingDir;

                string arguments = ig.Arguments ?? string.Empty;

                // Do tag replacement on {InvocationGridId} and {ServerPort}. These may be useful for enabling request debugging
                // on current IG's host, or for connecting the IG worker processes to the server pool the IG host is running on.
                arguments = arguments.Replace("{InvocationGridId}", igId.ToString(), StringComparison.OrdinalIgnoreCase);
                arguments = arguments.Replace("{ServerPort}", serverPort.ToString(), StringComparison.OrdinalIgnoreCase);

                startInfo.Arguments = arguments;

                // If running on the current platform is Linux, mark the IG executable as being executable. We haven't yet found a straightforward way to
                // do this on Windows, so this section is conditional for Linux. Note that the File.SetUnixFileMode function Is in .Net 7 and later.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) == false) {
                    Chmod(startInfo);
                }

                Sosslib.Log($"Starting IG '{ig.Name}' ({igId}) | File: {startInfo.FileName} | Args: {startInfo.Arguments} | Local server port: {serverPort} | WorkingDir: {startInfo.WorkingDirectory}");

                var process = Process.Start(startInfo);

                if (process == null) {
                    Sosslib.Log($"Worker process for IG '{ig.Name}' failed to start.");
                    return 6;
                }

                if (process.MainModule != null) {
                    Sosslib.Log("Launching: '" + process.MainModule.FileName + "'.");
                }

                // Monitor the child process for several seconds to confirm that it didn't exit immediately with an error.
                for (int iWaitSeconds = 0; iWaitSeconds < 3; iWaitSeconds++) {
                    System.Threading.Thread.Sleep(1000);
                    process.Refresh();
                    if (process.HasExited) {
                        int exitCode = process.ExitCode;
                        Sosslib.Log($"Worker process for IG '{ig.Name}' exited immediately with code {exitCode}.");
                        return 7;
                    }
                }
            }
            catch (Exception exc) {
                Sosslib.Log("Error Launching IG " + args[0] + ": " + exc.ToString());
                return 5;
            }

            return 0;
        }

        /// <summary>
        /// Downloads an invocation grid's zip file deployment archive from AldaTor, and unpacks the archive's content into
        /// a temporary folder on the local node.
        /// </summary>
        /// <param name="grid">Connection to the current AldaTor host grid.</param>
        /// <param name="ig">IG descriptor class for the IG whose archive is to be unpacked.</param>
        public static string WriteZipToTempDir(Aldator.Client.GridConnection grid, InvocationGrid ig)
        {
            string igPath = GetIgFolderPath(ig);

            // Give each IG a unique folder within which to run its worker process, based on its code location field:
            string workerID = GenerateUniqueWorkerPath(ig);
            string workerPath = Path.Combine(igPath, workerID);

            // Use a previous worker process deployment, if one was already fully extracted, rather than downloading it and re-extracting it:
            string completionMarkerPath = workerPath + ".complete";
            if (Directory.Exists(workerPath) && File.Exists(completionMarkerPath)) {
                return workerPath;
            }

            byte[] zipfile = InvocationGridManager.RetrieveZipFile(ig, grid);

            // If the IG deploymne folder already exists, then delete any sub-directories for previous changes of the deployment's code location.
            // On the assumption that AldaTor administrators are not likely to update IG registrations all that often, this shouldn't add any 
            // significant overhead to the IG bootstrap process.
            if (Directory.Exists(igPath)) {
                var igDirectoryInfo = new DirectoryInfo(igPath);
                foreach (DirectoryInfo subFolder in igDirectoryInfo.EnumerateDirectories()) {
                    try {
                        if (subFolder.Name != workerID) {
                            File.Delete(subFolder.FullName + ".complete");
                            subFolder.Delete(true);
                            Sosslib.Log($"Removed old worker process deployment at {subFolder.FullName}");
                        }
                    }
                    catch (Exception exc) {
                        Sosslib.Log($"Unable to delete old worker process deployment at {subFolder.FullName}. {exc.Message}");
                    }
                }
            }

            // Extract the zip archive data into the worker process folder.
            var zipStream = new MemoryStream(zipfile);
            var zip = new ZipArchive(zipStream);
            zip.ExtractToDirectory(workerPath, true);
            File.WriteAllText(completionMarkerPath, string.Empty);

            return workerPath;
        }

        static string GenerateUniqueWorkerPath(InvocationGrid ig)
        {
            string workerPath = ig.CodeLocation.TrimEnd('=').Replace('/', '_').Replace('+', '_');
            return workerPath.Substring(workerPath.Length - 16);
        }

        /// <summary>
        /// Generates a path for the folder where zip-deployed IGs are stored on a host.
        /// </summary>
        /// <param name="ig">IG descriptor class for the IG whose folder path is reported.</param>
        /// <returns>The file path of the IG's deployment archive folder.</returns>
        static string GetIgFolderPath(InvocationGrid ig)
        {
            string localCommonDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // Replace any file-name-invalid (NTFS) characters in the IG's name so it may be safely used as a leaf in a local file path.
            // For Windows, we're following the doctinical NTFS file naming scheme. For Linux, we just want to err on the liberal side.
            string igName = ig.Name;
            foreach (char fileNameChar in Path.GetInvalidFileNameChars()) {
                igName = igName.Replace(fileNameChar, '_');
            }

            string result;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
                result = Path.Combine(localCommonDataPath, "AldaTor Software", "IG", igName);
            }
            else {
                result = Path.Combine(localCommonDataPath, "aldator", "ig", igName);
            }

            return result;
        }

        /// <summary>
        /// Marks the program file for the specified process start info as executable.
        /// </summary>
        /// <param name="processStartInfo">The descriptor for the program to be marked as executable.</param>
        static void Chmod(ProcessStartInfo processStartInfo)
        {
            // Params validation
            if (processStartInfo == null) {
                throw new ArgumentNullException(nameof(processStartInfo));
            }

            if (string.IsNullOrWhiteSpace(processStartInfo.FileName)) {
                throw new InvalidOperationException($"{nameof(processStartInfo)}.{nameof(ProcessStartInfo.FileName)} has not been set");
            }

            if (string.IsNullOrWhiteSpace(processStartInfo.WorkingDirectory)) {
                throw new InvalidOperationException($"{nameof(processStartInfo)}.{nameof(ProcessStartInfo.WorkingDirectory)} has not been set");
            }


            // Only apply file permissions if the file name portion of the path is not already rooted. Path.IsPathFullyQualified() isn't defined anywhere
            // here, so we'll test path rootedness directly. Besides, if the IG path is absolute and anchored at something like /usr/local/bin, the most 
            // likely outcome is that the IG host user violated the security restrictions on /usr/local/bin by not having write access to /usr/local/bin 
            // and by not having /usr/local/bin marked as executable by all users except the root user. Tagging the IG executable as executable is for
            // the user's own benefit, so they can run it later. If the AldaTor host can't tag the IG executable as executable, it shouldn't try.
            if (Path.IsPathRooted(processStartInfo.FileName) == true) {
                return;
            }

            // Use Path.Combine() here so that any executable extensions or anchor paths are maintained.
            var absPath = Path.Combine(processStartInfo.WorkingDirectory, processStartInfo.FileName);

            // If the file specified by absPath variable exists, mark it as executable.
            if (File.Exists(absPath) == true) {
                LinuxNative.MakeExecutable(absPath);
            }
        }

        /// <summary>
        /// Attaches the grid to an already-running worker process, with the worker processes's internal AldaTor connection point
        /// passed in the IG's code location field. The connection point is expected to be formatted as a TCP port number on the loopback interface (127.0.0.1).
        /// </summary>
        /// <param name="ig">IG descriptor class for the IG to be attached to a running worker process.</param>
        /// <param name="serverPort">The local AldaTor server port to be connected to the worker process.</param>
        static void AttachRunningWorkerProcess(InvocationGrid ig, ushort serverPort)
        {
            bool success = ushort.TryParse(ig.CodeLocation, out ushort workerPort);

            if (success == false) {
                throw new ArgumentException($"CodeLocation is not a valid network port: {ig.CodeLocation}");
            }

            if (workerPort == 0) {
                throw new ArgumentException($"The worker process's startup port cannot be zero.");
            }

            using (var port = new System.Net.Sockets.TcpClient(System.Net.Sockets.AddressFamily.InterNetwork) { NoDelay = true }) {
                // Connect to running worker process instance.
                try {
                    port.Connect(System.Net.IPAddress.Loopback, workerPort);
                }
                catch (Exception exc) {
                    // We're logging the fact that we couldn't connect, but we're not that worried. The grid will spawn another attempt at it shortly.
                    Sosslib.Log($"Unable to connect to a running IG worker process on port {ig.CodeLocation}: {exc.Message}");
                    return;
                }

                // Send the current AldaTor server port to the worker process.
                var ns = port.GetStream();

                // Send the data length. The length tells the worker process we're passing the IG ID, but it doesn't actually pass the ID.
                // This is just extra overhead retained for backward compatibility with older managed IG worker processes.
                byte[] buf = BitConverter.GetBytes(1);
                if (BitConverter.IsLittleEndian) Array.Reverse(buf);
                ns.Write(buf, 0, 4);

                // Send the IG ID. Like I said, older versions or managed IG worker processes expect to see the ID, even if they don't do anything with it.
                buf = BitConverter.GetBytes(ig.ID);
                if (BitConverter.IsLittleEndian) Array.Reverse(buf);
                ns.Write(buf, 0, 4);

                // Send the server port. This is the part the IG worker process absolutely needs.
                buf = BitConverter.GetBytes(serverPort);
                if (BitConverter.IsLittleEndian) Array.Reverse(buf);
                ns.Write(buf, 0, 2);

                ns.Flush();

                Sosslib.Log($"Attaching IG to existing worker process: '{ig.Name}' ({ig.ID}) | Worker process startup port: {ig.CodeLocation} | Local server port: {serverPort}");
            }
        }

        /// <summary>
        /// Spawns a background thread that will kill the bootstrapper process if it runs for longer than the specified deadline.
        /// </summary>
        /// <param name="deadline">Once this much time has elapsed, the background thread will kill the current process.</param>
        /// <param name="cancelSelfDestruct">Once signaled, the background thread ends without killing the process.</param>
        static void SpawnSelfDestructThread(TimeSpan deadline, ManualResetEventSlim cancelSelfDestruct)
        {
            var quitThread = new System.Threading.Thread(() => {
                // This thread and its associated manual reset event should only last as long as it takes Main() to set the reset event to the signaled
                // state. If the deadline expires before that happens, we'll assume that Main() entered a deadlocked state or went down a long-running blind alley.
                bool bExit = cancelSelfDestruct.Wait(deadline) == false;
                if (bExit == true) {
                    Environment.Exit(1);
                }
            });

            quitThread.IsBackground = true;
            quitThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            quitThread.Start();
        }
    }
}
