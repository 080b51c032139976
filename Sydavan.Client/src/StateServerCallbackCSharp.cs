/*
 * Declares unsafe delegate signatures over raw native pointers for three callbacks. One is an
 * asynchronous completion carrying a handle, cookie, status, byte count, lock ticket, version and
 * flags; the others are an event on an object key and an invoke request.
 */
using System.Runtime.CompilerServices;

namespace Sydavan.Client
{
    unsafe delegate void StateServerAsyncCallbackWrapper(
        ManagedCallbackDescriptorBase* cdp,
        uint handle,
        void* cookie,
        uint status,
        uint readBytes,
        uint lockTicket,
        uint versionNumber,
        uint resultFlags);

    unsafe delegate int StateServerEventCallbackWrapper(
        SYDAVAN_OBJKEY* key,
        uint code);

    unsafe delegate int StateServerInvokeCallbackWrapper(
        SOSSLIB_INVOKE_PARAMS* invokeParams);
}
