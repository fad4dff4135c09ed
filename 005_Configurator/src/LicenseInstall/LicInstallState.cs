using System;
using System.IO;
using System.Xml.Serialization;

namespace Configurator.LicenseInstall
{
    /// <summary>The stages of the offline soft key activation that a later start can resume.</summary>
    public enum LicInstallStages
    {
        None,
        EnterActivationCode,
        GenerateC2V,
        OpenKey,
    }

    /// <summary>
    /// The progress of an offline soft key activation for one server, kept in a file of the user's
    /// application data (one per server address and port) between starts of the wizard.
    /// </summary>
    public class LicInstallState
    {
        public string ServerIp { get; set; }

        public int ServerPort { get; set; }

        public Guid ActivationCode { get; set; }

        public string C2VFilePath { get; set; }

        public LicInstallStages CurrentStage { get; set; }

        public static LicInstallState CreateNew(string serverIp, int serverPort)
        {
            return new LicInstallState { ServerIp = serverIp, ServerPort = serverPort, C2VFilePath = string.Empty };
        }

        /// <summary>The saved state of the server, or null when there is none (or it can't be read).</summary>
        public static LicInstallState Load(string serverIp, int serverPort)
        {
            var path = GetFilePath(serverIp, serverPort);
            if (!File.Exists(path))
                return null;
            try
            {
                using (var stream = File.OpenRead(path))
                    return (LicInstallState)new XmlSerializer(typeof(LicInstallState)).Deserialize(stream);
            }
            catch (Exception exc)
            {
                LicenseInstallLogger.LogInfo("Не удалось прочитать сохраненное состояние установки лицензии: " + exc.Message);
                return null;
            }
        }

        public static void Clear(string serverIp, int serverPort)
        {
            var path = GetFilePath(serverIp, serverPort);
            if (File.Exists(path))
                File.Delete(path);
        }

        public void Save()
        {
            var path = GetFilePath(ServerIp, ServerPort);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
                new XmlSerializer(typeof(LicInstallState)).Serialize(stream, this);
        }

        private static string GetFilePath(string serverIp, int serverPort)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LtvGorizontConfigurator", "LicenseInstall");
            return Path.Combine(folder, string.Format("{0}_{1}.xml", serverIp, serverPort));
        }
    }
}
