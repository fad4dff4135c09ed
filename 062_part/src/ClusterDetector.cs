/*
 * Thin front end over the base tracker list: Attach forwards to AttachCore, the properties read
 * only the first tracker and return 0 when the list is null or empty, and DetectClusters hands
 * every tracker to the wider overload.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Gardalor;
using Gardalor.Analysis;

public class ClusterDetector : TrackerBase
{
	public void Attach(DetectorContext context, string name)
	{
		AttachCore(context, name);
	}
	public bool HasItems
	{
		get
		{
			return Trackers != null && Trackers.Count != 0;
		}
	}
	public int FirstIndex
	{
		get
		{
			if (!HasItems)
				return 0;
			return Trackers[0].Index;
		}
	}
	public double MinObjHeight
	{
		get
		{
			if (!HasItems)
				return 0;
			return Trackers[0].GetMinObjHeight();
		}
	}
	public List<ClusterResult> DetectClusters(ImageData image, int width, int height, List<Rectangle> regions, int limit, 
		DetectionOptions options)
	{
		ImageData processed;
		// The processed image from the out parameter is dropped, so callers get only the cluster
		// list.
		return DetectClusters(image, width, height, 
			Trackers, //[in]
			regions, //[in] 
			limit, //[in] 
			options, //[in] 
			out processed, //[out] 
			false //[in] 
			);
	}
}
