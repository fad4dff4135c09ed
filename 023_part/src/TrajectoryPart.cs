/// <summary>
/// Abstract base for one timed piece of a trajectory, holding its time span, start and end points,
/// plan and camera ids, and an interpolator. Derived classes decide when the part is active, where
/// it is at a given time, its waypoints and its label. Describe builds a three-line text from these
/// values.
/// </summary>
internal abstract class TrajectoryPart
{
    internal System.DateTime StartTime
    {
        get { return startTime; }
        set { startTime = value; }
    }

    internal System.DateTime EndTime
    {
        get { return endTime; }
        set { endTime = value; }
    }

    internal System.Windows.Point StartPoint
    {
        get { return startPoint; }
        set { startPoint = value; }
    }

    internal System.Windows.Point EndPoint
    {
        get { return endPoint; }
        set { endPoint = value; }
    }

    /// <summary>
    /// PlanId and CameraId have no setters; their values come only from derived classes writing the
    /// protected fields.
    /// </summary>
    internal System.Guid PlanId
    {
        get { return planId; }
    }

    internal System.Guid CameraId
    {
        get { return cameraId; }
    }

    protected System.DateTime startTime;

    protected System.DateTime endTime;

    protected System.Windows.Point startPoint;

    protected System.Windows.Point endPoint;

    protected System.Guid planId;

    protected System.Guid cameraId;

    protected ITrajectoryInterpolator interpolator;

    internal virtual string Describe()
    {
        // The label comes from the derived class, and the id fields are formatted by Guid's
        // default formatting.
        string description = string.Format("{0} Trajectory part: Camera={1} Plan={2}", (object)GetLabel(), (object)cameraId, (object)planId);
        description = description + System.Environment.NewLine + "Time: " + this.DescribeTime() + System.Environment.NewLine + "Nodes: " + this.DescribePoints();
        return description;
    }

    protected virtual string DescribeTime()
    {
        // Only the time of day down to milliseconds is shown, with no date.
        return string.Format("{0:HH:mm:ss.fff}-{1:HH:mm:ss.fff}", (object)this.StartTime, (object)this.EndTime);
    }

    protected virtual string DescribePoints()
    {
        // The coordinates are rounded to one decimal place.
        return string.Format("({0:F1};{1:F1})-({2:F1};{3:F1})", (object)this.StartPoint.X, (object)this.StartPoint.Y, (object)this.EndPoint.X, (object)this.EndPoint.Y);
    }

    internal abstract bool IsActiveAt(System.DateTime time);

    internal abstract System.Windows.Point PositionAt(System.DateTime time);

    internal abstract System.Collections.Generic.List<TrajectoryPoint> GetWaypoints();

    protected abstract string GetLabel();
}
