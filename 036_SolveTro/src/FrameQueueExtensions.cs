using System.Collections.Generic;
using System.Linq;

namespace SolveTro
{
	public static class FrameQueueExtensions
	{
		public static int CountIndependentFrames(this Queue<FrameInfo> frameQueue)
		{
			return frameQueue.Count(fi => fi.IsIndependantFrame());
		}
		
		/// <summary>
		/// Trims the queue from the oldest end only when it holds more than maxFrameQueueSize
		/// frames and more than maxIndependentFrames keyframes. It stops on a keyframe, leaving
		/// exactly maxIndependentFrames keyframes. Example: 25 frames with 5 keyframes drops
		/// everything before the third keyframe.
		/// </summary>
		public static void ShrinkQueue(this Queue<FrameInfo> frameQueue,
				                               int maxFrameQueueSize = 20,
				                               int maxIndependentFrames = 3)
		{
			if (frameQueue.Count <= maxFrameQueueSize)
			{
				return;
			}
			
			var indFramesCount = frameQueue.CountIndependentFrames();
			if (indFramesCount > maxIndependentFrames)
			{
				// важное условие - выдёргиваем из начала, но заканчиваем на независимом кадре, тк с него идет при декодировании

				bool continueRemove = true;
				while (continueRemove)
				{
					FrameInfo fi = frameQueue.Peek();
					bool isIndependentFrame = fi.IsIndependantFrame();

					if (!isIndependentFrame)
					{
						frameQueue.Dequeue();
					}
					else
					{
						indFramesCount--;

						// не можем выдернуть ни одного из последних indFramesCount кадров
						if (indFramesCount < maxIndependentFrames)
						{
							continueRemove = false;
						}
						else
						{
							frameQueue.Dequeue();
						}
					}
				}
			}
		}
	}
}
