/*
 * Turns integer status codes passed to UpdateLocalHostStatus into a local-host availability flag,
 * and raises LocalHostAvailabilityChanged only when that flag flips. One lazily created instance
 * serves the process. BeginWaitForHostChange queues a work item on the inherited AsyncServices
 * queue, and EndWaitForHostChange blocks on that item's result.
 */
using System;

namespace Sydavan.ClientMgt
{
	using PInvoke;

	internal class StateChangeServices : AsyncServices
	{
		private static StateChangeServices _instance;

		public event LocalHostAvailabilityChangedHandler LocalHostAvailabilityChanged;
		private bool localHostUnavailable;

		private StateChangeServices()
		{
			localHostUnavailable = false;
		}

		internal void UpdateLocalHostStatus(int status)
		{
			// Only the exact status -117 counts as unavailable; every other value, including 0,
			// counts as available.
			bool thisUnavailable = status == -117;

			lock (this)
			{
				// Has anything changed?
				if (thisUnavailable != localHostUnavailable)
				{
					// Inform any listeners.
					LocalHostAvailabilityChangedHandler unavailableChanged = LocalHostAvailabilityChanged;
					// Copying the delegate to a local means a concurrent unsubscribe between the
					// null check and the call cannot leave a null to invoke.
					if (unavailableChanged != null)
					{
						unavailableChanged(thisUnavailable);
					}

					localHostUnavailable = thisUnavailable;
				}
			}
		}

		public static StateChangeServices Instance
		{
			get
			{
				// Double-checked creation: the unlocked test skips locking once the instance
				// exists, and the second test stops two racing threads from each constructing one.
				if (_instance == null)
				{
					lock (typeof(StateChangeServices))
					{
						if (_instance == null)
						{
							_instance = new StateChangeServices();
						}
					}
				}

				return _instance;
			}
		}

		//---------- Async Call Init
		public IAsyncResult BeginWaitForHostChange(uint host_id, AsyncCallback callback, object asyncState)
		{
			WaitForHostChangeWorkItem workItem = new WaitForHostChangeWorkItem(host_id, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}
		public void EndWaitForHostChange(IAsyncResult asyncResult)
		{
			WaitToComplete(asyncResult);
		}
	} // end of class StateChangeServices
} // end of namespace Sydavan.ClientMgt
