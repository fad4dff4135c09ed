/*
 * Ties a cluster node to an index and a position value.
 */
using Gardalor;
using Gardalor.Analysis;
using System;
public struct ClusterPosition
{
	public int Index;
	public int Position;
	public ClusterNode Node;
}
