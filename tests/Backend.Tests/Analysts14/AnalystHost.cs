using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Services;
using Localization;

namespace Backend.Tests.Analysts14
{
    /// <summary>
    /// What a plug-in host does with a plug-in assembly, for the tests: finds its IPlugin, calls Initialize with
    /// this host, keeps what the plug-in registered, creates an analyst of the registered type on a channel and
    /// collects the events that it raises.
    /// </summary>
    internal sealed class AnalystHost : IPluginHost, IPluginAppInfo, IMcLogMgr
    {
        public readonly List<Type> Analysts = new List<Type>();
        public readonly List<Type> Events = new List<Type>();
        public readonly List<string> Log = new List<string>();
        public readonly List<Tuple<RawEvent, bool>> Raised = new List<Tuple<RawEvent, bool>>();

        public AnalystHost(string appPath = null)
        {
            AppPath = appPath ?? AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>Loads the plug-in assembly by name and initializes its IPlugin.</summary>
        public IPlugin Load(string assemblyName)
        {
            var assembly = Assembly.Load(assemblyName);
            var type = assembly.GetTypes().Single(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract);
            var plugin = (IPlugin)Activator.CreateInstance(type, true);
            plugin.Initialize(this);
            return plugin;
        }

        /// <summary>Creates the registered analyst on a channel, as the channel code does.</summary>
        public VideoAnalyst CreateAnalyst(object channelSettings = null)
        {
            var analyst = (VideoAnalyst)Activator.CreateInstance(Analysts.Single(), true);
            analyst.GenerateEvent = (e, alarm) => { lock (Raised) Raised.Add(Tuple.Create(e, alarm)); };
            var env = new PluginEnvironment { pluginSettings = new PluginSettings { channelSpecificSettings = channelSettings } };
            analyst.Initialize(Guid.NewGuid(), new TestToolSet(), env);
            return analyst;
        }

        public List<T> RaisedOf<T>() where T : RawEvent
        {
            lock (Raised) return Raised.Select(r => r.Item1).OfType<T>().ToList();
        }

        public void RegisterAnalyst(Type analystType) { Analysts.Add(analystType); }
        public void RegisterExternalEvent(Type eventType) { Events.Add(eventType); }

        public IPluginAppInfo GetAppInfo() { return this; }
        public IMcLogMgr GetLogManager() { return this; }
        public IMcLogMgr GetCamerasLogManager() { return this; }
        public IJsonConverter GetJsonConverter() { return null; }
        public ILocalizationManager GetLocalizationManager() { return LocalizationManager.Instance; }
        public IPluginHostFactory CreatePluginHostFabric() { return null; }
        public void RegisterDevType(DevType_RegInfo regInfo) { }
        public void RegisterMediaStreamInfo(MediaStream_RegInfo regInfo) { }
        public void RegisterMotionDetector(Type mdType) { }
        public void RegisterRTVisualizer(Type visualizerType, List<Guid> requiredPluginIDs) { }
        public void RegisterIndexator(Type indexatorType) { }
        public void RegisterIndex(Type indexType) { }
        public void RegisterTracker(Type trackerType) { }
        public void RegisterEventProcessor(Type eventProcessorType) { }
        public void RegisterExternalAction(Type actionType) { }
        public void RegisterMenuItem(Type menuItemType, List<Guid> requiredPluginIDs) { }
        public void RegisterInputControllerService(Type serviceType) { }
        public void RegisterSearchProvider(Type searchProviderType, List<Guid> reqPlugins) { }
        public void RegisterCameraFieldOfViewPictureProvider(Type cameraFovPictureProviderType) { }
        public void RegisterAnalystClient(Type analystClient) { }

        public string BrandName => "Test";
        public string AppPath { get; }
        public string AppName => "Test";
        public string CommonApplicationConfigPath => AppPath;
        public string ClientPlansImagesPath => AppPath;

        private void Add(string line) { lock (Log) Log.Add(line); }
        public void LogInfo(string info) { Add(info); }
        public void LogException(Exception e, string info) { Add(info + ": " + e); }
        public void LogError(string info) { Add(info); }
        public void LogDebug(string info) { Add(info); }
        public void LogDebugException(string info) { Add(info); }
        public void LogDebugException(Exception e, string info) { Add(info + ": " + e); }
        public void CreateLogger(string name, string pattern) { }
        public void CreateLogger(string name) { }
        public IMcLogger GetLogger(string name) { return null; }
    }

    /// <summary>The analysts' tool set: a resizer over the program's managed resize.</summary>
    internal sealed class TestToolSet : IPluginAnalystToolSet, IImageResizer
    {
        public IPluginsConfigReader ConfigReader => null;
        public IArchiveEventsReader ArchiveEventsReader => null;
        public IImageResizer ImageResizer => this;
        public IImageCreator ImageCreator => null;

        public ImageData ScaleImage(ImageData src, Size dstSize, ScaleQuality quality)
        {
            return ImageResizeService.Create().DoResize(src, dstSize, quality == ScaleQuality.Low ? IppScaleQuality.Nearest : IppScaleQuality.Linear);
        }

        public ImageData ScaleImageWithLowQuality(ImageData originalImage, int w, int h)
        {
            return ImageResizeService.Create().DoResize(originalImage, new Size(w, h), IppScaleQuality.Nearest);
        }

        public ImageData ScaleImageWithLowQuality(ImageData originalImage, double scale)
        {
            return ScaleImageWithLowQuality(originalImage, (int)(originalImage.Width * scale), (int)(originalImage.Height * scale));
        }

        public void ScaleBgrV(byte[] bgrV, ref byte[] bgrV1, int srcW, int srcH, int srcNChannels, int srcStride, int dstW, int dstH, ref int dstStride, ScaleQuality quality) { throw new NotSupportedException(); }
        public bool ScaleBgrV(IReferencedImage srcImage, IReferencedImage dstImage, ScaleQuality quality) { throw new NotSupportedException(); }
        public bool ScaleBgrV(ImageData src, IReferencedImage dstImage, ScaleQuality quality) { throw new NotSupportedException(); }
        public bool ZoomRegion(IReferencedImage originalImage, IReferencedImage outImage, System.Windows.Rect relativeZoomRect) { throw new NotSupportedException(); }
    }

    /// <summary>Frames (BGR24) and motion maps made for the tests.</summary>
    internal static class Frames
    {
        public static ImageData Make(int width, int height, Func<int, int, (byte b, byte g, byte r)> pixel)
        {
            var image = new ImageData(width, height, DateTime.UtcNow, 24, 0);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var (b, g, r) = pixel(x, y);
                    int i = y * image.Stride + x * 3;
                    image.Data[i] = b;
                    image.Data[i + 1] = g;
                    image.Data[i + 2] = r;
                }
            return image;
        }

        public static ImageData Gray(int width, int height, Func<int, int, byte> level)
        {
            return Make(width, height, (x, y) => { byte v = level(x, y); return (v, v, v); });
        }

        /// <summary>A motion map of the given size whose cells inside the rectangle (in map cells) move.</summary>
        public static MotionMap Motion(int width, int height, Rectangle moving)
        {
            var map = new short[height, width];
            var xs = new List<short>();
            var ys = new List<short>();
            for (int y = moving.Top; y < moving.Bottom; y++)
                for (int x = moving.Left; x < moving.Right; x++)
                {
                    map[y, x] = 1;
                    xs.Add((short)x);
                    ys.Add((short)y);
                }
            var objects = new List<MotionObject>();
            if (xs.Count > 0)
                objects.Add(new MotionObject(xs.ToArray(), ys.ToArray(), (short)width, (short)height));
            return new MotionMap(map, objects);
        }
    }
}
