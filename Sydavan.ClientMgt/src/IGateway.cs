/*
 * Gateway endpoint given by IP address and port; being IComparable, gateways can be compared and
 * sorted.
 */
using System;
using System.Net;

namespace Sydavan.ClientMgt
{
  public interface IGateway : IComparable
  {
    IPAddress IPAddress { get; }
    int Port { get; }
  }
}
