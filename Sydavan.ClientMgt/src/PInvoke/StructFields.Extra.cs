// Accessors of the native management structs that are not plain fields.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Sydavan.ClientMgt.PInvoke
{
    public unsafe partial class MGTI_HOST_INFO
    {
        /// <summary>The licence key as text: four characters in each word of licensekey.</summary>
        public string LicenseKeyString
        {
            get
            {
                // Copies MGTI_MAX_LICENSEKEY_STRLEN bytes starting at the address of licensekey.
                var bytes = new byte[mgt_info_Literals.MGTI_MAX_LICENSEKEY_STRLEN];
                Marshal.Copy(new IntPtr(((__Internal*)__Instance)->licensekey), bytes, 0, bytes.Length);
                // The text ends at the first zero byte; if there is none, the whole buffer is
                // decoded.
                int length = Array.IndexOf(bytes, (byte)0);
                return Encoding.ASCII.GetString(bytes, 0, length < 0 ? bytes.Length : length);
            }
            set
            {
                // A fresh zeroed buffer, so a shorter value or null leaves the rest of the field
                // as zeros.
                var bytes = new byte[mgt_info_Literals.MGTI_MAX_LICENSEKEY_STRLEN];
                if (value != null)
                    Encoding.ASCII.GetBytes(value, 0, Math.Min(value.Length, bytes.Length), bytes, 0);
                Marshal.Copy(bytes, 0, new IntPtr(((__Internal*)__Instance)->licensekey), bytes.Length);
            }
        }
    }

    public unsafe partial class MGTI_STORE_ACC_INFO
    {
        private IArrayAccessorEx<string> svc_parm_Accessor
        {
            get
            {
                // Created once and cached: MGTI_MAX_PROVPARMS slots over svc_parm, each
                // MGTI_MAX_PROVPARM_LEN + 1 bytes long.
                if (_svc_parm_accessor == null)
                    _svc_parm_accessor = new StringArrayAccessor(mgt_info_Literals.MGTI_MAX_PROVPARMS,
                        mgt_info_Literals.MGTI_MAX_PROVPARM_LEN + 1,
                        new IntPtr(((__Internal*)__Instance)->svc_parm), IsInstanceNull);
                return _svc_parm_accessor;
            }
        }

        /// <summary>Puts a pointer to a parameter too large for a slot into the first provider-parameter slot.</summary>
        public void SetLargeParamPointer(IntPtr pointer)
        {
            *(IntPtr*)((__Internal*)__Instance)->svc_parm = pointer;
        }
    }

    public unsafe partial class CLIMGT_BR_ARGS
    {
        /// <summary>
        /// A second call returns at once because __Instance is zeroed at the end. The three strings
        /// are cleared through their setters first, which frees any text this wrapper allocated
        /// while __Instance still points at the struct. Then the map entry is dropped, and the
        /// struct memory is freed only if this wrapper owns it.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            papp_name = null;
            pdir_path = null;
            pfile_id = null;
            CLIMGT_BR_ARGS _;
            NativeToManagedMap.TryRemove(__Instance, out _);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}
