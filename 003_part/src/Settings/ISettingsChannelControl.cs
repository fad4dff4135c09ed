using System;
using System.Windows;

/// <summary>
/// The settings window of a tracker channel with its live preview: it edits the channel's settings and shows the
/// channel's frames with what the preview analyst makes of them.
/// </summary>
public interface ISettingsChannelControl
{
    /// <summary>Raised when the user changed the settings in the window.</summary>
    event EventHandler ChannelSettingsChanged;

    ChannelSettings Settings { get; }

    GeneralSettings GeneralSettings { get; }

    void Init(Guid channelId, ChannelSettings settings, GeneralSettings generalSettings);

    /// <summary>Shows the window modally: true when the user kept the settings.</summary>
    bool? ShowDialog();

    void ShowFrame(int width, int height, int offset, int stride, byte[] pixels, int bpp);

    /// <summary>A person's size (fractions of the frame) as the analyst takes it.</summary>
    void DrawClusterRes(Size clusterSize);

    /// <summary>The people that crossed the line on the last frame, in and out.</summary>
    void DrawCountRes(int inCount, int outCount);

    /// <summary>The objects that the tracker follows on the last frame.</summary>
    void DrawTrackedObjects(int count);

    /// <summary>The frame rate of the channel, and whether it is too low to count.</summary>
    void ShowFpsMessage(bool warning, double fps);
}
