/*
 * Defines the client's exception types and a static table of localized error messages. Each
 * exception is a thin subclass of CachedDataAccessorException that only forwards the four standard
 * constructors. Message text comes from StringResources: each public static property passes its
 * own name to GetString, which reads through a lazily built ResourceManager. That manager is
 * created once under a lock. Before it is published, every public static property name is checked
 * against the resources, so a property with no matching entry makes the first lookup fail instead
 * of returning null later.
 */
namespace Sydavan
{
namespace Client
{
using System;
using System.Data;
using System.Web;
using System.Security.Permissions;

    /// <summary>
    /// Every exception class here has the same four constructors: parameterless, message, message
    /// plus inner exception, and the protected constructor the runtime calls to rebuild the
    /// exception from a SerializationInfo. Removing that last one would stop these Serializable
    /// types from being deserialized.
    /// </summary>
    [System.Serializable]
	public class CachedObjectLockedException : CachedDataAccessorException
	{
		public CachedObjectLockedException()  {}
		public CachedObjectLockedException(string message) : base(message) {}
		public CachedObjectLockedException(string message, System.Exception inner) : base(message,inner) {}
		protected CachedObjectLockedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}

    [System.Serializable]
	public class CachedObjectNotLockedException : CachedDataAccessorException
	{
		public CachedObjectNotLockedException()  {}
		public CachedObjectNotLockedException(string message) : base(message) {}
		public CachedObjectNotLockedException(string message, System.Exception inner) : base(message,inner) {}
		protected CachedObjectNotLockedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}

    [System.Serializable]
	public class CachedObjectNotFoundException : CachedDataAccessorException
	{
		public CachedObjectNotFoundException()  {}
		public CachedObjectNotFoundException(string message) : base(message) {}
		public CachedObjectNotFoundException(string message, System.Exception inner) : base(message,inner) {}
		protected CachedObjectNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}

    [System.Serializable]
	public class CachedObjectAlreadyExistsException : CachedDataAccessorException
	{
		public CachedObjectAlreadyExistsException()  {}
		public CachedObjectAlreadyExistsException(string message) : base(message) {}
		public CachedObjectAlreadyExistsException(string message, System.Exception inner) : base(message,inner) {}
		protected CachedObjectAlreadyExistsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}

    [System.Serializable]
	public class CacheAccessNotLicensedException : CachedDataAccessorException
	{
		public CacheAccessNotLicensedException()  {}
		public CacheAccessNotLicensedException(string message) : base(message) {}
		public CacheAccessNotLicensedException(string message, System.Exception inner) : base(message,inner) {}
		protected CacheAccessNotLicensedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}

    [System.Serializable]
	public class StateServerUnavailableException : CachedDataAccessorException
	{
		public StateServerUnavailableException()  {}
		public StateServerUnavailableException(string message) : base(message) {}
		public StateServerUnavailableException(string message, System.Exception inner) : base(message,inner) {}
		protected StateServerUnavailableException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// The public static properties serve as message accessors and also as the list of resource
	/// names that initialization validates, so the property set and the resource file must stay in
	/// step.
	/// </summary>
	internal class StringResources
	{
		/// <summary>
		/// Null until the first access to ResourceManager finishes initialization; it is assigned
		/// only once, inside the lock, after validation has passed.
		/// </summary>
		private static System.Resources.ResourceManager _resMgr;

		private static System.Resources.ResourceManager ResourceManager {
			get {
				// A first test without the lock, so that once initialization is done every call
				// returns the cached manager without locking.
				if (_resMgr == null)
				{
					// The Monitor ensures only a single thread does this one
					// time initialization, which would typically happen at the
					// first GetString call.
					System.Type thisType = typeof(StringResources);
					// Locks on the type object, so threads that all saw null queue here; the first
					// builds the manager and the rest find it set when they re-test.
					lock (thisType) {
					    // Test again to ensure still no resource manager object
					    if (_resMgr == null)
		                {
			                // The Type overload takes the type's full name,
			                // Sydavan.Client.StringResources, as the base name and reads resources
			                // from this type's assembly, so the embedded resources must carry that
			                // name.
			                System.Resources.ResourceManager resMgr = new System.Resources.ResourceManager(thisType);
							// Check that all properties defined for this object really do exist
				            System.Reflection.PropertyInfo [] pis = thisType.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
				            // The loop reads from the local resMgr rather than through the
				            // properties. Each property calls GetString, which would re-enter this
				            // getter while _resMgr is still null and recurse into initialization.
				            // Because the binding flags are Public | Static, the private
				            // ResourceManager property is left out of the check.
				            foreach (System.Reflection.PropertyInfo pi in pis) {
			                    if (resMgr.GetString(pi.Name) == null)
			                    {
                                    // Throwing here leaves _resMgr null, so every later access
                                    // repeats the check and throws again rather than running with
                                    // an incomplete table.
                                    throw new System.ApplicationException("Internal application inconsistency: no resource definition for " + pi.Name);
			                    }
				            }
							// Ensure all initialization is complete before publishing object
							System.Threading.Thread.MemoryBarrier();
			                // Assigning last, after the barrier, means a thread that passes the
			                // unlocked null test sees a manager that is already fully validated.
			                _resMgr = resMgr;
		                }
					}
				}
				return _resMgr;
			}
		}

		/// <summary>
		/// Looks the name up in the shared manager for the current UI culture. A name that has no
		/// matching property was never validated and may come back null.
		/// </summary>
		internal static string GetString(string resourceName)
		{
			return ResourceManager.GetString(resourceName);
		}

        /// <summary>
        /// Each property passes its own name as the resource key; for example, ERR_TooManyParents
        /// looks up "ERR_TooManyParents". Validation compares pi.Name with the resources, so
        /// renaming a property without renaming its resource entry makes initialization throw.
        /// </summary>
        public static string ERR_RetrieveFailedSydavanUnavail {
			get { return GetString("ERR_RetrieveFailedSydavanUnavail"); }
        }
        public static string ERR_TooManyParents {
			get { return GetString("ERR_TooManyParents"); }
        }
        public static string ERR_ObjLockedOnRetrieve {
			get { return GetString("ERR_ObjLockedOnRetrieve"); }
        }
        public static string ERR_LockFailedSydavanUnavail {
			get { return GetString("ERR_LockFailedSydavanUnavail"); }
        }
        public static string ERR_LockRetryIntervalRange {
			get { return GetString("ERR_LockRetryIntervalRange"); }
        }
        public static string ERR_UpdateFailedNotFound {
			get { return GetString("ERR_UpdateFailedNotFound"); }
        }
        public static string ERR_BadDependencyKey {
			get { return GetString("ERR_BadDependencyKey"); }
        }
        public static string ERR_ReleaseFailedUnavail {
			get { return GetString("ERR_ReleaseFailedUnavail"); }
        }
        public static string ERR_ObjExistsFailedUnexpected {
			get { return GetString("ERR_ObjExistsFailedUnexpected"); }
        }
        public static string ERR_LockFailedUnexpected {
			get { return GetString("ERR_LockFailedUnexpected"); }
        }
        public static string ERR_ReleaseFailedUnexpected {
			get { return GetString("ERR_ReleaseFailedUnexpected"); }
        }
        public static string ERR_MaxLockAttemptsRange {
			get { return GetString("ERR_MaxLockAttemptsRange"); }
        }
        public static string ERR_AddFailedAlreadyExists {
			get { return GetString("ERR_AddFailedAlreadyExists"); }
        }
        public static string ERR_LockFailedNotFound {
			get { return GetString("ERR_LockFailedNotFound"); }
        }
        public static string ERR_InvalidByteArrayKey {
			get { return GetString("ERR_InvalidByteArrayKey"); }
        }
        public static string ERR_ClearFailedUnavail {
			get { return GetString("ERR_ClearFailedUnavail"); }
        }
        public static string ERR_AddFailedUnexpected {
			get { return GetString("ERR_AddFailedUnexpected"); }
        }
        public static string ERR_UpdateFailedUnexpected {
			get { return GetString("ERR_UpdateFailedUnexpected"); }
        }
        public static string ERR_InvalidAppName {
			get { return GetString("ERR_InvalidAppName"); }
        }
        public static string ERR_UnexpectedResult {
			get { return GetString("ERR_UnexpectedResult"); }
        }
        public static string ERR_AddFailedSydavanUnavail {
			get { return GetString("ERR_AddFailedSydavanUnavail"); }
        }
        public static string ERR_ZeroLengthStringKey {
			get { return GetString("ERR_ZeroLengthStringKey"); }
        }
        public static string ERR_RetrieveFailedNotFound {
			get { return GetString("ERR_RetrieveFailedNotFound"); }
        }
        public static string ERR_RemoveFailedUnexpected {
			get { return GetString("ERR_RemoveFailedUnexpected"); }
        }
        public static string ERR_ObjAlreadyLocked {
			get { return GetString("ERR_ObjAlreadyLocked"); }
        }
        public static string ERR_ObjExistsFailedUnavail {
			get { return GetString("ERR_ObjExistsFailedUnavail"); }
        }
        public static string ERR_ClearFailedUnexpected {
			get { return GetString("ERR_ClearFailedUnexpected"); }
        }
        public static string ERR_InvalidAppId {
			get { return GetString("ERR_InvalidAppId"); }
        }
        public static string ERR_RemoveFailedSydavanUnavail {
			get { return GetString("ERR_RemoveFailedSydavanUnavail"); }
        }
        public static string ERR_RemoveFailedLockLost {
			get { return GetString("ERR_RemoveFailedLockLost"); }
        }
        public static string ERR_CantUseSessionKey {
			get { return GetString("ERR_CantUseSessionKey"); }
        }
        public static string ERR_UpdateFailedNotLocked {
			get { return GetString("ERR_UpdateFailedNotLocked"); }
        }
        public static string ERR_NullDependency {
			get { return GetString("ERR_NullDependency"); }
        }
        public static string ERR_RetrieveFailedUnexpected {
			get { return GetString("ERR_RetrieveFailedUnexpected"); }
        }
        public static string ERR_UpdateFailedLockLost {
			get { return GetString("ERR_UpdateFailedLockLost"); }
        }
        public static string ERR_LockFailedUnexpectedResult {
			get { return GetString("ERR_LockFailedUnexpectedResult"); }
        }
        public static string ERR_UpdateFailedSydavanUnavail {
			get { return GetString("ERR_UpdateFailedSydavanUnavail"); }
        }
        public static string ERR_AddFailedMaxRetries {
			get { return GetString("ERR_AddFailedMaxRetries"); }
        }
        /// <summary>
        /// A new message needs both a property of this form and a resource entry with exactly the
        /// same name, or the first lookup of any message will fail.
        /// </summary>
        public static string ERR_NotLicensed {
			get { return GetString("ERR_NotLicensed"); }
        }
	}
}
}
