using System;
using System.Net;
using System.Net.Sockets;

// Small helpers that the client programs (the configurator's connection windows) call: addresses of servers and
// cameras, and the exceptions of their requests.

namespace Gardalor.Util
{
    /// <summary>Marks a place where something is deliberately left undone (an error that is not worth telling).</summary>
    public static class TypeUtils
    {
        public static void Noop(params object[] ignored)
        {
        }
    }

    /// <summary>The parts of a camera's address ("host", "host:port", "[v6]:port" or a URL).</summary>
    public enum AddrPointPart
    {
        Ip,
        Port,
        // The names under which the camera editors ask for the host.
        Host = Ip,
        BaseAddress = Ip
    }

    public static class AddressExtensions
    {
        /// <summary>The part of the address, or the default when the address has none.</summary>
        public static string GetAddrPointPart(this string addressPoint, AddrPointPart part, string defaultValue)
        {
            if (string.IsNullOrWhiteSpace(addressPoint))
                return defaultValue;
            string host = addressPoint.Trim();
            string port = null;
            Uri uri;
            if (host.Contains("://") && Uri.TryCreate(host, UriKind.Absolute, out uri))
            {
                host = uri.Host;
                port = uri.IsDefaultPort ? null : uri.Port.ToString();
            }
            else if (host.StartsWith("["))
            {
                int end = host.IndexOf(']');
                port = end > 0 && end + 1 < host.Length && host[end + 1] == ':' ? host.Substring(end + 2) : null;
                host = end > 0 ? host.Substring(0, end + 1) : host;
            }
            else if (host.IndexOf(':') > 0 && host.IndexOf(':') == host.LastIndexOf(':'))
            {
                port = host.Substring(host.IndexOf(':') + 1);
                host = host.Substring(0, host.IndexOf(':'));
            }
            string result = part == AddrPointPart.Ip ? host.Trim('[', ']') : port;
            return string.IsNullOrEmpty(result) ? defaultValue : result;
        }

        /// <summary>True for an IPv6 address (with or without brackets).</summary>
        public static bool IsValidIpV6(this string address)
        {
            IPAddress ip;
            return !string.IsNullOrEmpty(address) && IPAddress.TryParse(address.Trim('[', ']'), out ip) && ip.AddressFamily == AddressFamily.InterNetworkV6;
        }
    }

    /// <summary>Addresses of servers as the clients write them.</summary>
    public static class UrlTools
    {
        /// <summary>"http://host:port/", an IPv6 host in brackets.</summary>
        public static string CreateUrlFromMachineNameAndPort(string machineName, int port)
        {
            return NetworkAddressHelper.BuildUrl(machineName, port);
        }
    }

    public static class NetworkAddressHelper
    {
        /// <summary>True for a link-local address (169.254.x.x, fe80::/10), also in brackets.</summary>
        public static bool IsLinkLocalAddress(string address)
        {
            IPAddress ip;
            if (string.IsNullOrEmpty(address) || !IPAddress.TryParse(address.Trim('[', ']'), out ip))
                return false;
            if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                return ip.IsIPv6LinkLocal;
            var bytes = ip.GetAddressBytes();
            return bytes[0] == 169 && bytes[1] == 254;
        }

        public static string BuildUrl(string host, int port)
        {
            var name = host.IsValidIpV6() && !host.StartsWith("[") ? "[" + host + "]" : host;
            return "http://" + name + ":" + port + "/";
        }
    }
}

namespace Gardalor
{
    public static class ExceptionExtensions
    {
        /// <summary>True when the exception or one of its inner exceptions is of the type.</summary>
        public static bool IsOfType(this Exception exception, Type type)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (type.IsInstanceOfType(e))
                    return true;
                var aggregate = e as AggregateException;
                if (aggregate != null)
                {
                    foreach (var inner in aggregate.InnerExceptions)
                        if (inner.IsOfType(type))
                            return true;
                }
            }
            return false;
        }

        /// <summary>Writes the exception to the program's log.</summary>
        public static void WriteRtLog(this Exception exception, string message)
        {
            Logger.LogException(exception, message);
        }

        /// <summary>WriteRtLog under the name the configurator's change detection calls it.</summary>
        public static void LogMsg(this Exception exception, string message)
        {
            Logger.LogException(exception, message);
        }
    }
}
