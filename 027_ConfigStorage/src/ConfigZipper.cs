using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Gardalor.Config;
using Gardalor.Util;

/// <summary>
/// The configuration as the storage caches and hands it to clients: serialized as it is kept on disk, GZip
/// compressed and Base64 encoded (ASCII bytes).
/// </summary>
internal static class ConfigZipper
{
    public static byte[] GetZippedConfig(CommonConfig config)
    {
        var serialized = SerializationHelper.Serialize(config);
        using (var zipped = new MemoryStream())
        {
            using (var gzip = new GZipStream(zipped, CompressionMode.Compress, true))
                gzip.Write(serialized, 0, serialized.Length);
            return Encoding.ASCII.GetBytes(Convert.ToBase64String(zipped.ToArray()));
        }
    }

    public static CommonConfig GetUnzippedConfig(byte[] zippedConfig)
    {
        var zipped = Convert.FromBase64String(Encoding.ASCII.GetString(zippedConfig));
        using (var gzip = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
            return (CommonConfig)SerializationHelper.Deserialize(gzip);
    }
}
