/*
 * Declares managed delegate types for invoke, event and asynchronous callbacks. It also declares a
 * native exception pointer struct whose copy and destroy operations go straight to Module1
 * helpers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
    public delegate int StateServerInvokeCallbackHandler(SosslibInvokeParams invokeParams);
    public delegate int StateServerEventCallbackHandler(SydavanObjKey key, uint code);
    public delegate void StateServerAsyncCallbackHandler(int status, Async.AsyncCallbackArgs callbackArgs);
}

namespace std
{
    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct exception_ptr
    {
        public static unsafe void CopyFrom(exception_ptr* target, exception_ptr* source)
        {
            // When target is null, CopyFrom does nothing.
            if (target != null)
            {
                Module1.__ExceptionPtrCopy(target, source);
            }
        }

        public static unsafe void Destroy(exception_ptr* target)
        {
            Module1.__ExceptionPtrDestroy(target);
        }
	}
}
