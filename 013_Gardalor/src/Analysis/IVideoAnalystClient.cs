/*
 * Client side of a video analysis plugin: frames arrive through OnFrameReceivedHandler, with
 * offset, stride and bits per pixel describing the pixel array, and SetSettings takes and returns
 * PluginSettings for one channel.
 */
using System.Collections.Generic;
using System.Windows;

namespace Gardalor.Analysis
{
    public delegate void ReplaceMotionDetectorDelegate(MotionDetector motionDetector);

    public delegate void OnFrameReceivedHandler(int width, int height, int offset, int stride,
        byte[] pixels, int bpp);


    /// <summary>
    /// Using for VideoAnalysisPlugin
    /// </summary>
    public interface IVideoAnalystClient
    {
        PluginSettings SetSettings(System.Guid channel, ISettingsHost settingsHost, PluginSettings settings, object decodingService);
        bool NeedFrameDecodingService();
        List<VideoAnalystZone> GetZones(object channelSpecificSettings);
    }
}
