namespace Gardalor
{
    /// <summary>Addresses of the services that the servers reach.</summary>
    public static class ServerAddressBuilder
    {
        /// <summary>The monitoring cloud's base address: http://host:port.</summary>
        public static string GetCloudUrl(string host, int port)
        {
            return "http://" + host + ":" + port;
        }
    }
}
