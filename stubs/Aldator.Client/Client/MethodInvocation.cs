// Stand-in for the data grid client SDK's method-invocation base classes.
using System;
using Microsoft.Extensions.Logging;

namespace Aldator.Client.MethodInvocation
{
    /// <summary>
    /// A handler that an invocation grid's workers run once each for an invoke-once call: Evaluate on
    /// each worker, Merge to fold two workers' results into one.
    /// </summary>
    public abstract class InvokeOnceHandler
    {
        internal GridConnection Connection { get; }
        protected ILogger Logger { get; }

        protected InvokeOnceHandler(GridConnection connection, ILogger logger)
        {
            Connection = connection ?? throw new ArgumentNullException(nameof(connection));
            Logger = logger;
        }

        public abstract byte[] Evaluate(byte[] param);
        public abstract byte[] Merge(byte[] result1, byte[] result2);
    }

    /// <summary>A parallel method run on each object of a namespace with one parameter.</summary>
    public abstract class ForEachWithParam<TKey, TValue, TParam>
    {
        public abstract TParam DeserializeParam(byte[] paramBytes);
        public abstract void Evaluate(TKey key, TParam param, OperationContext<TKey, TValue> context);
    }

    /// <summary>What a for-each method gets beside each object: the cache and the version the run reads at.</summary>
    public sealed class OperationContext<TKey, TValue>
    {
        public Cache<TKey, TValue> Cache { get; }
        public long FastReadVersion { get; }

        public OperationContext(Cache<TKey, TValue> cache, long fastReadVersion)
        {
            Cache = cache;
            FastReadVersion = fastReadVersion;
        }
    }
}
