/*
 * Looks up localized message text by key through one lazily created ResourceManager. That manager
 * reads the "Sydavan.ClientMgt.StringResources" resources embedded in this class's own assembly.
 * Each static property passes its own name as the key to GetString, which goes through the
 * ResourceManager property, so the first property read anywhere creates the shared manager. Text
 * is fetched again on every property read, and this class stores no per-property copy. The lookup
 * uses the calling thread's current UI culture, so the same property can return different text on
 * threads with different UI cultures.
 */
namespace Sydavan.ClientMgt {
    using System.Text;
using System.Resources;

/// <summary>
/// Provides access to our string resources.
/// </summary>
internal class StringResources
{
    /// <summary>
    /// Shared by every lookup in the class. It stays null until the ResourceManager getter first
    /// runs, and after that it is never reset.
    /// </summary>
    private static ResourceManager _resMgr = null;

    /// <summary>
    /// Creates the manager with double-checked locking: an unlocked null test, then a second test
    /// under a lock on the StringResources Type object. Every caller therefore receives one shared
    /// instance.
    /// </summary>
    private static ResourceManager ResourceManager {
        get {
            // This fast path skips the lock once the manager exists, so ordinary lookups after the
            // first one take no lock.
            if (_resMgr == null)
                lock (typeof(StringResources)) {
                    // This check is needed because two threads can both see null at the outer test
                    // and then wait on the lock one after the other. Without it, the second thread
                    // would build a second manager and overwrite the first. With it, the second
                    // thread finds the first thread's instance and leaves it in place.
                    if (_resMgr == null)
                        _resMgr = new ResourceManager ("Sydavan.ClientMgt.StringResources",
                                                       typeof(StringResources).Assembly);
                }
            // The same instance comes back on every call after creation, whichever thread made it.
            return _resMgr;
        }
    }

    /// <summary>
    /// Returns the resource text stored under resourceName for the current UI culture, falling back
    /// through parent cultures. ResourceManager.GetString returns null when no entry with that name
    /// exists. It throws MissingManifestResourceException when no resource set can be found for the
    /// base name at all.
    /// </summary>
    public static string GetString(string resourceName) {
        // The key is case-sensitive here, so "ERR_HostNotWritable" and "ERR_HOSTNOTWRITABLE" are
        // different entries.
        return ResourceManager.GetString (resourceName);
    }   // end of GetString

    #region API-specific strings
    /// <summary>
    /// Each property in this block uses its own identifier, spelled exactly the same, as the string
    /// key, including the mixed-case ones below. Changing a literal without adding a resource entry
    /// of that exact name makes the property return null instead of failing at compile time.
    /// </summary>
    public static string ERR_BAD_DATE                        { get { return GetString("ERR_BAD_DATE");                        } }
    public static string ERR_BAD_HOST_ID                     { get { return GetString("ERR_BAD_HOST_ID");                     } }
    public static string ERR_BAD_HOSTINFO_ARG                { get { return GetString("ERR_BAD_HOSTINFO_ARG");                } }
    public static string ERR_CANT_CONNECT_LOCAL              { get { return GetString("ERR_CANT_CONNECT_LOCAL");              } }
    public static string ERR_CANT_CONNECT_REMOTE             { get { return GetString("ERR_CANT_CONNECT_REMOTE");             } }
    public static string ERR_CANT_CONNECT_REMOTE_IP          { get { return GetString("ERR_CANT_CONNECT_REMOTE_IP");          } }
    public static string ERR_CANT_CREATE                     { get { return GetString("ERR_CANT_CREATE");                     } }
    public static string ERR_CANT_OPEN                       { get { return GetString("ERR_CANT_OPEN");                       } }
    public static string ERR_COMMAND_IN_PROGRESS             { get { return GetString("ERR_COMMAND_IN_PROGRESS");             } }
    public static string ERR_COULDNT_SAVE                    { get { return GetString("ERR_COULDNT_SAVE");                    } }
    public static string ERR_DUPLICATE_GATEWAY               { get { return GetString("ERR_DUPLICATE_GATEWAY");               } }
    public static string ERR_DUPLICATE_REMOTE_STORE_NAME     { get { return GetString("ERR_DUPLICATE_REMOTE_STORE_NAME");     } }
    public static string ERR_GATEWAY_ALREADY_EXISTS          { get { return GetString("ERR_GATEWAY_ALREADY_EXISTS");          } }
    public static string ERR_HOST_ALREADY_ACTIVE_OR_JOINING  { get { return GetString("ERR_HOST_ALREADY_ACTIVE_OR_JOINING");  } }
    public static string ERR_HOST_ALREADY_INACTIVE_OR_LEAVING { get { return GetString("ERR_HOST_ALREADY_INACTIVE_OR_LEAVING"); }}
    public static string ERR_HOST_NOT_ACTIVE                 { get { return GetString("ERR_HOST_NOT_ACTIVE");                 } }
    public static string ERR_HOST_NOT_INACTIVE               { get { return GetString("ERR_HOST_NOT_INACTIVE");               } }
    public static string ERR_HostNotWritable                 { get { return GetString("ERR_HostNotWritable");                 } }
    public static string ERR_INVALID_AUTOJOIN_PARAMETER      { get { return GetString("ERR_INVALID_AUTOJOIN_PARAMETER");      } }
    public static string ERR_INVALID_FACTORY_PARAM_PARAMETER { get { return GetString("ERR_INVALID_FACTORY_PARAM_PARAMETER"); } }
    public static string ERR_INVALID_HOST_PARAMETERS         { get { return GetString("ERR_INVALID_HOST_PARAMETERS");         } }
    public static string ERR_INVALID_IP_ADDRESS              { get { return GetString("ERR_INVALID_IP_ADDRESS");              } }
    public static string ERR_INVALID_LICENSE_KEY             { get { return GetString("ERR_INVALID_LICENSE_KEY");             } }
    public static string ERR_INVALID_LRU_THRESHOLD_PARAMETER { get { return GetString("ERR_INVALID_LRU_THRESHOLD_PARAMETER"); } }
    public static string ERR_INVALID_MAX_CACHE_PARAMETER     { get { return GetString("ERR_INVALID_MAX_CACHE_PARAMETER");     } }
    public static string ERR_INVALID_MAX_EVENT_RETRY_PARAMETER { get { return GetString("ERR_INVALID_MAX_EVENT_RETRY_PARAMETER"); }}
    public static string ERR_INVALID_MEMORY                  { get { return GetString("ERR_INVALID_MEMORY");                  } }
    public static string ERR_INVALID_NET_PERF_FACTOR_PARAMETER { get { return GetString("ERR_INVALID_NET_PERF_FACTOR_PARAMETER"); } }
    public static string ERR_INVALID_PORT                    { get { return GetString("ERR_INVALID_PORT");                    } }
    public static string ERR_INVALID_REMOTE_STORE_NAME       { get { return GetString("ERR_INVALID_REMOTE_STORE_NAME");       } }
    public static string ERR_INVALID_STORE_WEIGHT            { get { return GetString("ERR_INVALID_STORE_WEIGHT");            } }
    public static string ERR_INVALID_SUBNET                  { get { return GetString("ERR_INVALID_SUBNET");                  } }
    public static string ERR_IpAddressNotDefinedForHost      { get { return GetString("ERR_IpAddressNotDefinedForHost");      } }
    public static string ERR_JOIN_BAD_LIC_KEY                { get { return GetString("ERR_JOIN_BAD_LIC_KEY");                } }
    public static string ERR_JOIN_BAD_PARAMS                 { get { return GetString("ERR_JOIN_BAD_PARAMS");                 } }
    public static string ERR_JOIN_BUSY                       { get { return GetString("ERR_JOIN_BUSY");                       } }
    public static string ERR_JOIN_MAX_ACTIVE                 { get { return GetString("ERR_JOIN_MAX_ACTIVE");                 } }
    public static string ERR_JOIN_NOT_INACTIVE               { get { return GetString("ERR_JOIN_NOT_INACTIVE");               } }
    public static string ERR_LEAVE_BUSY                      { get { return GetString("ERR_LEAVE_BUSY");                      } }
    public static string ERR_LEAVE_NOT_ACTIVE                { get { return GetString("ERR_LEAVE_NOT_ACTIVE");                } }
    public static string ERR_LOCAL_ONLY                      { get { return GetString("ERR_LOCAL_ONLY");                      } }
    public static string ERR_MAX_MEMORY_VALUE                { get { return GetString("ERR_MAX_MEMORY_VALUE");                } }
    public static string ERR_NULL_DATE                       { get { return GetString("ERR_NULL_DATE");                       } }
    public static string ERR_NULL_PARAMETER                  { get { return GetString("ERR_NULL_PARAMETER");                  } }
    public static string ERR_PORTS_MUST_BE_DIFFERENT         { get { return GetString("ERR_PORTS_MUST_BE_DIFFERENT");         } }
    public static string ERR_REMOTE_STORE_ALREADY_EXISTS     { get { return GetString("ERR_REMOTE_STORE_ALREADY_EXISTS");     } }
    public static string ERR_REMOTE_STORE_NOT_ACTIVE         { get { return GetString("ERR_REMOTE_STORE_NOT_ACTIVE");         } }
    public static string ERR_REMOTE_STORE_NOT_FOUND          { get { return GetString("ERR_REMOTE_STORE_NOT_FOUND");          } }
    /// <summary>
    /// Read by the test-store work item's status translation, which puts this text into a
    /// CantCompleteCommandException message. The two test properties just below are used the same
    /// way.
    /// </summary>
    public static string ERR_STORE_NOT_ACTIVE                { get { return GetString("ERR_STORE_NOT_ACTIVE");                } }
    public static string ERR_SUBMASK_ALL_ZEROS               { get { return GetString("ERR_SUBMASK_ALL_ZEROS");               } }
    public static string ERR_TEST_FAILED                     { get { return GetString("ERR_TEST_FAILED");                     } }
    public static string ERR_TEST_NOT_STARTED                { get { return GetString("ERR_TEST_NOT_STARTED");                } }
    public static string ERR_TOO_MANY_GATEWAYS               { get { return GetString("ERR_TOO_MANY_GATEWAYS");               } }
    public static string ERR_TOO_MANY_HOSTS                  { get { return GetString("ERR_TOO_MANY_HOSTS");                  } }
    public static string ERR_TOO_MANY_REMOTE_STORES          { get { return GetString("ERR_TOO_MANY_REMOTE_STORES");          } }
    /// <summary>
    /// The test-store work item concatenates the raw numeric status code directly after this text,
    /// with no separator added in code. So the resource text ends up as a prefix, and any spacing
    /// or punctuation before the number has to come from the resource itself.
    /// </summary>
    public static string ERR_UnexpectedCliMgtReturnCode      { get { return GetString("ERR_UnexpectedCliMgtReturnCode");      } }
    /// <summary>
    /// A fallback message for codes that a caller does not map to a more specific entry.
    /// </summary>
    public static string ERR_UNKNOWN_ERROR                   { get { return GetString("ERR_UNKNOWN_ERROR");                   } }
    public static string ERR_VAL_BAD_NET_INTERFACE           { get { return GetString("ERR_VAL_BAD_NET_INTERFACE");           } }
    public static string ERR_WRONG_STATE_IP                  { get { return GetString("ERR_WRONG_STATE_IP");                  } }
    public static string ERR_DUP_SSL_SVR_PORT                { get { return GetString("ERR_DUP_SSL_SVR_PORT");                  } }
	public static string ERR_BAD_SSL_SVR_PORT                { get { return GetString("ERR_BAD_SSL_SVR_PORT");                  } }
    #endregion API-specific strings

    #region BackRest strings
    /// <summary>
    /// Keys for backup and restore operations. Like every other property here, they are looked up
    /// through the same shared manager, so they depend on the same embedded resource base name.
    /// </summary>
    public static string ERR_CANT_REMOVE_GATEWAY             { get { return GetString("ERR_CANT_REMOVE_GATEWAY");      } }
    public static string ERR_INVALID_BR_PATH                 { get { return GetString("ERR_INVALID_BR_PATH");          } }
    public static string ERR_INVALID_BR_ID                   { get { return GetString("ERR_INVALID_BR_ID");            } }
    /// <summary>
    /// This entry and the two INFO_ failure entries further down go through the same error-style
    /// lookup, even though their keys carry an INFO_ prefix rather than ERR_.
    /// </summary>
    public static string INFO_BACKREST_COMPLETE              { get { return GetString("INFO_BACKREST_COMPLETE");       } }
    public static string ERR_BACKREST_BADARGS                { get { return GetString("ERR_BACKREST_BADARGS");         } }
    public static string ERR_BACKREST_CANT_INIT              { get { return GetString("ERR_BACKREST_CANT_INIT");       } }
    public static string ERR_BACKREST_CANT_OPEN              { get { return GetString("ERR_BACKREST_CANT_OPEN");       } }
    public static string ERR_BACKREST_CANT_ACCESS            { get { return GetString("ERR_BACKREST_CANT_ACCESS");     } }
    public static string ERR_BACKREST_NOT_LICENSED           { get { return GetString("ERR_BACKREST_NOT_LICENSED");    } }
    public static string ERR_BACKREST_INTERNAL_ERROR         { get { return GetString("ERR_BACKREST_INTERNAL_ERROR");  } }
    public static string ERR_BACKREST_IN_PROGRESS            { get { return GetString("ERR_BACKREST_IN_PROGRESS");     } }
    public static string ERR_BACKREST_LOW_MEM                { get { return GetString("ERR_BACKREST_LOW_MEM");         } }
    public static string ERR_BR_BAD_ARG_APP_ID               { get { return GetString("ERR_BR_BAD_ARG_APP_ID");        } }
    public static string ERR_BR_BAD_ARG_BOOL                 { get { return GetString("ERR_BR_BAD_ARG_BOOL");          } }
    public static string ERR_BR_BAD_ARG_DIR_PATH             { get { return GetString("ERR_BR_BAD_ARG_DIR_PATH");      } }
    public static string ERR_BR_BAD_ARG_FILE_ID              { get { return GetString("ERR_BR_BAD_ARG_FILE_ID");       } }
    public static string ERR_BR_BAD_ARG_NULL                 { get { return GetString("ERR_BR_BAD_ARG_NULL");          } }
    public static string ERR_BR_BAD_ARG_WRONG_OP             { get { return GetString("ERR_BR_BAD_ARG_WRONG_OP");      } }
    public static string INFO_BACKUP_FAILED                  { get { return GetString("INFO_BACKUP_FAILED");           } }
    public static string INFO_RESTORE_FAILED                 { get { return GetString("INFO_RESTORE_FAILED");          } }    
    public static string ERR_BR_TIMEOUT                      { get { return GetString("ERR_BR_TIMEOUT");               } }
    public static string ERR_BR_NOT_READY                    { get { return GetString("ERR_BR_NOT_READY");             } }
    public static string ERR_BR_BACKUP_FILE_EXISTS           { get { return GetString("ERR_BR_BACKUP_FILE_EXISTS");    } }
    public static string ERR_BR_FILE                         { get { return GetString("ERR_BR_FILE");                  } }
    public static string ERR_BR_BACKUP_OBJECT                { get { return GetString("ERR_BR_BACKUP_OBJECT");         } }
    public static string ERR_BR_RESTORE_FILES                { get { return GetString("ERR_BR_RESTORE_FILES");         } }
    public static string ERR_BR_LOW_LOCAL_MEM                { get { return GetString("ERR_BR_LOW_LOCAL_MEM");         } }
    public static string ERR_BR_RESTORE_OBJECT               { get { return GetString("ERR_BR_RESTORE_OBJECT");        } }
    public static string ERR_BR_NOT_IN_PROGRESS              { get { return GetString("ERR_BR_NOT_IN_PROGRESS");       } }
    #endregion backrest strings

    #region mirrortree strings
    /// <summary>
    /// Keys for the mirror-tree peer and store-access features. Several of them share the ERR_VAL_
    /// prefix used by ERR_VAL_BAD_NET_INTERFACE in the API-specific block, so that prefix does not
    /// tie a key to a single region.
    /// </summary>
    public static string ERR_TOO_MANY_PEERS                  { get { return GetString("ERR_TOO_MANY_PEERS");           } }
    public static string ERR_GROUP_COMMAND_LOCAL_ONLY        { get { return GetString("ERR_GROUP_COMMAND_LOCAL_ONLY"); } }
    public static string ERR_MTREE_CONNECTED                 { get { return GetString("ERR_MTREE_CONNECTED");          } }
    public static string ERR_MTREE_DISCONN                   { get { return GetString("ERR_MTREE_DISCONN");            } }
    public static string ERR_MTREE_NOT_ENABLED               { get { return GetString("ERR_MTREE_NOT_ENABLED");        } }
    public static string ERR_MTREE_COMM                      { get { return GetString("ERR_MTREE_COMM");               } }
    public static string ERR_MTREE_NOHOSTS                   { get { return GetString("ERR_MTREE_NOHOSTS");            } }
    public static string ERR_VAL_BAD_NUM_PEERS               { get { return GetString("ERR_VAL_BAD_NUM_PEERS");        } }
    public static string ERR_VAL_BAD_PEER_IP                 { get { return GetString("ERR_VAL_BAD_PEER_IP");          } }
    public static string ERR_VAL_DUP_PEER_IP                 { get { return GetString("ERR_VAL_DUP_PEER_IP");          } }
    public static string ERR_VAL_BAD_STORE_NAME              { get { return GetString("ERR_VAL_BAD_STORE_NAME");       } }
    public static string ERR_VAL_STORE_ACC_NOT_FOUND         { get { return GetString("ERR_VAL_STORE_ACC_NOT_FOUND");  } }
    public static string ERR_VAL_TOO_MANY_STORE_ACC          { get { return GetString("ERR_VAL_TOO_MANY_STORE_ACC");   } }
    public static string ERR_VAL_BAD_STOREACC_OPCODE         { get { return GetString("ERR_VAL_BAD_STOREACC_OPCODE");  } }
    public static string ERR_VAL_STORE_NOT_SELECTED          { get { return GetString("ERR_VAL_STORE_NOT_SELECTED");   } }
    public static string ERR_MISSING_STORE_ACC_INFO          { get { return GetString("ERR_MISSING_STORE_ACC_INFO");   } }
    #endregion mirrortree strings

    #region baused strings
    /// <summary>
    /// These last two properties take their key from their own name too. A read that finds no
    /// matching entry returns null, so any caller that formats or concatenates the result has to
    /// expect null.
    /// </summary>
    public static string ERR_CANT_READ         { get { return GetString("ERR_CANT_READ");    } }
    public static string ERR_NOT_LICENSED      { get { return GetString("ERR_NOT_LICENSED"); } }
    #endregion baused strings

} // end of StringResources
} // end of namespace
