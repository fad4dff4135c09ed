using System;

namespace Gardalor.Util
{
    /// <summary>Host and port of addresses given as URLs ("http://host:port/...") or as "host:port".</summary>
    public static class UrlHelper
    {
        /// <summary>The part of a camera's address (<see cref="AddressExtensions.GetAddrPointPart"/>).</summary>
        public static string GetAddrPointPart(string addressPoint, AddrPointPart part, string defaultValue)
        {
            return addressPoint.GetAddrPointPart(part, defaultValue);
        }

        public static string GetHostFromUrl(this string url)
        {
            Uri uri;
            if (TryParse(url, out uri))
                return uri.Host;
            return url;
        }

        /// <summary>The address's port, or <paramref name="defaultPort"/> when it names none.</summary>
        public static int GetPortFromUrl(this string url, int defaultPort)
        {
            Uri uri;
            if (TryParse(url, out uri) && !uri.IsDefaultPort && uri.Port > 0)
                return uri.Port;
            return defaultPort;
        }

        /// <summary>http://host:port/ (an IPv6 host in brackets).</summary>
        public static string BuildServerUrl(this string host, int port)
        {
            if (host != null && host.Contains(":") && !host.StartsWith("["))
                host = "[" + host + "]";
            return "http://" + host + ":" + port + "/";
        }

        /// <summary>Whether the address's host is this machine by name or a loopback address.</summary>
        public static bool IsLocalHostOrLoopback(this string url)
        {
            var host = GetHostFromUrl(url);
            if (string.IsNullOrEmpty(host))
                return false;
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
                return true;
            System.Net.IPAddress address;
            return System.Net.IPAddress.TryParse(host.Trim('[', ']'), out address) && System.Net.IPAddress.IsLoopback(address);
        }

        /// <summary>Whether the address names this machine (localhost or a loopback address) anywhere in it.</summary>
        public static bool ContainsLocalHost(this string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;
            return url.IndexOf("localhost", StringComparison.OrdinalIgnoreCase) >= 0 || IsLocalHostOrLoopback(url);
        }

        /// <summary>Whether the text is an IPv6 address (bare or in brackets).</summary>
        public static bool IsIPv6(this string text)
        {
            System.Net.IPAddress address;
            return !string.IsNullOrEmpty(text) && System.Net.IPAddress.TryParse(text.Trim('[', ']'), out address)
                && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
        }

        /// <summary>The host and port of the address (the port 0 when it names none); a GardalorException for an address that is not one.</summary>
        public static KeyValuePair<string, int> GetHostAndPortFromUrl(string url)
        {
            Uri uri;
            if (!TryParse(url, out uri) || string.IsNullOrEmpty(uri.Host))
                throw new GardalorException("Wrong network address: " + url);
            return new KeyValuePair<string, int>(uri.Host, uri.IsDefaultPort || uri.Port < 0 ? 0 : uri.Port);
        }

        private static bool TryParse(string url, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrEmpty(url))
                return false;
            if (!url.Contains("://"))
                url = "tcp://" + url;
            return Uri.TryCreate(url, UriKind.Absolute, out uri);
        }
    }
}
