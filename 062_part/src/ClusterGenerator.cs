/*
 * Delegate signature for functions that build cluster summaries from an image and motion map.
 */
using Gardalor.Analysis;
using Gardalor;
using System.Collections.Generic;
public delegate List<ClusterSummary> ClusterGenerator(int objix, ImageData image, 
	MotionMap clsObjectMap, ClusterTopology topology, int maxClusters, BackgroundImage backgroundImage);
