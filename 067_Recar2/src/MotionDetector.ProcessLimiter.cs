/*
 * Fixed-window rate limiter that allows at most a set number of images per time interval. An image
 * count of zero means there is no limit.
 */
using System;

namespace Recar2
{
    internal sealed class ImageProcessLimiter
	{
		private readonly TimeSpan _timeInterval;
		private readonly int _imageCount;
		private DateTime _beginInterval;
		private int _remainingImageCount;

		public ImageProcessLimiter(TimeSpan timeInterval, int imageCount) {
			_timeInterval = timeInterval;
			_imageCount = imageCount;

			_beginInterval = DateTime.MinValue;
		}

		public bool CanProcessed(DateTime now) {
			if (_imageCount == 0)
				return true;

			// A new window starts on the first call or once now reaches the window start plus the
			// interval. Example with 2 images per second: calls at 0, 0.5 and 0.9 s return true,
			// true, false, and a call at 1.0 s starts a new window and returns true.
			if (_beginInterval == DateTime.MinValue || now >= _beginInterval + _timeInterval) {
				_beginInterval = now;
				_remainingImageCount = _imageCount;
			}

			_remainingImageCount--;
			return _remainingImageCount >= 0;
		}
	}
}
