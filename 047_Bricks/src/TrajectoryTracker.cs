/*
 * Links per-frame detections into trajectories. When no nodes arrive, Update finishes every
 * trajectory. When no trajectory is in Begin or Middle status, it starts one trajectory per node.
 * Otherwise it matches the last points of the active trajectories to the new nodes through
 * AssignmentUtils.MatchPoints, then filters, extends, creates and finishes trajectories in a fixed
 * order. The map holds, for the i-th active trajectory, the index of its node or a negative value,
 * and the gating steps set rejected entries to -1. Finished trajectories stay in the list until
 * RemoveFinished takes them out.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Analysis.Bricks.Algorithms.Trajectory;

public class TrajectoryTracker
{
    private long counter;
    private List<Trajectory> trcs;
    protected TrackerSettings Settings;
    public TrajectoryTracker(TrackerSettings settings)
    {
        Settings = settings;
    }

    public ReadOnlyCollection<Trajectory> Trajectories
    {
        get
        {
            if (trcs == null)
                trcs = new List<Trajectory>();
            return trcs.AsReadOnly();
        }
    }

    public void Update(List<TrajectoryNode> nodes)
    {
        if (nodes == null || nodes.Count == 0)
            EndTargets();
        else
        {
            List<Trajectory> ended = FindEndedTrace();
            if (ended == null || ended.Count == 0)
                CreateTraceOnBegin(nodes);
            else
            {
                List<Point> pts = TrajectoryNode.GetPositions(nodes);
                // The gating steps must run before AddTrace because they compare against the last
                // node before the new one is appended. CreateTrace runs after AddTrace and adds
                // its trajectories to ended, so EndMark leaves them open.
                int[] map = AssignmentUtils.MatchPoints(Trajectory.GetPositions(ended).ToArray(), pts.ToArray()); 
                CourseVector(nodes, ended, map);
                NearPoint(nodes, ended, map);
                AddTrace(nodes, map, ended);
                CreateTrace(nodes, map, ended);
                EndMark(ended);
            }

        }
    }

    public List<Trajectory> RemoveFinished()
    {
        List<Trajectory> finished = new List<Trajectory>();
        // Reading Trajectories first creates trcs when it is null, and walking backwards keeps
        // RemoveAt from shifting items not yet visited.
        for (int i = Trajectories.Count - 1; i >= 0; i--)
            if (trcs[i].Status == Status.Finish)
            {
                finished.Add(trcs[i]);
                trcs.RemoveAt(i);
            }
        return finished;
    }
    private void CreateTraceOnBegin(IReadOnlyList<TrajectoryNode> nodes)
    {
        // Replaces the list, so finished trajectories not yet taken by RemoveFinished are dropped.
        // The counter keeps rising, so numbers are not reused within this tracker.
        trcs = new List<Trajectory>();
        for (int i = 0, max = nodes.Count; i < max; i++)
        {
            Trajectory trajectory = new Trajectory(Settings.Options);
            TrajectoryNode node = nodes[i];
            node.Status = Status.Begin;
            trajectory.AddNode(node);
            trajectory.Number = counter;
            counter++;
            trcs.Add(trajectory);
        }
    }

    private void EndTargets()
    {
        for (int i = 0, max = Trajectories.Count; i < max; i++)
            Trajectories[i].Finish();
    }
    private List<Trajectory> FindEndedTrace()
    {
        List<Trajectory> result = new List<Trajectory>();
        int count = Trajectories.Count;
        if (count <= 0) return result;
        for (int i = 0; i < count; i++)
        {
            Status status = trcs[i].Status;
            // Collects the trajectories still in Begin or Middle status; only these take part in
            // matching.
            if (status == Status.Begin || status == Status.Middle)
                result.Add(trcs[i]);
        }
        return result;
    }
    private void EndMark(ICollection<Trajectory> ended)
    {
        for (int i = 0, max = trcs.Count; i < max; i++)
            if (!ended.Contains(trcs[i]))
                trcs[i].Finish();
    }
    private void CreateTrace(IReadOnlyList<TrajectoryNode> nodes, int[] map, ICollection<Trajectory> ended)
    {
        for (int i = 0, max = nodes.Count; i < max; i++)
            if (!map.Contains(i))
            {
                TrajectoryNode node = nodes[i];
                node.Status = Status.Begin;
                Trajectory trajectory = new Trajectory(Settings.Options);
                trajectory.AddNode(node);
                trajectory.Number = counter;
                counter++;
                trcs.Add(trajectory);
                ended.Add(trajectory);
            }
    }
    private static void AddTrace(IReadOnlyList<TrajectoryNode> nodes, IReadOnlyList<int> map, IReadOnlyList<Trajectory> trcs)
    {
        for (int i = 0, max = map.Count; i < max; i++)
        {
            // A negative entry finishes that trajectory, so a rejected match ends the old path
            // while CreateTrace starts a new one from the node.
            if (map[i] < 0)
                trcs[i].Finish();
            else
            {
                TrajectoryNode node = nodes[map[i]];
                node.Status = Status.Middle;
                trcs[i].AddNode(node);
            }
        }
    }
    private void NearPoint(IReadOnlyList<TrajectoryNode> nodes, IReadOnlyList<Trajectory> ended, IList<int> map)
    {
        if (ended == null || ended.Count == 0)
            return;
        for (int i = 0, max = ended.Count; i < max; i++)
            if (map[i] >= 0)
            {
                Point prev = ended[i].Nodes.Last().Position;
                // Rejects matches at or beyond NearPoint. With NearPoint 5, a step of (3, 4) has
                // length 5 and is dropped.
                if ((nodes[map[i]].Position - prev).Length >= Settings.NearPoint)
                    map[i] = -1;
            }
    }

    private void CourseVector(IReadOnlyList<TrajectoryNode> nodes, IReadOnlyList<Trajectory> ended, IList<int> map)
    {
        if (ended == null || ended.Count == 0)
            return;
        for (int i = 0, max = ended.Count; i < max; i++)
            if (map[i] >= 0)
            {
                Vector direction = ended[i].GetLastDirection();
                // Trajectories with fewer than two nodes have a zero direction and skip this
                // check.
                if (direction.Length != 0)
                {
                    Point prev = ended[i].Nodes.Last().Position;
                    Vector v = nodes[map[i]].Position - prev;
                    // Vector * Vector is the dot product. A step at right angles or backwards that
                    // is also longer than MaxStepLength is rejected, for example direction (1, 0),
                    // step (-3, 0) and a limit of 2.
                    if (direction*v <= 0 && v.Length > Settings.MaxStepLength)
                        map[i] = -1;
                }
            }
    }
}
