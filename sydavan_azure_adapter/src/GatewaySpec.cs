/*
 * Turns one VM instance's port metadata and IP addresses into a six-field gateway line. The
 * constructor parses a two-part port string, derives each adjacent partner port and checks all
 * four against 1..65535; missing metadata or bad values throw AdapterException with ServiceError,
 * which ReadGateways treats as a skipped gateway.
 */
using Aldator.Azure;
using System;
using System.Globalization;
using System.Net;

namespace sydavan_azure_adapter
{
	class GatewaySpec
	{
		private const int MAX_PORT = 65535;
		private const int MIN_PORT = 1;

		private int _pubMgtPort;
		private int _pubSvrPort;
		private int _pvtMgtPort;
		private int _pvtSvrPort;

		private IPAddress _pubIp;
		private IPAddress _pvtIp;

		public bool Complete
		{ get; set; } = false;

		/// <summary>
		/// Construct a gateway spec
		/// </summary>
		/// <param name="host">VM instance holding the ports and IP addresses of the gateway</param>
		public GatewaySpec(AzureVMInstance host)
		{
			string uniqueID = host.UniqueInstanceID;

			this.Complete = true;	// Presume that we're complete

			try
			{
				if (host.SYDAVANPorts != null)
				{
					// Example: "7000-8443" gives private management 7000, private server 7001,
					// public server 8443 and public management 8442.
					string[] ports = host.SYDAVANPorts.Trim().Split('-');

					if (ports.Length == 2)
					{
						this._pubSvrPort = Int32.Parse(ports[1]);
						// A public server port of 1 yields 0 here, which the range check rejects.
						this._pubMgtPort = this._pubSvrPort - 1; // Adjacent ports
						this._pvtMgtPort = Int32.Parse(ports[0]);
						this._pvtSvrPort = this._pvtMgtPort + 1; // Adjacent ports
					}
					else
					{
						throw new AdapterException(Properties.Resources.ERR_INCORRECT_PORTS_METADATA_FORMAT, ReturnCodes.ServiceError );
					}
				}
				else
				{
					throw new AdapterException(string.Format(Properties.Resources.ERR_STORE_IS_MISSING_METADATA, host.DeploymentName), ReturnCodes.ServiceError);
				}
			}
			catch (AdapterException)
			{
				// Rethrown unchanged so the format and missing-metadata messages are not replaced
				// by the generic invalid-port one below.
				throw;
			}
			catch
			{
				throw new AdapterException(string.Format(Properties.Resources.ERR_INVALID_PORT_VALUE, uniqueID), ReturnCodes.ServiceError);
			}

			// Also catches derived values, e.g. private management 65535 makes private server
			// 65536.
			if ((this._pubMgtPort < MIN_PORT || this._pubMgtPort > MAX_PORT) ||
				(this._pubSvrPort < MIN_PORT || this._pubSvrPort > MAX_PORT) ||
				(this._pvtMgtPort < MIN_PORT || this._pvtMgtPort > MAX_PORT) ||
				(this._pvtSvrPort < MIN_PORT || this._pvtSvrPort > MAX_PORT))
			{
				throw new AdapterException(string.Format(Properties.Resources.ERR_INVALID_PORT_VALUE, uniqueID), ReturnCodes.ServiceError);
			}

			this._pubIp = host.PublicIP;
			this._pvtIp = host.PrivateIP;
		}

		/// <summary>
		/// Output the gateway specification as a gateway list string.
		/// </summary>
		/// <returns>gateway list</returns>
		public override string ToString()
		{
			// Field order is public management, public IP, public server, then the private three.
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5}", this._pubMgtPort, this._pubIp, this._pubSvrPort, this._pvtMgtPort, this._pvtIp, this._pvtSvrPort);
		}

	}
}
