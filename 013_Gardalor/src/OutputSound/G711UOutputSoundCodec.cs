/*
 * G711U output codec description. The parameterless constructor fixes 8000 samples per second, and
 * neither constructor sets bits per sample or channels, so both stay 0.
 */
namespace Gardalor.OutputSound;

public class G711UOutputSoundCodec : OutputSoundCodec
{
    public G711UOutputSoundCodec()
    {
        _samplesRate = 8000;
    }

    public G711UOutputSoundCodec(int samplesRate, int desiredCompressedPortionSize = 0)
    {
        this._samplesRate = samplesRate;
        this._desiredCompressedPortionSize = desiredCompressedPortionSize;
    }
}
