/*
 * Loads the plugin templates configuration from the SDK cfg folder by XML deserialization. It logs
 * any failure and returns null instead of throwing, so callers must handle a null result.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using AutoVPRSPlugin.Core.Settings;

using PlateRecognition.Common;

public static class PluginTemplatesReader
{
    public static PluginTemplatesConfig ReadPluginTemplatesConfig()
    {
        try
        {
            PluginTemplatesConfig config;
            var serializer = new XmlSerializer(typeof(PluginTemplatesConfig));
            using (var stream = new FileStream(
                SdkPaths.PluginTemplatesConfigPath, FileMode.Open, FileAccess.Read))
            {
                config = (PluginTemplatesConfig)serializer.Deserialize(stream);
                stream.Close();
            }

            return config;
        }
        catch (FileNotFoundException fnfe)
        {
            // A missing file gets its own log line naming the path. Any other error, such as
            // malformed XML or a locked file, goes to the general handler below.
            PlateRecognitionCommon.Logger.LogError(string.Format("Could not find file {0}", fnfe.FileName));
            return null;
        }
        catch (Exception ex)
        {
            PlateRecognitionCommon.Logger.LogException(ex, "Plugin Templates Config Read From Disk");
            return null;
        }
    }
}
