/*
 * Reports object count, object memory and per-second create, read, update and delete rates, either
 * for the whole store or for one host. With no HostAddress, GetHostStatistics builds a
 * HostStatistics from the store-level counters and lists every host's address. With an address, it
 * uses that host's own counters and a one-element address list. ProcessRecord writes the result,
 * or on a null return the lastError that GetHostStatistics set just before returning.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   /// <summary>
   /// Result object with getter-only properties; its constructor is internal, and HostAddresses
   /// names the hosts whose figures it holds.
   /// </summary>
   public class HostStatistics
   {
      //class private vars
      private List<IPAddress> addresses;
      private uint count;
      /// <summary>
      /// Filled from ObjectMemoryKBytes, so ObjectMemory carries the kilobyte figure reported by
      /// the store or host.
      /// </summary>
      private ulong memory;
      private uint creates;
      private uint reads;
      private uint updates;
      private uint deletes;

      // host configuration properties
      public List<IPAddress> HostAddresses
      {
         get { return addresses; }
      }
      public uint ObjectCount
      {
         get { return count; }
      }
      public ulong ObjectMemory
      {
         get { return memory; }
      }
      public uint CreatesPerSecond
      {
         get { return creates; }
      }
      public uint ReadsPerSecond
      {
         get { return reads; }
      }
      public uint UpdatesPerSecond
      {
         get { return updates; }
      }
      public uint DeletesPerSecond
      {
         get { return deletes; }
      }

      //constructor
      internal HostStatistics(
         List<IPAddress> hostAddresses,
         uint objectCount,
         ulong objectMemory,
         uint createsPerSecond,
         uint readsPerSecond,
         uint updatesPerSecond,
         uint deletesPerSecond
      )
      {
         addresses = hostAddresses;
         count = objectCount;
         memory = objectMemory;
         creates = createsPerSecond;
         reads = readsPerSecond;
         updates = updatesPerSecond;
         deletes = deletesPerSecond;
      }
   }

   // gets the various statistics from the host, as well as all hosts.
   [Cmdlet(VerbsCommon.Get, "HostStatistics")]
   public class GetHostStatisticsCommand : Cmdlet
   {
      //local vars
      private ErrorRecord lastError;

      //public params/properties/vars
      [
            Parameter(
               Mandatory = false,
               Position = 0,
               HelpMessage = "Target Host's IP Address",
               ValueFromPipeline = true,
               ValueFromPipelineByPropertyName = true
            )
      ]
      public IPAddress HostAddress { get; set; }

      //cmdlet processing
      protected override void ProcessRecord()
      {
         HostStatistics hostStats = GetHostStatistics();
         // The true flag asks PowerShell to enumerate collections, but HostStatistics does not
         // implement IEnumerable, so a single object is emitted.
         if (null != hostStats)
         {
         //emit the object
            WriteObject(hostStats, true);
         }
      else
         {
         //or write the error
            WriteError(lastError);
         }
      }

      //public methods
      //none

      //internal non-public methods
      internal ErrorRecord GetLastError()
      {
         return lastError;
      }
      internal HostStatistics GetHostStatistics()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if (null != m_store.Hosts)
            {
               m_store.Hosts.Refresh();

               // A null HostAddress selects the whole-store branch here, unlike Add-Host and
               // Remove-Host, where null means the local host.
               if (null == HostAddress)
               {
                  // Query overall host statistics
                  List<IPAddress> hostAddresses = new List<IPAddress>(m_store.Hosts.Count);
                  // The list is pre-sized to Count; for a group of three hosts it ends up with
                  // three addresses in enumeration order.
                  foreach (IHost host in m_store.Hosts)
                  {
                     hostAddresses.Add(host.Address);
                  }
                  // Store-level counters are passed as they are; this code does not sum the
                  // individual hosts' figures.
                  return new HostStatistics(hostAddresses, m_store.ObjectCount, m_store.ObjectMemoryKBytes, m_store.CreatesPerSecond, m_store.ReadsPerSecond, m_store.UpdatesPerSecond, m_store.DeletesPerSecond);
               }
               else
               {
                  // Query target host statistics
                  if (m_store.Hosts.Contains(HostAddress))
                  {
                     foreach (IHost host in m_store.Hosts)
                     {
                        if (host.Address.Equals(HostAddress))
                        {
                           // Only the matching host is refreshed before its counters are read,
                           // unlike Get-HostParameters, which refreshes each host it passes.
                           host.Refresh();
                           // return the target host's statistics
                           return new HostStatistics(new List<IPAddress>(1) { host.Address }, host.ObjectCount, host.ObjectMemoryKBytes, host.CreatesPerSecond, host.ReadsPerSecond, host.UpdatesPerSecond, host.DeletesPerSecond);
                        }
                     }
                  }
               }
            }
         }
         // Reached when the store or host list is null, when Contains misses, or when no host's
         // Address equals HostAddress; the whole-store branch always returns before this point.
         lastError = new ErrorRecord(
             new Exception("Host " + (null == HostAddress ? "(local)" : HostAddress.ToString()) + " not found in group list."),
             "",
             ErrorCategory.InvalidArgument,
             HostAddress
         );
         return null;
      }
   }
}
