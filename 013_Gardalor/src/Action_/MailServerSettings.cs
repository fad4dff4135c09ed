using System;
using System.Collections.Generic;

namespace Gardalor.Config
{
    /// <summary>A mail server that the server's e-mail actions send through (SendEmailAction.ServerIndex is its index in ServerSettings.MailServers).</summary>
    [Serializable]
    public class MailServerSettings
    {
        public MailServerSettings()
        {
            Port = 25;
        }

        public string Host { get; set; }

        public int Port { get; set; }

        public bool EnableSsl { get; set; }

        /// <summary>The account that the server signs in with; none when empty.</summary>
        public string UserName { get; set; }

        public string Password { get; set; }
    }

    public partial class ServerSettings
    {
        /// <summary>The mail servers of the server's e-mail actions, by their index.</summary>
        public List<MailServerSettings> MailServers { get; set; } = new List<MailServerSettings>();
    }
}
