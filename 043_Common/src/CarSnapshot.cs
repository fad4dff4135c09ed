/*
 * Pairs a list of car groups with a list of car records, and returns the same list objects it was
 * given through its two properties.
 */
using System.Collections.Generic;

using PlateRecognition.Common;

internal class CarSnapshot
{
    public List<CarGroup> Groups
    {
        get
        {
            return _groups;
        }
    }

    public List<CarRecord> Records
    {
        get
        {
            return _records;
        }
    }

    private readonly List<CarGroup> _groups;

    private readonly List<CarRecord> _records;

    public CarSnapshot(List<CarGroup> groups, List<CarRecord> records)
    {
        // Stored as passed in, without copying or null checks, so later changes to either list
        // show through this snapshot.
        _groups = groups;
        _records = records;
    }
}
