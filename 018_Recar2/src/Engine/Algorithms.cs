using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalledor.AppServices;
using Dalledor.IPL.Primitives;
using Dalledor.Primitives;
using Dalledor.Storage;
using Recar2.Algorithms.MemoryManagement;
using Recar2.Convenient;
using Recar2.Models;

// The recognition pipeline of the Recar2 algorithms library (Recar2.Algorithms) that the repository does not hold,
// written from its callers in 018 and 067: frames and their plate variants, decisions, the phases of the composite
// algorithm (motion detection, plate localization and reading, decision) and their factories.
namespace Recar2.Algorithms
{
    public static class PointArrayExtensions
    {
        /// <summary>The bounding rectangle of the points (as Plate.ToBoundedRectangle).</summary>
        public static Rectangle ToBoundedRectangle(this Point[] points) => Plate.ToBoundedRectangle(points);
    }

    /// <summary>Data that the channel attaches to a frame (the preset, the image shown).</summary>
    public interface IFrameMetadata
    {
        IFrameMetadata Clone();

        void CopyTo(IFrameMetadata metadata);
    }

    /// <summary>A frame as the decision phase sees it.</summary>
    public interface IFrameInfo
    {
        DateTime TimeStamp { get; }

        IFrameMetadata Metadata { get; }

        IReadOnlyList<PlateVariant> Variants { get; }

        DetectionResult Motion { get; }

        DetectionResult Vehicle { get; }
    }

    /// <summary>A frame's time, metadata, plate variants and detections; queue entries are reused through SetData.</summary>
    public sealed class FrameInfo : IFrameInfo
    {
        public FrameInfo()
        {
            Variants = PlateVariant.NoVariants;
        }

        public FrameInfo(DateTime timeStamp, PlateVariant[] variants, DetectionResult motion, DetectionResult vehicle, IFrameMetadata metadata)
        {
            TimeStamp = timeStamp;
            Variants = variants ?? PlateVariant.NoVariants;
            Motion = motion;
            Vehicle = vehicle;
            Metadata = metadata;
        }

        public DateTime TimeStamp { get; private set; }

        public IFrameMetadata Metadata { get; private set; }

        public IReadOnlyList<PlateVariant> Variants { get; private set; }

        public DetectionResult Motion { get; private set; }

        public DetectionResult Vehicle { get; private set; }

        public void SetData(DateTime timeStamp, IFrameMetadata metadata)
        {
            TimeStamp = timeStamp;
            Metadata = metadata;
            Variants = PlateVariant.NoVariants;
            Motion = Vehicle = DetectionResult.NotPresent;
        }

        /// <summary>Copies this frame into the target; with cloneMetadata the target gets its own copy of the metadata.</summary>
        public void CopyTo(FrameInfo target, bool cloneMetadata)
        {
            target.TimeStamp = TimeStamp;
            target.Variants = Variants;
            target.Motion = Motion;
            target.Vehicle = Vehicle;
            target.Metadata = cloneMetadata ? Metadata?.Clone() : Metadata;
        }

        public override string ToString() => $"{TimeStamp:HH:mm:ss.ff}, {Variants.Count} variants";
    }

    /// <summary>What takes frames at a limited rate.</summary>
    public interface IFrameLimited
    {
        bool IsStarted { get; }

        bool IsSuspended { get; }

        bool IsDisposed { get; }

        void ProcessVideoFrame(DateTime created, IFrameMetadata metadata);
    }

    /// <summary>A plate read on one frame, with how sure the reading is.</summary>
    public sealed class PlateVariant
    {
        public static readonly PlateVariant[] NoVariants = new PlateVariant[0];

        public PlateVariant(Plate plate, double confidence)
        {
            Plate = plate ?? throw new ArgumentNullException(nameof(plate));
            Confidence = confidence;
        }

        public Plate Plate { get; }

        public double Confidence { get; }

        public override string ToString() => $"{Plate} ({Confidence:0.00})";
    }

    /// <summary>The plate decided for a passage of a vehicle, with the frames it was read on.</summary>
    public sealed class Decision
    {
        public Decision(Plate plate, IFrameInfo[] frames, IFrameInfo bestFrame, MovementDirection movementDirection, double confidence)
        {
            Plate = plate ?? Plate.Undefined;
            Frames = frames ?? new IFrameInfo[0];
            BestFrame = bestFrame;
            MovementDirection = movementDirection;
            Confidence = confidence;
        }

        public Plate Plate { get; }

        public IFrameInfo[] Frames { get; }

        public IFrameInfo BestFrame { get; }

        public DateTime TimeStamp => BestFrame?.TimeStamp ?? (Frames.Length > 0 ? Frames[Frames.Length - 1].TimeStamp : DateTime.MinValue);

        public MovementDirection MovementDirection { get; }

        public double Confidence { get; }

        public bool IsBlocked { get; set; }

        public string BlockedReason { get; set; }

        /// <summary>This decision with another plate (the same plate read in other letters).</summary>
        public Decision Clone(Plate plate) =>
            new Decision(plate, Frames, BestFrame, MovementDirection, Confidence) { IsBlocked = IsBlocked, BlockedReason = BlockedReason };

        public string ToShortString() => $"{Plate.Number} [{Plate.Stencil}] {Confidence:0.00} {MovementDirection}";

        public override string ToString() => $"{ToShortString()}, {TimeStamp:HH:mm:ss.ff}{(IsBlocked ? ", blocked: " + BlockedReason : string.Empty)}";
    }

    /// <summary>The motion and vehicle detections of a frame.</summary>
    public sealed class DetectResult
    {
        public static readonly DetectResult NoResult = new DetectResult(DetectionResult.NotPresent, DetectionResult.NotPresent);

        public DetectResult(DetectionResult motion, DetectionResult vehicle)
        {
            Motion = motion;
            Vehicle = vehicle;
        }

        public DetectionResult Motion { get; }

        public DetectionResult Vehicle { get; }
    }

    /// <summary>Turns an outside motion signal (on/off) into detections with their start and end.</summary>
    public sealed class ExternalMotionAlg
    {
        private bool _last;

        public DetectionResult Detect(bool hasMotion)
        {
            var result = hasMotion
                ? (_last ? DetectionResult.Present : DetectionResult.Start)
                : (_last ? DetectionResult.End : DetectionResult.NotPresent);
            _last = hasMotion;
            return result;
        }
    }

    [Flags]
    public enum ProcessRfmUnitFlags
    {
        None = 0,
        DenormalizeToCyrillic = 1,
    }

    /// <summary>Whether plate zones are searched until the first good reading or all of them.</summary>
    public enum ZoneSearchMethod
    {
        FirstGood,
        ProcessAll,
    }

    /// <summary>Whether plate sizes are fractions of the frame or pixels.</summary>
    public enum PlateSizeMode
    {
        Relative,
        Pixel,
    }

    /// <summary>A plate size (and place) in the unit of its mode.</summary>
    public readonly struct PlateSize
    {
        public PlateSize(PlateSizeMode mode, RectangleD position)
        {
            Mode = mode;
            Position = position;
        }

        public PlateSizeMode Mode { get; }

        public RectangleD Position { get; }

        /// <summary>The size in pixels on a frame of the given size.</summary>
        public Size ToPixels(int frameWidth, int frameHeight) => Mode == PlateSizeMode.Pixel
            ? new Size((int)Position.Width, (int)Position.Height)
            : new Size((int)(Position.Width * frameWidth), (int)(Position.Height * frameHeight));
    }

    /// <summary>The plate models and their stencils that the recognition reads with.</summary>
    public interface IModelProvider
    {
        IEnumerable<ModelInfo> PlateModels { get; }
    }

    /// <summary>The weight of each stencil (plate type) in the choice between readings.</summary>
    public interface IStencilWeightsProvider
    {
        double GetWeight(string stencilId);
    }

    public interface IPhaseFactory<out T>
    {
        T CreatePhase(string requester);
    }

    /// <summary>Finds motion on a frame.</summary>
    public interface IMotionDetectionPhase
    {
        DetectionResult Detect(Matrix matrix);
    }

    /// <summary>Reads plates on a frame.</summary>
    public interface IRecognitionPhase
    {
        IReadOnlyCollection<PlateVariant> Recognize(Matrix matrix, ProcessingContext context);
    }

    /// <summary>Makes decisions from frames and their plate variants.</summary>
    public interface IDecisionPhase
    {
        IReadOnlyCollection<Decision> Process(Matrix matrix, IReadOnlyCollection<PlateVariant> variants, IntermediateAlgorithmData intermediateData = null);

        IReadOnlyCollection<Decision> ProcessFrame(IFrameInfo frame);

        void ClearBuffer();
    }

    /// <summary>
    /// Motion by frame difference: the share of pixels whose gray level changed by more than a step since the last
    /// frame; motion is present while that share lies between CoefMinThreshold and CoefMaxThreshold (above it the whole
    /// picture changed, as with light).
    /// </summary>
    public sealed class MotionDetectionAlg : IMotionDetectionPhase
    {
        private const int PixelStep = 25;
        private readonly IParametersProvider<MotionDetectionAlgParameters> _parameters;
        private byte[] _last;
        private bool _present;

        public MotionDetectionAlg(IParametersProvider<MotionDetectionAlgParameters> parameters)
        {
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
        }

        /// <summary>The share of changed pixels on the last frame.</summary>
        public double Level { get; private set; }

        public DetectionResult Detect(Matrix matrix)
        {
            if (matrix == null || matrix.IsEmpty)
                return DetectionResult.NotPresent;
            var data = matrix.Data;
            if (_last == null || _last.Length != data.Length)
            {
                _last = (byte[])data.Clone();
                Level = 0;
            }
            else
            {
                int changed = 0;
                for (int i = 0; i < data.Length; i++)
                    if (Math.Abs(data[i] - _last[i]) > PixelStep)
                        changed++;
                Array.Copy(data, _last, data.Length);
                Level = (double)changed / data.Length;
            }
            var p = _parameters.Parameters;
            bool present = Level >= p.CoefMinThreshold && Level <= p.CoefMaxThreshold;
            var result = present
                ? new DetectionResult(true, isStart: !_present)
                : new DetectionResult(false, isEnd: _present);
            _present = present;
            return result;
        }
    }

    /// <summary>
    /// The decision phase: collects the frames of a passage (from the start of motion) with their plate variants and,
    /// when the motion ends, the passage times out or enough frames are in, decides the plate read most often (the
    /// surest reading of it wins its frame); with no reading it may decide an unrecognized plate.
    /// </summary>
    public sealed class DecisionAlg : IDecisionPhase
    {
        private readonly List<IFrameInfo> _frames = new List<IFrameInfo>();
        private DateTime _lastMotion;

        public DecisionAlg(IParametersProvider<DecisionAlgParameters> parameters, KnownPlatesAlgorithm knownPlatesAlgorithm = null)
        {
            ParametersProvider = parameters ?? throw new ArgumentNullException(nameof(parameters));
            KnownPlatesAlgorithm = knownPlatesAlgorithm;
        }

        public IParametersProvider<DecisionAlgParameters> ParametersProvider { get; }

        public KnownPlatesAlgorithm KnownPlatesAlgorithm { get; }

        public IReadOnlyCollection<Decision> Process(Matrix matrix, IReadOnlyCollection<PlateVariant> variants, IntermediateAlgorithmData intermediateData = null)
        {
            var p = ParametersProvider.Parameters;
            var now = DateTime.Now;
            return (variants ?? PlateVariant.NoVariants)
                .Where(v => v.Confidence >= p.MinDecisionThreshold)
                .GroupBy(v => v.Plate.Number)
                .Select(g => g.OrderByDescending(v => v.Confidence).First())
                .Select(v => new Decision(v.Plate, new IFrameInfo[0], new FrameInfo(now, new[] { v }, DetectionResult.NotPresent, DetectionResult.NotPresent, null),
                    MovementDirection.Undefined, v.Confidence))
                .ToArray();
        }

        public IReadOnlyCollection<Decision> ProcessFrame(IFrameInfo frame)
        {
            if (frame == null)
                throw new ArgumentNullException(nameof(frame));
            var p = ParametersProvider.Parameters;
            if (frame.Motion.IsPresent)
                _lastMotion = frame.TimeStamp;
            bool inPassage = frame.Motion.IsPresent || frame.Variants.Count > 0;
            if (inPassage)
                _frames.Add(frame);
            bool ended = _frames.Count > 0 && (frame.Motion.IsEnd
                || frame.TimeStamp - _lastMotion > p.MotionTimeout
                || frame.TimeStamp - _frames[0].TimeStamp > p.DecisionTimeout
                || _frames.Count(f => f.Variants.Count > 0) >= p.MaxDecisionFrames);
            if (!ended)
                return new Decision[0];
            var decision = Decide(_frames.ToArray(), p);
            _frames.Clear();
            return decision == null ? new Decision[0] : new[] { decision };
        }

        public void ClearBuffer() => _frames.Clear();

        private Decision Decide(IFrameInfo[] frames, DecisionAlgParameters p)
        {
            var readings = frames
                .SelectMany(f => f.Variants.Where(v => v.Confidence >= p.MinDecisionThreshold
                    && v.Plate.Number.Count(c => c == '#' || c == '?') <= p.MaxAllowedUnrecognizedChars).Select(v => (Frame: f, Variant: v)))
                .ToArray();
            var best = readings
                .GroupBy(r => r.Variant.Plate.Number)
                .Where(g => g.Count() >= p.MinDecisionFrames)
                .OrderByDescending(g => g.Count())
                .ThenByDescending(g => g.Max(r => r.Variant.Confidence))
                .FirstOrDefault();
            if (best == null)
            {
                if (p.MakeUnrecogDecisionByMotion && frames.Length >= p.MinUnrecogDecisionFrames)
                    return new Decision(Plate.Undefined, frames, frames[Math.Min(p.FrameNumberFromDetectMotion, frames.Length - 1)], MovementDirection.Undefined, 0);
                return null;
            }
            var surest = best.OrderByDescending(r => r.Variant.Confidence).First();
            var path = best.OrderBy(r => r.Frame.TimeStamp).Select(r => Plate.ToBoundedRectangle(r.Variant.Plate.Bounds)).ToArray();
            return new Decision(surest.Variant.Plate, frames, surest.Frame, GetDirection(path), surest.Variant.Confidence);
        }

        /// <summary>Down the frame (the plate's top grows) is TopDown, up the frame BottomUp; less than a plate height is not known.</summary>
        internal static MovementDirection GetDirection(Rectangle[] path)
        {
            if (path.Length < 2)
                return MovementDirection.Undefined;
            int shift = path[path.Length - 1].Y - path[0].Y;
            int height = Math.Max(1, path.Max(r => r.Height));
            if (Math.Abs(shift) < height)
                return MovementDirection.Undefined;
            return shift > 0 ? MovementDirection.TopDown : MovementDirection.BottomUp;
        }
    }

    public class DecisionPhaseFactory : IPhaseFactory<IDecisionPhase>
    {
        public DecisionPhaseFactory(IParametersProvider<DecisionAlgParameters> parametersProvider, FramesDictionary framesDictionary = null,
            KnownPlatesAlgorithm knownPlatesAlgorithm = null)
        {
            ParametersProvider = parametersProvider ?? throw new ArgumentNullException(nameof(parametersProvider));
            FramesDictionary = framesDictionary;
            KnownPlatesAlgorithm = knownPlatesAlgorithm;
        }

        public IParametersProvider<DecisionAlgParameters> ParametersProvider { get; }

        public FramesDictionary FramesDictionary { get; }

        public KnownPlatesAlgorithm KnownPlatesAlgorithm { get; }

        public virtual IDecisionPhase CreatePhase(string requester) => new DecisionAlg(ParametersProvider, KnownPlatesAlgorithm);
    }

    /// <summary>The phases of one composite algorithm.</summary>
    public sealed class CompositePhases
    {
        public IMotionDetectionPhase MotionDetectionPhase { get; set; }

        public IRecognitionPhase RecognitionPhase { get; set; }

        public IDecisionPhase DecisionPhase { get; set; }

        public ConvenientAlgorithm ConvenientAlgorithm { get; set; }
    }

    /// <summary>Creates the phases (motion, plate reading, decision) of composite algorithms from one configuration.</summary>
    public class PPAPhasesFactory
    {
        public PPAPhasesFactory(CompositeConfiguration configuration, IModelProvider modelProvider, IStencilWeightsProvider stencilWeightsProvider,
            FramesDictionary framesDictionary, KnownPlatesAlgorithm knownPlatesAlgorithm)
        {
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            ModelProvider = modelProvider ?? throw new ArgumentNullException(nameof(modelProvider));
            StencilWeightsProvider = stencilWeightsProvider;
            FramesDictionary = framesDictionary;
            KnownPlatesAlgorithm = knownPlatesAlgorithm;
        }

        public CompositeConfiguration Configuration { get; }

        public IModelProvider ModelProvider { get; }

        public IStencilWeightsProvider StencilWeightsProvider { get; }

        public FramesDictionary FramesDictionary { get; }

        public KnownPlatesAlgorithm KnownPlatesAlgorithm { get; }

        protected virtual IPhaseFactory<IDecisionPhase> CreateDecisionPhaseFactory() =>
            new DecisionPhaseFactory(Configuration.DecisionPhaseConfiguration, FramesDictionary, KnownPlatesAlgorithm);

        public CompositePhases CreatePhases(string requester) => new CompositePhases
        {
            MotionDetectionPhase = new MotionDetectionAlg(Configuration.MotionDetectionPhaseConfiguration),
            RecognitionPhase = new RecogStencilAlg(ModelProvider),
            DecisionPhase = CreateDecisionPhaseFactory().CreatePhase(requester),
            ConvenientAlgorithm = new ConvenientAlgorithm(Configuration.ConvenientAlgorithmConfiguration),
        };
    }

    public sealed class CompositeAlgorithmFactory
    {
        private readonly PPAPhasesFactory _phasesFactory;

        public CompositeAlgorithmFactory(PPAPhasesFactory phasesFactory)
        {
            _phasesFactory = phasesFactory ?? throw new ArgumentNullException(nameof(phasesFactory));
        }

        public CompositeAlgorithm CreateAlgorithm(string requester) =>
            new CompositeAlgorithm(_phasesFactory.CreatePhases(requester), _phasesFactory.Configuration.CompositeAlgorithmConfiguration, requester);
    }

    /// <summary>The recognition of one channel: motion, then plate reading in the capture area, then decisions.</summary>
    public sealed class CompositeAlgorithm : IDisposable
    {
        private readonly IParametersProvider<CompositeAlgorithmParameters> _parameters;
        private readonly string _requester;

        public CompositeAlgorithm(CompositePhases phases, IParametersProvider<CompositeAlgorithmParameters> parameters, string requester)
        {
            PhasesProvider = phases ?? throw new ArgumentNullException(nameof(phases));
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            _requester = requester;
        }

        public CompositePhases PhasesProvider { get; }

        public DetectResult Detect(Matrix matrix) =>
            new DetectResult(PhasesProvider.MotionDetectionPhase.Detect(matrix), DetectionResult.NotPresent);

        public IReadOnlyCollection<PlateVariant> Recognize(Matrix matrix, CancellationToken cancellationToken, IntermediateAlgorithmData intermediateData)
        {
            var context = new ProcessingContext(_requester, _parameters.Parameters.ProcessingStrategy, cancellationToken) { IntermediateData = intermediateData };
            var area = PhasesProvider.ConvenientAlgorithm.Crop(matrix, context);
            return PhasesProvider.RecognitionPhase.Recognize(area.Matrix, context)
                .Select(v => new PlateVariant(new Plate(v.Plate.Number, v.Plate.Stencil, area.GetOriginal(Plate.ToBoundedRectangle(v.Plate.Bounds)).ToPoints()), v.Confidence))
                .ToArray();
        }

        public IReadOnlyCollection<Decision> MakeDecisions(Matrix matrix, IReadOnlyCollection<PlateVariant> variants, IntermediateAlgorithmData intermediateData) =>
            PhasesProvider.DecisionPhase.Process(matrix, variants, intermediateData);

        public IEnumerable<Decision> MakeDecisions(IFrameInfo frame) => PhasesProvider.DecisionPhase.ProcessFrame(frame);

        public void Dispose() => PhasesProvider.DecisionPhase.ClearBuffer();
    }
}

namespace Recar2.Algorithms.MemoryManagement
{
    /// <summary>Frames kept for the decisions that still refer to them, by time.</summary>
    public sealed class FramesDictionary
    {
        private readonly Dictionary<DateTime, IFrameInfo> _frames = new Dictionary<DateTime, IFrameInfo>();

        public void Add(IFrameInfo frame)
        {
            lock (_frames)
                _frames[frame.TimeStamp] = frame;
        }

        public IFrameInfo TryGet(DateTime timeStamp)
        {
            lock (_frames)
                return _frames.TryGetValue(timeStamp, out var frame) ? frame : null;
        }

        public void RemoveOlderThan(DateTime timeStamp)
        {
            lock (_frames)
                foreach (var key in _frames.Keys.Where(k => k < timeStamp).ToArray())
                    _frames.Remove(key);
        }
    }
}
