/// <summary>
/// Turns a list of timed camera samples into a chain of trajectory parts, and then into a path
/// split by plan. SetSamples copies the samples, creates the interpolator from the Smoothed flag
/// and rebuilds. Rebuilding sorts the samples by time, merges runs from one camera into groups, and
/// turns each group into camera parts and transit segments placed from plan camera coordinates or
/// coordinate links. Consecutive parts with the same plan id are then merged into path segments.
/// GetPositionAt throws until a rebuild has run, and changing Smoothed rebuilds with the new
/// interpolator once samples exist.
/// </summary>
public class TrajectoryBuilder : ITrajectoryProvider
{
    /// <summary>
    /// Every plan lookup enumerates this sequence again, once per Any or FirstOrDefault call.
    /// </summary>
    private readonly System.Collections.Generic.IEnumerable<Gardalor.Config.Plan> _plans;

    /// <summary>
    /// Null until SetSamples runs; the Smoothed setter uses that null to skip rebuilding.
    /// </summary>
    private System.Collections.Generic.List<TrajectorySample> samples;

    /// <summary>
    /// Replaced by every rebuild; stays null until the first SetSamples call.
    /// </summary>
    private TrajectoryPartCollection parts;

    private TrajectoryPath path;

    /// <summary>
    /// Each part built during a rebuild is given this instance, so it must exist before Rebuild
    /// runs.
    /// </summary>
    private ITrajectoryInterpolator interpolator;

    /// <summary>
    /// Defaults to false, so the linear interpolator is used unless Smoothed is set.
    /// </summary>
    private bool smoothed;

    public TrajectoryBuilder(System.Collections.Generic.IEnumerable<Gardalor.Config.Plan> plans)
    {
        this._plans = plans;
    }

    public void SetSamples(System.Collections.Generic.List<TrajectorySample> a)
    {
        // The builder keeps its own copy, so later changes to the caller's list do not alter it
        // until SetSamples is called again.
        this.samples = new System.Collections.Generic.List<TrajectorySample>(a.ToArray());
        // Until this line or a Smoothed change runs, the interpolator is null.
        this.interpolator = this.CreateInterpolator();
        this.Rebuild();
    }

    public TrajectoryPath GetPath()
    {
        return this.path;
    }

    /// <summary>
    /// Takes part data from the part collection, then fills in PathPosition from the path; both are
    /// built by the same rebuild.
    /// </summary>
    public PlanTrajectoryPart GetPositionAt(System.DateTime a)
    {
        if (this.parts == null || this.path == null)
        {
            throw new MissingPlanException();
        }

        PlanTrajectoryPart position = this.parts.GetPositionAt(a);
        position.PathPosition = this.path.GetPathPositionAt(a);
        return position;
    }

    public bool Smoothed
    {
        get { return smoothed; }
        set
        {
            // A change of mode rebuilds the parts and the path with the new interpolator.
            if (value != this.smoothed)
            {
                this.smoothed = value;
                this.interpolator = this.CreateInterpolator();
                if (this.samples != null)
                {
                    this.Rebuild();
                }
            }
        }
    }

    /// <summary>
    /// Sorts a copy by time, then splits it into runs of consecutive samples from the same camera,
    /// so a camera seen again later starts a new group. For example, cameras A, A, B, A in time
    /// order give three groups: A with two samples, then B, then A. Empty input gives an empty
    /// list, and samples with equal times keep no guaranteed order.
    /// </summary>
    private System.Collections.Generic.List<SampleGroup> GroupByCamera(System.Collections.Generic.List<TrajectorySample> source)
    {
        System.Collections.Generic.List<TrajectorySample> sorted = new System.Collections.Generic.List<TrajectorySample>(source);
        System.Collections.Generic.List<SampleGroup> result = new System.Collections.Generic.List<SampleGroup>();
        if (sorted.Count > 0)
        {
            sorted.Sort((TrajectorySample x, TrajectorySample y) =>
            {
                return x.GetTime().CompareTo(y.GetTime());
            });
            SampleGroup group = new SampleGroup(sorted[0].GetCameraId());
            group.Samples.Add(sorted[0]);
            result.Add(group);
            for (int count = sorted.Count, i = 1; i < count; i++)
            {
                TrajectorySample sample = sorted[i];
                if (sample.GetCameraId() == group.CameraId)
                {
                    group.Samples.Add(sample);
                }
                else
                {
                    group = new SampleGroup(sample.GetCameraId());
                    group.Samples.Add(sample);
                    result.Add(group);
                }
            }
        }

        return result;
    }

    private bool HasPlans()
    {
        return System.Linq.Enumerable.Any(this._plans);
    }

    /// <summary>
    /// Lookup order: the camera's own coordinates on the plan come first, then the link from plan
    /// to cameraPlan. A null plan yields (0,0). Finding neither yields (MinValue, MinValue), which
    /// AddNode's negative-coordinate checks treat as an unknown position.
    /// </summary>
    private System.Windows.Point GetCameraPosition(Gardalor.Config.Plan plan, System.Guid cameraGuid, Gardalor.Config.Plan cameraPlan)
    {
        if (plan == null)
        {
            return new System.Windows.Point(0, 0);
        }

        Gardalor.Config.PlansCamera cameraById = plan.GetCameraById(cameraGuid);
        if (cameraById != null)
        {
            double x = cameraById.abscissa;
            double y = cameraById.ordinata;
            return new System.Windows.Point(x, y);
        }
        Gardalor.Config.PlansCoordLink planLink = this.GetPlanLink(plan, cameraPlan);
        if (planLink != null)
        {
            double x = planLink.abscissa;
            double y = planLink.ordinata;
            return new System.Windows.Point(x, y);
        }
        return new System.Windows.Point(double.MinValue, double.MinValue);
    }

    /// <summary>
    /// Returns the first plan that contains the camera, or null for a null group or a camera found
    /// on no plan.
    /// </summary>
    private Gardalor.Config.Plan GetNodePlan(SampleGroup node)
    {
        if (node == null)
        {
            return null;
        }
        if (!System.Linq.Enumerable.Any(this._plans))
        {
            return null;
        }
        return System.Linq.Enumerable.FirstOrDefault(this._plans, (Gardalor.Config.Plan x) => x.GetCameraById(node.CameraId) != null);
    }

    /// <summary>
    /// Used when there is a single group. It becomes one stationary part at the camera position, or
    /// at (0,0) under Guid.Empty when no plan holds the camera.
    /// </summary>
    private void AddSingleNode(SampleGroup node)
    {
        Gardalor.Config.Plan nodePlan = this.GetNodePlan(node);
        if (nodePlan == null)
        {
            System.Windows.Point point = new System.Windows.Point(0, 0);
            TrajectoryPart part = new CameraTrajectoryPart(node.StartTime, node.EndTime, node.EndTime, point, point, point, System.Guid.Empty, node.CameraId, this.interpolator);
            this.parts.Parts.Add(part);
        }
        else
        {
            System.Windows.Point cameraPosition = this.GetCameraPosition(nodePlan, node.CameraId, nodePlan);
            TrajectoryPart part = new CameraTrajectoryPart(node.StartTime, node.EndTime, node.EndTime, cameraPosition, cameraPosition, cameraPosition, nodePlan.Id, node.CameraId, this.interpolator);
            this.parts.Parts.Add(part);
        }
    }

    /// <summary>
    /// Builds the parts for a group with at least one neighbour. Entry and exit points are pulled
    /// toward the neighbours' positions, unknown sides are mirrored from the known side, and the
    /// parts go in time order: an inbound transit if the plan changed, the camera part or parts,
    /// then an outbound transit. Neighbour positions are looked up in the current group's plan.
    /// </summary>
    private void AddNode(SampleGroup previous, SampleGroup current, SampleGroup next)
    {
        Gardalor.Config.Plan nodePlan = this.GetNodePlan(current);
        System.Guid id = System.Guid.Empty;
        if (nodePlan != null)
        {
            id = nodePlan.Id;
        }

        // With a null nodePlan this returns (0,0); otherwise it is the camera's own coordinates,
        // or those of the plan's link to itself.
        System.Windows.Point cameraPosition = this.GetCameraPosition(nodePlan, current.CameraId, nodePlan);
        Gardalor.Config.Plan nextPlan = this.GetNodePlan(next);
        Gardalor.Config.Plan previousPlan = this.GetNodePlan(previous);
        System.DateTime startTime = current.StartTime;
        System.DateTime endTime = current.EndTime;
        System.DateTime middleTime = current.MiddleTime;
        System.Windows.Point previousPosition = cameraPosition;
        System.Windows.Point nextPosition = cameraPosition;
        // These defaults stand when there is no previous or next group.
        System.DateTime previousTime = startTime;
        System.DateTime nextMiddleTime = startTime;
        System.DateTime nextStartTime = startTime;
        if (previous != null)
        {
            previousPosition = this.GetCameraPosition(nodePlan, previous.CameraId, previousPlan);
            // On the same plan the reference time is the previous group's middle time; across
            // plans it is the middle of the gap. For example, a gap from 10:00:00 to 10:00:04
            // gives 10:00:02.
            previousTime = ((previousPlan == nodePlan) ? previous.MiddleTime : GetEntryTime(previous, current));
        }
        else
        {
            // Making the plans equal here means a first group is handled like one with a same-plan
            // neighbour.
            previousPlan = nodePlan;
        }
        if (next != null)
        {
            nextPosition = this.GetCameraPosition(nodePlan, next.CameraId, nextPlan);
            if (nextPlan == nodePlan)
            {
                nextStartTime = next.StartTime;
                nextMiddleTime = next.MiddleTime;
            }
            else
            {
                // The exit time is the same gap midpoint that the next group gets from
                // GetEntryTime, so the two transits meet there.
                nextStartTime = GetExitTime(current, next);
                nextMiddleTime = nextStartTime;
            }
        }
        else
        {
            nextPlan = nodePlan;
        }
        // The camera position is paired with the middle time and the previous position with the
        // previous time, and the interpolator is queried at the group's start.
        System.Windows.Point entryPoint = (previous == null) ? cameraPosition : this.interpolator.Interpolate(cameraPosition, previousPosition, middleTime, previousTime, startTime);
        System.Windows.Point exitPoint = (next == null) ? cameraPosition : this.interpolator.Interpolate(cameraPosition, nextPosition, middleTime, nextMiddleTime, endTime);
        // Any negative coordinate counts as unknown, including the MinValue marker from
        // GetCameraPosition.
        bool nextUnknown = nextPosition.X < 0.0 || nextPosition.Y < 0.0;
        bool previousUnknown = previousPosition.X < 0.0 || previousPosition.Y < 0.0;
        // With both sides unknown, every point collapses onto the camera. The two checks below
        // then copy camera positions, so nothing changes.
        if (nextUnknown && previousUnknown)
        {
            nextPosition = cameraPosition;
            exitPoint = cameraPosition;
            previousPosition = cameraPosition;
            entryPoint = cameraPosition;
        }
        // With only one side unknown, that side reuses the known side's point, so the part neither
        // enters nor leaves toward an unknown position.
        if (nextUnknown)
        {
            nextPosition = entryPoint;
            exitPoint = entryPoint;
        }
        if (previousUnknown)
        {
            previousPosition = exitPoint;
            entryPoint = exitPoint;
        }
        // A same-plan transition already came from the previous group's outbound transit. Only a
        // change between two known plans adds this inbound one, starting at the gap midpoint where
        // that outbound transit ends.
        if (previous != null && previousPlan != nodePlan && nodePlan != null && previousPlan != null)
        {
            TrajectoryPart transitIn = new TransitSegment(previousTime, startTime, previousPosition, entryPoint, nodePlan.Id, this.interpolator);
            this.parts.Parts.Add(transitIn);
        }
        // If the next group lies on no plan, the camera span is split at the middle time into an
        // approach part and a stay part. If the previous plan is null, one stationary part is
        // built at the camera.
        if (nextPlan != null && previousPlan != null)
        {
            TrajectoryPart cameraPart = new CameraTrajectoryPart(startTime, endTime, middleTime, entryPoint, exitPoint, cameraPosition, id, current.CameraId, this.interpolator);
            this.parts.Parts.Add(cameraPart);
        }
        else if (previousPlan != null)
        {
            TrajectoryPart approachPart = new CameraTrajectoryPart(startTime, middleTime, middleTime, entryPoint, cameraPosition, cameraPosition, id, current.CameraId, this.interpolator);
            TrajectoryPart stayPart = new CameraTrajectoryPart(middleTime, endTime, middleTime, cameraPosition, cameraPosition, cameraPosition, id, current.CameraId, this.interpolator);
            this.parts.Parts.Add(approachPart);
            this.parts.Parts.Add(stayPart);
        }
        else
        {
            TrajectoryPart cameraPart = new CameraTrajectoryPart(startTime, endTime, middleTime, cameraPosition, cameraPosition, cameraPosition, id, current.CameraId, this.interpolator);
            this.parts.Parts.Add(cameraPart);
        }
        if (next != null)
        {
            // The transit end is taken toward the next position at the time the next span begins.
            System.Windows.Point transitEnd = this.interpolator.Interpolate(cameraPosition, nextPosition, middleTime, nextMiddleTime, nextStartTime);
            TrajectoryPart transitOut;
            if (nextPlan != null)
            {
                // The current plan's id is used, which is Guid.Empty when the current camera is on
                // no plan.
                transitOut = new TransitSegment(endTime, nextStartTime, exitPoint, transitEnd, id, this.interpolator);
            }
            else
            {
                transitOut = new TransitSegment(endTime, nextStartTime, exitPoint, transitEnd, System.Guid.Empty, this.interpolator);
            }

            this.parts.Parts.Add(transitOut);
        }
    }

    /// <summary>
    /// Returns the midpoint of the gap between the end of a and the start of b.
    /// </summary>
    private static System.DateTime GetExitTime(SampleGroup a, SampleGroup b)
    {
        return a.EndTime + System.TimeSpan.FromMilliseconds((b.StartTime - a.EndTime).TotalMilliseconds / 2.0);
    }

    /// <summary>
    /// Returns the same gap midpoint, measured back from b's start.
    /// </summary>
    private static System.DateTime GetEntryTime(SampleGroup a, SampleGroup b)
    {
        return b.StartTime - System.TimeSpan.FromMilliseconds((b.StartTime - a.EndTime).TotalMilliseconds / 2.0);
    }

    /// <summary>
    /// Returns the first coordinate link from plan that targets otherPlan, or null if either plan
    /// or either link list is null.
    /// </summary>
    private Gardalor.Config.PlansCoordLink GetPlanLink(Gardalor.Config.Plan plan, Gardalor.Config.Plan otherPlan)
    {
        if (plan == null || plan.coord_links == null || otherPlan == null || otherPlan.coord_links == null)
        {
            return null;
        }
        foreach (Gardalor.Config.PlansCoordLink plansCoordLink in plan.coord_links)
        {
            if (plansCoordLink.target_plan == otherPlan.Id)
            {
                return plansCoordLink;
            }
        }
        return null;
    }

    /// <summary>
    /// The collection is replaced before any early return, so after one rebuild GetPositionAt finds
    /// an empty collection rather than null. No groups or no plans give no parts.
    /// </summary>
    private void BuildParts(System.Collections.Generic.List<SampleGroup> groups)
    {
        this.parts = new TrajectoryPartCollection();
        if (groups.Count == 0)
        {
            return;
        }
        if (!this.HasPlans())
        {
            return;
        }
        for (int count = groups.Count, i = 0; i < count; i++)
        {
            SampleGroup current = groups[i];
            SampleGroup previous = null;
            if (i > 0)
            {
                previous = groups[i - 1];
            }
            SampleGroup next = null;
            if (i < count - 1)
            {
                next = groups[i + 1];
            }
            if (previous == null && next == null)
            {
                this.AddSingleNode(current);
            }
            else
            {
                this.AddNode(previous, current, next);
            }
        }
    }

    /// <summary>
    /// The path is built from this.parts, so BuildParts must come before BuildPath.
    /// </summary>
    private void Rebuild()
    {
        System.Collections.Generic.List<SampleGroup> groups = this.GroupByCamera(this.samples);
        this.BuildParts(groups);
        this.BuildPath();
    }

    private ITrajectoryInterpolator CreateInterpolator()
    {
        if (this.smoothed)
        {
            return new SmoothInterpolator();
        }
        return new LinearInterpolator();
    }

    /// <summary>
    /// Walks the parts in order, merging each run with the same plan id into one segment. At a plan
    /// change it closes the segment with the last end point and opens a new one at the part's start
    /// point. For example, parts on plans P, P, Q give a P segment from the first start to the
    /// second end, then a Q segment from there to the third end.
    /// </summary>
    private void BuildPath()
    {
        this.path = new TrajectoryPath();
        // Parts must be built first.
        if (this.parts.Parts.Count == 0)
        {
            return;
        }
        System.Guid planId = this.parts.Parts[0].PlanId;
        System.DateTime segmentStart = this.parts.Parts[0].StartTime;
        System.DateTime segmentEnd = segmentStart;
        System.Collections.Generic.List<System.Windows.Point> segmentPoints = new System.Collections.Generic.List<System.Windows.Point>();
        System.Windows.Point lastEnd = new System.Windows.Point(0.0, 0.0);
        System.Windows.Point origin = new System.Windows.Point(0.0, 0.0);
        for (int i = 0; i < this.parts.Parts.Count; i++)
        {
            TrajectoryPart part = this.parts.Parts[i];
            System.Collections.Generic.List<TrajectoryPoint> points = part.GetWaypoints();
            if (part.PlanId == planId)
            {
                foreach (TrajectoryPoint waypoint in points)
                {
                    // Only repeats of the immediately preceding point are skipped.
                    if (segmentPoints.Count == 0 || (segmentPoints.Count > 0 && segmentPoints[segmentPoints.Count - 1] != waypoint.Position))
                    {
                        segmentPoints.Add(waypoint.Position);
                    }
                }

                segmentEnd = part.EndTime;
                lastEnd = part.EndPoint;
            }
            else
            {
                // A last end point exactly at (0,0) is treated as absent and is not appended.
                if (lastEnd != origin)
                {
                    segmentPoints.Add(lastEnd);
                }
                this.path.AddSegment(planId, segmentPoints, segmentStart, segmentEnd);
                // Adjacent segments share their boundary time.
                segmentStart = segmentEnd;
                segmentPoints.Clear();
                segmentPoints.Add(part.StartPoint);
                foreach (TrajectoryPoint waypoint in points)
                {
                    segmentPoints.Add(waypoint.Position);
                }
                segmentEnd = part.EndTime;
                planId = part.PlanId;
            }
        }
        this.path.AddSegment(planId, segmentPoints, segmentStart, segmentEnd);
    }

    /// <summary>
    /// Returns "NULL" before the first rebuild.
    /// </summary>
    public string Describe()
    {
        if (this.parts != null)
        {
            return this.parts.Describe();
        }
        return "NULL";
    }
}
