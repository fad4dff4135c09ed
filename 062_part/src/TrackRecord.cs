/*
 * Track data: origin, source, frame count and the list of object regions.
 */
using System.Collections.Generic;

public struct TrackRecord
	{
		public TrackOrigin Origin;

		public int FrameCount;

		public TrackSource Source;

		public List<ObjectRegion> Regions;
	}
