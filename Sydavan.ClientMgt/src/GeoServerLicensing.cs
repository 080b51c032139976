/*
 * License levels with fixed values: 0 disabled, 1 disaster recovery, 2 full.
 */
namespace Sydavan.ClientMgt
{
  public enum GeoServerLicensing
  {
    Disabled = 0,
    DisasterRecovery = 1,
    Full = 2,
  }
}
