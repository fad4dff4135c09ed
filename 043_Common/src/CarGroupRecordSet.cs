/*
 * Holds a list of car groups together with a list of car records and exposes both through getters.
 */
using System.Collections.Generic;
using PlateRecognition.Common;

internal class CarGroupRecordSet
{
    private readonly List<CarGroup> _groups;

    public List<CarGroup> Groups
    {
        get { return _groups; }
    }

    private readonly List<CarRecord> _records;

    public List<CarRecord> Records
    {
        get { return _records; }
    }

    public CarGroupRecordSet(List<CarGroup> groups,List<CarRecord> records)
    {
        // The lists are stored by reference, so anyone holding the same lists sees later changes
        // to their contents.
        _groups = groups;
        _records = records;
    }
}
