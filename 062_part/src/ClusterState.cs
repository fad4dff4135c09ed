/*
 * Groups a topology level, a level number, an image area and member nodes.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
public struct ClusterState
{
	public ClusterLevel Topology;
	public int Level;
	public ImageRegion Area;
	public List<ClusterNode> Members;
}
