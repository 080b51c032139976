using System;
using System.Linq;
using Aldator.Azure;
using sydavan_azure_adapter.Properties;

namespace sydavan_azure_adapter
{
	partial class AzureAdapter
	{
		/// <summary>
		/// Sets the store's gateway ports on its scale set, from which every host of the store is read:
		/// update_hostinfo &lt;tenantId&gt; &lt;appId&gt; &lt;certThumbprint&gt; &lt;storeName&gt;
		/// &lt;secureMgtPort&gt; &lt;secureSvrPort&gt; &lt;mgtPort&gt; &lt;svrPort&gt; &lt;interconnectPort&gt;
		/// </summary>
		static int UpdateHostInfo(string[] args)
		{
			if (args.Length != 10)
			{
				System.Console.Out.WriteLine(Resources.ERR_ARG_COUNT);
				return ReturnCodes.ArgumentError;
			}

			string ports;
			try
			{
				// The store's ports are one consecutive range from the management port to the secure server port.
				ports = new SydavanPorts
				{
					SecureManagementPort = int.Parse(args[5]),
					SecureServerPort = int.Parse(args[6]),
					ManagementPort = int.Parse(args[7]),
					ServerPort = int.Parse(args[8]),
					InterconnectPort = int.Parse(args[9]),
				}.Value;
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
			{
				System.Console.Out.WriteLine(Resources.ERR_INCORRECT_PORTS_METADATA_FORMAT);
				return ReturnCodes.ArgumentError;
			}

			return OnStore(args, store => _armClientHandler.UpdateScaleSetPortsAsync(store.ResourceGroup, store.DeploymentDetails.VMSSName, ports).GetAwaiter().GetResult());
		}

		/// <summary>
		/// Removes a host (a scale-set instance) from the store:
		/// remove_host &lt;tenantId&gt; &lt;appId&gt; &lt;certThumbprint&gt; &lt;storeName&gt; &lt;instanceId&gt;
		/// </summary>
		static int RemoveHost(string[] args)
		{
			if (args.Length != 6)
			{
				System.Console.Out.WriteLine(Resources.ERR_ARG_COUNT);
				return ReturnCodes.ArgumentError;
			}

			return OnStore(args, store =>
			{
				var host = store.ScaleSetInstances.FirstOrDefault(i => i.UniqueInstanceID == args[5] ||
					AzureVMInstance.UniqueInstanceIdToShortInstanceId(i.UniqueInstanceID) == args[5]);
				if (host == null)
				{
					return null;
				}
				return _armClientHandler.DeleteScaleSetInstanceAsync(store.ResourceGroup, store.DeploymentDetails.VMSSName,
					AzureVMInstance.UniqueInstanceIdToShortInstanceId(host.UniqueInstanceID)).GetAwaiter().GetResult();
			});
		}

		/// <summary>
		/// Signs in, finds the store and runs the change on it; the change answers an error message, empty on
		/// success, or null when the host is not in the store.
		/// </summary>
		static int OnStore(string[] args, Func<AldaTorStoreInfo, string> change)
		{
			string strErrorMsg;
			try
			{
				if (!string.IsNullOrEmpty(strErrorMsg = Authenticate(args[2], args[1], args[3])))
				{
					System.Console.Out.WriteLine(Resources.ERR_UNABLE_TO_AUTHENTICATE, strErrorMsg.Replace("\r", "").Replace("\n", " "));
					return ReturnCodes.AuthorizationError;
				}

				var store = _armClientHandler.GetVMInstances(out strErrorMsg).FirstOrDefault(s => s.StoreName == args[4]);
				if (!string.IsNullOrEmpty(strErrorMsg))
				{
					System.Console.Out.WriteLine(Resources.ERR_UNABLE_TO_GET_VM_INSTANCES, strErrorMsg.Replace("\r", "").Replace("\n", " "));
					return ReturnCodes.ServiceError;
				}
				if (store == null)
				{
					System.Console.Out.WriteLine(Resources.ERR_STORE_DOESNT_EXIST, args[4]);
					return ReturnCodes.StoreDoesNotExistError;
				}

				var result = change(store);
				if (result == null)
				{
					System.Console.Out.WriteLine(Resources.ERR_NO_RUNNING_INSTANCES_IN_THE_STORE, args[4]);
					return ReturnCodes.StoreDoesNotExistError;
				}
				if (result.Length > 0)
				{
					System.Console.Out.WriteLine(result.Replace("\r", "").Replace("\n", " "));
					return ReturnCodes.ServiceError;
				}
				return ReturnCodes.Success;
			}
			catch (Exception ex)
			{
				System.Console.Out.WriteLine(Resources.ERR_UNEXPECTED_ERR_READING_GW, MessageBuilder("Error", ex).Replace("\r", "").Replace("\n", " "));
				return ReturnCodes.ServiceError;
			}
		}
	}
}
