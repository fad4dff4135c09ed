/*
 * Bundles a stop event, credentials, addresses, a port and service names for discovery.
 */
using System.Net;
using System.Threading;

internal struct DiscoveryContext
{
    public ManualResetEvent StopEvent;
    public NetworkCredential Credential;
    public string[] Addresses;
    public int Port;
    public string[] ServiceNames;
}
