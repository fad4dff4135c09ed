/*
 * Bundles car groups and car records, returning through read-only properties the very lists passed
 * to the constructor.
 */
using PlateRecognition.Common;
using System.Collections.Generic;

class CarDataSet
{
    readonly List<CarGroup> _groups;
    readonly List<CarRecord> _records;

    public List<CarGroup> Groups
    {
        get { return _groups; }
    }

    public List<CarRecord> Records
    {
        get { return _records; }
    }

    /// <summary>
    /// Keeps the caller's list references without copying, so later changes to those lists show
    /// through Groups and Records.
    /// </summary>
    public CarDataSet(List<CarGroup> groups, List<CarRecord> records)
    {
        _groups = groups;
        _records = records;
    }
}
