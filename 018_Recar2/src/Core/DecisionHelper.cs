/*
 * Keeps a lock-guarded history of plate decisions per video channel and answers two questions
 * about a new decision. GetDecisionBlockedIsDuplicated checks whether a recent, unexpired decision
 * in the same channel group matches it. IsDecisionFrozen checks whether a matching decision sits
 * at roughly the same place in the frame. AddDecision first lowers the FrozenCounter of the
 * channel's earlier entries and zeroes it for entries that match, then prunes expired entries,
 * trims to the configured history length and stores the new entry. Matching goes through
 * KnownPlatesAlgorithm, and AddDecision and both lookups first copy the current
 * KnownPlateListEnabled parameter onto the known-plates wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.AppServices;
using Recar2.Algorithms;
using Recar2.ProcessUnit;
using Dalledor.Diagnostics.Logs;
using Dalledor.IPL.Primitives;
using Dalledor.Primitives;

namespace Recar2.Core
{
    internal sealed class DecisionHelper : IDecisionAggregator, IDisposable
    {
        #region DecisionData class

        /// <summary>
        /// Snapshot of one decision with the fields used for matching plus timing. An entry expires
        /// once ForgetTime has passed, unless its FrozenCounter is still positive.
        /// </summary>
        public sealed class DecisionData
        {
            #region public ADDITIONAL SERVICE members

            public DecisionData(IVideoChannel channel, Decision decision, DateTime timeStamp, DateTime forgetTime)
            {
                Verify.Argument.IsNotNull(decision, "decision");

                IsBlocked = decision.IsBlocked;
                Direction = decision.MovementDirection;
                Plate = decision.Plate;
                TimeStamp = timeStamp;
                Channel = channel;
                PlateBounds = decision.Plate.Bounds;
                ForgetTime = forgetTime;
            }

            public override string ToString()
            {
                return string.Format("{0}/{1}, {2:HH:mm:ss}-{3:HH:mm:ss}, frozenCounter: {4}{5}", 
                    Channel, Plate, TimeStamp, ForgetTime, FrozenCounter, 
                    IsBlocked ? ", blocked" : string.Empty);
            }

            #endregion public ADDITIONAL SERVICE members

            #region public DATA members

            public IVideoChannel Channel { get; private set; }
            public MovementDirection Direction { get; private set; }
            public Plate Plate { get; private set; }
            public DateTime ForgetTime { get; private set; }
            public DateTime TimeStamp { get; private set; }
            public Point[] PlateBounds { get; private set; }
            public bool IsBlocked { get; private set; }
            /// <summary>
            /// Set from AddDecision's argument and decremented each time a later decision arrives
            /// on the same channel. It is reset to 0 when a later decision matches, and it may go
            /// below zero. While it is positive, the entry survives past ForgetTime.
            /// </summary>
            public int FrozenCounter { get; set; }
            /// <summary>
            /// Written by GetDecisionBlockedIsDuplicated onto each stored entry that becomes the
            /// running best during a lookup.
            /// </summary>
            public double Similarity { get; set; }
            #endregion public DATA members
        }

        #endregion DecisionData class

        #region Nested type: EnabledKnownPlatesListProvider

        /// <summary>
        /// Wraps the injected provider so the list can be withheld at runtime: when Enabled is
        /// false, or when there is no provider, KnownPlates yields null.
        /// </summary>
        private sealed class EnabledKnownPlatesListProvider : IKnownPlatesListProvider
        {
            #region INFRASTRUCTURE members services

            private readonly IKnownPlatesListProvider _provider;

            public bool Enabled { get; set; }

            #endregion INFRASTRUCTURE members services
            #region public ADDITIONAL SERVICE members

            public EnabledKnownPlatesListProvider(IKnownPlatesListProvider provider)
            {
                _provider = provider;
            }

            #endregion public ADDITIONAL SERVICE members
            #region IKnownPlatesListProvider members

            public IReadOnlyList<KnownPlate> KnownPlates
            {
                get
                {
                    if (!Enabled)
                    {
                        return null;
                    }

                    return _provider?.KnownPlates;
                }
            }

            #endregion IKnownPlatesListProvider members
        }

        #endregion Nested type: EnabledKnownPlatesListProvider
        #region infrastructure MEMORY members
        /// <summary>
        /// Holds decisions in insertion order, and every access locks this list. ForgetDecisions
        /// trims from the front, so the oldest additions are dropped first.
        /// </summary>
        private readonly List<DecisionData> _decisions;
        private readonly EnabledKnownPlatesListProvider _knownPlatesListProvider;
        #endregion infrastructure MEMORY members
        #region public ADDITIONAL SERVICE members

        internal DecisionHelper(DecisionHelperConfiguration configuration, IKnownPlatesListProvider knownPlatesProvider = null)
        {
            Verify.Argument.IsNotNull(configuration, "configuration");

            ParametersProvider = configuration;

            // The wrapper, not the raw provider, goes to the factory, so later changes to Enabled
            // reach the list the algorithm reads without rebuilding it.
            _knownPlatesListProvider = new EnabledKnownPlatesListProvider(knownPlatesProvider);
            var algorithmFactory = new KnownPlatesAlgorithmFactory(
                configuration.KnownPlatesAlgorithmConfiguration, _knownPlatesListProvider);
            
            _knownPlatesListProvider.Enabled = ParametersProvider.Parameters.KnownPlateListEnabled;
            KnownPlatesAlgorithm = algorithmFactory.CreateAlgorithm();

            _decisions = new List<DecisionData>();
        }

        public void Dispose()
        {
            Reset();
        }

        /// <summary>
        /// keep sets how long the entry stays matchable, because ForgetTime is decision.TimeStamp +
        /// keep. For example, 10:00:00 plus 30 s gives 10:00:30.
        /// </summary>
        public void AddDecision(IVideoChannel channel, Decision decision, TimeSpan keep, int frozenCounter)
        {
            Verify.Argument.IsNotNull(decision, "decision");

            var parameters = ParametersProvider.Parameters;

            _knownPlatesListProvider.Enabled = parameters.KnownPlateListEnabled;
            // A changed history length calls ForgetDecisions with DateTime.MaxValue. Any
            // ForgetTime before MaxValue counts as expired, so every entry whose FrozenCounter is
            // not positive is removed, and the rest are trimmed to the new length.
            if (parameters.DecisionHistoryLength != _lastDecisionHistoryLength)
            {
                ForgetDecisions(DateTime.MaxValue, parameters.DecisionHistoryLength);
                _lastDecisionHistoryLength = parameters.DecisionHistoryLength;
            }

            var timeStamp = decision.TimeStamp;
            var decisionData = new DecisionData(channel, decision, timeStamp, timeStamp + keep)
                {
                    FrozenCounter = frozenCounter
                };

            // Counters are adjusted before pruning, so entries that the new decision matches are
            // already at 0 and can be dropped in this same call once their ForgetTime is before
            // the new timestamp. The new entry is added after trimming, so the list can hold one
            // more than DecisionHistoryLength.
            CorrectFrozen(decisionData, parameters.IgnoreMovementDirection);
            ForgetDecisions(timeStamp, parameters.DecisionHistoryLength);

            lock (_decisions)
            {
                _decisions.Add(decisionData);
            }

            Tracing.Tracer?.Write(string.Format("Blocking queue: added {0}.", decisionData));
        }

        /// <summary>
        /// Starts at 1000, so the first AddDecision whose configured length differs purges the
        /// history as described above.
        /// </summary>
        private int _lastDecisionHistoryLength = 1000;

        public void Reset()
        {
            lock (_decisions)
            {
                _decisions.Clear();
            }
        }

        /// <summary>
        /// Returns the group entry with the highest similarity to the new decision, or null if none
        /// matches. Only entries whose ForgetTime is still ahead are considered, and blocked
        /// entries count only when considerBlocked is true. The probe built here is never stored.
        /// </summary>
        public DecisionData GetDecisionBlockedIsDuplicated(IVideoChannel channel, Decision decision, 
            bool considerBlocked)
        {
            Verify.Argument.IsNotNull(decision, "decision");

            var parameters = ParametersProvider.Parameters;

            _knownPlatesListProvider.Enabled = parameters.KnownPlateListEnabled;

            var time = decision.TimeStamp;
            var decisionData = new DecisionData(channel, decision, time, time);

            // Because the search starts at 0 and uses a strict comparison, a match scored 0 or NaN
            // is never chosen, and on equal scores the earlier entry in the list wins.
            var bestSimilarity = 0d;
            DecisionData bestDecision = null;
            var filteredByTime = GetGroupDecisions(decisionData)
                .Where(d =>
                    {
                        // Only entries whose ForgetTime is strictly after the new decision's time
                        // count; FrozenCounter plays no part here.
                        var actual = (considerBlocked || !d.IsBlocked) && d.ForgetTime > time;

                        return actual;
                    });
            foreach (var data in filteredByTime)
            {
                var similarityResult = AreDecisionsIdentical(data, decisionData, parameters.IgnoreMovementDirection);

                if (similarityResult.IsSimilarity && similarityResult.SimilarityValue > bestSimilarity)
                {
                    bestSimilarity = similarityResult.SimilarityValue;
                    bestDecision = data;
                    // Similarity is written onto the stored entry whenever it becomes the running
                    // best, so an entry that is later beaten keeps the score from this call.
                    bestDecision.Similarity = bestSimilarity;
                }
            }

            return bestDecision;
        }

        /// <summary>
        /// Returns true when any group entry still in the list, regardless of ForgetTime or
        /// IsBlocked, matches the plate and the bounding boxes overlap by more than
        /// minPlateZoneIntersection. A plate without bounds is never frozen.
        /// </summary>
        public bool IsDecisionFrozen(IVideoChannel channel, Decision decision, double minPlateZoneIntersection)
        {
            Verify.Argument.IsNotNull(decision, "decision");
            if (decision.Plate.Bounds == null || decision.Plate.Bounds.Length == 0)
            {
                return false;
            }

            var parameters = ParametersProvider.Parameters;

            _knownPlatesListProvider.Enabled = parameters.KnownPlateListEnabled;

            var time = decision.TimeStamp;
            var decisionData = new DecisionData(channel, decision, time, time);

            foreach (var data in GetGroupDecisions(decisionData))
            {
                var similarityResult = AreDecisionsIdentical(data, decisionData, parameters.IgnoreMovementDirection);

                if (similarityResult.IsSimilarity && IntersectFactor(decisionData.PlateBounds, data.PlateBounds) > minPlateZoneIntersection)
                {
                    return true;
                }
            }

            return false;
        }

        public KnownPlatesAlgorithm KnownPlatesAlgorithm { get; private set; }

        public IParametersProvider<DecisionHelperParameters> ParametersProvider { get; private set; }

        #endregion public ADDITIONAL SERVICE members

        #region private ADDITIONAL SERVICE members
        /// <summary>
        /// Runs before the new entry is stored, so it only touches earlier entries on the same
        /// channel, not the whole group. Each of those entries loses one from FrozenCounter, and
        /// the ones matching the new decision are then set to 0.
        /// </summary>
        private void CorrectFrozen(DecisionData decision, bool ignoreMovementDirection)
        {
            foreach (var data in GetChannelDecisions(decision))
            {
                data.FrozenCounter--;
                Tracing.Tracer?.Write(string.Format("Blocking queue: frozen {0}.", data));
            }

            foreach (var data in GetChannelDecisions(decision).Where(data => AreDecisionsIdentical(decision, data, ignoreMovementDirection).IsSimilarity).ToArray())
            {
                data.FrozenCounter = 0;
                Tracing.Tracer?.Write(string.Format("Blocking queue: frozen reset {0}.", data));
            }
        }

        /// <summary>
        /// Removes entries that IsForgot reports as expired at time, then drops the oldest so that
        /// at most decisionHistoryLength remain. For example, 1005 survivors with a limit of 1000
        /// lose the first 5.
        /// </summary>
        private void ForgetDecisions(DateTime time, int decisionHistoryLength)
        {
            lock (_decisions)
            {
                _decisions.RemoveAll(d =>
                    {
                        var forgot = IsForgot(d, time);

                        if (forgot)
                            Tracing.Tracer?.Write(string.Format("Blocking queue: forgotten {0}. Now: {1:HH:mm:ss.ff}.", d, time));
                        return forgot;
                    });

                if (_decisions.Count > decisionHistoryLength)
                {
                    _decisions.RemoveRange(0, _decisions.Count - decisionHistoryLength);
                }

                foreach (var decisionData in _decisions)
                    Tracing.Tracer?.Write(string.Format("Blocking queue: left {0}.", decisionData));
            }
        }

        /// <summary>
        /// An entry is expired when its ForgetTime is strictly before now and its FrozenCounter is
        /// at or below 0.
        /// </summary>
        private static bool IsForgot(DecisionData decision, DateTime now)
        {
            return decision.ForgetTime < now && !(decision.FrozenCounter > 0);
        }

        /// <summary>
        /// Without a Group, only entries from the same channel instance are returned; otherwise all
        /// entries whose channel shares the same Group instance are returned. Both cases compare by
        /// reference and return an array copy, so callers iterate outside the lock.
        /// </summary>
        private DecisionData[] GetGroupDecisions(DecisionData decisionData)
        {
            var channel = decisionData.Channel;
            lock (_decisions)
            {
                return channel.Group == null 
                    ? _decisions.Where(d => ReferenceEquals(d.Channel, channel)).ToArray() 
                    : _decisions.Where(d => ReferenceEquals(d.Channel.Group, channel.Group)).ToArray();
            }
        }

        private DecisionData[] GetChannelDecisions(DecisionData decisionData)
        {
            var channel = decisionData.Channel;
            lock (_decisions)
            {
                return _decisions.Where(d => ReferenceEquals(d.Channel, channel)).ToArray();
            }
        }

        /// <summary>
        /// Undefined on either side acts as a wildcard, so only two different defined directions
        /// count as a mismatch.
        /// </summary>
        private static bool DirectionsAreNotEqual(MovementDirection direction1, MovementDirection direction2)
        {
            return direction1 != MovementDirection.Undefined && direction2 != MovementDirection.Undefined &&
                   direction1 != direction2;
        }

        /// <summary>
        /// A direction mismatch (unless ignored) or a missing algorithm gives a non-match with NaN.
        /// Otherwise the algorithm's result is returned unchanged.
        /// </summary>
        private SimilarityResult AreDecisionsIdentical(DecisionData decision1, DecisionData decision2, 
                                                       bool ignoreMovementDirection)
        {
            if (!ignoreMovementDirection && DirectionsAreNotEqual(decision1.Direction, decision2.Direction))
                return new SimilarityResult(false, Double.NaN);
            if (KnownPlatesAlgorithm == null)
                return new SimilarityResult(false, Double.NaN);
            return KnownPlatesAlgorithm.GetSimilarity(decision1.Plate, decision2.Plate);
        }

        /// <summary>
        /// Measures how much the bounding rectangles of the two point sets overlap. Empty or null
        /// input gives 0.
        /// </summary>
        private static double IntersectFactor(Point[] region1, Point[] region2)
        {
            if (region1 == null || region2 == null || region1.Length == 0 || region2.Length == 0)
            {
                return 0;
            }

            var rect1 = region1.ToBoundedRectangle();
            var rect2 = region2.ToBoundedRectangle();
            var intersectRect = Rectangle.Intersect(rect1, rect2);
            double intersectArea = intersectRect.Width * intersectRect.Height;
            var intersectFactor1 = intersectArea / (rect1.Width * rect1.Height);
            var intersectFactor2 = intersectArea / (rect2.Width * rect2.Height);
            // The smaller ratio measures the overlap against the larger box. For example, a 10x10
            // box inside a 20x10 box overlaps by 100, giving 100/100 = 1 and 100/200 = 0.5, so the
            // result is 0.5.
            return Math.Min(intersectFactor1, intersectFactor2);
        }

        #endregion private ADDITIONAL SERVICE members
    }
}
