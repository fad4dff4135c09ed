/// <summary>
/// What BlockGradientDetector found: the 4x4 blocks of the frame and of the background.
/// </summary>
internal sealed class BlockGradientResult : TamperDetectorBase.DetectionResultBase
{
    public BlockGradientResult(MotionSample[] frameBlocks, MotionSample[] backgroundBlocks, float difference)
    {
        FrameBlocks = frameBlocks;
        BackgroundBlocks = backgroundBlocks;
        Difference = difference;
    }

    public MotionSample[] FrameBlocks { get; }

    public MotionSample[] BackgroundBlocks { get; }

    public float Difference { get; }
}
