using System;
using Dalledor.Imaging;
using Dalledor.IPL.Primitives;
using Dalledor.Setup;
using Dalledor.Video;

/// <summary>
/// The video source of a Recar2 channel fed by the analyst (missing from the repository, written from its caller):
/// each frame that the server hands the analyst (8-bit gray, as the analyst asks) is published to the channel.
/// </summary>
internal sealed class AnalyticProcessor : ImageProvider, IVideoSource
{
    private readonly Matrix _frame = new Matrix();

    public VideoSourceState State { get; private set; } = VideoSourceState.Closed;

    public void Open() => State = VideoSourceState.Opened;

    public void Start() => State = VideoSourceState.Started;

    public void Stop() => State = VideoSourceState.Stopped;

    public void Close() => State = VideoSourceState.Closed;

    /// <summary>Publishes the frame while the source is started; other frames are dropped.</summary>
    public void ProcessFrame(Gardalor.ImageData image)
    {
        if (image == null)
            throw new ArgumentNullException(nameof(image));
        if (State != VideoSourceState.Started)
            return;
        if (image.BitsPerPixel != 8)
            throw new ArgumentException($"8-bit gray frames expected, got {image.BitsPerPixel} bits a pixel.", nameof(image));
        _frame.Resize(image.Width, image.Height);
        for (int y = 0; y < image.Height; y++)
            Buffer.BlockCopy(image.Data, y * image.Stride, _frame.Data, y * image.Width, image.Width);
        Publish(_frame, new MatrixUpdatedEventArgs(image.Timestamp));
    }
}

/// <summary>Registers the analyst's video source with the engine.</summary>
internal sealed class AnalyticProcessorProvider : IVideoSourceProvider
{
    public string Name => "AnalyticProcessor";

    public string Description => "Frames of the video server's channel";

    public Type SourceType => typeof(AnalyticProcessor);

    public IVideoSource CreateVideoSource() => new AnalyticProcessor();

    public ISetupControl CreateSetupControl(IVideoSource source) => null;
}
