using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using Sydavan.Client;

namespace Sydavan.Compat.WSAF
{
    internal class Utils
    {
        public const int PART_NUM = 1024;
        public const int MAX_SYDAVAN_TIMEOUT_VALUE_IN_DAYS = 48;
        public const string HelpStrForAggrEx = @"Look at the embedded exceptions for important details.";

        // -100 identifies a callback that was registered to handle a failure in either (a) SYDAVAN event forwarding
        // response processing or (b) the WSAF Client internal processing that converts raw SYDAVAN events into discrete WSAF
        // invocation parameter. In some sense, -100 is a registration that the WSAF Client has maintains internally, so that
        // we can dispatch failure conditions packaged as DataCacheNotificationDescriptor instances to the callback.
        public const long FAILURE_CALLBACK_REGID = -100;

        // Version numbers are 32-bit integers that wrap around,
        // so plain == and < don't work.
        protected static Boolean SYS_SEQNO_LT(UInt32 a, UInt32 b, UInt32 max, UInt32 win)
        {
            return ((a < b) && (b - a <= win)) ||
                ((b < a) && (max - a + b < win));
        }

        internal static Boolean SYDAVAN_OBJ_VER_LT(UInt32 ver1, UInt32 ver2)
        {
            return SYS_SEQNO_LT(ver1, ver2, 0xffffffff, 0x7fffffff);
        }

        internal static String GetNestedExceptionList(Exception exception)
        {
            var r = new StringBuilder(200);
            String sep = "";

            while (exception != null)
            {
                r.Append(sep).Append(exception.GetType().Name).Append(": ").Append(exception.Message);
                exception = exception.InnerException;
                sep = " --> ";
            }
            return r.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static String GetCurrentMethod()
        {
            StackTrace st = new StackTrace();
            StackFrame sf = st.GetFrame(1);
            return sf.GetMethod().Name;
        }

        internal static string GetInternalRegionName(string cacheName, string region)
        {
            return String.Format("{0}NC:{1}_R:{2}", DataCache.REGION_NAMESPACE_PREFIX, cacheName, region);
        }
    }
}
