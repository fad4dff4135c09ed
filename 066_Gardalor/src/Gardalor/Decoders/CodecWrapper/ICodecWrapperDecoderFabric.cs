/*
 * Service contract that builds an H264 hardware decoder wrapper from subscriber decoding
 * parameters.
 */
namespace Gardalor.Decoders.CodecWrapper
{
    public interface ICodecWrapperDecoderFabric : IService
    {
        ICodecWrapperH264HwDecoder CreateDecoderInstance(DecodingSubscriberParams decodingParametrs);
    }
}
