/*
 * Service contract for building decoder instances, either from a decoder type or from a request
 * object, for reporting decoder statistics, and for building sound decoders from sound frames.
 */
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.Images;
using Gardalor.Decoders.Dialogs;
using Gardalor.Sound;
using Gardalor.Decoders.PlatformInvoke;

#region IDecoderService
public interface IDecoderService : IService
{
    /// <summary>
    /// If no deinterlacing method is passed, simple weave is used.
    /// </summary>
    DecoderInstance CreateDecoder(FrameDecoderTypes decoderType, DecodingSubscriberParams subscriberParams, IppDeinterlacingMethod deinterlacingMethod = IppDeinterlacingMethod.IPP_DEINTERLACING_SIMPLE_WEAVE);

    DecoderStatistics GetDecoderInfo();

    DecoderInstance CreateDecoderWithParams(DecoderRequest request, DecodingSubscriberParams subscriberParams);

    SoundDecoder CreateSoundDecoderFromFrame(SoundFrame frame);

    /// <summary>
    /// Takes an existing sound decoder together with the frame.
    /// </summary>
    SoundDecoder CreateSoundDecoderFromFrameEx(SoundDecoder decoder, SoundFrame frame);
}
#endregion
