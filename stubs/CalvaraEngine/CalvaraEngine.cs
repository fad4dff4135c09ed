using System;
using System.Collections.Generic;
using System.Linq;
using AutoVPRSPlugin;
using AutoVPRSPlugin.Util;
using PlateRecognition;

// Stand-in, compiled into the 052 assembly: the managed wrapper of the native Calvara plate engine (McAutoCalvara,
// Bo-2, Vodi-2 and the VodiHASP key libraries), outside code that is not rebuilt. The engine runs only under a
// Sentinel HASP key of one of its vendors; no key is ever found here, so its recognition context refuses to open.
namespace PlateRecognition.Server.Calvara.Engine
{
    /// <summary>The Sentinel HASP keys of the engine's vendors: a search finds none, every login refuses.</summary>
    public static class HaspKey
    {
        public static bool IsPresent(string vendorCode) => false;
    }

    /// <summary>A plate that the engine read on a frame, in pixels of the frame; times in microseconds.</summary>
    public sealed class PlateResult
    {
        /// <summary>The engine's track of the plate across frames.</summary>
        public uint Id;
        public string Number;
        public string Format;
        public long Timestamp;
        public long StartTime;
        public long EndTime;
        public int X1;
        public int Y1;
        public int X2;
        public int Y2;
        public double Probability;
        public VodiMotiondir Direction = VodiMotiondir.VodiK_UNK_MDIR;
    }

    /// <summary>What is told of each new plate.</summary>
    public interface IPlateHandler
    {
        void OnPlate(PlateResult plate, FrameData frame);
    }

    /// <summary>The engine's recognition context: opened under a HASP login of a vendor, which refuses.</summary>
    public sealed class RecognitionContext : IDisposable
    {
        public RecognitionContext()
        {
            if (!HaspKey.IsPresent(PluginConstants.AaotbVendorCode) && !HaspKey.IsPresent(PluginConstants.EoawtVendorCode))
                throw new CarException($"HASP key not found (vendors {PluginConstants.AaotbVendorCode}, {PluginConstants.EoawtVendorCode}).");
        }

        public bool IsReady { get; private set; }

        public double Scale { get; private set; } = 1;

        public double PlateScaleWidth { get; private set; } = 1;

        public double PlateScaleHeight { get; private set; } = 1;

        public int FrameWidth { get; private set; }

        public int FrameHeight { get; private set; }

        public void SetScale(double scale) => Scale = scale;

        public void SetPlateScaleFactor(double width, double height)
        {
            PlateScaleWidth = width;
            PlateScaleHeight = height;
        }

        public void SetFrame(FrameData frame)
        {
            FrameWidth = frame.Width;
            FrameHeight = frame.Height;
            IsReady = true;
        }

        /// <summary>The plates on the frame set last; the native reader is not rebuilt.</summary>
        public PlateResult[] Recognize() => new PlateResult[0];

        public void Dispose() => IsReady = false;
    }

    /// <summary>Feeds a channel's frames to the recognition context and tells the handlers of each new plate.</summary>
    public sealed class FrameProcessor
    {
        private readonly ChannelSettings _settings;
        private readonly RecognitionContext _context;
        private readonly Dictionary<string, DateTime> _reported = new Dictionary<string, DateTime>();

        public FrameProcessor(ChannelSettings settings, RecognitionContext context)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        /// <summary>Hands the frame to the context, after a size change under the engine's lock; false when it can't be read.</summary>
        public bool PrepareFrame(ref bool sensorErrorOccured, ref int frWidth, ref int frHeight, object lockObject, FrameData frame)
        {
            if (frame == null || frame.Width <= 0 || frame.Height <= 0)
                return false;
            if (frWidth != frame.Width || frHeight != frame.Height)
            {
                lock (lockObject)
                    _context.SetFrame(frame);
            }
            SetFrameData(ref frWidth, ref frHeight, frame);
            return true;
        }

        public void SetFrameData(ref int frWidth, ref int frHeight, FrameData frame)
        {
            _context.SetFrame(frame);
            frWidth = frame.Width;
            frHeight = frame.Height;
        }

        public PlateResult[] RecognizePlates(FrameData frame, bool stop, uint frameNumber, object lockObject)
        {
            if (stop || !_context.IsReady)
                return new PlateResult[0];
            lock (lockObject)
                return _context.Recognize();
        }

        /// <summary>
        /// A plate is new when its track has not had this number yet and the number was not told within
        /// TimeSecNotRecognizeSamePlate seconds; each new plate goes to every handler.
        /// </summary>
        public void ProcessDetectedPlate(ref Dictionary<uint, string> lastDetectedPlates, PlateResult plate, ref List<IPlateHandler> handlers, FrameData frame)
        {
            if (plate == null || string.IsNullOrEmpty(plate.Number))
                return;
            if (lastDetectedPlates.TryGetValue(plate.Id, out var last) && last == plate.Number)
                return;
            lastDetectedPlates[plate.Id] = plate.Number;
            if (_reported.TryGetValue(plate.Number, out var at) && frame.Timestamp - at < TimeSpan.FromSeconds(_settings.TimeSecNotRecognizeSamePlate))
                return;
            _reported[plate.Number] = frame.Timestamp;
            foreach (var handler in handlers.ToArray())
                handler.OnPlate(plate, frame);
        }

        public void StopProcessing() => _reported.Clear();
    }
}
