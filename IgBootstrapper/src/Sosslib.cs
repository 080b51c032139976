using Aldator.Client;
using System;
using System.Runtime.InteropServices;

namespace IgBootstrapper
{
    internal class Sosslib
    {
#if RELEASE
            const string SosslibName = "sydavan_svccli";
#else // DEBUG
        const string SosslibName = "sydavan_svccli";
#endif

        [DllImport(SosslibName)]
        private static extern int Sosslib_init();

        [DllImport(SosslibName)]
        private static extern void Sosslib_log(string message);

        static Sosslib()
        {
            int success = Sosslib_init();

            if (success != 1) { // success with Sosslib_init is denoted by this error result.
                throw new ApplicationException($"AldaTor sydavan_svccli client library could not be initialized ({success}). " +
                    $"The AldaTor service may not be installed, or the parameters file is corrupt/inaccessible.");
            }
        }

        public static void Log(string message)
        {
            if (string.IsNullOrWhiteSpace(message) == false)
                Sosslib_log("IG Bootstrapper: " + message);
        }

    }
}
