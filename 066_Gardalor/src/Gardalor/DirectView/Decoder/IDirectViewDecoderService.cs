namespace Gardalor.DirectView.Decoder
{
    /// <summary>
    /// Defines interface which service decoder service must support.
    /// </summary>
    public interface IDirectViewDecoderService : IDecoderExtension
    {
        Base.IDirectViewDeviceBuffer QueryFrame(System.Windows.Int32Rect viewPortRect);
    }
}
