extern alias face031;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using FaceRecognition.Commands;
using FaceRecognition.Common;
using FaceRecognition.Settings;
using FaceChannelSettings = FaceRecognition.Settings.ChannelSettings;
using Gardalor.Analysis;
using Xunit;

namespace Backend.Tests.FaceRecognition031
{
    /// <summary>
    /// The server side of the face commands (FaceChannelHost), driven as the analyst drives it.
    /// </summary>
    [Collection("Face plug-in logger")]
    public class FaceCommandTests
    {
        public FaceCommandTests()
        {
            // The face plug-in's logger, as PluginDefinition.Initialize sets it.
            FaceRecognition.LogManager.LogMgr = Recorder<Gardalor.IMcLogger>.Create().Object;
        }

        private class Recognizer : IFaceRecognizer
        {
            public int Faces;
            public int Searches;

            public VAPixelFormat GetPixelFormat() => VAPixelFormat.BGR24;

            public List<FoundFace> Search(DateTime timestamp, byte[] data, int width, int height, int stride)
            {
                Searches++;
                var faces = new List<FoundFace>();
                for (int i = 0; i < Faces; i++)
                    faces.Add(new FoundFace(timestamp, new System.Windows.Rect(0, 0, 1, 1), new byte[] { 7 }));
                return faces;
            }

            public void Dispose() { }
        }

        private static face031::ChannelTracker Tracker()
        {
            var host = new FaceChannelHost();
            return new face031::ChannelTracker(new face031::ChannelState(), new FaceCache(new FaceDatabaseConfig(Path.Combine(Path.GetTempPath(), "none.fdb")), host));
        }

        [Fact]
        public void AShutDownModuleAnswersEachCommandWithItsOwnResultMarkedNotLoaded()
        {
            var host = new FaceChannelHost();
            host.Initialize(new FaceChannelSettings(), null, null, null, Tracker());
            host.Shutdown();

            var persons = host.HandleCommandAsync(new GetPersonsCommand(), null).Result;
            var added = host.HandleCommandAsync(new AddPersonCommand(new FaceRecord(), new FacePatterns()), null).Result;
            var groups = host.HandleCommandAsync(new AddGroupsCommand(new List<FaceGroup>()), null).Result;

            Assert.True(Assert.IsType<GetPersonsCommandResult>(persons).IsModuleLoadingFail);
            Assert.True(Assert.IsType<PersonsCommandResult>(added).IsModuleLoadingFail);
            Assert.True(groups.IsModuleLoadingFail);
            Assert.False(groups.IsCommandFail);
        }

        [Fact]
        public void APhotoSentWithoutAnIndexNeedsTheRecognizerToFindExactlyOneFaceOnIt()
        {
            var host = new FaceChannelHost();
            host.Initialize(new FaceChannelSettings(), null, null, null, Tracker());
            var photo = new FacePatterns();
            photo.Array.Add(new FacePattern(Png(), null, new FaceCompressedIndex()));
            var twoFaces = new Recognizer { Faces = 2 };

            var withoutRecognizer = (PersonsCommandResult)host.HandleCommandAsync(new AddPersonCommand(new FaceRecord(), photo), null).Result;
            var withTwoFaces = (PersonsCommandResult)host.HandleCommandAsync(new UpdatePersonCommand(new FaceRecord(), photo), twoFaces).Result;

            Assert.True(withoutRecognizer.IsCommandFail);
            Assert.False(withoutRecognizer.IsModuleLoadingFail);
            Assert.Contains("not ready", withoutRecognizer.ErrorMessage);
            Assert.True(withTwoFaces.IsCommandFail);
            Assert.Contains("one face", withTwoFaces.ErrorMessage);
            Assert.Equal(1, twoFaces.Searches);
        }

        private static ImageCompressed24Bit Png()
        {
            using (var bitmap = new Bitmap(40, 50))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return new ImageCompressed24Bit(stream.ToArray());
            }
        }
    }
}
