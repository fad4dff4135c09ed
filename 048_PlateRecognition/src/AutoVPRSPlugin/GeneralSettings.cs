/*
 * Serializable connection settings: address, port, credentials, version and a dedicated flag. It
 * provides built-in defaults and a copy constructor.
 */
namespace AutoVPRSPlugin
{
  [System.Serializable]
  public class GeneralSettings
  {
    public string IpAddress { get; set; }
    public int Port { get; set; }
    public string User { get; set; }
    public string Password { get; set; }
    public string Version { get; set; }
    public bool IsDedicated { get; set; }

    /// <summary>
    /// The defaults point at the local host on port 3050 with an empty version string; IsDedicated
    /// stays false.
    /// </summary>
    public GeneralSettings()
    {
      Password = "masterkey";
      User = "SYSDBA";
      Port = 3050;
      IpAddress = "127.0.0.1";
      Version = "";
    }

    /// <summary>
    /// Copies every property one by one. A null argument throws NullReferenceException.
    /// </summary>
    public GeneralSettings(GeneralSettings generalSettings)
    {
      IsDedicated = generalSettings.IsDedicated;
      Password = generalSettings.Password;
      User = generalSettings.User;
      Port = generalSettings.Port;
      IpAddress = generalSettings.IpAddress;
      Version = generalSettings.Version;
    }
  }
}
