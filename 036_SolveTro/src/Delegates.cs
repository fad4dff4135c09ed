/*
 * Callback signatures for archive fragment events, XML info strings, and delivered video and sound
 * frames.
 */
namespace SolveTro
{
    public delegate void GotArchiveFragmentsEventHandler(object source, GotArchiveFragmentsEventArgs args);

    public delegate void SetInfoHandler(string xmlInfo);

    public delegate void SetPictureHandler(FrameInfo frame);

    public delegate void SetSoundFrameHandler(SoundFrameInfo frameInfo);
}
