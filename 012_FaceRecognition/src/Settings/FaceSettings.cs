/*
 * Bundles channel and general settings into one serializable object and creates default instances
 * of both on construction.
 */
using System;

namespace FaceRecognition.Settings
{
    [Serializable]
    public class FaceSettings
    {
        public ChannelSettings ChannelSettings { get; set; }
        public GeneralSettings GeneralSettings { get; set; }
        public FaceSettings()
        {
            ChannelSettings = new ChannelSettings();
            GeneralSettings = new GeneralSettings();
        }
    }
}
