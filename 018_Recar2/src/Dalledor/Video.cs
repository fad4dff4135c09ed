using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Dalledor.Imaging;
using Dalledor.IPL;
using Dalledor.IPL.Primitives;
using Dalledor.Setup;
using Dalledor.Storage;

// Video sources and the video frame pipeline of the Dalledor base library (missing from the repository), written
// from their callers in the Recar2 engine: a source publishes each frame into the matrices attached to it, the
// stream converter runs the frame processors over it and publishes the result to its own output.
namespace Dalledor.Video
{
    public class MatrixUpdatedEventArgs : EventArgs
    {
        public MatrixUpdatedEventArgs(DateTime timeStamp)
        {
            TimeStamp = timeStamp;
        }

        public DateTime TimeStamp { get; }
    }

    public enum VideoSourceState
    {
        Closed,
        Opened,
        Started,
        Stopped,
    }

    /// <summary>Publishes frames: each frame is copied into every attached matrix, then MatrixUpdated is raised.</summary>
    public interface IImageProvider
    {
        event EventHandler<MatrixUpdatedEventArgs> MatrixUpdated;

        void AttachMatrix(IImageMatrix matrix);

        void DetachMatrix(IImageMatrix matrix);
    }

    public interface IVideoSource : IImageProvider
    {
        VideoSourceState State { get; }

        void Open();

        void Start();

        void Stop();

        void Close();
    }

    public interface IVideoSourceProvider
    {
        string Name { get; }

        string Description { get; }

        Type SourceType { get; }

        IVideoSource CreateVideoSource();

        ISetupControl CreateSetupControl(IVideoSource source);
    }

    /// <summary>A provider whose sources keep settings (global ones, and per source).</summary>
    public interface IVideoSourceConfiguration
    {
        bool HasGlobalConfiguration { get; }

        void SaveGlobalConfiguration(IObjectStorageWriter writer);

        void LoadGlobalConfiguration(IObjectStorageReader reader);

        void SaveVideoSourceConfiguration(IVideoSource source, IObjectStorageWriter writer);

        void LoadVideoSourceConfiguration(IVideoSource source, IObjectStorageReader reader);
    }

    public static class VideoSourceProviderExtensions
    {
        /// <summary>The provider's configuration; null when its sources keep no settings.</summary>
        public static IVideoSourceConfiguration TryGetConfiguration(this IVideoSourceProvider provider) => provider as IVideoSourceConfiguration;
    }

    /// <summary>How a source captures its stream; shown with the provider.</summary>
    public sealed class StreamCaptureMethodMetadata
    {
        public string Name { get; set; }
    }

    /// <summary>The frame publishing that sources and the stream converter share.</summary>
    public class ImageProvider : IImageProvider
    {
        private readonly List<IImageMatrix> _attached = new List<IImageMatrix>();

        public event EventHandler<MatrixUpdatedEventArgs> MatrixUpdated;

        public void AttachMatrix(IImageMatrix matrix)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));
            lock (_attached)
                if (!_attached.Contains(matrix))
                    _attached.Add(matrix);
        }

        public void DetachMatrix(IImageMatrix matrix)
        {
            lock (_attached)
                _attached.Remove(matrix);
        }

        /// <summary>Copies the frame into the attached matrices and raises MatrixUpdated.</summary>
        public void Publish(IImageMatrix frame, MatrixUpdatedEventArgs args)
        {
            IImageMatrix[] targets;
            lock (_attached)
                targets = _attached.ToArray();
            foreach (var target in targets)
                if (!ReferenceEquals(target, frame))
                    frame.CopyTo(target);
            MatrixUpdated?.Invoke(this, args);
        }
    }

    /// <summary>Runs the frames of its input through the processor and publishes them on its output.</summary>
    public sealed class VideoStreamConverter3
    {
        private readonly ColorMatrix _frame = new ColorMatrix();
        private readonly Matrix _grayFrame = new Matrix();
        private IVideoSource _input;

        public MatrixType PreferredMatrixType { get; set; }

        public CompositeVideoFrameProcessor Processor { get; set; }

        public ImageProvider Output { get; } = new ImageProvider();

        public IVideoSource Input
        {
            get => _input;
            set
            {
                if (_input == value)
                    return;
                if (_input != null)
                {
                    _input.MatrixUpdated -= OnInputMatrixUpdated;
                    _input.DetachMatrix(_frame);
                    _input.DetachMatrix(_grayFrame);
                }
                _input = value;
                if (_input != null)
                {
                    _input.AttachMatrix(FrameMatrix);
                    _input.MatrixUpdated += OnInputMatrixUpdated;
                }
            }
        }

        private IImageMatrix FrameMatrix => PreferredMatrixType == MatrixType.Gray8 ? (IImageMatrix)_grayFrame : _frame;

        private void OnInputMatrixUpdated(object sender, MatrixUpdatedEventArgs args)
        {
            var frame = FrameMatrix;
            Processor?.Process(frame);
            Output.Publish(frame, args);
        }
    }

    /// <summary>Counts frames and gives the rate over the last second.</summary>
    public sealed class FpsCounter : IDisposable
    {
        private readonly Queue<long> _ticks = new Queue<long>();

        public double Fps
        {
            get
            {
                lock (_ticks)
                {
                    Trim(Stopwatch.GetTimestamp());
                    return _ticks.Count;
                }
            }
        }

        public void Increment()
        {
            lock (_ticks)
            {
                long now = Stopwatch.GetTimestamp();
                _ticks.Enqueue(now);
                Trim(now);
            }
        }

        private void Trim(long now)
        {
            while (_ticks.Count > 0 && now - _ticks.Peek() > Stopwatch.Frequency)
                _ticks.Dequeue();
        }

        public void Dispose()
        {
            lock (_ticks)
                _ticks.Clear();
        }
    }

    /// <summary>The field of an interlaced frame shown.</summary>
    public enum FrameField
    {
        None,
        Top,
        Bottom,
    }
}

namespace Dalledor.IPL
{
    /// <summary>The saved settings of a frame processing algorithm.</summary>
    public interface IVideoProcessAlgConfiguration
    {
        void Save(IObjectStorageWriter writer);

        void Load(IObjectStorageReader reader);
    }

    /// <summary>A frame processing algorithm of the video pipeline.</summary>
    public interface IVideoProcessAlgProvider
    {
        string AlgorithmName { get; }

        /// <summary>The algorithm object, whose settings the core registers.</summary>
        object Processor { get; }

        IVideoProcessAlgConfiguration Configuration { get; set; }

        IVideoProcessAlgConfiguration CreateDefaultConfiguration();

        void Process(IImageMatrix frame);
    }

    /// <summary>Runs the algorithms over each frame in turn.</summary>
    public sealed class CompositeVideoFrameProcessor
    {
        public CompositeVideoFrameProcessor(IVideoProcessAlgProvider[] algorithms)
        {
            Algorithms = algorithms ?? throw new ArgumentNullException(nameof(algorithms));
        }

        public IReadOnlyList<IVideoProcessAlgProvider> Algorithms { get; }

        public void Process(IImageMatrix frame)
        {
            foreach (var algorithm in Algorithms)
                algorithm.Process(frame);
        }

        public IEnumerable<ISetupControl> CreateSetupControls(Video.IVideoSource source, MatrixType matrixType)
        {
            return Algorithms.Select(a => a.Processor).OfType<ISetupControl>().ToArray();
        }
    }

    /// <summary>An on/off switch as an algorithm's saved settings.</summary>
    public sealed class EnabledAlgConfiguration : IVideoProcessAlgConfiguration
    {
        public bool Enabled { get; set; }

        public void Save(IObjectStorageWriter writer) => writer.WriteParameter("Enabled", Enabled);

        public void Load(IObjectStorageReader reader) => Enabled = reader.TryReadParameter("Enabled", false);
    }

    /// <summary>Stretches the gray levels of a frame linearly over the full range; off until configured.</summary>
    public sealed class LinearContrastAlgProvider : IVideoProcessAlgProvider
    {
        public string AlgorithmName => "LinearContrast";

        public object Processor => this;

        public IVideoProcessAlgConfiguration Configuration { get; set; }

        public IVideoProcessAlgConfiguration CreateDefaultConfiguration() => new EnabledAlgConfiguration();

        public void Process(IImageMatrix frame)
        {
            if (!(Configuration is EnabledAlgConfiguration config) || !config.Enabled || !(frame is Primitives.Matrix gray) || gray.IsEmpty)
                return;
            byte min = 255, max = 0;
            foreach (var v in gray.Data)
            {
                if (v < min) min = v;
                if (v > max) max = v;
            }
            if (max <= min)
                return;
            for (int i = 0; i < gray.Data.Length; i++)
                gray.Data[i] = (byte)((gray.Data[i] - min) * 255 / (max - min));
        }
    }

    /// <summary>
    /// Lens distortion correction. Stand-in: the correction needs the lens coefficients of a calibration that the
    /// repository does not hold, so the frame passes unchanged.
    /// </summary>
    public sealed class CorrectDistortionAlgProvider : IVideoProcessAlgProvider
    {
        public string AlgorithmName => "CorrectDistortion";

        public object Processor => this;

        public IVideoProcessAlgConfiguration Configuration { get; set; }

        public IVideoProcessAlgConfiguration CreateDefaultConfiguration() => new EnabledAlgConfiguration();

        public void Process(IImageMatrix frame)
        {
        }
    }
}

namespace Dalledor.Algorithms
{
    /// <summary>An algorithm whose settings are its IGeneralSetting properties.</summary>
    public interface IAlgorithm
    {
    }
}
