/*
 * Provides the base for queued asynchronous requests: each work item carries an MgtiAsyncResult
 * built from the caller's state plus an AsyncCallback, and subclasses supply DoWork. The
 * TranslateStatus overloads and TranslateBackRestStatus turn integer status codes into exceptions.
 * When the status alone is not enough they read a detail code from mgt_cli.Climgt_get_last_errval,
 * and for unmatched positive statuses they return null. WorkItemQueue keys a Hashtable with
 * WorkItemComparer, so an item equivalent to one already waiting is linked behind that head item
 * rather than queued again. Dequeue drops the head from the table, letting later equivalent items
 * start a new entry.
 */
using System;
namespace Sydavan.ClientMgt {
    using static Utility;
    using Sydavan.ClientMgt.PInvoke;
    /// <summary>
    /// Subclasses implement DoWork and, to take part in merging, override IsEquivalentRequest and
    /// GetRequestHashCode together.
    /// </summary>
    internal abstract class WorkItem : IDisposable {
        /// <summary>
        /// Created once in the constructor from asyncState and exposed unchanged through
        /// AsyncResult.
        /// </summary>
        private MgtiAsyncResult _asyncResult;
        private AsyncCallback _callback;
        private WorkItem linkedWorkItem;// reference to the next (equivalent) work item behind me in the queue

        private bool disposedValue; // To detect redundant calls

        /// <summary>
        /// Every work item starts unchained: linkedWorkItem is set only when WorkItemQueue links an
        /// equivalent item behind it.
        /// </summary>
        protected WorkItem(AsyncCallback callback, object asyncState) {
            _asyncResult = new MgtiAsyncResult(asyncState);
            _callback = callback;
            linkedWorkItem = null;
        }

        public abstract void DoWork();

        /// <summary>
        /// Host-aware mapping. The label put into messages depends on host_id: MGTI_ALL_HOSTS gives
        /// "The local store", MGTI_THIS_HOST gives "The local host", and any other value is
        /// converted to an IP address string. The label fills the CANT_ACCESS and CANT_COMPLETE
        /// messages.
        /// </summary>
        protected virtual Exception TranslateStatus(UInt32 host_id, int status) {
            String remoteIP = null;
            if (host_id == mgt_info_Literals.MGTI_ALL_HOSTS) {
                remoteIP = "The local store";
            } else if (host_id == mgt_info_Literals.MGTI_THIS_HOST) {
                remoteIP = "The local host";
            } else {
                remoteIP = Utility.IPAddressFromUInt(host_id).ToString();
            }
            // The status is passed on before the switch, so it is reported for every call,
            // including positive statuses that map to null.
            StateChangeServices.Instance.UpdateLocalHostStatus(status);
            switch ((StateServerErrors)status) {
                case StateServerErrors.CANT_OPEN:
                    return new LocalSvcConnectionException(StringResources.ERR_CANT_CONNECT_LOCAL);
                case StateServerErrors.CANT_ACCESS:
                    return new RemoteHostConnectionException(String.Format(StringResources.ERR_CANT_CONNECT_REMOTE_IP, remoteIP));
                case StateServerErrors.BAD_VALUE:
                    // The detail for BAD_VALUE comes from Climgt_get_last_errval, not from status.
                    return new CliMgtParameterException((BadParameterErrorValues)mgt_cli.Climgt_get_last_errval());
                case StateServerErrors.CANT_COMPLETE:
                    // GetCantCompleteReasonFmt chooses the format from the last error value. If
                    // the chosen string has no placeholder, String.Format simply ignores remoteIP.
                    return new CantCompleteCommandException(
                        String.Format(GetCantCompleteReasonFmt(), remoteIP));
                case StateServerErrors.BAD_ARGS:
                    return new ArgumentException(StringResources.ERR_BAD_HOSTINFO_ARG);
                case StateServerErrors.CANT_INITIALIZE:
                    // CANT_INITIALIZE, CANT_CREATE and CANT_ALLOCATE chain by goto case down to
                    // BUSY, which shares the default branch. They therefore get the same result as
                    // an unknown code.
                    goto case StateServerErrors.CANT_CREATE;
                case StateServerErrors.CANT_READ:
                    return new ClientManagementException(StringResources.ERR_CANT_READ);
                case StateServerErrors.CANT_CREATE:
                    goto case StateServerErrors.CANT_ALLOCATE;
                case StateServerErrors.CANT_ALLOCATE:
                    goto case StateServerErrors.BUSY;
                case StateServerErrors.BUSY:
                default:
                    // A null result means there is no exception to raise. For example, status 1
                    // with no matching case returns null, while an unmatched -99 gives a
                    // NotSupportedException whose message ends in "-99".
                    if (status > 0)
                        return null;
                    return new NotSupportedException(StringResources.ERR_UnexpectedCliMgtReturnCode + status.ToString());
            }
        }

        /// <summary>
        /// Uses the one-argument mapping, not the host-aware one, so no host label is built and no
        /// status update is made.
        /// </summary>
        protected virtual Exception TranslateStatus(MGTI_ERR status) {
            return TranslateStatus((int)status);
        }


        /// <summary>
        /// Host-independent mapping. Unlike the host-aware overload, it does not call
        /// UpdateLocalHostStatus, and it covers store, license and gateway codes as well.
        /// </summary>
        protected virtual Exception TranslateStatus(int status) {
            // Figure out what type of response returned
            switch ((StateServerErrors)status) {
                // Server state errors
                case StateServerErrors.CANT_OPEN:
                    return new LocalSvcConnectionException(StringResources.ERR_CANT_OPEN);
                case StateServerErrors.LOCAL_ONLY:
                    return new NonLocalHostException(StringResources.ERR_LOCAL_ONLY);
                case StateServerErrors.CANT_COMPLETE:
                    // The message comes from GetSubcodeMessage applied to the last error value, so
                    // CANT_COMPLETE can carry many different texts.
                    return new CantCompleteCommandException(GetSubcodeMessage((BadParameterErrorValues)mgt_cli.Climgt_get_last_errval()));
                case StateServerErrors.CANT_CREATE:
                    return new CantCreateException((BadParameterErrorValues)mgt_cli.Climgt_get_last_errval());
                case StateServerErrors.BAD_VALUE:
                    // BAD_VALUE and BAD_ARGS both produce a CliMgtParameterException carrying the
                    // last error value.
                    goto case StateServerErrors.BAD_ARGS;
                case StateServerErrors.BAD_ARGS:
                    return new CliMgtParameterException((BadParameterErrorValues)mgt_cli.Climgt_get_last_errval());
                case StateServerErrors.LICENSE:
                    // The sscd returns this code is when one of the GEO
                    // license type API's is called without the license.
                    return new GeoServerNotLicensedException();
                case StateServerErrors.CANT_WRITE:
                    return new CantWriteException((BadParameterErrorValues)mgt_cli.Climgt_get_last_errval());
                case StateServerErrors.ALREADY_EXISTS:
                    return new RemoteStoreAlreadyExistsException(StringResources.ERR_REMOTE_STORE_ALREADY_EXISTS);
                case StateServerErrors.NOT_FOUND:
                    return new RemoteStoreNotFoundException(StringResources.ERR_REMOTE_STORE_NOT_FOUND);
                case StateServerErrors.CANT_REMOVE:
                    return new CantRemoveGatewayException(StringResources.ERR_CANT_REMOVE_GATEWAY);
                default:
                    if (status > 0)
                        return null;
                    return new NotSupportedException(StringResources.ERR_UnexpectedCliMgtReturnCode + status.ToString());
            }
        }


        /// <summary>
        /// Mapping used for BackRest statuses. Only CANT_COMPLETE consults the detail code; other
        /// listed codes map directly, and unmatched ones follow the same
        /// null-or-NotSupportedException rule as the other overloads.
        /// </summary>
        protected virtual Exception TranslateBackRestStatus(int status) {
            // Figure out what type of response returned
            switch (((StateServerErrors)status)) {
                // Server state errors
                case StateServerErrors.BAD_ARGS:
                    return new ArgumentException(StringResources.ERR_BACKREST_BADARGS);
                case StateServerErrors.CANT_INITIALIZE:
                    return new CantInitializeException(StringResources.ERR_BACKREST_CANT_INIT);
                case StateServerErrors.CANT_OPEN:
                    return new LocalSvcConnectionException(StringResources.ERR_BACKREST_CANT_OPEN);
                case StateServerErrors.CANT_COMPLETE:
                    // The subcode is read as a BackRestErrorValues, so the same native last-error
                    // value is interpreted with a different enum than in TranslateStatus.
                    BackRestErrorValues subcode = (BackRestErrorValues)mgt_cli.Climgt_get_last_errval();
                    switch (subcode) {
                        case BackRestErrorValues.ERR_BR_CANT_INIT:
                            return new CantInitializeException(StringResources.ERR_BACKREST_CANT_INIT);
                        case BackRestErrorValues.ERR_BR_BAD_ARG_APP_ID:
                            return new ArgumentException(StringResources.ERR_BR_BAD_ARG_APP_ID);
                        case BackRestErrorValues.ERR_BR_BAD_ARG_BOOL:
                            return new ArgumentException(StringResources.ERR_BR_BAD_ARG_BOOL);
                        case BackRestErrorValues.ERR_BR_BAD_ARG_DIR_PATH:
                            return new BackRestArgumentException(StringResources.ERR_BR_BAD_ARG_DIR_PATH);
                        case BackRestErrorValues.ERR_BR_BAD_ARG_FILE_ID:
                            return new BackRestArgumentException(StringResources.ERR_BR_BAD_ARG_FILE_ID);
                        case BackRestErrorValues.ERR_BR_BAD_ARG_NULL:
                            return new BackRestArgumentException(StringResources.ERR_BR_BAD_ARG_NULL);
                        case BackRestErrorValues.ERR_BR_BAD_ARG_WRONG_OP:
                            return new BackRestArgumentException(StringResources.ERR_BR_BAD_ARG_WRONG_OP);
                        case BackRestErrorValues.ERR_BR_CANT_ACCESS:
                            return new LocalSvcConnectionException(StringResources.ERR_BACKREST_CANT_ACCESS);
                        case BackRestErrorValues.ERR_BR_NOT_LICENSED:
                            return new MgtPackNotLicensedException(StringResources.ERR_BACKREST_NOT_LICENSED);
                        case BackRestErrorValues.ERR_BR_INTERNAL_ERROR:
                            return new ClientManagementException(StringResources.ERR_BACKREST_INTERNAL_ERROR);
                        case BackRestErrorValues.ERR_BR_IN_PROGRESS:
                            return new InvalidOperationException(StringResources.ERR_BACKREST_IN_PROGRESS);
                        case BackRestErrorValues.ERR_BR_LOW_STORE_MEM:
                            return new ClientManagementException(StringResources.ERR_BACKREST_LOW_MEM);
                        case BackRestErrorValues.ERR_BR_LOW_LOCAL_MEM:
                            return new ClientManagementException(StringResources.ERR_BR_LOW_LOCAL_MEM);
                        case BackRestErrorValues.ERR_BR_TIMEOUT:
                            return new ClientManagementException(StringResources.ERR_BR_TIMEOUT);
                        case BackRestErrorValues.ERR_BR_NOT_IN_PROGRESS:
                            return new ClientManagementException(StringResources.ERR_BR_NOT_IN_PROGRESS);
                        default:
                            // For an unlisted subcode, enum ToString gives the member name when
                            // one is defined, and the number otherwise.
                            return new NotSupportedException(StringResources.ERR_UnexpectedCliMgtReturnCode + subcode.ToString());
                    }
                case StateServerErrors.CANT_CREATE:
                    // CANT_CREATE is sent to default, so it becomes null when positive and a
                    // NotSupportedException otherwise.
                    goto default;
                default:
                    if (status > 0)
                        return null;

                    return new NotSupportedException(StringResources.ERR_UnexpectedCliMgtReturnCode + status.ToString());
            }
        }







        /// <summary>
        /// Reads the last error value on each call and returns a format string for String.Format.
        /// ERR_VAL_NULL and every unlisted value fall back to ERR_WRONG_STATE_IP.
        /// </summary>
        private static String GetCantCompleteReasonFmt() {
            String idFmt;

            switch ((BadParameterErrorValues)mgt_cli.Climgt_get_last_errval()) {
                case BadParameterErrorValues.ERR_VAL_NULL: idFmt = StringResources.ERR_WRONG_STATE_IP;
                    break;
                case BadParameterErrorValues.ERR_JOIN_BAD_LIC_KEY:
                    idFmt = StringResources.ERR_JOIN_BAD_LIC_KEY;
                    break;
                case BadParameterErrorValues.ERR_JOIN_BAD_PARAMS:
                    idFmt = StringResources.ERR_JOIN_BAD_PARAMS;
                    break;
                case BadParameterErrorValues.ERR_JOIN_MAX_ACTIVE:
                    idFmt = StringResources.ERR_JOIN_MAX_ACTIVE;
                    break;
                case BadParameterErrorValues.ERR_JOIN_NOT_INACTIVE:
                    idFmt = StringResources.ERR_JOIN_NOT_INACTIVE;
                    break;
                case BadParameterErrorValues.ERR_JOIN_BUSY:
                    idFmt = StringResources.ERR_JOIN_BUSY;
                    break;
                case BadParameterErrorValues.ERR_LEAVE_NOT_ACTIVE:
                    idFmt = StringResources.ERR_LEAVE_NOT_ACTIVE;
                    break;
                case BadParameterErrorValues.ERR_LEAVE_BUSY:
                    idFmt = StringResources.ERR_LEAVE_BUSY;
                    break;
                case BadParameterErrorValues.ERR_MTREE_CONNECTED:
                    idFmt = StringResources.ERR_MTREE_CONNECTED;
                    break;
                case BadParameterErrorValues.ERR_MTREE_DISCONN:
                    idFmt = StringResources.ERR_MTREE_DISCONN;
                    break;
                case BadParameterErrorValues.ERR_MTREE_NOT_ENABLED:
                    idFmt = StringResources.ERR_MTREE_NOT_ENABLED;
                    break;
                case BadParameterErrorValues.ERR_MTREE_COMM:
                    idFmt = StringResources.ERR_MTREE_COMM;
                    break;
                case BadParameterErrorValues.ERR_MTREE_NOHOSTS:
                    idFmt = StringResources.ERR_MTREE_NOHOSTS;
                    break;
                default:
                    idFmt = StringResources.ERR_WRONG_STATE_IP;
                    break;
            }
            return idFmt;
        }




        /// <summary>
        /// The BadParameterErrorValues argument is cast to MGTI_ERR, so the match is on the numeric
        /// value. Several codes share a message: both port codes and VAL_BAD_INT_PORT give
        /// ERR_INVALID_PORT, for example. Anything unlisted gives ERR_UNKNOWN_ERROR.
        /// </summary>
        public static string GetSubcodeMessage(BadParameterErrorValues parameter) {
            switch ((MGTI_ERR)parameter) {
                case MGTI_ERR.VAL_BAD_DISC_ID:
                    return StringResources.ERR_INVALID_IP_ADDRESS;
                case MGTI_ERR.VAL_BAD_DISC_PORT:
                    return StringResources.ERR_INVALID_PORT;
                case MGTI_ERR.VAL_BAD_HOST_ID:
                    return StringResources.ERR_INVALID_IP_ADDRESS;
                case MGTI_ERR.VAL_BAD_LIC_KEY:
                    return StringResources.ERR_INVALID_LICENSE_KEY;
                case MGTI_ERR.VAL_BAD_MAX_MEM:
                    return StringResources.ERR_INVALID_MEMORY;
                case MGTI_ERR.MGTI_SUCCESS_NO_STATS:
                    return StringResources.ERR_INVALID_SUBNET;
                case MGTI_ERR.VAL_BAD_SVR_PORT:
                    return StringResources.ERR_INVALID_PORT;
                case MGTI_ERR.VAL_NO_SUBNET_FOUND:
                    return StringResources.ERR_INVALID_SUBNET;
                case MGTI_ERR.VAL_NULL_HOST_SUBNET:
                    return StringResources.ERR_SUBMASK_ALL_ZEROS;
                case MGTI_ERR.VAL_SAME_PORTS:
                    return StringResources.ERR_PORTS_MUST_BE_DIFFERENT;
                case MGTI_ERR.VAL_BAD_NET_INTERFACE:
                    return StringResources.ERR_VAL_BAD_NET_INTERFACE;
                case MGTI_ERR.VAL_NULL:
                    return StringResources.ERR_NULL_PARAMETER;
                case MGTI_ERR.VAL_BAD_STORE_WT:
                    return StringResources.ERR_INVALID_STORE_WEIGHT;
                case MGTI_ERR.VAL_BAD_AUTO_JOIN:
                    return StringResources.ERR_INVALID_AUTOJOIN_PARAMETER;
                case MGTI_ERR.CMD_MIN:
                    return StringResources.ERR_INVALID_LICENSE_KEY;
                case MGTI_ERR.JOIN_BAD_PARAMS:
                    return StringResources.ERR_INVALID_HOST_PARAMETERS;
                case MGTI_ERR.JOIN_MAX_ACTIVE:
                    return StringResources.ERR_TOO_MANY_HOSTS;
                case MGTI_ERR.JOIN_NOT_INACTIVE:
                    return StringResources.ERR_HOST_NOT_INACTIVE;
                case MGTI_ERR.JOIN_BUSY:
                    return StringResources.ERR_HOST_ALREADY_ACTIVE_OR_JOINING;
                case MGTI_ERR.LEAVE_NOT_ACTIVE:
                    return StringResources.ERR_HOST_NOT_ACTIVE;
                case MGTI_ERR.LEAVE_BUSY:
                    return StringResources.ERR_HOST_ALREADY_INACTIVE_OR_LEAVING;
                case MGTI_ERR.VAL_BAD_MAX_CACHE:
                    return StringResources.ERR_INVALID_MAX_CACHE_PARAMETER;
                case MGTI_ERR.VAL_BAD_NET_PERF_FACTOR:
                    return StringResources.ERR_INVALID_NET_PERF_FACTOR_PARAMETER;
                case MGTI_ERR.VAL_BAD_MAX_EVENT_TRIES:
                    return StringResources.ERR_INVALID_MAX_EVENT_RETRY_PARAMETER;
                case MGTI_ERR.VAL_BAD_FACTORY_PARAM:
                    return StringResources.ERR_INVALID_FACTORY_PARAM_PARAMETER;
                case MGTI_ERR.VAL_BAD_LRU_THRESHOLD:
                    return StringResources.ERR_INVALID_LRU_THRESHOLD_PARAMETER;
                case MGTI_ERR.VAL_BAD_REMSTORE_NAME:
                    return StringResources.ERR_INVALID_REMOTE_STORE_NAME;
                case MGTI_ERR.VAL_DUP_REMSTORE:
                    return StringResources.ERR_DUPLICATE_REMOTE_STORE_NAME;
                case MGTI_ERR.VAL_DUP_GATEWAY:
                    return StringResources.ERR_DUPLICATE_GATEWAY;
                case MGTI_ERR.VAL_TOO_MANY_REMSTORES:
                    return StringResources.ERR_TOO_MANY_REMOTE_STORES;
                case MGTI_ERR.VAL_TOO_MANY_GATEWAYS:
                    return StringResources.ERR_TOO_MANY_GATEWAYS;
                case MGTI_ERR.VAL_BAD_SSL_SVR_PORT:
                    return StringResources.ERR_BAD_SSL_SVR_PORT;
                case MGTI_ERR.VAL_DUP_SSL_SVR_PORT:
                    return StringResources.ERR_DUP_SSL_SVR_PORT;
                case MGTI_ERR.STORE_NOT_ACTIVE:
                    return StringResources.ERR_STORE_NOT_ACTIVE;
                case MGTI_ERR.TEST_FAILED:
                    return StringResources.ERR_TEST_FAILED;
                case MGTI_ERR.TEST_NOT_STARTED:
                    return StringResources.ERR_TEST_NOT_STARTED;
                case MGTI_ERR.IN_PROGRESS:
                    return StringResources.ERR_COMMAND_IN_PROGRESS;
                case MGTI_ERR.REMSTORE_NOT_ACTIVE:
                    return StringResources.ERR_REMOTE_STORE_NOT_ACTIVE;
                case MGTI_ERR.VAL_BAD_INT_PORT:
                    return StringResources.ERR_INVALID_PORT;
                case MGTI_ERR.VAL_BAD_NUM_PEERS:
                    return StringResources.ERR_VAL_BAD_NUM_PEERS;
                case MGTI_ERR.VAL_BAD_PEER_IP:
                    return StringResources.ERR_VAL_BAD_PEER_IP;
                case MGTI_ERR.VAL_DUP_PEER_IP:
                    return StringResources.ERR_VAL_DUP_PEER_IP;
                case MGTI_ERR.VAL_BAD_STORE_NAME:
                    return StringResources.ERR_VAL_BAD_STORE_NAME;
                case MGTI_ERR.TOO_MANY_STORE_ACC:
                    return StringResources.ERR_VAL_TOO_MANY_STORE_ACC;
                case MGTI_ERR.VAL_BAD_STOREACC_OPCODE:
                    return StringResources.ERR_VAL_BAD_STOREACC_OPCODE;
                case MGTI_ERR.STORE_ACC_NOT_SELECTED:
                    return StringResources.ERR_VAL_STORE_NOT_SELECTED;
                case MGTI_ERR.MISSING_STORE_ACC_INFO:
                    return StringResources.ERR_MISSING_STORE_ACC_INFO;
                default:
                    return StringResources.ERR_UNKNOWN_ERROR;
            }
        }

        //------------------------------------END OF STATIC-------------

        public MgtiAsyncResult AsyncResult {
            get {
                return _asyncResult;
            }
        }

        public AsyncCallback Callback {
            // The callback stored at construction; it may be null if the caller passed none.
            get {
                return _callback;
            }
        }

        #region "Work Item Equality"

        // Those deriving from WorkItem should override
        internal virtual bool IsEquivalentRequest(Object workItem) {
            // The default answer is false, so a work item that does not override this is never
            // merged with another in WorkItemQueue.
            return false;
        }

        // Important: those overriding IsEquavlentRequest *must* override GetRequestHashCode to ensure
        // that equivalent work item requests collate into the same hash code if they are found to be
        // equivalent in IsEquavletRequest
        internal virtual int GetRequestHashCode() {
            // All items that do not override this share hash code 0. That is consistent with
            // IsEquivalentRequest returning false, because equal hashes alone never merge items.
            return 0;
        }

        /// <summary>
        /// Inserts the new item directly after this one, ahead of any already linked. For example,
        /// with A queued, adding B gives A→B, and then adding C gives A→C→B, so after the first
        /// link the chain is not in arrival order.
        /// </summary>
        internal void AddEquivalentWorkItem(WorkItem workItem) {
            workItem.linkedWorkItem = this.linkedWorkItem;
            this.linkedWorkItem = workItem;
        }

        /// <summary>
        /// Returns null at the end of the chain; walking from a dequeued head visits every item
        /// merged into it.
        /// </summary>
        internal WorkItem NextEquivalentWorkItem() {
            return this.linkedWorkItem;
        }

        #endregion

        #region "IDisposable Support"
        // This code added by Visual Basic to correctly implement the disposable pattern.
        protected virtual void Dispose(bool disposing) {
            // The base class releases nothing; it only records the first call, so later calls are
            // no-ops.
            if (!this.disposedValue) {
                this.disposedValue = true;
            }
        }

        // This code added by Visual Basic to correctly implement the disposable pattern.
        public void Dispose() {
            // Do not change this code. Put cleanup code in Dispose(ByVal disposing As Boolean) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion



        // mgt lib constants
        internal const int NORMAL = 1;
        /// <summary>
        /// ADD_ITEM and ADD_OR_MODIFY_ITEM share the value false, so any flag they are passed as
        /// cannot tell them apart.
        /// </summary>
        internal const bool ADD_ITEM = false;
        internal const bool REMOVE_ITEM = true;
        internal const bool ADD_OR_MODIFY_ITEM = false;

    }

    #region "WorkItemSorting"


    /// <summary>
    /// Equality rules for the WorkItemQueue lookup table. Two objects are equal only if they have
    /// the same runtime type and the first one's IsEquivalentRequest accepts the second. Hash codes
    /// come from GetRequestHashCode. A null or non-WorkItem argument throws.
    /// </summary>
    internal class WorkItemComparer : System.Collections.IEqualityComparer
    {

        #region IEqualityComparer Members

        /// <summary>
        /// Not part of IEqualityComparer. It returns 0 for equivalent items and 1 for anything
        /// else, so it gives no ordering.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            // define for hash purposes
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }
            if (y == null)
            {
                throw new ArgumentNullException("y");
            }

            // only comparable work item
            Type tx = x.GetType();
            if (!(typeof(WorkItem).IsAssignableFrom(tx)))
            {
                throw new ArgumentException("WorkItem expected", "x");
            }
            Type ty = y.GetType();
            if (!(typeof(WorkItem).IsAssignableFrom(ty)))
            {
                throw new ArgumentException("WorkItem expected", "y");
            }
            // Exact type match is required: a subclass item and a base-class item are never equal
            // here, whatever IsEquivalentRequest would say.
            if (tx != ty)
            {
                return 1;
            }

            // defer to true equality comparer
            if (((WorkItem)(x)).IsEquivalentRequest(y))
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// The new modifier hides the static object.Equals(object, object); this instance method is
        /// the one IEqualityComparer calls.
        /// </summary>
        public new bool Equals(Object x, Object y)
        {
            // define for hashing purposes
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }
            if (y == null)
            {
                throw new ArgumentNullException("y");
            }

            // only comparable work item
            Type tx = x.GetType();
            if (!(typeof(WorkItem).IsAssignableFrom(tx)))
            {
                throw new ArgumentException("WorkItem expected", "x");
            }
            Type ty = y.GetType();
            if (!(typeof(WorkItem).IsAssignableFrom(ty)))
            {
                throw new ArgumentException("WorkItem expected", "y");
            }
            // Only x's IsEquivalentRequest is asked; y's override is never consulted.
            if (tx != ty)
            {
                return false;
            }

            // defer to true equality comparer
            if (((WorkItem)(x)).IsEquivalentRequest(y))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delegates to the item's own GetRequestHashCode, so equivalent items hash alike only if
        /// that override keeps them together.
        /// </summary>
        public int GetHashCode(Object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            if (!(typeof(WorkItem).IsAssignableFrom(obj.GetType())))
            {
                throw new ArgumentException("WorkItem expected", "obj");
            }

            return ((WorkItem)(obj)).GetRequestHashCode();
        }

        #endregion

    }
    #region "WorkItemQueue"


    /// <summary>
    /// A Queue that collapses equivalent work items. Only one item per equivalence class sits in
    /// the base queue, and later equivalent items hang off it through AddEquivalentWorkItem.
    /// </summary>
    internal class WorkItemQueue : System.Collections.Queue
    {

        #region "Member variables"

        /// <summary>
        /// Maps each head item currently in the base queue to itself; entries come and go with
        /// Enqueue and Dequeue.
        /// </summary>
        private System.Collections.Hashtable lookupTable;

        #endregion

        #region "Constructors"

        public WorkItemQueue()
        {
            // Use the hash table so we can correlate equivalent work items
            WorkItemComparer fetched = new WorkItemComparer();
            // Built with WorkItemComparer, so lookups match by request equivalence rather than by
            // reference.
            lookupTable = new System.Collections.Hashtable(fetched);
        }

        #endregion

        #region "Public methods"

        // treat work item queues as polymorphic with base class queue so we don't need to use explicit type
        public override void Enqueue(object obj)
        {
            // The Hashtable indexer returns null for a missing key. A null or non-WorkItem obj
            // makes the comparer throw before anything is queued.
            object matchedWorkItem = lookupTable[obj];
            if (matchedWorkItem != null)
            {
                // chain work item
                ((WorkItem)matchedWorkItem).AddEquivalentWorkItem((WorkItem)obj);
            }
            else
            {
                // Add fails on a duplicate key, but the lookup just above has already ruled one
                // out.
                lookupTable.Add(obj, obj);
                base.Enqueue(obj);
            }
        }

        public override object Dequeue()
        {
            // An empty queue makes base.Dequeue throw InvalidOperationException before the table
            // is touched.
            object workItem = base.Dequeue();
            // Removing the head means the next equivalent Enqueue starts a new head instead of
            // joining a chain that has already left the queue.
            lookupTable.Remove(workItem);
            return workItem;
        }

        #endregion
    }

    #endregion
}
#endregion
