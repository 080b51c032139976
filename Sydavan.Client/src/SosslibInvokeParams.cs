/*
 * Exposes the fields of one 168-byte SOSSLIB_INVOKE_PARAMS native struct as read-write properties.
 * Each property goes through the base NativeStruct getter, so every read and write first checks
 * that neither this wrapper nor its host is disposed. The three embedded object keys are wrapped
 * lazily as SydavanObjKey views into this struct, with this object as host, so disposing the
 * params also invalidates the keys. Constructors run Init inside a try/finally that disposes the
 * base if Init does not finish. CreateArray yields an InvokeParamsArray whose elements are
 * wrappers of this type, borrowed from the array's block.
 */
namespace Sydavan.Client
{
    using System.Security.Permissions;

    public class SosslibInvokeParams : NativeStructWrapper
    {
        
        /// <summary>
        /// These cached key views stay null until the matching property is first read.
        /// </summary>
        private SydavanObjKey _params_key;

        private SydavanObjKey _results_key;

        private SydavanObjKey _exceptions_key;

        private void Init()
        {
            this._params_key = null;
            this._results_key = null;
            this._exceptions_key = null;
        }

        /// <summary>
        /// This constructor skips Init. The three key fields still start null as object defaults,
        /// so the lazy key properties behave the same.
        /// </summary>
        unsafe internal SosslibInvokeParams(SOSSLIB_INVOKE_PARAMS* copyFrom)
        :
            base(copyFrom)
        {
        }

        public SosslibInvokeParams(byte[] copyFrom)
        :
            base(copyFrom)
        {
            // If Init throws, isCompleted stays false and the finally disposes the native side
            // before the exception leaves the constructor, so nothing waits for finalization.
            bool isCompleted = false;
            try
            {
                Init();
                isCompleted = true;
            }
            finally
            {
                if (!isCompleted)
                {
                    base.Dispose(true);
                }
            }
        }

        public SosslibInvokeParams(SosslibInvokeParams copyFrom)
        :
            base(copyFrom)
        {
            bool isCompleted = false;
            try
            {
                Init();
                isCompleted = true;
            }
            finally
            {
                if (!isCompleted)
                {
                    base.Dispose(true);
                }
            }
        }

        public SosslibInvokeParams()
        : 
            base()
        {
            bool isCompleted = false;
            try
            {
                Init();
                isCompleted = true;
            }
            finally
            {
                if (!isCompleted)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// InvokeParamsArray's indexer uses this constructor. The struct lives inside the array's
        /// block, so this wrapper borrows it and depends on the host for disposal.
        /// </summary>
        unsafe internal SosslibInvokeParams(IDisposeTracker host, SOSSLIB_INVOKE_PARAMS* existingValue) 
        : 
            base(host, existingValue)
        {
            bool isCompleted = false;
            try
            {
                Init();
                isCompleted = true;
            }
            finally
            {
                if (!isCompleted)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Matches the stride InvokeParamsArray uses and the size NativeStructWrapper frees.
        /// </summary>
        public static int NativeSize
        {
            get
            {
                return 168;
            }
        }

        public static IArrayAccessor<SosslibInvokeParams> CreateArray(int count)
        {
            return new InvokeParamsArray(count);
        }

        public unsafe uint app_id { get { return NativeStruct->app_id; } set { NativeStruct->app_id = value; } }

        public unsafe ulong invoke_op { get { return NativeStruct->invoke_op; } set { NativeStruct->invoke_op = value; } }

        public unsafe ulong merge_op { get { return NativeStruct->merge_op; } set { NativeStruct->merge_op = value; } }

        public unsafe int num_keys { get { return NativeStruct->num_keys; } set { NativeStruct->num_keys = value; } }

        public unsafe uint context { get { return NativeStruct->context; } set { NativeStruct->context = value; } }

        public unsafe uint invoke_timeout { get { return NativeStruct->invoke_timeout; } set { NativeStruct->invoke_timeout = value; } }

        public unsafe uint svr_host_id { get { return NativeStruct->svr_host_id; } set { NativeStruct->svr_host_id = value; } }

        public unsafe SydavanObjKey params_key
        {
            get
            {
                if ((SYDAVAN_OBJKEY*)(ObjKeyStructBase)_params_key == null)  //caching this as we cannot keep track if someone sets this object a new SydavanObjKey object.
                {
                    // The key view points at the params_key field inside this struct, so writes
                    // through it change the native params directly.
                    _params_key = new SydavanObjKey(this, &NativeStruct->params_key);
                }
                return _params_key;
            }
        }

        public unsafe SydavanObjKey results_key
        {
            get
            {
                if ((SYDAVAN_OBJKEY*)(ObjKeyStructBase)_results_key == null)  //caching this as we cannot keep track if someone sets this object a new SydavanObjKey object.
                {
                    _results_key = new SydavanObjKey(this, &NativeStruct->results_key);
                }
                return _results_key;
            }
        }

        public unsafe SydavanObjKey exceptions_key
        {
            get
            {
                if ((SYDAVAN_OBJKEY*)(ObjKeyStructBase)_exceptions_key == null)  //caching this as we cannot keep track if someone sets this object a new SydavanObjKey object.
                {
                    _exceptions_key = new SydavanObjKey(this, &NativeStruct->exceptions_key);
                }
                return _exceptions_key;
            }
        }

        /// <summary>
        /// These flags are exposed as raw bytes, not bools, so any value written is stored
        /// unchanged.
        /// </summary>
        public unsafe byte immediate_params { get { return NativeStruct->immediate_params; } set { NativeStruct->immediate_params = value; } }

        public unsafe byte merge_request { get { return NativeStruct->merge_request; } set { NativeStruct->merge_request = value; } }

        public unsafe byte verno_supplied { get { return NativeStruct->verno_supplied; } set { NativeStruct->verno_supplied = value; } }

    }
}
