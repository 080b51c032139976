// Stand-in for the data grid client SDK's event registration: a worker process registers handlers
// for a namespace or an invocation grid, and the StateServer stand-in routes the events to it.
using System;
using System.Threading.Tasks;
using Aldator.Client.MethodInvocation;
using GridWire;

namespace Aldator.Client
{
    public static class ServiceEvents
    {
        public static void SetPostedEventHandler<TKey, TValue>(Cache<TKey, TValue> cache, Func<string, EventPayload, Task> handler) =>
            cache.Connection.Events.Subscribe("POST", cache.Id, null, async a =>
            {
                // args: key info payload
                await handler(cache.KeyString(a[0]), new EventPayload(Wire.Text(a[1]), Wire.Bytes(a[2]))).ConfigureAwait(false);
                return new[] { nameof(ServerResult.Delivered) };
            });

        public static void SetSingleObjectInvokeAsyncHandler<TKey, TValue>(Cache<TKey, TValue> cache,
            Func<TKey, SingleObjectInvokeArgs, Task<byte[]>> handler) =>
            cache.Connection.Events.Subscribe("SMI", cache.Id, null, async a =>
            {
                // args: key operationId payload
                byte[] result = await handler(cache.DecodeKey(a[0]), new SingleObjectInvokeArgs(Wire.Text(a[1]), Wire.Bytes(a[2]))).ConfigureAwait(false);
                return new[] { nameof(ServerResult.InvokeCompleted), Wire.B64(result) };
            });

        /// <summary>Called with each object the grid stores in the namespace (backing-store write).</summary>
        public static void SetStoreObjectHandler<TKey, TValue>(Cache<TKey, TValue> cache, Func<string, TValue, Task> handler) =>
            cache.Connection.Events.Subscribe("STORE", cache.Id, null, async a =>
            {
                // args: key value
                await handler(cache.KeyString(a[0]), cache.Deserialize(Wire.Bytes(a[1]))).ConfigureAwait(false);
                return new[] { "OK" };
            });

        public static void SetStoreObjectHandler<TKey, TValue>(Cache<TKey, TValue> cache, Action<string, TValue> handler) =>
            SetStoreObjectHandler(cache, (k, v) => { handler(k, v); return Task.CompletedTask; });

        /// <summary>Called with each object removed from the namespace (backing-store erase).</summary>
        public static void SetEraseObjectHandler<TKey, TValue>(Cache<TKey, TValue> cache, Func<string, Task> handler) =>
            cache.Connection.Events.Subscribe("ERASE", cache.Id, null, async a =>
            {
                await handler(cache.KeyString(a[0])).ConfigureAwait(false);
                return new[] { "OK" };
            });

        public static void SetExpirationHandler<TKey, TValue>(Cache<TKey, TValue> cache,
            Func<TKey, ExpirationType, Task<ObjectDisposition>> handler) =>
            cache.Connection.Events.Subscribe("EXPIRE", cache.Id, null, async a =>
            {
                // args: key expirationType
                var type = (ExpirationType)Enum.Parse(typeof(ExpirationType), a[1]);
                ObjectDisposition d = await handler(cache.DecodeKey(a[0]), type).ConfigureAwait(false);
                return new[] { d.ToString() };
            });

        /// <summary>Registers this worker's handler for the invocation grid's invoke-once calls of that name.</summary>
        public static void SetInvokeOnceHandler(uint invocationGridId, string handlerName, InvokeOnceHandler handler) =>
            handler.Connection.Events.Subscribe("INVOKE_ONCE", invocationGridId, handlerName, a =>
            {
                byte[] result = handler.Evaluate(Wire.Bytes(a[0]));
                return Task.FromResult(new[] { nameof(ServerResult.InvokeCompleted), Wire.B64(result) });
            });
    }
}
