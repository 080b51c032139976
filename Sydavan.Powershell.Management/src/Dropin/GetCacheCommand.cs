/*
 * Lists the caches in the local store, each as a CacheInfo that maps host addresses to the region
 * names that cache has on them. After refreshing the hosts, ProcessRecord walks the store's app
 * names. Region-prefixed names are parsed into cache, region and host, and plain names stand for a
 * cache that has only its default region. Names for the same cache merge into one CacheInfo, whose
 * mapping grows as later names arrive.
 */
using System;
using System.Management.Automation;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Sydavan.ClientMgt;
using Sydavan.Client;

namespace Sydavan.Powershell.Management.Dropin
{
 public class CacheInfo
 {
  private IDictionary<string, string[]> _mapping;
  private string _name;
  private uint _appId;

  public uint AppId {
   get {
    return _appId;
   }
  }

  public string CacheName {
   get {
    return _name;
   }
  }

  public IDictionary<string, string[]> HostToRegionMapping {
   get {
    return _mapping;
   }
  }

  internal CacheInfo(uint appId, string cacheName, IDictionary<string, string[]> mapping) {
   _appId = appId;
   _name = cacheName;
   _mapping = mapping;
  }

  internal CacheInfo(string name) {
   _name = name;
   _mapping = null;
   _appId = 0;
  }

  /// <summary>
  /// Uses current-culture, case-insensitive hashing to agree with Equals, which compares names with
  /// string.Compare while ignoring case.
  /// </summary>
  public override int GetHashCode() {
   return StringComparer.CurrentCultureIgnoreCase.GetHashCode(_name);
  }

  /// <summary>
  /// A null obj casts to null and gives false, and any other type fails the cast and gives false.
  /// An empty name on the other side never matches.
  /// </summary>
  public override bool Equals(object obj) {
   try {
    CacheInfo other = (CacheInfo)obj;
    if (other == null || string.IsNullOrEmpty(other.CacheName)) {
     return false;
    }
    return string.Compare(CacheName, other.CacheName, true) == 0;
   } catch (InvalidCastException) {
    return false;
   }
  }
 }

 [CmdletAttribute("Get", "Cache")]
 public class GetCacheCommand : Cmdlet
 {
  protected override void ProcessRecord() {
   SydavanRoot root = new SydavanRoot();
   IStore store = root.LocalStore;
   if (store == null || store.Hosts == null) {
    return;
   }
   store.Hosts.Refresh();
   StringCollection appNames = store.GetAppNames();
   List<CacheInfo> caches = new List<CacheInfo>(appNames.Count);
   if (appNames.Count == 0) {
    return;
   }
   int hostCount = store.Hosts.Count;
   foreach (string rawName in appNames) {
    if (rawName.Contains(Util.REGION_NAMESPACE_PREFIX)) {
     Util.SlimCacheInfo slim = Util.ParseAppName(rawName);
     string cacheName = slim.CacheName;
     string regionName = slim.RegionName;
     string hostKey = slim.HostAddress.ToString();
     CacheInfo cache = caches.Find(x => x.CacheName.Equals(cacheName));
     if (cache != null) {
      // Arrays can't grow, so the list is copied into one a slot longer and the key is re-added
      // with it; for example [Default_Region_c, r1] plus r2 becomes [Default_Region_c, r1, r2].
      if (cache.HostToRegionMapping.ContainsKey(hostKey)) {
       string[] regions = cache.HostToRegionMapping[hostKey];
       string[] extended = new string[regions.Length + 1];
       Array.Copy(regions, extended, regions.Length);
       extended[regions.Length] = regionName;
       cache.HostToRegionMapping.Remove(hostKey);
       cache.HostToRegionMapping.Add(hostKey, extended);
      } else {
       // A host first seen through a later name gets only this region, not the default one.
       cache.HostToRegionMapping.Add(hostKey, new string[] { regionName });
      }
     } else {
      IDictionary<string, string[]> mapping = new Dictionary<string, string[]>(hostCount);
      string defaultRegion = string.Format("Default_Region_{0}", cacheName);
      // Every store host gets the default region, and the parsed host also gets its named region.
      // For example, hosts A and B with r1 on A give A: [Default_Region_c, r1] and B:
      // [Default_Region_c]. Add throws if two hosts give the same address string.
      foreach (IHost host in store.Hosts) {
       if (host.Address.ToString().Equals(hostKey)) {
        mapping.Add(hostKey, new string[] { defaultRegion, regionName });
       } else {
        mapping.Add(host.Address.ToString(), new string[] { defaultRegion });
       }
      }
      caches.Add(new CacheInfo(slim.AppId, cacheName, mapping));
     }
    } else {
     // A plain name adds its cache with only the default region on each host, unless an earlier
     // name already created that cache.
     string cacheName = rawName;
     uint appId = ApplicationNamespace.GetNamespaceFor(cacheName, false).AppId;
     CacheInfo cache = caches.Find(x => x.CacheName.Equals(cacheName));
     if (cache == null) {
      IDictionary<string, string[]> mapping = new Dictionary<string, string[]>(hostCount);
      foreach (IHost host in store.Hosts) {
       mapping.Add(host.Address.ToString(), new string[] { string.Format("Default_Region_{0}", cacheName) });
      }
      caches.Add(new CacheInfo(appId, cacheName, mapping));
     }
    }
   }
   // Enumerating the list writes each CacheInfo to the pipeline as its own object.
   WriteObject(caches, true);
  }
 }
}
