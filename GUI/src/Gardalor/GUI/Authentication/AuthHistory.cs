using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Gardalor.Config;

namespace Gardalor.GUI.Authentication
{
    /// <summary>Where a client keeps its login history: AuthHistory.xml in its config folder.</summary>
    public class AuthHistoryPathProvider
    {
        public const string FileName = "AuthHistory.xml";

        public AuthHistoryPathProvider(string configRootPath)
        {
            ConfigRootPath = configRootPath;
        }

        public string ConfigRootPath { get; private set; }

        public string HistoryFilePath
        {
            get { return Path.Combine(ConfigRootPath ?? string.Empty, FileName); }
        }
    }

    /// <summary>One remembered login: the server, the user and (encrypted) the hash of the password.</summary>
    public class AuthHistoryItem
    {
        public string ServerIp { get; set; }

        public int ServerPort { get; set; }

        public string UserName { get; set; }

        public string ProtectedPasswordHash { get; set; }

        public DateTime LastUsed { get; set; }
    }

    /// <summary>
    /// The login history of a client: the servers and users it connected to, the newest first. The password hashes are
    /// kept encrypted for the current Windows user (DPAPI) once InitializeEncryption was called; without it none is kept.
    /// </summary>
    public class AuthHistoryController
    {
        public const int MaxItems = 20;

        private readonly AuthHistoryPathProvider _pathProvider;
        private readonly List<AuthHistoryItem> _items = new List<AuthHistoryItem>();
        private bool _encryptionInitialized;

        public AuthHistoryController(AuthHistoryPathProvider pathProvider)
        {
            _pathProvider = pathProvider;
        }

        public IList<AuthHistoryItem> Items
        {
            get { return _items.AsReadOnly(); }
        }

        /// <summary>The addresses (ip:port) of the remembered servers, the newest first.</summary>
        public List<string> GetServers()
        {
            return _items.Select(i => i.ServerIp + ":" + i.ServerPort).Distinct().ToList();
        }

        public void LoadServersHistory()
        {
            _items.Clear();
            var path = _pathProvider.HistoryFilePath;
            if (!File.Exists(path))
                return;
            try
            {
                foreach (var e in XDocument.Load(path).Root.Elements("Login"))
                {
                    int port;
                    DateTime used;
                    _items.Add(new AuthHistoryItem
                    {
                        ServerIp = (string)e.Attribute("Server"),
                        ServerPort = int.TryParse((string)e.Attribute("Port"), out port) ? port : Credentials.DefaultPort,
                        UserName = (string)e.Attribute("User"),
                        ProtectedPasswordHash = (string)e.Attribute("Password"),
                        LastUsed = DateTime.TryParse((string)e.Attribute("Used"), null, System.Globalization.DateTimeStyles.RoundtripKind, out used) ? used : DateTime.MinValue
                    });
                }
                _items.Sort((a, b) => b.LastUsed.CompareTo(a.LastUsed));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "The login history could not be read from " + path);
                _items.Clear();
            }
        }

        public void InitializeEncryption()
        {
            _encryptionInitialized = true;
        }

        /// <summary>The newest login to the server (any user when userName is null), or null.</summary>
        public AuthHistoryItem Find(string serverIp, int serverPort, string userName)
        {
            return _items.FirstOrDefault(i => string.Equals(i.ServerIp, serverIp, StringComparison.OrdinalIgnoreCase) && i.ServerPort == serverPort
                && (userName == null || i.UserName == userName));
        }

        /// <summary>The remembered password hash of the login, or null.</summary>
        public string GetPasswordHash(AuthHistoryItem item)
        {
            if (item == null || string.IsNullOrEmpty(item.ProtectedPasswordHash) || !_encryptionInitialized)
                return null;
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(item.ProtectedPasswordHash), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "A remembered password could not be decrypted");
                return null;
            }
        }

        /// <summary>Puts the login first in the history (its password hash only when rememberPassword) and saves the history.</summary>
        public void Remember(Credentials credentials, bool rememberPassword)
        {
            var userName = credentials.AuthInfo == null ? null : credentials.AuthInfo.UserName;
            _items.RemoveAll(i => string.Equals(i.ServerIp, credentials.ServerIp, StringComparison.OrdinalIgnoreCase) && i.ServerPort == credentials.ServerPort && i.UserName == userName);
            string protectedHash = null;
            if (rememberPassword && _encryptionInitialized && credentials.AuthInfo != null)
            {
                try
                {
                    protectedHash = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(credentials.AuthInfo.Password ?? string.Empty), null, DataProtectionScope.CurrentUser));
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, "A password could not be encrypted; it is not remembered");
                }
            }
            _items.Insert(0, new AuthHistoryItem { ServerIp = credentials.ServerIp, ServerPort = credentials.ServerPort, UserName = userName, ProtectedPasswordHash = protectedHash, LastUsed = DateTime.UtcNow });
            if (_items.Count > MaxItems)
                _items.RemoveRange(MaxItems, _items.Count - MaxItems);
            Save();
        }

        private void Save()
        {
            var path = _pathProvider.HistoryFilePath;
            try
            {
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                new XDocument(new XElement("AuthHistory", _items.Select(i => new XElement("Login",
                    new XAttribute("Server", i.ServerIp ?? string.Empty), new XAttribute("Port", i.ServerPort),
                    new XAttribute("User", i.UserName ?? string.Empty), new XAttribute("Password", i.ProtectedPasswordHash ?? string.Empty),
                    new XAttribute("Used", i.LastUsed.ToString("o")))))).Save(path);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "The login history could not be saved to " + path);
            }
        }
    }
}
