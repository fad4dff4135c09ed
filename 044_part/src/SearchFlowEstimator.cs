/*
 * Runs the block-matching search with inputNext as the current frame, on points spread along the
 * configured segment, and reduces each flow vector to one value per point via
 * GeometryMath.ProjectFlows; points and threshold are fixed at construction.
 */
using Gardalor;
using Gardalor.Analysis;

public class SearchFlowEstimator : TrackProcessor
{
    private System.Windows.Point[] _points;
    private double _backgroundThreshold;

    public SearchFlowEstimator(SearchFlowSettings settings)
    {
        _backgroundThreshold = settings.BackgroundThreshold;
        _points = GeometryMath.SplitLine(settings.Point_1, settings.Point_2, settings.NumPoints);
    }

    public override double[] ComputeSearchFlow(FlowParameters t, ImageData inputPrev, ImageData inputNext, BackgroundImage backgrounds)
    {
        FlowVector[] flows = OpticalFlowSearch.FindFlowVectors(inputNext, inputPrev, _points, 0, backgrounds, _backgroundThreshold);
        double[] result = GeometryMath.ProjectFlows(flows, _points);
        return result;
    }
}
