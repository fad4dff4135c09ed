/*
 * Delegate signature for clustering routines given an object index, image, motion map, topology,
 * cluster limit and background image.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;
public delegate List<ClusterObject> ObjectClusterer(int objix, ImageData image, MotionMap clsObjectMap, ClusterTopology topology, int maxClusters, BackgroundImage backgroundImage);
