/*
 * Wraps a DataAccessor that is bound to one cache key, turning its status codes and low-level
 * exceptions into the CachedDataAccessor exception family and adding lock retry loops with sleeps
 * between attempts. Each constructor checks the key and the 28-bit application ID, then builds the
 * DataAccessor subclass that matches the key type. Every instance method works through that one
 * accessor, and lock(this) makes threads that share the instance take turns. A caller must hold
 * the object lock, through AcquireLock or Retrieve(true), before Update or UpdateMetadata; Add,
 * Remove and RetrieveMetadata take the lock themselves when they need it. Static members register
 * the default application, clear or query namespaces, and pass expiry events from DataAccessor to
 * CachedObjExpired subscribers, who decide whether each object is renewed.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.IO;
using System.Text;

namespace Sydavan.Client
{
	/// <summary>
	/// Provides accessor methods for manipulating managed objects in the state server.
	/// </summary>
	/// <remarks>
	/// You construct a CachedDataAccessor object using the default key type (bytes, strings, or GUIDs).
	/// You also specify the application associated with the key by passing in either the application
	/// ID or the application name of a registered application. Use the provided methods to 'Add', 
	/// 'Update', 'Retrieve' and 'Remove' as usual. 
	/// 
	/// If you are writing code for a single application, you can use one of the constructors that has 
	/// no application specified. This sets the CachedDataAccessor's application namespace 
	/// to the Default App ID, which is set using a call to the RegisterAppId() or 
	/// RegisterAppName() methods.
	/// 
	/// An application ID or name must be provided for all keys types, except for keys that are of the 
	/// StateServerKey type. StateServerKey objects contain an application ID as part of their 
	/// key composition.
	/// </remarks>
	/// <seealso cref="DataAccessor"/>
	/// <seealso cref="StateServerKey"/>	
	///	<example>
	/// Here's an example of how you can save data to the cache in your managed code:
	///	<code>
	/// using Sydavan.Client;
	///	Guid appSessionKey = new Guid("{D5B91CE3-D01F-5230-98ED-15DE6D539C40}");
	/// CachedDataAccessor cachedObjAccessor = new CachedDataAccessor(appSessionKey);
	/// object objectToSave = LoadDatabaseObject(appSessionKey);
	/// // set absolute timeout of 1 hour
	/// cachedObjAccessor.Add(objectToSave, 60, true, true, CachedObjectPriority.Normal, null); 	
	///	</code>
	/// Here's an example of how you can retrieve an object from the cache in your 
	/// managed code, update it, and save it:
	///	<code>
	/// using Sydavan.Client;
	///	Guid appSessionKey = new Guid("{D5B91CE3-D01F-5230-98ED-15DE6D539C40}");
	/// CachedDataAccessor cachedObjAccessor = new CachedDataAccessor(appSessionKey);
	/// int timeoutInMinutes = 5; // 5 minute timeout period 
	///	// Retrieve acquires an exclusive lock
	/// object savedObject = cachedObjAccessor.Retrieve(true);
	/// if (savedObject != null)
	/// {
	///		// If the object is not locked, this will throw an exception:
	///		cachedObjAccessor.Update(savedObject);
	/// }
	///	// now refresh the object's lifetime and release the lock:
	/// cachedObjAccessor.Add(savedObject, timeoutInMinutes, true);
	/// </code>
	/// </example>
	public class CachedDataAccessor : IDisposable
	{
		#region Constants
		/// <summary>
		/// Largest application ID accepted anywhere in this class: the low 28 bits all set, which
		/// is 268,435,456 minus one. Every constructor and static method that takes an appId
		/// rejects larger values, and those are exactly the IDs with any of the top four bits set.
		/// </summary>
		protected const uint SOSSLIB_MAX_APP_ID = 0x0FFFFFFF;
		/// <summary>
		/// Covers the top four bits of a 32-bit application ID, the bits that SOSSLIB_MAX_APP_ID
		/// leaves clear. An ID ANDed with this mask is nonzero exactly when the ID exceeds that
		/// maximum.
		/// </summary>
		protected const uint MGTI_APPID_SPACE_MASK = 0xF0000000;

		/// <summary>
		/// Number of Create attempts Add makes. A new attempt happens only when the object was
		/// reported present but was gone before it could be locked and updated. Unlike the lock
		/// retries, this count is fixed and there is no pause between attempts.
		/// </summary>
		protected const uint ADD_RETRY_COUNT = 10; 
		#endregion Constants

		#region Members
		/// <summary>
		/// The data accessor associated with this instance
		/// </summary>
		/// <seealso cref="DataAccessor"/>
		protected DataAccessor _dataAccessor;
		/// <summary>
		/// The user's key - used for exception text
		/// </summary>
		protected string _StoreKey;
		#endregion Members
		/// <summary>
		/// The maximum times AcquireLock() and Retrieve() will attempt to aquire the lock before sleeping
		/// </summary>
		/// <remarks>
		/// If a required lock cannot be acquired after MaxLockAttempts (default 200) times with a 500ms
		/// sleep interval between each failure, then a CachedObjectLockedException will be thrown.
		/// </remarks>
		protected int _MaxLockAttempts = 200;
		/// <summary>
		/// The time to sleep before attempting to acquire a lock on an object
		/// </summary>
		protected int _SleepInterval = 500;

		#region Constructors
		/// <summary>
		/// Constructor for use with the StateServerKey object.
		/// </summary>
		/// <param name="key">
		///  StateServerKey object that contains an GUID-based application ID and key.
		/// </param>
		public CachedDataAccessor(StateServerKey key)
		{
			//Block using session keys
			if (key.IsSessionKey)
			{
				// Session keys are refused outright, so only non-session StateServerKeys can be
				// wrapped. This constructor does not set _StoreKey, so error messages formatted
				// with it carry no key text for this instance.
				throw new System.NotSupportedException(StringResources.ERR_CantUseSessionKey);
			}

			// The StateServerKey already carries its application ID, so no appId range check is
			// made here.
			_dataAccessor = new StateServerKeyDataAccessor(key, false);
		}
		/// <summary>
		/// Constructor for use with GUID keys in the default application namespace.
		/// </summary>
		/// <param name="key">Key GUID.</param>
		public CachedDataAccessor(Guid key)
		{
			// The GUID's string form is kept only for error messages; the accessor itself is built
			// from the Guid value.
			_StoreKey = key.ToString();
			_dataAccessor = new Sydavan.Client.DataAccessor(key, false);
		}
		/// <summary>
		/// Constructor for use with GUID keys in the specified application namespace.
		/// </summary>
		/// <param name="key">Key GUID.</param>
		/// <param name="appId">An 28-bit application ID that represents an application.</param>
		public CachedDataAccessor(Guid key, uint appId)
		{	
			// The most significant 4 bits in the appId need to be zero.
			if (appId > SOSSLIB_MAX_APP_ID) 
			{
				// The range check runs before any accessor is created. For example 0x10000000
				// fails here, while 0x0FFFFFFF is accepted.
				throw new ArgumentOutOfRangeException("appId", appId, String.Format(StringResources.ERR_InvalidAppId, SOSSLIB_MAX_APP_ID));
			}

			_StoreKey = key.ToString();
			_dataAccessor = new GuidKeyDataAccessor(key, appId, false);
		}
		/// <summary>
		/// Constructor for use with string keys in the default application namespace.
		/// </summary>
		/// <param name="key">Case-sensitive string key.</param>
		public CachedDataAccessor(string key)
		{
			// Null and empty keys are refused with different exception types, both before any
			// accessor exists.
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			if (key == String.Empty)
			{
				throw new ArgumentException(StringResources.ERR_ZeroLengthStringKey, "key");
			}

			_StoreKey = key;
			_dataAccessor = new StringKeyDataAccessor(key, false);
		}		
		/// <summary>
		/// Constructor for use with string keys in the specified application namespace.
		/// </summary>
		/// <param name="key">Case-sensitive string key.</param>
		/// <param name="appId">An 28-bit application ID that represents an application.</param>
		public CachedDataAccessor(string key, uint appId)
		{	
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			if (key == String.Empty)
			{
				throw new ArgumentException(StringResources.ERR_ZeroLengthStringKey, "key");
			}
			// The most significant 4 bits in the appId need to be zero.
			if (appId > SOSSLIB_MAX_APP_ID) 
			{
				throw new ArgumentOutOfRangeException("appId", appId, String.Format(StringResources.ERR_InvalidAppId, SOSSLIB_MAX_APP_ID));
			}

			_StoreKey = key;
			_dataAccessor = new StringKeyDataAccessor(key, appId, false);
		}
		/// <summary>
		/// This constructor takes a byte array as the key and assumes the default application 
		/// namespace. The byte key must be either 16 bytes or 32 bytes in length.
		/// </summary>
		/// <param name="key">A byte array, with a Length of either 16 or 32 array elements.</param>
		public CachedDataAccessor(byte[] key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			// Only 16- or 32-byte arrays are accepted. A 20-byte array, for example, fails here
			// before any server call is made.
			if (key.Length != 16 && key.Length != 32)
			{
				throw new ArgumentException(StringResources.ERR_InvalidByteArrayKey, "key");
			}

			// The hex text from BytesToString is used only for error messages; for a 16-byte key
			// it is 32 characters long.
			_StoreKey = BytesToString(key);
			_dataAccessor = new ByteKeyDataAccessor(key, false);
		}
		/// <summary>
		/// This constructor takes a byte array as the key and the application ID, which identifies
		/// the application. 
		/// </summary>
		/// <param name="key">A byte array, with a Length of either 16 or 32 array elements.</param>
		/// <param name="appId">An 28-bit application ID that represents an application.</param>
		public CachedDataAccessor(byte[] key, uint appId)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			if (key.Length != 16 && key.Length != 32)
			{
				throw new ArgumentException(StringResources.ERR_InvalidByteArrayKey, "key");
			}
			// The most significant 4 bits in the appId need to be zero.
			if (appId > SOSSLIB_MAX_APP_ID) 
			{
				throw new ArgumentOutOfRangeException("appId", appId, String.Format(StringResources.ERR_InvalidAppId, SOSSLIB_MAX_APP_ID));
			}

			_StoreKey = BytesToString(key);
			_dataAccessor = new ByteKeyDataAccessor(key, appId, false);
		}
		/// <summary>
		/// Constructor used internally to initialize the CachedDataAccessor instance based on 
		/// an existing DataAccessor.
		/// </summary>
		/// <remarks>
		/// This constructor is marked as protected internal to allow the ApplicationNamespace
		/// class to construct CachedDataAccessor objects for its query operation. This
		/// constructor should not be exposed to users.
		/// </remarks>
		/// <param name="da">A valid DataAccessor</param>
		protected internal CachedDataAccessor(DataAccessor da)
		{
			// Wraps an existing accessor as it is: no key check runs and _StoreKey stays null.
			// DataAccessor_ObjectExpired uses this path, so the wrapper it hands to subscribers
			// shares the expiring object's DataAccessor and that accessor's lock state.
			_dataAccessor = da;
		}
		#endregion Constructors
		#region Static Constructor
		/// <summary>
		/// Runs once per application domain, before the class is first used, so the handler is
		/// attached exactly once no matter how many instances are created. Because both the event
		/// and the handler are static, every ObjectExpired event that DataAccessor raises passes
		/// through DataAccessor_ObjectExpired, whether or not a CachedDataAccessor instance wraps
		/// the object.
		/// </summary>
		static CachedDataAccessor()
		{
			// Hook up the object expired event from the DataAccessor.
			DataAccessor.ObjectExpired += new ObjectExpiredEventHandler(DataAccessor_ObjectExpired);
		}
		#endregion Static Constructor

		#region Public Methods
		/// <summary>
		/// Adds the object to the cache, or, performs an update if the item already exists.
		/// </summary>
		/// <param name="objectToAdd">The serializable object to add to the cache.</param>
		/// <param name="timeout">Amount of time object remains valid</param>
		/// <param name="updateIfExists">If true, an update is attempted. If false, an exception is thrown if object already exists.</param>
		/// <param name="isAbsoluteTimeout">If false, the object's timeout is from the last access to the object. For example, with a two-minute timeout, the first access time is time t=0 (two minutes before expiration), with each subsequent access resetting the timeout window. If a read or update is not performed within the two-minute window, the object is preempted. If true, the object's timeout always has a two-minute expiration window from the object's creation time.</param>
		/// <param name="priority">Desired default cache priority.</param>
		/// <param name="dependencies">Array of StateServKeys, string keys, GUIDs or byte arrays that reference objects in the sydavan local cache.  When one of the dependencies is unavailable, this instance of the object will expire and become unavailable.  Up to 10 dependencies can be supplied.</param>
		/// <param name="allowReplication">Indicates whether the object can be marked as persistent when the object is created.</param>
		/// <param name="lockAfterCreate">Ownership of a lock on the created object is returned to the caller.</param>
		/// <param name="isAbsoluteTimeoutOnRead">If true, the object timeout is restarted to the specified timeout when the object is accessed.</param>
		/// <exception cref="Sydavan.Client.CachedObjectAlreadyExistsException">
		/// In the case an object has already been added with the calculated cache key, and the calling thread cannot lock the object to update (i.e. another application already has
		/// </exception>
		/// the object locked when this method is called).
		public virtual void Add(Object objectToAdd, TimeSpan timeout, bool updateIfExists, bool isAbsoluteTimeout, CachedObjectPriority priority, Object[] dependencies, bool allowReplication, bool lockAfterCreate, bool isAbsoluteTimeoutOnRead)
		{
			// i is declared outside the loop so the check after the loop can tell whether every
			// pass ended in a retry rather than a break.
			int i;
			// The monitor on this instance is held for the whole add, including the nested
			// AcquireLock and Update calls, which take the same monitor again. .NET monitors are
			// reentrant, so this thread does not block itself.
			lock(this)
			{
				for (i = 0; i < ADD_RETRY_COUNT; i++)
				{
					try 
					{
						// CreateInfo is rebuilt on every pass, so bad dependencies throw on the
						// first pass. That ArgumentException, and ArgumentNullException, which
						// derives from it, leave Add unchanged through the ArgumentException
						// handler below.
						_dataAccessor.Create(GenerateCreateInfo(timeout, isAbsoluteTimeout, priority, dependencies, allowReplication, isAbsoluteTimeoutOnRead),
							objectToAdd, lockAfterCreate);
						break;
					}
					catch(NotLicensedException nle)
					{
						throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
					}
					catch(StateServerException smse)
					{
						// duplicate key status
						if (smse.StatusCode == StateServerResult.ObjectExists)
						{
							if (updateIfExists)
							{
								try
								{
									// With updateIfExists, the existing object is locked and
									// overwritten. Update is told to unlock only when the caller
									// did not ask for a lock, so with lockAfterCreate true the
									// lock stays held, the same state a successful locked Create
									// would leave. If AcquireLock gives up with
									// CachedObjectLockedException, that exception leaves Add
									// directly, because a sibling catch clause does not catch what
									// another catch block throws.
									this.AcquireLock();
									this.Update(objectToAdd, !lockAfterCreate);
									break;
								}
								catch (CachedObjectNotFoundException)
								{
									// The object was reported as existing but was gone by the time
									// it was locked or updated, so the loop tries Create again.
									// After ten such races the check after the loop gives up.
									continue;
								}
							}
							else
							{
								throw new CachedObjectAlreadyExistsException(String.Format(StringResources.ERR_AddFailedAlreadyExists, this._StoreKey), smse);
							}
						}
						// Any other server status is reported as the server being unavailable, and
						// the original exception is kept as the inner exception.
						throw new StateServerUnavailableException(String.Format(StringResources.ERR_AddFailedSydavanUnavail, this._StoreKey), smse);
					}
					catch(ArgumentException)
					{
						throw;
					}
					catch(Exception e)
					{
						// Any other failure is wrapped, so callers see only the
						// CachedDataAccessorException family, with the cause kept as the inner
						// exception.
						throw new CachedDataAccessorException(String.Format(StringResources.ERR_AddFailedUnexpected, this._StoreKey), e);
					}
				}
				// Equal to ADD_RETRY_COUNT only when every pass ended in continue; a break or a
				// throw leaves the loop earlier.
				if (i == ADD_RETRY_COUNT)
				{
					throw new CachedDataAccessorException(String.Format(StringResources.ERR_AddFailedMaxRetries, this._StoreKey));
				}
			}
		}
		/// <summary>
		/// Turns Add's arguments into a CreateInfo and checks every dependency before anything is
		/// sent to the server.
		/// </summary>
		private CreateInfo GenerateCreateInfo(TimeSpan timeout, bool isAbsoluteTimeout, CachedObjectPriority priority, Object[] dependencies, bool allowReplication, bool isAbsoluteTimeoutOnRead)
		{
			// An array with more than CreateInfo.MaxDependencies entries is refused. A null array
			// and an empty array both mean no dependencies.
			if (dependencies != null && dependencies.Length > CreateInfo.MaxDependencies)
			{
				throw new ArgumentException(String.Format(StringResources.ERR_TooManyParents, CreateInfo.MaxDependencies), "dependencies");
			}
				
			// Only NotRemovable maps to the most important preemption level; every other
			// CachedObjectPriority, Normal included, becomes LeastImportant.
			ObjectPreemptionPriority pri = ObjectPreemptionPriority.LeastImportant;
			if (priority == CachedObjectPriority.NotRemovable)
			{
				pri = ObjectPreemptionPriority.MostImportant;
			}
			StateServerKey[] deps;
			if (dependencies != null && dependencies.Length > 0)
			{
				deps = new StateServerKey[dependencies.Length];
				for (int i = 0; i < dependencies.Length; i++)
				{
					// Each entry is matched on its exact runtime type with ==, so a type derived
					// from one of the listed types does not match any branch and ends in the final
					// else.
					Type type = dependencies[i] == null ? null : dependencies[i].GetType();
					if (type == typeof(string))
					{
						string dKey = (string)dependencies[i];
						// String dependencies become keys in StateServerKey.DefaultAppId, not in
						// this accessor's application. To depend on an object in another
						// namespace, pass it as a StateServerKey.
						deps[i] = StringKeyDataAccessor.GenerateKey(dKey, StateServerKey.DefaultAppId);
					}
					else if (type == typeof(Guid))
					{
						// A Guid dependency is keyed by its 16-byte array form in the default
						// application.
						byte[] dKey = ((Guid)dependencies[i]).ToByteArray();
						deps[i] = new StateServerKey(StateServerKey.DefaultAppId, dKey, ((Guid)dependencies[i]).ToString());
					}
					else if (type == typeof(byte[]))
					{
						// A byte array dependency is used as given, in the default application.
						deps[i] = new StateServerKey(StateServerKey.DefaultAppId, (byte[])dependencies[i], null);
					}
						// Added StateServerKey support
					else if (type == typeof(StateServerKey))
					{
						// Passed through unchanged, keeping its own application ID.
						deps[i] = (StateServerKey)dependencies[i];
					}
					else if (type == null)
					{
						// A null entry gets its own exception type; Add rethrows it unchanged, as
						// it does other argument errors.
						throw new ArgumentNullException("dependencies", StringResources.ERR_NullDependency);
					}
					else
					{
						throw new System.ArgumentException(StringResources.ERR_BadDependencyKey, "dependencies");
					}
				}
			}
			else
			{
				// A null dependency array and an empty one reach CreateInfo the same way, as null.
				deps = null;
			}
			CreateInfo info = new CreateInfo(timeout, isAbsoluteTimeout, pri, deps, allowReplication);
			// IsAbsoluteTimeoutOnRead is not a CreateInfo constructor parameter, so it is set
			// after construction.
			info.IsAbsoluteTimeoutOnRead = isAbsoluteTimeoutOnRead;
			return info;
		}
		/// <summary>
		/// Adds the object to the cache, or, performs an update if the item already exists.
		/// </summary>
		/// <param name="objectToAdd">The serializable object to add to the cache.</param>
		/// <param name="timeoutMinutes">Amount of time in minutes object remains valid</param>
		/// <param name="updateIfExists">If true, an update is attempted. If false, an exception is thrown if object already exists.</param>
		/// <param name="isAbsoluteTimeout">If false, the object's timeout is from the last access to the object. For example, with a two-minute timeout, the first access time is time t=0 (two minutes before expiration), with each subsequent access resetting the timeout window. If a read or update is not performed within the two-minute window, the object is preempted. If true, the object's timeout always has a two-minute expiration window from the object's creation time.</param>
		/// <param name="priority">Desired default cache priority.</param>
		/// <param name="dependencies">Array of StateServKeys, string keys, GUIDs or byte arrays that reference objects in the sydavan local cache.  When one of the dependencies is unavailable, this instance of the object will expire and become unavailable.  Up to 10 dependencies can be supplied.</param>
		/// <param name="allowReplication">Indicates whether the object can be marked as persistent when the object is created.</param>
		/// <param name="lockAfterCreate">Ownership of a lock on the created object is returned to the caller.</param>
		/// <param name="isAbsoluteTimeoutOnRead">If true, the object timeout is restarted to the specified timeout when the object is accessed.</param>
		/// <exception cref="Sydavan.Client.CachedObjectAlreadyExistsException">
		/// In the case an object has already been added with the calculated cache key, and the calling thread cannot lock the object to update (i.e. another application already has
		/// </exception>
		/// the object locked when this method is called).
		public virtual void Add(Object objectToAdd, int timeoutMinutes, bool updateIfExists, bool isAbsoluteTimeout, CachedObjectPriority priority, Object[] dependencies, bool allowReplication, bool lockAfterCreate, bool isAbsoluteTimeoutOnRead)
		{
			// Converts whole minutes to a TimeSpan; for example, 90 becomes 1 hour 30 minutes.
			this.Add(objectToAdd, new TimeSpan(0, timeoutMinutes, 0), updateIfExists, isAbsoluteTimeout, priority, dependencies, allowReplication, lockAfterCreate, isAbsoluteTimeoutOnRead);
		}
		/// <summary>
		/// Adds the object to the cache, or, performs an update if the item already exists.
		/// </summary>
		/// <param name="objectToAdd">The serializable object to add to the cache.</param>
		/// <param name="timeoutMinutes">Amount of time in minutes object remains valid</param>
		/// <param name="updateIfExists">If true, an update is attempted. If false, an exception is thrown if object already exists.</param>
		/// <param name="isAbsoluteTimeout">If false, the object's timeout is from the last access to the object. For example, with a two-minute timeout, the first access time is time t=0 (two minutes before expiration), with each subsequent access resetting the timeout window. If a read or update is not performed within the two-minute window, the object is preempted. If true, the object's timeout always has a two-minute expiration window from the object's creation time.</param>
		/// <param name="priority">Desired default cache priority.</param>
		/// <param name="dependencies">Array of StateServKeys, string keys, GUIDs or byte arrays that reference objects in the sydavan local cache.  When one of the dependencies is unavailable, this instance of the object will expire and become unavailable.  Up to 10 dependencies can be supplied.</param>
		/// <param name="allowReplication">Indicates whether the object can be marked as persistent when the object is created.</param>
		/// <param name="lockAfterCreate">Ownership of a lock on the created object is returned to the caller.</param>
		/// <exception cref="Sydavan.Client.CachedObjectAlreadyExistsException">
		/// In the case an object has already been added with the calculated cache key, and the calling thread cannot lock the object to update (i.e. another application already has
		/// </exception>
		/// the object locked when this method is called).
		public virtual void Add(Object objectToAdd, int timeoutMinutes, bool updateIfExists, bool isAbsoluteTimeout, CachedObjectPriority priority, Object[] dependencies, bool allowReplication, bool lockAfterCreate)
		{
			// Same as the full overload, with isAbsoluteTimeoutOnRead false.
			this.Add(objectToAdd, new TimeSpan(0, timeoutMinutes, 0), updateIfExists, isAbsoluteTimeout, priority, dependencies, allowReplication, lockAfterCreate, false);
		}
		/// <summary>
		/// Adds the object to the cache, or, performs an update if the item already exists.
		/// </summary>
		/// <param name="objectToAdd">The serializable object to add to the cache.</param>
		/// <param name="timeoutMinutes">Amount of time in minutes object remains valid</param>
		/// <param name="updateIfExists">If true, an update is attempted. If false, an exception is thrown if object already exists.</param>
		/// <param name="isAbsoluteTimeout">If false, the object's timeout is from the last access to the object. For example, with a two-minute timeout, the first access time is time t=0 (two minutes before expiration), with each subsequent access resetting the timeout window. If a read or update is not performed within the two-minute window, the object is preempted. If true, the object's timeout always has a two-minute expiration window from the object's creation time.</param>
		/// <param name="priority">Desired default cache priority.</param>
		/// <param name="dependencies">Array of StateServKeys, string keys, GUIDs or byte arrays that reference objects in the sydavan local cache.  When one of the dependencies is unavailable, this instance of the object will expire and become unavailable.  Up to 10 dependencies can be supplied.</param>
		/// <param name="allowReplication">Indicates whether the object can be marked as persistent when the object is created.</param>
		/// <exception cref="Sydavan.Client.CachedObjectAlreadyExistsException">
		/// In the case an object has already been added with the calculated cache key, and the calling thread cannot lock the object to update (i.e. another application already has
		/// </exception>
		/// the object locked when this method is called).
		public virtual void Add(Object objectToAdd, int timeoutMinutes, bool updateIfExists, bool isAbsoluteTimeout, CachedObjectPriority priority, Object[] dependencies, bool allowReplication)
		{
			// Defaults to no lock after create and isAbsoluteTimeoutOnRead false.
			this.Add(objectToAdd, new TimeSpan(0, timeoutMinutes, 0), updateIfExists, isAbsoluteTimeout, priority, dependencies, allowReplication, false, false);
		}
		/// <summary>
		/// Adds the object to the cache, or, performs an update if the item already exists.
		/// </summary>
		/// <param name="objectToAdd">The serializable object to add to the cache.</param>
		/// <param name="timeoutMinutes">Amount of time in minutes object remains valid</param>
		/// <param name="updateIfExists">If true, an update is attempted. If false, an exception is thrown if object already exists.</param>
		/// <param name="isAbsoluteTimeout">If false, the object's timeout is from the last access to the object. For example, with a two-minute timeout, the first access time is time t=0 (two minutes before expiration), with each subsequent access resetting the timeout window. If a read or update is not performed within the two-minute window, the object is preempted. If true, the object's timeout always has a two-minute expiration window from the object's creation time.</param>
		/// <param name="priority">Desired default cache priority.</param>
		/// <param name="dependencies">Array of StateServKeys, string keys, GUIDs or byte arrays that reference objects in the sydavan local cache.  When one of the dependencies is unavailable, this instance of the object will expire and become unavailable.  Up to 10 dependencies can be supplied.</param>
		/// <exception cref="Sydavan.Client.CachedObjectAlreadyExistsException">
		/// In the case an object has already been added with the calculated cache key, and the calling thread cannot lock the object to update (i.e. another application already has
		/// </exception>
		/// the object locked when this method is called).
		public virtual void Add(Object objectToAdd, int timeoutMinutes, bool updateIfExists, bool isAbsoluteTimeout, CachedObjectPriority priority, Object[] dependencies)
		{
			// Defaults to replication allowed, no lock after create and isAbsoluteTimeoutOnRead
			// false.
			this.Add(objectToAdd, new TimeSpan(0, timeoutMinutes, 0), updateIfExists, isAbsoluteTimeout, priority, dependencies, true, false, false);
		}
		/// <summary>
		/// Adds the object to the cache, or, performs an update if the item already exists.
		/// </summary>
		/// <param name="objectToAdd">The serializable object to add to the cache.</param>
		/// <param name="timeoutMinutes">Amount of time in minutes object remains valid</param>
		/// <param name="updateIfExists">If true, an update is attempted. If false, an exception is thrown if object already exists.</param>
		/// <exception cref="Sydavan.Client.CachedObjectAlreadyExistsException">
		/// In the case an object has already been added with the calculated cache key, and the calling thread cannot lock the object to update (i.e. another application already has
		/// </exception>
		/// the object locked when this method is called).
		public virtual void Add(Object objectToAdd, int timeoutMinutes, bool updateIfExists)
		{
			// Shortest form: timeout counted from last access, Normal priority (stored as least
			// important), no dependencies, replication allowed and no lock after create. For
			// example, Add(obj, 5, true) stores obj with a 5-minute timeout and overwrites any
			// existing value.
			this.Add(objectToAdd, new TimeSpan(0, timeoutMinutes, 0), updateIfExists, false, CachedObjectPriority.Normal, null, true, false, false);
		}

		/// <summary>
		/// Retrieves the last object successfully added to the cache.
		/// </summary>
		/// <param name="acquireLock">If true, an exclusive lock is acquired on the object for PutObject.</param>
		/// <exception cref="Sydavan.Client.CachedObjectNotFoundException">
		/// If the specified item cannot be found in the cache, this exception is thrown.
		/// </exception>
		/// <exception cref="Sydavan.Client.CachedObjectLockedException">
		/// If the acquireLock parameter is true and attempts to lock the object fail due to another
		/// process constantly holding the lock (i.e., a sydavan.Retrieve(key, true) is called more than
		/// 200 times in a row with a 500ms sleep between each attempt), then this exception will
		/// be thrown.
		/// </exception>
		/// <returns>The value of the cached object, or null if no object is found.</returns>
		public virtual Object Retrieve(bool acquireLock)
		{
			// All attempts run inside the monitor. A thread waiting out a locked object here
			// therefore also holds up every other thread calling into this same instance, for up
			// to MaxLockAttempts times LockRetryInterval.
			lock(this)
			{
				for (int tryCount = 0; tryCount < _MaxLockAttempts; tryCount++)
				{
					try
					{
						// Every read asks the server to return the object and passes UpdateLKLR.
						// acquireLock adds LockWhenReading, and deserialized caching adds
						// ReadMetadata to the same request.
						ReadOptions ro = ReadOptions.UpdateLKLR | ReadOptions.ReadObject;
						if (acquireLock)
						{
							ro |= ReadOptions.LockWhenReading;
						}
						if (this.AllowDeserializedCaching)
						{
							ro |= ReadOptions.ReadMetadata;
						}
						ReadResult result;
						Object obj = _dataAccessor.ReadObject(ro, out result);
						// Only ObjectLocked keeps the loop going. Success and ObjectNotFound leave
						// at once, and a missing object comes back as null rather than as an
						// exception.
						switch (result.Status)
						{
							case StateServerResult.Success:
								return obj;
							case StateServerResult.ObjectNotFound:
								return null;
							case StateServerResult.ObjectLocked:
								if (tryCount < _MaxLockAttempts)
								{
									// The break below leaves only the switch, not the for loop, so
									// the read is retried after the sleep. At the defaults, a key
									// that stays locked costs 200 reads and 200 sleeps of 500 ms,
									// about 100 seconds, before the exception after the loop.
									System.Threading.Thread.Sleep(_SleepInterval);
								}
								break;
							default:
								// This exception is thrown inside the try, so the general
								// Exception handler below catches it and wraps it in another
								// CachedDataAccessorException, with this one as the inner
								// exception.
								throw new CachedDataAccessorException("An unknown read result was returned from the server: " + ((int)result.Status).ToString());
						}
					}
					catch(NotLicensedException nle)
					{
						throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
					}
					catch(StateServerException smse)
					{
						throw new StateServerUnavailableException(String.Format(StringResources.ERR_RetrieveFailedSydavanUnavail, _StoreKey), smse);
					}
					catch(Exception e)
					{
						throw new CachedDataAccessorException(String.Format(StringResources.ERR_RetrieveFailedUnexpected, _StoreKey), e);
					}
				}
				// Reached only after every attempt returned ObjectLocked.
				throw new CachedObjectLockedException(String.Format(StringResources.ERR_ObjLockedOnRetrieve, _StoreKey));
			}
		}
		/// <summary>
		/// Update the serialized object entry in the cache. This method will serialize
		/// the object using the BinaryFormatter before performing the update, and Update
		/// will release the lock after the update is completed. In the case of any
		/// Sydavan error, an exception is thrown.
		/// </summary>
		/// <param name="objectToUpdate">The serializable object to update in the cache</param>
		/// <exception cref="Sydavan.Client.CachedObjectNotFoundException">
		/// If the item cannot be found in the cache, this exception is thrown.
		/// </exception>
		/// <exception cref="Sydavan.Client.CachedObjectNotLockedException">
		/// If the object is not locked by the caller at the time of the update, this exception is thrown.
		/// </exception>
		public virtual void Update(Object objectToUpdate)
		{
			// Releases the lock after writing, so Retrieve(true) followed by Update(obj) leaves
			// the object unlocked.
			Update(objectToUpdate, true);
		}
		/// <summary>
		/// Update the serialized object entry in the cache. This method will serialize
		/// the object using the BinaryFormatter before performing the update. In the 
		/// case of any Sydavan error, an exception is thrown.
		/// </summary>
		/// <param name="objectToUpdate">The serializable object to update in the cache.</param>
		/// <param name="unlockAfterUpdate">If true, releases the Sydavan object lock after the update.</param>
		/// <exception cref="Sydavan.Client.CachedObjectNotFoundException">
		/// If the item cannot be found in the cache, this exception is thrown.
		/// </exception>
		/// <exception cref="Sydavan.Client.CachedObjectNotLockedException">
		/// If the object is not locked by the caller at the time of the update, this exception is thrown.
		/// </exception>
		public virtual void Update(Object objectToUpdate, bool unlockAfterUpdate)
		{
			lock (this)
			{
				// The check reads the DataAccessor's own IsLocked state, so it fails before any
				// serialization or server call. The server can still refuse the write, which
				// arrives as ObjectLockedException below.
				if (!_dataAccessor.IsLocked)
				{
					throw new CachedObjectNotLockedException(String.Format("Object is not locked. Call AcquireLock() or Retrieve(true) prior to performing an update.\r\nObject key: {0}", this._StoreKey));
				}
				try
				{
					// The object is serialized here with BinaryFormatter, so it must be
					// serializable. A failure throws SerializationException, which the general
					// handler wraps.
					BinaryFormatter fmt = new BinaryFormatter();
					MemoryStream memStream = new MemoryStream();
					fmt.Serialize(memStream, objectToUpdate);
					// GetBuffer returns the stream's whole internal array, which is usually longer
					// than the data written, so offset 0 and Length limit the write to the
					// serialized bytes. For example, 300 bytes written sit in a 512-byte buffer,
					// and only 300 are sent. The original object is passed along with its bytes.
					_dataAccessor.Update(objectToUpdate, memStream.GetBuffer(), 0, (int)memStream.Length, unlockAfterUpdate);
				}
				catch(ObjectNotFoundException onfe)
				{
					throw new CachedObjectNotFoundException(String.Format(StringResources.ERR_UpdateFailedNotFound, _StoreKey), onfe);
				}
				catch(ObjectLockedException ole)
				{
					// A server-side lock refusal at this point is reported with the lock-lost
					// message, and the original exception is kept as the inner exception.
					throw new CachedObjectLockedException(String.Format(StringResources.ERR_UpdateFailedLockLost, _StoreKey), ole);
				}
				catch(NotLicensedException nle)
				{
					throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
				}
				catch(StateServerException smse)
				{
					throw new StateServerUnavailableException(String.Format(StringResources.ERR_UpdateFailedSydavanUnavail, _StoreKey), smse);
				}
				catch(ArgumentNullException)
				{
					// A null argument error passes through unwrapped, like Add's argument errors.
					throw;
				}
				catch(Exception e)
				{
					throw new CachedDataAccessorException(String.Format(StringResources.ERR_UpdateFailedUnexpected, _StoreKey), e);
				}
			}
		}

		/// <summary>
		/// Updates the metadata fields of an existing object. The object must be locked before
		/// calling this method.
		/// </summary>
		/// <param name="metadata">New metadata</param>
		/// <param name="unlock">Release lock after updating the metadata.</param>
		public virtual void UpdateMetadata(ObjectMetadata metadata, bool unlock)
		{
			// Same lock precondition and exception mapping as Update(Object, bool), but without
			// serialization: the metadata goes to the DataAccessor as given.
			lock (this)
			{
				if (!_dataAccessor.IsLocked)
				{
					throw new CachedObjectNotLockedException(String.Format("Object is not locked. Call AcquireLock() or Retrieve(true) prior to updating metadata.\r\nObject key: {0}", this._StoreKey));
				}
				try
				{
					_dataAccessor.UpdateMetadata(metadata, unlock);
				}
				catch(ObjectNotFoundException onfe)
				{
					throw new CachedObjectNotFoundException(String.Format(StringResources.ERR_UpdateFailedNotFound, _StoreKey), onfe);
				}
				catch(ObjectLockedException ole)
				{
					throw new CachedObjectLockedException(String.Format(StringResources.ERR_UpdateFailedLockLost, _StoreKey), ole);
				}
				catch(NotLicensedException nle)
				{
					throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
				}
				catch(StateServerException smse)
				{
					throw new StateServerUnavailableException(String.Format(StringResources.ERR_UpdateFailedSydavanUnavail, _StoreKey), smse);
				}
				catch(ArgumentNullException)
				{
					throw;
				}
				catch(Exception e)
				{
					throw new CachedDataAccessorException(String.Format(StringResources.ERR_UpdateFailedUnexpected, _StoreKey), e);
				}
			}
		}
		/// <summary>
		/// Retrieves the metadata of the given object.
		/// </summary>
		/// <param name="acquireLock">If set to true, retrieves the metadata while acquiring an exclusive lock on the object.</param>
		public virtual ObjectMetadata RetrieveMetadata(bool acquireLock)
		{
			ObjectMetadata metadata = null;
			try
			{
				lock(this)
				{
					// The lock choice is stored on the DataAccessor itself and stays set there
					// after this method returns.
					_dataAccessor.LockWhenReading = acquireLock;

					if (acquireLock)
					{
						for(int i = 0; i < _MaxLockAttempts; i++)
						{
							// The locking read also asks for the object along with the metadata,
							// while the branch without a lock asks for metadata only.
							ReadMetadataResult readResult = _dataAccessor.ReadMetadata(
								ReadOptions.ReadMetadata | ReadOptions.ReadObject | 
								ReadOptions.LockWhenReading | ReadOptions.UpdateLKLR
								);
						
							if (readResult.Status == StateServerResult.ObjectLocked)
							{
								// No sleep follows the last attempt. With MaxLockAttempts at 3,
								// attempts 0 and 1 sleep and attempt 2 throws, so the wait is two
								// intervals, 1 second at the default.
								if (i < _MaxLockAttempts - 1)
								{
									System.Threading.Thread.Sleep(_SleepInterval);
								}
								else
								{
									// Thrown inside the try but rethrown unchanged by the first
									// catch clause, so the general handler does not wrap it.
									throw new CachedObjectLockedException(String.Format(StringResources.ERR_ObjLockedOnRetrieve, this._StoreKey));
								}
							}
							else if (readResult.Status == StateServerResult.ObjectNotFound)
							{
								return null;
							}
							else 
							{
								// Any status other than locked or not-found is treated as a result
								// that holds metadata.
								metadata = readResult.Metadata;
								break;
							}
						}
					}
					else
					{
						// Without a lock there is a single read and no retry loop.
						ReadMetadataResult readResult = _dataAccessor.ReadMetadata(
							ReadOptions.ReadMetadata | ReadOptions.UpdateLKLR);

						if (readResult.Status == StateServerResult.ObjectNotFound)
						{
							return null;
						}
						// ObjectLocked gets no special handling here; metadata is taken from the
						// result for every status except not-found.
						metadata = readResult.Metadata;
					}
				}
			}
			catch(CachedObjectLockedException)
			{
				throw;
			}
			catch(ObjectNotFoundException onfe)
			{
				throw new CachedObjectNotFoundException(String.Format(StringResources.ERR_RetrieveFailedNotFound, _StoreKey), onfe);
			}
			catch(NotLicensedException nle)
			{
				throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
			}
			catch(StateServerException smse)
			{
				throw new StateServerUnavailableException(String.Format(StringResources.ERR_RetrieveFailedSydavanUnavail, _StoreKey), smse);
			}
			catch(Exception e)
			{
				throw new CachedDataAccessorException(String.Format(StringResources.ERR_RetrieveFailedUnexpected, _StoreKey), e);
			}
			// Reached after a successful read in either branch; the not-found cases have already
			// returned null inside the lock.
			return metadata;
		}

		/// <summary>
		/// Removes an object from the cache.
		/// </summary>
		/// <remarks>
		/// The Remove method makes up to MaxLockAttempts attempts to obtain an exclusive lock on the object. If all attempts fail, and the 
		/// object is locked, then a CachedObjectLockedException is raised.
		/// </remarks>
		/// <exception cref="Sydavan.Client.CachedObjectLockedException">
		/// If another process holds an exclusive lock on the object and the Remove method cannot gain
		/// exclusive access to the object, then this exception is thrown and the object is not removed.
		/// </exception>
		public virtual void Remove()
		{
			// Declared outside the monitor so the check after the loop can see the last status.
			StateServerResult retVal;
			lock(this)
			{
				retVal = StateServerResult.Success;
				for(int i = 0; i < _MaxLockAttempts; i++)
				{
					try
					{
						// Remove takes the object's lock itself, so the caller does not need to
						// call AcquireLock first.
						retVal = _dataAccessor.AcquireOrUpdateLock(false);
					}
					catch(NotLicensedException nle)
					{
						throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
					}
					catch(StateServerException smse)
					{
						throw new StateServerUnavailableException(String.Format(StringResources.ERR_LockFailedSydavanUnavail, _StoreKey), smse);
					}
					catch(Exception e)
					{
						throw new CachedDataAccessorException(String.Format(StringResources.ERR_LockFailedUnexpected, _StoreKey), e);
					}

					if (retVal == StateServerResult.Success)
					{
						break;
					}
					if (retVal == StateServerResult.ObjectNotFound)
					{
						// A missing object counts as already removed, so Remove returns quietly
						// without an exception.
						return;
					}
					if (retVal == StateServerResult.ObjectLocked)
					{
						if (i < _MaxLockAttempts)
						{
							// The condition is true on every pass, so the thread also sleeps after
							// the last locked attempt before it leaves the loop.
							System.Threading.Thread.Sleep(_SleepInterval);
						}
					}
					else
					{
						// Thrown outside the try, so this exception reaches the caller unwrapped.
						throw new CachedDataAccessorException(String.Format(StringResources.ERR_LockFailedUnexpectedResult, this._StoreKey));
					}
				}
				// retVal still holds the last attempt's status, so ObjectLocked here means every
				// attempt found the object locked.
				if (retVal == StateServerResult.ObjectLocked)
				{
					throw new CachedObjectLockedException(String.Format(StringResources.ERR_ObjAlreadyLocked, this._StoreKey));
				}

				try
				{
					// Deletes while this accessor holds the lock taken above.
					_dataAccessor.Delete();
				}
				catch(ObjectNotFoundException)
				{
				}
				catch(ObjectLockedException ole)
				{
					// The empty handler above ignores an object that disappears between locking
					// and deleting, because that already leaves the state Remove aims for. A lock
					// conflict at this point is reported as the lock having been lost.
					throw new CachedObjectLockedException(String.Format(StringResources.ERR_RemoveFailedLockLost, _StoreKey), ole);
				}
				catch(NotLicensedException nle)
				{
					throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
				}
				catch(StateServerException smse)
				{
					throw new StateServerUnavailableException(String.Format(StringResources.ERR_RemoveFailedSydavanUnavail, _StoreKey), smse);
				}
				catch(Exception e)
				{
					throw new CachedDataAccessorException(String.Format(StringResources.ERR_RemoveFailedUnexpected, _StoreKey), e);
				}
			}
		}

		/// <summary>
		/// Obtains an exclusive lock on the DataAccessor.
		/// </summary>
		/// <remarks>
		/// Calling AcquireLock will attempt to obtain an exclusive lock on the object to the cached object, or
		/// the lock will be updated if this accessor already has a lock.
		/// </remarks>
		/// <exception cref="Sydavan.Client.CachedObjectLockedException">
		/// Thrown if lock cannot be obtained.
		/// </exception>
		public virtual void AcquireLock()
		{
			// The method leaves by return on success or by an exception in every other case,
			// including the fall-through after the loop.
			int i;
			lock(this)
			{
				try
				{
					for(i = 0; i < _MaxLockAttempts; i++)
					{
						// Success means this accessor now holds the lock, so Update,
						// UpdateMetadata and Remove can go ahead.
						StateServerResult res = _dataAccessor.AcquireOrUpdateLock(false);
						if (res == StateServerResult.ObjectLocked)
						{
							// As in Remove, the condition holds on every pass, so the thread also
							// sleeps after the last locked attempt before falling through to the
							// locked exception below.
							if (i < _MaxLockAttempts)
							{
								System.Threading.Thread.Sleep(_SleepInterval);
							}
						}
						else if (res == StateServerResult.ObjectNotFound)
						{
							// A missing object throws here, where Remove returns quietly. Add
							// catches this exception type to decide whether to retry its Create.
							throw new CachedObjectNotFoundException(String.Format(StringResources.ERR_LockFailedNotFound, this._StoreKey));
						}
						else if (res == StateServerResult.Success)
						{
							return;
						}
						else
						{
							throw new CachedDataAccessorException(String.Format(StringResources.ERR_LockFailedUnexpectedResult, this._StoreKey));
						}
					}
				}
				catch(CachedDataAccessorException)
				{
					// The unexpected-result exception thrown in the loop, and any other exception
					// of this type or a derived type, is rethrown unchanged instead of being
					// wrapped by the general handler.
					throw;
				}
				catch(NotLicensedException nle)
				{
					throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
				}
				catch(StateServerException smse)
				{
					throw new StateServerUnavailableException(String.Format(StringResources.ERR_LockFailedSydavanUnavail, this._StoreKey), smse);
				}
				catch(Exception e)
				{
					throw new CachedDataAccessorException(String.Format(StringResources.ERR_LockFailedUnexpected, this._StoreKey), e);
				}
				// Reached only when every attempt returned ObjectLocked; at the defaults that is
				// after about 100 seconds.
				throw new CachedObjectLockedException(String.Format(StringResources.ERR_ObjAlreadyLocked, this._StoreKey));
			}
		}
		
		/// <summary>
		/// Releases an exclusive lock on the object.  Releasing a lock on the object and then attempting destructive 
		/// operations (update, remove) will result in a CacheObjectNotLocked exception thrown when the destructive operation 
		/// is dispatched to the state server.
		/// </summary>
		public virtual void ReleaseLock()
		{
			lock(this)
			{
				// When this accessor holds no lock, no server call is made and the method returns
				// at once.
				if (!_dataAccessor.IsLocked)
				{
					return;
				}

				try
				{
					_dataAccessor.ReleaseLock();
				}
				catch(ObjectLockedException)
				{
				}
				catch(ObjectNotFoundException)
				{
				}
				catch(NotLicensedException nle)
				{
					// The empty handlers above swallow lock-conflict and not-found errors,
					// treating both as a completed release, so ReleaseLock returns normally.
					throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
				}
				catch(StateServerException smse)
				{
					throw new StateServerUnavailableException(String.Format(StringResources.ERR_ReleaseFailedUnavail, this._StoreKey), smse);
				}
				catch(Exception e)
				{
					throw new CachedDataAccessorException(String.Format(StringResources.ERR_ReleaseFailedUnexpected, this._StoreKey), e);
				}
			}
		}

		/// <summary>
		/// Determines whether the object exists in the cache.
		/// </summary>
		/// <returns>True if the object exists (locked or not), otherwise false.</returns>
		public virtual bool ObjectExists()
		{
			// Unlike the other instance methods, this one takes no monitor and makes a single
			// metadata read with no retry.
			bool exists = false;
			try
			{
				ReadMetadataResult readResult = _dataAccessor.ReadMetadata(
					ReadOptions.ReadMetadata | ReadOptions.UpdateLKLR);

				if (readResult.Status == StateServerResult.ObjectNotFound)
				{
					exists = false;
				}
				else if (readResult.Status == StateServerResult.Success || readResult.Status == StateServerResult.ObjectLocked)
				{
					exists = true;
				}
			}
			catch(NotLicensedException nle)
			{
				throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
			}
			catch(StateServerException smse)
			{
				// This message is not formatted with the key, while the unexpected-error message
				// below is.
				throw new StateServerUnavailableException(StringResources.ERR_ObjExistsFailedUnavail, smse);
			}
			catch(Exception e)
			{
				throw new CachedDataAccessorException(String.Format(StringResources.ERR_ObjExistsFailedUnexpected, _StoreKey), e);
			}
			return exists;
		}
		#endregion Public Methods

		#region Public Static Methods
		/// <summary>
		/// Occurs when an object in the cache is nearing preemption.
		/// </summary>
		public static event CachedObjExpiredEventHandler CachedObjExpired;

		/// <summary>
		/// Wraps e.DataAccessor with the protected internal constructor and lets subscribers choose
		/// the outcome through the args object they all share.
		/// </summary>
		private static void DataAccessor_ObjectExpired(object sender, ObjectExpiredEventArgs e)
		{
			// With no subscribers, every expiring object is preempted.
			if (CachedObjExpired != null)
			{
				// All subscribers receive the same args instance and sender is null, so with
				// several handlers the disposition left by the last one to run decides. The
				// wrapper shares the expiring object's DataAccessor, so a subscriber that disposes
				// the wrapper disposes that accessor too.
				CachedObjExpiredEventArgs cobjArgs = new CachedObjExpiredEventArgs(new CachedDataAccessor(e.DataAccessor), e.AppId, e.Key, e.EventCode);
				CachedObjExpired(null, cobjArgs);

				// Only an explicit Renew keeps the object, as PreemptAndRenew; any other
				// disposition lets it be preempted.
				if (cobjArgs.CachedObjectDisposition == CachedObjectDisposition.Renew)
				{
					// Renew the object
					e.ObjectDisposition = ObjectDisposition.PreemptAndRenew;
				}
				else
				{
					// Let the object expire
					e.ObjectDisposition = ObjectDisposition.Preempt;
				}

			}
			else
			{
				// allow the object to expire
				e.ObjectDisposition = ObjectDisposition.Preempt;
			}
		}

		/// <summary>
		/// Formats each byte as two uppercase hex digits, so {0x0A, 0xFF} becomes "0AFF". Null or
		/// empty input returns null, though the byte-array constructors already rule out both.
		/// </summary>
		private static string BytesToString(byte[] bytes)
		{
			if(bytes == null || bytes.Length == 0)
			{
				return null;
			}
			else
			{
				StringBuilder sb = new StringBuilder(bytes.Length * 2);
				foreach(byte b in bytes)
				{
					sb.Append(b.ToString("X2"));
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Registers the Sydavan application name to a 28-bit ID and returns the ID.
		/// </summary>
		/// <remarks>
		/// This method must be called before calling operations against the StateServer and
		/// after StateServerClient.Initialize. This method will set the application ID
		/// which is used by the default constructor for this class and the DataAccessor class so
		/// other constructors do not need to be used after the application ID is registered.
		/// You may need to create the application through the Sydavan Management website before 
		/// calling Sydavan stae server functionality.
		/// </remarks>
		/// <param name="appName">A case-sensitive, alphanumeric string that uniquely differentiates application namespaces in the cache, e.g. "1 MSSharePoint".</param>
		/// <returns>A 28-bit ID that corresponds to the string given in appName.</returns>
		public static uint RegisterAppName(String appName)
		{
			// Registers the application for events by default.
			return RegisterAppName(appName, true);
		}

		/// <summary>
		/// Registers the Sydavan application name to a 28-bit ID and returns the ID.
		/// </summary>
		/// <remarks>
		/// This method must be called before calling operations against the StateServer and
		/// after StateServerClient.Initialize. This method will set the application ID
		/// which is used by the default constructor for this class and the DataAccessor class so
		/// other constructors do not need to be used after the application ID is registered.
		/// You may need to create the application through the Sydavan Management website before 
		/// calling Sydavan stae server functionality.
		/// </remarks>
		/// <param name="appName">A case-sensitive, alphanumeric string that uniquely differentiates application namespaces in the cache, e.g. "1 MSSharePoint".</param>
		/// <param name="registerForEvents">
		/// If true, the application name will be register for any cache events.  Set to false if the application uses sydavan just to deliver soap requests.
		/// </param>
		/// <returns>A 28-bit ID that corresponds to the string given in appName.</returns>
		public static uint RegisterAppName(string appName, bool registerForEvents)
		{
			if (appName == null)
			{
				throw new ArgumentNullException("appName");
			}
			if (appName == String.Empty)
			{
				throw new ArgumentException(StringResources.ERR_InvalidAppName, "appName");
			}

			// The name is converted to an ID through StateServerKey, and the result becomes the
			// static StateServerKey.DefaultAppId, which GenerateCreateInfo uses for string, Guid
			// and byte-array dependencies.
			uint retVal = StateServerKey.AppNameToId(appName, registerForEvents);
			StateServerKey.DefaultAppId = retVal;
			return retVal;
		}

		/// <summary>
		/// Registers the Sydavan application ID for a given app name.  Registers the application to receive event notifications from the sydavan state server.
		/// </summary>
		/// <remarks>
		/// This method must be called before calling operations against the StateServer and
		/// after StateServerClient.Initialize. This method will set the application ID
		/// which is used by the default constructor for this class and the DataAccessor class so
		/// other constructors do not need to be used after the application ID is registered.
		/// You may need to create the application through the Sydavan Management website before 
		/// calling Sydavan stae server functionality.
		/// </remarks>
		/// <param name="appId">Application ID registered through the Sydavan management website.  This application ID will also be registered to receive events via the event subcription manager.</param>
		public static void RegisterAppId(uint appId)
		{
			// The most significant 4 bits in the appId need to be zero.
			if (appId > SOSSLIB_MAX_APP_ID) 
			{
				throw new ArgumentOutOfRangeException("appId", appId, String.Format(StringResources.ERR_InvalidAppId, SOSSLIB_MAX_APP_ID));
			}
			// Registers the ID for event notifications and, like RegisterAppName, assigns
			// StateServerKey.DefaultAppId.
			StateServerKey.RegisterForEvents(appId);
			StateServerKey.DefaultAppId = appId;
		}
		
		/// <summary>
		/// Removes all of the object's in the default application namespace.
		/// </summary>
		/// <remarks>
		/// If an application has not been registered yet, or no application is
		/// registered as the default, this will clear the objects from the service namespace.
		/// </remarks>
		public static void ClearObjects()
		{
			try
			{
				// Clear failures are translated as in the instance methods: licensing, server and
				// other failures each get their own wrapper.
				ApplicationNamespace.DefaultNamespace.Clear();
			}
			catch(NotLicensedException nle)
			{
				throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
			}
			catch(StateServerException smse)
			{
				throw new StateServerUnavailableException(StringResources.ERR_ClearFailedUnavail, smse);
			}
			catch(Exception e)
			{
				throw new CachedDataAccessorException(StringResources.ERR_ClearFailedUnexpected, e);
			}
		}
		/// <summary>
		/// Removes all of the object's registered to the specified application name.
		/// </summary>
		/// <param name="appName">The application name provided in the call to RegisterAppName.</param>
		public static void ClearObjects(string appName)
		{
			if (appName == null)
			{
				throw new ArgumentNullException("appName");
			}
			if (appName == String.Empty)
			{
				throw new ArgumentException(StringResources.ERR_InvalidAppName, "appName");
			}

			try
			{
				// The name is checked before the namespace lookup, so null and empty names fail
				// with argument exceptions instead of being wrapped as unexpected clear failures.
				ApplicationNamespace.GetNamespaceFor(appName).Clear();
			}
			catch(NotLicensedException nle)
			{
				throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
			}
			catch(StateServerException smse)
			{
				throw new StateServerUnavailableException(StringResources.ERR_ClearFailedUnavail, smse);
			}
			catch(Exception e)
			{
				throw new CachedDataAccessorException(StringResources.ERR_ClearFailedUnexpected, e);
			}
		}
		/// <summary>
		/// Removes all of the object's registered to the specified application ID.
		/// </summary>
		/// <param name="appId">The application ID provided in the call to RegisterAppId.</param>
		public static void ClearObjects(uint appId)
		{
			// The most significant 4 bits in the appId need to be zero.
			if (appId > SOSSLIB_MAX_APP_ID) 
			{
				throw new ArgumentOutOfRangeException("appId", appId, String.Format(StringResources.ERR_InvalidAppId, SOSSLIB_MAX_APP_ID));
			}

			try
			{
				// The range check runs outside the try, so an oversized ID surfaces as
				// ArgumentOutOfRangeException rather than as a wrapped clear failure.
				ApplicationNamespace.GetNamespaceFor(appId).Clear();
			}
			catch(NotLicensedException nle)
			{
				throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
			}
			catch(StateServerException smse)
			{
				throw new StateServerUnavailableException(StringResources.ERR_ClearFailedUnavail, smse);
			}
			catch(Exception e)
			{
				throw new CachedDataAccessorException(StringResources.ERR_ClearFailedUnexpected, e);
			}
		}
		/// <summary>
		/// Removes all objects from the cache.
		/// </summary>
		public static void ClearAllObjects()
		{
			try
			{
				// Clears the global namespace, the same one QueryAllEx searches, rather than a
				// single application's namespace.
				ApplicationNamespace.GlobalNamespace.Clear();
			}
			catch(NotLicensedException nle)
			{
				throw new CacheAccessNotLicensedException(StringResources.ERR_NotLicensed, nle);
			}
			catch(StateServerException smse)
			{
				throw new StateServerUnavailableException(StringResources.ERR_ClearFailedUnavail, smse);
			}
			catch(Exception e)
			{
				throw new CachedDataAccessorException(StringResources.ERR_ClearFailedUnexpected, e);
			}
		}

		/// <summary>
		/// Query the cache for objects that fully or partially match the specified 
		/// IndexCollection given the application name.
		/// </summary>
		/// <param name="appName">Application name.</param>
		/// <param name="indexCollection">An IndexCollection of search terms.</param>
		/// <returns>QueryResult containing the matching objects in the cache.</returns>
		/// <seealso cref="ApplicationNamespace"/>
		/// <seealso cref="SchemaIndex"/>
		/// <seealso cref="IndexCollection"/>
		/// <seealso cref="QueryResult"/>
		/// <seealso cref="StandaloneScope"/>
		public static QueryResult QueryEx(string appName, IFilter indexCollection)
		{
			// The QueryEx forms go through ApplicationNamespace and accept any IFilter. None of
			// the query methods wrap exceptions, so errors from the lookup or the query reach the
			// caller as thrown.
			return ApplicationNamespace.GetNamespaceFor(appName).Query(indexCollection);
		}
		/// <summary>
		/// Query the cache for objects that fully or partially match the specified 
		/// IndexCollection given the application ID.
		/// </summary>
		/// <param name="appId">Application ID.</param>
		/// <param name="indexCollection">An IndexCollection of search terms.</param>
		/// <returns>QueryResult containing the matching objects in the cache.</returns>
		/// <seealso cref="ApplicationNamespace"/>
		/// <seealso cref="SchemaIndex"/>
		/// <seealso cref="IndexCollection"/>
		/// <seealso cref="QueryResult"/>
		/// <seealso cref="StandaloneScope"/>
		public static QueryResult QueryEx(uint appId, IFilter indexCollection)
		{
			return ApplicationNamespace.GetNamespaceFor(appId).Query(indexCollection);
		}
		/// <summary>
		/// Query the cache for objects that fully or partially match the specified 
		/// IndexCollection in the default application namespace.
		/// </summary>
		/// <param name="indexCollection">An IndexCollection of search terms.</param>
		/// <returns>QueryResult containing the matching objects in the cache.</returns>
		/// <seealso cref="ApplicationNamespace"/>
		/// <seealso cref="SchemaIndex"/>
		/// <seealso cref="IndexCollection"/>
		/// <seealso cref="QueryResult"/>
		/// <seealso cref="StandaloneScope"/>
		public static QueryResult QueryEx(IFilter indexCollection)
		{
			return ApplicationNamespace.DefaultNamespace.Query(indexCollection);
		}
		/// <summary>
		/// Query the cache for objects that fully or partially match the specified 
		/// IndexCollection across all objects in the cache.
		/// </summary>
		/// <param name="indexCollection">An IndexCollection of search terms.</param>
		/// <returns>QueryResult containing the matching objects in the cache.</returns>
		/// <seealso cref="ApplicationNamespace"/>
		/// <seealso cref="SchemaIndex"/>
		/// <seealso cref="IndexCollection"/>
		/// <seealso cref="QueryResult"/>
		/// <seealso cref="StandaloneScope"/>
		public static QueryResult QueryAllEx(IFilter indexCollection)
		{
			return ApplicationNamespace.GlobalNamespace.Query(indexCollection);
		}

		/// <summary>
		/// Query the cache for objects that fully or partially match the specified 
		/// IndexCollection given the application name.
		/// </summary>
		/// <param name="appName">Application name.</param>
		/// <param name="indexCollection">An IndexCollection of search terms.</param>
		/// <returns>QueryResult containing the matching objects in the cache.</returns>
		/// <seealso cref="ApplicationNamespace"/>
		/// <seealso cref="SchemaIndex"/>
		/// <seealso cref="IndexCollection"/>
		/// <seealso cref="QueryResult"/>
		/// <seealso cref="StandaloneScope"/>
		public static QueryResult Query(string appName, IndexCollection indexCollection)
		{
			// The Query forms take only an IndexCollection and call static DataAccessor query
			// methods instead of going through ApplicationNamespace.
			return DataAccessor.Query(appName, indexCollection);
		}
		/// <summary>
		/// Query the cache for objects that fully or partially match the specified 
		/// IndexCollection given the application ID.
		/// </summary>
		/// <param name="appId">Application ID.</param>
		/// <param name="indexCollection">An IndexCollection of search terms.</param>
		/// <returns>QueryResult containing the matching objects in the cache.</returns>
		/// <seealso cref="ApplicationNamespace"/>
		/// <seealso cref="SchemaIndex"/>
		/// <seealso cref="IndexCollection"/>
		/// <seealso cref="QueryResult"/>
		/// <seealso cref="StandaloneScope"/>
		public static QueryResult Query(uint appId, IndexCollection indexCollection)
		{
			return DataAccessor.Query(appId, indexCollection);
		}
		/// <summary>
		/// Query the cache for objects that fully or partially match the specified 
		/// IndexCollection in the default application namespace.
		/// </summary>
		/// <param name="indexCollection">An IndexCollection of search terms.</param>
		/// <returns>QueryResult containing the matching objects in the cache.</returns>
		/// <seealso cref="ApplicationNamespace"/>
		/// <seealso cref="SchemaIndex"/>
		/// <seealso cref="IndexCollection"/>
		/// <seealso cref="QueryResult"/>
		/// <seealso cref="StandaloneScope"/>
		public static QueryResult Query(IndexCollection indexCollection)
		{
			return DataAccessor.Query(indexCollection);
		}
		/// <summary>
		/// Query the cache for objects that fully or partially match the specified 
		/// IndexCollection across all objects in the cache.
		/// </summary>
		/// <param name="indexCollection">An IndexCollection of search terms.</param>
		/// <returns>QueryResult containing the matching objects in the cache.</returns>
		/// <seealso cref="ApplicationNamespace"/>
		/// <seealso cref="SchemaIndex"/>
		/// <seealso cref="IndexCollection"/>
		/// <seealso cref="QueryResult"/>
		/// <seealso cref="StandaloneScope"/>
		public static QueryResult QueryAll(IndexCollection indexCollection)
		{
			// Searches across namespaces through DataAccessor.QueryAllObjects.
			return DataAccessor.QueryAllObjects(indexCollection);
		}
		#endregion Public Static Methods
		#region Properties
		/// <summary>
		/// The DataAccessor instance associated with this cached object instance.  Used internally.
		/// </summary>
		public virtual DataAccessor DataAccessor
		{
			// Returns the shared accessor itself; calls made on it directly skip this class's
			// monitor and exception translation.
			get { return _dataAccessor; }
		}
        /// <summary>
        /// The interval of time to sleep prior to subsequent attempts to acquire a lock.  
        /// The default LockRetryInterval is 500 milliseconds.
        /// </summary>
        /// <remarks>
        /// Used in conjunction with the MaxLockAttempts, this property can impact thread performance if blocking is not desired.  To avoid
        /// blocking your code while using cached objects, set LockRetryInterval or MaxLockAttempts to a smaller number than the default 
        /// (500 milliseconds, 200 lock attempts).  For example, if you require only one second for expensive operations using a cached object, and
        /// you want to ensure that other threads waiting for the object are not blocked for more than a second, set MaxLockAttempts to 1 and LockRetryInterval
        /// to 2 second.
        /// </remarks>
		public virtual int LockRetryInterval
		{
			get { return _SleepInterval; }
			set 
			{
				// Zero is allowed and makes retries follow each other without a timed pause.
				// Negative values are refused: Thread.Sleep would wait forever on -1 and throw on
				// other negatives.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("LockRetryInterval", value, StringResources.ERR_LockRetryIntervalRange);
				}
				_SleepInterval = value; 
			}
		}
        /// <summary>
        /// Gets or sets the number of times the CachedDataAccessor will attempt to obtain an exclusive lock.
        /// </summary>
        /// <remarks>
        /// The default MaxLockAttempts is 200.  
        /// Used in conjunction with the LockRetryInterval, this property can impact thread performance if blocking is not desired.  To avoid
        /// blocking your code while using cached objects, set LockRetryInterval or MaxLockAttempts to a smaller number than the default 
        /// (500 milliseconds, 200 lock attempts).  For example, if you require only one second for expensive operations using a cached object, and
        /// you want to ensure that other threads waiting for the object are not blocked for more than a second, set MaxLockAttempts to 1 and LockRetryInterval
        /// to 2 second.
        /// </remarks>
		public virtual int MaxLockAttempts
		{
			get { return _MaxLockAttempts; }
			set 
			{
				// At least one attempt is required, so every lock loop runs at least once. The
				// total wait is roughly attempts times interval: 10 attempts with a 100 ms
				// interval give about one second. Add's own retry count is separate from this
				// value.
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("MaxLockAttempts", value, StringResources.ERR_MaxLockAttemptsRange);
				}
				_MaxLockAttempts = value; 
			}
		}
		/// <summary>
		/// The current cached object key.
		/// </summary>
		public virtual StateServerKey Key
		{
			get 
			{
				// Reads the key through the virtual DataAccessor property rather than the field,
				// so a subclass that overrides that property also changes the key returned here.
				return this.DataAccessor.Key;
			}
		}

		/// <summary>
		/// Maximum number of dependencies for a single object.
		/// </summary>
		public static int MaxDependencies
		{
			// The same limit GenerateCreateInfo enforces on dependency arrays.
			get { return CreateInfo.MaxDependencies; }
		}
		/// <summary>
		/// Gets or sets the property to cache deserialized objects.
		/// </summary>
		public virtual bool AllowDeserializedCaching
		{
			get
			{
				// Stored on the DataAccessor, not in this class. When it is true, Retrieve also
				// asks for metadata with each read.
				return this._dataAccessor.AllowCaching;
			}
			set
			{
				this._dataAccessor.AllowCaching = value;
			}
		}

		/// <summary>
		/// Gets the length of time a lock is held on an object before the lock times out.
		/// </summary>
		public static int LockTimeout
		{
			// A fixed value held in the client; nothing here asks the server for it.
			get { return 90; }
		}
		#endregion Properties
		#region IDisposable
		/// <summary>
		/// Releases resources used by this object. 
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			// Dispose(true) has already released the accessor, so the finalizer does not need to
			// run.
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Disposes resources used by this object. Releases unmanaged resources and optionally
		/// releases managed resources.
		/// </summary>
		/// <param name="disposing">
		/// True indicates that the method is invoked by the Dispose() rather than
		/// the object's destructor.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// The DataAccessor is released only by an explicit Dispose; the finalizer path leaves
			// it alone, because that managed object may already have been finalized.
			if (disposing)
			{
				// Dispose data access object
				this._dataAccessor.Dispose();
			}
		}
		~CachedDataAccessor()
		{
			// Runs only if Dispose was never called; it passes false, so no managed objects are
			// touched.
			this.Dispose(false);
		}
		#endregion IDisposable		
	}

	/// <summary>
	/// Provides a generic exception for problems related to the object retrieval process.
	/// </summary>
	[Serializable]
	public class CachedDataAccessorException : System.ApplicationException
	{
		/// <summary>
		/// Follows the standard exception constructor pattern; every wrapper in CachedDataAccessor
		/// that keeps a cause uses the inner-exception form.
		/// </summary>
		public CachedDataAccessorException()
		{
		}

		public CachedDataAccessorException(string message) : base(message)
		{
		}

		public CachedDataAccessorException(string message, Exception inner) : base(message, inner)
		{
		}
		/// <summary>
		/// Rebuilds the exception when it is deserialized, for example when it crosses an
		/// application domain boundary; the Serializable attribute alone does not provide this
		/// constructor.
		/// </summary>
		protected CachedDataAccessorException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
