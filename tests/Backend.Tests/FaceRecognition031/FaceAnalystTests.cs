using System;
using System.IO;
using System.Linq;
using FaceRecognition.Commands;
using FaceRecognition.Events;
using FaceRecognition.Settings;
using FaceChannelSettings = FaceRecognition.Settings.ChannelSettings;
using Gardalor;
using Gardalor.Analysis;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests.FaceRecognition031
{
    /// <summary>
    /// The 3DiVi face analyst as the server joins it: the face plug-ins initialised by the host,
    /// the analyst created from its registered type on a channel, frames and commands in.
    /// </summary>
    [Collection("Face plug-in logger")]
    public class FaceAnalystTests : IDisposable
    {
        private const string FaceKey = @"Software\Sample-Vendor\Face";
        private readonly string _sdk = Path.Combine(Path.GetTempPath(), "face-sdk-" + Guid.NewGuid().ToString("N"));

        public FaceAnalystTests()
        {
            Directory.CreateDirectory(Path.Combine(_sdk, "conf", "facerec"));
            File.WriteAllText(Path.Combine(_sdk, "conf", "facerec", "common_capturer4.xml"), "<capturer><min_size>0</min_size><max_size>0</max_size></capturer>");
            using (var key = Registry.LocalMachine.CreateSubKey(FaceKey))
                key.SetValue("ThreeDiViPath", _sdk);
        }

        public void Dispose()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(FaceKey, true))
                key?.DeleteValue("ThreeDiViPath", false);
            Directory.Delete(_sdk, true);
        }

        [Fact]
        public void TheEngineRefusesItsLicenceSoFramesRaiseNothingAndCommandsReportTheModuleNotLoaded()
        {
            var logger = Recorder<IMcLogger>.Create();
            var logManager = Recorder<IMcLogMgr>.Create((name, args) => name == "GetLogger" ? logger.Object : null);
            var host = Recorder<IPluginHost>.Create((name, args) => name == "GetLogManager" ? logManager.Object : null);
            new FaceRecognition.PluginDefinition().Initialize(host.Object);
            new ThreeDiViFacePlugin().Initialize(host.Object);
            Assert.Contains(host.Calls, c => c.Name == "RegisterExternalEvent" && (Type)c.Args[0] == typeof(FaceDetectedNotifyEvent));
            var analystType = (Type)host.Calls.Single(c => c.Name == "RegisterAnalyst").Args[0];

            var analyst = (VideoAnalyst)Activator.CreateInstance(analystType);
            int events = 0;
            analyst.GenerateEvent = (e, alarm) => events++;
            var environment = new PluginEnvironment
            {
                pluginSettings = new PluginSettings { channelSpecificSettings = new FaceChannelSettings(), generalSettings = new GeneralSettings() },
            };
            analyst.Initialize(Guid.NewGuid(), Recorder<IPluginAnalystToolSet>.Create().Object, environment);

            var refusal = logger.Calls.Single(c => c.Name == "LogException");
            Assert.Contains("no valid licence", ((Exception)refusal.Args[0]).Message);
            Assert.Equal(VAPixelFormat.BGR24, analyst.PixelFormat);

            var frame = FrameWithFace(320, 240, 120, 60, 64, 88);
            for (int i = 0; i < 3; i++)
            {
                frame.Timestamp = DateTime.UtcNow.AddMilliseconds(40 * i);
                analyst.Process(frame, new MotionMap(new short[1, 1], new System.Collections.Generic.List<MotionObject>()), null);
            }
            Assert.Equal(0, events);

            var groups = Assert.IsType<GetGroupsCommandResult>(analyst.ProcessCommand(new GetGroupsCommand()));
            Assert.True(groups.IsModuleLoadingFail);
            Assert.Null(analyst.ProcessCommand("not a face command"));
            analyst.Dispose();
        }

        /// <summary>A grey BGR24 frame with a skin-coloured oval (a face for the engine's search).</summary>
        private static ImageData FrameWithFace(int width, int height, int left, int top, int faceWidth, int faceHeight)
        {
            var frame = new ImageData(width, height, DateTime.UtcNow, 24, 0);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    double dx = (x - left - faceWidth / 2.0) / (faceWidth / 2.0), dy = (y - top - faceHeight / 2.0) / (faceHeight / 2.0);
                    bool face = dx * dx + dy * dy <= 1;
                    int at = y * frame.Stride + x * 3;
                    frame.Data[at] = (byte)(face ? 120 : 90);
                    frame.Data[at + 1] = (byte)(face ? 150 : 90);
                    frame.Data[at + 2] = (byte)(face ? 210 : 90);
                }
            return frame;
        }
    }
}
