/// <summary>
/// Extends UpdateSettingsBase with a constant registry key path beneath SOFTWARE.
/// </summary>
public class RegistryUpdateSettings : UpdateSettingsBase, Gardalor.IService {
    public RegistryUpdateSettings() {
    }

    public string RegistryKeyPath() {
        return "SOFTWARE\\MelneDor\\MelneDorClientUpdate";
    }
}
