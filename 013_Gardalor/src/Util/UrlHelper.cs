using System;

namespace Gardalor.Util
{
    /// <summary>Host and port of addresses given as URLs ("http://host:port/...") or as "host:port".</summary>
    public static class UrlHelper
    {
        public static string GetHostFromUrl(string url)
        {
            Uri uri;
            if (TryParse(url, out uri))
                return uri.Host;
            return url;
        }

        /// <summary>The address's port, or <paramref name="defaultPort"/> when it names none.</summary>
        public static int GetPortFromUrl(string url, int defaultPort)
        {
            Uri uri;
            if (TryParse(url, out uri) && !uri.IsDefaultPort && uri.Port > 0)
                return uri.Port;
            return defaultPort;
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
