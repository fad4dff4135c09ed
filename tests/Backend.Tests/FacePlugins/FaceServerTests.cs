using System;
using System.IO;
using Backend.Tests.MainServer041;
using Backend.Tests.PlatePlugins;
using FaceRecognition.Client;
using FaceRecognition.Client.Common;
using FaceRecognition.Settings;
using Gardalor.Util;
using Microsoft.Win32;
using Xunit;
using FaceChannelSettings = FaceRecognition.Settings.ChannelSettings;

namespace Backend.Tests.FacePlugins
{
    /// <summary>
    /// The face plug-ins in the main server (behind its licence check, MainServer041's LicensedServer): the common
    /// plug-in (012) and the 3DiVi plug-in (026, over 031's analyst and the stand-in engine) loaded by its plug-in host,
    /// the 3DiVi analyst created by a channel on the stand-in camera, and the face database window's command sent to it.
    /// </summary>
    [Collection("Face plug-in logger")]
    public class FaceServerTests : IDisposable
    {
        private const string FaceKey = @"Software\Sample-Vendor\Face";
        private static readonly Guid ThreeDiVi = new Guid("90CCBB3C-1394-4C55-AF89-C160679F05D0");
        private readonly string _sdk = Path.Combine(Path.GetTempPath(), "face-sdk-" + Guid.NewGuid().ToString("N"));

        public FaceServerTests()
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
        public void The_3DiVi_analyst_runs_on_a_channel_behind_the_engine_s_refused_licence_and_answers_face_commands_as_not_loaded()
        {
            using (var folder = new ServerFolder())
            {
                ServerPlugins.AddPlugins(folder, "012_FaceRecognition.dll", "026_part.dll", "026_part.dll.config", "libThreeDiViInvoke.so", "031_Common.dll");
                var channel = folder.AddChannel(string.Empty, ThreeDiVi);
                channel.AnalystsSettings[ThreeDiVi] = SerializationHelper.Serialize(new FaceChannelSettings());
                folder.Config.PluginSettings[ThreeDiVi] = SerializationHelper.Serialize(new GeneralSettings());
                using (var server = new LicensedServer(folder))
                {
                    Assert.Equal(new[] { "ThreeDiViFaceRecognitionAnalyst" }, server.Server.Analysts(channel.Id));
                    var log = ServerPlugins.WaitForLog(folder, "no valid licence", 20);
                    Assert.Contains("Plug-in FaceRecognition.Common", log);
                    Assert.Contains("no valid licence", log);

                    // The face database window's call: the analyst answers as a module that did not load, a licence error to the client.
                    var faces = new FaceDatabaseRemoteProvider(ThreeDiVi, ServerPlugins.ClientToolSet(server), channel.Id);
                    var refused = Assert.Throws<AggregateException>(() => faces.GetGroupsAsync().Wait());
                    Assert.IsType<FaceCommandLicenseException>(refused.InnerException);
                    Assert.True(server.Server.AnalysedFrames(channel.Id) > 0);
                    Assert.Empty(server.Server.ArchivedEvents(channel.Id));
                }
            }
        }
    }
}
