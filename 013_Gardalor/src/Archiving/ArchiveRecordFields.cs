namespace Gardalor.Archiving
{
    /// <summary>Field ids of an archive event record that a query (RawQueryOptions) compares, common to every event type.</summary>
    public enum PredefinedFieldIds
    {
        EventTime = 0
    }

    /// <summary>Field ids of the archive record's own columns.</summary>
    public enum RecordFields
    {
        UserId = 1
    }

    /// <summary>The system "users" that raise events of their own in the archive (the record's UserId).</summary>
    public enum SystemEventUsers
    {
        FaceDetectors = 1
    }
}
