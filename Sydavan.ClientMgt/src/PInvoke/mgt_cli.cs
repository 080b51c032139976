/*
 * Exposes the native client management library sydavan_mgtcli to C# as static methods on mgt_cli.
 * Each method forwards to a matching extern in the nested __Internal struct and returns its int or
 * uint result unchanged. Many operations come in up to three forms: a _void form that forwards
 * caller-supplied raw pointers untouched, a _hdl form whose first argument is a uint handle, and a
 * plain form with neither. Before each call, the wrappers turn managed wrapper objects into their
 * __Instance addresses (IntPtr.Zero for null), bool flags into a byte of 1 or 0, and ref arguments
 * into pinned pointers. No wrapper keeps state or checks call order, so calling them in a valid
 * sequence is left to the caller.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;
    
    
    public unsafe partial class mgt_cli
    {
        /// <summary>Initialize the client management library.</summary>
        public static int Climgt_init()
        {
            // Forwards straight to the native entry point with no arguments and hands back its int
            // untouched. No managed state records whether initialization succeeded, so callers
            // must check the result themselves.
            return __Internal.Climgt_init();
        }
        
        /// <summary>
        /// Variant of Climgt_init that takes one flag, which crosses to native code as a single
        /// byte rather than as a marshalled bool.
        /// </summary>
        public static int Climgt_init_ex(bool open_handles)
        {
            // The bool is turned into byte 1 or 0 by hand because default P/Invoke marshalling of
            // bool produces a four-byte Win32 BOOL. The extern declares a byte parameter, so true
            // reaches native code as 1 and false as 0, with no other values possible.
            return __Internal.Climgt_init_ex(open_handles ? ((byte)(1)) : ((byte)(0)));
        }
        
        /// <summary>Perform cleanup for the client management library.</summary>
        public static void Climgt_cleanup()
        {
            // The native call has a void return, so a failure inside native cleanup cannot be
            // observed through this method. The wrapper also releases nothing on the managed side.
            __Internal.Climgt_cleanup();
        }
        
        /// <summary>
        /// Returns the native library's uint as is. The wrapper neither decodes nor compares it, so
        /// any version check has to be done by the caller.
        /// </summary>
        public static uint Climgt_get_version()
        {
            return __Internal.Climgt_get_version();
        }
        
        /// <summary>
        /// Its uint result has the same type as the hdl parameter that every _hdl wrapper in this
        /// class takes first, and as the argument Climgt_close accepts, so a value from here can be
        /// threaded through those calls. The wrapper does not track or validate the value.
        /// </summary>
        public static uint Climgt_open(uint host_id)
        {
            // host_id goes through unchanged, with no range check on the managed side.
            return __Internal.Climgt_open(host_id);
        }
        
        /// <summary>
        /// <para>Close a connection to the management server.</para>
        /// </summary>
        public static int Climgt_close(uint hdl)
        {
            // Only forwards the handle value. The caller's copy is not cleared or invalidated, so
            // nothing on the managed side stops that same value from being passed to later _hdl
            // calls.
            return __Internal.Climgt_close(hdl);
        }
        
        /// <summary>
        /// Obtains a uint handle without taking a host id, unlike Climgt_open. Climgt_free_handle
        /// takes the same uint type back.
        /// </summary>
        public static uint Climgt_get_handle()
        {
            return __Internal.Climgt_get_handle();
        }
        
        /// <summary>
        /// Matches Climgt_get_handle by type. The wrapper keeps no record of which handles are
        /// outstanding, so pairing each obtained handle with a release is the caller's job.
        /// </summary>
        public static int Climgt_free_handle(uint hdl)
        {
            return __Internal.Climgt_free_handle(hdl);
        }
        
        /// <summary>Get global storage information for a client.</summary>
        public static int Climgt_get_storinfo_void(IntPtr pstorinfo)
        {
            // The _void form skips the MGTI_STOR_INFO wrapper entirely and forwards the IntPtr as
            // given. The caller owns the buffer it points to, must size it for whatever the native
            // side writes, and must keep it valid and unmoved for the whole call.
            return __Internal.Climgt_get_storinfo_void(pstorinfo);
        }
        
        /// <summary>
        /// Handle-taking form. hdl selects the handle the native call uses, and the second argument
        /// is a managed wrapper whose native address is what actually crosses the boundary.
        /// </summary>
        public static int Climgt_get_storinfo_hdl(uint hdl, MGTI_STOR_INFO pstorinfo)
        {
            // A null wrapper becomes IntPtr.Zero rather than throwing, so whether a missing block
            // is an error is decided by the native function alone. A non-null wrapper contributes
            // only its __Instance address, and the native side works on the memory at that
            // address.
            global::System.IntPtr __arg1 = pstorinfo is null ? global::System.IntPtr.Zero : pstorinfo.__Instance;
            return __Internal.Climgt_get_storinfo_hdl(hdl, __arg1);
        }
        
        /// <summary>Get global storage information for a client.</summary>
        public static int Climgt_get_storinfo(MGTI_STOR_INFO pstorinfo)
        {
            // Uses the same null-to-IntPtr.Zero mapping as the _hdl form, done inline. No handle
            // is passed, so this wrapper does not choose which connection the native call uses.
            return __Internal.Climgt_get_storinfo(pstorinfo is null ? global::System.IntPtr.Zero : pstorinfo.__Instance);
        }
        
        /// <summary>
        /// Takes the list slot by ref instead of as a wrapper object. mask and listsz are forwarded
        /// unchanged, and neither is checked on the managed side.
        /// </summary>
        public static int Climgt_get_local_if_list(ref uint phlist, uint mask, uint listsz)
        {
            // fixed pins the caller's uint, which may live in a field or array element on the
            // managed heap, so its address cannot move while native code uses it. The pin ends
            // when the block exits, so the native side must not hold on to the pointer after
            // returning.
            fixed (uint* __phlist0 = &phlist)
            {
                // Whatever the native function writes through the pointer lands directly in the
                // caller's variable, so no copy-back step is needed after the call.
                var __ret = __Internal.Climgt_get_local_if_list(__phlist0, mask, listsz);
                return __ret;
            }
        }
        
        /// <summary>Returns a list of host numbers of existing hosts.</summary>
        public static int Climgt_get_hostlist_void(IntPtr phlist, uint listsz)
        {
            // Raw pointer and list size are forwarded untouched. The caller is responsible for the
            // buffer behind phlist being large enough for listsz entries.
            return __Internal.Climgt_get_hostlist_void(phlist, listsz);
        }
        
        /// <summary>
        /// Handle form of the host list call. The output is a wrapper object whose address is
        /// passed along with the list size.
        /// </summary>
        public static int Climgt_get_hostlist_hdl(uint hdl, MGTI_HOST_STAT phlist, uint listsz)
        {
            // Only the address of the phlist wrapper crosses, together with listsz. The number of
            // entries the native side may fill is therefore set by listsz alone and is not checked
            // here against the wrapper's memory.
            global::System.IntPtr __arg1 = phlist is null ? global::System.IntPtr.Zero : phlist.__Instance;
            return __Internal.Climgt_get_hostlist_hdl(hdl, __arg1, listsz);
        }
        
        /// <summary>Returns a list of host numbers of existing hosts.</summary>
        public static int Climgt_get_hostlist(MGTI_HOST_STAT phlist, uint listsz)
        {
            // Plain form with the same null-to-IntPtr.Zero mapping. listsz is forwarded as given.
            return __Internal.Climgt_get_hostlist(phlist is null ? global::System.IntPtr.Zero : phlist.__Instance, listsz);
        }
        
        /// <summary>Get host information block for specified host.</summary>
        public static int Climgt_get_hostinfo_void(uint host_id, IntPtr phostinfo)
        {
            // host_id and phostinfo go through as given. There is no managed check that host_id
            // appeared in a host list from Climgt_get_hostlist.
            return __Internal.Climgt_get_hostinfo_void(host_id, phostinfo);
        }
        
        /// <summary>
        /// Handle form. host_id sits between the handle and the output block, and the wrapper
        /// passes the three arguments in that order.
        /// </summary>
        public static int Climgt_get_hostinfo_hdl(uint hdl, uint host_id, MGTI_HOST_INFO phostinfo)
        {
            // Null maps to IntPtr.Zero. Otherwise the wrapper's __Instance address is what the
            // native call receives.
            global::System.IntPtr __arg2 = phostinfo is null ? global::System.IntPtr.Zero : phostinfo.__Instance;
            return __Internal.Climgt_get_hostinfo_hdl(hdl, host_id, __arg2);
        }
        
        /// <summary>Get host information block for specified host.</summary>
        public static int Climgt_get_hostinfo(uint host_id, MGTI_HOST_INFO phostinfo)
        {
            // Written as separate steps but equivalent to the one-expression forms elsewhere: the
            // address is computed first, then the native call is made, and its int is returned
            // unchanged.
            var __arg1 = phostinfo is null ? global::System.IntPtr.Zero : phostinfo.__Instance;
            var __ret = __Internal.Climgt_get_hostinfo(host_id, __arg1);
            return __ret;
        }
        
        /// <summary>Set host information block for the local host.</summary>
        public static int Climgt_set_hostinfo_void(IntPtr phostinfo)
        {
            // Same pass-through as the get form. The wrapper only hands over the address, so how
            // the native side uses the memory behind phostinfo is not visible here.
            return __Internal.Climgt_set_hostinfo_void(phostinfo);
        }
        
        /// <summary>
        /// Handle form of the set call, converting the MGTI_HOST_INFO wrapper to its address just
        /// like the get form does.
        /// </summary>
        public static int Climgt_set_hostinfo_hdl(uint hdl, MGTI_HOST_INFO phostinfo)
        {
            global::System.IntPtr __arg1 = phostinfo is null ? global::System.IntPtr.Zero : phostinfo.__Instance;
            return __Internal.Climgt_set_hostinfo_hdl(hdl, __arg1);
        }
        
        /// <summary>Set host information block for the local host.</summary>
        public static int Climgt_set_hostinfo(MGTI_HOST_INFO phostinfo)
        {
            // A null phostinfo reaches native code as a zero pointer rather than raising an
            // exception on the managed side.
            return __Internal.Climgt_set_hostinfo(phostinfo is null ? global::System.IntPtr.Zero : phostinfo.__Instance);
        }
        
        /// <summary>
        /// Returns an int from the native library with no arguments. Nothing in these wrappers
        /// calls it or attaches its value to other results, so callers query it themselves.
        /// </summary>
        public static int Climgt_get_last_errval()
        {
            return __Internal.Climgt_get_last_errval();
        }
        
        /// <summary>Return partition information for one partition.</summary>
        public static int Climgt_get_partinfo_void(uint partno, IntPtr ppartinfo)
        {
            // partno and the raw output pointer are forwarded as given. Buffer size and lifetime
            // are the caller's responsibility, as with the other _void forms.
            return __Internal.Climgt_get_partinfo_void(partno, ppartinfo);
        }
        
        /// <summary>Return partition information for one partition.</summary>
        public static int Climgt_get_partinfo_hdl(uint hdl, uint partno, MGTI_PART_INFO ppartinfo)
        {
            // Same wrapper-to-address mapping as the other info calls: IntPtr.Zero for null,
            // __Instance otherwise.
            global::System.IntPtr __arg2 = ppartinfo is null ? global::System.IntPtr.Zero : ppartinfo.__Instance;
            return __Internal.Climgt_get_partinfo_hdl(hdl, partno, __arg2);
        }
        
        /// <summary>Return partition information for one partition.</summary>
        public static int Climgt_get_partinfo(uint partno, MGTI_PART_INFO ppartinfo)
        {
            // Address first, then the native call. The int is returned without interpretation.
            var __arg1 = ppartinfo is null ? global::System.IntPtr.Zero : ppartinfo.__Instance;
            var __ret = __Internal.Climgt_get_partinfo(partno, __arg1);
            return __ret;
        }
        
        /// <summary>
        /// host_id and host_cmd are plain uints forwarded unchanged. The wrapper defines no command
        /// values, so valid codes come from the native library's definitions.
        /// </summary>
        public static int Climgt_cmd_host_hdl(uint hdl, uint host_id, uint host_cmd)
        {
            return __Internal.Climgt_cmd_host_hdl(hdl, host_id, host_cmd);
        }
        
        /// <summary>Execute a command on the specified host.</summary>
        public static int Climgt_cmd_host(uint host_id, uint host_cmd)
        {
            // Same as the handle form minus the handle argument.
            return __Internal.Climgt_cmd_host(host_id, host_cmd);
        }
        
        /// <summary>block until state change detected for requested host</summary>
        public static int Climgt_await_host_change_hdl(uint hdl, uint host_id)
        {
            // The call runs on the calling thread until the native function returns. The wrapper
            // adds no timeout or cancellation, so a UI or request thread calling it is held for as
            // long as native code blocks.
            return __Internal.Climgt_await_host_change_hdl(hdl, host_id);
        }
        
        /// <summary>block until state change detected for requested host</summary>
        public static int Climgt_await_host_change(uint host_id)
        {
            // Same blocking behaviour as the handle form. Any wait is entirely inside the native
            // call.
            return __Internal.Climgt_await_host_change(host_id);
        }
        
        /// <summary>
        /// <para>Termination command for clients/utilities using the SOS</para>
        /// <para>management system.</para>
        /// </summary>
        public static void Climgt_request_close(uint is_req)
        {
            // is_req is a uint passed as is, not converted from a bool, so any nonzero value
            // reaches native code unchanged. There is no return value to check.
            __Internal.Climgt_request_close(is_req);
        }
        
        /// <summary>Get node performance information.</summary>
        public static int Climgt_get_perfinfo_void(IntPtr pperfinfo)
        {
            // Raw pointer pass-through. The caller provides and owns the performance block memory.
            return __Internal.Climgt_get_perfinfo_void(pperfinfo);
        }
        
        /// <summary>Get node performance information.</summary>
        public static int Climgt_get_perfinfo_hdl(uint hdl, MGTI_PERF_INFO pperfinfo)
        {
            // The MGTI_PERF_INFO wrapper is reduced to its address, or IntPtr.Zero when null,
            // before the call.
            global::System.IntPtr __arg1 = pperfinfo is null ? global::System.IntPtr.Zero : pperfinfo.__Instance;
            return __Internal.Climgt_get_perfinfo_hdl(hdl, __arg1);
        }
        
        /// <summary>Get node performance information.</summary>
        public static int Climgt_get_perfinfo(MGTI_PERF_INFO pperfinfo)
        {
            // Plain form with the same inline null mapping.
            return __Internal.Climgt_get_perfinfo(pperfinfo is null ? global::System.IntPtr.Zero : pperfinfo.__Instance);
        }
        
        /// <summary>
        /// Takes only the handle. Any effect of the call is entirely native, and the int result is
        /// passed back untouched.
        /// </summary>
        public static int Climgt_clear_store_hdl(uint hdl)
        {
            return __Internal.Climgt_clear_store_hdl(hdl);
        }
        
        /// <summary>Clear the local store.</summary>
        public static int Climgt_clear_store()
        {
            // Plain form. Nothing managed is cleared or reset alongside the native call.
            return __Internal.Climgt_clear_store();
        }
        
        /// <summary>Get load information for client.</summary>
        public static int Climgt_get_loadinfo_hdl(uint hdl, MGTI_LOAD_INFO ploadinfo)
        {
            // Handle form for load information. The MGTI_LOAD_INFO wrapper's address, or
            // IntPtr.Zero for null, goes to the native side.
            global::System.IntPtr __arg1 = ploadinfo is null ? global::System.IntPtr.Zero : ploadinfo.__Instance;
            return __Internal.Climgt_get_loadinfo_hdl(hdl, __arg1);
        }
        
        /// <summary>
        /// Handle form of the store test. The result is the native int unchanged.
        /// </summary>
        public static int Climgt_test_store_hdl(uint hdl)
        {
            return __Internal.Climgt_test_store_hdl(hdl);
        }
        
        /// <summary>Test object store operations locally.</summary>
        public static int Climgt_test_store()
        {
            // Plain form of the store test, with no arguments to marshal.
            return __Internal.Climgt_test_store();
        }
        
        /// <summary>Get the client info block for the local node.</summary>
        public static int Climgt_get_client_info_void(IntPtr pinfo)
        {
            // Raw pointer to a client info block, forwarded unchanged. Its allocation and lifetime
            // belong to the caller.
            return __Internal.Climgt_get_client_info_void(pinfo);
        }
        
        /// <summary>
        /// Handle form for reading the client info block, taking an MGTI_CLI_INFO wrapper.
        /// </summary>
        public static int Climgt_get_client_info_hdl(uint hdl, MGTI_CLI_INFO pinfo)
        {
            // Only the wrapper's __Instance address is passed. The managed wrapper itself is not
            // touched by this method after the call.
            global::System.IntPtr __arg1 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            return __Internal.Climgt_get_client_info_hdl(hdl, __arg1);
        }
        
        /// <summary>Get the client info block for the local node.</summary>
        public static int Climgt_get_client_info(MGTI_CLI_INFO pinfo)
        {
            // Inline form of the same null-to-IntPtr.Zero conversion.
            return __Internal.Climgt_get_client_info(pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance);
        }
        
        /// <summary>Set the client info block for the local node.</summary>
        public static int Climgt_set_client_info_void(IntPtr pinfo)
        {
            // Raw pointer form of the client info setter. The wrapper does not validate the memory
            // behind pinfo.
            return __Internal.Climgt_set_client_info_void(pinfo);
        }
        
        /// <summary>
        /// Handle form of the setter. It uses the same wrapper type as the getter, so one
        /// MGTI_CLI_INFO object can be used with both calls.
        /// </summary>
        public static int Climgt_set_client_info_hdl(uint hdl, MGTI_CLI_INFO pinfo)
        {
            // Null becomes IntPtr.Zero, and the native function decides whether that is
            // acceptable.
            global::System.IntPtr __arg1 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            return __Internal.Climgt_set_client_info_hdl(hdl, __arg1);
        }
        
        /// <summary>Set the client info block for the local node.</summary>
        public static int Climgt_set_client_info(MGTI_CLI_INFO pinfo)
        {
            // Plain setter with the inline address conversion.
            return __Internal.Climgt_set_client_info(pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance);
        }
        
        /// <summary>Get the client statistics block for the local node.</summary>
        public static int Climgt_get_client_stats_void(IntPtr pstats)
        {
            // Raw pointer to a statistics block, passed without any size information. The caller
            // must ensure the buffer fits what the native side writes.
            return __Internal.Climgt_get_client_stats_void(pstats);
        }
        
        /// <summary>
        /// Handle form for client statistics, taking an MGTI_CLI_STATS wrapper.
        /// </summary>
        public static int Climgt_get_client_stats_hdl(uint hdl, MGTI_CLI_STATS pstats)
        {
            // The address is taken from the wrapper just before the call, so whatever memory
            // __Instance refers to at that moment is what native code sees.
            global::System.IntPtr __arg1 = pstats is null ? global::System.IntPtr.Zero : pstats.__Instance;
            return __Internal.Climgt_get_client_stats_hdl(hdl, __arg1);
        }
        
        /// <summary>Get the client statistics block for the local node.</summary>
        public static int Climgt_get_client_stats(MGTI_CLI_STATS pstats)
        {
            // Plain form with inline conversion.
            return __Internal.Climgt_get_client_stats(pstats is null ? global::System.IntPtr.Zero : pstats.__Instance);
        }
        
        /// <summary>Get remote storage HAC information for the local node.</summary>
        public static int Climgt_get_remstore_info_void(IntPtr name, IntPtr pinfo)
        {
            // Here the name also arrives as a raw IntPtr instead of a string. The caller must
            // produce the native string itself, for example with Marshal.StringToHGlobalAnsi, keep
            // it alive through the call and free it afterwards; this wrapper allocates and frees
            // nothing.
            return __Internal.Climgt_get_remstore_info_void(name, pinfo);
        }
        
        /// <summary>
        /// The MarshalAs attribute on this managed method's string parameter has no effect by
        /// itself because the method is not extern. The conversion of name to a null-terminated
        /// ANSI string happens at the matching __Internal declaration, which carries the same
        /// attribute.
        /// </summary>
        public static int Climgt_get_remstore_info_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, MGTI_REM_STORE_INFO pinfo)
        {
            global::System.IntPtr __arg2 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            // The string is converted into a temporary native buffer for the duration of the call
            // and released when it returns, so native code cannot keep the char pointer. A null
            // name reaches native code as a null pointer.
            return __Internal.Climgt_get_remstore_info_hdl(hdl, name, __arg2);
        }
        
        /// <summary>Get remote storage HAC information for the local node.</summary>
        public static int Climgt_get_remstore_info([MarshalAs(UnmanagedType.LPStr)] string name, MGTI_REM_STORE_INFO pinfo)
        {
            // Only pinfo needs manual conversion. name is left to the runtime's string marshalling
            // on the extern.
            var __arg1 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            var __ret = __Internal.Climgt_get_remstore_info(name, __arg1);
            return __ret;
        }
        
        /// <summary>Get remote storage H.A.C. information for the local node.</summary>
        public static int Climgt_get_remstore_info_ex_void(IntPtr name, IntPtr pinfo, IntPtr psinfo)
        {
            // Three raw pointers, two of them output blocks, all forwarded unchanged. Each one's
            // memory is owned by the caller.
            return __Internal.Climgt_get_remstore_info_ex_void(name, pinfo, psinfo);
        }
        
        /// <summary>
        /// Extends the remote-store query with a second block of type MGTI_STORE_ACC_INFO. Each
        /// wrapper is mapped independently, so either one can be omitted by passing null.
        /// </summary>
        public static int Climgt_get_remstore_info_ex_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, MGTI_REM_STORE_INFO pinfo, MGTI_STORE_ACC_INFO psinfo)
        {
            // pinfo and psinfo are converted separately. A null in one does not affect the address
            // passed for the other.
            global::System.IntPtr __arg2 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            global::System.IntPtr __arg3 = psinfo is null ? global::System.IntPtr.Zero : psinfo.__Instance;
            return __Internal.Climgt_get_remstore_info_ex_hdl(hdl, name, __arg2, __arg3);
        }
        
        /// <summary>Get remote storage HAC information for the local node.</summary>
        public static int Climgt_get_remstore_info_ex([MarshalAs(UnmanagedType.LPStr)] string name, MGTI_REM_STORE_INFO pinfo, MGTI_STORE_ACC_INFO psinfo)
        {
            // Same independent conversion as the _hdl form, without the handle. The name is
            // marshalled by the extern.
            var __arg1 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            var __arg2 = psinfo is null ? global::System.IntPtr.Zero : psinfo.__Instance;
            var __ret = __Internal.Climgt_get_remstore_info_ex(name, __arg1, __arg2);
            return __ret;
        }
        
        /// <summary>Set the remote storage HAC information for the local node.</summary>
        public static int Climgt_set_remstore_info_void(IntPtr name, IntPtr pinfo, bool remove)
        {
            // The remove flag goes through the same bool-to-byte conversion as Climgt_init_ex, so
            // only 1 or 0 reach native code. name and pinfo stay caller-managed raw pointers.
            return __Internal.Climgt_set_remstore_info_void(name, pinfo, remove ? ((byte)(1)) : ((byte)(0)));
        }
        
        /// <summary>
        /// Handle form of the remote-store setter, combining a marshalled name, a wrapper block and
        /// a bool flag.
        /// </summary>
        public static int Climgt_set_remstore_info_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, MGTI_REM_STORE_INFO pinfo, bool remove)
        {
            global::System.IntPtr __arg2 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            // The byte for remove is computed inline in the argument list. A null pinfo becomes
            // IntPtr.Zero as in the get forms.
            return __Internal.Climgt_set_remstore_info_hdl(hdl, name, __arg2, remove ? ((byte)(1)) : ((byte)(0)));
        }
        
        /// <summary>Set the remote storage HAC information for the local node.</summary>
        public static int Climgt_set_remstore_info([MarshalAs(UnmanagedType.LPStr)] string name, MGTI_REM_STORE_INFO pinfo, bool remove)
        {
            // Plain setter. The address and flag are prepared before the single native call.
            var __arg1 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            var __ret = __Internal.Climgt_set_remstore_info(name, __arg1, remove ? ((byte)(1)) : ((byte)(0)));
            return __ret;
        }
        
        /// <summary>Set the remote storage H.A.C. information for the local node.</summary>
        public static int Climgt_set_remstore_info_ex_void(IntPtr name, IntPtr pinfo, IntPtr psinfo, bool remove)
        {
            // Raw pointers for name and both blocks, plus the flag reduced to byte 1 or 0.
            return __Internal.Climgt_set_remstore_info_ex_void(name, pinfo, psinfo, remove ? ((byte)(1)) : ((byte)(0)));
        }
        
        /// <summary>
        /// Handle form taking both blocks and the remove flag. Each block may be null
        /// independently.
        /// </summary>
        public static int Climgt_set_remstore_info_ex_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, MGTI_REM_STORE_INFO pinfo, MGTI_STORE_ACC_INFO psinfo, bool remove)
        {
            // Two separate address conversions, followed by the flag conversion inside the call.
            global::System.IntPtr __arg2 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            global::System.IntPtr __arg3 = psinfo is null ? global::System.IntPtr.Zero : psinfo.__Instance;
            return __Internal.Climgt_set_remstore_info_ex_hdl(hdl, name, __arg2, __arg3, remove ? ((byte)(1)) : ((byte)(0)));
        }
        
        /// <summary>
        /// <para>Set the remote storage H.A.C. information for the local node.</para>
        /// <para>Set the H.A.C. information on this node, using a user-allocated</para>
        /// <para>pointer. This is a buffer for the CLIMGT_REM_STORE_INFO structure.</para>
        /// <para>If the last argument for this call is not NULL then session</para>
        /// <para>protection related information is also set.</para>
        /// </summary>
        public static int Climgt_set_remstore_info_ex([MarshalAs(UnmanagedType.LPStr)] string name, MGTI_REM_STORE_INFO pinfo, MGTI_STORE_ACC_INFO psinfo, bool remove)
        {
            // pinfo and psinfo each become their own address or IntPtr.Zero. psinfo can therefore
            // be passed as null while pinfo is set.
            var __arg1 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            var __arg2 = psinfo is null ? global::System.IntPtr.Zero : psinfo.__Instance;
            var __ret = __Internal.Climgt_set_remstore_info_ex(name, __arg1, __arg2, remove ? ((byte)(1)) : ((byte)(0)));
            return __ret;
        }
        
        /// <summary>Get remote storage HAC statistics for the local node.</summary>
        public static int Climgt_get_remstore_stats_void(IntPtr name, IntPtr pstats)
        {
            // Raw name pointer and statistics pointer, both caller-owned and forwarded unchanged.
            return __Internal.Climgt_get_remstore_stats_void(name, pstats);
        }
        
        /// <summary>
        /// Handle form for remote-store statistics. The name is marshalled per call.
        /// </summary>
        public static int Climgt_get_remstore_stats_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, MGTI_REM_STORE_STATS pstats)
        {
            // MGTI_REM_STORE_STATS wrapper reduced to its address, or IntPtr.Zero when null.
            global::System.IntPtr __arg2 = pstats is null ? global::System.IntPtr.Zero : pstats.__Instance;
            return __Internal.Climgt_get_remstore_stats_hdl(hdl, name, __arg2);
        }
        
        /// <summary>Get remote storage HAC statistics for the local node.</summary>
        public static int Climgt_get_remstore_stats([MarshalAs(UnmanagedType.LPStr)] string name, MGTI_REM_STORE_STATS pstats)
        {
            // Plain form. Only the statistics block needs manual conversion.
            var __arg1 = pstats is null ? global::System.IntPtr.Zero : pstats.__Instance;
            var __ret = __Internal.Climgt_get_remstore_stats(name, __arg1);
            return __ret;
        }
        
        /// <summary>Set station server gateway host information for Enet.</summary>
        public static int Climgt_set_gateway_info_void(IntPtr name, IntPtr pinfo, bool remove)
        {
            // Raw name and gateway descriptor pointers, with remove converted to byte 1 or 0.
            return __Internal.Climgt_set_gateway_info_void(name, pinfo, remove ? ((byte)(1)) : ((byte)(0)));
        }
        
        /// <summary>
        /// Handle form of the gateway setter, taking an MGTI_GATEWAY_DESCR wrapper and a bool flag.
        /// </summary>
        public static int Climgt_set_gateway_info_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, MGTI_GATEWAY_DESCR pinfo, bool remove)
        {
            // The descriptor's address is read from the wrapper, and a null descriptor becomes
            // IntPtr.Zero.
            global::System.IntPtr __arg2 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            return __Internal.Climgt_set_gateway_info_hdl(hdl, name, __arg2, remove ? ((byte)(1)) : ((byte)(0)));
        }
        
        /// <summary>Set station server gateway host information for Enet.</summary>
        public static int Climgt_set_gateway_info([MarshalAs(UnmanagedType.LPStr)] string name, MGTI_GATEWAY_DESCR pinfo, bool remove)
        {
            // Plain form with the same conversions, done as separate steps before the call.
            var __arg1 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            var __ret = __Internal.Climgt_set_gateway_info(name, __arg1, remove ? ((byte)(1)) : ((byte)(0)));
            return __ret;
        }
        
        /// <summary>Get a list of currently active gateway hosts.</summary>
        public static int Climgt_get_active_gateway_list_void(IntPtr name, IntPtr phlist, uint listsz, IntPtr pcount)
        {
            // All three pointers, including the count slot pcount, are raw IntPtr here, so the
            // caller provides and reads back the count memory directly.
            return __Internal.Climgt_get_active_gateway_list_void(name, phlist, listsz, pcount);
        }
        
        /// <summary>
        /// pcount is a raw uint* rather than a ref uint, so this method can only be called from
        /// unsafe code, and the caller must pin or stack-allocate the count first. phlist stays an
        /// IntPtr that the caller sizes for listsz entries.
        /// </summary>
        public static int Climgt_get_active_gateway_list_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, IntPtr phlist, uint listsz, uint* pcount)
        {
            // Every argument is forwarded as received. name is the only one the runtime converts.
            return __Internal.Climgt_get_active_gateway_list_hdl(hdl, name, phlist, listsz, pcount);
        }
        
        /// <summary>Get a list of currently active gateway hosts.</summary>
        public static int Climgt_get_active_gateway_list([MarshalAs(UnmanagedType.LPStr)] string name, IntPtr phlist, uint listsz, uint* pcount)
        {
            // Same raw-pointer contract as the handle form, without hdl.
            return __Internal.Climgt_get_active_gateway_list(name, phlist, listsz, pcount);
        }
        
        /// <summary>Issue a diagnostic command to a client.</summary>
        public static int Climgt_cli_cmd_void(uint cmd, IntPtr name)
        {
            // cmd is a uint forwarded unchanged, and name is a caller-supplied raw pointer.
            return __Internal.Climgt_cli_cmd_void(cmd, name);
        }
        
        /// <summary>
        /// Handle form of the client command. The string name is marshalled as ANSI for this call
        /// only.
        /// </summary>
        public static int Climgt_cli_cmd_hdl(uint hdl, uint cmd, [MarshalAs(UnmanagedType.LPStr)] string name)
        {
            // No managed validation of cmd. Command values are whatever the native side accepts.
            return __Internal.Climgt_cli_cmd_hdl(hdl, cmd, name);
        }
        
        /// <summary>Issue a diagnostic command to a client.</summary>
        public static int Climgt_cli_cmd(uint cmd, [MarshalAs(UnmanagedType.LPStr)] string name)
        {
            // Plain form of the same pass-through.
            return __Internal.Climgt_cli_cmd(cmd, name);
        }
        
        /// <summary>Get the client info block for the local node.</summary>
        public static int Climgt_get_rem_client_info(MGTI_CLI_INFO pinfo)
        {
            // Uses the MGTI_CLI_INFO wrapper, like Climgt_get_client_info, but calls a separate
            // native entry point. Only the address crosses, and null becomes IntPtr.Zero.
            return __Internal.Climgt_get_rem_client_info(pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance);
        }
        
        /// <summary>Set the client info block for the local node.</summary>
        public static int Climgt_set_rem_client_info(MGTI_CLI_INFO pinfo)
        {
            // Setter counterpart using the same wrapper type and the same null mapping.
            return __Internal.Climgt_set_rem_client_info(pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance);
        }
        
        /// <summary>Get the client info block for the local node.</summary>
        public static int Climgt_get_lcl_client_info(MGTI_CLI_INFO pinfo)
        {
            // Another MGTI_CLI_INFO getter with its own native entry point. The managed side
            // treats it exactly like the others.
            return __Internal.Climgt_get_lcl_client_info(pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance);
        }
        
        /// <summary>Set the client info block for the local node.</summary>
        public static int Climgt_set_lcl_client_info(MGTI_CLI_INFO pinfo)
        {
            // Setter with its own entry point and identical pointer handling.
            return __Internal.Climgt_set_lcl_client_info(pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance);
        }
        
        /// <summary>
        /// ntries and retry_wait are signed ints forwarded unchanged. Negative values are not
        /// rejected here, and their meaning is decided natively.
        /// </summary>
        public static int Climgt_set_retry_params(int ntries, int retry_wait)
        {
            return __Internal.Climgt_set_retry_params(ntries, retry_wait);
        }
        
        /// <summary>Start a SOS backup protocol.</summary>
        public static int Climgt_br_start_backup(CLIMGT_BR_ARGS pargs)
        {
            // Takes a CLIMGT_BR_ARGS wrapper rather than an MGTI_ type. As with the info blocks,
            // only its __Instance address crosses, so any values the native side reads come from
            // that memory as it stands at the call.
            return __Internal.Climgt_br_start_backup(pargs is null ? global::System.IntPtr.Zero : pargs.__Instance);
        }
        
        /// <summary>Start a SOS restore protocol.</summary>
        public static int Climgt_br_start_restore(CLIMGT_BR_ARGS pargs)
        {
            // Same argument type and conversion as the backup start call, bound to a different
            // entry point.
            return __Internal.Climgt_br_start_restore(pargs is null ? global::System.IntPtr.Zero : pargs.__Instance);
        }
        
        /// <summary>Check a SOS backup/restore protocol's completion.</summary>
        public static int Climgt_br_check_completion(CLIMGT_BR_ASYNC_RESULTS presults, CLIMGT_BR_STATS pstats)
        {
            // The two wrappers are converted separately, so presults and pstats can each be null
            // on their own. Nothing is copied back on the managed side; any results live in the
            // memory those addresses point to.
            global::System.IntPtr __arg0 = presults is null ? global::System.IntPtr.Zero : presults.__Instance;
            global::System.IntPtr __arg1 = pstats is null ? global::System.IntPtr.Zero : pstats.__Instance;
            return __Internal.Climgt_br_check_completion(__arg0, __arg1);
        }
        
        /// <summary>Get statistics for an ongoing SOS backup/restore operation.</summary>
        public static int Climgt_br_get_stats(CLIMGT_BR_STATS pstats)
        {
            // The statistics wrapper becomes an address or IntPtr.Zero, and the native int is
            // returned unchanged.
            var __arg0 = pstats is null ? global::System.IntPtr.Zero : pstats.__Instance;
            var __ret = __Internal.Climgt_br_get_stats(__arg0);
            return __ret;
        }
        
        /// <summary>Cancel an ongoing SOS backup/restore operation.</summary>
        public static int Climgt_br_cancel(ref CLIMGT_BR_STATUS pstatus)
        {
            // CLIMGT_BR_STATUS is used directly as a pointer target, so it must be an unmanaged
            // struct. fixed pins the caller's copy so native code can work on it in place, and the
            // pin lasts only until the block exits.
            fixed (CLIMGT_BR_STATUS* __pstatus0 = &pstatus)
            {
                // Any change the native side makes through the pointer is already in the caller's
                // variable when this returns.
                var __ret = __Internal.Climgt_br_cancel(__pstatus0);
                return __ret;
            }
        }
        
        /// <summary>Get any available results from an asynchronous operation.</summary>
        public static int Climgt_br_poll(CLIMGT_BR_POLL_RESULTS presults)
        {
            // The poll results wrapper is passed by address. Repeated polls reuse whatever memory
            // that wrapper refers to.
            return __Internal.Climgt_br_poll(presults is null ? global::System.IntPtr.Zero : presults.__Instance);
        }
        
        /// <summary>
        /// A second void cleanup call, separate from Climgt_cleanup. It likewise has no result that
        /// could report failure.
        /// </summary>
        public static void Climgt_svccli_cleanup()
        {
            __Internal.Climgt_svccli_cleanup();
        }
        
        /// <summary>
        /// num_names here and in Climgt_get_appname_data are the same uint type. The wrappers do
        /// not link the two calls, so carrying a count from one to the other is up to the caller.
        /// </summary>
        public static int Climgt_read_appname_list(ref uint pnum_names)
        {
            // Pins the caller's count so native code can write it straight into that variable.
            fixed (uint* __pnum_names0 = &pnum_names)
            {
                var __ret = __Internal.Climgt_read_appname_list(__pnum_names0);
                return __ret;
            }
        }
        
        /// <summary>
        /// num_names is forwarded without comparison to the size of plist's native memory, so
        /// keeping the two consistent rests with the caller.
        /// </summary>
        public static int Climgt_get_appname_data(CLIMGT_APPNAME_DESCR plist, uint num_names)
        {
            return __Internal.Climgt_get_appname_data(plist is null ? global::System.IntPtr.Zero : plist.__Instance, num_names);
        }
        
        /// <summary>
        /// Counterpart of Climgt_read_appname_list bound to the _ext entry point, with the same
        /// ref-to-pointer pinning.
        /// </summary>
        public static int Climgt_read_appname_list_ext(ref uint pnum_names)
        {
            // Pin scoped to the native call. The written value stays in the caller's variable
            // afterwards.
            fixed (uint* __pnum_names0 = &pnum_names)
            {
                var __ret = __Internal.Climgt_read_appname_list_ext(__pnum_names0);
                return __ret;
            }
        }
        
        /// <summary>
        /// Takes CLIMGT_APPNAME_DESCR_EXT instead of CLIMGT_APPNAME_DESCR. As with the non-ext
        /// form, num_names is not checked against the buffer.
        /// </summary>
        public static int Climgt_get_appname_data_ext(CLIMGT_APPNAME_DESCR_EXT plist, uint num_names)
        {
            return __Internal.Climgt_get_appname_data_ext(plist is null ? global::System.IntPtr.Zero : plist.__Instance, num_names);
        }
        
        /// <summary>
        /// pdata is a raw sbyte* with a length, so the caller supplies the buffer (a pinned array,
        /// stackalloc or native memory), and len must not exceed that buffer's size. Nothing here
        /// checks it.
        /// </summary>
        public static int Climgt_get_read_data_hdl(uint hdl, sbyte* pdata, uint len)
        {
            return __Internal.Climgt_get_read_data_hdl(hdl, pdata, len);
        }
        
        public static int Climgt_get_read_data(sbyte* pdata, uint len)
        {
            // Forwards the pointer and length unchanged and returns the native int without
            // interpreting it.
            var __ret = __Internal.Climgt_get_read_data(pdata, len);
            return __ret;
        }
        
        /// <summary>
        /// Handle-only call. The native int is returned as is.
        /// </summary>
        public static int Climgt_flush_read_data_hdl(uint hdl)
        {
            return __Internal.Climgt_flush_read_data_hdl(hdl);
        }
        
        /// <summary>
        /// Plain form with no arguments.
        /// </summary>
        public static int Climgt_flush_read_data()
        {
            return __Internal.Climgt_flush_read_data();
        }
        
        /// <summary>
        /// auth_method is the MGTI_AUTH_METHOD enum passed by value. P/Invoke sends it as its
        /// underlying integer type, so that type must match the native parameter's width.
        /// </summary>
        public static int Climgt_auth_set_name_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, MGTI_AUTH_METHOD auth_method, [MarshalAs(UnmanagedType.LPStr)] string pprov_path)
        {
            // Both strings are marshalled separately as temporary ANSI buffers. A null pprov_path
            // reaches native code as a null pointer.
            return __Internal.Climgt_auth_set_name_hdl(hdl, papp_name, auth_method, pprov_path);
        }
        
        /// <summary>Set authentication method for an application.</summary>
        public static int Climgt_auth_set_name([MarshalAs(UnmanagedType.LPStr)] string papp_name, MGTI_AUTH_METHOD auth_method, [MarshalAs(UnmanagedType.LPStr)] string pprov_path)
        {
            // Plain form with the same enum and string marshalling.
            return __Internal.Climgt_auth_set_name(papp_name, auth_method, pprov_path);
        }
        
        /// <summary>
        /// permissions and timeout_s are uints forwarded unchanged. No bit layout or range is
        /// applied on the managed side.
        /// </summary>
        public static int Climgt_auth_set_user_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, uint permissions, uint timeout_s)
        {
            // Two strings and two uints go to the native entry point in declaration order.
            return __Internal.Climgt_auth_set_user_hdl(hdl, papp_name, puser_name, permissions, timeout_s);
        }
        
        /// <summary>Set authentication params for a user of an application.</summary>
        public static int Climgt_auth_set_user([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, uint permissions, uint timeout_s)
        {
            // Plain form of the user setter with identical argument handling.
            return __Internal.Climgt_auth_set_user(papp_name, puser_name, permissions, timeout_s);
        }
        
        /// <summary>
        /// Handle form of the authentication reset. It takes no other arguments.
        /// </summary>
        public static int Climgt_auth_clear_hdl(uint hdl)
        {
            return __Internal.Climgt_auth_clear_hdl(hdl);
        }
        
        /// <summary>
        /// <para>Reset all authentication information for the local node. All</para>
        /// <para>applications will become unauthenticated, and new applications</para>
        /// <para>will not be authenticated either until authentication methods</para>
        /// <para>are set again for the applications.</para>
        /// </summary>
        public static int Climgt_auth_clear()
        {
            // Forwards with no arguments. No managed cache of authentication state exists to clear
            // alongside it.
            return __Internal.Climgt_auth_clear();
        }
        
        /// <summary>
        /// Handle form removing one user's parameters for one application. Both names are
        /// marshalled per call.
        /// </summary>
        public static int Climgt_auth_clear_user_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name)
        {
            // A null papp_name or puser_name becomes a null pointer, and the native side decides
            // how to treat it.
            return __Internal.Climgt_auth_clear_user_hdl(hdl, papp_name, puser_name);
        }
        
        /// <summary>Clear authentication parameters for a user of an application.</summary>
        public static int Climgt_auth_clear_user([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name)
        {
            // Plain form of the per-user clear.
            return __Internal.Climgt_auth_clear_user(papp_name, puser_name);
        }
        
        /// <summary>
        /// list_apps and list_users are declared as byte, not bool, so callers pass 0 or nonzero
        /// themselves instead of going through the bool-to-byte conversion used for the remove
        /// flags. plen is a raw uint* the caller must pin.
        /// </summary>
        public static int Climgt_auth_list_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, byte list_apps, byte list_users, uint* plen)
        {
            // Forwards all six arguments unchanged apart from string marshalling.
            return __Internal.Climgt_auth_list_hdl(hdl, papp_name, puser_name, list_apps, list_users, plen);
        }
        
        /// <summary>List authentication parameters for apps and/or users.</summary>
        public static int Climgt_auth_list([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, byte list_apps, byte list_users, uint* plen)
        {
            // Plain form with the same byte flags and raw length pointer.
            return __Internal.Climgt_auth_list(papp_name, puser_name, list_apps, list_users, plen);
        }
        
        /// <summary>
        /// <para>Authenticate a user to the local SOS system. This is only</para>
        /// <para>required if the application is configured to not authenticate</para>
        /// <para>connections all the time.</para>
        /// </summary>
        public static int Climgt_auth_login([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name)
        {
            // Both names are marshalled as null-terminated ANSI strings for the duration of this
            // call only.
            return __Internal.Climgt_auth_login(papp_name, puser_name);
        }
        
        /// <summary>
        /// Handle form of login clearing for an application and user pair.
        /// </summary>
        public static int Climgt_auth_clear_logins_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name)
        {
            // Strings only. There is no output block or pointer to manage.
            return __Internal.Climgt_auth_clear_logins_hdl(hdl, papp_name, puser_name);
        }
        
        /// <summary>Clean the existing login status for specified apps/users.</summary>
        public static int Climgt_auth_clear_logins([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name)
        {
            // Plain form of the same call.
            return __Internal.Climgt_auth_clear_logins(papp_name, puser_name);
        }
        
        /// <summary>
        /// plen is a raw uint*, as in Climgt_auth_list, so the caller must provide pinned or stack
        /// memory for it.
        /// </summary>
        public static int Climgt_auth_list_logins_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, uint* plen)
        {
            // Forwards the handle, both names and the length pointer unchanged.
            return __Internal.Climgt_auth_list_logins_hdl(hdl, papp_name, puser_name, plen);
        }
        
        /// <summary>List login status.</summary>
        public static int Climgt_auth_list_logins([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, uint* plen)
        {
            // Plain form. The caller still owns the memory behind plen.
            return __Internal.Climgt_auth_list_logins(papp_name, puser_name, plen);
        }
        
        /// <summary>
        /// Raw pointer to an HMP status block, forwarded unchanged.
        /// </summary>
        public static int Climgt_get_hmp_status_void(IntPtr phmp_status)
        {
            return __Internal.Climgt_get_hmp_status_void(phmp_status);
        }
        
        /// <summary>
        /// Handle form with the MGTI_HMP_STATUS wrapper reduced to its address.
        /// </summary>
        public static int Climgt_get_hmp_status_hdl(uint hdl, MGTI_HMP_STATUS phmp_status)
        {
            // IntPtr.Zero for a null wrapper, __Instance otherwise.
            global::System.IntPtr __arg1 = phmp_status is null ? global::System.IntPtr.Zero : phmp_status.__Instance;
            return __Internal.Climgt_get_hmp_status_hdl(hdl, __arg1);
        }
        
        /// <summary>Get HMP status information.</summary>
        public static int Climgt_get_hmp_status(MGTI_HMP_STATUS phmp_status)
        {
            // Address first, then the native call. The int is passed back as is.
            var __arg0 = phmp_status is null ? global::System.IntPtr.Zero : phmp_status.__Instance;
            var __ret = __Internal.Climgt_get_hmp_status(__arg0);
            return __ret;
        }
        
        /// <summary>
        /// Raw pointer form of the store access query. The caller owns info_buf.
        /// </summary>
        public static int Climgt_get_store_acc_info_void(IntPtr info_buf)
        {
            return __Internal.Climgt_get_store_acc_info_void(info_buf);
        }
        
        /// <summary>
        /// Plain form taking an MGTI_STORE_ACC_INFO wrapper, the same type the remote-store _ex
        /// calls take as psinfo.
        /// </summary>
        public static int Climgt_get_store_acc_info(MGTI_STORE_ACC_INFO info_buf)
        {
            return __Internal.Climgt_get_store_acc_info(info_buf is null ? global::System.IntPtr.Zero : info_buf.__Instance);
        }
        
        /// <summary>
        /// operation is a raw byte passed through, not a converted bool, so any value from 0 to 255
        /// reaches the native side as given.
        /// </summary>
        public static int Climgt_set_store_acc_info_void(IntPtr name, IntPtr pinfo, byte operation)
        {
            return __Internal.Climgt_set_store_acc_info_void(name, pinfo, operation);
        }
        
        /// <summary>
        /// Plain form of the store access setter, taking a marshalled name, a wrapper block and an
        /// operation byte.
        /// </summary>
        public static int Climgt_set_store_acc_info([MarshalAs(UnmanagedType.LPStr)] string name, MGTI_STORE_ACC_INFO pinfo, byte operation)
        {
            // Null pinfo becomes IntPtr.Zero. operation is forwarded unchanged.
            global::System.IntPtr __arg1 = pinfo is null ? global::System.IntPtr.Zero : pinfo.__Instance;
            return __Internal.Climgt_set_store_acc_info(name, __arg1, operation);
        }
        
        /// <summary>
        /// The length slot is an IntPtr here. The _hdl form types the same slot as uint*, and the
        /// plain form as ref uint.
        /// </summary>
        public static int Climgt_get_remcli_list_void(IntPtr prpy_len)
        {
            return __Internal.Climgt_get_remcli_list_void(prpy_len);
        }
        
        /// <summary>
        /// prpy_len is a raw uint*, so callers need unsafe code and a pinned or stack-allocated
        /// uint.
        /// </summary>
        public static int Climgt_get_remcli_list_hdl(uint hdl, uint* prpy_len)
        {
            return __Internal.Climgt_get_remcli_list_hdl(hdl, prpy_len);
        }
        
        /// <summary>Get info about pending remote client requests.</summary>
        public static int Climgt_get_remcli_list(ref uint prpy_len)
        {
            // Pins the caller's uint so native code can write the reply length straight into it.
            fixed (uint* __prpy_len0 = &prpy_len)
            {
                var __ret = __Internal.Climgt_get_remcli_list(__prpy_len0);
                return __ret;
            }
        }
        
        /// <summary>
        /// Same address-or-IntPtr.Zero conversion as the info wrappers, applied to a
        /// SYDAVAN_KEY_LIST.
        /// </summary>
        public static int Climgt_get_hdsk(SYDAVAN_KEY_LIST pkeylist)
        {
            var __pkeylist0 = pkeylist is null ? global::System.IntPtr.Zero : pkeylist.__Instance;
            var __ret = __Internal.Climgt_get_hdsk(__pkeylist0);
            return __ret;
        }
        
        /// <summary>
        /// pkeystring is an sbyte** so that native code can store a char pointer into caller
        /// memory. The wrapper does not read, copy or free that string, so converting it (for
        /// example with Marshal.PtrToStringAnsi) and any release of it are left to the caller.
        /// </summary>
        public static int Climgt_get_keystring(SYDAVAN_OBJKEY key, sbyte** pkeystring)
        {
            // Unlike the other wrapper-taking methods, a null key throws ArgumentNullException
            // here instead of becoming IntPtr.Zero, so the native call is never made without a
            // key.
            if (key is null) throw new global::System.ArgumentNullException("key", "Cannot be null because it is passed by value.");
            // Only the key wrapper's __Instance address is passed. The output pointer goes through
            // untouched.
            return __Internal.Climgt_get_keystring(key.__Instance, pkeystring);
        }
        
        /// <summary>Remove a key section from IDRM server's stored keys.</summary>
        public static int Climgt_remove_key(SYDAVAN_OBJKEY key)
        {
            // Same null rejection as Climgt_get_keystring. A null key throws before any native
            // call is made.
            if (key is null) throw new global::System.ArgumentNullException("key", "Cannot be null because it is passed by value.");
            return __Internal.Climgt_remove_key(key.__Instance);
        }
        
        /// <summary>
        /// ppkeylist is a ref to a wrapper so that native code can hand back a different key list.
        /// pnamelist is an sbyte** output in the same style as Climgt_get_keystring.
        /// </summary>
        public static int Climgt_get_igs(ref SYDAVAN_KEY_LIST ppkeylist, sbyte** pnamelist)
        {
            // Copies the current wrapper's address, or IntPtr.Zero for null, into a local so that
            // the local's own address can serve as a pointer-to-pointer.
            var __ppkeylist0 = ppkeylist is null ? global::System.IntPtr.Zero : ppkeylist.__Instance;
            // __ppkeylist0 is a stack local, so taking its address needs no fixed block. The
            // native call may overwrite the local with a new address.
            var __ret = __Internal.Climgt_get_igs((IntPtr) (&__ppkeylist0), pnamelist);
            // ppkeylist is reassigned regardless of the returned int, so the wrapper the caller
            // held before is replaced by one built from whatever address the local now holds.
            ppkeylist = SYDAVAN_KEY_LIST.__GetOrCreateInstance(__ppkeylist0, false);
            return __ret;
        }
        
        /// <summary>Post a message to a DT originating on this node.</summary>
        public static int Climgt_post_DT_msg([MarshalAs(UnmanagedType.LPStr)] string dt_name, [MarshalAs(UnmanagedType.LPStr)] string dt_id, [MarshalAs(UnmanagedType.LPStr)] string msg, uint msglen)
        {
            // msg is marshalled as a null-terminated ANSI string, and msglen is forwarded
            // separately rather than derived from msg.Length. With multi-byte characters, the
            // marshalled byte count can differ from the string's length.
            return __Internal.Climgt_post_DT_msg(dt_name, dt_id, msg, msglen);
        }
        
        /// <summary>
        /// Holds the raw extern declarations that the public methods call. Each binds to
        /// sydavan_mgtcli with the Cdecl convention and an EntryPoint equal to its own name, so
        /// renaming a C# method does not change which native symbol it binds to, but editing
        /// EntryPoint does. The library name has no extension, so runtime probing adds the
        /// platform's usual prefix and suffix.
        /// </summary>
        public struct __Internal
        {
            /// <summary>
            /// SuppressUnmanagedCodeSecurity tells .NET Framework to skip the stack walk that
            /// checks callers for unmanaged-code permission on each call. .NET Core and later
            /// ignore code access security, so there the attribute has no effect. Each extern below
            /// carries it.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_init")]
            internal static extern int Climgt_init();
            
            /// <summary>
            /// Declared with byte rather than bool so the runtime passes exactly one byte. The
            /// public wrapper supplies 1 or 0.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_init_ex")]
            internal static extern int Climgt_init_ex(byte open_handles);
            
            /// <summary>
            /// A void return means nothing is marshalled back from this entry point.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_cleanup")]
            internal static extern void Climgt_cleanup();
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_version")]
            internal static extern uint Climgt_get_version();
            
            /// <summary>
            /// uint in and uint out are blittable, so no conversion happens in either direction.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_open")]
            internal static extern uint Climgt_open(uint host_id);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_close")]
            internal static extern int Climgt_close(uint hdl);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_handle")]
            internal static extern uint Climgt_get_handle();
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_free_handle")]
            internal static extern int Climgt_free_handle(uint hdl);
            
            /// <summary>
            /// IntPtr parameters are copied as pointer-sized values with no marshalling, so
            /// whatever address the caller gives reaches native code unchanged.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_storinfo_void")]
            internal static extern int Climgt_get_storinfo_void(global::System.IntPtr pstorinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_storinfo_hdl")]
            internal static extern int Climgt_get_storinfo_hdl(uint hdl, global::System.IntPtr pstorinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_storinfo")]
            internal static extern int Climgt_get_storinfo(global::System.IntPtr pstorinfo);
            
            /// <summary>
            /// uint* is blittable and passed straight through. Pinning is done by the fixed block
            /// in the public wrapper, not here.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_local_if_list")]
            internal static extern int Climgt_get_local_if_list(uint* phlist, uint mask, uint listsz);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_hostlist_void")]
            internal static extern int Climgt_get_hostlist_void(global::System.IntPtr phlist, uint listsz);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_hostlist_hdl")]
            internal static extern int Climgt_get_hostlist_hdl(uint hdl, global::System.IntPtr phlist, uint listsz);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_hostlist")]
            internal static extern int Climgt_get_hostlist(global::System.IntPtr phlist, uint listsz);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_hostinfo_void")]
            internal static extern int Climgt_get_hostinfo_void(uint host_id, global::System.IntPtr phostinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_hostinfo_hdl")]
            internal static extern int Climgt_get_hostinfo_hdl(uint hdl, uint host_id, global::System.IntPtr phostinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_hostinfo")]
            internal static extern int Climgt_get_hostinfo(uint host_id, global::System.IntPtr phostinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_hostinfo_void")]
            internal static extern int Climgt_set_hostinfo_void(global::System.IntPtr phostinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_hostinfo_hdl")]
            internal static extern int Climgt_set_hostinfo_hdl(uint hdl, global::System.IntPtr phostinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_hostinfo")]
            internal static extern int Climgt_set_hostinfo(global::System.IntPtr phostinfo);
            
            /// <summary>
            /// No SetLastError is set on these declarations, so Marshal.GetLastWin32Error is not
            /// captured after these calls. Error details come only through this entry point.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_last_errval")]
            internal static extern int Climgt_get_last_errval();
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_partinfo_void")]
            internal static extern int Climgt_get_partinfo_void(uint partno, global::System.IntPtr ppartinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_partinfo_hdl")]
            internal static extern int Climgt_get_partinfo_hdl(uint hdl, uint partno, global::System.IntPtr ppartinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_partinfo")]
            internal static extern int Climgt_get_partinfo(uint partno, global::System.IntPtr ppartinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_cmd_host_hdl")]
            internal static extern int Climgt_cmd_host_hdl(uint hdl, uint host_id, uint host_cmd);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_cmd_host")]
            internal static extern int Climgt_cmd_host(uint host_id, uint host_cmd);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_await_host_change_hdl")]
            internal static extern int Climgt_await_host_change_hdl(uint hdl, uint host_id);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_await_host_change")]
            internal static extern int Climgt_await_host_change(uint host_id);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_request_close")]
            internal static extern void Climgt_request_close(uint is_req);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_perfinfo_void")]
            internal static extern int Climgt_get_perfinfo_void(global::System.IntPtr pperfinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_perfinfo_hdl")]
            internal static extern int Climgt_get_perfinfo_hdl(uint hdl, global::System.IntPtr pperfinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_perfinfo")]
            internal static extern int Climgt_get_perfinfo(global::System.IntPtr pperfinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_clear_store_hdl")]
            internal static extern int Climgt_clear_store_hdl(uint hdl);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_clear_store")]
            internal static extern int Climgt_clear_store();
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_loadinfo_hdl")]
            internal static extern int Climgt_get_loadinfo_hdl(uint hdl, global::System.IntPtr ploadinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_mgt_cmd_hdl")]
            internal static extern int Climgt_mgt_cmd_hdl(uint hdl, uint cmd, uint param, uint* pepoch);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_mgt_cmd")]
            internal static extern int Climgt_mgt_cmd(uint cmd, uint param, uint* pepoch);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_test_store_hdl")]
            internal static extern int Climgt_test_store_hdl(uint hdl);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_test_store")]
            internal static extern int Climgt_test_store();
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_client_info_void")]
            internal static extern int Climgt_get_client_info_void(global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_client_info_hdl")]
            internal static extern int Climgt_get_client_info_hdl(uint hdl, global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_client_info")]
            internal static extern int Climgt_get_client_info(global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_client_info_void")]
            internal static extern int Climgt_set_client_info_void(global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_client_info_hdl")]
            internal static extern int Climgt_set_client_info_hdl(uint hdl, global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_client_info")]
            internal static extern int Climgt_set_client_info(global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_client_stats_void")]
            internal static extern int Climgt_get_client_stats_void(global::System.IntPtr pstats);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_client_stats_hdl")]
            internal static extern int Climgt_get_client_stats_hdl(uint hdl, global::System.IntPtr pstats);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_client_stats")]
            internal static extern int Climgt_get_client_stats(global::System.IntPtr pstats);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remstore_info_void")]
            internal static extern int Climgt_get_remstore_info_void(global::System.IntPtr name, global::System.IntPtr pinfo);
            
            /// <summary>
            /// The LPStr attribute here is what makes the runtime convert name into a
            /// null-terminated ANSI string for this call and free it afterwards. Any change of
            /// string encoding belongs on this declaration.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remstore_info_hdl")]
            internal static extern int Climgt_get_remstore_info_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remstore_info")]
            internal static extern int Climgt_get_remstore_info([MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remstore_info_ex_void")]
            internal static extern int Climgt_get_remstore_info_ex_void(global::System.IntPtr name, global::System.IntPtr pinfo, global::System.IntPtr psinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remstore_info_ex_hdl")]
            internal static extern int Climgt_get_remstore_info_ex_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo, global::System.IntPtr psinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remstore_info_ex")]
            internal static extern int Climgt_get_remstore_info_ex([MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo, global::System.IntPtr psinfo);
            
            /// <summary>
            /// remove is a byte here. The _void wrapper converts its bool before calling, so only 0
            /// or 1 is ever sent.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_remstore_info_void")]
            internal static extern int Climgt_set_remstore_info_void(global::System.IntPtr name, global::System.IntPtr pinfo, byte remove);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_remstore_info_hdl")]
            internal static extern int Climgt_set_remstore_info_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo, byte remove);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_remstore_info")]
            internal static extern int Climgt_set_remstore_info([MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo, byte remove);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_remstore_info_ex_void")]
            internal static extern int Climgt_set_remstore_info_ex_void(global::System.IntPtr name, global::System.IntPtr pinfo, global::System.IntPtr psinfo, byte remove);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_remstore_info_ex_hdl")]
            internal static extern int Climgt_set_remstore_info_ex_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo, global::System.IntPtr psinfo, byte remove);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_remstore_info_ex")]
            internal static extern int Climgt_set_remstore_info_ex([MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo, global::System.IntPtr psinfo, byte remove);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remstore_stats_void")]
            internal static extern int Climgt_get_remstore_stats_void(global::System.IntPtr name, global::System.IntPtr pstats);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remstore_stats_hdl")]
            internal static extern int Climgt_get_remstore_stats_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pstats);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remstore_stats")]
            internal static extern int Climgt_get_remstore_stats([MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pstats);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_gateway_info_void")]
            internal static extern int Climgt_set_gateway_info_void(global::System.IntPtr name, global::System.IntPtr pinfo, byte remove);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_gateway_info_hdl")]
            internal static extern int Climgt_set_gateway_info_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo, byte remove);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_gateway_info")]
            internal static extern int Climgt_set_gateway_info([MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo, byte remove);
            
            /// <summary>
            /// Every parameter except listsz is an IntPtr, so no marshalling happens at all for
            /// this entry point.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_active_gateway_list_void")]
            internal static extern int Climgt_get_active_gateway_list_void(global::System.IntPtr name, global::System.IntPtr phlist, uint listsz, global::System.IntPtr pcount);
            
            /// <summary>
            /// uint* pcount is passed as the raw pointer the caller supplied, with no pinning done
            /// by the runtime.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_active_gateway_list_hdl")]
            internal static extern int Climgt_get_active_gateway_list_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr phlist, uint listsz, uint* pcount);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_active_gateway_list")]
            internal static extern int Climgt_get_active_gateway_list([MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr phlist, uint listsz, uint* pcount);
            
            /// <summary>
            /// name as IntPtr means the runtime does no string conversion; the caller's pointer
            /// goes through as is.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_cli_cmd_void")]
            internal static extern int Climgt_cli_cmd_void(uint cmd, global::System.IntPtr name);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_cli_cmd_hdl")]
            internal static extern int Climgt_cli_cmd_hdl(uint hdl, uint cmd, [MarshalAs(UnmanagedType.LPStr)] string name);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_cli_cmd")]
            internal static extern int Climgt_cli_cmd(uint cmd, [MarshalAs(UnmanagedType.LPStr)] string name);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_rem_client_info")]
            internal static extern int Climgt_get_rem_client_info(global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_rem_client_info")]
            internal static extern int Climgt_set_rem_client_info(global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_lcl_client_info")]
            internal static extern int Climgt_get_lcl_client_info(global::System.IntPtr pinfo);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_lcl_client_info")]
            internal static extern int Climgt_set_lcl_client_info(global::System.IntPtr pinfo);
            
            /// <summary>
            /// Two signed ints, passed by value with no conversion.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_retry_params")]
            internal static extern int Climgt_set_retry_params(int ntries, int retry_wait);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_br_start_backup")]
            internal static extern int Climgt_br_start_backup(global::System.IntPtr pargs);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_br_start_restore")]
            internal static extern int Climgt_br_start_restore(global::System.IntPtr pargs);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_br_check_completion")]
            internal static extern int Climgt_br_check_completion(global::System.IntPtr presults, global::System.IntPtr pstats);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_br_get_stats")]
            internal static extern int Climgt_br_get_stats(global::System.IntPtr pstats);
            
            /// <summary>
            /// CLIMGT_BR_STATUS* requires the struct to be unmanaged, which the fixed statement in
            /// Climgt_br_cancel also depends on.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_br_cancel")]
            internal static extern int Climgt_br_cancel(CLIMGT_BR_STATUS* pstatus);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_br_poll")]
            internal static extern int Climgt_br_poll(global::System.IntPtr presults);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_svccli_cleanup")]
            internal static extern void Climgt_svccli_cleanup();
            
            /// <summary>
            /// A raw uint* that the ref wrappers obtain from their fixed blocks.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_read_appname_list")]
            internal static extern int Climgt_read_appname_list(uint* pnum_names);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_appname_data")]
            internal static extern int Climgt_get_appname_data(global::System.IntPtr plist, uint num_names);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_read_appname_list_ext")]
            internal static extern int Climgt_read_appname_list_ext(uint* pnum_names);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_appname_data_ext")]
            internal static extern int Climgt_get_appname_data_ext(global::System.IntPtr plist, uint num_names);
            
            /// <summary>
            /// sbyte* is blittable, so the buffer pointer is passed directly and the runtime
            /// neither copies nor pins the data.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_read_data_hdl")]
            internal static extern int Climgt_get_read_data_hdl(uint hdl, sbyte* pdata, uint len);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_read_data")]
            internal static extern int Climgt_get_read_data(sbyte* pdata, uint len);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_flush_read_data_hdl")]
            internal static extern int Climgt_flush_read_data_hdl(uint hdl);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_flush_read_data")]
            internal static extern int Climgt_flush_read_data();
            
            /// <summary>
            /// The enum parameter is marshalled as its underlying integer, and both strings as
            /// temporary ANSI buffers.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_set_name_hdl")]
            internal static extern int Climgt_auth_set_name_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, MGTI_AUTH_METHOD auth_method, [MarshalAs(UnmanagedType.LPStr)] string pprov_path);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_set_name")]
            internal static extern int Climgt_auth_set_name([MarshalAs(UnmanagedType.LPStr)] string papp_name, MGTI_AUTH_METHOD auth_method, [MarshalAs(UnmanagedType.LPStr)] string pprov_path);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_set_user_hdl")]
            internal static extern int Climgt_auth_set_user_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, uint permissions, uint timeout_s);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_set_user")]
            internal static extern int Climgt_auth_set_user([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, uint permissions, uint timeout_s);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_clear_hdl")]
            internal static extern int Climgt_auth_clear_hdl(uint hdl);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_clear")]
            internal static extern int Climgt_auth_clear();
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_clear_user_hdl")]
            internal static extern int Climgt_auth_clear_user_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_clear_user")]
            internal static extern int Climgt_auth_clear_user([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name);
            
            /// <summary>
            /// list_apps and list_users stay as bytes end to end, and plen is a raw pointer.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_list_hdl")]
            internal static extern int Climgt_auth_list_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, byte list_apps, byte list_users, uint* plen);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_list")]
            internal static extern int Climgt_auth_list([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, byte list_apps, byte list_users, uint* plen);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_login")]
            internal static extern int Climgt_auth_login([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_clear_logins_hdl")]
            internal static extern int Climgt_auth_clear_logins_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_clear_logins")]
            internal static extern int Climgt_auth_clear_logins([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_list_logins_hdl")]
            internal static extern int Climgt_auth_list_logins_hdl(uint hdl, [MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, uint* plen);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_auth_list_logins")]
            internal static extern int Climgt_auth_list_logins([MarshalAs(UnmanagedType.LPStr)] string papp_name, [MarshalAs(UnmanagedType.LPStr)] string puser_name, uint* plen);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_hmp_status_void")]
            internal static extern int Climgt_get_hmp_status_void(global::System.IntPtr phmp_status);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_hmp_status_hdl")]
            internal static extern int Climgt_get_hmp_status_hdl(uint hdl, global::System.IntPtr phmp_status);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_hmp_status")]
            internal static extern int Climgt_get_hmp_status(global::System.IntPtr phmp_status);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_store_acc_info_void")]
            internal static extern int Climgt_get_store_acc_info_void(global::System.IntPtr info_buf);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_store_acc_info")]
            internal static extern int Climgt_get_store_acc_info(global::System.IntPtr info_buf);
            
            /// <summary>
            /// operation is a byte end to end, so the value chosen by the caller is the value
            /// native code receives.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_store_acc_info_void")]
            internal static extern int Climgt_set_store_acc_info_void(global::System.IntPtr name, global::System.IntPtr pinfo, byte operation);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_set_store_acc_info")]
            internal static extern int Climgt_set_store_acc_info([MarshalAs(UnmanagedType.LPStr)] string name, global::System.IntPtr pinfo, byte operation);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remcli_list_void")]
            internal static extern int Climgt_get_remcli_list_void(global::System.IntPtr prpy_len);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remcli_list_hdl")]
            internal static extern int Climgt_get_remcli_list_hdl(uint hdl, uint* prpy_len);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_remcli_list")]
            internal static extern int Climgt_get_remcli_list(uint* prpy_len);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_hdsk")]
            internal static extern int Climgt_get_hdsk(global::System.IntPtr pkeylist);
            
            /// <summary>
            /// A pointer to a pointer: the runtime passes the address the caller gives without
            /// marshalling, so any string pointer written through it is raw native memory.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_keystring")]
            internal static extern int Climgt_get_keystring(global::System.IntPtr key, sbyte** pkeystring);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_remove_key")]
            internal static extern int Climgt_remove_key(global::System.IntPtr key);
            
            /// <summary>
            /// Declared as IntPtr, although the public wrapper passes the address of a local
            /// IntPtr. The pointer-to-pointer shape is kept only by agreement between the wrapper
            /// and this declaration.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_get_igs")]
            internal static extern int Climgt_get_igs(global::System.IntPtr ppkeylist, sbyte** pnamelist);
            
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_start_node_ig")]
            internal static extern int Climgt_start_node_ig([MarshalAs(UnmanagedType.LPStr)] string dt_name, [MarshalAs(UnmanagedType.LPStr)] string res_file, [MarshalAs(UnmanagedType.LPStr)] string @params, uint* pig_id);
            
            /// <summary>
            /// Three strings, each converted separately to a temporary ANSI buffer, plus msglen
            /// passed by value.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("sydavan_mgtcli", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="Climgt_post_DT_msg")]
            internal static extern int Climgt_post_DT_msg([MarshalAs(UnmanagedType.LPStr)] string dt_name, [MarshalAs(UnmanagedType.LPStr)] string dt_id, [MarshalAs(UnmanagedType.LPStr)] string msg, uint msglen);
        }
    }
}
