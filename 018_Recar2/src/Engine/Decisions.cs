using System;
using System.Collections.Generic;
using System.Linq;
using Recar2.Algorithms;
using Recar2.Core;
using Recar2.ProcessUnit;

// The decision pipeline of the Recar2 kernel (Recar2.ProcessUnit, Recar2.DecisionBlocker) that the repository does
// not hold, written from its callers in 018 (ProcessUnit, ProcessUnitCalc, DecisionHelper): the event of a decision,
// where decisions are kept, and the rules that block a decision (a repeat of the same plate, a plate standing still,
// a blocked direction) from the process unit's parameters.
namespace Recar2.ProcessUnit
{
    public sealed class DecisionEventArgs : EventArgs
    {
        public DecisionEventArgs(Decision decision)
        {
            Decision = decision ?? throw new ArgumentNullException(nameof(decision));
        }

        public Decision Decision { get; }
    }

    /// <summary>Keeps decisions for the blocking rules that look back at them.</summary>
    public interface IDecisionAggregator
    {
        void AddDecision(IVideoChannel channel, Decision decision, TimeSpan keep, int frozenCounter);
    }

    /// <summary>A rule that may block a decision, saying why.</summary>
    public interface IDecisionBlocker
    {
        bool ShouldBlock(Decision decision, out string reason);
    }

    public sealed class CompositeDecisionAggregator : IDecisionAggregator
    {
        private readonly IDecisionAggregator[] _aggregators;

        public CompositeDecisionAggregator(IDecisionAggregator[] aggregators)
        {
            _aggregators = aggregators ?? throw new ArgumentNullException(nameof(aggregators));
        }

        public void AddDecision(IVideoChannel channel, Decision decision, TimeSpan keep, int frozenCounter)
        {
            foreach (var aggregator in _aggregators)
                aggregator.AddDecision(channel, decision, keep, frozenCounter);
        }
    }
}

namespace Recar2.DecisionBlocker
{
    /// <summary>Blocks when any of its blockers does; the first reason is given.</summary>
    public sealed class CompositeDecisionBlocker : IDecisionBlocker
    {
        private readonly IDecisionBlocker[] _blockers;

        public CompositeDecisionBlocker(IDecisionBlocker[] blockers)
        {
            _blockers = blockers ?? throw new ArgumentNullException(nameof(blockers));
        }

        public bool ShouldBlock(Decision decision, out string reason)
        {
            foreach (var blocker in _blockers)
                if (blocker.ShouldBlock(decision, out reason))
                    return true;
            reason = null;
            return false;
        }
    }

    /// <summary>With BlockByPrevDecisionMode.First, a plate like one decided on the channel (or its group) and not yet forgotten is blocked.</summary>
    internal sealed class DuplicateDecisionBlocker : IDecisionBlocker
    {
        private readonly ProcessUnitConfiguration _configuration;
        private readonly DecisionHelper _helper;
        private readonly IVideoChannel _channel;

        public DuplicateDecisionBlocker(ProcessUnitConfiguration configuration, DecisionHelper helper, IVideoChannel channel)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _helper = helper ?? throw new ArgumentNullException(nameof(helper));
            _channel = channel;
        }

        public bool ShouldBlock(Decision decision, out string reason)
        {
            reason = null;
            if (_configuration.Parameters.BlockByPrevDecisionMode != BlockByPrevDecisionMode.First || decision.Plate.IsUndefined)
                return false;
            var previous = _helper.GetDecisionBlockedIsDuplicated(_channel, decision, considerBlocked: true);
            if (previous == null)
                return false;
            reason = $"duplicate of {previous.Plate.Number} ({previous.Similarity:0.00})";
            return true;
        }
    }

    /// <summary>When enabled, a plate that stands where the same plate was decided before (a parked car) is blocked.</summary>
    internal sealed class FrozenDecisionBlocker : IDecisionBlocker
    {
        private readonly ProcessUnitConfiguration _configuration;
        private readonly DecisionHelper _helper;
        private readonly IVideoChannel _channel;

        public FrozenDecisionBlocker(ProcessUnitConfiguration configuration, DecisionHelper helper, IVideoChannel channel)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _helper = helper ?? throw new ArgumentNullException(nameof(helper));
            _channel = channel;
        }

        public bool ShouldBlock(Decision decision, out string reason)
        {
            var p = _configuration.Parameters;
            reason = null;
            if (!p.FrozenBlockEnabled || decision.Plate.IsUndefined || !_helper.IsDecisionFrozen(_channel, decision, p.FrozenPlateZoneIntersection))
                return false;
            reason = "frozen";
            return true;
        }
    }

    /// <summary>Blocks the directions that the parameters block (BottomUp is up, TopDown is down).</summary>
    internal sealed class DirectionalDecisionBlocker : IDecisionBlocker
    {
        private readonly ProcessUnitConfiguration _configuration;

        public DirectionalDecisionBlocker(ProcessUnitConfiguration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public bool ShouldBlock(Decision decision, out string reason)
        {
            var p = _configuration.Parameters;
            var direction = decision.MovementDirection;
            bool block = direction == MovementDirection.BottomUp ? p.BlockUp
                : direction == MovementDirection.TopDown ? p.BlockDown
                : p.BlockUndefined;
            reason = block ? $"direction {direction}" : null;
            return block;
        }
    }
}

namespace Recar2.Convenient
{
    using Dalledor.AppServices;
    using Dalledor.IPL.Primitives;
    using Dalledor.Primitives;

    /// <summary>Cuts the capture area (the bounding box of the ROI) out of the frame for plate reading.</summary>
    public sealed class ConvenientAlgorithm
    {
        public ConvenientAlgorithm(IParametersProvider<ConvenientAlgorithmParameters> parameters)
        {
            ParametersProvider = parameters ?? throw new ArgumentNullException(nameof(parameters));
        }

        public IParametersProvider<ConvenientAlgorithmParameters> ParametersProvider { get; }

        public MatrixPack Crop(Matrix matrix, ProcessingContext context)
        {
            var p = ParametersProvider.Parameters;
            var area = p.IsProcessAllMatrixes ? new Rectangle(0, 0, matrix.Width, matrix.Height) : p.Roi.ToPixels(matrix.Width, matrix.Height);
            if (context != null)
            {
                context.MinPlateSize = p.RealPlateSize1.ToPixels(matrix.Width, matrix.Height);
                context.MaxPlateSize = p.RealPlateSize2.ToPixels(matrix.Width, matrix.Height);
            }
            if (area.X == 0 && area.Y == 0 && area.Width == matrix.Width && area.Height == matrix.Height)
                return new MatrixPack(matrix);
            var cropped = new Matrix(area.Width, area.Height);
            for (int y = 0; y < area.Height; y++)
                Array.Copy(matrix.Data, (area.Y + y) * matrix.Width + area.X, cropped.Data, y * area.Width, area.Width);
            return new MatrixPack(matrix, cropped, area, new Scale(1, 1));
        }
    }
}
