/*
 * Pairs a list of car groups with a list of car records and exposes both through getter-only
 * properties.
 */
using System.Collections.Generic;
using PlateRecognition.Common;

class CarGroupingData
{
    private readonly List<CarGroup> _groups;
    public List<CarGroup> Groups { get { return _groups; } }
    private readonly List<CarRecord> _records;
    public List<CarRecord> Records { get { return _records; } }
    /// <summary>
    /// Keeps the passed lists themselves rather than copies, so any caller changing them changes
    /// what these properties return.
    /// </summary>
    public CarGroupingData(List<CarGroup> groups, List<CarRecord> records)
    {
        _groups = groups;
        _records = records;
    }
}
