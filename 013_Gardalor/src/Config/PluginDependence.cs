/*
 * Loads a PluginDependence from an XML file by reading the whole file into memory and
 * deserializing it with XmlSerializer. Any exception from reading or deserializing is caught and
 * turned into a null result, so callers must check for null.
 */
using System.Xml.Serialization;

namespace Gardalor.Config;

[Serializable]
public class PluginDependence
{
    public string DependenceFilename;
    public string DependenceRegistryKey;

    public string DependenceRegistryValue;
    public static PluginDependence Deserialize(string fileName)
    {
        try
        {
            XmlSerializer xs = new XmlSerializer(typeof(PluginDependence));
            byte[] data = File.ReadAllBytes(fileName);
            if (data == null)
                return null;
            using (MemoryStream stream = new MemoryStream(data))
            {
                var plugDep = (PluginDependence) xs.Deserialize(stream);
                if (plugDep.DependenceRegistryKey != null)
                {
                    return plugDep;
                }
                else
                    return plugDep;
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
}
