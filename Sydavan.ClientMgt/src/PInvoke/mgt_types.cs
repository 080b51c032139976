/*
 * Managed-side enums and accessor interfaces for the native client management library. The two
 * interfaces expose one unmanaged array through an indexer, a length and the array's native
 * address; IArrayAccessor is read-only, IArrayAccessorEx also lets elements be set, and both are
 * disposable and enumerable. The enums give names to numeric commands, statuses and error codes,
 * and their numbers are significant: renumbering a member changes which code its name maps to.
 */
using System;
using System.Collections.Generic;

namespace Sydavan.ClientMgt.PInvoke
{
    /// <summary>Element views over one native array (see ArrayAccessor).</summary>
    public interface IArrayAccessor<C> : IDisposable, IEnumerable<C>
    {
        /// <summary>
        /// Read-only element view; valid indexes are 0 to Length - 1.
        /// </summary>
        C this[int index] { get; }
        int Length { get; }
        /// <summary>
        /// Native address of the array the indexer reads from.
        /// </summary>
        IntPtr UnmanagedBuffer { get; }
    }

    /// <summary>Settable element views over one native array (see StringArrayAccessor).</summary>
    public interface IArrayAccessorEx<T> : IDisposable, IEnumerable<T>
    {
        /// <summary>
        /// Same as IArrayAccessor's indexer, but an element can also be written.
        /// </summary>
        T this[int index] { get; set; }
        int Length { get; }
        IntPtr UnmanagedBuffer { get; }
    }

    public enum CLIMGT_BR_STATUS
    {
        OK = 0,
        /// <summary>
        /// Implicit numbering continues from OK = 0, so CANCELLED is 1 and ERROR is 2.
        /// </summary>
        CANCELLED,
        ERROR
    }

    public enum CLIMGT_APP_ID_TYPE
    {
        ALL = 0,
        DEFAULT,
        USE_APP_NAME
    }

    public enum MGTI_AUTH_METHOD
    {
        NONE = 0,
        PROVIDER
    }

    public enum MGTI_COMMANDS
    {
        /// <summary>
        /// Numbering starts at 1, so EXIT is 2, SYNC is 3 and CHECK is 4; no member is 0, so
        /// default(MGTI_COMMANDS) has no name.
        /// </summary>
        REMSTORE_START = 1,
        REMSTORE_EXIT,
        REMSTORE_SYNC,
        REMSTORE_CHECK
    }

    public enum mgt_cli_StatusReturns
    {
        /// <summary>
        /// The values are not contiguous: success codes are positive (1, 2) and the error is -20.
        /// </summary>
        MGTI_STAT_GOOD = 1,
        MGTI_STAT_READDATA = 2,
        MGTI_ERR_NONEXIST = -20
    }

    public enum mgt_cli_ExtendedStatusReturns
    {
        MGTI_ERR_NORESP = -2
    }

    /// <summary>Sub-codes of the management library (Climgt_get_last_errval, backup/restore results).</summary>
    public enum MGTI_ERR
    {
        /// <summary>
        /// The numbers have gaps (13, 41 to 46 and others), so casting an unlisted code gives an
        /// unnamed value whose ToString is just the number.
        /// </summary>
        VAL_NULL = 0,
        VAL_BAD_HOST_ID = 1,
        MGTI_SUCCESS_NO_STATS = 2,
        VAL_BAD_DISC_ID = 3,
        VAL_BAD_SVR_PORT = 4,
        VAL_BAD_DISC_PORT = 5,
        VAL_BAD_LIC_KEY = 6,
        VAL_BAD_STORE_WT = 7,
        VAL_BAD_AUTO_JOIN = 8,
        VAL_SAME_PORTS = 9,
        VAL_NULL_HOST_SUBNET = 10,
        VAL_NO_SUBNET_FOUND = 11,
        VAL_BAD_NET_INTERFACE = 12,
        CMD_MIN = 14,
        JOIN_BAD_PARAMS = 15,
        JOIN_MAX_ACTIVE = 16,
        JOIN_NOT_INACTIVE = 17,
        JOIN_BUSY = 18,
        LEAVE_NOT_ACTIVE = 19,
        LEAVE_BUSY = 20,
        STORE_NOT_ACTIVE = 21,
        TEST_FAILED = 22,
        TEST_NOT_STARTED = 23,
        IN_PROGRESS = 24,
        REMSTORE_NOT_ACTIVE = 25,
        VAL_BAD_MAX_MEM = 26,
        VAL_BAD_MAX_CACHE = 27,
        VAL_BAD_NET_PERF_FACTOR = 28,
        VAL_BAD_MAX_EVENT_TRIES = 29,
        VAL_BAD_FACTORY_PARAM = 30,
        VAL_BAD_LRU_THRESHOLD = 31,
        VAL_BAD_REMSTORE_NAME = 32,
        VAL_DUP_REMSTORE = 33,
        VAL_DUP_GATEWAY = 34,
        VAL_TOO_MANY_REMSTORES = 35,
        VAL_TOO_MANY_GATEWAYS = 36,
        NOT_FOUND = 37,
        VAL_BAD_SSL_SVR_PORT = 38,
        VAL_DUP_SSL_SVR_PORT = 39,
        VAL_INVALID_PARAM = 40,
        VAL_BAD_INT_PORT = 47,
        VAL_CANT_INIT = 50,
        VAL_CANT_ACCESS = 57,
        VAL_LOW_STORE_MEM = 58,
        VAL_LOW_LOCAL_MEM = 59,
        VAL_NOT_LICENSED = 60,
        VAL_INTERNAL_ERROR = 61,
        VAL_TIMEOUT = 62,
        VAL_NOT_READY = 64,
        BR_IN_PROGRESS = 65,
        BR_FILE = 68,
        BR_BACKUP_FILE_EXISTS = 69,
        BR_BACKUP_OBJECT = 70,
        BR_RESTORE_FILES = 71,
        BR_RESTORE_OBJECT = 72,
        BR_BAD_ARGS_DIR_PATH = 73,
        VAL_BAD_NUM_PEERS = 95,
        VAL_BAD_PEER_IP = 96,
        VAL_DUP_PEER_IP = 97,
        VAL_BAD_STORE_NAME = 99,
        TOO_MANY_STORE_ACC = 101,
        VAL_BAD_STOREACC_OPCODE = 102,
        STORE_ACC_NOT_SELECTED = 103,
        MISSING_STORE_ACC_INFO = 104
    }
}
