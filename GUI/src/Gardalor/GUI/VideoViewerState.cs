namespace Gardalor.GUI
{
    /// <summary>What a viewer is told to be in: the config of its cell (its channel's sound player).</summary>
    public class VideoViewerState
    {
        public GridCellConfig Config { get; set; } = new GridCellConfig();
    }

    /// <summary>How the client shows one channel: its sound player.</summary>
    public class GUIChannelConfig
    {
        public SoundPlayerConfig SoundPlayer { get; set; }
    }

    /// <summary>What a live viewer draws over its video: the motion's rectangles, the sound's level.</summary>
    public class RTViewerPlayParameters
    {
        public bool IsDrawMotionRects { get; set; }

        public bool IsDrawSoundLevel { get; set; }
    }

    /// <summary>A channel's sound in a viewer: played or not, and its volume (0 to 100).</summary>
    public class SoundPlayerConfig
    {
        public bool IsEnabled { get; set; }

        public int Volume { get; set; }
    }
}
