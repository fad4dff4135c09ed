/*
 * Turns registry enum values into path fragments: an optional hive prefix (HKCU or HKLM) joined to
 * a Software or System root, plus an optional Wow6432Node segment. Enum values without a case
 * throw ArgumentOutOfRangeException.
 */
using System;
using CommonTools.RegistryKey;

public static class RegistryKeyExtensions
{
    public static string ToLocationPath(this RegistryKeyLocation location, RegistryKeyLocationMode mode = RegistryKeyLocationMode.Software)
    {
        switch (location)
        {
            case RegistryKeyLocation.Default:
                // Default adds no hive prefix, so the path is only "Software" or "System"; Hkcu
                // gives "HKCU\Software".
                return $"{mode.ToModePath()}";
            case RegistryKeyLocation.Hkcu:
                return $"HKCU\\{mode.ToModePath()}";
            case RegistryKeyLocation.Hklm:
                return $"HKLM\\{mode.ToModePath()}";
            default:
                throw new ArgumentOutOfRangeException("registryKeyLocation", location, null);
        }
    }

    public static string ToModePath(this RegistryKeyLocationMode mode)
    {
        switch (mode)
        {
            case RegistryKeyLocationMode.Software:
                return "Software";
            case RegistryKeyLocationMode.System:
                return "System";
            default:
                throw new ArgumentOutOfRangeException("registryKeyLocationMode", mode, null);
        }
    }

    public static string ToWowPath(this RegistryWowVersion version)
    {
        switch (version)
        {
            case RegistryWowVersion.X32:
                return string.Empty;
            case RegistryWowVersion.X6432:
                // The segment ends in a backslash so it can sit directly before the next sub path,
                // while X32 contributes nothing.
                return "Wow6432Node\\";
            default:
                throw new ArgumentOutOfRangeException("registryWowVersion", version, null);
        }
    }
}
