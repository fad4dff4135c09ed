using Gardalor.Util;

/// <summary>The settings that the configuration keeps for the analysts and other plug-ins (bytes), serialized as the configuration is.</summary>
public static class SettingsSerializer
{
    public static byte[] Serialize(object settings)
    {
        return SerializationHelper.Serialize(settings);
    }

    public static T Deserialize<T>(byte[] bytes)
    {
        return (T)SerializationHelper.Deserialize(bytes);
    }

    /// <summary>A plug-in's settings of one channel, as the configuration keeps them.</summary>
    public static object DeserializeChannelSettings(byte[] bytes)
    {
        return SerializationHelper.Deserialize(bytes);
    }

    /// <summary>A plug-in's settings common to all channels, as the configuration keeps them.</summary>
    public static object DeserializeGeneralSettings(byte[] bytes)
    {
        return SerializationHelper.Deserialize(bytes);
    }

    /// <summary>The settings of a file (the bytes of Serialize).</summary>
    public static T Deserialize<T>(string filePath)
    {
        return Deserialize<T>(System.IO.File.ReadAllBytes(filePath));
    }

    /// <summary>The settings, or null when the bytes are not readable.</summary>
    public static object TryDeserialize(byte[] bytes)
    {
        return SerializationHelper.TryDeserialize(bytes);
    }
}
