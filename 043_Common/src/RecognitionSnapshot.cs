/*
 * Holds a list of car groups and a list of car records together, handing both back through
 * get-only properties.
 */
using System.Collections.Generic;
using PlateRecognition.Common;

internal class RecognitionSnapshot
{
    private readonly List<CarGroup> _groups;
    private readonly List<CarRecord> _records;

    public List<CarGroup> Groups
    {
        get { return _groups; }
    }
    
    public List<CarRecord> Records
    {
        get { return _records; }
    }
    
    /// <summary>
    /// Stores the caller's list references as given, without copying or null checks.
    /// </summary>
    public RecognitionSnapshot(List<CarGroup> groups, List<CarRecord> records)
    {
        _groups = groups;
        _records = records;
    }
}
