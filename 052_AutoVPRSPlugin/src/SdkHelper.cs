/*
 * Works out where the plate-recognition SDK is installed and builds every file and folder path the
 * plugin needs under it. The install root comes from the LocalMachine registry, with a folder
 * under Program Files as the fallback. The static constructor builds all paths from that root
 * once, on first use of SdkPaths. Other helpers check the installed SDK version against the
 * expected one and map a vendor code to its module folder.
 */
using System;
using System.IO;

using Microsoft.Win32;

using PlateRecognition;
using PlateRecognition.Common;

/// <summary>
/// File and folder names that SdkPaths combines into full paths, plus the two vendor codes that
/// GetModulePath accepts.
/// </summary>
public class PluginConstants
{
    public const string AaotbVendorCode = "106763";
    public const string EoawtVendorCode = "107392";

    public const string McAutoCalvaraLibrary = "McAutoCalvara.dll";
    public const string BoLibrary = "Bo-2.dll";
    public const string VodiLibrary = "Vodi-2.dll";
    public const string ChannelSettingsFile = "ChannelSettings.xml";
    public const string SdkFeaturesConfigFile = "PluginSdkFeaturesCfg_v1.12.xml";
    public const string PluginTemplatesConfigFile = "PluginCmnTemplatesCfg.xml";
    public const string TemplatesMapFile = "templates_map.txt";
    public const string SdkVersionFile = "PluginSdkVersion.txt";
    public const string LtvGorizontAutoFolder = "LtvGorizontAuto";
    public const string TypesForDocsFolder = "types_for_docs";
    public const string ModulesFolder = "modules";
    public const string ConfigFolder = "cfg";
    public const string AaotbFolder = "aaotb";
    public const string EoawtFolder = "eoawt";
}

public class SdkPaths
{
    /// <summary>
    /// Expected SDK version; the version file must match it exactly, apart from case and surrounding whitespace.
    /// </summary>
    public static readonly string SdkVersion;
    public static readonly string FeaturesConfigPath;
    public static readonly string PluginTemplatesConfigPath;
    public static readonly string ChannelSettingsPath;
    public static readonly string SdkVersionPath;
    public static readonly string TemplatesMapPath;
    public static readonly string ModulesPath;
    public static readonly string AaotbPath;
    public static readonly string EoawtPath;
    /// <summary>
    /// Unlike the other paths, this one is set inside ResolveAutoSdkPath, and it stays null if that
    /// method fails before reaching the assignment.
    /// </summary>
    public static string TypesForDocsPath;

    public static readonly string[] HaspLibraryFiles =
    {
        "VodiHASP.dll",
        "VodiHASP-1.dll",
        "VodiHASP-1_0.dll",
        "VodiHASP-1_0_0.dll",
        "VodiHASP-1_0_0.dll.manifest"
    };

    /// <summary>
    /// The root must be resolved first because every path below is combined from it. Folder paths
    /// get a trailing backslash, so root C:\Program Files\LtvGorizontAuto\ gives ModulesPath
    /// ...\LtvGorizontAuto\modules\ and AaotbPath ...\modules\aaotb\.
    /// </summary>
    static SdkPaths()
    {
        SdkVersion = "2.5.26";

        var autoSdkPath = ResolveAutoSdkPath();
        PlateRecognitionCommon.Logger.LogInfo(string.Format("AutoSdkPath:{0}", autoSdkPath));
        ModulesPath = Path.Combine(autoSdkPath,
            PluginConstants.ModulesFolder + @"\");
        AaotbPath = Path.Combine(ModulesPath,
            PluginConstants.AaotbFolder + @"\");
        EoawtPath =
            Path.Combine(ModulesPath,
                PluginConstants.EoawtFolder + @"\");
        string cfgPath = Path.Combine(autoSdkPath,
            PluginConstants.ConfigFolder + @"\");
        FeaturesConfigPath = Path.Combine(cfgPath,
            PluginConstants.SdkFeaturesConfigFile);
        PluginTemplatesConfigPath = Path.Combine(cfgPath,
            PluginConstants.PluginTemplatesConfigFile);
        ChannelSettingsPath = Path.Combine(cfgPath,
            PluginConstants.ChannelSettingsFile);
        SdkVersionPath =
            Path.Combine(cfgPath, PluginConstants.SdkVersionFile);
        TemplatesMapPath = Path.Combine(cfgPath,
            PluginConstants.TemplatesMapFile);
    }

    public static string ReadSdkVersion()
    {
        // A missing file yields an empty string rather than an exception, and IsSdkVersionCurrent
        // treats that as not current.
        if (!File.Exists(SdkVersionPath))
            return string.Empty;
        // Surrounding whitespace, such as a trailing newline, is not part of the version.
        return File.ReadAllText(SdkVersionPath).Trim();
    }

    public static bool IsSdkVersionCurrent()
    {
        string v = ReadSdkVersion();
        if (string.IsNullOrEmpty(v))
            return false;
        // Example: a file holding "2.5.26" followed by a newline is trimmed to "2.5.26" and
        // matches, while "2.5.25" does not.
        return v.Equals(SdkVersion, StringComparison.InvariantCultureIgnoreCase);
    }

    private static string ResolveAutoSdkPath()
    {
        // Stays empty if an exception occurs before it is assigned. The static constructor then
        // combines paths from an empty root, so they come out relative, such as modules\aaotb\.
        string autoSdkPath = string.Empty;
        string defaultSdkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            PluginConstants.LtvGorizontAutoFolder + @"\");
        RegistryKey lm_key = null;
        RegistryKey autoSdkPathRegKey = null;
        try
        {
            // Reads the registry view that matches the process bitness.
            var view = Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Registry32;
            lm_key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
            autoSdkPathRegKey = lm_key.OpenSubKey(
                CommonTools.RegistryKey.RegistryKeyUtil.GetComplexBrandKey("Auto\\",
                    default(CommonTools.RegistryKey.RegistryKeyLocation),
                    default(CommonTools.RegistryKey.RegistryKeyLocationMode)),
                false);
            if (autoSdkPathRegKey != null)
            {
                // If the key exists but has no Path value, the default folder is used. A value
                // that is not a string makes the cast throw, which the catch below handles.
                autoSdkPath = (string) autoSdkPathRegKey.GetValue("Path", defaultSdkPath);
                PlateRecognitionCommon.Logger.LogInfo("SDK Path: " + autoSdkPath);
            }
            else
            {
                autoSdkPath = defaultSdkPath;
            }

            TypesForDocsPath = Path.Combine(autoSdkPath,
                PluginConstants.TypesForDocsFolder);
        }
        catch (Exception ex)
        {
            PlateRecognitionCommon.Logger.LogException(ex, "opjkopopjop");
        }
        finally
        {
            // The keys are released in finally so they are closed whether or not the lookup
            // succeeded. Either key may still be null if opening it failed.
            if (autoSdkPathRegKey != null)
            {
                autoSdkPathRegKey.Close();
                autoSdkPathRegKey.Dispose();
            }

            if (lm_key != null)
            {
                lm_key.Close();
                lm_key.Dispose();
            }
        }

        return autoSdkPath;
    }

    public static string GetModulePath(string vendorCode)
    {
        // Only the two known vendor codes map to a folder. Any other value, including null, throws
        // CarException.
        switch (vendorCode)
        {
            case PluginConstants.EoawtVendorCode:
                return EoawtPath;
            case PluginConstants.AaotbVendorCode:
                return AaotbPath;
            default:
                throw new CarException(string.Format("Get module patch, Hasp Key Unknown vendor: {0}", vendorCode));
        }
    }
}
