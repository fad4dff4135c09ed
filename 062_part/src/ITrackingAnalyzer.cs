/*
 * Contract for detecting and matching tracked objects through a mask processor, resetting that
 * processor's state and reporting an object height.
 */
using System.Collections.Generic;

public interface ITrackingAnalyzer
{
    List<TrackedObject> DetectObjects(IMaskProcessor processor, int width, int height);

    int MatchObject(IMaskProcessor processor, int x, int y, double threshold, out double score, List<Cluster> clusters);

    void ResetState(IMaskProcessor processor);

    double GetObjectHeight();
}
