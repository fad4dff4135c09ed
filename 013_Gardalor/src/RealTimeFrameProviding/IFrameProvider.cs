using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Сообщения с сервера видеонаправления в клиент видеонаправления
    /// </summary>
    public enum ServerToClientCommands
    {
        /// <summary>
        /// Command byte values on the wire; they must match the peer exactly.
        /// </summary>
        ACK = 0x00,
        NCK = 0x01,
        Stream = 0x02,
        DeviceInformation = 0x03,
        ServerInformation = 0x04,
        SoundStream = 0x05,
        ArchiveTimeMark = 0x06,
        VideoFormat = 0x07,
        Disconnect = 0x08
    }

    /// <summary>
    /// Сообщения с клиента видеонаправления на сервер видеонаправления
    /// </summary>
    public enum ClientToServerCommands
    {
        /// <summary>
        /// Same byte values as ServerToClientCommands for ACK and NCK; the rest carry different
        /// meanings for the same numbers.
        /// </summary>
        ACK = 0x00,
        NCK = 0x01,
        Login = 0x02,
        GetServerInformation = 0x03,
        GetDevicetInformation = 0x04,
        CloseConnection = 0x05,
        GetStream = 0x06,
        StopStream = 0x07,
        SendStream = 0x08,
        StopSendStream = 0x09
    }
}

namespace Gardalor.IpDevices
{
    /// <summary>
    /// Типы потоков видео
    /// </summary>
    [Flags]
    public enum ChannelStreamTypes
    {
        /// <summary>No stream (a channel whose formats carry no sound has no sound stream).</summary>
        None = 0,
        /// <summary>
        /// Flags, so one request can cover several streams, for example MainVideo|MainSound is 5.
        /// </summary>
        [System.ComponentModel.Description("LormeNex.IpDevices.ChannelStreamTypes.MainVideo")]
        MainVideo = 1,
        [System.ComponentModel.Description("LormeNex.IpDevices.ChannelStreamTypes.AlternativeVideo")]
        AlternativeVideo = 2,
        [System.ComponentModel.Description("LormeNex.IpDevices.ChannelStreamTypes.MainSound")]
        MainSound = 4,
        [System.ComponentModel.Description("LormeNex.IpDevices.ChannelStreamTypes.AlternativeSound")]
        AlternativeSound = 8,
        [System.ComponentModel.Description("LormeNex.IpDevices.ChannelStreamTypes.OutputSound")]
        OutputSound = 16,
        [System.ComponentModel.Description("LormeNex.IpDevices.ChannelStreamTypes.MotionDetection")]
        MotionDetection = 32,
        [System.ComponentModel.Description("LormeNex.IpDevices.ChannelStreamTypes.IO")]
        IO = 64,
        [System.ComponentModel.Description("LormeNex.IpDevices.ChannelStreamTypes.ArchiveVideo")]
        ArchiveVideo = 128,
        [System.ComponentModel.Description("LormeNex.IpDevices.ChannelStreamTypes.ArchiveSound")]
        ArchiveSound = 256,
        /// <summary>The main video stream under the name the channel users give it.</summary>
        Main = MainVideo,
        /// <summary>The alternative video stream under the name the device drivers use.</summary>
        Alternative = AlternativeVideo,
        /// <summary>The alternative video stream under the name the configurator's plans give it.</summary>
        Alt = AlternativeVideo,
        /// <summary>The streams under the names the analytics tab gives them.</summary>
        FirstStream = MainVideo,
        SecondStream = AlternativeVideo,
        /// <summary>The stream of a camera's own analytics scenarios (it carries the control port on such cameras).</summary>
        SupercameraScenariosSubStream = 512,
        /// <summary>The names that the configurator's connection log gives the streams.</summary>
        VideoStreaming = MainVideo,
        SecondVideoStreaming = AlternativeVideo,
        AudioStreaming = MainSound,
        SecondAudioStreaming = AlternativeSound,
        MotionDetector = MotionDetection,
        Alarm = IO,
        /// <summary>The names that the proxy of another server's live video gives the streams.</summary>
        VideoPrimary = MainVideo,
        VideoAdditional = AlternativeVideo,
        Sound = MainSound,
        Resource0 = AlternativeSound,
        Resource2 = OutputSound,
        Resource3 = IO,
        Resource4 = MotionDetection,
    }
}
