using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Gardalor.LtvGorizontOrionBridge
{
    /// <summary>
    /// The bridge's settings, kept in LtvGorizontOrionBridge/Settings.xml of the user's application data: the video
    /// server and its login, Orion's address, and the cameras' Orion numbers (LtvGorizontIds and OrionIds pair up by
    /// position; -1: the camera has no number).
    /// </summary>
    public class Settings
    {
        private static Settings _instance;

        public Settings()
        {
            ServerIP = "127.0.0.1";
            ServerPort = "8080";
            OrionServerUrl = "127.0.0.1:9000";
            LtvGorizontIds = new List<Guid>();
            OrionIds = new List<int>();
        }

        public static Settings Instance
        {
            get { return _instance ?? (_instance = Load()); }
        }

        public static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LtvGorizontOrionBridge", "Settings.xml");
            }
        }

        public string ServerIP { get; set; }

        public string ServerPort { get; set; }

        public string UserName { get; set; }

        public string UserPasswordHash { get; set; }

        /// <summary>Orion's address, "host:port".</summary>
        public string OrionServerUrl { get; set; }

        /// <summary>The address that the bridge tells Orion as its own; empty: worked out from Orion's.</summary>
        public string IpAddress { get; set; }

        /// <summary>Orion runs on another machine of the network (else on this one: the bridge is at the loopback address).</summary>
        public bool OrionConnectLocal { get; set; }

        public MonitorsShowType MonitorsShowType { get; set; }

        public MonitorsLocationSetting MonitorsLocationSetting { get; set; }

        public List<Guid> LtvGorizontIds { get; set; }

        public List<int> OrionIds { get; set; }

        public void SaveSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            lock (LtvGorizontIds)
            {
                using (var stream = File.Create(FilePath))
                    new XmlSerializer(typeof(Settings)).Serialize(stream, this);
            }
        }

        private static Settings Load()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    using (var stream = File.OpenRead(FilePath))
                        return (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                Trace.Exception(e, "The settings could not be read; the bridge starts with new ones");
            }
            return new Settings();
        }
    }
}
