/*
 * Gives managed code access to native SYDAVAN index and BLOB_VALUE_COLLECTION parameter structs by
 * reading and writing unmanaged memory through pointer arithmetic at fixed byte offsets. Each
 * single-struct class holds a raw pointer, an ownership flag and an optional host. A wrapper that
 * borrows memory checks, whenever its pointer is fetched through NativeStruct, that both its own
 * pointer and its host are still live, and throws ObjectDisposedException otherwise. Array classes
 * build per-element wrappers lazily, cache them and act as their host, while view classes expose a
 * region inside another struct and take their disposed state from that host. Disposal passes
 * memory to Module1 only when the object owns it, but it always nulls the pointer, which is what
 * IsDisposed reports, so wrappers that depend on a disposed parent reject further access.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Security;


namespace Sydavan
{
    namespace Client
    {
        /// <Summary>
        /// Class for passing arrays of structs by value.
        /// </Summary>
        public  class SydavanIndexSpecArray: IArrayAccessor<SydavanIndexSpec> , IDisposeTracker
        {
            /// <summary>
            /// Decides whether FreeArray hands the block to Module1.DeleteArray; when false the
            /// memory belongs to another object and disposal only detaches this accessor from it.
            /// </summary>
            private bool _isOwned = false;
            /// <summary>
            /// Number of elements the indexer accepts: valid indexes run from 0 to _length - 1, so
            /// with the default of 0 every index is rejected.
            /// </summary>
            private int _length = 0;
            /// <summary>
            /// Start of the native element block; null doubles as the disposed flag that IsDisposed
            /// reports and that the indexer checks before anything else.
            /// </summary>
            private unsafe SYDAVAN_INDEX_SPEC* _array = null;
            /// <summary>
            /// Per-index cache of managed wrappers, parallel to _array, so repeated reads of one
            /// index return the same wrapper object instead of a new one each time.
            /// </summary>
            private SydavanIndexSpec[] _wrappers;
            
            
            /// <summary>
            /// Releases the block and tells the GC that this instance needs no finalization.
            /// </summary>
            private  void Destroy()
                
            {
                FreeArray () ;
                System.GC.SuppressFinalize (this) ;
            }
            
            
            
            /// <summary>
            /// Nulls _array whether or not the block is owned, so a borrowed block is never freed
            /// here but the accessor still reads as disposed afterwards; a second call finds the
            /// pointer null and skips the delete.
            /// </summary>
            private  unsafe void FreeArray()
                
            {
                if
                    (_isOwned)
                {
                    SYDAVAN_INDEX_SPEC* p = _array;
                    if
                        (p != null)
                    {
                        Module1.DeleteArray (p) ;
                    }
                }
                
                _array = null;
            }
            
            
            /// <summary>
            /// Disposal is read purely from the null pointer, so wrappers created by the indexer,
            /// which take this array as their host, can ask it whether their element memory is
            /// still reachable.
            /// </summary>
            unsafe bool IDisposeTracker.IsDisposed
            {
                get
                {
                    return _array == null;
                }
            }
            
            
            public  virtual unsafe SydavanIndexSpec this[int index]
            {
                get
                {
                    
                    
                    {
                        // The disposal check runs before the bounds check, so on a disposed array
                        // even a valid index produces ObjectDisposedException rather than
                        // ArgumentOutOfRangeException.
                        if
                            (_array == null)
                        {
                            
                            throw (new System.ObjectDisposedException ("ArrayOfStruct"))
                            ;
                        }
						
                        // Accepts only 0 through _length - 1; with a length of 3, index 3 or -1
                        // falls through to the ArgumentOutOfRangeException below.
                        if
                            ((index >= 0) &&
                            (index < _length))
                        {
                            SydavanIndexSpec value = _wrappers [index];
                            // A null slot means no wrapper has been built for this index yet.
                            if
                                (object.Equals (value, null))
                            {
                                // _array + index advances by whole SYDAVAN_INDEX_SPEC elements
                                // rather than bytes, so index 2 points at the third struct. The
                                // wrapper gets this array as host, and the wrapper is stored so
                                // later reads reuse it.
                                value = new SydavanIndexSpec (this, _array + index) ;
                                _wrappers [index] = value;
                            }
                            
                            return value;
                        }

                        throw (new System.ArgumentOutOfRangeException ("index"))
                        ;
                    }
                    
                }
            }
            
            /// <summary>
            /// Auto-property: its accessors only read and write their own backing value and touch
            /// no native memory.
            /// </summary>
            public  virtual byte[] AsBytes
            {
                get;

                set;
            }
            
            /// <summary>
            /// Element count fixed for the lifetime of the accessor; it is not changed by disposal.
            /// </summary>
            public  virtual int Length
            {
                get
                {
                    return _length;
                }
                
            }
            
            /// <summary>
            /// Both branches free the block. Only the explicit path, where disposing is true, also
            /// suppresses finalization.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected  virtual void Dispose(bool disposing)
            {
                if
                    (disposing)
                {
                    FreeArray () ;
                    System.GC.SuppressFinalize (this) ;
                    
                }
                else
                {
                    FreeArray () ;
                }
                
            }
            

            /// <summary>
            /// Public entry point for deterministic cleanup; it routes through the virtual overload
            /// so subclasses can extend disposal.
            /// </summary>
            public  void Dispose()
                
            {
                Dispose (true) ;
                System.GC.SuppressFinalize (this) ;
            }
            
        }
        
        /// <Summary>
        /// Class for containing single structs.
        /// </Summary>
        public partial class SydavanIndexListBase: IDisposeTracker, System.IDisposable
        {
            /// <summary>
            /// Byte size recorded for an owned allocation. SydavanIndexList.Specs reads it to work
            /// out how many trailing entries follow the fixed 104-byte part, and it is 0 for
            /// borrowed structs.
            /// </summary>
            private uint _allocatedSize;
            /// <summary>
            /// When false the pointer refers to memory owned by _host or another object, and
            /// FreeNativeStruct only detaches from it.
            /// </summary>
            private bool _ownsNativeStruct;
            /// <summary>
            /// Raw struct pointer. Null means disposed, both for IsDisposed and for the guard in
            /// NativeStruct.
            /// </summary>
            private unsafe SYDAVAN_INDEX_LIST* _nativeStruct;
            /// <summary>
            /// Object whose memory holds this struct, or null when the struct stands alone;
            /// NativeStruct refuses access once the host reports that it is disposed.
            /// </summary>
            private IDisposeTracker _host;
            
            
            /// <summary>
            /// Private teardown helper that shares the same release logic as Dispose.
            /// </summary>
            private  void Destroy()
                
            {
                FreeNativeStruct () ;
            }

            /// <summary>
            /// Only an owned struct is passed to Module1.delete with its 104-byte size and has its
            /// recorded size removed from GC memory pressure; a borrowed one is simply detached by
            /// nulling the pointer.
            /// </summary>
            private  unsafe void FreeNativeStruct()
                
            {
                if
                    (_ownsNativeStruct)
                {
                    SYDAVAN_INDEX_LIST* p = _nativeStruct;
                    if
                        (p != null)
                    {
                        Module1.delete (p, 104u) ;
                        System.GC.RemoveMemoryPressure (_allocatedSize) ;
                        // Zeroed after the pressure is removed, so GetAllocatedSize reports 0 once
                        // the buffer is gone.
                        _allocatedSize = 0u;
                    }
                }
                
                _nativeStruct = null;
            }
            
            
            /// <summary>
            /// Guarded access to the raw pointer. Header, Specs and PayloadAsKey in
            /// SydavanIndexList all take the pointer from here, so disposal of this object or of
            /// its host surfaces as ObjectDisposedException instead of a read through a null or
            /// released pointer.
            /// </summary>
            protected  unsafe SYDAVAN_INDEX_LIST* NativeStruct
            {
                get
                {
                    
                    
                    {
                        
                        if
                            (_nativeStruct == null)
                        {
                            // The exception names SydavanIndexList rather than the base type,
                            // since that is the type callers work with.
                            throw (new System.ObjectDisposedException (typeof (SydavanIndexList).Name))
                            ;
                        }
                        // The host is read into a local so the null test and the IsDisposed call
                        // use the same reference; a null host, meaning a standalone struct, skips
                        // this check.
                        IDisposeTracker tracker = _host;
                        if
                            (tracker != null &&
                            tracker.IsDisposed)
                        {
                            throw (new System.ObjectDisposedException (typeof (SydavanIndexList).Name, "Host struct has been disposed"))
                            ;
                        }
                        return _nativeStruct;
                    }
                    
                }
            }
            
            /// <summary>
            /// Lets derived classes tell whether disposal will free the memory or only detach from
            /// it.
            /// </summary>
            protected  bool OwnsNativeStruct
            {
                get
                {
                    return _ownsNativeStruct;
                }
            }
            
            
            /// <summary>
            /// True once FreeNativeStruct has run, whether or not the memory was owned; child
            /// wrappers that take this object as host see the same state.
            /// </summary>
            unsafe bool IDisposeTracker.IsDisposed
            {
                get
                {
                    return _nativeStruct == null;
                }
            }
            
            
            /// <summary>
            /// Fixed size of the native struct in bytes. It is the same 104 passed to
            /// Module1.delete and used as the offset of the trailing data in SydavanIndexList.
            /// </summary>
            protected  static int GetNativeStructSize()
            {
                return 104;
            }
            
            /// <summary>
            /// Wraps memory owned elsewhere. Ownership is false, so disposal never frees it, and
            /// the allocated size is 0, which makes Specs report no entries for a list created this
            /// way.
            /// </summary>
            internal   unsafe SydavanIndexListBase(IDisposeTracker host, SYDAVAN_INDEX_LIST* existingValue)
            {
                _nativeStruct = existingValue;
                _ownsNativeStruct = false;
                _allocatedSize = 0u;
                _host = host;
            }
            

            /// <summary>
            /// Unchecked pointer conversion. It returns null for a null wrapper or a disposed one
            /// and skips the NativeStruct guards, so Header uses it to test whether a cached
            /// wrapper is still live.
            /// </summary>
            internal   
            static unsafe SYDAVAN_INDEX_LIST* op_Implicit(SydavanIndexListBase p)
            {
                if
                    (object.Equals (p, null))
                {
                    return null;
                }
                return p._nativeStruct;
            }
            
            /// <summary>
            /// Exposes the recorded allocation size to derived classes such as SydavanIndexList,
            /// where Specs derives its entry count from it.
            /// </summary>
            internal  uint GetAllocatedSize()
            {
                return _allocatedSize;
            }
            
            /// <summary>
            /// Both branches release through FreeNativeStruct; finalization is suppressed by the
            /// public Dispose instead.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected  virtual void Dispose(bool disposing)
            {
                if
                    (disposing)
                {
                    FreeNativeStruct () ;
                    
                }
                else
                {
                    FreeNativeStruct () ;
                }
                
            }
            

            /// <summary>
            /// Disposes through the virtual overload and then suppresses finalization, so an
            /// explicitly disposed struct is not processed again by the finalizer.
            /// </summary>
            public  void Dispose()
                
            {
                Dispose (true) ;
                System.GC.SuppressFinalize (this) ;
            }
            
        }
        
        /// <Summary>
        /// SSS Index List struct
        /// </Summary>
        public partial class SydavanIndexList : SydavanIndexListBase
        {

			/// <summary>
			/// Cached header wrapper, built lazily by Header over the start of this list.
			/// </summary>
			private SydavanIndexHdr _hdr;
			private uint blobLength;
			/// <summary>
			/// Cached spec accessor. Its element count is fixed when Specs first builds it.
			/// </summary>
			private IArrayAccessor<SydavanIndexSpec> _spec;

            /// <summary>
            /// Clears the cached header wrapper so the next Header read builds a new one over the
            /// current native struct.
            /// </summary>
            private  void Init()
                
            {
                _hdr = null;
                
            }
            
            
            /// <summary>
            /// Passes extraBytes to the base constructor. The try body only resets _spec, and if it
            /// ever threw, the finally block would dispose the base so a half-built object does not
            /// keep native memory.
            /// </summary>
            public SydavanIndexList(uint extraBytes) : 
                base (extraBytes)
            {
                // Stays false only if the try body throws, which is the sole case in which the
                // finally block releases the base.
                bool three_phase_init_succeeded = false;
                try
                {
                    _spec = null;
                    three_phase_init_succeeded = true;
                }
                finally
                {
                    if
                        (!three_phase_init_succeeded)
                    {
                        base.Dispose (true) ;
                    }
                    
                }
                
            }
            
            
            /// <summary>
            /// Byte-array form; the bytes go to the base constructor, and the rollback pattern is
            /// the same as in the other constructors.
            /// </summary>
            public SydavanIndexList(byte[] copyFrom) : 
                base (copyFrom)
            {
                bool three_phase_init_succeeded = false;
                try
                {
                    _hdr = null;
                    three_phase_init_succeeded = true;
                }
                finally
                {
                    if
                        (!three_phase_init_succeeded)
                    {
                        base.Dispose (true) ;
                    }
                    
                }
                
            }
            
            
            /// <summary>
            /// Copy form: the source list goes to the base constructor, and the cached header is
            /// reset so it is rebuilt over this list's own memory rather than the source's.
            /// </summary>
            public SydavanIndexList(SydavanIndexList copyFrom) : 
                base (copyFrom)
            {
                bool three_phase_init_succeeded = false;
                try
                {
                    _hdr = null;
                    three_phase_init_succeeded = true;
                }
                finally
                {
                    if
                        (!three_phase_init_succeeded)
                    {
                        base.Dispose (true) ;
                    }
                    
                }
                
            }
            
            
            /// <summary>
            /// Default form; it only resets the cached header, with the same release on failure as
            /// the other constructors.
            /// </summary>
            public SydavanIndexList() 
            {
                bool three_phase_init_succeeded = false;
                try
                {
                    _hdr = null;
                    three_phase_init_succeeded = true;
                }
                finally
                {
                    if
                        (!three_phase_init_succeeded)
                    {
                        base.Dispose (true) ;
                    }
                    
                }
                
            }
            
            
            /// <summary>
            /// Borrowing form used by the SydavanIndexListArray indexer: the list points into the
            /// array's block and treats the array as host.
            /// </summary>
            internal unsafe SydavanIndexList(IDisposeTracker host, SYDAVAN_INDEX_LIST* existingValue) : 
                base (host, existingValue)
            {
                bool three_phase_init_succeeded = false;
                try
                {
                    _hdr = null;
                    three_phase_init_succeeded = true;
                }
                finally
                {
                    if
                        (!three_phase_init_succeeded)
                    {
                        base.Dispose (true) ;
                    }
                    
                }
                
            }
            
            
            /// <summary>
            /// Public copy of the 104-byte fixed size, matching GetNativeStructSize.
            /// </summary>
            public  static int NativeSize
            {
                get
                {
                    return 104;
                }
            }
            
            /// <summary>
            /// Builds a SydavanIndexListArray for count elements through that class's count
            /// constructor.
            /// </summary>
            public  static IArrayAccessor<SydavanIndexList> CreateArray(int count)
            {
                return new SydavanIndexListArray(count);
            }
            
            /// <summary>
            /// The header overlays offset 0 of the list. The wrapper is cached, and op_Implicit
            /// returning null, whether because none exists yet or the old one was disposed,
            /// triggers a rebuild. The new header takes this list as host.
            /// </summary>
            public  unsafe SydavanIndexHdr Header
            {
                get
                {
                    if
                        (SydavanIndexHdrBase.op_Implicit (_hdr) == null)
                    {
                        _hdr = new SydavanIndexHdr (this, (SYDAVAN_INDEX_HDR*) NativeStruct) ;
                    }
                    
                    return _hdr;
                }
            }
            
            public  unsafe IArrayAccessor<SydavanIndexSpec> Specs
            {
                get
                {
                    if
                        (_spec == null)
                    {
                        // Entries follow the 104-byte fixed part at 40 bytes each. For example,
                        // 184 allocated bytes give (184 - 104) / 40 = 2 entries, 170 gives 1 after
                        // integer division, and 104 or less gives 0; the guard keeps the unsigned
                        // subtraction from wrapping.
                        uint allocation_size = GetAllocatedSize () > 104u ? (GetAllocatedSize () - 104u) / 40u : 0u;
                        // The view borrows memory at byte offset 104 with this list as host, so it
                        // owns nothing and stops working when the list is disposed. Because it is
                        // cached, its count stays fixed from the first access.
                        _spec = new SydavanIndexSpecView (this, (SYDAVAN_INDEX_SPEC*) ((byte*) NativeStruct + 104), (int) allocation_size);
                    }
                    
                    return _spec;
                }
            }
            
            public  unsafe SydavanObjKey PayloadAsKey
            {
                get
                {
                    // Reads the same trailing region at offset 104 that Specs uses, but as a key
                    // rather than as spec entries, so the two overlay the same bytes. A new
                    // wrapper is built on every read.
                    return new SydavanObjKey (this, (SYDAVAN_OBJKEY*) ((byte*) NativeStruct + 104)) ;
                }
            }
            
        }
        
        /// <Summary>
        /// Class for passing arrays of structs by value.
        /// </Summary>
        public partial class SydavanIndexListArray: IArrayAccessor<SydavanIndexList> , IDisposeTracker
        {
            /// <summary>
            /// Decides whether FreeArray passes the block of lists to Module1.DeleteArray or only
            /// detaches from it.
            /// </summary>
            private bool _isOwned = false;
            /// <summary>
            /// Upper bound for the indexer; index _length itself is already out of range.
            /// </summary>
            private int _length = 0;
            /// <summary>
            /// Contiguous block of SYDAVAN_INDEX_LIST structs. Null marks the array as disposed for
            /// itself and for every element wrapper that uses it as host.
            /// </summary>
            private unsafe SYDAVAN_INDEX_LIST* _array = null;
            /// <summary>
            /// Caches one SydavanIndexList wrapper per index so callers keep getting the same
            /// wrapper and its cached Header and Specs.
            /// </summary>
            private SydavanIndexList[] _wrappers;
            
            
            /// <summary>
            /// Releases the block and suppresses finalization in one step.
            /// </summary>
            private  void Destroy()
                
            {
                FreeArray () ;
                System.GC.SuppressFinalize (this) ;
            }
            
            
            
            /// <summary>
            /// A null pointer skips the delete, and the field is cleared even for a borrowed block,
            /// so repeated calls are harmless.
            /// </summary>
            private  unsafe void FreeArray()
                
            {
                if
                    (_isOwned)
                {
                    SYDAVAN_INDEX_LIST* p = _array;
                    if
                        (p != null)
                    {
                        Module1.DeleteArray (p) ;
                    }
                }
                
                _array = null;
            }
            
            
            /// <summary>
            /// Element wrappers call this through their host reference, so one null pointer here
            /// invalidates all of them at once.
            /// </summary>
            unsafe bool IDisposeTracker.IsDisposed
            {
                get
                {
                    return _array == null;
                }
            }
            
            
            public  virtual unsafe SydavanIndexList this[int index]
            {
                get
                {
                    
                    
                    {
                        // Checked first, so a disposed array reports disposal even for an index
                        // that would otherwise be out of range.
                        if
                            (_array == null)
                        {
                            
                            throw (new System.ObjectDisposedException ("ArrayOfStruct"))
                            ;
                        }
						
                        // Bounds are 0 inclusive to _length exclusive.
                        if
                            ((index >= 0) &&
                            (index < _length))
                        {
                            SydavanIndexList value = _wrappers [index];
                            if
                                (object.Equals (value, null))
                            {
                                // Each element is a borrowed SydavanIndexList with this array as
                                // host, so after the array is disposed its NativeStruct throws
                                // with the host-disposed message. Its allocated size is 0, so its
                                // Specs view is empty.
                                value = new SydavanIndexList (this, _array + index) ;
                                _wrappers [index] = value;
                            }
                            
                            return value;
                        }

                        throw (new System.ArgumentOutOfRangeException ("index"))
                        ;
                    }
                    
                }
            }
            
            /// <summary>
            /// Auto-property holding its own byte array, separate from the native block.
            /// </summary>
            public  virtual byte[] AsBytes
            {
                get;

                set;
            }
            
            /// <summary>
            /// Element count given at construction.
            /// </summary>
            public  virtual int Length
            {
                get
                {
                    return _length;
                }
                
            }
            
            /// <summary>
            /// Frees the block on both paths; only explicit disposal also suppresses finalization.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected  virtual void Dispose(bool disposing)
            {
                if
                    (disposing)
                {
                    FreeArray () ;
                    System.GC.SuppressFinalize (this) ;
                    
                }
                else
                {
                    FreeArray () ;
                }
                
            }
            

            /// <summary>
            /// Explicit disposal entry point; it goes through the virtual overload.
            /// </summary>
            public  void Dispose()
                
            {
                Dispose (true) ;
                System.GC.SuppressFinalize (this) ;
            }
            
        }
        
        /// <Summary>
        /// Array accessor for a non-free array exposed via another class.
        /// </Summary>
        public  class SydavanIndexSpecView: IArrayAccessor<SydavanIndexSpec> , IDisposeTracker
        {
            /// <summary>
            /// Owner of the memory. The view has no disposed state of its own and reports whatever
            /// the host reports.
            /// </summary>
            private IDisposeTracker _host;
            private int _length = 0;
            /// <summary>
            /// Borrowed start of the spec entries inside the host's struct; this class never frees
            /// or clears it.
            /// </summary>
            private unsafe SYDAVAN_INDEX_SPEC* _array = null;
            /// <summary>
            /// Sized to the element count at construction, so each index has a slot for its lazily
            /// built wrapper.
            /// </summary>
            private SydavanIndexSpec[] _wrappers;
            
            
            /// <summary>
            /// Empty because the view owns no memory.
            /// </summary>
            private  void Destroy()
                
            {
            }
            
            
            /// <summary>
            /// Rejects a null host or pointer up front, because later accesses dereference both. A
            /// negative length makes the wrapper cache allocation throw OverflowException.
            /// </summary>
            internal   unsafe SydavanIndexSpecView(IDisposeTracker host, SYDAVAN_INDEX_SPEC* a, int length)
            {
                
                if
                    (host == null)
                {
                    throw (new System.ArgumentNullException ("host"))
                    ;
                }
                
                if
                    (a == null)
                {
                    throw (new System.ArgumentNullException ("array"))
                    ;
                }
                
                _host = host;
                _array = a;
                _length = length;
                _wrappers = new SydavanIndexSpec[length];
            }
            
            
            /// <summary>
            /// Treats a missing host as disposed and otherwise forwards the host's state, so
            /// elements wrapped by this view fail once the owning list is released.
            /// </summary>
            bool IDisposeTracker.IsDisposed
            {
                get
                {
                    IDisposeTracker tracker = _host;
                    if
                        (tracker == null)
                    {
                        return true;
                    }
                    return tracker.IsDisposed;
                }
            }
            
            
            public  virtual unsafe SydavanIndexSpec this[int index]
            {
                get
                {
                    
                    
                    {
                        
                        // Consults the host rather than a local pointer, since _array is never
                        // cleared by this class.
                        if
                            (_host.IsDisposed)
                        {
                            throw (new System.ObjectDisposedException (_host.GetType ().FullName))
                            ;
                        }
						
                        // Valid indexes run from 0 to _length - 1; for a list whose Specs count is
                        // 2, index 2 is rejected.
                        if
                            ((index >= 0) &&
                            (index < _length))
                        {
                            SydavanIndexSpec value = _wrappers [index];
                            if
                                (object.Equals (value, null))
                            {
                                // Elements are wrapped with the view as their host, and the view's
                                // IsDisposed follows the list that owns the memory.
                                value = new SydavanIndexSpec (this, _array + index) ;
                                _wrappers [index] = value;
                            }
                            
                            return value;
                        }

                        throw (new System.ArgumentOutOfRangeException ())
                        ;
                    }
                    
                }
            }
            
            /// <summary>
            /// Auto-property that stores its own value; it does not reflect the viewed native
            /// entries.
            /// </summary>
            public  virtual byte[] AsBytes
            {
                get;

                set;
            }
            
            public  virtual int Length
            {
                get
                {
                    return _length;
                }
                
            }
            
            /// <summary>
            /// Nothing to release: the memory stays with the host, and disposing the view leaves it
            /// usable because IsDisposed still follows the host.
            /// </summary>
            protected  virtual void Dispose(bool disposing)
            {
            }
            

            /// <summary>
            /// Kept for the IDisposable pattern; the overload it calls does nothing for a view.
            /// </summary>
            public  void Dispose()
                
            {
                Dispose (true) ;
                System.GC.SuppressFinalize (this) ;
            }
            
        }
        
        /// <Summary>
        /// Class for containing single structs.
        /// </Summary>
        public partial class PropSpecParamsBase: IDisposeTracker, System.IDisposable
        {
            /// <summary>
            /// Recorded owned-allocation size, returned to the GC as memory pressure when the
            /// struct is freed.
            /// </summary>
            private uint _allocatedSize;
            /// <summary>
            /// False for structs borrowed from a parameters block or an array, in which case
            /// disposal never frees the memory.
            /// </summary>
            private bool _ownsNativeStruct;
            /// <summary>
            /// Raw pointer to the 16-byte property-spec block; null means disposed.
            /// </summary>
            private unsafe BLOB_VALUE_COLLECTION_params_prop_spec_params* _nativeStruct;
            /// <summary>
            /// Parent whose disposal makes NativeStruct throw, or null for a standalone struct.
            /// </summary>
            private IDisposeTracker _host;
            
            
            /// <summary>
            /// Private teardown helper that shares the same release logic as Dispose.
            /// </summary>
            private  void Destroy()
                
            {
                FreeNativeStruct () ;
            }

            /// <summary>
            /// Owned memory goes to Module1.delete with the 16-byte size. The pointer is cleared
            /// either way, so IsDisposed turns true even for a borrowed struct.
            /// </summary>
            private  unsafe void FreeNativeStruct()
                
            {
                if
                    (_ownsNativeStruct)
                {
                    BLOB_VALUE_COLLECTION_params_prop_spec_params* p = _nativeStruct;
                    if
                        (p != null)
                    {
                        Module1.delete (p, 16u) ;
                        System.GC.RemoveMemoryPressure (_allocatedSize) ;
                        _allocatedSize = 0u;
                    }
                }
                
                _nativeStruct = null;
            }
            
            
            /// <summary>
            /// Every use of the raw pointer in the derived class goes through this guard, which
            /// throws if this struct or its host is disposed.
            /// </summary>
            protected  unsafe BLOB_VALUE_COLLECTION_params_prop_spec_params* NativeStruct
            {
                get
                {
                    
                    
                    {
                        
                        if
                            (_nativeStruct == null)
                        {
                            throw (new System.ObjectDisposedException (typeof (BlobValueCollection_Params_PropSpecParams).Name))
                            ;
                        }
                        // A null host means the struct stands alone, so only its own pointer is
                        // checked.
                        IDisposeTracker tracker = _host;
                        if
                            (tracker != null &&
                            tracker.IsDisposed)
                        {
                            throw (new System.ObjectDisposedException (typeof (BlobValueCollection_Params_PropSpecParams).Name, "Host struct has been disposed"))
                            ;
                        }
                        return _nativeStruct;
                    }
                    
                }
            }
            
            /// <summary>
            /// Tells derived classes whether disposal frees the memory or just detaches from it.
            /// </summary>
            protected  bool OwnsNativeStruct
            {
                get
                {
                    return _ownsNativeStruct;
                }
            }
            
            
            /// <summary>
            /// Reported to child accessors such as HashedPropertySlotArray, which check it before
            /// each read or write.
            /// </summary>
            unsafe bool IDisposeTracker.IsDisposed
            {
                get
                {
                    return _nativeStruct == null;
                }
            }
            
            
            /// <summary>
            /// 16 bytes, matching the size passed to Module1.delete and the eight two-byte slots
            /// exposed by hashed_property_slots.
            /// </summary>
            protected  static int GetNativeStructSize()
            {
                return 16;
            }
            
            /// <summary>
            /// Borrowing constructor: nothing is freed on disposal and no memory pressure is
            /// recorded.
            /// </summary>
            internal   unsafe PropSpecParamsBase(IDisposeTracker host, BLOB_VALUE_COLLECTION_params_prop_spec_params* existingValue)
            {
                _nativeStruct = existingValue;
                _ownsNativeStruct = false;
                _allocatedSize = 0u;
                _host = host;
            }
            

            /// <summary>
            /// Returns the pointer without the disposal guards, or null for a null or disposed
            /// wrapper; BlobValueCollection_Params uses this to decide whether to rebuild its
            /// cached child.
            /// </summary>
            internal   
            static unsafe BLOB_VALUE_COLLECTION_params_prop_spec_params* op_Implicit(PropSpecParamsBase p)
            {
                if
                    (object.Equals (p, null))
                {
                    return null;
                }
                return p._nativeStruct;
            }
            
            /// <summary>
            /// Both paths release through FreeNativeStruct; the public Dispose suppresses
            /// finalization.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected  virtual void Dispose(bool disposing)
            {
                if
                    (disposing)
                {
                    FreeNativeStruct () ;
                    
                }
                else
                {
                    FreeNativeStruct () ;
                }
                
            }
            

            /// <summary>
            /// Disposes through the virtual overload, then suppresses finalization.
            /// </summary>
            public  void Dispose()
                
            {
                Dispose (true) ;
                System.GC.SuppressFinalize (this) ;
            }
            
        }
        
        public partial class BlobValueCollection_Params_PropSpecParams : PropSpecParamsBase
        {

			/// <summary>
			/// Empty: this class caches no child wrappers that would need resetting.
			/// </summary>
			private void Init()
                
            {
            }
            
            /// <summary>
            /// Passes the bytes straight to the base constructor; with no extra fields to set,
            /// there is no rollback block here.
            /// </summary>
            public BlobValueCollection_Params_PropSpecParams(byte[] copyFrom) : 
                base (copyFrom)
            {
            }
            
            /// <summary>
            /// Copy form that leaves all work to the base constructor.
            /// </summary>
            public BlobValueCollection_Params_PropSpecParams(BlobValueCollection_Params_PropSpecParams copyFrom) : 
                base (copyFrom)
            {
            }
            
            /// <summary>
            /// Default form that relies entirely on the base's parameterless constructor.
            /// </summary>
            public BlobValueCollection_Params_PropSpecParams() 
            {
            }
            
            /// <summary>
            /// Borrowing form used by BlobValueCollection_Params.prop_spec_params and by the
            /// PropSpecParamsArray indexer.
            /// </summary>
            internal unsafe BlobValueCollection_Params_PropSpecParams(IDisposeTracker host, BLOB_VALUE_COLLECTION_params_prop_spec_params* existingValue) : 
                base (host, existingValue)
            {
            }
            
            /// <summary>
            /// Public copy of the 16-byte size from GetNativeStructSize.
            /// </summary>
            public  static int NativeSize
            {
                get
                {
                    return 16;
                }
            }
            
            /// <summary>
            /// Creates a PropSpecParamsArray of count elements through that class's count
            /// constructor.
            /// </summary>
            public  static IArrayAccessor<BlobValueCollection_Params_PropSpecParams> CreateArray(int count)
            {
                return new PropSpecParamsArray(count);
            }
            
            /// <summary>
            /// Reinterprets the whole 16-byte struct as 8 ushort slots (8 × 2 = 16 bytes) starting
            /// at offset 0. A new accessor with this struct as host is built on every read, and
            /// writes through it land directly in native memory.
            /// </summary>
            public  unsafe IArrayAccessor<ushort> hashed_property_slots
            {
                get
                {
                    return new HashedPropertySlotArray (this, (ushort*) NativeStruct, 8) ;
                }
            }
            
        }
        
        public partial class PropSpecParamsArray: IArrayAccessor<BlobValueCollection_Params_PropSpecParams> , IDisposeTracker
        {
            /// <summary>
            /// Controls whether FreeArray deletes the block or only forgets it.
            /// </summary>
            private bool _isOwned = false;
            /// <summary>
            /// Count of 16-byte elements; valid indexes are 0 to _length - 1.
            /// </summary>
            private int _length = 0;
            /// <summary>
            /// Start of the element block. Null marks this array, and every element wrapper hosted
            /// by it, as disposed.
            /// </summary>
            private unsafe BLOB_VALUE_COLLECTION_params_prop_spec_params* _array = null;
            /// <summary>
            /// One cached wrapper per index, built on first access.
            /// </summary>
            private BlobValueCollection_Params_PropSpecParams[] _wrappers;
            
            
            /// <summary>
            /// Releases the block and suppresses finalization.
            /// </summary>
            private  void Destroy()
                
            {
                FreeArray () ;
                System.GC.SuppressFinalize (this) ;
            }
            
            
            
            /// <summary>
            /// The pointer is cleared even when not owned, so disposal always invalidates element
            /// wrappers.
            /// </summary>
            private  unsafe void FreeArray()
                
            {
                if
                    (_isOwned)
                {
                    BLOB_VALUE_COLLECTION_params_prop_spec_params* p = _array;
                    if
                        (p != null)
                    {
                        Module1.DeleteArray (p) ;
                    }
                }
                
                _array = null;
            }
            
            
            /// <summary>
            /// Element wrappers consult this through their host reference before each pointer
            /// access.
            /// </summary>
            unsafe bool IDisposeTracker.IsDisposed
            {
                get
                {
                    return _array == null;
                }
            }
            
            
            public  virtual unsafe BlobValueCollection_Params_PropSpecParams this[int index]
            {
                get
                {
                    
                    
                    {
                        // A disposed array throws before the index is examined.
                        if
                            (_array == null)
                        {
                            
                            throw (new System.ObjectDisposedException ("ArrayOfStruct"))
                            ;
                        }
						
                        // Indexes from 0 to _length - 1 are served; anything else throws below.
                        if
                            ((index >= 0) &&
                            (index < _length))
                        {
                            BlobValueCollection_Params_PropSpecParams value = _wrappers [index];
                            if
                                (object.Equals (value, null))
                            {
                                // _array + index steps by the struct size, so index 1 addresses
                                // the element 16 bytes after the start. The element borrows that
                                // memory with this array as host.
                                value = new BlobValueCollection_Params_PropSpecParams (this, _array + index) ;
                                _wrappers [index] = value;
                            }
                            
                            return value;
                        }

                        throw (new System.ArgumentOutOfRangeException ("index"))
                        ;
                    }
                    
                }
            }
            
            /// <summary>
            /// Auto-property with its own storage; it is unrelated to the native block.
            /// </summary>
            public  virtual byte[] AsBytes
            {
                get;

                set;
            }
            
            /// <summary>
            /// Element count set at construction.
            /// </summary>
            public  virtual int Length
            {
                get
                {
                    return _length;
                }
                
            }
            
            /// <summary>
            /// Frees on both paths; only explicit disposal suppresses finalization.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected  virtual void Dispose(bool disposing)
            {
                if
                    (disposing)
                {
                    FreeArray () ;
                    System.GC.SuppressFinalize (this) ;
                    
                }
                else
                {
                    FreeArray () ;
                }
                
            }
            

            /// <summary>
            /// Explicit disposal routed through the virtual overload.
            /// </summary>
            public  void Dispose()
                
            {
                Dispose (true) ;
                System.GC.SuppressFinalize (this) ;
            }
            
        }
        
        /// <Summary>
        /// Array accessor for a non-free array exposed via another class.
        /// </Summary>
        public partial class HashedPropertySlotArray: IArrayAccessor<ushort>
        {
            /// <summary>
            /// Struct that owns the slots; each access checks it first.
            /// </summary>
            private IDisposeTracker _host;
            /// <summary>
            /// Slot count supplied by the creator, 8 when built by hashed_property_slots.
            /// </summary>
            private int _length = 0;
            /// <summary>
            /// Borrowed pointer to the first ushort; this class never frees it.
            /// </summary>
            private unsafe ushort* _array = null;
            
            
            /// <summary>
            /// Null host or pointer is rejected at construction, since both are used without
            /// further null checks later.
            /// </summary>
            internal   unsafe HashedPropertySlotArray(IDisposeTracker host, ushort* a, int length)
            {
                
                if
                    (host == null)
                {
                    throw (new System.ArgumentNullException ("host"))
                    ;
                }
                
                if
                    (a == null)
                {
                    throw (new System.ArgumentNullException ("array"))
                    ;
                }
                
                _host = host;
                _array = a;
                _length = length;
            }
            
            /// <summary>
            /// Reads and writes go straight to native memory with no cached copy. Each access
            /// checks the host first and then the bounds 0 to _length - 1, so with 8 slots index 8
            /// throws.
            /// </summary>
            public  virtual unsafe ushort this[int index]
            {
                get
                {
                    if
                        (_host.IsDisposed)
                    {
                        throw (new System.ObjectDisposedException (_host.GetType ().FullName))
                        ;
                    }

                    if
                        ((index >= 0) &&
                        (index < _length))
                    {
                        return *(_array + index);
                    }

                    throw (new System.ArgumentOutOfRangeException ())
                    ;
                }
                
                // Same checks in the same order as the getter, so a write for a disposed host
                // never touches memory.
                set 
                {
                    if
                        (_host.IsDisposed)
                    {
                        throw (new System.ObjectDisposedException (_host.GetType ().FullName))
                        ;
                    }

                    if
                        ((index >= 0) &&
                        (index < _length))
                    {
                        *(_array + index) = value;
                    }
                    else
                    {
                        throw (new System.ArgumentOutOfRangeException ())
                        ;
                    }
                }
            }
            
            /// <summary>
            /// Slot count given at construction; it does not change.
            /// </summary>
            public  virtual int Length
            {
                get
                {
                    return _length;
                }
                
            }
            
        }
        
        /// <Summary>
        /// Class for containing single structs.
        /// </Summary>
        public partial class QuerySpecParamsBase: IDisposeTracker, System.IDisposable
        {
            /// <summary>
            /// Recorded owned-allocation size, returned to the GC as memory pressure on release.
            /// </summary>
            private uint _allocatedSize;
            /// <summary>
            /// False for borrowed structs, which disposal detaches from without freeing.
            /// </summary>
            private bool _ownsNativeStruct;
            /// <summary>
            /// Pointer to the 6-byte query-spec block; null means disposed.
            /// </summary>
            private unsafe BLOB_VALUE_COLLECTION_params_query_spec_params* _nativeStruct;
            /// <summary>
            /// Parent checked by NativeStruct before each pointer use, or null for a standalone
            /// struct.
            /// </summary>
            private IDisposeTracker _host;
            
            
            /// <summary>
            /// Private teardown helper that shares the same release logic as Dispose.
            /// </summary>
            private  void Destroy()
                
            {
                FreeNativeStruct () ;
            }

            /// <summary>
            /// Owned memory is deleted with the 6-byte size and its pressure removed; the pointer
            /// is cleared in every case.
            /// </summary>
            private  unsafe void FreeNativeStruct()
                
            {
                if
                    (_ownsNativeStruct)
                {
                    BLOB_VALUE_COLLECTION_params_query_spec_params* p = _nativeStruct;
                    if
                        (p != null)
                    {
                        Module1.delete (p, 6u) ;
                        System.GC.RemoveMemoryPressure (_allocatedSize) ;
                        _allocatedSize = 0u;
                    }
                }
                
                _nativeStruct = null;
            }
            
            
            /// <summary>
            /// All three field properties in the derived class read the pointer through this guard,
            /// which throws if this struct or its host is disposed.
            /// </summary>
            protected  unsafe BLOB_VALUE_COLLECTION_params_query_spec_params* NativeStruct
            {
                get
                {
                    
                    
                    {
                        
                        if
                            (_nativeStruct == null)
                        {
                            throw (new System.ObjectDisposedException (typeof (BlobValueCollection_Params_QuerySpecParams).Name))
                            ;
                        }
                        // A null host skips the host check and leaves only the own-pointer test.
                        IDisposeTracker tracker = _host;
                        if
                            (tracker != null &&
                            tracker.IsDisposed)
                        {
                            throw (new System.ObjectDisposedException (typeof (BlobValueCollection_Params_QuerySpecParams).Name, "Host struct has been disposed"))
                            ;
                        }
                        return _nativeStruct;
                    }
                    
                }
            }
            
            /// <summary>
            /// Lets derived classes see whether disposal frees or only detaches.
            /// </summary>
            protected  bool OwnsNativeStruct
            {
                get
                {
                    return _ownsNativeStruct;
                }
            }
            
            
            /// <summary>
            /// Null pointer means disposed, regardless of ownership.
            /// </summary>
            unsafe bool IDisposeTracker.IsDisposed
            {
                get
                {
                    return _nativeStruct == null;
                }
            }
            
            
            /// <summary>
            /// 6 bytes, the three two-byte fields at offsets 0, 2 and 4.
            /// </summary>
            protected  static int GetNativeStructSize()
            {
                return 6;
            }
            
            /// <summary>
            /// Borrowing constructor: no ownership and no memory pressure recorded.
            /// </summary>
            internal   unsafe QuerySpecParamsBase(IDisposeTracker host, BLOB_VALUE_COLLECTION_params_query_spec_params* existingValue)
            {
                _nativeStruct = existingValue;
                _ownsNativeStruct = false;
                _allocatedSize = 0u;
                _host = host;
            }
            

            /// <summary>
            /// Unguarded pointer or null, used by BlobValueCollection_Params to decide whether its
            /// cached child is still live.
            /// </summary>
            internal   
            static unsafe BLOB_VALUE_COLLECTION_params_query_spec_params* op_Implicit(QuerySpecParamsBase p)
            {
                if
                    (object.Equals (p, null))
                {
                    return null;
                }
                return p._nativeStruct;
            }
            
            /// <summary>
            /// Both paths release through FreeNativeStruct.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected  virtual void Dispose(bool disposing)
            {
                if
                    (disposing)
                {
                    FreeNativeStruct () ;
                    
                }
                else
                {
                    FreeNativeStruct () ;
                }
                
            }
            

            /// <summary>
            /// Disposes through the virtual overload and suppresses finalization.
            /// </summary>
            public  void Dispose()
                
            {
                Dispose (true) ;
                System.GC.SuppressFinalize (this) ;
            }
            
        }
        
        public partial class BlobValueCollection_Params_QuerySpecParams : QuerySpecParamsBase
        {

			/// <summary>
			/// Empty: there are no cached children to reset.
			/// </summary>
			private void Init()
                
            {
            }
            
            /// <summary>
            /// Delegates entirely to the base constructor for the bytes.
            /// </summary>
            public BlobValueCollection_Params_QuerySpecParams(byte[] copyFrom) : 
                base (copyFrom)
            {
            }
            
            /// <summary>
            /// Copy form that delegates entirely to the base constructor.
            /// </summary>
            public BlobValueCollection_Params_QuerySpecParams(BlobValueCollection_Params_QuerySpecParams copyFrom) : 
                base (copyFrom)
            {
            }
            
            /// <summary>
            /// Default form relying on the base's parameterless constructor.
            /// </summary>
            public BlobValueCollection_Params_QuerySpecParams() 
            {
            }
            
            /// <summary>
            /// Borrowing form used by query_spec_params and by the QuerySpecParamsArray indexer.
            /// </summary>
            internal unsafe BlobValueCollection_Params_QuerySpecParams(IDisposeTracker host, BLOB_VALUE_COLLECTION_params_query_spec_params* existingValue) : 
                base (host, existingValue)
            {
            }
            
            /// <summary>
            /// Public copy of the 6-byte size.
            /// </summary>
            public  static int NativeSize
            {
                get
                {
                    return 6;
                }
            }
            
            /// <summary>
            /// Creates a QuerySpecParamsArray of count elements.
            /// </summary>
            public  static IArrayAccessor<BlobValueCollection_Params_QuerySpecParams> CreateArray(int count)
            {
                return new QuerySpecParamsArray(count);
            }
            
            /// <summary>
            /// Three ushort fields are packed at byte offsets 0, 2 and 4, filling exactly the 6
            /// bytes given by NativeSize; this one is at offset 0. Each access goes through
            /// NativeStruct, so it throws once this struct or its host is disposed.
            /// </summary>
            public  unsafe ushort hashtable_filter
            {
                get
                {
                    return *((ushort*) NativeStruct);
                }
                
                set 
                {
                    *((ushort*) NativeStruct) = value;
                }
            }
            
            /// <summary>
            /// Second field, at byte offset 2.
            /// </summary>
            public  unsafe ushort expression_query
            {
                get
                {
                    return *((ushort*) ((byte*) NativeStruct + 2));
                }
                
                set 
                {
                    *((ushort*) ((byte*) NativeStruct + 2)) = value;
                }
            }
            
            /// <summary>
            /// Third field, at byte offset 4, which covers the last two of the six bytes.
            /// </summary>
            public  unsafe ushort merge_operations
            {
                get
                {
                    return *((ushort*) ((byte*) NativeStruct + 4));
                }
                
                set 
                {
                    *((ushort*) ((byte*) NativeStruct + 4)) = value;
                }
            }
            
        }
        
        public partial class QuerySpecParamsArray: IArrayAccessor<BlobValueCollection_Params_QuerySpecParams> , IDisposeTracker
        {
            /// <summary>
            /// Decides whether FreeArray deletes the block of 6-byte elements.
            /// </summary>
            private bool _isOwned = false;
            /// <summary>
            /// Valid indexes are 0 to _length - 1.
            /// </summary>
            private int _length = 0;
            /// <summary>
            /// Start of the element block; null marks the array and its hosted element wrappers as
            /// disposed.
            /// </summary>
            private unsafe BLOB_VALUE_COLLECTION_params_query_spec_params* _array = null;
            /// <summary>
            /// Lazily filled cache with one wrapper per index.
            /// </summary>
            private BlobValueCollection_Params_QuerySpecParams[] _wrappers;
            
            
            /// <summary>
            /// Releases the block and suppresses finalization.
            /// </summary>
            private  void Destroy()
                
            {
                FreeArray () ;
                System.GC.SuppressFinalize (this) ;
            }
            
            
            
            /// <summary>
            /// Clears the pointer whether or not it was owned, so a repeated call finds null and
            /// does nothing.
            /// </summary>
            private  unsafe void FreeArray()
                
            {
                if
                    (_isOwned)
                {
                    BLOB_VALUE_COLLECTION_params_query_spec_params* p = _array;
                    if
                        (p != null)
                    {
                        Module1.DeleteArray (p) ;
                    }
                }
                
                _array = null;
            }
            
            
            /// <summary>
            /// Read by element wrappers through their host reference.
            /// </summary>
            unsafe bool IDisposeTracker.IsDisposed
            {
                get
                {
                    return _array == null;
                }
            }
            
            
            public  virtual unsafe BlobValueCollection_Params_QuerySpecParams this[int index]
            {
                get
                {
                    
                    
                    {
                        // Disposal is reported before bounds are checked.
                        if
                            (_array == null)
                        {
                            
                            throw (new System.ObjectDisposedException ("ArrayOfStruct"))
                            ;
                        }
						
                        // Rejects indexes outside 0 to _length - 1 by falling through to the
                        // throw.
                        if
                            ((index >= 0) &&
                            (index < _length))
                        {
                            BlobValueCollection_Params_QuerySpecParams value = _wrappers [index];
                            if
                                (object.Equals (value, null))
                            {
                                // Pointer arithmetic steps by the 6-byte element size, so index 2
                                // addresses byte 12 of the block, and the element borrows it with
                                // this array as host.
                                value = new BlobValueCollection_Params_QuerySpecParams (this, _array + index) ;
                                _wrappers [index] = value;
                            }
                            
                            return value;
                        }

                        throw (new System.ArgumentOutOfRangeException ("index"))
                        ;
                    }
                    
                }
            }
            
            /// <summary>
            /// Auto-property with its own storage, separate from the native elements.
            /// </summary>
            public  virtual byte[] AsBytes
            {
                get;

                set;
            }
            
            /// <summary>
            /// Element count set at construction.
            /// </summary>
            public  virtual int Length
            {
                get
                {
                    return _length;
                }
                
            }
            
            /// <summary>
            /// Frees on both paths; only explicit disposal suppresses finalization.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected  virtual void Dispose(bool disposing)
            {
                if
                    (disposing)
                {
                    FreeArray () ;
                    System.GC.SuppressFinalize (this) ;
                    
                }
                else
                {
                    FreeArray () ;
                }
                
            }
            

            /// <summary>
            /// Explicit disposal through the virtual overload.
            /// </summary>
            public  void Dispose()
                
            {
                Dispose (true) ;
                System.GC.SuppressFinalize (this) ;
            }
            
        }
        
        /// <Summary>
        /// Class for containing single structs.
        /// </Summary>
        public partial class BlobValueCollectionParamsBase: IDisposeTracker, System.IDisposable
        {
            /// <summary>
            /// Recorded owned-allocation size, removed from GC memory pressure when the struct is
            /// freed.
            /// </summary>
            private uint _allocatedSize;
            /// <summary>
            /// False when the block is borrowed, so disposal only detaches.
            /// </summary>
            private bool _ownsNativeStruct;
            /// <summary>
            /// Pointer to the 16-byte parameters block that both child views are laid over; null
            /// means disposed.
            /// </summary>
            private unsafe BLOB_VALUE_COLLECTION_params* _nativeStruct;
            /// <summary>
            /// Parent whose disposal makes NativeStruct throw, or null for a standalone block.
            /// </summary>
            private IDisposeTracker _host;
            
            
            /// <summary>
            /// Private teardown helper that shares the same release logic as Dispose.
            /// </summary>
            private  void Destroy()
                
            {
                FreeNativeStruct () ;
            }

            /// <summary>
            /// Owned memory is deleted with the 16-byte size; the pointer is cleared in every case,
            /// which invalidates both child views.
            /// </summary>
            private  unsafe void FreeNativeStruct()
                
            {
                if
                    (_ownsNativeStruct)
                {
                    BLOB_VALUE_COLLECTION_params* p = _nativeStruct;
                    if
                        (p != null)
                    {
                        Module1.delete (p, 16u) ;
                        System.GC.RemoveMemoryPressure (_allocatedSize) ;
                        _allocatedSize = 0u;
                    }
                }
                
                _nativeStruct = null;
            }
            
            
            /// <summary>
            /// Both child-view properties in the derived class take the pointer through this guard.
            /// </summary>
            protected  unsafe BLOB_VALUE_COLLECTION_params* NativeStruct
            {
                get
                {
                    
                    
                    {
                        
                        if
                            (_nativeStruct == null)
                        {
                            throw (new System.ObjectDisposedException (typeof (BlobValueCollection_Params).Name))
                            ;
                        }
                        // The host is cached locally for a consistent null test and disposal
                        // check; a null host skips the check.
                        IDisposeTracker tracker = _host;
                        if
                            (tracker != null &&
                            tracker.IsDisposed)
                        {
                            throw (new System.ObjectDisposedException (typeof (BlobValueCollection_Params).Name, "Host struct has been disposed"))
                            ;
                        }
                        return _nativeStruct;
                    }
                    
                }
            }
            
            /// <summary>
            /// Tells derived classes whether disposal frees the block.
            /// </summary>
            protected  bool OwnsNativeStruct
            {
                get
                {
                    return _ownsNativeStruct;
                }
            }
            
            
            /// <summary>
            /// The two child views take this object as host, so they read this value to decide
            /// whether they are still usable.
            /// </summary>
            unsafe bool IDisposeTracker.IsDisposed
            {
                get
                {
                    return _nativeStruct == null;
                }
            }
            
            
            /// <summary>
            /// 16 bytes, matching the size passed to Module1.delete.
            /// </summary>
            protected  static int GetNativeStructSize()
            {
                return 16;
            }
            
            /// <summary>
            /// Borrowing constructor: the memory is never freed here and no pressure is recorded.
            /// </summary>
            internal   unsafe BlobValueCollectionParamsBase(IDisposeTracker host, BLOB_VALUE_COLLECTION_params* existingValue)
            {
                _nativeStruct = existingValue;
                _ownsNativeStruct = false;
                _allocatedSize = 0u;
                _host = host;
            }
            

            /// <summary>
            /// Unguarded pointer or null for a null or disposed wrapper.
            /// </summary>
            internal   
            static unsafe BLOB_VALUE_COLLECTION_params* op_Implicit(BlobValueCollectionParamsBase p)
            {
                if
                    (object.Equals (p, null))
                {
                    return null;
                }
                return p._nativeStruct;
            }
            
            /// <summary>
            /// Both paths release through FreeNativeStruct.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected  virtual void Dispose(bool disposing)
            {
                if
                    (disposing)
                {
                    FreeNativeStruct () ;
                    
                }
                else
                {
                    FreeNativeStruct () ;
                }
                
            }
            

            /// <summary>
            /// Disposes through the virtual overload and suppresses finalization.
            /// </summary>
            public  void Dispose()
                
            {
                Dispose (true) ;
                System.GC.SuppressFinalize (this) ;
            }
            
        }
        
		public partial class BlobValueCollection_Params: BlobValueCollectionParamsBase
        {
		
			/// <summary>
			/// Cached view over the start of this block, rebuilt by prop_spec_params when missing
			/// or disposed.
			/// </summary>
			private BlobValueCollection_Params_PropSpecParams _prop_spec_params;
			/// <summary>
			/// Cached view over the start of this block, rebuilt by query_spec_params when missing
			/// or disposed.
			/// </summary>
			private BlobValueCollection_Params_QuerySpecParams _query_spec_params;

			/// <summary>
			/// Drops both cached child views so the next property reads rebuild them over the
			/// current pointer.
			/// </summary>
			private  void Init()
                
            {
                _prop_spec_params = null;
				_query_spec_params = null;
				
            }
            
            /// <summary>
            /// The bytes go to the base constructor. If resetting the cached views ever threw, the
            /// finally block would release the base before the exception propagated.
            /// </summary>
            public BlobValueCollection_Params(byte[] copyFrom) : 
                base (copyFrom)
            {
                // Set only after the try body completes; while it is false, the finally block
                // disposes the base.
                bool three_phase_init_succeeded = false;
                try
                {
                    _prop_spec_params = null;
					_query_spec_params = null;
					three_phase_init_succeeded = true;
                }
                finally
                {
                    if
                        (!three_phase_init_succeeded)
                    {
                        base.Dispose (true) ;
                    }
                    
                }
                
            }
            
            
            /// <summary>
            /// Copy form: the cached views are reset so they are rebuilt over this object's own
            /// memory rather than the source's.
            /// </summary>
            public BlobValueCollection_Params(BlobValueCollection_Params copyFrom) : 
                base (copyFrom)
            {
                bool three_phase_init_succeeded = false;
                try
                {
                    _prop_spec_params = null;
					_query_spec_params = null;
					three_phase_init_succeeded = true;
                }
                finally
                {
                    if
                        (!three_phase_init_succeeded)
                    {
                        base.Dispose (true) ;
                    }
                    
                }
                
            }
            
            
            /// <summary>
            /// Default form with the same reset-and-rollback steps as the other constructors.
            /// </summary>
            public BlobValueCollection_Params() 
            {
                bool three_phase_init_succeeded = false;
                try
                {
                    _prop_spec_params = null;
					_query_spec_params = null;
					three_phase_init_succeeded = true;
                }
                finally
                {
                    if
                        (!three_phase_init_succeeded)
                    {
                        base.Dispose (true) ;
                    }
                    
                }
                
            }
            
            
            /// <summary>
            /// Borrowing form used by the BlobValueCollectionParamsArray indexer, with the array as
            /// host.
            /// </summary>
            internal unsafe BlobValueCollection_Params(IDisposeTracker host, BLOB_VALUE_COLLECTION_params* existingValue) : 
                base (host, existingValue)
            {
                bool three_phase_init_succeeded = false;
                try
                {
                    _prop_spec_params = null;
					_query_spec_params = null;
					three_phase_init_succeeded = true;
                }
                finally
                {
                    if
                        (!three_phase_init_succeeded)
                    {
                        base.Dispose (true) ;
                    }
                    
                }
                
            }
            
			/// <summary>
			/// Public copy of the 16-byte size.
			/// </summary>
			public  static int NativeSize
            {
                get
                {
                    return 16;
                }
            }
			
			/// <summary>
			/// Creates a BlobValueCollectionParamsArray of count elements.
			/// </summary>
			public  static IArrayAccessor<BlobValueCollection_Params> CreateArray(int count)
            {
                return new BlobValueCollectionParamsArray(count);
            }
			
			/// <summary>
			/// The child view is cached and rebuilt when op_Implicit finds it missing or disposed.
			/// It takes this object as host, so its fields fail once the parameters block is
			/// disposed.
			/// </summary>
			public  unsafe BlobValueCollection_Params_PropSpecParams prop_spec_params
			{
				get
				{
					if
					    (PropSpecParamsBase.op_Implicit (_prop_spec_params) == null)
					{
						// The cast keeps the same address, so the 16-byte property-spec block
						// starts where this struct starts.
						_prop_spec_params = new BlobValueCollection_Params_PropSpecParams (this, (BLOB_VALUE_COLLECTION_params_prop_spec_params*) NativeStruct) ;
					}
					
					return _prop_spec_params;
				}
			}
			
			/// <summary>
			/// Also placed at offset 0, so its three ushorts share the first 6 bytes with the first
			/// three hashed property slots. For example, hashtable_filter and slot 0 are the same
			/// two bytes, and a write through either is visible through the other.
			/// </summary>
			public  unsafe BlobValueCollection_Params_QuerySpecParams query_spec_params
			{
				get
				{
					if
					    (QuerySpecParamsBase.op_Implicit (_query_spec_params) == null)
					{
						// Borrows this struct's memory with this object as host and is cached
						// until it reads as disposed.
						_query_spec_params = new BlobValueCollection_Params_QuerySpecParams (this, (BLOB_VALUE_COLLECTION_params_query_spec_params*) NativeStruct) ;
					}
					
					return _query_spec_params;
				}
			}
			
		}

    }
}
