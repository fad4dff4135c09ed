/*
 * Runs the per-frame pipeline for one video channel: motion detection, plate recognition on frames
 * with motion, decision making, and filtering of those decisions through a blocker and an
 * aggregator. Process is the entry point. It picks the detector source from MotionDetectMethod and
 * keeps the last detection result between frames. It raises MotionChanged only when the motion
 * state flips, and records in Stage the furthest pipeline step reached. SetMotionState sets the
 * external motion flag that the external detector reads the next time detection runs.
 */
#region Using Directives

using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

using JetBrains.Annotations;

using Dalledor;
using Verify = Dalledor.Verify;

using Recar2.Shared;
using Recar2.ProcessUnit;
using Recar2.Algorithms;
using Dalledor.IPL.Collections;
using Dalledor.IPL.Primitives;
using Dalledor.Diagnostics.Logs;
using static Dalledor.Diagnostics.Logs.Tracing;

#endregion

namespace Recar2.Core
{
    /// <summary>Расчетный блок.</summary>
    internal sealed class ProcessUnitCalc : IDisposable
    {
        private readonly CompositeAlgorithm _algorithm;
        private bool _prevHasMotion;
        private readonly IDecisionBlocker _decisionBlocker;
        private readonly IDecisionAggregator _decisionAggregator;
        private bool _isFirstFrameWithMotion = true;
        private readonly IVideoChannel _videoChannel;
        private bool _externalHasMotion;
        private readonly ExternalMotionAlg _externalMotionAlg;
        /// <summary>
        /// Starts as a no-result value and then keeps the last detection result, which Process
        /// reuses on frames whose preset turns motion detection off.
        /// </summary>
        private DetectFrameResult _detectFrameResult = new DetectFrameResult(DetectResult.NoResult);

        /// <summary>
        /// Within this class it is changed only by AdvanceStageTo, which never lowers it, so it
        /// shows the furthest stage reached since it was last set from outside.
        /// </summary>
        public ProcessUnitStage Stage { get; set; } = ProcessUnitStage.Unknown;
        public TimeSpan DecisionKeepTimeout { get; set; }
        public int FrozenCounter { get; set; }
        public bool IsCopyImagesInMotionsFrames { get; set; }
        public MotionDetectMethod MotionDetectMethod { get; set; }

        /// <summary>Новое движение или назначение настроек.</summary>
        public event EventHandler<MotionDetectedEventArgs> MotionChanged;


        /// <summary>Новое расчетное окно</summary>
        public ProcessUnitCalc([NotNull] IVideoChannel videoChannel, [NotNull] CompositeAlgorithm algorithm,
                               [NotNull] IDecisionBlocker decisionBlocker, [NotNull] IDecisionAggregator decisionAggregator)
        {
            Verify.Argument.IsNotNull(videoChannel, nameof(videoChannel));
            Verify.Argument.IsNotNull(algorithm, nameof(algorithm));
            Verify.Argument.IsNotNull(decisionBlocker, nameof(decisionBlocker));
            Verify.Argument.IsNotNull(decisionAggregator, nameof(decisionAggregator));

            _videoChannel = videoChannel;
            _algorithm = algorithm;
            _decisionBlocker = decisionBlocker;
            _decisionAggregator = decisionAggregator;
            _externalMotionAlg = new ExternalMotionAlg();
        }

        public void Dispose()
        {
        }

        /// <summary>Расчет распознавания.</summary>
        public Decision[] Process([CanBeNull] Matrix matrix, [NotNull] FrameInfo frameInfo, out bool hasMotion,
                                  CancellationToken cancellation = default)
        {
            // A frame without FrameMetadata gets a null preset, and a null preset is treated as
            // motion detection turned on.
            FramePresets.Preset preset = GetPreset(frameInfo);

            AdvanceStageTo(ProcessUnitStage.NoMotion); //Нет движения

            if(preset == null || preset.IsMotionDetection)
            {
                // A failed detection returns no decisions and reports no motion, and the
                // MotionChanged check is skipped for this frame.
                _detectFrameResult = Detect(matrix);
                if (_detectFrameResult.IsFailed)
                {
                    hasMotion = false;
                    return Preallocated<Decision>.EmptyArray;
                }
            }

            hasMotion = _detectFrameResult.Result?.Motion.IsPresent == true;
            if (hasMotion)
            {
                AdvanceStageTo(ProcessUnitStage.Motion); //Движение
            }

            // Comparing with the previous frame makes MotionChanged fire once per transition.
            // Example: frames with motion no, yes, yes, no raise it twice.
            if (hasMotion != _prevHasMotion)
            {
                RaiseMotionChanged(matrix, hasMotion);
                _prevHasMotion = hasMotion;
            }

            PlateVariant[] variants = PlateVariant.NoVariants;
            if (hasMotion && matrix?.IsEmpty == false)
            {
                AdvanceStageTo(ProcessUnitStage.Locate); //зона константная известна

                // Recognition works on a clone, so the caller's matrix is not handed to the
                // recognizer.
                Matrix frameMatrix = matrix?.Clone();
                if (frameMatrix != null)
                {
                    variants = RecognizeByVariants(frameMatrix, cancellation).ToArray();
                    if (variants.Any())
                    {
                        AdvanceStageTo(ProcessUnitStage.Recognition); //все завершено, номер найден
                    }
                }
            }

            // The frame record used for decision making carries the recognized variants, the
            // latest motion and vehicle results, and a clone of the frame metadata. Without motion
            // the variant list is empty.
            FrameInfo info = new FrameInfo(frameInfo.TimeStamp, variants,
                                           _detectFrameResult.Result.Motion, _detectFrameResult.Result.Vehicle,
                                           frameInfo.Metadata?.Clone());

            Decision[] preDecisions = MakeDecision(info).ToArray();
            // FilterDecision is lazy, and ToArray runs it here, so the blocker and the aggregator
            // see each non-null decision once per call.
            Decision[] decisions = FilterDecision(preDecisions).ToArray();
            if(decisions.Any())
            {
                AdvanceStageTo(ProcessUnitStage.Decision);
            }

            if (_isFirstFrameWithMotion & hasMotion)
            {
                _isFirstFrameWithMotion = false;
            }

            return decisions;
        }

        private static FramePresets.Preset GetPreset(IFrameInfo frame)
        {
            if(frame.Metadata is FrameMetadata frameMetadata)
            {
                return frameMetadata.Preset;
            }
            return null;
        }

        /// <summary>Тестовое распознование без детекта и замера времени.</summary>
        [NotNull]
        [ItemNotNull]
        public IReadOnlyCollection<Decision> Recognize([NotNull] Matrix matrix, CancellationToken cancellationToken = default)
        {
            // Test path that calls the algorithm directly and makes decisions without motion
            // detection, stage tracking, blocking or aggregation.
            IReadOnlyCollection<PlateVariant> variants = _algorithm.Recognize(matrix, cancellationToken, null);
            return _algorithm.MakeDecisions(matrix, variants, null);
        }

        [NotNull]
        public IReadOnlyCollection<PlateVariant> RecognizeByVariants([NotNull] Matrix matrix, CancellationToken cancellationToken = default)
        {
            return _algorithm.Recognize(matrix, cancellationToken, null);
        }

        public void SetMotionState(bool state)
        {
            // Only DetectByExternal reads this flag, so it affects the result from the next
            // Process call that runs detection with an external-plugin method.
            _externalHasMotion = state;
        }

        private DetectFrameResult Detect([CanBeNull] Matrix matrix)
        {
            // The external trigger is tried first, and if it reports motion the algorithm is
            // skipped. Otherwise the algorithm result is used when it succeeds, with the external
            // result as the fallback. Example: with ExternalPlugin and no external motion,
            // DetectByAlgorithm fails, so the external no-motion result is returned.
            DetectFrameResult external = DetectByExternal();
            if(!external.IsFailed)
            {
                // Если внешний детектор вернул движение, то нет смысла проводить вычисленное детектирование
                if(external.Result.Motion.IsPresent)
                {
                    return external;
                }
            }

            DetectFrameResult algod = DetectByAlgorithm(matrix);
            if(!algod.IsFailed)
            {
                return algod;
            }

            return external;
        }

        private DetectFrameResult DetectByExternal()
        {
            // Runs only for the ExternalPlugin and VideoProcessingOrExternalPlugin methods. It
            // logs the start and end edges of the external trigger, and its result reports the
            // external motion state and never a vehicle.
            if(_externalMotionAlg is { } alg 
            && (MotionDetectMethod == MotionDetectMethod.ExternalPlugin 
            || MotionDetectMethod == MotionDetectMethod.VideoProcessingOrExternalPlugin))
            {
                DetectionResult component = alg.Detect(_externalHasMotion);
                if (component.IsStart)
                    Log.Debug($"{_videoChannel}: external motion trigger: Start.");
                if (component.IsEnd)
                    Log.Debug($"{_videoChannel}: external motion trigger: End.");
                return new DetectFrameResult(new DetectResult(component, DetectionResult.NotPresent));
            }
            return DetectFrameResult.Failed;
        }

        private DetectFrameResult DetectByAlgorithm(Matrix matrix)
        {
            if(MotionDetectMethod == MotionDetectMethod.External)
            {
                // With the External method, motion is reported as present on every frame, so
                // recognition runs on each non-empty frame.
                return new DetectFrameResult(new DetectResult(DetectionResult.Present, DetectionResult.NotPresent));
            }

            // The image detector is used only for VideoProcessing and
            // VideoProcessingOrExternalPlugin; any other method fails here.
            if(_algorithm is { } alg 
            && (MotionDetectMethod == MotionDetectMethod.VideoProcessing 
            || MotionDetectMethod == MotionDetectMethod.VideoProcessingOrExternalPlugin))
            {
                return new DetectFrameResult(alg.Detect(matrix));
            }

            return DetectFrameResult.Failed;
        }

        private void RaiseMotionChanged([CanBeNull] Matrix matrix, bool hasMotion)
        {
            MotionChanged?.Invoke(this, new MotionDetectedEventArgs(_videoChannel, matrix, hasMotion));
        }

        /// <summary>Любое достижение по системе распознавания гарантирует достижение предыдущих стадий.</summary>
        private void AdvanceStageTo(ProcessUnitStage stage)
        {
            // Relies on the enum order of ProcessUnitStage. A later call with an earlier stage is
            // ignored, so a Process call leaves Stage at its furthest step.
            if (Stage < stage)
                Stage = stage;
        }

        private MotionData ResetCarDetector(ProcessUnitStage stage, DateTime motionStart)
        {
            return null;
        }

        #region Decisioning

        private IEnumerable<Decision> MakeDecision(IFrameInfo frame)
        {
            // A null result from MakeDecisions becomes an empty array.
            return _algorithm?.MakeDecisions(frame) ?? Preallocated<Decision>.EmptyArray;
        }

        private IEnumerable<Decision> FilterDecision(IReadOnlyCollection<Decision> decisions)
        {
            // Null decisions are dropped. Blocked decisions are only marked with the blocker's
            // reason; they still go to the aggregator and are still returned.
            foreach (Decision decision in decisions.Where(d => d != null))
            {
                Tracer?.Write($"{_videoChannel}: pre decision: {decision.ToShortString()}, frames: {decision.Frames?.Length ?? 0}.");
                string reason;
                if(_decisionBlocker.ShouldBlock(decision, out reason))
                {
                    decision.IsBlocked = true;
                    decision.BlockedReason = reason;

                    Log.Info($"{_videoChannel}: blocked decision {decision.ToShortString()} ({reason}).");
                }

                // Each decision passed on is also handed to the aggregator, together with this
                // channel, the keep timeout and the frozen counter.
                _decisionAggregator.AddDecision(_videoChannel, decision, DecisionKeepTimeout, FrozenCounter);
                yield return decision;
            }
        }

        #endregion

        private static readonly ILog Log = LogManager.GetCurrentClassLog();
    }
}
