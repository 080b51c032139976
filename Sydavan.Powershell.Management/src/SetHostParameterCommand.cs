/*
 * Updates one host's configuration in the local store from the cmdlet's arguments. ProcessRecord
 * runs once per pipeline input and calls SetHostParameter. SetHostParameter refreshes the store's
 * host list, finds the host whose address equals HostAddress and passes it to UpdateHost.
 * UpdateHost takes an updatable copy and refuses to go on while the host is Active. It then copies
 * each supplied setting onto the copy, applies a whole HostParameters object over them and commits
 * with Update. Optional parameters that are not supplied stay null, so the host keeps its current
 * value for them.
 */
using System;
using System.Net;
using System.Management.Automation;

using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
    [Cmdlet(VerbsCommon.Set, "HostParameters")]

    public class SetHostParameterCommand : Cmdlet
    {
      
        #region Cmdlet Parameters

        /// <summary>
        /// The only mandatory parameter; it is the key matched against each host's Address, and it
        /// is never written to the host.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, HelpMessage = "Target Host's IP Address",
            ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public IPAddress HostAddress { get; set; }

        [Parameter(Mandatory = false, Position = 1, HelpMessage = "Local or Target Host's Network Interface",
            ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public IPAddress NetInterface { get; set; }

        [Parameter(Mandatory = false, Position = 2, HelpMessage = "The SYDAVAN Host's Subnet Mask. Default 255.255.255.0",
            ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public IPAddress SubnetMask { get; set; }

        /// <summary>
        /// Nullable so that omitting it differs from passing $false; only a value with HasValue is
        /// copied to the host, and null IPAddress parameters likewise mean leave the current value.
        /// </summary>
        [Parameter(Mandatory = false, Position = 3, HelpMessage = "Enable or Disable Multicast. Default true (Enabled)",
            ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public bool? UseMulticast { get; set; }

        [Parameter(Mandatory = false, Position = 4, HelpMessage = "The Multicast IP Address. Default 224.0.0.17",
            ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public IPAddress MulticastAddress { get; set; }

        /// <summary>
        /// Ports are uint? and are copied as given; no range check is made here.
        /// </summary>
        [Parameter(Mandatory = false, Position = 5, HelpMessage = "Interconnect Port. Default 722",
            ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public uint? InterconnectPort { get; set; }

        [Parameter(Mandatory = false, Position = 6, HelpMessage = "Server Port. Default 721",
          ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public uint? ServerPort { get; set; }

        [Parameter(Mandatory = false, Position = 7, HelpMessage = "Management Port. Default 720",
          ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public uint? ManagementPort { get; set; }

        [Parameter(Mandatory = false, Position = 8, HelpMessage = "Auto Join this Host on Service Start. Default 0",
          ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public bool? AutoJoin { get; set; }

        [Parameter(Mandatory = false, Position = 9, HelpMessage = "Accept secure connections. Default 0",
          ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public bool? AcceptSecure { get; set; }

        [Parameter(Mandatory = false, Position = 10, HelpMessage = "Gateway IP Address. Default 255.255.255.255",
          ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public IPAddress GatewayAddress { get; set; }

        [Parameter(Mandatory = false, Position = 11, HelpMessage = "Secure Server Port. Default 724",
          ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public uint? SecureServerPort { get; set; }

        [Parameter(Mandatory = false, Position = 12, HelpMessage = "Secure Management Port. Default 723",
          ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public uint? SecureManagementPort { get; set; }

        /// <summary>
        /// A null or empty key is ignored, so it cannot clear the host's existing key.
        /// </summary>
        [Parameter(Mandatory = false, Position = 13, HelpMessage = "License key. Default NULL",
          ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public string LicenseKey { get; set; }

        /// <summary>
        /// When given, this object's fields are applied after the individual parameters above and
        /// so override them.
        /// </summary>
        [Parameter(Mandatory = false, Position = 14, HelpMessage = "SydavanHostParameters object.",
          ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)
        ]
        public HostParameters HostParameters { get; set; }
        #endregion

      
        /// <summary>
        /// Called once per input object, so piping several addresses updates each host in turn,
        /// each with a fresh store lookup.
        /// </summary>
        protected override void ProcessRecord()
        {
            this.SetHostParameter();
        }
        
        internal void SetHostParameter()
        {
            SydavanRoot root = new SydavanRoot();
            IStore _store = root.LocalStore;			
			
			if(_store != null && _store.Hosts != null)
			{
				// Refreshing before Contains lets the membership check see hosts added or removed
				// since the list was last loaded.
				_store.Hosts.Refresh();
				if(_store.Hosts.Contains(HostAddress))
				{
					// Contains only confirms presence, so the loop is still needed to get the
					// IHost object. Each host is refreshed before the comparison so UpdateHost
					// starts from its current state. The return after the first match keeps the
					// not-found error below from being written.
					foreach(IHost host in _store.Hosts)
					{
						host.Refresh();
						if (host.Address.Equals(HostAddress))
						{
							UpdateHost(host);
							return;
						}
					}
				}
			}

            // Reached when the store or its host list is null or no address matches; WriteError is
            // non-terminating, so later pipeline records are still processed.
            WriteError(new ErrorRecord(new Exception("Host " + HostAddress.ToString() + " not found in group list."),"",
                ErrorCategory.InvalidArgument,HostAddress));
        }

        internal void UpdateHost(IHost host)
        {

            IHost updates = host.GetUpdatableCopy();
            // The check reads the live host, not the copy. ThrowTerminatingError stops the whole
            // pipeline, so nothing is committed for this host and no later records are processed.
            if (host.Status == HostStatus.Active)
            {
                ThrowTerminatingError(new ErrorRecord(new Exception(
                    "Cannot change network interface, subnet mask, multicast usage, multicast IP address, or ports unless host is inactive."),"",ErrorCategory.InvalidOperation,host));
            }
            if (this.NetInterface != null)
                updates.NetInterface = this.NetInterface;
            if (this.SubnetMask != null)
                updates.SubnetMask = this.SubnetMask;

            if (this.UseMulticast.HasValue)
                updates.UseMulticast = this.UseMulticast.Value;

            if (this.MulticastAddress != null)
                updates.MulticastIP = this.MulticastAddress;
            if (this.InterconnectPort.HasValue)
                updates.InterconnectPort = this.InterconnectPort.Value;
            if (this.ServerPort.HasValue)
                updates.ServerPort = this.ServerPort.Value;
            if (this.ManagementPort.HasValue)
                updates.ManagementPort = this.ManagementPort.Value;
            if (this.AutoJoin.HasValue)
                updates.AutoJoin = this.AutoJoin.Value;
            if (this.GatewayAddress != null)
                updates.GatewayAddress = this.GatewayAddress;
            if (this.AcceptSecure.HasValue)
                updates.AcceptSSL = this.AcceptSecure.Value;
            if (this.SecureManagementPort.HasValue)
                updates.SecureMgtPort = this.SecureManagementPort.Value;
            if (this.SecureServerPort.HasValue)
                updates.SecureServerPort = this.SecureServerPort.Value;
            // IsNullOrEmpty rather than a null test, so -LicenseKey '' leaves an existing key in
            // place.
            if (!string.IsNullOrEmpty(this.LicenseKey))
                updates.LicenseKey = this.LicenseKey;

            // These assignments are unconditional, so a HostParameters object replaces any value
            // set by the individual parameters above with its own, even when that value is a
            // default.
            if (this.HostParameters != null)
            {
                updates.NetInterface = this.HostParameters.NetInterface;
                updates.SubnetMask = this.HostParameters.SubnetMask;

                updates.UseMulticast = this.HostParameters.UseMulticast;
                updates.MulticastIP = this.HostParameters.MulticastIP;

                updates.InterconnectPort = this.HostParameters.InterconnectPort;
                updates.ManagementPort = this.HostParameters.ManagementPort;
                updates.ServerPort = this.HostParameters.ServerPort;
                updates.AutoJoin = this.HostParameters.AutoJoin;
                updates.AcceptSSL = this.HostParameters.AcceptSSL;
                updates.GatewayAddress = this.HostParameters.GatewayAddress;
                updates.SecureServerPort = this.HostParameters.SecureServerPort;
                updates.SecureMgtPort = this.HostParameters.SecureManagementPort;
                // The license key is the one field the object cannot clear: an empty key keeps
                // whatever was set above or held by the copy.
                if (!string.IsNullOrEmpty(this.HostParameters.LicenseKey))
                {
                    updates.LicenseKey = this.HostParameters.LicenseKey;
                }
            }

            // Nothing reaches the host until this call; every earlier step only changes the copy.
            updates.Update();
        }
    }
}
