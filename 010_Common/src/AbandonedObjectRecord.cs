/*
 * Holds one detected abandoned object: its bounding rectangle, creation time in ticks, object and
 * source ids, a note and a state; Bounds can be set only by the constructors.
 */
using System;

public class AbandonedObjectRecord
{
    private System.Windows.Rect _bounds;

    public long CreatedTicks;
    public System.Guid ObjectId;
    public System.Guid SourceId;
    public string Note;
    public AbandonedObject.Common.AbanState State;

    public System.Windows.Rect Bounds
    {
        get { return _bounds; }
        private set { _bounds = value; }
    }

    public AbandonedObjectRecord(int x, int y, int width, int height, Int64 ticks, System.Guid id) :
            this(new System.Windows.Rect(x, y, width, height), ticks, id)

    {
    }

    public AbandonedObjectRecord(System.Windows.Rect bounds, Int64 ticks, System.Guid id)
    {
        Bounds = bounds;
        CreatedTicks = ticks;
        ObjectId = id;
    }

    /// <summary>
    /// new DateTime(long) throws ArgumentOutOfRangeException when CreatedTicks is negative or above
    /// DateTime.MaxValue.Ticks.
    /// </summary>
    public DateTime ToDateTime()
    {
        return new DateTime(CreatedTicks);
    }
}
