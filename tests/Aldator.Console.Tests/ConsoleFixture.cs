/*
 * Starts the StateServer process, points environment variables at its port and at a fresh
 * temporary folder, saves settings that turn off first-run and update checks, then runs the main
 * window on its own STA thread and waits until it is shown. Tests reach into the window by
 * reflection (Field, Call, InvokePrivate) and move every access onto the UI thread with Ui or
 * Begin. WaitForForm, Answer and WaitUntil poll from the test thread, so a modal dialog opened
 * through Begin can be found and answered. xUnit shares one instance across the "console"
 * collection, so state one test leaves behind is seen by the next. Dispose closes the other
 * windows, ends the UI loop and kills the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aldator.Console;
using DevExpress.XtraEditors;
using Xunit;

namespace Aldator.Console.Tests
{
    /// <summary>
    /// The grid stand-in on a free loopback port, and the console's main window running on its own UI thread
    /// against it (through Sydavan.ClientMgt and the native management stand-in), with settings in a fresh folder.
    /// </summary>
    public sealed class ConsoleFixture : IDisposable
    {
        /// <summary>
        /// Started once per fixture; its first line of standard output carries the port it listens
        /// on.
        /// </summary>
        readonly Process _server;
        readonly Thread _ui;
        public int Port { get; }
        public string ConnectionString => "bootstrapGateways=127.0.0.1:" + Port;
        /// <summary>
        /// A new Guid per fixture keeps the settings folders of separate runs apart.
        /// </summary>
        public string TempDir { get; } = Path.Combine(Path.GetTempPath(), "console-tests-" + Guid.NewGuid().ToString("N"));
        public frmMain Form { get; private set; }
        /// <summary>
        /// Texts of the message boxes answered through Answer, in order; WaitForForm adds them to
        /// its timeout message.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        public ConsoleFixture()
        {
            Directory.CreateDirectory(TempDir);
            // Expects the StateServer project to be built in Debug under Root before the tests
            // run.
            string dll = Path.Combine(Root, "stubs", "StateServer", "bin", "Debug", "net10.0", "StateServer.dll");
            _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" 0") { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks until the server writes its first line; null means its output closed
            // first, so the process is treated as failed to start.
            string line = _server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("StateServer did not start");
            Port = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
            // Set for the whole test process before Config and the window are created, so code
            // reading them later sees this port and these folders.
            Environment.SetEnvironmentVariable("SVCCLI_SERVER_PORT", Port.ToString());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(TempDir, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(TempDir, "data"));

            // Saved before the window is constructed, so the window can load these values when it
            // starts.
            var config = new Config();
            config.FirstRun = false;
            config.UpdateCheckFrequency = UpdateCheckFrequency.Never;
            config.Save();

            // Set by either the Shown event or a failure, so the wait below ends in both cases.
            var shown = new ManualResetEventSlim();
            Exception failure = null;
            _ui = new Thread(() =>
            {
                try
                {
                    // Created on the UI thread so the window's handle belongs to it; every later
                    // Invoke and BeginInvoke runs there.
                    Form = new frmMain();
                    Form.Shown += (s, e) => shown.Set();
                    Application.Run(Form);
                }
                catch (Exception e) { failure = e; shown.Set(); }
            });
            // Windows Forms needs a single-threaded apartment on the thread that runs its message
            // loop.
            _ui.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive if the loop never ends.
            _ui.IsBackground = true;
            _ui.Start();
            // Neither Shown nor a failure within 60 seconds fails the fixture, and every test in
            // the collection with it.
            Assert.True(shown.Wait(TimeSpan.FromSeconds(60)), "the main window did not show");
            // An exception from building the window is thrown again here, on the thread that
            // creates the fixture.
            if (failure != null) throw failure;
        }

        /// <summary>The repository's root folder (the one holding Aldator.slnx).</summary>
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            // Climbs from the test assembly's folder one parent at a time; with no folder holding
            // the file, the path eventually becomes null and Path.Combine throws.
            string dir = Path.GetDirectoryName(typeof(ConsoleFixture).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "Aldator.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>A loopback port that is free now, for a stand-in to listen on.</summary>
        public static int FreePort()
        {
            // Port 0 lets the system assign an unused port, which is read back before the listener
            // is stopped so the caller can bind it.
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Runs on the UI thread.</summary>
        public T Ui<T>(Func<T> f) => (T)Form.Invoke(f);
        /// <summary>
        /// Both overloads use Control.Invoke, which blocks until the delegate has run on the
        /// window's thread and throws its exception back to the caller; a handler that opens a
        /// modal dialog therefore needs Begin instead.
        /// </summary>
        public void Ui(Action a) => Form.Invoke(a);

        public static T Field<T>(object o, string name)
        {
            // GetField does not return private fields declared on a base type, so each type up the
            // chain is asked in turn; the first match wins.
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(o);
            }
            // Thrown only after the whole chain has been searched; a field of the wrong type fails
            // in the cast instead.
            throw new MissingFieldException(o.GetType().Name, name);
        }

        /// <summary>Calls a private method (an event handler) of an object on the UI thread.</summary>
        public void Call(object o, string method, params object[] args)
        {
            // Looks only at methods visible from the runtime type; an exception thrown by the
            // method comes back wrapped in TargetInvocationException.
            var m = o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Ui(() => m.Invoke(o, args));
        }

        /// <summary>Calls a private method of an object on the current thread.</summary>
        public static object InvokePrivate(object o, string method, params object[] args) =>
            o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

        /// <summary>Starts an action on the UI thread without waiting (it may open a modal dialog).</summary>
        public void Begin(Action a) => Form.BeginInvoke(a);

        /// <summary>Waits for an open form of type T (a modal dialog) and returns it.</summary>
        public T WaitForForm<T>(Func<T, bool> match = null, int timeoutMs = 20000) where T : Form
        {
            // A modal dialog pumps messages on the UI thread, so each Ui call below still runs
            // while the dialog is open.
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                // Only visible forms count, so a form that is created but not yet shown is passed
                // over.
                var f = Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && (match == null || match(x))));
                if (f != null) return f;
                Thread.Sleep(50);
            }
            // The timeout message lists each open form with its caption, message-box text where
            // there is one, and the answers given so far.
            throw new TimeoutException("No " + typeof(T).Name + " opened; open: " +
                string.Join(", ", Ui(() => Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + "[" + f.Text + "]" + (f is XtraMessageBoxForm m ? "(" + m.MessageText + ")" : "")).ToList())) +
                "; answered: " + string.Join(" | ", Messages));
        }

        /// <summary>Waits for a message box, answers it, and returns its text.</summary>
        public string Answer(DialogResult answer, int timeoutMs = 20000)
        {
            var box = WaitForForm<XtraMessageBoxForm>(null, timeoutMs);
            string text = box.MessageText;
            // Recorded before answering, so a later timeout shows what this box said.
            Messages.Add(text);
            // Setting DialogResult on a form shown modally closes it and ends ShowDialog with that
            // result, letting the handler that opened it carry on.
            box.Invoke((Action)(() => { box.DialogResult = answer; }));   // on the box's own thread
            return text;
        }

        public void WaitUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            var sw = Stopwatch.StartNew();
            // The condition is checked before the clock, so one that already holds returns at
            // once; the timeout is raised only after a failed check past timeoutMs.
            while (!Ui(condition))
            {
                if (sw.ElapsedMilliseconds > timeoutMs) throw new TimeoutException("condition not met");
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            try
            {
                // BeginInvoke does not wait; other forms such as dialogs are closed before
                // ExitThread ends the UI thread's message loop.
                if (Form != null && !Form.IsDisposed)
                    Form.BeginInvoke((Action)(() =>
                    {
                        foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList()) f.Close();
                        Application.ExitThread();
                    }));
            }
            catch { }
            // Kill throws InvalidOperationException when the process has already exited.
            try { _server.Kill(); } catch (InvalidOperationException) { }
            _server.Dispose();
        }
    }

    /// <summary>
    /// Test classes marked with this collection share one ConsoleFixture, and xUnit runs them one
    /// after another rather than in parallel.
    /// </summary>
    [CollectionDefinition("console")]
    public class ConsoleCollection : ICollectionFixture<ConsoleFixture> { }
}
