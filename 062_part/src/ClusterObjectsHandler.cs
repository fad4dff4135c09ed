/*
 * Delegate type that produces cluster objects from an image, motion map, topology and cluster cap.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;

public delegate List<ClusterObject> ClusterObjectsHandler(int objix, ImageData image, MotionMap clsObjectMap, Topology topology, int maxClusters,
    BackgroundImage backgroundImage);
