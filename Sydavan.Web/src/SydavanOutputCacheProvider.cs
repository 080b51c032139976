using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Caching;
using Sydavan.Client;

namespace Sydavan.Web
{
	/// <summary>
	/// This class is a cache output provider.  An output cache is a cache
	/// that stores HTML.  This kind of cache is typically used with an
	/// ASP.NET application cache (such as this), so that when a page is
	/// accessed, its output can be served from the cache.
	/// For more on this, see: 
	/// http://msdn.microsoft.com/en-us/library/system.web.caching.outputcacheprovider.aspx
	/// </summary>
	public class SydavanOutputCacheProvider : OutputCacheProvider
	{
		#region constants
		const int MAX_APP_NAME_LEN = 280;
		const string DEFAULT_NS_SUFFIX = "-OutputCache";
		#endregion
		#region private members

		OutputCache _outputCache;
		private TaskScheduler _taskScheduler;
		private bool _debuggerAttached = false;
		private int _accessTimeoutMillis;

		// Performance counters
		internal const string PERF_CATEGORY_NAME = "AldaTor Output Cache Provider";

		internal const string PERF_COUNTER_OC_ERROR_NAME = "Output Cache Errors/sec";
		private PerformanceCounter _outputCacheErrorCounter = null;
		internal const string PERF_COUNTER_OC_TIMEOUT_NAME = "Output Cache Timeouts/sec";
		private PerformanceCounter _outputCacheTimeoutCounter = null;
		#endregion

		#region private constants

		private bool _throwOnError = true;

		private TraceSource _traceSource = new TraceSource("SydavanOutputCacheProvider", SourceLevels.Off);
		#endregion

		/// <summary>
		/// Constructs the output cache provider.
		/// </summary>
		public SydavanOutputCacheProvider() : base() {}

		/// <summary>
		/// Initializes the custome output cache provider.
		/// </summary>
		/// <param name="name">The name of the instance.</param>
		/// <param name="config">A NameValueCollection that contains all
		/// of the parameters from the web.config file.</param>
		///<exception cref="System.ArgumentNullException">Contract error (NameValueCollection config is required)</exception>
		///<exception cref="System.Configuration.Provider.ProviderException">Contract error (namespace, throwOnError are required)</exception>
		public override void Initialize(string name, NameValueCollection config)
		{
			try
			{
				_traceSource.TraceEvent(TraceEventType.Information, 1, "Initializing SydavanOutputCacheProvider.");
				if (config == null)
				{
					throw new ArgumentNullException("config");
				}
				string Namespace = GetAppName(config);
				_outputCache = new OutputCache(Namespace, _traceSource);
				ConfigureThrowOnError(config);
				ConfigureAccessTimeout(config);
				// Init performance counters. In case of exception exit gracefully.
				InitializePerfCounters();

				if (Debugger.IsAttached)
				{
					_debuggerAttached = true;
				}

				base.Initialize(name, config);
				_traceSource.TraceEvent(TraceEventType.Information, 2, "SydavanOutputCacheProvider instance initialized. Namespace: '{0}', throwOnError: {1}, sydavanAccessTimeoutMilliseconds: {2}",
					Namespace, _throwOnError, _accessTimeoutMillis);
			}
			catch (Exception ex)
			{
				_traceSource.TraceData(TraceEventType.Error, 2, ex);
				throw;
			}
		}

		/// <summary>
		///  Initializes (does not create) the OutputCacheProvider's PerformanceCounters
		/// </summary>
		private void InitializePerfCounters()
		{
			// Output cache error counter, exit gracefully in case of error
			try
			{
				_outputCacheErrorCounter = new PerformanceCounter(PERF_CATEGORY_NAME, PERF_COUNTER_OC_ERROR_NAME, String.Empty, false);
			}
			catch (Exception ex)
			{
				this._traceSource.TraceEvent(TraceEventType.Warning, 8,
						"Unable to initialize output cache provider's '{0}' counter: {1}", PERF_COUNTER_OC_ERROR_NAME, ex.Message);
			}
			// Access timeout counter, exit gracefully in case of error
			try
			{
				_outputCacheTimeoutCounter = new PerformanceCounter(PERF_CATEGORY_NAME, PERF_COUNTER_OC_TIMEOUT_NAME, String.Empty, false);
			}
			catch (Exception ex)
			{
				this._traceSource.TraceEvent(TraceEventType.Warning, 9,
					"Unable to initialize output cache provider's '{0}' counter: {1}", PERF_COUNTER_OC_TIMEOUT_NAME, ex.Message);
			}
		}

		/// <summary>
		/// Add an entry into the cache.
		/// </summary>
		///<exception cref="System.Configuration.Provider.ProviderException">If throwOnError is true and the cache doesn't exist</exception>
		// the fire-and-forget task may throw internally to SYDAVAN.NET on add/set/remove
		public override object Add(string key, object entry, DateTime utcExpiry)
		{
			try
			{
				if (_accessTimeoutMillis == 0)
				{
					return _outputCache.Add(key, entry, utcExpiry, CancellationToken.None);
				}
				var cts = new CancellationTokenSource();
				var token = cts.Token;
				Task<object> t = Task.Factory.StartNew(() => _outputCache.Add(key, entry, utcExpiry, token),
							token,
							TaskCreationOptions.None,
							_taskScheduler);
				bool finished = t.Wait(_accessTimeoutMillis);
				if (finished)
				{
					return t.Result;
				}
				cts.Cancel();
				if (_outputCacheTimeoutCounter != null)
				{
					_outputCacheTimeoutCounter.Increment();
				}
				_traceSource.TraceEvent(TraceEventType.Warning, 13, "Add: Timed out accessing '{0}' after {1} milliseconds.",
					key, _accessTimeoutMillis);
				return null;
			}
			catch (AggregateException aex)
			{
				aex.Handle(ex =>
				{
					if (ex is System.Threading.Tasks.TaskCanceledException)
					{
						return true;
					}
					this._traceSource.TraceData(TraceEventType.Error, 14, ex);
					if (_throwOnError)
					{
						return false;
					}
					return true;
				});
				if (_outputCacheErrorCounter != null)
				{
					_outputCacheErrorCounter.Increment();
				}
				return null;
			}
			catch (Exception ex)
			{
				if (_outputCacheErrorCounter != null)
				{
					_outputCacheErrorCounter.Increment();
				}
				_traceSource.TraceData(TraceEventType.Error, 15, ex);
				if (_throwOnError)
				{
					throw;
				}
				return null;
			}
		}
		/// <summary>
		/// Gets a cache entry if it is present.
		/// </summary>
		///<exception cref="System.Configuration.Provider.ProviderException">If throwOnError is true and the cache doesn't exist</exception>
		public override object Get(string key)
		{
			// Ignore Visual Studio "browser link" requests while debugging.
			if (_debuggerAttached && key.Contains("__browserlink/requestdata/"))
			{
				return null;
			}

			try
			{
				if (_accessTimeoutMillis == 0)
				{
					return _outputCache.Get(key, CancellationToken.None);
				}
				var cts = new CancellationTokenSource();
				var token = cts.Token;
				Task<object> t = Task.Factory.StartNew(() => _outputCache.Get(key, token),
							token,
							TaskCreationOptions.None,
							_taskScheduler);
				// can throw AggregateException
				bool finished = t.Wait(_accessTimeoutMillis);
				if (finished)
				{
					return t.Result;
				}
				cts.Cancel();
				if (_outputCacheTimeoutCounter != null)
				{
					_outputCacheTimeoutCounter.Increment();
				}
				_traceSource.TraceEvent(TraceEventType.Warning, 23, "Get: Timed out accessing '{0}' after {1} milliseconds.",
					key, _accessTimeoutMillis);
				return null;
			}
			catch (AggregateException aex)
			{
				// Always count an exception against the output cache error counter
				if (_outputCacheErrorCounter != null)
				{
					_outputCacheErrorCounter.Increment();
				}

				// Handle timeout exceptions
				aex.Handle(ex =>
				{
					if (ex is System.Threading.Tasks.TaskCanceledException)
					{
						return true;
					}
					this._traceSource.TraceData(TraceEventType.Error, 24, ex);
					if (_throwOnError)
					{
						return false;
					}
					return true; // Indicate handled the exception
				});

				return null;
			}
			catch (Exception ex)
			{
				if (_outputCacheErrorCounter != null)
				{
					_outputCacheErrorCounter.Increment();
				}
				this._traceSource.TraceData(TraceEventType.Error, 25, ex);
				if (_throwOnError)
				{
					throw;
				}
				return null;
			}
		}
		/// <summary>
		/// Remove a cache entry.  This is a "fire and forget" function.
		/// That is, it only throws an exception if the "throwOnError" attribute is
		/// specified in the configuration file.
		/// </summary>
		public override void Remove(string key)
		{
			try
			{
				if (_accessTimeoutMillis == 0)
				{
					// Maintain 1.x behavior of throwing to caller on non-timeout errors
					_outputCache.Remove(key, CancellationToken.None);
					return;
				}
				var cts = new CancellationTokenSource();
				var token = cts.Token;
				Task t = Task.Factory.StartNew(() => _outputCache.Remove(key, token),
							token,
							TaskCreationOptions.None,
							_taskScheduler);
				// can throw AggregateException
				bool finished = t.Wait(_accessTimeoutMillis);
				if (!finished)
				{
					cts.Cancel();
					if (_outputCacheTimeoutCounter != null)
					{
						_outputCacheTimeoutCounter.Increment();
					}
					_traceSource.TraceEvent(TraceEventType.Warning, 31, "Remove: Timed out accessing '{0}' after {1} milliseconds.",
						key, _accessTimeoutMillis);
				}
			}
			catch (AggregateException aex)
			{
				// Always count an exception against the output cache error counter
				if (_outputCacheErrorCounter != null)
				{
					_outputCacheErrorCounter.Increment();
				}

				// Handle timeout exceptions
				aex.Handle(ex =>
				{
					if (ex is System.Threading.Tasks.TaskCanceledException)
					{
						return true;
					}
					this._traceSource.TraceData(TraceEventType.Error, 32, ex);
					if (_throwOnError)
					{
						return false;
					}
					return true; // Indicate handled the exception
				});
				return;
			}
			catch (Exception ex)
			{
				if (_outputCacheErrorCounter != null)
				{
					_outputCacheErrorCounter.Increment();
				}
				this._traceSource.TraceData(TraceEventType.Error, 33, ex);
				if (_throwOnError)
				{
					throw;
				}
				return;
			}
		}
		/// <summary>
		/// Set an entry into the cache. This method acts as an "insert-or-Set".
		/// </summary>
		public override void Set(string key, object entry, DateTime utcExpiry)
		{
			try
			{
				if (_accessTimeoutMillis == 0)
				{
					// Maintain 1.x behavior of throwing to caller on non-timeout errors
					_outputCache.Set(key, entry, utcExpiry, CancellationToken.None);
					return;
				}
				var cts = new CancellationTokenSource();
				var token = cts.Token;
				Task t = Task.Factory.StartNew(() => _outputCache.Set(key, entry, utcExpiry, token),
							token,
							TaskCreationOptions.None,
							_taskScheduler);
				// can throw AggregateException
				bool finished = t.Wait(_accessTimeoutMillis);
				if (!finished)
				{
					cts.Cancel();
					if (_outputCacheTimeoutCounter != null)
					{
						_outputCacheTimeoutCounter.Increment();
					}
					_traceSource.TraceEvent(TraceEventType.Warning, 43, "Set: Timed out accessing '{0}' after {1} milliseconds.",
						key, _accessTimeoutMillis);
				}
			}
			catch (AggregateException aex)
			{
				// Always count an exception against the output cache error counter
				if (_outputCacheErrorCounter != null)
				{
					_outputCacheErrorCounter.Increment();
				}

				// Handle timeout exceptions
				aex.Handle(ex =>
				{
					if (ex is System.Threading.Tasks.TaskCanceledException)
					{
						return true;
					}
					this._traceSource.TraceData(TraceEventType.Error, 44, ex);
					if (_throwOnError)
					{
						return false;
					}
					return true; // Indicate handled the exception
				});
				return;
			}
			catch (Exception ex)
			{
				if (_outputCacheErrorCounter != null)
				{
					_outputCacheErrorCounter.Increment();
				}
				this._traceSource.TraceData(TraceEventType.Error, 45, ex);
				if (_throwOnError)
				{
					throw;
				}
				return;
			}
		}

		#region Private methods

		/// <summary>
		/// Looks into the NameValueCollection passed into Initialize and determine if
		/// a value exists for "namespace".  If not, the default name Namespace-cachetype is used,
		/// where Namespace is the name of the ASP.NET application.
		/// </summary>
		/// <param name="config">The NameValueCollection that contains the configuration strings to use for the Sydavan.Session provider.</param>
		/// <returns></returns>
		private string GetAppName(NameValueCollection config)
		{
			string Namespace = config["namespace"];

			if (String.IsNullOrEmpty(Namespace))
			{
				string AppName = HttpRuntime.AppDomainAppId;
				// Maximum namespace is 280 chars and the default suffix is 12 chars.
				int maxlen = MAX_APP_NAME_LEN - DEFAULT_NS_SUFFIX.Length; 
				if (AppName.Length > maxlen)
				{
					AppName = AppName.Substring(0, maxlen);
				}
				AppName = AppName + DEFAULT_NS_SUFFIX;
				Namespace = AppName;
			}
			else if (Namespace.Length > MAX_APP_NAME_LEN)
			{
				throw new System.Configuration.Provider.ProviderException("The namespace attribute specified for the AldaTor output cache provider cannot exceed 280 characters.");
			}
			return Namespace;
		}

		/// <summary>
		/// Determine whether or not cache errors are thrown or ignored.
		/// If present in the configuration parameters, determine this setting.
		/// Otherwise, default is to throw an exception if the cache is not accessible.
		/// </summary>
		/// <param name="config">The NameValueCollection that contains the configuration strings to use for the Sydavan.Session provider.</param>
		private void ConfigureThrowOnError(NameValueCollection config)
		{
			string ThrowOnError = config["throwOnError"];
			if (String.IsNullOrEmpty(ThrowOnError))
			{
				throw new System.Configuration.Provider.ProviderException("The AldaTor output cache provider's required throwOnError attribute is missing.");
			}
			bool boolTryParse = Boolean.TryParse(ThrowOnError, out _throwOnError);
			if (!boolTryParse)
			{
				throw new System.Configuration.Provider.ProviderException("The AldaTor output cache provider's throwOnError attribute must be set to true or false.");
			}
		}

		/// <summary>
		/// Determine whether or not the client API calls' access time is limited.
		/// </summary>
		private void ConfigureAccessTimeout(NameValueCollection config)
		{
			string value = config["sydavanAccessTimeoutMilliseconds"];
			if (String.IsNullOrEmpty(value))
			{
				throw new System.Configuration.Provider.ProviderException("The AldaTor output cache provider's required sydavanAccessTimeoutMilliseconds attribute is missing.");
			}
			bool boolTryParse = Int32.TryParse(value, out _accessTimeoutMillis);
			if (!boolTryParse || _accessTimeoutMillis < 0)
			{
				throw new System.Configuration.Provider.ProviderException("The AldaTor output cache provider's sydavanAccessTimeoutMilliseconds attribute must be set to a positive integer (milliseconds) or to 0 to disable timeout behavior.");
			}
			ConfigureTaskScheduler(_accessTimeoutMillis);
		}

		private void ConfigureTaskScheduler(int accessTimeoutMillis)
		{
			if (_accessTimeoutMillis > 0)
			{
				// Always instantiate the default task scheduler
				// so that we don't borrow threads from the caller's threadpool
				// when the timeout is a positive integer.
				_taskScheduler = TaskScheduler.Default;

				// Handle unobserved task exceptions. We only do that when using the 
				// default task scheduler.
				System.Threading.Tasks.TaskScheduler.UnobservedTaskException +=
					new EventHandler<UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException);
			}
			else
			{
				// On timeout of 0, the task scheduler does not come into play.
				_taskScheduler = null;
			}
		}

		private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			if (e.Exception.InnerExceptions.Count > 0)
			{
				// Catch any stray TaskCancelledException instances and call SetObserved
				// to prevent them from showing up in an ASP.NET health monitoring exception event.
				// We use the TaskScheduler.UnobservedTaskException event because the normally
				// returned exception is wrapped as an Aggregate exception and therefore not catchable.
				// See http://msdn.microsoft.com/en-us/magazine/gg598923.aspx.
				if (e.Exception.InnerExceptions[0] is System.Threading.Tasks.TaskCanceledException)
				{
					e.SetObserved();
				}
				else if (e.Exception.InnerExceptions[0] is StateServerException)
				{
					this._traceSource.TraceData(TraceEventType.Error, 50, e.Exception.InnerExceptions[0] as StateServerException);
					e.SetObserved();
				}
			}
		}
		#endregion
	}
}
