// Field accessors of the native management structs (generated from their __Internal layouts).
using System;
using System.Text;
using CppSharp.Runtime;

namespace Sydavan.ClientMgt.PInvoke
{
    public unsafe partial class MGTI_HMP_STATUS
    {
        /// <summary>
        /// Every accessor here reads or writes its field in place through the __Instance pointer. A
        /// set is therefore visible at once to anything else viewing the same native struct, and
        /// nothing checks __Instance before use.
        /// </summary>
        public uint host_id
        {
            get { return ((__Internal*)__Instance)->host_id; }
            set { ((__Internal*)__Instance)->host_id = value; }
        }

        /// <summary>
        /// Raw byte status code, passed through without conversion.
        /// </summary>
        public byte status
        {
            get { return ((__Internal*)__Instance)->status; }
            set { ((__Internal*)__Instance)->status = value; }
        }

    }

    public unsafe partial class CLIMGT_BR_ARGS
    {
        /// <summary>
        /// Enum-typed field copied as is, with no range check, so any underlying value round-trips.
        /// </summary>
        public CLIMGT_APP_ID_TYPE app_id_type
        {
            get { return ((__Internal*)__Instance)->app_id_type; }
            set { ((__Internal*)__Instance)->app_id_type = value; }
        }

        /// <summary>
        /// Stored independently of use_max_file_len; neither setter touches the other field.
        /// </summary>
        public ulong max_file_len
        {
            get { return ((__Internal*)__Instance)->max_file_len; }
            set { ((__Internal*)__Instance)->max_file_len = value; }
        }

        /// <summary>
        /// Booleans are stored as a byte: any nonzero byte reads as true, and a set writes exactly
        /// 1 or 0.
        /// </summary>
        public bool overwrite
        {
            get { return ((__Internal*)__Instance)->overwrite != 0; }
            set { ((__Internal*)__Instance)->overwrite = (byte)(value ? 1 : 0); }
        }

        /// <summary>
        /// A pointer field, not a buffer: the getter decodes ASCII text at the stored address
        /// through MarshalUtil. The setter frees the old text only if this wrapper allocated it,
        /// records ownership of the new value, and stores either a fresh StringToHGlobalAnsi copy
        /// or a zero pointer for null. Dispose clears it through this setter so the memory is
        /// released.
        /// </summary>
        public string papp_name
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->papp_name); }
            set
            {
                // The ownership flag keeps this line from freeing a pointer that the wrapper did
                // not allocate.
                if (__papp_name_OwnsNativeMemory)
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(((__Internal*)__Instance)->papp_name);
                // Assigning null clears ownership, so the next set frees nothing.
                __papp_name_OwnsNativeMemory = value != null;
                ((__Internal*)__Instance)->papp_name = value == null ? IntPtr.Zero : System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
            }
        }

        /// <summary>
        /// Same ownership scheme as papp_name, with its own flag.
        /// </summary>
        public string pdir_path
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->pdir_path); }
            set
            {
                if (__pdir_path_OwnsNativeMemory)
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(((__Internal*)__Instance)->pdir_path);
                __pdir_path_OwnsNativeMemory = value != null;
                ((__Internal*)__Instance)->pdir_path = value == null ? IntPtr.Zero : System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
            }
        }

        /// <summary>
        /// Same scheme again. The three ownership flags are independent, so setting one string
        /// never frees another's memory.
        /// </summary>
        public string pfile_id
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->pfile_id); }
            set
            {
                if (__pfile_id_OwnsNativeMemory)
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(((__Internal*)__Instance)->pfile_id);
                __pfile_id_OwnsNativeMemory = value != null;
                ((__Internal*)__Instance)->pfile_id = value == null ? IntPtr.Zero : System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
            }
        }

        /// <summary>
        /// Byte-backed boolean, written as 1 or 0 like overwrite.
        /// </summary>
        public bool use_max_file_len
        {
            get { return ((__Internal*)__Instance)->use_max_file_len != 0; }
            set { ((__Internal*)__Instance)->use_max_file_len = (byte)(value ? 1 : 0); }
        }

    }

    public unsafe partial class MGTI_REM_STORE_INFO
    {
        /// <summary>
        /// Raw byte, not mapped to any access-mode enum here.
        /// </summary>
        public byte access_mode
        {
            get { return ((__Internal*)__Instance)->access_mode; }
            set { ((__Internal*)__Instance)->access_mode = value; }
        }

        /// <summary>
        /// Nonzero byte reads as true; a set writes 1 or 0.
        /// </summary>
        public bool auto_start
        {
            get { return ((__Internal*)__Instance)->auto_start != 0; }
            set { ((__Internal*)__Instance)->auto_start = (byte)(value ? 1 : 0); }
        }

        /// <summary>
        /// A single byte, so it holds only 0 to 255.
        /// </summary>
        public byte conn_timeout
        {
            get { return ((__Internal*)__Instance)->conn_timeout; }
            set { ((__Internal*)__Instance)->conn_timeout = value; }
        }

        /// <summary>
        /// Builds a new managed array on every read. The element count is the 1024-byte buffer
        /// divided by the element struct size, using integer division; for example, a 16-byte
        /// element gives 64. Each wrapper is created from its element's address. The count does not
        /// depend on num_gateways, and there is no setter.
        /// </summary>
        public MGTI_GATEWAY_DESCR[] gateway_list
        {
            get
            {
                var size = sizeof(MGTI_GATEWAY_DESCR.__Internal);
                var result = new MGTI_GATEWAY_DESCR[1024 / size];
                // Element i starts i * size bytes into the buffer.
                for (int i = 0; i < result.Length; i++)
                    result[i] = MGTI_GATEWAY_DESCR.__CreateInstance(new IntPtr(((__Internal*)__Instance)->gateway_list + i * size));
                return result;
            }
        }

        public bool local_store
        {
            get { return ((__Internal*)__Instance)->local_store != 0; }
            set { ((__Internal*)__Instance)->local_store = (byte)(value ? 1 : 0); }
        }

        /// <summary>
        /// Plain uint copy of the port field.
        /// </summary>
        public uint mgt_port
        {
            get { return ((__Internal*)__Instance)->mgt_port; }
            set { ((__Internal*)__Instance)->mgt_port = value; }
        }

        /// <summary>
        /// Name held in a fixed 80-byte inline field, read and written through MarshalUtil as
        /// ASCII.
        /// </summary>
        public string name
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->name, 80); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->name, 80); }
        }

        /// <summary>
        /// Stored separately from num_gateways; nothing here keeps one in line with the other or
        /// with gateway_list.
        /// </summary>
        public uint num_active_gw
        {
            get { return ((__Internal*)__Instance)->num_active_gw; }
            set { ((__Internal*)__Instance)->num_active_gw = value; }
        }

        public uint num_gateways
        {
            get { return ((__Internal*)__Instance)->num_gateways; }
            set { ((__Internal*)__Instance)->num_gateways = value; }
        }

        /// <summary>
        /// Plain uint rate; the interface exposes a request rate as int.
        /// </summary>
        public uint request_rate
        {
            get { return ((__Internal*)__Instance)->request_rate; }
            set { ((__Internal*)__Instance)->request_rate = value; }
        }

        public uint reserved
        {
            get { return ((__Internal*)__Instance)->reserved; }
            set { ((__Internal*)__Instance)->reserved = value; }
        }

        /// <summary>
        /// Plain uint status with no enum conversion.
        /// </summary>
        public uint status
        {
            get { return ((__Internal*)__Instance)->status; }
            set { ((__Internal*)__Instance)->status = value; }
        }

        /// <summary>
        /// Byte-backed booleans like the others in this struct.
        /// </summary>
        public bool sync_all
        {
            get { return ((__Internal*)__Instance)->sync_all != 0; }
            set { ((__Internal*)__Instance)->sync_all = (byte)(value ? 1 : 0); }
        }

        public bool use_ssl
        {
            get { return ((__Internal*)__Instance)->use_ssl != 0; }
            set { ((__Internal*)__Instance)->use_ssl = (byte)(value ? 1 : 0); }
        }

        public bool use_store_access
        {
            get { return ((__Internal*)__Instance)->use_store_access != 0; }
            set { ((__Internal*)__Instance)->use_store_access = (byte)(value ? 1 : 0); }
        }

    }

    public unsafe partial class MGTI_CLI_INFO
    {
        /// <summary>
        /// Same pattern as gateway_list over a 21504-byte buffer: the length is 21504 /
        /// sizeof(MGTI_STORE_ACC_INFO.__Internal), with new wrappers on each read.
        /// </summary>
        public MGTI_STORE_ACC_INFO[] store_acc_info
        {
            get
            {
                var size = sizeof(MGTI_STORE_ACC_INFO.__Internal);
                var result = new MGTI_STORE_ACC_INFO[21504 / size];
                for (int i = 0; i < result.Length; i++)
                    result[i] = MGTI_STORE_ACC_INFO.__CreateInstance(new IntPtr(((__Internal*)__Instance)->store_acc_info + i * size));
                return result;
            }
        }

        /// <summary>
        /// A byte here, while MGTI_CLI_STATS.num_rem_stores is a uint, so only 0 to 255 fit.
        /// </summary>
        public byte num_rem_stores
        {
            get { return ((__Internal*)__Instance)->num_rem_stores; }
            set { ((__Internal*)__Instance)->num_rem_stores = value; }
        }

        /// <summary>
        /// The 9088-byte buffer divided by the MGTI_REM_STORE_INFO size. Each read allocates a new
        /// array of wrappers, so keep the result when looping over it.
        /// </summary>
        public MGTI_REM_STORE_INFO[] rem_info
        {
            get
            {
                var size = sizeof(MGTI_REM_STORE_INFO.__Internal);
                var result = new MGTI_REM_STORE_INFO[9088 / size];
                for (int i = 0; i < result.Length; i++)
                    result[i] = MGTI_REM_STORE_INFO.__CreateInstance(new IntPtr(((__Internal*)__Instance)->rem_info + i * size));
                return result;
            }
        }

    }

    public unsafe partial class CLIMGT_APPNAME_DESCR_EXT
    {
        /// <summary>
        /// Unsigned here but signed in CLIMGT_APPNAME_DESCR.
        /// </summary>
        public uint app_id
        {
            get { return ((__Internal*)__Instance)->app_id; }
            set { ((__Internal*)__Instance)->app_id = value; }
        }

        /// <summary>
        /// A 281-byte inline field. app_name_len is a separate field, and neither setter updates
        /// the other.
        /// </summary>
        public string app_name
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->app_name, 281); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->app_name, 281); }
        }

        public uint app_name_len
        {
            get { return ((__Internal*)__Instance)->app_name_len; }
            set { ((__Internal*)__Instance)->app_name_len = value; }
        }

        /// <summary>
        /// A 64-bit total, while count, max and min are 32-bit.
        /// </summary>
        public ulong bytes
        {
            get { return ((__Internal*)__Instance)->bytes; }
            set { ((__Internal*)__Instance)->bytes = value; }
        }

        public uint count
        {
            get { return ((__Internal*)__Instance)->count; }
            set { ((__Internal*)__Instance)->count = value; }
        }

        public uint max
        {
            get { return ((__Internal*)__Instance)->max; }
            set { ((__Internal*)__Instance)->max = value; }
        }

        public uint min
        {
            get { return ((__Internal*)__Instance)->min; }
            set { ((__Internal*)__Instance)->min = value; }
        }

    }

    public unsafe partial class CLIMGT_BR_POLL_RESULTS
    {
        /// <summary>
        /// Byte-backed boolean, as are the two in-progress flags below.
        /// </summary>
        public bool has_mine_completed
        {
            get { return ((__Internal*)__Instance)->has_mine_completed != 0; }
            set { ((__Internal*)__Instance)->has_mine_completed = (byte)(value ? 1 : 0); }
        }

        /// <summary>
        /// Wraps the address of the embedded stats struct inside this record instead of passing its
        /// value; there is no setter.
        /// </summary>
        public CLIMGT_BR_STATS in_progress_stats
        {
            get { return CLIMGT_BR_STATS.__CreateInstance(new IntPtr(&((__Internal*)__Instance)->in_progress_stats)); }
        }

        public bool is_operation_in_progress
        {
            get { return ((__Internal*)__Instance)->is_operation_in_progress != 0; }
            set { ((__Internal*)__Instance)->is_operation_in_progress = (byte)(value ? 1 : 0); }
        }

        public bool is_operation_in_progress_mine
        {
            get { return ((__Internal*)__Instance)->is_operation_in_progress_mine != 0; }
            set { ((__Internal*)__Instance)->is_operation_in_progress_mine = (byte)(value ? 1 : 0); }
        }

        /// <summary>
        /// Built the same way as in_progress_stats, from its own embedded struct.
        /// </summary>
        public CLIMGT_BR_STATS my_completed_stats
        {
            get { return CLIMGT_BR_STATS.__CreateInstance(new IntPtr(&((__Internal*)__Instance)->my_completed_stats)); }
        }

        /// <summary>
        /// Signed, unlike the unsigned counters elsewhere in this struct.
        /// </summary>
        public int my_return_value
        {
            get { return ((__Internal*)__Instance)->my_return_value; }
            set { ((__Internal*)__Instance)->my_return_value = value; }
        }

    }

    public unsafe partial class MGTI_STOR_INFO
    {
        /// <summary>
        /// Store-wide rates and counts are plain uint copies of the native fields.
        /// </summary>
        public uint create_rate
        {
            get { return ((__Internal*)__Instance)->create_rate; }
            set { ((__Internal*)__Instance)->create_rate = value; }
        }

        public uint cur_nhosts
        {
            get { return ((__Internal*)__Instance)->cur_nhosts; }
            set { ((__Internal*)__Instance)->cur_nhosts = value; }
        }

        public uint cur_nobj
        {
            get { return ((__Internal*)__Instance)->cur_nobj; }
            set { ((__Internal*)__Instance)->cur_nobj = value; }
        }

        public uint cur_npart
        {
            get { return ((__Internal*)__Instance)->cur_npart; }
            set { ((__Internal*)__Instance)->cur_npart = value; }
        }

        /// <summary>
        /// 64-bit, unlike the other counters of this struct.
        /// </summary>
        public ulong cur_objmem
        {
            get { return ((__Internal*)__Instance)->cur_objmem; }
            set { ((__Internal*)__Instance)->cur_objmem = value; }
        }

        public uint delete_rate
        {
            get { return ((__Internal*)__Instance)->delete_rate; }
            set { ((__Internal*)__Instance)->delete_rate = value; }
        }

        /// <summary>
        /// Fixed 80-byte inline ASCII field, the same size as the store names elsewhere here.
        /// </summary>
        public string geos_local_name
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->geos_local_name, 80); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->geos_local_name, 80); }
        }

        public uint post_rate
        {
            get { return ((__Internal*)__Instance)->post_rate; }
            set { ((__Internal*)__Instance)->post_rate = value; }
        }

        public uint read_rate
        {
            get { return ((__Internal*)__Instance)->read_rate; }
            set { ((__Internal*)__Instance)->read_rate = value; }
        }

        public uint smi_rate
        {
            get { return ((__Internal*)__Instance)->smi_rate; }
            set { ((__Internal*)__Instance)->smi_rate = value; }
        }

        /// <summary>
        /// Plain uint status, with no enum conversion.
        /// </summary>
        public uint status
        {
            get { return ((__Internal*)__Instance)->status; }
            set { ((__Internal*)__Instance)->status = value; }
        }

        public uint update_rate
        {
            get { return ((__Internal*)__Instance)->update_rate; }
            set { ((__Internal*)__Instance)->update_rate = value; }
        }

    }

    public unsafe partial class MGTI_REM_STORE_STATS
    {
        /// <summary>
        /// Fixed 80-byte inline ASCII name, handled as in MGTI_REM_STORE_INFO.
        /// </summary>
        public string name
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->name, 80); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->name, 80); }
        }

        public uint num_active_gw
        {
            get { return ((__Internal*)__Instance)->num_active_gw; }
            set { ((__Internal*)__Instance)->num_active_gw = value; }
        }

        public uint request_rate
        {
            get { return ((__Internal*)__Instance)->request_rate; }
            set { ((__Internal*)__Instance)->request_rate = value; }
        }

        public uint status
        {
            get { return ((__Internal*)__Instance)->status; }
            set { ((__Internal*)__Instance)->status = value; }
        }

        public bool sync_all
        {
            get { return ((__Internal*)__Instance)->sync_all != 0; }
            set { ((__Internal*)__Instance)->sync_all = (byte)(value ? 1 : 0); }
        }

    }

    public unsafe partial class MGTI_CLI_STATS
    {
        /// <summary>
        /// A uint here, unlike the byte-sized count in MGTI_CLI_INFO.
        /// </summary>
        public uint num_rem_stores
        {
            get { return ((__Internal*)__Instance)->num_rem_stores; }
            set { ((__Internal*)__Instance)->num_rem_stores = value; }
        }

        /// <summary>
        /// The 800-byte buffer divided by the element size. The length does not follow
        /// num_rem_stores, and each read builds new wrappers.
        /// </summary>
        public MGTI_REM_STORE_STATS[] rem_stats
        {
            get
            {
                var size = sizeof(MGTI_REM_STORE_STATS.__Internal);
                var result = new MGTI_REM_STORE_STATS[800 / size];
                for (int i = 0; i < result.Length; i++)
                    result[i] = MGTI_REM_STORE_STATS.__CreateInstance(new IntPtr(((__Internal*)__Instance)->rem_stats + i * size));
                return result;
            }
        }

    }

    public unsafe partial class MGTI_HOST_STAT
    {
        public uint host_id
        {
            get { return ((__Internal*)__Instance)->host_id; }
            set { ((__Internal*)__Instance)->host_id = value; }
        }

        /// <summary>
        /// Byte-backed boolean; nonzero reads as true.
        /// </summary>
        public bool is_local
        {
            get { return ((__Internal*)__Instance)->is_local != 0; }
            set { ((__Internal*)__Instance)->is_local = (byte)(value ? 1 : 0); }
        }

        public uint status
        {
            get { return ((__Internal*)__Instance)->status; }
            set { ((__Internal*)__Instance)->status = value; }
        }

    }

    public unsafe partial class MGTI_STORE_ACC_INFO
    {
        /// <summary>
        /// Raw byte passed through without interpretation.
        /// </summary>
        public byte access_attrib
        {
            get { return ((__Internal*)__Instance)->access_attrib; }
            set { ((__Internal*)__Instance)->access_attrib = value; }
        }

        /// <summary>
        /// The two service-name fields are 65-byte inline ASCII buffers handled through
        /// MarshalUtil.
        /// </summary>
        public string linux_svc
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->linux_svc, 65); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->linux_svc, 65); }
        }

        /// <summary>
        /// Byte-backed boolean, written as 1 or 0.
        /// </summary>
        public bool selected
        {
            get { return ((__Internal*)__Instance)->selected != 0; }
            set { ((__Internal*)__Instance)->selected = (byte)(value ? 1 : 0); }
        }

        /// <summary>
        /// Fixed 80-byte inline ASCII field.
        /// </summary>
        public string storename
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->storename, 80); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->storename, 80); }
        }

        public string win_svc
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->win_svc, 65); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->win_svc, 65); }
        }

    }

    public unsafe partial class MGTI_REMCLI_CONFIG
    {
        /// <summary>
        /// Raw uint. There is no IPAddress conversion or byte-order change at this level.
        /// </summary>
        public uint ip
        {
            get { return ((__Internal*)__Instance)->ip; }
            set { ((__Internal*)__Instance)->ip = value; }
        }

        public uint nconn
        {
            get { return ((__Internal*)__Instance)->nconn; }
            set { ((__Internal*)__Instance)->nconn = value; }
        }

    }

    public unsafe partial class MGTI_GATEWAY_DESCR
    {
        /// <summary>
        /// Raw uint address, like MGTI_REMCLI_CONFIG.ip, with no conversion here.
        /// </summary>
        public uint gw_IP_addr
        {
            get { return ((__Internal*)__Instance)->gw_IP_addr; }
            set { ((__Internal*)__Instance)->gw_IP_addr = value; }
        }

        public uint gw_svr_port
        {
            get { return ((__Internal*)__Instance)->gw_svr_port; }
            set { ((__Internal*)__Instance)->gw_svr_port = value; }
        }

        public uint reserved
        {
            get { return ((__Internal*)__Instance)->reserved; }
            set { ((__Internal*)__Instance)->reserved = value; }
        }

        public uint status
        {
            get { return ((__Internal*)__Instance)->status; }
            set { ((__Internal*)__Instance)->status = value; }
        }

    }

    public unsafe partial class MGTI_HOST_INFO
    {
        /// <summary>
        /// Kept as a raw byte rather than a boolean, unlike auto_join, so any stored value
        /// round-trips; gce_enabled, the lic_ flags, mgtpk_enabled and sess_svr_only are raw bytes
        /// in the same way.
        /// </summary>
        public byte accept_ssl
        {
            get { return ((__Internal*)__Instance)->accept_ssl; }
            set { ((__Internal*)__Instance)->accept_ssl = value; }
        }

        public bool auto_join
        {
            get { return ((__Internal*)__Instance)->auto_join != 0; }
            set { ((__Internal*)__Instance)->auto_join = (byte)(value ? 1 : 0); }
        }

        public uint create_rate
        {
            get { return ((__Internal*)__Instance)->create_rate; }
            set { ((__Internal*)__Instance)->create_rate = value; }
        }

        public uint cur_nobj
        {
            get { return ((__Internal*)__Instance)->cur_nobj; }
            set { ((__Internal*)__Instance)->cur_nobj = value; }
        }

        /// <summary>
        /// 64-bit, like cur_objmem in MGTI_STOR_INFO.
        /// </summary>
        public ulong cur_objmem
        {
            get { return ((__Internal*)__Instance)->cur_objmem; }
            set { ((__Internal*)__Instance)->cur_objmem = value; }
        }

        public uint delete_rate
        {
            get { return ((__Internal*)__Instance)->delete_rate; }
            set { ((__Internal*)__Instance)->delete_rate = value; }
        }

        public uint disc_id
        {
            get { return ((__Internal*)__Instance)->disc_id; }
            set { ((__Internal*)__Instance)->disc_id = value; }
        }

        public uint disc_port
        {
            get { return ((__Internal*)__Instance)->disc_port; }
            set { ((__Internal*)__Instance)->disc_port = value; }
        }

        /// <summary>
        /// Raw uint address fields, like net_interface and subnet_mask below.
        /// </summary>
        public uint event_ip
        {
            get { return ((__Internal*)__Instance)->event_ip; }
            set { ((__Internal*)__Instance)->event_ip = value; }
        }

        public uint gateway_IP
        {
            get { return ((__Internal*)__Instance)->gateway_IP; }
            set { ((__Internal*)__Instance)->gateway_IP = value; }
        }

        public byte gce_enabled
        {
            get { return ((__Internal*)__Instance)->gce_enabled; }
            set { ((__Internal*)__Instance)->gce_enabled = value; }
        }

        /// <summary>
        /// Fixed 80-byte inline ASCII field.
        /// </summary>
        public string geos_local_name
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->geos_local_name, 80); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->geos_local_name, 80); }
        }

        public uint host_id
        {
            get { return ((__Internal*)__Instance)->host_id; }
            set { ((__Internal*)__Instance)->host_id = value; }
        }

        /// <summary>
        /// Reads 254 entries through MarshalUtil.GetArray. The setter always writes all 254
        /// entries: value[i] where present, 0 beyond the end of value, and all zeros for null.
        /// Example: a 3-element array fills entries 0 to 2 and zeros 3 to 253.
        /// </summary>
        public uint[] host_if_list
        {
            get { return MarshalUtil.GetArray<uint>(((__Internal*)__Instance)->host_if_list, 254); }
            set
            {
                for (int i = 0; i < 254; i++)
                    ((__Internal*)__Instance)->host_if_list[i] = value != null && i < value.Length ? value[i] : default(uint);
            }
        }

        public uint int_port
        {
            get { return ((__Internal*)__Instance)->int_port; }
            set { ((__Internal*)__Instance)->int_port = value; }
        }

        public bool is_local
        {
            get { return ((__Internal*)__Instance)->is_local != 0; }
            set { ((__Internal*)__Instance)->is_local = (byte)(value ? 1 : 0); }
        }

        public uint keydate
        {
            get { return ((__Internal*)__Instance)->keydate; }
            set { ((__Internal*)__Instance)->keydate = value; }
        }

        public byte lcl_sul
        {
            get { return ((__Internal*)__Instance)->lcl_sul; }
            set { ((__Internal*)__Instance)->lcl_sul = value; }
        }

        public byte lic_geoserver
        {
            get { return ((__Internal*)__Instance)->lic_geoserver; }
            set { ((__Internal*)__Instance)->lic_geoserver = value; }
        }

        public byte lic_hserver
        {
            get { return ((__Internal*)__Instance)->lic_hserver; }
            set { ((__Internal*)__Instance)->lic_hserver = value; }
        }

        /// <summary>
        /// A uint, while lic_minor_version below is a ushort.
        /// </summary>
        public uint lic_major_version
        {
            get { return ((__Internal*)__Instance)->lic_major_version; }
            set { ((__Internal*)__Instance)->lic_major_version = value; }
        }

        public ushort lic_minor_version
        {
            get { return ((__Internal*)__Instance)->lic_minor_version; }
            set { ((__Internal*)__Instance)->lic_minor_version = value; }
        }

        /// <summary>
        /// Eight 32-bit words with the same fill rule on set. LicenseKeyString in the companion
        /// partial class reads the same memory as text.
        /// </summary>
        public uint[] licensekey
        {
            get { return MarshalUtil.GetArray<uint>(((__Internal*)__Instance)->licensekey, 8); }
            set
            {
                for (int i = 0; i < 8; i++)
                    ((__Internal*)__Instance)->licensekey[i] = value != null && i < value.Length ? value[i] : default(uint);
            }
        }

        public uint maintdate
        {
            get { return ((__Internal*)__Instance)->maintdate; }
            set { ((__Internal*)__Instance)->maintdate = value; }
        }

        public uint max_licensed_nhosts
        {
            get { return ((__Internal*)__Instance)->max_licensed_nhosts; }
            set { ((__Internal*)__Instance)->max_licensed_nhosts = value; }
        }

        /// <summary>
        /// A ushort, like max_remcli and nsul_in_use.
        /// </summary>
        public ushort max_licensed_sul
        {
            get { return ((__Internal*)__Instance)->max_licensed_sul; }
            set { ((__Internal*)__Instance)->max_licensed_sul = value; }
        }

        public ushort max_remcli
        {
            get { return ((__Internal*)__Instance)->max_remcli; }
            set { ((__Internal*)__Instance)->max_remcli = value; }
        }

        public uint max_store_memory
        {
            get { return ((__Internal*)__Instance)->max_store_memory; }
            set { ((__Internal*)__Instance)->max_store_memory = value; }
        }

        public byte mgtpk_enabled
        {
            get { return ((__Internal*)__Instance)->mgtpk_enabled; }
            set { ((__Internal*)__Instance)->mgtpk_enabled = value; }
        }

        public uint net_interface
        {
            get { return ((__Internal*)__Instance)->net_interface; }
            set { ((__Internal*)__Instance)->net_interface = value; }
        }

        public ushort nsul_in_use
        {
            get { return ((__Internal*)__Instance)->nsul_in_use; }
            set { ((__Internal*)__Instance)->nsul_in_use = value; }
        }

        /// <summary>
        /// Stored separately from host_if_list; setting the list does not change it.
        /// </summary>
        public uint num_if
        {
            get { return ((__Internal*)__Instance)->num_if; }
            set { ((__Internal*)__Instance)->num_if = value; }
        }

        public uint num_peers
        {
            get { return ((__Internal*)__Instance)->num_peers; }
            set { ((__Internal*)__Instance)->num_peers = value; }
        }

        /// <summary>
        /// 256 entries with the same fill rule. num_peers is a separate field that this setter does
        /// not update.
        /// </summary>
        public uint[] peer_ip
        {
            get { return MarshalUtil.GetArray<uint>(((__Internal*)__Instance)->peer_ip, 256); }
            set
            {
                for (int i = 0; i < 256; i++)
                    ((__Internal*)__Instance)->peer_ip[i] = value != null && i < value.Length ? value[i] : default(uint);
            }
        }

        public uint read_rate
        {
            get { return ((__Internal*)__Instance)->read_rate; }
            set { ((__Internal*)__Instance)->read_rate = value; }
        }

        public uint server_ver
        {
            get { return ((__Internal*)__Instance)->server_ver; }
            set { ((__Internal*)__Instance)->server_ver = value; }
        }

        public byte sess_svr_only
        {
            get { return ((__Internal*)__Instance)->sess_svr_only; }
            set { ((__Internal*)__Instance)->sess_svr_only = value; }
        }

        public uint ssl_mgt_port
        {
            get { return ((__Internal*)__Instance)->ssl_mgt_port; }
            set { ((__Internal*)__Instance)->ssl_mgt_port = value; }
        }

        public uint ssl_svr_port
        {
            get { return ((__Internal*)__Instance)->ssl_svr_port; }
            set { ((__Internal*)__Instance)->ssl_svr_port = value; }
        }

        public uint status
        {
            get { return ((__Internal*)__Instance)->status; }
            set { ((__Internal*)__Instance)->status = value; }
        }

        public uint subnet_mask
        {
            get { return ((__Internal*)__Instance)->subnet_mask; }
            set { ((__Internal*)__Instance)->subnet_mask = value; }
        }

        public uint svr_port
        {
            get { return ((__Internal*)__Instance)->svr_port; }
            set { ((__Internal*)__Instance)->svr_port = value; }
        }

        public uint update_rate
        {
            get { return ((__Internal*)__Instance)->update_rate; }
            set { ((__Internal*)__Instance)->update_rate = value; }
        }

        /// <summary>
        /// Byte-backed boolean; nonzero reads as true.
        /// </summary>
        public bool use_multicast
        {
            get { return ((__Internal*)__Instance)->use_multicast != 0; }
            set { ((__Internal*)__Instance)->use_multicast = (byte)(value ? 1 : 0); }
        }

    }

    public unsafe partial class CLIMGT_APPNAME_DESCR
    {
        /// <summary>
        /// Signed here, unlike the unsigned app_id in CLIMGT_APPNAME_DESCR_EXT and CLIMGT_BR_STATS.
        /// </summary>
        public int app_id
        {
            get { return ((__Internal*)__Instance)->app_id; }
            set { ((__Internal*)__Instance)->app_id = value; }
        }

        /// <summary>
        /// Same 281-byte inline ASCII field as in CLIMGT_APPNAME_DESCR_EXT.
        /// </summary>
        public string app_name
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->app_name, 281); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->app_name, 281); }
        }

    }

    public unsafe partial class CLIMGT_BR_STATS
    {
        public uint app_id
        {
            get { return ((__Internal*)__Instance)->app_id; }
            set { ((__Internal*)__Instance)->app_id = value; }
        }

        /// <summary>
        /// Byte-backed boolean, written as 1 or 0.
        /// </summary>
        public bool is_backup
        {
            get { return ((__Internal*)__Instance)->is_backup != 0; }
            set { ((__Internal*)__Instance)->is_backup = (byte)(value ? 1 : 0); }
        }

        /// <summary>
        /// Enum-typed field, copied as is.
        /// </summary>
        public CLIMGT_BR_STATUS status
        {
            get { return ((__Internal*)__Instance)->status; }
            set { ((__Internal*)__Instance)->status = value; }
        }

        /// <summary>
        /// The file and object outcome counters are all 64-bit.
        /// </summary>
        public ulong num_files_failed
        {
            get { return ((__Internal*)__Instance)->num_files_failed; }
            set { ((__Internal*)__Instance)->num_files_failed = value; }
        }

        public ulong num_files_successful
        {
            get { return ((__Internal*)__Instance)->num_files_successful; }
            set { ((__Internal*)__Instance)->num_files_successful = value; }
        }

        public ulong num_objs_failed
        {
            get { return ((__Internal*)__Instance)->num_objs_failed; }
            set { ((__Internal*)__Instance)->num_objs_failed = value; }
        }

        public ulong num_objs_skipped
        {
            get { return ((__Internal*)__Instance)->num_objs_skipped; }
            set { ((__Internal*)__Instance)->num_objs_skipped = value; }
        }

        public ulong num_objs_successful
        {
            get { return ((__Internal*)__Instance)->num_objs_successful; }
            set { ((__Internal*)__Instance)->num_objs_successful = value; }
        }

        /// <summary>
        /// 128-byte inline fields, unlike pfile_id and pdir_path in CLIMGT_BR_ARGS, which are
        /// pointers to separately allocated text.
        /// </summary>
        public string file_id
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->file_id, 128); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->file_id, 128); }
        }

        public string dir_path
        {
            get { return MarshalUtil.GetString(Encoding.ASCII, ((__Internal*)__Instance)->dir_path, 128); }
            set { MarshalUtil.SetString(Encoding.ASCII, value, ((__Internal*)__Instance)->dir_path, 128); }
        }

    }

}
