/*
 * Internal command codes for host control and population; values count up from HOST_START = 1, so
 * Populate is 12.
 */
namespace Sydavan.ClientMgt
{
  internal enum Commands
  {
    HOST_START = 1,
    HOST_STOP,
    HOST_RESTART,
    HOST_RESTART_IMMED,
    HOST_LOG_STATS,
    HOST_CONN_CREATE,
    HOST_CONN_ONLY,
    HOST_CREATE_ONLY,
    HOST_DISCONNECT,
    HOST_CREATE_KEYPAIR,
    HOST_FREE_MEM,
    Populate
  }
}
