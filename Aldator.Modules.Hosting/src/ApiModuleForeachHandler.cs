/*
 * Adapts a module's ForEachApiProcessor to the grid's parallel for-each operation. For each key
 * the grid calls Evaluate, which reads the object with the locking mode the processor chose and
 * passes it, with the raw parameter bytes, to the processor. Depending on the returned
 * ProcessingResult, the object is then deleted, written back or left as it is. The locking mode is
 * read once in the constructor from the SydavanEvalMethodAttribute on the processor's Evaluate
 * method, so a processor without that attribute fails when the handler is built, not on each
 * object.
 */
using System;
using System.Linq;
using System.Reflection;
using Aldator.Client;
using Aldator.Client.MethodInvocation;
using Aldator.Modules.Abstractions;

namespace Aldator.Modules.Hosting
{
    internal class ApiModuleForeachHandler<TSydavanObject> : ForEachWithParam<string, TSydavanObject, byte[]>
    {
        private readonly ForEachApiProcessor<TSydavanObject> _parallelApiProcessor;
        private readonly string _moduleName;
        private readonly ModulePackage _modulePackage;
        private readonly string _operationId;
        private readonly ApiProcessorLockingMode _lockingMode;

        public ApiModuleForeachHandler(ForEachApiProcessor<TSydavanObject> parallelApiProcessor, string moduleName, 
            ModulePackage modulePackage, string operationId)
        {
            _parallelApiProcessor = parallelApiProcessor;
            _moduleName = moduleName;
            _modulePackage = modulePackage;
            _operationId = operationId;
            
            // Looked up on the processor's runtime type with the exact parameter types, so an
            // override is found and a method with a different signature is not.
            var executeMethodInfo = _parallelApiProcessor.GetType().GetMethod(nameof(Evaluate),
                                                                              new[] { typeof(ApiProcessingContext<TSydavanObject>), typeof(TSydavanObject), typeof(byte[]) });
            if (executeMethodInfo == null)
            {
                throw new Exception("Could not find Evaluate method on ForEachApiProcessor with the expected signature.");
            }

            var concurrencyAttribute = executeMethodInfo
                .GetCustomAttributes(typeof(SydavanEvalMethodAttribute), inherit: true)
                .OfType<SydavanEvalMethodAttribute>()
                .FirstOrDefault();

            if (concurrencyAttribute == null)
            {
                throw new InvalidOperationException(
                    $"The Evaluate method on ForEachApiProcessor must be decorated with a SydavanEvalMethodAttribute.");
            }

            _lockingMode = concurrencyAttribute.LockingMode;
        }

        /// <summary>
        /// The parameter is passed through unchanged, so the processor receives exactly the bytes
        /// the caller sent.
        /// </summary>
        public override byte[] DeserializeParam(byte[] paramBytes) => paramBytes;

        public override void Evaluate(string key, byte[] param, OperationContext<string, TSydavanObject> context)
        {
            CacheResponse<string, TSydavanObject> readResponse;
            
            switch (_lockingMode)
            {
                case ApiProcessorLockingMode.Shared:
                    // Shared mode reads without taking a lock and passes the operation's
                    // FastReadVersion in the read options. Exclusive mode takes the object's lock,
                    // and its token is kept in readResponse for the later update or release.
                    readResponse = context.Cache.Read(key,
                                                      new ReadOptions(default(ClientCacheUsage), default(GeoServerReadMode), context.FastReadVersion));
                    break;
                case ApiProcessorLockingMode.Exclusive:
                    readResponse = context.Cache.ReadExclusive(key);
                    break;
                default:
                    throw new NotSupportedException("Unknown locking mode: " + _lockingMode);
            }

            if (readResponse.Result == ServerResult.NotFound)
            {
                // object not found, this is normal and we can ignore
                return;
            }

            if (readResponse.Result != ServerResult.Retrieved)
            {
                throw new Exception($"Failed to read object with key '{key}' from cache. ServerResult: {readResponse.Result}");
            }

            var processContext = new ApiProcessContextImpl<TSydavanObject>(_moduleName, key, _modulePackage,
                context.Cache);
            // The processor works on the object it was given. On SuccessObjectUpdated that same
            // instance is written back, so changes must be made to it in place.
            ProcessingResult processResult;
            try
            {
                processResult = _parallelApiProcessor.Evaluate(processContext, readResponse.Value, param);
            }
            catch
            {
                if (_lockingMode == ApiProcessorLockingMode.Exclusive)
                {
                    context.Cache.ReleaseExclusiveLock(key, readResponse.LockToken);
                }
                throw;
            }
            switch (processResult)
            {
                case ProcessingResult.DeleteObjectAndAbortProcessing:
                    context.Cache.Remove(key);
                    break;
                case ProcessingResult.Success:
                    CacheResponse<string, TSydavanObject> updateResponse;
                    
                    if (_lockingMode == ApiProcessorLockingMode.Exclusive)
                    {
                        // In Exclusive mode the write uses the token from ReadExclusive and also
                        // releases the lock, so this path needs no separate release. Any result
                        // other than Updated throws.
                        updateResponse = context.Cache.UpdateAndReleaseExclusive(key, readResponse.Value, readResponse.LockToken);
                    }
                    else
                    {
                        updateResponse = context.Cache.Update(key, readResponse.Value);
                    }

                    if (updateResponse.Result != ServerResult.Updated)
                    {
                        throw new Exception(
                            $"Failed to update object with key '{key}' in cache. ServerResult: {updateResponse.Result}");
                    }
                    break;
                case ProcessingResult.NoChanges:
                    // With nothing to write, an exclusive lock still has to be released with the
                    // read's token; shared reads hold no lock.
                    if (_lockingMode == ApiProcessorLockingMode.Exclusive)
                    {
                        context.Cache.ReleaseExclusiveLock(key, readResponse.LockToken);
                    }
                    break;
                default:
                    if (_lockingMode == ApiProcessorLockingMode.Exclusive)
                    {
                        context.Cache.ReleaseExclusiveLock(key, readResponse.LockToken);
                    }
                    throw new NotSupportedException("Unknown ProcessingResult: " + processResult);
            }
        }
    }
}
