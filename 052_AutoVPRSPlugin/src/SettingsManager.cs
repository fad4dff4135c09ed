using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using AutoVPRSPlugin;
using PlateRecognition.Common;

/// <summary>
/// The settings that the server keeps for the Calvara analysts (missing from the repository, written from its
/// callers): the channel defaults of the engine's configuration (cfg/ChannelSettings.xml of the SDK folder) and the
/// general settings with the installed SDK version.
/// </summary>
internal static class SettingsManager
{
    /// <summary>
    /// Null gives the stored channel settings (the defaults when none are stored); given settings that lack the
    /// engine's country list take the stored one, and are returned.
    /// </summary>
    public static ChannelSettings GetChannelSettings(ChannelSettings settings)
    {
        var stored = ReadStored() ?? ChannelSettings.Default();
        if (settings == null)
            return stored;
        if (settings.AutoVPRSCountries == null)
            settings.AutoVPRSCountries = stored.AutoVPRSCountries;
        return settings;
    }

    /// <summary>The given general settings (new ones for null), with the version of the installed SDK.</summary>
    public static GeneralSettings GetGeneralSettings(GeneralSettings settings)
    {
        settings = settings ?? new GeneralSettings();
        settings.Version = SdkPaths.ReadSdkVersion();
        return settings;
    }

    private static ChannelSettings ReadStored()
    {
        if (!File.Exists(SdkPaths.ChannelSettingsPath))
            return null;
        try
        {
            using (var stream = File.OpenRead(SdkPaths.ChannelSettingsPath))
                return (ChannelSettings)new XmlSerializer(typeof(ChannelSettings)).Deserialize(stream);
        }
        catch (Exception ex)
        {
            PlateRecognitionCommon.Logger.LogException(ex, "Channel settings of the engine not read: " + SdkPaths.ChannelSettingsPath);
            return null;
        }
    }
}

/// <summary>Settings as the analyst exchanges them with the client: a binary part of a stream.</summary>
internal static class SettingsSerializer
{
    public static void PackObjectPart(Stream stream, object value) => new BinaryFormatter().Serialize(stream, value);

    public static T UnpackObjectPart<T>(Stream stream) => (T)new BinaryFormatter().Deserialize(stream);
}

/// <summary>The countries of the engine's templates configuration, as the client shows them.</summary>
internal sealed class ServersCalvaraCountriesParser
{
    public System.Collections.Generic.List<CalvaraCountry> GetAllAllowedCountries =>
        (PluginTemplatesReader.ReadPluginTemplatesConfig()?.Countries ?? new System.Collections.Generic.List<PlateRecognition.Server.Calvara.Features.FeatureXml.CalvaraXmlFeatureCountry>())
            .Select(c => c.ToCountry())
            .ToList();
}
