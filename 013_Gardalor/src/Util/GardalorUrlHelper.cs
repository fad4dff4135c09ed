namespace Gardalor.Util
{
    /// <summary>Addresses of the system's services as the configuration keeps them.</summary>
    public static class GardalorUrlHelper
    {
        /// <summary>tcp://host:port (an IPv6 host in brackets): UrlHelper reads the host and the port back from it.</summary>
        public static string GetTcpUrl(string host, int port)
        {
            if (host != null && host.Contains(":") && !host.StartsWith("["))
                host = "[" + host + "]";
            return "tcp://" + host + ":" + port;
        }
    }
}
