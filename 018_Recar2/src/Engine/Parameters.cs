using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalledor.AppServices;
using Dalledor.IPL.Primitives;
using Dalledor.Primitives;
using Dalledor.Setup.Settings;
using Dalledor.Storage;

// The parameters of the recognition phases (Recar2.Algorithms) that the repository does not hold, written from
// their callers in 018 and 067 (VideoChannelSettings, ConvenientAlgorithmSettings, ProcessUnitConfiguration): each
// an immutable set with its defaults and its serializer, the settings that edit it, and the composite configuration
// of a channel that holds one of each.
namespace Dalledor.IPL.Primitives
{
    /// <summary>A polygon in fractions of the frame.</summary>
    [Serializable]
    public struct AreaF
    {
        public AreaF(PointF[] points)
        {
            Points = points ?? new PointF[0];
        }

        public PointF[] Points { get; }

        /// <summary>The bounding box of the polygon on a frame of the given size, inside the frame.</summary>
        public Rectangle ToPixels(int width, int height)
        {
            if (Points == null || Points.Length == 0)
                return new Rectangle(0, 0, width, height);
            int left = Clamp((int)Math.Floor(Points.Min(p => p.X) * width), width);
            int top = Clamp((int)Math.Floor(Points.Min(p => p.Y) * height), height);
            int right = Clamp((int)Math.Ceiling(Points.Max(p => p.X) * width), width);
            int bottom = Clamp((int)Math.Ceiling(Points.Max(p => p.Y) * height), height);
            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        private static int Clamp(int value, int max) => Math.Max(0, Math.Min(max, value));

        public override string ToString() =>
            string.Join(" ", (Points ?? new PointF[0]).Select(p => string.Format(CultureInfo.InvariantCulture, "{0};{1}", p.X, p.Y)));

        public static AreaF Parse(string text) => new AreaF((text ?? string.Empty)
            .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(t => t.Split(';'))
            .Select(xy => new PointF(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)))
            .ToArray());
    }
}

namespace Recar2.Algorithms
{
    /// <summary>A serializer from a load and a save function.</summary>
    internal sealed class DelegateSerializer<T> : IParametersSerializer<T>
    {
        private readonly Func<IObjectStorageReader, T> _load;
        private readonly Action<T, IObjectStorageWriter> _save;

        public DelegateSerializer(Func<IObjectStorageReader, T> load, Action<T, IObjectStorageWriter> save)
        {
            _load = load;
            _save = save;
        }

        public T Load(IObjectStorageReader reader) => _load(reader ?? throw new ArgumentNullException(nameof(reader)));

        public void Save(T parameters, IObjectStorageWriter writer) =>
            _save(parameters ?? throw new ArgumentNullException(nameof(parameters)), writer ?? throw new ArgumentNullException(nameof(writer)));
    }

    public sealed class CompositeAlgorithmParameters
    {
        public CompositeAlgorithmParameters(ProcessingStrategy processingStrategy)
        {
            ProcessingStrategy = processingStrategy ?? throw new ArgumentNullException(nameof(processingStrategy));
        }

        public ProcessingStrategy ProcessingStrategy { get; }

        public static CompositeAlgorithmParameters Defaults { get; } = new CompositeAlgorithmParameters(ProcessingStrategy.Lite);

        public static IParametersSerializer<CompositeAlgorithmParameters> Serializer { get; } = new DelegateSerializer<CompositeAlgorithmParameters>(
            r => new CompositeAlgorithmParameters(new ProcessingStrategy
            {
                Localization = r.TryReadParameter("Localization", Defaults.ProcessingStrategy.Localization),
                ImageResizing = r.TryReadParameter("ImageResizing", Defaults.ProcessingStrategy.ImageResizing),
            }),
            (p, w) =>
            {
                w.WriteParameter("Localization", p.ProcessingStrategy.Localization);
                w.WriteParameter("ImageResizing", p.ProcessingStrategy.ImageResizing);
            });
    }

    public sealed class ConvenientAlgorithmParameters
    {
        public ConvenientAlgorithmParameters(int matrixesCount, bool isProcessAllMatrixes, AreaF roi, Size convenientPlateSize,
            PlateSize realPlateSize1, PlateSize realPlateSize2)
        {
            MatrixesCount = matrixesCount;
            IsProcessAllMatrixes = isProcessAllMatrixes;
            Roi = roi;
            ConvenientPlateSize = convenientPlateSize;
            RealPlateSize1 = realPlateSize1;
            RealPlateSize2 = realPlateSize2;
        }

        public int MatrixesCount { get; }

        public bool IsProcessAllMatrixes { get; }

        /// <summary>The capture area, in fractions of the frame.</summary>
        public AreaF Roi { get; }

        /// <summary>The plate width (and height) in pixels that plates are scaled to for reading.</summary>
        public Size ConvenientPlateSize { get; }

        /// <summary>The smallest plate.</summary>
        public PlateSize RealPlateSize1 { get; }

        /// <summary>The largest plate.</summary>
        public PlateSize RealPlateSize2 { get; }

        public static ConvenientAlgorithmParameters Defaults { get; } = new ConvenientAlgorithmParameters(1, false,
            new AreaF(new[] { new PointF(0, 0), new PointF(1, 0), new PointF(1, 1), new PointF(0, 1) }),
            new Size(120, 26),
            new PlateSize(PlateSizeMode.Relative, new RectangleD(PointD.Empty, new SizeD(0.05, 0.02))),
            new PlateSize(PlateSizeMode.Relative, new RectangleD(PointD.Empty, new SizeD(0.4, 0.15))));

        public static IParametersSerializer<ConvenientAlgorithmParameters> Serializer { get; } = new DelegateSerializer<ConvenientAlgorithmParameters>(
            r =>
            {
                var mode = r.TryReadParameter("PlateSizeMode", Defaults.RealPlateSize1.Mode);
                PlateSize ReadSize(string name, PlateSize def) => new PlateSize(mode, new RectangleD(PointD.Empty,
                    new SizeD(r.TryReadParameter(name + "Width", def.Position.Width), r.TryReadParameter(name + "Height", def.Position.Height))));
                return new ConvenientAlgorithmParameters(
                    r.TryReadParameter("MatrixesCount", Defaults.MatrixesCount),
                    r.TryReadParameter("IsProcessAllMatrixes", Defaults.IsProcessAllMatrixes),
                    AreaF.Parse(r.TryReadParameter("Roi", Defaults.Roi.ToString())),
                    new Size(r.TryReadParameter("ConvenientPlateWidth", Defaults.ConvenientPlateSize.Width),
                        r.TryReadParameter("ConvenientPlateHeight", Defaults.ConvenientPlateSize.Height)),
                    ReadSize("RealPlateSize1", Defaults.RealPlateSize1),
                    ReadSize("RealPlateSize2", Defaults.RealPlateSize2));
            },
            (p, w) =>
            {
                w.WriteParameter("MatrixesCount", p.MatrixesCount);
                w.WriteParameter("IsProcessAllMatrixes", p.IsProcessAllMatrixes);
                w.WriteParameter("Roi", p.Roi.ToString());
                w.WriteParameter("ConvenientPlateWidth", p.ConvenientPlateSize.Width);
                w.WriteParameter("ConvenientPlateHeight", p.ConvenientPlateSize.Height);
                w.WriteParameter("PlateSizeMode", p.RealPlateSize1.Mode);
                w.WriteParameter("RealPlateSize1Width", p.RealPlateSize1.Position.Width);
                w.WriteParameter("RealPlateSize1Height", p.RealPlateSize1.Position.Height);
                w.WriteParameter("RealPlateSize2Width", p.RealPlateSize2.Position.Width);
                w.WriteParameter("RealPlateSize2Height", p.RealPlateSize2.Position.Height);
            });
    }

    public sealed class MotionDetectionAlgParameters
    {
        public MotionDetectionAlgParameters(double coefMinThreshold, double coefMaxThreshold)
        {
            CoefMinThreshold = coefMinThreshold;
            CoefMaxThreshold = coefMaxThreshold;
        }

        /// <summary>The least share of changed pixels that is motion.</summary>
        public double CoefMinThreshold { get; }

        /// <summary>The largest share of changed pixels that is still motion (more is a change of the whole picture).</summary>
        public double CoefMaxThreshold { get; }

        public static MotionDetectionAlgParameters Defaults { get; } = new MotionDetectionAlgParameters(0.01, 0.7);

        public static IParametersSerializer<MotionDetectionAlgParameters> Serializer { get; } = new DelegateSerializer<MotionDetectionAlgParameters>(
            r => new MotionDetectionAlgParameters(r.TryReadParameter("CoefMinThreshold", Defaults.CoefMinThreshold),
                r.TryReadParameter("CoefMaxThreshold", Defaults.CoefMaxThreshold)),
            (p, w) =>
            {
                w.WriteParameter("CoefMinThreshold", p.CoefMinThreshold);
                w.WriteParameter("CoefMaxThreshold", p.CoefMaxThreshold);
            });
    }

    /// <summary>The plate localization phase's parameters; its callers set none of its own.</summary>
    public sealed class PlateLocalizationAlgParameters
    {
        public static PlateLocalizationAlgParameters Defaults { get; } = new PlateLocalizationAlgParameters();

        public static IParametersSerializer<PlateLocalizationAlgParameters> Serializer { get; } =
            new DelegateSerializer<PlateLocalizationAlgParameters>(r => Defaults, (p, w) => { });
    }

    public sealed class RecogStencilAlgParameters
    {
        public RecogStencilAlgParameters(ZoneSearchMethod zoneSearchMethod, int localizationBrightStep, int recognitionBrightStep)
        {
            ZoneSearchMethod = zoneSearchMethod;
            LocalizationBrightStep = localizationBrightStep;
            RecognitionBrightStep = recognitionBrightStep;
        }

        public ZoneSearchMethod ZoneSearchMethod { get; }

        public int LocalizationBrightStep { get; }

        public int RecognitionBrightStep { get; }

        public static RecogStencilAlgParameters Defaults { get; } = new RecogStencilAlgParameters(ZoneSearchMethod.FirstGood, 16, 16);

        public static IParametersSerializer<RecogStencilAlgParameters> Serializer { get; } = new DelegateSerializer<RecogStencilAlgParameters>(
            r => new RecogStencilAlgParameters(r.TryReadParameter("ZoneSearchMethod", Defaults.ZoneSearchMethod),
                r.TryReadParameter("LocalizationBrightStep", Defaults.LocalizationBrightStep),
                r.TryReadParameter("RecognitionBrightStep", Defaults.RecognitionBrightStep)),
            (p, w) =>
            {
                w.WriteParameter("ZoneSearchMethod", p.ZoneSearchMethod);
                w.WriteParameter("LocalizationBrightStep", p.LocalizationBrightStep);
                w.WriteParameter("RecognitionBrightStep", p.RecognitionBrightStep);
            });
    }

    public sealed class DecisionAlgParameters
    {
        public DecisionAlgParameters(bool makeUnrecogDecisionByMotion, int maxAllowedUnrecognizedChars, TimeSpan decisionTimeout,
            int minDecisionFrames, int maxDecisionFrames, int minUnrecogDecisionFrames, int frameNumberFromDetectMotion,
            double maxProbDifference, double minDecisionThreshold, TimeSpan motionTimeout)
        {
            MakeUnrecogDecisionByMotion = makeUnrecogDecisionByMotion;
            MaxAllowedUnrecognizedChars = maxAllowedUnrecognizedChars;
            DecisionTimeout = decisionTimeout;
            MinDecisionFrames = minDecisionFrames;
            MaxDecisionFrames = maxDecisionFrames;
            MinUnrecogDecisionFrames = minUnrecogDecisionFrames;
            FrameNumberFromDetectMotion = frameNumberFromDetectMotion;
            MaxProbDifference = maxProbDifference;
            MinDecisionThreshold = minDecisionThreshold;
            MotionTimeout = motionTimeout;
        }

        public bool MakeUnrecogDecisionByMotion { get; }

        public int MaxAllowedUnrecognizedChars { get; }

        public TimeSpan DecisionTimeout { get; }

        public int MinDecisionFrames { get; }

        public int MaxDecisionFrames { get; }

        public int MinUnrecogDecisionFrames { get; }

        public int FrameNumberFromDetectMotion { get; }

        public double MaxProbDifference { get; }

        public double MinDecisionThreshold { get; }

        public TimeSpan MotionTimeout { get; }

        private static readonly DecisionAlgParameters Defaults =
            new DecisionAlgParameters(false, 1, TimeSpan.FromSeconds(10), 2, 10, 5, 2, 0.2, 0.5, TimeSpan.FromSeconds(2));

        /// <summary>A tablet sees few frames: one reading makes a decision.</summary>
        public static DecisionAlgParameters GetDefaults(VideoChannelMode mode) => mode == VideoChannelMode.Tablet
            ? new DecisionAlgParameters(Defaults.MakeUnrecogDecisionByMotion, Defaults.MaxAllowedUnrecognizedChars, Defaults.DecisionTimeout, 1,
                Defaults.MaxDecisionFrames, Defaults.MinUnrecogDecisionFrames, Defaults.FrameNumberFromDetectMotion, Defaults.MaxProbDifference,
                Defaults.MinDecisionThreshold, Defaults.MotionTimeout)
            : Defaults;

        public static IParametersSerializer<DecisionAlgParameters> Serializer { get; } = CreateSerializer(Defaults);

        /// <summary>The serializer whose missing values fall back to the defaults of the given mode.</summary>
        public static IParametersSerializer<DecisionAlgParameters> GetSerializer(VideoChannelMode mode) => CreateSerializer(GetDefaults(mode));

        private static IParametersSerializer<DecisionAlgParameters> CreateSerializer(DecisionAlgParameters defaults) => new DelegateSerializer<DecisionAlgParameters>(
            r => new DecisionAlgParameters(
                r.TryReadParameter("MakeUnrecogDecisionByMotion", defaults.MakeUnrecogDecisionByMotion),
                r.TryReadParameter("MaxAllowedUnrecognizedChars", defaults.MaxAllowedUnrecognizedChars),
                r.TryReadParameter("DecisionTimeout", defaults.DecisionTimeout),
                r.TryReadParameter("MinDecisionFrames", defaults.MinDecisionFrames),
                r.TryReadParameter("MaxDecisionFrames", defaults.MaxDecisionFrames),
                r.TryReadParameter("MinUnrecogDecisionFrames", defaults.MinUnrecogDecisionFrames),
                r.TryReadParameter("FrameNumberFromDetectMotion", defaults.FrameNumberFromDetectMotion),
                r.TryReadParameter("MaxProbDifference", defaults.MaxProbDifference),
                r.TryReadParameter("MinDecisionThreshold", defaults.MinDecisionThreshold),
                r.TryReadParameter("MotionTimeout", defaults.MotionTimeout)),
            (p, w) =>
            {
                w.WriteParameter("MakeUnrecogDecisionByMotion", p.MakeUnrecogDecisionByMotion);
                w.WriteParameter("MaxAllowedUnrecognizedChars", p.MaxAllowedUnrecognizedChars);
                w.WriteParameter("DecisionTimeout", p.DecisionTimeout);
                w.WriteParameter("MinDecisionFrames", p.MinDecisionFrames);
                w.WriteParameter("MaxDecisionFrames", p.MaxDecisionFrames);
                w.WriteParameter("MinUnrecogDecisionFrames", p.MinUnrecogDecisionFrames);
                w.WriteParameter("FrameNumberFromDetectMotion", p.FrameNumberFromDetectMotion);
                w.WriteParameter("MaxProbDifference", p.MaxProbDifference);
                w.WriteParameter("MinDecisionThreshold", p.MinDecisionThreshold);
                w.WriteParameter("MotionTimeout", p.MotionTimeout);
            });
    }

    /// <summary>The configurations of the phases of one channel's composite algorithm.</summary>
    public sealed class CompositeConfiguration
    {
        public CompositeConfiguration(VideoChannelMode mode)
        {
            SerializableConfiguration<T> Create<T>(string name, IParametersSerializer<T> serializer, T defaults) where T : class =>
                new SerializableConfiguration<T>(new ConfigurationName("Algorithms", name), serializer, defaults);
            CompositeAlgorithmConfiguration = Create("CompositeAlgorithm", CompositeAlgorithmParameters.Serializer, CompositeAlgorithmParameters.Defaults);
            ConvenientAlgorithmConfiguration = Create("ConvenientAlgorithm", ConvenientAlgorithmParameters.Serializer, ConvenientAlgorithmParameters.Defaults);
            MotionDetectionPhaseConfiguration = Create("MotionDetection", MotionDetectionAlgParameters.Serializer, MotionDetectionAlgParameters.Defaults);
            PlateLocalizationPhaseConfiguration = Create("PlateLocalization", PlateLocalizationAlgParameters.Serializer, PlateLocalizationAlgParameters.Defaults);
            PlateRecognitionPhaseConfiguration = Create("PlateRecognition", RecogStencilAlgParameters.Serializer, RecogStencilAlgParameters.Defaults);
            DecisionPhaseConfiguration = Create("Decision", DecisionAlgParameters.GetSerializer(mode), DecisionAlgParameters.GetDefaults(mode));
        }

        public SerializableConfiguration<CompositeAlgorithmParameters> CompositeAlgorithmConfiguration { get; }

        public SerializableConfiguration<ConvenientAlgorithmParameters> ConvenientAlgorithmConfiguration { get; }

        public SerializableConfiguration<MotionDetectionAlgParameters> MotionDetectionPhaseConfiguration { get; }

        public SerializableConfiguration<PlateLocalizationAlgParameters> PlateLocalizationPhaseConfiguration { get; }

        public SerializableConfiguration<RecogStencilAlgParameters> PlateRecognitionPhaseConfiguration { get; }

        public SerializableConfiguration<DecisionAlgParameters> DecisionPhaseConfiguration { get; }

        public void Save(IObjectStorageWriter writer)
        {
            CompositeAlgorithmConfiguration.Save(writer);
            ConvenientAlgorithmConfiguration.Save(writer);
            MotionDetectionPhaseConfiguration.Save(writer);
            PlateLocalizationPhaseConfiguration.Save(writer);
            PlateRecognitionPhaseConfiguration.Save(writer);
            DecisionPhaseConfiguration.Save(writer);
        }

        public void Load(IObjectStorageReader reader)
        {
            CompositeAlgorithmConfiguration.Load(reader);
            ConvenientAlgorithmConfiguration.Load(reader);
            MotionDetectionPhaseConfiguration.Load(reader);
            PlateLocalizationPhaseConfiguration.Load(reader);
            PlateRecognitionPhaseConfiguration.Load(reader);
            DecisionPhaseConfiguration.Load(reader);
        }
    }

    public sealed class CompositeAlgorithmSettings : AlgorithmSettingsBase<CompositeAlgorithmParameters>
    {
        public CompositeAlgorithmSettings()
        {
            Settings = new IGeneralSetting[]
            {
                LocalizationStrategy = new EnumSetting<LocalizationStrategy>(new SettingMetadata<LocalizationStrategy>
                    { Name = "LocalizationStrategy", DefaultValue = CompositeAlgorithmParameters.Defaults.ProcessingStrategy.Localization }),
            };
        }

        public EnumSetting<LocalizationStrategy> LocalizationStrategy { get; }

        public override void Fetch(CompositeAlgorithmParameters parameters) => LocalizationStrategy.Value = parameters.ProcessingStrategy.Localization;

        public override CompositeAlgorithmParameters GetSnapshot() =>
            new CompositeAlgorithmParameters(new ProcessingStrategy { Localization = LocalizationStrategy.Value });
    }

    public sealed class MotionDetectionAlgSettings : AlgorithmSettingsBase<MotionDetectionAlgParameters>
    {
        public MotionDetectionAlgSettings()
        {
            var defaults = MotionDetectionAlgParameters.Defaults;
            Settings = new IGeneralSetting[]
            {
                CoefMinThreshold = new DoubleSetting(new IntervalSettingMetadata<double>
                    { Name = "CoefMinThreshold", MinimumValue = 0, MaximumValue = 1, Step = 0.01, DefaultValue = defaults.CoefMinThreshold }),
                CoefMaxThreshold = new DoubleSetting(new IntervalSettingMetadata<double>
                    { Name = "CoefMaxThreshold", MinimumValue = 0, MaximumValue = 1, Step = 0.01, DefaultValue = defaults.CoefMaxThreshold }),
            };
        }

        public DoubleSetting CoefMinThreshold { get; }

        public DoubleSetting CoefMaxThreshold { get; }

        public override void Fetch(MotionDetectionAlgParameters parameters)
        {
            CoefMinThreshold.Value = parameters.CoefMinThreshold;
            CoefMaxThreshold.Value = parameters.CoefMaxThreshold;
        }

        public override MotionDetectionAlgParameters GetSnapshot() => new MotionDetectionAlgParameters(CoefMinThreshold.Value, CoefMaxThreshold.Value);
    }

    public sealed class PlateLocalizationAlgSettings : AlgorithmSettingsBase<PlateLocalizationAlgParameters>
    {
        public PlateLocalizationAlgSettings()
        {
            Settings = new IGeneralSetting[0];
        }

        public override void Fetch(PlateLocalizationAlgParameters parameters)
        {
        }

        public override PlateLocalizationAlgParameters GetSnapshot() => PlateLocalizationAlgParameters.Defaults;
    }

    public sealed class RecogStencilAlgSettings : AlgorithmSettingsBase<RecogStencilAlgParameters>
    {
        public RecogStencilAlgSettings()
        {
            var defaults = RecogStencilAlgParameters.Defaults;
            Settings = new IGeneralSetting[]
            {
                ZoneSearchMethod = new EnumSetting<ZoneSearchMethod>(new SettingMetadata<ZoneSearchMethod> { Name = "ZoneSearchMethod", DefaultValue = defaults.ZoneSearchMethod }),
                LocalizationBrightStep = new IntegerSetting(new IntervalSettingMetadata<int>
                    { Name = "LocalizationBrightStep", MinimumValue = 1, MaximumValue = 128, Step = 1, DefaultValue = defaults.LocalizationBrightStep }),
                RecognitionBrightStep = new IntegerSetting(new IntervalSettingMetadata<int>
                    { Name = "RecognitionBrightStep", MinimumValue = 1, MaximumValue = 128, Step = 1, DefaultValue = defaults.RecognitionBrightStep }),
            };
        }

        public EnumSetting<ZoneSearchMethod> ZoneSearchMethod { get; }

        public IntegerSetting LocalizationBrightStep { get; }

        public IntegerSetting RecognitionBrightStep { get; }

        public override void Fetch(RecogStencilAlgParameters parameters)
        {
            ZoneSearchMethod.Value = parameters.ZoneSearchMethod;
            LocalizationBrightStep.Value = parameters.LocalizationBrightStep;
            RecognitionBrightStep.Value = parameters.RecognitionBrightStep;
        }

        public override RecogStencilAlgParameters GetSnapshot() =>
            new RecogStencilAlgParameters(ZoneSearchMethod.Value, LocalizationBrightStep.Value, RecognitionBrightStep.Value);
    }

    public sealed class DecisionAlgSettings : AlgorithmSettingsBase<DecisionAlgParameters>
    {
        public DecisionAlgSettings(DecisionAlgParameters defaults)
        {
            IntegerSetting Int(string name, int max, int def) =>
                new IntegerSetting(new IntervalSettingMetadata<int> { Name = name, MinimumValue = 0, MaximumValue = max, Step = 1, DefaultValue = def });
            DoubleSetting Dbl(string name, double def) =>
                new DoubleSetting(new IntervalSettingMetadata<double> { Name = name, MinimumValue = 0, MaximumValue = 1, Step = 0.01, DefaultValue = def });
            TimeSpanSetting Time(string name, TimeSpan def) => new TimeSpanSetting(new IntervalSettingMetadata<TimeSpan>
                { Name = name, MinimumValue = TimeSpan.Zero, MaximumValue = TimeSpan.FromMinutes(10), Step = TimeSpan.FromMilliseconds(100), DefaultValue = def });
            Settings = new IGeneralSetting[]
            {
                MakeUnrecogDecisionByMotion = new BooleanSetting(new SettingMetadata<bool> { Name = "MakeUnrecogDecisionByMotion", DefaultValue = defaults.MakeUnrecogDecisionByMotion }),
                MaxAllowedUnrecognizedChars = Int("MaxAllowedUnrecognizedChars", 20, defaults.MaxAllowedUnrecognizedChars),
                DecisionTimeout = Time("DecisionTimeout", defaults.DecisionTimeout),
                MinDecisionFrames = Int("MinDecisionFrames", 100, defaults.MinDecisionFrames),
                MaxDecisionFrames = Int("MaxDecisionFrames", 100, defaults.MaxDecisionFrames),
                MinUnrecogDecisionFrames = Int("MinUnrecogDecisionFrames", 100, defaults.MinUnrecogDecisionFrames),
                FrameNumberFromDetectMotion = Int("FrameNumberFromDetectMotion", 100, defaults.FrameNumberFromDetectMotion),
                MaxProbDifference = Dbl("MaxProbDifference", defaults.MaxProbDifference),
                MinDecisionThreshold = Dbl("MinDecisionThreshold", defaults.MinDecisionThreshold),
                MotionTimeout = Time("MotionTimeout", defaults.MotionTimeout),
            };
        }

        public BooleanSetting MakeUnrecogDecisionByMotion { get; }

        public IntegerSetting MaxAllowedUnrecognizedChars { get; }

        public TimeSpanSetting DecisionTimeout { get; }

        public IntegerSetting MinDecisionFrames { get; }

        public IntegerSetting MaxDecisionFrames { get; }

        public IntegerSetting MinUnrecogDecisionFrames { get; }

        public IntegerSetting FrameNumberFromDetectMotion { get; }

        public DoubleSetting MaxProbDifference { get; }

        public DoubleSetting MinDecisionThreshold { get; }

        public TimeSpanSetting MotionTimeout { get; }

        public override void Fetch(DecisionAlgParameters p)
        {
            MakeUnrecogDecisionByMotion.Value = p.MakeUnrecogDecisionByMotion;
            MaxAllowedUnrecognizedChars.Value = p.MaxAllowedUnrecognizedChars;
            DecisionTimeout.Value = p.DecisionTimeout;
            MinDecisionFrames.Value = p.MinDecisionFrames;
            MaxDecisionFrames.Value = p.MaxDecisionFrames;
            MinUnrecogDecisionFrames.Value = p.MinUnrecogDecisionFrames;
            FrameNumberFromDetectMotion.Value = p.FrameNumberFromDetectMotion;
            MaxProbDifference.Value = p.MaxProbDifference;
            MinDecisionThreshold.Value = p.MinDecisionThreshold;
            MotionTimeout.Value = p.MotionTimeout;
        }

        public override DecisionAlgParameters GetSnapshot() => new DecisionAlgParameters(MakeUnrecogDecisionByMotion.Value,
            MaxAllowedUnrecognizedChars.Value, DecisionTimeout.Value, MinDecisionFrames.Value, MaxDecisionFrames.Value, MinUnrecogDecisionFrames.Value,
            FrameNumberFromDetectMotion.Value, MaxProbDifference.Value, MinDecisionThreshold.Value, MotionTimeout.Value);
    }
}
