/*
 * Resolves the registry value name for Ultra client updates from the local machine location, using
 * override mode.
 */
using Gardalor;
using CommonTools.RegistryKey;

public class RegistryEntry : IRegistryEntry, IService
{
  [System.Runtime.CompilerServices.SpecialName]
  public string RegistryValueName() => RegistryAccess.ResolveValueName("ClientUpdate_Ultra", RegistryKeyLocation.LocalMachine, RegistryKeyLocationMode.Override);
}
