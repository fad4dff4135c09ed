using FaceRecognition.Server.Common;

/// <summary>
/// The face database as last read for the analyst's channel (searched for each face found), and
/// the channel's module number among the face channels of the server.
/// </summary>
internal class ChannelState
{
    private volatile FaceDataSet _data;

    /// <summary>Null until the face database has been read once.</summary>
    public FaceDataSet Data
    {
        get => _data;
        set => _data = value;
    }

    public int SelectedModuleId { get; set; }
}
