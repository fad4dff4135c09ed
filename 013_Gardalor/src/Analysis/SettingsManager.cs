using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Gardalor.Config;

namespace Gardalor.Analysis
{
    /// <summary>The analysis plug-ins' settings kept in the channels (SecChannel.AnalystsSettings, binary serialized).</summary>
    public class SettingsManager
    {
        /// <summary>The channel's settings of the plug-in, or null when the channel holds none.</summary>
        public object FindAndDeserializeSettingsInChannel(Guid pluginId, SecChannel channel)
        {
            byte[] data;
            if (channel == null || channel.AnalystsSettings == null || !channel.AnalystsSettings.TryGetValue(pluginId, out data) || data == null || data.Length == 0)
                return null;
            using (var stream = new MemoryStream(data))
                return new BinaryFormatter().Deserialize(stream);
        }
    }
}
