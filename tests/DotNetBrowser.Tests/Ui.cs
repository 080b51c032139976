using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace DotNetBrowser.Tests
{
    /// <summary>
    /// Runs a test's steps on a Windows Forms thread of its own and answers the dialogs that open
    /// meanwhile (message boxes, the browser's dialogs) as a user would.
    /// </summary>
    internal static class Ui
    {
        private static Control s_invoker;
        private static Action<Form> s_handler;

        /// <summary>
        /// Runs body on the test run's one Windows Forms thread (Mono's forms keep to one thread);
        /// while it runs, handler is asked about each visible form every 50 ms.
        /// </summary>
        public static void Run(Action body, Action<Form> handler = null)
        {
            EnsureThread();
            Exception error = null;
            var done = new ManualResetEventSlim();
            s_invoker.BeginInvoke(new Action(() =>
            {
                s_handler = handler;
                try
                {
                    body();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    s_handler = null;
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
                    done.Set();
                }
            }));
            if (!done.Wait(TimeSpan.FromMinutes(2))) throw new TimeoutException("The UI steps did not finish.");
            if (error != null) throw new Exception("UI step failed", error);
        }

        private static void EnsureThread()
        {
            if (s_invoker != null) return;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                s_invoker = new Control();
                s_invoker.CreateControl();
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    var handler = s_handler;
                    if (handler == null) return;
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (f.Visible && f.IsHandleCreated) handler(f);
                    }
                };
                timer.Start();
                ready.Set();
                while (true) Application.Run(); // a program's Main run on this thread ends the loop when it ends

            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
        }

        /// <summary>Pumps the thread's messages until the condition holds.</summary>
        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("Condition not met in time.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Text of a message box (Mono's message-box form), or null for another form.</summary>
        public static string MessageText(Form f)
        {
            var field = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return field == null ? null : (string)field.GetValue(f);
        }

        /// <summary>Clicks, after the current message, the button of the form whose text is one of these.</summary>
        public static void Click(Form f, params string[] texts)
        {
            var button = All(f).OfType<Button>().FirstOrDefault(b => texts.Contains(b.Text.Replace("&", "")));
            var buttons = (Button[])f.GetType().GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f);
            if (button == null && buttons != null) button = buttons.FirstOrDefault(b => b != null && texts.Contains(b.Text.Replace("&", "")));
            if (button == null) throw new InvalidOperationException("No button " + string.Join("/", texts) + " on " + f.Text);
            f.BeginInvoke(new Action(button.PerformClick));
        }

        public static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (var d in All(child)) yield return d;
            }
        }

        public static T Field<T>(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public static object Call(object o, string name, params object[] args)
        {
            var m = o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            try
            {
                return m.Invoke(o, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
