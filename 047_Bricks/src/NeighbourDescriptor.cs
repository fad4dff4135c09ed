/*
 * Holds a descriptor's values; ContourAnalysis fills eight neighbour differences here.
 */
using System;

public struct NeighbourDescriptor
{
    public Double[] Values;
}
