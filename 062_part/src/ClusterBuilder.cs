/*
 * Delegate signature for functions that build object clusters from an image, motion map, topology
 * and background.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.Topology;
using System.Collections.Generic;
using System.Drawing.Imaging;

public delegate List<ObjectCluster> ClusterBuilder(int objix, ImageData image, MotionMap clsObjectMap, ClusterTopology topology, int maxClusters, BackgroundImage backgroundImage);
