/*
 * Provides one constant registry key path beneath SOFTWARE, naming no hive.
 */
using Microsoft.Win32;

public class UpdateRegistryConfig : IRegistryConfig, Gardalor.IService
{
    public string RegistryKeyPath
    {
        get { return "SOFTWARE\\MelneDor\\MelneDorClientUpdate_Ultra"; }
    }
}
