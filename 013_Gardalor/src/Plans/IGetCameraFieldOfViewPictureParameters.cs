namespace Gardalor.Plans
{
    /// <summary>The parameters of a field-of-view picture request; each provider reads its own kind of them.</summary>
    public interface IGetCameraFieldOfViewPictureParameters
    {
    }
}
