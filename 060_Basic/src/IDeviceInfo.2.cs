/// <summary>
/// Mutable device description: identity and version strings, a network address with login and
/// password, type, location and comment, plus enabled and visible flags.
/// </summary>
public interface IDeviceInfo
{
    string Description { get; set; }
    string Model { get; set; }
    bool IsEnabled { get; set; }
    bool IsVisible { get; set; }
    string Address { get; set; }
    string Login { get; set; }
    string Password { get; set; }
    string SerialNumber { get; set; }
    string FirmwareVersion { get; set; }
    string HardwareVersion { get; set; }
    string MacAddress { get; set; }
    string Location { get; set; }
    string Type { get; set; }
    string Comment { get; set; }
}
