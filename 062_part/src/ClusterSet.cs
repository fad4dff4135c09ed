/*
 * Wraps the inherited motion detector base. Pushed records go straight to PushRecordCore, and the
 * FirstIndex and MinObjHeight properties read from the first analyzer only, returning 0 when the
 * analyzer list is null or empty.
 */
using System.Collections.Generic;
public class ClusterSet : MotionDetectorBase
{
	public void PushRecord(MotionRecord record, string source)
	{
		PushRecordCore(record, source);
	}
	public bool HasItems
	{
		get
		{
			return Analyzers != null && Analyzers.Count > 0;
		}
	}
	public int FirstIndex
	{
		get
		{
			if (!HasItems)
				return 0;
			return Analyzers[0].FirstIndex;
		}
	}
	public double MinObjHeight
	{
		get
		{
			if (!HasItems)
				return 0;
			return Analyzers[0].GetMinObjectHeight();
		}
	}
	/// <summary>
	/// Calls the inherited overload with this set's own Analyzers, throws away the output image and
	/// passes false for the final flag.
	/// </summary>
	public List<Cluster> ClusterObjects(Gardalor.ImageData image, int width, int height, List<System.Drawing.Rectangle> regions, int maxCount, DetectionSettings settings)
	{
		Gardalor.ImageData outImage;
		return ClusterObjects(image, width, height, Analyzers, regions, maxCount, settings, out outImage, false);
	}
}
