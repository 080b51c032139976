/*
 * Pairs an instance with the scope key it was listed under in an aggregated listing.
 */
using Google.Cloud.Compute.V1;

namespace PrivaVex.BusinessLogic.Services.Contracts
{
  class ZoneInstance
  {
    public string Zone { get; set; }
    public Instance Instance { get; set; }
  }
}
