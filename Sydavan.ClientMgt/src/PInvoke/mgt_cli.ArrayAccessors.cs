/*
 * Provides factories that allocate typed ArrayAccessor buffers for client-management structs, plus
 * overloads that take such an accessor and forward to another Climgt_ overload of the same name. A
 * caller creates an accessor with the matching create method, then passes it to the get method.
 * All get overloads but one forward the element at index 0, while Climgt_get_read_data forwards
 * the raw unmanaged buffer pointer. Counts and lengths are passed through unchanged.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    public partial class mgt_cli
    {
        public static IArrayAccessor<CLIMGT_APPNAME_DESCR> Climgt_create_appname_descr_array(int length)
        {
            // The struct's __Internal type is the second type argument and its __CreateInstance is
            // passed as the factory; every create method below follows this pattern with its own
            // struct.
            return new ArrayAccessor<CLIMGT_APPNAME_DESCR, CLIMGT_APPNAME_DESCR.__Internal>(length, CLIMGT_APPNAME_DESCR.__CreateInstance);
        }

        public static int Climgt_get_appname_data(IArrayAccessor<CLIMGT_APPNAME_DESCR> array, uint numNames)
        {
            // Only the element at index 0 is passed on; numNames is forwarded as given and is not
            // compared with the accessor's length here.
            return Climgt_get_appname_data(array[0], numNames);
        }

        public static IArrayAccessor<MGTI_HMP_STATUS> Climgt_create_mgti_hmp_status_array(int length)
        {
            return new ArrayAccessor<MGTI_HMP_STATUS, MGTI_HMP_STATUS.__Internal>(length, MGTI_HMP_STATUS.__CreateInstance);
        }

        public static int Climgt_get_hmp_status(IArrayAccessor<MGTI_HMP_STATUS> array)
        {
            return Climgt_get_hmp_status(array[0]);
        }

        public static IArrayAccessor<MGTI_HOST_STAT> Climgt_create_mgti_host_stat_array(int length)
        {
            return new ArrayAccessor<MGTI_HOST_STAT, MGTI_HOST_STAT.__Internal>(length, MGTI_HOST_STAT.__CreateInstance);
        }

        public static int Climgt_get_hostlist(IArrayAccessor<MGTI_HOST_STAT> array, uint nHosts)
        {
            return Climgt_get_hostlist(array[0], nHosts);
        }

        public static IArrayAccessor<MGTI_REMCLI_CONFIG> Climgt_create_mgti_remcli_config_array(int length)
        {
            return new ArrayAccessor<MGTI_REMCLI_CONFIG, MGTI_REMCLI_CONFIG.__Internal>(length, MGTI_REMCLI_CONFIG.__CreateInstance);
        }

        public static unsafe int Climgt_get_read_data(IArrayAccessor<MGTI_REMCLI_CONFIG> array, uint lengthInBytes)
        {
            // Unlike the other get overloads, this one passes the accessor's UnmanagedBuffer
            // reinterpreted as an sbyte pointer, and its size argument is a byte count rather than
            // an element count.
            return Climgt_get_read_data((sbyte*)(void*)array.UnmanagedBuffer, lengthInBytes);
        }

        public static IArrayAccessor<CLIMGT_APPNAME_DESCR_EXT> Climgt_create_climgt_appname_descr_ext_array(int length)
        {
            return new ArrayAccessor<CLIMGT_APPNAME_DESCR_EXT, CLIMGT_APPNAME_DESCR_EXT.__Internal>(length, CLIMGT_APPNAME_DESCR_EXT.__CreateInstance);
        }

        public static int Climgt_get_appname_data_ext(IArrayAccessor<CLIMGT_APPNAME_DESCR_EXT> buffer, uint numNames)
        {
            return Climgt_get_appname_data_ext(buffer[0], numNames);
        }

        public static IArrayAccessor<MGTI_STORE_ACC_INFO> Climgt_create_mgti_store_acc_info_array(int length)
        {
            return new ArrayAccessor<MGTI_STORE_ACC_INFO, MGTI_STORE_ACC_INFO.__Internal>(length, MGTI_STORE_ACC_INFO.__CreateInstance);
        }

        public static int Climgt_get_store_acc_info(IArrayAccessor<MGTI_STORE_ACC_INFO> buffer)
        {
            // As in Climgt_get_hmp_status, no count is forwarded, only the element at index 0.
            return Climgt_get_store_acc_info(buffer[0]);
        }
    }
}
