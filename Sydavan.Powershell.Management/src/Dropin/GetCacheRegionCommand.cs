/*
 * Get-CacheRegion writes one RegionInfo per host and region, a flat form of what Get-Cache groups
 * by cache. Each region-prefixed app name gives one entry for its parsed host, cache and region.
 * Each plain name gives one default-region entry for every host in the refreshed store. Nothing is
 * written when the store or its host list is missing, or when there are no app names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Management.Automation;
using Sydavan.ClientMgt;
using Sydavan.Client;

namespace Sydavan.Powershell.Management.Dropin
{
 [CmdletAttribute("Get", "CacheRegion")]
 public class GetCacheRegionCommand : Cmdlet
 {
  protected override void ProcessRecord() {
   SydavanRoot root = new SydavanRoot();
   IStore store = root.LocalStore;
   if (store == null || store.Hosts == null) {
    return;
   }
   store.Hosts.Refresh();
   StringCollection appNames = store.GetAppNames();
   List<RegionInfo> regions = new List<RegionInfo>(appNames.Count);
   if (appNames.Count == 0) {
    return;
   }
   foreach (string rawName in appNames) {
    // No default-region entries are added here for caches that appear only through region-prefixed
    // names.
    if (rawName.Contains(Util.REGION_NAMESPACE_PREFIX)) {
     Util.SlimCacheInfo slim = Util.ParseAppName(rawName);
     regions.Add(new RegionInfo(slim.HostAddress, slim.CacheName, slim.RegionName));
    } else {
     string cacheName = rawName;
     _ = ApplicationNamespace.GetNamespaceFor(cacheName, false).AppId;
     foreach (IHost host in store.Hosts) {
      regions.Add(new RegionInfo(host.Address, cacheName, string.Format("Default_Region_{0}", cacheName)));
     }
    }
   }
   WriteObject(regions, true);
  }
 }
 /// <summary>
 /// A read-only host, cache and region triple; its public getters are what the pipeline shows.
 /// </summary>
 internal class RegionInfo {
  private IPAddress _hostAddress;
  private string _cacheName;
  private string _region;
  public IPAddress HostAddress {
   get {
    return _hostAddress;
   }
  }
  public string CacheName {
   get {
    return _cacheName;
   }
  }
  public string Region {
   get {
    return _region;
   }
  }
  internal RegionInfo(IPAddress hostAddress, string cache, string region) {
   _hostAddress = hostAddress;
   _cacheName = cache;
   _region = region;
  }
 }
}
