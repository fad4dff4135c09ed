using System;
using System.Collections.Generic;
using FaceRecognition.Common;
using FaceRecognition.Server.Common;

/// <summary>
/// The analyst's view of the face database: reads for the reports and the face commands go to the
/// database, and each change made through it is read back into the channel's state at once.
/// </summary>
internal class ChannelTracker : FaceRecognitionReportSource
{
    private readonly ChannelState _state;
    private readonly FaceCache _faceCache;

    public ChannelTracker(ChannelState state, FaceCache faceCache)
    {
        _state = state;
        _faceCache = faceCache;
    }

    public int SelectedModuleId { get; set; }

    /// <summary>The database as the channel last read it (null before the first read).</summary>
    public FaceDataSet Data => _state.Data;

    public override List<FaceRecord> GetRecords() => _faceCache.GetRecords();

    public List<FaceGroup> GetGroups() => _faceCache.GetGroups();

    public Dictionary<Guid, FacePatterns> GetPatterns(IEnumerable<Guid> personIds) => _faceCache.GetPatterns(personIds);

    public Dictionary<Guid, ImageCompressed24Bit> GetPortraits(IEnumerable<Guid> personIds) => _faceCache.GetPortraits(personIds);

    public void AddGroups(IEnumerable<FaceGroup> groups) => Change(() => _faceCache.AddGroups(groups));

    public void UpdateGroups(IEnumerable<FaceGroup> groups) => Change(() => _faceCache.UpdateGroups(groups));

    public void RemoveGroups(IEnumerable<Guid> groupIds) => Change(() => _faceCache.RemoveGroups(groupIds));

    public void SavePerson(FaceRecord person, FacePatterns patterns, bool isNew) => Change(() => _faceCache.SavePerson(person, patterns, isNew));

    public void RemovePersons(IEnumerable<Guid> personIds) => Change(() => _faceCache.RemovePersons(personIds));

    private void Change(Action change)
    {
        change();
        _state.Data = _faceCache.Load();
    }
}
