/*
 * A two-value internal enum that classifies a local IPv4 kind as broadcast or multicast.
 */
namespace Basic.Network
{
    internal enum LocalIpv4Type
    {
        Broadcast,
        Multicast
    }
}
