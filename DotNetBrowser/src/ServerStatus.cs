/*
 * Checks whether the Sydavan service is reachable and has an active host, and reports problems in
 * message boxes. CheckAndDiagnose builds a new SydavanRoot on each call, picks local or remote
 * mode by whether RemoteClientConfig is null, and then also requires some host to have
 * ManagementPackEnabled. CanConnect is a throttled check without the license test that keeps the
 * host collection and its last result in static fields across calls. Both methods share the
 * _isLocalClient flag that IsLocalClient exposes: CheckAndDiagnose can only clear it, and
 * CanConnect can only set it, when it first builds the host list.
 */
using System;
using System.Windows.Forms;

using Sydavan.Client;
using Sydavan.ClientMgt;
using DotNetBrowser.Properties;

namespace DotNetBrowser
{
	static class ServerStatus
	{
		public static bool CheckAndDiagnose()
		{
			SydavanRoot sydavanRoot = null;
		    try
			{
				sydavanRoot = new SydavanRoot();
				sydavanRoot.SetClientRetryParameters(1,0);
			}
			catch (Exception ex)
			{
				if (Program.ShowFullErrors)
				{
					MessageBox.Show(ex.ToString(),
						Resources.PRODUCT_NAME,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
				}
				else
				{
					MessageBox.Show(Resources.WARN_NO_SYDAVAN_SERVICE,
						Resources.PRODUCT_NAME,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
				}
				return false;
			}

			// Check StreamGate status.
			bool foundOnlineHost = false;
			IHostCollection hostList = sydavanRoot.LocalStore.Hosts;
			hostList.Refresh();
			// A null RemoteClientConfig means local mode, where only a host flagged IsLocal counts
			// and the first such host ends the search whether it is active or not.
			if (sydavanRoot.RemoteClientConfig == null)
			{
				foreach (IHost host in hostList)
				{
					if (host.IsLocal)
					{
						if (host.Status == HostStatus.Active)
						{
							foundOnlineHost = true;
						}

						// There can at most be one host. Exit the loop.
						break;
					}
				}

				if (foundOnlineHost == false)
				{
					MessageBox.Show(Resources.WARN_LOCAL_SYDAVAN_INACTIVE,
						Resources.PRODUCT_NAME,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
				}
			}
			else
			{
				// In remote mode any active host in the collection is enough.
				_isLocalClient = false;
				foreach (IHost host in hostList)
				{
					if (host.Status == HostStatus.Active)
					{
						foundOnlineHost = true;
						break;
					}
				}

				if (foundOnlineHost == false)
				{
					MessageBox.Show(Resources.WARN_REMOTE_SYDAVAN_INACTIVE,
						Resources.PRODUCT_NAME,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
				}
			}

			// Check license status
			bool proxyLicensed = false;
			// The license check runs only once an active host was found. Each host is refreshed
			// before ManagementPackEnabled is read, and a missing license turns the whole result
			// to false.
			if (foundOnlineHost && hostList.Count > 0)
			{
				foreach (IHost host in hostList)
				{
					host.Refresh();
					if (host.ManagementPackEnabled)
					{
						proxyLicensed = true;
						break;
					}
				}

				if (proxyLicensed == false)
				{
					foundOnlineHost = false;
					MessageBox.Show(Resources.WARN_NOT_LICENSED,
						Resources.PRODUCT_NAME,
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				}
			}

			return foundOnlineHost;
		}

		/// <summary>
		/// This method checks the server status without spawning message dialogs.
		/// It records the result once every _minConnectionCheckInterval seconds.
		/// </summary>
		/// <param name="canDisplayMessage">true if the error message can be displayed.
		/// This is necessary when the caller runs in a thread different from the UI thread.
		/// </param>
		/// <returns>false iff connection cannot be established.</returns>
		public static bool CanConnect(bool canDisplayMessage)
		{
			// Within one second of the last check the cached result is returned without contacting
			// the service, so checks at 0.0 s and 0.4 s both give the 0.0 s result. The MinValue
			// start time makes the first call always check.
			if (DateTime.Now - _lastConnectionCheckTime < _minConnectionCheckInterval)
			{
				return _lastConnectionCheckResult;
			}

			bool connected = true;
			string warnMessage = null;

			// The collection is built once and reused; if building it throws, _hostList stays null
			// and the next check tries again.
			if (_hostList == null)
			{
				try
				{
					SydavanRoot sydavanRoot = new SydavanRoot();
					sydavanRoot.SetClientRetryParameters(1, 0);
					if (sydavanRoot.RemoteClientConfig == null)
					{
						_isLocalClient = true;
					}
					_hostList = sydavanRoot.LocalStore.Hosts;
				}
				catch
				{
					connected = false;
					warnMessage = Resources.WARN_NO_SYDAVAN_SERVICE;
				}
			}

			if (connected)
			{
				try
				{
					_hostList.Refresh();
				}
				catch
				{
					connected = false;
					warnMessage = Resources.WARN_NO_SYDAVAN_SERVICE;
				}
			}

			if (connected)
			{
				bool foundOnlineHost = false;
				if (_isLocalClient)
				{
					foreach (IHost host in _hostList)
					{
						if (host.IsLocal)
						{
							if (host.Status == HostStatus.Active)
							{
								foundOnlineHost = true;
							}

							// There can at most be one host. Exit the loop.
							break;
						}
					}

					if (foundOnlineHost == false)
					{
						warnMessage = Resources.WARN_LOCAL_SYDAVAN_INACTIVE;
					}
				}
				else
				{
					foreach (IHost host in _hostList)
					{
						if (host.Status == HostStatus.Active)
						{
							foundOnlineHost = true;
							break;
						}
					}

					if (foundOnlineHost == false)
					{
						warnMessage = Resources.WARN_REMOTE_SYDAVAN_INACTIVE;
					}
				}

				connected = foundOnlineHost;
			}

			// A warning appears only when the state changes from connected to disconnected.
			// Because _lastConnectionCheckResult starts false, a failure on the very first check
			// shows nothing.
			if (connected == false && _lastConnectionCheckResult == true && canDisplayMessage && warnMessage != null)
			{
				MessageBox.Show(warnMessage,
					Resources.PRODUCT_NAME,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
			}

			// Failures are cached as well, so the throttle also limits repeated failing checks.
			_lastConnectionCheckResult = connected;
			_lastConnectionCheckTime = DateTime.Now;

			return connected;
		}

		public static bool IsLocalClient
		{
			get
			{
				return _isLocalClient;
			}
		}

		private static bool _lastConnectionCheckResult = false;
		private static DateTime _lastConnectionCheckTime = DateTime.MinValue;
		private static IHostCollection _hostList = null;
		private static TimeSpan _minConnectionCheckInterval = TimeSpan.FromSeconds(1);
		/// <summary>
		/// Starts true, so IsLocalClient reports local until one of the checks finds a remote
		/// configuration.
		/// </summary>
		private static bool _isLocalClient = true;
	}
}
