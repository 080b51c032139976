using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using sydavan_azure_adapter.Properties;

using Aldator.Azure;

namespace sydavan_azure_adapter
{
	partial class AzureAdapter
	{
		/// <summary>
		/// Static classes for authentication
		/// </summary>
		private static AzureConfClientADAuth _authenticator = null;

		/// <summary>
		/// The ARM scope requested when acquiring the access token
		/// </summary>
		private static string[] _scopes = new string[] { "https://management.azure.com//.default" };

		private static string _strAccessToken = string.Empty;

		/// <summary>
		/// The client we are using to access the ARM API
		/// </summary>
		private static ArmClientHandler _armClientHandler
		{
			get;
			set;
		}

		/// <summary>
		/// Main entry point for the InvokeAdapter command
		/// </summary>
		/// <param name="args">Arguments parsed by the command library</param>
		/// <returns>Output to stdout</returns>
		static int Main(string[] args)
		{
			int result;

			if (args.Length == 0)
			{
				System.Console.Out.WriteLine(Resources.ERR_ARG_COUNT);

				result = ReturnCodes.ArgumentError;
			}
			else if (args[0].Equals("read_gateways", StringComparison.OrdinalIgnoreCase))
			{
				result = ReadGateways(args);
			}
			else if(args[0].Equals("update_hostinfo", StringComparison.OrdinalIgnoreCase))
			{
				result = UpdateHostInfo(args);
			}
			else if( args[0].Equals("remove_host", StringComparison.OrdinalIgnoreCase))
			{
				result = RemoveHost(args);
			}
			else
			{
				System.Console.Out.WriteLine(Resources.ERR_BAD_COMMAND, args[0]);

				result = ReturnCodes.ArgumentError;
			}

			System.Console.Out.WriteLine();

			return result;
		}

		/// <summary>
		/// Read the gateways, using an AzureRM connection.
		/// </summary>
		/// <param name="args">Authentication commands.</param>
		/// <returns></returns>
		static int ReadGateways(string[] args)
		{
			string strErrorMsg = string.Empty;

			if (args.Length != 5)
			{
				System.Console.Out.WriteLine(Resources.ERR_ARG_COUNT);

				return ReturnCodes.ArgumentError;
			}

			string strTenantId = args[1];
			string strAppId = args[2];
			string strCertThumbprint = args[3];
			string storeName = args[4];

			StringBuilder outputLines = new StringBuilder();

			try
			{
				// Azure Resource Manager (Azure portal) has an update that provides a route for a non domain joined machine to remotely use ARM (AzureRM). The 
				// requirements are as follows:
				// 1. An Azure native application configured using a cert needs to be setup in your Azure AD directory.
				// 2. You use the application information to create a client which will have an associated client key
				// 2. Once the client is created, you take the action to associate the client you created with a resource.
				// 3. You assign the client to have the role of Read. This reads the public IP address in addition to other information.
				//
				// For additional guidance see the document here: https://docs.microsoft.com/en-us/azure/azure-resource-manager/resource-group-create-service-principal-portal

				if (string.IsNullOrEmpty(strErrorMsg = Authenticate(strAppId, strTenantId, strCertThumbprint)))
				{
					List<AldaTorStoreInfo> liStores = _armClientHandler.GetVMInstances(out strErrorMsg);

					if (!string.IsNullOrEmpty(strErrorMsg))
					{
						System.Console.Out.WriteLine(Resources.ERR_UNABLE_TO_GET_VM_INSTANCES, strErrorMsg.Replace("\r", "").Replace("\n", " "));

						return ReturnCodes.ServiceError;
					}

					if( liStores.Count > 0)
					{
						AldaTorStoreInfo storeInfo = liStores.FirstOrDefault(x => x.StoreName == storeName);
						
						if ( storeInfo != null  )
						{
							if(storeInfo.ScaleSetInstances != null)
							{
								foreach (AzureVMInstance VMInstance in storeInfo.ScaleSetInstances)
								{
									try
									{
										GatewaySpec gwInfo = new GatewaySpec(VMInstance);

										if (gwInfo.Complete)
										{
											outputLines.AppendLine(gwInfo.ToString());
										}
									}
									// A gateway that cannot be read is skipped
									catch (AdapterException)
									{
										
									}
									catch (Exception)
									{
										
									}
								}
							}
							else
							{
								System.Console.Out.WriteLine(Resources.ERR_NO_RUNNING_INSTANCES_IN_THE_STORE, storeName);

								return ReturnCodes.StoreDoesNotExistError;
							}
						}
						else
						{ 
							System.Console.Out.WriteLine(Resources.ERR_STORE_DOESNT_EXIST, storeName);

							return ReturnCodes.StoreDoesNotExistError;
						}

					}
					else
					{
						System.Console.Out.WriteLine(Resources.ERR_HAVE_NOT_DETECTED_ANY_ACTIVE_STORES);
					}
				}
				else
				{
					System.Console.Out.WriteLine(Resources.ERR_UNABLE_TO_AUTHENTICATE, strErrorMsg.Replace("\r", "").Replace("\n", " "));

					return ReturnCodes.AuthorizationError;
				}
			}
			catch(TypeInitializationException ex)
			{
				System.Console.Out.WriteLine(Resources.ERR_UNEXPECTED_ERR_READING_GW, ex.InnerException.Message.Replace("\r", "").Replace("\n", " "));

				return ReturnCodes.ServiceError;
			}
			catch ( Exception ex)
			{
				System.Console.Out.WriteLine(Resources.ERR_UNEXPECTED_ERR_READING_GW, MessageBuilder("Error", ex).Replace("\r", "").Replace("\n", " "));

				return ReturnCodes.ServiceError;
			}

			if ( outputLines.Length == 0 )
			{
				System.Console.Out.WriteLine(Resources.ERR_STORE_DOESNT_EXIST, storeName);

				return ReturnCodes.StoreDoesNotExistError;
			}

			System.Console.Out.WriteLine(outputLines.ToString());
			
			return ReturnCodes.Success;
		}

		/// <summary>
		/// Authenticate to Azure AD using an installed certificate
		/// and an application ID preferred to using a username and password. 
		/// </summary>
		/// <param name="applicationId">Azure application ID</param>
		/// <param name="tenantId">Azure tenant ID, or the name of your tenant</param>
		/// <param name="certThumbprint">Thumbprint of the installed certificate used to authenticate.</param>
		/// <returns>Nothing on success, else an error message.</returns>
		private static string Authenticate( string applicationId, string tenantId, string certThumbprint )
		{
			string strErrorMsg = string.Empty;

			X509Certificate2 cert = LoadCertificate(certThumbprint, "", "");

			if (cert != null )
			{
				if (_authenticator == null)
				{
					_authenticator = new AzureConfClientADAuth(applicationId, tenantId, cert, _scopes);
				}

				AuthResult authResult = _authenticator.AcquireTokenViaConfidentialClientApp().GetAwaiter().GetResult();

				if (authResult != null)
				{
					_strAccessToken = authResult.AccessToken;

					_armClientHandler = new ArmClientHandler( new Azure.Identity.ClientCertificateCredential( tenantId, applicationId, cert), _strAccessToken, authResult.AccessTokenExpiresOn);
				}
			}
			else
			{
				strErrorMsg = string.Format(Resources.ERR_UNABLE_LOAD_CERTIFICATE, certThumbprint);
			}

			return strErrorMsg;
		}

		/// <summary>
		/// Load the certificate with the given thumbprint
		/// </summary>
		/// <param name="thumbprint">Cert thumbprint</param>
		/// <returns>cert</returns>
		private static X509Certificate2 LoadCertificate(string thumbprint, string pathToCert, string password)
		{
			X509Certificate2 cert = null;

			try
			{
				if (!String.IsNullOrEmpty(pathToCert) && !String.IsNullOrEmpty(password))
				{
					cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(pathToCert, password, X509KeyStorageFlags.EphemeralKeySet);
				}

				if (!String.IsNullOrEmpty(thumbprint))
				{
					thumbprint = thumbprint.Replace(" ", "").ToUpperInvariant();

					using (X509Store certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser))
					{
						certStore.Open(OpenFlags.ReadOnly);

						X509Certificate2Collection certCollection = certStore.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, true);

						// Get the first cert with the thumbprint
						if (certCollection.Count > 0)
						{
							cert = certCollection[0];
						}
					}

					if (cert == null)
					{
						using (X509Store certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine))
						{
							// Open in read only mode
							certStore.Open(OpenFlags.ReadOnly);

							X509Certificate2Collection certCollection = certStore.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);

							// Get the first cert with the thumbprint
							if (certCollection.Count > 0)
							{
								cert = certCollection[0];
							}
						}
					}
				}
			}
			catch (Exception)
			{
				Console.Out.WriteLine(Resources.ERR_UNABLE_LOAD_CERTIFICATE, thumbprint);
			}
			return cert;
		}

		/// <summary>
		/// Builds up a string from the error message and any inner exceptions
		/// </summary>
		/// <param name="errorMsg">Top level exception</param>
		/// <param name="ex">exception from which to get error messages</param>
		/// <returns>String containing all error messages</returns>
		public static string MessageBuilder(string errorMsg, Exception ex)
		{
			string result = errorMsg;

			if (ex != null)
			{
				Exception currentEx = null;

				result += ": " + ex.Message;
				currentEx = ex.InnerException;

				// Loop until there are no more inner exceptions.
				while (currentEx != null)
				{
					result += ". (" + currentEx.Message + ")";
					currentEx = currentEx.InnerException;
				}
			}
			else
			{
				result += ".";
			}

			return result;
		}
	}
}
