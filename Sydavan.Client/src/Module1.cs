/*
 * Native bridge for the client: P/Invoke declarations for the Sosslib store library, the C runtime
 * and Win32, plus helpers that work on raw structures laid out in 32-bit slots. Growable arrays of
 * 36-byte entries, chained hash tables built on malloc'd blocks, heap buffers, GCHandle cells,
 * critical-section locks and handle wrappers all keep their state at fixed offsets read through
 * int casts. Every layout noted below must therefore match what callers allocate. Module loading
 * increments a shared module count, and domain unload, a failed load and process exit each undo it
 * and run exit-callback lists that _atexit_helper grows under an app-domain monitor. Object keys
 * become byte arrays and 32-bit hashes by reading the same two 16-byte regions in the same order.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using ATL;

internal partial class Module1
{
	/// <summary>
	/// Progress markers for the init, shutdown, load and unload stages; the Reset* methods near the
	/// end set each one back to NotStarted. FixedAddressValueType keeps each of these statics at
	/// one fixed address for its lifetime, so native code can hold pointers to them.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe d.Progress initProgress;

	/// <summary>
	/// Set to 1 by the first OnDomainUnload through Interlocked.Exchange, so the unload work runs
	/// at most once until ResetUnloadSignal sets it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe int unloadSignaled;

	[FixedAddressValueType]
	internal static unsafe d.Progress shutdownProgress;

	/// <summary>
	/// Must be nonzero for OnDomainUnload to act. While it is 0 the handler returns without
	/// touching the module count. ResetNativeProgress sets it to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe int unloadRegistered;

	[FixedAddressValueType]
	internal static unsafe d.Progress loadProgress;

	/// <summary>
	/// Cleared by ResetStartupFlag.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe bool nativeStartupDone;

	[FixedAddressValueType]
	internal static unsafe d.Progress unloadProgress;

	/// <summary>
	/// One-past-last pointer of the app-domain exit list, stored encoded through EncodePointer.
	/// With __onexitbegin_app_domain and __exit_list_size_app_domain it forms a list of the shape
	/// _atexit_helper appends to.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value for the app-domain state, or null. GetAppDomainState boxes it back into a
	/// GCHandle, and SetAppDomainState nulls it before a new state is stored.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* appDomainStateHandle;

	/// <summary>
	/// Nesting depth for EnterAppDomainLock and ExitAppDomainLock. Reaching 0 on exit clears the
	/// state object, so enter and exit calls must pair.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe int appDomainLockDepth;

	/// <summary>
	/// Capacity of the app-domain exit list counted in 4-byte entries, not bytes.
	/// _initatexit_app_domain sets it to 32 to match its 128-byte block.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe uint __exit_list_size_app_domain;

	/// <summary>
	/// Encoded start of the app-domain exit list. It is decoded before each use and re-encoded
	/// after it moves.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Exit-list pointers are kept encoded. Every read goes through DecodePointer and every write
	/// through EncodePointer, so a stored begin or end must never be used directly.
	/// </summary>
	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "DecodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* DecodePointer(void* _Ptr);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "EncodePointer")]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	public static extern unsafe void* EncodePointer(void* _Ptr);

	/// <summary>
	/// malloc and free back the hash-table blocks made by AllocPlex and the data of the buffers
	/// cleared by ClearBuffer. Memory from one must go back through the other, never through delete
	/// or FreeHGlobal.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* malloc(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void free(void* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void* NewArray(uint p0, std.nothrow_t* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

	/// <summary>
	/// AddEntry grows entry arrays with this call. It keeps the old contents, zeroes the added
	/// space, and on failure returns null while leaving the old block valid.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* _recalloc(void* p0, uint p1, uint p2);

	/// <summary>
	/// RaiseNativeException wraps this with no arguments for the index checks in GetEntryAt and
	/// GetCharAt.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void RaiseException(uint p0, uint p1, uint p2, uint* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void DeleteArray(void* p0);

	/// <summary>
	/// _errno and _invalid_parameter_noinfo let CopyMemorySafe record and report a bad argument
	/// before it returns the error number.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int* _errno();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void _invalid_parameter_noinfo();

	/// <summary>
	/// Store-library entry points follow. Most take a uint handle first and return an int.
	/// Sosslib_get_error_msg accepts an int of that same return type. The _async forms take a void*
	/// argument and have fewer uint* outputs than their synchronous counterparts.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_read_local_dt_stats(uint p0, uint p1, MGTI_DT_STATS* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_read_ev_notif(uint p0, SYDAVAN_OBJKEY p1, void* p2, uint* p3, uint p4, void* p5, uint p6, uint* p7);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern uint Sosslib_get_max_svr_conn();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_get_partmap(uint* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern void Sosslib_clear_logstr();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_set_logstr(sbyte* p0, uint p1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_logout(uint p0, uint p1, sbyte* p2, sbyte* p3, uint p4, byte p5);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_login(uint p0, uint p1, sbyte* p2, sbyte* p3, uint p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_get_def_enc_cred(sbyte* p0, uint p1, sbyte* p2, uint p3, sbyte* p4);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_get_appname_data(SOSSLIB_APPNAME_DESCR* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_read_appname_list(uint p0, uint* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern int Sosslib_override_init_params(uint p0, uint p1, uint p2, uint p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint Sosslib_get_version(uint* p0, uint* p1, uint* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_read_appname(uint p0, uint p1, void* p2, uint* p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_read_keystring(uint p0, SYDAVAN_OBJKEY p1, void* p2, uint* p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sosslib_show_remcli_chan();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_update_metadata_ext_async(uint p0, SYDAVAN_OBJKEY p1, int p2, byte p3, void* p4, SYDAVAN_OBJ_METADATA* p5, uint p6);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_update_metadata_ext(uint p0, SYDAVAN_OBJKEY p1, int p2, byte p3, void* p4, SYDAVAN_OBJ_METADATA* p5, uint p6, uint* p7);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_update_metadata(uint p0, SYDAVAN_OBJKEY p1, int p2, byte p3, void* p4, SYDAVAN_OBJ_METADATA* p5);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_read_metadata_ext_async(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3, uint p4);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_read_metadata_ext(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3, uint* p4, uint p5, uint* p6);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_read_metadata(uint p0, SYDAVAN_OBJKEY p1, int p2, byte p3, void* p4, uint* p5);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_invoke_async(uint p0, void* p1, sbyte* p2, uint p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_invoke(uint p0, void* p1, sbyte* p2, uint p3, uint* p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern int Sosslib_reconnect_remstore(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_populate_remstore(uint p0, MGTI_REM_STORE_INFO* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern int Sosslib_close_remhdl(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern int Sosslib_get_num_gateways(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe uint Sosslib_open_remhdl(MGTI_REM_STORE_INFO* p0, MGTI_STORE_ACC_INFO* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern int Sosslib_clear_objects(uint p0, uint p1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void Sosslib_use_large_keys();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_unlock_obj_async(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_unlock_obj(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_lock_obj_async(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_lock_obj(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_remove_locked_obj(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_update_locked_obj_opt(uint p0, SYDAVAN_OBJKEY p1, int p2, byte p3, void* p4, sbyte* p5, uint p6, int* p7);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_update_locked_obj(uint p0, SYDAVAN_OBJKEY p1, int p2, byte p3, void* p4, sbyte* p5, uint p6);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_read_obj_ext_opt_async(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3, int p4, int p5, SYDAVAN_OBJKEY p6, uint p7, void* p8, uint p9);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_read_obj_ext_opt(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3, uint* p4, int p5, int* p6, uint p7, uint* p8);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_read_obj_cmap(uint p0, SYDAVAN_OBJKEY p1, void* p2, uint* p3, SYDAVAN_OBJKEY p4, uint p5, void* p6, uint p7, uint* p8);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_read_and_lock_obj_opt(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3, uint* p4, int p5, int* p6);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_read_and_lock_obj(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3, uint* p4);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_store_and_lock_obj_ext_opt(uint p0, SYDAVAN_OBJKEY p1, void* p2, sbyte* p3, uint p4, SOSSLIB_OBJ_PARAMS* p5, int* p6);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_store_and_lock_obj_ext(uint p0, SYDAVAN_OBJKEY p1, void* p2, sbyte* p3, uint p4, SOSSLIB_OBJ_PARAMS* p5);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_store_and_lock_obj(uint p0, SYDAVAN_OBJKEY p1, void* p2, sbyte* p3, uint p4, uint p5);

	/// <summary>
	/// InitFromStringArray allocates its table of string pointers with this call, and
	/// ReleaseConversion returns the table through DeleteArray.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* NewArray(uint p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_set_app_remstore_access(uint p0, uint p1, byte p2, uint p3, sbyte** p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int Sosslib_set_app_backing_store_mode(uint p0, byte p1, byte p2, byte p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_register_appname_hdl(uint p0, sbyte* p1, uint p2, uint* p3);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_register_appname(sbyte* p0, uint p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_convert_appname_to_app_id(sbyte* p0, uint p1, uint* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern uint Sosslib_get_host_addr();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_remove_obj_ext_async(uint p0, SYDAVAN_OBJKEY p1, int p2, uint p3, int p4, void* p5);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_remove_obj_ext(uint p0, SYDAVAN_OBJKEY p1, uint p2, int p3, void* p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_remove_obj(uint p0, SYDAVAN_OBJKEY p1, void* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_update_obj_opt(uint p0, SYDAVAN_OBJKEY p1, void* p2, sbyte* p3, uint p4, int* p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_update_obj(uint p0, SYDAVAN_OBJKEY p1, void* p2, sbyte* p3, uint p4);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern int Sosslib_flush_read_data(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_get_read_data_async(uint p0, sbyte* p1, void* p2, uint p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_get_read_data(uint p0, sbyte* p1, uint p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int Sosslib_read_obj_opt(uint p0, SYDAVAN_OBJKEY p1, void* p2, uint* p3, int p4, int* p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_read_obj(uint p0, SYDAVAN_OBJKEY p1, void* p2, uint* p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_cancel_async(uint p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_put_obj_ext_opt_async(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3, sbyte* p4, uint p5, uint p6, uint p7, uint p8, SOSSLIB_OBJ_PARAMS* p9, SYDAVAN_OBJ_METADATA* p10, int p11);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_put_obj_ext_opt(uint p0, SYDAVAN_OBJKEY p1, int p2, void* p3, sbyte* p4, uint p5, uint p6, SOSSLIB_OBJ_PARAMS* p7, SYDAVAN_OBJ_METADATA* p8, uint* p9, int* p10);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_put_obj_cmap(uint p0, SYDAVAN_OBJKEY p1, void* p2, sbyte* p3, uint p4, uint p5, uint p6, uint p7, uint* p8, int* p9);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_store_obj_ext_opt(uint p0, SYDAVAN_OBJKEY p1, void* p2, sbyte* p3, uint p4, SOSSLIB_OBJ_PARAMS* p5, int* p6);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_store_obj_ext(uint p0, SYDAVAN_OBJKEY p1, void* p2, sbyte* p3, uint p4, SOSSLIB_OBJ_PARAMS* p5);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int Sosslib_store_obj(uint p0, SYDAVAN_OBJKEY p1, void* p2, sbyte* p3, uint p4, uint p5);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern int Sosslib_handle_ready(uint p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe uint Sosslib_open_ext(sbyte* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint Sosslib_open();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe sbyte* Sosslib_get_error_msg(int p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int Sosslib_flush_invoke(uint p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern int Sosslib_complete_invoke(uint p0, uint p1, uint p2, uint p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int Sosslib_get_invoke_keys(uint p0, SYDAVAN_OBJKEY* p1, uint p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int Sosslib_start_ig_event_handling(uint p0, SYDAVAN_OBJKEY p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern int Sosslib_get_max_client_cache_sz(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern int Sosslib_init();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern int __CxxQueryExceptionSize();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxDetectRethrow(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern int Sosslib_stop_app_event_handling(uint p0, uint p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern int Sosslib_start_app_event_handling(uint p0, uint p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int Sosslib_register_cb(uint p0, SOSSLIB_CB p1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int ResetEvent(void* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe uint WaitForSingleObject(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int SetEvent(void* p0);

	/// <summary>
	/// EnterCriticalSection and LeaveCriticalSection are driven by the CCritSecLock helpers, which
	/// record in a flag whether a leave is owed.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe void* CreateEventW(_SECURITY_ATTRIBUTES* p0, int p1, int p2, char* p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int CloseHandle(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void Sosslib_log(sbyte* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe sbyte* __std_type_info_name(__std_type_info_data* p0, __type_info_node* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe void __ExceptionPtrDestroy(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteArray(void* p0, uint p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern int Sosslib_close(uint p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CoCreateGuid(_GUID* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void delete(void* p0, uint p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void* @new(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int strncpy_s(sbyte* p0, uint p1, sbyte* p2, uint p3);

	/// <summary>
	/// InitCriticalSectionChecked treats a zero return from this call as failure and then reads
	/// GetLastError.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe CAtlComModule* ConstructComModule(CAtlComModule* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestructComModule(CAtlComModule* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int UnregisterClassW(char* p0, HINSTANCE__* p1);

	/// <summary>
	/// CopyBstrValue pairs this call with SysAllocStringByteLen to copy a string by its byte
	/// length.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint SysStringByteLen(char* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe char* SysAllocStringByteLen(sbyte* p0, uint p1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern uint GetLastError();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void* _getFiberPtrId();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("", CallingConvention = CallingConvention.StdCall, ExactSpelling = false, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void Sleep(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe void** __current_exception_context();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void terminate();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
	internal static extern unsafe void** __current_exception();

	internal static unsafe void DestroyExceptionPtr(std.exception_ptr* exceptionPtr)
	{
		__ExceptionPtrDestroy((void*)exceptionPtr);
	}

	/// <summary>
	/// Copies _Rhs into target through the runtime and returns target, so the call can stand as an
	/// assignment expression.
	/// </summary>
	[SpecialName]
	internal static unsafe std.exception_ptr* CopyExceptionPtr(std.exception_ptr* target, std.exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy((void*)target, (void*)_Rhs);
		return target;
	}

	/// <summary>
	/// Bit 1 of byte 4 marks a large key. Output bytes 0 to 15 come from key offsets 24 to 39. A
	/// large key also supplies offsets 8 to 23 as output bytes 16 to 31, so a normal key yields 16
	/// bytes and a large key 32. Both hash methods below read the same regions in the same order.
	/// </summary>
	internal static unsafe byte[] ExtractKeyBytes(SYDAVAN_OBJKEY* key)
	{
		byte* keyBytes = (byte*)key;
		int index;
		byte[] array;
		bool isLargeKey = ((keyBytes[4] >> 1) & 1) != 0;
		array = new byte[((!isLargeKey) ? 16 : 32)];
		index = 0;
		do
		{
			// For example, array[0] takes keyBytes[24] and array[15] takes keyBytes[39].
			array[index] = keyBytes[index + 24];
			index++;
		}
		while (index < 16);
		if (isLargeKey)
		{
			int largeIndex = 16;
			do
			{
				// The offset largeIndex - 8 maps output 16 to key offset 8 and output 31 to key
				// offset 23.
				array[largeIndex] = keyBytes[largeIndex - 8];
				largeIndex++;
			}
			while (largeIndex < 32);
		}
		return array;
	}

	/// <summary>
	/// Mixes the same key bytes as ExtractKeyBytes into a signed 32-bit hash. Starting from a seed,
	/// each byte is xored in and then multiplied; int arithmetic wraps silently here. The large-key
	/// region is mixed in only when bit 1 of byte 4 is set. The key's first int is added at the
	/// end, so keys that differ only in those four bytes still give different results.
	/// </summary>
	internal static unsafe int ComputeSignedFnv1aHash(SYDAVAN_OBJKEY* key)
	{
		int hash = -2128831035;
		// ptr starts one past offset 24, so ptr[-1] through ptr[2] cover four bytes per pass and
		// four passes cover offsets 24 to 39.
		byte* ptr = (byte*)key + 25;
		byte* ptr2;
		uint remaining = 4u;
		do
		{
			hash = ((((ptr[-1] ^ hash) * 16777619 ^ ptr[0]) * 16777619 ^ ptr[1]) * 16777619 ^ ptr[2]) * 16777619;
			ptr += 4;
		}
		while (--remaining != 0);
		if ((((byte*)key)[4] & 2) != 0)
		{
			// Same four passes over offsets 8 to 23, done only for a large key.
			ptr2 = (byte*)key + 9;
			uint remaining2 = 4u;
			do
			{
				hash = ((((ptr2[-1] ^ hash) * 16777619 ^ ptr2[0]) * 16777619 ^ ptr2[1]) * 16777619 ^ ptr2[2]) * 16777619;
				ptr2 += 4;
			}
			while (--remaining2 != 0);
		}
		// The last step xors with the multiplier value itself instead of multiplying, and then
		// adds the key's first int.
		return (hash ^ 0x1000193) + ((int*)key)[0];
	}

	/// <summary>
	/// Unsigned counterpart over the same bytes, but the order inside each byte differs. The
	/// running hash is multiplied before each byte is xored in, and the last byte of each pass gets
	/// no multiply after it. The two methods therefore give unrelated values for the same key, and
	/// one table must use only one of them.
	/// </summary>
	internal static unsafe uint ComputeFnv1aHash(SYDAVAN_OBJKEY* key)
	{
		uint hash = 2166136261u;
		byte* ptr = (byte*)key + 25;
		byte* ptr2;
		uint remaining = 4u;
		do
		{
			hash = (((ptr[-1] ^ hash * 16777619u) * 16777619u ^ ptr[0]) * 16777619u ^ ptr[1]) * 16777619u ^ ptr[2];
			ptr += 4;
		}
		while (--remaining != 0);
		if ((((byte*)key)[4] & 2) != 0)
		{
			ptr2 = (byte*)key + 9;
			uint remaining2 = 4u;
			do
			{
				hash = (((ptr2[-1] ^ hash * 16777619u) * 16777619u ^ ptr2[0]) * 16777619u ^ ptr2[1]) * 16777619u ^ ptr2[2];
				ptr2 += 4;
			}
			while (--remaining2 != 0);
		}
		// The multiply still pending from the last pass is applied here, then the key's first int
		// is xored in rather than added.
		return hash * 16777619u ^ (uint)(*(int*)key);
	}

	internal static unsafe Sydavan.Client.DomainUnloadSynchronizer* GetDomainUnloadSynchronizer()
	{
		if (domainUnloadSynchronizer == null)
		{
			Sydavan.Client.DomainUnloadSynchronizer* ptr = (Sydavan.Client.DomainUnloadSynchronizer*)@new(36u);
			bool constructed = false;
			Sydavan.Client.DomainUnloadSynchronizer* result;
			try
			{
				if (ptr != null)
				{
					result = InitDomainUnloadSynchronizer(ptr);
					constructed = true;
				}
				else
				{
					result = null;
					constructed = true;
				}
			}
			finally
			{
				// constructed stays false only when InitDomainUnloadSynchronizer throws. The block
				// is then released with the same 36-byte size, the exception keeps propagating,
				// and the field stays unset.
				if (!constructed)
				{
					delete((void*)ptr, 36u);
				}
			}
			domainUnloadSynchronizer = result;
		}
		return domainUnloadSynchronizer;
	}

	/// <summary>
	/// Returns 1 without calling the library for two fixed app IDs. Every other ID goes to
	/// Sosslib_start_app_event_handling with the given handle. self is not read.
	/// </summary>
	internal static unsafe int StartAppEventHandlingCallback(Sydavan.Client.SosslibEventCallback* self, uint handle, uint appId)
	{
		switch (appId)
		{
		case 1073741825u:
		case 805306373u:
			return 1;
		default:
			return Sosslib_start_app_event_handling(handle, appId);
		}
	}

	/// <summary>
	/// Skips the same two app IDs as the start callback, so start and stop cover the same set of
	/// IDs.
	/// </summary>
	internal static unsafe int StopAppEventHandlingCallback(Sydavan.Client.SosslibEventCallback* self, uint handle, uint appId)
	{
		switch (appId)
		{
		case 1073741825u:
		case 805306373u:
			return 1;
		default:
			return Sosslib_stop_app_event_handling(handle, appId);
		}
	}

	/// <summary>
	/// Both invoke callbacks accept any handle and app ID by returning 1, and read none of their
	/// arguments.
	/// </summary>
	internal static unsafe int AcceptInvokeCallback(Sydavan.Client.SosslibInvokeCallback* self, uint handle, uint appId)
	{
		return 1;
	}

	internal static unsafe int AcceptInvokeCallbackAlt(Sydavan.Client.SosslibInvokeCallback* self, uint handle, uint appId)
	{
		return 1;
	}

	/// <summary>
	/// Same lazy pattern as GetDomainUnloadSynchronizer, using an 80-byte block that
	/// InitAsyncCallback sets up and asyncCallback caches. A failed construction frees the block
	/// with the matching size.
	/// </summary>
	internal static unsafe Sydavan.Client.SosslibAsyncCallback* GetAsyncCallback()
	{
		if (asyncCallback == null)
		{
			Sydavan.Client.SosslibAsyncCallback* ptr = (Sydavan.Client.SosslibAsyncCallback*)@new(80u);
			bool constructed = false;
			Sydavan.Client.SosslibAsyncCallback* result;
			try
			{
				if (ptr != null)
				{
					result = InitAsyncCallback(ptr);
					constructed = true;
				}
				else
				{
					result = null;
					constructed = true;
				}
			}
			finally
			{
				if (!constructed)
				{
					delete((void*)ptr, 80u);
				}
			}
			asyncCallback = result;
		}
		return asyncCallback;
	}

	/// <summary>
	/// Both async accept callbacks return 1 for any input.
	/// </summary>
	internal static unsafe int AcceptAsyncCallback(Sydavan.Client.SosslibAsyncCallback* self, uint handle, uint appId)
	{
		return 1;
	}

	internal static unsafe int AcceptAsyncCallbackAlt(Sydavan.Client.SosslibAsyncCallback* self, uint handle, uint appId)
	{
		return 1;
	}

	/// <summary>
	/// Routes every async completion through the shared async callback object, creating it on first
	/// use, and returns DispatchAsyncCompletion's result unchanged.
	/// </summary>
	internal static unsafe int InvokeAsyncCompletion(uint handle, void* cookie, uint status, uint readBytes, uint lockTicket, uint versionNumber, uint resultFlags)
	{
		return DispatchAsyncCompletion(GetAsyncCallback(), handle, cookie, status, readBytes, lockTicket, versionNumber, resultFlags);
	}

	/// <summary>
	/// ATL.eu and ATL.ew buffers share one layout: data pointer at offset 0, element count at 4 and
	/// capacity at 8, as ResetBuffer and ClearBuffer show.
	/// </summary>
	internal static unsafe int GetCount(ATL.eu* self)
	{
		return *(int*)((byte*)self + new IntPtr(4));
	}

	/// <summary>
	/// ATL.ev and ATL.ex each hold a single pointer, at offset 0, to a 12-byte buffer object that
	/// they own.
	/// </summary>
	internal static unsafe ATL.eu* GetBuffer(ATL.ev* self)
	{
		return (ATL.eu*)(*(int*)self);
	}

	internal static unsafe void DestroyBufferHolder(ATL.ev* self)
	{
		FreeBufferHolder(self);
	}

	/// <summary>
	/// Overwrites the owned pointer without freeing the old buffer. Call FreeBufferHolder first if
	/// one is already held.
	/// </summary>
	internal static unsafe ATL.ev* SetBuffer(ATL.ev* self, ATL.eu* p)
	{
		*(int*)self = (int)p;
		return self;
	}

	/// <summary>
	/// Leaves the callback scope that AcquireThreadIn entered on the shared synchronizer. Each
	/// acquire needs exactly one release.
	/// </summary>
	internal static unsafe void ReleaseThreadIn(Sydavan.Client.es.ThreadInCallback* self)
	{
		LeaveCallbackScope(GetDomainUnloadSynchronizer());
	}

	/// <summary>
	/// Enters the callback scope on the shared synchronizer, creating the synchronizer if needed,
	/// and returns self so the struct can act as a scope guard.
	/// </summary>
	internal static unsafe Sydavan.Client.es.ThreadInCallback* AcquireThreadIn(Sydavan.Client.es.ThreadInCallback* self)
	{
		EnterCallbackScope(GetDomainUnloadSynchronizer());
		return self;
	}

	internal static unsafe int GetCount(ATL.ew* self)
	{
		return *(int*)((byte*)self + new IntPtr(4));
	}

	internal static unsafe ATL.ew* GetBuffer(ATL.ex* self)
	{
		return (ATL.ew*)(*(int*)self);
	}

	internal static unsafe void DestroyBufferHolder(ATL.ex* self)
	{
		FreeBufferHolder(self);
	}

	internal static unsafe ATL.ex* SetBuffer(ATL.ex* self, ATL.ew* p)
	{
		*(int*)self = (int)p;
		return self;
	}

	/// <summary>
	/// Same enter and leave pair for er.ThreadInCallback, also on the shared synchronizer.
	/// </summary>
	internal static unsafe void ReleaseThreadIn2(Sydavan.Client.er.ThreadInCallback* self)
	{
		LeaveCallbackScope(GetDomainUnloadSynchronizer());
	}

	internal static unsafe Sydavan.Client.er.ThreadInCallback* AcquireThreadIn2(Sydavan.Client.er.ThreadInCallback* self)
	{
		EnterCallbackScope(GetDomainUnloadSynchronizer());
		return self;
	}

	/// <summary>
	/// Rebuilds the GCHandle from the int at offset 0, frees it and zeroes the slot. Each handle
	/// made by AllocGcHandle must be freed here exactly once.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeGcHandle(fa* self)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(int*)self);
		gCHandle.Free();
		*(int*)self = 0;
	}

	/// <summary>
	/// GCHandle.Alloc(t) creates a normal, unpinned handle. It keeps the wrapper alive while native
	/// code holds only the int stored at offset 0. Pair it with FreeGcHandle.
	/// </summary>
	internal static unsafe fa* AllocGcHandle(fa* self, Sydavan.Client.StateServerAsyncCallbackWrapper t)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(t);
		*(int*)self = (int)intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Zeroes pointer, count and capacity without freeing anything. Use it only on fresh storage,
	/// because an existing allocation would be lost.
	/// </summary>
	internal static unsafe ATL.eu* ResetBuffer(ATL.eu* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + new IntPtr(4)) = 0;
		*(int*)((byte*)self + new IntPtr(8)) = 0;
		return self;
	}

	/// <summary>
	/// Clears the owned buffer's data through ClearBuffer, deletes the 12-byte buffer object, then
	/// zeroes the holder. A second call finds null and only rewrites the zero.
	/// </summary>
	internal static unsafe void FreeBufferHolder(ATL.ev* self)
	{
		ATL.eu* buffer = (ATL.eu*)(*(int*)self);
		if (buffer != null)
		{
			ClearBuffer(buffer);
			delete((void*)buffer, 12u);
		}
		*(int*)self = 0;
	}

	/// <summary>
	/// Entries are 36 bytes each, starting at the pointer stored at offset 0, and offset 4 holds
	/// the count. Index 2 maps to data + 72. An index outside 0 to count-1 raises a native
	/// exception instead of returning.
	/// </summary>
	internal static unsafe Sydavan.Client.ez* GetEntryAt(ATL.fb* self, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((byte*)self + new IntPtr(4)))
		{
			return (Sydavan.Client.ez*)(nIndex * 36 + *(int*)self);
		}
		// This null is returned only if the raised exception is handled and execution resumes.
		RaiseNativeException(3221225612u, 1u);
		return null;
	}

	/// <summary>
	/// Despite the name, this scans with MatchesEntry, removes the first match through
	/// RemoveEntryAt and returns that call's result. It returns 0 when nothing matches or the array
	/// is empty.
	/// </summary>
	internal static unsafe int FindEntryIndex(ATL.fb* self, Sydavan.Client.ez* t)
	{
		int index = 0;
		if (0 < *(int*)((byte*)self + new IntPtr(4)))
		{
			int offset = 0;
			do
			{
				if (MatchesEntry((Sydavan.Client.ez*)(offset + *(int*)self), t))
				{
					return RemoveEntryAt(self, index);
				}
				index++;
				offset += 36;
			}
			while (index < *(int*)((byte*)self + new IntPtr(4)));
		}
		return 0;
	}

	/// <summary>
	/// Appends a copy of *t and grows the array of 36-byte slots when count equals capacity.
	/// Capacity 0 becomes 1, otherwise it doubles (4 full slots grow to 8). Returns 1 on success.
	/// Returns 0 when the doubled capacity would pass 59652323 or _recalloc fails; the array and
	/// count are then unchanged.
	/// </summary>
	internal static unsafe int AddEntry(ATL.fb* self, Sydavan.Client.ez* t)
	{
		int* capacityPtr = (int*)((byte*)self + new IntPtr(8));
		int* countPtr = (int*)((byte*)self + new IntPtr(4));
		int count = *countPtr;
		int capacity = *capacityPtr;
		if (count == capacity)
		{
			uint data = (uint)(*(int*)self);
			// If t points inside the current array, reallocation could move the source before it
			// is copied, so that case throws instead of growing.
			if (!((nuint)t < data) && !((nuint)t >= (uint)(capacity * 36 + (int)data)))
			{
				AtlThrow(-2147467259);
			}
			int newCapacity;
			if (capacity == 0)
			{
				newCapacity = 1;
			}
			else
			{
				newCapacity = count << 1;
				// 59652323 slots take 2147483628 bytes, the largest multiple of 36 below 2^31, so
				// the byte size always fits a signed int. A negative value means the shift
				// overflowed.
				if (newCapacity < 0 || (uint)newCapacity > 59652323u)
				{
					return 0;
				}
			}
			// On failure _recalloc returns null and the old block stays valid, so neither capacity
			// nor the data pointer is updated.
			Sydavan.Client.ez* newData = (Sydavan.Client.ez*)_recalloc((void*)data, (uint)newCapacity, 36u);
			if (newData == null)
			{
				return 0;
			}
			*capacityPtr = newCapacity;
			*(int*)self = (int)newData;
		}
		int index = *countPtr;
		ATL.fb.Wrapper* slot = (ATL.fb.Wrapper*)(index * 36 + *(int*)self);
		bool constructed = false;
		try
		{
			if (slot == null)
			{
				constructed = true;
			}
			else
			{
				CopyConstructEntry((Sydavan.Client.ez*)slot, t);
				constructed = true;
			}
		}
		finally
		{
			// If CopyConstructEntry throws, the slot goes to PlacementDelete, which does nothing,
			// and the count is not raised, so the partly built slot stays outside the live range.
			if (!constructed)
			{
				PlacementDelete((void*)slot, (Sydavan.Client.ez*)(*(int*)self + index * 36));
			}
		}
		*countPtr = *countPtr + 1;
		return 1;
	}

	internal static unsafe int GetEntryCount(ATL.fb* self)
	{
		return *(int*)((byte*)self + new IntPtr(4));
	}

	internal static unsafe ATL.fb* ResetEntryList(ATL.fb* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + new IntPtr(4)) = 0;
		*(int*)((byte*)self + new IntPtr(8)) = 0;
		return self;
	}

	internal static unsafe ATL.ew* ResetBuffer(ATL.ew* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + new IntPtr(4)) = 0;
		*(int*)((byte*)self + new IntPtr(8)) = 0;
		return self;
	}

	internal static unsafe void FreeBufferHolder(ATL.ex* self)
	{
		ATL.ew* buffer = (ATL.ew*)(*(int*)self);
		if (buffer != null)
		{
			ClearBuffer(buffer);
			delete((void*)buffer, 12u);
		}
		*(int*)self = 0;
	}

	/// <summary>
	/// Same bounds-checked lookup as the ATL.fb overload, over 36-byte ey entries.
	/// </summary>
	internal static unsafe Sydavan.Client.ey* GetEntryAt(ATL.fc* self, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((byte*)self + new IntPtr(4)))
		{
			return (Sydavan.Client.ey*)(nIndex * 36 + *(int*)self);
		}
		RaiseNativeException(3221225612u, 1u);
		return null;
	}

	/// <summary>
	/// Same as the ATL.fb overload: removes the first matching ey entry and returns RemoveEntryAt's
	/// result, or 0 if none matches.
	/// </summary>
	internal static unsafe int FindEntryIndex(ATL.fc* self, Sydavan.Client.ey* t)
	{
		int index = 0;
		if (0 < *(int*)((byte*)self + new IntPtr(4)))
		{
			int offset = 0;
			do
			{
				if (MatchesEntry((Sydavan.Client.ey*)(offset + *(int*)self), t))
				{
					return RemoveEntryAt(self, index);
				}
				index++;
				offset += 36;
			}
			while (index < *(int*)((byte*)self + new IntPtr(4)));
		}
		return 0;
	}

	/// <summary>
	/// Same growth rules as the ATL.fb overload: 0 becomes 1, otherwise the capacity doubles,
	/// capped at 59652323 slots, and 0 is returned if growth fails.
	/// </summary>
	internal static unsafe int AddEntry(ATL.fc* self, Sydavan.Client.ey* t)
	{
		int* capacityPtr = (int*)((byte*)self + new IntPtr(8));
		int* countPtr = (int*)((byte*)self + new IntPtr(4));
		int count = *countPtr;
		int capacity = *capacityPtr;
		if (count == capacity)
		{
			uint data = (uint)(*(int*)self);
			if (!((nuint)t < data) && !((nuint)t >= (uint)(capacity * 36 + (int)data)))
			{
				AtlThrow(-2147467259);
			}
			int newCapacity;
			if (capacity == 0)
			{
				newCapacity = 1;
			}
			else
			{
				newCapacity = count << 1;
				if (newCapacity < 0 || (uint)newCapacity > 59652323u)
				{
					return 0;
				}
			}
			Sydavan.Client.ey* newData = (Sydavan.Client.ey*)_recalloc((void*)data, (uint)newCapacity, 36u);
			if (newData == null)
			{
				return 0;
			}
			*capacityPtr = newCapacity;
			*(int*)self = (int)newData;
		}
		int index = *countPtr;
		ATL.fc.Wrapper* slot = (ATL.fc.Wrapper*)(index * 36 + *(int*)self);
		bool constructed = false;
		try
		{
			if (slot == null)
			{
				constructed = true;
			}
			else
			{
				CopyConstructEntry((Sydavan.Client.ey*)slot, t);
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				PlacementDelete((void*)slot, (Sydavan.Client.ey*)(*(int*)self + index * 36));
			}
		}
		*countPtr = *countPtr + 1;
		return 1;
	}

	internal static unsafe int GetEntryCount(ATL.fc* self)
	{
		return *(int*)((byte*)self + new IntPtr(4));
	}

	internal static unsafe ATL.fc* ResetEntryList(ATL.fc* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + new IntPtr(4)) = 0;
		*(int*)((byte*)self + new IntPtr(8)) = 0;
		return self;
	}

	/// <summary>
	/// Destructor-style release. It always clears the data, and deletes the 12-byte object itself
	/// only when bit 0 of A_0 is set: A_0 = 1 frees both, A_0 = 0 only the contents. It returns
	/// self even after the delete, so the result must not be dereferenced in that case.
	/// </summary>
	internal static unsafe void* ReleaseBuffer(ATL.eu* self, uint A_0)
	{
		ClearBuffer(self);
		if ((A_0 & 1u) != 0)
		{
			delete((void*)self, 12u);
		}
		return (void*)self;
	}

	internal static unsafe void* ReleaseBuffer(ATL.ew* self, uint A_0)
	{
		ClearBuffer(self);
		if ((A_0 & 1u) != 0)
		{
			delete((void*)self, 12u);
		}
		return (void*)self;
	}

	/// <summary>
	/// Same handle-slot pattern as the fa pair, for a StateServerEventCallbackWrapper.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeGcHandle(fd* self)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(int*)self);
		gCHandle.Free();
		*(int*)self = 0;
	}

	internal static unsafe fd* AllocGcHandle(fd* self, Sydavan.Client.StateServerEventCallbackWrapper t)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(t);
		*(int*)self = (int)intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Same handle-slot pattern, for a StateServerInvokeCallbackWrapper.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeGcHandle(fe* self)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(int*)self);
		gCHandle.Free();
		*(int*)self = 0;
	}

	internal static unsafe fe* AllocGcHandle(fe* self, Sydavan.Client.StateServerInvokeCallbackWrapper t)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(t);
		*(int*)self = (int)intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Copy-constructs *t into slot nIndex with no range check. It neither changes count nor
	/// destroys what was there, so callers must pass an index below capacity and deal with any
	/// previous entry themselves.
	/// </summary>
	internal static unsafe void SetEntryAt(ATL.fb* self, int nIndex, Sydavan.Client.ez* t)
	{
		ATL.fb.Wrapper* slot = (ATL.fb.Wrapper*)(nIndex * 36 + *(int*)self);
		bool constructed = false;
		try
		{
			if (slot == null)
			{
				constructed = true;
			}
			else
			{
				CopyConstructEntry((Sydavan.Client.ez*)slot, t);
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				PlacementDelete((void*)slot, (Sydavan.Client.ez*)(*(int*)self + nIndex * 36));
			}
		}
	}

	/// <summary>
	/// Read-only search: returns the first index whose entry satisfies MatchesEntry, or -1 on no
	/// match or an empty array. Unlike FindEntryIndex, it removes nothing.
	/// </summary>
	internal static unsafe int FindEntryIndexOrNegative(ATL.fb* self, Sydavan.Client.ez* t)
	{
		int index = 0;
		if (0 < *(int*)((byte*)self + new IntPtr(4)))
		{
			int offset = 0;
			do
			{
				if (MatchesEntry((Sydavan.Client.ez*)(offset + *(int*)self), t))
				{
					return index;
				}
				index++;
				offset += 36;
			}
			while (index < *(int*)((byte*)self + new IntPtr(4)));
		}
		return -1;
	}

	/// <summary>
	/// Unchecked in-place copy for ey slots, with the same preconditions as the ATL.fb overload.
	/// </summary>
	internal static unsafe void SetEntryAt(ATL.fc* self, int nIndex, Sydavan.Client.ey* t)
	{
		ATL.fc.Wrapper* slot = (ATL.fc.Wrapper*)(nIndex * 36 + *(int*)self);
		bool constructed = false;
		try
		{
			if (slot == null)
			{
				constructed = true;
			}
			else
			{
				CopyConstructEntry((Sydavan.Client.ey*)slot, t);
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				PlacementDelete((void*)slot, (Sydavan.Client.ey*)(*(int*)self + nIndex * 36));
			}
		}
	}

	/// <summary>
	/// Read-only ey search that returns an index or -1.
	/// </summary>
	internal static unsafe int FindEntryIndexOrNegative(ATL.fc* self, Sydavan.Client.ey* t)
	{
		int index = 0;
		if (0 < *(int*)((byte*)self + new IntPtr(4)))
		{
			int offset = 0;
			do
			{
				if (MatchesEntry((Sydavan.Client.ey*)(offset + *(int*)self), t))
				{
					return index;
				}
				index++;
				offset += 36;
			}
			while (index < *(int*)((byte*)self + new IntPtr(4)));
		}
		return -1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool EntryEquals(Sydavan.Client.ey* t1, Sydavan.Client.ey* t2)
	{
		return MatchesEntry(t1, t2);
	}

	/// <summary>
	/// The wrapper sits at the slot's own address, so the entry is constructed in place there.
	/// </summary>
	internal static unsafe ATL.fc.Wrapper* InitWrapper(ATL.fc.Wrapper* self, Sydavan.Client.ey* _t)
	{
		CopyConstructEntry((Sydavan.Client.ey*)self, _t);
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool EntryEquals(Sydavan.Client.ez* t1, Sydavan.Client.ez* t2)
	{
		return MatchesEntry(t1, t2);
	}

	internal static unsafe ATL.fb.Wrapper* InitWrapper(ATL.fb.Wrapper* self, Sydavan.Client.ez* _t)
	{
		CopyConstructEntry((Sydavan.Client.ez*)self, _t);
		return self;
	}

	/// <summary>
	/// Two entries match when the 16 bytes at offset 16 are equal, compared byte by byte, and the
	/// ints at offset 8 are equal. The other bytes of the 36-byte entry are ignored.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool MatchesEntry(Sydavan.Client.ey* self, Sydavan.Client.ey* other)
	{
		return IsEqualGUID((_GUID*)((byte*)self + new IntPtr(16)), (_GUID*)((byte*)other + new IntPtr(16))) != 0 && *(int*)((byte*)self + new IntPtr(8)) == *(int*)((byte*)other + new IntPtr(8));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool MatchesEntry(Sydavan.Client.ez* self, Sydavan.Client.ez* other)
	{
		return IsEqualGUID((_GUID*)((byte*)self + new IntPtr(16)), (_GUID*)((byte*)other + new IntPtr(16))) != 0 && *(int*)((byte*)self + new IntPtr(8)) == *(int*)((byte*)other + new IntPtr(8));
	}

	/// <summary>
	/// Copy assignment allocates a second GCHandle to the same target instead of sharing the int,
	/// so each copy owns its own handle and must free it. self must not already hold a handle,
	/// because the old value is overwritten.
	/// </summary>
	[SpecialName]
	internal static unsafe fd* CopyGcHandle(fd* self, fd* r)
	{
		GCHandle source = (GCHandle)new IntPtr(*(int*)r);
		IntPtr result = (IntPtr)GCHandle.Alloc(source.Target);
		*(int*)self = (int)result.ToPointer();
		return self;
	}

	[SpecialName]
	internal static unsafe fe* CopyGcHandle(fe* self, fe* r)
	{
		GCHandle source = (GCHandle)new IntPtr(*(int*)r);
		IntPtr result = (IntPtr)GCHandle.Alloc(source.Target);
		*(int*)self = (int)result.ToPointer();
		return self;
	}

	/// <summary>
	/// Lays out a chained hash table. Offset 0 holds the bins pointer, 4 the element count, 8 the
	/// bin count, and 12, 16 and 20 the optimal, low and high load factors. Offsets 24 and 28 hold
	/// the high and low rehash thresholds, 32 a counter that blocks shrinking, 36 the block size,
	/// 40 the block chain and 44 the free-node list. Bins are not allocated here; GetOrCreateNode
	/// does that on the first insert.
	/// </summary>
	internal static unsafe ATL.fh* InitHashTable(ATL.fh* table, uint nBins, float fOptimalLoad, float fLoThreshold, float fHiThreshold, uint nBlockSize)
	{
		*(int*)table = 0;
		*(int*)((byte*)table + new IntPtr(4)) = 0;
		*(int*)((byte*)table + new IntPtr(8)) = (int)nBins;
		*(float*)((byte*)table + new IntPtr(12)) = fOptimalLoad;
		*(float*)((byte*)table + new IntPtr(16)) = fLoThreshold;
		*(float*)((byte*)table + new IntPtr(20)) = fHiThreshold;
		*(int*)((byte*)table + new IntPtr(24)) = -1;
		*(int*)((byte*)table + new IntPtr(28)) = 0;
		*(int*)((byte*)table + new IntPtr(32)) = 0;
		*(int*)((byte*)table + new IntPtr(36)) = (int)nBlockSize;
		*(int*)((byte*)table + new IntPtr(40)) = 0;
		*(int*)((byte*)table + new IntPtr(44)) = 0;
		// Derives the thresholds from nBins and the load factors. false skips any rehash, since
		// the table holds no elements yet.
		SetHashLoadFactors(table, fOptimalLoad, fLoThreshold, fHiThreshold, false);
		return table;
	}

	internal static unsafe void ResetEntryList2(ATL.fc* self)
	{
		ClearEntryList(self);
	}

	internal static unsafe void ReleaseBuffer(ATL.ew* self)
	{
		ClearBuffer(self);
	}

	internal static unsafe void ReleaseEntryList(ATL.fb* self)
	{
		ClearEntryList(self);
	}

	internal static unsafe void ReleaseBuffer(ATL.eu* self)
	{
		ClearBuffer(self);
	}

	/// <summary>
	/// Same layout and setup as the ATL.fh overload.
	/// </summary>
	internal static unsafe ATL.fi* InitHashTable(ATL.fi* table, uint nBins, float fOptimalLoad, float fLoThreshold, float fHiThreshold, uint nBlockSize)
	{
		*(int*)table = 0;
		*(int*)((byte*)table + new IntPtr(4)) = 0;
		*(int*)((byte*)table + new IntPtr(8)) = (int)nBins;
		*(float*)((byte*)table + new IntPtr(12)) = fOptimalLoad;
		*(float*)((byte*)table + new IntPtr(16)) = fLoThreshold;
		*(float*)((byte*)table + new IntPtr(20)) = fHiThreshold;
		*(int*)((byte*)table + new IntPtr(24)) = -1;
		*(int*)((byte*)table + new IntPtr(28)) = 0;
		*(int*)((byte*)table + new IntPtr(32)) = 0;
		*(int*)((byte*)table + new IntPtr(36)) = (int)nBlockSize;
		*(int*)((byte*)table + new IntPtr(40)) = 0;
		*(int*)((byte*)table + new IntPtr(44)) = 0;
		SetHashLoadFactors(table, fOptimalLoad, fLoThreshold, fHiThreshold, false);
		return table;
	}

	/// <summary>
	/// Placement forms: the returned pointer is the given storage, and PlacementDelete does
	/// nothing, so a failed construction frees no memory.
	/// </summary>
	internal static unsafe void* PlacementNew(uint size, Sydavan.Client.ez* p)
	{
		return p;
	}

	internal static unsafe void PlacementDelete(void* memory, Sydavan.Client.ez* place)
	{
	}

	internal static unsafe void* PlacementNew(uint size, Sydavan.Client.ey* p)
	{
		return p;
	}

	internal static unsafe void PlacementDelete(void* memory, Sydavan.Client.ey* place)
	{
	}

	/// <summary>
	/// Frees the data block with free and zeroes pointer, count and capacity. The buffer object
	/// itself stays allocated and reusable. A zero pointer only resets count and capacity.
	/// </summary>
	internal static unsafe void ClearBuffer(ATL.eu* self)
	{
		uint data = (uint)(*(int*)self);
		if (data != 0)
		{
			free((void*)data);
			*(int*)self = 0;
		}
		*(int*)((byte*)self + new IntPtr(4)) = 0;
		*(int*)((byte*)self + new IntPtr(8)) = 0;
	}

	internal static unsafe void ClearBuffer(ATL.ew* self)
	{
		uint data = (uint)(*(int*)self);
		if (data != 0)
		{
			free((void*)data);
			*(int*)self = 0;
		}
		*(int*)((byte*)self + new IntPtr(4)) = 0;
		*(int*)((byte*)self + new IntPtr(8)) = 0;
	}

	/// <summary>
	/// Stores the three factors and recomputes the thresholds. With bRehashNow, the table is
	/// rebuilt to PickBinCount's choice when the element count is above the high threshold or below
	/// the low one. For example, 40 elements against a high threshold of 34 trigger a rehash.
	/// </summary>
	internal static unsafe void SetHashLoadFactors(ATL.fh* self, float fOptimalLoad, float fLoThreshold, float fHiThreshold, [MarshalAs(UnmanagedType.U1)] bool bRehashNow)
	{
		*(float*)((byte*)self + new IntPtr(12)) = fOptimalLoad;
		*(float*)((byte*)self + new IntPtr(16)) = fLoThreshold;
		*(float*)((byte*)self + new IntPtr(20)) = fHiThreshold;
		UpdateHashThresholds(self);
		if (bRehashNow)
		{
			uint count = (uint)(*(int*)((byte*)self + new IntPtr(4)));
			if (count > (uint)(*(int*)((byte*)self + new IntPtr(24))) || count < (uint)(*(int*)((byte*)self + new IntPtr(28))))
			{
				Rehash(self, PickBinCount(self, count));
			}
		}
	}

	/// <summary>
	/// Allocates the bin array on the first insert, using the bin count at offset 8, and throws if
	/// that fails. It then builds the node in bin iBin with the hash the caller already computed.
	/// </summary>
	internal static unsafe ATL.fh.CNode* GetOrCreateNode(ATL.fh* self, uint key, uint iBin, uint nHash)
	{
		if (*(int*)self == 0 && !InitHashBins(self, (uint)(*(int*)((byte*)self + new IntPtr(8))), true))
		{
			AtlThrow(-2147024882);
		}
		return CreateNode(self, key, iBin, nHash);
	}

	/// <summary>
	/// The high threshold is the high factor times the bin count, and the low threshold is the low
	/// factor times the bin count, both truncated to integers. A low threshold under 17 is forced
	/// to 0, so small tables never shrink. Example: 17 bins with factors 2.0 and 0.25 give 34 and
	/// 4, and the 4 becomes 0.
	/// </summary>
	internal static unsafe void UpdateHashThresholds(ATL.fh* self)
	{
		uint loThreshold;
		float binCount = (float)(double)(uint)(*(int*)((byte*)self + new IntPtr(8)));
		*(uint*)((byte*)self + new IntPtr(24)) = (uint)((double)(*(float*)((byte*)self + new IntPtr(20))) * (double)binCount);
		loThreshold = (uint)((double)(*(float*)((byte*)self + new IntPtr(16))) * (double)binCount);
		*(int*)((byte*)self + new IntPtr(28)) = (int)loThreshold;
		byte* loThresholdPtr = (byte*)self + new IntPtr(28);
		*(int*)loThresholdPtr = ((loThreshold >= 17) ? (*(int*)((byte*)self + new IntPtr(28))) : 0);
	}

	internal static unsafe void SetHashLoadFactors(ATL.fi* self, float fOptimalLoad, float fLoThreshold, float fHiThreshold, [MarshalAs(UnmanagedType.U1)] bool bRehashNow)
	{
		*(float*)((byte*)self + new IntPtr(12)) = fOptimalLoad;
		*(float*)((byte*)self + new IntPtr(16)) = fLoThreshold;
		*(float*)((byte*)self + new IntPtr(20)) = fHiThreshold;
		UpdateHashThresholds(self);
		if (bRehashNow)
		{
			uint count = (uint)(*(int*)((byte*)self + new IntPtr(4)));
			if (count > (uint)(*(int*)((byte*)self + new IntPtr(24))) || count < (uint)(*(int*)((byte*)self + new IntPtr(28))))
			{
				Rehash(self, PickBinCount(self, count));
			}
		}
	}

	internal static unsafe ATL.fi.CNode* GetOrCreateNode(ATL.fi* self, uint key, uint iBin, uint nHash)
	{
		if (*(int*)self == 0 && !InitHashBins(self, (uint)(*(int*)((byte*)self + new IntPtr(8))), true))
		{
			AtlThrow(-2147024882);
		}
		return CreateNode(self, key, iBin, nHash);
	}

	/// <summary>
	/// Same threshold rules as the ATL.fh overload.
	/// </summary>
	internal static unsafe void UpdateHashThresholds(ATL.fi* self)
	{
		uint loThreshold;
		float binCount = (float)(double)(uint)(*(int*)((byte*)self + new IntPtr(8)));
		*(uint*)((byte*)self + new IntPtr(24)) = (uint)((double)(*(float*)((byte*)self + new IntPtr(20))) * (double)binCount);
		loThreshold = (uint)((double)(*(float*)((byte*)self + new IntPtr(16))) * (double)binCount);
		*(int*)((byte*)self + new IntPtr(28)) = (int)loThreshold;
		byte* loThresholdPtr = (byte*)self + new IntPtr(28);
		*(int*)loThresholdPtr = ((loThreshold >= 17) ? (*(int*)((byte*)self + new IntPtr(28))) : 0);
	}

	/// <summary>
	/// Nodes keep the key at offset 0, the chain link at 8 and the stored hash at 12.
	/// </summary>
	internal static unsafe uint GetNodeHash(ATL.fi.CNode* self)
	{
		return (uint)(*(int*)((byte*)self + new IntPtr(12)));
	}

	internal static unsafe uint GetNodeHash2(ATL.fh.CNode* self)
	{
		return (uint)(*(int*)((byte*)self + new IntPtr(12)));
	}

	/// <summary>
	/// Keys are plain 32-bit values: equality compares them directly, and GetKeyHash returns the
	/// key itself as its hash.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool KeyEquals(uint* element1, uint* element2)
	{
		return (byte)((((int*)element1)[0] == ((int*)element2)[0]) ? 1 : 0) != 0;
	}

	internal static unsafe uint GetKeyHash(uint* element)
	{
		return ((uint*)element)[0];
	}

	/// <summary>
	/// Despite the names, these adjust the counter at offset 32, not the element count at offset 4.
	/// RemoveNode skips shrinking while the counter is nonzero, and HasElements reports whether it
	/// is.
	/// </summary>
	internal static unsafe void DecrementElementCount(ATL.fh* self)
	{
		*(int*)((byte*)self + new IntPtr(32)) = *(int*)((byte*)self + new IntPtr(32)) + -1;
	}

	internal static unsafe void IncrementElementCount(ATL.fh* self)
	{
		*(int*)((byte*)self + new IntPtr(32)) = *(int*)((byte*)self + new IntPtr(32)) + 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasElements(ATL.fh* self)
	{
		return *(int*)((byte*)self + new IntPtr(32)) != 0;
	}

	/// <summary>
	/// Pushes the node onto the free list through its link at offset 8 instead of freeing it, then
	/// lowers the count. The table shrinks only when the count falls below the low threshold and
	/// the offset-32 counter is 0. Removing the last node releases every block and empties the free
	/// list, so every node from those blocks becomes invalid.
	/// </summary>
	internal static unsafe void RemoveNode(ATL.fh* self, ATL.fh.CNode* pNode)
	{
		if (pNode == null)
		{
			AtlThrow(-2147467259);
		}
		*(int*)((byte*)pNode + new IntPtr(8)) = *(int*)((byte*)self + new IntPtr(44));
		*(int*)((byte*)self + new IntPtr(44)) = (int)pNode;
		*(int*)((byte*)self + new IntPtr(4)) = *(int*)((byte*)self + new IntPtr(4)) + -1;
		uint count = (uint)(*(int*)((byte*)self + new IntPtr(4)));
		if (count < (uint)(*(int*)((byte*)self + new IntPtr(28))) && *(int*)((byte*)self + new IntPtr(32)) == 0)
		{
			Rehash(self, PickBinCount(self, count));
		}
		if (*(int*)((byte*)self + new IntPtr(4)) == 0)
		{
			FreeHashPlexes(self);
		}
	}

	/// <summary>
	/// The free list is cleared first because its nodes live inside the blocks that are about to be
	/// freed.
	/// </summary>
	internal static unsafe void FreeHashPlexes(ATL.fh* self)
	{
		*(int*)((byte*)self + new IntPtr(44)) = 0;
		ATL.CAtlPlex* plex = (ATL.CAtlPlex*)(*(int*)((byte*)self + new IntPtr(40)));
		if (plex != null)
		{
			FreePlexChain(plex);
			*(int*)((byte*)self + new IntPtr(40)) = 0;
		}
	}

	internal static unsafe void DecrementElementCount(ATL.fi* self)
	{
		*(int*)((byte*)self + new IntPtr(32)) = *(int*)((byte*)self + new IntPtr(32)) + -1;
	}

	internal static unsafe void IncrementElementCount(ATL.fi* self)
	{
		*(int*)((byte*)self + new IntPtr(32)) = *(int*)((byte*)self + new IntPtr(32)) + 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasElements(ATL.fi* self)
	{
		return *(int*)((byte*)self + new IntPtr(32)) != 0;
	}

	/// <summary>
	/// Same free-list, shrink and release rules as the ATL.fh overload.
	/// </summary>
	internal static unsafe void RemoveNode(ATL.fi* self, ATL.fi.CNode* pNode)
	{
		if (pNode == null)
		{
			AtlThrow(-2147467259);
		}
		*(int*)((byte*)pNode + new IntPtr(8)) = *(int*)((byte*)self + new IntPtr(44));
		*(int*)((byte*)self + new IntPtr(44)) = (int)pNode;
		*(int*)((byte*)self + new IntPtr(4)) = *(int*)((byte*)self + new IntPtr(4)) + -1;
		uint count = (uint)(*(int*)((byte*)self + new IntPtr(4)));
		if (count < (uint)(*(int*)((byte*)self + new IntPtr(28))) && *(int*)((byte*)self + new IntPtr(32)) == 0)
		{
			Rehash(self, PickBinCount(self, count));
		}
		if (*(int*)((byte*)self + new IntPtr(4)) == 0)
		{
			FreeHashPlexes(self);
		}
	}

	internal static unsafe void FreeHashPlexes(ATL.fi* self)
	{
		*(int*)((byte*)self + new IntPtr(44)) = 0;
		ATL.CAtlPlex* plex = (ATL.CAtlPlex*)(*(int*)((byte*)self + new IntPtr(40)));
		if (plex != null)
		{
			FreePlexChain(plex);
			*(int*)((byte*)self + new IntPtr(40)) = 0;
		}
	}

	/// <summary>
	/// Sets only the key and the stored hash. The chain link at offset 8 is left for the caller to
	/// fill in.
	/// </summary>
	internal static unsafe ATL.fi.CNode* InitNode(ATL.fi.CNode* node, uint key, uint nHash)
	{
		*(int*)node = (int)key;
		*(int*)((byte*)node + new IntPtr(12)) = (int)nHash;
		return node;
	}

	internal static unsafe ATL.fh.CNode* InitNode2(ATL.fh.CNode* node, uint key, uint nHash)
	{
		*(int*)node = (int)key;
		*(int*)((byte*)node + new IntPtr(12)) = (int)nHash;
		return node;
	}

	/// <summary>
	/// Writes only the key at offset 0 of the pair.
	/// </summary>
	internal static unsafe ATL.fh.CPair* InitPair(ATL.fh.CPair* pair, uint key)
	{
		*(int*)pair = (int)key;
		return pair;
	}

	internal static unsafe ATL.fi.CPair* InitPair2(ATL.fi.CPair* pair, uint key)
	{
		*(int*)pair = (int)key;
		return pair;
	}

	/// <summary>
	/// Each block stores the next block's address in its first int. The walk frees blocks one by
	/// one and stops after the block whose link is zero; a null head returns at once.
	/// </summary>
	internal static unsafe void FreePlexChain(ATL.CAtlPlex* head)
	{
		ATL.CAtlPlex* current = head;
		if (head == null)
		{
			return;
		}
		ATL.CAtlPlex* next;
		do
		{
			next = (ATL.CAtlPlex*)(*(int*)current);
			free((void*)current);
			current = next;
		}
		while (next != null);
	}

	internal static unsafe void* @new(uint _Size, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// Element storage starts 8 bytes past the block start, after the header that AllocPlex
	/// reserves.
	/// </summary>
	internal static unsafe void* GetPlexData(ATL.CAtlPlex* plex)
	{
		return (byte*)plex + new IntPtr(8);
	}

	/// <summary>
	/// Multiplies in 64 bits and stores the low 32 bits only when they hold the whole product.
	/// 70000 × 70000 = 4900000000 exceeds 4294967295, so that case returns a negative error code
	/// and leaves *piResult unchanged.
	/// </summary>
	internal static unsafe int MultiplyUintChecked(uint* piResult, uint iLeft, uint iRight)
	{
		ulong product = (ulong)iLeft * (ulong)iRight;
		if (product <= 4294967295u)
		{
			*piResult = (uint)product;
			return 0;
		}
		return -2147024362;
	}

	/// <summary>
	/// Positive codes keep their low 16 bits and gain the 0x8007 prefix, so 5 becomes 0x80070005.
	/// Zero and values with the top bit set pass through unchanged.
	/// </summary>
	internal static int HRESULT_FROM_WIN32(uint x)
	{
		uint result = ((!((int)x <= 0)) ? (x & 0xFFFFu | 0x80070000u) : x);
		return (int)result;
	}

	/// <summary>
	/// Checks the headroom before adding. With tLeft = 4294967290, any tRight above 5 would wrap,
	/// so the error code is returned and *ptResult is not written.
	/// </summary>
	internal static unsafe int AddUintChecked(uint* ptResult, uint tLeft, uint tRight)
	{
		if (4294967295u - tLeft < tRight)
		{
			return -2147024362;
		}
		*(int*)ptResult = (int)((uint)(tLeft + tRight));
		return 0;
	}

	/// <summary>
	/// Allocates nMax × cbElement bytes plus an 8-byte header with malloc and links the new block
	/// at the head of the chain. Sizes that overflow 32 bits at either step are rejected. Example:
	/// 10 elements of 16 bytes need 168 bytes. Overflow or a failed allocation returns null and
	/// leaves the chain unchanged.
	/// </summary>
	internal static unsafe ATL.CAtlPlex* AllocPlex(ATL.CAtlPlex** head, uint nMax, uint cbElement)
	{
		ulong totalBytes = (ulong)nMax * (ulong)cbElement;
		if (totalBytes <= 4294967295u)
		{
			uint size = (uint)totalBytes;
			if (uint.MaxValue - size >= 8)
			{
				size += 8;
				ATL.CAtlPlex* plex = (ATL.CAtlPlex*)malloc(size);
				if (plex == null)
				{
					return null;
				}
				*(int*)plex = *(int*)head;
				*(int*)head = (int)plex;
				return plex;
			}
		}
		return null;
	}

	/// <summary>
	/// Maps C-runtime style codes: 0 and 80 come back unchanged. 22 and 34, which CopyMemorySafe
	/// returns for a null pointer or a too-small destination, throw one HRESULT. 12 throws another,
	/// and anything else throws a general failure.
	/// </summary>
	internal static int ThrowIfHresultFailed(int nError)
	{
		switch (nError)
		{
		case 0:
		case 80:
			return nError;
		case 12:
			AtlThrow(-2147024882);
			AtlThrow(-2147024809);
			return nError;
		case 22:
		case 34:
			AtlThrow(-2147024809);
			return nError;
		default:
			AtlThrow(-2147467259);
			return 0;
		}
	}

	/// <summary>
	/// Checks run in this order. A zero length succeeds at once, even with null pointers. A null
	/// destination or source sets errno to 22 and returns 22. A destination smaller than the source
	/// sets 34 and returns 34. Otherwise memmove does the copy, so overlapping ranges are allowed.
	/// Example: copying 8 bytes into a 4-byte destination returns 34 and copies nothing.
	/// </summary>
	internal static unsafe int CopyMemorySafe(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
	{
		if (_SourceSize == 0)
		{
			return 0;
		}
		if (_Destination == null)
		{
			*_errno() = 22;
			_invalid_parameter_noinfo();
			return 22;
		}
		if (_Source == null)
		{
			*_errno() = 22;
			_invalid_parameter_noinfo();
			return 22;
		}
		if (_DestinationSize < _SourceSize)
		{
			*_errno() = 34;
			_invalid_parameter_noinfo();
			return 34;
		}
		memmove(_Destination, _Source, _SourceSize);
		return 0;
	}

	/// <summary>
	/// Turns CopyMemorySafe's return value into an exception through AtlThrow, grouping the codes
	/// the same way as ThrowIfHresultFailed. Success returns normally.
	/// </summary>
	internal static unsafe void CopyMemoryOrThrow(void* _S1, uint _S1max, void* _S2, uint _N)
	{
		switch (CopyMemorySafe(_S1, _S1max, _S2, _N))
		{
		case 0:
		case 80:
			break;
		case 12:
			AtlThrow(-2147024882);
			AtlThrow(-2147024809);
			AtlThrow(-2147467259);
			break;
		case 22:
		case 34:
			AtlThrow(-2147024809);
			AtlThrow(-2147467259);
			break;
		default:
			AtlThrow(-2147467259);
			break;
		}
	}

	/// <summary>
	/// Stores hr at offset 0 of the exception object and returns it.
	/// </summary>
	internal static unsafe CAtlException* InitException(CAtlException* exception, int hr)
	{
		*(int*)exception = hr;
		return exception;
	}

	/// <summary>
	/// Compares all 16 bytes one by one and returns 1 only if every byte matches. It does no
	/// field-wise reading, so AppDomainIdEquals and MatchesEntry can use it on any 16-byte value.
	/// </summary>
	internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
	{
		byte* left = (byte*)rguid1;
		byte* right = (byte*)rguid2;
		for (uint index = 0; index < 16u; index++)
		{
			if (left[index] != right[index])
			{
				return 0;
			}
		}
		return 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GuidsEqual(_GUID* guidOne, _GUID* guidOther)
	{
		return IsEqualGUID(guidOne, guidOther) != 0;
	}

	/// <summary>
	/// Treats the first 16 bytes of each AppDomainID as a GUID and returns 1 or 0.
	/// </summary>
	internal static unsafe int AppDomainIdEquals(Sydavan.Client.AppDomainID* self, Sydavan.Client.AppDomainID* other)
	{
		return (byte)((IsEqualGUID((_GUID*)self, (_GUID*)other) != 0) ? 1 : 0);
	}

	internal static unsafe void RaiseNativeException(uint dwExceptionCode, uint dwExceptionFlags)
	{
		RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
	}

	/// <summary>
	/// TypeConverter layout: type tag at 0, data pointer at 4, length at 8. The bytes are copied
	/// into a new HGlobal block that the converter owns until ReleaseConversion. For a null array
	/// only the pointer is zeroed; the length field is not written.
	/// </summary>
	internal static unsafe Sydavan.Client.TypeConverter* InitFromBytes(Sydavan.Client.TypeConverter* self, byte[] src)
	{
		*(int*)self = 4;
		if (src == null)
		{
			*(int*)((byte*)self + new IntPtr(4)) = 0;
		}
		else
		{
			int length = src.Length;
			*(int*)((byte*)self + new IntPtr(8)) = length;
			IntPtr intPtr = Marshal.AllocHGlobal(length);
			Marshal.Copy(src, 0, intPtr, *(int*)((byte*)self + new IntPtr(8)));
			*(int*)((byte*)self + new IntPtr(4)) = (int)intPtr.ToPointer();
		}
		return self;
	}

	/// <summary>
	/// Builds a native array of ANSI string pointers. The pointer table comes from NewArray and
	/// each string from StringToHGlobalAnsi, and all of them belong to the converter until
	/// ReleaseConversion. A 3-element array needs a 12-byte table.
	/// </summary>
	internal static unsafe Sydavan.Client.TypeConverter* InitFromStringArray(Sydavan.Client.TypeConverter* self, string[] src)
	{
		*(int*)self = 2;
		if (src == null)
		{
			*(int*)((byte*)self + new IntPtr(4)) = 0;
		}
		else
		{
			int length = src.Length;
			*(int*)((byte*)self + new IntPtr(8)) = length;
			uint count = (uint)length;
			// count << 2 would wrap for more than 1073741823 entries, so the size saturates to the
			// maximum instead of becoming a small block.
			uint byteCount = ((count > 1073741823) ? uint.MaxValue : (count << 2));
			sbyte** strings = (sbyte**)NewArray(byteCount);
			*(int*)((byte*)self + new IntPtr(4)) = (int)strings;
			int index = 0;
			if (0 < *(int*)((byte*)self + new IntPtr(8)))
			{
				do
				{
					// A null element yields a zero pointer, which ReleaseConversion skips when
					// freeing.
					IntPtr ansiString = Marshal.StringToHGlobalAnsi(src[index]);
					*(int*)((byte*)strings + index * 4) = (int)ansiString.ToPointer();
					index++;
				}
				while (index < *(int*)((byte*)self + new IntPtr(8)));
			}
		}
		return self;
	}

	/// <summary>
	/// Throws InvalidOperationException unless the converter was built as ArrayOfStrings.
	/// </summary>
	internal static unsafe sbyte** GetStringArray(Sydavan.Client.TypeConverter* self)
	{
		EnsureConversionType(self, Sydavan.Client.TypeConverter.ConversionType.ArrayOfStrings);
		return (sbyte**)(*(int*)((byte*)self + new IntPtr(4)));
	}

	/// <summary>
	/// Returns the AppDomainID's own storage as a char pointer. Nothing is copied or converted.
	/// </summary>
	internal static unsafe sbyte* GetAppDomainIdString(Sydavan.Client.AppDomainID* self)
	{
		return (sbyte*)self;
	}

	/// <summary>
	/// Frees whatever the Init* methods allocated, then zeroes the data pointer so a second call
	/// returns at once. The switch works on the tag minus 1: tags 1, 4, 8 and 16 free one HGlobal
	/// block, and tag 2 frees each string and then the pointer table. Any other tag with data
	/// throws NotImplementedException and leaves the pointer set.
	/// </summary>
	internal static unsafe void ReleaseConversion(Sydavan.Client.TypeConverter* self)
	{
		uint data = (uint)(*(int*)((byte*)self + new IntPtr(4)));
		if (data == 0)
		{
			return;
		}
		int conversionType = *(int*)self;
		switch (conversionType - 1)
		{
		case 0:
		case 3:
		case 7:
		case 15:
			Marshal.FreeHGlobal(new IntPtr((void*)data));
			break;
		case 1:
		{
			sbyte** strings = (sbyte**)data;
			int index = 0;
			if (0 < *(int*)((byte*)self + new IntPtr(8)))
			{
				do
				{
					uint entry = (uint)(*(int*)((byte*)strings + index * 4));
					if (entry != 0)
					{
						Marshal.FreeHGlobal(new IntPtr((void*)entry));
					}
					*(int*)((byte*)strings + index * 4) = 0;
					index++;
				}
				while (index < *(int*)((byte*)self + new IntPtr(8)));
			}
			DeleteArray((void*)strings);
			break;
		}
		default:
			throw new NotImplementedException(string.Format("Destructor does not implement cleanup for conversions of type {0}", GetConversionTypeName(self, (Sydavan.Client.TypeConverter.ConversionType)conversionType)));
		}
		*(int*)((byte*)self + new IntPtr(4)) = 0;
	}

	/// <summary>
	/// Tag 1 with one HGlobal ANSI copy of src, or a zero pointer for null.
	/// </summary>
	internal static unsafe Sydavan.Client.TypeConverter* InitFromString(Sydavan.Client.TypeConverter* self, string src)
	{
		*(int*)self = 1;
		if (src == null)
		{
			*(int*)((byte*)self + new IntPtr(4)) = 0;
		}
		else
		{
			IntPtr intPtr = Marshal.StringToHGlobalAnsi(src);
			*(int*)((byte*)self + new IntPtr(4)) = (int)intPtr.ToPointer();
		}
		return self;
	}

	/// <summary>
	/// ConversionType values act as bit flags: &amp; keeps the types common to both arguments, and
	/// CombineConversionTypes merges them with |.
	/// </summary>
	internal static Sydavan.Client.TypeConverter.ConversionType IntersectConversionTypes(Sydavan.Client.TypeConverter.ConversionType left, Sydavan.Client.TypeConverter.ConversionType right)
	{
		return left & right;
	}

	/// <summary>
	/// Names a single flag. A combined mask or any other value gives "Unknown Type" followed by its
	/// number.
	/// </summary>
	internal static unsafe string GetConversionTypeName(Sydavan.Client.TypeConverter* self, Sydavan.Client.TypeConverter.ConversionType ct)
	{
		switch (ct)
		{
		case Sydavan.Client.TypeConverter.ConversionType.String:
			return "String";
		case Sydavan.Client.TypeConverter.ConversionType.ArrayOfStrings:
			return "ArrayOfStrings";
		case Sydavan.Client.TypeConverter.ConversionType.ArrayOfBytes:
			return "ArrayOfBytes";
		case Sydavan.Client.TypeConverter.ConversionType.Guid:
			return "Guid";
		case Sydavan.Client.TypeConverter.ConversionType.AppDomainID:
			return "AppDomainID";
		default:
			return "Unknown Type " + Convert.ToString((int)ct);
		}
	}

	/// <summary>
	/// Passes when the stored tag shares at least one bit with expectedType, so a mask of several
	/// types accepts any of them. Otherwise it throws InvalidOperationException naming both types.
	/// </summary>
	internal static unsafe void EnsureConversionType(Sydavan.Client.TypeConverter* self, Sydavan.Client.TypeConverter.ConversionType expectedType)
	{
		if ((*(int*)self & (int)expectedType) == 0)
		{
			throw new InvalidOperationException(string.Format("TypeConverter initialized for conversion to type {0}, but type {1} was requested", GetConversionTypeName(self, (Sydavan.Client.TypeConverter.ConversionType)(*(int*)self)), GetConversionTypeName(self, expectedType)));
		}
	}

	internal static Sydavan.Client.TypeConverter.ConversionType CombineConversionTypes(Sydavan.Client.TypeConverter.ConversionType left, Sydavan.Client.TypeConverter.ConversionType right)
	{
		return left | right;
	}

	/// <summary>
	/// Accepts String, ArrayOfBytes, Guid and AppDomainID converters, which all keep a single block
	/// at offset 4; an ArrayOfStrings converter is refused.
	/// </summary>
	internal static unsafe sbyte* GetAnsiString(Sydavan.Client.TypeConverter* self)
	{
		EnsureConversionType(self, Sydavan.Client.TypeConverter.ConversionType.String | Sydavan.Client.TypeConverter.ConversionType.ArrayOfBytes | Sydavan.Client.TypeConverter.ConversionType.Guid | Sydavan.Client.TypeConverter.ConversionType.AppDomainID);
		return (sbyte*)(*(int*)((byte*)self + new IntPtr(4)));
	}

	internal static unsafe void* GetHandle(CHandle* self)
	{
		return (void*)(*(int*)self);
	}

	/// <summary>
	/// CCritSecLock keeps the critical-section pointer at offset 0 and a held flag at offset 4.
	/// This method leaves unconditionally; ReleaseLockIfHeld checks the flag first, so it is the
	/// one to call when the lock may not be held.
	/// </summary>
	internal static unsafe void ReleaseLock(CCritSecLock* self)
	{
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)(*(int*)self));
		*(sbyte*)((byte*)self + new IntPtr(4)) = 0;
	}

	internal static unsafe void ReleaseLockIfHeld(CCritSecLock* self)
	{
		if (*(byte*)((byte*)self + new IntPtr(4)) != 0)
		{
			LeaveCriticalSection((_RTL_CRITICAL_SECTION*)(*(int*)self));
			*(sbyte*)((byte*)self + new IntPtr(4)) = 0;
		}
	}

	internal static unsafe void AcquireLock(CCritSecLock* self)
	{
		EnterCriticalSection((_RTL_CRITICAL_SECTION*)(*(int*)self));
		*(sbyte*)((byte*)self + new IntPtr(4)) = 1;
	}

	/// <summary>
	/// Stores the section and enters it immediately only when bInitialLock is true. The flag
	/// records whether a matching leave is owed.
	/// </summary>
	internal static unsafe CCritSecLock* InitCritSecLock(CCritSecLock* self, _RTL_CRITICAL_SECTION* cs, [MarshalAs(UnmanagedType.U1)] bool bInitialLock)
	{
		*(int*)self = (int)cs;
		*(sbyte*)((byte*)self + new IntPtr(4)) = 0;
		if (bInitialLock)
		{
			EnterCriticalSection(cs);
			*(sbyte*)((byte*)self + new IntPtr(4)) = 1;
		}
		return self;
	}

	internal static unsafe CHandle* InitHandle(CHandle* self, void* h)
	{
		*(int*)self = (int)h;
		return self;
	}

	/// <summary>
	/// Overwrites any existing handle without closing it.
	/// </summary>
	internal static unsafe void AttachHandle(CHandle* self, void* h)
	{
		*(int*)self = (int)h;
	}

	/// <summary>
	/// Hands ownership to the caller and zeroes the slot, so a later CloseHandleSafe does nothing.
	/// </summary>
	internal static unsafe void* DetachHandle(CHandle* self)
	{
		int handle = *(int*)self;
		*(int*)self = 0;
		return (void*)handle;
	}

	/// <summary>
	/// Move assignment: closes self's current handle, takes h's handle and zeroes h, so only one
	/// CHandle owns it. Assigning an object to itself changes nothing.
	/// </summary>
	internal static unsafe CHandle* AssignHandle(CHandle* self, CHandle* h)
	{
		if (self != h)
		{
			uint current = (uint)(*(int*)self);
			if (current != 0)
			{
				CloseHandle((void*)current);
				*(int*)self = 0;
			}
			void* handle = (void*)(*(int*)h);
			*(int*)h = 0;
			*(int*)self = (int)handle;
		}
		return self;
	}

	/// <summary>
	/// Closes only a nonzero handle and then zeroes the slot, so repeated calls close the handle
	/// once.
	/// </summary>
	internal static unsafe void CloseHandleSafe(CHandle* self)
	{
		uint handle = (uint)(*(int*)self);
		if (handle != 0)
		{
			CloseHandle((void*)handle);
			*(int*)self = 0;
		}
	}

	/// <summary>
	/// Same behaviour as CloseHandleSafe.
	/// </summary>
	internal static unsafe void CloseHandleSafe2(CHandle* self)
	{
		uint handle = (uint)(*(int*)self);
		if (handle != 0)
		{
			CloseHandle((void*)handle);
			*(int*)self = 0;
		}
	}

	internal static unsafe CHandle* InitHandle(CHandle* self)
	{
		*(int*)self = 0;
		return self;
	}

	internal static unsafe void* @new(uint size, void* _Where, i.__clr_placement_new_t placement)
	{
		return _Where;
	}

	internal static unsafe void ConstructComCriticalSection(CComCriticalSection* self)
	{
	}

	/// <summary>
	/// Returns 0 on success. When InitializeCriticalSectionEx returns zero, GetLastError is
	/// converted with the same mapping as HRESULT_FROM_WIN32.
	/// </summary>
	internal static unsafe int InitCriticalSectionChecked(CComCriticalSection* self)
	{
		int hr = 0;
		if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0)
		{
			uint lastError = GetLastError();
			uint result = ((!((int)lastError <= 0)) ? (lastError & 0xFFFFu | 0x80070000u) : lastError);
			hr = (int)result;
		}
		return hr;
	}

	/// <summary>
	/// Deletes the section and always returns 0.
	/// </summary>
	internal static unsafe int DeleteCriticalSectionChecked(CComCriticalSection* self)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
		return 0;
	}

	/// <summary>
	/// Reads the module instance handle stored at offset 4.
	/// </summary>
	internal static unsafe HINSTANCE__* GetModuleHandle(CAtlBaseModule* module)
	{
		return (HINSTANCE__*)(*(int*)((byte*)module + new IntPtr(4)));
	}

	/// <summary>
	/// Copies the source string into a new allocation. A null source gives null, but a non-null
	/// source whose copy fails throws.
	/// </summary>
	[SpecialName]
	internal static unsafe CComBSTR* CopyBstr(CComBSTR* self, CComBSTR* src)
	{
		char* copy = CopyBstrValue(src);
		*(int*)self = (int)copy;
		if (*(int*)src != 0 && copy == null)
		{
			AtlThrow(-2147024882);
		}
		return self;
	}

	/// <summary>
	/// Copies by byte length, so the copy keeps the source's exact length even when it contains
	/// null characters.
	/// </summary>
	internal static unsafe char* CopyBstrValue(CComBSTR* self)
	{
		uint bstr = (uint)(*(int*)self);
		if (bstr == 0)
		{
			return null;
		}
		return SysAllocStringByteLen((sbyte*)(*(int*)self), SysStringByteLen((char*)bstr));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsEmptyBstr(CComBSTR* self)
	{
		return (byte)((*(int*)self == 0) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Zeroes the type tag first so VariantCopy does not clear uninitialised memory in the new
	/// variant. On failure it sets the tag to 10 and stores the HRESULT at offset 8 before
	/// throwing.
	/// </summary>
	[SpecialName]
	internal static unsafe CComVariant* CopyVariant(CComVariant* self, CComVariant* varSrc)
	{
		*(short*)self = 0;
		int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
		if (hr < 0)
		{
			*(short*)self = 10;
			*(int*)((byte*)self + new IntPtr(8)) = hr;
			AtlThrow(hr);
		}
		return self;
	}

	/// <summary>
	/// Returns VariantCopy's HRESULT without checking it.
	/// </summary>
	internal static unsafe int InternalCopyVariant(CComVariant* self, tagVARIANT* pSrc)
	{
		return VariantCopy((tagVARIANT*)self, pSrc);
	}

	/// <summary>
	/// Like CopyVariant, but copies into an existing variant, whose current tag VariantCopy sees as
	/// is.
	/// </summary>
	internal static unsafe void CopyVariantOrThrow(CComVariant* self, tagVARIANT* pSrc)
	{
		int hr = VariantCopy((tagVARIANT*)self, pSrc);
		if (hr < 0)
		{
			*(short*)self = 10;
			*(int*)((byte*)self + new IntPtr(8)) = hr;
			AtlThrow(hr);
		}
	}

	/// <summary>
	/// Takes h's handle and zeroes h. self's previous contents are not examined, as befits a new
	/// object.
	/// </summary>
	[SpecialName]
	internal static unsafe CHandle* MoveConstructHandle(CHandle* self, CHandle* h)
	{
		void* handle = (void*)(*(int*)h);
		*(int*)h = 0;
		*(int*)self = (int)handle;
		return self;
	}

	/// <summary>
	/// Moves the key handle at 0, the value at 4 and the pointer at 8, zeroing all three in the
	/// source first so the source no longer owns the key.
	/// </summary>
	[SpecialName]
	internal static unsafe CRegKey* MoveRegKey(CRegKey* self, CRegKey* key)
	{
		uint samWow64 = (uint)(*(int*)((byte*)key + new IntPtr(4)));
		void* transactionManager = (void*)(*(int*)((byte*)key + new IntPtr(8)));
		HKEY__* hKey = (HKEY__*)(*(int*)key);
		*(int*)key = 0;
		*(int*)((byte*)key + new IntPtr(4)) = 0;
		*(int*)((byte*)key + new IntPtr(8)) = 0;
		*(int*)self = (int)hKey;
		*(int*)((byte*)self + new IntPtr(4)) = (int)samWow64;
		*(int*)((byte*)self + new IntPtr(8)) = (int)transactionManager;
		return self;
	}

	/// <summary>
	/// Returns the key handle and clears all three fields, so the caller becomes the owner.
	/// </summary>
	internal static unsafe HKEY__* DetachRegKey(CRegKey* self)
	{
		int hKey = *(int*)self;
		*(int*)self = 0;
		*(int*)((byte*)self + new IntPtr(4)) = 0;
		*(int*)((byte*)self + new IntPtr(8)) = 0;
		return (HKEY__*)hKey;
	}

	/// <summary>
	/// Stores hKey and zeroes the other two fields.
	/// </summary>
	internal static unsafe void AttachRegKey(CRegKey* self, HKEY__* hKey)
	{
		*(int*)self = (int)hKey;
		*(int*)((byte*)self + new IntPtr(4)) = 0;
		*(int*)((byte*)self + new IntPtr(8)) = 0;
	}

	/// <summary>
	/// Accepts only a structure whose first int is 44, returning an error code for null or any
	/// other size. It then zeroes offset 28 and initialises the critical section at offset 4,
	/// returning that result.
	/// </summary>
	internal static unsafe int InitWinModule(_ATL_WIN_MODULE70* pWinModule)
	{
		if (pWinModule == null)
		{
			return -2147024809;
		}
		if (*(int*)pWinModule != 44)
		{
			return -2147024809;
		}
		*(int*)((byte*)pWinModule + new IntPtr(28)) = 0;
		return InitCriticalSectionChecked((CComCriticalSection*)((byte*)pWinModule + new IntPtr(4)));
	}

	/// <summary>
	/// Characters are 2 bytes each. An out-of-range index raises the same native exception as
	/// GetEntryAt.
	/// </summary>
	internal static unsafe ushort* GetCharAt(hy* self, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((byte*)self + new IntPtr(4)))
		{
			return (ushort*)(nIndex * 2 + *(int*)self);
		}
		RaiseNativeException(3221225612u, 1u);
		return null;
	}

	/// <summary>
	/// Same release as ClearBuffer: frees the data with free and zeroes pointer, length and
	/// capacity.
	/// </summary>
	internal static unsafe void ReleaseStringBuffer(hy* self)
	{
		uint data = (uint)(*(int*)self);
		if (data != 0)
		{
			free((void*)data);
			*(int*)self = 0;
		}
		*(int*)((byte*)self + new IntPtr(4)) = 0;
		*(int*)((byte*)self + new IntPtr(8)) = 0;
	}

	internal static unsafe int GetStringLength(hy* self)
	{
		return *(int*)((byte*)self + new IntPtr(4));
	}

	internal static unsafe hy* ResetStringBuffer(hy* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + new IntPtr(4)) = 0;
		*(int*)((byte*)self + new IntPtr(8)) = 0;
		return self;
	}

	/// <summary>
	/// The trace-category constructors ignore the category name and only return self.
	/// </summary>
	internal static unsafe ig* InitTraceCategory(ig* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe ii* InitTraceCategory(ii* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe ik* InitTraceCategory(ik* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe im* InitTraceCategory(im* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe ip* InitTraceCategory(ip* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe ir* InitTraceCategory(ir* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe iu* InitTraceCategory(iu* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe iw* InitTraceCategory(iw* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe iy* InitTraceCategory(iy* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe ja* InitTraceCategory(ja* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe jc* InitTraceCategory(jc* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe je* InitTraceCategory(je* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe jg* InitTraceCategory(jg* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe ji* InitTraceCategory(ji* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe jk* InitTraceCategory(jk* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe jm* InitTraceCategory(jm* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe jo* InitTraceCategory(jo* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe jq* InitTraceCategory(jq* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe js* InitTraceCategory(js* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe ju* InitTraceCategory(ju* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe jw* InitTraceCategory(jw* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe jy* InitTraceCategory(jy* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe ka* InitTraceCategory(ka* self, char* pszCategoryName)
	{
		return self;
	}

	internal static unsafe void ReleaseStringBuffer2(hy* self)
	{
		ReleaseStringBuffer(self);
	}

	/// <summary>
	/// Reports a failure raised while cleaning up after a first load failure, carrying both
	/// exceptions.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new d.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new d.ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new d.ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Registers handler with the module uninitializer. RegisterUnloadHandlers uses it to hook
	/// OnDomainUnload.
	/// </summary>
	internal static void AddUninitializerHandler(EventHandler handler)
	{
		d.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	[SecuritySafeCritical]
	internal static unsafe System.Guid ToSystemGuid(_GUID* guid)
	{
		// Reads the native GUID field by field: a 4-byte value, two 2-byte values, and eight
		// single bytes at offsets 8 to 15, in the order the System.Guid constructor takes them.
		System.Guid result = new System.Guid((uint)(*(int*)guid), *(ushort*)((byte*)guid + new IntPtr(4)), *(ushort*)((byte*)guid + new IntPtr(6)), *((byte*)guid + new IntPtr(8)), *((byte*)guid + new IntPtr(9)), *((byte*)guid + new IntPtr(10)), *((byte*)guid + new IntPtr(11)), *((byte*)guid + new IntPtr(12)), *((byte*)guid + new IntPtr(13)), *((byte*)guid + new IntPtr(14)), *((byte*)guid + new IntPtr(15)));
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		// True only when the stored native entry reason is greater than 1.
		return __scrt_native_dllmain_reason > 1u;
	}

	/// <summary>
	/// Returns 0 for any cookie. The KeepAlive call on a boxed constant does not affect the result.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe int EmptyCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldRunManagedShutdown()
	{
		// True when CheckDomainState succeeds and domainStateFlag is false, or when
		// CheckNativeState succeeds, nativeStateFlag is false and native startup is still
		// uninitialized.
		return (CheckDomainState() && !domainStateFlag) || (CheckNativeState() && !nativeStateFlag && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitialized()
	{
		return initialized;
	}

	internal static void ResetNativeProgress()
	{
		// Clearing this makes later OnDomainUnload calls return without doing anything.
		unloadRegistered = 0;
	}

	internal static void ResetUnloadSignal()
	{
		unloadSignaled = 0;
	}

	internal static void ResetStartupFlag()
	{
		nativeStartupDone = false;
	}

	internal static void ResetUnloadProgress()
	{
		unloadProgress = d.Progress.NotStarted;
	}

	internal static void ResetLoadProgress()
	{
		loadProgress = d.Progress.NotStarted;
	}

	internal static void ResetInitProgress()
	{
		initProgress = d.Progress.NotStarted;
	}

	internal static void ResetShutdownProgress()
	{
		shutdownProgress = d.Progress.NotStarted;
	}

	[SecuritySafeCritical]
	internal static unsafe void InitializeDefaultAppDomain(d.LanguageSupport* self)
	{
		// The message is set before the step runs, so if InitializeDefaultDomain throws,
		// LoadNativeModule reports this stage's text.
		SetModuleLoadError((oj*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultDomain();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void RegisterUnloadHandlers(d.LanguageSupport* self)
	{
		// Same pattern for hooking OnDomainUnload into the module uninitializer.
		SetModuleLoadError((oj*)self, "The C++ module failed to load during registration for the unload events.\n");
		AddUninitializerHandler(new EventHandler(OnDomainUnload));
	}

	[SecurityCritical]
	internal static void RunAppExitCallbacks()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callbacks and clears domainStateFlag. When native startup ran, it calls _cexit
	/// and marks native startup uninitialized, so that teardown happens once; nativeStateFlag is
	/// cleared last. The cookie is not read.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int ProcessExitCallback(void* cookie)
	{
		_exit_callback();
		domainStateFlag = false;
		if (nativeStarted)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
			nativeStarted = false;
		}
		nativeStateFlag = false;
		return 0;
	}

	[PrePrepareMethod]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnDomainUnload(object sender, EventArgs e)
	{
		// Only the first caller after registration gets past Interlocked.Exchange. It lowers the
		// active module count, runs the app exit callbacks, and runs native shutdown after them
		// only if this was the last module (count now 0).
		if (unloadRegistered != 0 && Interlocked.Exchange(ref unloadSignaled, 1) == 0)
		{
			bool lastModule = Interlocked.Decrement(ref activeModuleCount) == 0;
			RunAppExitCallbacks();
			if (lastModule)
			{
				RunNativeShutdown();
			}
		}
	}

	/// <summary>
	/// Undoes the count increment from LoadNativeModule with the same decrement, callbacks and
	/// last-module shutdown as OnDomainUnload. A failure here is rethrown as a nested load
	/// exception that carries both the original and the new error.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal static unsafe void CleanupFailedLoad(d.LanguageSupport* self, Exception innerException)
	{
		try
		{
			bool lastModule = Interlocked.Decrement(ref activeModuleCount) == 0;
			RunAppExitCallbacks();
			if (lastModule)
			{
				RunNativeShutdown();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedModuleLoadException(innerException, nestedException);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Allocates the GCHandle cell that holds the current load-error message;
	/// DestroyLanguageSupport frees it.
	/// </summary>
	[SecurityCritical]
	internal static unsafe d.LanguageSupport* InitLanguageSupport(d.LanguageSupport* self)
	{
		AllocModuleLoadError((oj*)self);
		return self;
	}

	[SecurityCritical]
	internal static unsafe void DestroyLanguageSupport(d.LanguageSupport* self)
	{
		FreeModuleLoadError((oj*)self);
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static unsafe void LoadNativeModule(d.LanguageSupport* self)
	{
		// Runs module initialisation. Each stage first stores its own error text through
		// SetModuleLoadError, so a failure is reported with the message of the last stage reached.
		bool counted = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetModuleLoadError((oj*)self, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// The increment sits in the finally block of an empty try under
			// PrepareConstrainedRegions, so an asynchronous abort cannot split the increment from
			// setting counted. counted then tells the handlers whether the count must be undone.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref activeModuleCount);
				counted = true;
			}
			InitializeModule(self);
		}
		catch (Exception innerException)
		{
			// Cleanup runs before the throw, so the module count and exit callbacks are settled
			// even though the load fails.
			if (counted)
			{
				CleanupFailedLoad(self, innerException);
			}
			ThrowModuleLoadException(GetModuleLoadError((oj*)self), innerException);
		}
		catch
		{
			if (counted)
			{
				CleanupFailedLoad(self, null);
			}
			ThrowModuleLoadException(GetModuleLoadError((oj*)self), null);
		}
	}

	/// <summary>
	/// Reads the message from the GCHandle stored in the first int. SetModuleLoadError replaces the
	/// target in place, so the handle value never changes.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe string GetModuleLoadError(oj* self)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(int*)self);
		return (string)gCHandle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe oj* SetModuleLoadError(oj* self, string t)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(int*)self);
		gCHandle.Target = t;
		return self;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeModuleLoadError(oj* self)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(int*)self);
		gCHandle.Free();
		*(int*)self = 0;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe oj* AllocModuleLoadError(oj* self)
	{
		// Allocates a handle with a null target, so GetModuleLoadError returns null until a stage
		// sets a message.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)self = (int)intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Returns 0 for every exception code except one fixed value. For that code it records the
	/// exception record and context in the runtime's current-exception slots and calls terminate.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]
	internal static unsafe int ExceptionFilter(_EXCEPTION_POINTERS* pExPtrs)
	{
		EHExceptionRecord* record = (EHExceptionRecord*)(*(int*)pExPtrs);
		if (*(int*)record != -529697949)
		{
			return 0;
		}
		*(int*)__current_exception() = (int)record;
		int context = *(int*)((byte*)pExPtrs + new IntPtr(4));
		*(int*)__current_exception_context() = context;
		terminate();
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal static unsafe void __ehvec_dtor(void* ptr, uint size, int count, delegate*<void*, void> destructor)
	{
		// Forwards to the overload that takes the element count as uint.
		__ehvec_dtor(ptr, size, (uint)count, destructor);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ValueType GetAppDomainState()
	{
		// Returns the stored handle boxed as a GCHandle, or null when none is stored.
		if (appDomainStateHandle != null)
		{
			IntPtr ptr = new IntPtr(appDomainStateHandle);
			return (ValueType)GCHandle.FromIntPtr(ptr);
		}
		return null;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void SetAppDomainState(object value)
	{
		// Clears the stored handle before StoreAppDomainState records value.
		appDomainStateHandle = null;
		StoreAppDomainState(value);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasAppDomainState()
	{
		return GetAppDomainStateObject() != null;
	}

	/// <summary>
	/// Creates a new state object and restarts the depth at 0 when none exists, then counts this
	/// entry; nested entries only raise the depth. Example: two Enter calls leave depth 2, and the
	/// state is cleared only on the second Exit.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void EnterAppDomainLock()
	{
		if (!HasAppDomainState())
		{
			SetAppDomainState(new object());
			appDomainLockDepth = 0;
		}
		int depth = appDomainLockDepth + 1;
		appDomainLockDepth = depth;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ExitAppDomainLock()
	{
		int depth = appDomainLockDepth - 1;
		appDomainLockDepth = depth;
		if (depth == 0)
		{
			ClearAppDomainState();
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void LockAppDomainState()
	{
		// Monitor.Enter on the state object. UnlockAppDomainState must run on the same thread
		// while the same object is still stored, since Monitor.Exit requires the owning thread.
		Monitor.Enter(GetAppDomainStateObject());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void UnlockAppDomainState()
	{
		Monitor.Exit(GetAppDomainStateObject());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryLockAppDomainState()
	{
		// Locks only when a state object exists and reports whether it did. _atexit_helper skips
		// registration when this returns false.
		bool locked = false;
		if (HasAppDomainState())
		{
			LockAppDomainState();
			locked = true;
		}
		return locked;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryUnlockAppDomainState()
	{
		bool unlocked = false;
		if (HasAppDomainState())
		{
			UnlockAppDomainState();
			unlocked = true;
		}
		return unlocked;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool BeginAppDomainInit()
	{
		// Always adds one level of lock nesting, then reports whether a state object exists.
		// EndAppDomainInit removes one level.
		EnterAppDomainLock();
		return HasAppDomainState();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EndAppDomainInit()
	{
		ExitAppDomainLock();
	}

	/// <summary>
	/// Appends func to an exit list made of an encoded begin pointer, an encoded end pointer and a
	/// capacity in entries, all under the app-domain monitor. Returns 0 once func is stored, and -1
	/// when func is null, no state object exists, or memory runs out. Entries are 4 bytes, so the
	/// list is full when the bytes used, divided by 4, reach the capacity.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
	{
		bool on = true;
		delegate*<void> registered = null;
		if (func == null)
		{
			return -1;
		}
		if (TryLockAppDomainState() == on)
		{
			try
			{
				try
				{
					delegate*<void>* begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
					delegate*<void>* end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
					int usedBytes = (int)((byte*)end - (byte*)begin);
					// Unsigned comparison of capacity - 1 against the entries used: with capacity
					// 32 and 32 entries stored (128 bytes), 31 < 32, so the block grows.
					if ((uint)(*(int*)__pexit_list_size - 1) < (uint)usedBytes >> 2)
					{
						try
						{
							uint currentBytes = (uint)(*(int*)__pexit_list_size * 4);
							// Grows by the current byte size capped at 2048 bytes, and by the
							// entry count capped at 512, so the two stay in step. 32 entries (128
							// bytes) become 64 (256 bytes); 600 entries (2400 bytes) become 1112
							// (4448 bytes).
							uint growBytes = ((currentBytes < 2048) ? currentBytes : 2048u);
							IntPtr newSize = new IntPtr((int)(currentBytes + growBytes));
							IntPtr newBlock = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), newSize);
							// end is rebuilt from the saved byte offset because ReAllocHGlobal may
							// move the block.
							end = (delegate*<void>*)((byte*)newBlock.ToPointer() + usedBytes);
							begin = (delegate*<void>*)newBlock.ToPointer();
							uint listSize = (uint)(*(int*)__pexit_list_size);
							uint growEntries = ((512 < listSize) ? 512u : listSize);
							*(int*)__pexit_list_size = (int)(listSize + growEntries);
						}
						catch (OutOfMemoryException)
						{
							// If the large growth fails, tries again for just two more entries (8
							// bytes). If that also fails, the outer catch ends the attempt with
							// nothing stored.
							IntPtr minimalSize = new IntPtr(*(int*)__pexit_list_size * 4 + 8);
							IntPtr newBlock = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), minimalSize);
							// Shifts end by the distance the block moved.
							end = (delegate*<void>*)((byte*)end + ((byte*)newBlock.ToPointer() - (byte*)begin));
							begin = (delegate*<void>*)newBlock.ToPointer();
							*(int*)__pexit_list_size = *(int*)__pexit_list_size + 2;
						}
					}
					*(int*)end = (int)func;
					// After func is stored, end advances one 4-byte entry, and both pointers are
					// saved re-encoded.
					end = (delegate*<void>*)((byte*)end + 4);
					registered = func;
					*__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
					*__ponexitend_e = (delegate*<void>*)EncodePointer(end);
				}
				catch (OutOfMemoryException)
				{
				}
			}
			finally
			{
				// Unlocking in finally releases the monitor even when a reallocation throws.
				TryUnlockAppDomainState();
			}
			if (registered != null)
			{
				return 0;
			}
		}
		return -1;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_m()
	{
		// Sets up the module exit list with a 128-byte block, enough for 32 entries of 4 bytes,
		// with begin and end equal so the list starts empty. Returns 1 only when
		// BeginAppDomainInit finds a state object; otherwise the list is left as it was and 0 is
		// returned.
		bool on = true;
		int result = 0;
		if (BeginAppDomainInit() == on)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			onExitBeginModule = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			onExitEndModule = onExitBeginModule;
			exitListSizeModule = 32u;
			result = 1;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_app_domain()
	{
		// Same setup for the app-domain list, but this method returns 1 even when no list was
		// created.
		bool on = true;
		if (BeginAppDomainInit() == on)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(d.ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		// Treats the pointer value as a metadata token in this module, resolves it to a method
		// handle and returns that method's native entry point.
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
