/*
 * Codec description whose constructor sets nothing, so every inherited value reads as 0.
 */
namespace Gardalor.OutputSound;

public class DynamicOutputSoundCodec : OutputSoundCodec
{
    public DynamicOutputSoundCodec()
    {
    }
}
