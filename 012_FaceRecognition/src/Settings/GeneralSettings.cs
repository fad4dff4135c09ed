/*
 * Holds connection settings: a dedicated flag, host, port, user name and password. The default
 * constructor fills in the local machine, a fixed port and default credentials, leaving
 * IsDedicated false. The copy constructor copies all five values.
 */
using System;

namespace FaceRecognition.Settings
{
    [Serializable]
    public class GeneralSettings
    {
        public bool IsDedicated { get; set; }

        public string IpAddress { get; set; }

        public int Port { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public GeneralSettings()
        {
            Port = 3050;
            IpAddress = "127.0.0.1";
            User = "SYSDBA";
            Password = "masterkey";
        }

        public GeneralSettings(GeneralSettings generalSettings)
        {
            IsDedicated = generalSettings.IsDedicated;
            Password = generalSettings.Password;
            User = generalSettings.User;
            Port = generalSettings.Port;
            IpAddress = generalSettings.IpAddress;
        }
    }
}
