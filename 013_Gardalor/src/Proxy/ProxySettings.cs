using System;

namespace Gardalor.Proxy
{
    /// <summary>The proxy server through which a service (the messenger bot service) is reached; compared by value.</summary>
    [Serializable]
    public class ProxySettings
    {
        public bool IsProxyEnabled { get; set; }

        public string IpAddress { get; set; }

        public int Port { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as ProxySettings;
            return other != null && other.IsProxyEnabled == IsProxyEnabled && other.IpAddress == IpAddress && other.Port == Port
                   && other.Login == Login && other.Password == Password;
        }

        public override int GetHashCode()
        {
            return (IpAddress ?? string.Empty).GetHashCode() ^ Port;
        }
    }
}
