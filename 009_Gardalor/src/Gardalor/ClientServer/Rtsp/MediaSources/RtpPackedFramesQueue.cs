/*
 * Bounded queue of packed RTP frames that counts video and sound frames separately and trims each
 * kind toward its own limit when asked to shrink. Enqueue and dequeue keep both counters in step,
 * and _Shrink relies on them to decide what to drop. _Shrink copies Items into a list, removes and
 * disposes frames in place, and writes the list back only if something changed. Video is removed
 * only in runs that end at an independent video frame, and the last independent video frame is
 * never removed. Sound, once trimming starts, is cut down to half its limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.ClientServer.Rtsp.MediaSources
{
    class RtpPackedFramesQueue : DataQueue<RtpPackedFramesWrapper>
    {
        public int MaxVideoSize { get; private set; }

        public int MaxSoundSize { get; private set; }

        public int VideoFramesCount { get; private set; }

        public int SoundFramesCount { get; private set; }

        public RtpPackedFramesQueue(int maxSoundSize, int maxVideoSize) : this(maxSoundSize, maxVideoSize, null)
        {
        }

        /// <summary>
        /// The base receives the smaller of the two limits, e.g. (100, 50) gives 50.
        /// </summary>
        public RtpPackedFramesQueue(int maxSoundSize, int maxVideoSize, string groupName, bool needFullDecode = false)
            : base(maxSoundSize > maxVideoSize ? maxVideoSize : maxSoundSize, groupName, needFullDecode, false)
        {
            MaxVideoSize = maxVideoSize;
            MaxSoundSize = maxSoundSize;
        }

        protected override bool _Shrink()
        {
            var isModified = false;

            // A List copy allows removal by index, which Queue does not.
            var rtpPackedFrames = new List<RtpPackedFramesWrapper>(Items);

            var isSoundEnough = SoundFramesCount <= MaxSoundSize;
            var isVideoEnough = VideoFramesCount <= MaxVideoSize;

            // Sound is trimmed with hysteresis: with MaxSoundSize 10 and 12 sound frames, frames
            // go until 5 remain, not 10.
            var minSoundSize = MaxSoundSize / 2;

            //По одному элементу проверяем все, пока не хватит элементов
            for (var i = 0; i < rtpPackedFrames.Count && !((isVideoEnough) && (isSoundEnough));)
            {
                var rtpPackedFrame = rtpPackedFrames.ElementAt(i);

                //Если видеокадр
                if ((rtpPackedFrame != null) && (rtpPackedFrame.IsVideo) && (!isVideoEnough))
                {
                    //Индекс следующего независимого кадра
                    var nextIndependentVideoFrameIndex = GetNextIndependentVideoFrame(rtpPackedFrames, i);

                    // No independent video frame from i onward, so no later frame could start a
                    // decodable run and video trimming stops.
                    if (nextIndependentVideoFrameIndex == -1)
                    {//Запрещаем удалять
                        isVideoEnough = true;
                    }
                    else if (nextIndependentVideoFrameIndex == i)
                    {
                        var secondIndependentVideoFrameIndex = GetNextIndependentVideoFrame(rtpPackedFrames, i + 1);

                        if (secondIndependentVideoFrameIndex != -1)
                        {//Этот кадр удаляем
                            var removedFrame = rtpPackedFrames.ElementAt(i);
                            rtpPackedFrames.RemoveAt(i);
                            if (removedFrame != null)
                                removedFrame.Dispose();
                            VideoFramesCount--;
                            isModified = true;

                            // Removing the frame at i shifted every later frame one place left.
                            secondIndependentVideoFrameIndex--;

                            DeleteIndependentFrames(i, secondIndependentVideoFrameIndex, rtpPackedFrames);
                        }
                        else
                        {//Ничего не удаляем - не с чего начать
                            isVideoEnough = true;
                        }
                    }
                    else
                    {//Удаляем видеокадры от i до nextIndependentVideoFrameIndex
                        // The current frame is dependent, so the dependent video frames up to the
                        // next independent one are dropped; i stays put because the list shifted.
                        isModified |= DeleteIndependentFrames(i, nextIndependentVideoFrameIndex, rtpPackedFrames);
                    }
                }
                else if ((rtpPackedFrame != null) && (!rtpPackedFrame.IsVideo) && (!isSoundEnough))
                {
					//Удаляем звук
					var removedFrame = rtpPackedFrames.ElementAt(i);
		            rtpPackedFrames.RemoveAt(i);
					if (removedFrame != null)
						removedFrame.Dispose();
					isModified = true;
                    SoundFramesCount--;
                }
                else
                {
                    //Переходим к следующему элементу
                    i++;
                }

                // Re-evaluated after every step because the counters change inside the branches.
                if (SoundFramesCount <= minSoundSize)
                    isSoundEnough = true;

	            if (VideoFramesCount <= MaxVideoSize)
					isVideoEnough = true;
            }

            if (isModified)
                Items = new Queue<RtpPackedFramesWrapper>(rtpPackedFrames);
            return isModified;
        }

        bool DeleteIndependentFrames(int @from, int independentVideoFrameIndex, List<RtpPackedFramesWrapper> rtpPackedFrames)
        {
            var isModified = false;
            var i = @from;

            while (i < independentVideoFrameIndex)
            {
                var rtpPackedFrame = rtpPackedFrames.ElementAt(i);
                if (rtpPackedFrame != null && !rtpPackedFrame.IsVideo)
                {
                    i++;
                    continue;
                }

				var removedFrame = rtpPackedFrames.ElementAt(i);
				rtpPackedFrames.RemoveAt(i);
				if (removedFrame != null)
					removedFrame.Dispose();
				isModified = true;
                // Each removal shifts the end frame left, so the bound moves with it.
                independentVideoFrameIndex--;
                VideoFramesCount--;
            }

            return isModified;
        }

        protected override bool _TryEnqueue(RtpPackedFramesWrapper data)
        {
            //Если видеокадр
            if (data.IsVideo)
            {
                // Counters are raised before the base enqueue so _Shrink sees the new frame in the
                // totals.
                VideoFramesCount++;
            }
            else if (!data.IsVideo)
            {
                SoundFramesCount++;
            }
            else
            {
                throw new Exception("Only sound and video frames allowed");
            }

            return base._TryEnqueue(data);
        }

        protected override RtpPackedFramesWrapper _Dequeue()
        {
            var item = base._Dequeue();

            // A null item changes neither counter.
            if (item != null && item.IsVideo)
            {
                VideoFramesCount--;
            }
            else if (item != null && !item.IsVideo)
            {
                SoundFramesCount--;
            }

            return item;
        }

        /// <summary>
        /// Linear scan from startIndex; -1 means no independent video frame lies at or after it.
        /// </summary>
        static int GetNextIndependentVideoFrame(ICollection<RtpPackedFramesWrapper> rtpPackedFrames, int startIndex)
        {
		    for (var i = startIndex; i < rtpPackedFrames.Count; i++)
            {
                var rtpPackedFrame = rtpPackedFrames.ElementAt(i);
                if ((rtpPackedFrame != null) && (rtpPackedFrame.IsVideo) && (rtpPackedFrame.IsIndependent))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
