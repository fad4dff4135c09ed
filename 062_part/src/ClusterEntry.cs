/*
 * Groups a layout, index, source and tracked object list into one entry.
 */
using System.Collections.Generic;

public struct ClusterEntry
{
	public LayoutInfo Layout;
	public int Index;
	public ClusterSource Source;
	public List<TrackedObject> Objects;
}
