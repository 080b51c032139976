/*
 * Converts between managed strings and native character buffers, and runs client-management
 * requests against the native mgt_cli library. Each request is a WorkItem subclass whose DoWork
 * makes one or more native calls. DoWork stores its outcome in AsyncResult: Exception is set from
 * the status translation (null when TranslateStatus returns none), and Result is set by some
 * items. AsyncServices keeps a FIFO queue of these items, drains it on a single thread-pool
 * thread, marks each result complete and fires its callback. BackupRestore turns backup, restore,
 * cancel and status polling into blocking Begin/End pairs on ManagementServices.Instance and
 * raises change and completion events. The exception types carry failures back to callers.
 */
namespace CppSharp.Runtime
{
    public static partial class MarshalUtil
    {
        /// <summary>
        /// Reads a zero-terminated native string by first counting its length in bytes, then
        /// decoding exactly that many bytes. Null pointers return null rather than an empty string.
        /// </summary>
        public static unsafe string GetString(System.Text.Encoding encoding, global::System.IntPtr str)
        {
            if (str == global::System.IntPtr.Zero)
                return null;
            var length = 0;
            // Encoding does not overload ==, so these tests compare references against the static
            // Encoding instances. An encoding created separately, even for the same code page,
            // falls through to the single-byte scan.
            if (encoding == System.Text.Encoding.UTF32)
            {
                // UTF-32 ends at a four-byte zero, so the count grows by 4 per code unit and the
                // terminator is excluded.
                int* utf32 = (int*)(void*)str;
                while (*utf32++ != 0) length += sizeof(int);
            }
            else if (encoding == System.Text.Encoding.Unicode ||
                     encoding == System.Text.Encoding.BigEndianUnicode)
            {
                // UTF-16 in either byte order ends at a two-byte zero. For example, "AB" stored as
                // 41 00 42 00 00 00 gives length 4.
                short* utf16 = (short*)(void*)str;
                while (*utf16++ != 0) length += sizeof(short);
            }
            else
            {
                // Every other encoding is scanned for the first single zero byte, including
                // multi-byte ones such as UTF-8.
                byte* ptr = (byte*)(void*)str;
                while (*ptr++ != 0) length++;
            }
            // The length is in bytes, not characters, matching the byte-count parameter of
            // Encoding.GetString.
            return encoding.GetString((byte*)(void*)str, length);
        }
        /// <summary>
        /// Reinterprets the pointer and hands off to the bounded overload, which stops after
        /// maxByteCount bytes even if no terminator has been seen.
        /// </summary>
        public static unsafe string GetString(System.Text.Encoding encoding, global::System.IntPtr str, int maxByteCount)
        {
            return GetString(encoding, (sbyte*)(void*)str, maxByteCount);
        }
        /// <summary>
        /// Bounded reader for fixed-size native char fields. It stops at the terminator or when the
        /// byte budget runs out, whichever comes first, and a null pointer returns null.
        /// </summary>
        public static unsafe string GetString(System.Text.Encoding encoding, sbyte* str, int maxByteCount)
        {
            if (str == null)
                return null;
            var length = 0;
            // The budget is checked before reading each code unit, so the scan never starts a unit
            // once length has reached maxByteCount.
            if (encoding == System.Text.Encoding.UTF32)
            {
                int* utf32 = (int*)str;
                while (length < maxByteCount && *utf32++ != 0) length += sizeof(int);
            }
            else if (encoding == System.Text.Encoding.Unicode ||
                     encoding == System.Text.Encoding.BigEndianUnicode)
            {
                short* utf16 = (short*)str;
                while (length < maxByteCount && *utf16++ != 0) length += sizeof(short);
            }
            else
            {
                // In this branch the encoding argument is not consulted: each byte becomes one
                // char of the same numeric value. For example, byte 0xE9 becomes U+00E9 without
                // any multi-byte decoding.
                byte* ptr = (byte*)str;
                var sb = new System.Text.StringBuilder();
                byte ptrValue = *ptr;
                while (length < maxByteCount && ptrValue != 0)
                {
                    var chr = (char) ptrValue;
                    sb.Append(chr);
                    length++;
                    ptr++;
                    ptrValue = *ptr;
                }
                // Returns directly, so the final GetString call below is only reached for the
                // UTF-16 and UTF-32 branches.
                return sb.ToString();
            }
            return encoding.GetString((byte*)str, length);
        }
        /// <summary>
        /// Pointer overload that forwards to the sbyte* writer below, so both share the same
        /// truncation and padding rules.
        /// </summary>
        public static unsafe void SetString(System.Text.Encoding encoding, string source,
            global::System.IntPtr destination, int maxByteCount)
        {
            SetString(encoding, source, (sbyte*)(void*)destination, maxByteCount);
        }
        /// <summary>
        /// Writes source into a fixed native buffer of maxByteCount bytes. At most maxByteCount - 1
        /// characters are copied and every byte after them is zeroed, so the buffer always ends
        /// with at least one zero byte. The encoding argument is not read.
        /// </summary>
        public static unsafe void SetString(System.Text.Encoding encoding, string source,
            sbyte* destination, int maxByteCount)
        {
            // With no room even for a terminator, nothing is written at all.
            if (maxByteCount < 1)
                return;
            // Null is written as an empty native string: only the first byte is cleared and the
            // rest of the buffer is left as it was.
            if (source == null)
            {
                *destination = 0;
                return;
            }
            // Example: source "hello" with maxByteCount 4 gives length 3. Bytes 0 to 2 receive
            // 'h', 'e', 'l' and byte 3 becomes 0.
            var length = System.Math.Min(source.Length, maxByteCount - 1);
            for (int i = 0; i < length; i++)
                destination[i] = (sbyte) source[i];
            // Zero-fills from the end of the copied text to the end of the buffer, which also
            // clears any stale bytes from an earlier, longer value.
            for (int i = length; i < maxByteCount; i++)
                destination[i] = 0;
        }
        /// <summary>
        /// Copies exactly size bytes into chars without stopping at a zero, so embedded terminators
        /// come through as '\0' characters.
        /// </summary>
        public static unsafe char[] GetCharArray(sbyte* array, int size)
        {
            if (array == null)
                return null;
            var arr = new char[size];
            for (var i = 0; i < size; i++)
                arr[i] = (char)(byte)array[i];
            return arr;
        }
        /// <summary>
        /// Thin typed wrapper over the generic GetArray helper of this partial class.
        /// </summary>
        public static unsafe global::System.IntPtr[] GetIntPtrArray(global::System.IntPtr* array, int size)
        {
            return GetArray<global::System.IntPtr>(array, size);
        }
        /// <summary>
        /// Looks up a native virtual function and wraps it as a managed delegate of type T. The
        /// table argument selects which vtable pointer in vtables to use, and i is the slot within
        /// that table.
        /// </summary>
        public static unsafe T GetDelegate<T>(global::System.IntPtr[] vtables, short table, int i)
            where T : class
        {
            // Each vtables entry is treated as a pointer to an array of function pointers. Both
            // indexes are used unchecked, so they must be in range for the native object.
            var vtable = (void**)(void*)(vtables[table]);
            return global::System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer<T>(
                (global::System.IntPtr) vtable[i]);
        }
    }
}

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Queued request that registers one gateway address for a named store through the native
    /// gateway setter.
    /// </summary>
    internal class AddRemoteGatewayWorkItem : WorkItem
    {
        /// <summary>
        /// Captured at construction and read only when DoWork runs on the queue thread.
        /// </summary>
        private string storeName;
        private System.Net.IPAddress ipAddress;
        private int port;

        public AddRemoteGatewayWorkItem(string storeName,
                                        System.Net.IPAddress ipAddress,
                                        int port,
                                        System.AsyncCallback callback,
                                        object asyncState)
            : base(callback, asyncState)
        {
            this.storeName = storeName;
            this.ipAddress = ipAddress;
            this.port = port;
        }

        public override void DoWork()
        {
            // The using block disposes the native-backed descriptor once the native call has
            // returned.
            using (Sydavan.ClientMgt.PInvoke.MGTI_GATEWAY_DESCR gwd = new Sydavan.ClientMgt.PInvoke.MGTI_GATEWAY_DESCR())
            {
                // The descriptor is filled with an active status, the IPv4 address packed into a
                // uint by Utility.IPAddressToUInt, and the port widened to uint.
                gwd.status = 1;
                gwd.gw_IP_addr = Utility.IPAddressToUInt(ipAddress);
                gwd.gw_svr_port = (uint)port;
                gwd.reserved = 0;

                // The final false argument is passed unchanged to Climgt_set_gateway_info.
                int iStatus = PInvoke.mgt_cli.Climgt_set_gateway_info(storeName, gwd, false);
                // A good status leaves Exception as whatever TranslateStatus returns for success.
                // A failing status becomes the exception that the waiting caller later rethrows.
                AsyncResult.Exception = TranslateStatus(iStatus);

                // Result is set on both success and failure, so the completed AsyncResult always
                // refers back to this item.
                AsyncResult.Result = this;
            }
        }
    }

    /// <summary>
    /// Queued request that creates a remote store with a single gateway. It refuses when a store of
    /// that name already exists, and it distinguishes a duplicate store from a gateway conflict
    /// when the native setter rejects the request.
    /// </summary>
    internal class AddRemoteStoreWorkItem : WorkItem
    {
        private string storeName;
        private int managementPort;
        private System.Net.IPAddress gatewayIp;
        private int gatewayPort;
        private bool useEncryption;
        private RemoteStoreAccessMode accessMode;
        private RemoteStoreConnectionType connectionType;
        /// <summary>
        /// Private copy of the caller's access info. The item owns it and releases it in Dispose.
        /// </summary>
        private Sydavan.ClientMgt.PInvoke.MGTI_STORE_ACC_INFO store_acc_info;
        /// <summary>
        /// Holds the store description only after a successful add. It stays null on every failure
        /// path and is released in Dispose.
        /// </summary>
        public Sydavan.ClientMgt.PInvoke.MGTI_REM_STORE_INFO remstore_info;

        public AddRemoteStoreWorkItem(string storeName,
                             int managementPort,
                             System.Net.IPAddress gatewayIp,
                             int gatewayPort,
                             RemoteStoreAccessMode accessMode,
                             RemoteStoreConnectionType connectionType,
                             Sydavan.ClientMgt.PInvoke.MGTI_STORE_ACC_INFO store_acc_info,
                             bool useEncryption,
                             System.AsyncCallback callback,
                             object asyncState)
            : base(callback, asyncState)
        {
            this.storeName = storeName;
            this.managementPort = managementPort;
            this.gatewayIp = gatewayIp;
            this.gatewayPort = gatewayPort;
            this.accessMode = accessMode;
            this.connectionType = connectionType;
            this.useEncryption = useEncryption;
            // The copy constructor gives this item its own instance, so the caller may dispose
            // theirs before the queued work runs.
            this.store_acc_info = new Sydavan.ClientMgt.PInvoke.MGTI_STORE_ACC_INFO(store_acc_info);
        }

        /// <summary>
        /// Interlocked.Exchange swaps each field to null before disposing it. A second Dispose
        /// call, or one racing with another thread, therefore finds null and does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                global::System.Threading.Interlocked.Exchange(ref this.store_acc_info, null)?.Dispose();
                global::System.Threading.Interlocked.Exchange(ref this.remstore_info, null)?.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void DoWork()
        {
            // Set first so every early return below still leaves Result pointing at this item.
            AsyncResult.Result = this;

            const Sydavan.ClientMgt.PInvoke.MGTI_ERR GOT_INVALID_PARAM = Sydavan.ClientMgt.PInvoke.MGTI_ERR.VAL_INVALID_PARAM;

            Sydavan.ClientMgt.PInvoke.MGTI_REM_STORE_INFO new_remstore_info = new Sydavan.ClientMgt.PInvoke.MGTI_REM_STORE_INFO();
            // Pre-check: a successful lookup means the store name is already configured.
            int iStatus = PInvoke.mgt_cli.Climgt_get_remstore_info(
                storeName,
                new_remstore_info);

            // An existing store is reported as an invalid parameter instead of being overwritten.
            // The unused description is released before returning.
            if (iStatus == (int)PInvoke.mgt_cli_StatusReturns.MGTI_STAT_GOOD)
            {
                AsyncResult.Exception = TranslateStatus(GOT_INVALID_PARAM);
                new_remstore_info.Dispose();
                return;
            }

            // A new local description is built with exactly one gateway in slot 0, with sync,
            // auto-start and local-store flags off and the library's default connection timeout.
            new_remstore_info.name = storeName;
            new_remstore_info.mgt_port = (uint)managementPort;
            new_remstore_info.num_gateways = 1;
            new_remstore_info.reserved = 0;
            new_remstore_info.sync_all = false;
            new_remstore_info.auto_start = false;
            new_remstore_info.local_store = false;
            new_remstore_info.conn_timeout = (byte)Sydavan.ClientMgt.PInvoke.mgt_info_Literals.MGTI_DEF_CONN_TIMEOUT;
            new_remstore_info.gateway_list[0].status = 1;
            new_remstore_info.gateway_list[0].gw_IP_addr =
                Utility.IPAddressToUInt(gatewayIp);
            new_remstore_info.gateway_list[0].gw_svr_port =
                (uint)gatewayPort;
            new_remstore_info.access_mode = (byte)accessMode;
            // Any connection type other than Request turns on store access.
            new_remstore_info.use_store_access =
                connectionType != RemoteStoreConnectionType.Request;
            new_remstore_info.use_ssl = useEncryption;

            // A fresh copy is passed to the native call so that store_acc_info itself stays
            // unchanged and is still owned by this item afterwards.
            using (Sydavan.ClientMgt.PInvoke.MGTI_STORE_ACC_INFO clonedStoreAccInfo = new Sydavan.ClientMgt.PInvoke.MGTI_STORE_ACC_INFO(store_acc_info))
            {
                iStatus = PInvoke.mgt_cli.Climgt_set_remstore_info_ex(
                    storeName,
                    new_remstore_info,
                    clonedStoreAccInfo,
                    false);

                // An invalid-parameter reply has two possible causes, so the store is looked up
                // again to tell them apart.
                if (iStatus == (int)(GOT_INVALID_PARAM))
                {
                    // This local shadows the field of the same name. It is only a probe and is
                    // disposed immediately; the field is not touched here.
                    Sydavan.ClientMgt.PInvoke.MGTI_REM_STORE_INFO remstore_info = new Sydavan.ClientMgt.PInvoke.MGTI_REM_STORE_INFO();
                    iStatus = PInvoke.mgt_cli.Climgt_get_remstore_info(
                        storeName,
                        remstore_info);
                    remstore_info.Dispose();
                    new_remstore_info.Dispose();

                    // If the store now exists, the request is reported as an invalid parameter, as
                    // in the pre-check. Otherwise the rejection is reported as a gateway that
                    // already exists.
                    if (iStatus == (int)PInvoke.mgt_cli_StatusReturns.MGTI_STAT_GOOD)
                    {
                        AsyncResult.Exception = TranslateStatus(GOT_INVALID_PARAM);
                        return;
                    }

                    AsyncResult.Exception = new GatewayException(StringResources.ERR_GATEWAY_ALREADY_EXISTS);
                    return;
                }

                // Ownership of new_remstore_info passes to the field only on success. Any
                // translated error disposes it here instead.
                AsyncResult.Exception = TranslateStatus(iStatus);
                if (AsyncResult.Exception == null)
                {
                    this.remstore_info = new_remstore_info;
                }
                else
                {
                    new_remstore_info.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Serialises native management calls. Work items run one at a time, in the order queued, on at
    /// most one thread-pool thread per instance.
    /// </summary>
    internal class AsyncServices
    {
        /// <summary>
        /// Static and shared by all instances, so Climgt_init runs once for the whole type, no
        /// matter how many instances are created.
        /// </summary>
        private static bool isCliMgtInitialized = false;
        /// <summary>
        /// Guarded by its own SyncRoot, which also protects workerThreadRunning.
        /// </summary>
        private System.Collections.Queue workQueue;
        /// <summary>
        /// True from the moment an item is queued to a stopped queue until the worker finds the
        /// queue empty.
        /// </summary>
        private bool workerThreadRunning;

        /// <summary>
        /// Worker loop. It takes an item under the lock, runs it outside the lock so new items can
        /// be queued meanwhile, completes it, fires its callback, then takes the next item.
        /// </summary>
        private void ProcessQueue(object ignored)
        {
            WorkItem workItem = null;

            lock (workQueue.SyncRoot)
            {
                if (workQueue.Count > 0)
                {
                    workItem = (WorkItem) workQueue.Dequeue();
                }
            }

            while (workItem != null)
            {
                try
                {
                    // Any exception from DoWork is stored rather than propagated. The loop
                    // therefore keeps going, and the caller sees the failure when WaitToComplete
                    // rethrows it.
                    workItem.DoWork();
                }
                catch (System.Exception e)
                {
                    workItem.AsyncResult.Exception = e;
                }

                // Marked complete before the callback fires, so a callback that calls End... finds
                // the operation already finished and does not block.
                workItem.AsyncResult.SetComplete();

                // fire event
                Utility.FireEvent(workItem.Callback, workItem.AsyncResult);

                lock (workQueue.SyncRoot)
                {
                    if (workQueue.Count > 0)
                    {
                        workItem = (WorkItem) workQueue.Dequeue();
                    }
                    else
                    {
                        // The flag is cleared in the same locked section that found the queue
                        // empty. A concurrent QueueWorkItem either enqueues before this check, and
                        // the loop picks its item up, or sees the flag false and starts a new
                        // worker, so no item is left waiting.
                        workItem = null;
                        workerThreadRunning = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each instance gets its own queue. The native library is initialised at most once using
        /// double-checked locking on the type object.
        /// </summary>
        protected AsyncServices()
        {
            workQueue = new System.Collections.Queue();
            workerThreadRunning = false;

            if (isCliMgtInitialized == false)
            {
                lock (typeof(Sydavan.ClientMgt.AsyncServices))
                {
                    if (isCliMgtInitialized == false)
                    {
                        PInvoke.mgt_cli.Climgt_init();
                        isCliMgtInitialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Enqueues the item and starts a worker only when none is running.
        /// </summary>
        protected void QueueWorkItem(WorkItem workItem)
        {
            bool bThreadRunning = false;

            lock (workQueue.SyncRoot)
            {
                workQueue.Enqueue(workItem);

                // Reading the old flag and setting it to true inside one lock means only the
                // caller that moves it from false to true starts a thread. Two concurrent callers
                // cannot both start one.
                bThreadRunning = workerThreadRunning;
                workerThreadRunning = true;
            }

            // Start up thread
            if (!bThreadRunning)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ProcessQueue));
            }
        }

        /// <summary>
        /// Blocks until the operation finishes, then either returns the result or throws the
        /// exception stored by the work item.
        /// </summary>
        protected MgtiAsyncResult WaitToComplete(System.IAsyncResult asyncResult)
        {
            if (asyncResult == null)
            {
                throw new System.ArgumentNullException("asyncResult");
            }
            else if (typeof(MgtiAsyncResult).IsAssignableFrom(asyncResult.GetType()) == false)
            {
                throw new System.ArgumentException("wrong Type", "asyncResult");
            }
            else if (asyncResult.IsCompleted == false)
            {
                asyncResult.AsyncWaitHandle.WaitOne();
            }

            MgtiAsyncResult miAsyncResult = (MgtiAsyncResult) asyncResult;
            if (miAsyncResult.Exception != null)
            {
                // The stored exception object is thrown on the caller's thread, so the caller
                // receives the same exception that DoWork produced or that TranslateStatus
                // created.
                throw miAsyncResult.Exception;
            }
            else
            {
                return miAsyncResult;
            }
        }
    }

    /// <summary>
    /// Client-side view of backup and restore. The blocking methods validate their arguments, build
    /// a CLIMGT_BR_ARGS and chain Begin/End calls on ManagementServices.Instance. EndRefresh swaps
    /// in a new poll snapshot that the properties read.
    /// </summary>
    public class BackupRestore
    {
        /// <summary>
        /// Latest status snapshot. It is replaced as a whole under lock(this) in EndRefresh and
        /// read by the property getters.
        /// </summary>
        private Sydavan.ClientMgt.PInvoke.CLIMGT_BR_POLL_RESULTS poll_result;
        /// <summary>
        /// Null until a refresh reports that this process's own operation has completed. After that
        /// it holds the text of the most recent such completion.
        /// </summary>
        private string lastRunSummary;

        public event BackRestChangedEventHandler BackRestChanged;

        public event BackRestCompleteEventHandler BackRestComplete;

        public BackupRestore()
        {
            this.lastRunSummary = null;
            this.poll_result = new Sydavan.ClientMgt.PInvoke.CLIMGT_BR_POLL_RESULTS();
        }

        /// <summary>
        /// Starts a backup and returns only after EndBackup returns. A maxFileSizeBytes of 0 means
        /// no size limit is requested.
        /// </summary>
        public void Backup(string path, string backupId, BackRestAppIdType appIdType, string appName, ulong maxFileSizeBytes)
        {
            // The length must be at most one less than the literal. For example, if the literal
            // were 256, a path of 255 characters passes and one of 256 throws. A null path skips
            // the check and is passed on as null.
            if (path != null && path.Length > Sydavan.ClientMgt.PInvoke.mgt_cli_Literals.CLIMGT_BR_MAX_DIR_PATH_LEN - 1)
            {
                throw new System.ArgumentException(global::System.String.Format(
                    StringResources.ERR_INVALID_BR_PATH,
                    Sydavan.ClientMgt.PInvoke.mgt_cli_Literals.CLIMGT_BR_MAX_DIR_PATH_LEN - 1),
                    "path");
            }

            if (backupId != null && backupId.Length > Sydavan.ClientMgt.PInvoke.mgt_cli_Literals.CLIMGT_BR_MAX_FILE_ID_LEN - 1)
            {
                throw new System.ArgumentException(global::System.String.Format(
                    StringResources.ERR_INVALID_BR_ID,
                    Sydavan.ClientMgt.PInvoke.mgt_cli_Literals.CLIMGT_BR_MAX_FILE_ID_LEN - 1),
                    "backupId");
            }

            // appName is only checked, and only used, when UseAppName is selected. Otherwise it is
            // ignored and papp_name is left unset.
            if (appIdType == BackRestAppIdType.UseAppName && appName == null)
            {
                throw new System.ArgumentNullException("appName");
            }
            else if (appIdType == BackRestAppIdType.UseAppName && appName.Length > Sydavan.ClientMgt.PInvoke.mgt_info_Literals.MGTI_DEF_MAX_APPNM_LEN)
            {
                throw new System.ArgumentException("appName");
            }

            Sydavan.ClientMgt.PInvoke.CLIMGT_BR_ARGS br_args = new Sydavan.ClientMgt.PInvoke.CLIMGT_BR_ARGS();

            br_args.pdir_path = path;
            br_args.pfile_id = backupId;
            br_args.app_id_type = (Sydavan.ClientMgt.PInvoke.CLIMGT_APP_ID_TYPE)appIdType;

            if (appIdType == BackRestAppIdType.UseAppName)
            {
                br_args.papp_name = appName;
            }

            // Backups never overwrite; only Restore passes an overwrite choice through.
            br_args.overwrite = false;
            br_args.max_file_len = maxFileSizeBytes;
            // Zero turns the limit flag off, and any positive size turns it on. For example,
            // 10485760 sets use_max_file_len to true with that byte limit.
            if (maxFileSizeBytes > 0)
            {
                br_args.use_max_file_len = true;
            }
            else
            {
                br_args.use_max_file_len = false;
            }

            this.EndBackup(
                this.BeginBackup(
                br_args,
                null,
                null));
        }

        /// <summary>
        /// Convenience form that backs up every application, with no app name.
        /// </summary>
        public void Backup(string path, string backupId, ulong maxFileSizeBytes)
        {
            this.Backup(
                path,
                backupId,
                BackRestAppIdType.All,
                null,
                maxFileSizeBytes);
        }

        /// <summary>
        /// Asynchronous start. Unlike Backup, it performs no argument validation.
        /// </summary>
        public System.IAsyncResult BeginBackup(Sydavan.ClientMgt.PInvoke.CLIMGT_BR_ARGS br_args, System.AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginStartBackup(
                br_args,
                callback,
                asyncState);
        }

        public void EndBackup(System.IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndStartBackup(
                asyncResult);
        }

        /// <summary>
        /// Same validation as Backup, but restores. Overwrite is passed through and the file-size
        /// limit is always off.
        /// </summary>
        public void Restore(string path, string backupId, BackRestAppIdType appIdType, string appName, bool overwrite)
        {
            if (path != null && path.Length > Sydavan.ClientMgt.PInvoke.mgt_cli_Literals.CLIMGT_BR_MAX_DIR_PATH_LEN - 1)
            {
                throw new System.ArgumentException(global::System.String.Format(
                    StringResources.ERR_INVALID_BR_PATH,
                    Sydavan.ClientMgt.PInvoke.mgt_cli_Literals.CLIMGT_BR_MAX_DIR_PATH_LEN - 1),
                    "path");
            }

            if (backupId != null && backupId.Length > Sydavan.ClientMgt.PInvoke.mgt_cli_Literals.CLIMGT_BR_MAX_FILE_ID_LEN - 1)
            {
                throw new System.ArgumentException(global::System.String.Format(
                    StringResources.ERR_INVALID_BR_ID,
                    Sydavan.ClientMgt.PInvoke.mgt_cli_Literals.CLIMGT_BR_MAX_FILE_ID_LEN - 1),
                    "backupId");
            }

            if (appIdType == BackRestAppIdType.UseAppName && appName == null)
            {
                throw new System.ArgumentNullException("appName");
            }
            else if (appIdType == BackRestAppIdType.UseAppName && appName.Length > Sydavan.ClientMgt.PInvoke.mgt_info_Literals.MGTI_DEF_MAX_APPNM_LEN)
            {
                throw new System.ArgumentException("appName");
            }

            Sydavan.ClientMgt.PInvoke.CLIMGT_BR_ARGS br_args = new Sydavan.ClientMgt.PInvoke.CLIMGT_BR_ARGS();

            br_args.pdir_path = path;
            br_args.pfile_id = backupId;
            br_args.app_id_type = (Sydavan.ClientMgt.PInvoke.CLIMGT_APP_ID_TYPE)appIdType;
            if (appIdType == BackRestAppIdType.UseAppName)
            {
                br_args.papp_name = appName;
            }

            br_args.overwrite = overwrite;
            br_args.max_file_len = 0;
            br_args.use_max_file_len = false;

            this.EndRestore(
                this.BeginRestore(
                br_args,
                null,
                null));
        }

        /// <summary>
        /// Convenience form that restores every application, with no app name.
        /// </summary>
        public void Restore(string path, string backupId, bool overwrite)
        {
            this.Restore(
                path,
                backupId,
                BackRestAppIdType.All,
                null,
                overwrite);
        }

        public System.IAsyncResult BeginRestore(Sydavan.ClientMgt.PInvoke.CLIMGT_BR_ARGS br_args, System.AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginStartRestore(
                br_args,
                callback,
                asyncState);
        }

        public void EndRestore(System.IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndStartRestore(
                asyncResult);
        }

        /// <summary>
        /// Blocking cancel that returns the result the native cancel call reports.
        /// </summary>
        public BackRestResult CancelBackupOrRestore()
        {
            return this.EndCancelBackupOrRestore(
                this.BeginCancelBackupOrRestore(
                null,
                null));
        }

        public System.IAsyncResult BeginCancelBackupOrRestore(System.AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginBackRestCancel(
                callback,
                asyncState);
        }

        public BackRestResult EndCancelBackupOrRestore(System.IAsyncResult asyncResult)
        {
            return ManagementServices.Instance.EndBackRestCancel(
                asyncResult);
        }

        /// <summary>
        /// Synchronous poll: fetches the current status and applies it through EndRefresh, which
        /// may raise events on the calling thread.
        /// </summary>
        public void Refresh()
        {
            EndRefresh(BeginRefresh(null, null));
        }

        public System.IAsyncResult BeginRefresh(System.AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginGetBackRestStatus(
                callback,
                asyncState);
        }

        /// <summary>
        /// Installs the new poll snapshot, raises BackRestChanged if any tracked field differs from
        /// the previous one, and, when this process's own operation has finished, builds
        /// LastRunSummary and raises BackRestComplete.
        /// </summary>
        public void EndRefresh(System.IAsyncResult asyncResult)
        {
            Sydavan.ClientMgt.PInvoke.CLIMGT_BR_POLL_RESULTS updated_poll_result = ManagementServices.Instance.EndGetBackRestStatus(asyncResult);
            Sydavan.ClientMgt.PInvoke.CLIMGT_BR_POLL_RESULTS old_poll_result;
            // Both snapshots are copies made by the copy constructor, so the field and the
            // comparison copy stay independent of updated_poll_result. That lets
            // updated_poll_result be disposed at the end while the field remains valid.
            lock (this)
            {
                old_poll_result = new Sydavan.ClientMgt.PInvoke.CLIMGT_BR_POLL_RESULTS(this.poll_result);
                this.poll_result = new Sydavan.ClientMgt.PInvoke.CLIMGT_BR_POLL_RESULTS(updated_poll_result);
            }

            // Eleven fields are compared, and one event fires if any of them differs. file_id and
            // dir_path are strings, so != compares their values. Fields not listed here never
            // trigger the event.
            if (old_poll_result.is_operation_in_progress != updated_poll_result.is_operation_in_progress ||
                old_poll_result.in_progress_stats.app_id != updated_poll_result.in_progress_stats.app_id ||
                old_poll_result.in_progress_stats.is_backup != updated_poll_result.in_progress_stats.is_backup ||
                old_poll_result.in_progress_stats.status != updated_poll_result.in_progress_stats.status ||
                old_poll_result.in_progress_stats.num_files_failed != updated_poll_result.in_progress_stats.num_files_failed ||
                old_poll_result.in_progress_stats.num_files_successful != updated_poll_result.in_progress_stats.num_files_successful ||
                old_poll_result.in_progress_stats.num_objs_failed != updated_poll_result.in_progress_stats.num_objs_failed ||
                old_poll_result.in_progress_stats.num_objs_skipped != updated_poll_result.in_progress_stats.num_objs_skipped ||
                old_poll_result.in_progress_stats.num_objs_successful != updated_poll_result.in_progress_stats.num_objs_successful ||
                old_poll_result.in_progress_stats.file_id != updated_poll_result.in_progress_stats.file_id ||
                old_poll_result.in_progress_stats.dir_path != updated_poll_result.in_progress_stats.dir_path)
            {
                Utility.FireEvent(BackRestChanged, this);
            }

            // Only the comparison copy is disposed here; the stored field keeps its own instance.
            old_poll_result.Dispose();

            // Completion is checked on every refresh. If consecutive polls keep reporting
            // has_mine_completed, the summary is rebuilt and BackRestComplete fires each time.
            if (updated_poll_result.has_mine_completed)
            {
                if (updated_poll_result.my_return_value == (int)Sydavan.ClientMgt.PInvoke.mgt_cli_StatusReturns.MGTI_STAT_GOOD)
                {
                    // Example: a cancelled backup that saved 42 objects formats
                    // INFO_BACKREST_COMPLETE with "Backup", "has been cancelled" and "42".
                    string s_opType = updated_poll_result.my_completed_stats.is_backup ? "Backup" : "Restore";
                    string s_result = null;
                    switch (updated_poll_result.my_completed_stats.status)
                    {
                        case Sydavan.ClientMgt.PInvoke.CLIMGT_BR_STATUS.OK:
                            s_result = "completed successfully";
                            break;

                        case Sydavan.ClientMgt.PInvoke.CLIMGT_BR_STATUS.CANCELLED:
                            s_result = "has been cancelled";
                            break;

                        case Sydavan.ClientMgt.PInvoke.CLIMGT_BR_STATUS.ERROR:
                            s_result = "was terminated due to an error";
                            break;

                        default:
                            // shouldn't happen
                            s_result = "completed for an unexpected reason";
                            break;
                    }
                    lastRunSummary = string.Format(
                        StringResources.INFO_BACKREST_COMPLETE,
                        s_opType,
                        s_result,
                        updated_poll_result.my_completed_stats.num_objs_successful.ToString());
                }
                else
                {
                    // failed
                    if (updated_poll_result.my_completed_stats.is_backup)
                    {
                        lastRunSummary = StringResources.INFO_BACKUP_FAILED;
                    }
                    else
                    {
                        lastRunSummary = StringResources.INFO_RESTORE_FAILED;
                    }

                    switch ((Sydavan.ClientMgt.PInvoke.MGTI_ERR)updated_poll_result.my_return_value)
                    {
                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.VAL_CANT_INIT:
                            lastRunSummary += StringResources.ERR_BACKREST_CANT_INIT;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.VAL_CANT_ACCESS:
                            lastRunSummary += StringResources.ERR_BACKREST_CANT_ACCESS;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.VAL_LOW_STORE_MEM:
                        // Both low-memory codes share one message.
                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.VAL_LOW_LOCAL_MEM:
                            lastRunSummary += StringResources.ERR_BACKREST_LOW_MEM;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.VAL_NOT_LICENSED:
                            lastRunSummary += StringResources.ERR_BACKREST_NOT_LICENSED;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.VAL_INTERNAL_ERROR:
                            lastRunSummary += StringResources.ERR_BACKREST_INTERNAL_ERROR;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.VAL_TIMEOUT:
                            lastRunSummary += StringResources.ERR_BR_TIMEOUT;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.VAL_NOT_READY:
                            lastRunSummary += StringResources.ERR_BR_NOT_READY;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.BR_IN_PROGRESS:
                            lastRunSummary += StringResources.ERR_BACKREST_IN_PROGRESS;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.BR_BAD_ARGS_DIR_PATH:
                            lastRunSummary += StringResources.ERR_BR_BAD_ARG_DIR_PATH;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.BR_BACKUP_FILE_EXISTS:
                            lastRunSummary += StringResources.ERR_BR_BACKUP_FILE_EXISTS;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.BR_FILE:
                            lastRunSummary += StringResources.ERR_BR_FILE;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.BR_BACKUP_OBJECT:
                            lastRunSummary += StringResources.ERR_BR_BACKUP_OBJECT;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.BR_RESTORE_FILES:
                            lastRunSummary += StringResources.ERR_BR_RESTORE_FILES;
                            break;

                        case Sydavan.ClientMgt.PInvoke.MGTI_ERR.BR_RESTORE_OBJECT:
                            lastRunSummary += StringResources.ERR_BR_RESTORE_OBJECT;
                            break;

                        default:
                            // Unmapped codes include the raw numeric value through
                            // ERR_UNKNOWN_ERROR.
                            lastRunSummary += string.Format(StringResources.ERR_UNKNOWN_ERROR, updated_poll_result.my_return_value);
                            break;
                    }
                }

                // Fired after lastRunSummary is set, so handlers can read the new LastRunSummary.
                Utility.FireEvent(BackRestComplete, this);
            }

            // The field holds its own copy, so the fetched snapshot can be released.
            updated_poll_result.Dispose();
        }

        /// <summary>
        /// Inactive whenever no operation is in progress; otherwise backup or restore, taken from
        /// the in-progress stats.
        /// </summary>
        public BackRestStatus Status
        {
            get
            {
                if (poll_result.is_operation_in_progress)
                {
                    return poll_result.in_progress_stats.is_backup ? BackRestStatus.Backup : BackRestStatus.Restore;
                }
                return BackRestStatus.Inactive;
            }
        }

        /// <summary>
        /// This counter and the ones below read the in-progress stats and return 0 when nothing is
        /// running, even if a completed run reported counts.
        /// </summary>
        public ulong SuccessfulObjCount
        {
            get
            {
                if (poll_result.is_operation_in_progress)
                {
                    return poll_result.in_progress_stats.num_objs_successful;
                }
                return 0;
            }
        }

        public ulong FailedObjCount
        {
            get
            {
                if (poll_result.is_operation_in_progress)
                {
                    return poll_result.in_progress_stats.num_objs_failed;
                }
                return 0;
            }
        }

        public ulong SkippedObjCount
        {
            get
            {
                if (poll_result.is_operation_in_progress)
                {
                    return poll_result.in_progress_stats.num_objs_skipped;
                }
                return 0;
            }
        }

        public ulong SuccessfulFileCount
        {
            get
            {
                if (poll_result.is_operation_in_progress)
                {
                    return poll_result.in_progress_stats.num_files_successful;
                }
                return 0;
            }
        }

        public ulong FailedFileCount
        {
            get
            {
                if (poll_result.is_operation_in_progress)
                {
                    return poll_result.in_progress_stats.num_files_failed;
                }
                return 0;
            }
        }

        /// <summary>
        /// True only while an operation is running and the snapshot marks it as started by this
        /// process.
        /// </summary>
        public bool IsProcessDrivingCurrentBackRest
        {
            get
            {
                return this.poll_result.is_operation_in_progress && this.poll_result.is_operation_in_progress_mine;
            }
        }

        public string LastRunSummary
        {
            get
            {
                return lastRunSummary;
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when nothing is in progress.
        /// </summary>
        public string DirectoryPath
        {
            get
            {
                if (poll_result.is_operation_in_progress)
                {
                    return poll_result.in_progress_stats.dir_path;
                }

                return string.Empty;
            }
        }

        public string ID
        {
            get
            {
                if (poll_result.is_operation_in_progress)
                {
                    return poll_result.in_progress_stats.file_id;
                }
                return global::System.String.Empty;
            }
        }
    }

    /// <summary>
    /// Queued request to cancel the current backup or restore. Its outcome is read from the public
    /// result field after completion.
    /// </summary>
    internal class CancelBackRestWorkItem : WorkItem
    {
        public BackRestResult result;

        public CancelBackRestWorkItem(System.AsyncCallback callback, object asyncState)
            : base(callback, asyncState)
        {
        }

        public override void DoWork()
        {
            const Sydavan.ClientMgt.PInvoke.CLIMGT_BR_STATUS STAT_OK = Sydavan.ClientMgt.PInvoke.CLIMGT_BR_STATUS.OK;

            // Starts as OK and is passed by ref. Whatever value it holds after the call is cast to
            // BackRestResult.
            Sydavan.ClientMgt.PInvoke.CLIMGT_BR_STATUS out_status = STAT_OK;

            int status = PInvoke.mgt_cli.Climgt_br_cancel(ref out_status);

            this.result = (BackRestResult)out_status;
            // The call's return code goes through TranslateBackRestStatus, not the general
            // TranslateStatus used by other items.
            AsyncResult.Exception = TranslateBackRestStatus(status);

            AsyncResult.Result = this;
        }

        /// <summary>
        /// Any two cancel items count as the same request, because the class carries no parameters.
        /// The hash below is the same for every instance to match.
        /// </summary>
        internal override bool IsEquivalentRequest(object workItem)
        {
            return workItem.GetType() == typeof(CancelBackRestWorkItem);
        }

        internal override int GetRequestHashCode()
        {
            return typeof(CancelBackRestWorkItem).GetHashCode();
        }
    }

    /// <summary>
    /// Queued request to clear the store through a single native call. It does not set Result.
    /// </summary>
    internal class ClearStoreWorkItem : WorkItem
    {
        public ClearStoreWorkItem(
            System.AsyncCallback callback,
            object asyncState)
            : base(callback, asyncState)
        {
        }

        public override void DoWork()
        {
            const long RFAIL_SUCCESS = 0;

            int lRc = PInvoke.mgt_cli.Climgt_clear_store();
            // Uses the two-argument TranslateStatus overload, passing zero as the first argument,
            // where DoCommandWorkItem passes its host id.
            AsyncResult.Exception = TranslateStatus((uint)RFAIL_SUCCESS, lRc);
        }

        /// <summary>
        /// Like the cancel item, all clear requests are equivalent and share one hash value.
        /// </summary>
        internal override bool IsEquivalentRequest(object workItem)
        {
            return workItem.GetType() == typeof(ClearStoreWorkItem);
        }

        internal override int GetRequestHashCode()
        {
            return typeof(ClearStoreWorkItem).GetHashCode();
        }
    }

    /// <summary>
    /// Plain holder that pairs native client info with the remote stores that belong to it. It has
    /// no behaviour of its own.
    /// </summary>
    internal class ClientAndStoreInfo
    {
        public Sydavan.ClientMgt.PInvoke.MGTI_CLI_INFO clientInfo;
        public RemoteStoreInfo[] remoteStores;

        public ClientAndStoreInfo()
        {
        }
    }

    /// <summary>
    /// Queued request that sends one numeric command to one host. Its equality and hash are based
    /// on the host and command pair.
    /// </summary>
    internal class DoCommandWorkItem : WorkItem
    {
        private uint _host_id;
        private uint _command;

        public DoCommandWorkItem(uint host_id, uint command, System.AsyncCallback callback, object asyncState)
            : base(callback, asyncState)
        {
            this._host_id = host_id;
            this._command = command;
        }

        public override void DoWork()
        {
            int iStatus = PInvoke.mgt_cli.Climgt_cmd_host(_host_id, _command);
            // The host id goes into the translation, so a failure can be tied to the host it came
            // from.
            AsyncResult.Exception = TranslateStatus(_host_id, iStatus);
        }

        internal override bool IsEquivalentRequest(object workItem)
        {
            // The cast assumes a DoCommandWorkItem; any other type makes this method throw
            // InvalidCastException.
            DoCommandWorkItem doCommandWorkItem = (DoCommandWorkItem) workItem;
            return doCommandWorkItem._host_id == this._host_id &&
                   doCommandWorkItem._command == this._command;
        }

        internal override int GetRequestHashCode()
        {
            // The cast binds before the shift, so the type's hash is shifted left by 5 bits and
            // ORed with the host id. The command is not included, so items that differ only in
            // command share a hash but are told apart by IsEquivalentRequest.
            return (int) (_host_id | (uint) typeof(DoCommandWorkItem).GetHashCode() << 5);
        }
    }

    /// <summary>
    /// Base type for the library's errors, with the standard set of constructors including the
    /// serialization one.
    /// </summary>
    [global::System.SerializableAttribute()]
    public class ClientManagementException : System.ApplicationException
    {
        protected ClientManagementException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public ClientManagementException() : base()
        {
        }

        public ClientManagementException(string message) : base(message)
        {
        }

        public ClientManagementException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Subtypes below add no state; each only supplies the base constructors so callers can catch
    /// the failure kind by type.
    /// </summary>
    [global::System.SerializableAttribute()]
    public class LocalSvcConnectionException : ClientManagementException
    {
        protected LocalSvcConnectionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public LocalSvcConnectionException() : base()
        {
        }

        public LocalSvcConnectionException(string message) : base(message)
        {
        }
    }

    [global::System.SerializableAttribute()]
    public class RemoteHostConnectionException : ClientManagementException
    {
        protected RemoteHostConnectionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public RemoteHostConnectionException() : base()
        {
        }

        public RemoteHostConnectionException(string message) : base(message)
        {
        }
    }

    [global::System.SerializableAttribute()]
    public class CantCompleteCommandException : ClientManagementException
    {
        protected CantCompleteCommandException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public CantCompleteCommandException() : base()
        {
        }

        public CantCompleteCommandException(string message) : base(message)
        {
        }
    }

    [global::System.SerializableAttribute()]
    public class NullDateException : ClientManagementException
    {
        protected NullDateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public NullDateException() : base()
        {
        }

        public NullDateException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Carries which parameter was rejected. Its message text is taken from
    /// WorkItem.GetSubcodeMessage for that value.
    /// </summary>
    [global::System.SerializableAttribute()]
    public class CliMgtParameterException : ClientManagementException
    {
        private BadParameterErrorValues _badParameter;

        protected CliMgtParameterException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // The value is read back under the same "badParameter" key that GetObjectData writes.
            // Renaming the key in only one place breaks deserialization.
            this._badParameter = (BadParameterErrorValues) info.GetInt32("badParameter");
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Stored as an int and converted back to the enum in the serialization constructor.
            info.AddValue("badParameter", (int)this._badParameter);
            base.GetObjectData(info, context);
        }

        public BadParameterErrorValues BadParameter
        {
            get
            {
                return this._badParameter;
            }
        }

        public CliMgtParameterException(BadParameterErrorValues parameter) : base(WorkItem.GetSubcodeMessage(parameter))
        {
            this._badParameter = parameter;
        }
    }

    /// <summary>
    /// Same parameter-carrying behaviour as the base class; the subtype exists so callers can catch
    /// it separately. CantWriteException below does the same.
    /// </summary>
    [global::System.SerializableAttribute()]
    public class CantCreateException : CliMgtParameterException
    {
        protected CantCreateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public CantCreateException(BadParameterErrorValues parameter) : base(parameter)
        {
        }
    }

    [global::System.SerializableAttribute()]
    public class CantWriteException : CliMgtParameterException
    {
        protected CantWriteException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public CantWriteException(BadParameterErrorValues parameter) : base(parameter)
        {
        }
    }
}
