/*
 * Lists the application names known to the local store as Namespace objects, each paired with the
 * numeric id of its application namespace. Nothing is written when the store, its host list or the
 * name list is empty.
 */
namespace Sydavan.Powershell.Management
{
	using System;
	using System.Management.Automation;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using Sydavan.ClientMgt;
	using Sydavan.Client;

	[Cmdlet(VerbsCommon.Get, "Namespace")]
	public class GetNamespaceCommand : Cmdlet
	{
		protected override void ProcessRecord ()
		{
			SydavanRoot root = new SydavanRoot ();
			IStore localStore = root.LocalStore;
			if (localStore != null && localStore.Hosts != null)
			{
				StringCollection names = localStore.GetAppNames();

				if (names.Count > 0)
				{
					List<Namespace> nspaces=new List<Namespace>(names.Count);
					foreach (string name in names)
					{
						ApplicationNamespace ns = ApplicationNamespace.GetNamespaceFor(name, false);
						string cacheName = name;
						// Stays 0 when GetNamespaceFor returns null for the name.
						uint cacheId = 0;
						if (ns != null)
						{
							cacheId = ns.AppId;
						}

						nspaces.Add(new Namespace(cacheId, cacheName));
					}

					// Passing true enumerates the list, so each Namespace is emitted as a separate
					// pipeline object.
					WriteObject(nspaces, true);
				}
			}
		}
	}

	internal class Namespace
	{
		private uint _appId;
		private string _name;

		public uint AppId
		{
			get
			{
				return _appId;
			}
		}

		public string CacheName
		{
			get
			{
				return _name;
			}
		}

		internal Namespace(uint appId, string cacheName)
		{
			_appId = appId;
			_name = cacheName;
		}
	}
}
