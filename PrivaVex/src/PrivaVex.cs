/*
 * Exposes a COM facade whose calls all go to one GcpWorker owned for the object's lifetime. The
 * host registers connections with AddHost, lists VMs, regions and zones with a timeout, and posts
 * queries. Each posted query returns an identifier that the host later passes to IsQueryCompleted
 * and GetResult. A static constructor hooks assembly resolution so the listed libraries load from
 * this component's folder. StopWork and Dispose release the worker once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using PrivaVex.BusinessLogic;

namespace PrivaVex
{
    [Guid("8A75B045-1289-47CC-9647-EA974AF41086")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class PrivaVex : IPrivaVex, IDisposable
    {
        static PrivaVex()
        {
            // Names starting with any listed prefix load from the directory holding this assembly;
            // any other name gets null, so resolution carries on elsewhere.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, eventArgs) =>
            {
                var assemblyName = new AssemblyName(eventArgs.Name).Name;
                if (AssembliesToLoad.Any(a => assemblyName.StartsWith(a)))
                {
                    var dllName = $"{assemblyName}.dll";
                    return Assembly.LoadFrom(
                        Path.Combine(
                            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                            , dllName));
                }
                return null;
            };
        } 

        private readonly GcpWorker _worker = new GcpWorker();

        public void StopWork()
        {
            Dispose();
        }

        public void AddHost([MarshalAs(UnmanagedType.IDispatch)] object connectionProperties)
        {
            // An argument that is not a ConnectionProperties becomes null through this cast and
            // reaches the worker as null.
            var props = connectionProperties as ConnectionProperties;
            _worker.AddConnection(props);
        }

        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
        public Array EnumVMs(string host, int timeout)
        {
            return _worker.EnumVMs(host, timeout);
        }

        public string PostQuery(string host, string instance, string query, int timeout)
        {
            // The D format writes the GUID as hyphen-separated hex groups; the same string goes to
            // the worker and back to the host as the polling key.
            var queryId = System.Guid.NewGuid().ToString("D");
            // The worker only ever receives lowercase query text.
            _worker.Query(host, instance, query.ToLowerInvariant(), queryId, timeout);
            return queryId;
        }

        public int GetResultsCount()
        {
            return _worker.GetResultsCount();
        }

        public void ClearResults()
        {
            _worker.ClearResults();
        }

        public bool IsQueryCompleted(string queryId)
        {
            return _worker.IsQueryCompleted(queryId);
        }

        [return: MarshalAs(UnmanagedType.IDispatch)]
        public object GetResult(string queryId)
        {
            return _worker.GetResult(queryId);
        }

        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
        public Array EnumRegions(string host, int timeout)
        {
            return _worker.EnumRegions(host, timeout);
        }

        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
        public Array EnumZones(string host, int timeout)
        {
            return _worker.EnumZones(host, timeout);
        }
        
        /// <summary>
        /// Entries match as name prefixes, so Google.Api.Gax also matches Google.Api.Gax.Grpc and
        /// any other name beginning with it.
        /// </summary>
        static readonly List<string> AssembliesToLoad = new List<string>
        {
            "Google.Api.Gax.Grpc",
            "Google.Apis.Core",
            "Google.Api.Gax",
            "Google.Apis.Auth",
            "Google.Api.CommonProtos"
        };

        #region IDisposable Support

        private bool _disposedValue;
        protected virtual void Dispose(bool disposing)
        {
            // The flag disposes the worker only on the first call, so calling StopWork, then
            // Dispose, does nothing more.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _worker.Dispose();
                }
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
