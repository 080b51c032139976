using System;
using System.Windows.Forms;

namespace DotNetBrowser
{
    static class Program
    {
        private static bool _showFullErrors;    // command line switch;
        private static ThreadingMode _threadingMode;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Check Admin rights. Need to be able
            // to read cache file.
            if (!new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator)){
                MessageBox.Show(Properties.Resources.ERR_NOT_ADMIN,
                    Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // look for reset switch in the command line arguments
            foreach(var switchVal in args){
                if(switchVal.ToUpper() == "/RESET" || switchVal.ToUpper() == "-RESET"){
                    Config.Reset();
                }
                if(switchVal.ToUpper() == "/FULLERRORS" || switchVal.ToUpper() == "-FULLERRORS") {
                    _showFullErrors = true;
                }
                if(switchVal.ToUpper() == "/MULTITHREADED" || switchVal.ToUpper() == "-MULTITHREADED") {
                    _threadingMode = ThreadingMode.ForceMulti;
                }
                if(switchVal.ToUpper() == "/SINGLETHREADED" || switchVal.ToUpper() == "-SINGLETHREADED") {
                    _threadingMode = ThreadingMode.ForceSingle;
                }
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var mainForm = new frmMain();
            try
            {
                Application.Run(mainForm);
            }
            catch (ObjectDisposedException) when (mainForm.IsDisposed)
            {
                // Mono disposes a main form that closes in its Load (no service, no licence) before showing it.
            }
        }
        internal static bool ShowFullErrors{
            get{ return _showFullErrors; }
        }

        internal static ThreadingMode ThreadingMode {
            get {
                return _threadingMode;
            }
        }
    }
}
