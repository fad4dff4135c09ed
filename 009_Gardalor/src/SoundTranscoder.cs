/*
 * Converts sound frames to one target sound format, under a lock so that one instance can be
 * shared across threads. Frames already in the target format are copied. Other frames go through a
 * SoundFrameConverter from the decoding service, and the resulting bytes are wrapped in a new raw
 * frame that takes the source timestamp and an id from this transcoder's own sequence.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

internal class SoundTranscoder : IDisposable
{
	readonly private object _locker = new object();
    readonly private Guid _soundEncodeStream = Guid.NewGuid();
    readonly private SoundFrameConverter _encoder;
    readonly private Gardalor.FrameEncodingFormats _outputEncodingFormats;

	int _numInStream;

	public SoundTranscoder(Gardalor.FrameEncodingFormats desiredFormat, FrameDecodingService frameDecodingService)
	{
		if (frameDecodingService == null)
		{
			throw new ArgumentNullException("frameDecodingService");
		}

        // Only sound formats are accepted; video, picture and Undefined targets are rejected at
        // construction.
        if (FrameFormatChecks.IsVideoFormat(desiredFormat)
            || FrameFormatChecks.IsPictureFormat(desiredFormat)
            || desiredFormat == Gardalor.FrameEncodingFormats.Undefined)
		{
			throw new ArgumentOutOfRangeException("outputEncodingFormats");
		}

		_encoder = frameDecodingService.CreateSoundFrameConverter();
		_outputEncodingFormats = desiredFormat;
	}

	public Gardalor.RealTimeFrameProviding.FrameRef CreateConvertedFrame(Gardalor.RealTimeFrameProviding.FrameRef frameRef)
	{
		FrameRef result;
		lock (_locker)
		{
			//get original
			if (frameRef.FrameWrapper.EncodingFormat == _outputEncodingFormats)
			{
				result = frameRef.GetCopy();
				return result;
			}

            //transcode to PCM
			var pcmBytes = _encoder.ConvertSoundFragment(frameRef, _outputEncodingFormats);
            if (pcmBytes == null)
            {
                throw new GardalorException("Error when transcoing Sound");
            }
            
            // The source frame must be a RawSoundFrame, otherwise this cast throws
            // InvalidCastException.
            var sourceFrame = (Gardalor.Frames.Sound.RawSoundFrame)frameRef.FrameWrapper.Frame;
            // PCM output is built as 16-bit little-endian with the source's sample rate and
            // channel count. G711A gets its own frame type, and any other target is wrapped as
            // G711U.
            var pcmRawFrameWrapper = RawFrameWrapper.CreateFromRawFrame(_outputEncodingFormats == Gardalor.FrameEncodingFormats.PCM
                ? new Gardalor.Frames.Sound.RawPCMFrame(pcmBytes, sourceFrame.SamplesPerSecond, 16, sourceFrame.Channels, Gardalor.Frames.Sound.GBitOrder.LittleEndian)
                : _outputEncodingFormats == Gardalor.FrameEncodingFormats.G711A ? new Gardalor.Frames.Sound.RawG711AFrame(pcmBytes) : (Gardalor.Frames.Sound.RawSoundFrame)new Gardalor.Frames.Sound.RawG711UFrame(pcmBytes));
			// Numbers go up by one per converted frame, under the lock, within a sequence id fixed
			// per instance. Copied pass-through frames do not use a number.
			FrameId frameId = new FrameId { SeqId = _soundEncodeStream, NumInSeq = _numInStream++ };
			pcmRawFrameWrapper.Id = frameId;
			pcmRawFrameWrapper.Frame.TimeStamp = frameRef.FrameWrapper.TimeStamp;

			result = new FrameRef(pcmRawFrameWrapper, frameRef.SrcId);
		}
		return result;
	}

    /// <summary>
    /// Обеспечение остановки преобразования
    /// </summary>
    public void Dispose()
    {
        try
        {
            // The empty using block only disposes the converter; any exception from it is logged,
            // not thrown.
            using (_encoder) 
            {
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, "SoundTranscoder->Dispose");
        }
    }
}
